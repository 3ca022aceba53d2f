// STAND-IN (stubs/PortableDevice): an object's data stream.
using System;
using System.IO;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace PortableDeviceApiLib
{
    /// <summary>
    /// Reads an object's data, or takes a new object's data and hands it on at Commit. Like a
    /// device's, a read hands over at most one transfer buffer (4096 bytes).
    /// </summary>
    class DeviceStream : IStream, ComTypes.IStream
    {
        private readonly MemoryStream data;
        private readonly Action<byte[]> commit;

        public DeviceStream(MemoryStream data, Action<byte[]> commit)
        {
            this.data = data;
            this.commit = commit;
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = data.Read(pv, 0, Math.Min(cb, 4096));
            if (pcbRead != IntPtr.Zero)
                Marshal.WriteInt32(pcbRead, read);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            data.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
                Marshal.WriteInt32(pcbWritten, cb);
        }

        public void Commit(int grfCommitFlags)
        {
            if (commit != null)
                commit(data.ToArray());
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long position = data.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
                Marshal.WriteInt64(plibNewPosition, position);
        }

        /// <summary>
        /// Only cbSize is filled in and grfStatFlag is ignored, so the type, name and times keep
        /// their defaults, whereas a COM stream's Stat reports at least its type as a stream.
        /// </summary>
        public void Stat(out ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new ComTypes.STATSTG();
            pstatstg.cbSize = data.Length;
        }

        public void SetSize(long libNewSize) { data.SetLength(libNewSize); }
        public void Revert() { }
        public void CopyTo(ComTypes.IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
        public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void Clone(out ComTypes.IStream ppstm) { throw new NotSupportedException(); }
    }
}
