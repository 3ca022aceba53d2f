/*
 * Checks the filename-to-tag library against the settings file shipped next to the test assembly.
 * GetStrippedFilename reduces a path to its bare name, GetTemplate and GetTemplates pick templates
 * from the loaded settings, and GetResultSet splits the name into tag fields by a given template.
 * LoadSettings must run before any lookup, because the templates come only from the settings, and
 * a later load replaces them. The second test pins the matching rules: fields before a repeated
 * literal take as little as they can, folder separators match either slash, and number fields take
 * digits only.
 */
using System;
using System.IO;
using FN2TComWrapper;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The filename-to-tag library (017) as the client calls it, on the settings that ship with it.
    /// </summary>
    public class FN2TComWrapperTests
    {
        /// <summary>
        /// Each test builds its own instance, so the temporary settings loaded at the end of the
        /// first test don't reach the other test.
        /// </summary>
        static BradevexFN2TLib Library()
        {
            BradevexFN2TLib library = new BradevexFN2TLib();
            library.LoadSettings(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FilenameToTag.settings"));
            return library;
        }

        [Fact]
        public void Templates_TakeTheTagValuesFromFileNames()
        {
            BradevexFN2TLib library = Library();
            string file = "/music/Mara Velde - Harbour Lights - 03 - Low Tide.mp3";

            // The folders and the extension are dropped: "/music/" in front and ".mp3" at the end.
            Assert.Equal("Mara Velde - Harbour Lights - 03 - Low Tide", library.GetStrippedFilename(file));
            Assert.Equal("%Artist% - %Album% - %CurrentTrack% - %Title%", library.GetTemplate(file));
            // Every matching template is listed in this order, each followed by
            // Environment.NewLine, so the string ends with a newline.
            Assert.Equal("%Artist% - %Album% - %CurrentTrack% - %Title%" + Environment.NewLine + "%Artist% - %Title%" + Environment.NewLine,
                library.GetTemplates(file));
            Assert.True(library.CheckTemplateMatch("%Artist% - %Title%", file));
            // Here %CurrentTrack% would have to take the name's first part, which is letters, and
            // a number field takes digits only.
            Assert.False(library.CheckTemplateMatch("%CurrentTrack% - %Artist% - %Title%", file));

            IBradevexFN2TResultSet result = library.GetResultSet(library.GetTemplate(file), file);
            Assert.True(result.Match);
            Assert.Equal("Mara Velde", result.Artist);
            Assert.Equal("Harbour Lights", result.Album);
            Assert.Equal("03", result.CurrentTrack);
            Assert.Equal("Low Tide", result.Title);
            // A field that the template doesn't name stays null, not empty.
            Assert.Null(result.Genre);
            Assert.Equal("Ravel", library.GetResultSet("%Composer% - %Title%", "Ravel - Bolero.mp3").Composer);

            // When the template's literals don't occur in the name, Match is false and nothing
            // throws, and the same holds for an empty template.
            Assert.False(library.GetResultSet("%Title% (%Artist%)", file).Match);
            Assert.False(library.GetResultSet("", file).Match);
            // When no template matches, both calls give the empty string rather than null.
            Assert.Equal("", library.GetTemplate("no separators here.mp3"));
            Assert.Equal("", library.GetTemplates("no separators here.mp3"));

            // Other settings replace the templates.
            string other = Path.Combine(Path.GetTempPath(), "fn2t-other.settings");
            // The file holds a comment line and one template line, and the test relies on only the
            // template line becoming a template.
            File.WriteAllText(other, "# one template\ntemplate=%Title% (%Artist%)\n");
            library.LoadSettings(other);
            // After the reload the four-field template is gone, so the first name now finds
            // nothing.
            Assert.Equal("", library.GetTemplate(file));
            Assert.Equal("%Title% (%Artist%)", library.GetTemplate("Low Tide (Mara Velde).ogg"));
        }

        [Fact]
        public void Rules_RepeatedLiteralsFieldAtTheEndFoldersAndNumbers()
        {
            BradevexFN2TLib library = Library();

            // " - " repeats: each field takes as little as it can, the last one the rest.
            IBradevexFN2TResultSet repeated = library.GetResultSet("%Artist% - %Title%", "Mara Velde - Salt - on - the Window.mp3");
            // Artist stops at the first " - ", and Title, as the last field, takes "Salt - on -
            // the Window" with the later separators in it.
            Assert.Equal("Mara Velde", repeated.Artist);
            Assert.Equal("Salt - on - the Window", repeated.Title);

            // Folders, written with either separator, and a folder template on a bare name.
            string path = "C:\\Music\\Mara Velde\\Harbour Lights\\03 - Low Tide.mp3";
            // Backslashes are folder separators too, so only the last segment remains, without its
            // ".mp3".
            Assert.Equal("03 - Low Tide", library.GetStrippedFilename(path));
            // The template's forward slashes match the path's backslashes, and the two folder
            // fields take the two folders above the file.
            IBradevexFN2TResultSet folders = library.GetResultSet("%Artist%/%Album%/%CurrentTrack% - %Title%", path);
            Assert.Equal("Mara Velde", folders.Artist);
            Assert.Equal("Harbour Lights", folders.Album);
            // A bare name has no folders, so a template with folder separators can't match it.
            Assert.False(library.CheckTemplateMatch("%Artist%\\%Album%\\%CurrentTrack% - %Title%", "03 - Low Tide.mp3"));

            // A number field takes digits only.
            Assert.Equal("07", library.GetResultSet("%CurrentTrack% %Title%", "07 Salt on the Window.ogg").CurrentTrack);
            // "Side" is not digits, so the number field fails and the whole template does not
            // match.
            Assert.False(library.CheckTemplateMatch("%CurrentTrack% %Title%", "Side A Salt on the Window.ogg"));
            // The year is a number field as well, and it takes the four digits inside the
            // parentheses.
            Assert.Equal("2010", library.GetResultSet("%Artist% (%ReleaseYear%)", "Mara Velde (2010).flac").ReleaseYear);
        }
    }
}
