using System.Runtime.InteropServices;

namespace lorvoRa.bradelor
{
    public class ESR3Entry
    {
        public uint DBKey;

        public string DebtorName;

        public string Reference;

        public string Amount;

        public string Branch;

        public string OrderNo;

        public string OrderDate;

        [DllImport("bradelor.dll", EntryPoint = "?LanguageIdAsString@ESR3@lorvoRa@@SAPADXZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public unsafe static extern string LanguageIdAsString();

        [DllImport("bradelor.dll", EntryPoint = "?Login@ESR3@lorvoRa@@SAXAA_N@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void Login(ref bool IsLoggedIn);

        public ESR3Entry(uint Key)
        {
            DBKey = Key;
        }
    }
}
