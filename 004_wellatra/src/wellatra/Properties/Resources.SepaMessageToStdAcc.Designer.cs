namespace wellatra.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to Beachten Sie bitte, dass im letzten Schritt mittels Checkbox und Button die Hersteller-ID, die Ger&#228;teart, die auf zwei Stellen erweiterte Demonstrationsschl&#252;sselz&#228;hler-ID und die Seriennummer angezeigt bzw. ver&#228;ndert werden k&#246;nnen..
        /// </summary>
        public static string IDS_SEPAMessage_11_en {
            get {
                return ResourceManager.GetString("IDS_SEPAMessage_11_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SEPA Einstellungen.
        /// </summary>
        public static string IDS_SepaPreferences_de {
            get {
                return ResourceManager.GetString("IDS_SepaPreferences_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SEPA Settings.
        /// </summary>
        public static string IDS_SepaPreferences_en {
            get {
                return ResourceManager.GetString("IDS_SepaPreferences_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Seriennummer.
        /// </summary>
        public static string IDS_SerialNo_de {
            get {
                return ResourceManager.GetString("IDS_SerialNo_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Serial No..
        /// </summary>
        public static string IDS_SerialNo_en {
            get {
                return ResourceManager.GetString("IDS_SerialNo_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Einstellungen.
        /// </summary>
        public static string IDS_Settings_de {
            get {
                return ResourceManager.GetString("IDS_Settings_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        public static string IDS_Settings_en {
            get {
                return ResourceManager.GetString("IDS_Settings_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to HQ Einstellungen.
        /// </summary>
        public static string IDS_SettingsAsHQ_de {
            get {
                return ResourceManager.GetString("IDS_SettingsAsHQ_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save HQ Settings.
        /// </summary>
        public static string IDS_SettingsAsHQ_en {
            get {
                return ResourceManager.GetString("IDS_SettingsAsHQ_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Einrichtung.
        /// </summary>
        public static string IDS_Setup_de {
            get {
                return ResourceManager.GetString("IDS_Setup_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Setup.
        /// </summary>
        public static string IDS_Setup_en {
            get {
                return ResourceManager.GetString("IDS_Setup_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Einrichtung HQ.
        /// </summary>
        public static string IDS_SetupEpos_de {
            get {
                return ResourceManager.GetString("IDS_SetupEpos_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Setup HQ.
        /// </summary>
        public static string IDS_SetupEpos_en {
            get {
                return ResourceManager.GetString("IDS_SetupEpos_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alle Spalten anzeigen.
        /// </summary>
        public static string IDS_ShowAllColumns_de {
            get {
                return ResourceManager.GetString("IDS_ShowAllColumns_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show all columns.
        /// </summary>
        public static string IDS_ShowAllColumns_en {
            get {
                return ResourceManager.GetString("IDS_ShowAllColumns_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vereinslogo anzeigen.
        /// </summary>
        public static string IDS_ShowClubmark_de {
            get {
                return ResourceManager.GetString("IDS_ShowClubmark_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show club mark.
        /// </summary>
        public static string IDS_ShowClubmark_en {
            get {
                return ResourceManager.GetString("IDS_ShowClubmark_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Creditor IBAN anzeigen.
        /// </summary>
        public static string IDS_ShowCreditorIBAN_de {
            get {
                return ResourceManager.GetString("IDS_ShowCreditorIBAN_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show Creditor IBAN.
        /// </summary>
        public static string IDS_ShowCreditorIBAN_en {
            get {
                return ResourceManager.GetString("IDS_ShowCreditorIBAN_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zeilennummern anzeigen.
        /// </summary>
        public static string IDS_ShowRowNumbers_de {
            get {
                return ResourceManager.GetString("IDS_ShowRowNumbers_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show row numbers.
        /// </summary>
        public static string IDS_ShowRowNumbers_en {
            get {
                return ResourceManager.GetString("IDS_ShowRowNumbers_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Als Stornobeleg anzeigen.
        /// </summary>
        public static string IDS_SidConfirmationRepair_de {
            get {
                return ResourceManager.GetString("IDS_SidConfirmationRepair_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show as repair.
        /// </summary>
        public static string IDS_SidConfirmationRepair_en {
            get {
                return ResourceManager.GetString("IDS_SidConfirmationRepair_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rechnung korrigieren, Belegnummer:.
        /// </summary>
        public static string IDS_SidConfirmationResign_de {
            get {
                return ResourceManager.GetString("IDS_SidConfirmationResign_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invoice storno, receipt number:.
        /// </summary>
        public static string IDS_SidConfirmationResign_en {
            get {
                return ResourceManager.GetString("IDS_SidConfirmationResign_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unterschrift.
        /// </summary>
        public static string IDS_Signature_de {
            get {
                return ResourceManager.GetString("IDS_Signature_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Signature.
        /// </summary>
        public static string IDS_Signature_en {
            get {
                return ResourceManager.GetString("IDS_Signature_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unterschriftsmedium.
        /// </summary>
        public static string IDS_SignatureUnit_de {
            get {
                return ResourceManager.GetString("IDS_SignatureUnit_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Signature Unit.
        /// </summary>
        public static string IDS_SignatureUnit_en {
            get {
                return ResourceManager.GetString("IDS_SignatureUnit_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Signiert.
        /// </summary>
        public static string IDS_Signed_de {
            get {
                return ResourceManager.GetString("IDS_Signed_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Signed.
        /// </summary>
        public static string IDS_Signed_en {
            get {
                return ResourceManager.GetString("IDS_Signed_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spezisal-Buchungen.
        /// </summary>
        public static string IDS_SinglePostings_de {
            get {
                return ResourceManager.GetString("IDS_SinglePostings_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Single-Postings.
        /// </summary>
        public static string IDS_SinglePostings_en {
            get {
                return ResourceManager.GetString("IDS_SinglePostings_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to übersprungen.
        /// </summary>
        public static string IDS_Skipped_de {
            get {
                return ResourceManager.GetString("IDS_Skipped_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to skipped.
        /// </summary>
        public static string IDS_Skipped_en {
            get {
                return ResourceManager.GetString("IDS_Skipped_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to übersprungen/konvertiert.
        /// </summary>
        public static string IDS_SkippedOrConverted_de {
            get {
                return ResourceManager.GetString("IDS_SkippedOrConverted_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to skipped/converted.
        /// </summary>
        public static string IDS_SkippedOrConverted_en {
            get {
                return ResourceManager.GetString("IDS_SkippedOrConverted_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SKR 03.
        /// </summary>
        public static string IDS_SKR03_de {
            get {
                return ResourceManager.GetString("IDS_SKR03_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SKR 03.
        /// </summary>
        public static string IDS_SKR03_en {
            get {
                return ResourceManager.GetString("IDS_SKR03_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SKR 04.
        /// </summary>
        public static string IDS_SKR04_de {
            get {
                return ResourceManager.GetString("IDS_SKR04_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SKR 04.
        /// </summary>
        public static string IDS_SKR04_en {
            get {
                return ResourceManager.GetString("IDS_SKR04_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SKR07.
        /// </summary>
        public static string IDS_SKR07_de {
            get {
                return ResourceManager.GetString("IDS_SKR07_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SKR 07.
        /// </summary>
        public static string IDS_SKR07_en {
            get {
                return ResourceManager.GetString("IDS_SKR07_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Small Business.
        /// </summary>
        public static string IDS_SmalBusiness_en {
            get {
                return ResourceManager.GetString("IDS_SmalBusiness_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Steuerersparnisrechnender kleiner Kaufmann/Landwirt.
        /// </summary>
        public static string IDS_SmallBusiness_de {
            get {
                return ResourceManager.GetString("IDS_SmallBusiness_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kleinunternehmen.
        /// </summary>
        public static string IDS_SmallBusinessAT_de {
            get {
                return ResourceManager.GetString("IDS_SmallBusinessAT_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abweichende Codepage.
        /// </summary>
        public static string IDS_SmallCodepage_de {
            get {
                return ResourceManager.GetString("IDS_SmallCodepage_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Over-riding Code Page.
        /// </summary>
        public static string IDS_SmallCodepage_en {
            get {
                return ResourceManager.GetString("IDS_SmallCodepage_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kleiner als.
        /// </summary>
        public static string IDS_SmallerThan_de {
            get {
                return ResourceManager.GetString("IDS_SmallerThan_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smaller than.
        /// </summary>
        public static string IDS_SmallerThan_en {
            get {
                return ResourceManager.GetString("IDS_SmallerThan_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fiskalisierung.
        /// </summary>
        public static string IDS_Splitbutton_de {
            get {
                return ResourceManager.GetString("IDS_Splitbutton_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Receipt.
        /// </summary>
        public static string IDS_Splitbutton_en {
            get {
                return ResourceManager.GetString("IDS_Splitbutton_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kassenbeleg.
        /// </summary>
        public static string IDS_StartAuditCmdCidReo_de {
            get {
                return ResourceManager.GetString("IDS_StartAuditCmdCidReo_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cash bill.
        /// </summary>
        public static string IDS_StartAuditCmdCidReo_en {
            get {
                return ResourceManager.GetString("IDS_StartAuditCmdCidReo_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rechnung.
        /// </summary>
        public static string IDS_StartAuditCmdRidReo_de {
            get {
                return ResourceManager.GetString("IDS_StartAuditCmdRidReo_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Receipt.
        /// </summary>
        public static string IDS_StartAuditCmdRidReo_en {
            get {
                return ResourceManager.GetString("IDS_StartAuditCmdRidReo_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buchung.
        /// </summary>
        public static string IDS_StartAuditCmdSidReo_de {
            get {
                return ResourceManager.GetString("IDS_StartAuditCmdSidReo_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Posting.
        /// </summary>
        public static string IDS_StartAuditCmdSidReo_en {
            get {
                return ResourceManager.GetString("IDS_StartAuditCmdSidReo_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zahlungsanweisung.
        /// </summary>
        public static string IDS_StartAuditCmdTanReo_de {
            get {
                return ResourceManager.GetString("IDS_StartAuditCmdTanReo_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TAs.
        /// </summary>
        public static string IDS_StartAuditCmdTanReo_en {
            get {
                return ResourceManager.GetString("IDS_StartAuditCmdTanReo_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Beleg-Erfassung vom System ISM Revisionssicher-Once erfolgt..
        /// </summary>
        public static string IDS_StartAuditService_de {
            get {
                return ResourceManager.GetString("IDS_StartAuditService_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Receipt registration performed of ISM SafetyAudit once..
        /// </summary>
        public static string IDS_StartAuditService_en {
            get {
                return ResourceManager.GetString("IDS_StartAuditService_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Startdatum.
        /// </summary>
        public static string IDS_StartDate_de {
            get {
                return ResourceManager.GetString("IDS_StartDate_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Date Format.
        /// </summary>
        public static string IDS_StartDate_en {
            get {
                return ResourceManager.GetString("IDS_StartDate_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to EPOS Export-Prozess beginnt.
        /// </summary>
        public static string IDS_StartEposExport_de {
            get {
                return ResourceManager.GetString("IDS_StartEposExport_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to EPOS Export-Process starts.
        /// </summary>
        public static string IDS_StartEposExport_en {
            get {
                return ResourceManager.GetString("IDS_StartEposExport_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bitte eine Signierung starten und anschließend die Eingabe wiederholen..
        /// </summary>
        public static string IDS_StartReceiptDenied_de {
            get {
                return ResourceManager.GetString("IDS_StartReceiptDenied_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please start a signing process and repeat then the input..
        /// </summary>
        public static string IDS_StartReceiptDenied_en {
            get {
                return ResourceManager.GetString("IDS_StartReceiptDenied_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Beleg-Statistiken konnten nicht während des Signierens mitgezählt werden..
        /// </summary>
        public static string IDS_StartReceiptFailed_de {
            get {
                return ResourceManager.GetString("IDS_StartReceiptFailed_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Receipt statistics could not counted during receipt start..
        /// </summary>
        public static string IDS_StartReceiptFailed_en {
            get {
                return ResourceManager.GetString("IDS_StartReceiptFailed_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Einrichtung der EPOS-Oberfläche beginnt.
        /// </summary>
        public static string IDS_StartSetupEpos_de {
            get {
                return ResourceManager.GetString("IDS_StartSetupEpos_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to EPOS-Interface setup starts.
        /// </summary>
        public static string IDS_StartSetupEpos_en {
            get {
                return ResourceManager.GetString("IDS_StartSetupEpos_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string IDS_Status_de {
            get {
                return ResourceManager.GetString("IDS_Status_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string IDS_Status_en {
            get {
                return ResourceManager.GetString("IDS_Status_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Statusbericht.
        /// </summary>
        public static string IDS_StatusReport_de {
            get {
                return ResourceManager.GetString("IDS_StatusReport_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status report.
        /// </summary>
        public static string IDS_StatusReport_en {
            get {
                return ResourceManager.GetString("IDS_StatusReport_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Akustik.
        /// </summary>
        public static string IDS_StdAcc_Acoustics_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Acoustics_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Acoustics.
        /// </summary>
        public static string IDS_StdAcc_Acoustics_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Acoustics_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Akustik erm. USt.
        /// </summary>
        public static string IDS_StdAcc_AcousticsReducedVAT_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AcousticsReducedVAT_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Acoustics red. VAT.
        /// </summary>
        public static string IDS_StdAcc_AcousticsReducedVAT_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AcousticsReducedVAT_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Anzahlungen.
        /// </summary>
        public static string IDS_StdAcc_AdvancedPayments_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AdvancedPayments_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Advanced Payments.
        /// </summary>
        public static string IDS_StdAcc_AdvancedPayments_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AdvancedPayments_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alle Österreichischen Konten (siehe Artikelnummern).
        /// </summary>
        public static string IDS_StdAcc_AT_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Einfacher Audit-Account.
        /// </summary>
        public static string IDS_StdAcc_AT0000_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT0000_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Betriebsausstattung - Möbel u.a..
        /// </summary>
        public static string IDS_StdAcc_AT2100_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT2100_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Photoapparate (wenn AfA-Automatismus bei Spiegelkameras versagt).
        /// </summary>
        public static string IDS_StdAcc_AT2700_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT2700_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Funkgeräte.
        /// </summary>
        public static string IDS_StdAcc_AT2780_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT2780_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Anlagenzugänge - bewegliche Wirstschaftsgüter - Steuerbilanz.
        /// </summary>
        public static string IDS_StdAcc_AT2800_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT2800_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Produktion - gewerblich genutzter Gebäudeteil.
        /// </summary>
        public static string IDS_StdAcc_AT2890_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT2890_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Handelswaren.
        /// </summary>
        public static string IDS_StdAcc_AT4000_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT4000_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hörgeräte..
        /// </summary>
        public static string IDS_StdAcc_AT4010_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT4010_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fremdbezug als Unternehmensberater oder Unternehmensberaterin.
        /// </summary>
        public static string IDS_StdAcc_AT6015_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT6015_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Büromöbel (Schreibtisch, Sessel, Beistelltisch..).
        /// </summary>
        public static string IDS_StdAcc_AT7215_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT7215_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kleinwerkzeug (sofort abzusetzen, max netto € 400,-).
        /// </summary>
        public static string IDS_StdAcc_AT7390_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT7390_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Instandhaltung.
        /// </summary>
        public static string IDS_StdAcc_AT7600_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT7600_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Instandhaltung der Betriebsmittel (Werkzeug, Präparat, Arbeitskleidung).
        /// </summary>
        public static string IDS_StdAcc_AT7630_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT7630_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kraftfahrzeugkosten und Fuhrpark.
        /// </summary>
        public static string IDS_StdAcc_AT7650_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT7650_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fahrzeugleasing und Versicherung.
        /// </summary>
        public static string IDS_StdAcc_AT7690_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT7690_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kopierkosten Werbeunterlagen und Quittungsblatt.
        /// </summary>
        public static string IDS_StdAcc_AT7980_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT7980_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Drucksachen, Prospekte und Vorlagen.
        /// </summary>
        public static string IDS_StdAcc_AT7990_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT7990_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zeitungswerbung je 180,- für Produktfotos und 180,- für Termin- und Sonderhinweise.
        /// </summary>
        public static string IDS_StdAcc_AT8460_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT8460_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Miete der Betriebsräumlichkeiten.
        /// </summary>
        public static string IDS_StdAcc_AT9600_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT9600_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Raumkosten.
        /// </summary>
        public static string IDS_StdAcc_AT9610_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT9610_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Akustikreinigung.
        /// </summary>
        public static string IDS_StdAcc_AT9618_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT9618_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Geringwertige Wirstschaftsgüter.
        /// </summary>
        public static string IDS_StdAcc_AT9810_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AT9810_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Revisionssicher@ISM Buchungen.
        /// </summary>
        public static string IDS_StdAcc_AuditAccount_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AuditAccount_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SafetyAudit@ISM Postings.
        /// </summary>
        public static string IDS_StdAcc_AuditAccount_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AuditAccount_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Revisionssicher/RKSV@ISM-Kücheliste.
        /// </summary>
        public static string IDS_StdAcc_AuditRKSV_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AuditRKSV_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SafetyAudit/RKSV@ISM-Tille book.
        /// </summary>
        public static string IDS_StdAcc_AuditRKSV_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_AuditRKSV_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Saldochange.
        /// </summary>
        public static string IDS_StdAcc_BalanceCf_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_BalanceCf_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Balance carry forwards.
        /// </summary>
        public static string IDS_StdAcc_BalanceCf_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_BalanceCf_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Überweisung.
        /// </summary>
        public static string IDS_StdAcc_BankTransfer_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_BankTransfer_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bank Transfer.
        /// </summary>
        public static string IDS_StdAcc_BankTransfer_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_BankTransfer_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bargeld.
        /// </summary>
        public static string IDS_StdAcc_Cash_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Cash_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cash.
        /// </summary>
        public static string IDS_StdAcc_Cash_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Cash_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Revisionssicher@ISM Bar-Buchungen.
        /// </summary>
        public static string IDS_StdAcc_CashAuditAccount_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CashAuditAccount_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SafetyAudit@ISM Cash-Postings.
        /// </summary>
        public static string IDS_StdAcc_CashAuditAccount_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CashAuditAccount_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Wechselgeld.
        /// </summary>
        public static string IDS_StdAcc_Cashbox_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Cashbox_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cashbox.
        /// </summary>
        public static string IDS_StdAcc_Cashbox_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Cashbox_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Aushilfsentgelt.
        /// </summary>
        public static string IDS_StdAcc_CasualWages_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CasualWages_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Casual Wages.
        /// </summary>
        public static string IDS_StdAcc_CasualWages_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CasualWages_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scheck.
        /// </summary>
        public static string IDS_StdAcc_Check_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Check_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check.
        /// </summary>
        public static string IDS_StdAcc_Check_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Check_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reinigung.
        /// </summary>
        public static string IDS_StdAcc_Cleaning_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Cleaning_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cleaning.
        /// </summary>
        public static string IDS_StdAcc_Cleaning_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Cleaning_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Revisionssicher@ISM Vereinsmitglieder.
        /// </summary>
        public static string IDS_StdAcc_ClubAccount_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ClubAccount_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SafetyAudit@ISM Club Members.
        /// </summary>
        public static string IDS_StdAcc_ClubAccount_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ClubAccount_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bank.
        /// </summary>
        public static string IDS_StdAcc_CollectiveBank_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveBank_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bank.
        /// </summary>
        public static string IDS_StdAcc_CollectiveBank_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveBank_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kasse.
        /// </summary>
        public static string IDS_StdAcc_CollectiveCash_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveCash_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cash Account.
        /// </summary>
        public static string IDS_StdAcc_CollectiveCash_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveCash_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kasse (Kostenrechnung).
        /// </summary>
        public static string IDS_StdAcc_CollectiveCashInsCov_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveCashInsCov_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cash Account (Costs).
        /// </summary>
        public static string IDS_StdAcc_CollectiveCashInsCov_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveCashInsCov_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Aufwand.
        /// </summary>
        public static string IDS_StdAcc_CollectiveExpense_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveExpense_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expense.
        /// </summary>
        public static string IDS_StdAcc_CollectiveExpense_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveExpense_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to abzB.
        /// </summary>
        public static string IDS_StdAcc_CollectiveInputTax_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveInputTax_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to InputTax.
        /// </summary>
        public static string IDS_StdAcc_CollectiveInputTax_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveInputTax_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verbindlichkeiten.
        /// </summary>
        public static string IDS_StdAcc_CollectiveLiability_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveLiability_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Liability.
        /// </summary>
        public static string IDS_StdAcc_CollectiveLiability_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveLiability_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to zschB.
        /// </summary>
        public static string IDS_StdAcc_CollectiveOutputTax_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveOutputTax_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to OutputTax.
        /// </summary>
        public static string IDS_StdAcc_CollectiveOutputTax_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveOutputTax_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Forderungen.
        /// </summary>
        public static string IDS_StdAcc_CollectiveReceivable_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveReceivable_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Receivable.
        /// </summary>
        public static string IDS_StdAcc_CollectiveReceivable_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveReceivable_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Erlös.
        /// </summary>
        public static string IDS_StdAcc_CollectiveRevenue_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveRevenue_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Revenue.
        /// </summary>
        public static string IDS_StdAcc_CollectiveRevenue_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveRevenue_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Erlös (Kostenrechnung).
        /// </summary>
        public static string IDS_StdAcc_CollectiveRevenueInsCov_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveRevenueInsCov_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Revenues (Costs).
        /// </summary>
        public static string IDS_StdAcc_CollectiveRevenueInsCov_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveRevenueInsCov_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VorstKler.
        /// </summary>
        public static string IDS_StdAcc_CollectiveTaxAsset_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveTaxAsset_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TaxAsset.
        /// </summary>
        public static string IDS_StdAcc_CollectiveTaxAsset_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveTaxAsset_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to USt.
        /// </summary>
        public static string IDS_StdAcc_CollectiveTaxLiability_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveTaxLiability_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TaxLiability.
        /// </summary>
        public static string IDS_StdAcc_CollectiveTaxLiability_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_CollectiveTaxLiability_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kontaktlinsen.
        /// </summary>
        public static string IDS_StdAcc_ContactLens_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ContactLens_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contact lens.
        /// </summary>
        public static string IDS_StdAcc_ContactLens_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ContactLens_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kontaktlinsen red.
        /// </summary>
        public static string IDS_StdAcc_ContactLenses_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ContactLenses_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contact lens red.
        /// </summary>
        public static string IDS_StdAcc_ContactLenses_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ContactLenses_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Beitrag.
        /// </summary>
        public static string IDS_StdAcc_Contribution_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Contribution_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contribution.
        /// </summary>
        public static string IDS_StdAcc_Contribution_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Contribution_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Beitrag (Kostenrechnung).
        /// </summary>
        public static string IDS_StdAcc_ContributionInsCov_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ContributionInsCov_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contribution (Costs).
        /// </summary>
        public static string IDS_StdAcc_ContributionInsCov_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ContributionInsCov_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Beitrag (Kostenrechnung) erm. USt..
        /// </summary>
        public static string IDS_StdAcc_ContributionInsCovReducedVAT_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ContributionInsCovReducedVAT_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contribution (Costs) red. VAT..
        /// </summary>
        public static string IDS_StdAcc_ContributionInsCovReducedVAT_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ContributionInsCovReducedVAT_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Beitrag erm. USt.
        /// </summary>
        public static string IDS_StdAcc_ContributionReducedVAT_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ContributionReducedVAT_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contribution red. VAT..
        /// </summary>
        public static string IDS_StdAcc_ContributionReducedVAT_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_ContributionReducedVAT_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to EC-Bezahlung.
        /// </summary>
        public static string IDS_StdAcc_DebitCard_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_DebitCard_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debit card Payment.
        /// </summary>
        public static string IDS_StdAcc_DebitCard_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_DebitCard_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debitorensaldenliste.
        /// </summary>
        public static string IDS_StdAcc_DebtsStatement_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_DebtsStatement_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debts Statement.
        /// </summary>
        public static string IDS_StdAcc_DebtsStatement_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_DebtsStatement_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lastschrift.
        /// </summary>
        public static string IDS_StdAcc_DirectDebit_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_DirectDebit_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Direct Debit.
        /// </summary>
        public static string IDS_StdAcc_DirectDebit_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_DirectDebit_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Otoplastiken.
        /// </summary>
        public static string IDS_StdAcc_EarMoulds_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_EarMoulds_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ear Moulds.
        /// </summary>
        public static string IDS_StdAcc_EarMoulds_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_EarMoulds_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Otoplastiken erm. USt.
        /// </summary>
        public static string IDS_StdAcc_EarMouldsReducedVAT_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_EarMouldsReducedVAT_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ear Moulds red. VAT.
        /// </summary>
        public static string IDS_StdAcc_EarMouldsReducedVAT_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_EarMouldsReducedVAT_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fassung.
        /// </summary>
        public static string IDS_StdAcc_Frames_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Frames_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Frames.
        /// </summary>
        public static string IDS_StdAcc_Frames_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Frames_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Geschenke.
        /// </summary>
        public static string IDS_StdAcc_Gifts_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Gifts_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gifts.
        /// </summary>
        public static string IDS_StdAcc_Gifts_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_Gifts_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gutschein.
        /// </summary>
        public static string IDS_StdAcc_GiftVoucher_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_GiftVoucher_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gift Voucher.
        /// </summary>
        public static string IDS_StdAcc_GiftVoucher_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_GiftVoucher_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hörgeräte.
        /// </summary>
        public static string IDS_StdAcc_HearingAids_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_HearingAids_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hearing Aids.
        /// </summary>
        public static string IDS_StdAcc_HearingAids_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_HearingAids_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hörgeräte erm. USt.
        /// </summary>
        public static string IDS_StdAcc_HearingAidsReducedVAT_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_HearingAidsReducedVAT_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hearing Aids red. VAT.
        /// </summary>
        public static string IDS_StdAcc_HearingAidsReducedVAT_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_HearingAidsReducedVAT_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to abzB.
        /// </summary>
        public static string IDS_StdAcc_InputTax_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_InputTax_de", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to InputTax.
        /// </summary>
        public static string IDS_StdAcc_InputTax_en {
            get {
                return ResourceManager.GetString("IDS_StdAcc_InputTax_en", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Akustik (Kostenrechnung).
        /// </summary>
        public static string IDS_StdAcc_InsCovAcoustics_de {
            get {
                return ResourceManager.GetString("IDS_StdAcc_InsCovAcoustics_de", resourceCulture);
            }
        }
    }
}
