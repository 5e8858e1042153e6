/*
 * Dialog for assigning audit accounts per store over a chart of accounts. The constructor wraps
 * each store in a StoreData, hands it to the chart, and links the audit accounts before the
 * accounts table is bound. Okay writes the store data as the default audit and saves the chart.
 * When the window closes, whichever button was used, SetToDefaultAudit is called on the chart.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


using wellatra;
using lorvoRa.bradelor;
using lorvoRa.welritra;

namespace lorvoRa.wellatra
{
  /// <summary>
  /// Interaction logic for AuditSettings.xaml
  /// </summary>
  public partial class AuditSettings : Window
  {
    private Finance.ChartOfAccounts MyAccounts;
    private StoreData[] StoreData;

    public AuditSettings(Window Parent, Finance.EposCfg EPoSConfig, Finance.ChartOfAccounts Accounts)
    {
      InitializeComponent();

      this.Owner = Parent;

      this.MyAccounts = Accounts;

      Store[] Stores = Environment.GetStores();
      this.StoreData = new StoreData[Stores.Length];
      for (int i = 0; i < Stores.Length; ++i)
      {
        this.StoreData[i] = new StoreData(Stores[i]);
        // Every store is handed to SelectAuditStoreData first. LinkToAuditAccounts runs once after
        // the loop and before GetTableView builds the grid's source.
        this.MyAccounts.SelectAuditStoreData(this.StoreData[i]);
      }
      this.MyAccounts.LinkToAuditAccounts();

      this.AccountsTable.ItemsSource = this.MyAccounts.GetTableView();
      this.CbStores.ItemsSource = this.StoreData;

      // For Austria both label texts are replaced with country-specific translations; other
      // countries keep their existing texts.
      if(Environment.Country.Austria ==Environment.GetCountryCode())
      {
        UnityText.Text = Translator.GetString("UnityAccountsAT");
      }

      if(Environment.Country.Austria ==Environment.GetCountryCode())
      {
        CheckSmallBusiness.Content = Translator.GetString("SmallBusinessAT");
      }
    }

    private void Click_Okay(Object Sender, RoutedEventArgs e)
    {
      // The store data is written before Write, so the save includes what WriteDefaultAudit set on
      // the chart.
      this.MyAccounts.WriteDefaultAudit(this.StoreData);
      this.MyAccounts.Write();

      DialogResult = false;
    }

    private void Click_Exit(Object Sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }

    private void AccountsTable_LoadingRow(object Sender, DataGridRowEventArgs e)
    {
      Object DataContextItem = e.Row.DataContext;
    }

    private void AuditSettings_Closing(object Sender, System.ComponentModel.CancelEventArgs e)
    {
    }

    private void AuditSettings_Closed(object Sender, EventArgs e)
    {
      this.MyAccounts.SetToDefaultAudit();
    }

    private void Click_Help(Object Sender, RoutedEventArgs e)
    {
      
    }
  }
}
