/*
 * Reads tax rates and per-store, per-cash-desk export records from an XML configuration for the
 * chart of accounts. The two static rate lookups load the document fresh from the global data
 * directory through ToXDocument, pick one of six Tax/Option blocks and walk its dated Entry
 * elements; the instance methods work on the loaded XmlFile document instead. Export data sits
 * under Finance/Export/Interface[@Product]/Store/CashDesk, where Archive elements become
 * ExportRange objects through GetExportRange and are then filtered by status, file name or
 * position, and Administration holds consultant, VAT and client identifiers. CheckExportProfile
 * builds on GetExportProfile to rule on a new export period, and the setters change XmlFile in
 * memory and persist it only through Write when asked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace lorvoRa.wellatra.Finance
{
    public partial class ChartOfAccounts
    {
        /// <summary>
        /// Returns the rate for the option tied to the account's tax code, as a fraction in effect
        /// on the given day. It returns zero when the account is not rated by tax option, the file
        /// is absent, net accounting policy is on, the Tax block does not hold exactly six options,
        /// the code is outside 4 to 9, the account is locked or no entry applies. It returns minus
        /// one when an entry inside the loop cannot be read. Errors before the loop, such as a
        /// missing Tax element or option, are not caught here.
        /// </summary>
        public static decimal FindExtendedTaxRate(ulong ulCode, int Day, int Month, int Year)
        {
            if (!Finance.Account.IsRatedByTaxOption(ulCode) || !File.Exists(Environment.GetGlobalDataDirectory() + "eposdtrl.xml"))
                return decimal.Zero;
            if (EposCfg.IsNetAccountingPolicy())
                return decimal.Zero;
            // An impossible day, month or year throws ArgumentOutOfRangeException to the caller
            // rather than producing a rate.
            DateTime bt = new DateTime(Year, Month, Day);
            // Reads the file from disk on every call, so edits held only in an instance's XmlFile
            // are not seen by this lookup.
            XDocument xdoc = ToXDocument();
            XElement xelTax = xdoc.Element("lorvoRa").Element("Finance").Element("Tax");
            // Exactly six options are expected, one for each tax code from 4 to 9; any other count
            // is treated as no rate.
            if (6 != xelTax.Elements("Option").Count())
                return decimal.Zero;
            IEnumerable<XElement> lOptionIdQuery = null;
            decimal decQuery = default(decimal);
            // Tax codes 4 through 9 map onto option Ids "1" through "6". First throws when no
            // option carries that Id, and that exception is not caught. Any other code leaves the
            // query null, so the result stays zero.
            if (Finance.Account.GetTaxCode(ulCode) == 4)
                lOptionIdQuery = (from i in xelTax.Elements("Option") where i.Attribute("Id").Value == "1" select i).First().Elements("Entry");
            if (Finance.Account.GetTaxCode(ulCode) == 5)
                lOptionIdQuery = (from i in xelTax.Elements("Option") where i.Attribute("Id").Value == "2" select i).First().Elements("Entry");
            if (Finance.Account.GetTaxCode(ulCode) == 6)
                lOptionIdQuery = (from i in xelTax.Elements("Option") where i.Attribute("Id").Value == "3" select i).First().Elements("Entry");
            if (Finance.Account.GetTaxCode(ulCode) == 7)
                lOptionIdQuery = (from i in xelTax.Elements("Option") where i.Attribute("Id").Value == "4" select i).First().Elements("Entry");
            if (Finance.Account.GetTaxCode(ulCode) == 8)
                lOptionIdQuery = (from i in xelTax.Elements("Option") where i.Attribute("Id").Value == "5" select i).First().Elements("Entry");
            if (Finance.Account.GetTaxCode(ulCode) == 9)
                lOptionIdQuery = (from i in xelTax.Elements("Option") where i.Attribute("Id").Value == "6" select i).First().Elements("Entry");
            // A locked account drops the chosen option, so the method falls through to its default
            // of zero.
            if (Finance.Account.IsLocked(ulCode))
                lOptionIdQuery = null;
            if (lOptionIdQuery != null)
                try
                {
                    // Entries are scanned in document order, and every entry whose Since date is
                    // on or before the requested day overwrites the result. The last qualifying
                    // entry in the file wins, not the one with the latest date.
                    foreach (XElement elEntry in lOptionIdQuery)
                    {
                        // Since must be exactly ten characters, with the day at offset 0, the
                        // month at 3 and the year at 6; the separators are not checked, and other
                        // lengths are skipped. Rate/Value must be six characters, and only its
                        // last four digits count, divided by 10000: a value of 001900 gives 1900 /
                        // 10000 = 0.19.
                        if (!String.IsNullOrEmpty(elEntry.Attribute("Since").Value) && elEntry.Attribute("Since").Value.Length == 10)
                            if (new DateTime(Int32.Parse(elEntry.Attribute("Since").Value.Substring(6, 4)), Int32.Parse(elEntry.Attribute("Since").Value.Substring(3, 2)), Int32.Parse(elEntry.Attribute("Since").Value.Substring(0, 2))) <= bt)
                                if (elEntry.Element("Rate").Element("Value").Value.Length == 6)
                                    decQuery = (Convert.ToDecimal(elEntry.Element("Rate").Element("Value").Value.Substring(2, 4))) / 10000;
                    }
                }
                catch (Exception)
                {
                    // A bad date, a missing Since attribute or a missing Rate/Value element inside
                    // the loop makes the whole lookup report minus one instead of a partial rate.
                    return decimal.MinusOne;
                }
            return decQuery;
        }

        /// <summary>
        /// Runs the same dated-entry search as FindExtendedTaxRate, but it chooses the option
        /// directly by its numeric Id, with no account checks, and uses minus one as the sentinel
        /// for every failure.
        /// </summary>
        public static decimal FindTaxRateByOption(Int32 Option, Int32 Day, Int32 Month, Int32 Year)
        {
            if (!File.Exists(Environment.GetGlobalDataDirectory() + "eposdtrl.xml"))
                return decimal.MinusOne;
            if (EposCfg.IsNetAccountingPolicy())
                return decimal.MinusOne;
            XDocument xdoc = ToXDocument();
            XElement xelTax = xdoc.Element("lorvoRa").Element("Finance").Element("Tax");
            // Unlike FindExtendedTaxRate, a missing Tax element returns minus one here instead of
            // throwing.
            if (xelTax == null || xelTax.Elements("Option") == null || 6 != xelTax.Elements("Option").Count())
                return decimal.MinusOne;
            DateTime bt = new DateTime(Year, Month, Day);
            IEnumerable<XElement> lOptionIdQuery = null;
            // The result starts at minus one, so an option whose entries all begin after the
            // requested day also yields minus one, where FindExtendedTaxRate would yield zero.
            decimal decQuery = decimal.MinusOne;

            // Option Ids are compared as integers, so a non-numeric Id on any option makes
            // Int32.Parse throw FormatException outside the try. With duplicate Ids, the first
            // option in document order is used.
            if ((from i in xelTax.Elements("Option") where Int32.Parse(i.Attribute("Id").Value) == Option select i) != null)
                if (1 <= (from i in xelTax.Elements("Option") where Int32.Parse(i.Attribute("Id").Value) == Option select i).Count())
                    lOptionIdQuery = (from i in xelTax.Elements("Option") where Int32.Parse(i.Attribute("Id").Value) == Option select i).First().Elements("Entry");

            if (lOptionIdQuery == null)
                return decimal.MinusOne;
            try
            {
                // As in FindExtendedTaxRate, the last qualifying entry in document order sets the
                // rate; for example, a Rate Value of 000700 gives 700 / 10000 = 0.07.
                foreach (XElement elEntry in lOptionIdQuery)
                {
                    if (!String.IsNullOrEmpty(elEntry.Attribute("Since").Value) && elEntry.Attribute("Since").Value.Length == 10)
                        if (new DateTime(Int32.Parse(elEntry.Attribute("Since").Value.Substring(6, 4)), Int32.Parse(elEntry.Attribute("Since").Value.Substring(3, 2)), Int32.Parse(elEntry.Attribute("Since").Value.Substring(0, 2))) <= bt)
                            if (elEntry.Element("Rate").Element("Value").Value.Length == 6)
                                decQuery = (Convert.ToDecimal(elEntry.Element("Rate").Element("Value").Value.Substring(2, 4))) / 10000;
                }
            }
            catch (Exception)
            {
                return decimal.MinusOne;
            }
            return decQuery;
        }

        /// <summary>
        /// Builds a separate XElement tree from the loaded XmlFile through an XmlNodeReader, so
        /// later edits to one tree do not show in the other.
        /// </summary>
        public XElement ToXElement()
        {
            using (XmlNodeReader nodeReader = new XmlNodeReader(this.XmlFile))
            {
                return XElement.Load(nodeReader);
            }
        }

        /// <summary>
        /// Always loads the file from disk, and a missing file throws; the static lookups therefore
        /// check File.Exists before calling this.
        /// </summary>
        public static XDocument ToXDocument()
        {
            return XDocument.Load(Environment.GetGlobalDataDirectory() + "eposdtrl.xml");
        }

        /// <summary>
        /// Returns the Length attribute of the Accounts element, or 0 when the attribute is absent;
        /// a non-numeric value throws FormatException.
        /// </summary>
        public Int32 LengthOfLedgerAccount()
        {
            XmlNode xnLength = XmlFile.SelectSingleNode("lorvoRa/Finance/Accounts/@Length");
            if (xnLength != null && xnLength.Value != null)
                return Int32.Parse(xnLength.Value);
            return 0;
        }

        /// <summary>
        /// Turns one Archive element into an ExportRange. Date and Time text is cut at fixed
        /// offsets (day 0-1, month 3-4, year 6-9; hour 0-1, minute 3-4, second 6-7), so the main,
        /// Min and Max stamps must be zero-padded. A missing child or a badly formatted main stamp
        /// throws to the caller; only the two Status stamps have a fallback.
        /// </summary>
        private ExportRange GetExportRange(XPathNavigator ArchiveItem, Int32 StoreId, Int32 CashDeskId, Account.Interface Product)
        {
            XPathNavigator xnDate = ArchiveItem.SelectSingleNode("Date");
            XPathNavigator xnTime = ArchiveItem.SelectSingleNode("Time");
            XPathNavigator xnFile = ArchiveItem.SelectSingleNode("File");
            XPathNavigator xnMinDate = ArchiveItem.SelectSingleNode("Min").SelectSingleNode("Date");
            XPathNavigator xnMinTime = ArchiveItem.SelectSingleNode("Min").SelectSingleNode("Time");
            XPathNavigator xnMaxDate = ArchiveItem.SelectSingleNode("Max").SelectSingleNode("Date");
            XPathNavigator xnMaxTime = ArchiveItem.SelectSingleNode("Max").SelectSingleNode("Time");
            XPathNavigator xnSMinDate = ArchiveItem.SelectSingleNode("Status").SelectSingleNode("Min").SelectSingleNode("Date");
            XPathNavigator xnSMinTime = ArchiveItem.SelectSingleNode("Status").SelectSingleNode("Min").SelectSingleNode("Time");
            XPathNavigator xnSMaxDate = ArchiveItem.SelectSingleNode("Status").SelectSingleNode("Max").SelectSingleNode("Date");
            XPathNavigator xnSMaxTime = ArchiveItem.SelectSingleNode("Status").SelectSingleNode("Max").SelectSingleNode("Time");

            ExportRange exportRange = new ExportRange();
            exportRange.StoreId = StoreId;
            exportRange.CashDeskId = CashDeskId;
            exportRange.Archive = HelperFunctions.TextIDToAlpha(xnFile.Value);
            exportRange.TimeStamp = new DateTime(Int32.Parse(xnDate.Value.Substring(6, 4)), Int32.Parse(xnDate.Value.Substring(3, 2)), Int32.Parse(xnDate.Value.Substring(0, 2)), Int32.Parse(xnTime.Value.Substring(0, 2)), Int32.Parse(xnTime.Value.Substring(3, 2)), Int32.Parse(xnTime.Value.Substring(6, 2)));
            exportRange.Min = new DateTime(Int32.Parse(xnMinDate.Value.Substring(6, 4)), Int32.Parse(xnMinDate.Value.Substring(3, 2)), Int32.Parse(xnMinDate.Value.Substring(0, 2)), Int32.Parse(xnMinTime.Value.Substring(0, 2)), Int32.Parse(xnMinTime.Value.Substring(3, 2)), Int32.Parse(xnMinTime.Value.Substring(6, 2)));
            exportRange.Max = new DateTime(Int32.Parse(xnMaxDate.Value.Substring(6, 4)), Int32.Parse(xnMaxDate.Value.Substring(3, 2)), Int32.Parse(xnMaxDate.Value.Substring(0, 2)), Int32.Parse(xnMaxTime.Value.Substring(0, 2)), Int32.Parse(xnMaxTime.Value.Substring(3, 2)), Int32.Parse(xnMaxTime.Value.Substring(6, 2)));
            // Posting and balance ids come from the PostingId and BalanceId attributes of Min and
            // Max. GetAttribute yields an empty string when one is absent, and UInt64.Parse then
            // throws.
            exportRange.MinPostingId = UInt64.Parse(ArchiveItem.SelectSingleNode("Min").GetAttribute("PostingId", ""));
            exportRange.MinBalanceId = UInt64.Parse(ArchiveItem.SelectSingleNode("Min").GetAttribute("BalanceId", ""));
            exportRange.MaxPostingId = UInt64.Parse(ArchiveItem.SelectSingleNode("Max").GetAttribute("PostingId", ""));
            exportRange.MaxBalanceId = UInt64.Parse(ArchiveItem.SelectSingleNode("Max").GetAttribute("BalanceId", ""));
            // Any integer is cast to ExportStatus without a range check, so an Id outside the
            // defined members simply fails the OK/Sync/Error filters in the callers.
            exportRange.StatusId = (ExportRange.ExportStatus)Int32.Parse(ArchiveItem.SelectSingleNode("Status").GetAttribute("Id", ""));
            // The status stamps accept looser text. If the fixed-offset parse fails (short string,
            // unpadded parts, missing Time), the date is split on dots and read as day, month and
            // year with the time dropped. If that fails too, the value falls back to today, so a
            // date with one-digit day and month parses only through the split path and yields
            // midnight of that day.
            try
            {
                exportRange.StatusMin = new DateTime(Int32.Parse(xnSMinDate.Value.Substring(6, 4)), Int32.Parse(xnSMinDate.Value.Substring(3, 2)), Int32.Parse(xnSMinDate.Value.Substring(0, 2)), Int32.Parse(xnSMinTime.Value.Substring(0, 2)), Int32.Parse(xnSMinTime.Value.Substring(3, 2)), Int32.Parse(xnSMinTime.Value.Substring(6, 2)));
            }
            catch (Exception)
            {
                string[] dateTimeStrings = xnSMinDate.Value.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (dateTimeStrings.Length == 3)
                {
                    try
                    {
                        exportRange.StatusMin = new DateTime(Int32.Parse(dateTimeStrings[2]), Int32.Parse(dateTimeStrings[1]), Int32.Parse(dateTimeStrings[0]));
                    }
                    catch (Exception)
                    {
                        exportRange.StatusMin = DateTime.Today;
                    }
                }
                else
                    exportRange.StatusMin = DateTime.Today;
            }

            // The upper status stamp gets the same two-stage fallback, ending at today when
            // neither parse succeeds.
            try
            {
                exportRange.StatusMax = new DateTime(Int32.Parse(xnSMaxDate.Value.Substring(6, 4)), Int32.Parse(xnSMaxDate.Value.Substring(3, 2)), Int32.Parse(xnSMaxDate.Value.Substring(0, 2)), Int32.Parse(xnSMaxTime.Value.Substring(0, 2)), Int32.Parse(xnSMaxTime.Value.Substring(3, 2)), Int32.Parse(xnSMaxTime.Value.Substring(6, 2)));
            }
            catch (Exception)
            {
                string[] dateTimeStrings = xnSMaxDate.Value.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (dateTimeStrings.Length == 3)
                {
                    try
                    {
                        exportRange.StatusMax = new DateTime(Int32.Parse(dateTimeStrings[2]), Int32.Parse(dateTimeStrings[1]), Int32.Parse(dateTimeStrings[0]));
                    }
                    catch (Exception)
                    {
                        exportRange.StatusMax = DateTime.Today;
                    }
                }
                else
                    exportRange.StatusMax = DateTime.Today;
            }

            // The Employee Id must be numeric; the Name is taken as it is and is empty when the
            // attribute is absent.
            exportRange.EmployeeId = Int32.Parse(ArchiveItem.SelectSingleNode("Employee").GetAttribute("Id", ""));
            exportRange.EmployeeName = ArchiveItem.SelectSingleNode("Employee").GetAttribute("Name", "");
            return exportRange;
        }

        /// <summary>
        /// Collects every archive of the given product, store and cash desk whose status is OK,
        /// Sync or Error, in document order, and returns an empty list when nothing matches.
        /// Enum.Format with "G" gives the member name, which must equal the Product attribute
        /// exactly.
        /// </summary>
        public List<ExportRange> GetExportProfile(Int32 StoreId, Int32 CashDeskId, Account.Interface Product)
        {
            List<ExportRange> exportProfile = new List<ExportRange>();
            String Interface = Enum.Format(typeof(Finance.Account.Interface), Product, "G");
            XmlNode xnInterface = null;
            XPathNavigator xpn;
            XPathExpression xpe;
            xnInterface = XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", Interface));
            xpn = XmlFile.CreateNavigator();
            xpe = xpn.Compile(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/Store/.", Interface));
            foreach (XPathNavigator xpni2 in xpn.Select(xpe))
            {
                String Store = xpni2.GetAttribute("Id", "");
                // Store Ids are parsed as integers, so an Id of 007 passes the comparison with
                // StoreId 7. The second lookup, however, searches the first Interface for the
                // product for the plain text '7' and would not find '007'. A non-numeric Id
                // throws.
                if (!String.IsNullOrEmpty(Store) && Int32.Parse(Store) == StoreId && xnInterface.SelectSingleNode(String.Format("Store[@Id='{0}']", Int32.Parse(Store))) != null)
                {
                    foreach (XPathNavigator xpnc2 in xpni2.Select("CashDesk/."))
                    {
                        String CashDesk = xpnc2.GetAttribute("Id", "");
                        if (!String.IsNullOrEmpty(CashDesk) && Int32.Parse(CashDesk) == CashDeskId)
                        {
                            foreach (XPathNavigator xpna2 in xpnc2.Select("Archive/."))
                            {
                                // Each archive is parsed in full before its status is tested, so
                                // one malformed archive of this cash desk aborts the whole call.
                                ExportRange exportRange = GetExportRange(xpna2, StoreId, CashDeskId, Product);
                                if (exportRange.StatusId == ExportRange.ExportStatus.OK
                                 || exportRange.StatusId == ExportRange.ExportStatus.Sync
                                 || exportRange.StatusId == ExportRange.ExportStatus.Error)
                                    exportProfile.Add(exportRange);
                            }
                        }
                    }
                }
            }
            return exportProfile;
        }

        /// <summary>
        /// Finds the archive whose converted file name, without directory or extension, equals that
        /// of ArchiveFile, whatever its status. For example, a stored b.zip matches c/b.xml because
        /// both reduce to b. Returns null when nothing matches.
        /// </summary>
        public ExportRange GetExportProfile(Int32 StoreId, Int32 CashDeskId, String ArchiveFile, Account.Interface Product)
        {
            ExportRange exportProfil = null;
            String Interface = Enum.Format(typeof(Finance.Account.Interface), Product, "G");
            XmlNode xnInterface = null;
            XPathNavigator xpn;
            XPathExpression xpe;
            xnInterface = XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", Interface));
            xpn = XmlFile.CreateNavigator();
            xpe = xpn.Compile(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/Store/.", Interface));
            foreach (XPathNavigator xpni2 in xpn.Select(xpe))
            {
                String Store = xpni2.GetAttribute("Id", "");
                if (!String.IsNullOrEmpty(Store) && Int32.Parse(Store) == StoreId && xnInterface.SelectSingleNode(String.Format("Store[@Id='{0}']", Int32.Parse(Store))) != null)
                {
                    foreach (XPathNavigator xpnc2 in xpni2.Select("CashDesk/."))
                    {
                        String CashDesk = xpnc2.GetAttribute("Id", "");
                        if (!String.IsNullOrEmpty(CashDesk) && Int32.Parse(CashDesk) == CashDeskId)
                        {
                            foreach (XPathNavigator xpna2 in xpnc2.Select("Archive/."))
                            {
                                ExportRange exportRange = GetExportRange(xpna2, StoreId, CashDeskId, Product);
                                // The first match in document order is returned at once, so later
                                // archives are never parsed.
                                if (String.IsNullOrEmpty(exportRange.Archive) == false && Path.GetFileNameWithoutExtension(exportRange.Archive) == Path.GetFileNameWithoutExtension(ArchiveFile))
                                {
                                    exportProfil = exportRange;
                                    return exportProfil;
                                }
                            }
                        }
                    }
                }
            }
            return exportProfil ;
        }

        /// <summary>
        /// Uses the same status filter as GetExportProfile but keeps only the last qualifying
        /// archive in document order, or null when none qualifies.
        /// </summary>
        public ExportRange GetLastExport(Int32 StoreId, Int32 CashDeskId, Account.Interface Product)
        {
            ExportRange exportProfil = null;
            String Interface = Enum.Format(typeof(Finance.Account.Interface), Product, "G");
            XmlNode xnInterface = null;
            XPathNavigator xpn;
            XPathExpression xpe;
            xnInterface = XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", Interface));
            xpn = XmlFile.CreateNavigator();
            xpe = xpn.Compile(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/Store/.", Interface));
            foreach (XPathNavigator xpni2 in xpn.Select(xpe))
            {
                String Store = xpni2.GetAttribute("Id", "");
                if (!String.IsNullOrEmpty(Store) && Int32.Parse(Store) == StoreId && xnInterface.SelectSingleNode(String.Format("Store[@Id='{0}']", Int32.Parse(Store))) != null)
                {
                    foreach (XPathNavigator xpnc2 in xpni2.Select("CashDesk/."))
                    {
                        String CashDesk = xpnc2.GetAttribute("Id", "");
                        if (!String.IsNullOrEmpty(CashDesk) && Int32.Parse(CashDesk) == CashDeskId)
                        {
                            foreach (XPathNavigator xpna2 in xpnc2.Select("Archive/."))
                            {
                                ExportRange exportRange = GetExportRange(xpna2, StoreId, CashDeskId, Product);
                                if (exportRange.StatusId == ExportRange.ExportStatus.OK
                                 || exportRange.StatusId == ExportRange.ExportStatus.Sync
                                 || exportRange.StatusId == ExportRange.ExportStatus.Error)
                                    exportProfil = exportRange;
                            }
                        }
                    }
                }
            }
            return exportProfil;
        }

        /// <summary>
        /// Reports whether the product has any OK, Sync or Error archive under a cash desk with Id
        /// -1 inside a store whose Id is not -1. It returns false at once when the product has no
        /// Interface element.
        /// </summary>
        public bool AnyLastExport(Account.Interface Product)
        {
            String Interface = Enum.Format(typeof(Finance.Account.Interface), Product, "G");
            XmlNode xnInterface = null;
            XPathNavigator xpn;
            XPathExpression xpe;
            xnInterface = XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", Interface));
            if (xnInterface == null)
                return false;
            xpn = XmlFile.CreateNavigator();
            xpe = xpn.Compile(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/Store/.", Interface));
            foreach (XPathNavigator xpni2 in xpn.Select(xpe))
            {
                String Store = xpni2.GetAttribute("Id", "");
                if (!String.IsNullOrEmpty(Store) && Int32.Parse(Store) != -1 && xnInterface.SelectSingleNode(String.Format("Store[@Id='{0}']", Int32.Parse(Store))) != null)
                {
                    foreach (XPathNavigator xpnc2 in xpni2.Select("CashDesk/."))
                    {
                        String CashDesk = xpnc2.GetAttribute("Id", "");
                        if (!String.IsNullOrEmpty(CashDesk) && Int32.Parse(CashDesk) == -1)
                        {
                            foreach (XPathNavigator xpna2 in xpnc2.Select("Archive/."))
                            {
                                ExportRange exportRange = GetExportRange(xpna2, Int32.Parse(Store), Int32.Parse(CashDesk), Product);
                                // GetExportRange always returns a new object, so the null test
                                // never filters anything; the first archive with one of the three
                                // statuses ends the search.
                                if (exportRange != null && exportRange.StatusId == ExportRange.ExportStatus.OK || exportRange.StatusId == ExportRange.ExportStatus.Sync || exportRange.StatusId == ExportRange.ExportStatus.Error)
                                    return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Rules on how exporting the period Min..Max for this cash desk should proceed. It returns
        /// Undefined for a period that starts after today or ends before it starts, and otherwise
        /// OK, Test or Sync. SyncMin is assigned only when Sync is returned and is left unchanged
        /// otherwise.
        /// </summary>
        public ExportRange.ExportStatus CheckExportProfile(Int32 StoreId, Int32 CashDeskId, DateTime Min, DateTime Max, Int32 BatchContext, ref DateTime? SyncMin, Account.Interface Product)
        {
            if (Min > DateTime.Today || Max < Min)
                return ExportRange.ExportStatus.Undefined;
            List<ExportRange> exportProfile = GetExportProfile(StoreId, CashDeskId, Product);
            // BatchContext is read as a cash desk Id. With no prior export for this desk, a
            // negative context, or a batch desk that has no export either, lets the export start.
            // Otherwise syncing starts at the first day of Min's year: with BatchContext 2 and
            // CashDeskId 3, and desk 2 already exported, the result is Sync.
            if (exportProfile.Count == 0)
            {
                if (BatchContext < 0) // not batchsync
                    return ExportRange.ExportStatus.OK;
                else if (GetExportProfile(StoreId, BatchContext, Product).Count == 0) // batchsync first time
                    return ExportRange.ExportStatus.OK;
                else // add batchsync for other cashdesc
                {
                    SyncMin = new DateTime(Min.Year, 1, 1);
                    return ExportRange.ExportStatus.Sync;
                }
            }
            else
            {
                // Only the last OK/Sync/Error archive in document order is compared with the
                // requested period, and ClassifyPeriodRelation decides the relation.
                ExportRange.PeriodRelation pr = exportProfile.Last().ClassifyPeriodRelation(Min, Max);
                if (ExportRange.PeriodRelation.ExactAfter == pr)
                    return ExportRange.ExportStatus.OK;
                else
                {
                    // Any relation other than ExactAfter gives Test unless a batch run from
                    // another cash desk is active, which gives Sync instead.
                    if (BatchContext == CashDeskId)
                        return ExportRange.ExportStatus.Test;
                    else if (BatchContext < 0) // not batchsync
                        return ExportRange.ExportStatus.Test;
                    else // batchsync and not from main but from other cashdesk
                    {
                        // Sync resumes one day after the last archive's status upper bound and
                        // keeps its time of day, so a StatusMax at midnight gives midnight of the
                        // following day.
                        SyncMin = exportProfile.Last().StatusMax.AddDays(1);
                        return ExportRange.ExportStatus.Sync;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Id attribute of the first Administration element under the matching product,
        /// store and cash desk. It returns an empty string for a negative id or when nothing
        /// matches.
        /// </summary>
        public string GetExportConsultantId(Int32 StoreId, Int32 CashDeskId, Account.Interface Product)
        {
            XPathNavigator xpn;
            XPathExpression xpe;
            if(StoreId < 0 || CashDeskId < 0)
                return "";
            xpn = XmlFile.CreateNavigator();
            xpe = xpn.Compile("lorvoRa/Finance/Export/Interface/.");
            foreach (XPathNavigator xpni2 in xpn.Select(xpe))
            {
                if (xpni2.GetAttribute("Product", "") == Enum.Format(typeof(Finance.Account.Interface), Product, "G"))
                {
                    foreach (XPathNavigator xpnc2 in xpni2.Select("Store/."))
                    {
                        String Store = xpnc2.GetAttribute("Id", "");
                        if (String.IsNullOrEmpty(Store) == false && Int32.Parse(Store) == StoreId)
                        {
                            foreach (XPathNavigator xpna2 in xpnc2.Select("CashDesk/."))
                            {
                                if (xpna2 != null)
                                {
                                    String CashDesk = xpna2.GetAttribute("Id", "");
                                    if (String.IsNullOrEmpty(CashDesk) == false && Int32.Parse(CashDesk) == CashDeskId)
                                    {
                                        foreach (XPathNavigator xpnaa2 in xpna2.Select("Administration/."))
                                        {
                                            if (xpnaa2 != null)
                                            {
                                                // When the Administration element has no Id
                                                // attribute, MoveToAttribute returns false and
                                                // leaves the navigator on the element, so the
                                                // element's text content is returned instead.
                                                xpnaa2.MoveToAttribute("Id", "");
                                                return xpnaa2.Value;
                                            }
                                        }
                                    }
                                }
                            }
                            // Stops after the first Store with this Id in the current interface,
                            // even when none of its cash desks matched; further Interface elements
                            // for the same product are still searched.
                            break;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Walks the same path as GetExportConsultantId and writes sConsultantId into the first
        /// Administration element's Id attribute. Nothing is created when the path is missing. The
        /// change stays in XmlFile unless DoWrite is true, in which case Write persists it at once.
        /// </summary>
        public void SetExportConsultantId(Int32 StoreId, Int32 CashDeskId, String sConsultantId, Account.Interface Product, Boolean DoWrite = false)
        {
            XPathNavigator xpn;
            XPathExpression xpe;
            if(StoreId < 0 || CashDeskId < 0)
                return;            
            xpn = XmlFile.CreateNavigator();
            xpe = xpn.Compile("lorvoRa/Finance/Export/Interface/.");
            foreach (XPathNavigator xpni2 in xpn.Select(xpe))
            {
                if (xpni2.GetAttribute("Product", "") == Enum.Format(typeof(Finance.Account.Interface), Product, "G"))
                {
                    foreach (XPathNavigator xpnc2 in xpni2.Select("Store/."))
                    {
                        String Store = xpnc2.GetAttribute("Id", "");
                        if (String.IsNullOrEmpty(Store) == false && Int32.Parse(Store) == StoreId)
                        {
                            foreach (XPathNavigator xpna2 in xpnc2.Select("CashDesk/."))
                            {
                                if (xpna2 != null)
                                {
                                    String CashDesk = xpna2.GetAttribute("Id", "");
                                    if (String.IsNullOrEmpty(CashDesk) == false && Int32.Parse(CashDesk) == CashDeskId)
                                    {
                                        foreach (XPathNavigator xpnaa2 in xpna2.Select("Administration/."))
                                        {
                                            if (xpnaa2 != null)
                                            {
                                                xpnaa2.MoveToAttribute("Id", "");
                                                xpnaa2.SetValue(sConsultantId);
                                                if(DoWrite)
                                                    Write();
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first non-empty VATId child among the Administration elements of the
        /// matching cash desk. An Administration element without a usable VATId is passed over for
        /// the next one, and an empty string comes back when none has one.
        /// </summary>
        public string GetExportVATId(Int32 StoreId, Int32 CashDeskId, Account.Interface Product)
        {
            XPathNavigator xpn;
            XPathExpression xpe;
            if(StoreId < 0 || CashDeskId < 0)
                return "";
            xpn = XmlFile.CreateNavigator();
            xpe = xpn.Compile("lorvoRa/Finance/Export/Interface/.");
            foreach (XPathNavigator xpni2 in xpn.Select(xpe))
            {
                if (xpni2.GetAttribute("Product", "") == Enum.Format(typeof(Finance.Account.Interface), Product, "G"))
                {
                    foreach (XPathNavigator xpnc2 in xpni2.Select("Store/."))
                    {
                        String Store = xpnc2.GetAttribute("Id", "");
                        if (String.IsNullOrEmpty(Store) == false && Int32.Parse(Store) == StoreId)
                        {
                            foreach (XPathNavigator xpna2 in xpnc2.Select("CashDesk/."))
                            {
                                if (xpna2 != null)
                                {
                                    String CashDesk = xpna2.GetAttribute("Id", "");
                                    if (String.IsNullOrEmpty(CashDesk) == false && Int32.Parse(CashDesk) == CashDeskId)
                                    {
                                        foreach (XPathNavigator xpnaa2 in xpna2.Select("Administration/."))
                                        {
                                            if (xpnaa2 != null)
                                            {
                                                XPathNavigator xpnaaa2 = xpnaa2.SelectSingleNode("VATId");
                                                if (xpnaaa2 != null)
                                                    if (String.IsNullOrEmpty(xpnaaa2.Value) == false)
                                                        return xpnaaa2.Value;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Updates the VATId child of the first Administration element only. When that child is
        /// missing, nothing changes, but Write still runs if DoWrite is set, and the method returns
        /// without looking at any further Administration elements.
        /// </summary>
        public void SetExportVATId(Int32 StoreId, Int32 CashDeskId, String sVATId, Account.Interface Product, Boolean DoWrite = false)
        {
            XPathNavigator xpn;
            XPathExpression xpe;
            if(StoreId < 0 || CashDeskId < 0)
                return;            
            xpn = XmlFile.CreateNavigator();
            xpe = xpn.Compile("lorvoRa/Finance/Export/Interface/.");
            foreach (XPathNavigator xpni2 in xpn.Select(xpe))
            {
                if (xpni2.GetAttribute("Product", "") == Enum.Format(typeof(Finance.Account.Interface), Product, "G"))
                {
                    foreach (XPathNavigator xpnc2 in xpni2.Select("Store/."))
                    {
                        String Store = xpnc2.GetAttribute("Id", "");
                        if (String.IsNullOrEmpty(Store) == false && Int32.Parse(Store) == StoreId)
                        {
                            foreach (XPathNavigator xpna2 in xpnc2.Select("CashDesk/."))
                            {
                                if (xpna2 != null)
                                {
                                    String CashDesk = xpna2.GetAttribute("Id", "");
                                    if (String.IsNullOrEmpty(CashDesk) == false && Int32.Parse(CashDesk) == CashDeskId)
                                    {
                                        foreach (XPathNavigator xpnaa2 in xpna2.Select("Administration/."))
                                        {
                                            if (xpnaa2 != null)
                                            {
                                                XPathNavigator xpnaaa2 = xpnaa2.SelectSingleNode("VATId");
                                                if (xpnaaa2 != null)
                                                    xpnaaa2.SetValue(sVATId);
                                                if (DoWrite)
                                                    Write();
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same lookup as GetExportVATId for the Client child instead. It returns an empty
        /// string for a negative id, no match or only empty values.
        /// </summary>
        public string GetExportClientId(Int32 StoreId, Int32 CashDeskId, Account.Interface Product)
        {
            XPathNavigator xpn;
            XPathExpression xpe;
            if (StoreId < 0 || CashDeskId < 0)
                return "";
            xpn = XmlFile.CreateNavigator();
            xpe = xpn.Compile("lorvoRa/Finance/Export/Interface/.");
            foreach (XPathNavigator xpni2 in xpn.Select(xpe))
            {
                if (xpni2.GetAttribute("Product", "") == Enum.Format(typeof(Finance.Account.Interface), Product, "G"))
                {
                    foreach (XPathNavigator xpnc2 in xpni2.Select("Store/."))
                    {
                        String Store = xpnc2.GetAttribute("Id", "");
                        if (String.IsNullOrEmpty(Store) == false && Int32.Parse(Store) == StoreId)
                        {
                            foreach (XPathNavigator xpna2 in xpnc2.Select("CashDesk/."))
                            {
                                if (xpna2 != null)
                                {
                                    String CashDesk = xpna2.GetAttribute("Id", "");
                                    if (String.IsNullOrEmpty(CashDesk) == false && Int32.Parse(CashDesk) == CashDeskId)
                                    {
                                        foreach (XPathNavigator xpnaa2 in xpna2.Select("Administration/."))
                                        {
                                            if (xpnaa2 != null)
                                            {
                                                XPathNavigator xpnaaa2 = xpnaa2.SelectSingleNode("Client");
                                                if (xpnaaa2 != null)
                                                    if (String.IsNullOrEmpty(xpnaaa2.Value) == false)
                                                        return xpnaaa2.Value;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
            return "";
        }

    }
}
