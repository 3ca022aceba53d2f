// STAND-IN (stubs/PortableDevice): the value and collection classes of PortableDeviceTypesLib,
// and the conversion between PROPVARIANTs and .NET values.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PortableDeviceApiLib;

namespace PortableDeviceTypesLib
{
    /// <summary>
    /// PROPVARIANTs to and from .NET values: strings (VT_LPWSTR), GUIDs (VT_CLSID), dates
    /// (VT_DATE), uint (VT_UI4), ulong (VT_UI8), float (VT_R4), bool (VT_BOOL).
    /// </summary>
    public static class Variant
    {
        public const ushort VT_R4 = 4, VT_DATE = 7, VT_BOOL = 11, VT_UNKNOWN = 13, VT_UI4 = 19, VT_UI8 = 21, VT_LPWSTR = 31, VT_CLSID = 72;

        public static tag_inner_PROPVARIANT From(object value)
        {
            tag_inner_PROPVARIANT variant = new tag_inner_PROPVARIANT();
            if (value is string)
            {
                variant.vt = VT_LPWSTR;
                variant.pointerValue = Marshal.StringToCoTaskMemUni((string)value);
            }
            else if (value is Guid)
            {
                variant.vt = VT_CLSID;
                variant.pointerValue = Marshal.AllocCoTaskMem(16);
                Marshal.StructureToPtr(value, variant.pointerValue, false);
            }
            else if (value is DateTime)
            {
                variant.vt = VT_DATE;
                variant.doubleValue = ((DateTime)value).ToOADate();
            }
            else if (value is uint)
            {
                variant.vt = VT_UI4;
                variant.numberValue = (uint)value;
            }
            else if (value is ulong)
            {
                variant.vt = VT_UI8;
                variant.numberValue = (ulong)value;
            }
            else if (value is float)
            {
                variant.vt = VT_R4;
                variant.floatValue = (float)value;
            }
            else if (value is bool)
            {
                variant.vt = VT_BOOL;
                variant.numberValue = (bool)value ? 0xFFFFUL : 0UL;
            }
            else
                variant.vt = VT_UNKNOWN;
            return variant;
        }

        public static object To(tag_inner_PROPVARIANT variant)
        {
            switch (variant.vt)
            {
                case VT_LPWSTR: return Marshal.PtrToStringUni(variant.pointerValue);
                case VT_CLSID: return (Guid)Marshal.PtrToStructure(variant.pointerValue, typeof(Guid));
                case VT_DATE: return DateTime.FromOADate(variant.doubleValue);
                case VT_UI4: return (uint)variant.numberValue;
                case VT_UI8: return variant.numberValue;
                case VT_R4: return variant.floatValue;
                case VT_BOOL: return (variant.numberValue & 0xFFFF) != 0;
            }
            // Only the types listed above convert. Any other VT, such as VT_EMPTY or VT_UNKNOWN,
            // throws ArgumentException, so SetValue or a collection's Add fails here on a
            // PROPVARIANT that the real classes would store.
            throw new ArgumentException("Unsupported PROPVARIANT type " + variant.vt);
        }
    }

    public class PortableDevicePropVariantCollectionClass : IPortableDevicePropVariantCollection
    {
        public readonly List<object> Values = new List<object>();

        public void GetCount(ref uint pcElems)
        {
            pcElems = (uint)Values.Count;
        }

        public void GetAt(uint dwIndex, ref tag_inner_PROPVARIANT pValue)
        {
            pValue = Variant.From(Values[(int)dwIndex]);
        }

        public void Add(ref tag_inner_PROPVARIANT pValue)
        {
            Values.Add(Variant.To(pValue));
        }
    }

    public class PortableDeviceKeyCollectionClass : IPortableDeviceKeyCollection
    {
        public readonly List<_tagpropertykey> Keys = new List<_tagpropertykey>();

        public void GetCount(ref uint pcElems)
        {
            pcElems = (uint)Keys.Count;
        }

        public void GetAt(uint dwIndex, ref _tagpropertykey pKey)
        {
            pKey = Keys[(int)dwIndex];
        }
    }

    /// <summary>
    /// Property values by key, in the order they were first set.
    /// </summary>
    public class PortableDeviceValuesClass : IPortableDeviceValues
    {
        public readonly List<KeyValuePair<_tagpropertykey, object>> Values = new List<KeyValuePair<_tagpropertykey, object>>();

        public object Get(_tagpropertykey key)
        {
            foreach (KeyValuePair<_tagpropertykey, object> value in Values)
                if (value.Key.Equals(key))
                    return value.Value;
            return null;
        }

        public void Set(_tagpropertykey key, object value)
        {
            int at = Values.FindIndex(v => v.Key.Equals(key));
            if (at < 0)
                Values.Add(new KeyValuePair<_tagpropertykey, object>(key, value));
            else
                Values[at] = new KeyValuePair<_tagpropertykey, object>(key, value);
        }

        public void GetCount(ref uint pcelt)
        {
            pcelt = (uint)Values.Count;
        }

        public void GetAt(uint index, ref _tagpropertykey pKey, ref tag_inner_PROPVARIANT pValue)
        {
            pKey = Values[(int)index].Key;
            pValue = Variant.From(Values[(int)index].Value);
        }

        public void SetValue(ref _tagpropertykey key, ref tag_inner_PROPVARIANT pValue)
        {
            Set(key, Variant.To(pValue));
        }

        public void GetValue(ref _tagpropertykey key, out tag_inner_PROPVARIANT pValue)
        {
            object value = Get(key);
            if (value == null)
                throw new COMException("Element not found", unchecked((int)0x80070490));
            pValue = Variant.From(value);
        }

        public void SetStringValue(ref _tagpropertykey key, string Value)
        {
            Set(key, Value);
        }

        public void SetUnsignedIntegerValue(ref _tagpropertykey key, uint Value)
        {
            Set(key, Value);
        }

        public void SetUnsignedLargeIntegerValue(ref _tagpropertykey key, ulong Value)
        {
            Set(key, Value);
        }

        public void SetFloatValue(ref _tagpropertykey key, float Value)
        {
            Set(key, Value);
        }

        public void SetGuidValue(ref _tagpropertykey key, ref Guid Value)
        {
            Set(key, Value);
        }

        public void SetIPortableDevicePropVariantCollectionValue(ref _tagpropertykey key, IPortableDevicePropVariantCollection pValue)
        {
            Set(key, pValue);
        }

        public void GetIPortableDevicePropVariantCollectionValue(ref _tagpropertykey key, out IPortableDevicePropVariantCollection ppValue)
        {
            ppValue = Get(key) as IPortableDevicePropVariantCollection;
            if (ppValue == null)
                throw new COMException("Element not found", unchecked((int)0x80070490));
        }
    }
}
