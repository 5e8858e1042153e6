/*
 * Builds an audit export package. Embedded reference documents are written to the working
 * directory, and an index.xml is generated that describes a 32-column journal table. That
 * index.xml is validated against the embedded DTD and then zipped with the tab-separated data file
 * into a System.IO.Packaging archive. TryCreatPackage drives the sequence CreateIndexXml,
 * ValidateIndexXml, CreatePackage, and the static Validated and ErrorMessage fields carry the
 * validation result from the event handler back to it. Each record line comes from
 * GetRecordAsFormatString, whose field order must match the VariableColumn order written into
 * index.xml. ConvertXmlTags and ConvertCsvText transliterate and strip characters for metadata and
 * data text.
 */
using System;
using System.Windows;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using System.IO;
using System.IO.Packaging;
using System.Text;
using Translator = wellatra.Translator;


namespace lorvoRa.wellatra
{

    /// <summary>
    /// Combines static helpers that build the export with an instance wrapper that owns the audit
    /// dialog. The static fields are shared by every caller of the static methods in the process.
    /// </summary>
    public class Gdpdu
    {
        /// <summary>
        /// First validation message of the current run. It is assigned only while Validated is
        /// still true, so later errors never overwrite it. It is not cleared between runs, but it
        /// is displayed only when Validated is false.
        /// </summary>
        private static string ErrorMessage;
        /// <summary>
        /// Validation outcome shared between ValidationHandler and TryCreatPackage. The handler can
        /// only set it to false, so TryCreatPackage sets it back to true before each run to keep an
        /// earlier failure from carrying over.
        /// </summary>
        private static bool Validated = true;

        /// <summary>
        /// Writes an embedded reference document to a file in the current directory and returns
        /// that file name: the XPS copy when AsXPS is true, the PDF otherwise. The resource name is
        /// the file name prefixed with wellatra.Resource., so renaming either constant also
        /// requires renaming the embedded resource.
        /// </summary>
        public static string GetAuditReference(bool AsXPS = false)
        {
            // The file is written under this bare name in the current directory; TryCreatPackage
            // writes the PDF under the same name.
            string sPdf = "gdpdu-15-09-2021.pdf";
            string sXps = "gdpdu-15-09x2021.xps";

            Stream pubFile;
            FileStream pubDataOut;

            // xps file -----------------------------------------------------------------------------------------------
            if (AsXPS)
            {
                pubFile = null;
                // GetManifestResourceStream returns null when no resource with this name is
                // embedded, and that case is handled below instead of throwing.
                pubFile = Assembly.GetExecutingAssembly().
                    GetManifestResourceStream("wellatra.Resource." + sXps);

                // datafile
                pubDataOut = File.Create(sXps);
                // File.Create has already created or truncated the output file, so an existing
                // file with this name is emptied before it is known whether the resource exists.
                if (pubFile != null)
                {
                    // Rewinding makes the copy start at the first byte of the resource, whatever
                    // the stream position was.
                    pubFile.Seek(0, SeekOrigin.Begin);
                    pubFile.CopyTo(pubDataOut);
                    pubDataOut.Close();
                }
                else
                {
                    // Without the resource the file is closed while still empty, leaving a
                    // zero-length file on disk.
                    pubDataOut.Close(); // empty page
                }

                // File.Create has just made the file, so this check succeeds in the normal case.
                // The name is therefore returned even when the resource was absent and the file is
                // empty.
                if (File.Exists(sXps))
                {
                    return sXps;
                }
                // An empty string tells the caller that no file is available.
                return string.Empty;
            }

            // pdf file -----------------------------------------------------------------------------------------------
            pubFile = null;
            // Same extraction as the XPS branch, for the PDF resource; reached only when AsXPS is
            // false.
            pubFile = Assembly.GetExecutingAssembly().
                GetManifestResourceStream("wellatra.Resource." + sPdf);

            // datafile
            pubDataOut = File.Create(sPdf);
            // The output file exists at this point whether or not the resource was found.
            if (pubFile != null)
            {
                pubFile.Seek(0, SeekOrigin.Begin);
                pubFile.CopyTo(pubDataOut);
                pubDataOut.Close();
            }
            else
            {
                // Missing resource: a zero-length PDF file is left behind.
                pubDataOut.Close(); // empty page
            }

            // As in the XPS branch, an empty file also passes this check and its name is returned.
            if (File.Exists(sPdf))
            {
                return sPdf;
            }
            return string.Empty;
        }

        /// <summary>
        /// Produces the archive sZipFile from the tab-separated data file sCsvFile. Returns true
        /// only after the package is written and the temporary files are removed, and false when
        /// index.xml fails DTD validation. The CSV name is used both as the Table URL inside
        /// index.xml and as the part name in the package, so the index points at the packaged file.
        /// For that reason it has to be a relative name. DateFrom and DateTo only fill the Validity
        /// range of the index.
        /// </summary>
        public static bool TryCreatPackage(string sCsvFile, DateTime DateFrom, DateTime DateTo, string sZipFile)
        {
            // offline file
            string sDtdRef = "gdpdu-01-09-2004.dtd";
            // Same PDF name as GetAuditReference uses, so both methods write to the same file in
            // the working directory.
            string sPdfRef = "gdpdu-15-09-2021.pdf";

            // Reset before validating, because the flag is static and ValidationHandler only ever
            // sets it to false.
            Validated = true;

            // offline files
            // -------------------------------------------------------------------------------------
            Stream pubFile = null;
            // The DTD has to be on disk before ValidateIndexXml runs. index.xml names it as its
            // system identifier, and the validating reader loads it from that file.
            pubFile = Assembly.GetExecutingAssembly().GetManifestResourceStream("wellatra.Resource." + sDtdRef);
            // File.Create overwrites any DTD left from an earlier run.
            FileStream pubDataOut = File.Create(sDtdRef);
            if (pubFile != null)
            {
                pubFile.Seek(0, SeekOrigin.Begin);
                // The handle is closed after copying, so the validating reader and CreatePackage
                // can open the file later.
                pubFile.CopyTo(pubDataOut);
                pubDataOut.Close();
            }
            else
            {
                // Without the resource the DTD file stays empty, so the reader has no element
                // declarations to check index.xml against.
                pubDataOut.Close(); // empty page
            }

            pubFile = null;
            // The PDF is extracted here so that CreatePackage can add it later. It is written
            // whether or not the module check in CreatePackage ends up including it.
            pubFile = Assembly.GetExecutingAssembly().GetManifestResourceStream("wellatra.Resource." + sPdfRef);
            pubDataOut = File.Create(sPdfRef);
            if (pubFile != null)
            {
                pubFile.Seek(0, SeekOrigin.Begin);
                pubFile.CopyTo(pubDataOut);
                pubDataOut.Close();
            }
            else
            {
                pubDataOut.Close(); // empty page
            }

            // index.xml must exist before it can be validated. Both steps use the fixed name
            // index.xml in the current directory.
            CreateIndexXml(sDtdRef, sCsvFile, DateFrom, DateTo);
            // ValidateIndexXml reports problems only through ValidationHandler, which updates
            // Validated and ErrorMessage.
            ValidateIndexXml();

            // The message box shows a translated failure text followed by the first validation
            // message only.
            if (!Validated)
            {
                MessageBox.Show(Translator.GetString("GDPdU_DTD_Failure") + " " + ErrorMessage, Translator.GetString("GDPdU_Export"));
            }

            // On failure CreatePackage is not called. The extracted DTD, the PDF, index.xml and
            // the CSV file all remain on disk.
            if (Validated)
            {
                // The result of CreatePackage is passed through unchanged, and exceptions from
                // file or package access propagate to the caller.
                return CreatePackage(sCsvFile, sZipFile, sDtdRef, sPdfRef);
            }
            return false;
        }

        /// <summary>
        /// Receives every validation event from the reader created in ValidateIndexXml, whatever
        /// its severity. Any event marks the run as failed. Only the first message is kept, because
        /// ErrorMessage is assigned only while Validated is still true.
        /// </summary>
        private static void ValidationHandler(object sender, ValidationEventArgs args)
        {
            if (Validated)
            {   // no previous error discovered
                ErrorMessage = args.Message;
            }
            Validated = false;
        }

        /// <summary>
        /// Writes the package to sZipfile and then deletes the input files. FileMode.Create
        /// replaces an existing package of the same name. Each part name is built from a relative
        /// URI, so sCsvRef, sDtdRef and sPdfRef must be relative file names, because CreatePartUri
        /// rejects absolute URIs. Returns true whenever no exception occurs.
        /// </summary>
        private static bool CreatePackage(string sCsvRef, string sZipfile, string sDtdRef, string sPdfRef)
        {
            // create and store audit package
            using (Package pubPackage = Package.Open(sZipfile, FileMode.Create))
            {
                // copy index.xml to package
                //-------------------------------------------------------------------------------------------
                PackagePart pPart = pubPackage.CreatePart(
                                       PackUriHelper.CreatePartUri(new Uri("index.xml", UriKind.Relative)),
                                       "text/xml",
                                       CompressionOption.Normal);
                //-------------------------------------------------------------------------------------------

                using (FileStream fileStream = new FileStream("index.xml", FileMode.Open, FileAccess.Read))
                {
                    // Part streams are filled with HelperFunctions.CopyStream. index.xml is read
                    // from the working directory, where CreateIndexXml saved it.
                    HelperFunctions.CopyStream(fileStream, pPart.GetStream());
                }

                // copy *.csv to package
                //-------------------------------------------------------------------------------------------
                PackagePart pPartCvs = pubPackage.CreatePart(
                                       PackUriHelper.CreatePartUri(new Uri(sCsvRef, UriKind.Relative)),
                                       "text/plain",
                                       CompressionOption.Normal);
                //-------------------------------------------------------------------------------------------

                using (FileStream fileStream = new FileStream(sCsvRef, FileMode.Open, FileAccess.Read))
                {
                    // The CSV is stored under its own name, the same string written into the Table
                    // URL of index.xml.
                    HelperFunctions.CopyStream(fileStream, pPartCvs.GetStream());
                }

                // copy *.dtd to package
                //-------------------------------------------------------------------------------------------
                PackagePart pPartDtd = pubPackage.CreatePart(
                                       PackUriHelper.CreatePartUri(new Uri(sDtdRef, UriKind.Relative)),
                                       "text/xml",
                                       CompressionOption.Normal);
                //-------------------------------------------------------------------------------------------

                using (FileStream fileStream = new FileStream(sDtdRef, FileMode.Open, FileAccess.Read))
                {
                    // Packaging the DTD lets a reader of the archive validate index.xml without
                    // outside files, since the DOCTYPE refers to the DTD by bare file name.
                    HelperFunctions.CopyStream(fileStream, pPartDtd.GetStream());
                }

                // copy *.pdf to package
                // required for standard audit and R+D (require that R+D-ledger user can see all options in standard audit)
                //-------------------------------------------------------------------------------------------
                if (Environment.IsModuleTrue(Environment.Module.StandardAudit) ||
                    Environment.IsModuleTrue(Environment.Module.ExtendedAudit) ||
                    Environment.IsRandD())
                {
                    // The PDF part is added only when the standard audit module, the extended
                    // audit module or the R+D mode is enabled. Otherwise the archive holds only
                    // index.xml, the CSV and the DTD.
                    PackagePart pPartPdf = pubPackage.CreatePart(
                                   PackUriHelper.CreatePartUri(new Uri(sPdfRef, UriKind.Relative)),
                                   "text/plain",
                                   CompressionOption.Normal);
                //-------------------------------------------------------------------------------------------

                    using (FileStream fileStream = new FileStream(sPdfRef, FileMode.Open, FileAccess.Read))
                    {
                        HelperFunctions.CopyStream(fileStream, pPartPdf.GetStream());
                    }
                }
            }

            // delete temporary index.xml & cvs & dtd & pdf-file
            File.Delete("index.xml");
            // The deletes run after the using block, so the package and all file streams are
            // already closed. The caller's CSV file is removed here and afterwards exists only
            // inside the package.
            File.Delete(sCsvRef);
            File.Delete(sDtdRef);
            // The PDF file is deleted even when it was not added to the package.
            File.Delete(sPdfRef);

            return true;
        }

        /// <summary>
        /// Builds index.xml with XmlDocument. The DataSet root holds Version, DataSupplier and
        /// Media, and Media holds one Table whose VariableLength section lists 32 VariableColumn
        /// entries. Element order follows the AppendChild calls, not the order of creation, and it
        /// has to fit the content model in the DTD, or ValidateIndexXml will report errors. The
        /// document is saved as index.xml in the working directory and then passed through
        /// ConvertToIDEA so the column delimiter becomes a tab reference.
        /// </summary>
        private static void CreateIndexXml(string sDtdRef, string sCsvFile, DateTime DateFrom, DateTime DateTo)
        {
            //-----------------------------------------------------------------------------------
            // create index.xml
            //-----------------------------------------------------------------------------------

            XmlDocument doc = new XmlDocument();

            // XML-declaration
            XmlNode declaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            // Declaration, DOCTYPE and root are appended in this order, which is the order in
            // which they appear in the saved file.
            doc.AppendChild(declaration);

            // DOCTYPE
            XmlDocumentType doctype = doc.CreateDocumentType("DataSet", null, sDtdRef, null);
            // Only a system identifier is given: the bare DTD file name, which is resolved
            // relative to index.xml during validation.
            doc.AppendChild(doctype);

            // DataSet
            XmlElement root = doc.CreateElement("DataSet");
            doc.AppendChild(root);

            // tags
            XmlElement eVersion = doc.CreateElement("Version");
            XmlElement eDataSupplier = doc.CreateElement("DataSupplier");
            XmlElement eDataSupplierName = doc.CreateElement("Name");
            XmlElement eDataSupplierLocation = doc.CreateElement("Location");
            XmlElement eDataSupplierComment = doc.CreateElement("Comment");
            XmlElement eMedia = doc.CreateElement("Media");
            XmlElement eMediaName = doc.CreateElement("Name");

            // Version, DataSupplier and Media are appended to the root in this order. Their
            // children are filled in afterwards, which does not change their position.
            root.AppendChild(eVersion);
            root.AppendChild(eDataSupplier);
            root.AppendChild(eMedia);

            // The version text embeds the software id; for example, an id of 42 gives 1.0.42.0.
            eVersion.AppendChild(doc.CreateTextNode("1.0." + Environment.GetSoftwareId() + ".0"));

            eDataSupplier.AppendChild(eDataSupplierName);
            eDataSupplier.AppendChild(eDataSupplierLocation);
            eDataSupplier.AppendChild(eDataSupplierComment);

            // Supplier name, location and comment pass through ConvertXmlTags without a length
            // limit, so umlauts are spelled out and special characters are removed before the text
            // reaches the XML.
            eDataSupplierName.AppendChild(doc.CreateTextNode(ConvertXmlTags(Environment.GetAuditUserName())));
            eDataSupplierLocation.AppendChild(doc.CreateTextNode(ConvertXmlTags(Environment.GetAuditLocation())));
            eDataSupplierComment.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("EPoS"))));

            eMedia.AppendChild(eMediaName);

            // The media name is a translated text, not the archive or CSV file name.
            eMediaName.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("File"))));

            // table
            XmlElement eTable = doc.CreateElement("Table");
            // These elements are created now but some are appended only further down, after
            // Validity, so creation order says nothing about their place in the file.
            XmlElement eTableUrl = doc.CreateElement("URL");
            XmlElement eTableName = doc.CreateElement("Name");
            XmlElement eTableDescription = doc.CreateElement("Description");
            XmlElement eTableDecimalSymbol = doc.CreateElement("DecimalSymbol");
            XmlElement eTableDigitGroupingSymbol = doc.CreateElement("DigitGroupingSymbol");
            XmlElement eTableTextEncapsulator = doc.CreateElement("TextEncapsulator");

            eMedia.AppendChild(eTable);

            // URL, Name and Description come first in Table. Validity, DecimalSymbol,
            // DigitGroupingSymbol and VariableLength are appended after them below.
            eTable.AppendChild(eTableUrl);
            eTable.AppendChild(eTableName);
            eTable.AppendChild(eTableDescription);

            // validity
            XmlElement eTableValidity = doc.CreateElement("Validity");
            XmlElement eTableValidityRange = doc.CreateElement("Range");
            XmlElement eTableValidityFormat = doc.CreateElement("Format");
            XmlElement eTableValidityFrom = doc.CreateElement("From");
            XmlElement eTableValidityTo = doc.CreateElement("To");

            // Validity holds a Range with From and To, followed by the Format text that describes
            // both dates.
            eTableValidity.AppendChild(eTableValidityRange);
            eTableValidity.AppendChild(eTableValidityFormat);
            eTableValidityRange.AppendChild(eTableValidityFrom);
            eTableValidityRange.AppendChild(eTableValidityTo);

            // Dates use a two-digit day and month and a four-digit year, so 5 March 2021 becomes
            // 05.03.2021, matching the DD.MM.YYYY format text below. Only the date part is used,
            // so any time of day on DateFrom or DateTo is ignored.
            eTableValidityFrom.AppendChild(doc.CreateTextNode(string.Format("{0:D2}.{1:D2}.{2:D4}", DateFrom.Day, DateFrom.Month, DateFrom.Year)));
            eTableValidityTo.AppendChild(doc.CreateTextNode(string.Format("{0:D2}.{1:D2}.{2:D4}", DateTo.Day, DateTo.Month, DateTo.Year)));
            eTableValidityFormat.AppendChild(doc.CreateTextNode("DD.MM.YYYY"));

            // table
            eTable.AppendChild(eTableValidity);
            // Validity was appended just before these two, so the order in Table is Description,
            // Validity, DecimalSymbol, DigitGroupingSymbol. Their texts are set a few lines down.
            eTable.AppendChild(eTableDecimalSymbol);
            eTable.AppendChild(eTableDigitGroupingSymbol);

            // The URL is the CSV name unchanged and not passed through ConvertXmlTags, so it stays
            // identical to the part name used in CreatePackage.
            eTableUrl.AppendChild(doc.CreateTextNode(sCsvFile));
            eTableName.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("Journal"))));
            eTableDescription.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("Postings"))));

            // A comma is declared as the decimal symbol for the table, with no digit grouping
            // character, as in 1234,50.
            eTableDecimalSymbol.AppendChild(doc.CreateTextNode(","));
            // The element is written with empty content, meaning no grouping character is
            // declared.
            eTableDigitGroupingSymbol.AppendChild(doc.CreateTextNode(""));

            XmlElement eTableVariableLength = doc.CreateElement("VariableLength");
            // VariableLength is appended last in Table and holds the delimiter, the text
            // encapsulator and all column definitions.
            eTable.AppendChild(eTableVariableLength);

            XmlElement eColumnDelimiter = doc.CreateElement("ColumnDelimiter");
            // XmlDocument escapes the text &#9 to &amp;#9 when saving. ConvertToIDEA later turns
            // that into the character reference &#9;, so a parser reads the delimiter as a tab,
            // the separator GetRecordAsFormatString writes between fields.
            eColumnDelimiter.AppendChild(doc.CreateTextNode("&#9"));
            eTableVariableLength.AppendChild(eColumnDelimiter);
            // TextEncapsulator is left without content, so no quote character is declared.
            eTableVariableLength.AppendChild(eTableTextEncapsulator);
            // -----------------------------------------------------------------------------------

            // Column 1
            XmlElement eColumn1 = doc.CreateElement("VariableColumn");
            // Every column follows the same pattern: a VariableColumn with Name, Description and a
            // type element, appended to VariableLength in the order the fields appear in each
            // record line. Column 1 corresponds to the first field written by
            // GetRecordAsFormatString, the patient id.
            XmlElement eColumn1Name = doc.CreateElement("Name");
            XmlElement eColumn1Description = doc.CreateElement("Description");
            XmlElement eColumn1Text = doc.CreateElement("AlphaNumeric");
            // Appending to VariableLength after TextEncapsulator places all columns behind the
            // delimiter settings.
            eTableVariableLength.AppendChild(eColumn1);
            eColumn1.AppendChild(eColumn1Name);
            eColumn1.AppendChild(eColumn1Description);
            eColumn1.AppendChild(eColumn1Text);

            // Column names go through ConvertXmlTags with a limit of 20 and the column flag.
            // Spaces and punctuation are removed, the text is cut to 20 characters and then
            // upper-cased, so Patient Id becomes PATIENTID.
            eColumn1Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_PatientId_Column"), 20, true)));
            // Descriptions use ConvertXmlTags with its defaults: umlauts are spelled out and
            // special characters removed, while case and spaces are kept and there is no length
            // limit.
            eColumn1Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_PatientId"))));

            // Column 2
            XmlElement eColumn2 = doc.CreateElement("VariableColumn");
            XmlElement eColumn2Name = doc.CreateElement("Name");
            XmlElement eColumn2Description = doc.CreateElement("Description");
            XmlElement eColumn2Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn2);
            eColumn2.AppendChild(eColumn2Name);
            eColumn2.AppendChild(eColumn2Description);
            eColumn2.AppendChild(eColumn2Text);

            eColumn2Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_PatientLastName_Column"), 20, true)));
            eColumn2Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_PatientLastName"))));

            // Column 3
            XmlElement eColumn3 = doc.CreateElement("VariableColumn");
            XmlElement eColumn3Name = doc.CreateElement("Name");
            XmlElement eColumn3Description = doc.CreateElement("Description");
            XmlElement eColumn3Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn3);
            eColumn3.AppendChild(eColumn3Name);
            eColumn3.AppendChild(eColumn3Description);
            eColumn3.AppendChild(eColumn3Text);

            eColumn3Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_PatientFirstName_Column"), 20, true)));
            eColumn3Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_PatientFirstName"))));

            // Column 4
            XmlElement eColumn4 = doc.CreateElement("VariableColumn");
            // Columns 4 to 12 repeat the AlphaNumeric pattern for the store, cash desk, cashier,
            // order and status fields, in the same order in which the record builder writes them.
            XmlElement eColumn4Name = doc.CreateElement("Name");
            XmlElement eColumn4Description = doc.CreateElement("Description");
            XmlElement eColumn4Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn4);
            eColumn4.AppendChild(eColumn4Name);
            eColumn4.AppendChild(eColumn4Description);
            eColumn4.AppendChild(eColumn4Text);

            eColumn4Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_StoreId_Column"), 20, true)));
            eColumn4Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_StoreId"))));

            // Column 5
            XmlElement eColumn5 = doc.CreateElement("VariableColumn");
            XmlElement eColumn5Name = doc.CreateElement("Name");
            XmlElement eColumn5Description = doc.CreateElement("Description");
            XmlElement eColumn5Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn5);
            eColumn5.AppendChild(eColumn5Name);
            eColumn5.AppendChild(eColumn5Description);
            eColumn5.AppendChild(eColumn5Text);

            eColumn5Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Store_Column"), 20, true)));
            eColumn5Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Store"))));

            // Column 6
            XmlElement eColumn6 = doc.CreateElement("VariableColumn");
            XmlElement eColumn6Name = doc.CreateElement("Name");
            XmlElement eColumn6Description = doc.CreateElement("Description");
            XmlElement eColumn6Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn6);
            eColumn6.AppendChild(eColumn6Name);
            eColumn6.AppendChild(eColumn6Description);
            eColumn6.AppendChild(eColumn6Text);

            eColumn6Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_CashDeskId_Column"), 20, true)));
            eColumn6Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_CashDeskId"))));

            // Column 7
            XmlElement eColumn7 = doc.CreateElement("VariableColumn");
            XmlElement eColumn7Name = doc.CreateElement("Name");
            XmlElement eColumn7Description = doc.CreateElement("Description");
            XmlElement eColumn7Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn7);
            eColumn7.AppendChild(eColumn7Name);
            eColumn7.AppendChild(eColumn7Description);
            eColumn7.AppendChild(eColumn7Text);

            eColumn7Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_CashDesk_Column"), 20, true)));
            eColumn7Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_CashDesk"))));

            // Column 8
            XmlElement eColumn8 = doc.CreateElement("VariableColumn");
            XmlElement eColumn8Name = doc.CreateElement("Name");
            XmlElement eColumn8Description = doc.CreateElement("Description");
            XmlElement eColumn8Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn8);
            eColumn8.AppendChild(eColumn8Name);
            eColumn8.AppendChild(eColumn8Description);
            eColumn8.AppendChild(eColumn8Text);

            eColumn8Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_CashierId_Column"), 20, true)));
            eColumn8Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_CashierId"))));

            // Column 9
            XmlElement eColumn9 = doc.CreateElement("VariableColumn");
            XmlElement eColumn9Name = doc.CreateElement("Name");
            XmlElement eColumn9Description = doc.CreateElement("Description");
            XmlElement eColumn9Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn9);
            eColumn9.AppendChild(eColumn9Name);
            eColumn9.AppendChild(eColumn9Description);
            eColumn9.AppendChild(eColumn9Text);

            eColumn9Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_CashierLastName_Column"), 20, true)));
            eColumn9Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_CashierLastName"))));

            // Column 10
            XmlElement eColumn10 = doc.CreateElement("VariableColumn");
            XmlElement eColumn10Name = doc.CreateElement("Name");
            XmlElement eColumn10Description = doc.CreateElement("Description");
            XmlElement eColumn10Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn10);
            eColumn10.AppendChild(eColumn10Name);
            eColumn10.AppendChild(eColumn10Description);
            eColumn10.AppendChild(eColumn10Text);

            eColumn10Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_CashierFirstName_Column"), 20, true)));
            eColumn10Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_CashierFirstName"))));

            // Column 11
            XmlElement eColumn11 = doc.CreateElement("VariableColumn");
            XmlElement eColumn11Name = doc.CreateElement("Name");
            XmlElement eColumn11Description = doc.CreateElement("Description");
            XmlElement eColumn11Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn11);
            eColumn11.AppendChild(eColumn11Name);
            eColumn11.AppendChild(eColumn11Description);
            eColumn11.AppendChild(eColumn11Text);

            eColumn11Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Order_Column"), 20, true)));
            eColumn11Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Order"))));

            // Column 12
            XmlElement eColumn12 = doc.CreateElement("VariableColumn");
            XmlElement eColumn12Name = doc.CreateElement("Name");
            XmlElement eColumn12Description = doc.CreateElement("Description");
            XmlElement eColumn12Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn12);
            eColumn12.AppendChild(eColumn12Name);
            eColumn12.AppendChild(eColumn12Description);
            eColumn12.AppendChild(eColumn12Text);

            eColumn12Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Status_Column"), 20, true)));
            eColumn12Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_OrderStatus"))));

            // Column 13
            XmlElement eColumn13 = doc.CreateElement("VariableColumn");
            XmlElement eColumn13Name = doc.CreateElement("Name");
            XmlElement eColumn13Description = doc.CreateElement("Description");
            // Column 13 switches the type element to Numeric. Columns 14 to 16, 29 and 31 are
            // Numeric too, column 17 is a Date, and all other columns are AlphaNumeric.
            XmlElement eColumn13Numeric = doc.CreateElement("Numeric");
            eTableVariableLength.AppendChild(eColumn13);
            eColumn13.AppendChild(eColumn13Name);
            eColumn13.AppendChild(eColumn13Description);
            eColumn13.AppendChild(eColumn13Numeric);

            eColumn13Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountingPeriod_Column"), 20, true)));
            eColumn13Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountingPeriod"))));

            // Column 14
            XmlElement eColumn14 = doc.CreateElement("VariableColumn");
            XmlElement eColumn14Name = doc.CreateElement("Name");
            XmlElement eColumn14Description = doc.CreateElement("Description");
            XmlElement eColumn14Text = doc.CreateElement("Numeric");
            eTableVariableLength.AppendChild(eColumn14);
            eColumn14.AppendChild(eColumn14Name);
            eColumn14.AppendChild(eColumn14Description);
            eColumn14.AppendChild(eColumn14Text);

            // Posting id, posting index and balance id are Numeric columns. The posting id field
            // can be empty when GetRecordAsFormatString is called with bSafe false.
            eColumn14Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_PostingId_Column"), 20, true)));
            eColumn14Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_PostingId"))));

            // Column 15
            XmlElement eColumn15 = doc.CreateElement("VariableColumn");
            XmlElement eColumn15Name = doc.CreateElement("Name");
            XmlElement eColumn15Description = doc.CreateElement("Description");
            XmlElement eColumn15Text = doc.CreateElement("Numeric");
            eTableVariableLength.AppendChild(eColumn15);
            eColumn15.AppendChild(eColumn15Name);
            eColumn15.AppendChild(eColumn15Description);
            eColumn15.AppendChild(eColumn15Text);

            eColumn15Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_PostingIndex_Column"), 20, true)));
            eColumn15Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_PostingIndex"))));

            // Column 16
            XmlElement eColumn16 = doc.CreateElement("VariableColumn");
            XmlElement eColumn16Name = doc.CreateElement("Name");
            XmlElement eColumn16Description = doc.CreateElement("Description");
            XmlElement eColumn16Text = doc.CreateElement("Numeric");
            eTableVariableLength.AppendChild(eColumn16);
            eColumn16.AppendChild(eColumn16Name);
            eColumn16.AppendChild(eColumn16Description);
            eColumn16.AppendChild(eColumn16Text);

            eColumn16Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_BalanceId_Column"), 20, true)));
            eColumn16Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_BalanceId"))));

            // Column 17
            XmlElement eColumn17 = doc.CreateElement("VariableColumn");
            XmlElement eColumn17Name = doc.CreateElement("Name");
            XmlElement eColumn17Description = doc.CreateElement("Description");
            // Column 17 uses a Date element instead of AlphaNumeric or Numeric. The record builder
            // writes DateTimeStamp with dd.MM.yyyy to match its format.
            XmlElement eColumn17Date = doc.CreateElement("Date");
            eTableVariableLength.AppendChild(eColumn17);
            eColumn17.AppendChild(eColumn17Name);
            eColumn17.AppendChild(eColumn17Description);
            eColumn17.AppendChild(eColumn17Date);

            // Format is nested inside Date, not placed directly under VariableColumn.
            XmlElement eColumn17DateFormat = doc.CreateElement("Format");
            eColumn17Date.AppendChild(eColumn17DateFormat);

            eColumn17DateFormat.AppendChild(doc.CreateTextNode("DD.MM.YYYY"));
            // The Name and Description texts are set after the Format text, but the elements
            // themselves were appended earlier, so the column's child order is Name, Description,
            // Date.
            eColumn17Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_EntryDate_Column"), 20, true)));
            eColumn17Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_TransactionDate"))));

            // Column 18
            XmlElement eColumn18 = doc.CreateElement("VariableColumn");
            XmlElement eColumn18Name = doc.CreateElement("Name");
            XmlElement eColumn18Description = doc.CreateElement("Description");
            // The entry time is an AlphaNumeric column. Its field is written as HH:mm:ss from the
            // same DateTimeStamp as column 17.
            XmlElement eColumn18Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn18);
            eColumn18.AppendChild(eColumn18Name);
            eColumn18.AppendChild(eColumn18Description);
            eColumn18.AppendChild(eColumn18Text);

            eColumn18Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_EntryTime_Column"), 20, true)));
            eColumn18Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_TransactionTime"))));

            // Column 19
            XmlElement eColumn19 = doc.CreateElement("VariableColumn");
            XmlElement eColumn19Name = doc.CreateElement("Name");
            XmlElement eColumn19Description = doc.CreateElement("Description");
            XmlElement eColumn19Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn19);
            eColumn19.AppendChild(eColumn19Name);
            eColumn19.AppendChild(eColumn19Description);
            eColumn19.AppendChild(eColumn19Text);

            eColumn19Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Account_Column"), 20, true)));
            eColumn19Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Account"))));

            // Column 20
            XmlElement eColumn20 = doc.CreateElement("VariableColumn");
            XmlElement eColumn20Name = doc.CreateElement("Name");
            XmlElement eColumn20Description = doc.CreateElement("Description");
            XmlElement eColumn20Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn20);
            eColumn20.AppendChild(eColumn20Name);
            eColumn20.AppendChild(eColumn20Description);
            eColumn20.AppendChild(eColumn20Text);

            eColumn20Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Designation_Column"), 20, true)));
            eColumn20Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Designation"))));

            // Column 21
            XmlElement eColumn21 = doc.CreateElement("VariableColumn");
            XmlElement eColumn21Name = doc.CreateElement("Name");
            XmlElement eColumn21Description = doc.CreateElement("Description");
            XmlElement eColumn21Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn21);
            eColumn21.AppendChild(eColumn21Name);
            eColumn21.AppendChild(eColumn21Description);
            eColumn21.AppendChild(eColumn21Text);

            eColumn21Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountSide_Column"), 20, true)));
            eColumn21Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountSide"))));

            // Column 22
            XmlElement eColumn22 = doc.CreateElement("VariableColumn");
            XmlElement eColumn22Name = doc.CreateElement("Name");
            XmlElement eColumn22Description = doc.CreateElement("Description");
            XmlElement eColumn22Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn22);
            eColumn22.AppendChild(eColumn22Name);
            eColumn22.AppendChild(eColumn22Description);
            eColumn22.AppendChild(eColumn22Text);

            eColumn22Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountType_Column"), 20, true)));
            eColumn22Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountType"))));

            // Column 23
            XmlElement eColumn23 = doc.CreateElement("VariableColumn");
            XmlElement eColumn23Name = doc.CreateElement("Name");
            XmlElement eColumn23Description = doc.CreateElement("Description");
            XmlElement eColumn23Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn23);
            eColumn23.AppendChild(eColumn23Name);
            eColumn23.AppendChild(eColumn23Description);
            eColumn23.AppendChild(eColumn23Text);

            eColumn23Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountId_Column"), 20, true)));
            eColumn23Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountId"))));

            // Column 24
            XmlElement eColumn24 = doc.CreateElement("VariableColumn");
            XmlElement eColumn24Name = doc.CreateElement("Name");
            XmlElement eColumn24Description = doc.CreateElement("Description");
            XmlElement eColumn24Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn24);
            eColumn24.AppendChild(eColumn24Name);
            eColumn24.AppendChild(eColumn24Description);
            eColumn24.AppendChild(eColumn24Text);

            // Columns 24 to 28 mirror columns 19 to 23 for the contra account, in the same order
            // in which the record writes the Contra fields.
            eColumn24Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_ContraAccount_Column"), 20, true)));
            eColumn24Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_ContraAccount"))));

            // Column 25
            XmlElement eColumn25 = doc.CreateElement("VariableColumn");
            XmlElement eColumn25Name = doc.CreateElement("Name");
            XmlElement eColumn25Description = doc.CreateElement("Description");
            XmlElement eColumn25Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn25);
            eColumn25.AppendChild(eColumn25Name);
            eColumn25.AppendChild(eColumn25Description);
            eColumn25.AppendChild(eColumn25Text);

            eColumn25Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_DesignationCA_Column"), 20, true)));
            eColumn25Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_DesignationCA"))));

            // Column 26
            XmlElement eColumn26 = doc.CreateElement("VariableColumn");
            XmlElement eColumn26Name = doc.CreateElement("Name");
            XmlElement eColumn26Description = doc.CreateElement("Description");
            XmlElement eColumn26Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn26);
            eColumn26.AppendChild(eColumn26Name);
            eColumn26.AppendChild(eColumn26Description);
            eColumn26.AppendChild(eColumn26Text);

            eColumn26Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountSideCA_Column"), 20, true)));
            eColumn26Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountSideCA"))));

            // Column 27
            XmlElement eColumn27 = doc.CreateElement("VariableColumn");
            XmlElement eColumn27Name = doc.CreateElement("Name");
            XmlElement eColumn27Description = doc.CreateElement("Description");
            XmlElement eColumn27Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn27);
            eColumn27.AppendChild(eColumn27Name);
            eColumn27.AppendChild(eColumn27Description);
            eColumn27.AppendChild(eColumn27Text);

            eColumn27Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountTypeCA_Column"), 20, true)));
            eColumn27Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_AccountTypeCA"))));

            // Column 28
            XmlElement eColumn28 = doc.CreateElement("VariableColumn");
            XmlElement eColumn28Name = doc.CreateElement("Name");
            XmlElement eColumn28Description = doc.CreateElement("Description");
            XmlElement eColumn28Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn28);
            eColumn28.AppendChild(eColumn28Name);
            eColumn28.AppendChild(eColumn28Description);
            eColumn28.AppendChild(eColumn28Text);

            eColumn28Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_ContraAccountId_Column"), 20, true)));
            eColumn28Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_ContraAccountId"))));

            // Column 29
            XmlElement eColumn29 = doc.CreateElement("VariableColumn");
            XmlElement eColumn29Name = doc.CreateElement("Name");
            XmlElement eColumn29Description = doc.CreateElement("Description");
            // Amount is Numeric and is the only column with an Accuracy element.
            XmlElement eColumn29Text = doc.CreateElement("Numeric");
            eTableVariableLength.AppendChild(eColumn29);
            eColumn29.AppendChild(eColumn29Name);
            eColumn29.AppendChild(eColumn29Description);
            eColumn29.AppendChild(eColumn29Text);

            eColumn29Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Amount_Column"), 20, true)));
            eColumn29Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Amount"))));

            // Accuracy 2 declares two decimal places after the comma set as DecimalSymbol, as in
            // 19,99.
            XmlElement eColumn29Accuracy = doc.CreateElement("Accuracy");
            eColumn29Accuracy.AppendChild(doc.CreateTextNode("2"));
            eColumn29Text.AppendChild(eColumn29Accuracy);

            // Column 30
            XmlElement eColumn30 = doc.CreateElement("VariableColumn");
            XmlElement eColumn30Name = doc.CreateElement("Name");
            XmlElement eColumn30Description = doc.CreateElement("Description");
            // The tax rate is declared AlphaNumeric, unlike the amount and quantity columns on
            // either side of it.
            XmlElement eColumn30Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn30);
            eColumn30.AppendChild(eColumn30Name);
            eColumn30.AppendChild(eColumn30Description);
            eColumn30.AppendChild(eColumn30Text);

            eColumn30Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_TaxRate_Column"), 20, true)));
            eColumn30Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_TaxRate"))));

            // Column 31
            XmlElement eColumn31 = doc.CreateElement("VariableColumn");
            XmlElement eColumn31Name = doc.CreateElement("Name");
            XmlElement eColumn31Description = doc.CreateElement("Description");
            // Quantity is Numeric without an Accuracy element.
            XmlElement eColumn31Text = doc.CreateElement("Numeric");
            eTableVariableLength.AppendChild(eColumn31);
            eColumn31.AppendChild(eColumn31Name);
            eColumn31.AppendChild(eColumn31Description);
            eColumn31.AppendChild(eColumn31Text);

            eColumn31Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Quantity_Column"), 20, true)));
            eColumn31Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Quantity"))));

            // Column 32
            XmlElement eColumn32 = doc.CreateElement("VariableColumn");
            XmlElement eColumn32Name = doc.CreateElement("Name");
            XmlElement eColumn32Description = doc.CreateElement("Description");
            XmlElement eColumn32Text = doc.CreateElement("AlphaNumeric");
            eTableVariableLength.AppendChild(eColumn32);
            eColumn32.AppendChild(eColumn32Name);
            eColumn32.AppendChild(eColumn32Description);
            eColumn32.AppendChild(eColumn32Text);

            // Memo is the last column. It corresponds to the final field of each record line,
            // which has no trailing tab.
            eColumn32Name.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Memo_Column"), 20, true)));
            eColumn32Description.AppendChild(doc.CreateTextNode(ConvertXmlTags(Translator.GetString("GDPdU_Memo"))));

            // Saved with the UTF-8 declaration created at the top. The path is relative, so the
            // file lands in the current working directory and replaces any earlier index.xml.
            doc.Save("index.xml");

            // Must run after Save, because it rewrites the saved file text, not the in-memory
            // document.
            ConvertToIDEA("index.xml");
        }

        /// <summary>
        /// Rewrites the file at sXml so that every &amp;amp;#9 becomes the character reference
        /// &amp;#9;. CreateIndexXml relies on this to turn its escaped delimiter text into a tab.
        /// The whole file is read into memory and written back.
        /// </summary>
        public static void ConvertToIDEA(string sXml)
        {
            // replace &amp;#9 by &#9;
            string fileTxt = File.ReadAllText(sXml);
            fileTxt = fileTxt.Replace("&amp;#9", "&#9;");
            File.WriteAllText(sXml, fileTxt);
        }

        /// <summary>
        /// Inverse of ConvertToIDEA: each &amp;#9; becomes &amp;amp;#9 again, so an XmlDocument
        /// loading the file sees the literal text &amp;#9 instead of a tab. Any other &amp;#9; in
        /// the file is changed as well.
        /// </summary>
        public static void ConvertFromIDEA(string sXml)
        {
            // replace &#9; by &amp;#9
            string fileTxt = File.ReadAllText(sXml);
            fileTxt = fileTxt.Replace("&#9;", "&amp;#9");
            File.WriteAllText(sXml, fileTxt);
        }

        /// <summary>
        /// Parses index.xml with a DTD-validating reader and discards the content; reading to the
        /// end is what triggers validation. Validity problems reach the caller only through
        /// ValidationHandler. Well-formedness errors throw XmlException out of Read instead.
        /// </summary>
        private static void ValidateIndexXml()
        {
            // validate index.xml
            XmlReaderSettings settings = new XmlReaderSettings();
            // DtdProcessing.Parse is required because the XmlReaderSettings default prohibits a
            // DOCTYPE, and Read would throw on it.
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.ValidationType = ValidationType.DTD;
            // The resolver loads the external DTD named in the DOCTYPE, relative to index.xml,
            // which is the file extracted by TryCreatPackage.
            settings.XmlResolver = new XmlUrlResolver();
            settings.ValidationEventHandler += new ValidationEventHandler(ValidationHandler);

            // Created from the relative path, so it reads the index.xml just written in the
            // current directory.
            XmlReader reader = XmlReader.Create("index.xml", settings);

            while (reader.Read()) ;

            // Closing releases the file handle, so CreatePackage can open index.xml and later
            // delete it.
            reader.Close();
        }

        /// <summary>
        /// Turns free text into the form used in index.xml. German umlauts and ß are spelled out,
        /// acute and grave vowels lose their accents, and a set of special characters is deleted.
        /// With bColumnDescription the text also loses spaces and punctuation and is upper-cased. A
        /// non-negative MaxLength cuts the cleaned text to that many characters; the default of -1
        /// means no limit.
        /// </summary>
        public static string ConvertXmlTags(string sOriginalText, int MaxLength = -1, bool bColumnDescription = false)
        {
            StringBuilder strText = new StringBuilder(sOriginalText);
            // Umlaut-conversion
            strText.Replace("Ä", "AE");
            strText.Replace("Ö", "OE");
            strText.Replace("Ü", "UE");
            strText.Replace("ä", "ae");
            strText.Replace("ö", "oe");
            strText.Replace("ü", "ue");
            strText.Replace("ß", "ss");

            // conversion, because of codepage-error of IDEA after import
            strText.Replace("Á", "A");
            strText.Replace("À", "A");
            strText.Replace("á", "a");
            strText.Replace("à", "a");

            strText.Replace("Í", "I");
            strText.Replace("Ì", "I");
            strText.Replace("í", "i");
            strText.Replace("ì", "i");

            strText.Replace("Ó", "O");
            strText.Replace("Ò", "O");
            strText.Replace("ó", "o");
            strText.Replace("ò", "o");

            strText.Replace("Ú", "U");
            strText.Replace("Ù", "U");
            strText.Replace("ú", "u");
            strText.Replace("ù", "u");

            strText.Replace("É", "E");
            strText.Replace("È", "E");
            strText.Replace("é", "e");
            strText.Replace("è", "e");

            strText.Replace("Ë", "e");
            strText.Replace("ë", "e");

            // remove special characters
            strText.Replace('"', '@');
            strText.Replace("@", null);
            strText.Replace("*", null);
            strText.Replace("$", null);
            strText.Replace("%", null);
            strText.Replace("#", null);
            strText.Replace("!", null);
            strText.Replace("=", null);
            strText.Replace("^", null);
            strText.Replace("~", null);
            strText.Replace("[", null);
            strText.Replace("]", null);
            strText.Replace("{", null);
            strText.Replace("}", null);
            strText.Replace("'", null);
            strText.Replace("&", null);
            strText.Replace("<", null);
            strText.Replace(">", null);
            // Only a pair of slashes is deleted; a single slash remains.
            strText.Replace("//", null);
            strText.Replace("\\", null);
            strText.Replace("|", null);
            strText.Replace("#", null);
            strText.Replace("§", null);
            strText.Replace("$", null);

            if (bColumnDescription)
            {
                // Column names also lose spaces and punctuation, so Patient Last Name becomes
                // PatientLastName before upper-casing.
                strText.Replace(" ", null);
                strText.Replace(".", null);
                strText.Replace("-", null);
                strText.Replace("+", null);
                strText.Replace("!", null);
                strText.Replace("?", null);
                strText.Replace("(", null);
                strText.Replace(")", null);
                strText.Replace(",", null);
                strText.Replace(";", null);
                strText.Replace("´", null);
            }

            // A negative MaxLength skips truncation. Otherwise, text longer than MaxLength is cut.
            // Upper-casing comes after the cut and uses ToUpper with the current culture.
            if (MaxLength < 0)
            {
                if (bColumnDescription)
                {  // all capitals for column description
                    return strText.ToString().ToUpper();
                }
                return strText.ToString();
            }
            else if (strText.Length <= MaxLength)
            {
                if (bColumnDescription)
                {  // all capitals for column description
                    return strText.ToString().ToUpper();
                }
                return strText.ToString();
            }
            else
            {
                // Worked case: Contra Account Designation with a limit of 20 and the column flag
                // becomes ContraAccountDesignation (24 characters). That is cut to
                // ContraAccountDesigna and returned as CONTRAACCOUNTDESIGNA.
                if (bColumnDescription)
                {  // all capitals for column description
                    return strText.ToString().Substring(0, MaxLength).ToUpper();
                }
                return strText.ToString().Substring(0, MaxLength);
            }
        }

        /// <summary>
        /// Cleans a data value for the CSV. Umlauts and ß are replaced, semicolons become commas,
        /// accented vowels lose their accents, and special characters are replaced rather than
        /// deleted, so apart from the umlaut spelling the number of characters stays the same.
        /// </summary>
        public static string ConvertCsvText(string sOriginalText, bool bConstantLength = false)
        {
            StringBuilder strText = new StringBuilder(sOriginalText);
            // Umlaut-conversion
            if (bConstantLength)
            {
                // With bConstantLength each umlaut maps to a single letter, keeping the length:
                // Müller stays six characters as Muller. Without the flag it becomes Mueller.
                strText.Replace("Ä", "A");
                strText.Replace("Ö", "O");
                strText.Replace("Ü", "U");
                strText.Replace("ä", "a");
                strText.Replace("ö", "o");
                strText.Replace("ü", "u");
                strText.Replace("ß", "s");
            }

            // The two branches are exclusive, so exactly one umlaut mapping runs.
            if (!bConstantLength)
            {
                strText.Replace("Ä", "AE");
                strText.Replace("Ö", "OE");
                strText.Replace("Ü", "UE");
                strText.Replace("ä", "ae");
                strText.Replace("ö", "oe");
                strText.Replace("ü", "ue");
                strText.Replace("ß", "ss");
            }

            strText.Replace(";", ",");

            // conversion, because of codepage-error of IDEA after import
            strText.Replace("Á", "A");
            strText.Replace("À", "A");
            strText.Replace("á", "a");
            strText.Replace("à", "a");

            strText.Replace("Í", "I");
            strText.Replace("Ì", "I");
            strText.Replace("í", "i");
            strText.Replace("ì", "i");

            strText.Replace("Ó", "O");
            strText.Replace("Ò", "O");
            strText.Replace("ó", "o");
            strText.Replace("ò", "o");

            strText.Replace("Ú", "U");
            strText.Replace("Ù", "U");
            strText.Replace("ú", "u");
            strText.Replace("ù", "u");

            strText.Replace("É", "E");
            strText.Replace("È", "E");
            strText.Replace("é", "e");
            strText.Replace("è", "e");

            strText.Replace("Ë", "e");
            strText.Replace("ë", "e");

            // replace special characters
            strText.Replace('@', '.');
            strText.Replace('*', '.');
            strText.Replace('$', '.');
            strText.Replace('%', '.');
            strText.Replace('!', '.');
            strText.Replace('=', '.');
            strText.Replace('"', '.');
            strText.Replace('^', '.');
            strText.Replace("&", ".");
            strText.Replace("§", ".");
            strText.Replace("$", ".");
            strText.Replace("´", ".");

            // Underscore and tilde become hyphens. Square, curly and angle brackets all become
            // round ones.
            strText.Replace('_', '-');
            strText.Replace('~', '-');

            strText.Replace('[', '(');
            strText.Replace(']', ')');
            strText.Replace('{', '(');
            strText.Replace('}', ')');

            strText.Replace("<", "(");
            strText.Replace(">", ")");
            strText.Replace("\\", ".");
            strText.Replace("|", ".");
            return strText.ToString();
        }

        /// <summary>
        /// Dialog created by the constructor and shown by Show; each Gdpdu instance owns one.
        /// </summary>
        AuditDialog pAuditDlg;
        /// <summary>
        /// hWnd is passed on to the AuditDialog constructor. The static export methods do not need
        /// an instance.
        /// </summary>
        public Gdpdu(IntPtr hWnd)
        {
            Environment.Mailslot.Debug("Entering Gdpdu");
            pAuditDlg = new AuditDialog(hWnd);
        }

        public void Show()
        {
            // ShowDialog is modal, so Show returns only after the dialog is closed.
            pAuditDlg.ShowDialog();
        }

        /// <summary>
        /// Formats one journal entry as a single line of 32 tab-separated fields, in the order of
        /// the VariableColumn entries in index.xml, with no trailing tab or line break. Values are
        /// appended as they are; no cleaning with ConvertCsvText is applied here.
        /// </summary>
        public static string GetRecordAsFormatString(AuditDataItem AuditData, bool bSafe = true)
        {
            StringBuilder strColumn = new StringBuilder();

            // add here all columns from requirements
            // column sepearted by TAB
            strColumn.Append(AuditData.PatientId); // patient id
            strColumn.Append("\t");
            strColumn.Append(AuditData.PatientLastName); // patient last name
            strColumn.Append("\t");
            strColumn.Append(AuditData.PatientFirstName); // patient first name
            strColumn.Append("\t");
            strColumn.Append(AuditData.StoreId); // store id
            strColumn.Append("\t");
            strColumn.Append(AuditData.Store); // store
            strColumn.Append("\t");
            strColumn.Append(AuditData.CashDeskId); // cash desk id
            strColumn.Append("\t");
            strColumn.Append(AuditData.CashDesk); // cash desk
            strColumn.Append("\t");
            strColumn.Append(AuditData.CashierId); // cashier id
            strColumn.Append("\t");
            strColumn.Append(AuditData.CashierLastName); // cashier last name
            strColumn.Append("\t");
            strColumn.Append(AuditData.CashierFirstName); // cashier first name
            strColumn.Append("\t");
            strColumn.Append(AuditData.OrderId); // order id
            strColumn.Append("\t");
            strColumn.Append(AuditData.Status); // status
            strColumn.Append("\t");
            strColumn.Append(AuditData.AccountingPeriod); // accounting period
            strColumn.Append("\t");
            // With bSafe true the posting id is always written. With bSafe false it is written
            // only when Conformity is true; otherwise the field is left empty but its tab is kept,
            // so the line still has 32 fields.
            if( bSafe )
            {
                strColumn.Append(AuditData.PostingId); // posting id
            }
            else
            {
                if (AuditData.Conformity)
                {
                    strColumn.Append(AuditData.PostingId); // posting id
                }
                else
                {
                    strColumn.Append(""); // posting id
                }
            }
            strColumn.Append("\t");
            strColumn.Append(AuditData.PostingIndex); // posting index
            strColumn.Append("\t");
            strColumn.Append(AuditData.BalanceId); // balance id
            strColumn.Append("\t");
            // Date and time come from the same DateTimeStamp: 5 March 2021 14:07:09 gives
            // 05.03.2021 for column 17 and 14:07:09 for column 18.
            strColumn.Append(AuditData.DateTimeStamp.ToString("dd.MM.yyyy")); // Buchungsdatum
            strColumn.Append("\t");
            strColumn.Append(AuditData.DateTimeStamp.ToString("HH:mm:ss")); // Buchungszeit
            strColumn.Append("\t");
            strColumn.Append(AuditData.Account); // account
            strColumn.Append("\t");
            strColumn.Append(AuditData.AccountName); // designation
            strColumn.Append("\t");
            strColumn.Append(AuditData.AccountSide); // account side
            strColumn.Append("\t");
            strColumn.Append(AuditData.AccountType); // account type
            strColumn.Append("\t");
            strColumn.Append(AuditData.AccountId); // account id
            strColumn.Append("\t");
            strColumn.Append(AuditData.ContraAccount); // contra account
            strColumn.Append("\t");
            strColumn.Append(AuditData.ContraAccountName); // designation CA
            strColumn.Append("\t");
            strColumn.Append(AuditData.ContraAccountSide); // account side CA
            strColumn.Append("\t");
            strColumn.Append(AuditData.ContraAccountType); // account type CA
            strColumn.Append("\t");
            strColumn.Append(AuditData.ContraAccountId); // contra account id
            strColumn.Append("\t");
            // Column 29 declares this field Numeric with two decimals and a comma as the decimal
            // symbol.
            strColumn.Append(AuditData.Amount); // amount
            strColumn.Append("\t");
            strColumn.Append(AuditData.Taxrate); // taxrate
            strColumn.Append("\t");
            strColumn.Append(AuditData.Quantity); // quantity
            strColumn.Append("\t");
            // Memo is the last field, so no separator follows it.
            strColumn.Append(AuditData.Memo); // memo
            return strColumn.ToString();
        }
    }
}
