/*
 * Runs the Winamp import against media libraries that the tests build with WinampLibrary, which
 * writes main.dat and main.idx into its Folder. The import is started by Import, which returns the
 * notifications; "993: " notifications carry record XML, and the others report position and total.
 * The tests cover the field conversions, records whose files are missing, errors on malformed
 * libraries, and the folder dialog that opens when no library is found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using RenbeZo.Helium.DB.COM;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The Winamp importer (013) through BradevexDBLibrary, on media libraries the tests write.
    /// </summary>
    public class impWinampTests
    {
        /// <summary>
        /// Alternates column name and column type, and WinampLibrary defines the columns in this
        /// order; a field given to Add is stored under the column of the same name.
        /// </summary>
        static readonly object[] Columns = {
            "filename", WinampLibrary.Filename, "title", WinampLibrary.String, "artist", WinampLibrary.String,
            "album", WinampLibrary.String, "year", WinampLibrary.Integer, "genre", WinampLibrary.String,
            "trackno", WinampLibrary.Integer, "length", WinampLibrary.Length, "rating", WinampLibrary.Integer,
            "playcount", WinampLibrary.Integer, "lastplay", WinampLibrary.DateTime, "filesize", WinampLibrary.Integer,
            "bitrate", WinampLibrary.Integer, "disc", WinampLibrary.String, "albumartist", WinampLibrary.String,
            "cloud", WinampLibrary.Boolean, "replaygain", WinampLibrary.Int64 };

        /// <summary>
        /// Creates a real file so that its record passes the importer's check that the file exists.
        /// </summary>
        static string Music(string name)
        {
            string file = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(file, name);
            return file;
        }

        /// <summary>
        /// Fails the test unless ImportUsingImporter returns true, so tests that expect an
        /// exception get it from inside the import.
        /// </summary>
        static List<string> Import()
        {
            Notifications notifications = new Notifications();
            int winamp;
            BradevexDBLibrary library = Importers.Read(notifications, "Winamp", out winamp);
            Assert.True(library.ImportUsingImporter(winamp));
            return notifications.Received;
        }

        [Fact]
        public void Import_SendsTheRecordsWhoseFilesExist()
        {
            // Each record written below gets these seventeen columns.
            WinampLibrary winamp = new WinampLibrary(Columns);
            winamp.Add("filename", Music("harbour-lights.mp3"), "title", "Harbour Lights", "artist", "Mara Velde", "album", "Harbour Lights",
                "year", 2007, "genre", "Folk", "trackno", 1, "length", 215, "rating", 3, "playcount", 12, "lastplay", 86400,
                "filesize", 3400, "bitrate", 128, "disc", "1", "albumartist", "Mara Velde", "cloud", (byte)1, "replaygain", 7L);
            // This file is never created, so the record is skipped, and it is not counted in the
            // total of 2 asserted below.
            winamp.Add("filename", Path.Combine(Path.GetTempPath(), "gone.mp3"), "title", "Gone");
            winamp.Add("filename", Music("low-tide.mp3"), "title", "Low Tide", "album", "", "rating", 5);
            // Write must run before the streams below open main.dat and main.idx, because
            // FileMode.Open needs the files to exist.
            winamp.Write();

            List<string> received;
            // The player keeps its library open while it runs.
            using (new FileStream(Path.Combine(winamp.Folder, "main.dat"), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            using (new FileStream(Path.Combine(winamp.Folder, "main.idx"), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                received = Import();
            // Three records are written but only two are counted and sent; each position is
            // followed by the total and an empty 990 notification.
            Assert.Equal(new string[] { "991: 1", "992: 2", "990: ", "991: 2", "992: 2", "990: " },
                received.Where(r => !r.StartsWith("993")).ToArray());
            // Substring(5) removes the "993: " prefix.
            List<XElement> records = received.Where(r => r.StartsWith("993: ")).Select(r => XElement.Parse(r.Substring(5))).ToList();
            Assert.Equal(2, records.Count);

            XElement first = records[0];
            Assert.Equal(Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar), (string)first.Element("Path"));
            Assert.Equal("harbour-lights.mp3", (string)first.Element("Filename"));
            Assert.Equal("Harbour Lights", (string)first.Element("Title"));
            Assert.Equal("Mara Velde", (string)first.Element("Artist"));
            Assert.Equal("Folk", (string)first.Element("Genre"));
            // A rating of 3 becomes 153 and a rating of 5 becomes 255, which is 51 per point.
            Assert.Equal(153, (int)first.Element("Rating"));
            Assert.Equal(2007, (int)first.Element("RelYear"));
            Assert.Equal(1, (int)first.Element("CurrentTrack"));
            Assert.Equal(215, (int)first.Element("SongLength"));
            // The stored size of 3400 is multiplied by 1024 before it is sent.
            Assert.Equal(3400 * 1024, (int)first.Element("FileSize"));
            Assert.Equal(128, (int)first.Element("Bitrate"));
            Assert.Equal(12, (int)first.Element("PlayCounter"));
            // The record has no frequency column, so 44100 comes from the importer itself.
            Assert.Equal(44100, (int)first.Element("Frequency"));
            // The disc number, stored as text, is read as a number.
            Assert.Equal(1, (int)first.Element("CurrentCD"));

            // What a record lacks: numbers are -1 (the size -1024), the rating 0.
            XElement second = records[1];
            // A rating of 5 gives 255 (5 × 51).
            Assert.Equal(255, (int)second.Element("Rating"));
            Assert.Equal(-1, (int)second.Element("RelYear"));
            // A missing size is -1, and multiplying it by 1024 gives -1024.
            Assert.Equal(-1024, (int)second.Element("FileSize"));
            // Unlike the Windows Media Player records, a missing text field here leaves out the
            // element altogether.
            Assert.Null(second.Element("Artist"));
        }

        [Fact]
        public void Import_FailsOnAFieldBeforeItsColumnOrADateReadAsANumber()
        {
            // The year column is given the DateTime type, but the importer reads year as a number,
            // so the import throws InvalidCastException.
            WinampLibrary winamp = new WinampLibrary("filename", WinampLibrary.Filename, "year", WinampLibrary.DateTime);
            winamp.Add("filename", Music("dated.mp3"), "year", 86400);
            winamp.Write();
            Assert.Throws<InvalidCastException>(() => Import());

            // A field whose column was never defined.
            winamp = new WinampLibrary("filename", WinampLibrary.Filename, "title", WinampLibrary.String);
            winamp.Add("filename", Music("undefined.mp3"), "title", "x");
            string dat = Path.Combine(winamp.Folder, "main.dat");
            winamp.Write();
            byte[] bytes = File.ReadAllBytes(dat);
            // The title column's definition is the second field of the first record: give it
            // another column id.
            int second = BitConverter.ToInt32(bytes, 8 + 6);
            // Column id 9 matches neither defined column, so the lookup of its definition comes
            // back empty, and the import throws NullReferenceException.
            bytes[second] = 9;
            File.WriteAllBytes(dat, bytes);
            Assert.Throws<NullReferenceException>(() => Import());
        }

        [Fact]
        public void WithoutTheLibraryInPlace_TheFolderDialogOpensAndCancelImportsNothing()
        {
            // Pointing the config folder at a new, empty path leaves the importer with no library
            // to find.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "no-winamp-" + Guid.NewGuid().ToString("N")));
            bool opened = false;
            // The timer watches for the next form, marks that it opened and cancels it; this
            // stands in for the user closing the folder dialog.
            Timer timer = Client.WhenAFormOpens(delegate(Form dialog)
            {
                opened = true;
                dialog.DialogResult = DialogResult.Cancel;
            });
            Notifications notifications = new Notifications();
            int winamp;
            BradevexDBLibrary library = Importers.Read(notifications, "Winamp", out winamp);
            try
            {
                // Cancelling the dialog makes the import return false instead of reading anything.
                Assert.False(library.ImportUsingImporter(winamp));
            }
            finally
            {
                // Disposing the timer in finally stops it from cancelling forms in later tests,
                // even when the assertion fails.
                timer.Dispose();
            }
            Assert.True(opened);
            // Nothing is sent, not even progress notifications.
            Assert.Empty(notifications.Received);
        }
    }
}
