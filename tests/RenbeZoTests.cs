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
        static Dictionary<string, IBradevexPlugin> Discover(BradevexPluginManager manager)
        {
            manager.Initialize(Paths.Plugins);
            Dictionary<string, IBradevexPlugin> byName = new Dictionary<string, IBradevexPlugin>();
            for (int i = 0; i < manager.PluginCount(); i++)
                byName.Add(manager.GetPlugin(i).PluginName, manager.GetPlugin(i));
            return byName;
        }

        [Fact]
        public void Initialize_ListsEachPluginWithTheCapabilitiesItsClassImplements()
        {
            Dictionary<string, IBradevexPlugin> plugins = Discover(new BradevexPluginManager());

            IBradevexPlugin musicBrainz = plugins["MusicBrainz Plug-in"];
            Assert.Equal("1.1.0.0", musicBrainz.PluginVersion);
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
    }
}
