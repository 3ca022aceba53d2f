/*
 * Presents one ArgonDevice to COM clients. ZenvaZa binds it with setDevice and fills its
 * descriptive properties, and most other methods delegate to the bound device. EnumerateFolder
 * caches a list that ObjectsCount and GetObject then index, and GetObject and GetObjectByID copy
 * an ArgonObject's values into a new BradevexMTPObject. RootFolder and MyPicturesFolder cache
 * lookups of well-known folders under a storage, which setDevice clears. setDevice must run before
 * any device call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ArgonLibrary;

namespace ZenvaZa
{
    [Guid("048932AE-80BE-4bc0-9E86-E8B0AA6A0C4D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Bradevex.MTPDevice")]
    public class BradevexMTPDevice : IBradevexMTPDevice
    {
        /// <summary>
        /// Set by setDevice; every device operation goes through it, so calling one before binding
        /// throws NullReferenceException.
        /// </summary>
        private ArgonDevice argonDevice;
        private string friendlyName;
        private string deviceID;
        private string modelName;
        private string manufacturerName;
        private string serialNumber;
        private int batteryLevel;
        private uint deviceCapacity;
        private uint deviceFreeSpace;
        private string deviceFileSystem;

        /// <summary>
        /// Result of the last EnumerateFolder call, which ObjectsCount and GetObject read; it
        /// reflects the device only as of that call.
        /// </summary>
        private List<ArgonObject> foundObjects;

        private IBradevexNotificationObject internalNotificationObject;

        /// <summary>
        /// A null FileName means not yet found; setDevice resets both so a newly bound device is
        /// searched afresh.
        /// </summary>
        private BradevexMTPObject rootFolder;
        private BradevexMTPObject myPicturesFolder;
        
        public BradevexMTPDevice()
        {
            foundObjects = new List<ArgonObject>();
            rootFolder = new BradevexMTPObject();
            myPicturesFolder = new BradevexMTPObject();
        }
        /// <summary>
        /// Only rebinds and clears the folder caches; the descriptive properties are filled
        /// separately by the caller.
        /// </summary>
        public void setDevice(ArgonDevice device)
        {
            argonDevice = device;
            rootFolder.FileName = null;
            rootFolder.ObjectID = null;
            myPicturesFolder.FileName = null;
            myPicturesFolder.ObjectID = null;
        }
        /// <summary>
        /// Lists the storage with a level limit of 1 (EnumerateFolder passes its limit in the same
        /// position) and takes the first folder whose name, ignoring case, is "music" or "my
        /// music". It turns FetchAllObjects off and leaves it off, and it does not change
        /// foundObjects.
        /// </summary>
        private void EnsureRootFolder(string storage, bool create)
        {
            argonDevice.FetchAllObjects = false;
            argonDevice.startEnumerate(storage, 0, 1);
            rootFolder.FileName = null;
            rootFolder.ObjectID = null;

            List<ArgonObject> foundObjectsList = argonDevice.dictionaryToList();

            foreach (ArgonObject obj in foundObjectsList)
            {
                if (obj.getIsFolder())
                {
                    string folderName = obj.getFilename().ToLower();
                    if (folderName.Equals("music"))
                    {
                        rootFolder.FileName = obj.getFilename();
                        rootFolder.ObjectID = obj.getId();
                        break;
                    }
                    else if (folderName.Equals("my music"))
                    {
                        rootFolder.FileName = obj.getFilename();
                        rootFolder.ObjectID = obj.getId();
                        break;
                    }
                }

            }
            // Nothing matched, so a new folder is created directly under the storage when asked.
            if (rootFolder.FileName == null && create)
            {
                // create My Music folder
                rootFolder.FileName = "My Music";
                // The ID returned by the device for the new folder becomes the cached ID.
                rootFolder.ObjectID = CreateFolder(storage, rootFolder.FileName);
            }

        }
        /// <summary>
        /// Same search as EnsureRootFolder but for "pictures" or "my pictures", except that a
        /// missing folder is always created, named "My Pictures".
        /// </summary>
        private void EnsureMyPicturesFolder(string storage)
        {
            argonDevice.FetchAllObjects = false;
            argonDevice.startEnumerate(storage, 0, 1);
            myPicturesFolder.FileName = null;
            myPicturesFolder.ObjectID = null;

            List<ArgonObject> foundObjectsList = argonDevice.dictionaryToList();

            foreach (ArgonObject obj in foundObjectsList)
            {
                if (obj.getIsFolder())
                {
                    string folderName = obj.getFilename().ToLower();
                    if (folderName.Equals("pictures"))
                    {
                        myPicturesFolder.FileName = obj.getFilename();
                        myPicturesFolder.ObjectID = obj.getId();
                        break;
                    }
                    else if (folderName.Equals("my pictures"))
                    {
                        myPicturesFolder.FileName = obj.getFilename();
                        myPicturesFolder.ObjectID = obj.getId();
                        break;
                    }
                }

            }
            if (myPicturesFolder.FileName == null)
            {
                // create My Pictures folder
                myPicturesFolder.FileName = "My Pictures";
                myPicturesFolder.ObjectID = CreateFolder(storage, myPicturesFolder.FileName);
            }

        }

        #region IBradevexMTPDevice Members

        /// <summary>
        /// These descriptive values are stored copies filled by ZenvaZa when a device is activated;
        /// setting one changes nothing on the device.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return friendlyName;
            }
            set
            {
                friendlyName = value;
            }
        }

        public string DeviceID
        {
            get
            {
                return deviceID;
            }
            set
            {
                deviceID = value;
            }
        }

        public string ModelName
        {
            get
            {
                return modelName;
            }
            set
            {
                modelName = value;
            }
        }

        public string ManufacturerName
        {
            get
            {
                return manufacturerName;
            }
            set
            {
                manufacturerName = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                serialNumber = value;
            }
        }

        public int BatteryLevel
        {
            get
            {
                return batteryLevel;
            }
            set
            {
                batteryLevel = value;
            }
        }

        /// <summary>
        /// RefreshDevice also refreshes this value and DeviceFreeSpace, unlike the other
        /// descriptive values.
        /// </summary>
        public uint DeviceCapacity
        {
            get
            {
                return deviceCapacity;
            }
            set
            {
                deviceCapacity = value;
            }
        }

        public uint DeviceFreeSpace
        {
            get
            {
                return deviceFreeSpace;
            }
            set
            {
                deviceFreeSpace = value;
            }
        }

        public string DeviceFileSystem
        {
            get
            {
                return deviceFileSystem;
            }
            set
            {
                deviceFileSystem = value;
            }
        }

        /// <summary>
        /// Replaces the cached list with the device's results for this start object and depth;
        /// wrappers returned earlier keep their own ArgonObject references.
        /// </summary>
        public void EnumerateFolder(string startingObject, int maxLevels)
        {
            
            argonDevice.startEnumerate(startingObject, 0, maxLevels);
            foundObjects.Clear();
            foundObjects = argonDevice.dictionaryToList();

        }
        public int ObjectsCount()
        {
            return foundObjects.Count;
        }

        /// <summary>
        /// Builds a new wrapper on each call, so each one starts its property walk at the
        /// beginning; an index outside 0 to ObjectsCount()-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public BradevexMTPObject GetObject(int objectIndex)
        {
            BradevexMTPObject theNewObject = new BradevexMTPObject();
            ArgonObject theObject = foundObjects[objectIndex];

            // setInternalObject enumerates the object's property table, so it throws when that
            // table was never fetched.
            theNewObject.setInternalObject(theObject);

            theNewObject.FileName = theObject.getFilename();
            theNewObject.FriendlyName = theObject.getName();
            theNewObject.IsFolder = theObject.getIsFolder();
            theNewObject.ObjectID = theObject.getId();
            theNewObject.ObjectLevel = theObject.getLevel();
            theNewObject.Size = theObject.getSize();
            theNewObject.ParentID = theObject.getParentID();


            return theNewObject;
        }

        public int StoragesCount()
        {
            return argonDevice.getStorageCount();
        }
        public string StorageName(int theIndex)
        {
            return argonDevice.getStorageName(theIndex);
        }
        public bool GetDeviceIcon(string destinationPath)
        {
            return argonDevice.getDeviceIcon(destinationPath, 0);
        }


        public void TransferFromDevice(string objectID, string destinationPath)
        {
            ArgonObject theObject;

            // Constructing the ArgonObject fetches its properties from the device before the
            // transfer starts; level 0 and no logger are passed because the object lives only for
            // this call.
            theObject = new ArgonObject(argonDevice, objectID, 0, null);
            argonDevice.TransferContentFromDevice(theObject, destinationPath);
        }

        public void TransferToDevice(string parentID, string filename, ArgonLibrary.BradevexTransferObject transferObject)
        {
            // The device method takes the file name before the parent ID, the reverse of this
            // method's parameters.
            argonDevice.TransferContentToDevice(filename, parentID, transferObject);
        }

        public string CreateFolder(string parentID, string folderName)
        {

            return argonDevice.CreateFolder(parentID, folderName);
        }

        public void DeleteObject(string objectID)
        {
            argonDevice.deleteObject(objectID);
        }

        public bool FetchAllObjects
        {
            get
            {
                return argonDevice.FetchAllObjects;
            }
            set
            {
                argonDevice.FetchAllObjects = value;
            }
        }

        /// <summary>
        /// Same copying as GetObject, but the object comes from the device by ID rather than from
        /// the enumeration list.
        /// </summary>
        public BradevexMTPObject GetObjectByID(string objectID)
        {
            BradevexMTPObject theNewObject = new BradevexMTPObject();
            ArgonObject theObject = argonDevice.getObject(objectID);

            theNewObject.setInternalObject(theObject);

            theNewObject.FileName = theObject.getFilename();
            theNewObject.FriendlyName = theObject.getName();
            theNewObject.IsFolder = theObject.getIsFolder();
            theNewObject.ObjectID = theObject.getId();
            theNewObject.ObjectLevel = theObject.getLevel();
            theNewObject.Size = theObject.getSize();
            theNewObject.ParentID = theObject.getParentID();

            return theNewObject;

        }

        public void SetNotificationObject(ArgonLibrary.IBradevexNotificationObject notificationObject)
        {
            // The reference is kept here as well as passed on to the device.
            internalNotificationObject = notificationObject;
            argonDevice.setNotificationObject(internalNotificationObject);
        }


        public void RenameObject(string objectID, string newName)
        {
            argonDevice.renameObject(objectID, newName);
        }



        public int SupportedAudioFormatsCount()
        {
            return argonDevice.getSupportedAudioFormatCount();
        }

        public string SupportedAudioFormat(int theIndex)
        {
            return argonDevice.getSupportedAudioFormatName(theIndex);
        }

        /// <summary>
        /// Only capacity and free space are copied back; the other descriptive values keep what
        /// ZenvaZa set.
        /// </summary>
        public void RefreshDevice(string storage)
        {
            argonDevice.updateProperties(storage);

            deviceCapacity = argonDevice.getDeviceCapacity();
            deviceFreeSpace = argonDevice.getDeviceFreeSpace();

        }

        /// <summary>
        /// The folder is looked up until it is found, and made only with forceCreate; later calls
        /// return the cached object even if the folder was deleted on the device.
        /// </summary>
        public BradevexMTPObject RootFolder(string storage, bool forceCreate)
        {
            // With forceCreate false and no match, FileName stays null, so the returned object has
            // a null ObjectID and the next call searches again.
            if (rootFolder.FileName == null)
            {
                EnsureRootFolder(storage, forceCreate);
            }
            return rootFolder;
        }

        public BradevexMTPObject MyPicturesFolder(string storage)
        {
            // There is no create flag here; a missing folder is always made on the first lookup.
            if (myPicturesFolder.FileName == null) EnsureMyPicturesFolder(storage);
            return myPicturesFolder;
        }

        public bool ObjectExists(string objectID)
        {
            return argonDevice.objectExists(objectID);
        }

        public void DisconnectDevice()
        {
            argonDevice.disconnectDevice();
        }

        #endregion
    }
}
