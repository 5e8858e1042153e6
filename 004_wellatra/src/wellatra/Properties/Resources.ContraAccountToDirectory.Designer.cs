namespace wellatra.Properties {
    public partial class Resources {
        
        public static string IDS_ContraAccountId_en {
            get {
                return ResourceManager.GetString("IDS_ContraAccountId_en", resourceCulture);
            }
        }
        
        public static string IDS_Conversion_de {
            get {
                return ResourceManager.GetString("IDS_Conversion_de", resourceCulture);
            }
        }
        
        public static string IDS_Conversion_en {
            get {
                return ResourceManager.GetString("IDS_Conversion_en", resourceCulture);
            }
        }
        
        public static string IDS_ConversionOK_de {
            get {
                return ResourceManager.GetString("IDS_ConversionOK_de", resourceCulture);
            }
        }
        
        public static string IDS_ConversionOK_en {
            get {
                return ResourceManager.GetString("IDS_ConversionOK_en", resourceCulture);
            }
        }
        
        public static string IDS_Copy_de {
            get {
                return ResourceManager.GetString("IDS_Copy_de", resourceCulture);
            }
        }
        
        public static string IDS_Copy_en {
            get {
                return ResourceManager.GetString("IDS_Copy_en", resourceCulture);
            }
        }
        
        public static string IDS_Correction_de {
            get {
                return ResourceManager.GetString("IDS_Correction_de", resourceCulture);
            }
        }
        
        public static string IDS_Correction_en {
            get {
                return ResourceManager.GetString("IDS_Correction_en", resourceCulture);
            }
        }
        
        public static string IDS_CostCentre1_de {
            get {
                return ResourceManager.GetString("IDS_CostCentre1_de", resourceCulture);
            }
        }
        
        public static string IDS_CostCentre1_en {
            get {
                return ResourceManager.GetString("IDS_CostCentre1_en", resourceCulture);
            }
        }
        
        public static string IDS_CostCentre2_de {
            get {
                return ResourceManager.GetString("IDS_CostCentre2_de", resourceCulture);
            }
        }
        
        public static string IDS_CostCentre2_en {
            get {
                return ResourceManager.GetString("IDS_CostCentre2_en", resourceCulture);
            }
        }
        
        public static string IDS_Counter_de {
            get {
                return ResourceManager.GetString("IDS_Counter_de", resourceCulture);
            }
        }
        
        public static string IDS_Counter_en {
            get {
                return ResourceManager.GetString("IDS_Counter_en", resourceCulture);
            }
        }
        
        public static string IDS_CreateStandardAccounts_de {
            get {
                return ResourceManager.GetString("IDS_CreateStandardAccounts_de", resourceCulture);
            }
        }
        
        public static string IDS_CreateStandardAccounts_en {
            get {
                return ResourceManager.GetString("IDS_CreateStandardAccounts_en", resourceCulture);
            }
        }
        
        public static string IDS_CreateStandardAccountsAccToBalanceSheet_de {
            get {
                return ResourceManager.GetString("IDS_CreateStandardAccountsAccToBalanceSheet_de", resourceCulture);
            }
        }
        
        public static string IDS_CreateStandardAccountsAccToBalanceSheet_en {
            get {
                return ResourceManager.GetString("IDS_CreateStandardAccountsAccToBalanceSheet_en", resourceCulture);
            }
        }
        
        public static string IDS_Credit_de {
            get {
                return ResourceManager.GetString("IDS_Credit_de", resourceCulture);
            }
        }
        
        public static string IDS_Credit_en {
            get {
                return ResourceManager.GetString("IDS_Credit_en", resourceCulture);
            }
        }
        
        public static string IDS_CreditAccount_de {
            get {
                return ResourceManager.GetString("IDS_CreditAccount_de", resourceCulture);
            }
        }
        
        public static string IDS_CreditAccount_en {
            get {
                return ResourceManager.GetString("IDS_CreditAccount_en", resourceCulture);
            }
        }
        
        public static string IDS_CreditAmount_de {
            get {
                return ResourceManager.GetString("IDS_CreditAmount_de", resourceCulture);
            }
        }
        
        public static string IDS_CreditAmount_en {
            get {
                return ResourceManager.GetString("IDS_CreditAmount_en", resourceCulture);
            }
        }
        
        public static string IDS_Creditor_BIC_de {
            get {
                return ResourceManager.GetString("IDS_Creditor_BIC_de", resourceCulture);
            }
        }
        
        public static string IDS_Creditor_BIC_en {
            get {
                return ResourceManager.GetString("IDS_Creditor_BIC_en", resourceCulture);
            }
        }
        
        public static string IDS_Creditor_de {
            get {
                return ResourceManager.GetString("IDS_Creditor_de", resourceCulture);
            }
        }
        
        public static string IDS_Creditor_en {
            get {
                return ResourceManager.GetString("IDS_Creditor_en", resourceCulture);
            }
        }
        
        public static string IDS_Creditor_IBAN_de {
            get {
                return ResourceManager.GetString("IDS_Creditor_IBAN_de", resourceCulture);
            }
        }
        
        public static string IDS_Creditor_IBAN_en {
            get {
                return ResourceManager.GetString("IDS_Creditor_IBAN_en", resourceCulture);
            }
        }
        
        public static string IDS_Creditor_ID_de {
            get {
                return ResourceManager.GetString("IDS_Creditor_ID_de", resourceCulture);
            }
        }
        
        public static string IDS_Creditor_ID_en {
            get {
                return ResourceManager.GetString("IDS_Creditor_ID_en", resourceCulture);
            }
        }
        
        public static string IDS_CreditSide_de {
            get {
                return ResourceManager.GetString("IDS_CreditSide_de", resourceCulture);
            }
        }
        
        public static string IDS_CreditSide_en {
            get {
                return ResourceManager.GetString("IDS_CreditSide_en", resourceCulture);
            }
        }
        
        public static string IDS_CurrentAsset_de {
            get {
                return ResourceManager.GetString("IDS_CurrentAsset_de", resourceCulture);
            }
        }
        
        public static string IDS_CurrentAsset_en {
            get {
                return ResourceManager.GetString("IDS_CurrentAsset_en", resourceCulture);
            }
        }
        
        public static string IDS_CurrentPreferences_de {
            get {
                return ResourceManager.GetString("IDS_CurrentPreferences_de", resourceCulture);
            }
        }
        
        public static string IDS_CurrentPreferences_en {
            get {
                return ResourceManager.GetString("IDS_CurrentPreferences_en", resourceCulture);
            }
        }
        
        public static string IDS_DailyJournal_de {
            get {
                return ResourceManager.GetString("IDS_DailyJournal_de", resourceCulture);
            }
        }
        
        public static string IDS_DailyJournal_en {
            get {
                return ResourceManager.GetString("IDS_DailyJournal_en", resourceCulture);
            }
        }
        
        public static string IDS_DailySettlement_de {
            get {
                return ResourceManager.GetString("IDS_DailySettlement_de", resourceCulture);
            }
        }
        
        public static string IDS_DailySettlement_en {
            get {
                return ResourceManager.GetString("IDS_DailySettlement_en", resourceCulture);
            }
        }
        
        public static string IDS_Data_de {
            get {
                return ResourceManager.GetString("IDS_Data_de", resourceCulture);
            }
        }
        
        public static string IDS_Data_en {
            get {
                return ResourceManager.GetString("IDS_Data_en", resourceCulture);
            }
        }
        
        public static string IDS_DatabaseKey_de {
            get {
                return ResourceManager.GetString("IDS_DatabaseKey_de", resourceCulture);
            }
        }
        
        public static string IDS_DatabaseKey_en {
            get {
                return ResourceManager.GetString("IDS_DatabaseKey_en", resourceCulture);
            }
        }
        
        public static string IDS_DateOfOrder_de {
            get {
                return ResourceManager.GetString("IDS_DateOfOrder_de", resourceCulture);
            }
        }
        
        public static string IDS_DateOfOrder_en {
            get {
                return ResourceManager.GetString("IDS_DateOfOrder_en", resourceCulture);
            }
        }
        
        public static string IDS_DateTo_de {
            get {
                return ResourceManager.GetString("IDS_DateTo_de", resourceCulture);
            }
        }
        
        public static string IDS_DateTo_en {
            get {
                return ResourceManager.GetString("IDS_DateTo_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev48Content_de {
            get {
                return ResourceManager.GetString("IDS_Datev48Content_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev48Content_en {
            get {
                return ResourceManager.GetString("IDS_Datev48Content_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev48Field_de {
            get {
                return ResourceManager.GetString("IDS_Datev48Field_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev48Field_en {
            get {
                return ResourceManager.GetString("IDS_Datev48Field_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev49Content_de {
            get {
                return ResourceManager.GetString("IDS_Datev49Content_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev49Content_en {
            get {
                return ResourceManager.GetString("IDS_Datev49Content_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev49Field_de {
            get {
                return ResourceManager.GetString("IDS_Datev49Field_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev49Field_en {
            get {
                return ResourceManager.GetString("IDS_Datev49Field_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev50Content_de {
            get {
                return ResourceManager.GetString("IDS_Datev50Content_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev50Content_en {
            get {
                return ResourceManager.GetString("IDS_Datev50Content_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev50Field_de {
            get {
                return ResourceManager.GetString("IDS_Datev50Field_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev50Field_en {
            get {
                return ResourceManager.GetString("IDS_Datev50Field_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev51Content_de {
            get {
                return ResourceManager.GetString("IDS_Datev51Content_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev51Content_en {
            get {
                return ResourceManager.GetString("IDS_Datev51Content_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev51Field_de {
            get {
                return ResourceManager.GetString("IDS_Datev51Field_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev51Field_en {
            get {
                return ResourceManager.GetString("IDS_Datev51Field_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev52Content_de {
            get {
                return ResourceManager.GetString("IDS_Datev52Content_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev52Content_en {
            get {
                return ResourceManager.GetString("IDS_Datev52Content_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev52Field_de {
            get {
                return ResourceManager.GetString("IDS_Datev52Field_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev52Field_en {
            get {
                return ResourceManager.GetString("IDS_Datev52Field_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev53Content_de {
            get {
                return ResourceManager.GetString("IDS_Datev53Content_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev53Content_en {
            get {
                return ResourceManager.GetString("IDS_Datev53Content_en", resourceCulture);
            }
        }
        
        public static string IDS_Datev53Field_de {
            get {
                return ResourceManager.GetString("IDS_Datev53Field_de", resourceCulture);
            }
        }
        
        public static string IDS_Datev53Field_en {
            get {
                return ResourceManager.GetString("IDS_Datev53Field_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevCashDesk_de {
            get {
                return ResourceManager.GetString("IDS_DatevCashDesk_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevCashDesk_en {
            get {
                return ResourceManager.GetString("IDS_DatevCashDesk_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevClientNumberMandatory_de {
            get {
                return ResourceManager.GetString("IDS_DatevClientNumberMandatory_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevClientNumberMandatory_en {
            get {
                return ResourceManager.GetString("IDS_DatevClientNumberMandatory_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevClientRef_de {
            get {
                return ResourceManager.GetString("IDS_DatevClientRef_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevClientRef_en {
            get {
                return ResourceManager.GetString("IDS_DatevClientRef_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevConsultantNumberMandatory_de {
            get {
                return ResourceManager.GetString("IDS_DatevConsultantNumberMandatory_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevConsultantNumberMandatory_en {
            get {
                return ResourceManager.GetString("IDS_DatevConsultantNumberMandatory_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevCostCentre1_de {
            get {
                return ResourceManager.GetString("IDS_DatevCostCentre1_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevCostCentre1_en {
            get {
                return ResourceManager.GetString("IDS_DatevCostCentre1_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevCostCentre2_de {
            get {
                return ResourceManager.GetString("IDS_DatevCostCentre2_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevCostCentre2_en {
            get {
                return ResourceManager.GetString("IDS_DatevCostCentre2_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevDebitLabel_de {
            get {
                return ResourceManager.GetString("IDS_DatevDebitLabel_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevDebitLabel_en {
            get {
                return ResourceManager.GetString("IDS_DatevDebitLabel_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevDecimal_de {
            get {
                return ResourceManager.GetString("IDS_DatevDecimal_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevDecimal_en {
            get {
                return ResourceManager.GetString("IDS_DatevDecimal_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevExportError_de {
            get {
                return ResourceManager.GetString("IDS_DatevExportError_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevExportError_en {
            get {
                return ResourceManager.GetString("IDS_DatevExportError_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevFirstDayOfFiscalYearMandatory_de {
            get {
                return ResourceManager.GetString("IDS_DatevFirstDayOfFiscalYearMandatory_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevFirstDayOfFiscalYearMandatory_en {
            get {
                return ResourceManager.GetString("IDS_DatevFirstDayOfFiscalYearMandatory_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevFormatFileName_de {
            get {
                return ResourceManager.GetString("IDS_DatevFormatFileName_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevFormatFileName_en {
            get {
                return ResourceManager.GetString("IDS_DatevFormatFileName_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevGenerateInvoiceNo_de {
            get {
                return ResourceManager.GetString("IDS_DatevGenerateInvoiceNo_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevGenerateInvoiceNo_en {
            get {
                return ResourceManager.GetString("IDS_DatevGenerateInvoiceNo_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevGenerateRefNoForExpenseVoucher_de {
            get {
                return ResourceManager.GetString("IDS_DatevGenerateRefNoForExpenseVoucher_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevGenerateRefNoForExpenseVoucher_en {
            get {
                return ResourceManager.GetString("IDS_DatevGenerateRefNoForExpenseVoucher_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevGenerateRefNoForTransitPostings_de {
            get {
                return ResourceManager.GetString("IDS_DatevGenerateRefNoForTransitPostings_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevGenerateRefNoForTransitPostings_en {
            get {
                return ResourceManager.GetString("IDS_DatevGenerateRefNoForTransitPostings_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevId_de {
            get {
                return ResourceManager.GetString("IDS_DatevId_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevId_en {
            get {
                return ResourceManager.GetString("IDS_DatevId_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevIdentification_de {
            get {
                return ResourceManager.GetString("IDS_DatevIdentification_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevIdentification_en {
            get {
                return ResourceManager.GetString("IDS_DatevIdentification_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevInvalidPreferences_de {
            get {
                return ResourceManager.GetString("IDS_DatevInvalidPreferences_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevInvalidPreferences_en {
            get {
                return ResourceManager.GetString("IDS_DatevInvalidPreferences_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevInvoiceField_en {
            get {
                return ResourceManager.GetString("IDS_DatevInvoiceField_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevInvoiceField1_de {
            get {
                return ResourceManager.GetString("IDS_DatevInvoiceField1_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevInvoiceField2_de {
            get {
                return ResourceManager.GetString("IDS_DatevInvoiceField2_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevInvoiceNo_de {
            get {
                return ResourceManager.GetString("IDS_DatevInvoiceNo_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevInvoiceNo_en {
            get {
                return ResourceManager.GetString("IDS_DatevInvoiceNo_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey1_de {
            get {
                return ResourceManager.GetString("IDS_DatevKey1_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey1_en {
            get {
                return ResourceManager.GetString("IDS_DatevKey1_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey2_de {
            get {
                return ResourceManager.GetString("IDS_DatevKey2_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey2_en {
            get {
                return ResourceManager.GetString("IDS_DatevKey2_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey3_de {
            get {
                return ResourceManager.GetString("IDS_DatevKey3_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey3_en {
            get {
                return ResourceManager.GetString("IDS_DatevKey3_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey4_de {
            get {
                return ResourceManager.GetString("IDS_DatevKey4_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey4_en {
            get {
                return ResourceManager.GetString("IDS_DatevKey4_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey5_de {
            get {
                return ResourceManager.GetString("IDS_DatevKey5_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey5_en {
            get {
                return ResourceManager.GetString("IDS_DatevKey5_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey6_de {
            get {
                return ResourceManager.GetString("IDS_DatevKey6_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevKey6_en {
            get {
                return ResourceManager.GetString("IDS_DatevKey6_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevLock_de {
            get {
                return ResourceManager.GetString("IDS_DatevLock_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevLock_en {
            get {
                return ResourceManager.GetString("IDS_DatevLock_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevOrdering_de {
            get {
                return ResourceManager.GetString("IDS_DatevOrdering_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevOrdering_en {
            get {
                return ResourceManager.GetString("IDS_DatevOrdering_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevPostingLock_de {
            get {
                return ResourceManager.GetString("IDS_DatevPostingLock_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevPostingLock_en {
            get {
                return ResourceManager.GetString("IDS_DatevPostingLock_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevPostingsInsteadOfTotals_de {
            get {
                return ResourceManager.GetString("IDS_DatevPostingsInsteadOfTotals_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevPostingsInsteadOfTotals_en {
            get {
                return ResourceManager.GetString("IDS_DatevPostingsInsteadOfTotals_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevReceiptDate_de {
            get {
                return ResourceManager.GetString("IDS_DatevReceiptDate_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevReceiptDate_en {
            get {
                return ResourceManager.GetString("IDS_DatevReceiptDate_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevRef_de {
            get {
                return ResourceManager.GetString("IDS_DatevRef_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevRef_en {
            get {
                return ResourceManager.GetString("IDS_DatevRef_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevSaveAsZipFile_de {
            get {
                return ResourceManager.GetString("IDS_DatevSaveAsZipFile_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevSaveAsZipFile_en {
            get {
                return ResourceManager.GetString("IDS_DatevSaveAsZipFile_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevSearchFormatFileName_de {
            get {
                return ResourceManager.GetString("IDS_DatevSearchFormatFileName_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevSearchFormatFileName_en {
            get {
                return ResourceManager.GetString("IDS_DatevSearchFormatFileName_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevSettings_de {
            get {
                return ResourceManager.GetString("IDS_DatevSettings_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevSettings_en {
            get {
                return ResourceManager.GetString("IDS_DatevSettings_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevSubfolder_de {
            get {
                return ResourceManager.GetString("IDS_DatevSubfolder_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevSubfolder_en {
            get {
                return ResourceManager.GetString("IDS_DatevSubfolder_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey_de {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey_en {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey0_de {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey0_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey0_en {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey0_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey1_de {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey1_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey1_en {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey1_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey2_de {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey2_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey2_en {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey2_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey3_de {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey3_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey3_en {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey3_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey4_de {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey4_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey4_en {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey4_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey5_de {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey5_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey5_en {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey5_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey6_de {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey6_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey6_en {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey6_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey7_de {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey7_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey7_en {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey7_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey8_de {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey8_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey8_en {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey8_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey9_de {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey9_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTaxkey9_en {
            get {
                return ResourceManager.GetString("IDS_DatevTaxkey9_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTotals_de {
            get {
                return ResourceManager.GetString("IDS_DatevTotals_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTotals_en {
            get {
                return ResourceManager.GetString("IDS_DatevTotals_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTotalsFileName_de {
            get {
                return ResourceManager.GetString("IDS_DatevTotalsFileName_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTotalsFileName_en {
            get {
                return ResourceManager.GetString("IDS_DatevTotalsFileName_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevTotalsInsteadOfPostings_de {
            get {
                return ResourceManager.GetString("IDS_DatevTotalsInsteadOfPostings_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevTotalsInsteadOfPostings_en {
            get {
                return ResourceManager.GetString("IDS_DatevTotalsInsteadOfPostings_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevWildcard_de {
            get {
                return ResourceManager.GetString("IDS_DatevWildcard_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevWildcard_en {
            get {
                return ResourceManager.GetString("IDS_DatevWildcard_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevWithTotals_de {
            get {
                return ResourceManager.GetString("IDS_DatevWithTotals_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevWithTotals_en {
            get {
                return ResourceManager.GetString("IDS_DatevWithTotals_en", resourceCulture);
            }
        }
        
        public static string IDS_DatevWrongPeriod_de {
            get {
                return ResourceManager.GetString("IDS_DatevWrongPeriod_de", resourceCulture);
            }
        }
        
        public static string IDS_DatevWrongPeriod_en {
            get {
                return ResourceManager.GetString("IDS_DatevWrongPeriod_en", resourceCulture);
            }
        }
        
        public static string IDS_DBStatus_de {
            get {
                return ResourceManager.GetString("IDS_DBStatus_de", resourceCulture);
            }
        }
        
        public static string IDS_DBStatus_en {
            get {
                return ResourceManager.GetString("IDS_DBStatus_en", resourceCulture);
            }
        }
        
        public static string IDS_DebitAccount_de {
            get {
                return ResourceManager.GetString("IDS_DebitAccount_de", resourceCulture);
            }
        }
        
        public static string IDS_DebitAccount_en {
            get {
                return ResourceManager.GetString("IDS_DebitAccount_en", resourceCulture);
            }
        }
        
        public static string IDS_DebitAmount_de {
            get {
                return ResourceManager.GetString("IDS_DebitAmount_de", resourceCulture);
            }
        }
        
        public static string IDS_DebitAmount_en {
            get {
                return ResourceManager.GetString("IDS_DebitAmount_en", resourceCulture);
            }
        }
        
        public static string IDS_DebitCardType_de {
            get {
                return ResourceManager.GetString("IDS_DebitCardType_de", resourceCulture);
            }
        }
        
        public static string IDS_DebitCardType_en {
            get {
                return ResourceManager.GetString("IDS_DebitCardType_en", resourceCulture);
            }
        }
        
        public static string IDS_DebitSide_de {
            get {
                return ResourceManager.GetString("IDS_DebitSide_de", resourceCulture);
            }
        }
        
        public static string IDS_DebitSide_en {
            get {
                return ResourceManager.GetString("IDS_DebitSide_en", resourceCulture);
            }
        }
        
        public static string IDS_DefaultPrinter_de {
            get {
                return ResourceManager.GetString("IDS_DefaultPrinter_de", resourceCulture);
            }
        }
        
        public static string IDS_DefaultPrinter_en {
            get {
                return ResourceManager.GetString("IDS_DefaultPrinter_en", resourceCulture);
            }
        }
        
        public static string IDS_DeficitStatus_de {
            get {
                return ResourceManager.GetString("IDS_DeficitStatus_de", resourceCulture);
            }
        }
        
        public static string IDS_Denied_de {
            get {
                return ResourceManager.GetString("IDS_Denied_de", resourceCulture);
            }
        }
        
        public static string IDS_DepJson_de {
            get {
                return ResourceManager.GetString("IDS_DepJson_de", resourceCulture);
            }
        }
        
        public static string IDS_DepJson_en {
            get {
                return ResourceManager.GetString("IDS_DepJson_en", resourceCulture);
            }
        }
        
        public static string IDS_Designation_de {
            get {
                return ResourceManager.GetString("IDS_Designation_de", resourceCulture);
            }
        }
        
        public static string IDS_Designation_en {
            get {
                return ResourceManager.GetString("IDS_Designation_en", resourceCulture);
            }
        }
        
        public static string IDS_DesignationCA_de {
            get {
                return ResourceManager.GetString("IDS_DesignationCA_de", resourceCulture);
            }
        }
        
        public static string IDS_DesignationCA_en {
            get {
                return ResourceManager.GetString("IDS_DesignationCA_en", resourceCulture);
            }
        }
        
        public static string IDS_Directory_de {
            get {
                return ResourceManager.GetString("IDS_Directory_de", resourceCulture);
            }
        }
    }
}
