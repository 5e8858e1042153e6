/*
 * Builds the journal of one accounting period of one cash desk, either from audit rows that match
 * a query or by walking the store's postings in the database. DailyJournalQuery identifies a
 * journal by store, desk and period. Its EntryDate only feeds the description, not equality,
 * hashing or ordering. Each load replaces the query and clears the entries before filling them, so
 * the journal always reflects only its last load.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace lorvoRa.wellatra.Finance
{
    /// <summary>
    /// Selects the journal of one accounting period (daily closing) of one cash desk of one store
    /// </summary>
    public class DailyJournalQuery : IEquatable<DailyJournalQuery>, IComparable<DailyJournalQuery>
    {
        public UInt64 AccountingPeriod;
        public Int32 StoreId;
        public Int32 CashDeskId;
        public DateTime EntryDate;

        public Boolean Equals(DailyJournalQuery Other)
        {
            // EntryDate is ignored here, as in GetHashCode and CompareTo, so two queries that
            // differ only in date count as equal.
            if (Other == null) return false;
            return this.StoreId == Other.StoreId && this.CashDeskId == Other.CashDeskId && this.AccountingPeriod == Other.AccountingPeriod;
        }
        public override Boolean Equals(Object Other)
        {
            return this.Equals(Other as DailyJournalQuery);
        }
        public override Int32 GetHashCode()
        {
            // Mixes store and desk with the factor 397, then the period's hash. Overflow wraps in
            // the default unchecked context.
            return (this.StoreId * 397 ^ this.CashDeskId) * 397 ^ this.AccountingPeriod.GetHashCode();
        }
        public Int32 CompareTo(DailyJournalQuery Other)
        {
            // Null sorts before any query. Otherwise the order is store, then desk, then period.
            if (Other == null) return 1;
            if (this.StoreId != Other.StoreId) return this.StoreId.CompareTo(Other.StoreId);
            if (this.CashDeskId != Other.CashDeskId) return this.CashDeskId.CompareTo(Other.CashDeskId);
            return this.AccountingPeriod.CompareTo(Other.AccountingPeriod);
        }
    }

    /// <summary>
    /// The postings of one accounting period of one cash desk as journal entries
    /// </summary>
    public class DailyJournal
    {
        /// <summary>
        /// Before any load this default query makes GetId return 0.
        /// </summary>
        private DailyJournalQuery Query = new DailyJournalQuery();
        private readonly List<JournalEntry> Entries = new List<JournalEntry>();

        public List<JournalEntry> GetEntries()
        {
            return this.Entries;
        }
        public UInt64 GetId()
        {
            return this.Query.AccountingPeriod;
        }
        public String GetKind()
        {
            return global::wellatra.Translator.GetString("DailyJournal");
        }
        public String GetDescription(EposCfg EPoS)
        {
            // Trim removes surrounding blanks when the cash desk name or date comes out empty.
            return String.Format("{0} {1} {2:d}", GetKind(), EPoS.GetCashDeskName(this.Query.CashDeskId, true), this.Query.EntryDate).Trim();
        }

        /// <summary>
        /// Collects the rows of the audit data that belong to the query, one journal entry per posting
        /// </summary>
        public void LoadFromAuditData(DailyJournalQuery Query, List<AuditDataItem> Data)
        {
            this.Query = Query;
            this.Entries.Clear();
            foreach (AuditDataItem Row in Data.Where(r => r.Contains(Query)))
            {
                // Rows of the same posting go to one entry. Its first row creates the entry and
                // sets the header fields, and each row then adds one item.
                JournalEntry Entry = this.Entries.FirstOrDefault(e => Row.Contains(e));
                if (Entry == null)
                {
                    Entry = new JournalEntry { EntryDate = Row.DateTimeStamp, StoreId = Row.StoreId, CashDeskId = Row.CashDeskId, EntryId = Row.PostingId,
                                               BalanceId = Row.BalanceId, AccountingPeriod = Row.AccountingPeriod, PatientId = Row.PatientId };
                    this.Entries.Add(Entry);
                }
                int Quantity = 0;
                // A quantity that does not parse stays 0.
                int.TryParse(Row.Quantity, out Quantity);
                Entry.Add(new JournalItem { Index = Row.PostingIndex, DebitAccountId = Row.AccountId, CreditAccountId = Row.ContraAccountId,
                                            Amount = Row.Amount, Quantity = Quantity, Memo = Row.Memo, JournalEntryRef = Entry });
            }
            // Entries are ordered by JournalEntry's own comparison.
            this.Entries.Sort();
        }

        /// <summary>
        /// Reads the postings of the posting's accounting period and cash desk from the journal
        /// </summary>
        public Boolean LoadFromDatabase(Transaction Posting, Boolean WithPatient)
        {
            this.Query = new DailyJournalQuery { AccountingPeriod = Posting.GetAccountingPeriod(), StoreId = Posting.GetStoreId(),
                                                 CashDeskId = Posting.GetCashDeskId(), EntryDate = Posting.GetTransactionDate() };
            this.Entries.Clear();
            Transaction Trx = new Transaction();
            for (Boolean Found = Trx.FindByStore(this.Query.StoreId); Found; Found = Trx.FindNextByIndex())
            {
                Trx.StructuralLoad();
                // Store and desk are checked after StructuralLoad, before the full Load, and the
                // accounting period only after Load succeeds. Postings that fail to load are
                // skipped.
                if (Trx.StoreId != this.Query.StoreId || Trx.CashDeskId != this.Query.CashDeskId) continue;
                if (!Trx.Load(WithPatient) || Trx.GetAccountingPeriod() != this.Query.AccountingPeriod) continue;
                JournalEntry Entry = new JournalEntry { EntryDate = Trx.GetTransactionDate(), StoreId = Trx.StoreId, CashDeskId = Trx.CashDeskId, EntryId = Trx.PostingId,
                                                        BalanceId = Trx.GetBalanceId(), AccountingPeriod = this.Query.AccountingPeriod, PatientId = Trx.GetPatientId() };
                foreach (DoubleEntry Item in Trx.GetDoubleEntries())
                {
                    // Amounts are stored in cents and converted to decimal, for example 1234
                    // becomes 12.34.
                    Entry.Add(new JournalItem { Index = Item.Index, DebitAccountId = Item.DebitAccount, CreditAccountId = Item.CreditAccount,
                                                Amount = Item.Amount / 100.0M, Quantity = Item.Quantity, Memo = Item.Memo, JournalEntryRef = Entry });
                }
                this.Entries.Add(Entry);
            }
            Trx.Dispose();
            // Returns false when the posting's period has no postings on this desk.
            return this.Entries.Count > 0;
        }
    }
}
