/*
 * Holds one record's decoded field values, boxed and keyed by column name.
 */
using System.Collections;

namespace imp_Winamp
{
    public class NDETrack
    {
        public Hashtable attributes = new Hashtable();
        public  NDETrack() { }
    }
}
