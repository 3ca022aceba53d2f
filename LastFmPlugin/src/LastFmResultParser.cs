/*
 * Fills a plugin result from a Last.fm artist.getinfo document. It sets the name, downloads the
 * largest listed image, and copies the biography. It then makes a second request for similar
 * artists and keeps those matching above 0.6 as relations. The caller must pass a document with
 * lfm/artist/name, since each path is dereferenced without checks.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Web;
using System.Runtime.CompilerServices;
using RenbeZo;
using System.Globalization;

namespace LastFmPlugin
{
	public class LastFmResultParser
	{
		public static void GetArtistInfoFromXDoc( XDocument xdoc, BradevexPluginResult res )
		{
		 	res.Artist.IsEmpty=false;
            res.Artist.Name = xdoc.Element("lfm")
                        	          .Element("artist")
                        	          .Element("name").Value;
            var query = from images in xdoc.Element("lfm")
                                           .Element("artist")
                                           .Elements("image")
                         select new 
                         {
                         	size = images.Attribute("size").Value,
                         	url = images.Value
                         };
			                                                
			                                                
			string largeImageStr = string.Empty;
			string mediumImageStr = string.Empty;
			string smallImageStr = string.Empty;
			string extralargeImageStr = string.Empty;
			string megaImageStr = string.Empty;

			// Later entries of the same size overwrite earlier ones. Sizes other than the five
			// listed are ignored.
			foreach (var item in query) 
			{
				
				if (item.size=="mega" )
					
				    megaImageStr = item.url;
				else if (item.size=="extralarge" )
					extralargeImageStr = item.url;
				else if (item.size=="large" )
					largeImageStr = item.url;
				else if (item.size=="medium" )
					mediumImageStr = item.url;
				else if (item.size=="small")  
				    smallImageStr =  item.url;
			}
			
			string largest = string.Empty;
			
			// Takes the largest size present, e.g. a list of small, medium and extralarge yields
			// the extralarge URL.
			if (megaImageStr != string.Empty)
			    largest = megaImageStr;
			else if (extralargeImageStr != string.Empty)
				largest = extralargeImageStr;
			else if (largeImageStr != string.Empty)
				largest = largeImageStr;
			else if (mediumImageStr != string.Empty)
				largest = mediumImageStr;
			else if (smallImageStr != string.Empty)
				largest = smallImageStr;

			
			string tempFile = Path.GetTempPath() + System.IO.Path.GetFileName( largest );
			// PictureFile is set only when the download succeeds. Otherwise it keeps its previous
			// value.
			if (WebUtils.GetImageFromURL(largest,ref tempFile))
			{
				res.Artist.PictureFile = tempFile;
			}					
			
			
			
			
            // Wrapped in CDATA so markup in the biography text survives the result's XML output.
            res.Artist.Biography = new CDATA( xdoc.Element("lfm")
                        	             .Element("artist")
                        	             .Element("bio")
                        	             .Element("content").Value );
            
            // get Similar artists
			// <match> is how "similar" ie not really a percentage - so we choose ones that are > 60% similar
            string url = string.Format("http://ws.audioscrobbler.com/2.0/?method=artist.getsimilar&artist={0}&api_key=YOUR_LASTFM_API_KEY", 
			                          HttpUtility.UrlEncode( res.Artist.Name ) );   
            // The similar-artist lookup uses the name parsed above, not the MBID or original
            // search term, and replaces xdoc.
            xdoc = XDocument.Load(url);
            NumberFormatInfo numberFormat = new NumberFormatInfo();
            // Fixes "." as the decimal separator so match values parse the same under any current
            // culture.
            numberFormat.NumberDecimalSeparator = ".";
		    {
				// Descendants picks up every artist element in the response. The filter is strict,
				// so "0.75" passes while "0.6" does not, and a missing or non-numeric match
				// throws.
				var similarArtists = from artists in xdoc.Descendants("artist")
											  .Where((artists) => float.Parse(artists.Element("match").Value, numberFormat)  > 0.6f) 
                             select new 
                             {
                             	name = artists.Element("name").Value,
                             	match = artists.Element("match").Value,
                             	images = (from images2 in artists.Elements("image")
	                         			  select new 
	                         			             {
		                         			             size = images2.Attribute("size").Value,
		                         			             url = images2.Value
	                         			             } )
                             };
				
				
				foreach (var item in similarArtists) 
				{
				    // Only names are stored. Each becomes a similar-artist relation in response
				    // order.
				    res.Artist.RelationList.Add( new RenbeZo.RelationItem ( item.name , RelationTypes.relationTypeSimilarArtists));
				}				
		    }

							
			
			
		}
	}
}
