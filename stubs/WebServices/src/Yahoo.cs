// STAND-IN (stubs/WebServices): the Yahoo image search (search.yahooapis.com).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WebServices
{
    /// <summary>
    /// /ImageSearchService/V1/imageSearch: the ResultSet of the pictures whose text fits the query
    /// (type any: one of its words; otherwise all of them), best first, from "start" (1-based) for "results" items.
    /// </summary>
    class Yahoo
    {
        private static readonly XNamespace ns = "urn:yahoo:srchmi";
        private readonly Catalogue catalogue;

        public Yahoo(Server server)
        {
            catalogue = server.Catalogue;
            server.Register("search.yahooapis.com", Search);
        }

        private Response Search(Request request)
        {
            if (request.Url.AbsolutePath != "/ImageSearchService/V1/imageSearch")
                return null;
            string query = request.Arg("query");
            if (request.Arg("appid").Length == 0 || query.Trim().Length == 0)
                return Response.Text(400, "text/xml", "<Error xmlns=\"urn:yahoo:api\"><Message>invalid value: appid and query are required</Message></Error>");

            string type = request.Arg("type");
            List<XElement> found = catalogue.PictureSets
                .Where(item => Fits(Catalogue.Text(item), query, type))
                .OrderByDescending(item => Catalogue.Matching(Catalogue.Text(item), query))
                .ToList();
            int start = Math.Max(1, Catalogue.Number(request.Arg("start"), 1));
            int count = Math.Min(50, Catalogue.Number(request.Arg("results"), 10));
            List<XElement> page = found.Skip(start - 1).Take(count).ToList();

            XElement result = new XElement(ns + "ResultSet",
                new XAttribute("totalResultsAvailable", found.Count),
                new XAttribute("totalResultsReturned", page.Count),
                new XAttribute("firstResultPosition", start));
            foreach (XElement item in page)
            {
                XElement full = Catalogue.Largest(item);
                XElement thumb = Catalogue.Smallest(item);
                string url = Catalogue.Attr(full, "url");
                // RefererUrl is always a last.fm music page built from the item's text here,
                // unlike Yahoo's service, which gives the page the image was found on.
                result.Add(new XElement(ns + "Result",
                    new XElement(ns + "Title", Path.GetFileName(url)),
                    new XElement(ns + "Summary", Catalogue.Text(item)),
                    new XElement(ns + "Url", url),
                    new XElement(ns + "ClickUrl", url),
                    new XElement(ns + "RefererUrl", "http://www.last.fm/music/" + Uri.EscapeDataString(Catalogue.Text(item))),
                    new XElement(ns + "FileFormat", Path.GetExtension(url).TrimStart('.')),
                    new XElement(ns + "Height", Catalogue.Attr(full, "height")),
                    new XElement(ns + "Width", Catalogue.Attr(full, "width")),
                    new XElement(ns + "Thumbnail",
                        new XElement(ns + "Url", Catalogue.Attr(thumb, "url")),
                        new XElement(ns + "Height", Catalogue.Attr(thumb, "height")),
                        new XElement(ns + "Width", Catalogue.Attr(thumb, "width")))));
            }
            return Response.Xml(result);
        }

        private static bool Fits(string text, string query, string type)
        {
            if (type == "any")
                return Catalogue.Matching(text, query) > 0;
            // Any type other than "any", including the service's "phrase", is treated here as
            // needing all the words.
            return Catalogue.MatchesAll(text, query);
        }
    }
}
