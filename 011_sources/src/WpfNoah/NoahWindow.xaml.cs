/*
 * Main window that shows the current patient's Noah sessions and actions in four filtered tree
 * views, launches modules for a chosen action, and exports or imports the patient as an nhax blob
 * file. On load it logs in through the BusinessAPI, binds the patient's sessions to the "Sorting"
 * collection view, filters that view per tab and restores the saved module order. BusinessAPI
 * events and deletions refresh the view, and when they arrive off the UI thread they are
 * marshalled back to it through SetTreeViewItemResult. Requests to the host go as MyNoahCommand
 * objects through DatabaseCommandHandler. Export writes a root record and three XML sections into
 * a temporary blob; import reads them back, validates them against an embedded schema and hands a
 * temporary XML file to the host before ImportData reloads the window. ExportLock keeps export,
 * import and the timed backup from running at the same time.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Linq;
using System.Windows;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using NhaxViewer;
using lorvoRa;
using lorvoRa.welritra.Noah;
using Himsa.Noah.Exceptions;
using Himsa.Noah.BusinessAPI;
using Action = Himsa.Noah.BusinessAPI.Action;
using Module = Himsa.Noah.BusinessAPI.Module;

namespace WpfNoah
{
  public partial class NoahWindow : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// Tab kinds of MyTabControl. The values are compared directly with the control's
    /// SelectedIndex, so their order must match the order of the tab items.
    /// </summary>
    private enum TabFilter
    {
      MySession = 0,
      Audiogram = 1,
      MyFitting = 2,
      OtherItem = 3
    }

    /// <summary>
    /// Session under the mouse or keyboard selection in whichever tree last raised a selection
    /// event; it is null while an action or nothing is selected.
    /// </summary>
    public Session SessionSelected = null;
    /// <summary>
    /// Action picked by tree selection, a double-click or a start-up preselection. Launch_Module
    /// and the Delete context menu act on it, and it is null when a session or nothing is selected.
    /// </summary>
    public Action Action4Selected = null;
    /// <summary>
    /// Default collection view of the last session's action list that Filtering touched; Filtering
    /// reassigns it for every session it visits.
    /// </summary>
    public ICollectionView ActionView;
    /// <summary>
    /// Only the first schema error and the first schema warning of an import are kept here.
    /// Click_Import resets both to null before it validates.
    /// </summary>
    private string ImportError = null;
    private string ImportWarning = null;
    /// <summary>
    /// Full path of the module order XML file. ReadModules sets it and NoahWindow_Closed writes the
    /// current order back to it.
    /// </summary>
    private string ModulePath;
    /// <summary>
    /// Mobile configuration created in the constructor; SetWndTitle reads its InternetEnabled flag.
    /// </summary>
    private Provision MobileProvision = null;
    /// <summary>
    /// Header record of an imported blob; its own type is the target type when the first blob is
    /// deserialized.
    /// </summary>
    private RootxSection RootSection;
    /// <summary>
    /// Modules in the user's display order, bound to the MyModules list box and reordered by the
    /// move buttons.
    /// </summary>
    public ObservableCollection<Module> MyModuleList = new ObservableCollection<Module>();
    /// <summary>
    /// Module last launched; its RunningInstances count blocks further launches and keeps the
    /// window from closing.
    /// </summary>
    private Module RunningModule = new Module();
    /// <summary>
    /// The "Sorting" CollectionViewSource resource whose Source is the current patient's Sessions;
    /// it is assigned in GetNoahData or ImportData before any event handler refreshes it.
    /// </summary>
    private System.Windows.Data.CollectionViewSource ViewSource;
    /// <summary>
    /// Signatures used to queue SetWndTitle, GetNoahData and ImportData on the dispatcher.
    /// </summary>
    private delegate void WindowsTitle();
    private delegate void LoadControls();

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Raises PropertyChanged for the given property name when at least one handler is attached.
    /// </summary>
    private void NotifyPropertyChanged(String info)
    {
      if( null != PropertyChanged)
        PropertyChanged(this, new PropertyChangedEventArgs(info));
    }
    
    /// <summary>
    /// Reads a flag from the current user's registry hive. It returns true only when the value
    /// exists, is a non-empty string and parses as a boolean true; a missing key, an empty value or
    /// text such as "yes" all give false.
    /// </summary>
    bool IsClientProxy()
    {
      // Registry.GetValue returns null when the key is missing and the supplied "" when only the
      // value is missing, so both cases are tested next.
      var value = Registry.GetValue(@"HKEY_CURRENT_USER\Software\GARSAVIK\Config\", "IsNoahClientProxy", "");
      if (null != value && "" != (string)value)
      {
        bool result = false;
        bool.TryParse((string)value, out result);
        return result;
      }
      return false;
    }

    /// <summary>
    /// Loads the application configuration, builds the XAML controls, takes the shared BusinessAPI
    /// from the App object and subscribes to its events. A mobile provision is then created and its
    /// settings written to the event log; any failure in that step is swallowed so the window still
    /// opens.
    /// </summary>
    public NoahWindow()
    {
      NoahAppCfgData = new NoahAppCfg(NoahAppCfg.CommonAppDataPath());

      InitializeComponent();
      Title = Translator.GetString("lorvoRaNoah4");
      BusinessApi = ((App)System.Windows.Application.Current).BusinessApi;
      // The subscription routes ActionContentChanged, SessionWasReplaced and hidden-action events
      // to OnNoahBusinessAPIEvent, which may run off the UI thread.
      if (null != BusinessApi)
        BusinessApi.BusinessAPIEvent += new BusinessAPIEventDelegate(OnNoahBusinessAPIEvent);
      // Logging of the mobile configuration is best effort; every exception, including one from a
      // missing BusinessAPI, is ignored here.
      try
      {
        MobileProvision = BusinessApi.ProvisionCreate();
        if (null != MobileProvision)
        {
          App.NoahLog.WriteEntry(string.Format("HostName: {0}", MobileProvision.MobileCnf.HostName), EventLogEntryType.Information, 3);
          App.NoahLog.WriteEntry(string.Format("InternetEnabled: {0}", MobileProvision.MobileCnf.InternetEnabled ? "True" : "False"), EventLogEntryType.Information, 3);
          App.NoahLog.WriteEntry(string.Format("LANEnabled: {0}", MobileProvision.MobileCnf.LANEnabled ? "True" : "False"), EventLogEntryType.Information, 3);
          App.NoahLog.WriteEntry(string.Format("Support E-Mail: {0}", MobileProvision.MobileCnf.EMail), EventLogEntryType.Information, 3);
          App.NoahLog.WriteEntry(string.Format("Use Proxy: {0}", MobileProvision.MobileCnf.UseProxy ? "True" : "False"), EventLogEntryType.Information, 3);
          App.NoahLog.WriteEntry(string.Format("ProxyHost: {0}", MobileProvision.MobileCnf.ProxyHost), EventLogEntryType.Information, 3);
          App.NoahLog.WriteEntry(string.Format("ProxyPort: {0}", MobileProvision.MobileCnf.ProxyPort), EventLogEntryType.Information, 3);
          App.NoahLog.WriteEntry(string.Format("DefaultAccessLevel: {0}", (int)MobileProvision.MobileCnf.DefaultAccessLevel), EventLogEntryType.Information, 3);
        }
      }
      catch (Exception) { }
    }

    #region BusinessAPIEvents

    /// <summary>
    /// Signature of SetTreeViewItemResult, used with Dispatcher.BeginInvoke when a change must be
    /// shown from a non-UI thread.
    /// </summary>
    public delegate void TreeViewItemChangeHandler(Sessions MySessions, bool IsSession, int SessionID, int ActionID);
    public delegate void SessionCountChangeHandler(int SetNum);

    /// <summary>
    /// Sends a MyNoahCommand to the host through HandleNoahDataWrapper, which takes the argument by
    /// reference and may replace it. The possibly replaced object is returned, so callers cast it
    /// back to MyNoahCommand and read its Data. With no BusinessAPI it returns null; any exception
    /// is logged when the event source exists and then rethrown.
    /// </summary>
    public object DatabaseCommandHandler(object Cmd)
    {
      try
      {
        if (BusinessApi != null)
        {
          object CancelArgument = Cmd;
          // The wrapper may overwrite CancelArgument with a reply object; that reply, not the
          // original command, is what callers receive.
          BusinessApi.HandleNoahDataWrapper(ref CancelArgument);
          return CancelArgument;
        }
      }
      catch (System.Exception Ex)
      {
        if (EventLog.SourceExists("lorvoRa"))
          App.NoahLog.WriteEntry(string.Format("Exception from database command handler: {0}", Ex.Message), EventLogEntryType.Information, 3);
        throw Ex;
      }
      return null;
    }

    /// <summary>
    /// Asks the host for the UI language code. A reply whose Data is not a string, a null reply or
    /// any exception all give "en".
    /// </summary>
    public string GetUILanguage()
    {
      try
      {
        MyNoahCommand Cmd = DatabaseCommandHandler(new MyNoahCommand() { Command = MyNoahEvents.NOAH_USER_REQUEST_GET_UI_LANG }) as MyNoahCommand;
        if (Cmd != null)
        {
          if (Cmd.Data is string)
            return Cmd.Data as string;
        }
        return "en";
      }
      catch (Exception)
      {
      }
      return "en";
    }

    /// <summary>
    /// Applies the host's UI language to the current thread, to the BusinessAPI (as the culture's
    /// LCID) and to the WPF localization engine. CreateSpecificCulture turns a neutral code such as
    /// "de" into a specific culture such as "de-DE".
    /// </summary>
    void SetCulture()
    {
      Translator.sUILanguage = GetUILanguage();
      System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(Translator.sUILanguage);

      if (null != BusinessApi)
        BusinessApi.LanguageID = System.Threading.Thread.CurrentThread.CurrentUICulture.LCID;
      if (null != BusinessApi)
      {
        // The localization dictionary is changed through the application dispatcher so bound
        // controls update on the UI thread; Invoke waits until the change has been made.
        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
          {
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
          }));
      }
    }

    /// <summary>
    /// Runs on the UI thread after a BusinessAPI change or a deletion. It rebinds the view to the
    /// new sessions, reapplies the filter of the visible tab and then either expands the given
    /// session or selects the given action in that tab's tree.
    /// </summary>
    void SetTreeViewItemResult(Sessions MyNewSessions, bool IsSession, int SessionID, int Action4ID)
    {
      ViewSource.Source = MyNewSessions;
      int TabIndex = 0;
      {
        // You get an exception when this method is called
        // and you try to read the value of SelectedIndex from another thread.
        TabIndex = MyTabControl.SelectedIndex;
      }

      // Filtering must run before expanding or selecting, because the containers searched below
      // come from the freshly filtered items.
      Filtering(TabIndex);
      // Tab index 0 is the all-actions tree, 1 audiograms, 2 fittings and 3 other actions,
      // matching TabFilter.
      if (0 == TabIndex)
      {
        if (IsSession)
          ExpandSession(MySessions, SessionID);
        else
          SelectAction4(MySessions, SessionID, Action4ID);
      }

      if (1 == TabIndex)
      {
        if (IsSession)
          ExpandSession(Audiograms, SessionID);
        else
          SelectAction4(Audiograms, SessionID, Action4ID);
      }

      if (2 == TabIndex)
      {
        if (IsSession)
          ExpandSession(MyFittings, SessionID);
        else
          SelectAction4(MyFittings, SessionID, Action4ID);
      }

      if (3 == TabIndex)
      {
        if (IsSession)
          ExpandSession(OtherItems, SessionID);
        else
          SelectAction4(OtherItems, SessionID, Action4ID);
      }
    }

    /// <summary>
    /// Reacts to BusinessAPI notifications. For a content change or a replaced session it looks for
    /// the affected action and, when it is an audiogram with data format 500, converts its public
    /// data and sends an update command to the host. It then refreshes the tree directly on the UI
    /// thread or queues SetTreeViewItemResult to select the action; a hidden-action event only
    /// refreshes or expands the session.
    /// </summary>
    public void OnNoahBusinessAPIEvent(IBusinessAPIEventArg arg)
    {
      App app = ((App)System.Windows.Application.Current);
      switch (arg.EventType)
      {
        // SessionWasReplaced
        // ActionContentChanged
        case BusinessAPI.NOAHEventType.ActionContentChanged:
        case BusinessAPI.NOAHEventType.SessionWasReplaced:
          {
            // Sessions and actions are walked from last to first; every action whose ID, data type
            // code 1 and format 500 all match is sent, not just the first.
            for (int s = BusinessApi.CurrentPatient.Sessions.Count - 1; s > -1; --s)
            {
              for (int a = BusinessApi.CurrentPatient.Sessions[s].Actions.Count - 1; a > -1; --a)
              {
                if (BusinessApi.CurrentPatient.Sessions[s].Actions[a].DataType.Code == 1 &&
                    BusinessApi.CurrentPatient.Sessions[s].Actions[a].ID == arg.ActionId &&
                    BusinessApi.CurrentPatient.Sessions[s].Actions[a].DataType.Format == 500)
                {
                  // The conversion arguments are passed to the BusinessAPI as they stand; the
                  // converted bytes go to the host as PubData.
                  byte[] Bytes = BusinessApi.ConvertPublicData((short)1, (short)500, (short)200, BusinessApi.CurrentPatient.Sessions[s].Actions[a].PublicData);

                  try
                  {
                    // A failing update is reported in a message box and the scan continues with
                    // the remaining actions.
                    DatabaseCommandHandler(new MyNoahCommand { Command = MyNoahEvents.NOAH_USER_REQUEST_UPDATE_ACTION, Data = arg.ActionId, PubData = Bytes });
                  }
                  catch (System.Exception Ex)
                  {
                    System.Windows.MessageBox.Show(Ex.Message, Translator.GetString("lorvoRaNoah4"));
                  }
                }
              }
            }

            // CheckAccess is true only on the thread that owns the view source; elsewhere the
            // update is queued so UI objects are touched on their own thread.
            if (ViewSource.Dispatcher.CheckAccess())
              ViewSource.View.Refresh();
            else
              ViewSource.Dispatcher.BeginInvoke(new TreeViewItemChangeHandler(this.SetTreeViewItemResult),
                                                System.Windows.Threading.DispatcherPriority.Normal,
                                                new object[] { app.BusinessApi.CurrentPatient.Sessions, false, arg.SessionId, arg.ActionId });
          }
          break;

        // A hidden action only needs its session shown again, so IsSession is passed as true and
        // the session is expanded rather than an action selected.
        case BusinessAPI.NOAHEventType.NOAH_BUSNESS_API_EVENT_ACTION_HIDDEN:
          if (ViewSource.Dispatcher.CheckAccess())
            ViewSource.View.Refresh();
          else
            ViewSource.Dispatcher.BeginInvoke(new TreeViewItemChangeHandler(this.SetTreeViewItemResult),
                                              System.Windows.Threading.DispatcherPriority.Normal,
                                              new object[] { app.BusinessApi.CurrentPatient.Sessions, true, arg.SessionId, arg.ActionId });
          break;
      }
    }
    #endregion BusinessAPIEvents

    /// <summary>
    /// Climbs the visual tree from a tree item to the nearest enclosing TreeViewItem or TreeView
    /// and returns it as an ItemsControl; for a session item this is the TreeView itself.
    /// </summary>
    public System.Windows.Controls.ItemsControl GetSelectedTreeViewItemParent(System.Windows.Controls.TreeViewItem item)
    {
      DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(item);
      while (!(parent is TreeViewItem || parent is TreeView))
        parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);

      return parent as ItemsControl;
    }

    /// <summary>
    /// Builds MyModuleList from the saved module order file and the BusinessAPI module list. Each
    /// module is keyed by its ID padded to 12 digits followed by its name, so ID 42 named "Audio"
    /// becomes "000000000042Audio". Saved keys are matched in file order, and modules not yet
    /// listed are appended afterwards in BusinessAPI order. A missing file adds every module in
    /// BusinessAPI order, and any other read error clears the list and does the same.
    /// </summary>
    void ReadModules()
    {
      ModulePath = GetModulePreferences();
      XmlReaderSettings XRS = new XmlReaderSettings();
      XRS.IgnoreWhitespace = true;
      try
      {
        // IgnoreWhitespace lets the reader step from one element to the next without stopping on
        // indentation text, which ReadElementContentAsString would otherwise reject.
        using (var reader = XmlReader.Create(ModulePath, XRS))
        {
          reader.MoveToContent();

          reader.ReadStartElement("Modules");
          string ModuleName;
          int num = 0;
          // Elements are expected as Module_0001, Module_0002 and so on; a name that does not
          // follow this sequence throws and lands in the general catch below.
          do
          {
            // After this call the reader stands on the following element, so IsEmptyElement tests
            // that next element, not the one just read.
            ModuleName = reader.ReadElementContentAsString(string.Format("Module_{0:D4}", num + 1), "");
            // NoahWindow_Closed writes an empty element after the last saved entry, which is what
            // ends this loop.
            if (reader.IsEmptyElement)
              break;

            foreach (var module in BusinessApi.Modules)
            {
              string mName = string.Format("{0:D12}", module.ModuleID) + module.Name;
              if (mName == ModuleName)
              {
                bool found = false;
                // The linear scan keeps a module from being added twice when the file repeats a
                // key.
                for (var i = 0; i < MyModuleList.Count; ++i)
                {
                  if (string.Format("{0:D12}", MyModuleList[i].ModuleID) + MyModuleList[i].Name == mName)
                    found = true;
                }

                if (!found)
                  MyModuleList.Add(module);
              }
            }
            ++num;
          } while (true);

          // Modules installed since the file was written, or not matched by the file, are appended
          // so none is left out.
          if (BusinessApi.Modules.Count > MyModuleList.Count)
          {
            foreach (var module in BusinessApi.Modules)
            {
              string mName = string.Format("{0:D12}", module.ModuleID) + module.Name;
              bool found = false;
              for (var i = 0; i < MyModuleList.Count; ++i)
              {
                if (string.Format("{0:D12}", MyModuleList[i].ModuleID) + MyModuleList[i].Name == mName)
                  found = true;
              }

              if (!found)
                MyModuleList.Add(module);
            }
          }
        }
      }
      catch (System.IO.FileNotFoundException)
      {
        // With no saved order the modules appear in BusinessAPI order; the list is not cleared
        // first.
        foreach (var module in BusinessApi.Modules)
          MyModuleList.Add(module);
      }
      catch (System.Exception)
      {
        // Clearing drops whatever was partly added before the failure, so no module appears twice.
        MyModuleList.Clear();
        foreach (var module in BusinessApi.Modules)
          MyModuleList.Add(module);
      }

      try
      {
        // Binding is attempted even after a failure above; any exception from the list box is
        // ignored.
        MyModules.ItemsSource = MyModuleList;
      }
      catch (System.Exception) { }
    }

    /// <summary>
    /// Sets button tooltips and tab and settings headers from translated strings; it must run after
    /// SetCulture so the chosen UI language is used.
    /// </summary>
    void LoadStrings()
    {
      CancelButton.ToolTip = Translator.GetString("Cancel");
      HelpButton.ToolTip = Translator.GetString("Help");
      AboutButton.ToolTip = Translator.GetString("About");
      ExportButton.ToolTip = Translator.GetString("NhaxExport");
      ImportButton.ToolTip = Translator.GetString("NhaxImport");
      My1TabItem.Header = Translator.GetString("AllActions");
      My2TabItem.Header = Translator.GetString("Audiograms");
      My3TabItem.Header = Translator.GetString("Fittings");
      My4TabItem.Header = Translator.GetString("OtherActions");
      Settings.Header = Translator.GetString("Settings");
    }

    /// <summary>
    /// Logs in when no user is active, makes the database's patient current, applies the UI
    /// language and then fills the window for that patient. If the login or patient switch throws,
    /// export and import are disabled, a warning is shown and nothing else is loaded. The trees are
    /// filled only when the BusinessAPI user and patient match the IDs the database reports. At the
    /// end a backup timer is started when a positive backup period is configured.
    /// </summary>
    void GetNoahData()  // delegate void LoadControls
    {
      int Result = 0;
      var app = ((App)System.Windows.Application.Current);
      try
      {
        // Without a current user the fixed login is validated first; with one the login step is
        // skipped. Either way the patient is switched and the language applied.
        if (null == BusinessApi.CurrentUser)
        {
          BusinessApi.ValidateLogin("GARSAVIK", "", out Result);
          BusinessApi.SetCurrentPatientIDEx(Noah4Database.GetPatientID(), out Result);
          SetCulture();
        }
        else
        {
          BusinessApi.SetCurrentPatientIDEx(Noah4Database.GetPatientID(), out Result);
          SetCulture();
        }
      }
      catch (System.Exception Ex)
      {
        ExportButton.IsEnabled = false;
        ImportButton.IsEnabled = false;
        System.Windows.MessageBox.Show(string.Format(Translator.GetString("LoginFailed"), Ex.Message), Translator.GetString("lorvoRaNoah4"),
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        return;
      }

      // This check keeps the window from showing data of a user or patient other than the one the
      // database names.
      if ((null != BusinessApi.CurrentUser) && BusinessApi.CurrentUser.UserID == Noah4Database.GetUserID() &&
          (null != BusinessApi.CurrentPatient) && BusinessApi.CurrentPatient.Id == Noah4Database.GetPatientID())
      {
        BusinessApi.CurrentPatient.ActivePatient = 1;
        // The collection view source comes from the window resources, so this must run after
        // InitializeComponent.
        ViewSource = (System.Windows.Data.CollectionViewSource)this.FindResource("Sorting");
        ViewSource.Source = BusinessApi.CurrentPatient.Sessions;
        // The first tab shows every action, so no filter is set and only the sort order is
        // applied.
        Filtering((int)TabFilter.MySession);

        ReadModules();
        LoadStrings();

        // With no preselection from App, the first session is expanded; if the last session has no
        // action for which IsDTCText is true, the newest session that has one is expanded instead.
        if (0 == App.SelectedSession && 0 == App.SelectedAction4)
        {
          ExpandFirstItem(MySessions);
          bool Done = false;
          // An empty or null Sessions list skips the search, leaving only the first-item
          // expansion.
          if ((null != BusinessApi.CurrentPatient.Sessions) && (1 <= BusinessApi.CurrentPatient.Sessions.Count))
          {
            for (int a = 0; a < BusinessApi.CurrentPatient.Sessions.Last().Actions.Count; ++a)
            {
              if (IsDTCText(BusinessApi.CurrentPatient.Sessions.Last().Actions[a].DataType.Code))
              {
                Done = true;
                break;
              }
            }

            // The outer loop counts down from the newest session and stops at the first one
            // holding a matching action, so older matches are ignored.
            if (!Done)
            {
              for (int s = BusinessApi.CurrentPatient.Sessions.Count - 1; s > -1; --s)
              {
                for (int a = BusinessApi.CurrentPatient.Sessions[s].Actions.Count - 1; a > -1; --a)
                {
                  if (IsDTCText(BusinessApi.CurrentPatient.Sessions[s].Actions[a].DataType.Code))
                  {
                    Done = true;
                    ExpandSession(MySessions, BusinessApi.CurrentPatient.Sessions[s].ID);
                    break;
                  }
                }

                if (Done)
                  break;
              }
            }
          }

        }
        else
        {
          int SessionID = App.SelectedSession;
          int Action4ID = App.SelectedAction4;
          // When only an action ID is given, its session is looked up and Action4Selected is set;
          // the break leaves only the inner loop.
          if (SessionID == 0 && Action4ID != 0)
          {
            foreach (var session in BusinessApi.CurrentPatient.Sessions)
            {
              foreach (var action in session.Actions)
              {
                if (action.ID == Action4ID)
                {
                  SessionID = session.ID;
                  Action4Selected = action;
                  break;
                }
              }
            }
          }

          // A non-null Action4Selected leads to selecting that action and launching its module;
          // otherwise only the session is selected and expanded.
          if (Action4Selected == null)
            SelectSession(MySessions, SessionID);

          if (Action4Selected != null)
          {
            SelectAction4(MySessions, SessionID, Action4ID);
            Launch_Module();
          }
        }
      }

      // The period is used both as first delay and as interval, so the first backup happens one
      // full period after loading.
      if (0 < App.BackupPeriod)
        BackupTimer = new System.Threading.Timer(new System.Threading.TimerCallback(NoahWindow.Backup), this, App.BackupPeriod, App.BackupPeriod);
    }

    /// <summary>
    /// Returns the age suffix for the window title, or an empty string when no birth date is
    /// stored. The age is the year difference minus one when this year's birthday is still ahead: a
    /// year difference of 30 with the birthday next month gives 29.
    /// </summary>
    private string BirthDateToString()
    {
      if (BusinessApi.CurrentPatient.BirthDate == DateTime.MinValue)
        return string.Empty;

      DateTime Today = DateTime.Today;
      // Date drops the time part so only calendar days take part in the comparison.
      int Age = Today.Year - BusinessApi.CurrentPatient.BirthDate.Date.Year;
      if (BusinessApi.CurrentPatient.BirthDate.Date > Today.AddYears(-Age))
        Age--;
      string text = "  *" + string.Format(((TextBlock)this.FindResource("Age")).Text, BusinessApi.CurrentPatient.BirthDate.Date, Age);
      // For a child under one year the text is cut at the first "(" of the formatted resource
      // text, so the age part is not shown.
      if (0 == Age)
        text = text.Substring(0, text.IndexOf("("));
      return text;
    }

    /// <summary>
    /// Runs the host-name query on the thread pool so that awaiting it in SetWndTitle does not
    /// block the UI thread.
    /// </summary>
    System.Threading.Tasks.Task<IEnumerable<String>> GetRemoteHosts()
    {
      return System.Threading.Tasks.Task.Run(() => { return BusinessApi.GetNamesForRemoteHost(); });
    }

    /// <summary>
    /// Sets the title to the patient's name and age, then adds the remote host names and a TCP/IP
    /// marker when mobile access is set up. It is async void and queued on the dispatcher, so the
    /// dispatcher call returns at the first await and the rest runs later on the UI thread.
    /// </summary>
    async private void SetWndTitle()
    {
      {
        if ((null != BusinessApi.CurrentUser) && BusinessApi.CurrentUser.UserID == Noah4Database.GetUserID() &&
        (null != BusinessApi.CurrentPatient) && BusinessApi.CurrentPatient.Id == Noah4Database.GetPatientID())
        {
          Title = "lorvoRa Noah 4 - " + BusinessApi.CurrentPatient.FirstName + ' ' + BusinessApi.CurrentPatient.LastName + BirthDateToString();

          try
          {
            // Any failure from here on, including in the host query, is handled in the catch below
            // rather than leaving the title unset.
            var HostNames = await GetRemoteHosts();
            if (null != HostNames && HostNames.Count() > 0)
            {
              Title += " - Noah Mobile: ";
              // Each host adds a space, its name and a comma; hosts "A" and "B" give " - Noah
              // Mobile:  A, B," before the trailing comma is trimmed.
              foreach (var Host in HostNames)
                Title += ' ' + Host + ',';
            }
            Title = Title.TrimEnd(new char[] { ',' });

            if (MobileProvision.MobileCnf.InternetEnabled)
              Title += " (TCP/IP)";
          }
          catch (System.Exception Ex)
          {
            // A fresh configuration is read here; the "not available" note is added only when
            // cloud use is enabled, and the exception is logged.
            NoahAppCfg NoahAppCfgData = new NoahAppCfg(NoahAppCfg.CommonAppDataPath());
            if (NoahAppCfgData.IsCloudEnabled())
              Title = Title + " - " + Translator.GetString("NoahMobileNotAvailable");

            if (EventLog.SourceExists("lorvoRa"))
              App.NoahLog.WriteEntry(Ex.Message, EventLogEntryType.Information, 3);
          }
        }
      }
    }

    /// <summary>
    /// Timer callback on a thread-pool thread that writes a backup blob of the current patient into
    /// the program data folder. TryEnter skips this round when an export or import already holds
    /// ExportLock instead of waiting for it.
    /// </summary>
    static void Backup(Object Data)
    {
      var Window = Data as NoahWindow;
      // Skipping rather than blocking keeps timer callbacks from piling up behind a long
      // user-driven export or import.
      if (!System.Threading.Monitor.TryEnter(Window.ExportLock))
        return;
      try
      {
        Window.ExportNhax(false, Window.GetProgrmDataPath(), "$NoahSessions.nhax");
      }
      finally
      {
        System.Threading.Monitor.Exit(Window.ExportLock);
      }
    }

    /// <summary>
    /// Reloads the window after an import has been handed to the host. It logs in and switches to
    /// the database's patient again, rebuilds the title, view, filter, module list and strings, and
    /// applies the default or preselected selection like GetNoahData. It then sends every audiogram
    /// action with format 500 to the host with converted public data and finally confirms the
    /// import.
    /// </summary>
    void ImportData()
    {
      // Held for the whole reload so a timed backup cannot export while the patient data is being
      // replaced.
      lock (ExportLock)
      {
      int Result = 0;
      var app = ((App)System.Windows.Application.Current);
      try
      {
        if (null == BusinessApi.CurrentUser)
        {
          BusinessApi.ValidateLogin("GARSAVIK", "", out Result);
          BusinessApi.SetCurrentPatientIDEx(Noah4Database.GetPatientID(), out Result);
          SetCulture();
        }
        else
        {
          BusinessApi.SetCurrentPatientIDEx(Noah4Database.GetPatientID(), out Result);
          SetCulture();
        }
      }
      catch (System.Exception Ex)
      {
        ExportButton.IsEnabled = false;
        ImportButton.IsEnabled = false;
        System.Windows.MessageBox.Show(string.Format("Noah BusinessAPI could not be loaded. Exception: {0}", Ex.Message), Translator.GetString("lorvoRaNoah4"),
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        // The failure is rethrown after the message, so the dispatcher callback that queued this
        // method ends with the exception.
        throw Ex;
      }

      if ((null != BusinessApi.CurrentUser) && BusinessApi.CurrentUser.UserID == Noah4Database.GetUserID() &&
          (null != BusinessApi.CurrentPatient) && BusinessApi.CurrentPatient.Id == Noah4Database.GetPatientID())
      {
        BusinessApi.CurrentPatient.ActivePatient = 1;

        // Same age rule as BirthDateToString, but without the check for an unset birth date.
        DateTime Today = DateTime.Today;
        int Age = Today.Year - BusinessApi.CurrentPatient.BirthDate.Date.Year;
        if (BusinessApi.CurrentPatient.BirthDate.Date > Today.AddYears(-Age))
          Age--;
        string text = "  *" + string.Format(((TextBlock)this.FindResource("Age")).Text, BusinessApi.CurrentPatient.BirthDate.Date, Age);
        if (0 == Age)
          text = text.Substring(0, text.IndexOf("("));

        string PatientName = BusinessApi.CurrentPatient.FirstName + ' ' + BusinessApi.CurrentPatient.LastName + text;
        Title = "lorvoRa Noah 4" + " - " + PatientName;
        ViewSource = (System.Windows.Data.CollectionViewSource)this.FindResource("Sorting");
        ViewSource.Source = BusinessApi.CurrentPatient.Sessions;
        Filtering((int)TabFilter.MySession);

        ReadModules();
        LoadStrings();

        if (0 == App.SelectedSession && 0 == App.SelectedAction4)
        {
          ExpandFirstItem(MySessions);
          bool Done = false;
          if ((null != BusinessApi.CurrentPatient.Sessions) && (1 <= BusinessApi.CurrentPatient.Sessions.Count))
          {
            for (int a = 0; a < BusinessApi.CurrentPatient.Sessions.Last().Actions.Count; ++a)
            {
              if (IsDTCText(BusinessApi.CurrentPatient.Sessions.Last().Actions[a].DataType.Code))
              {
                Done = true;
                break;
              }
            }

            if (!Done)
            {
              for (int s = BusinessApi.CurrentPatient.Sessions.Count - 1; s > -1; --s)
              {
                for (int a = BusinessApi.CurrentPatient.Sessions[s].Actions.Count - 1; a > -1; --a)
                {
                  if (IsDTCText(BusinessApi.CurrentPatient.Sessions[s].Actions[a].DataType.Code))
                  {
                    Done = true;
                    ExpandSession(MySessions, BusinessApi.CurrentPatient.Sessions[s].ID);
                    break;
                  }
                }

                if (Done)
                  break;
              }
            }
          }

        }
        else
        {
          int SessionID = App.SelectedSession;
          int Action4ID = App.SelectedAction4;
          if (SessionID == 0 && Action4ID != 0)
          {
            foreach (var session in BusinessApi.CurrentPatient.Sessions)
            {
              foreach (var action in session.Actions)
              {
                if (action.ID == Action4ID)
                {
                  SessionID = session.ID;
                  Action4Selected = action;
                  break;
                }
              }
            }
          }

          if (Action4Selected == null)
            SelectSession(MySessions, SessionID);

          if (Action4Selected != null)
          {
            SelectAction4(MySessions, SessionID, Action4ID);
            Launch_Module();
          }
        }
      }

      // Actions are walked newest session first and last action first; only data type code 1 with
      // format 500 is sent.
      for (int s = BusinessApi.CurrentPatient.Sessions.Count - 1; s > -1; --s)
      {
        for (int a = BusinessApi.CurrentPatient.Sessions[s].Actions.Count - 1; a > -1; --a)
        {
          if (BusinessApi.CurrentPatient.Sessions[s].Actions[a].DataType.Code == 1 &&
              BusinessApi.CurrentPatient.Sessions[s].Actions[a].DataType.Format == 500)
          {
            byte[] Bytes = BusinessApi.ConvertPublicData((short)1, (short)500, (short)200, BusinessApi.CurrentPatient.Sessions[s].Actions[a].PublicData);

            try
            {
              int ActionID = BusinessApi.CurrentPatient.Sessions[s].Actions[a].ID;
              // The host's reply is not used; only an exception changes the flow.
              var Cmd = DatabaseCommandHandler(new MyNoahCommand { Command = MyNoahEvents.NOAH_USER_REQUEST_IMPORT_NHAXFILE_ON_CREATE_DB, Data = ActionID, PubData = Bytes });
            }
            catch (System.Exception Ex)
            {
              MessageBox.Show(Ex.Message, Translator.GetString("lorvoRaNoah4"));
              // The first failing action stops the loop and the import success message is not
              // shown.
              return;
            }
          }
        }
      }
      // Shown only when every matching action was sent without an exception.
      MessageBox.Show(Translator.GetString("NhaxImported"), Translator.GetString("lorvoRaNoah4"), MessageBoxButton.OK, MessageBoxImage.Information);
      }
    }

    /// <summary>
    /// Both calls queue at Background priority, so they run after loading has finished and in the
    /// order queued: GetNoahData first, then SetWndTitle.
    /// </summary>
    private void NoahWindow_Loaded(object Sender, System.Windows.RoutedEventArgs e)
    {
      Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new LoadControls(this.GetNoahData));
      Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new WindowsTitle(SetWndTitle));
    }

    /// <summary>
    /// Returns the modules whose CanShow list contains a data type with the same Format and Code as
    /// the given one; each module is added at most once because of the break.
    /// </summary>
    Modules CanShowList(Himsa.Noah.Common.DataType dt)
    {
      Modules VisibleList = new Modules();
      foreach (var module in BusinessApi.Modules)
      {
        foreach (var dataType in module.CanShow)
        {
          if (dataType.Format == dt.Format && dataType.Code == dt.Code)
          {
            VisibleList.Add(module);
            break;
          }
        }
      }
      return VisibleList;
    }

    /// <summary>
    /// Starts a module for Action4Selected. A running instance first shows a warning and then
    /// blocks launching. An action that already names its module launches that module. Otherwise
    /// the modules able to show the action's data type are offered in a ModuleLister dialog, and
    /// the chosen one is launched; with none available an "unknown action" message appears.
    /// </summary>
    private void Launch_Module()
    {
      // This message does not return; the RunningInstances check below is what keeps a second
      // module from starting.
      if ((null != RunningModule)
          && (0 < RunningModule.RunningInstances))
      {
        MessageBox.Show(((TextBlock)this.FindResource("ModuleIsAlreadyRunning")).Text, Translator.GetString("lorvoRaNoah4"));
      }

      // Nothing happens for a selected session or an empty selection, since only an action can be
      // launched.
      if ((Action4Selected != null)
          && (0 == RunningModule.RunningInstances))
      {
        // RunningModule is replaced before launching so the closing handler and later launches see
        // the new module's instance count.
        if (Action4Selected.Module != null)
          RunningModule = Action4Selected.Module;

        if (Action4Selected.Module != null)
        {
          RunningModule.LaunchWithAction(Action4Selected, null);
          return;
        }

        // Matching compares both Format and Code of the action's data type against each module's
        // CanShow entries.
        var Modules = CanShowList(Action4Selected.DataType);
        if (null == Modules || 0 == Modules.Count)
        {
          MessageBox.Show(((TextBlock)this.FindResource("UnknownAction")).Text, Translator.GetString("lorvoRaNoah4"));
          return;
        }

        // A cancelled dialog launches nothing; otherwise the dialog's selected index picks from
        // the same Modules list it was shown.
        ModuleLister ml = new ModuleLister(this, Modules);
        if (false == ml.ShowDialog())
          return;

        RunningModule = Modules.ElementAt(ml.SelectedIndex());
        RunningModule.LaunchWithAction(Action4Selected, null);
      }
    }

    #region MySessions
    /// <summary>
    /// Keeps SessionSelected and Action4Selected in step with the all-actions tree. Exact type
    /// comparison is used, so only objects of exactly Session or Action type are taken.
    /// </summary>
    private void MySessions_SelectedItemChanged(object Sender, RoutedPropertyChangedEventArgs<object> e)
    {
      SessionSelected = null;
      Action4Selected = null;
      // Both fields are cleared first, so at most one of them is set after the event.
      if ((e.NewValue != null) && (typeof(Session) == e.NewValue.GetType()))
        SessionSelected = e.NewValue as Session;

      if ((e.NewValue != null) && (typeof(Action) == e.NewValue.GetType()))
        Action4Selected = e.NewValue as Action;
    }

    /// <summary>
    /// Counts TreeViewItem ancestors of a control up to its TreeView, starting at -1: a session
    /// item gives -1 and an action item inside a session gives 0. A null control returns 1.
    /// </summary>
    int FindTreeLevel(DependencyObject control)
    {
      int level = -1;
      if (control == null)
        return 1;

      if (control != null)
      {
        DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(control);

        while (!(parent is TreeView) && (null != parent))
        {
          if (parent is TreeViewItem)
            ++level;
          parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
        }
      }

      return level;
    }

    /// <summary>
    /// Handles a double-click in the all-actions tree: it expands the clicked item, takes the
    /// tree's current selection as the session or action and calls Launch_Module. Only the left
    /// button triggers a launch, and the event is marked handled afterwards.
    /// </summary>
    private void MySessions_PreviewMouseDoubleClick(object Sender, MouseButtonEventArgs e)
    {
      TreeViewItem item = GetTreeViewItemClicked((FrameworkElement)e.OriginalSource, MySessions);
      // A miss gives a null item and FindTreeLevel returns 1 for it, so the handler stops;
      // childless items continue unless they lie two levels deep.
      if (null == item || (null != item && false == item.HasItems))
      {
        if (1 == FindTreeLevel(item))
          return;
      }

      if (false == item.IsExpanded)
        item.IsExpanded = true;

      // The launch target is the tree's SelectedItem, which the preceding mouse-down has already
      // set, not the item found by hit-testing.
      object MouseDoubleSelectedItem = MySessions.SelectedItem;

      SessionSelected = null;
      Action4Selected = null;
      if (null == MouseDoubleSelectedItem)
        return;

      if (MouseButton.Left != e.ChangedButton)
        return;

      if (typeof(Session) == MouseDoubleSelectedItem.GetType())
        SessionSelected = MouseDoubleSelectedItem as Session;

      if (typeof(Action) == MouseDoubleSelectedItem.GetType())
        Action4Selected = MouseDoubleSelectedItem as Action;

      Launch_Module();
      // Marking the event handled stops it from routing further after a module has been launched.
      e.Handled = true;
    }

    /// <summary>
    /// Toggles a clicked item that has children on a single left press, so sessions open and close
    /// without double-clicking.
    /// </summary>
    private void MySessions_OnTreeViewPreviewMouseLeftDown(object sender, MouseButtonEventArgs e)
    {
      TreeViewItem item = GetTreeViewItemClicked((FrameworkElement)e.OriginalSource, MySessions);

      if (null == item)
        return;

      // Items without children, such as actions, are left unchanged here and only selected.
      if (true == item.HasItems)
        item.IsExpanded = (false == item.IsExpanded);
    }
    #endregion MySessions

    #region Audiograms
    /// <summary>
    /// Same selection tracking as the all-actions tree, for the audiogram tab.
    /// </summary>
    private void Audiograms_SelectedItemChanged(object Sender, RoutedPropertyChangedEventArgs<object> e)
    {
      SessionSelected = null;
      Action4Selected = null;
      if (null != e.NewValue && typeof(Session) == e.NewValue.GetType())
        SessionSelected = e.NewValue as Session;

      if (null != e.NewValue && typeof(Action) == e.NewValue.GetType())
        Action4Selected = e.NewValue as Action;
    }

    /// <summary>
    /// Same double-click launch flow as the all-actions tree, hit-testing and reading the selection
    /// of the Audiograms tree.
    /// </summary>
    private void Audiograms_PreviewMouseDoubleClick(object Sender, MouseButtonEventArgs e)
    {
      TreeViewItem item = GetTreeViewItemClicked((FrameworkElement)e.OriginalSource, Audiograms);
      if (null == item || (null != item && false == item.HasItems))
      {
        if (1 == FindTreeLevel(item))
          return;
      }

      if (false == item.IsExpanded)
        item.IsExpanded = true;

      object MouseDoubleSelectedItem = Audiograms.SelectedItem;

      SessionSelected = null;
      Action4Selected = null;
      if (null == MouseDoubleSelectedItem)
        return;

      if (MouseButton.Left != e.ChangedButton)
        return;

      if (typeof(Session) == MouseDoubleSelectedItem.GetType())
        SessionSelected = MouseDoubleSelectedItem as Session;

      if (typeof(Action) == MouseDoubleSelectedItem.GetType())
        Action4Selected = MouseDoubleSelectedItem as Action;

      Launch_Module();
      e.Handled = true;
    }

    /// <summary>
    /// Single-press expand toggle for the Audiograms tree.
    /// </summary>
    private void Audiograms_OnTreeViewPreviewMouseLeftDown(object sender, MouseButtonEventArgs e)
    {
      TreeViewItem item = GetTreeViewItemClicked((FrameworkElement)e.OriginalSource, Audiograms);

      if (null == item)
        return;

      if (item.HasItems)
        item.IsExpanded = (false == item.IsExpanded);
    }
    #endregion Audiograms

    #region MyFittings
    /// <summary>
    /// Same selection tracking as the all-actions tree, for the fitting tab.
    /// </summary>
    private void MyFittings_SelectedItemChanged(object Sender, RoutedPropertyChangedEventArgs<object> e)
    {
      SessionSelected = null;
      Action4Selected = null;
      if (null != e.NewValue && typeof(Session) == e.NewValue.GetType())
        SessionSelected = e.NewValue as Session;

      if (null != e.NewValue && typeof(Action) == e.NewValue.GetType())
        Action4Selected = e.NewValue as Action;
    }

    /// <summary>
    /// Same double-click launch flow as the all-actions tree, for the MyFittings tree.
    /// </summary>
    private void MyFittings_PreviewMouseDoubleClick(object Sender, MouseButtonEventArgs e)
    {
      TreeViewItem item = GetTreeViewItemClicked((FrameworkElement)e.OriginalSource, MyFittings);
      if (null == item || (null != item && false == item.HasItems))
      {
        if (1 == FindTreeLevel(item))
          return;
      }

      if (false == item.IsExpanded)
        item.IsExpanded = true;

      object MouseDoubleSelectedItem = MyFittings.SelectedItem;

      SessionSelected = null;
      Action4Selected = null;
      if (null == MouseDoubleSelectedItem)
        return;

      if (MouseButton.Left != e.ChangedButton)
        return;

      if (typeof(Session) == MouseDoubleSelectedItem.GetType())
        SessionSelected = MouseDoubleSelectedItem as Session;

      if (typeof(Action) == MouseDoubleSelectedItem.GetType())
        Action4Selected = MouseDoubleSelectedItem as Action;

      Launch_Module();
      e.Handled = true;
    }

    /// <summary>
    /// Single-press expand toggle for the MyFittings tree.
    /// </summary>
    private void MyFittings_OnTreeViewPreviewMouseLeftDown(object sender, MouseButtonEventArgs e)
    {
      TreeViewItem item = GetTreeViewItemClicked((FrameworkElement)e.OriginalSource, MyFittings);

      if (null == item)
        return;

      if (item.HasItems)
        item.IsExpanded = (false == item.IsExpanded);
    }
    #endregion MyFittings

    #region OtherItems
    /// <summary>
    /// Same selection tracking as the all-actions tree, for the other-actions tab.
    /// </summary>
    private void OtherItems_SelectedItemChanged(object Sender, RoutedPropertyChangedEventArgs<object> e)
    {
      SessionSelected = null;
      Action4Selected = null;
      if (null != e.NewValue && typeof(Session) == e.NewValue.GetType())
        SessionSelected = e.NewValue as Session;

      if (null != e.NewValue && typeof(Action) == e.NewValue.GetType())
        Action4Selected = e.NewValue as Action;
    }

    /// <summary>
    /// Same double-click launch flow as the all-actions tree, for the OtherItems tree.
    /// </summary>
    private void OtherItems_PreviewMouseDoubleClick(object Sender, MouseButtonEventArgs e)
    {
      TreeViewItem item = GetTreeViewItemClicked((FrameworkElement)e.OriginalSource, OtherItems);
      if (null == item || (null != item && false == item.HasItems))
      {
        if (1 == FindTreeLevel(item))
          return;
      }

      if (false == item.IsExpanded)
        item.IsExpanded = true;

      object MouseDoubleSelectedItem = OtherItems.SelectedItem;

      SessionSelected = null;
      Action4Selected = null;
      if (null == MouseDoubleSelectedItem)
        return;

      if (MouseButton.Left != e.ChangedButton)
        return;

      if (typeof(Session) == MouseDoubleSelectedItem.GetType())
        SessionSelected = MouseDoubleSelectedItem as Session;

      if (typeof(Action) == MouseDoubleSelectedItem.GetType())
        Action4Selected = MouseDoubleSelectedItem as Action;

      Launch_Module();
      e.Handled = true;
    }

    /// <summary>
    /// Single-press expand toggle for the OtherItems tree.
    /// </summary>
    private void OtherItems_OnTreeViewPreviewMouseLeftDown(object sender, MouseButtonEventArgs e)
    {
      TreeViewItem item = GetTreeViewItemClicked((FrameworkElement)e.OriginalSource, OtherItems);

      if (null == item)
        return;

      if (item.HasItems)
        item.IsExpanded = (false == item.IsExpanded);
    }
    #endregion OtherItems

    /// <summary>
    /// Finds the tree item under an element: the element's top-left corner is translated into the
    /// tree's coordinates, hit-tested there and walked up the visual tree to the first
    /// TreeViewItem. It returns null when no item is hit.
    /// </summary>
    private static TreeViewItem GetTreeViewItemClicked(System.Windows.UIElement sender, UIElement treeView)
    {
      // Only the corner (0,0) of the source element is used, not the mouse position; for a text
      // block inside an item both lie in the same item.
      System.Windows.Point point = sender.TranslatePoint(new System.Windows.Point(0, 0), treeView);
      DependencyObject item = treeView.InputHitTest(point) as DependencyObject;
      while ((null != item) && !(item is System.Windows.Controls.TreeViewItem))
        item = System.Windows.Media.VisualTreeHelper.GetParent(item);

      return item as System.Windows.Controls.TreeViewItem;
    }

    /// <summary>
    /// Reapplies the tab filter whenever the user switches tabs.
    /// </summary>
    private void NoahTabControl_SelectionChanged(object Sender, SelectionChangedEventArgs e)
    {
      var Tab = Sender as TabControl;
      // The check skips calls made while the window is still being initialized, when the trees and
      // data may not exist yet.
      if (IsInitialized)
        Filtering(Tab.SelectedIndex);
    }

    /// <summary>
    /// Audiogram tab: only data type code 1.
    /// </summary>
    private bool FilterAudiograms(int dtc) { return (1 == dtc) ? true : false; }

    /// <summary>
    /// Fitting tab: codes 5 and 6 plus the range 129 to 132, so 130 is a fitting and 133 is not.
    /// </summary>
    private bool FilterMyFittings(int dtc)
    {
      if ((5 == dtc) ||
          (6 == dtc) ||
          (129 <= dtc && 132 >= dtc))
        return true;
      return false;
    }

    /// <summary>
    /// Everything that is neither an audiogram nor a fitting, for example code 3 or 133.
    /// </summary>
    private bool FilterOtherItems(int dtc) { return (FilterAudiograms(dtc) || FilterMyFittings(dtc)) ? false : true; }

    /// <summary>
    /// Applies the filter for a tab. Tab 0 removes every filter and sorts each session's actions by
    /// creation date, then ID, both descending. Other tabs set a session filter that keeps only
    /// sessions with at least one action of the tab's kind and, as a side effect, filters and sorts
    /// that session's action view. A session with codes 1 and 5 therefore appears on the audiogram
    /// tab showing only the code 1 action, and on the fitting tab showing only the code 5 action.
    /// </summary>
    private void Filtering(int TabIndex)
    {
      var app = ((App)System.Windows.Application.Current);
      if (null == app.BusinessApi)
        return;

      if ((int)TabFilter.MySession == TabIndex)
      {
        // The session filter is cleared before the patient check, so the list is unfiltered even
        // when no patient is loaded.
        MySessions.Items.Filter = null;
        if (null == app.BusinessApi.CurrentPatient)
          return;

        foreach (var Session in app.BusinessApi.CurrentPatient.Sessions)
        {
          // Action views are the default views of each Actions collection, which the tree bindings
          // also use, so clearing the filter here shows all actions again.
          CollectionViewSource.GetDefaultView(Session.Actions).Filter = null;
          ActionView = CollectionViewSource.GetDefaultView(Session.Actions);
          // ID is the second key, so actions with the same creation date show the higher ID first.
          ActionView.SortDescriptions.Add(new SortDescription("CreateDate", ListSortDirection.Descending));
          ActionView.SortDescriptions.Add(new SortDescription("ID", ListSortDirection.Descending));
        }
      }
      else
      {
        // The delegate is called once per session whenever the view refreshes, so the per-session
        // action filters are set up again on each refresh.
        MySessions.Items.Filter = delegate (object Obj)
        {
          if (Obj is Session)
          {
            var s = Obj as Session;
            // Found becomes true as soon as any action passes the tab's test; every action is
            // still visited.
            bool Found = false;
            foreach (Action a in s.Actions)
            {
              if ((int)TabFilter.Audiogram == TabIndex)
                Found |= FilterAudiograms(a.DataType.Code);
              if ((int)TabFilter.MyFitting == TabIndex)
                Found |= FilterMyFittings(a.DataType.Code);
              if ((int)TabFilter.OtherItem == TabIndex)
                Found |= FilterOtherItems(a.DataType.Code);
            }

            // Sessions without a matching action are hidden, and their action views keep whatever
            // filter they had before.
            if (false == Found)
              return false;

            // The filter and sort order are placed on the same default view that the tree binds
            // to, so only the tab's actions are shown under the session.
            ActionView = CollectionViewSource.GetDefaultView(s.Actions);

            if ((int)TabFilter.Audiogram == TabIndex)
              ActionView.Filter = delegate (object m) { return FilterAudiograms((m as Action).DataType.Code); };

            if ((int)TabFilter.MyFitting == TabIndex)
              ActionView.Filter = delegate (object m) { return FilterMyFittings((m as Action).DataType.Code); };

            if ((int)TabFilter.OtherItem == TabIndex)
              ActionView.Filter = delegate (object m) { return FilterOtherItems((m as Action).DataType.Code); };

            ActionView.SortDescriptions.Add(new SortDescription("CreateDate", ListSortDirection.Descending));
            ActionView.SortDescriptions.Add(new SortDescription("ID", ListSortDirection.Descending));

            // One of the three tab filters has just been set for tabs 1 to 3, so a matching
            // session is kept.
            if (null != ActionView.Filter)
            {
              return true;
            }
            return false;
          }
          return false;
        };
      }
    }

    /// <summary>
    /// Each tree expands its first session once it has been loaded.
    /// </summary>
    private void MySessions_Loaded(object sender, RoutedEventArgs e) { ExpandFirstItem(MySessions); }
    private void Audiograms_Loaded(object sender, RoutedEventArgs e) { ExpandFirstItem(Audiograms); }
    private void MyFittings_Loaded(object sender, RoutedEventArgs e) { ExpandFirstItem(MyFittings); }
    private void OtherItems_Loaded(object sender, RoutedEventArgs e) { ExpandFirstItem(OtherItems); }

    /// <summary>
    /// Reports whether an action is found exactly two levels deep in the given tree, that is
    /// directly under a session. The search expands items along the way and records the 1-based
    /// index at each level.
    /// </summary>
    public bool IsAction(ItemsControl Container, Action Action)
    {
      List<int> Path = new List<int>();
      Path.Clear();
      GetTreeViewItem(Container, Action, Path);
      // A third action in the second session gives the path [2, 3], a count of 2.
      return 2 == Path.Count;
    }

    /// <summary>
    /// Expands the container of the first item; nothing happens when that container has not been
    /// generated yet.
    /// </summary>
    public void ExpandFirstItem(ItemsControl Parent)
    {
      TreeViewItem Node =
        Parent.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
      if (null != Node)
        Node.IsExpanded = true;
    }

    /// <summary>
    /// Expands every generated top-level container whose DataContext is exactly a Session with the
    /// given ID; items without a container are skipped.
    /// </summary>
    public void ExpandSession(ItemsControl Parent, int SessionID)
    {
      for (int i = 0; i < Parent.Items.Count; ++i)
      {
        TreeViewItem Node =
            Parent.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;

        if (null != Node && typeof(Session) == Node.DataContext.GetType() && (Node.DataContext as Session).ID == SessionID)
          Node.IsExpanded = true;
      }
    }

    /// <summary>
    /// Flips the expanded state of the session with the given ID; unlike ExpandSession it expects a
    /// generated container for every index.
    /// </summary>
    public void ToggleSession(ItemsControl Parent, int SessionID)
    {
      for (int i = 0; i < Parent.Items.Count; ++i)
      {
        TreeViewItem Node =
            Parent.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;

        if (typeof(Session) == Node.DataContext.GetType() && (Node.DataContext as Session).ID == SessionID)
        {
          if (false == Node.IsExpanded)
            Node.IsExpanded = true;
          else
            Node.IsExpanded = false;
        }
      }
    }

    public void ToggleAction4(ItemsControl Parent, int Action4ID)
    {
      return;
    }

    /// <summary>
    /// Expands the session, finds its tree item by searching the containers and gives it focus and
    /// selection, which raises the tree's SelectedItemChanged.
    /// </summary>
    public void SelectSession(ItemsControl Parent, int SessionID)
    {
      ExpandSession(Parent, SessionID);
      TreeViewItem Node = GetTreeViewItem(Parent, BusinessApi.CurrentPatient.Sessions.Get(SessionID), null);
      if (null != Node)
      {
        Node.Focus();
        Node.IsSelected = true;
      }
    }

    /// <summary>
    /// Expands the session, then finds the action's tree item through a full container search and
    /// focuses and selects it. The session must exist in the current patient for the lookup to
    /// succeed.
    /// </summary>
    public void SelectAction4(ItemsControl Parent, int SessionID, int ActionID)
    {
      ExpandSession(Parent, SessionID);
      TreeViewItem Node = GetTreeViewItem(Parent, BusinessApi.CurrentPatient.Sessions.Get(SessionID).Actions.Get(ActionID), null);
      if (null != Node)
      {
        Node.Focus();
        Node.IsSelected = true;
      }
    }

    /// <summary>
    /// Maps a data type code to its tree icon, loaded from the application's pack resources. Codes
    /// 9 to 14 share one icon, 125 and 131 share one, as do 126 and 132, and any code not listed
    /// gets the other-information icon. Each call creates a new BitmapImage.
    /// </summary>
    public static BitmapImage ClassifyDTC(int DataTypeCode)
    {
      switch (DataTypeCode)
      {
        // Audiogram
        case 1:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_audiogram.png", UriKind.Absolute));

        // Real ear measurement
        case 3:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_rem-l.png", UriKind.Absolute));

        case 4:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_rem-r.png", UriKind.Absolute));

        case 5:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_hit-l.png", UriKind.Absolute));

        case 6:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_hit-r.png", UriKind.Absolute));

        // Electric response audiometry
        case 7:

          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_era-r.png", UriKind.Absolute));

        case 8:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_era-l.png", UriKind.Absolute));

        // Otoacoustic Emissions test
        case 9:
        case 10:
        case 11:
        case 12:
        case 13:
        case 14:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_oae.png", UriKind.Absolute));

        // Impedance Audiometry
        case 15:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_impedance-l.png", UriKind.Absolute));

        case 16:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_impedance-r.png", UriKind.Absolute));

        //Loudness scaling
        case 17:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_loudness-scaling-l.png", UriKind.Absolute));

        case 18:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_loudness-scaling-r.png", UriKind.Absolute));

        case 125:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_other-fitting-data-l.png", UriKind.Absolute));

        case 126:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_other-fitting-data-r.png", UriKind.Absolute));

        // Hearing Instrument Fitting
        case 129:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_hearing-instrument-selection-l.png", UriKind.Absolute));

        case 130:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_hearing-instrument-selection-r.png", UriKind.Absolute));
        // Other fitting data
        case 131:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_other-fitting-data-l.png", UriKind.Absolute));

        case 132:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_other-fitting-data-r.png", UriKind.Absolute));

        // Other information
        case 133:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_other-information.png", UriKind.Absolute));

        // Information
        case 135:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_information.png", UriKind.Absolute));

        // Unlisted codes such as 2 or 134 fall back to the same icon as 133.
        default:
          return new BitmapImage(new Uri("pack://application:,,,/Icons/Noah_other-information.png", UriKind.Absolute)); ;
      }
    }

    /// <summary>
    /// Maps a data type code to its text brush: within 3 to 18 and 125 to 132 odd codes are blue
    /// and even codes red, while 1, 133, 135 and every unlisted code are black.
    /// </summary>
    public static System.Windows.Media.Brush ClassifyDTCText(int DataTypeCode)
    {
      switch (DataTypeCode)
      {
        // Audiogram
        case 1:
          return System.Windows.Media.Brushes.Black;

        // Real ear measurement
        case 3:
          return System.Windows.Media.Brushes.Blue;

        case 4:
          return System.Windows.Media.Brushes.Red;

        case 5:
          return System.Windows.Media.Brushes.Blue;

        case 6:
          return System.Windows.Media.Brushes.Red;

        // Electric response audiometry
        case 7:
          return System.Windows.Media.Brushes.Blue;

        case 8:
          return System.Windows.Media.Brushes.Red;

        // Otoacoustic Emissions test
        case 9:
          return System.Windows.Media.Brushes.Blue;

        case 10:
          return System.Windows.Media.Brushes.Red;

        case 11:
          return System.Windows.Media.Brushes.Blue;

        case 12:
          return System.Windows.Media.Brushes.Red;

        case 13:
          return System.Windows.Media.Brushes.Blue;

        case 14:
          return System.Windows.Media.Brushes.Red;

        // Impedance Audiometry
        case 15:
          return System.Windows.Media.Brushes.Blue;

        case 16:
          return System.Windows.Media.Brushes.Red;

        //  Loudness scaling
        case 17:
          return System.Windows.Media.Brushes.Blue;

        case 18:
          return System.Windows.Media.Brushes.Red;

        case 125:
          return System.Windows.Media.Brushes.Blue;

        case 126:
          return System.Windows.Media.Brushes.Red;

        // Hearing Instrument Fitting
        case 129:
          return System.Windows.Media.Brushes.Blue;

        case 130:
          return System.Windows.Media.Brushes.Red;

        // Other fitting data
        case 131:
          return System.Windows.Media.Brushes.Blue;

        case 132:
          return System.Windows.Media.Brushes.Red;

        // Other information
        case 133:
          return System.Windows.Media.Brushes.Black;

        // Information
        case 135:
          return System.Windows.Media.Brushes.Black;

        default:
          return System.Windows.Media.Brushes.Black;
      }
    }

    /// <summary>
    /// Tells whether a data type code belongs to the set used when choosing the session to expand
    /// at start-up: true for 3 to 18, 125, 126 and 129 to 132, false for 1, 133, 135 and every
    /// other code.
    /// </summary>
    public static bool IsDTCText(int DataTypeCode)
    {
      switch (DataTypeCode)
      {
        // Audiogram
        case 1:
          return false;

        // Real ear measurement
        case 3:
          return true;

        case 4:
          return true;

        case 5:
          return true;

        case 6:
          return true;

        // Electric response audiometry
        case 7:
          return true;

        case 8:
          return true;

        // Otoacoustic Emissions test
        case 9:
          return true;

        case 10:
          return true;

        case 11:
          return true;

        case 12:
          return true;

        case 13:
          return true;

        case 14:
          return true;

        // Impedance Audiometry
        case 15:
          return true;

        case 16:
          return true;

        //  Loudness scaling
        case 17:
          return true;

        case 18:
          return true;

        case 125:
          return true;

        case 126:
          return true;

        // Hearing Instrument Fitting
        case 129:
          return true;

        case 130:
          return true;

        // Other fitting data
        case 131:
          return true;

        case 132:
          return true;

        // Other information
        case 133:
          return false;

        // Information
        case 135:
          return false;

        default:
          return false;
      }
    }



    /// <summary>
    /// Cleans up after the window has closed. It stops the backup timer, saves the module order,
    /// signs out and resets the current patient to 0. Any exception is only logged, so an earlier
    /// failing step skips the later ones.
    /// </summary>
    private void NoahWindow_Closed(object sender, EventArgs e)
    {
      try
      {
        // The timer exists only when GetNoahData created it, which happens under the same
        // positive-period condition.
        if (0 < App.BackupPeriod)
          BackupTimer.Dispose();

        if (null != BusinessApi)
        {
          XmlWriterSettings s = new XmlWriterSettings();
          s.Indent = true;
          // Create overwrites the existing file, so the saved order always reflects MyModuleList
          // as it is now.
          using (XmlWriter w = XmlWriter.Create(ModulePath, s))
          {
            w.WriteStartElement("Modules");
            var i = 0;
            for (i = 0; i < MyModuleList.Count; ++i)
            {
              // Each entry uses the same 12-digit ID plus name key that ReadModules matches
              // against.
              w.WriteElementString(string.Format("Module_{0:D4}", i + 1), string.Format("{0:D12}", MyModuleList[i].ModuleID) + MyModuleList[i].Name);
            }
            // The empty element after the last entry is the marker that ends the read loop in
            // ReadModules.
            w.WriteElementString(string.Format("Module_{0:D4}", i + 1), "");
            w.WriteEndElement();
          }

          // LogOff rethrows failures, which jumps to the catch and skips the patient reset below.
          LogOff();

          int Result = 0;
          if (null != BusinessApi.CurrentPatient)
          {
            // Patient ID 0 leaves no patient selected in the BusinessAPI.
            BusinessApi.SetCurrentPatientIDEx(0, out Result);
            if (EventLog.SourceExists("lorvoRa"))
              App.NoahLog.WriteEntry(string.Format("Signed out and module settings were written successfully into: {0}.", ModulePath), EventLogEntryType.Information, 3);
          }
        }
      }
      catch (System.Exception Ex)
      {
        if (EventLog.SourceExists("lorvoRa"))
          App.NoahLog.WriteEntry(string.Format("Exception caught from event handler while Noah window were closing: {0}", Ex.Message), EventLogEntryType.Information, 3);
      }
    }

    /// <summary>
    /// Cancels closing while the last launched module still has running instances, after telling
    /// the user.
    /// </summary>
    private void NoahWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if ((null != RunningModule) &&   (0 < RunningModule.RunningInstances))
      {
        System.Windows.MessageBox.Show(((TextBlock)this.FindResource("BackgroundModule")).Text, "Info",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        e.Cancel = true;
      }
    }

    private void NoahWindow_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // The module list gets the window height minus 200 (700 gives 500), and at most 20 once the
      // window is 200 high or less.
      if (e.HeightChanged)
        MyModules.MaxHeight = (e.NewSize.Height > 200f) ? (e.NewSize.Height - 200.0f) * 1f : 20f;

      if (e.WidthChanged)
      {
        // Each tab gets a quarter of the width minus 43, so a width of 1000 gives 207 per tab.
        My1TabItem.Width = e.NewSize.Width / 4.0f - 43f;
        My2TabItem.Width = My1TabItem.Width;
        My3TabItem.Width = My1TabItem.Width;
        My4TabItem.Width = My1TabItem.Width;
      }
    }

    /// <summary>
    /// Decides from the visual tree whether a tree item is an action: its nearest container
    /// ancestor must be another TreeViewItem (the session), and that session's nearest container
    /// ancestor must be the TreeView or nothing. Items directly under the TreeView and items three
    /// or more levels deep give false.
    /// </summary>
    private bool IsAction(TreeViewItem MyNode)
    {
      DependencyObject parent = null;
      parent = System.Windows.Media.VisualTreeHelper.GetParent(MyNode);
      while ((null != parent) && (!(parent is TreeViewItem) && !(parent is TreeView)))
        parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);

      // No container ancestor at all means the item is not inside a tree.
      if (null == parent)
        return false;

      if (parent is TreeView)
        return false;

      // This is for now a session
      parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);

      // The climb continues from the session's visual parent so the session item itself is not
      // found again.
      while ((null != parent) && (!(parent is TreeViewItem) && !(parent is TreeView)))
        parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);

      if (null == parent)
        return true;

      if (parent is TreeView)
        return true;

      return false;
    }

    /// <summary>
    /// Asks the host for a number with the NOAH_USER_REQUEST_GET_EMPLOTEE_NO command; a non-int
    /// reply, a null reply or any exception gives 0.
    /// </summary>
    private int CheckIf500()
    {
      try
      {
        var Cmd = DatabaseCommandHandler(new MyNoahCommand { Command = MyNoahEvents.NOAH_USER_REQUEST_GET_EMPLOTEE_NO }) as MyNoahCommand;
        int Result = 0;
        if (Cmd != null)
        {
          if (Cmd.Data is int)
            Result = (int)Cmd.Data;
        }
        return Result;
      }
      catch (Exception)
      {
      }
      return 0;
    }

    /// <summary>
    /// Asks the host for the shared data folder. Callers append file names directly, so the path is
    /// expected to end with a separator; failures give "".
    /// </summary>
    public string GetGlobalDataPath()
    {
      try
      {
        var Cmd = DatabaseCommandHandler(new MyNoahCommand { Command = MyNoahEvents.NOAH_USER_REQUEST_GET_PATHNAME }) as MyNoahCommand;
        string Path = "";
        if (Cmd != null)
        {
          if (Cmd.Data is string)
            Path = (string)Cmd.Data;
        }
        return Path;
      }
      catch (Exception)
      {
      }
      return "";
    }

    /// <summary>
    /// Asks the host for the program data folder that the timed backup writes into; failures give
    /// "".
    /// </summary>
    public string GetProgrmDataPath()
    {
      try
      {
        var Cmd = DatabaseCommandHandler(new MyNoahCommand { Command = MyNoahEvents.NOAH_USER_REQUEST_GET_PROG_DATA }) as MyNoahCommand;
        string Path = "";
        if (Cmd != null)
        {
          if (Cmd.Data is string)
            Path = (string)Cmd.Data;
        }
        return Path;
      }
      catch (Exception)
      {
      }
      return "";
    }

    /// <summary>
    /// Builds the module order file path from the host's plugin folder; failures or a non-string
    /// reply give "", which later makes ReadModules fall back to BusinessAPI order.
    /// </summary>
    public string GetModulePreferences()
    {
      try
      {
        var Cmd = DatabaseCommandHandler(new MyNoahCommand { Command = MyNoahEvents.NOAH_USER_REQUEST_GET_PLUGINPATH }) as MyNoahCommand;
        string Path = "";
        if (Cmd != null)
        {
          if (Cmd.Data is string)
          {
            Path = (string)Cmd.Data;
            // The file name is appended without a separator, so the host's folder string must
            // already end with one.
            Path += "MyNoahModules.xml";
          }
        }
        return Path;
      }
      catch (Exception)
      {
      }
      return "";
    }

    /// <summary>
    /// Tells the host that the user signs out; exceptions reach the caller.
    /// </summary>
    public void LogOff()
    {
      try
      {
        DatabaseCommandHandler(new MyNoahCommand { Command = MyNoahEvents.NOAH_USER_REQUEST_LOGIN_OUT });
      }
      catch (System.Exception Ex)
      {
        throw Ex;
      }
    }

    /// <summary>
    /// Deletes the selected action after a Yes answer. The host is asked to delete it first, with
    /// any failure ignored, and the action is then removed from its in-memory session and the tree
    /// refreshed.
    /// </summary>
    private void ContextMenuItem_Delete_Click(object Sender, System.Windows.RoutedEventArgs e)
    {
      if (null == Action4Selected)
        return;
      if (System.Windows.MessageBoxResult.Yes != System.Windows.MessageBox.Show(this, Translator.GetString("DeleteQuestion"), Translator.GetString("lorvoRaNoah4"),
                                            System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question))
        return;

      // Errors from the host do not stop the local removal below.
      try
      {
        DatabaseCommandHandler(new MyNoahCommand { Command = MyNoahEvents.NOAH_USER_REQUEST_DELETE_ACTION, Data = Action4Selected.ID });
      }
      catch (System.Exception)
      {
      }

      if (null != Action4Selected)
      {
        foreach (var session in BusinessApi.CurrentPatient.Sessions)
        {
          foreach (var action in session.Actions)
          {
            if (action.ID == Action4Selected.ID)
            {
              // The session is found by ID match, but the Remove call passes the selected object
              // itself.
              session.Actions.Remove(Action4Selected);
              if (ViewSource.Dispatcher.CheckAccess())
                ViewSource.View.Refresh();
              else
                ViewSource.Dispatcher.BeginInvoke(new TreeViewItemChangeHandler(this.SetTreeViewItemResult),
                                                  System.Windows.Threading.DispatcherPriority.Normal,
                                                  new object[] { BusinessApi.CurrentPatient.Sessions, false, BusinessApi.CurrentSession.ID, Action4Selected.ID });
              // Returning straight after Remove keeps both foreach loops from continuing over a
              // collection that has just changed.
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// Same delete flow as the context menu, driven by an action ID instead of the current
    /// selection.
    /// </summary>
    private void DeleteAction(int Action4Selected)
    {
      try
      {
        DatabaseCommandHandler(new MyNoahCommand { Command = MyNoahEvents.NOAH_USER_REQUEST_DELETE_ACTION, Data = Action4Selected });
      }
      catch (System.Exception)
      {
      }

      foreach (var session in BusinessApi.CurrentPatient.Sessions)
      {
        foreach (var action in session.Actions)
        {
          if (action.ID == Action4Selected)
          {
            session.Actions.Remove(Action4Selected);
            if (ViewSource.Dispatcher.CheckAccess())
              ViewSource.View.Refresh();
            else
              ViewSource.Dispatcher.BeginInvoke(new TreeViewItemChangeHandler(this.SetTreeViewItemResult),
                                                System.Windows.Threading.DispatcherPriority.Normal,
                                                new object[] { BusinessApi.CurrentPatient.Sessions, false, BusinessApi.CurrentSession.ID, Action4Selected });
            return;
          }
        }
      }
    }

    /// <summary>
    /// Drops all sessions of the current patient in memory, resets the count and rebinds the tree
    /// to the empty collection.
    /// </summary>
    private void DeleteSessionsAndActions()
    {
      BusinessApi.CurrentPatient.Sessions = new Sessions();
      BusinessApi.CurrentPatient.SessionCount = 0;
      ViewSource.Source = BusinessApi.CurrentPatient.Sessions;
    }

    /// <summary>
    /// Returns the named attribute's value, or null when the node, its attributes or that attribute
    /// is missing.
    /// </summary>
    private static string GetString(XmlNode Node, string Attributename)
    {
      if ((Node != null) && (Node.Attributes != null) &&
          (Node.Attributes[Attributename] != null) && (Node.Attributes[Attributename].Value != null))
      {
        return Node.Attributes[Attributename].Value;
      }
      return null;
    }

    /// <summary>
    /// Parses XML bytes and writes them back with indentation, returning the result as a string.
    /// </summary>
    private static string FormatXml(byte[] data)
    {
      var doc = new XmlDocument();
      // With no resolver the document does not load external DTDs or entities while parsing.
      doc.XmlResolver = null;
      using (var ms = new System.IO.MemoryStream(data))
      {
        doc.Load(ms);
        var sb = new StringBuilder();
        using (var xw = new XmlTextWriter(new StringWriter(sb)))
        {
          xw.Formatting = Formatting.Indented;
          doc.Save(xw);
        }
        return sb.ToString();
      }
    }

    /// <summary>
    /// Schema validation callback for imports; later errors and warnings are ignored once the first
    /// of each kind has been stored.
    /// </summary>
    private void ValidationImportHandler(Object Sender, System.Xml.Schema.ValidationEventArgs eArgs)
    {
      switch (eArgs.Severity)
      {
        case (System.Xml.Schema.XmlSeverityType.Error):
          if (string.IsNullOrEmpty(ImportError))
            ImportError = eArgs.Message;
          break;
        case (System.Xml.Schema.XmlSeverityType.Warning):
          if (string.IsNullOrEmpty(ImportWarning))
            ImportWarning = eArgs.Message;
          break;
      }
    }

    /// <summary>
    /// Exports the current patient under ExportLock, asking for an optional password and a target
    /// file. Any exception is shown and ends the export, and the success message appears only when
    /// ExportNhax reports a saved file.
    /// </summary>
    private void Click_Export(object sender, RoutedEventArgs e)
    {
      bool Result = false;
      try
      {
        // The lock keeps the timed backup from writing the same intermediate files at the same
        // time.
        lock (ExportLock)
          Result = ExportNhax(true, GetGlobalDataPath(), null);
      }
      catch (System.Exception Ex)
      {
        System.Windows.MessageBox.Show(Ex.Message, Translator.GetString("lorvoRaNoah4"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        return;
      }
      // ExportNhax returns true only after the save dialog was confirmed and the file copied.
      if (Result)
        System.Windows.MessageBox.Show(Translator.GetString("NhaxExported"), Translator.GetString("lorvoRaNoah4"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
    }

    /// <summary>
    /// Imports an .nhax or .enhax file under ExportLock. It first backs up the current data, then
    /// reads the blob's root record, patient directory and each patient record, validates every
    /// record against the embedded schema and passes a temporary XML copy to the host. After each
    /// record handed over, ImportData is queued to reload the window. Any failure while reading the
    /// blob is reported as an invalid password.
    /// </summary>
    private void Click_Import(object sender, RoutedEventArgs e)
    {
      // Held for the whole import so the timed backup cannot run while data is read and replaced.
      lock (ExportLock)
      {
      ImportError = null;
      ImportWarning = null;

      try
      {
        // A failed backup stops the import before any file is chosen.
        ExportNhax(false, GetGlobalDataPath(), "$NoahData.bak");
      }
      catch (System.Exception Ex)
      {
        System.Windows.MessageBox.Show(Ex.Message, Translator.GetString("lorvoRaNoah4"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        return;
      }

      // The schema is written next to the shared data so XmlDocument can load it by file path.
      string ImportDocPath = GetGlobalDataPath() + @"NhaxFormat.xsd";

      OpenFileDialog dlg = null;
      dlg = new Microsoft.Win32.OpenFileDialog();
      dlg.DefaultExt = ".*nhax";
      dlg.Filter = "Noah format|*.nhax;*.enhax";
      dlg.FileName = "";
      dlg.InitialDirectory = Path.GetDirectoryName(GetGlobalDataPath());
      if (dlg.ShowDialog() == true)
      {
        string pw = string.Empty;
        // Only .enhax files ask for a password; a cancelled password dialog ends the import, and
        // .nhax files are read with an empty password.
        if (Path.GetExtension(dlg.FileName).ToLower().EndsWith("enhax"))
        {
          ImportPwDlg pwDlg = new ImportPwDlg(this);
          if (true == pwDlg.ShowDialog())
          {
            pw = pwDlg.MyPasswordBox.Password;
          }
          else
          {
            return;
          }
        }

        // The schema is taken from the embedded resource on every import, so the copy on disk is
        // rewritten each time.
        var nhaxfile = Assembly.GetExecutingAssembly().GetManifestResourceStream("WpfNoah.Nhax.NhaxFormat.xsd");

        FileStream fileStr = File.Create(ImportDocPath);
        if (nhaxfile != null) 
        {
          nhaxfile.Seek(0, SeekOrigin.Begin);
          nhaxfile.CopyTo(fileStr);
          fileStr.Close();
        }

        try
        {
          // All blob reads below use the same password; a wrong one makes a read or parse fail,
          // which ends in the outer catch.
          BlobReader blobReader = new BlobReader(dlg.FileName);

          byte[] Bytes = blobReader.ReadBlob(0, pw);

          if (null != Bytes)
          {
            try
            {
              // The first blob holds the root record; a failure to turn it into that record is
              // reported as an import failure and logged.
              RootSection = (RootxSection)Nha_utils.RawDeserialize(Bytes, RootSection.GetType());
            }
            catch (System.Exception Ex)
            {
              System.Windows.MessageBox.Show(Translator.GetString("ImportFailure"), Translator.GetString("lorvoRaNoah4"), MessageBoxButton.OK, MessageBoxImage.Warning);
              if (EventLog.SourceExists("lorvoRa"))
                App.NoahLog.WriteEntry(string.Format("Import failed. Error message: {0}", Ex.Message), EventLogEntryType.Error, 3);
              return;
            }

            // The magic number must equal the value ExportNhax writes; any other value ends the
            // import silently.
            if (48057234596338056L == RootSection.MagicNumber)
            {
              // The root record gives the offset of the patient directory blob inside the file.
              Bytes = blobReader.ReadBlob(RootSection.PatientDirectoryOffset, pw);
              XmlDocument PatientDir = new XmlDocument();
              PatientDir.XmlResolver = null;
              using (var ms = new System.IO.MemoryStream(Bytes))
              {
                PatientDir.Load(ms);
                // Each Patient element carries the offset of its own record; entries without a
                // parsable offset are skipped.
                XmlNodeList PatientList = PatientDir.SelectNodes("Patients/Patient");

                if (PatientList != null)
                {
                  foreach (XmlNode PatientNode in PatientList)
                  {
                    Int64 Offset = 0;
                    string SOffset = GetString(PatientNode, "PatientRecordOffset");
                    // IsNullOrWhiteSpace also rejects a missing attribute, since GetString returns
                    // null for it.
                    if (!(string.IsNullOrWhiteSpace(SOffset)) && Int64.TryParse(SOffset, out Offset))
                    {
                      string No = GetString(PatientNode, "PatientNo");
                      string GUID = GetString(PatientNode, "PatientGUID");
                      string FirstName = GetString(PatientNode, "FirstName");
                      string LastName = GetString(PatientNode, "LastName");

                      // Bytes is reused for each patient record, and FormatXml later reads these
                      // same bytes.
                      Bytes = blobReader.ReadBlob(Offset, pw);

                      XmlDocument PatientDoc = new XmlDocument();
                      PatientDoc.XmlResolver = null;
                      using (var patientStream = new System.IO.MemoryStream(Bytes))
                      {
                        PatientDoc.Load(patientStream);

                        if (File.Exists(ImportDocPath))
                        {
                          // The empty namespace binds the schema to elements without a namespace,
                          // as ExportNhax writes them.
                          PatientDoc.Schemas.Add("", ImportDocPath);
                          PatientDoc.Validate(ValidationImportHandler);

                          // The user may continue past the first schema error; No, the default
                          // button, ends the import.
                          if(!string.IsNullOrEmpty(ImportError) && (MessageBoxResult.No == System.Windows.MessageBox.Show(string.Format(Translator.GetString("ImportErrorYesNo"), ImportError, Environment.NewLine), Translator.GetString("lorvoRaNoah4"), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No)))
                          {
                            return;
                          }

                          if(!string.IsNullOrEmpty(ImportWarning) && (MessageBoxResult.No == System.Windows.MessageBox.Show(string.Format(Translator.GetString("ImportErrorYesNo"), ImportWarning, Environment.NewLine), Translator.GetString("lorvoRaNoah4"), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No)))
                          {
                            return;
                          }

                          try
                          {
                            // The file goes to the current working directory; splitting on line
                            // feeds and writing the lines back uses the platform line ending.
                            File.WriteAllLines("$noahimport(nhax).xml", FormatXml(Bytes).Split("\n".ToArray()));

                            // The host receives the absolute path, since its working directory may
                            // differ from this process's.
                            string ImportPath = Path.GetFullPath("$noahimport(nhax).xml");
                            var Cmd = DatabaseCommandHandler(new MyNoahCommand { Command = MyNoahEvents.NOAH_USER_REQUEST_IMPORT_NHAX_FILE, Data = ImportPath });

                            int Result = CheckIf500();

                          }
                          catch (System.Exception Ex)
                          {
                            var Cmd = DatabaseCommandHandler(new MyNoahCommand { Command = MyNoahEvents.NOAH_USER_REQUEST_DELETE_TMPFILE });

                            System.Windows.MessageBox.Show(Translator.GetString("ImportFailed"), Translator.GetString("lorvoRaNoah4"),
                                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                            if (EventLog.SourceExists("lorvoRa"))
                              App.NoahLog.WriteEntry(string.Format("Import failed. Error message: {0}", Ex.Message), EventLogEntryType.Information, 3);
                            return;
                          }

                          // Clearing the preselection makes ImportData use the default expansion
                          // instead of reopening an older session or action.
                          App.SelectedSession = 0;
                          App.SelectedAction4 = 0;

                          // The reload is queued rather than called so it runs after this handler
                          // has released ExportLock.
                          Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                                 new LoadControls(this.ImportData));
                        }
                        else
                        {
                          System.Windows.MessageBox.Show(string.Format("Missing validation file : {0}", ImportDocPath), Translator.GetString("lorvoRaNoah4"));
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        catch (System.Exception)
        {
          // Every exception from reading or parsing the blob is shown as a wrong password,
          // whatever its cause.
          System.Windows.MessageBox.Show(Translator.GetString("InvalidPassword"), Translator.GetString("lorvoRaNoah4"), MessageBoxButton.OK, MessageBoxImage.Warning);
        }
      }
      }
    }

    /// <summary>
    /// Shows the license information of the BusinessAPI in a modal dialog.
    /// </summary>
    private void Click_About(object sender, RoutedEventArgs e) 
    {
      LicenseInfo li = new LicenseInfo(this, BusinessApi.LicenseInfo);
      li.ShowDialog();
    }

    /// <summary>
    /// Opens the help file from the shared data folder at its index page.
    /// </summary>
    private void Click_Help(object sender, RoutedEventArgs e)
    {
      string GARSAVIKHelp = GetGlobalDataPath() + @"HDB\\iprohelp.chm";
      System.Windows.Forms.Help.ShowHelp(null, GARSAVIKHelp, "Noah_Index.html");
    }

    private void Click_Exit(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Launches the module bound to the clicked button without an action. A module of the same type
    /// already running gives an informational message; other exceptions are not caught here.
    /// </summary>
    private void Click_LaunchModule(object Sender, RoutedEventArgs e)
    {
      var btn = Sender as Button;
      RunningModule = btn.DataContext as Module;
      if (null != RunningModule)
      {
        try
        {
          RunningModule.LaunchWithAction(null, null);
        }
        catch (Noah_E_Module_OfSameType_Already_LaunchedException)
        {
          System.Windows.MessageBox.Show(((TextBlock)this.FindResource("ModuleOfTheSameType")).Text, Translator.GetString("lorvoRaNoah4"), MessageBoxButton.OK, MessageBoxImage.Information);
        }
      }
    }

    /// <summary>
    /// Switching the item style lets the user edit the order while the panel is open, and the first
    /// module is focused and selected so the move buttons have a target.
    /// </summary>
    private void Expanded_Event(object sender, RoutedEventArgs e)
    {
      MyModules.ItemContainerStyle = (System.Windows.Style)FindResource("EditingListBox");
      if (MyModules.HasItems)
      {
        MyModules.Focus();
        MyModules.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Restores the normal style when the panel closes and again selects the first module.
    /// </summary>
    private void Collapsed_Event(object sender, RoutedEventArgs e)
    {
      MyModules.ItemContainerStyle = (System.Windows.Style)FindResource("UsingListBox");
      if (MyModules.HasItems)
      {
        MyModules.Focus();
        MyModules.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Enables MoveDown except on the last entry and MoveUp except on the first; with no selection
    /// (index -1) MoveUp is disabled.
    /// </summary>
    private void CheckButtons()
    {
      if (MyModules.SelectedIndex == MyModuleList.Count - 1)
      {
        MoveDown.IsEnabled = false;
      }
      else
      {
        MoveDown.IsEnabled = true;
      }
      if (MyModules.SelectedIndex > 0)
      {
        MoveUp.IsEnabled = true;
      }
      else
      {
        MoveUp.IsEnabled = false;
      }
    }

    private void ModuleListBox_SelectionChanged(object Sender, SelectionChangedEventArgs e)
    {
      CheckButtons();
    }

    /// <summary>
    /// Moves the selected module one place down in MyModuleList; the new order is saved when the
    /// window closes.
    /// </summary>
    private void Click_MoveDown(object Sender, RoutedEventArgs e)
    {
      MyModuleList.Move(MyModules.SelectedIndex, MyModules.SelectedIndex + 1);
      MyModules.Focus();
      MyModules.SelectedIndex = MyModules.SelectedIndex;
      CheckButtons();
    }

    /// <summary>
    /// Moves the selected module one place up in MyModuleList; the new order is saved when the
    /// window closes.
    /// </summary>
    private void Click_MoveUp(Object Sender, RoutedEventArgs e)
    {
      MyModuleList.Move(MyModules.SelectedIndex, MyModules.SelectedIndex - 1);
      MyModules.Focus();
      MyModules.SelectedIndex = MyModules.SelectedIndex;
      CheckButtons();
    }

    /// <summary>
    /// Copies a stream in 8192-byte chunks until Read returns 0; it neither rewinds the input nor
    /// flushes or closes the output.
    /// </summary>
    public static void CopyStream(System.IO.Stream input, System.IO.Stream output)
    {
      byte[] buffer = new byte[8192];

      int len;
      while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
      {
        output.Write(buffer, 0, len);
      }
    }

    /// <summary>
    /// Export validation callback: errors are shown to the user, warnings are ignored, and
    /// validation does not stop the export.
    /// </summary>
    private static void ValidationExportHandler(Object Sender, System.Xml.Schema.ValidationEventArgs eArgs)
    {
      switch (eArgs.Severity)
      {
        case (System.Xml.Schema.XmlSeverityType.Error):
          {
            System.Windows.MessageBox.Show(eArgs.Message, Translator.GetString("lorvoRaNoah4"), MessageBoxButton.OK, MessageBoxImage.Warning);
          }
          break;
      }
    }

    /// <summary>
    /// Writes the current patient into a blob file. A patient directory, the patient record with
    /// all sessions and actions, and a user section are built as XML and saved under the shared
    /// data folder. The root record and the three sections are then written twice into a temporary
    /// blob in ExportPath, the second time with the offsets gathered in the first. With no backup
    /// name a save dialog copies the blob to the chosen file and true is returned; with a backup
    /// name the blob is copied to ExportPath plus that name and false is returned.
    /// </summary>
    public bool ExportNhax(bool AskForPassword, string ExportPath, string sBackup = "")
    {
      string pw = string.Empty;
      // Yes asks for a password, No exports without one, and Cancel or a cancelled password dialog
      // aborts with false.
      if (AskForPassword)
      {
        MessageBoxResult result = MessageBox.Show(Translator.GetString("AskForNhaxPassword"), Translator.GetString("lorvoRaNoah4"),
                                                  MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
        if (result == MessageBoxResult.Cancel)
          return false;

        if (result == MessageBoxResult.Yes)
        {
          ExportPwDlg pwDlg = new ExportPwDlg(this);
          if (true == pwDlg.ShowDialog())
          {
            pw = pwDlg.Password;
          }
          else
          {
            return false;
          }
        }
      }

      XmlDocument PatientXmlDoc = new XmlDocument();
      XmlDocument PatientDirXmlDoc = new XmlDocument();
      XmlDocument UserXmlDoc = new XmlDocument();

      // All intermediate files live in the shared data folder, whatever ExportPath is.
      string nhaxDocPath = GetGlobalDataPath() + @"NhaxFormat.xsd";
      string PatientXmlKeyDocPath = GetGlobalDataPath() + @"PatientSec.xml";
      string PatientDirXmlKeyDocPath = GetGlobalDataPath() + @"PatientDir.xml";
      string UserXmlKeyDocPath = GetGlobalDataPath() + @"UsrSection.xml";

      // We have to find the oldest date if there are more sessions....
      DateTime DateOfCreation = DateTime.Today;
      // Starting at today means sessions dated in the future never move the date later than today.
      foreach (var Session in BusinessApi.CurrentPatient.Sessions)
      {
        if (Session.CreateDate < DateOfCreation)
          DateOfCreation = Session.CreateDate;
      }

      // The header record starts with zero offsets; the first write pass fills in the values used
      // by the second.
      RootxSection Root;
      Root.MagicNumber = 48057234596338056L;
      Root.PatientDirectoryOffset = 0;
      Root.UserOffset = 0;
      Root.MiscOffset = 0;

      // The directory lists one Patient element, whose attributes Click_Import reads to find the
      // patient record.
      XmlElement PatientsNode = PatientDirXmlDoc.CreateElement("Patients");
      XmlElement PatientNode = PatientDirXmlDoc.CreateElement("Patient");

      PatientDirXmlDoc.AppendChild(PatientDirXmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
      PatientDirXmlDoc.AppendChild(PatientsNode);
      PatientsNode.AppendChild(PatientNode);

      XmlAttribute PatientNoAttr = PatientDirXmlDoc.CreateAttribute("PatientNo");
      PatientNoAttr.Value = BusinessApi.CurrentPatient.Number.ToString();
      PatientNode.Attributes.Append(PatientNoAttr);

      XmlAttribute PatientGUIDAttr = PatientDirXmlDoc.CreateAttribute("PatientGUID");
      PatientGUIDAttr.Value = BusinessApi.CurrentPatient.PatientGUID.ToString();
      PatientNode.Attributes.Append(PatientGUIDAttr);

      XmlAttribute CreateDateAttr = PatientDirXmlDoc.CreateAttribute("CreateDate");
      CreateDateAttr.Value = System.Xml.XmlConvert.ToString(DateOfCreation, "s");
      PatientNode.Attributes.Append(CreateDateAttr);

      XmlAttribute UserInitAttr = PatientDirXmlDoc.CreateAttribute("UserInitials");
      UserInitAttr.Value = BusinessApi.CurrentUser.Initials;
      PatientNode.Attributes.Append(UserInitAttr);
      XmlAttribute FirstNameAttr = PatientDirXmlDoc.CreateAttribute("FirstName");
      FirstNameAttr.Value = BusinessApi.CurrentPatient.FirstName;
      PatientNode.Attributes.Append(FirstNameAttr);

      XmlAttribute LastNameAttr = PatientDirXmlDoc.CreateAttribute("LastName");
      LastNameAttr.Value = BusinessApi.CurrentPatient.LastName;
      PatientNode.Attributes.Append(LastNameAttr);

      XmlAttribute GenderAttr = PatientDirXmlDoc.CreateAttribute("Gender");
      GenderAttr.Value = BusinessApi.CurrentPatient.Gender.ToString();
      PatientNode.Attributes.Append(GenderAttr);

      XmlAttribute PatientRecordOffsetAttr = PatientDirXmlDoc.CreateAttribute("PatientRecordOffset");
      // The record offset is written as this fixed value rather than taken from the blob writer.
      PatientRecordOffsetAttr.Value = "40";
      PatientNode.Attributes.Append(PatientRecordOffsetAttr);
      PatientDirXmlDoc.Save(PatientDirXmlKeyDocPath);

      // The embedded schema is written to disk so it can be added to the schema set by path; it is
      // deleted again at the end unless in debug mode.
      var nhaxfile = Assembly.GetExecutingAssembly().GetManifestResourceStream("WpfNoah.Nhax.NhaxFormat.xsd");

      FileStream fileStr = File.Create(nhaxDocPath);
      if (nhaxfile != null) 
      {
        nhaxfile.Seek(0, SeekOrigin.Begin);
        nhaxfile.CopyTo(fileStr);
        fileStr.Close();
      }

      XmlSchemaSet ss = new XmlSchemaSet();
      ss.Add(null, nhaxDocPath);

      PatientNode = PatientXmlDoc.CreateElement("Patient");
      // Attaching the schema set is what lets Validate below check the patient document.
      PatientXmlDoc.Schemas.Add(ss);

      PatientXmlDoc.AppendChild(PatientXmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
      PatientXmlDoc.AppendChild(PatientNode);

      XmlAttribute ActivePatientAttr = PatientXmlDoc.CreateAttribute("ActivePatient");
      ActivePatientAttr.Value = "1";
      PatientNode.Attributes.Append(ActivePatientAttr);
      XmlAttribute PatGUIDAttr = PatientXmlDoc.CreateAttribute("PatientGUID");
      PatGUIDAttr.Value = BusinessApi.CurrentPatient.PatientGUID.ToString();
      PatientNode.Attributes.Append(PatGUIDAttr);

      XmlAttribute PatNoAttr = PatientXmlDoc.CreateAttribute("PatientNo");
      PatNoAttr.Value = BusinessApi.CurrentPatient.Number.ToString();
      PatientNode.Attributes.Append(PatNoAttr);

      XmlAttribute PatCreateDateAttr = PatientXmlDoc.CreateAttribute("CreateDate");
      PatCreateDateAttr.Value = System.Xml.XmlConvert.ToString(DateOfCreation, "s");
      PatientNode.Attributes.Append(PatCreateDateAttr);

      XmlAttribute PatUserInitAttr = PatientXmlDoc.CreateAttribute("UserInitials");
      PatUserInitAttr.Value = BusinessApi.CurrentUser.Initials;
      PatientNode.Attributes.Append(PatUserInitAttr);

      XmlAttribute PatFirstNameAttr = PatientXmlDoc.CreateAttribute("FirstName");
      PatFirstNameAttr.Value = BusinessApi.CurrentPatient.FirstName;
      PatientNode.Attributes.Append(PatFirstNameAttr);

      XmlAttribute PatLastNameAttr = PatientXmlDoc.CreateAttribute("LastName");
      PatLastNameAttr.Value = BusinessApi.CurrentPatient.LastName;
      PatientNode.Attributes.Append(PatLastNameAttr);
      XmlAttribute PatMiddleNameAttr = PatientXmlDoc.CreateAttribute("MiddleName");
      PatMiddleNameAttr.Value = BusinessApi.CurrentPatient.MiddleName;
      PatientNode.Attributes.Append(PatMiddleNameAttr);
      XmlAttribute PatGenderAttr = PatientXmlDoc.CreateAttribute("Gender");
      PatGenderAttr.Value = BusinessApi.CurrentPatient.Gender.ToString();
      PatientNode.Attributes.Append(PatGenderAttr);

      XmlAttribute PatBirthDateAttr = PatientXmlDoc.CreateAttribute("BirthDate");
      // Birth date is written as a date only, while session dates use the "yyyy-MM-dd" pattern too
      // and action dates are written as UTC timestamps.
      PatBirthDateAttr.Value = System.Xml.XmlConvert.ToString(BusinessApi.CurrentPatient.BirthDate, "yyyy-MM-dd");
      PatientNode.Attributes.Append(PatBirthDateAttr);
      XmlAttribute PatSalutationAttr = PatientXmlDoc.CreateAttribute("Salutation");
      PatSalutationAttr.Value = BusinessApi.CurrentPatient.Salutation;
      PatientNode.Attributes.Append(PatSalutationAttr);
      XmlAttribute PatTitleAttr = PatientXmlDoc.CreateAttribute("Title");
      PatTitleAttr.Value = BusinessApi.CurrentPatient.Title;
      PatientNode.Attributes.Append(PatTitleAttr);

      XmlAttribute PatAddress1Attr = PatientXmlDoc.CreateAttribute("Address1");
      PatAddress1Attr.Value = BusinessApi.CurrentPatient.Address1;
      PatientNode.Attributes.Append(PatAddress1Attr);

      XmlAttribute PatAddress2Attr = PatientXmlDoc.CreateAttribute("Address2");
      PatAddress2Attr.Value = BusinessApi.CurrentPatient.Address2;
      PatientNode.Attributes.Append(PatAddress2Attr);
      XmlAttribute PatAddress3Attr = PatientXmlDoc.CreateAttribute("Address3");
      PatAddress3Attr.Value = BusinessApi.CurrentPatient.Address3;
      PatientNode.Attributes.Append(PatAddress3Attr);
      XmlAttribute PatProvinceAttr = PatientXmlDoc.CreateAttribute("Province");
      PatProvinceAttr.Value = BusinessApi.CurrentPatient.Province;
      PatientNode.Attributes.Append(PatProvinceAttr);
      XmlAttribute PatZipAttr = PatientXmlDoc.CreateAttribute("Zip");
      PatZipAttr.Value = BusinessApi.CurrentPatient.ZipCode;
      PatientNode.Attributes.Append(PatZipAttr);
      XmlAttribute PatCityAttr = PatientXmlDoc.CreateAttribute("City");
      PatCityAttr.Value = BusinessApi.CurrentPatient.City;
      PatientNode.Attributes.Append(PatCityAttr);
      XmlAttribute PatCountryAttr = PatientXmlDoc.CreateAttribute("Country");
      PatCountryAttr.Value = BusinessApi.CurrentPatient.Country;
      PatientNode.Attributes.Append(PatCountryAttr);
      XmlAttribute PatHomePhoneAttr = PatientXmlDoc.CreateAttribute("HomePhone");
      PatHomePhoneAttr.Value = BusinessApi.CurrentPatient.HomeTelephone;
      PatientNode.Attributes.Append(PatHomePhoneAttr);
      XmlAttribute PatWorkPhoneAttr = PatientXmlDoc.CreateAttribute("WorkPhone");
      PatWorkPhoneAttr.Value = BusinessApi.CurrentPatient.WorkTelephone;
      PatientNode.Attributes.Append(PatWorkPhoneAttr);
      XmlAttribute PatSSNumberAttr = PatientXmlDoc.CreateAttribute("SSNumber");
      PatSSNumberAttr.Value = BusinessApi.CurrentPatient.SSNumber;
      PatientNode.Attributes.Append(PatSSNumberAttr);
      XmlAttribute PatEMailAttr = PatientXmlDoc.CreateAttribute("EMail");
      PatEMailAttr.Value = BusinessApi.CurrentPatient.EMail;
      PatientNode.Attributes.Append(PatEMailAttr);
      XmlAttribute PatInsurance1Attr = PatientXmlDoc.CreateAttribute("Insurance1");
      PatInsurance1Attr.Value = BusinessApi.CurrentPatient.Insurance1;
      PatientNode.Attributes.Append(PatInsurance1Attr);
      XmlAttribute PatInsurance2Attr = PatientXmlDoc.CreateAttribute("Insurance2");
      PatInsurance2Attr.Value = BusinessApi.CurrentPatient.Insurance2;
      PatientNode.Attributes.Append(PatInsurance2Attr);
      XmlAttribute PatReferralAttr = PatientXmlDoc.CreateAttribute("Referral");
      PatReferralAttr.Value = BusinessApi.CurrentPatient.Referral;
      PatientNode.Attributes.Append(PatReferralAttr);
      XmlAttribute PatPhysicianAttr = PatientXmlDoc.CreateAttribute("Physician");
      PatPhysicianAttr.Value = BusinessApi.CurrentPatient.Physician;
      PatientNode.Attributes.Append(PatPhysicianAttr);
      XmlAttribute PatMobilePhoneAttr = PatientXmlDoc.CreateAttribute("MobilePhone");
      PatMobilePhoneAttr.Value = BusinessApi.CurrentPatient.MobileTelephone;
      PatientNode.Attributes.Append(PatMobilePhoneAttr);
      XmlAttribute PatOther1Attr = PatientXmlDoc.CreateAttribute("Other1");
      PatOther1Attr.Value = BusinessApi.CurrentPatient.Other1;
      PatientNode.Attributes.Append(PatOther1Attr);
      XmlAttribute PatOther2Attr = PatientXmlDoc.CreateAttribute("Other2");
      PatOther2Attr.Value = BusinessApi.CurrentPatient.Other2;
      PatientNode.Attributes.Append(PatOther2Attr);

      XmlAttribute PatRecOffsetAttr = PatientXmlDoc.CreateAttribute("PatientRecordOffset");
      // Inside the patient record itself the offset attribute is written as 0.
      PatRecOffsetAttr.Value = "0";
      PatientNode.Attributes.Append(PatRecOffsetAttr);

      XmlElement SessionsNode = PatientXmlDoc.CreateElement("Sessions");
      PatientNode.AppendChild(SessionsNode);

      foreach (var Session in BusinessApi.CurrentPatient.Sessions)
      {
        XmlElement SessionNode = PatientXmlDoc.CreateElement("Session");
        SessionsNode.AppendChild(SessionNode);
        XmlAttribute SessionAttr = PatientXmlDoc.CreateAttribute("CreateDate");
        SessionAttr.Value = System.Xml.XmlConvert.ToString(Session.CreateDate, "yyyy-MM-dd");
        SessionNode.Attributes.Append(SessionAttr);
        foreach (var Action in Session.Actions)
        {
          XmlElement ActionNode = PatientXmlDoc.CreateElement("Action");
          XmlAttribute ActionAttr = PatientXmlDoc.CreateAttribute("UniqueId");
          ActionAttr.Value = Action.ID.ToString();
          ActionNode.Attributes.Append(ActionAttr);

          XmlAttribute ActionIRIAttr = PatientXmlDoc.CreateAttribute("UserInitials");
          ActionIRIAttr.Value = Action.UserInitials;
          ActionNode.Attributes.Append(ActionIRIAttr);

          XmlAttribute ActionModuleIdATTR = PatientXmlDoc.CreateAttribute("ModuleId");
          ActionModuleIdATTR.Value = Action.ModuleID.ToString();
          ActionNode.Attributes.Append(ActionModuleIdATTR);

          XmlAttribute ActionCreateDateAttr = PatientXmlDoc.CreateAttribute("CreateDate");
          // Utc mode converts the action timestamps to UTC before formatting them.
          ActionCreateDateAttr.Value = System.Xml.XmlConvert.ToString(Action.CreateDate, XmlDateTimeSerializationMode.Utc);
          ActionNode.Attributes.Append(ActionCreateDateAttr);

          XmlAttribute ActionLastModifiedAttr = PatientXmlDoc.CreateAttribute("LastModifiedDate");
          ActionLastModifiedAttr.Value = System.Xml.XmlConvert.ToString(Action.LastModifiedDate, XmlDateTimeSerializationMode.Utc);
          ActionNode.Attributes.Append(ActionLastModifiedAttr);

          XmlAttribute ActionDevTypeCodeAttr = PatientXmlDoc.CreateAttribute("DevTypeCode");
          ActionDevTypeCodeAttr.Value = Action.DeviceType.ToString();
          ActionNode.Attributes.Append(ActionDevTypeCodeAttr);

          XmlAttribute ActionDescriptionAttr = PatientXmlDoc.CreateAttribute("Description");
          ActionDescriptionAttr.Value = Action.Description;
          ActionNode.Attributes.Append(ActionDescriptionAttr);

          XmlAttribute ActionDataTypeCodeAttr = PatientXmlDoc.CreateAttribute("DataTypeCode");
          ActionDataTypeCodeAttr.Value = Action.DataType.Code.ToString();
          ActionNode.Attributes.Append(ActionDataTypeCodeAttr);

          XmlAttribute ActionDataTypeFormatAttr = PatientXmlDoc.CreateAttribute("DataFmtCodeStd");
          ActionDataTypeFormatAttr.Value = Action.DataType.Format.ToString();
          ActionNode.Attributes.Append(ActionDataTypeFormatAttr);

          XmlAttribute ActionDataTypeFormatExtAttr = PatientXmlDoc.CreateAttribute("DataFmtCodePriv");
          ActionDataTypeFormatExtAttr.Value = Action.DataType.FormatExt.ToString();
          ActionNode.Attributes.Append(ActionDataTypeFormatExtAttr);

          XmlAttribute ActionHiddenAttr = PatientXmlDoc.CreateAttribute("Hidden");
          ActionHiddenAttr.Value = System.Xml.XmlConvert.ToString(Action.Hidden);
          ActionNode.Attributes.Append(ActionHiddenAttr);

          XmlAttribute ActionRemovedAttr = PatientXmlDoc.CreateAttribute("Removed");
          ActionRemovedAttr.Value = System.Xml.XmlConvert.ToString(Action.Removed);
          ActionNode.Attributes.Append(ActionRemovedAttr);

          XmlAttribute ActionGroupAttr = PatientXmlDoc.CreateAttribute("ActionGroup");
          ActionGroupAttr.Value = System.Xml.XmlConvert.ToString(Action.ActionGroup, XmlDateTimeSerializationMode.Utc);
          ActionNode.Attributes.Append(ActionGroupAttr);

          XmlAttribute ActionIsArchivedAttr = PatientXmlDoc.CreateAttribute("IsArchived");
          // Every exported action is marked as not archived.
          ActionIsArchivedAttr.Value = "false";
          ActionNode.Attributes.Append(ActionIsArchivedAttr);

          XmlAttribute ActionGuidAttr = PatientXmlDoc.CreateAttribute("ActionGUID");
          ActionGuidAttr.Value = Action.ActionGUID.ToString();
          ActionNode.Attributes.Append(ActionGuidAttr);

          XmlElement PublicData = PatientXmlDoc.CreateElement("PublicData");
          // Data is stored as Base64 text; a null or empty array leaves the element empty instead
          // of omitting it.
          if (null != Action.PublicData && 1 <= Action.PublicData.Length)
            PublicData.AppendChild(PatientXmlDoc.CreateTextNode(Convert.ToBase64String(Action.PublicData)));
          ActionNode.AppendChild(PublicData);

          XmlElement PrivateData = PatientXmlDoc.CreateElement("PrivateData");
          if (null != Action.PrivateData && 1 <= Action.PrivateData.Length)
            PrivateData.AppendChild(PatientXmlDoc.CreateTextNode(Convert.ToBase64String(Action.PrivateData)));
          ActionNode.AppendChild(PrivateData);

          SessionNode.AppendChild(ActionNode);
        }
      }

      // Validation errors are only shown; the document is saved and exported regardless.
      PatientXmlDoc.Validate(ValidationExportHandler);

      PatientXmlDoc.Save(PatientXmlKeyDocPath);

      // User section
      XmlElement USR = UserXmlDoc.CreateElement("Users", "http://www.w3.org/2001/XMLSchema-instance");
      // The user section holds initials, the numeric user ID under the element Name, and the user
      // name.
      XmlElement USER = UserXmlDoc.CreateElement("User");

      UserXmlDoc.AppendChild(UserXmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
      UserXmlDoc.AppendChild(USR);
      USR.AppendChild(USER);
      var uInit = UserXmlDoc.CreateElement("Initials");
      uInit.AppendChild(UserXmlDoc.CreateTextNode(BusinessApi.CurrentUser.Initials));
      USER.AppendChild(uInit);
      var uId = UserXmlDoc.CreateElement("Name");
      uId.AppendChild(UserXmlDoc.CreateTextNode(BusinessApi.CurrentUser.UserID.ToString()));
      USER.AppendChild(uId);
      var uName = UserXmlDoc.CreateElement("UserName");
      uName.AppendChild(UserXmlDoc.CreateTextNode(BusinessApi.CurrentUser.Name));
      USER.AppendChild(uName);

      UserXmlDoc.Save(UserXmlKeyDocPath);

      // The temporary blob lives in ExportPath and is left there after the copy below.
      var BlobWriter = new BlobWriter(ExportPath + @"MyN4Data.tmp");
      BlobWriter.WriteBlob(Nha_utils.RawSerialize(Root), 513, false, pw);

      // The values returned for the patient and user sections are stored in UserOffset and
      // PatientDirectoryOffset of the header.
      Root.UserOffset = Root.UserOffset + BlobWriter.WriteBlob(File.ReadAllBytes(PatientXmlKeyDocPath), 0, true, pw);
      Root.PatientDirectoryOffset = Root.PatientDirectoryOffset + BlobWriter.WriteBlob(File.ReadAllBytes(UserXmlKeyDocPath), 0, true, pw);
      BlobWriter.WriteBlob(File.ReadAllBytes(PatientDirXmlKeyDocPath), 0, true, pw);
      BlobWriter.Dispose();

      // The first pass only served to gather the offsets; the file is recreated so the header
      // written first carries them.
      File.Delete(ExportPath + @"MyN4Data.tmp");
      BlobWriter = new BlobWriter(ExportPath + @"MyN4Data.tmp");
      BlobWriter.WriteBlob(Nha_utils.RawSerialize(Root), 513, false, pw);
      BlobWriter.WriteBlob(File.ReadAllBytes(PatientXmlKeyDocPath), 0, true, pw);
      BlobWriter.WriteBlob(File.ReadAllBytes(UserXmlKeyDocPath), 0, true, pw);
      BlobWriter.WriteBlob(File.ReadAllBytes(PatientDirXmlKeyDocPath), 0, true, pw);
      BlobWriter.Dispose();

      // In debug mode the intermediate XML and schema files are kept on disk.
      if (!App.IsDebugMode())
      {
        File.Delete(nhaxDocPath);
        File.Delete(PatientDirXmlKeyDocPath);
        File.Delete(PatientXmlKeyDocPath);
        File.Delete(UserXmlKeyDocPath);
      }

      // An empty or null backup name means a user export with a save dialog; the timed backup and
      // the pre-import backup pass a name.
      if (string.IsNullOrEmpty(sBackup))
      {
        SaveFileDialog dlg = null;
        dlg = new Microsoft.Win32.SaveFileDialog();
        // The extension tells the importer whether to ask for a password: .enhax when a password
        // was given, .nhax otherwise.
        if (string.IsNullOrEmpty(pw))
        {
          dlg.DefaultExt = ".nhax";
          dlg.Filter = "Noah (.nhax)|*.nhax";
          dlg.FileName = "MyData.nhax";
        }
        else
        {
          dlg.DefaultExt = ".enhax";
          dlg.Filter = "Noah (.enhax)|*.enhax";
          dlg.FileName = "MyData.enhax";
        }

        dlg.InitialDirectory = Path.GetDirectoryName(ExportPath);
        if (dlg.ShowDialog() == true)
        {
          // The copy overwrites an existing file of the chosen name.
          File.Copy(ExportPath + @"MyN4Data.tmp", dlg.FileName, true);
          return true;
        }
      }
      else
      {
        File.Copy(ExportPath + @"MyN4Data.tmp", ExportPath + sBackup, true);
      }

      // A cancelled save dialog and every backup export return false.
      return false;
    }

    #region NoahTreeView
    /// <summary>
    /// On a right press in the tree it expands and selects the item under the text, then attaches a
    /// fresh context menu with a Delete entry. Selecting the item first lets the tree's selection
    /// handler set Action4Selected before Delete is clicked.
    /// </summary>
    private void TextBlock_PreviewMouseRightButtonDown(object Sender, MouseButtonEventArgs e)
    {

      TreeViewItem item = GetTreeViewItemClicked((FrameworkElement)e.OriginalSource, MySessions);
      if (null == item)
        return;

      if (item.HasItems)
      {
        if (false == item.IsExpanded)
          item.IsExpanded = true;
      }

      // Selecting raises SelectedItemChanged, which sets the field the Delete handler reads.
      item.IsSelected = true;
      if (Sender is TextBlock)
      {
        // A new menu is built on each right press and replaces the text block's previous context
        // menu.
        var Menu = new MenuItem();
        Menu.Header = Translator.GetString("Delete");
        Menu.Click += new RoutedEventHandler(this.ContextMenuItem_Delete_Click);

        var MenuRoutedEvent = new ContextMenu();
        MenuRoutedEvent.Items.Add(Menu);
        (Sender as TextBlock).ContextMenu = MenuRoutedEvent;
      }
    }

    /// <summary>
    /// Searches a tree recursively for the container whose DataContext is the given item.
    /// Containers along the way are expanded and their item panels forced into existence so child
    /// containers can be generated; branches that do not contain the item are collapsed again. On a
    /// match the 1-based index at each level is inserted at the front of Path, giving the indices
    /// from the top of the tree down to the item.
    /// </summary>
    TreeViewItem GetTreeViewItem(ItemsControl container, object item, List<int> Path)
    {
      if (null != container)
      {
        // Reference comparison: only the very object given is found, not an equal copy.
        if (container.DataContext == item)
        {
          return container as TreeViewItem;
        }

        // Child containers are generated only for expanded items, so the item is opened before its
        // children are searched.
        if (container is TreeViewItem && !((TreeViewItem)container).IsExpanded)
        {
          container.SetValue(System.Windows.Controls.TreeViewItem.IsExpandedProperty, true);
        }

        // Try to generate the ItemsPresenter and the ItemsPanel.
        // by calling ApplyTemplate.  Note that in the
        // virtualizing case even if the item is marked
        // expanded we still need to do this step in order to
        // regenerate the visuals because they may have been virtualized away.

        container.ApplyTemplate();
        ItemsPresenter itemsPresenter =
            (ItemsPresenter)container.Template.FindName("ItemsHost", container);
        if (null != itemsPresenter)
        {
          itemsPresenter.ApplyTemplate();
        }
        else
        {
          // The Tree template has not named the ItemsPresenter,
          // so walk the descendents and find the child.
          itemsPresenter = FindVisualChild<ItemsPresenter>(container);
          if (null == itemsPresenter)
          {
            container.UpdateLayout();

            itemsPresenter = FindVisualChild<ItemsPresenter>(container);
          }
        }

        // The items host panel is the first visual child of the presenter.
        Panel itemsHostPanel = (Panel)System.Windows.Media.VisualTreeHelper.GetChild(itemsPresenter, 0);


        // Ensure that the generator for this panel has been created.
        #pragma warning disable 168
        UIElementCollection children = itemsHostPanel.Children;

        // The direct index-based scroll is available only when the tree uses
        // MyVirtualizingStackPanel; other panels take the branch that scrolls each container.
        MyVirtualizingStackPanel virtualizingPanel = itemsHostPanel as MyVirtualizingStackPanel;

        // The count is taken once before the loop, from the container's current items.
        for (int i = 0, count = container.Items.Count; i < count; i++)
        {
          TreeViewItem subContainer;
          if (null != virtualizingPanel)
          {
            // Bring the item into view so
            // that the container will be generated.
            virtualizingPanel.BringIntoView(i);

            subContainer =
                (TreeViewItem)container.ItemContainerGenerator.
                ContainerFromIndex(i);
          }
          else
          {
            subContainer =
                (TreeViewItem)container.ItemContainerGenerator.
                ContainerFromIndex(i);

            // Bring the item into view to maintain the
            // same behavior as with a virtualizing panel.
            subContainer.BringIntoView();
          }

          // A container that has not been generated is skipped, and its subtree is not searched.
          if (null != subContainer)
          {
            // Search the next level for the object.
            TreeViewItem resultContainer = GetTreeViewItem(subContainer, item, Path);
            if (null != resultContainer)
            {
              // Inserting at the front while the recursion unwinds puts the outermost index first.
              if (null != Path)
                Path.Insert(0, i + 1);
              return resultContainer;
            }
            else
            {
              // Collapsing keeps only the path to the match open after the search.
              subContainer.IsExpanded = false;
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Depth-first search over the visual children: each child is tested before its own
    /// descendants, and the first match of type T is returned, or null.
    /// </summary>
    T FindVisualChild<T>(System.Windows.Media.Visual visual) where T : System.Windows.Media.Visual
    {
      for(int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(visual); ++i)
      { 
        System.Windows.Media.Visual child = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(visual, i);
        if (null != child)
        {
          T correctlyTyped = child as T;
          if (correctlyTyped != null)
          {
            return correctlyTyped;
          }

          T descendent = FindVisualChild<T>(child);
          if (descendent != null)
          {
            return descendent;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Shared BusinessAPI instance taken from the App object in the constructor; most methods
    /// assume it is set.
    /// </summary>
    public BusinessAPI BusinessApi;
    /// <summary>
    /// Configuration read from the common application data folder in the constructor.
    /// </summary>
    private NoahAppCfg NoahAppCfgData;
    /// <summary>
    /// Created by GetNoahData when a backup period is set and disposed in NoahWindow_Closed under
    /// the same condition.
    /// </summary>
    private System.Threading.Timer BackupTimer = null;
    /// <summary>
    /// Serializes user export, import, ImportData and the timed backup, which all write the same
    /// intermediate files.
    /// </summary>
    private readonly object ExportLock = new object();


    /// <summary>
    /// Panel type that GetTreeViewItem looks for to scroll a virtualized index into view so its
    /// container is generated.
    /// </summary>
    public class MyVirtualizingStackPanel : System.Windows.Controls.VirtualizingStackPanel
    {
      /// <summary>
      /// Publically expose BringIndexIntoView.
      /// </summary>
      public void BringIntoView(int index)
      {
        this.BringIndexIntoView(index);
      }
    }
    #endregion NoahTreeView

  }
}
