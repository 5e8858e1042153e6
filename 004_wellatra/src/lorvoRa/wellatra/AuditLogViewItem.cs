/*
 * Builds one display row of the order audit log from a string array of positional fields, read in
 * a fixed order: patient number, order id, store, order number, date, order kind, audit flag,
 * posting id, audit status and database status. Numeric fields fall back to 0 when parsing fails,
 * coded fields become translated texts, and an empty field leaves its property at its default.
 */
using System;
using wellatra;

namespace lorvoRa.wellatra
{
  public class AuditLogViewItem
  {
    /// <summary>
    /// Entries must hold at least ten items; a shorter array throws an index exception at the first
    /// missing field.
    /// </summary>
    public AuditLogViewItem(String[] Entries)
    {
      if (!String.IsNullOrEmpty(Entries[0]))
      {
        PatientNo = Entries[0];
      }
      try
      {
        if (!String.IsNullOrEmpty(Entries[1]))
        {
          OrderId = UInt64.Parse(Entries[1]);
        }
      }
      catch (Exception)
      {
        OrderId = 0;
      }
      try
      {
        if (!String.IsNullOrEmpty(Entries[2]))
        {
          StoreNo = Int32.Parse(Entries[2]);
        }
      }
      catch (Exception)
      {
        StoreNo = 0;
      }
      try
      {
        if (!String.IsNullOrEmpty(Entries[3]))
        {
          OrderNo = Int32.Parse(Entries[3]);
        }
      }
      catch (Exception)
      {
        OrderNo = 0;
      }
      // The date is cut by fixed positions as day/month/year: characters 1-2 give the day, 4-5 the
      // month and 7-10 the year. A shorter string or an impossible date falls back to DateTime's
      // default value.
      if (!String.IsNullOrEmpty(Entries[4]))
      {
        try
        {
          // dd/mm/yyyy
          OrderDate = new DateTime(
            Int32.Parse(Entries[4].Substring(6, 4)),
            Int32.Parse(Entries[4].Substring(3, 2)),
            Int32.Parse(Entries[4].Substring(0, 2))
            );
        }
        catch (Exception)
        {
          OrderDate = (DateTime)new DateTime();
        }
      }
      if (!String.IsNullOrEmpty(Entries[5]))
      {
        // Codes "1" to "7" map to translated order kinds; any other text leaves OrderKind null.
        switch (Entries[5])
        {
          case "1":
            OrderKind = Translator.GetString("Glasses");
            break;
          case "2":
            OrderKind = Translator.GetString("CLenses");
            break;
          case "3":
            OrderKind = Translator.GetString("HearingAid");
            break;
          case "4":
            OrderKind = Translator.GetString("LowVision");
            break;
          case "5":
            OrderKind = Translator.GetString("CashOrder");
            break;
          case "6":
            OrderKind = Translator.GetString("Club");
            break;
          case "7":
            OrderKind = Translator.GetString("Merchandise");
            break;
        }
      }
      if (!String.IsNullOrEmpty(Entries[6]))
      {
        // Only "1" counts as audited; every other non-empty value shows as No.
        if (Entries[6] == "1")
        {
          OrderAudit = Translator.GetString("Yes");
        }
        else
        {
          OrderAudit = Translator.GetString("No");
        }
      }
      if (!String.IsNullOrEmpty(Entries[7]))
      {
        PostingId = Entries[7];
        // A posting id of "0" is treated as no posting and shown blank.
        if (PostingId == "0")
        {
          PostingId = "";
        }
      }
      if (!String.IsNullOrEmpty(Entries[8]))
      {
        // Unlike the numeric fields above, this parse sits outside a try, so a non-numeric status
        // throws out of the constructor. Codes other than -1 and 1 to 7, such as 0, leave
        // AuditStatus null.
        switch (Int32.Parse(Entries[8]))
        {
          case -1:
            AuditStatus = Translator.GetString("SkippedOrConverted");
            break;
          case 1:
            AuditStatus = Translator.GetString("OrderWithoutPosting01");
            break;
          case 2:
            AuditStatus = Translator.GetString("OrderWithoutPosting02");
            break;
          case 3:
            AuditStatus = Translator.GetString("OrderWithoutPosting03");
            break;
          case 4:
            AuditStatus = Translator.GetString("OrderWithoutPosting04");
            break;
          case 5:
            AuditStatus = Translator.GetString("OrderWithPosting01");
            break;
          case 6:
            AuditStatus = Translator.GetString("OrderWithPosting02");
            break;
          case 7:
            AuditStatus = Translator.GetString("OrderWithPosting03");
            break;
        }
      }
      if (!String.IsNullOrEmpty(Entries[9]))
      {
        DBStatus = Entries[9];
      }
    }

    public String PatientNo { get; set; }
    public String PostingId { get; set; }
    public UInt64 OrderId { get; set; }
    public int StoreNo { get; set; }
    public int OrderNo { get; set; }
    public DateTime OrderDate { get; set; }
    public String OrderKind { get; set; }
    public String OrderAudit { get; set; }
    public String AuditStatus { get; set; }
    public String DBStatus { get; set; }
  }
}
