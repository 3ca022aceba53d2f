/*
 * Decodes an Int32 payload as seconds past the Unix epoch, so 86400 gives midnight on the
 * following day.
 */
using System;
using System.IO;

namespace imp_Winamp
{
    public class NDEDateTime
    {
        public DateTime data { get; set; }
     
        public NDEDateTime(BinaryReader b)
        {
            int seconds = b.ReadInt32();
            data = new DateTime(1970, 1, 1).AddSeconds(seconds);
        }
    }
}
