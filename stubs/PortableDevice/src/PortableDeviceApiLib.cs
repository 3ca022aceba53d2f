// STAND-IN: stubs/PortableDevice is not part of the product. It stands in for the Windows Portable
// Devices API's interop (PortableDeviceApiLib, PortableDeviceTypesLib), which can't be had here,
// and for the device behind it, which is hardware. Only the members that 015 calls are here (and
// GetIPortableDevicePropVariantCollectionValue, to read a playlist's references back). The device
// is a folder on disk (see FolderDevice.cs): its id is the folder's path.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PortableDeviceApiLib
{
    /// <summary>
    /// A property key: the property set and the property's number in it.
    /// </summary>
    public struct _tagpropertykey
    {
        public Guid fmtid;
        public uint pid;
    }

    /// <summary>
    /// A PROPVARIANT: the type (VT_ code) and, at offset 8, the value or a pointer to it.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 24)]
    public struct tag_inner_PROPVARIANT
    {
        [FieldOffset(0)] public ushort vt;
        [FieldOffset(8)] public IntPtr pointerValue;
        [FieldOffset(8)] public ulong numberValue;
        [FieldOffset(8)] public double doubleValue;
        [FieldOffset(8)] public float floatValue;
    }

    /// <summary>
    /// The data stream of an object (System.Runtime.InteropServices.ComTypes.IStream as well).
    /// </summary>
    public interface IStream
    {
    }

    public interface IPortableDeviceKeyCollection
    {
        void GetCount(ref uint pcElems);
        void GetAt(uint dwIndex, ref _tagpropertykey pKey);
    }

    public interface IPortableDevicePropVariantCollection
    {
        void GetCount(ref uint pcElems);
        void GetAt(uint dwIndex, ref tag_inner_PROPVARIANT pValue);
        void Add(ref tag_inner_PROPVARIANT pValue);
    }

    public interface IPortableDeviceValues
    {
        void GetCount(ref uint pcelt);
        void GetAt(uint index, ref _tagpropertykey pKey, ref tag_inner_PROPVARIANT pValue);
        void SetValue(ref _tagpropertykey key, ref tag_inner_PROPVARIANT pValue);
        void GetValue(ref _tagpropertykey key, out tag_inner_PROPVARIANT pValue);
        void SetStringValue(ref _tagpropertykey key, string Value);
        void SetUnsignedIntegerValue(ref _tagpropertykey key, uint Value);
        void SetUnsignedLargeIntegerValue(ref _tagpropertykey key, ulong Value);
        void SetFloatValue(ref _tagpropertykey key, float Value);
        void SetGuidValue(ref _tagpropertykey key, ref Guid Value);
        void SetIPortableDevicePropVariantCollectionValue(ref _tagpropertykey key, IPortableDevicePropVariantCollection pValue);
        void GetIPortableDevicePropVariantCollectionValue(ref _tagpropertykey key, out IPortableDevicePropVariantCollection ppValue);
    }

    public interface IEnumPortableDeviceObjectIDs
    {
        void Next(uint cObjects, out string pObjIDs, ref uint pcFetched);
    }

    public interface IPortableDeviceProperties
    {
        void GetValues(string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues);
        void SetValues(string pszObjectID, IPortableDeviceValues pValues, out IPortableDeviceValues ppResults);
    }

    public interface IPortableDeviceResources
    {
        void GetStream(string pszObjectID, ref _tagpropertykey key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream);
    }

    public interface IPortableDeviceContent
    {
        void EnumObjects(uint dwFlags, string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppenum);
        void Properties(out IPortableDeviceProperties ppProperties);
        void Transfer(out IPortableDeviceResources ppResources);
        void CreateObjectWithPropertiesOnly(IPortableDeviceValues pValues, ref string ppszObjectID);
        void CreateObjectWithPropertiesAndData(IPortableDeviceValues pValues, out IStream ppData, ref uint pdwOptimalWriteBufferSize, ref string ppszCookie);
        void Delete(uint dwOptions, IPortableDevicePropVariantCollection pObjectIDs, ref IPortableDevicePropVariantCollection ppResults);
    }

    public interface IPortableDeviceCapabilities
    {
        void GetFunctionalObjects(ref Guid Category, out IPortableDevicePropVariantCollection ppObjectIDs);
        void GetSupportedFormats(ref Guid ContentType, out IPortableDevicePropVariantCollection ppFormats);
        void GetSupportedFormatProperties(ref Guid Format, out IPortableDeviceKeyCollection ppKeys);
    }

    /// <summary>
    /// The device: Open(folder) opens the folder as a device.
    /// </summary>
    public class PortableDeviceClass
    {
        private FolderDevice device;

        public void Open(string pszPnPDeviceID, IPortableDeviceValues pClientInfo)
        {
            device = new FolderDevice(pszPnPDeviceID);
        }

        public void Close()
        {
            device = null;
        }

        private FolderDevice Opened
        {
            get
            {
                if (device == null)
                    throw new COMException("The device is not open", unchecked((int)0x802A0002));
                return device;
            }
        }

        public void Capabilities(out IPortableDeviceCapabilities ppCapabilities)
        {
            ppCapabilities = Opened;
        }

        public void Content(out IPortableDeviceContent ppContent)
        {
            ppContent = Opened;
        }
    }
}
