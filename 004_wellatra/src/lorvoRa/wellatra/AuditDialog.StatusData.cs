/*
 * Builds the rows of the audit grid from stored transactions. ScanJob_DoWork walks the selected
 * store's transactions from DateFrom through DateTo. It hands each legal one synchronously to
 * LoadData, which adds one AuditDataItem per double entry to DataList and copies rows into the
 * visible DataView until a memory or balance-count limit sets StopAdding. Each Show*StatusData
 * method loads one transaction by number from the store of the first DataList row and appends its
 * entries straight to DataView with a status message, so DataList must already hold a row.
 * ClassifyOrderStatus fills the Status column on every path, RowSelectionChanged opens details
 * only for rows with a message, and UpdateMessage sets the SizeOf text through its dispatcher.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using wellatra;
using lorvoRa.wellatra.Finance;

namespace lorvoRa.wellatra {
    public partial class AuditDialog : Window {

        /// <summary>
        /// Runs once for each legal transaction that ScanJob_DoWork hands over through Send, and
        /// the worker waits for it to return before reusing the same Transaction object. Every
        /// double entry becomes one AuditDataItem in DataList, which is the full result set.
        /// DataView is the shown set and receives rows only until StopAdding is set.
        /// </summary>
        private void LoadData(object State) {
            var MyTransaction = State as Transaction;
            // Revenue and expense totals are updated only for the selected store and only for
            // non-void transactions. The rows below are added for void transactions too, so the
            // grid can list postings that the totals leave out.
            if (this.SelectedStoreId==MyTransaction.GetStoreId() && !MyTransaction.IsVoid()) {
                UpdateRevenue(MyTransaction);
                UpdateExpense(MyTransaction);
            }

            // Entries are numbered from 1 to GetLength inclusive; a transaction of length 0 adds
            // no rows.
            for (short i = 1; i <= MyTransaction.GetLength(); i++) {
                var MyEntry = MyTransaction.GetDoubleEntry(i);
                if (this.SelectedStoreId == MyTransaction.GetStoreId()) {
                    // Index is read before the Add, so it is 1-based: with 3 rows already in
                    // DataList the new row gets 4. Amount divides the stored whole number by 100,
                    // so 1250 shows as 12.50. A negative Taxrate or Quantity leaves that cell
                    // empty, and Taxrate 1900 becomes 0.19, which the P format shows as a
                    // percentage. The debit account fills the Account columns and the credit
                    // account fills the Contra columns. The enum name of the account type is the
                    // translation key. OrderId is filled only when either side is receivable.
                    DataList.Add(new AuditDataItem {
                        PatientId = MyEntry.Posting.GetPatientId(),
                        PatientLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientLastName(), false),
                        PatientFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientFirstName(), false),
                        StoreId = this.SelectedStoreId,
                        Store = Gdpdu.ConvertCsvText(MyEntry.Posting.GetStoreName(), false),
                        CashDeskId = MyEntry.Posting.GetCashDeskId(),
                        CashDesk = Gdpdu.ConvertCsvText(EPoSConfig.GetCashDeskName(MyEntry.Posting.GetCashDeskId(), false), false),
                        CashierId = MyEntry.Posting.GetCashierId(),
                        CashierLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierLastName(), false),
                        CashierFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierFirstName(), false),
                        OrderId = (Account.IsReceivable(MyEntry.DebitAccount) || Account.IsReceivable(MyEntry.CreditAccount)) ? MyEntry.Posting.GetOrderIdAsString(false) : "",
                        Status = ClassifyOrderStatus(MyEntry),
                        AccountingPeriod = MyEntry.AccountingPeriod,
                        PostingId = MyEntry.Posting.GetId(),
                        PostingIndex = MyEntry.Index,
                        BalanceId = MyEntry.Posting.GetBalanceId(),
                        DateTimeStamp = MyEntry.Posting.GetTransactionDate(),
                        Account = MyAccounts.FindAccount(MyEntry.DebitAccount).Code,
                        AccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.DebitAccount).Name, false),
                        AccountSide = Account.IsDebit(MyEntry.DebitAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                        AccountType = Translator.GetString(Enum.Format(typeof(Account.Type), Account.GetAccountType(MyEntry.DebitAccount),"G")),
                        AccountId = MyEntry.DebitAccount,
                        ContraAccount = MyAccounts.FindAccount(MyEntry.CreditAccount).Code,
                        ContraAccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.CreditAccount).Name, false),
                        ContraAccountSide = Account.IsDebit(MyEntry.CreditAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                        ContraAccountType = Translator.GetString(Enum.Format(typeof(Account.Type), Account.GetAccountType(MyEntry.CreditAccount),"G")),
                        ContraAccountId = MyEntry.CreditAccount,
                        Amount = MyEntry.Amount / 100.0m,
                        Taxrate = MyEntry.Taxrate<0 ? "" : $"{(MyEntry.Taxrate>0 ? MyEntry.Taxrate / 10000.0m : 0.0m):P}",
                        Quantity = MyEntry.Quantity<0 ? "" : $"{MyEntry.Quantity:D}",
                        Memo = Gdpdu.ConvertCsvText(MyEntry.Memo, false), 
                        StatusDescription = string.Empty,
                        CheckDigit = MyEntry.Posting.GetCheckDigit(),
                        SerialNo = MyEntry.Posting.GetSerialNumber(),
                        Counter = MyEntry.Posting.GetCounter(),
                        Conformity = MyEntry.Posting.IsConformity(),
                        DatabaseKey = (uint)MyEntry.Posting.GetCurrentKey(),
                        Index = DataList.Count + 1});
                    // BalanceCounter collects each distinct PostingId whose posting has a nonzero
                    // balance id, and its count feeds the display limit below.
                    if (MyEntry.Posting.GetBalanceId() != 0) {
                        if (!BalanceCounter.Contains(MyEntry.Posting.PostingId))
                            BalanceCounter.Add(MyEntry.Posting.PostingId);
                    }
                    // Once StopAdding is true, no further row reaches DataView for the rest of the
                    // scan, although DataList keeps growing.
                    if (!StopAdding) {
                        double PrivateBytes = 0;
                        // When both performance counters exist, their live values are used.
                        // Without them PrivateBytes stays 0, and the 3001 budget set in
                        // ScanJob_DoWork shrinks by 20 per row, so 10 rows bring it to 2801.
                        if (Ram_Counter != null && PrivateByte != null) {
                            MBytesAvailable = Ram_Counter.NextValue();
                            PrivateBytes = PrivateByte.NextValue();
                        }
                        else MBytesAvailable -= 20; //deduct 20MBytes for each displayed row
                        // A row is shown while fewer than 5 balance postings have been seen, or
                        // while available memory is above MaxCache and private bytes are under
                        // 256000000. DataView holds a prefix of DataList, so
                        // DataList[DataView.Count] is the next row not yet shown. An exception
                        // from the Add is shown in a message box and the scan goes on.
                        if (BalanceCounter.Count < 5 || (MBytesAvailable > MaxCache && PrivateBytes<256000000)) //private bytes are < 256MByte
                            try { DataView.Add(DataList[DataView.Count]); }
                            catch (Exception E) { MessageBox.Show(E.Message); }
                        else
                            StopAdding = true;
                    }
                }
            }
        }
        /// <summary>
        /// Chooses the localized Status text for one entry from the enabled audit module. With
        /// ExtendedAudit or IsRandD the checks run in the order void, invoice, sale, reversal. So a
        /// void invoice reads Voided, a non-void invoice reads Pickedup even if IsSale also holds,
        /// and a posting that matches none gets an empty string.
        /// </summary>
        private string ClassifyOrderStatus(Finance.DoubleEntry MyEntry) {
            if (Environment.IsModuleTrue(Environment.Module.ExtendedAudit) || Environment.IsRandD()) {
                if (!MyEntry.Posting.IsVoid()) {
                    if (!MyEntry.Posting.IsInvoice()) {
                        if (!MyEntry.Posting.IsSale())
                            return MyEntry.Posting.IsReversal() ? Translator.GetString("ReverseOrder") : "";
                        else
                            return Translator.GetString("PickedupAndPaid");
                    }
                    else
                        return Translator.GetString("Pickedup");
                }
                else
                    return Translator.GetString("Voided");
            }
            else if (Environment.IsModuleTrue(Environment.Module.StandardAudit)) {
                // With StandardAudit alone only voided postings are marked; with neither module
                // every status is empty.
                return MyEntry.Posting.IsVoid() ? Translator.GetString("Voided") : "";
            }
            else
                return "";
        }
        /// <summary>
        /// State must be a boxed ulong transaction number, and the lookup uses the store of
        /// DataList[0]. Unlike LoadData, rows go straight into DataView and are numbered from its
        /// count. Every row of the transaction carries the same StatusDescription.
        /// </summary>
        private void ShowTrxItemStatusData(object State) {
            var TrxId = (ulong)State;
            var MyTransaction = new Transaction();
            // When the search fails, a single placeholder row with only PostingId and the Appcrash
            // text is added.
            if (MyTransaction.FindByTransactionNo(TrxId, DataList [0].StoreId)) {
                MyTransaction.Load(false);
                // The loaded id is checked against the requested number again; a mismatch also
                // gives the placeholder row.
                if (MyTransaction.GetId() == TrxId) {
                    var Message = string.Empty;
                    // A legal transaction gets no message. Otherwise the Appcrash text is the
                    // default, replaced by the ManagerVoid text when Is0xFF holds and by the
                    // Converting text when Is0xFC holds. The Is0xFC check comes last, so it wins
                    // if both hold.
                    if (MyTransaction.IsLegal())
                        Message = "";
                    else {
                        Message = Translator.GetString("GDPdU_Appcrash");
                        if (MyTransaction.Is0xFF())
                            Message = Translator.GetString("GDPdU_ManagerVoid");
                        if (MyTransaction.Is0xFC())
                            Message = Translator.GetString("GDPdU_Converting");
                    }
                    bool IsVolatile;
                    IsVolatile = MyTransaction.IsVoid();
                    for (short i = 1; i <= MyTransaction.GetLength(); i++) {
                        var MyEntry = MyTransaction.GetDoubleEntry(i);
                        DataView.Add(new AuditDataItem {
                            PatientLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientLastName(), false),
                            PatientFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientFirstName(), false),
                            Store = Gdpdu.ConvertCsvText(MyEntry.Posting.GetStoreName(), false),
                            CashDesk = Gdpdu.ConvertCsvText(EPoSConfig.GetCashDeskName(MyEntry.Posting.GetCashDeskId(), false), false),
                            CashierLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierLastName(), false),
                            CashierFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierFirstName(), false),
                            OrderId = (Account.IsReceivable(MyEntry.DebitAccount) || Account.IsReceivable(MyEntry.CreditAccount)) ? MyEntry.Posting.GetOrderIdAsString(false) : "",
                            Status = ClassifyOrderStatus(MyEntry),
                            AccountingPeriod = MyEntry.AccountingPeriod,
                            PostingId = MyEntry.Posting.GetId(),
                            PostingIndex = MyEntry.Index,
                            BalanceId = MyEntry.Posting.GetBalanceId(),
                            DateTimeStamp = MyEntry.Posting.GetTransactionDate(),
                            Account = MyAccounts.FindAccount(MyEntry.DebitAccount).Code,
                            AccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.DebitAccount).Name, false),
                            AccountSide = Account.IsDebit(MyEntry.DebitAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                            AccountType = Translator.GetString(Enum.Format(typeof(Account.Type), Account.GetAccountType(MyEntry.DebitAccount),"G")),
                            AccountId = MyEntry.DebitAccount,
                            ContraAccount = MyAccounts.FindAccount(MyEntry.CreditAccount).Code,
                            ContraAccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.CreditAccount).Name, false),
                            ContraAccountSide = Account.IsDebit(MyEntry.CreditAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                            ContraAccountType = Translator.GetString(Enum.Format(typeof(Account.Type), Account.GetAccountType(MyEntry.CreditAccount),"G")),
                            ContraAccountId = MyEntry.CreditAccount,
                            Amount = MyEntry.Amount / 100.0m,
                            Taxrate = MyEntry.Taxrate<0 ? "" : $"{(MyEntry.Taxrate>0 ? MyEntry.Taxrate / 10000.0m : 0.0m):P}",
                            Quantity = MyEntry.Quantity<0 ? "" : $"{MyEntry.Quantity:D}",
                            Memo = Gdpdu.ConvertCsvText(MyEntry.Memo, false), 
                            StatusDescription = Message,
                            Index = DataView.Count + 1
                        });
                    }
                }
                else {
                    // Clear is called only on the two placeholder paths of this method, before the
                    // shared Dispose below.
                    DataView.Add(new AuditDataItem { PostingId = TrxId, StatusDescription = Translator.GetString("GDPdU_Appcrash") });
                    MyTransaction.Clear();
                }
            }
            else {
                DataView.Add(new AuditDataItem { PostingId = TrxId, StatusDescription = Translator.GetString("GDPdU_Appcrash") });
                MyTransaction.Clear();
            }
            // Dispose runs on every path that finishes normally.
            MyTransaction.Dispose();
        }
        /// <summary>
        /// State must be a BalanceTag: its Id selects the transaction and its Kind picks between
        /// the two balance error texts. Lookup, id check and placeholder rows work as in
        /// ShowTrxItemStatusData.
        /// </summary>
        private void ShowBalanceStatusData(object State) {
            var BTag = (BalanceTag)State;
            var MyTransaction = new Transaction();
            if (MyTransaction.FindByTransactionNo(BTag.Id, DataList [0].StoreId)) {
                MyTransaction.Load(false);
                if (MyTransaction.GetId() == BTag.Id) {
                    var Message = string.Empty;
                    // The three conditions exclude each other, so exactly one message is set. A
                    // check digit of 0 gives MissingCheckDigit whatever Kind is. A nonzero digit
                    // gives BalanceError when Kind is false and BalanceErrorExtended when Kind is
                    // true.
                    if (MyTransaction.GetCheckDigit() == 0)
                        Message = Translator.GetString("GDPdU_MissingCheckDigit");
                    if (MyTransaction.GetCheckDigit() != 0 && !BTag.Kind)
                        Message = Translator.GetString("GDPdU_BalanceError");
                    if (MyTransaction.GetCheckDigit() != 0 && BTag.Kind)
                        Message = Translator.GetString("GDPdU_BalanceErrorExtended");

                    bool IsVolatile;
                    IsVolatile = MyTransaction.IsVoid();
                    for (short i = 1; i <= MyTransaction.GetLength(); i++) {
                        var MyEntry = MyTransaction.GetDoubleEntry(i);
                        DataView.Add(new AuditDataItem {
                            PatientLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientLastName(), false),
                            PatientFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientFirstName(), false),
                            Store = Gdpdu.ConvertCsvText(MyEntry.Posting.GetStoreName(), false),
                            CashDesk = Gdpdu.ConvertCsvText(EPoSConfig.GetCashDeskName(MyEntry.Posting.GetCashDeskId(), false), false),
                            CashierLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierLastName(), false),
                            CashierFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierFirstName(), false),
                            OrderId = (Account.IsReceivable(MyEntry.DebitAccount) || Account.IsReceivable(MyEntry.CreditAccount)) ? MyEntry.Posting.GetOrderIdAsString(false) : "",
                            Status = ClassifyOrderStatus(MyEntry),
                            AccountingPeriod = MyEntry.AccountingPeriod,
                            PostingId = MyEntry.Posting.GetId(),
                            PostingIndex = MyEntry.Index,
                            BalanceId = MyEntry.Posting.GetBalanceId(),
                            DateTimeStamp = MyEntry.Posting.GetTransactionDate(),
                            Account = MyAccounts.FindAccount(MyEntry.DebitAccount).Code,
                            AccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.DebitAccount).Name, false),
                            AccountSide = Account.IsDebit(MyEntry.DebitAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                            AccountType = Translator.GetString(Enum.Format(typeof(Account.Type), Account.GetAccountType(MyEntry.DebitAccount),"G")),
                            AccountId = MyEntry.DebitAccount,
                            ContraAccount = MyAccounts.FindAccount(MyEntry.CreditAccount).Code,
                            ContraAccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.CreditAccount).Name, false),
                            ContraAccountSide = Account.IsDebit(MyEntry.CreditAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                            ContraAccountType = Translator.GetString(Enum.Format(typeof(Account.Type), Account.GetAccountType(MyEntry.CreditAccount),"G")),
                            ContraAccountId = MyEntry.CreditAccount,
                            Amount = MyEntry.Amount / 100.0m,
                            Taxrate = MyEntry.Taxrate<0 ? "" : $"{(MyEntry.Taxrate>0 ? MyEntry.Taxrate / 10000.0m : 0.0m):P}",
                            Quantity = MyEntry.Quantity<0 ? "" : $"{MyEntry.Quantity:D}",
                            Memo = Gdpdu.ConvertCsvText(MyEntry.Memo, false),
                            StatusDescription = Message,
                            Index = DataView.Count + 1
                        });
                    }
                }
                else {
                    DataView.Add(new AuditDataItem { PostingId = BTag.Id, StatusDescription = Translator.GetString("GDPdU_Appcrash") });
                }

            }
            else {
                DataView.Add(new AuditDataItem { PostingId = BTag.Id, StatusDescription = Translator.GetString("GDPdU_Appcrash") });
            }
            MyTransaction.Dispose();
        }
        /// <summary>
        /// Follows the same load and placeholder pattern as the other Show methods. Every entry of
        /// the found transaction is shown with the PeriodError text, and nothing here tests the
        /// period itself.
        /// </summary>
        private void ShowPeriodsStatusData(object State) {
            var TrxId = (ulong)State;
            var MyTransaction = new Transaction();
            if (MyTransaction.FindByTransactionNo(TrxId, DataList [0].StoreId)) {
                MyTransaction.Load(false);
                if (MyTransaction.GetId() == TrxId) {
                    var Message = Translator.GetString("GDPdU_PeriodError");
                    bool IsVolatile;
                    IsVolatile = MyTransaction.IsVoid();
                    for (short i = 1; i <= MyTransaction.GetLength(); i++) {
                        var MyEntry = MyTransaction.GetDoubleEntry(i);
                        DataView.Add(new AuditDataItem {
                            PatientLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientLastName(), false),
                            PatientFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientFirstName(), false),
                            Store = Gdpdu.ConvertCsvText(MyEntry.Posting.GetStoreName(), false),
                            CashDesk = Gdpdu.ConvertCsvText(EPoSConfig.GetCashDeskName(MyEntry.Posting.GetCashDeskId(), false), false),
                            CashierLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierLastName(), false),
                            CashierFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierFirstName(), false),
                            OrderId = (Account.IsReceivable(MyEntry.DebitAccount) || Account.IsReceivable(MyEntry.CreditAccount)) ? MyEntry.Posting.GetOrderIdAsString(false) : "",
                            Status = ClassifyOrderStatus(MyEntry),
                            AccountingPeriod = MyEntry.AccountingPeriod,
                            PostingId = MyEntry.Posting.GetId(),
                            PostingIndex = MyEntry.Index,
                            BalanceId = MyEntry.Posting.GetBalanceId(),
                            DateTimeStamp = MyEntry.Posting.GetTransactionDate(),
                            Account = MyAccounts.FindAccount(MyEntry.DebitAccount).Code,
                            AccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.DebitAccount).Name, false),
                            AccountSide = Account.IsDebit(MyEntry.DebitAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                            AccountType = Translator.GetString(Enum.Format(typeof(Account.Type), Account.GetAccountType(MyEntry.DebitAccount),"G")),
                            AccountId = MyEntry.DebitAccount,
                            ContraAccount = MyAccounts.FindAccount(MyEntry.CreditAccount).Code,
                            ContraAccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.CreditAccount).Name, false),
                            ContraAccountSide = Account.IsDebit(MyEntry.CreditAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                            ContraAccountType = Translator.GetString(Enum.Format(typeof(Account.Type),Account.GetAccountType(MyEntry.CreditAccount),"G")),
                            ContraAccountId = MyEntry.CreditAccount,
                            Amount = MyEntry.Amount / 100.0m,
                            Taxrate = MyEntry.Taxrate<0 ? "" : $"{(MyEntry.Taxrate>0 ? MyEntry.Taxrate / 10000.0m : 0.0m):P}",
                            Quantity = MyEntry.Quantity<0 ? "" : $"{MyEntry.Quantity:D}",
                            Memo = Gdpdu.ConvertCsvText(MyEntry.Memo, false),
                            StatusDescription = Message,
                            Index = DataView.Count + 1
                        });
                    }
                }
                else {
                    DataView.Add(new AuditDataItem { PostingId = TrxId, StatusDescription = Translator.GetString("GDPdU_Appcrash") });
                }
            }
            else {
                DataView.Add(new AuditDataItem { PostingId = TrxId, StatusDescription = Translator.GetString("GDPdU_Appcrash") });
            }
            MyTransaction.Dispose();
        }
        /// <summary>
        /// Shows only entries that reveal an account id whose name lookup came back empty and which
        /// is not yet in MissingAccounts. It records those ids so later entries, and later calls,
        /// skip them. MissingAccounts is dialog state shared across calls, so the order of calls
        /// decides which entry reports an account first.
        /// </summary>
        private void ShowAccountStatusData(object State) {
            var TrxId = (ulong)State;
            var MyTransaction = new Transaction();
            if (MyTransaction.FindByTransactionNo(TrxId, DataList [0].StoreId)) {
                MyTransaction.Load(false);
                if (MyTransaction.GetId() == TrxId) {
                    bool IsVolatile;
                    IsVolatile = MyTransaction.IsVoid();
                    for (short i = 1; i <= MyTransaction.GetLength(); i++) {
                        // Zero means nothing was recorded for this entry, and only a nonzero id
                        // produces a row, so an account id of 0 never yields one.
                        var MyDebitAccount = 0UL;
                        var MyCreditAccount = 0UL;
                        var Message = string.Empty;
                        var MyEntry = MyTransaction.GetDoubleEntry(i);
                        // Case where the debit name is empty and the credit name is present: the
                        // debit id is recorded. The MissingDebitAccount text is set only when the
                        // debit is not a balance account, so a balance account is still listed,
                        // but with an empty message.
                        if (!MissingAccounts.Contains(MyEntry.DebitAccount))
                            if (string.IsNullOrEmpty(MyAccounts.FindAccount(MyEntry.DebitAccount).Name) && !string.IsNullOrEmpty(MyAccounts.FindAccount(MyEntry.CreditAccount).Name)) {
                                if (!Account.IsBalanceAccount(MyEntry.DebitAccount))
                                    Message = Translator.GetString("GDPdU_MissingDebitAccount");
                                MyDebitAccount = MyEntry.DebitAccount;
                            }
                        // Mirror of the debit case: the credit name is empty and the debit name is
                        // present, so the credit id is recorded and its text is set only for a
                        // non-balance account.
                        if (!MissingAccounts.Contains(MyEntry.CreditAccount))
                            if (!string.IsNullOrEmpty(MyAccounts.FindAccount(MyEntry.DebitAccount).Name) && string.IsNullOrEmpty(MyAccounts.FindAccount(MyEntry.CreditAccount).Name)) {
                                if (!Account.IsBalanceAccount(MyEntry.CreditAccount))
                                    Message = Translator.GetString("GDPdU_MissingCreditAccount");
                                MyCreditAccount = MyEntry.CreditAccount;
                            }
                        // Case where both names are empty and neither id is reported yet: both ids
                        // are recorded, and the text names whichever side is not a balance
                        // account, or both sides. When both are balance accounts the message stays
                        // empty. The single-side branches above cannot fire here, because each
                        // needs the other name. Example: debit 100 unnamed with credit 200 named
                        // gives one row and records 100. A later entry with debit 100 unnamed
                        // again is skipped.
                        if (!MissingAccounts.Contains(MyEntry.DebitAccount) && !MissingAccounts.Contains(MyEntry.CreditAccount)) {
                            if (string.IsNullOrEmpty(MyAccounts.FindAccount(MyEntry.DebitAccount).Name) && string.IsNullOrEmpty(MyAccounts.FindAccount(MyEntry.CreditAccount).Name)) {
                                MyDebitAccount = MyEntry.DebitAccount;
                                MyCreditAccount = MyEntry.CreditAccount;
                                if (!Account.IsBalanceAccount(MyEntry.DebitAccount) && !Account.IsBalanceAccount(MyEntry.CreditAccount))
                                    Message = Translator.GetString("GDPdU_MissingAccount");
                                if (Account.IsBalanceAccount(MyEntry.DebitAccount) && !Account.IsBalanceAccount(MyEntry.CreditAccount))
                                    Message = Translator.GetString("GDPdU_MissingCreditAccount");
                                if (!Account.IsBalanceAccount(MyEntry.DebitAccount) && Account.IsBalanceAccount(MyEntry.CreditAccount))
                                    Message = Translator.GetString("GDPdU_MissingDebitAccount");
                            }
                        }
                        if (MyDebitAccount != 0 || MyCreditAccount != 0) {
                            if (MyDebitAccount != 0)
                                MissingAccounts.Add(MyDebitAccount);
                            if (MyCreditAccount != 0)
                                MissingAccounts.Add(MyCreditAccount);

                            DataView.Add(new AuditDataItem {
                                PatientLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientLastName(), false),
                                PatientFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientFirstName(), false),
                                Store = Gdpdu.ConvertCsvText(MyEntry.Posting.GetStoreName(), false),
                                CashDesk = Gdpdu.ConvertCsvText(EPoSConfig.GetCashDeskName(MyEntry.Posting.GetCashDeskId(), false), false),
                                CashierLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierLastName(), false),
                                CashierFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierFirstName(), false),
                                OrderId = (Account.IsReceivable(MyEntry.DebitAccount) || Account.IsReceivable(MyEntry.CreditAccount)) ? MyEntry.Posting.GetOrderIdAsString(false) : "",
                                Status = ClassifyOrderStatus(MyEntry),
                                AccountingPeriod = MyEntry.AccountingPeriod,
                                PostingId = MyEntry.Posting.GetId(),
                                PostingIndex = MyEntry.Index,
                                BalanceId = MyEntry.Posting.GetBalanceId(),
                                DateTimeStamp = MyEntry.Posting.GetTransactionDate(),
                                Account = MyAccounts.FindAccount(MyEntry.DebitAccount).Code,
                                AccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.DebitAccount).Name, false),
                                AccountSide = Account.IsDebit(MyEntry.DebitAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                                AccountType = Translator.GetString(Enum.Format(typeof(Account.Type), Account.GetAccountType(MyEntry.DebitAccount),"G")),
                                AccountId = MyEntry.DebitAccount,
                                ContraAccount = MyAccounts.FindAccount(MyEntry.CreditAccount).Code,
                                ContraAccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.CreditAccount).Name, false),
                                ContraAccountSide = Account.IsDebit(MyEntry.CreditAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                                ContraAccountType = Translator.GetString(Enum.Format(typeof(Account.Type), Account.GetAccountType(MyEntry.CreditAccount),"G")),
                                ContraAccountId = MyEntry.CreditAccount,
                                Amount = MyEntry.Amount / 100.0m,
                                Taxrate = MyEntry.Taxrate<0 ? "" : $"{(MyEntry.Taxrate>0 ? MyEntry.Taxrate / 10000.0m : 0.0m):P}",
                                Quantity = MyEntry.Quantity<0 ? "" : $"{MyEntry.Quantity:D}",
                                Memo = Gdpdu.ConvertCsvText(MyEntry.Memo, false),
                                StatusDescription = Message,
                                Index = DataView.Count + 1
                            });
                        }
                    }
                }
                else {
                    DataView.Add(new AuditDataItem { PostingId = TrxId, StatusDescription = Translator.GetString("GDPdU_Appcrash") });
                }
            }
            else {
                DataView.Add(new AuditDataItem { PostingId = TrxId, StatusDescription = Translator.GetString("GDPdU_Appcrash") });
            }
            MyTransaction.Dispose();
        }
        /// <summary>
        /// Uses the same lookup and placeholder handling, but adds every entry of the transaction
        /// with an empty StatusDescription. RowSelectionChanged therefore keeps details collapsed
        /// for these rows.
        /// </summary>
        private void ShowCashAccStatusData(object State) {
            var TrxId = (ulong)State;
            var MyTransaction = new Transaction();
            if (MyTransaction.FindByTransactionNo(TrxId, DataList [0].StoreId)) {
                MyTransaction.Load(false);
                if (MyTransaction.GetId() == TrxId) {
                    bool IsVolatile;
                    IsVolatile = MyTransaction.IsVoid();
                    for (short i = 1; i <= MyTransaction.GetLength(); i++) {
                        var Message = string.Empty;
                        var MyEntry = MyTransaction.GetDoubleEntry(i);
                        DataView.Add(new AuditDataItem {
                            PatientLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientLastName(), false),
                            PatientFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetPatientFirstName(), false),
                            Store = Gdpdu.ConvertCsvText(MyEntry.Posting.GetStoreName(), false),
                            CashDesk = Gdpdu.ConvertCsvText(EPoSConfig.GetCashDeskName(MyEntry.Posting.GetCashDeskId(), false), false),
                            CashierLastName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierLastName(), false),
                            CashierFirstName = Gdpdu.ConvertCsvText(MyEntry.Posting.GetCashierFirstName(), false),
                            OrderId = (Account.IsReceivable(MyEntry.DebitAccount) || Account.IsReceivable(MyEntry.CreditAccount)) ? MyEntry.Posting.GetOrderIdAsString(false) : "",
                            Status = ClassifyOrderStatus(MyEntry),
                            AccountingPeriod = MyEntry.AccountingPeriod,
                            PostingId = MyEntry.Posting.GetId(),
                            PostingIndex = MyEntry.Index,
                            BalanceId = MyEntry.Posting.GetBalanceId(),
                            DateTimeStamp = MyEntry.Posting.GetTransactionDate(),
                            Account = MyAccounts.FindAccount(MyEntry.DebitAccount).Code,
                            AccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.DebitAccount).Name, false),
                            AccountSide = Account.IsDebit(MyEntry.DebitAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                            AccountType = Translator.GetString(Enum.Format(typeof(Account.Type), Account.GetAccountType(MyEntry.DebitAccount),"G")),
                            AccountId = MyEntry.DebitAccount,
                            ContraAccount = MyAccounts.FindAccount(MyEntry.CreditAccount).Code,
                            ContraAccountName = Gdpdu.ConvertCsvText(MyAccounts.FindAccount(MyEntry.CreditAccount).Name, false),
                            ContraAccountSide = Account.IsDebit(MyEntry.CreditAccount) ? Translator.GetString("DebitSide") : Translator.GetString("CreditSide"),
                            ContraAccountType = Translator.GetString(Enum.Format(typeof(Account.Type), Account.GetAccountType(MyEntry.CreditAccount),"G")),
                            ContraAccountId = MyEntry.CreditAccount,
                            Amount = MyEntry.Amount / 100.0m,
                            Taxrate = MyEntry.Taxrate<0 ? "" : $"{(MyEntry.Taxrate>0 ? MyEntry.Taxrate / 10000.0m : 0.0m):P}",
                            Quantity = MyEntry.Quantity<0 ? "" : $"{MyEntry.Quantity:D}",
                            Memo = Gdpdu.ConvertCsvText(MyEntry.Memo, false),
                            StatusDescription = Message,
                            Index = DataView.Count + 1
                        });
                    }
                }
                else {
                    DataView.Add(new AuditDataItem { PostingId = TrxId, StatusDescription = Translator.GetString("GDPdU_Appcrash") });
                }
            }
            else {
                DataView.Add(new AuditDataItem { PostingId = TrxId, StatusDescription = Translator.GetString("GDPdU_Appcrash") });
            }
            MyTransaction.Dispose();
        }
        /// <summary>
        /// The details mode is set for the whole grid each time the selection moves, so details
        /// open only while the selected row carries a StatusDescription. Rows added by LoadData
        /// always have an empty one.
        /// </summary>
        private void RowSelectionChanged(object Sender,System.Windows.Controls.SelectionChangedEventArgs e) {
            if (DgGDPdU != null)
                if (DgGDPdU.SelectedItem != null) {
                    var Row = DgGDPdU.SelectedItem as AuditDataItem;
                    if (!string.IsNullOrEmpty(Row.StatusDescription))
                        DgGDPdU.RowDetailsVisibilityMode = System.Windows.Controls.DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
                    else
                        DgGDPdU.RowDetailsVisibilityMode = System.Windows.Controls.DataGridRowDetailsVisibilityMode.Collapsed;
                }
        }

        /// <summary>
        /// BeginInvoke queues the change on the dispatcher of SizeOf and returns at once, so this
        /// can be called from the worker thread; calling it without an argument clears the text.
        /// </summary>
        private void UpdateMessage(string sMessage = "") {
            void action() {
                SizeOf.Text = sMessage;
            };
            SizeOf.Dispatcher.BeginInvoke(new Action(action));
        }
        /// <summary>
        /// DoWork handler of the ScanJob background worker. It walks one reused Transaction object
        /// through the selected store's transactions from DateFrom through DateTo. It stops when
        /// FindNextByDate returns false or when cancellation is requested.
        /// </summary>
        private void ScanJob_DoWork(object Sender, DoWorkEventArgs e) {
            var MyTransaction = new Transaction();
            var DoMore = MyTransaction.FindFirstByDate(DateFrom, DateTo, this.SelectedStoreId);
            // Resets the fallback budget that LoadData lowers by 20 per shown row when the
            // performance counters are missing.
            MBytesAvailable = 3001;
            while (DoMore) {
                // Cancellation is checked once per transaction, before loading it. The worker
                // marks the result as cancelled and disposes the transaction before leaving.
                if (ScanJob.CancellationPending) {
                    e.Cancel = true;
                    MyTransaction.Dispose();
                    return;
                }
                // IsInsuranceHidden selects the load variant. Both variants are called with true
                // here, while the Show methods call Load(false).
                if (!MyAccounts.IsInsuranceHidden())
                    MyTransaction.Load(true);
                else
                    MyTransaction.LoadWithoutInsurance(true);
                // Only legal transactions reach the grid. Send blocks until LoadData has run on
                // the captured context, so LoadData has finished reading MyTransaction before
                // FindNextByDate moves it on.
                if (MyTransaction.IsLegal())
                    _uiSysnContext.Send(LoadData, MyTransaction);
                // Progress is this transaction's day of year as a share of DateTo's day of year.
                // With DateTo on day 200 and a transaction on day 50, 100/200*50 gives 25. The int
                // cast truncates, so 24.9 reports 24.
                var Stamp = 100.0 / DateTo.DayOfYear;
                Stamp = Stamp * MyTransaction.GetTransactionDate().DayOfYear;
                ScanJob.ReportProgress((int)Stamp);
                DoMore = MyTransaction.FindNextByDate(DateTo, this.SelectedStoreId);
            }
            // Disposes the transaction once the search finds no further entry.
            MyTransaction.Dispose();
        }
    }
}
