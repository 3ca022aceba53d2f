// STAND-IN (stubs/WebServices): the Google AJAX image search (ajax.googleapis.com).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace WebServices
{
    /// <summary>
    /// /ajax/services/search/images: responseData.results of the pictures whose text holds every
    /// word of q, from offset "start", 8 a page with rsz=large and 4 otherwise.
    /// </summary>
    class Google
    {
        private readonly Catalogue catalogue;

        public Google(Server server)
        {
            catalogue = server.Catalogue;
            server.Register("ajax.googleapis.com", Search);
        }

        private Response Search(Request request)
        {
            if (request.Url.AbsolutePath != "/ajax/services/search/images")
                return null;
            JObject answer = new JObject();
            string query = request.Arg("q");
            if (query.Trim().Length == 0)
            {
                answer["responseData"] = null;
                answer["responseDetails"] = "invalid argument";
                answer["responseStatus"] = 400;
                return Response.Text(200, "text/javascript", answer.ToString());
            }

            List<XElement> found = catalogue.PictureSets.Where(item => Catalogue.MatchesAll(Catalogue.Text(item), query)).ToList();
            int size = request.Arg("rsz") == "large" ? 8 : 4;
            int start = Math.Max(0, Catalogue.Number(request.Arg("start"), 0));
            JArray results = new JArray();
            foreach (XElement item in found.Skip(start).Take(size))
            {
                XElement full = Catalogue.Largest(item);
                XElement thumb = Catalogue.Smallest(item);
                Uri url = new Uri(Catalogue.Attr(full, "url"));
                // Each result holds only these fields, while the public service's results also
                // carry title, content, unescapedUrl and originalContextUrl.
                JObject result = new JObject();
                result["GsearchResultClass"] = "GimageSearch";
                result["width"] = Catalogue.Attr(full, "width");
                result["height"] = Catalogue.Attr(full, "height");
                result["tbWidth"] = Catalogue.Attr(thumb, "width");
                result["tbHeight"] = Catalogue.Attr(thumb, "height");
                result["url"] = url.ToString();
                result["visibleUrl"] = url.Host;
                result["tbUrl"] = Catalogue.Attr(thumb, "url");
                result["titleNoFormatting"] = url.Segments.Last();
                result["contentNoFormatting"] = Catalogue.Text(item);
                results.Add(result);
            }
            JObject cursor = new JObject();
            cursor["estimatedResultCount"] = found.Count.ToString();
            cursor["currentPageIndex"] = start / size;
            JObject data = new JObject();
            data["results"] = results;
            data["cursor"] = cursor;
            answer["responseData"] = data;
            answer["responseDetails"] = null;
            answer["responseStatus"] = 200;
            return Response.Text(200, "text/javascript", answer.ToString());
        }
    }
}
