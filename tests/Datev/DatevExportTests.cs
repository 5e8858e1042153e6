using System;
using System.Globalization;
using lorvoRa.wellatra;
using Xunit;

namespace Tests.Datev
{
    // The export's own path (scan, save, archive) rests on ChartOfAccounts, whose loading names WPF message boxes
    // and so cannot run under Mono; the DATEV booking line that SaveAsDatev writes is tested against the reader here.
    public class DatevExportTests
    {
        /// <summary>
        /// The reader gives the amount back as a German currency string, so the expected value is
        /// formatted the same way: 1234.56 shows a comma before the cents.
        /// </summary>
        static string Euro(decimal Amount) => string.Format(CultureInfo.GetCultureInfo("de-DE"), "{0:C}", (double)Amount);

        /// <summary>
        /// Both decimal symbols must read back to the same amount.
        /// </summary>
        [Theory]
        [InlineData(",")]
        [InlineData(".")]
        public void A_booking_line_is_read_back_by_ImportDataItem_with_its_accounts_and_amount(string DecimalSymbol)
        {
            var Sale = new ExportCtrl.Booking { Cents = 123456, Account = "1000", ContraAccount = "8400", Date = new DateTime(2026, 11, 3), Receipt = "4711", Memo = "Hörgerät \"links\"", CostCentre1 = "100", Customer = "Erika Muster", SepaRef = "2024017" };
            var Refund = new ExportCtrl.Booking { Cents = -5, Account = "1000", ContraAccount = "8300", Date = new DateTime(2026, 11, 30) };

            var Read = new ImportDataItem(Sale.Format(DecimalSymbol, true));
            Assert.Equal(Euro(1234.56m), Read.Amount);
            Assert.Equal("S", Read.DebitLabel);
            Assert.Equal("1000", Read.Account);
            Assert.Equal("8400", Read.ContraAccount);
            // Only day and month are kept, so 3 November reads as "0311".
            Assert.Equal("0311", Read.InvoiceDate);
            Assert.Equal("4711", Read.InvoiceNo);
            // The quotes inside the memo do not come back.
            Assert.Equal("Hörgerät links", Read.Memo);
            Assert.Equal("100", Read.DatevCostCentre1);
            Assert.Equal("Erika Muster", Read.Content48);
            Assert.Equal("2024017", Read.SepaRef);
            Assert.Null(Read.Header);

            // a negative amount is written unsigned on the credit side
            Read = new ImportDataItem(Refund.Format(DecimalSymbol, false));
            // Minus 5 cents reads back as 0.05, and only "H" carries the sign.
            Assert.Equal(Euro(0.05m), Read.Amount);
            Assert.Equal("H", Read.DebitLabel);
            Assert.Equal("8300", Read.ContraAccount);
        }
    }
}
