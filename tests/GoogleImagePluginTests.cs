/*
 * Checks the Google image plugin through BradevexPluginManager. Client.Manager finds the plugin's
 * index by name, and each MultiDownload call hands its matches to a RecordingCallback, whose list
 * the test then inspects. The album and artist matches are checked for description, links, size,
 * picture type, source and thumbnail file, and a second page of artist results comes back empty.
 */
using RenbeZo;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The Google image plugin (005) through the plugin manager.
    /// </summary>
    public class GoogleImagePluginTests
    {
        [Fact]
        public void AlbumAndArtistSearch_HandOnTheMatchesAsFrontCovers()
        {
            int google;
            BradevexPluginManager manager = Client.Manager(out google, "GoogleImage Plug-in");

            RecordingCallback album = new RecordingCallback();
            manager.MultiDownloadAlbum(google, 0, "Mara Velde", "Paper Moon Sessions", album);
            IBradevexImageMatchInfoCOM match = Assert.Single(album.Matches);
            Assert.Equal("Mara Velde - Paper Moon Sessions", match.Description);
            Assert.Equal("http://userserve-ak.last.fm/serve/174/paper-moon-sessions.gif", match.FullSizeURL);
            Assert.Equal(174, match.Height);
            // ImageType is a byte, so the enum is cast to byte for the comparison.
            Assert.Equal((byte)BradevexPictureType.Front, match.ImageType);
            Assert.Equal("Google", match.Source);
            Assert.EndsWith(".gif", match.ThumbnailFile);

            RecordingCallback artist = new RecordingCallback();
            manager.MultiDownloadArtist(google, 0, "Paper Lanterns", artist);
            Assert.Equal(new string[] { "The Paper Lanterns", "The Paper Lanterns - Lanterns" },
                artist.Matches.ConvertAll(m => m.Description).ToArray());

            // Page 1 starts at the ninth result: past the end of these.
            RecordingCallback next = new RecordingCallback();
            // This is the same search asked for page 1, and neither of the page-0 matches reaches
            // it.
            manager.MultiDownloadArtist(google, 1, "Paper Lanterns", next);
            Assert.Empty(next.Matches);
        }
    }
}
