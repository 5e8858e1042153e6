/*
 * Wraps a lorvoRa.bradelor.Finance.Transaction record cursor, forwarding navigation and getter
 * calls and copying the loaded lines into a DoubleEntry array. A caller positions the cursor with
 * a Find* or Navigate* method. It then calls StructuralLoad for header fields only, or a Load*
 * method, which also fills DoubleEntries and gives every line one accounting period. IsInvoice,
 * IsSale, IsPayment, IsZero, IsReversal and GetDoubleEntry read that array, so their results
 * depend on a prior load. Dispose releases the wrapped object, and Clear disposes the entries and
 * resets the wrapped key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace lorvoRa.wellatra.Finance
{
    public class Transaction: IDisposable
    {
        /// <summary>
        /// Every call forwards to this wrapped object.
        /// </summary>
        private lorvoRa.bradelor.Finance.Transaction _Transaction;
        static Transaction()
        { }
        /// <summary>
        /// These header copies keep -1 or 0 until StructuralLoad or a Load* call fills them from
        /// the wrapped record. Clear does not reset them.
        /// </summary>
        public Int32 CashDeskId = -1;
        public Int32 StoreId = -1;
        public UInt64 PostingId = 0;
        /// <summary>
        /// Null until a load finds at least one line. It is null again after Clear or after loading
        /// a record that has no lines.
        /// </summary>
        private DoubleEntry[] DoubleEntries = null;
        public Transaction()
        {
            this._Transaction = new lorvoRa.bradelor.Finance.Transaction();
        }
        /// <summary>
        /// Opens on the given pointer and loads the lines right away. With WithPeriod false, each
        /// entry gets accounting period 0 instead of the record's own period.
        /// </summary>
        public unsafe Transaction(void* pVf, Boolean WithPeriod = true)
        {            
            this._Transaction = new lorvoRa.bradelor.Finance.Transaction(pVf);
            if (!WithPeriod)
            {
                this.LoadDoubleEntries(0);
            }
            else
            {
                this.LoadDoubleEntries((UInt64)this._Transaction.GetAccountingPeriod());
            }
        }
        public void Dispose()
        {
            // Releases only the wrapped object; loaded entries are disposed by Clear, not here.
            this._Transaction.Dispose();            
        }
        /// <summary>
        /// Positions at RequestStoreId and walks forward until it meets that store or a lower one.
        /// Example: if the records read carry stores 9, 8 and 5 and 5 is requested, it skips 9 and
        /// 8 and returns the id of the store-5 record. If it meets store 4 first, it stops and
        /// returns 0. It also returns 0 when the first search or a later step fails.
        /// </summary>
        public static UInt64 FindLastPostingIdByStore(Int32 RequestStoreId)
        {
            Transaction Transaction = new Transaction();
            Boolean Status = false;
            Status = Transaction.FindByStore(RequestStoreId, 0);
            UInt64 LastId = 0;
            while (Status)
            {
                // Store and id are read only after StructuralLoad has refreshed the wrapped
                // record.
                Transaction.StructuralLoad();
                if (RequestStoreId > Transaction.GetStoreId())
                {
                    break;
                }
                else if (RequestStoreId == Transaction.GetStoreId())                
                {
                    LastId = Transaction.GetId();
                    break;
                }
                Status = Transaction.FindNextByIndex();
            }
            Transaction.Dispose();
            return LastId;
        }
        public Boolean FindByTransactionNo(UInt64 RequestPostingId, Int32 RequestStoreId)
        {
            return this._Transaction.FindByTransactionNo((Int32)RequestPostingId, RequestStoreId);
        }
        public Boolean FindPreviousByTransactionNo(UInt64 RequestPostingId, Int32 RequestStoreId)
        {
            return this._Transaction.FindPreviousByTransactionNo((Int32)RequestPostingId, RequestStoreId);
        }
        public Boolean FindNextByTransactionNo(UInt64 RequestPostingId, Int32 RequestStoreId)
        {
            return this._Transaction.FindNextByTransactionNo((Int32)RequestPostingId, RequestStoreId);
        }
        public Boolean FindByStore(Int32 RequestStoreId, UInt64 RequestPostingId = 0)
        {
            return this._Transaction.FindByStore(RequestStoreId, (Int32)RequestPostingId);
        }
        public Boolean FindFirstByIndex()
        {
            return this._Transaction.FindFirstByIndex();
        }
        public Boolean FindFirstByDate(DateTime DateFrom, DateTime DateTo)
        {
            return this._Transaction.FindFirstByDate(DateFrom, DateTo);
        }
        public Boolean FindFirstByDate(DateTime DateFrom, DateTime DateTo, Int32 RequestStoreId)
        {
            return this._Transaction.FindFirstByDate(DateFrom, DateTo, RequestStoreId);
        }

        /// <summary>
        /// Unlike the FindFirst* and FindBy* lookups, each stepping method here first calls
        /// SetCurrentKey() on the wrapped object and only then advances.
        /// </summary>
        public Boolean FindNextByIndex()
        {
            this.SetCurrentKey();
            return this._Transaction.FindNextByIndex();
        }        
        
        /// <summary>
        /// Moves exactly as FindNextByIndex does; only FindRightByIndex calls the wrapped object's
        /// other stepping method.
        /// </summary>
        public Boolean FindLeftByIndex()
        {
            return this.FindNextByIndex();
        }

        public Boolean FindRightByIndex()
        {
            this.SetCurrentKey();
            return this._Transaction.FindRightByIndex();
        }

        public Boolean NavigateExportStart(Int32 StoreId, DateTime MinDate, UInt64 MinTrans)
        {
            return this._Transaction.NavigateExportStart(StoreId, MinDate, (Int32)MinTrans);
        }

        public Boolean NavigateExportNext(Int32 StoreId)
        {
            this.SetCurrentKey();
            return this._Transaction.NavigateExportNext(StoreId);
        }

        /// <summary>
        /// Asks the wrapped record for its period. This is separate from the period stored in the
        /// loaded entries, which GetAccountingPeriod returns.
        /// </summary>
        public UInt64 FindAccountingPeriod()
        {
            return (UInt64)this._Transaction.FindAccountingPeriod();
        }

        /// <summary>
        /// Resets the wrapped current key to 0 and disposes each loaded entry. PostingId, StoreId
        /// and CashDeskId keep their last values.
        /// </summary>
        public void Clear()
        {
            SetCurrentKey(0);            
            if(DoubleEntries != null)
            {
                for (Int32 i = 0; i < DoubleEntries.Length; i++)
                {
                    DoubleEntries[i].Dispose();
                    DoubleEntries[i] = null;
                }
                DoubleEntries = null;
            }
        }
        public Boolean SetCurrentKey()
        {
			return this._Transaction.SetCurrentKey();
        }
        public Boolean SetCurrentKey(Int32 dbk)
        {
			return this._Transaction.SetCurrentKey(dbk);
        }
		public Int32 GetCurrentKey()
        {
			return this._Transaction.GetCurrentKey();
        }

        public Boolean FindNextByDate(DateTime dt)
        {
            this.SetCurrentKey();
            return this._Transaction.FindNextByDate(dt);
        }
        public Boolean FindNextByDate(DateTime dt, Int32 RequestStoreId)
        {
            this.SetCurrentKey();
            return this._Transaction.FindNextByDate(dt, RequestStoreId);
        }

        /// <summary>
        /// Header-only load: fills PostingId, CashDeskId and StoreId but leaves DoubleEntries as it
        /// was, and returns true in every case.
        /// </summary>
        public Boolean StructuralLoad()
        {
            this._Transaction.StructuralLoad();
            this.PostingId = (UInt64)this._Transaction.GetId();
            this.CashDeskId = this._Transaction.GetCashDeskId();
            this.StoreId = this._Transaction.GetStoreId();
            return true;
        }

        public UInt64 FindPatientId()
        {
            if (this._Transaction != null)
            {
                // The id is offset by 0x8000000000000000, that is 2^63. GetPatientId returns the
                // wrapped value without this offset.
                UInt64 ID = (UInt64)this._Transaction.FindPatientId();
                return ID + 0x8000000000000000;
            }
            return 0;
        }
        public String FindPatientNo()
        {
            if (this._Transaction != null)
            {
                String PatNo = this._Transaction.FindPatientNo();
                return PatNo;
            }
            return "";
        }
        public String GetPatientAddressXML(Int32 pID)
        {
            if (this._Transaction != null)
            {
                String PXML = this._Transaction.GetPatientAddressXML(pID);
                return PXML;
            }
            return "";
        }
        /// <summary>
        /// Header-only load by number. Here PostingId gets the 2^63 offset, while StructuralLoad
        /// stores the plain id, so the two give different PostingId values for the same record.
        /// </summary>
        public Boolean StructuralLoadByTransactionNo(UInt64 RequestPostingId, Int32 RequestStoreId)
        {
            this.FindByTransactionNo(RequestPostingId, RequestStoreId);
            this._Transaction.StructuralLoad();
            this.PostingId = (UInt64)this._Transaction.GetId() + 0x8000000000000000;
            this.CashDeskId = this._Transaction.GetCashDeskId();
            this.StoreId = this._Transaction.GetStoreId();
            return true;
        }

        /// <summary>
        /// An AccountingPeriod of 0 means the record's own period is used; any positive value
        /// overrides it for every loaded line. Returns false when the record has no lines.
        /// </summary>
        public Boolean LoadByTransactionNo(UInt64 RequestPostingId, Int32 RequestStoreId, UInt64 AccountingPeriod)
        {
            this.FindByTransactionNo(RequestPostingId, RequestStoreId);
            this._Transaction.Load(false);
            this.PostingId = (UInt64)this._Transaction.GetId();
            this.CashDeskId = this._Transaction.GetCashDeskId();
            this.StoreId = this._Transaction.GetStoreId();
            if (0 < AccountingPeriod)
            {
                return this.LoadDoubleEntries(AccountingPeriod);
            }
            else
            {
                return this.LoadDoubleEntries((UInt64)this._Transaction.GetAccountingPeriod());
            }
        }
        /// <summary>
        /// Same steps as the three-argument LoadByTransactionNo, but loads through LoadWithPurchase
        /// instead of Load(false).
        /// </summary>
        public Boolean LoadByTransactionNx(UInt64 RequestPostingId, Int32 RequestStoreId, UInt64 AccountingPeriod)
        {
            this.FindByTransactionNo(RequestPostingId, RequestStoreId);
            this._Transaction.LoadWithPurchase();
            this.PostingId = (UInt64)this._Transaction.GetId();
            this.CashDeskId = this._Transaction.GetCashDeskId();
            this.StoreId = this._Transaction.GetStoreId();
            if (0 < AccountingPeriod)
            {
                return this.LoadDoubleEntries(AccountingPeriod);
            }
            else
            {
                return this.LoadDoubleEntries((UInt64)this._Transaction.GetAccountingPeriod());
            }
        }
        /// <summary>
        /// Every line gets the record's own accounting period.
        /// </summary>
        public Boolean LoadByTransactionNo(UInt64 RequestPostingId, Int32 RequestStoreId)
        {
            this.FindByTransactionNo(RequestPostingId, RequestStoreId);
            this._Transaction.Load(false);
            this.PostingId = (UInt64)this._Transaction.GetId();
            this.CashDeskId = this._Transaction.GetCashDeskId();
            this.StoreId = this._Transaction.GetStoreId();
            return this.LoadDoubleEntries((UInt64)this._Transaction.GetAccountingPeriod());
        }
        /// <summary>
        /// Loads the record at the current cursor position; WithPatient is passed straight to the
        /// wrapped Load.
        /// </summary>
        public Boolean Load(Boolean WithPatient = false)
        {
            this._Transaction.Load(WithPatient);
            this.PostingId = (UInt64)this._Transaction.GetId();
            this.CashDeskId = this._Transaction.GetCashDeskId();
            this.StoreId = this._Transaction.GetStoreId();
            return this.LoadDoubleEntries((UInt64)this._Transaction.GetAccountingPeriod());
        }
        /// <summary>
        /// Loads through LoadWithoutNhs, then keeps only lines that touch no insurance account.
        /// </summary>
        public Boolean LoadWithoutInsurance(Boolean WithPatient)
        {
            this._Transaction.LoadWithoutNhs(WithPatient);
            this.PostingId = (UInt64)this._Transaction.GetId();
            this.CashDeskId = this._Transaction.GetCashDeskId();
            this.StoreId = this._Transaction.GetStoreId();
            return this.LoadDoubleEntriesWithoutInsurance((UInt64)this._Transaction.GetAccountingPeriod());
        }
        /// <summary>
        /// Wrapped lines are numbered from 1 and the array from 0. For a record with 3 lines, slots
        /// 0 to 2 get Index 1 to 3, with values read through GetAmount(1) to GetAmount(3). Each
        /// entry points back to this Transaction through Posting.
        /// </summary>
        private Boolean LoadDoubleEntries(UInt64 AccountingPeriod)
        {
            if (this._Transaction.GetLength() == 0)
            {
                this.DoubleEntries = null;
                return false;
            }
             
            this.DoubleEntries = new DoubleEntry[this._Transaction.GetLength()];
            for (Int32 i = 0; i < this._Transaction.GetLength(); i++)
            {
               this.DoubleEntries[i] = new DoubleEntry();
               this.DoubleEntries[i].Posting = this;
               this.DoubleEntries[i].Index = i + 1;
               this.DoubleEntries[i].Amount = this._Transaction.GetAmount(1 + i);
               this.DoubleEntries[i].Taxrate = this._Transaction.GetTaxrate(1 + i);
               this.DoubleEntries[i].Memo = this._Transaction.GetMemo(1 + i);
               this.DoubleEntries[i].Quantity = this._Transaction.GetQuantity(1 + i);
               this.DoubleEntries[i].DebitAccount = (UInt64)this._Transaction.GetDebitAccount(1 + i);
               this.DoubleEntries[i].CreditAccount = (UInt64)this._Transaction.GetCreditAccount(1 + i);
               this.DoubleEntries[i].AccountingPeriod = AccountingPeriod;
            }
            return true;
        }
        private Boolean LoadDoubleEntriesWithoutInsurance(UInt64 AccountingPeriod)
        {
            if (this._Transaction.GetLength() == 0)
            {
                this.DoubleEntries = null;
                return false;
            }
            List<DoubleEntry> Journal = new List<DoubleEntry>();
            for (Int32 i = 0; i < this._Transaction.GetLength(); i++)
            {
                if (!Account.IsInsurance((UInt64)this._Transaction.GetDebitAccount(1 + i))
                 && !Account.IsInsurance((UInt64)this._Transaction.GetCreditAccount(1 + i)))
                {
                    DoubleEntry Entry = new DoubleEntry();
                    Entry.Posting = this;
                    Entry.Index = i + 1;
                    Entry.Amount = this._Transaction.GetAmount(1 + i);
                    Entry.Taxrate = this._Transaction.GetTaxrate(1 + i);
                    Entry.Memo = this._Transaction.GetMemo(1 + i);
                    Entry.Quantity = this._Transaction.GetQuantity(1 + i);
                    Entry.DebitAccount = (UInt64)this._Transaction.GetDebitAccount(1 + i);
                    Entry.CreditAccount = (UInt64)this._Transaction.GetCreditAccount(1 + i);
                    Entry.AccountingPeriod = AccountingPeriod;
                    Journal.Add(Entry);
                }
            }
            // Runs only when every line was dropped. A single zero-amount placeholder, with the
            // translated "ZeroPosting" memo, quantity 1 and fixed debit and credit accounts, keeps
            // the array non-empty.
            if (1 <= this._Transaction.GetLength() && Journal.Count == 0)
            {
                DoubleEntry Entry = new DoubleEntry();
                Entry.Posting = this;
                Entry.Index = 1;
                Entry.Amount = 0;
                Entry.Taxrate = 0;
                Entry.Memo = global::wellatra.Translator.GetString("ZeroPosting");
                Entry.Quantity = 1;
                Entry.DebitAccount = Account.CreateDebit(Account.CreateTrading(110000000)); 
                Entry.CreditAccount = Account.CreateCredit(Account.CreateInsurance(111200000)); 
                Entry.AccountingPeriod = AccountingPeriod;
                Journal.Add(Entry);
            }
            this.DoubleEntries = Journal.ToArray();
            return true;
        }

        public Boolean Resign()
        {
            return this._Transaction.Resign();
        }

        public DateTime GetTransactionDate()
        {
            return (DateTime)this._Transaction.GetTransactionDate();
        }

        public UInt64 GetId()
        {
            return (UInt64)this._Transaction.GetId();
        }

        /// <summary>
        /// Reads the first entry's period, which equals every entry's because each loader assigns
        /// one value to all lines. Returns 0 when nothing is loaded.
        /// </summary>
        public UInt64 GetAccountingPeriod()
        {
            if (this.DoubleEntries != null)
            {
                return this.DoubleEntries[0].AccountingPeriod;
            }
            return 0;
        }
        public Int32 GetCashDeskId()
        {
            return this._Transaction.GetCashDeskId();
        }

        public UInt64 GetPatientId()
        {
            return (UInt64)this._Transaction.GetPatientId();
        }
        public Int32 GetCashierId()
        {            
            return this._Transaction.GetCashierId();
        }

        public Int32 GetStoreId()
        {
            return this._Transaction.GetStoreId();
        }
        public Int32 GetDatabaseId()
        {
            return this._Transaction.GetDatabaseId();
        }
        public UInt64 GetBalanceId()
        {
            return (UInt64)this._Transaction.GetBalanceId();
        }
        /// <summary>
        /// True for any nonzero balance id, while IsFinalBalance needs a value above zero. The two
        /// differ only if the wrapped getter can return a negative number.
        /// </summary>
        public Boolean IsBalance()
        {
            if (this._Transaction.GetBalanceId() == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sums amounts on each side whose account passes Account.IsAccount, and returns true only
        /// when both sums are 0. With no loaded entries both sums stay 0, so it returns true.
        /// Example: one line of 500 whose debit account qualifies gives Debit 500 and a false
        /// result.
        /// </summary>
        public Boolean IsZero()
        {
            Int32 Debit = 0;
            Int32 Credit = 0;
            foreach (DoubleEntry Entry in this.DoubleEntries ?? new DoubleEntry[0])
            {
                if (Account.IsAccount(Entry.DebitAccount))
                {
                    Debit += Entry.Amount;
                }
                if (Account.IsAccount(Entry.CreditAccount))
                {
                    Credit += Entry.Amount;
                }
            }
            if ((0 == Debit) && (Debit == Credit))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses only its arguments, not this instance's state. It looks up both accounts of Entry
        /// in AccountsPlan for the given store and desk and compares their Code values.
        /// </summary>
        public Boolean IsCoupledByNumber(Int32 StoreId, Int32 CashDeskId, DoubleEntry Entry, ChartOfAccounts AccountsPlan)
        {
            Account Debit = AccountsPlan.FindAccount(Entry.DebitAccount, true, StoreId, CashDeskId, false);
            Account Credit = AccountsPlan.FindAccount(Entry.CreditAccount, true, StoreId, CashDeskId, false);
            if (Debit.Code == Credit.Code)
            {
                return true;
            }
            return false;
        }

        public enum SignatureKind
        {
            Undefined = 0,
            Start = 1,
            Standard = 2,
            Final = 3
        }

        public String GetStoreName()
        {
            return this._Transaction.GetStoreName();
        }

        public String GetCashierName()
        {
            return this._Transaction.GetCashierName();
        }

        public String GetCashierLastName()
        {
            return this._Transaction.GetCashierLastName();
        }

        public String GetCashierFirstName()
        {
            return this._Transaction.GetCashierFirstName();
        }

        public String GetPatientName()
        {
            return this._Transaction.GetPatientName();
        }

        public String GetPatientLastName()
        {
            return this._Transaction.GetPatientLastName();
        }

        public String GetPatientFirstName()
        {
            return this._Transaction.GetPatientFirstName();
        }

        public Int32 GetCheckDigit()
        {
            return this._Transaction.GetCheckDigit();
        }

        public Boolean IsVoid()
        {
            return this._Transaction.IsVoid();
        }

        public Boolean IsConformity()
        {
            return this._Transaction.IsConformity();
        }

        public Boolean IsLegal()
        {
            return this._Transaction.IsLegal();
        }
        public Boolean Is0xFF()
        {
            return this._Transaction.Is0xFF();
        }
        public Boolean Is0xFC()
        {
            return this._Transaction.Is0xFC();
        }
        /// <summary>
        /// Void, reversed or unloaded records are never invoices. Trade-receivable amounts are
        /// summed per side. An invoice needs the two sums to differ and at least one line that
        /// debits a receivable and credits revenue. Example: 1000 debited to a trade receivable
        /// with no matching credit gives 1000 against 0 and passes the first test.
        /// </summary>
        public Boolean IsInvoice()
        {
            if (this.IsVoid() || this.IsReversal() || this.DoubleEntries == null)
            {
                return false;
            }
            Int32 Debit = 0;
            Int32 Credit = 0;
            foreach (DoubleEntry Entry in this.DoubleEntries)
            {
                if (Account.IsTradeReceivable(Entry.DebitAccount))
                {
                    Debit += Entry.Amount;
                }
                if (Account.IsTradeReceivable(Entry.CreditAccount))
                {
                    Credit += Entry.Amount;
                }
            }
            if (Debit != Credit)
            {
                foreach (DoubleEntry Entry in this.DoubleEntries)
                {
                    if (Account.IsReceivable(Entry.DebitAccount)
                     && Account.IsRevenue(Entry.CreditAccount))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// The counterpart of IsInvoice: the same two sums must be equal. Examples are 1000 debited
        /// and 1000 credited to trade receivables, or 0 and 0 when none appear. A
        /// receivable-to-revenue line then makes it a sale, so for one loaded record IsInvoice and
        /// IsSale are never both true.
        /// </summary>
        public Boolean IsSale()
        {
            if (this.IsVoid() || this.IsReversal() || this.DoubleEntries == null)
            {
                return false;
            }
            Int32 Debit = 0;
            Int32 Credit = 0;
            foreach (DoubleEntry Entry in this.DoubleEntries)
            {
                if (Account.IsTradeReceivable(Entry.DebitAccount))
                {
                    Debit += Entry.Amount;
                }
                if (Account.IsTradeReceivable(Entry.CreditAccount))
                {
                    Credit += Entry.Amount;                    
                }
            }
            if (Debit == Credit)
            {
                foreach (DoubleEntry Entry in this.DoubleEntries)
                {
                    if (Account.IsReceivable(Entry.DebitAccount)
                     && Account.IsRevenue(Entry.CreditAccount))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True at the first line that debits a payment account and credits a receivable. Void,
        /// reversed or unloaded records are excluded.
        /// </summary>
        public Boolean IsPayment()
        {
            if (this.IsVoid() || this.IsReversal() || this.DoubleEntries == null)
            {
                return false;
            }
            foreach (DoubleEntry Entry in this.DoubleEntries)
            {
                if (Account.IsPayment(Entry.DebitAccount)
                 && Account.IsReceivable(Entry.CreditAccount))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false for void records and whenever no lines are loaded, even if the wrapped
        /// record is itself a reversal, so it needs a prior load.
        /// </summary>
        public Boolean IsReversal()
        {
            if (this.IsVoid() || this.DoubleEntries == null)
            {
                return false;
            }
            return this._Transaction.IsReversal();
        }

        public Boolean IsFinalBalance()
        {
            if (this._Transaction.GetBalanceId() > 0)
            {
                return true;
            }
            return false;
        }

        public Boolean IsComplete()
        {
            if (this._Transaction.IsComplete())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Index is 1-based: values from 1 to GetLength return the entry in slot Index-1, and
        /// larger values return null. After LoadWithoutInsurance, the slot number decides which
        /// entry comes back, not the entry's own Index field.
        /// </summary>
        public DoubleEntry GetDoubleEntry(Int32 Index)
        {
            if (this.DoubleEntries == null || this.DoubleEntries.Length < Index)
            {
                return null;
            }
            return this.DoubleEntries[Index - 1];
        }

        public DoubleEntry[] GetDoubleEntries()
        {
            return this.DoubleEntries;
        }

        /// <summary>
        /// Counts the loaded entries, which after LoadWithoutInsurance can be fewer than the
        /// wrapped record's lines.
        /// </summary>
        public Int32 GetLength()
        {
            if (this.DoubleEntries != null)
            {
                return this.DoubleEntries.Length;
            }
            return 0;
        }

        /// <summary>
        /// Divides the raw counter by 100, so 12345 becomes 123.45. GetCounterAsLong returns 12345
        /// unchanged.
        /// </summary>
        public Decimal GetCounter()
        {
            return ((Decimal)this._Transaction.GetRkSvCounter()) / 100m;
        }

        public Int64 GetCounterAsLong()
        {
            return this._Transaction.GetRkSvCounter();
        }

        public Int32 GetAmountByStandardRated()
        {
            return this._Transaction.GetRkSvAmountByStandardRated();
        }

        public Int32 GetAmountByReducedRated1()
        {
            return this._Transaction.GetRkSvAmountByReducedRated1();
        }

        public Int32 GetAmountByReducedRated2()
        {
            return this._Transaction.GetRkSvAmountByReducedRated2();
        }

        public Int32 GetAmountByZeroRated()
        {
            return this._Transaction.GetRkSvAmountByZeroRated();
        }

        public Int32 GetAmountByDiverseRated()
        {
            return this._Transaction.GetRkSvAmountByDiverseRated();
        }

        public Byte[] GetConcatSignature()
        {
            return this._Transaction.GetRkSvConcatSig();
        }

        public Byte[] GetSignature()
        {
            return this._Transaction.GetRkSvSignature();
        }

        /// <summary>
        /// The flag turns true at the first nonzero byte, so an all-zero or empty array yields "".
        /// Otherwise every byte is decoded as UTF-8, and any zero bytes stay in the string as
        /// U+0000 characters.
        /// </summary>
        public String GetSerialNumber()
        {
            Byte[] Serial = this._Transaction.GetRkSvSerialNumber();
            Boolean Empty = false;
            for (Int32 i = 0; i < Serial.Length && !Empty; i++)
            {
                if (Serial[i] != 0)
                {
                    Empty = true;
                }
            }
            if (!Empty)
            {
                return "";
            }
            return Encoding.UTF8.GetString(Serial, 0, Serial.Length);
        }

        public Boolean HasSerialNumber()
        {
            if (!String.IsNullOrEmpty(this.GetSerialNumber()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps wrapped codes 1 and 14 to Start, 2 to Standard, 255 to Final and any other code to
        /// Undefined. The wrapped code may be read up to four times.
        /// </summary>
        public SignatureKind GetSignatureKind()
        {
            if (this._Transaction.GetRkSvSignatureKind() == 1 ||
                this._Transaction.GetRkSvSignatureKind() == 14)
            {
                return SignatureKind.Start;
            }
            if (this._Transaction.GetRkSvSignatureKind() == 2)
            {
                return SignatureKind.Standard;
            }
            if (this._Transaction.GetRkSvSignatureKind() == 255)
            {
                return SignatureKind.Final;
            }
            return SignatureKind.Undefined;
        }

        public Byte[] GetRkSvPrevConcatSig()
        {
            return this._Transaction.GetRkSvPrevConcatSig();
        }

        public Int32 GetOrderId()
        {
            return this._Transaction.GetOrderId();
        }

        /// <summary>
        /// With WithoutSlash set, the wrapped string is passed to HelperFunctions.TrimText together
        /// with '/'.
        /// </summary>
        public String GetOrderIdAsString(Boolean WithoutSlash = false)
        {
            if (!WithoutSlash)
            {
                return this._Transaction.GetOrderIdAsString();
            }
            return HelperFunctions.TrimText(this._Transaction.GetOrderIdAsString(), '/');
        }

        /// <summary>
        /// Shortened drops the first two characters, so "AB1234" becomes "1234". Strings of two
        /// characters or fewer become "".
        /// </summary>
        public String GetInvoiceNoAsString(Boolean Shortened = false)
        {
            if (!Shortened)
            {
                return this._Transaction.GetInvoiceNoAsString();
            }
            String InvoiceNo = this._Transaction.GetInvoiceNoAsString();
            if (2 >= InvoiceNo.Length)
            {
                return "";
            }
            return InvoiceNo.Substring(2, InvoiceNo.Length - 2);
        }
    }
}
