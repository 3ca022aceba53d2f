/*
 * Tests run the MTP library against a folder that stands as a device: device.xml supplies its
 * reported properties, and the files and folders under it are its objects. The constructor builds
 * a fresh tree for each test, and Active opens it as the single active device. Enumerate runs a
 * folder enumeration and collects the objects it produced, and Properties drains an object's
 * property iterator into a dictionary. The last test reaches the same folder through ArgonDevice
 * and the raw portable device interfaces to check what the client wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ArgonLibrary;
using PortableDeviceApiLib;
using PortableDeviceTypesLib;
using Xunit;
using ZenvaZa;

namespace BackEnd.Tests
{
    /// <summary>
    /// The MTP player library (015) as the client calls it, on a device that is a folder
    /// (stubs/PortableDevice).
    /// </summary>
    public class ZenvaZaTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test works in its own folder and may
        /// move or delete parts of it.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "zen-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A player with Music/Folk/old.mp3, Pictures/cover.jpg, Deep/A/B/deep.mp3, its icon and a
        /// text file.
        /// </summary>
        public ZenvaZaTests()
        {
            foreach (string dir in new string[] { "Music/Folk", "Pictures", "Deep/A/B" })
                Directory.CreateDirectory(Path.Combine(folder, dir));
            // device.xml holds what the device reports as its name, model, maker, serial number
            // and battery level.
            File.WriteAllText(Path.Combine(folder, "device.xml"),
                "<device friendlyName=\"Zen Test\" model=\"ZEN X-Fi\" manufacturer=\"Creative\" serialNumber=\"ZT0001\" batteryLevel=\"80\" />");
            File.WriteAllBytes(Path.Combine(folder, "Music/Folk/old.mp3"), new byte[5000]);
            File.WriteAllBytes(Path.Combine(folder, "Pictures/cover.jpg"), new byte[300]);
            File.WriteAllBytes(Path.Combine(folder, "Deep/A/B/deep.mp3"), new byte[100]);
            // 766 bytes counting 0 to 255 and wrapping, so the icon copy can be compared byte for
            // byte.
            File.WriteAllBytes(Path.Combine(folder, "DevIcon.fil"), Enumerable.Range(0, 766).Select(i => (byte)i).ToArray());
            // A text file, which enumeration leaves out unless FetchAllObjects is set.
            File.WriteAllText(Path.Combine(folder, "readme.txt"), "not for the player");
        }

        /// <summary>
        /// A new library object each call, so a test that renames folders gets a device that sees
        /// the change.
        /// </summary>
        BradevexMTPDevice Active()
        {
            ZenvaZa.ZenvaZa zen = new ZenvaZa.ZenvaZa();
            zen.AddDeviceByKnownId(folder);
            zen.SetActiveDevice(0);
            return zen.getActiveDevice();
        }

        /// <summary>
        /// GetProperty gives the next pair on each call and an empty key once all have been given;
        /// a repeated key keeps its last value.
        /// </summary>
        static Dictionary<string, string> Properties(BradevexMTPObject item)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            string key, value;
            for (item.GetProperty(out key, out value); key.Length > 0; item.GetProperty(out key, out value))
                properties[key] = value;
            return properties;
        }

        /// <summary>
        /// The device keeps only the latest enumeration's objects, so they are read right after
        /// EnumerateFolder; a level of -1 goes to any depth.
        /// </summary>
        static List<BradevexMTPObject> Enumerate(BradevexMTPDevice device, string start, int levels)
        {
            device.EnumerateFolder(start, levels);
            return Enumerable.Range(0, device.ObjectsCount()).Select(i => device.GetObject(i)).ToList();
        }

        /// <summary>
        /// Source paths handed to TransferToDevice are given with backslashes.
        /// </summary>
        static string Windows(string path)
        {
            return path.Replace('/', '\\');
        }

        [Fact]
        public void Devices_AreAddedByIdAndReportTheirProperties()
        {
            ZenvaZa.ZenvaZa zen = new ZenvaZa.ZenvaZa();
            zen.AddDeviceByKnownId(folder);
            Assert.True(zen.AnyConnectedDevices());
            Assert.Equal(1, zen.DeviceCount());
            // Selecting by id needs the storage name as well; this device has one storage, called
            // STORAGE.
            zen.SetActiveDeviceByID(folder, "STORAGE");
            BradevexMTPDevice device = zen.getActiveDevice();
            Assert.Equal("Zen Test", device.FriendlyName);
            Assert.Equal("ZEN X-Fi", device.ModelName);
            Assert.Equal("Creative", device.ManufacturerName);
            Assert.Equal("ZT0001", device.SerialNumber);
            Assert.Equal(80, device.BatteryLevel);
            Assert.Equal(folder, device.DeviceID);
            // The drive whose root is the longest prefix of the folder is the one holding it.
            // Capacity is its size in KiB, so 1048576000 bytes would show as 1024000.
            DriveInfo drive = DriveInfo.GetDrives().Where(d => folder.StartsWith(d.RootDirectory.FullName)).OrderByDescending(d => d.RootDirectory.FullName.Length).First();
            Assert.Equal((uint)(drive.TotalSize / 1024), device.DeviceCapacity);
            Assert.Equal(drive.DriveFormat, device.DeviceFileSystem);
            Assert.True(device.DeviceFreeSpace > 0);
            Assert.Equal(1, device.StoragesCount());
            Assert.Equal("STORAGE", device.StorageName(0));
            // The four audio formats are reported in this fixed order.
            Assert.Equal(new string[] { "MP3", "WAV", "WMA", "AAC" },
                Enumerable.Range(0, device.SupportedAudioFormatsCount()).Select(i => device.SupportedAudioFormat(i)).ToArray());
            device.RefreshDevice("STORAGE");
            Assert.True(device.DeviceFreeSpace > 0);

            // A second device joins the first; each is reached by index and by id, and both are closed.
            string other = folder + "-2";
            Directory.CreateDirectory(other);
            File.WriteAllText(Path.Combine(other, "device.xml"), "<device friendlyName=\"Zen Two\" serialNumber=\"ZT0002\" batteryLevel=\"50\" />");
            zen.AddDeviceByKnownId(other);
            Assert.Equal(2, zen.DeviceCount());
            zen.SetActiveDevice(1);
            Assert.Equal("Zen Two", zen.getActiveDevice().FriendlyName);
            zen.SetActiveDeviceByID(folder, "STORAGE");
            Assert.Equal("Zen Test", zen.getActiveDevice().FriendlyName);
            zen.SetActiveDeviceByID(other, "STORAGE");
            Assert.Equal(other, zen.getActiveDevice().DeviceID);
            // DisconnectDevices closes the device object taken earlier, and it keeps throwing even
            // after SetActiveDevice(0).
            zen.DisconnectDevices();
            Assert.ThrowsAny<Exception>(() => device.EnumerateFolder("STORAGE", 1));
            zen.SetActiveDevice(0);
            Assert.ThrowsAny<Exception>(() => device.EnumerateFolder("STORAGE", 1));

            ZenvaZa.ZenvaZa none = new ZenvaZa.ZenvaZa();
            // A path with no folder adds no device.
            none.AddDeviceByKnownId(Path.Combine(folder, "no such player"));
            Assert.False(none.AnyConnectedDevices());
        }

        [Fact]
        public void Browse_ListsTheObjectsWithTheirPropertiesAndFindsTheFolders()
        {
            BradevexMTPDevice device = Active();
            // Parents come before children and siblings sort by ordinal name, so Deep precedes
            // DevIcon.fil; the storage itself and readme.txt are absent.
            List<BradevexMTPObject> objects = Enumerate(device, "STORAGE", -1);
            Assert.Equal(new string[] { "Deep", "A", "B", "deep.mp3", "DevIcon.fil", "Music", "Folk", "old.mp3", "Pictures", "cover.jpg" },
                objects.Select(o => o.FileName).ToArray());
            BradevexMTPObject old = objects.Single(o => o.FileName == "old.mp3");
            BradevexMTPObject folk = objects.Single(o => o.FileName == "Folk");
            // Levels count from the storage: Music is 1, Folk 2, old.mp3 3.
            Assert.Equal(3, old.ObjectLevel);
            Assert.Equal(5000, old.Size);
            // With no title set, FriendlyName is the file name without its extension.
            Assert.Equal("old", old.FriendlyName);
            Assert.Equal(folk.ObjectID, old.ParentID);
            Assert.True(folk.IsFolder);
            Dictionary<string, string> properties = Properties(old);
            // Content type and format come as GUID strings, here audio and MP3.
            Assert.Equal(PortableDeviceGuids.WPD_CONTENT_TYPE_AUDIO.ToString(), properties[ArgonConstants.OBJECT_CONTENT_TYPE]);
            Assert.Equal(PortableDeviceGuids.WPD_OBJECT_FORMAT_MP3.ToString(), properties[ArgonConstants.OBJECT_FORMAT]);

            BradevexMTPObject byId = device.GetObjectByID(old.ObjectID);
            Assert.Equal("old.mp3", byId.FileName);
            Assert.True(device.ObjectExists(old.ObjectID));
            // An id that was never handed out is reported as absent.
            Assert.False(device.ObjectExists("o999"));

            // With create true, an existing Music folder is returned rather than a new one made.
            Assert.Equal("Music", device.RootFolder("STORAGE", true).FileName);
            Assert.Equal(objects.Single(o => o.FileName == "Pictures").ObjectID, device.MyPicturesFolder("STORAGE").ObjectID);
        }

        [Fact]
        public void Enumerate_KeepsAudioImagesFoldersAndTheIconUpToTheLevelAsked()
        {
            BradevexMTPDevice device = Active();
            // The storage itself and the text file are left out, unless all objects are fetched.
            Assert.Equal(new string[] { "Deep", "DevIcon.fil", "Music", "Pictures" }, Enumerate(device, "STORAGE", 1).Select(o => o.FileName).ToArray());
            // Level 0 from the storage yields nothing, since the storage itself is excluded.
            Assert.Empty(Enumerate(device, "STORAGE", 0));
            // With FetchAllObjects the storage appears first with an empty name, and the text file
            // is kept.
            device.FetchAllObjects = true;
            Assert.Equal(new string[] { "", "Deep", "DevIcon.fil", "Music", "Pictures", "readme.txt" },
                Enumerate(device, "STORAGE", 1).Select(o => o.FileName).ToArray());
            // Reset so the later enumerations filter again.
            device.FetchAllObjects = false;

            // From a folder: the folder and what lies below it, levels counted from it.
            string deep = Enumerate(device, "STORAGE", 1).Single(o => o.FileName == "Deep").ObjectID;
            // From Deep, one level gives Deep itself and A; three levels reach deep.mp3 at level
            // 3, with Deep at 0.
            Assert.Equal(new string[] { "Deep", "A" }, Enumerate(device, deep, 1).Select(o => o.FileName).ToArray());
            Assert.Equal(new int[] { 0, 1, 2, 3 }, Enumerate(device, deep, 3).Select(o => o.ObjectLevel).ToArray());
        }

        [Fact]
        public void RootFolder_MatchesMusicOrMyMusicInAnyCaseElseMakesMyMusic()
        {
            // Each Active call reopens the folder, so the renames below are seen.
            Assert.Equal("Music", Active().RootFolder("STORAGE", false).FileName);
            Directory.Move(Path.Combine(folder, "Music"), Path.Combine(folder, "MY MUSIC"));
            // The match ignores case, so MY MUSIC counts as the music folder.
            Assert.Equal("MY MUSIC", Active().RootFolder("STORAGE", true).FileName);

            Directory.Move(Path.Combine(folder, "MY MUSIC"), Path.Combine(folder, "Songs"));
            Directory.Delete(Path.Combine(folder, "Pictures"), true);
            BradevexMTPDevice device = Active();
            // With neither name present and create false, an object comes back whose FileName is
            // null.
            Assert.Null(device.RootFolder("STORAGE", false).FileName);
            // With create true, the folder My Music is made on disk and gets an id that exists.
            BradevexMTPObject made = device.RootFolder("STORAGE", true);
            Assert.Equal("My Music", made.FileName);
            Assert.True(device.ObjectExists(made.ObjectID));
            Assert.True(Directory.Exists(Path.Combine(folder, "My Music")));
            // Pictures was deleted, so MyPicturesFolder makes My Pictures.
            Assert.Equal("My Pictures", device.MyPicturesFolder("STORAGE").FileName);
            Assert.True(Directory.Exists(Path.Combine(folder, "My Pictures")));
        }

        /// <summary>
        /// Records each progress call as current/max text, for an exact sequence check.
        /// </summary>
        class Progress : IBradevexNotificationObject
        {
            public List<string> Reported = new List<string>();

            public void NotifyClient(int currentValue, int maxValue)
            {
                Reported.Add(currentValue + "/" + maxValue);
            }
        }

        [Fact]
        public void Transfer_SendsAudioWithItsTagsAndImagesAndReadsThemBack()
        {
            BradevexMTPDevice device = Active();
            string music = device.RootFolder("STORAGE", true).ObjectID;
            string song = Path.Combine(Path.GetTempPath(), "low-tide.mp3");
            // 10000 bytes of varied content (i × 7 wrapping at 256), so a wrong copy would differ.
            File.WriteAllBytes(song, Enumerable.Range(0, 10000).Select(i => (byte)(i * 7)).ToArray());
            BradevexTransferObject tags = new BradevexTransferObject();
            tags.TransferType = DataTransferTypes.ttAudio;
            tags.AudioFormat = AudioFormatTypes.aftMP3;
            tags.Artist = "Mara Velde";
            tags.Title = "Low Tide";
            tags.Album = "Harbour Lights";
            tags.TrackNumber = 3;
            tags.Duration = 243500;
            tags.PlayCounter = 2;
            Progress progress = new Progress();
            device.SetNotificationObject(progress);
            device.TransferToDevice(music, Windows(song), tags);
            // Progress is reported before each 4096-byte block. 0, 4096 and 8192 cover the 10000
            // bytes in three blocks, the last 1808 bytes long, with no report at the end.
            Assert.Equal(new string[] { "0/10000", "4096/10000", "8192/10000" }, progress.Reported);

            BradevexMTPObject sent = Enumerate(device, music, 1).Single(o => o.FileName == "low-tide.mp3");
            // The object's FriendlyName comes from the Title tag, not the file name.
            Assert.Equal("Low Tide", sent.FriendlyName);
            Assert.Equal(10000, sent.Size);
            // Every tag comes back as text, with numbers in decimal.
            Dictionary<string, string> properties = Properties(sent);
            Assert.Equal("Mara Velde", properties[ArgonConstants.OBJECT_ARTIST]);
            Assert.Equal("Low Tide", properties[ArgonConstants.OBJECT_TITLE]);
            Assert.Equal("Harbour Lights", properties[ArgonConstants.OBJECT_ALBUM]);
            Assert.Equal("3", properties[ArgonConstants.OBJECT_TRACK]);
            Assert.Equal("243500", properties[ArgonConstants.OBJECT_DURATION]);
            Assert.Equal("2", properties[ArgonConstants.OBJECT_PLAY_COUNT]);

            string copy = Path.Combine(Path.GetTempPath(), "zen-copy-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(copy);
            // The destination is a folder path ending in a separator; the copy keeps the file
            // name.
            device.TransferFromDevice(sent.ObjectID, copy + Path.DirectorySeparatorChar);
            Assert.Equal(File.ReadAllBytes(song), File.ReadAllBytes(Path.Combine(copy, "low-tide.mp3")));

            string picture = Path.Combine(Path.GetTempPath(), "sleeve.jpg");
            File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            BradevexTransferObject image = new BradevexTransferObject();
            image.TransferType = DataTransferTypes.ttImage;
            image.ImageFormat = ImageFormatTypes.iftJPEG;
            image.Width = 600;
            image.Height = 600;
            string pictures = device.MyPicturesFolder("STORAGE").ObjectID;
            // An image sent to the pictures folder is typed as image content.
            device.TransferToDevice(pictures, Windows(picture), image);
            BradevexMTPObject sleeve = Enumerate(device, pictures, 1).Single(o => o.FileName == "sleeve.jpg");
            Assert.Equal(PortableDeviceGuids.WPD_CONTENT_TYPE_IMAGE.ToString(), Properties(sleeve)[ArgonConstants.OBJECT_CONTENT_TYPE]);

            // GetDeviceIcon copies DevIcon.fil unchanged into the given folder as DevIcon0.ico and
            // returns true.
            Assert.True(device.GetDeviceIcon(copy + Path.DirectorySeparatorChar));
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "DevIcon.fil")), File.ReadAllBytes(Path.Combine(copy, "DevIcon0.ico")));
        }

        [Fact]
        public void Folders_AreMadeRenamedAndDeleted()
        {
            BradevexMTPDevice device = Active();
            string music = device.RootFolder("STORAGE", true).ObjectID;
            // CreateFolder returns the new folder's id, which stays valid after the rename.
            string jazz = device.CreateFolder(music, "Jazz");
            Assert.True(Directory.Exists(Path.Combine(folder, "Music/Jazz")));
            device.RenameObject(jazz, "Blues");
            Assert.True(Directory.Exists(Path.Combine(folder, "Music/Blues")));
            // Enumerating from a folder with level 0 returns that folder alone, here found by the
            // id it had before the rename.
            Assert.Equal("Blues", device.GetObjectByID(Enumerate(device, jazz, 0).Single().ObjectID).FileName);
            // Deleting removes both the directory and the id.
            device.DeleteObject(jazz);
            Assert.False(Directory.Exists(Path.Combine(folder, "Music/Blues")));
            Assert.False(device.ObjectExists(jazz));
        }

        [Fact]
        public void ArgonDevice_MakesPlaylistsAndComparesTracksWithAHistory()
        {
            BradevexMTPDevice client = Active();
            string music = client.RootFolder("STORAGE", true).ObjectID;
            string song = Path.Combine(Path.GetTempPath(), "paper-moon.mp3");
            File.WriteAllBytes(song, new byte[50]);
            BradevexTransferObject tags = new BradevexTransferObject();
            tags.TransferType = DataTransferTypes.ttAudio;
            tags.Title = "Paper Moon";
            tags.TrackNumber = 1;
            // The track is sent through the client class. The ArgonDevice below opens the same
            // folder separately and sees the track once it enumerates.
            client.TransferToDevice(music, Windows(song), tags);

            ArgonDevice device = new Argon().AddDeviceByKnownID(folder)[0];
            // Enumeration fills the object dictionary that saveObjectIds, the comparison and
            // dictionaryToList read.
            device.startEnumerate("STORAGE", 0, -1);
            string history = Path.Combine(Path.GetTempPath(), "zen-history-" + Guid.NewGuid().ToString("N"));
            DateTime then = new DateTime(2026, 12, 1, 10, 30, 0);
            // The ids are saved to the history file under the given time; comparing right away
            // finds nothing new.
            device.saveObjectIds(then, history);
            Assert.Empty(device.compareCurrentWithHistory(then, history));

            // Sent without a track number, it is still a track the history compares.
            tags.Title = "Low Tide";
            // A track number of 0 still passes the getTrack() >= 0 filter below and counts as a
            // track for the history.
            tags.TrackNumber = 0;
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "low-tide-2.mp3"), new byte[60]);
            client.TransferToDevice(music, Windows(Path.Combine(Path.GetTempPath(), "low-tide-2.mp3")), tags);
            device.startEnumerate("STORAGE", 0, -1);
            // Only the object added since the history was saved is returned.
            List<ArgonObject> added = device.compareCurrentWithHistory(then, history);
            Assert.Equal("low-tide-2.mp3", Assert.Single(added).getFilename());

            // The tracks, sorted by track number, go into the playlist in that order.
            ArgonObject[] tracks = device.dictionaryToList().Where(o => o.getTrack() >= 0).OrderBy(o => o.getTrack()).ToArray();
            string first = null, second = null;
            // The playlist's new id comes back through the ref argument, and the playlist is
            // written as Mix.zpl in the music folder.
            device.CreatePlaylistObject(music, "Mix", ref tracks, ref first);
            Assert.True(File.Exists(Path.Combine(folder, "Music/Mix.zpl")));
            // Made again after an enumeration that found it, the playlist replaces the first one.
            device.FetchAllObjects = true;
            device.startEnumerate("STORAGE", 0, -1);
            Array.Reverse(tracks);
            device.CreatePlaylistObject(music, "Mix", ref tracks, ref second);
            Assert.False(device.objectExists(first));

            // The raw portable device API on the same folder reads the playlist's references,
            // which must be the reversed tracks' ids in order.
            PortableDeviceClass api = new PortableDeviceClass();
            api.Open(folder, null);
            IPortableDeviceContent content;
            api.Content(out content);
            IPortableDeviceProperties properties;
            content.Properties(out properties);
            IPortableDeviceValues values;
            properties.GetValues(second, null, out values);
            IPortableDevicePropVariantCollection references;
            values.GetIPortableDevicePropVariantCollectionValue(ref PortableDevicePKeys.WPD_OBJECT_REFERENCES, out references);
            Assert.Equal(tracks.Select(t => (object)t.getId()).ToArray(), ((PortableDevicePropVariantCollectionClass)references).Values.ToArray());
            // The playlist object carries the playlist format from ArgonConstants.
            Assert.Equal(ArgonConstants.WPD_OBJECT_FORMAT_ZENPLAYLIST.ToString(), device.getProperties(second)[ArgonConstants.OBJECT_FORMAT].ToString());
        }
    }
}
