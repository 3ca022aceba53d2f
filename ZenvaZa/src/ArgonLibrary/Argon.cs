using System;
using System.Collections.Generic;
using PortableDeviceApiLib;

namespace ArgonLibrary
{
    /// <summary>
    /// Reaches portable devices by their id and names their properties.
    /// </summary>
    public class Argon
    {
        /// <summary>
        /// The names that getProperties files the library's properties under.
        /// </summary>
        private static readonly KeyValuePair<_tagpropertykey, string>[] keyNames = {
            Name(PortableDevicePKeys.WPD_MEDIA_TITLE, ArgonConstants.OBJECT_TITLE),
            Name(PortableDevicePKeys.WPD_MEDIA_ARTIST, ArgonConstants.OBJECT_ARTIST),
            Name(PortableDevicePKeys.WPD_MUSIC_ALBUM, ArgonConstants.OBJECT_ALBUM),
            Name(PortableDevicePKeys.WPD_OBJECT_NAME, ArgonConstants.OBJECT_NAME),
            Name(PortableDevicePKeys.WPD_OBJECT_PERSISTENT_UNIQUE_ID, ArgonConstants.OBJECT_PERSISTENT_ID),
            Name(PortableDevicePKeys.WPD_OBJECT_ORIGINAL_FILE_NAME, ArgonConstants.OBJECT_FILENAME),
            Name(PortableDevicePKeys.WPD_OBJECT_PARENT_ID, ArgonConstants.OBJECT_PARENT_ID),
            Name(PortableDevicePKeys.WPD_OBJECT_CONTENT_TYPE, ArgonConstants.OBJECT_CONTENT_TYPE),
            Name(PortableDevicePKeys.WPD_OBJECT_FORMAT, ArgonConstants.OBJECT_FORMAT),
            Name(PortableDevicePKeys.WPD_MUSIC_TRACK, ArgonConstants.OBJECT_TRACK),
            Name(PortableDevicePKeys.WPD_MEDIA_DURATION, ArgonConstants.OBJECT_DURATION),
            Name(PortableDevicePKeys.WPD_MEDIA_USE_COUNT, ArgonConstants.OBJECT_PLAY_COUNT),
            Name(PortableDevicePKeys.WPD_OBJECT_SIZE, ArgonConstants.OBJECT_SIZE),
            Name(PortableDevicePKeys.WPD_DEVICE_FRIENDLY_NAME, ArgonConstants.DEVICE_FRIENDLY_NAME),
            Name(PortableDevicePKeys.WPD_DEVICE_MODEL, ArgonConstants.DEVICE_MODEL),
            Name(PortableDevicePKeys.WPD_DEVICE_MANUFACTURER, ArgonConstants.DEVICE_MANUFACTURER),
            Name(PortableDevicePKeys.WPD_DEVICE_SERIAL_NUMBER, ArgonConstants.DEVICE_SERIAL_NUMBER),
            Name(PortableDevicePKeys.WPD_DEVICE_POWER_LEVEL, ArgonConstants.DEVICE_BATTERY_LEVEL),
            Name(PortableDevicePKeys.WPD_STORAGE_CAPACITY, ArgonConstants.STORAGE_CAPACITY),
            Name(PortableDevicePKeys.WPD_STORAGE_FREE_SPACE_IN_BYTES, ArgonConstants.STORAGE_FREE_SPACE),
            Name(PortableDevicePKeys.WPD_STORAGE_FILE_SYSTEM_TYPE, ArgonConstants.STORAGE_FILE_SYSTEM_TYPE) };

        private static KeyValuePair<_tagpropertykey, string> Name(_tagpropertykey key, string name)
        {
            return new KeyValuePair<_tagpropertykey, string>(key, name);
        }

        /// <summary>
        /// The devices added so far.
        /// </summary>
        private List<ArgonDevice> devices = new List<ArgonDevice>();

        /// <summary>
        /// Connects the device with this id and returns every device added so far, the new one
        /// last; an empty list when it can't be reached.
        /// </summary>
        public List<ArgonDevice> AddDeviceByKnownID(string deviceID)
        {
            try
            {
                devices.Add(new ArgonDevice(this, deviceID, null));
            }
            catch (Exception)
            {
                return new List<ArgonDevice>();
            }
            return new List<ArgonDevice>(devices);
        }

        /// <summary>
        /// The name of a property: one of ArgonConstants' names, else its set and number
        /// ("{fmtid}/pid").
        /// </summary>
        public string getKeyName(uint pid, Guid fmtid)
        {
            foreach (KeyValuePair<_tagpropertykey, string> keyName in keyNames)
            {
                if (keyName.Key.pid == pid && keyName.Key.fmtid == fmtid)
                    return keyName.Value;
            }
            return "{" + fmtid + "}/" + pid;
        }
    }
}
