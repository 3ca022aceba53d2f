/*
 * Covers the Last.fm plugin through BradevexPluginManager. The picture searches hand a
 * RecordingCallback one match per album or artist. The artist lookup has two steps:
 * GetArtistSearch returns items whose key and value go back unchanged into GetArtistResult, which
 * returns artist XML with a downloaded picture's path, a biography and the similar artists as
 * relations. The language test changes the plugin's stored LanguageIndex setting and resets it in
 * a finally block, because plugin settings are shared between tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RenbeZo;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The Last.fm plugin (019) through the plugin manager.
    /// </summary>
    public class LastFmPluginTests
    {
        [Fact]
        public void AlbumAndArtistSearch_HandOnTheLargestOfTheSmallerPictures()
        {
            int lastFm;
            BradevexPluginManager manager = Client.Manager(out lastFm, "LastFm Plug-in");

            RecordingCallback album = new RecordingCallback();
            manager.MultiDownloadAlbum(lastFm, 0, "Mara Velde", "Harbour Lights", album);
            IBradevexImageMatchInfoCOM match = Assert.Single(album.Matches);
            Assert.Equal("Mara Velde - Harbour Lights", match.Description);
            Assert.Equal("http://userserve-ak.last.fm/serve/174/harbour-lights.jpg", match.FullSizeURL);
            // The source link percent-escapes the artist and the album, including the slash
            // between them as %2F.
            Assert.Equal("http://www.last.fm/music/Mara%20Velde%2FHarbour%20Lights", match.SourceURL);
            // The width matches the 174 in the picture's link.
            Assert.Equal(174, match.Width);
            Assert.Equal((byte)BradevexPictureType.Front, match.ImageType);
            Assert.Equal("Last.fm", match.Source);

            // Northbound Trains has no medium picture: the large one is taken.
            RecordingCallback artist = new RecordingCallback();
            manager.MultiDownloadArtist(lastFm, 0, "Northbound Trains", artist);
            match = Assert.Single(artist.Matches);
            Assert.Equal("Northbound Trains", match.Description);
            Assert.Equal(126, match.Width);
        }

        [Fact]
        public void ArtistLookup_GivesPictureBiographyAndTheArtistsSimilarAboveSixTenths()
        {
            int lastFm;
            BradevexPluginManager manager = Client.Manager(out lastFm, "LastFm Plug-in");
            Assert.Equal(1, manager.ConfigurePlugin(lastFm));

            // The search gives exactly one item, keyed by the artist's name, and its value is what
            // GetArtistResult needs back.
            KeyValuePair<string, string> item = Assert.Single(Client.Items(manager.GetArtistSearch(lastFm, "Mara Velde", 0)));
            Assert.Equal("Mara Velde", item.Key);
            XElement artist = XElement.Parse(manager.GetArtistResult(lastFm, item.Key, item.Value));
            Assert.Equal("Mara Velde", (string)artist.Element("name"));
            // The picture is downloaded into the temp folder, and the XML holds that local path
            // rather than the link.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "mara-velde.png"), (string)artist.Element("picture"));
            Assert.True(File.Exists((string)artist.Element("picture")));
            Assert.StartsWith("Mara Velde is a singer", (string)artist.Element("biography"));
            // The relations hold just these two artists, in this order, and each is typed as a
            // similar-artist relation.
            Assert.Equal(new string[] { "The Paper Lanterns", "Ivo Salt" },
                artist.Element("relations").Elements("relation").Select(r => (string)r.Element("ArtistName")).ToArray());
            Assert.All(artist.Element("relations").Elements("relation"),
                r => Assert.Equal(RelationTypes.relationTypeSimilarArtists, (int)r.Element("RelationType")));

            // An unknown artist gives an empty search string rather than XML.
            Assert.Equal("", manager.GetArtistSearch(lastFm, "Nobody Known", 0));
            // Asking for the result anyway gives the framework's empty answer, with its version
            // element and a text.
            Assert.Equal("<empty><framework-version>2</framework-version>No data found</empty>",
                manager.GetArtistResult(lastFm, "Nobody Known", "http://ws.audioscrobbler.com/2.0/?method=artist.getinfo&artist=Nobody+Known&api_key=KEY"));
        }

        [Fact]
        public void ArtistLookup_WithALanguageSetAlsoOffersTheEnglishOne()
        {
            int lastFm;
            BradevexPluginManager manager = Client.Manager(out lastFm, "LastFm Plug-in");
            // 2 is German.
            Client.Setting(manager, lastFm, "LastFmPlugin.LastFmPluginConfig", "LanguageIndex", 2);
            try
            {
                // With a language set, the search gives two items for the same artist: the
                // language one first, carrying the lang parameter, then the English one without
                // it.
                List<KeyValuePair<string, string>> items = Client.Items(manager.GetArtistSearch(lastFm, "Mara Velde", 0));
                Assert.Equal(2, items.Count);
                Assert.EndsWith("&lang=de", items[0].Value);
                Assert.DoesNotContain("lang=", items[1].Value);
                // The two biographies differ by language, which shows that the item's lang
                // parameter reaches the lookup.
                Assert.StartsWith("Mara Velde ist",
                    (string)XElement.Parse(manager.GetArtistResult(lastFm, items[0].Key, items[0].Value)).Element("biography"));
                Assert.StartsWith("Mara Velde is",
                    (string)XElement.Parse(manager.GetArtistResult(lastFm, items[1].Key, items[1].Value)).Element("biography"));
            }
            finally
            {
                // The setting is put back to 0, the value under which the other lookup test
                // expects a single item.
                Client.Setting(manager, lastFm, "LastFmPlugin.LastFmPluginConfig", "LanguageIndex", 0);
            }
        }
    }
}
