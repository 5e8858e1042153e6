/*
 * Drives the status side of the audit dialog. It reacts to the scan worker's progress and
 * completion, then starts the first background status check through CheckStatus, and it lets the
 * user open each status as a list in the grid. DataList holds every scanned item and DataView
 * holds what the grid shows; DataViewInitialCount records the view size at scan end so the general
 * view can be rebuilt later. Changing the cash desk or a date defers ClearData to the dispatcher,
 * which may ask before discarding results and otherwise resets everything through ClearView. The
 * show-status links capture the UI SynchronizationContext before starting a worker, because each
 * worker hands its items back to the UI thread one at a time with Send.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.IO.Compression;
using Microsoft.Win32;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Security.Cryptography;
using System.Xml.Schema;
using wellatra;

namespace lorvoRa.wellatra
{
	/// <summary>
	/// Interaction logic for AuditDialog.xaml
	/// </summary>
	public partial class AuditDialog
	{


		#region routine        
		/// <summary>
		/// Runs on the UI thread when the scan worker ends, whether it was cancelled or not. It
		/// re-enables the selection and detail controls, fixes DataViewInitialCount, reports the
		/// counts, and copies each running amount into its Reported counterpart before any status
		/// check can start.
		/// </summary>
		private void ScanJob_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			Cursor = Cursors.Arrow;

			ShowDetails.IsEnabled = true;
			StartButton.IsEnabled = false;

			CbCashDesks.IsEnabled = true;
			DpDateFrom.IsEnabled = true;
			DpDateTo.IsEnabled = true;

			// Import is offered only for the German country code; elsewhere its enabled state is
			// left as it was.
			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				ImportButton.IsEnabled = true;
			}

			// Remembered so Click_ShowGeneralStatus can refill the view with exactly the first
			// DataViewInitialCount items of DataList after a status list has replaced the grid
			// contents.
			DataViewInitialCount = DataView.Count;

			// Equal counts mean the view shows every scanned item, so a single-count message is
			// used; otherwise the message carries both the total and the shown count. "N0" with
			// the dialog's Language culture adds group separators, e.g. 1234 shows as 1,234 in
			// en-US or 1.234 in de-DE.
			if (DataList.Count == DataView.Count)
			{
				if (e.Cancelled)
				{
					UpdateMessage(string.Format(Translator.GetString("NumberOfItemsCancelled"), DataList.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString()))));
				}

				if (!e.Cancelled)
				{
					UpdateMessage(string.Format(Translator.GetString("NumberOfItems"), DataList.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString()))));
				}
			}

			if (DataList.Count != DataView.Count)
			{
				if (e.Cancelled)
				{
					UpdateMessage(string.Format(Translator.GetString("NumberOfViewItemsCancelled"), DataList.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString())), DataView.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString()))));
				}

				if (!e.Cancelled)
				{
					UpdateMessage(string.Format(Translator.GetString("NumberOfViewItems"), DataList.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString())), DataView.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString()))));
				}
			}

			// The progress bar and its inner year text are hidden again once the scan is over.
			ProgressControler.Visibility = Visibility.Hidden;
			ProgressInnerText.Visibility = Visibility.Hidden;

			// Snapshot of the totals accumulated during the scan, taken while they still hold the
			// scan's values.
			RevenueAmountReported = RevenueAmount;
			ExpenseAmountReported = ExpenseAmount;
			RevenueAmountTaxExemptReported = RevenueAmountTaxExempt;
			RevenueAmountStandardRatedReported = RevenueAmountStandardRated;
			RevenueAmountReducedRatedReported = RevenueAmountReducedRated;
			RevenueAmountZeroTaxRatedReported = RevenueAmountZeroTaxRated;
			ExpenseAmountTaxExemptReported = ExpenseAmountTaxExempt;
			ExpenseAmountStandardRatedReported = ExpenseAmountStandardRated;
			ExpenseAmountReducedRatedReported = ExpenseAmountReducedRated;
			ExpenseAmountZeroTaxRatedReported = ExpenseAmountZeroTaxRated;

			// A cancelled scan stops here: Exit is re-enabled and no status check runs. On success
			// Exit is not touched here.
			if (e.Cancelled)
			{
				ExitButton.IsEnabled = true;
				return;
			}


			// BeginInvoke queues CheckStatus on the dispatcher instead of calling it inline, so it
			// runs only after this completion handler has returned.
			Action action = delegate ()
			{
				CheckStatus();
			};

			Dispatcher.BeginInvoke(action);
		}

		/// <summary>
		/// Raised on the UI thread for each ReportProgress of the scan worker; the counts are
		/// refreshed every time because items keep arriving while the scan runs.
		/// </summary>
		private void ScanJob_ProgressChanged(object Sender, ProgressChangedEventArgs e)
		{

			ProgressControler.Value = e.ProgressPercentage;

			if (DataList.Count == DataView.Count)
			{
				SizeOf.Text = string.Format(Translator.GetString("NumberOfItems"), DataList.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString())));
			}

			if (DataList.Count != DataView.Count)
			{
				SizeOf.Text = string.Format(Translator.GetString("NumberOfViewItems"), DataList.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString())), DataView.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString())));
			}

			// For a range that spans years, the year of the most recently added item is shown
			// inside the progress bar; the guard keeps it from indexing an empty or null list.
			if (DateFrom.Year != DateTo.Year)
			{
				if (DataList != null && 1 <= DataList.Count)
				{
					ProgressInnerText.Text = DataList[DataList.Count - 1].DateTimeStamp.Year.ToString();
				}
			}
		}
		#endregion

		#region ClearView
		/// <summary>
		/// Returns the dialog to its pre-scan state. It hides every selection arrow, empties both
		/// lists, the status list and the amounts, and sets each check's text back to NotChecked
		/// with a grey, disabled link. Start gets the focus, and Save and Print stay disabled until
		/// a new scan has results.
		/// </summary>
		private void ClearView()
		{
			ArrowGeneralStatus.Visibility = Visibility.Hidden;
			ArrowTNoStatus.Visibility = Visibility.Hidden;
			ArrowBalanceStatus.Visibility = Visibility.Hidden;
			ArrowPeriodStatus.Visibility = Visibility.Hidden;
			ArrowAccountingStatus.Visibility = Visibility.Hidden;
			ArrowDeficitStatus.Visibility = Visibility.Hidden;

			DataView.Clear();
			DataList.Clear();
			ClearStatusList();
			NullAmounts();

			ProgressInnerText.Text = "";
			RevenueStatus.Text = "";
			ExpenseStatus.Text = "";

			ProgressControler.Visibility = Visibility.Hidden;
			ProgressInnerText.Visibility = Visibility.Hidden;

			// Save and Print are turned off because the lists they would use were just emptied.
			SaveButton.IsEnabled = false;
			StartButton.IsEnabled = true;
			PrintButton.IsEnabled = false;

			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				ImportButton.IsEnabled = true;
			}

			StartButton.Focus();

			ShowDetails.IsChecked = false;
			ShowDetails.IsEnabled = false;
			UpdateMessage("");
			LabelGeneralStatus.FontWeight = FontWeights.Normal;
			GeneralStatusText.FontWeight = FontWeights.Normal;
			GeneralStatusText.FontStretch = FontStretches.Normal;
			GeneralStatusLink.Foreground = new SolidColorBrush(Colors.DimGray);
			GeneralStatusLink.IsEnabled = false;

			LabelTNoStatus.FontWeight = FontWeights.Normal;
			TrxItemStatusText.FontWeight = FontWeights.Normal;
			TrxItemStatusText.FontStretch = FontStretches.Normal;
			TrxItemStatusLink.Foreground = new SolidColorBrush(Colors.DimGray);
			TrxItemStatusText.Text = Translator.GetString("NotChecked");
			TrxItemStatusLink.IsEnabled = false;

			LabelBalanceStatus.FontWeight = FontWeights.Normal;
			BalanceStatusText.FontWeight = FontWeights.Normal;
			BalanceStatusText.FontStretch = FontStretches.Normal;
			BalanceStatusLink.Foreground = new SolidColorBrush(Colors.DimGray);
			BalanceStatusText.Text = Translator.GetString("NotChecked");
			BalanceStatusLink.IsEnabled = false;

			LabelPeriodStatus.FontWeight = FontWeights.Normal;
			PeriodsStatusText.FontWeight = FontWeights.Normal;
			PeriodsStatusText.FontStretch = FontStretches.Normal;
			PeriodsStatusLink.Foreground = new SolidColorBrush(Colors.DimGray);
			PeriodsStatusText.Text = Translator.GetString("NotChecked");
			PeriodsStatusLink.IsEnabled = false;

			LabelAccountingStatus.FontWeight = FontWeights.Normal;
			AccountStatusText.FontWeight = FontWeights.Normal;
			AccountStatusText.FontStretch = FontStretches.Normal;
			AccountStatusLink.Foreground = new SolidColorBrush(Colors.DimGray);
			AccountStatusText.Text = Translator.GetString("NotChecked");
			AccountStatusLink.IsEnabled = false;

			CashAccStatusLink.Foreground = new SolidColorBrush(Colors.DimGray);
			CashAccStatusText.Text = Translator.GetString("NotChecked");
			CashAccStatusLink.IsEnabled = false;

			LabelDeficitStatus.FontWeight = FontWeights.Normal;
			CashAccStatusText.FontWeight = FontWeights.Normal;
			CashAccStatusText.FontStretch = FontStretches.Normal;
		}
		#endregion

		#region ClearData
		/// <summary>
		/// Called deferred from the selection handlers. It discards results only when the selection
		/// really differs from the stored DateFrom, DateTo and CbSelectedStoreIndex; when results
		/// exist the user is asked first, and a No answer puts the old selection back.
		/// </summary>
		private void ClearData()
		{
			// Returns while either collection is still null.
			if (DataView == null || DataList == null)
			{
				return;
			}

			// Results are left alone while the import worker is running.
			if (ImportJob != null)
			{
				if (ImportJob.IsBusy)
				{
					return;
				}
			}

			// The selection matches the stored one, so there is nothing to do. This check also
			// ends the second pass after a No answer: restoring the controls raises the selection
			// events again, and the ClearData they queue lands here.
			if (DateFrom == DpDateFrom.SelectedDate && DateTo == DpDateTo.SelectedDate && CbSelectedStoreIndex == CbCashDesks.SelectedIndex)
			{
				return;
			}


			if (1 <= DataList.Count || 1 <= DataView.Count)
			{
				MessageBoxResult Result = MessageBoxResult.No;

				// The same question is asked with a dialog title chosen by country, and Yes is the
				// default button. Result starts as No, but one of the two branches always assigns
				// it.
				if (Environment.Country.Germany == Environment.GetCountryCode())
				{
					Result = MessageBox.Show(Translator.GetString("ClearGDPdU"), Translator.GetString("GoBD_Export"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
				}

				if (Environment.Country.Germany != Environment.GetCountryCode())
				{
					Result = MessageBox.Show(Translator.GetString("ClearGDPdU"), Translator.GetString("Saft_Export"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
				}

				if (Result == MessageBoxResult.No)
				{
					// Each control is reset only if it differs, so only the control that changed
					// raises a new selection event.
					if (DateFrom != DpDateFrom.SelectedDate)
					{
						DpDateFrom.SelectedDate = DateFrom;
					}

					if (DateTo != DpDateTo.SelectedDate)
					{
						DpDateTo.SelectedDate = DateTo;
					}

					if (CbSelectedStoreIndex != CbCashDesks.SelectedIndex)
					{
						CbCashDesks.SelectedIndex = CbSelectedStoreIndex;
					}

					// Details are unchecked and the detail columns hidden; the serial number and
					// counter columns exist for Austria and are hidden only there.
					ShowDetails.IsChecked = false;
					ColPatientId.Visibility = Visibility.Hidden;
					ColPatientLastName.Visibility = Visibility.Hidden;
					ColPatientFirstName.Visibility = Visibility.Hidden;
					ColStoreId.Visibility = Visibility.Hidden;
					ColStore.Visibility = Visibility.Hidden;
					ColCashDeskId.Visibility = Visibility.Hidden;
					ColCashierId.Visibility = Visibility.Hidden;
					ColCashierLastName.Visibility = Visibility.Hidden;
					ColCashierFirstName.Visibility = Visibility.Hidden;
					ColStatus.Visibility = Visibility.Hidden;
					ColDebitAccountId.Visibility = Visibility.Hidden;
					ColCreditAccountId.Visibility = Visibility.Hidden;

					if (Environment.Country.Austria == Environment.GetCountryCode())
					{
						ColSerialNo.Visibility = Visibility.Hidden;
					}

					if (Environment.Country.Austria == Environment.GetCountryCode())
					{
						ColCounter.Visibility = Visibility.Hidden;
					}

					return;
				}
			}

			// Reached after Yes, or when there were no results to lose; StopAdding is reset to
			// false together with the view.
			ClearView();
			StopAdding = false;
		}
		#endregion

		#region CashDesk_SelectionChanged
		/// <summary>
		/// BeginInvoke defers ClearData until the combo box has finished its change, so ClearData
		/// compares against the new SelectedIndex and can set it back.
		/// </summary>
		private void CashDesk_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Action action = delegate ()
			{
				ClearData();
			};

			Dispatcher.BeginInvoke(action);
		}
		#endregion

		#region DateFrom_SelectionChanged
		/// <summary>
		/// ClearData is deferred in the same way. Start is enabled only when the from-date is not
		/// after the to-date; if either picker is empty the lifted comparison is false, so Start
		/// stays enabled.
		/// </summary>
		private void DateFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Action action = delegate ()
			{
				ClearData();
			};

			Dispatcher.BeginInvoke(action);

			if (DpDateFrom.SelectedDate > DpDateTo.SelectedDate)
			{
				StartButton.IsEnabled = false;
				return;
			}

			StartButton.IsEnabled = true;
		}
		#endregion

		#region DateTo_SelectionChanged
		/// <summary>
		/// Mirror of DateFrom_SelectionChanged for the to-date.
		/// </summary>
		private void DateTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Action action = delegate ()
			{
				ClearData();
			};

			Dispatcher.BeginInvoke(action);

			if (DpDateFrom.SelectedDate > DpDateTo.SelectedDate)
			{
				StartButton.IsEnabled = false;
				return;
			}

			StartButton.IsEnabled = true;
		}
		#endregion

		#region CheckStatus
		/// <summary>
		/// First status check after a scan. It stores the selected cash desk, which is null if the
		/// item is not a CashDesk, then starts the transaction-item worker with a crimson link and
		/// a running storyboard. With no data the check is marked OK at once and, in Austria,
		/// RkSvMenu is enabled from the result of RKAesIcm.Assets().
		/// </summary>
		private void CheckStatus()
		{
			SelectedCashDesk = CbCashDesks.SelectedItem as lorvoRa.wellatra.Finance.CashDesk;

			StopAdding = false;

			if (DataList.Count == 0)
			{
				TrxItemStatusText.Text = Translator.GetString("OK");

				if (Environment.Country.Austria == Environment.GetCountryCode())
				{
					RkSvMenu.IsEnabled = RKAesIcm.Assets();
				}
				return;
			}

			TrxItemStatusText.Text = Translator.GetString("Checking");
			TrxItemStatusLink.Foreground = new SolidColorBrush(Colors.Crimson);
			// The true argument makes the storyboard controllable, so it can be stopped or paused
			// later through the same element.
			TrxItemStoryBoard.Begin(TrxItemStatusText, true);

			// RunWorkerAsync throws if this worker is still busy, so CheckStatus must not run
			// again while the check is active.
			CheckTrxItemStatusJob.RunWorkerAsync();
		}

		/// <summary>
		/// Same pattern as CheckStatus for the balance check: empty data is OK at once; otherwise
		/// the text animates and CheckBalanceStatusJob runs.
		/// </summary>
		private void CheckBalanceStatus()
		{
			if (DataList.Count == 0)
			{
				BalanceStatusText.Text = Translator.GetString("OK");
				return;
			}

			BalanceStatusText.Text = Translator.GetString("Checking");
			BalanceStatusLink.Foreground = new SolidColorBrush(Colors.Crimson);
			BalanceStoryBoard.Begin(BalanceStatusText, true);

			CheckBalanceStatusJob.RunWorkerAsync();
		}

		/// <summary>
		/// Same pattern for the periods check.
		/// </summary>
		private void CheckPeriodsStatus()
		{
			if (DataList.Count == 0)
			{
				PeriodsStatusText.Text = Translator.GetString("OK");
				return;
			}

			PeriodsStatusText.Text = Translator.GetString("Checking");
			PeriodsStatusLink.Foreground = new SolidColorBrush(Colors.Crimson);
			PeriodsStoryBoard.Begin(PeriodsStatusText, true);

			CheckPeriodsStatusJob.RunWorkerAsync();
		}

		/// <summary>
		/// Same pattern for the account check.
		/// </summary>
		private void CheckAccountStatus()
		{
			if (DataList.Count == 0)
			{
				AccountStatusText.Text = Translator.GetString("OK");
				return;
			}

			AccountStatusText.Text = Translator.GetString("Checking");
			AccountStatusLink.Foreground = new SolidColorBrush(Colors.Crimson);
			AccountStoryBoard.Begin(AccountStatusText, true);

			CheckAccountStatusJob.RunWorkerAsync();
		}

		/// <summary>
		/// Works like the other checks, but when NoCashAccStatusTest is set the worker still runs
		/// without the Checking text, the colour, the visible panel or the animation.
		/// </summary>
		private void CheckCashAccStatus()
		{
			if (DataList.Count == 0)
			{
				CashAccStatusText.Text = Translator.GetString("OK");
				return;
			}

			if (!NoCashAccStatusTest)
			{
				CashAccStatusText.Text = Translator.GetString("Checking");
				CashAccStatusLink.Foreground = new SolidColorBrush(Colors.Crimson);
				CashAccStatus.Visibility = Visibility.Visible;
				CashAccStoryBoard.Begin(CashAccStatusText, true);
			}

			CheckCashAccStatusJob.RunWorkerAsync();
		}

		#endregion

		#region ResetView
		/// <summary>
		/// Full reset: ClearView, then a range from 1 January of the current year to today, and the
		/// first cash desk. Setting these raises the selection handlers, which queue ClearData;
		/// with both lists already empty, that call cannot prompt.
		/// </summary>
		private void ResetStandardControls()
		{
			ClearView();

			DpDateFrom.SelectedDate = new DateTime(DateTime.Today.Year, 1, 1);
			DpDateTo.SelectedDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);

			CbCashDesks.SelectedIndex = 0;
		}
		#endregion

		#region ClearDataView
		private void ClearDataView()
		{
			DataView.Clear();
		}

		/// <summary>
		/// Empties the audit list and selects the first audit file.
		/// </summary>
		private void ClearAuditView()
		{
			AuditView.Clear();
			AuditFiles.SelectedIndex = 0;
		}
		#endregion

		#region Hyperlink1_RequestNavigate - ShowGeneralStatus
		/// <summary>
		/// Restores the general view after a status list was shown. The grid is refilled with the
		/// first DataViewInitialCount scanned items, the emphasis moves to the general row, the
		/// amounts are zeroed and reset, and every selection and action control is re-enabled.
		/// </summary>
		private void Click_ShowGeneralStatus(object sender, RequestNavigateEventArgs e)
		{
			Action action = delegate ()
			{
				ClearDataView();
			};

			// Dispatcher.Invoke runs synchronously, so the grid is empty before GeneralStatusPanel
			// and the refill below.
			Dispatcher.Invoke(action);

			GeneralStatusPanel();

			NullAmounts();

			ArrowGeneralStatus.Visibility = Visibility.Visible;
			ArrowTNoStatus.Visibility = Visibility.Hidden;
			ArrowBalanceStatus.Visibility = Visibility.Hidden;
			ArrowPeriodStatus.Visibility = Visibility.Hidden;
			ArrowAccountingStatus.Visibility = Visibility.Hidden;
			ArrowDeficitStatus.Visibility = Visibility.Hidden;

			LabelGeneralStatus.FontWeight = FontWeights.Bold;
			GeneralStatusText.FontWeight = FontWeights.Bold;
			GeneralStatusText.FontStretch = FontStretches.UltraExpanded;

			LabelTNoStatus.FontWeight = FontWeights.Normal;
			TrxItemStatusText.FontWeight = FontWeights.Normal;
			TrxItemStatusText.FontStretch = FontStretches.Normal;

			LabelBalanceStatus.FontWeight = FontWeights.Normal;
			BalanceStatusText.FontWeight = FontWeights.Normal;
			BalanceStatusText.FontStretch = FontStretches.Normal;

			LabelPeriodStatus.FontWeight = FontWeights.Normal;
			PeriodsStatusText.FontWeight = FontWeights.Normal;
			PeriodsStatusText.FontStretch = FontStretches.Normal;

			LabelAccountingStatus.FontWeight = FontWeights.Normal;
			AccountStatusText.FontWeight = FontWeights.Normal;
			AccountStatusText.FontStretch = FontStretches.Normal;

			LabelDeficitStatus.FontWeight = FontWeights.Normal;
			CashAccStatusText.FontWeight = FontWeights.Normal;
			CashAccStatusText.FontStretch = FontStretches.Normal;

			// Relies on DataList still holding at least DataViewInitialCount items, as it did when
			// the scan ended; fewer items would throw on indexing.
			int i = 0;
			for (i = 0; i < DataViewInitialCount; i++)
			{
				DataView.Add(DataList[i]);
			}

			// Each item becomes a DoubleEntry with its amount in cents, e.g. 19.99 becomes 1999,
			// and halves round to even under Math.Round's default. The debit is the item's account
			// and the credit its contra account, and each entry is disposed right after its fields
			// are set.
			for (i = 0; i < DataList.Count; i++)
			{
				lorvoRa.wellatra.Finance.DoubleEntry doubleEntry = new lorvoRa.wellatra.Finance.DoubleEntry();

				doubleEntry.Amount = (int)Math.Round(DataList[i].Amount * 100);
				doubleEntry.DebitAccount = DataList[i].AccountId;
				doubleEntry.CreditAccount = DataList[i].ContraAccountId;

				doubleEntry.Dispose();
			}

			ResetAmounts();

			ExitButton.IsEnabled = true;
			SaveButton.IsEnabled = true;
			StartButton.IsEnabled = true;
			PrintButton.IsEnabled = true;

			CbCashDesks.IsEnabled = true;
			DpDateFrom.IsEnabled = true;
			DpDateTo.IsEnabled = true;

			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				ImportButton.IsEnabled = true;
			}

			HelpButton.Focus();

			// Same count message as at scan end, but the cancel state comes from ScanCancelled
			// because there are no worker event arguments here.
			if (DataList.Count == DataView.Count)
			{
				if (ScanCancelled)
				{
					UpdateMessage(string.Format(Translator.GetString("NumberOfItemsCancelled"), DataList.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString()))));
				}

				if (!ScanCancelled)
				{
					UpdateMessage(string.Format(Translator.GetString("NumberOfItems"), DataList.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString()))));
				}
			}

			if (DataList.Count != DataView.Count)
			{
				if (ScanCancelled)
				{
					UpdateMessage(string.Format(Translator.GetString("NumberOfViewItemsCancelled"), DataList.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString())), DataView.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString()))));
				}

				if (!ScanCancelled)
				{
					UpdateMessage(string.Format(Translator.GetString("NumberOfViewItems"), DataList.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString())), DataView.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString()))));
				}
			}
		}
		#endregion

		#region Hyperlink2_RequestNavigate - ShowTrxItemStatus
		/// <summary>
		/// Guarded by GeneralStatusLink being enabled, which ClearView turns off, so the link does
		/// nothing before results exist. It then emphasises the item row, locks the controls and
		/// fills the emptied grid with delta items from a worker.
		/// </summary>
		private void Click_ShowTrxItemStatus(object sender, RequestNavigateEventArgs e)
		{
			if (!GeneralStatusLink.IsEnabled)
			{
				return;
			}

			ArrowGeneralStatus.Visibility = Visibility.Hidden;
			ArrowTNoStatus.Visibility = Visibility.Visible;
			ArrowBalanceStatus.Visibility = Visibility.Hidden;
			ArrowPeriodStatus.Visibility = Visibility.Hidden;
			ArrowAccountingStatus.Visibility = Visibility.Hidden;
			ArrowDeficitStatus.Visibility = Visibility.Hidden;

			LabelGeneralStatus.FontWeight = FontWeights.Normal;
			GeneralStatusText.FontWeight = FontWeights.Normal;
			GeneralStatusText.FontStretch = FontStretches.Normal;

			LabelTNoStatus.FontWeight = FontWeights.Bold;
			TrxItemStatusText.FontWeight = FontWeights.Bold;
			TrxItemStatusText.FontStretch = FontStretches.UltraExpanded;

			LabelBalanceStatus.FontWeight = FontWeights.Normal;
			BalanceStatusText.FontWeight = FontWeights.Normal;
			BalanceStatusText.FontStretch = FontStretches.Normal;

			LabelPeriodStatus.FontWeight = FontWeights.Normal;
			PeriodsStatusText.FontWeight = FontWeights.Normal;
			PeriodsStatusText.FontStretch = FontStretches.Normal;

			LabelAccountingStatus.FontWeight = FontWeights.Normal;
			AccountStatusText.FontWeight = FontWeights.Normal;
			AccountStatusText.FontStretch = FontStretches.Normal;

			LabelDeficitStatus.FontWeight = FontWeights.Normal;
			CashAccStatusText.FontWeight = FontWeights.Normal;
			CashAccStatusText.FontStretch = FontStretches.Normal;

			// Captured on the UI thread so the worker can run ShowTrxItemStatusData there through
			// Send.
			_uiSysnContext = SynchronizationContext.Current;

			// The grid is cleared so that it ends up holding only the delta items the worker hands
			// over.
			DataView.Clear();

			ProgressInnerText.Text = "";

			ProgressControler.Visibility = Visibility.Visible;
			ProgressInnerText.Visibility = Visibility.Visible;

			Cursor = Cursors.AppStarting;

			ExitButton.IsEnabled = false;
			SaveButton.IsEnabled = false;
			StartButton.IsEnabled = false;
			PrintButton.IsEnabled = false;

			CbCashDesks.IsEnabled = false;
			DpDateFrom.IsEnabled = false;
			DpDateTo.IsEnabled = false;

			ImportButton.IsEnabled = false;

			StopAdding = false;

			HelpButton.Focus();

			SizeOf.Text = "";

			NullAmounts();

			// The worker runs on a pool thread, and RunWorkerAsync throws if it is already busy.
			ShowTrxItemStatusJob.RunWorkerAsync();
		}

		/// <summary>
		/// Walks TrxItemDeltaList on the worker thread. Send blocks until ShowTrxItemStatusData has
		/// handled the uid on the UI thread, so items arrive one at a time and in list order.
		/// Cancellation is checked before each item.
		/// </summary>
		private void ShowTrxItemStatusJob_DoWork(object Sender, DoWorkEventArgs e)
		{
			int count = 1;
			foreach (ulong uid in TrxItemDeltaList)
			{
				if (ShowTrxItemStatusJob.CancellationPending)
				{
					e.Cancel = true;
					return;
				}

				_uiSysnContext.Send(new SendOrPostCallback(ShowTrxItemStatusData), uid);

				// Progress is the share done so far: with 3 items it is 33.3, 66.7 and 100,
				// truncated to 33, 66 and 100. An empty list reports nothing and the loop ends at
				// once.
				double percentComplete = 100d / TrxItemDeltaList.Count;
				percentComplete *= count++;

				ShowTrxItemStatusJob.ReportProgress((int)percentComplete);
			}
		}

		/// <summary>
		/// Completion unlocks Exit, Save, Print and, for Germany, Import, and hides the progress
		/// bar; Start and the selection controls stay as they were set when the list was opened.
		/// </summary>
		private void ShowTrxItemStatusJob_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			Cursor = Cursors.Arrow;

			ExitButton.IsEnabled = true;
			SaveButton.IsEnabled = true;
			PrintButton.IsEnabled = true;

			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				ImportButton.IsEnabled = true;
			}

			ProgressControler.Visibility = Visibility.Hidden;
			ProgressInnerText.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// The count shown is DataView's, i.e. how many delta items have been added so far.
		/// </summary>
		private void ShowTrxItemStatusJob_ProgressChanged(object Sender, ProgressChangedEventArgs e)
		{
			ProgressControler.Value = e.ProgressPercentage;
			SizeOf.Text = string.Format(Translator.GetString("NumberOfItems"), DataView.Count.ToString("N0", CultureInfo.CreateSpecificCulture(Language.ToString())));
		}
		#endregion

		#region Hyperlink3_RequestNavigate - ShowBalanceStatus
		/// <summary>
		/// Same flow as Click_ShowTrxItemStatus, for the balance list and its worker.
		/// </summary>
		private void Click_ShowBalanceStatus(object sender, RequestNavigateEventArgs e)
		{
			if (!GeneralStatusLink.IsEnabled)
			{
				return;
			}

			ArrowGeneralStatus.Visibility = Visibility.Hidden;
			ArrowTNoStatus.Visibility = Visibility.Hidden;
			ArrowBalanceStatus.Visibility = Visibility.Visible;
			ArrowPeriodStatus.Visibility = Visibility.Hidden;
			ArrowAccountingStatus.Visibility = Visibility.Hidden;
			ArrowDeficitStatus.Visibility = Visibility.Hidden;

			LabelGeneralStatus.FontWeight = FontWeights.Normal;
			GeneralStatusText.FontWeight = FontWeights.Normal;
			GeneralStatusText.FontStretch = FontStretches.Normal;

			LabelTNoStatus.FontWeight = FontWeights.Normal;
			TrxItemStatusText.FontWeight = FontWeights.Normal;
			TrxItemStatusText.FontStretch = FontStretches.Normal;

			LabelBalanceStatus.FontWeight = FontWeights.Bold;
			BalanceStatusText.FontWeight = FontWeights.Bold;
			BalanceStatusText.FontStretch = FontStretches.UltraExpanded;

			LabelPeriodStatus.FontWeight = FontWeights.Normal;
			PeriodsStatusText.FontWeight = FontWeights.Normal;
			PeriodsStatusText.FontStretch = FontStretches.Normal;

			LabelAccountingStatus.FontWeight = FontWeights.Normal;
			AccountStatusText.FontWeight = FontWeights.Normal;
			AccountStatusText.FontStretch = FontStretches.Normal;

			LabelDeficitStatus.FontWeight = FontWeights.Normal;
			CashAccStatusText.FontWeight = FontWeights.Normal;
			CashAccStatusText.FontStretch = FontStretches.Normal;

			_uiSysnContext = SynchronizationContext.Current;

			DataView.Clear();

			ProgressInnerText.Text = "";

			ProgressControler.Visibility = Visibility.Visible;
			ProgressInnerText.Visibility = Visibility.Visible;

			Cursor = Cursors.AppStarting;

			ExitButton.IsEnabled = false;
			SaveButton.IsEnabled = false;
			StartButton.IsEnabled = false;
			PrintButton.IsEnabled = false;

			CbCashDesks.IsEnabled = false;
			DpDateFrom.IsEnabled = false;
			DpDateTo.IsEnabled = false;

			ImportButton.IsEnabled = false;

			StopAdding = false;

			HelpButton.Focus();

			SizeOf.Text = "";

			NullAmounts();

			ShowBalanceStatusJob.RunWorkerAsync();
		}

		/// <summary>
		/// Same as ShowTrxItemStatusJob_DoWork, but for BalanceDeltaList. Each BalanceTag is handed
		/// synchronously to ShowBalanceStatusData on the UI thread, and progress is computed the
		/// same way.
		/// </summary>
		private void ShowBalanceStatusJob_DoWork(object Sender, DoWorkEventArgs e)
		{

			int count = 1;
			foreach (BalanceTag balanceTag in BalanceDeltaList)
			{
				if (ShowBalanceStatusJob.CancellationPending)
				{
					e.Cancel = true;
					return;
				}

				_uiSysnContext.Send(new SendOrPostCallback(ShowBalanceStatusData), balanceTag);

				double percentComplete = 100d / BalanceDeltaList.Count;
				percentComplete *= count++;

				ShowBalanceStatusJob.ReportProgress((int)percentComplete);
			}
		}
		#endregion

	}
}
