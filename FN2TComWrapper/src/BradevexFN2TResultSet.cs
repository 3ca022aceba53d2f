/*
 * Holds one set of tag values as a plain property bag that COM clients read after a GetResultSet
 * call. Each of the 43 properties is a direct get/set over its own private field, with no
 * validation or conversion. The wrapper fills them from the engine's result, or leaves them at
 * their defaults on the empty-template path. Each GetResultSet call creates a new instance, so
 * instances share no state.
 */
using System;
using System.Runtime.InteropServices;

namespace FN2TComWrapper
{
    /// <summary>
    /// COM-visible result object handed back to scripting clients. ClassInterfaceType.None means
    /// callers see only the members of IBradevexFN2TResultSet, so a property added here but not to
    /// the interface stays invisible to late-bound callers.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Bradevex.FN2TResultSet")]
    [Guid("BFDC3496-5BEA-4e6b-9350-4B7F66439A00")]
    public class BradevexFN2TResultSet : IBradevexFN2TResultSet
    {

        /// <summary>
        /// Backing fields start at their defaults, false and null, and keep them when GetResultSet
        /// returns early on an empty template, so a script should test Match before relying on any
        /// string.
        /// </summary>
        bool _match;
        string _artist;
        string _albumArtist;
        string _title;
        string _subtitle;
        string _remix;
        string _comment;
        string _album;
        string _albumSubtitle;
        /// <summary>
        /// Track and disc counters are strings, not numbers, so a value arrives as text exactly as
        /// the engine supplied it, and a script wanting arithmetic has to convert it itself.
        /// </summary>
        string _currentTrack;
        string _totalTracks;
        string _currentCD;
        string _totalCDs;
        /// <summary>
        /// Years are text as well; nothing here checks that they are numeric or of any length.
        /// </summary>
        string _recordingYear;
        string _releaseYear;
        string _bpm;
        string _composer;
        string _lyricist;
        string _genre;
        string _mood;
        string _situation;
        string _language;
        string _tempo;
        string _preference;
        string _studio;
        string _bandOrchestra;
        string _conductor;
        string _partOfSeries;
        string _media;
        string _catalogNumber;
        string _producedNotice;
        string _publisher;
        string _copyright;
        string _grouping;
        string _encodedBy;
        string _softwareSettings;
        string _fileOwner;
        string _originalArtist;
        string _originalTitle;
        string _originalYear;
        string _originalLyricist;
        string _originalFilename;
        string _isrc;

        /// <summary>
        /// Match is the only non-string member; it is false on a fresh object and on the
        /// empty-template path, and otherwise mirrors the engine's own match flag.
        /// </summary>
        public bool Match {
            get { return _match; }
            set { _match = value; }
        }

        /// <summary>
        /// Every string accessor stores the value as given, null included, and a script calling a
        /// setter changes only this object, not the engine result it was copied from.
        /// </summary>
        public string Artist {
            get { return _artist; }
            set { _artist = value; }
        }

        public string AlbumArtist {
            get { return _albumArtist; }
            set { _albumArtist = value; }
        }

        public string Title {
            get { return _title; }
            set { _title = value; }
        }

        public string Subtitle {
            get { return _subtitle; }
            set { _subtitle = value; }
        }

        public string Remix {
            get { return _remix; }
            set { _remix = value; }
        }

        public string Comment {
            get { return _comment; }
            set { _comment = value; }
        }

        public string Album {
            get { return _album; }
            set { _album = value; }
        }

        public string AlbumSubtitle {
            get { return _albumSubtitle; }
            set { _albumSubtitle = value; }
        }

        /// <summary>
        /// CurrentTrack and TotalTracks are independent fields; nothing ties one to the other or
        /// checks that the current track lies within the total.
        /// </summary>
        public string CurrentTrack {
            get { return _currentTrack; }
            set { _currentTrack = value; }
        }

        public string TotalTracks {
            get { return _totalTracks; }
            set { _totalTracks = value; }
        }

        public string CurrentCD {
            get { return _currentCD; }
            set { _currentCD = value; }
        }

        public string TotalCDs {
            get { return _totalCDs; }
            set { _totalCDs = value; }
        }

        public string RecordingYear {
            get { return _recordingYear; }
            set { _recordingYear = value; }
        }

        public string ReleaseYear {
            get { return _releaseYear; }
            set { _releaseYear = value; }
        }

        /// <summary>
        /// BPM and Tempo are separate fields, each copied from its own engine property.
        /// </summary>
        public string BPM {
            get { return _bpm; }
            set { _bpm = value; }
        }

        public string Composer {
            get { return _composer; }
            set { _composer = value; }
        }

        public string Lyricist {
            get { return _lyricist; }
            set { _lyricist = value; }
        }

        public string Genre {
            get { return _genre; }
            set { _genre = value; }
        }

        public string Mood {
            get { return _mood; }
            set { _mood = value; }
        }

        public string Situation {
            get { return _situation; }
            set { _situation = value; }
        }

        public string Language {
            get { return _language; }
            set { _language = value; }
        }

        public string Tempo {
            get { return _tempo; }
            set { _tempo = value; }
        }

        public string Preference {
            get { return _preference; }
            set { _preference = value; }
        }

        public string Studio {
            get { return _studio; }
            set { _studio = value; }
        }

        public string BandOrchestra {
            get { return _bandOrchestra; }
            set { _bandOrchestra = value; }
        }

        public string Conductor {
            get { return _conductor; }
            set { _conductor = value; }
        }

        public string PartOfSeries {
            get { return _partOfSeries; }
            set { _partOfSeries = value; }
        }

        public string Media {
            get { return _media; }
            set { _media = value; }
        }

        public string CatalogNumber {
            get { return _catalogNumber; }
            set { _catalogNumber = value; }
        }

        public string ProducedNotice {
            get { return _producedNotice; }
            set { _producedNotice = value; }
        }

        public string Publisher {
            get { return _publisher; }
            set { _publisher = value; }
        }

        public string Copyright {
            get { return _copyright; }
            set { _copyright = value; }
        }

        public string Grouping {
            get { return _grouping; }
            set { _grouping = value; }
        }

        public string EncodedBy {
            get { return _encodedBy; }
            set { _encodedBy = value; }
        }

        public string SoftwareSettings {
            get { return _softwareSettings; }
            set { _softwareSettings = value; }
        }

        public string FileOwner {
            get { return _fileOwner; }
            set { _fileOwner = value; }
        }

        public string OriginalArtist {
            get { return _originalArtist; }
            set { _originalArtist = value; }
        }

        public string OriginalTitle {
            get { return _originalTitle; }
            set { _originalTitle = value; }
        }

        public string OriginalYear {
            get { return _originalYear; }
            set { _originalYear = value; }
        }

        public string OriginalLyricist {
            get { return _originalLyricist; }
            set { _originalLyricist = value; }
        }

        /// <summary>
        /// OriginalFilename is copied from the engine like any other tag value; it is not filled
        /// from the filename argument passed to GetResultSet.
        /// </summary>
        public string OriginalFilename {
            get { return _originalFilename; }
            set { _originalFilename = value; }
        }

        /// <summary>
        /// ISRC is the last member both here and in the interface; a new member needs a field, a
        /// property, an interface entry and a copy line in GetResultSet.
        /// </summary>
        public string ISRC {
            get { return _isrc; }
            set { _isrc = value; }
        }
    }
}
