/*
 * Parses one semicolon-separated line of a DATEV booking file into display strings. Lines with 115
 * fields or fewer are kept whole as Header. Lines with exactly 116 fields are mapped by fixed
 * column position, with surrounding quotes trimmed. Lines with more than 116 fields set only
 * ImportLine.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using lorvoRa.welritra;

namespace lorvoRa.wellatra
{
    public class ImportDataItem
    {
        public ImportDataItem(string sLine)
        {
            ImportLine = sLine;
            // StringSplitOptions.None keeps empty fields, so the indices below stay aligned with
            // the file's columns.
            string[] items = sLine.Split(new string[] { ";" }, StringSplitOptions.None);

            // valid line contains more than 115 fields 
            if (items.Length <= 115)
            {
                // For header or short lines only ImportLine and Header are set, and every other
                // property stays null.
                Header = ImportLine;
                return;
            }

            // has len of 116
            if (items.Length == 116)
            {
                // deuschen Trenner ',' ersetzen
                if (items[0].Contains(','))
                {
                    // The separator is removed and the value divided by 100, so "1234,56" becomes
                    // 123456, then 1234.56, formatted as "1.234,56 €"; if column 0 has neither a
                    // comma nor a dot, Amount stays null.
                    double dAmountDec = double.Parse(items[0].Replace(",", "")) / 100;
                    Amount = string.Format(CultureInfo.GetCultureInfo("de-DE"), "{0:C}", dAmountDec);
                }

                // Same handling for a dot separator: "99.90" becomes 9990, then 99.9, shown as
                // "99,90 €".
                if (items[0].Contains('.'))
                {
                    double dAmountDec = double.Parse(items[0].Replace(".", "")) / 100;
                    Amount = string.Format(CultureInfo.GetCultureInfo("de-DE"), "{0:C}", dAmountDec);
                }

                DebitLabel = items[1].Trim('\"');

                Account = items[6].Trim('\"');
                ContraAccount = items[7].Trim('\"');

                Taxkey = items[8].Trim('\"');
                // Keys "0" to "9" get their translated label appended, as in "3 (label)"; any
                // other key is kept as read.
                switch (Taxkey)
                {
                    case "0": Taxkey += " (" + global::wellatra.Translator.GetString("DatevTaxkey0") + ")"; break;
                    case "1": Taxkey += " (" + global::wellatra.Translator.GetString("DatevTaxkey1") + ")"; break;
                    case "2": Taxkey += " (" + global::wellatra.Translator.GetString("DatevTaxkey2") + ")"; break;
                    case "3": Taxkey += " (" + global::wellatra.Translator.GetString("DatevTaxkey3") + ")"; break;
                    case "4": Taxkey += " (" + global::wellatra.Translator.GetString("DatevTaxkey4") + ")"; break;
                    case "5": Taxkey += " (" + global::wellatra.Translator.GetString("DatevTaxkey5") + ")"; break;
                    case "6": Taxkey += " (" + global::wellatra.Translator.GetString("DatevTaxkey6") + ")"; break;
                    case "7": Taxkey += " (" + global::wellatra.Translator.GetString("DatevTaxkey7") + ")"; break;
                    case "8": Taxkey += " (" + global::wellatra.Translator.GetString("DatevTaxkey8") + ")"; break;
                    case "9": Taxkey += " (" + global::wellatra.Translator.GetString("DatevTaxkey9") + ")"; break;
                    default: break;
                }

                InvoiceDate = items[9].Trim('\"');

                InvoiceNo = items[10].Trim('\"');

                InvoiceField = items[11].Trim('\"');

                Memo = items[13].Trim('\"');

                // The column is compared without trimming quotes, so only a bare 0 shows No and
                // every other value shows Yes.
                PostingLock = (items[14] == "0") ? global::wellatra.Translator.GetString("No") : global::wellatra.Translator.GetString("Yes");

                DatevCostCentre1 = items[36].Trim('\"');
                DatevCostCentre2 = items[37].Trim('\"');

                VATCode = items[39].Trim('\"');

                // Six name/content column pairs are read from the consecutive indices 47 to 58.
                Field48 = items[47].Trim('\"');
                Content48 = items[48].Trim('\"');

                Field49 = items[49].Trim('\"');
                Content49 = items[50].Trim('\"');

                Field50 = items[51].Trim('\"');
                Content50 = items[52].Trim('\"');

                Field51 = items[53].Trim('\"');
                Content51 = items[54].Trim('\"');

                Field52 = items[55].Trim('\"');
                Content52 = items[56].Trim('\"');

                Field53 = items[57].Trim('\"');
                Content53 = items[58].Trim('\"');

                Identification = items[86].Trim('\"');
                SepaRef = items[104].Trim('\"');
                // Same rule as PostingLock: only a bare 0 in column 113 gives No.
                Lock = (items[113] == "0") ? global::wellatra.Translator.GetString("No") : global::wellatra.Translator.GetString("Yes");



            }


        }

        /// <summary>
        /// The raw line, set for every input.
        /// </summary>
        public string ImportLine { get; set; }
        /// <summary>
        /// Non-null only for lines with 115 fields or fewer.
        /// </summary>
        public string Header { get; set; }
        public string Amount { get; set; }
        public string DebitLabel { get; set; }
        public string Account { get; set; }
        public string ContraAccount { get; set; }
        public string Taxkey { get; set; }
        public string InvoiceDate { get; set; }
        public string InvoiceNo { get; set; }
        public string InvoiceField { get; set; }
        public string Memo { get; set; }
        public string PostingLock { get; set; }
        public string VATCode { get; set; }
        public string Field48 { get; set; }
        public string Content48 { get; set; }
        public string Field49 { get; set; }
        public string Content49 { get; set; }
        public string Field50 { get; set; }
        public string Content50 { get; set; }
        public string Field51 { get; set; }
        public string Content51 { get; set; }
        public string Field52 { get; set; }
        public string Content52 { get; set; }
        public string Field53 { get; set; }
        public string Content53 { get; set; }

        public string DatevCostCentre1 { get; set; }
        public string DatevCostCentre2 { get; set; }

        public string SepaRef { get; set; }
        public string Lock { get; set; }
        public string Identification { get; set; }

    }
}
