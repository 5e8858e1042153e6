/*
 * Static wrappers that forward three calls to Module1 and return its results unchanged, with
 * TseBackup's bool marshalled as one byte.
 */
using System.Runtime.InteropServices;

namespace lorvoRa.bradelor.TSE
{
    public partial class asign
    {
        public static int initializeDescriptionSet()
        {
            return Module1.afpm();
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool TseBackup()
        {
            return Module1.afpz();
        }

        public static void ResetAsignObj()
        {
            Module1.afqa();
        }
    }   
}
