using System;
using System.Linq;
using System.Net;
using System.Threading;
using AudioScrobbler;
using Helper;
using RenbeZo;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The scrobbler (011) as the client calls it, checked by what the web stand-in recorded.
    /// </summary>
    public class AudioScrobblerTests
    {
        /// <summary>
        /// Runs the calls and returns what the stand-in recorded meanwhile (waiting a little for a
        /// request that the code sends without reading the answer).
        /// </summary>
        static string[] Recorded(int expected, Action calls)
        {
            WebServices.Server server = StandIn.Start();
            int before = server.Records.Length;
            calls();
            // Polls at most 50 times at 100 ms, about five seconds, and stops once the expected
            // number of new records exists. With expected 0 it returns at once, and any shortfall
            // is left for the caller's assertion to show.
            for (int wait = 0; wait < 50 && server.Records.Length - before < expected; wait++)
                Thread.Sleep(100);
            return server.Records.Skip(before).ToArray();
        }

        static BradevexASLib Lib(string user, string password)
        {
            BradevexASLib lib = new BradevexASLib();
            lib.SetUserData(user, password);
            return lib;
        }

        [Fact]
        public void LoveBanAndPlaylist_ReachTheUsersAccount()
        {
            BradevexASLib lib = Lib("mara", "lanterns");
            // Six records: each of the three calls is preceded by its own handshake.
            string[] records = Recorded(6, () =>
            {
                lib.LoveTrack("Mara Velde", "Low Tide");
                lib.BanTrack("Mara Velde", "Paper Moon");
                lib.AddToLastFMPlaylist("Mara Velde", "Harbour Lights");
            });
            Assert.Equal(new string[] {
                "handshake mara: OK", "loveTrack mara: Mara Velde - Low Tide",
                "handshake mara: OK", "banTrack mara: Mara Velde - Paper Moon",
                "handshake mara: OK", "addTrackToUserPlaylist mara: Mara Velde - Harbour Lights" }, records);
        }

        [Fact]
        public void Tags_ReachTheTrackAndTheArtistWithTheirNamesAsWritten()
        {
            BradevexASLib lib = Lib("mara", "lanterns");
            string[] records = Recorded(4, () =>
            {
                lib.TagTrack("Mara Velde", "Low Tide", "sea folk");
                // The artist name carries &, quotes and angle brackets, and the record repeats it
                // unchanged, so it must survive whatever encoding the request used. Indexes 1 and
                // 3 skip the two handshakes.
                lib.TagArtist("Tom & Jerry's \"<Band>\"", "", "duo");
            });
            Assert.Equal("tagTrack mara: Mara Velde - Low Tide [sea folk] append", records[1]);
            Assert.Equal("tagArtist mara: Tom & Jerry's \"<Band>\" [duo] append", records[3]);
        }

        [Fact]
        public void TwitterAndMachineIP()
        {
            // A fresh library with no user data: the Twitter credentials travel as arguments, and
            // no handshake is recorded.
            string[] records = Recorded(1, () => new BradevexASLib().UpdateTwitter("maravelde", "harbour", "Listening to Low Tide & more"));
            Assert.Equal(new string[] { "twitter maravelde: Listening to Low Tide & more" }, records);
            // Each update is answered before the next goes out.
            records = Recorded(3, () => { for (int i = 1; i <= 3; i++) new BradevexASLib().UpdateTwitter("maravelde", "harbour", "Update " + i); });
            Assert.Equal(new string[] { "twitter maravelde: Update 1", "twitter maravelde: Update 2", "twitter maravelde: Update 3" }, records);

            string ip = new BradevexASLib().getMachineIP();
            // IPAddress.Parse throws if the answer is not an address, and the address must be one
            // of this host's own.
            Assert.Contains(IPAddress.Parse(ip), Dns.GetHostEntry(Dns.GetHostName()).AddressList);
        }

        [Fact]
        public void AWrongPassword_IsRefusedEverywhere()
        {
            BradevexASLib lib = Lib("mara", "wrong");
            // The handshake fails, so a love is never sent: the submitter is left uninitialized.
            string[] records = Recorded(1, () => Assert.Throws<UninitializedException>(() => lib.LoveTrack("Mara Velde", "Low Tide")));
            Assert.Equal(new string[] { "handshake mara: BADAUTH" }, records);

            // A tag is sent anyway, and refused three times.
            records = Recorded(4, () => lib.TagTrack("Mara Velde", "Low Tide", "folk"));
            Assert.Equal(new string[] { "handshake mara: BADAUTH", "tagTrack mara: refused", "tagTrack mara: refused", "tagTrack mara: refused" }, records);

            records = Recorded(1, () => new BradevexASLib().UpdateTwitter("maravelde", "wrong", "nope"));
            Assert.Equal(new string[] { "twitter: refused" }, records);
        }

        [Fact]
        public void Submitter_RetriesThreeTimesAndAfterMoreThanSixFailuresAnswersUnreachableOnce()
        {
            ASSubmitter submitter = new ASSubmitter("mara", Web.MD5Hash("wrong"));
            ASTrack track = new ASTrack("Mara Velde", "Harbour Lights", "Low Tide");
            // Each Submit with the wrong password tries three times and answers Failed, so the
            // three calls make nine failures. The fourth call, past six, answers Unreachable
            // without sending anything.
            for (int call = 0; call < 3; call++)
            {
                string[] tries = Recorded(3, () => Assert.Equal(Response.Failed, submitter.Submit(track, "folk", SubmitType.Track)));
                Assert.Equal(3, tries.Length);
            }
            Assert.Empty(Recorded(0, () => Assert.Equal(Response.Unreachable, submitter.Submit(track, "folk", SubmitType.Album))));
            // The count starts again.
            Assert.Equal(3, Recorded(3, () => Assert.Equal(Response.Failed, submitter.Submit(track, "folk", SubmitType.Artist))).Length);

            // ASTrack's second argument is what tagAlbum reports as the album, giving "Mara Velde
            // - Harbour Lights". No handshake is recorded before the submission.
            ASSubmitter right = new ASSubmitter("mara", Web.MD5Hash("lanterns"));
            Assert.Equal(new string[] { "tagAlbum mara: Mara Velde - Harbour Lights [rock] append" },
                Recorded(1, () => Assert.Equal(Response.Submitted, right.Submit(track, "rock", SubmitType.Album))));
        }
    }
}
