// The cash-register host's native types and CRT helpers that the services name. The host's export layer (file2.cs,
// out of the build) declares them natively; these are their managed forms with the same layout.
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// A window handle of the host (only its pointer is handed on)
/// </summary>
internal struct HWND__
{
    /// <summary>
    /// The field is never read. Only pointers to this type are passed on.
    /// </summary>
    public int unused;
}

/// <summary>
/// Reference number and card brand of a card payment, filled in for the host (file2.cs InitEposRefNo/CopyEposRefNo)
/// </summary>
internal unsafe struct tagEposRefNo
{
    /// <summary>
    /// Fixed 30-byte buffers lie inline, so the struct is 60 bytes.
    /// </summary>
    public fixed sbyte RefNo[30];
    public fixed sbyte Brand[30];
}

internal static class Module1
{
    /// <summary>
    /// char* of the host to a string
    /// </summary>
    internal static unsafe string jt(sbyte* p)
    {
        // The string constructor reads up to the first zero byte using the system's default ANSI
        // code page.
        return new string(p);
    }

    /// <summary>
    /// Allocates memory that the host frees (malloc)
    /// </summary>
    internal static unsafe void* xo(uint size)
    {
        // AllocHGlobal throws OutOfMemoryException on failure instead of returning null.
        return (void*)Marshal.AllocHGlobal((IntPtr)size);
    }

    /// <summary>
    /// Bytes of the host to an array
    /// </summary>
    internal static unsafe byte[] FromHost(byte* data, int size)
    {
        // The caller must ensure size is non-negative and that data holds at least size bytes.
        byte[] result = new byte[size];
        for (int index = 0; index < size; index++)
        {
            result[index] = data[index];
        }

        return result;
    }

    /// <summary>
    /// An array to memory that the host frees, and its size (null stays null)
    /// </summary>
    internal static unsafe byte* ToHost(byte[] data, int* size)
    {
        *size = data == null ? 0 : data.Length;
        // A null array yields a null pointer and size 0, so the copy loop does not run.
        byte* result = data == null ? null : (byte*)xo((uint)data.Length);
        for (int index = 0; index < *size; index++)
        {
            result[index] = data[index];
        }

        return result;
    }

    /// <summary>
    /// A string to an ANSI char* that the host frees
    /// </summary>
    internal static unsafe sbyte* ToHost(string text)
    {
        int size;
        // "\0" is appended before encoding, so the result is zero-terminated in the default ANSI
        // code page.
        return (sbyte*)ToHost(Encoding.Default.GetBytes(text + "\0"), &size);
    }
}

internal static class ManagedExports
{
    /// <summary>
    /// char* of the host to a string
    /// </summary>
    internal static unsafe string jt(sbyte* p)
    {
        return Module1.jt(p);
    }
}
