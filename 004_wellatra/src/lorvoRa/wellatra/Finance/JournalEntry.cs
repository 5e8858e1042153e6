/*
 * Holds journal data: an entry with header fields (date, store, cash desk, balance, period, source
 * and patient ids) and a list of item lines, each with a debit and a credit account id, an amount,
 * a quantity and a memo. Items compare and match by Index alone, and entries by EntryId alone, so
 * sorting or list lookups ignore every other field.
 */
using System;
using System.Collections.Generic;

namespace lorvoRa.wellatra.Finance
{
    public class JournalItem : IEquatable<JournalItem>, IComparable<JournalItem>
    {
        public Int32 Index = 0;
        public UInt64 DebitAccountId = 0;
        public UInt64 CreditAccountId = 0;
        public Decimal Amount = 0;
        public Int32 Quantity = 0;
        /// <summary>
        /// Starts as null and only becomes "" once Clear runs, since nothing else sets it.
        /// </summary>
        public String Memo;

        /// <summary>
        /// Neither JournalEntry.Add nor Clear sets or resets this back-reference.
        /// </summary>
        public JournalEntry JournalEntryRef;
        public void Clear()
        {
            this.Index = 0;
            this.DebitAccountId = 0;
            this.CreditAccountId = 0;
            this.Amount = 0;
            this.Quantity = 0;
            this.Memo = "";
        }
        public Boolean Equals(JournalItem Other)
        {
            if (Other == null) return false;
            if (this.Index == Other.Index)
            {
                return (true);
            }
            return (false);
        }
        public Int32 CompareTo(JournalItem Other)
        {
            if (Other == null)
            {
                return (1);
            }
            return (this.Index.CompareTo(Other.Index));
        }
    }
    public class JournalEntry : IEquatable<JournalEntry>, IComparable<JournalEntry>
    {
        public DateTime EntryDate;
        public Int32 StoreId;
        public Int32 CashDeskId;
        public UInt64 EntryId;
        public UInt64 BalanceId;
        public UInt64 AccountingPeriod;
        public Int32 SourceId;
        public UInt64 PatientId;
        private List<JournalItem> Items;

        /// <summary>
        /// Returns the live list, so changes the caller makes alter this entry directly.
        /// </summary>
        public List<JournalItem> GetItems()
        {
            return this.Items;
        }
        public void Add(JournalItem Item)
        {
            this.Items.Add(Item);
        }
        public JournalEntry()
        {
            // Items must exist before Clear runs, because Clear empties it.
            this.Items = new List<JournalItem>();
            this.Clear();
        }
        public Boolean Equals(JournalEntry Other)
        {
            if (Other == null) return false;
            if (this.EntryId == Other.EntryId)
            {
                return (true);
            }
            return (false);
        }
        public Int32 CompareTo(JournalEntry Other)
        {
            if (Other == null)
            {
                return (1);
            }
            return (this.EntryId.CompareTo(Other.EntryId));
        }
        public void Clear()
        {
            // Zero ticks, the same value as DateTime.MinValue.
            this.EntryDate = new DateTime(0);
            this.StoreId = 0;
            this.CashDeskId = 0;
            this.EntryId = 0;
            this.BalanceId = 0;
            this.SourceId = 0;
            this.PatientId = 0;
            this.AccountingPeriod = 0;
            this.Items.Clear();
        }

    }
}
