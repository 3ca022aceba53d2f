/*
 * Represents one object held on a portable device and keeps both the raw property table fetched
 * from its ArgonDevice and typed copies of selected values. The first constructor fetches at once
 * through updateProperties, which reads the table, then parses each value into a field, falling
 * back to an absent value when a key is missing. The second constructor restores the same fields
 * from a SerializationInfo written by serializeObject, using keys suffixed with a shared id, and
 * makes no device call. The getters only return the stored fields, so they show the state as of
 * the last successful fetch or restore.
 */
namespace ArgonLibrary
{
    using System;
    using System.Collections;
    using System.IO;

    using System.Runtime.Serialization;
    using System.Runtime.InteropServices;

    using PortableDeviceApiLib;
    using PortableDeviceTypesLib;


    //==== <summary>
    //==== An object (file or folder) stored on a portable device.
    //==== </summary>
    [ComVisible(false)]
    public class ArgonObject
    {
        /// <summary>
        /// Device that updateProperties reads from; when it is null, updateProperties only logs and
        /// every field keeps its previous value.
        /// </summary>
        private ArgonDevice device;
        private string id;
        private string persistentId;
        private int level;

        /// <summary>
        /// Raw table keyed by the ArgonConstants keys; the typed fields below are parsed copies of
        /// some of its entries, and BradevexMTPObject walks this same table.
        /// </summary>
        private Hashtable properties;

        private string title;
        private string artist;
        /// <summary>
        /// -1 marks an absent track number; it is set both in the constructor and when the property
        /// is missing.
        /// </summary>
        private int track;
        private string album;
        private int playCount;
        private int size;
        private string filename = "";
        private string contentType = "";
        private string objectFormat = "";
        private string name; // friendly name
        private string parentID = "";

        //==== Playback support
        private int length = 0;
        //==== Type information

        private bool isFolder = false;
        private StreamWriter _logger = null;
        public StreamWriter Logger
        {
            get
            {
                return _logger;
            }
            set
            { _logger = value;}
        }
        /// <summary>
        /// Console and file output both depend on a logger being set, so with no logger nothing is
        /// written anywhere; flushing after each line keeps the file current if the process stops.
        /// </summary>
        private void AddToLog(string atext)
        {
            if (_logger != null)
            {
                System.Console.WriteLine(atext);
                _logger.WriteLine("ArgonObject::" + atext);
                _logger.Flush();
            }
        }

        /// <summary>
        /// The logger is stored before updateProperties so the fetch is logged, and track and
        /// length start at their absent values in case the fetch throws before reaching them.
        /// </summary>
        public ArgonObject(ArgonDevice device, string id, int level, StreamWriter aLogger)
        {

            track = -1;
            length = 0;

            this.device = device;
            this.id = id;
            this.level = level;
            contentType = "";
            objectFormat = "";
            _logger = aLogger;
            AddToLog("->Ctor");
            //==== <summary>
            //====  Go fetch the properties
            //==== </summary>
            updateProperties();
            AddToLog("Ctor->");
        }

        /// <summary>
        /// Restores an object from entries written by serializeObject with the same
        /// serializationId, e.g. id 3 reads "title3". Content type, format, parent ID and isFolder
        /// are not stored, so they keep their initial values until updateProperties runs.
        /// </summary>
        public ArgonObject(ArgonDevice device, SerializationInfo info, int serializationId)
        {
            this.device = device;
            id = (String)info.GetValue("id" + serializationId.ToString(), typeof(String));
            properties = (Hashtable)info.GetValue("properties" + serializationId.ToString(), typeof(Hashtable));

            album = (String)info.GetValue("album" + serializationId.ToString(), typeof(String));
            artist = (String)info.GetValue("artist" + serializationId.ToString(), typeof(String));
            level = (int)info.GetValue("level" + serializationId.ToString(), typeof(int));
            playCount = (int)info.GetValue("playCount" + serializationId.ToString(), typeof(int));
            size = (int)info.GetValue("size" + serializationId.ToString(), typeof(int));
            title = (String)info.GetValue("title" + serializationId.ToString(), typeof(String));
            track = (int)info.GetValue("track" + serializationId.ToString(), typeof(int));
            name = (String)info.GetValue("name" + serializationId.ToString(), typeof(String));
            persistentId = (String)info.GetValue("persistentId" + serializationId.ToString(), typeof(String));
            filename = (String)info.GetValue("filename" + serializationId.ToString(), typeof(String));
            length = (int)info.GetValue("length" + serializationId.ToString(), typeof(int));
        }

        /// <summary>
        /// Changes only which device later updateProperties calls use; nothing is fetched here.
        /// </summary>
        public void setArgonDevice(ArgonDevice device)
        {
            this.device = device;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
        }

        /// <summary>
        /// Suffixing each key with serializationId lets many objects share one SerializationInfo;
        /// the names must match the deserializing constructor, whose GetValue calls throw if an
        /// entry is missing.
        /// </summary>
        public void serializeObject(SerializationInfo info, int serializationId)
        {

            info.AddValue("id" + serializationId.ToString(), id);
            info.AddValue("properties" + serializationId.ToString(), properties);

            info.AddValue("album" + serializationId.ToString(), album);
            info.AddValue("artist" + serializationId.ToString(), artist);
            info.AddValue("level" + serializationId.ToString(), level);
            info.AddValue("playCount" + serializationId.ToString(), playCount);
            info.AddValue("size" + serializationId.ToString(), size);
            info.AddValue("title" + serializationId.ToString(), title);
            info.AddValue("track" + serializationId.ToString(), track);
            info.AddValue("name" + serializationId.ToString(), name);
            info.AddValue("persistentId" + serializationId.ToString(), persistentId);
            info.AddValue("filename" + serializationId.ToString(), filename);
            info.AddValue("length" + serializationId.ToString(), length);
        }

        //==== <summary>
        //==== Update the properties hash list by fetching from the device - and parsing the results as well
        //==== </summary>
        public void updateProperties()
        {
            AddToLog("->updateProperties");
            // Without a device there is nothing to query, so the fields are left exactly as they
            // were.
            if (device != null)
            {
                try
                {
                    properties = device.getProperties(id);

                    // These go straight to string, so a missing key gives null, while filename,
                    // parentID, content type and format below fall back to "".
                    title = (string)properties[ArgonConstants.OBJECT_TITLE];
                    artist = (string)properties[ArgonConstants.OBJECT_ARTIST];
                    album = (string)properties[ArgonConstants.OBJECT_ALBUM];
                    name = (string)properties[ArgonConstants.OBJECT_NAME];
                    persistentId = (string)properties[ArgonConstants.OBJECT_PERSISTENT_ID];


                    if (properties[ArgonConstants.OBJECT_FILENAME] != null)
                    {
                        filename = (string)properties[ArgonConstants.OBJECT_FILENAME];
                    }
                    else
                    {
                        filename = "";
                    }

                    if (properties[ArgonConstants.OBJECT_PARENT_ID] != null)
                    {
                        parentID = (string)properties[ArgonConstants.OBJECT_PARENT_ID];
                    }
                    else
                    {
                        parentID = "";
                    }

                    if (properties[ArgonConstants.OBJECT_CONTENT_TYPE] != null)
                    {
                        contentType = properties[ArgonConstants.OBJECT_CONTENT_TYPE].ToString();
                        // Folder detection compares the content type's string form with the folder
                        // content type GUID's string form; when no content type is present,
                        // isFolder keeps its earlier value.
                        string folderType = PortableDeviceGuids.WPD_CONTENT_TYPE_FOLDER.ToString();
                        isFolder = contentType.Equals(folderType);
                    }
                    else
                    {
                        contentType = "";
                    }

                    if (properties[ArgonConstants.OBJECT_FORMAT] != null)
                    {
                        objectFormat = properties[ArgonConstants.OBJECT_FORMAT].ToString();
                    }
                    else
                    {
                        objectFormat = "";
                    }

                    // The unboxing casts below need the boxed values to be exactly UInt32 or long;
                    // any other type throws InvalidCastException, the catch logs it, and every
                    // field after the failing one keeps its old value.
                    UInt32 unsignedValue = 0;
                    if (properties[ArgonConstants.OBJECT_TRACK] != null)
                    {
                        unsignedValue = (UInt32)properties[ArgonConstants.OBJECT_TRACK];
                        // unchecked stops large values from throwing: 4294967295 becomes -1.
                        track = unchecked((int)unsignedValue);
                    }
                    else
                    {
                        track = -1;
                    }

                    long longValue = 0;
                    if (properties[ArgonConstants.OBJECT_DURATION] != null)
                    {
                        longValue = (long)properties[ArgonConstants.OBJECT_DURATION];
                        // A duration of 5000000000 wraps to 705032704 here.
                        length = unchecked((int)longValue);
                    }
                    else
                    {
                        length = 0;
                    }

                    if (properties[ArgonConstants.OBJECT_PLAY_COUNT] != null)
                    {
                        unsignedValue = (UInt32)properties[ArgonConstants.OBJECT_PLAY_COUNT];
                        playCount = unchecked((int)unsignedValue);
                    }
                    else
                    {
                        playCount = 0;
                    }

                    if (properties[ArgonConstants.OBJECT_SIZE] != null)
                    {
                        longValue = (long)properties[ArgonConstants.OBJECT_SIZE];
                        // Same wrapping as length: a size of 3000000000 becomes -1294967296.
                        size = unchecked((int)longValue);
                    }
                    else
                    {
                        size = 0;
                    }

                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown, so the caller still gets an object
                    // holding whatever was set before the failure.
                    AddToLog("Exception: " + ex.Message + " " + ex.StackTrace + " " + ex.InnerException);
                }
            }
            else
            {
                AddToLog("Device is null for object: " + id);
            }
            AddToLog("updateProperties->");
        }

        public Hashtable getProperties()
        {
            // Returns the field's own table, not a copy.
            return properties;
        }

        public bool getIsFolder()
        {
            return isFolder;
        }

        public int getLength()
        {
            return length;
        }

        public string getTitle()
        {
            return title;
        }

        public string getName()
        {
            return name;
        }

        public string getParentID()
        {
            return parentID;
        }

        public string getArtist()
        {
            return artist;
        }

        public string getFilename()
        {
            return filename;
        }

        public string getContentType()
        {
            return contentType;
        }

        public string getObjectFormat()
        {
            return objectFormat;
        }

        public string getPersistentId()
        {
            return persistentId;
        }

        public int getTrack()
        {
            return track;
        }

        public string getAlbum()
        {
            return album;
        }

        public int getPlayCount()
        {
            return playCount;
        }

        public int getLevel()
        {
            return level;
        }

        public int getSize()
        {
            return size;
        }

        public string getId()
        {
            return id;
        }

        public override string ToString()
        {
            // Returns the friendly name, which is null when the device gave none.
            return name;
        }
    }
}
