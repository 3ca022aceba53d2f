/*
 * Gives the import data its XML shape: a <database-root> element containing a <tracks> list, with
 * each HMMDatabaseTrack written as a <track> element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RenbeZo.Helium.DB.Import
{
    // the main <database-root> element class
    [XmlRoot("database-root")]
    public class HMMDatabaseRoot
    {
        private List<HMMDatabaseTrack> trackList;

        public HMMDatabaseRoot()
        {
            trackList = new List<HMMDatabaseTrack>();
        }

        /// <summary>
        /// Get-only, so XmlSerializer leaves it out of the XML.
        /// </summary>
        public int Count
        { get { return trackList.Count; } }

	    [XmlArray("tracks")]
	    [XmlArrayItem("track", typeof(HMMDatabaseTrack))]
        public List<HMMDatabaseTrack> TrackList
        {
            get { return trackList; }
            set { trackList = value; }
        }
    }
}
