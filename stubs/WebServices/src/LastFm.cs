// STAND-IN (stubs/WebServices): the Last.fm web service, version 2.0 (ws.audioscrobbler.com/2.0/).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WebServices
{
    /// <summary>
    /// /2.0/?method=...: album.search and artist.search (every word of the query, "page" of 30),
    /// artist.getinfo (by artist or mbid, the biography in "lang" when the catalogue has it) and
    /// artist.getsimilar, in the lfm document; status "failed" with the service's error otherwise.
    /// </summary>
    class LastFm
    {
        private const int PageSize = 30;
        private readonly Catalogue catalogue;

        public LastFm(Server server)
        {
            catalogue = server.Catalogue;
            server.Register("ws.audioscrobbler.com", Answer);
        }

        private Response Answer(Request request)
        {
            if (request.Url.AbsolutePath != "/2.0/")
                return null;
            // Only an empty api_key is refused here; the public service also answers error 10 for
            // a key it does not know, but this stub accepts any non-empty key.
            if (request.Arg("api_key").Length == 0)
                return Failed(10, "Invalid API key - You must be granted a valid key by last.fm");
            switch (request.Arg("method").ToLowerInvariant())
            {
                case "album.search":
                    return Search(request, "album", catalogue.Releases);
                case "artist.search":
                    return Search(request, "artist", catalogue.Artists);
                case "artist.getinfo":
                    return Info(request);
                case "artist.getsimilar":
                    return Similar(request);
            }
            return Failed(3, "Invalid Method - No method with that name in this package");
        }

        private static Response Ok(XElement content)
        {
            return Response.Xml(new XElement("lfm", new XAttribute("status", "ok"), content));
        }

        private static Response Failed(int code, string message)
        {
            return Response.Xml(new XElement("lfm", new XAttribute("status", "failed"),
                new XElement("error", new XAttribute("code", code), message)));
        }

        private static string Url(XElement item)
        {
            return "http://www.last.fm/music/" + Uri.EscapeDataString(Catalogue.Text(item).Replace(" - ", "/"));
        }

        private static IEnumerable<XElement> Images(XElement item)
        {
            return item == null ? new XElement[0] : Catalogue.Pictures(item)
                .Select(i => new XElement("image", new XAttribute("size", Catalogue.Attr(i, "size")), Catalogue.Attr(i, "url")));
        }

        private Response Search(Request request, string kind, IEnumerable<XElement> items)
        {
            string query = request.Arg(kind);
            if (query.Trim().Length == 0)
                return Failed(6, "You must supply the following fields: " + kind);
            List<XElement> found = items.Where(item => Catalogue.MatchesAll(Catalogue.Text(item), query)).ToList();
            // The page size is fixed at 30 and a "limit" argument is ignored, unlike the public
            // album.search and artist.search, which take one.
            int page = Math.Max(1, Catalogue.Number(request.Arg("page"), 1));

            XElement matches = new XElement(kind + "matches");
            foreach (XElement item in found.Skip((page - 1) * PageSize).Take(PageSize))
            {
                XElement match = new XElement(kind, new XElement("name", Catalogue.Attr(item, kind == "album" ? "title" : "name")));
                if (kind == "album")
                    match.Add(new XElement("artist", Catalogue.Attr(item.Parent, "name")));
                match.Add(new XElement("url", Url(item)), Images(item), new XElement("mbid", Catalogue.Attr(item, "mbid")));
                matches.Add(match);
            }
            // The counts below are plain elements, whereas the public service puts totalResults,
            // startIndex and itemsPerPage in the opensearch namespace.
            return Ok(new XElement("results", new XAttribute("for", query),
                new XElement("totalResults", found.Count),
                new XElement("startIndex", (page - 1) * PageSize),
                new XElement("itemsPerPage", PageSize),
                matches));
        }

        private XElement FindArtist(Request request)
        {
            if (request.Arg("mbid").Length > 0)
            {
                XElement found = catalogue.FindByMbid(request.Arg("mbid"));
                return found != null && found.Name == "artist" ? found : null;
            }
            return catalogue.FindArtist(request.Arg("artist"));
        }

        private Response Info(Request request)
        {
            XElement artist = FindArtist(request);
            if (artist == null)
                return Failed(6, "The artist you supplied could not be found");
            string lang = request.Arg("lang");
            XElement bio = artist.Elements("bio").FirstOrDefault(b => lang.Length > 0 && Catalogue.Attr(b, "lang") == lang)
                ?? artist.Elements("bio").FirstOrDefault();
            string text = bio == null ? string.Empty : bio.Value;
            return Ok(new XElement("artist",
                new XElement("name", Catalogue.Attr(artist, "name")),
                new XElement("mbid", Catalogue.Attr(artist, "mbid")),
                new XElement("url", Url(artist)),
                Images(artist),
                new XElement("bio",
                    new XElement("summary", text.Split('.')[0] + "."),
                    new XElement("content", text))));
        }

        private Response Similar(Request request)
        {
            XElement artist = FindArtist(request);
            if (artist == null)
                return Failed(6, "The artist you supplied could not be found");
            XElement list = new XElement("similarartists", new XAttribute("artist", Catalogue.Attr(artist, "name")));
            foreach (XElement similar in artist.Elements("similar"))
            {
                XElement known = catalogue.FindArtist(Catalogue.Attr(similar, "name"));
                list.Add(new XElement("artist",
                    new XElement("name", Catalogue.Attr(similar, "name")),
                    new XElement("mbid", Catalogue.Attr(known, "mbid")),
                    new XElement("match", Catalogue.Attr(similar, "match")),
                    new XElement("url", Url(similar)),
                    Images(known)));
            }
            return Ok(list);
        }
    }
}
