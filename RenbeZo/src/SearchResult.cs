using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace RenbeZo
{
    /// <summary>
    /// This class defines a general search result item
    /// </summary>
    [XmlRoot("result")]
    public class SearchResultItem
    {
        /// <summary>
        /// This field is never used. The Data property below is a plain string, not CDATA.
        /// </summary>
        private CDATA data;

        /// <summary>
        /// Allocate memory for internal data members
        /// </summary>
        public SearchResultItem()
        {

        }

        /// <summary>
        /// Title or description that should appear on the UI
        /// </summary>
        [XmlElement("title")]
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Some details describing the search result
        /// </summary>
        [XmlElement("details")]
        public string Details
        {
            get;
            set;
        }

        /// <summary>
        /// ID for the search result.
        /// Each plugin can control this ID, the main program will not treat it
        /// It will simply send it back on subsequent GetAlbumResult, GetArtistResult, GetLyricsResult, etc, 
        /// calls.
        /// </summary>
        [XmlElement("id")]
        public string ID
        {
            get;
            set;
        }

        /// <summary>
        /// String containing extra data for the result
        /// Each plugin should control this data.  The main program will not treat it
        /// It will simply send it back on subsequent GetAlbumResult, GetArtistResult, GetLyricsResult, etc, 
        /// calls.
        /// </summary>
        [XmlElement("data")]
        public string Data
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Defines artist/album/lyrics search result object
    /// </summary>
    [XmlRoot("track-search-result")]
    public class SearchResult
    {
        /// <summary>
        /// Allocate memory for internal data members
        /// </summary>
        public SearchResult()
        {
            // Starts non-null. toXML reads ResultList.Count without a null check, so replacing it
            // with null makes toXML throw.
            resultList = new List<SearchResultItem>();
        }

        private List<SearchResultItem> resultList;

        /// <summary>
        /// List of search results
        /// </summary>
        [XmlArray("results")]
        [XmlArrayItem("result", typeof(SearchResultItem))]
        public List<SearchResultItem> ResultList
        {
            get { return resultList; }
            set { resultList = value; }
        }
    }

}
