/*
 * Reads every item in the Windows Media Player library through WMPLib and hands each audio track
 * to the Helium import interface as XML. importData walks the collection twice. The first pass
 * counts items whose primary media class matches the audio identifier. The second copies each such
 * item's attributes into an HMMDatabaseTrack through getString, getInteger and getTrackNumber, and
 * maps the player's rating through ConvertRating. Each track whose source file exists is then
 * posted to the notification object along with progress values, and the player is closed when the
 * walk ends.
 */
using System;
using System.Text;
using RenbeZo.Helium.DB.Import;
using WMPLib;
using System.IO;
namespace imp_WMP9Importer
{
    /// <summary>
    /// Implements the Helium import interface: ImporterName supplies the display name and
    /// importData performs the entire import in a single synchronous call.
    /// </summary>
    public class HeliumImporter: IHMMImportInterface
    {
        /// <summary>
        /// Target ratings on a 0 to 255 scale in half steps of about 25.5, from 255 at the top down
        /// to 0. ConvertRating returns only some of these values.
        /// </summary>
        const int HELIUM_RATING_5 = 255;
        const int HELIUM_RATING_4_5 = 229;
        const int HELIUM_RATING_4 = 204;
        const int HELIUM_RATING_3_5 = 178;
        const int HELIUM_RATING_3 = 153;
        const int HELIUM_RATING_2_5 = 127;
        const int HELIUM_RATING_2 = 102;
        const int HELIUM_RATING_1_5 = 76;
        const int HELIUM_RATING_1 = 51;
        const int HELIUM_RATING_0_5 = 25;
        const int HELIUM_RATING_0 = 0;

        const int RT_COMPILATION = 8;

        #region Attribute identifiers
        /// <summary>
        /// Compared as an exact string with each item's WM/MediaClassPrimaryID to decide which
        /// library items are imported as audio tracks.
        /// </summary>
        private const string IDAudioFile = "{D1607DBC-E323-4BE2-86A1-48A42A28441E}";

        /// <summary>
        /// Attribute names passed to IWMPMedia.getItemInfo. Each one feeds a single
        /// HMMDatabaseTrack property in importData.
        /// </summary>
        private const string WMF_RATING = "Rating";
        private const string WMF_USER_RATING = "UserRating";
        private const string WMF_ARTIST = "Author";
        private const string WMF_TITLE = "Title";
        private const string WMF_SUBTITLE = "WM/SubTitle";
        private const string WMF_ALBUM = "WM/AlbumTitle";
        private const string WMF_REMIX = "WM/ModifiedBy";
        private const string WMF_RECYEAR = "H2/RecordingYear";
        private const string WMF_SONGLENGTH = "Duration";
        private const string WMF_FILESIZE = "FileSize";
        private const string WMF_BPM = "WM/BeatsPerMinute";
        private const string WMF_GENRE = "WM/Genre";
        private const string WMF_TRACKNUMBER = "WM/TrackNumber";
        private const string WMF_PARTOFSET = "WM/PartOfSet";
        private const string WMF_ISVBR = "IsVBR";
        private const string WMF_BITRATE = "Bitrate";
        private const string WMF_TEMPO = "H2/Tempo";
        private const string WMF_MOOD = "WM/Mood";
        private const string WMF_PREFERENCE = "H2/Preference";
        private const string WMF_SITUATION = "H2/Situation";
        private const string WMF_ALBUM_SORT_ORDER = "WM/AlbumSortOrder";
        private const string WMF_ARTIST_SORT_ORDER = "WM/ArtistSortOrder";
        private const string WMF_TITLE_SORT_ORDER = "WM/TitleSortOrder";
        private const string WMF_COMMENT = "Description";
        private const string WMF_COMPOSER = "WM/Composer";
        private const string WMF_COPYRIGHT = "Copyright";
        private const string WMF_ENCODEDBY = "WM/EncodedBy";
        private const string WMF_MEDIA = "WM/Media";
        private const string WMF_PRODUCED = "H2/ProducedNotice";
        private const string WMF_PUBLISHER = "WM/Publisher";
        private const string WMF_RELYEAR = "WM/Year";
        private const string WMF_ENCODER = "WM/EncodingSettings";
        private const string WMF_LYRICIST = "WM/Writer";
        private const string WMF_ALBUMSUBTITLE = "WM/SetSubTitle";
        private const string WMF_LANGUAGE = "WM/Language";
        private const string WMF_ORIGINALARTIST = "WM/OriginalArtist";
        private const string WMF_ORIGINALTITLE = "WM/OriginalAlbumTitle";
        private const string WMF_ORIGINALLYRICIST = "WM/OriginalLyricist";
        private const string WMF_ORIGINALYEAR = "WM/OriginalReleaseYear";
        private const string WMF_BAND = "H2/BandOrchestra";
        private const string WMF_CONDUCTOR = "WM/Conductor";
        private const string WMF_RELEASETYPE = "H2/ReleaseType";
        private const string WMF_QUALITY = "H2/Quality";
        private const string WMF_PARTOFSERIES = "H2/PartOfSeries";
        private const string WMF_ALBUMARTIST = "WM/AlbumArtist";
        private const string WMF_GROUPING = "WM/ContentGroupDescription";
        private const string WMF_CATALOGID = "H2/Catalog";
        private const string WMF_ISRC = "WM/ISRC";
        private const string WMF_FILEOWNER = "H2/FileOwner";
        private const string WMF_POPULARITY = "H2/Obscure";
        private const string WMF_ALBUMARTISTSORTORDER = "H2/AlbumArtistSo";
        private const string WMF_CUSTOM1 = "H2/Custom1";
        private const string WMF_CUSTOM2 = "H2/Custom2";
        private const string WMF_CUSTOM3 = "H2/Custom3";
        private const string WMF_CUSTOM4 = "H2/Custom4";
        private const string WMF_CUSTOM5 = "H2/Custom5";
        private const string WMF_LYRICS = "WM/Lyrics";
        private const string WMF_PUID = "MusicIP/PUID";

        #endregion

        #region getTrackNumber
        /// <summary>
        /// Splits a value such as "3/12" into current 3 and total 12. A value without a slash, such
        /// as "7", gives current 7 and leaves total at -1.
        /// </summary>
        private void getTrackNumber(string attrName, IWMPMedia media, out int current, out int total)
        {
            int currentValue = -1;
            int totalValue = -1;
            string attribStr = getString(attrName, media);
            // The test is greater than zero, so a leading slash such as "/5" takes the else
            // branch. Parsing the whole string then fails and current becomes 0.
            if (attribStr.IndexOf("/") > 0)
            {
                int idx = attribStr.IndexOf("/");
                string left = attribStr.Substring(0, idx);
                string right = attribStr.Substring(idx + 1);
                // TryParse writes 0 to its out value on failure, overwriting the -1 default. So
                // "x/12" gives current 0 and "3/" gives total 0.
                Int32.TryParse(left, out currentValue);
                Int32.TryParse(right, out totalValue);
            }
            else
            {
                Int32.TryParse(attribStr, out currentValue);
            }

            current = currentValue;
            total = totalValue;
        }
        /// <summary>
        /// Returns the raw attribute text as WMP reports it. Absent attributes reach callers as
        /// whatever getItemInfo returns, which the callers treat as text.
        /// </summary>
        private string getString(string attrName, IWMPMedia media)
        {
            return media.getItemInfo(attrName);
        }
        private int getInteger(string attrName, IWMPMedia media)
        {
            string s = getString(attrName, media);
            int i;

            // Unlike getTrackNumber, an empty or non-numeric value yields -1 here, not 0.
            if (!Int32.TryParse(s, out i))
            {
                i = -1;
            }
            return i;
        }
        #endregion

        #region Rating Conversions
        /// <summary>
        /// Maps only the exact WMP values 1, 25, 50, 75, 99 and 100. For example, 75 becomes 204
        /// and 99 becomes 255. Any other input, including -1 from a failed parse or a value such as
        /// 60, becomes 0.
        /// </summary>
        private int ConvertRating(int rating)
        {
            switch (rating)
            {
                case 25:
                    return HELIUM_RATING_2;
                case 50:
                    return HELIUM_RATING_3;
                case 75:
                    return HELIUM_RATING_4;
                case 99:
                case 100:
                    return HELIUM_RATING_5;
                case 1:
                    return HELIUM_RATING_1;
                default:
                    return HELIUM_RATING_0;
            }


        }
        #endregion

        #region ImporterName()

        /// <summary>
        /// Returned as-is to the host as the importer's name.
        /// </summary>
        public string ImporterName()
        {
            return "Windows Media Player";
        }
        #endregion

        #region importData

        public bool importData(IHMMImportNotification notificationObject)
        {
            HMMImportModel xmlFileBuilder = new HMMImportModel();
            WMPLib.IWMPPlayer4 wplayer = new WindowsMediaPlayerClass();
            // getAll returns the whole media collection as one playlist, indexed from 0 to count -
            // 1.
            WMPLib.IWMPPlaylist playlist = wplayer.mediaCollection.getAll();
            int i;
            int numValid = 0;
            int position = 0;
            // The first pass only counts audio items, so the total can be sent with every progress
            // notification before any track is built.
            for (i = 0; i < playlist.count; i++)
            {
                WMPLib.IWMPMedia media = playlist[i];
                if (media.getItemInfo("WM/MediaClassPrimaryID") == IDAudioFile)
                {
                    numValid++;
                }
            }
            // The second pass repeats the same audio test and builds a track record for every
            // match.
            for (i = 0; i < playlist.count; i++)
            {
                WMPLib.IWMPMedia media;
                media = playlist[i];

                bool isFile = (media.getItemInfo("WM/MediaClassPrimaryID") == IDAudioFile);

                if (isFile)
                {
                    HMMDatabaseTrack dTrack = new HMMDatabaseTrack();

                    //set the rating: falls back to user rating if rating fails:
                    int numRating = getInteger(WMF_RATING, media);
                    // A Rating of 0, or a missing or unparsable one (-1), falls back to
                    // UserRating. Only a positive Rating is kept as is.
                    if (numRating <= 0)
                        numRating = getInteger(WMF_USER_RATING, media);
                    dTrack.Rating = ConvertRating(numRating);

                    //set the path:
                    string filepath = media.sourceURL;
                    // sourceURL is split into directory and file name. For a local path such as
                    // C:\Music\a.mp3 these are C:\Music and a.mp3.
                    dTrack.Path = Path.GetDirectoryName(filepath);
                    dTrack.Filename = Path.GetFileName(filepath);

                    //set the standard attributes:
                    dTrack.Artist = getString(WMF_ARTIST, media);
                    dTrack.Title = getString(WMF_TITLE, media);
                    dTrack.Subtitle = getString(WMF_SUBTITLE, media);
                    dTrack.Album = getString(WMF_ALBUM, media);
                    dTrack.Remix = getString(WMF_REMIX, media);
                    dTrack.RecYear = getInteger(WMF_RECYEAR, media);
                    dTrack.SongLength = getInteger(WMF_SONGLENGTH, media);
                    dTrack.FileSize = getInteger(WMF_FILESIZE, media);
                    dTrack.BPM = getInteger(WMF_BPM, media);
                    dTrack.Genre = getString(WMF_GENRE, media);
                    int current, total;
                    // The same splitter serves both track and disc numbers, so "2/3" in PartOfSet
                    // gives CurrentCD 2 and TotalCDs 3.
                    getTrackNumber(WMF_TRACKNUMBER, media, out current, out total);
                    dTrack.CurrentTrack = current;
                    dTrack.TotalTracks = total;
                    getTrackNumber(WMF_PARTOFSET, media, out current, out total);
                    dTrack.CurrentCD = current;
                    dTrack.TotalCDs = total;
                    // Only the exact text "False" gives 0. An empty value, "false" or anything
                    // else gives 1. The variable current is reused here after its track-number
                    // values have been stored.
                    if (getString(WMF_ISVBR, media) == "False")
                        current = 0;
                    else
                        current = 1;
                    dTrack.IsVBR = current;
                    // Bitrate is divided by 1000 with integer division, so 192000 becomes 192. A
                    // missing value (-1) becomes 0 rather than -1.
                    dTrack.Bitrate = getInteger(WMF_BITRATE, media) / 1000;
                    // The sample rate is fixed for every track and not read from the media.
                    dTrack.Frequency = 44100;



                    //set the extra attributes:
                    dTrack.Tempo = getString(WMF_TEMPO, media);
                    dTrack.Mood = getString(WMF_MOOD, media);
                    dTrack.Preference = getString(WMF_PREFERENCE, media);
                    dTrack.Situation = getString(WMF_SITUATION, media);
                    dTrack.ArtistSO = getString(WMF_ARTIST_SORT_ORDER, media);
                    dTrack.TitleSO = getString(WMF_TITLE_SORT_ORDER, media);
                    dTrack.AlbumSO = getString(WMF_ALBUM_SORT_ORDER, media);
                    dTrack.Comment = getString(WMF_COMMENT, media);
                    dTrack.Composer = getString(WMF_COMPOSER, media);
                    dTrack.Copyright = getString(WMF_COPYRIGHT, media);
                    dTrack.EncodedBy = getString(WMF_ENCODEDBY, media);
                    dTrack.Media = getString(WMF_MEDIA, media);
                    dTrack.Produced = getString(WMF_PRODUCED, media);
                    dTrack.Publisher = getString(WMF_PUBLISHER, media);
                    dTrack.RelYear = getInteger(WMF_RELYEAR, media);
                    dTrack.Encoder = getString(WMF_ENCODER, media);
                    dTrack.Lyricist = getString(WMF_LYRICIST, media);
                    dTrack.AlbumSubtitle = getString(WMF_ALBUMSUBTITLE, media);
                    dTrack.Language = getString(WMF_LANGUAGE, media);
                    dTrack.OriginalArtist = getString(WMF_ORIGINALARTIST, media);
                    dTrack.OriginalTitle = getString(WMF_ORIGINALTITLE, media);
                    dTrack.OriginalLyricist = getString(WMF_ORIGINALLYRICIST, media);
                    dTrack.OriginalYear = getInteger(WMF_ORIGINALYEAR, media);
                    dTrack.Band = getString(WMF_BAND, media);
                    dTrack.Conductor = getString(WMF_CONDUCTOR, media);
                    dTrack.ReleaseType = getInteger(WMF_RELEASETYPE, media);
                    dTrack.Quality = getInteger(WMF_QUALITY, media);
                    dTrack.PartOfSeries = getString(WMF_PARTOFSERIES, media);
                    dTrack.AlbumArtist = getString(WMF_ALBUMARTIST, media);
                    dTrack.Grouping = getString(WMF_GROUPING, media);
                    dTrack.CatalogID = getString(WMF_CATALOGID, media);
                    dTrack.ISRC = getString(WMF_ISRC, media);
                    dTrack.FileOwner = getString(WMF_FILEOWNER, media);
                    dTrack.Popularity = getInteger(WMF_POPULARITY, media);
                    dTrack.AlbumArtistSortOrder = getString(WMF_ALBUMARTISTSORTORDER, media);
                    dTrack.Custom1 = getString(WMF_CUSTOM1, media);
                    dTrack.Custom2 = getString(WMF_CUSTOM2, media);
                    dTrack.Custom3 = getString(WMF_CUSTOM3, media);
                    dTrack.Custom4 = getString(WMF_CUSTOM4, media);
                    dTrack.Custom5 = getString(WMF_CUSTOM5, media);
                    dTrack.Lyrics = getString(WMF_LYRICS, media);
                    dTrack.PUID = getString(WMF_PUID, media);

                    // Tracks whose source is not an existing file path are built but never posted.
                    // Because position counts only posted tracks, it can end below numValid.
                    if (File.Exists(media.sourceURL))
                    {
                        // These four notifications go out in this order for each track, with the
                        // track XML last. The position sent counts the tracks sent so far.
                        notificationObject.ImportNotification(HMMImportModel.HMMIMPORT_SETCURRENT, (++position).ToString());
                        notificationObject.ImportNotification(HMMImportModel.HMMIMPORT_SETTOTAL, numValid.ToString());
                        notificationObject.ImportNotification(HMMImportModel.HMMIMPORT_STATUSUPDATE, string.Empty);
                        notificationObject.ImportNotification(HMMImportModel.HMMIMPORT_POSTRECORD, dTrack.toXML());
                    }
                }
            }
            // close runs only after both passes finish. importData returns true whenever it
            // reaches this point.
            wplayer.close();
            return true;
        }
        #endregion
    }
}
