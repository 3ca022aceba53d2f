/*
 * Lists the field type codes found in NDE field headers and gives each one a display name.
 */
using System;

namespace imp_Winamp
{
    public class NDEConstants
    {
        /// <summary>
        /// The members take the values 0 to 15 in declaration order, and the header's type byte is
        /// cast directly to this enum. The order must therefore match the codes written in
        /// main.dat.
        /// </summary>
        public enum NDEFieldType
        {
            FIELD_COLUMN,
            FIELD_INDEX,
            FIELD_REDIRECTOR,
            FIELD_STRING,
            FIELD_INTEGER,
            FIELD_BOOLEAN,
            FIELD_BINARY,
            FIELD_GUID,
            FIELD_PRIVATE,
            FIELD_FLOAT,
            FIELD_DATETIME,
            FIELD_LENGTH,
            FIELD_FILENAME,
            FIELD_INT64,
            FIELD_BINARY32,
            FIELD_INT128
        };

        /// <summary>
        /// Returns "Unknown" for any value outside the declared members, such as a cast header byte
        /// of 16 or more.
        /// </summary>
        public static string FieldTypeToString(NDEFieldType ft)
        {
            switch (ft)
            {
                case NDEFieldType.FIELD_COLUMN:
                    return "Column";
                case NDEFieldType.FIELD_INDEX:
                    return "Index";
                case NDEFieldType.FIELD_REDIRECTOR:
                    return "Redirector";
                case NDEFieldType.FIELD_STRING:
                    return "String";
                case NDEFieldType.FIELD_INTEGER:
                    return "Integer";
                case NDEFieldType.FIELD_BOOLEAN:
                    return "Boolean";
                case NDEFieldType.FIELD_BINARY:
                    return "Binary";
                case NDEFieldType.FIELD_GUID:
                    return "GUID";
                case NDEFieldType.FIELD_PRIVATE:
                    return "Private";
                case NDEFieldType.FIELD_FLOAT:
                    return "Float";
                case NDEFieldType.FIELD_DATETIME:
                    return "DateTime";
                case NDEFieldType.FIELD_LENGTH:
                    return "Length";
                case NDEFieldType.FIELD_FILENAME:
                    return "Filename";
                case NDEFieldType.FIELD_INT64:
                    return "Int64";
                case NDEFieldType.FIELD_BINARY32:
                    return "Binary32";
                case NDEFieldType.FIELD_INT128:
                    return "Int128";
                default:
                    return "Unknown";
            }
        }

    }
}
