/*
 * Searches the Last.fm web service and passes the results to the host program through the Bradevex
 * plugin interfaces. The album and artist multi-download calls share downloadPageData, which
 * fetches one page of search results as XML and hands each match to processMatch; processMatch
 * downloads a thumbnail and reports it to the callback, and a false return stops the page. Artist
 * information takes two steps: GetArtistSearch returns result items whose Data holds an
 * artist.getinfo URL, and GetArtistResult later reloads that URL and fills a result through
 * LastFmResultParser. GetArtistByMBID fills a caller-supplied result the same way, keyed by
 * MusicBrainz ID. Each request blocks while XDocument.Load downloads the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo;
using System.Xml.Linq;
using System.Web;
using System.IO;


namespace LastFmPlugin
{
   public class HeliumMusicManagerPlugin : IBradevexPluginInterface,
                                            IBradevexMultiDownloadAlbum,
                                            IBradevexMultiDownloadArtist,
                                             IBradevexConfigurePlugin,
                                             IBradevexArtistInformationEx
	{
		public string PluginName()
		{
			return "LastFm Plug-in";
		}

		public string PluginVersion()
		{
			return "1.1.0.0";
		}

        public RenbeZo.BradevexPluginType InternalPluginType()
        {
			return BradevexPluginType.NONE;
        }

        /// <summary>
        /// The artist and album are joined with a space and sent as the album search term, e.g.
        /// "Cher" and "Believe" become "Cher Believe".
        /// </summary>
        public void MultiDownloadAlbum(int page  , string artist, string album, IBradevexPluginCallback callback) 
		{
			downloadPageData( false , page , artist + " " + album , callback );
        }
		
		/// <summary>
		/// Picks one image URL from the size-keyed map, downloads it to the temp folder and fills
		/// imageInfo for the callback. The return value controls the caller's loop: true continues,
		/// false stops it.
		/// </summary>
		bool processMatch( Dictionary<string,string> images, string url, string artist, string album ,BradevexImageMatchInfo imageInfo , IBradevexPluginCallback callback ) 
		{
			string picture = string.Empty;
			// TryGetValue leaves picture null when a key is absent, so each fallback is tested
			// with IsNullOrEmpty. Preference runs large, then medium, then small.
			images.TryGetValue("large", out picture );
			if (string.IsNullOrEmpty(picture)) images.TryGetValue("medium", out picture );
			if (string.IsNullOrEmpty(picture)) images.TryGetValue("small", out picture );
			
			if ( !string.IsNullOrEmpty(picture) ) 
			{
				// The file name is taken from the image URL, so two matches whose URLs end in the
				// same name write to the same temp file.
				string tempFile = Path.GetTempPath() + System.IO.Path.GetFileName( picture );
				int imageWidth  = 0 ;
				int imageHeight = 0;
			    if ( WebUtils.GetImageFromURL( picture, tempFile, out imageWidth, out imageHeight) )
				{
					imageInfo.ThumbnailFile = tempFile;
					imageInfo.FullSizeURL = picture;
					imageInfo.SourceURL = url;
					// Artist searches pass an empty album, so their description is the artist name
					// alone.
					if ( album != string.Empty)
						imageInfo.Description = string.Format("{0} - {1}", artist, album);
					else
						imageInfo.Description = artist;
					imageInfo.Width = imageWidth;
					imageInfo.Height = imageHeight;
					imageInfo.ImageType = (byte) BradevexPictureType.Front;
					imageInfo.Source = "Last.fm";
				    // The callback's answer is passed straight back, so the client can end the
				    // page.
				    return callback.NotifyClient( imageInfo  );
				} 
			} 
			else 
			{
				// No usable image URL also returns false, which ends the caller's loop at this
				// match.
				return false;
			}

			return false;
		}
						
		
		/// <summary>
		/// isArtist selects artist.search or album.search. page is passed through unchanged as the
		/// service's page number.
		/// </summary>
		void downloadPageData( bool isArtist , int page   , string searchString, IBradevexPluginCallback callback )
		{
			string url;
			if ( isArtist )
			{
			  url = string.Format("http://ws.audioscrobbler.com/2.0/?method=artist.search&artist={0}&api_key=YOUR_LASTFM_API_KEY&page={1}", HttpUtility.UrlEncode( searchString ), page );	
			}
			else 
			{
				url = string.Format("http://ws.audioscrobbler.com/2.0/?method=album.search&album={0}&api_key=YOUR_LASTFM_API_KEY&page={1}", HttpUtility.UrlEncode( searchString ), page );	
			}
			
			// The query source is evaluated when the query is built. If the response has no lfm,
			// results or matches element, a NullReferenceException is thrown there.
			XDocument xdoc = XDocument.Load(url);
            
			BradevexImageMatchInfo  imageInfo;
			// One instance is shared by every match on the page and overwritten each time, so the
			// callback receives the same object for every notification.
			imageInfo = new BradevexImageMatchInfo();
			
            if ( isArtist ) 
            {
	            var query = from artist in xdoc.Element("lfm")
	                                             .Element("results")
	                                             .Element("artistmatches")
	                                             .Elements("artist")
	                        select new
	                        {
	                            name   = artist.Element("name").Value,
	                            url   = artist.Element("url").Value,
	                            images = artist.Elements("image").ToDictionary((r) => r.Attribute("size").Value, (r) => r.Value)
	                        };
				
				foreach (var item in query) 
				{
                    string album = string.Empty;
 	                if ( !processMatch( item.images , item.url, item.name, album, 
                                       imageInfo , callback ) )
                    {
                       // Stops the page when processMatch returns false.
                       break; // user cancel or something
                    }
				}				
            }
            else 
            {
                var query = from album in xdoc.Element("lfm")
	                                             .Element("results")
	                                             .Element("albummatches")
	                                             .Elements("album")
	                        select new
	                        {
	                            name   = album.Element("name").Value,
	                            artist = album.Element("artist").Value,
	                            url   = album.Element("url").Value,
	                            images = album.Elements("image").ToDictionary((r) => r.Attribute("size").Value, (r) => r.Value)
	                        };
				
				foreach (var item in query) 
				{
                    if ( !processMatch( item.images , item.url, item.artist, item.name, 
                                       imageInfo , callback ) )
                    {
                       break;
                    }
				}				
            } // album
		}
		
		public void MultiDownloadArtist(int page , string artist, IBradevexPluginCallback callback) 
		{
            downloadPageData( true , page  ,artist , callback );
		}
		
	    public int ConfigurePlugin( )
		{
			return 1;
		}
		
        /// <summary>
        /// Builds up to two result items for an artist without parsing the artist info. Each item's
        /// Data holds the URL to reload later in GetArtistResult.
        /// </summary>
        public string GetArtistSearch(string artist,int page) // eg artist=cher
        {
			string url = string.Format("http://ws.audioscrobbler.com/2.0/?method=artist.getinfo&artist={0}&api_key=YOUR_LASTFM_API_KEY", 
			                           HttpUtility.UrlEncode( artist ) );
			// The language argument is appended after the URL is built, so it is also part of the
			// URL stored in Data below.
			url += LastFmConsts.getLanguageArg();
			XDocument xdoc = XDocument.Load(url);
            BradevexPluginResult pluginResult = new BradevexPluginResult();
            
            // Only a root status attribute of "ok" counts as found. A missing attribute throws.
            bool status = xdoc.Root.Attribute("status").Value == "ok";
            if ( status  )
            {
	            SearchResultItem resultItem = new SearchResultItem();
	            resultItem.Title = artist;
	            resultItem.ID = artist;
	            resultItem.Data = url;
            	pluginResult.SearchResults.ResultList.Add( resultItem );
            }
			
            // When a language is set, the same request is repeated without it, offering the
            // untranslated page as a second "(English)" item.
            if (LastFmConsts.getLanguageArg() != string.Empty)
            {
		 		url =  string.Format(  "http://ws.audioscrobbler.com/2.0/?method=artist.getinfo&artist={0}&api_key=YOUR_LASTFM_API_KEY", 
			                           HttpUtility.UrlEncode( artist ) );
				xdoc = XDocument.Load(url);

                status = xdoc.Root.Attribute("status").Value == "ok";
                if ( status  )
                {
                	SearchResultItem resultItem = new SearchResultItem();
                	resultItem.Title = artist + " (English)";
                	resultItem.ID = artist;
                    resultItem.Data = url;
                	pluginResult.SearchResults.ResultList.Add( resultItem );
                }
            }
            return pluginResult.toXML();    
        }
        
        
        
        /// <summary>
        /// Fills the caller's result directly, and only when the lookup succeeds. On any other
        /// status, res is left untouched.
        /// </summary>
        public void GetArtistByMBID (string mbid, BradevexPluginResult res )
		{ 
			string url = string.Format("http://ws.audioscrobbler.com/2.0/?method=artist.getinfo&mbid={0}&api_key=YOUR_LASTFM_API_KEY", 
			                           HttpUtility.UrlEncode( mbid ) );
			XDocument xdoc = XDocument.Load(url);

            bool status = xdoc.Root.Attribute("status").Value == "ok";
            if ( status  )
            {
            	LastFmResultParser.GetArtistInfoFromXDoc( xdoc, res );
            }
            
		}
        
        /// <summary>
        /// Reloads the exact URL chosen in GetArtistSearch, so the language choice made there
        /// carries through.
        /// </summary>
        public string GetArtistResult(string itemID, string data ) // data is the url from GetArtistSearch
        {
        	string url = data;

			XDocument xdoc = XDocument.Load(url);

            bool status = xdoc.Root.Attribute("status").Value == "ok";
            if ( status  )
            {
            	BradevexPluginResult pluginResult;
            	
            	pluginResult = new BradevexPluginResult();
            	pluginResult.Artist.IsEmpty=false;
            
            	LastFmResultParser.GetArtistInfoFromXDoc( xdoc, pluginResult );
            	    	
				return pluginResult.toXML();
            } 
            
            
            // Returned when the status is not "ok", so the host always gets XML back.
            BradevexEmptyPluginResult emptyPluginResult  = new BradevexEmptyPluginResult();
            return emptyPluginResult.toXML();
        }
        
        
	}
}
