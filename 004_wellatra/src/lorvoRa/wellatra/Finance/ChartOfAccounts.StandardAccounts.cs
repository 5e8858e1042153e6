/*
 * Builds a default chart of accounts for SKR03, SKR04 or SKR07 and writes it out.
 * CreateStandardAccounts fills a list of fixed rows. Some rows are added only when a module, the
 * net accounting policy, extended expense, hidden count or the country calls for them. Each row
 * then becomes a tab-separated line holding the chosen standard's number, padded to the account
 * length, and repeated numbers are dropped. WriteIniAndConvertToXml backs up and rewrites
 * wkkonten.ini, then has ConvertToXml rebuild eposdtrl.xml from it. For Austria the rebuilt XML
 * then gets audit codes and names patched in, and the length is written back last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.XPath;
using wellatra;

namespace lorvoRa.wellatra.Finance
{
    public partial class ChartOfAccounts
    {
        /// <summary>
        /// Length is the digit count that account numbers are padded to. The value returned is
        /// whatever WriteLengthToIni gives once both files are written.
        /// </summary>
        public static int CreateStandardAccounts(Standard StandardType, int Length = -1)
        {
            // -1 is the only value that is replaced. A Length of 4 or less, including 0, leaves
            // the four-digit numbers unpadded in the loop below.
            if (Length == -1)
                Length = DefaultLengthFromIni();

            // Row layout: [0] is the nine-digit internal id and [1] to [3] are the numbers in
            // SKR03, SKR04 and SKR07. [4] is "AT", and [5] and [6] are the audit code and name
            // used only by the Austria step. [7] is the account name, and an optional [8] is
            // appended as a last column. The ini lines follow this list order, so when two rows
            // share a number the earlier row is the one kept.
            List<string[]> Accounts = new List<string[]>();

            #region Accounts which are not dependend on the standard
            #region Cash accounts
            // The cash rows share audit code 2700 and name key StdAcc_AT2700. For Austria, [5] and
            // [6] are copied onto the XML account whose Id equals [0].
            Accounts.Add(new string[] { "150000000", "1000", "1600", "2700", "AT", "2700", Translator.GetString("StdAcc_AT2700"), Translator.GetString("StdAcc_CollectiveCash"), "@-p" });
            // Insurance debit/credit 
            if (Environment.IsModuleTrue(Environment.Module.DebtorInscov))
                Accounts.Add(new string[] { "150000004", "1001", "1601", "2701", "AT", "2700", Translator.GetString("StdAcc_AT2700"), Translator.GetString("StdAcc_CollectiveCashInsCov"), "@-p" });

            // These four cash rows are added for every configuration. Only the collective rows
            // above carry a ninth element.
            Accounts.Add(new string[] { "150101002", "1011", "1610", "2710", "AT", "2700", Translator.GetString("StdAcc_AT2700"), Translator.GetString("StdAcc_Cash") });
            Accounts.Add(new string[] { "150201002", "1021", "1620", "2711", "AT", "2700", Translator.GetString("StdAcc_AT2700"), Translator.GetString("StdAcc_DebitCard") });
            Accounts.Add(new string[] { "150401002", "1041", "1630", "2712", "AT", "2700", Translator.GetString("StdAcc_AT2700"), Translator.GetString("StdAcc_DirectDebit") });
            Accounts.Add(new string[] { "150501002", "1051", "1650", "2713", "AT", "2700", Translator.GetString("StdAcc_AT2700"), Translator.GetString("StdAcc_BankTransfer") });

            // Loyalty card 
            if (Environment.IsModuleTrue(Environment.Module.Clubmanagement))
                Accounts.Add(new string[] { "152201002", "1071", "1670", "2725", "AT", "2700", Translator.GetString("StdAcc_AT2700"), Translator.GetString("StdAcc_LoyalityCard") });
            #endregion

            #region Bank accounts
            // Bank rows all use audit code 2800. The cashbox row here has SKR04 number 1460,
            // outside this group's 1800 range.
            Accounts.Add(new string[] { "130000002", "1200", "1800", "2800", "AT", "2800", Translator.GetString("StdAcc_AT2800"), Translator.GetString("StdAcc_CollectiveBank"), "@-p" });
            Accounts.Add(new string[] { "130000012", "1210", "1810", "2810", "AT", "2800", Translator.GetString("StdAcc_AT2800"), Translator.GetString("StdAcc_MyBank") });
            Accounts.Add(new string[] { "130000032", "1220", "1820", "2820", "AT", "2800", Translator.GetString("StdAcc_AT2800"), Translator.GetString("StdAcc_OtherBank") });
            Accounts.Add(new string[] { "130000602", "1360", "1460", "2860", "AT", "2800", Translator.GetString("StdAcc_AT2800"), Translator.GetString("StdAcc_Cashbox") });
            #endregion

            #region Customer Accounts
            // Customer rows use audit code 2100. Their SKR03, SKR04 and SKR07 numbers run in step,
            // 1400/1200/2000 upward.
            Accounts.Add(new string[] { "110000000", "1400", "1200", "2000", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_CollectiveReceivable"), "@-p" });
            Accounts.Add(new string[] { "110000002", "1401", "1201", "2001", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_Receivable") });
            Accounts.Add(new string[] { "110000004", "1402", "1202", "2002", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_ReceivableInsCoverage") });
            // Spezialkonto 0 Posting zum temporaeren Addieren/Substrahieren
            Accounts.Add(new string[] { "111200002", "1403", "1203", "2003", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_ZeroPosting"), "@-p" });

            // The two audit rows have no module condition and both carry "@-p".
            Accounts.Add(new string[] { "111900002", "1404", "1204", "2004", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_AuditAccount"), "@-p" });
            Accounts.Add(new string[] { "111900012", "1405", "1205", "2005", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_AuditRKSV"), "@-p" });

            #region Output tax

            // The output tax rows, like the tax asset, input tax and tax liability rows below,
            // exist only under the net accounting policy, and each guard asks EposCfg again. Their
            // [5] is empty, so for Austria their audit code is written as an empty string.
            if (EposCfg.IsNetAccountingPolicy() == true)
            {
                Accounts.Add(new string[] { "118000000", "1406", "1206", "2006", "AT", "", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_CollectiveOutputTax"), "@-p" });
            }

            if (EposCfg.IsNetAccountingPolicy() == true)
            {
                Accounts.Add(new string[] { "118000008", "1407", "1207", "2007", "AT", "", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_OutputTax") });
            }

            if (EposCfg.IsNetAccountingPolicy() == true)
            {
                Accounts.Add(new string[] { "118000004", "1408", "1208", "2008", "AT", "", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_OutputTaxInsCov") }); ;
            }

            #endregion

            // The gift voucher row sits among the customer rows but takes the cash audit code
            // 2700.
            Accounts.Add(new string[] { "112100002", "1411", "1211", "2011", "AT", "2700", Translator.GetString("StdAcc_AT2700"), Translator.GetString("StdAcc_GiftVoucher") });
            Accounts.Add(new string[] { "119100002", "1421", "1221", "2021", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_OutstandingDebts"), "@-p" });
            Accounts.Add(new string[] { "119200002", "1422", "1222", "2022", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_AdvancedPayments"), "@-p" });

            #region Offset account
            // Only the row for the chosen standard is added, and all three share id 119900002.
            // After "@-m" comes the Receivable row's number in that standard (1401, 1201 or 2001),
            // padded by hand to match the loop: Length 6 with SKR04 gives "@-m001201". Any Length
            // other than 5 or 6 yields the plain four digits. The two numbers are linked only
            // through these literals, so changing the Receivable row means changing them here too.
            if (StandardType == Standard.SKR03)
                Accounts.Add(new string[] { "119900002", "1423", "1223", "2023", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_OffsetAccount"), "@-m" + (Length == 6 ? "001401" : (Length == 5 ? "01401" : "1401")) });  // Debitorensammelkonto Saldo Soll

            if (StandardType == Standard.SKR04)
                Accounts.Add(new string[] { "119900002", "1423", "1223", "2023", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_OffsetAccount"), "@-m" + (Length == 6 ? "001201" : (Length == 5 ? "01201" : "1201")) });  // Debitorensammelkonto Saldo Soll

            if (StandardType == Standard.SKR07)
                Accounts.Add(new string[] { "119900002", "1423", "1223", "2023", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_OffsetAccount"), "@-m" + (Length == 6 ? "002001" : (Length == 5 ? "02001" : "2001")) });  // Debitorensammelkonto Saldo Soll
            #endregion

            // Clubmanagement
            if (Environment.IsModuleTrue(Environment.Module.Clubmanagement))
                Accounts.Add(new string[] { "113000002", "1430", "1230", "2030", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_ClubAccount") });

            // Settling debts is always added. It uses the 2400/6930/7803 numbers and audit code
            // 8460, unlike the 2100 rows around it.
            Accounts.Add(new string[] { "111100002", "2400", "6930", "7803", "AT", "8460", Translator.GetString("StdAcc_AT8460"), Translator.GetString("StdAcc_SettlingDebts") });

            // Its insurance-coverage twin needs DebtorInscov. The acoustics insurance row further
            // down needs both DebtorInscov and Acoustics.
            if (Environment.IsModuleTrue(Environment.Module.DebtorInscov))
                Accounts.Add(new string[] { "111100004", "2401", "6931", "7804", "AT", "8460", Translator.GetString("StdAcc_AT8460"), Translator.GetString("StdAcc_SettlingDebtsInsCov") });

            // Insurance debit
            if (Environment.IsModuleTrue(Environment.Module.DebtorInscov))
                Accounts.Add(new string[] { "110080004", "1480", "1280", "2180", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_InsCovOptics") });

            if (Environment.IsModuleTrue(Environment.Module.DebtorInscov) && Environment.IsModuleTrue(Environment.Module.Acoustics))
                Accounts.Add(new string[] { "110090004", "1490", "1290", "2190", "AT", "2100", Translator.GetString("StdAcc_AT2100"), Translator.GetString("StdAcc_InsCovAcoustics") });

            #endregion

            #region Tax asset accounts
            // Tax asset rows, like the output tax rows, require the net accounting policy. They
            // carry audit code 3500 but use the generic StdAcc_AT name key.
            if (EposCfg.IsNetAccountingPolicy() == true)
                Accounts.Add(new string[] { "120000000", "1545", "1420", "2555", "AT", "3500", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_CollectiveTaxAsset"), "@-p" });

            if (EposCfg.IsNetAccountingPolicy() == true)
                Accounts.Add(new string[] { "120000020", "1546", "1423", "2556", "AT", "3500", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_TaxAssetReducedRate") });

            if (EposCfg.IsNetAccountingPolicy() == true)
                Accounts.Add(new string[] { "120000010", "1547", "1424", "2557", "AT", "3500", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_TaxAssetStandardRate") });

            // Vst Erstattung
            if (Environment.Country.Germany == Environment.GetCountryCode())
                Accounts.Add(new string[] { "401000830", "1590", "1490", "1490", "AT", "", Translator.GetString("StdAcc_AT7990"), Translator.GetString("StdAcc_VATRefund") });
            #endregion

            #region Expense
            #region Accrual expense

            // The liability rows depend on extended expense, not on the tax policy. Each guard
            // calls EposCfg.IsExtendedExpense on its own.
            if (EposCfg.IsExtendedExpense() == true)
            {
                Accounts.Add(new string[] { "210000000", "1600", "3300", "3300", "AT", "3360", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_CollectiveLiability"), "@-p" });
            }

            if (EposCfg.IsExtendedExpense() == true)
            {
                Accounts.Add(new string[] { "210000002", "1601", "3301", "3301", "AT", "3360", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_Liability") });
            }

            #endregion

            #region Input tax
            // Input tax and tax liability rows share audit code 2500 and are added only under the
            // net accounting policy.
            if (EposCfg.IsNetAccountingPolicy() == true)
            {
                Accounts.Add(new string[] { "218000000", "1610", "3310", "3310", "AT", "2500", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_CollectiveInputTax"), "@-p" });
            }

            if (EposCfg.IsNetAccountingPolicy() == true)
            {
                Accounts.Add(new string[] { "218000008", "1611", "3311", "3311", "AT", "2500", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_InputTax") });
            }
            #endregion

            #region Tax accounts

            if (EposCfg.IsNetAccountingPolicy() == true)
            {
                Accounts.Add(new string[] { "220000000", "1770", "3800", "3800", "AT", "2500", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_CollectiveTaxLiability"), "@-p" });
            }

            if (EposCfg.IsNetAccountingPolicy() == true)
            {
                Accounts.Add(new string[] { "220000020", "1771", "3801", "3801", "AT", "2500", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_TaxLiabilityReducedRate") });
            }

            if (EposCfg.IsNetAccountingPolicy() == true)
            {
                Accounts.Add(new string[] { "220000010", "1775", "3805", "3805", "AT", "2500", Translator.GetString("StdAcc_AT"), Translator.GetString("StdAcc_TaxLiabilityStandardRate") });
            }
            #endregion
            #endregion

            // Expense rows are added unconditionally, apart from the parcel service row, which
            // depends on the standard.
            Accounts.Add(new string[] { "400000000", "4000", "5000", "7600", "AT", "7990", Translator.GetString("StdAcc_AT7990"), Translator.GetString("StdAcc_CollectiveExpense"), "@-p" });
            Accounts.Add(new string[] { "401000130", "4190", "6010", "6150", "AT", "6015", Translator.GetString("StdAcc_AT6015"), Translator.GetString("StdAcc_CasualWages") });
            Accounts.Add(new string[] { "401000210", "4250", "6330", "7510", "AT", "7215", Translator.GetString("StdAcc_AT7215"), Translator.GetString("StdAcc_Cleaning") });
            Accounts.Add(new string[] { "401000310", "4610", "6600", "7670", "AT", "7650", Translator.GetString("StdAcc_AT7650"), Translator.GetString("StdAcc_Promotion") });
            Accounts.Add(new string[] { "401000430", "4910", "6800", "7380", "AT", "7390", Translator.GetString("StdAcc_AT7390"), Translator.GetString("StdAcc_Postage") });

            // Parcel service works like the offset account: one row per standard, all with id
            // 401000810. Its "@-m" value repeats the Postage row's number in that standard (4910,
            // 6800 or 7380), padded the same way.
            if (StandardType == Standard.SKR03)
                Accounts.Add(new string[] { "401000810", "4911", "6611", "7381", "AT", "7980", Translator.GetString("StdAcc_AT7980"), Translator.GetString("StdAcc_ParcelService"), "@-m" + (Length == 6 ? "004910" : (Length == 5 ? "04910" : "4910")) });

            if (StandardType == Standard.SKR04)
                Accounts.Add(new string[] { "401000810", "4911", "6611", "7381", "AT", "7980", Translator.GetString("StdAcc_AT7980"), Translator.GetString("StdAcc_ParcelService"), "@-m" + (Length == 6 ? "006800" : (Length == 5 ? "06800" : "6800")) });

            if (StandardType == Standard.SKR07)
                Accounts.Add(new string[] { "401000810", "4911", "6611", "7381", "AT", "7980", Translator.GetString("StdAcc_AT7980"), Translator.GetString("StdAcc_ParcelService"), "@-m" + (Length == 6 ? "007380" : (Length == 5 ? "07380" : "7380")) });

            Accounts.Add(new string[] { "401000510", "4930", "6815", "7603", "AT", "7600", Translator.GetString("StdAcc_AT7600"), Translator.GetString("StdAcc_Stationery") });
            Accounts.Add(new string[] { "401000620", "4940", "6820", "7630", "AT", "7630", Translator.GetString("StdAcc_AT7630"), Translator.GetString("StdAcc_Literature") });
            Accounts.Add(new string[] { "401000910", "4950", "6830", "7608", "AT", "7990", Translator.GetString("StdAcc_AT7990"), Translator.GetString("StdAcc_OtherExpenses") });
            #endregion
            #region Sales accounts
            // Collective revenue and its insurance-coverage row are always added. The rows after
            // them depend on NoOptics, CLenses or Acoustics.
            Accounts.Add(new string[] { "300000001", "8000", "4000", "4000", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_CollectiveRevenue"), "@-p" });
            Accounts.Add(new string[] { "300000004", "8001", "4001", "4001", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_CollectiveRevenueInsCov") });
            // Optics
            if (!Environment.IsModuleTrue(Environment.Module.NoOptics))
                Accounts.Add(new string[] { "311000018", "8400", "4400", "4003", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_Optics") });
            if (!Environment.IsModuleTrue(Environment.Module.NoOptics))
                Accounts.Add(new string[] { "311100018", "8405", "4405", "4005", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_Lenses") });
            if (!Environment.IsModuleTrue(Environment.Module.NoOptics))
                Accounts.Add(new string[] { "311200019", "8406", "4406", "4006", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_Frames") });
            if (!Environment.IsModuleTrue(Environment.Module.NoOptics))
                Accounts.Add(new string[] { "311300018", "8453", "4453", "4007", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_Sunglasses") });
            // With NoOptics and CLenses both set, only these three contact-lens rows come back,
            // not lenses, frames or sunglasses.
            if (!Environment.IsModuleTrue(Environment.Module.NoOptics) || Environment.IsModuleTrue(Environment.Module.CLenses))
                Accounts.Add(new string[] { "312000018", "8423", "4423", "4008", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_ContactLens") });
            if (!Environment.IsModuleTrue(Environment.Module.NoOptics) || Environment.IsModuleTrue(Environment.Module.CLenses))
                Accounts.Add(new string[] { "312200018", "8424", "4424", "4009", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_Service") });
            if (!Environment.IsModuleTrue(Environment.Module.NoOptics) || Environment.IsModuleTrue(Environment.Module.CLenses))
                Accounts.Add(new string[] { "312100018", "8428", "4428", "4010", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_ContactLenses") });
            // Acoustics
            if (Environment.IsModuleTrue(Environment.Module.Acoustics))
                Accounts.Add(new string[] { "320000018", "8430", "4430", "4011", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_Acoustics") });
            if (Environment.IsModuleTrue(Environment.Module.Acoustics))
                Accounts.Add(new string[] { "321000018", "8431", "4431", "4012", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_HearingAids") });
            if (Environment.IsModuleTrue(Environment.Module.Acoustics))
                Accounts.Add(new string[] { "322000018", "8432", "4432", "4013", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_EarMoulds") });
            // Acoustics reducedVAT
            if (Environment.IsModuleTrue(Environment.Module.Acoustics))
                Accounts.Add(new string[] { "320000028", "8436", "4436", "4015", "AT", "4010", Translator.GetString("StdAcc_AT4010"), Translator.GetString("StdAcc_AcousticsReducedVAT") });
            if (Environment.IsModuleTrue(Environment.Module.Acoustics))
                Accounts.Add(new string[] { "321000028", "8437", "4437", "4016", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_HearingAidsReducedVAT") });
            if (Environment.IsModuleTrue(Environment.Module.Acoustics))
                Accounts.Add(new string[] { "322000028", "8438", "4438", "4014", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_EarMouldsReducedVAT") });
            // small accounts
            Accounts.Add(new string[] { "330000018", "8470", "4470", "4020", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_Merchandises") });
            if (Environment.IsModuleTrue(Environment.Module.Acoustics))
                Accounts.Add(new string[] { "340000018", "8080", "4080", "4025", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_Contribution") });
            if (Environment.IsModuleTrue(Environment.Module.Acoustics))
                Accounts.Add(new string[] { "340000014", "8081", "4081", "4026", "AT", "4000", Translator.GetString("StdAcc_AT4000"), Translator.GetString("StdAcc_ContributionInsCov") });
            if (Environment.IsModuleTrue(Environment.Module.Acoustics))
                Accounts.Add(new string[] { "340000028", "8090", "4090", "4027", "AT", "4010", Translator.GetString("StdAcc_AT4010"), Translator.GetString("StdAcc_ContributionReducedVAT") });
            if (Environment.IsModuleTrue(Environment.Module.Acoustics))
                Accounts.Add(new string[] { "340000024", "8091", "4091", "4028", "AT", "4010", Translator.GetString("StdAcc_AT4010"), Translator.GetString("StdAcc_ContributionInsCovReducedVAT") });
            #endregion

            // The balance carried forward row is always added.
            Accounts.Add(new string[] { "130000902", "9000", "9000", "9310", "AT", "9810", Translator.GetString("StdAcc_AT9810"), Translator.GetString("StdAcc_BalanceCf") });
            #region Special accounts
            // The cash audit row appears only when EposCfg reports a hidden count. The insurance
            // audit row needs DebtorInscov.
            if (EposCfg.IsHiddenCount())
                Accounts.Add(new string[] { "510000001", "9050", "9050", "9311", "AT", "2890", Translator.GetString("StdAcc_AT2890"), Translator.GetString("StdAcc_CashAuditAccount") });
            if (Environment.IsModuleTrue(Environment.Module.DebtorInscov))
                Accounts.Add(new string[] { "150900004", "9060", "9060", "9312", "AT", "2890", Translator.GetString("StdAcc_AT2890"), Translator.GetString("StdAcc_InsCovAuditAccount") });
            #endregion
            #region Personal accounts
            // Personal rows use audit codes in the 9600 group. The zero account is marked "@-p"
            // like the other collective rows.
            Accounts.Add(new string[] { "500000000", "1800", "2100", "2100", "AT", "9600", Translator.GetString("StdAcc_AT9600"), Translator.GetString("StdAcc_PersonalZeroAccount"), "@-p" });
            Accounts.Add(new string[] { "500100011", "1801", "2101", "9130", "AT", "9610", Translator.GetString("StdAcc_AT9610"), Translator.GetString("StdAcc_PersonalWithdrawal") });
            Accounts.Add(new string[] { "500200011", "1890", "2180", "9150", "AT", "9618", Translator.GetString("StdAcc_AT9618"), Translator.GetString("StdAcc_PersonalInsert") });
            #endregion
            // Holds the numbers already written for the chosen standard, compared after padding.
            // Only membership is used.
            SortedSet<string> AccountsDoubled = new SortedSet<string>();
            // The lines of wkkonten.ini. The header line is put in front after the loop.
            List<string> InvoiceAccountsIni = new List<string>();

            foreach (string[] acc in Accounts)
            {
                bool doubled = false;

                StringBuilder Account = new StringBuilder();
                // A row of any other length leaves the builder empty and is written as an empty
                // line. Every row above has 8 or 9 elements.
                if (acc.Length == 8 || acc.Length == 9)
                {
                    // Line layout is id, tab, number, tab, name, plus the optional ninth element
                    // after another tab. For example, "110000002\t001401\t<name>" for SKR03 with
                    // Length 6.
                    Account.Append(acc[0] + "\t");
                    // Only the column of the chosen standard is read. For a Standard value other
                    // than these three, the line has no number column.
                    if (StandardType == Standard.SKR03)
                    {
                        string skr03 = acc[1];
                        // PadLeft only widens: "1423" becomes "001423" for Length 6, and a number
                        // already Length digits long or longer stays as it is.
                        if (Length > 4)
                            skr03 = skr03.PadLeft(Length, '0');

                        Account.Append(skr03 + "\t");

                        // The first row with a given number wins. A later one sets doubled and is
                        // left out of the ini.
                        if (!AccountsDoubled.Contains(skr03))
                            AccountsDoubled.Add(skr03);
                        else {
                            doubled = true;
                        }
                    }

                    if (StandardType == Standard.SKR04)
                    {
                        string skr04 = acc[2];
                        if (Length > 4)
                            skr04 = skr04.PadLeft(Length, '0');

                        Account.Append(skr04 + "\t");

                        if (!AccountsDoubled.Contains(skr04))
                            AccountsDoubled.Add(skr04);
                        else
                        {
                            doubled = true;
                        }
                    }

                    if (StandardType == Standard.SKR07)
                    {
                        string skr07 = acc[3];
                        if (Length > 4)
                            skr07 = skr07.PadLeft(Length, '0');

                        Account.Append(skr07 + "\t");

                        if (!AccountsDoubled.Contains(skr07))
                            AccountsDoubled.Add(skr07);
                        else
                        {
                            doubled = true;
                        }
                    }

                    // The translated account name always follows the number column.
                    Account.Append(acc[7]);

                    // The ninth element, "@-p" or an "@-m" value, becomes the last column.
                    if (acc.Length == 9)
                        Account.Append("\t" + acc[8]);
                }

                if (!doubled)
                    InvoiceAccountsIni.Add(Account.ToString());
            }

            // Inserted at index 0 after the loop, so it stays the first line of wkkonten.ini.
            InvoiceAccountsIni.Insert(0, "KontenId=1");

            // This call also rebuilds eposdtrl.xml, which the Austria block loads next, so the
            // patch has to follow it.
            WriteIniAndConvertToXml(InvoiceAccountsIni.ToArray());

            // Only for Austria, the rebuilt XML gets each matching account's audit code and name
            // from [5] and [6].
            if (Environment.Country.Austria == Environment.GetCountryCode())
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(Environment.GetGlobalDataDirectory() + "eposdtrl.xml");
                XPathNavigator xPathNavigator = xmlDoc.CreateNavigator();
                // Selects every Account element under lorvoRa/Finance/Accounts. The trailing "/."
                // selects the element itself.
                XPathExpression xPathExpression = xPathNavigator.Compile("lorvoRa/Finance/Accounts/Account/.");
                foreach (XPathNavigator xNavAccount in xPathNavigator.Select(xPathExpression))
                {
                    // The Id is matched against [0] of the rows built above.
                    string id = xNavAccount.GetAttribute("Id", "");

                    // Walks the full row list, including rows dropped as doubled. The break stops
                    // at the first row with this id.
                    foreach (string[] item in Accounts)
                    {
                        // 6 <= Length guards item[5]. item[6] is read as well, and every row here
                        // has it.
                        if (6 <= item.Length && id == item[0])
                        {
                            // Both navigators point at the same Audit child, named by the country
                            // code string. One moves to its Code attribute and the other to its
                            // Name attribute.
                            XPathNavigator xNavCode = xNavAccount.SelectSingleNode("Audit/" + Environment.GetCountryCodeAsString());
                            XPathNavigator xNavName = xNavAccount.SelectSingleNode("Audit/" + Environment.GetCountryCodeAsString());
                            xNavCode.MoveToAttribute("Code", "");
                            // Both branches write a value, so an empty [5] leaves an empty Code
                            // rather than the old one.
                            if (item[5].Length != 0)
                                xNavCode.SetValue(item[5]);
                            else
                                xNavCode.SetValue("");

                            xNavName.MoveToAttribute("Name", "");
                            if (item[6].Length != 0)
                            {
                                // Either branch ends the row scan for this Id.
                                xNavName.SetValue(item[6]);
                                break;
                            }
                            else
                                xNavName.SetValue("");
                            break;
                        }
                    }
                }
                // Saved back over the file it was loaded from.
                xmlDoc.Save(Environment.GetGlobalDataDirectory() + "eposdtrl.xml");

                EposCfg.CheckArchive(Environment.GetGlobalDataDirectory() + "eposdtrl.xml");
            }

            // The length is stored last, after both files. When -1 was passed, this writes back
            // the value read from the ini.
            return WriteLengthToIni(Length, true);
        }

        /// <summary>
        /// Replaces wkkonten.ini with the given lines, then rebuilds eposdtrl.xml. The previous ini
        /// is kept as wkKonten.old, overwriting any older copy. eposqtrl.xml is deleted first, and
        /// File.Delete raises nothing when that file is absent.
        /// </summary>
        private static void WriteIniAndConvertToXml(string[] Accounts)
        {
            File.Delete(Environment.GetGlobalDataDirectory() + "eposqtrl.xml");
            if (File.Exists(Environment.GetGlobalDataDirectory() + @"wkkonten.ini"))
                File.Copy(Environment.GetGlobalDataDirectory() + @"wkkonten.ini", Environment.GetGlobalDataDirectory() + "wkKonten.old", true);
            // Written in Windows code page 1252, one array element per line.
            File.WriteAllLines(Environment.GetGlobalDataDirectory() + @"wkkonten.ini", Accounts, Encoding.GetEncoding(1252));

            ConvertToXml();
        }

        /// <summary>
        /// Returns what ConvertFromIniToXml gives for eposdtrl.xml. An XmlException or any other
        /// exception is shown in a warning box titled with the file name and yields false instead
        /// of propagating.
        /// </summary>
        public static bool ConvertToXml()
        {
            try
            {
                return ConvertFromIniToXml(Environment.GetGlobalDataDirectory() + @"eposdtrl.xml", true);
            }
            catch (XmlException e)
            {
                MessageBox.Show(e.Message, "eposdtrl.xml", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "eposdtrl.xml", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return false;
        }
    }
}
