/*
 * Compresses and decompresses byte arrays through SharpZipLib, which is used only if that assembly
 * can be loaded at run time. The first call to Compress, Decompress or ZipType runs the detection
 * once and caches the result in a static field shared by all callers. Without a password the data
 * goes through a raw deflate stream. With a password it is wrapped in, or read back from, a zip
 * archive. When the library is missing, Compress returns the input unchanged while Decompress
 * returns null.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace NhaxViewer
{
    internal class Compression
    {
        internal enum ZipCompressionAssembly
        {
            NotInitialized = 0,
            None,
            Java,
            ICSharpLib,
            GZip,
        };
        /// <summary>
        /// Starts as NotInitialized, the default zero value, which is the only state in which
        /// DetectCompressionMethod does any work.
        /// </summary>
        private static ZipCompressionAssembly m_ZipType;
        internal static ZipCompressionAssembly ZipType
        {
            get
            {
                DetectCompressionMethod();
                return m_ZipType;
            }
        }

        internal static void DetectCompressionMethod()
        {
            // Detection runs once; later calls return at once, even when the library was not
            // found.
            if (m_ZipType != ZipCompressionAssembly.NotInitialized) 
                return;
            try
            {
                // Set to None before the load attempt, so a failure still leaves a settled value
                // and detection is not retried.
                m_ZipType = ZipCompressionAssembly.None;
                if (AssemblyLoader("ICSharpCode.SharpZipLib") != null)
                {
                    m_ZipType = ZipCompressionAssembly.ICSharpLib;
                }
            }
            catch (Exception e) { System.Diagnostics.Trace.WriteLine(e); }
        }
        /// <summary>
        /// Returns null only when the assembly file is not found; other load errors propagate to
        /// DetectCompressionMethod, which writes them to Trace.
        /// </summary>
        private static Assembly AssemblyLoader(string LoadedAssemblyName)
        {
            try
            {
                return Assembly.Load(LoadedAssemblyName);
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            return null;
        }
        internal static byte[] Compress(byte[] s, string password)
        {
            DetectCompressionMethod();
            // Only ICSharpLib has a case; every other type falls through and returns the input
            // uncompressed.
            switch (m_ZipType)
            {
                case ZipCompressionAssembly.ICSharpLib:
                    if (string.IsNullOrEmpty(password))
                        return CompressWithSharpZipLib(s);
                    else
                        return CompressWithSharpZipLibWithPassword(s, password);
            }
            return s;
        }

        internal static byte[] Decompress(byte[] s, string password)
        {
            DetectCompressionMethod();
            // Unlike Compress, the fall-through here returns null, so BlobReader.ReadBlob gets
            // null for a compressed block when SharpZipLib is unavailable.
            switch (m_ZipType)
            {
                case ZipCompressionAssembly.ICSharpLib:
                    if (string.IsNullOrEmpty(password))
                        return DecompressWithSharpZipLib(s);
                    else
                        return DecompressWithSharpZipLibWithPassword(s, password);
            }
            return null;
        }

        private static byte[] DecompressWithSharpZipLib(byte[] s)
        {
            using (MemoryStream decompressed = new MemoryStream())
            {
                ICSharpCode.SharpZipLib.Zip.Compression.Inflater decompressor = new ICSharpCode.SharpZipLib.Zip.Compression.Inflater();
                decompressor.SetInput(s);
                byte[] buffer = new byte[1024];
                // Inflates in 1024-byte chunks; a zero count means the inflater needs more input
                // than it was given, so the loop stops and returns what was produced so far.
                while (!decompressor.IsFinished)
                {
                    int count = decompressor.Inflate(buffer);
                    decompressed.Write(buffer, 0, count);
                    if (count == 0)
                        break;
                }
                return decompressed.ToArray();
            }
        }
        private static byte[] CompressWithSharpZipLib(byte[] s)
        {
            using (MemoryStream compressed = new MemoryStream())
            {
                // -1 selects the library's default compression level.
                ICSharpCode.SharpZipLib.Zip.Compression.Deflater compressor = new ICSharpCode.SharpZipLib.Zip.Compression.Deflater(-1);
                compressor.SetInput(s);
                // Finish must come before the loop so that Deflate flushes all pending output and
                // IsFinished can become true.
                compressor.Finish();
                byte[] buffer = new byte[1024];
                while (!compressor.IsFinished)
                {
                    int count = compressor.Deflate(buffer);
                    compressed.Write(buffer, 0, count);
                    if (count == 0)
                        break;
                }
                return compressed.ToArray();
            }
        }

        private static byte[] DecompressWithSharpZipLibWithPassword(byte[] s, string password)
        {
            using (MemoryStream memoryInput = new MemoryStream(s))
            using (MemoryStream decompressed = new MemoryStream())
            {
                // Reads the input as a zip archive; the password is needed to read encrypted
                // entries.
                ICSharpCode.SharpZipLib.Zip.ZipFile zipEntries = new ICSharpCode.SharpZipLib.Zip.ZipFile(memoryInput)
                {
                    Password = password
                };
                // Every file entry is appended in order, so an archive made by
                // CompressWithSharpZipLibWithPassword, which holds a single entry, yields the
                // original bytes.
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry zipEntry in zipEntries)
                {
                    if (zipEntry.IsFile)
                    {
                        using (Stream input = zipEntries.GetInputStream(zipEntry))
                        {
                            input.CopyTo(decompressed);
                        }
                    }
                }
                return decompressed.ToArray();
            }
        }
        private static byte[] CompressWithSharpZipLibWithPassword(byte[] s, string password)
        {
            MemoryStream ms = new MemoryStream();
            ICSharpCode.SharpZipLib.Zip.ZipOutputStream compressor = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(ms);
            compressor.Password = password;
            compressor.SetLevel(9); // 0 - store only to 9 - means best compression
            ICSharpCode.SharpZipLib.Zip.ZipEntry entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry("Data");
            entry.DateTime = DateTime.Now;
            // 256 requests AES encryption of the entry with the password.
            entry.AESKeySize = 256;
            compressor.PutNextEntry(entry);
            compressor.Write(s, 0, s.Length);
            compressor.CloseEntry();
            // Keeps Close from closing the MemoryStream, so its bytes can still be read below.
            compressor.IsStreamOwner = false;
            compressor.Close();
            ms.Position = 0;
            return ms.ToArray();
        }
    }
}
