/*
 * Holds one SEPA direct debit row for binding and data-contract serialization, usually copied from
 * a bradelor SepaEntry. IBANs are stored without spaces and shown in groups of four. IsValid
 * checks the mandate, amount, debtor fields, creditor fields and IBAN/BIC format in that order. It
 * collects localized messages in ErrorDescription and reports success only when no message was
 * added. IsBranch matches a branch number against the start of OrderNo. Only some properties raise
 * PropertyChanged, and only when their value really changes.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Windows;
using System.ComponentModel;
using System.Globalization;

using Subsembly.Sepa;

namespace lorvoRa.wellatra
{
    /// <summary>
    /// DataContract serialization is opt-in, so members without DataMember, such as
    /// ErrorDescription and the uint keys, are left out.
    /// </summary>
    [DataContract]
    public class SepaEntry : System.ComponentModel.INotifyPropertyChanged
   {

        private bool IsCheckedValue = false;

        private int RejectedValue = 0;

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Midnight on 1 January 1900, local time kind; static, so shared by all entries.
        /// </summary>
        [DataMember]
            public static DateTime Offset1900 = new DateTime(1900, 1, 1, 0, 0, 0, 0, new GregorianCalendar(), DateTimeKind.Local);

        [DataMember]
        public bool IsGrayed { get; set; }

        [DataMember]
        public bool IsSigned { get; set; }

        [DataMember]
        public string Clubmark { get; set; }

        [DataMember]
        public string Patient { get; set; }

        [DataMember]
        public string DebtorName { get; set; }

        private string sDebtorIBANValue = "";
        /// <summary>
        /// The getter inserts a space before every fourth character after the first, e.g.
        /// "DE89370400440532013000" gives "DE89 3704 0044 0532 0130 00". An empty or null stored
        /// value gives "". The setter strips spaces, so a formatted value round-trips; null stays
        /// null.
        /// </summary>
        [DataMember]
        public string DebtorIBAN
        {
            get
            {
                string sOut = "";

                if (!string.IsNullOrEmpty(sDebtorIBANValue))
                {
                    for (int i = 0; i < sDebtorIBANValue.Length; i++)
                    {
                        if (i > 0)
                        {
                            if (i % 4 == 0)
                                sOut += " ";
                        }
                        sOut += sDebtorIBANValue[i].ToString();
                    }
                }
                return sOut;
            }
            set
            {
                    sDebtorIBANValue = value?.Replace(" ", "");
            }
        }

        [DataMember]
        public string DebtorBIC { get; set; }

        [DataMember]
        public string CreditorID { get; set; }

        [DataMember]
        public string CreditorName { get; set; }

        private string sCreditorIBANValue = "";
        /// <summary>
        /// Formatted and stored exactly like DebtorIBAN.
        /// </summary>
        [DataMember]
        public string CreditorIBAN
        {
            get
            {
                string sOut = "";

                if (!string.IsNullOrEmpty(sCreditorIBANValue))
                {
                    for (int i = 0; i < sCreditorIBANValue.Length; i++)
                    {
                        if (i > 0)
                        {
                            if (i % 4 == 0)
                                sOut += " ";
                        }
                        sOut += sCreditorIBANValue[i].ToString();
                    }
                }
                return sOut;
            }
            set
            {
                sCreditorIBANValue = value?.Replace(" ", "");
            }
        }

        [DataMember]
        public string CreditorBIC { get; set; }

        [DataMember]
        public string Mandate { get; set; }

        [DataMember]
        public string Amount { get; set; }

        [DataMember]
        public string OrderNo { get; set; }

        [DataMember]
        public int Status { get;  set; }

        /// <summary>
        /// Static default of "en"; the IPSepaDlg constructor overwrites it for all entries.
        /// </summary>
        [DataMember]
        public static string UILanguage = "en";

        /// <summary>
        /// This property and End2End, IsChecked, ModeID and ErrorDescription notify only on an
        /// actual change, so setting the same value raises no event.
        /// </summary>
        [DataMember]
        public int Rejected
        {
            get
            {
                return RejectedValue;
            }
            set
            {
                if (value != RejectedValue)
                {
                    RejectedValue = value;
                    NotifyPropertyChanged("Rejected");
                }
            }
        }

        private string End2EndValue = "";
        [DataMember]
        public string End2End
        {
            get
            {
                return End2EndValue;
            }
            set
            {
                if (value != End2EndValue)
                {
                    End2EndValue = value;
                    NotifyPropertyChanged("End2End");
                }
            }
        }

        [DataMember]
        public bool IsChecked
        {
            get
            {
                return IsCheckedValue;
            }
            set
            {
                if (value != IsCheckedValue)
                {
                    IsCheckedValue = value;
                    NotifyPropertyChanged("IsChecked");
                }
            }
        }

        [DataMember]
        public string Remarks { get; set; }

        [DataMember]
        public string LastPosting { get; set; }

        [DataMember]
        public string DateOfSignature { get; set; }

        private string _ModeName;
        /// <summary>
        /// The setter is private, so only code inside this class can change the name.
        /// </summary>
        [DataMember]
        public string ModeName
        {
            get
            {
                return _ModeName;
            }
            private set
            {
                if (value != _ModeName)
                {
                    _ModeName = value;
                    NotifyPropertyChanged("ModeName");
                }
            }       
        }

        private int _ModeID;
        [DataMember]
        public int ModeID
        {
            get
            {
                return _ModeID;
            }
            set
            {
                if (value != _ModeID)
                {
                    _ModeID = value;
                    NotifyPropertyChanged("ModeID");
                }
            }
        }

        private string _ErrorDescription = "";
        /// <summary>
        /// IsValid writes the backing field directly, so validation does not raise PropertyChanged
        /// for this property.
        /// </summary>
        public string ErrorDescription
        {
            get
            {
                return _ErrorDescription;
            }
            set
            {
                if (value != _ErrorDescription)
                {
                    _ErrorDescription = value;
                    NotifyPropertyChanged("ErrorDescription");
                }
            }
        }

        public uint DBKey { get; set; }
        public uint DbID { get; set; }
        public uint Shop { get; set; }
        public uint Till { get; set; }
        public uint Date { get; set; }
        public uint Time { get; set; }

        /// <summary>
        /// New blank entries start grayed and unsigned, with an empty mandate so that IsValid can
        /// read Mandate.Length.
        /// </summary>
        public SepaEntry()
        {
            DBKey = 0;
            IsGrayed = true;
            ModeID = 0;
            Status = 0;
            IsSigned = false;
            Mandate = System.String.Empty; 
        }

        /// <summary>
        /// The IBANs pass through their setters, so spaces from the source are removed. IsGrayed,
        /// IsChecked, ModeID and the DbID, Shop, Till, Date and Time keys are not copied and keep
        /// their defaults.
        /// </summary>
        public SepaEntry(lorvoRa.bradelor.SepaEntry ToCopy)
        {
            DBKey = ToCopy.DBKey;
            Patient = ToCopy.Patient;
            Clubmark = ToCopy.Clubmark;
            DebtorName = ToCopy.DebtorName;
            DebtorIBAN = ToCopy.DebtorIBAN;
            DebtorBIC = ToCopy.DebtorBIC;
            CreditorName = ToCopy.CreditorName;
            CreditorIBAN = ToCopy.CreditorIBAN;
            CreditorBIC = ToCopy.CreditorBIC;
            CreditorID = ToCopy.CreditorID;
            Mandate = ToCopy.Mandate;
            Remarks = ToCopy.Remarks;
            End2End = ToCopy.End2End;
            Amount = ToCopy.Amount;
            OrderNo = ToCopy.OrderNo;
            Status = ToCopy.Status;
            IsSigned = ToCopy.IsSigned;
            LastPosting = ToCopy.LastPosting;
            DateOfSignature = ToCopy.DateOfSignature;
            Rejected = ToCopy.Rejected;
        }

        /// <summary>
        /// Mandate must not be null here. Each failing check adds its text: the first failure uses
        /// the standalone message, and later ones append the "1" variant after a space. The
        /// IBAN/BIC check uses the same key in both cases.
        /// </summary>
        public bool IsValid()
        {
            _ErrorDescription = ""; 
            
            if(!IsSigned || Mandate.Length == 0)
            {
                _ErrorDescription = global::wellatra.Translator.GetString("ErrorText_NoSEPAMandate");
            }

            double dAmount;
            // The amount is parsed as currency in the culture named by
            // Environment.GetCultureInfo(). It fails when unparseable, at most zero, or when
            // Status is above zero; for example, Status 1 fails even for a positive amount.
            if (!double.TryParse(Amount, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.GetCultureInfo(Environment.GetCultureInfo()), out dAmount) || dAmount <= 0 || Status > 0)
            {
                if (1 <= _ErrorDescription.Length)
                    _ErrorDescription += " " + global::wellatra.Translator.GetString("ErrorText_NoAmount1");

                if(_ErrorDescription.Length == 0)
                    _ErrorDescription = global::wellatra.Translator.GetString("ErrorText_NoAmount2");
            }

            // DebtorIBAN is read through its getter, which returns "" for a null or empty stored
            // value, so a missing debtor IBAN counts as empty here.
            if ((DebtorName == "") || (DebtorIBAN == "") || (DebtorBIC == "") || (Mandate == "") ||  (DateOfSignature == ""))
            {
                if (1 <= _ErrorDescription.Length)
                {
                    _ErrorDescription += " ";
                    _ErrorDescription += global::wellatra.Translator.GetString("ErrorTextDebtor1");                   
                }

                  if(_ErrorDescription.Length == 0)
                  {
                      _ErrorDescription += global::wellatra.Translator.GetString("ErrorTextDebtor2");
                  }
                
            }

            if ((CreditorID == "") ||(CreditorName == "") || (CreditorIBAN == "") || (CreditorBIC == ""))
            {
                if (1 <= _ErrorDescription.Length)
                {
                    _ErrorDescription += " ";
                    _ErrorDescription += global::wellatra.Translator.GetString("ErrorText_Creditor1");
                }

                if(_ErrorDescription.Length == 0)
                    _ErrorDescription += global::wellatra.Translator.GetString("ErrorText_Creditor2");
            }
            // Format is checked only for non-empty fields, because empty ones are reported by the
            // earlier checks. The spaced IBAN from the getter is what gets passed to Capture.
            if ((!SepaIBAN.IsValid(SepaIBAN.Capture(DebtorIBAN))  && !String.IsNullOrEmpty(DebtorIBAN)) || (!SepaBIC.IsValid(SepaBIC.Capture(DebtorBIC)) && !String.IsNullOrEmpty(DebtorBIC)))
            {
                if(1 <= _ErrorDescription.Length)
                {
                    _ErrorDescription += " ";
                    _ErrorDescription += global::wellatra.Translator.GetString("ErrorText_IBANBIC");
                }

                  if(_ErrorDescription.Length == 0)
                    _ErrorDescription += global::wellatra.Translator.GetString("ErrorText_IBANBIC");
            }
            
            // Valid only when no check added any text.
            if (String.IsNullOrEmpty(_ErrorDescription))
                return true;

            return false;
        }

        /// <summary>
        /// Compares the first three characters of OrderNo as an integer, e.g. "012345" gives 12 and
        /// matches BranchID 12. An OrderNo shorter than three characters returns false. Non-digit
        /// leading characters make Convert.ToInt32 throw a FormatException, and OrderNo must not be
        /// null.
        /// </summary>
        public bool IsBranch(int BranchID)
        {
            if (OrderNo.Length >= 3)
            {
                if (BranchID == Convert.ToInt32(OrderNo.Substring(0, 3)))
                    return true;
            }
            return false;
        }
   }
}
