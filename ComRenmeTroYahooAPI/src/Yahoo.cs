/*
 * Builds image-search requests for a Yahoo web service and maps its XML replies onto objects. A
 * caller fills in a YahooImageRequest, whose ToString assembles the query URL. GetResponse fetches
 * that URL and deserializes the body into a YahooImageResponse holding YahooImage entries, each
 * with a YahooThumbnail. Full images and thumbnails are downloaded only when asked for and then
 * cached on the YahooImage. Numeric values from the XML are kept as strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.Web;
using System.IO;
using System.Net;
using System.Drawing;

namespace Com.RenmeTro.YahooAPI
{
	[Serializable]
	[XmlTypeAttribute("ThumbnailType", Namespace="urn:yahoo:srchmi")]
	public class YahooThumbnail {
		private string urlField = string.Empty;

		private string heightField = string.Empty;

		private string widthField = string.Empty;

		public string Url {
			get {
				return this.urlField;
			}
			set {
				this.urlField = value;
			}
		}

		public string Height {
			get {
				return this.heightField;
			}
			set {
				this.heightField = value;
			}
		}

		/// <summary>
		/// Written to and read from XML as integer text, but held as a string.
		/// </summary>
		[XmlElement(DataType="integer")]
		public string Width {
			get {
				return this.widthField;
			}
			set {
				this.widthField = value;
			}
		}
	}

	[Serializable]
	[XmlTypeAttribute("ResultType", Namespace="urn:yahoo:srchmi")]
	public class YahooImage {
		private string titleField = string.Empty;

		private string summaryField = string.Empty;

		private string urlField = string.Empty;

		private string clickUrlField = string.Empty;

		private string refererUrlField = string.Empty;

		private string fileSizeField = string.Empty;

		private string fileFormatField = string.Empty;

		private string heightField = string.Empty;

		private string widthField = string.Empty;

		private YahooThumbnail thumbnailField;

		private string publisherField = string.Empty;

		private string restrictionsField = string.Empty;

		private string copyrightField = string.Empty;

		/// <summary>
		/// Cached decoded images, null until first fetched; being private, XmlSerializer neither
		/// writes nor reads them.
		/// </summary>
		private Image thumbnail;
		
		private Image image;

		/// <summary>
		/// Downloads the URL into memory and decodes it as an image. An ArgumentException, such as
		/// Image.FromStream raises for bytes that are not an image, is rewrapped as a WebException
		/// naming the URL, so callers catch one exception type.
		/// </summary>
		private static Image GetImage( string url ) {
			try {
				WebRequest request = WebRequest.Create( url );
				// The image is read from a copy of the response, which stays open as long as the
				// image needs it.
				MemoryStream data = new MemoryStream();
				using( WebResponse response = request.GetResponse() )
					response.GetResponseStream().CopyTo( data );
				return Image.FromStream( data );
			}
			catch( WebException e ) {
				throw new WebException( string.Format( "Failed to download the image at '{0}'", url ), e );
			}
			catch(ArgumentException e) {
				throw new WebException( string.Format("Failed to retrieve the image at '{0}'", url), e );
			}
		}
		
		public string Title {
			get {
				return this.titleField;
			}
			set {
				this.titleField = value;
			}
		}

		public string Summary {
			get {
				return this.summaryField;
			}
			set {
				this.summaryField = value;
			}
		}

		public string Url {
			get {
				return this.urlField;
			}
			set {
				this.urlField = value;
			}
		}

		public string ClickUrl {
			get {
				return this.clickUrlField;
			}
			set {
				this.clickUrlField = value;
			}
		}

		public string RefererUrl {
			get {
				return this.refererUrlField;
			}
			set {
				this.refererUrlField = value;
			}
		}

		[XmlElement(DataType="integer")]
		public string FileSize {
			get {
				return this.fileSizeField;
			}
			set {
				this.fileSizeField = value;
			}
		}

		public string FileFormat {
			get {
				return this.fileFormatField;
			}
			set {
				this.fileFormatField = value;
			}
		}

		[XmlElement(DataType="integer")]
		public string Height {
			get {
				return this.heightField;
			}
			set {
				this.heightField = value;
			}
		}

		[XmlElement(DataType="integer")]
		public string Width {
			get {
				return this.widthField;
			}
			set {
				this.widthField = value;
			}
		}

		public YahooThumbnail Thumbnail {
			get {
				return this.thumbnailField;
			}
			set {
				this.thumbnailField = value;
			}
		}

		public string Publisher {
			get {
				return this.publisherField;
			}
			set {
				this.publisherField = value;
			}
		}

		public string Restrictions {
			get {
				return this.restrictionsField;
			}
			set {
				this.restrictionsField = value;
			}
		}

		public string Copyright {
			get {
				return this.copyrightField;
			}
			set {
				this.copyrightField = value;
			}
		}
		
		/// <summary>
		/// Needs Thumbnail to be set, since its Url is read directly. If the download throws,
		/// nothing is cached and the next call tries again.
		/// </summary>
		public Image GetThumbnailImage() {
			if( thumbnail == null )
				thumbnail = GetImage( thumbnailField.Url );
			
			return thumbnail;
		}
		
		/// <summary>
		/// Calls the static overload with the full-size Url and caches the result the same way as
		/// the thumbnail.
		/// </summary>
		public Image GetImage() {
			if( image == null )
				image = GetImage( Url );
			
			return image;
		}
	}

	[Serializable]
	[XmlRootAttribute("ResultSet", Namespace="urn:yahoo:srchmi", IsNullable=false)]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="urn:yahoo:srchmi")]
	public class YahooImageResponse {
		private YahooImage[] resultField;

		private string totalResultsAvailableField = string.Empty;

		private string totalResultsReturnedField = string.Empty;

		private string firstResultPositionField = string.Empty;

		[XmlElement("Result")]
		public YahooImage[] Images {
			get {
				// Never returns null: when the reply had no Result elements, a fresh empty array
				// is returned, though the setter may still store null.
				return this.resultField ?? new YahooImage[] {};
			}
			set {
				this.resultField = value;
			}
		}

		[XmlAttribute("totalResultsAvailable", DataType="integer")]
		public string TotalResultsAvailable {
			get {
				return this.totalResultsAvailableField;
			}
			set {
				this.totalResultsAvailableField = value;
			}
		}

		[XmlAttribute("totalResultsReturned", DataType="integer")]
		public string TotalResultsReturned {
			get {
				return this.totalResultsReturnedField;
			}
			set {
				this.totalResultsReturnedField = value;
			}
		}

		[XmlAttribute("firstResultPosition", DataType="integer")]
		public string FirstResultPosition {
			get {
				return this.firstResultPositionField;
			}
			set {
				this.firstResultPositionField = value;
			}
		}

		/// <summary>
		/// One serializer shared by all instances, so its costly construction happens once per
		/// type.
		/// </summary>
		private static readonly XmlSerializer serializer = new XmlSerializer( typeof( YahooImageResponse ) );
		
		/// <summary>
		/// Returns the response re-serialized as XML text.
		/// </summary>
		public override string ToString() {
			using( MemoryStream stream = new MemoryStream() ) {
				serializer.Serialize( stream, this );
				return Encoding.UTF8.GetString( stream.ToArray() );
			}
		}
	}

	/// <summary>
	/// The lowercased name becomes the type parameter, e.g. Phrase gives "type=phrase".
	/// </summary>
	public enum YahooSearchType {
		All,
		Any,
		Phrase
	}
	
	/// <summary>
	/// Any adds no coloration parameter, leaving the service default.
	/// </summary>
	public enum Coloration {
		Any,
		Color,
		BlackAndWhite
	}
	
	public class YahooImageRequest {
		/// <summary>
		/// Caps applied to requests: at most 50 results per call, no result past position 1000, and
		/// at most 30 site filters sent.
		/// </summary>
		private const int MAX_RESULTS = 50;
		private const int MAX_POSITION = 1000;
		private const int MAX_SITES = 30;
		/// <summary>
		/// The first five parameters are always sent; optional ones are appended in ToString.
		/// </summary>
		private const string URI_FORMAT = "http://search.yahooapis.com/ImageSearchService/V1/imageSearch?appid={0}&query={1}&type={2}&results={3}&start={4}";
		
		private static readonly XmlSerializer serializer = new XmlSerializer( typeof( YahooImageResponse ) );
		
		private string applicationId = string.Empty;
		private int resultCount = 10;
		private int start = 1;
		private string query = string.Empty;
		private YahooSearchType searchType;
		private bool isAdultOk;
		private Coloration colors;
		private readonly List<Uri> sites = new List<Uri>();
		
		public string ApplicationId {
			get {
				return applicationId;
			}
			set {
				applicationId = value;
			}
		}
		
		public Coloration Coloration {
			get {
				return colors;
			}
			set {
				colors = value;
			}
		}
		
		/// <summary>
		/// Only an upper bound is enforced: 80 becomes 50, while zero or negative values are kept
		/// as given.
		/// </summary>
		public int ResultCount {
			get {
				return resultCount;
			}
			set {
				resultCount = value;
				
				if( resultCount > MAX_RESULTS )
					resultCount = MAX_RESULTS;
			}
		}
		
		/// <summary>
		/// Clamps so the last requested position stays within 1000, using the current ResultCount.
		/// E.g. count 50, start 980: 980+49=1029 &gt; 1000, so start becomes 951. Set ResultCount
		/// first; raising it later does not re-clamp Start.
		/// </summary>
		public int Start {
			get {
				return start;
			}
			set {
				start = value;
				
				if( start + resultCount - 1 > MAX_POSITION )
					start = MAX_POSITION - resultCount + 1;
			}
		}
		
		public YahooSearchType SearchType {
			get {
				return searchType;
			}
			set {
				searchType = value;
			}
		}
		
		public string Query {
			get {
				return query;
			}
			set {
				query = value;
			}
		}
		
		public bool IsAdultOk {
			get {
				return isAdultOk;
			}
			set {
				isAdultOk = value;
			}
		}
		
		/// <summary>
		/// The live list, with no setter; callers add entries directly, and only the first 30 reach
		/// the URL.
		/// </summary>
		public List<Uri> Sites {
			get {
				return sites;
			}
		}
		
		/// <summary>
		/// Checks both required values, then requests the URL from ToString and deserializes the
		/// reply body. The response is disposed once deserialization finishes.
		/// </summary>
		public YahooImageResponse GetResponse() {
			if( applicationId.Length == 0 )
				throw new ArgumentException( "The request must have a valid ApplicationId specified." );
			
			if( query.Length == 0 )
				throw new ArgumentException( "The query must be specified." );
			
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create( this.ToString() );
			using( HttpWebResponse response = (HttpWebResponse)request.GetResponse() )
				return (YahooImageResponse)serializer.Deserialize( response.GetResponseStream() );
		}
		
		public override string ToString() {
			StringBuilder builder = new StringBuilder();
			// Only the query is URL-encoded; the application id is inserted as given.
			builder.AppendFormat(URI_FORMAT, applicationId, HttpUtility.UrlEncode(query), searchType.ToString().ToLower(), resultCount, start);
			
			// Adult content is requested only when enabled; otherwise the parameter is omitted.
			if( isAdultOk )
				builder.Append( "&adult_ok=1" );
			
			switch( colors ) {
				case Coloration.Color:
					builder.Append( "&coloration=color" );
					break;
				case Coloration.BlackAndWhite:
					builder.Append( "&coloration=bw" );
					break;
			}
			
			// Stops at MAX_SITES even when more sites were added; each Uri is written through its
			// ToString.
			for( int i = 0; i < sites.Count && i < MAX_SITES; i++ )
				builder.AppendFormat( "&site={0}", sites[i] );
			
			return builder.ToString();
		}
	}
}
