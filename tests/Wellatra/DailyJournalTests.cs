/*
 * Shows how audit rows are split into daily journals. Distinct DailyJournalQuery values are
 * collected per cash desk and period and sorted, and each is then loaded against the full row
 * list. The test also takes an account's balance over one loaded journal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorvoRa.wellatra;
using lorvoRa.wellatra.Finance;
using Xunit;

namespace Tests.Wellatra
{
    public class DailyJournalTests
    {
        /// <summary>
        /// Builds a row with fixed store, accounts and memo. The period also serves as the day of
        /// March, so it must be between 1 and 31.
        /// </summary>
        static AuditDataItem Row(int desk, ulong period, ulong posting, int index, decimal amount) => new AuditDataItem
        {
            StoreId = 1, CashDeskId = desk, AccountingPeriod = period, PostingId = posting, PostingIndex = index, Amount = amount,
            AccountId = 150101002, ContraAccountId = 300000011, Quantity = "1", Memo = "Batterien", DateTimeStamp = new DateTime(2024, 3, (int)period, 10, 0, 0)
        };

        [Fact]
        public void GroupsTheAuditRowsOfOneCashDeskAndPeriodIntoJournalEntries()
        {
            var rows = new List<AuditDataItem> { Row(2, 5, 11, 1, 10m), Row(1, 5, 12, 1, 20m), Row(1, 5, 10, 1, 5m), Row(1, 5, 10, 2, 7.5m), Row(1, 6, 13, 1, 9m) };

            // as the SAF-T export does: one query per cash desk and period, in order
            var queries = new List<DailyJournalQuery>();
            foreach (var r in rows)
            {
                var q = new DailyJournalQuery { AccountingPeriod = r.AccountingPeriod, StoreId = r.StoreId, CashDeskId = r.CashDeskId, EntryDate = r.DateTimeStamp };
                // Contains relies on DailyJournalQuery equality; the three rows of desk 1 in
                // period 5 share one entry time and yield a single query.
                if (!queries.Contains(q)) queries.Add(q);
            }
            // Sorting orders by cash desk first, then by period, as the next assertion shows.
            queries.Sort();
            Assert.Equal(new[] { (1, 5UL), (1, 6UL), (2, 5UL) }, queries.Select(q => (q.CashDeskId, q.AccountingPeriod)));

            var journal = new DailyJournal();
            // Loading keeps only desk 1 in period 5, dropping the desk 2 row and the period 6 row.
            // Entries are ordered by posting id, so 10 comes before 12 although 12 was listed
            // first.
            journal.LoadFromAuditData(queries[0], rows);
            Assert.Equal(5UL, journal.GetId());
            Assert.Equal(new[] { 10UL, 12UL }, journal.GetEntries().Select(e => e.EntryId));
            var items = journal.GetEntries()[0].GetItems();
            // The two rows of posting 10 become two items in posting index order.
            Assert.Equal(new[] { 5m, 7.5m }, items.Select(i => i.Amount));
            Assert.Equal(300000011UL, items[1].CreditAccountId);

            // the cash account's balance of that journal: 32.50 on the debit side
            var cash = new Account(150101002);
            // 5 + 7.5 + 20 = 32.5 on the account that every row debits; the 9 from period 6 and
            // the 10 from desk 2 belong to other journals.
            Assert.Equal(32.5m, cash.StandardBalance(journal));
        }
    }
}
