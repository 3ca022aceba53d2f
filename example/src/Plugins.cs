/*
 * Lists the plugins that the manager loads from a folder, one tab-separated line per plugin: its
 * index, name, version, type, and a comma-joined list of the features it reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RenbeZo;

namespace Example
{
    /// <summary>
    /// plugins FOLDER: the plugin manager's list of the plugins in FOLDER (J1).
    /// </summary>
    static class Plugins
    {
        public static int Run(string[] args)
        {
            BradevexPluginManager manager = new BradevexPluginManager();
            manager.Initialize(Path.GetFullPath(args[0]));
            // Indexes run from 0 to PluginCount-1, the same range GetPlugin takes.
            for (int i = 0; i < manager.PluginCount(); i++)
            {
                IBradevexPlugin plugin = manager.GetPlugin(i);
                // The cast makes the enum member's name print; a value that matches no member
                // prints as its number.
                Console.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}", i, plugin.PluginName, plugin.PluginVersion,
                    (BradevexPluginType)plugin.InternalPluginType, Flags(plugin));
            }
            return 0;
        }

        /// <summary>
        /// Features are added in a fixed order and joined with commas; e.g. a plugin with only
        /// Config and AudioCD gives "Config,AudioCD", and one with none gives an empty string.
        /// </summary>
        public static string Flags(IBradevexPlugin plugin)
        {
            List<string> flags = new List<string>();
            if (plugin.SupportsConfig) flags.Add("Config");
            if (plugin.SupportsMultiDownloadAlbum) flags.Add("MultiDownloadAlbum");
            if (plugin.SupportsMultiDownloadArtist) flags.Add("MultiDownloadArtist");
            if (plugin.SupportsTrackInfoEx) flags.Add("TrackInfoEx");
            if (plugin.SupportsLyricsEx) flags.Add("LyricsEx");
            if (plugin.SupportsArtistInfoEx) flags.Add("ArtistInfoEx");
            if (plugin.SupportsAudioCD) flags.Add("AudioCD");
            if (plugin.SupportsAudioCDEx) flags.Add("AudioCDEx");
            if (plugin.SupportsAlbumReview) flags.Add("AlbumReview");
            if (plugin.SupportsArtistInfoByMBID) flags.Add("ArtistInfoByMBID");
            if (plugin.SupportsAlbumInfoByMBID) flags.Add("AlbumInfoByMBID");
            return string.Join(",", flags.ToArray());
        }
    }
}
