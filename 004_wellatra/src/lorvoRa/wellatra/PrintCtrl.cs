/*
 * Prints plain text through WPF on a background thread. Print saves the text to a uniquely named
 * file in the archive directory's GDPdU folder, packs the settings into a PrintObject and starts
 * an STA thread running PrintJob. It returns true at once, without waiting for the outcome.
 * PrintJob runs one job at a time under a static lock and reads the lines back, deleting the file
 * if asked. It then chooses the queue: the system default for "DefaultPrintQueue", a dialog for an
 * empty name, otherwise a lookup by name. Finally it lays the lines out in a scaled TextBlock and
 * prints it as a visual, showing any printing error in a message box.
 */
namespace lorvoRa.wellatra
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Printing;
  using System.Text;
  using System.Threading;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using System.Xml.Serialization;

  /// <summary>
  /// Offsets and scales apply to PrintDialog's printable area. Each offset is removed from both
  /// sides of the page, and a scale of 1.0 means no scaling.
  /// </summary>
  internal class PrintObject
  {
    public string Printer;
    public string File;
    public string Font;
    public double xOffset = 0.0;
    public double yOffset = 0.0;
    public double xScale = 1.0;
    public double yScale = 1.0;
    public string Job;
    public bool DeleteAfterPrinting = false;
  }

  public class PlainTextPrint
  {
    // Zur Vermeidung von Fehlverhalten bei bedingter Nutzung der XPS Registry
    private static readonly object _locker = new object();

    public static string[] EnumPrintQueries()
    {
      LocalPrintServer localPrintServer = new LocalPrintServer();
      // Getting an array of local and connected printers.
      PrintQueueCollection list = localPrintServer.GetPrintQueues(
        new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
      List<string> resultList = new List<string>();
      foreach(var pq in list)
      {
        resultList.Add(pq.Name);
      }
      return resultList.ToArray();
    }

    public static PrintQueue GetStandardPrinter()
    {
      LocalPrintServer localPrintServer = new LocalPrintServer();
      return LocalPrintServer.GetDefaultPrintQueue();
    }

    // a local or connected queue by the name EnumPrintQueries gives; a connected network queue is not found on the print server by that name
    public static PrintQueue GetPrintQueue(string Name)
    {
      // When no local or connected queue has that name, a PrintQueue for the name is built on the
      // local print server.
      return new LocalPrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }).FirstOrDefault(q => q.Name == Name) ?? new PrintQueue(new PrintServer(), Name);
    }

    public static bool Print(
     string sText,
     string sFont               = "Arial",
     string sDevice             = "DefaultPrintQueue",
     string sJob                = "PrintJob",
     double xOffset             = 0.0,
     double yOffset             = 0.0,
     double xScale              = 1.0,
     double yScale              = 1.0,
     string sFileName           = "$textprint",
     string sExtension          = "tmp",
     bool   bDeleteAfterPrinting = true)
    {

      PrintObject _PrintObj = new PrintObject();
      // No dot is inserted between the name and the extension, so the defaults give a file named
      // $textprinttmp behind the GUID prefix. Saving runs on the calling thread, so a file error
      // reaches the caller; nothing that fails after the thread starts does.
      _PrintObj.File = SavePrintfile(sText, sFileName + sExtension);
      _PrintObj.Font = sFont;
      _PrintObj.DeleteAfterPrinting = bDeleteAfterPrinting;
      _PrintObj.xOffset = xOffset;
      _PrintObj.yOffset = yOffset;
      _PrintObj.xScale = xScale;
      _PrintObj.yScale = yScale;
      _PrintObj.Printer = sDevice;
      _PrintObj.Job = sJob;

      Thread thread = new Thread(new ThreadStart(() => PrintJob(_PrintObj)));
      // WPF objects such as TextBlock and PrintDialog need an STA thread.
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();

      // True only means the job was started; a cancelled dialog or a later print error is not
      // reported here.
      return true;
    }

    /// <summary>
    /// Druckjob erstellen
    /// </summary>
    private static void PrintJob(Object Sender)
    {
      // Threads started by later Print calls wait here until the current job finishes.
      lock (_locker)
      {

        PrintObject printObj = (PrintObject)Sender;

        // Both checks return before the file is read or deleted.
        if (string.IsNullOrEmpty(printObj.File))
        {
          return;
        }

        if (string.IsNullOrEmpty(printObj.Font))
        {
          return;
        }

        string[] lines = System.IO.File.ReadAllLines(printObj.File);

        // The file is deleted before printing, so it is gone even if the dialog is cancelled or
        // printing fails.
        if (printObj.DeleteAfterPrinting)
        {
          System.IO.File.Delete(printObj.File);
        }

        System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();

        bool? dialogResult = true;
        // An empty printer name is the only case that shows the dialog; otherwise dialogResult
        // stays true.
        if (string.IsNullOrEmpty(printObj.Printer))
        {
          dialogResult = printDialog.ShowDialog(); // ruft den Standard-Windows-Dialog auf
          if (dialogResult.HasValue && (dialogResult == true)) { printObj.Printer = printDialog.PrintQueue.Name; }
        }

        if (!dialogResult.HasValue || (dialogResult == false)) { return; }

        try
        {
          TextBlock tBlock = new TextBlock();

          // This sentinel matches the default sDevice of Print.
          if (printObj.Printer == "DefaultPrintQueue")
          {
            printDialog.PrintQueue = GetStandardPrinter();
          }
          else
          {
            printDialog.PrintQueue = GetPrintQueue(printObj.Printer);
          }

          foreach (string line in lines)
          {
            // Every line, the last one included, gets a trailing newline.
            tBlock.Inlines.Add(line + "\n");
          }

          tBlock.Margin = new Thickness(8.0d);
          tBlock.TextWrapping = TextWrapping.Wrap;

          tBlock.FontFamily = new System.Windows.Media.FontFamily(printObj.Font);

          // As a LayoutTransform, the scale is applied during layout, so Measure and Arrange work
          // with the scaled size.
          tBlock.LayoutTransform = new ScaleTransform(printObj.xScale, printObj.yScale);

          // Offsets come off both edges of the page; for example, a printable width of 816 with
          // xOffset 20 leaves 776.
          System.Windows.Size pageSize = new System.Windows.Size(printDialog.PrintableAreaWidth - (2.0d * printObj.xOffset), printDialog.PrintableAreaHeight - (2.0d * printObj.yOffset));
          tBlock.Measure(pageSize);
          tBlock.Arrange(new Rect(printObj.xOffset, printObj.yOffset, pageSize.Width, pageSize.Height));

          string sJob = "Printing";
          if (!(string.IsNullOrEmpty(printObj.Job)))
          {
            sJob = printObj.Job;
          }

          printDialog.PrintVisual(tBlock, sJob);
        }
        catch (Exception ex)
        {
          // The try covers queue choice through PrintVisual only; reading and deleting the file
          // happen outside it. DefaultDesktopOnly shows the box without an owner window from this
          // background thread.
          MessageBoxResult result = MessageBox.Show(ex.Message, global::wellatra.Translator.GetString("HardwareCtrl"), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
        }
      }

    }

    /// <summary>
    /// Drucktext in eine zwischengespeicherte Datei speichern
    /// </summary>
    private static string SavePrintfile(string sText, string sFile)
    {
      // The archive path is joined without a separator, so it has to end in a backslash.
      if (!System.IO.Directory.Exists(Environment.GetArchiveDirectory() + @"GDPdU\"))
      {
        System.IO.Directory.CreateDirectory(Environment.GetArchiveDirectory() + @"GDPdU\");
      }
      // The 32-digit GUID prefix keeps concurrent jobs from sharing a file, and GetFileName drops
      // any directory part of sFile.
      sFile = Environment.GetArchiveDirectory() + @"GDPdU\" + Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(sFile);
      System.IO.File.WriteAllText(sFile, sText);
      return sFile;
    }
  }
}
