/*
 * Stores proxy settings as strings in the Windows registry under a per-user key, and copies them
 * to the same key under the local machine. Bool settings are written as their ToString text and
 * read back with bool.Parse. A missing value reads as an empty string. Each registry helper writes
 * the exception message to the console and rethrows it, so callers still see every failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Windows.Forms;

namespace NoahCtrl
{
    /// <summary>
    /// Each public getter and setter works on the per-user path. Only SynchroniseData writes under
    /// the machine-wide path.
    /// </summary>
    internal class ProxyHelper
    {
        /// <summary>
        /// Both paths name the same subkey, so SynchroniseData can copy each value name unchanged
        /// from one hive to the other.
        /// </summary>
        private const string RegistryPath           = @"HKEY_CURRENT_USER\Software\GARSAVIK\Config\";
        private const string RegistryPathLocal      = @"HKEY_LOCAL_MACHINE\Software\GARSAVIK\Config\";
        private const string ServerProxyPath        = "IsNoahServerProxy";
        private const string ClientProxyPath        = "IsNoahClientProxy";
        private const string GlobDataPathKey        = "GlobDataPath";
        private const string NoahVersionPath        = "NoahProxyVersion";
        private const string ClientAddressPath      = "NoahClientAddressPath";
        private const string ServerAddressPath      = "NoahServerAddressPath";

        private bool GetRegistryBoolValue(string registryPath, string valueKey)
        {
            try
            {
                string val = GetRegistryStringValue(registryPath, valueKey);

                // A missing value reads as empty and maps to false. Any other text that is not
                // "true" or "false" (ignoring case) makes bool.Parse throw a FormatException,
                // which is logged and rethrown.
                return (val == string.Empty) ? false : bool.Parse(val);
            }
            catch (Exception e)
            {                
                Console.WriteLine(e.Message);

                throw e; 
            }
        }

        public bool IsClientProxy()
        {
            return GetRegistryBoolValue(RegistryPath, ClientProxyPath);
        }

        public bool IsServerProxy()
        {
            return GetRegistryBoolValue(RegistryPath, ServerProxyPath);
        }

        public void SetClientProxy(bool val)
        {
            SetRegistryBoolValue(RegistryPath, ClientProxyPath, val);
        }

        private void SetRegistryBoolValue(string registryPath, string valueKey, bool val)
        {
            try
            {
                // bool.ToString yields "True" or "False", and bool.Parse in GetRegistryBoolValue
                // accepts both, so settings round-trip.
                SetRegistryStringValue(registryPath, valueKey, val.ToString());
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                throw e; 
            }
        }

        public void SetServerProxy(bool val)
        {
            SetRegistryBoolValue(RegistryPath, ServerProxyPath, val);
        }

        public void SynchroniseData()
        {
            string data = GetRegistryStringValue(RegistryPath, GlobDataPathKey);

            // If the per-user data path is absent or empty, nothing is copied and the machine-wide
            // values stay as they were.
            if (data == string.Empty) return;

            try
            {
                // The writes run one at a time with no rollback. If one throws, the values written
                // before it stay copied and the later ones are not.
                SetRegistryStringValue(RegistryPathLocal, GlobDataPathKey, data);
                SetRegistryBoolValue(RegistryPathLocal, ServerProxyPath, IsServerProxy());
                SetRegistryBoolValue(RegistryPathLocal, ClientProxyPath, IsClientProxy());
                SetRegistryStringValue(RegistryPathLocal, NoahVersionPath, GetNoahVersion());
                SetRegistryStringValue(RegistryPathLocal, ClientAddressPath, GetClientAddress());
                SetRegistryStringValue(RegistryPathLocal, ServerAddressPath, GetServerAddress());
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                throw e; 
            }
        }

        private void SetRegistryStringValue(string registryPath, string valueKey, string val)
        {
            try
            {
                // Registry.SetValue creates the key if it does not exist and stores the text as a
                // string value.
                Registry.SetValue(registryPath, valueKey, val);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                
                throw e; 
            }
        }

        private string GetRegistryStringValue(string registryPath, string valueKey)
        {
            try
            {
                // GetValue returns null when the key is missing, and the default false when only
                // the value is missing. A non-string value also fails the cast, so each of these
                // cases becomes null and is returned as an empty string.
                string val = Registry.GetValue(registryPath, valueKey, false) as string;

                if (val == null)
                {
                    return string.Empty;
                }

                return val;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                
                throw e; 
            }
        }

        public string GetNoahVersion()
        {
            return GetRegistryStringValue(RegistryPath, NoahVersionPath);
        }

        public void SetNoahVersion(string val)
        {
            SetRegistryStringValue(RegistryPath, NoahVersionPath, val);
        }

        public void SetClientAddress(string val)
        {
            SetRegistryStringValue(RegistryPath, ClientAddressPath, val);
        }

        public void SetServerAddress(string val)
        {
            SetRegistryStringValue(RegistryPath, ServerAddressPath, val);
        }

        public string GetClientAddress()
        {
            return GetRegistryStringValue(RegistryPath, ClientAddressPath);
        }

        public string GetServerAddress()
        {
            return GetRegistryStringValue(RegistryPath, ServerAddressPath);
        }
    }
}
