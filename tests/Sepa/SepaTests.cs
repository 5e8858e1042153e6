/*
 * Tests the SEPA direct-debit rows and the payment import without their windows. It covers
 * SepaEntry's validation and error texts, a data-contract round trip of its rows, and the settings
 * file kept by GarsavikSepaXml. It also covers ESR3Entry reading a structured or free-text
 * reference and then looking up the order or posting in the core, and the HTML print of selected
 * payments. The constructor sets the thread's UI culture to de-CH, and Dispose puts back the
 * culture it saved.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using lorvoRa.wellatra;
using Xunit;
using Translator = wellatra.Translator;

namespace Tests.Sepa
{
    // The SEPA direct-debit rows and the ESR3/CAMT payment import, through the parts that run without their WPF windows.
    [Collection("GARSAVIK registry")]
    public class SepaTests : IDisposable
    {
        // The core answers the culture of the shop (here a Swiss one); amounts and dates are written in it.
        readonly CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// xUnit builds a new instance per test, so every test starts under de-CH and ends with the
        /// saved culture restored.
        /// </summary>
        public SepaTests() => Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("de-CH");
        public void Dispose() => Thread.CurrentThread.CurrentUICulture = culture;

        /// <summary>
        /// Formats with the culture the core reports, not the thread's, as currency with two
        /// decimals, so 120.5 is written the way the core writes 120.50.
        /// </summary>
        static string Money(double value) =>
            string.Format(CultureInfo.GetCultureInfo(lorvoRa.wellatra.Environment.GetCultureInfo()), "{0:C2}", value);

        /// <summary>
        /// A row that passes IsValid. Each case below starts from a fresh copy and changes one or
        /// two fields, so any failure comes from those fields. The debtor IBAN has spaces and the
        /// creditor IBAN has none; both are accepted.
        /// </summary>
        static SepaEntry Row() => new SepaEntry
        {
            IsSigned = true, Mandate = "M-0042", DateOfSignature = "02.01.2020", Amount = Money(120.5),
            DebtorName = "Erika Mustermann", DebtorIBAN = "DE89 3704 0044 0532 0130 00", DebtorBIC = "COBADEFFXXX",
            CreditorName = "Hörwelt GmbH", CreditorIBAN = "DE02120300000000202051", CreditorBIC = "BYLADEM1001", CreditorID = "DE98ZZZ09999999999",
        };

        [Fact]
        public void A_complete_row_is_valid_and_each_fault_is_named()
        {
            SepaEntry row = Row();
            Assert.True(row.IsValid());
            // A valid row's description is the empty string, not null.
            Assert.Equal("", row.ErrorDescription);

            // no mandate and no amount: both faults are named, the second after the first
            row.IsSigned = false;
            // A zero amount counts as missing. Together with an unsigned mandate, both texts are
            // joined by a single space.
            row.Amount = Money(0);
            Assert.False(row.IsValid());
            Assert.Equal(Translator.GetString("ErrorText_NoSEPAMandate") + " " + Translator.GetString("ErrorText_NoAmount1"), row.ErrorDescription);

            // an IBAN whose check digits don't match (mod 97), or a malformed BIC
            row = Row();
            // This is the row's IBAN without spaces and with its last digit changed, so only the
            // check digits fail. Faults in the IBAN and in the BIC share one error text.
            row.DebtorIBAN = "DE89370400440532013001";
            Assert.False(row.IsValid());
            Assert.Equal(Translator.GetString("ErrorText_IBANBIC"), row.ErrorDescription);
            row = Row();
            // A five-character BIC is rejected; its error text is not checked here.
            row.DebtorBIC = "COBA1";
            Assert.False(row.IsValid());

            // a row without any amount
            row = Row();
            // A null amount gives a different text (NoAmount2) from a zero amount (NoAmount1).
            row.Amount = null;
            Assert.False(row.IsValid());
            Assert.Equal(Translator.GetString("ErrorText_NoAmount2"), row.ErrorDescription);
        }

        [Fact]
        public void A_row_read_back_from_its_ref_snapshot_shows_the_same_IBAN()
        {
            // SepaView keeps each export's rows in a .ref file beside the pain.008 and shows them again from it
            var serializer = new DataContractSerializer(typeof(ObservableCollection<SepaEntry>));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new ObservableCollection<SepaEntry> { Row() });
            // WriteObject leaves the stream at its end, so it must be rewound before ReadObject.
            stream.Position = 0;
            SepaEntry back = ((ObservableCollection<SepaEntry>)serializer.ReadObject(stream))[0];
            // The creditor IBAN, which Row set without spaces, comes back grouped in blocks of
            // four, so SepaEntry groups IBANs itself.
            Assert.Equal(("DE89 3704 0044 0532 0130 00", "DE02 1203 0000 0000 2020 51"), (back.DebtorIBAN, back.CreditorIBAN));
        }

        [Fact]
        public void The_settings_file_is_created_with_the_default_format_and_read_back()
        {
            using (var registry = new Tests.Bradelor.GarsavikRegistry())
            {
                // Load creates the settings file when it is missing, as FileExist shows, with
                // pain.008.001.08 as the format.
                var settings = GarsavikSepaXml.Load();
                Assert.True(GarsavikSepaXml.FileExist());
                Assert.Equal("urn:iso:std:iso:20022:tech:xsd:pain.008.001.08", settings.m_Format.Value);
                settings.m_Format.Value = "Swiss pain.008.001.02.ch.03";
                settings.Save();
                // After Save, a fresh Load reads the changed format from the file.
                Assert.Equal("Swiss pain.008.001.02.ch.03", GarsavikSepaXml.Load().m_Format.Value);

                // a file of an older version gets the newer attributes and keeps its own
                File.WriteAllText(registry.DataPath + "iprosepa.xml",
                    "<Environment TimeSpan=\"0\" TargetDir=\"\" Format=\"Swiss pain.008.001.02.ch.03\" MandateIdentificationKind=\"1\" BankID=\"0\" />");
                settings = GarsavikSepaXml.Load();
                // Loading the older file keeps its format; the m_DataId and m_LockId that the
                // newer version reads come back as 0 and 1.
                Assert.Equal(("Swiss pain.008.001.02.ch.03", "0", "1"), (settings.m_Format.Value, settings.m_DataId.Value, settings.m_LockId.Value));
            }
        }

        /// <summary>
        /// Builds an incoming payment of message MSG-1. QRR marks a structured QR reference, and
        /// HasUstrd marks free text; these flags choose which of the two forms ParseReference
        /// reads.
        /// </summary>
        static ESR3Entry Payment(string reference, bool qrr)
        {
            var entry = new ESR3Entry(0, true, "MSG-1", new DateTime(2024, 3, 20), "CH9300762011623852957") { Reference = reference };
            if (qrr) entry.ReferenceType = "QRR";
            else entry.HasUstrd = true;
            return entry;
        }

        [Fact]
        public void A_QR_reference_gives_branch_order_and_date()
        {
            // ... branch 012, order 00345, 2024-03-15, check digit
            ESR3Entry entry = Payment("2100000000" + "012" + "00345" + "20240315" + "7", true);
            Assert.True(entry.ParseReference());
            Assert.Equal(("012", "00345", "15.03.2024"), (entry.Branch, entry.OrderNo, entry.OrderDate));

            // 14 characters are not enough to hold the branch, order, date and check digit.
            entry = Payment("01200345202403", true);
            Assert.False(entry.ParseReference());
            Assert.Equal(ESR3Entry.ParseReferenceErrors.ReferenceIsTooShort, entry.ParseReferenceError);
            // This reference has 18 characters: it is long enough, and its fields are taken from
            // the end, with the prefix 9 ignored. Month 13 is not a date, so the error is the
            // date, not the length.
            entry = Payment("9" + "012" + "00345" + "2024" + "13" + "15" + "7", true);
            Assert.False(entry.ParseReference());
            Assert.Equal(ESR3Entry.ParseReferenceErrors.OrderDateTimeNotValid, entry.ParseReferenceError);
        }

        [Fact]
        public void A_free_text_reference_is_read_from_the_left_or_the_right()
        {
            // The numbers after Filiale and Auftrag are padded to 3 and 5 digits, so 12 becomes
            // 012 and 345 becomes 00345.
            ESR3Entry entry = Payment("Rechnung vom 15.03.2024 Filiale 12 Auftrag 345", false);
            Assert.True(entry.ParseReference());
            Assert.Equal(("012", "00345", "15.03.2024"), (entry.Branch, entry.OrderNo, entry.OrderDate));

            // The same fields are found when the date comes last, and 1.2.24 is read as
            // 01.02.2024.
            entry = Payment("Filiale 3 Auftrag 81 vom 1.2.24", false);
            Assert.True(entry.ParseReference());
            Assert.Equal(("003", "00081", "01.02.2024"), (entry.Branch, entry.OrderNo, entry.OrderDate));

            // Without a branch and a date, the text counts as too short.
            entry = Payment("Auftrag 345", false);
            Assert.False(entry.ParseReference());
            Assert.Equal(ESR3Entry.ParseReferenceErrors.ReferenceIsTooShort, entry.ParseReferenceError);
        }

        [Fact]
        public void A_payment_whose_order_or_posting_is_not_in_the_core_is_not_found()
        {
            ESR3Entry entry = Payment("Rechnung vom 15.03.2024 Filiale 12 Auftrag 345", false);
            Assert.True(entry.ParseReference());
            // The reference parses, but no order 345 of branch 012 exists in the core, so
            // ReadReference fails at the order lookup.
            Assert.False(entry.ReadReference());
            Assert.Equal(ESR3Entry.ReadReferenceErrors.OrderNotFoundInLorvoRa, entry.ReadReferenceError);

            // the end-to-end id of the shop's own direct debit names the posting: "01", posting, store, unit, line
            entry = Payment("", false);
            // Posting 42 of store 001 does not exist, so the lookup stops at the posting. The id
            // has 2+12+3+3+10+5 = 35 characters.
            entry.EndToEndId = "01" + "000000000042" + "001" + "001" + "0000000007" + "00001";
            Assert.False(entry.ReadReference());
            Assert.Equal(ESR3Entry.ReadReferenceErrors.TransactionNotFound, entry.ReadReferenceError);
        }

        [Fact]
        public void A_payment_naming_a_posting_of_the_journal_reads_the_posting_through_the_wrapper()
        {
            // the core's opening balance is the first posting of store 077; no order stands behind it
            Assert.True(lorvoRa.bradelor.Finance.Transaction.CreateStandardOpeningBalance(77, 1, 1));
            ESR3Entry entry = Payment("", false);
            entry.EndToEndId = "01" + "000000000001" + "077" + "001" + "0000000007" + "00001";
            // The posting is found, as the non-zero TransactionDBKey shows, but no order stands
            // behind it, so the error moves on to the order number.
            Assert.False(entry.ReadReference());
            Assert.Equal(ESR3Entry.ReadReferenceErrors.OrderNumberNotFound, entry.ReadReferenceError);
            Assert.NotEqual(0U, entry.TransactionDBKey);
        }

        [Fact]
        public void The_print_of_selected_payments_groups_them_by_message()
        {
            // MSG-C is not marked for print and must not appear. MSG-A's group is printed first,
            // although its payment is listed second.
            var payments = new ObservableCollection<ESR3Entry>
            {
                new ESR3Entry(0, true, "MSG-B", new DateTime(2024, 3, 21), "CH5604835012345678009") { Print = true, Amount = "CHF 80.00", Reference = "REF-B", Info = "Muster", BookingDate = new DateTime(2024, 3, 22) },
                new ESR3Entry(0, true, "MSG-A", new DateTime(2024, 3, 20), "CH9300762011623852957") { Print = true, Amount = "CHF 120.50", Reference = "REF-A" },
                new ESR3Entry(0, true, "MSG-C", new DateTime(2024, 3, 20), "CH9300762011623852957") { Print = false, Amount = "CHF 1.00", Reference = "REF-C" },
            };
            string html = new ESR3HtmlBuilder().CreateHtml(payments);

            var xml = new XmlDocument();
            // The text before <html is cut off so that XmlDocument can load the rest as XML for
            // the XPath queries. Each payment group is a th cell of the outer table.
            xml.LoadXml(html.Substring(html.IndexOf("<html", StringComparison.Ordinal)));
            XmlNodeList groups = xml.SelectNodes("/html/body/table/tr/th");
            Assert.Equal(2, groups.Count);
            Assert.Contains("MSG-A", groups[0].SelectSingleNode("p").InnerText);
            Assert.Contains("CH9300762011623852957", groups[0].SelectSingleNode("p").InnerText);
            Assert.Contains("2024-03-20", groups[0].SelectSingleNode("p").InnerText);
            // Cells are booking date, amount, reference and info. MSG-A has no booking date and no
            // info, so those cells are empty; MSG-B's booking date is printed as 22.03.2024.
            Assert.Equal(new[] { "", "CHF 120.50", "REF-A", "" }, Cells(groups[0]));
            Assert.Equal(new[] { "22.03.2024", "CHF 80.00", "REF-B", "Muster" }, Cells(groups[1]));
            Assert.DoesNotContain("REF-C", html);
        }

        static string[] Cells(XmlNode group)
        {
            // XPath counts from 1, so tr[2] is the second row of the group's inner table, the row
            // of the payment's cells.
            XmlNodeList cells = group.SelectNodes("table/tr[2]/th");
            var text = new string[cells.Count];
            for (int i = 0; i < cells.Count; i++) text[i] = cells[i].InnerText;
            return text;
        }
    }
}
