/*
 * Holds what one template took from one file name: GetResultSet fills it by reflection, setting
 * each string property whose name equals a template field, with the matched text trimmed.
 */
namespace Bradevex.FilenameToTag
{
    /// <summary>
    /// What a template takes from a file name: Match, and the text of each tag value its fields
    /// name (null for the others).
    /// </summary>
    public class ResultSet
    {
        /// <summary>
        /// When false, GetResultSet returns at once and every string property stays null.
        /// </summary>
        public bool Match { get; set; }
        /// <summary>
        /// Property names are matched case-sensitively against field names: "%Artist% - %Title%" on
        /// "Singer - Song.mp3" gives Artist "Singer" and Title "Song"; renaming a property stops
        /// its field from filling it.
        /// </summary>
        public string Artist { get; set; }
        public string AlbumArtist { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Remix { get; set; }
        public string Comment { get; set; }
        public string Album { get; set; }
        public string AlbumSubtitle { get; set; }
        /// <summary>
        /// Numeric fields match digits only but are kept as text, so a track field of 07 stays
        /// "07".
        /// </summary>
        public string CurrentTrack { get; set; }
        public string TotalTracks { get; set; }
        public string CurrentCD { get; set; }
        public string TotalCDs { get; set; }
        public string RecordingYear { get; set; }
        public string ReleaseYear { get; set; }
        public string BPM { get; set; }
        public string Composer { get; set; }
        public string Lyricist { get; set; }
        public string Genre { get; set; }
        public string Mood { get; set; }
        public string Situation { get; set; }
        public string Language { get; set; }
        public string Tempo { get; set; }
        public string Preference { get; set; }
        public string Studio { get; set; }
        public string BandOrchestra { get; set; }
        public string Conductor { get; set; }
        public string PartOfSeries { get; set; }
        public string Media { get; set; }
        public string CatalogNumber { get; set; }
        public string ProducedNotice { get; set; }
        public string Publisher { get; set; }
        public string Copyright { get; set; }
        public string Grouping { get; set; }
        public string EncodedBy { get; set; }
        public string SoftwareSettings { get; set; }
        public string FileOwner { get; set; }
        public string OriginalArtist { get; set; }
        public string OriginalTitle { get; set; }
        public string OriginalYear { get; set; }
        public string OriginalLyricist { get; set; }
        public string OriginalFilename { get; set; }
        public string ISRC { get; set; }
    }
}
