// Stand-in for the posting journal of the native cash-register core bradelor.dll: the managed
// lorvoRa.bradelor.Finance.Transaction in place of the decompiled native wrapper 015_bin/src/Finance/Transaction.cs.
// The journal is held in memory and is empty unless a caller adds postings (CreateStandardOpeningBalance,
// CreateStandardFinalBalance). A posting that the native host hands in by pointer cannot be read here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace lorvoRa.bradelor.Finance
{
    public partial class Transaction : IDisposable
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

        private int m_Key;
        private Posting m_Loaded;

        public unsafe Transaction(void* A_0)
        {
        }

        public Transaction()
        {
        }

        private static Posting Find(Func<Posting, bool> Match, bool Last = false)
        {
            lock (Journal) return Last ? Journal.LastOrDefault(Match) : Journal.FirstOrDefault(Match);
        }

        private bool MoveTo(Posting p)
        {
            if (p == null) return false;
            m_Key = p.Key;
            return true;
        }

        private Posting Current => Find(p => p.Key == m_Key);

        public bool FindFirstByIndex() => MoveTo(Find(p => true));
        public bool FindNextByIndex() => MoveTo(Find(p => p.Key > m_Key));
        public bool FindRightByIndex() => MoveTo(Find(p => p.Key < m_Key, true));
        public bool FindLeftByIndex() => FindNextByIndex();

        public bool FindFirstByDate(DateTime From, DateTime To) => MoveTo(Find(p => p.Date >= From && p.Date <= To));
        public bool FindFirstByDate(DateTime From, DateTime To, int StoreId) => MoveTo(Find(p => p.StoreId == StoreId && p.Date >= From && p.Date <= To));
        public bool FindNextByDate(DateTime To) => MoveTo(Find(p => p.Key > m_Key && p.Date <= To));
        public bool FindNextByDate(DateTime To, int StoreId) => MoveTo(Find(p => p.Key > m_Key && p.StoreId == StoreId && p.Date <= To));

        public bool FindByTransactionNo(int Id, int StoreId) => MoveTo(Find(p => p.Id == Id && p.StoreId == StoreId));
        public bool FindPreviousByTransactionNo(int Id, int StoreId)
        {
            lock (Journal) return MoveTo(Journal.Where(p => p.StoreId == StoreId && p.Id < Id).OrderBy(p => p.Id).LastOrDefault());
        }
        public bool FindNextByTransactionNo(int Id, int StoreId)
        {
            lock (Journal) return MoveTo(Journal.Where(p => p.StoreId == StoreId && p.Id > Id).OrderBy(p => p.Id).FirstOrDefault());
        }
        public bool FindByStore(int StoreId, int Id) => MoveTo(Find(p => p.StoreId == StoreId && p.Id >= Id));

        public bool NavigateExportStart(int StoreId, DateTime MinDate, int MinId) => MoveTo(Find(p => p.StoreId == StoreId && p.Date >= MinDate && p.Id >= MinId));
        public bool NavigateExportNext(int StoreId) => MoveTo(Find(p => p.Key > m_Key && p.StoreId == StoreId));

        public bool SetCurrentKey(int Key)
        {
            m_Key = Key;
            return true;
        }
        public bool SetCurrentKey() => Current != null;
        public int GetCurrentKey() => m_Key;

        public bool Load(bool WithPatient) => (m_Loaded = Current) != null;
        public bool LoadWithoutNhs(bool WithPatient) => Load(WithPatient);
        public bool LoadWithPurchase() => Load(false);
        public bool StructuralLoad() => Load(false);
        public bool Resign() => false;

        public int FindAccountingPeriod() => Current?.AccountingPeriod ?? 0;
        public int FindPatientId() => 0;
        public string FindPatientNo() => "";
        public string GetPatientAddressXML(int PatientId) => "";

        public int GetId() => m_Loaded?.Id ?? 0;
        public ValueType GetTransactionDate() => m_Loaded?.Date ?? lorvoRa.bradelor.Environment.SerialdateToDateTime(0, 0);
        public int GetCashDeskId() => m_Loaded?.CashDeskId ?? 0;
        public int GetDatabaseId() => m_Key;
        public int GetBalanceId() => m_Loaded?.BalanceId ?? 0;
        public int GetStoreId() => m_Loaded?.StoreId ?? 0;
        public string GetStoreName() => lorvoRa.bradelor.Environment.GetStoreName(GetStoreId());
        public int GetAccountingPeriod() => m_Loaded?.AccountingPeriod ?? 0;
        public int GetCashierId() => m_Loaded?.CashierId ?? 0;
        public int GetLength() => m_Loaded?.Lines.Count ?? 0;

        private Line GetLine(int Index) => m_Loaded != null && Index >= 1 && Index <= m_Loaded.Lines.Count ? m_Loaded.Lines[Index - 1] : new Line();
        public int GetDebitAccount(int Index) => GetLine(Index).DebitAccount;
        public int GetCreditAccount(int Index) => GetLine(Index).CreditAccount;
        public int GetAmount(int Index) => GetLine(Index).Amount;
        public int GetTaxrate(int Index) => GetLine(Index).Taxrate;
        public int GetQuantity(int Index) => GetLine(Index).Quantity;
        public string GetMemo(int Index) => GetLine(Index).Memo;

        // no orders, patients, cashiers or receipts behind the postings here
        public int GetCheckDigit() => 0;
        public int GetOrderId() => 0;
        public string GetOrderIdAsString() => lorvoRa.bradelor.Environment.GetOrderIdAsString(0, 0);
        public string GetInvoiceNoAsString() => "";
        public int GetPatientId() => 0;
        public string GetPatientName() => "";
        public string GetPatientLastName() => "";
        public string GetPatientFirstName() => "";
        public string GetCashierName() => "";
        public string GetCashierLastName() => "";
        public string GetCashierFirstName() => "";
        public bool IsReversal() => false;
        public bool IsComplete() => m_Loaded != null;
        public bool IsVoid() => false;
        public bool IsLegal() => m_Loaded != null;
        public bool Is0xFF() => false;
        public bool Is0xFC() => false;
        public bool IsConformity() => m_Loaded != null;

        // RKSV signature data: none without a signature card
        public int GetRkSvSignatureKind() => 0;
        public byte[] GetRkSvPrevConcatSig() => new byte[0];
        public byte[] GetRkSvSerialNumber() => new byte[0];
        public byte[] GetRkSvSignature() => new byte[0];
        public byte[] GetRkSvConcatSig() => new byte[0];
        public long GetRkSvCounter() => 0;
        public int GetRkSvAmountByStandardRated() => 0;
        public int GetRkSvAmountByReducedRated1() => 0;
        public int GetRkSvAmountByReducedRated2() => 0;
        public int GetRkSvAmountByZeroRated() => 0;
        public int GetRkSvAmountByDiverseRated() => 0;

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

        public static bool CreateStandardFinalBalance(int StoreId, int CashDeskId, int CashierId) => AddBalance(StoreId, CashDeskId, CashierId, true);
        public static bool CreateStandardOpeningBalance(int StoreId, int CashDeskId, int CashierId) => AddBalance(StoreId, CashDeskId, CashierId, false);

        protected virtual void Dispose(bool A_0)
        {
            m_Loaded = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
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
