/*
 * Shows a balance list in a window owned by the caller, with a title from the translator; the exit
 * button closes it with a false dialog result.
 */
using System.Windows;

namespace lorvoRa.wellatra
{
    public partial class BalanceDlg : Window
    {

        public BalanceDlg(Window ParentWindow)
        {
            // Takes the window's XAML language from the translator's UI culture, so values bound
            // in the XAML format in that culture.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(global::wellatra.Translator.rUICulture);
            InitializeComponent();

            Owner = ParentWindow;


            Title = global::wellatra.Translator.GetString("BalanceList");

        }

        private void Click_Exit(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Click_Print(object sender, RoutedEventArgs e)
        {
        }
    }
}
