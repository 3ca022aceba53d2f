/*
 * Defines a dispatch-only COM interface for an object entry with a folder flag, names, IDs, parent
 * ID, nesting level, size and a key/value property.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenvaZa
{
    /// <summary>
    /// Late-bound clients find members by the Guid and DispIds, not member order, so changing
    /// either breaks existing callers.
    /// </summary>
    [Guid("38CFF41C-934A-47a0-8B7D-2AFC6A894E20"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IBradevexMTPObject
    {
        [DispId(1)]
        bool IsFolder { get; set; }
        [DispId(2)]
        string FileName { get; set; }
        [DispId(3)]
        string FriendlyName { get; set; }
        [DispId(4)]
        string ObjectID { get; set; }
        [DispId(5)]
        int ObjectLevel { get; set; }
        [DispId(6)]
        int Size { get; set; }
        [DispId(7)]
        void GetProperty(out string Key, out string Value);
        [DispId(8)]
        string ParentID { get; set; }
    }
}
