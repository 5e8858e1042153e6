/*
 * Installs, updates or restarts the target system's services from a modal WPF dialog, choosing the
 * mode from flags on App. The constructor either closes at once or calls InitializeControls, which
 * fills the controls and then blocks in ShowDialog. Loaded, Click_Install and the download
 * callbacks start one of three BackgroundWorkers that stage files from App.sInstPath into
 * App.sNoahPath, swap GAC assemblies, run external installers and report progress. A run counts as
 * successful only when the bar reaches 100, which closes the window; anything less leaves it open
 * with a red bar. The selected code name, IsUpgrade, DoSample, HimsaSetup and ZipPackage carry
 * state from the UI handlers into the workers.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.IO;
using lorvoRa.welritra.Noah;
using System.Xml.Linq;
using System.Xml;
using System.Windows.Controls;
using System.Net;
using System.Diagnostics;
using System.Reflection;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;

namespace NoahCtrl
{
    using EventLog = lorvoRa.bradelor.EventLog;
    using Gac = lorvoRa.bradelor.Gac;
    using Mailslot = lorvoRa.bradelor.Mailslot;
    using Zip = lorvoRa.bradelor.Zip;
    using iprokv0 = lorvoRa.bradelor;

    public partial class NoahCtrlWnd : Window
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name; the null-conditional call does
        /// nothing while no handler is attached.
        /// </summary>
        void NotifyPropertyChanged(String info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        //
        // Staten
        //
        readonly BackgroundWorker UpdaterThread = new BackgroundWorker();
        /// <summary>
        /// Runs InstallThreadDoWork. It is started from Click_Install or from a download completion
        /// callback once the package zip has been copied into App.sInstPath.
        /// </summary>
        readonly BackgroundWorker InstallThread = new BackgroundWorker();
        /// <summary>
        /// Runs RestartThreadDoWork from Loaded (App.DoRestart) or Click_Restart. All three workers
        /// share the ProgressChanged handler, so their reports drive the same bar and message text.
        /// </summary>
        readonly BackgroundWorker RestartThread = new BackgroundWorker();

        /// <summary>
        /// Set by every completion handler when the bar did not reach 100, marking a run that
        /// stopped early on an error path.
        /// </summary>
        readonly Brush RedColor = new SolidColorBrush(Colors.Red);   
        /// <summary>
        /// Captured from the bar's foreground in the constructor so Loaded and Click_Install can
        /// restore the normal colour before a new run.
        /// </summary>
        readonly Brush StdColor;

        /// <summary>
        /// Code name of the selected combo entry, from App.GetCodeName. It keys m_NoahInformations
        /// and is compared to literal code names throughout, so a code name missing from the
        /// dictionary makes those lookups throw KeyNotFoundException.
        /// </summary>
        string m_SelectedNoahStringVersion = "";
        /// <summary>
        /// Index of the selected combo entry, also passed to App.InstallPackage. SelectionChanged
        /// disables Install for index 0, and the workers treat values of 1 and above as requiring
        /// melretix.dll.
        /// </summary>
        private int SelectedNoahVersion;
        /// <summary>
        /// Index of the version found installed when the dialog opened; it is set only in
        /// InitializeControls. SelectionChanged disables Install for any entry below it, so a
        /// downgrade cannot be started.
        /// </summary>
        private int NoahIndex;

        /// <summary>
        /// Set only by TryUnInstallMSI after it removed an existing MSI; UpdaterThreadDoWork reads
        /// it to decide whether server and client settings are rewritten and how services start.
        /// Nothing resets it during the window's lifetime.
        /// </summary>
        private bool IsUpgrade = false;
        /// <summary>
        /// True between DisableControls and EnableControls; NoahCtrl_Closing cancels closing while
        /// it is set.
        /// </summary>
        private bool IsRunning = false;
        /// <summary>
        /// Copied from SampleCB on the UI thread before a worker starts, because the worker must
        /// not touch WPF controls; it selects the sample registration paths in both workers.
        /// </summary>
        private bool DoSample = false;

        /// <summary>
        /// Per-version capability flags looked up by code name. The parameterless default, used for
        /// the placeholder key, has every flag false and SupportDateTime equal to
        /// DateTime.MinValue, so Click_Install would always show the unsupported-version prompt for
        /// it.
        /// </summary>
        private readonly struct NoahInformation
        {
            /// <summary>
            /// Gates the presence check and the GAC install of welritra.dll in both workers.
            /// </summary>
            public bool NeedJv0 { get; }
            /// <summary>
            /// Gates copying the wpfuser and wpfcard files, the long fixed waits in
            /// InstallThreadDoWork and InstallNoahSystemIfRequired, and the command-line path in
            /// UpdateServerSettings.
            /// </summary>
            public bool HasUserAndCard { get; }
            /// <summary>
            /// Gates starting the services after an upgrade in UpdaterThreadDoWork and after the
            /// install in InstallThreadDoWork.
            /// </summary>
            public bool CanBeUpgraded { get; }
            /// <summary>
            /// Chooses the v3.5 registry key and MSI runtime packages in CheckSQL instead of the
            /// v4.0 key and EXE packages.
            /// </summary>
            public bool IsPreSql { get; }
            /// <summary>
            /// Adds 2 s and 5 s waits around client registration in UpdateClientSettingsViaDll.
            /// </summary>
            public bool IsAbove10 { get; }
            /// <summary>
            /// Enables MobileButton in InitializeControls when installing without updating.
            /// </summary>
            public bool HasMobile { get; }
            /// <summary>
            /// On an OS build below 10240, Click_Install refuses versions that have this flag.
            /// </summary>
            public bool Is13OrAbove { get; }
            /// <summary>
            /// Required, together with an installed database or IsRandD, for Install to be enabled
            /// in SelectionChanged; it also enables MobileButton and, with the test path present,
            /// SampleCB.
            /// </summary>
            public bool Is9OrAbove { get; }
            /// <summary>
            /// A value earlier than now makes Click_Install ask the user before going on.
            /// </summary>
            public DateTime SupportDateTime { get; }
            /// <summary>
            /// Decides whether the proxy check boxes and address inputs are usable in
            /// InitializeControls and SelectionChanged.
            /// </summary>
            public bool SupportsProxy { get; }

            /// <summary>
            /// Positional: a table row reads needJv0, hasUserAndCard, canBeUpgraded, isPreSql,
            /// isAbove10, hasMobile, is13OrAbove, is9OrAbove, supportDateTime, supportsProxy, so
            /// swapping two booleans in a row silently changes behaviour.
            /// </summary>
            public NoahInformation(bool needJv0, bool hasUserAndCard, bool canBeUpgraded, bool isPreSql, bool isAbove10, bool hasMobile, bool is13OrAbove, bool is9OrAbove, DateTime supportDateTime, bool supportsProxy)
            {
                NeedJv0 = needJv0;
                HasUserAndCard = hasUserAndCard;
                CanBeUpgraded = canBeUpgraded;
                IsPreSql = isPreSql;
                IsAbove10 = isAbove10;
                HasMobile = hasMobile;
                Is13OrAbove = is13OrAbove;
                Is9OrAbove = is9OrAbove;
                SupportDateTime = supportDateTime;
                SupportsProxy = supportsProxy;
            }
        };

        /// <summary>
        /// Path of the setup executable inside the unpacked package; set per version in
        /// Click_Install or Loaded and run by InstallNoahSystemIfRequired. It is reset to empty
        /// before each run.
        /// </summary>
        private string HimsaSetup = "";
        /// <summary>
        /// Path of the package zip in App.sInstPath. Its folder receives the unpacked parts and
        /// holds the database runtime installers CheckSQL runs, and its file name matches the
        /// download target, which DownloadFileCompletedCallback deletes on error.
        /// </summary>
        private string ZipPackage = "";

        /// <summary>
        /// Keys are code names as returned by App.GetCodeName, and every lookup in this class
        /// indexes it directly, so a selected code name must have an entry. For example, the
        /// 04.16.01.6642 row is the only one whose last argument, supportsProxy, is true.
        /// </summary>
        private readonly SortedDictionary<string, NoahInformation> m_NoahInformations = new SortedDictionary<string, NoahInformation>()
        {
            { "-", new NoahInformation() },
            { "04.10.01.4587", new NoahInformation(true, true, false, false, false, true, false, true, new DateTime(2021,6,30), false) },
            { "04.13.00.5404", new NoahInformation(true, true, false, false, true, true, true, true, new DateTime(2024, 1, 31), false) },
            { "04.15.01.6210", new NoahInformation(true, true, false, false, true, true, true, true, new DateTime(2027, 3, 30), false) },
            { "04.16.01.6642", new NoahInformation(true, true, false, false, true, true, true, true, new DateTime(2100, 1, 1), true) }
        };

        /// <summary>
        /// Constructor
        /// </summary>
        public NoahCtrlWnd()
        {
            // Loads the XAML; the named controls used below exist only after this call.
            InitializeComponent();

            Mailslot.Information("NoahCtrl Start");

            // Removes files that earlier runs could leave in the program directory. File.Delete
            // ignores a missing file but throws when the directory part is missing, so the
            // resource folders are checked first. The path is concatenated without a separator, so
            // it has to end with a backslash.
            string sPath = lorvoRa.wellatra.Environment.GetProgramDirectory();
            if (!String.IsNullOrEmpty(sPath))
            {
                File.Delete(sPath + @"ipromv0.dll");
                File.Delete(sPath + @"ipromv0.pdb");
                File.Delete(sPath + @"melretix.dll");
                File.Delete(sPath + @"melretix.pdb");
                File.Delete(sPath + @"melretix.fix");
                File.Delete(sPath + @"melretix.msi");
                File.Delete(sPath + @"n4config.exe");
                File.Delete(sPath + @"n4update.exe");
                File.Delete(sPath + @"wpfnoah.exe");
                File.Delete(sPath + @"wpfnoah.pdb");
                File.Delete(sPath + @"wpfnoah.exe.config");
                File.Delete(sPath + @"wpfuser.exe");
                File.Delete(sPath + @"wpfuser.pdb");
                File.Delete(sPath + @"wpfuser.exe.config");
                File.Delete(sPath + @"wpfcard.exe");
                File.Delete(sPath + @"wpfcard.pdb");
                File.Delete(sPath + @"wpfcard.exe.config");
                if (Directory.Exists(sPath + @"iprores\en\")) File.Delete(sPath + @"iprores\en\wpfnoah.resources.dll");
                if (Directory.Exists(sPath + @"iprores\de\")) File.Delete(sPath + @"iprores\de\wpfnoah.resources.dll");
                if (Directory.Exists(sPath + @"iprores\nl\")) File.Delete(sPath + @"iprores\nl\wpfnoah.resources.dll");
                if (Directory.Exists(sPath + @"iprores\hu\")) File.Delete(sPath + @"iprores\hu\wpfnoah.resources.dll");
                if (Directory.Exists(sPath + @"iprores\fr\")) File.Delete(sPath + @"iprores\fr\wpfnoah.resources.dll");
            }

            // Check box captions come from the translator and replace the XAML text.
            DeleteCB.Content = wellatra.Translator.GetString("DeleteInstSrc");
            ProxyClientCB.Content = wellatra.Translator.GetString("ProxyClient");
            ProxyServerCB.Content = wellatra.Translator.GetString("ProxyServer");
            SampleCB.Content = wellatra.Translator.GetString("NoahMobileCfgService");

            // WorkerReportsProgress must be true, or ReportProgress throws
            // InvalidOperationException.
            UpdaterThread.WorkerReportsProgress = true;
            InstallThread.WorkerReportsProgress = true;
            RestartThread.WorkerReportsProgress = true;

            // Handlers are attached before any RunWorkerAsync call, which only happens from Loaded
            // or later clicks.
            UpdaterThread.DoWork += UpdaterThreadDoWork;
            InstallThread.DoWork += InstallThreadDoWork;
            RestartThread.DoWork += RestartThreadDoWork;

            UpdaterThread.ProgressChanged += ProgressChanged;
            InstallThread.ProgressChanged += ProgressChanged;
            RestartThread.ProgressChanged += ProgressChanged;

            UpdaterThread.RunWorkerCompleted += UpdaterThreadCompleted;
            InstallThread.RunWorkerCompleted += InstallThreadCompleted;
            RestartThread.RunWorkerCompleted += RestartThreadCompleted;

            // Read after InitializeComponent, when the bar's brush is already set.
            StdColor = ProgressBar.Foreground;

            // SampleCB appears only when the test path exists; Hidden keeps its space in the
            // layout.
            if (Directory.Exists(App.sTestPath))
            {
                SampleCB.Visibility = Visibility.Visible;
            }
            else
            {
                SampleCB.Visibility = Visibility.Hidden;
            }


            // For the three normal exit codes the dialog is skipped when App.IsAborted is set or
            // no mode (updater, install, restart) is requested; Close in the constructor ends the
            // window before it is shown. Any other exit code always shows the dialog.
            if (App.MyExitCode == (int)App.EExitCode.eNormalByMsi ||
                App.MyExitCode == (int)App.EExitCode.eNormal || App.MyExitCode == (int)App.EExitCode.eNoUpgrade)
            {
                if (App.IsAborted)
                {
                    this.Close();
                    return;
                }

                if (!App.IsUpdater && !App.DoInstall && !App.DoRestart)
                {
                    this.Close();
                    return;
                }

                // InitializeControls ends with ShowDialog, so the constructor does not return
                // until the dialog is closed.
                InitializeControls();
            }
            else
            {
                InitializeControls();
            }
        }

        //
        // Methoden
        //
        /// <summary>
        /// Fenster initialisieren
        /// </summary>
        public void InitializeControls()
        {
            // Shows the installed .NET Framework version next to the translated label.
            InstalledVersion.Content = wellatra.Translator.GetString("Version") +
                " (" + lorvoRa.wellatra.Environment.GetInstalledDotNetFrameworkVersionAsString() + ")";

            ProgressBar.Value = 0;

            // Each App.NoahVersions row contributes its first element as the combo text; the same
            // text is later mapped to a code name with App.GetCodeName.
            foreach (string[] ser in App.NoahVersions)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = ser[0];
                NoahVersion.Items.Add(item);
            }


            // Each path box shows its App path only when it is set and exists on disk, otherwise a
            // translated placeholder.
            if (!String.IsNullOrEmpty(App.sInstPath) && Directory.Exists(App.sInstPath))
            {
                TextBoxInstallPath.Text = App.sInstPath;
            }
            else
            {
                TextBoxInstallPath.Text = wellatra.Translator.GetString("PathNotAvailable");
            }

            if (!String.IsNullOrEmpty(App.sNoahPath) && Directory.Exists(App.sNoahPath))
            {
                TextBoxProgramPath.Text = App.sNoahPath;
            }
            else
            {
                TextBoxProgramPath.Text = wellatra.Translator.GetString("PathNotAvailable");
            }

            if (!String.IsNullOrEmpty(App.HimsaPath) && Directory.Exists(App.HimsaPath))
            {
                TextBoxProgramData.Text = App.HimsaPath;
            }
            else
            {
                TextBoxProgramData.Text = wellatra.Translator.GetString("PathNotAvailable");
            }

            if (!String.IsNullOrEmpty(App.sDownPath) && Directory.Exists(App.sDownPath))
            {
                TextBoxDownloadDir.Text = App.sDownPath;
            }
            else
            {
                TextBoxDownloadDir.Text = wellatra.Translator.GetString("PathNotAvailable");
            }

            if (!String.IsNullOrEmpty(App.sCAppPath) && Directory.Exists(App.sCAppPath))
            {
                TextBoxCSharedPath.Text = App.sCAppPath;
            }
            else
            {
                TextBoxCSharedPath.Text = wellatra.Translator.GetString("PathNotAvailable");
            }

            if (!String.IsNullOrEmpty(App.sWorkPath) && Directory.Exists(App.sWorkPath))
            {
                TextBoxWorkingPath.Text = App.sWorkPath;
            }
            else
            {
                TextBoxWorkingPath.Text = wellatra.Translator.GetString("PathNotAvailable");
            }

            // Selects the combo entry whose code name equals the installed version; with no match
            // SelectedIndex stays -1.
            string m_SelectedNoah = App.sNoahVersion;
            foreach (ComboBoxItem item in NoahVersion.Items)
            {
                if (App.GetCodeName(item.Content as string) == m_SelectedNoah)
                {
                    NoahVersion.SelectedItem = item;
                }
            }

            // Both indices start equal; NoahIndex is never changed afterwards, while
            // SelectedNoahVersion follows SelectionChanged.
            SelectedNoahVersion = NoahVersion.SelectedIndex;
            NoahIndex = NoahVersion.SelectedIndex;

            // An index of -1 (no match) or 0 falls back to the first row's code name, so the
            // dictionary lookup below has a key to use.
            if (SelectedNoahVersion <= 0)
            {
                m_SelectedNoahStringVersion = App.GetCodeName(App.NoahVersions[0][0]);
            }
            else
            {
                m_SelectedNoahStringVersion = App.GetCodeName(App.NoahVersions[SelectedNoahVersion][0]);
            }

            // Proxy state is read back from ProxyHelper only for versions that support it;
            // otherwise every proxy control is cleared and disabled.
            var info = m_NoahInformations[m_SelectedNoahStringVersion];
            if (info.SupportsProxy)
            {
                ProxyHelper proxyHelper = new ProxyHelper();

                bool clientCB = proxyHelper.IsClientProxy();
                bool serverCB = proxyHelper.IsServerProxy();

                // Both address inputs start disabled, and each branch enables the one matching the
                // stored role. When both roles are stored, the server branch runs last and wins,
                // leaving only the server box checked.
                ServerInput.IsEnabled = ClientInput.IsEnabled = false;

                if (clientCB)
                {
                    ProxyClientCB.IsEnabled = true;
                    ProxyClientCB.IsChecked = true;
                    ProxyServerCB.IsEnabled = false;
                    ProxyServerCB.IsChecked = false;
                    ServerInput.IsEnabled = false;
                    ClientInput.IsEnabled = true;
                }

                if (serverCB)
                {
                    ProxyServerCB.IsEnabled = true;
                    ProxyServerCB.IsChecked = true;
                    ProxyClientCB.IsEnabled = false;
                    ProxyClientCB.IsChecked = false;
                    ServerInput.IsEnabled = true;
                    ClientInput.IsEnabled = false;
                }

                // ClientInput shows the value behind GetServerAddress and ServerInput the one
                // behind GetClientAddress; the LostFocus handlers write them back the same way
                // round.
                ClientInput.Text = proxyHelper.GetServerAddress();
                ServerInput.Text = proxyHelper.GetClientAddress();
            }
            else
            {
                ProxyClientCB.IsEnabled = ProxyServerCB.IsEnabled = false;
                ProxyClientCB.IsChecked = ProxyServerCB.IsChecked = false;
                ClientInput.IsEnabled = ServerInput.IsEnabled = false;
            }

            // Updater and restart runs are unattended: the version choice is locked and the action
            // buttons are collapsed.
            if (App.IsUpdater || App.DoRestart)
            {
                Mailslot.Debug("Updating...");
                NoahVersion.IsEnabled = false;
                InstallButton.Visibility = Visibility.Collapsed;
                HelpButton.Visibility = Visibility.Collapsed;
                RestartButton.Visibility = Visibility.Collapsed;
                SampleCB.Visibility = Visibility.Collapsed;
                MobileButton.Visibility = Visibility.Collapsed;
            }

            // Install mode shows help, restart and mobile buttons again, overriding the updater
            // block above when both flags are set.
            if (App.DoInstall)
            {
                Mailslot.Debug("Installing...");
                HelpButton.Visibility = Visibility.Visible;
                RestartButton.Visibility = Visibility.Visible;
                MobileButton.Visibility = Visibility.Visible;
            }

            // MobileButton is enabled only for a plain install (DoInstall without IsUpdater) of a
            // version with HasMobile.
            if (App.IsUpdater || App.DoInstall)
            {
                if (App.DoInstall)
                {
                    if (!App.IsUpdater)
                    {
                        if (info.HasMobile)
                        {
                            MobileButton.IsEnabled = true;
                        }
                    }
                }
            }

            // The title gets the App.sGARSAVIKVers text and, when running elevated, a translated
            // administrator suffix.
            if (!String.IsNullOrEmpty(App.sGARSAVIKVers))
            {
                Title += " " + App.sGARSAVIKVers;
            }

            if (App.IsRunAsAdmin())
            {
                Title += " (" + wellatra.Translator.GetString("Administrator") + ")";
            }

            // With no installed version matched, the first entry is selected and Install stays
            // disabled until the user picks another entry.
            if (NoahVersion.SelectedIndex == -1)
            {
                NoahVersion.SelectedIndex = 0;
                InstallButton.IsEnabled = false;
                m_SelectedNoahStringVersion = App.GetCodeName(App.NoahVersions[SelectedNoahVersion][0]);
            }

            Mailslot.Debug("NoahCtrl dialog will be shown.");
            // Modal: blocks here until the dialog closes; Loaded fires during this call and may
            // start a worker.
            ShowDialog();
        }

        //
        // Ereignishandler
        // Dialog wird geschlossen
        private void NoahCtrl_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is refused while a run is marked active, so the window cannot vanish
            // mid-install. The completion handlers call EnableControls before Close, which clears
            // the flag so their Close goes through.
            EventLog.Information("NoahCtrl_Closing");
            if (IsRunning)
            {
                e.Cancel = true;
                return;
            }
        }

        //
        // Ereignishandler
        // Dialog wird aktiviert
        //
        private void NoahCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            EventLog.Information("NoahCtrl_Loaded");
            // Plain updater run: lock the UI and start the update worker straight away.
            if (App.IsUpdater && !App.WithVCDll)
            {
                Mailslot.Debug("Update thread is starting...");
                DisableControls();
                UpdaterThread.RunWorkerAsync();
            }

            // Updater run that also needs the runtime DLL package. For code name 04.04.00.2280 the
            // staging folders are wiped, the 4.4.2 package is downloaded and App.OnlyVCDll is set,
            // so the install worker later skips the uninstall, setup and settings steps; any other
            // version falls back to the plain update worker.
            if (App.IsUpdater && App.WithVCDll)
            {
                if (m_SelectedNoahStringVersion == "04.04.00.2280")
                {
                    UpgradeInfo.Text = wellatra.Translator.GetString("PreparingForNoah49");
                }
                Mailslot.Debug("Update thread is starting...(re-installing lorvoRa Noah)");

                ProgressBar.Foreground = StdColor;
                HimsaSetup = "";

                // App.CanSync returning false stops here, before anything is deleted or
                // downloaded.
                if (!App.CanSync())
                {
                    return;
                }

                // Clears the wipe option; Click_Install only wipes the staging folders when
                // DeleteCB is ticked.
                DeleteCB.IsChecked = false;

                DisableControls();

                // Both staging folders must exist before the download writes into App.sDownPath.
                if (!Directory.Exists(App.sInstPath))
                {
                    Directory.CreateDirectory(App.sInstPath);
                }

                if (!Directory.Exists(App.sDownPath))
                {
                    Directory.CreateDirectory(App.sDownPath);
                }

                if (m_SelectedNoahStringVersion == "04.04.00.2280")
                {
                    DeleteTemporaryFiles();

                    HimsaSetup = App.sInstPath + @"Noah_System_4.4.0_2280\Setup.exe";
                    ZipPackage = App.sInstPath + @"Noah_System_4.4.2_2280_lorvoRa.zip";
                    App.OnlyVCDll = true;
                    // Completion is handled in DownloadFileCompletedWithVCCallback, which copies
                    // the package and starts InstallThread.
                    DownloadFileWithVC(@"https://downloads.example/Noah/Noah_System_4.4.2_2280_lorvoRa.zip");
                }

                else
                {
                    Mailslot.Debug("Update thread is starting...");
                    DisableControls();
                    UpdaterThread.RunWorkerAsync();
                }

            }

            // Independent of the updater branches above; a restart request starts its own worker.
            if (App.DoRestart)
            {
                Mailslot.Debug("Restart thread is running...");
                DisableControls();
                RestartThread.RunWorkerAsync();
            }
        }

        // AssignUsersFullControlToFolder
        private bool AssignUsersFullControlToFolder(string NoahMobilePath)
        {
            // Creates the folder if needed and grants the built-in Users group full control,
            // inherited by subfolders and files, unless an equal rule is already present. Any
            // exception, for example missing rights to change the ACL, is logged and returns
            // false; Click_Install then checks again whether the folder exists.
            EventLog.Information("AssignUsersFullControlToFolder");
            try
            {
                // CreateDirectory does nothing when the folder already exists, so the ACL step
                // also runs for an existing folder.
                Directory.CreateDirectory(NoahMobilePath);

                System.Security.AccessControl.DirectorySecurity Ds = Directory.GetAccessControl(NoahMobilePath);

                // Skips the write when an identical allow rule is present, so repeated calls add
                // no duplicate entries.
                if (UsersHaveFullControl(Ds)) return true;

                // The account name comes from the well-known SID, so the rule names the group
                // correctly on systems where it carries a localized name.
                FileSystemAccessRule fsAccessRule = new FileSystemAccessRule(GetUserAccount().ToString(),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow);

                Ds.AddAccessRule(fsAccessRule);
                // The changed descriptor is written back here; until then AddAccessRule only
                // changes the in-memory copy.
                Directory.SetAccessControl(NoahMobilePath, Ds);
            }

            catch (Exception ex)
            {
                iprokv0.EventLog.Error("AssignUsersFullControlToFolder Error: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// UsersHaveFullControl
        /// </summary>
        /// <param name="Sec"></param>
        /// <returns></returns>
        private bool UsersHaveFullControl(FileSystemSecurity Sec)
        {
            // Matches only an allow rule with full control and both container and object
            // inheritance for Users; narrower rights or other inheritance do not count. Explicit
            // and inherited rules are both searched, translated to NTAccount so they compare with
            // the account below through IdentityReference equality.
            var usersAccount = GetUserAccount();

            return Sec.GetAccessRules(true, true, typeof(NTAccount)).
                OfType<FileSystemAccessRule>().
                Any(r => r.FileSystemRights == FileSystemRights.FullControl &&
                  r.AccessControlType == AccessControlType.Allow &&
                  r.InheritanceFlags == (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit) &&
                  r.IdentityReference == usersAccount);
        }

        /// <summary>
        ///  GetUserAccount
        /// </summary>
        /// <returns></returns>
        private NTAccount GetUserAccount()
        {
            // BuiltinUsersSid needs no domain SID, hence null; Translate returns the local name of
            // the group, which differs by Windows language.
            var sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            var usersAccount = (NTAccount)sid.Translate(typeof(NTAccount));

            return usersAccount;
        }


        //
        // Asynchrone Aktionen
        // Service Restart
        //
        private void RestartThreadDoWork(object Sender, DoWorkEventArgs e)
        {
            // Restarts the services in the background. A machine set up as proxy server only stops
            // them and reports 100, which closes the window; otherwise the translated messages
            // reported here appear in ProgressMsg step by step.
            EventLog.Information("RestartThreadDoWork");

            ProxyHelper proxyHelper = new ProxyHelper();
            if (proxyHelper.IsServerProxy())
            {
                App.CloseNoahService();
                RestartThread.ReportProgress(100);
                return;
            }

            // Removes the $WpfNoah marker in the work path before restarting; Click_Mobile refuses
            // to run while this marker exists.
            if (File.Exists(App.sWorkPath + @"$WpfNoah"))
            {
                File.Delete(App.sWorkPath + @"$WpfNoah");
            }

            // Stop, then start; each step reports its percentage first, so the bar moves before
            // the blocking call.
            RestartThread.ReportProgress(25, wellatra.Translator.GetString("StartNoahServices"));
            App.CloseNoahService();

            RestartThread.ReportProgress(75, wellatra.Translator.GetString("StartNoahServices"));
            App.StartNoahService();

            RestartThread.ReportProgress(80);

            Mailslot.Information("##### StartNoahServices");

            // Looks up an installed service whose name contains the text; only the presence of
            // such a service is checked, its Status is not read.
            var Check_isClientOK = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Contains("NoahClient"));
            if (Check_isClientOK == null)
            {
                Mailslot.Information("NOAH Client NICHT gestartet");
                EventLog.Information("NOAH Client NICHT gestartet");
            }
            else
            {
                Mailslot.Information("NOAH Client gestartet");
                RestartThread.ReportProgress(90, wellatra.Translator.GetString("NOAH Client Start OK"));
            }
            // Fixed 2 s pauses between the checks; they do not wait for any service state.
            System.Threading.Thread.Sleep(2000);

            var Check_isServerOK = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Contains("NoahServer"));
            // Concatenating null yields an empty string, so the log line holds only the prefix
            // when no service was found; otherwise the object's ToString text is appended.
            string ServerCheck = "NOAH Server " + Check_isServerOK;
            Mailslot.Information(ServerCheck);
            if (Check_isServerOK == null)
            {
                Mailslot.Information("NOAH Server NICHT gestartet");
                EventLog.Information("NOAH Server NICHT gestartet");
            }
            else
            {
                Mailslot.Information("NOAH Server gestartet");
                RestartThread.ReportProgress(95, wellatra.Translator.GetString("NOAH Server Start OK"));
            }

            System.Threading.Thread.Sleep(2000);

            RestartThread.ReportProgress(99, wellatra.Translator.GetString("Close NOAH Control"));
            System.Threading.Thread.Sleep(2000);
            // Reaching 100 is what makes RestartThreadCompleted close the window.
            RestartThread.ReportProgress(100);

        }

        /// <summary>
        /// Asynchrone Aktion - Update
        /// </summary>
        private void UpdaterThreadDoWork(object Sender, DoWorkEventArgs e)
        {
            // Update flow for an installed system: stop services, remove an older MSI and the two
            // GAC assemblies, install the new ones from App.sInstPath, copy program files into
            // App.sNoahPath, then rewrite settings when an MSI was removed. Any failed step logs,
            // reports a percentage below 100 with an error text and returns, which leaves the bar
            // red and the window open.
            EventLog.Information("UpdaterThreadDoWork");
            Mailslot.Information("UpdaterThreadDoWork");

            ProxyHelper proxyHelper = new ProxyHelper();

            // Creating an event source needs administrative rights; it happens only once, later
            // runs find the source.
            if (!System.Diagnostics.EventLog.SourceExists("lorvoRa"))
            {
                System.Diagnostics.EventLog.CreateEventSource("lorvoRa", "lorvoRa Noah");
            }

            UpdaterThread.ReportProgress(10, wellatra.Translator.GetString("CloseNoahServices"));
            // Services are stopped before any assembly or program file below is replaced.
            App.CloseNoahService();

            System.Threading.Thread.Sleep(300);
            UpdaterThread.ReportProgress(25, wellatra.Translator.GetString("UpdateNxInterface"));
            // TryUnInstallMSI also sets IsUpgrade when it found and removed an old MSI, which
            // decides the settings steps at the end.
            if (!TryUnInstallMSI())
            {
                EventLog.Error("MSI Uninstall Failed NoahCtrl_Error001: " + wellatra.Translator.GetString("NoahCtrl_Error001"));
                UpdaterThread.ReportProgress(50, wellatra.Translator.GetString("NoahCtrl_Error001"));
                return;
            }

            UpdaterThread.ReportProgress(50, wellatra.Translator.GetString("UpdateNxInterface"));

            // A non-empty result means the assembly is registered; that same value is passed to
            // GacUninstall, and any non-zero return aborts the update.
            string psVersion = iprokv0.Gac.IsInstalled("melretix");

            if (!string.IsNullOrEmpty(psVersion))
            {
                if (lorvoRa.bradelor.Gac.GacUninstall(psVersion) != 0)
                {
                    iprokv0.EventLog.Error("iprokv0GacUninstall_melretix NoahCtrl_Error002: " + wellatra.Translator.GetString("NoahCtrl_Error002"));
                    UpdaterThread.ReportProgress(50, wellatra.Translator.GetString("NoahCtrl_Error002"));
                    return;
                }

            }

            UpdaterThread.ReportProgress(60, wellatra.Translator.GetString("UpdateNxInterface"));

            // Same removal for welritra; its error reports 60, so the bar shows where the run
            // stopped.
            string jvVersion = iprokv0.Gac.IsInstalled("welritra");

            if (!string.IsNullOrEmpty(jvVersion))
            {
                if (lorvoRa.bradelor.Gac.GacUninstall(jvVersion) != 0)
                {
                    iprokv0.EventLog.Error("iprokv0GacUninstall_welritra NoahCtrl_Error010: " + wellatra.Translator.GetString("NoahCtrl_Error010"));
                    UpdaterThread.ReportProgress(60, wellatra.Translator.GetString("NoahCtrl_Error010"));
                    return;
                }
            }

            UpdaterThread.ReportProgress(70, wellatra.Translator.GetString("UpdateNxInterface"));
            // Short pause after the GAC changes before the new files are checked.
            System.Threading.Thread.Sleep(1000);

            // melretix.dll is required only for combo index 1 or higher, welritra.dll only when
            // the table sets NeedJv0. Both files are checked before either new assembly is
            // installed, so a missing file stops before the GAC receives anything new.
            if (SelectedNoahVersion >= 1)
            {
                if (!File.Exists(App.sInstPath + @"melretix.dll"))
                {
                    iprokv0.EventLog.Error("FileNotExist melretix.dll NoahCtrl_Error009: " + wellatra.Translator.GetString("NoahCtrl_Error009"));
                    UpdaterThread.ReportProgress(70, wellatra.Translator.GetString("NoahCtrl_Error009"));
                    return;
                }
            }

            var info = m_NoahInformations[m_SelectedNoahStringVersion];

            if (info.NeedJv0)
            {
                if (!File.Exists(App.sInstPath + @"welritra.dll"))
                {
                    iprokv0.EventLog.Error("FileNotExist welritra.dll NoahCtrl_Error011: " + wellatra.Translator.GetString("NoahCtrl_Error011"));
                    UpdaterThread.ReportProgress(30, wellatra.Translator.GetString("NoahCtrl_Error011"));
                    return;
                }
            }

            if (SelectedNoahVersion >= 1)
            {
                // GacInstall returns 0 on success; any other code is appended in parentheses after
                // the translated message.
                uint ret = Gac.GacInstall(App.sInstPath + @"melretix.dll");
                if (ret != 0)
                {
                    string err = wellatra.Translator.GetString("NoahCtrl_Error003") + " (" + ret.ToString() + ")";
                    iprokv0.EventLog.Error("iprokv0GacInstall_melretix NoahCtrl_Error003: " + wellatra.Translator.GetString("NoahCtrl_Error003"));
                    UpdaterThread.ReportProgress(75, err);
                    return;
                }
            }

            if (info.NeedJv0)
            {
                Mailslot.Information("SelectedNoahVersion 4++");
                uint ret = lorvoRa.bradelor.Gac.GacInstall(App.sInstPath + @"welritra.dll");
                if (ret != 0)
                {
                    string err = wellatra.Translator.GetString("NoahCtrl_Error012") + " (" + ret.ToString() + ")";
                    iprokv0.EventLog.Error("iprokv0GacInstall_welritra NoahCtrl_Error012: " + wellatra.Translator.GetString("NoahCtrl_Error012"));
                    UpdaterThread.ReportProgress(75, err);
                    return;
                }
            }

            UpdaterThread.ReportProgress(80, wellatra.Translator.GetString("UpdateNxInterface"));
            // The target folder is created on a first update, and all six fix files are removed so
            // that only the one copied below remains.
            if (!Directory.Exists(App.sNoahPath))
            {
                Directory.CreateDirectory(App.sNoahPath);
            }
            File.Delete(App.sNoahPath + @"ipronoad.fix");
            File.Delete(App.sNoahPath + @"ip10noad.fix");
            File.Delete(App.sNoahPath + @"ip15noad.fix");
            File.Delete(App.sNoahPath + @"ipronoar.fix");
            File.Delete(App.sNoahPath + @"ip10noar.fix");
            File.Delete(App.sNoahPath + @"ip15noar.fix");
            Mailslot.Information("WPFNoah Copy");
            // Copies overwrite existing files; wpfuser and wpfcard are copied only for versions
            // with HasUserAndCard.
            File.Copy(App.sInstPath + @"wpfnoah.exe", App.sNoahPath + @"wpfnoah.exe", true);

            if (info.HasUserAndCard)
            {
                try
                {
                    File.Copy(App.sInstPath + @"wpfuser.exe", App.sNoahPath + @"wpfuser.exe", true);
                    File.Copy(App.sInstPath + @"wpfcard.exe", App.sNoahPath + @"wpfcard.exe", true);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            // Must run before anything replaces the installed config, because it reads
            // BackupPeriod from the installed wpfnoah.exe.config.
            TransferUserPreferences(App.sInstPath, App.sNoahPath);

            File.Copy(App.sInstPath + @"ipromv0.dll", App.sNoahPath + @"ipromv0.dll", true);
            File.Copy(App.sInstPath + @"melretix.dll", App.sNoahPath + @"melretix.dll", true);
            if (File.Exists(App.sInstPath + @"welritra.dll"))
            {
                File.Copy(App.sInstPath + @"welritra.dll", App.sNoahPath + @"welritra.dll", true);
            }
            // Exactly one fix file from App.sProgPath is copied, and only when it is the sole one
            // of the three present. With ip10noar.fix alone the first branch copies it; with
            // ip10noar.fix and ip15noar.fix both present no branch matches and none is copied.
            if (File.Exists(App.sProgPath + @"ip10noar.fix") && !File.Exists(App.sProgPath + @"ip15noar.fix") && !File.Exists(App.sProgPath + @"ipronoar.fix"))
            {
                File.Copy(App.sProgPath + @"ip10noar.fix", App.sNoahPath + @"ip10noar.fix", true);
            }
            if (!File.Exists(App.sProgPath + @"ip10noar.fix") && File.Exists(App.sProgPath + @"ip15noar.fix") && !File.Exists(App.sProgPath + @"ipronoar.fix"))
            {
                File.Copy(App.sProgPath + @"ip15noar.fix", App.sNoahPath + @"ip15noar.fix", true);
            }
            if (!File.Exists(App.sProgPath + @"ip10noar.fix") && !File.Exists(App.sProgPath + @"ip15noar.fix") && File.Exists(App.sProgPath + @"ipronoar.fix"))
            {
                File.Copy(App.sProgPath + @"ipronoar.fix", App.sNoahPath + @"ipronoar.fix", true);
            }

            // Debug symbols and debug runtime DLLs are dropped from the staging folder.
            File.Delete(App.sInstPath + @"wpfnoah.pdb");
            File.Delete(App.sInstPath + @"wpfuser.pdb");
            File.Delete(App.sInstPath + @"wpfcard.pdb");
            File.Delete(App.sInstPath + @"ipromv0.pdb");
            File.Delete(App.sInstPath + @"melretix.pdb");
            File.Delete(App.sInstPath + @"welritra.pdb");
            File.Delete(App.sInstPath + @"concrt140d.dll");
            File.Delete(App.sInstPath + @"msvcp140d.dll");
            File.Delete(App.sInstPath + @"mfc140d.dll");
            File.Delete(App.sInstPath + @"ucrtbased.dll");
            File.Delete(App.sInstPath + @"vccorlib140d.dll");
            File.Delete(App.sInstPath + @"vcruntime140d.dll");

            // App.Noah4InstallDir returns null when no install folder is known; then the release
            // runtime DLLs are not copied.
            var Noah4InstDir = App.Noah4InstallDir();
            if (Noah4InstDir != null)
            {
                File.Copy(App.sInstPath + @"concrt140.dll", Noah4InstDir + @"concrt140.dll", true);
                File.Copy(App.sInstPath + @"msvcp140.dll", Noah4InstDir + @"msvcp140.dll", true);
                File.Copy(App.sInstPath + @"mfc140.dll", Noah4InstDir + @"mfc140.dll", true);
                File.Copy(App.sInstPath + @"ucrtbase.dll", Noah4InstDir + @"ucrtbase.dll", true);
                File.Copy(App.sInstPath + @"vccorlib140.dll", Noah4InstDir + @"vccorlib140.dll", true);
                File.Copy(App.sInstPath + @"vcruntime140.dll", Noah4InstDir + @"vcruntime140.dll", true);

            }

            // Staged program files are removed once copied, so a later run needs a freshly
            // unpacked package.
            File.Delete(App.sInstPath + @"wpfnoah.exe");
            File.Delete(App.sInstPath + @"wpfnoah.exe.config");
            File.Delete(App.sInstPath + @"wpfuser.exe");
            File.Delete(App.sInstPath + @"wpfuser.exe.config");
            File.Delete(App.sInstPath + @"wpfcard.exe");
            File.Delete(App.sInstPath + @"wpfcard.exe.config");
            File.Delete(App.sInstPath + @"ipromv0.dll");
            File.Delete(App.sInstPath + @"melretix.dll");
            File.Delete(App.sInstPath + @"welritra.dll");
            File.Delete(App.sInstPath + @"NoahLogExporter.exe");
            File.Delete(App.sInstPath + @"ICSharpCode.SharpZipLib.dll");


            // Settings are rewritten only when TryUnInstallMSI removed an MSI in this run;
            // DoSample selects the sample database interface instead of melretix.dll.
            if (IsUpgrade)
            {

                UpdaterThread.ReportProgress(85, wellatra.Translator.GetString("UpdateSrvSettings"));
                System.Threading.Thread.Sleep(1000);
                if (DoSample)
                {
                    if (!UpdateServerSettingsSample())
                    {
                        iprokv0.EventLog.Error("UpdateServerSettingsSample NoahCtrl_Error004: " + wellatra.Translator.GetString("NoahCtrl_Error004"));
                        UpdaterThread.ReportProgress(98, wellatra.Translator.GetString("NoahCtrl_Error004"));
                        return;
                    }
                }
                else
                {
                    if (!UpdateServerSettings())
                    {
                        iprokv0.EventLog.Error("UpdateServerSettings NoahCtrl_Error004: " + wellatra.Translator.GetString("NoahCtrl_Error004"));
                        UpdaterThread.ReportProgress(98, wellatra.Translator.GetString("NoahCtrl_Error004"));
                        return;
                    }
                }
            }

            Mailslot.Information("StartNoahServices");

            UpdaterThread.ReportProgress(90, wellatra.Translator.GetString("StartNoahServices"));
            // A proxy server machine never starts services here. Otherwise an upgrade starts them
            // only for versions with CanBeUpgraded, and a run without an MSI removal always starts
            // them.
            if (!proxyHelper.IsServerProxy())
            {
                if (IsUpgrade)
                {
                    if (info.CanBeUpgraded)
                    {
                        EventLog.Information("StartNoahServices");
                        App.StartNoahService();
                    }
                }
                else
                {
                    EventLog.Information("StartNoahServices");
                    App.StartNoahService();
                }
            }

            // Client registration follows the service start and uses the same IsUpgrade and
            // DoSample choice as the server step.
            if (IsUpgrade)
            {
                UpdaterThread.ReportProgress(92, wellatra.Translator.GetString("UpdateCltSettings"));
                System.Threading.Thread.Sleep(1000);
                if (DoSample)
                {
                    if (!UpdateClientSettingsSample())
                    {
                        iprokv0.EventLog.Error("UpdateClientSettingsSample NoahCtrl_Error005: " + wellatra.Translator.GetString("NoahCtrl_Error005"));
                        UpdaterThread.ReportProgress(96, wellatra.Translator.GetString("NoahCtrl_Error005"));
                        return;
                    }
                }
                else
                {
                    if (!UpdateClientSettingsViaDll())
                    {
                        iprokv0.EventLog.Error("UpdateClientSettingsViaDll NoahCtrl_Error005: " + wellatra.Translator.GetString("NoahCtrl_Error005"));
                        UpdaterThread.ReportProgress(96, wellatra.Translator.GetString("NoahCtrl_Error005"));
                        return;
                    }
                }
            }

            System.Threading.Thread.Sleep(1000);
            // Reaching 100 makes UpdaterThreadCompleted close the window.
            UpdaterThread.ReportProgress(100);
        }

        /// <summary>
        /// TransferUserPreferences: takes the backup period of the installed wpfnoah.exe.config into the new one
        /// </summary>
        /// <param name="InstPath"></param>
        /// <param name="NoahPath"></param>
        private void TransferUserPreferences(string InstPath, string NoahPath)
        {
            // Carries BackupPeriod from the installed config into the staged one, copies the
            // staged config over the installed one and, for HasUserAndCard, copies the two other
            // configs. Any failure while reading or editing (a missing file on a first install, a
            // missing key, a non-numeric value) is logged and the staged config is copied
            // unchanged.
            try
            {
                XDocument wpfnoah_exe_config_installpath = XDocument.Load(InstPath + @"wpfnoah.exe.config");
                XDocument wpfnoah_exe_config_noahpath = XDocument.Load(NoahPath + @"wpfnoah.exe.config");

                // Local function returning the value attribute of the appSettings add element with
                // key BackupPeriod; First throws InvalidOperationException when no such element
                // exists, which the catch handles.
                XAttribute BackupPeriod(XDocument config) => config.Element("configuration").Element("appSettings").Elements("add").First(a => (string)a.Attribute("key") == "BackupPeriod").Attribute("value");
                // int.Parse normalises the number, so ' 14' becomes '14'; a value such as 'abc'
                // throws FormatException and the staged value stays as shipped.
                BackupPeriod(wpfnoah_exe_config_installpath).Value = int.Parse(BackupPeriod(wpfnoah_exe_config_noahpath).Value).ToString();

                wpfnoah_exe_config_installpath.Save(InstPath + $@"wpfnoah.exe.config");
            }
            catch (Exception ex)
            {
                iprokv0.EventLog.Information("TransferUserPreferences Error: " + ex.Message);
            }

            // Runs whether or not the edit succeeded; this copy sits outside the try, so its
            // errors leave the worker and end the run.
            File.Copy(InstPath + @"wpfnoah.exe.config", NoahPath + @"wpfnoah.exe.config", true);

            var info = m_NoahInformations[m_SelectedNoahStringVersion];
            if (info.HasUserAndCard)
            {
                try
                {
                    File.Copy(InstPath + @"wpfuser.exe.config", NoahPath + @"wpfuser.exe.config", true);
                    File.Copy(InstPath + @"wpfcard.exe.config", NoahPath + @"wpfcard.exe.config", true);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// DisableMobileConnection: switches Noah Mobile (cloud and LAN) off in the NoahAppCfg file, as the agreement dialog's cancel does
        /// </summary>
        private void DisableMobileConnection()
        {
            // Reads the shared app config from the common application data path, turns cloud and
            // LAN off and writes it back; InstallThreadDoWork calls it after copying the program
            // files.
            NoahAppCfg cfg = new NoahAppCfg(NoahAppCfg.CommonAppDataPath());
            cfg.EnableCloud(false);
            cfg.EnableLan(false);
            cfg.Write();
        }

        /// <summary>
        /// InstallSample
        /// </summary>
        /// <param name="ReportStep"></param>
        private void InstallSample(int ReportStep)
        {
            // Puts the sample database files from App.sTestPath in place: refreshes the command
            // enum assembly in the GAC and copies the sample executable, its config and database
            // DLL into the folder named in the registry. Each failure logs and reports ReportStep
            // with an error text, then returns; the caller goes on regardless, since nothing is
            // returned.
            Mailslot.Information("InstallSample");
            string psVersion = iprokv0.Gac.IsInstalled("NoahDatabaseCoreCeSample_CommandEnum.dll");
            EventLog.Information("InstallSample");
            if (!string.IsNullOrEmpty(psVersion))
            {
                if (lorvoRa.bradelor.Gac.GacUninstall(psVersion) != 0)
                {
                    iprokv0.EventLog.Error("iprokv0GacUninstall_SampleDll NoahCtrl_Error014: " + wellatra.Translator.GetString("NoahCtrl_Error014"));
                    InstallThread.ReportProgress(ReportStep, wellatra.Translator.GetString("NoahCtrl_Error014"));
                    return;
                }
            }

            if (!File.Exists(App.sTestPath + @"NoahDatabaseCoreCeSample_CommandEnum.dll"))
            {
                iprokv0.EventLog.Error("FileNotExist NoahDatabaseCoreCeSampleCommandEnum.dll NoahCtrl_Error014: " + wellatra.Translator.GetString("NoahCtrl_Error014"));
                InstallThread.ReportProgress(ReportStep, wellatra.Translator.GetString("NoahCtrl_Error014"));
                return;
            }

            if (lorvoRa.bradelor.Gac.GacInstall(App.sTestPath + @"NoahDatabaseCoreCeSample_CommandEnum.dll") != 0)
            {
                iprokv0.EventLog.Error("iprokv0GacInstall NoahDatabaseCoreCeSampleCommandEnum.dll NoahCtrl_Error014: " + wellatra.Translator.GetString("NoahCtrl_Error014"));
                InstallThread.ReportProgress(ReportStep, wellatra.Translator.GetString("NoahCtrl_Error014"));
                return;
            }

            if (!File.Exists(App.sTestPath + @"NoahDatabaseCoreCeSample.dll"))
            {
                iprokv0.EventLog.Error("FileNotExist NoahDatabaseCoreCeSample.dll NoahCtrl_Error014: " + wellatra.Translator.GetString("NoahCtrl_Error014"));
                InstallThread.ReportProgress(ReportStep, wellatra.Translator.GetString("NoahCtrl_Error014"));
                return;
            }

            if (!File.Exists(App.sTestPath + @"SampleBusinessSystem.exe"))
            {
                iprokv0.EventLog.Error("FileNotExist SampleBusinessSystem.exe NoahCtrl_Error014: " + wellatra.Translator.GetString("NoahCtrl_Error014"));
                InstallThread.ReportProgress(ReportStep, wellatra.Translator.GetString("NoahCtrl_Error014"));
                return;
            }

            if (!File.Exists(App.sTestPath + @"SampleBusinessSystem.exe.config"))
            {
                iprokv0.EventLog.Error("FileNotExist SampleBusinessSystem.exe.config NoahCtrl_Error014: " + wellatra.Translator.GetString("NoahCtrl_Error014"));
                InstallThread.ReportProgress(ReportStep, wellatra.Translator.GetString("NoahCtrl_Error014"));
                return;
            }

            // Unlike HimsaInstallationPath this reads the key without WOW6432Node. A missing value
            // leaves o null, and (string)null plus a file name gives just the file name, resolved
            // against the current directory.
            object o = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\HIMSA\InstallationInfo\Noah\v4\", "InstallPath", null);

            string Sample_SampleBusinessSystem = (string)o + @"SampleBusinessSystem.exe";
            string Sample_SampleBusinessSystem_Config = (string)o + @"SampleBusinessSystem.exe.config";
            string Sample_NoahDatabase = (string)o + @"NoahDatabaseCoreCeSample.dll";
            File.Copy(App.sTestPath + @"SampleBusinessSystem.exe", Sample_SampleBusinessSystem, true);
            File.Copy(App.sTestPath + @"SampleBusinessSystem.exe.config", Sample_SampleBusinessSystem_Config, true);
            File.Copy(App.sTestPath + @"NoahDatabaseCoreCeSample.dll", Sample_NoahDatabase, true);
        }


        /// <summary>
        /// Asynchrone Aktion - Installation
        /// </summary>
        private void InstallThreadDoWork(object Sender, DoWorkEventArgs e)
        {
            // Full install flow: unpacks ZipPackage, removes older products and GAC assemblies,
            // lets App.InstallPackage stage files, installs runtimes and the system setup, copies
            // program files into App.sNoahPath, writes server and client settings and finally
            // reports 100 with a success message. With App.OnlyVCDll set, the uninstall, setup,
            // second service stop and settings steps are skipped.
            Mailslot.Information("InstallThreadDoWork");

            if (!System.Diagnostics.EventLog.SourceExists("lorvoRa"))
            {
                System.Diagnostics.EventLog.CreateEventSource("lorvoRa", "lorvoRa Noah");
            }

            // The $WpfNoah marker is removed first, as in the restart flow.
            if (File.Exists(App.sWorkPath + @"$WpfNoah"))
            {
                File.Delete(App.sWorkPath + @"$WpfNoah");
            }

            ProxyHelper proxyHelper = new ProxyHelper();

            Mailslot.Information("ZipPackage " + ZipPackage);
            // Without the zip the unpack step is skipped and the flow continues with whatever
            // App.sInstPath already holds.
            if (File.Exists(ZipPackage))
            {
                Mailslot.Information("NoahCtrl Unzipping lorvoRa_NOAH.zip");
                EventLog.Information("NoahCtrl Unzipping lorvoRa_NOAH.zip");
                // Opened as an OPC package, so the zip has to carry a content-types part; each
                // part's content type decides how it is handled.
                using (System.IO.Packaging.Package package = System.IO.Packaging.Package.Open(ZipPackage, FileMode.Open, FileAccess.Read))
                {
                    InstallThread.ReportProgress(0, wellatra.Translator.GetString("Unzipping"));
                    int percents = 1;
                    int all = 0;
                    // First pass only counts the parts for the percentage.
                    foreach (System.IO.Packaging.PackagePart _part in package.GetParts())
                    {
                        all++;
                    }
                    foreach (System.IO.Packaging.PackagePart part in package.GetParts())
                    {
                        // Plain binary parts are written next to the zip under their own file
                        // name.
                        if (part.ContentType == @"application/octet-stream")
                        {
                            // Only the last segment of the part URI is kept, so parts from
                            // subfolders land flat beside the zip, and FileMode.Create lets a
                            // later part with the same name overwrite an earlier one.
                            string newFile = System.IO.Path.GetFileName(part.Uri.OriginalString);
                            using (FileStream fout = new FileStream(System.IO.Path.GetDirectoryName(ZipPackage) + @"\" + newFile, FileMode.Create))
                            {
                                CopyStream(part.GetStream(), fout);
                            }
                            Mailslot.Debug(newFile);
                        }

                        // Nested zip parts are written next to the zip and then unpacked.
                        if (part.ContentType == @"application/zip")
                        {
                            string newFile = System.IO.Path.GetFileName(part.Uri.OriginalString);
                            using (FileStream fout = new FileStream(System.IO.Path.GetDirectoryName(ZipPackage) + @"\" + newFile, FileMode.Create))
                            {
                                CopyStream(part.GetStream(), fout);
                            }
                            // Unpacks into App.sInstPath, which is also the zip's own folder
                            // because ZipPackage always lives there.
                            Zip.Unzip(System.IO.Path.GetDirectoryName(ZipPackage) + @"\" + newFile, App.sInstPath);
                            Mailslot.Debug(newFile);
                        }

                        // Progress per part is 100 divided by the part count, cast down: with 3
                        // parts the reports are 33, 66 and 100, with 4 parts 25, 50, 75 and 100.
                        double n = 100d / all;
                        InstallThread.ReportProgress((int)(n * percents++), wellatra.Translator.GetString("Unzipping"));
                    }
                    // Resets the bar to 0; ProgressChanged ignores reports while the bar sits at
                    // 100, and only a 0 report clears it.
                    InstallThread.ReportProgress(0);
                }
            }

            Mailslot.Information("NoahCtrl InstallNxInterface");
            EventLog.Information("NoahCtrl InstallNxInterface");
            InstallThread.ReportProgress(0, wellatra.Translator.GetString("InstallNxInterface"));

            System.Threading.Thread.Sleep(1000);
            InstallThread.ReportProgress(5, wellatra.Translator.GetString("InstallNxInterface"));
            System.Threading.Thread.Sleep(1000);



            System.Threading.Thread.Sleep(2000);
            InstallThread.ReportProgress(10, wellatra.Translator.GetString("TryUninstallNoah3"));
            Mailslot.Information("NoahCtrl TryUninstallNoah3");

            // OnlyVCDll, set for the runtime-DLL package in Loaded, skips removing the older
            // engine.
            if (!App.OnlyVCDll)
            {
                EventLog.Information("NoahCtrl TryUninstallNoah3");
                TryUnInstallNoah3();
            }

            InstallThread.ReportProgress(20, wellatra.Translator.GetString("CloseNoahServices"));
            Mailslot.Information("NoahCtrl CloseNoahServices");
            // Services are stopped in every mode before assemblies are replaced.
            App.CloseNoahService();
            EventLog.Information("CloseNoahServices");

            // TryUnInstallMSI may set IsUpgrade here too, though only UpdaterThreadDoWork reads
            // that flag.
            if (!App.OnlyVCDll)
            {
                if (!TryUnInstallMSI())
                {
                    EventLog.Error("TryUnInstallMSI NoahCtrl_Error001: " + wellatra.Translator.GetString("NoahCtrl_Error001"));
                    InstallThread.ReportProgress(30, wellatra.Translator.GetString("NoahCtrl_Error001"));
                    return;
                }
            }
            Mailslot.Information("NoahCtrl InstallNxInterface");
            InstallThread.ReportProgress(25, wellatra.Translator.GetString("InstallNxInterface"));
            System.Threading.Thread.Sleep(1000);

            string psVersion = iprokv0.Gac.IsInstalled("melretix");

            if (!string.IsNullOrEmpty(psVersion))
            {
                if (lorvoRa.bradelor.Gac.GacUninstall(psVersion) != 0)
                {
                    iprokv0.EventLog.Error("iprokv0GacUninstall_melretix NoahCtrl_Error002: " + wellatra.Translator.GetString("NoahCtrl_Error002"));
                    InstallThread.ReportProgress(30, wellatra.Translator.GetString("NoahCtrl_Error002"));
                    return;
                }
            }

            Mailslot.Information("NoahCtrl iprokv0GacUninstall_melretix OK");
            EventLog.Information("iprokv0GacUninstall_melretix OK");

            string jvVersion = iprokv0.Gac.IsInstalled("welritra");

            if (!string.IsNullOrEmpty(jvVersion))
            {
                if (lorvoRa.bradelor.Gac.GacUninstall(jvVersion) != 0)
                {
                    iprokv0.EventLog.Error("iprokv0GacUninstall_welritra NoahCtrl_Error010" + wellatra.Translator.GetString("NoahCtrl_Error010"));
                    InstallThread.ReportProgress(30, wellatra.Translator.GetString("NoahCtrl_Error010"));
                    return;
                }
            }

            Mailslot.Information("NoahCtrl iprokv0GacUninstall_welritra OK");
            EventLog.Information("iprokv0GacUninstall_welritra OK");

            // Looked up before App.InstallPackage; the table row decides the welritra and
            // HasUserAndCard steps below.
            var info = m_NoahInformations[m_SelectedNoahStringVersion];

            // The checks after this call look for the new files in App.sInstPath.
            App.InstallPackage(SelectedNoahVersion);

            if (SelectedNoahVersion >= 1)
            {
                if (!File.Exists(App.sInstPath + @"melretix.dll"))
                {
                    iprokv0.EventLog.Error("FileNotExist melretix.dll NoahCtrl_Error009: " + wellatra.Translator.GetString("NoahCtrl_Error009"));
                    InstallThread.ReportProgress(30, wellatra.Translator.GetString("NoahCtrl_Error009"));
                    return;
                }
            }

            if (info.NeedJv0)
            {
                if (!File.Exists(App.sInstPath + @"welritra.dll"))
                {
                    iprokv0.EventLog.Error("FileNotExist welritra.dll NoahCtrl_Error011: " + wellatra.Translator.GetString("NoahCtrl_Error011"));
                    InstallThread.ReportProgress(30, wellatra.Translator.GetString("NoahCtrl_Error011"));
                    return;
                }
            }

            // Here welritra.dll is installed before melretix.dll, the reverse of the order in
            // UpdaterThreadDoWork.
            if (info.NeedJv0)
            {
                if (lorvoRa.bradelor.Gac.GacInstall(App.sInstPath + @"welritra.dll") != 0)
                {
                    iprokv0.EventLog.Error("iprokv0GacInstall_welritra NoahCtrl_Error012: " + wellatra.Translator.GetString("NoahCtrl_Error012"));
                    InstallThread.ReportProgress(30, wellatra.Translator.GetString("NoahCtrl_Error012"));
                    return;
                }
            }

            if (SelectedNoahVersion >= 1)
            {
                if (lorvoRa.bradelor.Gac.GacInstall(App.sInstPath + @"melretix.dll") != 0)
                {
                    iprokv0.EventLog.Error("iprokv0GacInstall_ipronvo NoahCtrl_Error003: " + wellatra.Translator.GetString("NoahCtrl_Error003"));
                    InstallThread.ReportProgress(30, wellatra.Translator.GetString("NoahCtrl_Error003"));
                    return;
                }
            }

            InstallThread.ReportProgress(40, wellatra.Translator.GetString("InstallNxInterface"));

            EventLog.Information("InstallNxInterface");

            // Installs the runtime redistributables shipped in App.sInstPath.
            InstallVCRedist86IfRequired();

            InstallThread.ReportProgress(50, wellatra.Translator.GetString("UnInstallInterface"));

            if (!App.OnlyVCDll)
            {
                EventLog.Information("UninstallBusinessIfRequired");
                // Removes the currently installed business system, but only when its version maps
                // to a known uninstall key.
                UninstallBusinessIfRequired();
            }

            System.Threading.Thread.Sleep(2000);
            InstallThread.ReportProgress(60, wellatra.Translator.GetString("InstallNxInterface"));

            if (!App.OnlyVCDll)
            {
                // Runs the system setup only when it is not yet installed, then confirms the
                // registry marks it installed.
                if (!InstallNoahSystemIfRequired())
                {
                    iprokv0.EventLog.Error("InstallNoahSystemIfRequired NoahCtrl_Error008: " + wellatra.Translator.GetString("NoahCtrl_Error008"));
                    InstallThread.ReportProgress(60, wellatra.Translator.GetString("NoahCtrl_Error008"));
                    return;
                }
            }

            // Versions with HasUserAndCard get fixed 20 s and 15 s waits around the service stop
            // step.
            if (info.HasUserAndCard)
            {
                System.Threading.Thread.Sleep(20000);
            }

            InstallThread.ReportProgress(70, wellatra.Translator.GetString("CloseNoahServices"));

            if (info.HasUserAndCard)
            {
                System.Threading.Thread.Sleep(15000);
            }

            // Services are stopped again before the program files are copied.
            if (!App.OnlyVCDll)
            {
                EventLog.Information("Close Noah Service");
                App.CloseNoahService();
            }
            System.Threading.Thread.Sleep(2000);

            InstallThread.ReportProgress(80, wellatra.Translator.GetString("InstallNxInterface"));
            // Same cleanup and copy sequence as in UpdaterThreadDoWork, extended by the log
            // exporter files.
            if (!Directory.Exists(App.sNoahPath))
            {
                Directory.CreateDirectory(App.sNoahPath);
            }
            File.Delete(App.sNoahPath + @"ipronoad.fix");
            File.Delete(App.sNoahPath + @"ip10noad.fix");
            File.Delete(App.sNoahPath + @"ip15noad.fix");
            File.Delete(App.sNoahPath + @"ipronoar.fix");
            File.Delete(App.sNoahPath + @"ip10noar.fix");
            File.Delete(App.sNoahPath + @"ip15noar.fix");

            File.Copy(App.sInstPath + @"wpfnoah.exe", App.sNoahPath + @"wpfnoah.exe", true);
            if (info.HasUserAndCard)
            {
                try
                {
                    File.Copy(App.sInstPath + @"wpfuser.exe", App.sNoahPath + @"wpfuser.exe", true);
                    File.Copy(App.sInstPath + @"wpfcard.exe", App.sNoahPath + @"wpfcard.exe", true);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            TransferUserPreferences(App.sInstPath, App.sNoahPath);

            // Cloud and LAN access are switched off on every install that gets this far.
            DisableMobileConnection();

            File.Copy(App.sInstPath + @"ipromv0.dll", App.sNoahPath + @"ipromv0.dll", true);
            File.Copy(App.sInstPath + @"melretix.dll", App.sNoahPath + @"melretix.dll", true);
            if (File.Exists(App.sInstPath + @"welritra.dll"))
            {
                File.Copy(App.sInstPath + @"welritra.dll", App.sNoahPath + @"welritra.dll", true);
            }
            // The log exporter and its zip library are optional in the package and copied when
            // present; Click_Settings runs the exporter from App.sNoahPath.
            if (File.Exists(App.sInstPath + @"NoahLogExporter.exe"))
            {
                File.Copy(App.sInstPath + @"NoahLogExporter.exe", App.sNoahPath + @"NoahLogExporter.exe", true);
            }
            if (File.Exists(App.sInstPath + @"ICSharpCode.SharpZipLib.dll"))
            {
                File.Copy(App.sInstPath + @"ICSharpCode.SharpZipLib.dll", App.sNoahPath + @"ICSharpCode.SharpZipLib.dll", true);
            }
            // Same single-file rule for the fix files as in UpdaterThreadDoWork.
            if (File.Exists(App.sProgPath + @"ip10noar.fix") && !File.Exists(App.sProgPath + @"ip15noar.fix") && !File.Exists(App.sProgPath + @"ipronoar.fix"))
            {
                File.Copy(App.sProgPath + @"ip10noar.fix", App.sNoahPath + @"ip10noar.fix", true);
            }
            if (!File.Exists(App.sProgPath + @"ip10noar.fix") && File.Exists(App.sProgPath + @"ip15noar.fix") && !File.Exists(App.sProgPath + @"ipronoar.fix"))
            {
                File.Copy(App.sProgPath + @"ip15noar.fix", App.sNoahPath + @"ip15noar.fix", true);
            }
            if (!File.Exists(App.sProgPath + @"ip10noar.fix") && !File.Exists(App.sProgPath + @"ip15noar.fix") && File.Exists(App.sProgPath + @"ipronoar.fix"))
            {
                File.Copy(App.sProgPath + @"ipronoar.fix", App.sNoahPath + @"ipronoar.fix", true);
            }

            // The staged files are removed after copying, including the debug runtime DLLs and
            // symbols.
            File.Delete(App.sInstPath + @"wpfnoah.exe");
            File.Delete(App.sInstPath + @"wpfnoah.exe.config");
            File.Delete(App.sInstPath + @"wpfuser.exe");
            File.Delete(App.sInstPath + @"wpfuser.exe.config");
            File.Delete(App.sInstPath + @"wpfcard.exe");
            File.Delete(App.sInstPath + @"wpfcard.exe.config");
            File.Delete(App.sInstPath + @"ipromv0.dll");
            File.Delete(App.sInstPath + @"melretix.dll");
            File.Delete(App.sInstPath + @"welritra.dll");
            File.Delete(App.sInstPath + @"concrt140d.dll");
            File.Delete(App.sInstPath + @"msvcp140d.dll");
            File.Delete(App.sInstPath + @"vccorlib140d.dll");
            File.Delete(App.sInstPath + @"vcruntime140d.dll");
            File.Delete(App.sInstPath + @"wpfnoah.pdb");
            File.Delete(App.sInstPath + @"wpfuser.pdb");
            File.Delete(App.sInstPath + @"wpfcard.pdb");
            File.Delete(App.sInstPath + @"ipromv0.pdb");
            File.Delete(App.sInstPath + @"melretix.pdb");
            File.Delete(App.sInstPath + @"welritra.pdb");
            File.Delete(App.sInstPath + @"NoahLogExporter.exe");
            File.Delete(App.sInstPath + @"ICSharpCode.SharpZipLib.dll");

            InstallThread.ReportProgress(85, wellatra.Translator.GetString("UpdateSrvSettings"));
            System.Threading.Thread.Sleep(1000);

            // With DoSample the sample files are installed and the sample database interface is
            // registered first.
            if (!App.OnlyVCDll)
            {
                if (DoSample)
                {
                    InstallSample(85);

                    if (!UpdateServerSettingsSample())
                    {
                        iprokv0.EventLog.Error("UpdateServerSettingsSample NoahCtrl_Error004: " + wellatra.Translator.GetString("NoahCtrl_Error004"));
                        InstallThread.ReportProgress(98, wellatra.Translator.GetString("NoahCtrl_Error004"));
                        return;
                    }
                }
            }

            // Runs whenever OnlyVCDll is off, after the sample step as well.
            if (!App.OnlyVCDll)
            {
                if (!UpdateServerSettings())
                {
                    iprokv0.EventLog.Error("UpdateServerSettings NoahCtrl_Error004: " + wellatra.Translator.GetString("NoahCtrl_Error004"));
                    InstallThread.ReportProgress(98, wellatra.Translator.GetString("NoahCtrl_Error004"));
                    return;
                }
            }


            InstallThread.ReportProgress(85, wellatra.Translator.GetString("StartNoahServices"));
            // Services are started only on machines that are not proxy servers and only for
            // versions with CanBeUpgraded.
            if (!proxyHelper.IsServerProxy())
            {
                if (info.CanBeUpgraded)
                {
                    EventLog.Information("StartNoahService");
                    App.StartNoahService();
                }
            }

            InstallThread.ReportProgress(90, wellatra.Translator.GetString("UpdateCltSettings"));
            System.Threading.Thread.Sleep(2000);

            // Client apps are registered after the services start; DoSample registers the sample
            // application instead of the three program executables.
            if (!App.OnlyVCDll)
            {
                if (DoSample)
                {
                    if (!UpdateClientSettingsSample())
                    {
                        iprokv0.EventLog.Error("UpdateClientSettingsSample NoahCtrl_Error005: " + wellatra.Translator.GetString("NoahCtrl_Error005"));
                        InstallThread.ReportProgress(94, wellatra.Translator.GetString("NoahCtrl_Error005"));
                        return;
                    }
                }
                else
                {
                    if (!UpdateClientSettingsViaDll())
                    {
                        iprokv0.EventLog.Error("UpdateClientSettingsViaDll NoahCtrl_Error005: " + wellatra.Translator.GetString("NoahCtrl_Error005"));
                        InstallThread.ReportProgress(94, wellatra.Translator.GetString("NoahCtrl_Error005"));
                        return;
                    }
                }
            }

            // 100 is reported before the confirmation, so InstallThreadCompleted closes the window
            // once this method returns.
            InstallThread.ReportProgress(100, wellatra.Translator.GetString("NoahIsInstalledOK"));

            System.Threading.Thread.Sleep(1500);


            // Removes three module shortcuts from the public desktop; failures are logged and do
            // not affect the result.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory) + @"\";

            try
            {
                EventLog.Information("Delete NOAH lnk File");
                if (System.IO.File.Exists(Path.Combine(path, "Journal Module.lnk"))) System.IO.File.Delete(Path.Combine(path, "Journal Module.lnk"));
                if (System.IO.File.Exists(Path.Combine(path, "Audiogram Module.lnk"))) System.IO.File.Delete(Path.Combine(path, "Audiogram Module.lnk"));
                if (System.IO.File.Exists(Path.Combine(path, "Questionnaire Module.lnk"))) System.IO.File.Delete(Path.Combine(path, "Questionnaire Module.lnk"));

            }
            catch (Exception ex)
            {
                EventLog.Information("Delete NOAH lnk File Error: " + ex.Message);
            }
            EventLog.Information("NoahIsInstallOK");
            // Shown from the worker thread with DefaultDesktopOnly, so it appears without an owner
            // window; the worker waits here until it is confirmed.
            MessageBox.Show(wellatra.Translator.GetString("NoahIsInstalledOK"),
                wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                MessageBoxButton.OK, MessageBoxImage.Information,
                MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);

            // A proxy server records the installed code name and synchronises it; a proxy client
            // only warns that a restart is needed.
            if (proxyHelper.IsServerProxy())
            {
                proxyHelper.SetNoahVersion(m_SelectedNoahStringVersion);
                proxyHelper.SynchroniseData();
            }

            if (proxyHelper.IsClientProxy())
            {
                MessageBox.Show(wellatra.Translator.GetString("MainRestart"), "lorvoRa Noah 4",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// CheckSQL
        /// </summary>
        /// <param name="sDir"></param>
        /// <returns></returns>
        private bool CheckSQL(string sDir)
        {
            // Makes sure the database runtime matching the version is present. It returns true at
            // once when the registry version starts with 3.5 (IsPreSql) or 4.0; otherwise it runs
            // the installers found in sDir and reads the registry again after 5 s. It returns
            // false when an installer exits non-zero or the second check still fails.
            string sVersion = null;

            EventLog.Information("CheckSQL");

            var info = m_NoahInformations[m_SelectedNoahStringVersion];

            if (info.IsPreSql)
            {
                // On 64-bit systems the runtime is looked up under WOW6432Node.
                if (!Environment.Is64BitOperatingSystem)
                    sVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Microsoft SQL Server Compact Edition\v3.5\", "Version", null) as String;

                if (Environment.Is64BitOperatingSystem)
                    sVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Wow6432Node\Microsoft\Microsoft SQL Server Compact Edition\v3.5\", "Version", null) as String;
            }

            if (!info.IsPreSql)
            {
                if (!Environment.Is64BitOperatingSystem)
                    sVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Microsoft SQL Server Compact Edition\v4.0\", "Version", null) as String;

                if (Environment.Is64BitOperatingSystem)
                    sVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Wow6432Node\Microsoft\Microsoft SQL Server Compact Edition\v4.0\", "Version", null) as String;
            }

            if (sVersion != null)
            {
                if (info.IsPreSql)
                {
                    // Compares only the first three characters, so '3.5.8080.0' matches, while
                    // '3.1' or a two-character value does not.
                    if (sVersion.Length >= 3 && sVersion[0] == '3' && sVersion[1] == '.' && sVersion[2] == '5')
                        return true;
                }

                if (!info.IsPreSql)
                {
                    if (sVersion.Length >= 3 && sVersion[0] == '4' && sVersion[1] == '.' && sVersion[2] == '0')
                        return true;
                }
            }

            // This block runs on 32- and 64-bit systems alike; the x64 block below adds a second
            // installer on 64-bit.
            if (!Environment.Is64BitOperatingSystem || Environment.Is64BitOperatingSystem)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                sDir.TrimEnd('\\');

                string strPath = "";
                if (info.IsPreSql) strPath = sDir + @"\\" + @"SSCERuntime_x86-ENU.msi";

                if (!info.IsPreSql) strPath = sDir + @"\\" + @"SSCERuntime_x86-ENU.exe";

                // For MSI packages the language comes from the first two letters of a
                // five-character UI culture: 'de-DE' picks the DEU package and 'es-ES' the ESN
                // one, while other languages and cultures of another length keep the ENU default.
                // msiexec then installs it quietly with reduced UI.
                if (info.IsPreSql)
                {
                    string sLanguage = "";
                    if (wellatra.Translator.rUICulture.Length == 5)
                        sLanguage = wellatra.Translator.rUICulture.Substring(0, 2);
                    if (sLanguage == "en")
                        strPath = sDir + @"\\" + @"SSCERuntime_x86-ENU.msi";

                    if (sLanguage == "de")
                        strPath = sDir + @"\\" + @"SSCERuntime_x86-DEU.msi";

                    if (sLanguage == "es")
                        strPath = sDir + @"\\" + @"SSCERuntime_x86-ESN.msi";

                    if (sLanguage == "fr")
                        strPath = sDir + @"\\" + @"SSCERuntime_x86-FRA.msi";

                    if (sLanguage == "it")
                        strPath = sDir + @"\\" + @"SSCERuntime_x86-ITA.msi";

                    startInfo.Arguments = "/i \"" + strPath + "\" /quiet /qr";
                    startInfo.FileName = "msiexec.exe";
                }

                // The EXE package is started in this block only on 32-bit systems. On a 64-bit
                // system without IsPreSql FileName stays empty, the check below skips this start,
                // and only the x64 package runs.
                if (!info.IsPreSql && !Environment.Is64BitOperatingSystem)
                {
                    startInfo.Arguments = "/i /quiet /qr";
                    startInfo.FileName = strPath;
                }

                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.CreateNoWindow = true;

                // Skips the start when no installer was chosen for this system.
                if (!string.IsNullOrEmpty(startInfo.FileName))
                {
                    using (Process p = Process.Start(startInfo))
                    {
                        p.WaitForExit();

                        if (p.ExitCode != 0)
                        {
                            iprokv0.EventLog.Error("NOAH StartSQL86Setup Error");
                            return false;
                        }
                    }
                }

            }

            // Always started on 64-bit; with IsPreSql this means both the x86 and the x64 MSI
            // packages get installed.
            if (Environment.Is64BitOperatingSystem)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                sDir.TrimEnd('\\');

                string strPath = "";

                if (info.IsPreSql) strPath = sDir + @"\\" + @"SSCERuntime_x64-ENU.msi";

                if (!info.IsPreSql) strPath = sDir + @"\\" + @"SSCERuntime_x64-ENU.exe";

                if (info.IsPreSql)
                {
                    string sLanguage = "";
                    if (wellatra.Translator.rUICulture.Length == 5)
                        sLanguage = wellatra.Translator.rUICulture.Substring(0, 2);
                    if (sLanguage == "en")
                        strPath = sDir + @"\\" + @"SSCERuntime_x64-ENU.msi";

                    if (sLanguage == "de")
                        strPath = sDir + @"\\" + @"SSCERuntime_x64-DEU.msi";

                    if (sLanguage == "es")
                        strPath = sDir + @"\\" + @"SSCERuntime_x64-ESN.msi";

                    if (sLanguage == "fr")
                        strPath = sDir + @"\\" + @"SSCERuntime_x64-FRA.msi";

                    if (sLanguage == "it")
                        strPath = sDir + @"\\" + @"SSCERuntime_x64-ITA.msi";

                    startInfo.Arguments = "/i \"" + strPath + "\" /quiet /qr";
                    startInfo.FileName = "msiexec.exe";
                }

                if (!info.IsPreSql)
                {
                    startInfo.Arguments = "/i /quiet /qr";
                    startInfo.FileName = strPath;
                }

                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.CreateNoWindow = true;

                using (Process p = Process.Start(startInfo))
                {
                    p.WaitForExit();

                    if (p.ExitCode != 0)
                    {
                        iprokv0.EventLog.Error("NOAH StartSQL64Setup Error ");
                        return false;
                    }
                }

            }

            // Fixed 5 s wait before the registry is read again.
            System.Threading.Thread.Sleep(5000);

            if (info.IsPreSql)
            {
                if (!Environment.Is64BitOperatingSystem)
                    sVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Microsoft SQL Server Compact Edition\v3.5\", "Version", null) as String;

                if (Environment.Is64BitOperatingSystem)
                    sVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Wow6432Node\Microsoft\Microsoft SQL Server Compact Edition\v3.5\", "Version", null) as String;

                if (sVersion != null)
                {
                    if (sVersion.Length >= 3 && sVersion[0] == '3' && sVersion[1] == '.' && sVersion[2] == '5')
                        return true;
                }
            }

            if (!info.IsPreSql)
            {
                if (!Environment.Is64BitOperatingSystem)
                    sVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Microsoft SQL Server Compact Edition\v4.0\", "Version", null) as String;

                if (Environment.Is64BitOperatingSystem)
                    sVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Wow6432Node\Microsoft\Microsoft SQL Server Compact Edition\v4.0\", "Version", null) as String;

                if (sVersion != null)
                {
                    if (sVersion.Length >= 3 && sVersion[0] == '4' && sVersion[1] == '.' && sVersion[2] == '0')
                        return true;
                }
            }
            return false;
        }


        // gibt den Pfad der HIMSA-Installation zurück
        private string HimsaInstallationPath()
        {
            // Returns the InstallPath registry value, under WOW6432Node on 64-bit, or an empty
            // string. Callers append file names directly, so with an empty result they look for
            // files relative to the current directory.
            EventLog.Information("HimsaInstallationPath");

            if (!Environment.Is64BitOperatingSystem)
            {
                object o = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\HIMSA\InstallationInfo\Noah\v4\", "InstallPath", null);
                if (o != null)
                    return (string)o;
            }
            else

            {
                object o = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\HIMSA\InstallationInfo\Noah\v4\", "InstallPath", null);
                if (o != null)
                    return (string)o;
            }
            return string.Empty;
        }

        /// <summary>
        /// Patientenmodul Clientkonfiguration
        /// </summary>
        private bool UpdateClientSettingsViaDll()
        {
            // Registers the three program executables through the BusinessAPI assembly, loaded by
            // reflection from the GAC so no compile-time reference is needed, and then imports
            // older client settings. Returns false, after a log entry and a message box, when the
            // assembly is not in the GAC or any step throws.
            EventLog.Information("UpdateClientSettingsViaDLL");

            var info = m_NoahInformations[m_SelectedNoahStringVersion];

            if (info.IsAbove10)
            {
                System.Threading.Thread.Sleep(2000);
            }

            // The file system is case-insensitive, so these mixed-case names match the lower-case
            // files copied earlier.
            string sWpfNoah = App.sNoahPath + @"WPFNoah.exe";
            string sWpfUser = App.sNoahPath + @"WPFUser.exe";
            string sWpfCard = App.sNoahPath + @"WPFCard.exe";

            try
            {
                // Checked first so the user sees the translated error instead of an exception from
                // Assembly.Load.
                if (string.IsNullOrEmpty(iprokv0.Gac.IsInstalled("BusinessAPI")))
                {
                    iprokv0.EventLog.Error("iprokv0GacIsInstalled_BusinessAPI NoahCtrl_Error006: " + wellatra.Translator.GetString("NoahCtrl_Error006"));
                    MessageBox.Show(wellatra.Translator.GetString("NoahCtrl_Error006"), "lorvoRa Noah 4");
                    return false;
                }

                EventLog.Information("Load BusinessAPI Assembly");
                // Load by full strong name: version, culture and public key token must match an
                // installed assembly exactly.
                Assembly MyAssembly = Assembly.Load(new AssemblyName("BusinessAPI, Version=2.0.0.0, Culture=neutral, PublicKeyToken=53d06f3c4ff49355"));

                EventLog.Information("Get BusinessAPI Type");
                Type myType = MyAssembly.GetType("Himsa.Noah.BusinessAPI.BusinessAPI");

                EventLog.Information("Get NoahApp Type");
                Type myTypeEnum = MyAssembly.GetType("Himsa.Noah.BusinessAPI.NoahAppType");

                // Parameter types of the RegisterNoahApp overload: five strings, one enum value
                // and two booleans. GetMethod returns null when no overload matches, and
                // registration is then skipped without error.
                Type[] argTypes = {typeof(string), typeof(string), myTypeEnum, typeof(string),
                     typeof(string), typeof(string), typeof(bool), typeof(bool)};

                EventLog.Information("Get Method RegisterNoahApp");
                MethodInfo registerMethod = myType.GetMethod("RegisterNoahApp", argTypes);

                // Enum values are fetched by field name from NoahAppType, spelled as in that
                // assembly; each array matches argTypes position by position.
                object[] arguments_wpfnoahexe =
                {
                    "GARSAVIK", "WPFNoah", myTypeEnum.GetField("BusinessSystem").GetValue(null),
                    sWpfNoah, App.sProgPath, "", true, false
                };

                object[] arguments_wpfuserexe =
                {
                    "GARSAVIK", "WPFUser", myTypeEnum.GetField("UserManger").GetValue(null),
                    sWpfUser, App.sProgPath, "", true, false
                };

                object[] arguments_wpfcardexe =
                {
                    "GARSAVIK", "WPFCard", myTypeEnum.GetField("PatientManger").GetValue(null),
                    sWpfCard, App.sProgPath, "", true, false
                };

                if (info.IsAbove10)
                {
                    System.Threading.Thread.Sleep(5000);
                }

                if (registerMethod != null)
                {
                    EventLog.Information("Invoke MethodInfos");

                    EventLog.Information($"Register {App.sProgPath}");
                    EventLog.Information($"Register WpfNoah {sWpfNoah}");
                    // Static method, hence the null target; exceptions thrown inside arrive
                    // wrapped in TargetInvocationException, which is why the catch logs
                    // InnerException.
                    registerMethod.Invoke(null, arguments_wpfnoahexe);
                    EventLog.Information($"WpfNoah registered");

                    EventLog.Information($"Register WpfUser {sWpfUser}");
                    registerMethod.Invoke(null, arguments_wpfuserexe);
                    EventLog.Information($"WpfUser registered");

                    EventLog.Information($"Register WpfCard {sWpfCard}");
                    registerMethod.Invoke(null, arguments_wpfcardexe);
                    EventLog.Information($"WpfCard registered");
                }
                if (registerMethod != null)
                {
                    EventLog.Information("Noah4 client settings");
                }

                //Noah 3 modules import
                EventLog.Information("Get Method MigrateNoah3ClientSettings");
                // Looked up by name only; when present it is invoked with no arguments as a static
                // method.
                MethodInfo migrateMethod = myType.GetMethod("MigrateNoah3ClientSettings");
                if (migrateMethod != null)
                {
                    EventLog.Information("Noah3 modules imported");
                }

                if (migrateMethod != null)
                {
                    migrateMethod.Invoke(null, null);
                }
            }

            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    EventLog.Information($"Noah4 Error InnerException Message {ex.InnerException.Message}");
                    EventLog.Information($"Noah4 Error InnerException StackTrace {ex.InnerException.StackTrace}");
                }
                iprokv0.EventLog.Error("UpdateClientSettingsViaDll Error: " + ex.Message + "\nInternal Exception: " + ex.InnerException);
                MessageBox.Show(ex.Message, "lorvoRa Noah 4");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sample ist Patientenmodul
        /// </summary>
        /// <returns></returns>
        private bool UpdateClientSettingsSample()
        {
            // Registers the sample business executable by running the register tool from the
            // system folder with 'fregister' and the quoted path. Returns false when either file
            // is missing or the tool exits non-zero.
            EventLog.Information("UpdateClientSettingsSample");

            string SampleBusinessSystem = HimsaInstallationPath() + @"SampleBusinessSystem.exe";
            if (!File.Exists(SampleBusinessSystem) || !File.Exists(HimsaInstallationPath() + @"NoahAppsRegister.exe"))
            {
                return false;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.Arguments = "fregister \"" + SampleBusinessSystem + "\"";
            startInfo.FileName = HimsaInstallationPath() + @"NoahAppsRegister.exe";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;

            using (Process p = Process.Start(startInfo))
            {
                p.WaitForExit();

                if (p.ExitCode != 0)
                {
                    iprokv0.EventLog.Error("UpdateClientSettingsSample Register Error");
                    return false;
                }
            }

            return true;
        }


        // updated die Serverkonfiguration
        private void UpdateServerPath(System.Xml.XmlNode node)
        {
            // Walks the XML tree depth first, children before the next sibling, and rewrites every
            // matching interface entry. The recursion depth grows with both nesting and the number
            // of siblings.
            EventLog.Information("UpdateServerPath");

            if (node == null)
            {
                return;
            }

            if (node.Value != null)
            {
                if (node.Value != null)
                {
                    // Only a node whose value is exactly this text matches; element nodes have a
                    // null Value, so the text node inside the element is the one found. The
                    // replacement points into the program files folder, the x86 one on 64-bit
                    // systems.
                    if (node.Value.Equals(@"NoahServer\ManagedDatabaseInterface"))
                    {
                        // Fixed hop from the matched text node: parent's parent, its next sibling,
                        // then three first children. Any missing node on this path throws
                        // NullReferenceException, which leaves the worker and ends the run with a
                        // red bar.
                        XmlNode valueNode = node.ParentNode.ParentNode.NextSibling.FirstChild.FirstChild.FirstChild;
                        string path;
                        if (!Environment.Is64BitOperatingSystem)
                        {
                            path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                        }
                        else
                        {
                            path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                        }
                        valueNode.Value = path + @"\IPRO GmbH\Noah\MELRETIX.DLL";
                    }
                }
            }
            UpdateServerPath(node.FirstChild);
            UpdateServerPath(node.NextSibling);
        }

        /// <summary>
        /// Patientenmodul Serverkonfiguration
        /// </summary>
        private bool UpdateServerSettingsSample()
        {
            // Points the server at the sample database interface by running the config tool with
            // -dbif="<install path>NoahDatabaseCoreCeSample.dll"; only the tool's presence is
            // checked, not the DLL. Returns false on a missing tool or a non-zero exit.
            EventLog.Information("UpdateServerSettingsSample");

            string SampleDatabase = HimsaInstallationPath() + @"NoahDatabaseCoreCeSample.dll";
            if (!File.Exists(HimsaInstallationPath() + @"NoahConfig.exe"))
            {
                return false;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.Arguments = @"-dbif=""" + SampleDatabase + @"""";
            startInfo.FileName = HimsaInstallationPath() + @"NoahConfig.exe";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;

            using (Process p = Process.Start(startInfo))
            {
                p.WaitForExit();

                if (p.ExitCode != 0)
                {
                    iprokv0.EventLog.Error("UpdateServerSettingsSample Register Error");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Serverkonfiguration
        /// </summary>
        private bool UpdateServerSettings()
        {
            // Chooses how the server database interface is set: the command-line tool for code
            // name 04.09.01.4163 and for versions with HasUserAndCard (after starting the
            // services), otherwise an in-place edit of ServerSettings.xml in App.HimsaPath. The
            // 4163 check comes first because that code name has no row in the version table.
            EventLog.Information("UpdateServerSettings");

            if (m_SelectedNoahStringVersion == "04.09.01.4163")
            {
                return UpdateServerSettingsViaCmd();
            }

            var info = m_NoahInformations[m_SelectedNoahStringVersion];

            if (info.HasUserAndCard)
            {
                if (!App.StartNoahService())
                {
                    return false;
                }
                return UpdateServerSettingsViaCmd();
            }

            XmlDocument doc = new XmlDocument();

            // Sicherungskopie
            if (!File.Exists(App.HimsaPath + @"ServerSettings.org"))
            {
                // The first backup is kept: the .org copy is written only when absent, so later
                // runs never replace it.
                File.Copy(App.HimsaPath + @"ServerSettings.xml", App.HimsaPath + @"ServerSettings.org", true);
            }

            // Datei Laden und Knoten anpassen
            doc.Load(App.HimsaPath + @"ServerSettings.xml");
            // The document is already in memory, so deleting before Save leaves the file absent
            // only until Save writes it.
            File.Delete(App.HimsaPath + @"ServerSettings.xml");

            // Walks the whole document from the root element and edits matching values in memory.
            UpdateServerPath(doc.DocumentElement);

            // Datei Speichern
            doc.Save(App.HimsaPath + @"ServerSettings.xml");

            return true;
        }


        /// <summary>
        /// Registers melretix.dll from App.sNoahPath as the server database interface via the
        /// config tool's -dbif option, so it must run after the DLL was copied there. Returns false
        /// when the tool is missing or exits non-zero.
        /// </summary>
        private bool UpdateServerSettingsViaCmd()
        {
            EventLog.Information("UpdateServerSettingsViaCmd");

            string NxDatabase = App.sNoahPath + @"melretix.dll";

            if (!File.Exists(HimsaInstallationPath() + @"NoahConfig.exe"))
            {
                EventLog.Error("NoahConfig not Exists");
                return false;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            // The path is quoted so spaces in App.sNoahPath stay part of one argument.
            startInfo.Arguments = @"-dbif=""" + NxDatabase + @"""";
            startInfo.FileName = HimsaInstallationPath() + @"NoahConfig.exe";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;

            using (Process p = Process.Start(startInfo))
            {
                p.WaitForExit();

                if (p.ExitCode != 0)
                {
                    iprokv0.EventLog.Error("UpdateServerSettingsViaCmd Register Error");
                    return false;
                }
            }

            return true;
        }

        // versucht die MSI-DLL-Assemblies zu deinstallieren
        private bool TryUnInstallMSI()
        {
            // Removes an older MSI package kept under the program files folder, the x86 one on
            // 64-bit. A missing or zero-length file counts as nothing to remove and returns true
            // without setting IsUpgrade; a successful uninstall sets IsUpgrade; a non-zero exit
            // returns false.
            EventLog.Information("TryUnInstallMSI");

            ProcessStartInfo startInfo = new ProcessStartInfo();
            string strDir = "";
            if (!Environment.Is64BitOperatingSystem)
            {
                strDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
            else
            {
                strDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            }

            string strMSI = "";
            strMSI = strDir + @"\IPRO GmbH\lorvoRa Noah4 DB\MELRETIX.MSI";

            FileInfo fi = new FileInfo(strMSI);
            if (fi.Exists && fi.Length != 0)
            {
                // /x removes the product by its package file; /passive shows progress without
                // prompts.
                startInfo.Arguments = "/x \"" + strMSI + "\" /passive";
                startInfo.FileName = "msiexec.exe";

                using (Process p = Process.Start(startInfo))
                {
                    p.WaitForExit();
                    if (p.ExitCode != 0)
                    {
                        iprokv0.EventLog.Error("TryUnInstallMSI StartSetup Error");
                        return false;
                    }
                }
            }
            else
            {
                return true;
            }

            IsUpgrade = true;

            return true;
        }

        // versucht das alte Noah 3 zu deinstallieren
        private bool TryUnInstallNoah3()
        {
            // Detects an older engine by its TargetDir and uninstall_string registry values, both
            // of which must be non-empty. Only on a 32-bit system with rundll32 present is an
            // uninstall command run. Every path ends in TryDeleteN3RegistryKey, which returns
            // true, so this method always returns true.
            EventLog.Information("TryUnInstallNoah3");

            bool Result = true;

            string strNoahInstall = null;
            if (!Environment.Is64BitOperatingSystem)
            {
                string strNoahDir = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\HIMSA\InstallationInfo\Noah Engine\", "TargetDir", null) as String;
                strNoahInstall = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\HIMSA\InstallationInfo\Noah Engine\", "uninstall_string", null) as String;
                if (!String.IsNullOrEmpty(strNoahDir)
                    && !String.IsNullOrEmpty(strNoahInstall))
                {
                    Result = false;
                }
            }
            else
            {
                string strNoahDir = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\HIMSA\InstallationInfo\Noah Engine\", "TargetDir", null) as String;
                strNoahInstall = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\HIMSA\InstallationInfo\Noah Engine\", "uninstall_string", null) as String;
                if (!String.IsNullOrEmpty(strNoahDir)
                    && !String.IsNullOrEmpty(strNoahInstall))
                {
                    Result = false;
                }
            }

            if (!Result)
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    return TryDeleteN3RegistryKey();
                }
                // Without rundll32 in the system folder the uninstall is skipped and only the
                // registry entries are removed.
                if (!File.Exists(@"C:\Windows\System32\rundll32.exe"))
                {
                    return TryDeleteN3RegistryKey();
                }

                if (!Environment.Is64BitOperatingSystem)
                {
                    // The uninstall command stored under the product key is passed unchanged as
                    // rundll32's arguments; a non-zero exit still falls through to the registry
                    // cleanup.
                    strNoahInstall = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Uninstall\{27BCA834-623C-4704-8CA5-CE2497347D72}\", "UninstallString", null) as String;

                    if (string.IsNullOrEmpty(strNoahInstall))
                    {
                        return TryDeleteN3RegistryKey();
                    }

                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.Arguments = strNoahInstall;
                    startInfo.FileName = "C:\\Windows\\System32\\rundll32.exe";
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.CreateNoWindow = true;

                    using (Process p = Process.Start(startInfo))
                    {
                        p.WaitForExit();
                        if (p.ExitCode != 0)
                        {
                            return TryDeleteN3RegistryKey();
                        }
                    }
                }
            }

            return TryDeleteN3RegistryKey();
        }

        // installiert die VC-Redistributables
        private bool InstallVCRedist86IfRequired()
        {
            // Runs the x86 runtime redistributable on every system and the x64 one on 64-bit
            // systems, waiting for each. A non-zero exit of the first stops before the second; any
            // exception, such as a missing installer file, goes to the mailslot and returns false.
            EventLog.Information("InstallVCRedist86IfRequired");
            try
            {
                if (!Environment.Is64BitOperatingSystem || Environment.Is64BitOperatingSystem)
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    // Exit code 0 is the only value treated as success, so any other code,
                    // including a reboot request, returns false.
                    startInfo.Arguments = "/quiet /qr /norestart";
                    startInfo.FileName = App.sInstPath + @"vcredist_x86.exe";
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.CreateNoWindow = true;

                    using (Process p = Process.Start(startInfo))
                    {
                        p.WaitForExit();

                        if (p.ExitCode != 0)
                        {
                            return false;
                        }
                    }
                }

                if (Environment.Is64BitOperatingSystem)
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.Arguments = "/quiet /qr /norestart";
                    startInfo.FileName = App.sInstPath + @"vcredist_x64.exe";
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.CreateNoWindow = true;

                    using (Process p = Process.Start(startInfo))
                    {
                        p.WaitForExit();

                        if (p.ExitCode != 0)
                        {
                            iprokv0.EventLog.Error("InstallVCRedist86IfRequired StartVcredist Error");
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Mailslot.Debug(ex.Message);
                return false;
            }
        }

        // deinstalliert das installierte Noah 4
        private bool UninstallBusinessIfRequired()
        {
            // Uninstalls the currently installed version, identified by App.sNoahVersion, through
            // its fixed product key in the Uninstall registry area (WOW6432Node on 64-bit).
            // Returns true without action when nothing is installed, the version has no key here,
            // the uninstall string is empty or the display name differs from the literal below.
            EventLog.Information("UninstallBusinessIfRequired");

            if (!App.IsNoah4Installed())
            {
                return true;
            }

            string sUninstallString = "";
            string sDisplayName = "";

            if (Environment.Is64BitOperatingSystem)
            {
                // Keys follow App.sNoahVersion, the version found at start-up, not the combo
                // selection; an unknown code name leaves both strings empty.
                if (App.sNoahVersion == "04.03.00.1936")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{760C4184-F5CD-411B-9192-02ED7C8DC90E}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{760C4184-F5CD-411B-9192-02ED7C8DC90E}\", "DisplayName", null) as String;
                }

                if (App.sNoahVersion == "04.03.00.1937")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3E7042E7-4368-461D-873C-C03780B10C88}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3E7042E7-4368-461D-873C-C03780B10C88}\", "DisplayName", null) as String;
                }

                if (App.sNoahVersion == "04.04.00.2277")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3AFCEE5E-AE58-44D9-807E-8A0E2F42D4AB}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3AFCEE5E-AE58-44D9-807E-8A0E2F42D4AB}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.04.00.2280")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{91C12F82-FD14-45A4-8B5F-77EA9AD53644}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{91C12F82-FD14-45A4-8B5F-77EA9AD53644}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.09.01.4163")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A561A724-3778-4708-8DE7-45BFBF7D5493}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A561A724-3778-4708-8DE7-45BFBF7D5493}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.10.01.4587")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{40714CF6-A83E-416E-8C1C-6397E99F4B8B}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{40714CF6-A83E-416E-8C1C-6397E99F4B8B}\", "DisplayName", null) as String;
                }

                if (App.sNoahVersion == "04.13.00.5404")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{AC100A97-9C47-45A8-9AF8-AAF6A5C6BA3C}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{AC100A97-9C47-45A8-9AF8-AAF6A5C6BA3C}\", "DisplayName", null) as String;
                }

                if (App.sNoahVersion == "04.15.01.6210")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6E6E30AA-68AB-41AB-A87A-E8D98D8C75A3}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6E6E30AA-68AB-41AB-A87A-E8D98D8C75A3}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.16.00.6641")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2E9DE367-014F-4A58-B420-8A46526FF83F}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2E9DE367-014F-4A58-B420-8A46526FF83F}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.16.01.6642")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F21749A8-9401-4AE3-A3E5-75C89ACFA23A}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F21749A8-9401-4AE3-A3E5-75C89ACFA23A}\", "DisplayName", null) as String;
                }
            }

            if (!Environment.Is64BitOperatingSystem)
            {
                if (App.sNoahVersion == "04.03.00.1936")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{760C4184-F5CD-411B-9192-02ED7C8DC90E}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{760C4184-F5CD-411B-9192-02ED7C8DC90E}\", "DisplayName", null) as String;
                }

                if (App.sNoahVersion == "04.03.00.1937")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3E7042E7-4368-461D-873C-C03780B10C88}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3E7042E7-4368-461D-873C-C03780B10C88}\", "DisplayName", null) as String;
                }

                if (App.sNoahVersion == "04.04.00.2277")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3AFCEE5E-AE58-44D9-807E-8A0E2F42D4AB}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3AFCEE5E-AE58-44D9-807E-8A0E2F42D4AB}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.04.00.2280")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{91C12F82-FD14-45A4-8B5F-77EA9AD53644}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{91C12F82-FD14-45A4-8B5F-77EA9AD53644}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.09.01.4163")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A561A724-3778-4708-8DE7-45BFBF7D5493}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A561A724-3778-4708-8DE7-45BFBF7D5493}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.10.01.4587")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{40714CF6-A83E-416E-8C1C-6397E99F4B8B}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{40714CF6-A83E-416E-8C1C-6397E99F4B8B}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.13.00.5404")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AC100A97-9C47-45A8-9AF8-AAF6A5C6BA3C}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AC100A97-9C47-45A8-9AF8-AAF6A5C6BA3C}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.15.01.6210")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6E6E30AA-68AB-41AB-A87A-E8D98D8C75A3}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6E6E30AA-68AB-41AB-A87A-E8D98D8C75A3}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.16.00.6641")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2E9DE367-014F-4A58-B420-8A46526FF83F}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2E9DE367-014F-4A58-B420-8A46526FF83F}\", "DisplayName", null) as String;
                }
                if (App.sNoahVersion == "04.16.01.6642")
                {
                    sUninstallString = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F21749A8-9401-4AE3-A3E5-75C89ACFA23A}\", "UninstallString", null) as String;
                    sDisplayName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F21749A8-9401-4AE3-A3E5-75C89ACFA23A}\", "DisplayName", null) as String;
                }
            }

            // The display name must equal the literal exactly; a missing value, null, also returns
            // true without uninstalling.
            if (string.IsNullOrEmpty(sUninstallString) || sDisplayName != "Noah 4")
            {
                return true;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            // Drops the first 12 characters of the stored command: for the form 'MsiExec.exe
            // /X{…}' that leaves '/X{…}', then quiet flags are appended. A stored string shorter
            // than 12 characters makes Substring throw.
            startInfo.Arguments = sUninstallString.Substring(12, sUninstallString.Length - 12) + " /quiet /qr";
            startInfo.FileName = "msiexec.exe";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;
            // UseShellExecute false starts msiexec directly with these arguments.
            startInfo.UseShellExecute = false;

            using (Process p = Process.Start(startInfo))
            {
                p.WaitForExit();

                if (p.ExitCode != 0)
                {
                    iprokv0.EventLog.Error("UninstallBusinessIfRequired StartNoahSetup Error");
                    return false;
                }
            }

            EventLog.Information("UninstallBusinessIfRequired OK");
            return true;
        }

        /// <summary>
        /// InstallNoahSystemIfRequired
        /// </summary>
        /// <returns></returns>
        private bool InstallNoahSystemIfRequired()
        {
            // Runs the system setup only when App.IsNoah4Installed is false, after CheckSQL has
            // put the database runtime in place. Whether or not it ran, it waits 50 s for
            // HasUserAndCard, else 5 s, and returns true only when the registry's Installed value
            // is 1.
            EventLog.Information("InstallNoahSystemIfRequired");
            Mailslot.Information("InstallNoahSystemIfRequired");
            bool Result = App.IsNoah4Installed();

            if (!Result)
            {
                // CheckSQL looks for the runtime installers in ZipPackage's folder, which is
                // App.sInstPath.
                if (!CheckSQL(Path.GetDirectoryName(ZipPackage)))
                {
                    return false;
                }

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.Arguments = "";

                // Silent setup that waits for completion; the quoted /v part goes to the inner
                // installer: no UI, verbose log appended to NoahInstallation.log, and two public
                // properties.
                startInfo.Arguments = @"/s /w /v""/qn /L*vx+ \""NoahInstallation.log\"" OAS=1 EULAACCEPTED=YES""";

                startInfo.FileName = "";

                // HimsaSetup is empty when Click_Install had no branch for the code name;
                // Process.Start then throws, and the catch below turns that into false.
                startInfo.FileName += HimsaSetup;
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = false;

                Mailslot.Debug(startInfo.FileName + " " + startInfo.Arguments);
                EventLog.Information($"StartNoah4Setup: {startInfo.FileName} {startInfo.Arguments}");
                Mailslot.Information($"StartNoah4Setup: {startInfo.FileName} {startInfo.Arguments}");

                try
                {
                    using (Process p = Process.Start(startInfo))
                    {
                        p.WaitForExit();

                        if (p.ExitCode != 0)
                        {
                            iprokv0.EventLog.Error("InstallNoahSystemIfRequired StartNoah4Setup Error");
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Mailslot.Debug(ex.Message);
                    return false;
                }
            }

            EventLog.Information("InstallNoahSystemIfRequired OK");

            var info = m_NoahInformations[m_SelectedNoahStringVersion];

            if (info.HasUserAndCard)
            {
                System.Threading.Thread.Sleep(50000);
            }
            else
            {
                System.Threading.Thread.Sleep(5000);
            }

            Result = false;
            if (!Environment.Is64BitOperatingSystem)
            {
                object oInstalled = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\HIMSA\InstallationInfo\Noah\v4\", "Installed", null);

                if (oInstalled != null)
                {
                    // The value is cast to int, so it must be stored as a DWORD; a string value
                    // would throw InvalidCastException.
                    if ((int)oInstalled == 1)
                        Result = true;
                }
            }
            else
            {
                object oInstalled = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\HIMSA\InstallationInfo\Noah\v4\", "Installed", null);

                if (oInstalled != null)
                {
                    if ((int)oInstalled == 1)
                        Result = true;
                }
            }

            if (Result)
            {
                return true;
            }
            return false;
        }

        private bool TryDeleteN3RegistryKey()
        {
            // Removes two uninstall entries of the older engine, choosing the WOW6432Node path on
            // 64-bit. Missing keys are ignored through the false argument, other errors are
            // logged, and true is returned in every case.
            EventLog.Information("TryDeleteN3RegistryKey");

            try
            {
                if (!Environment.Is64BitOperatingSystem)
                {
                    Registry.CurrentUser.DeleteSubKeyTree(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Uninstall\{27BCA834-623C-4704-8CA5-CE2497347D72}", false);
                }

                if (!Environment.Is64BitOperatingSystem)
                {
                    Registry.CurrentUser.DeleteSubKeyTree(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Uninstall\{3E920E17-626C-486F-9338-C7D4EF170409}", false);
                }

                if (Environment.Is64BitOperatingSystem)
                {
                    Registry.CurrentUser.DeleteSubKeyTree(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{27BCA834-623C-4704-8CA5-CE2497347D72}", false);
                }

                if (Environment.Is64BitOperatingSystem)
                {
                    Registry.CurrentUser.DeleteSubKeyTree(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3E920E17-626C-486F-9338-C7D4EF170409}", false);
                }
            }
            catch (Exception ex)
            {
                iprokv0.EventLog.Error("TryDeleteN3RegistryKey Error: " + ex.Message);
            }
            return true;
        }

        //
        // Callbacks
        //
        /// <summary>
        /// Restart
        /// </summary>
        private void RestartThreadCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread once the worker ends. A bar at 100 closes the window;
            // otherwise it stays open with the bar turned red. EnableControls clears IsRunning
            // first, so NoahCtrl_Closing lets this Close through.
            EnableControls();
            if (ProgressBar.Value == 100)
            {
                this.Close();
            }
            ProgressBar.Foreground = RedColor;
        }

        /// <summary>
        /// Update
        /// </summary>
        private void UpdaterThreadCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // Same ending as the restart case: close on 100, otherwise a red bar and re-enabled
            // controls.
            EnableControls();
            if (ProgressBar.Value == 100)
            {
                this.Close();
            }
            ProgressBar.Foreground = RedColor;
        }

        // Installation: Abschluß                
        private void InstallThreadCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // Tells the environment helper which version was installed, by code name, before
            // closing or marking failure; this notification does not look at the bar, so it also
            // runs after a failed install.
            EnableControls();

            if (m_SelectedNoahStringVersion == "04.04.00.2280")
            {
                lorvoRa.wellatra.Environment.Noah440Installed();
            }

            if (m_SelectedNoahStringVersion == "04.09.01.4163")
            {
                lorvoRa.wellatra.Environment.Noah491Installed();
            }

            if (m_SelectedNoahStringVersion == "04.10.01.4587")
            {
                lorvoRa.wellatra.Environment.Noah410Installed();
            }

            if (m_SelectedNoahStringVersion == "04.13.00.5404")
            {
                lorvoRa.wellatra.Environment.Noah413Installed();
            }

            if (m_SelectedNoahStringVersion == "04.15.01.6210")
            {
                lorvoRa.wellatra.Environment.Noah415Installed();
            }

            if (m_SelectedNoahStringVersion == "04.16.01.6642")
            {
                lorvoRa.wellatra.Environment.Noah416Installed();
            }

            if (ProgressBar.Value == 100)
            {
                this.Close();
            }
            ProgressBar.Foreground = RedColor;
        }

        // Installation: Fortschritt
        private void ProgressChanged(object Sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread. A 0 report resets the bar; while it shows 100, further
            // reports are ignored and the indeterminate animation is stopped, so the completion
            // handlers can rely on the value. A report without text clears the message, because
            // UserState is then null.
            if (e.ProgressPercentage == 0)
            {
                ProgressBar.Value = 0;
            }

            if (ProgressBar.Value == 100)
            {
                ProgressBar.IsIndeterminate = false;
                return;
            }
            ProgressMsg.Text = e.UserState as String;
            ProgressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// WebClient raises this on the UI thread that started the download; ProgressPercentage
        /// runs from 0 to 100.
        /// </summary>
        private void DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgressMsg.Text = wellatra.Translator.GetString("Downloading");
            ProgressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Same display as DownloadProgressCallback, for the runtime-DLL download.
        /// </summary>
        private void DownloadProgressWithVCCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgressMsg.Text = wellatra.Translator.GetString("Downloading");
            ProgressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Copies in 4 KB chunks until Read returns 0; a 10000-byte part takes reads of 4096, 4096
        /// and 1808 bytes. Neither stream is closed here.
        /// </summary>
        private static void CopyStream(Stream Source, Stream Target)
        {
            const int BufferSize = 4096;
            Byte[] Buffer = new Byte[BufferSize];
            int BytesRead = 0;
            while ((BytesRead = Source.Read(Buffer, 0, BufferSize)) > 0)
                Target.Write(Buffer, 0, BytesRead);
        }

        private void CopyPackage()
        {
            // Copies the selected version's zip from the download folder into the install folder
            // when the two paths differ as strings; for 04.04.00.2280, App.OnlyVCDll picks the
            // 4.4.2 package over 4.4.1. Code names without a branch copy nothing, and a missing
            // source file throws to the caller.
            if (App.sDownPath != App.sInstPath)
            {
                if (m_SelectedNoahStringVersion == "04.03.00.1936")
                {
                    File.Copy(App.sDownPath + @"Noah_System_4.3.0_1936_lorvoRa.zip",
                        App.sInstPath + @"Noah_System_4.3.0_1936_lorvoRa.zip", true);
                }

                if (m_SelectedNoahStringVersion == "04.03.00.1937")
                {
                    File.Copy(App.sDownPath + @"Noah_System_4.3.0_1937_lorvoRa.zip",
                        App.sInstPath + @"Noah_System_4.3.0_1937_lorvoRa.zip", true);
                }

                if (m_SelectedNoahStringVersion == "04.04.00.2277")
                {
                    File.Copy(App.sDownPath + @"Noah_System_4.4.0_2277_lorvoRa.zip",
                        App.sInstPath + @"Noah_System_4.4.0_2277_lorvoRa.zip", true);
                }

                if (m_SelectedNoahStringVersion == "04.04.00.2280")
                {
                    if (App.OnlyVCDll)
                    {
                        File.Copy(App.sDownPath + @"Noah_System_4.4.2_2280_lorvoRa.zip",
                        App.sInstPath + @"Noah_System_4.4.2_2280_lorvoRa.zip", true);
                    }
                    else
                    {
                        File.Copy(App.sDownPath + @"Noah_System_4.4.1_2280_lorvoRa.zip",
                        App.sInstPath + @"Noah_System_4.4.1_2280_lorvoRa.zip", true);
                    }
                }

                if (m_SelectedNoahStringVersion == "04.09.01.4163")
                {
                    File.Copy(App.sDownPath + @"Noah_System_4.9.1_4163_lorvoRa.zip", App.sInstPath + @"Noah_System_4.9.1_4163_lorvoRa.zip", true);
                }

                if (m_SelectedNoahStringVersion == "04.10.01.4587")
                {
                    File.Copy(App.sDownPath + @"Noah_System_4.10.1_4587_lorvoRa.zip", App.sInstPath + @"Noah_System_4.10.1_4587_lorvoRa.zip", true);
                }
                Mailslot.Information("Pfad: " + App.sDownPath);
                Mailslot.Information("Pfad: " + App.sInstPath);
                if (m_SelectedNoahStringVersion == "04.13.00.5404")
                {
                    File.Copy(App.sDownPath + @"Noah_System_4.13.0_5404_lorvoRa.zip", App.sInstPath + @"Noah_System_4.13.0_5404_lorvoRa.zip", true);
                }

                if (m_SelectedNoahStringVersion == "04.15.01.6210")
                {
                    File.Copy(App.sDownPath + @"Noah_System_4.15.1_6210_lorvoRa.zip", App.sInstPath + @"Noah_System_4.15.1_6210_lorvoRa.zip", true);
                }
                if (m_SelectedNoahStringVersion == "04.16.01.6642")
                {
                    File.Copy(App.sDownPath + @"Noah_System_4.16.1_6642_lorvoRa.zip", App.sInstPath + @"Noah_System_4.16.1_6642_lorvoRa.zip", true);
                }
            }
        }
        private void DownloadFileCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            // Runs on the UI thread after DownloadFile. On error the partial download is deleted,
            // its name matching ZipPackage, and a warning shown. On success in install mode it
            // captures DoSample, copies the package and starts InstallThread.
            EventLog.Information("DownloadFileCompletedCallback");
            if (e.Error != null)
            {
                iprokv0.EventLog.Error("DownloadFileCompletedCallback Error: " + e.Error.Message);
                File.Delete(App.sDownPath + Path.GetFileName(ZipPackage));
                MessageBox.Show(e.Error.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                     MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            ProgressMsg.Text = wellatra.Translator.GetString("CopyInProgress");
            ProgressBar.Value = 0;
            if (App.DoInstall)
            {
                DoSample = (SampleCB.IsChecked == true);

                DisableControls();
                try
                {
                    CopyPackage();
                }
                catch (Exception ex)
                {
                    iprokv0.EventLog.Error("DownloadFileCompletedCallback Error: " + ex.Message);
                    MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                         MessageBoxButton.OK, MessageBoxImage.Warning);

                    // Only Cancel is re-enabled; the other controls stay disabled.
                    if (CancelButton.IsVisible)
                    {
                        CancelButton.IsEnabled = true;
                    }

                    return;
                }

                InstallThread.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Completion for the runtime-DLL download started in Loaded. Errors re-enable the controls
        /// Loaded disabled; on success the package is copied and InstallThread started without
        /// checking App.DoInstall.
        /// </summary>
        private void DownloadFileCompletedWithVCCallback(object sender, AsyncCompletedEventArgs e)
        {
            EventLog.Information("DownloadFileCompletedWithVCCallback");
            if (e.Error != null)
            {
                iprokv0.EventLog.Error("DownloadFileCompletedWithVCCallback Error: " + e.Error.Message);
                MessageBox.Show(e.Error.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                     MessageBoxButton.OK, MessageBoxImage.Warning);
                EnableControls();
                return;
            }
            ProgressMsg.Text = wellatra.Translator.GetString("CopyInProgress");
            ProgressBar.Value = 0;

            try
            {
                CopyPackage();
            }
            catch (Exception ex)
            {
                iprokv0.EventLog.Error("DownloadFileCompletedWithVCCallback Error: " + ex.Message);
                MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                     MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Captured here because the worker cannot read the check box.
            DoSample = (SampleCB.IsChecked == true);
            InstallThread.RunWorkerAsync();
        }


        /// <summary>
        /// Install
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Click_Install(object sender, RoutedEventArgs e)
        {
            // Entry point for an interactive install. After the support-date and OS-build checks
            // and App.CanSync, it sets HimsaSetup and ZipPackage for the selected code name, then
            // either starts a download whose callback continues, or, with the zip already in
            // App.sDownPath and App.DoInstall set, copies it and starts InstallThread directly.
            ProgressBar.Foreground = StdColor;
            HimsaSetup = "";
            var info = m_NoahInformations[m_SelectedNoahStringVersion];

            // DateTime.Now is local time; answering No cancels, Yes continues with an unsupported
            // version.
            if (info.SupportDateTime < DateTime.Now)
            {
                if (MessageBox.Show(wellatra.Translator.GetString("UnsupportedVersion"), wellatra.Translator.GetString("lorvoRa_NoahSetup"), MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    return;
                }
            }

            // CurrentBuildNumber is read as text and parsed; builds below 10240, i.e. before
            // Windows 10, block versions with Is13OrAbove. The warning text is chosen by country
            // code with English as fallback, and the click ends there.
            if (int.Parse(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber", null).ToString()) < 10240 && info.Is13OrAbove)
            {
                iprokv0.Mailslot.Information("OS " + Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber", null));
                if (lorvoRa.wellatra.Environment.GetCountryCode() == lorvoRa.wellatra.Environment.Country.Germany)
                {
                    MessageBox.Show("Noah 4.13 und höher kann unter Windows 7, 8 oder Server 2012 nicht installiert werden", wellatra.Translator.GetString("lorvoRa_NoahSetup"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (lorvoRa.wellatra.Environment.GetCountryCode() == lorvoRa.wellatra.Environment.Country.Netherlands)
                {
                    MessageBox.Show("Noah 4.13 kan niet worden geïnstalleerd op Windows 7, 8 of Server 2012", wellatra.Translator.GetString("lorvoRa_NoahSetup"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (lorvoRa.wellatra.Environment.GetCountryCode() == lorvoRa.wellatra.Environment.Country.France)
                {
                    MessageBox.Show("Noah 4.13 ne peut être installé sous Windows 7, 8 ou Server 2012", wellatra.Translator.GetString("lorvoRa_NoahSetup"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                MessageBox.Show("Noah 4.13 and higher will not install on Windows 7, 8 or Server 2012", wellatra.Translator.GetString("lorvoRa_NoahSetup"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!App.CanSync())
            {
                return;
            }


            // DeleteCB wipes and recreates both staging folders, which forces a fresh download.
            if (DeleteCB.IsChecked == true)
            {
                DeleteTemporaryFiles();
            }


            if (!Directory.Exists(App.sInstPath))
            {
                Directory.CreateDirectory(App.sInstPath);
            }

            if (!Directory.Exists(App.sDownPath))
            {
                Directory.CreateDirectory(App.sDownPath);
            }

            if (m_SelectedNoahStringVersion == "04.03.00.1936")
            {
                HimsaSetup = App.sInstPath + @"Noah_System_4.3.0_1936\Setup.exe";
                ZipPackage = App.sInstPath + @"Noah_System_4.3.0_1936_lorvoRa.zip";

                // A package already in the download folder skips the download; without
                // App.DoInstall nothing else happens in that case.
                if (!File.Exists(App.sDownPath + @"Noah_System_4.3.0_1936_lorvoRa.zip"))
                {
                    DownloadFile(@"https://downloads.example/Noah/Noah_System_4.3.0_1936_lorvoRa.zip");
                }
                else
                {
                    if (App.DoInstall)
                    {
                        DisableControls();
                        try
                        {
                            CopyPackage();
                        }
                        catch (Exception ex)
                        {
                            iprokv0.EventLog.Information(ex.Message);
                            MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);

                            if (CancelButton.IsVisible)
                            {
                                CancelButton.IsEnabled = true;
                            }

                            return;
                        }
                        InstallThread.RunWorkerAsync();
                    }
                }
            }

            if (m_SelectedNoahStringVersion == "04.03.00.1937")
            {
                HimsaSetup = App.sInstPath + @"Noah_System_4.3.0.1937\Setup.exe";
                ZipPackage = App.sInstPath + @"Noah_System_4.3.0_1937_lorvoRa.zip";

                if (!File.Exists(App.sDownPath + @"Noah_System_4.3.0_1937_lorvoRa.zip"))
                {
                    DownloadFile(@"https://downloads.example/Noah/Noah_System_4.3.0_1937_lorvoRa.zip");
                }
                else
                {
                    if (App.DoInstall)
                    {
                        DisableControls();
                        try
                        {
                            CopyPackage();
                        }
                        catch (Exception ex)
                        {
                            iprokv0.EventLog.Information(ex.Message);
                            MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);

                            if (CancelButton.IsVisible)
                            {
                                CancelButton.IsEnabled = true;
                            }

                            return;
                        }
                        InstallThread.RunWorkerAsync();
                    }
                }
            }

            if (m_SelectedNoahStringVersion == "04.04.00.2277")
            {
                HimsaSetup = App.sInstPath + @"Noah_System_4.4.0_2277\Setup.exe";
                ZipPackage = App.sInstPath + @"Noah_System_4.4.0_2277_lorvoRa.zip";

                if (!File.Exists(App.sDownPath + @"Noah_System_4.4.0_2277_lorvoRa.zip"))
                {
                    DownloadFile(@"https://downloads.example/Noah/Noah_System_4.4.0_2277_lorvoRa.zip");
                }
                else
                {
                    if (App.DoInstall)
                    {
                        DisableControls();
                        try
                        {
                            CopyPackage();
                        }
                        catch (Exception ex)
                        {
                            iprokv0.EventLog.Information(ex.Message);
                            MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);

                            if (CancelButton.IsVisible)
                            {
                                CancelButton.IsEnabled = true;
                            }

                            return;
                        }
                        InstallThread.RunWorkerAsync();
                    }
                }
            }

            if (m_SelectedNoahStringVersion == "04.04.00.2280")
            {
                HimsaSetup = App.sInstPath + @"Noah_System_4.4.0_2280\Setup.exe";
                ZipPackage = App.sInstPath + @"Noah_System_4.4.1_2280_lorvoRa.zip";

                if (!File.Exists(App.sDownPath + @"Noah_System_4.4.1_2280_lorvoRa.zip"))
                {
                    DownloadFile(@"https://downloads.example/Noah/Noah_System_4.4.1_2280_lorvoRa.zip");
                }
                else
                {
                    if (App.DoInstall)
                    {
                        DisableControls();
                        try
                        {
                            CopyPackage();
                        }
                        catch (Exception ex)
                        {
                            iprokv0.EventLog.Information(ex.Message);
                            MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);

                            if (CancelButton.IsVisible)
                            {
                                CancelButton.IsEnabled = true;
                            }

                            return;
                        }
                        InstallThread.RunWorkerAsync();
                    }
                }
            }

            // From this version on, install mode first makes sure the shared folder exists with
            // Users full control and that the user accepts the license. License gets the
            // two-letter language, so 'fr-FR' becomes 'fr'; a false dialog result cancels the
            // click.
            if (m_SelectedNoahStringVersion == "04.09.01.4163")
            {
                if (App.DoInstall)
                {
                    if (!Directory.Exists(App.sCAppPath))
                    {
                        if (AssignUsersFullControlToFolder(App.sCAppPath))
                        {
                            TextBoxCSharedPath.Text = App.sCAppPath;
                        }
                    }

                    // Checked again because AssignUsersFullControlToFolder may have failed to
                    // create the folder; the message shows the path.
                    if (!Directory.Exists(App.sCAppPath))
                    {
                        MessageBox.Show(string.Format(wellatra.Translator.GetString("WorkingDirectoryNotFound"), App.sCAppPath),
                                  wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                      MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    string sLanguage = wellatra.Translator.rUICulture;
                    if (sLanguage.Length == 5)
                    {
                        sLanguage = sLanguage.Substring(0, 2);
                    }

                    License Dlg = new License(sLanguage);
                    if (Dlg.ShowDialog() == false)
                    {
                        return;
                    }
                }

                HimsaSetup = App.sInstPath + @"Noah_System_4.9.1_4163\Setup.exe";
                ZipPackage = App.sInstPath + @"Noah_System_4.9.1_4163_lorvoRa.zip";

                if (!File.Exists(App.sDownPath + @"Noah_System_4.9.1_4163_lorvoRa.zip"))
                {
                    DownloadFile(@"https://downloads.example/Noah/Noah_System_4.9.1_4163_lorvoRa.zip");
                }
                else
                {
                    if (App.DoInstall)
                    {
                        // DoSample is read from the UI here because the worker cannot touch the
                        // check box.
                        DoSample = (SampleCB.IsChecked == true);
                        DisableControls();
                        try
                        {
                            CopyPackage();
                        }
                        catch (Exception ex)
                        {
                            iprokv0.EventLog.Information(ex.Message);
                            MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);

                            if (CancelButton.IsVisible)
                            {
                                CancelButton.IsEnabled = true;
                            }

                            return;
                        }

                        InstallThread.RunWorkerAsync();
                    }
                }
            }

            if (m_SelectedNoahStringVersion == "04.10.01.4587")
            {
                if (App.DoInstall)
                {
                    if (!Directory.Exists(App.sCAppPath))
                    {
                        if (AssignUsersFullControlToFolder(App.sCAppPath))
                        {
                            TextBoxCSharedPath.Text = App.sCAppPath;
                        }
                    }

                    if (!Directory.Exists(App.sCAppPath))
                    {
                        MessageBox.Show(string.Format(wellatra.Translator.GetString("WorkingDirectoryNotFound"), App.sCAppPath),
                                 wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                     MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    string sLanguage = wellatra.Translator.rUICulture;
                    if (sLanguage.Length == 5)
                    {
                        sLanguage = sLanguage.Substring(0, 2);
                    }

                    License Dlg = new License(sLanguage);
                    if (Dlg.ShowDialog() == false)
                    {
                        return;
                    }
                }

                HimsaSetup = App.sInstPath + @"Noah_System_4.10.1_4587\Setup.exe";
                ZipPackage = App.sInstPath + @"Noah_System_4.10.1_4587_lorvoRa.zip";
                Mailslot.Information("NOAH ZIP Check " + File.Exists(App.sDownPath + @"Noah_System_4.10.1_4587_lorvoRa.zip") + " " + App.sDownPath + @"Noah_System_4.10.1_4587_lorvoRa.zip");
                if (!File.Exists(App.sDownPath + @"Noah_System_4.10.1_4587_lorvoRa.zip"))
                {
                    DownloadFile(@"https://downloads.example/Noah/Noah_System_4.10.1_4587_lorvoRa.zip");
                }
                else
                {
                    if (App.DoInstall)
                    {
                        DoSample = (SampleCB.IsChecked == true);
                        DisableControls();
                        try
                        {
                            CopyPackage();
                        }
                        catch (Exception ex)
                        {
                            iprokv0.EventLog.Information("NOAH 4.10 CopyPackage: " + ex.Message);
                            MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);

                            if (CancelButton.IsVisible)
                            {
                                CancelButton.IsEnabled = true;
                            }

                            return;
                        }

                        InstallThread.RunWorkerAsync();
                    }

                }
            }

            if (m_SelectedNoahStringVersion == "04.13.00.5404")
            {
                Mailslot.Information("NoahVersion 7");
                if (App.DoInstall)
                {
                    Mailslot.Information("DoInstall 7: " + App.DoInstall + " Pfad: " + App.sCAppPath);
                    if (!Directory.Exists(App.sCAppPath))
                    {
                        if (AssignUsersFullControlToFolder(App.sCAppPath))
                        {
                            TextBoxCSharedPath.Text = App.sCAppPath;
                        }
                    }

                    Mailslot.Information(" Pfad: " + App.sCAppPath);
                    if (!Directory.Exists(App.sCAppPath))
                    {
                        MessageBox.Show(string.Format(wellatra.Translator.GetString("WorkingDirectoryNotFound"), App.sCAppPath),
                                 wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                     MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    string sLanguage = wellatra.Translator.rUICulture;
                    Mailslot.Information("_sLngId: " + sLanguage);
                    if (sLanguage.Length == 5)
                    {
                        sLanguage = sLanguage.Substring(0, 2);
                    }

                    License Dlg = new License(sLanguage);
                    Mailslot.Information("ViewLicense");
                    if (Dlg.ShowDialog() == false)
                    {
                        return;
                    }
                }

                HimsaSetup = App.sInstPath + @"Noah_System_4.13.0_5404\Setup.exe";
                ZipPackage = App.sInstPath + @"Noah_System_4.13.0_5404_lorvoRa.zip";
                Mailslot.Information("NOAH ZIP Check " + File.Exists(App.sDownPath + @"Noah_System_4.13.0_5404_lorvoRa.zip") + " " + App.sDownPath + @"Noah_System_4.13.0_5404_lorvoRa.zip");
                if (!File.Exists(App.sDownPath + @"Noah_System_4.13.0_5404_lorvoRa.zip"))
                {
                    DownloadFile(@"https://downloads.example/Noah/Noah_System_4.13.0_5404_lorvoRa.zip");
                }
                else
                {
                    Mailslot.Information("Noah_System_4.13.0_5404_lorvoRa.zip");

                    if (App.DoInstall)
                    {
                        DoSample = (SampleCB.IsChecked == true);
                        DisableControls();
                        try
                        {
                            CopyPackage();
                        }
                        catch (Exception ex)
                        {
                            iprokv0.EventLog.Information("NOAH 4.13 CopyPackage: " + ex.Message);
                            MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);

                            if (CancelButton.IsVisible)
                            {
                                CancelButton.IsEnabled = true;
                            }

                            return;
                        }
                        InstallThread.RunWorkerAsync();
                    }

                }
            }

            if (m_SelectedNoahStringVersion == "04.15.01.6210")
            {
                Mailslot.Information("NoahVersion 8");
                if (App.DoInstall)
                {
                    Mailslot.Information("DoInstall 8: " + App.DoInstall + " Pfad: " + App.sCAppPath);
                    if (!Directory.Exists(App.sCAppPath))
                    {
                        if (AssignUsersFullControlToFolder(App.sCAppPath))
                        {
                            TextBoxCSharedPath.Text = App.sCAppPath;
                        }
                    }

                    Mailslot.Information(" Pfad: " + App.sCAppPath);
                    if (!Directory.Exists(App.sCAppPath))
                    {
                        MessageBox.Show(string.Format(wellatra.Translator.GetString("WorkingDirectoryNotFound"), App.sCAppPath),
                                  wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                      MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    string sLanguage = wellatra.Translator.rUICulture;
                    Mailslot.Information("_sLngId: " + sLanguage);
                    if (sLanguage.Length == 5)
                    {
                        sLanguage = sLanguage.Substring(0, 2);
                    }

                    License Dlg = new License(sLanguage);
                    Mailslot.Information("ViewLicense");
                    if (Dlg.ShowDialog() == false)
                    {
                        return;
                    }
                }

                HimsaSetup = App.sInstPath + @"Noah_System_4.15.1_6210\Setup.exe";
                ZipPackage = App.sInstPath + @"Noah_System_4.15.1_6210_lorvoRa.zip";
                Mailslot.Information("NOAH ZIP Check " + File.Exists(App.sDownPath + @"Noah_System_4.15.1_6210_lorvoRa.zip") + " " + App.sDownPath + @"Noah_System_4.15.1_6210_lorvoRa.zip");
                if (!File.Exists(App.sDownPath + @"Noah_System_4.15.1_6210_lorvoRa.zip"))
                {
                    DownloadFile(@"https://downloads.example/Noah/Noah_System_4.15.1_6210_lorvoRa.zip");
                }
                else
                {
                    Mailslot.Information("Noah_System_4.15.1_6210_lorvoRa.zip");

                    if (App.DoInstall)
                    {
                        DoSample = (SampleCB.IsChecked == true);
                        DisableControls();
                        try
                        {
                            CopyPackage();
                        }
                        catch (Exception ex)
                        {
                            iprokv0.EventLog.Information("NOAH 4.15 CopyPackage: " + ex.Message);
                            MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);

                            if (CancelButton.IsVisible)
                            {
                                CancelButton.IsEnabled = true;
                            }

                            return;
                        }
                        InstallThread.RunWorkerAsync();
                    }
                }
            }


            ProxyHelper proxyHelper = new ProxyHelper();

            if (m_SelectedNoahStringVersion == "04.16.01.6642")
            {
                Mailslot.Information("NoahVersion 9");
                if (App.DoInstall)
                {
                    Mailslot.Information("DoInstall 9: " + App.DoInstall + " Pfad: " + App.sCAppPath);
                    if (!Directory.Exists(App.sCAppPath))
                    {
                        if (AssignUsersFullControlToFolder(App.sCAppPath))
                        {
                            TextBoxCSharedPath.Text = App.sCAppPath;
                        }
                    }

                    Mailslot.Information(" Pfad: " + App.sCAppPath);
                    if (!Directory.Exists(App.sCAppPath))
                    {
                        MessageBox.Show(string.Format(wellatra.Translator.GetString("WorkingDirectoryNotFound"), App.sCAppPath),
                                  wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                      MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    string sLanguage = wellatra.Translator.rUICulture;
                    Mailslot.Information("_sLngId: " + sLanguage);
                    if (sLanguage.Length == 5)
                    {
                        sLanguage = sLanguage.Substring(0, 2);
                    }

                    License Dlg = new License(sLanguage);
                    Mailslot.Information("ViewLicense");
                    if (Dlg.ShowDialog() == false)
                    {
                        return;
                    }
                }

                HimsaSetup = App.sInstPath + @"Noah_System_4.16.1_6642\Setup.exe";
                ZipPackage = App.sInstPath + @"Noah_System_4.16.1_6642_lorvoRa.zip";
                Mailslot.Information("NOAH ZIP Check " + File.Exists(App.sDownPath + @"Noah_System_4.16.1_6642_lorvoRa.zip") + " " + App.sDownPath + @"Noah_System_4.16.1_6642_lorvoRa.zip");
                if (!File.Exists(App.sDownPath + @"Noah_System_4.16.1_6642_lorvoRa.zip"))
                {
                    DownloadFile(@"https://downloads.example/Noah/Noah_System_4.16.1_6642_lorvoRa.zip");
                }
                else
                {
                    Mailslot.Information("Noah_System_4.16.1_6642_lorvoRa.zip");

                    if (App.DoInstall)
                    {
                        DoSample = (SampleCB.IsChecked == true);
                        DisableControls();
                        try
                        {
                            CopyPackage();
                        }
                        catch (Exception ex)
                        {
                            iprokv0.EventLog.Information("NOAH 4.16 CopyPackage: " + ex.Message);
                            MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);

                            if (CancelButton.IsVisible)
                            {
                                CancelButton.IsEnabled = true;
                            }

                            return;
                        }

                        InstallThread.RunWorkerAsync();
                    }

                }
            }
        }

        /// <summary>
        /// Marks the window busy and disables each visible control, leaving hidden ones as they
        /// are. Called before every worker start and before the runtime-DLL download.
        /// </summary>
        private void DisableControls()
        {
            IsRunning = true;

            if (NoahVersion.IsVisible)
            {
                NoahVersion.IsEnabled = false;
            }

            if (CancelButton.IsVisible)
            {
                CancelButton.IsEnabled = false;
            }

            if (HelpButton.IsVisible)
            {
                HelpButton.IsEnabled = false;
            }

            if (InstallButton.IsVisible)
            {
                InstallButton.IsEnabled = false;
            }

            if (SettingsButton.IsVisible)
            {
                SettingsButton.IsEnabled = false;
            }

            if (DeleteCB.IsVisible)
            {
                DeleteCB.IsEnabled = false;
            }

            if (ProxyClientCB.IsVisible)
            {
                ProxyClientCB.IsEnabled = false;
            }

            if (ProxyServerCB.IsVisible)
            {
                ProxyServerCB.IsEnabled = false;
            }

            if (ServerInput.IsVisible)
            {
                ServerInput.IsEnabled = false;
            }

            if (ClientInput.IsVisible)
            {
                ClientInput.IsEnabled = false;
            }

            if (RestartButton.IsVisible)
            {
                RestartButton.IsEnabled = false;
            }

            if (SampleCB.IsVisible)
            {
                SampleCB.IsEnabled = false;
            }

            if (MobileButton.IsVisible)
            {
                MobileButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Clears the busy flag and re-enables visible controls. The proxy boxes stay mutually
        /// exclusive: after DisableControls both are off, so the client box is enabled first, and
        /// the server box then stays disabled because the client box is now enabled.
        /// </summary>
        private void EnableControls()
        {
            IsRunning = false;

            if (NoahVersion.IsVisible)
            {
                NoahVersion.IsEnabled = true;
            }

            if (CancelButton.IsVisible)
            {
                CancelButton.IsEnabled = true;
            }

            if (HelpButton.IsVisible)
            {
                HelpButton.IsEnabled = true;
            }

            if (InstallButton.IsVisible)
            {
                InstallButton.IsEnabled = true;
            }

            if (SettingsButton.IsVisible)
            {
                SettingsButton.IsEnabled = true;
            }

            if (DeleteCB.IsVisible)
            {
                DeleteCB.IsEnabled = true;
            }

            if (ProxyClientCB.IsVisible && !ProxyServerCB.IsEnabled)
            {
                ProxyClientCB.IsEnabled = true;
            }

            if (ProxyServerCB.IsVisible && !ProxyClientCB.IsEnabled)
            {
                ProxyServerCB.IsEnabled = true;
            }

            if (ServerInput.IsVisible && !ServerInput.IsEnabled)
            {
                ServerInput.IsEnabled = false;
            }

            if (ClientInput.IsVisible && !ClientInput.IsEnabled)
            {
                ClientInput.IsEnabled = false;
            }

            if (RestartButton.IsVisible)
            {
                RestartButton.IsEnabled = true;
            }

            if (SampleCB.IsVisible)
            {
                SampleCB.IsEnabled = true;
            }

            if (MobileButton.IsVisible)
            {
                MobileButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Herunterladen des Installationspaketes
        /// </summary>
        public void DownloadFile(String sUri)
        {
            // Starts an asynchronous download into App.sDownPath with credentials from the
            // environment helper and returns at once; DownloadProgressCallback and
            // DownloadFileCompletedCallback do the rest. Errors raised while starting, such as a
            // malformed URI, are logged and shown, and nothing then continues the install.
            EventLog.Information("DownloadFile");
            WebClient oClient = new WebClient();
            try
            {
                oClient.Credentials = new NetworkCredential(lorvoRa.bradelor.Environment.GetGarsavikUser(), lorvoRa.bradelor.Environment.GetGarsavikPassword());
                oClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompletedCallback);
                oClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressCallback);
                // The destination name is the URL's last segment, the same name Click_Install
                // checks in App.sDownPath.
                oClient.DownloadFileAsync(new Uri(sUri), App.sDownPath + Path.GetFileName(sUri));
            }
            catch (WebException ex)
            {
                iprokv0.EventLog.Error("DownloadFile WebException: " + ex.Message);
                MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                         MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (InvalidOperationException ex)
            {
                iprokv0.EventLog.Error("DownloadFile InvalidOperationException:" + ex.Message);
                MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                                  MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                iprokv0.EventLog.Error("DownloadFile Error: " + ex.Message);
                MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                            MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        public void DownloadFileWithVC(String sUri)
        {
            // Same as DownloadFile, but completion goes to DownloadFileCompletedWithVCCallback.
            EventLog.Information("DownloadFileWithVC");
            WebClient oClient = new WebClient();
            try
            {
                oClient.Credentials = new NetworkCredential(lorvoRa.bradelor.Environment.GetGarsavikUser(), lorvoRa.bradelor.Environment.GetGarsavikPassword());
                oClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompletedWithVCCallback);
                oClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressWithVCCallback);
                oClient.DownloadFileAsync(new Uri(sUri), App.sDownPath + Path.GetFileName(sUri));
            }
            catch (WebException ex)
            {
                iprokv0.EventLog.Error("DownloadFileWithVC WebException" + ex.Message);
                MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                 MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (InvalidOperationException ex)
            {
                iprokv0.EventLog.Error("DownloadFileWithVC InvalidOperationException" + ex.Message);
                MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                 MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                iprokv0.EventLog.Error("DownloadFileWithVC Error" + ex.Message);
                MessageBox.Show(ex.Message, wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                           MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }


        /// <summary>
        /// Returns true when the client address box is empty, meaning a required field is missing.
        /// </summary>
        private bool CheckClientProxyRequiredFields()
        {
            if (string.IsNullOrEmpty(ClientInput.Text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when the server address box is empty, meaning a required field is missing.
        /// </summary>
        private bool CheckServerProxyRequiredFields()
        {
            if (string.IsNullOrEmpty(ServerInput.Text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks only a role whose box is visible, enabled and ticked; when both qualify, the
        /// server result overwrites the client one. A true result shows the warning once and tells
        /// Click_Cancel to keep the dialog open.
        /// </summary>
        private bool CheckProxyRequiredFields()
        {
            bool result = false;
            if (ProxyClientCB.IsVisible && ProxyClientCB.IsEnabled)
            {
                if (ProxyClientCB.IsChecked != null)
                {
                    if (ProxyClientCB.IsChecked.Value)
                    {
                        result = CheckClientProxyRequiredFields();
                    }
                }
            }

            if (ProxyServerCB.IsVisible && ProxyServerCB.IsEnabled)
            {
                if (ProxyServerCB.IsChecked != null)
                {
                    if (ProxyServerCB.IsChecked.Value)
                    {
                        result = CheckServerProxyRequiredFields();
                    }
                }
            }

            if (result)
            {
                MessageBox.Show(wellatra.Translator.GetString("ProxyRequiredFields"), "lorvoRa Noah 4", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return result;
        }

        /// <summary>
        /// Leaves the dialog unless a ticked proxy role lacks its address. A ticked server role
        /// stops the services, a ticked client role warns that a restart is needed. Setting
        /// DialogResult to false closes the modal dialog unless NoahCtrl_Closing refuses because a
        /// run is active.
        /// </summary>
        private void Click_Cancel(object sender, RoutedEventArgs e)
        {
            if (CheckProxyRequiredFields())
            {
                return;
            }

            if (ProxyServerCB.IsVisible && ProxyServerCB.IsEnabled)
            {
                if (ProxyServerCB.IsChecked != null)
                {
                    if (ProxyServerCB.IsChecked.Value)
                    {
                        App.CloseNoahService();
                    }
                }
            }

            if (ProxyClientCB.IsChecked != null)
            {
                if (ProxyClientCB.IsChecked.Value)
                {
                    MessageBox.Show(wellatra.Translator.GetString("MainRestart"), "lorvoRa Noah 4",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            this.DialogResult = false;
            e.Handled = true;
        }

        /// <summary>
        /// Opens the Noah_Installation.html topic of the help file under App.sDataPath without an
        /// owner window; does nothing when the data path is empty.
        /// </summary>
        private void Click_Help(Object Sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(App.sDataPath))
            {
                return;
            }

            string Arbe = App.sDataPath + @"HDB\\iprohelp.chm";
            System.Windows.Forms.Help.ShowHelp(null, Arbe, "Noah_Installation.html");
        }

        /// <summary>
        /// Deletes the install and download folders with their contents, logs any failure, waits 1
        /// s and recreates both. It runs on the UI thread, so the window does not respond
        /// meanwhile, and every package must be downloaded again afterwards.
        /// </summary>
        private void DeleteTemporaryFiles()
        {
            EventLog.Information("DeleteTemporaryFiles");
            ProgressMsg.Text = "";
            ProgressBar.Value = 0;

            try
            {
                if (Directory.Exists(App.sInstPath))
                {
                    // Recursive delete; a file held open elsewhere makes it throw, which is logged
                    // and may leave the folder partly filled.
                    Directory.Delete(App.sInstPath, true);
                }

                if (Directory.Exists(App.sDownPath))
                {
                    Directory.Delete(App.sDownPath, true);
                }
            }
            catch (Exception ex)
            {
                EventLog.Information("DeleteTemporaryFiles Error: " + ex.Message);
            }

            System.Threading.Thread.Sleep(1000);
            if (!Directory.Exists(App.sInstPath))
            {
                Directory.CreateDirectory(App.sInstPath);
            }

            if (!Directory.Exists(App.sDownPath))
            {
                Directory.CreateDirectory(App.sDownPath);
            }
        }

        private void Click_Settings(object sender, RoutedEventArgs e)
        {
            // Runs the log exporter from App.sNoahPath hidden and waits for it on the UI thread;
            // nothing happens when it is missing, and a non-zero exit is only logged.
            EventLog.Information("Click_Settings");
            ProgressMsg.Text = "";
            ProgressBar.Value = 0;

            if (!File.Exists(App.sNoahPath + @"NoahLogExporter.exe"))
            {
                return;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = App.sNoahPath + @"NoahLogExporter.exe";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;

            using (Process p = Process.Start(startInfo))
            {
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    iprokv0.EventLog.Error("Click_Settings NoahConsole Error");
                }
            }
        }

        private void Click_Restart(object sender, RoutedEventArgs e)
        {
            // Clears the progress display and starts the restart worker; DisableControls disables
            // this button, so a second click cannot start the busy worker again.
            EventLog.Information("Click_Restart");
            ProgressMsg.Text = "";
            ProgressBar.Value = 0;

            DisableControls();
            RestartThread.RunWorkerAsync();
        }
        private async void Click_Mobile(object sender, RoutedEventArgs e)
        {
            // Refused while the $WpfNoah marker exists in the work path. Otherwise the window is
            // disabled while the program runs with '-s -' plus the UI culture, e.g. '-s -de-DE',
            // and is awaited, so the UI thread stays free but input is blocked until it exits.
            EventLog.Information("Click_Mobile");
            if (File.Exists(App.sWorkPath + @"$WpfNoah"))
            {
                MessageBox.Show(wellatra.Translator.GetString("MobileConfigNotAvailable"),
                                    wellatra.Translator.GetString("lorvoRa_NoahSetup"),
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The config file's write time is read before the launch, for comparison once the
            // program ends.
            DateTime LastWriteDate = File.GetLastWriteTime(NoahAppCfg.CommonAppDataPath() + NoahAppCfg.CommonAppDataFile());

            this.IsEnabled = false;
            await lorvoRa.welritra.Helper.CreateProcessAsync(App.sNoahPath + @"wpfnoah.exe", string.Format("-s -{0}", wellatra.Translator.rUICulture), "");
            this.IsEnabled = true;

            // Noah Mobile konfiguriert...
            _ = LastWriteDate == File.GetLastWriteTime(NoahAppCfg.CommonAppDataPath() + NoahAppCfg.CommonAppDataFile()) ? false : true;
        }

        private void NoahVersion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Updates the selection state and re-derives which controls are usable. Index 0
            // disables Install, and an index below NoahIndex disables it too: with installed 3,
            // selection 2 stops here while selection 4 continues. Install is then enabled for code
            // name 04.04.00.2280, or for Is9OrAbove when IsSqlInstalled or IsRandD is true.
            SelectedNoahVersion = NoahVersion.SelectedIndex;
            m_SelectedNoahStringVersion = App.GetCodeName(App.NoahVersions[SelectedNoahVersion][0]);

            //
            // Checkboxen
            //

            SampleCB.IsChecked = SampleCB.IsEnabled = false;

            if (NoahVersion.SelectedIndex == 0)
            {
                InstallButton.IsEnabled = false;
                MobileButton.IsEnabled = false;
                ProxyClientCB.IsChecked = ProxyServerCB.IsChecked = false;
                ProxyServerCB.IsEnabled = false;
                return;
            }

            MobileButton.IsEnabled = false;

            if (NoahIndex > SelectedNoahVersion)
            {
                InstallButton.IsEnabled = false;
                return;
            }

            var info = m_NoahInformations[m_SelectedNoahStringVersion];

            if (m_SelectedNoahStringVersion == "04.04.00.2280" ||
                (info.Is9OrAbove && (lorvoRa.wellatra.Environment.IsSqlInstalled() || lorvoRa.wellatra.Environment.IsRandD())))
            {
                InstallButton.IsEnabled = true;
            }
            else
            {
                InstallButton.IsEnabled = false;
            }

            if (info.Is9OrAbove)
            {
                MobileButton.IsEnabled = true;

                if (Directory.Exists(App.sTestPath))
                {
                    SampleCB.IsEnabled = true;
                }
            }

            // For a proxy-capable version both boxes and both inputs are enabled; ProxyServerClick
            // and ProxyClientClick then lock the other box when one is ticked.
            if (!info.SupportsProxy)
            {
                ProxyClientCB.IsEnabled = ProxyServerCB.IsEnabled = false;
                ProxyClientCB.IsChecked = ProxyServerCB.IsChecked = false;
                ClientInput.IsEnabled = ServerInput.IsEnabled = false;
            }
            else
            {
                ProxyClientCB.IsEnabled = ProxyServerCB.IsEnabled = true;
                ClientInput.IsEnabled = ServerInput.IsEnabled = true;
            }
        }

        /// <summary>
        /// Acts only while the box is enabled: ticking it disables the client box, the server
        /// address input follows the tick, and the role is stored through ProxyHelper and
        /// synchronised at once. IsChecked.Value needs a two-state box, since a null value throws.
        /// </summary>
        private void ProxyServerClick(object sender, RoutedEventArgs e)
        {
            if (ProxyServerCB.IsEnabled)
            {
                ProxyHelper proxyHelper = new ProxyHelper();

                bool enabled = ProxyServerCB.IsChecked.Value;
                ProxyClientCB.IsEnabled = !enabled;
                proxyHelper.SetServerProxy(enabled);
                proxyHelper.SynchroniseData();
                ServerInput.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// Mirror of ProxyServerClick for the client role: the server box is locked while this one
        /// is ticked, and the client address input follows the tick.
        /// </summary>
        private void ProxyClientClick(object sender, RoutedEventArgs e)
        {
            if (ProxyClientCB.IsEnabled)
            {
                ProxyHelper proxyHelper = new ProxyHelper();

                bool enabled = ProxyClientCB.IsChecked.Value;
                ProxyServerCB.IsEnabled = !enabled;
                proxyHelper.SetClientProxy(enabled);
                proxyHelper.SynchroniseData();
                ClientInput.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// Stores the text through SetServerAddress, mirroring how InitializeControls filled
        /// ClientInput from GetServerAddress; nothing is written while the input is disabled.
        /// </summary>
        private void ClientInputLostFocus(object sender, RoutedEventArgs e)
        {
            var info = sender as TextBox;

            if (ClientInput.IsEnabled)
            {
                ProxyHelper proxyHelper = new ProxyHelper();
                proxyHelper.SetServerAddress(info.Text);
                proxyHelper.SynchroniseData();
            }
        }

        /// <summary>
        /// Stores the text through SetClientAddress, the value InitializeControls read into
        /// ServerInput; nothing is written while the input is disabled.
        /// </summary>
        private void ServerInputLostFocus(object sender, RoutedEventArgs e)
        {
            var info = sender as TextBox;

            if (ServerInput.IsEnabled)
            {
                ProxyHelper proxyHelper = new ProxyHelper();
                proxyHelper.SetClientAddress(info.Text);
                proxyHelper.SynchroniseData();
            }
        }
    }
}
