// Stand-in for the native cash-register core bradelor.dll: its named exports (EposCfg, ESR3, AnyOrderRequest, Gac,
// Shortcut, Password, Abacus, SEPA) for the 015 classes. Plain: one store and cash desk, no orders, no patients, no
// export lock; the global assembly cache is a list in memory that GacInstall fills.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace lorvoRa.bradelor
{
    internal static class BradelorDll
    {
        internal const int DefaultStoreId = 1;
        internal const int DefaultCashDeskId = 1;
        internal const int DefaultWorkplaceId = 1;

        // ?...@EposCfg@lorvoRa@@: the switches of the cash-desk configuration are all off
        internal static class EposCfg
        {
            internal static int GetCurrentCashDeskId() => DefaultCashDeskId;
            internal static int GetCurrentWorkplaceId() => DefaultWorkplaceId;
            internal static bool Switch(string Name) => false;
        }

        // ?...@ESR3@lorvoRa@@
        internal static class ESR3
        {
            internal static string LanguageIdAsString() => lorvoRa.bradelor.Environment.GetLanguageName();
            internal static void Login(ref bool IsLoggedIn) { IsLoggedIn = true; }
        }

        // ?...@AnyOrderRequest@Finance@lorvoRa@@: the order table is empty
        internal static class AnyOrderRequest
        {
            internal static int FindFirstByRecord() => 0;
            internal static int FindNextByRecord(int DBKey) => 0;
            internal static bool FindById(int DBKey) => false;
            internal static int FindByKey(int Branch, int OrderNo, DateTime Date) => 0;
            internal static int ArchiveOrderIfPossible(int DBKey, bool Update) => 0;
            internal static string CreateLogEntry(int DBKey, int Kind) => "";
            internal static bool IsMarked(int DBKey) => false;
            internal static void OpenOrderDialog(int DBKey) { }
            internal static void TransBegin() { }
            internal static void TransEnd() { }
            internal static void TransAbort() { }
        }

        // ESR3 payments booked through ESR3Entry.Save
        internal sealed class Esr3Booking
        {
            internal uint DBKey; internal int Amount; internal bool Plus; internal bool Undo;
            internal DateTime ValueDate; internal string Source; internal uint TransactionDBKey; internal string Info;
        }
        internal static readonly List<Esr3Booking> Esr3Bookings = new List<Esr3Booking>();

        // Global assembly cache: entries are { Name, "Version=..", "Culture=..", "PublicKeyToken=.." }
        private static readonly List<string[]> GacEntries = new List<string[]>();

        internal static string[][] GacEnum()
        {
            lock (GacEntries) return GacEntries.ToArray();
        }

        internal static uint GacInstall(string Path)
        {
            AssemblyName name;
            try { name = AssemblyName.GetAssemblyName(Path); }
            catch (Exception) { return 0x80070002; }
            byte[] token = name.GetPublicKeyToken();
            string[] entry =
            {
                name.Name,
                "Version=" + name.Version,
                "Culture=" + (string.IsNullOrEmpty(name.CultureName) ? "neutral" : name.CultureName),
                "PublicKeyToken=" + (token == null || token.Length == 0 ? "null" : string.Concat(token.Select(b => b.ToString("x2"))))
            };
            lock (GacEntries)
            {
                GacEntries.RemoveAll(e => string.Join(", ", e) == string.Join(", ", entry));
                GacEntries.Add(entry);
            }
            return 0;
        }

        // Name is a simple name or a full display name as Gac.IsInstalled answers it
        internal static uint GacUninstall(string Name)
        {
            lock (GacEntries)
                return GacEntries.RemoveAll(e => string.Equals(e[0], Name, StringComparison.OrdinalIgnoreCase) || string.Join(", ", e) == Name) > 0 ? 0u : 1u;
        }
    }

    namespace Finance
    {
        public partial class AnyOrderRequest
        {
            public static int FindByKey(int Branch, int OrderNo, DateTime Date) => BradelorDll.AnyOrderRequest.FindByKey(Branch, OrderNo, Date);

            private static void OpenOrderDialogNative(int DBKey) => BradelorDll.AnyOrderRequest.OpenOrderDialog(DBKey);
        }
    }

    public partial class Gac
    {
        public static string[][] GacEnum() => BradelorDll.GacEnum();
        public static uint GacInstall(string Path) => BradelorDll.GacInstall(Path);
        public static uint GacUninstall(string Name) => BradelorDll.GacUninstall(Name);
    }

    public partial class Shortcut
    {
        public static bool IsInactivatedPaymentMode(int Account) => false;
        public static string GetPatientName(int DBKey) => "";
        public static string GetClearingOfficeName(int Id, int IsClearing) => "";
        /// <summary>Writes a repaired RKSV signature into a posting; the journal here holds no RKSV signatures</summary>
        public static bool RepairSignature(int DatabaseId, int StoreId, int PostingId, byte[] Signature, byte[] RefSignature, byte[] SerialNo) => false;
    }

    public partial class Password
    {
        public static string GetExportLock() => "";
        public static bool ExportLockExists() => false;
    }

    public partial class AbacusService
    {
        /// <summary>The nominal account number as text</summary>
        public static string GetNominalAccountNoAsString(int Account) => Account.ToString();
    }

    public partial class ESR3Entry
    {
        /// <summary>Reads the order of the key; with no order behind it the fields stay empty</summary>
        public void Read(uint Key)
        {
            DBKey = Key;
            DebtorName = Reference = Amount = Branch = OrderNo = OrderDate = "";
        }

        /// <summary>true if a payment from this source is booked on this order and not undone</summary>
        public bool IsAlreadyBooked(string Source)
        {
            lock (BradelorDll.Esr3Bookings)
            {
                var bookings = BradelorDll.Esr3Bookings.Where(b => b.DBKey == DBKey && b.Source == Source).ToList();
                return bookings.Count(b => !b.Undo) > bookings.Count(b => b.Undo);
            }
        }

        public static void Save(uint DBKey, int Amount, bool Plus, bool Undo, DateTime ValueDate, string Source, uint TransactionDBKey, string Info)
        {
            lock (BradelorDll.Esr3Bookings)
                BradelorDll.Esr3Bookings.Add(new BradelorDll.Esr3Booking { DBKey = DBKey, Amount = Amount, Plus = Plus, Undo = Undo, ValueDate = ValueDate, Source = Source, TransactionDBKey = TransactionDBKey, Info = Info });
        }
    }

    public partial class SepaEntry
    {
        /// <summary>Reads the order of the key; with no order behind it the fields stay empty</summary>
        public SepaEntry Read(uint FullId, uint BankId, uint DataId)
        {
            Patient = Clubmark = DebtorName = DebtorIBAN = DebtorBIC = CreditorName = CreditorIBAN = CreditorBIC = CreditorID = "";
            Mandate = Remarks = End2End = Amount = OrderNo = LastPosting = DateOfSignature = "";
            return this;
        }

        public static void GetInfo(uint Oaid, uint Store, string Mandate, ref string OrderNo, ref int Rejected, ref string Patient, ref string Clubmark)
        {
        }

        public static void Undo(uint Oaid, uint Store, uint Unit, uint OrderLine, string Mandate, uint SerialDate, uint Reserved)
        {
        }

        public static string GetMandate(uint DBKey, uint ShortKind, uint Compatible) => "";

        /// <summary>Posts the debit on the order; with no order nothing is posted and the trace numbers stay 0</summary>
        public static string Save(uint DBKey, bool Post, string Mandate, string Text, ref uint Oaid, ref uint Store, ref uint Reserved, ref uint Unit, ref uint OrderLine) => "";
    }
}
