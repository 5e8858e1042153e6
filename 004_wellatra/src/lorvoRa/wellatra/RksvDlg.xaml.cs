using System.Linq;
using System.Windows;
using lorvoRa.wellatra.Finance;
using wellatra;

namespace lorvoRa.wellatra
{
   /// <summary>
   /// RKSV settings of the cash desk: the RKSV data that the chart of accounts holds for the default store
   /// (cash desk id, AES key, last start receipt) and the signature certificates with their ZDA and issuer
   /// </summary>
   public partial class RksvDlg : Window
   {
      public RksvDlg(Window Owner, ChartOfAccounts Accounts)
      {
         // The culture is set before InitializeComponent so the controls it creates format dates
         // and numbers in the UI culture.
         this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(Translator.rUICulture);
         InitializeComponent();
         this.Owner = Owner;

         int StoreId = Environment.GetDefaultStore();
         CashDeskIV.Text = Accounts.GetRkSvCashDeskIV(StoreId);
         AesKey.Text = Accounts.GetRkSvAesKeyAsString(StoreId);
         if (Accounts.RkSvStartDataExist(StoreId))
         {
            // Only filled when start data exist; otherwise the field stays empty. The date uses
            // the culture's short date and short time pattern.
            StartReceipt.Text = Accounts.GetRkSvLastStartPosting(StoreId) + " / " + Accounts.GetRkSvLastStartDate(StoreId).ToString("g");
         }
         // ToList runs the ZDA and issuer lookups once per certificate, when the dialog opens, not
         // on every rebind.
         Certificates.ItemsSource = Accounts.GetRkSvCertificates()
            .Select(c => new { c.SerialNo, Zda = Accounts.GetRkSvZda(StoreId, c.SerialNo), Issuer = Accounts.GetRkSvIssuer(c.SerialNo) })
            .ToList();
      }

      private void Click_Close(object Sender, RoutedEventArgs e)
      {
         Close();
      }
   }
}
