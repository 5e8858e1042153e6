/*
 * Shows a license dialog in one of five languages and reports whether the user accepted it. The
 * constructor makes one language viewer visible based on a language code, and the two button
 * handlers set DialogResult to close the dialog with the answer.
 */
using System.Windows;

namespace NoahCtrl
{
    /// <summary>
    /// License Window
    /// </summary>
    public partial class License : Window
    {
        public License(string Language)
        {
            // This must run before the switch, because the named viewer elements only exist once
            // the markup is loaded.
            InitializeComponent();
            switch (Language)
            {
                case ("en"):
                    this.LicenseViewerEN_04_09_01_4163.Visibility = Visibility.Visible;
                    break;
                case ("de"):
                    this.LicenseViewerDE_04_09_01_4163.Visibility = Visibility.Visible;
                    break;
                case ("fr"):
                    this.LicenseViewerFR_04_09_01_4163.Visibility = Visibility.Visible;
                    break;
                case ("it"):
                    this.LicenseViewerIT_04_09_01_4163.Visibility = Visibility.Visible;
                    break;
                case ("nl"):
                    this.LicenseViewerNL_04_09_01_4163.Visibility = Visibility.Visible;
                    break;
                // Any other code, including null, falls back to the English viewer.
                default:
                    this.LicenseViewerEN_04_09_01_4163.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Event handler for the accept button
        /// </summary>
        private void Click_Accept(object sender, RoutedEventArgs e)
        {
            // When the window was opened with ShowDialog, setting this closes it, and ShowDialog
            // returns true.
            DialogResult = true;
        }

        /// <summary>
        /// Event handler for the reject button
        /// </summary>
        private void Click_Reject(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns false, which tells the caller that the license was rejected.
            DialogResult = false;
        }
    }
}
