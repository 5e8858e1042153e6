/*
 * Dialog that gives a selected cash desk a new cash desk number, with the conversion running on a
 * background worker. The constructor clears the shared error flag, deletes earlier log files,
 * shows the store and cash desk, and fills the target list. Picking a free number enables Scan.
 * Scan asks for confirmation, locks the controls and starts the worker, which calls
 * ConvertCashDeskNo with the chosen number. While the worker runs, the window cannot be closed; on
 * completion only Okay stays enabled.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using wellatra;

namespace lorvoRa.wellatra
{
  public partial class ConvertCidDlg : Window
  {
    readonly private BackgroundWorker ScanJob;
    private List<String> ToEposId = new List<String>();

    private Finance.CashDesk Epos;
    private Finance.EposCfg EposConfig;

    private int SelectedId;

    public ConvertCidDlg(Window Parent, Finance.EposCfg Cfg, Finance.CashDesk SelectedCashDesk)
    {
      this.Owner = Parent;
      this.EposConfig = Cfg;

      // Error manager
      CommonProgressCtrl.Error = false;

      InitializeComponent();
      this.Title = Translator.GetString("CockpitMenuAuditCmdCashDeskReo");
      this.ScanJob = this.FindResource("ScanJob") as BackgroundWorker;

      this.Progress.ActionFile = Environment.GetGlobalDataDirectory() + "$$wklog";
      // The report name carries a timestamp, so each run gets its own log. File.Delete does not
      // throw when the file is absent.
      this.Progress.ReportFile = Environment.GetGlobalDataDirectory() + "$$wklog_cnr_" +
        Environment.GetSortableTimeStampWithHyphen() + ".log";
      System.IO.File.Delete(this.Progress.ActionFile);
      System.IO.File.Delete(this.Progress.ReportFile);

      // Selected cashdesk
      this.Epos = SelectedCashDesk;

      this.TanReoLabel.Text = Translator.GetString("SelectedStore") + ":";
      this.TanReoStore.Text = Environment.GetStore(this.Epos.StoreId).NameWithIdPrefix;
      this.CidReoLabel.Text = Translator.GetString("CashDesk");
      this.CidReoCDesk.Text = this.Epos.CashDeskNameWithIdPrefix();
      this.CidReoText.Text = this.CidReoText.Text + ".";

      // Index and number coincide: index 0 holds the "---" placeholder and index i holds i as
      // three digits. For example, index 42 shows "042", and SelectedIndex is used directly as the
      // new id.
      this.ToEposId.Add("---");
      for (int i = 1; i <= 999; ++i)
      {
        this.ToEposId.Add(String.Format("{0:D3}", i));
      }

      this.ScanButton.IsEnabled = false;
      this.CidReoTo.SelectedIndex = 0;
      this.CidReoTo.ItemsSource = this.ToEposId;
    }

    private void Click_Okay(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      // Complete!
    }

    private void Click_Exit(object sender, RoutedEventArgs e)
    {
      // The worker cannot be cancelled, so while it runs Exit only shows a notice and keeps the
      // dialog open.
      if (ScanJob.IsBusy)
      {
        MessageBox.Show(this, Translator.GetString("CancellationNotSupported"),
          Translator.GetString("Cockpit"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        return;
      }
      DialogResult = false;
    }

    private void Click_Scan(object sender, RoutedEventArgs e)
    {
      if (MessageBox.Show(this, String.Format(Translator.GetString("CidConfirmation"), System.Environment.NewLine), Environment.CockpitTitle(),
        MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) != MessageBoxResult.Yes)
      {
        return;
      }

      // Okay
      this.OkayButton.IsEnabled = false;

      // Exit
      this.ExitButton.IsEnabled = true;
      this.ExitButton.Focus();

      // Scan
      this.ScanButton.IsEnabled = false;

      // Progress
      this.Progress.SetIndeterminate(true);

      // Cashdesk Id's
      this.SelectedId = this.CidReoTo.SelectedIndex;
      this.CidReoTo.IsEnabled = false;

      // SelectedId is copied on the UI thread before the worker starts because DoWork runs on
      // another thread and cannot read the combo box.
      this.ScanJob.RunWorkerAsync();
    }

    private void ConvertCidDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (ScanJob.IsBusy)
      {
        // Cancelling Closing also blocks the title-bar close while the worker is busy.
        e.Cancel = true;
        return;
      }
    }

    private void ScanJob_DoWork(object Sender, DoWorkEventArgs e)
    {
      Environment.EventLog.Information("Starting reorganization of cash desk number...");
      // A false result only sets the shared error flag; the log message below is written either
      // way.
      if (!Finance.EposCfg.ConvertCashDeskNo(this.Epos.StoreId, this.Epos.Id, this.SelectedId, Progress.ActionFile, Progress.ReportFile))
      {
        CommonProgressCtrl.Error = true;
      }
      Environment.EventLog.Information("Reorganization of cash desk number completed: " + this.Progress.ReportFile);
    }

    private void ScanJob_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
    {
      this.OkayButton.IsEnabled = true;
      this.OkayButton.Focus();

      this.ExitButton.IsEnabled = false;
      this.ScanButton.IsEnabled = false;
      this.LogFile.Text = Translator.GetString("GlobalDataLogfile") + ": " +
        System.IO.Path.GetFileName(this.Progress.ReportFile);
    }

    private void CidSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Scan is enabled only for a real number that CashDeskIdExist reports as unused. The
      // placeholder at index 0, or no selection at -1, keeps it disabled.
      if (this.CidReoTo.SelectedIndex <= 0)
      {
        this.ScanButton.IsEnabled = false;
        return;
      }
      if (this.EposConfig.CashDeskIdExist(this.CidReoTo.SelectedIndex))
      {
        this.ScanButton.IsEnabled = false;
        return;
      }

      this.ScanButton.IsEnabled = true;
    }
  }
}
