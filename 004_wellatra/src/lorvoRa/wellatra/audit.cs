/*
 * Audit window logic covering a background cash-account balance check, the audit log and GDPdU
 * views, three conversion dialogs and the RkSv DEP export. The worker checks negative cash
 * balances per cash desk of the selected store; its completion handler then unlocks the saving,
 * printing and audit-file controls. The DEP export copies DataList into RkSvList and sorts it.
 * FindRkSvDepData then picks the AES key and cash-desk id, and ExportRkSvItems writes the JSON
 * grouped by serial number, noting the file path. Create_RkSvDev later scans that path's folder
 * for FAIL lines.
 */
using wellatra;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using lorvoRa.wellatra.Finance;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Text;

namespace lorvoRa.wellatra
{
    /// <summary>
    /// Interaction logic for AuditDialog.xaml
    /// </summary>
    public partial class AuditDialog : Window
    {
        /// <summary>
        /// Runs on the background worker: for every cash desk of the selected desk's store, it
        /// scans DataList for that desk's rows and adds to CashAccDeltaList the PostingId of each
        /// posting whose daily journal has a negative standard balance.
        /// </summary>
        private void CheckCashAccStatusJob_DoWork(object Sender, DoWorkEventArgs e)
        {
            // When the test is switched off, CashAccDeltaList is left as it was, so the completion
            // handler skips the OK/report colouring if it is still null.
            if (NoCashAccStatusTest) return;
            // A fresh list per run, so results of an earlier run never leak into this one.
            this.CashAccDeltaList = new List<ulong>();
            foreach (CashDesk cd in this.EPoSConfig.FindAllCashDesksByStoreId(this.SelectedCashDesk.StoreId))
            {
                for (int i = 0; i < DataList.Count; i++)
                {
                    if (DataList[i].CashDeskId != cd.Id) continue; // only POS records according to the cash desk
                    Transaction aTransaction = null;
                    aTransaction = new Transaction();
                    // Only the first row of a posting (PostingIndex 1) with a balance attached is
                    // checked, so a posting with several rows is loaded at most once per desk.
                    if (DataList[i].PostingIndex == 1 && DataList[i].BalanceId != 0)
                    {
                        if (aTransaction.FindByTransactionNo(DataList[i].PostingId, DataList[i].StoreId))
                        {
                            aTransaction.Load(false);
                            // The text goes to the ProgressChanged handler, which shows it in
                            // CashAccStatus on the UI thread.
                            CheckCashAccStatusJob.ReportProgress(0, String.Format("({0} {1} {2}) ", global::wellatra.Translator.GetString("CheckAccountingPeriod"), aTransaction.GetAccountingPeriod(), aTransaction.GetCashDeskId()));
                            DailyJournal dj = null;
                            dj = new DailyJournal();
                            // The short-circuit means StandardBalance is only evaluated for a
                            // journal that actually loaded; a balance of exactly zero is not
                            // counted as a delta.
                            if (dj.LoadFromDatabase(aTransaction, false)  &&  this.CashAccBalance.StandardBalance(dj) < 0.0M)
                                this.CashAccDeltaList.Add(DataList[i].PostingId);
                        }
                        // Disposed whether or not the transaction was found, since it was created
                        // before the lookup.
                        aTransaction.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Runs on the UI thread after the cash check: it ends the status animation and shows green
        /// OK for no deltas, or an enabled blue report link when some exist. It then switches the
        /// general status to active and unlocks the controls that need finished data.
        /// </summary>
        private void CheckCashAccStatusJob_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            this.CashAccStoryBoard.Stop(this.CashAccStatusText);
            this.CashAccStatus.Visibility = Visibility.Collapsed;
            if (this.CashAccDeltaList != null)
            { 
                // Example: deltas for postings 17 and 42 give Count 2, so the blue enabled report
                // link is shown instead of OK.
                if (this.CashAccDeltaList.Count == 0)
                {
                    this.CashAccStatusLink.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Green);
                    this.CashAccStatusText.Text = global::wellatra.Translator.GetString("OK");
                }
                else
                {
                    this.CashAccStatusLink.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Blue);
                    this.CashAccStatusText.Text = global::wellatra.Translator.GetString("StatusReport");
                    this.CashAccStatusLink.IsEnabled = true;
                }
            }
            // From here on the steps run even when the test was skipped, so the dialog becomes
            // usable in both cases.
            this.GeneralStatusLink.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Blue);
            this.GeneralStatusLink.IsEnabled = true;
            this.ArrowGeneralStatus.Visibility = Visibility.Visible;
            // Only the general status arrow stays visible, marking the final step of the check
            // sequence.
            this.ArrowTNoStatus.Visibility = Visibility.Collapsed;
            this.ArrowBalanceStatus.Visibility = Visibility.Collapsed;
            this.ArrowPeriodStatus.Visibility = Visibility.Collapsed;
            this.ArrowAccountingStatus.Visibility = Visibility.Collapsed;
            this.ArrowDeficitStatus.Visibility = Visibility.Collapsed;
            this.LabelGeneralStatus.FontWeight = FontWeights.Bold;
            this.GeneralStatusText.FontWeight = FontWeights.Bold;
            this.GeneralStatusText.FontStretch = System.Windows.FontStretches.UltraExpanded;
            this.SaveButton.IsEnabled = true;
            this.PrintButton.IsEnabled = true;
            this.AuditFiles.IsEnabled = true;
            // The RkSv menu exists only for Austria; its availability follows the result of
            // RKAesIcm.Assets().
            if (Environment.Country.Austria == Environment.GetCountryCode())
                this.RkSvMenu.IsEnabled = RKAesIcm.Assets();
            this.SaveButton.Focus();
        }
        /// <summary>
        /// UserState is the string passed to ReportProgress in the DoWork handler.
        /// </summary>
        private void CheckCashAccStatusJob_ProgressChanged(object Sender, ProgressChangedEventArgs e)
        {
            this.CashAccStatus.Content = (String)e.UserState;
        }
        /// <summary>
        /// Opens the details area only for the first row of a posting (Index 1) that carries a
        /// status description, so a multi-row posting shows its message once.
        /// </summary>
        private void GDPdU_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            AuditDataItem ld = e.Row.DataContext as AuditDataItem;
            if (!String.IsNullOrEmpty(ld.StatusDescription) && ld.Index == 1)
                e.Row.DetailsVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Index 0 is the GDPdU data grid; any higher index is an audit log file shown in DgAudit;
        /// -1 (nothing selected) only hides the progress controls.
        /// </summary>
        private void Audit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SizeOf.Text = "";
            if (this.AuditFiles.SelectedIndex > 0)
            {
                this.AuditView.Clear();
                this.DgGDPdU.Visibility = Visibility.Hidden;
                this.DgAudit.Visibility = Visibility.Visible;
                this.ResetStandardControls();
                // Each line is tab-separated; only lines whose first field is non-empty become
                // view items, so blank lines are skipped.
                foreach (String line in File.ReadAllLines((this.AuditFiles.SelectedItem as AuditEntry).sFile))
                {
                    String[] words = line.Split('\t');
                    if (1 <= words[0].Length)
                        AuditView.Add(new AuditLogViewItem(words));
                }
                this.ProgressControler.Visibility = Visibility.Collapsed;
                this.ProgressInnerText.Visibility = Visibility.Collapsed;
                // The count is formatted with N0 in the window's language culture, e.g. 1234 items
                // appear as "1,234" under en-US.
                this.UpdateMessage(String.Format(Translator.GetString("NumberOfItems"), AuditView.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(this.Language.ToString()))));
            }
            else
            {
                this.ProgressControler.Visibility = Visibility.Hidden;
                this.ProgressInnerText.Visibility = Visibility.Hidden;
                this.SizeOf.Text = "";
                if (this.AuditFiles.SelectedIndex == -1)
                    return;
                this.ClearAuditView();
                this.DgGDPdU.Visibility = Visibility.Visible;
                this.DgAudit.Visibility = Visibility.Hidden;
                this.ResetStandardControls();
            }
        }

        /// <summary>
        /// Starts the transaction-number conversion for the selected cash desk; after a confirmed
        /// dialog the profile is switched to the audit service and the audit menu and
        /// reorganisation button are locked.
        /// </summary>
        private void Command_AuditTanReo(object sender, RoutedEventArgs e)
        {
            // ClearData is queued on the dispatcher instead of being called inline, so it runs
            // when the dispatcher processes its queue rather than before the checks below.
            Action inUiAction = () => { this.ClearData(); };
            Dispatcher.BeginInvoke(inUiAction);

            CashDesk aCashDesk = this.CbCashDesks.SelectedItem as CashDesk;
            if (aCashDesk == null)
            {
                MessageBox.Show(global::wellatra.Translator.GetString("NoStoreForDataCheck"), 
                    global::wellatra.Translator.GetString("CockpitMenuAuditCmdTanReo"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            ConvertTidDlg ConvertTidDialog = new ConvertTidDlg(this, aCashDesk);
            // ShowDialog returns a nullable bool; the cast treats only an explicit true as
            // confirmation.
            if ((bool)ConvertTidDialog.ShowDialog())
            {
                Environment.SetProfile(Environment.Profile.AuditService, false, true);
                this.AuditMenu.IsEnabled = false;
                this.ReoButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same flow as the transaction-number conversion, but for cash-desk ids; the dialog works
        /// on EPoSConfig, so the configuration is reloaded after a confirmed run.
        /// </summary>
        private void Command_AuditCashDeskReo(object sender, RoutedEventArgs e)
        {
            Action inUiAction = () => { this.ClearData(); };
            Dispatcher.BeginInvoke(inUiAction);

            CashDesk aCashDesk = this.CbCashDesks.SelectedItem as CashDesk;
            if (aCashDesk == null)
            {
                MessageBox.Show(global::wellatra.Translator.GetString("NoStoreForDataCheck"),
                    global::wellatra.Translator.GetString("CockpitMenuAuditCmdCashDeskReo"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            ConvertCidDlg ConvertCidDialog = new ConvertCidDlg(this, this.EPoSConfig, aCashDesk);
            if ((bool)ConvertCidDialog.ShowDialog())
            {
                // Reloaded before the profile switch so the window holds the converted cash-desk
                // configuration.
                this.UpdateEposConfig();
                Environment.SetProfile(Environment.Profile.AuditService, false, true);
                this.AuditMenu.IsEnabled = false;
                this.ReoButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same flow for re-signing, with extra preconditions on store, start data and certificate.
        /// </summary>
        private void Command_AuditResign(object sender, RoutedEventArgs e)
        {
            Action inUiAction = () => { this.ClearData(); };
            Dispatcher.BeginInvoke(inUiAction);

            CashDesk aCashDesk = this.CbCashDesks.SelectedItem as CashDesk;
            if (aCashDesk == null)
            {
                MessageBox.Show(global::wellatra.Translator.GetString("NoStoreForDataCheck"),
                    global::wellatra.Translator.GetString("CockpitMenuAuditCmdResign"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Re-signing is allowed only for the default store, and only when RkSv start data and
            // a certificate exist; any failed check produces the same warning.
            if (aCashDesk.StoreId != Environment.GetDefaultStore()  ||
                !ChartOfAccounts.RkSvCfg.StartDataExist(Environment.GetDefaultStore()) ||
                !ChartOfAccounts.RkSvCfg.IsCertificateAvailable(this.MyAccounts))
            {
                MessageBox.Show(this, global::wellatra.Translator.GetString("NoCertificateForConverting"),
                                            Environment.CockpitTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            ConvertSidDlg ConvertSidDialog = new ConvertSidDlg(this, aCashDesk);
            if ((bool)ConvertSidDialog.ShowDialog())
            {
                Environment.SetProfile(Environment.Profile.AuditService, false, true);
                this.AuditMenu.IsEnabled = false;
                this.ReoButton.IsEnabled = false;
            }
        }

        private void CloseCockpit(object sender, RoutedEventArgs e)
        {
            Click_Exit(sender, e);
        }

        /// <summary>
        /// Opens the RkSv dialog modally; its result is not used.
        /// </summary>
        private void Create_RkSvDlg(object sender, RoutedEventArgs e)
        {
            RksvDlg RkSvDialog = new RksvDlg(this, this.MyAccounts);
            RkSvDialog.ShowDialog();
        }

        /// <summary>
        /// Exports the loaded audit data as an RkSv DEP JSON file after checking for data, DEP
        /// availability and a usable AES key and cash-desk id.
        /// </summary>
        private void Create_RkSvDep(object sender, RoutedEventArgs e)
        {
            // The empty check is done twice so the message is shown and then the method leaves.
            if (this.DataList.Count == 0)
                MessageBox.Show(Translator.GetString("ExportIsEmpty"), Translator.GetString("Export"), MessageBoxButton.OK, MessageBoxImage.Information);
            if (this.DataList.Count == 0) return;

            String aMsg = String.Empty;
            // aMsg receives the detail text that is inserted into the missing-certificate message.
            if (!this.MyAccounts.IsDepAvailable(Environment.GetDefaultStore(), out aMsg))
            {
                MessageBox.Show(String.Format(Translator.GetString("MissingCertificate"), aMsg), Translator.GetString("Export"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // RkSvList is a sorted copy; ExportRkSvItems and both CountRkSvItems overloads read
            // it, and the grouping by serial number relies on this sort order.
            this.RkSvList = new List<AuditDataItem>();
            this.RkSvList.AddRange(this.DataList);
            this.RkSvList.Sort(new AuditDataItemComp());
            string AesKey = String.Empty;
            string EposId = String.Empty;
            // The export continues only when the lookup succeeds and yields both a non-empty key
            // and id.
            bool OK = FindRkSvDepData(out AesKey, out EposId);
            if (!OK || String.IsNullOrEmpty(AesKey) || String.IsNullOrEmpty(EposId))
                MessageBox.Show(Translator.GetString("ExportIsEmptyDueToAes"), Translator.GetString("Export"), MessageBoxButton.OK, MessageBoxImage.Information);
            if (!OK || String.IsNullOrEmpty(AesKey) || String.IsNullOrEmpty(EposId)) 
                return;

            CashDesk aCashDesk = this.CbCashDesks.SelectedItem as CashDesk;
            Microsoft.Win32.SaveFileDialog dlg = null;
            dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".json";
            dlg.Filter = "RKSV DEP (.json)|*.json";
            String Filename = String.Empty;
            // Example: a range within one year and save-as name "Desk 1" gives
            // "<year>_Desk_1_DEP.json"; a range over two years gives "<from>-<to>_Desk_1_DEP.json"
            // after spaces become underscores.
            if (this.DateFrom.Year == this.DateTo.Year)
                Filename = String.Format("{0} {1} DEP.{2}", this.DateFrom.Year.ToString(), aCashDesk.SaveAsName, "json");
            else
                Filename = String.Format("{0}-{1} {2} DEP.{3}", this.DateFrom.Year.ToString(), this.DateTo.Year.ToString(), aCashDesk.SaveAsName, "json");
            Filename = Filename.Replace(" ", "_");
            dlg.FileName = Filename;
            // The dialog opens in the parent folder of the program directory path.
            dlg.InitialDirectory = Path.GetDirectoryName(Environment.GetProgramDirectory());

            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                this.ExportRkSvItems(dlg.FileName, AesKey, EposId);
                MessageBox.Show(Translator.GetString("ExportIsOK"), Translator.GetString("Export"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Does the same DEP export as Create_RkSvDep, then also writes Certificate.json in the
        /// same folder, holding the AES key and a map of every RkSv certificate keyed by serial
        /// number.
        /// </summary>
        private void Create_RkSvChk(object sender, RoutedEventArgs e)
        {
            if (this.DataList.Count == 0)
                MessageBox.Show(Translator.GetString("ExportIsEmpty"), Translator.GetString("Export"), MessageBoxButton.OK, MessageBoxImage.Information);
            if (this.DataList.Count == 0) return;

            String aMsg = String.Empty;
            if (!this.MyAccounts.IsDepAvailable(Environment.GetDefaultStore(), out aMsg))
            {
                MessageBox.Show(String.Format(Translator.GetString("MissingCertificate"), aMsg), Translator.GetString("Export"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            this.RkSvList = new List<AuditDataItem>();
            this.RkSvList.AddRange(this.DataList);
            this.RkSvList.Sort(new AuditDataItemComp());
            string AesKey = String.Empty;
            string EposId = String.Empty;
            bool OK = FindRkSvDepData(out AesKey, out EposId);
            if (!OK || String.IsNullOrEmpty(AesKey) || String.IsNullOrEmpty(EposId))
                MessageBox.Show(Translator.GetString("ExportIsEmptyDueToAes"), Translator.GetString("Export"), MessageBoxButton.OK, MessageBoxImage.Information);
            if (!OK || String.IsNullOrEmpty(AesKey) || String.IsNullOrEmpty(EposId))
                return;

            CashDesk aCashDesk = this.CbCashDesks.SelectedItem as CashDesk;
            Microsoft.Win32.SaveFileDialog dlg = null;
            dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".json";
            dlg.Filter = "RKSV (DEP) (.json)|*.json";
            String Filename = String.Empty;
            if (this.DateFrom.Year == this.DateTo.Year)
                Filename = String.Format("{0} {1} DEP.{2}", this.DateFrom.Year.ToString(), aCashDesk.SaveAsName, "json");
            else
                Filename = String.Format("{0}-{1} {2} DEP.{3}", this.DateFrom.Year.ToString(), this.DateTo.Year.ToString(), aCashDesk.SaveAsName, "json");
            Filename = Filename.Replace(" ", "_");
            dlg.FileName = Filename;
            dlg.InitialDirectory = Path.GetDirectoryName(Environment.GetProgramDirectory());

            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                this.ExportRkSvItems(dlg.FileName, AesKey, EposId);

                // Written in code page 1252 next to the DEP file, overwriting any existing
                // Certificate.json.
                StreamWriter sw = new StreamWriter(Path.GetDirectoryName(dlg.FileName) + "\\Certificate.json", false, Encoding.GetEncoding(1252));
                wellatra.Finance.ChartOfAccounts.RkSvCfg[] aCerts = this.MyAccounts.GetRkSvCertificates();

                sw.WriteLine("{");
                sw.WriteLine(String.Format("  {0}base64AESKey{1}{2}{3}{4}{5},", '\u0022', '\u0022', ": ", '\u0022', AesKey, '\u0022'));
                sw.WriteLine(String.Format("  {0}certificateOrPublicKeyMap{1}{2}", '\u0022', '\u0022', ": {"));

                // The last certificate closes its object without a trailing comma so the map stays
                // valid JSON; e.g. with two certificates, only the first closes with "},".
                for (int i = 0; i < aCerts.Length; i++)
                {
                    if (i < aCerts.Length - 1)
                    {
                        sw.WriteLine(String.Format("  {0}{1}{2}{3}", '\u0022', aCerts[i].SerialNo, '\u0022', ": {"));                                
                        sw.WriteLine(String.Format("    {0}id{1}: {2}{3}{4},", '\u0022', '\u0022', '\u0022', aCerts[i].SerialNo, '\u0022'));
                        sw.WriteLine(String.Format("    {0}signatureDeviceType{1}: {2}CERTIFICATE{3},", '\u0022', '\u0022', '\u0022', '\u0022'));
                        sw.WriteLine(String.Format("    {0}signatureCertificateOrPublicKey{1}: {2}{3}{4}", '\u0022', '\u0022', '\u0022', aCerts[i].Certificate, '\u0022'));
                        sw.WriteLine("    },");
                    }
                    else
                    {
                        sw.WriteLine(String.Format("  {0}{1}{2}{3}", '\u0022', aCerts[i].SerialNo, '\u0022', ": {"));
                        sw.WriteLine(String.Format("    {0}id{1}: {2}{3}{4},", '\u0022', '\u0022', '\u0022', aCerts[i].SerialNo, '\u0022'));
                        sw.WriteLine(String.Format("    {0}signatureDeviceType{1}: {2}CERTIFICATE{3},", '\u0022', '\u0022', '\u0022', '\u0022'));
                        sw.WriteLine(String.Format("    {0}signatureCertificateOrPublicKey{1}: {2}{3}{4}", '\u0022', '\u0022', '\u0022', aCerts[i].Certificate, '\u0022'));
                        sw.WriteLine("    }");
                    }
                }
                sw.WriteLine("  }");
                sw.WriteLine("}");
                sw.Close();
                MessageBox.Show(Translator.GetString("ExportIsOK"), Translator.GetString("Export"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Writes the DEP JSON for RkSvList and returns the number of signed postings with a serial
        /// number, counted before writing. Each run of consecutive postings sharing a serial number
        /// becomes one group with certificate, issuer and a compact array of JWS strings.
        /// </summary>
        private ulong ExportRkSvItems(String FileName, String AesKey, String EposId)
        {
            // The path is kept so Create_RkSvDev can later find the folder to scan.
            this.RKSVExportFileToBeChecked = FileName;
            StreamWriter sw = null;
            sw = new StreamWriter(FileName, false, Encoding.GetEncoding(1252)); 
            ulong ulCount = CountRkSvItems();

            sw.WriteLine("{");
            sw.WriteLine(String.Format("  {0}{1}{2}{3}", '\u0022', "Belege-Gruppe", '\u0022', " : [ {"));

            // Ids of handled transactions go into SrtPostings; a row whose PostingId is already
            // there is skipped.
            HashSet<ulong> SrtPostings = new HashSet<ulong>();
            String aLastSerialNumber = String.Empty;
            ulong ulSerialCount = 0;
            ulong ulCurrentItem = 0;

            for (int i = 0; i < this.RkSvList.Count; i++)
            {
                Transaction aTransaction = new Transaction();
                if (aTransaction.StructuralLoadByTransactionNo(this.RkSvList[i].PostingId, this.RkSvList[i].StoreId))
                {
                    if (!SrtPostings.Contains(this.RkSvList[i].PostingId)  && !String.IsNullOrEmpty(aTransaction.GetSerialNumber()))
                    {
                        SrtPostings.Add(aTransaction.GetId());
                        if (aTransaction.GetSignatureKind() != Transaction.SignatureKind.Undefined)
                        {
                            // A new serial number opens a new group; the previous group's array
                            // and object are closed first unless this is the first group.
                            if (aLastSerialNumber != aTransaction.GetSerialNumber())
                            {
                                if (aLastSerialNumber != String.Empty) sw.WriteLine("      ]},{"); 
                                // The count of the run starting at i is needed to know which JWS
                                // entry is the last one and must be written without a comma.
                                ulSerialCount = CountRkSvItems(i, aTransaction.GetSerialNumber());                          
                                ulCurrentItem = 0;
                                sw.WriteLine(String.Format("    {0}{1}{2}{3}{4}{5}{6}{7}", '\u0022', "Signaturzertifikat", '\u0022', " : ", '\u0022', this.MyAccounts.GetRkSvCertificate(aTransaction.GetSerialNumber()), '\u0022', ','));
                                sw.WriteLine(String.Format("    {0}{1}{2}{3}{4}{5}{6}{7}{8}", '\u0022', "Zertifizierungsstellen", '\u0022', " : ", "[", '\u0022', this.MyAccounts.GetRkSvIssuer(aTransaction.GetSerialNumber()), '\u0022', "],"));
                                sw.WriteLine(String.Format("    {0}{1}{2}{3}{4}", '\u0022', "Belege-kompakt", '\u0022', " : ", "["));
                                ulCurrentItem++;
                                // Example: serials A, A, B give a count of 2 for A, so A's first
                                // entry ends with a comma and its second does not; B has a count
                                // of 1 and its only entry has no comma.
                                if (ulCurrentItem == ulSerialCount)
                                    sw.WriteLine(String.Format("      {0}{1}{2}", '\u0022', RkSvDep.SignatureAsJws(aTransaction, AesKey, EposId), '\u0022'));
                                else
                                    sw.WriteLine(String.Format("      {0}{1}{2}{3}", '\u0022', RkSvDep.SignatureAsJws(aTransaction, AesKey, EposId), '\u0022', ','));
                                aLastSerialNumber = aTransaction.GetSerialNumber();
                            }
                            else
                            {
                                ulCurrentItem++;
                                if (ulCurrentItem == ulSerialCount)
                                    sw.WriteLine(String.Format("      {0}{1}{2}", '\u0022', RkSvDep.SignatureAsJws(aTransaction, AesKey, EposId) , '\u0022'));
                                else
                                    sw.WriteLine(String.Format("      {0}{1}{2}{3}", '\u0022', RkSvDep.SignatureAsJws(aTransaction, AesKey, EposId), '\u0022', ","));
                            }
                        }
                    }
                }
                aTransaction.Dispose();
            }
            // Closes the last open compact array when the list had any rows.
            if (1 <= this.RkSvList.Count)
                sw.WriteLine("   ]" );
            sw.WriteLine("  }");
            sw.WriteLine (" ]");
            sw.WriteLine("}");
            sw.Close();
            return ulCount;
        }

        /// <summary>
        /// Chooses the AES key and cash-desk id for the export by checking which RkSv archives
        /// contain the postings in RkSvList. No archive hit means the store's current key and IV
        /// are used. Exactly one hit means that archive's key and id, but only if no signed posting
        /// lies outside every archive. Two or more hits return false.
        /// </summary>
        private bool FindRkSvDepData(out string AesKey, out string EposId)
        {
            AesKey = String.Empty;
            EposId = String.Empty;
            HashSet<ulong> SrtPostings = new HashSet<ulong>();
            UInt64 TillDE = 0;
            bool TillEntryOutOfArchive = false;
            // IsHit flags are set on these archive objects while the postings are scanned and read
            // afterwards.
            ChartOfAccounts.RkSvCfg.Archive[] RkSvArch = ChartOfAccounts.RkSvCfg.GetArchives(this.SelectedStoreId);

            foreach (AuditDataItem aDateItem in this.RkSvList)
            {
                Transaction aTransaction = new Transaction();
                if (!SrtPostings.Contains(aDateItem.PostingId))
                if (aTransaction.StructuralLoadByTransactionNo(aDateItem.PostingId, aDateItem.StoreId))
                {
                    if (aTransaction.GetSignatureKind() != Transaction.SignatureKind.Undefined)
                        TillDE += 1;
                    SrtPostings.Add(aTransaction.GetId());
                    // An archive counts as hit when the transaction id lies in its inclusive range
                    // StartPostingId..StoppPostingId.
                    for (int i = 0; i < RkSvArch.Length; i++)
                        if (RkSvArch[i].StartPostingId <= aTransaction.GetId() && aTransaction.GetId() <= RkSvArch[i].StoppPostingId)
                            RkSvArch[i].IsHit = true;
                    // Only signed postings can force a failure by lying outside every archive;
                    // unsigned ones only mark archives.
                    if (aTransaction.GetSignatureKind() != Transaction.SignatureKind.Undefined)
                    {
                        bool IsHitArch = false; 
                        for (int i = 0; i < RkSvArch.Length; i++)
                            if (RkSvArch[i].StartPostingId <= aTransaction.GetId() && aTransaction.GetId() <= RkSvArch[i].StoppPostingId)
                            {
                                IsHitArch = true;
                                break;
                            }
                        if (!IsHitArch)
                            TillEntryOutOfArchive = true;
                    }
                }
                aTransaction.Dispose();
            }
            uint aArchivCount = 0;
            foreach (ChartOfAccounts.RkSvCfg.Archive anArch in RkSvArch)
                if (anArch.IsHit) aArchivCount++;
            // Example: no archive hit means all postings are current, so the store's AES key and
            // IV are used.
            if (aArchivCount == 0)
            {
                AesKey = lorvoRa.wellatra.Finance.ChartOfAccounts.RkSvCfg.GetAESKeyAsString(this.SelectedStoreId);
                EposId = lorvoRa.wellatra.Finance.ChartOfAccounts.RkSvCfg.GetCashDeskIV(this.SelectedStoreId);
                return true;
            }
            else if(aArchivCount == 1)
            {
                // Example: two signed postings in archive X and one outside it give aArchivCount 1
                // and TillEntryOutOfArchive true, so false is returned and the export stops.
                if (TillEntryOutOfArchive) return false;
                // The first hit archive with a non-empty key and id supplies both values; if its
                // key or id is empty, the method falls through to false.
                foreach (ChartOfAccounts.RkSvCfg.Archive anArch in RkSvArch)
                    if (anArch.IsHit && anArch.AesKey != null && anArch.EposId != null 
                                     && !String.IsNullOrEmpty(anArch.AesKey) && !String.IsNullOrEmpty(anArch.EposId))
                    {
                        AesKey = anArch.AesKey;
                        EposId = anArch.EposId;
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Counts signed postings with a non-empty serial number over the whole RkSvList, skipping
        /// rows whose PostingId is already recorded; ExportRkSvItems returns this total.
        /// </summary>
        private ulong CountRkSvItems()
        {
            HashSet<ulong> SrtPostings = new HashSet<ulong>();
            ulong ulCount = 0;
            foreach (AuditDataItem aDateItem in this.RkSvList)
            {
                Transaction aTransaction = new Transaction();
                if (!SrtPostings.Contains(aDateItem.PostingId))
                if (aTransaction.StructuralLoadByTransactionNo(aDateItem.PostingId, aDateItem.StoreId))
                {
                    if (!String.IsNullOrEmpty(aTransaction.GetSerialNumber()))
                    {
                        if (aTransaction.GetSignatureKind() != Transaction.SignatureKind.Undefined)
                            ulCount += 1;
                        // Only transactions with a serial number are recorded, so a posting
                        // without one is loaded again if another of its rows follows.
                        SrtPostings.Add(aTransaction.GetId());
                    }
                }
                aTransaction.Dispose();
            }
            return ulCount;
        }
        /// <summary>
        /// Counts the postings from Index onward that carry SerialNo and stops at the first posting
        /// with a different non-empty serial number; postings without a serial number are passed
        /// over.
        /// </summary>
        private ulong CountRkSvItems(int Index, String SerialNo)
        {
            HashSet<ulong> SrtPostings = new HashSet<ulong>();
            ulong ulPostings = 0;
            for (int i = Index; i < this.RkSvList.Count; i++)
            {
                Transaction aTransaction = new Transaction();
                if (!SrtPostings.Contains(this.RkSvList[i].PostingId))
                    if (aTransaction.StructuralLoadByTransactionNo(this.RkSvList[i].PostingId, this.RkSvList[i].StoreId))
                    { 
                        if (!String.IsNullOrEmpty(aTransaction.GetSerialNumber()))
                        {
                            // The count here does not check the signature kind.
                            if (aTransaction.GetSerialNumber() == SerialNo)
                                ulPostings ++;
                            if (aTransaction.GetSerialNumber() != SerialNo)
                            {
                                // Disposed before the early return, since the end-of-loop Dispose
                                // is not reached on this path.
                                aTransaction.Dispose();
                                return ulPostings;
                            }
                            SrtPostings.Add(aTransaction.GetId());
                        }
                    }
                aTransaction.Dispose();
            }
            return ulPostings;
        }

        /// <summary>
        /// Checks every "*dep.json" file in the folder of the last DEP export for lines holding the
        /// whole word FAIL and writes each hit, with the line after it, to a .log file next to the
        /// export.
        /// </summary>
        private void Create_RkSvDev(object sender, RoutedEventArgs e)
        {
            // Needs a prior export in this session, since only ExportRkSvItems sets the path.
            if (String.IsNullOrEmpty(this.RKSVExportFileToBeChecked) || !File.Exists(this.RKSVExportFileToBeChecked))
            {
                MessageBox.Show("DEP export does not exist.", "RKSV Audit", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            Regex rxFail = new Regex(@"\bFAIL\b");
            // The pattern matches any file ending in dep.json in that folder, so older exports are
            // scanned too.
            IEnumerable<String> depExportsFilenames = Directory.EnumerateFiles(Path.GetDirectoryName(this.RKSVExportFileToBeChecked) + "\\", "*dep.json");
            List<String> result = new List<string>();

            foreach (String aFile in depExportsFilenames)
            {
                String Content = String.Empty;
                int i = 0;
                using (StreamReader sr = new StreamReader(aFile, Encoding.GetEncoding(1252)))
                {
                    while ((Content = sr.ReadLine()) != null)
                    {
                        i++;
                        if (rxFail.IsMatch(Content))
                        {
                            Content = sr.ReadLine();
                            result.Add(String.Format("Found Match {0} {1} at line {2}", aFile, Content, i));
                            i++;
                        }
                    }
                }
            }
            // The log shares the export's name with a .log extension and is overwritten on each
            // run, even when there are no hits.
            File.WriteAllLines(Path.ChangeExtension(this.RKSVExportFileToBeChecked, ".log"), result.ToArray());
            MessageBox.Show("Report completed. See report log file: " + Path.ChangeExtension(this.RKSVExportFileToBeChecked, ".log"), "RKSV Audit", MessageBoxButton.OK, MessageBoxImage.Information);            
        }
    }
}
