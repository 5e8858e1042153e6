/*
 * Copies size bytes from the native buffer into a managed array and returns true. With size 0 the
 * array is empty and the loop does not run.
 */
using System.Runtime.InteropServices;
using lorvoRa;

internal class ZvtPrintService
{
    [return: MarshalAsAttribute(UnmanagedType.U1)]
    public static unsafe bool PrintReceiptFromTlv(byte* buffer, uint size, sbyte* info)
    {
        byte[] Data = new byte[(int)size];
        for (uint index = 0u; index < size; index++)
        {
            Data[(int)index] = buffer[index];
        }

        return true;
    }

    public ZvtPrintService()
    {
    }
}
