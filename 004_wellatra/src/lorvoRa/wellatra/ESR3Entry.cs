/*
 * Holds one incoming payment line for a data-bound list and turns its reference text into a link
 * to an order. ParseReference extracts Branch, OrderNo and OrderDate, either from a fixed-position
 * QRR reference or by scanning unstructured text for digit groups. ReadReference then uses a
 * transaction encoded in EndToEndId, or those three values, to look up the order and set DBKey and
 * DebtorName. Failures are reported through the return value and through ParseReferenceError or
 * ReadReferenceError. IsValid checks that the entry has a non-zero amount, the order details and a
 * credit code, and several properties raise PropertyChanged only when their value actually
 * changes.
 */
using wellatra;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using lorvoRa.bradelor;
using lorvoRa.bradelor.Finance;
using lorvoRa.wellatra.Finance;
using Transaction = lorvoRa.wellatra.Finance.Transaction;

namespace lorvoRa.wellatra
{
    internal class ESR3Entry : INotifyPropertyChanged
    {
        /// <summary>
        /// Reasons ParseReference and its helpers give for failing; None means the last parse
        /// succeeded.
        /// </summary>
        public enum ParseReferenceErrors
        {
            None,
            NoReferenceFound,
            ReferenceIsTooShort,
            BranchNotFound,
            OrderNumberNotFound,
            OrderYearNotFound,
            OrderMonthNotFound,
            OrderDayNotFound,
            OrderDateTimeNotValid,
            ReferenceIsEmpty,
            BranchNotValid,
            OrderNumberNotValid,
        };

        /// <summary>
        /// Reasons ReadReference gives for failing to link the entry to an order.
        /// </summary>
        public enum ReadReferenceErrors
        {
            None,
            OrderNumberNotFound,
            BranchNotFound,
            TransactionNotFound,
            ShopIdIsDifferent,
            TransactionIdIsDifferent,
            OrderNotFoundInLorvoRa,
            OrderDateTimeNotFound,
            OrderFromAnySourcesNotFoundInLorvoRa,
        };

        public static DateTime Offset1900 = new DateTime(1900 /*year*/, 1, 1, 0, 0, 0, 0, new GregorianCalendar(), DateTimeKind.Local);
        public static string UILanguage = "en";

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setters below call this only when the stored value differs, so bindings are not
        /// notified of assignments that change nothing.
        /// </summary>
        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        bool IsCheckBoxEnabledValue = false;
        bool IsGrayedValue = true;
        bool PrintValue = false;
        string AmountValue = "";
        string ReferenceValue = "";
        bool IsCheckedValue = false;
        string ESFR3CodeValue = "";
        /// <summary>
        /// fromImport decides whether the row's check box can be used; ESR3EntryParser passes true
        /// and DBKey 0 for entries read from a statement. Both error properties start at None and
        /// BookingDate at null.
        /// </summary>
        public ESR3Entry(UInt32 lDBKey, bool fromImport, string source, DateTime sourceDateTime, string originIBAN)
        {
            DBKey = lDBKey;
            IsGrayed = true;
            ParseReferenceError = ParseReferenceErrors.None;
            ReadReferenceError = ReadReferenceErrors.None;

            Print = false;
            IsCheckBoxEnabled = fromImport;
            Source = source;
            SourceDateTime = sourceDateTime;
            OriginIBAN = originIBAN;
            BookingDate = null;
        }
        public bool IsCheckBoxEnabled
        {
            get { return IsCheckBoxEnabledValue; }
            set
            {
                if (IsCheckBoxEnabledValue != value)
                {
                    IsCheckBoxEnabledValue = value;
                    NotifyPropertyChanged("IsCheckBoxEnabled");
                }
            }
        }
        public bool Print
        {
            get { return PrintValue; }
            set
            {
                if (value != PrintValue)
                {
                    PrintValue = value;
                    NotifyPropertyChanged("Print");
                }
            }
        }
        /// <summary>
        /// Set by ESR3EntryParser when the statement carries unstructured remittance lines;
        /// ParseReference only scans free text when this is true.
        /// </summary>
        public bool HasUstrd { get; set; }

        public bool IsGrayed
        {
            get { return IsGrayedValue; }
            set
            {
                if (value != IsGrayedValue)
                {
                    IsGrayedValue = value;
                    NotifyPropertyChanged("IsGrayed");
                }
            }
        }

        /// <summary>
        /// Amount, ESFR3Code, IsChecked, IsGrayed and Reference are copied through their backing
        /// fields, so no PropertyChanged is raised for them. IsCheckBoxEnabled goes through its
        /// setter and can raise it. Print, HasUstrd and OriginIBAN keep this instance's own values.
        /// </summary>
        public void AsignValuesFromOther(ESR3Entry other)
        {
            AmountValue = other.AmountValue;
            AmountWarning = other.AmountWarning;
            BookingInformation = other.BookingInformation;
            Branch = other.Branch;
            CheckedForTable = other.CheckedForTable;
            DBKey = other.DBKey;
            DebtorName = other.DebtorName;
            EndToEndId = other.EndToEndId;
            ESFR3CodeValue = other.ESFR3CodeValue;
            Info = other.Info;
            IsCheckedValue = other.IsCheckedValue;
            IsGrayedValue = other.IsGrayedValue;
            OrderDate = other.OrderDate;
            OrderNo = other.OrderNo;
            ParseReferenceError = other.ParseReferenceError;
            ReadReferenceError = other.ReadReferenceError;
            ReferenceValue = other.ReferenceValue;
            ReferenceType = other.ReferenceType;
            Source = other.Source;
            TransactionDBKey = other.TransactionDBKey;
            Undo = other.Undo;            
            ValueDate = other.ValueDate;
            IsBooked = other.IsBooked;
            IsCheckBoxEnabled = other.IsCheckBoxEnabled;
            SourceDateTime = other.SourceDateTime;
            BookingDate = other.BookingDate;
        }
        public bool IsBooked { get; set; }
        public string BookingInformation { get; set; }
        public bool CheckedForTable { get; set; }
        public bool AmountWarning { get; set; }
        public string DebtorName { get; set; }
        public string Amount
        {
            get { return AmountValue; }
            set
            {
                if (value != AmountValue)
                {
                    AmountValue = value;
                    NotifyPropertyChanged("Amount");
                }
            }
        }
        public DateTime ValueDate { get; set; }
        public DateTime? BookingDate { get; set; }
        public string EndToEndId { get; set; }
        public string ReferenceType { get; set; }
        /// <summary>
        /// The parse methods write this as text in dd.MM.yyyy form; ReadReference and ESR3Sort
        /// convert it back with the application culture.
        /// </summary>
        public string OrderDate { get; set; }
        public string Branch { get; set; }
        public string OrderNo { get; set; }
        public string Info { get; set; }
        public string Source { get; private set; }
        public DateTime SourceDateTime { get; private set; }
        public string OriginIBAN { get; private set; }
        public bool Undo { get; set; }

        public string ESFR3Code
        {
            get { return ESFR3CodeValue; }
            set
            {
                if (value != ESFR3CodeValue)
                {
                    ESFR3CodeValue = value;
                    NotifyPropertyChanged("ESFR3Code");
                }
            }
        }
        public string Reference
        {
            get { return ReferenceValue; }
            set
            {
                if (value != ReferenceValue)
                {
                    ReferenceValue = value;
                    NotifyPropertyChanged("Reference");
                }
            }
        }
        public ParseReferenceErrors ParseReferenceError { get; private set; }
        /// <summary>
        /// Reads a QRR reference by position from its last 17 characters: 3 branch digits, 5 order
        /// digits, then year, month and day as 4, 2 and 2 digits. The final character is not read,
        /// and anything before those 17 characters is ignored. A reference ending 12300045202403159
        /// gives Branch 123, OrderNo 00045 and OrderDate 15.03.2024.
        /// </summary>
        private bool ParseQRR()
        {
            const int QRRLength = 17;
            if (Reference.Length < QRRLength)
            {
                ParseReferenceError = ParseReferenceErrors.ReferenceIsTooShort;
                return false;
            }
            int iStartIndex = Reference.Length - 17;

            int iOrderBranch;
            // Fields are checked in order, and the first one that does not parse decides the
            // error.
            if (Int32.TryParse(Reference.Substring(iStartIndex, 3), out iOrderBranch) == false)
            {
                ParseReferenceError = ParseReferenceErrors.BranchNotFound;
                return false;
            }

            int iOrderNo;
            if (Int32.TryParse(Reference.Substring(iStartIndex + 3, 5), out iOrderNo) == false)
            {
                ParseReferenceError = ParseReferenceErrors.OrderNumberNotFound;
                return false;
            }

            int iOrderYear;
            if (Int32.TryParse(Reference.Substring(iStartIndex + 8, 4), out iOrderYear) == false)
            {
                ParseReferenceError = ParseReferenceErrors.OrderYearNotFound;
                return false;
            }

            int iOrderMonth;
            if (Int32.TryParse(Reference.Substring(iStartIndex + 12, 2), out iOrderMonth) == false)
            {
                ParseReferenceError = ParseReferenceErrors.OrderMonthNotFound;
                return false;
            }

            int iOrderDay;
            if (Int32.TryParse(Reference.Substring(iStartIndex + 14, 2), out iOrderDay) == false)
            {
                ParseReferenceError = ParseReferenceErrors.OrderDayNotFound;
                return false;
            }
            // Both the Serialdate check and the DateTime constructor below must accept the values;
            // either one failing yields OrderDateTimeNotValid.
            if (Serialdate.AreValidDateValues(iOrderDay, iOrderMonth, iOrderYear) == false)
            {
                ParseReferenceError = ParseReferenceErrors.OrderDateTimeNotValid;
                return false;
            }

            try
            {
                DateTime date = new DateTime(iOrderYear, iOrderMonth, iOrderDay);
                OrderDate = date.ToString("dd.MM.yyyy");
            }
            catch (Exception) 
            {
                ParseReferenceError = ParseReferenceErrors.OrderDateTimeNotValid;
                return false;
            }

            // Branch and OrderNo are written only after the date has succeeded, and are
            // zero-padded back to 3 and 5 digits, so a parsed 45 is stored as 00045.
            Branch = iOrderBranch.ToString("000");
            OrderNo = iOrderNo.ToString("00000");
            ParseReferenceError = ParseReferenceErrors.None;
            return true;
        }

        /// <summary>
        /// QRR references go to ParseQRR and unstructured text goes to ParseUstrd. Any other
        /// reference counts as parsed without setting Branch or OrderNo. OrderDate is cleared on
        /// every non-QRR path, so a date from an earlier parse cannot survive.
        /// </summary>
        public bool ParseReference()
        {
            if (String.IsNullOrEmpty(Reference))
            {
                ParseReferenceError = ParseReferenceErrors.NoReferenceFound;
                return false;
            }
            //P1093DT-3350
            if (ReferenceType == "QRR")
            {
                return ParseQRR();
            }
            OrderDate = null;//P1093DT-3501
            if (HasUstrd)
            {
                return ParseUstrd();
            }
            ParseReferenceError = ParseReferenceErrors.None;
            return true;
        }

        enum Side { Left, Right };
        /// <summary>
        /// With 5 or more groups the date is three groups joined by dots: the first three on the
        /// left side, the last three on the right. With exactly 3 groups it is a single group, the
        /// first on the left or the last on the right, which only the ddMMyy format can match.
        /// </summary>
        private string GetDateString(MatchCollection matches, Side side, bool only3Matches)
        {
            string DateString = "";
            switch (side)
            {
                case Side.Left:
                    DateString = only3Matches ? matches[0].Value : matches[0].Value + "." + matches[1].Value + "." + matches[2].Value;
                    break;
                case Side.Right:
                    DateString = only3Matches ? matches[2].Value : matches[matches.Count - 3].Value + "." + matches[matches.Count - 2].Value + "." + matches[matches.Count - 1].Value;
                    break;
            }
            return DateString;
        }

        /// <summary>
        /// On the left the branch follows the date (group 1 of 3, otherwise group 3); on the right
        /// it is group 0 of 3, otherwise the fifth group from the end.
        /// </summary>
        private string GetBranchNumberString(MatchCollection matches, Side side, bool only3Matches)
        {
            string BranchNumberString = "";
            switch (side)
            {
                case Side.Left:
                    BranchNumberString = only3Matches ? matches[1].Value : matches[3].Value;
                    break;
                case Side.Right:
                    BranchNumberString = only3Matches ? matches[0].Value : matches[matches.Count - 5].Value;
                    break;
            }
            return BranchNumberString;
        }

        /// <summary>
        /// The order number always comes right after the branch group: group 2 of 3 or group 4 on
        /// the left, and group 1 of 3 or the fourth from the end on the right.
        /// </summary>
        private string GetOrderNumberString(MatchCollection matches, Side side, bool only3Matches)
        {
            string OrderNumberString = "";
            switch (side)
            {
                case Side.Left:
                    OrderNumberString = only3Matches ? matches[2].Value : matches[4].Value;
                    break;
                case Side.Right:
                    OrderNumberString = only3Matches ? matches[1].Value : matches[matches.Count - 4].Value;
                    break;
            }
            return OrderNumberString;
        }

        /// <summary>
        /// Reads date, then branch, then order number, and stops at the first failure with its
        /// error. OrderDate or Branch may already be overwritten when a later field fails; a
        /// successful attempt on the other side overwrites them again. The branch must fit 0..999
        /// and the order number 0..99999, so a group such as 1000 as branch yields BranchNotValid.
        /// </summary>
        private bool ParseUstrdSide(MatchCollection matches, Side side, bool only3Matches = false)
        {
            string DateString = GetDateString(matches, side, only3Matches);
            if (ValidateDateTime(DateString, out DateTime orderDateTime, only3Matches) == false)
            {
                ParseReferenceError = ParseReferenceErrors.OrderDateTimeNotValid;
                return false;
            }
            OrderDate = orderDateTime.ToString("dd.MM.yyyy");

            string iBranchNumberString = GetBranchNumberString(matches, side, only3Matches);
            string iOrderNumberString = GetOrderNumberString(matches, side, only3Matches);

            int iBranchNumber;
            if (Int32.TryParse(iBranchNumberString, out iBranchNumber) == false)
            {
                ParseReferenceError = ParseReferenceErrors.BranchNotFound;
                return false;
            }
            if (iBranchNumber < 0 || iBranchNumber > 999)
            {
                ParseReferenceError = ParseReferenceErrors.BranchNotValid;
                return false;
            }
            Branch = iBranchNumber.ToString("000");

            int iOrderNumber;
            if (Int32.TryParse(iOrderNumberString, out iOrderNumber) == false)
            {
                ParseReferenceError = ParseReferenceErrors.OrderNumberNotFound;
                return false;
            }
            if (iOrderNumber < 0 || iOrderNumber > 99999)
            {
                ParseReferenceError = ParseReferenceErrors.OrderNumberNotValid;
                return false;
            }
            OrderNo = iOrderNumber.ToString("00000");
            return true;
        }

        /// <summary>
        /// Accepts day.month.year with a one- or two-digit day and month and a four- or two-digit
        /// year, trying the formats in the order shown. The undotted ddMMyy form is tried only in
        /// the 3-group case. The culture from Environment.GetCultureInfo() is used, and its
        /// calendar decides the century of two-digit years.
        /// </summary>
        private bool ValidateDateTime(string date, out DateTime result, bool only3Matches)
        {
            CultureInfo provider = CultureInfo.GetCultureInfo(Environment.GetCultureInfo());
            DateTimeStyles styles = DateTimeStyles.None;
            if (DateTime.TryParseExact(date, "dd.MM.yyyy", provider, styles, out result)) return true;
            if (DateTime.TryParseExact(date, "d.MM.yyyy", provider, styles, out result)) return true;
            if (DateTime.TryParseExact(date, "dd.M.yyyy", provider, styles, out result)) return true;
            if (DateTime.TryParseExact(date, "d.M.yyyy", provider, styles, out result)) return true;
            if (DateTime.TryParseExact(date, "dd.MM.yy", provider, styles, out result)) return true;
            if (DateTime.TryParseExact(date, "d.MM.yy", provider, styles, out result)) return true;
            if (DateTime.TryParseExact(date, "dd.M.yy", provider, styles, out result)) return true;
            if (DateTime.TryParseExact(date, "d.M.yy", provider, styles, out result)) return true;
            if (only3Matches && DateTime.TryParseExact(date, "ddMMyy", provider, styles, out result)) return true;
            return false;
        }

        /// <summary>
        /// Splits Reference into groups of 1 to 6 digits bounded by non-digits or the ends of the
        /// text; longer digit runs yield no group at all. For Order 15.03.2024 / 12 / 345 the
        /// groups are 15, 03, 2024, 12 and 345, so the left layout gives date 15.03.2024, branch
        /// 012 and order 00345. Exactly 4 groups, or fewer than 3, count as too short.
        /// </summary>
        private bool ParseUstrd()
        {
            bool result = false;

            string regex = @"(?<=^|\D)\d{1,6}(?=$|\D)";
            MatchCollection m = Regex.Matches(Reference, regex);

            if (m.Count > 0 && m.Count >= 5)
            {
                // The right layout runs only if the left one fails, so when both fail the recorded
                // error comes from the right attempt.
                result = ParseUstrdSide(m, Side.Left) || ParseUstrdSide(m, Side.Right);
            }
            else if (m.Count > 0 && m.Count == 3)
            {
                result = ParseUstrdSide(m, Side.Left, true) || ParseUstrdSide(m, Side.Right, true);
            }
            else
            {
                ParseReferenceError = ParseReferenceErrors.ReferenceIsTooShort;
            }

            // ParseUstrdSide does not reset the error on success, so it is cleared here.
            if (result)
            {
                ParseReferenceError = ParseReferenceErrors.None;
            }

            return result;
        }

        public ReadReferenceErrors ReadReferenceError { get; private set; }

        /// <summary>
        /// DBKey 0 means no order is linked yet, so there is nothing to open.
        /// </summary>
        public void OpenDialog()
        {
            if (DBKey == 0) return;
            AnyOrderRequest.OpenOrderDialog((int)DBKey);
        }

        /// <summary>
        /// An EndToEndId of exactly 35 characters starting with 01 is tried first as a transaction
        /// reference. Otherwise, or when that transaction has no order, the order is looked up from
        /// Branch, OrderNo and OrderDate. ParseReference fills those three values, so this call
        /// needs a successful parse first unless the values were set another way.
        /// </summary>
        public bool ReadReference()
        {
            bool result = false;

            //P1093DT-3350
            if (!string.IsNullOrEmpty(EndToEndId) && EndToEndId.Length == 35 && EndToEndId[0] == '0' && EndToEndId[1] == '1')
            {
                // Characters 2 to 13 hold a 12-digit transaction number and characters 14 to 16 a
                // 3-digit store id. Parse throws on non-digit text or on a number above
                // UInt32.MaxValue, rather than setting an error code.
                UInt32 test_transaction_id = UInt32.Parse(EndToEndId.Substring(2, 12));
                Int32 test_storeid = Int32.Parse(EndToEndId.Substring(14, 3));
                {
                    Transaction trans = new Transaction();
                    if (trans.FindByTransactionNo(test_transaction_id, test_storeid) == false)
                    {
                        ReadReferenceError = ReadReferenceErrors.TransactionNotFound;
                        return false;
                    }
                    // After loading, the store id and transaction number of the stored transaction
                    // must both match the ones taken from EndToEndId.
                    trans.Load(true);
                    if (trans.GetStoreId() != test_storeid)
                    {
                        ReadReferenceError = ReadReferenceErrors.ShopIdIsDifferent;
                        return false;
                    }
                    if (trans.GetId() != test_transaction_id)
                    {
                        ReadReferenceError = ReadReferenceErrors.TransactionIdIsDifferent;
                        return false;
                    }
                    TransactionDBKey = (UInt32)trans.GetCurrentKey();
                    // An order id of 0 means the transaction has no order; control then falls
                    // through to the branch and order-number lookup below.
                    DBKey = (UInt32)trans.GetOrderId();
                    if (DBKey > 0)
                    {
                        DebtorName = trans.GetPatientName();
                        ParseReferenceError = ParseReferenceErrors.None;
                        return true;
                    }
                }
            }

            // The lookup needs both values; OrderNo is the one reported when both are missing.
            if (String.IsNullOrEmpty(OrderNo) || String.IsNullOrEmpty(Branch))
            {
                if (String.IsNullOrEmpty(OrderNo))
                {
                    ReadReferenceError = ReadReferenceErrors.OrderNumberNotFound;
                }
                else if (String.IsNullOrEmpty(Branch))
                {
                    ReadReferenceError = ReadReferenceErrors.BranchNotFound;
                }
                return false;
            }

            DateTime dt = new DateTime();
            if (string.IsNullOrEmpty(OrderDate) == false)
            {
                // This uses the same application culture as the parse methods, which write the
                // date as dd.MM.yyyy.
                dt = Convert.ToDateTime(OrderDate, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
            }
            else
            {
                ReadReferenceError = ReadReferenceErrors.OrderDateTimeNotFound;
                return false;
            }

            int iBranchNumber;
            if (Int32.TryParse(Branch, out iBranchNumber) == false)
            {
                ReadReferenceError = ReadReferenceErrors.BranchNotFound;
                return false;
            }

            int iOrderNumber;
            if (Int32.TryParse(OrderNo, out iOrderNumber) == false)
            {
                ReadReferenceError = ReadReferenceErrors.OrderNumberNotFound;
                return false;
            }
            // The key is found from branch, order number and date together; 0 means no order
            // matched.
            DBKey = (UInt32)AnyOrderRequest.FindByKey(iBranchNumber, iOrderNumber, dt);

            if (DBKey > 0)//P1093DT-3501
            {
                lorvoRa.bradelor.SepaEntry search = new lorvoRa.bradelor.SepaEntry(DBKey).Read(0, 0, 0);
                DebtorName = search.Patient;
                ParseReferenceError = ParseReferenceErrors.None;
                return true;
            }

            if (result == false)
            {
                ReadReferenceError = ReadReferenceErrors.OrderNotFoundInLorvoRa;
            }
            else
            {
                ReadReferenceError = ReadReferenceErrors.OrderFromAnySourcesNotFoundInLorvoRa;
            }
            return false;
        }

        public bool IsChecked
        {
            get { return IsCheckedValue; }
            set
            {
                if (value != IsCheckedValue)
                {
                    IsCheckedValue = value;
                    NotifyPropertyChanged("IsChecked");
                }
            }
        }

        public UInt32 DBKey { get; set; }
        public UInt32 TransactionDBKey { get; set; }

        /// <summary>
        /// An entry is valid only with a non-zero amount, a debtor name, reference, order date and
        /// branch, and a credit code. Amount is parsed as currency text in the application culture,
        /// the same way ESR3EntryParser formats it; text that does not parse throws. The credit
        /// check compares with the translated word Credit, which ESR3EntryParser stores for CRDT
        /// entries.
        /// </summary>
        public bool IsValid()
        {
            if (Double.Parse(Amount, NumberStyles.Currency, CultureInfo.GetCultureInfo(Environment.GetCultureInfo())) == 0)
            {
                return false;
            }
            if (String.IsNullOrEmpty(DebtorName) || String.IsNullOrEmpty(Reference) || String.IsNullOrEmpty(OrderDate) || String.IsNullOrEmpty(Branch))
            {
                return false;
            }
            if (ESFR3Code != Translator.GetString("Credit"))
            {
                return false;
            }
            return true;
        }
    }
}
