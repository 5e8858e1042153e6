namespace wellatra.Properties {
    public partial class Resources {
        public static string IDS_GlobalDataLogfile_en {
            get {
                return ResourceManager.GetString("IDS_GlobalDataLogfile_en", resourceCulture);
            }
        }
        public static string IDS_GlobalSettings_de {
            get {
                return ResourceManager.GetString("IDS_GlobalSettings_de", resourceCulture);
            }
        }
        public static string IDS_GlobalSettings_en {
            get {
                return ResourceManager.GetString("IDS_GlobalSettings_en", resourceCulture);
            }
        }
        public static string IDS_GoBD_Cockpit_de {
            get {
                return ResourceManager.GetString("IDS_GoBD_Cockpit_de", resourceCulture);
            }
        }
        public static string IDS_GoBD_Cockpit_en {
            get {
                return ResourceManager.GetString("IDS_GoBD_Cockpit_en", resourceCulture);
            }
        }
        public static string IDS_GoBD_Data_de {
            get {
                return ResourceManager.GetString("IDS_GoBD_Data_de", resourceCulture);
            }
        }
        public static string IDS_GoBD_Data_en {
            get {
                return ResourceManager.GetString("IDS_GoBD_Data_en", resourceCulture);
            }
        }
        public static string IDS_GoBD_Export_de {
            get {
                return ResourceManager.GetString("IDS_GoBD_Export_de", resourceCulture);
            }
        }
        public static string IDS_GoBD_Export_en {
            get {
                return ResourceManager.GetString("IDS_GoBD_Export_en", resourceCulture);
            }
        }
        public static string IDS_GoBD_NoNhsPostings_de {
            get {
                return ResourceManager.GetString("IDS_GoBD_NoNhsPostings_de", resourceCulture);
            }
        }
        public static string IDS_GoBD_NoNhsPostings_en {
            get {
                return ResourceManager.GetString("IDS_GoBD_NoNhsPostings_en", resourceCulture);
            }
        }
        public static string IDS_GoBD_Report_Account_de {
            get {
                return ResourceManager.GetString("IDS_GoBD_Report_Account_de", resourceCulture);
            }
        }
        public static string IDS_GoBD_Report_Balance_de {
            get {
                return ResourceManager.GetString("IDS_GoBD_Report_Balance_de", resourceCulture);
            }
        }
        public static string IDS_GoBD_Report_CashAcc_de {
            get {
                return ResourceManager.GetString("IDS_GoBD_Report_CashAcc_de", resourceCulture);
            }
        }
        public static string IDS_GoBD_Report_Periods_de {
            get {
                return ResourceManager.GetString("IDS_GoBD_Report_Periods_de", resourceCulture);
            }
        }
        public static string IDS_GoBD_Report_TrxItem_de {
            get {
                return ResourceManager.GetString("IDS_GoBD_Report_TrxItem_de", resourceCulture);
            }
        }
        public static string IDS_GoBDService_de {
            get {
                return ResourceManager.GetString("IDS_GoBDService_de", resourceCulture);
            }
        }
        public static string IDS_GoBDServiceExists_de {
            get {
                return ResourceManager.GetString("IDS_GoBDServiceExists_de", resourceCulture);
            }
        }
        public static string IDS_GoBDServiceExists_en {
            get {
                return ResourceManager.GetString("IDS_GoBDServiceExists_en", resourceCulture);
            }
        }
        public static string IDS_HardwareCtrl_de {
            get {
                return ResourceManager.GetString("IDS_HardwareCtrl_de", resourceCulture);
            }
        }
        public static string IDS_HardwareCtrl_en {
            get {
                return ResourceManager.GetString("IDS_HardwareCtrl_en", resourceCulture);
            }
        }
        public static string IDS_HearingAid {
            get {
                return ResourceManager.GetString("IDS_HearingAid", resourceCulture);
            }
        }
        public static string IDS_HearingAid_de {
            get {
                return ResourceManager.GetString("IDS_HearingAid_de", resourceCulture);
            }
        }
        public static string IDS_Help_de {
            get {
                return ResourceManager.GetString("IDS_Help_de", resourceCulture);
            }
        }
        public static string IDS_Help_en {
            get {
                return ResourceManager.GetString("IDS_Help_en", resourceCulture);
            }
        }
        public static string IDS_HigherThan_de {
            get {
                return ResourceManager.GetString("IDS_HigherThan_de", resourceCulture);
            }
        }
        public static string IDS_HigherThan_en {
            get {
                return ResourceManager.GetString("IDS_HigherThan_en", resourceCulture);
            }
        }
        public static string IDS_IdentificationID_de {
            get {
                return ResourceManager.GetString("IDS_IdentificationID_de", resourceCulture);
            }
        }
        public static string IDS_IdentificationID_en {
            get {
                return ResourceManager.GetString("IDS_IdentificationID_en", resourceCulture);
            }
        }
        public static string IDS_ImportFailed_de {
            get {
                return ResourceManager.GetString("IDS_ImportFailed_de", resourceCulture);
            }
        }
        public static string IDS_ImportFailed_en {
            get {
                return ResourceManager.GetString("IDS_ImportFailed_en", resourceCulture);
            }
        }
        public static string IDS_InitializeCashDesk_de {
            get {
                return ResourceManager.GetString("IDS_InitializeCashDesk_de", resourceCulture);
            }
        }
        public static string IDS_InitializeCashDesk_en {
            get {
                return ResourceManager.GetString("IDS_InitializeCashDesk_en", resourceCulture);
            }
        }
        public static string IDS_InstallAccounts_de {
            get {
                return ResourceManager.GetString("IDS_InstallAccounts_de", resourceCulture);
            }
        }
        public static string IDS_InstallAccounts_en {
            get {
                return ResourceManager.GetString("IDS_InstallAccounts_en", resourceCulture);
            }
        }
        public static string IDS_InstallPath_de {
            get {
                return ResourceManager.GetString("IDS_InstallPath_de", resourceCulture);
            }
        }
        public static string IDS_InstallPath_en {
            get {
                return ResourceManager.GetString("IDS_InstallPath_en", resourceCulture);
            }
        }
        public static string IDS_Insurance_de {
            get {
                return ResourceManager.GetString("IDS_Insurance_de", resourceCulture);
            }
        }
        public static string IDS_Insurance_en {
            get {
                return ResourceManager.GetString("IDS_Insurance_en", resourceCulture);
            }
        }
        public static string IDS_InvalidDebitCardItem_de {
            get {
                return ResourceManager.GetString("IDS_InvalidDebitCardItem_de", resourceCulture);
            }
        }
        public static string IDS_InvalidDebitCardItem_en {
            get {
                return ResourceManager.GetString("IDS_InvalidDebitCardItem_en", resourceCulture);
            }
        }
        public static string IDS_InvalidDebitCardTable_de {
            get {
                return ResourceManager.GetString("IDS_InvalidDebitCardTable_de", resourceCulture);
            }
        }
        public static string IDS_InvalidDebitCardTable_en {
            get {
                return ResourceManager.GetString("IDS_InvalidDebitCardTable_en", resourceCulture);
            }
        }
        public static string IDS_Journal_de {
            get {
                return ResourceManager.GetString("IDS_Journal_de", resourceCulture);
            }
        }
        public static string IDS_Journal_en {
            get {
                return ResourceManager.GetString("IDS_Journal_en", resourceCulture);
            }
        }
        public static string IDS_LastExportRange_de {
            get {
                return ResourceManager.GetString("IDS_LastExportRange_de", resourceCulture);
            }
        }
        public static string IDS_LastExportRange_en {
            get {
                return ResourceManager.GetString("IDS_LastExportRange_en", resourceCulture);
            }
        }
        public static string IDS_LastPosting_de {
            get {
                return ResourceManager.GetString("IDS_LastPosting_de", resourceCulture);
            }
        }
        public static string IDS_LastPosting_en {
            get {
                return ResourceManager.GetString("IDS_LastPosting_en", resourceCulture);
            }
        }
        public static string IDS_LengthOfAccount_de {
            get {
                return ResourceManager.GetString("IDS_LengthOfAccount_de", resourceCulture);
            }
        }
        public static string IDS_LengthOfAccount_en {
            get {
                return ResourceManager.GetString("IDS_LengthOfAccount_en", resourceCulture);
            }
        }
        public static string IDS_LocalSettings_de {
            get {
                return ResourceManager.GetString("IDS_LocalSettings_de", resourceCulture);
            }
        }
        public static string IDS_LocalSettings_en {
            get {
                return ResourceManager.GetString("IDS_LocalSettings_en", resourceCulture);
            }
        }
        public static string IDS_LookingForBalance_de {
            get {
                return ResourceManager.GetString("IDS_LookingForBalance_de", resourceCulture);
            }
        }
        public static string IDS_LookingForBalance_en {
            get {
                return ResourceManager.GetString("IDS_LookingForBalance_en", resourceCulture);
            }
        }
        public static string IDS_LowVision_de {
            get {
                return ResourceManager.GetString("IDS_LowVision_de", resourceCulture);
            }
        }
        public static string IDS_LowVision_en {
            get {
                return ResourceManager.GetString("IDS_LowVision_en", resourceCulture);
            }
        }
        public static string IDS_MandateID_de {
            get {
                return ResourceManager.GetString("IDS_MandateID_de", resourceCulture);
            }
        }
        public static string IDS_MandateID_en {
            get {
                return ResourceManager.GetString("IDS_MandateID_en", resourceCulture);
            }
        }
        public static string IDS_MandateTo_de {
            get {
                return ResourceManager.GetString("IDS_MandateTo_de", resourceCulture);
            }
        }
        public static string IDS_MandateTo_en {
            get {
                return ResourceManager.GetString("IDS_MandateTo_en", resourceCulture);
            }
        }
        public static string IDS_Marked_de {
            get {
                return ResourceManager.GetString("IDS_Marked_de", resourceCulture);
            }
        }
        public static string IDS_Marked_en {
            get {
                return ResourceManager.GetString("IDS_Marked_en", resourceCulture);
            }
        }
        public static string IDS_Memo_de {
            get {
                return ResourceManager.GetString("IDS_Memo_de", resourceCulture);
            }
        }
        public static string IDS_Memo_en {
            get {
                return ResourceManager.GetString("IDS_Memo_en", resourceCulture);
            }
        }
        public static string IDS_Merchandise_de {
            get {
                return ResourceManager.GetString("IDS_Merchandise_de", resourceCulture);
            }
        }
        public static string IDS_Merchandise_en {
            get {
                return ResourceManager.GetString("IDS_Merchandise_en", resourceCulture);
            }
        }
        public static string IDS_MissingCertificate_de {
            get {
                return ResourceManager.GetString("IDS_MissingCertificate_de", resourceCulture);
            }
        }
        public static string IDS_MissingCertificate_en {
            get {
                return ResourceManager.GetString("IDS_MissingCertificate_en", resourceCulture);
            }
        }
        public static string IDS_Name_de {
            get {
                return ResourceManager.GetString("IDS_Name_de", resourceCulture);
            }
        }
        public static string IDS_Name_en {
            get {
                return ResourceManager.GetString("IDS_Name_en", resourceCulture);
            }
        }
        public static string IDS_No_de {
            get {
                return ResourceManager.GetString("IDS_No_de", resourceCulture);
            }
        }
        public static string IDS_No_en {
            get {
                return ResourceManager.GetString("IDS_No_en", resourceCulture);
            }
        }
        public static string IDS_NoCashDeficitDetected_de {
            get {
                return ResourceManager.GetString("IDS_NoCashDeficitDetected_de", resourceCulture);
            }
        }
        public static string IDS_NoCashDeficitDetected_en {
            get {
                return ResourceManager.GetString("IDS_NoCashDeficitDetected_en", resourceCulture);
            }
        }
        public static string IDS_NoCertificateForConverting_de {
            get {
                return ResourceManager.GetString("IDS_NoCertificateForConverting_de", resourceCulture);
            }
        }
        public static string IDS_NoCertificateForConverting_en {
            get {
                return ResourceManager.GetString("IDS_NoCertificateForConverting_en", resourceCulture);
            }
        }
        public static string IDS_NoItemsSelected_de {
            get {
                return ResourceManager.GetString("IDS_NoItemsSelected_de", resourceCulture);
            }
        }
        public static string IDS_NoItemsSelected_en {
            get {
                return ResourceManager.GetString("IDS_NoItemsSelected_en", resourceCulture);
            }
        }
        public static string IDS_NoStoppPassword_de {
            get {
                return ResourceManager.GetString("IDS_NoStoppPassword_de", resourceCulture);
            }
        }
        public static string IDS_NoStoppPassword_en {
            get {
                return ResourceManager.GetString("IDS_NoStoppPassword_en", resourceCulture);
            }
        }
        public static string IDS_NoStoreForDataCheck_de {
            get {
                return ResourceManager.GetString("IDS_NoStoreForDataCheck_de", resourceCulture);
            }
        }
        public static string IDS_NoStoreForDataCheck_en {
            get {
                return ResourceManager.GetString("IDS_NoStoreForDataCheck_en", resourceCulture);
            }
        }
        public static string IDS_NotAvailable_de {
            get {
                return ResourceManager.GetString("IDS_NotAvailable_de", resourceCulture);
            }
        }
        public static string IDS_NotAvailable_en {
            get {
                return ResourceManager.GetString("IDS_NotAvailable_en", resourceCulture);
            }
        }
        public static string IDS_NotChecked_de {
            get {
                return ResourceManager.GetString("IDS_NotChecked_de", resourceCulture);
            }
        }
        public static string IDS_NotChecked_en {
            get {
                return ResourceManager.GetString("IDS_NotChecked_en", resourceCulture);
            }
        }
        public static string IDS_NotMarked_de {
            get {
                return ResourceManager.GetString("IDS_NotMarked_de", resourceCulture);
            }
        }
        public static string IDS_NotMarked_en {
            get {
                return ResourceManager.GetString("IDS_NotMarked_en", resourceCulture);
            }
        }
        public static string IDS_NumberAbbr_de {
            get {
                return ResourceManager.GetString("IDS_NumberAbbr_de", resourceCulture);
            }
        }
        public static string IDS_NumberAbbr_en {
            get {
                return ResourceManager.GetString("IDS_NumberAbbr_en", resourceCulture);
            }
        }
        public static string IDS_NumberOfBalancesReported_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfBalancesReported_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfBalancesReportedCancelled_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfBalancesReportedCancelled_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfGapsReported_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfGapsReported_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfGapsReportedCancelled_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfGapsReportedCancelled_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfItems_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfItems_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfItems_en {
            get {
                return ResourceManager.GetString("IDS_NumberOfItems_en", resourceCulture);
            }
        }
        public static string IDS_NumberOfItemsCancelled_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfItemsCancelled_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfItemsCancelled_en {
            get {
                return ResourceManager.GetString("IDS_NumberOfItemsCancelled_en", resourceCulture);
            }
        }
        public static string IDS_NumberOfPostingsCancelledWithColon_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfPostingsCancelledWithColon_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfPostingsReported_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfPostingsReported_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfPostingsReportedCancelled_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfPostingsReportedCancelled_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfPostingsWithColon_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfPostingsWithColon_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfPostingsWithColon_en {
            get {
                return ResourceManager.GetString("IDS_NumberOfPostingsWithColon_en", resourceCulture);
            }
        }
        public static string IDS_NumberOfRecordsCancelledWithColon_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfRecordsCancelledWithColon_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfRecordsCancelledWithColon_en {
            get {
                return ResourceManager.GetString("IDS_NumberOfRecordsCancelledWithColon_en", resourceCulture);
            }
        }
        public static string IDS_NumberOfRecordsReported_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfRecordsReported_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfRecordsReportedCancelled_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfRecordsReportedCancelled_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfRecordsWithColon_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfRecordsWithColon_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfRecordsWithColon_en {
            get {
                return ResourceManager.GetString("IDS_NumberOfRecordsWithColon_en", resourceCulture);
            }
        }
        public static string IDS_NumberOfViewItems_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfViewItems_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfViewItems_en {
            get {
                return ResourceManager.GetString("IDS_NumberOfViewItems_en", resourceCulture);
            }
        }
        public static string IDS_NumberOfViewItemsCancelled_de {
            get {
                return ResourceManager.GetString("IDS_NumberOfViewItemsCancelled_de", resourceCulture);
            }
        }
        public static string IDS_NumberOfViewItemsCancelled_en {
            get {
                return ResourceManager.GetString("IDS_NumberOfViewItemsCancelled_en", resourceCulture);
            }
        }
        public static string IDS_OK_de {
            get {
                return ResourceManager.GetString("IDS_OK_de", resourceCulture);
            }
        }
        public static string IDS_OK_en {
            get {
                return ResourceManager.GetString("IDS_OK_en", resourceCulture);
            }
        }
        public static string IDS_OldCardfile_de {
            get {
                return ResourceManager.GetString("IDS_OldCardfile_de", resourceCulture);
            }
        }
        public static string IDS_OldCardfile_en {
            get {
                return ResourceManager.GetString("IDS_OldCardfile_en", resourceCulture);
            }
        }
        public static string IDS_OpenArchiveFolder_de {
            get {
                return ResourceManager.GetString("IDS_OpenArchiveFolder_de", resourceCulture);
            }
        }
        public static string IDS_OpenArchiveFolder_en {
            get {
                return ResourceManager.GetString("IDS_OpenArchiveFolder_en", resourceCulture);
            }
        }
        public static string IDS_OpenAuditLogfile_de {
            get {
                return ResourceManager.GetString("IDS_OpenAuditLogfile_de", resourceCulture);
            }
        }
        public static string IDS_OpenAuditLogfile_en {
            get {
                return ResourceManager.GetString("IDS_OpenAuditLogfile_en", resourceCulture);
            }
        }
        public static string IDS_Order_de {
            get {
                return ResourceManager.GetString("IDS_Order_de", resourceCulture);
            }
        }
        public static string IDS_Order_en {
            get {
                return ResourceManager.GetString("IDS_Order_en", resourceCulture);
            }
        }
        public static string IDS_OrderAudit_de {
            get {
                return ResourceManager.GetString("IDS_OrderAudit_de", resourceCulture);
            }
        }
        public static string IDS_OrderAudit_en {
            get {
                return ResourceManager.GetString("IDS_OrderAudit_en", resourceCulture);
            }
        }
        public static string IDS_OrderData_de {
            get {
                return ResourceManager.GetString("IDS_OrderData_de", resourceCulture);
            }
        }
        public static string IDS_OrderData_en {
            get {
                return ResourceManager.GetString("IDS_OrderData_en", resourceCulture);
            }
        }
        public static string IDS_OrderDataInfoIsActive_de {
            get {
                return ResourceManager.GetString("IDS_OrderDataInfoIsActive_de", resourceCulture);
            }
        }
        public static string IDS_OrderDataInfoIsActive_en {
            get {
                return ResourceManager.GetString("IDS_OrderDataInfoIsActive_en", resourceCulture);
            }
        }
        public static string IDS_OrderDataInfoIsNotActive_de {
            get {
                return ResourceManager.GetString("IDS_OrderDataInfoIsNotActive_de", resourceCulture);
            }
        }
        public static string IDS_OrderDataInfoIsNotActive_en {
            get {
                return ResourceManager.GetString("IDS_OrderDataInfoIsNotActive_en", resourceCulture);
            }
        }
        public static string IDS_OrderDate_de {
            get {
                return ResourceManager.GetString("IDS_OrderDate_de", resourceCulture);
            }
        }
        public static string IDS_OrderDate_en {
            get {
                return ResourceManager.GetString("IDS_OrderDate_en", resourceCulture);
            }
        }
        public static string IDS_OrderKind_de {
            get {
                return ResourceManager.GetString("IDS_OrderKind_de", resourceCulture);
            }
        }
        public static string IDS_OrderKind_en {
            get {
                return ResourceManager.GetString("IDS_OrderKind_en", resourceCulture);
            }
        }
        public static string IDS_OrderNo_de {
            get {
                return ResourceManager.GetString("IDS_OrderNo_de", resourceCulture);
            }
        }
        public static string IDS_OrderNo_en {
            get {
                return ResourceManager.GetString("IDS_OrderNo_en", resourceCulture);
            }
        }
        public static string IDS_OrderStatus_de {
            get {
                return ResourceManager.GetString("IDS_OrderStatus_de", resourceCulture);
            }
        }
        public static string IDS_OrderStatus_en {
            get {
                return ResourceManager.GetString("IDS_OrderStatus_en", resourceCulture);
            }
        }
        public static string IDS_OrderWithoutPosting_de {
            get {
                return ResourceManager.GetString("IDS_OrderWithoutPosting_de", resourceCulture);
            }
        }
        public static string IDS_OrderWithoutPosting_en {
            get {
                return ResourceManager.GetString("IDS_OrderWithoutPosting_en", resourceCulture);
            }
        }
        public static string IDS_OrderWithoutPosting01_de {
            get {
                return ResourceManager.GetString("IDS_OrderWithoutPosting01_de", resourceCulture);
            }
        }
        public static string IDS_OrderWithoutPosting01_en {
            get {
                return ResourceManager.GetString("IDS_OrderWithoutPosting01_en", resourceCulture);
            }
        }
        public static string IDS_OrderWithoutPosting02_de {
            get {
                return ResourceManager.GetString("IDS_OrderWithoutPosting02_de", resourceCulture);
            }
        }
        public static string IDS_OrderWithoutPosting02_en {
            get {
                return ResourceManager.GetString("IDS_OrderWithoutPosting02_en", resourceCulture);
            }
        }
        public static string IDS_OrderWithoutPosting03_de {
            get {
                return ResourceManager.GetString("IDS_OrderWithoutPosting03_de", resourceCulture);
            }
        }
        public static string IDS_OrderWithoutPosting03_en {
            get {
                return ResourceManager.GetString("IDS_OrderWithoutPosting03_en", resourceCulture);
            }
        }
        public static string IDS_OrderWithoutPosting04_de {
            get {
                return ResourceManager.GetString("IDS_OrderWithoutPosting04_de", resourceCulture);
            }
        }
        public static string IDS_OrderWithoutPosting04_en {
            get {
                return ResourceManager.GetString("IDS_OrderWithoutPosting04_en", resourceCulture);
            }
        }
        public static string IDS_OrderWithPosting01_de {
            get {
                return ResourceManager.GetString("IDS_OrderWithPosting01_de", resourceCulture);
            }
        }
        public static string IDS_OrderWithPosting01_en {
            get {
                return ResourceManager.GetString("IDS_OrderWithPosting01_en", resourceCulture);
            }
        }
        public static string IDS_OrderWithPosting02_de {
            get {
                return ResourceManager.GetString("IDS_OrderWithPosting02_de", resourceCulture);
            }
        }
        public static string IDS_OrderWithPosting02_en {
            get {
                return ResourceManager.GetString("IDS_OrderWithPosting02_en", resourceCulture);
            }
        }
        public static string IDS_OrderWithPosting03_de {
            get {
                return ResourceManager.GetString("IDS_OrderWithPosting03_de", resourceCulture);
            }
        }
        public static string IDS_OrderWithPosting03_en {
            get {
                return ResourceManager.GetString("IDS_OrderWithPosting03_en", resourceCulture);
            }
        }
        public static string IDS_Password_de {
            get {
                return ResourceManager.GetString("IDS_Password_de", resourceCulture);
            }
        }
        public static string IDS_Password_en {
            get {
                return ResourceManager.GetString("IDS_Password_en", resourceCulture);
            }
        }
        public static string IDS_PathDoesNotExist_de {
            get {
                return ResourceManager.GetString("IDS_PathDoesNotExist_de", resourceCulture);
            }
        }
        public static string IDS_PathDoesNotExist_en {
            get {
                return ResourceManager.GetString("IDS_PathDoesNotExist_en", resourceCulture);
            }
        }
        public static string IDS_PathNotAvailabe_en {
            get {
                return ResourceManager.GetString("IDS_PathNotAvailabe_en", resourceCulture);
            }
        }
        public static string IDS_PathNotAvailable_de {
            get {
                return ResourceManager.GetString("IDS_PathNotAvailable_de", resourceCulture);
            }
        }
        public static string IDS_Patient_de {
            get {
                return ResourceManager.GetString("IDS_Patient_de", resourceCulture);
            }
        }
        public static string IDS_Patient_en {
            get {
                return ResourceManager.GetString("IDS_Patient_en", resourceCulture);
            }
        }
        public static string IDS_PatientFirstName_de {
            get {
                return ResourceManager.GetString("IDS_PatientFirstName_de", resourceCulture);
            }
        }
        public static string IDS_PatientFirstName_en {
            get {
                return ResourceManager.GetString("IDS_PatientFirstName_en", resourceCulture);
            }
        }
        public static string IDS_PatientId_de {
            get {
                return ResourceManager.GetString("IDS_PatientId_de", resourceCulture);
            }
        }
        public static string IDS_PatientId_en {
            get {
                return ResourceManager.GetString("IDS_PatientId_en", resourceCulture);
            }
        }
        public static string IDS_PatientLastName_de {
            get {
                return ResourceManager.GetString("IDS_PatientLastName_de", resourceCulture);
            }
        }
        public static string IDS_PatientLastName_en {
            get {
                return ResourceManager.GetString("IDS_PatientLastName_en", resourceCulture);
            }
        }
        public static string IDS_PatientNo_de {
            get {
                return ResourceManager.GetString("IDS_PatientNo_de", resourceCulture);
            }
        }
        public static string IDS_PatientNo_en {
            get {
                return ResourceManager.GetString("IDS_PatientNo_en", resourceCulture);
            }
        }
        public static string IDS_PaymentMode_de {
            get {
                return ResourceManager.GetString("IDS_PaymentMode_de", resourceCulture);
            }
        }
        public static string IDS_PaymentMode_en {
            get {
                return ResourceManager.GetString("IDS_PaymentMode_en", resourceCulture);
            }
        }
        public static string IDS_PaymentModeManagement_de {
            get {
                return ResourceManager.GetString("IDS_PaymentModeManagement_de", resourceCulture);
            }
        }
        public static string IDS_PaymentModeManagement_en {
            get {
                return ResourceManager.GetString("IDS_PaymentModeManagement_en", resourceCulture);
            }
        }
        public static string IDS_PeriodStatus_de {
            get {
                return ResourceManager.GetString("IDS_PeriodStatus_de", resourceCulture);
            }
        }
        public static string IDS_PeriodStatus_en {
            get {
                return ResourceManager.GetString("IDS_PeriodStatus_en", resourceCulture);
            }
        }
        public static string IDS_Pickedup_de {
            get {
                return ResourceManager.GetString("IDS_Pickedup_de", resourceCulture);
            }
        }
        public static string IDS_Pickedup_en {
            get {
                return ResourceManager.GetString("IDS_Pickedup_en", resourceCulture);
            }
        }
        public static string IDS_PickedupAndPaid_de {
            get {
                return ResourceManager.GetString("IDS_PickedupAndPaid_de", resourceCulture);
            }
        }
        public static string IDS_PickedupAndPaid_en {
            get {
                return ResourceManager.GetString("IDS_PickedupAndPaid_en", resourceCulture);
            }
        }
        public static string IDS_Planned_de {
            get {
                return ResourceManager.GetString("IDS_Planned_de", resourceCulture);
            }
        }
        public static string IDS_PleaseWait_de {
            get {
                return ResourceManager.GetString("IDS_PleaseWait_de", resourceCulture);
            }
        }
        public static string IDS_PleaseWait_en {
            get {
                return ResourceManager.GetString("IDS_PleaseWait_en", resourceCulture);
            }
        }
        public static string IDS_PMM_de {
            get {
                return ResourceManager.GetString("IDS_PMM_de", resourceCulture);
            }
        }
        public static string IDS_PMM_en {
            get {
                return ResourceManager.GetString("IDS_PMM_en", resourceCulture);
            }
        }
        public static string IDS_Posted_de {
            get {
                return ResourceManager.GetString("IDS_Posted_de", resourceCulture);
            }
        }
        public static string IDS_Posting_de {
            get {
                return ResourceManager.GetString("IDS_Posting_de", resourceCulture);
            }
        }
        public static string IDS_Posting_en {
            get {
                return ResourceManager.GetString("IDS_Posting_en", resourceCulture);
            }
        }
        public static string IDS_PostingBranch_de {
            get {
                return ResourceManager.GetString("IDS_PostingBranch_de", resourceCulture);
            }
        }
        public static string IDS_PostingBranch_en {
            get {
                return ResourceManager.GetString("IDS_PostingBranch_en", resourceCulture);
            }
        }
        public static string IDS_PostingDate_de {
            get {
                return ResourceManager.GetString("IDS_PostingDate_de", resourceCulture);
            }
        }
        public static string IDS_PostingDate_en {
            get {
                return ResourceManager.GetString("IDS_PostingDate_en", resourceCulture);
            }
        }
        public static string IDS_PostingId_de {
            get {
                return ResourceManager.GetString("IDS_PostingId_de", resourceCulture);
            }
        }
        public static string IDS_PostingId_en {
            get {
                return ResourceManager.GetString("IDS_PostingId_en", resourceCulture);
            }
        }
        public static string IDS_PostingIndex_de {
            get {
                return ResourceManager.GetString("IDS_PostingIndex_de", resourceCulture);
            }
        }
        public static string IDS_PostingIndex_en {
            get {
                return ResourceManager.GetString("IDS_PostingIndex_en", resourceCulture);
            }
        }
        public static string IDS_PostingLock_de {
            get {
                return ResourceManager.GetString("IDS_PostingLock_de", resourceCulture);
            }
        }
        public static string IDS_PostingLock_en {
            get {
                return ResourceManager.GetString("IDS_PostingLock_en", resourceCulture);
            }
        }
        public static string IDS_Postings_de {
            get {
                return ResourceManager.GetString("IDS_Postings_de", resourceCulture);
            }
        }
        public static string IDS_Postings_en {
            get {
                return ResourceManager.GetString("IDS_Postings_en", resourceCulture);
            }
        }
        public static string IDS_PostingTime_de {
            get {
                return ResourceManager.GetString("IDS_PostingTime_de", resourceCulture);
            }
        }
    }
}
