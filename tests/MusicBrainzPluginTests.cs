/*
 * Checks the MusicBrainz track lookup through BradevexPluginManager. The album's files go in as
 * extraData XML, each with a length and a PUID. The search returns one item, and passing its key
 * and value to GetTrackInformationResult gives album XML with one track element for each listed
 * file, in the same order. Files whose PUID is unknown or blank keep their place with empty
 * fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RenbeZo;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The MusicBrainz plugin (004) through the plugin manager.
    /// </summary>
    public class MusicBrainzPluginTests
    {
        [Fact]
        public void TrackInformation_GivesOneTrackPerListedFileInOrder()
        {
            int musicBrainz;
            BradevexPluginManager manager = Client.Manager(out musicBrainz, "MusicBrainz Plug-in");
            string extraData = "<?xml version=\"1.0\"?><tracks>"
                + "<track length=\"198\" puid=\"a1b2c3d4-0000-4000-8000-000000000301\">01 Lanterns.mp3</track>"
                + "<track length=\"100\" puid=\"ffffffff-0000-4000-8000-000000000000\">02 unknown.mp3</track>"
                + "<track length=\"100\" puid=\" \">03 no puid.mp3</track>"
                + "<track length=\"216\" puid=\"a1b2c3d4-0000-4000-8000-000000000101\">04 Harbour Lights.mp3</track>"
                + "<track length=\"181\" puid=\"a1b2c3d4-0000-4000-8000-000000000501\">05 Radio Edit.mp3</track>"
                + "</tracks>";

            List<KeyValuePair<string, string>> items = Client.Items(manager.GetTrackInformationSearch(musicBrainz, "", "", extraData, 0));
            KeyValuePair<string, string> item = Assert.Single(items);
            // The single item's value includes a duration element, 215 here.
            Assert.Contains("<duration>215</duration>", item.Value);

            XElement album = XElement.Parse(manager.GetTrackInformationResult(musicBrainz, item.Key, item.Value));
            List<XElement> tracks = album.Element("tracks").Elements("track").ToList();
            // The unknown-PUID and blank-PUID files keep their positions as empty titles, so
            // result tracks line up with input files by index.
            Assert.Equal(new string[] { "Lanterns", "", "", "Harbour Lights", "Harbour Lights (Radio Edit)" }, tracks.Select(t => (string)t.Element("title")).ToArray());
            Assert.Equal("The Paper Lanterns", (string)tracks[0].Element("artist"));
            // The sort name moves the leading article to the end.
            Assert.Equal("Paper Lanterns, The", (string)tracks[0].Element("sort-artist"));
            Assert.Equal("Lanterns", (string)tracks[0].Element("album"));
            Assert.Equal("Mara Velde", (string)tracks[3].Element("artist"));
            Assert.Equal("", (string)tracks[1].Element("artist"));
            // A track on no release has no album.
            Assert.Equal("", (string)tracks[4].Element("album"));
        }
    }
}
