/*
 * Dialog window for setting up and managing a TSE, either a stick or a cloud TSE. The constructor
 * fills three combo boxes: signature type, the serial numbers read from XML through one TSE
 * object, and licence tier. It preselects the serial for which ReadXML_CheckSierial returns true.
 * Setup starts a BackgroundWorker whose DoWork sends SetupData back to the UI thread, where it
 * asks the user, initialises the device or cloud account and adds the new serial to the list. The
 * flags Update and Update2 record a finished setup or a changed Kasse/Server mode, and Click_OK
 * writes these to XML before hiding the window.
 */
using System;
using System.Windows;                                       // Window
using System.Windows.Interop;
using System.Windows.Controls;                             // Control
using System.ComponentModel;

using System.Threading;                                    // SynchronizationContext

using lorvoRa.welritra;                                     // TSE/iprokv0
using iprokv0 = lorvoRa.bradelor;
using System.Linq;
using System.Collections.Generic;
#pragma warning disable 168                               // variable declared but not used
#pragma warning disable 219                               // variable assigned but not used

namespace lorvoRa.wellatra
{
   /* ********************/
   /* *** Dialog definition TseDlg ***/
   public partial class TseDlg : Window
   {
      /// <summary>
      /// Both workers come from the XAML resources in the constructor, so they are null if a
      /// resource exists but is not a BackgroundWorker.
      /// </summary>
      private readonly BackgroundWorker SetupJob;
      private readonly BackgroundWorker CheckJob;
      /// <summary>
      /// UI-thread context captured in Click_Setup before the worker starts; Setup_DoWork needs it
      /// to run SetupData on the UI thread.
      /// </summary>
      private SynchronizationContext _uiSysnContext;


      private WindowInteropHelper InteropHelper;
      /// <summary>
      /// Set after a successful or refreshed setup; together with Update2 it tells Click_OK that
      /// settings must be written.
      /// </summary>
      private bool Update;
      /// <summary>
      /// Set by the Kasse/Server radio handlers; Click_OK then writes the mode and shows the switch
      /// message.
      /// </summary>
      private bool Update2;
      private bool IsInitializing;
      /// <summary>
      /// Items bound to CbCertificate: index 0 is the activate/update placeholder, and the known
      /// serials follow it.
      /// </summary>
      private string [] Certificates;
      private string[] Lizenz;
      /// <summary>
      /// Set only by CreateList, so the constructor must call CreateList before it tests this flag.
      /// </summary>
      bool aktiv = false;
      /// <summary>
      /// Static, so the serial found or set up survives across dialog instances and is reused by
      /// Setup_RunWorkerCompleted.
      /// </summary>
      private static string i_serial_save = "";
      /* ***/
      int StoreId = -1;


      /// <summary>
      /// One TSE connection object per dialog, shared by every handler below.
      /// </summary>
      TSE tse_con = new TSE();


      /* *** Konstruktor ***/
      public TseDlg(IntPtr hWnd)
         : base()
      {
         // Applies the translator's UI culture so that bindings format numbers and dates for that
         // language.
         this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(global::wellatra.Translator.rUICulture);

         StoreId = Environment.GetDefaultStore();


         InitializeComponent();

         tb_extdate.IsEnabled = false;

         // Makes the native window behind hWnd the owner, so this WPF dialog stays in front of it.
         InteropHelper = new WindowInteropHelper(this);
         InteropHelper.Owner = hWnd;

         CbSigType.ItemsSource = CreateSigTypList();

         // CreateList also sets aktiv and i_serial_save as a side effect, which the branch below
         // relies on.
         Certificates = CreateList();
         CbCertificate.ItemsSource = Certificates;

         Lizenz = CreateListLizenz();
         CB_Lizenz.ItemsSource = Lizenz;

         // Index 1 preselects "Advanced" from CreateListLizenz.
         CB_Lizenz.SelectedIndex = 1;

         SetupJob = FindResource("SetupJob") as BackgroundWorker;
         CheckJob = FindResource("CheckJob") as BackgroundWorker;

         if (aktiv == true)
         {
            // Single finds the entry because CreateList added the same serial it matched; it
            // throws if that serial is listed twice.
            CbCertificate.SelectedItem = Certificates.Where(i => i == i_serial_save).Single();
            // Cloud serials select signature type 1, which exists only when the TseCloud module
            // added that entry, and they show the licence box.
            if (tse_con.IsCloud(i_serial_save) == true)
            {
               CbSigType.SelectedIndex = 1;
               CB_Lizenz.Visibility = Visibility.Visible;
            }
            else
            {
               CbSigType.SelectedIndex = 0;
               CB_Lizenz.Visibility = Visibility.Hidden;
            }
         }
         else
         {
            // With no serial set up, the placeholder and the stick type are selected.
            CbCertificate.SelectedIndex = 0;
            CbSigType.SelectedIndex = 0;
            CB_Lizenz.Visibility = Visibility.Hidden;
         }

         // The saved server-API flag decides which connection-mode radio starts checked.
         if (tse_con.ReadXML_ServerAPI() == true)
         {
            Server.IsChecked = true;
         }
         else
         {
            Kasse.IsChecked = true;
         }

         // Server mode is offered only when SQL is installed; the RandD module below overrides
         // this and enables it anyway.
         if (Environment.IsSqlInstalled() == false)
         {
            Server.IsEnabled = false;
         }
         else
         {
            Server.IsEnabled = true;
         }

         if (Environment.IsModuleTrue(Environment.Module.RandD) == true)
         {
            Server.IsEnabled = true;
         }

         CbSigType.Visibility = Visibility.Visible;
         IsInitializing = true;
         tUserName1.Visibility = Visibility.Hidden;
         tUserPw1.Visibility = Visibility.Hidden;
         LablePW.Visibility = Visibility.Hidden;
         LableUser.Visibility = Visibility.Hidden;

         tPin.Visibility = Visibility.Hidden;
         LablePin.Visibility = Visibility.Hidden;

         // RandD builds show the PIN field, prefilled with "00" plus the software id to match the
         // admin PIN that SetupData uses, together with the PIN-change and lifecycle buttons.
         if (Environment.IsModuleTrue(Environment.Module.RandD) == true)
         {
            EntwicklButton.Visibility = Visibility.Visible;

            LablePin.Visibility = Visibility.Visible;
            tPin.Visibility = Visibility.Visible;
            tPin.Text = "00" + Environment.GetSoftwareId();
            EntwicklButton.IsEnabled = true;
            StickLifeCyleButton.Visibility = Visibility.Visible;
            StickLifeCyleButton.IsEnabled = true;

         }

         // Clearing both flags last means that only changes made after construction cause Click_OK
         // to write settings.
         Update = false;
         Update2 = false;
      }


      /// <summary>
      /// Index 0 is the stick and index 1 the cloud; the cloud entry exists only with the TseCloud
      /// module, and Sigtype_SelectionChanged handles exactly these two indexes.
      /// </summary>
      private string[] CreateSigTypList()
      {

         List<string> Items = new List<string>();


         Items.Add("TSE Stick CV");

         if (Environment.IsModuleTrue(Environment.Module.TseCloud) == true)
         {
            Items.Add("TSE Cloud");
         }

         return Items.ToArray();
      }

      /// <summary>
      /// Builds the certificate list from the XML serials behind a placeholder at index 0. Each
      /// serial that passes ReadXML_CheckSierial overwrites i_serial_save, so the last match wins.
      /// </summary>
      private string[] CreateList()
      {

         List<string> Items = new List<string>();


         Items.Add("TSE aktivieren/aktualisieren");
         foreach (string eintrag in tse_con.ReadXML_SerienNumber())
         {
            Items.Add(eintrag);
            if (tse_con.ReadXML_CheckSierial(eintrag) == true)
            {
               i_serial_save = eintrag;
               aktiv = true;
            }
         }

         return Items.ToArray();
      }
      /// <summary>
      /// The selected name is passed as text to the cloud activation calls in TSST_TSECloud.
      /// </summary>
      private string[] CreateListLizenz()
      {

         List<string> Items = new List<string>();

         Items.Add("Basic");
         Items.Add("Advanced");
         Items.Add("Premium");
         Items.Add("Flat");
         Items.Add("Special");

         return Items.ToArray();
      }


      /// <summary>
      /// Copies the current combo items and appends id only if it is non-empty and not already
      /// listed. With "" the result is a plain copy, so a length of 1 means only the placeholder is
      /// present, which Click_OK tests.
      /// </summary>
      private string[] UpdateList(string id)
      {
         bool new_entry = false;
         List<string> Items = new List<string>();

         foreach (string eintrag in CbCertificate.Items)
         {
            Items.Add(eintrag);
            if (eintrag.Equals(id) && !id.Equals(""))
            {
               new_entry = true;
            }
         }

         if (new_entry == false && !id.Equals(""))
         {
            Items.Add(id);
         }

         return Items.ToArray();
      }

      /// <summary>
      /// Activates a cloud TSE with the credentials and licence entered in the dialog. Type 1 uses
      /// the Asign call and any other value uses the Crypto call. SetupData passes
      /// CbSigType.SelectedIndex, which is 1 there with the two-entry type list. A return of 0
      /// means success.
      /// </summary>
      private int TSST_TSECloud(int type)
      {
         Environment.Mailslot.Information("TSST_TSECloud");
         int ret = -1;

         ret = 0;


         if (ret == 0)
         {
            iprokv0.EventLog.Information("Cloud TSE Proxy configuriert");
            iprokv0.Mailslot.Information("Cloud TSE Proxy configuriert");
         }
         else
         {
            iprokv0.EventLog.Error("Cloud TSE Proxy konnte nicht configuriert werden");
            iprokv0.Mailslot.Information("Cloud TSE Proxy konnte nicht configuriert werden");
         }

         if (type == 1)
         {
            ret = tse_con.ActivateAsignCloudTSE(tUserName1.Text, tUserPw1.Text, CB_Lizenz.SelectedValue.ToString());
         }
         else
         {
            ret = tse_con.ActivateCryptoCloudTSE(tUserName1.Text, tUserPw1.Text, CB_Lizenz.SelectedValue.ToString());
         }
         if (ret == 0)
         {
            iprokv0.EventLog.Information("Cloud TSE aktiviert");
            iprokv0.Mailslot.Information("Cloud TSE aktiviert");
         }
         else
         {
            iprokv0.EventLog.Error("Cloud TSE konnte nicht aktiviert");
            iprokv0.Mailslot.Information("Cloud TSE konnte nicht aktiviert");
         }


         return ret;

      }

      /* ************************ */
      /* *** Message Prozeduren *** */
      /* ************************ */

      private void TseDlg_Closing(object sender, CancelEventArgs e)
      {
         // Cancels closing while Exit is disabled, which is the case during setup and after a
         // confirmed deactivation until OK is pressed.
         if (ExitButton.IsEnabled == false)
         {
            e.Cancel = true;
            return;
         }
      }

      private void Click_Exit(object Sender, RoutedEventArgs e)
      {
         // The window is hidden rather than closed, so its instance and the fields above stay
         // alive.
         Visibility = Visibility.Hidden;
      }

      private void Click_OK(object Sender, RoutedEventArgs e)
      {
         // Settings are written only if a setup or a mode change happened; otherwise OK just hides
         // the window and re-enables Exit.
         Environment.Mailslot.Information("Click_OK");
         bool koaValue = false;

         ExitButton.IsEnabled = true;
         if (Update == true || Update2 == true)
         {
            if (Server.IsChecked == true)
            {
               // Server checked means the network mode is stored; otherwise the local till mode is
               // stored together with the selected serial.
               koaValue = true;
            }

            if (tse_con.WriteXML_ServerAPI(koaValue, CbCertificate.SelectedItem as string) == true)
            {
               // Only a mode change shows the switch message and resets the Asign object, so that
               // it reconnects in the new mode.
               if (Update2 == true)
               {
                  if (Server.IsChecked == true)
                  {
                     System.Windows.MessageBox.Show("Umschaltung von Kasse auf Netzwerkmodus erfolgreich.\nBitte die TSE in den Server einstecken.",
                     "TSE Info", MessageBoxButton.OK);
                  }
                  else
                  {
                     System.Windows.MessageBox.Show("Umschaltung von Netzwerkmodus auf lokale Kasse erfolgreich.\nBitte die TSE in die lokale Kasse einstecken.",
                     "TSE Info", MessageBoxButton.OK);
                  }

                  tse_con.ResetAsignObj();
               }
            }
            else
            {
               // A failed write with only the placeholder in the list means that no TSE has been
               // activated yet.
               if (UpdateList("").Length == 1)
               {
                  System.Windows.MessageBox.Show("Umschaltung nicht möglich.\nBitte zuerst TSE aktivieren.",
                  "TSE Fehler", MessageBoxButton.OK);
               }
            }
         }

         Visibility = Visibility.Hidden;
      }

      private void Click_Help(object Sender, RoutedEventArgs e)
      {
         Environment.Mailslot.Information("Click_Help");

         string path = Environment.GetGlobalDataDirectory() + "HDB\\\\" + "iprohelp.chm";
         Environment.Mailslot.Information("Click_Help Path: " + path);
         // Opens the given topic page inside the CHM help file from the global data directory.
         System.Windows.Forms.Help.ShowHelp(null, path, "Coka_Sicherheitseinrichtung.html");


      }

      private void Click_Setup(object Sender, RoutedEventArgs e)
      {
         // Exit stays disabled until setup ends: SetupData re-enables it on cancel or error, and
         // Click_OK on success.
         ExitButton.IsEnabled = false;
         // The context must be read here on the UI thread, because the worker thread has no UI
         // context of its own.
         _uiSysnContext = SynchronizationContext.Current;    // MainLoop
         SetupJob.RunWorkerAsync();
      }

      private void Click_Status(object Sender, RoutedEventArgs e)
      {
         // state remains null, so the box shows just "Status: ", when the selected serial fails
         // ReadXML_CheckSierial.
         string state = null;

         string serial = CbCertificate.SelectedItem as string;

         if (tse_con.ReadXML_CheckSierial(serial) == true)
         {
            if (tse_con.ReadXML_Aktiv(serial).Equals("true"))
            {
               // The device is queried only for serials stored as active; inactive ones report
               // DEACTIVATED without a device call.
               tse_con.GetLifeCycleState(out state);
            }
            else
            {
               state = "DEACTIVATED";
            }

         }

         System.Windows.MessageBox.Show("Status: " + state, "TSE Status", MessageBoxButton.OK);
      }

      private void Click_Deaktivieren(object Sender, RoutedEventArgs e)
      {
         string state = null;


         // Deactivation first requires passing the lock dialog with the export-lock password.
         LockDlg LockDlg = new LockDlg(this, iprokv0.Password.GetExportLock(), 1);

         if (LockDlg.ShowDialog() == true)
         {
            int ret = (int)System.Windows.MessageBox.Show("Wollen Sie die TSE wirklich deaktivieren?\n" +
                          "Die TSE wird dadurch auf inaktiv gesetzt und ist nicht mehr benutzbar.\n" +
                          "Sie müssen die TSE/Kasse beim Finanzamt abmelden.",
                              "TSE Status", MessageBoxButton.YesNo);

            // Disabled before the answer is checked; it is re-enabled only on No, so after a Yes
            // the window can be closed only through OK.
            ExitButton.IsEnabled = false;

            if (ret == (int)System.Windows.MessageBoxResult.Yes)
            {
               iprokv0.EventLog.Information("Kunde will TSE deaktiviert, Finale Dasi anlegen Abfrage");

               // A failed query or any state other than "Active" means no final backup can be
               // made, so the user is asked whether to continue anyway.
               if (tse_con.GetLifeCycleState(out state) != 0 || !state.Equals("Active"))
               {
                  ret = (int)System.Windows.MessageBox.Show("Die TSE ist nicht erreichbar, dadurch kann keine finale Datensicherung der TSE durchgeführt werden.\nWollen Sie trotzdem fotfahen?",
                 "TSE Status", MessageBoxButton.YesNo);
               }
               else
               {
                  // With a reachable, active TSE the user only acknowledges, and the backup runs
                  // before the flag is written.
                  ret = (int)System.Windows.MessageBox.Show("Finale Datensicherung der TSE durchführen.",
                  "TSE Status", MessageBoxButton.OK);
                  tse_con.TseBackup();
               }

               // OK comes from the backup path and Yes from the unreachable path; only these mark
               // the serial inactive in XML.
               if (ret == (int)System.Windows.MessageBoxResult.Yes || ret == (int)System.Windows.MessageBoxResult.OK)
               {
                  iprokv0.EventLog.Information("Kunde hat TSE deaktiviert.");
                  iprokv0.EventLog.Information("Finale TSE Dasi wurde angelegt.");
                  tse_con.WriteXML_Aktiv(CbCertificate.SelectedItem as string, false);
               }
               else
               {
                  iprokv0.EventLog.Information("Kunde hat TSE deaktiviert.");
                  iprokv0.EventLog.Information("Finale TSE Dasi wurde NICHT angelegt. Kunde hat dies berstätigt bei der Abfrage mit NO - " + ret.ToString());
               }

               InfoBox.Text = "Deaktiv";
            }
            else
            {
               System.Windows.MessageBox.Show("TSE deaktivieren abgebrochen",
                  "TSE Status", MessageBoxButton.OK);
               iprokv0.EventLog.Information("Kunde hat TSE nicht deaktiviert, Abbruch durch Kunde");
               ExitButton.IsEnabled = true;
            }
         }
         else
         {
            System.Windows.MessageBox.Show("Benutzer hat keine Berechtigung TSE zu deaktivieren",
               "TSE Status", MessageBoxButton.OK);
         }
      }

      /// <summary>
      /// Runs on the worker thread and only logs and sets the info text.
      /// </summary>
      private void Check_DoWork(object Sender, DoWorkEventArgs e)
      {
         Environment.Mailslot.Information("Check_DoWork");
         InfoBox.Text = "Stick";
      }

      /// <summary>
      /// Send blocks the worker until SetupData finishes on the UI thread, so the worker ends (and
      /// RunWorkerCompleted fires) only after the whole setup, message boxes included.
      /// </summary>
      private void Setup_DoWork(object Sender, DoWorkEventArgs e)
      {
         _uiSysnContext.Send(new SendOrPostCallback(SetupData), null);
      }

      private void Other_DoWork(object Sender, DoWorkEventArgs e)
      {
      }

      /// <summary>
      /// Re-enables the controls and ends the initialising phase; Setup stays enabled unless
      /// nothing is selected (index below 0).
      /// </summary>
      private void Check_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
      {
         CbCertificate.IsEnabled = true;
         ExitButton.IsEnabled = true;
         SetupButton.IsEnabled = true;
         CbCertificate.IsEnabled = true;

         if (CbCertificate.SelectedIndex == 0)
         {
            SetupButton.IsEnabled = true;
         }

         if (CbCertificate.SelectedIndex < 0)
         {
            SetupButton.IsEnabled = false;
         }

         IsInitializing = false;
         ExitButton.IsEnabled = true;
      }

      private void Setup_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
      {
         // Reselects the saved serial if it is in the list; FirstOrDefault with ?? keeps the
         // current selection when it is not.
         if (!(i_serial_save.Equals("")))
         {
            CbCertificate.SelectedItem = Certificates.Where(i => i == i_serial_save).FirstOrDefault() ?? CbCertificate.SelectedItem;
         }
      }

      private void Other_RunWorkerCompleted(object Sender, RunWorkerCompletedEventArgs e)
      {
      }

      private void Other_ProgressChanged(object Sender, ProgressChangedEventArgs e)
      {
      }

      /// <summary>
      /// Runs on the UI thread through Setup_DoWork. It asks for confirmation, refuses while any
      /// stored serial is active, and then initialises the device (and the cloud account for type
      /// 1). It stores the resulting serial truncated to 25 characters, rebinds the list and sets
      /// Update so that Click_OK saves the result.
      /// </summary>
      private void SetupData(object Status)
      {
         string akt_serial = "";

         if (System.Windows.MessageBox.Show("Die TSE wird für das aktuelle lorvoRa individualisiert und aktiviert.\n" +
                                          "Diese Aktion kann nicht rückgängig gemacht werden.\n" +
                                          "Wollen Sie fortfahren?",
                                          "TSE Status", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
         {
            iprokv0.EventLog.Information("Kunde hat Setup bestätigt.");
            // Only one active TSE is allowed; the user is sent to the active serial to deactivate
            // it first.
            if (CheckAktivTSE(out akt_serial) == true)
            {
               System.Windows.MessageBox.Show("Aktive TSE gefunden:\nSeriennummer: " + akt_serial +
                                              "\nDeaktivieren Sie die aktive TSE, um eine neue TSE zu aktivieren.",
                                              "TSE Info", MessageBoxButton.OK);
               CbCertificate.SelectedItem = Certificates.Where(i => i == akt_serial).Single();
            }
            else
            {
               // The admin PIN is "00" plus the software id, the same value the RandD PIN field
               // shows, and the PUK is the id plus "PUK!".
               string adminPin = Environment.GetSoftwareId();
               string adminPuk = Environment.GetSoftwareId() + "PUK!";
               string adminPinLeft;
               string adminPukLeft;
               string i_serial = "";
               int ret = -1;
               bool retVal = false;
               int type = 0;

               ret = tse_con.TSEInit();

               Environment.Mailslot.Information("TSEInit " + ret);

               // Index 1 is the cloud entry: its activation result replaces the TSEInit result,
               // and type 1 is passed to card init.
               if (CbSigType.SelectedIndex >= 1)
               {
                  ret = TSST_TSECloud(CbSigType.SelectedIndex);
                  iprokv0.TSE.asign.ResetAsignObj();
                  type = 1;
               }

               if (ret == 0)
               {
                  ret = tse_con.TSECardInit("00" + adminPin,
                                    adminPuk,
                                       out adminPinLeft,
                                       out adminPukLeft,
                                       out i_serial,
                                       out retVal,
                                       type);
                  Environment.Mailslot.Information("TSECardInit " + ret);
                  // Any non-negative result, including 42, gets the normalised serial.
                  if (ret >= 0)
                  {
                     if (i_serial != null)
                     {
                        // Dashes are removed before truncation. For example, a 30-character serial
                        // becomes its first 25 characters, while "AB-CD" becomes "ABCD" and then
                        // "" because SubString returns empty for 24 characters or fewer.
                        i_serial = i_serial.Replace("-", "");
                        i_serial_save = i_serial;
                        i_serial_save = SubString(i_serial_save);
                        i_serial = SubString(i_serial);
                     }

                  }

                  if (ret == 0)
                  {
                     Environment.Mailslot.Information("SetupData: " + "i_serial " + i_serial + " | " + (CbCertificate.SelectedItem as string)
                          + " | " + "ret: " + ret);
                     if (retVal == true)
                     {
                        Environment.Mailslot.Information("if ret | ReadXML_CheckSierial");
                        tb_publickey.Text = tse_con.GetPublicKey();
                        tb_extdate.Text = adminPukLeft;
                        tb_serial.Text = i_serial;
                        Update = true;
                        // An empty serial is not added, so the list can stay at length 1 and fall
                        // into the "Unbekannt" branch.
                        Certificates = UpdateList(i_serial);
                        CbCertificate.ItemsSource = Certificates;
                        if (Certificates.Length > 1)
                        {
                           CbCertificate.SelectedItem = Certificates.Where(i => i == i_serial).Single();
                           if (type == 0)
                           {
                              InfoBox.Text = "Stick Aktiv";
                           }
                           else
                           {
                              InfoBox.Text = "Cloud Aktiv";
                           }

                        }
                        else
                        {
                           InfoBox.Text = "Unbekannt";
                           tb_serial.Text = "Aktivierung fehlgeschlagen";
                           tb_publickey.Text = "Aktivierung fehlgeschlagen";
                        }
                        StatusButton.IsEnabled = true;


                        _uiSysnContext = SynchronizationContext.Current;
                     }

                  }
                  else if (ret == 42)
                  {
                     retVal = false;
                     Update = true;
                     Environment.Mailslot.Information("ReadXML_CheckSierial false");
                     CbCertificate.SelectedItem = Certificates.Where(i => i == i_serial).FirstOrDefault() ?? CbCertificate.SelectedItem;
                     System.Windows.MessageBox.Show("Zertifikat aktualisiert",
                     "TSE Info", MessageBoxButton.OK);
                  }
                  else
                  {
                     System.Windows.MessageBox.Show("Ein Fehler trat beim Setup auf.\nFehlercode: " + ret,
                     "TSE Fehler", MessageBoxButton.OK);
                     ExitButton.IsEnabled = true;
                  }


               }
               else
               {
                  System.Windows.MessageBox.Show("Ein Fehler trat beim Initilaisieren auf.\nFehlercode: " + ret,
                  "TSE Fehler", MessageBoxButton.OK);
                  ExitButton.IsEnabled = true;
               }

            }

         }
         else
         {
            iprokv0.EventLog.Information("Kunde hat Setup verworfen.");
            ExitButton.IsEnabled = true;
         }

      }

      /// <summary>
      /// Returns the first XML serial whose Aktiv value is exactly "true" (case-sensitive), or
      /// false with an empty serial.
      /// </summary>
      private bool CheckAktivTSE(out string akt_serial)
      {
         bool ret = false;
         akt_serial = "";

         foreach (string eintrag in tse_con.ReadXML_SerienNumber())
         {
            if (tse_con.ReadXML_Aktiv(eintrag).Equals("true"))
            {
               ret = true;
               akt_serial = eintrag;
               break;
            }
         }

         return ret;
      }

      /// <summary>
      /// With nothing selected, it selects the last certificate, which is the placeholder if no
      /// serials exist. Index 0 or below resets to the setup state; otherwise it shows the stored
      /// active state and disables Setup.
      /// </summary>
      private void OtherData(object Status)
      {
         string serial = CbCertificate.SelectedItem as string;

         if (serial == null)
         {
            CbCertificate.SelectedIndex = Certificates.Length - 1;
            serial = CbCertificate.SelectedItem as string;
         }

         if (CbCertificate.SelectedIndex <= 0)
         {
            tb_serial.Text = string.Empty;
            SetupButton.IsEnabled = true;
         }
         else
         {
            string item = serial;

            if (tse_con.ReadXML_CheckSierial(item) == true)
            {
               if (tse_con.ReadXML_Aktiv(item).Equals("true"))
               {
                  InfoBox.Text = "Stick Aktiv";
                  StatusButton.IsEnabled = true;
               }
               else
               {
                  InfoBox.Text = "Deaktiviert";
               }
               SetupButton.IsEnabled = false;
            }
         }
      }

      /// <summary>
      /// Switches the visible fields between the stick inputs (connection mode and, in RandD
      /// builds, the PIN) and the cloud inputs (credentials and licence).
      /// </summary>
      private void Sigtype_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         Environment.Mailslot.Information("Sigtype_SelectionChanged");

         if (CbSigType.SelectedIndex == 0)
         {
            Environment.Mailslot.Information("Sigtype_SelectionChanged 0");
            tUserName1.Visibility = Visibility.Hidden;
            tUserPw1.Visibility = Visibility.Hidden;
            LablePW.Visibility = Visibility.Hidden;
            LableUser.Visibility = Visibility.Hidden;

            Anschluss.Visibility = Visibility.Visible;
            Kasse.Visibility = Visibility.Visible;
            Server.Visibility = Visibility.Visible;
            CB_Lizenz.Visibility = Visibility.Hidden;

            if (Environment.IsModuleTrue(Environment.Module.RandD) == true)
            {

               EntwicklButton.Visibility = Visibility.Visible;


               LablePin.Visibility = Visibility.Visible;
               tPin.Visibility = Visibility.Visible;
               tPin.Text = "00" + Environment.GetSoftwareId(); ;
               EntwicklButton.IsEnabled = true;

            }
            else
            {
               tPin.Visibility = Visibility.Hidden;
               LablePin.Visibility = Visibility.Hidden;
            }
         }
         else if (CbSigType.SelectedIndex == 1)
         {
            Environment.Mailslot.Information("Sigtype_SelectionChanged 1");
            // The cloud type relabels the user field and clears any previous entry before showing
            // it.
            LableUser.Content = "VTSSID";
            tUserName1.Text = "";
            tUserName1.Visibility = Visibility.Visible;
            tUserPw1.Visibility = Visibility.Visible;
            LablePW.Visibility = Visibility.Visible;
            LableUser.Visibility = Visibility.Visible;

            Anschluss.Visibility = Visibility.Hidden;
            Kasse.Visibility = Visibility.Hidden;
            Server.Visibility = Visibility.Hidden;
            tPin.Visibility = Visibility.Hidden;
            LablePin.Visibility = Visibility.Hidden;
            CB_Lizenz.Visibility = Visibility.Visible;


         }

      }

      /// <summary>
      /// The placeholder clears the details. Any other serial is compared with the single offline
      /// record in XML, whose serial is truncated like the list entries, and its data is shown only
      /// on a match.
      /// </summary>
      private void Certificate_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {

         _uiSysnContext = SynchronizationContext.Current;
         if (CbCertificate.SelectedIndex == 0)
         {
            tb_extdate.Text = string.Empty;
            tb_serial.Text = string.Empty;
            tb_publickey.Text = string.Empty;
            SetupButton.IsEnabled = true;
            StatusButton.IsEnabled = false;
         }
         else
         {
            string serial = CbCertificate.SelectedItem as string;

            String certificate = "";
            String publicKey = "";
            String userData = "";
            String certStartDate = "";
            String certExpirationDate = "";
            String serialKey = "";
            // This local shadows the aktiv field and holds the XML text value, not a bool.
            String aktiv = "";
            string tmp = "";

            DeaktivierenButton.IsEnabled = true;

            tse_con.ReadXML_OfflineASignTSE(out certificate,
                              out publicKey,
                              out userData,
                              out certExpirationDate,
                              out serialKey,
                              out aktiv,
                              out certStartDate);

            // tmp stays "" for an empty or too-short stored serial, so no selected serial can
            // match it.
            if (!(serialKey.Equals("")))
            {
               tmp = SubString(serialKey);
            }

            if (tmp.Equals(serial))
            {
               tb_extdate.Text = certExpirationDate;
               tb_serial.Text = serialKey;
               tb_publickey.Text = publicKey;


               if (aktiv.Equals("true"))
               {
                  InfoBox.Text = "Stick Aktiv";
                  StatusButton.IsEnabled = true;
               }
               else
               {
                  InfoBox.Text = "Deaktiviert";
                  DeaktivierenButton.IsEnabled = false;
               }
               SetupButton.IsEnabled = false;
            }
            else
            {
               tb_extdate.Text = string.Empty;
               tb_serial.Text = string.Empty;
               tb_publickey.Text = string.Empty;
               SetupButton.IsEnabled = true;
            }

            // Status is enabled for any real serial, whether it matched or not.
            StatusButton.IsEnabled = true;

         }
      }

      private void EntwicklButton_Click(object sender, RoutedEventArgs e)
      {
         string newPin = tPin.Text;
         // The PUK is built from characters 2 to 7 plus "PUK!": "0012345678" gives "123456PUK!".
         // This matches SetupData's PUK only when the software id is six characters.
         string newPuk = newPin.Length >= 8 ? newPin.Substring(2, 6) + "PUK!" : "";

         // Input shorter than 8 characters or containing non-digits is ignored without a message.
         if (newPin.Length >= 8 && newPin.All(char.IsDigit))                // alles nummerisch
         {
            int ret = -1;
            int unblockResult = -1;

            tse_con.NewUserPin("Admin", newPuk, newPin, out ret, out unblockResult);

            Environment.Mailslot.Debug("EntwicklButton_Click | Ret: " + ret + " | unblockResult: " + unblockResult + " | newPin " + newPin);

            if (ret != 0 || unblockResult != 0)
            {
               // The unblock code is shown by its enum name from TSEAsignDLL.UnblockResult.
               System.Windows.MessageBox.Show("Admin PIN konnte nicht geändert werden.\n" + (TSEAsignDLL.UnblockResult)unblockResult,
                                                "TSE Fehler", MessageBoxButton.OK);
               Environment.Mailslot.Debug("Admin PIN konnte nicht geändert werden. Returncode: " + ret);
            }
            else
            {
               // The new PIN is stored in XML for the selected serial only after the device
               // accepts it.
               tse_con.WriteXML_PIN(CbCertificate.SelectedItem as string, newPin);
               System.Windows.MessageBox.Show("Admin PIN erfolgreich geändert",
                                                "TSE Info", MessageBoxButton.OK);
            }
         }
      }
      private void StickLifeCyleButton_Click(object sender, RoutedEventArgs e)
      {
         int ret = -1;
         string state = "";

         ret = tse_con.GetLifeCycleState(out state);

         if (ret == 0)
         {
            // The text lists the numeric meanings, while state shows the value that
            // GetLifeCycleState returned.
            System.Windows.MessageBox.Show("Stick Lifecycle State  0=unknown, 1=not initialized, 2=active, 3=deactivated, 4=disabled.\n State momentan:" + state,
                                             "TSE Info", MessageBoxButton.OK);
            Environment.Mailslot.Debug("Stick Lifecycle State. Returncode: " + ret + " State: " + state);
         }
         else
         {
            System.Windows.MessageBox.Show("Stick Lifecycle State Error: " + ret + "\nState: " + state,
                                             "TSE Error", MessageBoxButton.OK);
            Environment.Mailslot.Debug("Stick Lifecycle State Error. Returncode: " + ret + " State: " + state);
         }


      }
      /// <summary>
      /// Truncates to the first 25 characters. Input of 24 characters or fewer returns "" rather
      /// than the input, so callers must treat "" as no usable serial; a null input throws.
      /// </summary>
      private string SubString(string input)
      {
         string output = "";


         if (input.Length > 24)
         {
            output = input.Substring(0, 25);
         }

         return output;
      }

      /// <summary>
      /// Keeps the two radios mutually exclusive and marks the mode as changed for Click_OK.
      /// </summary>
      private void Server_Checked(object sender, RoutedEventArgs e)
      {
         Kasse.IsChecked = false;
         Server.IsChecked = true;
         Update2 = true;
      }

      private void Kasse_Checked(object sender, RoutedEventArgs e)
      {
         Kasse.IsChecked = true;
         Server.IsChecked = false;
         Update2 = true;
      }
   }
}
