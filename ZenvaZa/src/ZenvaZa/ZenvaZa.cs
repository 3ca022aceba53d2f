/*
 * Serves as the top-level COM entry point. AddDeviceByKnownId asks Argon for devices and keeps
 * them in an array. SetActiveDevice and SetActiveDeviceByID pick one, rebind the single
 * BradevexMTPDevice to it and copy its descriptive values across, and getActiveDevice returns that
 * wrapper. Deriving from MarshalByRefObject makes calls from another application domain go through
 * a proxy to this instance rather than a copy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ArgonLibrary;

namespace ZenvaZa
{
    [Guid("28AD28C7-87A4-44ec-886C-3FB6C973A6A6")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("ZenvaZa")]
    public class ZenvaZa : MarshalByRefObject, IZenvaZa
    {
        private bool anyDevices;
        private Argon argon = null;
        /// <summary>
        /// Null until AddDeviceByKnownId first succeeds, so DeviceCount, SetActiveDevice,
        /// SetActiveDeviceByID and DisconnectDevices throw before then.
        /// </summary>
        private ArgonDevice[] deviceArray;
        private ArgonDevice currentDevice;
        private int activeDeviceIndex;
        /// <summary>
        /// One wrapper is reused for every device, so references obtained from getActiveDevice
        /// follow any later switch.
        /// </summary>
        private BradevexMTPDevice bradevexMTPDevice = null;

        #region IZenvaZa Members

        public ZenvaZa()
        {
            argon = new Argon();
            bradevexMTPDevice = new BradevexMTPDevice();
        }


        /// <summary>
        /// The array and the active wrapper stay in place; only the flag records the disconnect.
        /// </summary>
        public void DisconnectDevices()
        {
            for (int i = 0; i < deviceArray.Length; i++)
            {
                deviceArray[i].disconnectDevice();
            }
            anyDevices = false;

        }
        /// <summary>
        /// On success the array is replaced by the new list; on failure the old array stays but
        /// AnyConnectedDevices reports false.
        /// </summary>
        public void AddDeviceByKnownId(string deviceID)
        {
            List<ArgonDevice> deviceList = argon.AddDeviceByKnownID(deviceID);
            if (deviceList != null && deviceList.Count > 0)
            {
                anyDevices = true;
                deviceArray = deviceList.ToArray();
            }
            else
                anyDevices = false;
        }
        public int DeviceCount()
        {
            return deviceArray.Length;
        }
        public void SetActiveDevice(int deviceIndex)
        {
            activeDeviceIndex = deviceIndex;
            // An index outside the array throws before anything else changes. Unlike
            // SetActiveDeviceByID, nothing is refreshed first, so capacity and free space are
            // whatever the device last held.
            currentDevice = deviceArray[activeDeviceIndex];

            this.bradevexMTPDevice.setDevice(currentDevice);
            this.bradevexMTPDevice.FriendlyName = currentDevice.getFriendlyName();
            this.bradevexMTPDevice.DeviceID = currentDevice.getId();
            this.bradevexMTPDevice.ModelName = currentDevice.getModel();
            this.bradevexMTPDevice.ManufacturerName = currentDevice.getManufacturer();
            this.bradevexMTPDevice.SerialNumber = currentDevice.getSerialNumber();
            this.bradevexMTPDevice.BatteryLevel = currentDevice.getBatteryLevel();
            this.bradevexMTPDevice.DeviceCapacity = currentDevice.getDeviceCapacity();
            this.bradevexMTPDevice.DeviceFreeSpace = currentDevice.getDeviceFreeSpace();
            this.bradevexMTPDevice.DeviceFileSystem = currentDevice.getDeviceFileSystem();
        }

        public BradevexMTPDevice getActiveDevice()
        {
            return bradevexMTPDevice;
        }

        public bool AnyConnectedDevices()
        {
            return anyDevices;
        }
        public void SetActiveDeviceByID(string deviceID, string storageName)
        {
            int locatedIndex = -1;
            ArgonDevice aDevice = null;
            for (int i = 0; i < deviceArray.Length; i++)
            {
                aDevice = deviceArray[i];
                // IDs are compared by ordinal string equality; an unknown ID leaves the active
                // device unchanged, and the caller gets no signal.
                if (aDevice.getId() == deviceID)
                {
                    locatedIndex = i;
                    break;
                }
            }
            if (locatedIndex > -1)
            {
                activeDeviceIndex = locatedIndex;
                currentDevice = deviceArray[activeDeviceIndex];
                // Refreshing for the named storage first makes the capacity and free-space values
                // copied below refer to that storage.
                currentDevice.updateProperties(storageName);
                this.bradevexMTPDevice.setDevice(currentDevice);
                this.bradevexMTPDevice.FriendlyName = currentDevice.getFriendlyName();
                this.bradevexMTPDevice.DeviceID = currentDevice.getId();
                this.bradevexMTPDevice.ModelName = currentDevice.getModel();
                this.bradevexMTPDevice.ManufacturerName = currentDevice.getManufacturer();
                this.bradevexMTPDevice.SerialNumber = currentDevice.getSerialNumber();
                this.bradevexMTPDevice.BatteryLevel = currentDevice.getBatteryLevel();
                this.bradevexMTPDevice.DeviceCapacity = currentDevice.getDeviceCapacity();
                this.bradevexMTPDevice.DeviceFreeSpace = currentDevice.getDeviceFreeSpace();
                this.bradevexMTPDevice.DeviceFileSystem = currentDevice.getDeviceFileSystem();

            }

        }

        #endregion
    }


}
