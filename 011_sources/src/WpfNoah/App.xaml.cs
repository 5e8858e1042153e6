/*
 * Bootstraps the WPF application: the static constructor reads debug and backup settings from the
 * app config, and App_Startup logs the installed version, runs a restart when a leftover marker
 * file shows the last session did not end through App_Exit, then connects a BusinessAPI instance.
 * It also parses command-line arguments into static session, action, module and language values
 * and picks the start window. App_Exit removes the marker file again. The class also acts as the
 * API's callback object, answering its patient and login requests with fixed values.
 */
using Himsa.Noah.BusinessAPI;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Himsa;
using WpfNoah.Properties;

namespace WpfNoah
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, IBSCallBack
    {
        /// <summary>
        /// Raw "DebugMode" app setting; read once by the static constructor and interpreted only by
        /// IsDebugMode.
        /// </summary>
        public static string sDebugMode;
        /// <summary>
        /// Stays 0 when the "BackupPeriod" setting is missing or not an integer, because TryParse
        /// fails and the assignment is skipped.
        /// </summary>
        public static int BackupPeriod = 0;
        public static int CountryLCID = 0;
        /// <summary>
        /// Entries are written only after EventLog.SourceExists confirms the source is registered.
        /// </summary>
        public static EventLog NoahLog = new EventLog("lorvoRa Noah", ".", "lorvoRa");

        public BusinessAPI BusinessApi;
        /// <summary>
        /// These three are filled from a "-c" first argument in App_Startup and otherwise keep 0.
        /// </summary>
        public static int SelectedSession = 0;
        public static int SelectedAction4 = 0;
        public static int Launched_Module = 0;

        public void OnServerDisconnected()
        {

        }

        static App()
        {
            sDebugMode = ConfigurationManager.AppSettings["DebugMode"];
            int backupPeriod;
            if (int.TryParse(ConfigurationManager.AppSettings["BackupPeriod"], out backupPeriod))
                BackupPeriod = backupPeriod;
        }
        
        /// <summary>
        /// Checks whether the optional parameter for debugging the module
        /// was supplied and is set to true.
        /// </summary>
        /// <returns>True if debug mode has been enabled</returns>
        public static bool IsDebugMode()
        {
            // The comparison is exact and case-sensitive: "True" enables debug mode, while "true"
            // or "TRUE" do not.
            if (!String.IsNullOrEmpty(sDebugMode) && sDebugMode == "True")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the installed version string, or "" when the Installed value is absent or not 1.
        /// On a 64-bit OS it reads the WOW6432Node copy of the key. If Installed is 1 but no
        /// Version value exists, the result is null.
        /// </summary>
        public static string CheckNoahVersion()
        {
            string sVersion = "";            

            if (Environment.Is64BitOperatingSystem)
            {
                object nInstalled = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\WOW6432Node\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Installed", null);
                if (nInstalled != null && (int)nInstalled == 1)
                {
                    sVersion = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\WOW6432Node\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Version", null);
                    return sVersion;
                }
            }
            else
            {
                object nInstalled = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Installed", null);
                if (nInstalled != null && (int)nInstalled == 1)
                {
                    sVersion = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Version", null);
                    return sVersion;
                }
            }

            return sVersion;
        }

        /// <summary>
        /// Shows the top exception message, then walks up to six levels of InnerException, showing
        /// one box per level and stopping at the first null.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message, "lorvoRa Noah 4 (Unhandled Exception)");
            if (e.Exception.InnerException != null)
            {
                MessageBox.Show(e.Exception.InnerException.Message);
                if (e.Exception.InnerException.InnerException != null)
                {
                    MessageBox.Show(e.Exception.InnerException.InnerException.Message, "lorvoRa Noah 4 (Unhandled Exception)");
                    if (e.Exception.InnerException.InnerException.InnerException != null)
                    {
                        MessageBox.Show(e.Exception.InnerException.InnerException.InnerException.Message);
                        if (e.Exception.InnerException.InnerException.InnerException.InnerException != null)
                        {
                            MessageBox.Show(e.Exception.InnerException.InnerException.InnerException.InnerException.Message, "lorvoRa Noah 4 (Unhandled Exception)");
                            if (e.Exception.InnerException.InnerException.InnerException.InnerException.InnerException != null)
                            {
                                MessageBox.Show(e.Exception.InnerException.InnerException.InnerException.InnerException.InnerException.Message);
                                if (e.Exception.InnerException.InnerException.InnerException.InnerException.InnerException.InnerException != null)
                                {
                                    MessageBox.Show(e.Exception.InnerException.InnerException.InnerException.InnerException.InnerException.InnerException.Message, "lorvoRa Noah 4 (Unhandled Exception)");
                                }
                            }
                        }
                    }
                }
            }
        }

        private void App_Exit(object Sender, ExitEventArgs e)
        {
            try
            {
                // The marker file sits in the current directory. File.Delete raises no error when
                // the file is already gone, so the catch handles only real failures.
                File.Delete("$WpfNoah");
            }
            catch (Exception exc)
            {
                if (EventLog.SourceExists("lorvoRa"))
                {
                    NoahLog.WriteEntry(string.Format("$WpfNoah could not be removed because of the following exception: {0}", exc.Message), EventLogEntryType.Information, 3);
                }
            }
        }

        private bool IsProxy()
        {
            // load the key
            string strValue;
            // GetValue returns the "" default when the value is missing but null when the key
            // itself is missing, so both cases are tested below.
            strValue = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\GARSAVIK\\Config\\", "IsNoahClientProxy", "") as string;
            if (strValue == null || string.IsNullOrEmpty(strValue))
            {
                return false;
            }
            else
            {
                // bool.Parse accepts only "True" or "False" regardless of case; any other text
                // throws.
                return bool.Parse(strValue);
            }

        }

        private void App_Startup(Object Sender, StartupEventArgs e)
        {
            if (EventLog.SourceExists("lorvoRa"))
            {
                NoahLog.WriteEntry(string.Format("Noah version: {0}", CheckNoahVersion()), EventLogEntryType.Information, 3);
            }

            // start-up language
            Translator.sUILanguage = "en";


            if (IsDebugMode())
            {
                // Blocks startup on a modal box so a debugger can be attached before
                // initialization continues.
                MessageBox.Show("Stop for debugging....", "lorvoRa Noah 4");
            }

            // The marker is created on every start and removed in App_Exit, so finding it here
            // means the previous run did not exit normally. In that case noahctrl.exe is run
            // hidden with "-r", and startup waits until it ends.
            if (File.Exists("$WpfNoah"))
            {
                MessageBox.Show(((TextBlock)FindResource("RestartNoah")).Text, "lorvoRa Noah Setup", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.Arguments = "-r";
                psi.FileName = "noahctrl.exe";
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.CreateNoWindow = true;
                using (Process restartProcess = Process.Start(psi))
                {
                    restartProcess.WaitForExit();
                }
            }

            // re-create the file
            FileStream fs = File.Create("$WpfNoah");
            // The handle is closed at once; only the file's existence matters.
            fs.Close();

            // assign the business api as null
            BusinessApi = null;

            // get the handle
            try
            {
                // get the handle
                BusinessApi = new BusinessAPI();
                try
                {
                    // set the wait cursor as initializing the business
                    Mouse.OverrideCursor = Cursors.Wait;
                    // Runs with the wait cursor set. Any exception in this inner block shows the
                    // "NotPreferred" text and shuts down before argument parsing.
                    BusinessApi.Initialize("localhost", defaultBackupPeriod: null, callBack: this, appType: NoahAppType.NoahProfessional);

                    BusinessApi.ModulesCanSetPatient(false);
                    BusinessApi.FastViewsEnabled = false;
                    BusinessApi.EditOldActionsAllowed = false;
                
                    // clear the wait cursor
                    Mouse.OverrideCursor = null;
                }
                catch (Exception)
                {
                    MessageBox.Show(Translator.GetString("NotPreferred"), "lorvoRa Noah 4", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Shutdown();
                    return;
                }

                // check whether there are arguments
                if ((e.Args.Length > 0) && (e.Args[0].IndexOf("-c", 0) != -1))
                {
                    // The "-c" test matches anywhere in the argument, but the fields are read at
                    // fixed offsets from its start. For example, "-c00012003451" gives session
                    // "00012" = 12, action "00345" = 345, and module "1" = 1. A field that fails
                    // to parse is set to 0.
                    int.TryParse(e.Args[0].Substring(2, 5), out SelectedSession);
                    int.TryParse(e.Args[0].Substring(7, 5), out SelectedAction4);
                    int.TryParse(e.Args[0].Substring(12, 1), out Launched_Module);
                }

                if ((e.Args.Length > 0) && (e.Args[0].IndexOf("-s", 0) != -1))
                {
                    if (e.Args.Length > 1)
                    {
                        // The checks are not exclusive, so when several tags occur the last
                        // matching one wins; "-de-fr" ends as "fr". The second argument is read
                        // only after a "-s" first argument.
                        if (e.Args[1].IndexOf("-de", 0) != -1)
                        {
                            Translator.sUILanguage = "de";
                        }

                        if (e.Args[1].IndexOf("-en", 0) != -1)
                        {
                            Translator.sUILanguage = "en";
                        }

                        if (e.Args[1].IndexOf("-fr", 0) != -1)
                        {
                            Translator.sUILanguage = "fr";
                        }

                        if (e.Args[1].IndexOf("-hu", 0) != -1)
                        {
                            Translator.sUILanguage = "hu";
                        }

                        if (e.Args[1].IndexOf("-it", 0) != -1)
                        {
                            Translator.sUILanguage = "it";
                        }

                        if (e.Args[1].IndexOf("-nl", 0) != -1)
                        {
                            Translator.sUILanguage = "nl";
                        }
                    }

                    // "-s" selects the mobile window; every other case opens the main window.
                    this.StartupUri = new Uri("NoahMobile.xaml", UriKind.Relative);
                }
                else
                {
                    this.StartupUri = new Uri("NoahWindow.xaml", UriKind.Relative);
                }
            }
            catch (Exception ex)
            {
                // Shows the full exception text, clears the current patient by setting ID 0 if one
                // is selected, logs off the current user, and closes the application.
                MessageBox.Show(ex.ToString(), "lorvoRa Noah 4", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                int PatientID = 0;
                if (BusinessApi != null)
                {
                    if (BusinessApi.CurrentPatient != null)
                        BusinessApi.SetCurrentPatientID(0, out PatientID);
                }

                if (BusinessApi != null)
                {
                    BusinessApi.LogoffCurrentUserID();
                }
                Shutdown();
            }
        }

        public bool GetPatientIDsByInfo(object PatientInfo, out int[] PatientID)
        {
            // The callback methods below all report success and return fixed IDs: patient 652 and
            // user 4.
            PatientID = new int[1] { 652 };
            return true;
        }

        public bool Login(out int UserID)
        {
            UserID = 4;
            return true;
        }

        public bool SetPatientIDByInfo(int[] PatientIDs, out int PatientID)
        {
            PatientID = 652;
            return true;
        }
    }
}
