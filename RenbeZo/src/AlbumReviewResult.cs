using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace RenbeZo
{
    /// <summary>
    /// Defines album review result
    /// </summary>
    [XmlRoot("album-review")]
    public class AlbumReviewResult
    {
        /// <summary>
        /// Allocate memory for internal data members
        /// </summary>
        public AlbumReviewResult()
        {
            // Starts non-null so a plugin can set Review.Text directly.
            review = new CDATA();
        }

        /// <summary>
        /// Starts true. A plugin must set this to false for the review to be written.
        /// </summary>
        private bool isEmpty = true;

        /// <summary>
        /// Informs if a result existst 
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

        private CDATA review;

        /// <summary>
        /// Album review text.
        /// Use CDATA sections to prevent complex strings to break XML format.
        /// </summary>
        [XmlElement("data", typeof(CDATA))]
        public CDATA Review
        {
            get { return review; }
            set { review = value; }
        }
    }

}
