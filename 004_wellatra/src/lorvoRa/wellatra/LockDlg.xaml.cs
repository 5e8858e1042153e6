using System.Windows;
using wellatra;

namespace lorvoRa.wellatra
{
   /// <summary>
   /// Asks for the export-lock password before a locked action (export, TSE deactivation) goes on;
   /// ShowDialog() is true only when the password typed matches the lock.
   /// </summary>
   public partial class LockDlg : Window
   {
      private readonly string ExportLock;

      /// <param name="Owner">window the dialog is centred on</param>
      /// <param name="ExportLock">the password of the lock (Password.GetExportLock())</param>
      /// <param name="Mode">0 export, 1 TSE; the check is the same</param>
      public LockDlg(Window Owner, string ExportLock, int Mode = 0)
      {
         // Set before InitializeComponent so the XAML content is built under the UI culture.
         this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(Translator.rUICulture);
         InitializeComponent();
         this.Owner = Owner;
         // With no lock set, the empty password is the one that matches.
         this.ExportLock = ExportLock ?? string.Empty;
         PasswordInput.Focus();
      }

      private void Click_OK(object Sender, RoutedEventArgs e)
      {
         // Ordinal, case-sensitive comparison. Setting DialogResult also closes the dialog.
         DialogResult = PasswordInput.Password == ExportLock;
      }
   }
}
