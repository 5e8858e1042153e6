/*
 * Runs a WPF dialog for a cash-desk export. The user picks a date range and cash desks, then
 * starts a background scan that fills a grouped grid of export items, and can then save them in a
 * second background job. Alternatively, the user reads an existing .zip package into a separate
 * import grid. The three BackgroundWorker resources (ScanJob, SaveJob, ReadJob) do their work
 * through the ExportCtrl passed in, and their completion handlers restore the cursor, progress
 * bar, date pickers and button states. The date pickers and the selected cash-desk index are
 * shared state: CheckPeriod decides whether Scan may be enabled, and the MinScan/MaxScan values
 * captured at scan start later drive row colouring. While a scan or save is running, Exit and
 * closing the window only request cancellation and keep the window open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Windows.Markup;
using System.IO;
using System.ComponentModel;

using System.Diagnostics;

using lorvoRa.wellatra;
using lorvoRa.wellatra.Finance;
using static lorvoRa.wellatra.Finance.Account;
using Password = lorvoRa.bradelor.Password;

using wellatra;

namespace lorvoRa.wellatra
{
   public partial class ExportDialog : System.Windows.Window
   {
      /// <summary>
      /// The workers are looked up by key from the window's resources in the constructor rather
      /// than created here, which is why the fields can be readonly.
      /// </summary>
      readonly System.ComponentModel.BackgroundWorker ScanJob;
      readonly System.ComponentModel.BackgroundWorker SaveJob;
      readonly System.ComponentModel.BackgroundWorker ReadJob;

      /// <summary>
      /// Row foreground brushes chosen in LoadingRow: red for blocked items, lime green for balance
      /// items inside the scanned range, blue for any item outside that range, black otherwise.
      /// </summary>
      System.Windows.Media.SolidColorBrush BalanceBrush = new System.Windows.Media.SolidColorBrush( Colors.LimeGreen );
      System.Windows.Media.SolidColorBrush FailureBrush = new System.Windows.Media.SolidColorBrush( Colors.Red );
      System.Windows.Media.SolidColorBrush DefaultBrush = new System.Windows.Media.SolidColorBrush( Colors.Black );
      System.Windows.Media.SolidColorBrush OutOfDateBrush = new System.Windows.Media.SolidColorBrush( Colors.Blue );


      System.Windows.Interop.WindowInteropHelper InteropHelper;
      /// <summary>
      /// Captured from SynchronizationContext.Current on the UI thread when Scan or Read is
      /// clicked, and handed out by GetSynchronizationContext; it stays null until one of those
      /// clicks.
      /// </summary>
      SynchronizationContext _uiSysnContext = null;

      /// <summary>
      /// Desk list from VirtualizeEposCfg. The progress handlers search it from index 1 and report
      /// Count - 1 as the total, so entry 0 is never counted as a desk in the progress text.
      /// </summary>
      List<CashDesk> CashDesks;
      /// <summary>
      /// Row index from dgCashDesks into MyExportCtrl.ExportCashDesks; it is 0 until the grid
      /// selection first changes, and SelectedCashDesk range-checks it before use.
      /// </summary>
      int _SelectedIndex;

      private ExportCtrl MyExportCtrl = null;
      private CollectionView cv;

      /// <summary>
      /// Becomes true only when Environment.IsRandD() holds; the date handlers then stop clearing
      /// the viewers on every date change.
      /// </summary>
      private Boolean UpdateNO = false;

      /// <summary>
      /// Fixed from the pickers when a scan starts, then read by the worker thread and by
      /// LoadingRow, so later picker edits change neither the running scan nor the row colours.
      /// </summary>
      DateTime MinScan;
      DateTime MaxScan;

      /// <summary>
      /// Groups the export grid by each item's CashDeskName property.
      /// </summary>
      PropertyGroupDescription BatchGroup;


      #region Constructor
      /// <summary>
      /// The window title shows the please-wait text until ExportDialog_Loaded queues
      /// LoadingCashDesksItems, which replaces it once the dispatcher reaches background priority.
      /// </summary>
      public ExportDialog( IntPtr hWnd, ExportCtrl ExportController )
      {
         this.Language = System.Windows.Markup.XmlLanguage.GetLanguage( Translator.rUICulture );

         MyExportCtrl = ExportController;
         this.InitializeComponent();

         if( Environment.IsRandD() )
         {
            UpdateNO = true;
         }

         this.Title = Translator.GetString( "ExportCheckConfig_PleaseWait" );

         InteropHelper = new System.Windows.Interop.WindowInteropHelper( this );
         InteropHelper.Owner = hWnd;

         CashDesks = MyExportCtrl.VirtualizeEposCfg();
         // The default range is the previous calendar month, but each bound is moved up to the
         // chart of accounts' export start date when that date is later.
         this.DpDateMin.SelectedDate = this.GetFirstDayOfPreviousMonth();
         this.DpDateMax.SelectedDate = this.GetLastDayOfPreviousMonth();

         this.ScanJob = this.FindResource( "ScanJob" ) as System.ComponentModel.BackgroundWorker;
         this.SaveJob = this.FindResource( "SaveJob" ) as System.ComponentModel.BackgroundWorker;
         this.ReadJob = this.FindResource( "ReadJob" ) as System.ComponentModel.BackgroundWorker;

         // DgExport binds to the default view of the exported data rather than to the list itself,
         // so the filters set in Click_Scan and Click_DisplayErr and the grouping apply directly
         // to the grid.
         cv = System.Windows.Data.CollectionViewSource.GetDefaultView( MyExportCtrl.ExportedData() ) as CollectionView;

         BatchGroup = new PropertyGroupDescription( "CashDeskName" );
         cv.GroupDescriptions.Add( BatchGroup );

         DgExport.ItemsSource = cv;
         DgImport.ItemsSource = MyExportCtrl.ImportedData();
         dgCashDesks.ItemsSource = MyExportCtrl.ExportCashDesks;

         BalanceButton.IsEnabled = false;

         // With 1 to 19 desks, SelectAllCashDesks is called for the store of the first entry; with
         // none or 20 and more, nothing is preselected.
         if( MyExportCtrl.ExportCashDesks.Count > 0 && MyExportCtrl.ExportCashDesks.Count < 20 )
         {
            MyExportCtrl.SelectAllCashDesks( true, MyExportCtrl.ExportCashDesks[ 0 ].CashDesk.StoreId );
         }

      }


      /// <summary>
      /// Filter used while DisplayErr is checked. It keeps items whose store, desk and period
      /// MyExportCtrl.Contains reports, and it expects every item in the view to be an
      /// ExportDataItem.
      /// </summary>
      private bool IsBlocked ( object Obj )
      {
         ExportDataItem Item = Obj as ExportDataItem;

         return MyExportCtrl.Contains( Item.StoreId, Item.CashDeskId, Item.Period );
      }


      /// <summary>
      /// Default filter, set at every scan start: only items that are balance items or blocked stay
      /// visible in DgExport.
      /// </summary>
      private bool IsBalance ( object Obj )
      {
         ExportDataItem Item = Obj as ExportDataItem;

         return (Item.IsBalance () || Item.IsBlocked() );
      }

      #endregion
      #region WindowEvents

      private void ExportDialog_Loaded( object Sender, RoutedEventArgs e )
      {
         // Queued at Background priority, so the title changes only after the dispatcher has
         // finished the higher-priority loading and layout work.
         this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Background, new LoadData( this.LoadingCashDesksItems ) );
      }

      #endregion WindowEvents

      #region HelperMethods

      private int SelectedCashDeskIndex()
      {
         return _SelectedIndex;
      }

      /// <summary>
      /// Returns null when _SelectedIndex falls outside ExportCashDesks, for example -1 when the
      /// grid selection is cleared.
      /// </summary>
      private CashDesk SelectedCashDesk()
      {
         if( this.SelectedCashDeskIndex() < 0 || this.SelectedCashDeskIndex() >= MyExportCtrl.ExportCashDesks.Count ) return null;

         return MyExportCtrl.ExportCashDesks[ this.SelectedCashDeskIndex() ].CashDesk;
      }

      /// <summary>
      /// Returns -1 without a selected desk; otherwise it returns the entry's
      /// OriginalCashDeskIndex, which is the index DatevDlg receives.
      /// </summary>
      private int SelectedOriginalCashDeskIndex()
      {
         if( this.SelectedCashDesk() == null ) return -1;

         return MyExportCtrl.ExportCashDesks[ this.SelectedCashDeskIndex() ].OriginalCashDeskIndex;
      }

      private void LoadingCashDesksItems()
      {
         this.Title = Translator.GetString( "CashDeskExport" );
      }


      /// <summary>
      /// Both pickers need a date. Without an import profile and with a selected desk, a range
      /// starting in a fiscal calendar year must end in that same year; the user sees a message box
      /// about this unless AutoMode is on. Then min must not exceed max, min must lie before today
      /// (before tomorrow under IsRandD), and max must not be before the export start date. For
      /// example, a range starting today is refused normally but accepted under IsRandD.
      /// </summary>
      private bool CheckPeriod()
      {
         if( this.DpDateMin.SelectedDate == null || this.DpDateMax.SelectedDate == null ) return false;

         if( MyExportCtrl.GetImportProfile() == null && this.SelectedCashDesk() != null )
         {
            if( MyExportCtrl.IsFiscalCalendarYear( this.SelectedCashDesk(), this.DpDateMin.SelectedDate.Value ) )
            {
               if( this.DpDateMin.SelectedDate.Value.Year != this.DpDateMax.SelectedDate.Value.Year )
               {
                  if( MyExportCtrl.AutoMode ) return false;
                  System.Windows.MessageBox.Show( Translator.GetString( "DatevWrongPeriod" ), Translator.GetString( "Export" ), MessageBoxButton.OK, MessageBoxImage.Exclamation );
                  return false;
               }
            }
         }



         DateTime ChartOfAccountStartDate = MyExportCtrl.GetChartOfAccounts().GetExportStartDate( Interface.DATEV );
         DateTime AllowedMax = System.DateTime.Today;

         if( Environment.IsRandD() )
         {
            AllowedMax = System.DateTime.Today.AddDays( 1 );
         }
         else AllowedMax = System.DateTime.Today;

         // Both SelectedDate values are non-null here because of the first check, so these
         // nullable comparisons compare real dates.
         if( this.DpDateMin.SelectedDate > this.DpDateMax.SelectedDate || this.DpDateMin.SelectedDate >= AllowedMax ||this.DpDateMax.SelectedDate < ChartOfAccountStartDate)
         {
            return false;
         }
         return true;
      }


      /// <summary>
      /// In month 1 the previous month is month 12 of the prior year, so day 1 of December is built
      /// explicitly. Otherwise it is day 1 of Month - 1. A later export start date wins over either
      /// value.
      /// </summary>
      private DateTime GetFirstDayOfPreviousMonth()
      {
         DateTime ChartOfAccountStartDate = MyExportCtrl.GetChartOfAccounts().GetExportStartDate( Interface.DATEV );

         if( System.DateTime.Today.Month == 1 )
         {
            if( ChartOfAccountStartDate < new DateTime( System.DateTime.Today.Year - 1, 12, 1 ) )
            {
               return new DateTime( System.DateTime.Today.Year - 1, 12, 1 );
            }
            return ChartOfAccountStartDate;
         }
         else
         {
            if( ChartOfAccountStartDate < new DateTime( System.DateTime.Today.Year, System.DateTime.Today.Month - 1, 1 ) )
            {
               return new DateTime( System.DateTime.Today.Year, System.DateTime.Today.Month - 1, 1 );
            }
            return ChartOfAccountStartDate;
         }
      }


      /// <summary>
      /// The last day comes from DaysInMonth. In month 3 of a leap year, for example, it is day 29
      /// of month 2. A later export start date is returned instead.
      /// </summary>
      private DateTime GetLastDayOfPreviousMonth()
      {
         DateTime ChartOfAccountStartDate = MyExportCtrl.GetChartOfAccounts().GetExportStartDate( Interface.DATEV );

         if( System.DateTime.Today.Month == 1 )
         {
            if( ChartOfAccountStartDate < new DateTime( System.DateTime.Today.Year - 1, 12, 31 ) )
            {
               return new DateTime( System.DateTime.Today.Year - 1, 12, 31 );
            }
            return ChartOfAccountStartDate;
         }
         else
         {
            DateTime DaysInMonth = new DateTime( System.DateTime.Today.Year, System.DateTime.Today.Month - 1, System.DateTime.DaysInMonth( System.DateTime.Today.Year, System.DateTime.Today.Month - 1 ) );

            if( ChartOfAccountStartDate < DaysInMonth )
            {
               return DaysInMonth;
            }
            return ChartOfAccountStartDate;
         }
      }


      /// <summary>
      /// Rebuilds the GlobalExportPreferences text from scratch for the selected desk: consultant
      /// id, client id, first day of the fiscal year for the start picker, export start date and
      /// last export range, each showing "(NotAvailable)" when empty. It then sets up the
      /// export-path link and can disable Scan. It does nothing when no desk is selected.
      /// </summary>
      public void UpdatePrefencesAsString( bool DoExpand = false, Boolean ToggleBatchMode = false )
      {
         if( this.SelectedCashDesk() == null )
         {
            return;
         }

         string ConsultantId = MyExportCtrl.GetConsultantId( this.SelectedCashDesk() );
         string ClientId = MyExportCtrl.GetClientId( this.SelectedCashDesk() );

         string sFirstDayOfFiscalYear = String.Empty;

         if( this.DpDateMin != null )
         {
            if( this.DpDateMin.SelectedDate != null )
            {
               sFirstDayOfFiscalYear = MyExportCtrl.GetFiscalYear( this.SelectedCashDesk(), ( DateTime ) this.DpDateMin.SelectedDate );
            }
         }

         DateTime StartDate = MyExportCtrl.GetChartOfAccounts().GetExportStartDate( Interface.DATEV );

         this.GlobalExportPreferences.Inlines.Clear();

         this.GlobalExportPreferences.Inlines.Add( new Bold( new Run( Translator.GetString( "ConsultantId" ) + ": " ) ) );

         if( string.IsNullOrEmpty( ConsultantId ) )
         {
            this.GlobalExportPreferences.Inlines.Add( new Run( "(" + Translator.GetString( "NotAvailable" ) + ") " ) );
         }
         else this.GlobalExportPreferences.Inlines.Add( new Run( ConsultantId + " " ) );



         this.GlobalExportPreferences.Inlines.Add( new Bold( new Run( Translator.GetString( "ClientId" ) + ": " ) ) );

         if( string.IsNullOrEmpty( ClientId ) )
         {
            this.GlobalExportPreferences.Inlines.Add( new Run( "(" + Translator.GetString( "NotAvailable" ) + ") " ) );
         }
         else this.GlobalExportPreferences.Inlines.Add( new Run( ClientId + " " ) );




         this.GlobalExportPreferences.Inlines.Add( new Bold( new Run( Translator.GetString( "FirstDayOfFiscalYear" ) + ": " ) ) );
         if( string.IsNullOrEmpty( sFirstDayOfFiscalYear ) )
         {
            this.GlobalExportPreferences.Inlines.Add( new Run( "(" + Translator.GetString( "NotAvailable" ) + ") " ) );
         }
         else this.GlobalExportPreferences.Inlines.Add( new Run( sFirstDayOfFiscalYear + " " ) );




         this.GlobalExportPreferences.Inlines.Add( new Bold( new Run( Translator.GetString( "StartDate" ) + ": " ) ) );
         this.GlobalExportPreferences.Inlines.Add( new Run( StartDate.ToLongDateString() + " " ) );





         // Appends its text after the start date and relies on the null check at the top, because
         // it dereferences SelectedCashDesk().
         this.UpdateLastExportRange();




         // An empty export path counts as valid and means the working directory. An existing path
         // gives a blue, enabled link, and a missing one gives a red, disabled link with a "does
         // not exist" note.
         if( string.IsNullOrEmpty( MyExportCtrl.GetChartOfAccounts().GetExportPath( Interface.DATEV, false ) ) || Directory.Exists( MyExportCtrl.GetChartOfAccounts().GetExportPath( Interface.DATEV, false ) ) )
         {
            this.LinkToExportPath.Foreground = new SolidColorBrush( Colors.Blue );
            this.LinkToExportPath.IsEnabled = true;

            if( string.IsNullOrEmpty( MyExportCtrl.GetChartOfAccounts().GetExportPath( Interface.DATEV, false ) ) )
            {
               this.TextToExportPath.Text = Translator.GetString( "ExportPath" ) + ": " + Translator.GetString( "ExportToWorkingDirectory" );
            }
            if( !string.IsNullOrEmpty( MyExportCtrl.GetChartOfAccounts().GetExportPath( Interface.DATEV, false ) ) )
            {
               this.TextToExportPath.Text = Translator.GetString( "ExportPath" ) + ": " + MyExportCtrl.GetChartOfAccounts().GetExportPath( Interface.DATEV, false );
            }
         }
         else
         {
            this.LinkToExportPath.Foreground = new SolidColorBrush( Colors.Red );
            this.LinkToExportPath.IsEnabled = false;
            this.TextToExportPath.Text = Translator.GetString( "ExportPath" ) + ": " + MyExportCtrl.GetChartOfAccounts().GetExportPath( Interface.DATEV, false ) + " (" + Translator.GetString( "PathDoesNotExist" ) + ")";
         }


         if( DoExpand )
         {
            this.Preferences.IsExpanded = true;
         }

         // This only ever disables Scan and expands Preferences. Scan is enabled again elsewhere,
         // by the date handlers, by ResetState or by the completion handlers.
         if( ( !string.IsNullOrEmpty( MyExportCtrl.GetChartOfAccounts().GetExportPath( Interface.DATEV, false ) ) && !Directory.Exists( MyExportCtrl.GetChartOfAccounts().GetExportPath( Interface.DATEV, false ) ) ) || !CheckPeriod() )
         {
            this.ScanButton.IsEnabled = false;
            Preferences.IsExpanded = true;
         }
      }

      /// <summary>
      /// Appends to the inlines already present, so it must run after the Clear in
      /// UpdatePrefencesAsString, and only with a selected desk.
      /// </summary>
      private void UpdateLastExportRange()
      {
         this.GlobalExportPreferences.Inlines.Add( new Bold( new Run( Translator.GetString( "LastExportRange" ) + ": " ) ) );
         ExportRange LastExport = MyExportCtrl.GetChartOfAccounts().GetLastExport( this.SelectedCashDesk().StoreId, this.SelectedCashDesk().Id, Interface.DATEV );

         if( LastExport == null )
         {
            this.GlobalExportPreferences.Inlines.Add( new Run( "(" + Translator.GetString( "NotAvailable" ) + ") " ) );
            return;
         }

         this.GlobalExportPreferences.Inlines.Add( new Run( LastExport.StatusMin.ToShortDateString() ) );
         this.GlobalExportPreferences.Inlines.Add( new Run( " " ) );
         this.GlobalExportPreferences.Inlines.Add( new Run( Translator.GetString( "DateTo" ) ) );
         this.GlobalExportPreferences.Inlines.Add( new Run( " " ) );
         this.GlobalExportPreferences.Inlines.Add( new Run( LastExport.StatusMax.ToShortDateString() ) );
         this.GlobalExportPreferences.Inlines.Add( new Run( " " ) );
         // An export range whose status is Test is marked with "(Test)" after its dates.
         if( LastExport.StatusId == Finance.ExportRange.ExportStatus.Test )
         {
            this.GlobalExportPreferences.Inlines.Add( new Run( "(" ) );
            this.GlobalExportPreferences.Inlines.Add( new Run( Translator.GetString( "Test" ) ) );
            this.GlobalExportPreferences.Inlines.Add( new Run( ")" ) );
            this.GlobalExportPreferences.Inlines.Add( new Run( " " ) );

         }
      }


      /// <summary>
      /// Proposes the range after the last export. It starts the day after StatusMax and ends at
      /// the end of that month, or yesterday when the month end has not passed yet. Without a last
      /// export it falls back to the previous month.
      /// </summary>
      private void UpdateNextExportRange()
      {
         Environment.Mailslot.Information( "Export DLG UpdateNextExportRange" );

         ExportRange LastExport = MyExportCtrl.GetChartOfAccounts().GetLastExport( this.SelectedCashDesk().StoreId, this.SelectedCashDesk().Id, Interface.DATEV );
         if( LastExport == null )
         {
            this.DpDateMin.SelectedDate = this.GetFirstDayOfPreviousMonth();
            this.DpDateMax.SelectedDate = this.GetLastDayOfPreviousMonth();
            return;
         }

         DateTime NextMinDate = LastExport.StatusMax.AddDays( 1 );
         this.DpDateMin.SelectedDate = NextMinDate;

         DateTime NextMaxDate = System.DateTime.Today;


         // A start in December gets an end of January 31 of the next year, spanning two months,
         // and is capped at yesterday if that date is not yet in the past.
         if( NextMinDate.Month == 12 )
         {
            NextMaxDate = new DateTime( NextMinDate.Year + 1, 1, 31 );
            if( NextMaxDate >= System.DateTime.Today )
            {
               NextMaxDate = System.DateTime.Today.AddDays( -1 );
            }
         }
         else
         {
            NextMaxDate = new DateTime( NextMinDate.Year, NextMinDate.Month, System.DateTime.DaysInMonth( NextMinDate.Year, NextMinDate.Month ) );
            if( NextMaxDate >= System.DateTime.Today )
            {
               // The cap to yesterday is applied only when the new start lies before the month
               // end.
               if( this.DpDateMin.SelectedDate < NextMaxDate )
               {
                  NextMaxDate = System.DateTime.Today.AddDays( -1 );
               }
            }
         }

         this.DpDateMax.SelectedDate = NextMaxDate;
      }
      #endregion

      #region SaveExportThread


      /// <summary>
      /// Returns null until Scan or Read has been clicked once.
      /// </summary>
      public System.Threading.SynchronizationContext GetSynchronizationContext()
      {
         return _uiSysnContext;
      }

      /// <summary>
      /// Only the date pickers are toggled here; the buttons are switched separately by each
      /// caller.
      /// </summary>
      private void DisableHeaderCtrls()
      {
         this.DpDateMin.IsEnabled = false;
         this.DpDateMax.IsEnabled = false;
      }

      private void EnableHeaderCtrls()
      {
         this.DpDateMin.IsEnabled = true;
         this.DpDateMax.IsEnabled = true;
      }

      #endregion


      #region Event_Click

      private void Click_Help( object Sender, RoutedEventArgs e )
      {
         string FileName = Environment.GetGlobalDataDirectory() + "HDB\\\\" + "iprohelp.chm";
         System.Windows.Forms.Help.ShowHelp( null, FileName, "coka_datev-export_2017.html " );
      }


      /// <summary>
      /// While a scan or save runs, the first click only requests cancellation and leaves the
      /// dialog open; a click after the job ends closes it with DialogResult false. ReadJob is not
      /// checked.
      /// </summary>
      private void Click_Exit( object Sender, RoutedEventArgs e )
      {
         if( this.ScanJob.IsBusy )
         {
            this.ScanJob.CancelAsync();
            return;
         }
         if( this.SaveJob.IsBusy )
         {
            this.SaveJob.CancelAsync();
            return;
         }
         this.DialogResult = false;
      }

      private void Click_Scan( object Sender, RoutedEventArgs e )
      {
         _uiSysnContext = SynchronizationContext.Current;

         if( !this.ScanJob.IsBusy )
         {
            // Previous ranges and both data lists are cleared before the worker starts, so the
            // grid fills only with this scan's results.
            MyExportCtrl.ClearRanges();

            this.DgExport.Visibility = Visibility.Visible;
            this.DgImport.Visibility = Visibility.Hidden;

            this.DisableHeaderCtrls();

            // .Value needs both pickers to hold a date, which CheckPeriod, the condition for
            // enabling Scan, demands.
            this.MinScan = this.DpDateMin.SelectedDate.Value;
            this.MaxScan = this.DpDateMax.SelectedDate.Value;

            // If CheckSettings rejects the range, only the pickers are re-enabled; the buttons
            // keep their state.
            if( !MyExportCtrl.CheckSettings( this.MinScan, this.MaxScan ) )
            {
               this.EnableHeaderCtrls();
               return;
            }

            this.Cursor = Cursors.AppStarting;
            this.ScanButton.IsEnabled = false;
            this.SaveButton.IsEnabled = false;
            this.ReadButton.IsEnabled = false;
            this.PrefButton.IsEnabled = false;

            MyExportCtrl.ImportedData().Clear();
            MyExportCtrl.ExportedData().Clear();

            // The export view is reset to the balance/blocked filter, and DisplayErr is unchecked
            // and locked until the scan result shows errors.
            cv.Filter = new System.Predicate<object>( this.IsBalance );

            this.DisplayErr.IsChecked = false;
            this.DisplayErr.IsEnabled = false;

            this.Testmode.IsEnabled = true;

            this.SaveButton.Focus();

            // The worker reads MinScan, MaxScan and ExportCashDesks on its own thread, so these
            // must be set before this call.
            this.ScanJob.RunWorkerAsync();
         }
      }

      private void Click_Save( object Sender, RoutedEventArgs e )
      {
         if( !this.SaveJob.IsBusy )
         {
            // Blocked items need the export-lock password through LockDlg; cancelling that dialog
            // returns with nothing changed.
            if( MyExportCtrl.IsBlocked() )
            {
               LockDlg Dlg = new LockDlg( this, Password.GetExportLock() );
               if( !( bool ) Dlg.ShowDialog() ) return;
            }

            this.DisableHeaderCtrls();

            this.Cursor = Cursors.AppStarting;
            this.ScanButton.IsEnabled = false;
            this.SaveButton.IsEnabled = false;
            this.ReadButton.IsEnabled = false;
            this.PrefButton.IsEnabled = false;

            this.DisplayErr.IsChecked = false;
            this.DisplayErr.IsEnabled = false;

            // The save handler re-enables the pickers and buttons and refreshes the preferences
            // text.
            this.SaveJob.RunWorkerAsync();
         }
      }

      /// <summary>
      /// Offers EXTF_*.zip files, suggesting a name built from the DatevSearchFormatFileName format
      /// with the desk's store and id, starting in the archive directory. It returns silently when
      /// no desk is selected.
      /// </summary>
      private void Click_Read( object Sender, RoutedEventArgs e )
      {
         _uiSysnContext = SynchronizationContext.Current;

         if( this.SelectedCashDesk() == null )
         {
            return;
         }

         OpenFileDialog Dlg = null;

         Dlg = new OpenFileDialog();
         Dlg.DefaultExt = ".zip";
         Dlg.Filter = "(.zip)| EXTF_*.zip";
         string FileName = string.Format( Translator.GetString( "DatevSearchFormatFileName" ), SelectedCashDesk().StoreId, SelectedCashDesk().Id );

         Dlg.FileName = FileName + ".zip";
         Dlg.InitialDirectory = MyExportCtrl.GetArchiveDirectory();

         Nullable<bool> ThisResult = Dlg.ShowDialog( this );

         if( ThisResult == true && Dlg.FileName != "" )
         {
            // Clears both viewers and switches to the import grid before ReadPackage fills it.
            this.ClearData();

            this.DisableHeaderCtrls();
            this.DgExport.Visibility = Visibility.Hidden;
            this.DgImport.Visibility = Visibility.Visible;

            // When the package cannot be read, every button except Exit stays disabled and the
            // pickers stay locked until another action re-enables them.
            if( !MyExportCtrl.ReadPackage( Dlg.FileName, this.SelectedCashDesk().StoreId, this.SelectedCashDesk().Id ) )
            {
               this.ScanButton.IsEnabled = false;
               this.SaveButton.IsEnabled = false;
               this.ReadButton.IsEnabled = false;
               this.PrefButton.IsEnabled = false;

               this.DisplayErr.IsChecked = false;
               this.DisplayErr.IsEnabled = false;

               this.ExitButton.Focus();

               System.Windows.MessageBox.Show( Translator.GetString( "ImportFailed" ), Translator.GetString( "Import" ), MessageBoxButton.OK, MessageBoxImage.Exclamation );
               return;
            }

            // The pickers end up showing the package's StatusMin to StatusMax, or stay empty when
            // the package has no import profile.
            this.DpDateMin.SelectedDate = null;
            this.DpDateMax.SelectedDate = null;

            if( MyExportCtrl.GetImportProfile() != null )
            {
               this.DpDateMin.SelectedDate = MyExportCtrl.GetImportProfile().StatusMin;
               this.DpDateMax.SelectedDate = MyExportCtrl.GetImportProfile().StatusMax;
            }

            this.ScanButton.IsEnabled = false;
            this.SaveButton.IsEnabled = false;
            this.ReadButton.IsEnabled = false;
            this.PrefButton.IsEnabled = false;

            this.DisplayErr.IsChecked = false;
            this.DisplayErr.IsEnabled = false;

            // All buttons stay off until ReadJob_RunWorkerCompleted re-enables them.
            this.ReadJob.RunWorkerAsync();
         }
      }


      private void Click_Pref( object sender, RoutedEventArgs e )
      {
         // Receives -1 as the index when no desk is selected.
         DatevDlg Dlg = new DatevDlg( this, MyExportCtrl, this.SelectedOriginalCashDeskIndex() );
         // Only a confirmed dialog refreshes the preferences text, expanding the panel, and
         // rebuilds the cash-desk list.
         if( true == Dlg.ShowDialog() )
         {
            this.UpdatePrefencesAsString( true );
            MyExportCtrl.UpdateExportCashDesks(); // ReferenceData per CashDesk changed
         }
      }


      private void Click_Balance( object sender, RoutedEventArgs e )
      {
         BalanceDlg Dlg = new BalanceDlg( this );
         Dlg.ShowDialog();
      }


      /// <summary>
      /// As with Exit, a running scan or save only gets a cancellation request and the close is
      /// refused; the user must close again after the job stops.
      /// </summary>
      private void ExportDialog_Closing( object sender, CancelEventArgs e )
      {
         if( this.ScanJob.IsBusy )
         {
            this.ScanJob.CancelAsync();
            e.Cancel = true;
            return;
         }

         if( this.SaveJob.IsBusy )
         {
            this.SaveJob.CancelAsync();
            e.Cancel = true;
            return;
         }
      }

      private void ClearData()
      {
         MyExportCtrl.ClearExportViewer();
         MyExportCtrl.ClearImportViewer();
      }



      /// <summary>
      /// Precedence: blocked rows are red. Balance rows are green when inside MinScan to MaxScan,
      /// otherwise blue. Other rows are blue when out of range, otherwise black. The lower bound
      /// compares full timestamps, the upper one only dates, so any time on MaxScan's day counts as
      /// inside: with MaxScan on day D, a timestamp of 23:59 on day D is still in range.
      /// </summary>
      private void LoadingRow( object sender, DataGridRowEventArgs e )
      {
         ExportDataItem Item = e.Row.DataContext as ExportDataItem;

         if( Item.IsBlocked() )
         {
            e.Row.Foreground = this.FailureBrush;
            return;
         }

         if( Item.IsBalance() )
         {
            if( Item.TimeStamp < this.MinScan || Item.TimeStamp.Date > this.MaxScan.Date )
            {
               e.Row.Foreground = this.OutOfDateBrush;
               return;
            }

            e.Row.Foreground = this.BalanceBrush;
            return;
         }
         if( Item.TimeStamp < this.MinScan || Item.TimeStamp.Date > this.MaxScan.Date )
         {
            e.Row.Foreground = this.OutOfDateBrush;
            return;
         }
         e.Row.Foreground = this.DefaultBrush;
      }

      private void UnloadingRow( object sender, DataGridRowEventArgs e )
      {
      }


      /// <summary>
      /// Row details open only for a selected item that has a non-empty ExportStatusDescription.
      /// </summary>
      private void RowSelectionChanged( object Sender, SelectionChangedEventArgs e )
      {
         if( this.DgExport == null || this.DgExport.SelectedItem == null ) return;

         if( !string.IsNullOrEmpty( ( this.DgExport.SelectedItem as ExportDataItem ).ExportStatusDescription ) )
         {
            this.DgExport.RowDetailsVisibilityMode = System.Windows.Controls.DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
            return;
         }

         this.DgExport.RowDetailsVisibilityMode = System.Windows.Controls.DataGridRowDetailsVisibilityMode.Collapsed;
      }

      /// <summary>
      /// The clearing is queued through the dispatcher, so it runs after this handler returns.
      /// Under UpdateNO the data survives date changes. Scan follows CheckPeriod in both cases.
      /// </summary>
      private void DateMin_SelectionChanged( object sender, SelectionChangedEventArgs e )
      {
         if( ! UpdateNO )
         {
            Action DoClearData = new Action( () => this.ClearData() );
            this.Dispatcher.BeginInvoke( DoClearData );
         }

         ScanButton.IsEnabled = this.CheckPeriod();
      }

      private void DateMax_SelectionChanged( object sender, SelectionChangedEventArgs e )
      {
         if( ! UpdateNO )
         {
            Action DoClearData = new Action( () => this.ClearData() );
            this.Dispatcher.BeginInvoke( DoClearData );
         }

         this.ScanButton.IsEnabled = this.CheckPeriod();
      }

      /// <summary>
      /// Drops all scanned or imported data, both the lists now and the viewers through a queued
      /// ClearData, and returns to the export grid. Scan is enabled without consulting CheckPeriod,
      /// while Save and DisplayErr are disabled.
      /// </summary>
      private void ResetState()
      {
         Action DoClearData = new Action( () => this.ClearData() );
         this.Dispatcher.BeginInvoke( DoClearData );

         this.ScanButton.IsEnabled = true;

         MyExportCtrl.ExportedData().Clear();
         MyExportCtrl.ImportedData().Clear();

         this.DgExport.Visibility = Visibility.Visible;
         this.DgImport.Visibility = Visibility.Hidden;

         this.DpDateMin.IsEnabled = true;
         this.DpDateMax.IsEnabled = true;

         this.DisplayErr.IsEnabled = false;
         this.DisplayErr.IsChecked = false;

         this.SaveButton.IsEnabled = false;
      }

      private void UpdateCashDesk_Selection()
      {
         UpdatePrefencesAsString( false );

      }

      #endregion Event_Click



      #region Event_new_BackgroundWorkers

      /// <summary>
      /// Runs on the worker thread. The first selected desk that fails CheckScanProfile makes it
      /// return normally, without an error and without setting Cancel. A false result from Scan
      /// marks the run as cancelled. Exceptions reach the completion handler as e.Error.
      /// </summary>
      private void ScanJob_DoWork( object Sender, DoWorkEventArgs e )
      {
         for( int i = 0; i < MyExportCtrl.ExportCashDesks.Count; i++ )
         {
            if( !MyExportCtrl.ExportCashDesks[ i ].Selected ) continue;

            if( !MyExportCtrl.CheckScanProfile( this.MinScan, this.MaxScan, MyExportCtrl.ExportCashDesks[ i ].CashDesk ) ) return;
         }

         if( !MyExportCtrl.Scan( this.ScanJob ) )
         {
            e.Cancel = true;
         }
      }

      private void SaveJob_DoWork( object Sender, DoWorkEventArgs e )
      {
         MyExportCtrl.SaveAsDatev( this.SaveJob );
      }

      private void ReadJob_DoWork( object Sender, DoWorkEventArgs e )
      {
         MyExportCtrl.ReadAsDatev( this.ReadJob );
      }


      /// <summary>
      /// Resets progress and cursor first. On error or cancellation, Scan, Read and Pref come back
      /// and Save stays off. On success, Scan stays off and Save is enabled only when the result is
      /// non-empty and unblocked.
      /// </summary>
      private void ScanJob_RunWorkerCompleted( object Sender, RunWorkerCompletedEventArgs e )
      {
         this.Cursor = Cursors.Arrow;
         this.ProgressOuterText.Text = "";
         this.ProgressInnerText.Text = "";
         this.Progress.Value = 0;

         this.EnableHeaderCtrls();

         this.ScanButton.IsEnabled = false;

         if( e.Error != null || e.Cancelled )
         {
            if( e.Error != null && !MyExportCtrl.AutoMode )
            {
               System.Windows.MessageBox.Show( e.Error.Message, Translator.GetString( "Export" ), MessageBoxButton.OK, MessageBoxImage.Error );
            }
            this.ScanButton.IsEnabled = true;
            this.SaveButton.IsEnabled = false;
            this.ReadButton.IsEnabled = true;
            this.PrefButton.IsEnabled = true;
            this.ExitButton.Focus();
            return;
         }

         // With an empty result, ExportIsEmpty is shown. With a blocked result, ExportIsWrong is
         // shown and Save is allowed only outside AutoMode and when an export lock exists, so
         // Click_Save will ask for the password. Message boxes are suppressed in AutoMode.
         if( !MyExportCtrl.IsEmpty() && !MyExportCtrl.IsBlocked() )
         {
            this.SaveButton.IsEnabled = true;
            this.ReadButton.IsEnabled = true;
            this.PrefButton.IsEnabled = true;

            this.SaveButton.Focus();
         }
         else
         {
            if( MyExportCtrl.IsEmpty() )
            {
               if( !MyExportCtrl.AutoMode )
               {
                  System.Windows.MessageBox.Show( Translator.GetString( "ExportIsEmpty" ), Translator.GetString( "Export" ), MessageBoxButton.OK, MessageBoxImage.Information );
               }
               this.ScanButton.IsEnabled = false;
               this.SaveButton.IsEnabled = false;
            }
            if( MyExportCtrl.IsBlocked() )
            {
               if( !MyExportCtrl.AutoMode )
               {
                  System.Windows.MessageBox.Show( Translator.GetString( "ExportIsWrong" ), Translator.GetString( "Export" ), MessageBoxButton.OK, MessageBoxImage.Exclamation );
               }
               this.ScanButton.IsEnabled = false;
               this.SaveButton.IsEnabled = false;

               if( !this.MyExportCtrl.AutoMode && Password.ExportLockExists() ) this.SaveButton.IsEnabled = true;
            }
            this.ReadButton.IsEnabled = true;
            this.PrefButton.IsEnabled = true;

            this.ExitButton.Focus();
         }

         // Warns about the first item dated outside the range, reported through FirstOutOfDate,
         // whatever the path above.
         if( this.MyExportCtrl.FirstOutOfDate != null )
         {
            if( !this.MyExportCtrl.AutoMode )
            {
               System.Windows.MessageBox.Show( string.Format( Translator.GetString( "ExportOutOfRange" ), this.MyExportCtrl.FirstOutOfDate.Value ), Translator.GetString( "Export" ), MessageBoxButton.OK, MessageBoxImage.Exclamation );
            }
         }

         if( MyExportCtrl.ErrorExist() )
         {
            this.DisplayErr.IsChecked = false;
            this.DisplayErr.IsEnabled = true;
         }
         else
         {
            this.DisplayErr.IsChecked = false;
            this.DisplayErr.IsEnabled = false;
         }

         // Moves the view's current item to the first blocked item and scrolls it into view, so
         // the problem row is visible.
         if ( MyExportCtrl.IsBlocked ())
         {
            ExportDataItem theItem = MyExportCtrl.FirstBlockedItem ();
            cv.MoveCurrentTo ( theItem );
            DgExport.ScrollIntoView ( theItem );
         }
      }


      /// <summary>
      /// Refreshes the preferences text, because the last export range may have changed, and
      /// re-enables the controls. ExportCompleted is shown only without error, without
      /// cancellation, outside AutoMode and with a non-empty result.
      /// </summary>
      private void SaveJob_RunWorkerCompleted( object Sender, RunWorkerCompletedEventArgs e )
      {
         this.Cursor = Cursors.Arrow;
         this.ProgressOuterText.Text = "";
         this.ProgressInnerText.Text = "";
         this.Progress.Value = 0;
         this.Progress.IsIndeterminate = false;

         this.UpdatePrefencesAsString( true );

         this.LinkToExportPath.IsEnabled = true;

         this.EnableHeaderCtrls();

         this.ScanButton.IsEnabled = true;
         this.SaveButton.IsEnabled = false;
         this.ReadButton.IsEnabled = true;
         this.PrefButton.IsEnabled = true;

         this.ReadButton.Focus();

         if( e.Error != null )
         {
            if( !MyExportCtrl.AutoMode )
            {
               System.Windows.MessageBox.Show( e.Error.Message, Translator.GetString( "Export" ), MessageBoxButton.OK, MessageBoxImage.Error );
            }
         }
         else if( !e.Cancelled && !MyExportCtrl.AutoMode && !MyExportCtrl.IsEmpty() )
         {
            System.Windows.MessageBox.Show( Translator.GetString( "ExportCompleted" ), Translator.GetString( "Export" ), MessageBoxButton.OK, MessageBoxImage.Information );
         }
      }


      /// <summary>
      /// Only restores the buttons; the pickers keep the disabled state Click_Read left them in.
      /// </summary>
      private void ReadJob_RunWorkerCompleted( object Sender, RunWorkerCompletedEventArgs e )
      {
         this.ScanButton.IsEnabled = true;
         this.SaveButton.IsEnabled = false;
         this.ReadButton.IsEnabled = true;
         this.PrefButton.IsEnabled = true;
      }

      #endregion Event_BackgroundWorkers

      #region Event_Progress

      private void ScanJob_ProgressChanged( object Sender, ProgressChangedEventArgs e )
      {
         this.Progress.Value = e.ProgressPercentage;

         // A negative percentage switches the bar to indeterminate, and any other value switches
         // it back.
         if( e.ProgressPercentage < 0 ) this.Progress.IsIndeterminate = true;
         if( e.ProgressPercentage >= 0 ) this.Progress.IsIndeterminate = false;

         if( e.UserState == null ) return;

         CashDesk cash = e.UserState as CashDesk;
         if( cash == null ) return;

         // Looks up the reported desk by Id and StoreId, starting at index 1. With 5 entries and a
         // match at index 3, RecordProgress receives 3 and 4. Without a match, the outer text
         // keeps its previous value.
         for( int i = 1; i < this.CashDesks.Count; i++ )
         {
            if( this.CashDesks[ i ].Id != cash.Id ) continue;
            if( this.CashDesks[ i ].StoreId != cash.StoreId ) continue;
            this.ProgressOuterText.Text = String.Format( Translator.GetString( "RecordProgress" ), i, this.CashDesks.Count - 1 );
            break;
         }
         this.ProgressInnerText.Text = cash.DisplayName;
      }

      private void SaveJob_ProgressChanged( object Sender, ProgressChangedEventArgs e )
      {
         this.Progress.Value = e.ProgressPercentage;

         if( e.ProgressPercentage < 0 ) this.Progress.IsIndeterminate = true;
         if( e.ProgressPercentage >= 0 ) this.Progress.IsIndeterminate = false;

         if( e.UserState == null ) return;

         // Unlike the scan handler, it expects any non-null UserState to be a CashDesk and has no
         // second null check.
         CashDesk cash = e.UserState as CashDesk;

         for( int i = 1; i < this.CashDesks.Count; i++ )
         {
            if( this.CashDesks[ i ].Id != cash.Id ) continue;
            if( this.CashDesks[ i ].StoreId != cash.StoreId ) continue;
            this.ProgressOuterText.Text = String.Format( Translator.GetString( "RecordProgress" ), i, this.CashDesks.Count - 1 );
            break;
         }
         this.ProgressInnerText.Text = cash.DisplayName;
      }

      private void ReadJob_ProgressChanged( object Sender, ProgressChangedEventArgs e )
      {

      }

      #endregion Event_Progress



      #region Event_Navigate

      /// <summary>
      /// Opens the export path in Explorer, or the program directory when the path is empty.
      /// WaitForExit blocks the UI thread until that Explorer process ends.
      /// </summary>
      private void Click_LinkToExportPath( object sender, System.Windows.Navigation.RequestNavigateEventArgs e )
      {
         ProcessStartInfo StartInfo = new ProcessStartInfo();
         string MyExportPath = MyExportCtrl.GetChartOfAccounts().GetExportPath( Interface.DATEV, false );

         if( string.IsNullOrEmpty( MyExportPath ) ) MyExportPath = Environment.GetProgramDirectory();

         StartInfo.Arguments = MyExportPath;
         StartInfo.FileName = "explorer.exe";

         StartInfo.WindowStyle = ProcessWindowStyle.Normal;
         StartInfo.CreateNoWindow = true;


         using( Process proc = Process.Start( StartInfo ) )
            proc.WaitForExit();
      }

      #endregion

      #region Click

      /// <summary>
      /// Swaps the export view between the blocked-item filter and the default balance/blocked
      /// filter; the view re-filters when the Filter property is assigned.
      /// </summary>
      private void Click_DisplayErr( object sender, RoutedEventArgs e )
      {
         if( this.DisplayErr.IsChecked == true )
         {
            cv.Filter = new System.Predicate<object>( this.IsBlocked );
         }
         else
         {
            cv.Filter = new System.Predicate<object>( this.IsBalance );
         }
      }

      /// <summary>
      /// A cleared selection stores -1, which makes SelectedCashDesk null and turns the preferences
      /// refresh into a no-op.
      /// </summary>
      private void DgCashDesks_SelectionChanged( object sender, SelectionChangedEventArgs e )
      {
         this._SelectedIndex = this.dgCashDesks.SelectedIndex;
         this.UpdateCashDesk_Selection();
      }

      /// <summary>
      /// Changing test mode discards any scanned data through ResetState, so the range must be
      /// scanned again.
      /// </summary>
      private void Click_Testmode( object sender, RoutedEventArgs e )
      {
         MyExportCtrl.Testmode = this.Testmode.IsChecked == true ? true : false;
         this.ResetState();
      }


      /// <summary>
      /// Resets first, then applies the header checkbox state to every desk through the
      /// single-argument SelectAllCashDesks.
      /// </summary>
      private void Click_HeaderCheckbox( object Sender, RoutedEventArgs e )
      {
         this.ResetState();
         CheckBox CBox = Sender as CheckBox;

         MyExportCtrl.SelectAllCashDesks( CBox.IsChecked == true ? true : false );
      }


      /// <summary>
      /// Checking a row calls SelectAllCashDesks for that row's store; unchecking only resets the
      /// scanned state here.
      /// </summary>
      private void Click_ExportCD( object sender, RoutedEventArgs e )
      {
         this.ResetState();

         CheckBox CBox = sender as CheckBox;
         ExportCtrl.ExportCashDesk ECD = CBox.DataContext as ExportCtrl.ExportCashDesk;

         if( CBox.IsChecked == true )
         {
            MyExportCtrl.SelectAllCashDesks( true, ECD.CashDesk.StoreId );
         }
      }


      #endregion

      #region Delegate
      /// <summary>
      /// Signature of LoadingCashDesksItems, which ExportDialog_Loaded queues with
      /// Dispatcher.BeginInvoke.
      /// </summary>
      private delegate void LoadData();
      #endregion
   }

}
