/*
 * Static pass-throughs to the native AnyOrderRequest functions in BradelorDll. OpenOrderDialog is
 * the only one that checks its argument. TransBegin, TransEnd and TransAbort are plain forwards,
 * so pairing them is left to the callers.
 */
using System.Runtime.InteropServices;

namespace lorvoRa.bradelor.Finance
{
    public partial class AnyOrderRequest
    {
        public static int FindFirstByRecord() => BradelorDll.AnyOrderRequest.FindFirstByRecord();

        public static int FindNextByRecord(int A_0) => BradelorDll.AnyOrderRequest.FindNextByRecord(A_0);

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FindById(int A_0) => BradelorDll.AnyOrderRequest.FindById(A_0);

        /// <summary>
        /// A key of 0 is ignored and no native dialog opens. Any other value, including a negative
        /// one, is passed on.
        /// </summary>
        public static void OpenOrderDialog(int dbkey)
        {
            if (dbkey != 0)
                OpenOrderDialogNative(dbkey);
        }

        /// <summary>
        /// The Update flag is marshalled as a single byte, and the native integer result is
        /// returned unchanged.
        /// </summary>
        public static int ArchiveOrderIfPossible(int __unnamed000, [MarshalAs(UnmanagedType.U1)] bool Update) => BradelorDll.AnyOrderRequest.ArchiveOrderIfPossible(__unnamed000, Update);

        public unsafe static string CreateLogEntry(int A_0, int A_1) => BradelorDll.AnyOrderRequest.CreateLogEntry(A_0, A_1);

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsMarked(int A_0) => BradelorDll.AnyOrderRequest.IsMarked(A_0);

        public static void TransBegin() => BradelorDll.AnyOrderRequest.TransBegin();

        public static void TransEnd() => BradelorDll.AnyOrderRequest.TransEnd();

        public static void TransAbort() => BradelorDll.AnyOrderRequest.TransAbort();
    }
}
