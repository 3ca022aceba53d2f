/*
 * Loads main.idx into a list of record offsets. The file starts with an eight-character signature,
 * then an Int32 record count.
 */
using System.Collections.Generic;
using System.IO;

namespace imp_Winamp
{
    public class NDEIndexes
    {
        private const string SIGN_INDEX = "NDEINDEX";
        public List<NDEIndex> indexes = new List<NDEIndex>();
        
        public NDEIndexes(string filename)
        {
            int count = 0;
            
            using (BinaryReader br = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                char []sig_index = br.ReadChars(NDEIndexes.SIGN_INDEX.Length);
                string readString = new string(sig_index);
                count = br.ReadInt32();

                // When the signature does not match, the list stays empty and nothing is imported.
                // Otherwise one Int32 is skipped and count offset/index pairs are read.
                if (readString == SIGN_INDEX)
                {
                    br.ReadInt32();

                    for (int j = 0; j < count; ++j)
                    {
                        NDEIndex n = new NDEIndex(br);
                        indexes.Add(n);
                    }
                }
            }
        }

    }
}
