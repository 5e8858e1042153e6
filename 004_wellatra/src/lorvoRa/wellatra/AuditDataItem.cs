/*
 * Carries one journal posting row for the audit, with store, cash desk, account, contra account,
 * patient and cashier details as plain properties. The two Contains overloads test whether the row
 * belongs to a daily journal query or to a single journal entry. AuditDataItemComp orders rows by
 * PostingId alone.
 */
using System;
using System.Collections.Generic;

namespace lorvoRa.wellatra
{
  public class AuditDataItem
  {
    public DateTime DateTimeStamp { get; set; }
    public String Store { get; set; }
    public int StoreId { get; set; }
    public String CashDesk { get; set; }
    public int CashDeskId { get; set; }

    public UInt64 PostingId { get; set; }
    public int PostingIndex { get; set; }
    public UInt64 BalanceId { get; set; }

    public String Memo { get; set; }

    public String Account { get; set; }
    public String AccountName { get; set; }
    public String AccountSide { get; set; }
    public String AccountType { get; set; }
    public UInt64 AccountId { get; set; }

    public String ContraAccount { get; set; }
    public String Taxrate { get; set; }
    public String ContraAccountName { get; set; }
    public String ContraAccountSide { get; set; }
    public String ContraAccountType { get; set; }
    public UInt64 ContraAccountId { get; set; }

    public UInt64 AccountingPeriod { get; set; }
    public decimal Amount { get; set; }
    public String Quantity { get; set; }

    public String Status { get; set; }
    public String OrderId { get; set; }
    public UInt64 PatientId { get; set; }
    public String PatientFirstName { get; set; }
    public String PatientLastName { get; set; }

    public int CashierId { get; set; }
    public String CashierFirstName { get; set; }
    public String CashierLastName { get; set; }

    public String StatusDescription { get; set; }
    public int CheckDigit { get; set; }
    public int Index { get; set; }
    public String SerialNo { get; set; }
    public decimal Counter { get; set; }
    public bool Conformity { get; set; }
    public UInt64 DatabaseKey { get; set; }

    public bool Contains(Finance.DailyJournalQuery Query)
    {
      // All three keys must match, so a row from the same store and accounting period but another
      // cash desk is rejected.
      if (StoreId == Query.StoreId && CashDeskId == Query.CashDeskId && AccountingPeriod == Query.AccountingPeriod)
      {
        return (true);
      }
      return (false);
    }

    public bool Contains(Finance.JournalEntry Query)
    {
      // A journal entry is matched only through its EntryId against this row's PostingId; no other
      // field is compared.
      if (PostingId == Query.EntryId)
      {
        return (true);
      }
      return (false);
    }
  }

  public class AuditDataItemComp : IComparer<AuditDataItem>
  {
    /// <summary>
    /// Rows with equal PostingId compare as 0 whatever their other fields, so List.Sort, which is
    /// not stable, may leave them in either order.
    /// </summary>
    public int Compare(AuditDataItem x, AuditDataItem y)
    {
      if (x.PostingId.CompareTo(y.PostingId) != 0)
      {
        return x.PostingId.CompareTo(y.PostingId);
      }
      return 0;
    }
  }
}
