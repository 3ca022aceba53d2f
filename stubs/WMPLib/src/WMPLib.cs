// STAND-IN: stubs/WMPLib is not part of the product. It stands in for the media player's COM
// interop (WMPLib), which isn't on this machine: the player is a host program. Only what 014 calls
// is here. The library it serves is read from the XML file that the WMP_LIBRARY environment
// variable names (no setting, or no such file: an empty library):
//   <library>
//     <media sourceURL="/music/low-tide.mp3">
//       <info name="WM/MediaClassPrimaryID">{D1607DBC-E323-4BE2-86A1-48A42A28441E}</info>
//       <info name="Title">Low Tide</info>
//     </media>
//   </library>
// An attribute that an item lacks reads as "", as the player gives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace WMPLib
{
    public interface IWMPMedia
    {
        string sourceURL { get; }
        string getItemInfo(string bstrItemName);
    }

    public interface IWMPPlaylist
    {
        int count { get; }

        [IndexerName("Item")]
        IWMPMedia this[int lIndex] { get; }
    }

    public interface IWMPMediaCollection
    {
        IWMPPlaylist getAll();
    }

    public interface IWMPPlayer4
    {
        IWMPMediaCollection mediaCollection { get; }
        void close();
    }

    /// <summary>
    /// The player, whose media collection is the library file's items.
    /// </summary>
    public class WindowsMediaPlayerClass : IWMPPlayer4, IWMPMediaCollection, IWMPPlaylist
    {
        private readonly List<Media> items = new List<Media>();

        public WindowsMediaPlayerClass()
        {
            string file = Environment.GetEnvironmentVariable("WMP_LIBRARY");
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
                items.AddRange(XElement.Load(file).Elements("media").Select(m => new Media(m)));
        }

        /// <summary>
        /// Lets the library's items go.
        /// </summary>
        public void close()
        {
            items.Clear();
        }

        public IWMPMediaCollection mediaCollection
        {
            get { return this; }
        }

        public IWMPPlaylist getAll()
        {
            return this;
        }

        public int count
        {
            get { return items.Count; }
        }

        public IWMPMedia this[int lIndex]
        {
            get { return items[lIndex]; }
        }

        private class Media : IWMPMedia
        {
            private readonly XElement media;

            public Media(XElement media)
            {
                this.media = media;
            }

            public string sourceURL
            {
                get { return (string)media.Attribute("sourceURL") ?? string.Empty; }
            }

            public string getItemInfo(string bstrItemName)
            {
                XElement info = media.Elements("info").FirstOrDefault(i => (string)i.Attribute("name") == bstrItemName);
                return info == null ? string.Empty : info.Value;
            }
        }
    }
}
