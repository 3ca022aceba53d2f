/*
 * Looks up track details from the MusicBrainz web service by PUID and returns them in two steps.
 * The search method parses the extra data into items and queries the service for each item that
 * has a non-blank PUID. It keeps the first returned track, or a blank entry, so the output list
 * has one entry per item in input order. That list is serialized into the Data of a single search
 * result. The result method takes that XML string back, deserializes it with the same
 * MBTrackResult and MBTrack classes, and copies each entry into an album track list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using RenbeZo;

namespace MusicBrainzPlugin
{
    /// <summary>
    /// Shared XML format between the two plugin calls: a "result" root holding an "mbtracks" array
    /// whose items are "mbtrack" elements.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("result")]
    public class MBTrackResult
    {

        #region BradevexTrackResult Members
        [System.Xml.Serialization.XmlArrayItem("mbtrack", typeof(MBTrack))]
        [System.Xml.Serialization.XmlArray("mbtracks")]
        public List<MBTrack> MBTracks
        {
            get { return mbTracks; }
            set { mbTracks = value; }
        }
        #endregion

        /// <summary>
        /// The constructor creates this list, so the search method can add entries to it without a
        /// null check.
        /// </summary>
        private List<MBTrack> mbTracks;

        public MBTrackResult()
        {
            mbTracks = new List<MBTrack>();
        }
    }

    [System.Xml.Serialization.XmlRoot("mbtrack")]
    public class MBTrack
    {
        [System.Xml.Serialization.XmlElement("title")]
        public string Title { get; set; }

        [System.Xml.Serialization.XmlElement("artist")]
        public string Artist { get; set; }

        [System.Xml.Serialization.XmlElement("sortartist")]
        public string SortArtist { get; set; }

        [System.Xml.Serialization.XmlElement("album")]
        public string Album { get; set; }

        /// <summary>
        /// Whole seconds, taken from the service's millisecond value by integer division, so 215500
        /// becomes 215; it is 0 when the value is missing or not a number.
        /// </summary>
        [System.Xml.Serialization.XmlElement("duration")]
        public int Duration { get; set; }
    }

    public class HeliumMusicManagerPlugin : IBradevexPluginInterface, IBradevexTrackInformationEx
    {
        #region variables

        /// <summary>
        /// The {0} placeholder is filled with the item's PUID, giving one request URL per item.
        /// </summary>
        public const string MBQueryByPUID = "http://musicbrainz.org/ws/1/track/?puid={0}&type=xml";

        /// <summary>
        /// Every element name in the response is qualified with this namespace; attributes such as
        /// id are read without it.
        /// </summary>
        public const string MB_NS = "http://musicbrainz.org/ns/mmd-1.0#";
        #endregion

        #region IBradevexPluginInterface Members

        public string PluginName()
        {
            return "MusicBrainz Plug-in";
        }

        public string PluginVersion()
        {
            return "1.1.0.0";
        }

        public BradevexPluginType InternalPluginType()
        {
            return BradevexPluginType.TrackInformation;
        }

        #endregion

        #region UTF-8 / Byte[] Switcheroos
        /// <summary>
        /// Takes a utf-8 encoded byte array and returns a string
        /// </summary>
        /// <param name="characters">Incoming UTF-8 encoded text</param>
        /// <returns>unicode string</returns>
        private string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();

            return encoding.GetString(characters);
        }

        /// <summary>
        /// Converts the String to UTF8 Byte array and is used in De serialization
        /// </summary>
        /// <param name="pXmlString"></param>
        /// <returns></returns>
        private Byte[] StringToUTF8ByteArray(String pXmlString)
        {

            UTF8Encoding encoding = new UTF8Encoding();

            return encoding.GetBytes(pXmlString);

        }
        #endregion

        #region IBradevexTrackInformationEx Members

        public string GetTrackInformationSearch(string title, string artist, string extraData, int page)
        {
            List<ExtraTrackInfoItem> infoItems;

            // The order of infoItems sets the order of the output tracks, and the result side
            // relies on that order.
            ExtraInfo.ParseExtraInfo(extraData, out infoItems);

            BradevexPluginResult ipr = new BradevexPluginResult();

            MBTrackResult result = new MBTrackResult();


            foreach (ExtraTrackInfoItem infoItem in infoItems)
            {
                // A PUID that is empty or only whitespace counts as missing, and no request is
                // made for it.
                if (infoItem.PUID.Trim() != string.Empty)
                {
                    string puidUrl = String.Format(MBQueryByPUID, infoItem.PUID);

                    XDocument doc = null;

                    XNamespace ns = MB_NS;

                    /* sometimes the .xml file cannot be loaded from musicbrainz
                     * 
                     * the exception catching below will attempt to retry another 2 times before moving on
                     */
                    try
                    {
                        // Up to three load attempts are made, 250 ms apart; if the third one
                        // fails, doc stays null and the item gets a blank entry.
                        doc = XDocument.Load(puidUrl);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            System.Threading.Thread.Sleep(250);
                            doc = XDocument.Load(puidUrl);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                System.Threading.Thread.Sleep(250);
                                doc = XDocument.Load(puidUrl);
                            }
                            catch (Exception)
                            {
                                doc = null;
                            }
                        }
                    }

                    // Each level is checked before it is used, so a missing metadata or track-list
                    // element leads to the blank-entry branch instead of a null reference.
                    if (doc != null && doc.Element(ns + "metadata") != null && doc.Element(ns + "metadata").Element(ns + "track-list") != null)
                    {
                        // The query is deferred, so Count() and First() below each walk the track
                        // elements; only the first track is used.
                        var tracks = from track in doc.Element(ns + "metadata").Element(ns + "track-list").Elements(ns + "track")
                                     select new
                                     {
                                         // A value the track lacks, the artist or release
                                         // included, falls back to "" through the string casts.
                                         id = (string)track.Attribute("id") ?? "",
                                         title = (string)track.Element(ns + "title") ?? "",
                                         duration = (string)track.Element(ns + "duration") ?? "",
                                         artistId = (string)track.Elements(ns + "artist").Attributes("id").FirstOrDefault() ?? "",
                                         artist = (string)track.Elements(ns + "artist").Elements(ns + "name").FirstOrDefault() ?? "",
                                         artistSort = (string)track.Elements(ns + "artist").Elements(ns + "sort-name").FirstOrDefault() ?? "",
                                         releaseId = (string)track.Elements(ns + "release-list").Elements(ns + "release").Attributes("id").FirstOrDefault() ?? "",
                                         release = (string)track.Elements(ns + "release-list").Elements(ns + "release").Elements(ns + "title").FirstOrDefault() ?? ""
                                     };

                        MBTrack pluginTrack = new MBTrack();

                        if (tracks.Count() > 0)
                        {
                            var track = tracks.First();
                            pluginTrack.Artist = track.artist;
                            pluginTrack.SortArtist = track.artistSort;
                            pluginTrack.Album = track.release;
                            pluginTrack.Title = track.title;
                            int milliseconds = 0;
                            // A missing duration arrives here as "" and fails the parse, so the
                            // duration becomes 0.
                            if (!Int32.TryParse(track.duration, out milliseconds))
                            {
                                milliseconds = 0;
                            }
                            pluginTrack.Duration = milliseconds / 1000;
                        }
                        else
                        {
                            //no matches found
                            pluginTrack.Artist = string.Empty;
                            // Album and SortArtist stay null and Duration stays 0; the serializer
                            // writes no element for the null strings.
                            pluginTrack.Title = string.Empty;
                        }

                        result.MBTracks.Add(pluginTrack);
                    }
                    else
                    {
                        //no track list was returned for the puid
                        MBTrack pluginTrack = new MBTrack();
                        pluginTrack.Artist = string.Empty;
                        pluginTrack.Title = string.Empty;

                        // Even with no track list, an entry is added so that positions still line
                        // up with infoItems.
                        result.MBTracks.Add(pluginTrack);
                    }
                }
                else
                {
                    //can't lookup without the puid, just add the track back to the list so that they match up properly
                    MBTrack pluginTrack = new MBTrack();
                    pluginTrack.Artist = string.Empty;
                    pluginTrack.Title = string.Empty;

                    result.MBTracks.Add(pluginTrack);
                }

                // This one-second pause runs after every item, including those without a PUID, so
                // N items take at least N seconds.
                System.Threading.Thread.Sleep(1000);
            }

            SearchResultItem pluginResult = new SearchResultItem();
            pluginResult.Title = "MusicBrainz results";

            MemoryStream memoryStream = new MemoryStream();
            // The serializer writes through a UTF-8 text writer into memory, and the bytes are
            // then decoded back into a string.
            XmlSerializer xs = new XmlSerializer(typeof(MBTrackResult));
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
            xs.Serialize(xmlTextWriter, result);
            // ToArray returns the stream's bytes even after the position has moved, and the UTF-8
            // preamble written by the writer is kept in the string.
            pluginResult.Data = this.UTF8ByteArrayToString(memoryStream.ToArray());

            // All per-item tracks travel inside this one search result rather than as separate
            // results.
            ipr.SearchResults.ResultList.Add(pluginResult);
            return ipr.toXML();
        }

        public string GetTrackInformationResult(string itemID, string data)
        {

            MBTrackResult pluginResult;

            XmlSerializer xs = new XmlSerializer(typeof(MBTrackResult));
            // The string is turned back into UTF-8 bytes so the deserializer reads the same
            // encoding the search method wrote.
            MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(data));

            pluginResult = (MBTrackResult)xs.Deserialize(memoryStream);

            BradevexPluginResult res = new BradevexPluginResult();
            // The album is marked as not empty but given a blank title; each track carries its own
            // album name instead.
            res.Album.IsEmpty = false;
            res.Album.Title = string.Empty;

            // Each MBTrack becomes one TrackResult in the same order, blank entries included, so
            // the track positions still match the original items.
            foreach (MBTrack track in pluginResult.MBTracks)
            {
                TrackResult tr = new TrackResult();
                tr.Album = track.Album;
                tr.Artist = track.Artist;
                tr.Title = track.Title;
                tr.SortArtist = track.SortArtist;
                res.Album.TrackList.Add(tr);
            }
            // Duration is not copied into the TrackResult, so only the album, artist, title and
            // sort artist are returned.
            return res.toXML();
        }

        #endregion
    }
}
