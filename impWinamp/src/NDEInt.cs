/*
 * Reads an integer payload as one little-endian Int32.
 */
using System.IO;

namespace imp_Winamp
{
    public class NDEInt
    {
        public int data { get; set; }

        public NDEInt(BinaryReader b)
        {

            data = b.ReadInt32();
        }
    }
}
