/*
 * Maps the current thread's culture to a continent and then to a cloud region. It also supplies
 * static helpers that launch processes and test strings against patterns, and it reads byte
 * payloads that another process publishes in named memory-mapped files. The culture path works in
 * steps: ContinentFromCurrentCulture takes the culture's two-letter region code, finds it in a
 * country-to-continent table and turns the continent abbreviation into a Continent.
 * CloudDataCenterFromCurrentCulture then narrows that to America or Europe, and ToGeoLocation
 * turns the data center into an Area. The memory-mapped readers share one layout, a 32-bit length
 * at offset 0 followed by that many bytes from offset 4, and they return a fallback when the map
 * can't be opened or read.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.IO.MemoryMappedFiles;
using static lorvoRa.welritra.Resources;
using static lorvoRa.welritra.GeoLocation;

namespace lorvoRa.welritra
{
    public enum CloudDataCenter
    {
        Europe,
        America,
        Germany,
        Japan
    }
    public enum Continent
    {
        Unknown,
        Europe,
        Asia,
        NorthAmerica,
        Africa,
        Antarctica,
        SouthAmerica,
        AustraliaOceania
    }
    public class GeoLocation
    {
        private static string[,] ContinentToFullName = new string[,]
        {
            {"EU", "Europe"},
            {"AS", "Asia"},
            {"NA", "North America"},
            {"AF", "Africa"},
            {"AN", "Antarctica"},
            {"SA", "South America"},
            {"OC", "Australia/Oceania"}
        };
        public enum Area : int
        {
            None,
            CentralUS,
            SouthCentralUS,
            NorthCentralUS,
            WestUS,
            EastUS,
            NorthEurope,
            WestEurope,
            World,
            EU,
            ASIA,
            JP,
            AU,
            NZ,
            CN,
        }
        /// <summary>
        /// Chains the three culture steps. For example, culture "en-US" gives region "US", which
        /// the table maps to "NA", then NorthAmerica, then America, then CentralUS.
        /// </summary>
        public static Area GeoLocationFromCurrentCulture()
        {
            return ToGeoLocation(CloudDataCenterFromCurrentCulture());
        }
        /// <summary>
        /// NorthEurope is the starting value and only America replaces it with something else, so
        /// Germany and Japan also come back as NorthEurope.
        /// </summary>
        public static GeoLocation.Area ToGeoLocation(CloudDataCenter cdc)
        {
            GeoLocation.Area area = Area.NorthEurope;
            switch (cdc)
            {
                case CloudDataCenter.Europe:
                    area = Area.NorthEurope;
                    break;
                case CloudDataCenter.America:
                    area = Area.CentralUS;
                    break;
            }
            return area;
        }

        /// <summary>
        /// Only NorthAmerica leads to America, and every other continent, including Unknown, leads
        /// to Europe. For example, "ja-JP" gives "JP", then "AS", then Asia, and so Europe.
        /// </summary>
        public static CloudDataCenter CloudDataCenterFromCurrentCulture()
        {
            if (ContinentFromCurrentCulture() == Continent.NorthAmerica)
            {
                return CloudDataCenter.America;
            }
            return CloudDataCenter.Europe;
        }
        public static Continent ContinentFromCurrentCulture()
        {
            // RegionInfo is built from the culture name, and nothing here catches an exception
            // from that constructor, so any such exception reaches the caller.
            string abbreviation = ContinentFromCountry(new System.Globalization.RegionInfo(Thread.CurrentThread.CurrentCulture.Name).TwoLetterISORegionName);
            return ContinentFromAbbreviation(abbreviation);
        }
        /// <summary>
        /// Pairs a two-letter country code in column 0 with a continent abbreviation in column 1,
        /// searched top to bottom by ContinentFromCountry. Column 0 is only compared with country
        /// codes, so the key "NA" (mapped to "AF") never mixes with the continent value "NA" that
        /// ContinentFromAbbreviation reads.
        /// </summary>
        private static string[,] CountryContinent = new string[,]
        {
            {"AD", "EU"},
            {"AE", "AS"},
            {"AF", "AS"},
            {"AG", "NA"},
            {"AI", "NA"},
            {"AL", "EU"},
            {"AM", "AS"},
            {"AN", "NA"},
            {"AO", "AF"},
            {"AP", "AS"},
            {"AQ", "AN"},
            {"AR", "SA"},
            {"AS", "OC"},
            {"AT", "EU"},
            {"AU", "OC"},
            {"AW", "NA"},
            {"AX", "EU"},
            {"AZ", "AS"},
            {"BA", "EU"},
            {"BB", "NA"},
            {"BD", "AS"},
            {"BE", "EU"},
            {"BF", "AF"},
            {"BG", "EU"},
            {"BH", "AS"},
            {"BI", "AF"},
            {"BJ", "AF"},
            {"BL", "NA"},
            {"BM", "NA"},
            {"BN", "AS"},
            {"BO", "SA"},
            {"BR", "SA"},
            {"BS", "NA"},
            {"BT", "AS"},
            {"BV", "AN"},
            {"BW", "AF"},
            {"BY", "EU"},
            {"BZ", "NA"},
            {"CA", "NA"},
            {"CC", "AS"},
            {"CD", "AF"},
            {"CF", "AF"},
            {"CG", "AF"},
            {"CH", "EU"},
            {"CI", "AF"},
            {"CK", "OC"},
            {"CL", "SA"},
            {"CM", "AF"},
            {"CN", "AS"},
            {"CO", "SA"},
            {"CR", "NA"},
            {"CU", "NA"},
            {"CV", "AF"},
            {"CX", "AS"},
            {"CY", "AS"},
            {"CZ", "EU"},
            {"DE", "EU"},
            {"DJ", "AF"},
            {"DK", "EU"},
            {"DM", "NA"},
            {"DO", "NA"},
            {"DZ", "AF"},
            {"EC", "SA"},
            {"EE", "EU"},
            {"EG", "AF"},
            {"EH", "AF"},
            {"ER", "AF"},
            {"ES", "EU"},
            {"ET", "AF"},
            {"EU", "EU"},
            {"FI", "EU"},
            {"FJ", "OC"},
            {"FK", "SA"},
            {"FM", "OC"},
            {"FO", "EU"},
            {"FR", "EU"},
            {"FX", "EU"},
            {"GA", "AF"},
            {"GB", "EU"},
            {"GD", "NA"},
            {"GE", "AS"},
            {"GF", "SA"},
            {"GG", "EU"},
            {"GH", "AF"},
            {"GI", "EU"},
            {"GL", "NA"},
            {"GM", "AF"},
            {"GN", "AF"},
            {"GP", "NA"},
            {"GQ", "AF"},
            {"GR", "EU"},
            {"GS", "AN"},
            {"GT", "NA"},
            {"GU", "OC"},
            {"GW", "AF"},
            {"GY", "SA"},
            {"HK", "AS"},
            {"HM", "AN"},
            {"HN", "NA"},
            {"HR", "EU"},
            {"HT", "NA"},
            {"HU", "EU"},
            {"ID", "AS"},
            {"IE", "EU"},
            {"IL", "AS"},
            {"IM", "EU"},
            {"IN", "AS"},
            {"IO", "AS"},
            {"IQ", "AS"},
            {"IR", "AS"},
            {"IS", "EU"},
            {"IT", "EU"},
            {"JE", "EU"},
            {"JM", "NA"},
            {"JO", "AS"},
            {"JP", "AS"},
            {"KE", "AF"},
            {"KG", "AS"},
            {"KH", "AS"},
            {"KI", "OC"},
            {"KM", "AF"},
            {"KN", "NA"},
            {"KP", "AS"},
            {"KR", "AS"},
            {"KW", "AS"},
            {"KY", "NA"},
            {"KZ", "AS"},
            {"LA", "AS"},
            {"LB", "AS"},
            {"LC", "NA"},
            {"LI", "EU"},
            {"LK", "AS"},
            {"LR", "AF"},
            {"LS", "AF"},
            {"LT", "EU"},
            {"LU", "EU"},
            {"LV", "EU"},
            {"LY", "AF"},
            {"MA", "AF"},
            {"MC", "EU"},
            {"MD", "EU"},
            {"ME", "EU"},
            {"MF", "NA"},
            {"MG", "AF"},
            {"MH", "OC"},
            {"MK", "EU"},
            {"ML", "AF"},
            {"MM", "AS"},
            {"MN", "AS"},
            {"MO", "AS"},
            {"MP", "OC"},
            {"MQ", "NA"},
            {"MR", "AF"},
            {"MS", "NA"},
            {"MT", "EU"},
            {"MU", "AF"},
            {"MV", "AS"},
            {"MW", "AF"},
            {"MX", "NA"},
            {"MY", "AS"},
            {"MZ", "AF"},
            {"NA", "AF"},
            {"NC", "OC"},
            {"NE", "AF"},
            {"NF", "OC"},
            {"NG", "AF"},
            {"NI", "NA"},
            {"NL", "EU"},
            {"NO", "EU"},
            {"NP", "AS"},
            {"NR", "OC"},
            {"NU", "OC"},
            {"NZ", "OC"},
            {"OM", "AS"},
            {"PA", "NA"},
            {"PE", "SA"},
            {"PF", "OC"},
            {"PG", "OC"},
            {"PH", "AS"},
            {"PK", "AS"},
            {"PL", "EU"},
            {"PM", "NA"},
            {"PN", "OC"},
            {"PR", "NA"},
            {"PS", "AS"},
            {"PT", "EU"},
            {"PW", "OC"},
            {"PY", "SA"},
            {"QA", "AS"},
            {"RE", "AF"},
            {"RO", "EU"},
            {"RS", "EU"},
            {"RU", "EU"},
            {"RW", "AF"},
            {"SA", "AS"},
            {"SB", "OC"},
            {"SC", "AF"},
            {"SD", "AF"},
            {"SE", "EU"},
            {"SG", "AS"},
            {"SH", "AF"},
            {"SI", "EU"},
            {"SJ", "EU"},
            {"SK", "EU"},
            {"SL", "AF"},
            {"SM", "EU"},
            {"SN", "AF"},
            {"SO", "AF"},
            {"SR", "SA"},
            {"ST", "AF"},
            {"SV", "NA"},
            {"SY", "AS"},
            {"SZ", "AF"},
            {"TC", "NA"},
            {"TD", "AF"},
            {"TF", "AN"},
            {"TG", "AF"},
            {"TH", "AS"},
            {"TJ", "AS"},
            {"TK", "OC"},
            {"TL", "AS"},
            {"TM", "AS"},
            {"TN", "AF"},
            {"TO", "OC"},
            {"TR", "EU"},
            {"TT", "NA"},
            {"TV", "OC"},
            {"TW", "AS"},
            {"TZ", "AF"},
            {"UA", "EU"},
            {"UG", "AF"},
            {"UM", "OC"},
            {"US", "NA"},
            {"UY", "SA"},
            {"UZ", "AS"},
            {"VA", "EU"},
            {"VC", "NA"},
            {"VE", "SA"},
            {"VG", "NA"},
            {"VI", "NA"},
            {"VN", "AS"},
            {"VU", "OC"},
            {"WF", "OC"},
            {"WS", "OC"},
            {"YE", "AS"},
            {"YT", "AF"},
            {"ZA", "AF"},
            {"ZM", "AF"},
            {"ZW", "AF"}
        };
        /// <summary>
        /// Same two steps as ContinentFromCurrentCulture but for a code passed in. A code missing
        /// from the table ends up as Europe, because ContinentFromCountry falls back to "EU".
        /// </summary>
        private static Continent GetGeolocationFreeGeoIp(string CountryCode)
        {
            string abbreviation = ContinentFromCountry(CountryCode);
            Continent continent = ContinentFromAbbreviation(abbreviation);
            return continent;
        }

        /// <summary>
        /// Accepts only the seven abbreviations used in column 1 of the table. Any other string,
        /// including null, which a C# string switch sends to default, gives Unknown.
        /// </summary>
        private static Continent ContinentFromAbbreviation(string Abbreviation)
        {
            Continent continent = Continent.Unknown;
            switch (Abbreviation)
            {
                case "EU":
                    continent = Continent.Europe;
                    break;
                case "AS":
                    continent = Continent.Asia;
                    break;
                case "NA":
                    continent = Continent.NorthAmerica;
                    break;
                case "AF":
                    continent = Continent.Africa;
                    break;
                case "AN":
                    continent = Continent.Antarctica;
                    break;
                case "SA":
                    continent = Continent.SouthAmerica;
                    break;
                case "OC":
                    continent = Continent.AustraliaOceania;
                    break;
                default:
                    {
                        continent = Continent.Unknown;
                        break;
                    }
            }
            return continent;
        }


        /// <summary>
        /// The comparison uses string ==, which is ordinal and case-sensitive, so "us" does not
        /// match "US" and falls through to the fallback.
        /// </summary>
        private static string ContinentFromCountry(string CountryCode)
        {
            for (int i = 0; i < CountryContinent.GetLength(0); i++)
            {
                if (CountryContinent[i, 0] == CountryCode)
                {
                    return CountryContinent[i, 1];
                }
            }
            // A region that is not listed resolves to Europe rather than Unknown, so
            // ContinentFromCurrentCulture only returns Unknown if the table itself holds an
            // abbreviation outside the seven.
            return "EU";
        }
        public string IP { get; private set; }

        public string CountryCode { get; private set; }

        public string CountryName { get; private set; }

        public string RegionCode { get; private set; }

        public string RegionName { get; private set; }

        public string City { get; private set; }

        public string ZipCode { get; private set; }

        public string TimeZone { get; private set; }

        public string Latitude { get; private set; }

        public string Longitude { get; private set; }

        public string MetroCode { get; private set; }
    }
    public class Helper
    {
        /// <summary>
        /// Runs CreateProcess on a thread-pool thread. The returned task completes when the child
        /// exits, and an exception from starting the process is stored in the task rather than
        /// thrown to the caller.
        /// </summary>
        public static Task CreateProcessAsync(string Program, string Command, string WorkingDirectory = "")
        {
            return Task.Run(() => CreateProcess(Program, Command, WorkingDirectory));
        }

        public static Task OpenDocumentAsync(string Document)
        {
            return Task.Run(() => OpenDocument(Document));
        }

        /// <summary>
        /// Process.Start returns null when no new process was started for the document. In that
        /// case the method returns at once without waiting.
        /// </summary>
        public static void OpenDocument(string Document)
        {
            using (Process process = Process.Start(Document))
            {
                if (process == null)
                    return;
                // Blocks until the opened program exits, which is why OpenDocumentAsync moves this
                // call off the caller's thread.
                process.WaitForExit();
                int ExitCode = process.ExitCode;
            }
        }
        public static void CreateProcess(string Program, string Command, string WorkingDirectory = "")
        {
            // With UseShellExecute false, Program must name an executable rather than a document.
            // An empty WorkingDirectory means the child starts in this process's current
            // directory, and CreateNoWindow keeps console programs from opening a console window.
            using (Process process = Process.Start(new ProcessStartInfo()
            {
                Arguments = Command,
                FileName = Program,
                WindowStyle = ProcessWindowStyle.Normal,
                CreateNoWindow = true,
                WorkingDirectory = WorkingDirectory,
                UseShellExecute = false
            }))
            {
                // Blocks until the child exits, so CreateProcessAsync's task tracks the child's
                // whole run.
                process.WaitForExit();
                int ExitCode = process.ExitCode;
            }
        }
        /// <summary>
        /// char.IsNumber accepts any Unicode numeric character, such as '½', not just 0 to 9, and
        /// there is no length cap. So "12½" returns true, and a true result doesn't mean int.Parse
        /// will succeed.
        /// </summary>
        public static bool IsNumber(string TextString)
        {
            if (string.IsNullOrEmpty(TextString))
                return false;
            foreach (char c in TextString)
            {
                if (!char.IsNumber(c))
                    return false;
            }
            return true;
        }
        public static bool IsMailAddress(string TextString)
        {
            Regex Rgx = new Regex(@"[a-z0-9!#$%&'*+\/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+\/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)*[a-z0-9](?:[a-z0-9-]*[a-z0-9])");
            if (Rgx.IsMatch(TextString))
                return true;
            return false;
        }
        public static bool IsBase64Encoding(string TextString)
        {
            // Anchored, so the whole string must be groups of four characters from the Base64
            // alphabet, optionally ending in one or two '=' padding characters. "abcd" and "abc="
            // match, while "abc" or any text with a space or line break fails.
            Regex Rgx = new Regex(@"^([A-Za-z0-9+/]{4})*([A-Za-z0-9+/]{3}=|[A-Za-z0-9+/]{2}==)?$");
            if (Rgx.IsMatch(TextString))
                return true;
            return false;
        }
        public static bool IsGuid(string TextString)
        {
            // Unanchored, so a GUID embedded in longer text, such as one wrapped in braces,
            // returns true. The 32-digit form without hyphens fails.
            Regex Rgx = new Regex(@"([0-9A-Fa-f]{8}[-][0-9A-Fa-f]{4}[-][0-9A-Fa-f]{4}[-][0-9A-Fa-f]{4}[-][0-9A-Fa-f]{12})");
            if (Rgx.IsMatch(TextString))
                return true;
            return false;
        }
        public static bool ValidateStrongPassword(string Password)
        {
            // A password must pass five checks in turn: a minimum length, a digit, a lowercase
            // letter, an uppercase letter and a symbol from the listed set.
            if (string.IsNullOrEmpty(Password) || string.IsNullOrWhiteSpace(Password))
                return false;
            // Because the pattern is unanchored, this only enforces at least 8 characters without
            // a line break. A 20-character password still passes.
            Regex Rgx = new Regex(@".{8,15}");
            if (!Rgx.IsMatch(Password))
                return false;
            Rgx = new Regex(@"[0-9]+");
            if (!Rgx.IsMatch(Password))
                return false;
            Rgx = new Regex(@"[a-z]+");
            if (!Rgx.IsMatch(Password))
                return false;
            Rgx = new Regex(@"[A-Z]+");
            if (!Rgx.IsMatch(Password))
                return false;
            // Space, quotes and backslash are not in this set, so a password whose only
            // non-alphanumeric character is a space fails here.
            Rgx = new Regex(@"[!@#$%^&*()_+=\[{\]};:<>|./?,-]");
            if (!Rgx.IsMatch(Password))
                return false;
            return true;
        }
        /// <summary>
        /// Has no null check, so null throws ArgumentNullException from IsMatch. The unanchored
        /// ".{4,8}" only sets a minimum of 4, so "Abc1" passes and so does any longer mix of digit,
        /// lowercase and uppercase.
        /// </summary>
        public static bool ValidateWeakPassword(string Password)
        {
            Regex Rgx = new Regex(@".{4,8}");
            if (!Rgx.IsMatch(Password))
                return false;
            Rgx = new Regex(@"[0-9]+");
            if (!Rgx.IsMatch(Password))
                return false;
            Rgx = new Regex(@"[a-z]+");
            if (!Rgx.IsMatch(Password))
                return false;
            Rgx = new Regex(@"[A-Z]+");
            if (!Rgx.IsMatch(Password))
                return false;
            return true;
        }
        /// <summary>
        /// A login needs at least one lowercase letter, at least one uppercase letter and at least
        /// 4 characters, with no upper limit since ".{4,15}" is unanchored. "Alex" passes, while
        /// "alex" and "ALEX" fail.
        /// </summary>
        public static bool ValidateLogin(string Name)
        {
            if (string.IsNullOrWhiteSpace(Name) || string.IsNullOrEmpty(Name))
                return false;
            Regex Rgx = new Regex(@"[a-z]+");
            if (!Rgx.IsMatch(Name))
                return false;
            Rgx = new Regex(@"[A-Z]+");
            if (!Rgx.IsMatch(Name))
                return false;
            Rgx = new Regex(@".{4,15}");
            if (!Rgx.IsMatch(Name))
                return false;
            return true;
        }

        /// <summary>
        /// Returns true, meaning reject, also for null or empty text or a length outside Min to
        /// Max. A negative Min or Max turns that bound off. With Min 3 and Max 10, "ab" returns
        /// true. Digits, '.' and '-' are not listed, so "a.b-1" with no bounds returns false.
        /// </summary>
        public static bool TextContainsSpecialCharacter(string Text, int Min = -1, int Max = -1)
        {
            if (string.IsNullOrEmpty(Text) || (Min >= 0 && Text.Length < Min) || (Max >= 0 && Text.Length > Max))
                return true;
            if (Text.Contains(" ") || Text.Contains("_") || Text.Contains(@"'") || Text.Contains(@""""))
                return true;
            if (Text.Contains("Ä") || Text.Contains("Ö") || Text.Contains("Ü") || Text.Contains("ä") || Text.Contains("ö") || Text.Contains("ü"))
                return true;
            if (Text.Contains("ß") || Text.Contains("%") || Text.Contains("=") || Text.Contains("#") || Text.Contains(";") || Text.Contains("Á"))
                return true;
            if (Text.Contains("À") || Text.Contains("á") || Text.Contains("à") || Text.Contains("Í") || Text.Contains("Ì") || Text.Contains("í"))
                return true;
            if (Text.Contains("ì") || Text.Contains("Ó") || Text.Contains("Ò") || Text.Contains("ó") || Text.Contains("ò") || Text.Contains("Ú"))
                return true;
            if (Text.Contains("Ù") || Text.Contains("ú") || Text.Contains("ù") || Text.Contains("É") || Text.Contains("È") || Text.Contains("é"))
                return true;
            if (Text.Contains("è") || Text.Contains("Ë") || Text.Contains("ë") || Text.Contains("@") || Text.Contains("*") || Text.Contains("$"))
                return true;
            if (Text.Contains("!") || Text.Contains("^") || Text.Contains("_") || Text.Contains("~") || Text.Contains("[") || Text.Contains("]"))
                return true;
            if (Text.Contains("{") || Text.Contains("}") || Text.Contains("&") || Text.Contains("<") || Text.Contains(">") || Text.Contains("|"))
                return true;
            if (Text.Contains(@"\"))
                return true;
            return false;
        }
    }
    public class Resources
    {
        public enum ButtonKind : uint
        {
            Undefined = 0u
        };
        public static byte[] GetImageFromMemoryMappedFile(string MapName)
        {
            byte[] Out;
            try
            {
                // OpenExisting only opens a map that another process has already created under
                // "lorvoRa." plus MapName. When none exists it throws, and the catch below handles
                // that.
                using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(@"lorvoRa." + MapName))
                {
                    using (MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor())
                    {
                        // The first 4 bytes hold the payload length, so a length of 1024 reads
                        // bytes 4 to 1027. A negative length makes the array allocation throw, and
                        // a length larger than the view makes ReadArray throw. Both land in the
                        // catch.
                        Out = new byte[accessor.ReadInt32(0)];
                        accessor.ReadArray(4, Out, 0, Out.Length);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure returns the embedded DefaultButton image, so callers get image bytes
                // instead of an exception and can't tell a missing map from a published one.
                return global::welritra.Properties.Resources.DefaultButton;
            }
            return Out;
        }
        /// <summary>
        /// Uses the same length-prefixed layout as GetImageFromMemoryMappedFile and decodes the
        /// payload as UTF-8. Every failure is swallowed and gives "", so callers must check for
        /// that before using the result as a path.
        /// </summary>
        public static string GetGlobalDataPathFromMemoryMappedFile()
        {
            try
            {
                using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(@"lorvoRa.GlobalDataPath"))
                {
                    using (MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor())
                    {
                        byte[] PathInArray = new byte[accessor.ReadInt32(0)];
                        accessor.ReadArray(4, PathInArray, 0, PathInArray.Length);
                        string PathOut = Encoding.UTF8.GetString(PathInArray);
                        return PathOut;
                    }
                }
            }
            catch
            {
            }
            return "";
        }
        /// <summary>
        /// Same as GetGlobalDataPathFromMemoryMappedFile except for the map name, including the ""
        /// result on any failure.
        /// </summary>
        public static string GetProgramPathFromMemoryMappedFile()
        {
            try
            {
                using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(@"lorvoRa.ProgramPath"))
                {
                    using (MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor())
                    {
                        byte[] PathInArray = new byte[accessor.ReadInt32(0)];
                        accessor.ReadArray(4, PathInArray, 0, PathInArray.Length);
                        string PathOut = Encoding.UTF8.GetString(PathInArray);
                        return PathOut;
                    }
                }
            }
            catch
            {
            }
            return "";
        }
    }
}
