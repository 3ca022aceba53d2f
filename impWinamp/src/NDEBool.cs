/*
 * Reads a boolean payload as one raw byte, kept unconverted.
 */
using System.IO;

namespace imp_Winamp
{
    public class NDEBool
    {
        public byte data { get; set; }

        public NDEBool(BinaryReader b)
        {
            data = b.ReadByte();
        }
    }
}
