using System;
using System.IO;

namespace NhaxViewer
{
    /// <summary>
    /// Writes the blobs of an NHAX container as <see cref="BlobReader"/> reads them: int32 block size (header included),
    /// uint32 flags (bit 31 = compressed, low bits = kind), for a compressed block the int32 original size, then the data.
    /// </summary>
    internal class BlobWriter : IDisposable
    {
        private BinaryWriter m_wrt;

        internal BlobWriter(string filename)
        {
            m_wrt = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.Write));
        }

        public void Dispose()
        {
            if (m_wrt != null) { m_wrt.Dispose(); m_wrt = null; }
        }

        /// <summary>Writes one blob and returns the position after it, where the next blob starts.</summary>
        internal long WriteBlob(byte[] data, int kind, bool compress, string password = null)
        {
            byte[] w_data = compress ? Compression.Compress(data, password) : data;
            // The size counts its own header: 8 bytes for size and flags, 12 when the original
            // size follows. 100 compressed bytes give 112.
            m_wrt.Write(w_data.Length + (compress ? 12 : 8));
            // Bit 31 marks compression, so a kind with bit 31 set would read back as compressed.
            m_wrt.Write((uint)kind | (compress ? 1u << 31 : 0u));
            // Only compressed blocks carry the original length, between flags and data.
            if (compress)
                m_wrt.Write(data.Length);
            m_wrt.Write(w_data);
            // The stream is never rewound, so blobs are laid out back to back.
            return m_wrt.BaseStream.Position;
        }
    }
}
