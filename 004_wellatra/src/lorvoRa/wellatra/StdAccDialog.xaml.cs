/*
 * Runs a modal dialog, owned by a native window handle, where the user picks a standard chart of
 * accounts and an account-number length of 4, 5 or 6 digits. The constructor sets up the
 * environment and UI language and styles the three buttons. It then preselects the length stored
 * in the ini, preselects SKR07 for Austria, and locks the length choice when LenghtOfAccountExists
 * returns false. OK maps the choice back to a length, creates the accounts and stores the call's
 * result in the static Changed before closing with DialogResult true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using lorvoRa.wellatra.Finance;
using lorvoRa.bradelor;
using wellatra;

namespace lorvoRa.wellatra
{
    /// <summary>
    /// Interaktionslogik für StdAccDialog.xaml
    /// </summary>
    public partial class StdAccDialog : Window
    {
        private System.Windows.Interop.WindowInteropHelper InteropHelper;

        /// <summary>
        /// hWnd becomes the owner through WindowInteropHelper, so a non-WPF host window can own
        /// this dialog.
        /// </summary>
        public StdAccDialog(IntPtr hWnd)
        {
            Environment.Startup(true);

            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(Translator.rUICulture);
            Title = Translator.GetString("ChartOfAccounts");

            // Must run before the named controls below are touched, because they are created here.
            InitializeComponent();

            InteropHelper = new System.Windows.Interop.WindowInteropHelper(this);
            InteropHelper.Owner = hWnd;

            OkayButton.Style = (Style)FindResource("lorvoRaButtonV8Style");
            OkayButton.Template = (ControlTemplate)FindResource("lorvoRaButtonOK");
            OkayButton.ToolTip = Translator.GetString("OK");

            ExitButton.Style = (Style)FindResource("lorvoRaButtonV8Style");
            ExitButton.Template = (ControlTemplate)FindResource("lorvoRaButtonCancel");
            ExitButton.ToolTip = Translator.GetString("Close");

            HelpButton.Style = (Style)FindResource("lorvoRaButtonV8Style");
            HelpButton.Template = (ControlTemplate)FindResource("lorvoRaButtonHelp");
            HelpButton.ToolTip = Translator.GetString("Help");

            int nLength = ChartOfAccounts.DefaultLengthFromIni();

            // Maps length 4, 5 or 6 to index 0, 1 or 2; any other length, for example 7, leaves
            // index 0, which means 4 digits.
            CbDigits.SelectedIndex = 0;
            if (nLength == 4)
                CbDigits.SelectedIndex = 0;
            if (nLength == 5)
                CbDigits.SelectedIndex = 1;
            if (nLength == 6)
                CbDigits.SelectedIndex = 2;

            // Outside Austria the radio button selection set in the markup stays as it is.
            if (Environment.GetCountryCode() == Environment.Country.Austria)
            {
                RbSKR07.IsChecked = true;
            }

            if (ChartOfAccounts.LenghtOfAccountExists() == false)
            {
                CbDigits.IsEnabled = false;
            }
        }

        static StdAccDialog()
        {

        }

        private void Click_Okay(object Sender, RoutedEventArgs e)
        {
            // This is the reverse of the constructor's mapping; an index of -1 or anything else
            // falls back to 4 digits.
            int nLen = 4;
            if (CbDigits.SelectedIndex == 0)
                nLen = 4;
            if (CbDigits.SelectedIndex == 1)
                nLen = 5;
            if (CbDigits.SelectedIndex == 2)
                nLen = 6;

            // The casts throw if IsChecked is null. The checks are independent, so a later match
            // overwrites Changed. If nothing is checked, Changed keeps its earlier value and
            // DialogResult is still set to true.
            if ((bool)RbSKR03.IsChecked)
            {
                Changed = (int)ChartOfAccounts.CreateStandardAccounts(ChartOfAccounts.Standard.SKR03, nLen);
            }
            if ((bool)RbSKR04.IsChecked)
            {
                Changed = (int)ChartOfAccounts.CreateStandardAccounts(ChartOfAccounts.Standard.SKR04, nLen);
            }
            if ((bool)RbSKR07.IsChecked)
            {
                Changed = (int)ChartOfAccounts.CreateStandardAccounts(ChartOfAccounts.Standard.SKR07, nLen);
            }
            // Setting DialogResult closes the window opened with ShowDialog and returns this
            // value.
            DialogResult = true;
        }

        private void Click_Exit(object Sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void Click_Help(object Sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Static, so it is shared by every instance and still holds the last result after the
        /// dialog has closed.
        /// </summary>
        public static int Changed;
    }
}
