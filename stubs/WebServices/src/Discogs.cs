// STAND-IN (stubs/WebServices): the Discogs web service, version 1 (www.discogs.com, f=xml) and its
// image server (api.discogs.com).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace WebServices
{
    /// <summary>
    /// /search (type all or artists, q, page of 20): exactresults (artists whose Discogs name is q;
    /// left out when there are none) and searchresults (releases whose artist, title and track
    /// titles hold every word of q, then artists whose name does); /release/{id}; /artist/{name}.
    /// Images of 150 pixels (".../R-150-...") are the catalogue's Discogs images scaled down.
    /// </summary>
    class Discogs
    {
        private const int PageSize = 20;
        private readonly Catalogue catalogue;

        public Discogs(Server server)
        {
            catalogue = server.Catalogue;
            server.Register("www.discogs.com", Answer);
            server.Register("api.discogs.com", Thumbnail);
        }

        /// <summary>
        /// The name the artist has at Discogs ("Paper Lanterns, The", "Ivo Salt (2)").
        /// </summary>
        private string DiscogsName(string name)
        {
            XElement artist = catalogue.FindArtist(name);
            string discogs = Catalogue.Attr(artist, "discogs");
            return discogs.Length > 0 ? discogs : name;
        }

        private string ArtistUri(string name)
        {
            return "http://www.discogs.com/artist/" + HttpUtility.UrlEncode(DiscogsName(name));
        }

        private static string ReleaseUri(XElement release)
        {
            string slug = string.Join("-", Catalogue.Words(Catalogue.Text(release)));
            return "http://www.discogs.com/" + slug + "/release/" + Catalogue.Attr(release, "id");
        }

        private Response Answer(Request request)
        {
            if (request.Arg("api_key").Length == 0 || request.Arg("f") != "xml")
                return Fail(400, "api_key and f=xml are required");
            string path = request.Url.AbsolutePath;
            if (path == "/search")
                return Search(request);
            if (path.StartsWith("/release/"))
                return Release(path.Substring("/release/".Length));
            if (path.StartsWith("/artist/"))
                return Artist(HttpUtility.UrlDecode(path.Substring("/artist/".Length)));
            return null;
        }

        private static Response Fail(int status, string message)
        {
            Response response = Response.Xml(new XElement("resp", new XAttribute("stat", "fail"), new XElement("error", message)));
            response.Status = status;
            return response;
        }

        private static XElement Resp(object content)
        {
            return new XElement("resp", new XAttribute("stat", "ok"), new XAttribute("version", "1.0"), content);
        }

        private Response Search(Request request)
        {
            string query = request.Arg("q");
            XElement exact = new XElement("exactresults");
            foreach (XElement artist in catalogue.Artists.Where(a => string.Equals(DiscogsName(Catalogue.Attr(a, "name")), query.Trim(), StringComparison.OrdinalIgnoreCase)))
                exact.Add(new XElement("result", new XAttribute("num", exact.Elements().Count() + 1), new XAttribute("type", "artist"),
                    new XElement("title", DiscogsName(Catalogue.Attr(artist, "name"))),
                    new XElement("uri", ArtistUri(Catalogue.Attr(artist, "name")))));

            List<XElement> found = new List<XElement>();
            found.AddRange(catalogue.Releases.Where(r => Catalogue.Attr(r, "id").Length > 0
                && Catalogue.MatchesAll(Catalogue.Text(r) + " " + string.Join(" ", r.Elements("track").Select(t => Catalogue.Attr(t, "title")).ToArray()), query)));
            found.AddRange(catalogue.Artists.Where(a => Catalogue.MatchesAll(DiscogsName(Catalogue.Attr(a, "name")), query)));

            int page = Math.Max(1, Catalogue.Number(request.Arg("page"), 1));
            int start = (page - 1) * PageSize;
            XElement results = new XElement("searchresults", new XAttribute("start", start + 1),
                new XAttribute("end", Math.Min(found.Count, start + PageSize)), new XAttribute("numResults", found.Count));
            foreach (XElement item in found.Skip(start).Take(PageSize))
            {
                XElement result = new XElement("result", new XAttribute("num", ++start));
                if (item.Name == "release")
                    result.Add(new XAttribute("type", "release"),
                        new XElement("title", DiscogsName(Catalogue.Attr(item.Parent, "name")) + " - " + Catalogue.Attr(item, "title")),
                        new XElement("uri", ReleaseUri(item)),
                        new XElement("summary", string.Format("{0} - {1} {2} {3} {4} {5} {6}...",
                            DiscogsName(Catalogue.Attr(item.Parent, "name")), Catalogue.Attr(item, "title"), Catalogue.Attr(item, "format"),
                            Catalogue.Attr(item, "label"), Catalogue.Attr(item, "catno"), Catalogue.Attr(item, "released"),
                            string.Join(", ", item.Elements("track").Select(t => Catalogue.Attr(t, "title")).ToArray()))));
                else
                    result.Add(new XAttribute("type", "artist"),
                        new XElement("title", DiscogsName(Catalogue.Attr(item, "name"))),
                        new XElement("uri", ArtistUri(Catalogue.Attr(item, "name"))),
                        new XElement("summary", Catalogue.Attr(item, "realname") + " " + (string)item.Element("bio")));
                results.Add(result);
            }
            return Response.Xml(Resp(new object[] { exact.HasElements ? exact : null, results }));
        }

        private static XElement Images(XElement item)
        {
            XElement images = new XElement("images");
            foreach (XElement image in item.Elements("image").Where(i => i.Attribute("type") != null))
            {
                string url = Catalogue.Attr(image, "url");
                images.Add(new XElement("image",
                    new XAttribute("height", Catalogue.Attr(image, "height")),
                    new XAttribute("type", Catalogue.Attr(image, "type")),
                    new XAttribute("uri", url),
                    new XAttribute("uri150", url.Replace("/image/R-", "/image/R-150-").Replace("/image/A-", "/image/A-150-")),
                    new XAttribute("width", Catalogue.Attr(image, "width"))));
            }
            return images;
        }

        private XElement Credits(XElement item)
        {
            return new XElement("extraartists", item.Elements("credit").Select(c => new XElement("artist",
                new XElement("name", DiscogsName(Catalogue.Attr(c, "name"))), new XElement("role", Catalogue.Attr(c, "role")))));
        }

        /// <summary>
        /// "m:ss" from the catalogue's milliseconds; "" when it has none.
        /// </summary>
        private static string Duration(string milliseconds)
        {
            if (milliseconds.Length == 0)
                return string.Empty;
            int seconds = int.Parse(milliseconds) / 1000;
            return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        }

        private Response Release(string id)
        {
            XElement release = catalogue.Releases.FirstOrDefault(r => Catalogue.Attr(r, "id") == id && id.Length > 0);
            if (release == null)
                return Fail(404, "Release not found.");
            string[] format = Catalogue.Attr(release, "format").Split(new string[] { ", " }, StringSplitOptions.None);
            // Every release here answers with the fixed status "Accepted" and a single format
            // whose quantity is always "1". Discogs instead gives each release's own status and
            // the real number of discs or records in the format.
            XElement answer = new XElement("release", new XAttribute("id", id), new XAttribute("status", "Accepted"),
                Images(release),
                new XElement("artists", new XElement("artist", new XElement("name", DiscogsName(Catalogue.Attr(release.Parent, "name"))))),
                new XElement("title", Catalogue.Attr(release, "title")),
                new XElement("labels", new XElement("label", new XAttribute("catno", Catalogue.Attr(release, "catno")), new XAttribute("name", Catalogue.Attr(release, "label")))),
                Credits(release),
                new XElement("formats", new XElement("format", new XAttribute("name", format[0]), new XAttribute("qty", "1"),
                    new XElement("descriptions", format.Skip(1).Select(d => new XElement("description", d))))));
            if (Catalogue.Attr(release, "styles").Length > 0)
                answer.Add(new XElement("styles", Catalogue.Attr(release, "styles").Split(',').Select(s => new XElement("style", s.Trim()))));
            answer.Add(new XElement("released", Catalogue.Attr(release, "released")));

            XElement tracklist = new XElement("tracklist");
            foreach (XElement track in release.Elements("track"))
            {
                XElement entry = new XElement("track",
                    new XElement("position", Catalogue.Attr(track, "position")),
                    new XElement("title", Catalogue.Attr(track, "title")),
                    new XElement("duration", Duration(Catalogue.Attr(track, "duration"))));
                if (track.Elements("artist").Any())
                    entry.Add(new XElement("artists", track.Elements("artist").Select(a => new XElement("artist",
                        new XElement("name", DiscogsName(Catalogue.Attr(a, "name"))), new XElement("join", Catalogue.Attr(a, "join"))))));
                if (track.Elements("credit").Any())
                    entry.Add(Credits(track));
                tracklist.Add(entry);
            }
            answer.Add(tracklist);
            return Response.Xml(Resp(answer));
        }

        private Response Artist(string name)
        {
            XElement artist = catalogue.Artists.FirstOrDefault(a => DiscogsName(Catalogue.Attr(a, "name")) == name);
            if (artist == null)
                return Fail(404, "Artist not found.");
            XElement answer = new XElement("artist", Images(artist), new XElement("name", name));
            if (Catalogue.Attr(artist, "realname").Length > 0)
                answer.Add(new XElement("realname", Catalogue.Attr(artist, "realname")));
            answer.Add(new XElement("profile", (string)artist.Element("bio")),
                new XElement("urls", artist.Elements("url").Select(u => new XElement("url", u.Value))));
            if (artist.Elements("alias").Any())
                answer.Add(new XElement("aliases", artist.Elements("alias").Select(a => new XElement("name", a.Value))));
            if (artist.Elements("member").Any())
                answer.Add(new XElement("members", artist.Elements("member").Select(m => new XElement("name", DiscogsName(m.Value)))));
            if (artist.Elements("group").Any())
                answer.Add(new XElement("groups", artist.Elements("group").Select(g => new XElement("name", DiscogsName(g.Value)))));
            return Response.Xml(Resp(answer));
        }

        /// <summary>
        /// /image/R-150-... and /image/A-150-...: the image without "150-", scaled to 150 pixels wide.
        /// </summary>
        private Response Thumbnail(Request request)
        {
            string path = request.Url.AbsolutePath;
            if (!path.StartsWith("/image/R-150-") && !path.StartsWith("/image/A-150-"))
                return null;
            XElement image = catalogue.FindImage(new Uri(request.Url, path.Replace("-150-", "-")));
            if (image == null)
                return null;
            int width = int.Parse(Catalogue.Attr(image, "width"));
            int height = int.Parse(Catalogue.Attr(image, "height"));
            return WebServices.Images.Draw(150, Math.Max(1, height * 150 / width), request.Url);
        }
    }
}
