using System.Runtime.InteropServices;

namespace WpfNoah
{
    /// <summary>
    /// Root blob of an NHAX container (first blob, kind 513): the magic number and the offsets of the blobs that follow.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct RootxSection
    {
        /// <summary>
        /// Sequential layout keeps these four int64 fields in declared order, 32 bytes in all.
        /// </summary>
        public long MagicNumber;
        public long PatientDirectoryOffset;
        public long UserOffset;
        public long MiscOffset;
    }
}
