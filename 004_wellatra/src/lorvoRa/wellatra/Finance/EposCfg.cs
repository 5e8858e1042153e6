/*
 * Reads and edits the cash-desk settings kept in the control XML file in the global data
 * directory, and keeps selected per-desk values when that file is regenerated. ConvertToXml copies
 * the current file aside and lets lorvoRa.bradelor.EposCfg.ConvertToXml rewrite it. It then copies
 * the review period, TIM flag, IP connection values and printer format attributes from the copy
 * into the new file, saves it and archives it through CheckArchive. An instance loads the file
 * once in its constructor and keeps an XPath navigator, a compiled CashDesk expression and the
 * current desk id; the instance getters and setters scan the CashDesk elements for the matching
 * Id. Setters change only the in-memory document until Save writes it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Windows.Media;

namespace lorvoRa.wellatra.Finance
{
    public class EposCfg
    {
        /// <summary>
        /// EPoSCtrlXml names the file that the constructor reads and Save writes. EPoSPtrlXml names
        /// the scratch copy that ConvertToXml makes before conversion and deletes afterwards. Both
        /// are joined directly onto the global data directory.
        /// </summary>
        public const string EPoSCtrlXml = "eposctrl.xml";
		public const string EPoSDtrlXml = "eposdtrl.xml";
		public const string EPoSPtrlXml = "eposptrl.xml";
		public const string EPoSQtrlXml = "eposqtrl.xml";
		/// <summary>
		/// xNavi and xExpr are set by the constructor only when the control file exists. Every
		/// instance lookup iterates xNavi.Select(xExpr), so those lookups need the file to have
		/// been present when the object was built.
		/// </summary>
		private XPathNavigator xNavi = null;
		private XPathExpression xExpr = null;
		private XmlDocument XmlFile = null;
		private bool IsVirtualized = false;
		/// <summary>
		/// Cache filled by the first call to GetCashDesks or GetCashDesksVirtualization. Any later
		/// call to either of them returns this same list whatever its arguments, and the Find and
		/// Exist methods that search it need one of those calls first.
		/// </summary>
		private List<CashDesk> CashDesks = null;
		/// <summary>
		/// Stays -1 when the control file was missing at construction. Otherwise it holds the id
		/// reported by lorvoRa.bradelor.EposCfg.GetCurrentCashDeskId; it is not read from this
		/// file.
		/// </summary>
		private int CurrentCashDeskId = -1;

		public static string LocalEposDtrl()
		{
            Environment.Mailslot.Information("LocalEposDtrl 1");
			// The D3 format pads the store number to at least three digits, so store 7 gives
			// "eposdtrl.007.xml".
			return string.Format("eposdtrl.{0:D3}.xml", Environment.GetDefaultStore());
		}

        //*******************************************************************
        // Procedure:	CheckArchive
        // Beschreibung:Hilfsfunktion zum Sichern der Konfiguration
        //*******************************************************************
        public static void CheckArchive(string ConfigFile)
        {
            // Keeps an EposCfg folder under the archive directory with two kinds of copy: a latest
            // copy named exactly like the source, and timestamped snapshots. A new snapshot is
            // written only when there is no latest copy yet or when its content differs from
            // ConfigFile. Unchanged files leave the archive untouched.
            Environment.Mailslot.Information("CheckArchive");
            // The path is built by plain concatenation, so the archive directory value needs its
            // trailing separator for the folder to land inside it.
            string ArchiveFolder = Environment.GetArchiveDirectory() + "EposCfg\\";
            if (!System.IO.Directory.Exists(ArchiveFolder))
            {
                System.IO.Directory.CreateDirectory(ArchiveFolder);
            }

            // noch gar keine Datei im Archiv vorhanden

            if (!System.IO.File.Exists(ArchiveFolder + System.IO.Path.GetFileName(ConfigFile)))
            {
                // This first copy becomes the baseline that later calls compare against.
                System.IO.File.Copy(ConfigFile, ArchiveFolder + System.IO.Path.GetFileName(ConfigFile), true);


                // The snapshot name is the base name plus the sortable timestamp, for example
                // eposctrl plus the stamp plus ".xml". Overwrite is on, so two archives with the
                // same stamp replace each other.
                System.IO.File.Copy(
                    ConfigFile,
                    ArchiveFolder + System.IO.Path.GetFileNameWithoutExtension(ConfigFile) + Environment.GetSortableTimeStampWithHyphen() + ".xml",
                    true);
                return;



            }

            // Prüfen ob die neue Datei unterschiedlich ist

            byte[] FileChecksum1 = System.Security.Cryptography.MD5.Create().ComputeHash(System.IO.File.ReadAllBytes(ConfigFile));
            // The bytes of both files are hashed with MD5 and the digests compared, not the files.
            // Both digests are 16 bytes, so the loop index below stays in range.
            byte[] FileChecksum2 = System.Security.Cryptography.MD5.Create().ComputeHash(System.IO.File.ReadAllBytes(ArchiveFolder + System.IO.Path.GetFileName(ConfigFile)));

            // The first differing digest byte refreshes the latest copy, adds a snapshot and ends
            // the method. When all 16 bytes match, the loop finishes and nothing is copied.
            for (int i = 0; i < FileChecksum1.Length; i++)
            {
                // Wenn unterschiedlich

                if (FileChecksum1[i] != FileChecksum2[i])
                {
                    // Archivdatei überschreiben

                    System.IO.File.Copy(ConfigFile, ArchiveFolder + System.IO.Path.GetFileName(ConfigFile), true);

                    // Datei kopeiren (inkl. Zeitstempel)

                    System.IO.File.Copy(
                        ConfigFile,
                        ArchiveFolder + System.IO.Path.GetFileNameWithoutExtension(ConfigFile) + Environment.GetSortableTimeStampWithHyphen() + ".xml",
                        true);

                    return;
                }
            }
        }


        // StoreId optional, z.B. für Auswertung ohne PMM
        public static string LocalEposDtrl(int StoreId)
        {
            Environment.Mailslot.Information("LocalEposDtrl 2");
            // Same naming as the parameterless overload, but for a given store: 12 gives
            // "eposdtrl.012.xml", and 1234 gives "eposdtrl.1234.xml" because D3 sets only a
            // minimum width.
            return string.Format("eposdtrl.{0:D3}.xml", StoreId);
		}

		/// <summary>
		/// Regenerates the global control file while keeping values set before conversion. The
		/// order of steps matters: read Refs, take the scratch copy, convert, merge from the
		/// scratch copy, save, archive, delete the scratch copy. Each exception is shown in a
		/// message box titled with the control file name and then swallowed, so callers cannot tell
		/// that the step failed. A failure before the final delete leaves the scratch file behind.
		/// </summary>
		public static void ConvertToXml()
		{
            Environment.Mailslot.Information("ConvertToXml");
			try
			{
                Environment.Mailslot.Information("ConvertToXml TRY");
                // Nur global

                string sXml = Environment.GetGlobalDataDirectory() + EposCfg.EPoSCtrlXml;
                string sTmp = Environment.GetGlobalDataDirectory() + EposCfg.EPoSPtrlXml;
                // Laufend für jede Kasse die Ref eintragen

                string[] strArray = null;
                if (System.IO.File.Exists(sXml))
                {
                    Environment.Mailslot.Information("ConvertToXml File.Exists(sXml) MD5Refs");

					// Collects the Ref text of each CashDesk under lorvoRa/Settings/Workplaces and
					// skips desks without Ref. When none has Ref, DefaultIfEmpty yields an array
					// holding one null element rather than an empty array. A missing lorvoRa,
					// Settings or Workplaces element causes a NullReferenceException, which the
					// catch below handles. When the file is absent, strArray stays null.
					strArray = (from i in XDocument.Load($"{sXml}")
								   .Element("lorvoRa")
								   .Element("Settings")
								   .Element("Workplaces")
								   .Elements("CashDesk")
								where i.Element("Ref") != null
								select i.Element("Ref").Value).DefaultIfEmpty().ToArray<string>();
                }
                if (System.IO.File.Exists(sXml))
                {
                    Environment.Mailslot.Information("ConvertToXml File.Exists(sXml)");

					// The scratch copy keeps the content from before conversion; the merge below
					// reads the old per-desk values from it.
					System.IO.File.Copy(sXml, sTmp, true);
                }

                // Konvertierung

                bool IsConverted = lorvoRa.bradelor.EposCfg.ConvertToXml(sXml, strArray);
                Environment.Mailslot.Information("ConvertToXml IsConverted: " + IsConverted.ToString());
                Environment.Mailslot.Information("ConvertToXml File.Exists: " + System.IO.File.Exists(sTmp).ToString());
                // The single & evaluates both operands, which have no side effects here. The merge
                // runs only when the scratch copy exists and the converter reported success;
                // otherwise the scratch copy is just deleted below.
                if (System.IO.File.Exists(sTmp) & IsConverted)
                {
                    Environment.Mailslot.Information("ConvertToXml File.Exists(sTmp) && IsConverted");
                    XmlDocument xml = new XmlDocument();
                    XmlDocument tmp = new XmlDocument();
                    xml.Load(sXml);
                    tmp.Load(sTmp);
                    // Die gespeicherte Kontrollzeit in der alten Datei, z.B. 0 bleibt auch in der neuen Datei bestehen

                    if ((xml.SelectSingleNode("lorvoRa/Settings/Workplaces/ReviewPeriod") != null) && (tmp.SelectSingleNode("lorvoRa/Settings/Workplaces/ReviewPeriod") != null) && (xml.SelectSingleNode("lorvoRa/Settings/Workplaces/ReviewPeriod").Attributes["Days"] != null) && (tmp.SelectSingleNode("lorvoRa/Settings/Workplaces/ReviewPeriod").Attributes["Days"] != null))
                    {
                        // The old Days value replaces the new one only when both documents have
                        // ReviewPeriod with a Days attribute. For example, an old "0" stays "0"
                        // even if the regenerated file carries another default.
                        xml.SelectSingleNode("lorvoRa/Settings/Workplaces/ReviewPeriod").Attributes["Days"].Value = tmp.SelectSingleNode("lorvoRa/Settings/Workplaces/ReviewPeriod").Attributes["Days"].Value;
                    }
                    XPathNavigator xNavi = xml.CreateNavigator();
                    // The trailing "/." selects each CashDesk element itself, so every navigator
                    // in the loop is positioned on one desk.
                    XPathExpression xExpr = xNavi.Compile("lorvoRa/Settings/Workplaces/CashDesk/.");
                    foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
                    {
                        // Nur wenn eine Attribut vorhanden ist, wird dieser Wert übernommen

                        if (xCashDesk.SelectSingleNode("PaymentTerminal/Device") != null && xCashDesk.SelectSingleNode("PaymentTerminal/Device").MoveToAttribute("TIM", ""))
                        {
                            // Only a TIM attribute that already exists in the new file is
                            // overwritten. SelectSingleNode returns a fresh navigator each time,
                            // so the node is selected again and moved onto the attribute before
                            // SetValue. The value comes from the old desk with the same Id, or
                            // "False" when the old desk has none.
                            XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Device");
                            node.MoveToAttribute("TIM", "");
                            node.SetValue(GetTimAttributeValue(tmp, xCashDesk.GetAttribute("Id", "")));
                        }

                        Environment.Mailslot.Information($"CashDeskItem IPConnectionString 1: {xCashDesk.SelectSingleNode($"PaymentTerminal/IPConnectionString")}");
                        Environment.Mailslot.Information($"CashDeskItem IPConnectionString GetIPConnectionString 2: {GetIPConnectionString(tmp, xCashDesk.GetAttribute("Id", ""))}");
                        // GetIPConnectionString returns null when the old file has no such element
                        // for this Id; the ?? then writes back the new file's current value,
                        // leaving it unchanged.
                        if (xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionString") != null)
                        {
                            xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionString").SetValue(GetIPConnectionString(tmp, xCashDesk.GetAttribute("Id", "")) ?? xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionString").Value);
                        };


                        Environment.Mailslot.Information($"CashDeskItem IPConnectionPort 1: {xCashDesk.SelectSingleNode($"PaymentTerminal/IPConnectionPort")}");
                        Environment.Mailslot.Information($"CashDeskItem IPConnectionPort GetIPConnectionPort 2: {GetIPConnectionPort(tmp, xCashDesk.GetAttribute("Id", ""))}");
                        // The port is handled like the connection string: the old value when the
                        // old desk has the element, otherwise the regenerated value is kept.
                        if (xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionPort") != null)
                        {
                            xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionPort").SetValue(GetIPConnectionPort(tmp, xCashDesk.GetAttribute("Id", "")) ?? xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionPort").Value);
                        };

                        // Each of xScale, yScale, xOffset, yOffset and Thickness that exists on
                        // the new Format element is replaced. Example: new desk 3 has xScale but
                        // old desk 3 has no Format, so xScale becomes "5".
                        if (xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format") != null && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").MoveToAttribute("xScale", ""))
                        {
                            XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format");
                            node.MoveToAttribute("xScale", "");
                            node.SetValue(GetPrinterFormatAttributeValue(tmp, xCashDesk.GetAttribute("Id", ""), "xScale"));
                        }
                        if (xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format") != null && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").MoveToAttribute("yScale", ""))
                        {
                            XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format");
                            node.MoveToAttribute("yScale", "");
                            node.SetValue(GetPrinterFormatAttributeValue(tmp, xCashDesk.GetAttribute("Id", ""), "yScale"));
                        }
                        if (xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format") != null && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").MoveToAttribute("xOffset", ""))
                        {
                            XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format");
                            node.MoveToAttribute("xOffset", "");
                            node.SetValue(GetPrinterFormatAttributeValue(tmp, xCashDesk.GetAttribute("Id", ""), "xOffset"));
                        }
                        if (xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format") != null && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").MoveToAttribute("yOffset", ""))
                        {
                            XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format");
                            node.MoveToAttribute("yOffset", "");
                            node.SetValue(GetPrinterFormatAttributeValue(tmp, xCashDesk.GetAttribute("Id", ""), "yOffset"));
                        }
                        if (xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format") != null && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").MoveToAttribute("Thickness", ""))
                        {
                            XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format");
                            node.MoveToAttribute("Thickness", "");
                            node.SetValue(GetPrinterFormatAttributeValue(tmp, xCashDesk.GetAttribute("Id", ""), "Thickness"));
                        }
                    }
                    // The merged document is saved before archiving, so CheckArchive compares and
                    // stores the final content rather than the raw converter output.
                    xml.Save(sXml);

                    CheckArchive(Environment.GetGlobalDataDirectory() + EPoSCtrlXml);
                }
                // The scratch copy is removed whether or not the merge ran.
                if (System.IO.File.Exists(sTmp))
                {
                    System.IO.File.Delete(sTmp);
                }
            }
            catch (XmlException e)
            {
                MessageBox.Show(e.Message, EposCfg.EPoSCtrlXml, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, EposCfg.EPoSCtrlXml, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Scans the old document for the first CashDesk whose Id text equals CashDeskId and whose
        /// Format element carries Attribute. Ids are compared as strings, so "03" does not match
        /// "3". A matching desk without the attribute does not stop the scan.
        /// </summary>
        private static string GetPrinterFormatAttributeValue(XmlDocument TmpFile, string CashDeskId, string Attribute)
        {
            XPathNavigator xNavi = TmpFile.CreateNavigator();
            XPathExpression xExpr = xNavi.Compile("lorvoRa/Settings/Workplaces/CashDesk/.");
            foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
            {
                if (xCashDesk.GetAttribute("Id", "").Equals(CashDeskId) &&
                    xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format") != null &&
                    xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").MoveToAttribute(Attribute, ""))
                {
                    return xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute(Attribute, "");
                }
            }
            // Fallbacks when no old desk supplies the attribute: scales and thickness 5, offsets
            // 0, any other attribute name 0.
            switch (Attribute)
            {
                case "xScale": return "5";
                case "yScale": return "5";
                case "xOffset": return "0";
                case "yOffset": return "0";
                case "Thickness": return "5";
            }
            return "0";
        }

        /// <summary>
        /// Returns the TIM text of the first old desk with this Id that has the attribute. The
        /// "False" fallback is text that bool.Parse in WithTimServer accepts.
        /// </summary>
        private static string GetTimAttributeValue(XmlDocument TmpFile, string CashDeskId)
        {
            XPathNavigator xNavi = TmpFile.CreateNavigator();
            XPathExpression xExpr = xNavi.Compile("lorvoRa/Settings/Workplaces/CashDesk/.");
            foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
            {
                if (xCashDesk.GetAttribute("Id", "").Equals(CashDeskId) && xCashDesk.SelectSingleNode("PaymentTerminal/Device") != null && xCashDesk.SelectSingleNode("PaymentTerminal/Device").MoveToAttribute("TIM", ""))
                {
                    return xCashDesk.SelectSingleNode("PaymentTerminal/Device").GetAttribute("TIM", "");
                }
            }
            return "False";
        }

        /// <summary>
        /// Returns null, not an empty string, when no old desk with this Id has the element;
        /// ConvertToXml relies on that with ??. An element that is present but empty returns "" and
        /// does overwrite the new value.
        /// </summary>
        private static string GetIPConnectionString(XmlDocument TmpFile, string CashDeskId)
        {
            Environment.Mailslot.Information("GetIPConnectionString ID: " + CashDeskId);
            XPathNavigator xNavi = TmpFile.CreateNavigator();
            XPathExpression xExpr = xNavi.Compile("lorvoRa/Settings/Workplaces/CashDesk/.");
            foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
            {
                if (xCashDesk.GetAttribute("Id", "").Equals(CashDeskId) && xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionString") != null)
                {
                    Environment.Mailslot.Information("GetIPConnectionString Da: " + xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionString").Value);

                    return xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionString").Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetIPConnectionString for the port element: null when absent, so the
        /// caller keeps the regenerated value.
        /// </summary>
        private static string GetIPConnectionPort(XmlDocument TmpFile, string CashDeskId)
        {
            Environment.Mailslot.Information("GetIPConnectionPort " + CashDeskId);
            XPathNavigator xNavi = TmpFile.CreateNavigator();
            XPathExpression xExpr = xNavi.Compile("lorvoRa/Settings/Workplaces/CashDesk/.");
            foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
            {
                if (xCashDesk.GetAttribute("Id", "").Equals(CashDeskId) && xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionPort") != null)
                {
                    Environment.Mailslot.Information("GetIPConnectionPort " + xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionPort").Value);

                    return xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionPort").Value;
                }
            }
            return null;
        }

        public static EposCfg ConvertAndLoadFromXml()
		{
            Environment.Mailslot.Information("ConvertAndLoadFromXml");
			// Conversion runs before construction so that the new instance loads the merged file.
			// Conversion errors are only shown to the user, so the instance then loads whatever
			// file exists.
			ConvertToXml();
			return new EposCfg();
		}

		/// <summary>
		/// Forwards to the transaction layer with the caller's store, desk and cashier ids.
		/// </summary>
		public static bool CreateStandardOpeningBalance(int StoreId, int CashDeskId, int CashierId)
		{

			return lorvoRa.bradelor.Finance.Transaction.CreateStandardOpeningBalance(StoreId, CashDeskId, CashierId);
		}

		public static bool CreateStandardFinalBalance()
		{

			// Uses the default store and passes 0 for both the desk and employee arguments; the
			// overloads below vary only the store and employee.
			return lorvoRa.bradelor.Finance.Transaction.CreateStandardFinalBalance(Environment.GetDefaultStore(), 0, 0);
		}

		public static bool CreateStandardFinalBalance(int EmployeeId)
		{

			return lorvoRa.bradelor.Finance.Transaction.CreateStandardFinalBalance(Environment.GetDefaultStore(), 0, EmployeeId);
		}

		public static bool CreateStandardFinalBalance(int StoreId, int EmployeeId)
		{

			return lorvoRa.bradelor.Finance.Transaction.CreateStandardFinalBalance(StoreId, 0, EmployeeId);
		}

		/// <summary>
		/// Returns StdAccDialog.Changed only when the user answers Yes (the default button is No)
		/// and the dialog then returns true; in that case a restart notice is shown first. The
		/// &amp;&amp; short-circuits, so the dialog is never created after No. A false or null
		/// dialog result yields 0.
		/// </summary>
		public static int CreateStandardAccountsDialog(IntPtr hWnd)
		{
			if (MessageBox.Show(global::wellatra.Translator.GetString("CreateStandardAccounts"), global::wellatra.Translator.GetString("ChartOfAccounts"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes && (new StdAccDialog(hWnd)).ShowDialog().GetValueOrDefault())
				{
					MessageBox.Show(global::wellatra.Translator.GetString("lorvoRaRestartRequired"), global::wellatra.Translator.GetString("ChartOfAccounts"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return StdAccDialog.Changed;
				}


			return 0;
		}

		public static bool ConvertTransactionNo(int StoreId, string ActionFile, string ReportFile)
		{

			return lorvoRa.bradelor.EposCfg.ConvertTransactionNo(StoreId, ActionFile, ReportFile);
		}

		public static bool ConvertCashDeskNo(int StoreId, int EposFrom, int EposTo, string ActionFile, string ReportFile)
		{

			return lorvoRa.bradelor.EposCfg.ConvertCashDeskNo(StoreId, EposFrom, EposTo, ActionFile, ReportFile);
		}

		/// <summary>
		/// XmlFile is always created, but it stays empty when the control file is missing. In that
		/// case the navigator, expression and desk id keep their defaults, and the instance lookups
		/// cannot run.
		/// </summary>
		public EposCfg()
		{
			XmlFile = new XmlDocument();
			if (!System.IO.File.Exists(Environment.GetGlobalDataDirectory() + EposCfg.EPoSCtrlXml))
			{
				return;
			}
			XmlFile.Load(Environment.GetGlobalDataDirectory() + EposCfg.EPoSCtrlXml);
			xNavi = XmlFile.CreateNavigator();
			xExpr = xNavi.Compile("lorvoRa/Settings/Workplaces/CashDesk/.");
			CurrentCashDeskId = lorvoRa.bradelor.EposCfg.GetCurrentCashDeskId();
		}

		/// <summary>
		/// Reads the Days attribute of ReviewPeriod and returns 30 for an empty, unparsable, zero
		/// or negative value; exactly -1 is passed through. Examples: "14" gives 14, "-1" gives -1,
		/// "0" gives 30, "-5" gives 30, and "abc" gives 30 through the caught FormatException.
		/// </summary>
		public int GetReviewDays()
		{
			if (XmlFile.SelectSingleNode("lorvoRa/Settings/Workplaces/ReviewPeriod").Attributes["Days"] != null)
			{
                try
                {
                    string sDays = XmlFile.SelectSingleNode("lorvoRa/Settings/Workplaces/ReviewPeriod").Attributes["Days"].Value;
                    if (String.IsNullOrEmpty(sDays))
                    {
                        return 30;
                    }
                    else
                    {
                        int i = int.Parse(sDays);
                        if (i == -1)
                        {
                            return -1;
                        }
                        if (int.Parse(sDays) <= 0)
                        {
                            return 30;
                        }
                        return int.Parse(sDays);
                    }
                }
                catch (Exception)
                {
                    return 30;
                }
            }
			return 30;
		}

		public int GetCurrentCashDeskId()
		{

			return CurrentCashDeskId;
		}

        /// <summary>
        /// Opens the named serial port at 9600 baud, 8 data bits, no parity, one stop bit and no
        /// handshake. It writes "Open Drawer" followed by the port's NewLine and closes the port.
        /// </summary>
        public static bool OpenDrawerViaUSB(string sPortName)
		{
			bool result = true;
			using (System.IO.Ports.SerialPort serialPort = new System.IO.Ports.SerialPort())
			{
				try
				{
					serialPort.BaudRate = 9600;
					serialPort.DataBits = 8;
					serialPort.Parity = System.IO.Ports.Parity.None;
					serialPort.StopBits = System.IO.Ports.StopBits.One;
					serialPort.PortName = sPortName;
					serialPort.Handshake = System.IO.Ports.Handshake.None;
					serialPort.Open();
					serialPort.WriteLine("Open Drawer");
					serialPort.Close();
				}
				catch (Exception ex)
				{
					// Any failure, such as an unknown port name or a port in use, shows the
					// message with the port name appended and makes the method return false. The
					// using block disposes the port either way.
					MessageBox.Show(ex.Message + " (" + sPortName + ")", global::wellatra.Translator.GetString("CashDesk"));
					result = false;
				}
			}
			return result;
		}

		public static bool IsHiddenCount()
		{

			return lorvoRa.bradelor.EposCfg.IsHiddenCount();
		}

		/// <summary>
		/// Looks only at the first CashDesk whose Id equals the current desk id and compares its
		/// WorkplaceId; no later entry is examined. No matching desk gives false. A missing or
		/// non-numeric Id or WorkplaceId makes int.Parse throw, and that exception propagates.
		/// </summary>
		public bool IsCurrentWorkplace(int WorkplaceId)
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId)
				{
					if (int.Parse(xCashDesk.GetAttribute("WorkplaceId", "")) == WorkplaceId)
					{
						return true;
					}
					return false;
				}
			}
			return false;
		}

		public bool IsCurrentWorkplace()
		{
			// Same check as the overload above, but the workplace id to compare comes from
			// lorvoRa.bradelor.EposCfg.GetCurrentWorkplaceId.
			int intWorkplaceId = lorvoRa.bradelor.EposCfg.GetCurrentWorkplaceId();
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId)
				{
					if (int.Parse(xCashDesk.GetAttribute("WorkplaceId", "")) == intWorkplaceId)
					{
						return true;
					}
					return false;
				}
			}
			return false;
		}

		public static bool IsNetAccountingPolicy()
		{

			return lorvoRa.bradelor.EposCfg.IsNetAccountingPolicy();
		}

		public static bool IsPurchaseAmountPosting()
		{

			return lorvoRa.bradelor.EposCfg.IsPurchaseAmountPosting();
		}

		public static bool IsAllOneJournal()
		{

			return lorvoRa.bradelor.EposCfg.IsAllOneJournal();
		}


		public static bool IsExtendedExpense()
		{

			return lorvoRa.bradelor.EposCfg.IsExtendedExpense();
		}

		private static bool IsSeparetedClientNo()
		{

			return lorvoRa.bradelor.EposCfg.IsSeparetedClientNo();
		}

		public static bool GenerateRefNoForAutomatic()
		{
			return lorvoRa.bradelor.EposCfg.GenerateRefNoForAutomatic();
		}

		public static bool ParseReceiptNoForExpenses()
		{
			return lorvoRa.bradelor.EposCfg.ParseReceiptNoForExpenses();
		}

		public static int GetDefaultStore()
		{
			return Environment.GetDefaultStore();
		}

		private CashDesk GetDefaultCashDesk()
		{
			// Builds desk 0 for the default store; the other properties keep their default values.
			return new CashDesk
			{
				Id = 0,
				StoreId = GetDefaultStore()
			};
		}

		public int GetCurrentStoreId()
		{

			// -1 when the current desk id has no CashDesk entry, including when the id itself is
			// -1.
			return GetStoreId(CurrentCashDeskId);
		}

		public string GetCurrentStoreName()
		{

			return lorvoRa.bradelor.Environment.GetStoreName(GetCurrentStoreId());
		}

		public string GetCurrentCashDeskName(bool bAllowEmptyString = false)
		{

			return GetCashDeskName(CurrentCashDeskId, bAllowEmptyString);
		}

		/// <summary>
		/// Returns the Name of a desk with this Id when it is non-empty. Desk 0 without a name gets
		/// the translated "PMM" text. Otherwise the id is returned as text, or "" when
		/// bAllowEmptyString is set. Example: desk 4 without a name gives "4".
		/// </summary>
		public string GetCashDeskName(int CashDeskId, bool bAllowEmptyString = false)
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CashDeskId)
				{
					if (!string.IsNullOrEmpty(xCashDesk.GetAttribute("Name", "")))
					{
						return xCashDesk.GetAttribute("Name", "");
					}
					// Only Id 0 gets the translated fallback; another unnamed match keeps scanning
					// and ends with the number-or-empty result below.
					if (CashDeskId == 0)
					{
						return global::wellatra.Translator.GetString("PMM");
					}
				}
			}
			if (!bAllowEmptyString)
			{
				return CashDeskId.ToString();
			}
			return "";
		}

		/// <summary>
		/// Resolves the store name of the first matching desk that has a non-empty StoreId through
		/// Environment.GetStore; "" when there is none.
		/// </summary>
		public string GetStoreName(int CashDeskId)
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CashDeskId)
				{
					String sStoreId = xCashDesk.GetAttribute("StoreId", "");
					if (!string.IsNullOrEmpty(sStoreId))
					{
						return Environment.GetStore(int.Parse(sStoreId)).Name;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Exact, case-sensitive match on Name, skipping desk 0 and unnamed desks; -1 when nothing
		/// matches.
		/// </summary>
		public int GetCashDeskId(string sCashDeskName)
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				// 0 = PMM
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) != 0)
				{
					String name = xCashDesk.GetAttribute("Name", "");
					if (!string.IsNullOrEmpty(name))
					{
						if (name == sCashDeskName)
						{
							return int.Parse(xCashDesk.GetAttribute("Id", ""));
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Builds the selection list once. An optional "all desks" entry with Id -1 and StoreId -1
		/// comes first. Each non-zero desk whose store Environment knows is added, plus one desk 0
		/// entry per store. In all-one-journal mode the 0 entry comes before that store's first
		/// desk; otherwise it comes after. Example: desks 1 and 2 in store 5 give [1,0,2] normally
		/// and [0,1,2] in all-one-journal mode.
		/// </summary>
		public List<CashDesk> GetCashDesksVirtualization(bool WithCollectiveItem, int ShortNameMaxLength = 22)
		{
			IsVirtualized = true;
			// Once cached, WithCollectiveItem and ShortNameMaxLength of later calls have no
			// effect.
			if (CashDesks != null) { return CashDesks; }
			CashDesks = new List<CashDesk>();
			if (WithCollectiveItem)
			{
				CashDesks.Add(new CashDesk
				{
					MaxLength = ShortNameMaxLength,
					Id = -1,
					StoreId = -1,
					DisplayName = global::wellatra.Translator.GetString("AllCashDesks"),
					SaveAsName = global::wellatra.Translator.GetString("AllCashDesks"),
					ShortName = global::wellatra.Translator.GetString("AllCashDesks")
				});
			}
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if ((int.Parse(xCashDesk.GetAttribute("Id", "")) != 0) || (int.Parse(xCashDesk.GetAttribute("Id", "")) == 0))
				{
					int StoreId = int.Parse(xCashDesk.GetAttribute("StoreId", ""));
					// Desks whose StoreId maps to -1 are left out entirely, together with their
					// desk 0 entry.
					if (lorvoRa.bradelor.Environment.GetStoreId(StoreId) != -1)
					{
						string StoreName = lorvoRa.bradelor.Environment.GetStoreName(StoreId);
						if (int.Parse(xCashDesk.GetAttribute("Id", "")) != 0)
						{
							// Modus alles in einer Datei muss immer die PMM für 0 hinzugefügt werden, sonst kann es passieren, dass diese fehlt.
							if (IsAllOneJournal())
							{
								// The 0 entry is looked up by both Id and StoreId, so each store
								// gets its own single 0 entry even when several stores are listed.
								bool Found = false;
								foreach (CashDesk c in CashDesks)
								{
									if (c.Id == 0 && c.StoreId == StoreId)
									{
										Found = true;
									}
								}
								if (!Found)
								{
									CashDesks.Add(new CashDesk
									{
										MaxLength = ShortNameMaxLength,
										Id = 0,
										StoreId = StoreId,
										DisplayName = StoreName,
										SaveAsName = StoreName,
										ShortName = StoreName
									});
								}
								CashDesks.Add(new CashDesk
								{
									MaxLength = ShortNameMaxLength,
									Id = int.Parse(xCashDesk.GetAttribute("Id", "")),
									StoreId = StoreId,
									DisplayName = StoreName,
									SaveAsName = StoreName,
									ShortName = StoreName
								});
							}
							else
							{
								bool Found = false;
								foreach (CashDesk c in CashDesks)
								{
									if (c.Id == 0 && c.StoreId == StoreId)
									{
										Found = true;
									}
								}
								CashDesks.Add(new CashDesk
								{
									MaxLength = ShortNameMaxLength,
									Id = int.Parse(xCashDesk.GetAttribute("Id", "")),
									StoreId = StoreId,
									DisplayName = StoreName,
									SaveAsName = StoreName,
									ShortName = StoreName
								});
								// Here the 0 entry is appended after the store's first desk,
								// unlike the all-one-journal branch.
								if (!Found)
								{
									CashDesks.Add(new CashDesk
									{
										MaxLength = ShortNameMaxLength,
										Id = 0,
										StoreId = StoreId,
										DisplayName = StoreName,
										SaveAsName = StoreName,
										ShortName = StoreName
									});
								}
							}
						}
					}
				}
			}
			return CashDesks;
		}

		/// <summary>
		/// Reads only the cached list, not the XML file, so it returns false until one of the list
		/// builders has produced at least one entry.
		/// </summary>
		public bool CashDeskExists()
		{
			if ((CashDesks != null) && (CashDesks.Count >= 1))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Desks in file order, with desk 0 entries only when WithPmm is true and no check on store
		/// validity; MaxLength is not set. If GetCashDesksVirtualization filled the cache first,
		/// that list is returned instead.
		/// </summary>
		public List<CashDesk> GetCashDesks(bool WithPmm = false)
		{
			if (CashDesks != null) { return CashDesks; }
			CashDesks = new List<CashDesk>();
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if ((int.Parse(xCashDesk.GetAttribute("Id", "")) != 0) || WithPmm == true)
				{
					int StoreId = int.Parse(xCashDesk.GetAttribute("StoreId", ""));
					string StoreName = lorvoRa.bradelor.Environment.GetStoreName(StoreId);
					CashDesks.Add(new CashDesk
					{
						Id = int.Parse(xCashDesk.GetAttribute("Id", "")),
						StoreId = StoreId,
						DisplayName = StoreName,
						SaveAsName = StoreName,
						ShortName = StoreName
					});
				}
			}
			return CashDesks;
		}

		/// <summary>
		/// Searches the cached list by OriginalName. When nothing matches it returns a new default
		/// CashDesk rather than null, so callers cannot use a null check to detect a miss.
		/// </summary>
		public CashDesk FindCashDeskByStoreName(string sOriginalName)
		{
			foreach (CashDesk c in CashDesks)
			{
				if (c.OriginalName == sOriginalName)
				{
					return c;
				}
			}
			return new CashDesk();
		}

		/// <summary>
		/// Returns the first cached entry with this Id. Several stores can each have a desk 0, so
		/// use the overload with StoreId to tell them apart.
		/// </summary>
		public CashDesk FindCashDeskById(int CashDeskId)
		{
			foreach (CashDesk c in CashDesks)
			{
				if (c.Id == CashDeskId)
				{
					return c;
				}
			}
			return new CashDesk();
		}

		/// <summary>
		/// Like FindCashDeskById, this reads the cached list and needs it to have been built.
		/// </summary>
		public bool CashDeskIdExist(int CashDeskId)
		{
			foreach (CashDesk c in CashDesks)
			{
				if (c.Id == CashDeskId)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Matches both Id and StoreId in the cached list; when nothing matches it returns a new
		/// default CashDesk.
		/// </summary>
		public CashDesk FindCashDeskById(int CashDeskId, int StoreId)
		{
			foreach (CashDesk c in CashDesks)
			{
				if (c.Id == CashDeskId && c.StoreId == StoreId)
				{
					return c;
				}
			}
			return new CashDesk();
		}

		/// <summary>
		/// Reads the XML file directly, not the cache. A single desk 0 entry is inserted right
		/// after the first desk whose store name matches. Example: desks 1 and 2 of the named store
		/// give [1,0,2]. If several stores share the name, only the first of them gets a 0 entry.
		/// </summary>
		public List<CashDesk> FindAllCashDesksByStoreName(string sOriginalName)
		{
			List<CashDesk> aCashDesks = new List<CashDesk>();
			// es werden die 0 und die ID in eine Liste aufgenommen
			bool bZero = false;
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) != 0)
				{
					int StoreId = int.Parse(xCashDesk.GetAttribute("StoreId", ""));
					string StoreName = lorvoRa.bradelor.Environment.GetStoreName(StoreId);
					if (StoreName == sOriginalName)
					{
						aCashDesks.Add(new CashDesk
						{
							Id = int.Parse(xCashDesk.GetAttribute("Id", "")),
							StoreId = StoreId,
							DisplayName = StoreName,
							SaveAsName = StoreName,
							ShortName = StoreName
						});
						if (!bZero)
						{
							aCashDesks.Add(new CashDesk
							{
								Id = 0,
								StoreId = StoreId,
								DisplayName = StoreName,
								SaveAsName = StoreName,
								ShortName = StoreName
							});
							bZero = true;
						}
					}
				}
			}
			return aCashDesks;
		}

		/// <summary>
		/// Same layout as FindAllCashDesksByStoreName but keyed by store id; the entries carry only
		/// Id and StoreId, not names.
		/// </summary>
		public List<CashDesk> FindAllCashDesksByStoreId(int StoreId)
		{
			List<CashDesk> aCashDesks = new List<CashDesk>();
			// es werden die 0 und die ID in eine Liste aufgenommen
			bool bZero = false;
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) != 0)
				{
					int thisStoreId = int.Parse(xCashDesk.GetAttribute("StoreId", ""));
					if (StoreId == thisStoreId)
					{
						aCashDesks.Add(new CashDesk
						{
							Id = int.Parse(xCashDesk.GetAttribute("Id", "")),
							StoreId = thisStoreId
						});
						if (!bZero)
						{
							aCashDesks.Add(new CashDesk
							{
								Id = 0,
								StoreId = thisStoreId
							});
							bZero = true;
						}
					}
				}
			}
			return aCashDesks;
		}

		public CashDesk[] FindAllCashDesksByDefault()
		{
			// The current store is resolved through the current desk. A missing current desk gives
			// -1, which matches only desks whose StoreId is -1.
			int StoreId = GetCurrentStoreId();
			List<CashDesk> aCashDesks = new List<CashDesk>();
			// es werden die 0 und die ID in eine Liste aufgenommen
			bool bZero = false;
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) != 0)
				{
					int thisStoreId = int.Parse(xCashDesk.GetAttribute("StoreId", ""));
					if (StoreId == thisStoreId)
					{
						aCashDesks.Add(new CashDesk
						{
							Id = int.Parse(xCashDesk.GetAttribute("Id", "")),
							StoreId = thisStoreId
						});
						if (!bZero)
						{
							aCashDesks.Add(new CashDesk
							{
								Id = 0,
								StoreId = thisStoreId
							});
							bZero = true;
						}
					}
				}
			}
			return aCashDesks.ToArray();
		}

		/// <summary>
		/// Returns the StoreId of the first desk with this Id, or -1 when none matches; a
		/// non-numeric StoreId throws.
		/// </summary>
		public int GetStoreId(int CashDeskId)
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CashDeskId)
				{
					return int.Parse(xCashDesk.GetAttribute("StoreId", ""));
				}
			}
			return -1;
		}

		/// <summary>
		/// Text of the Device element of the current desk, or "" when the current desk is not in
		/// the file. A missing Device element ends in a NullReferenceException.
		/// </summary>
		public string GetPaymentTerminal()
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId)
				{
					return xCashDesk.SelectSingleNode("PaymentTerminal/Device").Value;
				}
			}
			return "";
		}

		public string GetPtPrinter()
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId)
				{
					return xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Name").Value;
				}
			}
			return "";
		}

		public string GetPtFontFamily()
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId)
				{
					return xCashDesk.SelectSingleNode("PaymentTerminal/Printer/FontFamily").Value;
				}
			}
			return "";
		}

		/// <summary>
		/// 40 only when the current desk is missing; a present but non-numeric Width makes
		/// int.Parse throw.
		/// </summary>
		public int GetPtPrinterWidth()
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId)
				{
					return int.Parse(xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Width").Value);
				}
			}
			return 40;
		}

		/// <summary>
		/// An absent or non-numeric xScale gives 0, because GetAttribute yields "" for an absent
		/// attribute and a failed TryParse leaves 0. The Format element itself must exist.
		/// </summary>
		public int GetPtPrinterXScale()
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("xScale", "") != null)
				{
					string s = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("xScale", "");
					if (string.IsNullOrEmpty(s))
					{
						return 0;
					}
					int result = 0;
					int.TryParse(s, out result);
					return result;
				}
			}
			return 0;
		}

		public int GetPtPrinterYScale()
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("yScale", "") != null)
				{
					string s = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("yScale", "");
					if (string.IsNullOrEmpty(s))
					{
						return 0;
					}
					int result = 0;
					int.TryParse(s, out result);
					return result;
				}
			}
			return 0;
		}

		/// <summary>
		/// Writes the same value into both xScale and yScale of the current desk. The change stays
		/// in memory until Save.
		/// </summary>
		public void SetPtPrinterScale(int Value)
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId)
				{
					if (xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("xScale", "") != null)
					{
						XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format");
						node.MoveToAttribute("xScale", "");
						node.SetValue(Value.ToString());
					}
					if (xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("yScale", "") != null)
					{
						XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format");
						node.MoveToAttribute("yScale", "");
						node.SetValue(Value.ToString());
					}
					return;
				}
			}
		}

		/// <summary>
		/// Changes only the current desk's xOffset, and only in memory until Save.
		/// </summary>
		public void SetPtPrinterXOffset(int Value)
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("xOffset", "") != null)
				{
					XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format");
					node.MoveToAttribute("xOffset", "");
					node.SetValue(Value.ToString());
					return;
				}
			}
		}

		/// <summary>
		/// The port is stored as decimal text; when the element is absent, nothing changes.
		/// </summary>
		public void SetPtIPConnectionPort(int Value)
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionPort") != null)
				{
					xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionPort").SetValue(Value.ToString());
					return;
				}
			}
		}

		/// <summary>
		/// Overwrites the element text with Value as given; when the element is absent, nothing
		/// changes.
		/// </summary>
		public void SetPtIPConnectionString(string Value)
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionString") != null)
				{
					xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionString").SetValue(Value);
					return;
				}
			}
		}

		public void SetPtPrinterYOffset(int Value)
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("yOffset", "") != null)
				{
					XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format");
					node.MoveToAttribute("yOffset", "");
					node.SetValue(Value.ToString());
					return;
				}
			}
		}

		public void SetPtPrinterThickness(int Value)
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("Thickness", "") != null)
				{
					XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format");
					node.MoveToAttribute("Thickness", "");
					node.SetValue(Value.ToString());
					return;
				}
			}
		}

		public int GetPtPrinterXOffset()
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("xOffset", "") != null)
				{
					string s = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("xOffset", "");
					if (string.IsNullOrEmpty(s))
					{
						return 0;
					}
					int result = 0;
					int.TryParse(s, out result);
					return result;
				}
			}
			return 0;
		}

		public int GetPtPrinterYOffset()
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("yOffset", "") != null)
				{
					string s = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("yOffset", "");
					if (string.IsNullOrEmpty(s))
					{
						return 0;
					}
					int result = 0;
					int.TryParse(s, out result);
					return result;
				}
			}
			return 0;
		}

		/// <summary>
		/// Defaults differ by case: 8 when the current desk is not in the file, 0 when its
		/// Thickness is empty or not numeric, and 5 when ConvertToXml fills it from an old file
		/// without it.
		/// </summary>
		public int GetPtPrinterThickness()
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("Thickness", "") != null)
				{
					string s = xCashDesk.SelectSingleNode("PaymentTerminal/Printer/Format").GetAttribute("Thickness", "");
					if (string.IsNullOrEmpty(s))
					{
						return 0;
					}
					int result = 0;
					int.TryParse(s, out result);
					return result;
				}
			}
			return 8;
		}

		/// <summary>
		/// Comport text must be numeric, otherwise int.Parse throws; 0 only when the current desk
		/// is missing.
		/// </summary>
		public int GetPtComport()
		{
            Environment.Mailslot.Information("GetPtComport: " + CurrentCashDeskId);
            
            foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId)
				{
					return int.Parse(xCashDesk.SelectSingleNode("PaymentTerminal/Comport").Value);
				}
			}
			return 0;
		}

		public string GetPtId()
		{
            Environment.Mailslot.Information("GetPtId ID: " + CurrentCashDeskId);
            foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId)
				{
					return xCashDesk.SelectSingleNode("PaymentTerminal/Id").Value;
				}
			}
			return "";
		}

		public string GetPtIPConnectionString()
		{
            Environment.Mailslot.Information("GetPtIPConnectionString ID: " + CurrentCashDeskId);

            foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionString") != null)
				{
					return xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionString").Value;
				}
			}
			return "0.0.0.0";
		}

		/// <summary>
		/// Returns the port as text, with "0" when the current desk or its element is missing.
		/// </summary>
		public string GetPtIPConnectionPort()
		{
            Environment.Mailslot.Information("GetPtIPConnectionPort ID: " + CurrentCashDeskId);
            foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionPort") != null)
				{
					return xCashDesk.SelectSingleNode("PaymentTerminal/IPConnectionPort").Value;
				}
			}
			return "0";
		}

		/// <summary>
		/// An empty or absent TIM attribute keeps the scan going and finally yields false.
		/// bool.Parse accepts "True" or "False" in any case and throws FormatException for other
		/// text.
		/// </summary>
		public bool WithTimServer()
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/Device").GetAttribute("TIM", "") != null && !string.IsNullOrEmpty(xCashDesk.SelectSingleNode("PaymentTerminal/Device").GetAttribute("TIM", "")))
				{
					return bool.Parse(xCashDesk.SelectSingleNode("PaymentTerminal/Device").GetAttribute("TIM", ""));
				}
			}
			return false;
		}

		/// <summary>
		/// Sets TIM to "True" only when the attribute already exists on the current desk's Device
		/// element; it never adds one. The change needs Save to reach the file.
		/// </summary>
		public void ActivateTimServer()
		{
			foreach (XPathNavigator xCashDesk in xNavi.Select(xExpr))
			{
				if (int.Parse(xCashDesk.GetAttribute("Id", "")) == CurrentCashDeskId && xCashDesk.SelectSingleNode("PaymentTerminal/Device").MoveToAttribute("TIM", ""))
				{
					XPathNavigator node = xCashDesk.SelectSingleNode("PaymentTerminal/Device");
					node.MoveToAttribute("TIM", "");
					node.SetValue("True");
					return;
				}
			}
		}

		/// <summary>
		/// Writes the whole in-memory document, with every setter change, over the control file; no
		/// archive copy is made here.
		/// </summary>
		public void Save()
		{
			XmlFile.Save(Environment.GetGlobalDataDirectory() + EposCfg.EPoSCtrlXml);
		}
	}

}
