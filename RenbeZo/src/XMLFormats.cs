using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace RenbeZo
{
    /// <summary>
    /// Serialized as the "album" root element. Whether it is written at all depends on IsEmpty; see
    /// BradevexPluginResult.toXML.
    /// </summary>
    [XmlRoot("album")]
    public class AlbumResult
    {
        /// <summary>
        /// Allocate memory for internal data members
        /// </summary>
        public AlbumResult()
        {
            // The review and both lists start non-null, so callers can add to them and the
            // serializer always has something to walk.
            albumReview = new CDATA();
            trackList = new List<TrackResult>();
            iplList  = new List<InvolvedPersonItem>();
        }
                
        /// <summary>
        /// Starts true, so a new album is left out of toXML until a plugin clears this flag.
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

        /// <summary>
        /// Helper method to calculate total of cds from track list
        /// </summary>
        private int CalcTotalCDs
        {
            // The highest CurrentCD wins, not the number of distinct discs. Tracks on CDs 1 and 3
            // give 3. An empty list, or tracks all left at 0, gives 0.
            get
            {
                int total = 0;
                foreach (TrackResult track in trackList)
                    if (track.CurrentCD > total)
                        total = track.CurrentCD;
                return total;
            }
        }

        /// <summary>
        /// Updates the total number of CDs on the album and also on each track
        /// of the album
        /// </summary>
        public void UpdateTotalCDs()
        {
            // Tracks keep their own TotalCDs when nothing is found. The album total is still
            // overwritten, even with 0.
            int calcTotal = this.CalcTotalCDs;
            if (calcTotal > 0)
            {
                foreach (TrackResult track in this.trackList)
                    track.TotalCDs = calcTotal;
            }
            // This replaces any TotalCDs set earlier, so call it after the track list is complete.
            this.totalCDs = calcTotal;
        }

        private int totalCDs;

        /// <summary>
        /// Total number of CDs for album
        /// </summary>
        [XmlElement("total-cds")]
        public int TotalCDs
        {
            get { return totalCDs; }
            set { totalCDs = value; }
        }        

        /// <summary>
        /// Release name
        /// </summary>
        [XmlElement("title")]
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Sorted album title
        /// </summary>
        [XmlElement("sort-title")]
        public string SortTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Artist name
        /// </summary>
        [XmlElement("artist")]
        public string Artist
        {
            get;
            set;
        }

        /// <summary>
        /// Sorted artist name
        /// </summary>
        [XmlElement("sort-artist")]
        public string SortArtist
        {
            get;
            set;
        }

        /// <summary>
        /// Album interpreter (who "carried out" the songs) 
        /// </summary>
        [XmlElement("album-artist")]
        public string AlbumArtist
        {
            get;
            set;
        }

        /// <summary>
        /// Full path to picture file stored on local disk
        /// </summary>
        [XmlElement("picture")]
        public string PictureFile
        {
            get;
            set;
        }

        /// <summary>
        /// Release year (four digits only or 0)
        /// </summary>
        [XmlElement("release-year")]
        public int ReleaseYear
        {
            get;
            set;
        }

        /// <summary>
        /// Full release date, if known, and different from just the Release Year
        /// MM/dd/yyyy format
        /// </summary>
        [XmlElement("release-date")]
        public string ReleaseDate
        {
            get;
            set;
        }

        /// <summary>
        /// Album publisher
        /// </summary>
        [XmlElement("publisher")]
        public string Publisher
        {
            get;
            set;
        }

        /// <summary>
        /// Album catalog number
        /// </summary>
        [XmlElement("catalog-number")]
        public string CatalogNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Album composer
        /// </summary>
        [XmlElement("composer")]
        public string Composer
        {
            get;
            set;
        }

        /// <summary>
        /// Backing field for AlbumReview. The constructor fills it, but the setter can put null
        /// back.
        /// </summary>
        private CDATA albumReview;

        /// <summary>
        /// Album review text.
        /// Use CDATA sections to prevent complex strings to break XML format.
        /// </summary>
        [XmlElement("album-review", typeof(CDATA))]
        public CDATA AlbumReview
        {
            get { return albumReview; }
            set { albumReview = value; }
        }

        /// <summary>
        /// The setter can replace the list with null. Both CalcTotalCDs and serialization then
        /// fail.
        /// </summary>
        private List<TrackResult> trackList;

        /// <summary>
        /// List of tracks
        /// </summary>
        [XmlArray("tracks")]
        [XmlArrayItem("track", typeof(TrackResult))]
        public List<TrackResult> TrackList
        {
            get { return trackList; }
            set { trackList = value; }
        }

        private List<InvolvedPersonItem> iplList;

        /// <summary>
        /// List of involved persons (performers, engineers, etc)
        /// </summary>
        [XmlArray("involvedpersons")]
        [XmlArrayItem("involvedperson", typeof(InvolvedPersonItem))]        
        public List<InvolvedPersonItem> InvolvedPersons
        {
            get { return iplList; }
            set { iplList = value; }
        }

        /// <summary>
        /// CD drive letter belongs to
        /// </summary>
        [XmlElement("cd-drive")]
        public string CDDrive
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Serialized as the "artist" root element. It is written only when IsEmpty is false.
    /// </summary>
    [XmlRoot("artist")]
    public class ArtistResult
    {
        /// <summary>
        /// Allocate memory for internal data members
        /// </summary>
        public ArtistResult()
        {
            // The biography, URL list and relation list start non-null so plugins can fill them
            // directly.
            biography = new CDATA();
            urlList = new List<string>();
            relationList = new List<RelationItem>();
        }

        /// <summary>
        /// Starts true, so toXML skips the artist until a plugin marks it as found.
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

        /// <summary>
        /// Artist name
        /// </summary>
        [XmlElement("name")]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Sorted name (Last name, First name)
        /// Should be blank for groups
        /// </summary>
        [XmlElement("sort-name")]
        public string SortName
        {
            get;
            set;
        }

        /// <summary>
        /// Name artist was born with before changing to stage name
        /// </summary>
        [XmlElement("born-name")]
        public string BornName
        {
            get;
            set;
        }

        /// <summary>
        /// Picture file
        /// </summary>
        [XmlElement("picture")]
        public string PictureFile
        {
            get;
            set;
        }

        /// <summary>
        /// Year a group was formed
        /// </summary>
        [XmlElement("formed-year")]
        public int FormedYear
        {
            get;
            set;
        }

        /// <summary>
        /// Full formed date 
        /// dd/MM/yyyy or MM/dd/yyyy
        /// </summary>
        [XmlElement("formed-date")]
        public string FormedDate
        {
            get;
            set;
        }

        /// <summary>
        /// Year a group disbanded
        /// </summary>
        [XmlElement("disbanded-year")]
        public int DisbandedYear
        {
            get;
            set;
        }

        /// <summary>
        /// Full disbanded date
        /// dd/MM/yyyy or MM/dd/yyyy
        /// </summary>
        [XmlElement("disbanded-date")]
        public string DisbandedDate
        {
            get;
            set;
        }

        /// <summary>
        /// Country the artist is from
        /// </summary>
        [XmlElement("country")]
        public string Country
        {
            get;
            set;
        }

        /// <summary>
        /// True if artist is a group, false otherwise (solo artist)
        /// </summary>
        [XmlElement("is-group")]
        public string IsGroup
        {
            get;
            set;
        }

        private CDATA biography;

        /// <summary>
        /// Biography
        /// Use CDATA sections to prevent complex strings to break XML format.
        /// </summary>
        [XmlElement("biography", typeof(CDATA))]
        public CDATA Biography
        {
            get { return biography; }
            set { biography = value; }
        }

        private List<string> urlList;

        /// <summary>
        /// List of URLs associated with the artist
        /// </summary>
        [XmlArray("urls")]
        [XmlArrayItem("url", typeof(string))]
        public List<string> URLList
        {
            get { return urlList; }
            set { urlList = value; }
        }

        private List<RelationItem> relationList;

        /// <summary>
        /// List of artist relations
        /// </summary>
        [XmlArray("relations")]
        [XmlArrayItem("relation", typeof(RelationItem))]
        public List<RelationItem> RelationList
        {
            get { return relationList; }
            set { relationList = value; }
        }
    }
    
    /// <summary>
    /// One track's data as read by ExtraInfo.ParseExtraInfo. These are public fields, not
    /// properties.
    /// </summary>
    public class ExtraTrackInfoItem
    {
        public string filename;
        public int duration;
        public string PUID;
    }
    
    public static class ExtraInfo
    {
        /// <summary>
        /// Expects a document whose second top-level node holds the track elements. Each track
        /// needs "length" and "puid" attributes and a first child with text. If any part is
        /// missing, a NullReferenceException is thrown. A non-numeric length makes int.Parse throw.
        /// </summary>
        public static void ParseExtraInfo(string xmlExtraInfo,out List<ExtraTrackInfoItem> resultList)
        {
            resultList = new List<ExtraTrackInfoItem>();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlExtraInfo);

            // The first node is skipped, which is usually the XML declaration. Without one, the
            // root is skipped and NextSibling may be null.
            XmlNode node = doc.FirstChild;

            node = node.NextSibling;
            node = node.FirstChild;

            // each 'track'
            while (node != null)
            {
                ExtraTrackInfoItem item = new ExtraTrackInfoItem();
                // "length" must be an integer string, for example "215".
                item.duration = int.Parse(node.Attributes.GetNamedItem("length").Value);
                item.PUID = node.Attributes.GetNamedItem("puid").Value;
                // This reads the Value of the first child, so the file name must be a text node
                // directly inside the track element.
                item.filename = node.FirstChild.Value;
                resultList.Add(item);
                node = node.NextSibling;
            }
        }
    }

    /// <summary>
    /// Defines an item for the list of involved persons of album
    /// </summary>
    public class InvolvedPersonItem
    {
        /// <summary>
        /// Allocates memory for internal data members
        /// </summary>
        public InvolvedPersonItem()
        {

        }

        /// <summary>
        /// Set role and name of involved person
        /// </summary>
        /// <param name="roleArg">Role of involved person</param>
        /// <param name="nameArg">Name of involved person</param>
        public InvolvedPersonItem(string roleArg, string nameArg)
        {
            // Both values are stored as given, and null is allowed.
            this.role = roleArg;
            this.name = nameArg;
        }

        private string role;

        /// <summary>
        /// Role of involved person
        /// </summary>
        public string Role
        {
            get { return role; }
            set { role = value; }
        }

        private string name;

        /// <summary>
        /// Name of involved person
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }

    /// <summary>
    /// Defines an item for the list of artist relations
    /// </summary>
    public class RelationItem
    {
        /// <summary>
        /// Allocates memory for internal data members
        /// </summary>
        public RelationItem()
        {

        }

        /// <summary>
        /// Set name and type of artist relation
        /// </summary>
        /// <param name="name">Name of related artist</param>
        /// <param name="type">Type of relation</param>
        public RelationItem(string name, int type)
        {
            // The type is meant to be one of the RelationTypes constants, but it is not checked.
            this.artistName = name;
            this.relationType = type;
        }

        private string artistName;

        /// <summary>
        /// Name of related artist
        /// </summary>
        public string ArtistName
        {
            get { return artistName; }
            set { artistName = value; }
        }

        private int relationType;

        /// <summary>
        /// Type of relation
        /// </summary>
        public int RelationType
        {
            get { return relationType; }
            set { relationType = value; }
        }

    }
    
    /// <summary>
    /// Implementation of the CDATA class as an IXmlSerializable Object
    /// Used because CDATA can contain characters that may break XML parsing
    /// </summary>
    public class CDATA : IXmlSerializable
    {
        public CDATA()
        {
        }
        
        /// <summary>
        /// Create a new instance with given text.
        /// Text may be encapsulated in CDATA section so there will be no restrictions.
        /// </summary>
        /// <param name="text"></param>
        public CDATA(string text)
        {
            this.text = text;
        }

        private string text;
        
        /// <summary>
        /// Text value.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            // Returns null as IXmlSerializable expects. No schema is provided.
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // The element's text content, CDATA included; the reader moves past its end tag.
            this.text = reader.ReadElementString();
        }

        public void WriteXml(XmlWriter writer)
        {
            // WriteCData throws if the text contains "]]>", since that ends a CDATA section.
            writer.WriteCData(this.text);
        }

        #endregion
    }
}
