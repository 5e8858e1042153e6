using System.Text;
using wellatra.Properties;
using welritra;
using System.Data;
using System.Data.SqlClient;
using lorvoRa.wellatra.Finance;
using System.Windows.Controls;
using System.Windows;
using System.Printing;

namespace lorvoRa.wellatra.Finance
{
    public class CashDesk
    {
    private string _DisplayName;
    public string DisplayName
    {
        get
        {
            return _DisplayName;
        }
        set
        {
            _DisplayName = value;
            _OriginalName = _DisplayName;
            if (StoreId != -1)
            {
                _DisplayName = $"{StoreId:D3} " + this._DisplayName + $" ({(global::wellatra.Translator.GetString("EposIdentification"))} {Id:D3})";
            }
            CashDeskName = _OriginalName;
        }
    }

        public int StoreId { get; set; }

        public string CashDeskName { get; private set; }
        /// <returns>the correct cash desk name with the cash desk id prefix</returns>
        public string CashDeskNameWithIdPrefix()
        {
            return $"{Id:D3} " + CashDeskName;
        }

        public int Id { get; set; }
        public bool IsCollective()
        {
            if (StoreId >= 0 && Id >= 0)
            {
                return false;
            }
            return true;
        }

        private string _SaveAsName;
        public string SaveAsName
        {
            get
            {
                return _SaveAsName;
            }
            set
            {
                this._SaveAsName = value;
                if (StoreId == -1)
                {
                    _SaveAsName = "";
                    return;
                }
                _SaveAsName = $"{(global::wellatra.Translator.GetString("StoreWithId"))} {StoreId:D3} " + _SaveAsName;

            }
        }
        private string _ShortName;
        public string ShortName
        {
            get
            {
                return this._ShortName;
            }
            set
            {
                this._ShortName = DisplayName;
                if (_ShortName.Length > MaxLength)
                {
                    _ShortName = _ShortName.Substring(0, MaxLength) + "...";
                }
            }
        }
        private string _OriginalName;
        public string OriginalName
        {
            get
            {
                return _OriginalName;
            }
            private set
            {
                _OriginalName = value;
            }
        }
        public int MaxLength = 22;
    }




}
