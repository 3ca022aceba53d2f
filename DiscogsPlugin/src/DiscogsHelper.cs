using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace DiscogsPlugin
{
    /// <summary>
    /// Requests to the Discogs service and what the plugin reads from its documents.
    /// </summary>
    public static class DiscogsHelper
    {
        /// <summary>
        /// Returns the text of the document at url. With gzip set the service is asked for a
        /// gzip-compressed answer, which is unpacked here.
        /// </summary>
        public static string DownloadDoc(string url, bool gzip)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (gzip)
            {
                request.AutomaticDecompression = DecompressionMethods.GZip;
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The URL of the best image of the "release" or "artist" document: its primary image,
        /// else the first one; "" when it has none.
        /// </summary>
        public static string getOptimalImage(XDocument xdoc, string doctype)
        {
            XElement images = xdoc.Element("resp").Element(doctype).Element("images");
            if (images == null || !images.Elements("image").Any())
            {
                return string.Empty;
            }
            XElement best = images.Elements("image").FirstOrDefault(i => (string)i.Attribute("type") == "primary")
                ?? images.Elements("image").First();
            return (string)best.Attribute("uri") ?? string.Empty;
        }

        /// <summary>
        /// Whether an extra artist with this role is added to a track's artist.
        /// </summary>
        public static bool allowedRole(string role)
        {
            switch (role.ToLower())
            {
                case "featuring":
                case "vocals":
                case "presenter":
                case "remix":
                    return true;
                default:
                    return false;
            }
        }
    }

    public static class ConfigData
    {
        /// <summary>
        /// The API key the request URLs carry.
        /// </summary>
        public const string APIKey = "YOUR_DISCOGS_API_KEY";
    }

    /// <summary>
    /// One row of a Discogs search answer.
    /// </summary>
    public class SearchResult
    {
        public string Title { get; set; }
        public string Summary { get; set; }
        public string URI { get; set; }
        public string RelType { get; set; }
    }
}
