/*
 * Builds and prints a plain-text audit protocol, handles the dialog's menu and button clicks, and
 * keeps running revenue and expense totals while imported rows arrive. ImportData turns one row of
 * string fields into an AuditDataItem. It widens the reporting period, looks up a check digit,
 * appends the item to DataList and passes a temporary DoubleEntry to UpdateRevenue and
 * UpdateExpense. It then copies the item into DataView until a row-count or memory limit is
 * reached. Revenue totals grow on credit and shrink on debit, and expense totals do the opposite.
 * Click_Print reads the scan's delta lists and the *Reported amount fields, which ResetAmounts
 * copies back into the running totals and NullAmounts sets to zero.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using lorvoRa.wellatra.Finance;
using System.Globalization;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using wellatra;

namespace lorvoRa.wellatra {
    public partial class AuditDialog : Window {

        /// <summary>
        /// Builds the protocol as one string, section by section, with blank lines between
        /// sections, then sends it to PlainTextPrint. Each country-specific text comes from two ifs
        /// with opposite conditions, so exactly one key is appended as long as GetCountryCode
        /// returns the same value on both calls. SelectedCashDesk is dereferenced below, so a cash
        /// desk must be selected before this handler runs.
        /// </summary>
        private void Click_Print( object Sender, RoutedEventArgs e ) {
            // Label
            StringBuilder builder = new StringBuilder();
            // The heading key is chosen by country: GoBD_Export for Germany, Saft_Export for every
            // other country.
            if ( Environment.Country.Germany == Environment.GetCountryCode() ) {
                builder.Append( Translator.GetString( "GoBD_Export" ) );
            }
            if ( Environment.Country.Germany != Environment.GetCountryCode() ) {
                builder.Append( Translator.GetString( "Saft_Export" ) );
            }
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendLine();
            // Date of printout
            builder.AppendFormat( "{0} {1}", Translator.GetString( "TestingReportOn" ), DateTime.Today.ToString( "D" ) );
            builder.AppendLine();
            builder.AppendLine();
            // StoreName
            builder.AppendFormat( "{0} {1}", Translator.GetString( "StoreWithColon" ), SelectedCashDesk.OriginalName );
            builder.AppendLine();
            builder.AppendLine();
            // DateFrom, DateTo
            builder.AppendFormat( Translator.GetString( "ReportingPeriodFromTo" ), DateFrom.ToString( "D" ), DateTo.ToString( "D" ) );
            builder.AppendLine();
            builder.AppendLine();
            // The service line appears only when CheckArchive returns true, and it is followed by
            // its own blank lines.
            if ( CheckArchive() ) {
                if ( Environment.Country.Germany == Environment.GetCountryCode() ) {
                    builder.Append( Translator.GetString( "GoBDServiceExists" ) );
                }
                if ( Environment.Country.Germany != Environment.GetCountryCode() ) {
                    builder.Append( Translator.GetString( "RkSvServiceExists" ) );
                }
                builder.AppendLine();
                builder.AppendLine();
            }

            // show list of cash desks
            builder.Append( Translator.GetString( "CashDesksWithColon" ) );
            builder.AppendLine();
            builder.AppendLine();
            // Lists every cash desk of the selected desk's store, not only the selected desk,
            // numbered from 1. With three desks the lines read "\t1) name", "\t2) name" and "\t3)
            // name".
            List<CashDesk> cashDeskList = EPoSConfig.FindAllCashDesksByStoreId( SelectedCashDesk.StoreId );
            int i = 1;
            foreach ( CashDesk item in cashDeskList ) {
                builder.AppendFormat( "\t{0}) {1}", i++, EPoSConfig.GetCashDeskName( item.Id, false ) );
                builder.AppendLine();
            }
            builder.AppendLine();
            builder.AppendLine();

            // Number of datasets processed
            if ( !ScanCancelled ) {
                builder.AppendFormat( "{0} {1:N0}", Translator.GetString( "NumberOfRecordsWithColon" ), DataList.Count );
            }
            else {
                builder.AppendFormat( "{0} {1:N0}", Translator.GetString( "NumberOfRecordsCancelledWithColon" ), DataList.Count );
            }
            builder.AppendLine();
            builder.AppendLine();

            // TrxItem
            builder.Append( Translator.GetString( "TNoStatus" ) + ": " );
            // This status section and the ones below share one pattern. An empty delta list prints
            // OK. Otherwise a country-specific key is followed by a translated format that gets
            // the number of findings as {0} and the number of scanned rows as {1}. For example, 3
            // gaps among 500 rows are passed as (3, 500).
            if ( TrxItemDeltaList.Count == 0 ) {
                builder.Append( " " + Translator.GetString( "OK" ) );
            }
            else {
                if ( Environment.Country.Germany == Environment.GetCountryCode() ) {
                    builder.Append( " " + Translator.GetString( "GoBD_Report_TrxItem" ) );
                }
                if ( Environment.Country.Germany != Environment.GetCountryCode() ) {
                    builder.Append( " " + Translator.GetString( "Saft_Report_TrxItem" ) );
                }
                if ( !ScanCancelled ) {
                    builder.Append( " " + string.Format( Translator.GetString( "NumberOfGapsReported" ), TrxItemDeltaList.Count, DataList.Count ) );
                }
                else {
                    builder.Append( " " + string.Format( Translator.GetString( "NumberOfGapsReportedCancelled" ), TrxItemDeltaList.Count, DataList.Count ) );
                }
            }
            builder.AppendLine();
            builder.AppendLine();

            // Balance
            builder.Append( Translator.GetString( "BalanceStatus" ) + ": " );
            if ( BalanceDeltaList.Count == 0 ) {
                builder.Append( " " + Translator.GetString( "OK" ) );
            }
            else {
                if ( Environment.Country.Germany == Environment.GetCountryCode() ) {
                    builder.Append( " " + Translator.GetString( "GoBD_Report_Balance" ) );
                }
                if ( Environment.Country.Germany != Environment.GetCountryCode() ) {
                    builder.Append( " " + Translator.GetString( "Saft_Report_Balance" ) );
                }
                if ( !ScanCancelled ) {
                    builder.Append( " " + string.Format( Translator.GetString( "NumberOfPostingsReported" ), BalanceDeltaList.Count, DataList.Count ) );
                }
                else {
                    builder.Append( " " + string.Format( Translator.GetString( "NumberOfPostingsReportedCancelled" ), BalanceDeltaList.Count, DataList.Count ) );
                }
            }
            builder.AppendLine();
            builder.AppendLine();

            // Periods
            builder.Append( Translator.GetString( "PeriodStatus" ) + ": " );
            // Unlike the other status sections, the periods section adds no count of findings.
            if ( PeriodsDeltaList.Count == 0 ) {
                builder.Append( " " + Translator.GetString( "OK" ) );
            }
            else {
                if ( Environment.Country.Germany == Environment.GetCountryCode() ) {
                    builder.Append( " " + Translator.GetString( "GoBD_Report_Periods" ) );
                }
                if ( Environment.Country.Germany != Environment.GetCountryCode() ) {
                    builder.Append( " " + Translator.GetString( "Saft_Report_Periods" ) );
                }
            }
            builder.AppendLine();
            builder.AppendLine();

            // Accountings
            builder.Append( Translator.GetString( "AccountingStatus" ) + ": " );
            if ( AccountDeltaList.Count == 0 ) {
                builder.Append( " " + Translator.GetString( "OK" ) );
            }
            else {
                if ( Environment.Country.Germany == Environment.GetCountryCode() ) {
                    builder.Append( " " + Translator.GetString( "GoBD_Report_Account" ) );
                }
                if ( Environment.Country.Germany != Environment.GetCountryCode() ) {
                    builder.Append( " " + Translator.GetString( "Saft_Report_Account" ) );
                }
                if ( !ScanCancelled ) {
                    builder.Append( " " + string.Format( Translator.GetString( "NumberOfRecordsReported" ), AccountDeltaList.Count, DataList.Count ) );
                }
                else {
                    builder.Append( " " + string.Format( Translator.GetString( "NumberOfRecordsReportedCancelled" ), AccountDeltaList.Count, DataList.Count ) );
                }
            }
            // When IsInsuranceHidden is true, a separate note and two extra blank lines follow the
            // accounting status.
            if ( MyAccounts.IsInsuranceHidden() ) {
                builder.AppendLine();
                builder.AppendLine();
                builder.Append( Translator.GetString( "GoBD_NoNhsPostings" ) );
            }
            builder.AppendLine();
            builder.AppendLine();

            // Revenue Balance
            builder.AppendFormat( "{0}: {1}", Translator.GetString( "RevenueBalanceGross" ), RevenueAmountReported.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) ) );
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendFormat( "{0}: {1}", Translator.GetString( "RevenueBalanceGrossStandardRated" ), RevenueAmountStandardRatedReported.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) ) );
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendFormat( "{0}: {1}", Translator.GetString( "RevenueBalanceGrossReducedRated" ), RevenueAmountReducedRatedReported.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) ) );
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendFormat( "{0}: {1}", Translator.GetString( "RevenueBalanceGrossZeroTaxRated" ), RevenueAmountZeroTaxRatedReported.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) ) );
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendFormat( "{0}: {1}", Translator.GetString( "RevenueBalanceGrossTaxExempt" ), RevenueAmountTaxExemptReported.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) ) );
            builder.AppendLine();
            builder.AppendLine();

            // Expense Balance
            builder.AppendFormat( "{0}: {1}", Translator.GetString( "ExpenseBalanceGross" ), ExpenseAmountReported.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) ) );
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendFormat( "{0}: {1}", Translator.GetString( "ExpenseBalanceGrossStandardRated" ), ExpenseAmountStandardRatedReported.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) ) );
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendFormat( "{0}: {1}", Translator.GetString( "ExpenseBalanceGrossReducedRated" ), ExpenseAmountReducedRatedReported.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) ) );
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendFormat( "{0}: {1}", Translator.GetString( "ExpenseBalanceGrossZeroTaxRated" ), ExpenseAmountZeroTaxRatedReported.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) ) );
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendFormat( "{0}: {1}", Translator.GetString( "ExpenseBalanceGrossTaxExempt" ), ExpenseAmountTaxExemptReported.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) ) );
            builder.AppendLine();
            builder.AppendLine();

            // Cash deficit
            builder.Append( Translator.GetString( "DeficitStatus" ) + ": " );
            // In the cash deficit section, the OK case also appends the NoCashDeficitDetected
            // text.
            if ( CashAccDeltaList.Count == 0 ) {
                builder.Append( " " + Translator.GetString( "OK" ) + " " + Translator.GetString( "NoCashDeficitDetected" ) );
            }
            else {
                if ( Environment.Country.Germany == Environment.GetCountryCode() ) {
                    builder.Append( " " + Translator.GetString( "GoBD_Report_CashAcc" ) );
                }
                if ( Environment.Country.Germany != Environment.GetCountryCode() ) {
                    builder.Append( " " + Translator.GetString( "Saft_Report_CashAcc" ) );
                }
                if ( !ScanCancelled ) {
                    builder.Append( " " + string.Format( Translator.GetString( "NumberOfBalancesReported" ), CashAccDeltaList.Count, DataList.Count ) );
                }
                else {
                    builder.Append( " " + string.Format( Translator.GetString( "NumberOfBalancesReportedCancelled" ), CashAccDeltaList.Count, DataList.Count ) );
                }
            }
            builder.AppendLine();
            builder.AppendLine();

            // print protocol
            if ( DefaultPrinter.IsChecked == true ) {
                PlainTextPrint.Print( builder.ToString(), "Tahoma", "DefaultPrintQueue", GetPackageName( "" ), 20, 20, 1.2, 1.2, "$textprint", "tmp", true );
            }
            else {
                PlainTextPrint.Print( builder.ToString(), "Tahoma", null, GetPackageName( "" ), 20, 20, 1.2, 1.2, "$textprint", "tmp", true );
            }
        }

        private void Click_Balance( object Sender, RoutedEventArgs e ) {
        }

        // Audit dialog
        private void Click_Audit( object sender, RoutedEventArgs e ) {
            // Opens AuditSettings modally, owned by this window and sharing the same configuration
            // and account objects. The dialog result is not used.
            AuditSettings dialog = new AuditSettings( this, EPoSConfig, MyAccounts );
            dialog.ShowDialog();
        }

        // Service dialog
        private void Click_Service( object Sender, RoutedEventArgs e ) {
            // ResetStandardControls runs only when a cash desk exists, and it runs before the
            // service dialog opens. CashDeskExists is evaluated again for the dialog's
            // constructor.
            if ( EPoSConfig.CashDeskExists() ) {
                ResetStandardControls();
            }
            ServiceDlg dialog = new ServiceDlg( this, EPoSConfig, MyAccounts, EPoSConfig.CashDeskExists() );
            // A true result disables the audit menu and ReoButton. LoadAuditArchive runs after
            // either result, so the archive display is refreshed even when the dialog is
            // cancelled.
            if ( (bool) dialog.ShowDialog() ) {
                AuditMenu.IsEnabled = false;
                ReoButton.IsEnabled = false;
            }
            LoadAuditArchive();
        }

        private void Click_Settings( object sender, RoutedEventArgs e ) {
            // The XML conversion finishes before the external program starts. The program path is
            // built by plain concatenation, so GetProgramDirectory must return a path that ends in
            // a directory separator.
            EposCfg.ConvertToXml();
            ProcessStartInfo startInfo = new ProcessStartInfo {
                Arguments = "-c -r",
                FileName = Environment.GetProgramDirectory() + "eposctrl.exe",
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            };
            // The process runs hidden and without a window. WaitForExit blocks the UI thread until
            // the process ends, and the using block releases the Process handle afterwards.
            using ( Process exeProcess = Process.Start( startInfo ) ) {
                exeProcess.WaitForExit();
                int result = exeProcess.ExitCode;
            }
        }

        /// <summary>
        /// Each column is toggled on its own rather than all being set visible. A collapsed column
        /// becomes visible, and any other state, including Hidden, becomes collapsed. A second
        /// click therefore returns the columns to their earlier layout.
        /// </summary>
        private void Click_ShowAll( object sender, RoutedEventArgs e ) {
            if ( ColPatientId.Visibility == Visibility.Collapsed ) {
                ColPatientId.Visibility = Visibility.Visible;
            }
            else {
                ColPatientId.Visibility = Visibility.Collapsed;
            }
            if ( ColPatientLastName.Visibility == Visibility.Collapsed ) {
                ColPatientLastName.Visibility = Visibility.Visible;
            }
            else {
                ColPatientLastName.Visibility = Visibility.Collapsed;
            }
            if ( ColPatientFirstName.Visibility == Visibility.Collapsed ) {
                ColPatientFirstName.Visibility = Visibility.Visible;
            }
            else {
                ColPatientFirstName.Visibility = Visibility.Collapsed;
            }
            if ( ColStoreId.Visibility == Visibility.Collapsed ) {
                ColStoreId.Visibility = Visibility.Visible;
            }
            else {
                ColStoreId.Visibility = Visibility.Collapsed;
            }
            if ( ColStore.Visibility == Visibility.Collapsed ) {
                ColStore.Visibility = Visibility.Visible;
            }
            else {
                ColStore.Visibility = Visibility.Collapsed;
            }
            if ( ColCashDeskId.Visibility == Visibility.Collapsed ) {
                ColCashDeskId.Visibility = Visibility.Visible;
            }
            else {
                ColCashDeskId.Visibility = Visibility.Collapsed;
            }
            if ( ColCashierId.Visibility == Visibility.Collapsed ) {
                ColCashierId.Visibility = Visibility.Visible;
            }
            else {
                ColCashierId.Visibility = Visibility.Collapsed;
            }
            if ( ColCashierLastName.Visibility == Visibility.Collapsed ) {
                ColCashierLastName.Visibility = Visibility.Visible;
            }
            else {
                ColCashierLastName.Visibility = Visibility.Collapsed;
            }
            if ( ColCashierFirstName.Visibility == Visibility.Collapsed ) {
                ColCashierFirstName.Visibility = Visibility.Visible;
            }
            else {
                ColCashierFirstName.Visibility = Visibility.Collapsed;
            }
            if ( ColStatus.Visibility == Visibility.Collapsed ) {
                ColStatus.Visibility = Visibility.Visible;
            }
            else {
                ColStatus.Visibility = Visibility.Collapsed;
            }
            if ( ColDebitAccountId.Visibility == Visibility.Collapsed ) {
                ColDebitAccountId.Visibility = Visibility.Visible;
            }
            else {
                ColDebitAccountId.Visibility = Visibility.Collapsed;
            }
            if ( ColCreditAccountId.Visibility == Visibility.Collapsed ) {
                ColCreditAccountId.Visibility = Visibility.Visible;
            }
            else {
                ColCreditAccountId.Visibility = Visibility.Collapsed;
            }
            // The serial number and counter columns are toggled only when the country code is
            // Austria. In other countries they keep whatever visibility they already had.
            if ( Environment.Country.Austria == Environment.GetCountryCode() ) {
                if ( ColSerialNo.Visibility == Visibility.Collapsed ) {
                    ColSerialNo.Visibility = Visibility.Visible;
                }
                else {
                    ColSerialNo.Visibility = Visibility.Collapsed;
                }
                if ( ColCounter.Visibility == Visibility.Collapsed ) {
                    ColCounter.Visibility = Visibility.Visible;
                }
                else {
                    ColCounter.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Adds one transaction to the revenue totals. For each balance object, StandardBalance or
        /// StandardBalanceByTax yields an amount; IsDebit then subtracts it and IsCredit adds it.
        /// If neither is true, the total is unchanged, and if both are true the two changes cancel.
        /// For example, a credit of 50 on a RevenueAmount of 100 gives 150. Only the overall total
        /// is shown in RevenueStatus; the four tax-rate totals are only stored.
        /// </summary>
        private void UpdateRevenue( Transaction FinancialTrans ) {
            // RevenueBalance
            decimal balance = RevenueBalance.StandardBalance( FinancialTrans );
            if ( RevenueBalance.IsDebit() ) {
                RevenueAmount -= balance;
            }
            if ( RevenueBalance.IsCredit() ) {
                RevenueAmount += balance;
            }
            RevenueStatus.Text = RevenueAmount.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) );
            // RevenueBalanceByTax Standard
            decimal revenueTaxAmountStandard = RevenueBalanceByStandardRated.StandardBalanceByTax( FinancialTrans );
            if ( RevenueBalanceByStandardRated.IsDebit() ) {
                RevenueAmountStandardRated -= revenueTaxAmountStandard;
            }
            if ( RevenueBalanceByStandardRated.IsCredit() ) {
                RevenueAmountStandardRated += revenueTaxAmountStandard;
            }
            // RevenueBalanceByTax Reduced
            decimal revenueTaxAmountReduced = RevenueBalanceByReducedRated.StandardBalanceByTax( FinancialTrans );
            if ( RevenueBalanceByReducedRated.IsDebit() ) {
                RevenueAmountReducedRated -= revenueTaxAmountReduced;
            }
            if ( RevenueBalanceByReducedRated.IsCredit() ) {
                RevenueAmountReducedRated += revenueTaxAmountReduced;
            }
            // RevenueBalanceByTax Zero
            decimal revenueTaxAmountZero = RevenueBalanceByZeroTaxRated.StandardBalanceByTax( FinancialTrans );
            if ( RevenueBalanceByZeroTaxRated.IsDebit() ) {
                RevenueAmountZeroTaxRated -= revenueTaxAmountZero;
            }
            if ( RevenueBalanceByZeroTaxRated.IsCredit() ) {
                RevenueAmountZeroTaxRated += revenueTaxAmountZero;
            }
            // RevenueBalanceByTax Exempt
            decimal revenueTaxAmountExempt = RevenueBalanceByTaxExempt.StandardBalanceByTax( FinancialTrans );
            if ( RevenueBalanceByTaxExempt.IsDebit() ) {
                RevenueAmountTaxExempt -= revenueTaxAmountExempt;
            }
            if ( RevenueBalanceByTaxExempt.IsCredit() ) {
                RevenueAmountTaxExempt += revenueTaxAmountExempt;
            }
        }

        /// <summary>
        /// Mirrors UpdateRevenue with the signs reversed: a debit raises an expense total and a
        /// credit lowers it. For example, a debit of 20 on an ExpenseAmount of 80 gives 100, which
        /// is written to ExpenseStatus.
        /// </summary>
        private void UpdateExpense( Transaction FinancialTrans ) {
            // ExpenseBalance
            decimal balance = ExpenseBalance.StandardBalance( FinancialTrans );
            if ( ExpenseBalance.IsDebit() ) {
                ExpenseAmount += balance;
            }
            if ( ExpenseBalance.IsCredit() ) {
                ExpenseAmount -= balance;
            }
            ExpenseStatus.Text = ExpenseAmount.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) );
            // ExpenseBalanceByTax Standard
            decimal expenseTaxAmountStandard = ExpenseBalanceByStandardRated.StandardBalanceByTax( FinancialTrans );
            if ( ExpenseBalanceByStandardRated.IsDebit() ) {
                ExpenseAmountStandardRated += expenseTaxAmountStandard;
            }
            if ( ExpenseBalanceByStandardRated.IsCredit() ) {
                ExpenseAmountStandardRated -= expenseTaxAmountStandard;
            }
            // ExpenseBalanceByTax Reduced
            decimal expenseTaxAmountReduced = ExpenseBalanceByReducedRated.StandardBalanceByTax( FinancialTrans );
            if ( ExpenseBalanceByReducedRated.IsDebit() ) {
                ExpenseAmountReducedRated += expenseTaxAmountReduced;
            }
            if ( ExpenseBalanceByReducedRated.IsCredit() ) {
                ExpenseAmountReducedRated -= expenseTaxAmountReduced;
            }
            // ExpenseBalanceByTax Zero
            decimal expenseTaxAmountZero = ExpenseBalanceByZeroTaxRated.StandardBalanceByTax( FinancialTrans );
            if ( ExpenseBalanceByZeroTaxRated.IsDebit() ) {
                ExpenseAmountZeroTaxRated += expenseTaxAmountZero;
            }
            if ( ExpenseBalanceByZeroTaxRated.IsCredit() ) {
                ExpenseAmountZeroTaxRated -= expenseTaxAmountZero;
            }
            // ExpenseBalanceByTax Exempt
            decimal expenseTaxAmountExempt = ExpenseBalanceByTaxExempt.StandardBalanceByTax( FinancialTrans );
            if ( ExpenseBalanceByTaxExempt.IsDebit() ) {
                ExpenseAmountTaxExempt += expenseTaxAmountExempt;
            }
            if ( ExpenseBalanceByTaxExempt.IsCredit() ) {
                ExpenseAmountTaxExempt -= expenseTaxAmountExempt;
            }
        }

        /// <summary>
        /// Same logic as the Transaction overload, fed from a DoubleEntry. ImportData calls this
        /// overload for each imported row that is not voided.
        /// </summary>
        private void UpdateRevenue( DoubleEntry Item ) {
            // RevenueBalance
            decimal balance = RevenueBalance.StandardBalance( Item );
            if ( RevenueBalance.IsDebit() ) {
                RevenueAmount -= balance;
            }
            if ( RevenueBalance.IsCredit() ) {
                RevenueAmount += balance;
            }
            RevenueStatus.Text = RevenueAmount.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) );
            // RevenueBalanceByTax Standard
            decimal revenueTaxAmountStandard = RevenueBalanceByStandardRated.StandardBalanceByTax( Item );
            if ( RevenueBalanceByStandardRated.IsDebit() ) {
                RevenueAmountStandardRated -= revenueTaxAmountStandard;
            }
            if ( RevenueBalanceByStandardRated.IsCredit() ) {
                RevenueAmountStandardRated += revenueTaxAmountStandard;
            }
            // RevenueBalanceByTax Reduced
            decimal revenueTaxAmountReduced = RevenueBalanceByReducedRated.StandardBalanceByTax( Item );
            if ( RevenueBalanceByReducedRated.IsDebit() ) {
                RevenueAmountReducedRated -= revenueTaxAmountReduced;
            }
            if ( RevenueBalanceByReducedRated.IsCredit() ) {
                RevenueAmountReducedRated += revenueTaxAmountReduced;
            }
            // RevenueBalanceByTax Zero
            decimal revenueTaxAmountZero = RevenueBalanceByZeroTaxRated.StandardBalanceByTax( Item );
            if ( RevenueBalanceByZeroTaxRated.IsDebit() ) {
                RevenueAmountZeroTaxRated -= revenueTaxAmountZero;
            }
            if ( RevenueBalanceByZeroTaxRated.IsCredit() ) {
                RevenueAmountZeroTaxRated += revenueTaxAmountZero;
            }
            // RevenueBalanceByTax Exempt
            decimal revenueTaxAmountExempt = RevenueBalanceByTaxExempt.StandardBalanceByTax( Item );
            if ( RevenueBalanceByTaxExempt.IsDebit() ) {
                RevenueAmountTaxExempt -= revenueTaxAmountExempt;
            }
            if ( RevenueBalanceByTaxExempt.IsCredit() ) {
                RevenueAmountTaxExempt += revenueTaxAmountExempt;
            }
        }

        /// <summary>
        /// Same as the Transaction overload of UpdateExpense, but fed from a DoubleEntry.
        /// ImportData calls it together with UpdateRevenue for each row that is not voided.
        /// </summary>
        private void UpdateExpense( DoubleEntry Item ) {
            // ExpenseBalance
            decimal balance = ExpenseBalance.StandardBalance( Item );
            if ( ExpenseBalance.IsDebit() ) {
                ExpenseAmount += balance;
            }
            if ( ExpenseBalance.IsCredit() ) {
                ExpenseAmount -= balance;
            }
            ExpenseStatus.Text = ExpenseAmount.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) );
            // ExpenseBalanceByTax Standard
            decimal expenseTaxAmountStandard = ExpenseBalanceByStandardRated.StandardBalanceByTax( Item );
            if ( ExpenseBalanceByStandardRated.IsDebit() ) {
                ExpenseAmountStandardRated += expenseTaxAmountStandard;
            }
            if ( ExpenseBalanceByStandardRated.IsCredit() ) {
                ExpenseAmountStandardRated -= expenseTaxAmountStandard;
            }
            // ExpenseBalanceByTax Reduced
            decimal expenseTaxAmountReduced = ExpenseBalanceByReducedRated.StandardBalanceByTax( Item );
            if ( ExpenseBalanceByReducedRated.IsDebit() ) {
                ExpenseAmountReducedRated += expenseTaxAmountReduced;
            }
            if ( ExpenseBalanceByReducedRated.IsCredit() ) {
                ExpenseAmountReducedRated -= expenseTaxAmountReduced;
            }
            // ExpenseBalanceByTax Zero
            decimal expenseTaxAmountZero = ExpenseBalanceByZeroTaxRated.StandardBalanceByTax( Item );
            if ( ExpenseBalanceByZeroTaxRated.IsDebit() ) {
                ExpenseAmountZeroTaxRated += expenseTaxAmountZero;
            }
            if ( ExpenseBalanceByZeroTaxRated.IsCredit() ) {
                ExpenseAmountZeroTaxRated -= expenseTaxAmountZero;
            }
            // ExpenseBalanceByTax Exempt
            decimal expenseTaxAmountExempt = ExpenseBalanceByTaxExempt.StandardBalanceByTax( Item );
            if ( ExpenseBalanceByTaxExempt.IsDebit() ) {
                ExpenseAmountTaxExempt += expenseTaxAmountExempt;
            }
            if ( ExpenseBalanceByTaxExempt.IsCredit() ) {
                ExpenseAmountTaxExempt -= expenseTaxAmountExempt;
            }
        }

        /// <summary>
        /// Restores only the two overall running totals, and their status texts, from the reported
        /// values. The running per-tax-rate totals keep their current values.
        /// </summary>
        private void ResetAmounts() {
            RevenueAmount = RevenueAmountReported;
            ExpenseAmount = ExpenseAmountReported;
            RevenueStatus.Text = RevenueAmount.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) );
            ExpenseStatus.Text = ExpenseAmount.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) );
        }

        /// <summary>
        /// Sets every running and reported amount to zero. Both status texts are formatted from
        /// RevenueAmount, which has just been zeroed, so each shows the zero amount in the window's
        /// culture.
        /// </summary>
        private void NullAmounts() {
            RevenueAmount = 0.0m;
            ExpenseAmount = 0.0m;
            RevenueStatus.Text = RevenueAmount.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) );
            ExpenseStatus.Text = RevenueAmount.ToString( "C2", CultureInfo.CreateSpecificCulture( Language.ToString() ) );
            RevenueAmountTaxExempt = 0.0m;
            RevenueAmountTaxExemptReported = 0.0m;
            RevenueAmountStandardRated = 0.0m;
            RevenueAmountStandardRatedReported = 0.0m;
            RevenueAmountReducedRated = 0.0m;
            RevenueAmountReducedRatedReported = 0.0m;
            RevenueAmountZeroTaxRated = 0.0m;
            RevenueAmountZeroTaxRatedReported = 0.0m;
            ExpenseAmountTaxExempt = 0.0m;
            ExpenseAmountTaxExemptReported = 0.0m;
            ExpenseAmountStandardRated = 0.0m;
            ExpenseAmountStandardRatedReported = 0.0m;
            ExpenseAmountReducedRated = 0.0m;
            ExpenseAmountReducedRatedReported = 0.0m;
            ExpenseAmountZeroTaxRated = 0.0m;
            ExpenseAmountZeroTaxRatedReported = 0.0m;
        }

        /// <summary>
        /// Expects State to be a string array with at least 32 fields in the fixed order read
        /// below. With any other type, the as-cast gives null and the first index throws. The
        /// numeric fields are parsed in the current culture, and any field that does not parse
        /// throws out of this method.
        /// </summary>
        private void ImportData( object State ) {
            string[] data = State as string[];
            // create new item
            AuditDataItem item = new AuditDataItem();
            // insert data into item
            item.PatientId = ulong.Parse( data[ 0 ] );
            item.PatientLastName = data[ 1 ];
            item.PatientFirstName = data[ 2 ];
            item.StoreId = int.Parse( data[ 3 ] );
            item.Store = data[ 4 ];
            item.CashDeskId = int.Parse( data[ 5 ] );
            item.CashDesk = data[ 6 ];
            item.CashierId = int.Parse( data[ 7 ] );
            item.CashierLastName = data[ 8 ];
            item.CashierFirstName = data[ 9 ];
            item.OrderId = data[ 10 ];
            item.Status = data[ 11 ];
            item.AccountingPeriod = ulong.Parse( data[ 12 ] );
            // An empty posting id field becomes 0 instead of failing to parse.
            item.PostingId = string.IsNullOrEmpty( data[ 13 ] ) ? 0 : ulong.Parse( data[ 13 ] );
            item.PostingIndex = int.Parse( data[ 14 ] );
            item.BalanceId = ulong.Parse( data[ 15 ] );
            // Date and time are read from fixed character positions, and the separators are never
            // checked. From field 16, characters 0–1 give the day, 3–4 the month and 6–9 the year
            // (a DD.MM.YYYY layout). From field 17, characters 0–1, 3–4 and 6–7 give hours,
            // minutes and seconds. Shorter strings throw, and impossible values make the DateTime
            // constructor throw.
            item.DateTimeStamp = new DateTime( int.Parse( data[ 16 ].Substring( 6, 4 ) ), int.Parse( data[ 16 ].Substring( 3, 2 ) ), int.Parse( data[ 16 ].Substring( 0, 2 ) ), int.Parse( data[ 17 ].Substring( 0, 2 ) ), int.Parse( data[ 17 ].Substring( 3, 2 ) ), int.Parse( data[ 17 ].Substring( 6, 2 ) ) );
            item.Account = data[ 18 ];
            item.AccountName = data[ 19 ];
            item.AccountSide = data[ 20 ];
            item.AccountType = data[ 21 ];
            item.AccountId = ulong.Parse( data[ 22 ] );
            item.ContraAccount = data[ 23 ];
            item.ContraAccountName = data[ 24 ];
            item.ContraAccountSide = data[ 25 ];
            item.ContraAccountType = data[ 26 ];
            item.ContraAccountId = ulong.Parse( data[ 27 ] );
            item.Amount = decimal.Parse( data[ 28 ] );
            item.Taxrate = data[ 29 ];
            item.Quantity = data[ 30 ];
            item.Memo = data[ 31 ];
            // finalize item
            item.StatusDescription = string.Empty;
            item.CheckDigit = 0;
            // Index is 1-based and reflects the item's position in DataList at the moment it is
            // added.
            item.Index = DataList.Count + 1;
            // create list of unique balance ids
            if ( ( item.BalanceId != 0 ) && !BalanceCounter.Contains( item.PostingId ) ) BalanceCounter.Add( item.PostingId );
            // check earliest date
            if ( item.DateTimeStamp < DateFrom ) {
                DateFrom = item.DateTimeStamp;
                this.DpDateFrom.SelectedDate = DateFrom;
            }
            // check latest date
            if ( item.DateTimeStamp > DateTo ) {
                DateTo = item.DateTimeStamp;
                this.DpDateTo.SelectedDate = DateTo;
            }
            // switch to correct cash desk
            CashDesk cashDesk = EPoSConfig.FindCashDeskById( item.CashDeskId, item.StoreId );
            if ( item.CashDeskId != 0 ) {
                CbCashDesks.SelectedItem = cashDesk;
            }
            // retrieve check digit for posting
            Transaction transFinancial = null;
            transFinancial = new Transaction();
            int storeId = cashDesk.StoreId;
            // The check digit is loaded only when the row has a balance, the posting is found for
            // that store, and Load(true) succeeds. In every other case it stays 0.
            if ( ( item.BalanceId != 0 ) && transFinancial.FindByTransactionNo( item.PostingId, storeId ) ) {
                if ( transFinancial.Load( true ) ) {
                    item.CheckDigit = transFinancial.GetCheckDigit();
                }
            }
            // add item to observablecollection
            DataList.Add( item );
            DoubleEntry financialEntry = new DoubleEntry();
            // Converts the amount to integer hundredths, truncating toward zero: 12.345 becomes
            // 1234 and -0.019 becomes -1. An amount beyond the int range makes the decimal-to-int
            // cast throw an OverflowException.
            financialEntry.Amount = (int) ( item.Amount * 100 );
            financialEntry.DebitAccount = item.AccountId;
            financialEntry.CreditAccount = item.ContraAccountId;
            // Voided rows stay in DataList but do not count toward the totals. The match is
            // against the translated word, so the status text must be in the translator's current
            // language.
            if ( item.Status != Translator.GetString( "Voided" ) ) {
                UpdateRevenue( financialEntry );
                UpdateExpense( financialEntry );
            }
            financialEntry.Dispose();
            // stop adding, if certain amount of items has been loaded or working memory is low
            if ( !StopAdding ) {
                double amount_of_list_items_to_be_shown = 0;
                // With both performance counters present, live readings are used. Without them,
                // MBytesAvailable is reduced by 20 per row and the private-bytes reading stays 0.
                // For example, starting at 1000 with MaxCache 500, the check fails after 25 rows,
                // since 500 > 500 is false.
                if ( Ram_Counter != null && PrivateByte != null ) {
                    MBytesAvailable = Ram_Counter.NextValue();
                    amount_of_list_items_to_be_shown = PrivateByte.NextValue();
                }
                else {
                    // decrease memory available
                    MBytesAvailable -= 20;
                }
                // The row is shown while fewer than 5 balance ids have been seen. After that, it
                // is shown only if available memory stays above MaxCache and the private-bytes
                // reading is below 256000000. When the check fails, StopAdding is set.
                if ( ( BalanceCounter.Count < 5 ) || ( ( MBytesAvailable > MaxCache ) && ( amount_of_list_items_to_be_shown < 256000000 ) ) ) {
                    try {
                        // Indexing DataList by DataView.Count adds the next row not yet shown,
                        // which is the new item while both lists have stayed in step. An exception
                        // is shown in a message box and not rethrown, so the import continues.
                        DataView.Add( DataList[ DataView.Count ] );
                    }
                    catch ( Exception e ) {
                        MessageBox.Show( e.Message );
                    }
                }
                else {
                    StopAdding = true;
                }
            }
        }
    }
}
