/*
 * Dialog owned by the given parent window that exposes the typed export password as the Password
 * property, with change notification for bindings in PasswordPanel. It reports OK or cancel
 * through DialogResult, and the caller reads Password after the dialog returns true.
 */
using System.Windows;
using System.ComponentModel;
using WPFLocalizeExtension.Engine;
using System.Windows.Controls;

namespace WpfNoah
{
    /// <summary>
    /// ExportPwDlg.xaml 的交互逻辑
    /// </summary>
    public partial class ExportPwDlg : Window, INotifyPropertyChanged
    {
        private string _Password = string.Empty;
        public string Password
        {
            get { return _Password; }
            set
            {
                // Skipping equal values keeps the binding from raising redundant change
                // notifications.
                if (_Password == value) return;
                _Password = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Password"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ExportPwDlg(Window Parent)
        {
            InitializeComponent();
            Owner = Parent;
            // Bindings inside PasswordPanel resolve against this window, so they read and write
            // Password.
            PasswordPanel.DataContext = this;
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

        private void ExportPwDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Pushing the text box value into Password once on load runs that binding's source
            // update, and any validation on it, before the user types.
            TxPassword.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            TxPassword.Focus();
        }
    }
}
