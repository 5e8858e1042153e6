using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfNoah
{
	/// <summary>
	/// Check if the alias is already in use
	/// </summary>
	public partial class AliasLister : Window
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AliasLister"/> class.
		/// </summary>
		/// <param name="Parent">The parent window</param>
		/// <param name="RemoteAliases">The already used data aliases.</param>
		public AliasLister(Window Parent, string[] RemoteAliases)
		{
			// Must run first; it creates the Aliases list used below.
			InitializeComponent();
			this.Owner = Parent;
			// RemoteAliases must not be null.
			foreach (string item in RemoteAliases)
				this.Aliases.Items.Add(item);
			this.Aliases.SelectedIndex = 0;
		}
		/// <summary>
		/// Returns selected item of the ListBox
		/// </summary>
		public string SelectedAlias()
		{
			// Returns null when nothing is selected or when the selected item is not a string.
			return this.Aliases.SelectedValue as string;
		}
		/// <summary>
		/// Handles the OK button action of the dialog
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void Click_OK(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult is only valid for a window opened with ShowDialog; otherwise
			// WPF throws.
			this.DialogResult = true;
			this.Close();
		}
		/// <summary>
		/// Handles the Cancel button action of the dialog
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void Click_Cancel(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}
		/// <summary>
		/// Handles the mouse double click on list item
		/// </summary>
		private void Alias_MouseDoubleClick(object Sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// A double-click accepts the current selection, just like OK.
			this.DialogResult = true;
			this.Close();
		}
	}
}
