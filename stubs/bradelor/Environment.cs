// Stand-in for the native cash-register core bradelor.dll: the environment answers whose data lives in the core
// (stores, branch and audit company data, tax office, Noah switches, download account). Plain: one store, no data.
using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace lorvoRa.bradelor
{
    public partial class Environment
    {
        public static string GetPrivateDataDirectory()
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "GARSAVIK") + Path.DirectorySeparatorChar;
        }

        public static string GetCurrentBranchName() => GetStoreName(GetDefaultStore());
        public static string GetCurrentBranchStreet() => "";
        public static string GetCurrentBranchPostalCode() => "";
        public static string GetCurrentBranchLocation() => "";

        public static string GetAuditModule() => "";
        public static string GetAuditUserName() => "";
        public static string GetAuditLocation() => "";

        public static string GetCurrency(bool ISO)
        {
            RegionInfo region = new RegionInfo(GetCultureName());
            return ISO ? region.ISOCurrencySymbol : region.CurrencySymbol;
        }

        public static string GetAuditCountry(bool ISO, int StoreId)
        {
            RegionInfo region = new RegionInfo(GetCultureName());
            return ISO ? region.TwoLetterISORegionName : region.EnglishName;
        }

        public static string GetAuditCompanyName(int StoreId) => GetStoreName(StoreId);
        public static string GetAuditCompanyId(int StoreId) => "";
        public static string GetAuditBuildingNo(int StoreId) => "";
        public static string GetAuditStreetName(int StoreId) => "";
        public static string GetAuditCity(int StoreId) => "";
        public static string GetAuditPostalCode(int StoreId) => "";
        public static string GetAuditRegion(int StoreId) => "";
        public static string GetTaxEntity(int StoreId) => "";
        public static string GetFiscalYear(int StoreId) => "";
        public static string GetAuditContactEmail(int StoreId) => "";
        public static string GetAuditContactFax(int StoreId) => "";
        public static string GetAuditContactWebsite(int StoreId) => "";
        public static string GetAuditContactPhone(int StoreId) => "";
        public static string GetAuditContact(int StoreId) => "";

        /// <summary>The software id is the major version that the setup wrote into the registry</summary>
        public static string GetSoftwareId()
        {
            object major = Registry.GetValue(@"HKEY_CURRENT_USER\Software\GARSAVIK\Config\", "VersionMajor", null);
            return major == null ? "" : major.ToString();
        }

        public static Store[] GetStores()
        {
            return new Store[] { new Store { Id = BradelorDll.DefaultStoreId, Name = "", IsHQ = true, IsLocal = true, NameWithIdPrefix = string.Format("{0:D3} ", BradelorDll.DefaultStoreId) } };
        }

        public static string GetStoreName(int StoreId) => "";

        /// <summary>Id of the store, or -1 if there is no such store</summary>
        public static int GetStoreId(int StoreId) => Array.Exists(GetStores(), s => s.Id == StoreId) ? StoreId : -1;

        public static string GetStoreTaxAdministrationName(int StoreId) => "";
        public static string GetStoreTaxAdministrationId(int StoreId) => "";
        public static string GetStoreTaxAdministrationCode(int StoreId) => "";
        public static string GetStoreTaxAdministrationMandate1(int StoreId) => "";
        public static string GetStoreTaxAdministrationMandate2(int StoreId) => "";
        public static string GetStoreVATNumber(int StoreId) => "";
        public static string GetStoreCostCentre1(int StoreId) => "";
        public static string GetStoreCostCentre2(int StoreId) => "";

        // The core notes the installed Noah version in its INI switches; nothing here reads them.
        public static void Noah440Installed() { }
        public static void Noah491Installed() { }
        public static void Noah410Installed() { }
        public static void Noah413Installed() { }
        public static void Noah415Installed() { }
        public static void Noah416Installed() { }

        // Account for the maker's download server: none here.
        public static string GetGarsavikUser() => "";
        public static string GetGarsavikPassword() => "";
    }
}
