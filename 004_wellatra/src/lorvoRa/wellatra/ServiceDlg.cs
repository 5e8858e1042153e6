/*
 * Runs an audit over the order records as a WPF dialog: a BackgroundWorker executes up to six
 * phases from DoWork, and the UI thread follows along through ProgressChanged and
 * RunWorkerCompleted. Phase 0 writes each record number to a scratch file and counts marked and
 * unmarked records. Phase 1 reads that file back, tries to archive each record inside batched
 * transactions, and logs nonzero results to a second file, which phase 5 moves into the archive's
 * Audit folder. Phases 2 to 4 switch on double-entry postings and create final and opening
 * balances, depending on the cash desk setup. ReportProgress carries two meanings: a negative
 * percentage drives the indeterminate bar or a running count, and zero with an int phase number
 * ticks that phase off.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using lorvoRa.wellatra.Finance;

namespace lorvoRa.wellatra {
    /// <summary>
    /// Audit scan of whole database.
    /// </summary>
    public partial class ServiceDlg : Window {
        private readonly System.ComponentModel.BackgroundWorker ScanJob;
        /// <summary>
        /// Scratch file for phase 0, with one nine-digit, zero-padded record number per line. As a
        /// relative path it resolves against the current directory, and phase 1 reads it back.
        /// </summary>
        private const string sPhase0 = "$cleanupservice0.log";
        /// <summary>
        /// Phase 1 log, holding transaction markers plus one entry for each record whose archive
        /// call returned nonzero. Phase 5 moves it into the archive.
        /// </summary>
        private const string sPhase1 = "$cleanupservice1.log";
        /// <summary>
        /// Number of records found in phase 0. Phase 1 divides by it to get its percentage.
        /// </summary>
        private ulong Items;
        private ulong MarkedItems;
        private ulong NonMarkedItems;
        EposCfg Cfg;
        ChartOfAccounts Accountsplan;
        /// <summary>
        /// Set on the UI thread when the user declines to go on without marked orders.
        /// RunWorkerCompleted then closes the dialog with a false result.
        /// </summary>
        private bool DoAbort = false;

        /// <summary>
        /// CashDesk status cached from main window
        /// </summary>
        private bool CashDesksExist;

        /// <summary>
        /// Keeps the configuration, chart of accounts and cash desk flag for the phases.
        /// InitializeComponent must run before the title, the resource lookup and ProgressText are
        /// touched.
        /// </summary>
        public ServiceDlg(Window hParent, EposCfg MyCfg, ChartOfAccounts MyAccounts, bool ThereAreCashDesks) {
            Owner = hParent;
            Cfg = MyCfg;
            Accountsplan = MyAccounts;
            CashDesksExist = ThereAreCashDesks;
            InitializeComponent();
            if (Environment.Country.Germany == Environment.GetCountryCode()) {
                Title = global::wellatra.Translator.GetString("SetupEpos");
            }
            if (Environment.Country.Germany != Environment.GetCountryCode()) {
                Title = global::wellatra.Translator.GetString("SetupEpos");
            }
            // Every other member uses ScanJob without a null check, so this key must name a
            // BackgroundWorker in the window's resources.
            ScanJob = FindResource("ScanJob") as System.ComponentModel.BackgroundWorker;
            ProgressText.Text = "";
        }

        /// <summary>
        /// Closing is allowed only while Exit or Okay is enabled, and even then a running scan is
        /// asked to cancel and this close is refused. After phase 0 ticks off, Exit is disabled and
        /// Okay is not yet enabled, so the window stays open until phase 5 reports or
        /// RunWorkerCompleted re-enables Exit.
        /// </summary>
        private void ServiceDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (ExitButton.IsEnabled || OkayButton.IsEnabled) {
                if (ScanJob.IsBusy) {
                    ScanJob.CancelAsync();
                    e.Cancel = true;
                }
                return;
            }
            e.Cancel = true;
        }

        /// <summary>
        /// If a scan is already running, the dialog closes with a false result instead of starting
        /// another.
        /// </summary>
        private void Click_Scan(object sender, RoutedEventArgs e) {
            if (ScanJob.IsBusy) {
                DialogResult = false;
                return;
            }

            ScanButton.IsEnabled = false;
            ExitButton.Focus();
            Cleanup0Phase.FontWeight = FontWeights.SemiBold;
            ScanJob.RunWorkerAsync();
        }

        private void Click_Okay(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }

        /// <summary>
        /// While scanning, this only requests cancellation, which the phases poll. Otherwise it
        /// closes the dialog with a false result.
        /// </summary>
        private void Click_Exit(object sender, RoutedEventArgs e) {
            if (ScanJob.IsBusy) {
                ScanJob.CancelAsync();
                return;
            }
            DialogResult = false;
        }

        private void Click_Help(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// A phase 0 failure (missing account, cancellation or the user declining) cancels the
        /// whole job. A failed phase 1 or 2 greys its label and skips the following phases up to 4,
        /// but phase 5 still runs unless cancellation is pending.
        /// </summary>
        private void ScanJob_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e) {
            if (CleanupPhase0()) {
                ScanJob.ReportProgress(0, 0);
                if (CleanupPhase1()) {
                    ScanJob.ReportProgress(0, 1);
                    if (CleanupPhase2()) {
                        ScanJob.ReportProgress(0, 2);
                        // Phase 3 returns false both when it is skipped and when the final balance
                        // fails. Phase 4 then runs only in the all-one-journal case.
                        bool DoPhase4 = true;
                        if (CleanupPhase3()) {
                            ScanJob.ReportProgress(0, 3);
                        }
                        else {
                            // GrayStatus touches controls, so it is marshalled to the UI thread,
                            // and the worker does not wait for it.
                            _ = Dispatcher.BeginInvoke(new Action(() => {
                                GrayStatus(3);
                                return;
                            }), System.Array.Empty<object>());
                            DoPhase4 = EposCfg.IsAllOneJournal();
                        }
                        if (DoPhase4) {
                            if (CleanupPhase4()) {
                                ScanJob.ReportProgress(0, 4);
                            }
                            else {
                                _ = Dispatcher.BeginInvoke(new Action(() => {
                                    GrayStatus(4);
                                    return;
                                }), System.Array.Empty<object>());
                            }
                        }
                    }
                    else {
                        _ = Dispatcher.BeginInvoke(new Action(() => {
                            GrayStatus(2);
                            return;
                        }), System.Array.Empty<object>());
                    }
                }
                else {
                    _ = Dispatcher.BeginInvoke(new Action(() => {
                        GrayStatus(1);
                        return;
                    }), System.Array.Empty<object>());
                }
                // Cancelling during phase 1 makes it return false, and this check turns that into
                // a cancelled run before phase 5 archives anything.
                if (ScanJob.CancellationPending) {
                    e.Cancel = true;
                    return;
                }
                if (CleanupPhase5()) {
                    ScanJob.ReportProgress(0, 5);
                    return;
                }

                _ = Dispatcher.BeginInvoke(new Action(() => {
                    GrayStatus(5);
                    return;
                }), System.Array.Empty<object>());
                return;
            }
            e.Cancel = true;
        }

        /// <summary>
        /// When the user declined in phase 0, the dialog closes with false. After a cancel, or an
        /// exception from a phase, the bar is reset and Exit is enabled again so the window can
        /// close. After a normal run only the text is cleared.
        /// </summary>
        private void ScanJob_RunWorkerCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
            if (!DoAbort) {
                if (e.Cancelled || e.Error != null) {
                    Progress.IsIndeterminate = false;
                    ProgressText.Text = "";
                    ExitButton.IsEnabled = true;
                    ExitButton.Focus();
                    return;
                }
                ProgressText.Text = "";
                return;
            }
            DialogResult = false;
        }

        /// <summary>
        /// Un-bolds the label of a phase that failed or was skipped, without ticking it. Phase 0
        /// has no case because its failure cancels the run.
        /// </summary>
        private void GrayStatus(int i) {
            switch (i) {
                case 1: { Cleanup1Phase.FontWeight = FontWeights.Normal; return; }
                case 2: { Cleanup2Phase.FontWeight = FontWeights.Normal; return; }
                case 3: { Cleanup3Phase.FontWeight = FontWeights.Normal; return; }
                case 4: { Cleanup4Phase.FontWeight = FontWeights.Normal; return; }
                case 5: { Cleanup5Phase.FontWeight = FontWeights.Normal; return; }
            }
        }

        /// <summary>
        /// Handles a phase-done report by ticking phase n, un-bolding it and bolding phase n+1. For
        /// example, status 2 ticks the phase 2 box and highlights phase 3.
        /// </summary>
        private void CheckStatus(int CleanupStatus) {
            if (CleanupStatus == 0) {
                _ = Cleanup0Phase.IsChecked = true;
                Cleanup0Phase.FontWeight = FontWeights.Normal;
                Cleanup1Phase.FontWeight = FontWeights.SemiBold;
                // From here on Exit stays disabled, so the scan can no longer be cancelled from
                // the button.
                ExitButton.IsEnabled = false;
            }
            if (CleanupStatus == 1) {
                _ = Cleanup1Phase.IsChecked = true;
                Cleanup1Phase.FontWeight = FontWeights.Normal;
                Cleanup2Phase.FontWeight = FontWeights.SemiBold;
            }
            if (CleanupStatus == 2) {
                _ = Cleanup2Phase.IsChecked = true;
                Cleanup2Phase.FontWeight = FontWeights.Normal;
                Cleanup3Phase.FontWeight = FontWeights.SemiBold;
            }
            if (CleanupStatus == 3) {
                _ = Cleanup3Phase.IsChecked = true;
                Cleanup3Phase.FontWeight = FontWeights.Normal;
                Cleanup4Phase.FontWeight = FontWeights.SemiBold;
            }
            if (CleanupStatus == 4) {
                _ = Cleanup4Phase.IsChecked = true;
                Cleanup4Phase.FontWeight = FontWeights.Normal;
                Cleanup5Phase.FontWeight = FontWeights.SemiBold;
            }
            if (CleanupStatus == 5) {
                _ = Cleanup5Phase.IsChecked = true;
                Cleanup5Phase.FontWeight = FontWeights.Normal;
                // Hides the progress panel and enables Okay, which closes the dialog with a true
                // result.
                ProgressPanel.Visibility = Visibility.Collapsed;
                OkayButton.IsEnabled = true;
                OkayButton.Focus();
            }
        }

        /// <summary>
        /// A negative value without state makes the bar indeterminate, and a negative value with
        /// state shows a running count. A non-negative value without state shows a percentage, and
        /// zero with an int state marks that phase done.
        /// </summary>
        private void ScanJob_ProgressChanged(object Sender, System.ComponentModel.ProgressChangedEventArgs e) {
            Progress.Value = e.ProgressPercentage;
            if (e.ProgressPercentage < 0 && e.UserState == null) {
                Progress.IsIndeterminate = true;
            }
            if (e.ProgressPercentage < 0 && e.UserState != null) {
                // The unbox needs the state to be exactly a ulong; phase 0 passes ScanItems, so
                // 12345 is shown with group separators.
                ProgressText.Text = string.Format("{0:N0}", (ulong)e.UserState);
            }
            if (e.ProgressPercentage == 0 && e.UserState == null) {
                Progress.IsIndeterminate = false;
            }
            if (e.ProgressPercentage >= 0 && e.UserState == null) {
                // P0 multiplies by 100, so a bar value of 37 is scaled to 0.37 and shown as a
                // whole percent.
                ProgressText.Text = string.Format("{0:P0}", Progress.Value / 100d);
            }
            if (e.ProgressPercentage == 0 && e.UserState != null) {
                _ = Dispatcher.BeginInvoke(new Action(() => {
                    // Phase numbers arrive as boxed ints, so this cast matches them.
                    CheckStatus((int)e.UserState);
                    return;
                }), System.Array.Empty<object>());
            }
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, so phase 0 blocks until the user
        /// answers. It warns only when no marked order was found; the default button is No, and No
        /// sets DoAbort.
        /// </summary>
        private void CheckIfMarkedOrderExists() {
            if (MarkedItems == 0) {
                MessageBoxResult Reply;
                string sMessage = global::wellatra.Translator.GetString("AuditServiceWarning");
                if (Environment.Country.Austria != Environment.GetCountryCode()) {
                    Reply = System.Windows.MessageBox.Show(this, sMessage, global::wellatra.Translator.GetString("SetupEpos"), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                }
                else {
                    Reply = System.Windows.MessageBox.Show(this, sMessage, global::wellatra.Translator.GetString("SetupEpos"), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                }
                if (Reply == MessageBoxResult.No) {
                    DoAbort = true;
                }
            }
        }

        /// <summary>
        /// Fails without writing the file if the audit receivable account is missing; the warning
        /// text differs for Austria.
        /// </summary>
        private bool CleanupPhase0() {
            // Missing audit receivable account?
            Environment.EventLog.Information("Audit Service started.");
            // Removes a list left by an earlier run; File.Delete does not throw when the file is
            // absent.
            System.IO.File.Delete(sPhase0);
            ScanJob.ReportProgress(-1);
            if (!Accountsplan.AuditReceivableAccountExists()) {
                if (Environment.Country.Austria != Environment.GetCountryCode()) {
                    _ = System.Windows.MessageBox.Show(global::wellatra.Translator.GetString("StopGoBDServiceDueToMissingAuditAc"), global::wellatra.Translator.GetString("SetupEpos"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                if (Environment.Country.Austria == Environment.GetCountryCode()) {
                    _ = System.Windows.MessageBox.Show(global::wellatra.Translator.GetString("StopRkSvServiceDueToMissingAuditAc"), global::wellatra.Translator.GetString("SetupEpos"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                Environment.EventLog.Information("Audit Service warning.");
                return false;
            }
            // The chained assignment zeroes both counters and Status, so a repeated scan starts
            // from scratch.
            ulong Status = (ulong)(NonMarkedItems = MarkedItems = 0);
            ulong ScanItems = 0;
            using (FileStream fs = System.IO.File.Create(sPhase0)) {
                using (TextWriter w = new StreamWriter(fs)) {
                    // Records are walked until the finder returns 0. Each is written with D09, so
                    // 42 becomes 000000042, which ulong.Parse in phase 1 reads back as 42.
                    for (Status = AnyOrderByRequest.FindFirstByRecord(); Status != 0; Status = AnyOrderByRequest.FindNextByRecord(Status)) {
                        w.WriteLine(string.Format("{0:D09}", Status));
                        if (AnyOrderByRequest.IsMarked(Status)) {
                            MarkedItems++;
                        }
                        else {
                            NonMarkedItems++;
                        }
                        // On cancel the partial file is closed and deleted, so phase 1 never sees
                        // an incomplete list.
                        if (ScanJob.CancellationPending) {
                            w.Close();
                            fs.Close();
                            System.IO.File.Delete(sPhase0);
                            Environment.EventLog.Information("Audit Service aborted.");
                            return false;
                        }
                        ScanJob.ReportProgress(-1, ScanItems);
                        ScanItems++;
                    }
                    w.Close();
                }
                fs.Close();
            }
            Items = ScanItems;
            // Invoke is used rather than BeginInvoke because the dialog has to be answered before
            // DoAbort is read below.
            Dispatcher.Invoke(new Action(() => {
                CheckIfMarkedOrderExists();
                return;
            }));
            if (DoAbort) {
                System.IO.File.Delete(sPhase0);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Must follow phase 0, since it reads that phase's file and divides by Items. It returns
        /// false only on cancellation.
        /// </summary>
        private bool CleanupPhase1() {
            // Reads $cleanupservice0.log
            // Start transaction
            ScanJob.ReportProgress(0);
            if (ScanJob.CancellationPending) {
                return false;
            }
            double Status = 0;
            double OkayLimit = 1;
            System.IO.File.Delete(sPhase1);
            using (FileStream fs = System.IO.File.Create(sPhase1)) {
                using (TextWriter w = new StreamWriter(fs)) {
                    using (TextReader r = System.IO.File.OpenText(sPhase0)) {
                        string sRecord = r.ReadLine();
                        // Counts records with a nonzero archive result in the open transaction; 0
                        // means no transaction has been opened yet.
                        int byteTransactionCount = 0;
                        while (sRecord != null) {
                            ulong Record = ulong.Parse(sRecord);
                            // After the first record opens the transaction, the counter never
                            // returns to 0, so TransEnd below runs whenever at least one record
                            // was read.
                            if (byteTransactionCount == 0) {
                                AnyOrderByRequest.TransBegin(w, new string('\t', 9) + global::wellatra.Translator.GetString("Transbegin"));
                                byteTransactionCount++;
                            }
                            int Result = AnyOrderByRequest.ArchiveOrderIfPossible(Record, true);
                            if (Result != 0) {
                                w.WriteLine(AnyOrderByRequest.CreateLogEntry(Record, Result));
                            }
                            Status++;
                            // For example, with Items 400, record 5 gives 1.25, which exceeds
                            // OkayLimit 1, so 1 is reported and the limit becomes 2. This gives at
                            // most one report per whole percent.
                            double Progression = 100.0 / Items;
                            Progression *= Status;
                            if (Progression > OkayLimit) {
                                ScanJob.ReportProgress((int)Progression);
                                OkayLimit++;
                            }
                            sRecord = r.ReadLine();
                            // A cancel aborts the open transaction, and the using blocks still
                            // close both files.
                            if (ScanJob.CancellationPending) {
                                r.Close();
                                if (byteTransactionCount != 0) {
                                    AnyOrderByRequest.TransAbort(w, new string('\t', 9) + global::wellatra.Translator.GetString("Transabort"));
                                }
                                return false;
                            }
                            // The counter rises by one per nonzero result. On the record after it
                            // reaches 200, TransModulo is written and the counter restarts at 1.
                            if (byteTransactionCount % 200 == 0) {
                                AnyOrderByRequest.TransModulo(w, new string('\t', 9) + global::wellatra.Translator.GetString("Transmodulo"));
                                byteTransactionCount = 1;
                            }
                            else {
                                if (Result != 0) {
                                    byteTransactionCount++;
                                }
                            }
                        }
                        r.Close();
                        if (byteTransactionCount != 0) {
                            AnyOrderByRequest.TransEnd(w, new string('\t', 9) + global::wellatra.Translator.GetString("Transend"));
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only ensures the DoubleEntryPostings profile is on, and always returns true.
        /// </summary>
        private bool CleanupPhase2() {
            ScanJob.ReportProgress(0);
            if (!Environment.IsProfileTrue(Environment.Profile.DoubleEntryPostings)) {
                Environment.SetProfile(Environment.Profile.DoubleEntryPostings, true, true);
            }
            return true;
        }

        /// <summary>
        /// Returns false to skip when everything is in one journal or there are no cash desks.
        /// Otherwise returns whether the standard final balance was created.
        /// </summary>
        private bool CleanupPhase3() {
            if (EposCfg.IsAllOneJournal() || !CashDesksExist) {
                return false; // Don't do it!
            }
            bool bResult = false;
            ScanJob.ReportProgress(-1);
            bool Result1 = EposCfg.CreateStandardFinalBalance();
            if (Result1) {
                return true;
            }
            return bResult;
        }

        /// <summary>
        /// Creates one opening balance for the default store in the all-one-journal case, and
        /// otherwise one per cash desk found. A desk with Id 0 is skipped without counting as a
        /// failure, and a failed desk makes the result false while the loop goes on.
        /// </summary>
        private bool CleanupPhase4() {
            bool bResult = true;
            ScanJob.ReportProgress(-1);
            if (!CashDesksExist) {
                return false;
            }
            if (EposCfg.IsAllOneJournal()) {
                if (!EposCfg.CreateStandardOpeningBalance(EposCfg.GetDefaultStore(), 0, 0)) {
                    bResult = false;
                }
            }
            else {
                foreach (CashDesk cmd in Cfg.FindAllCashDesksByDefault()) {
                    if (!(cmd.Id == 0 || EposCfg.CreateStandardOpeningBalance(cmd.StoreId, cmd.Id, 0))) {
                        bResult = false;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Drops the phase 0 list and moves the phase 1 log into the Audit folder under a sortable
        /// time stamp, then turns the AuditService profile off. A failing move throws inside the
        /// worker and surfaces as e.Error in RunWorkerCompleted.
        /// </summary>
        private bool CleanupPhase5() {
            // Archive $cleanupservice1.log into archive audit folder, delete $cleanupservice0.log
            // Reset profile "AuditService"
            ScanJob.ReportProgress(0);
            string strFolder = Environment.GetArchiveDirectory() + "Audit\\";
            _ = System.IO.Directory.CreateDirectory(strFolder);
            System.IO.File.Delete(sPhase0);
            System.IO.File.Move(sPhase1, strFolder + Environment.GetSortableTimeStamp() + ".adt");
            Environment.SetProfile(Environment.Profile.AuditService, false, true);
            Environment.EventLog.Information("Audit Service completed.");
            return true;
        }
    }
}
