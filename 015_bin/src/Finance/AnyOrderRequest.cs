using System.Runtime.InteropServices;

namespace lorvoRa.bradelor.Finance
{
    public partial class AnyOrderRequest
    {
        [DllImport("bradelor.dll", EntryPoint = "?FindFirstByRecord@AnyOrderRequest@Finance@lorvoRa@@SQAHXZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int FindFirstByRecord();

        [DllImport("bradelor.dll", EntryPoint = "?FindNextByRecord@AnyOrderRequest@Finance@lorvoRa@@SQAHH@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int FindNextByRecord(int A_0);

        [DllImport("bradelor.dll", EntryPoint = "?FindById@AnyOrderRequest@Finance@lorvoRa@@SA_NH@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool FindById(int A_0);

        public static void OpenOrderDialog(int dbkey)
        {
            if (dbkey != 0)
                OpenOrderDialogNative(dbkey);
        }

        [DllImport("bradelor.dll", EntryPoint = "?ArchiveOrderIfPossible@AnyOrderRequest@Finance@lorvoRa@@SQAHH_N@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int ArchiveOrderIfPossible(int __unnamed000, [MarshalAs(UnmanagedType.U1)] bool Update);

        [DllImport("bradelor.dll", EntryPoint = "?CreateLogEntry@AnyOrderRequest@Finance@lorvoRa@@SAPADHH@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public unsafe static extern string CreateLogEntry(int A_0, int A_1);

        [DllImport("bradelor.dll", EntryPoint = "?IsMarked@AnyOrderRequest@Finance@lorvoRa@@SA_NH@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsMarked(int A_0);

        [DllImport("bradelor.dll", EntryPoint = "?TransBegin@AnyOrderRequest@Finance@lorvoRa@@SAXXZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void TransBegin();

        [DllImport("bradelor.dll", EntryPoint = "?TransEnd@AnyOrderRequest@Finance@lorvoRa@@SAXXZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void TransEnd();

        [DllImport("bradelor.dll", EntryPoint = "?TransAbort@AnyOrderRequest@Finance@lorvoRa@@SAXXZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void TransAbort();
    }
}
