using System.IO;

namespace imp_Winamp
{
    public class NDEIndex
    {
        public int offset {get;set;}
        public int index {get;set;}

        /// <summary>
        /// Each entry is two Int32 values, eight bytes in total.
        /// </summary>
        public NDEIndex(BinaryReader b)
        {
            offset = b.ReadInt32();    //offset into main database to record beginning
            index = b.ReadInt32();   //index   
        }
    };
}
