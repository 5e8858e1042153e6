/*
 * Builds an XML settings file from the per-cash-desk wkcfg*.ini files in the global data
 * directory, and exposes configuration flags and ids read from the native BradelorDll layer.
 * ConvertToXml first hashes each matching ini file and compares the Base64 MD5 values, position by
 * position, with the caller's references. When every one matches, it returns false and writes
 * nothing. Otherwise it reads each ini file line by line, tracks which bracketed section is open,
 * and turns keys from the assignment and terminal sections into attributes and child elements of
 * one CashDesk element per file. The Switch-based flags pass their own method name as the key.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace lorvoRa.bradelor
{
    public partial class EposCfg
    {
        public static int GetCurrentCashDeskId() => BradelorDll.EposCfg.GetCurrentCashDeskId();

        /// <summary>
        /// U1 makes the boolean cross the native boundary as a single byte; the flag methods below
        /// carry the same marshalling.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ConvertToXml(string FileName, string[] MD5Refs)
        {
            Mailslot.Debug("ConvertToXml 1");
            // Files are matched only by the wkcfg*.ini pattern here. The name-length check further
            // down decides which of them become CashDesk elements, but every matched file takes
            // part in the hash comparison.
            string[] configFiles = Directory.GetFileSystemEntries(Environment.GetGlobalDataDirectory(), "wkcfg*.ini");
            // A null reference array skips the comparison entirely, so the XML is rebuilt.
            if (configFiles != null && MD5Refs != null)
            {
                int count = configFiles.Length;
                // If the number of files differs from the number of references, the comparison is
                // skipped and the code goes straight to rebuilding.
                if (count == MD5Refs.Length)
                {
                    int index = 0;
                    if (0 < count)
                    {
                        // File i is compared only with reference i, and the loop stops at the
                        // first mismatch. Example: references [A, B] and files hashing to [A, C]
                        // stop at index 1, so the file is rebuilt. A new MD5 instance is created
                        // for each file.
                        while (MD5Refs[index] == Convert.ToBase64String(MD5.Create().ComputeHash(File.ReadAllBytes(configFiles[index]))))
                        {
                            ++index;
                            if (index >= configFiles.Length)
                                break;
                        }
                    }
                    // index reaches the end only when every hash matched. This includes zero files
                    // with an empty reference array. Returning false then tells the caller that
                    // nothing was written.
                    if (index == configFiles.Length)
                        return false;
                }
            }
            XmlDocument document = new XmlDocument();
            // The declaration is appended before the root element so that it is the document's
            // first node when saved.
            document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = document.CreateElement("lorvoRa");
            document.AppendChild(root);
            XmlElement version = document.CreateElement("Version");
            root.AppendChild(version);
            version.AppendChild(document.CreateTextNode(Environment.GetVersion()));
            XmlElement settings = document.CreateElement("Settings");
            root.AppendChild(settings);
            XmlElement workplaces = document.CreateElement("Workplaces");
            settings.AppendChild(workplaces);
            XmlElement reviewPeriod = document.CreateElement("ReviewPeriod");
            workplaces.AppendChild(reviewPeriod);
            XmlAttribute days = document.CreateAttribute("Days");
            // Days is a fixed value and is not read from any ini file.
            days.Value = "30";
            reviewPeriod.SetAttributeNode(days);
            if (configFiles != null)
            {
                foreach (string configFile in configFiles)
                {
                    string baseName = Path.GetFileNameWithoutExtension(configFile);
                    // Only base names of exactly eight characters are converted, because the id is
                    // taken from positions 5 to 7. Example: wkcfg012 gives "012", and int.Parse
                    // turns it into Id 12. Non-digit characters in that slice make int.Parse
                    // throw, which aborts the whole conversion before anything is saved.
                    if (baseName.Length != 8)
                        continue;

                    XmlElement cashDesk = document.CreateElement("CashDesk");
                    XmlAttribute id = document.CreateAttribute("Id");
                    id.Value = int.Parse(baseName.Substring(5, 3)).ToString();
                    cashDesk.SetAttributeNode(id);
                    XmlElement reference = document.CreateElement("Ref");
                    // The hash uses the same Base64 MD5 form that the comparison at the start
                    // expects in MD5Refs.
                    string hash = Convert.ToBase64String(MD5.Create().ComputeHash(File.ReadAllBytes(configFile)));
                    reference.AppendChild(document.CreateTextNode(hash));
                    cashDesk.AppendChild(reference);
                    XmlElement paymentTerminal = document.CreateElement("PaymentTerminal");
                    // PaymentTerminal is added even when the file has no terminal section; in that
                    // case it stays empty.
                    cashDesk.AppendChild(paymentTerminal);
                    bool inAssignment = false;
                    bool inTerminal = false;
                    // This variable lives across all lines of one file, so Width is created by
                    // whichever of ecPrinter= or ecPrinterWidth= comes first. Because the Printer
                    // holds a reference to this node, a width read after the printer line still
                    // ends up inside the Printer.
                    XmlElement printerWidth = null;
                    // Lines are decoded as code page 1252. Each key below is matched
                    // case-insensitively with the current culture. The value is everything after
                    // the key's length; for example, Substring(8) follows the eight-character
                    // Filiale=.
                    foreach (string line in File.ReadAllLines(configFile, Encoding.GetEncoding(1252)))
                    {
                        // Any new section header closes both tracked sections, so keys in other
                        // sections are ignored. The next two checks reopen one section when the
                        // header is one of the two known names.
                        if (line.StartsWith("["))
                            inAssignment = inTerminal = false;
                        if (line.StartsWith("[Zuordnung]", true, CultureInfo.CurrentCulture))
                        {
                            inAssignment = true;
                            inTerminal = false;
                        }
                        // Because of the else, assignment keys are never checked on the terminal
                        // header line. Terminal keys are checked on every line while inTerminal is
                        // set, including the header itself, where none of them match.
                        if (line.StartsWith("[EC-Terminal]", true, CultureInfo.CurrentCulture))
                        {
                            inAssignment = false;
                            inTerminal = true;
                        }
                        else if (inAssignment)
                        {
                            // SetAttributeNode replaces an attribute of the same name. So the last
                            // Filiale=, Arbeitsplatz= or Name= line in the section wins.
                            if (line.StartsWith("Filiale=", true, CultureInfo.CurrentCulture))
                            {
                                XmlAttribute storeId = document.CreateAttribute("StoreId");
                                storeId.Value = line.Substring(8);
                                cashDesk.SetAttributeNode(storeId);
                            }
                            if (line.StartsWith("Arbeitsplatz=", true, CultureInfo.CurrentCulture))
                            {
                                XmlAttribute workplaceId = document.CreateAttribute("WorkplaceId");
                                workplaceId.Value = line.Substring(13);
                                cashDesk.SetAttributeNode(workplaceId);
                            }
                            if (line.StartsWith("Name=", true, CultureInfo.CurrentCulture))
                            {
                                XmlAttribute name = document.CreateAttribute("Name");
                                name.Value = line.Substring(5);
                                cashDesk.SetAttributeNode(name);
                            }
                        }
                        if (!inTerminal)
                            continue;

                        // Each Type= line adds its own Device element, with TIM fixed to False.
                        // The type value is compared exactly and case-sensitively. Two codes are
                        // replaced by longer descriptive names, and any other value is written as
                        // read.
                        if (line.StartsWith("Type=", true, CultureInfo.CurrentCulture))
                        {
                            XmlElement device = document.CreateElement("Device");
                            string deviceType = line.Substring(5);
                            if (deviceType == "EFT")
                                deviceType = "SIX MPD (Multi Protocol Driver)";
                            if (deviceType == "ATM")
                                deviceType = "Pepper (Virtual Protocol Driver)";
                            device.AppendChild(document.CreateTextNode(deviceType));
                            XmlAttribute tim = document.CreateAttribute("TIM");
                            tim.Value = "False";
                            device.SetAttributeNode(tim);
                            paymentTerminal.AppendChild(device);
                        }
                        if (line.StartsWith("ecPrinter=", true, CultureInfo.CurrentCulture))
                        {
                            // Each ecPrinter= line creates a Printer whose font family and Format
                            // attributes are fixed values. Only Name and Width come from the file.
                            XmlElement printer = document.CreateElement("Printer");
                            XmlElement printerName = document.CreateElement("Name");
                            // With more than one ecPrinter= line, the same Width node is appended
                            // again. Since an XML node has only one parent, this moves it under
                            // the latest Printer.
                            printerWidth = printerWidth ?? document.CreateElement("Width");
                            printerName.AppendChild(document.CreateTextNode(line.Substring(10)));
                            XmlElement fontFamily = document.CreateElement("FontFamily");
                            fontFamily.AppendChild(document.CreateTextNode("Courier New"));
                            XmlElement format = document.CreateElement("Format");
                            XmlAttribute xScale = document.CreateAttribute("xScale");
                            xScale.Value = "5";
                            XmlAttribute yScale = document.CreateAttribute("yScale");
                            yScale.Value = "5";
                            XmlAttribute xOffset = document.CreateAttribute("xOffset");
                            xOffset.Value = "2";
                            XmlAttribute yOffset = document.CreateAttribute("yOffset");
                            yOffset.Value = "0";
                            XmlAttribute thickness = document.CreateAttribute("Thickness");
                            thickness.Value = "5";
                            format.SetAttributeNode(xScale);
                            format.SetAttributeNode(yScale);
                            format.SetAttributeNode(xOffset);
                            format.SetAttributeNode(yOffset);
                            format.SetAttributeNode(thickness);
                            printer.AppendChild(printerName);
                            printer.AppendChild(printerWidth);
                            printer.AppendChild(fontFamily);
                            printer.AppendChild(format);
                            paymentTerminal.AppendChild(printer);
                        }
                        if (line.StartsWith("ComPort=", true, CultureInfo.CurrentCulture))
                        {
                            XmlElement comPort = document.CreateElement("Comport");
                            string value = line.Substring(8);
                            // An empty value falls back to a fixed default. ecIP=, ecPort=,
                            // ecPrinterWidth= and ecID= below do the same, each with its own
                            // default.
                            comPort.AppendChild(document.CreateTextNode(string.IsNullOrEmpty(value) ? "0" : value));
                            paymentTerminal.AppendChild(comPort);
                        }
                        if (line.StartsWith("ecIP=", true, CultureInfo.CurrentCulture))
                        {
                            XmlElement ipAddress = document.CreateElement("IPConnectionString");
                            string value = line.Substring(5);
                            ipAddress.AppendChild(document.CreateTextNode(string.IsNullOrEmpty(value) ? "0.0.0.0" : value));
                            paymentTerminal.AppendChild(ipAddress);
                        }
                        if (line.StartsWith("ecPort=", true, CultureInfo.CurrentCulture))
                        {
                            XmlElement ipPort = document.CreateElement("IPConnectionPort");
                            string value = line.Substring(7);
                            // The port default is written as the four-character text 0000, not as
                            // a number.
                            ipPort.AppendChild(document.CreateTextNode(string.IsNullOrEmpty(value) ? "0000" : value));
                            paymentTerminal.AppendChild(ipPort);
                        }
                        if (line.StartsWith("ecPrinterWidth=", true, CultureInfo.CurrentCulture))
                        {
                            printerWidth = printerWidth ?? document.CreateElement("Width");
                            string value = line.Substring(15);
                            // Each ecPrinterWidth= line appends another text node, so repeated
                            // lines are serialised one after another inside the same Width
                            // element.
                            printerWidth.AppendChild(document.CreateTextNode(string.IsNullOrEmpty(value) ? "40" : value));
                        }
                        if (line.StartsWith("ecID=", true, CultureInfo.CurrentCulture))
                        {
                            XmlElement terminalId = document.CreateElement("Id");
                            string value = line.Substring(5);
                            terminalId.AppendChild(document.CreateTextNode(string.IsNullOrEmpty(value) ? "0" : value));
                            paymentTerminal.AppendChild(terminalId);
                        }
                    }
                    // CashDesk elements are appended in the order the directory listing returned
                    // the files.
                    workplaces.AppendChild(cashDesk);
                }
            }
            // Save overwrites an existing FileName. I/O errors reach the caller as exceptions
            // rather than as a false return.
            document.Save(FileName);
            Mailslot.Debug("ConvertToXml 2");
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsHiddenCount() => BradelorDll.EposCfg.Switch(nameof(IsHiddenCount));

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsNetAccountingPolicy() => BradelorDll.EposCfg.Switch(nameof(IsNetAccountingPolicy));

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsPurchaseAmountPosting() => BradelorDll.EposCfg.Switch(nameof(IsPurchaseAmountPosting));

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsAllOneJournal() => BradelorDll.EposCfg.Switch(nameof(IsAllOneJournal));

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsExtendedExpense() => BradelorDll.EposCfg.Switch(nameof(IsExtendedExpense));

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSeparetedClientNo() => BradelorDll.EposCfg.Switch(nameof(IsSeparetedClientNo));

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool GenerateRefNoForAutomatic() => BradelorDll.EposCfg.Switch(nameof(GenerateRefNoForAutomatic));

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ParseReceiptNoForExpenses() => BradelorDll.EposCfg.Switch(nameof(ParseReceiptNoForExpenses));

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsDatev2017() => BradelorDll.EposCfg.Switch(nameof(IsDatev2017));

        public static int GetCurrentWorkplaceId() => BradelorDll.EposCfg.GetCurrentWorkplaceId();
    }
}
