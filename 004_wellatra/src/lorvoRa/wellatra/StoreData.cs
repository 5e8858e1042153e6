/*
 * Pairs a store with its tax office, tax number and small-business flag for data binding. Each of
 * the three setters raises PropertyChanged only when the new value differs from the stored one, so
 * assigning the same value sends no notification. Store is a plain auto-property and never
 * notifies.
 */
using System;
using System.ComponentModel;
using lorvoRa.bradelor;

namespace lorvoRa.wellatra
{
  public class StoreData : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged(String info)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }

    private string _TaxOffice = "";
    public string TaxOffice
    {
      get
      {
        return this._TaxOffice;
      }
      set
      {
        if (value != _TaxOffice)
        {
          _TaxOffice = value;
          NotifyPropertyChanged("TaxOffice");
        }
      }
    }

    private string _TaxNo = "";
    public string TaxNo
    {
      get
      {
        return this._TaxNo;
      }
      set
      {
        if (value != _TaxNo)
        {
          _TaxNo = value;
          NotifyPropertyChanged("TaxNo");
        }
      }
    }

    private bool _IsSmallBusiness;
    public bool IsSmallBusiness
    {
      get
      {
        return this._IsSmallBusiness;
      }
      set
      {
        if (value != _IsSmallBusiness)
        {
          _IsSmallBusiness = value;
          NotifyPropertyChanged("IsSmallBusiness");
        }
      }
    }

    /// <summary>
    /// Store Information
    /// </summary>
    public Store Store { get; set; }

    /// <summary>
    /// These assignments match the field initializers, so the setters see no change and raise no
    /// events here.
    /// </summary>
    public StoreData()
    {
      Store = new Store();
      TaxOffice = "";
      TaxNo = "";
      IsSmallBusiness = false;
    }

    /// <summary>
    /// The tax fields keep their initializers, "" and false, so only the store differs from the
    /// parameterless constructor.
    /// </summary>
    public StoreData(Store _Store)
    {
      Store = _Store;
    }
  }
}
