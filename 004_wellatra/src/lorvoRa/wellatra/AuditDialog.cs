/*
 * Provides the window that drives audit data work for a store's cash desk: choosing a cash desk
 * and date range, scanning and listing data, saving, importing, printing and running status checks
 * on background workers declared in the window's XAML resources. The constructor must run all
 * setup before the window shows. It sets the UI language, zeroes the running balances, binds the
 * two grids to observable collections, fetches each worker by resource key, and loads the POS
 * configuration and chart of accounts. It then fills the cash-desk list, sets the default date
 * range and opens the saved audit archive. Controls are shown or hidden by country (Germany,
 * Austria or other), by profile and by modules. Closing is refused while the import, the scan or
 * several of the status jobs are running.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Printing;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using lorvoRa.wellatra.Finance;

namespace lorvoRa.wellatra
{
	public partial class AuditDialog : Window
	{
		private string ExportFile = "";

		private string ImportFile = "";

		private System.Windows.Interop.WindowInteropHelper InteropHelper;

		private int SelectedStoreId = -1;

		private readonly BackgroundWorker ScanJob;

		private readonly BackgroundWorker SaveJob;

		private readonly BackgroundWorker ImportJob;

		private readonly BackgroundWorker ShowTrxItemStatusJob;

		private readonly BackgroundWorker ShowBalanceStatusJob;

		private readonly BackgroundWorker ShowPeriodsStatusJob;

		private readonly BackgroundWorker ShowAccountStatusJob;

		private readonly BackgroundWorker CheckTrxItemStatusJob;

		private readonly BackgroundWorker CheckBalanceStatusJob;

		private readonly BackgroundWorker CheckPeriodsStatusJob;

		private readonly BackgroundWorker CheckAccountStatusJob;

		private readonly BackgroundWorker ShowCashAccStatusJob;

		private readonly BackgroundWorker CheckCashAccStatusJob;

		/// <summary>
		/// Bound to DgGDPdU in the constructor, so changes to it appear in that grid, grouped by
		/// PostingId through the default collection view.
		/// </summary>
		private ObservableCollection<AuditDataItem> DataView;

		/// <summary>
		/// Bound to DgAudit in the constructor.
		/// </summary>
		private ObservableCollection<AuditLogViewItem> AuditView;

		private int DataViewInitialCount;

		private readonly ulong MaxCache = 1000uL;

		private double MBytesAvailable;

		private List<AuditDataItem> DataList;

		private List<AuditDataItem> RkSvList;

		private static bool NoCashAccStatusTest;

		private DateTime DateFrom;

		private DateTime DateTo;

		private int CbSelectedStoreIndex;

		private bool Exported;

		private System.Windows.Media.Animation.Storyboard TrxItemStoryBoard;

		private System.Windows.Media.Animation.Storyboard BalanceStoryBoard;

		private System.Windows.Media.Animation.Storyboard PeriodsStoryBoard;

		private System.Windows.Media.Animation.Storyboard AccountStoryBoard;

		private System.Windows.Media.Animation.Storyboard CashAccStoryBoard;

		private Rksv RkSvDep;

		/// <summary>
		/// Static but per thread because of ThreadStatic, so the reset in the constructor changes
		/// only the copy on the thread that builds the dialog.
		/// </summary>
		[ThreadStatic]
		private static bool StopAdding;

		private System.Diagnostics.PerformanceCounter Ram_Counter;

		private System.Diagnostics.PerformanceCounter PrivateByte;

		/// <summary>
		/// Both sets are created once per dialog; SetBalancesToZero clears MissingAccounts but
		/// leaves BalanceCounter as it is.
		/// </summary>
		private HashSet<ulong> BalanceCounter = new HashSet<ulong>();

		private HashSet<ulong> MissingAccounts = new HashSet<ulong>();

		private List<AuditEntry> AuditEntries = new List<AuditEntry>();

		private ChartOfAccounts MyAccounts;

		private EposCfg EPoSConfig;

		private SynchronizationContext _uiSysnContext;

		private PropertyGroupDescription PostingGroup;

		/// <summary>
		/// Default view over DgGDPdU's items, kept so the PostingId grouping stays attached to it.
		/// </summary>
		private CollectionView cv;

		private Account RevenueBalance;

		private Account RevenueBalanceByTaxExempt;

		private Account RevenueBalanceByReducedRated;

		private Account RevenueBalanceByStandardRated;

		private Account RevenueBalanceByZeroTaxRated;

		/// <summary>
		/// Each running amount below has a Reported twin; SetBalancesToZero resets only the running
		/// amounts, not the Reported ones.
		/// </summary>
		private decimal RevenueAmount;

		private decimal RevenueAmountReported;

		private decimal RevenueAmountTaxExempt;

		private decimal RevenueAmountTaxExemptReported;

		private decimal RevenueAmountStandardRated;

		private decimal RevenueAmountStandardRatedReported;

		private decimal RevenueAmountReducedRated;

		private decimal RevenueAmountReducedRatedReported;

		private decimal RevenueAmountZeroTaxRated;

		private decimal RevenueAmountZeroTaxRatedReported;

		private Account ExpenseBalance;

		private Account ExpenseBalanceByTaxExempt;

		private Account ExpenseBalanceByStandardRated;

		private Account ExpenseBalanceByReducedRated;

		private Account ExpenseBalanceByZeroTaxRated;

		private decimal ExpenseAmount;

		private decimal ExpenseAmountReported;

		private decimal ExpenseAmountTaxExempt;

		private decimal ExpenseAmountTaxExemptReported;

		private decimal ExpenseAmountStandardRated;

		private decimal ExpenseAmountStandardRatedReported;

		private decimal ExpenseAmountReducedRated;

		private decimal ExpenseAmountReducedRatedReported;

		private decimal ExpenseAmountZeroTaxRated;

		private decimal ExpenseAmountZeroTaxRatedReported;

		private Account CashAccBalance;

		private string RKSVExportFileToBeChecked;

		private List<ulong> TrxItemDeltaList;

		private List<BalanceTag> BalanceDeltaList;

		private List<ulong> PeriodsDeltaList;

		private List<ulong> AccountDeltaList;

		private List<ulong> CashAccDeltaList;

		private bool ScanCancelled;

		private CashDesk SelectedCashDesk;

		/// <summary>
		/// hWnd becomes the native owner of this window through WindowInteropHelper, so the dialog
		/// stays tied to the calling window.
		/// </summary>
		public AuditDialog(IntPtr hWnd)
		{
			Environment.Mailslot.Debug("Entering AuditDialog 0");
			// Set before InitializeComponent so the XAML-built controls format dates and numbers
			// in the translator's UI culture.
			base.Language = XmlLanguage.GetLanguage(global::wellatra.Translator.rUICulture);
			Environment.Mailslot.Debug("Entering AuditDialog 1");
			// Static, so it is reset for every new dialog instead of carrying over from an earlier
			// one.
			NoCashAccStatusTest = false;
			Environment.Mailslot.Debug("Entering AuditDialog 2");
			InitializeComponent();
			Environment.Mailslot.Debug("Entering AuditDialog 3");
			SetBalancesToZero();
			Environment.Mailslot.Debug("Entering AuditDialog 4");
			// Germany uses the GoBD strings for title and tooltips, every other country uses the
			// RkSv or Saft ones; each pair of tests covers both cases, so exactly one branch runs.
			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				base.Title = global::wellatra.Translator.GetString("GoBD_Cockpit");
			}
			if (Environment.Country.Germany != Environment.GetCountryCode())
			{
				base.Title = global::wellatra.Translator.GetString("RkSv_Cockpit");
			}
			Environment.Mailslot.Debug("Entering AuditDialog 5");
			DataView = new ObservableCollection<AuditDataItem>();
			AuditView = new ObservableCollection<AuditLogViewItem>();
			DataList = new List<AuditDataItem>();
			DgGDPdU.ItemsSource = DataView;
			DgAudit.ItemsSource = AuditView;
			Environment.Mailslot.Debug("Entering AuditDialog 6");
			// Grouping on the default view of DgGDPdU's source makes rows sharing a PostingId show
			// together; it has to follow the ItemsSource assignment above.
			cv = (CollectionView)CollectionViewSource.GetDefaultView(DgGDPdU.ItemsSource);
			PostingGroup = new PropertyGroupDescription("PostingId");
			cv.GroupDescriptions.Add(PostingGroup);
			// FindResource throws if a key is missing from the resources, while the cast with "as"
			// yields null if the resource is not a BackgroundWorker.
			ImportJob = (FindResource("ImportJob") as BackgroundWorker);
			Environment.Mailslot.Debug("Entering AuditDialog 7");
			ScanJob = (FindResource("ScanJob") as BackgroundWorker);
			SaveJob = (FindResource("SaveJob") as BackgroundWorker);
			ShowTrxItemStatusJob = (FindResource("ShowTrxItemStatusJob") as BackgroundWorker);
			ShowBalanceStatusJob = (FindResource("ShowBalanceStatusJob") as BackgroundWorker);
			ShowPeriodsStatusJob = (FindResource("ShowPeriodsStatusJob") as BackgroundWorker);
			ShowAccountStatusJob = (FindResource("ShowAccountStatusJob") as BackgroundWorker);
			CheckTrxItemStatusJob = (FindResource("CheckTrxItemStatusJob") as BackgroundWorker);
			CheckBalanceStatusJob = (FindResource("CheckBalanceStatusJob") as BackgroundWorker);
			CheckPeriodsStatusJob = (FindResource("CheckPeriodsStatusJob") as BackgroundWorker);
			CheckAccountStatusJob = (FindResource("CheckAccountStatusJob") as BackgroundWorker);
			ShowCashAccStatusJob = (FindResource("ShowCashAccStatusJob") as BackgroundWorker);
			CheckCashAccStatusJob = (FindResource("CheckCashAccStatusJob") as BackgroundWorker);
			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				StartButton.ToolTip = global::wellatra.Translator.GetString("GDPdU_Start");
			}
			if (Environment.Country.Germany != Environment.GetCountryCode())
			{
				StartButton.ToolTip = global::wellatra.Translator.GetString("Saft_Start");
			}
			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				SaveButton.ToolTip = global::wellatra.Translator.GetString("GDPdU_SaveAs");
			}
			if (Environment.Country.Germany != Environment.GetCountryCode())
			{
				SaveButton.ToolTip = global::wellatra.Translator.GetString("Saft_SaveAs");
			}
			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				ImportButton.ToolTip = global::wellatra.Translator.GetString("GDPdU_Import");
			}
			if (Environment.Country.Germany != Environment.GetCountryCode())
			{
				ImportButton.ToolTip = global::wellatra.Translator.GetString("Saft_Import");
			}
			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				PrintButton.ToolTip = global::wellatra.Translator.GetString("GDPdU_Print_TestingReport");
			}
			if (Environment.Country.Germany != Environment.GetCountryCode())
			{
				PrintButton.ToolTip = global::wellatra.Translator.GetString("Saft_Print_TestingReport");
			}
			// Reo is offered to the audit service profile or R&D; the no-cash-desk block at the
			// end keeps it enabled for the same group.
			if (Environment.IsProfileTrue(Environment.Profile.AuditService) || Environment.IsRandD())
			{
				ReoButton.IsEnabled = true;
				ReoButton.Visibility = Visibility.Visible;
			}
			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				ImportButton.IsEnabled = true;
			}
			else
			{
				ImportButton.IsEnabled = false;
			}
			InteropHelper = new System.Windows.Interop.WindowInteropHelper(this);
			InteropHelper.Owner = hWnd;
			// The configuration read here feeds the cash-desk list below and the CashDeskExists
			// checks that can disable most of the buttons.
			EPoSConfig = EposCfg.ConvertAndLoadFromXml();
			Environment.Mailslot.Debug("Entering AuditDialog 8");
			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				// Germany builds the chart with no account loader, other countries pass
				// Saft.ReadAuditAccounts as the loader delegate.
				MyAccounts = new ChartOfAccounts((Saft.LoadAuditAccounts)null);
			}
			if (Environment.Country.Germany != Environment.GetCountryCode())
			{
				MyAccounts = new ChartOfAccounts(Saft.ReadAuditAccounts);
			}
			Environment.Mailslot.Debug("Entering AuditDialog 9");
			CbCashDesks.ItemsSource = EPoSConfig.GetCashDesks(false);
			// Preselects the cash desk of the current store; CbSelectedStoreIndex records that
			// position, which is -1 when nothing ends up selected.
			CbCashDesks.SelectedItem = EPoSConfig.FindCashDeskByStoreName(EPoSConfig.GetCurrentStoreName());
			CbSelectedStoreIndex = CbCashDesks.SelectedIndex;
			if (!EPoSConfig.CashDeskExists())
			{
				CbCashDesks.IsEnabled = false;
			}
			// The default range runs from January 1 of the current year through today, and both
			// pickers let the user go back ten years.
			DpDateFrom.SelectedDate = new DateTime(DateTime.Today.Year, 1, 1);
			DpDateFrom.DisplayDateStart = new DateTime(DateTime.Today.Year - 10, 1, 1);
			DpDateTo.SelectedDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);
			DpDateTo.DisplayDateStart = new DateTime(DateTime.Today.Year - 10, 12, 31);
			// DateFrom and DateTo start as copies of the picker values set just above.
			DateFrom = DpDateFrom.SelectedDate.Value;
			DateTo = DpDateTo.SelectedDate.Value;
			StopAdding = false;
			Environment.Mailslot.Debug("Entering AuditDialog 10");
			// One Account per revenue, expense and cash bucket; RevenueBalanceByTaxExempt and
			// ExpenseBalanceByTaxExempt use the plain Revenue and Expense types.
			RevenueBalance = new Account(Account.Type.Revenue);
			ExpenseBalance = new Account(Account.Type.Expense);
			RevenueBalanceByTaxExempt = new Account(Account.Type.Revenue);
			RevenueBalanceByStandardRated = new Account(Account.Type.RevenueByStandardRated);
			RevenueBalanceByReducedRated = new Account(Account.Type.RevenueByReduced);
			RevenueBalanceByZeroTaxRated = new Account(Account.Type.RevenueByZeroRated);
			ExpenseBalanceByTaxExempt = new Account(Account.Type.Expense);
			ExpenseBalanceByStandardRated = new Account(Account.Type.ExpenseByStandardRated);
			ExpenseBalanceByReducedRated = new Account(Account.Type.ExpenseByReduced);
			ExpenseBalanceByZeroTaxRated = new Account(Account.Type.ExpenseByZeroRated);
			CashAccBalance = new Account(Account.Type.Cash);
			if (Environment.Country.Germany != Environment.GetCountryCode())
			{
				AuditButton.IsEnabled = true;
				AuditButton.Visibility = Visibility.Visible;
			}
			// Outside Austria the RKSV menu is hidden, and the audit menu is shown only for the
			// audit service profile or R&D.
			if (Environment.Country.Austria != Environment.GetCountryCode())
			{
				RkSvMenu.Visibility = Visibility.Collapsed;
				if (Environment.IsProfileTrue(Environment.Profile.AuditService) || Environment.IsRandD())
				{
					AuditMenu.Visibility = Visibility.Visible;
					// AuditTid is shown only when the standard audit module is on and the extended
					// one is off.
					if (Environment.IsModuleTrue(Environment.Module.StandardAudit) && !Environment.IsModuleTrue(Environment.Module.ExtendedAudit))
					{
						AuditTid.Visibility = Visibility.Visible;
					}
					else
					{
						AuditTid.Visibility = Visibility.Collapsed;
					}
					AuditCid.Visibility = Visibility.Visible;
					AuditSid.Visibility = Visibility.Collapsed;
					// If any DATEV export was already recorded in the chart of accounts, the
					// AuditTid and AuditCid entries stay visible but cannot be used.
					if (MyAccounts.AnyLastExport(Account.Interface.DATEV))
					{
						AuditTid.IsEnabled = false;
					}
					if (MyAccounts.AnyLastExport(Account.Interface.DATEV))
					{
						AuditCid.IsEnabled = false;
					}
				}
			}
			if (Environment.Country.Austria == Environment.GetCountryCode())
			{
				RkSvMenu.Visibility = Visibility.Visible;
				RkSvMenuDlg.Visibility = Visibility.Visible;
				RkSvMenuDep.Visibility = Visibility.Visible;
				RkSvMenuChk.Visibility = Visibility.Visible;
				// The whole RKSV menu is usable only when RKAesIcm.Assets() returns true; RkSvDep
				// is built on the same chart of accounts as the rest of the dialog.
				RkSvMenu.IsEnabled = RKAesIcm.Assets();
				RkSvDep = new Rksv(MyAccounts);
				// The developer entry is hidden for everyone except R&D, and the R&D branch
				// further down shows it again.
				if (!Environment.IsRandD())
				{
					RkSvMenuDev.IsEnabled = false;
					RkSvMenuDev.Visibility = Visibility.Collapsed;
				}
				if (Environment.IsProfileTrue(Environment.Profile.AuditService) || Environment.IsRandD())
				{
					AuditMenu.Visibility = Visibility.Visible;
					if (Environment.IsModuleTrue(Environment.Module.StandardAudit) && !Environment.IsModuleTrue(Environment.Module.ExtendedAudit))
					{
						AuditTid.Visibility = Visibility.Collapsed;
					}
					else
					{
						AuditTid.Visibility = Visibility.Collapsed;
					}
					AuditCid.Visibility = Visibility.Visible;
					AuditSid.Visibility = Visibility.Visible;
					if (MyAccounts.AnyLastExport(Account.Interface.DATEV))
					{
						AuditTid.IsEnabled = false;
					}
					if (MyAccounts.AnyLastExport(Account.Interface.DATEV))
					{
						AuditCid.IsEnabled = false;
					}
					if (Environment.IsRandD())
					{
						RkSvMenuDev.IsEnabled = true;
						RkSvMenuDev.Visibility = Visibility.Visible;
					}
				}
			}
			// TryFindResource returns null for a missing key, so these storyboards may be null,
			// unlike the workers fetched with FindResource.
			TrxItemStoryBoard = (TryFindResource("HyperlinkTrxItemStoryBoard") as System.Windows.Media.Animation.Storyboard);
			BalanceStoryBoard = (TryFindResource("HyperlinkBalanceStoryBoard") as System.Windows.Media.Animation.Storyboard);
			PeriodsStoryBoard = (TryFindResource("HyperlinkPeriodsStoryBoard") as System.Windows.Media.Animation.Storyboard);
			AccountStoryBoard = (TryFindResource("HyperlinkAccountStoryBoard") as System.Windows.Media.Animation.Storyboard);
			CashAccStoryBoard = (TryFindResource("HyperlinkCashAccStoryBoard") as System.Windows.Media.Animation.Storyboard);
			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				LabelGeneralStatus.Content = global::wellatra.Translator.GetString("GoBD_Data");
			}
			if (Environment.Country.Germany != Environment.GetCountryCode())
			{
				LabelGeneralStatus.Content = global::wellatra.Translator.GetString("Saft_Data");
			}
			// Runs after the menus are set up, so the archive list reflects the audit folder at
			// the moment the dialog opens.
			LoadAuditArchive();
			Environment.Mailslot.Debug("Entering AuditDialog 11");
			// Without a cash desk the action buttons are all disabled, overriding the Germany-only
			// enabling of ImportButton done earlier.
			if (!EPoSConfig.CashDeskExists())
			{
				PdfDocButton.IsEnabled = false;
				StartButton.IsEnabled = false;
				SaveButton.IsEnabled = false;
				ImportButton.IsEnabled = false;
				PrintButton.IsEnabled = false;
				AuditButton.IsEnabled = false;
				if (Environment.IsProfileTrue(Environment.Profile.AuditService) || Environment.IsRandD())
				{
					ReoButton.IsEnabled = true;
				}
			}
		}

		/// <summary>
		/// Called to reload the POS configuration; the list is rebound with no selection so the
		/// user must pick a cash desk again.
		/// </summary>
		private void UpdateEposConfig()
		{
			// ClearData is queued on the dispatcher rather than called directly, so on the UI
			// thread it runs after this method has returned and the list has been rebound.
			Action d = delegate
			{
				ClearData();
			};
			Dispatcher.BeginInvoke(d);
			EPoSConfig = EposCfg.ConvertAndLoadFromXml();
			CbCashDesks.ItemsSource = EPoSConfig.GetCashDesks(false);
			CbCashDesks.SelectedIndex = -1;
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// Paired with Window_Initialized: the dialog is topmost only until its first render,
			// so it opens in front without staying above other windows.
			base.Topmost = false;
		}

		private void Window_Initialized(object sender, EventArgs e)
		{
			base.Topmost = true;
		}

		/// <summary>
		/// Rebuilds the archive list from the .adt files in the Audit subfolder of the archive
		/// directory, creating the folder if needed. If there are no files, the list and comment
		/// text are hidden. Otherwise, with two files there are three entries: a prompt entry with
		/// an empty sFile at index 0, which is selected, then one entry per file.
		/// </summary>
		public void LoadAuditArchive()
		{
			// Clearing ItemsSource first makes the combo box pick up the refilled AuditEntries
			// list, which is the same list object it was bound to before.
			AuditFiles.ItemsSource = null;
			AuditEntries.Clear();
			string archiveDirectory = Environment.GetArchiveDirectory();
			archiveDirectory += "Audit\\";
			Directory.CreateDirectory(archiveDirectory);
			string[] files = Directory.GetFiles(archiveDirectory, "*.adt");
			if (files == null || files.Length == 0)
			{
				AuditFiles.Visibility = Visibility.Hidden;
				CommentText.Visibility = Visibility.Hidden;
				return;
			}
			AuditFiles.Visibility = Visibility.Visible;
			CommentText.Visibility = Visibility.Visible;
			AuditEntries.Add(new AuditEntry
			{
				sFile = "",
				sText = global::wellatra.Translator.GetString("OpenAuditLogfile")
			});
			string[] array = files;
			foreach (string text in array)
			{
				AuditEntries.Add(new AuditEntry
				{
					sFile = text,
					sText = string.Format(global::wellatra.Translator.GetString("AuditEntry"), Environment.ConvertSortableTimeStampToString(Path.GetFileNameWithoutExtension(text)))
				});
			}
			AuditFiles.ItemsSource = AuditEntries;
			AuditFiles.SelectedIndex = 0;
		}

		public EposCfg GetEPoSConfig()
		{
			return EPoSConfig;
		}

		/// <summary>
		/// Called in the constructor before any scan, so totals start from zero; it also empties
		/// MissingAccounts.
		/// </summary>
		private void SetBalancesToZero()
		{
			RevenueAmount = 0m;
			RevenueAmountTaxExempt = 0m;
			RevenueAmountStandardRated = 0m;
			RevenueAmountReducedRated = 0m;
			RevenueAmountZeroTaxRated = 0m;
			ExpenseAmount = 0m;
			ExpenseAmountTaxExempt = 0m;
			ExpenseAmountStandardRated = 0m;
			ExpenseAmountReducedRated = 0m;
			ExpenseAmountZeroTaxRated = 0m;
			MissingAccounts.Clear();
		}

		/// <summary>
		/// Hides the selection panel and sets five gradient stops: one colour at 0, blue at 0.05,
		/// then the first colour from 0.15 (two stops) to 1.0, giving a narrow blue band near the
		/// start.
		/// </summary>
		private void GeneralStatusPanel()
		{
			SelectionPanel.Visibility = Visibility.Collapsed;
			SelectionOffset1.Offset = 0.0;
			SelectionOffset1.Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFB9B9B9");
			SelectionOffset2.Offset = 0.05;
			SelectionOffset2.Color = System.Windows.Media.Colors.Blue;
			SelectionOffset3.Offset = 0.15;
			SelectionOffset3.Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFB9B9B9");
			SelectionOffset4.Offset = 0.15;
			SelectionOffset4.Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFB9B9B9");
			SelectionOffset5.Offset = 1.0;
			SelectionOffset5.Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFB9B9B9");
		}

		/// <summary>
		/// Creates a counter for the machine's available memory in megabytes and one for this
		/// process's private bytes, with the process found by its name.
		/// </summary>
		private void PerformanceExtended()
		{
			Ram_Counter = new System.Diagnostics.PerformanceCounter("Memory", "Available MBytes");
			PrivateByte = new System.Diagnostics.PerformanceCounter("Process", "Private Bytes", System.Diagnostics.Process.GetCurrentProcess().ProcessName);
		}

		private void AuditDialog_Loaded(object Sender, RoutedEventArgs e)
		{
			OperatingSystem oSVersion = System.Environment.OSVersion;
			// The counters are created only when this OS version check passes, and at Background
			// priority so creating them does not hold up the dialog's loading.
			if (oSVersion.Platform == PlatformID.Win32NT && oSVersion.Version.Major >= 6 && oSVersion.Version.Minor >= 2)
			{
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new PerformanceCounting(PerformanceExtended));
			}
			base.WindowState = WindowState.Normal;
			Activate();
			// Focus is queued on the dispatcher so it runs after Activate and the current load
			// pass have finished.
			Action d = delegate
			{
				Focus();
			};
			Dispatcher.BeginInvoke(d);
		}

		/// <summary>
		/// Setting e.Cancel keeps the window open. A running import refuses the close without being
		/// stopped, while a running scan is asked to cancel and the close is refused, so the user
		/// must close again once it stops.
		/// </summary>
		private void AuditDialog_Closing(object sender, CancelEventArgs e)
		{
			if (ImportJob.IsBusy)
			{
				e.Cancel = true;
			}
			else if (ScanJob.IsBusy)
			{
				ScanJob.CancelAsync();
				e.Cancel = true;
			}
			else if (CheckTrxItemStatusJob.IsBusy || CheckBalanceStatusJob.IsBusy || CheckPeriodsStatusJob.IsBusy || CheckAccountStatusJob.IsBusy || ShowCashAccStatusJob.IsBusy || ShowTrxItemStatusJob.IsBusy || ShowBalanceStatusJob.IsBusy || ShowPeriodsStatusJob.IsBusy || ShowAccountStatusJob.IsBusy)
			{
				e.Cancel = true;
			}
		}
	}
}
