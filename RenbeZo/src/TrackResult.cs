using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace RenbeZo
{
    /// <summary>
    /// Defines track result for track information search submited
    /// </summary>
    [XmlRoot("track")]
    public class TrackResult
    {
        /// <summary>
        /// Allocate memory for internal data members
        /// </summary>
        public TrackResult()
        {
            // Lyrics starts non-null so a plugin can set Lyrics.Text directly.
            lyrics = new CDATA();
        }

        /// <summary>
        /// Duration of track in seconds
        /// </summary>
        [XmlElement("duration")]
        public int Duration
        {
            get;
            set;
        }

        /// <summary>
        /// Title of song.
        /// </summary>
        [XmlElement("title")]
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Sorted title of Song
        /// </summary>
        [XmlElement("sort-title")]
        public string SortTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Song subtitle.
        /// </summary>
        [XmlElement("subtitle")]
        public string Subtitle
        {
            get;
            set;
        }

        /// <summary>
        /// Remix info for track
        /// </summary>
        [XmlElement("remix")]
        public string Remix
        {
            get;
            set;
        }

        /// <summary>
        /// Track Artist
        /// </summary>
        [XmlElement("artist")]
        public string Artist
        {
            get;
            set;
        }

        /// <summary>
        /// Album name
        /// </summary>
        [XmlElement("album")]
        public string Album
        {
            get;
            set;
        }

        /// <summary>
        /// Album artist
        /// </summary>
        [XmlElement("album-artist")]
        public string AlbumArtist
        {
            get;
            set;
        }

        /// <summary>
        /// Sorted name (Last name, First name)
        /// </summary>
        [XmlElement("sort-artist")]
        public string SortArtist
        {
            get;
            set;
        }

        /// <summary>
        /// Media source of the track, Ex: CD, Recorder, 
        /// </summary>
        [XmlElement("media")]
        public string Media
        {
            get;
            set;
        }

        /// <summary>
        /// Genre of track
        /// </summary>
        [XmlElement("genre")]
        public string Genre
        {
            get;
            set;
        }

        /// <summary>
        /// Current track being played
        /// </summary>
        [XmlElement("current-track")]
        public int CurrentTrack
        {
            get;
            set;
        }

        /// <summary>
        /// Total tracks in album
        /// </summary>
        [XmlElement("total-tracks")]
        public string TotalTracks
        {
            get;
            set;
        }

        /// <summary>
        /// Which CD the track belongs to
        /// </summary>
        [XmlElement("current-cd")]
        public int CurrentCD
        {
            get;
            set;
        }

        /// <summary>
        /// Total CDs in set
        /// </summary>
        [XmlElement("total-cds")]
        public int TotalCDs
        {
            get;
            set;
        }

        /// <summary>
        /// Release Year
        /// </summary>
        [XmlElement("release-year")]
        public int ReleaseYear
        {
            get;
            set;
        }

        /// <summary>
        /// Full release date, if known, and different from just the Release Year
        /// MM/dd/yyyy format
        /// </summary>
        [XmlElement("release-date")]
        public string ReleaseDate
        {
            get;
            set;
        }

        /// <summary>
        /// Album publisher
        /// </summary>
        [XmlElement("publisher")]
        public string Publisher
        {
            get;
            set;
        }

        /// <summary>
        /// Track comments
        /// </summary>
        [XmlElement("comment")]
        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Track language
        /// </summary>
        [XmlElement("language")]
        public string Language
        {
            get;
            set;
        }

        /// <summary>
        /// BPM for the Track
        /// </summary>
        [XmlElement("bpm")]
        public string BPM
        {
            get;
            set;
        }

        /// <summary>
        /// Track composer
        /// </summary>
        [XmlElement("composer")]
        public string Composer
        {
            get;
            set;
        }

        private CDATA lyrics;

        /// <summary>
        /// Track lyrics.
        /// Use CDATA sections to prevent complex strings to break XML format.
        /// </summary>
        [XmlElement("lyrics", typeof(CDATA))]
        public CDATA Lyrics
        {
            get { return lyrics; }
            set { lyrics = value; }
        }
    }

}
