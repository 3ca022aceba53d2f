/*
 * Declares the properties that scripts can read or write on a result object, each as a get/set
 * pair that BradevexFN2TResultSet backs with a plain field.
 */
using System;
using System.Runtime.InteropServices;


namespace FN2TComWrapper
{
    /// <summary>
    /// IDispatch interface for the result object. Its GUID and member set form the contract seen by
    /// scripts, and BradevexFN2TResultSet must implement every member listed.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("2142DA97-8821-48b1-A568-7EDEF3BA3FF9")]
    public interface IBradevexFN2TResultSet
    {
        /// <summary>
        /// Unlike IBradevexFN2TLib, these members carry no DispId attributes, so the runtime
        /// assigns their dispatch numbers and scripts reach them through name lookup.
        /// </summary>
        bool Match { get; set; }
        string Artist { get; set; }
        string AlbumArtist { get; set; }
        string Title { get; set; }
        string Subtitle { get; set; }
        string Remix { get; set; }
        string Comment { get; set; }
        string Album { get; set; }
        string AlbumSubtitle { get; set; }
        /// <summary>
        /// Counters, years and BPM are declared as string, so late-bound clients receive these
        /// values as text.
        /// </summary>
        string CurrentTrack { get; set; }
        string TotalTracks { get; set; }
        string CurrentCD { get; set; }
        string TotalCDs { get; set; }
        string RecordingYear { get; set; }
        string ReleaseYear { get; set; }
        string BPM { get; set; }
        string Composer { get; set; }
        string Lyricist { get; set; }
        string Genre { get; set; }
        string Mood { get; set; }
        string Situation { get; set; }
        string Language { get; set; }
        string Tempo { get; set; }
        string Preference { get; set; }
        string Studio { get; set; }
        string BandOrchestra { get; set; }
        string Conductor { get; set; }
        string PartOfSeries { get; set; }
        string Media { get; set; }
        string CatalogNumber { get; set; }
        string ProducedNotice { get; set; }
        string Publisher { get; set; }
        string Copyright { get; set; }
        string Grouping { get; set; }
        string EncodedBy { get; set; }
        string SoftwareSettings { get; set; }
        string FileOwner { get; set; }
        string OriginalArtist { get; set; }
        string OriginalTitle { get; set; }
        string OriginalYear { get; set; }
        string OriginalLyricist { get; set; }
        string OriginalFilename { get; set; }
        /// <summary>
        /// Every member has a setter, so a script can overwrite values on an object it got back
        /// from GetResultSet.
        /// </summary>
        string ISRC { get; set; }
    }
}
