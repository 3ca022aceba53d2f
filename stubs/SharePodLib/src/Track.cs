// STAND-IN (stubs/SharePodLib): the iPod database's records.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SharePodLib.Parsers.iTunesDB
{
    /// <summary>
    /// A track of the iPod's database. FilePath is relative to the iPod's folder; TrackLength is
    /// in milliseconds; ArtworkId is 0 when the track has no art.
    /// </summary>
    public class Track
    {
        [XmlAttribute] public long Id;
        [XmlAttribute] public string FilePath;
        public string Title;
        public string Artist;
        public string Album;
        public string AlbumArtist;
        public string Genre;
        public string Composer;
        public string Comment;
        public string ArtistSort;
        public int Year;
        public int TrackLength;
        public int Bitrate;
        public int SampleRate;
        public int FileSize;
        public int TrackNumber;
        public int AlbumTrackCount;
        public int DiscNumber;
        public int TotalDiscCount;
        public int Rating;
        public int PlayCount;
        public DateTime LastPlayed;
        public bool IsCompilation;
        public bool HasLyrics;
        public int ArtworkId;
    }

    /// <summary>
    /// A playlist: the master playlist holds every track.
    /// </summary>
    public class Playlist
    {
        public string Name;
        public bool IsMaster;
        public List<Track> Tracks = new List<Track>();
    }
}
