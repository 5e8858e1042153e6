/*
 * Collects the postings of the selected cash desks for a date period, turns their double entries
 * into semicolon-separated booking lines, writes them into the export path and into a zip in the
 * archive, and reads such zips back for display. The calls must come in the order Automation uses.
 * CheckSettings fixes ScanMin/ScanMax and empties Profiles and FirstPostingIds. CheckScanProfile
 * then fills both for each desk, Scan fills Exported, Ranges and Errors, and SaveAsDatev reads all
 * of these per desk. ReadPackage fills PackageLines for ReadAsDatev. Changes to the two observable
 * collections go through OnUiThread, which uses the context that Show sets up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;

using lorvoRa.wellatra.Finance;
using static lorvoRa.wellatra.Finance.Account;

using wellatra;

namespace lorvoRa.wellatra
{
   /// <summary>
   /// DATEV export of the cash desks' postings: the controller that the cash register opens through
   /// ExportCtrlService and that ExportDialog and DatevDlg work with. Scan collects the postings of the
   /// selected cash desks and period, SaveAsDatev writes them as DATEV booking files (EXTF 700, Buchungsstapel 7)
   /// into the export path and a package into the archive, ReadPackage / ReadAsDatev read such a package back.
   /// </summary>
   public class ExportCtrl
   {
      /// <summary>
      /// Wraps one cash desk with a selection flag for binding. Every set of Selected raises
      /// PropertyChanged, even when the value does not change. OriginalCashDeskIndex is the desk's
      /// position in the list that VirtualizeEposCfg returned.
      /// </summary>
      public class ExportCashDesk : INotifyPropertyChanged
      {
         bool _Selected;
         public CashDesk CashDesk { get; set; }
         public int OriginalCashDeskIndex { get; set; }
         public bool Selected
         {
            get { return _Selected; }
            set { _Selected = value; PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "Selected" ) ); }
         }
         public event PropertyChangedEventHandler PropertyChanged;
      }

      /// <summary>One line of a DATEV booking file (116 fields, as ImportDataItem reads them)</summary>
      internal sealed class Booking
      {
         /// <summary>
         /// Signed amount: the sign picks "S" or "H" and only the magnitude is written. For
         /// example, -12345 cents is written as 123,45 with "H".
         /// </summary>
         public long Cents;
         public string Account, ContraAccount, Receipt = "", Memo = "", CostCentre1 = "", CostCentre2 = "", Customer = "", SepaRef = "";
         public DateTime Date;

         /// <summary>
         /// Quotes a field and strips any double quotes inside it, so the value cannot end the
         /// quoted field early. Null becomes an empty quoted field.
         /// </summary>
         static string Text( string Value ) => "\"" + ( Value ?? "" ).Replace( "\"", "" ) + "\"";

         public string Format( string DecimalSymbol, bool Locked )
         {
            // Starts all 116 fields empty, so every field that is not set below stays empty
            // between two separators.
            string[] Fields = Enumerable.Repeat( "", 116 ).ToArray();
            long Amount = Math.Abs( Cents );
            // Whole units, the decimal symbol, then two-digit cents. For example, Amount 5 gives
            // "0" + "," + "05" = "0,05".
            Fields[ 0 ] = ( Amount / 100 ).ToString( CultureInfo.InvariantCulture ) + DecimalSymbol + ( Amount % 100 ).ToString( "D2" );
            Fields[ 1 ] = Text( Cents < 0 ? "H" : "S" );
            Fields[ 6 ] = Account;
            Fields[ 7 ] = ContraAccount;
            // Only day and month are written. The year comes from the period dates in the file's
            // header.
            Fields[ 9 ] = Date.ToString( "ddMM" );
            // The receipt is cut to 36 characters, the memo to 60 and the customer to 210, before
            // quoting.
            Fields[ 10 ] = Text( Receipt.Length > 36 ? Receipt.Substring( 0, 36 ) : Receipt );
            Fields[ 13 ] = Text( Memo.Length > 60 ? Memo.Substring( 0, 60 ) : Memo );
            // Field 14 is the Postensperre column in ColumnNames and is always "0".
            Fields[ 14 ] = "0";
            Fields[ 36 ] = Text( CostCentre1 );
            Fields[ 37 ] = Text( CostCentre2 );
            // With an empty customer, fields 47 and 48 (the first Zusatzinformation pair) stay
            // empty. Otherwise field 47 carries the label and field 48 the name.
            if( Customer.Length > 0 )
            {
               Fields[ 47 ] = Text( "Kunde" );
               Fields[ 48 ] = Text( Customer.Length > 210 ? Customer.Substring( 0, 210 ) : Customer );
            }
            Fields[ 104 ] = Text( SepaRef );
            // Field 113 is the Festschreibung column. It matches the lock flag that Header writes
            // for the same file.
            Fields[ 113 ] = Locked ? "1" : "0";
            return string.Join( ";", Fields );
         }
      }

      /// <summary>
      /// Header row of 116 names: 20 fixed, 8 Beleginfo pairs (16), 11 fixed, 20 Zusatzinformation
      /// pairs (40) and 29 fixed. A name's position is the field index Booking.Format fills, for
      /// example 36 and 37 for KOST1/KOST2, 104 for SEPA-Mandatsreferenz and 113 for
      /// Festschreibung.
      /// </summary>
      static readonly string[] ColumnNames = new[] {
         "Umsatz (ohne Soll/Haben-Kz)", "Soll/Haben-Kennzeichen", "WKZ Umsatz", "Kurs", "Basis-Umsatz", "WKZ Basis-Umsatz", "Konto",
         "Gegenkonto (ohne BU-Schlüssel)", "BU-Schlüssel", "Belegdatum", "Belegfeld 1", "Belegfeld 2", "Skonto", "Buchungstext",
         "Postensperre", "Diverse Adressnummer", "Geschäftspartnerbank", "Sachverhalt", "Zinssperre", "Beleglink" }
         .Concat( Enumerable.Range( 1, 8 ).SelectMany( i => new[] { "Beleginfo - Art " + i, "Beleginfo - Inhalt " + i } ) )
         .Concat( new[] { "KOST1 - Kostenstelle", "KOST2 - Kostenstelle", "Kost-Menge", "EU-Land u. UStID", "EU-Steuersatz",
            "Abw. Versteuerungsart", "Sachverhalt L+L", "Funktionsergänzung L+L", "BU 49 Hauptfunktionstyp", "BU 49 Hauptfunktionsnummer",
            "BU 49 Funktionsergänzung" } )
         .Concat( Enumerable.Range( 1, 20 ).SelectMany( i => new[] { "Zusatzinformation - Art " + i, "Zusatzinformation- Inhalt " + i } ) )
         .Concat( new[] { "Stück", "Gewicht", "Zahlweise", "Forderungsart", "Veranlagungsjahr", "Zugeordnete Fälligkeit", "Skontotyp",
            "Auftragsnummer", "Buchungstyp", "USt-Schlüssel (Anzahlungen)", "EU-Land (Anzahlungen)", "Sachverhalt L+L (Anzahlungen)",
            "EU-Steuersatz (Anzahlungen)", "Erlöskonto (Anzahlungen)", "Herkunft-Kz", "Buchungs GUID", "KOST-Datum", "SEPA-Mandatsreferenz",
            "Skontosperre", "Gesellschaftername", "Beteiligtennummer", "Identifikationsnummer", "Zeichnernummer", "Postensperre bis",
            "Bezeichnung SoBil-Sachverhalt", "Kennzeichen SoBil-Buchung", "Festschreibung", "Leistungsdatum", "Datum Zuord. Steuerperiode" } )
         .ToArray();

      /// <summary>
      /// Code page 1252 is used both to write packages and to read them back in ReadPackage, so
      /// non-ASCII characters survive the round trip.
      /// </summary>
      static readonly Encoding Ansi = Encoding.GetEncoding( 1252 );

      readonly IntPtr hWnd;
      readonly int EmployeeId;
      ChartOfAccounts Accounts;
      /// <summary>
      /// Set only by Show. In Automation it stays null, so OnUiThread runs each change directly on
      /// the calling thread.
      /// </summary>
      Func<SynchronizationContext> UiContext;

      readonly ObservableCollection<ExportDataItem> Exported = new ObservableCollection<ExportDataItem>();
      readonly ObservableCollection<ImportDataItem> Imported = new ObservableCollection<ImportDataItem>();

      // per cash desk (store, desk): the range found by the scan and the status CheckScanProfile gave it
      readonly Dictionary<Tuple<int, int>, ExportRange> Ranges = new Dictionary<Tuple<int, int>, ExportRange>();
      /// <summary>
      /// Filled by CheckScanProfile. SaveAsDatev reads it to decide the lock flag and the status
      /// recorded for the range. A desk missing here counts as a test export.
      /// </summary>
      readonly Dictionary<Tuple<int, int>, ExportRange.ExportStatus> Profiles = new Dictionary<Tuple<int, int>, ExportRange.ExportStatus>();
      // per cash desk: the first posting id that the last export has not taken yet
      readonly Dictionary<Tuple<int, int>, ulong> FirstPostingIds = new Dictionary<Tuple<int, int>, ulong>();
      // accounting periods (store, desk, period) whose postings cannot be exported as they are
      readonly HashSet<Tuple<int, int, ulong>> Errors = new HashSet<Tuple<int, int, ulong>>();

      /// <summary>
      /// Replaced by every ReadPackage call. ReadAsDatev turns each line into an imported item.
      /// </summary>
      List<string> PackageLines = new List<string>();
      ExportRange ImportProfile;
      /// <summary>
      /// Date parts of the period, set by CheckSettings. Scan uses them as its bounds and as the
      /// range's status dates, so CheckSettings must run before Scan.
      /// </summary>
      DateTime ScanMin, ScanMax;

      /// <summary>
      /// When true, Refuse shows no message box and only returns false.
      /// </summary>
      public bool AutoMode;
      public bool Testmode;
      /// <summary>
      /// Earliest date after ScanMax of a posting that Scan took because its accounting period had
      /// no balance yet. ClearRanges resets it to null.
      /// </summary>
      public DateTime? FirstOutOfDate;
      public readonly List<ExportCashDesk> ExportCashDesks = new List<ExportCashDesk>();

      public ExportCtrl( IntPtr hWnd, int EmployeeId, bool woDialog )
      {
         this.hWnd = hWnd;
         this.EmployeeId = EmployeeId;
         AutoMode = woDialog;
         // The list is empty at this point, so no cash desk starts selected.
         UpdateExportCashDesks();
      }

      public void Show()
      {
         ExportDialog Dialog = new ExportDialog( hWnd, this );
         // Assigned before ShowDialog blocks, so work reported from a worker while the dialog is
         // open is marshalled to the dialog's thread.
         UiContext = Dialog.GetSynchronizationContext;
         Dialog.ShowDialog();
      }

      /// <summary>
      /// Scans and saves the previous month for all cash desks without the dialog; mode 0 is a real export,
      /// any other mode a test export. Returns the number of postings exported, or -1 if nothing could be exported.
      /// </summary>
      public int Automation( int mode )
      {
         AutoMode = true;
         Testmode = mode != 0;
         // First day of this month minus one day. For example, on 15 March, Max is the last day of
         // February and Min is 1 February. On the 1st of a month the result is the same.
         DateTime Max = DateTime.Today.AddDays( 1 - DateTime.Today.Day ).AddDays( -1 );
         DateTime Min = Max.AddDays( 1 - Max.Day );

         ClearRanges();
         ClearExportViewer();
         SelectAllCashDesks( true );
         // Any failed check, including a cash desk with an undefined profile, returns -1 before
         // anything is scanned.
         if( !CheckSettings( Min, Max ) ) return -1;
         foreach( ExportCashDesk Desk in ExportCashDesks )
         {
            if( !CheckScanProfile( Min, Max, Desk.CashDesk ) ) return -1;
         }
         // This worker is never started. Scan and SaveAsDatev are called with it directly on this
         // thread, and it is used only for progress reports and cancellation checks.
         BackgroundWorker Worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
         if( !Scan( Worker ) || IsBlocked() ) return -1;
         if( IsEmpty() ) return 0;
         // The count leaves out balance items, so it is the number of postings, not the number of
         // rows scanned.
         return SaveAsDatev( Worker ) ? Exported.Count( i => !i.IsBalance() ) : -1;
      }

      #region Queries of the dialogs

      public ChartOfAccounts GetChartOfAccounts()
      {
         // Created on first use and kept for the controller's lifetime.
         if( Accounts == null ) Accounts = new ChartOfAccounts();
         return Accounts;
      }

      public List<CashDesk> VirtualizeEposCfg( bool WithCollectiveItem = true, int ShortNameMaxLength = 22 )
      {
         return new EposCfg().GetCashDesksVirtualization( WithCollectiveItem, ShortNameMaxLength );
      }

      public void UpdateExportCashDesks()
      {
         // Selection is carried over by matching store and desk id. Desks that are new, or were
         // unselected before, start unselected. The index refers to the new list.
         List<CashDesk> CashDesks = VirtualizeEposCfg( false );
         List<ExportCashDesk> Previous = ExportCashDesks.ToList();
         ExportCashDesks.Clear();
         for( int i = 0; i < CashDesks.Count; i++ )
         {
            ExportCashDesks.Add( new ExportCashDesk
            {
               CashDesk = CashDesks[ i ],
               OriginalCashDeskIndex = i,
               Selected = Previous.Any( p => p.Selected && p.CashDesk.StoreId == CashDesks[ i ].StoreId && p.CashDesk.Id == CashDesks[ i ].Id )
            } );
         }
      }

      /// <summary>Selects (or clears) all cash desks, or those of one store, whose postings go into one client's export</summary>
      public void SelectAllCashDesks( bool Select, int StoreId = -1 )
      {
         foreach( ExportCashDesk Desk in ExportCashDesks )
         {
            // With a store given, desks of other stores are cleared, not left as they were. For
            // example, SelectAllCashDesks(true, 2) selects the desks of store 2 and unselects all
            // others.
            Desk.Selected = ( StoreId < 0 || Desk.CashDesk.StoreId == StoreId ) && Select;
         }
      }

      public ObservableCollection<ExportDataItem> ExportedData() => Exported;
      public ObservableCollection<ImportDataItem> ImportedData() => Imported;
      public ExportRange GetImportProfile() => ImportProfile;

      public string GetConsultantId( CashDesk Desk ) => GetChartOfAccounts().GetExportConsultantId( Desk.StoreId, Desk.Id, Interface.DATEV );
      public string GetClientId( CashDesk Desk ) => GetChartOfAccounts().GetExportClientId( Desk.StoreId, Desk.Id, Interface.DATEV );

      public string GetFiscalYear( CashDesk Desk, DateTime Date )
      {
         return GetChartOfAccounts().GetFirstDayOfFiscalYear( Desk.StoreId, Desk.Id, Interface.DATEV, Date ).ToShortDateString();
      }

      public bool IsFiscalCalendarYear( CashDesk Desk, DateTime Date )
      {
         DateTime First = GetChartOfAccounts().GetFirstDayOfFiscalYear( Desk.StoreId, Desk.Id, Interface.DATEV, Date );
         return First.Month == 1 && First.Day == 1;
      }

      /// <summary>
      /// The archive folder is the application's archive directory plus "DATEV\". SaveAsDatev
      /// creates it before writing.
      /// </summary>
      public string GetArchiveDirectory() => Environment.GetArchiveDirectory() + @"DATEV\";

      /// <summary>
      /// True for an accounting period that Scan put into Errors: it holds a blocked item or an
      /// out-of-date balance.
      /// </summary>
      public bool Contains( int StoreId, int CashDeskId, ulong Period ) => Errors.Contains( Tuple.Create( StoreId, CashDeskId, Period ) );
      public bool IsEmpty() => Exported.Count == 0;
      public bool IsBlocked() => Exported.Any( i => i.IsBlocked() );
      public bool ErrorExist() => Errors.Count > 0;
      public ExportDataItem FirstBlockedItem() => Exported.FirstOrDefault( i => i.IsBlocked() );

      /// <summary>
      /// Leaves Exported as it is. ClearExportViewer clears both.
      /// </summary>
      public void ClearRanges()
      {
         Ranges.Clear();
         Errors.Clear();
         FirstOutOfDate = null;
      }

      public void ClearExportViewer()
      {
         Exported.Clear();
         ClearRanges();
      }

      public void ClearImportViewer()
      {
         Imported.Clear();
         ImportProfile = null;
      }

      #endregion

      #region Scan

      /// <summary>The selected cash desks need a consultant and a client id, and the export path must exist</summary>
      public bool CheckSettings( DateTime Min, DateTime Max )
      {
         ScanMin = Min.Date;
         ScanMax = Max.Date;
         // Empties the per-desk profiles, so CheckScanProfile has to run again for each desk
         // before Scan and SaveAsDatev.
         Profiles.Clear();
         FirstPostingIds.Clear();
         string Path = GetChartOfAccounts().GetExportPath( Interface.DATEV, false );
         // An empty export path passes this check. Only a path that is set but missing is refused.
         // Checks run in order: path, then consultant and client id per selected desk, then at
         // least one selection.
         if( !string.IsNullOrEmpty( Path ) && !Directory.Exists( Path ) ) return Refuse( "PathDoesNotExist" );
         foreach( ExportCashDesk Desk in ExportCashDesks.Where( d => d.Selected ) )
         {
            if( string.IsNullOrEmpty( GetConsultantId( Desk.CashDesk ) ) ) return Refuse( "DatevConsultantNumberMandatory" );
            if( string.IsNullOrEmpty( GetClientId( Desk.CashDesk ) ) ) return Refuse( "DatevClientNumberMandatory" );
         }
         // Refuse always returns false, so this is false, with its message, when no desk is
         // selected.
         return ExportCashDesks.Any( d => d.Selected ) || Refuse( "DatevInvalidPreferences" );
      }

      bool Refuse( string Key )
      {
         if( !AutoMode ) ShowMessage( Translator.GetString( Key ) );
         return false;
      }

      void ShowMessage( string Text )
      {
         System.Windows.MessageBox.Show( Text, Translator.GetString( "Export" ), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation );
      }

      /// <summary>
      /// Whether the period follows the cash desk's last export (a real export, which starts after the last posting
      /// exported) or not (a test export)
      /// </summary>
      public bool CheckScanProfile( DateTime Min, DateTime Max, CashDesk Desk )
      {
         DateTime? SyncMin = null;
         ExportRange.ExportStatus Status = GetChartOfAccounts().CheckExportProfile( Desk.StoreId, Desk.Id, Min.Date, Max.Date, -1, ref SyncMin, Interface.DATEV );
         // An undefined status stops the caller. Automation then returns -1.
         if( Status == ExportRange.ExportStatus.Undefined ) return false;
         ExportRange Last = GetChartOfAccounts().GetLastExport( Desk.StoreId, Desk.Id, Interface.DATEV );
         Profiles[ Tuple.Create( Desk.StoreId, Desk.Id ) ] = Status;
         // For an OK profile with a last export, scanning starts one past its last posting id (for
         // example, 4711 gives 4712). Otherwise it is 0.
         FirstPostingIds[ Tuple.Create( Desk.StoreId, Desk.Id ) ] = Status == ExportRange.ExportStatus.OK && Last != null ? Last.MaxPostingId + 1 : 0;
         return true;
      }

      /// <summary>
      /// Collects the postings of the selected cash desks in the period. Each accounting period must end with a
      /// verified final balance; a balance after the period brings the rest of its accounting period in (out of date).
      /// </summary>
      public bool Scan( BackgroundWorker Worker )
      {
         List<ExportCashDesk> Selected = ExportCashDesks.Where( d => d.Selected ).ToList();
         for( int n = 0; n < Selected.Count; n++ )
         {
            CashDesk Desk = Selected[ n ].CashDesk;
            // Percent done before each desk. For example, with 4 desks the reports are 0, 25, 50
            // and 75, then 100 after the loop.
            Worker.ReportProgress( 100 * n / Selected.Count, Desk );

            ExportRange Range = new ExportRange { StoreId = Desk.StoreId, CashDeskId = Desk.Id, StatusMin = ScanMin, StatusMax = ScanMax, EmployeeId = EmployeeId };
            List<ExportDataItem> Items = new List<ExportDataItem>();
            HashSet<ulong> OpenPeriods = new HashSet<ulong>();
            ulong FirstPostingId;
            // A desk with no profile keeps the default 0.
            FirstPostingIds.TryGetValue( Tuple.Create( Desk.StoreId, Desk.Id ), out FirstPostingId );
            Transaction Posting = new Transaction();
            for( bool Found = Posting.NavigateExportStart( Desk.StoreId, ScanMin, FirstPostingId ); Found; Found = Posting.NavigateExportNext( Desk.StoreId ) )
            {
               if( Worker.CancellationPending )
               {
                  // On cancel, this desk's items are dropped. Items of desks finished earlier stay
                  // in Exported.
                  Posting.Dispose();
                  return false;
               }
               ulong Period = Posting.FindAccountingPeriod();
               Posting.Load();
               // Navigation runs per store, so postings of the store's other cash desks are
               // skipped here.
               if( Posting.GetCashDeskId() != Desk.Id ) continue;
               DateTime Date = Posting.GetTransactionDate();
               // Past the period end, the walk stops once no accounting period is open. Until
               // then, only postings of still-open periods are taken, and the earliest such date
               // is kept in FirstOutOfDate.
               if( Date.Date > ScanMax )
               {
                  if( OpenPeriods.Count == 0 ) break;
                  if( !OpenPeriods.Contains( Period ) ) continue;
                  if( FirstOutOfDate == null || Date < FirstOutOfDate ) FirstOutOfDate = Date;
               }

               // The third argument is true only for a balance that also passes IsConformity.
               ExportDataItem Item = new ExportDataItem( Posting, Period, Posting.IsBalance() && Posting.IsConformity() );
               if( Item.IsBalance() )
               {
                  // A balance closes its accounting period. If it lies after the period end and
                  // was Ok, it becomes OutOfDateBalance. MinBalanceId takes the first balance (0
                  // means not set yet) and MaxBalanceId the latest one.
                  OpenPeriods.Remove( Period );
                  if( Date.Date > ScanMax && Item.CheckedStatus == ExportDataItem.Status.Ok ) Item.CheckedStatus = ExportDataItem.Status.OutOfDateBalance;
                  if( Range.MinBalanceId == 0 ) Range.MinBalanceId = Item.BalanceId;
                  Range.MaxBalanceId = Item.BalanceId;
               }
               else OpenPeriods.Add( Period );
               Items.Add( Item );
            }
            Posting.Dispose();

            // A period still open after the walk gets its last item marked BalanceMissing. Last
            // always finds one, because a period is only added to OpenPeriods together with an
            // item.
            foreach( ulong Period in OpenPeriods )
            {
               Items.Last( i => i.Period == Period ).CheckedStatus = ExportDataItem.Status.BalanceMissing;
            }
            foreach( ExportDataItem Item in Items )
            {
               if( Item.IsBlocked() || Item.CheckedStatus == ExportDataItem.Status.OutOfDateBalance ) Errors.Add( Tuple.Create( Item.StoreId, Item.CashDeskId, Item.Period ) );
               OnUiThread( () => Exported.Add( Item ) );
            }
            // A desk without items gets no range, so SaveAsDatev skips it.
            if( Items.Count == 0 ) continue;

            // The range's bounds are the first and last items in walk order.
            Range.Min = Items.First().TimeStamp;
            Range.Max = Items.Last().TimeStamp;
            Range.MinPostingId = Items.First().PostingId;
            Range.MaxPostingId = Items.Last().PostingId;
            Ranges[ Tuple.Create( Desk.StoreId, Desk.Id ) ] = Range;
         }
         Worker.ReportProgress( 100 );
         return true;
      }

      void OnUiThread( Action Change )
      {
         SynchronizationContext Context = UiContext?.Invoke();
         // Send waits until the UI thread has run the change, so the item is in the collection
         // before the loop goes on.
         if( Context == null ) Change();
         else Context.Send( _ => Change(), null );
      }

      #endregion

      #region Save

      /// <summary>
      /// Writes one DATEV booking file per scanned cash desk into the export path (zipped if so set), keeps it as a
      /// package in the archive and notes the export range in the chart of accounts (as a test export in test mode
      /// or when the period does not follow the last export).
      /// </summary>
      public bool SaveAsDatev( BackgroundWorker Worker )
      {
         ChartOfAccounts Acc = GetChartOfAccounts();
         // The export path may carry a subfolder, depending on the setting. An empty path is not
         // created.
         string ExportPath = Acc.GetExportPath( Interface.DATEV, Acc.WithExportSubfolder( Interface.DATEV ) );
         if( ExportPath.Length > 0 ) Directory.CreateDirectory( ExportPath );
         Directory.CreateDirectory( GetArchiveDirectory() );

         foreach( ExportCashDesk Selected in ExportCashDesks.Where( d => d.Selected ) )
         {
            CashDesk Desk = Selected.CashDesk;
            ExportRange Range;
            // Only desks that Scan gave a range are written.
            if( !Ranges.TryGetValue( Tuple.Create( Desk.StoreId, Desk.Id ), out Range ) ) continue;
            if( Worker.CancellationPending ) return false;
            Worker.ReportProgress( -1, Desk );

            bool Totals = Acc.WithExportTotals( Interface.DATEV );
            // The file is locked only in a real export whose profile is not Test. This matches the
            // StatusId set below, which is Test in the other cases.
            bool Locked = !Testmode && Profiles.TryGetValue( Tuple.Create( Desk.StoreId, Desk.Id ), out ExportRange.ExportStatus Profile ) && Profile != ExportRange.ExportStatus.Test;
            List<Booking> Bookings = CreateBookings( Acc, Desk, Totals );
            // The Culture flag picks "." as the decimal symbol. Otherwise "," is used.
            string DecimalSymbol = Acc.Culture( Interface.DATEV ) ? "." : ",";

            // Lines are the header, the column names, then one line per booking. They are joined
            // with CRLF and end with a trailing CRLF.
            List<string> Lines = new List<string> { Header( Acc, Desk, Range, Locked ), string.Join( ";", ColumnNames ) };
            Lines.AddRange( Bookings.Select( b => b.Format( DecimalSymbol, Locked ) ) );
            byte[] Content = Ansi.GetBytes( string.Join( "\r\n", Lines ) + "\r\n" );

            // The translated pattern gets store, desk, and the start and end of the period as
            // arguments 0 to 3.
            string Name = string.Format( Translator.GetString( Totals ? "DatevTotalsFileName" : "DatevFormatFileName" ), Desk.StoreId, Desk.Id, Range.StatusMin, Range.StatusMax );
            if( Acc.IsZippedExport( Interface.DATEV ) ) WritePackage( ExportPath + Name + ".zip", Name + ".csv", Content );
            else File.WriteAllBytes( ExportPath + Name + ".csv", Content );
            // Every export gets an archive zip with the same CSV content, whether or not the
            // export path gets a zip. Its name is recorded as Range.Archive.
            WritePackage( GetArchiveDirectory() + Name + ".zip", Name + ".csv", Content );

            ExportRange.ExportStatus Status;
            Range.StatusId = Testmode || !Profiles.TryGetValue( Tuple.Create( Desk.StoreId, Desk.Id ), out Status ) ? ExportRange.ExportStatus.Test : Status;
            Range.Archive = Name + ".zip";
            Acc.AddExportArchiveEntry( Range );
         }
         return true;
      }

      List<Booking> CreateBookings( ChartOfAccounts Acc, CashDesk Desk, bool Totals )
      {
         // Settings are read once per desk and reused for every posting.
         string CostCentre1 = Acc.GetExportCostCentreId( Desk.StoreId, Desk.Id, 1, Interface.DATEV );
         string CostCentre2 = Acc.GetExportCostCentreId( Desk.StoreId, Desk.Id, 2, Interface.DATEV );
         bool WithInvoiceNo = Acc.WithExportInvoiceNo( Interface.DATEV );
         bool RefNoTransit = Acc.GenerateRefNoForAutomaticFinalPostings( Interface.DATEV );
         bool RefNoExpense = Acc.GenerateRefNoForExpensesAndVoucher( Interface.DATEV );
         bool WithCustomer = Acc.ExportCustomerAddress( Interface.DATEV );
         List<Booking> Bookings = new List<Booking>();

         // Balance items are included. A posting that fails to load adds no bookings but is still
         // disposed.
         foreach( ExportDataItem Item in Exported.Where( i => i.StoreId == Desk.StoreId && i.CashDeskId == Desk.Id ).ToList() )
         {
            Transaction Posting = new Transaction();
            if( Posting.LoadByTransactionNo( Item.PostingId, Item.StoreId ) )
            {
               string InvoiceNo = WithInvoiceNo ? Posting.GetInvoiceNoAsString( true ) : "";
               // Entries with a zero amount give no booking.
               foreach( DoubleEntry Entry in Posting.GetDoubleEntries().Where( e => !e.IsZero() ) )
               {
                  // the references the cash register notes in the memo: "dp re" of an automatic posting, "#" of an expense or voucher
                  string Reference = RefNoTransit && Entry.IsAutomatic() ? Entry.GetDpReferenceIfExists()
                     : RefNoExpense && ( Account.IsExpense( Entry.DebitAccount ) || Account.IsCoupon( Entry.DebitAccount ) || Account.IsCoupon( Entry.CreditAccount ) ) ? Entry.GetReceiptIfExists() : "";
                  // The receipt is the reference if there is one, else the invoice number, else
                  // the posting id as text. The customer is the trading debtor's name if not
                  // empty, else the insurance debtor's name.
                  Bookings.Add( new Booking
                  {
                     Cents = Entry.Amount,
                     Account = Code( Acc, Entry.DebitAccount, Desk ),
                     ContraAccount = Code( Acc, Entry.CreditAccount, Desk ),
                     Date = Item.TimeStamp,
                     Receipt = Reference.Length > 0 ? Reference : string.IsNullOrEmpty( InvoiceNo ) ? Item.PostingId.ToString() : InvoiceNo,
                     Memo = Entry.Memo,
                     SepaRef = Entry.GetSepaIdIfExists(),
                     Customer = !WithCustomer ? "" : Entry.GetTradingDebtorOnDemand() is string Name && Name.Length > 0 ? Name : Entry.GetInsuranceDebtorOnDemand(),
                     CostCentre1 = CostCentre1,
                     CostCentre2 = CostCentre2
                  } );
               }
            }
            Posting.Dispose();
         }
         // Totals mode sums the bookings per calendar day and account pair. For example, 1000, 250
         // and -250 cents on one day from the same account to the same contra account give one
         // booking of 1000 cents. Groups that sum to zero are dropped, and receipt, customer and
         // SEPA reference stay empty.
         if( !Totals ) return Bookings;

         // one booking per day and pair of accounts
         return Bookings.GroupBy( b => new { b.Date.Date, b.Account, b.ContraAccount } )
            .Select( g => new Booking
            {
               Cents = g.Sum( b => b.Cents ),
               Account = g.Key.Account,
               ContraAccount = g.Key.ContraAccount,
               Date = g.Key.Date,
               Memo = Translator.GetString( "DatevTotals" ) + " " + g.Key.Date.ToShortDateString(),
               CostCentre1 = CostCentre1,
               CostCentre2 = CostCentre2
            } )
            .Where( b => b.Cents != 0 ).ToList();
      }

      static string Code( ChartOfAccounts Acc, ulong Id, CashDesk Desk )
      {
         Account Found = Acc.FindAccount( Id, true, Desk.StoreId, Desk.Id, true );
         // Uses the account's code, or the numeric id as text when the account is not found or has
         // no code.
         return Found == null || string.IsNullOrEmpty( Found.Code ) ? Id.ToString() : Found.Code;
      }

      string Header( ChartOfAccounts Acc, CashDesk Desk, ExportRange Range, bool Locked )
      {
         string Name = Desk.CashDeskName ?? "";
         // Consultant and client id, the first day of the fiscal year, the ledger account length
         // (at least 4, so 3 gives "4"), the period dates, the desk name cut to 30 characters, and
         // the lock flag.
         return string.Join( ";", new[] {
            "\"EXTF\"", "700", "21", "\"Buchungsstapel\"", "7", DateTime.Now.ToString( "yyyyMMddHHmmssfff" ), "", "\"RE\"", "\"\"", "\"\"",
            GetConsultantId( Desk ), GetClientId( Desk ),
            Acc.GetFirstDayOfFiscalYear( Desk.StoreId, Desk.Id, Interface.DATEV, Range.StatusMin ).ToString( "yyyyMMdd" ),
            Math.Max( 4, Acc.LengthOfLedgerAccount() ).ToString(), Range.StatusMin.ToString( "yyyyMMdd" ), Range.StatusMax.ToString( "yyyyMMdd" ),
            "\"" + ( Name.Length > 30 ? Name.Substring( 0, 30 ) : Name ) + "\"", "\"\"", "1", "0", Locked ? "1" : "0", "\"EUR\"" } );
      }

      static void WritePackage( string Package, string EntryName, byte[] Content )
      {
         // FileMode.Create replaces an existing package. Each package holds exactly one entry, and
         // the nested usings close the entry, then the zip, then the file.
         using( FileStream Stream = new FileStream( Package, FileMode.Create ) )
         using( ZipArchive Zip = new ZipArchive( Stream, ZipArchiveMode.Create ) )
         using( Stream Entry = Zip.CreateEntry( EntryName ).Open() )
         {
            Entry.Write( Content, 0, Content.Length );
         }
      }

      #endregion

      #region Read

      /// <summary>Opens a package of the archive; its export range (if it was archived) becomes the import profile</summary>
      public bool ReadPackage( string FileName, int StoreId, int CashDeskId )
      {
         // Imported and ImportProfile are cleared first, so a failed read leaves nothing shown
         // from the previous package.
         ClearImportViewer();
         PackageLines = new List<string>();
         try
         {
            using( ZipArchive Zip = new ZipArchive( File.OpenRead( FileName ), ZipArchiveMode.Read ) )
            {
               // Lines of all .csv entries are appended in entry order, header and column-name
               // lines included.
               foreach( ZipArchiveEntry Entry in Zip.Entries.Where( e => e.Name.EndsWith( ".csv", StringComparison.OrdinalIgnoreCase ) ) )
               {
                  using( StreamReader Reader = new StreamReader( Entry.Open(), Ansi ) )
                  {
                     for( string Line = Reader.ReadLine(); Line != null; Line = Reader.ReadLine() ) PackageLines.Add( Line );
                  }
               }
            }
         }
         catch( Exception Error ) when( Error is IOException || Error is InvalidDataException || Error is UnauthorizedAccessException )
         {
            Environment.Mailslot.Error( "ExportCtrl.ReadPackage " + Error.Message );
            return false;
         }
         // An empty package returns false without looking up a profile.
         if( PackageLines.Count == 0 ) return false;
         ImportProfile = GetChartOfAccounts().GetExportProfile( StoreId, CashDeskId, FileName, Interface.DATEV );
         return true;
      }

      public bool ReadAsDatev( BackgroundWorker Worker )
      {
         List<string> Lines = PackageLines;
         for( int i = 0; i < Lines.Count; i++ )
         {
            if( Worker.CancellationPending ) return false;
            // Each line becomes one item. Progress is reported after each line; for example, 4
            // lines give 25, 50, 75 and 100.
            ImportDataItem Item = new ImportDataItem( Lines[ i ] );
            OnUiThread( () => Imported.Add( Item ) );
            Worker.ReportProgress( 100 * ( i + 1 ) / Lines.Count );
         }
         return true;
      }

      #endregion
   }
}
