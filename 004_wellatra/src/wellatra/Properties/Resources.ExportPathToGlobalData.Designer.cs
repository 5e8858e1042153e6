namespace wellatra.Properties {
    public partial class Resources {
        
        public static string IDS_ExportPath_de {
            get {
                return ResourceManager.GetString("IDS_ExportPath_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportPath_en {
            get {
                return ResourceManager.GetString("IDS_ExportPath_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportPeriodFrom_de {
            get {
                return ResourceManager.GetString("IDS_ExportPeriodFrom_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportPeriodFrom_en {
            get {
                return ResourceManager.GetString("IDS_ExportPeriodFrom_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportPeriodFromTo_de {
            get {
                return ResourceManager.GetString("IDS_ExportPeriodFromTo_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportPeriodFromTo_en {
            get {
                return ResourceManager.GetString("IDS_ExportPeriodFromTo_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportPeriodTo_de {
            get {
                return ResourceManager.GetString("IDS_ExportPeriodTo_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportPeriodTo_en {
            get {
                return ResourceManager.GetString("IDS_ExportPeriodTo_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportPreferences_de {
            get {
                return ResourceManager.GetString("IDS_ExportPreferences_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportPreferences_en {
            get {
                return ResourceManager.GetString("IDS_ExportPreferences_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportRangeExclamation_de {
            get {
                return ResourceManager.GetString("IDS_ExportRangeExclamation_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportRangeExclamation_en {
            get {
                return ResourceManager.GetString("IDS_ExportRangeExclamation_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportRegisterTest_de {
            get {
                return ResourceManager.GetString("IDS_ExportRegisterTest_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportRegisterTest_en {
            get {
                return ResourceManager.GetString("IDS_ExportRegisterTest_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportSaveAndArchive_de {
            get {
                return ResourceManager.GetString("IDS_ExportSaveAndArchive_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportSaveAndArchive_en {
            get {
                return ResourceManager.GetString("IDS_ExportSaveAndArchive_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportSaveAsAndArchive_de {
            get {
                return ResourceManager.GetString("IDS_ExportSaveAsAndArchive_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportSaveAsAndArchive_en {
            get {
                return ResourceManager.GetString("IDS_ExportSaveAsAndArchive_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatus_de {
            get {
                return ResourceManager.GetString("IDS_ExportStatus_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatus_en {
            get {
                return ResourceManager.GetString("IDS_ExportStatus_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatusCouldnotVerified_de {
            get {
                return ResourceManager.GetString("IDS_ExportStatusCouldnotVerified_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatusCouldnotVerified_en {
            get {
                return ResourceManager.GetString("IDS_ExportStatusCouldnotVerified_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatusMissingFinalBalance_de {
            get {
                return ResourceManager.GetString("IDS_ExportStatusMissingFinalBalance_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatusMissingFinalBalance_en {
            get {
                return ResourceManager.GetString("IDS_ExportStatusMissingFinalBalance_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatusNotVerifiable_de {
            get {
                return ResourceManager.GetString("IDS_ExportStatusNotVerifiable_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatusNotVerifiable_en {
            get {
                return ResourceManager.GetString("IDS_ExportStatusNotVerifiable_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatusOutOfDateFinalBalance_de {
            get {
                return ResourceManager.GetString("IDS_ExportStatusOutOfDateFinalBalance_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatusOutOfDateFinalBalance_en {
            get {
                return ResourceManager.GetString("IDS_ExportStatusOutOfDateFinalBalance_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatusSuccessfully_de {
            get {
                return ResourceManager.GetString("IDS_ExportStatusSuccessfully_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportStatusSuccessfully_en {
            get {
                return ResourceManager.GetString("IDS_ExportStatusSuccessfully_en", resourceCulture);
            }
        }
        
        public static string IDS_ExportToWorkingDirectory_de {
            get {
                return ResourceManager.GetString("IDS_ExportToWorkingDirectory_de", resourceCulture);
            }
        }
        
        public static string IDS_ExportToWorkingDirectory_en {
            get {
                return ResourceManager.GetString("IDS_ExportToWorkingDirectory_en", resourceCulture);
            }
        }
        
        public static string IDS_Failed_de {
            get {
                return ResourceManager.GetString("IDS_Failed_de", resourceCulture);
            }
        }
        
        public static string IDS_Failed_en {
            get {
                return ResourceManager.GetString("IDS_Failed_en", resourceCulture);
            }
        }
        
        public static string IDS_File_de {
            get {
                return ResourceManager.GetString("IDS_File_de", resourceCulture);
            }
        }
        
        public static string IDS_File_en {
            get {
                return ResourceManager.GetString("IDS_File_en", resourceCulture);
            }
        }
        
        public static string IDS_Filtered_de {
            get {
                return ResourceManager.GetString("IDS_Filtered_de", resourceCulture);
            }
        }
        
        public static string IDS_Filtered_en {
            get {
                return ResourceManager.GetString("IDS_Filtered_en", resourceCulture);
            }
        }
        
        public static string IDS_FinalReceipt_de {
            get {
                return ResourceManager.GetString("IDS_FinalReceipt_de", resourceCulture);
            }
        }
        
        public static string IDS_FinalReceipt_en {
            get {
                return ResourceManager.GetString("IDS_FinalReceipt_en", resourceCulture);
            }
        }
        
        public static string IDS_FirstDayOfFiscalYear_de {
            get {
                return ResourceManager.GetString("IDS_FirstDayOfFiscalYear_de", resourceCulture);
            }
        }
        
        public static string IDS_FirstDayOfFiscalYear_en {
            get {
                return ResourceManager.GetString("IDS_FirstDayOfFiscalYear_en", resourceCulture);
            }
        }
        
        public static string IDS_Fomat_de {
            get {
                return ResourceManager.GetString("IDS_Fomat_de", resourceCulture);
            }
        }
        
        public static string IDS_Format_en {
            get {
                return ResourceManager.GetString("IDS_Format_en", resourceCulture);
            }
        }
        
        public static string IDS_Framework_de {
            get {
                return ResourceManager.GetString("IDS_Framework_de", resourceCulture);
            }
        }
        
        public static string IDS_Framework_en {
            get {
                return ResourceManager.GetString("IDS_Framework_en", resourceCulture);
            }
        }
        
        public static string IDS_FromStartReceipt_de {
            get {
                return ResourceManager.GetString("IDS_FromStartReceipt_de", resourceCulture);
            }
        }
        
        public static string IDS_FromStartReceipt_en {
            get {
                return ResourceManager.GetString("IDS_FromStartReceipt_en", resourceCulture);
            }
        }
        
        public static string IDS_FullOrderNo_de {
            get {
                return ResourceManager.GetString("IDS_FullOrderNo_de", resourceCulture);
            }
        }
        
        public static string IDS_FullOrderNo_en {
            get {
                return ResourceManager.GetString("IDS_FullOrderNo_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Account_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Account_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Account_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Account_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Account_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Account_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountId_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountId_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountId_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountId_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountId_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountId_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountingPeriod_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountingPeriod_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountingPeriod_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountingPeriod_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountingPeriod_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountingPeriod_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountSide_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountSide_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountSide_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountSide_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountSide_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountSide_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountSideCA_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountSideCA_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountSideCA_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountSideCA_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountSideCA_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountSideCA_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountType_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountType_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountType_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountType_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountType_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountType_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountTypeCA_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountTypeCA_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountTypeCA_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountTypeCA_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_AccountTypeCA_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_AccountTypeCA_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Amount_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Amount_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Amount_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Amount_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Amount_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Amount_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Appcrash_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Appcrash_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_BalanceError_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_BalanceError_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_BalanceErrorExtended_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_BalanceErrorExtended_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_BalanceId_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_BalanceId_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_BalanceId_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_BalanceId_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_BalanceId_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_BalanceId_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashDesk_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashDesk_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashDesk_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashDesk_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashDesk_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashDesk_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashDeskId_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashDeskId_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashDeskId_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashDeskId_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashDeskId_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashDeskId_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashDeskId_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashDeskId_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashierFirstName_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashierFirstName_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashierFirstName_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashierFirstName_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashierFirstName_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashierFirstName_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashierId_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashierId_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashierId_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashierId_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashierId_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashierId_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashierId_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashierId_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashierLastName_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashierLastName_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashierLastName_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashierLastName_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_CashierLastName_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_CashierLastName_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_ContraAccount_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_ContraAccount_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_ContraAccount_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_ContraAccount_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_ContraAccount_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_ContraAccount_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_ContraAccountId_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_ContraAccountId_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_ContraAccountId_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_ContraAccountId_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_ContraAccountId_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_ContraAccountId_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Converting_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Converting_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Data_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Data_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Data_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Data_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Designation_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Designation_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Designation_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Designation_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Designation_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Designation_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_DesignationCA_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_DesignationCA_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_DesignationCA_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_DesignationCA_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_DesignationCA_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_DesignationCA_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_DTD_Failure_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_DTD_Failure_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_DTD_Failure_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_DTD_Failure_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_EntryDate_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_EntryDate_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_EntryDate_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_EntryDate_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_EntryTime_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_EntryTime_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_EntryTime_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_EntryTime_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Import_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Import_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Import_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Import_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_ImportFailed_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_ImportFailed_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_ImportFailed_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_ImportFailed_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_ManagerVoid_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_ManagerVoid_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Memo_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Memo_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Memo_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Memo_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Memo_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Memo_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_MissingAccount_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_MissingAccount_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_MissingCheckDigit_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_MissingCheckDigit_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_MissingCreditAccount_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_MissingCreditAccount_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_MissingDebitAccount_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_MissingDebitAccount_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Order_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Order_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Order_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Order_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Order_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Order_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_OrderStatus_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_OrderStatus_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PatientFirstName_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PatientFirstName_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PatientFirstName_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PatientFirstName_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PatientFirstName_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PatientFirstName_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PatientId_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PatientId_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PatientId_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PatientId_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PatientId_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PatientId_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PatientId_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PatientId_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PatientLastName_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PatientLastName_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PatientLastName_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PatientLastName_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PatientLastName_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PatientLastName_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PeriodError_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PeriodError_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PostingId_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PostingId_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PostingId_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PostingId_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PostingId_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PostingId_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PostingIndex_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PostingIndex_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PostingIndex_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PostingIndex_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PostingIndex_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PostingIndex_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Print_TestingReport_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Print_TestingReport_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Print_TestingReport_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Print_TestingReport_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PrintJob_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PrintJob_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_PrintJob_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_PrintJob_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Quantity_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Quantity_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Quantity_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Quantity_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Quantity_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Quantity_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_SaveAs_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_SaveAs_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_SaveAs_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_SaveAs_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Start_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Start_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Start_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Start_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Status_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Status_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Status_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Status_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Store_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Store_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Store_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Store_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_Store_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_Store_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_StoreId_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_StoreId_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_StoreId_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_StoreId_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_StoreId_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_StoreId_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_StoreId_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_StoreId_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_TaxRate_Column_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_TaxRate_Column_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_TaxRate_Column_en {
            get {
                return ResourceManager.GetString("IDS_GDPdU_TaxRate_Column_en", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_TaxRate_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_TaxRate_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_TransactionDate_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_TransactionDate_de", resourceCulture);
            }
        }
        
        public static string IDS_GDPdU_TransactionTime_de {
            get {
                return ResourceManager.GetString("IDS_GDPdU_TransactionTime_de", resourceCulture);
            }
        }
        
        public static string IDS_GeneralView_de {
            get {
                return ResourceManager.GetString("IDS_GeneralView_de", resourceCulture);
            }
        }
        
        public static string IDS_GeneralView_en {
            get {
                return ResourceManager.GetString("IDS_GeneralView_en", resourceCulture);
            }
        }
        
        public static string IDS_Glasses_de {
            get {
                return ResourceManager.GetString("IDS_Glasses_de", resourceCulture);
            }
        }
        
        public static string IDS_Glasses_en {
            get {
                return ResourceManager.GetString("IDS_Glasses_en", resourceCulture);
            }
        }
        
        public static string IDS_GlobalDataLogfile_de {
            get {
                return ResourceManager.GetString("IDS_GlobalDataLogfile_de", resourceCulture);
            }
        }
    }
}
