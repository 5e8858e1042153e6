/*
 * A WPF window that edits the mobile-access settings kept in a lorvoRa.welritra.Noah.NoahAppCfg
 * file and keeps them in step with the BusinessAPI. The constructor reads the stored values into
 * change-notifying properties. Once the window has loaded, MobileData runs at background priority:
 * it logs in if needed, sets the culture, creates the provision and loads the permission tables
 * and the list of registered apps. Click_OK checks the input. For a new or updated alias it also
 * checks that the host name is free, asks for the agreement and submits the provision on a worker
 * thread, then saves the config and writes each app's permissions. The delete and reclaim handlers
 * change only the alias, and every handler depends on the shared static BusinessApi,
 * DataProtectionAgreement and NoahAppCfgData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Threading;
using lorvoRa;
using lorvoRa.welritra.Noah;
using System.Threading.Tasks;
using Himsa.Noah.BusinessAPI;
using System.Windows.Markup;
using System.Runtime.CompilerServices;

namespace WpfNoah
{
    /// <summary>
    /// Handles noah mobile data.
    /// </summary>
    public partial class NoahMobile : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Taken from the running App in the constructor and shared by every handler;
        /// NoahMobileWindow_Closed logs the current user off through it.
        /// </summary>
        public static BusinessAPI BusinessApi;
        /// <summary>
        /// Created by MobileData and stays null until that has run; Click_OK fills its MobileCnf
        /// and submits it.
        /// </summary>
        public static Provision DataProtectionAgreement;
        /// <summary>
        /// Config read in the constructor from the common app-data path. It supplies the initial
        /// property values, receives every saved value, and its stored alias is compared with Alias
        /// to tell whether the alias changed.
        /// </summary>
        public static lorvoRa.welritra.Noah.NoahAppCfg NoahAppCfgData;


        /// <summary>
        /// Gets or sets IsNoahMobileCloudEnabled.
        /// </summary>
        public bool IsNoahMobileCloudEnabled
        {
            get { return _IsNoahMobileCloudEnabled; }
            // Every property setter here follows this pattern: it stores the value and raises
            // PropertyChanged only when the value differs, so assigning the same value again sends
            // no notification to the bindings.
            set { if (_IsNoahMobileCloudEnabled != value) { _IsNoahMobileCloudEnabled = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsNoahMobileCloudEnabled")); } }
        }
        private bool _IsNoahMobileCloudEnabled;

        /// <summary>
        /// Gets or sets IsNoahMobileLanEnabled.
        /// </summary>
        public bool IsNoahMobileLanEnabled
        {
            get { return _IsNoahMobileLanEnabled; }
            set { if (_IsNoahMobileLanEnabled != value) { _IsNoahMobileLanEnabled = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsNoahMobileLanEnabled")); } }
        }
        private bool _IsNoahMobileLanEnabled;

        /// <summary>
        /// Gets or sets Alias.
        /// </summary>
        public string Alias
        {
            get { return _Alias; }
            set { if (_Alias != value) { _Alias = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Alias")); } }
        }
        private string _Alias = String.Empty;

        /// <summary>
        /// Gets or sets UserLogin.
        /// </summary>
        public string UserLogin
        {
            get { return _UserLogin; }
            set { if (_UserLogin != value) { _UserLogin = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("UserLogin")); } }
        }
        private string _UserLogin = String.Empty;

        /// <summary>
        /// Gets or sets UserPassword.
        /// </summary>
        public string UserPassword
        {
            get { return _UserPassword; }
            set { if (_UserPassword != value) { _UserPassword = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("UserPassword")); } }
        }
        private string _UserPassword = String.Empty;

        /// <summary>
        /// Gets or sets DefaultAppAccessLevel .
        /// </summary>
        public lorvoRa.welritra.Noah.AppAccessLevel DefaultAppAccessLevel
        {
            get { return _DefaultAppAccessLevel; }
            set { if (_DefaultAppAccessLevel != value) { _DefaultAppAccessLevel = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("DefaultAppAccessLevel")); } }
        }
        private lorvoRa.welritra.Noah.AppAccessLevel _DefaultAppAccessLevel;


        /// <summary>
        /// Filled by GetApps in MobileData; it is the grid's ItemsSource, and Click_OK walks it to
        /// upload each app's permissions.
        /// </summary>
        private ObservableCollection<NoahMobileApp> MobileApps;

        /// <summary>
        /// Maps an access level to permission IDs: Full gives every permission ID, Limited gives
        /// only the IDs of permissions flagged Default, and any other level gives an empty array.
        /// Both arrays are set in MobileData, so before that Full and Limited return null.
        /// </summary>
        public int[] GetAppPermissions(lorvoRa.welritra.Noah.AppAccessLevel accessLevel)
        {
            switch (accessLevel)
            {
                case lorvoRa.welritra.Noah.AppAccessLevel.Full:
                    return AppPermissionIDs;
                case lorvoRa.welritra.Noah.AppAccessLevel.Limited:
                    return DefaultAppPermissionsIDs;
                default:
                    return new int[] { };
            }
        }
        /// <summary>
        /// Gets or sets Support.
        /// </summary>
        public string Support
        {
            get { return _Support; }
            set
            {
                if (_Support != value)
                {
                    _Support = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Support"));
                }
            }
        }
        private string _Support;

        /// <summary>
        /// Gets or sets UseProxy.
        /// </summary>
        public bool UseProxy
        {
            get { return _UseProxy; }
            set { if (_UseProxy != value) { _UseProxy = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("UseProxy")); } }
        }
        private bool _UseProxy;

        /// <summary>
        /// Gets or sets ProxyHost.
        /// </summary>
        public string ProxyHost
        {
            get { return _ProxyHost; }
            set { if (_ProxyHost != value) { _ProxyHost = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ProxyHost")); } }
        }
        private string _ProxyHost = String.Empty;

        /// <summary>
        /// Gets or sets ProxyPort.
        /// </summary>
        public int ProxyPort
        {
            // Bound to the port text box, which TextboxPortCheck resets to "0" whenever the text
            // is not accepted as a number.
            get { return _ProxyPort; }
            set { if (_ProxyPort != value) { _ProxyPort = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ProxyPort")); } }
        }
        private int _ProxyPort;

        /// <summary>
        /// Gets or sets AppManufacturers.
        /// </summary>
        public Manufacturers AppManufacturers
        {
            get { return _AppManufacturers; }
            set { if (_AppManufacturers != value) { _AppManufacturers = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("AppManufacturers")); } }
        }
        private Manufacturers _AppManufacturers;

        /// <summary>
        /// Gets or sets CloudDataCentreId.
        /// </summary>
        public int CloudDataCentreId
        {
            get { return _CloudDataCentreId; }
            set
            {
                if (_CloudDataCentreId != value)
                {
                    // Read from the config in the constructor.
                    _CloudDataCentreId = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("CloudDataCentreId"));
                }
            }
        }

        private int _CloudDataCentreId;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// IDs of all permissions the BusinessAPI reports, converted in MobileData; used for Full
        /// access.
        /// </summary>
        private int[] AppPermissionIDs;
        /// <summary>
        /// Raw permission list. GetApps returns an empty collection while this is null, so it must
        /// be loaded before GetApps.
        /// </summary>
        private AppPermission[] AppPermissions;
        /// <summary>
        /// IDs of only the permissions marked Default; used for Limited access.
        /// </summary>
        private int[] DefaultAppPermissionsIDs;
        /// <summary>
        /// Manufacturer list from the BusinessAPI, searched by GetManufacturerName. This is a
        /// separate field from the AppManufacturers property.
        /// </summary>
        private Manufacturers AppManufactures;

        /// <summary>
        /// Initializes a new instance of the <see cref="NoahMobile"/> class.
        /// </summary>
        public NoahMobile()
        {
            // The setters below raise PropertyChanged before any DataContext is set. The controls
            // pick the values up when MobileData later points the DataContext at this window.
            InitializeComponent();
            NoahAppCfgData = new lorvoRa.welritra.Noah.NoahAppCfg(lorvoRa.welritra.Noah.NoahAppCfg.CommonAppDataPath());

            IsNoahMobileCloudEnabled = NoahAppCfgData.IsCloudEnabled();
            IsNoahMobileLanEnabled = NoahAppCfgData.IsLanEnabled();
            Support = NoahAppCfgData.SupportEmail();
            Alias = NoahAppCfgData.Alias();
            UseProxy = NoahAppCfgData.UseProxy();
            ProxyHost = NoahAppCfgData.ProxyHost();
            ProxyPort = NoahAppCfgData.ProxyPort();
            DefaultAppAccessLevel = NoahAppCfgData.DefaultAccessLevel();
            CloudDataCentreId = NoahAppCfgData.CloudDataCentreId();
            UserLogin = NoahAppCfgData.UserLogin();
            UserPassword = NoahAppCfgData.UserPassword();
            // SetCulture checks this for null, but MobileData and the handlers call it directly.
            BusinessApi = ((App)Application.Current).BusinessApi;
        }

        /// <summary>
        /// Sets the UI culture from Translator.sUILanguage, passes its LCID to the BusinessAPI, and
        /// applies the culture to the localization dictionary. Dispatcher.Invoke is synchronous,
        /// and since MobileData already runs on the dispatcher thread, the update runs at once.
        /// </summary>
        void SetCulture()
        {
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(Translator.sUILanguage);
            if (BusinessApi != null)
                BusinessApi.LanguageID = Thread.CurrentThread.CurrentUICulture.LCID;

            if(BusinessApi != null)
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    // this operation will run at Normal priority
                    WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = Thread.CurrentThread.CurrentUICulture;
                }));
        }

        /// <summary>
        /// Loads everything the window needs, in dependency order. Login and culture come first,
        /// then the provision, manufacturers and permissions. The apps follow, because GetApps
        /// needs AppPermissions, and the DataContext is set last so the bindings see the final
        /// values.
        /// </summary>
        void MobileData()
        {
            try
            {
                int errCode = 0;

                // With no logged-in user it logs in with a fixed user name and an empty password;
                // the error code is not examined.
                if (BusinessApi.CurrentUser == null)
                {
                    BusinessApi.ValidateLogin("GARSAVIK", "", out errCode);
                    SetCulture();
                }
                else
                    SetCulture();

                // Data protection agreement from Himsa
                DataProtectionAgreement = BusinessApi.ProvisionCreate();

                // Keeps the manufacturer list used by GetManufacturerName.
                AppManufactures = BusinessApi.Manufactures;
                AppPermissions = BusinessApi.GetAppPermissions();
                // Example: with permissions A (Default), B and C (Default),
                // DefaultAppPermissionsIDs holds the IDs of A and C, while AppPermissionIDs holds
                // all three.
                DefaultAppPermissionsIDs = BusinessApi.ConvertAppPermissionsToPermissionIDs(GetDefaultAppPermissions(AppPermissions));
                AppPermissionIDs = BusinessApi.ConvertAppPermissionsToPermissionIDs(AppPermissions);

                // Each app's access flags are computed from the permission arrays just loaded.
                MobileApps = GetApps();
                RegisteredApps.ItemsSource = MobileApps;

                // Enable binding
                this.DataAccessTable.DataContext = this;
                this.ButtonArea.DataContext = this;

                // A stored None checks the Limited button like Limited does. Because Click_OK
                // reads only these two buttons, pressing OK without changes saves None as Limited.
                if (DefaultAppAccessLevel == lorvoRa.welritra.Noah.AppAccessLevel.Full) FullPermissions.IsChecked = true;
                if (DefaultAppAccessLevel == lorvoRa.welritra.Noah.AppAccessLevel.Limited || DefaultAppAccessLevel == lorvoRa.welritra.Noah.AppAccessLevel.None) LimitedPermissions.IsChecked = true;

            }
            catch (Exception ex)
            {
                // The error is logged and shown, then rethrown, so it leaves the dispatcher
                // operation that BeginInvoke queued.
                App.NoahLog.WriteEntry(ex.Message, EventLogEntryType.Information, 3);
                MessageBox.Show(string.Format("Noah BusinessAPI could not be loaded. Exception: {0}", ex.Message), Translator.GetString("lorvoRaNoah4"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                throw ex;
            }
        }

        /// <summary>
        /// Signature used to queue MobileData on the dispatcher.
        /// </summary>
        private delegate void LoadControls();

        private void NoahMobileWindow_Loaded(object Sender, RoutedEventArgs e)
        {
            // Background priority lets the window finish loading and render before the BusinessAPI
            // calls in MobileData run.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new LoadControls(MobileData));
        }

        /// <summary>
        /// Maps the DefaultAppAccessLevel property: Full to Full, Limited to Limited, anything else
        /// to None. ConvertHimsaAccessLevel applies the same mapping to a parameter.
        /// </summary>
        private Himsa.Noah.BusinessAPI.AppAccessLevel ConvertlorvoRaAccessLevelToHimsa()
        {
            if (DefaultAppAccessLevel == lorvoRa.welritra.Noah.AppAccessLevel.Full)
            {
                return Himsa.Noah.BusinessAPI.AppAccessLevel.Full;
            }
            if (DefaultAppAccessLevel == lorvoRa.welritra.Noah.AppAccessLevel.Limited)
            {
                return Himsa.Noah.BusinessAPI.AppAccessLevel.Limited;
            }
            return Himsa.Noah.BusinessAPI.AppAccessLevel.None;
        }

        /// <summary>
        /// Picks a cloud data center: Automatic follows the current culture; JP, AU, NZ, CN and
        /// ASIA give Japan; DE, EU and every other value give Germany.
        /// </summary>
        private lorvoRa.welritra.CloudDataCenter ToNoahMobileCloudDataCenter(Himsa.Noah.BusinessAPI.GeoLocation MyGeoLocation)
        {
            lorvoRa.welritra.CloudDataCenter myCenter;
            switch (MyGeoLocation)
            {
                case Himsa.Noah.BusinessAPI.GeoLocation.Automatic:
                    myCenter = lorvoRa.welritra.GeoLocation.CloudDataCenterFromCurrentCulture();
                    break;
                case Himsa.Noah.BusinessAPI.GeoLocation.JP:
                case Himsa.Noah.BusinessAPI.GeoLocation.AU:
                case Himsa.Noah.BusinessAPI.GeoLocation.NZ:
                case Himsa.Noah.BusinessAPI.GeoLocation.CN:
                case Himsa.Noah.BusinessAPI.GeoLocation.ASIA:
                    myCenter = lorvoRa.welritra.CloudDataCenter.Japan;
                    break;
                case Himsa.Noah.BusinessAPI.GeoLocation.DE:
                case Himsa.Noah.BusinessAPI.GeoLocation.EU:
                    myCenter = lorvoRa.welritra.CloudDataCenter.Germany;
                    break;
                default:
                    myCenter = lorvoRa.welritra.CloudDataCenter.Germany;
                    break;
            }
            return myCenter;
        }
        /// <summary>
        /// Handles OK in this order: access level, alias-change detection, required fields,
        /// host-name check, agreement and submission, then config save, permission upload and
        /// close. Any early return leaves the config unchanged.
        /// </summary>
        private async void Click_OK(object sender, RoutedEventArgs e)
        {
            App.NoahLog.WriteEntry(Translator.GetString("Checking and saving Noah mobile data..."), EventLogEntryType.Information, 3);

            bool bAliasFirstUse = false;  // True if a new alias should be used

            // Set access permission level
            if (FullPermissions.IsChecked == true) DefaultAppAccessLevel = lorvoRa.welritra.Noah.AppAccessLevel.Full;
            if (LimitedPermissions.IsChecked == true) DefaultAppAccessLevel = lorvoRa.welritra.Noah.AppAccessLevel.Limited;

            // Ask for a new alias?
            if (NoahAppCfgData.Alias() != Alias)
            {
                bAliasFirstUse = true;
                 App.NoahLog.WriteEntry(Translator.GetString("Alias should be checked right now."), EventLogEntryType.Information, 3);
            }

            // Check if necessary mobile data are filled correctly
            if (String.IsNullOrEmpty(Alias) ||
                String.IsNullOrEmpty(Support) ||
                String.IsNullOrEmpty(UserPassword) ||
                String.IsNullOrEmpty(UserLogin))
            {
                MessageBox.Show(Translator.GetString("InvalidMobileData"), Translator.GetString("lorvoRaNoah4MobileCfg"), MessageBoxButton.OK, MessageBoxImage.Exclamation);

                if (String.IsNullOrEmpty(Support))
                {
                    // Forces the box's current text into the bound property before focusing it.
                    TxSupport.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    TxSupport.Focus();
                    return;
                }
                if (String.IsNullOrEmpty(UserLogin))
                {
                    TxNoahUser.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    TxNoahUser.Focus();
                    return;
                }
                if (String.IsNullOrEmpty(UserPassword))
                {
                    TxPassword.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    TxPassword.Focus();
                    return;
                }
                if (String.IsNullOrEmpty(Alias))
                {
                    TxAlias.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    TxAlias.Focus();
                    return;
                }
            }

            try
            {
                // Before persisting new mobile data available notice has to be checked and then somewhere the Internet hostname has to be submitted
                if (bAliasFirstUse == true || (UpdateAlias.IsChecked.Value == true && bAliasFirstUse == false && !String.IsNullOrEmpty(Alias)))
                {
                    App.NoahLog.WriteEntry(String.Format("Checking alias...{0}", Alias), EventLogEntryType.Information, 3);
                    // A host name that is not available stops OK here with a message, and nothing
                    // is saved.
                    if (BusinessApi.IsHostNameAvailable(Alias))
                    {
                        App.NoahLog.WriteEntry(String.Format("Alias resp. host name is available and can be used after submitting.", Alias), EventLogEntryType.Information, 3);
                    }
                    else
                    {
                        App.NoahLog.WriteEntry(String.Format("Alias resp. host name is already in use and not available.", Alias), EventLogEntryType.Information, 3);
                        MessageBox.Show(Translator.GetString("AliasNotAvailable"), Translator.GetString("lorvoRaNoah4MobileCfg"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }

                // Need new agreement?
                if (bAliasFirstUse == true || (UpdateAlias.IsChecked.Value == true && bAliasFirstUse == false && !String.IsNullOrEmpty(Alias)))
                {
                    App.NoahLog.WriteEntry(String.Format($"Ask for data protection agreement...", Alias), EventLogEntryType.Information, 3);
                    AgreementDlg Dlg = new AgreementDlg(this);
                    // Declining the agreement returns before anything is submitted or saved.
                    if (Dlg.ShowDialog() == false)
                    {
                        App.NoahLog.WriteEntry(String.Format($"Data protection agreement was not accepted.", Alias), EventLogEntryType.Information, 3);
                        return;
                    }

                    App.NoahLog.WriteEntry(String.Format($"Data protection agreement was accepted.", Alias), EventLogEntryType.Information, 3);

                    // Start progress indicator and store current cursor.
                    var Backup = this.Cursor;
                    this.Cursor = System.Windows.Input.Cursors.Wait;
                    App.NoahLog.WriteEntry(String.Format($"Submitting...", Alias), EventLogEntryType.Information, 3);


                    // Submit agreement
                    bool bSubmitted = false;
                    // Submission runs on a worker thread so the window stays responsive. The
                    // lambda reads the bound properties and sets bSubmitted, which is checked
                    // after the await.
                    await Task.Run(() =>
                        {
                            try
                            {
                                // The provision carries the alias as host name plus the cloud,
                                // LAN, support, proxy and access-level settings.
                                DataProtectionAgreement.MobileCnf.HostName = Alias;
                                DataProtectionAgreement.MobileCnf.InternetEnabled = IsNoahMobileCloudEnabled;
                                DataProtectionAgreement.MobileCnf.LANEnabled = IsNoahMobileLanEnabled;
                                DataProtectionAgreement.MobileCnf.EMail = Support;
                                DataProtectionAgreement.MobileCnf.UseProxy = UseProxy;
                                DataProtectionAgreement.MobileCnf.ProxyHost = ProxyHost;
                                DataProtectionAgreement.MobileCnf.ProxyPort = ProxyPort;
                                DataProtectionAgreement.MobileCnf.DefaultAccessLevel = ConvertHimsaAccessLevel(DefaultAppAccessLevel);
                                // Area.World always converts to GeoLocation.DE through
                                // ConvertToHimsaGeoLocation.
                                DataProtectionAgreement.MobileCnf.GeoLocation = ConvertToHimsaGeoLocation(lorvoRa.welritra.GeoLocation.Area.World);

                                DataProtectionAgreement.Submit();
                                bSubmitted = true;
                            }
                            catch (Exception ex)
                            {
                                // A failed submission is logged and reported from the worker
                                // thread, and bSubmitted stays false.
                                App.NoahLog.WriteEntry(Translator.GetString("InvalidMobileData"), EventLogEntryType.Information, 3);
                                App.NoahLog.WriteEntry(ex.Message, EventLogEntryType.Information, 3);
                                MessageBox.Show(Translator.GetString("InvalidMobileData"), Translator.GetString("lorvoRaNoah4MobileCfg"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                        });
                    // The cursor is restored whether or not submission worked. A failed submit
                    // returns here, and its message has already been shown.
                    this.Cursor = Backup;
                    if (!bSubmitted)
                        return;
                }

                // Each setting is copied into the config object and logged. Nothing reaches disk
                // until Write is called below.
                NoahAppCfgData.SetAlias(Alias);
                App.NoahLog.WriteEntry("Set alias to " + Alias, EventLogEntryType.Information, 3);
                NoahAppCfgData.SetUserLogin(UserLogin);
                App.NoahLog.WriteEntry("Set user login to " + UserLogin, EventLogEntryType.Information, 3);
                NoahAppCfgData.SetUserPassword(UserPassword);
                // Only a mask is logged for the password, never its value.
                App.NoahLog.WriteEntry("Set user password to ****", EventLogEntryType.Information, 3);
                NoahAppCfgData.SetSupportEmail(Support);
                App.NoahLog.WriteEntry("Set support email to " + Support, EventLogEntryType.Information, 3);
                NoahAppCfgData.EnableProxy(UseProxy);
                App.NoahLog.WriteEntry(String.Format("Use proxy: {0}", UseProxy), EventLogEntryType.Information, 3);
                NoahAppCfgData.SetProxyHost(ProxyHost);
                App.NoahLog.WriteEntry("Proxy host: " + ProxyHost, EventLogEntryType.Information, 3);
                NoahAppCfgData.SetProxyPort(ProxyPort);
                App.NoahLog.WriteEntry(String.Format("Proxy port: {0}", ProxyPort), EventLogEntryType.Information, 3);
                NoahAppCfgData.EnableCloud(IsNoahMobileCloudEnabled);
                App.NoahLog.WriteEntry(String.Format("Use Internet: {0}", IsNoahMobileCloudEnabled), EventLogEntryType.Information, 3);
                NoahAppCfgData.EnableLan(IsNoahMobileLanEnabled);
                App.NoahLog.WriteEntry(String.Format("Use LAN: {0}", IsNoahMobileLanEnabled), EventLogEntryType.Information, 3);
                NoahAppCfgData.SetDefaultAccessLevel(DefaultAppAccessLevel);
                App.NoahLog.WriteEntry("Set default access level: " + DefaultAppAccessLevel.ToString(), EventLogEntryType.Information, 3);

                // Write data to disk
                NoahAppCfgData.Write();
                App.NoahLog.WriteEntry(Translator.GetString("Noah mobile config data were written to disk."), EventLogEntryType.Information, 3);

                // Each app's chosen level is turned into an ID list through the matching
                // GetAppPermissions overload and uploaded for that app's Id.
                if (BusinessApi != null)
                {
                    foreach (var mobileApp in MobileApps)
                        BusinessApi.PutMobileAppPermissions(mobileApp.Id, GetAppPermissions(mobileApp.MapAppAccessLevel()));
                }

                App.NoahLog.WriteEntry(Translator.GetString("Closing...."), EventLogEntryType.Information, 3);

                // Closing fires NoahMobileWindow_Closed, which logs off, before the confirmation
                // message appears.
                Close();
                MessageBox.Show(Translator.GetString("ConfigWrittenCheckedToDisk"), Translator.GetString("lorvoRaNoah4MobileCfg"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                App.NoahLog.WriteEntry(Translator.GetString("InvalidMobileData"), EventLogEntryType.Information, 3);
                App.NoahLog.WriteEntry(ex.Message, EventLogEntryType.Information, 3);
                MessageBox.Show(Translator.GetString("InvalidMobileData"), Translator.GetString("lorvoRaNoah4MobileCfg"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Closing still raises the Closed handler, so Cancel also logs the current user off.
        /// </summary>
        private void Click_Cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Click_Help(object sender, RoutedEventArgs e)
        {
            String htmlHelpfile = null;
            // The help file path starts from the global data path that lorvoRa.welritra.Resources
            // reads.
            htmlHelpfile = lorvoRa.welritra.Resources.GetGlobalDataPathFromMemoryMappedFile() + "HDB\\\\iprohelp.chm";
            // Opens the compiled help file at the mobile-configuration topic.
            System.Windows.Forms.Help.ShowHelp(null, htmlHelpfile, "Noah_Mobile_Konfiguration.html");
        }

        /// <summary>
        /// PORT Nummern sind sind limitiert.
        /// </summary>

        private void TextboxPortCheck(object sender, TextChangedEventArgs e)
        {
            // Whenever lorvoRa.welritra.Helper.IsNumber rejects the text, the box is reset to "0".
            TextBox Port = (TextBox)sender;
            if (!lorvoRa.welritra.Helper.IsNumber(Port.Text))
                Port.Text = "0";
        }

        /// <summary>
        /// Returns an empty collection when the BusinessAPI has no apps or permissions are not
        /// loaded yet; otherwise it builds one entry per app with ConvertToMobileApp.
        /// </summary>
        public ObservableCollection<NoahMobileApp> GetApps()
        {
            var Apps = BusinessApi.MobileApps;
            if (Apps == null || AppPermissions == null)
                return new ObservableCollection<NoahMobileApp>();

            return new ObservableCollection<NoahMobileApp>(Apps.Select(t => ConvertToMobileApp(t, AppPermissions)));
        }

        private NoahMobileApp ConvertToMobileApp(Himsa.Noah.BusinessAPI.MobileApp App, Himsa.Noah.BusinessAPI.AppPermission[] Permissions)
        {
            // IDs of the permissions currently granted to this app; they decide its access level
            // below.
            var Ids = BusinessApi.GetMobileAppPermissions(App.ModuleID);

            List<NoahMobilePermission> NoahMobilePermissionsContainer = new List<NoahMobilePermission>();

            foreach (Himsa.Noah.BusinessAPI.AppPermission p in Permissions)
            {
                // Every app gets an entry for every known permission, with the data type mapped as
                // Date to DateTime, Short to short, Int to int, String to string, and any other
                // type to null.
                NoahMobilePermissionsContainer.Add(new NoahMobilePermission()
                {
                    PermissionId = p.PermissionID,
                    Name = p.Name,
                    IsRequired = p.Required,
                    IsDefault = p.Default,
                    IsReadOnly = p.ReadOnly,
                    MinLength = p.MinLength,
                    MaxLength = p.MaxLength,
                    FieldType = p.Type == AppDataType.Date ? typeof(DateTime) : p.Type == AppDataType.Short ? typeof(short) : p.Type == AppDataType.Int ? typeof(int) : p.Type == AppDataType.String ? typeof(string) : null
                });
            }

            return new NoahMobileApp()
            {
                FullAccessLevelEnabled = (GetAppAccessLevel(Ids, Permissions) == lorvoRa.welritra.Noah.AppAccessLevel.Full ? true : false),
                LimitedAccessLevelEnabled = (GetAppAccessLevel(Ids, Permissions) == lorvoRa.welritra.Noah.AppAccessLevel.Limited ? true : false),
                NoneAccessLevelEnabled = (GetAppAccessLevel(Ids, Permissions) == lorvoRa.welritra.Noah.AppAccessLevel.None ? true : false),
                Id = App.ModuleID,
                Manufacturer = GetManufacturerName(App.ModuleID),
                Permissions = NoahMobilePermissionsContainer,
                Name = App.Name
            };
        }

        private string GetManufacturerName(int ModuleID)
        {
            // The upper 16 bits of the module ID form the manufacturer code; for example
            // 0x00050003 >> 16 gives 5.
            int ManufacturerId = (ModuleID >> 16);
            // An unknown code returns an empty name instead of failing.
            var manufacturer = AppManufactures.FirstOrDefault(x => x.Code == ManufacturerId);
            if (manufacturer != null)
                return manufacturer.Name;
            else
                return "";
        }

        /// <summary>
        /// Decides the level by counting only: no granted IDs gives None, fewer or more than the
        /// total permission count gives Limited, and an equal count gives Full. Example: 10
        /// permissions with 4 granted gives Limited, with 10 granted gives Full.
        /// </summary>
        private lorvoRa.welritra.Noah.AppAccessLevel GetAppAccessLevel(int[] Ids, AppPermission[] Permissions)
        {
            if (Ids.Length == 0)
                return lorvoRa.welritra.Noah.AppAccessLevel.None;
            if (Ids.Length != Permissions.Length)
                return lorvoRa.welritra.Noah.AppAccessLevel.Limited;

            return lorvoRa.welritra.Noah.AppAccessLevel.Full;
        }

        /// <summary>
        /// Counterpart of the public overload for the lorvoRa.welritra.Noah.AccessLevel enum, with
        /// the same mapping: Full gives all IDs, Limited gives the default IDs, any other value
        /// gives none.
        /// </summary>
        private int[] GetAppPermissions(lorvoRa.welritra.Noah.AccessLevel accessLevel)
        {
            switch (accessLevel)
            {
                case lorvoRa.welritra.Noah.AccessLevel.Full:
                    return AppPermissionIDs;
                case lorvoRa.welritra.Noah.AccessLevel.Limited:
                    return DefaultAppPermissionsIDs;
                default:
                    return new int[] { };
            }
        }

        private AppPermission[] GetDefaultAppPermissions(IEnumerable<AppPermission> permissions)
        {
            // Keeps only permissions flagged Default; a null input yields null.
            return permissions?.Where(t => t.Default).ToArray();
        }
        /// <summary>
        /// The parameter shares the property's name, so this converts the passed value: Full to
        /// Full, Limited to Limited, anything else to None.
        /// </summary>
        Himsa.Noah.BusinessAPI.AppAccessLevel ConvertHimsaAccessLevel(lorvoRa.welritra.Noah.AppAccessLevel DefaultAppAccessLevel)
        {
            if (DefaultAppAccessLevel == lorvoRa.welritra.Noah.AppAccessLevel.Full)
            {
                return Himsa.Noah.BusinessAPI.AppAccessLevel.Full;
            }
            if (DefaultAppAccessLevel == lorvoRa.welritra.Noah.AppAccessLevel.Limited)
            {
                return Himsa.Noah.BusinessAPI.AppAccessLevel.Limited;
            }
            return Himsa.Noah.BusinessAPI.AppAccessLevel.None;
        }
        /// <summary>
        /// Maps an area to a BusinessAPI geo location one to one, except that World maps to DE and
        /// any unlisted area gives Automatic.
        /// </summary>
        Himsa.Noah.BusinessAPI.GeoLocation ConvertToHimsaGeoLocation(lorvoRa.welritra.GeoLocation.Area gL)
        {
            switch (gL)
            {
                case lorvoRa.welritra.GeoLocation.Area.AU:
                    {
                        return Himsa.Noah.BusinessAPI.GeoLocation.AU;
                    }
                case lorvoRa.welritra.GeoLocation.Area.ASIA:
                    {
                        return Himsa.Noah.BusinessAPI.GeoLocation.ASIA;
                    }
                case lorvoRa.welritra.GeoLocation.Area.JP:
                    {
                        return Himsa.Noah.BusinessAPI.GeoLocation.JP;
                    }
                case lorvoRa.welritra.GeoLocation.Area.World:
                    {
                        return Himsa.Noah.BusinessAPI.GeoLocation.DE;
                    }
                case lorvoRa.welritra.GeoLocation.Area.CN:
                    {
                        return Himsa.Noah.BusinessAPI.GeoLocation.CN;
                    }
                case lorvoRa.welritra.GeoLocation.Area.EU:
                    {
                        return Himsa.Noah.BusinessAPI.GeoLocation.EU;
                    }
                case lorvoRa.welritra.GeoLocation.Area.NZ:
                    {
                        return Himsa.Noah.BusinessAPI.GeoLocation.NZ;
                    }
                default:
                    return Himsa.Noah.BusinessAPI.GeoLocation.Automatic;
            }
        }

        /// <summary>
        /// Runs for every close, whether from OK or Cancel, and logs the current user off the
        /// BusinessAPI.
        /// </summary>
        private void NoahMobileWindow_Closed(object sender, EventArgs e)
        {
            BusinessApi.LogoffCurrentUserID();
        }

        /// <summary>
        /// Deletes the registered alias. It must be non-empty and equal to the stored alias; a
        /// differing alias is reset to the stored one instead of being deleted.
        /// </summary>
        private async void Click_DeleteAlias(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(Alias))
            {
                MessageBox.Show(Translator.GetString("CannotDeleteEmptyAlias"), Translator.GetString("DeleteAlias"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (Alias != NoahAppCfgData.Alias())
            {
                MessageBox.Show(Translator.GetString("CannotDeleteUnknownAlias"), Translator.GetString("DeleteAlias"), MessageBoxButton.OK, MessageBoxImage.Information);
                Alias = NoahAppCfgData.Alias();
                return;
            }
            try
            {
                // The host name must be reported as not available, meaning it is already
                // registered, before deletion is offered.
                if (NoahAppCfgData.Alias() == Alias && !BusinessApi.IsHostNameAvailable(Alias))
                {

                    // The confirmation defaults to No, so pressing Enter does not delete.
                    if (MessageBox.Show(Translator.GetString("AskForDeleteAlias"), Translator.GetString("DeleteAlias"), MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        // The remote delete runs on a worker thread; the local alias is cleared
                        // and written only after it completes without throwing.
                        await Task.Run(() =>
                        {
                            BusinessApi.DeleteNameForRemoteHost(Alias);
                        });
                        Alias = String.Empty;
                        NoahAppCfgData.SetAlias(Alias);
                        NoahAppCfgData.Write();
                    }
                }
                else
                {
                    // When the stored alias is reported as available, nothing is registered under
                    // it, so there is nothing to delete.
                    MessageBox.Show(Translator.GetString("CannotDeleteAlias"), Translator.GetString("DeleteAlias"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                App.NoahLog.WriteEntry(Translator.GetString("InvalidMobileData"), EventLogEntryType.Information, 3);
                App.NoahLog.WriteEntry(ex.Message, EventLogEntryType.Information, 3);
                MessageBox.Show(Translator.GetString("InvalidMobileData"), Translator.GetString("DeleteAlias"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Recovers aliases through an ownership key. A single returned name is taken directly,
        /// several are offered in a list, and none or null shows a message. Cancelling either
        /// dialog changes nothing.
        /// </summary>
        private void Click_ReclaimAlias(object sender, RoutedEventArgs e)
        {
            OwnerShipKeyDlg Dlg = new OwnerShipKeyDlg(this);
            if (Dlg.ShowDialog() == false)
            {
                return;
            }
            try
            {

                string SelectedAlias = string.Empty;
                string[] PossibleAlias = BusinessApi.ClaimRemoteHostNames(Dlg.OwnerShipKey)?.ToArray();
                if (PossibleAlias != null && PossibleAlias.Length == 1)
                    SelectedAlias = PossibleAlias[0];
                else if (PossibleAlias != null && PossibleAlias.Length > 1)
                {
                    AliasLister Dlg2 = new AliasLister(this, PossibleAlias);
                    if (Dlg2.ShowDialog() != true)
                        return;
                    SelectedAlias = Dlg2.SelectedAlias();
                }
                else
                {
                    MessageBox.Show(Translator.GetString("AliasNotFound"), Translator.GetString("lorvoRaNoah4MobileCfg"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    SelectedAlias = string.Empty;
                    return;
                }

                // Clearing first makes the following assignment raise PropertyChanged even when
                // the reclaimed alias equals the current value.
                Alias = String.Empty;
                Alias = SelectedAlias;
                // Only the alias is persisted; the other settings are left as they are in the
                // config.
                NoahAppCfgData.SetAlias(Alias);
                NoahAppCfgData.Write();
            }
            catch (Exception ex)
            {
                App.NoahLog.WriteEntry(ex.Message, EventLogEntryType.Information, 3);
                MessageBox.Show(ex.Message, Translator.GetString("lorvoRaNoah4MobileCfg"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
    }
}
