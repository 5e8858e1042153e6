/*
 * A WPF window that loads payment-related records for a given list of database keys, matches them
 * against imported bank files and books the matched payments. On Loaded, the window creates
 * m_DataTable and starts InitialThread, which reads one record per key into grayed, unchecked
 * rows; when it finishes, the grid is bound and Import is enabled. Import reads camt.053/camt.054
 * XML or fixed-width .v11 files and matches each payment to a row by DBKey. Only rows that match
 * and are not already booked become ungrayed and checkable, which enables Record. Record logs in
 * and runs PostingThread, which saves every checked row that has a DBKey; afterwards only Cancel
 * stays enabled.
 */
namespace lorvoRa.wellatra {
    using iprokv0 = lorvoRa.bradelor;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using Microsoft.Win32;
    using System.IO;
    using Enumerable = System.Linq.Enumerable;
    using System.Xml;
    using System.Xml.XPath;
    using Translator = global::wellatra.Translator;

    public partial class ESR3View : Window {
        
        /// <summary>
        /// Reads the records for m_Keys off the UI thread; its ProgressChanged and
        /// RunWorkerCompleted handlers update the progress bar and enable the grid and buttons.
        /// </summary>
        private BackgroundWorker InitialThread = new BackgroundWorker();
        /// <summary>
        /// Saves the checked rows; Click_Record starts it only after a successful login.
        /// </summary>
        private BackgroundWorker PostingThread = new BackgroundWorker();

        /// <summary>
        /// Created in ESR3Window_Loaded, not in the constructor, so it is null until Loaded runs.
        /// InitialThread fills it, imports insert rows at index 0 or replace matched rows, and
        /// InitialThreadCompleted binds it as the grid's ItemsSource.
        /// </summary>
        ObservableCollection<ESR3Entry> m_DataTable;
        /// <summary>
        /// Database keys given by the caller; InitialThreadDoWork creates one row per key, in this
        /// order.
        /// </summary>
        public uint[] m_Keys;

        /// <summary>
        /// Setting Owner to the native handle makes the caller's Win32 window the owner of this WPF
        /// window.
        /// </summary>
        readonly WindowInteropHelper InteropHelper;
        /// <summary>
        /// Chosen in Import_xml from the Document element's xmlns; the V53 values make
        /// GetESR3CoreData use statement paths and the V54 values notification paths, and the value
        /// is also passed to ESR3EntryParser.
        /// </summary>
        internal enum CamtVersion
        {
            None = 0,
            V53 = 1,
            V53_001_08 = 2,
            V54 = 3,
            VS54_001_08 = 4
        }
        /// <summary>
        /// True between DisableAll and ActivateAll; Row_DoubleClick returns early while it is set,
        /// so a second row dialog cannot open.
        /// </summary>
        bool m_IsBlocked;

        /// <summary>
        /// Snapshot of control enabled states: DisableAll returns it and ActivateAll restores from
        /// it, so each control returns to the state it had before the dialog rather than all
        /// becoming enabled.
        /// </summary>
        public readonly struct ButtonStatus
        {
            public readonly bool RecordButton;
            public readonly bool UndoButton;
            public readonly bool CancelButton;
            public readonly bool ImportButton;
            public readonly bool TopCheckbox;
            public readonly bool PrintButton;

            public ButtonStatus(bool recordButton, bool undoButton, bool cancelButton, bool importButton,
                bool topCheckBox, bool printButton)
            {
                RecordButton = recordButton;
                UndoButton = undoButton;
                CancelButton = cancelButton;
                ImportButton = importButton;
                TopCheckbox = topCheckBox;
                PrintButton = printButton;
            }
        }

        /// <summary>
        /// Sets the Translator culture before any GetString call in this class. Every action button
        /// starts disabled. InitialThreadCompleted later enables Cancel and Import, and Record and
        /// Undo wait until an import matches a bookable row.
        /// </summary>
        public ESR3View(IntPtr hWnd, uint[] pKeys) {
            Translator.rUICulture = lorvoRa.bradelor.ESR3Entry.LanguageIdAsString();
            InitializeComponent();
            m_Keys = pKeys;
            InteropHelper = new WindowInteropHelper(this) { Owner = hWnd };
            InitialThread.WorkerReportsProgress = true;
            PostingThread.WorkerReportsProgress = true;
            InitialThread.DoWork += InitialThreadDoWork;
            PostingThread.DoWork += PostingThreadDoWork;
            InitialThread.ProgressChanged += ProgressChanged;
            PostingThread.ProgressChanged += ProgressChanged;
            InitialThread.RunWorkerCompleted += InitialThreadCompleted;
            PostingThread.RunWorkerCompleted += PostingThreadCompleted;
            RecordButton.IsEnabled = false;
            UndoButton.IsEnabled = false;
            CancelButton.IsEnabled = false;
            ImportButton.IsEnabled = false;
            Progress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Depth-first search of the visual tree. It returns the first child of type T whose Name
        /// equals childName, or the first T at all when childName is null or empty. A null parent,
        /// or no match, gives null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject {
            if (parent == null)
                return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++) {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                // Only children that are not a T are searched recursively, so a T with a different
                // name ends that branch without its own children being checked.
                if (!(child is T childType)) {
                    foundChild = FindChild<T>(child, childName);

                    if (foundChild != null)
                        break;
                }
                else if (!string.IsNullOrEmpty(childName)) {
                    var frameworkElement = child as FrameworkElement;

                    if (frameworkElement != null && frameworkElement.Name == childName) {
                        foundChild = (T) child;
                        break;
                    }
                }
                else {
                    foundChild = (T) child;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// For each key, reads a record and copies its fields into a view row. Rows start grayed,
        /// unchecked and without booking information, so none can be booked until an import matches
        /// them. An empty m_Keys gives no rows and no progress reports.
        /// </summary>
        void InitialThreadDoWork(object Sender, DoWorkEventArgs e) {
            for (int i = 0; i < m_Keys.Length; i++) {
                ESR3Entry entry = new ESR3Entry(0, false, "", DateTime.Now, "");
                lorvoRa.bradelor.ESR3Entry e3 = new lorvoRa.bradelor.ESR3Entry(0);
                e3.Read(m_Keys[i]);
                entry.Amount = e3.Amount;
                entry.Branch = e3.Branch;
                entry.DBKey = e3.DBKey;
                entry.DebtorName = e3.DebtorName;
                entry.OrderNo = e3.OrderNo;
                entry.OrderDate = e3.OrderDate;
                entry.Reference = e3.Reference;

                entry.IsGrayed = true;
                entry.IsChecked = false;
                entry.BookingInformation = "";
                entry.CheckedForTable = false;


                m_DataTable.Add(entry);
                // The progress value is i * 100 / count, so it stays below 100; with 4 keys the
                // reports are 0, 25, 50 and 75.
                var progress = 100.0 / m_Keys.Length * i;
                InitialThread?.ReportProgress((int)progress);
            }
        }
        /// <summary>
        /// Builds one log line from the exception's source, message, target site and stack trace,
        /// putting fixed placeholder texts in place of null values.
        /// </summary>
        void HandleException(Exception ex)
        {
            string strMessage = ex.Message;
            string objectName = string.Empty;
            // If reading Source throws, objectName stays the empty string; only a null Source gets
            // the placeholder below.
            try
            {
                objectName = ex.Source;
            }
            catch (Exception exception)
            {
            }

            if (objectName == null)
            {
                objectName = "Unbekanntes Objekt.";
            }

            string stackTrace = ex.StackTrace ?? "Kein Stacktrace.";
            System.Reflection.MethodBase targetSite = ex.TargetSite;
            string targetObject = targetSite == null ? "Unbekanntes Ziel." : targetSite.ToString();
            Environment.EventLog.Error("Camtfehler: " + objectName + ". Mit Nachricht: " + strMessage + ". Von Ziel: " + targetObject + ". Mit Stacktrace: " + stackTrace);
        }

        /// <summary>
        /// Shows an information message when no row has Print set. Otherwise, the whole collection
        /// goes to ESR3Exporter, and the exporter decides which rows it writes. Any exception is
        /// shown to the user and then logged.
        /// </summary>
        private void Click_Print(object Sender, RoutedEventArgs e)
        {
            try
            {
                bool isNothingSelected = true;
                 
                foreach (ESR3Entry entry in m_DataTable)
                {
                    if (entry.Print)
                    {
                        isNothingSelected = false;
                    }
                }
                if (isNothingSelected)
                {
                    MessageBox.Show(Translator.GetString("ESR3_Export_Empty"), "CAMT.xml", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    var exporter = new ESR3Exporter();
                    exporter.ExportCollection(m_DataTable);
                }
               
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "CAMT.xml", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.HandleException(ex);
            }

            
        }

        /// <summary>
        /// Saves only rows with a nonzero DBKey that are checked; imports set DBKey to 0 on rows
        /// found already booked, so those are skipped here. A saved row becomes grayed and booked.
        /// Progress is reported only for saved rows, so the values can jump. An exception ends the
        /// loop and reaches PostingThreadCompleted as e.Error.
        /// </summary>
        void PostingThreadDoWork(object Sender, DoWorkEventArgs e) {
            for(int i = 0; i < m_DataTable.Count; i++) {
                ESR3Entry item = m_DataTable[i];
                if (item.DBKey != 0 && item.IsChecked) {
                    // Parses the displayed currency text in the culture named by
                    // Environment.GetCultureInfo and converts it to hundredths; for example, 12.35
                    // becomes 1235.
                    var amount = (int) Math.Round(double.Parse(item.Amount, NumberStyles.Currency, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()))* 100);

                    // The flag is false only when the code equals the translated "Credit" text;
                    // Reversal, Correction or a raw code all give true.
                    bool plus = item.ESFR3Code != Translator.GetString("Credit");
                    lorvoRa.bradelor.ESR3Entry.Save(item.DBKey, amount, plus, item.Undo, item.ValueDate, item.Source, item.TransactionDBKey, item.Info);
                    item.IsGrayed = true;
                    item.IsBooked = true;
                    var progress = 100.0 / m_DataTable.Count * i;
                    PostingThread?.ReportProgress((int)progress);
                }
            }
        }

        /// <summary>
        /// Binds the loaded rows to the grid and enables Cancel and Import; Record and Undo stay
        /// disabled until an import makes a row bookable. e.Error is not checked here.
        /// </summary>
        void InitialThreadCompleted(object Sender, RunWorkerCompletedEventArgs e) {
            Progress.Visibility = Visibility.Visible;
            Progress.IsIndeterminate = false;
            Progress.Value = 0;
            Progress.IsEnabled = false;
            ESR3SDD.ItemsSource = m_DataTable;
            CancelButton.IsEnabled = true;
            ImportButton.IsEnabled = true;
        }

        /// <summary>
        /// On failure, shows and logs the worker's exception; on success, shows the text of the
        /// TextBlock resource ESR3Message_00. Either way, only Cancel is left enabled, so this
        /// window cannot post or import again.
        /// </summary>
        void PostingThreadCompleted(object Sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                MessageBox.Show(e.Error.Message, "ESR3", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.HandleException(e.Error);
            }
            else {
                // FindResource throws if the key is missing, and the cast needs the resource to be
                // a TextBlock.
                MessageBox.Show(((TextBlock) FindResource("ESR3Message_00")).Text, "ESR3", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            Progress.Visibility = Visibility.Visible;
            Progress.IsIndeterminate = false;
            Progress.Value = 0;
            Progress.IsEnabled = false;
            CancelButton.IsEnabled = true;
            ImportButton.IsEnabled = false;
            RecordButton.IsEnabled = false;
            UndoButton.IsEnabled = false;
        }

        /// <summary>
        /// Shared by both workers. Once the bar's value is 100, the bar switches to indeterminate
        /// instead of taking new values. The workers report only values below 100, for n items at
        /// most 100 * (n - 1) / n.
        /// </summary>
        void ProgressChanged(object Sender, ProgressChangedEventArgs e) {
            if(Progress.Value == 100) {
                Progress.IsIndeterminate = true;
            }
            else {
                Progress.Value = e.ProgressPercentage;
            }
        }

        private void ESR3Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // eliminate the horizontal ScrollBar for the DataGrid
            if (e.WidthChanged)
            {
                // Keeps a 10-pixel margin between the grid and the window's new width.
                ESR3SDD.Width = e.NewSize.Width - 10;
            }
        }    

        /// <summary>
        /// The collection must exist before RunWorkerAsync, because InitialThreadDoWork adds to it.
        /// </summary>
        private void ESR3Window_Loaded(object Sender, RoutedEventArgs e) {
            m_DataTable = new ObservableCollection<ESR3Entry>();

            RecordButton.IsEnabled = false;
            ImportButton.IsEnabled = false;
            CancelButton.IsEnabled = false;
            UndoButton.IsEnabled = false;

            InitialThread.RunWorkerAsync();
        }

        /// <summary>
        /// Numbers row headers from 1 (index 0 shows "1"). LoadingRow also fires when a virtualized
        /// row container is reused, so the header follows the row's current index.
        /// </summary>
        private void OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            var rowIndex = e.Row.GetIndex();
            rowIndex++;

            e.Row.Header = rowIndex.ToString();
        }

        #region Cell Selection
        /// <summary>
        /// Focuses and selects the clicked cell, or its whole row when the grid selects full rows,
        /// during the preview phase. This puts the selection in place before the grid's own mouse
        /// handling. Cells that are editing or read-only are left alone.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = (sender as DataGridCell);
            if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
            {
                if (!cell.IsFocused)
                {
                    cell.Focus();
                }
                DataGrid dataGrid = FindVisualParent<DataGrid>(cell);
                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!cell.IsSelected)
                            cell.IsSelected = true;
                    }
                    else
                    {
                        DataGridRow row = FindVisualParent<DataGridRow>(cell);
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Walks up the visual tree, starting with the element itself, and returns the first T
        /// found. It returns null at the root or when a parent is not a UIElement.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }
        #endregion Cell Selection

        /// <summary>
        /// Takes the snapshot before disabling anything, commits any pending cell edit, makes the
        /// grid read-only and unsortable, disables the window's close button and sets m_IsBlocked.
        /// The returned value must be passed to ActivateAll.
        /// </summary>
        ButtonStatus DisableAll()
        {
            var buttonStatus = new ButtonStatus(RecordButton.IsEnabled, UndoButton.IsEnabled, CancelButton.IsEnabled, ImportButton.IsEnabled, TopCheckbox.IsEnabled, PrintButton.IsEnabled);
            ESR3SDD.CommitEdit();
            RecordButton.IsEnabled = false;
            UndoButton.IsEnabled = false;
            CancelButton.IsEnabled = false;
            ImportButton.IsEnabled = false;
            ESR3SDD.AreRowDetailsFrozen = true;
            ESR3SDD.CanUserSortColumns = false;
            ESR3SDD.EnableRowVirtualization = false;
            ESR3SDD.IsReadOnly = true;
            TopCheckbox.IsEnabled = false;
            PrintButton.IsEnabled = false;
            new CloseButtonHelper().SetCloseEnabled(this, false);
            m_IsBlocked = true;
            return buttonStatus;
        }

        /// <summary>
        /// Restores the buttons and the checkbox from the snapshot. The grid settings are reset to
        /// fixed values (sortable, virtualized, editable) rather than taken from the snapshot, and
        /// the close button is enabled again.
        /// </summary>
        void ActivateAll(ButtonStatus buttonStatus)
        {
            ESR3SDD.CancelEdit();
            RecordButton.IsEnabled = buttonStatus.RecordButton;
            UndoButton.IsEnabled = buttonStatus.UndoButton;
            CancelButton.IsEnabled = buttonStatus.CancelButton;
            ImportButton.IsEnabled = buttonStatus.ImportButton;
            ESR3SDD.AreRowDetailsFrozen = false;
            ESR3SDD.CanUserSortColumns = true;
            ESR3SDD.EnableRowVirtualization = true;
            ESR3SDD.IsReadOnly = false;
            TopCheckbox.IsEnabled = buttonStatus.TopCheckbox;
            PrintButton.IsEnabled = buttonStatus.PrintButton;
            new CloseButtonHelper().SetCloseEnabled(this, true);
            m_IsBlocked = false;
        }
        /// <summary>
        /// Login reports success through the ref flag; on failure, the method returns and leaves
        /// every button unchanged. Record, Undo and Import are disabled before the worker starts,
        /// so it cannot be started a second time while it is busy. Cancel stays enabled.
        /// </summary>
        private void Click_Record(object Sender, RoutedEventArgs e) {
            bool isOk = false;
            lorvoRa.bradelor.ESR3Entry.Login(ref isOk);

            if (isOk == false) {
                return;
            }

            RecordButton.IsEnabled = false;
            UndoButton.IsEnabled = false;
            ImportButton.IsEnabled = false;
            PostingThread.RunWorkerAsync();
            e.Handled = true;
        }

        /// <summary>
        /// Swaps the translated Credit and Reversal codes on every row and flips each row's Undo
        /// flag. Rows with other codes keep their code but still have Undo flipped, so clicking
        /// twice restores every row. PostingThreadDoWork passes Undo and the resulting plus/minus
        /// flag to Save.
        /// </summary>
        private void Click_Undo(object Sender, RoutedEventArgs e)
        {
            foreach (ESR3Entry entry in m_DataTable)
            {
                if (entry.ESFR3Code == Translator.GetString("Credit"))
                {
                    entry.ESFR3Code = Translator.GetString("Reversal");
                }
                else if (entry.ESFR3Code == Translator.GetString("Reversal"))
                {
                    entry.ESFR3Code = Translator.GetString("Credit");
                }
                entry.Undo = !entry.Undo;
            }
        }

        private void Click_Cancel(object Sender, RoutedEventArgs e){
            // Setting DialogResult closes a window shown with ShowDialog and returns false to the
            // caller.
            DialogResult = false;
        }

        /// <summary>
        /// DataGrid_SizeChanged records the horizontal offset here and sets IsResizingColumn. The
        /// next ScrollChanged restores the offset and clears the flag.
        /// </summary>
        private double OriginalScrollPosition { get; set; }
        private bool IsResizingColumn { get; set; }

        /// <summary>
        /// When a resize was recorded, the offset is restored at Background priority, after the
        /// layout pass that moved it, and the flag is cleared inside that queued call.
        /// </summary>
        private void DataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;

            if (IsResizingColumn && TryFindVisualChildElement<ScrollViewer>(dataGrid, out var scrollViewer))
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    scrollViewer.ScrollToHorizontalOffset(OriginalScrollPosition);
                    IsResizingColumn = false;
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Records the grid's current horizontal scroll offset before the layout change, for
        /// DataGrid_ScrollChanged to restore.
        /// </summary>
        private void DataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (TryFindVisualChildElement<ScrollViewer>(ESR3SDD, out var scrollViewer))
            {
                OriginalScrollPosition = scrollViewer.HorizontalOffset;
                IsResizingColumn = true;
            }
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it, and returns the
        /// first TChild found. A Popup is searched through its Child; a Popup without a Child gives
        /// false.
        /// </summary>
        private bool TryFindVisualChildElement<TChild>(DependencyObject parent, out TChild resultElement) where TChild : DependencyObject
        {
            resultElement = null;

            if (parent is Popup popup)
            {
                parent = popup.Child;
                if (parent == null)
                {
                    return false;
                }
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is TChild element)
                {
                    resultElement = element;
                    return true;
                }

                if (TryFindVisualChildElement(child, out resultElement))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Ignores double-clicks while a dialog is open, and clicks that did not land on a
        /// TextBlock under the mouse, such as on a checkbox or empty space. With exactly one row
        /// selected, the row's dialog is opened between DisableAll and ActivateAll, so the grid and
        /// buttons stay locked while it is open.
        /// </summary>
        private void Row_DoubleClick(object Sender, MouseButtonEventArgs e) {
            if (m_IsBlocked) {
                return;
            }
            if ((!(e.OriginalSource is TextBlock textBlock) || !textBlock.IsMouseOver)) {
                return;
            }
            if (Sender is DataGrid target && target.SelectedItems != null && (target.SelectedItems.Count == 1)) {
                ESR3Entry item = target.SelectedItem as ESR3Entry;
                var buttonStatus = DisableAll();
                item.OpenDialog();
                ActivateAll(buttonStatus);
            }
        }

        /// <summary>
        /// Sets Print on every row to the header checkbox's state, but only for rows whose checkbox
        /// is enabled; the other rows always get false.
        /// </summary>
        void CheckBox_Checked(object Sender, RoutedEventArgs e)
        {
            CheckBox target = (Sender as CheckBox);
            foreach (ESR3Entry entry in m_DataTable)
            {
                entry.Print = (target.IsChecked == true && entry.IsCheckBoxEnabled);
            }
        }

        /// <summary>
        /// Copies the header checkbox's state to IsChecked on every row that is not grayed; grayed
        /// rows keep their value. IsChecked decides which rows PostingThreadDoWork saves.
        /// </summary>
        private void Click_HeaderCheckbox(object Sender, RoutedEventArgs e) {
            CheckBox target = (Sender as CheckBox);
            foreach (ESR3Entry entry in m_DataTable) {
                if (!entry.IsGrayed)
                {
                    entry.IsChecked = (target.IsChecked == true);
                }
            }
        }

        /// <summary>
        /// Matches by DBKey. A table row with key 0 never matches, so two rows that both have 0
        /// give false.
        /// </summary>
        private bool HasEntry(ESR3Entry pRef, ESR3Entry pTab) {
            if (pTab.DBKey != 0 && pRef.DBKey == pTab.DBKey) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Without a Source or with key 0, returns false without reading anything. Otherwise, it
        /// reads the record and asks whether that Source is already booked for it.
        /// </summary>
        private bool CheckIsAlreadyBooked(ESR3Entry item) {
            if (!string.IsNullOrEmpty(item.Source) && item.DBKey != 0) {
                lorvoRa.bradelor.ESR3Entry cESR = new lorvoRa.bradelor.ESR3Entry(item.DBKey);
                cESR.Read(item.DBKey);
                return cESR.IsAlreadyBooked(item.Source);
            }
            return false;
        }

        /// <summary>
        /// Assigns to xExpr the expression selecting the statement (camt.053) or notification
        /// (camt.054) nodes that the caller iterates. It also reads the message id, creation time
        /// and IBAN from the header. Missing nodes give an empty string or the default DateTime;
        /// with CamtVersion.None, xExpr is left as passed in.
        /// </summary>
        private ESR3CoreData GetESR3CoreData(CamtVersion iCAMTVersion, XPathNavigator xNavi, ref XPathExpression xExpr, XmlNamespaceManager nsmgr)
        {
            XPathNavigator ptNaviMsgId = null;
            XPathNavigator ptNaviCreDtTm = null;
            XPathNavigator ptNaviIban = null;

            if (iCAMTVersion == CamtVersion.V53 || iCAMTVersion == CamtVersion.V53_001_08)
            {
                xExpr = xNavi.Compile("/ns:Document/ns:BkToCstmrStmt/ns:Stmt/.");
                ptNaviMsgId = xNavi.SelectSingleNode("/ns:Document/ns:BkToCstmrStmt/ns:GrpHdr/ns:MsgId", nsmgr);
                ptNaviCreDtTm = xNavi.SelectSingleNode("/ns:Document/ns:BkToCstmrStmt/ns:GrpHdr/ns:CreDtTm", nsmgr);
                ptNaviIban = xNavi.SelectSingleNode("/ns:Document/ns:BkToCstmrStmt/ns:Stmt/ns:Acct/ns:Id/ns:IBAN", nsmgr);
            }
            if (iCAMTVersion == CamtVersion.V54 || iCAMTVersion == CamtVersion.VS54_001_08)
            {
                xExpr = xNavi.Compile("/ns:Document/ns:BkToCstmrDbtCdtNtfctn/ns:Ntfctn/.");
                ptNaviMsgId = xNavi.SelectSingleNode("/ns:Document/ns:BkToCstmrDbtCdtNtfctn/ns:GrpHdr/ns:MsgId", nsmgr);
                ptNaviCreDtTm = xNavi.SelectSingleNode("/ns:Document/ns:BkToCstmrDbtCdtNtfctn/ns:GrpHdr/ns:CreDtTm", nsmgr);
                ptNaviIban = xNavi.SelectSingleNode("/ns:Document/ns:BkToCstmrDbtCdtNtfctn/ns:Ntfctn/ns:Acct/ns:Id/ns:IBAN", nsmgr);
            }

            // XPathNavigator.ToString returns the node's string value.
            var messageId = ptNaviMsgId != null ? ptNaviMsgId.ToString() : "";
            DateTime creationDateTime = new DateTime();
            if(ptNaviCreDtTm != null)
            {
                var creDtTm = ptNaviCreDtTm.ToString();
                if (creDtTm != null && !string.IsNullOrEmpty(creDtTm))
                {
                    // DateTime.Parse uses the current culture; an ISO 8601 timestamp such as the
                    // one a CreDtTm element holds is accepted.
                    creationDateTime = DateTime.Parse(creDtTm);
                }
            }
            var iban = ptNaviIban != null ? ptNaviIban.ToString() : "";

            return new ESR3CoreData(messageId, creationDateTime, iban);
        }

        /// <summary>
        /// Imports one camt XML file. The version is found from the Document element's default
        /// namespace. For each statement or notification, then each Ntry, NtryDtls and TxDtls, one
        /// row is parsed, matched against m_DataTable by DBKey and inserted or replaced at the top.
        /// An Ntry without TxDtls produces no row.
        /// </summary>
        private void Import_xml(string sFile) {
            try {
                var camtVersion = CamtVersion.None;
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(sFile);

                // Matching on local-name finds the Document element whatever namespace it uses.
                var documentNode = xDoc.SelectSingleNode("//*[local-name()='Document']");
                string xmlnsVal = "";
                if (documentNode != null && documentNode.Attributes["xmlns"] != null)
                {
                    xmlnsVal = documentNode.Attributes["xmlns"].Value;
                }

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xDoc.NameTable);
                // camt.054 is tested before camt.053. For example, an xmlns ending in
                // "camt.054.001.08" gives VS54_001_08. Any other camt.054 namespace gets the
                // prefix bound to the 001.04 URN, and nodes match only if the file uses exactly
                // the URN bound here.
                if (xmlnsVal.Contains("camt.054"))
                {
                    camtVersion = CamtVersion.V54;

                    if (xmlnsVal.Contains("001.08"))
                    {
                        camtVersion = CamtVersion.VS54_001_08;
                        nsmgr.AddNamespace("ns", "urn:iso:std:iso:20022:tech:xsd:camt.054.001.08");
                    }
                    else
                    {
                        nsmgr.AddNamespace("ns", "urn:iso:std:iso:20022:tech:xsd:camt.054.001.04");
                    }
                }
                else if(xmlnsVal.Contains("camt.053"))
                {
                    camtVersion = CamtVersion.V53;

                    if (xmlnsVal.Contains("001.08"))
                    {
                        camtVersion = CamtVersion.V53_001_08;
                        nsmgr.AddNamespace("ns", "urn:iso:std:iso:20022:tech:xsd:camt.053.001.08");
                    }
                    else
                    {
                        nsmgr.AddNamespace("ns", "urn:iso:std:iso:20022:tech:xsd:camt.053.001.02");
                    }
                }

                // Neither camt.053 nor camt.054 appears in the namespace, so nothing is imported,
                // though the grid is still refreshed below.
                if (camtVersion == CamtVersion.None)
                {
                    MessageBox.Show("not a valid camt.054 or .053", "CAMT.xml", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    ESR3EntryParser camtParser = new ESR3EntryParser(camtVersion);
                    XPathExpression xExpr = null;
                    XPathNavigator xNavi = xDoc.CreateNavigator();

                    // Must run before SetContext, because it assigns xExpr; the None case never
                    // gets here, so xExpr is set.
                    ESR3CoreData esr3CoreData = GetESR3CoreData(camtVersion, xNavi, ref xExpr, nsmgr);

                    xExpr.SetContext(nsmgr);
                    foreach (XPathNavigator ntfctn in xNavi.Select(xExpr))
                    {
                        // The relative paths are evaluated against the current node, so each loop
                        // only sees that parent's children.
                        XPathExpression xExprNtry = xNavi.Compile("ns:Ntry/.");
                        xExprNtry.SetContext(nsmgr);

                        foreach (XPathNavigator ntry in ntfctn.Select(xExprNtry))
                        {
                            XPathExpression xExprNtryDtl = xNavi.Compile("ns:NtryDtls/.");
                            xExprNtryDtl.SetContext(nsmgr);

                            foreach (XPathNavigator ntryDtls in ntry.Select(xExprNtryDtl))
                            {
                                XPathExpression xExprTxDtl = xNavi.Compile("ns:TxDtls/.");
                                xExprTxDtl.SetContext(nsmgr);
                                foreach (XPathNavigator txDtls in ntryDtls.Select(xExprTxDtl))
                                {
                                    ESR3Entry item = camtParser.ParseEntry(esr3CoreData, ntry, txDtls, nsmgr);
                                    // ReadReference runs only if the reference parsed; otherwise
                                    // result is false.
                                    var parseResult = item.ParseReference();
                                    var result = parseResult ? item.ReadReference() : false;

                                    int foundIndex = -1;
                                    int i = 0;
                                    // Checks the database before matching, so a payment already
                                    // booked under its Source is marked booked even when it
                                    // matches a row.
                                    if (!item.IsBooked)
                                    {
                                        if (CheckIsAlreadyBooked(item))
                                        {
                                            item.IsBooked = true;
                                        }

                                    }

                                    // If the reference could not be parsed or read, the scan stops
                                    // at once, foundIndex stays -1 and the item is added as a new
                                    // row. Each non-matching row scanned writes the "no related
                                    // order" text, which a later bookable match clears.
                                    foreach (ESR3Entry itemTable in m_DataTable)
                                    {
                                        if (!parseResult || !result)
                                        {
                                            break;
                                        }
                                        if (HasEntry(item, itemTable))
                                        {
                                            // The matched row was already taken by an earlier
                                            // import row. The item takes its values and replaces
                                            // it at foundIndex instead of being added twice.
                                            if (itemTable.CheckedForTable)
                                            {
                                                item.AsignValuesFromOther(itemTable);
                                                item.CheckedForTable = true;
                                                foundIndex = i;
                                                break;
                                            }
                                            else 
                                            {
                                                // For an unbooked payment, the row becomes bookable
                                                // and Record and Undo are enabled. The amounts are
                                                // compared as formatted strings, so only identical
                                                // text counts as equal. An equal amount checks the
                                                // row; a different amount leaves it unchecked with a
                                                // warning and the file's amount.
                                                if (!item.IsBooked)
                                                {
                                                    // nur noch nicht gebuchte Zahlungen
                                                    item.IsGrayed = false;
                                                    RecordButton.IsEnabled = true;
                                                    UndoButton.IsEnabled = true;
                                                    item.CheckedForTable = true;
                                                    item.BookingInformation = "";

                                                    if (itemTable.Amount == item.Amount)
                                                    {
                                                        item.IsChecked = true;
                                                        item.AmountWarning = false;
                                                    }
                                                    else
                                                    {
                                                        item.BookingInformation = Translator.GetString("ESR3_NoRelatedOrderAmountFound");
                                                        itemTable.Amount = item.Amount;
                                                        item.AmountWarning = true;
                                                    }
                                                    foundIndex = i;
                                                    break;
                                                }
                                                // For a booked payment, the scan stops without
                                                // setting foundIndex. The item is then added as a
                                                // new grayed row and the matched row stays as it
                                                // was.
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            item.BookingInformation = Translator.GetString("ESR3_NoRelatedOrderFound");
                                        }
                                        i++;
                                    }

                                    // Being booked overrides any message set during matching and
                                    // keeps the row grayed.
                                    if (item.IsBooked)
                                    {
                                        item.IsGrayed = true;
                                        item.BookingInformation = Translator.GetString("ESR3_IsAlredyBookedWithThisReference");
                                    }

                                    // Runs last, so a reference error text replaces the booking
                                    // information set above.
                                    CheckAndHandleReferenceError(item);
 
                                    // Unmatched items go to the top, and are bookable only with a
                                    // DBKey and when not already booked. CheckedForTable is set so
                                    // that a later import row with the same DBKey is treated as a
                                    // repeat of this one.
                                    if (foundIndex < 0)
                                    {
                                        if (item.DBKey != 0 && !item.IsBooked)
                                        {
                                            item.IsGrayed = false;
                                            RecordButton.IsEnabled = true;
                                            UndoButton.IsEnabled = true;
                                        }
                                        item.CheckedForTable = true;
                                        m_DataTable.Insert(0, item);
                                    }
                                    else
                                    {
                                        // Replaces the matched row with the item and moves it to
                                        // index 0, so rows touched by the latest import come
                                        // first.
                                        m_DataTable[foundIndex] = item;
                                        m_DataTable.Move(foundIndex, 0);
                                    }
                                }
                            }
                        }

                    }
                }

                // Forces the grid to redraw the rows that changed in place.
                ESR3SDD.UpdateLayout();
                CollectionViewSource.GetDefaultView(m_DataTable).Refresh();
            }
            catch (XmlException xEx) {
                MessageBox.Show(xEx.Message, "CAMT.xml", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Maps each read error to its translated text; None, or any value not listed, gives an
        /// empty string.
        /// </summary>
        private string GetStringForReadReferenceErrors(ESR3Entry.ReadReferenceErrors val)
        {
            string s = "";
            switch (val)
            {

                case ESR3Entry.ReadReferenceErrors.BranchNotFound:
                    s = Translator.GetString("ESR3_ImportOrderBranchNotFound");
                    break;
                case ESR3Entry.ReadReferenceErrors.OrderDateTimeNotFound:
                    s = Translator.GetString("ESR3_ImportOrderDateTimeNotFound");
                    break;
                case ESR3Entry.ReadReferenceErrors.OrderNotFoundInLorvoRa:
                    s = Translator.GetString("ESR3_ImportOrderNotFoundFromReference");
                    break;
                case ESR3Entry.ReadReferenceErrors.OrderNumberNotFound:
                    s = Translator.GetString("ESR3_ImportOrderNumberNotFound");
                    break;
                case ESR3Entry.ReadReferenceErrors.ShopIdIsDifferent:
                    s = Translator.GetString("ESR3_ImportOrderShopIdIsDifferent");
                    break;
                case ESR3Entry.ReadReferenceErrors.TransactionNotFound:
                    s = Translator.GetString("ESR3_ImportOrderTransactionNotFoundInReference");
                    break;
                case ESR3Entry.ReadReferenceErrors.TransactionIdIsDifferent:
                    s = Translator.GetString("ESR3_ImportOrderTransactionIdIsDifferent");
                    break;
                case ESR3Entry.ReadReferenceErrors.OrderFromAnySourcesNotFoundInLorvoRa:
                    s = Translator.GetString("ESR3_ImportOrderNotFoundInAnySources");
                    break;
            }
            return s;
        }

        /// <summary>
        /// Maps each parse error to its translated text; None, or any value not listed, gives an
        /// empty string.
        /// </summary>
        private string GetStringForParseReferenceErrors(ESR3Entry.ParseReferenceErrors val)
        {
            string s = "";

            switch (val)
            {
                case ESR3Entry.ParseReferenceErrors.BranchNotFound:
                    s = Translator.GetString("ESR3_ImportOrderBranchNotFoundInReference");
                    break;
                case ESR3Entry.ParseReferenceErrors.NoReferenceFound:
                    s = Translator.GetString("ESR3_ImportNoReferenceFound");
                    break;
                case ESR3Entry.ParseReferenceErrors.OrderDateTimeNotValid:
                    s = Translator.GetString("ESR3_ImportOrderDateTimeNotValidInReference");
                    break;
                case ESR3Entry.ParseReferenceErrors.OrderDayNotFound:
                    s = Translator.GetString("ESR3_ImportOrderDayNotFoundInReference");
                    break;
                case ESR3Entry.ParseReferenceErrors.OrderMonthNotFound:
                    s = Translator.GetString("ESR3_ImportOrderMonthNotFoundInReference");
                    break;
                case ESR3Entry.ParseReferenceErrors.OrderNumberNotFound:
                    s = Translator.GetString("ESR3_ImportOrderNumberNotFoundInReference");
                    break;
                case ESR3Entry.ParseReferenceErrors.BranchNotValid:
                    s = Translator.GetString("ESR3_ImportOrderBranchNotValidInReference");
                    break;
                case ESR3Entry.ParseReferenceErrors.OrderNumberNotValid:
                    s = Translator.GetString("ESR3_ImportOrderNumberNotValidInReference");
                    break;
                case ESR3Entry.ParseReferenceErrors.OrderYearNotFound:
                    s = Translator.GetString("ESR3_ImportOrderYearNotFoundInReference");
                    break;
                case ESR3Entry.ParseReferenceErrors.ReferenceIsEmpty:
                    s = Translator.GetString("ESR3_ImportOrderReferenceIsEmpty");
                    break;
                case ESR3Entry.ParseReferenceErrors.ReferenceIsTooShort:
                    s = Translator.GetString("ESR3_ImportOrderReferenceIsTooShort");
                    break;
            }
            return s;
        }

        /// <summary>
        /// A read error takes precedence over a parse error; with neither, BookingInformation is
        /// left as it is.
        /// </summary>
        private void CheckAndHandleReferenceError(ESR3Entry item)
        {
            if (item.ReadReferenceError != ESR3Entry.ReadReferenceErrors.None)
            {
                item.BookingInformation = GetStringForReadReferenceErrors(item.ReadReferenceError);
            }
            else if (item.ParseReferenceError != ESR3Entry.ParseReferenceErrors.None)
            {
                item.BookingInformation = GetStringForParseReferenceErrors(item.ParseReferenceError);
            }
        }

        /// <summary>
        /// Reads the file as code page 1252 and processes it only if its length is an exact
        /// multiple of 128 characters; any other length imports nothing, without a message. Each
        /// 128-character block is one record, matched by DBKey against the existing rows.
        /// </summary>
        private void Import_v11(string sFile) {
            System.Text.Encoding isoLatin1 = System.Text.Encoding.GetEncoding(1252);
            string sContent = File.ReadAllText(sFile, isoLatin1);

            if((sContent.Length%128) == 0) {
                int recordCount = sContent.Length/128;
                for(int i = 0; i < recordCount; i++) {
                    string sRecord = sContent.Substring(i*128, 128);
                    ESR3Entry item = new ESR3Entry(0, true, "", DateTime.Now, "");
                    // Fixed columns in the record: the code at 0–2, the reference at 12–38 (27
                    // characters), the amount at 39–48 and six digits at 65–70. Int32.Parse throws
                    // if the amount or those six digits are not numeric.
                    string sESR3Code = sRecord.Substring(0, 3);
                    string sAmount = sRecord.Substring(39, 10);
                    string sOrderDate = sRecord.Substring(65, 6);

                    int iDayOffset = Int32.Parse(sOrderDate.Substring(0, 2));
                    int iMonthOffset = Int32.Parse(sOrderDate.Substring(2, 2));
                    int iOrderNumber = Int32.Parse(sOrderDate.Substring(4, 2));

                    item.ESFR3Code = sESR3Code;
                    item.Reference = sRecord.Substring(12, 27);
                    item.ReferenceType = "QRR";
                    // The amount field holds hundredths; for example, "0000012345" becomes 123.45,
                    // formatted as currency in the configured culture.
                    item.Amount = string.Format(CultureInfo.GetCultureInfo(Environment.GetCultureInfo()), "{0:C2}", Int32.Parse(sAmount)/100.0);
                    // The last block is skipped after its fields are read, so it never becomes a
                    // row.
                    if(i == (recordCount-1)) {
                        continue;
                    }

                    if(item.ParseReference()) {
                        item.ReadReference();
                    }

                    bool baFound = false;

                    // Every row with the same DBKey is visited; the scan stops early only when a
                    // row becomes bookable. The record's numeric code becomes the translated
                    // Credit, Reversal or Correction text on the matched row; other codes leave
                    // the row's code unchanged.
                    foreach (ESR3Entry itemTable in m_DataTable)
                    {
                        if (HasEntry(item, itemTable))
                        {
                            baFound = true;
                            if ((item.ESFR3Code == "002") || (item.ESFR3Code == "012")
                                || (item.ESFR3Code == "102") || (item.ESFR3Code == "112"))
                            {

                                itemTable.ESFR3Code = Translator.GetString("Credit");
                            }
                            if ((item.ESFR3Code == "005") || (item.ESFR3Code == "015")
                                || (item.ESFR3Code == "105") || (item.ESFR3Code == "115"))
                            {
                                itemTable.ESFR3Code = Translator.GetString("Reversal");
                            }
                            if ((item.ESFR3Code == "008") || (item.ESFR3Code == "018")
                                || (item.ESFR3Code == "108") || (item.ESFR3Code == "118"))
                            {
                                itemTable.ESFR3Code = Translator.GetString("Correction");
                            }

                            itemTable.Reference = item.Reference;
                            // Both amounts are parsed from their formatted text; a value of zero
                            // is treated as missing payment information.
                            double dOldAmount = double.Parse(itemTable.Amount, NumberStyles.Currency, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
                            double dNewAmount = double.Parse(item.Amount, NumberStyles.Currency, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
                            bool dIsAlreadyBooked = CheckIsAlreadyBooked(itemTable);

                            // A row becomes bookable only if it is valid, both amounts are nonzero
                            // and it is not already booked. Equal amounts check it; differing
                            // amounts leave it unchecked with a message and take the file's
                            // amount. Only Record is enabled here, not Undo.
                            if (itemTable.IsValid() && dOldAmount != 0 && dNewAmount != 0 && !dIsAlreadyBooked)
                            {
                                itemTable.IsGrayed = false;
                                RecordButton.IsEnabled = true;
                                itemTable.BookingInformation = "";

                                if (dOldAmount == dNewAmount)
                                {
                                    itemTable.IsChecked = true;
                                }
                                else
                                {
                                    itemTable.BookingInformation = Translator.GetString("ESR3_OrderPaymentInformationsAreDifferent");
                                }
                                if (dOldAmount != dNewAmount)
                                {
                                    itemTable.Amount = item.Amount;
                                }
                                break;
                            }
                            else
                            {
                                // Messages are chosen in a fixed order: booked, then invalid, then
                                // zero amounts. A booked row gets DBKey 0, so PostingThreadDoWork
                                // skips it and HasEntry never matches it again.
                                if (dIsAlreadyBooked)
                                {
                                    itemTable.DBKey = 0;
                                    itemTable.BookingInformation = Translator.GetString("ESR3_IsAlredyBookedWithThisReference");
                                }
                                else if (!itemTable.IsValid())
                                {
                                    itemTable.BookingInformation = Translator.GetString("ESR3_OrderIsNotValidOrACredit");
                                }
                                else if (dOldAmount == 0 || dNewAmount == 0) {
                                    itemTable.BookingInformation = Translator.GetString("ESR3_OrderHasNoPaymentInformations");
                                }
                            }

                        }
                    }
                    // Reference errors are written to the file item, which is kept only when no
                    // row matched; for a matched record, this text is not shown.
                    CheckAndHandleReferenceError(item);

                    // An unmatched record is inserted at the top with its code translated the same
                    // way; codes outside the listed ones stay as the three raw digits.
                    if (!baFound)
                    {
                        if ((item.ESFR3Code == "002") || (item.ESFR3Code == "012")
                            || (item.ESFR3Code == "102") || (item.ESFR3Code == "112"))
                        {
                            item.ESFR3Code = Translator.GetString("Credit");
                        }
                        if ((item.ESFR3Code == "005") || (item.ESFR3Code == "015")
                            || (item.ESFR3Code == "105") || (item.ESFR3Code == "115"))
                        {
                            item.ESFR3Code = Translator.GetString("Reversal");
                        }
                        if ((item.ESFR3Code == "008") || (item.ESFR3Code == "018")
                            || (item.ESFR3Code == "108") || (item.ESFR3Code == "118"))
                        {
                            item.ESFR3Code = Translator.GetString("Correction");
                        }
                        m_DataTable.Insert(0, item);
                    }
                }
            }
        }
        
        /// <summary>
        /// Several files can be chosen; each is imported by its extension, compared without regard
        /// to case, and files with other extensions are skipped. Every file is imported into the
        /// same m_DataTable, so a later file can replace rows matched by an earlier one.
        /// </summary>
        private void Click_Import(object Sender, RoutedEventArgs e) {
            var openFileDlg = new OpenFileDialog {
                DefaultExt = ".v11",
                Filter = "CAMT.54 (.xml)|*.xml|ESR-Typ 3 (.v11)|*.v11",
                FileName = "My_Import",
                InitialDirectory = "",
                Multiselect = true
            };
            
            if (openFileDlg.ShowDialog() == true)
                foreach (var fileName in openFileDlg.FileNames) 
                {
                    if (fileName != "" && string.Equals(Path.GetExtension(fileName), ".v11", StringComparison.OrdinalIgnoreCase))
                    {
                        Import_v11(fileName);
                    }

                    if (fileName != "" && string.Equals(Path.GetExtension(fileName), ".xml", StringComparison.OrdinalIgnoreCase))
                    {
                        Import_xml(fileName);
                    }
                }
        }

        /// <summary>
        /// Marking the event handled stops the grid's built-in sort for the columns that
        /// PerformCustomSort handles.
        /// </summary>
        private void ESR3_Sorting(object Sender, DataGridSortingEventArgs e)
        {
            e.Handled = PerformCustomSort(e.Column);
        }

        #region Custom Sorting

        /// <summary>
        /// Handles only the amount and date columns, identified by display position. The direction
        /// toggles: unsorted or descending becomes ascending, and ascending becomes descending.
        /// ESR3Sort is installed as the view's CustomSort. Other columns return false and keep the
        /// grid's default sort.
        /// </summary>
        private bool PerformCustomSort(DataGridColumn Column)
        {
            if (Column.DisplayIndex == ColAmount.DisplayIndex || Column.DisplayIndex == ColMyDate.DisplayIndex)
            {
                ListSortDirection direction = (Column.SortDirection != ListSortDirection.Ascending) ? ListSortDirection.Ascending : ListSortDirection.Descending;
                Column.SortDirection = direction;

                // Sort must happen here or it will sort on display value = e.DisplayMemberPath
                var lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(ESR3SDD.ItemsSource);
                // custom sort class derived from IComparer                 
                var sorter = new ESR3Sort(direction, Column, ColAmount, ColMyDate);
                lcv.CustomSort = sorter;
                return true;
            }

            return false;
        }
        #endregion
    }
}
