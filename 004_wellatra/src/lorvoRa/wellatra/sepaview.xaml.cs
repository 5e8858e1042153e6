/*
 * Loads direct-debit entries for the keys passed in and shows them in a grid next to an archive of
 * earlier SEPA XML files. It writes the checked entries out as pain.008 direct-debit documents,
 * either as a real posting or as a test run. Five BackgroundWorkers do the slow work (initial
 * load, archive viewing, posting, testing, undo) and hand each row back to the UI thread through a
 * SynchronizationContext captured on the dispatcher. The click handlers check preconditions, lock
 * the controls and start the matching worker. m_DataTable is the grid source, m_DataToday keeps
 * the rows loaded at startup, and SepaConnectMap holds per-store creditor data read from
 * SepaConnect.xml. Each export lands in the archive folder, is copied to the configured target
 * folder, and gets a .ref file holding the day's rows.
 */
using Microsoft.Win32;
using Subsembly.Sepa;

using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Interop;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Text;
using System.Runtime.Serialization;
using System.Threading;
using System.Globalization;

namespace lorvoRa.wellatra
{
	public partial class SepaView : Window
    {
        /// <summary>
        /// Bound to the grid in the constructor, so the view changes by clearing and refilling this
        /// one collection, never by replacing it.
        /// </summary>
        private readonly ObservableCollection<SepaEntry> m_DataTable;
        /// <summary>
        /// Rows built by the initial load; DocumentSelectionChanged refills the grid from here when
        /// the "Today" archive item is chosen, and SerializeSepaFile writes it to the .ref file.
        /// </summary>
        private readonly ObservableCollection<SepaEntry> m_DataToday;
        /// <summary>
        /// Copy of the grid contents that Click_Pref uses to clear and re-add the rows so the grid
        /// rebuilds them.
        /// </summary>
        private readonly ObservableCollection<SepaEntry> m_BackupLst;
        /// <summary>
        /// Holds the rows read back from an archive's .ref file while the reference view is
        /// switched on in Click_Complete.
        /// </summary>
        private ObservableCollection<SepaEntry> m_ImageList;
        /// <summary>
        /// Grid rows saved by Click_Complete before the .ref rows replace them, and put back when
        /// the reference view is switched off.
        /// </summary>
        private readonly ObservableCollection<SepaEntry> m_TableData;
        /// <summary>
        /// Rows read from an archive file by LookingThread, collected here on the UI thread and
        /// moved into m_DataTable only when that worker completes.
        /// </summary>
        private readonly List<SepaEntry> m_Temporary = new List<SepaEntry>();
        /// <summary>
        /// Keys handed in by the caller; each one yields one row in InitialThreadDoWork, and a null
        /// array makes Post, Test and Undo refuse to run.
        /// </summary>
        public readonly uint[] m_Keys;
        /// <summary>
        /// Set when CreatingSEPA stops on an unsupported format, so the completion handlers restore
        /// the controls instead of reporting an empty export.
        /// </summary>
        private bool exportException;
        private readonly WindowInteropHelper InteropHelper;
        private readonly SepaFormats SepaFormats = new SepaFormats();
        /// <summary>
        /// Archive folder under the data path; archive files, their .bak copies and .ref files are
        /// all built by appending names to it.
        /// </summary>
        private readonly string sArchive;
        private readonly string sConnect;
        private readonly string DataPath;
        /// <summary>
        /// Collection date read from the viewed archive file; Undo turns it into the serial date it
        /// passes for each undone entry.
        /// </summary>
        private DateTime UndoRequestDate;
        private bool ShowRowNumbers;
        private bool ShowMyIBAN_BIC;
        private bool ShowMyClubmark;
        /// <summary>
        /// Whether branch splitting was on when the label was last built; Click_Pref compares it
        /// with the freshly reloaded setting to colour the label.
        /// </summary>
        private bool SplittingByBranch;
        /// <summary>
        /// Combo box source: index 0 is the "Today" item with an empty file path, and the archived
        /// files follow newest first.
        /// </summary>
        private readonly ObservableCollection<Archive> SepaArchive;
        private GarsavikSepaXml m_GarsavikSepaXml;
        private readonly XmlDocument xSepaConnect;
        private readonly XPathNavigator xNavi;
        private readonly XPathExpression xExpr;
        private Subsembly.Sepa.SepaDocument LastSepaFile;
        /// <summary>
        /// Requested collection dates for the FRST and RCUR groups; copied from the date pickers
        /// before an export, and set from an archive file when one is viewed.
        /// </summary>
        private DateTime? RequestFRSTDate;
        private DateTime? RequestRCURDate;
        /// <summary>
        /// Archive combo index currently shown; LookingThread and LastPosting read it from the
        /// worker thread.
        /// </summary>
        private int SelectedIndex;
        /// <summary>
        /// Last end-to-end ID built in CreatingSEPA, read by the UI-thread callback that marks the
        /// exported row.
        /// </summary>
        private string SharedEnd2End;
        private readonly SolidColorBrush errBrush = new SolidColorBrush(Colors.Gray);
        private readonly SolidColorBrush stdBrush = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// Stays true until CreatingSEPA writes at least one document, and selects the "nothing
        /// exported" message in the completion handlers.
        /// </summary>
        private bool isEmpty = true;
        private readonly BackgroundWorker InitialThread = new BackgroundWorker();
        private readonly BackgroundWorker UndoingThread = new BackgroundWorker();
        private readonly BackgroundWorker StoringThread = new BackgroundWorker();
        private readonly BackgroundWorker TestingThread = new BackgroundWorker();
        private readonly BackgroundWorker LookingThread = new BackgroundWorker();
        /// <summary>
        /// Captured inside a Dispatcher.BeginInvoke callback so it is the UI thread's context; the
        /// workers call Send on it, which blocks until the UI thread has handled each row.
        /// </summary>
        private SynchronizationContext _uiSysnContext;
        /// <summary>
        /// Per-store creditor data keyed by the store number parsed from SepaConnect.xml; whether
        /// it is empty decides how FindStores splits the export into files.
        /// </summary>
        private readonly Dictionary<int, SepaConnect> SepaConnectMap = new Dictionary<int, SepaConnect>();
        /// <summary>
        /// Choices for the status column, each pairing a localized text with a mode number; the
        /// ModeID values 1 and 5 set during export match the Posted and Tested entries.
        /// </summary>
        private readonly ObservableCollection<UndoMode> MyStatusPostingModes = new ObservableCollection<UndoMode>();

        /// <summary>
        /// Snapshot of control states taken before an export so a completion handler can restore
        /// them if the export stops on a format error; StatusColumn holds IsReadOnly, not
        /// IsEnabled.
        /// </summary>
        private struct PreExportSettings
        {
            public bool TestButton;
            public bool Progress;
            public bool PrefButton;
            public bool Archive;
            public bool ExitButton;
            public bool StatusColumn;
            public bool RequestFRST;
            public bool RequestRCUR;
            public bool PostButton;

            private PreExportSettings(
                bool testButton = false,
                bool progress = false,
                bool prefButton = false,
                bool archive = false,
                bool exitButton = false,
                bool statusColumn = false,
                bool requestFrst = false,
                bool requestRcur = false,
                bool postButton = false)
            {
                TestButton = testButton;
                Progress = progress;
                PrefButton = prefButton;
                Archive = archive;
                ExitButton = exitButton;
                StatusColumn = statusColumn;
                RequestFRST = requestFrst;
                RequestRCUR = requestRcur;
                PostButton = postButton;
            }
        }

        private PreExportSettings m_PreExportSettings;

        private delegate void LoadingData();

        private delegate void PostingData();

        /// <summary>
        /// The owner handle makes this WPF window owned by a native window; the same data path
        /// feeds both the connect file and the archive folder.
        /// </summary>
        public SepaView(IntPtr hWnd, uint[] pKeys)
			{
				global::wellatra.Translator.rUICulture = SepaEntry.UILanguage;
				InitializeComponent();
				InteropHelper = new WindowInteropHelper(this)
				{
					Owner = hWnd
				};
				m_Keys = pKeys;
				SepaArchive = new ObservableCollection<Archive>();
				m_DataTable = new ObservableCollection<SepaEntry>();
				m_DataToday = new ObservableCollection<SepaEntry>();
				m_BackupLst = new ObservableCollection<SepaEntry>();
				m_TableData = new ObservableCollection<SepaEntry>();
				m_ImageList = new ObservableCollection<SepaEntry>();
				SepaSDD.ItemsSource = m_DataTable;
				StatusColumn.ItemsSource = MyStatusPostingModes;
				sArchive = string.Empty;
				sConnect = string.Empty;
				// The stored path is joined to file names with no separator, so it has to end in
				// one; if the value is missing, null concatenates as empty and the paths become
				// relative.
				DataPath = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\Config\\", "GlobDataPath", null) as string;
				sConnect = DataPath + "SepaConnect.xml";
				sArchive = DataPath + "Archiv\\Sepa\\";
				// Creates the archive folder up front, so the Directory.GetFiles call in
				// SepaWindow_Loaded finds it.
				Directory.CreateDirectory(sArchive);
				if (File.Exists(sConnect))
				{
					xSepaConnect = new XmlDocument();
				}
				InitialThread.WorkerReportsProgress = true;
				UndoingThread.WorkerReportsProgress = true;
				StoringThread.WorkerReportsProgress = true;
				TestingThread.WorkerReportsProgress = true;
				LookingThread.WorkerReportsProgress = true;
				InitialThread.DoWork += new DoWorkEventHandler(InitialThreadDoWork);
				UndoingThread.DoWork += new DoWorkEventHandler(UndoingThreadDoWork);
				StoringThread.DoWork += new DoWorkEventHandler(StoringThreadDoWork);
				TestingThread.DoWork += new DoWorkEventHandler(TestingThreadDoWork);
				LookingThread.DoWork += new DoWorkEventHandler(LookingThreadDoWork);
				InitialThread.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
				UndoingThread.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
				StoringThread.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
				TestingThread.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
				LookingThread.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
				InitialThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(InitialThreadCompleted);
				UndoingThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UndoingThreadCompleted);
				StoringThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(StoringThreadCompleted);
				TestingThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TestingThreadCompleted);
				LookingThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LookingThreadCompleted);
				Progress.Visibility = Visibility.Visible;
				// The numbers 0 to 6 given here are the mode values that rows carry for the status
				// column.
				MyStatusPostingModes.Add(new UndoMode(((TextBlock)FindResource("Planned")).Text, 0));
				MyStatusPostingModes.Add(new UndoMode(((TextBlock)FindResource("Posted")).Text, 1));
				MyStatusPostingModes.Add(new UndoMode(((TextBlock)FindResource("Denied")).Text, 2));
				MyStatusPostingModes.Add(new UndoMode(((TextBlock)FindResource("Rejected")).Text, 3));
				MyStatusPostingModes.Add(new UndoMode(((TextBlock)FindResource("Reminded")).Text, 4));
				MyStatusPostingModes.Add(new UndoMode(((TextBlock)FindResource("Tested")).Text, 5));
				MyStatusPostingModes.Add(new UndoMode(((TextBlock)FindResource("Failed")).Text, 6));
				RequestFRST.SelectedDate = null;
				// Date pickers start empty and cannot show days before the first of the current
				// month.
				RequestFRST.DisplayDateStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
				RequestRCUR.SelectedDate = null;
				RequestRCUR.DisplayDateStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
				TopCheckbox.IsChecked = new bool?(false);
				if (File.Exists(sConnect))
				{
					xSepaConnect.Load(sConnect);
					xNavi = xSepaConnect.CreateNavigator();
					// Selects the ID attribute of every Store element; each ID is then used to
					// look up that store's child elements.
					xExpr = xNavi.Compile("SEPAConnect/Data/Store/@ID");
					foreach (XPathNavigator xpathNavigator in xNavi.Select(xExpr))
					{
						string xpath = string.Format("SEPAConnect/Data/Store[@ID='{0}']/CutoffDate", int.Parse(xpathNavigator.Value));
						string xpath2 = string.Format("SEPAConnect/Data/Store[@ID='{0}']/Name", int.Parse(xpathNavigator.Value));
						string xpath3 = string.Format("SEPAConnect/Data/Store[@ID='{0}']/IBAN", int.Parse(xpathNavigator.Value));
						string xpath4 = string.Format("SEPAConnect/Data/Store[@ID='{0}']/BIC", int.Parse(xpathNavigator.Value));
						string xpath5 = string.Format("SEPAConnect/Data/Store[@ID='{0}']/CreditorName", int.Parse(xpathNavigator.Value));
						string xpath6 = string.Format("SEPAConnect/Data/Store[@ID='{0}']/CreditorID", int.Parse(xpathNavigator.Value));
						string xpath7 = string.Format("SEPAConnect/Data/Store[@ID='{0}']/MandateIdentificationKind", int.Parse(xpathNavigator.Value));
						string xpath8 = string.Format("SEPAConnect/Data/Store[@ID='{0}']/BackwardCompatible", int.Parse(xpathNavigator.Value));
						XmlNode xmlNode = xSepaConnect.SelectSingleNode(xpath);
						XmlNode xmlNode2 = xSepaConnect.SelectSingleNode(xpath2);
						XmlNode xmlNode3 = xSepaConnect.SelectSingleNode(xpath3);
						XmlNode xmlNode4 = xSepaConnect.SelectSingleNode(xpath4);
						XmlNode xmlNode5 = xSepaConnect.SelectSingleNode(xpath6);
						XmlNode xmlNode6 = xSepaConnect.SelectSingleNode(xpath5);
						XmlNode xmlNode7 = xSepaConnect.SelectSingleNode(xpath7);
						XmlNode xmlNode8 = xSepaConnect.SelectSingleNode(xpath8);
						// A store is taken only when all eight child elements exist; a store with
						// any of them missing is silently left out of the map.
						if (xmlNode != null && xmlNode2 != null && xmlNode3 != null && xmlNode4 != null && xmlNode5 != null && xmlNode6 != null && xmlNode7 != null && xmlNode8 != null)
						{
							// The cutoff text is read by position as DD.MM.YYYY: characters 0-1
							// are the day, 3-4 the month and 6-9 the year; any other layout makes
							// the parse throw.
							DateTime cutoffDate = new DateTime(
								int.Parse(xmlNode.InnerText.Substring(6, 4)),
								int.Parse(xmlNode.InnerText.Substring(3, 2)),
								int.Parse(xmlNode.InnerText.Substring(0, 2)));
							SepaConnect item = new SepaConnect
							{
								CutoffDate = cutoffDate,
								Name = xmlNode2.InnerText,
								IBAN = xmlNode3.InnerText,
								BIC = xmlNode4.InnerText,
								CreditorID = xmlNode5.InnerText,
								CreditorName = xmlNode6.InnerText,
								MandateKind = xmlNode7.InnerText,
								BackwardCompatible = xmlNode8.InnerText
							};
							// Dictionary.Add throws on a repeated store ID, and int.Parse throws
							// on a non-numeric one, so either one aborts the constructor.
							SepaConnectMap.Add(int.Parse(xpathNavigator.Value), item);
						}
					}
				}
				// Only the initial load can be cancelled, which SepaWindow_Closing uses.
				InitialThread.WorkerSupportsCancellation = true;
			}

		/// <summary>
		/// Builds "SEPA_" plus a 14-digit timestamp, the store as three digits and the index as one
		/// digit, e.g. store 7 and index 1 give SEPA_yyyyMMddHHmmss_007_1; with ".xml" that is 29
		/// characters, which SepaWindow_Loaded parses back by position.
		/// </summary>
		private string GenerateMySEPAFileName(int Store, int Index)
		{
			return "SEPA_" + DateTime.Now.ToString("yyyyMMddHHmmss") + string.Format("_{0:D3}", Store) + string.Format("_{0:D1}", Index);
		}

		/// <summary>
		/// Keeps the grid as wide as the window whenever the window width changes.
		/// </summary>
		private void SepaWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.WidthChanged)
			{
				SepaSDD.Width = e.NewSize.Width;
			}
		}

		/// <summary>
		/// Returns true only if at least one entry is valid and every valid entry is checked; an
		/// empty list or one with no valid rows gives false.
		/// </summary>
		private bool GetStatusOfTopCheckbox()
		{
			bool flag = true;
			foreach (SepaEntry sepaEntry in m_DataTable)
			{
				if (sepaEntry.IsValid() && !sepaEntry.IsChecked)
				{
					flag = false;
				}
			}
			// Runs only when no valid row was unchecked; it still has to find one valid row, so a
			// table of only invalid rows leaves the header unchecked.
			if (flag)
			{
				foreach (SepaEntry sepaEntry2 in m_DataTable)
				{
					if (sepaEntry2.IsValid())
					{
						return flag;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The test button is hidden when the TestId setting is absent or "0", and shown for any
		/// other value.
		/// </summary>
		private void TestButtonVisibility()
		{
			string value = "0";
			if (m_GarsavikSepaXml.m_TestId != null)
			{
				value = m_GarsavikSepaXml.m_TestId.Value;
			}
			if (value == "0")
			{
				TestButton.Visibility = Visibility.Collapsed;
				return;
			}
			TestButton.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Row numbers are off if the settings file is missing or ShowNo is absent or "0".
		/// </summary>
		private bool ShowRowNo()
		{
			if (!GarsavikSepaXml.FileExist())
			{
				return false;
			}
			string value = "0";
			if (m_GarsavikSepaXml.m_ShowNo != null)
			{
				value = m_GarsavikSepaXml.m_ShowNo.Value;
			}
			if (value == "0")
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the branch label: by default the inactive text followed by the default store as
		/// three digits, replaced by the active text when DataId is "1".
		/// </summary>
		private void DisplayOption()
		{
			Option.Content = global::wellatra.Translator.GetString("OrderDataInfoIsNotActive");
			int store = Environment.GetDefaultStore();
			Label option = Option;
			option.Content += string.Format(" {0} {1:D3}", global::wellatra.Translator.GetString("PostingBranch"), store);
			SplittingByBranch = false;
			// SplittingByBranch mirrors the DataId setting at the time of this call.
			if (GarsavikSepaXml.FileExist() && m_GarsavikSepaXml.m_DataId != null && m_GarsavikSepaXml.m_DataId.Value == "1")
			{
				Option.Content = global::wellatra.Translator.GetString("OrderDataInfoIsActive");
				SplittingByBranch = true;
			}
		}

		/// <summary>
		/// Grays invalid rows and, when row numbers are on, pads the header to the digit count of
		/// the row total.
		/// </summary>
		private void LoadingRow(object sender, DataGridRowEventArgs e)
		{
			SepaEntry sepaEntry = e.Row.DataContext as SepaEntry;
			if (sepaEntry != null && !sepaEntry.IsValid())
			{
				e.Row.Foreground = errBrush;
			}
			else
			{
				e.Row.Foreground = stdBrush;
			}
			if (ShowRowNumbers)
			{
				// Example: with 57 rows the count is below 100, so row index 4 becomes header
				// "05"; 10000 or more rows get no padding.
				int num = e.Row.GetIndex() + 1;
				if (m_DataTable.Count < 10)
				{
					e.Row.Header = num.ToString("D1");
					return;
				}
				if (m_DataTable.Count < 100)
				{
					e.Row.Header = num.ToString("D2");
					return;
				}
				if (m_DataTable.Count < 1000)
				{
					e.Row.Header = num.ToString("D3");
					return;
				}
				if (m_DataTable.Count < 10000)
				{
					e.Row.Header = num.ToString("D4");
					return;
				}
				e.Row.Header = num.ToString();
			}
		}

		/// <summary>
		/// Builds the archive list from the XML files in the archive folder, disables the action
		/// buttons until the initial load completes, sets the optional columns from the settings,
		/// then starts InitialThread through the dispatcher.
		/// </summary>
		private void SepaWindow_Loaded(object Sender, RoutedEventArgs e)
		{
			m_GarsavikSepaXml = GarsavikSepaXml.Load();
			string[] array = null;
			array = Directory.GetFiles(sArchive, "*.xml");
			if (array == null)
			{
				array = new string[0];
			}
			// Names start with a timestamp, so sorting them by name sorts them by time for names
			// of the same layout; the loop below walks backwards to list the newest first.
			Array.Sort<string>(array);
			SepaArchive.Add(new Archive());
			SepaArchive[0].SepaFile = "";
			SepaArchive[0].SepaView = ((TextBlock)FindResource("Today")).Text;
			// num is the next slot in SepaArchive; slot 0 is already "Today".
			int num = 1;
			for (int i = array.Length - 1; i >= 0; i--)
			{
				string text = "";
				SepaArchive.Add(new Archive());
				SepaArchive[num].SepaFile = array[i];
				SepaArchive[num].SepaView = Path.GetFileName(SepaArchive[num].SepaFile);
				// A 27-character name has no index suffix and a 29-character one has it; both keep
				// the store at characters 20-22 and, in the long form, the index at 24.
				if (SepaArchive[num].SepaView.Length == 27 || SepaArchive[num].SepaView.Length == 29)
				{
					text = global::wellatra.Translator.GetString("Branch") + ": " + SepaArchive[num].SepaView.Substring(20, 3);
					// Only index 1 files name the cutoff date; that is the file holding mandates
					// signed on or before the store's cutoff.
					if (SepaArchive[num].SepaView.Length == 29 && SepaArchive[num].SepaView[24] == '1')
					{
						int key = Convert.ToInt32(SepaArchive[num].SepaView.Substring(20, 3));
						SepaConnect sepaConnect = new SepaConnect();
						if (SepaConnectMap.TryGetValue(key, out sepaConnect))
						{
							text += string.Format(" ({0} {1})", global::wellatra.Translator.GetString("MandateTo"), sepaConnect.CutoffDate.ToLongDateString());
						}
					}
				}
				// Characters 5-18 hold yyyyMMddHHmmss, so the file name becomes a readable date
				// and time, and the branch text is appended after it.
				SepaArchive[num].SepaView = new DateTime(int.Parse(SepaArchive[num].SepaView.Substring(5, 4)), int.Parse(SepaArchive[num].SepaView.Substring(9, 2)), int.Parse(SepaArchive[num].SepaView.Substring(11, 2)), int.Parse(SepaArchive[num].SepaView.Substring(13, 2)), int.Parse(SepaArchive[num].SepaView.Substring(15, 2)), int.Parse(SepaArchive[num].SepaView.Substring(17, 2))).ToString();
				if (1 <= text.Length)
				{
					SepaArchive[num].SepaView = SepaArchive[num].SepaView + " - " + text;
				}
				// Opening the file marks test exports; a file that fails to load is logged and
				// dropped from the list.
				try
				{
					if (IsTestDataFile(SepaArchive[num].SepaFile))
					{
						SepaArchive[num].SepaView = SepaArchive[num].SepaView + " " + ((TextBlock)FindResource("SEPAMessage_06")).Text;
					}
				}
				catch (Exception ex)
				{
					Environment.Mailslot.Information(SepaArchive[num].SepaFile);
					// The post-decrement keeps num pointing at the slot just freed, so the num++
					// below leaves it unchanged for the next file.
					SepaArchive.RemoveAt(num--);
					HandleException(ex);
				}
				num++;
			}
			if (SepaArchive != null && 2 <= SepaArchive.Count)
			{
				// Loads the newest archived document; index 1 exists only when at least one file
				// was listed.
				LastSepaFile = Subsembly.Sepa.SepaDocument.NewDocument(SepaArchive[1].SepaFile);
			}
			Archive.ItemsSource = SepaArchive;
			TestButtonVisibility();
			PrefButton.IsEnabled = false;
			StatusColumn.IsReadOnly = true;
			Archive.IsEnabled = false;
			ExitButton.IsEnabled = false;
			PostButton.IsEnabled = false;
			TestButton.IsEnabled = false;
			if (!ClubIDStatus())
			{
				ColClubmark.Visibility = Visibility.Collapsed;
			}
			else
			{
				ColClubmark.Visibility = Visibility.Visible;
			}
			if (!IBANIdStatus())
			{
				ColCreditorID.Visibility = Visibility.Collapsed;
				ColCreditorIBAN.Visibility = Visibility.Collapsed;
				ColCreditorBIC.Visibility = Visibility.Collapsed;
			}
			else
			{
				ColCreditorID.Visibility = Visibility.Visible;
				ColCreditorIBAN.Visibility = Visibility.Visible;
				ColCreditorBIC.Visibility = Visibility.Visible;
			}
			ShowRowNumbers = ShowRowNo();
			DisplayOption();
			// Deferred through the dispatcher so the context captured is the one current on the UI
			// thread when the worker starts.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				_uiSysnContext = SynchronizationContext.Current;
				InitialThread.RunWorkerAsync();
			}));
		}

		/// <summary>
		/// Builds one row per key on the worker thread, passing the three setting IDs to the reader
		/// (defaults 1, 0, 0), and adds each row on the UI thread through AddNativeData.
		/// </summary>
		private void InitialThreadDoWork(object Sender, DoWorkEventArgs e)
		{
			try
			{
				string id = "1";
				string id2 = "0";
				string id3 = "0";
				if (m_GarsavikSepaXml.m_FullId != null)
				{
					id = m_GarsavikSepaXml.m_FullId.Value;
				}
				if (m_GarsavikSepaXml.m_BankId != null)
				{
					id2 = m_GarsavikSepaXml.m_BankId.Value;
				}
				if (m_GarsavikSepaXml.m_DataId != null)
				{
					id3 = m_GarsavikSepaXml.m_DataId.Value;
				}
				// A null key array produces no rows; cancellation is checked before each key.
				for (int i = 0; ((m_Keys != null) && i < m_Keys.Length); ++i)
				{
					if (InitialThread.CancellationPending)
					{
						e.Cancel = true;
						return;
					}
					// The setting strings are parsed with uint.Parse, so a non-numeric value
					// throws and is caught below.
					var sepaEntry = new SepaEntry(new lorvoRa.bradelor.SepaEntry(m_Keys[i]).Read(uint.Parse(id), uint.Parse(id2), uint.Parse(id3)));
					// Send blocks until AddNativeData has run on the UI thread, so rows arrive in
					// key order.
					_uiSysnContext.Send(AddNativeData, sepaEntry);
					// Progress is the share of keys already done: with 4 keys it reports 0, 25, 50
					// and 75, so it never reaches 100 inside the loop.
					double num = 100.0 / m_Keys.Length * i;
					if (InitialThread != null)
					{
						InitialThread.ReportProgress((int)num);
					}
				}
			}
			catch (SepaExportException ex)
			{
				System.Windows.MessageBox.Show(ex.Message, "SEPA");
			}
			catch (Exception ex2)
			{
				System.Windows.MessageBox.Show(ex2.Message, "SEPA");
				HandleException(ex2);
			}
		}

		/// <summary>
		/// Reads the selected archive document and rebuilds one display row per transaction; rows
		/// are marked as signed and collected in m_Temporary.
		/// </summary>
		private void LookingThreadDoWork(object Sender, DoWorkEventArgs e)
		{
			// Reset to tick 0 and then overwritten by each payment information, so it ends up
			// holding the collection date of the last group in the file.
			UndoRequestDate = new DateTime(0L);
			Subsembly.Sepa.SepaDocument sepaDocument = Subsembly.Sepa.SepaDocument.NewDocument(SepaArchive[SelectedIndex].SepaFile);
			int num = 0;
			if (sepaDocument != null && sepaDocument.MessageType == SepaMessageType.DirectDebitPaymentInitiation)
			{
				SepaDirectDebitPaymentInitiation sepaDirectDebitPaymentInitiation = sepaDocument.Message as SepaDirectDebitPaymentInitiation;
				for (int i = 0; i < sepaDirectDebitPaymentInitiation.PaymentInformations.Count; i++)
				{
					SepaDirectDebitPaymentInformation sepaDirectDebitPaymentInformation = sepaDirectDebitPaymentInitiation.PaymentInformations[i] as SepaDirectDebitPaymentInformation;
					// FRST and RCUR dates are kept apart so LookingThreadCompleted can show them
					// in their own pickers.
					UndoRequestDate = sepaDirectDebitPaymentInformation.RequestedCollectionDate;
					if (sepaDirectDebitPaymentInformation.SequenceType == "FRST")
					{
						RequestFRSTDate = new DateTime?(sepaDirectDebitPaymentInformation.RequestedCollectionDate);
					}
					if (sepaDirectDebitPaymentInformation.SequenceType == "RCUR")
					{
						RequestRCURDate = new DateTime?(sepaDirectDebitPaymentInformation.RequestedCollectionDate);
					}
					for (int j = 0; j < sepaDirectDebitPaymentInformation.TransactionInformations.Count; j++)
					{
						SepaDirectDebitTransactionInformation sepaDirectDebitTransactionInformation = sepaDirectDebitPaymentInformation.TransactionInformations[j] as SepaDirectDebitTransactionInformation;
						SepaEntry sepaEntry = new SepaEntry();

						sepaEntry.IsSigned = true;
						sepaEntry.DebtorName = sepaDirectDebitTransactionInformation.Debtor.Name;
						sepaEntry.Amount = string.Format(CultureInfo.GetCultureInfo(Environment.GetCultureInfo()), "{0:C2}", Convert.ToDouble(sepaDirectDebitTransactionInformation.Amount));
						sepaEntry.DebtorIBAN = sepaDirectDebitTransactionInformation.DebtorAccountIBAN.IBAN;
						sepaEntry.DebtorBIC = sepaDirectDebitTransactionInformation.DebtorAgentBIC.BIC;
						sepaEntry.CreditorID = sepaDirectDebitTransactionInformation.CreditorSchemeIdentification;
						sepaEntry.CreditorName = sepaDirectDebitPaymentInformation.Creditor.Name;
						sepaEntry.CreditorIBAN = sepaDirectDebitPaymentInformation.CreditorAccountIBAN.IBAN;
						sepaEntry.CreditorBIC = sepaDirectDebitPaymentInformation.CreditorAgentBIC.BIC;
						sepaEntry.Mandate = sepaDirectDebitTransactionInformation.MandateIdentification;
						sepaEntry.DateOfSignature = sepaDirectDebitTransactionInformation.MandateDateOfSignature.ToString("d", CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
						sepaEntry.End2End = sepaDirectDebitTransactionInformation.EndToEndId;
						sepaEntry.OrderNo = "";
						sepaEntry.Rejected = 0;
						// A 35-character end-to-end ID has the posting layout built by
						// StoringThread: "01", then 12, 3, 3, 10 and 5 digits.
						if (!string.IsNullOrEmpty(sepaEntry.End2End) && sepaEntry.End2End.Length == 35)
						{
							sepaEntry.ModeID = 1;
							// For posting IDs the leading fields are passed back to GetInfo, which
							// fills in order number, rejection count, patient and club mark.
							if (sepaEntry.End2End[0] == '0' && sepaEntry.End2End[1] == '1')
							{
								uint oaid = uint.Parse(sepaEntry.End2End.Substring(2, 12));
								uint order = uint.Parse(sepaEntry.End2End.Substring(14, 3));
								string ordernumber = string.Empty;
								string patient = string.Empty;
								string clubmark = string.Empty;
								int rejected = 0;
								lorvoRa.bradelor.SepaEntry.GetInfo(oaid, order, sepaEntry.Mandate, ref ordernumber, ref rejected, ref patient, ref clubmark);
								sepaEntry.OrderNo = ordernumber;
								sepaEntry.Rejected = rejected;
								sepaEntry.Patient = patient;
								sepaEntry.Clubmark = clubmark;
							}
						}
						// A 28-character ID has the test layout "02", then 5, 3, 3, 10 and 5
						// digits, and is given mode 5.
						if (!string.IsNullOrEmpty(sepaEntry.End2End) && sepaEntry.End2End.Length == 28)
						{
							sepaEntry.ModeID = 5;
							if (sepaEntry.End2End[0] == '0' && sepaEntry.End2End[1] == '2')
							{
									// The order number is built from characters 7-9 and 2-6 of the
									// ID joined by a slash; both values are substrings, so they
									// are copied as they stand.
									sepaEntry.OrderNo = string.Format("{0:D3}/{1:D5}", sepaEntry.End2End.Substring(7, 3), sepaEntry.End2End.Substring(2, 5));
							}
						}
						// Searches the archive files older than the one shown for the same
						// mandate.
						sepaEntry.LastPosting = LastPosting(SelectedIndex, sepaEntry.Mandate);
						sepaEntry.IsGrayed = false;
						// Added through the UI thread to a buffer; the grid only receives the rows
						// when the worker completes.
						_uiSysnContext.Send(AddArchiveData, sepaEntry);
						// Progress is based on the document's declared transaction count; num
						// counts across all payment groups.
						double num4 = 100.0 / sepaDirectDebitPaymentInitiation.NumberOfTransactions * num++;
						if (LookingThread != null)
						{
							LookingThread.ReportProgress((int)num4);
						}
					}
				}
			}
		}

		/// <summary>
		/// Posts for real: rows are saved as posted and end-to-end IDs use the 35-character "01"
		/// layout.
		/// </summary>
		private void StoringThreadDoWork(object Sender, DoWorkEventArgs e)
		{
			try
			{
				// The format yields "01" plus 12, 3, 3, 10 and 5 digits, 35 characters in all,
				// which is the length Undo and archive viewing test for.
				CreatingSEPA(true, "01{0:D12}{1:D3}{2:D3}{3:D10}{4:D5}");
			}
			catch (SepaExportException)
			{
				exportException = true;
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message, "SEPA");
				HandleException(ex);
			}
		}

		/// <summary>
		/// Undoes each checked row that carries a 35-character posting ID by passing its parsed
		/// fields and the archive's collection date to Undo, then raises its rejection count on the
		/// UI thread.
		/// </summary>
		private void UndoingThreadDoWork(object Sender, DoWorkEventArgs e)
		{
			for (int i = 0; i < m_DataTable.Count; i++)
			{
				// Test IDs (28 characters) and rows with no ID are skipped but still count toward
				// progress.
				if (m_DataTable[i].IsChecked && m_DataTable[i].End2End != null && m_DataTable[i].End2End.Length == 35)
				{
					uint oaid = uint.Parse(m_DataTable[i].End2End.Substring(2, 12));
					uint filial = uint.Parse(m_DataTable[i].End2End.Substring(14, 3));
					uint unit = uint.Parse(m_DataTable[i].End2End.Substring(20, 10));
					uint orderline = uint.Parse(m_DataTable[i].End2End.Substring(30, 5));
					// Characters 2-13, 14-16, 20-29 and 30-34 are the first, second, fourth and
					// fifth fields of the posting layout; characters 17-19 are not used here.
					var serialdate = new Serialdate(UndoRequestDate.Day, UndoRequestDate.Month, UndoRequestDate.Year);
					lorvoRa.bradelor.SepaEntry.Undo(oaid, filial, unit, orderline, m_DataTable[i].Mandate, (uint)serialdate.GetSerialDate(), 0U);
					// Send waits until the rejection count has been raised on the UI thread.
					_uiSysnContext.Send(UndoData, m_DataTable[i]);
				}
				// Progress is measured over all rows, not only the checked ones.
				double num = 100.0 / m_DataTable.Count * i;
				if (UndoingThread != null)
				{
					UndoingThread.ReportProgress((int)num);
				}
			}
		}

		/// <summary>
		/// Builds a test export: rows are saved as not posted, and IDs use the 28-character "02"
		/// layout that IsTestDataFile and IsTestDataTable detect.
		/// </summary>
		private void TestingThreadDoWork(object Sender, DoWorkEventArgs e)
		{
			try
			{
				// "02" plus 5, 3, 3, 10 and 5 digits makes 28 characters.
				CreatingSEPA(false, "02{0:D5}{1:D3}{2:D3}{3:D10}{4:D5}");
			}
			catch (SepaExportException)
			{
				exportException = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "SEPA");
				HandleException(ex);
			}
		}

		/// <summary>
		/// Runs on the UI thread for each loaded row: it may replace creditor data and mandate from
		/// the store's connect entry, then decides whether the row starts checked, unchecked or
		/// grayed.
		/// </summary>
		private void AddNativeData(object Entry)
		{
			string value = "0";
			string value2 = "1";
			if (m_GarsavikSepaXml.m_TimeSpan != null)
			{
				value = m_GarsavikSepaXml.m_TimeSpan.Value;
			}
			if (m_GarsavikSepaXml.m_LockId != null)
			{
				value2 = m_GarsavikSepaXml.m_LockId.Value;
			}
			SepaEntry sepaEntry = Entry as SepaEntry;
			// Every row starts grayed and unchecked; only valid rows are freed below.
			sepaEntry.IsGrayed = true;
			sepaEntry.IsChecked = false;
			// The first three characters of the order number are the store number used as the
			// SepaConnectMap key.
			if (sepaEntry.IsValid() && 3 <= sepaEntry.OrderNo.Length)
			{
				int key = Convert.ToInt32(sepaEntry.OrderNo.Substring(0, 3));
				SepaConnect sepaConnect = new SepaConnect();
				if (SepaConnectMap.TryGetValue(key, out sepaConnect))
				{
					try
					{
						// The store's creditor data applies only to mandates signed on or before
						// its cutoff date.
						if (Convert.ToDateTime(sepaEntry.DateOfSignature, CultureInfo.GetCultureInfo(Environment.GetCultureInfo())) <= sepaConnect.CutoffDate)
						{
							bool? flag = sepaConnect.IsShort();
							bool? flag2 = sepaConnect.IsCompatible();
							sepaEntry.CreditorIBAN = Subsembly.Sepa.SepaIBAN.Capture(sepaConnect.IBAN);
							sepaEntry.CreditorBIC = Subsembly.Sepa.SepaBIC.Capture(sepaConnect.BIC);
							sepaEntry.CreditorName = sepaConnect.CreditorName.Trim();
							sepaEntry.CreditorID = sepaConnect.CreditorID.Trim();
							// IsShort and IsCompatible may each be null; only the flags that are
							// set are passed to GetMandate, and 0 is passed for a missing one.
							if (flag != null && flag2 == null)
							{
								sepaEntry.Mandate = lorvoRa.bradelor.SepaEntry.GetMandate(sepaEntry.DBKey, flag.Value ? 0U : 1U, 0U);
							}
							if (flag == null && flag2 != null)
							{
								sepaEntry.Mandate = lorvoRa.bradelor.SepaEntry.GetMandate(sepaEntry.DBKey, 0U, flag2.Value ? 1U : 0U);
							}
							if (flag != null && flag2 != null)
							{
								sepaEntry.Mandate = lorvoRa.bradelor.SepaEntry.GetMandate(sepaEntry.DBKey, flag.Value ? 0U : 1U, flag2.Value ? 1U : 0U);
							}
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, "SEPA");
						HandleException(ex);
					}
				}
			}
			// A valid row with no last posting is checked; otherwise it is checked only once more
			// days than TimeSpan have passed since the last posting.
			if (sepaEntry.IsValid())
			{
				sepaEntry.IsGrayed = false;
				if (sepaEntry.LastPosting.Length == 0)
				{
					sepaEntry.IsChecked = true;
				}
				else
				{
					DateTime t = default(DateTime);
					if (sepaEntry.LastPosting != null)
					{
						t = Convert.ToDateTime(sepaEntry.LastPosting, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
					}
					// Example: TimeSpan "30" and a last posting 10 days ago give 10, which is not
					// above 30, so with LockId "1" the row is grayed and unchecked; with another
					// LockId it stays unchecked but can be ticked.
					if ((DateTime.Today - t).Days > int.Parse(value))
					{
						sepaEntry.IsChecked = true;
					}
					else if (value2 == "1")
					{
						sepaEntry.IsGrayed = true;
						sepaEntry.IsChecked = false;
					}
				}
			}
			// The same object goes into all three lists, so later changes to a row show in each of
			// them.
			m_DataTable.Add(sepaEntry);
			m_DataToday.Add(sepaEntry);
			m_BackupLst.Add(sepaEntry);
		}

		/// <summary>
		/// Runs on the UI thread through Send; the buffer is moved into the grid in
		/// LookingThreadCompleted.
		/// </summary>
		private void AddArchiveData(object Entry)
		{
			m_Temporary.Add(Entry as SepaEntry);
		}

		/// <summary>
		/// Runs on the UI thread after a row has been undone in the backend.
		/// </summary>
		private void UndoData(object Entry)
		{
			SepaEntry sepaEntry = Entry as SepaEntry;
			sepaEntry.Rejected++;
		}

		/// <summary>
		/// Unlocks the window after the initial load; nothing is re-enabled when the load was
		/// cancelled by closing.
		/// </summary>
		private void InitialThreadCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				return;
			}
			Progress.Visibility = Visibility.Visible;
			Progress.IsIndeterminate = false;
			Progress.Value = 0.0;
			Progress.IsEnabled = false;
			TestButton.IsEnabled = true;
			PrefButton.IsEnabled = true;
			Archive.IsEnabled = true;
			PostButton.IsEnabled = true;
			ExitButton.IsEnabled = true;
			StatusColumn.IsReadOnly = true;
			RequestFRST.IsEnabled = false;
			RequestRCUR.IsEnabled = false;
			// A picker is enabled only if some valid row needs it: no last posting needs FRST, an
			// existing last posting needs RCUR; the loop stops once both are on.
			foreach (SepaEntry sepaEntry in m_DataTable)
			{
				if (sepaEntry.IsValid() && string.IsNullOrEmpty(sepaEntry.LastPosting))
				{
					RequestFRST.IsEnabled = true;
				}
				if (sepaEntry.IsValid() && !string.IsNullOrEmpty(sepaEntry.LastPosting))
				{
					RequestRCUR.IsEnabled = true;
				}
				if (RequestFRST.IsEnabled && RequestRCUR.IsEnabled)
				{
					break;
				}
			}
			TopCheckbox.IsChecked = new bool?(GetStatusOfTopCheckbox());
		}

		/// <summary>
		/// Moves the buffered archive rows into the grid, shows the file's collection dates and
		/// enables the reference view when a .ref file exists next to the archive file.
		/// </summary>
		private void LookingThreadCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			// m_DataTable was cleared in DocumentSelectionChanged, so after this loop it holds
			// only the viewed file's rows.
			foreach (SepaEntry item in m_Temporary)
			{
				m_DataTable.Add(item);
			}
			StatusColumn.IsReadOnly = true;
			RequestFRST.SelectedDate = RequestFRSTDate;
			RequestRCUR.SelectedDate = RequestRCURDate;
			if (IsTestDataTable())
			{
				UndoButton.IsEnabled = false;
				CopyButton.IsEnabled = false;
				StatusColumn.IsReadOnly = true;
			}
			TopCheckbox.IsChecked = new bool?(GetStatusOfTopCheckbox());
			// m_BackupLst was cleared on selection, so it now mirrors the grid.
			foreach (SepaEntry item2 in m_DataTable)
			{
				m_BackupLst.Add(item2);
			}
			Progress.Visibility = Visibility.Visible;
			Progress.IsIndeterminate = false;
			Progress.Value = 0.0;
			Progress.IsEnabled = false;
			Archive.IsEnabled = true;
			// The .ref file shares the archive file's name with another extension.
			string path = Path.ChangeExtension(SepaArchive[SelectedIndex].SepaFile, ".ref");
			if (File.Exists(path))
			{
				RefData.IsEnabled = true;
			}
			else
			{
				RefData.IsEnabled = false;
				return;
			}
			// The reference checkbox stays enabled only if the file deserializes without error;
			// the list itself is loaded later in Click_Complete.
			try
			{
				var dataContractSerializer = new DataContractSerializer(typeof(ObservableCollection<SepaEntry>));
				using (Stream stream = File.OpenRead(path))
				{
					dataContractSerializer.ReadObject(stream);
					return;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "SEPA");
				HandleException(ex);
				RefData.IsEnabled = false;
			}
		}

		/// <summary>
		/// Must run before the click handlers disable the controls so the saved states are the ones
		/// from before the export.
		/// </summary>
		private void SavePreExportSettings()
		{
			m_PreExportSettings.TestButton = TestButton.IsEnabled;
			m_PreExportSettings.Archive = this.Archive.IsEnabled;
			m_PreExportSettings.Progress = Progress.IsEnabled;
			m_PreExportSettings.PrefButton = PrefButton.IsEnabled;
			m_PreExportSettings.PostButton = PostButton.IsEnabled;
			m_PreExportSettings.ExitButton = ExitButton.IsEnabled;
			m_PreExportSettings.StatusColumn = StatusColumn.IsReadOnly;
			m_PreExportSettings.RequestFRST = RequestFRST.IsEnabled;
			m_PreExportSettings.RequestRCUR = RequestRCUR.IsEnabled;
		}

		/// <summary>
		/// Restores only the states captured by SavePreExportSettings; any other control keeps its
		/// current state.
		/// </summary>
		private void ResetPreExportSettings()
		{
			TestButton.IsEnabled = m_PreExportSettings.TestButton;
			Archive.IsEnabled = m_PreExportSettings.Archive;
			Progress.IsEnabled = m_PreExportSettings.Progress;
			PrefButton.IsEnabled = m_PreExportSettings.PrefButton;
			PostButton.IsEnabled = m_PreExportSettings.PostButton;
			ExitButton.IsEnabled = m_PreExportSettings.ExitButton;
			StatusColumn.IsReadOnly = m_PreExportSettings.StatusColumn;
			RequestFRST.IsEnabled = m_PreExportSettings.RequestFRST;
			RequestRCUR.IsEnabled = m_PreExportSettings.RequestRCUR;
		}

		/// <summary>
		/// Re-enables only Exit and keeps the archive list locked; an empty run caused by a format
		/// error restores the earlier control states instead of showing a message.
		/// </summary>
		private void StoringThreadCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			Progress.Visibility = Visibility.Visible;
			Progress.IsIndeterminate = false;
			Progress.Value = 0.0;
			Progress.IsEnabled = false;
			ExitButton.IsEnabled = true;
			Archive.IsEnabled = false;
			RefData.IsEnabled = false;
			// isEmpty is true when no document was written, either because nothing qualified or
			// because of a format error flagged in exportException.
			if (isEmpty)
			{
				if (exportException)
				{
					ResetPreExportSettings();
					return;
				}
				MessageBox.Show(((TextBlock)FindResource("SEPAMessage_09")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			else
			{
				MessageBox.Show(((TextBlock)FindResource("SEPAMessage_00")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		/// <summary>
		/// A worker exception arrives in e.Error; it is shown and logged instead of the success
		/// message.
		/// </summary>
		private void UndoingThreadCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			Progress.Visibility = Visibility.Visible;
			Progress.IsIndeterminate = false;
			Progress.Value = 0.0;
			Progress.IsEnabled = false;
			ExitButton.IsEnabled = true;
			Archive.IsEnabled = false;
			RefData.IsEnabled = false;
			if (e.Error != null)
			{
				MessageBox.Show(e.Error.Message, "SEPA");
				HandleException(e.Error);
				return;
			}
			MessageBox.Show(((TextBlock)FindResource("SEPAMessage_02")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}

		/// <summary>
		/// Same flow as StoringThreadCompleted, with the test-success message.
		/// </summary>
		private void TestingThreadCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			Progress.Visibility = Visibility.Visible;
			Progress.IsIndeterminate = false;
			Progress.Value = 0.0;
			Progress.IsEnabled = false;
			ExitButton.IsEnabled = true;
			Archive.IsEnabled = false;
			RefData.IsEnabled = false;
			if (isEmpty)
			{
				if (exportException)
				{
					ResetPreExportSettings();
					return;
				}
				MessageBox.Show(((TextBlock)FindResource("SEPAMessage_09")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			else
			{
				MessageBox.Show(((TextBlock)FindResource("SEPAMessage_05")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		/// <summary>
		/// Once the bar is at 100 it switches to indeterminate and ignores later reports; the
		/// workers compute their percentages with integer truncation.
		/// </summary>
		private void ProgressChanged(object Sender, ProgressChangedEventArgs e)
		{
			if (Progress.Value == 100.0)
			{
				Progress.IsIndeterminate = true;
				return;
			}
			Progress.Value = (double)e.ProgressPercentage;
		}

		private void CheckOldFormat()
		{
			string text = "";
			CheckOldFormat(ref text);
		}

		/// <summary>
		/// Reloads the settings and returns the configured format only if SepaFormats lists it;
		/// otherwise it warns and throws SepaExportException, which callers catch to abort. With no
		/// Format setting, sFormat keeps the caller's value.
		/// </summary>
		private void CheckOldFormat(ref string sFormat)
		{
			m_GarsavikSepaXml.Reload();
			if (m_GarsavikSepaXml.m_Format != null)
			{
				if (SepaFormats.Formats.Contains(m_GarsavikSepaXml.m_Format.Value))
				{
					sFormat = m_GarsavikSepaXml.m_Format.Value;
					return;
				}
				sFormat = SepaFormats.GetDefaultFormat();
				MessageBox.Show(global::wellatra.Translator.GetString("OldSepaFormat"), "SEPA");
				throw new SepaExportException("Old sepa format.");
			}
		}

		/// <summary>
		/// Builds a log line from message, source, target method and stack trace, using fixed
		/// German fallback texts when any of these is null.
		/// </summary>
		private void HandleException(Exception ex)
		{
			string messageDescription = ex.Message;
			string sourceDescription = string.Empty;
			try
			{
				sourceDescription = ex.Source;
			}
			catch (Exception)
			{
			}
			if (sourceDescription == null)
			{
				sourceDescription = "Unbekanntes Objekt.";
			}
			string stackTraceDescription = ex.StackTrace;
			if (stackTraceDescription == null)
			{
				stackTraceDescription = "Kein Stacktrace.";
			}
			MethodBase targetSite = ex.TargetSite;
			string targetDescription = (targetSite == null) ? "Unbekanntes Ziel." : targetSite.ToString();
			Environment.EventLog.Error("Sepafehler: " + sourceDescription + ". Mit Nachricht: " + messageDescription + ". Von Ziel: " + targetDescription + ". Mit Stacktrace: " + stackTraceDescription);
		}

		/// <summary>
		/// Writes one document per store/index pair from FindStores, each holding up to two payment
		/// groups: FRST for rows with no last posting and RCUR for the rest. Each accepted row is
		/// saved in the backend first and gets its end-to-end ID from the returned numbers. The
		/// archive file is rewritten after each added transaction.
		/// </summary>
		private void CreatingSEPA(bool bPost, string sTraceID)
		{
			exportException = false;
			isEmpty = true;
			// Example: with connect data present and splitting off, the default store yields pairs
			// (store,1) and (store,2); the filter below skips every row for index 1 and puts them
			// all in the index 2 file.
			SepaPair[] array = FindStores();
			int num = 0;
			SepaConnect pConnect = new SepaConnect();
			// Every pair gets its own file name, settings and payment groups, so nothing carries
			// over between files except the progress counter.
			for (int i = 0; i < array.Length; i++)
			{
				string text = "";
				string text2 = "urn:iso:std:iso:20022:tech:xsd:pain.008.003.02";
				string value = "0";
				string value2 = "0";
				string id = "";
				bool flag = false;
				// The settings are reloaded on each pass; CheckOldFormat throws out of the loop
				// when the format is not supported.
				if (GarsavikSepaXml.FileExist())
				{
					m_GarsavikSepaXml.Reload();
					if (m_GarsavikSepaXml.m_TargetDir != null)
					{
						text = m_GarsavikSepaXml.m_TargetDir.Value;
					}
					CheckOldFormat(ref text2);
					if (m_GarsavikSepaXml.m_PairId != null)
					{
						value = m_GarsavikSepaXml.m_PairId.Value;
					}
					if (m_GarsavikSepaXml.m_CodeId != null)
					{
						value2 = m_GarsavikSepaXml.m_CodeId.Value;
					}
					if (m_GarsavikSepaXml.m_TextId != null)
					{
						id = HelperFunctions.TextIDToAlpha(m_GarsavikSepaXml.m_TextId.Value);
					}
					if (m_GarsavikSepaXml.m_DataId != null && m_GarsavikSepaXml.m_DataId.Value == "1")
					{
						flag = true;
					}
				}
				// Four paths share one base name: the copy in the target folder, the archive file,
				// its backup and the .ref file.
				string fileName = GenerateMySEPAFileName(array[i].Store, array[i].Index);
				string text3 = text + fileName + ".xml";
				string text4 = sArchive + fileName + ".xml";
				string text5 = sArchive + fileName + ".bak";
				string text6 = sArchive + fileName + ".ref";

				// Maps the configured format text to a known message layout; unknown texts fall
				// back to pain.008.003.02.
				SepaWellKnownMessageInfos id2 = default(SepaWellKnownMessageInfos);
				id2 = SepaWellKnownMessageInfos.Pain_008_003_02;
				switch (text2)
				{
				case "Generic pain.008.001.01":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_02;
					break;
				case "Generic pain.008.001.02":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_02;
					break;
				case "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02":
					id2 = SepaWellKnownMessageInfos.Pain_008_003_02;
					break;
				case "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02:nl":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_02;
					break;
				case "urn:iso:std:iso:20022:tech:xsd:pain.008.002.02":
					id2 = SepaWellKnownMessageInfos.Pain_008_002_02;
					break;
				case "urn:iso:std:iso:20022:tech:xsd:pain.008.003.02":
					id2 = SepaWellKnownMessageInfos.Pain_008_003_02;
					break;
				case "APC:STUZZA:payments:ISO:pain:008:001:01:austrian:002":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_02_AT_001;
					break;
				case "APC:STUZZA:payments:ISO:pain:008:001:02:001:austrian:002":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_02_AT_001;
					break;
				case "ISO:pain.008.001.02:APC:STUZZA:payments:001":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_02_AT_001;
					break;
				case "Swiss pain.008.001.02.chsdd.02":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_02_CHSDD_02;
					break;
				case "ISO:pain.008.001.02:APC:STUZZA:payments:002":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_02_AT_002;
					break;
				case "ISO:pain.008.001.02:APC:STUZZA:payments:003":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_02_AT_003;
					break;
				case "urn:sepade:xsd:pain.008.001.01":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_01;
					break;
				case "urn:sepade:xsd:pain.008.001.02":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_01;
					break;
				case "urn:swift:xsd:$pain.008.002.01":
					id2 = SepaWellKnownMessageInfos.Pain_008_002_02;
					break;
				case "urn:swift:xsd:$pain.008.002.02":
					id2 = SepaWellKnownMessageInfos.Pain_008_002_02;
					break;
				case "Swiss pain.008.001.02.ch.03":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_02_CH_03;
					break;
				case "urn:iso:std:iso:20022:tech:xsd:pain.008.001.08":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_08;
					break;
				case "urn:iso:std:iso:20022:tech:xsd:pain.008.001.08:nl":
					id2 = SepaWellKnownMessageInfos.Pain_008_001_08;
					break;
				default:
					id2 = SepaWellKnownMessageInfos.Pain_008_003_02;
					break;
				}
				// Two payment groups are created up front, but each is attached to the message
				// only when its first row arrives.
				SepaMessageInfo sepaMessageInfo = SepaMessageInfo.Create(id2);
				SepaDirectDebitPaymentInitiation sepaDirectDebitPaymentInitiation = sepaMessageInfo.NewMessage() as SepaDirectDebitPaymentInitiation;
				SepaDirectDebitPaymentInformation sepaDirectDebitPaymentInformation = sepaDirectDebitPaymentInitiation.NewPaymentInformation() as SepaDirectDebitPaymentInformation;
				SepaDirectDebitPaymentInformation sepaDirectDebitPaymentInformation2 = sepaDirectDebitPaymentInitiation.NewPaymentInformation() as SepaDirectDebitPaymentInformation;
				// Identifications are timestamps to the second, so the two-second pause makes the
				// FRST and RCUR identifications differ.
				sepaDirectDebitPaymentInformation.PaymentInformationIdentification = DateTime.Now.ToString("yyyyMMddHHmmss");
				Thread.Sleep(2000);
				sepaDirectDebitPaymentInformation2.PaymentInformationIdentification = DateTime.Now.ToString("yyyyMMddHHmmss");
				sepaDirectDebitPaymentInformation.BatchBooking = default(SepaTriState);
				sepaDirectDebitPaymentInformation2.BatchBooking = default(SepaTriState);
				sepaDirectDebitPaymentInformation.LocalInstrumentCode = "CORE";
				sepaDirectDebitPaymentInformation2.LocalInstrumentCode = "CORE";
				sepaDirectDebitPaymentInformation.SequenceType = "FRST";
				sepaDirectDebitPaymentInformation2.SequenceType = "RCUR";
				// Without a picked date the collection date defaults to today.
				if (!RequestFRSTDate.HasValue)
				{
					sepaDirectDebitPaymentInformation.RequestedCollectionDate = DateTime.Today;
				}
				else
				{
					sepaDirectDebitPaymentInformation.RequestedCollectionDate = RequestFRSTDate.Value;
				}
				if (!RequestRCURDate.HasValue)
				{
					sepaDirectDebitPaymentInformation2.RequestedCollectionDate = DateTime.Today;
				}
				else
				{
					sepaDirectDebitPaymentInformation2.RequestedCollectionDate = RequestRCURDate.Value;
				}
				// flag2 and flag3 record whether the FRST or RCUR group has been attached; they
				// also decide below how the finished file is copied.
				bool flag2 = false;
				bool flag3 = false;
				foreach (SepaEntry sepaEntry in m_DataTable)
				{
					if (!sepaEntry.IsValid() || !sepaEntry.IsChecked)
					{
						continue;
					}
					// With branch splitting on, a file takes only rows belonging to its store.
					if (flag && !sepaEntry.IsBranch(array[i].Store))
					{
						continue;
					}
					// When the store has connect data, index 1 takes signatures on or before the
					// cutoff and index 2 takes later ones; without connect data, index 1 files
					// take nothing.
					if (flag && SepaConnectMap.TryGetValue(array[i].Store, out pConnect))
					{
						DateTime regTime = Convert.ToDateTime(sepaEntry.DateOfSignature, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
						if (regTime <= pConnect.CutoffDate && 2 == array[i].Index)
						{
							continue;
						}
						if (regTime > pConnect.CutoffDate && 1 == array[i].Index)
						{
							continue;
						}
					}
					else if (1 == array[i].Index)
					{
						continue;
					}
					// Creditor fields come from each accepted row in turn, so the last accepted
					// row's values are the ones written; the CodeId flag and a limit of 69 are
					// passed to SepaSettings.Convert.
					sepaDirectDebitPaymentInitiation.InitiatingParty.Name = SepaSettings.Convert(value2 == "1", sepaEntry.CreditorName, 69);
					sepaDirectDebitPaymentInformation.Creditor.Name = SepaSettings.Convert(value2 == "1", sepaEntry.CreditorName, 69);
					sepaDirectDebitPaymentInformation2.Creditor.Name = SepaSettings.Convert(value2 == "1", sepaEntry.CreditorName, 69);
					sepaDirectDebitPaymentInformation.CreditorAccountIBAN = new Subsembly.Sepa.SepaIBAN(Subsembly.Sepa.SepaIBAN.Capture(sepaEntry.CreditorIBAN));
					sepaDirectDebitPaymentInformation2.CreditorAccountIBAN = new Subsembly.Sepa.SepaIBAN(Subsembly.Sepa.SepaIBAN.Capture(sepaEntry.CreditorIBAN));
					sepaDirectDebitPaymentInformation.CreditorAgentBIC = new Subsembly.Sepa.SepaBIC(Subsembly.Sepa.SepaBIC.Capture(sepaEntry.CreditorBIC));
					sepaDirectDebitPaymentInformation2.CreditorAgentBIC = new Subsembly.Sepa.SepaBIC(Subsembly.Sepa.SepaBIC.Capture(sepaEntry.CreditorBIC));
					SepaDirectDebitTransactionInformation sepaDirectDebitTransactionInformation;
					// An empty last-posting text puts the row in the FRST group, anything else in
					// RCUR.
					if (sepaEntry.LastPosting.Length == 0)
					{
						if (!flag2)
						{
							sepaDirectDebitPaymentInitiation.PaymentInformations.Add(sepaDirectDebitPaymentInformation);
						}
						flag2 = true;
						sepaDirectDebitTransactionInformation = (sepaDirectDebitPaymentInformation.NewTransactionInformation() as SepaDirectDebitTransactionInformation);
					}
					else
					{
						if (!flag3)
						{
							sepaDirectDebitPaymentInitiation.PaymentInformations.Add(sepaDirectDebitPaymentInformation2);
						}
						flag3 = true;
						sepaDirectDebitTransactionInformation = (sepaDirectDebitPaymentInformation2.NewTransactionInformation() as SepaDirectDebitTransactionInformation);
					}
					sepaDirectDebitTransactionInformation.CreditorSchemeIdentification = Subsembly.Sepa.SepaCreditorID.Capture(sepaEntry.CreditorID);
					sepaDirectDebitTransactionInformation.Debtor.Name = SepaSettings.Convert(value2 == "1", sepaEntry.DebtorName, 69);
					// A bad debtor IBAN or BIC is reported under the debtor's name and the row is
					// skipped before anything is saved in the backend.
					try
					{
						string text8 = sepaEntry.DebtorBIC;
						// For the pain.008.001.08 formats an 11-character BIC ending in "XXX" is
						// cut to 8 characters, e.g. ABCDDEFFXXX becomes ABCDDEFF.
						if (text8.Length == 11)
						{
							if (text2 == "urn:iso:std:iso:20022:tech:xsd:pain.008.001.08" || text2 == "urn:iso:std:iso:20022:tech:xsd:pain.008.001.08:nl")
							{
								if (text8.Substring(text8.Length - 3, 3) == "XXX")
								{
									text8 = text8.Substring(0, text8.Length - 3);
								}
							}
						}
						sepaDirectDebitTransactionInformation.DebtorAccountIBAN = new Subsembly.Sepa.SepaIBAN(Subsembly.Sepa.SepaIBAN.Capture(sepaEntry.DebtorIBAN));
						sepaDirectDebitTransactionInformation.DebtorAgentBIC = new Subsembly.Sepa.SepaBIC(Subsembly.Sepa.SepaBIC.Capture(text8));
					}
					catch (Subsembly.Sepa.SepaException ex)
					{
						MessageBox.Show(ex.Message, sepaEntry.DebtorName);
						continue;
					}
					catch (Exception ex2)
					{
						MessageBox.Show(ex2.Message, sepaEntry.DebtorName);
						HandleException(ex2);
						continue;
					}
					sepaDirectDebitTransactionInformation.MandateIdentification = sepaEntry.Mandate;
					sepaDirectDebitTransactionInformation.MandateDateOfSignature = Convert.ToDateTime(sepaEntry.DateOfSignature, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
					sepaDirectDebitTransactionInformation.Amount = decimal.Parse(sepaEntry.Amount, NumberStyles.Currency, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
					// Save fills these five numbers, which become the five numeric fields of the
					// end-to-end ID, and returns the remittance text; bPost decides whether the
					// row is saved as posted.
					uint value3 = 0U;
					uint value4 = 0U;
					uint value5 = 0U;
					uint value6 = 0U;
					uint value7 = 0U;
					string text9 = lorvoRa.bradelor.SepaEntry.Save(sepaEntry.DBKey, bPost, sepaEntry.Mandate, id,
						ref value3, ref value4, ref value5, ref value6, ref value7);
					// A zero first number means the row got no ID, so it is not added to a group
					// and no file is written for it.
					if (value3 != 0U)
					{
						sepaDirectDebitTransactionInformation.EndToEndId = string.Format(sTraceID, new object[]
						{
							value3,
							value4,
							value5,
							value6,
							value7
						});
						// The remittance text is converted with a 140 limit, then cut to 50
						// characters, and set only if it is Latin-1.
						text9 = SepaSettings.Convert(true, text9, 140);
						if (text9.Length > 50)
						{
							text9 = text9.Substring(0, 50);
						}
						if (Subsembly.Sepa.SepaUtil.IsLatin1(text9))
						{
							sepaDirectDebitTransactionInformation.RemittanceInformation = text9;
						}
						// The transaction joins the same group its information object came from.
						if (sepaEntry.LastPosting.Length == 0)
						{
							sepaDirectDebitPaymentInformation.TransactionInformations.Add(sepaDirectDebitTransactionInformation);
						}
						else
						{
							sepaDirectDebitPaymentInformation2.TransactionInformations.Add(sepaDirectDebitTransactionInformation);
						}
						SharedEnd2End = sepaDirectDebitTransactionInformation.EndToEndId;
						// Send runs on the UI thread and waits, so SharedEnd2End still holds this
						// row's ID when the callback reads it.
						_uiSysnContext.Send(delegate (object Entry)
						{
							SepaEntry sepaEntry5 = Entry as SepaEntry;
							sepaEntry5.IsGrayed = true;
							if (!string.IsNullOrEmpty(SharedEnd2End))
							{
								if (bPost)
								{
									sepaEntry5.End2End = SharedEnd2End.Substring(2, 12);
								}
								else
								{
									sepaEntry5.End2End = SharedEnd2End.Substring(2, 8);
								}
							}
							if (bPost)
							{
								sepaEntry5.ModeID = 1;
								return;
							}
							else
							{
								sepaEntry5.ModeID = 5;
							}
						}, sepaEntry);
						// The whole message is written again after each transaction, so the
						// archive file always holds every row saved so far.
						var sepaDocument = new Subsembly.Sepa.SepaDocument(sepaMessageInfo, sepaDirectDebitPaymentInitiation);
						try
						{
							sepaDocument.WriteDocument(text4);
							isEmpty = false;
							// This format is written with the 003.02 message info and the
							// namespace text is swapped to 001.02 afterwards.
							if (text2 == "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02")
							{
								var stringBuilder = new StringBuilder(File.ReadAllText(text4));
								stringBuilder.Replace("urn:iso:std:iso:20022:tech:xsd:pain.008.003.02", "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02");
								stringBuilder.Replace("urn:iso:std:iso:20022:tech:xsd:pain.008.003.02 pain.008.003.02.xsd", "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02 pain.008.003.02.xsd");
								File.WriteAllText(text4, stringBuilder.ToString());
							}
							// For the :nl variant a bare <Document> tag in the written file is
							// given explicit xsi and default namespace attributes.
							if (text2 == "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02:nl")
							{
								var stringBuilder2 = new StringBuilder(File.ReadAllText(text4));
								string text10 = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02";
								string text11 = "http://www.w3.org/2001/XMLSchema-instance";
								stringBuilder2.Replace("<Document>", string.Format("<Document xmlns:xsi={0}{1}{2} xmlns={3}{4}{5}>", new object[]
								{
									'"',
									text11,
									'"',
									'"',
									text10,
									'"'
								}));
								File.WriteAllText(text4, stringBuilder2.ToString());
							}
						}
						catch (Subsembly.Sepa.SepaException ex3)
						{
							// A write failure deletes the archive file and ends the whole export,
							// including the remaining pairs.
							MessageBox.Show(ex3.Message);
							File.Delete(text4);
							return;
						}
						catch (Exception ex4)
						{
							MessageBox.Show(ex4.Message);
							File.Delete(text4);
							HandleException(ex4);
							return;
						}
						// The backup is refreshed after each successful write and removed once the
						// pair is done.
						File.Copy(text4, text5, true);
					}
					// Progress counts only accepted rows but divides by all rows, e.g. 3 exported
					// out of 12 rows ends at 25.
					double num2 = 100.0 / m_DataTable.Count * num++;
					if (bPost && StoringThread != null)
					{
						StoringThread.ReportProgress((int)num2);
					}
					if (!bPost && TestingThread != null)
					{
						TestingThread.ReportProgress((int)num2);
					}
				}
				// The backup is deleted whether or not a document was written.
				if (File.Exists(text5))
				{
					File.Delete(text5);
				}
				// If at least one group was used, the archive file is copied to the target folder
				// and the day's rows are serialized next to it; if no group was used, any copy in
				// the target folder is deleted.
				if (File.Exists(text4) && text3 != "")
				{
					if (flag2 && !flag3)
					{
						File.Copy(text4, text3, true);
						SerializeSepaFile(text6);
					}
					if (!flag2 & flag3)
					{
						File.Copy(text4, text3, true);
						SerializeSepaFile(text6);
					}
					if (!flag2 && !flag3)
					{
						File.Delete(text3);
					}
					// Only a file holding both FRST and RCUR groups is split, and only when PairId
					// is "1".
					if (flag2 & flag3)
					{
						File.Copy(text4, text3, true);
						SerializeSepaFile(text6);
						if (value == "1")
						{
							SeperatedBySequenzeType(text3);
						}
					}
				}
			}
		}

		/// <summary>
		/// The creditor columns are off when the settings file is missing or MyIban is absent or
		/// "0".
		/// </summary>
		private bool IBANIdStatus()
		{
			if (!GarsavikSepaXml.FileExist())
			{
				return false;
			}
			string value = "0";
			if (m_GarsavikSepaXml.m_MyIban != null)
			{
				value = m_GarsavikSepaXml.m_MyIban.Value;
			}
			if (value == "0")
			{
				return false;
			}
			return true;
		}

		private bool ClubIDStatus()
		{
			if (!GarsavikSepaXml.FileExist())
			{
				return false;
			}
			string value = "0";
			if (m_GarsavikSepaXml.m_ClubId != null)
			{
				value = m_GarsavikSepaXml.m_ClubId.Value;
			}
			if (value == "0")
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The grid holds a test export when its first row's end-to-end ID starts with "02", the
		/// test prefix.
		/// </summary>
		private bool IsTestDataTable()
		{
			if (1 <= m_DataTable.Count && m_DataTable[0].End2End != null && 2 <= m_DataTable[0].End2End.Length && m_DataTable[0].End2End[0] == '0' && m_DataTable[0].End2End[1] == '2')
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Today's rows carry no end-to-end ID until exported, so an empty ID in the first row
		/// marks today's list.
		/// </summary>
		private bool IsTodayDataTable()
		{
			if (1 <= m_DataTable.Count && string.IsNullOrEmpty(m_DataTable[0].End2End))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true as soon as any transaction's end-to-end ID starts with "02"; a file that is
		/// not a direct-debit initiation gives false.
		/// </summary>
		private bool IsTestDataFile(string sFile)
		{
			Subsembly.Sepa.SepaDocument sepaDocument = Subsembly.Sepa.SepaDocument.NewDocument(sFile);
			if (sepaDocument != null && sepaDocument.MessageType == SepaMessageType.DirectDebitPaymentInitiation)
			{
				SepaDirectDebitPaymentInitiation sepaDirectDebitPaymentInitiation = sepaDocument.Message as SepaDirectDebitPaymentInitiation;
				for (int i = 0; i < sepaDirectDebitPaymentInitiation.PaymentInformations.Count; i++)
				{
					SepaDirectDebitPaymentInformation sepaDirectDebitPaymentInformation = sepaDirectDebitPaymentInitiation.PaymentInformations[i] as SepaDirectDebitPaymentInformation;
					for (int j = 0; j < sepaDirectDebitPaymentInformation.TransactionInformations.Count; j++)
					{
						SepaDirectDebitTransactionInformation sepaDirectDebitTransactionInformation = sepaDirectDebitPaymentInformation.TransactionInformations[j] as SepaDirectDebitTransactionInformation;
						if (sepaDirectDebitTransactionInformation.EndToEndId != null && 2 <= sepaDirectDebitTransactionInformation.EndToEndId.Length && sepaDirectDebitTransactionInformation.EndToEndId[0] == '0' && sepaDirectDebitTransactionInformation.EndToEndId[1] == '2')
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Archive slots after SelectedIndex hold older files, so this returns the collection date,
		/// as dd.MM.yyyy, of the newest earlier file holding the same mandate, or "" if none does.
		/// </summary>
		private string LastPosting(int SelectedIndex, string sMandate)
		{
			// For today's view (index 0) the search covers every archived file.
			for (int i = SelectedIndex + 1; i < SepaArchive.Count; i++)
			{
				Subsembly.Sepa.SepaDocument sepaDocument = Subsembly.Sepa.SepaDocument.NewDocument(SepaArchive[i].SepaFile);
				if (sepaDocument != null && sepaDocument.MessageType == SepaMessageType.DirectDebitPaymentInitiation)
				{
					SepaDirectDebitPaymentInitiation sepaDirectDebitPaymentInitiation = sepaDocument.Message as SepaDirectDebitPaymentInitiation;
					for (int j = 0; j < sepaDirectDebitPaymentInitiation.PaymentInformations.Count; j++)
					{
						SepaDirectDebitPaymentInformation sepaDirectDebitPaymentInformation = sepaDirectDebitPaymentInitiation.PaymentInformations[j] as SepaDirectDebitPaymentInformation;
						for (int k = 0; k < sepaDirectDebitPaymentInformation.TransactionInformations.Count; k++)
						{
							SepaDirectDebitTransactionInformation sepaDirectDebitTransactionInformation = sepaDirectDebitPaymentInformation.TransactionInformations[k] as SepaDirectDebitTransactionInformation;
							if (sMandate == sepaDirectDebitTransactionInformation.MandateIdentification)
							{
								return sepaDirectDebitPaymentInformation.RequestedCollectionDate.ToString("dd.MM.yyyy");
							}
						}
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Writes two copies of the target file, each keeping one of its two payment groups and
		/// getting a new message identification, and deletes the original once at least one copy is
		/// written.
		/// </summary>
		private void SeperatedBySequenzeType(string sTarget0)
		{
			string text = Path.GetFileNameWithoutExtension(sTarget0);
			string text2 = Path.GetFileNameWithoutExtension(sTarget0);
			// Example: a target file named X.xml in the target folder yields X_1_2.xml and
			// X_2_2.xml in that folder.
			text = Path.GetDirectoryName(sTarget0) + '\\' + text + "_1_2.xml";
			text2 = Path.GetDirectoryName(sTarget0) + '\\' + text2 + "_2_2.xml";
			File.Copy(sTarget0, text, true);
			File.Copy(sTarget0, text2, true);
			// The copies are loaded into memory and then deleted from disk; WriteDocument
			// recreates them below.
			Subsembly.Sepa.SepaDocument sepaDocument = Subsembly.Sepa.SepaDocument.NewDocument(text);
			Subsembly.Sepa.SepaDocument sepaDocument2 = Subsembly.Sepa.SepaDocument.NewDocument(text2);
			string messageIdentification = sepaDocument.Message.MessageIdentification;
			string messageIdentification2 = sepaDocument2.Message.MessageIdentification;
			File.Delete(text);
			File.Delete(text2);
			bool flag = false;
			// A document with a single payment group is left alone; with two, this copy drops the
			// first group.
			if (sepaDocument != null && sepaDocument.MessageType == SepaMessageType.DirectDebitPaymentInitiation)
			{
				SepaDirectDebitPaymentInitiation sepaDirectDebitPaymentInitiation = sepaDocument.Message as SepaDirectDebitPaymentInitiation;
				if (2 == sepaDirectDebitPaymentInitiation.PaymentInformations.Count)
				{
					sepaDirectDebitPaymentInitiation.PaymentInformations.RemoveAt(0);
					Thread.Sleep(1000);
					sepaDocument.Message.MessageIdentification = Subsembly.Sepa.SepaUtil.GenerateIdentification("M");
					sepaDocument.WriteDocument(text);
					flag = true;
				}
			}
			if (sepaDocument2 != null && sepaDocument2.MessageType == SepaMessageType.DirectDebitPaymentInitiation)
			{
				SepaDirectDebitPaymentInitiation sepaDirectDebitPaymentInitiation2 = sepaDocument2.Message as SepaDirectDebitPaymentInitiation;
				if (2 == sepaDirectDebitPaymentInitiation2.PaymentInformations.Count)
				{
					sepaDirectDebitPaymentInitiation2.PaymentInformations.RemoveAt(1);
					Thread.Sleep(4000);
					sepaDocument2.Message.MessageIdentification = Subsembly.Sepa.SepaUtil.GenerateIdentification("M");
					sepaDocument2.WriteDocument(text2);
					flag = true;
				}
			}
			// If neither document had two groups, the original file stays in place.
			if (flag)
			{
				File.Delete(sTarget0);
			}
		}

		/// <summary>
		/// Writes the whole of today's list, not only the exported rows; Click_Complete reads it
		/// back with the same serializer type.
		/// </summary>
		private void SerializeSepaFile(string sFile)
		{
			var dataContractSerializer = new DataContractSerializer(typeof(ObservableCollection<SepaEntry>));
			using (Stream stream = File.Create(sFile))
			{
				dataContractSerializer.WriteObject(stream, m_DataToday);
			}
		}

		/// <summary>
		/// Cancels only the initial load; the other workers are not stopped when the window closes.
		/// </summary>
		private void SepaWindow_Closing(object sender, CancelEventArgs e)
		{
			if (InitialThread.IsBusy)
			{
				InitialThread.CancelAsync();
			}
		}

		/// <summary>
		/// Only in today's view does selecting an invalid row open its details; valid rows keep the
		/// details hidden.
		/// </summary>
		private void RowSelectionChanged(object Sender, SelectionChangedEventArgs e)
		{
			if (SepaSDD == null || SepaSDD.SelectedItem == null || Archive.SelectedIndex != 0)
			{
				return;
			}
			SepaEntry sepaEntry = SepaSDD.SelectedItem as SepaEntry;
			if (sepaEntry != null && !sepaEntry.IsValid())
			{
				SepaSDD.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
				return;
			}
			SepaSDD.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
		}

		/// <summary>
		/// Clears the grid and either restores today's rows (index 0) or starts LookingThread to
		/// load the chosen archive file; the combo box stays disabled until that worker completes.
		/// </summary>
		private void DocumentSelectionChanged(object Sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = Sender as ComboBox;
			Archive.IsEnabled = false;
			RefData.IsChecked = new bool?(false);
			RefData.IsEnabled = false;
			m_DataTable.Clear();
			m_BackupLst.Clear();
			m_Temporary.Clear();
			RefData.Content = global::wellatra.Translator.GetString("AssignedOfficeList");
			SelectedIndex = comboBox.SelectedIndex;
			SepaSDD.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
			CopyButton.IsEnabled = false;
			// Archive files can only be undone or copied, not posted or tested again.
			if (SelectedIndex != 0)
			{
				PostButton.IsEnabled = false;
				TestButton.IsEnabled = false;
				UndoButton.IsEnabled = true;
				CopyButton.IsEnabled = true;
				RequestFRST.IsEnabled = false;
				RequestRCUR.IsEnabled = false;
				Dispatcher.BeginInvoke(new Action(() =>
				{
					_uiSysnContext = SynchronizationContext.Current;
					LookingThread.RunWorkerAsync();
				}));
			}
			// Today's rows are put back from m_DataToday, and the pickers are cleared and
			// re-enabled by the same rule as after the initial load.
			if (SelectedIndex == 0)
			{
				PostButton.IsEnabled = true;
				TestButton.IsEnabled = true;
				UndoButton.IsEnabled = false;
				CopyButton.IsEnabled = false;
				foreach (SepaEntry sepaEntry in m_DataToday)
				{
					m_DataTable.Add(sepaEntry);
				}
				StatusColumn.IsReadOnly = true;
				Archive.IsEnabled = true;
				RequestFRST.IsEnabled = false;
				RequestRCUR.IsEnabled = false;
				RequestFRST.SelectedDate = null;
				RequestRCUR.SelectedDate = null;
				foreach (SepaEntry sepaEntry2 in m_DataTable)
				{
					if (sepaEntry2.IsValid() && string.IsNullOrEmpty(sepaEntry2.LastPosting))
					{
						RequestFRST.IsEnabled = true;
					}
					if (sepaEntry2.IsValid() && !string.IsNullOrEmpty(sepaEntry2.LastPosting))
					{
						RequestRCUR.IsEnabled = true;
					}
				}
				TopCheckbox.IsChecked = new bool?(GetStatusOfTopCheckbox());
			}
		}

		/// <summary>
		/// Setting DialogResult closes the dialog with false.
		/// </summary>
		private void Click_Exit(object Sender, RoutedEventArgs e)
		{
			DialogResult = new bool?(false);
		}

		/// <summary>
		/// Checks keys, selection, format, missing dates and the target folder, asks for a backend
		/// login, then locks the window and starts StoringThread.
		/// </summary>
		private void Click_Post(object Sender, RoutedEventArgs e)
		{
			if (m_Keys == null)
			{
				System.Windows.MessageBox.Show(((TextBlock)FindResource("SEPAMessage_08")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			// At least one checked row is required; valid or not is checked later in CreatingSEPA.
			bool flag = false;
			foreach (SepaEntry sepaEntry in m_DataTable)
			{
				if (sepaEntry.IsChecked)
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				System.Windows.MessageBox.Show(((TextBlock)FindResource("NoItemsSelected")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			try
			{
				CheckOldFormat();
			}
			catch (SepaExportException)
			{
				exportException = true;
				return;
			}
			catch (Exception ex)
			{
                System.Windows.MessageBox.Show(ex.Message, "SEPA");
				HandleException(ex);
				return;
			}
			// An enabled picker with no date only asks for confirmation; answering yes goes on
			// with today's date in CreatingSEPA.
			if (RequestFRST.IsEnabled && !RequestFRST.SelectedDate.HasValue && MessageBox.Show(((TextBlock)FindResource("SEPAMessage_10")).Text, "SEPA", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
			{
				return;
			}
			if (RequestRCUR.IsEnabled && !RequestRCUR.SelectedDate.HasValue && MessageBox.Show(((TextBlock)FindResource("SEPAMessage_11")).Text, "SEPA", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
			{
				return;
			}
			string text = "";
			if (GarsavikSepaXml.FileExist() && m_GarsavikSepaXml.m_TargetDir != null)
			{
				text = m_GarsavikSepaXml.m_TargetDir.Value;
			}
            // The target path is used as a prefix to file names, so for a value ending in a
            // separator GetDirectoryName yields the folder itself.
            if (text != "" && !Directory.Exists(Path.GetDirectoryName(text)))
            {
                System.Windows.MessageBox.Show(((TextBlock)FindResource("SEPAMessage_03")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                SepaSettings sepaSettings = new SepaSettings(this, false);
				bool flag2 = false;
				bool? flag3 = sepaSettings.ShowDialog();
				// True only when the settings dialog returned exactly false; a null or true result
				// goes on with the export.
				if (flag2 == flag3.GetValueOrDefault() & flag3 != null)
				{
					return;
				}
			}
			bool flag4 = false;
			// The backend sets the flag; without a successful login nothing is posted.
			lorvoRa.bradelor.SepaEntry.Login(ref flag4);
			if (!flag4)
			{
				return;
			}
			// Saved before the controls are disabled, so a format failure can restore them.
			SavePreExportSettings();
			Progress.IsIndeterminate = false;
			Progress.Value = 0.0;
			Progress.IsEnabled = false;
			TopCheckbox.IsEnabled = false;
			PrefButton.IsEnabled = false;
			Archive.IsEnabled = false;
			PostButton.IsEnabled = false;
			UndoButton.IsEnabled = false;
			CopyButton.IsEnabled = false;
			TestButton.IsEnabled = false;
			ExitButton.IsEnabled = false;
			RequestFRST.IsEnabled = false;
			RequestRCUR.IsEnabled = false;
			// The worker reads these fields rather than the pickers, so the dates are fixed at the
			// time of the click.
			RequestFRSTDate = RequestFRST.SelectedDate;
			RequestRCURDate = RequestRCUR.SelectedDate;
			e.Handled = true;
			// Starting through the dispatcher captures the UI context first; e.Handled stops the
			// click from bubbling further.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				_uiSysnContext = SynchronizationContext.Current;
				StoringThread.RunWorkerAsync();
			}));
		}

		/// <summary>
		/// Same flow as Click_Post but without the selection check and the login, and it starts
		/// TestingThread.
		/// </summary>
		private void Click_Test(object Sender, RoutedEventArgs e)
		{
			if (m_Keys == null)
			{
                System.Windows.MessageBox.Show(((TextBlock)FindResource("SEPAMessage_08")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			try
			{
				CheckOldFormat();
			}
			catch (SepaExportException)
			{
				exportException = true;
				return;
			}
			catch (Exception ex)
			{
                System.Windows.MessageBox.Show(ex.Message, "SEPA");
                HandleException(ex);
				return;
			}
			if (RequestFRST.IsEnabled && !RequestFRST.SelectedDate.HasValue && System.Windows.MessageBox.Show(((TextBlock)FindResource("SEPAMessage_10")).Text, "SEPA", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
			{
				return;
			}
			if (RequestRCUR.IsEnabled && !RequestRCUR.SelectedDate.HasValue && System.Windows.MessageBox.Show(((TextBlock)FindResource("SEPAMessage_11")).Text, "SEPA", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
			{
				return;
			}
			string text = "";
			if (GarsavikSepaXml.FileExist() && m_GarsavikSepaXml.m_TargetDir != null)
			{
				text = m_GarsavikSepaXml.m_TargetDir.Value;
			}
			if (text != "" && !Directory.Exists(Path.GetDirectoryName(text)))
			{
                System.Windows.MessageBox.Show(((TextBlock)FindResource("SEPAMessage_03")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                SepaSettings sepaSettings = new SepaSettings(this, false);
				bool flag = false;
				bool? flag2 = sepaSettings.ShowDialog();
				if (flag == flag2.GetValueOrDefault() & flag2 != null)
				{
					return;
				}
			}
			SavePreExportSettings();
			Progress.IsIndeterminate = false;
			Progress.Value = 0.0;
			Progress.IsEnabled = false;
			TopCheckbox.IsEnabled = false;
			PrefButton.IsEnabled = false;
			Archive.IsEnabled = false;
			PostButton.IsEnabled = false;
			CopyButton.IsEnabled = false;
			UndoButton.IsEnabled = false;
			TestButton.IsEnabled = false;
			ExitButton.IsEnabled = false;
			RequestFRST.IsEnabled = false;
			RequestRCUR.IsEnabled = false;
			RequestFRSTDate = RequestFRST.SelectedDate;
			RequestRCURDate = RequestRCUR.SelectedDate;
			e.Handled = true;
			Dispatcher.BeginInvoke(new Action(() =>
			{
				_uiSysnContext = SynchronizationContext.Current;
				TestingThread.RunWorkerAsync();
			}));
		}

		/// <summary>
		/// Checks keys, selection and the target folder and asks for a login, then locks the window
		/// and starts UndoingThread; it takes no snapshot of the control states.
		/// </summary>
		private void Click_Undo(object Sender, RoutedEventArgs e)
		{
			if (m_Keys == null)
			{
                System.Windows.MessageBox.Show(((TextBlock)FindResource("SEPAMessage_08")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			bool flag = false;
			using (IEnumerator<SepaEntry> enumerator = m_DataTable.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.IsChecked)
					{
						flag = true;
						break;
					}
				}
			}
			if (!flag)
			{
				System.Windows.MessageBox.Show(((TextBlock)FindResource("NoItemsSelected")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			string text = "";
			if (GarsavikSepaXml.FileExist() && m_GarsavikSepaXml.m_TargetDir != null)
			{
				text = m_GarsavikSepaXml.m_TargetDir.Value;
			}
			if (text != "" && !Directory.Exists(Path.GetDirectoryName(text)))
			{
                System.Windows.MessageBox.Show(((TextBlock)FindResource("SEPAMessage_03")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                SepaSettings sepaSettings;
                try { sepaSettings = new SepaSettings(this, false); } catch (SepaExportException) { return; }
				bool flag2 = false;
				bool? flag3 = sepaSettings.ShowDialog();
				if (flag2 == flag3.GetValueOrDefault() & flag3 != null)
				{
					return;
				}
			}
			bool flag4 = false;
			lorvoRa.bradelor.SepaEntry.Login(ref flag4);
			if (!flag4)
			{
				return;
			}
			Progress.IsIndeterminate = false;
			Progress.Value = 0.0;
			Progress.IsEnabled = false;
			TopCheckbox.IsEnabled = false;
			PrefButton.IsEnabled = false;
			Archive.IsEnabled = false;
			PostButton.IsEnabled = false;
			CopyButton.IsEnabled = false;
			UndoButton.IsEnabled = false;
			TestButton.IsEnabled = false;
			ExitButton.IsEnabled = false;
			RequestFRST.IsEnabled = false;
			RequestRCUR.IsEnabled = false;
			e.Handled = true;
			Dispatcher.BeginInvoke(new Action(() =>
			{
				_uiSysnContext = SynchronizationContext.Current;
				UndoingThread.RunWorkerAsync();
			}));
		}

		/// <summary>
		/// Opens a page of the help file stored under the data path.
		/// </summary>
		private void Click_Help(object Sender, RoutedEventArgs e)
		{
			string text = DataPath + "HDB\\\\iprohelp.chm";
			System.Windows.Forms.Help.ShowHelp(null, text, "asue_sepa-export_index.html");
		}

		/// <summary>
		/// Copies the archive file shown to the target folder under its own name, splitting it by
		/// sequence type when PairId is "1".
		/// </summary>
		private void Click_Copy(object Sender, RoutedEventArgs e)
		{
			string text = "";
			string value = "0";
			if (GarsavikSepaXml.FileExist())
			{
				if (m_GarsavikSepaXml.m_TargetDir != null)
				{
					text = m_GarsavikSepaXml.m_TargetDir.Value;
				}
				if (m_GarsavikSepaXml.m_PairId != null)
				{
					value = m_GarsavikSepaXml.m_PairId.Value;
				}
			}
			if (text != "" && !Directory.Exists(Path.GetDirectoryName(text)))
			{
                System.Windows.MessageBox.Show(((TextBlock)FindResource("SEPAMessage_03")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                SepaSettings sepaSettings;
                try { sepaSettings = new SepaSettings(this, false); } catch (SepaExportException) { return; }
				bool flag = false;
				bool? flag2 = sepaSettings.ShowDialog();
				if (flag == flag2.GetValueOrDefault() & flag2 != null)
				{
					return;
				}
			}
			// Relies on Archive.SelectedIndex pointing at an archived file; the copy overwrites
			// any file of the same name.
			string sTarget = text + Path.GetFileName(SepaArchive[Archive.SelectedIndex].SepaFile);
			File.Copy(SepaArchive[Archive.SelectedIndex].SepaFile, sTarget, true);
			if (value == "1")
			{
				SeperatedBySequenzeType(sTarget);
			}
			System.Windows.MessageBox.Show(((TextBlock)FindResource("SEPAMessage_00")).Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}

		/// <summary>
		/// Shows the settings dialog, rebuilds the grid if the row-number, creditor-column or
		/// club-mark setting changed, then recolours the branch label by comparing the reloaded
		/// DataId with the state it was built with.
		/// </summary>
		private void Click_Pref(object Sender, RoutedEventArgs e)
		{
			ShowRowNumbers = ShowRowNo();
			ShowMyIBAN_BIC = IBANIdStatus();
			ShowMyClubmark = ClubIDStatus();
			SepaSettings sepaSettings = new SepaSettings(this, true);
			sepaSettings.ShowDialog();
			bool flag = ShowRowNumbers;
			bool? flag2 = sepaSettings.ShowNo.IsChecked;
			// unchanged stays true only while each checkbox is exactly equal to the setting read
			// before the dialog; a null checkbox counts as a change.
			bool unchanged = flag == flag2.GetValueOrDefault() & flag2 != null;
			if (unchanged)
			{
				bool flag3 = ShowMyIBAN_BIC;
				flag2 = sepaSettings.MyIBAN.IsChecked;
				unchanged = flag3 == flag2.GetValueOrDefault() & flag2 != null;
			}
			if (unchanged)
			{
				bool flag4 = ShowMyClubmark;
				flag2 = sepaSettings.ClubID.IsChecked;
				unchanged = flag4 == flag2.GetValueOrDefault() & flag2 != null;
			}
			// Clearing and re-adding every row makes the grid reload them, so LoadingRow applies
			// the new row-number setting.
			if (!unchanged)
			{
				flag2 = sepaSettings.ShowNo.IsChecked;
				bool flag5 = true;
				if (flag2.GetValueOrDefault() == flag5 & flag2 != null)
				{
					ShowRowNumbers = true;
				}
				else
				{
					ShowRowNumbers = false;
				}
				flag2 = sepaSettings.MyIBAN.IsChecked;
				flag5 = true;
				if (flag2.GetValueOrDefault() == flag5 & flag2 != null)
				{
					ShowMyIBAN_BIC = true;
				}
				else
				{
					ShowMyIBAN_BIC = false;
				}
				flag2 = sepaSettings.ClubID.IsChecked;
				flag5 = true;
				if (flag2.GetValueOrDefault() == flag5 & flag2 != null)
				{
					ShowMyClubmark = true;
				}
				else
				{
					ShowMyClubmark = false;
				}
				// m_BackupLst is refilled from the grid because m_DataTable is emptied next.
				m_BackupLst.Clear();
				foreach (SepaEntry item in m_DataTable)
				{
					m_BackupLst.Add(item);
				}
				m_DataTable.Clear();
				if (!ShowMyIBAN_BIC)
				{
					ColCreditorID.Visibility = Visibility.Collapsed;
					ColCreditorIBAN.Visibility = Visibility.Collapsed;
					ColCreditorBIC.Visibility = Visibility.Collapsed;
				}
				if (ShowMyIBAN_BIC)
				{
					ColCreditorID.Visibility = Visibility.Visible;
					ColCreditorIBAN.Visibility = Visibility.Visible;
					ColCreditorBIC.Visibility = Visibility.Visible;
				}
				if (!ShowMyClubmark)
				{
					ColClubmark.Visibility = Visibility.Collapsed;
				}
				if (ShowMyClubmark)
				{
					ColClubmark.Visibility = Visibility.Visible;
				}
				foreach (SepaEntry item2 in m_BackupLst)
				{
					m_DataTable.Add(item2);
				}
			}
			// SplittingByBranch still holds the value from load, so a changed DataId turns the
			// label red until the window is opened again.
			m_GarsavikSepaXml.Reload();
			if (m_GarsavikSepaXml.m_DataId != null && m_GarsavikSepaXml.m_DataId.Value == "1")
			{
				if (SplittingByBranch)
				{
					Option.Foreground = new SolidColorBrush(Colors.DarkGreen);
					DisplayOption();
				}
				else
				{
					Option.Foreground = new SolidColorBrush(Colors.Red);
					// The warning is appended only once, even if the dialog is opened repeatedly.
					if (0 > Option.Content.ToString().IndexOf(global::wellatra.Translator.GetString("ThisEntryIsNotValid")))
					{
						Label option = Option;
						option.Content += string.Format(" {0}", global::wellatra.Translator.GetString("ThisEntryIsNotValid"));
					}
				}
			}
			// An absent DataId matches neither branch and leaves the label as it is.
			if (m_GarsavikSepaXml.m_DataId != null && m_GarsavikSepaXml.m_DataId.Value != "1")
			{
				if (!SplittingByBranch)
				{
					Option.Foreground = new SolidColorBrush(Colors.DarkGreen);
					DisplayOption();
				}
				else
				{
					Option.Foreground = new SolidColorBrush(Colors.Red);
					if (0 > Option.Content.ToString().IndexOf(global::wellatra.Translator.GetString("ThisEntryIsNotValid")))
					{
						Label option2 = Option;
						option2.Content += string.Format(" {0}", global::wellatra.Translator.GetString("ThisEntryIsNotValid"));
					}
				}
			}
			TestButtonVisibility();
		}

		/// <summary>
		/// Swaps the grid between the viewed archive's rows and the rows stored in its .ref file,
		/// showing the difference in row count on the checkbox label.
		/// </summary>
		private void Click_Complete(object sender, RoutedEventArgs e)
		{
			string sepaFile = SepaArchive[SelectedIndex].SepaFile;
			sepaFile = Path.ChangeExtension(sepaFile, ".ref");
			bool? flag = RefData.IsChecked;
			bool flag2 = true;
			// The current rows are saved in m_TableData first so unchecking can put them back.
			if (flag.GetValueOrDefault() == flag2 & flag != null)
			{
				m_TableData.Clear();
				m_ImageList.Clear();
				int num = 0;
				// num starts at minus the current count and ends as the .ref count minus it.
				num -= m_DataTable.Count;
				foreach (SepaEntry item in m_DataTable)
				{
					m_TableData.Add(item);
				}
				try
				{
					var dataContractSerializer = new DataContractSerializer(typeof(ObservableCollection<SepaEntry>));
					using (Stream stream = File.OpenRead(sepaFile))
					{
						m_ImageList = (ObservableCollection<SepaEntry>)dataContractSerializer.ReadObject(stream);
					}
				}
				catch (Exception ex)
				{
					HandleException(ex);
					return;
				}
				m_DataTable.Clear();
				foreach (SepaEntry item2 in m_ImageList)
				{
					m_DataTable.Add(item2);
				}
				num += m_DataTable.Count;
				// Format "#+;#-;0" prints the absolute value with a trailing sign: 12 rows against
				// 15 stored gives "(3+) ", 15 against 12 gives "(3-) " and equal counts give "(0)
				// ".
				RefData.Content = string.Format("({0:#+;#-;0}) ", num) + global::wellatra.Translator.GetString("AssignedOfficeList");
				TopCheckbox.IsEnabled = false;
			}
			flag = RefData.IsChecked;
			flag2 = false;
			// On uncheck the saved rows come back and header selection is allowed again.
			if (flag.GetValueOrDefault() == flag2 & flag != null)
			{
				m_DataTable.Clear();
				m_ImageList.Clear();
				foreach (SepaEntry item3 in m_TableData)
				{
					m_DataTable.Add(item3);
				}
				RefData.Content = global::wellatra.Translator.GetString("AssignedOfficeList");
				TopCheckbox.IsEnabled = true;
			}
		}

		/// <summary>
		/// Applies the header checkbox to every row that is not grayed, so locked rows keep their
		/// state; Undo stays disabled for test and today's tables.
		/// </summary>
		private void Click_TopCheckbox(object Sender, RoutedEventArgs e)
		{
			CheckBox checkBox = Sender as CheckBox;
			foreach (SepaEntry sepaEntry in m_DataTable)
			{
				if (!sepaEntry.IsGrayed)
				{
					SepaEntry sepaEntry2 = sepaEntry;
					bool? isChecked = checkBox.IsChecked;
					bool flag = true;

					sepaEntry2.IsChecked = (isChecked.GetValueOrDefault() == flag & isChecked != null);
				}
			}
			// Test exports and today's list cannot be undone, so ticking rows must not enable Undo
			// there.
			if (IsTestDataTable())
			{
				UndoButton.IsEnabled = false;
			}
			if (IsTodayDataTable())
			{
				UndoButton.IsEnabled = false;
			}
		}

		/// <summary>
		/// Syncs the clicked row with its checkbox, then recomputes the header checkbox from all
		/// rows.
		/// </summary>
		private void OnCheckBoxClicked(object Sender, RoutedEventArgs e)
		{
			CheckBox checkBox = Sender as CheckBox;
			SepaEntry sepaEntry = checkBox.DataContext as SepaEntry;
			bool? isChecked = checkBox.IsChecked;
			bool flag = true;
			if (isChecked.GetValueOrDefault() == flag & isChecked != null)
			{
				sepaEntry.IsChecked = true;
			}
			else
			{
				sepaEntry.IsChecked = false;
			}
			TopCheckbox.IsChecked = new bool?(GetStatusOfTopCheckbox());
			e.Handled = true;
		}

		/// <summary>
		/// Lists the stores to export in ascending order; with branch splitting on they come from
		/// the checked valid rows' order numbers instead of the default store. Each store yields
		/// index 0 when no connect data was loaded, otherwise indexes 1 and 2.
		/// </summary>
		private SepaPair[] FindStores()
		{
			// Without a settings file or DataId, only the default store is exported.
			SortedSet<int> sortedSet = new SortedSet<int> { Environment.GetDefaultStore() };
			if (GarsavikSepaXml.FileExist())
			{
				if (m_GarsavikSepaXml.m_DataId != null && m_GarsavikSepaXml.m_DataId.Value != "1")
				{
					sortedSet = new SortedSet<int>();
					sortedSet.Add(Environment.GetDefaultStore());
				}
				// If no checked valid row has an order number of at least three characters, the
				// set stays empty and CreatingSEPA writes nothing.
				if (m_GarsavikSepaXml.m_DataId != null && m_GarsavikSepaXml.m_DataId.Value == "1")
				{
					sortedSet = new SortedSet<int>();
					foreach (SepaEntry sepaEntry in m_DataTable)
					{
						if (sepaEntry.IsValid() && sepaEntry.IsChecked && 3 <= sepaEntry.OrderNo.Length)
						{
							sortedSet.Add(Convert.ToInt32(sepaEntry.OrderNo.Substring(0, 3)));
						}
					}
				}
			}
			List<SepaPair> list = new List<SepaPair>();
			// Example: stores 3 and 7 with connect data give pairs (3,1), (3,2), (7,1), (7,2).
			foreach (int store in sortedSet)
			{
				if (SepaConnectMap.Count == 0)
				{
					list.Add(new SepaPair(store, 0));
				}
				else
				{
					list.Add(new SepaPair(store, 1));
					list.Add(new SepaPair(store, 2));
				}
			}
			return list.ToArray();
		}

		private void SEPA_Sorting(object Sender, DataGridSortingEventArgs e)
		{
			e.Handled = PerformCustomSort(e.Column);
		}

		/// <summary>
		/// Only the amount column gets its own sort, because amounts are formatted currency strings
		/// that would sort as text; other columns return false and keep the grid's default sort.
		/// </summary>
		private bool PerformCustomSort(DataGridColumn Column)
		{
			if (Column.DisplayIndex != ColAmount.DisplayIndex)
			{
				return false;
			}
			ListSortDirection sortDirection;
			// Ascending turns into descending; any other state, including unsorted, starts
			// ascending.
			if (Column.SortDirection != null && ListSortDirection.Ascending == Column.SortDirection.Value)
			{
				sortDirection = ListSortDirection.Descending;
			}
			else
			{
				sortDirection = ListSortDirection.Ascending;
			}
			Column.SortDirection = new ListSortDirection?(sortDirection);
			// The comparer is applied to the default view of the grid source, so the rows are
			// sorted without changing the collection.
			ListCollectionView listCollectionView = CollectionViewSource.GetDefaultView(SepaSDD.ItemsSource) as ListCollectionView;
			AmountSort customSort = new AmountSort(sortDirection, Column, ColAmount);
			listCollectionView.CustomSort = customSort;
			return true;
		}

		/// <summary>
		/// Compares rows by parsing their Amount text as currency in the configured culture;
		/// Direction 0 is ascending.
		/// </summary>
		public class AmountSort : System.Collections.IComparer
		{
			public ListSortDirection Direction { get; private set; }

			public DataGridColumn Column { get; private set; }

			public DataGridColumn Amount { get; private set; }

			public AmountSort(ListSortDirection Dir, DataGridColumn cColumn, DataGridColumn cAmount)
			{
				Direction = Dir;
				Column = cColumn;
				Amount = cAmount;
			}

			private int StringCompare(string Str1, string Str2)
			{
				if (0 == Direction)
				{
					return Str1.CompareTo(Str2);
				}
				return Str2.CompareTo(Str1);
			}

			/// <summary>
			/// Only compares when the column sorted is the amount column; otherwise all rows
			/// compare equal.
			/// </summary>
			int System.Collections.IComparer.Compare(object X, object Y)
			{
				if (Amount.DisplayIndex == Column.DisplayIndex)
				{
					double num = double.Parse(((SepaEntry)X).Amount, NumberStyles.Currency, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
					double num2 = double.Parse(((SepaEntry)Y).Amount, NumberStyles.Currency, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
					// A value that does not parse as currency makes double.Parse throw during the
					// sort.
					if (0 == Direction)
					{
						return num.CompareTo(num2);
					}
					return num2.CompareTo(num);
				}
				return 0;
			}
		}
	}
}
