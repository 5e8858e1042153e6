using System;
using System.IO;

namespace NhaxViewer
{
    /// <summary>
    /// Reads length-prefixed blocks at absolute offsets from a file opened read-only; it owns the
    /// reader and the file stream beneath it.
    /// </summary>
    internal class BlobReader : IDisposable
    {
        private BinaryReader m_rdr;
        private bool _disposed = false;
        /// <summary>
        /// Initializes a new instance of the <see cref="BlobReader"/> class.
        /// </summary>
        /// <param name="filename">The filename.</param>
        internal BlobReader(string filename)
        {
            m_rdr = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read));
        }
        /// <summary>
        /// Performs an explicit, controlled cleanup of all allocated resources by this instance
        /// </summary>
        public void Dispose()
        {
            InternalDispose(true);
        }
        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        void InternalDispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Dispose of resources held by this instance.
                    GC.SuppressFinalize(this);
                    if (m_rdr != null) { m_rdr.Dispose(); m_rdr = null; }
                }

                _disposed = true;
            }
        }
        internal byte[] ReadBlob(long offset, string password = null)
        {
            // Each read seeks first, so results never depend on where an earlier read left the
            // stream.
            m_rdr.BaseStream.Position = offset;
            int DataBlockSize = m_rdr.ReadInt32();
            // The size counts 8 header bytes, plus 4 more for a compressed block. A block of 12 or
            // fewer yields null, even when uncompressed.
            if (DataBlockSize - 8 - 4 < 1)
                return null;
            // Only bit 31 of the flags word matters: when set, the block is compressed.
            bool CompressedBlock = ((m_rdr.ReadUInt32() & (1u << 31)) != 0);
            byte[] r_data;
            if (CompressedBlock)
            {
                m_rdr.ReadInt32(); //skip the original size
                // A size of 100 gives 88 compressed bytes here, or 92 raw bytes in the other
                // branch.
                r_data = m_rdr.ReadBytes(DataBlockSize - 8 - 4);
                // Yields null when no decompression library was found.
                r_data = Compression.Decompress(r_data, password);
            }
            else
            {
                r_data = m_rdr.ReadBytes(DataBlockSize - 8);
            }
            return r_data;
        }
        internal long Position { get { return m_rdr.BaseStream.Position; } set { m_rdr.BaseStream.Position = value; } }
    }
}
