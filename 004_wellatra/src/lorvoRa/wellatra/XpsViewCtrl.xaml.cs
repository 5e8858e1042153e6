/*
 * Wraps a DocumentViewer declared in this control's markup, and GetXpsViewer hands out that viewer
 * instance itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace lorvoRa.wellatra
{
    /// <summary>
    /// Interaktionslogik für XpsViewCtrl.xaml
    /// </summary>
    public partial class XpsViewCtrl : UserControl
    {
        public XpsViewCtrl()
        {
            InitializeComponent();
        }

        public System.Windows.Controls.DocumentViewer GetXpsViewer()
        {
            return XpsViewer;
        }
    }
}
