/*
 * Installs or refreshes a zipped package in the Noah folder, with the first command-line argument
 * choosing what happens. At startup it reads the GARSAVIK paths from the current user's registry,
 * normalizes the installed Noah version, and then handles one of three arguments. With -r or -i it
 * either sets a flag for an elevated process or relaunches itself elevated with the same argument.
 * With -u it compares the timestamps of the .fix package in the program folder and in the Noah
 * folder, stages and unzips the package, checks melretix in the GAC, and sets MyExitCode. Shared
 * state lives in static fields, so CheckNoahVersion must fill sNoahVersion before CanUpgrade and
 * UnzipPackage read it. App_Exit hands MyExitCode back as the process exit code.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Reflection;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows;

using Microsoft.Win32;

using lorvoRa.welritra.Noah;
using lorvoRa.bradelor;
using lorvoRa.wellatra;

namespace NoahCtrl {
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application {

		/// <summary>
		/// Each row pairs a display name with a version code. The code uses two-digit parts and a
		/// four-digit build, which is the format CheckNoahVersion produces, and InstallPackage
		/// passes it to UnzipPackage as the folder to extract. Row 0 holds "-" in both columns, so
		/// index 0 maps to "-".
		/// </summary>
		internal static string[][] NoahVersions = new string[][]
		{
			new string[] { "-", "-"},
			new string[] { "Noah 4.10.1.4587", "04.10.01.4587" },
			new string[] { "Noah 4.13.0.5404", "04.13.00.5404" },
			new string[] { "Noah 4.15.1.6210", "04.15.01.6210" },
			new string[] { "Noah 4.16.1.6642", "04.16.01.6642" }
		};

		/// <summary>
		/// Linear lookup from display name to code, for example "Noah 4.13.0.5404" gives
		/// "04.13.00.5404". Only an exact string match counts, and an unknown name returns "".
		/// </summary>
		internal static string GetCodeName(string sName) {
			foreach ( string[] name in NoahVersions ) {
				if ( sName == name[0] ) {
					return name[1];
				}
			}
			return "";
		}

		/// <summary>
		/// Reverse of GetCodeName: a code such as "04.15.01.6210" gives "Noah 4.15.1.6210", and an
		/// unknown code returns "".
		/// </summary>
		internal static string GetNickName(string sCode) {
			foreach ( string[] name in NoahVersions ) {
				if ( sCode == name[1] ) {
					return name[0];
				}
			}
			return "";
		}


		/// <summary>
		/// Event log object for the "lorvoRa Noah" log on the local machine ("."), with source
		/// "lorvoRa". The methods in this class write their own entries through
		/// lorvoRa.bradelor.EventLog instead.
		/// </summary>
		public static System.Diagnostics.EventLog NoahLog = new System.Diagnostics.EventLog("lorvoRa Noah", ".", "lorvoRa");

		internal static bool bRunAsAdmin = false;

		internal static string sGARSAVIKVers;

		/// <summary>
		/// Folder paths filled by App_Startup. They are joined with file names by plain
		/// concatenation, so each one is expected to end in a backslash. sNOldPath keeps the
		/// NoahPath registry value from before App_Startup overwrites it.
		/// </summary>
		internal static string sDataPath, sProgPath, sNoahPath, sInstPath, sNOldPath, HimsaPath, sDownPath, sTestPath, sCAppPath, sWorkPath;
		internal static string sNoahVersion;

		/// <summary>
		/// Stays null unless the GARSAVIK Version registry value was present. A null here skips all
		/// three argument branches in App_Startup.
		/// </summary>
		private string[] VersionIDs;

		/// <summary>
		/// Starts at 0 and is returned by App_Exit as the process exit code. A value of 1 means
		/// work was flagged for this process.
		/// </summary>
		internal static int MyExitCode;
		// MyExitCode values that the window tests by name; App_Startup sets 2 (GAC check failed) and 3 (error) as numbers
		internal enum EExitCode { eNoUpgrade = 0, eNormal = 1, eNormalByMsi = 4 }

		/// <summary>
		/// Outcome flags set by App_Startup for the rest of the app. IsUpdater and WithVCDll come
		/// from a successful -u run, DoInstall and DoRestart from an elevated -i or -r run, and
		/// IsAborted from a failed elevated relaunch.
		/// </summary>
		internal static bool IsUpdater;
		internal static bool WithVCDll;
		internal static bool DoInstall;
		internal static bool IsAborted;
		internal static bool DoRestart;
		internal static bool OnlyVCDll;

		/// <summary>
		/// Both flags can be overridden by the DebugMode and Accelerated app settings. Accelerated
		/// lets -u return early when both package timestamps are equal, unless DebugMode is on.
		/// </summary>
		internal static bool DebugMode;
		internal static bool Accelerated = true;

		/// <summary>
		/// On a 64-bit OS it reads the WOW6432Node branch directly, so the 32-bit key is found
		/// whatever the process bitness. It returns true only for a DWORD value of 1. A value of
		/// another type makes the cast throw, and the exception is logged and treated as false.
		/// </summary>
		internal static bool IsNoah4Installed() {
			object val;
			try {
				if ( !System.Environment.Is64BitOperatingSystem ) {
					val = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Installed", null);
					if( ( val != null ) && (int)val == 1)
						return true;
				}
				else {
					val = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\WOW6432Node\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Installed", null);
					if ( ( val != null ) && (int)val == 1)
						return true;
				}
			}
			catch(Exception exc) {
				lorvoRa.bradelor.EventLog.Error("IsNoah4Installed Error: " + exc.Message);
			}
			return false;
		}

		/// <summary>
		/// Returns the NoahInstallDir string from the matching 32-bit registry branch. It returns
		/// null when the key or value is missing or the value is not a string.
		/// </summary>
		internal static string Noah4InstallDir() {
			string val = null;

			try {
				if ( !System.Environment.Is64BitOperatingSystem ) {
					val = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\HIMSA\\Noah\\Version 4\\", "NoahInstallDir", null) as string;
				}
				if ( System.Environment.Is64BitOperatingSystem ) {
					val = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Wow6432Node\\HIMSA\\Noah\\Version 4\\", "NoahInstallDir", null) as string;
				}
			}
			catch ( Exception exc ) {
				lorvoRa.bradelor.EventLog.Error("Noah4InstallDir Error: " + exc.Message);
			}
			return val;
		}

		/// <summary>
		/// Runs before any App member is used, so the Translator.GetString calls in App_Startup and
		/// CanUpgrade find this assembly's resources.
		/// </summary>
		static App() {
			wellatra.Translator.LocalResourceManager = NoahCtrl.Properties.Resources.ResourceManager;
		}

		/// <summary>
		/// Startup handler that reads config, sets up the environment and paths, and branches on
		/// e.Args[0]. Each branch ends by returning with MyExitCode set: 0 means nothing to do, 1
		/// means work was flagged, 2 means melretix was not found in the GAC, and 3 means an error.
		/// A nonzero exit code from an elevated child is adopted as is.
		/// </summary>
		private void App_Startup(object Sender, StartupEventArgs e) {

			// Convert.ToBoolean accepts only "True" or "False" (any case). Any other text throws
			// here, before any other startup work.
			string dbg = ConfigurationManager.AppSettings["DebugMode"];
			if ( dbg != null ) {
				DebugMode = Convert.ToBoolean(dbg);
			}
			if ( DebugMode ) {
				MessageBox.Show("Do you want to attach a debugger?", "lorvoRa Noah Setup");
			}
			string fst = ConfigurationManager.AppSettings["Accelerated"];
			if ( fst != null ) {
				Accelerated = Convert.ToBoolean(fst);
			}

			// Environment setup from the lorvoRa library runs before Translator.GetString and the
			// IsLorvoRaInstalled check.
			lorvoRa.wellatra.Environment.StartupWithZApp();

			string s = wellatra.Translator.GetString("InstallPath");

			// When lorvoRa is not installed, both paths return without setting any field, so
			// MyExitCode stays 0 whatever the argument.
			if ( !lorvoRa.wellatra.Environment.IsLorvoRaInstalled() ) {
				if ( ( e.Args.Length != 0 ) && ( ( e.Args[0] == "-u" ) || ( e.Args[0] == "-r" ) || ( e.Args[0] == "-i" ) ) ) {
					return;
				}
				// Normal call => abort
				return;
			}

			lorvoRa.wellatra.Environment.Startup(false);

			lorvoRa.bradelor.EventLog.Information(string.Format("Noah version at app start up: {0}", CheckInstalledNoahVersion()));

			HimsaPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
			// GetFolderPath returns a path without a trailing separator, so the leading backslash
			// is added here.
			if (HimsaPath != null)	HimsaPath += "\\HIMSA\\Noah\\";

			sCAppPath = NoahAppCfg.CommonAppDataPath();

			// A missing key or value yields null through "as string". A null ExePath turns
			// sInstPath into the relative path "InstSrc\\", which CreateDirectory then resolves
			// against the current directory.
			try {
				sGARSAVIKVers = Registry.GetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\Config\\", "Version", null) as string;
				sDataPath = Registry.GetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\Config\\", "GlobDataPath", null) as string;
				sProgPath = Registry.GetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\Config\\", "ExePath", null) as string;

				sInstPath = sProgPath + "InstSrc\\";
				if ( !Directory.Exists(sInstPath) )	Directory.CreateDirectory(sInstPath);
				sDownPath = Registry.GetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\Config\\", "InstSrcPath", null) as string;
				sNOldPath = Registry.GetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\Config\\", "NoahPath", null) as string;
				sWorkPath = sProgPath;
			}
			catch ( Exception exc ) {
				lorvoRa.bradelor.EventLog.Error("App_Startup Error: " + exc.Message);
			}

			// The Noah folder sits under the 32-bit Program Files on either OS, matching the
			// 32-bit registry branches read elsewhere.
			if ( !System.Environment.Is64BitOperatingSystem ) {
				sNoahPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
			}
			else {
				sNoahPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86);
			}

			if (sNoahPath != null) {
				sNoahPath += "\\PrineLio\\Noah\\";	// !! hardcoded value !!
				// The freshly built path overwrites the stored NoahPath, which was already read
				// into sNOldPath above.
				Registry.SetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\Config\\", "NoahPath", sNoahPath, RegistryValueKind.String);
			}
			// Must run before the -u branch, because CanUpgrade and UnzipPackage depend on
			// sNoahVersion in normalized form.
			CheckNoahVersion();
			if ( !string.IsNullOrEmpty(sGARSAVIKVers) ) {
				// Text from the first '(' on is dropped. For example "3.1.0 (x)" becomes "3.1.0",
				// and VersionIDs becomes ["3","1","0"].
				sGARSAVIKVers = sGARSAVIKVers.Split('(')[0].Trim();
				VersionIDs = sGARSAVIKVers.Split('.');

				// The Himsa and Noah subfolders are appended only in this branch. Without a
				// version value, sInstPath stays at InstSrc\\ and sDownPath stays unsuffixed.
				sTestPath = sInstPath + "Himsa\\";
				sInstPath = sInstPath + "Noah\\";
				sDownPath = sDownPath + "Noah\\";
				if ( !Directory.Exists(sInstPath) )	Directory.CreateDirectory(sInstPath);
				if ( !Directory.Exists(sDownPath) )	Directory.CreateDirectory(sDownPath);
			}
			// With no argument, or one other than -u, -r or -i, startup ends here with the paths
			// set and MyExitCode left at 0.
			if ( ( e.Args.Length == 0 ) || ( ( e.Args[0] != "-u" ) && ( e.Args[0] != "-r" ) && ( e.Args[0] != "-i" ) ) ) {
				return;
			}
			// Only an elevated process may set DoRestart. Otherwise the same executable is
			// relaunched through the "runas" verb with -r, and this process blocks until the child
			// exits.
			if ( ( VersionIDs != null ) && (e.Args.Length != 0) && ( e.Args[0] == "-r" ) ) {
				if ( IsRunAsAdmin() ) {
					DoRestart = true;
					MyExitCode = 1;
				}
				else if ( !IsRunAsAdmin() ) {
					try {
						ProcessStartInfo procInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().CodeBase, "-r");
						procInfo.Verb = "runas";
						using ( Process proc = Process.Start(procInfo) ) {
							proc.WaitForExit();
							// A zero child exit code leaves MyExitCode at 0. A nonzero one is
							// passed up unchanged.
							if ( proc.ExitCode != 0 ) {
								MyExitCode = proc.ExitCode;
								lorvoRa.bradelor.EventLog.Error("App_Startup StartUpdater Error");
							}
						}
					}
					catch ( Exception exc ) {
						// Failure to start the elevated child, for example when elevation is
						// declined, ends in exit code 3 with IsAborted set.
						lorvoRa.bradelor.EventLog.Error("App_Startup StartUpdater Error: " + exc.Message);
						MessageBox.Show(exc.Message, "lorvoRa Noah");
						IsAborted = true;
						MyExitCode = 3;
					}
				}
				return;
			}
			// Same pattern as -r, but the elevated process sets DoInstall instead of DoRestart.
			if ( ( VersionIDs != null ) && ( e.Args.Length != 0 ) && ( e.Args[0] == "-i" ) ) {
				if ( IsRunAsAdmin() ) {
					DoInstall = true;
					MyExitCode = 1;
				}
				else if ( !IsRunAsAdmin() ) {
					try {
						ProcessStartInfo procInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().CodeBase, "-i");
						procInfo.Verb = "runas";
						using ( Process proc = Process.Start(procInfo) ) {
							proc.WaitForExit();
							if ( proc.ExitCode != 0 ) {
								MyExitCode = proc.ExitCode;
								lorvoRa.bradelor.EventLog.Error("App_Startup StartUpdater: Exit Code " + MyExitCode.ToString());
							}
						}
					}
					catch ( Exception exc ) {
						lorvoRa.bradelor.EventLog.Error("AppStartup StartUpdater: " + exc.Message);
						MessageBox.Show(exc.Message);
						IsAborted = true;
						MyExitCode = 3;
					}
				}
				return;
			}

			// Update path. Each early return with 0 means no update is done: either Noah 4 is
			// absent or its version is too old.
			if ( ( VersionIDs != null ) && ( e.Args.Length != 0 ) && ( e.Args[0] == "-u" ) ) {
				ProxyHelper help = new ProxyHelper();

				if ( !IsNoah4Installed() ) {
					MyExitCode = 0;
					return;
				}

				if ( !CanUpgrade() ) {
					MyExitCode = 0;
					return;
				}

				// These fixed names supply the source .fix and staging .zip names for the three
				// package variants used below.
				var zzfff = GetZipAndFixFiles();

				string zzzip = zzfff.XXZipFile, zzfix = zzfff.XXFixFile;
				string s10fix = zzfff.Ver10FixFile, s10zip = zzfff.Ver10ZipFile;
				string s15fix = zzfff.Ver15FixFile, s15zip = zzfff.Ver15ZipFile;

				// GetTimeStamps can delete the ip10 and ip15 .fix files from the program folder
				// when ipronoar.fix exists. It must run before the staging copies below so that
				// only one variant is seen. A zero tick count means no single variant was found in
				// that folder.
				var ts = GetTimeStamps();
				DateTime dtProg = ts.LastProgWriteTime;
				DateTime dtNoah = ts.LastNoahWriteTime;

				// Accelerated exit: when both folders hold a package with the same last-write
				// time, the Noah copy is taken as current and nothing is touched.
				if ( !DebugMode && Accelerated && ( dtProg.Ticks != 0 ) && ( dtNoah.Ticks != 0 ) && dtProg == dtNoah ) {
					MyExitCode = 0;
					return;
				}

				// Each pair of copies runs only when exactly one of the three .fix files exists in
				// the program folder. It stages that package in sInstPath under both its .fix name
				// and its .zip name; with zero or several .fix files nothing is staged.
				if ( File.Exists( sProgPath + s10fix ) && !File.Exists( sProgPath + s15fix ) && !File.Exists( sProgPath + zzfix ) ) {
					File.Copy( sProgPath + s10fix, sInstPath + s10fix, true );
				}

				if ( File.Exists( sProgPath + s10fix ) && !File.Exists( sProgPath + s15fix ) && !File.Exists( sProgPath + zzfix ) ) {
					File.Copy( sProgPath + s10fix, sInstPath + s10zip, true );
				}

				if ( !File.Exists( sProgPath + s10fix ) && File.Exists( sProgPath + s15fix ) && !File.Exists( sProgPath + zzfix ) ) {
					File.Copy( sProgPath + s15fix, sInstPath + s15fix, true );
				}

				if ( !File.Exists( sProgPath + s10fix ) && File.Exists( sProgPath + s15fix ) && !File.Exists( sProgPath + zzfix ) ) {
					File.Copy( sProgPath + s15fix, sInstPath + s15zip, true );
				}

				if ( !File.Exists( sProgPath + s10fix ) && !File.Exists( sProgPath + s15fix ) && File.Exists( sProgPath + zzfix ) ) {
					File.Copy( sProgPath + zzfix, sInstPath + zzfix, true );
				}

				if ( !File.Exists( sProgPath + s10fix ) && !File.Exists( sProgPath + s15fix ) && File.Exists( sProgPath + zzfix ) ) {
					File.Copy( sProgPath + zzfix, sInstPath + zzzip, true );
				}

				lorvoRa.bradelor.Mailslot.Debug("Unzip Package...");
				// Returns true when the unzipped melretix.dll has the same version as the one
				// already in the Noah folder. It also removes the extracted files from sInstPath
				// in that case.
				bool HasInstallationError = CheckAndUnzipZip( zzfix, zzzip, s10fix, s10zip, s15fix, s15zip );

				// A non-elevated process whose timestamps differ exits with 0 without relaunching
				// when the melretix versions already match.
				if ( dtProg != dtNoah && !IsRunAsAdmin() && HasInstallationError ) {
					MyExitCode = 0;
					return;
				}

				// Otherwise the non-elevated process relaunches itself elevated with -u and waits.
				// A nonzero child code is returned at once.
				if ( dtProg != dtNoah && !IsRunAsAdmin() && !HasInstallationError ) {
					try {
						ProcessStartInfo procInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().CodeBase, "-u");
						procInfo.Verb = "runas";
						using ( Process proc = Process.Start(procInfo) ) {
							proc.WaitForExit();
							if ( proc.ExitCode != 0 ) {
								MyExitCode = proc.ExitCode;
								lorvoRa.bradelor.EventLog.Error("App_Startup StartUpdater Error ");
								return;
							}
						}
					}
					catch ( Exception exc ) {
						lorvoRa.bradelor.EventLog.Error("App_Startup StartUpdater Error: " + exc.Message);
						MessageBox.Show(exc.Message);
						MyExitCode = 3;
						return;
					}
				}

				// Elevated update: the sole .fix package is copied into the Noah folder, keeping
				// its timestamp for the next comparison, and into the staging folder as a zip. It
				// is then extracted there.
				if ( ( dtProg != dtNoah ) && IsRunAsAdmin() ) {
					if ( !Directory.Exists(sNoahPath) )
						Directory.CreateDirectory(sNoahPath);

					if ( File.Exists( sProgPath + s10fix ) && !File.Exists( sProgPath + s15fix ) && !File.Exists( sProgPath + zzfix ) ) {
						File.Copy( sProgPath + s10fix, sNoahPath + s10fix, true );
						File.Copy(sProgPath + s10fix, sInstPath + s10zip, true );
						if ( UnzipPackage(sNoahVersion, sInstPath + s10zip) ) {
							File.Delete( sInstPath + s10zip );
							// After extraction, melretix must be present in the GAC. If it is, a
							// missing VC runtime sets WithVCDll and the run ends with 1; otherwise
							// the run ends with 2.
							if ( CheckGAC(false) ) {
								if ( !CheckRuneTimeIsInstalled() ) WithVCDll = true;
								IsUpdater = true;
								MyExitCode = 1;		// Keine Fensteranzeige -> kein Noah beenden!!
							}
							else MyExitCode = 2;
						}
						else {
							File.Delete(sInstPath + s10zip);
							// The staged zip is removed on either branch, so a later CanUpgrade
							// does not find it.
							MyExitCode = 3;
						}
					}
					else if ( !File.Exists( sProgPath + s10fix ) && File.Exists( sProgPath + s15fix ) && !File.Exists( sProgPath + zzfix ) ) {
						File.Copy( sProgPath + s15fix, sNoahPath + s15fix, true );
						File.Copy( sProgPath + s15fix, sInstPath + s15zip, true );
						if ( UnzipPackage(sNoahVersion, sInstPath + s15zip) ) {
							File.Delete(sInstPath + s15zip);
							if ( CheckGAC(false) ) {
								if ( !CheckRuneTimeIsInstalled() ) WithVCDll = true;
								IsUpdater = true;
								MyExitCode = 1;		// Keine Fensteranzeige -> kein Noah beenden!!
							}
							else MyExitCode = 2;
						}
						else {
							File.Delete(sInstPath + s15zip);
							MyExitCode = 3;
						}
					}
					else if ( !File.Exists( sProgPath + s10fix ) && !File.Exists( sProgPath + s15fix ) && File.Exists( sProgPath + zzfix ) ) {
						File.Copy( sProgPath + zzfix, sNoahPath + zzfix, true );
						File.Copy( sProgPath + zzfix, sInstPath + zzzip, true );
						if ( UnzipPackage(sNoahVersion, sInstPath + zzzip) ) {
							File.Delete(sInstPath + zzzip);
							if ( CheckGAC(false) ) {
								if ( !CheckRuneTimeIsInstalled() ) WithVCDll = true;
								IsUpdater = true;
								MyExitCode = 1;		// Keine Fensteranzeige -> kein Noah beenden!!
							}
							else MyExitCode = 2;
						}
						else {
							File.Delete(sInstPath + zzzip);
							MyExitCode = 3;
						}
					}
					else MyExitCode = 3;
				}
				else if ( dtProg == dtNoah ) {
					// Equal timestamps, including both being zero, lead only to a GAC check: 0
					// when melretix is registered, 2 when it is not.
					if ( CheckGAC(false) )
						MyExitCode = 0;
					else MyExitCode = 2;
				}
				else MyExitCode = 3;
			}
		}

		/// <summary>
		/// Logs the Noah version again so it can be compared with the value logged at startup. It
		/// then returns MyExitCode as the process exit code and cleans up the lorvoRa environment.
		/// </summary>
		private void App_Exit(object Sender, ExitEventArgs e)
		{
			lorvoRa.bradelor.EventLog.Information(string.Format("Noah version at app exit: {0}", CheckInstalledNoahVersion()));

			e.ApplicationExitCode = MyExitCode;

			bool RunAsAdmin = IsRunAsAdmin();

			lorvoRa.wellatra.Environment.Cleanup();
		}

		/// <summary>
		/// Rejects Noah versions below 4.4 and 4.4 builds below 2280, each time with a message box
		/// on the default desktop. For example "04.04.00.2100" gives 4, 4, 0, 2100, and 2100 &lt;
		/// 2280, so it is rejected. An empty version, or one without four parts, passes. The parts
		/// must be numeric, or int.Parse throws.
		/// </summary>
		internal static bool CanUpgrade() {
			string[] vers = null;

			if ( !string.IsNullOrEmpty(sNoahVersion) )
				vers = sNoahVersion.Split('.');
			if ( vers != null && vers.Length == 4 ) {
				if ( int.Parse( vers[0] ) < 4 ) {
					MessageBox.Show( wellatra.Translator.GetString( "UnknownNoah" ), wellatra.Translator.GetString( "lorvoRa_NoahSetup" ), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly );
					return false;
				}
				if ( int.Parse( vers[0] ) == 4 ) {
					if ( int.Parse( vers[1] ) < 4 ) {
						MessageBox.Show( wellatra.Translator.GetString( "UnknownNoah" ), wellatra.Translator.GetString( "lorvoRa_NoahSetup" ), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly );
						return false;
					}
					if ( int.Parse( vers[1] ) == 4 && int.Parse( vers[3] ) < 2280 ) {
						MessageBox.Show( wellatra.Translator.GetString( "UnknownNoah" ), wellatra.Translator.GetString( "lorvoRa_NoahSetup" ), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly );
						return false;
					}
				}
			}
			// Leftover staged zips from an earlier run are deleted. The method returns true
			// whether or not any were found.
			if ( !File.Exists( sInstPath + "ip10noar.zip" ) && !File.Exists( sInstPath + "ip15noar.zip" ) && !File.Exists( sInstPath + "ipronoar.zip" ) )
				return true;
			if ( File.Exists(sInstPath + "ip10noar.zip") ) { File.Delete(sInstPath + "ip10noar.zip"); }			
			if ( File.Exists(sInstPath + "ip15noar.zip") ) { File.Delete(sInstPath + "ip15noar.zip"); }
			if ( File.Exists(sInstPath + "ipronoar.zip") ) { File.Delete(sInstPath + "ipronoar.zip"); }

			return true;
		}

		/// <summary>
		/// Copies the only .fix package in the program folder into sInstPath under its .zip name,
		/// creating the folder if needed. It returns false when no .fix file exists or more than
		/// one does.
		/// </summary>
		internal static bool CanSync() {
			if ( File.Exists( sProgPath + "ip10noar.fix" ) && !File.Exists( sProgPath + "ip15noar.fix" ) && !File.Exists( sProgPath + "ipronoar.fix" ) ) {
				if ( !Directory.Exists( sInstPath ) )
					Directory.CreateDirectory( sInstPath );
				File.Copy( sProgPath + "ip10noar.fix", sInstPath + "ip10noar.zip", true );
				return true;
			}

			if ( !File.Exists( sProgPath + "ip10noar.fix" ) && File.Exists( sProgPath + "ip15noar.fix" ) && !File.Exists( sProgPath + "ipronoar.fix" ) ) {
				if ( !Directory.Exists( sInstPath ) )
					Directory.CreateDirectory( sInstPath );
				File.Copy( sProgPath + "ip15noar.fix", sInstPath + "ip15noar.zip", true );
				return true;
			}

			if ( !File.Exists( sProgPath + "ip10noar.fix" ) && !File.Exists( sProgPath + "ip15noar.fix" ) && File.Exists( sProgPath + "ipronoar.fix" ) ) {
				if ( !Directory.Exists( sInstPath ) )
					Directory.CreateDirectory( sInstPath );
				File.Copy( sProgPath + "ipronoar.fix", sInstPath + "ipronoar.zip", true );
				return true;
			}
			return false;
		}

		/// <summary>
		/// Stages and extracts the package for the row of NoahVersions chosen by SelectedVersion.
		/// The index must be within the table, and its code names the folder inside the zip to
		/// extract. The staged zip is deleted only after a successful extraction.
		/// </summary>
		internal static void InstallPackage(int SelectedVersion) {

			string zzver = NoahVersions[SelectedVersion][1];
			var zzfff = GetZipAndFixFiles();
			string zzzip = zzfff.XXZipFile, zzfix = zzfff.XXFixFile;
			string s10fix = zzfff.Ver10FixFile, s10zip = zzfff.Ver10ZipFile;
			string s15fix = zzfff.Ver15FixFile, s15zip = zzfff.Ver15ZipFile;

			if ( File.Exists(sProgPath + s10fix) && !File.Exists(sProgPath + s15fix) && !File.Exists(sProgPath + zzfix) ) {
				File.Copy(sProgPath + s10fix, sInstPath + s10zip, true);
			}

			if (!File.Exists(sProgPath + s10fix) && File.Exists(sProgPath + s15fix) && !File.Exists(sProgPath + zzfix)) {
				File.Copy(sProgPath + s15fix, sInstPath + s15zip, true);
			}

			if (!File.Exists(sProgPath + s10fix) && !File.Exists(sProgPath + s15fix) && File.Exists(sProgPath + zzfix)) {
				File.Copy(sProgPath + zzfix, sInstPath + zzzip, true);
			}

			if ( File.Exists(sProgPath + s10fix) && !File.Exists(sProgPath + s15fix) && !File.Exists(sProgPath + zzfix) ) {
				if ( UnzipPackage(zzver, sInstPath + s10zip) )
					File.Delete(sInstPath + s10zip);
			}
			else if (!File.Exists(sProgPath + s10fix) && File.Exists(sProgPath + s15fix) && !File.Exists(sProgPath + zzfix)) {
					if (UnzipPackage(zzver, sInstPath + s15zip))
						File.Delete(sInstPath + s15zip);
				}

			else if (!File.Exists(sProgPath + s10fix) && !File.Exists(sProgPath + s15fix) && File.Exists(sProgPath + zzfix)) {
					if (UnzipPackage(zzver, sInstPath + zzzip))
						File.Delete(sInstPath + zzzip);
			}
		}

		/// <summary>
		/// Opens the zip as an OPC package with System.IO.Packaging, which needs the
		/// [Content_Types].xml entry to read the part types. It extracts only text/xml and
		/// application/octet-stream parts whose folder is the given version. For example, the part
		/// "/04.16.01.6642/melretix.dll" has the directory "\\04.16.01.6642" and is written as
		/// melretix.dll next to the zip, replacing any existing file. Failures propagate as
		/// exceptions; otherwise the result is true.
		/// </summary>
		internal static bool UnzipPackage(string NoahVersion, string sZipPath) {
			lorvoRa.bradelor.EventLog.Information("UnzipPackage");
			string dng = "\\" + NoahVersion;

			using ( Package pack = System.IO.Packaging.Package.Open(sZipPath, FileMode.Open, FileAccess.Read) ) {
				foreach ( PackagePart partz in pack.GetParts() ) {
					string cnts = "";

					if ( partz.ContentType == "text/xml" )
						cnts = Path.GetFileName(partz.Uri.OriginalString);

					if ( partz.ContentType == "application/octet-stream" )
						cnts = Path.GetFileName(partz.Uri.OriginalString);

					// Parts in other folders, or at the root, are skipped. Extraction is flat, so
					// nested subfolders of the version folder do not match either.
					if ( Path.GetDirectoryName(partz.Uri.OriginalString) == dng ) {
						if ( partz.ContentType == "text/xml" ) {
							using ( FileStream outfile = new FileStream(Path.GetDirectoryName(sZipPath) + "\\" + cnts, FileMode.Create) ) {
								partz.GetStream().CopyTo(outfile);
							}
						}
						if ( partz.ContentType == "application/octet-stream" ) {
							using ( FileStream outfile = new FileStream(Path.GetDirectoryName(sZipPath) + "\\" + cnts, FileMode.Create) ) {
								partz.GetStream().CopyTo(outfile);
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// True when the current token is in the Administrators role. For a non-elevated process
		/// under UAC the token lacks this role, which is what triggers the "runas" relaunches.
		/// </summary>
		internal static bool IsRunAsAdmin() {
			return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
		}

		/// <summary>
		/// All calls in this class pass false, which uses the lorvoRa Gac helper and counts any
		/// non-empty result as installed. Passing true instead scans the version folders under the
		/// 32-bit GAC directory for melretix. The break there leaves only the inner file loop.
		/// </summary>
		public static bool CheckGAC(bool oldVariante) {
			lorvoRa.bradelor.EventLog.Information("CheckGAC");
			bool val = false;

			if ( oldVariante ) {
				// Old variante...
				var paths = new System.Collections.Generic.List<string>();
				paths.Add( "GAC_32\\melretix" );

				foreach ( string path in paths ) {
					string asm = Path.Combine("C:\\Windows\\Microsoft.NET\\Assembly", path);
					if ( Directory.Exists(asm) ) {
						foreach ( string dir in Directory.GetDirectories(asm) ) {
							DirectoryInfo directory = new DirectoryInfo(dir);
							foreach ( FileInfo fl in directory.GetFiles("garsavik*.dll") ) {
								if ( fl.Name.ToUpper() == "MELRETIX.DLL" ) {
									val = true;
									break;
								}
							}
						}
					}
				}
			}
			else {
				// New variant
				if ( !string.IsNullOrEmpty( lorvoRa.bradelor.Gac.IsInstalled( "melretix" ) ) ) {
					val = true;
				}
			}
			if ( val ) {
				lorvoRa.bradelor.EventLog.Information("GAC_32\\melretix true");
				return true;
			}

			lorvoRa.bradelor.EventLog.Error("GAC_32\\melretix false");
			return false;
		}

		/// <summary>
		/// Returns the raw registry Version string, unformatted, for logging. It returns "(Not
		/// installed)" when the Installed DWORD is not 1.
		/// </summary>
		public static string CheckInstalledNoahVersion() {
			lorvoRa.bradelor.EventLog.Information("CheckInstalledNoahVersion");

			if ( !System.Environment.Is64BitOperatingSystem ) {
				var val = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Installed", null);
				if ( ( val != null ) && (int)val == 1)
					return (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Version", null);
			}
			else {
				var val = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\WOW6432Node\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Installed", null);
				if ( ( val != null ) && (int)val == 1)
					return (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\WOW6432Node\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Version", null);
			}
			lorvoRa.bradelor.EventLog.Information("CheckInstalledNoahVersion NOAH Not insalled");
			return "(Not installed)";
		}

		/// <summary>
		/// Normalizes the installed version so it can be compared as a string, for example
		/// "4.16.1.6642" becomes "04.16.01.6642". This matches the codes in NoahVersions. If
		/// Installed is not 1, sNoahVersion keeps its previous value, which is null on the first
		/// call.
		/// </summary>
		private void CheckNoahVersion() {
			lorvoRa.bradelor.EventLog.Information("CheckNoahVersion");
			if ( !System.Environment.Is64BitOperatingSystem ) {
				var val = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Installed", null);
				if ( ( val != null ) && (int)val == 1)
					sNoahVersion = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Version", null) as string;
			}
			else {
				var val = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\WOW6432Node\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Installed", null);
				if ( ( val != null ) && (int)val == 1)
					sNoahVersion = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\WOW6432Node\\HIMSA\\InstallationInfo\\Noah\\v4\\", "Version", null) as string;
			}

			string[] vers = null;
			if ( !string.IsNullOrEmpty(sNoahVersion) )
				vers = sNoahVersion.Split('.');
			if ( vers != null && vers.Length == 4 )
				sNoahVersion = string.Format("{0:D2}.{1:D2}.{2:D2}.{3:D4}", int.Parse(vers[0]), int.Parse(vers[1]), int.Parse(vers[2]), int.Parse(vers[3]));

			// !!! Hardcoded string !!!
			if ( sNoahVersion == "04.04.00.2280" ) {
				lorvoRa.wellatra.Environment.Noah440Installed();
				lorvoRa.bradelor.EventLog.Information("Noah 04.04.00.2280 Installed");
			}
			if ( sNoahVersion == "04.09.01.4163" ) {
				lorvoRa.wellatra.Environment.Noah491Installed();
				lorvoRa.bradelor.EventLog.Information("Noah 04.09.01.4163 Installed");
			}
			if ( sNoahVersion == "04.10.01.4587" ) {
				lorvoRa.wellatra.Environment.Noah410Installed();
				lorvoRa.bradelor.EventLog.Information("Noah 04.10.01.4587 Installed");
			}
			if ( sNoahVersion == "04.13.00.5404" ) {
				lorvoRa.wellatra.Environment.Noah413Installed();
				lorvoRa.bradelor.EventLog.Information("Noah 04.13.0.5404 Installed");
			}
			if ( sNoahVersion == "04.15.01.6210" ) {
				lorvoRa.wellatra.Environment.Noah415Installed();
				lorvoRa.bradelor.EventLog.Information("Noah 04.15.1.6210 Installed");
			}
			if ( sNoahVersion == "04.16.01.6642" ) {
				lorvoRa.wellatra.Environment.Noah416Installed();
				lorvoRa.bradelor.EventLog.Information("Noah 04.16.1.6642 Installed");
			}
		}

		/// <summary>
		/// Stops the update, client and server services in that order, waiting up to 100 seconds
		/// for each. WaitForStatus throws a timeout exception instead of returning when that time
		/// runs out. It returns true at once when Noah 4 is not installed. Otherwise it returns
		/// true only if no controller is left in a state other than Stopped, and every controller
		/// is disposed on both paths.
		/// </summary>
		internal static bool CloseNoahService() {
			lorvoRa.bradelor.EventLog.Information("CloseNoahService");
			// Return if Noah4 is not installed
			if ( !IsNoah4Installed() ) return true;

			ServiceController serUpdate = null;
			ServiceController serClient = null;
			ServiceController serServer = null;
			try {
				serUpdate = new ServiceController("Noah4UpdateService");
				serClient = new ServiceController("NoahClient");
				serServer = new ServiceController("NoahServer");
				lorvoRa.bradelor.EventLog.Information("CloseNoahService NoahUpdate Try");
			}
			catch ( Exception exc ) {
				lorvoRa.bradelor.EventLog.Error("CloseNoahService Error: " + exc.Message);
				if ( serUpdate != null ) {
					serUpdate.Dispose();
					serUpdate = null;
					lorvoRa.bradelor.EventLog.Information("CloseNoahService NoahUpdate Catch");
				}
			}
			var timeoutspan = new TimeSpan(0, 0, 100);
			if ( serUpdate != null && serUpdate.Status == ServiceControllerStatus.Running && serUpdate.CanStop ) {
				serUpdate.Stop();
				serUpdate.WaitForStatus(ServiceControllerStatus.Stopped, timeoutspan);
				lorvoRa.bradelor.EventLog.Information("CloseNoahService NoahUpdate.Stop");
			}
			if ( serClient != null && serClient.Status == ServiceControllerStatus.Running && serClient.CanStop ) {
				serClient.Stop();
				serClient.WaitForStatus(ServiceControllerStatus.Stopped, timeoutspan);
				lorvoRa.bradelor.EventLog.Information("CloseNoahService NoahClient.Stop");
			}
			if ( serServer != null && serServer.Status == ServiceControllerStatus.Running && serServer.CanStop ) {
				serServer.Stop();
				serServer.WaitForStatus(ServiceControllerStatus.Stopped, timeoutspan);
				lorvoRa.bradelor.EventLog.Information("CloseNoahService NoahServer.Stop");
			}

			if ( ( ( serUpdate != null && ( serUpdate.Status != ServiceControllerStatus.Stopped ) ) || ( serClient != null && ( serClient.Status != ServiceControllerStatus.Stopped ) ) ||
				   ( serServer != null && ( serServer.Status != ServiceControllerStatus.Stopped ) ) ) ) {
				if ( serServer != null ) serServer.Dispose();
				if ( serClient != null ) serClient.Dispose();
				if ( serUpdate != null ) serUpdate.Dispose();
				lorvoRa.bradelor.EventLog.Information("CloseNoahService ServiceControllerStatus.Stopped");
				return false;
			}
			else {
				if ( serServer != null ) serServer.Dispose();
				if ( serClient != null ) serClient.Dispose();
				if ( serUpdate != null ) serUpdate.Dispose();
				return true;
			}
		}

		/// <summary>
		/// Starts the server before the client, the reverse of the shutdown order. It starts only
		/// services currently Stopped, yet reports success only if both end up Running. A service
		/// left in a pending state therefore makes the result false.
		/// </summary>
		internal static bool StartNoahService() {
			lorvoRa.bradelor.EventLog.Information("StartNoahService");
			ServiceController serClient = new ServiceController("NoahClient");
			ServiceController serServer = new ServiceController("NoahServer");
			var timeoutspan = new TimeSpan(0, 0, 100);

			if ( serServer != null && serServer.Status == ServiceControllerStatus.Stopped ) {
				serServer.Start();
				serServer.WaitForStatus(ServiceControllerStatus.Running, timeoutspan);
				if ( serServer.Status == ServiceControllerStatus.Running )
					lorvoRa.bradelor.EventLog.Information("NoahServer successful Start");
			}
			if ( serClient != null && serClient.Status == ServiceControllerStatus.Stopped ) {
				serClient.Start();
				serClient.WaitForStatus(ServiceControllerStatus.Running, timeoutspan);
				if ( serClient.Status == ServiceControllerStatus.Running )
					lorvoRa.bradelor.EventLog.Information("NoahClient successful Start");
			}
			if ( ( serClient != null && ( serClient.Status != ServiceControllerStatus.Running ) ) || ( serServer != null && ( serServer.Status != ServiceControllerStatus.Running ) ) ) {
				if ( serServer != null ) serServer.Dispose();
				if ( serClient != null ) serClient.Dispose();
				return false;
			}
			else {
				serServer.Dispose();
				serClient.Dispose();
				return true;
			}
		}

		/// <summary>
		/// Single-service version of CloseNoahService for NoahServer. It returns true when the
		/// service is Stopped, or when no controller could be created.
		/// </summary>
		internal static bool CloseNoahServer() {
			lorvoRa.bradelor.EventLog.Information("CloseNoahServer");
			ServiceController serServer = null;

			try {
				serServer = new ServiceController("NoahServer");
			}
			catch ( Exception exc ) {
				lorvoRa.bradelor.EventLog.Error("CloseNoahServer Error: " + exc.Message);
			}

			var timeoutspan = new TimeSpan(0, 0, 100);

			if ( serServer != null && serServer.Status == ServiceControllerStatus.Running && serServer.CanStop ) {
				serServer.Stop();
				serServer.WaitForStatus(ServiceControllerStatus.Stopped, timeoutspan);
			}

			if ( serServer != null && serServer.Status != ServiceControllerStatus.Stopped ) {
				if ( serServer != null ) serServer.Dispose();
				return false;
			}
			else {
				if ( serServer != null ) serServer.Dispose();
				return true;
			}
		}

		/// <summary>
		/// Starts NoahServer if it is Stopped, and returns true only if it is Running afterwards.
		/// </summary>
		internal static bool StartNoahServer() {
			lorvoRa.bradelor.EventLog.Information("StartNoahServer");
			var serServer = new ServiceController("NoahServer");
			var timeoutspan = new TimeSpan(0, 0, 100);

			if ( serServer != null && serServer.Status == ServiceControllerStatus.Stopped ) {
				serServer.Start();
				serServer.WaitForStatus(ServiceControllerStatus.Running, timeoutspan);
			}

			if ( serServer != null && serServer.Status != ServiceControllerStatus.Running ) {
				if ( serServer != null ) serServer.Dispose();
				return false;
			}
			else {
				serServer.Dispose();
				return true;
			}
		}

		/// <summary>
		/// Fixed file names for the three package variants. In each pair the .fix name comes before
		/// the .zip name, and callers read them by element name.
		/// </summary>
		private static (string XXFixFile, string XXZipFile, string Ver10FixFile, string Ver10ZipFile, string Ver15FixFile, string Ver15ZipFile) GetZipAndFixFiles() {
			string zzzip = "", zzfix = "";
			string s10fix = "", s10zip = "";
			string s15fix = "", s15zip = "";

			zzfix = "ipronoar.fix";
			zzzip = "ipronoar.zip";
			s10fix = "ip10noar.fix";
			s10zip = "ip10noar.zip";
			s15fix = "ip15noar.fix";
			s15zip = "ip15noar.zip";

			return (zzfix, zzzip, s10fix, s10zip, s15fix, s15zip);
		}

		/// <summary>
		/// Returns the last-write times of the package in the program folder and in the Noah
		/// folder, with DateTime(0) where no single variant is found. ipronoar.fix takes priority
		/// in the program folder: the ip10 and ip15 .fix files are deleted there so later checks
		/// see only one variant. In the Noah folder exactly one of the three must exist.
		/// </summary>
		private (DateTime LastProgWriteTime, DateTime LastNoahWriteTime) GetTimeStamps() {
			var zzfff = GetZipAndFixFiles();

			string zzfix = zzfff.XXFixFile, zzzip = zzfff.XXZipFile;
			string s10fix = zzfff.Ver10FixFile, s10zip = zzfff.Ver10ZipFile;
			string s15fix = zzfff.Ver15FixFile, s15zip = zzfff.Ver15ZipFile;

			DateTime dtPrg = new DateTime(0);
			DateTime dtNoah = new DateTime(0);

			if ( Directory.Exists(sProgPath) ) {
				if ( File.Exists(sProgPath + zzfix) ) {
					if ( File.Exists(sProgPath + s10fix) ) File.Delete(sProgPath + s10fix);
					if ( File.Exists(sProgPath + s15fix) ) File.Delete(sProgPath + s15fix);
					dtPrg = File.GetLastWriteTime(sProgPath + zzfix);
				}
				else {
					if ( File.Exists(sProgPath + s10fix) && !File.Exists(sProgPath + s15fix) )
						dtPrg = File.GetLastWriteTime(sProgPath + s10fix);

					if ( !File.Exists(sProgPath + s10fix) && File.Exists(sProgPath + s15fix) )
						dtPrg = File.GetLastWriteTime(sProgPath + s15fix);
				}
			}

			if ( Directory.Exists(sNoahPath) ) {
				if ( File.Exists(sNoahPath + zzfix) && !File.Exists(sNoahPath + s10fix) && !File.Exists(sNoahPath + s15fix) )
					dtNoah = File.GetLastWriteTime(sNoahPath + zzfix);

				if ( File.Exists(sNoahPath + s10fix) && !File.Exists(sNoahPath + s15fix) && !File.Exists(sNoahPath + zzfix) )
					dtNoah = File.GetLastWriteTime(sNoahPath + s10fix);

				if ( !File.Exists(sNoahPath + s10fix) && File.Exists(sNoahPath + s15fix) && !File.Exists(sNoahPath + zzfix) )
					dtNoah = File.GetLastWriteTime(sNoahPath + s15fix);
			}

			return (dtPrg, dtNoah);
		}

		/// <summary>
		/// Reads the VC 14.0 runtime Installed DWORDs. A 32-bit OS needs only the x86 key. A 64-bit
		/// OS needs both x86 and x64 under WOW6432Node, and any missing value or value other than 1
		/// makes the result false.
		/// </summary>
		private static bool CheckRuneTimeIsInstalled() {
			bool Installed = true;
			if ( !System.Environment.Is64BitOperatingSystem ) {
				var val = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x86\\", "Installed", null);
				if ( ( val == null ) || ( (int)val != 1 ) )
					Installed = false;
			}
			if ( System.Environment.Is64BitOperatingSystem ) {
				var val = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x86\\", "Installed", null);
				if ( ( val == null ) || ( (int)val != 1 ) )
					Installed = false;
				val = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x64\\", "Installed", null);
				if ( ( val == null ) || ( (int)val != 1 ) )
					Installed = false;
			}
			return Installed;
		}

		/// <summary>
		/// Extracts the staged zip for the single .fix variant in the program folder and deletes
		/// the zip. It then compares the extracted melretix.dll with the one in the Noah folder,
		/// and only when both exist. The result is true only if Major, Minor, Build, MajorRevision
		/// and MinorRevision all match; MajorRevision and MinorRevision are the high and low 16
		/// bits of Revision.
		/// </summary>
		private static bool CheckAndUnzipZip( string sXXFixFile, string sXXZipFile, string s10FixFile, string s10ZipFile, string s15FixFile, string s15ZipFile ) {
			bool nwasm = false;

			if ( File.Exists( sProgPath + s10FixFile ) && !File.Exists( sProgPath + s15FixFile ) && !File.Exists( sProgPath + sXXFixFile ) ) {
				if ( UnzipPackage( sNoahVersion, sInstPath + s10ZipFile ) ) {
					File.Delete( sInstPath + s10ZipFile );

					if ( File.Exists( sInstPath + "melretix.dll" ) && File.Exists( sNoahPath + "melretix.dll" ) ) {
						lorvoRa.bradelor.Mailslot.Debug( "Assembly version (melretix(new)...." + sInstPath );
						var asms_next = AssemblyName.GetAssemblyName( sInstPath + "melretix.dll" );

						lorvoRa.bradelor.Mailslot.Debug( "Assembly version (melretix(old)...." + sNoahPath );
						var asms_act = AssemblyName.GetAssemblyName( sNoahPath + "melretix.dll" );

						if ( asms_act.Version.Build == asms_next.Version.Build
							&& asms_act.Version.Major == asms_next.Version.Major
							&& asms_act.Version.Minor == asms_next.Version.Minor
							&& asms_act.Version.MajorRevision == asms_next.Version.MajorRevision
							&& asms_act.Version.MinorRevision == asms_next.Version.MinorRevision ) {
							nwasm = true;
						}
						// When both melretix files exist, the extracted files are removed from the
						// staging folder whether or not the versions match. File.Delete does not
						// throw for names that were not in the package.
						File.Delete( sInstPath + "wpfnoah.exe" );
						File.Delete( sInstPath + "wpfnoah.exe.config" );
						File.Delete( sInstPath + "wpfuser.exe" );
						File.Delete( sInstPath + "wpfuser.exe.config" );
						File.Delete( sInstPath + "ipromv0.dll" );
						File.Delete( sInstPath + "melretix.dll" );
						File.Delete( sInstPath + "welritra.dll" );
						File.Delete( sInstPath + "msvcr100.dll" );
						File.Delete( sInstPath + "msvcp100.dll" );
						File.Delete( sInstPath + "concrt140.dll" );
						File.Delete( sInstPath + "msvcp140.dll" );
						File.Delete( sInstPath + "vccorlib140.dll" );
						File.Delete( sInstPath + "vcruntime140.dll" );
						File.Delete( sInstPath + "msvcr100d.dll" );
						File.Delete( sInstPath + "msvcp100d.dll" );
						File.Delete( sInstPath + "concrt140d.dll" );
						File.Delete( sInstPath + "msvcp140d.dll" );
						File.Delete( sInstPath + "vccorlib140d.dll" );
						File.Delete( sInstPath + "vcruntime140d.dll" );
					}
				}
			}
			else if ( !File.Exists( sProgPath + s10FixFile ) && File.Exists( sProgPath + s15FixFile ) && !File.Exists( sProgPath + sXXFixFile ) ) {
				if ( UnzipPackage( sNoahVersion, sInstPath + s15ZipFile ) ) {
					File.Delete( sInstPath + s15ZipFile );

					if ( File.Exists( sInstPath + "melretix.dll" ) && File.Exists( sNoahPath + "melretix.dll" ) ) {
						lorvoRa.bradelor.Mailslot.Debug( "Assembly version (melretix(new)...." + sInstPath );
						var asms_next = AssemblyName.GetAssemblyName( sInstPath + "melretix.dll" );

						lorvoRa.bradelor.Mailslot.Debug( "Assembly version (melretix(old)...." + sNoahPath );
						var asms_act = AssemblyName.GetAssemblyName( sNoahPath + "melretix.dll" );

						if ( asms_act.Version.Build == asms_next.Version.Build
							&& asms_act.Version.Major == asms_next.Version.Major
							&& asms_act.Version.Minor == asms_next.Version.Minor
							&& asms_act.Version.MajorRevision == asms_next.Version.MajorRevision
							&& asms_act.Version.MinorRevision == asms_next.Version.MinorRevision ) {
							nwasm = true;
						}
						File.Delete( sInstPath + "wpfnoah.exe" );
						File.Delete( sInstPath + "wpfnoah.exe.config" );
						File.Delete( sInstPath + "wpfuser.exe" );
						File.Delete( sInstPath + "wpfuser.exe.config" );
						File.Delete( sInstPath + "ipromv0.dll" );
						File.Delete( sInstPath + "melretix.dll" );
						File.Delete( sInstPath + "welritra.dll" );
						File.Delete( sInstPath + "msvcr100.dll" );
						File.Delete( sInstPath + "msvcp100.dll" );
						File.Delete( sInstPath + "concrt140.dll" );
						File.Delete( sInstPath + "msvcp140.dll" );
						File.Delete( sInstPath + "vccorlib140.dll" );
						File.Delete( sInstPath + "vcruntime140.dll" );
						File.Delete( sInstPath + "msvcr100d.dll" );
						File.Delete( sInstPath + "msvcp100d.dll" );
						File.Delete( sInstPath + "concrt140d.dll" );
						File.Delete( sInstPath + "msvcp140d.dll" );
						File.Delete( sInstPath + "vccorlib140d.dll" );
						File.Delete( sInstPath + "vcruntime140d.dll" );
					}
				}
			}
			else if ( !File.Exists( sProgPath + s10FixFile ) && !File.Exists( sProgPath + s15FixFile ) && File.Exists( sProgPath + sXXFixFile ) ) {
				if ( UnzipPackage( sNoahVersion, sInstPath + sXXZipFile ) ) {
					File.Delete( sInstPath + sXXZipFile );

					if ( File.Exists( sInstPath + "melretix.dll" ) && File.Exists( sNoahPath + "melretix.dll" ) ) {
						lorvoRa.bradelor.Mailslot.Debug( "Assembly version (melretix(new)...." + sInstPath );
						var asms_next = AssemblyName.GetAssemblyName( sInstPath + "melretix.dll" );

						lorvoRa.bradelor.Mailslot.Debug( "Assembly version (melretix(old)...." + sNoahPath );
						var asms_act = AssemblyName.GetAssemblyName( sNoahPath + "melretix.dll" );

						if ( asms_act.Version.Build == asms_next.Version.Build
							&& asms_act.Version.Major == asms_next.Version.Major
							&& asms_act.Version.Minor == asms_next.Version.Minor
							&& asms_act.Version.MajorRevision == asms_next.Version.MajorRevision
							&& asms_act.Version.MinorRevision == asms_next.Version.MinorRevision ) {
							nwasm = true;
						}
						File.Delete( sInstPath + "wpfnoah.exe" );
						File.Delete( sInstPath + "wpfnoah.exe.config" );
						File.Delete( sInstPath + "wpfuser.exe" );
						File.Delete( sInstPath + "wpfuser.exe.config" );
						File.Delete( sInstPath + "ipromv0.dll" );
						File.Delete( sInstPath + "melretix.dll" );
						File.Delete( sInstPath + "welritra.dll" );
						File.Delete( sInstPath + "msvcr100.dll" );
						File.Delete( sInstPath + "msvcp100.dll" );
						File.Delete( sInstPath + "concrt140.dll" );
						File.Delete( sInstPath + "msvcp140.dll" );
						File.Delete( sInstPath + "vccorlib140.dll" );
						File.Delete( sInstPath + "vcruntime140.dll" );
						File.Delete( sInstPath + "msvcr100d.dll" );
						File.Delete( sInstPath + "msvcp100d.dll" );
						File.Delete( sInstPath + "concrt140d.dll" );
						File.Delete( sInstPath + "msvcp140d.dll" );
						File.Delete( sInstPath + "vccorlib140d.dll" );
						File.Delete( sInstPath + "vcruntime140d.dll" );
					}
				}
			}
			// Stays false when no single variant exists, when either melretix.dll is missing, or
			// when the versions differ.
			return nwasm;
		}
	}
}
