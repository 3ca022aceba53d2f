// STAND-IN: stubs/SharePodLib is not part of the product. It stands in for the iPod library
// (SharePodLib), which can't be had, and for the iPod, which is hardware. Only what 018 calls is
// here. The iPods are folders on disk, listed in the IPOD_FOLDERS environment variable (separated
// by the system's path separator, ':' here). Each holds
//   iPod_Control/iTunes/iTunesDB.xml   its database, in the stand-in's own plain form (see Database)
//   iPod_Control/iTunes/OTGPlaylistInfo*  the On-The-Go playlists, as the iPod writes them
//   iPod_Control/Music/Fnn/            the tracks' files
//   iPod_Control/Artwork/              the art
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SharePodLib.Parsers.iTunesDB;

namespace SharePodLib
{
    public class IPodFileSystem
    {
        /// <summary>
        /// The iPod's folder, with its trailing separator.
        /// </summary>
        public string DriveLetter { get; internal set; }
    }

    /// <summary>
    /// The database file: the iPod's name, whether it keeps On-The-Go playlists, the tracks, the
    /// playlists (by track id, the master playlist first) and the art.
    /// </summary>
    [XmlRoot("ipod")]
    public class Database
    {
        public class PlaylistRecord
        {
            [XmlAttribute] public string Name;
            [XmlAttribute] public bool Master;
            [XmlElement("track")] public List<long> Tracks = new List<long>();
        }

        public class Art
        {
            [XmlAttribute] public int Id;
            [XmlAttribute] public string File;
        }

        [XmlAttribute] public string Name;
        [XmlAttribute] public bool SupportsOTG = true;
        [XmlElement("track")] public List<Track> Tracks = new List<Track>();
        [XmlElement("playlist")] public List<PlaylistRecord> Playlists = new List<PlaylistRecord>();
        [XmlElement("art")] public List<Art> Artwork = new List<Art>();
    }

    public class IPod
    {
        private static readonly HashSet<string> ejected = new HashSet<string>();
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Database));

        private readonly Database database;

        public IPodFileSystem FileSystem { get; private set; }
        public List<Track> Tracks { get; private set; }
        public List<Playlist> Playlists { get; private set; }
        public bool IsLocked { get; private set; }

        /// <summary>
        /// The iPods in IPOD_FOLDERS that hold iPod_Control and were not ejected.
        /// </summary>
        public static List<IPod> GetConnectediPods()
        {
            string folders = Environment.GetEnvironmentVariable("IPOD_FOLDERS") ?? string.Empty;
            return folders.Split(new char[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(f => Path.GetFullPath(f))
                .Where(f => Directory.Exists(Path.Combine(f, "iPod_Control")) && !ejected.Contains(f))
                .Select(f => new IPod(f)).ToList();
        }

        private IPod(string folder)
        {
            FileSystem = new IPodFileSystem { DriveLetter = folder + Path.DirectorySeparatorChar };
            string file = DatabaseFile;
            database = File.Exists(file) ? (Database)serializer.Deserialize(new StringReader(File.ReadAllText(file))) : new Database();
            Tracks = database.Tracks;
            Playlists = database.Playlists.Select(p => new Playlist { Name = p.Name, IsMaster = p.Master,
                Tracks = p.Tracks.Select(id => Tracks.First(t => t.Id == id)).ToList() }).ToList();
            if (Playlists.Count == 0 || !Playlists[0].IsMaster)
                Playlists.Insert(0, new Playlist { Name = DeviceName, IsMaster = true, Tracks = new List<Track>(Tracks) });
        }

        private string Folder
        {
            get { return FileSystem.DriveLetter.TrimEnd(Path.DirectorySeparatorChar); }
        }

        private string DatabaseFile
        {
            get { return Path.Combine(Folder, "iPod_Control/iTunes/iTunesDB.xml"); }
        }

        public string FullPath(Track track)
        {
            return Path.Combine(Folder, track.FilePath);
        }

        public string DeviceName
        {
            get { return database.Name ?? Path.GetFileName(Folder); }
        }

        public bool SupportsOnTheGo
        {
            get { return database.SupportsOTG; }
        }

        /// <summary>
        /// Whether the iPod is still there (not ejected, its folder present).
        /// </summary>
        public bool IsAlive
        {
            get { return !ejected.Contains(Folder) && Directory.Exists(Path.Combine(Folder, "iPod_Control")); }
        }

        public bool IsWritable
        {
            get
            {
                try
                {
                    string probe = Path.Combine(Folder, "iPod_Control/.write-test");
                    File.WriteAllText(probe, string.Empty);
                    File.Delete(probe);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The free bytes of the disk that holds the iPod's folder.
        /// </summary>
        public long FreeSpace
        {
            get
            {
                return DriveInfo.GetDrives().Where(d => Folder.StartsWith(d.RootDirectory.FullName))
                    .OrderByDescending(d => d.RootDirectory.FullName.Length).First().AvailableFreeSpace;
            }
        }

        /// <summary>
        /// Copies the file into iPod_Control/Music under a name of its own and adds the track to
        /// the database and the master playlist.
        /// </summary>
        public Track AddTrack(string file, Track track)
        {
            string folder = "iPod_Control/Music/F" + (Tracks.Count % 20).ToString("00");
            Directory.CreateDirectory(Path.Combine(Folder, folder));
            long id = Tracks.Count == 0 ? 1 : Tracks.Max(t => t.Id) + 1;
            track.Id = id;
            track.FilePath = folder + "/" + "T" + id.ToString("0000") + Path.GetExtension(file).ToLowerInvariant();
            File.Copy(file, FullPath(track), true);
            track.FileSize = (int)new FileInfo(file).Length;
            Tracks.Add(track);
            Playlists[0].Tracks.Add(track);
            return track;
        }

        /// <summary>
        /// Removes the track from the database and every playlist, and its file.
        /// </summary>
        public void DeleteTrack(Track track)
        {
            Tracks.Remove(track);
            foreach (Playlist playlist in Playlists)
                playlist.Tracks.RemoveAll(t => t == track);
            File.Delete(FullPath(track));
        }

        public Playlist CreatePlaylist(string name)
        {
            Playlist playlist = new Playlist { Name = name };
            Playlists.Add(playlist);
            return playlist;
        }

        public void DeletePlaylist(Playlist playlist)
        {
            if (playlist.IsMaster)
                throw new InvalidOperationException("The master playlist can't be deleted");
            Playlists.Remove(playlist);
        }

        /// <summary>
        /// Stores the image in iPod_Control/Artwork and gives its art id.
        /// </summary>
        public int AddArtwork(string imageFile)
        {
            int id = database.Artwork.Count == 0 ? 1 : database.Artwork.Max(a => a.Id) + 1;
            string file = "iPod_Control/Artwork/" + id + Path.GetExtension(imageFile).ToLowerInvariant();
            Directory.CreateDirectory(Path.Combine(Folder, "iPod_Control/Artwork"));
            File.Copy(imageFile, Path.Combine(Folder, file), true);
            database.Artwork.Add(new Database.Art { Id = id, File = file });
            return id;
        }

        public bool ArtworkExists(int artId)
        {
            return database.Artwork.Any(a => a.Id == artId);
        }

        public void AcquireLock()
        {
            IsLocked = true;
        }

        public void ReleaseLock()
        {
            IsLocked = false;
        }

        /// <summary>
        /// Writes the database.
        /// </summary>
        public void SaveChanges()
        {
            database.Playlists = Playlists.Select(p => new Database.PlaylistRecord { Name = p.Name, Master = p.IsMaster,
                Tracks = p.Tracks.Select(t => t.Id).ToList() }).ToList();
            Directory.CreateDirectory(Path.GetDirectoryName(DatabaseFile));
            using (StreamWriter writer = new StreamWriter(DatabaseFile))
                serializer.Serialize(writer, database);
        }

        /// <summary>
        /// The iPod is gone until the program starts again.
        /// </summary>
        public void Eject()
        {
            ejected.Add(Folder);
        }
    }
}
