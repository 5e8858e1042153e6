/*
 * Dialog owned by a parent window that collects an ownership key in the OwnerShipKey property,
 * with change notification for bindings. It closes with DialogResult true only when a key has been
 * entered. A help button opens a fixed topic in a compiled help file under the global data path.
 */
using System.Windows;
using System.ComponentModel;
using WPFLocalizeExtension.Engine;
using System.Windows.Controls;

namespace WpfNoah
{
    /// <summary>
    /// OwnerShipKeyDlg.xaml 的交互逻辑
    /// </summary>
    public partial class OwnerShipKeyDlg : Window, INotifyPropertyChanged
    {
        private string _OwnerShipKey;
        public string OwnerShipKey
        {
            get { return _OwnerShipKey; }
            set
            {
                if (_OwnerShipKey == value) return;
                _OwnerShipKey = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("OwnerShipKey"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;


        public OwnerShipKeyDlg(Window Parent)
        {
            InitializeComponent();
            Owner = Parent;
        }

        private void Click_OK(object sender, RoutedEventArgs e)
        {
            // An empty or unset key closes the dialog as if cancelled. Setting DialogResult on a
            // dialog shown with ShowDialog closes it, so no Close call is needed.
            if (string.IsNullOrEmpty(OwnerShipKey))
            {
                DialogResult = false;
            }
            else
            {
                DialogResult = true;
            }
        }

        private void Click_Cancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Click_Help(object sender, RoutedEventArgs e)
        {
            string chmPath = null;
            // The data path comes from a memory-mapped file, and the help file name is appended to
            // it directly.
            chmPath = lorvoRa.welritra.Resources.GetGlobalDataPathFromMemoryMappedFile() + @"HDB\\iprohelp.chm";
            System.Windows.Forms.Help.ShowHelp(null, chmPath, "Noah_Mobile_Konfiguration.html#Alias_wiederfinden");
        }
    }
}
