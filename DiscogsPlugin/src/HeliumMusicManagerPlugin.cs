/*
 * Connects the host's plugin interfaces to the Discogs XML search, release and artist endpoints.
 * Each search method builds a query URL, downloads and parses the XML, then either passes each hit
 * to a client callback as an image match or adds it to a BradevexPluginResult that is returned
 * through toXML. GetTrackInformationResult loads a release, calls GetBaseAlbumInformation to fill
 * the album fields and the genre field, and then builds tracks with parseTrackNumber,
 * parseDuration and fixArtist. The image searches share processSearchResult, whose false return
 * tells the caller that the client wants to stop. The genre field is the only state kept between
 * calls, and each release that is loaded overwrites it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;
using System.Web;
using RenbeZo;
using System.Windows.Forms;

namespace DiscogsPlugin
{ 
    /// <summary>
    /// The host reaches the album, artist, track-information, artist-information and configuration
    /// entry points separately, and only the genre field carries data from one call to the next.
    /// </summary>
    public class HeliumMusicManagerPlugin : IBradevexPluginInterface, IBradevexMultiDownloadAlbum, IBradevexMultiDownloadArtist, IBradevexTrackInformationEx, IBradevexArtistInformationEx, IBradevexConfigurePlugin 
    {
        /// <summary>
        /// Holds the first style of the release most recently read by GetBaseAlbumInformation, or
        /// null if that release had no styles, and GetTrackInformationResult copies it onto every
        /// track; it stays an empty string until the first release is read.
        /// </summary>
        private string genre = string.Empty;

        #region Plugin Information

        public string PluginName()
        {
            return "Discogs Plug-in";
        }

        public string PluginVersion()
        {
            return "1.1.3.0";
        }

        /// <summary>
        /// Reports the album-tag type to the host, even though this class also answers artist and
        /// track requests.
        /// </summary>
        public RenbeZo.BradevexPluginType InternalPluginType()
        {
            return BradevexPluginType.AlbumTag;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Joins the items with commas and no spaces, so ["Remix A", "feat. B"] becomes "Remix
        /// A,feat. B"; an empty list gives an empty string.
        /// </summary>
        private string GenericListToCSV(List<string> list)
        {
            StringBuilder sb = new StringBuilder();

            foreach (string s in list)
            {
                sb.Append(s);
                sb.Append(",");
            }

            if (sb.Length > 0)
            {
                // Removes the comma added after the last item; the length check means an empty
                // list never reaches this line.
                sb.Length -= 1;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Any parse failure returns defValue, whether the text is null, empty, non-numeric or out
        /// of range; "07" reads as 7, and Int32.Parse also accepts surrounding whitespace.
        /// </summary>
        private int StrToIntDef(string s, int defValue)
        {
            try 
	        {	        
	            return Int32.Parse(s);
	        }
	        catch (Exception)
	        {		
		        return defValue;
	        }
        }

        /// <summary>
        /// Either output is -1 when its part cannot be read; a position without a separator gives
        /// disc -1, so "7" gives disc -1 and track 7, and a side-letter position such as "A1" gives
        /// -1 for both.
        /// </summary>
        private void parseTrackNumber(string trackNumber, out int currentCD, out int currentTrack)
        {
            // returns in currentCD and currentTrack, the two values
            // from the source trackNumber, that may look like:
            // CD1-01 or just 1

            string workingString = trackNumber;

            // -1 stands for "unknown", and GetTrackInformationResult copies it straight onto the
            // track.
            int CD = -1;
            int Track = -1;

            // A dash means a disc-track position such as "1-05": the disc text is everything
            // before the dash ("1") and the track text everything after it ("05").
            if (workingString.Contains('-'))
            {
                // "12-03" yields disc text "12"; "CD1-01" yields "CD1", read as disc 1.
                int indx = workingString.IndexOf('-');
                // Raising the index to 1 keeps Substring from taking an empty string when the dash
                // sits at position 0.
                if (indx < 1)
                {
                    indx = 1;
                }
                string CDValue = workingString.Substring(0, indx);
                // The text is upper-cased before "CD" is removed, so "cd2" and "Cd2" both read as
                // disc 2; any other prefix leaves letters behind and gives -1.
                CD = StrToIntDef(CDValue.ToUpper().Replace("CD", string.Empty), -1);
                // The track text starts just after the first dash, so "1-05" gives "05", read as
                // 5; text holding a second dash fails to parse and gives -1.
                indx = workingString.IndexOf('-') + 1;
                CDValue = workingString.Substring(indx,workingString.Length - indx);
                Track = StrToIntDef(CDValue, -1);
            }
            else if (trackNumber.Contains('.'))
            {
                // This is the same split as the dash branch but on a dot, so "2.11" gives disc 2
                // and track 11; when both characters appear, the dash branch is used.
                int indx = workingString.IndexOf('.');
                if (indx < 1)
                {
                    indx = 1;
                }
                string CDValue = workingString.Substring(0, indx);
                CD = StrToIntDef(CDValue.ToUpper().Replace("CD", string.Empty), -1);
                indx = workingString.IndexOf('.') + 1;
                CDValue = workingString.Substring(indx, workingString.Length - indx);
                Track = StrToIntDef(CDValue, -1);
            }
            else
            {
                // With no separator, the whole text is read as the track number and the disc stays
                // -1.
                Track = StrToIntDef(workingString, -1);
            }

            currentCD = CD;
            currentTrack = Track;
        }

        /// <summary>
        /// Returns a whole number of seconds, e.g. "4:35" gives 4*60+35 = 275; text without a
        /// colon, including an empty duration, gives 0.
        /// </summary>
        private int parseDuration(string durationString)
        {
            // duration appears as MM:SS

            if (!durationString.Contains(':'))
            {
                return 0;
            }

            int minutes = 0;
            int seconds = 0;

            // A colon is known to be present at this point, so Split yields at least two parts and
            // values[1] exists; ":" yields two empty parts and therefore 0.
            string[] values = durationString.Split(new char[] { ':' });
            try
            {
                // Each part falls back to 0 on its own, so "x:30" still gives 30.
                minutes = Int32.Parse(values[0]);
            }
            catch (Exception)
            {
                minutes = 0;
            }

            try
            {
                seconds = Int32.Parse(values[1]);
            }
            catch (Exception)
            {
                seconds = 0;
            }        

            return (minutes * 60) + seconds;
        }

        /// <summary>
        /// Normalises a name for display: null becomes empty, a trailing ", the" moves to the
        /// front, a trailing parenthesised suffix is cut off, spaces are trimmed, and "Various
        /// Artists" in any case becomes lower-case "various".
        /// </summary>
        private string fixArtist(string artist)
        {
            if(artist == null){return string.Empty;}

            //remove the ending ', the' if there is one            
            if(artist.ToLower().EndsWith(", the"))
            {
                // Removes the last five characters whatever their case, so "Beatles, The" becomes
                // "The Beatles".
                artist = "The " + artist.Substring(0, artist.Length - 5);
            }

            // fix the artist
            // get rid of the (2) after the Artist's name
            if(artist != string.Empty && artist.EndsWith(")") && artist.IndexOf("(") >= 0)
            {
                // Cuts from the first "(" onward, so "Artist (2)" becomes "Artist " and the Trim
                // below removes the trailing space.
                artist = artist.Substring(0,artist.IndexOf("("));
            }

            // remove any leading or trailing spaces
            artist = artist.Trim();

            // change 'Various Artists' to just 'various'
            if(artist.ToLower() == "various artists")
            {
                // Only an exact match of the trimmed, lower-cased name is replaced; a name like
                // "Various Artists Live" is left alone.
                artist = "various";
            }

            return artist;
        }

        /// <summary>
        /// Returns the HTML fragment between the "Profile:" label and the end of its table row in
        /// the downloaded page, or an empty string if the label is missing.
        /// </summary>
        private string downloadBio(string url)
        {
            string data = WebUtils.GetHtml(url);
            if(data.Contains("<b>Profile:</b>"))
            {
                string searchString = "<b>Profile:</b>";
                int start = data.IndexOf(searchString);
                // Moves past the label, so the remaining text starts at whatever follows it in the
                // page.
                data = data.Substring(start + searchString.Length);
                searchString = "</td><td>";
                // Drops the cell boundary when the value cell directly follows the label cell.
                if(data.StartsWith(searchString))
                {
                    data = data.Substring(searchString.Length);
                }
                searchString = "</td></tr>";
                start = data.IndexOf(searchString) + searchString.Length;
                // Keeps the text up to the first row end that follows the label.
                data = data.Substring(0, data.IndexOf(searchString));
                return data;
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the title, the first artist name and the first label with no null checks, so these
        /// must exist in the release; the cover image, album credits, release year and styles are
        /// optional. Besides filling res, it sets the genre field that the track loop reads later.
        /// </summary>
        public void GetBaseAlbumInformation(XDocument xdoc, ref BradevexPluginResult res)
        {
            res.Album.Title = xdoc.Element("resp").Element("release").Element("title").Value;
            // First() keeps only the first listed artist for the album; the track loop builds
            // multi-artist names on its own.
            res.Album.Artist = fixArtist(xdoc.Element("resp").Elements("release").Elements("artists").Elements("artist").Elements("name").First().Value);
            // Both the catalog number and the publisher come from the first label element only.
            res.Album.CatalogNumber = xdoc.Element("resp").Element("release").Element("labels").Element("label").Attribute("catno").Value;
            res.Album.Publisher = xdoc.Element("resp").Element("release").Element("labels").Element("label").Attribute("name").Value;

            // Get the cover art
            string artURL = DiscogsHelper.getOptimalImage(xdoc, "release");

            // get the image
            if(artURL != string.Empty)
            {
                // The temporary file takes its name from the last segment of the image URL.
                // GetImageFromURL receives the path by ref, and PictureFile gets whatever path is
                // left there after a successful download.
                string strTemp = Path.GetTempPath() + Path.GetFileName(artURL);
                if (WebUtils.GetImageFromURL(artURL, ref strTemp))
                {
                    res.Album.PictureFile = strTemp;
                }
            }

            // get album artists - the album 'extra artists
            if (xdoc.Element("resp").Element("release").Element("extraartists") != null)
            {
                // Each credit needs both a name and a role element; both values pass through
                // fixArtist, which also trims the role.
                var extraartist = from person in xdoc.Element("resp").Element("release").Element("extraartists").Elements("artist")
                                  select new { iname = person.Element("name").Value, role = person.Element("role").Value };

                foreach (var x in extraartist)
                {
                   // InvolvedPersonItem is given the role first and the name second.
                   res.Album.InvolvedPersons.Add(new InvolvedPersonItem(fixArtist(x.role), fixArtist(x.iname)));
               }
            }

            // release date
            try
            {
                // A full date such as "1998-03-15" is cut to "1998" before parsing, and a bare
                // year parses as it is.
                string year = xdoc.Element("resp").Element("release").Element("released").Value;
                if (year.Contains("-"))
                {
                    year = year.Substring(0, year.IndexOf('-'));
                }
                res.Album.ReleaseYear = Int32.Parse(year);
            }
            catch(Exception)
            {
                // A missing released element or unreadable text such as "Unknown" ends here with
                // year 0, because the catch also covers the null reference.
                res.Album.ReleaseYear = 0;
            }

            // save away the album genre - use the first one listed; a release without styles
            // has no genre
            this.genre = null;
            if (xdoc.Element("resp").Element("release").Element("styles") != null)
            {
                var genres = from style in xdoc.Element("resp").Element("release").Element("styles").Elements("style")
                             select new { gstyle = style.Value };

                List<string> genreList = new List<string>();
                foreach (var x in genres)
                {
                    genreList.Add(x.gstyle);
                }

                if (genreList.Count > 0)
                {
                    // Only the first style is kept, so styles "Deep House" and "Tech House" give
                    // the genre "Deep House".
                    this.genre = genreList[0];
                }
            }
        }

        #endregion

        #region Album Public Methods

         /// <summary>
         /// The page number is zero-based: page 0 sends no page parameter, and page 1 asks for
         /// "&amp;page=2". Any exception ends the search silently, so the client simply receives
         /// fewer notifications or none.
         /// </summary>
         public void MultiDownloadAlbum(int page, string artist, string album, IBradevexPluginCallback callback)
        {
            // correct values of artist
            if(artist == null){artist = string.Empty;}

            // Any casing of "various artists" becomes "Various" before the query text is built.
            if(artist.ToLower() == "various artists")
            {
                artist = "Various";
            }

            string searchFor;
            if(artist != string.Empty)
            {
                // Artist "Artist" and album "Album" give the query "Artist - Album", which
                // UrlEncode turns into "Artist+-+Album".
                searchFor = HttpUtility.UrlEncode(string.Format("{0} - {1}", artist, album));                
            }
            else
            {
                searchFor = HttpUtility.UrlEncode(album);
            }
            
            string url = string.Format("http://www.discogs.com/search?type=all&q={0}&f=xml&api_key={1}", searchFor, ConfigData.APIKey);

            if (page > 0)
            {
                // The service numbers its pages from 1, so page + 1 turns the host's zero-based
                // page into the service's page.
                url += string.Format("&page={0}", page + 1);
            }

            try
            {
                XDocument xdoc = XDocument.Parse(DiscogsHelper.DownloadDoc(url, true));
                var matches = from match in xdoc.Element("resp").Element("searchresults").Elements("result")
                              select new
                              {
                                  // Every hit is labelled a release and treated as one in
                                  // processSearchResult, whatever its type in the response.
                                  mTitle = match.Element("title").Value,
                                  mSummary = match.Element("summary").Value,
                                  mURI = match.Element("uri").Value,
                                  mtype = "release"
                              };

                // One match object is reused for every notification, so the client receives the
                // same instance each time with its fields overwritten.
                BradevexImageMatchInfo imageInfo = new BradevexImageMatchInfo();
                bool res = false;

                foreach (var match in matches)
                {
                    SearchResult sr = new SearchResult();
                    sr.Title = match.mTitle;
                    sr.Summary = match.mSummary;
                    sr.URI = match.mURI;
                    sr.RelType = match.mtype;
                    // processSearchResult returns false only when the client declines an image,
                    // and the loop then stops at once.
                    res = processSearchResult(false, sr, imageInfo, callback);

                    if(!res)
                    {
                        break;
                    }
                }

                return;
            }
            catch (Exception)
            {
                return;
            }
        }

         /// <summary>
         /// Turns one search hit into an artist or release XML request and, for each image listed
         /// there, saves the uri150 picture to the temporary folder and notifies the client with
         /// the full-size URI and the size. Download, parse and missing-element failures are
         /// swallowed and the method still returns true, so the caller moves on to the next hit;
         /// only a declined notification returns false.
         /// </summary>
         private bool processSearchResult(bool isArtist, SearchResult res, BradevexImageMatchInfo imageInfo, IBradevexPluginCallback callback)
         {
             string doctype;
             string dlurl;

             // get the list of REST images for the artist
             if (isArtist)
             {
                 // The artist key is the URI with the fixed artist-page prefix removed, so a URI
                 // in any other form is passed along whole.
                 string artistId = res.URI.Replace("http://www.discogs.com/artist/", string.Empty);
                 dlurl = string.Format("http://www.discogs.com/artist/{0}?f=xml&api_key={1}", artistId, ConfigData.APIKey);
                 doctype = "artist";
             }
             else
             {
                 // get the album cover art
                 string releaseId = res.URI.Substring(res.URI.LastIndexOf("/") + 1);
                 // The release id is the text after the last slash, so a URI ending in
                 // "/release/12345" gives "12345".
                 dlurl = string.Format("http://www.discogs.com/release/{0}?f=xml&api_key={1}", releaseId, ConfigData.APIKey);
                 doctype = "release";
             }
                    
                // load the data and if returned, process it
                string searchStr = string.Empty;
                try
                {
                    searchStr = DiscogsHelper.DownloadDoc(dlurl, true);

                    // An empty download skips all processing and counts as "continue".
                    if (searchStr != string.Empty)
                    {
                        XDocument xdoc = XDocument.Parse(searchStr);
                        // A document with no images element throws a null reference here, which is
                        // caught below and treated like a release with no images.
                        var matches = from image in xdoc.Element("resp").Element(doctype).Element("images").Elements("image")
                                        select new 
                                        { 
                                            // All five attributes must be present; if one is
                                            // missing, the exception ends this hit's loop through
                                            // the catch, even if earlier images were already sent.
                                            height = image.Attribute("height").Value, 
                                            type = image.Attribute("type").Value,
                                            uri = image.Attribute("uri").Value,
                                            uri150 = image.Attribute("uri150").Value,
                                            width = image.Attribute("width").Value
                                        };
                    
                        // go through the list of images
                        bool notified = false;
                        foreach(var match in matches)
                        {
                            // get the image and save it in the temp file

                            string strTemp = Path.GetTempPath() + Path.GetFileName(match.uri150);
                            // If a thumbnail fails to download, only that image is skipped and the
                            // loop goes on.
                            if (WebUtils.GetImageFromURL(match.uri150, ref strTemp))
                            {
                                // save the matching item
                                imageInfo.ThumbnailFile = strTemp;
                                imageInfo.FullSizeURL = match.uri;
                                imageInfo.SourceURL = res.URI;
                                imageInfo.Description = res.Title;
                                int width;
                                // Width or height text that is not a number is reported as 0
                                // rather than stopping the image.
                                if(!Int32.TryParse(match.width, out width))
                                {
                                    width = 0;
                                }
                                int height;
                                if(!Int32.TryParse(match.height, out height))
                                {
                                    height = 0;
                                }
                                imageInfo.Width = width;
                                imageInfo.Height = height;
                                imageInfo.ImageType = 0;
                                imageInfo.Source = "Discogs";

                                // return it
                                notified = callback.NotifyClient(imageInfo);
                                // The client returns false to stop, and false is passed up so the
                                // caller's loop ends as well.
                                if (!notified)
                                {
                                    // user wants to stop, so do it
                                    return false;
                                }
                            }
                        }
                    }
                }
                catch(Exception)
                {
                    // do nothing
                }

            // if we found images just return what we have
            return true;
         }

        #endregion


        #region Artist Public Methods

         /// <summary>
         /// Looks for artist images, trying exact artist matches first and falling back to release
         /// results only when there are none.
         /// </summary>
         public void MultiDownloadArtist(int page, string artist, IBradevexPluginCallback callback)
        {
            // correct values of artist
            if (artist == null) { artist = string.Empty; }

            // Mapped to "Various" for the same reason as in the album search, so both searches
            // send the same text.
            if (artist.ToLower() == "various artists")
            {
                artist = "Various";
            }

            string searchFor = HttpUtility.UrlEncode(artist);

            // This searches only artists, with the bare name as the query and no title part.
            string url = string.Format("http://www.discogs.com/search?type=artists&q={0}&f=xml&api_key={1}", searchFor, ConfigData.APIKey);

            if (page > 0)
            {
                // As in the album search, the host's zero-based page becomes the service's page +
                // 1.
                url += string.Format("&page={0}", page + 1);
            }

            try
            {
                XDocument xdoc = XDocument.Parse(DiscogsHelper.DownloadDoc(url, true));
                BradevexImageMatchInfo imageInfo = new BradevexImageMatchInfo();

                // process exact results first - try to find the artist itself
                // exactresults/result
                var exactMatches = from match in xdoc.Element("resp").Elements("exactresults").Elements("result")
                                   select new SearchResult()
                              {
                                  // Because Elements is used, a response without exactresults
                                  // gives an empty sequence instead of throwing; each exact result
                                  // still needs a title, a uri and a type attribute.
                                  Title = match.Element("title").Value,
                                  URI = match.Element("uri").Value,
                                  RelType = match.Attribute("type").Value
                              };

                bool res = false;
                // processSearchResult returns true unless the user stopped, which ends the loop.
                foreach (SearchResult sr in exactMatches)
                {
                    // Exact results are always processed as artists, and their URI goes through
                    // the artist-prefix removal.
                    res = processSearchResult(true, sr, imageInfo, callback);
                    if (!res)
                    {
                        break;
                    }
                }

                // didn't find exact so process regular results -- looking to find the artist's albums and songs                
                if (!exactMatches.Any())
                {
                    // The fallback keeps only hits whose type is release and offers their cover
                    // images as pictures for the artist; if searchresults is missing, the
                    // exception is caught below.
                    var matches = from match in xdoc.Element("resp").Element("searchresults").Elements("result")
                                  where match.Attribute("type").Value == "release"
                              select new
                              {
                                  mTitle = match.Element("title").Value,
                                  mSummary = match.Element("summary").Value,
                                  mURI = match.Element("uri").Value,
                                  mtype = match.Attribute("type").Value
                              };

                    // Always true here, as no exact result was processed.
                    if (!res)
                    {
                        // The query is deferred, so the type filter and element reads run as this
                        // loop goes through the hits.
                        foreach (var match in matches)
                        {
                            SearchResult sr = new SearchResult();
                            sr.Title = match.mTitle;
                            sr.Summary = match.mSummary;
                            sr.URI = match.mURI;
                            sr.RelType = match.mtype;
                            res = processSearchResult(false, sr, imageInfo, callback);
                            if (!res)
                            {
                                break;
                            }
                        }
                    }
                }

                return;
            }
            catch (Exception)
            {
                return;
            }
        }

        #endregion

        #region Track Interface
         /// <summary>
         /// Returns serialised search results for a track. Each hit becomes one item whose title
         /// repeats the searched artist and title, whose details are the hit summary with those
         /// words removed, and whose ID is the hit URI used later by GetTrackInformationResult. The
         /// format settings can drop hits, and any error gives an empty result list.
         /// </summary>
         public string GetTrackInformationSearch(string title, string artist, string extraData, int page)
        {
            string trackTitle = title;

            if (artist == null) { artist = string.Empty; }

            if (artist.ToLower() == "various artists")
            {
                artist = "Various";
            }

            string searchFor;
            if (artist != string.Empty)
            {
                // "Artist" and "Song" give "Artist - Song", URL-encoded the same way as in the
                // album search.
                searchFor = HttpUtility.UrlEncode(string.Format("{0} - {1}", artist, trackTitle));
            }
            else
            {
                searchFor = HttpUtility.UrlEncode(trackTitle);
            }
            

            string url = string.Format("http://www.discogs.com/search?type=all&q={0}&f=xml&api_key={1}", searchFor, ConfigData.APIKey);

            if (page > 0)
            {
                url += string.Format("&page={0}", page + 1);
            }

            BradevexPluginResult mRes = new BradevexPluginResult();
            try
            {
                XDocument xdoc = XDocument.Parse(DiscogsHelper.DownloadDoc(url, true));
                //  searchresults/result
                var matches = from match in xdoc.Element("resp").Element("searchresults").Elements("result")
                              select new 
                              {
                                  mTitle = match.Element("title").Value,
                                  mSummary = match.Element("summary").Value,
                                  mURI = match.Element("uri").Value,
                                  mtype = "release"
                              };

                foreach (var match in matches)
                {
                    SearchResultItem res = new SearchResultItem();
                    // search results contains <artist> - <title>&#13;<unknown text>
                    // so we need to extract the track from that

                    string detail = match.mSummary.ToLower();
                    // The summary was lower-cased first, so the searched artist and title are
                    // removed whatever their case.
                    if (artist != string.Empty)
                        detail = detail.Replace(artist.ToLower(), string.Empty);
                    detail = detail.Replace(trackTitle.ToLower(), string.Empty);
                    if (detail.IndexOf("...") >= 0)
                    {
                        // Keeps the text before the first "...", dropping the first character as
                        // well; " cd, album ... more" has "..." at index 11, so Substring(1, 10)
                        // gives "cd, album ", which the Trim below turns into "cd, album". If
                        // "..." sits at index 0, Math.Max makes the result empty.
                        detail = detail.Substring(1, Math.Max(detail.IndexOf("...") - 1, 0));
                    }

                    // remove any leading or trailing spaces
                    detail = detail.Trim();

                    // The title comes from the query and not from the hit, so items differ only in
                    // Details and ID; an empty artist gives " - title".
                    res.Title = string.Format("{0} - {1}", artist, title);                    
                    res.Details = detail;
                    res.ID = match.mURI;

                    // add support for including or not including maxi-singles

                    bool addTrack = true;

                    // Each format test searches the detail text for one keyword, and once a hit is
                    // excluded, the later tests are skipped.
                    if (!Properties.Settings.Default.IncludeVinyl)
                    {
                        // The detail text is already lower case, so the keyword is given in lower
                        // case as well.
                        string searchString = detail.ToLower();
                        addTrack = (searchString.IndexOf("vinyl") < 0);
                    }

                    if (!Properties.Settings.Default.IncludeDVD)
                    {
                        if (addTrack)
                        {
                            string searchString = detail.ToLower();
                            addTrack = (searchString.IndexOf("dvd") < 0);
                        }
                    }

                    if (!Properties.Settings.Default.IncludeMaxiSingle)
                    {
                        if (addTrack)
                        {
                            string searchString = detail.ToLower();
                            addTrack = (searchString.IndexOf("maxi-single") < 0);
                        }
                    }

                    if ((!Properties.Settings.Default.IncludePromo) && (!Properties.Settings.Default.IncludeCassette))
                    {
                        if (addTrack)
                        {
                            string searchString = detail.ToLower();
                            addTrack = (searchString.IndexOf("cassette") < 0);
                        }
                    }

                    if (!Properties.Settings.Default.IncludePromo)
                    {
                        if (addTrack)
                        {
                            string searchString = detail.ToLower();
                            addTrack = (searchString.IndexOf("promo") < 0);
                        }
                    }

                    if (addTrack)
                    {
                        // Only hits that passed every active format test are added to the result
                        // list.
                        mRes.SearchResults.ResultList.Add(res);
                    }
                    
                }
            }
            catch (Exception)
            {
                // do nothing - we already initialized the result so return empty if 
                // an error occurred
            }

            // Serialises the result even when nothing was added, so the host always gets valid
            // XML.
            return mRes.toXML();
        }

        /// <summary>
        /// Takes the release id from the text after the last slash of itemID. If the download or
        /// parse fails, it returns a result flagged ErrorFetchingResult. Otherwise it fills the
        /// album through GetBaseAlbumInformation and adds one TrackResult for each tracklist entry
        /// that has a position. Exceptions after parsing, such as a release missing a required
        /// element, are not caught here.
        /// </summary>
        public string GetTrackInformationResult(string itemID, string data)
        {
            // get detailed track information - we'll get album info too
            string trackURI = itemID;

            string releaseId = trackURI.Substring(trackURI.LastIndexOf("/") + 1);

            string url = string.Format("http://www.discogs.com/release/{0}?f=xml&api_key={1}", releaseId, ConfigData.APIKey);

            BradevexPluginResult mRes = new BradevexPluginResult();
            XDocument xdoc = null;

            try
            {
                xdoc = XDocument.Parse(DiscogsHelper.DownloadDoc(url, true));
            }
            catch (Exception)
            {
                mRes.ErrorFetchingResult = true;                                
                return mRes.toXML();
            }

            // The album is marked present only once the document has parsed; the error result
            // above keeps the default.
            mRes.Album.IsEmpty = false;

            // setup base album information
            this.GetBaseAlbumInformation(xdoc, ref mRes);

            // setup track info - multi-artist and credits if we can, build it here
            var matches = from match in xdoc.Element("resp").Element("release").Element("tracklist").Elements("track")
                          select new 
                          {
                              // Each track must have position, title and duration elements, or
                              // reading the sequence throws.
                              trackNumber = match.Element("position").Value,
                              title = match.Element("title").Value,
                              duration = match.Element("duration").Value,
                              ExtraArtists = match.Elements("extraartists"),
                              Artists = match.Elements("artists")
                          };

            foreach (var match in matches)
            {
                // Tracklist entries with an empty position are left out of the track list.
                if (match.trackNumber != "")
                {

                    TrackResult track = new TrackResult();
                    track.Title = match.title;

                    int currentCD;
                    int currentTrack;
                    parseTrackNumber(match.trackNumber, out currentCD, out currentTrack);
                    track.CurrentCD = currentCD;
                    track.CurrentTrack = currentTrack;

                    track.Duration = parseDuration(match.duration);
                    // The genre was set by the GetBaseAlbumInformation call above, so that call
                    // has to come first.
                    track.Genre = this.genre;
                    track.ReleaseYear = mRes.Album.ReleaseYear;


                    // The track starts with the album artist, which is replaced only if the track
                    // lists artists of its own.
                    track.Artist = mRes.Album.Artist;
                    // Elements never returns null, so a track without artists reaches the array
                    // with a count of zero and keeps the album artist.
                    if (match.Artists != null)
                    {
                        // gets all artists for a track
                        var artists = from artist in match.Artists.Elements("artist")
                                      select new { aname = artist.Element("name").Value };

                        // The array is sized from the same artist elements the loop below walks,
                        // so i stays within bounds.
                        string[] tempArtist = new string[artists.Count()];
                        int i = 0;
                        foreach (var artist in match.Artists.Elements("artist"))
                        {
                            string aname = artist.Element("name").Value;                            
                            string join = string.Empty;

                            if (artist.Element("join") != null)
                            {
                                join = artist.Element("join").Value;
                            }

                            // Each name carries its join word, so "Artist A" with join "&"
                            // followed by "Artist B" gives ["Artist A &", "Artist B"], which is
                            // joined into "Artist A & Artist B"; without a join, only the trimmed
                            // name is kept.
                            tempArtist[i] = fixArtist(aname) + " " + join;
                            tempArtist[i] = tempArtist[i].Trim();
                            i++;
                        }

                        // combine the artists into 1 name

                        if (tempArtist.Length > 0)
                        {
                            track.Artist = string.Join(" ", tempArtist);
                        }

                    }

                    if (match.ExtraArtists != null)
                    {
                        var extraArtists = from extraartist in match.ExtraArtists.Elements("artist")
                                           select new { aname = extraartist.Element("name").Value, role = extraartist.Element("role").Value };

                        // figure out the role of each artist
                        List<string> extraNames = new List<string>();
                        String tempArtist;

                        foreach (var x in extraArtists)
                        {
                            // Credits whose role DiscogsHelper.allowedRole rejects are left out of
                            // the artist name entirely.
                            if (DiscogsHelper.allowedRole(x.role))
                            {
                                tempArtist = string.Empty;

                                    // we want to exclude a Presenter's name if they are
                                    // listed as the artist so that only the artist or group may
                                    // appear in the Artist field
                                    if (x.role.ToLower() == "presenter")
                                    {
                                        // remove the presenter if they are presenting
                                        // themselves (e.g. an artist presenting their own recording)
                                        // or if they are presented (the Artist)
                                        bool presented = (track.Artist.ToLower().IndexOf("presents") != 0 || track.Artist.ToLower().IndexOf("pres") != 0 || track.Artist.ToLower().IndexOf("pres.") != 0 || track.Artist.ToLower().IndexOf("present") != 0 || track.Artist.ToLower().IndexOf("present.") != 0);
                                        if (presented)
                                        {
                                            tempArtist = string.Empty; // add nothing                                            
                                        }
                                    }
                                    else if (x.role.ToLower() == "featuring")
                                    {
                                        // remove contributors already in the track artist                                       
                                        bool featured = (track.Artist.ToLower().IndexOf("featuring") >= 0 || track.Artist.ToLower().IndexOf("feat") >= 0 || track.Artist.ToLower().IndexOf("feat.") >= 0 || track.Artist.ToLower().IndexOf("feature") >= 0);
                                        // The "feat." prefix is added only if the track artist has
                                        // no featuring wording yet, so the credit is not named
                                        // twice.
                                        if (featured)
                                        {
                                            tempArtist = string.Empty; // add nothing
                                        }
                                        else
                                        {
                                            tempArtist = "feat.";
                                        }
                                    }
                                    else if (x.role.ToLower() == "vocals")
                                    {
                                        // A vocals credit is shown as featuring, e.g. "feat.
                                        // Artist C".
                                        tempArtist = "feat.";
                                    }
                                    else
                                    {
                                        // Any other allowed role is used as written as the prefix,
                                        // so role "Remix" with name "Artist D" gives "Remix Artist
                                        // D".
                                        tempArtist = x.role;
                                    }
                                
                                // only add if we have something to add
                                if (tempArtist != string.Empty)
                                {
                                    // An empty prefix means the credit was left out on purpose, so
                                    // nothing is added for it.
                                    extraNames.Add(string.Format("{0} {1}", tempArtist, fixArtist(x.aname)));
                                }
                            }
                        }

                        // combine the artists into 1 name
                        if (extraNames.Count > 0)
                        {
                            // Credits are added to the end, comma-separated, e.g. "Artist A &
                            // Artist B" becomes "Artist A & Artist B feat. Artist C,Remix Artist
                            // D".
                            track.Artist = track.Artist + " " + this.GenericListToCSV(extraNames);
                        }
                    }

                    // after the fix-up of the artist we should trim it and remove any
                    // possible ending comma (,)
                    track.Artist = track.Artist.Trim();
                    // Only one trailing comma is removed, and only after trimming, so "Artist A ,"
                    // becomes "Artist A".
                    if (track.Artist.EndsWith(","))
                    {
                        track.Artist = track.Artist.Remove(track.Artist.Length - 1, 1);
                    }

                    mRes.Album.TrackList.Add(track);
                }
            }

            // Called after every track has been added, so it sees the complete track list.
            mRes.Album.UpdateTotalCDs();
            return mRes.toXML();
        }
        #endregion

        #region Artist Interface

        /// <summary>
        /// Lists artist hits, using exact results of type artist when there are any and ordinary
        /// artist results otherwise; URIs containing "?anv=" are skipped in both cases. There is no
        /// catch here, so a download or parse exception reaches the caller.
        /// </summary>
        public string GetArtistSearch(string artist, int page)
        {
            string searchFor = artist;            

            // "The Beatles" is sent as " Beatles, the" to match the database's naming.
            if (searchFor.ToLower().StartsWith("the "))
            {
                // format it
                searchFor = searchFor.Substring(3, searchFor.Length - 3) + ", the";
            }

            // The name is encoded after the article move, so the leading space it leaves becomes a
            // "+" in the query.
            searchFor = HttpUtility.UrlEncode(searchFor);

            string url = string.Format("http://www.discogs.com/search?type=artists&q={0}&f=xml&api_key={1}", searchFor, ConfigData.APIKey);

            if (page > 0)
            {
                url += string.Format("&page={0}", page + 1);
            }
                bool foundMatches = false;
                BradevexPluginResult mRes = new BradevexPluginResult();

                XDocument xdoc = XDocument.Parse(DiscogsHelper.DownloadDoc(url, true));
                // Exact results are optional in this response, so their absence goes straight to
                // the fallback.
                if (xdoc.Element("resp").Element("exactresults") != null)
                {
                    var exactMatches = from match in xdoc.Element("resp").Element("exactresults").Elements("result")
                                       where match.Attribute("type").Value == "artist"
                                       select new SearchResult()
                                           {
                                               Title = match.Element("title").Value,
                                               URI = match.Element("uri").Value,
                                               RelType = match.Attribute("type").Value,
                                               Summary = "Exact match"
                                           };

                    foreach (SearchResult match in exactMatches)
                    {
                        // A result is listed, and foundMatches set, only if it passes both tests,
                        // so exact hits that are all "?anv=" links still lead to the fallback.
                        if (!match.URI.Contains("?anv=") && match.RelType == "artist")
                        {
                            SearchResultItem nRes = new SearchResultItem();
                            nRes.Title = match.Title;
                            nRes.ID = match.URI;
                            // Exact matches show the fixed detail text "Exact match" instead of a
                            // summary.
                            nRes.Details = match.Summary;
                            mRes.SearchResults.ResultList.Add(nRes);
                            foundMatches = true;
                        }
                    }
                }

                if (!foundMatches)
                {
                    // The fallback needs a searchresults element, and each result needs a title, a
                    // uri, a summary and a type attribute.
                    var matches = from match in xdoc.Element("resp").Element("searchresults").Elements("result")
                                  select new SearchResult()
                                  {
                                      Title = match.Element("title").Value,
                                      URI = match.Element("uri").Value,
                                      RelType = match.Attribute("type").Value,
                                      Summary = match.Element("summary").Value
                                  };

                    foreach (SearchResult match in matches)
                    {
                        if (!match.URI.Contains("?anv=") && match.RelType == "artist")
                        {
                            SearchResultItem nRes = new SearchResultItem();
                            nRes.Title = match.Title;
                            nRes.ID = match.URI;
                            nRes.Details = match.Summary;
                            mRes.SearchResults.ResultList.Add(nRes);
                        }
                    }
                }

            return mRes.toXML();           
        }

        /// <summary>
        /// An empty itemID returns an empty result without any download. Otherwise it fetches the
        /// artist document and fills the picture, name, real name, profile text, links and the
        /// three relation lists; none of these steps catches exceptions.
        /// </summary>
        public string GetArtistResult(string itemID, string data)
        {
            // get detailed track information - we'll get album info too
            string trackURI = itemID;
            if (trackURI == string.Empty)
            {
                BradevexEmptyPluginResult emptyRes = new BradevexEmptyPluginResult();
                return emptyRes.toXML();
            }
            else
            {
                BradevexPluginResult mRes = new BradevexPluginResult();                    

                mRes.Artist.IsEmpty = false;

                // Removing the prefix turns a search-result URI into the key used in the XML
                // request; an ID in any other form is passed through whole.
                trackURI = trackURI.Replace("http://www.discogs.com/artist/", string.Empty);

                // the trackURI will be something like http://www.discogs.com/artist/<id>

                string url = string.Format("http://www.discogs.com/artist/{0}?f=xml&api_key={1}", trackURI, ConfigData.APIKey);

                XDocument xdoc = XDocument.Parse(DiscogsHelper.DownloadDoc(url, true));

                // get the cover art
                string artURL = DiscogsHelper.getOptimalImage(xdoc, "artist");

                // get the image

                string strTemp = Path.GetTempPath() + Path.GetFileName(artURL);
                // PictureFile is set only when the image download reports success, using the path
                // GetImageFromURL leaves in strTemp.
                if (WebUtils.GetImageFromURL(artURL, ref strTemp))
                {
                    mRes.Artist.PictureFile = strTemp;
                }

                // also the artist's name
                if (xdoc.Element("resp").Element("artist").Element("name") != null)
                {
                    // The name is cleaned with fixArtist, so a trailing suffix such as "(2)" is
                    // dropped.
                    mRes.Artist.Name = fixArtist(xdoc.Element("resp").Element("artist").Element("name").Value);
                }

                // born name
                if (xdoc.Element("resp").Element("artist").Element("realname") != null)
                {
                    mRes.Artist.BornName = fixArtist(xdoc.Element("resp").Element("artist").Element("realname").Value);
                }

                // and the bio
                if (xdoc.Element("resp").Element("artist").Element("profile") != null)
                {
                    // The profile text is copied as it is, with no cleanup.
                    mRes.Artist.Biography.Text = xdoc.Element("resp").Element("artist").Element("profile").Value;
                }

                // other links to the artist
                if (xdoc.Element("resp").Element("artist").Element("urls") != null)
                {
                    var urls = from urlitem in xdoc.Element("resp").Element("artist").Element("urls").Elements("url")
                               select new { name = urlitem.Value };

                    foreach (var item in urls)
                    {
                        // Links are added in document order, one entry per url element.
                        mRes.Artist.URLList.Add(item.name);
                    }
                }

                // handle any group relations
                // akas, members, groups

                if (xdoc.Element("resp").Element("artist").Element("aliases") != null)
                {
                    var akas = from akaitem in xdoc.Element("resp").Element("artist").Element("aliases").Elements("name")
                               select new { name = akaitem.Value };

                    foreach (var item in akas)
                    {
                        // Aliases become aka relations, members become group-member relations and
                        // groups become member-of relations, and every name goes through
                        // fixArtist.
                        mRes.Artist.RelationList.Add(new RelationItem(fixArtist(item.name), RelationTypes.relationTypeAka));
                    }
                }

                if (xdoc.Element("resp").Element("artist").Element("members") != null)
                {
                    var members = from memberitem in xdoc.Element("resp").Element("artist").Element("members").Elements("name")
                                  select new { name = memberitem.Value };

                    foreach (var item in members)
                    {
                        mRes.Artist.RelationList.Add(new RelationItem(fixArtist(item.name), RelationTypes.relationTypeGroupMembers));
                    }
                }

                if (xdoc.Element("resp").Element("artist").Element("groups") != null)
                {
                    var memberOfs = from memberOfItem in xdoc.Element("resp").Element("artist").Element("groups").Elements("name")
                                    select new { name = memberOfItem.Value };

                    foreach (var item in memberOfs)
                    {
                        mRes.Artist.RelationList.Add(new RelationItem(fixArtist(item.name), RelationTypes.relationTypeMemberOf));
                    }
                }

                return mRes.toXML();
            }
            
        }


       #endregion

        #region IBradevexConfigurePlugin

        /// <summary>
        /// This is the plugin's configuration screen which is shown when configuration is requested
        /// </summary>
        /// <returns>0 for OK, 1 otherwise</returns>
        public int ConfigurePlugin()
        {            
            // The using block disposes the form after the modal dialog closes, whatever the
            // result.
            using (DiscogsConfigForm form = new DiscogsConfigForm())
            {
                switch (form.ShowDialog())
                {
                    case DialogResult.OK :
                        // Only OK saves the settings; Cancel or any other result leaves
                        // SaveSettings uncalled.
                        form.SaveSettings();
                        return 0;

                    case DialogResult.Cancel :
                    default:
                        return 1;
                }
            }
        }
        #endregion
    }
}
