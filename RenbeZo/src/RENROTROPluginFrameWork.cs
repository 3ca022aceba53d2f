/*
 * Finds plugin DLLs in a folder, records what each one can do, and later runs a single feature of
 * a chosen plugin on request. loadAvailablePlugins creates the plugin type once to read its name,
 * version and type. It then creates it again for each feature interface to see which casts
 * succeed, and stores the findings as an HMMPlugin in pluginCache. Every later call looks up the
 * DLL path by index, creates a new instance through loadType, calls one method, disposes the
 * instance when it is IDisposable and returns the result. No plugin instance outlives a single
 * call, so pluginCache is the only state kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace RenbeZo
{
    /// <summary>
    /// Owns the plugin list that every method here shares. Positions in that list are the plugin
    /// indexes clients pass in.
    /// </summary>
    internal class RENROTROPluginFrameWork
    {

        /// <summary>
        /// Filled only by loadAvailablePlugins, which only ever adds, so an index stays valid once
        /// assigned. The order follows the order in which Directory.GetFiles returned the DLLs,
        /// with rejected files left out.
        /// </summary>
        private List<HMMPlugin> pluginCache = new List<HMMPlugin>();

        /// <summary>
        /// Loads the assembly at fileName and creates the first type whose simple Name equals
        /// typeToLoad, through its public parameterless constructor. The namespace is ignored, so a
        /// type named "HeliumMusicManagerPlugin" in any namespace matches. Every exception raised
        /// on the way is caught and yields null, and so does an assembly without the type. Examples
        /// are a file that is not a .NET assembly, a type that fails to load, and a constructor
        /// that throws. Callers cannot tell these cases apart.
        /// </summary>
        private static object loadType(string fileName, string typeToLoad)
        {
            object obj = null;

            try
            {
                Assembly assembly;
                //Load the dll.  Note that only the full path will work.
                assembly = Assembly.LoadFile(fileName);

                //Get the types that are defined in the assembly
                Type[] types = assembly.GetTypes();


                //Search through the available types until we find our type
                foreach (Type type in types)
                {
                    // The == comparison on strings is ordinal and case-sensitive, so
                    // "heliummusicmanagerplugin" would not match.
                    if (type.Name == typeToLoad)
                    {
                        //Instantiate our type.
                        obj = Activator.CreateInstance(type);
                        return obj;
                    }

                }
            }
            catch (Exception e)
            {
                obj = null;
            }

            //If we've made it this far, we're in trouble.  we'll return a null object
            return obj;
        }

        /// <summary>
        /// Only DLLs directly in pluginPath are checked, with no recursion. A DLL is listed only if
        /// the named type exists and can be cast to IBradevexPluginInterface. Any other DLL in the
        /// folder is skipped without error.
        /// </summary>
        public void loadAvailablePlugins(string pluginPath)
        {
            try
            {
                List<String> filesToTest = new List<String>();

                // A missing or unreadable folder throws here, before any record is added, and the
                // error leaves through the outer catch.
                string[] diskFiles = Directory.GetFiles(pluginPath, "*.dll");
                foreach (string aFile in diskFiles)
                {
                    filesToTest.Add(aFile);
                }
                bool pluginLoaded = false;
                foreach (String fileName in filesToTest)
                {
                    pluginLoaded = false;
                    IBradevexPluginInterface pluginInterface = null;
                    // A new record is made for each file. It is added to pluginCache only after
                    // every probe below has run, so a file that fails the first cast leaves
                    // nothing behind.
                    HMMPlugin newPlugin = new HMMPlugin();
                    try
                    {
                        // If the created object does not implement IBradevexPluginInterface, the
                        // cast throws InvalidCastException. The empty catch swallows it,
                        // pluginInterface stays null and this file is passed over.
                        pluginInterface = (IBradevexPluginInterface)loadType(fileName, "HeliumMusicManagerPlugin");
                    }
                    catch (Exception e)
                    {
                    }

                    if (pluginInterface != null)
                    {
                        pluginLoaded = true;
                        // Name, version and type are read from this first instance, which is then
                        // disposed. An exception from these three calls is not handled by any
                        // inner catch, so it reaches the outer handler.
                        newPlugin.PluginName = pluginInterface.PluginName();
                        newPlugin.PluginVersion = pluginInterface.PluginVersion();
                        newPlugin.InternalPluginType = (int)pluginInterface.InternalPluginType();
                        newPlugin.filename = fileName;
                        if (pluginInterface is IDisposable)
                        {
                            ((IDisposable)pluginInterface).Dispose();
                        }
                        pluginInterface = null;
                    }
                    // Each probe below creates another instance and casts it to one feature
                    // interface. A successful cast sets the matching flag. A failed cast throws
                    // InvalidCastException, the catch sets the flag to false, and the next probe
                    // still runs. For example, a plugin implementing only
                    // IBradevexLyricsInformationEx2 ends with SupportsLyricsEx true and every
                    // other flag false. A null from loadType leaves the flag at its default of
                    // false.
                    if (pluginLoaded)
                    {
                        //Start looking at additional functionality!
                        try
                        {
                            // Including the first creation above, a file that passes every step
                            // has its type created up to twelve times: once for the name check and
                            // once for each of the eleven probes.
                            IBradevexConfigurePlugin pluginConfig = (IBradevexConfigurePlugin)loadType(fileName, "HeliumMusicManagerPlugin");
                            if (pluginConfig != null)
                            {
                                //We got a configurable plugin!
                                newPlugin.SupportsConfig = true;
                                if (pluginConfig is IDisposable)
                                {
                                    ((IDisposable)pluginConfig).Dispose();
                                }
                                pluginConfig = null;
                            }
                        }
                        catch (Exception e) { newPlugin.SupportsConfig = false; }

                        try
                        {
                            // SupportsAudioCD records the plain IBradevexAudioCDInformation, which
                            // getAudioCDInfo uses. The Ex interface is probed separately further
                            // down.
                            IBradevexAudioCDInformation audioPlugin = (IBradevexAudioCDInformation)loadType(fileName, "HeliumMusicManagerPlugin");
                            if (audioPlugin != null)
                            {
                                newPlugin.SupportsAudioCD = true;
                                if (audioPlugin is IDisposable)
                                {
                                    ((IDisposable)audioPlugin).Dispose();
                                }
                                audioPlugin = null;
                            }
                        }
                        catch (Exception e) { newPlugin.SupportsAudioCD = false; }
                       
                        try
                        {
                            // The two multi-download probes are independent, so a plugin may
                            // support the artist download, the album download, both or neither.
                            IBradevexMultiDownloadArtist mdArtistPlugin = (IBradevexMultiDownloadArtist)loadType(fileName, "HeliumMusicManagerPlugin");
                            if (mdArtistPlugin != null)
                            {
                                newPlugin.SupportsMultiDownloadArtist = true;
                                if (mdArtistPlugin is IDisposable)
                                {
                                    ((IDisposable)mdArtistPlugin).Dispose();
                                }
                                mdArtistPlugin = null;
                            }
                        }
                        catch (Exception e) { newPlugin.SupportsMultiDownloadArtist = false; }

                        try
                        {
                            IBradevexMultiDownloadAlbum mdAlbumPlugin = (IBradevexMultiDownloadAlbum)loadType(fileName, "HeliumMusicManagerPlugin");
                            if (mdAlbumPlugin != null)
                            {
                                newPlugin.SupportsMultiDownloadAlbum = true;
                                if (mdAlbumPlugin is IDisposable)
                                {
                                    ((IDisposable)mdAlbumPlugin).Dispose();
                                }
                                mdAlbumPlugin = null;
                            }
                        }
                        catch (Exception e) { newPlugin.SupportsMultiDownloadAlbum = false; }

                        try
                        {
                            IBradevexTrackInformationEx trackInfoExPlugin = (IBradevexTrackInformationEx)loadType(fileName, "HeliumMusicManagerPlugin");
                            if (trackInfoExPlugin != null)
                            {
                                newPlugin.SupportsTrackInfoEx = true;
                                if (trackInfoExPlugin is IDisposable)
                                {
                                    ((IDisposable)trackInfoExPlugin).Dispose();
                                }
                                trackInfoExPlugin = null;
                            }
                        }
                        catch (Exception e) { newPlugin.SupportsTrackInfoEx = false; }

                        try
                        {
                            // The lyrics flag comes from IBradevexLyricsInformationEx2, the same
                            // interface that getLyricsSearch and getLyricsResult cast to, so the
                            // flag predicts whether those casts succeed.
                            IBradevexLyricsInformationEx2 lyricsExPlugin = (IBradevexLyricsInformationEx2)loadType(fileName, "HeliumMusicManagerPlugin");
                            if (lyricsExPlugin != null)
                            {
                                newPlugin.SupportsLyricsEx = true;
                                if (lyricsExPlugin is IDisposable)
                                {
                                    ((IDisposable)lyricsExPlugin).Dispose();
                                }
                                lyricsExPlugin = null;
                            }
                        }
                        catch (Exception e) { newPlugin.SupportsLyricsEx = false; }

                        try
                        {
                            IBradevexArtistInformationEx artistInfoExPlugin = (IBradevexArtistInformationEx)loadType(fileName, "HeliumMusicManagerPlugin");
                            if (artistInfoExPlugin != null)
                            {
                                newPlugin.SupportsArtistInfoEx = true;
                                if (artistInfoExPlugin is IDisposable)
                                {
                                    ((IDisposable)artistInfoExPlugin).Dispose();
                                }
                                artistInfoExPlugin = null;
                            }
                        }
                        catch (Exception e) { newPlugin.SupportsArtistInfoEx = false; }

                        try
                        {
                            // These two MBID probes set the flags that GetPlugin exposes as
                            // SupportsAlbumInfoByMBID and SupportsArtistInfoByMBID. A plugin may
                            // have either one without the other.
                            IBradevexAlbumInformationByMBID albumInformationByMBIDPlugin = (IBradevexAlbumInformationByMBID)loadType(fileName, "HeliumMusicManagerPlugin");
                            if (albumInformationByMBIDPlugin != null)
                            {
                                newPlugin.SupportsAlbumInfoByMBID = true;
                                if (albumInformationByMBIDPlugin is IDisposable)
                                {
                                    ((IDisposable)albumInformationByMBIDPlugin).Dispose();
                                }
                                albumInformationByMBIDPlugin = null;
                            }
                        }
                        catch (Exception e) { newPlugin.SupportsAlbumInfoByMBID = false; }

                        try
                        {
                            IBradevexArtistInformationByMBID artistInformationByMBIDPlugin = (IBradevexArtistInformationByMBID)loadType(fileName, "HeliumMusicManagerPlugin");
                            if (artistInformationByMBIDPlugin != null)
                            {
                                newPlugin.SupportsArtistInfoByMBID = true;
                                if (artistInformationByMBIDPlugin is IDisposable)
                                {
                                    ((IDisposable)artistInformationByMBIDPlugin).Dispose();
                                }
                                artistInformationByMBIDPlugin = null;
                            }
                        }
                        catch (Exception e) { newPlugin.SupportsArtistInfoByMBID = false; }

                        try
                        {
                            IBradevexAudioCDInformationEx audioCDInfoExPlugin = (IBradevexAudioCDInformationEx)loadType(fileName, "HeliumMusicManagerPlugin");
                            if (audioCDInfoExPlugin != null)
                            {
                                newPlugin.SupportsAudioCDEx = true;
                                if (audioCDInfoExPlugin is IDisposable)
                                {
                                    ((IDisposable)audioCDInfoExPlugin).Dispose();
                                }
                                audioCDInfoExPlugin = null;
                            }
                        }
                        catch (Exception e) { newPlugin.SupportsAudioCDEx = false; }
                        try
                        {
                            // The album review flag predicts whether getAlbumReview can cast to
                            // IBradevexAlbumReview.
                            IBradevexAlbumReview albumReviewPlugin = (IBradevexAlbumReview)loadType(fileName, "HeliumMusicManagerPlugin");
                            if (albumReviewPlugin != null)
                            {
                                newPlugin.SupportsAlbumReview = true;
                                if (albumReviewPlugin is IDisposable)
                                {
                                    ((IDisposable)albumReviewPlugin).Dispose();
                                }
                                albumReviewPlugin = null;
                            }
 
                        }
                        catch (Exception e) { newPlugin.SupportsAlbumReview = false; }
                        // Reached for every file that passed the first cast, whatever the probe
                        // results were.
                        pluginCache.Add(newPlugin);

                    }


                }
            }
            catch (Exception err)
            {
                // Rethrows to the caller, which stops the scan of the remaining files. Records
                // already added during this call stay in pluginCache.
                throw err;
            }



        }


        /// <summary>
        /// Counts every plugin accepted by all loadAvailablePlugins calls so far, duplicates
        /// included.
        /// </summary>
        public int Count()
        {
            return pluginCache.Count;
        }

        /// <summary>
        /// Returns the cached record itself, not a copy. The manager copies it before a client sees
        /// it. An out-of-range index throws ArgumentOutOfRangeException.
        /// </summary>
        public HMMPlugin getPlugin(int pluginIndex)
        {
            return pluginCache[pluginIndex];
        }

        /// <summary>
        /// Searches linearly with an ordinal, case-sensitive comparison and returns the first
        /// matching index. With duplicate names the earliest loaded plugin wins, and -1 means no
        /// name matched.
        /// </summary>
        public int getPluginIndexByName(string name)
        {
            //Search for our plugin in the cache
            for (int i = 0; i < pluginCache.Count; i++)
            {
                if (pluginCache[i].PluginName == name)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Creates a new instance from the cached file path and returns its ConfigurePlugin result.
        /// If the object does not implement IBradevexConfigurePlugin, the cast throws
        /// InvalidCastException to the caller, and SupportsConfig tells in advance whether it will
        /// succeed. Only a null from loadType produces the default of 1.
        /// </summary>
        public int ConfigurePlugin(int pluginIndex)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexConfigurePlugin configTest = (IBradevexConfigurePlugin)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (configTest != null)
            {
                //Now do our actual querying
                int returnValue = configTest.ConfigurePlugin();
                if (configTest is IDisposable)
                {
                    ((IDisposable)configTest).Dispose();
                }
                configTest = null;
                return returnValue;
            }
            else
                return 1; //Did not load, return default
        }

        /// <summary>
        /// The plugin receives a BradevexPluginCallback wrapping comCallback and reports matches
        /// through it. The instance is disposed once MultiDownloadArtist returns. When the type
        /// cannot be created, the method returns without calling the plugin, and the client
        /// callback is never called.
        /// </summary>
        public void multiDownloadArtist(int pluginIndex, int page, string artist, IBradevexPluginCOMCallback comCallback)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexMultiDownloadArtist mdArtistPlugin = (IBradevexMultiDownloadArtist)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (mdArtistPlugin != null)
            {
                BradevexPluginCallback callBack = new BradevexPluginCallback(comCallback);
                mdArtistPlugin.MultiDownloadArtist(page, artist, callBack);

                if (mdArtistPlugin is IDisposable)
                {
                    ((IDisposable)mdArtistPlugin).Dispose();
                }
                mdArtistPlugin = null;
            }
        }


        /// <summary>
        /// Follows the same steps as multiDownloadArtist, with album added to the arguments passed
        /// to the plugin.
        /// </summary>
        public void multiDownloadAlbum(int pluginIndex, int page, string artist, string album, IBradevexPluginCOMCallback comCallback)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexMultiDownloadAlbum mdAlbumPlugin = (IBradevexMultiDownloadAlbum)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (mdAlbumPlugin != null)
            {
                BradevexPluginCallback callBack = new BradevexPluginCallback(comCallback);
                mdAlbumPlugin.MultiDownloadAlbum(page, artist, album, callBack);

                if (mdAlbumPlugin is IDisposable)
                {
                    ((IDisposable)mdAlbumPlugin).Dispose();
                }
                mdAlbumPlugin = null;
            }
        }

        /// <summary>
        /// Every getter below follows the same steps: look up the DLL path by index, create a new
        /// instance, cast it, call one method, dispose the instance and return the plugin's string.
        /// string.Empty comes back only when loadType yields null. A plugin lacking the interface
        /// makes the cast throw InvalidCastException to the caller, and an exception from the
        /// plugin method also reaches the caller unhandled.
        /// </summary>
        public string getTrackInformationSearch(int pluginIndex, string title, string artist, string extraData, int page)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexTrackInformationEx trackInfoExPlugin = (IBradevexTrackInformationEx)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (trackInfoExPlugin != null)
            {
                string retString = trackInfoExPlugin.GetTrackInformationSearch(title, artist, extraData, page);
                if (trackInfoExPlugin is IDisposable)
                {
                    ((IDisposable)trackInfoExPlugin).Dispose();
                }
                trackInfoExPlugin = null;
                return retString;
            }
            return string.Empty;
        }

        /// <summary>
        /// The instance here is not the one that answered getTrackInformationSearch. The plugin
        /// sees only the itemID and data the caller passes in.
        /// </summary>
        public string getTrackInformationResult(int pluginIndex, string itemID, string data)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexTrackInformationEx trackInfoExPlugin = (IBradevexTrackInformationEx)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (trackInfoExPlugin != null)
            {
                string retString = trackInfoExPlugin.GetTrackInformationResult(itemID, data);
                if (trackInfoExPlugin is IDisposable)
                { 
                    ((IDisposable)trackInfoExPlugin).Dispose();
                }
                trackInfoExPlugin = null;
                return retString;
            }
            return string.Empty;
        }


        /// <summary>
        /// Cast to IBradevexLyricsInformationEx2, the same interface whose probe sets
        /// SupportsLyricsEx.
        /// </summary>
        public string getLyricsSearch(int pluginIndex, string title, string artist, int page)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexLyricsInformationEx2 lyricsExPlugin = (IBradevexLyricsInformationEx2)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (lyricsExPlugin != null)
            {
                string retString = lyricsExPlugin.GetLyricsSearch(title, artist, page);
                if (lyricsExPlugin is IDisposable)
                {
                    ((IDisposable)lyricsExPlugin).Dispose();
                }
                lyricsExPlugin = null;
                return retString;
            }
            return string.Empty;
        }


        /// <summary>
        /// Like the track pair, this uses a new instance separate from the one that ran
        /// getLyricsSearch.
        /// </summary>
        public string getLyricsResult(int pluginIndex, string itemID, string data)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexLyricsInformationEx2 lyricsExPlugin = (IBradevexLyricsInformationEx2)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (lyricsExPlugin != null)
            {
                string retString = lyricsExPlugin.GetLyricsResult(itemID, data);
                if (lyricsExPlugin is IDisposable)
                {
                    ((IDisposable)lyricsExPlugin).Dispose();
                }
                lyricsExPlugin = null;
                return retString;
            }
            return string.Empty;
        }

        /// <summary>
        /// Relies on IBradevexArtistInformationEx, whose probe sets SupportsArtistInfoEx.
        /// </summary>
        public string getArtistSearch(int pluginIndex, string artist, int page)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexArtistInformationEx artistInfoExPlugin = (IBradevexArtistInformationEx)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (artistInfoExPlugin != null)
            {
                string retString = artistInfoExPlugin.GetArtistSearch(artist, page);
                if (artistInfoExPlugin is IDisposable)
                {
                    ((IDisposable)artistInfoExPlugin).Dispose();
                }
                artistInfoExPlugin = null;
                return retString;
            }
            return string.Empty;
        }

        public string getArtistResult(int pluginIndex, string itemID, string data)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexArtistInformationEx artistInfoExPlugin = (IBradevexArtistInformationEx)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (artistInfoExPlugin != null)
            {
                string retString = artistInfoExPlugin.GetArtistResult(itemID, data);
                if (artistInfoExPlugin is IDisposable)
                {
                    ((IDisposable)artistInfoExPlugin).Dispose();
                }
                artistInfoExPlugin = null;
                return retString;
            }
            return string.Empty;

        }


        /// <summary>
        /// Needs the Ex CD interface, tracked by SupportsAudioCDEx, unlike getAudioCDInfo.
        /// </summary>
        public string getAudioCDSearch(int pluginIndex, string cdDrive, int page)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexAudioCDInformationEx audioCDInfoExPlugin = (IBradevexAudioCDInformationEx)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (audioCDInfoExPlugin != null)
            {
                string retString = audioCDInfoExPlugin.GetAudioCDSearch(cdDrive, page);
                if (audioCDInfoExPlugin is IDisposable)
                {
                    ((IDisposable)audioCDInfoExPlugin).Dispose();
                }
                audioCDInfoExPlugin = null;
                return retString;
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same Ex interface as getAudioCDSearch, but on a new instance.
        /// </summary>
        public string getAudioCDResult(int pluginIndex, string itemID, string data)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexAudioCDInformationEx audioCDInfoExPlugin = (IBradevexAudioCDInformationEx)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (audioCDInfoExPlugin != null)
            {
                string retString = audioCDInfoExPlugin.GetAudioCDResult(itemID, data);
                if (audioCDInfoExPlugin is IDisposable)
                {
                    ((IDisposable)audioCDInfoExPlugin).Dispose();
                }
                audioCDInfoExPlugin = null;
                return retString;
            }
            return string.Empty;
        }



        /// <summary>
        /// The parameter is named index here, but it is the same plugin index that pluginIndex
        /// denotes in the other methods.
        /// </summary>
        public string getAlbumReview(int index, string title, string artist)
        {
            string pluginFileName = pluginCache[index].filename;

            IBradevexAlbumReview albumReviewPlugin = (IBradevexAlbumReview)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (albumReviewPlugin != null)
            {
                string retString = albumReviewPlugin.GetAlbumReview(title, artist);
                if (albumReviewPlugin is IDisposable)
                {
                    ((IDisposable)albumReviewPlugin).Dispose();
                }
                albumReviewPlugin = null;
                return retString;
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the plain IBradevexAudioCDInformation, tracked by SupportsAudioCD. A plugin may
        /// have this without the Ex interface, or the reverse.
        /// </summary>
        public string getAudioCDInfo(int pluginIndex, string cdDrive)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexAudioCDInformation cdInfoPlugin = (IBradevexAudioCDInformation)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (cdInfoPlugin != null)
            {
                string retString = cdInfoPlugin.GetAudioCDInformation(cdDrive);
                if (cdInfoPlugin is IDisposable)
                {
                    ((IDisposable)cdInfoPlugin).Dispose();
                }
                cdInfoPlugin = null;
                return retString;
            }
            return string.Empty;
        }


        /// <summary>
        /// isPUID is passed to the plugin unchanged, and the plugin alone decides how MBID is
        /// interpreted.
        /// </summary>
        public string getArtistResultByMBID(int pluginIndex, string MBID, bool isPUID)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexArtistInformationByMBID artistInfoByMBID = (IBradevexArtistInformationByMBID)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (artistInfoByMBID != null)
            {
                string retString = artistInfoByMBID.GetArtistResultByMBID(MBID, isPUID);
                if (artistInfoByMBID is IDisposable)
                {
                    ((IDisposable)artistInfoByMBID).Dispose();
                }
                artistInfoByMBID = null;
                return retString;
            }
            return string.Empty;
        }

        /// <summary>
        /// isPUID and noDialogs are passed to the plugin unchanged, and this framework shows no
        /// dialogs itself.
        /// </summary>
        public string getAlbumResultByMBID(int pluginIndex, string MBID, string albumName, bool isPUID, bool noDialogs)
        {
            string pluginFileName = pluginCache[pluginIndex].filename;

            IBradevexAlbumInformationByMBID albumInfoByMBID = (IBradevexAlbumInformationByMBID)loadType(pluginFileName, "HeliumMusicManagerPlugin");
            if (albumInfoByMBID != null)
            {
                string retString = albumInfoByMBID.GetAlbumResultByMBID(MBID, albumName, isPUID, noDialogs);
                if (albumInfoByMBID is IDisposable)
                {
                    ((IDisposable)albumInfoByMBID).Dispose();
                }
                albumInfoByMBID = null;
                return retString;
            }
            return string.Empty;
        }

  
    }
}
