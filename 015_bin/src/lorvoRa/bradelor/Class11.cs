using Microsoft.Win32;
using System;

namespace lorvoRa.bradelor
{
    /// <summary>
    /// Provides information about the system environment
    /// </summary>
    public partial class Environment
    {
        /// <summary>
        /// Held boxed as a ValueType, so every read must unbox it with a cast to DateTime, as
        /// SerialdateToDateTime does.
        /// </summary>
        private static ValueType Offset1900;

        /// <summary>
        /// Runs once before the first use of the class, so Offset1900 is set before any method
        /// reads it.
        /// </summary>
        static Environment()
        {
            Offset1900 = new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// Starts up the environment
        /// </summary>
        /// <param name="WithFinancialPreload"></param>
        /// <returns></returns>
        public static bool Startup(bool WithFinancialPreload)
        {
            // The result is always true; the flag only picks which Module1 call runs.
            if (WithFinancialPreload)
                Module1.afkw();
            else
                Module1.afky(); 
            return true;
        }

        /// <summary>
        /// Starts up the environment with ZApp
        /// </summary>
        /// <returns></returns>
        public static bool StartupWithZApp()
        {
            // Runs Module1.afmc first, then the same call that Startup(true) makes.
            Module1.afmc();
            Module1.afkw();
            return true;

        }

        /// <summary>
        /// Should be called at the very end of a program to clear and clean things!
        /// </summary>
        /// <returns></returns>
        public static bool Cleanup()
        {
            Module1.afkx();
            return true;
        }

        /// <summary>
        /// Checks for R&amp;D release
        /// </summary>
        /// <returns></returns>
        public static bool IsRandD()
        {
            return Module1.aflw();
        }

        /// <summary>
        /// Check if module feature is true
        /// </summary>
        /// <param name="ModuleId"></param>
        /// <returns></returns>
        public static bool IsModuleTrue(int ModuleId)
        {
            return Module1.aflx(ModuleId);
        }

        /// <summary>
        /// Check if profile feature is true
        /// </summary>
        /// <param name="ProfileId"></param>
        /// <returns></returns>
        public static bool IsProfileTrue(int ProfileId)
        {
            return Module1.GetProfile(ProfileId);
        }

        /// <summary>
        /// Checks if SQL is installed
        /// </summary>
        /// <returns></returns>
        public static bool IsSqlInstalled()
        {
            // Only a return value of 1 counts as installed; any other value gives false.
            return Module1.aflj() == 1;
        }


        /// <summary>
        /// With this function additional profiles can be switched on or off.
        /// </summary>
        /// <param name="ProfileId"></param>
        /// <param name="Status"></param>
        /// <param name="WriteFile"></param>
        /// <returns></returns>
        public static bool SetProfile(int ProfileId, bool Status, bool WriteFile)
        {
            return Module1.afly(ProfileId, Status, WriteFile);
        }

        /// <summary>
        /// Retrieves the culture as string (hard mapping)
        /// </summary>
        /// <returns>Culture name</returns>
        public static string GetCultureName()
        {
            // Unknown codes fall back to en-US. Keep this list in step with GetLanguageName so the
            // two agree; for example, 2055 gives de-CH here and de there.
            var a_0 = Module1.aflz();
            switch (a_0)
            {
                case 1026: return "bg-BG";
                case 2055: return "de-CH";
                case 1043: return "nl-NL";
                case 2067: return "nl-BE";
                case 1031: return "de-DE";
                case 2060: return "fr-BE";
                case 3079: return "de-AT";
                case 4108: return "fr-CH";
                case 5132: return "fr-LU";
                case 5127: return "de-LI";
                case 4103: return "de-LU";
                case 3082: return "es-ES";
                case 1035: return "fi-FI";
                case 1036: return "fr-FR";
                case 2057: return "en-GB";
                case 6153: return "en-IE";
                case 1040: return "it-IT";
                case 2064: return "it-CH";
                case 1045: return "pl-PL";
                case 1038: return "hu-HU";
                default: return "en-US";
            }
        }

        /// <summary>
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// /!\ Is a wrapper to GetCultureName, if you want lang code than call synonym fn GetCultureCode
        /// </remarks>
        public static string GetCultureInfo()
        {
            // Returns the culture name as a string, not a CultureInfo object.
            return GetCultureName();
        }

        /// <summary>
        /// Retrieves the culture code
        /// </summary>
        /// <returns>Culture code as int value</returns>
        public static int GetCultureCode()
        {
            return Module1.aflz();
        }

        /// <summary>
        /// Retrieves the current country identity code
        /// </summary>
        /// <returns></returns>
        public static int GetCountryCode()
        {
            return Module1.afmb();
        }

        /// <summary>
        /// Retrieves the language as string (hard mapping)
        /// </summary>
        /// <see cref="GetCultureName()">Remarks</see>
        /// <returns></returns>
        public static string GetLanguageName()
        {
            // Returns the language part of the GetCultureName mapping for the same code; unknown
            // codes give en, matching the en-US fallback there.
            int culture = Module1.aflz();
            switch (culture)
            {
                case 1026: return "bg";
                case 1031: return "de";
                case 1035: return "fi";
                case 2055: return "de";
                case 3079: return "de";
                case 2067: return "nl";
                case 1043: return "nl";
                case 1036: return "fr";
                case 2060: return "fr";
                case 4108: return "fr";
                case 5132: return "fr";
                case 2057: return "en";
                case 6153: return "en";
                case 1038: return "hu";
                case 5127: return "de";
                case 4103: return "de";
                case 2064: return "it";
                case 1040: return "it";
                case 3082: return "es";
                case 1045: return "pl";
                default:
                    return "en";
            }
        }

        /// <summary>
        /// Retrieves the default store
        /// </summary>
        /// <returns></returns>
        public static int GetDefaultStore()
        {
            return Module1.afma();
        }

        /// <summary>
        /// fetches global data path from the registry
        /// </summary>
        /// <returns>GlobDataPath</returns>
        public static string GetGlobalDataDirectory()
        {
            // GetValue returns null when the key or the value is absent, which becomes an empty
            // string here. A value that is not a string makes the cast throw InvalidCastException.
            var reg = (string)Registry.GetValue(
                @"HKEY_CURRENT_USER\Software\GARSAVIK\Config\",
                "GlobDataPath",
                null);
            return reg ?? "";
        }

        /// <summary>
        /// fetches program path from the registry
        /// </summary>
        /// <returns>ExePath</returns>
        public static string GetProgramDirectory()
        {
            // Same null and cast rules as GetGlobalDataDirectory.
            var reg = (string)Registry.GetValue(
                @"HKEY_CURRENT_USER\Software\GARSAVIK\Config\",
                "ExePath",
                null);
            return reg ?? "";
        }

        /// <summary>
        /// fetches version from the registry
        /// </summary>
        /// <returns>Version</returns>
        public static string GetVersion()
        {
            // Same null and cast rules as GetGlobalDataDirectory.
            var reg = (string)Registry.GetValue(
                @"HKEY_CURRENT_USER\Software\GARSAVIK\Config\",
                "Version",
                null);
            return reg ?? "";
        }

        /// <summary>
        /// Fetches archive directory from GlobalDataDirectory value plus subdirectory "Archiv\\"
        /// </summary>
        /// <returns>Archive directory name with trailing backslash, or an empty string if not set</returns>
        public static string GetArchiveDirectory()
        {
            var reg = (string)Registry.GetValue(
                @"HKEY_CURRENT_USER\Software\GARSAVIK\Config\",
                "GlobDataPath",
                null);
            if (reg == null)
                return "";
            // The subdirectory is appended without a separator, so GlobDataPath must end with a
            // backslash: X:\Data\ gives X:\Data\Archiv\.
            return reg + @"Archiv\";
        }

        /// <summary>
        /// Retrieves a sortable time stamp of the local time
        /// </summary>
        /// <remarks>
        /// The returnvalue is e.g. 20181119140356432301
        /// </remarks>
        /// <returns><see cref="string"/>yyyyMMddHHmmssffffff</returns>
        public static string GetSortableTimeStamp()
        {
            // Uses local time, so stamps taken across a daylight-saving change back can sort out
            // of order. ffffff adds microseconds, giving 20 digits in all.
            DateTime T = DateTime.Now;
            return string.Format("{0:yyyyMMddHHmmssffffff}", T);
        }

        /// <summary>
        /// Retrieves SortableTimeStampWithHyphen
        /// </summary>
        /// <returns></returns>
        public static string GetSortableTimeStampWithHyphen()
        {
            DateTime T = DateTime.Now;
            return string.Format("{0:yyyy-MM-dd-HH-mm-ss-ffffff}", T);
        }

        /// <summary>
        /// Retrieves OrderIdAsString
        /// </summary>
        /// <returns></returns>
        public static string GetOrderIdAsString(int Branch, int No)
        {
            // Pads Branch to 3 digits and No to 5, e.g. 7 and 42 give 007/00042; longer numbers
            // are not cut.
            return string.Format("{0:D3}/{1:D5}", Branch, No);
        }

        /// <summary>
        /// Retrieves the ticks of the local time as text of fixed length, so that the texts sort as the times do
        /// </summary>
        /// <returns><see cref="string"/>19 digits</returns>
        public static string GetTextSortableTicks()
        {
            // Current tick counts have 18 digits, so D19 adds a leading zero. Every DateTime tick
            // count fits in 19 digits, which keeps text order and numeric order the same.
            return DateTime.Now.Ticks.ToString("D19");
        }

        /// <summary>
        /// Converts a serial date (Julian day number, 2415021 = 01.01.1900) and a time (milliseconds of the day)
        /// </summary>
        /// <returns>The local time, or 01.01.1900 if the serial date is not set</returns>
        public static DateTime SerialdateToDateTime(int Date, int Time)
        {
            DateTime T = (DateTime)Offset1900;
            // A zero or negative date returns 01.01.1900 at midnight and ignores Time.
            if (Date <= 0)
                return T;
            // E.g. Date 2415022 and Time 3600000 give 02.01.1900 01:00. Time is not range-checked,
            // so 86400000 or more rolls into later days.
            return T.AddDays(Date - 2415021).AddMilliseconds(Time);
        }
    }
}
