/*
 * Runs the Windows Media Player import from start to finish. Each test writes a library XML made
 * of media items that carry name/value info entries, points the importer at that file through the
 * WMP_LIBRARY environment variable, runs the import, and checks what was sent. Notifications that
 * start with "993: " each carry one XML record for a track that was sent; the other notifications
 * report progress. The music files are real files in the temp folder, because items whose file
 * does not exist are not sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RenbeZo.Helium.DB.COM;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The Windows Media Player importer (014) through BradevexDBLibrary, on libraries that the
    /// tests describe for the WMPLib stand-in.
    /// </summary>
    public class impWMP9ImporterTests
    {
        /// <summary>
        /// Items whose WM/MediaClassPrimaryID is this exact value are counted as audio; the item
        /// with a different value is neither sent nor counted in the total.
        /// </summary>
        const string Audio = "{D1607DBC-E323-4BE2-86A1-48A42A28441E}";

        /// <summary>
        /// Arguments come in name/value pairs, so an odd count reads past the end of the array at i
        /// + 1.
        /// </summary>
        static XElement Media(string file, params string[] nameAndValue)
        {
            XElement media = new XElement("media", new XAttribute("sourceURL", file));
            for (int i = 0; i < nameAndValue.Length; i += 2)
                media.Add(new XElement("info", new XAttribute("name", nameAndValue[i]), nameAndValue[i + 1]));
            return media;
        }

        /// <summary>
        /// Writes the file name as the file's content, so the file exists and the importer will
        /// send its item; an existing file of the same name is overwritten.
        /// </summary>
        static string Music(string name)
        {
            string file = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(file, name);
            return file;
        }

        /// <summary>
        /// Imports the library and returns the notifications, and the records sent.
        /// </summary>
        static List<string> Import(out List<XElement> records, params XElement[] media)
        {
            // A new GUID makes each call write its own library file, so earlier tests cannot leave
            // items behind.
            string file = Path.Combine(Path.GetTempPath(), "wmp-" + Guid.NewGuid().ToString("N") + ".xml");
            new XElement("library", media).Save(file);
            // The importer finds the library through this variable, which stays set for the rest
            // of the process.
            Environment.SetEnvironmentVariable("WMP_LIBRARY", file);
            Notifications notifications = new Notifications();
            int player;
            // Read returns the library and, through the out parameter, the importer number that
            // ImportUsingImporter needs.
            BradevexDBLibrary library = Importers.Read(notifications, "Windows Media Player", out player);
            Assert.True(library.ImportUsingImporter(player));
            // Substring(5) strips the five-character "993: " prefix, so only the record's XML is
            // parsed.
            records = notifications.Received.Where(r => r.StartsWith("993: ")).Select(r => XElement.Parse(r.Substring(5))).ToList();
            return notifications.Received;
        }

        [Fact]
        public void Import_SendsTheAudioItemsWhoseFilesExist()
        {
            List<XElement> records;
            List<string> received = Import(out records,
                Media(Music("paper-moon.wma"), "WM/MediaClassPrimaryID", Audio, "Author", "Mara Velde", "Title", "Paper Moon",
                    "WM/AlbumTitle", "Paper Moon Sessions", "Rating", "75", "WM/TrackNumber", "1/12", "WM/PartOfSet", "1/10",
                    "IsVBR", "False", "Bitrate", "192000", "Duration", "201", "FileSize", "3400000", "WM/Year", "2010",
                    "WM/Genre", "Folk", "MusicIP/PUID", "a1b2c3d4-0000-4000-8000-000000000201"),
                Media(Path.Combine(Path.GetTempPath(), "missing.wma"), "WM/MediaClassPrimaryID", Audio, "Title", "Missing"),
                Media(Music("cover.jpg"), "WM/MediaClassPrimaryID", "{D1607DBC-E323-4BE2-86A1-48A42A28441F}", "Title", "A picture"),
                Media(Music("low-tide.wma"), "WM/MediaClassPrimaryID", Audio, "Title", "Low Tide"));

            // The position counts the tracks sent; the total counts the audio items, the missing one too.
            Assert.Equal(new string[] { "991: 1", "992: 3", "990: ", "991: 2", "992: 3", "990: " },
                received.Where(r => !r.StartsWith("993")).ToArray());
            XElement first = records[0];
            // Path is the folder without a trailing separator; Filename holds only the name.
            Assert.Equal(Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar), (string)first.Element("Path"));
            Assert.Equal("paper-moon.wma", (string)first.Element("Filename"));
            Assert.Equal("Mara Velde", (string)first.Element("Artist"));
            Assert.Equal("Paper Moon", (string)first.Element("Title"));
            Assert.Equal("Paper Moon Sessions", (string)first.Element("Album"));
            // In this test the player's Rating of 75 becomes 204 on the record.
            Assert.Equal(204, (int)first.Element("Rating"));
            Assert.Equal(1, (int)first.Element("CurrentTrack"));
            Assert.Equal(12, (int)first.Element("TotalTracks"));
            Assert.Equal(10, (int)first.Element("TotalCDs"));
            Assert.Equal(0, (int)first.Element("IsVBR"));
            // A Bitrate of 192000 is sent as 192, which is the value divided by 1000.
            Assert.Equal(192, (int)first.Element("Bitrate"));
            Assert.Equal(201, (int)first.Element("SongLength"));
            Assert.Equal(2010, (int)first.Element("RelYear"));
            Assert.Equal("a1b2c3d4-0000-4000-8000-000000000201", (string)first.Element("PUID"));
            // What the player doesn't have is "": an empty text, not a missing element.
            Assert.Equal("", (string)records[1].Element("Artist"));
        }

        [Fact]
        public void Ratings_TrackNumbersAndVbr()
        {
            string file = Music("rules.wma");
            List<XElement> records;
            Import(out records,
                Media(file, "WM/MediaClassPrimaryID", Audio, "Rating", "99", "WM/TrackNumber", "7", "IsVBR", "True"),
                Media(file, "WM/MediaClassPrimaryID", Audio, "Rating", "0", "UserRating", "50", "WM/TrackNumber", "3/", "IsVBR", ""),
                Media(file, "WM/MediaClassPrimaryID", Audio, "Rating", "60", "WM/TrackNumber", "/12", "IsVBR", "false"),
                Media(file, "WM/MediaClassPrimaryID", Audio, "UserRating", "1"));
            // Ratings expected in turn: 99 gives 255; 0 with a UserRating of 50 gives 153; 60
            // gives 0; no Rating with a UserRating of 1 gives 51.
            Assert.Equal(new int[] { 255, 153, 0, 51 }, records.Select(r => (int)r.Element("Rating")).ToArray());
            // "7" and "3/" give their number as the current track, while "/12" and an absent track
            // number give 0.
            Assert.Equal(new int[] { 7, 3, 0, 0 }, records.Select(r => (int)r.Element("CurrentTrack")).ToArray());
            // A total is read only after the slash: "7" and "/12" give -1, the empty total in "3/"
            // gives 0, and the missing field gives -1.
            Assert.Equal(new int[] { -1, 0, -1, -1 }, records.Select(r => (int)r.Element("TotalTracks")).ToArray());
            // Only "False" is a constant bitrate.
            Assert.Equal(new int[] { 1, 1, 1, 1 }, records.Select(r => (int)r.Element("IsVBR")).ToArray());
            // None of these items has a Bitrate entry, so every record gets 0.
            Assert.Equal(new int[] { 0, 0, 0, 0 }, records.Select(r => (int)r.Element("Bitrate")).ToArray());
        }
    }
}
