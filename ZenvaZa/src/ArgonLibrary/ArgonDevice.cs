/*
 * Wraps one Windows Portable Devices device, opened by its ID, and keeps an in-memory map of the
 * objects found on it. The main constructor opens a session. It then reads the storage list, the
 * device and first-storage properties, and the supported audio and image formats, and this order
 * matters. startEnumerate fills the shared objects dictionary, which getDeviceIcon, the playlist
 * lookup, history files, listAllIds and getObject all read later. Transfer methods push local
 * files to the device or pull objects from it through WPD resource streams, and other methods
 * rename, delete, or create folders and playlists. Serialization keeps only identity fields and
 * the enumerated objects, so a deserialized instance has no open device.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.IO;


using PortableDeviceApiLib;
namespace ArgonLibrary
{
    /// <summary>
    /// Serializable through ISerializable: GetObjectData writes the fields and the deserialization
    /// constructor reads them back under the same key names.
    /// </summary>
    [Serializable]
    [ComVisibleAttribute(false)]
    public class ArgonDevice : ISerializable
    {
        /// <summary>
        /// Set by GetStorageCapabilities to true only when the device lists WPD_MEDIA_USE_COUNT
        /// among the properties it supports for MP3 objects.
        /// </summary>
        private bool supportsPlaycounter = false;
        /// <summary>
        /// GetStorageCapabilities resets this to false, and deleteObject does not consult it.
        /// </summary>
        private bool supportsRecursiveDelete = false;
        public bool SupportsPlayCounter
        {
            get { return supportsPlaycounter; }
        }
        /// <summary>
        /// COM session opened by connect and closed by disconnectDevice; it stays null on an
        /// instance built by the deserialization constructor.
        /// </summary>
        private PortableDeviceClass device;
        /// <summary>
        /// Its getKeyName turns each property key into the Hashtable key used by getProperties; the
        /// deserialization constructor leaves it null, so setArgon must supply it before
        /// getProperties is used.
        /// </summary>
        private Argon Argon;

        private string id;                          // Holds the ID of the device

        private string friendlyName;                // Holds friendly name of the device
        private string model;                       // Holds the device model
        private string manufacturer;                // Holds the manufacturer of the device
        /// <summary>
        /// Filled by updateProperties and used as the per-device folder name for history files in
        /// saveObjectIds and compareCurrentWithHistory.
        /// </summary>
        private string serialNumber;
        /// <summary>
        /// File system type string read from the first storage's properties.
        /// </summary>
        private string deviceFS;

        /// <summary>
        /// Falls back to 100 when updateProperties cannot read a uint battery value.
        /// </summary>
        private int batteryLevel;
        /// <summary>
        /// Capacity and free space are stored in units of 1024 bytes, truncated to uint by
        /// updateProperties.
        /// </summary>
        private uint deviceCapacity = 0;
        private uint deviceFreeSpace = 0;

        /// <summary>
        /// Reset to 0 at the start of each enumeration.
        /// </summary>
        private int currentProgress = 0;

        /// <summary>
        /// Starts as "" in the main constructor, and hasPlaylistFolder treats "" as no playlist
        /// folder.
        /// </summary>
        private string playlistId;

        /// <summary>
        /// Depth limit for enumerate: -1 means no limit, otherwise a child is visited only while
        /// the parent's level is below this value.
        /// </summary>
        private int maxIterationLevel;

        /// <summary>
        /// Object IDs of the storage functional objects; index 0 is used as the default storage by
        /// the constructor and getDeviceIcon, and an entry stays null when its variant is not a
        /// wide string.
        /// </summary>
        private string[] storageNames;
        /// <summary>
        /// Short names such as "MP3" or "Unknown: &lt;guid&gt;"; an entry stays null when the
        /// device reports a variant that is not a CLSID.
        /// </summary>
        private string[] supportedContentAudioFormats;
        private string[] supportedContentImageFormats;

        /// <summary>
        /// When false, enumerate keeps only audio, folders, device icon and logo files, and images;
        /// when true it keeps every object it can build.
        /// </summary>
        private bool fetchAllObjects;
        public bool FetchAllObjects
        {
            get { return fetchAllObjects; }
            set { fetchAllObjects = value; }
        }


        // For logging
        private IBradevexNotificationObject internalNotificationObject;
        /// <summary>
        /// Full path of the .ico written by the last getDeviceIcon call, or empty when that call
        /// found no icon.
        /// </summary>
        private string _lastIconName;
        /// <summary>
        /// Shared with every ArgonObject built during enumeration; AddToLog writes nothing while it
        /// is null.
        /// </summary>
        private StreamWriter _logger;

        /// <summary>
        /// Copy of objects.Count taken after enumeration or deserialization; later changes to the
        /// device do not update it.
        /// </summary>
        private int objectCount;
        /// <summary>
        /// Enumerated objects keyed by WPD object ID; startEnumerate replaces the whole dictionary,
        /// so earlier results are dropped.
        /// </summary>
        private Dictionary<string, ArgonObject> objects;
        #region debug help
        /// <summary>
        /// Echoes to the console and writes to the log only when a logger is set; empty text adds
        /// no log line but still flushes the writer.
        /// </summary>
        private void AddToLog(string atext)
        {
            if (_logger != null)
            {
                Console.WriteLine(atext);
                if (atext != string.Empty)
                {
                    _logger.WriteLine("ArgonDevice::" + atext);
                }
                _logger.Flush();
            }

        }
        #endregion
        #region properties
        /// <summary>
        /// The object set here gets NotifyClient calls with bytes written so far and total file
        /// length during TransferContentToDevice; null turns progress reports off.
        /// </summary>
        public void setNotificationObject(IBradevexNotificationObject theObject)
        {
            internalNotificationObject = theObject;
        }
        public string lastIconName
        {
            get { return _lastIconName; }
        }
        public StreamWriter Logger
        {
            get { return _logger; }
            set { _logger = value; }
        }
        #endregion

        #region device icon
        /// <summary>
        /// Re-enumerates the first storage and its direct children, which replaces the objects
        /// dictionary as a side effect. It downloads the first file named DEVICE_ICON + ".fil" into
        /// destinationPath and renames it to DEVICE_ICON + deviceIndex + ".ico". For example,
        /// deviceIndex 2 gives DEVICE_ICON + "2.ico". destinationPath is joined by plain
        /// concatenation, so it must end with a path separator.
        /// </summary>
        public bool getDeviceIcon(string destinationPath, int deviceIndex)
        {
            _lastIconName = String.Empty;
            bool retval = false;
            // Start level 0 and limit 1: the storage object sits at level 0 and its children at
            // level 1 are visited, but nothing below them.
            startEnumerate(storageNames[0], 0, 1);
            List<ArgonObject> objects = dictionaryToList();
            foreach (ArgonObject theObject in objects)
            {
                if (theObject.getFilename().Equals(ArgonConstants.DEVICE_ICON + ".fil"))
                {
                    retval = true;

                    // This is the exact path TransferContentFromDevice writes to: the destination
                    // folder plus the object's file name.
                    string sourcefile = destinationPath + ArgonConstants.DEVICE_ICON + ".fil";
                    string destinationfile = destinationPath + ArgonConstants.DEVICE_ICON + deviceIndex.ToString() + ".ico";
                    // Stale copies are removed first; MoveTo throws if the destination file
                    // already exists.
                    if (File.Exists(sourcefile))
                    {
                        File.Delete(sourcefile);
                    }
                    if (File.Exists(destinationfile))
                    {
                        File.Delete(destinationfile);
                    }
                    TransferContentFromDevice(theObject, destinationPath);
                    FileInfo f = new FileInfo(sourcefile);
                    f.MoveTo(destinationfile);
                    _lastIconName = destinationfile;
                    // Only the first matching object is used.
                    break;
                }
            }
            return retval;
        }
        #endregion

        #region constructors & destructors
        /// <summary>
        /// The steps depend on each other: connect opens the device that the capability calls use,
        /// and GetStorageCapabilities must fill storageNames before updateProperties reads
        /// storageNames[0]. A device with no storage makes storageNames[0] throw
        /// IndexOutOfRangeException. COM failures propagate out of the constructor, and the objects
        /// dictionary stays empty until startEnumerate runs.
        /// </summary>
        public ArgonDevice(Argon Argon, string deviceId, StreamWriter logger)
        {
            this.Argon = Argon;
            this.id = deviceId;
            this._logger = logger;
            AddToLog("DeviceID: " + deviceId);
            this.objects = new Dictionary<string, ArgonObject>();
            objectCount = 0;
            playlistId = "";
            // Basic device functions
            this.connect();
            AddToLog("GetStorageCapabilities");
            this.GetStorageCapabilities();
            AddToLog("updateProperties: " + storageNames[0]);
            this.updateProperties(storageNames[0]);
            AddToLog("GetSupportedContentTypes");
            this.GetSupportedContentTypes();
        }
        /// <summary>
        /// Rebuilds the identity fields and the object map from the keys written by GetObjectData.
        /// Fields not read here keep their defaults: device, Argon, storageNames, the format
        /// arrays, the logger and playlistId are null.
        /// </summary>
        public ArgonDevice(SerializationInfo info, StreamingContext ctxt)
        {
            id = (string)info.GetValue("id", typeof(string));
            friendlyName = (string)info.GetValue("friendlyName", typeof(string));
            model = (string)info.GetValue("model", typeof(string));
            manufacturer = (string)info.GetValue("manufacturer", typeof(string));
            serialNumber = (string)info.GetValue("serialNumber", typeof(string));
            batteryLevel = (int)info.GetValue("batteryLevel", typeof(int));
            int max = (int)info.GetValue("count", typeof(int));
            objects = new Dictionary<string, ArgonObject>();
            for (int n=0 ; n<max ; n++)
            {
                // Each ArgonObject reads its own data from info at position n, matching the index
                // GetObjectData gave it; Dictionary.Add throws ArgumentException if two entries
                // share an ID.
                ArgonObject theObject = new ArgonObject(this, info, n);
                objects.Add(theObject.getId(), theObject);
            }
            objectCount = objects.Values.Count;
        }
        /// <summary>
        /// Closes the session opened by connect; the field is not cleared, so the null check in
        /// getProperties does not detect a closed device.
        /// </summary>
        public void disconnectDevice()
        {
            device.Close();
        }
        #endregion

        #region Storage public functions
        /// <summary>
        /// These format and storage accessors throw IndexOutOfRangeException for a bad index and
        /// NullReferenceException on a deserialized instance, where the arrays were never filled.
        /// </summary>
        public int getSupportedAudioFormatCount()
        {
            return supportedContentAudioFormats.Length;
        }
        public string getSupportedAudioFormatName(int theIndex)
        {
            return supportedContentAudioFormats[theIndex];
        }

        public int getSupportedImageFormatCount()
        {
            return supportedContentImageFormats.Length;
        }
        public string getSupportedImageFormatName(int theIndex)
        {
            return supportedContentImageFormats[theIndex];
        }

        public int getStorageCount()
        {
            return storageNames.Length;
        }
        public string getStorageName(int theIndex)
        {
            return storageNames[theIndex];
        }
        /// <summary>
        /// Count from the last enumeration or deserialization, not a live count.
        /// </summary>
        public int getObjectCount()
        {
            return objectCount;
        }

        #endregion


        /// <summary>
        /// Replaces the object whose getKeyName getProperties relies on; needed after
        /// deserialization, where it is null.
        /// </summary>
        public void setArgon(Argon Argon)
        {
            this.Argon = Argon;
        }

        public string getPlaylistId()
        {
            return playlistId;
        }

        /// <summary>
        /// Returns false only for the empty string; on a deserialized instance playlistId is null,
        /// and Equals on it throws NullReferenceException.
        /// </summary>
        public bool hasPlaylistFolder()
        {
            if (playlistId.Equals(""))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Writes "count" and then hands each object its position n in dictionary enumeration
        /// order, so the constructor can read positions 0 through count - 1 back.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // We'll add the primitive values in our object
            info.AddValue("id", id);
            info.AddValue("friendlyName", friendlyName);
            info.AddValue("model", model);
            info.AddValue("manufacturer", manufacturer);
            info.AddValue("serialNumber", serialNumber);
            info.AddValue("batteryLevel", batteryLevel);
            info.AddValue("count", objects.Count);
            int n = 0;
            foreach (KeyValuePair<string, ArgonObject> item in objects)
            {
                ArgonObject theObject = item.Value;
                theObject.serializeObject(info, n++);
            }
        }
        // Device capabilities

        private void GetStorageCapabilities()
        {
            // Collects the IDs of all storage functional objects. It then checks whether MP3
            // objects support a use-count property, which decides SupportsPlayCounter.
            IPortableDeviceCapabilities deviceCapability;
            this.device.Capabilities(out deviceCapability);

            IPortableDevicePropVariantCollection storageObjectIds;
            // WPD_FUNCTIONAL_CATEGORY_STORAGE limits the result to storage functional objects.
            deviceCapability.GetFunctionalObjects(ref PortableDeviceGuids.WPD_FUNCTIONAL_CATEGORY_STORAGE, out storageObjectIds);
            uint numberOfStorages = 0;
            storageObjectIds.GetCount(ref numberOfStorages);
            storageNames = new string[numberOfStorages];
            for (uint n = 0; n < numberOfStorages; n++)
            {
                PortableDeviceApiLib.tag_inner_PROPVARIANT propVar = new PortableDeviceApiLib.tag_inner_PROPVARIANT();
                storageObjectIds.GetAt(n, ref propVar);
                // The interop PROPVARIANT struct does not expose its type tag or payload, so it is
                // copied into unmanaged memory and read back as ArgonConstants.PropVariant; the
                // temporary block is freed right after. The same pattern recurs wherever a variant
                // is read in this class.
                IntPtr pptr = Marshal.AllocHGlobal(Marshal.SizeOf(propVar));
                Marshal.StructureToPtr(propVar, pptr, false);
                ArgonConstants.PropVariant pVariant = (ArgonConstants.PropVariant)Marshal.PtrToStructure(pptr, typeof(ArgonConstants.PropVariant));
                Marshal.FreeHGlobal(pptr);
                // Only wide-string variants become names; any other type leaves the entry null.
                if (pVariant.variantType == ArgonConstants.VT_LPWSTR)
                {
                    storageNames[n] = Marshal.PtrToStringUni(pVariant.pointerValue);
                }
            }


            // Property keys the device supports for objects in MP3 format.
            IPortableDeviceKeyCollection keys;
            uint count;
            deviceCapability.GetSupportedFormatProperties(
               ref PortableDeviceGuids.WPD_OBJECT_FORMAT_MP3, out keys);

            supportsPlaycounter = false;
            count = 0;
            keys.GetCount(ref count);
            for (uint n = 0 ; n<count ; n++)
            {
                _tagpropertykey _pkey = new _tagpropertykey();
                keys.GetAt(n, ref _pkey);
                // A property key is identified by its fmtid and its pid together, so both must
                // match.
                if (_pkey.fmtid.Equals(PortableDevicePKeys.
                  WPD_MEDIA_USE_COUNT.fmtid) && _pkey.pid == PortableDevicePKeys.WPD_MEDIA_USE_COUNT.pid)
                {
                    supportsPlaycounter = true;
                }
            }
            supportsRecursiveDelete = false;
        }



        private void GetSupportedContentTypes()

        {

            // Lists the object formats the device accepts for audio content and then for image
            // content. Each format GUID is mapped to a short name, or to "Unknown: " plus the GUID
            // string when it is not recognised.
            IPortableDeviceCapabilities deviceCapability;

            this.device.Capabilities(out deviceCapability);

            IPortableDevicePropVariantCollection contentType;

            // The first call fills contentType with the audio formats, and the same variable is
            // reused for the image query.
            deviceCapability.GetSupportedFormats(ref PortableDeviceGuids.WPD_CONTENT_TYPE_AUDIO, out contentType);
            uint numberOfTypes = 0;

            contentType.GetCount(ref numberOfTypes);
            supportedContentAudioFormats = new string[numberOfTypes];
            for (uint n=0; n<numberOfTypes ; n++)
            {
                tag_inner_PROPVARIANT propVar = new tag_inner_PROPVARIANT();
                contentType.GetAt(n, ref propVar);
                IntPtr pptr = Marshal.AllocHGlobal(Marshal.SizeOf(propVar));
                Marshal.StructureToPtr(propVar, pptr, false);
                ArgonConstants.PropVariant pVariant = (ArgonConstants.PropVariant)Marshal.PtrToStructure(pptr, typeof(ArgonConstants.PropVariant));
                Marshal.FreeHGlobal(pptr);
                // Format entries are CLSID variants whose pointer field points at the GUID in
                // memory.
                if (pVariant.variantType == ArgonConstants.VT_CLSID)
                {
                    Guid g = (Guid)Marshal.PtrToStructure(pVariant.pointerValue, typeof(Guid));
                    string gstr = g.ToString();
                     // Both sides go through Guid.ToString, so the comparison is between strings
                     // in the same format.
                     if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_AAC.ToString()))
                    {
                        supportedContentAudioFormats[n] = "AAC";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_AIFF.ToString()))
                    {
                        supportedContentAudioFormats[n] = "AIFF";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_AUDIBLE.ToString()))
                    {
                        supportedContentAudioFormats[n] = "AUDIBLE";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_FLAC.ToString()))
                    {
                        supportedContentAudioFormats[n] = "FLAC";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_M3UPLAYLIST.ToString()))
                    {
                        // Every format reported under the audio content type is listed, playlist
                        // formats included.
                        supportedContentAudioFormats[n] = "M3U";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_MP2.ToString()))
                    {
                        supportedContentAudioFormats[n] = "MP2";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_MP3.ToString()))
                    {
                        supportedContentAudioFormats[n] = "MP3";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_MP4.ToString()))
                    {
                        supportedContentAudioFormats[n] = "MP4";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_OGG.ToString()))
                    {
                        supportedContentAudioFormats[n] = "OGG";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_WAVE.ToString()))
                    {
                        supportedContentAudioFormats[n] = "WAV";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_WMA.ToString()))
                    {
                        supportedContentAudioFormats[n] = "WMA";
                    }
                    else
                    {
                        // An unlisted format appears as "Unknown: " followed by the GUID in
                        // hyphenated lowercase form.
                        supportedContentAudioFormats[n] = "Unknown: " + gstr;
                    }
                }
            }


            // Same mapping as above, but for the formats reported under the image content type.
            deviceCapability.GetSupportedFormats(ref PortableDeviceGuids.WPD_CONTENT_TYPE_IMAGE, out contentType);

            numberOfTypes = 0;

            contentType.GetCount(ref numberOfTypes);
            supportedContentImageFormats = new string[numberOfTypes];
            for (uint n = 0; n < numberOfTypes; n++)
            {
                tag_inner_PROPVARIANT propVar = new tag_inner_PROPVARIANT();
                contentType.GetAt(n, ref propVar);
                IntPtr pptr = Marshal.AllocHGlobal(Marshal.SizeOf(propVar));
                Marshal.StructureToPtr(propVar, pptr, false);
                ArgonConstants.PropVariant pVariant = (ArgonConstants.PropVariant)Marshal.PtrToStructure(pptr, typeof(ArgonConstants.PropVariant));
                Marshal.FreeHGlobal(pptr);
                if (pVariant.variantType == ArgonConstants.VT_CLSID)
                {
                    Guid g = (Guid)Marshal.PtrToStructure(pVariant.pointerValue, typeof(Guid));
                    string gstr = g.ToString();
                    if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_BMP.ToString()))
                    {
                        supportedContentImageFormats[n] = "BMP";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_GIF.ToString()))
                    {
                        supportedContentImageFormats[n] = "GIF";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_ICON.ToString()))
                    {
                        supportedContentImageFormats[n] = "ICO";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_JFIF.ToString()))
                    {
                        supportedContentImageFormats[n] = "JPG";
                    }
                    else if (gstr.Equals(PortableDeviceGuids.WPD_OBJECT_FORMAT_PNG.ToString()))
                    {
                        supportedContentImageFormats[n] = "PNG";
                    }
                    else
                    {
                        supportedContentImageFormats[n] = "Unknown: " + gstr;
                    }
                }
            }
        }

        #region get/set
        /// <summary>
        /// Capacity in units of 1024 bytes, as computed by updateProperties.
        /// </summary>
        public uint getDeviceCapacity()
        {
            return deviceCapacity;
        }

        /// <summary>
        /// Free space in units of 1024 bytes; negative raw values were clamped to 0.
        /// </summary>
        public uint getDeviceFreeSpace()
        {
            return deviceFreeSpace;
        }

        public string getDeviceFileSystem()
        {
            return deviceFS;
        }

        public string getFriendlyName()
        {
            return friendlyName;
        }

        public string getModel()
        {
            return model;
        }

        public string getManufacturer()
        {
            return manufacturer;
        }
        public int getBatteryLevel()
        {
            return batteryLevel;
        }

        public string getSerialNumber()
        {
            return serialNumber;
        }

        public string getId()
        {
            return id;
        }
        #endregion

        /// <summary>
        /// Creates the device object and opens it by ID, passing client name and major/minor
        /// version as client information. Open throws a COM exception if the device cannot be
        /// opened.
        /// </summary>
        private void connect()
        {
            AddToLog("->Connect");
            device = new PortableDeviceApiLib.PortableDeviceClass();
            AddToLog("Device fetched");
            IPortableDeviceValues parameters = (IPortableDeviceValues) new PortableDeviceTypesLib.PortableDeviceValuesClass();
            _tagpropertykey key = PortableDevicePKeys.WPD_CLIENT_NAME;
            parameters.SetStringValue(ref key, ArgonConstants.Argon_CLIENT_NAME);
            key = PortableDevicePKeys.WPD_CLIENT_MAJOR_VERSION;
            parameters.SetFloatValue(ref key, ArgonConstants.Argon_MAJOR_VERSION);
            key = PortableDevicePKeys.WPD_CLIENT_MINOR_VERSION;
            parameters.SetFloatValue(ref key, ArgonConstants.Argon_MINOR_VERSION);

            AddToLog("Open Device");
            device.Open(this.id, parameters);
            AddToLog("Connect->");
        }
        /// <summary>
        /// Linear search over the last enumeration for an exact, case-sensitive file name match. It
        /// returns the first hit in dictionary order, or null when none matches.
        /// </summary>
        public string getPlaylistIdFromName(string name)
        {
            foreach (ArgonObject theObject in objects.Values)
            {
                if (theObject.getFilename().Equals(name))
                {
                    return theObject.getId();
                }
            }
            return null;
        }
        /// <summary>
        /// Sets both the display name and the original file name to newName in one SetValues call.
        /// The per-property results in savedValues are not examined, and the objects dictionary is
        /// not updated.
        /// </summary>
        public void renameObject(string objectId, string newName)
        {
            PortableDeviceClass device = this.device;
            IPortableDeviceContent content;
            device.Content(out content);
            IPortableDeviceProperties properties;
            content.Properties(out properties);
            IPortableDeviceValues valueCollection = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValuesClass();
            valueCollection.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_NAME, newName);
            valueCollection.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_ORIGINAL_FILE_NAME, newName);
            IPortableDeviceValues savedValues;
            properties.SetValues(objectId, valueCollection, out savedValues);
        }
        /// <summary>
        /// Deletes one object by ID. Each result variant that comes back as VT_BOOL is written to
        /// the log, and the deleted object stays in the objects dictionary until the next
        /// enumeration.
        /// </summary>
        public void deleteObject(string objectId)
        {
            PortableDeviceClass device = this.device;
            IPortableDeviceContent content;
            device.Content(out content);
            IPortableDevicePropVariantCollection objectCollection = (IPortableDevicePropVariantCollection)new PortableDeviceTypesLib.PortableDevicePropVariantCollectionClass();
            tag_inner_PROPVARIANT propVarObjId;
            // WPD Delete takes a collection of IDs, so the single ID is wrapped as a string
            // variant in a one-item collection.
            ArgonUtilities.StringToPropVariant(objectId, out propVarObjId);
            objectCollection.Add(ref propVarObjId);
            IPortableDevicePropVariantCollection results = (IPortableDevicePropVariantCollection)new PortableDeviceTypesLib.PortableDevicePropVariantCollectionClass();
            content.Delete(1, objectCollection, ref results);
            uint pdwResults = 0;
            results.GetCount(ref pdwResults);
            for (uint n = 0; n < pdwResults; n++)
            {
                tag_inner_PROPVARIANT propVar = new tag_inner_PROPVARIANT();
                results.GetAt(n, ref propVar);
                IntPtr pptr = Marshal.AllocHGlobal(Marshal.SizeOf(propVar));
                Marshal.StructureToPtr(propVar, pptr, false);
                ArgonConstants.PropVariant outVariant = (ArgonConstants.PropVariant)Marshal.PtrToStructure(pptr, typeof(ArgonConstants.PropVariant));
                Marshal.FreeHGlobal(pptr);
                if (outVariant.variantType == ArgonConstants.VT_BOOL)
                {
                    AddToLog(outVariant.boolValue.ToString());
                }
            }
        }
        /// <summary>
        /// Reads every property of one object into a Hashtable keyed by Argon.getKeyName. Strings
        /// map to string, dates to DateTime, UI4 to uint, UI8 and UINT to long, and CLSID to Guid;
        /// other variant types are only logged. It returns null when no device is open, and a
        /// duplicate key name makes Hashtable.Add throw ArgumentException.
        /// </summary>
        public Hashtable getProperties(string objectId)
        {
            AddToLog("\n\n->getProperties");
            Hashtable ret = new Hashtable();
            AddToLog("init content");
            if (this.device == null)
            {
                return null;
            }

            PortableDeviceClass device = this.device;
            IPortableDeviceContent content;
            device.Content(out content);
            AddToLog("get content");
            IPortableDeviceProperties properties;
            content.Properties(out properties);
            AddToLog("get properties");
            IPortableDeviceValues values;
            properties.GetValues(objectId, null, out values);
            AddToLog("get values");
            uint valueCount = 0;
            // If GetCount fails, the exception is logged, valueCount stays 0, and an empty table
            // is returned.
            try { values.GetCount(ref valueCount);}
            catch (Exception e) { AddToLog(string.Format("Exception: {0}\n\n{1}", e.Message, e.StackTrace));}
            AddToLog(string.Format("Property Count: {0}", valueCount));
            for (uint valueIndex = 0; valueIndex < valueCount; valueIndex++)
            {
                _tagpropertykey key = new _tagpropertykey();
                tag_inner_PROPVARIANT pv = new tag_inner_PROPVARIANT();

                values.GetAt(valueIndex, ref key, ref pv);

                IntPtr pptr = Marshal.AllocHGlobal(Marshal.SizeOf(pv));
                Marshal.StructureToPtr(pv, pptr, false);
                ArgonConstants.PropVariant outvalStrings = (ArgonConstants.PropVariant)Marshal.PtrToStructure(pptr, typeof(ArgonConstants.PropVariant));
                Marshal.FreeHGlobal(pptr);

                if (outvalStrings.variantType == ArgonConstants.VT_LPWSTR)
                {
                    ret.Add(Argon.getKeyName(key.pid, key.fmtid), Marshal.PtrToStringUni(outvalStrings.pointerValue));
                    AddToLog(string.Format("Property {0}", valueIndex) + " VT_LPWSTR count: " + ret.Count);
                }
                else if (outvalStrings.variantType == ArgonConstants.VT_DATE)
                {
                    // The value is an OLE Automation date: whole days since 30 Dec 1899 plus a
                    // fraction of a day, so 1.5 becomes 31 Dec 1899 at 12:00.
                    DateTime d = DateTime.FromOADate(outvalStrings.dateValue);
                    ret.Add(Argon.getKeyName(key.pid, key.fmtid), d);
                    AddToLog(string.Format("Property {0}", valueIndex) + " VT_DATE count: " + ret.Count);
                }
                else if (outvalStrings.variantType == ArgonConstants.VT_UI4)
                {
                     // Boxed as uint, which matters because updateProperties unboxes the battery
                     // level with a uint cast.
                     uint theValue = outvalStrings.byteValue;
                    ret.Add(Argon.getKeyName(key.pid, key.fmtid), theValue);
                    AddToLog(string.Format("Property {0}", valueIndex) + " VT_UI4 count: " + ret.Count);
                }
                else if (outvalStrings.variantType == ArgonConstants.VT_UI8)
                {
                    // Boxed as long, which is the type updateProperties unboxes for storage
                    // capacity and free space.
                    long theValue = outvalStrings.longValue;
                    ret.Add(Argon.getKeyName(key.pid, key.fmtid), theValue);
                    AddToLog(string.Format("Property {0}", valueIndex) + " VT_UI8 count: " + ret.Count);
                }
                else if (outvalStrings.variantType == ArgonConstants.VT_UINT)
                {
                    long theValue = outvalStrings.longValue;
                    ret.Add(Argon.getKeyName(key.pid, key.fmtid), theValue);
                    AddToLog(string.Format("Property {0}", valueIndex) + " VT_UINT count: " + ret.Count);
                }
                else if (outvalStrings.variantType == ArgonConstants.VT_CLSID)
                {
                    Guid theValue = (Guid)Marshal.PtrToStructure(outvalStrings.pointerValue, typeof(Guid));
                    ret.Add(Argon.getKeyName(key.pid, key.fmtid), theValue);
                    AddToLog(string.Format("Property {0}", valueIndex) + " VT_CLSID count: " + ret.Count);
                }
                else
                {
                    AddToLog(string.Format("Property {0}", valueIndex) + " VT_UNKONWN count: " + ret.Count);
                }
            }
            AddToLog("getProperties->");
            if (ret == null)
            {
                AddToLog("Output is NULl");
            }
            else
            {
                AddToLog("Output: " + ret.Count.ToString() + " entries");
            }
            return ret;
        }
        /// <summary>
        /// Struct Equals compares all fields, so both the fmtid and the pid must match.
        /// </summary>
        private bool PropKeyIs(_tagpropertykey sourceKey, _tagpropertykey destKey)
        {
            return sourceKey.Equals(destKey);
        }

        /// <summary>
        /// Reports false whenever GetValues throws for any reason, not only when the ID is missing.
        /// The Content and Properties calls sit outside the try, so a null device still throws.
        /// </summary>
        public bool objectExists(string objectId)
        {
            bool retval = true;
            PortableDeviceClass device = this.device;
            IPortableDeviceContent content;
            device.Content(out content);
            IPortableDeviceProperties properties;
            content.Properties(out properties);
            IPortableDeviceValues values;
            try
            {
                properties.GetValues(objectId, null, out values);
            }
            catch (Exception)
            {
                retval = false;
            }
            return retval;
        }
        /// <summary>
        /// Diagnostic dump that returns nothing and writes one tab-separated log line per property:
        /// index, type label, pid, fmtid, then the value. Output appears only when a logger is set.
        /// </summary>
        public void getPropertiesEx(string objectId)
        {
            PortableDeviceClass device = this.device;
            IPortableDeviceContent content;
            device.Content(out content);
            IPortableDeviceProperties properties;
            content.Properties(out properties);
            IPortableDeviceValues values;
            properties.GetValues(objectId, null, out values);
            uint valueCount = 0;
            values.GetCount(ref valueCount);
            for (uint valueIndex = 0; valueIndex < valueCount; valueIndex++)
            {
                _tagpropertykey key = new _tagpropertykey();
                tag_inner_PROPVARIANT pv = new tag_inner_PROPVARIANT();
                values.GetAt(valueIndex, ref key, ref pv);
                IntPtr pptr = Marshal.AllocHGlobal(Marshal.SizeOf(pv));
                Marshal.StructureToPtr(pv, pptr, false);
                ArgonConstants.PropVariant outvalStrings = (ArgonConstants.PropVariant)Marshal.PtrToStructure(pptr, typeof(ArgonConstants.PropVariant));
                Marshal.FreeHGlobal(pptr);
                if (outvalStrings.variantType == ArgonConstants.VT_LPWSTR)
                {
                    string outString = String.Format("{0}\tString\t{1}\t{2}\t{3}", 
                        valueIndex, key.pid, key.fmtid, 
                        Marshal.PtrToStringUni( outvalStrings.pointerValue));
                    AddToLog(outString);
                }
                else if (outvalStrings.variantType == ArgonConstants.VT_DATE)
                {
                    // The date is logged both as text and as its OLE Automation double, so the raw
                    // and readable forms can be compared.
                    DateTime date = DateTime.FromOADate(outvalStrings.dateValue);
                    double dateDbl = date.ToOADate();
                    string outString = String.Format("{0}\tDate\t{1}\t{2}\t{3}\t{4}", 
                        valueIndex, key.pid, key.fmtid,
                        date.ToString(), dateDbl.ToString());
                    AddToLog(outString);
                }
                else if (outvalStrings.variantType == ArgonConstants.VT_R4)
                {
                    // For VT_R4, the double read from the date field is what gets logged.
                    DateTime date = DateTime.FromOADate(outvalStrings.dateValue);
                    string outString = String.Format("{0}\tR4\t{1}\t{2}\t{3}",
                        valueIndex, key.pid, key.fmtid,
                        outvalStrings.dateValue.ToString());
                    AddToLog(outString);
                }
                else if (outvalStrings.variantType == ArgonConstants.VT_UI4)
                {
                    uint byteValue = outvalStrings.byteValue;
                    string outString = String.Format("{0}\tUI4\t{1}\t{2}\t{3}",
                        valueIndex, key.pid, key.fmtid,
                        byteValue.ToString());
                    AddToLog(outString);
                }
                else if (outvalStrings.variantType == ArgonConstants.VT_UI8)
                {
                    long longValue = outvalStrings.longValue;
                    string outString = String.Format("{0}\tUI8\t{1}\t{2}\t{3}",
                        valueIndex, key.pid, key.fmtid,
                        longValue.ToString());
                    AddToLog(outString);
                }
                else if (outvalStrings.variantType == ArgonConstants.VT_UINT)
                {
                    long longValue = outvalStrings.longValue;
                    string outString = String.Format("{0}\tUINT\t{1}\t{2}\t{3}",
                        valueIndex, key.pid, key.fmtid,
                        longValue.ToString());
                    AddToLog(outString);
                }
                else if (outvalStrings.variantType == ArgonConstants.VT_CLSID)
                {
                    Guid g = (Guid)Marshal.PtrToStructure(outvalStrings.pointerValue, typeof(System.Guid));
                    string outString = String.Format("{0}\tGUID\t{1}\t{2}\t{3}",
                        valueIndex, key.pid, key.fmtid,
                        g);
                    AddToLog(outString);
                }
                else
                {
                    // For unhandled types the numeric variant tag is logged, and any formatting
                    // failure is swallowed.
                    try
                    {
                        string outString = String.Format("{0}\tUnknown\t{1}\t{2}\t{3}",
                            valueIndex, key.pid, key.fmtid,
                            outvalStrings.variantType.ToString());
                        AddToLog(outString);
                    }
                    catch (Exception) { }
                }
            }
        }
        /// <summary>
        /// Works in two phases. Identity fields come from the "DEVICE" object, and capacity, free
        /// space and file system come from the given storage. Each identity field has its own try,
        /// so one failure does not block the others, while the storage phase is unguarded and its
        /// exceptions propagate.
        /// </summary>
        public void updateProperties(string storage)
        {
            AddToLog("->updateProperties");
            AddToLog("Storage: " + storage);
            Hashtable props = null;
            AddToLog("Calculate properties for DEVICE");
            // A failed device property read is only logged; props stays null, and each read below
            // then falls back to its default text.
            try
            {
                props = getProperties("DEVICE");
                AddToLog("Properties fetched for device");
            }
            catch (Exception e)
            {
                AddToLog("Exception fecthing properties: " + e.Message + " " + (e.InnerException != null ? e.InnerException.StackTrace : string.Empty));
            }
            if (props == null)
            {
                AddToLog("Properties is NULL");
            }
            else
            {
                AddToLog("Will iterate: " + props.Count + " properties");
            }
            try
            {
                AddToLog("Getting friendlyName");
                // Casting a missing Hashtable entry (null) to string does not throw, so the
                // fallback text is used only when props is null or the value is not a string.
                friendlyName = (string)props[ArgonConstants.DEVICE_FRIENDLY_NAME];
                AddToLog(friendlyName);
            }
            catch (Exception) { AddToLog("Could not get friendly name"); friendlyName = "Unknown device"; }
            try
            {
                AddToLog("Getting model");
                model = (string)props[ArgonConstants.DEVICE_MODEL];
                AddToLog(model);
            }
            catch (Exception) { AddToLog("Could not get model name"); model = "Unknown model"; }
            try
            {
                AddToLog("Getting manufacturer");
                manufacturer = (string)props[ArgonConstants.DEVICE_MANUFACTURER];
                AddToLog(manufacturer);
            }
            catch (Exception) { AddToLog("Could not get manufacturer name"); manufacturer = "Unknown manufacturer"; }
            try
            {
                AddToLog("Getting serialNumber");
                serialNumber = (string)props[ArgonConstants.DEVICE_SERIAL_NUMBER];
                AddToLog(serialNumber);
            }
            catch (Exception) { AddToLog("Could not get serialNumber name"); serialNumber = "Unknown serialNumber"; }
            uint level;
            try
            {
                AddToLog("Getting batteryLevel");
                // Unboxing needs a boxed uint exactly. A missing entry or a value of any other
                // boxed type throws, and batteryLevel falls back to 100.
                level = (uint)props[ArgonConstants.DEVICE_BATTERY_LEVEL];
                batteryLevel = (int)level;
                AddToLog(batteryLevel.ToString());
            }
            catch (Exception) { AddToLog("Could not get batLevel"); batteryLevel = 100; }

            AddToLog("Calculate properties for storage");
            if (props != null)
            {
                // The same Hashtable variable is reused for the storage properties.
                props.Clear();
            }
            // No try here: a failure reading the storage properties propagates to the caller, for
            // example the constructor.
            props = getProperties(storage);

            // The value must be a boxed long, which getProperties produces for UI8. For example,
            // 8,000,000,000 bytes divided by 1024 gives 7,812,500 stored units.
            long total = (long) props[ArgonConstants.STORAGE_CAPACITY];
            deviceCapacity = (uint)(total / 1024);
            total = (long)props[ArgonConstants.STORAGE_FREE_SPACE];
            // A negative value is clamped to 0, because the unchecked uint cast below would
            // otherwise wrap it into a large number.
            if (total < 0)
            {
                total = 0;
            }
            deviceFreeSpace = (uint)(total / 1024);
            deviceFS = (string)props[ArgonConstants.STORAGE_FILE_SYSTEM_TYPE];
            AddToLog("updateProperties->");
        }

        /// <summary>
        /// Starts from the DEVICE object with limit 0, so only that object itself is considered and
        /// none of its children are visited.
        /// </summary>
        public void startEnumerate()
        {
            startEnumerate(ArgonConstants.DEVICE, 0, 0);
        }
        /// <summary>
        /// Replaces the objects dictionary, records the depth limit that enumerate reads, and walks
        /// the tree from startObject. It refreshes objectCount at the end, and passing maxLevel -1
        /// walks the whole tree.
        /// </summary>
        public void startEnumerate(string startObject, int startLevel, int maxLevel)
        {
            AddToLog("Starting enumerator");
            currentProgress = 0;
            objects = new Dictionary<string, ArgonObject>();
            IPortableDeviceContent content;
            device.Content(out content);
            maxIterationLevel = maxLevel;
            enumerate(ref content, startObject, startLevel);
            objectCount = objects.Count;
        }

        /// <summary>
        /// Depth-first walk. parentId is the ID of the object being visited, and it is used both to
        /// build its ArgonObject and to list its children. An object that fails to build is logged
        /// and skipped, but its children are still walked.
        /// </summary>
        private void enumerate(ref IPortableDeviceContent content, string parentId, int currentLevel)
        {
             if (content != null)
             { 
            AddToLog(string.Format("->enumerate({0}, {1}, {2})", content.ToString(), parentId, currentLevel));
            ArgonObject theObject;
            try
            {
                theObject = new ArgonObject(this, parentId, currentLevel, _logger);
                AddToLog("object " + theObject.getId() + " fetched");
            }
            catch (Exception e)
            {
                AddToLog("Unable to fetch object");
                theObject = null;
                AddToLog(e.Message + " " +
                    e.StackTrace + " " +
                    (e.InnerException != null ? e.InnerException.StackTrace : string.Empty)
                    );
            }
            if (theObject != null)
            {
                AddToLog("mtpObject != null");
                // Filters in this order, and the first match adds the object: audio content type,
                // folder, file name containing DEVICE_ICON, file name containing DEVICE_LOGO,
                // image content type. Anything else is left out. A duplicate ID is caught and
                // logged in this branch, but it throws out of enumerate in the fetch-all branch
                // below.
                if (!fetchAllObjects)
                {
                    AddToLog("!fetchAllObjects");
                    try
                    {
                        if (theObject.getContentType().Equals(PortableDeviceGuids.WPD_CONTENT_TYPE_AUDIO.ToString()))
                        {
                            AddToLog("isAudio");
                            objects.Add(parentId, theObject);
                        }
                        else if (theObject.getIsFolder())
                        {
                            AddToLog("isFolder");
                            objects.Add(parentId, theObject);
                        }
                        else if (theObject.getFilename().Contains(ArgonConstants.DEVICE_ICON))
                        {
                            AddToLog("isDeviceIcon");
                            objects.Add(parentId, theObject);
                        }
                        else if (theObject.getFilename().Contains(ArgonConstants.DEVICE_LOGO))
                        {
                            AddToLog("isDeviceLogo");
                            objects.Add(parentId, theObject);
                        }
                        else if (theObject.getContentType().Equals(PortableDeviceGuids.WPD_CONTENT_TYPE_IMAGE.ToString()))
                        {
                            AddToLog("isImage");
                            objects.Add(parentId, theObject);
                        }
                    }
                    catch (Exception e)
                    {
                        AddToLog("Exception: " + e.Message + " " + e.StackTrace);
                    }
                }
                else
                {
                    AddToLog("fetchAllObjects");
                    objects.Add(parentId, theObject);
                }
            }

            IEnumPortableDeviceObjectIDs pEnum;
            // Flags 0 and a null filter list the direct children of parentId.
            content.EnumObjects(0, parentId, null, out pEnum);
            if (pEnum != null)
            {
                AddToLog("->Enumerate childs");
                uint fetched = 0;
                do
                {
                    string childId;
                    try
                    {
                        // Children are taken one at a time. The loop stops when the enumerator
                        // returns none, or after any exception, which sets fetched to 0.
                        pEnum.Next(1, out childId, ref fetched);
                        if ((fetched > 0) && (childId != string.Empty) && (childId != null))
                        {
                            // Example with start level 0 and limit 1: the root's children at level
                            // 1 are visited, but at level 1 the test 1 < 1 fails, so grandchildren
                            // are skipped. The child IDs are still read until the enumerator runs
                            // out.
                            if (maxIterationLevel == -1)
                            {
                                enumerate(ref content, childId, currentLevel + 1);
                            }
                            else if (currentLevel < maxIterationLevel)
                            {
                                enumerate(ref content, childId, currentLevel + 1);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        fetched = 0;
                        AddToLog(e.Message + " " +
                            e.StackTrace + " " +
                            e.InnerException
                            );
                    }
                } while (fetched > 0);
                AddToLog("Enumerate childs->");
            }
            else
            {
                AddToLog("pEnum = null");
            }
            AddToLog("enumerate()->");
            AddToLog("");
            }
            else
            {
                AddToLog(string.Format("->enumerate:null({0}, {1}, {2})", "null", parentId, currentLevel));
            }
        }
        /// <summary>
        /// IDs in dictionary enumeration order, taken from the last enumeration or deserialization.
        /// </summary>
        public string[] listAllIds()
        {
            string[] ret = new string[objects.Count];
            int i = 0;
            foreach (KeyValuePair<string, ArgonObject> item in objects)
            {
                ret[i] = item.Key;
                i++;
            }
            return ret;
        }
        /// <summary>
        /// Throws KeyNotFoundException for an ID that is not in the current map.
        /// </summary>
        public ArgonObject getObject(string objectId)
        {
            return objects[objectId];
        }
        /// <summary>
        /// Writes the persistent IDs of objects with track &gt;= 0 to a history file under
        /// directory\devices\&lt;serial number&gt;\history. The file name comes from
        /// date.ToString() in the current culture, with "/" replaced by "_" and ":" by "X", plus
        /// ".zhs". An existing file for the same date string is left as it is.
        /// </summary>
        public void saveObjectIds(DateTime date, string directory)
        {

            DirectoryInfo d = new DirectoryInfo(directory + "\\devices\\" + getSerialNumber() + "\\history");
            if (!d.Exists)
            {
                d.Create();
            }
            // compareCurrentWithHistory builds the same name the same way, so both must run under
            // the same culture for a given date to find its file.
            String s = date.ToString();
            s = s.Replace("/", "_");
            s = s.Replace(":", "X");
            FileInfo f = new FileInfo(directory + "\\devices\\" + getSerialNumber() + "\\history\\" + s + ".zhs");
            // The first snapshot for a given date string is kept, and later calls with the same
            // date write nothing.
            if (f.Exists)
            {
                return;
            }
            StreamWriter w = f.CreateText();
            foreach (ArgonObject theObject in objects.Values)
            {
                if (theObject.getTrack() >= 0)
                {
                    w.WriteLine(theObject.getPersistentId());
                }
            }
            w.Close();
        }
        /// <summary>
        /// Returns objects in the current map that were not in the snapshot for the given date.
        /// These are objects with track &gt;= 0, a file name not ending in ".alb" (any case), and a
        /// persistent ID absent from the file. A missing file throws, and so does a file with a
        /// repeated ID, because Dictionary.Add rejects duplicates.
        /// </summary>
        public List<ArgonObject> compareCurrentWithHistory(DateTime date, string directory)
        {
            Dictionary<string, ArgonObject> compare = new Dictionary<string, ArgonObject>();
            List<ArgonObject> retObjects = new List<ArgonObject>();
            String s = date.ToString();
            s = s.Replace("/", "_");
            s = s.Replace(":", "X");
            StreamReader r = File.OpenText(directory + "\\devices\\" + getSerialNumber() + "\\history\\" + s + ".zhs");
            string compareId;
            while ((compareId = r.ReadLine()) != null)
            {
                // Only the keys matter; the dictionary serves as a set for the ContainsKey lookups
                // below.
                compare.Add(compareId, null);
            }
            r.Close();

            foreach (ArgonObject theObject in objects.Values)
            {
                if (((!compare.ContainsKey(theObject.getPersistentId())) && (theObject.getTrack() >= 0)) && !(theObject.getFilename().ToLower().EndsWith(".alb")))
                    {
                        retObjects.Add(theObject);
                    
                }
            }
            return retObjects;
        }

        /// <summary>
        /// Copies the current values into a new list, so callers can iterate it while the map is
        /// replaced.
        /// </summary>
        public List<ArgonObject> dictionaryToList()
        {
            List<ArgonObject> dictObjects = new List<ArgonObject>();
            foreach (ArgonObject theObject in objects.Values)
            {
                dictObjects.Add(theObject);
            }
            return dictObjects;
        }

        /// <summary>
        /// Always sets audio content type, duration, sample rate and bitrate. Text fields are added
        /// only when non-null, and rating, play count and track number only when above 0.
        /// </summary>
        private void setAudioProperties(BradevexTransferObject transferObject, IPortableDeviceValues pValues)
        {
            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_CONTENT_TYPE, ref PortableDeviceGuids.WPD_CONTENT_TYPE_AUDIO);
            pValues.SetUnsignedLargeIntegerValue(ref PortableDevicePKeys.WPD_MEDIA_DURATION, (ulong)transferObject.Duration);
            pValues.SetUnsignedIntegerValue(ref PortableDevicePKeys.WPD_MEDIA_SAMPLE_RATE, transferObject.SampleRate);
            pValues.SetUnsignedIntegerValue(ref PortableDevicePKeys.WPD_MEDIA_TOTAL_BITRATE, transferObject.Bitrate);
            if (transferObject.Artist != null)
                pValues.SetStringValue(ref PortableDevicePKeys.WPD_MEDIA_ARTIST, transferObject.Artist);
            if (transferObject.AlbumArtist != null)
                pValues.SetStringValue(ref PortableDevicePKeys.WPD_MEDIA_ALBUM_ARTIST, transferObject.AlbumArtist);
            DateTime dt = transferObject.ReleaseYear;
            if (dt.Year > 0)
            {
                // No typed setter is used for dates, so a VT_DATE variant is built in the
                // ArgonConstants.PropVariant layout and copied into the interop struct through
                // unmanaged memory, the reverse of the read pattern.
                ArgonConstants.PropVariant outPropVar = new ArgonConstants.PropVariant();
                outPropVar.variantType = (short)ArgonConstants.VT_DATE;
                outPropVar.dateValue = transferObject.ReleaseYear.ToOADate();
                IntPtr pptr = Marshal.AllocHGlobal(Marshal.SizeOf(outPropVar));
                Marshal.StructureToPtr(outPropVar, pptr, false);
                tag_inner_PROPVARIANT pVar = (tag_inner_PROPVARIANT)Marshal.PtrToStructure(pptr, typeof(tag_inner_PROPVARIANT));
                Marshal.FreeHGlobal(pptr);
                pValues.SetValue(ref PortableDevicePKeys.WPD_MEDIA_RELEASE_DATE, ref pVar);
            }
            if (transferObject.Rating > 0)
            {
                pValues.SetUnsignedIntegerValue(ref PortableDevicePKeys.WPD_MEDIA_STAR_RATING, (uint)transferObject.Rating);
            }            
            // Runs after TransferContentToDevice has set the object name from the file name, so a
            // non-null title replaces that name.
            if (transferObject.Title != null)
            {
                pValues.SetStringValue(ref PortableDevicePKeys.WPD_MEDIA_TITLE, transferObject.Title);
                pValues.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_NAME, transferObject.Title);
            }
            if (transferObject.Subtitle != null)
                pValues.SetStringValue(ref PortableDevicePKeys.WPD_MEDIA_SUB_TITLE, transferObject.Subtitle);
            if (transferObject.PlayCounter > 0)
                pValues.SetUnsignedIntegerValue(ref PortableDevicePKeys.WPD_MEDIA_USE_COUNT, (uint)transferObject.PlayCounter);
            if (transferObject.Album != null)
                pValues.SetStringValue(ref PortableDevicePKeys.WPD_MUSIC_ALBUM, transferObject.Album);
            if (transferObject.Comment != null)
                pValues.SetStringValue(ref PortableDevicePKeys.WPD_MEDIA_DESCRIPTION, transferObject.Comment);
            if (transferObject.Genre != null)
                pValues.SetStringValue(ref PortableDevicePKeys.WPD_MEDIA_GENRE, transferObject.Genre);
            if (transferObject.TrackNumber > 0)
                pValues.SetUnsignedIntegerValue(ref PortableDevicePKeys.WPD_MUSIC_TRACK, (uint)transferObject.TrackNumber);
        }

        /// <summary>
        /// Image objects get content type, bit depth, height and width, with no optional fields.
        /// </summary>
        private void setImageProperties(BradevexTransferObject transferObject, IPortableDeviceValues pValues)
        {
            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_CONTENT_TYPE, ref PortableDeviceGuids.WPD_CONTENT_TYPE_IMAGE);
            pValues.SetUnsignedIntegerValue(ref PortableDevicePKeys.WPD_IMAGE_BITDEPTH, transferObject.BitDepth);
            pValues.SetUnsignedIntegerValue(ref PortableDevicePKeys.WPD_MEDIA_HEIGHT, transferObject.Height);
            pValues.SetUnsignedIntegerValue(ref PortableDevicePKeys.WPD_MEDIA_WIDTH, transferObject.Width);
        }

        /// <summary>
        /// Builds a property set: parent, size, original file name, and the name without extension.
        /// It adds type-specific properties and a format GUID, creates the object together with a
        /// data stream, then copies the file in chunks of the size the device asks for and commits.
        /// Audio and image formats not covered by the switches get no format property.
        /// </summary>
        public void TransferContentToDevice(string filename, string parentID, BradevexTransferObject transferObject)
        {
            //get interface of device
            PortableDeviceClass device = this.device;
            IPortableDeviceContent content;
            //get content interface
            device.Content(out content);
            IPortableDeviceResources pResources;
            //interface to transfer data
            content.Transfer(out pResources);
            IPortableDeviceValues pValues = (IPortableDeviceValues) new PortableDeviceTypesLib.PortableDeviceValuesClass();
            //set values like ID andd name in values collection
            FileInfo f = new FileInfo(filename);
            long size = f.Length;
            //needs to be set
            pValues.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_PARENT_ID, parentID);
            //set size of the file
            pValues.SetUnsignedLargeIntegerValue(ref PortableDevicePKeys.WPD_OBJECT_SIZE, (ulong)size);
            // The text after the last backslash, or the whole string when there is none; for
            // example, "music\song.mp3" gives "song.mp3".
            string theFilename = filename.Substring(filename.LastIndexOf("\\") + 1);
            pValues.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_ORIGINAL_FILE_NAME, theFilename);
            //set name of the object
            string theName = theFilename.Substring(0, theFilename.LastIndexOf("."));
            pValues.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_NAME, theName);


            switch (transferObject.TransferType)
            {
                case DataTransferTypes.ttAudio:
                    setAudioProperties(transferObject, pValues);
                    switch (transferObject.AudioFormat)
                    {
                        case AudioFormatTypes.aftFLAC:
                            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_FORMAT, ref PortableDeviceGuids.WPD_OBJECT_FORMAT_FLAC);
                            break;
                        case AudioFormatTypes.aftMP3:
                            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_FORMAT, ref PortableDeviceGuids.WPD_OBJECT_FORMAT_MP3);
                            break;
                        case AudioFormatTypes.aftMP4:
                            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_FORMAT, ref PortableDeviceGuids.WPD_OBJECT_FORMAT_MP4);
                            break;
                        case AudioFormatTypes.aftOGG:
                            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_FORMAT, ref PortableDeviceGuids.WPD_OBJECT_FORMAT_OGG);
                            break;
                        case AudioFormatTypes.aftWAV:
                            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_FORMAT, ref PortableDeviceGuids.WPD_OBJECT_FORMAT_WAVE);
                            break;
                        case AudioFormatTypes.aftWMA:
                            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_FORMAT, ref PortableDeviceGuids.WPD_OBJECT_FORMAT_WMA);
                            break;
                    }
                    break;
                case DataTransferTypes.ttImage:
                    setImageProperties(transferObject, pValues);
                    switch (transferObject.ImageFormat)
                    {
                        case ImageFormatTypes.iftBMP:
                            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_FORMAT, ref PortableDeviceGuids.WPD_OBJECT_FORMAT_BMP);
                            break;
                        case ImageFormatTypes.iftJPEG:
                            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_FORMAT, ref PortableDeviceGuids.WPD_OBJECT_FORMAT_JFIF);
                            break;
                        case ImageFormatTypes.iftPNG:
                            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_FORMAT, ref PortableDeviceGuids.WPD_OBJECT_FORMAT_PNG);
                            break;
                    }
                    break;


            }
            IStream pDestStream;
            uint optimalTransferSize = 0;
            string objectID = null;
            //start the transfer
            content.CreateObjectWithPropertiesAndData(pValues, out pDestStream, ref optimalTransferSize, ref objectID);
            // Cast the IStream to a .NET Framework stream
            System.Runtime.InteropServices.ComTypes.IStream dataStream =
                (System.Runtime.InteropServices.ComTypes.IStream)pDestStream;
            int bytesRead = 0;
            int bytesWritten = 0;
            // The local file is opened only after the device object exists, and the finally block
            // closes it even if a write fails.
            FileStream fstream = System.IO.File.OpenRead(filename);
            IntPtr win32BytesWritten = new IntPtr();
            byte[] transferBuffer = new byte[optimalTransferSize];
            try
            {
                do
                {
                    // Reports progress before each chunk as bytes written so far against the total
                    // file length.
                    if (internalNotificationObject != null)
                    {
                        internalNotificationObject.NotifyClient(bytesWritten, (int)fstream.Length);
                    }
                    // The loop stops after the first short read. With a 1000-byte file and a
                    // 256-byte chunk, it writes 256, 256, 256 and then 232. With a 512-byte file
                    // it writes 256, 256 and a final 0-byte chunk.
                    bytesRead = fstream.Read(transferBuffer, 0, (int)optimalTransferSize);
                    bytesWritten += bytesRead;
                    // IntPtr.Zero is passed as the written-count pointer, so the stream does not
                    // report how many bytes it took.
                    dataStream.Write(transferBuffer, bytesRead, win32BytesWritten);
                } while (bytesRead >= optimalTransferSize);
                // Commit hands the written data to the device to complete the new object.
                dataStream.Commit(0);
            }
            finally
            {
                // Close the streams
                fstream.Close();
            }
        }



        //Reads file from device
        public void TransferContentFromDevice(ArgonObject theObject, string destinationFolder)
        {
            // Opens the object's default resource as a stream and copies it into destinationFolder
            // plus the object's file name. destinationFolder must end with a separator.
            // File.Create overwrites an existing file of that name.
            PortableDeviceClass device = this.device;
            IPortableDeviceContent content;
            device.Content(out content);
            IPortableDeviceResources resources;
            content.Transfer(out resources);
            uint bufferSize = 0;
            IStream iResourceStream;
            uint stgmode = 0;
            resources.GetStream(theObject.getId(), ref PortableDevicePKeys.WPD_RESOURCE_DEFAULT,
                 stgmode, ref bufferSize, out iResourceStream);
            System.Runtime.InteropServices.ComTypes.IStream sourceStream =
                (System.Runtime.InteropServices.ComTypes.IStream)iResourceStream;
            // The buffer is sized to the object's reported size, so each read asks for up to the
            // whole object. A size of 0 gives an empty buffer and an empty file.
            Int32 objectDataLength = theObject.getSize();
            byte[] objectData = new byte[objectDataLength];
            FileStream aFile = File.Create(destinationFolder + Path.GetFileName(theObject.getFilename()));
            // A read may hand over fewer bytes than asked, so reads go on until one hands over none.
            IntPtr pcbRead = Marshal.AllocHGlobal(sizeof(int));
            int bytesRead;
            do
            {
                // The stream writes the count of bytes it delivered into the unmanaged int at
                // pcbRead, which is read back on the next line.
                sourceStream.Read(objectData, objectDataLength, pcbRead);
                bytesRead = Marshal.ReadInt32(pcbRead);
                aFile.Write(objectData, 0, bytesRead);
            } while (bytesRead > 0);
            Marshal.FreeHGlobal(pcbRead);
            aFile.Close();
            sourceStream.Commit(0);

        }

        /// <summary>
        /// Creates a folder object with properties only: parent, size 0, and both name fields set
        /// to folderName. It returns the ID the device assigns.
        /// </summary>
        public string CreateFolder(string parentID, string folderName)
        {

            PortableDeviceClass device = this.device;

            IPortableDeviceContent content;
            device.Content(out content);
            IPortableDeviceResources pResources;
            content.Transfer(out pResources);
            IPortableDeviceValues pValues = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValuesClass();
            pValues.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_PARENT_ID, parentID);
            pValues.SetUnsignedLargeIntegerValue(ref PortableDevicePKeys.WPD_OBJECT_SIZE, 0);
            pValues.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_ORIGINAL_FILE_NAME, folderName);
            pValues.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_NAME, folderName);
            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_CONTENT_TYPE, ref PortableDeviceGuids.WPD_CONTENT_TYPE_FOLDER); //FOLDER

            string newObjectID = "";
            content.CreateObjectWithPropertiesOnly(pValues, ref newObjectID);
            return newObjectID;
        }

        /// <summary>
        /// Deletes any enumerated object whose file name equals filename + ".zpl", then creates a
        /// properties-only playlist object under parentID that references the given objects in
        /// array order. The new ID comes back in newObjectID. The old playlist is found only if the
        /// last enumeration included it, and the deleted object stays in the map.
        /// </summary>
        public void CreatePlaylistObject(string parentID, string filename, ref ArgonObject[] refObjectIDs, ref string newObjectID)
        {
            string existingId = getPlaylistIdFromName(filename + ".zpl");
            if (existingId != null)
            {
                deleteObject(existingId);
            }


            PortableDeviceClass device = this.device;

            IPortableDeviceContent content;
            device.Content(out content);
            IPortableDeviceValues pValues = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValuesClass();
            pValues.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_PARENT_ID, parentID);
            pValues.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_ORIGINAL_FILE_NAME, filename + ".zpl");
            pValues.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_NAME, filename);
            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_FORMAT, ref ArgonConstants.WPD_OBJECT_FORMAT_ZENPLAYLIST);
            pValues.SetGuidValue(ref PortableDevicePKeys.WPD_OBJECT_CONTENT_TYPE, ref PortableDeviceGuids.WPD_CONTENT_TYPE_PLAYLIST);
            IPortableDevicePropVariantCollection albumCollection = (IPortableDevicePropVariantCollection)new PortableDeviceTypesLib.PortableDevicePropVariantCollectionClass();
            // An empty array yields a playlist with no references, while a null entry throws when
            // getId is called.
            for (int n = 0; n < refObjectIDs.Length; n++)
            {
                tag_inner_PROPVARIANT propVarObjId;
                ArgonUtilities.StringToPropVariant(refObjectIDs[n].getId(), out propVarObjId);
                albumCollection.Add(ref propVarObjId);
            }
            // WPD_OBJECT_REFERENCES holds the member IDs as a collection of string variants.
            pValues.SetIPortableDevicePropVariantCollectionValue(ref PortableDevicePKeys.WPD_OBJECT_REFERENCES, albumCollection);
            content.CreateObjectWithPropertiesOnly(pValues, ref newObjectID);
        }

    }
}
