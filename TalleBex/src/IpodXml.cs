using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace TalleBex
{
    /// <summary>
    /// The XML of GetFileList, and of the xmlListOfTracks that members take (only the ids are
    /// read): &lt;tracks&gt;&lt;track id="3" filename="..." title="..." artist="..." album="..."
    /// length="..." /&gt;...&lt;/tracks&gt;. A track's id is its index among the device's tracks.
    /// </summary>
    [ComVisible(false)]
    [XmlRoot("tracks")]
    public class IpodFileList
    {
        public class Item
        {
            [XmlAttribute("id")] public int ID;
            [XmlAttribute("filename")] public string Filename;
            [XmlAttribute("title")] public string Title;
            [XmlAttribute("artist")] public string Artist;
            [XmlAttribute("album")] public string Album;
            [XmlAttribute("length")] public int Length;
        }

        [XmlElement("track")] public List<Item> Tracks = new List<Item>();
    }

    /// <summary>
    /// The XML of ExportDeviceInformation: &lt;device&gt; with the name, folder, counts of tracks
    /// and playlists, free space in MB, and whether it is writable and keeps On-The-Go playlists.
    /// </summary>
    [ComVisible(false)]
    [XmlRoot("device")]
    public class IpodDeviceInformation
    {
        public string Name;
        public string Folder;
        public int NumberOfTracks;
        public int NumberOfPlaylists;
        public int NumberOfOTGPlaylists;
        public int FreeSpace;
        public bool IsWritable;
        public bool SupportsOTG;
    }
}
