/*
 * Builds an XML chart of accounts in XmlFile, either from a passed XElement or by rebuilding it
 * from the local eposdtrl.xml and then carrying settings over from a snapshot of the previous
 * file. SyncChartOfAccounts drives that path: it deletes a local file made only of zero bytes,
 * copies the existing file to eposqtrl.xml, and lets ConvertToXml and Read rebuild XmlFile. It
 * then merges account Country, TaxOption and CollectiveAccount_of nodes and the DATEV_Product
 * export settings from the snapshot into XmlFile, calls Update and removes the snapshot. For
 * Austria it also merges store tax data, audit codes and the RkSv section, writing or archiving an
 * RkSv data file whose loaded copy is kept in RkSvDefaultStoreData. The static helpers build the
 * per-store data file path and the RkSv archive file names.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace lorvoRa.wellatra.Finance
{
    public partial class ChartOfAccounts
    {
        private XPathNavigator xNavi;
        private XPathExpression xExpr;

        /// <summary>
        /// Working copy of the chart that every Sync helper reads and edits in place; on the
        /// parameterless path it is not assigned before ConvertToXml and Read run, and every helper
        /// that edits it is called after those two.
        /// </summary>
        private XmlDocument XmlFile;

        private Dictionary<ulong, Account> HashTable;
        private ObservableCollection<Account> AuditView;
        private ObservableCollection<Account> TableView;

        /// <summary>
        /// Reset to a new document at the start of SyncChartOfAccounts and SyncRkSvNode, then
        /// loaded from the RkSv data file only when that file exists after being written or found;
        /// otherwise it stays empty.
        /// </summary>
        private XmlDocument RkSvDefaultStoreData;
        private Dictionary<string, DebitCard> CardTable;

        /// <summary>
        /// Gates both the carry-over from the eposqtrl.xml snapshot and the final Update call; in
        /// the Austria branch a false value makes a default RkSv file get created instead of the
        /// merge.
        /// </summary>
        private static bool SyncRequiredByMD5 = true;
        public static List<AuditAccount> AuditFinancial = new List<AuditAccount>();

        /// <summary>
        /// XmlFile is created empty before LoadFromSql is called, and none of the file-based sync
        /// below runs on this path.
        /// </summary>
        public ChartOfAccounts(XElement Accountsplan)
        {
            XmlFile = new XmlDocument();
            LoadFromSql(Accountsplan);
        }

        /// <summary>
        /// The argument is only tested for null and is not passed on: when one is given, the static
        /// Saft.ReadAuditAccounts runs before SyncChartOfAccounts rebuilds and merges the chart
        /// from the local files.
        /// </summary>
        public ChartOfAccounts(Saft.LoadAuditAccounts AuditAccounts = null)
        {
            if(AuditAccounts != null)
            {
                Saft.ReadAuditAccounts();
            }

            SyncChartOfAccounts();
        }

        /// <summary>
        /// Full path of a store's RkSv data file: the global data directory concatenated directly
        /// with the store-specific name from EposCfg, with no separator inserted between them.
        /// </summary>
        public static string GetLocalDtrl(int StoreId)
        {
            return Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
        }

        public static bool LocalDtrlExists(int StoreId)
        {
            if (File.Exists(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId))) return true;
            return false;
        }

        /// <summary>
        /// Builds an archive file name inside the RkSv archive folder, creating that folder first;
        /// the store Id is zero-padded to three digits, so store 7 yields
        /// eposdtrl.007.&lt;timestamp&gt;.xml with the timestamp from
        /// Environment.GetSortableTimeStamp.
        /// </summary>
        public static string LocalDtrlArchiveName(int StoreId)
        {
            return CreateRkSvArchiveDirectoryIfNotExist() + $"eposdtrl.{StoreId:D3}.{Environment.GetSortableTimeStamp()}.xml";
        }

        /// <summary>
        /// Directory.CreateDirectory does nothing when the folder already exists, so this can run
        /// before every archive write; the returned path ends with a backslash so a file name can
        /// be appended directly.
        /// </summary>
        private static string CreateRkSvArchiveDirectoryIfNotExist()
        {
            Directory.CreateDirectory(Environment.GetArchiveDirectory() + @"RkSv");
            return Environment.GetArchiveDirectory() + @"RkSv\";
        }

        /// <summary>
        /// Returns true only when the file exists and holds at least one nonzero byte. A file made
        /// only of zero bytes, including an empty file because All is true on an empty array, is
        /// logged and deleted and yields false, as does a missing file; a failed delete is logged
        /// and still yields false, leaving the file in place.
        /// </summary>
        private bool LocalDtrlCheckIFNullable(string LocalDtrl)
        {
            // check if exist file
            if (File.Exists(LocalDtrl))
            {
                // true if the file consists of zero bytes only
                if (File.ReadAllBytes(LocalDtrl).All(b => b == 0))
                {
                    // Each log point in this method sends the same message to both the Mailslot
                    // and the EventLog channel.
                    Environment.Mailslot.Information("Finance.cs EposDtrl Datei beschädigt");
                    Environment.EventLog.Information("Finance.cs EposDtrl Datei beschädigt");
                    // delete the file if exist
                    try
                    {
                        File.Delete(LocalDtrl);
                    }
                    catch (Exception e)
                    {
                        Environment.Mailslot.Information("Finance.cs LocalDtrlCheckIFNullable " + e.Message);
                        Environment.EventLog.Information("Finance.cs LocalDtrlCheckIFNullable " + e.Message);
                    }
                    // false if you have to create the file 
                    return false;
                }
                else
                {
                    // true if the file exists
                    return true;
                }
            }
            Environment.Mailslot.Information("Finance.cs EposDtrl Datei nicht gefunden");
            Environment.EventLog.Information("Finance.cs EposDtrl Datei nicht gefunden");
            // false if you have to create the file 
            return false;
        }

        /// <summary>
        /// Rebuilds XmlFile from the local data and merges the previous settings back in. Order
        /// matters: the current eposdtrl.xml is copied to eposqtrl.xml before ConvertToXml and
        /// Read, so the prior content stays available as a separate file that the Sync helpers
        /// read, and they then write into the rebuilt XmlFile.
        /// </summary>
        private void SyncChartOfAccounts()
        {
            RkSvDefaultStoreData = new XmlDocument();

            // This path uses the fixed name eposdtrl.xml, while the RkSv helpers below build their
            // file name through EposCfg.LocalEposDtrl.
            var LocalDtrl = Environment.GetGlobalDataDirectory() + @"eposdtrl.xml";
            var BackupEposQtrl = Environment.GetGlobalDataDirectory() + @"eposqtrl.xml";

            // check if file is empty and delete
            if (LocalDtrlCheckIFNullable(LocalDtrl))
            {
                Environment.Mailslot.Information("Finance.cs EPoSDtrlXml Check OK");
                Environment.EventLog.Information("Finance.cs EPoSDtrlXml Check OK");
            }

            // With no local file there is nothing to carry over, so the chart is built and read
            // and the method returns before Update and the snapshot cleanup.
            if (!File.Exists(LocalDtrl))
            {
                ConvertToXml();
                this.Read();
                return;
            }
            else if (Environment.Country.Austria != Environment.GetCountryCode())
            {
                if (File.Exists(LocalDtrl))
                {
                    // Overwrites any snapshot file left over from an earlier run.
                    File.Copy(LocalDtrl, BackupEposQtrl, true);
                }

                ConvertToXml();
                this.Read();

                if (File.Exists(BackupEposQtrl))
                {
                    if (SyncRequiredByMD5)
                    {
                        this.SyncAccountTaxOption(BackupEposQtrl);
                        this.SyncExportDatevNodeIfExists(BackupEposQtrl);
                        this.SyncTaxOptionsIfExist(BackupEposQtrl);
                        this.SyncDebitCardNodes(BackupEposQtrl);
                    }

                    // The snapshot is removed whether or not the merge ran.
                    File.Delete(BackupEposQtrl);
                }
            }
            else if (Environment.Country.Austria == Environment.GetCountryCode())
            {
                // Interface name to match in both documents: the SAF enum member's name with -T
                // appended, compared exactly against the Product attribute.
                string OnlineShopProductName = Account.Interface.SAF.ToString("G") + "-T";
                if (File.Exists(LocalDtrl))
                {
                    File.Copy(LocalDtrl, BackupEposQtrl, true);
                }

                ConvertToXml();
                this.Read();

                // Without a snapshot only a default RkSv file for the default store is written,
                // and only if none exists yet.
                if (!File.Exists(BackupEposQtrl))
                {
                    this.CreateRksDefaultXmlByStoreIfNotExists();
                }
                else
                {
                    if (SyncRequiredByMD5)
                    {
                        XDocument Settings = XDocument.Load(BackupEposQtrl);

                        // Every Export/Interface in the snapshot needs a Product attribute because
                        // its Value is read without a null check; a missing lorvoRa or Finance
                        // element throws here, while a missing Export just yields no match.
                        var xQuery = from xSaft in Settings.Element("lorvoRa").Element("Finance").Elements("Export").Elements("Interface")
                                     where xSaft.Attribute("Product").Value == OnlineShopProductName
                                     select xSaft;

                        XmlNode xSaftStore = null;
                        // if Interface node not exist skip the store sync
                        if (1 == xQuery.Count())
                        {
                            xSaftStore = XmlFile.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", OnlineShopProductName));
                        }

                        if (xSaftStore != null)
                        {
                            foreach (var xStore in from xStore in xQuery.Elements("Store")
                                                   select xStore)
                            {
                                // The Id is parsed to int so the XPath uses its numeric text: a
                                // snapshot Id of 007 becomes 7 and matches only Store[@Id='7'] in
                                // XmlFile, and a non-numeric Id throws.
                                int StoreId = int.Parse(xStore.Attribute("Id").Value);

                                XmlNode xStoreSaftXml = xSaftStore.SelectSingleNode(string.Format("Store[@Id='{0}']", StoreId));
                                // Stores missing from XmlFile are skipped. A matching store must
                                // already have TaxOffice, TaxNo and IsSmallBusiness children, and
                                // the snapshot store must have the same three, since none of these
                                // lookups is null-checked.
                                if (xStoreSaftXml != null)
                                {
                                    XmlNode xStoreSaftXml_TaxOffice = xStoreSaftXml.SelectSingleNode("TaxOffice");
                                    XmlNode xStoreSaftXml_TaxNo = xStoreSaftXml.SelectSingleNode("TaxNo");
                                    xStoreSaftXml_TaxOffice.InnerText = xStore.Element("TaxOffice").Value;
                                    xStoreSaftXml_TaxNo.InnerText = xStore.Element("TaxNo").Value;

                                    xStoreSaftXml.SelectSingleNode("IsSmallBusiness").InnerText = xStore.Element("IsSmallBusiness").Value;
                                }
                            }
                        }

                        // Audit codes merge from the already loaded XDocument; each remaining
                        // helper loads the snapshot file again itself, and SyncRkSvNode may also
                        // write and archive the RkSv data file.
                        this.SyncAuditNodes(Settings);
                        this.SyncAccountTaxOption(BackupEposQtrl);
                        this.SyncRkSvNode(BackupEposQtrl);
                        this.SyncExportDatevNodeIfExists(BackupEposQtrl);
                        this.SyncTaxOptionsIfExist(BackupEposQtrl);
                        this.SyncDebitCardNodes(BackupEposQtrl);
                    }
                    else
                    {
                        this.CreateRksDefaultXmlByStoreIfNotExists();
                    }
                    File.Delete(BackupEposQtrl);
                }
            }

            // Runs for both country paths after the merge; the early return above skips it when no
            // local file existed.
            if (SyncRequiredByMD5)
            {
                this.Update();
            }
            if (File.Exists(BackupEposQtrl))
            {
                File.Delete(BackupEposQtrl);
            }
        }

        /// <summary>
        /// Copies versioned CollectiveAccount_of blocks from the snapshot into XmlFile. Each
        /// snapshot account whose CollectiveAccount_of has Version 1 gets a deep copy of that block
        /// appended to the XmlFile account with the same Id text; accounts absent from XmlFile are
        /// skipped. The copy is appended, so a CollectiveAccount_of already under the account stays
        /// beside it.
        /// </summary>
        private void SyncDebitCardNodes(string sXml)
        {
            XmlDocument Teilbetrieb = new XmlDocument();
            Teilbetrieb.Load(sXml);

            XPathNavigator xNaviChartOf = XmlFile.CreateNavigator();
            XPathExpression xExprChartOf = xNaviChartOf.Compile("lorvoRa/Finance/Accounts/Account/.");

            XPathNavigator xNaviView = Teilbetrieb.CreateNavigator();
            XPathExpression xExprView = xNaviView.Compile("lorvoRa/Finance/Accounts/Account/.");

            foreach (XPathNavigator xNodeView in xNaviView.Select(xExprView))
            {
                XPathNavigator CollectiveAccount_of = xNodeView.SelectSingleNode("CollectiveAccount_of");

                // A CollectiveAccount_of without a Version attribute gives an empty string, which
                // int.Parse rejects with a FormatException; any version other than 1 is ignored.
                if (CollectiveAccount_of != null && int.Parse(CollectiveAccount_of.GetAttribute("Version", "")) == 1)
                {
                    XmlNode nAccount = XmlFile.SelectSingleNode(string.Format("lorvoRa/Finance/Accounts/Account[@Id='{0}']", xNodeView.GetAttribute("Id", "")));
                    if (nAccount != null)
                    {
                        // ImportNode with deep true creates a copy owned by XmlFile, which is
                        // required because a node belonging to the snapshot document can't be
                        // appended to another document directly.
                        nAccount.AppendChild(XmlFile.ImportNode((XmlNode)CollectiveAccount_of.UnderlyingObject, true));
                    }
                }
            }
        }

        /// <summary>
        /// Restores the Code and Name attributes of each account's Audit element for the current
        /// country code from the old settings. For each XmlFile account the old account with the
        /// same Id is used only when exactly one exists, and the account is left alone if either
        /// document lacks that Audit element. Absent old attributes are written as empty strings,
        /// so account 4000 whose old element has Code X1 and no Name ends with Code X1 and an empty
        /// Name.
        /// </summary>
        private void SyncAuditNodes(XDocument OldSettings)
        {
            XPathNavigator xNaviChartOf = XmlFile.CreateNavigator();
            XPathExpression xExprChartOf = xNaviChartOf.Compile("lorvoRa/Finance/Accounts/Account/.");

            foreach (XPathNavigator xNodeChartOfXml in xNaviChartOf.Select(xExprChartOf))
            {
                string xChartOfAccountId = xNodeChartOfXml.GetAttribute("Id", "");

                // find Xml settings value
                var xQuery = from xAudit in OldSettings.Element("lorvoRa").Element("Finance").Element("Accounts").Elements("Account")
                             where xAudit.Attribute("Id").Value == xChartOfAccountId
                             select xAudit;

                if (1 == xQuery.Count())
                {
                    // Sync Ids
                    if (xQuery.First().Attribute("Id").Value == xChartOfAccountId)
                    {
                        XElement Account = xQuery.First().Element("Audit")?.Element(Environment.GetCountryCodeAsString());

                        // Two navigators on the same Audit element are needed because
                        // MoveToAttribute moves the navigator itself: once the first sits on Code,
                        // the second still starts at the element and can move to Name.
                        XPathNavigator xNaviCode = xNodeChartOfXml.SelectSingleNode("Audit/" + Environment.GetCountryCodeAsString());
                        XPathNavigator xNaviName = xNodeChartOfXml.SelectSingleNode("Audit/" + Environment.GetCountryCodeAsString());
                        if (Account == null || xNaviCode == null) continue;

                        xNaviCode.MoveToAttribute("Code", "");
                        if (Account.Attribute("Code") != null)
                        {
                            xNaviCode.SetValue(Account.Attribute("Code").Value);
                        }
                        else
                        {
                            xNaviCode.SetValue("");
                        }

                        xNaviName.MoveToAttribute("Name", "");
                        if (Account.Attribute("Name") != null)
                        {
                            xNaviName.SetValue(Account.Attribute("Name").Value);
                        }
                        else
                        {
                            xNaviName.SetValue("");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each account's Country and TaxOption child in XmlFile with the one from the
        /// snapshot account that has the same Id. A node is replaced only when the XmlFile account
        /// already has it and the matching snapshot account has it too, so an account lacking it in
        /// XmlFile does not gain it. The snapshot's accounts are rescanned for every XmlFile
        /// account and the first Id match wins.
        /// </summary>
        private void SyncAccountTaxOption(string sXml)
        {
            XmlDocument Teilbetrieb = new XmlDocument();
            Teilbetrieb.Load(sXml);

            XPathNavigator xNaviChartOf = XmlFile.CreateNavigator();
            XPathExpression xNaviChartOfAccountExpr = xNaviChartOf.Compile("lorvoRa/Finance/Accounts/Account/.");

            XPathNavigator xNaviView = Teilbetrieb.CreateNavigator();
            XPathExpression xNaviViewAccountExpr = xNaviView.Compile("lorvoRa/Finance/Accounts/Account/.");

            foreach (XPathNavigator xNodeChartOfXml in xNaviChartOf.Select(xNaviChartOfAccountExpr))
            {
                string xChartOfAccountId = xNodeChartOfXml.GetAttribute("Id", "");

                XPathNavigator xNode_Country = xNodeChartOfXml.SelectSingleNode("Country");
                if (xNode_Country != null)
                {
                    foreach (XPathNavigator xNodeViewXml in xNaviView.Select(xNaviViewAccountExpr))
                    {
                        string xUserViewAccountId = xNodeViewXml.GetAttribute("Id", "");
                        XPathNavigator xNode_ViewCountry = xNodeViewXml.SelectSingleNode("Country");
                        if (xNode_ViewCountry != null && xChartOfAccountId == xUserViewAccountId)
                        {
                            // The old node is removed and the snapshot copy appended, so Country
                            // ends up as the last child of the account instead of keeping its
                            // former position.
                            xNode_Country.DeleteSelf();
                            // The target is looked up again by Id text to get an XmlNode to append
                            // to; if several accounts share an Id, this always resolves to the
                            // first of them.
                            XmlFile.SelectSingleNode(string.Format("lorvoRa/Finance/Accounts/Account[@Id='{0}']", xChartOfAccountId)).AppendChild(XmlFile.ImportNode((XmlNode)xNode_ViewCountry.UnderlyingObject, true));
                            break;
                        }
                    }
                }

                XPathNavigator xNode_TaxOption = xNodeChartOfXml.SelectSingleNode("TaxOption");
                if (xNode_TaxOption != null)
                {
                    foreach (XPathNavigator xNodeViewXml in xNaviView.Select(xNaviViewAccountExpr))
                    {
                        string xUserViewAccountId = xNodeViewXml.GetAttribute("Id", "");

                        XPathNavigator xNode_ViewTaxOption = xNodeViewXml.SelectSingleNode("TaxOption");
                        if (xNode_ViewTaxOption != null && xChartOfAccountId == xUserViewAccountId)
                        {
                            xNode_TaxOption.DeleteSelf();

                            XmlFile.SelectSingleNode(string.Format("lorvoRa/Finance/Accounts/Account[@Id='{0}']", xChartOfAccountId)).AppendChild(XmlFile.ImportNode((XmlNode)xNode_ViewTaxOption.UnderlyingObject, true));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the DATEV_Product export interface settings from the snapshot into XmlFile:
        /// StartDate and ExportPath text, several interface attributes, the Status of three
        /// GenerateRefNo entries, and per-store cash desk Administration and Archive blocks.
        /// Nothing happens unless the snapshot has exactly one interface with that Product name,
        /// and XmlFile changes only when it has such an interface too.
        /// </summary>
        private void SyncExportDatevNodeIfExists(string sXml)
        {
            string DATEV_Product = Account.Interface.DATEV.ToString("G");

            XDocument OldSettings = XDocument.Load(sXml);

            // if Export-Interface node not exist return
            if (OldSettings.Element("lorvoRa").Element("Finance").Element("Export") == null || OldSettings.Element("lorvoRa").Element("Finance").Element("Export").Elements("Interface") == null)
            {
                return;
            }

            var xQuery1 = from xDATEV in OldSettings.Element("lorvoRa").Element("Finance").Element("Export").Elements("Interface")
                          where xDATEV.Attribute("Product").Value == DATEV_Product
                          select xDATEV;

            // Zero or several matching interfaces leave XmlFile unchanged.
            if (1 != xQuery1.Count())
            {
                return;
            }

            XmlDocument Settings = new XmlDocument();
            Settings.Load(sXml);

            XmlNode xStore = null;
            // XmlNode form of the XmlFile interface, used for the store and cash desk lookups; it
            // is non-null whenever xNaviSaft is, since both come from the same XPath on XmlFile.
            xStore = XmlFile.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", DATEV_Product));

            Settings.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", DATEV_Product));

            XPathNavigator xNavi = Settings.CreateNavigator();
            XPathExpression xExpr = xNavi.Compile("lorvoRa/Finance/Export/Interface/.");

            XPathNavigator xNaviSaftTeilbetrieb = XmlFile.CreateNavigator();
            XPathNavigator xNaviSaft = xNaviSaftTeilbetrieb.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", DATEV_Product));

            foreach (XPathNavigator SaftNavNode in xNavi.Select(xExpr))
            {
                var Product = SaftNavNode.GetAttribute("Product", "");

                // Only the first snapshot interface with the DATEV_Product name is applied,
                // because of the break at the end of this block.
                if (xNaviSaft != null && Product == DATEV_Product)
                {
                    XPathNavigator StartDateNav = SaftNavNode.SelectSingleNode("StartDate");
                    if (StartDateNav != null)
                    {
                        // XmlFile's interface must already have StartDate and ExportPath children
                        // whenever the snapshot does, since their SelectSingleNode results are
                        // written without null checks.
                        xNaviSaft.SelectSingleNode("StartDate").SetValue(StartDateNav.Value);
                    }

                    XPathNavigator ExportPathNav = SaftNavNode.SelectSingleNode("ExportPath");
                    if (ExportPathNav != null)
                    {
                        xNaviSaft.SelectSingleNode("ExportPath").SetValue(ExportPathNav.Value);
                    }

                    // Attributes are copied only when non-empty in the snapshot, so an empty or
                    // missing value keeps XmlFile's current one. Each copy re-selects the
                    // interface element first, because MoveToAttribute leaves xNaviSaft on the
                    // previous attribute, and from an attribute a further MoveToAttribute fails.
                    if (!string.IsNullOrEmpty(SaftNavNode.GetAttribute("IsZipped", "")))
                    {
                        xNaviSaft = xNaviSaftTeilbetrieb.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", DATEV_Product));
                        xNaviSaft.MoveToAttribute("IsZipped", "");
                        xNaviSaft.SetValue(SaftNavNode.GetAttribute("IsZipped", ""));
                    }

                    if (!string.IsNullOrEmpty(SaftNavNode.GetAttribute("WithSubfolder", "")))
                    {
                        xNaviSaft = xNaviSaftTeilbetrieb.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", DATEV_Product));
                        xNaviSaft.MoveToAttribute("WithSubfolder", "");
                        xNaviSaft.SetValue(SaftNavNode.GetAttribute("WithSubfolder", ""));
                    }

                    if (!string.IsNullOrEmpty(SaftNavNode.GetAttribute("WithTotals", "")))
                    {
                        xNaviSaft = xNaviSaftTeilbetrieb.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", DATEV_Product));
                        xNaviSaft.MoveToAttribute("WithTotals", "");
                        xNaviSaft.SetValue(SaftNavNode.GetAttribute("WithTotals", ""));
                    }
                    if (!string.IsNullOrEmpty(SaftNavNode.GetAttribute("WithInvoiceNo", "")))
                    {
                        xNaviSaft = xNaviSaftTeilbetrieb.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", DATEV_Product));
                        xNaviSaft.MoveToAttribute("WithInvoiceNo", "");
                        xNaviSaft.SetValue(SaftNavNode.GetAttribute("WithInvoiceNo", ""));
                    }

                    if (!string.IsNullOrEmpty(SaftNavNode.GetAttribute("Culture", "")))
                    {
                        xNaviSaft = xNaviSaftTeilbetrieb.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", DATEV_Product));
                        xNaviSaft.MoveToAttribute("Culture", "");
                        xNaviSaft.SetValue(SaftNavNode.GetAttribute("Culture", ""));
                    }

                    if (!string.IsNullOrEmpty(SaftNavNode.GetAttribute("ExportAdr", "")))
                    {
                        xNaviSaft = xNaviSaftTeilbetrieb.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", DATEV_Product));
                        xNaviSaft.MoveToAttribute("ExportAdr", "");
                        xNaviSaft.SetValue(SaftNavNode.GetAttribute("ExportAdr", ""));
                    }

                    if (!string.IsNullOrEmpty(SaftNavNode.GetAttribute("ExcludeStrings", "")))
                    {
                        xNaviSaft = xNaviSaftTeilbetrieb.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", DATEV_Product));
                        xNaviSaft.MoveToAttribute("ExcludeStrings", "");
                        xNaviSaft.SetValue(SaftNavNode.GetAttribute("ExcludeStrings", ""));
                    }

                    // The three Status values sit on child elements, so each is written through a
                    // navigator selected at that child's full path; XmlFile must have the child
                    // whenever the snapshot has a non-empty Status.
                    XPathNavigator Transit = SaftNavNode.SelectSingleNode("GenerateRefNo/Transit");

                    if (Transit != null && !string.IsNullOrEmpty(Transit.GetAttribute("Status", "")))
                    {
                        xNaviSaft = xNaviSaftTeilbetrieb.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Transit", DATEV_Product));
                        xNaviSaft.MoveToAttribute("Status", "");
                        xNaviSaft.SetValue(Transit.GetAttribute("Status", ""));
                    }

                    XPathNavigator Expense = SaftNavNode.SelectSingleNode("GenerateRefNo/Expense");

                    if (Expense != null && !string.IsNullOrEmpty(Expense.GetAttribute("Status", "")))
                    {
                        xNaviSaft = xNaviSaftTeilbetrieb.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Expense", DATEV_Product));
                        xNaviSaft.MoveToAttribute("Status", "");
                        xNaviSaft.SetValue(Expense.GetAttribute("Status", ""));
                    }

                    XPathNavigator Voucher = SaftNavNode.SelectSingleNode("GenerateRefNo/Voucher");

                    if (Voucher != null && !string.IsNullOrEmpty(Voucher.GetAttribute("Status", "")))
                    {
                        xNaviSaft = xNaviSaftTeilbetrieb.SelectSingleNode(string.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Voucher", DATEV_Product));
                        xNaviSaft.MoveToAttribute("Status", "");
                        xNaviSaft.SetValue(Voucher.GetAttribute("Status", ""));
                    }

                    // Store and CashDesk Ids are parsed to int for the XmlFile lookup, so 01 in
                    // the snapshot matches Id='1'; entries without an Id are skipped and a
                    // non-numeric Id throws.
                    foreach (XPathNavigator xNodeSaft in SaftNavNode.Select("Store/."))
                    {
                        string xSaftStoreId = xNodeSaft.GetAttribute("Id", "");
                        if (!string.IsNullOrEmpty(xSaftStoreId))
                        {
                            XmlNode xStoreSaftXml = xStore.SelectSingleNode(string.Format("Store[@Id='{0}']", int.Parse(xSaftStoreId)));
                            if (xStoreSaftXml != null)
                            {
                                foreach (XPathNavigator xNodeSaftCashDesk in xNodeSaft.Select("CashDesk/."))
                                {
                                    string xSaftCashDeskId = xNodeSaftCashDesk.GetAttribute("Id", "");
                                    if (!string.IsNullOrEmpty(xSaftCashDeskId))
                                    {
                                        XmlNode xStoreCashDeskSaftXml = xStoreSaftXml.SelectSingleNode(string.Format("CashDesk[@Id='{0}']", int.Parse(xSaftCashDeskId)));

                                        if (xStoreCashDeskSaftXml != null)
                                        {
                                            // Only the first Administration child is used.
                                            // RemoveAll drops every child and attribute of the
                                            // XmlFile cash desk, so the Id attribute is recreated
                                            // from the snapshot's raw text before the copy is
                                            // appended; a snapshot Id of 01 leaves the cash desk
                                            // with Id 01 although it was found as 1.
                                            foreach (XPathNavigator xSaftAdministrativeNode in xNodeSaftCashDesk.Select("Administration/."))
                                            {
                                                if (xSaftAdministrativeNode.IsNode)
                                                {
                                                    xStoreCashDeskSaftXml.RemoveAll();
                                                    XmlAttribute xStoreCashDeskSaftXmlSaft_Id = XmlFile.CreateAttribute("Id");
                                                    xStoreCashDeskSaftXmlSaft_Id.Value = xSaftCashDeskId;
                                                    xStoreCashDeskSaftXml.Attributes.Append(xStoreCashDeskSaftXmlSaft_Id);
                                                    xStoreCashDeskSaftXml.AppendChild(XmlFile.ImportNode((XmlNode)xSaftAdministrativeNode.UnderlyingObject, true));
                                                    break;
                                                }
                                            }

                                            // All Archive children are appended even when no
                                            // Administration was found; in that case the cash desk
                                            // was not cleared, so they join its existing children.
                                            foreach (XPathNavigator xSaftAdministrativeNode in xNodeSaftCashDesk.Select("Archive/."))
                                            {
                                                if (xSaftAdministrativeNode.IsNode)
                                                {
                                                    xStoreCashDeskSaftXml.AppendChild(XmlFile.ImportNode((XmlNode)xSaftAdministrativeNode.UnderlyingObject, true));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    break;

                }
            }
        }

        /// <summary>
        /// Writes a skeleton RkSv data file for the default store when the file named by
        /// EposCfg.LocalEposDtrl() is absent: lorvoRa/Version copied from XmlFile, then
        /// Finance/RkSv with Version 1.0 and one Store with empty Aes and CashDeskIV. The new file
        /// is loaded into RkSvDefaultStoreData and the default store's data file, if present, is
        /// copied into the RkSv archive. An existing file is left untouched.
        /// </summary>
        private void CreateRksDefaultXmlByStoreIfNotExists()
        {
            // Create Rks-File in the data directory if not Exists
            if (!File.Exists(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl()))
            {
                XmlTextWriter xWriter = new XmlTextWriter(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(), System.Text.Encoding.UTF8);
                xWriter.WriteStartDocument();

                // XmlFile must contain lorvoRa/Version, since its InnerText is read without a null
                // check.
                XmlNode Version = XmlFile.SelectSingleNode("lorvoRa/Version");

                xWriter.WriteStartElement("lorvoRa");
                xWriter.WriteElementString("Version", Version.InnerText);

                xWriter.WriteStartElement("Finance");
                xWriter.WriteStartElement("RkSv");
                xWriter.WriteElementString("Version", "1.0");

                xWriter.WriteStartElement("Store");
                xWriter.WriteAttributeString("Id", Environment.GetDefaultStore().ToString());
                xWriter.WriteElementString("Aes", "");
                xWriter.WriteElementString("CashDeskIV", "");
                xWriter.WriteEndElement(); // Store

                xWriter.WriteEndElement(); // RkSv
                xWriter.WriteEndElement(); // Finance
                xWriter.WriteEndElement(); // lorvoRa

                // Close flushes and releases the file, which has to happen before it is loaded and
                // copied below.
                xWriter.Close();

                if (File.Exists(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl())) RkSvDefaultStoreData.Load(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl());
                if (LocalDtrlExists(Environment.GetDefaultStore())) File.Copy(GetLocalDtrl(Environment.GetDefaultStore()), LocalDtrlArchiveName(Environment.GetDefaultStore()), true);
            }
        }

        /// <summary>
        /// Settles the RkSv data file and section after a rebuild, based on where an RkSv section
        /// exists and whether the data file is on disk. With RkSv in neither document and no file,
        /// a default skeleton is written; with RkSv only in the snapshot and no file, the file is
        /// built from the snapshot's store values; otherwise the snapshot's RkSv nodes are appended
        /// to XmlFile's Finance element. Returns early when either document lacks lorvoRa/Finance.
        /// </summary>
        private void SyncRkSvNode(string sXml)
        {
            // The archive folder is ensured up front because the file-writing branches copy into
            // it.
            CreateRkSvArchiveDirectoryIfNotExist();

            RkSvDefaultStoreData = new XmlDocument();

            XmlDocument Settings = new XmlDocument();
            Settings.Load(sXml);

            XmlNode Finance = null;
            XmlNode FinanceOld = null;

            Finance = XmlFile.SelectSingleNode("lorvoRa/Finance");
            FinanceOld = Settings.SelectSingleNode("lorvoRa/Finance");

            if (Finance == null || FinanceOld == null)
            {
                return;
            }
            // RkSv node neither in new nor in old settings
            if (XmlFile.SelectSingleNode("lorvoRa/Finance/RkSv") == null && Settings.SelectSingleNode("lorvoRa/Finance/RkSv") == null && !File.Exists(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl()))
            {
                XmlTextWriter xWriter = new XmlTextWriter(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(), System.Text.Encoding.UTF8);
                xWriter.WriteStartDocument();

                XmlNode Version = XmlFile.SelectSingleNode("lorvoRa/Version");

                xWriter.WriteStartElement("lorvoRa");
                xWriter.WriteElementString("Version", Version.InnerText);

                xWriter.WriteStartElement("Finance");
                xWriter.WriteStartElement("RkSv");
                xWriter.WriteElementString("Version", "1.0");

                xWriter.WriteStartElement("Store");
                xWriter.WriteAttributeString("Id", Environment.GetDefaultStore().ToString());
                xWriter.WriteElementString("Aes", "");
                xWriter.WriteElementString("CashDeskIV", "");
                xWriter.WriteEndElement(); // Store

                xWriter.WriteEndElement(); // RkSv
                xWriter.WriteEndElement(); // Finance
                xWriter.WriteEndElement(); // lorvoRa

                xWriter.Close();

                if (File.Exists(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl())) RkSvDefaultStoreData.Load(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl());
                if (LocalDtrlExists(Environment.GetDefaultStore())) File.Copy(GetLocalDtrl(Environment.GetDefaultStore()), LocalDtrlArchiveName(Environment.GetDefaultStore()), true);
            }
            // RkSv node only in old settings
            if (XmlFile.SelectSingleNode("lorvoRa/Finance/RkSv") == null && Settings.SelectSingleNode("lorvoRa/Finance/RkSv") != null && !File.Exists(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl()))
            {
                if (File.Exists(sXml)) File.Copy(sXml, LocalDtrlArchiveName(Environment.GetDefaultStore()), true);

                XmlTextWriter xWriter = new XmlTextWriter(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(), System.Text.Encoding.UTF8);
                xWriter.WriteStartDocument();

                XmlNode Version = XmlFile.SelectSingleNode("lorvoRa/Version");

                xWriter.WriteStartElement("lorvoRa");
                xWriter.WriteElementString("Version", Version.InnerText);

                xWriter.WriteStartElement("Finance");
                xWriter.WriteStartElement("RkSv");
                xWriter.WriteElementString("Version", "1.0");

                xWriter.WriteStartElement("Store");
                // Without a snapshot Store the default-store skeleton is written; with one, its
                // Aes, CashDeskIV, Start with Id, Date and Time, SerialNo and Zda must all be
                // present, since every lookup is dereferenced directly.
                if (Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store") == null)
                {
                    xWriter.WriteAttributeString("Id", Environment.GetDefaultStore().ToString());
                    xWriter.WriteElementString("Aes", "");
                    xWriter.WriteElementString("CashDeskIV", "");
                }
                else
                {
                    xWriter.WriteAttributeString("Id", Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store").Attributes["Id"].Value);
                    xWriter.WriteElementString("Aes", Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store/Aes").InnerText);
                    xWriter.WriteElementString("CashDeskIV", Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store/CashDeskIV").InnerText);

                    xWriter.WriteStartElement("Start");
                    xWriter.WriteAttributeString("Id", Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store/Start").Attributes["Id"].Value);
                    xWriter.WriteElementString("Date", Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store/Start/Date").InnerText);
                    xWriter.WriteElementString("Time", Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store/Start/Time").InnerText);

                    // The certificate serial comes from the transaction numbered by Start's Id in
                    // the store numbered by Store's Id: Store Id 3 and Start Id 1500 load
                    // transaction 1500 of store 3 and write its serial number, while an unparsable
                    // Id such as abc writes an empty Certificate.
                    int StoreId = -1;
                    ulong StartId = 0;

                    bool ConversionStoreId = int.TryParse(Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store").Attributes["Id"].Value, out StoreId);
                    bool ConversionStartId = ulong.TryParse(Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store/Start").Attributes["Id"].Value, out StartId);

                    if (!ConversionStoreId || !ConversionStartId)
                    {
                        xWriter.WriteElementString("Certificate", "");
                    }
                    else
                    {
                        lorvoRa.wellatra.Finance.Transaction Transaction = new lorvoRa.wellatra.Finance.Transaction();
                        Transaction.StructuralLoadByTransactionNo(StartId, StoreId);
                        xWriter.WriteElementString("Certificate", Transaction.GetSerialNumber());

                        Transaction.Dispose();
                    }

                    xWriter.WriteEndElement(); // Start
                }
                xWriter.WriteEndElement(); // Store

                // A separate Certificate element after Store carries SerialNo as its Id, a fixed
                // Manufacturer value and the snapshot's Zda, with empty Signature and Issuer.
                if (Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store") != null)
                {
                    xWriter.WriteStartElement("Certificate");
                    xWriter.WriteAttributeString("Id", Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store/SerialNo").InnerText);
                    xWriter.WriteElementString("Manufacturer", "A-Trust");
                    xWriter.WriteElementString("Zda", Settings.SelectSingleNode("lorvoRa/Finance/RkSv/Store/Zda").InnerText);

                    xWriter.WriteElementString("Signature", "");
                    xWriter.WriteElementString("Issuer", "");
                    // Certificate
                    xWriter.WriteEndElement();
                }

                xWriter.WriteEndElement(); // RkSv
                xWriter.WriteEndElement(); // Finance
                xWriter.WriteEndElement(); // lorvoRa

                xWriter.Close();

                if (File.Exists(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl())) RkSvDefaultStoreData.Load(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl());
                if (LocalDtrlExists(Environment.GetDefaultStore())) File.Copy(GetLocalDtrl(Environment.GetDefaultStore()), LocalDtrlArchiveName(Environment.GetDefaultStore()), true);
            }
            // otherwise take over the old RkSv nodes
            else
            {
                // Reached whenever the snapshot-only case does not apply: every snapshot RkSv node
                // is deep-copied into XmlFile's Finance without removing an RkSv already there,
                // and the data file is loaded if it exists.
                XPathNavigator OldSettingsNavi = Settings.CreateNavigator();
                XPathExpression OldSettingsExpr = OldSettingsNavi.Compile("lorvoRa/Finance/RkSv/.");

                foreach (XPathNavigator OldSenglets in OldSettingsNavi.Select(OldSettingsExpr))
                {
                    if (OldSenglets != null && OldSenglets.IsNode)
                    {
                        Finance.AppendChild(XmlFile.ImportNode((XmlNode)OldSenglets.UnderlyingObject, true));
                    }
                }

                if (File.Exists(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl())) RkSvDefaultStoreData.Load(Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl());
            }
        }
    }
}
