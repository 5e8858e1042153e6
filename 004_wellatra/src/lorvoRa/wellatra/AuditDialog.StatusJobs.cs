/*
 * Runs the audit dialog's status checks and status views on BackgroundWorker jobs. Each Check job
 * scans DataList on a worker thread and fills one delta list: missing posting ids, problem
 * balances, period problems, or entries with missing account names. Its completion handler stops
 * the row's animation and shows either a green OK or a blue report link, then calls the next
 * check, chaining transaction items → balances → periods → accounts → CheckCashAccStatus. Each
 * Click_Show handler highlights its row, locks the inputs, captures the UI SynchronizationContext
 * and starts a Show job. That job sends every id of the matching delta list back to the UI thread,
 * reports percent progress, and on completion unlocks part of the controls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using lorvoRa.wellatra.Finance;
using System.Windows.Input;
using wellatra;

namespace lorvoRa.wellatra
{
    /// <summary>
    /// AuditDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class AuditDialog : Window
    {
        /// <summary>
        /// Completion pattern shared by the Show jobs. It restores the arrow cursor, re-enables
        /// Exit, Save, Print and (for Germany only) Import, and hides the progress bar and its
        /// text. It runs whether the job finished or was cancelled. StartButton, the cash desk box
        /// and both date pickers are left as they are here.
        /// </summary>
        private void ShowBalanceStatusJob_RunWorkerCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            this.ExitButton.IsEnabled = true;
            this.SaveButton.IsEnabled = true;
            // Import is turned back on only when the country code is Germany; in every other
            // country it keeps whatever state it had before.
            if (Environment.Country.Germany == Environment.GetCountryCode())
            {
                this.ImportButton.IsEnabled = true;
            }
            this.PrintButton.IsEnabled = true;
            this.ProgressControler.Visibility = Visibility.Hidden;
            this.ProgressInnerText.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call. It moves the bar to the reported
        /// percent and shows DataView's current row count through the translated NumberOfItems
        /// format.
        /// </summary>
        private void ShowBalanceStatusJob_ProgressChanged(object Sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            this.ProgressControler.Value = (double)e.ProgressPercentage;
            // N0 formatted with the dialog's language groups digits and drops decimals, e.g. 12345
            // shows as 12,345 for en-US or 12.345 for de-DE.
            this.SizeOf.Text = String.Format(Translator.GetString("NumberOfItems"), this.DataView.Count.ToString("N0", CultureInfo.CreateSpecificCulture(this.Language.ToString())));
        }

        /// <summary>
        /// Walks PeriodsDeltaList on the worker thread and hands each posting id to
        /// ShowPeriodsStatusData through the captured UI context. Send blocks until that callback
        /// returns, so rows reach the view in list order and the worker never touches controls
        /// itself.
        /// </summary>
        private void ShowPeriodsStatusJob_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int PeriodsIndex = 1;
            foreach (UInt64 Value in this.PeriodsDeltaList)
            {
                // Cancellation is checked before each item; a cancel leaves the rows already sent
                // in the view and skips the remaining ones.
                if (this.ShowPeriodsStatusJob.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // _uiSysnContext must have been captured on the UI thread before RunWorkerAsync,
                // which Click_ShowPeriodsStatus does. The UInt64 travels boxed as the callback
                // state.
                this._uiSysnContext.Send(this.ShowPeriodsStatusData, Value);

                Double f;
                // The percent after the n-th of Count items is 100/Count*n, truncated by the int
                // cast, e.g. with 3 items the reports are 33, 66, then 100. An empty list never
                // enters the loop, so the division is never reached.
                f = 100.0 / PeriodsDeltaList.Count;
                f *= PeriodsIndex++;
                // ReportProgress raises ShowPeriodsStatusJob_ProgressChanged on the UI thread,
                // which updates the bar and the count text.
                this.ShowPeriodsStatusJob.ReportProgress((int)f);
            }
        }

        /// <summary>
        /// Same restore steps as the balance completion handler, for the periods view.
        /// </summary>
        private void ShowPeriodsStatusJob_RunWorkerCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            this.ExitButton.IsEnabled = true;
            this.SaveButton.IsEnabled = true;
            if (Environment.Country.Germany == Environment.GetCountryCode())
            {
                this.ImportButton.IsEnabled = true;
            }
            this.PrintButton.IsEnabled = true;
            this.ProgressControler.Visibility = Visibility.Hidden;
            this.ProgressInnerText.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Mirrors the balance progress handler: bar value plus the NumberOfItems count of
        /// DataView.
        /// </summary>
        private void ShowPeriodsStatusJob_ProgressChanged(object Sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            this.ProgressControler.Value = (double)e.ProgressPercentage;
            this.SizeOf.Text = String.Format(Translator.GetString("NumberOfItems"), this.DataView.Count.ToString("N0", CultureInfo.CreateSpecificCulture(this.Language.ToString())));
        }

        /// <summary>
        /// Switches the dialog to the periods view. Only the periods row gets the arrow and bold,
        /// ultra-expanded text; the other five rows are reset to normal. The handler then locks the
        /// inputs, clears the view and amounts, and starts ShowPeriodsStatusJob.
        /// </summary>
        private void Click_ShowPeriodsStatus(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Every Show click handler here gates on GeneralStatusLink, not on its own link; while
            // it is disabled the click changes nothing.
            if (!GeneralStatusLink.IsEnabled)
            {
                return;
            }
            this.ArrowGeneralStatus.Visibility = Visibility.Hidden;
            this.ArrowTNoStatus.Visibility = Visibility.Hidden;
            this.ArrowBalanceStatus.Visibility = Visibility.Hidden;
            this.ArrowPeriodStatus.Visibility = Visibility.Visible;
            this.ArrowAccountingStatus.Visibility = Visibility.Hidden;
            this.ArrowDeficitStatus.Visibility = Visibility.Hidden;
            this.LabelGeneralStatus.FontWeight = FontWeights.Normal;
            this.GeneralStatusText.FontWeight = FontWeights.Normal;
            this.GeneralStatusText.FontStretch = FontStretches.Normal;
            this.LabelTNoStatus.FontWeight = FontWeights.Normal;
            this.TrxItemStatusText.FontWeight = FontWeights.Normal;
            this.TrxItemStatusText.FontStretch = FontStretches.Normal;
            this.LabelBalanceStatus.FontWeight = FontWeights.Normal;
            this.BalanceStatusText.FontWeight = FontWeights.Normal;
            this.BalanceStatusText.FontStretch = FontStretches.Normal;
            this.LabelPeriodStatus.FontWeight = FontWeights.Bold;
            this.PeriodsStatusText.FontWeight = FontWeights.Bold;
            this.PeriodsStatusText.FontStretch = FontStretches.UltraExpanded;
            this.LabelAccountingStatus.FontWeight = FontWeights.Normal;
            this.AccountStatusText.FontWeight = FontWeights.Normal;
            this.AccountStatusText.FontStretch = FontStretches.Normal;
            this.LabelDeficitStatus.FontWeight = FontWeights.Normal;
            this.CashAccStatusText.FontWeight = FontWeights.Normal;
            this.CashAccStatusText.FontStretch = FontStretches.Normal;
            // Captured here on the UI thread because the worker later sends rows through it.
            // Reading SynchronizationContext.Current inside DoWork would not give the dispatcher's
            // context.
            this._uiSysnContext = SynchronizationContext.Current;
            // Old rows are removed first so the view holds only the ids this job sends.
            this.DataView.Clear();
            this.ProgressInnerText.Text = "";
            this.ProgressControler.Visibility = Visibility.Visible;
            this.ProgressInnerText.Visibility = Visibility.Visible;
            this.Cursor = Cursors.AppStarting;
            this.ExitButton.IsEnabled = false;
            this.SaveButton.IsEnabled = false;
            this.StartButton.IsEnabled = false;
            this.PrintButton.IsEnabled = false;
            this.CbCashDesks.IsEnabled = false;
            this.DpDateFrom.IsEnabled = false;
            this.DpDateTo.IsEnabled = false;
            // All inputs are disabled for the run. The completion handler turns back on only Exit,
            // Save, Print and, for Germany, Import.
            this.ImportButton.IsEnabled = false;
            StopAdding = false;
            // Focus moves to HelpButton, which is not among the controls being disabled.
            this.HelpButton.Focus();
            this.SizeOf.Text = "";
            this.NullAmounts();
            // RunWorkerAsync throws InvalidOperationException if this same worker is still busy.
            this.ShowPeriodsStatusJob.RunWorkerAsync();
        }

        /// <summary>
        /// Same pattern as the periods job, over AccountDeltaList; each id goes to
        /// ShowAccountStatusData on the UI thread before progress is reported.
        /// </summary>
        private void ShowAccountStatusJob_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int PeriodsIndex = 1;
            foreach (UInt64 Value in this.AccountDeltaList)
            {
                if (ShowAccountStatusJob.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                this._uiSysnContext.Send(this.ShowAccountStatusData, Value);

                Double f;
                // Same truncated percentage as the periods job. The index variable keeps its
                // periods name but counts account ids here.
                f = 100.0 / AccountDeltaList.Count;
                f *= PeriodsIndex++;
                this.ShowAccountStatusJob.ReportProgress((int)f);
            }
        }

        /// <summary>
        /// Unlike the other progress handlers, this one shows two counts whenever the view and the
        /// delta list differ in size.
        /// </summary>
        private void ShowAccountStatusJob_ProgressChanged(object Sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            this.ProgressControler.Value = (double)e.ProgressPercentage;
            // The two tests are exact opposites, so exactly one format is applied. NumberOfItems
            // is used when every account id has a row, e.g. 40 of 40. Otherwise NumberOfViewItems
            // shows the list count first and the view count second, e.g. 40 and 12 while rows are
            // still arriving.
            if (this.AccountDeltaList.Count == this.DataView.Count)
            {
                this.SizeOf.Text = String.Format(Translator.GetString("NumberOfItems"), this.DataView.Count.ToString("N0", CultureInfo.CreateSpecificCulture(this.Language.ToString())));
            }
            if (this.AccountDeltaList.Count != this.DataView.Count)
            {
                this.SizeOf.Text = String.Format(Translator.GetString("NumberOfViewItems"), this.AccountDeltaList.Count.ToString("N0", CultureInfo.CreateSpecificCulture(this.Language.ToString())), this.DataView.Count.ToString("N0", CultureInfo.CreateSpecificCulture(this.Language.ToString())));
            }
        }

        /// <summary>
        /// Same restore steps as the other Show completion handlers, for the account view.
        /// </summary>
        private void ShowAccountStatusJob_RunWorkerCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            this.ExitButton.IsEnabled = true;
            this.SaveButton.IsEnabled = true;
            if (Environment.Country.Germany == Environment.GetCountryCode())
            {
                this.ImportButton.IsEnabled = true;
            }
            this.PrintButton.IsEnabled = true;
            this.ProgressControler.Visibility = Visibility.Hidden;
            this.ProgressInnerText.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Account view counterpart of Click_ShowPeriodsStatus: only the accounting row is
        /// highlighted, and ShowAccountStatusJob is started.
        /// </summary>
        private void Click_ShowAccountStatus(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            if (!GeneralStatusLink.IsEnabled)
            {
                return;
            }
            this.ArrowGeneralStatus.Visibility = Visibility.Hidden;
            this.ArrowTNoStatus.Visibility = Visibility.Hidden;
            this.ArrowBalanceStatus.Visibility = Visibility.Hidden;
            this.ArrowPeriodStatus.Visibility = Visibility.Hidden;
            this.ArrowAccountingStatus.Visibility = Visibility.Visible;
            this.ArrowDeficitStatus.Visibility = Visibility.Hidden;
            this.LabelGeneralStatus.FontWeight = FontWeights.Normal;
            this.GeneralStatusText.FontWeight = FontWeights.Normal;
            this.GeneralStatusText.FontStretch = FontStretches.Normal;
            this.LabelTNoStatus.FontWeight = FontWeights.Normal;
            this.TrxItemStatusText.FontWeight = FontWeights.Normal;
            this.TrxItemStatusText.FontStretch = FontStretches.Normal;
            this.LabelBalanceStatus.FontWeight = FontWeights.Normal;
            this.BalanceStatusText.FontWeight = FontWeights.Normal;
            this.BalanceStatusText.FontStretch = FontStretches.Normal;
            this.LabelPeriodStatus.FontWeight = FontWeights.Normal;
            this.PeriodsStatusText.FontWeight = FontWeights.Normal;
            this.PeriodsStatusText.FontStretch = FontStretches.Normal;
            this.LabelAccountingStatus.FontWeight = FontWeights.Bold;
            this.AccountStatusText.FontWeight = FontWeights.Bold;
            this.AccountStatusText.FontStretch = FontStretches.UltraExpanded;
            this.LabelDeficitStatus.FontWeight = FontWeights.Normal;
            this.CashAccStatusText.FontWeight = FontWeights.Normal;
            this.CashAccStatusText.FontStretch = FontStretches.Normal;
            this._uiSysnContext = SynchronizationContext.Current;
            this.DataView.Clear();
            this.ProgressInnerText.Text = "";
            this.ProgressControler.Visibility = Visibility.Visible;
            this.ProgressInnerText.Visibility = Visibility.Visible;
            this.Cursor = Cursors.AppStarting;
            this.ExitButton.IsEnabled = false;
            this.SaveButton.IsEnabled = false;
            this.StartButton.IsEnabled = false;
            this.PrintButton.IsEnabled = false;
            this.CbCashDesks.IsEnabled = false;
            this.DpDateFrom.IsEnabled = false;
            this.DpDateTo.IsEnabled = false;
            this.ImportButton.IsEnabled = false;
            StopAdding = false;
            this.HelpButton.Focus();
            this.SizeOf.Text = "";
            this.NullAmounts();
            this.ShowAccountStatusJob.RunWorkerAsync();
        }

        /// <summary>
        /// Cash-account view counterpart. Here the UI context is captured before the styling; what
        /// matters is that it happens on the UI thread before RunWorkerAsync.
        /// </summary>
        private void Click_ShowCashAccStatus(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            if (!GeneralStatusLink.IsEnabled)
            {
                return;
            }

            _uiSysnContext = SynchronizationContext.Current;
            this.ArrowGeneralStatus.Visibility = Visibility.Hidden;
            this.ArrowTNoStatus.Visibility = Visibility.Hidden;
            this.ArrowBalanceStatus.Visibility = Visibility.Hidden;
            this.ArrowPeriodStatus.Visibility = Visibility.Hidden;
            this.ArrowAccountingStatus.Visibility = Visibility.Hidden;
            this.ArrowDeficitStatus.Visibility = Visibility.Visible;
            this.LabelGeneralStatus.FontWeight = FontWeights.Normal;
            this.GeneralStatusText.FontWeight = FontWeights.Normal;
            this.GeneralStatusText.FontStretch = FontStretches.Normal;
            this.LabelTNoStatus.FontWeight = FontWeights.Normal;
            this.TrxItemStatusText.FontWeight = FontWeights.Normal;
            this.TrxItemStatusText.FontStretch = FontStretches.Normal;
            this.LabelBalanceStatus.FontWeight = FontWeights.Normal;
            this.BalanceStatusText.FontWeight = FontWeights.Normal;
            this.BalanceStatusText.FontStretch = FontStretches.Normal;
            this.LabelPeriodStatus.FontWeight = FontWeights.Normal;
            this.PeriodsStatusText.FontWeight = FontWeights.Normal;
            this.PeriodsStatusText.FontStretch = FontStretches.Normal;
            this.LabelAccountingStatus.FontWeight = FontWeights.Normal;
            this.AccountStatusText.FontWeight = FontWeights.Normal;
            this.AccountStatusText.FontStretch = FontStretches.Normal;
            this.LabelDeficitStatus.FontWeight = FontWeights.Bold;
            this.CashAccStatusText.FontWeight = FontWeights.Bold;
            this.CashAccStatusText.FontStretch = FontStretches.UltraExpanded;
            this.DataView.Clear();
            this.ProgressInnerText.Text = "";
            this.ProgressControler.Visibility = Visibility.Visible;
            this.ProgressInnerText.Visibility = Visibility.Visible;
            this.Cursor = Cursors.AppStarting;
            this.ExitButton.IsEnabled = false;
            this.SaveButton.IsEnabled = false;
            this.StartButton.IsEnabled = false;
            this.PrintButton.IsEnabled = false;
            this.CbCashDesks.IsEnabled = false;
            this.DpDateFrom.IsEnabled = false;
            this.DpDateTo.IsEnabled = false;
            this.ImportButton.IsEnabled = false;
            StopAdding = false;
            this.HelpButton.Focus();
            this.SizeOf.Text = "";
            this.NullAmounts();
            this.ShowCashAccStatusJob.RunWorkerAsync();
        }

        /// <summary>
        /// Sends each CashAccDeltaList id to ShowCashAccStatusData through the UI context and
        /// reports the truncated percentage, stopping early on cancellation.
        /// </summary>
        private void ShowCashAccStatusJob_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int PeriodsIndex = 1;
            foreach (UInt64 Value in this.CashAccDeltaList)
            {
                if (ShowCashAccStatusJob.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                this._uiSysnContext.Send(this.ShowCashAccStatusData, Value);

                Double f;
                f = 100.0 / CashAccDeltaList.Count;
                f *= PeriodsIndex++;
                this.ShowCashAccStatusJob.ReportProgress((int)f);
            }
        }

        /// <summary>
        /// Plain progress update: bar value and the NumberOfItems count, without the two-count
        /// variant of the account view.
        /// </summary>
        private void ShowCashAccStatusJob_ProgressChanged(object Sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            this.ProgressControler.Value = (double)e.ProgressPercentage;
            this.SizeOf.Text = String.Format(Translator.GetString("NumberOfItems"), this.DataView.Count.ToString("N0", CultureInfo.CreateSpecificCulture(this.Language.ToString())));
        }

        /// <summary>
        /// Same restore steps as the other Show completion handlers, for the cash-account view.
        /// </summary>
        private void ShowCashAccStatusJob_RunWorkerCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            this.ExitButton.IsEnabled = true;
            this.SaveButton.IsEnabled = true;
            if (Environment.Country.Germany == Environment.GetCountryCode())
            {
                this.ImportButton.IsEnabled = true;
            }
            this.PrintButton.IsEnabled = true;
            this.ProgressControler.Visibility = Visibility.Hidden;
            this.ProgressInnerText.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Collects the PostingId of each DataList entry with PostingIndex 1 and keeps the list
        /// sorted. Every gap between neighbouring ids becomes a run of missing ids, capped so one
        /// gap yields at most 99 entries. TrxItemDeltaList is written here on the worker thread and
        /// read by the completion handler; this job never checks CancellationPending.
        /// </summary>
        private void CheckTrxItemStatusJob_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            List<UInt64> PostingIdList = new List<UInt64>();

            TrxItemDeltaList = new List<UInt64>();

            // Each pass moves Index to the next entry with PostingIndex 1 and adds its id; the
            // outer Index++ then resumes the search just after it. An empty DataList adds nothing,
            // which later shows as OK.
            for (int Index = 0; Index < DataList.Count; Index++)
            {
                // The search stops at the first entry at or after Index with PostingIndex 1. If
                // there is none, Index stays where it was, so when no entry has PostingIndex 1 the
                // first entry's id is still taken on the first pass.
                for (int i = Index; i < DataList.Count; i++)
                {
                    if (DataList[i].PostingIndex == 1)
                    {
                        Index = i;
                    }
                    if (DataList[i].PostingIndex == 1)
                    {
                        break;
                    }
                }
                PostingIdList.Add(DataList[Index].PostingId);
                // Keeping the list ascending lets the unsigned subtraction below stay
                // non-negative.
                PostingIdList.Sort();
                bool EoF;
                EoF = false;
                // EoF turns true when another entry with PostingIndex 1 follows; without one the
                // outer loop ends after this pass.
                for (int i = Index + 1; i < DataList.Count; i++)
                {
                    if (DataList[i].PostingIndex == 1)
                    {
                        EoF = true;
                    }
                }
                if (!EoF)
                {
                    break;
                }
            }

            // Example with sorted ids 10, 13, 13, 400. Delta 3 adds 11 and 12. Delta 0 adds
            // nothing. Delta 387 is capped to 100 and adds 14 through 112.
            for (int i = 1; i < PostingIdList.Count; i++)
            {
                UInt64 delta = PostingIdList[i] - PostingIdList[i - 1];
                if (delta > 100)
                {
                    delta = 100;
                }
                for (UInt64 j = 1; j < delta; j++)
                {
                    TrxItemDeltaList.Add(PostingIdList[i - 1] + j);
                }
            }

            TrxItemDeltaList.Sort();
        }

        private void CheckTrxItemStatusJob_RunWorkerCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Stops the waiting animation on the status text before the result is written.
            TrxItemStoryBoard.Stop(TrxItemStatusText);
            // No missing ids shows a green OK. Otherwise the row shows a blue StatusReport text,
            // and only then is the link enabled.
            if (TrxItemDeltaList.Count == 0)
            {
                TrxItemStatusLink.Foreground = new SolidColorBrush(Colors.Green);
                TrxItemStatusText.Text = Translator.GetString("OK");
            }
            else
            {
                TrxItemStatusLink.Foreground = new SolidColorBrush(Colors.Blue);
                TrxItemStatusText.Text = Translator.GetString("StatusReport");
                TrxItemStatusLink.IsEnabled = true;
            }
            // Hands over to CheckBalanceStatus, so the balance check follows only after this
            // result is on screen.
            CheckBalanceStatus();
        }

        /// <summary>
        /// For each cash desk of the selected desk's store, collects problem balances: breaks in
        /// the run of balance ids, balance ids without a check digit that fail the desk test, and
        /// balances whose check digit disagrees with the count of related entries. All tests look
        /// at DataList entries with PostingIndex 1, this desk's name and a non-zero BalanceId. The
        /// found balance ids are replaced by posting ids and appended to BalanceDeltaList.
        /// </summary>
        private void CheckBalanceStatusJob_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BalanceDeltaList = new List<BalanceTag>();

            // Every desk of the store is checked, not only SelectedCashDesk.
            List<lorvoRa.wellatra.Finance.CashDesk> CashDesks = EPoSConfig.FindAllCashDesksByStoreId(SelectedCashDesk.StoreId);

            foreach (lorvoRa.wellatra.Finance.CashDesk CashDesk in CashDesks)
            {
                List<BalanceTag> TempBalanceIdList = new List<BalanceTag>();
                List<BalanceTag> BalanceIdList = new List<BalanceTag>();
                string CashDeskName;
                // Entries are matched to the desk by this display name, not by CashDeskId, so it
                // must equal the CashDesk text stored in DataList.
                CashDeskName = EPoSConfig.GetCashDeskName(CashDesk.Id, false);

                // Same forward scan as the transaction check, except an entry is added only when
                // it really matches. TempBalanceIdList therefore keeps DataList order and may be
                // unsorted.
                for (int Index = 0; Index < DataList.Count; Index++)
                {
                    for (int i = Index; i < DataList.Count; i++)
                    {
                        if (DataList[i].PostingIndex == 1 && CashDeskName == DataList[i].CashDesk && DataList[i].BalanceId != 0)
                        {
                            Index = i;
                        }
                        if (DataList[i].PostingIndex == 1 && CashDeskName == DataList[i].CashDesk && DataList[i].BalanceId != 0)
                        {
                            break;
                        }
                    }
                    if (DataList[Index].PostingIndex == 1 && CashDeskName == DataList[Index].CashDesk && DataList[Index].BalanceId != 0)
                    {
                        TempBalanceIdList.Add(new BalanceTag(DataList[Index].BalanceId, false));
                    }

                    bool EoF;
                    EoF = false;
                    for (int i = Index + 1; i < DataList.Count; i++)
                    {
                        if (DataList[i].PostingIndex == 1 && CashDeskName == DataList[i].CashDesk && DataList[i].BalanceId != 0)
                        {
                            EoF = true;
                        }
                    }
                    if (!EoF)
                    {
                        break;
                    }
                }

                // Neighbouring balance ids that are not consecutive put both ends into the list,
                // e.g. 5, 6, 9 adds 6 and 9, while a run 5, 6, 7 adds nothing.
                for (int i = 1; i < TempBalanceIdList.Count; i++)
                {
                    if (TempBalanceIdList[i - 1].Id != TempBalanceIdList[i].Id - 1)
                    {
                        BalanceIdList.Add(new BalanceTag(TempBalanceIdList[i - 1].Id, false));
                        BalanceIdList.Add(new BalanceTag(TempBalanceIdList[i].Id, false));
                    }
                }

                foreach (AuditDataItem AuditDataItem in DataList)
                {
                    if (AuditDataItem.PostingIndex == 1 && CashDeskName == AuditDataItem.CashDesk && AuditDataItem.BalanceId != 0 && AuditDataItem.CheckDigit == 0 && !BalanceIdList.Contains(new BalanceTag(AuditDataItem.BalanceId, false)))
                    {
                        if (AuditDataItem.CashDesk != EPoSConfig.GetCashDeskName(0, false)) //  sonderkasse != 0  -> fehler ansonsten Betragsaldo neu kalkulieren
                        {
                            BalanceIdList.Add(new BalanceTag(AuditDataItem.BalanceId, false));
                        }
                        else
                        {
                            // Attention!!! Balance != 0 Perf. issue
                            Transaction BalanceTransaction = null;

                            // Loads the transaction before this posting in the same store. The
                            // balance id is listed only when that transaction has balance id 0 and
                            // cash desk id 0; if no previous transaction is found, nothing is
                            // listed.
                            BalanceTransaction = new Transaction();

                            if (BalanceTransaction.FindPreviousByTransactionNo(AuditDataItem.PostingId, AuditDataItem.StoreId))
                            {
                                if (BalanceTransaction.Load(false))
                                {
                                    if (BalanceTransaction.GetBalanceId() == 0 && BalanceTransaction.GetCashDeskId() == 0)
                                    {
                                        BalanceIdList.Add(new BalanceTag(AuditDataItem.BalanceId, false));
                                    }
                                }

                                // The only cancellation check in this job, reached only on this
                                // path; the transaction is disposed before leaving.
                                if (this.CheckBalanceStatusJob.CancellationPending)
                                {
                                    e.Cancel = true;
                                    BalanceTransaction.Dispose();
                                    return;
                                }
                            }
                            BalanceTransaction.Dispose();
                        }
                    }

                    // test us we "lost" balance rows
                    if (AuditDataItem.PostingIndex == 1 && CashDeskName == AuditDataItem.CashDesk && AuditDataItem.BalanceId != 0 && AuditDataItem.CheckDigit != 0)
                    {
                        // check if checkdigit is equal to the balances item count, otherwise some rows are missing
                        int Count = 0;
                        // Counts this desk's entries whose AccountingPeriod equals the balance id,
                        // or is one less when the entry carries its own balance id. The three
                        // tests exclude each other, so each entry counts at most once.
                        foreach (AuditDataItem AuditDataItemCompare in DataList)
                        {
                            if (AuditDataItemCompare.PostingIndex == 1 && CashDeskName == AuditDataItemCompare.CashDesk && AuditDataItemCompare.BalanceId != 0 && (AuditDataItemCompare.AccountingPeriod + 1) == AuditDataItem.BalanceId)
                            {
                                Count++;
                            }

                            if (AuditDataItemCompare.PostingIndex == 1 && CashDeskName == AuditDataItemCompare.CashDesk && AuditDataItemCompare.BalanceId == 0 && AuditDataItemCompare.AccountingPeriod == AuditDataItem.BalanceId)
                            {
                                Count++;
                            }

                            if (AuditDataItemCompare.PostingIndex == 1 && CashDeskName == AuditDataItemCompare.CashDesk && AuditDataItemCompare.BalanceId != 0 && AuditDataItemCompare.AccountingPeriod == AuditDataItem.BalanceId)
                            {
                                Count++;
                            }
                        }

                        // A count one short of the check digit is accepted when no entry of this
                        // desk carries the preceding balance id. Example: CheckDigit 5, Count 4
                        // and no balance X-1 in DataList gives Count 5 and no flag; with balance
                        // X-1 present, Count stays 4 and the balance is flagged.
                        if (AuditDataItem.CheckDigit == (Count + 1))
                        {
                            bool Found;
                            Found = false;
                            foreach (AuditDataItem AuditDataItemCompare in DataList)
                            {
                                if (AuditDataItemCompare.PostingIndex == 1 && CashDeskName == AuditDataItemCompare.CashDesk && AuditDataItemCompare.BalanceId != 0 && (AuditDataItemCompare.BalanceId + 1) == AuditDataItem.BalanceId)
                                {
                                    Found = true;
                                }
                            }
                            if (!Found)
                            {
                                Count++;
                            }
                        }

                        // A mismatch marks the balance with Kind true, either as a new tag or by
                        // setting Kind on every listed tag with that id.
                        if (AuditDataItem.CheckDigit != Count)
                        {
                            if (!BalanceIdList.Contains(new BalanceTag(AuditDataItem.BalanceId, false)))
                            {
                                BalanceIdList.Add(new BalanceTag(AuditDataItem.BalanceId, true));
                            }
                            else
                            {
                                for (int BalanceItem = 0; BalanceItem < BalanceIdList.Count; BalanceItem++)
                                {
                                    if (BalanceIdList[BalanceItem].Id == AuditDataItem.BalanceId)
                                    {
                                        BalanceIdList[BalanceItem].Kind = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // After sorting, each listed balance id is replaced by the PostingId of an entry
                // of this desk with that balance id. The inner loop has no break, so a later match
                // in DataList overwrites an earlier one.
                BalanceIdList.Sort();
                // j is taken before the loop; the list changes no size inside it, only Ids.
                int j = BalanceIdList.Count;
                for (int i = 0; i < j; i++)
                {
                    for (int k = 0; k < DataList.Count; k++)
                    {
                        if (DataList[k].PostingIndex == 1 && CashDeskName == DataList[k].CashDesk && DataList[k].BalanceId == BalanceIdList[i].Id)
                        {
                            BalanceIdList[i].Id = DataList[k].PostingId;
                        }                        
                    }
                }


                // BalanceDeltaList gathers every desk's results in desk order and is not sorted as
                // a whole.
                BalanceDeltaList.AddRange(BalanceIdList);
            }
        }

        /// <summary>
        /// Same green-or-blue result display as the transaction check; CheckPeriodsStatus then
        /// continues the chain.
        /// </summary>
        private void CheckBalanceStatusJob_RunWorkerCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            BalanceStoryBoard.Stop(BalanceStatusText);
            if (BalanceDeltaList.Count == 0)
            {
                BalanceStatusLink.Foreground = new SolidColorBrush(Colors.Green);
                BalanceStatusText.Text = Translator.GetString("OK");
            }
            else
            {
                BalanceStatusLink.Foreground = new SolidColorBrush(Colors.Blue);
                BalanceStatusText.Text = Translator.GetString("StatusReport");
                BalanceStatusLink.IsEnabled = true;
            }
            CheckPeriodsStatus();
        }

        /// <summary>
        /// Linear search: true when any desk in the list has the given id. An empty list gives
        /// false.
        /// </summary>
        private bool IsValidConfig(int CashDeskId, List<lorvoRa.wellatra.Finance.CashDesk> CashDesks)
        {
            foreach (lorvoRa.wellatra.Finance.CashDesk CashDesk in CashDesks)
            {
                if (CashDesk.Id == CashDeskId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each desk of the store (matched by CashDeskId), checks the earliest and the latest
        /// DataList entry of that desk against the transaction history. Posting ids are listed when
        /// the deciding transaction has balance id 0, or, when walking back, a balance dated on or
        /// after DateFrom. Progress reports carry only text for ReportingStatus, and this job never
        /// checks CancellationPending.
        /// </summary>
        private void CheckPeriodsStatusJob_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            PeriodsDeltaList = new List<UInt64>();

            List<lorvoRa.wellatra.Finance.CashDesk> CashDesks = EPoSConfig.FindAllCashDesksByStoreId(SelectedCashDesk.StoreId);
            foreach (lorvoRa.wellatra.Finance.CashDesk CashDesk in CashDesks)
            {
                // go forwards
                int i = -1;
                i = 0;
                bool Found;
                Found = false;
                // Forward pass: walks back in history from the earliest entry of this desk. If
                // that walk runs out without a decision, the loop tries the desk's next entry, and
                // it stops at the first decision.
                for (; (i < DataList.Count) && !Found; i++)
                {
                    if (DataList[i].CashDeskId == CashDesk.Id)
                    {
                        Transaction CurrTransaction = null;
                        CurrTransaction = new Transaction();

                        bool FetchStatus;
                        // The walk starts at the transaction before this posting; each later step
                        // continues from the id of the transaction just loaded.
                        FetchStatus = CurrTransaction.FindPreviousByTransactionNo(DataList[i].PostingId, DataList[i].StoreId);

                        while (FetchStatus)
                        {
                            if (CurrTransaction.Load(false))
                            {
                                // The walk stops without listing anything once it reaches a lower
                                // store id than the entry's, or a desk that is not configured for
                                // this store.
                                if ((DataList[i].StoreId > CurrTransaction.GetStoreId()) || (IsValidConfig(CurrTransaction.GetCashDeskId(), CashDesks) != true))
                                {
                                    CurrTransaction.Dispose();
                                    Found = true;
                                    break;
                                }
                                if (CurrTransaction.IsBalance())
                                {
                                    // Only the text matters here; {1:D05} pads the period to five
                                    // digits, e.g. 42 becomes 00042.
                                    CheckPeriodsStatusJob.ReportProgress(0, string.Format("({0} {1:D05}) ", Translator.GetString("LookingForBalance"), CurrTransaction.GetAccountingPeriod()));
                                }
                                // For entries in accounting period 0 or 1, reaching the same desk
                                // and store ends the walk without a listing.
                                if ((DataList[i].CashDeskId == CurrTransaction.GetCashDeskId()) && (DataList[i].StoreId == CurrTransaction.GetStoreId()) && (DataList[i].AccountingPeriod <= 1))
                                {
                                    CurrTransaction.Dispose();
                                    Found = true;
                                    break;
                                }
                                // The first earlier transaction of the same desk and store
                                // decides. Balance id 0 lists the entry; a non-zero balance id
                                // lists it only when that transaction is dated on or after
                                // DateFrom.
                                if ((DataList[i].CashDeskId == CurrTransaction.GetCashDeskId()) && (DataList[i].StoreId == CurrTransaction.GetStoreId()))
                                {
                                    if (CurrTransaction.GetBalanceId() == 0)
                                    {
                                        PeriodsDeltaList.Add(DataList[i].PostingId);
                                    }
                                    else if (CurrTransaction.GetTransactionDate() >= this.DateFrom)
                                    {
                                        PeriodsDeltaList.Add(DataList[i].PostingId);
                                    }
                                    CurrTransaction.Dispose();
                                    Found = true;
                                    break;
                                }
                            }
                            FetchStatus = CurrTransaction.FindPreviousByTransactionNo(CurrTransaction.GetId(), DataList[i].StoreId);
                        }
                    }
                }
                // go backwards
                i = DataList.Count - 1;
                Found = false;
                // Backward pass: only the last entry of this desk is examined, because both paths
                // leave the loop after it. It is listed when its own transaction has balance id 0.
                for (; (i >= 0) && !Found; i--)
                {
                    if (DataList[i].CashDeskId == CashDesk.Id)
                    {
                        Transaction CurrTransaction = null;
                        CurrTransaction = new Transaction();

                        if (CurrTransaction.FindByTransactionNo(DataList[i].PostingId, DataList[i].StoreId))
                        {
                            if (CurrTransaction.Load(false))
                            {
                                // Reported whether or not the loaded transaction is a balance,
                                // unlike the forward pass.
                                CheckPeriodsStatusJob.ReportProgress(0, string.Format("({0} {1:D05}) ", Translator.GetString("LookingForBalance"), CurrTransaction.GetAccountingPeriod()));
                                if ((DataList[i].CashDeskId == CurrTransaction.GetCashDeskId()) && (DataList[i].StoreId == CurrTransaction.GetStoreId()))
                                {
                                    if (CurrTransaction.GetBalanceId() == 0)
                                    {
                                        PeriodsDeltaList.Add(DataList[i].PostingId);
                                    }
                                    CurrTransaction.Dispose();
                                    Found = true;
                                    break;
                                }
                            }
                        }
                        CurrTransaction.Dispose();
                        break;
                    }
                }
            }

            // Sorted ascending, which is the order in which ShowPeriodsStatusJob later sends the
            // ids to the view.
            PeriodsDeltaList.Sort();
        }

        /// <summary>
        /// Shows the text passed as UserState; the percent of these reports is always 0 and is
        /// ignored.
        /// </summary>
        private void CheckPeriodsStatusJob_ProgressChanged(object Sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            ReportingStatus.Content = (string)e.UserState;
        }

        /// <summary>
        /// Hides the ReportingStatus line used during the search, shows the usual green OK or blue
        /// report link, then CheckAccountStatus continues the chain.
        /// </summary>
        private void CheckPeriodsStatusJob_RunWorkerCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            PeriodsStoryBoard.Stop(PeriodsStatusText);
            ReportingStatus.Visibility = Visibility.Hidden;
            if (PeriodsDeltaList.Count == 0)
            {
                PeriodsStatusLink.Foreground = new SolidColorBrush(Colors.Green);
                PeriodsStatusText.Text = Translator.GetString("OK");
            }
            else
            {
                PeriodsStatusLink.Foreground = new SolidColorBrush(Colors.Blue);
                PeriodsStatusText.Text = Translator.GetString("StatusReport");
                PeriodsStatusLink.IsEnabled = true;
            }
            CheckAccountStatus();
        }

        /// <summary>
        /// Lists the PostingId of each entry whose account or contra account is not a balance
        /// account and has a null or empty name. Contains keeps each id once, at the cost of a
        /// linear search per add, and the list keeps DataList order.
        /// </summary>
        private void CheckAccountStatusJob_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            AccountDeltaList = new List<UInt64>();

            for (int i = 0; i < DataList.Count; i++)
            {
                if (!Account.IsBalanceAccount(DataList[i].AccountId) && string.IsNullOrEmpty(DataList[i].AccountName))
                {
                    if (!AccountDeltaList.Contains(DataList[i].PostingId))
                    {
                        AccountDeltaList.Add(DataList[i].PostingId);
                    }
                }
                if (!Account.IsBalanceAccount(DataList[i].ContraAccountId) && string.IsNullOrEmpty(DataList[i].ContraAccountName))
                {
                    if (!AccountDeltaList.Contains(DataList[i].PostingId))
                    {
                        AccountDeltaList.Add(DataList[i].PostingId);
                    }
                }
                // Cancellation is checked after each entry, so the ids found so far stay in
                // AccountDeltaList.
                if (CheckAccountStatusJob.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Same result display; afterwards CheckCashAccStatus runs as the next step of the chain.
        /// </summary>
        private void CheckAccountStatusJob_RunWorkerCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            AccountStoryBoard.Stop(AccountStatusText);
            if (AccountDeltaList.Count == 0)
            {
                AccountStatusLink.Foreground = new SolidColorBrush(Colors.Green);
                AccountStatusText.Text = Translator.GetString("OK");
            }
            else
            {
                AccountStatusLink.Foreground = new SolidColorBrush(Colors.Blue);
                AccountStatusText.Text = Translator.GetString("StatusReport");
                AccountStatusLink.IsEnabled = true;
            }
            CheckCashAccStatus();
        }
    }
}
