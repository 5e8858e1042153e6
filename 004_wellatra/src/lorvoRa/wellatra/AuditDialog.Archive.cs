/*
 * Handles the dialog's archive work: importing a GDPdU text export, saving the scanned records as
 * a GDPdU package in Germany or a SAF-T package elsewhere, and the buttons that start, stop or
 * view that work. The long steps run on background workers. Import rows reach the UI thread
 * through the SynchronizationContext captured in Click_Scan or Click_Import. The progress and
 * completed handlers then restore the controls that the click handlers disabled, so each pair must
 * be changed together. The country code picks the format, file name, help topic and message titles
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Packaging;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace lorvoRa.wellatra
{
	/// <summary>
	/// Interaction logic for AuditDialog.xaml
	/// </summary>
	public partial class AuditDialog : System.Windows.Window
	{
		private void ImportJob_DoWork(object Sender, DoWorkEventArgs e)
		{
			// Create a GDpdU data record and append it to the list
			DateFrom = DateTime.MaxValue;
			// The range starts at its extremes, so any real record date is both earlier than
			// DateFrom and later than DateTo.
			DateTo = new DateTime(0);

			// Runs on the worker thread and reads the whole file at once in code page 1252. An
			// empty file adds no records and reports no progress.
			string[] FileLines = System.IO.File.ReadAllLines(ImportFile, System.Text.Encoding.GetEncoding(1252));
			MBytesAvailable = 3001.0;
			foreach (string Line in FileLines)
			{
				// Split the one file record into it's single fields
				string[] Items = Line.Split(new[] { "\t" }, StringSplitOptions.None);
				List<string> StringList = new List<string>();
				// Only a tab-split line with exactly 32 fields is accepted; empty fields still
				// count, because StringSplitOptions.None keeps them.
				if (Items.Length == 32)
					foreach (string Item in Items)
						StringList.Add(Item);

				// The first line without 32 fields ends the whole import, not just that line. The
				// worker then completes normally, with Cancelled false, keeping the records added
				// so far.
				if (StringList.Count != 32)
					return;

				// Send blocks until ImportData has run on the UI thread, so DataList already
				// includes this row when progress is computed below.
				_uiSysnContext.Send(ImportData, StringList.ToArray());

				// Detect progress from input file
				double Pos2 = 100.0 / FileLines.Length * DataList.Count;
				ImportJob.ReportProgress((int)Pos2);
			}
		}

		private void ImportJob_ProgressChanged(object Sender, ProgressChangedEventArgs e)
		{
			// Runs on the UI thread, so the controls can be set here.
			ProgressControler.Value = (double)e.ProgressPercentage;

			// When the view shows every record, one count is displayed; otherwise both the total
			// and the visible count are shown. "N0" uses the window's language, so 12345 shows as
			// 12,345 in en-US and 12.345 in de-DE.
			if (DataList.Count == DataView.Count)
				SizeOf.Text = String.Format(global::wellatra.Translator.GetString("NumberOfItems"),
					DataList.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(Language.ToString())));

			if (DataList.Count != DataView.Count)
				SizeOf.Text = String.Format(global::wellatra.Translator.GetString("NumberOfViewItems"),
					DataList.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(Language.ToString())),
					DataView.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(Language.ToString())));
		}

		private void ImportJob_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			this.Cursor = Cursors.Arrow;

			// Import is offered only for Germany, matching the GDPdU-only import in Click_Import.
			if (Environment.Country.Germany == Environment.GetCountryCode())
				ImportButton.IsEnabled = true;

			ExitButton.IsEnabled = true;
			ImportButton.Focus();
			ShowDetails.IsEnabled = true;

			if (DataList.Count >= 1)
			{
				// The selection handlers are detached while the pickers are set from the first and
				// last record, so these programmatic changes do not fire them. They are reattached
				// right after.
				CbCashDesks.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.CashDesk_SelectionChanged);
				DpDateFrom.SelectedDateChanged -= new System.EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(this.DateFrom_SelectionChanged);
				DpDateTo.SelectedDateChanged -= new System.EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(this.DateTo_SelectionChanged);

				CbCashDesks.SelectedItem = EPoSConfig.FindCashDeskById(DataList[0].CashDeskId, DataList[0].StoreId);
				DpDateFrom.SelectedDate = DataList[0].DateTimeStamp;
				DpDateTo.SelectedDate = DataList[DataList.Count - 1].DateTimeStamp;

				CbCashDesks.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.CashDesk_SelectionChanged);
				DpDateFrom.SelectedDateChanged += new System.EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(this.DateFrom_SelectionChanged);
				DpDateTo.SelectedDateChanged += new System.EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(this.DateTo_SelectionChanged);
			}

			// Records how many rows the view held when the import finished.
			this.DataViewInitialCount = DataView.Count;

			// Four message cases come from two conditions: whether the view shows all records, and
			// whether the run was cancelled.
			if (DataList.Count == DataView.Count)
			{
				if (e.Cancelled == true)
					UpdateMessage(String.Format(global::wellatra.Translator.GetString("NumberOfItemsCancelled"),
						DataList.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(Language.ToString()))));

				if (e.Cancelled == false)
					UpdateMessage(String.Format(global::wellatra.Translator.GetString("NumberOfItems"),
						DataList.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(Language.ToString()))));
			}

			if (DataList.Count != DataView.Count)
			{
				if (e.Cancelled == true)
					UpdateMessage(String.Format(global::wellatra.Translator.GetString("NumberOfViewItemsCancelled"),
						DataList.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(Language.ToString())),
						DataView.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(Language.ToString()))));

				if (e.Cancelled == false)
					UpdateMessage(String.Format(global::wellatra.Translator.GetString("NumberOfViewItems"),
						DataList.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(Language.ToString())),
						DataView.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(Language.ToString()))));
			}

			ProgressControler.Visibility = Visibility.Hidden;
			ProgressInnerText.Visibility = Visibility.Hidden;

			// Copies the running totals into the Reported fields at the end of every import,
			// including a cancelled one.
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

			// A cancelled import stops here, so the status check runs only after a full run.
			if (e.Cancelled == true)
				return;

			Action CheckStart = delegate { CheckStatus(); };
			// BeginInvoke queues CheckStatus to run after this handler has returned.
			Dispatcher.BeginInvoke(CheckStart);
		}

		private void SaveJob_DoWork(object Sender, DoWorkEventArgs e)
		{
			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				// Without the export.apt marker file, records are written with the hardcopy flag
				// set.
				Boolean Hardcopy = true;

				if (System.IO.File.Exists(Environment.GetGlobalDataDirectory() + "export.apt"))
					Hardcopy = false;

				try
				{
					// GetFileName drops the folder, so the CSV is written relative to the
					// process's current directory, not next to ExportFile.
					string FileName = System.IO.Path.GetFileName(System.IO.Path.ChangeExtension(ExportFile, "csv"));

					System.IO.StreamWriter Fp = new System.IO.StreamWriter(FileName, false, Encoding.GetEncoding(1252));
					for (int Pos1 = 1; Pos1 <= DataList.Count; Pos1++)
					{
						Fp.WriteLine(Gdpdu.GetRecordAsFormatString(DataList[Pos1 - 1], Hardcopy));

						// Progress is the record's share of the total; with 4 records the reports
						// are 25, 50, 75 and 100.
						double Pos2 = 100.0 / DataList.Count;
						Pos2 *= Pos1;
						SaveJob.ReportProgress((int)Pos2);
					}
					Fp.Close();
					// After packaging, the finished zip is copied into the Audit archive folder,
					// overwriting any copy of the same name.
					Exported = wellatra.Gdpdu.TryCreatPackage(FileName, this.DateFrom, this.DateTo, this.ExportFile);

					String ArchivePath = Environment.GetArchiveDirectory() + "Audit" + "\\";
					System.IO.Directory.CreateDirectory(ArchivePath);
					System.IO.File.Copy(ExportFile, ArchivePath + System.IO.Path.GetFileName(ExportFile), true);
				}
				catch (Exception Ex)
				{
					// Exceptions are caught here, so the worker still ends without an error and
					// Exported keeps whatever value it had when the exception occurred.
					MessageBox.Show(Ex.Message, global::wellatra.Translator.GetString("GoBD_Export"), MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}

			if (Environment.Country.Germany != Environment.GetCountryCode())
			{
				string FileName = System.IO.Path.GetFileName(System.IO.Path.ChangeExtension(ExportFile, "xml"));
				// Errors in this branch are not caught, so they reach SaveJob_RunWorkerCompleted
				// as e.Error.
				Saft.TryCreateXmlFrame(FileName, this.SelectedStoreId, this.DateFrom, this.DateTo, this.MyAccounts);

				// Collect all days of journal entries
				Finance.DailyJournal TmpDailyJournal = new Finance.DailyJournal();
				List<Finance.DailyJournalQuery> QueryList = new List<Finance.DailyJournalQuery>();
				for (int Pos1 = 1; Pos1 <= DataList.Count; Pos1++)
				{
					Finance.DailyJournalQuery Query = new wellatra.Finance.DailyJournalQuery();
					Query.AccountingPeriod = DataList[Pos1 - 1].AccountingPeriod;
					Query.StoreId = DataList[Pos1 - 1].StoreId;
					Query.CashDeskId = DataList[Pos1 - 1].CashDeskId;
					Query.EntryDate = DataList[Pos1 - 1].DateTimeStamp;
					// Only distinct queries are kept, one per period, store, cash desk and entry
					// time. Contains uses DailyJournalQuery's equality and Sort uses its ordering,
					// so both depend on how that type defines them.
					if (QueryList.Contains(Query) == false)
						QueryList.Add(Query);
				}
				QueryList.Sort();
				for (int Pos1 = 1; Pos1 <= QueryList.Count; Pos1++)
				{
					// Load the journal and add it to the XML Doc
					TmpDailyJournal.LoadFromAuditData(QueryList[Pos1 - 1], DataList);
					Saft.AddJournal(EPoSConfig, MyAccounts, TmpDailyJournal);

					double Pos2 = 100.0 / QueryList.Count;
					Pos2 *= Pos1;
					SaveJob.ReportProgress((int)Pos2);
				}

				Exported = wellatra.Saft.SaveXml(FileName);
				// Exported ends up holding the result of the packaging call.
				Exported = wellatra.Saft.TryCreatPackage(FileName, this.ExportFile);

				// Finish and create an archive copy
				String ArchivePath = Environment.GetArchiveDirectory() + "Audit" + "\\";
				System.IO.Directory.CreateDirectory(ArchivePath);
				System.IO.File.Copy(ExportFile, ArchivePath + System.IO.Path.GetFileName(ExportFile), true);
			}
		}

		private void SaveJob_ProgressChanged(object Sender, ProgressChangedEventArgs e)
		{
			this.ProgressControler.Value = (double)e.ProgressPercentage;
		}

		private void SaveJob_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			// ExportFile is cleared, so every save must get a new target from Click_SaveAs.
			this.ExportFile = "";
			// An exception escaping SaveJob_DoWork marks the export as failed, so no success
			// message is shown.
			if (e.Error != null)
				Exported = false;

			ExitButton.IsEnabled = true;
			SaveButton.IsEnabled = true;
			StartButton.IsEnabled = true;
			CbCashDesks.IsEnabled = true;
			DpDateFrom.IsEnabled = true;
			DpDateTo.IsEnabled = true;
			ExitButton.Focus();

			if (Environment.Country.Germany == Environment.GetCountryCode())
				ImportButton.IsEnabled = true;

			ProgressControler.Visibility = Visibility.Hidden;
			ProgressInnerText.Visibility = Visibility.Hidden;

			if ((Environment.Country.Germany == Environment.GetCountryCode()) && Exported)
				MessageBox.Show(String.Format(global::wellatra.Translator.GetString("RecordsExported"),
					DataList.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(Language.ToString()))),
					global::wellatra.Translator.GetString("GoBD_Export"));

			if ((Environment.Country.Germany != Environment.GetCountryCode()) && Exported)
				MessageBox.Show(String.Format(global::wellatra.Translator.GetString("RecordsExported"),
					DataList.Count.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture(Language.ToString()))),
					global::wellatra.Translator.GetString("Saft_Export"));
		}

		private void ClearStatusList()
		{
			// Each list is checked for null before clearing, so this is safe to call before a
			// status check has created them.
			if (TrxItemDeltaList != null)
				TrxItemDeltaList.Clear();

			if (BalanceDeltaList != null)
				BalanceDeltaList.Clear();

			if (PeriodsDeltaList != null)
				PeriodsDeltaList.Clear();

			if (AccountDeltaList != null)
				AccountDeltaList.Clear();

			if (CashAccDeltaList != null)
				CashAccDeltaList.Clear();
		}

		/// <summary>
		/// Builds the default package name from the year range and the selected cash desk. For 2022
		/// to 2023, desk "Desk 1" and ".zip", it gives "2022-2023_Desk_1_GDPDU.zip"; a single year
		/// gives "2022_Desk_1_GDPDU.zip". A cash desk must be selected, because Cd.SaveAsName is
		/// read without a null check.
		/// </summary>
		private string GetPackageName(string sExtension = "")
		{
			Finance.CashDesk Cd = CbCashDesks.SelectedItem as Finance.CashDesk;

			string FileName = "";
			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				if (DateFrom.Year == DateTo.Year)
					FileName = string.Format("{0} {1} GDPDU{2}", DateFrom.Year.ToString(), Cd.SaveAsName, sExtension);
				else FileName = string.Format("{0}-{1} {2} GDPDU{3}", DateFrom.Year.ToString(), DateTo.Year.ToString(), Cd.SaveAsName, sExtension);
			}
			if (Environment.Country.Germany != Environment.GetCountryCode())
			{
				if (DateFrom.Year == DateTo.Year)
					FileName = string.Format("{0} {1} SAF-T{2}", DateFrom.Year.ToString(), Cd.SaveAsName, sExtension);
				else FileName = string.Format("{0}-{1} {2} SAF-T{3}", DateFrom.Year.ToString(), DateTo.Year.ToString(), Cd.SaveAsName, sExtension);
			}
			
			// All spaces become underscores, including any inside the cash desk name.
			return FileName.Replace(" ", "_");
		}

		private bool CheckArchive()
		{
			// Directory.GetFiles throws if the Audit archive folder does not exist.
			string[] ArchiveFiles = System.IO.Directory.GetFiles(Environment.GetArchiveDirectory() + "Audit" + "\\", "*.adt");
			if (ArchiveFiles == null || ArchiveFiles.Length == 0)
				return false;

			foreach (string ArchivedFile in ArchiveFiles)
			{
				// Each .adt file name, without its extension, is read as a sortable timestamp. The
				// bounds are inclusive at both ends.
				DateTime Timestamp = wellatra.Environment.ConvertSortableTimeStampToDateTime(System.IO.Path.GetFileNameWithoutExtension(ArchivedFile));
				if (this.DateFrom <= Timestamp && Timestamp <= this.DateTo)
					return true;
			}
			return false;
		}

		private void Click_Scan(object Sender, RoutedEventArgs e)
		{
			// Captures the UI thread's context so the worker can hand rows back with Send.
			_uiSysnContext = SynchronizationContext.Current;

			if (Environment.Country.Austria == Environment.GetCountryCode())
				RkSvMenu.IsEnabled = false;

			// The view, the list and the status lists are cleared even when a scan is already
			// running and no new one starts.
			DataView.Clear();
			DataList.Clear();
			ClearStatusList();

			if (ScanJob.IsBusy == false)
			{
				// Both pickers must hold a date; casting an empty SelectedDate throws.
				this.DateFrom = (DateTime)DpDateFrom.SelectedDate;
				this.DateTo = (DateTime)this.DpDateTo.SelectedDate;

				this.CbSelectedStoreIndex = CbCashDesks.SelectedIndex;

				ProgressInnerText.Text = "";
				ProgressControler.Visibility = Visibility.Visible;
				ProgressInnerText.Visibility = Visibility.Visible;

				this.Cursor = Cursors.AppStarting;
				SaveButton.IsEnabled = false;
				StartButton.IsEnabled = false;
				CbCashDesks.IsEnabled = false;
				DpDateFrom.IsEnabled = false;
				DpDateTo.IsEnabled = false;
				ImportButton.IsEnabled = false;
				ExitButton.Focus();

				StopAdding = false;

				Finance.CashDesk Cd = CbCashDesks.SelectedItem as Finance.CashDesk;
				// Without a selected cash desk, the scan falls back to the default store.
				if (Cd != null)
					SelectedStoreId = Cd.StoreId;
				else SelectedStoreId = Finance.EposCfg.GetDefaultStore();
				ClearAuditView();
				AuditFiles.IsEnabled = false;
				ScanJob.RunWorkerAsync();
			}
		}

		private void Click_Help(object Sender, RoutedEventArgs e)
		{
			string HelpFile = Environment.GetGlobalDataDirectory() + "HDB" + "\\\\" + "iprohelp.chm";

			if (Environment.Country.Germany == Environment.GetCountryCode())
				System.Windows.Forms.Help.ShowHelp(null, HelpFile, "Coka_Cockpit.html");

			if (Environment.Country.Germany != Environment.GetCountryCode())
				System.Windows.Forms.Help.ShowHelp(null, HelpFile, "coka_rksv_index.html");
		}

		private void Click_Xps(object Sender, RoutedEventArgs e)
		{
			string Name = null;
			// The reference name comes from the GDPdU or the SAF-T side depending on the country,
			// and is opened in a modal viewer.
			if (Environment.Country.Germany == Environment.GetCountryCode())
				Name = Gdpdu.GetAuditReference(true);

			if (Environment.Country.Germany != Environment.GetCountryCode())
				Name = Saft.GetAuditReference(true);

			PreferenceViewDlg WinPreferenceView = new PreferenceViewDlg(this, Name);
			WinPreferenceView.ShowDialog();
		}

		private void Click_Exit(object Sender, RoutedEventArgs e)
		{
			// Each click stops at most one running job, checked in this order, and the dialog
			// closes only when none is busy.
			if (ScanJob.IsBusy)
			{
				Action ButtonOld = delegate { ExitButton.IsEnabled = false; };
				SizeOf.Dispatcher.BeginInvoke(ButtonOld);

				// The two queued actions run on this dispatcher only after this handler returns,
				// so they happen after the 500 ms sleep, which holds up the UI thread.
				System.Threading.Thread.Sleep(500);

				Action CancelSearch = delegate { ScanJob.CancelAsync(); };
				SizeOf.Dispatcher.BeginInvoke(CancelSearch);

				// ScanCancelled is set at once, before the queued CancelAsync has run.
				ScanCancelled = true;
				return;
			}

			if (CheckCashAccStatusJob.IsBusy == true)
			{
				CheckCashAccStatusJob.CancelAsync();
				return;
			}

			if (CheckAccountStatusJob.IsBusy == true)
			{
				CheckAccountStatusJob.CancelAsync();
				return;
			}

			if (CheckPeriodsStatusJob.IsBusy == true)
			{
				CheckPeriodsStatusJob.CancelAsync();
				return;
			}

			if (CheckBalanceStatusJob.IsBusy == true)
			{
				CheckBalanceStatusJob.CancelAsync();
				return;
			}

			if (CheckTrxItemStatusJob.IsBusy == true)
			{
				CheckTrxItemStatusJob.CancelAsync();
				return;
			}

			// Setting DialogResult closes the dialog and returns false to the caller that showed
			// it.
			this.DialogResult = false;
		}

		private void Click_SaveAs(object Sender, RoutedEventArgs e)
		{
			Microsoft.Win32.SaveFileDialog Dlg = null;

			Dlg = new Microsoft.Win32.SaveFileDialog();

			if (Environment.Country.Germany == Environment.GetCountryCode())
			{
				Dlg.DefaultExt = ".zip";
				Dlg.Filter = "GDPdU (.zip)|*.zip";
			}

			if (Environment.Country.Germany != Environment.GetCountryCode())
			{
				Dlg.DefaultExt = ".zip";
				Dlg.Filter = "SAF-T (.zip)|*.zip";
			}

			
			// The suggested name comes from GetPackageName, so a cash desk must be selected before
			// saving.
			Dlg.FileName = HelperFunctions.TrimPath(GetPackageName(".zip"));
			Dlg.InitialDirectory = System.IO.Path.GetDirectoryName(Environment.GetProgramDirectory());

			Boolean? Result = Dlg.ShowDialog();

			// ExportFile is reset first, so a cancelled dialog leaves no stale target, and SaveJob
			// starts only on OK.
			ExportFile = "";
			if (Result == true)
			{
				ExportFile = Dlg.FileName;

				ProgressInnerText.Text = "";
				ProgressControler.Visibility = Visibility.Visible;
				ProgressInnerText.Visibility = Visibility.Visible;
				// Exit stays disabled during the save until SaveJob_RunWorkerCompleted re-enables
				// it.
				ExitButton.IsEnabled = false;
				SaveButton.IsEnabled = false;
				StartButton.IsEnabled = false;
				CbCashDesks.IsEnabled = false;
				DpDateFrom.IsEnabled = false;
				DpDateTo.IsEnabled = false;

				SaveJob.RunWorkerAsync();
			}
		}

		private void Click_Import(object Sender, RoutedEventArgs e)
		{
			_uiSysnContext = SynchronizationContext.Current;

			Microsoft.Win32.OpenFileDialog Dlg = null;

			// Configure open file dialog box
			Dlg = new Microsoft.Win32.OpenFileDialog();
			Dlg.DefaultExt = ".zip";
			Dlg.Filter = "GDPdU (.zip)|*gdpdu.zip";
			Dlg.FileName = "gdpdu.zip";
			Dlg.InitialDirectory = "";

			// Show open file dialog box
			Boolean? Result = Dlg.ShowDialog();
			if (Result == true && Dlg.FileName != "")
			{
				string FileName = "";
				string Xml = "";
				string Fitplain = "";
				// Open document
				using (Package Zip = Package.Open(Dlg.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
				{
					foreach (PackagePart Part in Zip.GetParts())
					{
						if (Part.ContentType == "text/plain")
						{
							FileName = System.IO.Path.GetFileName(Part.Uri.OriginalString);
							// Each text part is extracted beside the chosen zip, overwriting any
							// file of the same name. If there are several .csv parts, the last one
							// becomes the import file.
							using (System.IO.FileStream Fout = new System.IO.FileStream(System.IO.Path.GetDirectoryName(Dlg.FileName) + "\\" + FileName, System.IO.FileMode.Create))
								HelperFunctions.CopyStream(Part.GetStream(), Fout);

							if (".CSV" == System.IO.Path.GetExtension(FileName).ToUpper())
								Fitplain = FileName;
						}

						if (Part.ContentType == "text/xml")
						{
							string XmlPart = System.IO.Path.GetFileName(Part.Uri.OriginalString);
							// Every XML part is extracted, but only one named index.xml is used
							// for the check below.
							if (XmlPart == "index.xml")
								Xml = XmlPart;
							using (System.IO.FileStream Fout = new System.IO.FileStream(System.IO.Path.GetDirectoryName(Dlg.FileName) + "\\" + XmlPart, System.IO.FileMode.Create))
								HelperFunctions.CopyStream(Part.GetStream(), Fout);
						}
					}
				}

				// If no .csv part was found, this is only the folder path plus a separator, so the
				// File.Exists check below fails.
				ImportFile = System.IO.Path.GetDirectoryName(Dlg.FileName) + "\\" + Fitplain;

				System.Xml.XmlDocument IdeaDoc = new System.Xml.XmlDocument();
				string IdeaFilePath = System.IO.Path.GetDirectoryName(Dlg.FileName) + "\\" + Xml;
				Boolean ValidID = false;
				if (Xml != "")
				{
					// The index file is converted in place before it is loaded, so the version
					// check reads the converted file.
					Gdpdu.ConvertFromIDEA(IdeaFilePath);

					IdeaDoc.Load(IdeaFilePath);
					System.Xml.XmlNode Version = IdeaDoc.SelectSingleNode("DataSet/Version");
					// The import runs only if the DataSet/Version text contains this software's
					// identifier.
					if (Version != null && Version.InnerText != null && Version.InnerText.Contains(Environment.GetSoftwareId()))
						ValidID = true;
				}

				if (System.IO.File.Exists(ImportFile) && ValidID == true)
				{
					ResetStandardControls();
					ProgressInnerText.Text = "";
					ProgressControler.Visibility = Visibility.Visible;
					ProgressInnerText.Visibility = Visibility.Visible;
					this.Cursor = Cursors.AppStarting;
					ExitButton.IsEnabled = false;
					SaveButton.IsEnabled = false;
					StartButton.IsEnabled = false;
					CbCashDesks.IsEnabled = false;
					DpDateFrom.IsEnabled = false;
					DpDateTo.IsEnabled = false;
					ImportButton.IsEnabled = false;
					StopAdding = false;
					HelpButton.Focus();
					ClearAuditView();
					AuditFiles.IsEnabled = false;
					ImportJob.RunWorkerAsync();
				}
				else
				{
					MessageBox.Show(global::wellatra.Translator.GetString("GDPdU_ImportFailed"), global::wellatra.Translator.GetString("GDPdU_Import"), MessageBoxButton.OK, MessageBoxImage.Warning);
					// A rejected import clears ImportFile, but the parts already extracted stay on
					// disk.
					ImportFile = "";
				}
			}
		}
	}
}
