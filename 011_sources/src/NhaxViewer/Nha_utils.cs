/*
 * Converts between byte arrays and marshalable structures by copying through a temporary unmanaged
 * buffer sized by Marshal.SizeOf, which each method allocates and frees.
 */
using System;

namespace NhaxViewer
{
    internal class Nha_utils
    {
        internal static object RawDeserialize(byte[] rawdatas, Type anytype)
        {
            int rawsize = System.Runtime.InteropServices.Marshal.SizeOf(anytype);
            // Returns null for null or too-short input; longer input is accepted and the extra
            // bytes are ignored, e.g. a 12-byte array for an 8-byte structure uses only the first
            // 8 bytes.
            if (rawdatas == null || rawsize > rawdatas.Length)
                return null;
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(rawsize);
            System.Runtime.InteropServices.Marshal.Copy(rawdatas, 0, buffer, rawsize);
            object retobj = System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, anytype);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            return retobj;
        }
        internal static byte[] RawSerialize(object anything)
        {
            int rawSize = System.Runtime.InteropServices.Marshal.SizeOf(anything);
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(rawSize);
            // false because the buffer is freshly allocated, so there is no earlier structure
            // content to free first.
            System.Runtime.InteropServices.Marshal.StructureToPtr(anything, buffer, false);
            byte[] rawDatas = new byte[rawSize];
            System.Runtime.InteropServices.Marshal.Copy(buffer, rawDatas, 0, rawSize);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            return rawDatas;
        }
    }
}
