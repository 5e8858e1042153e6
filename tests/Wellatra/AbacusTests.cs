/*
 * Feeds Abacus.Convert the ASCII export files KD.ASC (customers) and RG.ASC (invoices) from the
 * registry's data folder and checks the AbaConnect XML written next to them. Each input line is a
 * comma-separated list of quoted fields whose third field holds a record type code. The files are
 * written as Windows-1252, and the umlauts must come out unchanged in the XML.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using lorvoRa.wellatra;
using Tests.Bradelor;
using Xunit;

namespace Tests.Wellatra
{
    [Collection("GARSAVIK registry")]
    public class AbacusTests : IDisposable
    {
        readonly GarsavikRegistry reg = new GarsavikRegistry();
        public void Dispose() { reg.Dispose(); }

        /// <summary>
        /// Builds a line of count quoted fields that are empty except at the given indices; for
        /// example Line(3, (2, "999")) gives "","","999". An index at or beyond count throws.
        /// </summary>
        static string Line(int count, params (int index, string value)[] fields)
        {
            var all = Enumerable.Repeat("\"\"", count).ToArray();
            foreach (var f in fields) all[f.index] = "\"" + f.value + "\"";
            return string.Join(",", all);
        }

        [Fact]
        public void ConvertsCustomersAndInvoicesToAbaConnectXml()
        {
            string kd = reg.DataPath + "KD.ASC", rg = reg.DataPath + "RG.ASC";
            // A 920 record with number, name and address is followed by a 921 record with phone
            // numbers, e-mail and note, and a 999 line ends the file. The e-mail later appears in
            // the single Customer, so the 921 data joins the preceding 920.
            File.WriteAllLines(kd, new[] {
                Line(19, (2, "920"), (3, "4711"), (4, "Müller"), (5, "Hans"), (9, "Herr"), (11, "CH"), (12, "8000"), (13, "Zürich"), (14, "D")),
                Line(18, (2, "921"), (4, "044 123 45 67"), (5, "079 765 43 21"), (6, "hans@example.ch"), (7, "Stammkunde")),
                Line(3, (2, "999")) }, Encoding.GetEncoding(1252));
            // Invoice header 100, text 101 and line item 102, ended by 995. The date 150324 comes
            // out as 2024-03-15, so it is read as day, month and two-digit year.
            File.WriteAllLines(rg, new[] {
                Line(46, (2, "100"), (3, "R-1001"), (4, "4711"), (6, "CHF"), (8, "150324"), (9, "107.70"), (10, "100.00"), (30, "RG")),
                Line(35, (2, "101"), (5, "Hörgerät links"), (20, "1")),
                Line(43, (2, "102"), (4, "003200"), (6, "7.7"), (8, "107.70"), (9, "100.00"), (12, "Hörgerät")),
                Line(3, (2, "995")) }, Encoding.GetEncoding(1252));

            Assert.True(Abacus.Convert(kd, rg));

            var customer = XDocument.Load(reg.DataPath + "KD.XML").Descendants("Customer").Single();
            Assert.Equal("4711", customer.Element("CustomerNumber").Value);
            Assert.Equal("Müller", customer.Element("AddressData").Element("Name").Value);
            Assert.Equal("Zürich", customer.Element("AddressData").Element("City").Value);
            Assert.Equal("hans@example.ch", customer.Element("AddressData").Element("Email").Value);

            var invoice = XDocument.Load(reg.DataPath + "RG.XML").Descendants("Document").Single();
            Assert.Equal("R-1001", invoice.Element("Number").Value);
            Assert.Equal("2024-03-15", invoice.Element("GeneralLedgerDate").Value);
            Assert.Equal("Hörgerät links", invoice.Element("Text").Value);
            // The collective account is the nominal account 110000000 in the string form that
            // AbacusService produces.
            Assert.Equal(lorvoRa.bradelor.AbacusService.GetNominalAccountNoAsString(110000000), invoice.Element("CollectiveAccount").Value);
            var item = invoice.Elements("LineItem").Single();
            // The account field "003200" loses its leading zeros and becomes 3200.
            Assert.Equal("3200", item.Element("CreditAccount").Value);
            Assert.Equal("107.70", item.Element("Amount").Value);

            // the ASCII files are archived below the global data folder (the path as the code writes it) and removed
            Assert.False(File.Exists(kd) || File.Exists(rg));
            // The archive names begin with the backslash path as written. Where a backslash is an
            // ordinary file name character, these copies appear as flat files directly in the data
            // folder, which is what this count matches.
            Assert.Equal(4, Directory.GetFiles(reg.DataPath).Count(f => Path.GetFileName(f).StartsWith("Archiv\\Abacus\\")));
        }

        [Fact]
        public void AnInvoiceHeaderWithoutLinesDoesNotStopTheConversion()
        {
            string rg = reg.DataPath + "RG.ASC";
            File.WriteAllLines(rg, new[] {
                Line(46, (2, "100"), (3, "R-1000"), (4, "4711"), (6, "CHF"), (8, "140324"), (9, "0.00"), (10, "0.00"), (30, "RG")),
                Line(46, (2, "100"), (3, "R-1001"), (4, "4711"), (6, "CHF"), (8, "150324"), (9, "107.70"), (10, "100.00"), (30, "RG")),
                Line(35, (2, "101"), (5, "Hörgerät links"), (20, "1")),
                Line(43, (2, "102"), (4, "003200"), (6, "7.7"), (8, "107.70"), (9, "100.00"), (12, "Hörgerät")),
                Line(3, (2, "995")) }, Encoding.GetEncoding(1252));

            // A null customer file is accepted, and only the invoices are converted.
            Assert.True(Abacus.Convert(null, rg));

            var documents = XDocument.Load(reg.DataPath + "RG.XML").Descendants("Document").ToList();
            Assert.Equal(new[] { "R-1000", "R-1001" }, documents.Select(d => d.Element("Number").Value));
            // Header R-1000 has no 101 or 102 lines but still becomes a Document without LineItem;
            // the lines that follow attach only to R-1001.
            Assert.Empty(documents[0].Elements("LineItem"));
            Assert.Single(documents[1].Elements("LineItem"));
        }
    }
}
