/*
 * Holds one record's database key, set only by the constructor, and its text fields. The two
 * static members pass straight through to the native ESR3 functions in BradelorDll and add no
 * logic of their own.
 */
using System.Runtime.InteropServices;

namespace lorvoRa.bradelor
{
    public partial class ESR3Entry
    {
        public uint DBKey;

        public string DebtorName;

        public string Reference;

        public string Amount;

        public string Branch;

        public string OrderNo;

        public string OrderDate;

        public unsafe static string LanguageIdAsString() => BradelorDll.ESR3.LanguageIdAsString();

        public static void Login(ref bool IsLoggedIn) => BradelorDll.ESR3.Login(ref IsLoggedIn);

        public ESR3Entry(uint Key)
        {
            DBKey = Key;
        }
    }
}
