/*
 * Runs one metadata lookup through the plugin at a given index in the loaded folder. One-step
 * kinds print the answer of a single call and return 0. The four two-step kinds first run a search
 * and print its XML, then take the id and data of the first result and pass them to the matching
 * result call. The second switch handles the same four kinds as the search cases of the first
 * switch, because only those kinds reach it.
 */
using System;
using System.IO;
using System.Xml;
using RenbeZo;

namespace Example
{
    /// <summary>
    /// lookup FOLDER INDEX KIND ARGS: a lookup through the plugin manager (J4). Two-step kinds print
    /// the search's XML, then the result of its first item:
    ///   track TITLE ARTIST EXTRADATA | artist ARTIST | lyrics TITLE ARTIST | audiocd DRIVE
    /// One-step kinds print the answer:
    ///   review TITLE ARTIST | cdinfo DRIVE | artistmbid MBID | albummbid MBID ALBUM
    /// </summary>
    static class Lookup
    {
        public static int Run(string[] args)
        {
            BradevexPluginManager manager = new BradevexPluginManager();
            manager.Initialize(Path.GetFullPath(args[0]));
            // The plugin index is passed unchanged to every call below.
            int i = int.Parse(args[1]);
            string search;
            switch (args[2])
            {
                case "track":
                    search = manager.GetTrackInformationSearch(i, args[3], args[4], args[5], 0);
                    break;
                case "artist":
                    search = manager.GetArtistSearch(i, args[3], 0);
                    break;
                case "lyrics":
                    search = manager.GetLyricsSearch(i, args[3], args[4], 0);
                    break;
                case "audiocd":
                    search = manager.GetAudioCDSearch(i, args[3], 0);
                    break;
                case "review":
                    Console.WriteLine(manager.GetAlbumReview(i, args[3], args[4]));
                    return 0;
                case "cdinfo":
                    Console.WriteLine(manager.GetAudioCDInformation(i, args[3]));
                    return 0;
                case "artistmbid":
                    Console.WriteLine(manager.GetArtistResultByMBID(i, args[3], false));
                    return 0;
                case "albummbid":
                    Console.WriteLine(manager.GetAlbumResultByMBID(i, args[3], args[4], false, true));
                    return 0;
                // An unknown kind returns 2 before any search runs, the same code Program uses for
                // usage errors.
                default:
                    Console.WriteLine("unknown kind: " + args[2]);
                    return 2;
            }
            Console.WriteLine(search);
            // A null or empty search prints as a blank line and ends with 1, before any XML
            // parsing.
            if (string.IsNullOrEmpty(search))
                return 1;

            XmlDocument doc = new XmlDocument();
            // LoadXml throws on text that is not well-formed XML, and Run does not catch this.
            doc.LoadXml(search);
            // The same path, rooted at track-search-result, is used for all four kinds; a result
            // whose root element has another name yields no node and exit code 1.
            XmlNode first = doc.SelectSingleNode("/track-search-result/results/result");
            if (first == null)
                return 1;
            // An absent id or data element gives null, which is still passed on to the result
            // call.
            string id = first.SelectSingleNode("id") == null ? null : first.SelectSingleNode("id").InnerText;
            string data = first.SelectSingleNode("data") == null ? null : first.SelectSingleNode("data").InnerText;
            Console.WriteLine();
            // Only the four search kinds reach this point, because every other kind has already
            // returned.
            switch (args[2])
            {
                case "track":
                    Console.WriteLine(manager.GetTrackInformationResult(i, id, data));
                    break;
                case "artist":
                    Console.WriteLine(manager.GetArtistResult(i, id, data));
                    break;
                case "lyrics":
                    Console.WriteLine(manager.GetLyricsResult(i, id, data));
                    break;
                case "audiocd":
                    Console.WriteLine(manager.GetAudioCDResult(i, id, data));
                    break;
            }
            return 0;
        }
    }
}
