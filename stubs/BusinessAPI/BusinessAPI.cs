// Stand-in for HIMSA Noah 4 BusinessAPI (assembly BusinessAPI), the Noah host that starts the lorvoRa Noah apps
// (WpfNoah, WpfUser, WpfCard). Noah itself can't be had: this plain stand-in holds, in this process's memory, one
// user and one patient (the IDs the business system's IBSCallBack names at Initialize) with their sessions and
// actions, the modules, Noah Mobile data and app permissions, and answers the lorvoRa Noah database plug-in's
// commands (MyNoahCommand) that the apps send through HandleNoahDataWrapper.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Win32;

[assembly: AssemblyVersion("2.0.0.0")]

namespace Himsa.Noah.BusinessAPI
{
    public enum NoahAppType { NoahProfessional, Pacs, External, BusinessSystem, UserManger, PatientManger }

    /// <summary>Implemented by the business system: the host asks it which user logs in and which patient is chosen.</summary>
    public interface IBSCallBack
    {
        bool GetPatientIDsByInfo(object PatientInfo, out int[] PatientID);
        bool Login(out int UserID);
        bool SetPatientIDByInfo(int[] PatientIDs, out int PatientID);
    }

    public interface IBusinessAPIEventArg
    {
        BusinessAPI.NOAHEventType EventType { get; }
        int SessionId { get; }
        int ActionId { get; }
    }

    public delegate void BusinessAPIEventDelegate(IBusinessAPIEventArg arg);

    /// <summary>What the stand-in host holds for this process.</summary>
    internal static class Host
    {
        internal static readonly object Lock = new object();
        internal static int UserId, PatientId, LastId;
        internal static Patient PatientRecord;
        internal static User CurrentUser;
        internal static Patient CurrentPatient;
        internal static readonly Modules Modules = new Modules();
        internal static MobileConfig MobileCnf = new MobileConfig();
        internal static DataProcessingAgreement Agreement;
        internal static readonly List<string> HostNames = new List<string>();
        internal static readonly List<AppPermission> AppPermissions = new List<AppPermission>();
        internal static readonly List<MobileApp> MobileApps = new List<MobileApp>();
        internal static readonly Manufacturers Manufacturers = new Manufacturers();
        internal static readonly Dictionary<int, int[]> MobileAppPermissions = new Dictionary<int, int[]>();
        internal static readonly Dictionary<int, byte[]> LorvoRaActionData = new Dictionary<int, byte[]>();
        internal static readonly List<string[]> RegisteredApps = new List<string[]>();
    }

    public class BusinessAPI
    {
        public enum NOAHEventType { ShutDown, AppExit, ActionContentChanged, SessionWasReplaced, NOAH_BUSNESS_API_EVENT_ACTION_HIDDEN }

        private class EventArg : IBusinessAPIEventArg
        {
            public NOAHEventType EventType { get; set; }
            public int SessionId { get; set; }
            public int ActionId { get; set; }
        }

        public event BusinessAPIEventDelegate BusinessAPIEvent;

        public bool FastViewsEnabled { get; set; }
        public bool EditOldActionsAllowed { get; set; }
        public int LanguageID { get; set; }
        private bool ModulesMaySetPatient = true;

        /// <summary>Connects the app: the host logs in the user its callback names and learns the patient it works with.</summary>
        public void Initialize(string host, int? defaultBackupPeriod, IBSCallBack callBack, NoahAppType appType)
        {
            int userId = 0, patientId = 0;
            bool loggedIn = callBack != null && callBack.Login(out userId);
            if (callBack != null)
                callBack.SetPatientIDByInfo(new int[0], out patientId);
            lock (Host.Lock)
            {
                Host.UserId = userId;
                if (loggedIn)
                    Host.CurrentUser = new User { UserID = userId };
                if (Host.PatientRecord == null || Host.PatientRecord.Id != patientId)
                    Host.PatientRecord = new Patient { Id = patientId, Number = patientId };
            }
        }

        public void ModulesCanSetPatient(bool canSet) { ModulesMaySetPatient = canSet; }

        public User CurrentUser { get { return Host.CurrentUser; } }
        public Patient CurrentPatient { get { return Host.CurrentPatient; } }
        public Session CurrentSession { get { return Host.CurrentPatient?.Sessions.LastOrDefault(); } }
        public User GetCurrentUser() { return Host.CurrentUser; }

        /// <summary>Logs the host's one user in under the given name; result 0 on success.</summary>
        public bool ValidateLogin(string user, string password, out int result)
        {
            // The password is ignored in this stub, whereas Noah checks it against the user's
            // stored credentials.
            result = string.IsNullOrEmpty(user) ? 1 : 0;
            if (result != 0)
                return false;
            Host.CurrentUser = new User { UserID = Host.UserId, Name = user, Initials = user.Substring(0, Math.Min(3, user.Length)).ToUpperInvariant() };
            return true;
        }

        public bool SetCurrentPatientID(int id, out int result) { return SetCurrentPatientIDEx(id, out result); }

        /// <summary>Opens the host's patient with this ID (0 closes the patient); result 0 on success.</summary>
        public bool SetCurrentPatientIDEx(int id, out int result)
        {
            result = 0;
            // This stub can open only the one patient record it holds, whereas Noah opens any
            // patient in its database.
            if (id == 0)
                Host.CurrentPatient = null;
            else if (Host.CurrentUser != null && Host.PatientRecord != null && Host.PatientRecord.Id == id)
                Host.CurrentPatient = Host.PatientRecord;
            else
                result = 1;
            return result == 0;
        }

        public void LogoffCurrentUserID()
        {
            Host.CurrentPatient = null;
            Host.CurrentUser = null;
            Raise(NOAHEventType.AppExit, 0, 0);
        }

        /// <summary>Noah's data-format converter can't be had: the data come back unconverted.</summary>
        public byte[] ConvertPublicData(short dataType, short fromFormat, short toFormat, byte[] data) { return data; }

        public Modules Modules { get { return Host.Modules; } }
        public LicenseInfo LicenseInfo { get { return new LicenseInfo(); } }

        public Provision ProvisionCreate()
        {
            var c = Host.MobileCnf;
            return new Provision { MobileCnf = new MobileConfig { HostName = c.HostName, EMail = c.EMail, ProxyHost = c.ProxyHost, ProxyPort = c.ProxyPort,
                InternetEnabled = c.InternetEnabled, LANEnabled = c.LANEnabled, UseProxy = c.UseProxy, DefaultAccessLevel = c.DefaultAccessLevel, GeoLocation = c.GeoLocation } };
        }

        public IEnumerable<string> GetNamesForRemoteHost() { lock (Host.Lock) return Host.HostNames.ToArray(); }
        public bool IsHostNameAvailable(string alias) { lock (Host.Lock) return !Host.HostNames.Contains(alias, StringComparer.OrdinalIgnoreCase); }
        public void DeleteNameForRemoteHost(string alias) { lock (Host.Lock) Host.HostNames.RemoveAll(n => string.Equals(n, alias, StringComparison.OrdinalIgnoreCase)); }

        /// <summary>The names this installation holds, for a well-formed ownership key; null when there are none.</summary>
        public IEnumerable<string> ClaimRemoteHostNames(string ownershipKey)
        {
            Guid key;
            lock (Host.Lock)
                return Guid.TryParse(ownershipKey, out key) && Host.HostNames.Count > 0 ? Host.HostNames.ToArray() : null;
        }

        public Manufacturers Manufactures { get { return Host.Manufacturers; } }
        public AppPermission[] GetAppPermissions() { return Host.AppPermissions.ToArray(); }
        public int[] ConvertAppPermissionsToPermissionIDs(AppPermission[] permissions) { return (permissions ?? new AppPermission[0]).Select(p => p.PermissionID).ToArray(); }
        public IEnumerable<MobileApp> MobileApps { get { return Host.MobileApps; } }

        public int[] GetMobileAppPermissions(int moduleId)
        {
            int[] ids;
            lock (Host.Lock)
                return Host.MobileAppPermissions.TryGetValue(moduleId, out ids) ? ids : new int[0];
        }

        public void PutMobileAppPermissions(int moduleId, int[] permissionIds) { lock (Host.Lock) Host.MobileAppPermissions[moduleId] = permissionIds; }

        /// <summary>Registers a Noah app (business system, user or patient manager) with the host.</summary>
        public static void RegisterNoahApp(string manufacturer, string name, NoahAppType type, string exePath, string workingDirectory, string arguments, bool visible, bool autoStart)
        {
            lock (Host.Lock)
            {
                Host.RegisteredApps.RemoveAll(a => a[0] == manufacturer && a[1] == name);
                Host.RegisteredApps.Add(new[] { manufacturer, name, type.ToString(), exePath, workingDirectory, arguments });
            }
        }

        /// <summary>There is no Noah 3 installation beside the stand-in: nothing to migrate.</summary>
        public static void MigrateNoah3ClientSettings() { }

        /// <summary>
        /// Hands a lorvoRa command (a MyNoahCommand: Command, Data, PubData) to the lorvoRa Noah database plug-in and
        /// puts its answer in Data. The command is read by member name, as the plug-in's type lives in the app.
        /// </summary>
        public void HandleNoahDataWrapper(ref object command)
        {
            string name = Convert.ToString(Member(command, "Command"));
            object data = Member(command, "Data");
            switch (name)
            {
                case "NOAH_USER_REQUEST_GET_UI_LANG":
                    Member(command, "Data", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
                    break;
                case "NOAH_USER_REQUEST_GET_PATHNAME":
                    Member(command, "Data", Registry.GetValue(@"HKEY_CURRENT_USER\Software\GARSAVIK\Config\", "GlobDataPath", "") as string);
                    break;
                case "NOAH_USER_REQUEST_GET_PLUGINPATH":
                    Member(command, "Data", Registry.GetValue(@"HKEY_CURRENT_USER\Software\GARSAVIK\Config\", "ExePath", "") as string);
                    break;
                case "NOAH_USER_REQUEST_GET_PROG_DATA":
                    string progData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GARSAVIK", "Noah") + Path.DirectorySeparatorChar;
                    Directory.CreateDirectory(progData);
                    Member(command, "Data", progData);
                    break;
                case "NOAH_USER_REQUEST_GET_EMPLOTEE_NO":
                case "NOAH_USER_REQUEST_GET_USER_ID":
                    Member(command, "Data", Host.UserId);
                    break;
                case "NOAH_USER_REQUEST_GET_PATIENT_ID":
                    Member(command, "Data", Host.PatientRecord?.Id ?? 0);
                    break;
                case "NOAH_USER_REQUEST_UPDATE_ACTION":
                case "NOAH_USER_REQUEST_IMPORT_NHAXFILE_ON_CREATE_DB":
                    lock (Host.Lock)
                        Host.LorvoRaActionData[(int)data] = (byte[])Member(command, "PubData");
                    break;
                case "NOAH_USER_REQUEST_DELETE_ACTION":
                    foreach (var session in Host.PatientRecord?.Sessions ?? new Sessions())
                        foreach (var action in session.Actions.Where(a => a.ID == (int)data))
                        {
                            action.Removed = true;
                            Raise(NOAHEventType.NOAH_BUSNESS_API_EVENT_ACTION_HIDDEN, session.ID, action.ID);
                        }
                    break;
                case "NOAH_USER_REQUEST_IMPORT_NHAX_FILE":
                    ImportPatientFile((string)data);
                    break;
                case "NOAH_USER_REQUEST_DELETE_TMPFILE":
                    File.Delete("$noahimport(nhax).xml");
                    break;
                case "NOAH_USER_REQUEST_LOGIN_OUT":
                    break;
                default:
                    throw new ArgumentException("Unknown command: " + name);
            }
        }

        /// <summary>Adds the sessions and actions of an NHAX patient record (Patient/Sessions/Session/Action) to the current patient.</summary>
        private static void ImportPatientFile(string file)
        {
            var patient = Host.CurrentPatient;
            if (patient == null)
                throw new InvalidOperationException("No patient is open.");
            var sessions = XDocument.Load(file).Root.Element("Sessions");
            if (sessions == null)
                return;
            lock (Host.Lock)
            {
                foreach (var s in sessions.Elements("Session"))
                {
                    var session = new Session { ID = ++Host.LastId, CreateDate = (DateTime?)s.Attribute("CreateDate") ?? DateTime.Today };
                    foreach (var a in s.Elements("Action"))
                    {
                        session.Actions.Add(new Action
                        {
                            ID = ++Host.LastId,
                            UserInitials = (string)a.Attribute("UserInitials"),
                            ModuleID = (int?)a.Attribute("ModuleId") ?? 0,
                            CreateDate = (DateTime?)a.Attribute("CreateDate") ?? DateTime.Now,
                            LastModifiedDate = (DateTime?)a.Attribute("LastModifiedDate") ?? DateTime.Now,
                            ActionGroup = (DateTime?)a.Attribute("ActionGroup") ?? DateTime.Now,
                            DeviceType = (int?)a.Attribute("DevTypeCode") ?? 0,
                            Description = (string)a.Attribute("Description"),
                            DataType = new Himsa.Noah.Common.DataType { Code = (int?)a.Attribute("DataTypeCode") ?? 0, Format = (int?)a.Attribute("DataFmtCodeStd") ?? 0, FormatExt = (int?)a.Attribute("DataFmtCodePriv") ?? 0 },
                            Hidden = (bool?)a.Attribute("Hidden") ?? false,
                            Removed = (bool?)a.Attribute("Removed") ?? false,
                            ActionGUID = (Guid?)a.Attribute("ActionGUID") ?? Guid.NewGuid(),
                            PublicData = Convert.FromBase64String((string)a.Element("PublicData") ?? ""),
                            PrivateData = Convert.FromBase64String((string)a.Element("PrivateData") ?? ""),
                        });
                    }
                    patient.Sessions.Add(session);
                }
                patient.SessionCount = patient.Sessions.Count;
            }
        }

        private static object Member(object target, string name, object value = null)
        {
            var type = target.GetType();
            var field = type.GetField(name);
            var property = type.GetProperty(name);
            if (value != null)
            {
                if (field != null) field.SetValue(target, value); else property.SetValue(target, value);
                return value;
            }
            return field != null ? field.GetValue(target) : property?.GetValue(target);
        }

        private void Raise(NOAHEventType type, int sessionId, int actionId)
        {
            BusinessAPIEvent?.Invoke(new EventArg { EventType = type, SessionId = sessionId, ActionId = actionId });
        }
    }
}
