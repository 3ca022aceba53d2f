/*
 * Supplies the Portable Devices format and content-type GUIDs and the property keys that the rest
 * of the library names. The two classes' static initializers build all of them once. Most object
 * formats come from a 16-bit code through Format, while the content types, the storage category
 * and the icon format are written out as GUID strings. Each property key pairs a property-set GUID
 * with a property number through Key. Argon's keyNames table gives some of these keys
 * ArgonConstants names, and getKeyName matches a key on both parts.
 */
using System;
using PortableDeviceApiLib;

namespace ArgonLibrary
{
    /// <summary>
    /// The Portable Devices GUIDs the library names (the Windows SDK's values). Static fields,
    /// since the API takes them by ref.
    /// </summary>
    public static class PortableDeviceGuids
    {
        /// <summary>
        /// An MTP object format code as its Portable Devices format GUID.
        /// </summary>
        private static Guid Format(uint code)
        {
            // The code goes into the high 16 bits of the first GUID field and the other fields
            // stay fixed, so 0x3009 becomes 0x30090000. A code above 0xFFFF would lose its top
            // bits in the uint shift.
            return new Guid(code << 16, 0xAE6C, 0x4804, 0x98, 0xBA, 0xC5, 0x7B, 0x46, 0x96, 0x5F, 0xE7);
        }

        /// <summary>
        /// A malformed GUID string in any of these initializers would throw FormatException, so
        /// first use of any field of the class would fail with TypeInitializationException.
        /// </summary>
        public static Guid WPD_FUNCTIONAL_CATEGORY_STORAGE = new Guid("23F05BBC-15DE-4C2A-A55B-A9AF5CE412EF");

        public static Guid WPD_CONTENT_TYPE_FOLDER = new Guid("27E2E392-A111-48E0-AB0C-E17705A05F85");
        public static Guid WPD_CONTENT_TYPE_IMAGE = new Guid("EF2107D5-A52A-4243-A26B-62D4176D7603");
        public static Guid WPD_CONTENT_TYPE_AUDIO = new Guid("4AD2C85E-5E2D-45E5-8864-4F229E3C6CF0");
        public static Guid WPD_CONTENT_TYPE_PLAYLIST = new Guid("1A33F7E4-AF13-48F5-994E-77369DFE04A3");

        /// <summary>
        /// Format maps each code to a distinct GUID, so comparing an object's format GUID with
        /// these fields gives the same result as comparing its code.
        /// </summary>
        public static Guid WPD_OBJECT_FORMAT_AIFF = Format(0x3007);
        public static Guid WPD_OBJECT_FORMAT_WAVE = Format(0x3008);
        public static Guid WPD_OBJECT_FORMAT_MP3 = Format(0x3009);
        public static Guid WPD_OBJECT_FORMAT_BMP = Format(0x3804);
        public static Guid WPD_OBJECT_FORMAT_GIF = Format(0x3807);
        public static Guid WPD_OBJECT_FORMAT_JFIF = Format(0x3808);
        public static Guid WPD_OBJECT_FORMAT_PNG = Format(0x380B);
        public static Guid WPD_OBJECT_FORMAT_WMA = Format(0xB901);
        public static Guid WPD_OBJECT_FORMAT_OGG = Format(0xB902);
        public static Guid WPD_OBJECT_FORMAT_AAC = Format(0xB903);
        public static Guid WPD_OBJECT_FORMAT_AUDIBLE = Format(0xB904);
        public static Guid WPD_OBJECT_FORMAT_FLAC = Format(0xB906);
        public static Guid WPD_OBJECT_FORMAT_MP4 = Format(0xB982);
        public static Guid WPD_OBJECT_FORMAT_MP2 = Format(0xB983);
        public static Guid WPD_OBJECT_FORMAT_M3UPLAYLIST = Format(0xBA11);
        /// <summary>
        /// It is not built through Format, so its first field does not follow the code-in-high-bits
        /// pattern of the entries above.
        /// </summary>
        public static Guid WPD_OBJECT_FORMAT_ICON = new Guid("077232ED-102C-4638-9C22-83F142BFC822");
    }

    /// <summary>
    /// The Portable Devices property keys the library names (the Windows SDK's values).
    /// </summary>
    public static class PortableDevicePKeys
    {
        /// <summary>
        /// Each key is built in a static initializer, so a malformed set string would make new Guid
        /// throw and leave every key in the class unusable.
        /// </summary>
        private static _tagpropertykey Key(string fmtid, uint pid)
        {
            _tagpropertykey key = new _tagpropertykey();
            key.fmtid = new Guid(fmtid);
            key.pid = pid;
            return key;
        }

        /// <summary>
        /// These are const, so Key can use them in the field initializers below whatever order the
        /// fields are declared in.
        /// </summary>
        private const string Objects = "EF6B490D-5CD8-437A-AFFC-DA8B60EE4A3C";
        private const string Media = "2ED8BA05-0AD3-42DC-B0D0-BC95AC396AC8";
        private const string Music = "B324F56A-DC5D-46E5-B6DF-D2EA414888C6";
        private const string Image = "63D64908-9FA1-479F-85BA-9952216447DB";
        private const string Client = "204D9F0C-2292-4080-9F42-40664E70F859";
        private const string Device = "26D4979A-E643-4626-9E2B-736DC0C92FDC";
        private const string Storage = "01A3057A-74D6-4E80-BEA7-DC4C212CE50A";

        /// <summary>
        /// A property is identified by its set and its number together. WPD_OBJECT_PARENT_ID is
        /// (Objects, 3) and WPD_MUSIC_ALBUM is (Music, 3), and Argon.getKeyName compares both
        /// parts, so equal numbers in different sets never collide.
        /// </summary>
        public static _tagpropertykey WPD_OBJECT_ID = Key(Objects, 2);
        public static _tagpropertykey WPD_OBJECT_PARENT_ID = Key(Objects, 3);
        public static _tagpropertykey WPD_OBJECT_NAME = Key(Objects, 4);
        public static _tagpropertykey WPD_OBJECT_PERSISTENT_UNIQUE_ID = Key(Objects, 5);
        public static _tagpropertykey WPD_OBJECT_FORMAT = Key(Objects, 6);
        public static _tagpropertykey WPD_OBJECT_CONTENT_TYPE = Key(Objects, 7);
        public static _tagpropertykey WPD_OBJECT_SIZE = Key(Objects, 11);
        public static _tagpropertykey WPD_OBJECT_ORIGINAL_FILE_NAME = Key(Objects, 12);
        /// <summary>
        /// This key is not in Argon's keyNames, and neither is WPD_OBJECT_ID. getKeyName therefore
        /// returns it as the set GUID in braces, a slash and 14.
        /// </summary>
        public static _tagpropertykey WPD_OBJECT_REFERENCES = Key(Objects, 14);

        public static _tagpropertykey WPD_MEDIA_TOTAL_BITRATE = Key(Media, 2);
        public static _tagpropertykey WPD_MEDIA_USE_COUNT = Key(Media, 6);
        public static _tagpropertykey WPD_MEDIA_SUB_TITLE = Key(Media, 13);
        public static _tagpropertykey WPD_MEDIA_RELEASE_DATE = Key(Media, 14);
        public static _tagpropertykey WPD_MEDIA_SAMPLE_RATE = Key(Media, 15);
        public static _tagpropertykey WPD_MEDIA_STAR_RATING = Key(Media, 16);
        public static _tagpropertykey WPD_MEDIA_TITLE = Key(Media, 18);
        public static _tagpropertykey WPD_MEDIA_DURATION = Key(Media, 19);
        public static _tagpropertykey WPD_MEDIA_WIDTH = Key(Media, 22);
        public static _tagpropertykey WPD_MEDIA_HEIGHT = Key(Media, 23);
        public static _tagpropertykey WPD_MEDIA_ARTIST = Key(Media, 24);
        public static _tagpropertykey WPD_MEDIA_ALBUM_ARTIST = Key(Media, 25);
        public static _tagpropertykey WPD_MEDIA_DESCRIPTION = Key(Media, 31);
        public static _tagpropertykey WPD_MEDIA_GENRE = Key(Media, 32);

        public static _tagpropertykey WPD_MUSIC_ALBUM = Key(Music, 3);
        public static _tagpropertykey WPD_MUSIC_TRACK = Key(Music, 4);

        public static _tagpropertykey WPD_IMAGE_BITDEPTH = Key(Image, 3);

        public static _tagpropertykey WPD_CLIENT_NAME = Key(Client, 2);
        public static _tagpropertykey WPD_CLIENT_MAJOR_VERSION = Key(Client, 3);
        public static _tagpropertykey WPD_CLIENT_MINOR_VERSION = Key(Client, 4);

        public static _tagpropertykey WPD_DEVICE_POWER_LEVEL = Key(Device, 4);
        public static _tagpropertykey WPD_DEVICE_MANUFACTURER = Key(Device, 7);
        public static _tagpropertykey WPD_DEVICE_MODEL = Key(Device, 8);
        public static _tagpropertykey WPD_DEVICE_SERIAL_NUMBER = Key(Device, 9);
        public static _tagpropertykey WPD_DEVICE_FRIENDLY_NAME = Key(Device, 12);

        public static _tagpropertykey WPD_STORAGE_FILE_SYSTEM_TYPE = Key(Storage, 3);
        public static _tagpropertykey WPD_STORAGE_CAPACITY = Key(Storage, 4);
        public static _tagpropertykey WPD_STORAGE_FREE_SPACE_IN_BYTES = Key(Storage, 5);

        /// <summary>
        /// Unlike the grouped sets above, its set string is given inline, and its property number
        /// is 0.
        /// </summary>
        public static _tagpropertykey WPD_RESOURCE_DEFAULT = Key("E81E79BE-34F0-41BF-B53F-F1A06AE87842", 0);
    }
}
