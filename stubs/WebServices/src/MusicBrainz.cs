// STAND-IN (stubs/WebServices): the MusicBrainz web service, version 1 (musicbrainz.org/ws/1).
using System.Linq;
using System.Xml.Linq;

namespace WebServices
{
    /// <summary>
    /// /ws/1/track/?puid=...&amp;type=xml: the tracks with that PUID, each with its artist and
    /// release (none for a release without MusicBrainz id), in the mmd-1.0 metadata; an empty
    /// track-list for an unknown PUID.
    /// </summary>
    class MusicBrainz
    {
        private static readonly XNamespace ns = "http://musicbrainz.org/ns/mmd-1.0#";
        private readonly Catalogue catalogue;

        public MusicBrainz(Server server)
        {
            catalogue = server.Catalogue;
            server.Register("musicbrainz.org", Tracks);
        }

        private Response Tracks(Request request)
        {
            if (request.Url.AbsolutePath != "/ws/1/track/")
                return null;
            string puid = request.Arg("puid");
            if (puid.Length == 0 || request.Arg("type") != "xml")
                return Response.Text(400, "text/plain", "Error: puid and type=xml are required");

            XElement list = new XElement(ns + "track-list");
            foreach (XElement track in catalogue.Releases.Elements("track").Where(t => Catalogue.Attr(t, "puid") == puid))
            {
                XElement release = track.Parent;
                XElement artist = release.Parent;
                list.Add(new XElement(ns + "track", new XAttribute("id", Catalogue.Attr(track, "mbid")),
                    new XElement(ns + "title", Catalogue.Attr(track, "title")),
                    new XElement(ns + "duration", Catalogue.Attr(track, "duration")),
                    new XElement(ns + "artist", new XAttribute("id", Catalogue.Attr(artist, "mbid")),
                        new XElement(ns + "name", Catalogue.Attr(artist, "name")),
                        new XElement(ns + "sort-name", Catalogue.Attr(artist, "sort"))),
                    release.Attribute("mbid") == null ? null : new XElement(ns + "release-list",
                        new XElement(ns + "release", new XAttribute("id", Catalogue.Attr(release, "mbid")),
                            new XElement(ns + "title", Catalogue.Attr(release, "title"))))));
            }
            // Only a count attribute is set on the track-list, while the public service's list
            // also carries an offset.
            list.Add(new XAttribute("count", list.Elements().Count()));
            return Response.Xml(new XElement(ns + "metadata", list));
        }
    }
}
