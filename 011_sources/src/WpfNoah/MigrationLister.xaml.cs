/*
 * Shows a window that lists the given module names one per entry; the OK button only closes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WpfNoah
{
	public partial class MigrationLister : Window
	{
	    public MigrationLister(Window Parent, List<String> MyNoah3Modules)
		{
			this.InitializeComponent();

		    // A null list would throw here.
		    foreach (String ModuleItem in MyNoah3Modules)
		    {
		        MigrateOptions.Items.Add(ModuleItem);
            }
		}

	    private void OK_Click(Object sender, RoutedEventArgs e)
	    {
	        this.Close();
	    }
	 }
}
