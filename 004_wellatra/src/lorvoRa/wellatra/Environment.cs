/*
 * Gives the rest of the program one static entry point to environment data. Most methods forward
 * to lorvoRa.bradelor.Environment: the local enums go in as ints, and the country int comes back
 * as Country. A few methods read the registry directly, chiefly ProductMajorVersion. Its HKCU
 * value gates Startup, StartupWithZApp, Cleanup, IsLorvoRaInstalled and IsV8DesignAvailable, so
 * with no version recorded these calls do nothing or return false. Startup and StartupWithZApp
 * also hand bradelor's culture name to Translator. The nested EventLog and Mailslot classes
 * forward messages, and the store helpers build Store objects from bradelor's store list and
 * answer branch and headquarters questions.
 */
namespace lorvoRa.wellatra
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using Translator = global::wellatra.Translator;
    using Store = lorvoRa.bradelor.Store;

  public class Environment
  {
    /// <summary>
    /// Values are the ints that bradelor's GetCountryCode returns. GetCountryCode casts that int
    /// straight to this enum, so a code with no member here still comes back as an unnamed Country
    /// value.
    /// </summary>
    public enum Country
    {
      Undefined = 0,
      Germany = 276,
      Switzerland = 756,
      Austria = 40,
      Luxembourg = 442,
      France = 250,
      Italy = 380,
      Spain = 724,
      United_Kingdom = 826,
      Netherlands = 528,
      Belgium = 56,
      Denmark = 208,
      Liechtenstein = 438,
      Norway = 578,
      Greece = 300,
      Hungary = 348,
      Sweden = 752,
      Finland = 246,
      Portugal = 620,
      Romania = 642,
      Iceland = 352,
      Andorra = 20,
      USA = 840,
      Poland = 616,
      French_Polynesia = 258,
    };

    /// <summary>
    /// Members are passed as their int value to IsModuleTrue. ExtendedAudit and Conformity share
    /// 387, and StandardAudit and Cockpit share 398, so each pair tests the same module. Converting
    /// such a value back to a name can give either member of the pair.
    /// </summary>
    public enum Module
    {
      CLenses = 32,
      Acoustics = 44,
      RandD = 63,

      NoOptics = 103,
      AbacusAndExcel = 117,
      DATEV = 121,
      Clubmanagement = 126,
      SQLInstalliert = 158,
      DebtorInscov = 171,
      TseStick = 263,
      Audit = 379,
      PtDeviceEft = 384,
      ExtendedAudit = 387,
      Conformity = 387,
      StandardAudit = 398,
      Cockpit = 398,
      PtDeviceAtm = 423,
      RksvWebService = 458,
      TseCloud = 465,
    }

    /// <summary>
    /// Each value is passed as its int to bradelor's IsProfileTrue and SetProfile.
    /// </summary>
    public enum Profile
    {
      AuditService = 257,
      DoubleEntryPostings = 132,
    }

    /// <summary>
    /// Gives the two-letter code for each named Country. Undefined and any unnamed code fall out of
    /// the switch and get an empty string.
    /// </summary>
    public static string GetCountryCodeAsString()
    {
      switch (Environment.GetCountryCode())
      {
        case Country.Germany: return "DE";
        case Country.Switzerland: return "CH";
        case Country.Austria: return "AT";
        case Country.Luxembourg: return "LU";
        case Country.France: return "FR";
        case Country.Italy: return "IT";
        case Country.Spain: return "ES";
        case Country.United_Kingdom: return "GB";
        case Country.Netherlands: return "NL";
        case Country.Belgium: return "BE";
        case Country.Denmark: return "DK";
        case Country.Liechtenstein: return "LI";
        case Country.Norway: return "NO";
        case Country.Greece: return "GR";
        case Country.Hungary: return "HU";
        case Country.Sweden: return "SE";
        case Country.Finland: return "FI";
        case Country.Portugal: return "PT";
        case Country.Romania: return "RO";
        case Country.Iceland: return "IS";
        case Country.Andorra: return "AD";
        case Country.USA: return "US";
        case Country.Poland: return "PL";
        case Country.French_Polynesia: return "PF";
      }
      return "";
    }

    /// <summary>
    /// Does nothing when ProductMajorVersion reads 0, which covers a missing or unreadable registry
    /// value. After bradelor's startup returns, the culture name it reports is stored in
    /// Translator.rUICulture.
    /// </summary>
    public static void StartupWithZApp()
    {
      if (ProductMajorVersion() >= 1)
      {
        lorvoRa.bradelor.Environment.StartupWithZApp();
        Translator.rUICulture = lorvoRa.bradelor.Environment.GetCultureName();
      }
    }

    /// <summary>
    /// Uses the same version gate and culture hand-off as StartupWithZApp; WithFinancialReload is
    /// passed through unchanged.
    /// </summary>
    public static void Startup(bool WithFinancialReload = true)
    {
      if (ProductMajorVersion() >= 1)
      {
        lorvoRa.bradelor.Environment.Startup(WithFinancialReload);
        Translator.rUICulture = lorvoRa.bradelor.Environment.GetCultureName();
      }
    }

    /// <summary>
    /// Unlike the startup and cleanup calls, this is not gated by ProductMajorVersion.
    /// </summary>
    public static bool IsSqlInstalled()
    {
      return lorvoRa.bradelor.Environment.IsSqlInstalled();
    }

    /// <summary>
    /// Skipped under the same version gate as Startup.
    /// </summary>
    public static void Cleanup()
    {
      if (ProductMajorVersion() >= 1)
      {
        lorvoRa.bradelor.Environment.Cleanup();
      }
    }

    /// <summary>
    /// Each level has two overloads: one forwards a given message to bradelor's event log, the
    /// other logs a method name taken from the current call stack.
    /// </summary>
    public class EventLog
    {
      public static void Information(string Message)
      {
        lorvoRa.bradelor.EventLog.Information(Message);
      }

      /// <summary>
      /// Frame 0 of the trace is this method itself, so the default 1 logs the name of whoever
      /// called it. Calling Information() with no argument picks this overload. Frame must stay
      /// below the stack depth, since GetFrame returns null past it.
      /// </summary>
      public static void Information(int Frame = 1)
      {
        StackTrace stackTrace = new StackTrace(0, true);
        Information(stackTrace.GetFrame(Frame).GetMethod().Name);
      }

      public static void Error(string Message)
      {
        lorvoRa.bradelor.EventLog.Error(Message);
      }

      /// <summary>
      /// Follows the same frame rule as Information(int); the default logs the calling method's
      /// name.
      /// </summary>
      public static void Error(int Frame = 1)
      {
        StackTrace stackTrace = new StackTrace(0, true);
        Error(stackTrace.GetFrame(Frame).GetMethod().Name);
      }

      public static void Warning(string Message)
      {
        lorvoRa.bradelor.EventLog.Warning(Message);
      }

      public static void Warning(int Frame = 1)
      {
        StackTrace stackTrace = new StackTrace(0, true);
        Warning(stackTrace.GetFrame(Frame).GetMethod().Name);
      }

      public static void SuccessAudit(string Message)
      {
        lorvoRa.bradelor.EventLog.SuccessAudit(Message);
      }

      public static void SuccessAudit(int Frame = 1)
      {
        StackTrace stackTrace = new StackTrace(0, true);
        SuccessAudit(stackTrace.GetFrame(Frame).GetMethod().Name);
      }

      public static void FailureAudit(string Message)
      {
        lorvoRa.bradelor.EventLog.FailureAudit(Message);
      }

      /// <summary>
      /// Follows the same frame rule as the other int overloads.
      /// </summary>
      public static void FailureAudit(int Frame = 1)
      {
        StackTrace stackTrace = new StackTrace(0, true);
        FailureAudit(stackTrace.GetFrame(Frame).GetMethod().Name);
      }
    }

    public class Mailslot
    {
      public static void Debug(string Message)
      {
        lorvoRa.bradelor.Mailslot.Debug(Message);
      }

      /// <summary>
      /// The mailslot has no information channel of its own, so information messages go out through
      /// Debug.
      /// </summary>
      public static void Information(string Message)
      {
        Debug(Message);
      }

      public static void Error(string Message)
      {
        lorvoRa.bradelor.Mailslot.Error(Message);
      }
    }

    public static string GetInstalledDotNetFrameworkVersionAsString()
    {
      // Query: [HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full]"Release"
      // 378389 Version 4.5
      // 378675 Version 4.5.1
      // 378758 Version 4.5.1 (With Windows Update )
      // 379893 Version 4.5.2
      // 393295 Version 4.6
      // 393297 Version 4.6

      // 394254 Version 4.6.1
      // 394271 Version 4.6.1 (With Windows Update )

      // 394802 Version 4.6.2
      // 394806 Version 4.6.2

      // 460798 Version 4.7
      // 460805 Version 4.7
      // 461308 Version 4.7.1
      // 461310 Version 4.7.1

      // 461808 Version 4.7.2
      // 461814 Version 4.7.2

      int defaultval = new int();
      // GetValue returns null when the key is missing, which ?? turns into 0, and returns
      // defaultval 0 when only the value name is missing. Both cases give the "smaller than 4.6"
      // text. The (int) cast needs the stored value to be an integer.
      int release = (int)(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full", "Release", defaultval) ?? defaultval);
      // Every release below 393295 is reported as older than 4.6, with no finer detail.
      if (release < 393295) return Translator.GetString("Framework") + " " + Translator.GetString("SmallerThan") + " 4.6";
      // Only the exact release numbers listed map to a version; for example, 461310 gives the
      // Framework text followed by " 4.7.1".
      if (release == 393295) return Translator.GetString("Framework") + " 4.6";
      if (release == 393297) return Translator.GetString("Framework") + " 4.6";

      if (release == 394254) return Translator.GetString("Framework") + " 4.6.1";
      if (release == 394271) return Translator.GetString("Framework") + " 4.6.1";

      if (release == 394802) return Translator.GetString("Framework") + " 4.6.2";
      if (release == 394806) return Translator.GetString("Framework") + " 4.6.2";

      if (release == 460798) return Translator.GetString("Framework") + " 4.7";
      if (release == 460805) return Translator.GetString("Framework") + " 4.7";
      if (release == 461308) return Translator.GetString("Framework") + " 4.7.1";
      if (release == 461310) return Translator.GetString("Framework") + " 4.7.1";

      if (release == 461808) return Translator.GetString("Framework") + " 4.7.2";
      if (release == 461814) return Translator.GetString("Framework") + " 4.7.2";

      // Any value from 393295 up that matched none of the lines above lands here, including
      // numbers that fall between listed ones.
      return Translator.GetString("Framework") + " " + Translator.GetString("HigherThan") + " 4.7.2";
    }

    public static bool IsLorvoRaInstalled()
    {
      // Uses the same threshold as the startup gate: true once a major version of 1 or more is
      // recorded.
      if (1 <= ProductMajorVersion()) return true;
      return false;
    }

    public static string GetGlobalDataDirectory()
    {
      return lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
    }

    public static string GetPrivateDataDirectory()
    {
      return lorvoRa.bradelor.Environment.GetPrivateDataDirectory();
    }

    public static string GetProgramDirectory()
    {
      return lorvoRa.bradelor.Environment.GetProgramDirectory();
    }

    public static int ProductMajorVersion()
    {
      int? intValue = 0;
      // A missing key, a missing value or a non-integer value makes the as-cast yield null, which
      // returns 0. An exception leaves the initial 0 in place, so the caller gets 0 rather than a
      // failure.
      try { intValue = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\Config\\", "VersionMajor", null) as int?; }
      catch (Exception e) { }
      if (!intValue.HasValue) return 0;
      return intValue.Value;
    }

    public static string GetVersion()
    {
      return lorvoRa.bradelor.Environment.GetVersion();
    }

    public static string ProductVersion()
    {
      string value = "";
      // Follows the same pattern as ProductMajorVersion. A missing or non-string value yields
      // null, which becomes an empty string, and an exception leaves the empty start value.
      try { value = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\Config\\", "Version", null) as string; }
      catch (Exception e) { }
      if (value == null) return "";
      return value;
    }

    public static string GetProductName()
    {
      return "lorvoRa";
    }

    public static bool IsV8DesignAvailable()
    {
      // True only for major version 8 or higher; a missing version reads as 0 and gives false.
      if (ProductMajorVersion() <= 7) return false;
      return true;
    }

    public static bool IsExtendedAudit()
    {
      // Checks module number 387, which Conformity shares.
      return IsModuleTrue(Module.ExtendedAudit);
    }

    public static bool IsModuleTrue(Module i)
    {
      return lorvoRa.bradelor.Environment.IsModuleTrue((int)i);
    }

    public static bool IsProfileTrue(Profile i)
    {
      return lorvoRa.bradelor.Environment.IsProfileTrue((int)i);
    }

    public static bool SetProfile(Profile i, bool Status, bool WriteFile = true)
    {
      return lorvoRa.bradelor.Environment.SetProfile((int)i, Status, WriteFile);
    }

    public static bool IsRandD()
    {
      return lorvoRa.bradelor.Environment.IsRandD();
    }

    public static int GetDefaultStore()
    {
      return lorvoRa.bradelor.Environment.GetDefaultStore();
    }

    public static string CockpitTitle()
    {
      string title = Translator.GetString("GoBD_Cockpit");
      // Germany gets the GoBD_Cockpit text; every other country, including Undefined, gets
      // RkSv_Cockpit.
      if (Country.Germany != GetCountryCode()) title = Translator.GetString("RkSv_Cockpit");
      return title;
    }

    public static string GetCurrentBranchName()
    {
      return lorvoRa.bradelor.Environment.GetCurrentBranchName();
    }

    public static string GetCurrentBranchStreet()
    {
      return lorvoRa.bradelor.Environment.GetCurrentBranchStreet();
    }

    public static string GetCurrentBranchPostalCode()
    {
      return lorvoRa.bradelor.Environment.GetCurrentBranchPostalCode();
    }

    public static string GetCurrentBranchLocation()
    {
      return lorvoRa.bradelor.Environment.GetCurrentBranchLocation();
    }

    public static string GetArchiveDirectory()
    {
      return lorvoRa.bradelor.Environment.GetArchiveDirectory();
    }

    public static string GetSortableTimeStamp()
    {
      return lorvoRa.bradelor.Environment.GetSortableTimeStamp();
    }

    public static string GetSortableTimeStampWithHyphen()
    {
      return lorvoRa.bradelor.Environment.GetSortableTimeStampWithHyphen();
    }

    public static string ConvertSortableTimeStampToString(string sStamp)
    {
      // Expects the stamp to start with digits laid out as yyyyMMdd: characters 0–3 are the year,
      // 4–5 the month and 6–7 the day. Anything after that is ignored, so a time part is dropped.
      // Shorter input throws ArgumentOutOfRangeException and non-digits throw FormatException. The
      // "d" format gives the current culture's short date.
      return new DateTime(Int32.Parse(sStamp.Substring(0,4)), Int32.Parse(sStamp.Substring(4, 2)), Int32.Parse(sStamp.Substring(6, 2))).ToString("d");
    }

    public static DateTime ConvertSortableTimeStampToDateTime(string sStamp)
    {
      // Parses like ConvertSortableTimeStampToString and returns midnight of that day with an
      // unspecified DateTimeKind.
      return new DateTime(Int32.Parse(sStamp.Substring(0, 4)), Int32.Parse(sStamp.Substring(4, 2)), Int32.Parse(sStamp.Substring(6, 2)));
    }

    public static string GetTextSortableTicks()
    {
      return lorvoRa.bradelor.Environment.GetTextSortableTicks();
    }

    public static string GetCulture()
    {
      return lorvoRa.bradelor.Environment.GetCultureName();
    }

    /// <summary>
    /// Returns the same culture name string as GetCulture, not a CultureInfo object.
    /// </summary>
    public static string GetCultureInfo()
    {
      return lorvoRa.bradelor.Environment.GetCultureName();
    }

    public static Country GetCountryCode()
    {
      return (Country)lorvoRa.bradelor.Environment.GetCountryCode();
    }

    public static string GetAuditModule()
    {
      return lorvoRa.bradelor.Environment.GetAuditModule();
    }

    public static string GetAuditUserName()
    {
      return lorvoRa.bradelor.Environment.GetAuditUserName();
    }

    public static string GetAuditLocation()
    {
      return lorvoRa.bradelor.Environment.GetAuditLocation();
    }

    public static string GetCurrency(bool bISO = true)
    {
      return lorvoRa.bradelor.Environment.GetCurrency(bISO);
    }

    public static string GetAuditCompanyName(int StoreID = -1)
    {
      // StoreID -1 is passed through unchanged here and in the audit and tax getters below;
      // bradelor decides what it selects.
      return lorvoRa.bradelor.Environment.GetAuditCompanyName(StoreID);
    }

    public static string GetAuditCompanyId(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditCompanyId(StoreID);
    }

    public static string GetAuditBuildingNo(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditBuildingNo(StoreID);
    }

    public static string GetAuditStreetName(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditStreetName(StoreID);
    }

    public static string GetAuditCity(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditCity(StoreID);
    }

    public static string GetAuditPostalCode(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditPostalCode(StoreID);
    }

    public static string GetAuditRegion(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditRegion(StoreID);
    }

    public static string GetAuditCountry(bool ISO = false, int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditCountry(ISO, StoreID);
    }

    public static string GetTaxEntity(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetTaxEntity(StoreID);
    }

    public static string GetFiscalYear(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetFiscalYear(StoreID);
    }

    public static string GetAuditContactEmail(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditContactEmail(StoreID);
    }

    public static string GetAuditContactFax(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditContactFax(StoreID);
    }

    public static string GetAuditContactWebsite(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditContactWebsite(StoreID);
    }

    public static string GetAuditContactPhone(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditContactPhone(StoreID);
    }

    public static string GetAuditContact(int StoreID = -1)
    {
      return lorvoRa.bradelor.Environment.GetAuditContact(StoreID);
    }

    public static string GetSoftwareId()
    {
      return lorvoRa.bradelor.Environment.GetSoftwareId();
    }

    public static Store[] GetStores()
    {
      // Store is an alias for lorvoRa.bradelor.Store, so the result holds new objects of the same
      // type.
      lorvoRa.bradelor.Store[] stores = lorvoRa.bradelor.Environment.GetStores();
      List<Store> result = new List<Store>();
      // Only these six properties are carried into each new Store; any other property keeps its
      // default.
      foreach (lorvoRa.bradelor.Store store in stores) result.Add(new Store()
      {
        Id = store.Id,
        Name = store.Name,
        IsHQ = store.IsHQ,
        IsDependent = store.IsDependent,
        IsLocal = store.IsLocal,
        NameWithIdPrefix = store.NameWithIdPrefix
      });
      return result.ToArray();
    }

    public static bool IsBranch(int StoreId)
    {
      var stores = GetStores();
      // True only when at least two stores exist and one of them has StoreId. With stores 1 and 2,
      // IsBranch(2) is true. A single-store list with Id 1 gives false, even for IsBranch(1).
      if ((stores != null) && (stores.Length >= 2))
      {
        if (stores.Where(s => s.Id == StoreId).Count() == 0) return false;
        return true;
      }
      else return false;
    }

    public static bool IsHQ(int StoreId)
    {
      // Reads bradelor's store list directly rather than through GetStores, and is true only when
      // the matching store is flagged IsHQ.
      foreach (var store in lorvoRa.bradelor.Environment.GetStores())
      {
        if(StoreId == store.Id && store.IsHQ == true) return true;
      }
      return false;
    }

    public static Store GetStore(int Id)
    {
      lorvoRa.bradelor.Store[] stores = lorvoRa.bradelor.Environment.GetStores();
      // When no Id matches, this default Store is returned instead of null, so a miss cannot be
      // detected by a null check.
      Store resultStore = new Store();
      foreach(lorvoRa.bradelor.Store store in stores)
      {
        if(Id == store.Id)
        {
          // NameWithIdPrefix is rebuilt here as the Id padded to three digits, a space and the
          // name; for example, Id 7 and name Main give "007 Main". GetStores instead keeps
          // bradelor's own value.
          resultStore = new Store()
          {Id = store.Id, Name = store.Name, IsHQ = store.IsHQ, IsDependent = store.IsDependent, IsLocal = store.IsLocal, NameWithIdPrefix = String.Format("{0:D3} ", Id) + store.Name };
          return resultStore;
        }
      }
      return resultStore;
    }

    public static string GetStoreTaxAdministrationName(int StoreID)
    {
      return lorvoRa.bradelor.Environment.GetStoreTaxAdministrationName(StoreID);
    }

    public static string GetStoreTaxAdministrationId(int StoreID)
    {
      return lorvoRa.bradelor.Environment.GetStoreTaxAdministrationId(StoreID);
    }

    public static string GetStoreTaxAdministrationMandate(int StoreID, int Mandate = 1)
    {
      // Only Mandate 1 or 2 reaches bradelor; any other number returns an empty string.
      if (Mandate == 1) return lorvoRa.bradelor.Environment.GetStoreTaxAdministrationMandate1(StoreID);
      if (Mandate == 2) return lorvoRa.bradelor.Environment.GetStoreTaxAdministrationMandate2(StoreID);
      return "";
    }

    public static string GetStoreVATNumber(int StoreID)
    {
      return lorvoRa.bradelor.Environment.GetStoreVATNumber(StoreID);
    }

    public static string GetStoreTaxAdministrationCode(int StoreID)
    {
      return lorvoRa.bradelor.Environment.GetStoreTaxAdministrationCode(StoreID);
    }

    public static string GetStoreCostCentre(int StoreID, int Centre = 1)
    {
      // Uses the same selection rule as the mandate getter: only Centre 1 or 2 is looked up.
      if (Centre == 1) return lorvoRa.bradelor.Environment.GetStoreCostCentre1(StoreID);
      if (Centre == 2) return lorvoRa.bradelor.Environment.GetStoreCostCentre2(StoreID);
      return "";
    }

    #region ...Installed methods...

    /// <summary>
    /// Each of these methods forwards to bradelor and returns nothing to the caller.
    /// </summary>
    public static void Noah440Installed()
    {
      lorvoRa.bradelor.Environment.Noah440Installed();
    }

    public static void Noah491Installed()
    {
      lorvoRa.bradelor.Environment.Noah491Installed();
    }

    public static void Noah410Installed()
    {
      lorvoRa.bradelor.Environment.Noah410Installed();
    }

    public static void Noah413Installed()
    {
      lorvoRa.bradelor.Environment.Noah413Installed();
    }

    public static void Noah415Installed()
    {
      lorvoRa.bradelor.Environment.Noah415Installed();
    }

    public static void Noah416Installed()
    {
      lorvoRa.bradelor.Environment.Noah416Installed();
    }
    #endregion

  }

}
