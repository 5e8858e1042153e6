/*
 * Offers a dialog for choosing one of the given Noah modules by name. The list entries are added
 * in enumeration order, so SelectedIndex matches a module's position in that order. OK or a
 * double-click closes the dialog with DialogResult true. The caller then reads SelectedIndex,
 * which is -1 if nothing was chosen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Himsa.Noah.BusinessAPI;

namespace WpfNoah
{
	public partial class ModuleLister : Window
	{
        public ModuleLister(Window Parent, Modules Modules)
		{
			this.InitializeComponent();
		    Owner = Parent;

            foreach (Himsa.Noah.BusinessAPI.Module ModuleItem in Modules)
            {
                ModuleOptions.Items.Add(ModuleItem.Name);
            }
		}


        public Int32 SelectedIndex()
        {
            return ModuleOptions.SelectedIndex;
        }

	    private void OK_Click(Object sender, RoutedEventArgs e)
	    {
            DialogResult = true;
	        this.Close();
	    }

        private void ModuleOptions_SelectionChanged(Object Sender, SelectionChangedEventArgs e)
        {
            // OK is enabled on the first valid selection and never disabled again here.
            if (0 <= ModuleOptions.SelectedIndex)
            {
                OK.IsEnabled = true;
            }
        }

        private void ModuleOptions_MouseDoubleClick(Object Sender, MouseButtonEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return true, just like pressing OK.
            DialogResult = true;
            this.Close();
        }
    }
}
