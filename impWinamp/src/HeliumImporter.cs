/*
 * Reads a Winamp media library from main.idx and main.dat and posts each usable track to the host
 * as XML. importData finds the files, and NDEIndexes supplies the start offset of each record.
 * Each record is a chain of field headers whose payloads are decoded into a per-track Hashtable
 * keyed by column name. Column definitions build up in one NDEColumns and are looked up by id, so
 * a column must be defined before any field that uses it. Kept tracks are mapped to
 * HMMDatabaseTrack and sent with progress notifications.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using RenbeZo.Helium.DB.Import;

namespace imp_Winamp
{
    public class HeliumImporter : IHMMImportInterface
    {
        private const string SIGN_INDEX = "NDEINDEX";
        private const string SIGN_TABLE = "NDETABLE";

        #region IHMMImportInterface Members

        /// <summary>
        /// Maps 1–5 onto the 0–255 scale in steps of 51, so 3 gives 153. Any other value gives 0,
        /// including the -1 that getInteger returns for a missing or unparsable rating.
        /// </summary>
        private Int32 ConvertRating(Int32 rating)
        {
            switch (rating) {
                case 5:
                    return HELIUM_RATING_5;
                case 4:
                    return HELIUM_RATING_4;
                case 3:
                    return HELIUM_RATING_3;
                case 2:
                    return HELIUM_RATING_2;
                case 1:
                    return HELIUM_RATING_1;
                default:
                    return HELIUM_RATING_0;
            }
        }

        public string ImporterName()
        {
            return "Winamp";
        }

        /// <summary>
        /// The 255-point rating scale that ConvertRating targets, one step of 51 per rating value.
        /// </summary>
        private Int32 HELIUM_RATING_5 = 255;
        private Int32 HELIUM_RATING_4 = 204;
        private Int32 HELIUM_RATING_3 = 153;
        private Int32 HELIUM_RATING_2 = 102;
        private Int32 HELIUM_RATING_1 = 51;
        private Int32 HELIUM_RATING_0 = 0;


        /// <summary>
        /// An Int32 stored by the NDEInt decoder is unboxed as is, and any other value is cast to
        /// string and parsed, so "7" gives 7. A missing key reads as null, TryParse fails and the
        /// result is -1, the same as for text like "abc".
        /// </summary>
        public int getInteger(NDETrack track, string attrName)
        {
            int result;
            if (track.attributes[attrName] is Int32)
            {
                result = (Int32) (track.attributes[attrName]);
            }
            else
            {
                // If it failed parsing, set result to -1 (not available)
                if (!Int32.TryParse((string) (track.attributes[attrName]), out result))
                {
                    result = -1;
                }
            }
            return result;
        }


        /// <summary>
        /// The Hashtable indexer returns null for an absent key, so a missing column becomes a null
        /// property on the track.
        /// </summary>
        public string getString(NDETrack track, string attrName)
        {
            return (string)(track.attributes[attrName]);
        }

        /// <summary>
        /// Returns false only when the user cancels the folder dialog. Otherwise it returns true
        /// after every kept track has been posted, even when none were kept.
        /// </summary>
        public bool importData(IHMMImportNotification notificationObject)
        {
            
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();

            folderDialog.ShowNewFolderButton = false;
            folderDialog.Description = "Select the folder with the Winamp MediaLibrary files";

            // The default location is the roaming application-data folder plus Winamp\Plugins\ml\.
            // The trailing backslash is ensured first so the subpath joins correctly.
            String filePath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                      if (!filePath.EndsWith("\\"))
                      {
                          filePath = filePath + "\\";
                      }
                      filePath = filePath + "Winamp\\Plugins\\ml\\";

            bool fileFound = File.Exists(filePath + "main.idx");
            

            // The dialog appears only when main.idx is absent from the default location.
            if (!fileFound)
            {
                DialogResult result = folderDialog.ShowDialog();
                if (result != DialogResult.OK)
                {
                     return false;
                }
                filePath = folderDialog.SelectedPath;
                // Adds a trailing separator so that "main.idx" and "main.dat" can be appended
                // directly below.
                if (!filePath.EndsWith("\\"))
                {
                    filePath = filePath + "\\";
                }

            }

            // Open our index file
            NDEIndexes indexes = new NDEIndexes(filePath + "main.idx");

            List<NDETrack> tracks = new List<NDETrack>();
            // Shared across all records, so a column defined in one record names the fields of
            // every later record.
            NDEColumns cols = new NDEColumns();

            // Extract all the track data
            NDEConstants.NDEFieldType fieldType;
            // One header is reused for every field, and readHeader overwrites all of its fields on
            // each call.
            NDEHeader hdr = new NDEHeader();
            // Read only, sharing the file with the player, which may hold main.dat open.
            using (BinaryReader br = new BinaryReader(File.Open(filePath + "main.dat", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                 // Counts index entries, including ones that are not kept, for the filter below.
                 int i = 0;
                foreach (NDEIndex entry in indexes.indexes)
                { 
                    // Index offsets are absolute positions in main.dat.
                    br.BaseStream.Position = entry.offset; 
                    NDETrack track = new NDETrack();
        
                    // Read the track details.
                    do
                    {
                        // Leaves the stream at the start of the field's payload, where each
                        // decoder below begins reading.
                        hdr.readHeader(br);
                        fieldType = (NDEConstants.NDEFieldType)hdr.fieldType;

                        // Set the track properties.  
                        switch (fieldType)
                        {
                            case (NDEConstants.NDEFieldType.FIELD_COLUMN):
                                    // If two definitions share an id, GetColumn returns the first
                                    // one added.
                                    NDEColumn ndec = new NDEColumn(br, hdr.columnID);
                                    cols.AddColumn(ndec);
                                    break;
                            case (NDEConstants.NDEFieldType.FIELD_STRING):
                            case (NDEConstants.NDEFieldType.FIELD_FILENAME):
                                    {
                                        NDEColumn col = cols.GetColumn(hdr.columnID);
                                        NDEString sDecode = new NDEString(br);
                                        // Hashtable.Add throws ArgumentException if the same
                                        // column name occurs twice in one record.
                                        track.attributes.Add(col.name, sDecode.data);
                                        break;
                                    }
                            case (NDEConstants.NDEFieldType.FIELD_INTEGER):
                            case (NDEConstants.NDEFieldType.FIELD_LENGTH):
                                    {
                                        NDEInt intDecode = new NDEInt(br);
                                        NDEColumn col = cols.GetColumn(hdr.columnID);
                                        track.attributes.Add(col.name, intDecode.data);
                                        break;
                                    }
                            case (NDEConstants.NDEFieldType.FIELD_DATETIME):
                                    NDEDateTime dtDecode = new NDEDateTime(br);
                                    NDEColumn colDT = cols.GetColumn(hdr.columnID);
                                    track.attributes.Add(colDT.name, dtDecode.data);
                                    break;
                            case (NDEConstants.NDEFieldType.FIELD_BOOLEAN):
                                    NDEBool bDecode = new NDEBool(br);
                                    NDEColumn colB = cols.GetColumn(hdr.columnID);
                                    track.attributes.Add(colB.name, bDecode.data);
                                    break;
                            // These types and the default case read no payload. That is harmless
                            // because the next field is reached by seeking to nextOffset, not by
                            // reading on.
                            case (NDEConstants.NDEFieldType.FIELD_INT64):
                                    //not supported;
                                    break;
                            case (NDEConstants.NDEFieldType.FIELD_BINARY32):
                                    //not supported;
                                    break;
                            case (NDEConstants.NDEFieldType.FIELD_INT128):
                                    //not supported;
                                    break;
                            default:
                                    break;
                        }

                        // A nextOffset of 0 ends the record's field chain; any other value is the
                        // absolute position of the next header.
                        if (hdr.nextOffset != 0)
                        {
                            br.BaseStream.Position = hdr.nextOffset;
                        }

                    } while (hdr.nextOffset != 0);

                    // Index entries 0 and 1 are never imported, and later ones are kept only when
                    // the file named in the record exists on disk.
                    if ((i > 1) && 
                        (File.Exists(track.attributes["filename"].ToString())))
                    {
                        tracks.Add(track);
                    }
                    i++;
                }
            }

            // Create the tracks in the database
            int count = 0;
            foreach (NDETrack track in tracks)
            {
                HMMDatabaseTrack aTrack = new HMMDatabaseTrack();

                int rating;
                rating = getInteger(track, "rating");
                aTrack.Rating = ConvertRating(rating);
               
                // For example, C:\Music\a.mp3 gives a Path of C:\Music and a Filename of a.mp3.
                String filename = getString(track, "filename");
                aTrack.Path = Path.GetDirectoryName(filename);
                aTrack.Filename = Path.GetFileName(filename);
                aTrack.Artist = getString(track, "artist");
                aTrack.Title = getString(track, "title");
                aTrack.Album = getString(track, "album");
                aTrack.SongLength = getInteger(track, "length");

                // Winamp records the size in KB so we need to multiply by 1024!
                aTrack.FileSize = getInteger(track, "filesize") * 1024;

                aTrack.BPM = getInteger(track, "bpm");
            
                aTrack.Genre = getString(track, "genre");
             
                // Each of these numbers is -1 when Winamp did not store it.
                aTrack.CurrentTrack = getInteger(track, "trackno");
                aTrack.TotalTracks = getInteger(track, "tracks");
                aTrack.CurrentCD = getInteger(track, "disc");
                aTrack.TotalCDs = getInteger(track, "discs");


                aTrack.Bitrate = getInteger(track, "bitrate");

                // Winamp doesn't store the frequency, just assume a default for now!
                aTrack.Frequency = 44100;
                aTrack.Comment = getString(track, "comment");
                aTrack.Composer = getString(track, "composer");
                aTrack.Publisher = getString(track, "publisher");

                aTrack.RelYear = getInteger(track, "year");
                aTrack.AlbumArtist = getString(track, "albumartist");

                aTrack.PlayCounter = getInteger(track, "playcount");


                // Send each one individually back up the chain
                notificationObject.ImportNotification(HMMImportModel.HMMIMPORT_SETCURRENT, (count + 1).ToString());
                // The total is resent with every track, so with three tracks the host gets current
                // 1, 2, 3, each with total 3.
                notificationObject.ImportNotification(HMMImportModel.HMMIMPORT_SETTOTAL, tracks.Count.ToString());
                notificationObject.ImportNotification(HMMImportModel.HMMIMPORT_STATUSUPDATE, string.Empty);


                // Posts the record as the XML that toXML builds.
                notificationObject.ImportNotification(HMMImportModel.HMMIMPORT_POSTRECORD, aTrack.toXML());
                count++;
            }

            return true;
        }


        #endregion
    }
}
