/*
 * Exercises the finance layer through files written under reg.DataPath. WriteIni seeds the INI
 * chart of accounts and the cash-desk files, and ChartOfAccounts.ConvertFromIniToXml turns them
 * into the XML at Dtrl. Later steps load or edit that XML to check tax options, export settings,
 * period classification, account-id helpers, terminal settings and per-store start/stop archives.
 * Any test that converts must call WriteIni first, because the conversion reads those INI files.
 * xUnit builds a new class instance for each test, so every test gets its own registry, and the
 * Collection attribute keeps these tests from running in parallel with others in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using lorvoRa.wellatra.Finance;
using Tests.Bradelor;
using Xunit;

namespace Tests.Wellatra
{
    // The chart of accounts and cash-desk configuration jobs on INI/XML files in the global data folder. The load path
    // (new ChartOfAccounts(...), EposCfg.ConvertToXml) shows WPF message boxes and is followed through the code only.
    [Collection("GARSAVIK registry")]
    public class FinanceTests : IDisposable
    {
        /// <summary>
        /// Supplies DataPath, the folder every file in these tests is written to and read from.
        /// </summary>
        readonly GarsavikRegistry reg = new GarsavikRegistry();
        /// <summary>
        /// xUnit calls this after each test, so the registry's own Dispose runs once per test.
        /// </summary>
        public void Dispose() { reg.Dispose(); }

        /// <summary>
        /// Target of every conversion here; tests reload it to inspect the generated XML or to edit
        /// it by hand.
        /// </summary>
        string Dtrl => reg.DataPath + "eposdtrl.xml";

        /// <summary>
        /// Writes three INI files. The chart file always holds two accounts, and any extra
        /// tab-separated lines passed in are appended after them, so the generated XML lists
        /// accounts in that same order.
        /// </summary>
        void WriteIni(params string[] accounts)
        {
            // The account names carry non-ASCII characters, so the files are written in this
            // single-byte code page; the MD5 stored by the conversion is taken over exactly these
            // bytes.
            var ansi = Encoding.GetEncoding(1252);
            // Its ExpDate value reappears as StartDate of the export interface and is what
            // GetExportStartDate returns later.
            File.WriteAllLines(reg.DataPath + "wkcfg000.ini", new[] { "[wkFibuId]", "Format=2", "ExpDate=01.01.2024", "[Zuordnung]", "Filiale=1" }, ansi);
            File.WriteAllLines(reg.DataPath + "wkcfg001.ini", new[] { "[Zuordnung]", "Filiale=1", "Name=Kasse vorne" }, ansi);
            // Each account line is id, code and name separated by tabs; the starred first line
            // produces no account, since WriteIni() alone converts to two accounts.
            File.WriteAllLines(reg.DataPath + "wkkonten.ini", new[] { "* Kontenrahmen SKR 03", "150101002\t1000\tKasse", "300000010\t8400\tErlöse 19 %" }.Concat(accounts), ansi);
        }

        [Fact]
        public void ConvertsTheIniChartOfAccountsAndCashDesksToEposdtrlXml()
        {
            // A third account, id 300000020, is added after the two fixed ones.
            WriteIni("300000020\t8300\tErlöse 7 %");
            Assert.True(ChartOfAccounts.ConvertFromIniToXml(Dtrl));

            var root = XDocument.Load(Dtrl).Root;
            var accounts = root.Element("Finance").Element("Accounts").Elements("Account").ToList();
            // Account codes come from the second INI column, in file order.
            Assert.Equal(new[] { "1000", "8400", "8300" }, accounts.Select(a => a.Attribute("Code").Value));
            var revenue = accounts[1];
            Assert.Equal("Erlöse 19 %", revenue.Attribute("Name").Value);
            Assert.Equal("Standard", revenue.Attribute("VAT").Value);
            // The standard-rated account 300000010 gets tax option entries 1 and 4; the reduced
            // one, 300000020, gets 2 and 5, one higher for each.
            Assert.Equal(new[] { "1", "4" }, revenue.Element("TaxOption").Elements("Entry").Select(e => e.Attribute("Id").Value));
            Assert.Equal(new[] { "2", "5" }, accounts[2].Element("TaxOption").Elements("Entry").Select(e => e.Attribute("Id").Value));

            var datev = root.Element("Finance").Element("Export").Element("Interface");
            Assert.Equal("DATEV", datev.Attribute("Product").Value);
            Assert.Equal("01.01.2024", datev.Element("StartDate").Value);
            Assert.Equal(new[] { "0", "1" }, datev.Element("Store").Elements("CashDesk").Select(c => c.Attribute("Id").Value));
            // Ref/cfg2 holds the Base64 MD5 of the chart INI bytes, which the conversion compares
            // to decide whether to rebuild.
            Assert.Equal(Convert.ToBase64String(MD5.Create().ComputeHash(File.ReadAllBytes(reg.DataPath + "wkkonten.ini"))), root.Element("Ref").Element("cfg2").Value);

            // unchanged INI files (same MD5): the XML is kept as it is; a changed chart is converted again
            File.WriteAllText(Dtrl, File.ReadAllText(Dtrl).Replace("Kasse", "Hauptkasse"));
            // Editing the XML leaves the INI bytes and their hash unchanged, so this call keeps
            // the hand edit and still returns true.
            Assert.True(ChartOfAccounts.ConvertFromIniToXml(Dtrl));
            Assert.Contains("Hauptkasse", File.ReadAllText(Dtrl));
            // Dropping the third account changes the INI bytes and so the hash; the XML is
            // rebuilt, which loses both the edit and the third account.
            WriteIni();
            Assert.True(ChartOfAccounts.ConvertFromIniToXml(Dtrl));
            Assert.DoesNotContain("Hauptkasse", File.ReadAllText(Dtrl));
            Assert.Equal(2, XDocument.Load(Dtrl).Root.Element("Finance").Element("Accounts").Elements("Account").Count());
        }

        [Fact]
        public void FindsTheTaxRateOfAnOptionOnADate()
        {
            // An id ending in 40 has tax code 4, so this account takes its rate from a tax option.
            WriteIni("300000040\t8410\tErlöse Option");
            Assert.True(ChartOfAccounts.ConvertFromIniToXml(Dtrl));
            // Right after conversion no option holds a dated entry, so none counts as defined.
            Assert.False(ChartOfAccounts.IsAnyTaxOptionDefined());

            var doc = XDocument.Load(Dtrl);
            var option1 = doc.Root.Element("Finance").Element("Tax").Elements("Option").First(o => o.Attribute("Id").Value == "1");
            // Option 1 gets two dated rates, 0.16 from the earlier Since date and 0.19 from the
            // later one.
            option1.ReplaceNodes(Entry("01.07.2020", "0.1600"), Entry("01.01.2021", "0.1900"));
            doc.Save(Dtrl);

            Assert.True(ChartOfAccounts.IsAnyTaxOptionDefined());
            // Arguments are option, day, month and year. A day between the two Since dates picks
            // 0.16; a day after both picks 0.19.
            Assert.Equal(0.16m, ChartOfAccounts.FindTaxRateByOption(1, 1, 8, 2020));
            Assert.Equal(0.19m, ChartOfAccounts.FindTaxRateByOption(1, 15, 3, 2021));
            Assert.Equal(-1m, ChartOfAccounts.FindTaxRateByOption(1, 1, 1, 2020));   // before the first rate
            Assert.Equal(-1m, ChartOfAccounts.FindTaxRateByOption(2, 15, 3, 2021));   // no date given
            Assert.Equal(-1m, ChartOfAccounts.FindTaxRateByOption(7, 15, 3, 2021));   // no such option
            // an account of tax code 4 is rated by option 1; a plain standard-rated one has no extended rate
            Assert.Equal(0.19m, ChartOfAccounts.FindExtendedTaxRate(300000040, 15, 3, 2021));
            // A standard-rated account has no option, so the result is 0, unlike the -1 that
            // FindTaxRateByOption returns when nothing matches.
            Assert.Equal(0m, ChartOfAccounts.FindExtendedTaxRate(300000010, 15, 3, 2021));
        }

        /// <summary>
        /// Builds an entry in the shape the rate lookup reads: a Since attribute and a Rate holding
        /// a decimal Value string with Format Decimal.
        /// </summary>
        static XElement Entry(string since, string rate) =>
            new XElement("Entry", new XAttribute("Since", since), new XElement("Rate", new XElement("Value", rate), new XElement("Format", "Decimal")));

        [Fact]
        public void KeepsTheDatevSettingsOfEachCashDesk()
        {
            WriteIni();
            Assert.True(ChartOfAccounts.ConvertFromIniToXml(Dtrl));
            // The instance is built from the converted XElement; the setters below are checked
            // through its getters and ToXElement.
            var accounts = new ChartOfAccounts(XElement.Load(Dtrl));

            // Consultant and client ids are keyed by store and cash desk, so desk 0 of store 1 and
            // desk 1 of store 2 read back as empty strings.
            accounts.SetExportConsultantId(1, 1, "1234567", Account.Interface.DATEV);
            accounts.SetExportClientId(1, 1, "54321", Account.Interface.DATEV);
            // The export path is kept once per interface, with no store or desk key.
            accounts.SetExportPath(@"D:\Export\", Account.Interface.DATEV);
            Assert.Equal("1234567", accounts.GetExportConsultantId(1, 1, Account.Interface.DATEV));
            Assert.Equal("54321", accounts.GetExportClientId(1, 1, Account.Interface.DATEV));
            Assert.Equal("", accounts.GetExportConsultantId(1, 0, Account.Interface.DATEV));
            Assert.Equal("", accounts.GetExportConsultantId(2, 1, Account.Interface.DATEV));
            Assert.Equal(@"D:\Export\", accounts.GetExportPath(Account.Interface.DATEV));
            // the path is kept as the 3-digit codes of its bytes
            Assert.StartsWith("068058092", accounts.ToXElement().Descendants("ExportPath").Single().Value);
            // A non-ASCII character must come back unchanged, so the byte-code form has to
            // round-trip beyond ASCII.
            accounts.SetExportPath(@"D:\Export €\", Account.Interface.DATEV);
            Assert.Equal(@"D:\Export €\", accounts.GetExportPath(Account.Interface.DATEV));
            // a fiscal year from July: a date in March lies in the one that began the July before
            accounts.SetFirstDayOfFiscalYear(1, 1, new DateTime(2024, 7, 1), Account.Interface.DATEV);
            // The stored year does not carry over: for a reference day in March 2026, the fiscal
            // year that began on 1 July 2025 is returned.
            Assert.Equal(new DateTime(2025, 7, 1), accounts.GetFirstDayOfFiscalYear(1, 1, Account.Interface.DATEV, new DateTime(2026, 3, 15)));
            // This comes from ExpDate in wkcfg000.ini, not from the fiscal year set above.
            Assert.Equal(new DateTime(2024, 1, 1), accounts.GetExportStartDate(Account.Interface.DATEV));
        }

        [Fact]
        public void ClassifiesAPeriodAgainstTheLastExport()
        {
            // The last export covers the whole of March.
            var last = new ExportRange { StatusMin = new DateTime(2024, 3, 1), StatusMax = new DateTime(2024, 3, 31) };
            // A period starting the day after StatusMax is ExactAfter, one lying within is Inside,
            // one reaching past both ends is Enclosing, and identical bounds are ExactMatch.
            Assert.Equal(ExportRange.PeriodRelation.ExactAfter, last.ClassifyPeriodRelation(new DateTime(2024, 4, 1), new DateTime(2024, 4, 30)));
            Assert.Equal(ExportRange.PeriodRelation.Inside, last.ClassifyPeriodRelation(new DateTime(2024, 3, 10), new DateTime(2024, 3, 20)));
            Assert.Equal(ExportRange.PeriodRelation.Enclosing, last.ClassifyPeriodRelation(new DateTime(2024, 2, 1), new DateTime(2024, 4, 30)));
            Assert.Equal(ExportRange.PeriodRelation.ExactMatch, last.ClassifyPeriodRelation(last.StatusMin, last.StatusMax));
            // Swapped bounds, with start after end, give Undefined.
            Assert.Equal(ExportRange.PeriodRelation.Undefined, last.ClassifyPeriodRelation(last.StatusMax, last.StatusMin));
        }

        [Fact]
        public void ClassifiesAccountsByTheirCode()
        {
            // The last digit separates debit from credit: CreateCredit turns ...10 into ...11 and
            // CreateDebit turns it back.
            Assert.True(Account.IsDebit(300000010));
            Assert.Equal(300000011UL, Account.CreateCredit(300000010));
            Assert.Equal(300000010UL, Account.CreateDebit(300000011));
            // The next digit is the tax class: 1 standard, 2 reduced, 3 zero, 4 by tax option.
            // GetTaxCode returns 4 for ...40 and -1 for the cash account 150101002.
            Assert.True(Account.IsStandardRated(300000010) && Account.IsReduced(300000020) && Account.IsZeroRated(300000030));
            Assert.True(Account.IsRatedByTaxOption(300000040));
            Assert.Equal(4, Account.GetTaxCode(300000040));
            Assert.Equal(-1, Account.GetTaxCode(150101002));
            // Both helpers return numbers that are cast to Account.Type; for 110000000 they give
            // CurrentAsset and CollectiveReceivable.
            Assert.Equal(Account.Type.CurrentAsset, (Account.Type)Account.GetAccountType(110000000));
            Assert.Equal(Account.Type.CollectiveReceivable, (Account.Type)Account.GetSubaccountOf(110000000));
            // An id made by CreateCostOfMerchandiseItem is recognised, while the bare Excess type
            // value is not.
            Assert.True(Account.IsCostOfMerchandise(Account.CreateCostOfMerchandiseItem(1, 1)));
            Assert.False(Account.IsCostOfMerchandise((ulong)Account.Type.Excess));

            // an account mapped to a tax option keeps its id through a balance, and its unset flags through a copy
            var revenue = new Account(300000010UL).MapToOption1TaxCode4();
            // The entry debits 300000040 against cash for 100, and the mapped account returns 1;
            // afterwards its Id equals that debit account.
            Assert.Equal(1m, revenue.StandardBalance(new DoubleEntry { DebitAccount = 300000040, CreditAccount = 150101002, Amount = 100 }));
            Assert.Equal(300000040UL, revenue.Id);
            // Clone keeps IsActive null when the source never set it.
            Assert.Null(new Account(300000010UL).Clone().IsActive);
        }

        [Fact]
        public void ReadsAndChangesTheCashDeskAndTerminalConfiguration()
        {
            // The terminal section feeds the getters below: ComPort gives 3, ecIP the connection
            // string, ecID the id and ecPrinter the printer.
            File.WriteAllText(reg.DataPath + "wkcfg001.ini", "[Zuordnung]\r\nFiliale=1\r\nArbeitsplatz=2\r\nName=Kasse vorne\r\n[EC-Terminal]\r\nType=EFT\r\nComPort=3\r\n" +
                "ecIP=terminal.local\r\necPort=20007\r\necPrinterWidth=32\r\necPrinter=EC-Drucker\r\necID=52500038\r\n");
            // what EposCfg.ConvertToXml hands on to the core
            Assert.True(lorvoRa.bradelor.EposCfg.ConvertToXml(reg.DataPath + EposCfg.EPoSCtrlXml, null));

            // Reads the XML written above; it holds exactly one desk, id 1 in store 1.
            var cfg = new EposCfg();
            var desk = cfg.GetCashDesks().Single();
            Assert.Equal(1, desk.Id);
            Assert.Equal(1, desk.StoreId);
            Assert.Equal("EC-Drucker", cfg.GetPtPrinter());
            Assert.Equal(3, cfg.GetPtComport());
            Assert.Equal("terminal.local", cfg.GetPtIPConnectionString());
            Assert.Equal("52500038", cfg.GetPtId());

            // The setter takes an int but the getter returns a string; reading through a new
            // instance after Save shows the value reached the file.
            cfg.SetPtIPConnectionPort(20008);
            cfg.Save();
            Assert.Equal("20008", new EposCfg().GetPtIPConnectionPort());
        }

        [Fact]
        public void KeepsTheRksvStartAndStopDataOfAStoreAndArchivesThem()
        {
            // Seeds store 1 with empty Aes and CashDeskIV elements for InitData to fill.
            File.WriteAllText(reg.DataPath + EposCfg.LocalEposDtrl(1),
                "<lorvoRa><Version>8.1.2</Version><Finance><RkSv><Version>1.0</Version><Store Id=\"1\"><Aes /><CashDeskIV /></Store></RkSv></Finance></lorvoRa>");
            // 32 distinct bytes, so the Base64 form can be compared after InitData.
            byte[] key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();

            // InitData stores the key, which reads back as Base64, and writes a cash-desk IV.
            Assert.True(ChartOfAccounts.RkSvCfg.InitData(1, key));
            Assert.Equal(Convert.ToBase64String(key), ChartOfAccounts.RkSvCfg.GetAESKeyAsString(1));
            string firstIV = ChartOfAccounts.RkSvCfg.GetCashDeskIV(1);
            Assert.False(ChartOfAccounts.RkSvCfg.StartDataExist(1));

            // Start data take a posting id, a time and a serial string; SetStoppData then clears
            // them and produces one archive holding both posting ids, the stop time and the old IV
            // as EposId.
            Assert.True(ChartOfAccounts.RkSvCfg.SetStartData(1, 100, new DateTime(2024, 1, 2, 8, 0, 0), "SN-1"));
            Assert.True(ChartOfAccounts.RkSvCfg.StartDataExist(1));
            Assert.True(ChartOfAccounts.RkSvCfg.SetStoppData(1, 250, new DateTime(2024, 6, 30, 18, 0, 0), "SN-1"));
            Assert.False(ChartOfAccounts.RkSvCfg.StartDataExist(1));

            var archive = ChartOfAccounts.RkSvCfg.GetArchives(1).Single();
            Assert.Equal(100UL, archive.StartPostingId);
            Assert.Equal(250UL, archive.StoppPostingId);
            Assert.Equal(new DateTime(2024, 6, 30, 18, 0, 0), archive.StoppDate);
            Assert.Equal(firstIV, archive.EposId);

            // a new start needs a cash-desk id that no archived one has, and none holds '_' (the receipt code separator)
            Assert.True(ChartOfAccounts.RkSvCfg.InitData(1, key));
            // Re-initialising after the archive must yield an IV different from the archived one.
            string nextIV = ChartOfAccounts.RkSvCfg.GetCashDeskIV(1);
            Assert.NotEqual(firstIV, nextIV);
            Assert.DoesNotContain("_", nextIV);
        }

        [Fact]
        public void CancellingAnEditOfADebitCardTypePutsBackItsLink()
        {
            // CancelEdit must restore both Name and Link to their values at BeginEdit.
            var card = new lorvoRa.wellatra.DebitCardType { Code = "1", Name = "girocard", Link = "300000010" };
            card.BeginEdit();
            card.Name = "Maestro";
            card.Link = "300000020";
            card.CancelEdit();
            Assert.Equal(("girocard", "300000010"), (card.Name, card.Link));
        }

        [Fact]
        public void AChartOfAccountsFileWithoutItsAccountsIsConvertedAgain()
        {
            WriteIni();
            Assert.True(ChartOfAccounts.ConvertFromIniToXml(Dtrl));
            var doc = XDocument.Load(Dtrl);
            doc.Root.Element("Finance").Element("Accounts").Remove(); // Ref still holds the MD5 of the unchanged INI files
            doc.Save(Dtrl);
            // The hash still matches, yet the missing Accounts element forces a rebuild, so the
            // hash alone does not decide.
            Assert.True(ChartOfAccounts.ConvertFromIniToXml(Dtrl));
            Assert.Equal(2, XDocument.Load(Dtrl).Root.Element("Finance").Element("Accounts").Elements("Account").Count());
        }

        [Fact]
        public void TheExportsOfOneProductAreNotTakenForAnother()
        {
            // GetLastExport builds StatusMax from the Date and Time under Status/Max.
            const string archive = "<Archive><Status Id=\"1\"><Min><Date>01.03.2024</Date><Time>00:00:00</Time></Min><Max><Date>31.03.2024</Date><Time>23:59:59</Time></Max></Status>" +
                "<Min PostingId=\"1\" BalanceId=\"0\"><Date>01.03.2024</Date><Time>00:00:00</Time></Min><Max PostingId=\"9\" BalanceId=\"0\"><Date>31.03.2024</Date><Time>23:59:59</Time></Max>" +
                "<Date>02.04.2024</Date><Time>10:00:00</Time><File>097046122105112</File><Employee Id=\"1\" Name=\"Chef\" /></Archive>";
            // Both interfaces share store 1 and desk 1, but only the first holds an archive.
            var accounts = new ChartOfAccounts(XElement.Parse("<lorvoRa><Finance><Export>" +
                "<Interface Product=\"SAF\"><Store Id=\"1\"><CashDesk Id=\"1\">" + archive + "</CashDesk></Store></Interface>" +
                "<Interface Product=\"DATEV\"><Store Id=\"1\"><CashDesk Id=\"1\" /></Store></Interface></Export></Finance></lorvoRa>"));
            Assert.Equal(new DateTime(2024, 3, 31, 23, 59, 59), accounts.GetLastExport(1, 1, Account.Interface.SAF).StatusMax);
            // A desk without an archive gives null and an empty profile, and the Undefined
            // interface matches neither entry.
            Assert.Null(accounts.GetLastExport(1, 1, Account.Interface.DATEV));
            Assert.Empty(accounts.GetExportProfile(1, 1, Account.Interface.DATEV));
            Assert.Null(accounts.GetLastExport(1, 1, Account.Interface.Undefined));
        }

        [Fact]
        public void FindsTheLastPostingOfAStoreThatIsNotTheDefaultStore()
        {
            // The opening balance created with 78 as the first argument is then found as posting
            // id 1 by FindLastPostingIdByStore(78).
            Assert.True(lorvoRa.bradelor.Finance.Transaction.CreateStandardOpeningBalance(78, 1, 1));
            Assert.Equal(1UL, Transaction.FindLastPostingIdByStore(78));
            using (var none = new Transaction())
                Assert.True(none.IsZero());
        }

        [Fact]
        public void ANewCashDeskIdIsFoundWhenAnArchivedStoreHoldsNone()
        {
            // The archived store entry has no CashDeskIV element at all, and InitData must still
            // produce an id.
            File.WriteAllText(reg.DataPath + EposCfg.LocalEposDtrl(1), "<lorvoRa><Version>8.1.2</Version><Finance><RkSv><Version>1.0</Version>" +
                "<Archive><Store Id=\"1\"><Aes /></Store></Archive><Store Id=\"1\"><Aes /><CashDeskIV /></Store></RkSv></Finance></lorvoRa>");
            Assert.True(ChartOfAccounts.RkSvCfg.InitData(1, new byte[32]));
            Assert.NotEmpty(ChartOfAccounts.RkSvCfg.GetCashDeskIV(1));
        }
    }
}
