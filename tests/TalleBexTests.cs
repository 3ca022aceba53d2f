/*
 * Tests drive the connector against device folders made in the temp directory. NewIpod lays out
 * one folder, and Connect publishes a list of folders through the process-wide IPOD_FOLDERS
 * variable and initialises a connector. WithTracks builds on both to give a saved device with
 * three tracks. Because the variable is shared by the whole process, each Connect replaces what
 * earlier calls set, and a connector only sees a changed list after refreshDeviceList. Most tests
 * write through one connector, call SaveDatabaseChanges, then connect again to check what was
 * stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SharePodLib;
using TalleBex;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The iPod library (018) as the client calls it (InitControl first), on iPods that are folders
    /// (stubs/SharePodLib).
    /// </summary>
    public class TalleBexTests
    {
        /// <summary>
        /// Keeps every code passed to NotifyClient in arrival order, so a test can compare the
        /// whole sequence of added and removed events.
        /// </summary>
        class Notifications : IBradevexIPodNotificationObjectEx
        {
            public List<int> Codes = new List<int>();

            public void NotifyClient(int NotifyCode)
            {
                Codes.Add(NotifyCode);
            }
        }

        /// <summary>
        /// A new iPod folder; a name or false for On-The-Go go into its database.
        /// </summary>
        static string NewIpod(string name, bool otg)
        {
            // A fresh GUID per call keeps devices from different tests and calls apart in the
            // shared temp directory.
            string folder = Path.Combine(Path.GetTempPath(), "ipod-" + Guid.NewGuid().ToString("N"));
            // The iTunes folder is made even without a database, so a device with no name is still
            // a folder the connector lists.
            Directory.CreateDirectory(Path.Combine(folder, "iPod_Control/iTunes"));
            // With a null name no database XML is written, and the device then reports its folder
            // name, as the refresh check in the first test shows.
            if (name != null)
                File.WriteAllText(Path.Combine(folder, "iPod_Control/iTunes/iTunesDB.xml"),
                    new XElement("ipod", new XAttribute("Name", name), new XAttribute("SupportsOTG", otg)).ToString());
            return folder;
        }

        /// <summary>
        /// Sets the variable before the connector is built and initialised, so initialisation finds
        /// exactly these folders; any earlier value is overwritten.
        /// </summary>
        static BradevexIpodConnector Connect(params string[] folders)
        {
            Environment.SetEnvironmentVariable("IPOD_FOLDERS", string.Join(Path.PathSeparator.ToString(), folders));
            BradevexIpodConnector connector = new BradevexIpodConnector();
            connector.InitControl("BackEnd.Tests", string.Empty);
            return connector;
        }

        /// <summary>
        /// Every track made here carries the same album, which the TrackExists checks rely on.
        /// </summary>
        static BradevexIpodTagHandler Tags(string artist, string title, int track)
        {
            BradevexIpodTagHandler tags = new BradevexIpodTagHandler();
            tags.Artist = artist;
            tags.Title = title;
            tags.Album = "Harbour Lights";
            tags.CurrentTrack = track;
            return tags;
        }

        /// <summary>
        /// An iPod holding three tracks (IDs 0, 1, 2), saved.
        /// </summary>
        static BradevexIpodConnector WithTracks(out string folder)
        {
            // Three one-second WAV files built from 440, 540 and 640 are sent to playlist 0, each
            // expected to return 0. IDs are handed out in send order.
            folder = NewIpod("Mara's iPod", true);
            BradevexIpodConnector ipod = Connect(folder);
            string[] titles = { "Harbour Lights", "Salt on the Window", "Low Tide" };
            for (int i = 0; i < 3; i++)
                Assert.Equal(0, ipod.SendFileToDevice(0, ImGenPUIDTests.Wav(440 + i * 100, 1, 2, 16), Tags("Mara Velde", titles[i], i + 1), 0));
            // Saving here lets callers open the folder again with Connect and find the three
            // tracks.
            ipod.SaveDatabaseChanges(0);
            return ipod;
        }

        /// <summary>
        /// Builds the tracks/track XML that the bulk copy, delete and order methods take; List(2,
        /// 0) gives two track elements with ids 2 and 0 in that order.
        /// </summary>
        static string List(params int[] ids)
        {
            return new XElement("tracks", ids.Select(id => new XElement("track", new XAttribute("id", id)))).ToString();
        }

        [Fact]
        public void Devices_AreFoundDescribedAndReported()
        {
            string first = NewIpod("Mara's iPod", true), second = NewIpod(null, true);
            BradevexIpodConnector ipod = Connect(first);
            Assert.Equal(1, ipod.NumberOfConnectedDevices());
            Assert.Equal("Mara's iPod", ipod.DeviceName(0));
            // Initialisation already reports the device it found, so the last notified name is set
            // although no notification object exists yet.
            Assert.Equal("Mara's iPod", ipod.LastNotificationDevice);
            Assert.True(ipod.DeviceIsAlive(0));
            Assert.True(ipod.IsWritable(0));
            Assert.True(ipod.FreeSpaceAvailable(0) > 0);
            XElement information = XElement.Parse(ipod.ExportDeviceInformation(0));
            Assert.Equal("Mara's iPod", (string)information.Element("Name"));
            Assert.Equal(0, (int)information.Element("NumberOfTracks"));
            Assert.True((bool)information.Element("SupportsOTG"));

            // The listener is attached after the first device was found, so only later events
            // reach it.
            Notifications notifications = new Notifications();
            ipod.SetNotificationObject(notifications);
            // Changing the variable alone changes nothing; refreshDeviceList picks up the second
            // folder and raises one added event.
            Environment.SetEnvironmentVariable("IPOD_FOLDERS", first + Path.PathSeparator + second);
            ipod.refreshDeviceList();
            Assert.Equal(2, ipod.NumberOfConnectedDevices());
            // The second folder has no database, so its name falls back to the folder's own name.
            Assert.Equal(Path.GetFileName(second), ipod.LastNotificationDevice);
            // Ejecting raises the removed event and names the first device. The following refresh
            // keeps it out although its folder is still in the variable, leaving the unnamed
            // device at index 0.
            ipod.EjectDevice(0);
            Assert.Equal(new int[] { BradevexIpodConnector.NOTIFY_DEVICE_ADDED, BradevexIpodConnector.NOTIFY_DEVICE_REMOVED }, notifications.Codes);
            Assert.Equal("Mara's iPod", ipod.LastNotificationDevice);
            ipod.refreshDeviceList();
            Assert.Equal(1, ipod.NumberOfConnectedDevices());
            Assert.Equal(Path.GetFileName(second), ipod.DeviceName(0));

            // An index out of range fails softly and says why in LastError.
            Assert.Equal("", ipod.DeviceName(5));
            Assert.Contains("out of range", ipod.LastError);
            // After RemoveListeners the second eject raises nothing, so the count of recorded
            // codes stays at two.
            ipod.RemoveListeners();
            ipod.EjectDevice(0);
            Assert.Equal(2, notifications.Codes.Count);
        }

        [Fact]
        public void Tracks_AreSentWithTheirTagsReadCopiedAndDeleted()
        {
            string folder = NewIpod("Mara's iPod", true);
            BradevexIpodConnector ipod = Connect(folder);
            string wav = ImGenPUIDTests.Wav(440, 2, 2, 16);
            // The send runs between LockDevice and UnlockDevice; the first track on an empty
            // device gets ID 0.
            ipod.LockDevice(0);
            Assert.Equal(0, ipod.SendFileToDevice(0, wav, Tags("Mara Velde", "Low Tide", 3), 0));
            Assert.Equal(0, ipod.LastAddedTrackID);
            ipod.UnlockDevice(0);
            ipod.SaveDatabaseChanges(0);

            // A new connector on the same folder reads back only what SaveDatabaseChanges stored.
            ipod = Connect(folder);
            Assert.Equal(1, ipod.NumberOfTracks(0));
            IBradevexIpodTagHandler track = ipod.GetTrack(0, 0);
            Assert.Equal("Low Tide", track.Title);
            Assert.Equal("Mara Velde", track.Artist);
            Assert.Equal(3, track.CurrentTrack);
            // What the tags left out comes from the file.
            Assert.Equal(2000, track.SongLength);
            // 1411 is 44100 × 2 × 16 / 1000 = 1411.2, kept as a whole number.
            Assert.Equal(1411, track.Bitrate);
            Assert.Equal(44100, track.SampleRate);
            Assert.Equal(File.ReadAllBytes(wav), File.ReadAllBytes(track.Filename));
            Assert.Equal("Low Tide", ipod.GetTrackByID(0, 0).Title);
            // Title matching ignores case, since the lower-case title still matches, while a
            // different track number (4 instead of 3) is enough to miss.
            Assert.True(ipod.TrackExists(0, "low tide", "Mara Velde", "Harbour Lights", 3, 2000));
            Assert.False(ipod.TrackExists(0, "Low Tide", "Mara Velde", "Harbour Lights", 4, 2000));

            // The file list XML is passed back unchanged as the selection for
            // CopyTracksFromDevice, which names the copy after artist and title.
            XElement files = XElement.Parse(ipod.GetFileList(0));
            Assert.Equal("Low Tide", (string)files.Element("track").Attribute("title"));
            string copies = Path.Combine(Path.GetTempPath(), "ipod-copies-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(copies);
            ipod.CopyTracksFromDevice(0, files.ToString(), copies);
            Assert.Equal(File.ReadAllBytes(wav), File.ReadAllBytes(Path.Combine(copies, "Mara Velde - Low Tide.wav")));
            // The copy is removed first, so the single-track copy has to create it again for the
            // check to pass.
            File.Delete(Path.Combine(copies, "Mara Velde - Low Tide.wav"));
            ipod.CopyTrackFromDevice(0, 0, copies);
            Assert.True(File.Exists(Path.Combine(copies, "Mara Velde - Low Tide.wav")));

            string cover = Path.Combine(Path.GetTempPath(), "cover.jpg");
            // A four-byte file with a .jpg name is enough for AddArtFromFile, which returns 1 as
            // the art ID on this device.
            File.WriteAllBytes(cover, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            int art = ipod.AddArtFromFile(0, cover, 0);
            Assert.Equal(1, art);

            // The true argument also deletes the track's file from the device, which the final
            // check confirms.
            ipod.DeleteTracks(0, List(0), true);
            Assert.Equal(0, ipod.NumberOfTracks(0));
            Assert.False(File.Exists(track.Filename));
        }

        [Fact]
        public void Rules_ATrackSentTwiceArtSharedByALinkAndIndexesOutOfRange()
        {
            string folder = NewIpod("Mara's iPod", true);
            BradevexIpodConnector ipod = Connect(folder);
            string wav = ImGenPUIDTests.Wav(440, 1, 2, 16);
            // The same file and tags sent twice make two tracks, IDs 0 and 1, each stored under
            // its own file name.
            ipod.SendFileToDevice(0, wav, Tags("Mara Velde", "Low Tide", 3), 0);
            ipod.SendFileToDevice(0, wav, Tags("Mara Velde", "Low Tide", 3), 0);
            Assert.Equal(2, ipod.NumberOfTracks(0));
            Assert.Equal(1, ipod.LastAddedTrackID);
            Assert.NotEqual(ipod.GetTrack(0, 0).Filename, ipod.GetTrack(0, 1).Filename);

            string cover = Path.Combine(Path.GetTempPath(), "cover.jpg");
            File.WriteAllBytes(cover, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            // Art made from a file for track 0 is linked to track 1 by its ID; linking an ID that
            // does not exist fails and says so in LastError.
            int art = ipod.AddArtFromFile(0, cover, 0);
            ipod.AddArtFromLink(0, art, 1);
            ipod.AddArtFromLink(0, art + 1, 1);
            Assert.Contains("No art", ipod.LastError);
            ipod.SaveDatabaseChanges(0);
            // Reading the saved database straight through SharePodLib shows both tracks carry the
            // same art ID and only one file lies under Artwork.
            IPod saved = IPod.GetConnectediPods()[0];
            Assert.Equal(new int[] { art, art }, saved.Tracks.Select(t => t.ArtworkId).ToArray());
            Assert.Single(Directory.GetFiles(Path.Combine(folder, "iPod_Control/Artwork")));

            Assert.Null(ipod.GetTrack(0, 2));
            Assert.Contains("out of range", ipod.LastError);
            // A missing source file returns -1 and adds no track.
            Assert.Equal(-1, ipod.SendFileToDevice(0, Path.Combine(folder, "missing.wav"), Tags("a", "b", 1), 0));
            Assert.Equal(2, ipod.NumberOfTracks(0));
            // A send to a playlist that doesn't exist fails and leaves the iPod as it was.
            Assert.Equal(-1, ipod.SendFileToDevice(0, wav, Tags("Mara Velde", "Paper Moon", 1), 7));
            Assert.Equal(2, ipod.NumberOfTracks(0));
            // Counting all files under Music shows the failed playlist send left no copied file
            // behind.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "iPod_Control/Music"), "*", SearchOption.AllDirectories).Length);

            // A tag that was never set is found as "".
            BradevexIpodTagHandler noAlbum = new BradevexIpodTagHandler();
            noAlbum.Artist = "Mara Velde";
            noAlbum.Title = "Paper Moon";
            noAlbum.CurrentTrack = 1;
            // Sent with a one-second file, so TrackExists is asked for a length of 1000.
            Assert.Equal(0, ipod.SendFileToDevice(0, wav, noAlbum, 0));
            Assert.True(ipod.TrackExists(0, "Paper Moon", "Mara Velde", "", 1, 1000));
        }

        [Fact]
        public void Playlists_AreMadeFilledOrderedRenamedAndDeleted()
        {
            string folder;
            BradevexIpodConnector ipod = WithTracks(out folder);
            // Index 0 is the master playlist holding all three tracks and the new one is reached
            // at index 1. PlaylistsCount reports 1, so the master is not counted.
            ipod.CreateNewPlaylist(0, "Road");
            Assert.Equal(1, ipod.LastAddedPlaylistID);
            Assert.Equal(0, ipod.LastAddedPlaylistID);
            Assert.Equal(1, ipod.PlaylistsCount(0));
            int count; string name; bool master;
            ipod.GetPlaylistInfo(0, 0, out count, out name, out master);
            Assert.True(master);
            Assert.Equal(3, count);

            // Tracks 0 and 1 go in together and 2 alone, giving the order 0, 1, 2.
            ipod.CopyFilesToPlaylist(0, 1, List(0, 1));
            ipod.CopyFileToPlaylist(0, 1, 2);
            // Reordering by the list 2, 0 moves those tracks to the front in that order and leaves
            // track 1 after them, giving 2, 0, 1.
            ipod.UpdatePlaylistOrder(0, 1, List(2, 0));
            // Reads up to three positions and stops at the first null, so it shows the playlist's
            // current order however short it has become.
            Func<int[]> order = () => Enumerable.Range(0, 3).Select(t => ipod.GetTrackFromPlaylist(0, 1, t)).TakeWhile(t => t != null).Select(t => t.ID).ToArray();
            Assert.Equal(new int[] { 2, 0, 1 }, order());
            // Deleting 0 by list and 2 singly leaves only track 1.
            ipod.DeleteTracksFromPlaylist(0, 1, List(0), true);
            ipod.DeleteTrackFromPlaylist(0, 1, 2, string.Empty);
            Assert.Equal(new int[] { 1 }, order());
            ipod.ChangePlaylistName(0, 1, "Night Drive");
            ipod.SaveDatabaseChanges(0);

            // Reconnecting shows that the rename, the single remaining track and the non-master
            // flag were saved.
            ipod = Connect(folder);
            ipod.GetPlaylistInfo(0, 1, out count, out name, out master);
            Assert.Equal("Night Drive", name);
            Assert.Equal(1, count);
            Assert.False(master);
            // Deleting the master playlist is refused with a LastError that mentions master;
            // deleting index 1 then leaves no counted playlist.
            ipod.DeletePlaylist(0, 0);
            Assert.Contains("master", ipod.LastError);
            ipod.DeletePlaylist(0, 1);
            Assert.Equal(0, ipod.PlaylistsCount(0));
        }

        /// <summary>
        /// Writes a binary On-The-Go file through BinaryWriter: the four characters mhpo, the int
        /// 20, the track count twice, a zero, then each track ID as a little-endian 32-bit int.
        /// </summary>
        static void OnTheGo(string folder, string name, params int[] ids)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(folder, "iPod_Control/iTunes/" + name))))
            {
                writer.Write("mhpo".ToCharArray());
                writer.Write(20);
                writer.Write(ids.Length);
                writer.Write(ids.Length);
                writer.Write(0);
                foreach (int id in ids)
                    writer.Write(id);
            }
        }

        [Fact]
        public void OnTheGoPlaylists_AreReadTurnedIntoPlaylistsAndDeleted()
        {
            string folder;
            WithTracks(out folder);
            // Three files, the base name and two numbered ones; the last names track 7, which the
            // device lacks.
            OnTheGo(folder, "OTGPlaylistInfo", 2, 0);
            OnTheGo(folder, "OTGPlaylistInfo_1", 1);
            OnTheGo(folder, "OTGPlaylistInfo_2", 0, 7);
            BradevexIpodConnector ipod = Connect(folder);
            Assert.True(ipod.SupportsOTG(0));
            // The one naming track 7, which the iPod lacks, is left out.
            Assert.Equal(2, ipod.NumberOfOTGPlaylists(0));
            // The test does not rely on the order of the two kept lists, so it finds the one
            // holding two tracks by its count.
            int pair = ipod.NumberOfTracksInOTGPlaylist(0, 0) == 2 ? 0 : 1;
            Assert.Equal(new int[] { 2, 0 }, new int[] { ipod.OTGTrackID(0, pair, 0), ipod.OTGTrackID(0, pair, 1) });

            // The suggested name numbers from 1 and moves to 2 once a playlist takes it.
            Assert.Equal("On-The-Go 1", ipod.SuggestedOTGName(0));
            ipod.CreatePlaylistFromOTG(0, pair, ipod.SuggestedOTGName(0));
            int made = ipod.LastAddedPlaylistID;
            // The new playlist keeps the On-The-Go order, so its first track is ID 2, titled Low
            // Tide.
            Assert.Equal("Low Tide", ipod.GetTrackFromPlaylist(0, made, 0).Title);
            Assert.Equal("On-The-Go 2", ipod.SuggestedOTGName(0));

            // Deleting removes the list and its file. Of three files two remain, one of them the
            // file skipped for track 7. Index 1 is then out of range and OTGTrackID returns -1.
            ipod.DeleteOTGPlaylist(0, pair);
            Assert.Equal(1, ipod.NumberOfOTGPlaylists(0));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "iPod_Control/iTunes"), "OTGPlaylistInfo*").Length);
            Assert.Equal(-1, ipod.OTGTrackID(0, 1, 0));

            // A device whose database says SupportsOTG is false reports no On-The-Go support.
            Assert.False(Connect(NewIpod("Shuffle", false)).SupportsOTG(0));
        }
    }
}
