/*
 * Exposes a plugin manager to COM clients. A client creates the manager, calls Initialize with a
 * plugin folder, then reads each plugin's name, version and capability flags through PluginCount
 * and GetPlugin before calling feature methods by plugin index. Every feature method forwards to
 * the RENROTROPluginFrameWork the manager owns, and that framework does the loading and calls the
 * plugin. Cached plugin records are copied into new COM objects before they cross to the client.
 * Image matches that a plugin reports during a multi-download are copied the same way and handed
 * to the client's callback, while all other results come back as strings.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace RenbeZo
{
    /// <summary>
    /// There is no InterfaceType attribute here, so the interface is exposed as dual, and clients
    /// may bind early through the vtable or late through the DispIds. Clients built against the
    /// current Guid and DispId values depend on them staying the same.
    /// </summary>
    [Guid("80420E0A-A237-4294-A601-A73334D60F52")]
    [ComVisible(true)]
    public interface IBradevexImageMatchInfoCOM
    {
        [DispId(1)]
        string ThumbnailFile { get; set;}
        [DispId(2)]
        string FullSizeURL { get; set; }
        [DispId(3)]
        string SourceURL { get; set;}
        [DispId(4)]
        string Description { get; set; }
        [DispId(5)]
        int Width { get; set; }
        [DispId(6)]
        int Height { get; set; }
        [DispId(7)]
        byte ImageType { get; set; }
        [DispId(8)]
        string Source { get; set; }
    
    }

    /// <summary>
    /// This is the COM-creatable object that carries one image match to the client.
    /// ClassInterfaceType.None exposes only IBradevexImageMatchInfoCOM, so the member order and
    /// DispIds come from the interface and not from this class.
    /// </summary>
    [ProgId("Bradevex.ImageMatch"), Guid("A4E142B1-AC77-4e2f-B3A9-F9FDDBB80725"), ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class BradevexImageMatchInfoCOM: IBradevexImageMatchInfoCOM
    {
        /// <summary>
        /// These are plain auto-properties with no checks, so whatever NotifyClient copies in,
        /// nulls included, reaches the client unchanged.
        /// </summary>
        public string ThumbnailFile { get; set; }
        public string FullSizeURL { get; set; }
        public string SourceURL { get; set; }
        public string Description { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public byte ImageType { get; set; }
        public string Source { get; set; }
        
    }

    /// <summary>
    /// The client implements this interface and passes it to MultiDownloadArtist or
    /// MultiDownloadAlbum. While a callback is present, each match the plugin reports through the
    /// adapter below becomes one NotifyClient call here.
    /// </summary>
    [Guid("E71CAFEA-C541-4251-A4A5-8E2184516C59"), ComVisible(true)]
    public interface IBradevexPluginCOMCallback
    {
        [DispId(1)]
        bool NotifyClient(IBradevexImageMatchInfoCOM imageMatch);

    }


    /// <summary>
    /// This adapter lets a plugin, which only knows IBradevexPluginCallback, report into a COM
    /// callback. One adapter is created per multi-download call and wraps that call's client
    /// callback.
    /// </summary>
    internal class BradevexPluginCallback: IBradevexPluginCallback
    {

        /// <summary>
        /// This is the client callback for a single multi-download call. It may be null, and then
        /// every notification from the plugin is dropped.
        /// </summary>
        IBradevexPluginCOMCallback internalcomCallback = null;

        public BradevexPluginCallback(IBradevexPluginCOMCallback comCallback)
        {
            internalcomCallback = comCallback;
        }

        #region IBradevexPluginCallback Members

        /// <summary>
        /// A new COM match object is built for each notification, and all eight fields are copied
        /// across, so the client never holds the plugin's own BradevexImageMatchInfo. The client's
        /// bool answer goes back to the plugin unchanged. With no client callback the match is
        /// dropped and the plugin receives false.
        /// </summary>
        public bool NotifyClient(BradevexImageMatchInfo imageMatch)
        {
            if (internalcomCallback != null)
            {
                BradevexImageMatchInfoCOM newMatch = new BradevexImageMatchInfoCOM();
                newMatch.Description = imageMatch.Description;
                newMatch.FullSizeURL = imageMatch.FullSizeURL;
                newMatch.Height = imageMatch.Height;
                newMatch.ImageType = imageMatch.ImageType;
                newMatch.SourceURL = imageMatch.SourceURL;
                newMatch.ThumbnailFile = imageMatch.ThumbnailFile;
                newMatch.Width = imageMatch.Width;
                newMatch.Source = imageMatch.Source;

                return internalcomCallback.NotifyClient(newMatch);
            }
            return false;
        }

        #endregion
    }


    /// <summary>
    /// This interface is IDispatch-only, so clients reach these properties by DispId through late
    /// binding. The DispId numbers, not the order of declaration, are what clients depend on.
    /// </summary>
    [Guid("110A370F-AF30-4267-A093-503313E597A2"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IBradevexPlugin
    {
        [DispId(1)]
        string PluginName { get; set; }
        [DispId(2)]
        string PluginVersion { get; set; }
        [DispId(3)]
        bool SupportsConfig { get; set; }
        [DispId(4)]
        string Filename { get; set; }
        [DispId(5)]
        bool SupportsMultiDownloadArtist { get; set; }
        [DispId(6)]
        bool SupportsMultiDownloadAlbum { get; set; }
        [DispId(7)]
        bool SupportsTrackInfoEx { get; set; }
        [DispId(8)]
        bool SupportsLyricsEx { get; set; }
        [DispId(9)]
        bool SupportsArtistInfoEx { get; set; }
        [DispId(10)]
        bool SupportsAudioCDEx { get; set; }
        [DispId(11)]
        bool SupportsAlbumReview { get; set; }
        [DispId(12)]
        bool SupportsAudioCD { get; set; }
        /// <summary>
        /// Holds the plugin's InternalPluginType() result, cast to int when the plugin was scanned.
        /// </summary>
        [DispId(13)]
        int InternalPluginType { get; set; }
        [DispId(14)]
        bool SupportsArtistInfoByMBID { get; set; }
        [DispId(15)]
        bool SupportsAlbumInfoByMBID { get; set; }
    }

    /// <summary>
    /// This is the in-process cache record for one loaded plugin, kept out of COM. GetPlugin copies
    /// it into a BradevexPlugin before any client sees it. A flag added here needs a matching
    /// property there and a copy line in GetPlugin.
    /// </summary>
    [ComVisible(false)]
    public class HMMPlugin
    {
        public string PluginName;
        public string PluginVersion;
        public bool SupportsConfig;
        public bool SupportsAudioCD;
        public bool SupportsMultiDownloadArtist;
        public bool SupportsMultiDownloadAlbum;
        public string filename;
        public bool SupportsTrackInfoEx;
        public bool SupportsLyricsEx;
        public bool SupportsArtistInfoEx;
        public bool SupportsAudioCDEx;
        public bool SupportsAlbumReview;
        public int InternalPluginType;
        public bool SupportsArtistInfoByMBID;
        public bool SupportsAlbumInfoByMBID;
    }

    /// <summary>
    /// Holds a value snapshot returned by GetPlugin. Each GetPlugin call builds a new instance, so
    /// setting a property here changes only the client's copy and leaves both the cached record and
    /// the plugin untouched.
    /// </summary>
    [ProgId("Bradevex.Plugin")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E2AE97E2-2900-4ea6-BF29-D94C4930425C"), ComVisible(true)]
    public class BradevexPlugin: IBradevexPlugin
    {
        // Member Variables
        private string pluginName;
        private string pluginVersion;
        private bool supportsConfig;
        private string filename;
        private bool supportsMultiDownloadArtist;
        private bool supportsMultiDownloadAlbum;
        private bool supportsTrackInfoEx;
        private bool supportsLyricsEx;
        private bool supportsArtistInfoEx;
        private bool supportsAudioCDEx;
        private bool supportsAlbumReview;
        private bool supportsAudioCD;
        private int internalPluginType;
        private bool supportsArtistInfoByMBID;
        private bool supportsAlbumInfoByMBID;

        public string PluginName
        {
            get
            {
                return pluginName;
            }
            set
            {
                pluginName = value;
            }
        }

        public string PluginVersion
        {
            get
            {
                return pluginVersion;
            }
            set
            {
                pluginVersion = value;
            }
        }

        public bool SupportsConfig
        {
            get
            {
                return supportsConfig;
            }
            set
            {
                supportsConfig = value;
            }
        }

        public bool SupportsMultiDownloadArtist
        {
            get
            {
                return supportsMultiDownloadArtist;
            }
            set
            {
                supportsMultiDownloadArtist = value;
            }
        }

        public bool SupportsMultiDownloadAlbum
        {
            get
            {
                return supportsMultiDownloadAlbum;
            }
            set
            {
                supportsMultiDownloadAlbum = value;
            }
        }

        public string Filename
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
            }
        }

        public bool SupportsTrackInfoEx
        {
            get
            {
                return supportsTrackInfoEx;
            }
            set
            {
                supportsTrackInfoEx = value;
            }
        }

        public bool SupportsLyricsEx
        {
            get
            {
                return supportsLyricsEx;
            }
            set
            {
                supportsLyricsEx = value;
            }
        }

        public bool SupportsArtistInfoEx
        {
            get
            {
                return supportsArtistInfoEx;
            }
            set
            {
                supportsArtistInfoEx = value;
            }
        }

        public bool SupportsAudioCDEx
        {
            get
            {
                return supportsAudioCDEx;
            }
            set
            {
                supportsAudioCDEx = value;
            }
        }

        public bool SupportsAlbumReview
        {
            get
            {
                return supportsAlbumReview;
            }
            set
            {
                supportsAlbumReview = value;
            }
        }

        public bool SupportsAudioCD
        {
            get
            {
                return supportsAudioCD;
            }
            set
            {
                supportsAudioCD = value;
            }
        }


        public int InternalPluginType
        {
            get
            {
                return internalPluginType;
            }
            set
            {
                internalPluginType = value;
            }
        }


        public bool SupportsArtistInfoByMBID
        {
            get
            {
                return supportsArtistInfoByMBID;
            }
            set
            {
                supportsArtistInfoByMBID = value;
            }
        }


        public bool SupportsAlbumInfoByMBID
        {
            get
            {
                return supportsAlbumInfoByMBID;
            }
            set
            {
                supportsAlbumInfoByMBID = value;
            }
        }
        
    };

    /// <summary>
    /// Every method taking index expects a position from 0 to PluginCount() - 1. Such a position
    /// exists only after Initialize has filled the list.
    /// </summary>
    [Guid("87CC34E5-86FB-492d-B0DC-B3B06DA0B57E"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IBradevexPluginManager
    {
        [DispId(1)]
        int PluginCount();
        [DispId(2)]
        IBradevexPlugin GetPlugin(int index);
        [DispId(3)]
        void Initialize(string PluginPath);
        [DispId(4)]
        int ConfigurePlugin(int index);
        [DispId(5)]
        void MultiDownloadArtist(int index, int page, string artist, IBradevexPluginCOMCallback comCallback);
        [DispId(6)]
        void MultiDownloadAlbum(int index, int page, string artist, string album, IBradevexPluginCOMCallback comCallback);
        [DispId(7)]
        string DownloadPicture(string url);
        [DispId(8)]
        string GetTrackInformationSearch(int index, string title, string artist, string extraData, int page);
        [DispId(9)]
        string GetTrackInformationResult(int index, string itemID, string data);
        [DispId(10)]
        string GetLyricsSearch(int index, string title, string artist, int page);
        [DispId(11)]
        string GetLyricsResult(int index, string itemID, string data);
        [DispId(12)]
        string GetArtistSearch(int index, string artist, int page);
        [DispId(13)]
        string GetArtistResult(int index, string itemID, string data);
        [DispId(14)]
        string GetAudioCDSearch(int index, string cdDrive, int page);
        [DispId(15)]
        string GetAudioCDResult(int index, string itemID, string data);
        [DispId(16)]
        string GetAlbumReview(int index, string title, string artist);
        [DispId(17)]
        string GetAudioCDInformation(int index, string cdDrive);
        [DispId(18)]
        string GetArtistResultByMBID(int index, string MBID, bool isPUID);
        [DispId(19)]
        string GetAlbumResultByMBID(int index, string MBID, string albumName, bool isPUID, bool noDialogs);
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("7207EC30-BC8F-4cb9-933E-E5A27CDF2148"), ProgId("Bradevex.PluginManager")]
    public class BradevexPluginManager : IBradevexPluginManager
    {
        #region IBradevexPluginManager Members

        /// <summary>
        /// Created in the constructor and never replaced, so each manager owns its own list. A
        /// newly created manager reports zero plugins until Initialize runs.
        /// </summary>
        private RENROTROPluginFrameWork pluginList = null;

        public BradevexPluginManager()
        {
            pluginList = new RENROTROPluginFrameWork();
        }
         

        public int PluginCount()
        {
            return pluginList.Count();
        }
       
        /// <summary>
        /// Reads the cached record at index and copies all fifteen values, filename included, into
        /// a new BradevexPlugin. An index outside 0..PluginCount()-1 makes the list indexer throw
        /// ArgumentOutOfRangeException, which COM interop turns into an error result for the
        /// client.
        /// </summary>
        public IBradevexPlugin GetPlugin(int index)
        {
            HMMPlugin pluginTemp = pluginList.getPlugin(index);
            BradevexPlugin newPlugin = new BradevexPlugin();
            newPlugin.Filename = pluginTemp.filename;
            newPlugin.PluginName = pluginTemp.PluginName;
            newPlugin.PluginVersion = pluginTemp.PluginVersion;
            newPlugin.SupportsConfig = pluginTemp.SupportsConfig;
            newPlugin.SupportsMultiDownloadArtist = pluginTemp.SupportsMultiDownloadArtist;
            newPlugin.SupportsMultiDownloadAlbum = pluginTemp.SupportsMultiDownloadAlbum;
            newPlugin.SupportsTrackInfoEx = pluginTemp.SupportsTrackInfoEx;
            newPlugin.SupportsLyricsEx = pluginTemp.SupportsLyricsEx;
            newPlugin.SupportsArtistInfoEx = pluginTemp.SupportsArtistInfoEx;
            newPlugin.SupportsAudioCDEx = pluginTemp.SupportsAudioCDEx;
            newPlugin.SupportsAlbumReview = pluginTemp.SupportsAlbumReview;
            newPlugin.SupportsAudioCD = pluginTemp.SupportsAudioCD;
            newPlugin.InternalPluginType = pluginTemp.InternalPluginType;
            newPlugin.SupportsArtistInfoByMBID = pluginTemp.SupportsArtistInfoByMBID;
            newPlugin.SupportsAlbumInfoByMBID = pluginTemp.SupportsAlbumInfoByMBID;
            return newPlugin;
        }

      
        /// <summary>
        /// Scans the folder and appends each plugin it accepts. The list is not cleared first, so
        /// calling Initialize twice with the same folder lists each plugin twice, and existing
        /// indexes stay where they were. Errors from reading the folder, such as a missing
        /// directory, propagate to the caller.
        /// </summary>
        public void Initialize(string PluginPath)
        {
            pluginList.loadAvailablePlugins(PluginPath);
        }

        /// <summary>
        /// Returns whatever the plugin's ConfigurePlugin returns, or 1 when the plugin type cannot
        /// be created.
        /// </summary>
        public int ConfigurePlugin(int index)
        {
            return pluginList.ConfigurePlugin(index);
        }

        /// <summary>
        /// Nothing is returned. Matches reach the client only through comCallback, which the
        /// framework wraps in a BradevexPluginCallback before handing it to the plugin.
        /// </summary>
        public void MultiDownloadArtist(int index, int page, string artist, IBradevexPluginCOMCallback comCallback)
        {
            pluginList.multiDownloadArtist(index, page, artist, comCallback);

        }

        public void MultiDownloadAlbum(int index, int page, string artist, string album, IBradevexPluginCOMCallback comCallback)
        {
            pluginList.multiDownloadAlbum(index, page, artist, album, comCallback);

        }

        public string DownloadPicture(string url)
        {
            string fileName = System.IO.Path.GetFileName(url);
            if (fileName == String.Empty) //Maybe a URL that goes directly into a picture file
                fileName = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(url);
            string filePath = System.IO.Path.GetTempPath() + fileName;

            // filePath is passed by ref, so the returned path is whatever GetImageFromURL leaves
            // in it, not necessarily the one built above. A false result returns an empty string
            // instead.
            if (WebUtils.GetImageFromURL(url, ref filePath))
                return filePath;
            else
                return String.Empty;
        }


        /// <summary>
        /// For each Search and Result pair, the plugin produces the search string, and the itemID
        /// and data that a client later passes to the matching Result call are forwarded untouched.
        /// The two calls do not share a plugin instance.
        /// </summary>
        public string GetTrackInformationSearch(int index, string title, string artist, string extraData, int page)
        {
            return pluginList.getTrackInformationSearch(index, title, artist, extraData, page);
        }

        
        public string GetTrackInformationResult(int index, string itemID, string data)
        {
            return pluginList.getTrackInformationResult(index, itemID, data);
        }

    
        public string GetLyricsSearch(int index, string title, string artist, int page)
        {
            return pluginList.getLyricsSearch(index, title, artist, page);
        }

       
        public string GetLyricsResult(int index, string itemID, string data)
        {
            return pluginList.getLyricsResult(index, itemID, data);
        }

      
        public string GetArtistSearch(int index, string artist, int page)
        {
            return pluginList.getArtistSearch(index, artist, page);
        }

     
        public string GetArtistResult(int index, string itemID, string data)
        {
            return pluginList.getArtistResult(index, itemID, data); 
        }


     
        public string GetAudioCDSearch(int index, string cdDrive, int page)
        {
            return pluginList.getAudioCDSearch(index, cdDrive, page);
        }

     
        public string GetAudioCDResult(int index, string itemID, string data)
        {
           return pluginList.getAudioCDResult(index, itemID, data); 
        }

       
        /// <summary>
        /// An empty string means the plugin type could not be created. Otherwise the plugin's own
        /// string is returned as is.
        /// </summary>
        public string GetAlbumReview(int index, string title, string artist)
        {
            return pluginList.getAlbumReview(index, title, artist);
        }

      
        /// <summary>
        /// Goes through the plain audio CD interface, recorded as SupportsAudioCD. GetAudioCDSearch
        /// and GetAudioCDResult instead need the interface recorded as SupportsAudioCDEx.
        /// </summary>
        public string GetAudioCDInformation(int index, string cdDrive)
        {
            return pluginList.getAudioCDInfo(index, cdDrive);
        }

      
        /// <summary>
        /// isPUID is forwarded unchanged, and the plugin decides how MBID is read under it.
        /// </summary>
        public string GetArtistResultByMBID(int index, string MBID, bool isPUID)
        {
            return pluginList.getArtistResultByMBID(index, MBID, isPUID);
        }

 
        /// <summary>
        /// isPUID and noDialogs are both forwarded unchanged, and the manager itself shows nothing.
        /// </summary>
        public string GetAlbumResultByMBID(int index, string MBID, string albumName, bool isPUID, bool noDialogs)
        {
           return pluginList.getAlbumResultByMBID(index, MBID, albumName, isPUID, noDialogs);
        }

        #endregion
    }
}
