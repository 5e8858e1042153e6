/*
 * Builds the audit window's entire visual tree in code: a menu, a button bar, a filter bar, a left
 * status column with one hyperlink row per check, a gradient selection strip, two stacked data
 * grids and a progress footer, all inside one DockPanel that becomes the window content.
 * InitializeComponent also hooks the window lifecycle events and stores background workers and
 * blinking storyboards in the window's Resources under string keys, so the rest of the class
 * reaches them by those keys. Captions, headers and column titles come from Translator.GetString,
 * with the given key doubling as the lookup text. BalanceTag gives balance identifiers an ordering
 * and equality based on Id alone.
 */
using System;
using System.ComponentModel;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.IO;
using System.Windows.Threading;
using System.IO.Compression;
using lorvoRa.wellatra.Finance;

namespace lorvoRa.wellatra
{
    public partial class AuditDialog : Window
    {
        static AuditDialog()
        {

        }

        private delegate void PerformanceCounting();

        internal System.Windows.Controls.MenuItem RkSvMenu;
        internal System.Windows.Controls.MenuItem RkSvMenuDlg;
        internal System.Windows.Controls.MenuItem RkSvMenuDep;
        internal System.Windows.Controls.MenuItem RkSvMenuChk;
        internal System.Windows.Controls.MenuItem RkSvMenuDev;
        internal System.Windows.Controls.MenuItem AuditMenu;
        internal System.Windows.Controls.MenuItem AuditTid;
        internal System.Windows.Controls.MenuItem AuditCid;
        internal System.Windows.Controls.MenuItem AuditSid;
        internal System.Windows.Controls.Button ExitButton;
        internal System.Windows.Controls.Button HelpButton;
        internal System.Windows.Controls.Button PdfDocButton;
        internal System.Windows.Controls.Button StartButton;
        internal System.Windows.Controls.Button SaveButton;
        internal System.Windows.Controls.Button ImportButton;
        internal System.Windows.Controls.Button PrintButton;
        internal System.Windows.Controls.Button BalanceButton;
        internal System.Windows.Controls.Button AuditButton;
        internal System.Windows.Controls.Button ReoButton;
        internal System.Windows.Controls.ComboBox AuditFiles;
        internal System.Windows.Controls.TextBlock CommentText;
        internal System.Windows.Controls.DatePicker DpDateFrom;
        internal System.Windows.Controls.DatePicker DpDateTo;
        internal System.Windows.Controls.ComboBox CbCashDesks;
        internal System.Windows.Controls.CheckBox ShowDetails;
        internal System.Windows.Controls.CheckBox DefaultPrinter;
        internal System.Windows.Controls.Label LabelGeneralStatus;
        internal System.Windows.Documents.Hyperlink GeneralStatusLink;
        internal System.Windows.Controls.AccessText GeneralStatusText;
        internal System.Windows.Shapes.Path ArrowGeneralStatus;
        internal System.Windows.Controls.Label LabelTNoStatus;
        internal System.Windows.Documents.Hyperlink TrxItemStatusLink;
        internal System.Windows.Controls.AccessText TrxItemStatusText;
        internal System.Windows.Shapes.Path ArrowTNoStatus;
        internal System.Windows.Controls.Label LabelBalanceStatus;
        internal System.Windows.Documents.Hyperlink BalanceStatusLink;
        internal System.Windows.Controls.AccessText BalanceStatusText;
        internal System.Windows.Shapes.Path ArrowBalanceStatus;
        internal System.Windows.Controls.Label LabelPeriodStatus;
        internal System.Windows.Documents.Hyperlink PeriodsStatusLink;
        internal System.Windows.Controls.AccessText PeriodsStatusText;
        internal System.Windows.Shapes.Path ArrowPeriodStatus;
        internal System.Windows.Controls.Label ReportingStatus;
        internal System.Windows.Controls.Label LabelAccountingStatus;
        internal System.Windows.Documents.Hyperlink AccountStatusLink;
        internal System.Windows.Controls.AccessText AccountStatusText;
        internal System.Windows.Shapes.Path ArrowAccountingStatus;
        internal System.Windows.Controls.Label LabelDeficitStatus;
        internal System.Windows.Documents.Hyperlink CashAccStatusLink;
        internal System.Windows.Controls.AccessText CashAccStatusText;
        internal System.Windows.Shapes.Path ArrowDeficitStatus;
        internal System.Windows.Controls.Label CashAccStatus;
        internal System.Windows.Controls.TextBlock RevenueStatus;
        internal System.Windows.Controls.TextBlock ExpenseStatus;
        internal System.Windows.Controls.StackPanel SelectionPanel;
        internal System.Windows.Media.GradientStop SelectionOffset1;
        internal System.Windows.Media.GradientStop SelectionOffset2;
        internal System.Windows.Media.GradientStop SelectionOffset3;
        internal System.Windows.Media.GradientStop SelectionOffset4;
        internal System.Windows.Media.GradientStop SelectionOffset5;
        internal System.Windows.Controls.DataGrid DgGDPdU;
        internal System.Windows.Controls.DataGridTextColumn ColPatientId;
        internal System.Windows.Controls.DataGridTextColumn ColPatientLastName;
        internal System.Windows.Controls.DataGridTextColumn ColPatientFirstName;
        internal System.Windows.Controls.DataGridTextColumn ColStoreId;
        internal System.Windows.Controls.DataGridTextColumn ColStore;
        internal System.Windows.Controls.DataGridTextColumn ColCashDeskId;
        internal System.Windows.Controls.DataGridTextColumn ColCashierId;
        internal System.Windows.Controls.DataGridTextColumn ColCashierLastName;
        internal System.Windows.Controls.DataGridTextColumn ColCashierFirstName;
        internal System.Windows.Controls.DataGridTextColumn ColStatus;
        internal System.Windows.Controls.DataGridTextColumn ColDebitAccountId;
        internal System.Windows.Controls.DataGridTextColumn ColCreditAccountId;
        internal System.Windows.Controls.DataGridTextColumn ColSerialNo;
        internal System.Windows.Controls.DataGridTextColumn ColCounter;
        internal System.Windows.Controls.DataGrid DgAudit;
        internal System.Windows.Controls.DataGridTextColumn ColStoreNo;
        internal System.Windows.Controls.DataGridTextColumn ColOrderNo;
        internal System.Windows.Controls.DataGridTextColumn ColOrderDate;
        internal System.Windows.Controls.DataGridTextColumn ColOrderKind;
        internal System.Windows.Controls.DataGridTextColumn ColOrderAudit;
        internal System.Windows.Controls.DataGridTextColumn ColPatientNo;
        internal System.Windows.Controls.DataGridTextColumn ColPostingId;
        internal System.Windows.Controls.DataGridTextColumn ColAuditStatus;
        internal System.Windows.Controls.ProgressBar ProgressControler;
        internal System.Windows.Controls.TextBlock ProgressInnerText;
        internal System.Windows.Controls.TextBlock SizeOf;

        /// <summary>
        /// Resources.Add throws ArgumentException on a key that already exists, so this method can
        /// run only once per window instance.
        /// </summary>
        public void InitializeComponent()
        {
            Loaded += AuditDialog_Loaded;
            Closing += AuditDialog_Closing;
            ContentRendered += Window_ContentRendered;
            Initialized += Window_Initialized;

            AddJob("ScanJob", ScanJob_DoWork, ScanJob_RunWorkerCompleted, ScanJob_ProgressChanged);
            AddJob("SaveJob", SaveJob_DoWork, SaveJob_RunWorkerCompleted, SaveJob_ProgressChanged);
            AddJob("ImportJob", ImportJob_DoWork, ImportJob_RunWorkerCompleted, ImportJob_ProgressChanged);
            AddJob("CheckTrxItemStatusJob", CheckTrxItemStatusJob_DoWork, CheckTrxItemStatusJob_RunWorkerCompleted, null);
            AddJob("ShowTrxItemStatusJob", ShowTrxItemStatusJob_DoWork, ShowTrxItemStatusJob_RunWorkerCompleted, ShowTrxItemStatusJob_ProgressChanged);
            AddJob("CheckBalanceStatusJob", CheckBalanceStatusJob_DoWork, CheckBalanceStatusJob_RunWorkerCompleted, null);
            AddJob("ShowBalanceStatusJob", ShowBalanceStatusJob_DoWork, ShowBalanceStatusJob_RunWorkerCompleted, ShowBalanceStatusJob_ProgressChanged);
            AddJob("CheckPeriodsStatusJob", CheckPeriodsStatusJob_DoWork, CheckPeriodsStatusJob_RunWorkerCompleted, CheckPeriodsStatusJob_ProgressChanged);
            AddJob("ShowPeriodsStatusJob", ShowPeriodsStatusJob_DoWork, ShowPeriodsStatusJob_RunWorkerCompleted, ShowPeriodsStatusJob_ProgressChanged);
            AddJob("CheckAccountStatusJob", CheckAccountStatusJob_DoWork, CheckAccountStatusJob_RunWorkerCompleted, null);
            AddJob("ShowAccountStatusJob", ShowAccountStatusJob_DoWork, ShowAccountStatusJob_RunWorkerCompleted, ShowAccountStatusJob_ProgressChanged);
            AddJob("CheckCashAccStatusJob", CheckCashAccStatusJob_DoWork, CheckCashAccStatusJob_RunWorkerCompleted, CheckCashAccStatusJob_ProgressChanged);
            AddJob("ShowCashAccStatusJob", ShowCashAccStatusJob_DoWork, ShowCashAccStatusJob_RunWorkerCompleted, ShowCashAccStatusJob_ProgressChanged);
            AddStoryBoard("HyperlinkTrxItemStoryBoard");
            AddStoryBoard("HyperlinkBalanceStoryBoard");
            AddStoryBoard("HyperlinkPeriodsStoryBoard");
            AddStoryBoard("HyperlinkAccountStoryBoard");
            AddStoryBoard("HyperlinkCashAccStoryBoard");

            System.Windows.Controls.Menu MainMenu = new System.Windows.Controls.Menu();
            System.Windows.Controls.MenuItem CloseItem = new System.Windows.Controls.MenuItem();
            CloseItem.Header = global::wellatra.Translator.GetString("CockpitMenuClose");
            CloseItem.Click += CloseCockpit;
            MainMenu.Items.Add(CloseItem);

            RkSvMenu = new System.Windows.Controls.MenuItem();
            RkSvMenu.Header = "RKSV";
            RkSvMenuDlg = NewMenuItem(RkSvMenu, "Settings", Create_RkSvDlg);
            RkSvMenuDep = NewMenuItem(RkSvMenu, "CockpitMenuRkSvDep", Create_RkSvDep);
            RkSvMenuChk = NewMenuItem(RkSvMenu, "CockpitMenuRkSvCheck", Create_RkSvChk);
            RkSvMenuDev = NewMenuItem(RkSvMenu, "CockpitMenuRkSvData", Create_RkSvDev);
            MainMenu.Items.Add(RkSvMenu);

            AuditMenu = new System.Windows.Controls.MenuItem();
            AuditMenu.Header = global::wellatra.Translator.GetString("Audit");
            AuditTid = NewMenuItem(AuditMenu, "CockpitMenuAuditCmdTanReo", Command_AuditTanReo);
            AuditCid = NewMenuItem(AuditMenu, "CockpitMenuAuditCmdCashDeskReo", Command_AuditCashDeskReo);
            AuditSid = NewMenuItem(AuditMenu, "CockpitMenuAuditCmdResign", Command_AuditResign);
            NewMenuItem(AuditMenu, "Settings", Click_Settings);
            AuditMenu.Visibility = Visibility.Collapsed;
            MainMenu.Items.Add(AuditMenu);

            System.Windows.Controls.StackPanel ButtonBar = new System.Windows.Controls.StackPanel();
            ButtonBar.Orientation = System.Windows.Controls.Orientation.Horizontal;
            ExitButton = NewButton(ButtonBar, "Exit", Click_Exit);
            HelpButton = NewButton(ButtonBar, "Help", Click_Help);
            PdfDocButton = NewButton(ButtonBar, "Audit_Reference", Click_Xps);
            StartButton = NewButton(ButtonBar, "Start", Click_Scan);
            SaveButton = NewButton(ButtonBar, "SaveAs", Click_SaveAs);
            ImportButton = NewButton(ButtonBar, "Import", Click_Import);
            PrintButton = NewButton(ButtonBar, "Print", Click_Print);
            BalanceButton = NewButton(ButtonBar, "Balance", Click_Balance);
            AuditButton = NewButton(ButtonBar, "Audit", Click_Audit);
            ReoButton = NewButton(ButtonBar, "Service", Click_Service);
            SaveButton.IsEnabled = false;
            PrintButton.IsEnabled = false;
            AuditButton.IsEnabled = false;
            AuditButton.Visibility = Visibility.Collapsed;
            ReoButton.IsEnabled = false;
            ReoButton.Visibility = Visibility.Collapsed;

            System.Windows.Controls.StackPanel FilterBar = new System.Windows.Controls.StackPanel();
            FilterBar.Orientation = System.Windows.Controls.Orientation.Horizontal;
            AuditFiles = new System.Windows.Controls.ComboBox();
            AuditFiles.SelectionChanged += Audit_SelectionChanged;
            FilterBar.Children.Add(AuditFiles);
            CommentText = new System.Windows.Controls.TextBlock();
            FilterBar.Children.Add(CommentText);
            DpDateFrom = new System.Windows.Controls.DatePicker();
            DpDateFrom.SelectedDateChanged += DateFrom_SelectionChanged;
            FilterBar.Children.Add(DpDateFrom);
            DpDateTo = new System.Windows.Controls.DatePicker();
            DpDateTo.SelectedDateChanged += DateTo_SelectionChanged;
            FilterBar.Children.Add(DpDateTo);
            CbCashDesks = new System.Windows.Controls.ComboBox();
            CbCashDesks.SelectionChanged += CashDesk_SelectionChanged;
            FilterBar.Children.Add(CbCashDesks);
            ShowDetails = new System.Windows.Controls.CheckBox();
            ShowDetails.Content = global::wellatra.Translator.GetString("ShowAllColumns");
            ShowDetails.Click += Click_ShowAll;
            FilterBar.Children.Add(ShowDetails);
            DefaultPrinter = new System.Windows.Controls.CheckBox();
            DefaultPrinter.Content = global::wellatra.Translator.GetString("DefaultPrinter");
            FilterBar.Children.Add(DefaultPrinter);

            System.Windows.Controls.StackPanel StatusPanel = new System.Windows.Controls.StackPanel();

            LabelGeneralStatus = new System.Windows.Controls.Label();
            LabelGeneralStatus.Content = global::wellatra.Translator.GetString("Status");
            GeneralStatusLink = new System.Windows.Documents.Hyperlink();
            GeneralStatusLink.RequestNavigate += Click_ShowGeneralStatus;
            GeneralStatusText = new System.Windows.Controls.AccessText();
            GeneralStatusText.Text = global::wellatra.Translator.GetString("GeneralView");
            ArrowGeneralStatus = new System.Windows.Shapes.Path();
            StatusPanel.Children.Add(StatusRow(LabelGeneralStatus, GeneralStatusLink, GeneralStatusText, ArrowGeneralStatus));

            LabelTNoStatus = new System.Windows.Controls.Label();
            LabelTNoStatus.Content = global::wellatra.Translator.GetString("TNoStatus");
            TrxItemStatusLink = new System.Windows.Documents.Hyperlink();
            TrxItemStatusLink.RequestNavigate += Click_ShowTrxItemStatus;
            TrxItemStatusText = new System.Windows.Controls.AccessText();
            ArrowTNoStatus = new System.Windows.Shapes.Path();
            StatusPanel.Children.Add(StatusRow(LabelTNoStatus, TrxItemStatusLink, TrxItemStatusText, ArrowTNoStatus));

            LabelBalanceStatus = new System.Windows.Controls.Label();
            LabelBalanceStatus.Content = global::wellatra.Translator.GetString("BalanceStatus");
            BalanceStatusLink = new System.Windows.Documents.Hyperlink();
            BalanceStatusLink.RequestNavigate += Click_ShowBalanceStatus;
            BalanceStatusText = new System.Windows.Controls.AccessText();
            ArrowBalanceStatus = new System.Windows.Shapes.Path();
            StatusPanel.Children.Add(StatusRow(LabelBalanceStatus, BalanceStatusLink, BalanceStatusText, ArrowBalanceStatus));

            LabelPeriodStatus = new System.Windows.Controls.Label();
            LabelPeriodStatus.Content = global::wellatra.Translator.GetString("PeriodStatus");
            PeriodsStatusLink = new System.Windows.Documents.Hyperlink();
            PeriodsStatusLink.RequestNavigate += Click_ShowPeriodsStatus;
            PeriodsStatusText = new System.Windows.Controls.AccessText();
            ArrowPeriodStatus = new System.Windows.Shapes.Path();
            StatusPanel.Children.Add(StatusRow(LabelPeriodStatus, PeriodsStatusLink, PeriodsStatusText, ArrowPeriodStatus));

            ReportingStatus = new System.Windows.Controls.Label();
            StatusPanel.Children.Add(ReportingStatus);

            LabelAccountingStatus = new System.Windows.Controls.Label();
            LabelAccountingStatus.Content = global::wellatra.Translator.GetString("AccountingStatus");
            AccountStatusLink = new System.Windows.Documents.Hyperlink();
            AccountStatusLink.RequestNavigate += Click_ShowAccountStatus;
            AccountStatusText = new System.Windows.Controls.AccessText();
            ArrowAccountingStatus = new System.Windows.Shapes.Path();
            StatusPanel.Children.Add(StatusRow(LabelAccountingStatus, AccountStatusLink, AccountStatusText, ArrowAccountingStatus));

            LabelDeficitStatus = new System.Windows.Controls.Label();
            LabelDeficitStatus.Content = global::wellatra.Translator.GetString("DeficitStatus");
            CashAccStatusLink = new System.Windows.Documents.Hyperlink();
            CashAccStatusLink.RequestNavigate += Click_ShowCashAccStatus;
            CashAccStatusText = new System.Windows.Controls.AccessText();
            ArrowDeficitStatus = new System.Windows.Shapes.Path();
            StatusPanel.Children.Add(StatusRow(LabelDeficitStatus, CashAccStatusLink, CashAccStatusText, ArrowDeficitStatus));

            CashAccStatus = new System.Windows.Controls.Label();
            StatusPanel.Children.Add(CashAccStatus);
            RevenueStatus = new System.Windows.Controls.TextBlock();
            StatusPanel.Children.Add(RevenueStatus);
            ExpenseStatus = new System.Windows.Controls.TextBlock();
            StatusPanel.Children.Add(ExpenseStatus);

            SelectionPanel = new System.Windows.Controls.StackPanel();
            SelectionOffset1 = new System.Windows.Media.GradientStop();
            SelectionOffset2 = new System.Windows.Media.GradientStop();
            SelectionOffset3 = new System.Windows.Media.GradientStop();
            SelectionOffset4 = new System.Windows.Media.GradientStop();
            SelectionOffset5 = new System.Windows.Media.GradientStop();
            System.Windows.Media.LinearGradientBrush SelectionBrush = new System.Windows.Media.LinearGradientBrush();
            SelectionBrush.GradientStops.Add(SelectionOffset1);
            SelectionBrush.GradientStops.Add(SelectionOffset2);
            SelectionBrush.GradientStops.Add(SelectionOffset3);
            SelectionBrush.GradientStops.Add(SelectionOffset4);
            SelectionBrush.GradientStops.Add(SelectionOffset5);
            SelectionPanel.Background = SelectionBrush;

            DgGDPdU = new System.Windows.Controls.DataGrid();
            DgGDPdU.AutoGenerateColumns = false;
            DgGDPdU.SelectionChanged += RowSelectionChanged;
            DgGDPdU.LoadingRow += GDPdU_LoadingRow;
            System.Windows.FrameworkElementFactory Details = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
            Details.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("StatusDescription"));
            DgGDPdU.RowDetailsTemplate = new DataTemplate { VisualTree = Details };
            AddColumn(DgGDPdU, "PostingId");
            AddColumn(DgGDPdU, "DateTimeStamp");
            AddColumn(DgGDPdU, "Account");
            AddColumn(DgGDPdU, "ContraAccount");
            AddColumn(DgGDPdU, "Amount");
            AddColumn(DgGDPdU, "Memo");
            ColPatientId = AddColumn(DgGDPdU, "PatientId");
            ColPatientLastName = AddColumn(DgGDPdU, "PatientLastName");
            ColPatientFirstName = AddColumn(DgGDPdU, "PatientFirstName");
            ColStoreId = AddColumn(DgGDPdU, "StoreId");
            ColStore = AddColumn(DgGDPdU, "Store");
            ColCashDeskId = AddColumn(DgGDPdU, "CashDeskId");
            ColCashierId = AddColumn(DgGDPdU, "CashierId");
            ColCashierLastName = AddColumn(DgGDPdU, "CashierLastName");
            ColCashierFirstName = AddColumn(DgGDPdU, "CashierFirstName");
            ColStatus = AddColumn(DgGDPdU, "Status");
            ColDebitAccountId = AddColumn(DgGDPdU, "AccountId");
            ColCreditAccountId = AddColumn(DgGDPdU, "ContraAccountId");
            ColSerialNo = AddColumn(DgGDPdU, "SerialNo");
            ColCounter = AddColumn(DgGDPdU, "Counter");
            for (int Detail = 6; Detail < DgGDPdU.Columns.Count; Detail++)
                DgGDPdU.Columns[Detail].Visibility = Visibility.Collapsed;

            DgAudit = new System.Windows.Controls.DataGrid();
            DgAudit.AutoGenerateColumns = false;
            ColStoreNo = AddColumn(DgAudit, "StoreNo");
            ColOrderNo = AddColumn(DgAudit, "OrderNo");
            ColOrderDate = AddColumn(DgAudit, "OrderDate");
            ColOrderKind = AddColumn(DgAudit, "OrderKind");
            ColOrderAudit = AddColumn(DgAudit, "OrderAudit");
            ColPatientNo = AddColumn(DgAudit, "PatientNo");
            ColPostingId = AddColumn(DgAudit, "PostingId");
            ColAuditStatus = AddColumn(DgAudit, "AuditStatus");

            System.Windows.Controls.Grid GridPanel = new System.Windows.Controls.Grid();
            GridPanel.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            GridPanel.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            GridPanel.Children.Add(DgGDPdU);
            System.Windows.Controls.Grid.SetRow(DgAudit, 1);
            GridPanel.Children.Add(DgAudit);

            ProgressControler = new System.Windows.Controls.ProgressBar();
            ProgressInnerText = new System.Windows.Controls.TextBlock();
            ProgressInnerText.HorizontalAlignment = HorizontalAlignment.Center;
            ProgressInnerText.VerticalAlignment = VerticalAlignment.Center;
            SizeOf = new System.Windows.Controls.TextBlock();
            System.Windows.Controls.Grid ProgressPanel = new System.Windows.Controls.Grid();
            ProgressPanel.Children.Add(ProgressControler);
            ProgressPanel.Children.Add(ProgressInnerText);
            System.Windows.Controls.DockPanel FooterPanel = new System.Windows.Controls.DockPanel();
            System.Windows.Controls.DockPanel.SetDock(SizeOf, System.Windows.Controls.Dock.Right);
            FooterPanel.Children.Add(SizeOf);
            FooterPanel.Children.Add(ProgressPanel);

            System.Windows.Controls.DockPanel Root = new System.Windows.Controls.DockPanel();
            System.Windows.Controls.DockPanel.SetDock(MainMenu, System.Windows.Controls.Dock.Top);
            Root.Children.Add(MainMenu);
            System.Windows.Controls.DockPanel.SetDock(ButtonBar, System.Windows.Controls.Dock.Top);
            Root.Children.Add(ButtonBar);
            System.Windows.Controls.DockPanel.SetDock(FilterBar, System.Windows.Controls.Dock.Top);
            Root.Children.Add(FilterBar);
            System.Windows.Controls.DockPanel.SetDock(FooterPanel, System.Windows.Controls.Dock.Bottom);
            Root.Children.Add(FooterPanel);
            System.Windows.Controls.DockPanel.SetDock(StatusPanel, System.Windows.Controls.Dock.Left);
            Root.Children.Add(StatusPanel);
            System.Windows.Controls.DockPanel.SetDock(SelectionPanel, System.Windows.Controls.Dock.Top);
            Root.Children.Add(SelectionPanel);
            Root.Children.Add(GridPanel);

            Content = Root;
        }

        /// <summary>
        /// Registers a BackgroundWorker under Key; every worker supports cancellation, and progress
        /// reporting is turned on only when a progress handler is passed.
        /// </summary>
        private void AddJob(string Key, DoWorkEventHandler DoWork, RunWorkerCompletedEventHandler Completed, ProgressChangedEventHandler Progress)
        {
            BackgroundWorker Job = new BackgroundWorker();
            Job.DoWork += DoWork;
            Job.RunWorkerCompleted += Completed;
            Job.WorkerSupportsCancellation = true;
            if (Progress != null)
            {
                Job.WorkerReportsProgress = true;
                Job.ProgressChanged += Progress;
            }
            Resources.Add(Key, Job);
        }

        /// <summary>
        /// Stores a storyboard that fades opacity from 1.0 to 0.2 in 0.5 s and back again,
        /// repeating forever, so one full blink lasts 1 s. Only the target property is set here,
        /// not a target element.
        /// </summary>
        private void AddStoryBoard(string Key)
        {
            System.Windows.Media.Animation.DoubleAnimation Blink = new System.Windows.Media.Animation.DoubleAnimation(1.0, 0.2, new Duration(TimeSpan.FromSeconds(0.5)));
            Blink.AutoReverse = true;
            Blink.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Blink, new PropertyPath(UIElement.OpacityProperty));
            System.Windows.Media.Animation.Storyboard Board = new System.Windows.Media.Animation.Storyboard();
            Board.Children.Add(Blink);
            Resources.Add(Key, Board);
        }

        /// <summary>
        /// Caption is a translator key, not display text; the new item is appended to Parent and
        /// returned so the caller can keep it in a field.
        /// </summary>
        private static System.Windows.Controls.MenuItem NewMenuItem(System.Windows.Controls.MenuItem Parent, string Caption, RoutedEventHandler Click)
        {
            System.Windows.Controls.MenuItem Item = new System.Windows.Controls.MenuItem();
            Item.Header = global::wellatra.Translator.GetString(Caption);
            Item.Click += Click;
            Parent.Items.Add(Item);
            return Item;
        }

        private static System.Windows.Controls.Button NewButton(System.Windows.Controls.Panel Parent, string Caption, RoutedEventHandler Click)
        {
            System.Windows.Controls.Button Item = new System.Windows.Controls.Button();
            Item.Content = global::wellatra.Translator.GetString(Caption);
            Item.Click += Click;
            Parent.Children.Add(Item);
            return Item;
        }

        /// <summary>
        /// Lays out caption, link and arrow side by side. The placeholder NavigateUri is needed
        /// because a Hyperlink raises RequestNavigate, which the status handlers listen to, only
        /// when NavigateUri is set. The AccessText is wrapped in an InlineUIContainer so that an
        /// element can sit inside the hyperlink's inlines.
        /// </summary>
        private static System.Windows.Controls.StackPanel StatusRow(System.Windows.Controls.Label Caption, System.Windows.Documents.Hyperlink Link, System.Windows.Controls.AccessText Text, System.Windows.Shapes.Path Arrow)
        {
            Link.NavigateUri = new Uri("about:blank");
            Link.Inlines.Add(new System.Windows.Documents.InlineUIContainer(Text));
            System.Windows.Controls.StackPanel Row = new System.Windows.Controls.StackPanel();
            Row.Orientation = System.Windows.Controls.Orientation.Horizontal;
            Row.Children.Add(Caption);
            Row.Children.Add(new System.Windows.Controls.TextBlock(Link));
            Row.Children.Add(Arrow);
            return Row;
        }

        /// <summary>
        /// Path serves as both the binding path and the translator key for the header, so both
        /// names must match.
        /// </summary>
        private static System.Windows.Controls.DataGridTextColumn AddColumn(System.Windows.Controls.DataGrid Grid, string Path)
        {
            System.Windows.Controls.DataGridTextColumn Column = new System.Windows.Controls.DataGridTextColumn();
            Column.Binding = new System.Windows.Data.Binding(Path);
            Column.Header = global::wellatra.Translator.GetString(Path);
            Grid.Columns.Add(Column);
            return Column;
        }

        private class AuditEntry
        {
            public string sText { get; set; }
            public string sFile { get; set; }

            public AuditEntry() { }
        }

        /// <summary>
        /// Orders and compares tags by Id only; Kind plays no part, so tags (5, true) and (5,
        /// false) compare as 0 and are Equal.
        /// </summary>
        public class BalanceTag : IComparable, IEquatable<BalanceTag>
        {

            public BalanceTag(ulong Id, bool Kind)
            {
                this.Id = Id;
                this.Kind = Kind;
            }
            public ulong Id { get; set; }
            public bool Kind { get; set; }

            /// <summary>
            /// A null argument sorts before this tag (returns 1); an argument of any other type
            /// throws ArgumentException.
            /// </summary>
            public int CompareTo(Object Obj)
            {
                if (Obj == null)
                    return 1;

                BalanceTag Other = Obj as BalanceTag;
                if (Other != null)
                    return this.Id.CompareTo(Other.Id);
                else
                    throw new ArgumentException("Itemt is not a BalanceId");
            }
            public bool Equals(BalanceTag Other)
            {
                if (this.Id == Other.Id)
                    return true;

                return false;
            }
        }
    }
}
