// Stand-in for HIMSA Noah 4 BusinessAPI (assembly BusinessAPI): Noah Mobile provisioning, app permissions and
// licence data. The Noah Mobile cloud can't be had: what is submitted is held in this process's memory.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Himsa.Noah.BusinessAPI
{
    public enum AppAccessLevel { None, Limited, Full }

    public enum GeoLocation { Automatic, JP, AU, NZ, CN, ASIA, DE, EU }

    public enum AppDataType { Date, Short, Int, String }

    public enum LicenseType { None }

    public class MobileConfig
    {
        public string HostName { get; set; }
        public string EMail { get; set; }
        public string ProxyHost { get; set; }
        public int ProxyPort { get; set; }
        public bool InternetEnabled { get; set; }
        public bool LANEnabled { get; set; }
        public bool UseProxy { get; set; }
        public AppAccessLevel DefaultAccessLevel { get; set; }
        public GeoLocation GeoLocation { get; set; }
    }

    public class DataProcessingAgreement
    {
        public string Company { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public int LanguageLCID { get; set; }
        public byte[] Document { get; set; }
    }

    /// <summary>Noah Mobile provisioning of this installation: its configuration and data-processing agreement.</summary>
    public class Provision
    {
        public MobileConfig MobileCnf { get; set; }

        /// <summary>Stores the configuration; its host name becomes a name of this installation.</summary>
        public void Submit()
        {
            lock (Host.Lock)
            {
                Host.MobileCnf = MobileCnf;
                if (!string.IsNullOrEmpty(MobileCnf.HostName) && !Host.HostNames.Contains(MobileCnf.HostName))
                    Host.HostNames.Add(MobileCnf.HostName);
            }
        }

        /// <summary>The agreement signed before, else a blank one in the given language (no document to show).</summary>
        public DataProcessingAgreement GetAgreement(int lcid)
        {
            return Host.Agreement ?? new DataProcessingAgreement { LanguageLCID = lcid };
        }

        public void PutAgreement(DataProcessingAgreement agreement) { Host.Agreement = agreement; }
    }

    public class MobileApp
    {
        public int ModuleID { get; set; }
        public string Name { get; set; }
    }

    public class AppPermission
    {
        public int PermissionID { get; set; }
        public string Name { get; set; }
        public bool Required { get; set; }
        public bool Default { get; set; }
        public bool ReadOnly { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public AppDataType Type { get; set; }
    }

    public class Manufacturer
    {
        public int Code { get; set; }
        public string Name { get; set; }
    }

    public class Manufacturers : Collection<Manufacturer> { }

    /// <summary>Licence data shown in About. The stand-in is not a licensed Noah: no licensee, no serial number.</summary>
    public class LicenseInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public object SerialNumber { get; set; }
        public LicenseType LicenseTypeAsEnum { get; set; }
    }
}
