/*
 * Provides a test plugin that the plugin manager finds in the test output folder and calls through
 * its lookup interfaces. Each lookup builds a BradevexPluginResult, fills just the part that its
 * lookup returns, and serialises it with toXML. The call's arguments are folded into the returned
 * text, so a test can see that the manager passed them through unchanged. Search methods put an ID
 * and a data string into one SearchResultItem, which the matching Result method receives back. The
 * static Broken flag makes the constructor throw, so a test can check how the manager copes with a
 * plugin it can't create.
 */
using RenbeZo;

namespace BackEnd.Tests.Forwarding
{
    /// <summary>
    /// A plugin for the lookups that no plugin of this project implements (lyrics, audio CD, album
    /// review, by MusicBrainz id). Each answer carries the arguments it was called with. While
    /// Broken is set, it can't be created.
    /// </summary>
    public class HeliumMusicManagerPlugin : IBradevexPluginInterface, IBradevexLyricsInformationEx2,
        IBradevexAudioCDInformation, IBradevexAudioCDInformationEx, IBradevexAlbumReview,
        IBradevexArtistInformationByMBID, IBradevexAlbumInformationByMBID
    {
        /// <summary>
        /// The flag is static, so it affects every later creation in the process until it is
        /// cleared, and a test that sets it has to clear it in a finally block.
        /// </summary>
        public static bool Broken;

        public HeliumMusicManagerPlugin()
        {
            if (Broken)
                throw new System.InvalidOperationException("broken");
        }

        public string PluginName() { return "Forwarding test plug-in"; }
        public string PluginVersion() { return "0.1"; }
        public BradevexPluginType InternalPluginType() { return BradevexPluginType.ExternalPlugin; }

        /// <summary>
        /// Builds one search result whose ID and Data reach the matching Result method as itemID
        /// and data.
        /// </summary>
        private static string Search(string id, string data)
        {
            BradevexPluginResult result = new BradevexPluginResult();
            SearchResultItem item = new SearchResultItem();
            item.ID = id;
            item.Data = data;
            result.SearchResults.ResultList.Add(item);
            return result.toXML();
        }

        /// <summary>
        /// The album part is marked non-empty, as each answer here marks the part it fills, and the
        /// title carries the call's arguments.
        /// </summary>
        private static string Album(string title)
        {
            BradevexPluginResult result = new BradevexPluginResult();
            result.Album.IsEmpty = false;
            result.Album.Title = title;
            return result.toXML();
        }

        /// <summary>
        /// The ID joins artist and title with a bar: artist "A", title "B" and page 2 give the ID
        /// "A|B" and the data "2".
        /// </summary>
        public string GetLyricsSearch(string title, string artist, int page) { return Search(artist + "|" + title, page.ToString()); }

        public string GetLyricsResult(string itemID, string data)
        {
            BradevexPluginResult result = new BradevexPluginResult();
            result.Lyrics.IsEmpty = false;
            // Wrapping the text in CDATA puts it into the XML as a CDATA section, and the tests
            // match that section literally.
            result.Lyrics.Lyrics = new CDATA("lyrics of " + itemID + " page " + data);
            return result.toXML();
        }

        public string GetAudioCDInformation(string cdDrive) { return Album("cd in " + cdDrive); }
        public string GetAudioCDSearch(string cdDrive, int page) { return Search(cdDrive, page.ToString()); }
        public string GetAudioCDResult(string itemID, string data) { return Album("cd " + itemID + " page " + data); }

        public string GetAlbumReview(string title, string artist)
        {
            BradevexPluginResult result = new BradevexPluginResult();
            result.AlbumReviewResult.IsEmpty = false;
            result.AlbumReviewResult.Review = new CDATA("review of " + artist + " - " + title);
            return result.toXML();
        }

        public string GetArtistResultByMBID(string id, bool isPUID)
        {
            BradevexPluginResult result = new BradevexPluginResult();
            result.Artist.IsEmpty = false;
            // A PUID lookup is marked by a suffix: "mb-1" with isPUID true gives "mb-1 (puid)".
            result.Artist.Name = id + (isPUID ? " (puid)" : "");
            return result.toXML();
        }

        public string GetAlbumResultByMBID(string id, string albumName, bool isPUID, bool noDialogs)
        {
            // The album name comes first, then the id, then the flags' suffixes: "Lanterns",
            // "mb-2", false and true give "Lanterns mb-2 quietly".
            return Album(albumName + " " + id + (isPUID ? " (puid)" : "") + (noDialogs ? " quietly" : ""));
        }
    }
}
