using System;
using System.Text;
using System.IO;

namespace imp_Winamp
{
    public class NDEString
    {
        public short size { get; set; }
        public string data {get;set;}
        
        private string GetString(byte[] bBuffer, int iIndex, int iLen, bool bUni)
        {
            string value;

            if (bUni)
            {
                value = System.Text.Encoding.Unicode.GetString(bBuffer, iIndex, iLen);
            }
            else
            {
                value = System.Text.Encoding.ASCII.GetString(bBuffer, iIndex, iLen);
            }

            return (value);
        }

        /// <summary>
        /// An Int16 length comes first, then two bytes that are skipped and counted in that length.
        /// For example, a length of 12 leaves 10 bytes, which is five UTF-16 characters; a length of
        /// 0 is an empty string.
        /// </summary>
        public NDEString(BinaryReader b)
        {
            size = b.ReadInt16();
            byte[] bytes = new byte[size];
            b.BaseStream.Position = b.BaseStream.Position + 2;
            size = (short)Math.Max(size - 2, 0);
            bytes = b.ReadBytes(size);
            data = GetString(bytes, 0, size, true);
        }
    }
}
