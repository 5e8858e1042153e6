/*
 * Dialog owned by the given parent window that reports OK or cancel through DialogResult and
 * exposes a public Password field for the caller, starting as the empty string.
 */
using System.Windows;
using WPFLocalizeExtension.Engine;
using System.Windows.Controls;


namespace WpfNoah
{
    /// <summary>
    /// ImportPwDlg.xaml 的交互逻辑
    /// </summary>
    public partial class ImportPwDlg : Window
    {
        public string Password = string.Empty;

        public ImportPwDlg(Window Parent)
        {
            InitializeComponent();
            Owner = Parent;
        }

        private void Click_Exit(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Click_Okay(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ImportPwDlg_Loaded(object sender, RoutedEventArgs e)
        {

            // Focus goes to the password box so the user can type at once.
            MyPasswordBox.Focus();
        }
    }
}
