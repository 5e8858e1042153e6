/*
 * Reads and edits the export section of the chart-of-accounts XML held in XmlFile, where each
 * Interface element under lorvoRa/Finance/Export is picked out by a Product attribute equal to the
 * Account.Interface member name. Per-till settings (client id, cost centre values, first day of
 * the fiscal year) sit under Interface/Store/CashDesk/Administration and are reached by nested
 * navigator loops that match the Id attributes of Store and CashDesk. Product-wide settings
 * (export path, start date, reference-number flags and True/False attributes on Interface) are
 * read or set directly. Setters change the in-memory XmlFile and call Write only when DoWrite is
 * true, so several changes can be made before one Write. When a node is absent, getters fall back
 * to defaults such as today, January 1 of the current year, the working directory, an empty string
 * or false.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace lorvoRa.wellatra.Finance
{
    public partial class ChartOfAccounts
    {
        /// <summary>
        ///  Setzen der exportspezifische KundenId
        /// </summary>
        public void SetExportClientId(Int32 StoreId, Int32 CashDeskId, String sClientId, Account.Interface Product, Boolean DoWrite = false)
        {
            // keine Filiale und/oder Kasse, Export ignorieren
            if (StoreId < 0 || CashDeskId < 0)
                return;

            // Exportinformationen auslesen
            XPathNavigator mynav = XmlFile.CreateNavigator();
            // The trailing "/." selects each Interface node itself, so the loop visits every
            // Interface element of the export section in document order.
            XPathExpression expr = mynav.Compile("lorvoRa/Finance/Export/Interface/.");
            XPathNodeIterator ExportNI = mynav.Select(expr);
            foreach (XPathNavigator ExportNav in ExportNI)
            {
                // Enum.Format with "G" gives the member name, so an Interface is used only when
                // its Product attribute equals that name exactly, as a case-sensitive string
                // comparison.
                if (ExportNav.GetAttribute("Product", "") != Enum.Format(typeof(Account.Interface), Product, "G"))
                    continue;

                // Exportinformationen der gewünschten Filiale
                XPathNodeIterator StoreNI = ExportNav.Select("Store/.");
                foreach (XPathNavigator StoreNav in StoreNI)
                {
                    // GetAttribute returns an empty string when the attribute is missing, so
                    // stores without an Id are skipped instead of being parsed.
                    String AttrId = StoreNav.GetAttribute("Id", "");
                    if (!String.IsNullOrEmpty(AttrId))
                    {
                        // Int32.Parse throws FormatException for a non-numeric store Id, which
                        // ends the whole call without any change.
                        if (Int32.Parse(AttrId) == StoreId)
                        {
                            // Nav auf die Kasse in dieser Filiale
                            XPathNodeIterator CashDeskNI = StoreNav.Select("CashDesk/.");
                            foreach (XPathNavigator CashDeskNav in CashDeskNI)
                            {
                                if (CashDeskNav != null)
                                {
                                    AttrId = CashDeskNav.GetAttribute("Id", "");
                                    // Same rule for cash desks: a missing Id is skipped, and a
                                    // non-numeric Id throws before the comparison with CashDeskId.
                                    if (!String.IsNullOrEmpty(AttrId) && Int32.Parse(AttrId) == CashDeskId)
                                    {
                                        XPathNodeIterator AdministrationNI = CashDeskNav.Select("Administration/.");
                                        foreach (XPathNavigator AdministrationNav in AdministrationNI)
                                        {
                                            if (AdministrationNav != null)
                                            {
                                                // Only the first Administration child of the
                                                // matching cash desk is used. Its Client element is
                                                // overwritten with sClientId through the editable
                                                // navigator, and no element is created if Client is
                                                // absent.
                                                XPathNavigator ClientNav = AdministrationNav.SelectSingleNode("Client");
                                                if (ClientNav != null)
                                                    ClientNav.SetValue(sClientId);

                                                // Write runs even when no Client node was found,
                                                // because the return below follows in either case.
                                                if (DoWrite)
                                                    Write();

                                                // Returning here leaves all loops, so later
                                                // Administration nodes, cash desks and Interface
                                                // elements with the same Product are never touched.
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                            // Reached when the matching store had no cash desk with this Id or no
                            // Administration under it. The break stops scanning further stores in
                            // this Interface, but the outer loop still goes on to any later
                            // Interface with the same Product.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  Abhaenig vom KostenstellenId Report kostenstellenbezogene Informationen zurück
        /// </summary>
        public String GetExportCostCentreId(Int32 StoreId, Int32 CashDeskId, Int32 CostCentreKind, Account.Interface Product)
        {
            // Also the value returned by the early exit below for a negative StoreId or
            // CashDeskId.
            String sCostCentreId = "";

            // keine Filiale und/oder Kasse, Export ignorieren
            if (StoreId < 0 || CashDeskId < 0)
                return sCostCentreId;

            // Exportinformationen auslesen
            XPathNavigator mynav = XmlFile.CreateNavigator();
            XPathExpression expr = mynav.Compile("lorvoRa/Finance/Export/Interface/.");
            XPathNodeIterator ExportNI = mynav.Select(expr);
            foreach (XPathNavigator ExportNav in ExportNI)
            {
                if (ExportNav.GetAttribute("Product", "") != Enum.Format(typeof(Account.Interface), Product, "G"))
                    continue;

                // Exportinformationen der gewünschten Filiale
                XPathNodeIterator StoreNI = ExportNav.Select("Store/.");
                foreach (XPathNavigator StoreNav in StoreNI)
                {
                    String AttrId = StoreNav.GetAttribute("Id", "");
                    if (AttrId != null && !String.IsNullOrEmpty(AttrId))
                    {
                        if (Int32.Parse(AttrId) == StoreId)
                        {
                            // Nav auf die Kasse in dieser Filiale
                            XPathNodeIterator CashDeskNI = StoreNav.Select("CashDesk/.");
                            foreach (XPathNavigator CashDeskNav in CashDeskNI)
                            {
                                if (CashDeskNav != null)
                                {
                                    AttrId = CashDeskNav.GetAttribute("Id", "");
                                    if (!String.IsNullOrEmpty(AttrId) && Int32.Parse(AttrId) == CashDeskId)
                                    {
                                        XPathNodeIterator AdministrationNI = CashDeskNav.Select("Administration/.");
                                        foreach (XPathNavigator AdministrationNav in AdministrationNI)
                                        {
                                            if (AdministrationNav != null)
                                            {
                                                // Unlike the client lookup, every Administration
                                                // under the cash desk is searched, and within each
                                                // one every CostCentre child is compared by its Id
                                                // with CostCentreKind.
                                                XPathNodeIterator CostCentreNI = AdministrationNav.Select("CostCentre/.");
                                                foreach (XPathNavigator CostCentreNav in CostCentreNI)
                                                {
                                                    if (CostCentreNav != null)
                                                    {
                                                        AttrId = CostCentreNav.GetAttribute("Id", "");
                                                        // Returns the text of the first matching CostCentre.
                                                        // XPathNavigator.Value is the concatenated text
                                                        // content, so an empty element yields "", which
                                                        // callers cannot tell apart from no match.
                                                        if (!String.IsNullOrEmpty(AttrId) && Int32.Parse(AttrId) == CostCentreKind)
                                                            return CostCentreNav.Value;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // After the matching store has been searched without success, other
                            // stores in this Interface are skipped, but later Interface elements
                            // with the same Product are still searched.
                            break;
                        }
                    }
                }
            }
            // Every path without a match ends here with an empty string.
            return "";
        }

        /// <summary>
        ///  Abhaenig vom KostenstellenId Setzen kostenstellenbezogene Informationen
        /// </summary>
        public void SetExportCostCentreId(Int32 StoreId, Int32 CashDeskId, Int32 CostCentreKind, String sCostCentreId, Account.Interface Product, Boolean DoWrite = false)
        {
            // keine Filiale und/oder Kasse, Export ignorieren
            if (StoreId < 0 || CashDeskId < 0)
                return;

            // Exportinformationen auslesen
            XPathNavigator mynav = XmlFile.CreateNavigator();
            XPathExpression expr = mynav.Compile("lorvoRa/Finance/Export/Interface/.");
            XPathNodeIterator ExportNI = mynav.Select(expr);
            foreach (XPathNavigator ExportNav in ExportNI)
            {
                if (ExportNav.GetAttribute("Product", "") != Enum.Format(typeof(Account.Interface), Product, "G"))
                    continue;

                // Exportinformationen der gewünschten Filiale
                XPathNodeIterator StoreNI = ExportNav.Select("Store/.");
                foreach (XPathNavigator StoreNav in StoreNI)
                {
                    String AttrId = StoreNav.GetAttribute("Id", "");
                    // The store test of the other methods folded into one condition: &&
                    // short-circuits, so Int32.Parse only runs on a non-empty Id.
                    if (AttrId != null && !String.IsNullOrEmpty(AttrId) && Int32.Parse(AttrId) == StoreId)
                    {
                        // Nav auf die Kasse in dieser Filiale
                        XPathNodeIterator CashDeskNI = StoreNav.Select("CashDesk/.");
                        foreach (XPathNavigator CashDeskNav in CashDeskNI)
                        {
                            if (CashDeskNav != null)
                            {
                                AttrId = CashDeskNav.GetAttribute("Id", "");
                                if (!String.IsNullOrEmpty(AttrId) && Int32.Parse(AttrId) == CashDeskId)
                                {
                                    XPathNodeIterator AdministrationNI = CashDeskNav.Select("Administration/.");
                                    foreach (XPathNavigator AdministrationNav in AdministrationNI)
                                    {
                                        if (AdministrationNav != null)
                                        {
                                            XPathNodeIterator CostCentreNI = AdministrationNav.Select("CostCentre/.");
                                            foreach (XPathNavigator CostCentreNav in CostCentreNI)
                                            {
                                                if (CostCentreNav != null)
                                                {
                                                    AttrId = CostCentreNav.GetAttribute("Id", "");
                                                    // The CostCentre Id is parsed only when present; a
                                                    // non-numeric one throws FormatException.
                                                    if (!String.IsNullOrEmpty(AttrId) && Int32.Parse(AttrId) == CostCentreKind)
                                                    {
                                                        // Overwrites the text of the first matching
                                                        // CostCentre. If no CostCentre has that Id, nothing
                                                        // changes and Write is not called.
                                                        CostCentreNav.SetValue(sCostCentreId);
                                                        if (DoWrite)
                                                            Write();

                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Further stores in this Interface are skipped, while later Interface
                        // elements with the same Product are still searched.
                        break;
                    }
                }
            }
        }

        /// <summary>
        ///  Ersten Tag des Geschäftsjahres der Kasse zurück
        /// </summary>
        public DateTime GetFirstDayOfFiscalYear(Int32 StoreId, Int32 CashDeskId, Account.Interface Product, DateTime? FromExportData = null)
        {
            // With no store or cash desk, January 1 of the current year is returned without
            // reading the XML, whatever FromExportData holds.
            if (StoreId < 0 || CashDeskId < 0)     // keine Filiale und/oder Kasse, Export ignorieren
                return new DateTime(DateTime.Today.Year, 1, 1);

            // Exportinformationen auslesen
            XPathNavigator mynav = XmlFile.CreateNavigator();
            XPathExpression expr = mynav.Compile("lorvoRa/Finance/Export/Interface/.");
            XPathNodeIterator ExportNI = mynav.Select(expr);
            foreach (XPathNavigator ExportNav in ExportNI)
            {
                if (ExportNav.GetAttribute("Product", "") != Enum.Format(typeof(Account.Interface), Product, "G"))
                    continue;

                // Exportinformationen der gewünschten Filiale
                XPathNodeIterator StoreNI = ExportNav.Select("Store/.");
                foreach (XPathNavigator StoreNav in StoreNI)
                {
                    String AttrId = StoreNav.GetAttribute("Id", "");
                    if (!String.IsNullOrEmpty(AttrId) && Int32.Parse(AttrId) == StoreId)
                    {
                        // Nav auf die Kasse in dieser Filiale
                        XPathNodeIterator CashDeskNI = StoreNav.Select("CashDesk/.");
                        foreach (XPathNavigator CashDeskNav in CashDeskNI)
                        {
                            if (CashDeskNav != null)
                            {
                                AttrId = CashDeskNav.GetAttribute("Id", "");
                                if (!String.IsNullOrEmpty(AttrId) && Int32.Parse(AttrId) == CashDeskId)
                                {
                                    XPathNodeIterator AdministrationNI = CashDeskNav.Select("Administration/.");
                                    foreach (XPathNavigator AdministrationNav in AdministrationNI)
                                    {
                                        if (AdministrationNav != null)
                                        {
                                            // Only the first FirstDayOfFiscalYear child of each
                                            // Administration is considered.
                                            XPathNavigator FDNav = AdministrationNav.SelectSingleNode("FirstDayOfFiscalYear");
                                            // The value is expected as six characters in the form
                                            // "DD.MM.", which SetFirstDayOfFiscalYear writes. A
                                            // missing node or any other length makes the loop try
                                            // the next Administration, and in the end falls back
                                            // to January 1.
                                            if (FDNav != null && !String.IsNullOrEmpty(FDNav.Value) && FDNav.Value.Length == 6)
                                            {
                                                // The reference date is FromExportData when given,
                                                // otherwise today, and its year is the first guess
                                                // for the start year.
                                                Int32 year = DateTime.Today.Year;
                                                if (FromExportData != null)
                                                    year = ((DateTime)FromExportData).Year;

                                                // Characters 3-4 are the month and 0-1 the day.
                                                // Int32.Parse throws on non-digits. A day that does
                                                // not exist in that year, such as "29.02." in a
                                                // non-leap year, makes the DateTime constructor
                                                // throw ArgumentOutOfRangeException.
                                                DateTime FD = new DateTime(year,
                                                                            Int32.Parse(FDNav.Value.Substring(3, 2)),
                                                                            Int32.Parse(FDNav.Value.Substring(0, 2)));
                                                // If the start day in the reference year still lies
                                                // after the reference date, the fiscal year began in
                                                // the year before. Example: stored "01.04." with a
                                                // reference date in February of year Y gives April 1
                                                // of Y, which is later, so April 1 of Y-1 is
                                                // returned. A reference in May of Y keeps April 1 of
                                                // Y. A reference on the start day itself keeps that
                                                // day, because the test is strictly greater.
                                                if (FD > (FromExportData ?? DateTime.Today))
                                                    FD = new DateTime(year - 1,
                                                                            Int32.Parse(FDNav.Value.Substring(3, 2)),
                                                                            Int32.Parse(FDNav.Value.Substring(0, 2)));
                                                return FD;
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
            // Fallback when no Interface, store, cash desk or usable value matches. It uses
            // today's year even when FromExportData is given.
            return new DateTime(DateTime.Today.Year, 1, 1);
        }

        /// <summary>
        ///  Setzen FirstDayOfFiscalYear
        /// </summary>
        public void SetFirstDayOfFiscalYear(Int32 StoreId, Int32 CashDeskId, DateTime TimeStamp, Account.Interface Product, Boolean DoWrite = false)
        {
            // keine Filiale und/oder Kasse, Export ignorieren
            if (StoreId < 0 || CashDeskId < 0)
                return;

            // Exportinformationen auslesen
            XPathNavigator mynav = XmlFile.CreateNavigator();
            XPathExpression expr = mynav.Compile("lorvoRa/Finance/Export/Interface/.");
            XPathNodeIterator ExportNI = mynav.Select(expr);
            foreach (XPathNavigator ExportNav in ExportNI)
            {
                if (ExportNav.GetAttribute("Product", "") != Enum.Format(typeof(Account.Interface), Product, "G"))
                    continue;

                // Exportinformationen der gewünschten Filiale
                XPathNodeIterator StoreNI = ExportNav.Select("Store/.");
                foreach (XPathNavigator StoreNav in StoreNI)
                {
                    String AttrId = StoreNav.GetAttribute("Id", "");
                    if (!String.IsNullOrEmpty(AttrId) && Int32.Parse(AttrId) == StoreId)
                    {
                        // Nav auf die Kasse in dieser Filiale
                        XPathNodeIterator CashDeskNI = StoreNav.Select("CashDesk/.");
                        foreach (XPathNavigator CashDeskNav in CashDeskNI)
                        {
                            if (CashDeskNav != null)
                            {
                                AttrId = CashDeskNav.GetAttribute("Id", "");
                                if (!String.IsNullOrEmpty(AttrId) && Int32.Parse(AttrId) == CashDeskId)
                                {
                                    XPathNodeIterator AdministrationNI = CashDeskNav.Select("Administration/.");
                                    foreach (XPathNavigator AdministrationNav in AdministrationNI)
                                    {
                                        if (AdministrationNav != null)
                                        {
                                            // The first Administration that has a
                                            // FirstDayOfFiscalYear element receives the value.
                                            // Administration nodes without one are passed over,
                                            // and no element is created.
                                            XPathNavigator FirstDayOfFiscalYearNav = AdministrationNav.SelectSingleNode("FirstDayOfFiscalYear");
                                            if (FirstDayOfFiscalYearNav != null)
                                            {
                                                // Only day and month of TimeStamp are kept,
                                                // zero-padded: day 1 and month 4 give "01.04.", the
                                                // six-character form that GetFirstDayOfFiscalYear
                                                // accepts.
                                                FirstDayOfFiscalYearNav.SetValue(String.Format("{0:D2}.{1:D2}.", TimeStamp.Day, TimeStamp.Month));
                                                if (DoWrite)
                                                    Write();

                                                return;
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
        }


        /// <summary>
        ///  Report Pfad für Datei in CA zurück
        /// </summary>
        public string GetExportPath(Account.Interface Product, Boolean WithSubfolder = false)
        {
            // Exportinformationen auslesen
            XPathNavigator mynav = XmlFile.CreateNavigator();
            XPathExpression expr = mynav.Compile("lorvoRa/Finance/Export/Interface/.");
            XPathNodeIterator ExportNI = mynav.Select(expr);
            foreach (XPathNavigator ExportNav in ExportNI)
            {
                if (ExportNav.GetAttribute("Product", "") != Enum.Format(typeof(Account.Interface), Product, "G"))
                    continue;

                // Only the first Interface whose Product matches decides the result, because every
                // branch below returns.
                XPathNavigator PathNav = ExportNav.SelectSingleNode("ExportPath");

                String SavedPath = "";
                // With WithSubfolder, a folder named after today's date in yyyy-MM-dd form, ending
                // in a backslash, is appended to whichever base path is chosen.
                if (WithSubfolder)
                    SavedPath = DateTime.Today.ToString("yyyy-MM-dd") + @"\";

                // A missing ExportPath element falls back to the current working directory plus a
                // backslash.
                if (PathNav == null || PathNav.Value == null)
                    return Directory.GetCurrentDirectory() + @"\" + SavedPath;

                if (String.IsNullOrEmpty(PathNav.Value))
                    return Directory.GetCurrentDirectory() + @"\" + SavedPath;

                // Stored values shorter than four characters count as unset and also fall back to
                // the working directory.
                if (PathNav.Value.Length < 4)
                    return Directory.GetCurrentDirectory() + @"\" + SavedPath;

                // SetExportPath stores paths through HelperFunctions.AlphaToTextID, and here the
                // stored text goes through TextIDToAlpha. No separator is added before the
                // subfolder, so any separator has to come from the converted path itself.
                return HelperFunctions.TextIDToAlpha(PathNav.Value) + SavedPath;
            }
            // With no Interface for this Product, the result is an empty string rather than the
            // working directory.
            return String.Empty;
        }

        /// <summary>
        ///  Setzen Pfad für Datei in CA
        /// </summary>
        public void SetExportPath(String sExportPath, Account.Interface Product, Boolean DoWrite = false)
        {
            // Exportinformationen auslesen
            XPathNavigator mynav = XmlFile.CreateNavigator();
            XPathExpression expr = mynav.Compile("lorvoRa/Finance/Export/Interface/.");
            XPathNodeIterator ExportNI = mynav.Select(expr);
            foreach (XPathNavigator ExportNav in ExportNI)
            {
                if (ExportNav.GetAttribute("Product", "") != Enum.Format(typeof(Account.Interface), Product, "G"))
                    continue;

                XPathNavigator PathNav = ExportNav.SelectSingleNode("ExportPath");
                if (PathNav != null)
                {
                    // The path is stored in converted form. When an Interface has no ExportPath
                    // element, nothing is written and the loop moves on to later Interface
                    // elements with the same Product.
                    PathNav.SetValue(HelperFunctions.AlphaToTextID(sExportPath));
                    if (DoWrite)
                        Write();

                    // The first Interface that has an ExportPath element gets the value. Write
                    // runs only then, so DoWrite has no effect when no element was updated.
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the date stored in the StartDate element of the first matching Interface, or
        /// today when that element, the Interface or the text is missing.
        /// </summary>
        public DateTime GetExportStartDate(Account.Interface Product)
        {
            // Exportinformationen auslesen
            XPathNavigator mynav = XmlFile.CreateNavigator();
            XPathExpression expr = mynav.Compile("lorvoRa/Finance/Export/Interface/.");
            XPathNodeIterator ExportNI = mynav.Select(expr);
            foreach (XPathNavigator ExportNav in ExportNI)
            {
                if (ExportNav.GetAttribute("Product", "") != Enum.Format(typeof(Account.Interface), Product, "G"))
                    continue;

                // mögliches Startdatum für Exportsuche    
                XPathNavigator StartDateNav = ExportNav.SelectSingleNode("StartDate");

                if (StartDateNav == null || StartDateNav.Value == null)
                    return DateTime.Today;

                if (string.IsNullOrEmpty(StartDateNav.Value))
                    return DateTime.Today;

                // The text is read as dd.MM.yyyy, the format SetExportStartDate writes: characters
                // 6-9 are the year, 3-4 the month and 0-1 the day. A shorter string throws
                // ArgumentOutOfRangeException, and non-digits throw FormatException.
                return new DateTime(Int32.Parse(StartDateNav.Value.Substring(6, 4)), Int32.Parse(StartDateNav.Value.Substring(3, 2)), Int32.Parse(StartDateNav.Value.Substring(0, 2)));
            }
            // Reached only when no Interface has this Product.
            return DateTime.Today;
        }

        /// <summary>
        /// Unlike the other setters, this one does not return after the first update. Every
        /// Interface with this Product and a StartDate element gets the value, and when DoWrite is
        /// true, Write is called once per updated element.
        /// </summary>
        public void SetExportStartDate(DateTime StartDate, Account.Interface Product, Boolean DoWrite = false)
        {
            // Exportinformationen auslesen
            XPathNavigator mynav = XmlFile.CreateNavigator();
            XPathExpression expr = mynav.Compile("lorvoRa/Finance/Export/Interface/.");
            XPathNodeIterator ExportNI = mynav.Select(expr);

            foreach (XPathNavigator ExportNav in ExportNI)
            {
                // An enum's ToString() also gives the "G" format name, so this matches the same
                // Product attribute as the Enum.Format calls elsewhere.
                if (ExportNav.GetAttribute("Product", "") != Product.ToString())
                    continue;

                XPathNavigator StartDateNav = ExportNav.SelectSingleNode("StartDate");
                if (StartDateNav != null)
                {
                    // Stored with a two-digit day and month and a four-digit year, separated by
                    // dots: day 5 and month 3 give "05.03." followed by the year.
                    StartDateNav.SetValue(StartDate.ToString("dd.MM.yyyy"));
                    if (DoWrite)
                        Write();
                }
            }
        }

        /// <summary>
        /// The XPath predicate selects the first Interface whose Product attribute equals the enum
        /// name and reads the Status attribute of its GenerateRefNo/Transit element.
        /// </summary>
        public Boolean GenerateRefNoForAutomaticFinalPostings(Account.Interface Product)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            XPathNavigator mynav = XmlFile.CreateNavigator();
            XPathNavigator RefNoNav = mynav.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Transit",
                                                                        ProductAtrribute));
            // A missing Transit element, or a missing Interface, means false.
            if (RefNoNav == null)
                return false;

            // Boolean.Parse accepts True or False in any letter case. A Transit element without a
            // Status attribute yields an empty string here, which Boolean.Parse rejects with
            // FormatException.
            return Boolean.Parse(RefNoNav.GetAttribute("Status", ""));
        }
        public void SetGenerateRefNoForAutomaticFinalPostings(Boolean Status, Account.Interface Product, Boolean DoWrite = false)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            // If the Transit element is missing, SelectSingleNode returns null and the Attributes
            // access throws NullReferenceException. If only Status is missing, nothing is set, yet
            // Write still runs when DoWrite is true.
            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Transit",
                                             ProductAtrribute)).Attributes["Status"] != null)
                XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Transit",
                                             ProductAtrribute)).Attributes["Status"].Value = Status ? "True" : "False";

            if (DoWrite)
                Write();
        }

        /// <summary>
        /// Reads the IsZipped attribute of the Interface element, where an absent attribute or an
        /// empty value means false. The Interface element must exist, otherwise SelectSingleNode
        /// returns null and the Attributes access throws.
        /// </summary>
        public Boolean IsZippedExport(Account.Interface Product)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            String sAtt = "";

            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["IsZipped"] != null)
                sAtt = XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["IsZipped"].Value;

            if (String.IsNullOrEmpty(sAtt))
                return false;

            // Any value other than True or False, in any letter case and with surrounding
            // whitespace allowed, throws FormatException.
            return Boolean.Parse(sAtt);
        }
        /// <summary>
        /// Sets IsZipped only when the attribute already exists on the Interface element. It is not
        /// created here, so on a file without it the call changes nothing.
        /// </summary>
        public void DoZippedExport(Boolean Zipped, Account.Interface Product, Boolean DoWrite = false)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["IsZipped"] != null)
                XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["IsZipped"].Value = Zipped ? "True" : "False";

            if (DoWrite)
                Write();
        }

        /// <summary>
        /// Same pattern as IsZippedExport, for the WithSubfolder attribute. GetExportPath does not
        /// read this attribute itself; it takes the subfolder choice as a parameter.
        /// </summary>
        public Boolean WithExportSubfolder(Account.Interface Product)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            String sAtt = "";

            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithSubfolder"] != null)
                sAtt = XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithSubfolder"].Value;

            if (String.IsNullOrEmpty(sAtt))
                return false;

            return Boolean.Parse(sAtt);
        }
        /// <summary>
        /// Same pattern for WithTotals. The setter of the same name takes a Boolean first parameter
        /// and is chosen by overload resolution.
        /// </summary>
        public Boolean WithExportTotals(Account.Interface Product)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            String sAtt = "";

            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithTotals"] != null)
                sAtt = XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithTotals"].Value;

            if (String.IsNullOrEmpty(sAtt))
                return false;

            return Boolean.Parse(sAtt);
        }
        /// <summary>
        /// Same pattern for the Culture attribute, parsed as a Boolean. The overload below with a
        /// Boolean first parameter sets it.
        /// </summary>
        public Boolean Culture(Account.Interface Product)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            String sAtt = "";

            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["Culture"] != null)
                sAtt = XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["Culture"].Value;

            if (String.IsNullOrEmpty(sAtt))
                return false;

            return Boolean.Parse(sAtt);
        }
        /// <summary>
        /// Reads the ExportAdr attribute. DoExportCustomerAddress is the only setter here that
        /// creates its attribute when it is missing.
        /// </summary>
        public Boolean ExportCustomerAddress(Account.Interface Product)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            String sAtt = "";

            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["ExportAdr"] != null)
                sAtt = XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["ExportAdr"].Value;

            if (String.IsNullOrEmpty(sAtt))
                return false;

            return Boolean.Parse(sAtt);
        }

        /// <summary>
        /// Updates WithSubfolder only if the attribute is already present, like the other attribute
        /// setters.
        /// </summary>
        public void DoExportSubfolder(Boolean WithSubfolder, Account.Interface Product, Boolean DoWrite = false)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithSubfolder"] != null)
                XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithSubfolder"].Value = WithSubfolder ? "True" : "False";

            if (DoWrite)
                Write();
        }
        /// <summary>
        /// Only an existing WithTotals attribute is changed, and a missing Interface element throws
        /// NullReferenceException.
        /// </summary>
        public void WithExportTotals(Boolean WithTotals, Account.Interface Product, Boolean DoWrite = false)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithTotals"] != null)
                XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithTotals"].Value = WithTotals ? "True" : "False";

            if (DoWrite)
                Write();
        }
        /// <summary>
        /// The Boolean parameter shares the method's name. Only an existing Culture attribute is
        /// changed.
        /// </summary>
        public void Culture(Boolean Culture, Account.Interface Product, Boolean DoWrite = false)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["Culture"] != null)
                XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["Culture"].Value = Culture ? "True" : "False";

            if (DoWrite)
                Write();
        }
        /// <summary>
        /// Unlike the other attribute setters, a missing ExportAdr attribute is created and
        /// appended to the Interface element, so ExportCustomerAddress can read it afterwards.
        /// </summary>
        public void DoExportCustomerAddress(Boolean isChecked, Account.Interface Product, Boolean DoWrite = false)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["ExportAdr"] != null)
            {
                XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["ExportAdr"].Value = isChecked ? "True" : "False";
            }
            else
            {
                // CreateAttribute on XmlFile gives an attribute owned by that document, which
                // XmlDocument requires before it can be appended to one of its elements.
                XmlAttribute ExpAdrAttribut = XmlFile.CreateAttribute("ExportAdr");
                ExpAdrAttribut.Value = isChecked ? "True" : "False";
                XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes.Append(ExpAdrAttribut);
            }

            if (DoWrite)
                Write();
        }
        /// <summary>
        /// Same rules as the Transit reader, for GenerateRefNo/Expense.
        /// </summary>
        public Boolean GenerateRefNoForExpenses(Account.Interface Product)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            XPathNavigator mynav = XmlFile.CreateNavigator();
            XPathNavigator RefNoNav = mynav.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Expense",
                                                                        ProductAtrribute));
            if (RefNoNav == null)
                return false;

            return Boolean.Parse(RefNoNav.GetAttribute("Status", ""));
        }
        /// <summary>
        /// Same null and missing-attribute rules as the Transit setter, for the Expense element.
        /// </summary>
        public void SetGenerateRefNoForExpenses(Boolean Status, Account.Interface Product, Boolean DoWrite = false)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Expense",
                                             ProductAtrribute)).Attributes["Status"] != null)
                XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Expense",
                                             ProductAtrribute)).Attributes["Status"].Value = Status ? "True" : "False";

            if (DoWrite)
                Write();
        }

        /// <summary>
        /// Only an existing WithInvoiceNo attribute is updated; WithExportInvoiceNo reads it.
        /// </summary>
        public void DoExportInvoiceNo(Boolean WithInvoiceNo, Account.Interface Product, Boolean DoWrite = false)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithInvoiceNo"] != null)
                XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithInvoiceNo"].Value = WithInvoiceNo ? "True" : "False";

            if (DoWrite)
                Write();
        }

        /// <summary>
        /// Same rules as the Transit reader, for GenerateRefNo/Voucher.
        /// </summary>
        public Boolean GenerateRefNoForVouchers(Account.Interface Product)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            XPathNavigator mynav = XmlFile.CreateNavigator();
            XPathNavigator RefNoNav = mynav.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Voucher",
                                                                        ProductAtrribute));
            if (RefNoNav == null)
                return false;

            return Boolean.Parse(RefNoNav.GetAttribute("Status", ""));
        }
        /// <summary>
        /// Same null and missing-attribute rules as the Transit setter, for the Voucher element.
        /// </summary>
        public void SetGenerateRefNoForVouchers(Boolean Status, Account.Interface Product, Boolean DoWrite = false)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Voucher",
                                             ProductAtrribute)).Attributes["Status"] != null)
                XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']/GenerateRefNo/Voucher",
                                             ProductAtrribute)).Attributes["Status"].Value = Status ? "True" : "False";

            if (DoWrite)
                Write();
        }

        /// <summary>
        /// Both setters run with DoWrite left false, so the two changes stay in XmlFile until some
        /// later Write call. If the Expense element is missing, the first call throws and the
        /// Voucher flag is not set.
        /// </summary>
        public void SetGenerateRefNoForExpensesAndVoucher(Boolean Value, Account.Interface Product)
        {
            SetGenerateRefNoForExpenses(Value, Product);
            SetGenerateRefNoForVouchers(Value, Product);
        }
        /// <summary>
        /// True only when both flags are true. &amp;&amp; skips reading the Voucher flag when the
        /// Expense flag is false, so in that case a malformed Voucher Status raises no exception.
        /// </summary>
        public Boolean GenerateRefNoForExpensesAndVoucher(Account.Interface Product)
        {
            return GenerateRefNoForExpenses(Product) && GenerateRefNoForVouchers(Product);
        }
        /// <summary>
        /// Reads WithInvoiceNo with the same rules as the other attribute readers: absent or empty
        /// means false.
        /// </summary>
        public Boolean WithExportInvoiceNo(Account.Interface Product)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            String sAtt = "";

            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithInvoiceNo"] != null)
                sAtt = XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["WithInvoiceNo"].Value;

            if (String.IsNullOrEmpty(sAtt))
                return false;

            return Boolean.Parse(sAtt);
        }

        /// <summary>
        /// Splits the ExcludeStrings attribute at commas without trimming, so "a, b" yields "a" and
        /// " b", and a trailing comma adds an empty entry.
        /// </summary>
        public String[] ExcludeStrings(Account.Interface Product)
        {
            String ProductAtrribute = Enum.Format(typeof(Account.Interface), Product, "G");
            String sAtt = "";

            if (XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["ExcludeStrings"] != null)
                sAtt = XmlFile.SelectSingleNode(String.Format("lorvoRa/Finance/Export/Interface[@Product='{0}']", ProductAtrribute)).Attributes["ExcludeStrings"].Value;

            // A missing or empty attribute gives an empty array, never null.
            if (String.IsNullOrEmpty(sAtt))
                return new String[] { };

            return sAtt.Split(',');
        }
    }
}   
