/*
 * Builds the two binary files of an NDE media library. The constructor registers the column
 * definitions and Add stores each track as name/value pairs. Write lays out every record field by
 * field into main.dat, noting where each record starts, then writes those offsets to main.idx.
 * Payload turns one value into bytes by its field type. Write must come after all Add calls, and
 * it points XDG_CONFIG_HOME at Home for the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BackEnd.Tests
{
    /// <summary>
    /// Writes a Winamp media library (main.idx and main.dat, in the NDE layout that 013 reads) into
    /// a new folder that stands for Winamp's application data: the first record defines the
    /// columns, the second is the index record, the others are tracks.
    /// </summary>
    class WinampLibrary
    {
        /// <summary>
        /// Field type codes written into each field header; they decide how Payload encodes the
        /// value.
        /// </summary>
        public const byte Column = 0, Index = 1, String = 3, Integer = 4, Boolean = 5, DateTime = 10, Length = 11, Filename = 12, Int64 = 13;

        public readonly string Home = Path.Combine(Path.GetTempPath(), "winamp-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Column order matters: a column's position becomes its field id byte in every record.
        /// </summary>
        private readonly List<KeyValuePair<string, byte>> columns = new List<KeyValuePair<string, byte>>();
        private readonly List<List<object[]>> records = new List<List<object[]>>();

        /// <summary>
        /// Takes alternating names and types; each type must be a boxed byte, which the constants
        /// are.
        /// </summary>
        public WinampLibrary(params object[] nameAndType)
        {
            for (int i = 0; i < nameAndType.Length; i += 2)
                columns.Add(new KeyValuePair<string, byte>((string)nameAndType[i], (byte)nameAndType[i + 1]));
        }

        /// <summary>
        /// A track: pairs of column name and value, in the column's type.
        /// </summary>
        public void Add(params object[] nameAndValue)
        {
            List<object[]> fields = new List<object[]>();
            for (int i = 0; i < nameAndValue.Length; i += 2)
            {
                // A name that is not a column gives -1, and the indexing below then throws.
                int id = columns.FindIndex(c => c.Key == (string)nameAndValue[i]);
                fields.Add(new object[] { (byte)id, columns[id].Value, nameAndValue[i + 1] });
            }
            records.Add(fields);
        }

        /// <summary>
        /// The folder where 013 looks: the application data folder's Winamp\Plugins\ml.
        /// </summary>
        public string Folder
        {
            get { return Path.Combine(Path.Combine(Path.Combine(Path.Combine(Home, "Winamp"), "Plugins"), "ml"), ""); }
        }

        /// <summary>
        /// The Boolean and Int64 branches cast the boxed value directly, so it must already be a
        /// byte or a long; every other non-string type is written as a 32-bit int.
        /// </summary>
        private static byte[] Payload(byte type, object value)
        {
            MemoryStream payload = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(payload);
            if (type == Column)
            {
                KeyValuePair<string, byte> column = (KeyValuePair<string, byte>)value;
                writer.Write(column.Value); writer.Write((byte)0); writer.Write((byte)column.Key.Length);
                writer.Write(Encoding.ASCII.GetBytes(column.Key));
            }
            else if (type == String || type == Filename)
            {
                // Strings are UTF-16 little-endian. A non-empty string gets a length that covers
                // the text plus the two-byte FF FE mark, so "ab" is stored as 6, then FF FE and
                // four bytes.
                byte[] text = Encoding.Unicode.GetBytes((string)value);
                // An empty string is stored as a length of 0 alone.
                if (text.Length == 0)
                    writer.Write((short)0);
                else
                {
                    writer.Write((short)(text.Length + 2)); writer.Write((byte)0xFF); writer.Write((byte)0xFE); writer.Write(text);
                }
            }
            else if (type == Boolean)
                writer.Write((byte)value);
            else if (type == Int64)
                writer.Write((long)value);
            else if (type == Index)
                writer.Write(0);
            else
                writer.Write((int)value);
            return payload.ToArray();
        }

        /// <summary>
        /// Writes the two files and points the application data folder (XDG_CONFIG_HOME) at Home.
        /// </summary>
        public void Write()
        {
            List<List<object[]>> all = new List<List<object[]>>();
            List<object[]> definitions = new List<object[]>();
            for (int i = 0; i < columns.Count; i++)
                definitions.Add(new object[] { (byte)i, Column, columns[i] });
            all.Add(definitions);
            // The index record has a single field with id 255 and a zero payload, placed between
            // the definitions and the tracks.
            all.Add(new List<object[]> { new object[] { (byte)255, Index, null } });
            all.AddRange(records);

            Directory.CreateDirectory(Folder);
            List<int> offsets = new List<int>();
            using (BinaryWriter dat = new BinaryWriter(File.Create(Path.Combine(Folder, "main.dat"))))
            {
                dat.Write(Encoding.ASCII.GetBytes("NDETABLE"));
                foreach (List<object[]> record in all)
                {
                    // A record's offset is its first field's position; the first record starts at
                    // 8, right after NDETABLE.
                    offsets.Add((int)dat.BaseStream.Position);
                    int previous = 0;
                    for (int f = 0; f < record.Count; f++)
                    {
                        byte[] payload = Payload((byte)record[f][1], record[f][2]);
                        int here = (int)dat.BaseStream.Position;
                        // Each field header is 14 bytes: id, type, then the three 32-bit ints
                        // size, next and previous. So next points just past this field's payload.
                        // A record's last field gets 0 as next and its first gets 0 as previous.
                        int next = f + 1 < record.Count ? here + 14 + payload.Length : 0;
                        dat.Write((byte)record[f][0]); dat.Write((byte)record[f][1]); dat.Write(payload.Length);
                        dat.Write(next); dat.Write(previous); dat.Write(payload);
                        previous = here;
                    }
                }
            }
            using (BinaryWriter idx = new BinaryWriter(File.Create(Path.Combine(Folder, "main.idx"))))
            {
                // The index header holds the record count and a zero, followed by one offset and
                // position pair per record.
                idx.Write(Encoding.ASCII.GetBytes("NDEINDEX")); idx.Write(offsets.Count); idx.Write(0);
                for (int i = 0; i < offsets.Count; i++)
                {
                    idx.Write(offsets[i]); idx.Write(i);
                }
            }
            // Set only after both files exist, and process-wide, so any later reader in the
            // process finds this folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
        }
    }
}
