using System;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace RenbeZo
{
	/// <summary>
	/// Struct to be used by plugins that perform secondary/alternative
	/// picture search (can return multiple file results)
	/// </summary>
	public struct BradevexImageMatchInfo
	{
		public string ThumbnailFile { get; set; }

		public string FullSizeURL { get; set; }

		public string SourceURL { get; set; }

		public string Description { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }

		/// <summary>
		/// Stored as a byte. It presumably holds a BradevexPictureType value, but that is not
		/// enforced.
		/// </summary>
		public byte ImageType { get; set; }

		public string Source { get; set; }

	}


	/// <summary>
	/// Interface that should be used by clients. Callback method to be called
	/// when there is a new result as part of the the multi-download feature
	/// </summary>
	public interface IBradevexPluginCallback
	{
		/// <summary>
		/// Called once for each image found. The bool it returns is the client's reply to the
		/// plugin.
		/// </summary>
		bool NotifyClient(BradevexImageMatchInfo imageMatch);
	};


	public interface IBradevexPluginInterface
	{
        /// <summary>
        /// Method to get the plugin name
        /// </summary>
        /// <returns></returns>
		string PluginName();

        /// <summary>
        /// Method to get the plugin version
        /// </summary>
        /// <returns></returns>
		string PluginVersion();

        /// <summary>
        /// Method to get/set the type of plugin
        /// </summary>
        /// <returns></returns>
		BradevexPluginType InternalPluginType();
	}

    /// <summary>
    /// Type of the plugin
	/// </summary>
	public enum BradevexPluginType
	{
		ExternalPlugin,
		InternalPlugin,
		AlbumTag,
		DownloaderMulti,
		TrackInformation,
		MultiDownloader,
		NONE
	};    

	/// <summary>
	/// Type of a picture
	/// </summary>
	public enum BradevexPictureType
	{
		/// <summary>
		/// The explicit values fix the numbers used when the type is stored as a byte, as in
		/// ImageType.
		/// </summary>
		Unknown = 0,
		Front = 1,
		Back = 2,
		Inlay = 3,
		CD = 4
	};

    /// <summary>
    /// Defines the types of relations the plugin understands
    /// Relation types are used to group a list of related artists
    /// </summary>
    public static class RelationTypes
    {
        public const int relationTypeUndefined = 0;
        public const int relationTypeSimilarArtists = 1;
        public const int relationTypeInfluencedBy = 2;
        public const int relationTypeFollowers = 3;
        public const int relationTypeSeeAlso = 4;
        public const int relationTypePerformedSongsBy = 5;        
        public const int relationTypeGroupMembers = 6;
        public const int relationTypeMemberOf = 7;
        /// <summary>
        /// 99 is kept apart from the sequential values 0 to 7.
        /// </summary>
        public const int relationTypeAka = 99;
    }
    
}
