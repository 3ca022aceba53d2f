/*
 * Searches an image service for pictures matching an artist, or an artist and album, and hands
 * each downloaded thumbnail to the host through a callback. MultiDownloadAlbum and
 * MultiDownloadArtist only build the query text. DownloadResults does the work: it gets a request
 * from GetRequest, fetches one page of results, saves each thumbnail to the temp folder and
 * reports it. The callback's return value decides whether the rest of the page is processed. One
 * info object is created per page and its fields are overwritten for each image before it is
 * passed on.
 */
using System;
using Com.RenmeTro.YahooAPI;
using RenbeZo;
using System.IO;

namespace YahooPlugin
{
   public class HeliumMusicManagerPlugin : IBradevexPluginInterface, IBradevexMultiDownloadAlbum, IBradevexMultiDownloadArtist
    {

        /// <summary>
        /// Number of results asked for in each request.
        /// </summary>
        private const int MAX_YAHOO_RESULTS = 50;
        private const int MAX_YAHOO_INDEX = 1000;


        public string PluginName()
        {
            return "Yahoo Plug-in";
        }

        public string PluginVersion()
        {
            return "1.0.0.0";
        }
        public BradevexPluginType InternalPluginType()
        {
            return BradevexPluginType.DownloaderMulti;
        }


        private YahooImageRequest GetRequest(string query, int page)
        {
            YahooImageRequest request = new YahooImageRequest();
            request.ApplicationId = "YOUR_YAHOO_APPLICATION_ID";
            // The page argument is passed unchanged as the request's start value.
            request.Start = page;
            request.ResultCount = MAX_YAHOO_RESULTS;
            request.IsAdultOk = true;
            request.Query = query;
            request.SearchType = YahooSearchType.Any;
            request.Coloration = Com.RenmeTro.YahooAPI.Coloration.Any;

            return request;
        }

        private void DownloadResults(int page, string expression, IBradevexPluginCallback callback)
        {
            YahooImageRequest request = GetRequest(expression, page);
            YahooImageResponse res = request.GetResponse();
            BradevexImageMatchInfo info = new BradevexImageMatchInfo();
            if (res != null && res.Images != null)
                foreach (YahooImage image in res.Images )
                {
                    //Update thumbnail data
                    image.GetThumbnailImage();

                    //Extract URL
                    string imageUrl =image.Thumbnail.Url;
                    // The temp path and the URL's file name get ".jpg" appended, so a URL ending
                    // in "abc.png" is saved as "abc.png.jpg" in the temp folder.
                    string imageFile = System.IO.Path.GetTempPath() + System.IO.Path.GetFileName(imageUrl) + ".jpg";

                    //Download image
                    if (WebUtils.GetImageFromURL(imageUrl, ref imageFile))
                    {

                        info.ThumbnailFile = imageFile;
                        info.FullSizeURL = image.Url;
                        info.SourceURL = image.ClickUrl;
                        info.Description = image.Summary;

                        int width;
                        // A width or height that is not a whole number is reported as 0.
                        if (int.TryParse(image.Width, out width))
                            info.Width = width;
                        else
                            info.Width = 0;
                        
                        int height;
                        if (int.TryParse(image.Height, out height))
                            info.Height = height;
                        else 
                            info.Height = 0;                        

                        info.ImageType = 0;
                        info.Source ="Yahoo";
                        //Inform helium that we have an image that may be of interest :)
                        bool cont = callback.NotifyClient(info   );
                        // A false reply from the host stops the loop and skips the remaining
                        // images on this page.
                        if (!cont)
                            break;


                    }
                }
        }


        public void MultiDownloadAlbum(int page, string artist, string album, IBradevexPluginCallback callback)
        {
            // For example, artist "X" and album "Y" become the query "X - Y".
            DownloadResults(page, string.Format("{0} - {1}", artist, album), callback);
        }

        public void MultiDownloadArtist(int page, string artist, IBradevexPluginCallback callback)
        {
            DownloadResults(page, artist, callback);
        }


    }
}
