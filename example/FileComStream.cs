/*
 * Presents a file as a COM IStream by opening it read-only in the constructor and passing reads on
 * to that FileStream. Only Read and Stat do work; every other member throws NotSupportedException,
 * so a consumer can only read forward from the start and ask for the length and name.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace NorraTro
{
    // A file opened as the IStream that the shell hands to a thumbnail handler.
    public class FileComStream : IStream
    {
        private readonly string _path;
        private readonly FileStream _file;

        public FileComStream(string path)
        {
            _path = path;
            // File.OpenRead throws at once for a missing or unreadable path, so a bad path fails
            // construction rather than the first Read.
            _file = File.OpenRead(path);
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            // FileStream.Read may return fewer than cb bytes, and returns 0 at end of file.
            int read = _file.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.WriteInt32(pcbRead, read);
            }
        }

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG();
            pstatstg.cbSize = _file.Length;
            pstatstg.pwcsName = Path.GetFileName(_path);
        }

        public void Clone(out IStream ppstm) { throw new NotSupportedException(); }
        public void Commit(int grfCommitFlags) { throw new NotSupportedException(); }
        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
        public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void Revert() { throw new NotSupportedException(); }
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotSupportedException(); }
        public void SetSize(long libNewSize) { throw new NotSupportedException(); }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void Write(byte[] pv, int cb, IntPtr pcbWritten) { throw new NotSupportedException(); }
    }
}
