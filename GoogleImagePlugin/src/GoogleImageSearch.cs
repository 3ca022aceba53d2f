/*
 * Builds a request to the Google AJAX image search service from the inherited word list and domain
 * plus the size, format and color filters, then fetches it and turns each JSON hit into a
 * GoogleImage. grabData is the entry point: it calls GetUrl with the start offset, reads the whole
 * response, and passes each entry of responseData.results through CreateResult before ranking it
 * and appending it to resultList. Set the filters before calling grabData, because CreateResult
 * copies Size and Color onto every result. resultList is never cleared, so repeated calls on one
 * instance accumulate hits.
 */
using System;
using System.Net;
using System.IO;
using System.Web;
using System.Text;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GoogleImagePlugin
{
    class GoogleImageSearch : QueryInfo
    {
        #region Constants
        internal const string SEARCH_URL = "http://ajax.googleapis.com/ajax/services/search/images";
        /// <summary>
        /// The results one page holds (rsz=large).
        /// </summary>
        internal const int ITEM_PER_PG = 8;
        #endregion

        #region Properties
        public ImageSize Size { get; set; }

        public ImageFormat Format { get; set; }

        public ImageColor Color { get; set; }
        #endregion

        //-----------------------------------------------------------------
        #region Private functions
        private string GetImageSize()
        {
            // Maps the Size filter to the imgsz value. Any gives an empty string, so the parameter
            // is sent blank, and Medium widens to several service sizes joined by '|'.
            switch (Size)
            {
                case ImageSize.Any:
                    return "";
                case ImageSize.Large:
                    return "xxlarge";
                case ImageSize.Medium:
                    return "small|medium|large|xlarge";
                case ImageSize.Small:
                    return "icon";
            }

            return "";
        }

        private string GetImageColor()
        {
            switch (Color)
            {
                case ImageColor.Any:
                    return "";
                case ImageColor.BlackWhite:
                    return "mono";
                case ImageColor.Color:
                    return "color";
                case ImageColor.Greyscale:
                    return "gray";
            }

            return "";
        }

        private string GetImageFormat()
        {
            switch (Format)
            {
                case ImageFormat.Any:
                    return "";
                case ImageFormat.GIF:
                    return "gif";
                case ImageFormat.JPG:
                    return "jpg";
                case ImageFormat.PNG:
                    return "png";
            }

            return "";
        }
        #endregion

        //---------------------------------------------------------------------
        #region Public functions
        public override string GetUrl(int start)
        {
            // Every filter parameter is always present in the URL, and an unset filter leaves its
            // value empty, as in "imgsz=&as_filetype=".
            string baseUrl = "{0}?v=1.0&rsz=large&q={1}&imgsz={2}&as_filetype={3}&imgc={4}&as_sitesearch={5}&start={6}";

            // GetWords ends each term with a space, so AllWords ["abba gold"] is encoded as
            // "abba+gold+". Only AllWords reaches the query; OrWords and NotWords are not used
            // here.
            return string.Format(baseUrl, SEARCH_URL, HttpUtility.UrlEncode(GetWords(AllWords)), GetImageSize(), GetImageFormat(), GetImageColor(), HttpUtility.UrlEncode(GetDomain()), start);
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            result.Append(base.ToString());
            result.AppendFormat("Image Size:  {0}\n", Size);
            result.AppendFormat("Image Format:{0}\n", Format);
            result.AppendFormat("Image Color: {0}\n", Color);

            return result.ToString();
        }
        #endregion

        //-----------------------------------------------------------------
        #region Static Helper functions
        private static string EncodeDescription(string desc)
        {
            /*
             * replaces unknown characters and html entities with readable text
             */
            return desc.Replace("\\x3cb\\x3e", "").Replace("\\x3c/b\\x3e", "");
        }
        #endregion

        //--------------------------------------------------
        #region Private Functions
        protected GoogleImage CreateResult(JToken result)
        {
            GoogleImage image = new GoogleImage();
            image.Url = new Uri(result["url"].Value<string>());
            image.Domain = result["visibleUrl"].Value<string>();
            image.Width = result["width"].Value<int>();
            image.Height = result["height"].Value<int>();
            image.ThumbnailWidth = result["tbWidth"].Value<int>();
            image.ThumbnailHeight = result["tbHeight"].Value<int>();
            // contentNoFormatting passes through EncodeDescription, which only deletes two literal
            // escape sequences from the text.
            image.Description = EncodeDescription(result["contentNoFormatting"].Value<string>());

            // Size and Color come from this search's filters rather than from the response, so
            // every result carries the filters that were requested.
            image.Color = Color;
            image.Size = Size;
            image.ThumbnailURL = result["tbUrl"].Value<string>();

            try 
            {
                string imageName = result["url"].Value<string>();
                // Takes the text after the last dot of the full-size URL and upper-cases it, so
                // ".../cover.png" gives "PNG" and ImageFormat.PNG. An extension such as "jpeg"
                // names no member, so Enum.Parse throws and the catch falls back to Any. A URL
                // with no dot is parsed whole, because LastIndexOf returns -1.
                image.Format = (ImageFormat)Enum.Parse(typeof(ImageFormat), imageName.Substring(imageName.LastIndexOf(".") + 1).ToUpper());
            }
            catch (Exception)
            {
                image.Format = ImageFormat.Any;
            }


            return image;
        }
        #endregion

        //-----------------------------------------------------------------
        #region Data
        int searchPosition = 1;
        public List<GoogleImage> resultList = new List<GoogleImage>();
        #endregion

        //-----------------------------------------------------------------
        #region Data Retrieval Functions
        public void grabData(int startPosition)
        {
            searchPosition = startPosition;

            String url = GetUrl(searchPosition);

            WebRequest request = WebRequest.Create(url);
            WebResponse response = request.GetResponse();

            string content = null;
            using (StreamReader sr = new StreamReader(response.GetResponseStream()))
            {
                content = sr.ReadToEnd();
            }

            int rank = 1;

            // Expects a JSON object whose responseData.results is an array. Each child token
            // becomes one GoogleImage, in response order.
            JObject googleSearch = JsonConvert.DeserializeObject(content) as JObject;
            foreach (JToken item in googleSearch["responseData"]["results"].Children())
            {
                GoogleImage img = CreateResult(item);
                // Rank counts from startPosition + 1; with start 8 the first hit is ranked 9.
                img.Rank = searchPosition + (rank++);
                resultList.Add(img);
            }
        }
        #endregion
    }
}
