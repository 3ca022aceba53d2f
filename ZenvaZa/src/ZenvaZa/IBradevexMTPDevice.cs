/*
 * The IDispatch interface BradevexMTPDevice shows COM clients, with a fixed DispId on each member:
 * descriptive properties, enumeration, transfers, folder and object management, and the cached
 * folder lookups.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenvaZa
{
    [Guid("501140BA-10E1-4dfb-AF18-EABFE1AB241A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IBradevexMTPDevice
    {
        /// <summary>
        /// Clients that bind by number depend on these DispIds, so changing or reusing one breaks
        /// them.
        /// </summary>
        [DispId(1)]
        string FriendlyName { get; set; }
        [DispId(2)]
        string DeviceID { get; set; }
        [DispId(3)]
        string ModelName { get; set; }
        [DispId(4)]
        string ManufacturerName { get; set; }
        [DispId(5)]
        string SerialNumber { get; set; }
        [DispId(6)]
        int BatteryLevel { get; set; }
        [DispId(7)]
        uint DeviceCapacity { get; set; }
        [DispId(8)]
        uint DeviceFreeSpace { get; set; }
        [DispId(9)]
        string DeviceFileSystem { get; set; }

        /// <summary>
        /// Fills the list that ObjectsCount and GetObject read, so it must come first.
        /// </summary>
        [DispId(10)]
        void EnumerateFolder(string startingObject, int maxLevels);
        [DispId(11)]
        int ObjectsCount();
        [DispId(12)]
        BradevexMTPObject GetObject(int objectIndex);
        [DispId(13)]
        int StoragesCount();
        [DispId(14)]
        string StorageName(int theIndex);
        [DispId(15)]
        bool GetDeviceIcon(string destinationPath);
        [DispId(16)]
        void TransferFromDevice(string objectID, string destinationPath);
        [DispId(17)]
        void TransferToDevice(string parentID, string filename, ArgonLibrary.BradevexTransferObject transferObject);
        [DispId(18)]
        string CreateFolder(string parentID, string folderName);
        [DispId(19)]
        void DeleteObject(string objectID);
        [DispId(20)]
        bool FetchAllObjects { get; set; }
        [DispId(21)]
        BradevexMTPObject GetObjectByID(string objectID);
        [DispId(22)]
        void SetNotificationObject(ArgonLibrary.IBradevexNotificationObject notificationObject);
        [DispId(23)]
        void RenameObject(string objectID, string newName);
        [DispId(24)]
        int SupportedAudioFormatsCount();
        [DispId(25)]
        string SupportedAudioFormat(int theIndex);
        [DispId(26)]
        void RefreshDevice(string storage);
        /// <summary>
        /// With forceCreate true, a missing music folder is created; the lookup is cached until
        /// another device is bound.
        /// </summary>
        [DispId(27)]
        BradevexMTPObject RootFolder(string storage, bool forceCreate);

        [DispId(28)]
        BradevexMTPObject MyPicturesFolder(string storage);
        [DispId(29)]
        bool ObjectExists(string objectID);
        [DispId(30)]
        void DisconnectDevice();

    }
}
