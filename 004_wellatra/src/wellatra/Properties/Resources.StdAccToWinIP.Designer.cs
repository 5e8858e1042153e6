namespace wellatra.Properties {
    public partial class Resources {

        public static string IDS_StdAcc_InsCovAcoustics_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_InsCovAcoustics_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_InsCovAuditAccount_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_InsCovAuditAccount_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_InsCovAuditAccount_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_InsCovAuditAccount_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_InsCovOptics_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_InsCovOptics_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_InsCovOptics_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_InsCovOptics_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Lenses_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Lenses_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Lenses_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Lenses_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Liability_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Liability_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Liability_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Liability_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Literature_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Literature_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Literature_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Literature_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_LoyalityCard_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_LoyalityCard_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_LoyalityCard_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_LoyalityCard_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Merchandises_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Merchandises_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Merchandises_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Merchandises_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_MyBank_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_MyBank_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_MyBank_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_MyBank_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OffsetAccount_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OffsetAccount_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OffsetAccount_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OffsetAccount_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Optics_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Optics_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Optics_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Optics_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OtherBank_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OtherBank_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OtherBank_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OtherBank_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OtherExpenses_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OtherExpenses_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OtherExpenses_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OtherExpenses_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OutputTax_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OutputTax_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OutputTax_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OutputTax_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OutputTaxInsCov_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OutputTaxInsCov_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OutputTaxInsCov_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OutputTaxInsCov_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OutstandingDebts_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OutstandingDebts_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_OutstandingDebts_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_OutstandingDebts_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_ParcelService_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ParcelService_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_ParcelService_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ParcelService_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_PersonalAccount_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_PersonalAccount_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_PersonalAccount_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_PersonalAccount_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_PersonalInsert_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_PersonalInsert_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_PersonalInsert_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_PersonalInsert_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_PersonalWithdrawal_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_PersonalWithdrawal_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_PersonalWithdrawal_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_PersonalWithdrawal_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_PersonalZeroAccount_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_PersonalZeroAccount_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_PersonalZeroAccount_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_PersonalZeroAccount_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Postage_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Postage_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Postage_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Postage_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Promotion_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Promotion_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Promotion_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Promotion_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Receivable_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Receivable_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Receivable_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Receivable_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_ReceivableInsCoverage_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ReceivableInsCoverage_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_ReceivableInsCoverage_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ReceivableInsCoverage_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_SalesOnCredit_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_SalesOnCredit_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_SalesOnCredit_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_SalesOnCredit_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Service_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Service_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Service_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Service_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_SettlingDebts_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_SettlingDebts_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_SettlingDebts_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_SettlingDebts_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_SettlingDebtsInsCov_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_SettlingDebtsInsCov_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_SettlingDebtsInsCov_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_SettlingDebtsInsCov_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Space_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Space_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Space_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Space_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Stationery_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Stationery_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Stationery_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Stationery_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Sunglasses_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Sunglasses_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Sunglasses_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Sunglasses_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_TaxAssetReducedRate_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_TaxAssetReducedRate_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_TaxAssetReducedRate_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_TaxAssetReducedRate_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_TaxAssetStandardRate_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_TaxAssetStandardRate_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_TaxAssetStandardRate_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_TaxAssetStandardRate_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_TaxLiabilityReducedRate_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_TaxLiabilityReducedRate_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_TaxLiabilityReducedRate_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_TaxLiabilityReducedRate_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_TaxLiabilityStandardRate_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_TaxLiabilityStandardRate_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_TaxLiabilityStandardRate_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_TaxLiabilityStandardRate_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_VATRefund_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_VATRefund_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_VATRefund_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_VATRefund_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Voucher_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Voucher_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_Voucher_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Voucher_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_VoucherStatement_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_VoucherStatement_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_VoucherStatement_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_VoucherStatement_en", resourceCulture);
            }
        }

        public static string IDS_StdAcc_ZeroPosting_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ZeroPosting_de", resourceCulture);
            }
        }

        public static string IDS_StdAcc_ZeroPosting_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ZeroPosting_en", resourceCulture);
            }
        }

        public static string IDS_StopGoBDServiceDueToMissingAuditAc_de {
            get {
                return ResourceManager.GetString("IDS_StopGoBDServiceDueToMissingAuditAc_de", resourceCulture);
            }
        }

        public static string IDS_StopGoBDServiceDueToMissingAuditAc_en {
            get {
                return ResourceManager.GetString("IDS_StopGoBDServiceDueToMissingAuditAc_en", resourceCulture);
            }
        }

        public static string IDS_StoppReceiptFailed_de {
            get {
                return ResourceManager.GetString("IDS_StoppReceiptFailed_de", resourceCulture);
            }
        }

        public static string IDS_StoppReceiptFailed_en {
            get {
                return ResourceManager.GetString("IDS_StoppReceiptFailed_en", resourceCulture);
            }
        }

        public static string IDS_StopRkSvServiceDueToMissingAuditAc_de {
            get {
                return ResourceManager.GetString("IDS_StopRkSvServiceDueToMissingAuditAc_de", resourceCulture);
            }
        }

        public static string IDS_StopRkSvServiceDueToMissingAuditAc_en {
            get {
                return ResourceManager.GetString("IDS_StopRkSvServiceDueToMissingAuditAc_en", resourceCulture);
            }
        }

        public static string IDS_Store_de {
            get {
                return ResourceManager.GetString("IDS_Store_de", resourceCulture);
            }
        }

        public static string IDS_Store_en {
            get {
                return ResourceManager.GetString("IDS_Store_en", resourceCulture);
            }
        }

        public static string IDS_StoreHeader_de {
            get {
                return ResourceManager.GetString("IDS_StoreHeader_de", resourceCulture);
            }
        }

        public static string IDS_StoreHeader_en {
            get {
                return ResourceManager.GetString("IDS_StoreHeader_en", resourceCulture);
            }
        }

        public static string IDS_StoreId_de {
            get {
                return ResourceManager.GetString("IDS_StoreId_de", resourceCulture);
            }
        }

        public static string IDS_StoreId_en {
            get {
                return ResourceManager.GetString("IDS_StoreId_en", resourceCulture);
            }
        }

        public static string IDS_StoreNo_de {
            get {
                return ResourceManager.GetString("IDS_StoreNo_de", resourceCulture);
            }
        }

        public static string IDS_StoreNo_en {
            get {
                return ResourceManager.GetString("IDS_StoreNo_en", resourceCulture);
            }
        }

        public static string IDS_StoreWithColon_de {
            get {
                return ResourceManager.GetString("IDS_StoreWithColon_de", resourceCulture);
            }
        }

        public static string IDS_StoreWithColon_en {
            get {
                return ResourceManager.GetString("IDS_StoreWithColon_en", resourceCulture);
            }
        }

        public static string IDS_StoreWithId_de {
            get {
                return ResourceManager.GetString("IDS_StoreWithId_de", resourceCulture);
            }
        }

        public static string IDS_StoreWithId_en {
            get {
                return ResourceManager.GetString("IDS_StoreWithId_en", resourceCulture);
            }
        }

        public static string IDS_SyncDebitCardTable_de {
            get {
                return ResourceManager.GetString("IDS_SyncDebitCardTable_de", resourceCulture);
            }
        }

        public static string IDS_SyncDebitCardTable_en {
            get {
                return ResourceManager.GetString("IDS_SyncDebitCardTable_en", resourceCulture);
            }
        }

        public static string IDS_SyncError_de {
            get {
                return ResourceManager.GetString("IDS_SyncError_de", resourceCulture);
            }
        }

        public static string IDS_SyncError_en {
            get {
                return ResourceManager.GetString("IDS_SyncError_en", resourceCulture);
            }
        }

        public static string IDS_SyncOrderStatusList_de {
            get {
                return ResourceManager.GetString("IDS_SyncOrderStatusList_de", resourceCulture);
            }
        }

        public static string IDS_SyncOrderStatusList_en {
            get {
                return ResourceManager.GetString("IDS_SyncOrderStatusList_en", resourceCulture);
            }
        }

        public static string IDS_TaxNo_de {
            get {
                return ResourceManager.GetString("IDS_TaxNo_de", resourceCulture);
            }
        }

        public static string IDS_TaxNo_en {
            get {
                return ResourceManager.GetString("IDS_TaxNo_en", resourceCulture);
            }
        }

        public static string IDS_TaxOffice_de {
            get {
                return ResourceManager.GetString("IDS_TaxOffice_de", resourceCulture);
            }
        }

        public static string IDS_TaxOffice_en {
            get {
                return ResourceManager.GetString("IDS_TaxOffice_en", resourceCulture);
            }
        }

        public static string IDS_TaxRate_de {
            get {
                return ResourceManager.GetString("IDS_TaxRate_de", resourceCulture);
            }
        }

        public static string IDS_TaxRate_en {
            get {
                return ResourceManager.GetString("IDS_TaxRate_en", resourceCulture);
            }
        }

        public static string IDS_Template_de {
            get {
                return ResourceManager.GetString("IDS_Template_de", resourceCulture);
            }
        }

        public static string IDS_Template_en {
            get {
                return ResourceManager.GetString("IDS_Template_en", resourceCulture);
            }
        }

        public static string IDS_Test_de {
            get {
                return ResourceManager.GetString("IDS_Test_de", resourceCulture);
            }
        }

        public static string IDS_Test_en {
            get {
                return ResourceManager.GetString("IDS_Test_en", resourceCulture);
            }
        }

        public static string IDS_Testbutton_de {
            get {
                return ResourceManager.GetString("IDS_Testbutton_de", resourceCulture);
            }
        }

        public static string IDS_Testbutton_en {
            get {
                return ResourceManager.GetString("IDS_Testbutton_en", resourceCulture);
            }
        }

        public static string IDS_Tested_de {
            get {
                return ResourceManager.GetString("IDS_Tested_de", resourceCulture);
            }
        }

        public static string IDS_TestExport_de {
            get {
                return ResourceManager.GetString("IDS_TestExport_de", resourceCulture);
            }
        }

        public static string IDS_TestExport_en {
            get {
                return ResourceManager.GetString("IDS_TestExport_en", resourceCulture);
            }
        }

        public static string IDS_TestingReportOn_de {
            get {
                return ResourceManager.GetString("IDS_TestingReportOn_de", resourceCulture);
            }
        }

        public static string IDS_TestingReportOn_en {
            get {
                return ResourceManager.GetString("IDS_TestingReportOn_en", resourceCulture);
            }
        }

        public static string IDS_Textline_de {
            get {
                return ResourceManager.GetString("IDS_Textline_de", resourceCulture);
            }
        }

        public static string IDS_Textline_en {
            get {
                return ResourceManager.GetString("IDS_Textline_en", resourceCulture);
            }
        }

        public static string IDS_ThisEntryIsNotValid_de {
            get {
                return ResourceManager.GetString("IDS_ThisEntryIsNotValid_de", resourceCulture);
            }
        }

        public static string IDS_ThisEntryIsNotValid_en {
            get {
                return ResourceManager.GetString("IDS_ThisEntryIsNotValid_en", resourceCulture);
            }
        }

        public static string IDS_TidConfirmation_de {
            get {
                return ResourceManager.GetString("IDS_TidConfirmation_de", resourceCulture);
            }
        }

        public static string IDS_TidConfirmation_en {
            get {
                return ResourceManager.GetString("IDS_TidConfirmation_en", resourceCulture);
            }
        }

        public static string IDS_TNoStatus_de {
            get {
                return ResourceManager.GetString("IDS_TNoStatus_de", resourceCulture);
            }
        }

        public static string IDS_TNoStatus_en {
            get {
                return ResourceManager.GetString("IDS_TNoStatus_en", resourceCulture);
            }
        }

        public static string IDS_to_de {
            get {
                return ResourceManager.GetString("IDS_to_de", resourceCulture);
            }
        }

        public static string IDS_to_en {
            get {
                return ResourceManager.GetString("IDS_to_en", resourceCulture);
            }
        }

        public static string IDS_Today_de {
            get {
                return ResourceManager.GetString("IDS_Today_de", resourceCulture);
            }
        }

        public static string IDS_Today_en {
            get {
                return ResourceManager.GetString("IDS_Today_en", resourceCulture);
            }
        }

        public static string IDS_Totals_de {
            get {
                return ResourceManager.GetString("IDS_Totals_de", resourceCulture);
            }
        }

        public static string IDS_Totals_en {
            get {
                return ResourceManager.GetString("IDS_Totals_en", resourceCulture);
            }
        }

        public static string IDS_Transabort_de {
            get {
                return ResourceManager.GetString("IDS_Transabort_de", resourceCulture);
            }
        }

        public static string IDS_Transabort_en {
            get {
                return ResourceManager.GetString("IDS_Transabort_en", resourceCulture);
            }
        }

        public static string IDS_Transbegin_de {
            get {
                return ResourceManager.GetString("IDS_Transbegin_de", resourceCulture);
            }
        }

        public static string IDS_Transbegin_en {
            get {
                return ResourceManager.GetString("IDS_Transbegin_en", resourceCulture);
            }
        }

        public static string IDS_Transend_de {
            get {
                return ResourceManager.GetString("IDS_Transend_de", resourceCulture);
            }
        }

        public static string IDS_Transend_en {
            get {
                return ResourceManager.GetString("IDS_Transend_en", resourceCulture);
            }
        }

        public static string IDS_Transmodulo_de {
            get {
                return ResourceManager.GetString("IDS_Transmodulo_de", resourceCulture);
            }
        }

        public static string IDS_Transmodulo_en {
            get {
                return ResourceManager.GetString("IDS_Transmodulo_en", resourceCulture);
            }
        }

        public static string IDS_UncheckedBalances_de {
            get {
                return ResourceManager.GetString("IDS_UncheckedBalances_de", resourceCulture);
            }
        }

        public static string IDS_UncheckedBalances_en {
            get {
                return ResourceManager.GetString("IDS_UncheckedBalances_en", resourceCulture);
            }
        }

        public static string IDS_UnityAccount_de {
            get {
                return ResourceManager.GetString("IDS_UnityAccount_de", resourceCulture);
            }
        }

        public static string IDS_UnityAccount_en {
            get {
                return ResourceManager.GetString("IDS_UnityAccount_en", resourceCulture);
            }
        }

        public static string IDS_UnityAccountsAT_de {
            get {
                return ResourceManager.GetString("IDS_UnityAccountsAT_de", resourceCulture);
            }
        }

        public static string IDS_Unknown_de {
            get {
                return ResourceManager.GetString("IDS_Unknown_de", resourceCulture);
            }
        }

        public static string IDS_Unknown_en {
            get {
                return ResourceManager.GetString("IDS_Unknown_en", resourceCulture);
            }
        }

        public static string IDS_UnknownCertificate_de {
            get {
                return ResourceManager.GetString("IDS_UnknownCertificate_de", resourceCulture);
            }
        }

        public static string IDS_UnknownCertificate_en {
            get {
                return ResourceManager.GetString("IDS_UnknownCertificate_en", resourceCulture);
            }
        }

        public static string IDS_UnknownSerialNo_de {
            get {
                return ResourceManager.GetString("IDS_UnknownSerialNo_de", resourceCulture);
            }
        }

        public static string IDS_UnknownSerialNo_en {
            get {
                return ResourceManager.GetString("IDS_UnknownSerialNo_en", resourceCulture);
            }
        }

        public static string IDS_UnknownSignature_de {
            get {
                return ResourceManager.GetString("IDS_UnknownSignature_de", resourceCulture);
            }
        }

        public static string IDS_UnknownSignature_en {
            get {
                return ResourceManager.GetString("IDS_UnknownSignature_en", resourceCulture);
            }
        }

        public static string IDS_USB_de {
            get {
                return ResourceManager.GetString("IDS_USB_de", resourceCulture);
            }
        }

        public static string IDS_USB_en {
            get {
                return ResourceManager.GetString("IDS_USB_en", resourceCulture);
            }
        }

        public static string IDS_Validation_de {
            get {
                return ResourceManager.GetString("IDS_Validation_de", resourceCulture);
            }
        }

        public static string IDS_Validation_en {
            get {
                return ResourceManager.GetString("IDS_Validation_en", resourceCulture);
            }
        }

        public static string IDS_VATCode_de {
            get {
                return ResourceManager.GetString("IDS_VATCode_de", resourceCulture);
            }
        }

        public static string IDS_VATCode_en {
            get {
                return ResourceManager.GetString("IDS_VATCode_en", resourceCulture);
            }
        }

        public static string IDS_Version_de {
            get {
                return ResourceManager.GetString("IDS_Version_de", resourceCulture);
            }
        }

        public static string IDS_Version_en {
            get {
                return ResourceManager.GetString("IDS_Version_en", resourceCulture);
            }
        }

        public static string IDS_ViewDetails_de {
            get {
                return ResourceManager.GetString("IDS_ViewDetails_de", resourceCulture);
            }
        }

        public static string IDS_ViewDetails_en {
            get {
                return ResourceManager.GetString("IDS_ViewDetails_en", resourceCulture);
            }
        }

        public static string IDS_Void_de {
            get {
                return ResourceManager.GetString("IDS_Void_de", resourceCulture);
            }
        }

        public static string IDS_Void_en {
            get {
                return ResourceManager.GetString("IDS_Void_en", resourceCulture);
            }
        }

        public static string IDS_Voided_de {
            get {
                return ResourceManager.GetString("IDS_Voided_de", resourceCulture);
            }
        }

        public static string IDS_Voided_en {
            get {
                return ResourceManager.GetString("IDS_Voided_en", resourceCulture);
            }
        }

        public static string IDS_lorvoRa_RestartRequired_de {
            get {
                return ResourceManager.GetString("IDS_lorvoRa_RestartRequired_de", resourceCulture);
            }
        }

        public static string IDS_lorvoRa_RestartRequired_en {
            get {
                return ResourceManager.GetString("IDS_lorvoRa_RestartRequired_en", resourceCulture);
            }
        }

        public static string IDS_lorvoRaRestartRequired_de {
            get {
                return ResourceManager.GetString("IDS_lorvoRaRestartRequired_de", resourceCulture);
            }
        }

        public static string IDS_lorvoRaRestartRequired_en {
            get {
                return ResourceManager.GetString("IDS_lorvoRaRestartRequired_en", resourceCulture);
            }
        }

        public static string IDS_WithSizeOfPostings_de {
            get {
                return ResourceManager.GetString("IDS_WithSizeOfPostings_de", resourceCulture);
            }
        }

        public static string IDS_WithSizeOfPostings_en {
            get {
                return ResourceManager.GetString("IDS_WithSizeOfPostings_en", resourceCulture);
            }
        }

        public static string IDS_Yes_de {
            get {
                return ResourceManager.GetString("IDS_Yes_de", resourceCulture);
            }
        }

        public static string IDS_Yes_en {
            get {
                return ResourceManager.GetString("IDS_Yes_en", resourceCulture);
            }
        }

        public static string IDS_ZeroPosting_de {
            get {
                return ResourceManager.GetString("IDS_ZeroPosting_de", resourceCulture);
            }
        }

        public static string IDS_ZeroPosting_en {
            get {
                return ResourceManager.GetString("IDS_ZeroPosting_en", resourceCulture);
            }
        }

        public static byte[] nunit_core {
            get {
                object obj = ResourceManager.GetObject("nunit_core", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static byte[] nunit_core_interfaces {
            get {
                object obj = ResourceManager.GetObject("nunit_core_interfaces", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static byte[] nunit_framework {
            get {
                object obj = ResourceManager.GetObject("nunit_framework", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static byte[] RkSvReceipt {
            get {
                object obj = ResourceManager.GetObject("RkSvReceipt", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static byte[] SAF_T_AT_01_2016 {
            get {
                object obj = ResourceManager.GetObject("SAF_T_AT_01_2016", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static byte[] SAF_T_AT_01_2016_EKR {
            get {
                object obj = ResourceManager.GetObject("SAF_T_AT_01_2016_EKR", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string SAF_T_AT_01_2016_XSD {
            get {
                return ResourceManager.GetString("SAF_T_AT_01_2016_XSD", resourceCulture);
            }
        }

        public static byte[] SAF_T_AT_01x2016 {
            get {
                object obj = ResourceManager.GetObject("SAF_T_AT_01x2016", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static byte[] TBarCode11 {
            get {
                object obj = ResourceManager.GetObject("TBarCode11", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static byte[] TECIT_TBarCode {
            get {
                object obj = ResourceManager.GetObject("TECIT_TBarCode", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static System.Drawing.Icon winIP {
            get {
                object obj = ResourceManager.GetObject("winIP", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
