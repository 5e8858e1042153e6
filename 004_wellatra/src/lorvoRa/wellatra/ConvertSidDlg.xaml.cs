/*
 * Runs one of two long operations for the selected cash desk's store, a resign or a repair, after
 * a Yes/No confirmation. Each operation runs on its own BackgroundWorker taken from the window's
 * resources. Each work handler creates an Rksv instance and writes the shared ReportFile field
 * through an out parameter. The completion handler then shows that file's name. While either
 * worker is busy, Exit only shows a message and window closing is cancelled. After completion,
 * Okay is enabled to close the dialog with a true result.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using wellatra;

namespace lorvoRa.wellatra
{
  public partial class ConvertSidDlg : Window
  {
    /// <summary>
    /// Set once in the constructor from the window resources; it is null if the resource is not a
    /// BackgroundWorker.
    /// </summary>
    private readonly BackgroundWorker ResignJob;
    private readonly BackgroundWorker RepairJob;
    private Finance.CashDesk Epos;
    /// <summary>
    /// Written on the worker thread by Resign or Repair and read by the completion handlers, which
    /// run only after DoWork has returned.
    /// </summary>
    string ReportFile;
    /// <summary>
    /// A copy of the checkbox state taken on the UI thread, so that DoWork never touches the WPF
    /// control from the background thread.
    /// </summary>
    bool ResignFromStartReceipt;

    public ConvertSidDlg(Window Parent, Finance.CashDesk SelectedCashDesk)
    {
      Owner = Parent;
      InitializeComponent();
      Title = Translator.GetString("CockpitMenuAuditCmdResign");
      ResignJob = FindResource("ResignJob") as BackgroundWorker;
      RepairJob = FindResource("RepairJob") as BackgroundWorker;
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
      // Germany gets the GoBD caption and every other country code gets the RkSv caption; the Scan
      // and Repair handlers repeat this choice.
      if (Environment.Country.Germany != Environment.GetCountryCode())
        Caption = Translator.GetString("RkSv_Cockpit");

      // Neither worker can be cancelled, so Exit only informs the user while one of them runs.
      if (ResignJob.IsBusy || RepairJob.IsBusy)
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
        string.Format(Translator.GetString("SidConfirmationResign"), System.Environment.NewLine),
        Caption,
        MessageBoxButton.YesNo,
        MessageBoxImage.Warning,
        MessageBoxResult.No);

      if (Dialog != MessageBoxResult.Yes)
        return;

      // Disabling Scan and Tool before starting keeps RunWorkerAsync from being called again on a
      // busy worker, which would throw.
      OkayButton.IsEnabled = false;
      ToolButton.IsEnabled = false;
      ExitButton.IsEnabled = true;
      ExitButton.Focus();
      ScanButton.IsEnabled = false;
      // IsChecked is a nullable bool, so Value throws if the checkbox is ever in the indeterminate
      // state.
      ResignFromStartReceipt = FromStartReceipt.IsChecked.Value;
      FromStartReceipt.IsEnabled = false;

      ResignJob.RunWorkerAsync();
    }

    private void Click_Repair(object sender, RoutedEventArgs e)
    {
      string Caption = Translator.GetString("GoBD_Cockpit");
      if (Environment.Country.Germany != Environment.GetCountryCode())
        Caption = Translator.GetString("RkSv_Cockpit");

      var Dialog = MessageBox.Show(
        this,
        string.Format(Translator.GetString("SidConfirmationRepair"), System.Environment.NewLine),
        Caption,
        MessageBoxButton.YesNo,
        MessageBoxImage.Warning,
        MessageBoxResult.No);

      if (Dialog != MessageBoxResult.Yes)
        return;

      OkayButton.IsEnabled = false;
      ScanButton.IsEnabled = false;
      ExitButton.IsEnabled = true;
      ExitButton.Focus();
      ToolButton.IsEnabled = false;

      RepairJob.RunWorkerAsync();
    }

    private void ConvertSlgDlg_Closing(object sender, CancelEventArgs e)
    {
      // Blocks every way of closing the window, including the title-bar button, while a job runs.
      if (true == ResignJob.IsBusy ||
          true == RepairJob.IsBusy)
      {
        e.Cancel = true;
        return;
      }
    }

    private void ResignJob_DoWork(object Sender, DoWorkEventArgs e)
    {
      Rksv TseLog = new Rksv();
      // The worker is passed on, and the report path comes back through the out parameter into the
      // shared field.
      TseLog.Resign(out ReportFile, Epos.StoreId, ResignFromStartReceipt, ResignJob);
    }

    private void RepairJob_DoWork(object Sender, DoWorkEventArgs e)
    {
      Rksv TseLog = new Rksv();
      TseLog.Repair(out ReportFile, Epos.StoreId, RepairJob);
    }

    private void ResignJob_ProgressChanged(object Sender, ProgressChangedEventArgs e)
    {
      // BackgroundWorker raises ProgressChanged on the UI thread, so the progress bar can be set
      // directly here.
      Progress.Value = e.ProgressPercentage;
    }

    private void RepairJob_ProgressChanged(object Sender, ProgressChangedEventArgs e)
    {
      Progress.Value = e.ProgressPercentage;
    }

    private void ResignJob_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
    {
      OkayButton.IsEnabled = true;
      OkayButton.Focus();
      ExitButton.IsEnabled = false;
      ScanButton.IsEnabled = false;
      ToolButton.IsEnabled = false;
      // Only the file name is shown, and the directory part is dropped.
      LogFile.Text = Translator.GetString("GlobalDataLogfile") + ": " + Path.GetFileName(ReportFile);
    }

    private void RepairJob_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
    {
      OkayButton.IsEnabled = true;
      OkayButton.Focus();
      ExitButton.IsEnabled = false;
      ToolButton.IsEnabled = false;
      ScanButton.IsEnabled = false;
      LogFile.Text = Translator.GetString("GlobalDataLogfile") + ": " + Path.GetFileName(ReportFile);
    }
  }
}
