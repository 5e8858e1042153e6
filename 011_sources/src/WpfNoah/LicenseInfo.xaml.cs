/*
 * Fills an About window from a Noah LicenseInfo object. It sets the window owner and translated
 * title. Then, for each text block (licensee, company, serial number, license type, Noah version),
 * it appends a colon and the value to the label text already set in the XAML. Finally it reads the
 * .NET Framework 4 Release value from the registry and shows a version text for it. If the license
 * is null, every label keeps its XAML text.
 */
using Himsa.Noah.BusinessAPI;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;


namespace WpfNoah
{
    public partial class LicenseInfo : Window
    {
        public LicenseInfo(Window Parent, Himsa.Noah.BusinessAPI.LicenseInfo MyLicense)
        {
            this.InitializeComponent();
            this.Owner = Parent;
            Title = Translator.GetString("About");

            // The four name checks below cover every null combination of first and last name, so
            // exactly one of them appends text.
            if (!(MyLicense is null))
            {
                // Licensee name
                if((MyLicense.FirstName != null) && (MyLicense.LastName != null))
                {
                    LicenseOwner.Text += ": " + MyLicense.FirstName + " " + MyLicense.LastName;
                }
                if ((MyLicense.FirstName == null) && (MyLicense.LastName != null))
                {
                    LicenseOwner.Text += ": " + MyLicense.LastName;
                }
                if ((MyLicense.FirstName != null) && (MyLicense.LastName == null))
                {
                    LicenseOwner.Text += ": " + MyLicense.FirstName;
                }
                if ((MyLicense.FirstName == null) && (MyLicense.LastName == null))
                {
                    LicenseOwner.Text += ": ----";
                }

                // Company
                if (MyLicense.Company != null)
                {
                    Company.Text += ": " + MyLicense.Company;
                }
                else
                {
                    // A missing company or serial number still gets the colon, so the label reads
                    // the same way as the filled ones.
                    Company.Text += ": ";
                }

                // Serial Number
                if(MyLicense.SerialNumber != null)
                {
                    Serialnumber.Text += ": " + MyLicense.SerialNumber.ToString();
                }
                else
                {
                    Serialnumber.Text += ": ";
                }

                // Licensetype
                LicenseTyp.Text += ": " + MyLicense.LicenseTypeAsEnum.ToString();

                // NOAH Version
                Version.Text += ": " + App.CheckNoahVersion();

                // .NET Version
                
                int Default = 0;
                // GetValue returns null when the key is absent and the default when only the value
                // is absent; in both cases NetVersion becomes 0, which falls into the "smaller
                // than 4.6" branch.
                int NetVersion = (int)(Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", Default) ?? Default);

                // The checks are separate ifs on exact Release numbers. A value between two listed
                // numbers, for example 394000, matches none of them, so dNetFramework keeps its
                // XAML text.
                if (NetVersion < 393295)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + " " + Translator.GetString("SmallerThan") + ": 4.6";
                }
                if (NetVersion == 393295)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.6";
                }
                if (NetVersion == 393297)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.6";
                }
                if (NetVersion == 394254)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.6.1";
                }
                if (NetVersion == 394271)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.6.1";
                }
                if (NetVersion == 394802)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.6.2";
                }
                if (NetVersion == 394806)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.6.2";
                }
                if (NetVersion == 460798)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.7";
                }
                if (NetVersion == 460805)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.7";
                }
                if (NetVersion == 461308)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.7.1";
                }
                if (NetVersion == 461310)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.7.1";
                }
                if (NetVersion == 461808)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.7.2";
                }
                if (NetVersion == 461814)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": 4.7.2";
                }
                // Any Release above 461814, for example 461815, is reported as higher than 4.7.2.
                if (NetVersion > 461814)
                {
                    dNetFramework.Text = Translator.GetString("Framework") + ": " + Translator.GetString("HigherThan") + " 4.7.2";
                }

            }
        }
    }
}
