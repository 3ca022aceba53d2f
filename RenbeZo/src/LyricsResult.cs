using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace RenbeZo
{
    /// <summary>
    /// Defines Lyrics Result object
    /// </summary>
    [XmlRoot("lyrics")]
    public class LyricsResult
    {
        /// <summary>
        /// Allocate memory for internal data members
        /// </summary>
        public LyricsResult()
        {
            // Starts non-null so a plugin can set Lyrics.Text directly.
            lyrics = new CDATA();
        }

        /// <summary>
        /// Starts true. A plugin must set this to false for the lyrics to be written.
        /// </summary>
        private bool isEmpty = true;

        /// <summary>
        /// Informs if a result exists
        /// </summary>
        public bool IsEmpty
        {
            get { return isEmpty; }
            set { isEmpty = value; }
        }

        /// <summary>
        /// Get sets the framework version used by the plugin to store results.
        /// Used internally.
        /// </summary>
        [XmlElement("framework-version")]
        public int PluginFrameworkVersion
        {
            get;
            set;
        }

        private CDATA lyrics;

        /// <summary>
        /// Lyrics text.
        /// Use CDATA sections to prevent complex strings to break XML format.
        /// </summary>
        [XmlElement("data", typeof(CDATA))]
        public CDATA Lyrics
        {
            get { return lyrics; }
            set { lyrics = value; }
        }
    }
}
