/*
 * Tests BradevexPluginManager as the client program uses it: Initialize scans a folder, plugins
 * are then addressed by their index in the manager's list, and each lookup forwards to the plugin
 * and returns its XML. Discover maps plugin names to their entries, so tests can check the
 * capability flags and find a plugin's index from the dictionary's key order. The forwarding
 * plugin in the test output folder checks that arguments are passed through, and its Broken flag
 * shows how the manager reacts when a plugin can't be created. Further tests cover picture
 * downloads, the multi-download callback and indexes outside the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RenbeZo;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The plugin manager (007+008 RenbeZo) as the client program calls it.
    /// </summary>
    public class RenbeZoTests
    {
        static Dictionary<string, IBradevexPlugin> Discover(BradevexPluginManager manager, string folder)
        {
            // The folder is scanned before counting, and a duplicate plugin name would make Add
            // throw.
            manager.Initialize(folder);
            Dictionary<string, IBradevexPlugin> byName = new Dictionary<string, IBradevexPlugin>();
            for (int i = 0; i < manager.PluginCount(); i++)
                byName.Add(manager.GetPlugin(i).PluginName, manager.GetPlugin(i));
            return byName;
        }

        [Fact]
        public void Initialize_ListsEachPluginWithTheCapabilitiesItsClassImplements()
        {
            Dictionary<string, IBradevexPlugin> plugins = Discover(new BradevexPluginManager(), Paths.Plugins);

            IBradevexPlugin musicBrainz = plugins["MusicBrainz Plug-in"];
            Assert.Equal("1.1.0.0", musicBrainz.PluginVersion);
            // InternalPluginType comes back as an int, so the enum is cast to int for the
            // comparison.
            Assert.Equal((int)BradevexPluginType.TrackInformation, musicBrainz.InternalPluginType);
            Assert.True(musicBrainz.SupportsTrackInfoEx);
            Assert.False(musicBrainz.SupportsConfig || musicBrainz.SupportsMultiDownloadAlbum || musicBrainz.SupportsMultiDownloadArtist
                || musicBrainz.SupportsArtistInfoEx || musicBrainz.SupportsLyricsEx || musicBrainz.SupportsAudioCD);
            Assert.EndsWith("MusicBrainzPlugin.dll", musicBrainz.Filename);

            IBradevexPlugin lastFm = plugins["LastFm Plug-in"];
            Assert.Equal("1.1.0.0", lastFm.PluginVersion);
            Assert.Equal((int)BradevexPluginType.NONE, lastFm.InternalPluginType);
            Assert.True(lastFm.SupportsConfig && lastFm.SupportsArtistInfoEx
                && lastFm.SupportsMultiDownloadAlbum && lastFm.SupportsMultiDownloadArtist);
            Assert.False(lastFm.SupportsTrackInfoEx || lastFm.SupportsAlbumReview || lastFm.SupportsArtistInfoByMBID);

            foreach (string name in new string[] { "Yahoo Plug-in", "GoogleImage Plug-in" })
            {
                IBradevexPlugin images = plugins[name];
                Assert.True(images.SupportsMultiDownloadAlbum && images.SupportsMultiDownloadArtist);
                Assert.False(images.SupportsConfig || images.SupportsTrackInfoEx || images.SupportsArtistInfoEx);
            }
            // The two image plugins report different type values, although their flags match.
            Assert.Equal((int)BradevexPluginType.DownloaderMulti, plugins["Yahoo Plug-in"].InternalPluginType);
            Assert.Equal((int)BradevexPluginType.MultiDownloader, plugins["GoogleImage Plug-in"].InternalPluginType);
        }

        [Fact]
        public void Initialize_MissingFolderThrowsAndListsNothing()
        {
            BradevexPluginManager manager = new BradevexPluginManager();
            Assert.Throws<DirectoryNotFoundException>(() => manager.Initialize(Path.Combine(Paths.Plugins, "missing")));
            Assert.Equal(0, manager.PluginCount());
        }

        [Fact]
        public void MultiDownload_HandsEachMatchToTheClientAsItsOwnCopyAndStopsWhenItAnswersFalse()
        {
            int yahoo;
            BradevexPluginManager manager = Client.Manager(out yahoo, "Yahoo Plug-in");

            RecordingCallback all = new RecordingCallback();
            manager.MultiDownloadArtist(yahoo, 0, "Mara Velde", all);
            // The callback accepted every match here, and there are three of them.
            Assert.Equal(3, all.Matches.Count);
            IBradevexImageMatchInfoCOM first = all.Matches[0];
            // The callback gets the manager's own match class, with a separate object for each
            // match rather than one instance reused.
            Assert.IsType<BradevexImageMatchInfoCOM>(first);
            Assert.Equal("Mara Velde", first.Description);
            Assert.Equal("http://userserve-ak.last.fm/serve/500/mara-velde.png", first.FullSizeURL);
            Assert.Equal(first.FullSizeURL, first.SourceURL);
            Assert.Equal(500, first.Width);
            Assert.Equal(400, first.Height);
            Assert.Equal("Yahoo", first.Source);
            Assert.Equal(0, first.ImageType);
            Assert.True(File.Exists(first.ThumbnailFile));
            Assert.NotSame(all.Matches[0], all.Matches[1]);
            Assert.Equal("Mara Velde - Harbour Lights", all.Matches[1].Description);

            RecordingCallback one = new RecordingCallback();
            // With Accept set to 1 only one match is recorded, because the manager stops once the
            // callback answers false.
            one.Accept = 1;
            manager.MultiDownloadArtist(yahoo, 0, "Mara Velde", one);
            Assert.Single(one.Matches);
        }

        [Fact]
        public void Lookups_ForwardTheClientsArgumentsAndReturnThePluginsXml()
        {
            BradevexPluginManager manager = new BradevexPluginManager();
            // Discovery scans the test output folder, where the forwarding plugin is built.
            Dictionary<string, IBradevexPlugin> plugins = Discover(manager, AppDomain.CurrentDomain.BaseDirectory);
            IBradevexPlugin plugin = plugins["Forwarding test plug-in"];
            Assert.True(plugin.SupportsLyricsEx && plugin.SupportsAudioCD && plugin.SupportsAudioCDEx && plugin.SupportsAlbumReview
                && plugin.SupportsArtistInfoByMBID && plugin.SupportsAlbumInfoByMBID);
            // The manager's index equals the name's position among the keys, which were added in
            // the manager's list order.
            int i = new List<string>(plugins.Keys).IndexOf("Forwarding test plug-in");

            // Search and result calls pair up: the search item's key and value go back unchanged
            // into the result call.
            KeyValuePair<string, string> lyrics = Client.Items(manager.GetLyricsSearch(i, "Low Tide", "Mara Velde", 2))[0];
            Assert.Equal("Mara Velde|Low Tide", lyrics.Key);
            // The page number 2 reaches the result call as the item's data.
            Assert.Contains("<![CDATA[lyrics of Mara Velde|Low Tide page 2]]>", manager.GetLyricsResult(i, lyrics.Key, lyrics.Value));

            KeyValuePair<string, string> cd = Client.Items(manager.GetAudioCDSearch(i, "E:", 3))[0];
            Assert.Contains("<title>cd E: page 3</title>", manager.GetAudioCDResult(i, cd.Key, cd.Value));
            Assert.Contains("<title>cd in F:</title>", manager.GetAudioCDInformation(i, "F:"));
            Assert.Contains("<![CDATA[review of Mara Velde - Lanterns]]>", manager.GetAlbumReview(i, "Lanterns", "Mara Velde"));
            Assert.Contains("<name>mb-1 (puid)</name>", manager.GetArtistResultByMBID(i, "mb-1", true));
            Assert.Contains("<title>Lanterns mb-2 quietly</title>", manager.GetAlbumResultByMBID(i, "mb-2", "Lanterns", false, true));
        }

        [Fact]
        public void DownloadPicture_SavesTheImageInTheTempFolderWithItsRealFormatsExtension()
        {
            StandIn.Start();
            BradevexPluginManager manager = new BradevexPluginManager();

            // The URL's ".jpeg" becomes ".jpg", and the file is saved in the temp folder under the
            // name taken from the link.
            string jpeg = manager.DownloadPicture("http://userserve-ak.last.fm/serve/126/ivo-salt.jpeg");
            Assert.Equal(Path.Combine(Path.GetTempPath(), "ivo-salt.jpg"), jpeg);
            byte[] bytes = File.ReadAllBytes(jpeg);
            // FF D8 is the start-of-image marker that opens a JPEG file.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new byte[] { bytes[0], bytes[1] });

            string png = manager.DownloadPicture("http://userserve-ak.last.fm/serve/500/mara-velde.png");
            Assert.Equal(Path.Combine(Path.GetTempPath(), "mara-velde.png"), png);
            // The second byte of a PNG signature is 'P'.
            Assert.Equal((byte)'P', File.ReadAllBytes(png)[1]);

            // A picture the server doesn't have gives the empty string, not a path.
            Assert.Equal("", manager.DownloadPicture("http://userserve-ak.last.fm/serve/500/nobody.png"));
        }

        [Fact]
        public void APluginThatCanNotBeCreated_IsLeftOutOrGivesTheDefaults()
        {
            BradevexPluginManager manager = new BradevexPluginManager();
            Dictionary<string, IBradevexPlugin> plugins = Discover(manager, AppDomain.CurrentDomain.BaseDirectory);
            int i = new List<string>(plugins.Keys).IndexOf("Forwarding test plug-in");
            // The flag is set after discovery, so the plugin is already listed but every later
            // attempt to create it throws.
            Forwarding.HeliumMusicManagerPlugin.Broken = true;
            try
            {
                // When the plugin can't be created, ConfigurePlugin still gives 1 and each lookup
                // gives the empty string.
                Assert.Equal(1, manager.ConfigurePlugin(i));
                Assert.Equal("", manager.GetLyricsSearch(i, "Low Tide", "Mara Velde", 0));
                Assert.Equal("", manager.GetAlbumReview(i, "Lanterns", "Mara Velde"));
                Assert.Equal("", manager.GetArtistResultByMBID(i, "mb-1", false));

                BradevexPluginManager later = new BradevexPluginManager();
                // A manager that discovers plugins while creation fails leaves this plugin out of
                // its list.
                Assert.False(Discover(later, AppDomain.CurrentDomain.BaseDirectory).ContainsKey("Forwarding test plug-in"));
            }
            finally
            {
                // The flag is reset in finally, because the static value would otherwise break
                // discovery in every later test.
                Forwarding.HeliumMusicManagerPlugin.Broken = false;
            }
        }

        [Fact]
        public void AnIndexOutsideTheList_Throws()
        {
            int lastFm;
            BradevexPluginManager manager = Client.Manager(out lastFm, "LastFm Plug-in");
            int count = manager.PluginCount();
            // PluginCount is one past the last valid index, and the -1 below checks the lower
            // bound.
            Assert.Throws<ArgumentOutOfRangeException>(() => manager.GetPlugin(count));
            Assert.Throws<ArgumentOutOfRangeException>(() => manager.ConfigurePlugin(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => manager.GetArtistSearch(count, "Mara Velde", 0));
        }
    }
}
