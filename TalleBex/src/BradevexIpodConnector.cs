/*
 * Exposes the iPods attached to the machine to COM clients through one object: devices, tracks,
 * playlists and On-The-Go playlists. The devices list and the otgPlaylists list are filled
 * together and share indexes, so the methods that add or remove a device touch both. Nearly every
 * public method runs its body through Call, which turns any exception into a fallback return value
 * and a message in lastError instead of letting it reach the client. Tracks are addressed by their
 * position in the device's track list, and lists of them arrive as XML read by TrackIDs. Device
 * arrival and removal reach the client through the notification object, with the device's name
 * left in LastNotificationDevice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Xml.XPath;
using SharePodLib;
using SharePodLib.Parsers.iTunesDB;

namespace TalleBex
{
    /// <summary>
    /// The iPod library: the connected iPods, their tracks, playlists and On-The-Go playlists.
    /// Devices are given by their index in the list that InitControl (and refreshDeviceList) finds;
    /// a track's ID is its index among the device's tracks; playlist 0 is the master playlist. A
    /// call that fails leaves its message in LastError.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("A61C2E84-5B3F-4D09-8E7A-1F4C9D2B6E53")]
    [ProgId("Bradevex.IpodConnector")]
    public class BradevexIpodConnector : IBradevexIpodConnector
    {
        /// <summary>
        /// The codes the notification object gets: a device was found, a device was removed.
        /// </summary>
        public const int NOTIFY_DEVICE_ADDED = 1;
        public const int NOTIFY_DEVICE_REMOVED = 2;

        /// <summary>
        /// The index in this list is the deviceIndex of the public methods; otgPlaylists holds each
        /// device's On-The-Go data at the same index, so the two lists are rebuilt or shrunk
        /// together.
        /// </summary>
        private List<IPod> devices = new List<IPod>();
        private List<DeviceOTGPlaylist> otgPlaylists = new List<DeviceOTGPlaylist>();
        /// <summary>
        /// May be null; Notify then only records the device name.
        /// </summary>
        private IBradevexIPodNotificationObjectEx notificationObject;
        /// <summary>
        /// Holds the message of the latest failure; a call that succeeds leaves it as it was.
        /// </summary>
        private string lastError = string.Empty;
        private string lastNotificationDevice = string.Empty;
        private int lastAddedTrackID;
        /// <summary>
        /// Set by CreateNewPlaylist and CreatePlaylistFromOTG, and reset to 0 by each read of
        /// LastAddedPlaylistID.
        /// </summary>
        private int lastAddedPlaylistID;
        private int ownerWindowHandle;

        #region helpers

        /// <summary>
        /// Runs call and returns its result; any exception is caught, its message kept in
        /// lastError, and failed returned instead. An index past the end of devices, for example,
        /// gives the fallback rather than an error to the client.
        /// </summary>
        private T Call<T>(Func<T> call, T failed)
        {
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return failed;
            }
        }

        private void Call(Action call)
        {
            // The action is wrapped as a function returning 0 so it shares the same failure
            // handling; the 0 is discarded.
            Call(() => { call(); return 0; }, 0);
        }

        private void Notify(int code, IPod ipod)
        {
            // The name is stored before the client is told, so the client can read
            // LastNotificationDevice from inside NotifyClient.
            lastNotificationDevice = ipod.DeviceName;
            if (notificationObject != null)
                notificationObject.NotifyClient(code);
        }

        /// <summary>
        /// Reads the device's On-The-Go playlists once; the OTG methods answer from this until the
        /// next InitControl or refreshDeviceList.
        /// </summary>
        private static DeviceOTGPlaylist ReadOTG(IPod ipod)
        {
            DeviceOTGPlaylist otg = new DeviceOTGPlaylist();
            otg.ReadPlaylists(ipod);
            return otg;
        }

        /// <summary>
        /// The track IDs that an xmlListOfTracks names (see IpodFileList).
        /// </summary>
        private static List<int> TrackIDs(string xmlListOfTracks)
        {
            List<int> ids = new List<int>();
            // Takes the id attribute of every track element at any depth, in document order:
            // <list><track id="3"/><track id="7"/></list> gives 3 and 7. A non-numeric id makes
            // int.Parse throw, which fails the whole calling method through Call.
            XPathNodeIterator found = new XPathDocument(new StringReader(xmlListOfTracks)).CreateNavigator().Select("//track/@id");
            while (found.MoveNext())
                ids.Add(int.Parse(found.Current.Value));
            return ids;
        }

        private static string Serialize(object value)
        {
            StringWriter writer = new StringWriter();
            // The serializer is built for the value's runtime type; writing into a StringWriter
            // makes the XML declaration state utf-16.
            new XmlSerializer(value.GetType()).Serialize(writer, value);
            return writer.ToString();
        }

        private static IBradevexIpodTagHandler Tags(IPod ipod, Track track)
        {
            BradevexIpodTagHandler tags = new BradevexIpodTagHandler();
            // ID is the track's position in the device's track list, the same number GetTrack,
            // GetTrackByID and the XML track lists take.
            tags.ID = ipod.Tracks.IndexOf(track);
            tags.Filename = ipod.FullPath(track);
            tags.Title = track.Title;
            tags.Artist = track.Artist;
            tags.Album = track.Album;
            tags.AlbumArtist = track.AlbumArtist;
            tags.Genre = track.Genre;
            tags.Composer = track.Composer;
            tags.Comment = track.Comment;
            tags.ArtistSortOrder = track.ArtistSort;
            tags.Year = track.Year;
            tags.SongLength = track.TrackLength;
            tags.Bitrate = track.Bitrate;
            tags.SampleRate = track.SampleRate;
            tags.Size = track.FileSize;
            tags.CurrentTrack = track.TrackNumber;
            tags.TotalTracks = track.AlbumTrackCount;
            tags.CurrentCD = track.DiscNumber;
            tags.TotalCDs = track.TotalDiscCount;
            tags.Rating = track.Rating;
            tags.PlayedCount = track.PlayCount;
            // DateTime.MinValue means never played and becomes 0; any other time is sent as an OLE
            // Automation date, the form SendFileToDevice turns back.
            tags.LastPlayed = track.LastPlayed == DateTime.MinValue ? 0 : track.LastPlayed.ToOADate();
            tags.IsCompilation = track.IsCompilation;
            tags.HasLyrics = track.HasLyrics;
            return tags;
        }

        /// <summary>
        /// Copies a track's file into the folder as "Artist - Title" with its extension.
        /// </summary>
        private static void CopyTrack(IPod ipod, Track track, string destinationDir)
        {
            // A null title gives the device file's own name; a title without artist gives the
            // title alone; both give "Artist - Title".
            string name = track.Title == null ? Path.GetFileNameWithoutExtension(track.FilePath)
                : (track.Artist == null ? track.Title : track.Artist + " - " + track.Title);
            // Each character the platform forbids in a file name becomes '_': "A/B - Song" becomes
            // "A_B - Song".
            foreach (char invalid in Path.GetInvalidFileNameChars())
                name = name.Replace(invalid, '_');
            // The extension comes from the device path and overwrite is on, so two tracks with the
            // same artist and title copied to one folder leave only the last.
            File.Copy(ipod.FullPath(track), Path.Combine(destinationDir, name + Path.GetExtension(track.FilePath)), true);
        }

        #endregion

        #region devices

        /// <summary>
        /// Finds the iPods. No licence is taken: name and key are not checked.
        /// </summary>
        public void InitControl(string name, string key)
        {
            Call(delegate
            {
                // Each call replaces both lists from scratch, so every device found is reported as
                // added, even one known from an earlier call.
                devices = IPod.GetConnectediPods();
                otgPlaylists = devices.Select(d => ReadOTG(d)).ToList();
                // Notifications come after both lists are set, so a client can query any device by
                // index while handling them.
                foreach (IPod ipod in devices)
                    Notify(NOTIFY_DEVICE_ADDED, ipod);
            });
        }

        public void refreshDeviceList()
        {
            Call(delegate
            {
                List<IPod> found = IPod.GetConnectediPods();
                // Devices are matched by drive letter. Those no longer found are reported while
                // devices still holds the old list, so indexes seen during a removal notification
                // are the old ones; ToList fixes the set before notifying.
                foreach (IPod gone in devices.Where(d => !found.Any(f => f.FileSystem.DriveLetter == d.FileSystem.DriveLetter)).ToList())
                    Notify(NOTIFY_DEVICE_REMOVED, gone);
                List<IPod> now = new List<IPod>();
                foreach (IPod ipod in found)
                {
                    // A device still present keeps the IPod object already held; only a new drive
                    // letter brings a new object and an added notification.
                    IPod known = devices.FirstOrDefault(d => d.FileSystem.DriveLetter == ipod.FileSystem.DriveLetter);
                    now.Add(known ?? ipod);
                    if (known == null)
                        Notify(NOTIFY_DEVICE_ADDED, ipod);
                }
                // The new order is that of found, so a device's index can change even when it
                // stays connected.
                devices = now;
                // On-The-Go data is read again for every device, known ones included, keeping its
                // indexes in step with devices.
                otgPlaylists = devices.Select(d => ReadOTG(d)).ToList();
            });
        }

        public int NumberOfConnectedDevices()
        {
            return devices.Count;
        }

        public string DeviceName(int deviceIndex)
        {
            return Call(() => devices[deviceIndex].DeviceName, string.Empty);
        }

        public string ExportDeviceInformation(int deviceIndex)
        {
            return Call(delegate
            {
                IPod ipod = devices[deviceIndex];
                IpodDeviceInformation information = new IpodDeviceInformation();
                information.Name = ipod.DeviceName;
                information.Folder = ipod.FileSystem.DriveLetter;
                information.NumberOfTracks = ipod.Tracks.Count;
                // The count leaves out the master playlist, as PlaylistsCount does.
                information.NumberOfPlaylists = ipod.Playlists.Count - 1;
                information.NumberOfOTGPlaylists = otgPlaylists[deviceIndex].NumberOfPlaylists();
                // FreeSpaceAvailable runs its own Call, so a failure there yields 0 MB in the
                // export rather than failing it.
                information.FreeSpace = FreeSpaceAvailable(deviceIndex);
                information.IsWritable = ipod.IsWritable;
                information.SupportsOTG = ipod.SupportsOnTheGo;
                return Serialize(information);
            }, string.Empty);
        }

        /// <summary>
        /// Free space in MB.
        /// </summary>
        public int FreeSpaceAvailable(int deviceIndex)
        {
            // Bytes are divided by 1,048,576 with the remainder dropped: 1,610,612,736 bytes gives
            // 1536.
            return Call(() => (int)(devices[deviceIndex].FreeSpace / (1024 * 1024)), 0);
        }

        public bool IsWritable(int deviceIndex)
        {
            return Call(() => devices[deviceIndex].IsWritable, false);
        }

        public bool DeviceIsAlive(int deviceIndex)
        {
            return Call(() => devices[deviceIndex].IsAlive, false);
        }

        /// <summary>
        /// The iPod is ejected and leaves the list.
        /// </summary>
        public void EjectDevice(int deviceIndex)
        {
            Call(delegate
            {
                IPod ipod = devices[deviceIndex];
                // If Eject throws, both lists stay as they were; after removal every later
                // device's index is one lower.
                ipod.Eject();
                devices.RemoveAt(deviceIndex);
                otgPlaylists.RemoveAt(deviceIndex);
                // The client is told after the lists shrink, so its handler sees the list without
                // this device.
                Notify(NOTIFY_DEVICE_REMOVED, ipod);
            });
        }

        public void SetOwnerWindowHandle(int hWndUnmanaged)
        {
            ownerWindowHandle = hWndUnmanaged;
        }

        public void SetNotificationObject(IBradevexIPodNotificationObjectEx notificationObject)
        {
            this.notificationObject = notificationObject;
        }

        public void RemoveListeners()
        {
            notificationObject = null;
        }

        public string LastError
        {
            get { return lastError; }
        }

        public string LastNotificationDevice
        {
            get { return lastNotificationDevice; }
        }

        public void LockDevice(int deviceIndex)
        {
            Call(() => devices[deviceIndex].AcquireLock());
        }

        public void UnlockDevice(int deviceIndex)
        {
            Call(() => devices[deviceIndex].ReleaseLock());
        }

        public void SaveDatabaseChanges(int deviceIndex)
        {
            Call(() => devices[deviceIndex].SaveChanges());
        }

        public void StartSync(int deviceIndex)
        {
        }

        public void EndSync(int deviceIndex)
        {
        }

        public void TestSync(int deviceIndex)
        {
        }

        #endregion

        #region tracks

        /// <summary>
        /// Sends the file with the client's tags; the length, bitrate and sample rate that the tags
        /// leave at 0 are read from the file. Returns 0, or -1 when it fails.
        /// </summary>
        public int SendFileToDevice(int deviceIndex, string fileName, IBradevexIpodTagHandler tagObject, int addToPlaylistIndex)
        {
            return Call(delegate
            {
                IPod ipod = devices[deviceIndex];
                Track track = new Track();
                track.Title = tagObject.Title;
                track.Artist = tagObject.Artist;
                track.Album = tagObject.Album;
                track.AlbumArtist = tagObject.AlbumArtist;
                track.Genre = tagObject.Genre;
                track.Composer = tagObject.Composer;
                track.Comment = tagObject.Comment;
                track.ArtistSort = tagObject.ArtistSortOrder;
                track.Year = tagObject.Year;
                track.TrackLength = tagObject.SongLength;
                track.Bitrate = tagObject.Bitrate;
                track.SampleRate = tagObject.SampleRate;
                track.TrackNumber = tagObject.CurrentTrack;
                track.AlbumTrackCount = tagObject.TotalTracks;
                track.DiscNumber = tagObject.CurrentCD;
                track.TotalDiscCount = tagObject.TotalCDs;
                track.Rating = tagObject.Rating;
                track.PlayCount = tagObject.PlayedCount;
                // 0 or a negative value means never played and becomes DateTime.MinValue, the
                // reverse of what Tags writes.
                track.LastPlayed = tagObject.LastPlayed > 0 ? DateTime.FromOADate(tagObject.LastPlayed) : DateTime.MinValue;
                track.IsCompilation = tagObject.IsCompilation;
                track.HasLyrics = tagObject.HasLyrics;
                // The file is opened only when one of the three values is 0, and only those are
                // filled: a duration of 3 min 25 s gives a length of 205000 ms.
                if (track.TrackLength == 0 || track.Bitrate == 0 || track.SampleRate == 0)
                {
                    using (TagLib.File file = TagLib.File.Create(fileName))
                    {
                        if (track.TrackLength == 0)
                            track.TrackLength = (int)file.Properties.Duration.TotalMilliseconds;
                        if (track.Bitrate == 0)
                            track.Bitrate = file.Properties.AudioBitrate;
                        if (track.SampleRate == 0)
                            track.SampleRate = file.Properties.AudioSampleRate;
                    }
                }
                // The playlist is looked up first, so a send to one that doesn't exist changes nothing.
                Playlist playlist = addToPlaylistIndex > 0 ? ipod.Playlists[addToPlaylistIndex] : null;
                ipod.AddTrack(fileName, track);
                // An addToPlaylistIndex of 0 (the master playlist) or below adds the track to no
                // further playlist.
                if (playlist != null)
                    playlist.Tracks.Add(track);
                // The new track's position becomes its ID; a failed send leaves the previous value
                // in LastAddedTrackID.
                lastAddedTrackID = ipod.Tracks.IndexOf(track);
                return 0;
            }, -1);
        }

        /// <summary>
        /// Unlike LastAddedPlaylistID, reading this doesn't reset it.
        /// </summary>
        public int LastAddedTrackID
        {
            get { return lastAddedTrackID; }
        }

        public int NumberOfTracks(int deviceIndex)
        {
            return Call(() => devices[deviceIndex].Tracks.Count, 0);
        }

        public IBradevexIpodTagHandler GetTrack(int deviceIndex, int trackIndex)
        {
            // Returns null when the device or track index is out of range.
            return Call(() => Tags(devices[deviceIndex], devices[deviceIndex].Tracks[trackIndex]), null);
        }

        public IBradevexIpodTagHandler GetTrackByID(int deviceIndex, int trackID)
        {
            // A track's ID is its index, so this is the same lookup.
            return GetTrack(deviceIndex, trackID);
        }

        /// <summary>
        /// Title, artist and album compare without regard to case, so "song" finds "Song"; track
        /// number and length must be equal exactly, length in the unit TrackLength holds.
        /// </summary>
        public bool TrackExists(int deviceIndex, string title, string artist, string album, int currentTrack, int length)
        {
            // A tag that was never set counts as "".
            return Call(() => devices[deviceIndex].Tracks.Any(t => string.Equals(t.Title ?? "", title ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(t.Artist ?? "", artist ?? "", StringComparison.OrdinalIgnoreCase) && string.Equals(t.Album ?? "", album ?? "", StringComparison.OrdinalIgnoreCase)
                && t.TrackNumber == currentTrack && t.TrackLength == length), false);
        }

        public string GetFileList(int deviceIndex)
        {
            return Call(delegate
            {
                IPod ipod = devices[deviceIndex];
                IpodFileList list = new IpodFileList();
                foreach (Track track in ipod.Tracks)
                {
                    IpodFileList.Item item = new IpodFileList.Item();
                    // IDs are the same positions that Tags reports and TrackIDs reads back.
                    item.ID = ipod.Tracks.IndexOf(track);
                    item.Filename = ipod.FullPath(track);
                    item.Title = track.Title;
                    item.Artist = track.Artist;
                    item.Album = track.Album;
                    item.Length = track.TrackLength;
                    list.Tracks.Add(item);
                }
                return Serialize(list);
            }, string.Empty);
        }

        public void DeleteTracks(int deviceIndex, string xmlListOfTracks, bool lockDevice)
        {
            Call(delegate
            {
                IPod ipod = devices[deviceIndex];
                // All IDs are turned into tracks before any is deleted, so they refer to the list
                // as it was, and an ID out of range fails the call before anything changes.
                List<Track> tracks = TrackIDs(xmlListOfTracks).Select(id => ipod.Tracks[id]).ToList();
                if (lockDevice)
                    ipod.AcquireLock();
                foreach (Track track in tracks)
                    ipod.DeleteTrack(track);
                if (lockDevice)
                    ipod.ReleaseLock();
            });
        }

        public void CopyTracksFromDevice(int deviceIndex, string xmlListOfTracks, string destinationDir)
        {
            Call(delegate
            {
                // Copies in list order inside one Call: the first failure stops the rest, and the
                // files already copied stay.
                foreach (int id in TrackIDs(xmlListOfTracks))
                    CopyTrack(devices[deviceIndex], devices[deviceIndex].Tracks[id], destinationDir);
            });
        }

        public void CopyTrackFromDevice(int deviceIndex, int trackID, string destinationDir)
        {
            Call(() => CopyTrack(devices[deviceIndex], devices[deviceIndex].Tracks[trackID], destinationDir));
        }

        /// <summary>
        /// Stores the image on the device as the track's art; returns its art ID, -1 on failure.
        /// </summary>
        public int AddArtFromFile(int deviceIndex, string artFile, int trackID)
        {
            return Call(delegate
            {
                Track track = devices[deviceIndex].Tracks[trackID];
                // The device assigns the art ID; the track takes it, and the caller can link it to
                // further tracks with AddArtFromLink.
                track.ArtworkId = devices[deviceIndex].AddArtwork(artFile);
                return track.ArtworkId;
            }, -1);
        }

        public void AddArtFromLink(int deviceIndex, int artID, int trackID)
        {
            Call(delegate
            {
                // Throwing here lets Call record the message and leaves the track's art unchanged.
                if (!devices[deviceIndex].ArtworkExists(artID))
                    throw new ArgumentException("No art " + artID + " on the device");
                devices[deviceIndex].Tracks[trackID].ArtworkId = artID;
            });
        }

        #endregion

        #region playlists

        public int PlaylistsCount(int deviceIndex)
        {
            // The master playlist, at index 0, is not counted, so the highest valid index equals
            // this count.
            return Call(() => devices[deviceIndex].Playlists.Count - 1, 0);
        }

        public void GetPlaylistInfo(int deviceIndex, int playlistIndex, out int numberOfTracks, out string playlistName, out bool isMaster)
        {
            // Out parameters can't be used inside a lambda, so this method catches for itself; the
            // defaults set first are what the client gets on failure.
            numberOfTracks = 0;
            playlistName = string.Empty;
            isMaster = false;
            try
            {
                Playlist playlist = devices[deviceIndex].Playlists[playlistIndex];
                numberOfTracks = playlist.Tracks.Count;
                playlistName = playlist.Name;
                isMaster = playlist.IsMaster;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
            }
        }

        public IBradevexIpodTagHandler GetTrackFromPlaylist(int deviceIndex, int playlistIndex, int trackIndex)
        {
            return Call(() => Tags(devices[deviceIndex], devices[deviceIndex].Playlists[playlistIndex].Tracks[trackIndex]), null);
        }

        /// <summary>
        /// The playlist's tracks that the list names come first, in its order; the others follow.
        /// </summary>
        public void UpdatePlaylistOrder(int deviceIndex, int playlistIndex, string xmlListOfTracks)
        {
            Call(delegate
            {
                IPod ipod = devices[deviceIndex];
                Playlist playlist = ipod.Playlists[playlistIndex];
                // IDs not in the playlist are dropped. With playlist A, B, C, D and a list naming
                // D, B and a track outside it, ordered is D, B and the playlist becomes D, B, A,
                // C.
                List<Track> ordered = TrackIDs(xmlListOfTracks).Select(id => ipod.Tracks[id]).Where(t => playlist.Tracks.Contains(t)).ToList();
                playlist.Tracks = ordered.Concat(playlist.Tracks.Where(t => !ordered.Contains(t))).ToList();
            });
        }

        public void CreateNewPlaylist(int deviceIndex, string newName)
        {
            Call(delegate
            {
                devices[deviceIndex].CreatePlaylist(newName);
                // The new playlist's index is taken as the last position of the list after
                // creation.
                lastAddedPlaylistID = devices[deviceIndex].Playlists.Count - 1;
            });
        }

        public int LastAddedPlaylistID
        {
            get
            {
                // Each read resets the value, so a second read gives 0, the master playlist's
                // index, until another playlist is created.
                int id = lastAddedPlaylistID;
                lastAddedPlaylistID = 0;
                return id;
            }
        }

        public void DeletePlaylist(int deviceIndex, int playlistIndex)
        {
            Call(() => devices[deviceIndex].DeletePlaylist(devices[deviceIndex].Playlists[playlistIndex]));
        }

        public void ChangePlaylistName(int deviceIndex, int playlistIndex, string newName)
        {
            Call(() => { devices[deviceIndex].Playlists[playlistIndex].Name = newName; });
        }

        public void CopyFilesToPlaylist(int deviceIndex, int playlistIndex, string xmlListOfTracks)
        {
            Call(delegate
            {
                // Each ID goes through CopyFileToPlaylist and its own Call, so a bad ID records
                // its error and the remaining IDs are still added.
                foreach (int id in TrackIDs(xmlListOfTracks))
                    CopyFileToPlaylist(deviceIndex, playlistIndex, id);
            });
        }

        public void CopyFileToPlaylist(int deviceIndex, int playlistIndex, int trackID)
        {
            Call(() => devices[deviceIndex].Playlists[playlistIndex].Tracks.Add(devices[deviceIndex].Tracks[trackID]));
        }

        public void DeleteTracksFromPlaylist(int deviceIndex, int playlistIndex, string xmlListOfTracks, bool lockDevice)
        {
            Call(delegate
            {
                IPod ipod = devices[deviceIndex];
                // Resolving the IDs first makes an out-of-range ID fail the call before the
                // playlist changes.
                List<Track> tracks = TrackIDs(xmlListOfTracks).Select(id => ipod.Tracks[id]).ToList();
                if (lockDevice)
                    ipod.AcquireLock();
                // Every entry of the playlist that is one of the named tracks is removed.
                ipod.Playlists[playlistIndex].Tracks.RemoveAll(t => tracks.Contains(t));
                if (lockDevice)
                    ipod.ReleaseLock();
            });
        }

        public void DeleteTrackFromPlaylist(int deviceIndex, int playlistIndex, int trackID, string playlistsListXML)
        {
            Call(() => devices[deviceIndex].Playlists[playlistIndex].Tracks.Remove(devices[deviceIndex].Tracks[trackID]));
        }

        #endregion

        #region On-The-Go playlists

        public bool SupportsOTG(int deviceIndex)
        {
            return Call(() => devices[deviceIndex].SupportsOnTheGo, false);
        }

        public int NumberOfOTGPlaylists(int deviceIndex)
        {
            // On-The-Go data is as read at the last InitControl or refreshDeviceList.
            return Call(() => otgPlaylists[deviceIndex].NumberOfPlaylists(), 0);
        }

        public int NumberOfTracksInOTGPlaylist(int deviceIndex, int playlistIndex)
        {
            return Call(() => otgPlaylists[deviceIndex].GetPlaylist(playlistIndex).NumberOfTracks, 0);
        }

        public int OTGTrackID(int deviceIndex, int playlistIndex, int trackNumber)
        {
            // -1 when either index is out of range or the read fails.
            return Call(() => otgPlaylists[deviceIndex].GetPlaylist(playlistIndex).GetTrackID(trackNumber), -1);
        }

        public void CreatePlaylistFromOTG(int deviceIndex, int playlistIndex, string playlistName)
        {
            Call(delegate
            {
                IPod ipod = devices[deviceIndex];
                OTGPlaylist otg = otgPlaylists[deviceIndex].GetPlaylist(playlistIndex);
                Playlist playlist = ipod.CreatePlaylist(playlistName);
                for (int i = 0; i < otg.NumberOfTracks; i++)
                    playlist.Tracks.Add(ipod.Tracks[otg.GetTrackID(i)]);
                // Same rule as CreateNewPlaylist: the new playlist is taken to be the last one.
                lastAddedPlaylistID = ipod.Playlists.Count - 1;
            });
        }

        /// <summary>
        /// "On-The-Go n", with the first n that no playlist of the device is named.
        /// </summary>
        public string SuggestedOTGName(int deviceIndex)
        {
            return Call(delegate
            {
                int n = 1;
                // Names compare exactly: with "On-The-Go 1" and "On-The-Go 3" present, n stops at
                // 2.
                while (devices[deviceIndex].Playlists.Any(p => p.Name == "On-The-Go " + n))
                    n++;
                return "On-The-Go " + n;
            }, string.Empty);
        }

        public void DeleteOTGPlaylist(int deviceIndex, int playlistIndex)
        {
            Call(() => otgPlaylists[deviceIndex].DeletePlaylist(playlistIndex));
        }

        #endregion
    }
}
