/*
 * Copies size bytes from the native buffer into a managed array and passes it, together with
 * Module1.jt applied to info, to wellatra.EftPrint.PrintReceipt. It reports true whenever that
 * call returns without throwing.
 */
using System.Runtime.InteropServices;

internal class EFTPrintService
{
    [return: MarshalAsAttribute(UnmanagedType.U1)]
    public static unsafe bool PrintReceiptFromEft(byte* buffer, uint size, sbyte* info)
    {
        byte[] Data = new byte[(int)size];
        for (uint index = 0u; index < size; index++)
        {
            Data[(int)index] = buffer[index];
        }

        wellatra.EftPrint.PrintReceipt(Data, Module1.jt(info));
        return true;
    }

    public EFTPrintService()
    {
    }
}
