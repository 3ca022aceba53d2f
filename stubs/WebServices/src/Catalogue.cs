// STAND-IN (stubs/WebServices): the catalogue the answers are computed from.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WebServices
{
    /// <summary>
    /// catalogue.xml, with the lookups and the word matching that the services share.
    /// </summary>
    public class Catalogue
    {
        public readonly XElement Root;

        public Catalogue(XElement root)
        {
            Root = root;
        }

        public static Catalogue Load(string path)
        {
            return new Catalogue(XElement.Load(path));
        }

        public IEnumerable<XElement> Artists
        {
            get { return Root.Elements("artist"); }
        }

        public IEnumerable<XElement> Releases
        {
            get { return Root.Descendants("release"); }
        }

        /// <summary>
        /// Everything that has pictures: the artists, then the releases.
        /// </summary>
        public IEnumerable<XElement> PictureSets
        {
            get { return Artists.Concat(Releases).Where(item => Pictures(item).Any()); }
        }

        /// <summary>
        /// The item's pictures, without the typed images that only Discogs hands out.
        /// </summary>
        public static IEnumerable<XElement> Pictures(XElement item)
        {
            return item.Elements("image").Where(i => i.Attribute("type") == null);
        }

        public XElement FindArtist(string name)
        {
            return Artists.FirstOrDefault(a => string.Equals(Attr(a, "name"), name.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The artist, release or track with this MusicBrainz id.
        /// </summary>
        public XElement FindByMbid(string mbid)
        {
            return Root.Descendants().FirstOrDefault(e => mbid.Length > 0 && Attr(e, "mbid") == mbid);
        }

        /// <summary>
        /// The password of the service's user, or null for an unknown user.
        /// </summary>
        public string Password(string service, string name)
        {
            XElement user = Root.Elements("user").FirstOrDefault(u => Attr(u, "service") == service && Attr(u, "name") == name);
            return user == null ? null : Attr(user, "password");
        }

        public XElement FindImage(Uri url)
        {
            string plain = url.GetLeftPart(UriPartial.Path);
            return Root.Descendants("image").FirstOrDefault(i => string.Equals(Attr(i, "url"), plain, StringComparison.OrdinalIgnoreCase));
        }

        public static string Attr(XElement element, string name)
        {
            return element == null ? string.Empty : ((string)element.Attribute(name) ?? string.Empty);
        }

        /// <summary>
        /// An artist's name, or a release's artist and title ("Artist - Title").
        /// </summary>
        public static string Text(XElement item)
        {
            if (item.Name == "release")
                return Attr(item.Parent, "name") + " - " + Attr(item, "title");
            return Attr(item, "name");
        }

        public static string[] Words(string text)
        {
            return new string(text.ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : ' ').ToArray())
                .Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// How many of the query's words the text holds.
        /// </summary>
        public static int Matching(string text, string query)
        {
            string[] words = Words(text);
            return Words(query).Count(w => words.Contains(w));
        }

        public static bool MatchesAll(string text, string query)
        {
            return Words(query).Length > 0 && Matching(text, query) == Words(query).Length;
        }

        public static XElement Largest(XElement item)
        {
            return Pictures(item).OrderByDescending(i => Size(i)).First();
        }

        public static XElement Smallest(XElement item)
        {
            return Pictures(item).OrderBy(i => Size(i)).First();
        }

        private static int Size(XElement image)
        {
            return int.Parse(Attr(image, "width")) * int.Parse(Attr(image, "height"));
        }

        public static int Number(string text, int fallback)
        {
            int value;
            return int.TryParse(text, out value) ? value : fallback;
        }
    }
}
