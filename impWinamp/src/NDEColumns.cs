/*
 * Decodes column-definition fields and holds them by column id. HeliumImporter uses them to turn
 * the column id in each field header into an attribute name.
 */
using System.Collections.Generic;
using System.IO;

namespace imp_Winamp
{
    public class NDEColumn
    {
        public NDEConstants.NDEFieldType fieldType { get; set; }
        public byte unique { get; set; }
        public byte csize {get;set;}
        public string name{get;set;}
        public int ColID { get; set; }
    
        /// <summary>
        /// The payload is a type byte, a unique byte, a name-length byte and then the name. The
        /// column id itself comes from the header.
        /// </summary>
        public NDEColumn(BinaryReader b, int colID)
        {
            fieldType = (NDEConstants.NDEFieldType)b.ReadByte();
            unique = b.ReadByte();
            csize = b.ReadByte();
            char []nameString = b.ReadChars(csize);
            name = new string(nameString);
            ColID = colID;
        }

    };

    public class NDEColumns
    {
        private List<NDEColumn> columns = new List<NDEColumn>();
        public void AddColumn(NDEColumn column)
        {
            columns.Add(column);
        }

        public int ColumnCount
        {
            get
            {
                return columns.Count;
            }
            
        }

        public NDEColumn GetColumn(int index)
        {
            // List.Find returns null when no column has this id.
            return columns.Find(x => x.ColID == index);
        }
    }

 
}
