/*
 * Builds a printable HTML page from ESR3 entries and returns it as a string. CreateHtml first
 * keeps the entries marked for printing and groups them into a SortedDictionary keyed by
 * HeaderData. It then hands that map to CreateContent, which builds the head (styles and title)
 * and the body: a page header with the print date and branch address, plus one outer table row per
 * group. Each group shows a paragraph with message id, creation date and IBAN, followed by an
 * inner table of booking rows. Labels come from Translator and branch details from Environment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml.Linq;
using wellatra;

namespace lorvoRa.wellatra
{
    class ESR3HtmlBuilder
    {
        class BranchInfo
        {
            public string Name { get; }
            public string Street { get; }
            public string PostalCode { get; }
            public string Location { get; }

            public BranchInfo(string name, string street, string postalCode, string location)
            {
                Name = name;
                Street = street;
                PostalCode = postalCode;
                Location = location;
            }
        }

        /// <summary>
        /// Group key for the sorted map. Ordering and key matching there rest only on MessageId, so
        /// entries with the same message id land in one group even if their creation time or IBAN
        /// differ. The Creation and IBAN shown are those of the first key added for that id.
        /// </summary>
        class HeaderData : IComparable<HeaderData>
        {
            public string MessageId { get; }
            public DateTime Creation { get; }
            public string IBAN { get; }

            public HeaderData(string messageId, DateTime creation, string iban)
            {
                MessageId = messageId;
                Creation = creation;
                IBAN = iban;
            }

            public int CompareTo(HeaderData other)
            {
                // Any instance sorts after null, following the IComparable convention.
                if (other == null)
                {
                    return 1;
                }
                return MessageId.CompareTo(other.MessageId);
            }
        }

        class ContentData
        {
            public string BookingDate { get; }
            public string Amount { get; }
            public string Reference { get; }
            public string Info { get; }

            public ContentData(string bookingDate, string amount, string reference, string info)
            {
                // Null fields become empty strings, so every cell gets text content.
                BookingDate = bookingDate ?? "";
                Amount = amount ?? "";
                Reference = reference ?? "";
                Info = info ?? "";
            }
        }

        /// <summary>
        /// The CSS attribute selectors target tables carrying the Table attribute with value
        /// Content, which CreateTableGroup sets on each inner table; the title text is translated.
        /// </summary>
        private XElement[] CreateHead()
        {
            return new XElement[] {
                new XElement("style", @"table, th, td {border: 1px solid black; border-collapse: collapse;}
                    *{box-sizing:border-box;font-size:14px;font-family:'Segoe UI'}
                    table{width:240mm;word-break:break-word} 
                    table[Table=""Content""] th:nth-child(1){width:120px} 
                    table[Table=""Content""] th:nth-child(2){width:80px}
                    table[Table=""Content""] th:nth-child(4){min-width:40px}"),
                new XElement("title", Translator.GetString("ESR3_Export_Print")),
            };
        }

        private XElement[] CreateTableHeader()
        {
            return new XElement[]
            {
                new XElement("th", Translator.GetString("ESR3_Export_BookingDate")),
                new XElement("th", Translator.GetString("ESR3_Export_Amount")),
                new XElement("th", Translator.GetString("ESR3_Export_Reference")),
                new XElement("th", Translator.GetString("ESR3_Export_Info")),
            };
        }

        private XElement[] CreateGroupContent(Collection<ContentData> data)
        {
            // One slot for the header row plus one per entry; three entries give an array of four
            // rows, with the header at index 0.
            XElement[] model = new XElement[data.Count + 1];
            model[0] = new XElement("tr", CreateTableHeader());

            int index = 1;
            foreach (var val in data)
            {
                // Cell order must match CreateTableHeader: booking date, amount, reference, info.
                XElement[] row = new XElement[4] 
                {
                    new XElement("th", val.BookingDate),
                    new XElement("th", val.Amount),
                    new XElement("th", val.Reference),
                    new XElement("th", val.Info),
                };
                model[index] = new XElement("tr", row);
                index++;
            }
            return model;
        }

        private XElement[] CreateTableGroup(KeyValuePair<HeaderData, Collection<ContentData>> data)
        {
            XElement[] model = new XElement[2];

            // Creation is printed as year-month-day. The translated strings receive the date and
            // the IBAN as argument {0} of string.Format.
            model[0] = new XElement("p",
                "Message Id: " + data.Key.MessageId,
                new XElement("br"),
                string.Format(Translator.GetString("ESR3_Export_CreateAt"), data.Key.Creation.ToString("yyyy-MM-dd")),
                new XElement("br"),
                string.Format(Translator.GetString("ESR3_Export_Account"), data.Key.IBAN));
            // The Table attribute lets the column widths from CreateHead apply to this inner table
            // only.
            model[1] = new XElement("table", CreateGroupContent(data.Value), new XAttribute("Table", "Content"));

            return model;
        }

        private XElement[] CreateTableContent(SortedDictionary<HeaderData, Collection<ContentData>> data)
        {
            // The map is enumerated in key order, so groups appear sorted by message id. Each
            // group is nested in its own row and cell of the outer table.
            XElement[] model = new XElement[data.Count];

            int index = 0;
            foreach (var val in data)
            {
                model[index] = new XElement("tr", new XElement("th", CreateTableGroup(val)));
                index++;
            }
            return model;
        }

        private string GetCurrentDateTimeString()
        {
            // Uses the local time of the machine running the export.
            return DateTime.Now.ToString("dd.MM.yyyy");
        }

        private BranchInfo GetBranchInfo()
        {
            return new BranchInfo(Environment.GetCurrentBranchName(), Environment.GetCurrentBranchStreet(), Environment.GetCurrentBranchPostalCode(), Environment.GetCurrentBranchLocation());
        }

        /// <summary>
        /// Builds three paragraphs: a translated caption, the print date, and the branch address,
        /// with postal code and location joined by a space on the last line.
        /// </summary>
        private XElement[] CreateHeader()
        {
            XElement[] model = new XElement[3];

            model[0] = new XElement("p", Translator.GetString("ESR3_Export_SelectedCamt"));
            model[1] = new XElement("p", string.Format(Translator.GetString("ESR3_Export_PrintedAt"), GetCurrentDateTimeString()));

            BranchInfo info = GetBranchInfo();

            model[2] = new XElement("p",
                info.Name,
                new XElement("br"),
                info.Street,
                new XElement("br"),
                info.PostalCode + " " + info.Location);

            return model;
        }

        private XElement[] CreateContent(SortedDictionary<HeaderData, Collection<ContentData>> data)
        {
            return new XElement[] {
            new XElement("head", CreateHead()),
            new XElement("body", new object[]
                { 
                    new XElement("header", CreateHeader()),
                    new XElement("table", CreateTableContent(data))
                })
            };
        }

        /// <summary>
        /// Appends a row to the group for key, creating that group's list the first time the key is
        /// seen. Lookup uses HeaderData.CompareTo, so matching is by message id alone.
        /// </summary>
        private void AddData(SortedDictionary<HeaderData, Collection<ContentData>> result, ESR3Entry val, string bookingDate, HeaderData key)
        {
            if (result.ContainsKey(key))
            {
                result[key].Add(new ContentData(bookingDate, val.Amount, val.Reference, val.Info));
            }
            else
            {
                Collection<ContentData> values = new Collection<ContentData>();
                values.Add(new ContentData(bookingDate, val.Amount, val.Reference, val.Info));
                result.Add(key, values);
            }
        }

        /// <summary>
        /// Skips entries whose Print flag is false. A missing booking date becomes an empty string;
        /// otherwise it is formatted as day.month.year. Source, SourceDateTime and OriginIBAN form
        /// the group key.
        /// </summary>
        private SortedDictionary<HeaderData, Collection<ContentData>> CollectionData(ObservableCollection<ESR3Entry> collection)
        {
            var result = new SortedDictionary<HeaderData, Collection<ContentData>>();
            foreach (var val in collection)
            {
                if (val.Print)
                {
                    string bookingDate = val.BookingDate.HasValue ? val.BookingDate.Value.ToString("dd.MM.yyyy") : "";
                    HeaderData key = new HeaderData(val.Source, val.SourceDateTime, val.OriginIBAN);

                    AddData(result, val, bookingDate, key);
                }
            }
            return result;
        }


        private string ReplaceSpecialChars(string val)
        {
            return val.Replace("&lt;", "<").Replace("&gt;", ">");
        }


        /// <summary>
        /// With no printable entries the page still has its head and header, and the outer table
        /// has no rows.
        /// </summary>
        public string CreateHtml(ObservableCollection<ESR3Entry> collection)
        {
            SortedDictionary<HeaderData, Collection<ContentData>> data = CollectionData(collection);
            
            // Declares ISO-8859-1 encoding and an HTML doctype before the root html element.
            var document = new XDocument(
              new XDeclaration("1.0", "iso-8859-1", "yes"),
              new XDocumentType("html", null, null, null),
              new XElement("html",
                 CreateContent(data)
              )
            );

            string result = document.ToString();
            return result;
        }



    }
}
