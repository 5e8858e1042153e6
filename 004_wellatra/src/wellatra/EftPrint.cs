/*
 * Prints receipt data as plain text on a Windows print queue. PrintReceipt writes the raw bytes to
 * a file in the archive's Receipt folder. It joins that path and the wanted printer into one
 * "path@printer" string and hands it to PrintJob on a new STA thread, so the caller returns at
 * once. PrintJob runs one job at a time under a shared lock. It reads the file back line by line
 * and matches the printer name against the queues EnumPrintQueries reports, falling back to a
 * prefix match and then a print dialog. It then prints the lines as a monospaced WPF text block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using lorvoRa.welritra;
using lorvoRa.bradelor;
using lorvoRa.wellatra;

namespace wellatra
{
    public class EftPrint
    {
        /// <summary>
        /// Shared by every PrintJob call so that receipts started on separate threads print one
        /// after another.
        /// </summary>
        static readonly object _locker = new object();

        /// <summary>
        /// Returns the names of local and connected queues on this machine's print server; the
        /// array is empty, not null, when there are none.
        /// </summary>
        public static string[] EnumPrintQueries()
        {
            LocalPrintServer printServer = new LocalPrintServer();
            var queues = printServer.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
            var query = new List<string>();
            foreach (PrintQueue queue in queues)
            {
                query.Add(queue.Name);
            }

            return query.ToArray();
        }

        public static bool PrintReceipt(byte[] pCmd, string sDevice)
        {
            // The saved file's full path and the device name are joined by '@'; PrintJob splits
            // them again at the first '@'.
            string sFile = SavePrintfile(pCmd, lorvoRa.bradelor.Environment.GetTextSortableTicks() + ".eft") + "@" + sDevice;
            Thread ShowDialogThread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    PrintJob(sFile);
                }
                catch (Exception ex)
                {
                    lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("Printing {0} failed: {1}", sFile, ex.Message));
                }
            }));
            // WPF print dialogs and visuals need a single-threaded apartment thread.
            ShowDialogThread.SetApartmentState(ApartmentState.STA);
            ShowDialogThread.Start();
            // True only means the job was started; failures on the thread are only logged.
            return true;
        }

        public static void PrintJob(object Sender)
        {
            lock( _locker )
            {
                string Receipt = Sender as string;
                if (string.IsNullOrEmpty(Receipt))
                    return;

                // The string must contain '@': for "r.eft@Thermal" the file part is "r.eft" and
                // the device part is "Thermal".
                string sFile = Receipt.Substring(0, Receipt.IndexOf("@"));
                string sDevice = Receipt.Substring(Receipt.IndexOf("@") + 1, Receipt.Length - Receipt.IndexOf("@") - 1);
                if (string.IsNullOrEmpty(sFile))
                    return;
                if (string.IsNullOrEmpty(sDevice))
                    return;

                lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("Start printing {0} on {1}", sFile, sDevice));
                string[] sLines = File.ReadAllLines(sFile);
                PrintDialog pdPrintDialog = new PrintDialog();
                bool? retValue = false;
                string[] printList = EnumPrintQueries();
                foreach (var p in printList)
                {
                    if (sDevice == p)
                        retValue = true;
                }

                // If there is no exact name match, take the first queue containing the device's
                // first five characters, so "Thermal 2" matches a queue named "Thermal 1" through
                // "Therm".
                if (false == retValue)
                {
                    foreach (var p in printList)
                    {
                        if (sDevice.Length >= 5 && p.Contains(sDevice.Substring(0, 5)))
                        {
                            lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("Could not find printer device. Set up a new one similar to: {0}", sDevice));
                            sDevice = p;
                            lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("Could not find printer device. Matched printer device is: {0}", sDevice));
                            retValue = true;
                            break;
                        }
                    }
                }

                if (false == retValue)
                {
                    // As a last resort the user picks a queue; a cancelled dialog returns false,
                    // which aborts below.
                    retValue = pdPrintDialog.ShowDialog();
                    if (true == retValue && pdPrintDialog.PrintQueue != null)
                        sDevice = pdPrintDialog.PrintQueue.Name;
                }

                // Stops when none of the three steps resolved a printer.
                if (false == retValue.HasValue || false == retValue)
                {
                    lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("Could not set up printer device."));
                    return;
                }

                pdPrintDialog.PrintQueue = lorvoRa.wellatra.PlainTextPrint.GetPrintQueue(sDevice);
                lorvoRa.wellatra.Environment.Mailslot.Debug("Opening Print queue...");

                TextBlock dara = new TextBlock();
                foreach (var line in sLines)
                {
                    dara.Inlines.Add(line + "\n");
                }

                dara.Margin = new Thickness(8);
                dara.TextWrapping = TextWrapping.Wrap;
                dara.FontFamily = new FontFamily("Courier New");
                dara.LayoutTransform = new ScaleTransform(1, 1);

                // The text block is not hosted in a window, so it must be measured and arranged to
                // the printable area before PrintVisual can render it.
                Size pageSize = new Size(pdPrintDialog.PrintableAreaWidth, pdPrintDialog.PrintableAreaHeight);
                dara.Measure(pageSize);
                dara.Arrange(new Rect(0, 0, pageSize.Width, pageSize.Height));
                pdPrintDialog.PrintVisual(dara, "Printing receipt");
                lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("Leave printing {0} on {1}", sFile, sDevice));
            }
        }

        /// <summary>
        /// Writes the buffer under the archive's Receipt folder, creating the folder first;
        /// Path.GetFileName drops any directory from the given name, and an existing file of that
        /// name is overwritten.
        /// </summary>
        private static string SavePrintfile(byte[] Buffer, string sReceipt)
        {
            if (!Directory.Exists(lorvoRa.bradelor.Environment.GetArchiveDirectory() + "Receipt\\"))
            {
                Directory.CreateDirectory(lorvoRa.bradelor.Environment.GetArchiveDirectory() + "Receipt\\");
            }

            sReceipt = lorvoRa.bradelor.Environment.GetArchiveDirectory() + "Receipt\\" + Path.GetFileName(sReceipt);
            File.WriteAllBytes(sReceipt, Buffer);
            return sReceipt;
        }
    };
}
