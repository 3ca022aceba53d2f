using System;
using System.Runtime.InteropServices;

namespace ArgonLibrary
{
    /// <summary>
    /// The names under which ArgonDevice.getProperties files properties, the device's well-known
    /// object names, the client's name and version, and the PROPVARIANT the library reads.
    /// </summary>
    public static class ArgonConstants
    {
        public const string OBJECT_TITLE = "Title";
        public const string OBJECT_ARTIST = "Artist";
        public const string OBJECT_ALBUM = "Album";
        public const string OBJECT_NAME = "Name";
        public const string OBJECT_PERSISTENT_ID = "PersistentId";
        public const string OBJECT_FILENAME = "Filename";
        public const string OBJECT_PARENT_ID = "ParentId";
        public const string OBJECT_CONTENT_TYPE = "ContentType";
        public const string OBJECT_FORMAT = "Format";
        public const string OBJECT_TRACK = "Track";
        public const string OBJECT_DURATION = "Duration";
        public const string OBJECT_PLAY_COUNT = "PlayCount";
        public const string OBJECT_SIZE = "Size";

        public const string DEVICE_FRIENDLY_NAME = "FriendlyName";
        public const string DEVICE_MODEL = "Model";
        public const string DEVICE_MANUFACTURER = "Manufacturer";
        public const string DEVICE_SERIAL_NUMBER = "SerialNumber";
        public const string DEVICE_BATTERY_LEVEL = "BatteryLevel";

        public const string STORAGE_CAPACITY = "Capacity";
        public const string STORAGE_FREE_SPACE = "FreeSpace";
        public const string STORAGE_FILE_SYSTEM_TYPE = "FileSystem";

        /// <summary>
        /// The device object's id; DEVICE_ICON and DEVICE_LOGO name the player's icon and logo
        /// files ("DevIcon.fil").
        /// </summary>
        public const string DEVICE = "DEVICE";
        public const string DEVICE_ICON = "DevIcon";
        public const string DEVICE_LOGO = "DevLogo";

        /// <summary>
        /// The player's playlist format (MTP's abstract audio/video playlist, 0xBA05).
        /// </summary>
        public static Guid WPD_OBJECT_FORMAT_ZENPLAYLIST = new Guid(0xBA050000, 0xAE6C, 0x4804, 0x98, 0xBA, 0xC5, 0x7B, 0x46, 0x96, 0x5F, 0xE7);

        public const string Argon_CLIENT_NAME = "Argon";
        public const float Argon_MAJOR_VERSION = 1;
        public const float Argon_MINOR_VERSION = 0;

        public const int VT_R4 = 4;
        public const int VT_DATE = 7;
        public const int VT_BOOL = 11;
        public const int VT_UI4 = 19;
        public const int VT_UI8 = 21;
        public const int VT_UINT = 23;
        public const int VT_LPWSTR = 31;
        public const int VT_CLSID = 72;

        /// <summary>
        /// A PROPVARIANT: the type, then at offset 8 the value, or a pointer to it (strings, GUIDs).
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 24)]
        public struct PropVariant
        {
            [FieldOffset(0)] public short variantType;
            [FieldOffset(8)] public IntPtr pointerValue;
            [FieldOffset(8)] public uint byteValue;
            [FieldOffset(8)] public long longValue;
            [FieldOffset(8)] public double dateValue;
            [FieldOffset(8)] public short boolValue;
        }
    }
}
