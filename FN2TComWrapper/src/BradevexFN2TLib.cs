/*
 * Exposes a FilenameToTag engine to COM scripting clients through the IDispatch interface
 * IBradevexFN2TLib. Each COM object holds one engine, built by the first LoadSettings call, and
 * every other method forwards to it, so LoadSettings has to run first. GetResultSet copies the
 * engine's ResultSet field by field into a COM-visible BradevexFN2TResultSet. GetTemplates turns
 * the engine's template list into one newline-separated string.
 */
using System;
using System.Runtime.InteropServices;
using Bradevex.FilenameToTag;

namespace FN2TComWrapper {

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("52CB9C2B-1AF4-41f5-88E7-4916FACF16FC")]
    [ProgId("Bradevex.FN2TLib")]
    public class BradevexFN2TLib : IBradevexFN2TLib {
        /// <summary>
        /// Engine shared by all calls on this object; it stays null until the first LoadSettings,
        /// which is why that call has to come first.
        /// </summary>
        private FilenameToTag filenameToTag;

        /// <summary>
        /// COM activation goes through this public parameterless constructor, so no engine exists
        /// until a settings file is supplied.
        /// </summary>
        public BradevexFN2TLib() {
            filenameToTag = null;
        }

        /// <summary>
        /// The first call builds the engine from the settings file; later calls reload settings
        /// into the same engine rather than replacing it.
        /// </summary>
        public void LoadSettings(string filename) {
            if (filenameToTag == null)
                filenameToTag = new FilenameToTag(filename);
            else
                filenameToTag.LoadSettings(filename);                
        }

        public string GetTemplate(string filename) {
            return filenameToTag.GetTemplate(filename);
        }

        public IBradevexFN2TResultSet GetResultSet(string template, string filename) {

            BradevexFN2TResultSet ret = new BradevexFN2TResultSet();

            // A null or empty template returns at once without consulting the engine: the result
            // has Match false and every string property left null.
            if (template == string.Empty || template == null) {
                ret.Match = false;
                return ret;
            }

            ResultSet resultSet = filenameToTag.GetResultSet(template, filename);

            // Properties are copied one by one by name, so a member added to the result interface
            // also needs its own line here, or scripts always see it as null.
            ret.Album = resultSet.Album;
            ret.AlbumArtist = resultSet.AlbumArtist;
            ret.AlbumSubtitle = resultSet.AlbumSubtitle;
            ret.Artist = resultSet.Artist;
            ret.BandOrchestra = resultSet.BandOrchestra;
            ret.BPM = resultSet.BPM;
            ret.CatalogNumber = resultSet.CatalogNumber;
            ret.Comment = resultSet.Comment;
            ret.Composer = resultSet.Composer;
            ret.Conductor = resultSet.Conductor;
            ret.Copyright = resultSet.Copyright;
            ret.CurrentCD = resultSet.CurrentCD;
            ret.CurrentTrack = resultSet.CurrentTrack;
            ret.EncodedBy = resultSet.EncodedBy;
            ret.FileOwner = resultSet.FileOwner;
            ret.Genre = resultSet.Genre;
            ret.Grouping = resultSet.Grouping;
            ret.ISRC = resultSet.ISRC;
            ret.Language = resultSet.Language;
            ret.Lyricist = resultSet.Lyricist;
            ret.Match = resultSet.Match;
            ret.Media = resultSet.Media;
            ret.Mood = resultSet.Mood;
            ret.OriginalArtist = resultSet.OriginalArtist;
            ret.OriginalFilename = resultSet.OriginalFilename;
            ret.OriginalLyricist = resultSet.OriginalLyricist;
            ret.OriginalTitle = resultSet.OriginalTitle;
            ret.OriginalYear = resultSet.OriginalYear;
            ret.PartOfSeries = resultSet.PartOfSeries;
            ret.Preference = resultSet.Preference;
            ret.ProducedNotice = resultSet.ProducedNotice;
            ret.Publisher = resultSet.Publisher;
            ret.RecordingYear = resultSet.RecordingYear;
            ret.ReleaseYear = resultSet.ReleaseYear;
            ret.Remix = resultSet.Remix;
            ret.Situation = resultSet.Situation;
            ret.SoftwareSettings = resultSet.SoftwareSettings;
            ret.Studio = resultSet.Studio;
            ret.Subtitle = resultSet.Subtitle;
            ret.Tempo = resultSet.Tempo;
            ret.Title = resultSet.Title;
            ret.TotalCDs = resultSet.TotalCDs;
            ret.TotalTracks = resultSet.TotalTracks;
            
            return ret;
        }

        public string GetStrippedFilename(string filename)
        {
            return filenameToTag.GetStrippedFilename(filename);
        }

        public bool CheckTemplateMatch(string template, string filename) {
            return filenameToTag.CheckTemplateMatch(template, filename);
        }

        /// <summary>
        /// Each template is followed by Environment.NewLine, including the last, so templates "a"
        /// and "b" come back as "a", newline, "b", newline, and an empty list gives an empty
        /// string.
        /// </summary>
        public string GetTemplates(string filename) {
            System.Collections.Generic.List<string> list = filenameToTag.GetTemplates(filename);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (string s in list) {
                sb.AppendLine(s);
            }

            return sb.ToString();
        }
    }
}
