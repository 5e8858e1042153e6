// Stand-in for the posting journal of the native cash-register core bradelor.dll: the native side of the wrapper
// 015_bin/src/lorvoRa/bradelor/Finance/Transaction.cs, that is the structs lorvoRa::Finance::Transaction and lorvoRa::Shortcut, their
// construction and the core functions on them. The journal is held in memory and is empty unless a caller adds postings
// (CreateStandardOpeningBalance, CreateStandardFinalBalance); the native struct holds the cursor key and the key of the
// loaded posting. There are no orders, patients, cashiers or RKSV signatures behind the postings here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Native = lorvoRa.Finance.Transaction;

namespace lorvoRa.Finance
{
    /// <summary>The core's posting object: cursor key and key of the loaded posting</summary>
    public struct Transaction
    {
        internal int Key, LoadedKey;
    }
}

namespace lorvoRa
{
    /// <summary>The core's patient shortcut (no patients here)</summary>
    public struct Shortcut
    {
    }
}

namespace lorvoRa.bradelor.Finance
{
    public partial class Transaction
    {
        internal sealed class Line
        {
            internal int DebitAccount, CreditAccount, Amount, Taxrate, Quantity;
            internal string Memo = "";
        }

        internal sealed class Posting
        {
            internal int Key, Id, StoreId, CashDeskId, BalanceId, AccountingPeriod, CashierId;
            internal DateTime Date;
            internal List<Line> Lines = new List<Line>();
        }

        internal static readonly List<Posting> Journal = new List<Posting>();

        // the core's strings stay valid while the process runs
        private static readonly Dictionary<string, IntPtr> AnsiStrings = new Dictionary<string, IntPtr>();

        private static unsafe sbyte* Ansi(string Value)
        {
            lock (AnsiStrings)
            {
                if (!AnsiStrings.TryGetValue(Value, out IntPtr p))
                    AnsiStrings[Value] = p = Marshal.StringToHGlobalAnsi(Value);
                return (sbyte*)p;
            }
        }

        private static unsafe void* AllocateNative(uint Size) => (void*)Marshal.AllocHGlobal((int)Size);
        private static unsafe void FreeNative(void* p, uint Size) => Marshal.FreeHGlobal((IntPtr)p);

        private static unsafe Native* Construct(Native* p)
        {
            *p = default(Native);
            return p;
        }

        // a posting that the host hands in: take its cursor
        private static unsafe Native* Construct(Native* p, void* Posting)
        {
            *p = default(Native);
            p->Key = ((Native*)Posting)->Key;
            return p;
        }

        private static unsafe lorvoRa.Shortcut* Construct(lorvoRa.Shortcut* p)
        {
            *p = default(lorvoRa.Shortcut);
            return p;
        }

        private static unsafe void Destruct(Native* p) { }
        private static unsafe void Destruct(lorvoRa.Shortcut* p) { }

        private static Posting Find(Func<Posting, bool> Match, bool Last = false)
        {
            lock (Journal) return Last ? Journal.LastOrDefault(Match) : Journal.FirstOrDefault(Match);
        }

        private static unsafe bool MoveTo(Native* p, Posting Found)
        {
            if (Found == null) return false;
            p->Key = Found.Key;
            return true;
        }

        private static unsafe Posting Current(Native* p) => Find(x => x.Key == p->Key);
        private static unsafe Posting Loaded(Native* p) => p->LoadedKey == 0 ? null : Find(x => x.Key == p->LoadedKey);

        private static unsafe bool FindFirstByIndex(Native* p) => MoveTo(p, Find(x => true));
        private static unsafe bool FindNextByIndex(Native* p) => MoveTo(p, Find(x => x.Key > p->Key));
        private static unsafe bool FindRightByIndex(Native* p) => MoveTo(p, Find(x => x.Key < p->Key, true));

        private static unsafe bool FindFirstByDate(Native* p, DateTime From, DateTime To) => MoveTo(p, Find(x => x.Date >= From && x.Date <= To));
        private static unsafe bool FindFirstByDate(Native* p, DateTime From, DateTime To, int StoreId) => MoveTo(p, Find(x => x.StoreId == StoreId && x.Date >= From && x.Date <= To));
        private static unsafe bool FindNextByDate(Native* p, DateTime To) => MoveTo(p, Find(x => x.Key > p->Key && x.Date <= To));
        private static unsafe bool FindNextByDate(Native* p, DateTime To, int StoreId) => MoveTo(p, Find(x => x.Key > p->Key && x.StoreId == StoreId && x.Date <= To));

        private static unsafe bool FindByTransactionNo(Native* p, int Id, int StoreId, int CashDeskId) => MoveTo(p, Find(x => x.Id == Id && x.StoreId == StoreId));
        private static unsafe bool FindPreviousByTransactionNo(Native* p, int Id, int StoreId, int CashDeskId)
        {
            lock (Journal) return MoveTo(p, Journal.Where(x => x.StoreId == StoreId && x.Id < Id).OrderBy(x => x.Id).LastOrDefault());
        }
        private static unsafe bool FindNextByTransactionNo(Native* p, int Id, int StoreId, int CashDeskId)
        {
            lock (Journal) return MoveTo(p, Journal.Where(x => x.StoreId == StoreId && x.Id > Id).OrderBy(x => x.Id).FirstOrDefault());
        }
        private static unsafe bool FindByStore(Native* p, int StoreId, int Id) => MoveTo(p, Find(x => x.StoreId == StoreId && x.Id >= Id));

        private static unsafe bool NavigateExportStart(Native* p, int StoreId, DateTime MinDate, int MinId) => MoveTo(p, Find(x => x.StoreId == StoreId && x.Date >= MinDate && x.Id >= MinId));
        private static unsafe bool NavigateExportNext(Native* p, int StoreId) => MoveTo(p, Find(x => x.Key > p->Key && x.StoreId == StoreId));

        private static unsafe bool SetCurrentKey(Native* p, int Key)
        {
            p->Key = Key;
            return true;
        }
        private static unsafe bool SetCurrentKey(Native* p) => Current(p) != null;
        private static unsafe int GetCurrentKey(Native* p) => p->Key;

        private static unsafe bool Load(Native* p)
        {
            p->LoadedKey = Current(p)?.Key ?? 0;
            return p->LoadedKey != 0;
        }
        private static unsafe bool LoadWithPurchase(Native* p) => Load(p);
        private static unsafe bool StructuralLoad(Native* p) => Load(p);
        private static unsafe bool Resign(Native* p) => false;

        private static unsafe int FindAccountingPeriod(Native* p) => Current(p)?.AccountingPeriod ?? 0;
        private static unsafe int FindPatientId(Native* p) => 0;
        private static unsafe sbyte* FindPatientNo(Native* p) => Ansi("");

        private static unsafe int GetId(Native* p) => Loaded(p)?.Id ?? 0;
        // serial date: Julian day number (2415021 = 01.01.1900); time: milliseconds of the day
        private static unsafe int GetTransactionDate(Native* p) => Loaded(p) is Posting x ? (x.Date.Date - new DateTime(1900, 1, 1)).Days + 2415021 : 0;
        private static unsafe int GetTransactionTime(Native* p) => (int)(Loaded(p)?.Date.TimeOfDay.TotalMilliseconds ?? 0);
        private static unsafe int GetCashDeskId(Native* p) => Loaded(p)?.CashDeskId ?? 0;
        private static unsafe int GetBalanceId(Native* p) => Loaded(p)?.BalanceId ?? 0;
        private static unsafe int GetStoreId(Native* p) => Loaded(p)?.StoreId ?? 0;
        private static unsafe sbyte* GetStoreName(Native* p) => Ansi(lorvoRa.bradelor.Environment.GetStoreName(GetStoreId(p)));
        private static unsafe int GetAccountingPeriod(Native* p) => Loaded(p)?.AccountingPeriod ?? 0;
        private static unsafe int GetCashierId(Native* p) => Loaded(p)?.CashierId ?? 0;
        private static unsafe int GetLength(Native* p) => Loaded(p)?.Lines.Count ?? 0;

        private static unsafe Line GetLine(Native* p, int Index) => Loaded(p) is Posting x && Index >= 1 && Index <= x.Lines.Count ? x.Lines[Index - 1] : new Line();
        private static unsafe int GetDebitAccount(Native* p, int Index) => GetLine(p, Index).DebitAccount;
        private static unsafe int GetCreditAccount(Native* p, int Index) => GetLine(p, Index).CreditAccount;
        private static unsafe int GetAmount(Native* p, int Index) => GetLine(p, Index).Amount;
        private static unsafe int GetTaxrate(Native* p, int Index) => GetLine(p, Index).Taxrate;
        private static unsafe int GetQuantity(Native* p, int Index) => GetLine(p, Index).Quantity;
        private static unsafe sbyte* GetMemo(Native* p, int Index) => Ansi(GetLine(p, Index).Memo);

        private static unsafe int GetCheckDigit(Native* p) => 0;
        private static unsafe int GetOrderId(Native* p) => 0;
        private static unsafe int GetOrderNumber(Native* p) => 0;
        private static unsafe int GetBranchOfOrder(Native* p) => 0;
        private static unsafe sbyte* GetInvoiceNoAsString(Native* p) => Ansi("");
        private static unsafe int GetPatientId(Native* p) => 0;
        private static unsafe sbyte* GetCashierName(Native* p) => Ansi("");
        private static unsafe sbyte* GetCashierLastName(Native* p) => Ansi("");
        private static unsafe sbyte* GetCashierFirstName(Native* p) => Ansi("");
        private static unsafe bool IsReversal(Native* p) => false;
        private static unsafe bool IsComplete(Native* p) => Loaded(p) != null;
        private static unsafe bool IsVoid(Native* p) => false;
        private static unsafe bool IsLegal(Native* p) => Loaded(p) != null;
        private static unsafe bool Is0xFF(Native* p) => false;
        private static unsafe bool Is0xFC(Native* p) => false;
        private static unsafe bool IsConformity(Native* p) => Loaded(p) != null;

        private static unsafe bool LoadPatient(lorvoRa.Shortcut* p, int PatientId) => false;
        private static unsafe sbyte* GetLastName(lorvoRa.Shortcut* p) => Ansi("");
        private static unsafe sbyte* GetFirstName(lorvoRa.Shortcut* p) => Ansi("");
        private static unsafe sbyte* GetName(lorvoRa.Shortcut* p) => Ansi("");
        private static unsafe sbyte* GetAddressXML(lorvoRa.Shortcut* p, int PatientId) => Ansi("");

        // RKSV signature data: none without a signature card
        private static unsafe int GetRkSvCryptography(Native* p) => 0;
        private static unsafe int GetRkSvSignatureKind(Native* p) => 0;
        private static unsafe byte* GetRkSvPrevConcatSig(Native* p) => null;
        private static unsafe int GetRkSvPrevConcatSigLength(Native* p) => 0;
        private static unsafe byte* GetRkSvSerialNumber(Native* p) => null;
        private static unsafe int GetRkSvSerialNumberLength(Native* p) => 0;
        private static unsafe byte* GetRkSvSignature(Native* p) => null;
        private static unsafe int GetRkSvSignatureLength(Native* p) => 0;
        private static unsafe byte* GetRkSvConcatSig(Native* p) => null;
        private static unsafe long GetRkSvCounter(Native* p) => 0;
        private static unsafe int GetRkSvAmountByStandardRated(Native* p) => 0;
        private static unsafe int GetRkSvAmountByReducedRated1(Native* p) => 0;
        private static unsafe int GetRkSvAmountByReducedRated2(Native* p) => 0;
        private static unsafe int GetRkSvAmountByZeroRated(Native* p) => 0;
        private static unsafe int GetRkSvAmountByDiverseRated(Native* p) => 0;

        private static bool AddBalance(int StoreId, int CashDeskId, int CashierId, bool Final)
        {
            lock (Journal)
            {
                var store = Journal.Where(p => p.StoreId == StoreId).ToList();
                Journal.Add(new Posting
                {
                    Key = Journal.Count == 0 ? 1 : Journal.Max(p => p.Key) + 1,
                    Id = store.Count == 0 ? 1 : store.Max(p => p.Id) + 1,
                    StoreId = StoreId,
                    CashDeskId = CashDeskId,
                    CashierId = CashierId,
                    BalanceId = Final ? store.Count(p => p.BalanceId > 0) + 1 : 0,
                    AccountingPeriod = DateTime.Now.Year,
                    Date = DateTime.Now
                });
            }
            return true;
        }
    }
}

namespace lorvoRa.bradelor
{
    public partial class EposCfg
    {
        /// <summary>Numbers the postings of the store again from 1 in journal order; each change goes to the report file</summary>
        public static bool ConvertTransactionNo(int StoreId, string ActionFile, string ReportFile)
        {
            var report = new List<string>();
            lock (Finance.Transaction.Journal)
            {
                int no = 0;
                foreach (var p in Finance.Transaction.Journal.Where(p => p.StoreId == StoreId).OrderBy(p => p.Key))
                {
                    if (p.Id != ++no) report.Add(string.Format("{0:D3}: {1} -> {2}", StoreId, p.Id, no));
                    p.Id = no;
                }
            }
            File.WriteAllLines(ReportFile, report);
            return true;
        }

        /// <summary>Moves the postings of the store from one cash desk number to another; each change goes to the report file</summary>
        public static bool ConvertCashDeskNo(int StoreId, int EposFrom, int EposTo, string ActionFile, string ReportFile)
        {
            var report = new List<string>();
            lock (Finance.Transaction.Journal)
            {
                foreach (var p in Finance.Transaction.Journal.Where(p => p.StoreId == StoreId && p.CashDeskId == EposFrom))
                {
                    p.CashDeskId = EposTo;
                    report.Add(string.Format("{0:D3}/{1}: {2} -> {3}", StoreId, p.Id, EposFrom, EposTo));
                }
            }
            File.WriteAllLines(ReportFile, report);
            return true;
        }
    }
}
