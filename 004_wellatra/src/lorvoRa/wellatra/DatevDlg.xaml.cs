/*
 * Edits the DATEV export settings that live in the chart of accounts returned by the export
 * controller, and wraps postings for the export status list. Global options (check boxes, start
 * date, export folder) are written through as soon as they change. Per-desk values are loaded when
 * the cash desk selection changes, and the outgoing desk's text fields are written back first;
 * LastStoreId and LastCashDeskId record which desk's values are on screen. Closing is blocked
 * until OK (store, then Update) or Exit (Undo) detaches the Closing handler. ExportDataItem turns
 * a posting plus a balance-check flag into a status that drives its description and IsBlocked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using lorvoRa.welritra;
using lorvoRa.wellatra.Finance;
using static lorvoRa.wellatra.Finance.Account;
using Microsoft.Win32;

namespace lorvoRa.wellatra
{
    /// <summary>
    /// Interaktionslogik für DatevDlg.xaml
    /// </summary>

    public partial class DatevDlg : Window
    {
        /// <summary>
        /// Every setting is read and written through this controller's GetChartOfAccounts() result.
        /// </summary>
        ExportCtrl MyExportCtrl;
        /// <summary>
        /// Bound as the combo box source, so the SelectedIndex passed to the constructor must be a
        /// valid index here.
        /// </summary>
        List<CashDesk> CashDesks;
        CashDesk SelectedCashDesk;

        /// <summary>
        /// Store and desk id whose values the text fields currently show; -1 means none, and
        /// StoreLocalPreferencesIfPossible then writes nothing.
        /// </summary>
        int LastStoreId = -1;
        int LastCashDeskId = -1;

        /// <summary>
        /// SelectedIndex must lie inside the list from VirtualizeEposCfg, or the CashDesks lookup
        /// at the end of the constructor throws.
        /// </summary>
        public DatevDlg(Window hWnd, ExportCtrl ExportController, int SelectedIndex)
        {
            // The date pickers follow the translator's UI culture for their formatting.
            this.Language = XmlLanguage.GetLanguage(global::wellatra.Translator.rUICulture);
            
            MyExportCtrl = ExportController;

            InitializeComponent();
            // From here on every close attempt is cancelled until Click_Okay or Click_Exit removes
            // this handler.
            Closing += DatevDlg_Closing;


            MyExportCtrl = ExportController;

            Owner = hWnd;
            DateTime Hlp = ExportController.GetChartOfAccounts().GetExportStartDate(Interface.DATEV);
            // Rebuilding from year, month and day drops any time-of-day part of the stored start
            // date.
            StartDatePicker.SelectedDate = new DateTime(Hlp.Year, Hlp.Month, Hlp.Day);

            // The fiscal-year picker stays empty until a desk's value is loaded.
            FYDatePicker.SelectedDate = null;

            CashDesks = MyExportCtrl.VirtualizeEposCfg(false, 55);

            CbCashDesks.ItemsSource = CashDesks;
            CbCashDesks.SelectedIndex = SelectedIndex;

            RefNoTransit.IsChecked = MyExportCtrl.GetChartOfAccounts().GenerateRefNoForAutomaticFinalPostings(Interface.DATEV);
            RefNoExpense.IsChecked = MyExportCtrl.GetChartOfAccounts().GenerateRefNoForExpensesAndVoucher(Interface.DATEV);
            InvoiceNo.IsChecked = MyExportCtrl.GetChartOfAccounts().WithExportInvoiceNo(Interface.DATEV);
            AsZipFile.IsChecked = MyExportCtrl.GetChartOfAccounts().IsZippedExport(Interface.DATEV);
            DoSubfolder.IsChecked = MyExportCtrl.GetChartOfAccounts().WithExportSubfolder(Interface.DATEV);
            WithTotals.IsChecked = MyExportCtrl.GetChartOfAccounts().WithExportTotals(Interface.DATEV);
            // The parameterless Culture call reads the flag; ClickDecimalSymbol writes it back
            // through the overload that takes a bool.
            DecimalSymbol.IsChecked = MyExportCtrl.GetChartOfAccounts().Culture(Interface.DATEV);
            AddressExpor.IsChecked = MyExportCtrl.GetChartOfAccounts().ExportCustomerAddress(Interface.DATEV);

            // The desk selected at open is tracked, so the first desk switch or OK stores its
            // fields.
            LastStoreId = CashDesks[SelectedIndex].StoreId;
            LastCashDeskId = CashDesks[SelectedIndex].Id;



        }

        /// <summary>
        /// Only the folder of the chosen file is kept, with a trailing backslash; for example
        /// "X:\Out\file.csv" is saved as "X:\Out\", and the file name is discarded.
        /// </summary>
        private void ClickExportFolder(object sender, RoutedEventArgs e)
        {

            SaveFileDialog saveFileDialog = null;
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = ".csv";
            saveFileDialog.Filter = "EXTF (.csv)|*.csv";
            saveFileDialog.FileName = "MyDatev_Export.csv";

            // Because the stored path ends in a backslash, GetDirectoryName returns that folder
            // itself; if the folder does not exist, the dialog opens at its default location.
            string dir = System.IO.Path.GetDirectoryName(MyExportCtrl.GetChartOfAccounts().GetExportPath(Interface.DATEV));

            if (System.IO.Directory.Exists(dir))
            {
                saveFileDialog.InitialDirectory = dir;
            }
            else saveFileDialog.InitialDirectory = "";

            if (saveFileDialog.ShowDialog() == true)
            {
                MyExportCtrl.GetChartOfAccounts().SetExportPath(System.IO.Path.GetDirectoryName(saveFileDialog.FileName) + "\\", Interface.DATEV);
            }
        }

        /// <summary>
        /// The start date is written as soon as the picker changes; clearing the picker leaves the
        /// stored date unchanged.
        /// </summary>
        private void StartDate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (StartDatePicker.SelectedDate.HasValue)
            {
                MyExportCtrl.GetChartOfAccounts().SetExportStartDate(StartDatePicker.SelectedDate.Value, Interface.DATEV);
            }
        }
        /// <summary>
        /// The handler must be removed before Close, or DatevDlg_Closing would cancel it; the
        /// current desk's fields are stored before Update, and the store result is not checked.
        /// </summary>
        private void Click_Okay(object Sender, RoutedEventArgs e)
        {
            Closing -= DatevDlg_Closing;

            StoreLocalPreferencesIfPossible();
            MyExportCtrl.GetChartOfAccounts().Update();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Calls Undo instead of Update, and the text fields of the desk on screen are not stored.
        /// </summary>
        private void Click_Exit(object Sender, RoutedEventArgs e)
        {
            Closing -= DatevDlg_Closing;
            MyExportCtrl.GetChartOfAccounts().Undo();
            DialogResult = false;
            Close();
        }

        private void Click_Help(object Sender, RoutedEventArgs e)
        {
            string filename = Environment.GetGlobalDataDirectory() + @"HDB\\iprohelp.chm";
            System.Windows.Forms.Help.ShowHelp(null, filename, @"Coka_DATEV-Export_2017.html#Einstellungen");
        }

        /// <summary>
        /// While attached, this cancels every close attempt, including the window's own close
        /// button.
        /// </summary>
        private void DatevDlg_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }
        /// <summary>
        /// Writes the on-screen fields for the tracked desk and returns true only if both
        /// consultant and client numbers are non-empty; the values are written even when it returns
        /// false.
        /// </summary>
        private bool StoreLocalPreferencesIfPossible()
        {
            if (0 <= LastStoreId && 0 <= LastCashDeskId)
            {
                MyExportCtrl.GetChartOfAccounts().SetExportConsultantId(LastStoreId, LastCashDeskId, ConsultantNo.Text, Interface.DATEV);
                MyExportCtrl.GetChartOfAccounts().SetExportClientId(LastStoreId, LastCashDeskId, ClientNo.Text, Interface.DATEV);
                MyExportCtrl.GetChartOfAccounts().SetExportCostCentreId(LastStoreId, LastCashDeskId, 1, CostCentre1.Text, Interface.DATEV);
                MyExportCtrl.GetChartOfAccounts().SetExportCostCentreId(LastStoreId, LastCashDeskId, 2, CostCentre2.Text, Interface.DATEV);
                MyExportCtrl.GetChartOfAccounts().SetExportVATId(LastStoreId, LastCashDeskId, VATNo.Text, Interface.DATEV);
                // An empty picker leaves the desk's stored fiscal-year start untouched.
                if (FYDatePicker.SelectedDate.HasValue)
                {
                    MyExportCtrl.GetChartOfAccounts().SetFirstDayOfFiscalYear(LastStoreId, LastCashDeskId, FYDatePicker.SelectedDate.Value, Interface.DATEV);
                }

                if (string.IsNullOrEmpty(ConsultantNo.Text) || string.IsNullOrEmpty(ClientNo.Text))
                {
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Order matters: the outgoing desk is stored through the Last ids before its text boxes
        /// are overwritten, and the ids move to the new desk only after loading; otherwise unsaved
        /// edits would be lost or written to the wrong desk. A desk must be selected, because the
        /// values are read through SelectedItem.
        /// </summary>
        private void CashDesk_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StoreLocalPreferencesIfPossible();
            CashDesk SelectedCashDesk = CbCashDesks.SelectedItem as CashDesk;
            ConsultantNo.Text = MyExportCtrl.GetChartOfAccounts().GetExportConsultantId(SelectedCashDesk.StoreId, SelectedCashDesk.Id, Interface.DATEV);
            ClientNo.Text = MyExportCtrl.GetChartOfAccounts().GetExportClientId(SelectedCashDesk.StoreId, SelectedCashDesk.Id, Interface.DATEV);
            CostCentre1.Text = MyExportCtrl.GetChartOfAccounts().GetExportCostCentreId(SelectedCashDesk.StoreId, SelectedCashDesk.Id, 1, Interface.DATEV);
            CostCentre2.Text = MyExportCtrl.GetChartOfAccounts().GetExportCostCentreId(SelectedCashDesk.StoreId, SelectedCashDesk.Id, 2, Interface.DATEV);
            VATNo.Text = MyExportCtrl.GetChartOfAccounts().GetExportVATId(SelectedCashDesk.StoreId, SelectedCashDesk.Id, Interface.DATEV);


            FYDatePicker.SelectedDate = MyExportCtrl.GetChartOfAccounts().GetFirstDayOfFiscalYear(SelectedCashDesk.StoreId, SelectedCashDesk.Id, Interface.DATEV);

            LastStoreId = SelectedCashDesk.StoreId;
            LastCashDeskId = SelectedCashDesk.Id;
        }

        /// <summary>
        /// Writes the fiscal-year start directly for the selected desk, but only at combo index 1
        /// or higher; the entry at index 0 gets its value only through
        /// StoreLocalPreferencesIfPossible.
        /// </summary>
        private void FiscalYearDate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CashDesk SelectedCashDesk = CbCashDesks.SelectedItem as CashDesk;
            if (1 <= CbCashDesks.SelectedIndex && FYDatePicker.SelectedDate.HasValue)
            {
                MyExportCtrl.GetChartOfAccounts().SetFirstDayOfFiscalYear(SelectedCashDesk.StoreId, SelectedCashDesk.Id, FYDatePicker.SelectedDate.Value, Interface.DATEV);
            }

        }

        /// <summary>
        /// Greys out the per-desk fields, fills them with the translated placeholder, and resets
        /// the Last ids to -1 so the placeholder text is never stored for a desk.
        /// </summary>
        private void DisableTextLines()
        {
            ConsultantNo.IsEnabled = false;
            ConsultantNo.Text = global::wellatra.Translator.GetString("Textline");

            ClientNo.IsEnabled = false;
            ClientNo.Text = global::wellatra.Translator.GetString("Textline");

            CostCentre1.IsEnabled = false;
            CostCentre1.Text = global::wellatra.Translator.GetString("Textline");

            CostCentre2.IsEnabled = false;
            CostCentre2.Text = global::wellatra.Translator.GetString("Textline");

            VATNo.IsEnabled = false;
            VATNo.Text = global::wellatra.Translator.GetString("Textline");

            FYDatePicker.IsEnabled = false;
            FYDatePicker.SelectedDate = null;

            LastStoreId = -1;
            LastCashDeskId = -1;
        }


        /// <summary>
        /// Does not restore text or the Last ids; those come back only when
        /// CashDesk_SelectionChanged runs.
        /// </summary>
        private void EnableTextLines()
        {
            ConsultantNo.IsEnabled = true;
            ClientNo.IsEnabled = true;
            CostCentre1.IsEnabled = true;
            CostCentre2.IsEnabled = true;
            VATNo.IsEnabled = true;
            FYDatePicker.IsEnabled = true;

        }

        /// <summary>
        /// Each check box handler writes its new state at once; the (bool) cast expects IsChecked
        /// to be true or false, not null.
        /// </summary>
        private void ClickRefNoTransit(object sender, RoutedEventArgs e)
        {
            MyExportCtrl.GetChartOfAccounts().SetGenerateRefNoForAutomaticFinalPostings((bool)RefNoTransit.IsChecked, Interface.DATEV);
        }

        private void ClickRefNoExpense(object sender, RoutedEventArgs e)
        {
            MyExportCtrl.GetChartOfAccounts().SetGenerateRefNoForExpensesAndVoucher((bool)RefNoExpense.IsChecked, Interface.DATEV);
        }

        private void ClickAsZipFile(object sender, RoutedEventArgs e)
        {
            MyExportCtrl.GetChartOfAccounts().DoZippedExport((bool)AsZipFile.IsChecked, Interface.DATEV);
        }

        private void ClickDoSubfolder(object sender, RoutedEventArgs e)
        {
            MyExportCtrl.GetChartOfAccounts().DoExportSubfolder((bool)DoSubfolder.IsChecked, Interface.DATEV);
        }

        private void ClickInvoiceNo(object sender, RoutedEventArgs e)
        {
            MyExportCtrl.GetChartOfAccounts().DoExportInvoiceNo((bool)InvoiceNo.IsChecked, Interface.DATEV);
        }

        private void ClickWithTotals(object sender, RoutedEventArgs e)
        {
            // The bool overload writes the flag that the parameterless WithExportTotals reads in
            // the constructor.
            MyExportCtrl.GetChartOfAccounts().WithExportTotals((bool)WithTotals.IsChecked, Interface.DATEV);
        }

        private void ClickDecimalSymbol(object sender, RoutedEventArgs e)
        {
            MyExportCtrl.GetChartOfAccounts().Culture((bool)DecimalSymbol.IsChecked, Interface.DATEV);
        }

        private void AddressExpor_Click(object sender, RoutedEventArgs e)
        {
            MyExportCtrl.GetChartOfAccounts().DoExportCustomerAddress((bool)AddressExpor.IsChecked, Interface.DATEV);
        }

    }

    public class ExportDataItem
    {
        /// <summary>
        /// Only Unchecked, Ok and CheckSumFailed are set by the constructor; BalanceMissing and
        /// OutOfDateBalance can be set only through CheckedStatus.
        /// </summary>
        public enum Status { Unchecked, Ok, CheckSumFailed, BalanceMissing, OutOfDateBalance };

        /// <summary>
        /// A checked balance gives Ok; otherwise a non-zero BalanceId gives CheckSumFailed, and a
        /// zero BalanceId leaves Unchecked.
        /// </summary>
        public ExportDataItem(Finance.Transaction Posting, UInt64 AccountingPeriod, bool isCheckedBalance)
        {

            TimeStamp = Posting.GetTransactionDate();
            StoreId = Posting.GetStoreId();
            CashDeskId = Posting.GetCashDeskId();

            PostingId = Posting.GetId();
            Period = AccountingPeriod;

            BalanceId = Posting.GetBalanceId();
            CheckDigit = Posting.GetCheckDigit();

            CheckedStatus = Status.Unchecked;
            if (isCheckedBalance)
            {
                CheckedStatus = Status.Ok;
            }
            else
            {
                if (0 != BalanceId)
                {
                    CheckedStatus = Status.CheckSumFailed;
                }
            }


        }


        public DateTime TimeStamp { get; set; }

        public int StoreId { get; set; }
        public int CashDeskId { get; set; }
        /// <summary>
        /// Pads each id to three digits; store 7 with desk 12 gives "007/012".
        /// </summary>
        public string CashDeskName { get { return string.Format("{0:D03}/{1:D03}", StoreId, CashDeskId); } }

        public UInt64 PostingId { get; set; }
        public UInt64 Period { get; set; }

        public UInt64 BalanceId { get; set; }
        public int CheckDigit { get; set; }

        public Status CheckedStatus { get; set; }

        /// <summary>
        /// Unchecked falls to the default branch and shows an empty string.
        /// </summary>
        public string ExportStatusDescription
        {
            get
            {

                switch (CheckedStatus)
                {
                    case Status.Ok:
                        return global::wellatra.Translator.GetString("ExportStatusSuccessfully");
                    case Status.CheckSumFailed:
                        return global::wellatra.Translator.GetString("ExportStatusCouldnotVerified");
                    case Status.BalanceMissing:
                        return global::wellatra.Translator.GetString("ExportStatusMissingFinalBalance");
                    case Status.OutOfDateBalance:
                        return global::wellatra.Translator.GetString("ExportStatusOutOfDateFinalBalance");
                    default:
                        return "";
                }



            }
        }

        public bool IsBalance()
        {
            if (0 != BalanceId)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Blocks only CheckSumFailed and BalanceMissing; Unchecked, Ok and OutOfDateBalance pass.
        /// </summary>
        public bool IsBlocked()
        {
            if (
                (Status.Unchecked != CheckedStatus)
                && (Status.Ok != CheckedStatus)
                && (Status.OutOfDateBalance != CheckedStatus)
                )
            {
                return true;
            }
            else
                return false;

        }


    }





}
