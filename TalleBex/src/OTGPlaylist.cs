/*
 * Loads one on-the-go playlist file into a list of integer track IDs. ReadOTGFile skips a
 * four-character tag and reads four 32-bit integers, the third being the track count, then that
 * many 32-bit IDs. The class records the file's path for later deletion and exposes the IDs by
 * position.
 */
using System.Collections.Generic;
using System.IO;

namespace TalleBex
{
    public class OTGPlaylist
    {
        private string _filename;
        private bool exists;
        private List<int> trackIDs;

        public string Filename
        {
            get { return _filename; }
        }

        public bool Exists
        {
            get { return exists; }
        }

        public OTGPlaylist()
        {
            trackIDs = new List<int>();
            exists = false;
        }

        public void ReadOTGFile(string filename)
        {
            // The path is stored before opening, so Filename holds it even when opening or reading
            // fails.
            _filename = filename;
            FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader reader=new BinaryReader(stream);
            try
            {
                char[] header=new char[4];
                reader.Read(header,0,4);
                reader.ReadInt32();
                reader.ReadInt32();

                int numberOfTracks = reader.ReadInt32();
                
                reader.ReadInt32();
                // With a count of 3, exactly 12 more bytes are read as IDs, and any bytes after
                // them are ignored.
                for (int i = 0; i < numberOfTracks; i++)
                {
                    int trackID = reader.ReadInt32();
                    // IDs are appended, so a second ReadOTGFile call adds to the earlier ones
                    // unless Clear runs first.
                    trackIDs.Add(trackID);
                }
            }
            finally
            {
                reader.Close();
                stream.Close();
            }
            // If the file is shorter than the count says, ReadInt32 throws before this line, so
            // Exists stays false; the stream is closed all the same.
            exists = true;
        }

        public int NumberOfTracks
        {
            get { return trackIDs.Count; }
        }

        public int GetTrackID(int index)
        {
            return trackIDs[index];
        }

        public void Clear()
        {
            // Only the IDs are emptied; Filename and Exists keep their values.
            trackIDs.Clear();
        }
    }
}
