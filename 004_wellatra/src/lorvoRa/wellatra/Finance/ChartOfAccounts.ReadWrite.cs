/*
 * Builds, loads, saves and queries the finance XML configuration held in XmlFile, plus a second
 * local document held in RkSvDefaultStoreData. The static builders create Option, Administration
 * and CashDesk elements in a caller-supplied XmlDocument. CreateExportItem builds archive entries
 * in XmlFile, and AddExportArchiveEntry attaches them under the matching Store and persists them
 * through Write. Read replaces both documents and has to run before the other instance members can
 * use them; Write and Update wait on a "$epos" marker file, create it, save eposdtrl.xml and
 * delete it again, and Update reloads afterwards. A wkcfg000.ini file in the global data directory
 * is also read and rewritten for the SKR_006 line and two flag lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.XPath;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

using wellatra;
using lorvoRa.bradelor;

namespace lorvoRa.wellatra.Finance
{
  public partial class ChartOfAccounts
  {
    /// <summary>
    /// Returns a detached Option element for index i. It carries an Id attribute, an XML comment
    /// whose text is picked by i, and one Entry holding a zero rate in Decimal format with an empty
    /// Since attribute; the caller must append it. For i outside 1 to 6 the comment is still
    /// appended, keeping the text "Meaning" it was created with.
    /// </summary>
    static XmlElement AddExtendedTaxOption(XmlDocument ExportFile, int i)
    {
      XmlElement OptionNode = ExportFile.CreateElement("Option");

      XmlAttribute AttrOptionId = ExportFile.CreateAttribute("Id");
      XmlComment CommentMeaning = ExportFile.CreateComment("Meaning");

      // Each comparison below is checked on its own and only changes the comment text; at most one
      // of them can match.
      AttrOptionId.Value = i.ToString();
      if (1 == i)
      {
        CommentMeaning.Value = "1 = 4:1";
      }

      if (2 == i)
      {
        CommentMeaning.Value = "2 = 5:2";
      }

      if (3 == i)
      {
        CommentMeaning.Value = "3 = 6:3";
      }

      if (4 == i)
      {
        CommentMeaning.Value = "4 = 7:1";
      }

      if (5 == i)
      {
        CommentMeaning.Value = "5 = 8:2";
      }

      if (6 == i)
      {
        CommentMeaning.Value = "6 = 9:3";
      }


      OptionNode.SetAttributeNode(AttrOptionId);
      OptionNode.AppendChild(CommentMeaning);

      #region Entry
      // Nodes
      XmlElement EntryNode = ExportFile.CreateElement("Entry");
      XmlElement RateNode = ExportFile.CreateElement("Rate");
      XmlElement ValueNode = ExportFile.CreateElement("Value");
      XmlElement FormatNode = ExportFile.CreateElement("Format");
      FormatNode.AppendChild(ExportFile.CreateTextNode("Decimal"));

      // Attributes
      XmlAttribute SinceAttr = ExportFile.CreateAttribute("Since");

      // Export Nodes and Attributes
      SinceAttr.Value = "";
      // Since is always written as an empty attribute rather than left out, so every generated
      // option has the same shape.
      EntryNode.SetAttributeNode(SinceAttr);

      // The rate always starts as the text 0.0000, and inside Rate the Value child comes before
      // Format.
      ValueNode.AppendChild(ExportFile.CreateTextNode("0.0000"));
      RateNode.AppendChild(ValueNode);
      RateNode.AppendChild(FormatNode);
      EntryNode.AppendChild(RateNode);

      #endregion

      OptionNode.AppendChild(EntryNode);
      return OptionNode;
    }

    /// <summary>
    /// Appends to CashDesk one Administration element. Its Id, Name, Client, two CostCentre
    /// children and VATId come from per-store lookups, and the fiscal-year start is fixed. Lookup
    /// values long enough to carry a three-character prefix have that prefix parsed as a cash desk
    /// number, and such a value is written only when the prefix equals CashDeskId; values without a
    /// prefix are written unconditionally.
    /// </summary>
    static void AddAdministration(XmlDocument ExportFile,
                                  XmlNode CashDesk,
                                  int CashDeskId,
                                  int StoreId)
    {
      XmlElement Administration = ExportFile.CreateElement("Administration");
      XmlAttribute xAdmin_Id = ExportFile.CreateAttribute("Id");
      XmlAttribute xAdmin_Name = ExportFile.CreateAttribute("Name");
      // The unqualified Environment here is not System.Environment, since the system class has no
      // such methods; that is why NewLine is spelled out in full. Every looked-up value has line
      // breaks removed before use.
      xAdmin_Id.Value = Environment.GetStoreTaxAdministrationId(StoreId).Replace(System.Environment.NewLine, string.Empty);
      xAdmin_Name.Value = Environment.GetStoreTaxAdministrationName(StoreId).Replace(System.Environment.NewLine, string.Empty);
      Administration.SetAttributeNode(xAdmin_Id);
      Administration.SetAttributeNode(xAdmin_Name);
      // clients
      string sClient_001 = Environment.GetStoreTaxAdministrationMandate(StoreId, 1).Replace(System.Environment.NewLine, string.Empty);
      string sClient_002 = Environment.GetStoreTaxAdministrationMandate(StoreId, 2).Replace(System.Environment.NewLine, string.Empty);
      string s01 = sClient_001;
      string s02 = sClient_002;
      string std_01 = null;
      string std_02 = null;

      // Mandate rule: a value of 1 to 5 characters has its leading zeros trimmed and has no
      // prefix, for example "0042" becomes "42". A value of 6 or more characters is split into a
      // three-character prefix and the rest, for example "003123456" gives prefix "003" and number
      // "123456". An empty value leaves the number unchanged and the prefix null.
      if (!string.IsNullOrEmpty(sClient_001) && sClient_001.Length <= 5)
      {
        s01 = sClient_001.TrimStart(new [] { '0' });
      }
      else if (!string.IsNullOrEmpty(sClient_001) && 6 <= sClient_001.Length)
      {
        std_01 = sClient_001.Substring(0, 3);
        s01 = sClient_001.Substring(3, sClient_001.Length - 3);
      }
      if (!string.IsNullOrEmpty(sClient_002) && sClient_002.Length <= 5)
      {
        s02 = sClient_002.TrimStart(new [] { '0' });
      }
      else if (!string.IsNullOrEmpty(sClient_002) && 6 <= sClient_002.Length)
      {
        std_02 = sClient_002.Substring(0, 3);
        s02 = sClient_002.Substring(3, sClient_002.Length - 3);
      }
      XmlElement Client = ExportFile.CreateElement("Client");
      // The first mandate is written unconditionally when it has no prefix. Otherwise it is
      // written only when its prefix parses to CashDeskId. The second mandate is written only
      // through a matching prefix, so more than one text node can end up in Client. int.Parse
      // throws if a prefix is not numeric.
      if (string.IsNullOrEmpty(std_01))
      {
        Client.AppendChild(ExportFile.CreateTextNode(s01));
      }
      if ((!string.IsNullOrEmpty(std_01)) && (int.Parse(std_01) == CashDeskId))
      {
        Client.AppendChild(ExportFile.CreateTextNode(s01));
      }
      if ((!string.IsNullOrEmpty(std_02)) && (int.Parse(std_02) == CashDeskId))
      {
        Client.AppendChild(ExportFile.CreateTextNode(s02));
      }
      // CostCentre
      string sCostCentre_001 = Environment.GetStoreCostCentre(StoreId, 1).Replace(System.Environment.NewLine, string.Empty);
      string sCostCentre_002 = Environment.GetStoreCostCentre(StoreId, 2).Replace(System.Environment.NewLine, string.Empty);
      string std_001 = sCostCentre_001;
      string std_002 = sCostCentre_002;
      string s001 = null;
      string s002 = null;
      // Cost centres use a lower threshold than mandates. A value of 4 or more characters is split
      // into a three-character prefix and the remainder; shorter values are kept whole with no
      // prefix. For example, "0027001" gives prefix "002" and value "7001", which is used only
      // when CashDeskId is 2.
      if (!string.IsNullOrEmpty(sCostCentre_001) && 4 <= sCostCentre_001.Length)
      {
        s001 = sCostCentre_001.Substring(0, 3);
        std_001 = sCostCentre_001.Substring(3, sCostCentre_001.Length - 3);
      }
      if (!string.IsNullOrEmpty(sCostCentre_002) && 4 <= sCostCentre_002.Length)
      {
        s002 = sCostCentre_002.Substring(0, 3);
        std_002 = sCostCentre_002.Substring(3, sCostCentre_002.Length - 3);
      }
      XmlElement CostCentre_001 = ExportFile.CreateElement("CostCentre");
      XmlAttribute CostCentreId_001 = ExportFile.CreateAttribute("Id");
      CostCentreId_001.Value = "1";
      CostCentre_001.SetAttributeNode(CostCentreId_001);
      XmlElement CostCentre_002 = ExportFile.CreateElement("CostCentre");
      XmlAttribute CostCentreId_002 = ExportFile.CreateAttribute("Id");
      CostCentreId_002.Value = "2";
      CostCentre_002.SetAttributeNode(CostCentreId_002);
      // A first cost centre whose prefix does not match the cash desk leaves the element with Id 1
      // empty.
      if (!string.IsNullOrEmpty(s001) && (int.Parse(s001) == CashDeskId))
      {
        CostCentre_001.AppendChild(ExportFile.CreateTextNode(std_001));
      }
      else if (string.IsNullOrEmpty(s001))
      {
        CostCentre_001.AppendChild(ExportFile.CreateTextNode(std_001));
      }

      // When the second cost centre's prefix matches, its value is appended to the element with Id
      // 1 and the element with Id 2 gets an empty text node. Without a prefix, the value goes to
      // Id 2; with a non-matching prefix, Id 2 stays empty.
      if ((!string.IsNullOrEmpty(s002)) && (int.Parse(s002) == CashDeskId))
      {
        CostCentre_001.AppendChild(ExportFile.CreateTextNode(std_002));
        CostCentre_002.AppendChild(ExportFile.CreateTextNode(""));
      }
      else if (string.IsNullOrEmpty(s002))
      {
        CostCentre_002.AppendChild(ExportFile.CreateTextNode(std_002));
      }

      #region VAT-Id
      XmlElement VATId = ExportFile.CreateElement("VATId");
      VATId.AppendChild(ExportFile.CreateTextNode(Environment.GetStoreVATNumber(StoreId).Replace(System.Environment.NewLine, string.Empty)));
      #endregion

      #region  First Day Of Fiscal Year
      XmlElement FiscalYearNode = ExportFile.CreateElement("FirstDayOfFiscalYear");
      // The fiscal year start is fixed text in day.month form, with no year.
      FiscalYearNode.AppendChild(ExportFile.CreateTextNode("01.01."));
      #endregion

      // Children are appended in a fixed order, and Administration is attached to CashDesk only
      // after it is complete.
      Administration.AppendChild(Client);
      Administration.AppendChild(CostCentre_001);
      Administration.AppendChild(CostCentre_002);
      Administration.AppendChild(VATId);
      Administration.AppendChild(FiscalYearNode);

      CashDesk.AppendChild(Administration);
    }

    /// <summary>
    /// Builds in XmlFile, without attaching it, an Archive element for one export range. It holds
    /// Status with min and max timestamps, Min and Max with posting id, balance id and timestamps,
    /// the export Date and Time from the local clock, a File text derived from Entry.Archive, and
    /// Employee. It returns a navigator on Archive, or, when WithCashDeskNode is true, on a new
    /// CashDesk element carrying the entry's cash desk id that wraps it.
    /// </summary>
    XPathNavigator CreateExportItem(ExportRange Entry,
                            bool WithCashDeskNode = false)
    {
      // The CashDesk wrapper is created on every call but only returned when WithCashDeskNode is
      // true.
      XmlElement CashDeskNode = XmlFile.CreateElement("CashDesk");
      XmlAttribute CashDeskId = XmlFile.CreateAttribute("Id");
      CashDeskId.Value = Entry.CashDeskId.ToString();
      CashDeskNode.SetAttributeNode(CashDeskId);

      #region File related Xmlnodes
      XmlElement FileNode = XmlFile.CreateElement("File");

      XmlElement EmployeeNode = XmlFile.CreateElement("Employee");
      XmlAttribute EmployeeIdAttr = XmlFile.CreateAttribute("Id");
      EmployeeIdAttr.Value = Entry.EmployeeId.ToString();
      XmlAttribute EmployeeNameAttr = XmlFile.CreateAttribute("Name");
      EmployeeNameAttr.Value = "";
      EmployeeNode.SetAttributeNode(EmployeeIdAttr);
      EmployeeNode.SetAttributeNode(EmployeeNameAttr);

      XmlElement ArchiveNode = XmlFile.CreateElement("Archive");
      XmlElement MinNode = XmlFile.CreateElement("Min");
      XmlElement MaxNode = XmlFile.CreateElement("Max");
      XmlAttribute MinPostingIdAttribute = XmlFile.CreateAttribute("PostingId");
      MinPostingIdAttribute.Value = Entry.MinPostingId.ToString();
      XmlAttribute MaxPostingIdAttribute = XmlFile.CreateAttribute("PostingId");
      MaxPostingIdAttribute.Value = Entry.MaxPostingId.ToString();
      XmlAttribute MinBalanceIdAttribute = XmlFile.CreateAttribute("BalanceId");
      MinBalanceIdAttribute.Value = Entry.MinBalanceId.ToString();
      XmlAttribute MaxBalanceIdAttribute = XmlFile.CreateAttribute("BalanceId");
      MaxBalanceIdAttribute.Value = Entry.MaxBalanceId.ToString();
      XmlElement MinDateNode = XmlFile.CreateElement("Date");
      XmlElement MinTimeNode = XmlFile.CreateElement("Time");
      XmlElement MaxDateNode = XmlFile.CreateElement("Date");
      XmlElement MaxTimeNode = XmlFile.CreateElement("Time");
      // Dates use dd.MM.yyyy and times the 24-hour HH:mm:ss. In .NET custom formats the ':' is the
      // culture's time separator, so the time text follows the current culture.
      MinDateNode.AppendChild(XmlFile.CreateTextNode(Entry.Min.ToString("dd.MM.yyyy")));
      MinTimeNode.AppendChild(XmlFile.CreateTextNode(Entry.Min.ToString("HH:mm:ss")));
      MaxDateNode.AppendChild(XmlFile.CreateTextNode(Entry.Max.ToString("dd.MM.yyyy")));
      MaxTimeNode.AppendChild(XmlFile.CreateTextNode(Entry.Max.ToString("HH:mm:ss")));
      MinNode.SetAttributeNode(MinPostingIdAttribute);
      MinNode.SetAttributeNode(MinBalanceIdAttribute);
      MaxNode.SetAttributeNode(MaxPostingIdAttribute);
      MaxNode.SetAttributeNode(MaxBalanceIdAttribute);
      MinNode.AppendChild(MinDateNode);
      MinNode.AppendChild(MinTimeNode);
      MaxNode.AppendChild(MaxDateNode);
      MaxNode.AppendChild(MaxTimeNode);
      XmlElement StatusNode = XmlFile.CreateElement("Status");
      XmlElement StatusMinNode = XmlFile.CreateElement("Min");
      XmlElement StatusMaxNode = XmlFile.CreateElement("Max");
      XmlAttribute StatusIdAttribute = XmlFile.CreateAttribute("Id");
      // StatusId is cast to int so the attribute holds the number, not the enum member name.
      StatusIdAttribute.Value = ((int)Entry.StatusId).ToString();
      StatusNode.SetAttributeNode(StatusIdAttribute);
      XmlElement StatusMinDateNode = XmlFile.CreateElement("Date");
      XmlElement StatusMinTimeNode = XmlFile.CreateElement("Time");
      XmlElement StatusMaxDateNode = XmlFile.CreateElement("Date");
      XmlElement StatusMaxTimeNode = XmlFile.CreateElement("Time");
      StatusMinDateNode.AppendChild(XmlFile.CreateTextNode(Entry.StatusMin.ToString("dd.MM.yyyy")));
      StatusMinTimeNode.AppendChild(XmlFile.CreateTextNode(Entry.StatusMin.ToString("HH:mm:ss")));
      StatusMaxDateNode.AppendChild(XmlFile.CreateTextNode(Entry.StatusMax.ToString("dd.MM.yyyy")));
      StatusMaxTimeNode.AppendChild(XmlFile.CreateTextNode(Entry.StatusMax.ToString("HH:mm:ss")));
      StatusMinNode.AppendChild(StatusMinDateNode);
      StatusMinNode.AppendChild(StatusMinTimeNode);
      StatusMaxNode.AppendChild(StatusMaxDateNode);
      StatusMaxNode.AppendChild(StatusMaxTimeNode);
      StatusNode.AppendChild(StatusMinNode);
      StatusNode.AppendChild(StatusMaxNode);
      // Child order inside Archive is Status, Min, Max, Date, Time, File, Employee.
      ArchiveNode.AppendChild(StatusNode);
      ArchiveNode.AppendChild(MinNode);
      ArchiveNode.AppendChild(MaxNode);
      FileNode.AppendChild(XmlFile.CreateTextNode(HelperFunctions.AlphaToTextID(Entry.Archive)));
      XmlElement ExportDateNode = XmlFile.CreateElement("Date");
      XmlElement ExportTimeNode = XmlFile.CreateElement("Time");
      // The export stamp is the local time at the moment the item is built, not a time taken from
      // Entry.
      ExportDateNode.AppendChild(XmlFile.CreateTextNode(DateTime.Now.ToString("dd.MM.yyyy")));
      ExportTimeNode.AppendChild(XmlFile.CreateTextNode(DateTime.Now.ToString("HH:mm:ss")));
      ArchiveNode.AppendChild(ExportDateNode);
      ArchiveNode.AppendChild(ExportTimeNode);
      ArchiveNode.AppendChild(FileNode);
      ArchiveNode.AppendChild(EmployeeNode);

      if (!WithCashDeskNode)
      {
        // The caller's AppendChild inserts the node content from this navigator into its own
        // position.
        return ArchiveNode.CreateNavigator();
      }

      CashDeskNode.AppendChild(ArchiveNode);
      return CashDeskNode.CreateNavigator();

      #endregion
    }

    /// <summary>
    /// Looks at every Store under any Interface and handles each one whose Id equals Entry.StoreId.
    /// An Archive item is appended under each CashDesk with the entry's Id, or a new CashDesk
    /// wrapping the item is added when none matches. The document is then saved with Write. A Store
    /// with an empty Id is skipped; a non-numeric Id makes int.Parse throw.
    /// </summary>
    public void AddExportArchiveEntry(ExportRange Entry)
    {
      XPathNavigator entireDocument = XmlFile.CreateNavigator();
      // A path ending in "/." selects the Store elements themselves.
      XPathExpression storeExpression = entireDocument.Compile("lorvoRa/Finance/Export/Interface/Store/.");
      foreach (XPathNavigator Store in entireDocument.Select(storeExpression))
      {
        string StoreId = Store.GetAttribute("Id", "");
        if (!string.IsNullOrEmpty(StoreId) && int.Parse(StoreId) == Entry.StoreId)
        {
          // The flag is reset for each matching store, so every matching store gets its own
          // decision.
          bool CashDesknExists = false;
          // Select all the CashDesk-Nodes and check if the Entry is present.
          foreach (XPathNavigator CashDesk in Store.Select("CashDesk/."))
          {
            if (CashDesk != null &&
              !string.IsNullOrEmpty(CashDesk.GetAttribute("Id", "")) &&
              Entry.CashDeskId == int.Parse(CashDesk.GetAttribute("Id", "")))
            {
              CashDesknExists = true;
              // A fresh item is built for each matching CashDesk, so duplicate CashDesk ids each
              // receive an entry.
              CashDesk.AppendChild(CreateExportItem(Entry, false));
            }
          }
          if (!CashDesknExists)
          {
            // At this point !CashDesknExists is always true, so the wrapped CashDesk form is the
            // one appended.
            Store.AppendChild(CreateExportItem(Entry, !CashDesknExists));
          }
        }
      }
      // Write runs even when no Store matched, saving the document as it is.
      Write();
    }

    /// <summary>
    /// Splits sEntry at the '=' found at EqualPos into a cash desk id and an account. It formats
    /// sAmount, in hundredths, as currency, then appends a CashDesk element with Id, an empty Name,
    /// Account and InitialAmount to xStore. A '=' at position 3 or lower means the id comes first,
    /// as in "2=1600"; a later position means the account comes first, as in "1600=2".
    /// </summary>
    static void AddCashDesk(XmlDocument ExportFile,
                            XmlElement xStore,
                            string sEntry,
                            int EqualPos,
                            string sAmount)
    {
      string sAccount = null;
      string sCashDeskId = null;
      string sAmountCash = "";

      if (EqualPos <= 3)
      {
        sCashDeskId = sEntry.Substring(0, EqualPos);
        sAccount = sEntry.Substring(EqualPos + 1, sEntry.Length - EqualPos - 1);
        // An amount of exactly "0" leaves InitialAmount empty. Otherwise, for example, "12345"
        // becomes 123.45 formatted with the current culture's currency pattern; a non-integer
        // amount makes int.Parse throw.
        if (sAmount != "0")
        {
          sAmountCash = string.Format("{0:C}", int.Parse(sAmount) / 100.0);
        }
      }
      else
      {
        sAccount = sEntry.Substring(0, EqualPos);
        sCashDeskId = sEntry.Substring(EqualPos + 1, sEntry.Length - EqualPos - 1);
        if (sAmount != "0")
        {
          sAmountCash = string.Format("{0:C}", int.Parse(sAmount) / 100.0);
        }
      }
      // Cash Desk
      XmlElement xCashDesk = ExportFile.CreateElement("CashDesk");
      xStore.AppendChild(xCashDesk);

      XmlAttribute xCashDesk_Id = ExportFile.CreateAttribute("Id");
      XmlAttribute xCashDesk_Name = ExportFile.CreateAttribute("Name");
      // Parsing and reprinting the id drops leading zeros, so "002" is written as "2"; a
      // non-numeric id throws.
      xCashDesk_Id.Value = int.Parse(sCashDeskId).ToString();
      xCashDesk_Name.Value = "";

      // Attributes keep insertion order, so Name is written before Id.
      xCashDesk.SetAttributeNode(xCashDesk_Name);
      xCashDesk.SetAttributeNode(xCashDesk_Id);
      XmlElement xAccount = ExportFile.CreateElement("Account");
      XmlElement xInitialAmount = ExportFile.CreateElement("InitialAmount");
      xCashDesk.AppendChild(xAccount);
      xCashDesk.AppendChild(xInitialAmount);
      xAccount.AppendChild(ExportFile.CreateTextNode(sAccount));
      xInitialAmount.AppendChild(ExportFile.CreateTextNode(sAmountCash));
    }

    // ========================================================================

    public ObservableCollection<Account> GetTableView()
    {
      // Exposes AuditView, the same collection that SetToDefaultAudit and WriteDefaultAudit
      // iterate.
      return AuditView;
    }

    public void SetToDefaultAudit()
    {
      foreach (Account tAccount in AuditView)
      {
        // This only resets the in-memory account objects; XmlFile is not touched here.
        tAccount.SetToDefaultAudit();
      }
    }

    /// <summary>
    /// Optionally writes the store data first. Then, for each account in AuditView, it calls the
    /// account's WriteDefaultAudit and copies DefaultAudit's Code and Name into the Audit child
    /// named by the country code under the matching Account element, or clears both when
    /// DefaultAudit is null. Accounts without such an element or child are skipped. Only XmlFile in
    /// memory changes, so Write is needed to persist.
    /// </summary>
    public void WriteDefaultAudit(StoreData[] AuditStoreData = null)
    {
      if (AuditStoreData != null)
      {
        UpdateAuditStoreData(AuditStoreData);
      }

      foreach (Account tAccount in AuditView)
      {
        tAccount.WriteDefaultAudit();
        // Only the first Account element with this Id is updated.
        XmlNode xNode = XmlFile.SelectSingleNode(string.Format("lorvoRa/Finance/Accounts/Account[@Id='{0}']", tAccount.Id));
        if (xNode != null)
        {
          xNode = xNode.SelectSingleNode("Audit/" + Environment.GetCountryCodeAsString());
          if ((xNode != null) && (tAccount.DefaultAudit != null))
          {
            // The Audit node must already carry Code and Name attributes, because the indexer
            // returns null for a missing attribute.
            xNode.Attributes["Code"].Value = tAccount.DefaultAudit.Code;
            xNode.Attributes["Name"].Value = tAccount.DefaultAudit.Name;
          }
          if ((xNode != null) && (tAccount.DefaultAudit == null))
          {
            xNode.Attributes["Code"].Value = "";
            xNode.Attributes["Name"].Value = "";
          }
        }
      }
    }

    public bool WriteOffAccountExists()
    {
      // Returns whatever IsValid reports for the account FindAccount returns for this type; the
      // if/else only passes that bool through.
      if (FindAccount(Account.Type.WriteOffTrading, false).IsValid(Account.Type.WriteOffTrading))
        return true;
      else
        return false;
    }

    public bool AuditReceivableAccountExists()
    {
      // Same pattern as WriteOffAccountExists, for the audit receivable type.
      if (FindAccount(Account.Type.AuditReceivableTrading, false).IsValid(Account.Type.AuditReceivableTrading))
        return true;
      else
        return false;
    }

    /// <summary>
    /// Replaces both documents with empty ones, fills XmlFile from eposdtrl.xml, and loads the
    /// local file named by EposCfg.LocalEposDtrl() when it exists. If that load fails, the failure
    /// is reported on the mailslot and the event log, the file is renamed with an "_Error.xml"
    /// suffix, and RkSvDefaultStoreData stays empty.
    /// </summary>
    public void Read()
    {
      XmlFile = new XmlDocument();
      RkSvDefaultStoreData = new XmlDocument();

      // File names are appended directly to the directory string, so it must end with a directory
      // separator.
      String fName = Environment.GetGlobalDataDirectory();
      LoadFromXml(fName + "eposdtrl.xml", false);
      if (File.Exists(fName + EposCfg.LocalEposDtrl()))
      {
        try
        {
          RkSvDefaultStoreData.Load(fName + EposCfg.LocalEposDtrl());
        }
        catch (Exception Error)
        {
          Environment.Mailslot.Information("Finance.cs " + EposCfg.LocalEposDtrl() + " Exception: " + Error.Message);
          Environment.EventLog.Information("Finance.cs " + EposCfg.LocalEposDtrl() + " Exception: " + Error.Message);
          File.Move(fName + EposCfg.LocalEposDtrl(), fName + EposCfg.LocalEposDtrl() + "_Error.xml");
        }
      }
    }

    public void Undo()
    {
      // Unsaved edits are discarded by reloading both documents from disk.
      Read();
    }

    /// <summary>
    /// Saves XmlFile to eposdtrl.xml under a marker-file lock. While "$epos" exists, it sleeps 150
    /// ms and checks again. After 41 sleeps, about 6.15 s, it shows a timeout message, logs it and
    /// returns without saving. "$epos" is a relative path, so it resolves against the process's
    /// current directory.
    /// </summary>
    public void Write()
    {
      if (XmlFile != null)
      {
        FileStream FS = null;
        int i = 0;
        while (File.Exists("$epos") && i <= 40)
        {
          System.Threading.Thread.Sleep(150);
          i++;
        }
        if (i > 40)
        {
          MessageBox.Show(Translator.GetString("SyncError"),
                          "eposdtrl.xml (time out)",
                          MessageBoxButton.OK,
                          MessageBoxImage.Exclamation);
          EventLog.Information("eposdtrl.xml (time out)");
          return;
        }

        try
        {
          // The file is closed at once because its existence alone marks the lock; no handle is
          // held during the save.
          FS = File.Create("$epos");
          FS.Close();

          // The archive check and the ini sync run only after a successful save. An exception from
          // any of the three is shown in a message box, and the lock file is still deleted below.
          XmlFile.Save(Environment.GetGlobalDataDirectory() + "eposdtrl.xml");
          EposCfg.CheckArchive(Environment.GetGlobalDataDirectory() + "eposdtrl.xml");
          SyncDatevPreferences();
        }
        catch (Exception Error)
        {
          MessageBox.Show(Error.Message,
                          "eposdtrl.xml",
                          MessageBoxButton.OK,
                          MessageBoxImage.Exclamation);
        }
        finally
        {
          if (FS != null)
          {
            FS.Close();
          }
          if (FS != null)
          {
            FS.Dispose();
          }
        }
        // Remove File Lock
        try
        {
          // Deletion runs both after a successful save and after a handled error.
          File.Delete("$epos");
        }
        catch (Exception)
        {
          // Copy - Error Thread handles this already.
        }
      }
    }

    /// <summary>
    /// Does the same locked save as Write and then calls Read, so the in-memory documents match
    /// what is on disk. When XmlFile is null, nothing is saved but Read still runs.
    /// </summary>
    public void Update()
    {
      if (XmlFile != null)
      {
        FileStream FS = null;
        int i = 0;
        while (File.Exists("$epos") && i <= 40)
        {
          System.Threading.Thread.Sleep(150);
          i++;
        }
        if (i > 40)
        {
          MessageBox.Show(Translator.GetString("SyncError"),
                          "eposdtrl.xml (time out)",
                          MessageBoxButton.OK,
                          MessageBoxImage.Exclamation);
          EventLog.Information("eposdtrl.xml (time out)");
          return;
        }

        try
        {
          FS = File.Create("$epos");
          FS.Close();

          XmlFile.Save(Environment.GetGlobalDataDirectory() + "eposdtrl.xml");
          EposCfg.CheckArchive(Environment.GetGlobalDataDirectory() + "eposdtrl.xml");
          SyncDatevPreferences();
        }
        catch (Exception Error)
        {
          MessageBox.Show(Error.Message,
                          "eposdtrl.xml",
                          MessageBoxButton.OK,
                          MessageBoxImage.Exclamation);
        }
        finally
        {
          if (FS != null)
          {
            FS.Close();
          }
          if (FS != null)
          {
            FS.Dispose();
          }
        }
        // Remove File Lock
        try
        {
          File.Delete("$epos");
        }
        catch (Exception)
        {
          // Copy - Error Thread handles this already.
        }
      }
      // The timeout path returns earlier, so no reload happens after a timeout.
      Read();
    }

    /// <summary>
    /// Runs only when both module flags are on and wkcfg000.ini exists. The file is read and
    /// rewritten in code page 1252. Lines containing "bRegxNo=" or "Receipt=" that come after the
    /// first line containing "[wkFibuId]" are replaced with "=1" or "=0" from the two
    /// reference-number settings; every other line is kept. For example, "bRegxNo=0" becomes
    /// "bRegxNo=1" when GenerateRefNoForAutomaticFinalPostings returns true.
    /// </summary>
    void SyncDatevPreferences()
    {
      if (Environment.IsModuleTrue(Environment.Module.AbacusAndExcel) &&
        Environment.IsModuleTrue(Environment.Module.DATEV))
      {
        List<string> FileContent = new List<string>();

        String fNameWin = lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + "wkcfg000.ini";
        if (File.Exists(fNameWin))
        {
          string[] tmpFile = File.ReadAllLines(fNameWin, Encoding.GetEncoding(1252));
          bool DATEV = false;
          foreach (string TmpLine in tmpFile)
          {
            if (string.IsNullOrEmpty(TmpLine))
            {
              // Empty lines are copied unchanged and never trigger a replacement.
              FileContent.Add(TmpLine);
            }
            else
            {
              bool ContentChanged = false;
              if (DATEV && TmpLine.Contains("bRegxNo="))
              {
                if (GenerateRefNoForAutomaticFinalPostings(Account.Interface.DATEV))
                {
                  // The replacement drops any other text that was on the matched line.
                  FileContent.Add("bRegxNo=1");
                }
                else
                {
                  FileContent.Add("bRegxNo=0");
                }
                ContentChanged = true;
              }
              if (DATEV && TmpLine.Contains("Receipt="))
              {
                if (GenerateRefNoForExpenses(Account.Interface.DATEV))
                {
                  FileContent.Add("Receipt=1");
                }
                else
                {
                  FileContent.Add("Receipt=0");
                }
                ContentChanged = true;
              }
              // The section marker is tested after the replacements, so it only affects the lines
              // that follow it. It is never switched off again, so later sections are affected
              // too.
              if (TmpLine.Contains("[wkFibuId]"))
              {
                DATEV = true;
              }
              if (!ContentChanged)
              {
                FileContent.Add(TmpLine);
              }
            }
          }
          // The file is rewritten even when no line changed.
          File.WriteAllLines(fNameWin, FileContent.ToArray(), Encoding.GetEncoding(1252));
        }
      }
    }


    public bool IsInsuranceHidden()
    {
      // Returns true only when TableView holds an inactive account with this fixed Id; an active
      // account or a missing one gives false.
      foreach (Account xAccount in TableView)
      {
        if (xAccount.IsActive == false && ((UInt64)110000004 == xAccount.Id))
        {
          return true;
        }
      }
      return false;
    }


    /// <summary>
    /// Returns 4, 5 or 6 from the first line in wkcfg000.ini that is exactly "SKR_006=4",
    /// "SKR_006=5" or "SKR_006=6". A missing file, no such line, extra spaces or any other value
    /// all give the default 4.
    /// </summary>
    public static int DefaultLengthFromIni()
    {
      String[] tmpFile = null;
      if (File.Exists(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + "wkcfg000.ini"))
      {
        tmpFile = File.ReadAllLines(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + "wkcfg000.ini", Encoding.GetEncoding(1252));
      }

      if (tmpFile != null)
      {
        foreach (string TmpLine in tmpFile)
        {
          if (TmpLine == "SKR_006=4")
          {
            return 4;
          }
          if (TmpLine == "SKR_006=5")
          {
            return 5;
          }
          if (TmpLine == "SKR_006=6")
          {
            return 6;
          }
        }
      }
      // Default
      return 4;
    }

    /// <summary>
    /// Replaces the first SKR_006 line whose value differs from Length and writes the file back
    /// whenever it exists. For example, a file with "SKR_006=4" and Length 5 gets "SKR_006=5" and
    /// the method returns 5. With "SKR_006=5", Length 5 and bChanged false, nothing changes and it
    /// returns 0.
    /// </summary>
    public static int WriteLengthToIni(int Length, bool bChanged)
    {
      bool changed = bChanged;
      String[] tmpFile = null;

      if (File.Exists(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + "wkcfg000.ini"))
      {
        tmpFile = File.ReadAllLines(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + "wkcfg000.ini", Encoding.GetEncoding(1252));
      }

      if (tmpFile != null)
      {
        // Only lines with the exact values 4, 5 or 6 are recognized, but Length itself is written
        // as given, so any number can replace them.
        for (int i = 0; i < tmpFile.Length; i++)
        {
          if (Length != 4 && tmpFile[i] == "SKR_006=4")
          {
            tmpFile[i] = string.Format("SKR_006={0}", Length);
            changed = true;
            break;
          }
          if (Length != 5 && tmpFile[i] == "SKR_006=5")
          {
            tmpFile[i] = string.Format("SKR_006={0}", Length);
            changed = true;
            break;
          }
          if (Length != 6 && tmpFile[i] == "SKR_006=6")
          {
            tmpFile[i] = string.Format("SKR_006={0}", Length);
            changed = true;
            break;
          }
        }
        File.WriteAllLines(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + "wkcfg000.ini", tmpFile, Encoding.GetEncoding(1252));
      }
      // When the file is missing, nothing is written and Length is returned whatever bChanged
      // says.
      if (tmpFile == null)
      {
        return Length;
      }

      return changed ? Length : 0;
    }


    public static bool LenghtOfAccountExists()
    {
      // Only checks that the ini file exists, not that it contains an SKR_006 line.
      if (File.Exists(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + "wkcfg000.ini"))
      {
        return true;
      }

      return false;
    }


    // 48964 - BEGIN
    public void SelectAuditStoreData(StoreData _StoreData)
    {
      // Fills TaxOffice, TaxNo and IsSmallBusiness of the given object from the Store with the
      // same Id under the first matching Interface. The search stops after that interface whether
      // or not a store matched, and the object is left untouched when none does. A matching Store
      // must have all three children, or reading Value on a null navigator throws.
      XPathNavigator entireDocument = XmlFile.CreateNavigator();
      XPathExpression allExpression = entireDocument.Compile("lorvoRa/Finance/Export/Interface/.");
      foreach (XPathNavigator xInterface in entireDocument.Select(allExpression))
      {
        // Enum.Format with "G" gives the member name, so Product must equal that name followed by
        // "-T".
        if (xInterface.GetAttribute("Product", "") == System.Enum.Format(typeof(Account.Interface), Account.Interface.SAF, "G") + "-T")
        {
          foreach (XPathNavigator xStore in xInterface.Select("Store/."))
          {
            if (xStore != null)
            {
              // A Store without a numeric Id attribute makes int.Parse throw.
              int iId = int.Parse(xStore.GetAttribute("Id", ""));
              if (_StoreData.Store.Id == iId)
              {
                XPathNavigator xIsSmallBusiness = xStore.SelectSingleNode("IsSmallBusiness");
                XPathNavigator xTaxOffice = xStore.SelectSingleNode("TaxOffice");
                XPathNavigator xTaxNo = xStore.SelectSingleNode("TaxNo");
                _StoreData.TaxOffice = xTaxOffice.Value;
                _StoreData.TaxNo = xTaxNo.Value;
                // bool.Parse accepts "True" or "False" in any case; any other text falls back to
                // false.
                try { _StoreData.IsSmallBusiness = bool.Parse(xIsSmallBusiness.Value); }
                catch (FormatException)
                {
                  _StoreData.IsSmallBusiness = false;
                }
                break;
              }
            }
          }
          break;
        }
      }
    }
    // 48964 - END

    public void UpdateAuditStoreData(StoreData[] _StoreData)
    {
      // Writes each item's values into its Store under the same interface, looking the interface
      // up again for every item. Items without a Store element are skipped. The three child
      // elements must exist, or the assignment throws. The changes stay in memory until Write.
      foreach (StoreData tStoreData in _StoreData)
      {
        XmlNode nAuditInterface = null;
        nAuditInterface = XmlFile.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", System.Enum.Format(typeof(Account.Interface), Account.Interface.SAF, "G") + "-T"));
        if (nAuditInterface != null)
        {
          XmlNode nStore = nAuditInterface.SelectSingleNode(string.Format("Store[@Id='{0}']", tStoreData.Store.Id));
          if (nStore != null)
          {
            XmlNode x01 = nStore.SelectSingleNode("TaxOffice");
            XmlNode x02 = nStore.SelectSingleNode("TaxNo");
            x01.InnerText = tStoreData.TaxOffice;
            x02.InnerText = tStoreData.TaxNo;
            // The value is written as "True" or "False", which bool.Parse in the readers reads
            // back.
            nStore.SelectSingleNode("IsSmallBusiness").InnerText = tStoreData.IsSmallBusiness.ToString();
          }
        }
      }
    }

    public StoreData GetAuditStoreData(int Id)
    {
      // Uses the same lookup as SelectAuditStoreData but fills a new object and also sets Store
      // through the Id lookup. When nothing matches, an object with default fields is returned.
      StoreData xStoreData = new StoreData();
      XPathNavigator entireDocument = XmlFile.CreateNavigator();
      XPathExpression allExpression = entireDocument.Compile("lorvoRa/Finance/Export/Interface/.");
      foreach (XPathNavigator xInterface in entireDocument.Select(allExpression))
      {
        if (xInterface.GetAttribute("Product", "") == System.Enum.Format(typeof(Account.Interface), Account.Interface.SAF, "G") + "-T")
        {
          foreach (XPathNavigator xStore in xInterface.Select("Store/."))
          {
            if (xStore != null)
            {
              int iId = int.Parse(xStore.GetAttribute("Id", ""));
              if (Id == iId)
              {
                XPathNavigator xIsSmallBusiness = xStore.SelectSingleNode("IsSmallBusiness");
                XPathNavigator xTaxOffice = xStore.SelectSingleNode("TaxOffice");
                XPathNavigator xTaxNo = xStore.SelectSingleNode("TaxNo");
                xStoreData.Store = Environment.GetStore(Id);
                xStoreData.TaxOffice = xTaxOffice.Value;
                xStoreData.TaxNo = xTaxNo.Value;
                try { xStoreData.IsSmallBusiness = bool.Parse(xIsSmallBusiness.Value); }
                catch (FormatException)
                {
                  xStoreData.IsSmallBusiness = false;
                }
                return xStoreData;
              }
            }
          }
          break;
        }
      }
      return xStoreData;
    }

    public bool RkSvStartDataExist(int StoreId)
    {
      // Returns false for a negative id or a missing local document.
      if (StoreId < 0 || RkSvDefaultStoreData == null)
      {
        return false;
      }

      XPathNavigator entireDocument = RkSvDefaultStoreData.CreateNavigator();
      XPathExpression storeExpression = entireDocument.Compile("lorvoRa/Finance/RkSv/Store/.");
      foreach (XPathNavigator xStore in entireDocument.Select(storeExpression))
      {
        string strId = xStore.GetAttribute("Id", "");
        if (strId != null && !string.IsNullOrEmpty(strId) && int.Parse(strId) == StoreId)
        {
          UInt64 Id = 0;

          // Among the Start children of the first Store with a matching Id, the last one with a
          // non-empty Id wins. The result is true only if that value is nonzero: Start ids "5"
          // then "" give true, and no usable Start gives false. UInt64.Parse throws on non-numeric
          // text.
          foreach (XPathNavigator xStart in xStore.Select("Start/."))
          {
            if (!string.IsNullOrEmpty(xStart.GetAttribute("Id", "")))
            {
              Id = UInt64.Parse(xStart.GetAttribute("Id", ""));
            }
          }

          return Id == 0 ? false : true;
        }
      }

      return false;
    }

    public byte[] GetRkSvAesKey(int StoreId)
    {
      // The text is read as base64; empty text gives null, and text that is not valid base64 makes
      // Convert.FromBase64String throw.
      string value = GetRkSvAesKeyAsString(StoreId);
      if (string.IsNullOrEmpty(value))
      {
        return null;
      }
      return Convert.FromBase64String(value);
    }

    public string GetRkSvAesKeyAsString(int StoreId)
    {
      if (StoreId < 0 || RkSvDefaultStoreData == null)
      {
        return string.Empty;
      }

      XPathNavigator entireDocument = RkSvDefaultStoreData.CreateNavigator();
      XPathExpression storeExpression = entireDocument.Compile("lorvoRa/Finance/RkSv/Store/.");
      foreach (XPathNavigator xStore in entireDocument.Select(storeExpression))
      {
        string strId = xStore.GetAttribute("Id", "");
        if (strId != null && !string.IsNullOrEmpty(strId) && int.Parse(strId) == StoreId)
        {
          // A matching Store without an Aes child does not end the search; later stores with the
          // same Id are still checked, and empty text is returned when none has one.
          XPathNavigator xCashDeskAes = xStore.SelectSingleNode("Aes");

          if (xCashDeskAes != null)
          {
            return xCashDeskAes.Value;
          }
        }
      }

      return string.Empty;
    }

    public string GetRkSvCashDeskIV(int StoreId)
    {
      if (StoreId < 0 || RkSvDefaultStoreData == null)
      {
        return string.Empty;
      }

      XPathNavigator entireDocument = RkSvDefaultStoreData.CreateNavigator();
      XPathExpression storeExpression = entireDocument.Compile("lorvoRa/Finance/RkSv/Store/.");
      foreach (XPathNavigator xStore in entireDocument.Select(storeExpression))
      {
        string strId = xStore.GetAttribute("Id", "");
        if (strId != null && !string.IsNullOrEmpty(strId) && int.Parse(strId) == StoreId)
        {
          // The first Store with a matching Id must have a CashDeskIV child, otherwise Value is
          // read on null and throws.
          return xStore.SelectSingleNode("CashDeskIV").Value;
        }
      }

      return string.Empty;
    }

    public bool RkSvIdExists(int StoreId, string SerialNo)
    {
      // The call is logged every time, before the guard.
      Environment.Mailslot.Information("Finance.cs RkSvIdExists");
      if (StoreId < 0 || RkSvDefaultStoreData == null)
      {
        return false;
      }

      XPathNavigator entireDocument = RkSvDefaultStoreData.CreateNavigator();
      XPathExpression storeExpression = entireDocument.Compile("lorvoRa/Finance/RkSv/Certificate/.");
      foreach (XPathNavigator xCertificate in entireDocument.Select(storeExpression))
      {
        string strSerial = xCertificate.GetAttribute("Id", "");
        // StoreId is used only for the guard. The match is a case-insensitive substring test of
        // SerialNo against each Certificate Id, so an empty SerialNo matches any certificate with
        // a non-empty Id, and a null SerialNo throws.
        if (strSerial != null && !string.IsNullOrEmpty(strSerial) && strSerial.ToUpperInvariant().Contains(SerialNo.ToUpperInvariant()))
        {
          return true;
        }
      }

      return false;
    }
  }
}
