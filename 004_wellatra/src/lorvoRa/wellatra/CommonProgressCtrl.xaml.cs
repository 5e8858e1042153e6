using System.ComponentModel;
using System.IO;
using System.Windows.Controls;

namespace lorvoRa.wellatra
{
  /// <summary>
  /// Interaction logic for CommonProgressCtrl.xaml
  /// </summary>
  public partial class CommonProgressCtrl : UserControl
  {
    BackgroundWorker IsolatedWorker = null;
    /// <summary>
    /// Static, so one value is shared by every instance: setting it ends each control's polling
    /// loop and turns each bar red on completion.
    /// </summary>
    public static bool Error = false;
    public CommonProgressCtrl()
    {
      InitializeComponent();

      // Take the background worker declared in the resources and start it
      IsolatedWorker = this.FindResource("IsolatedWorker") as BackgroundWorker;
      IsolatedWorker.RunWorkerAsync();
    }
    public string ReportFile { get; set; }
    public string ActionFile { get; set; }
    /// <summary>
    /// Passing true, the default, switches the bar to its indeterminate animation, and the text is
    /// cleared either way.
    /// </summary>
    public void SetIndeterminate(bool Determinate = true)
    {
      IsolatedProgessCtrl.IsIndeterminate = Determinate;
      IsolatedProgessText.Text = "";
    }
    /// <summary>
    /// On worker thread so do our thing!
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="e"></param>
    private void IsolatedWorker_DoWork(object Sender, DoWorkEventArgs e)
    {
      // If the report already exists, nothing is reported and completion goes straight to the 100%
      // display.
      if (File.Exists(ReportFile))
      {
        return;
      }
      do
      {
        if (!File.Exists(ActionFile))
        {
          IsolatedWorker.ReportProgress(0, "");
        }
        else
        {
          FileInfo F = new FileInfo(ActionFile);
          // The action file's size in bytes fills the first placeholder of the translated text.
          IsolatedWorker.ReportProgress(0, string.Format(global::wellatra.Translator.GetString("ProcessedItems"), F.Length));
        }
        // Polls every 500 ms and always reports at least once until the report file appears or
        // Error is set.
        System.Threading.Thread.Sleep(500);
      } while (!File.Exists(ReportFile) && !Error);
    }
    /// <summary>
    /// Called from.... the "Completed" UI thread
    /// </summary>
    private void Completed()
    {
      // On error the bar turns red and the last reported text stays.
      if (Error)
      {
        IsolatedProgessCtrl.IsIndeterminate = false;
        IsolatedProgessCtrl.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
      }
      else
      {
        IsolatedProgessCtrl.IsIndeterminate = false;
        IsolatedProgessCtrl.Minimum = 0.0;
        IsolatedProgessCtrl.Maximum = 100.0;
        IsolatedProgessCtrl.Value = 100.0;
        IsolatedProgessText.Text = "100%";
      }
    }
    /// <summary>
    /// Called from.... the "Completed" thread
    /// OnWork is complete, update the progress display
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="e"></param>
    private void IsolatedWorker_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
    {
      Completed();
    }
    /// <summary>
    /// Called from .... the "ProgressChanged" thread
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="e"></param>
    private void IsolatedWorker_ProgressChanged(object Sender, ProgressChangedEventArgs e)
    {
      //Check to see if the UI thread will allow us to access it
      if (IsolatedProgessCtrl.Dispatcher.CheckAccess())
      {
        //Now that the check is out of the way, use the Progress value to
        //set the UI's control value
        IsolatedProgessText.Text = e.UserState as string;
      }
    }
  }
}
