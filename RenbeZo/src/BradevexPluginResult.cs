using System;
using System.Xml.Serialization;
using System.IO;

namespace RenbeZo
{
    /// <summary>
    /// Contains plugin result
    /// </summary>
    public class BradevexPluginResult
    {
        /// <summary>
        /// Framework version code
        /// </summary>
        private const int FRAMEWORK_VERSION = 2;

        /// <summary>
        /// Allocates memory for internal data members
        /// </summary>
        public BradevexPluginResult()
        {
            // All parts start non-null and empty, so toXML can check them without null tests.
            this.artist = new ArtistResult();
            this.album = new AlbumResult();
            this.lyrics = new LyricsResult();
            this.searchResults = new SearchResult();
            this.albumReviewResult = new AlbumReviewResult();
        }

        /// <summary>
        /// Allocates memory for internal data members and
        /// set if plugin invoket by client has any results
        /// by using the passed arguments.
        /// </summary>
        /// <param name="emptyArtistResult">
        /// Boolean that can be true if invoked plugin is expect to contain results in Artist object
        /// </param>
        /// <param name="emptyAlbumResult">
        /// Boolean that can be true if invoked plugin is expect to contain results in Album object
        /// </param>
        public BradevexPluginResult(bool emptyArtistResult, bool emptyAlbumResult, bool emptyLyricsResult)
        {
            // The arguments set IsEmpty directly. Passing false means toXML will serialize that
            // part.
            this.artist = new ArtistResult();
            this.artist.IsEmpty = emptyArtistResult;
            this.album = new AlbumResult();
            this.album.IsEmpty = emptyAlbumResult;
            this.lyrics = new LyricsResult();
            this.lyrics.IsEmpty = emptyLyricsResult;
            this.searchResults = new SearchResult();
            // The search and review results are always created empty. The constructor has no flag
            // for them.
            this.albumReviewResult = new AlbumReviewResult();
        }

        /// <summary>
        /// Informs if an error occurred (timeout, etc)
        /// </summary>
        public bool ErrorFetchingResult
        {
            get;
            set;
        }

        private ArtistResult artist;

        /// <summary>
        /// Properties if an artist with given name was found
        /// </summary>
        public ArtistResult Artist
        {
            get { return this.artist; }
            set { this.artist = value; }
        }

        private AlbumResult album;

        /// <summary>
        /// Properties if an album with given name was found
        /// </summary>
        public AlbumResult Album
        {
            get { return this.album; }
            set { this.album = value; }
        }

        private LyricsResult lyrics;

        /// <summary>
        /// Properties if lyrics was found
        /// </summary>
        public LyricsResult Lyrics
        {
            get { return this.lyrics; }
            set { this.lyrics = value; }
        }

        private SearchResult searchResults;

        /// <summary>
        /// Property for results found by search (if any)
        /// </summary>
        public SearchResult SearchResults
        {
            get { return this.searchResults; }
            set { this.searchResults = value; }
        }

        private AlbumReviewResult albumReviewResult;

        /// <summary>
        /// Property for results when getting only an album review
        /// </summary>
        public AlbumReviewResult AlbumReviewResult
        {
            get { return this.albumReviewResult; }
            set { this.albumReviewResult = value; }
        }

        private const string ERROR_XML = "<error>error</error>";

        /// <summary>
        /// Returns the results as XML string
        /// </summary>
        /// <returns></returns>
        public string toXML()
        {
            // The writer is shared, so every non-empty part is appended into one string in a fixed
            // order: artist, album, lyrics, review, then search results.
            StringWriter retValue = new StringWriter();

            // An error overrides all other content, even parts that were filled in.
            if (this.ErrorFetchingResult)
                return ERROR_XML;

            if (!this.artist.IsEmpty)
            {
                // The version is stamped just before serializing, so any value a plugin set is
                // replaced.
                this.artist.PluginFrameworkVersion = FRAMEWORK_VERSION;
                // Each part is serialized with its own XML declaration. With several parts, the
                // string is several documents joined together, not one well-formed document.
                XmlSerializer serializer = new XmlSerializer(typeof(ArtistResult));
                serializer.Serialize(retValue, this.artist);
            }

            if (!this.album.IsEmpty)
            {
                this.album.PluginFrameworkVersion = FRAMEWORK_VERSION;
                XmlSerializer serializer = new XmlSerializer(typeof(AlbumResult));
                serializer.Serialize(retValue, this.album);
            }

            if (!this.lyrics.IsEmpty)
            {
                this.lyrics.PluginFrameworkVersion = FRAMEWORK_VERSION;
                XmlSerializer serializer = new XmlSerializer(typeof(LyricsResult));
                serializer.Serialize(retValue, this.lyrics);
            }

            if (!this.albumReviewResult.IsEmpty)
            {
                this.albumReviewResult.PluginFrameworkVersion = FRAMEWORK_VERSION;
                XmlSerializer serializer = new XmlSerializer(typeof(AlbumReviewResult));
                serializer.Serialize(retValue, this.albumReviewResult);
            }

            // Search results have no IsEmpty flag. They are written only when the list is
            // non-empty, and they carry no framework version.
            if (this.searchResults.ResultList.Count > 0)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SearchResult));
                serializer.Serialize(retValue, this.searchResults);
            }
            
            // Returns an empty string when every part is empty and no error was flagged.
            return retValue.ToString();
        }
    }
}
