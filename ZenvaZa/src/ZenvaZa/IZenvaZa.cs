/*
 * The IDispatch interface for the top-level COM object, covering device discovery, choice of the
 * active device and disconnection, with fixed DispIds.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenvaZa
{
    [Guid("926C0A61-70C2-4aa8-B834-59ED6363F4FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IZenvaZa
    {
        [DispId(1)]
        int DeviceCount();
        [DispId(2)]
        void SetActiveDevice(int deviceIndex);
        /// <summary>
        /// Returns the single wrapper that the activation methods rebind.
        /// </summary>
        [DispId(3)]
        BradevexMTPDevice getActiveDevice();
        [DispId(4)]
        bool AnyConnectedDevices();
        [DispId(5)]
        void AddDeviceByKnownId(string deviceID);
        [DispId(6)]
        void DisconnectDevices();
        [DispId(7)]
        void SetActiveDeviceByID(string deviceID, string storageName);
    }
}
