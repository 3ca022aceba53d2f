/*
 * Wraps an HMMDatabaseRoot, renders it as a <database-root> XML document, and defines four code
 * constants, 990 to 993. The constructor starts with an empty track list, so toXML on a fresh
 * model yields a root holding an empty <tracks> element.
 */
using System.Xml.Serialization;
using System.IO;

namespace RenbeZo.Helium.DB.Import
{
    public class HMMImportModel
    {
        public const int HMMIMPORT_STATUSUPDATE = 990;
        public const int HMMIMPORT_SETCURRENT = 991;
        public const int HMMIMPORT_SETTOTAL = 992;
        public const int HMMIMPORT_POSTRECORD = 993;
       
        private HMMDatabaseRoot _dbTracks; 

        public HMMImportModel()
        {
            _dbTracks = new HMMDatabaseRoot();
        }

        public HMMDatabaseRoot Tracks
        {
            get { return _dbTracks; }
            set { _dbTracks = value; }
        }

        public string toXML()
        {
	        // serialize object to inner xml string
	        StringWriter stringWriter = new StringWriter();
	        XmlSerializer serializer = new XmlSerializer(typeof(HMMDatabaseRoot));
	        serializer.Serialize(stringWriter, _dbTracks);
            return stringWriter.ToString();
        }
    }
}
