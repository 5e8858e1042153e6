using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Windows.Forms;

namespace SignoAPI
{
    static class SignoHelper
    {
        /// <summary>
        /// Used for loading app settings from the application config file
        /// </summary>
        /// <param name="key">Config file "Key"</param>
        /// <returns></returns>
        public static string GetAppSetting(string key)
        {
            // Opens the config file beside the executing assembly on every call, so values saved
            // by SetAppSetting are read back without caching.
            var appSettings = ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);
            try
            {
                // A missing key makes the indexer return null. The resulting exception becomes an
                // empty string, so callers cannot tell a missing key from an empty value.
                return appSettings.AppSettings.Settings[key].Value;
            }
            catch
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Used for saving app settings in the application config file
        /// </summary>
        /// <param name="key">Config file "Key"</param>
        /// <param name="value">Value, that it's stored for this key</param>
        public static void SetAppSetting(string key, string value)
        {
            var appSettings = ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);

            try
            {
                // Removing the old entry first ensures the key afterwards holds only the new
                // value.
                if (appSettings.AppSettings.Settings[key] != null)
                {
                    appSettings.AppSettings.Settings.Remove(key);
                }
            }
            catch (Exception)
            {
                //ignored
            }


            appSettings.AppSettings.Settings.Add(key, value);
            // Writes only the modified settings back to the file.
            appSettings.Save(ConfigurationSaveMode.Modified);
        }


    }
}
