// STAND-IN (stubs/PortableDevice): the Portable Devices property keys and GUIDs that the device
// reports (the Windows SDK's values).
using System;
using System.Collections.Generic;
using System.IO;

namespace PortableDeviceApiLib
{
    static class Keys
    {
        public static _tagpropertykey Key(Guid fmtid, uint pid)
        {
            _tagpropertykey key = new _tagpropertykey();
            key.fmtid = fmtid;
            key.pid = pid;
            return key;
        }

        private static readonly Guid Objects = new Guid("EF6B490D-5CD8-437A-AFFC-DA8B60EE4A3C");
        private static readonly Guid Media = new Guid("2ED8BA05-0AD3-42DC-B0D0-BC95AC396AC8");
        private static readonly Guid Music = new Guid("B324F56A-DC5D-46E5-B6DF-D2EA414888C6");
        private static readonly Guid Device = new Guid("26D4979A-E643-4626-9E2B-736DC0C92FDC");
        private static readonly Guid Storage = new Guid("01A3057A-74D6-4E80-BEA7-DC4C212CE50A");

        public static readonly _tagpropertykey OBJECT_ID = Key(Objects, 2), OBJECT_PARENT_ID = Key(Objects, 3), OBJECT_NAME = Key(Objects, 4),
            OBJECT_PERSISTENT_UNIQUE_ID = Key(Objects, 5), OBJECT_FORMAT = Key(Objects, 6), OBJECT_CONTENT_TYPE = Key(Objects, 7),
            OBJECT_SIZE = Key(Objects, 11), OBJECT_ORIGINAL_FILE_NAME = Key(Objects, 12), OBJECT_DATE_MODIFIED = Key(Objects, 19),
            STORAGE_FILE_SYSTEM_TYPE = Key(Storage, 3), STORAGE_CAPACITY = Key(Storage, 4), STORAGE_FREE_SPACE_IN_BYTES = Key(Storage, 5),
            MUSIC_TRACK = Key(Music, 4);

        /// <summary>
        /// The device's properties by their attribute in device.xml.
        /// </summary>
        public static readonly Dictionary<string, _tagpropertykey> DeviceInfo = new Dictionary<string, _tagpropertykey> {
            { "friendlyName", Key(Device, 12) }, { "model", Key(Device, 8) }, { "manufacturer", Key(Device, 7) },
            { "serialNumber", Key(Device, 9) }, { "batteryLevel", Key(Device, 4) } };

        /// <summary>
        /// What an audio format's objects carry: name, file name, title, artist, album, track,
        /// duration, use count, genre.
        /// </summary>
        public static readonly _tagpropertykey[] AudioProperties = {
            OBJECT_NAME, OBJECT_ORIGINAL_FILE_NAME, Key(Media, 18), Key(Media, 24), Key(Music, 3), Key(Music, 4), Key(Media, 19), Key(Media, 6), Key(Media, 32) };

        public static readonly Guid FUNCTIONAL_CATEGORY_STORAGE = new Guid("23F05BBC-15DE-4C2A-A55B-A9AF5CE412EF"),
            CONTENT_TYPE_FUNCTIONAL_OBJECT = new Guid("99ED0160-17FF-4C44-9D98-1D7A6F941921"),
            CONTENT_TYPE_FOLDER = new Guid("27E2E392-A111-48E0-AB0C-E17705A05F85"),
            CONTENT_TYPE_IMAGE = new Guid("EF2107D5-A52A-4243-A26B-62D4176D7603"),
            CONTENT_TYPE_AUDIO = new Guid("4AD2C85E-5E2D-45E5-8864-4F229E3C6CF0"),
            CONTENT_TYPE_PLAYLIST = new Guid("1A33F7E4-AF13-48F5-994E-77369DFE04A3"),
            CONTENT_TYPE_UNSPECIFIED = new Guid("28D8D31E-249C-454E-AABC-34883168E634"),
            FORMAT_PROPERTIES_ONLY = Format(0x3001), FORMAT_UNSPECIFIED = Format(0x3000);

        /// <summary>
        /// An MTP object format code as its Portable Devices format GUID.
        /// </summary>
        private static Guid Format(uint code)
        {
            return new Guid(code << 16, 0xAE6C, 0x4804, 0x98, 0xBA, 0xC5, 0x7B, 0x46, 0x96, 0x5F, 0xE7);
        }

        /// <summary>
        /// Format and content type by file extension.
        /// </summary>
        public static readonly Dictionary<string, Guid[]> Formats = new Dictionary<string, Guid[]> {
            { ".mp3", new Guid[] { Format(0x3009), CONTENT_TYPE_AUDIO } }, { ".wav", new Guid[] { Format(0x3008), CONTENT_TYPE_AUDIO } },
            { ".wma", new Guid[] { Format(0xB901), CONTENT_TYPE_AUDIO } }, { ".aac", new Guid[] { Format(0xB903), CONTENT_TYPE_AUDIO } },
            { ".jpg", new Guid[] { Format(0x3808), CONTENT_TYPE_IMAGE } }, { ".jpeg", new Guid[] { Format(0x3808), CONTENT_TYPE_IMAGE } },
            { ".bmp", new Guid[] { Format(0x3804), CONTENT_TYPE_IMAGE } }, { ".png", new Guid[] { Format(0x380B), CONTENT_TYPE_IMAGE } },
            { ".m3u", new Guid[] { Format(0xBA11), CONTENT_TYPE_PLAYLIST } }, { ".zpl", new Guid[] { Format(0xBA05), CONTENT_TYPE_PLAYLIST } } };

        /// <summary>
        /// A real device reports each object's format itself. Here the format comes only from the
        /// file name's extension, lowercased before lookup. A name whose extension is not in
        /// Formats, or that has no extension, gets the unspecified format and content type.
        /// </summary>
        public static Guid[] Kind(string file)
        {
            Guid[] kind;
            return Formats.TryGetValue(Path.GetExtension(file).ToLowerInvariant(), out kind) ? kind : new Guid[] { FORMAT_UNSPECIFIED, CONTENT_TYPE_UNSPECIFIED };
        }

        /// <summary>
        /// The properties that come from the disk, not kept: id, parent, file name, size.
        /// </summary>
        public static bool Derived(_tagpropertykey key)
        {
            return key.Equals(OBJECT_ID) || key.Equals(OBJECT_PARENT_ID) || key.Equals(OBJECT_ORIGINAL_FILE_NAME) || key.Equals(OBJECT_SIZE);
        }
    }
}
