/*
 * Reads the fixed 14-byte header before each field: column id, type, payload size, then the
 * absolute offsets of the next and previous fields.
 */
using System.IO;

namespace imp_Winamp
{
    public struct NDEHeader
    {
        public byte  columnID;
        public byte  fieldType;
        public int   fieldDataSize;
        public int   nextOffset;
        public int   prevOffset;

        public void readHeader(BinaryReader b)
        {
            columnID = b.ReadByte();
            fieldType = b.ReadByte();
            fieldDataSize = b.ReadInt32();
            nextOffset = b.ReadInt32();
            prevOffset = b.ReadInt32();
        }
    }
}
