using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using RenbeZo;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The Discogs plugin (001) through the plugin manager, on the web stand-in.
    /// </summary>
    public class DiscogsPluginTests
    {
        /// <summary>
        /// Full name of the settings type inside the plugin's own assembly; Client.Setting loads
        /// that assembly from the plugin's file to reach it.
        /// </summary>
        const string Settings = "DiscogsPlugin.Properties.Settings";

        /// <summary>
        /// The index stays -1 when no plugin is named "Discogs Plug-in", and every later manager
        /// call in the test then gets -1.
        /// </summary>
        static BradevexPluginManager Discogs(out int index)
        {
            return Client.Manager(out index, "Discogs Plug-in");
        }

        /// <summary>
        /// Parses an album result and returns its track elements in document order. A result
        /// without a tracks element throws NullReferenceException.
        /// </summary>
        static List<XElement> Tracks(string albumXml)
        {
            return XElement.Parse(albumXml).Element("tracks").Elements("track").ToList();
        }

        [Fact]
        public void ImageSearch_HandsOnEachImageOfTheMatchingReleasesAndOfTheArtist()
        {
            int discogs;
            BradevexPluginManager manager = Discogs(out discogs);

            RecordingCallback album = new RecordingCallback();
            // Each match is handed to the callback as it is found, so the order of Matches is the
            // order the plugin reports them.
            manager.MultiDownloadAlbum(discogs, 0, "Mara Velde", "Harbour Lights", album);
            // The CD and the vinyl edition have images; the other editions have none.
            Assert.Equal(new string[] { "http://api.discogs.com/image/R-1001-1.jpeg", "http://api.discogs.com/image/R-1004-1.jpeg" },
                album.Matches.Select(m => m.FullSizeURL).ToArray());
            IBradevexImageMatchInfoCOM cover = album.Matches[0];
            Assert.Equal("Mara Velde - Harbour Lights", cover.Description);
            Assert.Equal("http://www.discogs.com/mara-velde-harbour-lights/release/1001", cover.SourceURL);
            Assert.Equal(600, cover.Width);
            Assert.Equal("Discogs", cover.Source);
            Assert.Equal(Path.Combine(Path.GetTempPath(), "R-150-1001-1.jpg"), cover.ThumbnailFile);
            // The thumbnail is already on disk in the temp folder when the match is handed over.
            Assert.True(File.Exists(cover.ThumbnailFile));

            RecordingCallback artist = new RecordingCallback();
            manager.MultiDownloadArtist(discogs, 0, "Mara Velde", artist);
            Assert.Equal(new string[] { "http://api.discogs.com/image/A-2001-2.jpeg", "http://api.discogs.com/image/A-2001-1.jpeg" },
                artist.Matches.Select(m => m.FullSizeURL).ToArray());
            Assert.Equal("http://www.discogs.com/artist/Mara+Velde", artist.Matches[0].SourceURL);

            // Stopped on the artist's first image: nothing more comes.
            RecordingCallback stopped = new RecordingCallback();
            // NotifyClient answers Matches.Count < Accept. After the first match, 1 < 1 is false,
            // which tells the plugin to stop.
            stopped.Accept = 1;
            manager.MultiDownloadArtist(discogs, 0, "Mara Velde", stopped);
            Assert.Single(stopped.Matches);

            // No artist is called "Velde" (the answer has no exact results): the images of the
            // releases found come instead.
            RecordingCallback releases = new RecordingCallback();
            manager.MultiDownloadArtist(discogs, 0, "Velde", releases);
            Assert.Equal(new string[] { "http://api.discogs.com/image/R-1001-1.jpeg", "http://api.discogs.com/image/R-1004-1.jpeg" },
                releases.Matches.Select(m => m.FullSizeURL).ToArray());
        }

        [Fact]
        public void TrackLookup_ListsTheReleasesThenGivesTheReleaseWithEveryTrack()
        {
            int discogs;
            BradevexPluginManager manager = Discogs(out discogs);

            // The arguments are title, artist, an empty third value and 0. Each item's key is the
            // release page, in search order.
            List<KeyValuePair<string, string>> releases = Client.Items(manager.GetTrackInformationSearch(discogs, "Low Tide", "Mara Velde", "", 0));
            Assert.Equal(new string[] { "http://www.discogs.com/mara-velde-harbour-lights/release/1001", "http://www.discogs.com/mara-velde-harbour-lights/release/1004" },
                releases.Select(r => r.Key).ToArray());

            // The key and data of a search item go back unchanged as the id and data of the result
            // call.
            XElement album = XElement.Parse(manager.GetTrackInformationResult(discogs, releases[0].Key, releases[0].Value));
            Assert.Equal("Harbour Lights", (string)album.Element("title"));
            Assert.Equal("Mara Velde", (string)album.Element("artist"));
            Assert.Equal("Harbour Records", (string)album.Element("publisher"));
            Assert.Equal("HR 001", (string)album.Element("catalog-number"));
            Assert.Equal(2007, (int)album.Element("release-year"));
            // The picture path points into the temp folder under the image's file name with a .jpg
            // extension: R-1001-1.jpeg becomes R-1001-1.jpg.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "R-1001-1.jpg"), (string)album.Element("picture"));
            XElement producer = album.Element("involvedpersons").Element("involvedperson");
            Assert.Equal("Producer", (string)producer.Element("Role"));
            Assert.Equal("Jon Brink", (string)producer.Element("Name"));

            List<XElement> tracks = Tracks(album.ToString());
            Assert.Equal(new string[] { "Harbour Lights", "Salt on the Window", "Low Tide" }, tracks.Select(t => (string)t.Element("title")).ToArray());
            Assert.Equal(new int[] { 1, 2, 3 }, tracks.Select(t => (int)t.Element("current-track")).ToArray());
            Assert.Equal(new int[] { 215, 187, 243 }, tracks.Select(t => (int)t.Element("duration")).ToArray());
            Assert.All(tracks, t => Assert.Equal("Folk", (string)t.Element("genre")));
            Assert.All(tracks, t => Assert.Equal(2007, (int)t.Element("release-year")));
            // Track artists with their joins ("Ivo Salt (2)" is shown without its number), and the
            // featured artist and the vocalist credited; the producer is not.
            Assert.Equal(new string[] { "Mara Velde feat. Ivo Salt", "Mara Velde & Ivo Salt", "Mara Velde feat. Lotte Krane" },
                tracks.Select(t => (string)t.Element("artist")).ToArray());
        }

        [Fact]
        public void TrackResult_TakesDiscAndTrackFromThePosition()
        {
            int discogs;
            BradevexPluginManager manager = Discogs(out discogs);
            // Positions "CD1-01" and "10-03".
            XElement box = XElement.Parse(manager.GetTrackInformationResult(discogs, "http://www.discogs.com/mara-velde-paper-moon-sessions/release/1002", ""));
            List<XElement> tracks = Tracks(box.ToString());
            // Disc and track are split at the dash. CD1-01 gives disc 1, track 1, and 10-03 gives
            // disc 10, track 3. total-cds is the highest disc, 10, although the release has two
            // tracks.
            Assert.Equal(new int[] { 1, 10 }, tracks.Select(t => (int)t.Element("current-cd")).ToArray());
            Assert.Equal(new int[] { 1, 3 }, tracks.Select(t => (int)t.Element("current-track")).ToArray());
            Assert.Equal(10, (int)box.Element("total-cds"));
            Assert.Equal(2010, (int)box.Element("release-year"));

            // Vinyl sides ("A1") and a cassette side ("A") are no numbers; an empty duration is 0.
            Assert.All(Tracks(manager.GetTrackInformationResult(discogs, "http://www.discogs.com/x/release/1004", "")),
                t => Assert.Equal(-1, (int)t.Element("current-track")));
            // Assert.Single fails unless release 1006 has exactly one track, and returns that
            // track.
            XElement side = Assert.Single(Tracks(manager.GetTrackInformationResult(discogs, "http://www.discogs.com/x/release/1006", "")));
            Assert.Equal(0, (int)side.Element("duration"));
        }

        [Fact]
        public void TrackSearch_LeavesOutTheKindsOfReleaseTheSettingsExclude()
        {
            int discogs;
            BradevexPluginManager manager = Discogs(out discogs);
            // Keeps the text after the last slash of each key, so .../release/1001 becomes 1001,
            // and joins the ids in result order.
            Func<string> releases = () => string.Join(",", Client.Items(manager.GetTrackInformationSearch(discogs, "Harbour Lights", "Mara Velde", "", 0))
                .Select(r => r.Key.Substring(r.Key.LastIndexOf('/') + 1)).ToArray());
            // With every kind included, all six releases come back.
            Assert.Equal("1001,1004,1005,1006,1008,1002", releases());

            // With no artist, the title alone is searched.
            KeyValuePair<string, string> lanterns = Client.Items(manager.GetTrackInformationSearch(discogs, "Lanterns", "", "", 0))[0];
            Assert.Equal("http://www.discogs.com/the-paper-lanterns-lanterns/release/1003", lanterns.Key);
            Assert.Equal(new string[] { "Lanterns", "The Long Canal" },
                Tracks(manager.GetTrackInformationResult(discogs, lanterns.Key, lanterns.Value)).Select(t => (string)t.Element("title")).ToArray());

            // Every setting the test may change; each is set back to true in the finally block.
            string[] names = { "IncludeVinyl", "IncludeDVD", "IncludeMaxiSingle", "IncludePromo", "IncludeCassette" };
            try
            {
                Client.Setting(manager, discogs, Settings, "IncludeCassette", false);
                // A promo cassette is left out only when promos are left out too.
                Assert.Equal("1001,1004,1005,1006,1008,1002", releases());
                Client.Setting(manager, discogs, Settings, "IncludeVinyl", false);
                Client.Setting(manager, discogs, Settings, "IncludeDVD", false);
                // Turning off vinyl and DVD drops 1004 and 1008.
                Assert.Equal("1001,1005,1006,1002", releases());
                Client.Setting(manager, discogs, Settings, "IncludeMaxiSingle", false);
                Client.Setting(manager, discogs, Settings, "IncludePromo", false);
                // Turning off maxi-singles and promos as well drops 1005 and 1006.
                Assert.Equal("1001,1002", releases());
            }
            finally
            {
                // Runs even when an assertion fails; otherwise a setting turned off here would
                // stay false in the plugin's Settings.Default for any later call that reads it.
                foreach (string name in names)
                    Client.Setting(manager, discogs, Settings, name, true);
            }
        }

        [Fact]
        public void ArtistLookup_GivesPictureRealNameProfileUrlsAndRelations()
        {
            int discogs;
            BradevexPluginManager manager = Discogs(out discogs);

            // Assert.Single fails unless the search gives exactly one item, and returns it. Its
            // key is the artist page, with the name's space written as +.
            KeyValuePair<string, string> item = Assert.Single(Client.Items(manager.GetArtistSearch(discogs, "Mara Velde", 0)));
            Assert.Equal("http://www.discogs.com/artist/Mara+Velde", item.Key);
            XElement artist = XElement.Parse(manager.GetArtistResult(discogs, item.Key, item.Value));
            Assert.Equal("Mara Velde", (string)artist.Element("name"));
            Assert.Equal("Maria van der Velde", (string)artist.Element("born-name"));
            // The primary image, although it is listed second.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "A-2001-1.jpg"), (string)artist.Element("picture"));
            Assert.StartsWith("Mara Velde is a singer", (string)artist.Element("biography"));
            Assert.Equal("http://www.maravelde.example.org", (string)artist.Element("urls").Element("url"));
            // The client reads the fields after the biography back as well.
            ArtistResult read = (ArtistResult)new XmlSerializer(typeof(ArtistResult)).Deserialize(new StringReader(manager.GetArtistResult(discogs, item.Key, item.Value)));
            Assert.StartsWith("Mara Velde is a singer", read.Biography.Text);
            Assert.Equal(2, read.RelationList.Count);
            // Each relation is compared as name:type, with the type codes as the plugin writes
            // them.
            Assert.Equal(new string[] { "M. Velde:99", "The Paper Lanterns:7" }, artist.Element("relations").Elements("relation")
                .Select(r => (string)r.Element("ArtistName") + ":" + (string)r.Element("RelationType")).ToArray());
        }

        [Fact]
        public void ArtistLookup_FindsNamesWrittenTheDatabasesWayAndFallsBackToTheOtherResults()
        {
            int discogs;
            BradevexPluginManager manager = Discogs(out discogs);

            // "The Paper Lanterns" is asked for as "Paper Lanterns, The" and shown as it was asked.
            KeyValuePair<string, string> band = Assert.Single(Client.Items(manager.GetArtistSearch(discogs, "The Paper Lanterns", 0)));
            XElement artist = XElement.Parse(manager.GetArtistResult(discogs, band.Key, band.Value));
            Assert.Equal("The Paper Lanterns", (string)artist.Element("name"));
            Assert.Equal(Path.Combine(Path.GetTempPath(), "A-2002-1.jpg"), (string)artist.Element("picture"));
            Assert.Equal(new string[] { "Lanterns Trio:99", "Mara Velde:6", "Pieter Bos:6" }, artist.Element("relations").Elements("relation")
                .Select(r => (string)r.Element("ArtistName") + ":" + (string)r.Element("RelationType")).ToArray());

            // A name that only begins with "The" is asked for as it is.
            Assert.Single(Client.Items(manager.GetArtistSearch(discogs, "Theo Brink", 0)));

            // No artist is called "Velde": the artists whose names hold it are listed instead.
            KeyValuePair<string, string> other = Assert.Single(Client.Items(manager.GetArtistSearch(discogs, "Velde", 0)));
            Assert.Equal("http://www.discogs.com/artist/Mara+Velde", other.Key);
        }

        [Fact]
        public void Lookups_OfAnEmptyOrUnknownIdGiveEmptyOrErrorResults()
        {
            int discogs;
            BradevexPluginManager manager = Discogs(out discogs);
            // An empty id gives a fixed document rather than an error.
            Assert.Equal("<empty><framework-version>2</framework-version>No data found</empty>", manager.GetArtistResult(discogs, "", ""));
            // An unknown release id gives the bare error document.
            Assert.Equal("<error>error</error>", manager.GetTrackInformationResult(discogs, "http://www.discogs.com/x/release/9999", ""));
            // An unknown artist page is not caught: the WebException reaches the caller.
            Assert.Throws<WebException>(() => manager.GetArtistResult(discogs, "http://www.discogs.com/artist/Nobody", ""));
            // A search without hits gives an empty string, not a document, so Client.Items cannot
            // be used on it.
            Assert.Equal("", manager.GetTrackInformationSearch(discogs, "Nothing Like It", "Nobody", "", 0));
        }

        /// <summary>
        /// Runs ConfigurePlugin while a timer, on the dialog's own message loop, unticks one box and
        /// presses the named button.
        /// </summary>
        static int Configure(BradevexPluginManager manager, int index, string box, string button)
        {
            // The timer is started before ConfigurePlugin shows the dialog, and its tick runs on
            // that dialog's message loop. All boxes are changed in a first pass before any button
            // is pressed, so a button that closes the form never comes before the untick.
            Timer timer = Client.WhenAFormOpens(delegate(Form form)
            {
                foreach (Control control in form.Controls)
                {
                    // A control whose text matches must be a CheckBox, or the cast throws.
                    if (control.Text == box)
                        ((CheckBox)control).Checked = false;
                }
                foreach (Control control in form.Controls)
                {
                    if (control.Text == button)
                        ((Button)control).PerformClick();
                }
            });
            try
            {
                // The finally disposes the timer even if the call throws or no form ever opened,
                // so its tick cannot reach a later form.
                return manager.ConfigurePlugin(index);
            }
            finally
            {
                timer.Dispose();
            }
        }

        [Fact]
        public void Configure_OkSavesTheBoxesAndCancelSavesNothing()
        {
            int discogs;
            BradevexPluginManager manager = Discogs(out discogs);
            try
            {
                // Cancel answers 1. Setting returns the stored value, still true, while writing
                // true again.
                Assert.Equal(1, Configure(manager, discogs, "Include vinyl releases", "Cancel"));
                Assert.Equal(true, Client.Setting(manager, discogs, Settings, "IncludeVinyl", true));

                // OK answers 0 and stores the unticked DVD box as false. Vinyl is still true
                // because the Cancel stored nothing.
                Assert.Equal(0, Configure(manager, discogs, "Include DVD releases", "OK"));
                Assert.Equal(false, Client.Setting(manager, discogs, Settings, "IncludeDVD", true));
                Assert.Equal(true, Client.Setting(manager, discogs, Settings, "IncludeVinyl", true));
            }
            finally
            {
                // Saved again with every box ticked.
                Client.Setting(manager, discogs, Settings, "IncludeDVD", true);
                // DVD is set back first, so the dialog opens with every box ticked. The empty box
                // name matches only a control with empty text.
                Assert.Equal(0, Configure(manager, discogs, "", "OK"));
            }
        }
    }
}
