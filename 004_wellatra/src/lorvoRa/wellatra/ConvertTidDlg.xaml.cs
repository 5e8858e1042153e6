/*
 * Runs a transaction-number conversion for the selected store on one BackgroundWorker, after a
 * Yes/No confirmation. The constructor sets up an action file and a timestamped report file in the
 * global data directory and deletes any old copies. While the job runs the progress control is
 * indeterminate, and Exit and closing are refused. A failed conversion is not raised as an
 * exception; it sets the shared CommonProgressCtrl.Error flag, which the constructor resets to
 * false for each new dialog.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Diagnostics;
using wellatra;

namespace lorvoRa.wellatra
{
  public partial class ConvertTidDlg : Window
  {
    private readonly BackgroundWorker ScanJob;
    private Finance.CashDesk Epos;

    public ConvertTidDlg(Window Parent, Finance.CashDesk SelectedCashDesk)
    {
      Owner = Parent;
      // Reset before InitializeComponent so the progress control does not start with a failure
      // state left over from an earlier run.
      CommonProgressCtrl.Error = false;
      InitializeComponent();
      Title = Translator.GetString("CockpitMenuAuditCmdTanReo");
      ScanJob = FindResource("ScanJob") as BackgroundWorker;
      Progress.ActionFile = Environment.GetGlobalDataDirectory() + "$$wklog";
      // The sortable timestamp gives each run its own report log, while the action file name is
      // fixed and reused.
      Progress.ReportFile = Environment.GetGlobalDataDirectory() + "$$wklog_vnr_" + Environment.GetSortableTimeStampWithHyphen() + ".log";
      // File.Delete does not throw when the file is absent, so a first run with no leftovers still
      // works.
      File.Delete(Progress.ActionFile);
      File.Delete(Progress.ReportFile);
      Epos = SelectedCashDesk;
      TanReoLabel.Text = Translator.GetString("SelectedStore") + ":";
      TanReoStore.Text = Environment.GetStore(Epos.StoreId).NameWithIdPrefix;
    }

    private void Click_Okay(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
    }

    private void Click_Exit(object sender, RoutedEventArgs e)
    {
      string Caption = Translator.GetString("GoBD_Cockpit");
      if (Environment.Country.Germany != Environment.GetCountryCode())
        Caption = Translator.GetString("RkSv_Cockpit");

      if (ScanJob.IsBusy)
      {
        MessageBox.Show(
          this,
          Translator.GetString("CancellationNotSupported"),
          Caption,
          MessageBoxButton.OK,
          MessageBoxImage.Information);
        return;
      }

      DialogResult = false;
    }

    private void Click_Scan(object sender, RoutedEventArgs e)
    {
      string Caption = Translator.GetString("GoBD_Cockpit");
      if (Environment.Country.Germany != Environment.GetCountryCode())
        Caption = Translator.GetString("RkSv_Cockpit");

      var Dialog = MessageBox.Show(
        this,
        string.Format(Translator.GetString("TidConfirmation"), System.Environment.NewLine),
        Caption,
        MessageBoxButton.YesNo,
        MessageBoxImage.Warning,
        MessageBoxResult.No);

      if (Dialog != MessageBoxResult.Yes)
        return;

      OkayButton.IsEnabled = false;
      ExitButton.IsEnabled = true;
      ExitButton.Focus();
      ScanButton.IsEnabled = false;
      // No ProgressChanged handler exists here, so the bar only shows activity and not a
      // percentage.
      Progress.SetIndeterminate(true);
      ScanJob.RunWorkerAsync();
    }

    private void ConvertTidDlg_Closing(object sender, CancelEventArgs e)
    {
      if (true == ScanJob.IsBusy)
      {
        e.Cancel = true;
        return;
      }
    }

    private void ScanJob_DoWork(object Sender, DoWorkEventArgs e)
    {
      Environment.EventLog.Information("Starting repair of transaction numbers...");
      // A false return marks the run as failed through the shared flag; the report file is still
      // logged and shown afterwards.
      if (!Finance.EposCfg.ConvertTransactionNo(Epos.StoreId, Progress.ActionFile, Progress.ReportFile))
        CommonProgressCtrl.Error = true;
      Environment.EventLog.Information("Repair of transaction numbers completed: " + Progress.ReportFile);
    }

    private void ScanJob_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
    {
      OkayButton.IsEnabled = true;
      OkayButton.Focus();
      ExitButton.IsEnabled = false;
      ScanButton.IsEnabled = false;
      // The log name comes from the path fixed in the constructor, not from anything the job
      // returns.
      LogFile.Text = Translator.GetString("GlobalDataLogfile") + ": " + Path.GetFileName(Progress.ReportFile);
    }
  }
}
