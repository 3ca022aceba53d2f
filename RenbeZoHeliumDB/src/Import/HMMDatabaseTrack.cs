/*
 * Holds one track's tag and file metadata as public read/write properties, which XmlSerializer
 * maps onto child elements of <track> named exactly like the properties. toXML turns a single
 * track into a standalone XML document, while HMMDatabaseRoot writes lists of this same type under
 * <tracks>.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace RenbeZo.Helium.DB.Import
{
    //
    // The <track> element related classes
    //
    [XmlRoot("track")]
    public class HMMDatabaseTrack
    {

	    /// <summary>
	    /// Integer properties cannot be null, so an unset value is still written, as 0.
	    /// </summary>
	    public int Rating { get; set; }
        /// <summary>
        /// A string property left null is omitted from the XML, while an empty string produces an
        /// empty element.
        /// </summary>
        public String Path { get; set; }
        public String Filename { get; set; }
        public String Artist { get; set; }
        public String Title { get; set; }
        public String Subtitle { get; set; } 
        public String Album { get; set; }
        public String Remix { get; set; } 
        public int RecYear { get; set; }
        public int SongLength { get; set; }
        /// <summary>
        /// Holds at most 2,147,483,647, so a file size above about 2 GB does not fit.
        /// </summary>
        public int FileSize { get; set; }
        public int BPM { get; set; }
        public string Genre { get; set; }

        public int CurrentTrack { get; set; }
        public int TotalTracks { get; set; }
        public int CurrentCD { get; set; }
        public int TotalCDs { get; set; }
        public int IsVBR { get; set; }
        public int Bitrate { get; set; }
        public int Frequency { get; set; }
        public String Tempo { get; set; }
        public String Mood { get; set; }
        public String Preference { get; set; }
        public String Situation { get; set; }
        public String ArtistSO { get; set; }
        public String TitleSO { get; set; }
        public String AlbumSO { get; set; }
        public String Comment { get; set; }
        public String Composer { get; set; }
        public String Copyright { get; set; }
        public String EncodedBy { get; set; }
        public String Media { get; set; }
        public String Produced { get; set; }
        public String Publisher { get; set; }
        public int RelYear { get; set; }
        public String Encoder { get; set; }
        public String Lyricist { get; set; }
        public String AlbumSubtitle { get; set; }
        public String Language { get; set; }
        public String OriginalArtist { get; set; }
        public String OriginalTitle { get; set; } 
        public String OriginalLyricist { get; set; }
        public int OriginalYear { get; set; }
        public String Band { get; set; }
        public String Conductor { get; set; }
        public int ReleaseType { get; set; }
        public int Quality { get; set; }
        public String PartOfSeries { get; set; }
        public String AlbumArtist { get; set; }
        public String Grouping { get; set; }
        public String CatalogID { get; set; }
        public String ISRC { get; set; }
        public int PlayCounter { get; set; }
        public int LastPlayed { get; set; }
        public String FileOwner { get; set; }
        public int Popularity { get; set; } 
        public String AlbumArtistSortOrder { get; set; }
        public int TrackGain { get; set; } 
        public int AlbumGain { get; set; }
        public String Custom1 { get; set; }
        public String Custom2 { get; set; }
        public String Custom3 { get; set; }
        public String Custom4 { get; set; }
        public String Custom5 { get; set; }
        public String Lyrics { get; set; }
        public String PUID { get; set; }

        public string toXML()
        {
	        // serialize object to inner xml string
	        StringWriter stringWriter = new StringWriter();
	        // A new serializer is built on every call, and the StringWriter's UTF-16 encoding
	        // makes the XML declaration read utf-16 whatever encoding the string is later saved
	        // in.
	        XmlSerializer serializer = new XmlSerializer(typeof(HMMDatabaseTrack));
	        // This instance is written as the root, so the element name comes from the XmlRoot
	        // attribute, and the default xsi and xsd namespace declarations appear on <track>.
	        serializer.Serialize(stringWriter, this);
            return stringWriter.ToString();
        }

    }
}
