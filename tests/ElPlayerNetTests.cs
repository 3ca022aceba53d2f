using System;
using ElPlayerNet;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The lyrics bridge (012 over 003): the lyrics application is reached over COM only.
    /// </summary>
    public class ElPlayerNetTests
    {
        [Fact]
        public void FindLyrics_LooksForTheLyricsApplicationByItsProgId()
        {
            BradevexElPlayerNet player = new BradevexElPlayerNet();
            // Nothing was started, so there is nothing to close.
            player.FinalizeApp();
            // Mono has no COM: the ProgID lookup is where the host stops.
            Exception noCom = Assert.ThrowsAny<Exception>(() => player.FindLyrics("Mara Velde", "Low Tide"));
            Assert.Contains("Unmanaged activation", noCom.Message);
        }
    }
}
