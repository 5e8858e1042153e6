/*
 * Builds a Standard Audit File for Tax XML document in memory, checks it against an embedded
 * schema and bundles it with embedded reference files into a package. All export state sits in
 * static fields, so only one export can be in progress at a time. TryCreateXmlFrame must run
 * first: it creates the document, writes the header and chart of accounts, and resets the totals.
 * AddJournal is then called once per journal to append transactions and grow the running totals.
 * SaveXml writes the totals, saves and validates the file, and TryCreatPackage zips the file
 * SaveXml left on disk together with the extracted resources.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Schema;
using System.IO.Packaging;

using wellatra;
using lorvoRa.wellatra.Finance;

namespace lorvoRa.wellatra
{
    public class Saft
    {
        /// <summary>
        /// The one document shared by every step of an export; it is null until TryCreateXmlFrame
        /// runs, and AddJournal or SaveXml called before that would dereference null.
        /// </summary>
        private static XmlDocument FinancialData = null;
        /// <summary>
        /// The GeneralLedgerEntries element, kept so AddJournal can append Journal elements after
        /// the three summary elements the frame puts there first.
        /// </summary>
        private static XmlElement Ledger = null;
        /// <summary>
        /// Running sums in document currency, added to once per journal item by AddJournal and
        /// written out by SaveXml; debit and credit always grow by the same item amount.
        /// </summary>
        private static decimal TotalDebitAmount = 0;
        private static decimal TotalCreditAmount = 0;
        /// <summary>
        /// Counts journal items, not Line elements: each item adds one debit and one credit line
        /// but increments this once.
        /// </summary>
        private static UInt64 Entries = 0;
        /// <summary>
        /// Outcome of the last schema validation; SaveXsdFile and SaveAccFile set it back to true,
        /// and ValidationHandler sets it to false.
        /// </summary>
        private static Boolean IsValid = true;
        /// <summary>
        /// Holds only the first validation message of a run, because ValidationHandler writes it
        /// only while IsValid is still true.
        /// </summary>
        private static String ErrorMessage = null;
        /// <summary>
        /// Per-instance dialog; the static export methods do not use it.
        /// </summary>
        private AuditDialog pAuditDlg;
        #region Properties

        public delegate void LoadAuditAccounts();
        /// <summary>
        /// Extracts both the embedded PDF and XPS into the working directory, overwriting any
        /// existing copies, then returns the name of the requested one. Because File.Create leaves
        /// a file behind even when the resource is missing (an empty one), the Exists checks pass
        /// whenever creation succeeded, and string.Empty comes back only if the file is gone again
        /// by then.
        /// </summary>
        public static string GetAuditReference(Boolean AsXPS = false)
        {
            var sPdfFileName = @"SAF-T-AT-01-2016.pdf";
            var sXpsFileName = @"SAF-T-AT-01x2016.xps";

            System.IO.Stream Source = null;
            // Manifest resource names join the assembly's root namespace, the folder and the file
            // name with dots, so the name has to match the resource's location in the project.
            Source = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("wellatra" + ".Resource." + sPdfFileName);
            System.IO.FileStream Target = System.IO.File.Create(sPdfFileName);
            if (Source != null)
            {
                Source.Seek(0, System.IO.SeekOrigin.Begin);
                Source.CopyTo(Target);
                Target.Close();
            }
            else
                Target.Close();

            Source = null;
            Source = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("wellatra" + ".Resource." + sXpsFileName);
            Target = System.IO.File.Create(sXpsFileName);
            if (Source != null)
            {
                Source.Seek(0, System.IO.SeekOrigin.Begin);
                Source.CopyTo(Target);
                Target.Close();
            }
            else
                Target.Close();

            if (AsXPS)
            {
                if (System.IO.File.Exists(sXpsFileName))
                    return sXpsFileName;
                return string.Empty;
            }
            
            if (System.IO.File.Exists(sPdfFileName))
                return sPdfFileName;
            return string.Empty;
        }
        /// <summary>
        /// Puts the files CreatePackage opens by name into the working directory first: the PDF
        /// here and the CSV through SaveAccFile. The CSV name below must equal the copy SaveAccFile
        /// makes, which is the .ekr name with its extension changed to csv.
        /// </summary>
        public static Boolean TryCreatPackage(String sXmlFile, String sZipFile)
        {
            var sPdfFileName = @"SAF-T-AT-01-2016.pdf";
            var sCsvFileName = @"SAF-T-AT-01-2016.csv";

            System.IO.Stream Source = null;
            Source = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("wellatra" + ".Resource." + sPdfFileName);
            System.IO.FileStream Target = System.IO.File.Create(sPdfFileName);
            if (Source != null)
            {
                Source.Seek(0, System.IO.SeekOrigin.Begin);
                Source.CopyTo(Target);
                Target.Close();
            }
            else
                Target.Close();

            // Must come before CreatePackage, which opens the CSV with FileMode.Open and would
            // throw if the copy did not exist.
            SaveAccFile();
            return CreatePackage(sXmlFile, sZipFile, sPdfFileName, sCsvFileName);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Copies in 4096-byte chunks until Read returns 0, so it starts at the source's current
        /// position and reads to the end; the target is neither flushed nor closed here.
        /// </summary>
        private static void CopyStream(System.IO.Stream Source, System.IO.Stream Target)
        {
            const int bufSize = 0x1000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            while ((bytesRead = Source.Read(buf, 0, bufSize)) > 0)
                Target.Write(buf, 0, bytesRead);
        }
        /// <summary>
        /// Returns false without creating the zip when the XML file is missing. Otherwise it
        /// overwrites the zip, adds the XML and the CSV, and adds the PDF only when either audit
        /// module is on. Each part URI comes from the bare file name, so a relative name such as
        /// "a.xml" becomes part "/a.xml". All three source files are deleted only after the package
        /// is disposed, which releases the streams; the PDF is deleted even when it was not packed.
        /// </summary>
        private static Boolean CreatePackage(String sXmlFile, String sZipfile, String sPdfFile, String sCsvFile)
        {
            if (!File.Exists(sXmlFile))
                return false;

            // FileMode.Create replaces an existing package, and disposing the package at the end
            // of the using block writes the parts and the content-type list to disk.
            using (var myPackage = Package.Open(sZipfile, FileMode.Create))
            {
                var myPackagePart = myPackage.CreatePart(PackUriHelper.CreatePartUri(new Uri(sXmlFile, UriKind.Relative)), "text/xml", CompressionOption.Normal);
                using (var fileStream = new FileStream(sXmlFile, FileMode.Open, FileAccess.Read))
                    CopyStream(fileStream, myPackagePart.GetStream());
                var myaccounts = myPackage.CreatePart(PackUriHelper.CreatePartUri(new Uri(sCsvFile, UriKind.Relative)), "text/plain", CompressionOption.Normal);
                using (var fileStream = new FileStream(sCsvFile, FileMode.Open, FileAccess.Read))
                    CopyStream(fileStream, myaccounts.GetStream());

                if (Environment.IsModuleTrue(Environment.Module.StandardAudit) || Environment.IsModuleTrue(Environment.Module.ExtendedAudit))
                {
                    var pPdfPart = myPackage.CreatePart(PackUriHelper.CreatePartUri(new Uri(sPdfFile, UriKind.Relative)), "text/plain", CompressionOption.Normal);
                    using (var fileStream = new FileStream(sPdfFile, FileMode.Open, FileAccess.Read))
                        CopyStream(fileStream, pPdfPart.GetStream());
                }
            }
            // These deletes run only on the success path; if any copy above throws, the sources
            // stay in the working directory.
            File.Delete(sXmlFile);
            File.Delete(sPdfFile);
            File.Delete(sCsvFile);

            return true;
        }
        /// <summary>
        /// Besides writing the schema next to the output, this resets IsValid, which SaveXml relies
        /// on by calling it before validating so that a failure from an earlier export does not
        /// carry over.
        /// </summary>
        public static string SaveXsdFile()
        {
            var sXsdFileName = @"SAF-T-AT-01-2016.xsd";

            IsValid = true;

            System.IO.Stream Source = null;
            Source = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("wellatra" + ".Resource." + sXsdFileName);
            System.IO.FileStream Target = System.IO.File.Create(sXsdFileName);
            if (Source != null)
            {
                Source.Seek(0, System.IO.SeekOrigin.Begin);
                Source.CopyTo(Target);
                Target.Close();
            }
            else
                Target.Close();

            return sXsdFileName;
        }
        /// <summary>
        /// Writes the embedded .ekr file and a same-content copy with a .csv extension (overwriting
        /// it), returning the .ekr name. Like SaveXsdFile it also resets IsValid.
        /// </summary>
        public static String SaveAccFile()
        {
            var sEkrFileName = @"SAF-T-AT-01-2016.ekr";

            IsValid = true;

            System.IO.Stream Source = null;
            Source = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("wellatra" + ".Resource." + sEkrFileName);
            System.IO.FileStream Target = System.IO.File.Create(sEkrFileName);
            if (Source != null)
            {
                Source.Seek(0, System.IO.SeekOrigin.Begin);
                Source.CopyTo(Target);
                Target.Close();
            }
            else
                Target.Close();
            if (System.IO.File.Exists(sEkrFileName))
                System.IO.File.Copy(sEkrFileName, System.IO.Path.ChangeExtension(sEkrFileName, "csv"), true);
            return sEkrFileName;
        }

        /// <summary>
        /// Reads the account list as Windows-1252 text separated by semicolons. The first line is
        /// skipped as a header, and a line is used only if it has exactly four fields: code, name,
        /// kind and type. The code is left-padded to four digits, so "21" with name "Cash" becomes
        /// code "0021" and text "0021 Cash". Kind and type go through int.Parse, so a non-numeric
        /// field throws FormatException and stops the import part-way. Only kinds 1 to 4 are kept;
        /// each kept account's LocalIndex is one more than the list's count before it is added, so
        /// the first one gets 1.
        /// </summary>
        public static void ReadAuditAccounts()
        {
            var Lines = File.ReadAllLines(SaveAccFile(), Encoding.GetEncoding("Windows-1252"));

            ChartOfAccounts.ClearAuditAccountCandidates();

            // Starting at 1 skips the header line; an empty file or a header-only file adds
            // nothing.
            for (var i = 1; i < Lines.Count(); i++)
            {
                var e = Lines[i].Split(';');

                if (e.Count() == 4)
                {
                    var ca = new AuditAccount();
                    ca.Code = e[0].PadLeft(4, '0');
                    ca.Name = e[1];
                    ca.Text = $"{ca.Code} {ca.Name}";
                    ca.Kind = int.Parse(e[2]);
                    ca.Type = int.Parse(e[3]);
                    switch (ca.Kind)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            ca.LocalIndex = ChartOfAccounts.AuditFinancial.Count + 1;
                            ChartOfAccounts.AuditFinancial.Add(ca);
                            break;
                        default: break;
                    }
                }
            }
        }

        /// <summary>
        /// Called at the start of each frame so totals and entry count from a previous export in
        /// the same process do not leak into the new file.
        /// </summary>
        private static void InitializeTotalAmounts()
        {
            TotalDebitAmount = 0;
            TotalCreditAmount = 0;
            Entries = 0;
        }
        /// <summary>
        /// Starts a new export: replaces the shared document, resets the totals, and writes the
        /// header, one GeneralLedger element per qualifying account and an empty
        /// GeneralLedgerEntries section with placeholder totals. The schema is checked against
        /// document order, so the order of the AppendChild calls into Header matters, not the order
        /// the elements are created in.
        /// </summary>
        public static void TryCreateXmlFrame(String sXmlFile, int Store, DateTime DateFrom, DateTime DateTo, ChartOfAccounts Accounts)
        {
            FinancialData = new XmlDocument();
            InitializeTotalAmounts();

            // XmlDeclaration
            XmlDeclaration XmlDecl = FinancialData.CreateXmlDeclaration("1.0", "UTF-8", null);
            FinancialData.AppendChild(XmlDecl);

            // AuditFile
            XmlElement AuditFile = FinancialData.CreateElement("AuditFile");
            FinancialData.AppendChild(AuditFile);
            // Elements are created without a namespace; written as plain attributes, these
            // declarations put the elements into the default namespace only once the file is saved
            // and reloaded, which is what SaveXml's validation then sees.
            AuditFile.SetAttribute("xmlns", "urn:OECD:StandardAuditFile-Taxation:AT_1.01");
            AuditFile.SetAttribute("xmlns:xs", "http://www.w3.org/2001/XMLSchema");
            AuditFile.SetAttribute("xmlns:doc", "urn:schemas-OECD:schema-extensions:documentation");

            // Header
            XmlElement Header = FinancialData.CreateElement("Header");
            AuditFile.AppendChild(Header);

            // TaxIdentificationNumber  
            XmlElement TaxIdentificationNumber = FinancialData.CreateElement("TaxID");
            XmlElement CompanyName = FinancialData.CreateElement("CompanyName");
            XmlElement CompanyAddress = FinancialData.CreateElement("CompanyAddress");
            XmlElement TaxAccountingBasis = FinancialData.CreateElement("TaxAccountingBasis");
            XmlElement ContactInformation = FinancialData.CreateElement("ContactInformation");
            XmlElement CompanyID = FinancialData.CreateElement("CompanyID");
            Header.AppendChild(TaxIdentificationNumber);

            // TaxIdentificationNumber Child
            XmlElement TaxIdentificationNumberChild1 = FinancialData.CreateElement("FA");
            XmlElement TaxIdentificationNumberChild2 = FinancialData.CreateElement("TaxRegistrationNumber");
            // Store data is looked up anew for each value that needs it: here, and again for the
            // small-business flag further down.
            TaxIdentificationNumberChild1.AppendChild(FinancialData.CreateTextNode(Accounts.GetAuditStoreData(Store).TaxOffice));
            TaxIdentificationNumberChild2.AppendChild(FinancialData.CreateTextNode(Accounts.GetAuditStoreData(Store).TaxNo));
            TaxIdentificationNumber.AppendChild(TaxIdentificationNumberChild1);
            TaxIdentificationNumber.AppendChild(TaxIdentificationNumberChild2);

            // CompanyName
            CompanyName.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditCompanyName(Store)));

            // IDNumber
            CompanyID.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditCompanyId(Store)));

            // TaxAccountingBasis
            TaxAccountingBasis.AppendChild(FinancialData.CreateTextNode(Translator.GetString("Saft_Accounting")));

            Header.AppendChild(CompanyName);

            // CompanyAddress Child
            XmlElement CompanyAddressChild1 = FinancialData.CreateElement("BuildingNumber");
            XmlElement CompanyAddressChild2 = FinancialData.CreateElement("StreetName");
            XmlElement CompanyAddressChild3 = FinancialData.CreateElement("City");
            XmlElement CompanyAddressChild4 = FinancialData.CreateElement("PostalCode");
            XmlElement CompanyAddressChild5 = FinancialData.CreateElement("Region");
            XmlElement CompanyAddressChild6 = FinancialData.CreateElement("Country");

            CompanyAddressChild1.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditBuildingNo(Store)));
            CompanyAddressChild2.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditStreetName(Store)));
            CompanyAddressChild3.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditCity(Store)));
            CompanyAddressChild4.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditPostalCode(Store)));
            CompanyAddressChild5.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditRegion(Store)));
            CompanyAddressChild6.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditCountry(true, Store)));

            CompanyAddress.AppendChild(CompanyAddressChild1);
            CompanyAddress.AppendChild(CompanyAddressChild2);
            CompanyAddress.AppendChild(CompanyAddressChild3);
            CompanyAddress.AppendChild(CompanyAddressChild4);
            CompanyAddress.AppendChild(CompanyAddressChild5);
            CompanyAddress.AppendChild(CompanyAddressChild6);

            Header.AppendChild(CompanyAddress);
            Header.AppendChild(CompanyID);

            XmlElement ContactInformationChild1 = FinancialData.CreateElement("Contact");
            XmlElement ContactInformationChild2 = FinancialData.CreateElement("Telephone");
            XmlElement ContactInformationChild3 = FinancialData.CreateElement("Fax");
            XmlElement ContactInformationChild4 = FinancialData.CreateElement("Email");
            XmlElement ContactInformationChild5 = FinancialData.CreateElement("Website");

            ContactInformationChild1.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditContact(Store)));
            ContactInformationChild2.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditContactPhone(Store)));
            ContactInformationChild3.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditContactFax(Store)));
            ContactInformationChild4.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditContactEmail(Store)));
            ContactInformationChild5.AppendChild(FinancialData.CreateTextNode(Environment.GetAuditContactWebsite(Store)));

            ContactInformation.AppendChild(ContactInformationChild1);
            ContactInformation.AppendChild(ContactInformationChild2);
            ContactInformation.AppendChild(ContactInformationChild3);
            ContactInformation.AppendChild(ContactInformationChild4);
            ContactInformation.AppendChild(ContactInformationChild5);

            Header.AppendChild(ContactInformation);
            Header.AppendChild(TaxAccountingBasis);

            // TaxEntity
            XmlElement TaxEntity = FinancialData.CreateElement("TaxEntity");
            XmlElement FiscalYear = FinancialData.CreateElement("FiscalYear");
            XmlElement StartDate = FinancialData.CreateElement("StartDate");
            XmlElement EndDate = FinancialData.CreateElement("EndDate");

            TaxEntity.AppendChild(FinancialData.CreateTextNode(Environment.GetTaxEntity(Store)));
            // Only the year of DateFrom is written, so a range that crosses a year end reports the
            // starting year.
            FiscalYear.AppendChild(FinancialData.CreateTextNode(DateFrom.ToString("yyyy")));
            StartDate.AppendChild(FinancialData.CreateTextNode(DateFrom.ToString("yyyy-MM-dd")));
            EndDate.AppendChild(FinancialData.CreateTextNode(DateTo.ToString("yyyy-MM-dd")));

            Header.AppendChild(TaxEntity);
            Header.AppendChild(FiscalYear);
            Header.AppendChild(StartDate);
            Header.AppendChild(EndDate);

            // AuditFileChild2
            XmlElement AuditFileChild2 = FinancialData.CreateElement("Kleinunternehmer_AT");
            XmlElement Version = FinancialData.CreateElement("AuditFileVersion");
            XmlElement Taxonomy = FinancialData.CreateElement("Taxonomy");
            XmlElement CurrenyCode = FinancialData.CreateElement("CurrencyCode");
            // The boolean flag is written as "1" or "0" rather than "true"/"false".
            AuditFileChild2.AppendChild(FinancialData.CreateTextNode(Accounts.GetAuditStoreData(Store).IsSmallBusiness ? "1" : "0"));
            Version.AppendChild(FinancialData.CreateTextNode("1.01"));
            Taxonomy.AppendChild(FinancialData.CreateTextNode(""));
            CurrenyCode.AppendChild(FinancialData.CreateTextNode(Environment.GetCurrency(true)));

            Header.AppendChild(AuditFileChild2);
            Header.AppendChild(CurrenyCode);

            // AuditFileChild3
            XmlElement AuditFileChild3 = FinancialData.CreateElement("DateCreated");
            XmlElement AuditFileChild4 = FinancialData.CreateElement("ProductID");
            XmlElement AuditFileChild5 = FinancialData.CreateElement("ProductVersion");
            // DateTime.Today gives the local date at export time, not a date taken from the range.
            AuditFileChild3.AppendChild(FinancialData.CreateTextNode(DateTime.Today.ToString("yyyy-MM-dd")));
            AuditFileChild4.AppendChild(FinancialData.CreateTextNode((Environment.GetProductName())));
            AuditFileChild5.AppendChild(FinancialData.CreateTextNode(Environment.ProductVersion()));

            // The version element is appended only here, after the currency code, even though it
            // was created earlier; this append order decides where it sits in the header.
            Header.AppendChild(Version);
            Header.AppendChild(AuditFileChild3);
            Header.AppendChild(AuditFileChild4);
            Header.AppendChild(AuditFileChild5);

            XmlElement MasterFiles = FinancialData.CreateElement("MasterFiles");

            // CompanyData
            foreach (var Account in Accounts.GetTableView())
            {
                if (Account.IsOECD(Account.Id))
                {
                    XmlElement CompanyData = FinancialData.CreateElement("GeneralLedger");

                    XmlElement AccountID = FinancialData.CreateElement("AccountID");
                    XmlElement AccountDescription = FinancialData.CreateElement("AccountDescription");
                    XmlElement AccountType = FinancialData.CreateElement("AccountType");
                    XmlElement AccountOEKR = FinancialData.CreateElement("AccountID_oeEKR");
                    XmlElement AccountOEKRDescription = FinancialData.CreateElement("AccountDescription_oeEKR");
                    XmlElement OpeningDebitBalance = FinancialData.CreateElement("OpeningDebitBalance");
                    XmlElement OpeningCreditBalance = FinancialData.CreateElement("OpeningCreditBalance");

                    AccountID.AppendChild(FinancialData.CreateTextNode(Account.Code));
                    AccountDescription.AppendChild(FinancialData.CreateTextNode(Account.Name));
                    // Each matching category appends its own digit, so an account matching several
                    // gets digits run together (asset and expense give "13"), and one matching
                    // none gets an empty AccountType.
                    if (Account.IsCurrentAsset(Account.Id))
                        AccountType.AppendChild(FinancialData.CreateTextNode("1"));
                    if (Account.IsCurrentLiability(Account.Id))
                        AccountType.AppendChild(FinancialData.CreateTextNode("2"));
                    if (Account.IsExpense(Account.Id))
                        AccountType.AppendChild(FinancialData.CreateTextNode("3"));
                    if (Account.IsRevenue(Account.Id))
                        AccountType.AppendChild(FinancialData.CreateTextNode("4"));
                    // Without an audit mapping both oeEKR elements are still appended, just empty.
                    if (Account.Audit != null)
                        AccountOEKR.AppendChild(FinancialData.CreateTextNode(Account.Audit.Code));
                    if (Account.Audit != null)
                        AccountOEKRDescription.AppendChild(FinancialData.CreateTextNode(Account.Audit.Name));

                    // Opening balances are always written as zero, whatever the account holds.
                    OpeningDebitBalance.AppendChild(FinancialData.CreateTextNode("0"));
                    OpeningCreditBalance.AppendChild(FinancialData.CreateTextNode("0"));

                    CompanyData.AppendChild(AccountID);
                    CompanyData.AppendChild(AccountDescription);
                    CompanyData.AppendChild(AccountType);
                    CompanyData.AppendChild(AccountOEKR);
                    CompanyData.AppendChild(AccountOEKRDescription);

                    // Which opening balance goes in depends on the category: debit for assets and
                    // expenses, credit for liabilities and revenue, both when an account matches
                    // both groups and neither when it matches none.
                    if (Account.IsCurrentAsset(Account.Id) || Account.IsExpense(Account.Id))
                        CompanyData.AppendChild(OpeningDebitBalance);
                    if (Account.IsCurrentLiability(Account.Id) || Account.IsRevenue(Account.Id))
                        CompanyData.AppendChild(OpeningCreditBalance);


                    MasterFiles.AppendChild(CompanyData);
                }
            }

            AuditFile.AppendChild(MasterFiles);

            // The three zero summary values are placeholders; SaveXml finds them by path and
            // overwrites them with the sums that AddJournal builds up.
            Ledger = FinancialData.CreateElement("GeneralLedgerEntries");

            XmlElement NumberOfEntries = FinancialData.CreateElement("NumberOfEntries");
            XmlElement TotalDebit = FinancialData.CreateElement("TotalDebit");
            XmlElement TotalCredit = FinancialData.CreateElement("TotalCredit");

            NumberOfEntries.AppendChild(FinancialData.CreateTextNode("0"));
            TotalDebit.AppendChild(FinancialData.CreateTextNode("0"));
            TotalCredit.AppendChild(FinancialData.CreateTextNode("0"));

            Ledger.AppendChild(NumberOfEntries);
            Ledger.AppendChild(TotalDebit);
            Ledger.AppendChild(TotalCredit);

            AuditFile.AppendChild(Ledger);
        }
        /// <summary>
        /// Does not look at the severity, so warnings as well as errors mark the file invalid; only
        /// the first message of a run is kept for the message box.
        /// </summary>
        private static void ValidationHandler(Object Sender, ValidationEventArgs eArgs)
        {
            if (IsValid)
                ErrorMessage = eArgs.Message;
            IsValid = false;
        }
        /// <summary>
        /// The window handle is passed on to the dialog; Show then hands control to the dialog's
        /// ShowDialog.
        /// </summary>
        public Saft(IntPtr hWnd)
        {
            pAuditDlg = new AuditDialog(hWnd);
        }
        public void Show()
        {
            pAuditDlg.ShowDialog();
        }
        /// <summary>
        /// Completes the export started by TryCreateXmlFrame. The totals are written before the
        /// save, while the elements have no namespace, because once the file is reloaded they carry
        /// the default namespace and these unprefixed paths would match nothing. The file is then
        /// reloaded so validation sees those namespaces, and it is checked against the extracted
        /// schema. On failure a message is shown and the written file is deleted, so a false return
        /// leaves no XML for TryCreatPackage, which then returns false too.
        /// </summary>
        public static Boolean SaveXml(String sXmlFile)
        {
            // Called first because it also resets IsValid; validating without that reset would
            // keep the result of an earlier run.
            String XsdFile = SaveXsdFile();

            XmlNode Entry = FinancialData.SelectSingleNode("AuditFile/GeneralLedgerEntries/NumberOfEntries");
            if (Entry != null)
                Entry.InnerText = Saft.Entries.ToString();
            XmlNode TotalDebit = FinancialData.SelectSingleNode("AuditFile/GeneralLedgerEntries/TotalDebit");
            if (TotalDebit != null)
                TotalDebit.InnerText = Saft.TotalDebitAmount.ToString("F2", new System.Globalization.CultureInfo("en-US", false).NumberFormat);
            XmlNode TotalCredit = FinancialData.SelectSingleNode("AuditFile/GeneralLedgerEntries/TotalCredit");
            if (TotalCredit != null)
                TotalCredit.InnerText = Saft.TotalCreditAmount.ToString("F2", new System.Globalization.CultureInfo("en-US", false).NumberFormat);

            FinancialData.Save(sXmlFile);
            // After this load the shared document holds the reparsed file; Ledger still points to
            // the element built before, so a new export must start with TryCreateXmlFrame.
            FinancialData.Load(sXmlFile);
            // A null namespace tells the schema set to use the target namespace declared inside
            // the XSD.
            FinancialData.Schemas.Add(null, XsdFile);

            FinancialData.Validate(new ValidationEventHandler(ValidationHandler));
            if (!IsValid)
                MessageBox.Show(Translator.GetString("Saft_Xsd_Failure") + " " + ErrorMessage, Translator.GetString("Saft_Export"));

            if (!IsValid)
                File.Delete(sXmlFile);

            return IsValid;
        }
        /// <summary>
        /// Appends one Journal element with ID, description and type to the ledger section, then
        /// one Transaction per journal entry. Each item of an entry becomes two Line elements,
        /// debit then credit, sharing the item's index as RecordID, its memo and its amount. Both
        /// totals grow by the same amount and Entries by one per item, so a journal with two
        /// entries of three items each adds 6 to Entries and 12 Line elements. Needs
        /// TryCreateXmlFrame to have run, since it writes into FinancialData and Ledger.
        /// </summary>
        public static void AddJournal(EposCfg EPoS, ChartOfAccounts Accounts, DailyJournal Journal)
        {
            XmlElement DailyJournalTransactions = FinancialData.CreateElement("Journal");
            XmlElement ID = FinancialData.CreateElement("JournalID");
            XmlElement Description = FinancialData.CreateElement("Description");
            XmlElement Type = FinancialData.CreateElement("Type");

            ID.AppendChild(FinancialData.CreateTextNode(Journal.GetId().ToString()));
            Description.AppendChild(FinancialData.CreateTextNode(Journal.GetDescription(EPoS)));
            Type.AppendChild(FinancialData.CreateTextNode(Journal.GetKind()));

            DailyJournalTransactions.AppendChild(ID);
            DailyJournalTransactions.AppendChild(Description);
            DailyJournalTransactions.AppendChild(Type);
            Ledger.AppendChild(DailyJournalTransactions);

            foreach (var Entry in Journal.GetEntries())
            {
                XmlElement Transaction = FinancialData.CreateElement("Transaction");
                XmlElement GLPostingDate = FinancialData.CreateElement("GLPostingDate");
                XmlElement TransactionDate = FinancialData.CreateElement("TransactionDate");
                XmlElement Period = FinancialData.CreateElement("Period");
                XmlElement TransactionID = FinancialData.CreateElement("TransactionID");
                XmlElement TransactionPostingDate = FinancialData.CreateElement("TransactionPostingDate");
                XmlElement TransactionPostingTime = FinancialData.CreateElement("TransactionPostingTime");

                XmlElement CompanyCode = FinancialData.CreateElement("CompanyCode");
                XmlElement CustomerID = FinancialData.CreateElement("CustomerID");
                XmlElement SourceID = FinancialData.CreateElement("SourceID");
                // The Transaction is attached to the journal before it is filled; children added
                // later through the same reference still end up in the document.
                DailyJournalTransactions.AppendChild(Transaction);
                GLPostingDate.AppendChild(FinancialData.CreateTextNode(Entry.EntryDate.ToString("yyyy-MM-dd")));
                TransactionDate.AppendChild(FinancialData.CreateTextNode(Entry.EntryDate.ToString("yyyy-MM-dd")));
                TransactionPostingDate.AppendChild(FinancialData.CreateTextNode(Entry.EntryDate.ToString("yyyy-MM-dd")));
                TransactionPostingTime.AppendChild(FinancialData.CreateTextNode(Entry.EntryDate.ToString("HH:mm:ss")));
                TransactionID.AppendChild(FinancialData.CreateTextNode(Entry.EntryId.ToString()));
                Period.AppendChild(FinancialData.CreateTextNode(Entry.AccountingPeriod.ToString()));
                // Only the date, period and ID elements are appended here, in this order, followed
                // by the company, customer and source IDs below; the schema checks this order.
                Transaction.AppendChild(GLPostingDate);
                Transaction.AppendChild(TransactionDate);
                Transaction.AppendChild(Period);
                Transaction.AppendChild(TransactionID);
                CompanyCode.AppendChild(FinancialData.CreateTextNode(Entry.StoreId.ToString()));
                CustomerID.AppendChild(FinancialData.CreateTextNode(Entry.PatientId.ToString()));
                SourceID.AppendChild(FinancialData.CreateTextNode(Entry.SourceId.ToString()));

                Transaction.AppendChild(CompanyCode);
                Transaction.AppendChild(CustomerID);
                Transaction.AppendChild(SourceID);

                foreach (var Item in Entry.GetItems())
                {
                    // Debit
                    XmlElement Debit = FinancialData.CreateElement("Line");

                    XmlElement DebitLineNumber = FinancialData.CreateElement("RecordID");
                    XmlElement DebitAccountID = FinancialData.CreateElement("AccountID");
                    XmlElement DebitNarrative = FinancialData.CreateElement("PostingText");
                    XmlElement DebitAnalysis = FinancialData.CreateElement("Analysis");
                    XmlElement DebitAmount = FinancialData.CreateElement("DebitAmount");

                    DebitLineNumber.AppendChild(FinancialData.CreateTextNode(Item.Index.ToString()));
                    // The account ID in the file is the account's Code found through FindAccount,
                    // not the internal DebitAccountId; the credit line below does the same with
                    // CreditAccountId.
                    DebitAccountID.AppendChild(FinancialData.CreateTextNode(Accounts.FindAccount(Item.DebitAccountId, false, -1, -1, false).Code.ToString()));
                    DebitNarrative.AppendChild(FinancialData.CreateTextNode(Item.Memo));
                    DebitAmount.AppendChild(FinancialData.CreateTextNode(Item.Amount.ToString("F2", new System.Globalization.CultureInfo("en-US", false).NumberFormat)));
                    // The running total keeps the full decimal amount, while the line shows it
                    // rounded to two places, so the total SaveXml writes is rounded once from the
                    // exact sum.
                    TotalDebitAmount += Item.Amount;

                    Debit.AppendChild(DebitLineNumber);
                    Debit.AppendChild(DebitAccountID);
                    Debit.AppendChild(DebitNarrative);
                    // Analysis is appended with no content on both the debit and the credit line.
                    Debit.AppendChild(DebitAnalysis);
                    Debit.AppendChild(DebitAmount);

                    Transaction.AppendChild(Debit);

                    // Credit
                    XmlElement Credit = FinancialData.CreateElement("Line");

                    XmlElement CreditLineNumber = FinancialData.CreateElement("RecordID");
                    XmlElement CreditAccountID = FinancialData.CreateElement("AccountID");
                    XmlElement CreditNarrative = FinancialData.CreateElement("PostingText");
                    XmlElement CreditAnalysis = FinancialData.CreateElement("Analysis");
                    XmlElement CreditAmount = FinancialData.CreateElement("CreditAmount");

                    CreditLineNumber.AppendChild(FinancialData.CreateTextNode(Item.Index.ToString()));
                    CreditAccountID.AppendChild(FinancialData.CreateTextNode(Accounts.FindAccount(Item.CreditAccountId, false, -1, -1, false).Code.ToString()));
                    CreditNarrative.AppendChild(FinancialData.CreateTextNode(Item.Memo));
                    CreditAmount.AppendChild(FinancialData.CreateTextNode(Item.Amount.ToString("F2", new System.Globalization.CultureInfo("en-US", false).NumberFormat)));
                    TotalCreditAmount += Item.Amount;

                    Credit.AppendChild(CreditLineNumber);
                    Credit.AppendChild(CreditAccountID);
                    Credit.AppendChild(CreditNarrative);
                    Credit.AppendChild(CreditAnalysis);
                    Credit.AppendChild(CreditAmount);

                    Transaction.AppendChild(Credit);

                    // Counted once per item after both lines are in, which is why NumberOfEntries
                    // is half the number of Line elements.
                    ++Entries;
                }
            }
        }
        #endregion
    }
}
