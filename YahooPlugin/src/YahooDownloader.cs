namespace YahooPlugin
{
    public class YahooDownloader
    {
        /// <summary>
        /// Returns the raw response body of the image search for the title, unparsed; callers must
        /// handle the format themselves.
        /// </summary>
        public string getData(string title)
        {
            //Yahoo image search service URL
            string yahooUrl = string.Format("http://search.yahooapis.com/ImageSearchService/V1/imageSearch?appid=YOUR_APP_ID&query={0}",
                    System.Web.HttpUtility.UrlEncode(title));
            //Get result of web page
            return RenbeZo.WebUtils.GetHtml(yahooUrl);
		}
    }
}
