using System.IO;
using RenbeZo;
using Xunit;
using YahooPlugin;

namespace BackEnd.Tests
{
    /// <summary>
    /// The Yahoo plugin (002 with 006 Com.RenmeTro.YahooAPI) through the plugin manager.
    /// </summary>
    public class YahooPluginTests
    {
        [Fact]
        public void AlbumSearch_HandsTheBestMatchFirstWithItsThumbnail()
        {
            int yahoo;
            BradevexPluginManager manager = Client.Manager(out yahoo, "Yahoo Plug-in");
            RecordingCallback callback = new RecordingCallback();
            manager.MultiDownloadAlbum(yahoo, 0, "Mara Velde", "Harbour Lights", callback);

            // "Mara Velde - Harbour Lights" asks for any of its words: both releases and the artist.
            Assert.Equal(3, callback.Matches.Count);
            IBradevexImageMatchInfoCOM best = callback.Matches[0];
            Assert.Equal("Mara Velde - Harbour Lights", best.Description);
            Assert.Equal("http://userserve-ak.last.fm/serve/300/harbour-lights.jpg", best.FullSizeURL);
            Assert.Equal(300, best.Width);
            Assert.Equal(Path.Combine(Path.GetTempPath(), "harbour-lights.jpg.jpg"), best.ThumbnailFile);
            Assert.True(File.Exists(best.ThumbnailFile));
        }

        [Fact]
        public void GetData_ReturnsTheServicesAnswerUnparsed()
        {
            StandIn.Start();
            string data = new YahooDownloader().getData("Lanterns");
            Assert.Contains("<ResultSet totalResultsAvailable=\"2\"", data);
            Assert.Contains("<Summary>The Paper Lanterns - Lanterns</Summary>", data);
            // A title with an ampersand is asked for whole.
            Assert.Contains("<ResultSet totalResultsAvailable=\"1\"", new YahooDownloader().getData("Mara Velde & Paper Moon"));
        }
    }
}
