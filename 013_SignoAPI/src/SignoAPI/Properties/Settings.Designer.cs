using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace SignoAPI.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string Setting
        {
            get { return (string)this["Setting"]; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string onlySignoPad
        {
            get { return (string)this["onlySignoPad"]; }
            set { this["onlySignoPad"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string onlyMobile
        {
            get { return (string)this["onlyMobile"]; }
            set { this["onlyMobile"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string mobileDevice
        {
            get { return (string)this["mobileDevice"]; }
            set { this["mobileDevice"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        public bool useMobileDevice
        {
            get { return (bool)this["useMobileDevice"]; }
            set { this["useMobileDevice"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        public bool cbSignMobileChecked
        {
            get { return (bool)this["cbSignMobileChecked"]; }
            set { this["cbSignMobileChecked"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string language
        {
            get { return (string)this["language"]; }
            set { this["language"] = value; }
        }
    }
}
