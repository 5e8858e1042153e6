/*
 * Builds, signs and checks the signature chain of cash-register postings. Each posting's data
 * becomes an underscore-separated text prefixed with "_R1-", wrapped as a JWS (an ES256 protected
 * header plus a Base64Url payload) and signed either through ASignP11 or through the web signer
 * held in the shared static asw. A posting's reference value is the first 8 bytes of the SHA-256
 * of its complete signed JWS, and RawData embeds that value into the next posting's data, so every
 * posting must be signed and referenced in order. Per-store keys, IVs and serials come from a
 * ChartOfAccounts that Open loads lazily, while the web signer's user, password, certificate id
 * and dates live in a per-store XML file that the RKSV_WebService* methods read and rewrite.
 * CheckDatabase, Resign and Repair walk the postings from the last start posting onward and write
 * tab-separated logs, and Repair recovers lost signatures from event-log files through bw.
 */
using Translator = wellatra.Translator;
using static lorvoRa.wellatra.Environment;
using static lorvoRa.bradelor.Mailslot;
using static lorvoRa.bradelor.Shortcut;
using static lorvoRa.wellatra.Finance.ChartOfAccounts.RkSvCfg;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.XPath;
using lorvoRa.wellatra.Finance;
using iprokv0 = lorvoRa.bradelor;

namespace lorvoRa.wellatra
{
    /// <summary>
    /// Instances share the static asw and StoreID_Main, but each keeps its own Accounts; most
    /// public methods call Open first when Accounts is still null.
    /// </summary>
    public class Rksv
    {
        #region RkSv V2
        /// <summary>
        /// Written by CheckDatabase with the default store it scanned.
        /// </summary>
        private static int StoreID_Main = 0;

        /// <summary>
        /// Shared by all Rksv instances. The constructors, Rksv_StartWebSession,
        /// RKSV_Get_WebCertificateHex and the signature loaders create it on demand, and only when
        /// the RksvWebService module or a web certificate entry calls for it.
        /// </summary>
        public static ASignWeb asw = null;

        private static string user_Name = "";

        private static string user_PW = "";

        #endregion RkSv V2

        /// <summary>
        /// Audits the default store's postings from the last start posting onward and reports
        /// counts through the out parameters: ScanCounter postings scanned, EmptySerial postings
        /// without a serial, and WrongAmount postings whose stored counter is not the previous
        /// counter plus this posting's five amounts. DaysToStart is the number of days from the
        /// oldest event-log archive to the start posting. A tab-separated log is written and
        /// mirrored as cockpit.398 in the data directory.
        /// </summary>
        public static void CheckDatabase(out int ScanCounter, out int EmptySerial, out int WrongAmount, out int DaysToStart)
        {
            string ReportFile;
            StreamWriter Report;
            DateTime FirstDate;
            string FirstFile;
            string LastFile;
            System.Diagnostics.Stopwatch Stopwatch;

            ScanCounter = 0;
            EmptySerial = 0;
            WrongAmount = 0;
            DaysToStart = 0;

            // The sortable time stamp gives each run its own log file name.
            ReportFile = GetGlobalDataDirectory() + "$$wkchk_" + GetSortableTimeStampWithHyphen() + ".log";
            Report = new StreamWriter(ReportFile);
            Stopwatch = new System.Diagnostics.Stopwatch();
            Stopwatch.Start();


            // Names are sorted as strings, and the date parse below expects each name to be
            // "evlog_" followed by a year, month and day digit block.
            string[] files = new List<string>(Directory.EnumerateFiles(GetGlobalDataDirectory(), "evlog_*.zip", SearchOption.TopDirectoryOnly))?.ToArray();
            FirstDate = DateTime.Today;
            FirstFile = string.Empty;
            LastFile = string.Empty;

            // Without any archive, FirstDate stays today and the first and last file names stay
            // empty.
            if (files != null)
            {
                Array.Sort(files);

                if (1 <= files.Length)
                {
                    FirstFile = Path.GetFileName(files[0]);
                    LastFile = Path.GetFileName(files[files.Length - 1]);
                    // Characters 6 to 9 hold the year, 10 to 11 the month and 12 to 13 the day,
                    // right after the six-character "evlog_" prefix. A name that does not follow
                    // this layout makes int.Parse throw.
                    FirstDate = new DateTime(int.Parse(FirstFile.Substring(6, 4)), int.Parse(FirstFile.Substring(10, 2)), int.Parse(FirstFile.Substring(12, 2)));
                }
            }

            Report.WriteLine("ReportVersion=1");
            Report.WriteLine("Check database...");

            #region Read last Posting from store

            ChartOfAccounts Accounts;

            ChartOfAccounts tmp = null;

            // Germany gets a chart built without an audit-account loader, and every other country
            // reads audit accounts through Saft.ReadAuditAccounts. The method is static, so it
            // uses this local chart rather than the instance field.
            if (Country.Germany == GetCountryCode())
            {
                tmp = new ChartOfAccounts((Saft.LoadAuditAccounts)null);
            }
            if (Country.Germany != GetCountryCode())
            {
                tmp = new ChartOfAccounts(Saft.ReadAuditAccounts);
            }
            Accounts = tmp;

            #endregion

            #region Read StoreId all db / StoreId default
            int StoreId = iprokv0.Environment.GetDefaultStore();
            StoreID_Main = StoreId;
            // The scan starts at the default store's last start posting. If no row with that
            // number is found, the loop never runs and every count stays zero.
            ulong PostingId = Accounts.GetRkSvLastStartPosting(StoreId);
            Transaction Rowset = new Transaction();
            bool Rowset_Result = false;
            Rowset_Result = Rowset.FindByTransactionNo(PostingId, StoreId);
            #endregion 

            #region 2015-09-14, sort by store id 

            // Holds the stored counter of the previously scanned posting. It starts at zero, so
            // the start posting's stored counter must equal the sum of its own amounts.
            long PreviousCounter = 0;
            while (Rowset_Result)
            {
                Rowset.StructuralLoad();

                // A row whose store id is below the default store ends the scan. Rows of higher
                // stores, and rows with ids below the start posting, are skipped while the walk
                // continues.
                if (GetDefaultStore() > Rowset.GetStoreId())
                {
                    break;
                }

                if (GetDefaultStore() == Rowset.GetStoreId() && PostingId <= Rowset.GetId())
                {
                    if (PostingId == Rowset.GetId())
                    {
                        // Only the start posting sets DaysToStart, as its date minus the first
                        // archive's date. For example, an archive dated day 1 and a start posting
                        // on day 11 of the same month give 10.
                        DaysToStart = Rowset.GetTransactionDate().Subtract(FirstDate).Days;
                    }

                    ScanCounter++;
                    if (!Rowset.HasSerialNumber())
                    {
                        EmptySerial++;
                    }

                    long CurrentCounter = 0;
                    CurrentCounter += Rowset.GetAmountByStandardRated();
                    CurrentCounter += Rowset.GetAmountByReducedRated1();
                    CurrentCounter += Rowset.GetAmountByReducedRated2();
                    CurrentCounter += Rowset.GetAmountByZeroRated();
                    CurrentCounter += Rowset.GetAmountByDiverseRated();

                    // Example: a previous counter of 1000 and amounts 200+30+20+0+0 = 250 pass
                    // when the stored counter is 1250. A stored counter of 1260 is counted as
                    // wrong.
                    if (PreviousCounter + CurrentCounter != Rowset.GetCounterAsLong())
                    {
                        WrongAmount++;
                    }

                    // The columns are scan number, store, id, date, balance id, cashier, serial
                    // ("00000000" when there is none), stored counter, current amounts, previous
                    // counter, and 1 or 0 for the counter check.
                    Report.WriteLine(string.Format("Scanned...\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}", ScanCounter, Rowset.GetStoreId(), Rowset.GetId(), Rowset.GetTransactionDate(), Rowset.GetBalanceId(), Rowset.GetCashierId(), Rowset.HasSerialNumber() ? Rowset.GetSerialNumber() : "00000000", Rowset.GetCounterAsLong(), CurrentCounter, PreviousCounter, (PreviousCounter + CurrentCounter) == Rowset.GetCounterAsLong() ? "1" : "0"));

                    // The next row is compared against this row's stored counter, not against the
                    // computed sum, so one mismatching row does not make every later row mismatch.
                    PreviousCounter = Rowset.GetCounterAsLong();
                }

                Rowset_Result = Rowset.FindRightByIndex();
            }

            #endregion

            // The report is finished only after the row cursor has been released.
            Rowset.Dispose();

            Stopwatch.Stop();
            Report.WriteLine(string.Format("Check database... completed ({0}).\tSignature:\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", Stopwatch.Elapsed.ToString(), ScanCounter, EmptySerial, WrongAmount, DaysToStart, FirstFile, LastFile));
            Report.Close();
            FileInfo fi = new FileInfo(ReportFile);
            // Logs of at most 5,000,000 bytes are copied in full. Larger ones are replaced in
            // cockpit.398 by one line with the log name and its size in bytes.
            if (fi.Length <= 5000000)
            {
                File.Copy(ReportFile, GetGlobalDataDirectory() + "cockpit.398", true);
            }
            else
            {
                File.WriteAllText(GetGlobalDataDirectory() + "cockpit.398", $"{Path.GetFileNameWithoutExtension(ReportFile)} (Bytes): {fi.Length}");
            }
        }

        /// <summary>
        /// Per-instance chart holding the store's RkSv settings: registered serials, ZDA, AES key,
        /// cash desk IV and start data. It is null until a constructor sets it or Open loads it.
        /// </summary>
        private ChartOfAccounts Accounts;

        /// <summary>
        /// Revenue accounts read by ComputeBalancesAsInt. The tax-exempt one is created with the
        /// plain Revenue type.
        /// </summary>
        private Finance.Account RevenueBalanceByTaxExempt;

        private Finance.Account RevenueBalanceByReducedRated;

        private Finance.Account RevenueBalanceByStandardRated;
        private Finance.Account RevenueBalanceByZeroTaxRated;

        public bool ASignWeb_Modulschalter = true;

        private bool aktiv_Web;

        /// <summary>
        /// Leaves Accounts null so that Open loads the chart on first use. Both constructors read
        /// WEBDate2 (RKSV_WebServiceReadXML_Date with 1) and warn once now reaches that date plus 5
        /// years minus 1 month. In other words, the warning starts one month before the fifth
        /// anniversary of the stored date.
        /// </summary>
        public Rksv()
        {
            iprokv0.Mailslot.Debug("Initializing RkSv (Accounts == null)...");
            Accounts = null;

            // asw is static, so only the first instance that runs with the RksvWebService module
            // switched on fetches it.
            if (asw == null)
            {
                if (Environment.IsModuleTrue(Module.RksvWebService))
                {
                    asw = ASignWeb.Get_WebClassPointer();
                }
            }

            string date = RKSV_WebServiceReadXML_Date(GetDefaultStore(), 1);
            iprokv0.Mailslot.Debug("RKSV WEB Datum " + date);
            if (!date.Equals(""))
            {
                // DateTime.Parse uses the current culture. RKSV_WebServiceWriteXML writes WEBDate2
                // as day.month.year, and text it cannot parse throws here.
                DateTime dateexp = DateTime.Parse(date);
                dateexp = dateexp.AddYears(5);
                dateexp = dateexp.AddMonths(-1);
                if (DateTime.Now >= dateexp)
                {
                    iprokv0.Mailslot.Debug("RKSV WEB Datum " + date + " dateexp " + dateexp);
                    System.Windows.MessageBox.Show("RKSV Web Client Lizenz Datum läuft bald ab!", "Warnung", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Question);
                }
            }
            RevenueBalanceByTaxExempt = new Finance.Account(Finance.Account.Type.Revenue);
            RevenueBalanceByStandardRated = new Finance.Account(Finance.Account.Type.RevenueByStandardRated);
            RevenueBalanceByReducedRated = new Finance.Account(Finance.Account.Type.RevenueByReduced);
            RevenueBalanceByZeroTaxRated = new Finance.Account(Finance.Account.Type.RevenueByZeroRated);
        }

        /// <summary>
        /// Behaves like the parameterless constructor, but adopts the given chart, so Open is not
        /// needed until the chart is reloaded.
        /// </summary>
        public Rksv(Finance.ChartOfAccounts Accounts)
        {
            iprokv0.Mailslot.Debug("Initializing RkSv (Accounts != null)...");

            this.Accounts = Accounts;
            if (asw == null)
            {
                if (Environment.IsModuleTrue(Module.RksvWebService))
                {
                    asw = ASignWeb.Get_WebClassPointer();
                }
            }
            string date = RKSV_WebServiceReadXML_Date(GetDefaultStore(), 1);
            iprokv0.Mailslot.Debug("RKSV WEB Datum " + date);
            if (!date.Equals(""))
            {
                DateTime dateexp = DateTime.Parse(date);
                dateexp = dateexp.AddYears(5);
                dateexp = dateexp.AddMonths(-1);
                if (DateTime.Now >= dateexp)
                {
                    iprokv0.Mailslot.Debug("RKSV WEB Datum " + date + " dateexp " + dateexp);
                    System.Windows.MessageBox.Show("RKSV Web Client Lizenz Datum läuft bald ab!", "Warnung", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Question);
                }
            }
       
            RevenueBalanceByTaxExempt = new Finance.Account(Finance.Account.Type.Revenue);
            RevenueBalanceByStandardRated = new Finance.Account(Finance.Account.Type.RevenueByStandardRated);
            RevenueBalanceByReducedRated = new Finance.Account(Finance.Account.Type.RevenueByReduced);
            RevenueBalanceByZeroTaxRated = new Finance.Account(Finance.Account.Type.RevenueByZeroRated);

        }

        /// <summary>
        /// Returns false only when all of these hold: the store has no start data, its last posting
        /// has a serial, that posting is not of kind Final, and IsRandD() is false. Every other
        /// case counts as valid, including a store without postings, where the lookup returns id 0.
        /// </summary>
        public bool IsValid(int StoreId)
        {
            Information("IsValid");

            if (StartDataExist(StoreId))
            {
                return true;
            }

            ulong PostingId = 0UL;

            // The id of 0 is the "no posting" value that the next check relies on.
            PostingId = Transaction.FindLastPostingIdByStore(StoreId);

            if (PostingId == 0UL)
            {
                return true;
            }

            Transaction Rowset = new Transaction();

            Rowset.StructuralLoadByTransactionNo(PostingId, StoreId);

            string SerialNo = Rowset.GetSerialNumber();
            Transaction.SignatureKind SignatureKind = Rowset.GetSignatureKind();
            Rowset.Dispose();

            // An unsigned last posting, or one that closed the chain as Final, leaves nothing open
            // to check.
            if (string.IsNullOrEmpty(SerialNo) || SignatureKind == Transaction.SignatureKind.Final)
            {
                return true;
            }

            if (IsRandD())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads Accounts for the configured country. For Country.Undefined it returns without
        /// touching Accounts, so methods that dereference the chart afterwards need a defined
        /// country.
        /// </summary>
        public void Open()
        {
            Information("Open");

            if (Country.Undefined == GetCountryCode())
            {
                return;
            }

            if (Country.Germany == GetCountryCode())
            {
                Accounts = new ChartOfAccounts((Saft.LoadAuditAccounts)null);
            }

            if (Country.Germany != GetCountryCode())
            {
                Accounts = new ChartOfAccounts(Saft.ReadAuditAccounts);
            }
        }

        /// <summary>
        /// Loads the chart on demand and returns false instead of throwing when it is still null.
        /// </summary>
        public bool StartDataExist(int StoreId)
        {
            Information("StartDataExist");

            if (Accounts == null)
            {
                Open();
            }

            return Accounts != null && Accounts.RkSvStartDataExist(StoreId);
        }


        /// <summary>
        /// Chooses the serial used for signing. The RKAesIcm serial comes first, with type false.
        /// Only when it is empty, the first Aktiviert entry reads "true" and the RksvWebService
        /// module is on, the Id of the first certificate with a web element is used, with type true
        /// and aktiv_Web set. If neither source applies, the serial stays empty and type stays
        /// false.
        /// </summary>
        public void Seriennummer(int StoreId, out string SerialNo, out bool type)
        {
            SerialNo = "";
            type = false;

            Debug("Seriennummer ");
            if (!RKAesIcm.GetRkSvSerialNumberViaASignDll().Equals(""))
            {
                Information("Seriennummer Stick");
                SerialNo = RKAesIcm.GetRkSvSerialNumberViaASignDll();
                Debug("Seriennummer Stick " + SerialNo);
            }
            else
            {
                Debug("Stick Leer");
                // With V1 true, RKSV_WebServiceReadXML_Aktiv ignores the certificate id passed in
                // and reads the first Aktiviert text in the file.
                if (RKSV_WebServiceReadXML_Aktiv(StoreId, RKSV_WebServiceReadXML_CertAtr(GetDefaultStore()), true).Equals("true") && Environment.IsModuleTrue(Module.RksvWebService))
                {
                    SerialNo = RKSV_WebServiceReadXML_Cert(StoreId);
                    type = true;
                    Debug("Web " + SerialNo);
                    aktiv_Web = true;
                    Debug("Web Status: " + aktiv_Web);
                }
            }
        }

        /// <summary>
        /// Converts each revenue account's balance for the transaction into whole cents. The
        /// balance times 100 is truncated toward zero by the int cast, then added for a credit
        /// account and subtracted for a debit account. For example, a credit balance of 12.345
        /// gives 1234 and a debit balance of 5.00 gives -500. A cents value outside the int range
        /// makes the decimal cast throw OverflowException.
        /// </summary>
        public void ComputeBalancesAsInt(Transaction FinancialTrans, out int RevenueAmountStandardRated, out int RevenueAmountReducedRated, out int RevenueAmountZeroTaxRated, out int RevenueAmountTaxExempt)
        {
            RevenueAmountReducedRated = 0;
            RevenueAmountZeroTaxRated = 0;
            RevenueAmountTaxExempt = 0;
            RevenueAmountStandardRated = 0;

            Decimal Balance = RevenueBalanceByStandardRated.StandardBalanceByTax(FinancialTrans);

            if (RevenueBalanceByStandardRated.IsDebit())
            {
                RevenueAmountStandardRated -= (int)(Balance * 100);
            }
            if (RevenueBalanceByStandardRated.IsCredit())
            {
                RevenueAmountStandardRated += (int)(Balance * 100);
            }

            Balance = RevenueBalanceByReducedRated.StandardBalanceByTax(FinancialTrans);

            if (RevenueBalanceByReducedRated.IsDebit())
            {
                RevenueAmountReducedRated -= (int)(Balance * 100);
            }

            if (RevenueBalanceByReducedRated.IsCredit())
            {
                RevenueAmountReducedRated += (int)(Balance * 100);
            }

            Balance = RevenueBalanceByZeroTaxRated.StandardBalanceByTax(FinancialTrans);

            if (RevenueBalanceByZeroTaxRated.IsDebit())
            {
                RevenueAmountZeroTaxRated -= (int)(Balance * 100);
            }
            if (RevenueBalanceByZeroTaxRated.IsCredit())
            {
                RevenueAmountZeroTaxRated += (int)(Balance * 100);
            }

            Balance = RevenueBalanceByTaxExempt.StandardBalanceByTax(FinancialTrans);

            if (RevenueBalanceByTaxExempt.IsDebit())
            {
                RevenueAmountTaxExempt -= (int)(Balance * 100);
            }
            if (RevenueBalanceByTaxExempt.IsCredit())
            {
                RevenueAmountTaxExempt += (int)(Balance * 100);
            }
        }

        /// <summary>
        /// Returns the signing serial only if the chart has it registered for the store, and
        /// otherwise an empty string. The type is only logged.
        /// </summary>
        public string GetSerialNoAsString(int StoreId)
        {
            Debug("GetSerialNoAsString");
            if (Accounts == null)
            {
                Open();
            }

            string SerialNo = "";
            bool type; //true=web false=stick
            
            Seriennummer(StoreId, out SerialNo, out type);
            Debug("GetSerialNoAsString SerialNo: " + SerialNo + " | Type: " + type);

            if (!Accounts.RkSvIdExists(StoreId, SerialNo))
            {
                Debug("GetSerialNoAsString SerialNo false ");
                return string.Empty;
            }

            Debug("GetSerialNoAsString SerialNo true ");

            return SerialNo;
        }

        /// <summary>
        /// Returns an empty string when no chart could be loaded, for example for an undefined
        /// country.
        /// </summary>
        public string GetAESKeyAsString(int StoreId)
        {
            Information("GetAESKeyAsString");
            if (Accounts == null)
            {
                Open();
            }

            if (Accounts != null)
            {
                return Accounts.GetRkSvAesKeyAsString(StoreId);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds one line of translated labels with the serial, the cash desk IV and the AES key
        /// found for the posting.
        /// </summary>
        public string GetStartInfo(int StoreId, ulong PostingId, string SerialNo)
        {
            Information("GetStartInfo");
            if (Accounts == null)
            {
                Open();
            }

            StringBuilder Info = new StringBuilder();

            Info.Append(Translator.GetString("RksvSerialNo") + ": " + SerialNo + " ");

            string AesKey = string.Empty;
            string IV = string.Empty;

            // When FindRkSvData finds nothing, the labels still appear, but with empty values.
            if (Accounts.FindRkSvData(StoreId, PostingId, out AesKey, out IV))
            {
                Info.Append(Translator.GetString("RksvCashDeskIV") + ": " + IV + " ");
                Info.Append(Translator.GetString("RksvAES") + ": " + AesKey);
            }
            else
            {
                AesKey = string.Empty;
                IV = string.Empty;

                Info.Append(Translator.GetString("RksvCashDeskIV") + ": " + IV + " ");
                Info.Append(Translator.GetString("RksvAES") + ": " + AesKey);
            }

            return Info.ToString();
        }

        /// <summary>
        /// Signs a start posting. It builds the unsigned JWS "header.payload" from StartRawData and
        /// signs that text either through the web signer (type true) or as UTF-8 bytes through
        /// ASignP11. It returns null when the serial is not registered or the signer returns
        /// anything but 0. StartRef must then receive the returned bytes to produce the reference
        /// value for the first standard posting.
        /// </summary>
        public byte[] StartSig(int StoreId, ulong PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second)
        {
            if (Accounts == null)
            {
                Open();
            }

            string SerialNo;
            bool type;

            //RKSV V2
            Seriennummer(StoreId, out SerialNo, out type);
            Debug("StartSig Serial: " + SerialNo);
            // The serial must be registered in the chart, because StartRawData looks up its ZDA
            // there.
            if (!Accounts.RkSvIdExists(StoreId, SerialNo))
            {
                return null;
            }

            byte[] signature = null;
            // StartRawData reads the ZDA, IV and AES key from Accounts, so the chart must be
            // loaded and the store configured.
            string UnsignedJws = GetJwsProtectedHeader() + "." + GetJwsPayload(StartRawData(StoreId, PostingId, new DateTime(Year, Month, Day, Hour, Minute, Second), SerialNo));
            int SignaturOK = -1;

            if (type)
            {
                Debug("StartSig type");
                // On the web path, asw receives the protected header before the signing call.
                RKSV_SetJWS(GetJwsProtectedHeader());
                SignaturOK = RKSV_Create_SignWeb(UnsignedJws, out signature);
            }
            else
            {
                SignaturOK = ASignP11.Sign(Encoding.UTF8.GetBytes(UnsignedJws), out signature);
            }

            if (SignaturOK == 0)
            {
                iprokv0.EventLog.Information("StartSig Ok");
            }
            else
            {
                iprokv0.EventLog.Error("StartSig Failed");
            }

            return SignaturOK == 0 ? signature : null;
        }

        /// <summary>
        /// Computes the start posting's reference value: the first 8 bytes of SHA-256 over the
        /// complete "header.payload.signature" text, where RawSig is what StartSig returned. The
        /// date parts must be identical to those given to StartSig, because any difference changes
        /// the payload and therefore the hash.
        /// </summary>
        public byte[] StartRef(int StoreId, ulong PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second, byte[] RawSig)
        {
            Debug("StartRef");
            if (Accounts == null)
            {
                Open();
            }

            string SerialNo;
            bool type;

            //2020 RKSV V2
            Seriennummer(StoreId, out SerialNo, out type);
            Debug("StartRef: " + SerialNo + " | Type: " + type);
            if (!Accounts.RkSvIdExists(StoreId, SerialNo))
            {
                return null;
            }

            string CertainlySignedJws = GetJwsProtectedHeader() + "." + GetJwsPayload(StartRawData(StoreId, PostingId, new DateTime(Year, Month, Day, Hour, Minute, Second), SerialNo)) + "." + Base64Url(RawSig);

            // A 32-byte hash is cut to its first 8 bytes. This value is passed as RefSig when the
            // next posting is signed.
            return ExtractFirstBytes(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(CertainlySignedJws)), 8);
        }

        /// <summary>
        /// Stores start data through SetStartData and, on success, reloads the chart through ReOpen
        /// so that StartDataExist and the ZDA and IV lookups see the new entry. Returns false if
        /// the serial is not registered or the save fails.
        /// </summary>
        public bool RegStartSig(int StoreId, ulong PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second)
        {
            Debug("RegStartSig");
            if (Accounts == null)
            {
                Open();
            }


            string SerialNo;
            bool type;

            //RKSV V2
            Seriennummer(StoreId, out SerialNo, out type);
            Debug("RegStartSig SerialNo: " + SerialNo + " | Type: " + type);
            if (!Accounts.RkSvIdExists(StoreId, SerialNo))
            {
                return false;
            }

            return SetStartData(StoreId, PostingId, new DateTime(Year, Month, Day, Hour, Minute, Second), SerialNo) ? ReOpen() : false;
        }

        /// <summary>
        /// Counterpart for the stop posting, using SetStoppData with the same serial check and
        /// reload.
        /// </summary>
        public bool RegStoppSig(int StoreId, ulong PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second)
        {
            Debug("RegStoppSig");
            if (Accounts == null)
            {
                Open();
            }

            //2020 RKSV V2
            string SerialNo;
            bool type;

            Seriennummer(StoreId, out SerialNo, out type);
            Debug("RegStoppSig SerialNo: " + SerialNo + " | Type: " + type);
            if (!Accounts.RkSvIdExists(StoreId, SerialNo))
            {
                return false;
            }

            return SetStoppData(StoreId, PostingId, new DateTime(Year, Month, Day, Hour, Minute, Second), SerialNo) ? ReOpen() : false;
        }

        /// <summary>
        /// Signs a standard posting. RefSig is the previous posting's reference value from StartRef
        /// or CreateRef, Counter is the running turnover counter that gets encrypted, and the five
        /// amounts are in cents. Returns the raw signature, or null when the serial is unregistered
        /// or the signer reports an error.
        /// </summary>
        public byte[] CreateSig(int StoreId, ulong PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second, byte[] RefSig, long Counter, int StdAmt = 0, int Red1Amt = 0, int Red2Amt = 0, int ZeroAmt = 0, int SpecAmt = 0)
        {
            Debug("CreateSig");
            if (Accounts == null)
            {
                Open();
            }

            string SerialNo;
            bool type;

            //2020 RKSV V2
            Seriennummer(StoreId, out SerialNo, out type);
            Debug("CreateSig SerialNo: " + SerialNo + " | Type: " + type);
            if (!Accounts.RkSvIdExists(StoreId, SerialNo))
            {
                return null;
            }

            byte[] signature = null;
            // Same JWS layout as StartSig, but with RawData, which carries the amounts, the
            // encrypted counter and the previous reference value.
            string UnsignedJws = GetJwsProtectedHeader() + "." + GetJwsPayload(RawData(StoreId, PostingId, new DateTime(Year, Month, Day, Hour, Minute, Second), SerialNo, RefSig, Counter, StdAmt, Red1Amt, Red2Amt, ZeroAmt, SpecAmt));

            int SignaturOK = -1;

            // A session is started before each web signature. It uses the user and decoded
            // password already held by asw when both are non-empty; otherwise it first loads the
            // user (option 1) and password (option 0) from the store XML into asw.
            if (type)
            {
                if (!RKSV_GetWebUser().Equals("") && !RKSV_GetWebDecodePW().Equals(""))
                {
                    Rksv_StartWebSession(RKSV_GetWebUser(), RKSV_GetWebDecodePW());
                }
                else
                {
                    RKSV_SetWebUser(RKSV_WebServiceReadXML(StoreId, 1));
                    RKSV_SetWebEncodePW(RKSV_WebServiceReadXML(StoreId, 0));
                    Rksv_StartWebSession(RKSV_GetWebUser(), RKSV_GetWebDecodePW());
                }
                RKSV_SetJWS(GetJwsProtectedHeader());
                SignaturOK = RKSV_Create_SignWeb(UnsignedJws, out signature);
            }
            else
            {
                SignaturOK = ASignP11.Sign(Encoding.UTF8.GetBytes(UnsignedJws), out signature);
            }

            // Only a status of 0 counts as success. Any other value is logged and turned into
            // null.
            if (SignaturOK == 0)
            {
                return signature;
            }
            else
            {
                iprokv0.EventLog.Error("CreateSig Error");
                return null;
            }
        }

        /// <summary>
        /// Computes the reference value of a standard posting: the first 8 bytes of SHA-256 over
        /// the signed JWS built from the same inputs CreateSig used, plus RawSig. The result
        /// becomes RefSig for the next posting.
        /// </summary>
        public byte[] CreateRef(int StoreId, ulong PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second, byte[] RefSig, byte[] RawSig, long Counter, int StdAmt = 0, int Red1Amt = 0, int Red2Amt = 0, int ZeroAmt = 0, int SpecAmt = 0)
        {
            Debug("CreateRef");
            if (Accounts == null)
            {
                Open();
            }

            string SerialNo;
            bool type;

            //2020 RKSV V2
            Seriennummer(StoreId, out SerialNo, out type);
            Debug("CreateRef SerialNo: " + SerialNo + " | Type: " + type);
            if (!Accounts.RkSvIdExists(StoreId, SerialNo))
            {
                return null;
            }

            string CertainlySignedJws = GetJwsProtectedHeader() + "." + GetJwsPayload(RawData(StoreId, PostingId, new DateTime(Year, Month, Day, Hour, Minute, Second), SerialNo, RefSig, Counter, StdAmt, Red1Amt, Red2Amt, ZeroAmt, SpecAmt)) + "." + Base64Url(RawSig);

            return ExtractFirstBytes(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(CertainlySignedJws)), 8);
        }

        /// <summary>
        /// Rebuilds the QR text of the last start posting: "_R1-" plus the StartRawData fields, an
        /// underscore, and the stored signature in standard Base64. Returns null when no posting
        /// with that number exists or the posting is not of kind Start.
        /// </summary>
        public string LoadCurrentStartSignatureAsQRC(int StoreId)
        {
            Information("LoadCurrentStartSignatureAsQRC");

            if (Environment.IsModuleTrue(Module.RksvWebService))
            {
                if (RKSV_WebServiceGetIsWeb(GetDefaultStore(), RKSV_WebServiceReadXML_CertAtr(GetDefaultStore())))
                {
                    if (asw == null)
                    {
                        asw = ASignWeb.Get_WebClassPointer();
                    }
                }
            }
            if (Accounts == null)
            {
                Open();
            }

            ulong PostingId = Accounts.GetRkSvLastStartPosting(StoreId);
            Transaction FinancialTransaction = new Transaction();

            // FindByTransactionNo only locates the row, and the structural load that follows fills
            // in the signature, date and serial.
            if (FinancialTransaction.FindByTransactionNo(PostingId, StoreId))
            {
                FinancialTransaction.StructuralLoadByTransactionNo(PostingId, StoreId);

                if (FinancialTransaction.GetSignatureKind() == Transaction.SignatureKind.Start)
                {
                    byte[] Signature = FinancialTransaction.GetSignature();
                    string signedData = GetPayload(StartRawData(StoreId, FinancialTransaction.GetId(), FinancialTransaction.GetTransactionDate(),
                    FinancialTransaction.GetSerialNumber())) + "_" + Convert.ToBase64String(Signature);
                    FinancialTransaction.Dispose();
                    return signedData;
                }
                else if (FinancialTransaction.GetSignatureKind() == Transaction.SignatureKind.Start)
                {
                    if (asw.GetWebSessionStatus())
                    {
                        byte[] Signature = RKSV_Get_SignatureWEB();
                        string signedData = GetPayload(StartRawData(StoreId, FinancialTransaction.GetId(), FinancialTransaction.GetTransactionDate(),
                        RKSV_Get_WebCertificateHex())) + "_" + Convert.ToBase64String(Signature);
                        FinancialTransaction.Dispose();
                        return signedData;
                    }
                }
            }

            FinancialTransaction.Dispose();

            return null;
        }

        /// <summary>
        /// Same lookup as the QR variant, but returns the JWS compact form
        /// "header.payload.signature", with the payload and signature in Base64Url.
        /// </summary>
        public string LoadCurrentStartSignatureAsJWS(int StoreId)
        {
            Information("LoadCurrentStartSignatureAsJWS");
           
            if (Environment.IsModuleTrue(Module.RksvWebService))
            {
                if (RKSV_WebServiceGetIsWeb(GetDefaultStore(), RKSV_WebServiceReadXML_CertAtr(GetDefaultStore())))
                {
                    if (asw == null)
                    {
                        asw = ASignWeb.Get_WebClassPointer();
                    }
                }
            }
            if (Accounts == null)
            {
                Open();
            }

            ulong PostingId = Accounts.GetRkSvLastStartPosting(StoreId);
            Transaction FinancialTransaction = new Transaction();

            if (FinancialTransaction.FindByTransactionNo(PostingId, StoreId))
            {
                FinancialTransaction.StructuralLoadByTransactionNo(PostingId, StoreId);

                if (FinancialTransaction.GetSignatureKind() == Transaction.SignatureKind.Start)
                {
                    byte[] Signature = FinancialTransaction.GetSignature();
                    // The date and serial come from the stored posting, while the ZDA, IV and AES
                    // key come from the current chart.
                    string signedData = GetJwsProtectedHeader() + "." +
                    GetJwsPayload(StartRawData(StoreId, FinancialTransaction.GetId(), FinancialTransaction.GetTransactionDate(), FinancialTransaction.GetSerialNumber())) + "." +
                    Base64Url(Signature);
                    FinancialTransaction.Dispose();
                    return signedData;
                }
                else if (FinancialTransaction.GetSignatureKind() == Transaction.SignatureKind.Start)
                {
                    if (asw.GetWebSessionStatus())
                    {
                        byte[] Signature = RKSV_Get_SignatureWEB();
                        string signedData = GetJwsProtectedHeader() + "." +
                        GetJwsPayload(StartRawData(StoreId, FinancialTransaction.GetId(), FinancialTransaction.GetTransactionDate(), RKSV_Get_WebCertificateHex())) + "." +
                        Base64Url(Signature);
                        FinancialTransaction.Dispose();
                        return signedData;
                    }
                }
            }

            FinancialTransaction.Dispose();

            return null;
        }

        /// <summary>
        /// Rebuilds the QR text of any posting from stored data. Start postings go through
        /// StartRawData; standard and final postings go through RawData with the stored previous
        /// reference value, counter and five amounts. An empty string is returned when the chart
        /// has no AES key and IV for the posting, or when the kind is not Start, Standard or Final.
        /// </summary>
        public string SignatureAsQrc(Transaction Posting)
        {
            Information("SignatureAsQrc");
            //2020
            if (Environment.IsModuleTrue(Module.RksvWebService))
            {
                if (RKSV_WebServiceGetIsWeb(GetDefaultStore(), RKSV_WebServiceReadXML_CertAtr(GetDefaultStore())))
                {
                    if (asw == null)
                    {
                        asw = ASignWeb.Get_WebClassPointer();
                    }
                }
            }
            if (Accounts == null)
            {
                Open();
            }

            string AesKey = string.Empty;
            string IV = string.Empty;

            string signedData = string.Empty;

            if (!Accounts.FindRkSvData(Posting.GetStoreId(), Posting.GetId(), out AesKey, out IV))
            {
                return signedData;
            }

            if (Posting.GetSignatureKind() == Transaction.SignatureKind.Start)
            {
                // This StartRawData overload uses the AES key and IV that FindRkSvData found for
                // this posting, not the store's current values.
                signedData = GetPayload(StartRawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), Posting.GetSerialNumber(), AesKey, IV)) + "_" + Convert.ToBase64String(Posting.GetSignature());
                return signedData;
            }
            //2020
            else if (Posting.GetSignatureKind() == Transaction.SignatureKind.Start)
            {
                if (asw.GetWebSessionStatus())
                {
                    RKSV_Get_SignatureWEB();
                    signedData = GetPayload(StartRawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), RKSV_Get_WebCertificateHex(), AesKey, IV)) + "_" + Convert.ToBase64String(RKSV_Get_SignatureWEB());
                    return signedData;
                }
            }

            if (Posting.GetSignatureKind() == Transaction.SignatureKind.Standard)
            {
                signedData = GetPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), Posting.GetSerialNumber(), AesKey, IV, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "_" + Convert.ToBase64String(Posting.GetSignature());
                return signedData;
            }
            else if (Posting.GetSignatureKind() == Transaction.SignatureKind.Standard)
            {
                if (asw.GetWebSessionStatus())
                {
                    RKSV_Get_SignatureWEB();
                    signedData = GetPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), RKSV_Get_WebCertificateHex(), AesKey, IV, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                    Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "_" + Convert.ToBase64String(RKSV_Get_SignatureWEB());
                    return signedData;
                }
            }

            if (Posting.GetSignatureKind() == Transaction.SignatureKind.Final)
            {
                signedData = GetPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), Posting.GetSerialNumber(), AesKey, IV, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "_" + Convert.ToBase64String(Posting.GetSignature());
                return signedData;
            }
            else if (Posting.GetSignatureKind() == Transaction.SignatureKind.Final)
            {
                if (asw.GetWebSessionStatus())
                {
                    RKSV_Get_SignatureWEB();
                    signedData = GetPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), RKSV_Get_WebCertificateHex(), AesKey, IV, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                    Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "_" + Convert.ToBase64String(RKSV_Get_SignatureWEB());
                    return signedData;
                }
            }

            return signedData;
        }

        /// <summary>
        /// JWS counterpart of SignatureAsQrc, with the same cases and fallbacks. Each part is
        /// Base64Url-encoded and the parts are joined by dots.
        /// </summary>
        public string SignatureAsJws(Transaction Posting)
        {
            Information("SignatureAsJws");

            if (Environment.IsModuleTrue(Module.RksvWebService))
            {
                if (RKSV_WebServiceGetIsWeb(GetDefaultStore(), RKSV_WebServiceReadXML_CertAtr(GetDefaultStore())))
                {
                    if (asw == null)
                    {
                        asw = ASignWeb.Get_WebClassPointer();
                    }
                }
            }
            if (Accounts == null)
            {
                Open();
            }

            string AesKey = string.Empty;
            string IV = string.Empty;

            string signedData = string.Empty;

            // Without a key and IV entry for the posting, the payload cannot be rebuilt, so an
            // empty string is returned.
            if (!Accounts.FindRkSvData(Posting.GetStoreId(), Posting.GetId(), out AesKey, out IV))
            {
                return signedData;
            }

            if (Posting.GetSignatureKind() == Transaction.SignatureKind.Start)
            {
                signedData = GetJwsProtectedHeader() + "." +
                GetJwsPayload(StartRawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), Posting.GetSerialNumber(), AesKey, IV)) + "." +
                Base64Url(Posting.GetSignature());
                return signedData;
            }
            else if (Posting.GetSignatureKind() == Transaction.SignatureKind.Start)
            {
                if (asw.GetWebSessionStatus())
                {
                    RKSV_Get_SignatureWEB();
                    signedData = GetJwsProtectedHeader() + "." +
                    GetJwsPayload(StartRawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), RKSV_Get_WebCertificateHex(), AesKey, IV)) + "." +
                    Base64Url(RKSV_Get_SignatureWEB());
                    return signedData;
                }
            }

            if (Posting.GetSignatureKind() == Transaction.SignatureKind.Standard)
            {
                signedData = GetJwsProtectedHeader() + "." + GetJwsPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), Posting.GetSerialNumber(), AesKey, IV, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "." + Base64Url(Posting.GetSignature());
                return signedData;
            }
            else if (Posting.GetSignatureKind() == Transaction.SignatureKind.Standard)
            {
                if (asw.GetWebSessionStatus())
                {
                    RKSV_Get_SignatureWEB();
                    signedData = GetJwsProtectedHeader() + "." + GetJwsPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), RKSV_Get_WebCertificateHex(), AesKey, IV, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                    Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "." + Base64Url(RKSV_Get_SignatureWEB());
                    return signedData;
                }
            }

            if (Posting.GetSignatureKind() == Transaction.SignatureKind.Final)
            {
                signedData = GetJwsProtectedHeader() + "." + GetJwsPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), Posting.GetSerialNumber(), AesKey, IV, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "." + Base64Url(Posting.GetSignature());
                return signedData;
            }
            else if (Posting.GetSignatureKind() == Transaction.SignatureKind.Final)
            {
                if (asw.GetWebSessionStatus())
                {
                    RKSV_Get_SignatureWEB();
                    signedData = GetJwsProtectedHeader() + "." + GetJwsPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), RKSV_Get_WebCertificateHex(), AesKey, IV, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                        Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "." + Base64Url(RKSV_Get_SignatureWEB());
                    return signedData;
                }
            }

            return signedData;
        }

        /// <summary>
        /// Works like the other SignatureAsJws, but takes the AES key (as Base64) and the cash desk
        /// id from the caller and skips the FindRkSvData lookup, so it returns a JWS even when the
        /// chart has no entry for the posting.
        /// </summary>
        public string SignatureAsJws(Transaction Posting, string AesKey, string EposId)
        {
            Information("SignatureAsJws");
            //2020
            if (Environment.IsModuleTrue(Module.RksvWebService))
            {
                if (RKSV_WebServiceGetIsWeb(GetDefaultStore(), RKSV_WebServiceReadXML_CertAtr(GetDefaultStore())))
                {
                    if (asw == null)
                    {
                        asw = ASignWeb.Get_WebClassPointer();
                    }
                }
            }
            if (Accounts == null)
            {
                Open();
            }

            string signedData = string.Empty;

            // EposId stands in for the cash desk IV in the second field, in the encryption and in
            // the start chain hash.
            if (Posting.GetSignatureKind() == Transaction.SignatureKind.Start)
            {
                signedData = GetJwsProtectedHeader() + "." +
                GetJwsPayload(StartRawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), Posting.GetSerialNumber(), AesKey, EposId)) + "." +
                Base64Url(Posting.GetSignature());
                return signedData;
            }
            //2020
            else if (Posting.GetSignatureKind() == Transaction.SignatureKind.Start)
            {
                if (asw.GetWebSessionStatus())
                {
                    RKSV_Get_SignatureWEB();
                    signedData = GetJwsProtectedHeader() + "." +
                    GetJwsPayload(StartRawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), RKSV_Get_WebCertificateHex(), AesKey, EposId)) + "." +
                    Base64Url(RKSV_Get_SignatureWEB());
                    return signedData;
                }
            }

            if (Posting.GetSignatureKind() == Transaction.SignatureKind.Standard)
            {
                signedData = GetJwsProtectedHeader() + "." + GetJwsPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), Posting.GetSerialNumber(), AesKey, EposId, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "." + Base64Url(Posting.GetSignature());
                return signedData;
            }
            else if (Posting.GetSignatureKind() == Transaction.SignatureKind.Standard)
            {
                if (asw.GetWebSessionStatus())
                {
                    signedData = GetJwsProtectedHeader() + "." + GetJwsPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), RKSV_Get_WebCertificateHex(), AesKey, EposId, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                    Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "." + Base64Url(RKSV_Get_SignatureWEB());
                    return signedData;
                }
            }

            if (Posting.GetSignatureKind() == Transaction.SignatureKind.Final)
            {
                signedData = (GetJwsProtectedHeader() + "." + GetJwsPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), Posting.GetSerialNumber(), AesKey, EposId, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "." + Base64Url(Posting.GetSignature()));
                return signedData;
            }
            else if (Posting.GetSignatureKind() == Transaction.SignatureKind.Final)
            {
                if (asw.GetWebSessionStatus())
                {
                    signedData = GetJwsProtectedHeader() + "." + GetJwsPayload(RawData(Posting.GetStoreId(), Posting.GetId(), Posting.GetTransactionDate(), RKSV_Get_WebCertificateHex(), AesKey, EposId, Posting.GetRkSvPrevConcatSig(), Posting.GetCounterAsLong(),
                    Posting.GetAmountByStandardRated(), Posting.GetAmountByReducedRated1(), Posting.GetAmountByReducedRated2(), Posting.GetAmountByZeroRated(), Posting.GetAmountByDiverseRated())) + "." + Base64Url(RKSV_Get_SignatureWEB());
                    return signedData;
                }
            }

            return signedData;
        }

        /// <summary>
        /// Returns true when the default store has no start data yet. Otherwise a working signer is
        /// required. If the mini driver or certificate check fails, the web path is tried when the
        /// first Aktiviert entry reads "true", and the result depends on whether a web session
        /// starts with the XML user and password. A local certificate's serial must be registered
        /// for the default store, unless IsRandD() is true.
        /// </summary>
        public bool IsCertificateAvailable()
        {
            Debug("IsCertificateAvailable...");
            Information("IsCertificateAvailable");


            if (Environment.IsModuleTrue(Module.RksvWebService))
            {
                if (RKSV_WebServiceGetIsWeb(GetDefaultStore(), RKSV_WebServiceReadXML_CertAtr(GetDefaultStore())))
                {
                    if (asw == null)
                    {
                        asw = ASignWeb.Get_WebClassPointer();
                    }
                }
            }
            if (Accounts == null)
            {
                Open();
            }

            string SerialNo = string.Empty;

            // Without start data there is no chain yet, so no certificate is demanded.
            if (!StartDataExist(GetDefaultStore()))
            {
                return true;
            }

            if (!ASignP11.CheckMiniDriverVersion() || !ASignP11.CheckCertificate(out SerialNo))
            {
                Debug("IsCertificateAvailable... CheckMiniDriverVersion NO " + SerialNo);
                if (RKSV_WebServiceReadXML_Aktiv(GetDefaultStore(), "", true).Equals("true"))
                {
                    SerialNo = RKSV_WebServiceReadXML_CertAtr(GetDefaultStore());
                    // Starting the session also creates the web ZDA and certificate, and a failure
                    // in any of these steps returns false.
                    if (!Rksv_StartWebSession(RKSV_WebServiceReadXML(GetDefaultStore(), 1), RKSV_WebServiceReadXML(GetDefaultStore(), 0)))
                    {
                        Debug("IsWebCertificateAvailable... NO");
                        return false;
                    }
                    Debug("IsWebCertificateAvailable...is OK");
                    return true;
                }
                return false;
            }

            if (string.IsNullOrEmpty(SerialNo) || !Accounts.RkSvIdExists(GetDefaultStore(), SerialNo))
            {
                if (!IsRandD())
                {
                    Debug("IsCertificateAvailable... Account No Exists");
                    return false;
                }
            }

            Debug("IsCertificateAvailable...is OK");
            return true;
        }

        /// <summary>
        /// Re-signs the store's postings from its last start posting onward. First it collects and
        /// logs their ids, stopping with false unless they strictly ascend. After the user
        /// confirms, it re-signs each posting without a serial through Posting.Resign, and once one
        /// has been re-signed, every later posting too. Returns true also when the user declines.
        /// ReportFile names the log in every case.
        /// </summary>
        public bool Resign(out string ReportFile, int StoreId, bool FromStartReceipt = false, BackgroundWorker ResignJob = null)
        {
            Debug("Resign");
            Information("Resign");

            if (Environment.IsModuleTrue(Module.RksvWebService))
            {
                if (RKSV_WebServiceGetIsWeb(GetDefaultStore(), RKSV_WebServiceReadXML_CertAtr(GetDefaultStore())))
                {
                    if (asw == null)
                    {
                        asw = ASignWeb.Get_WebClassPointer();
                    }
                }
            }

            #region Initialize 

            ReportFile = GetGlobalDataDirectory() + "$$wklog_" + GetSortableTimeStampWithHyphen() + ".log";
            File.Delete(ReportFile);
            StreamWriter Report = new StreamWriter(ReportFile);
            Report.WriteLine("Check certificate...");

            if (Accounts == null)
            {
                Open();
            }

            #endregion

            #region Read last Posting from store

            // Like CheckDatabase, the walk starts at the last start posting and follows the index.
            ulong PostingIdLower = Accounts.GetRkSvLastStartPosting(StoreId);
            Transaction Posting = new Transaction();
            bool Posting_Found = false;
            Posting_Found = Posting.FindByTransactionNo(PostingIdLower, StoreId);

            #endregion

            #region 2015-09-15, one store only 

            List<ulong> Resignables = new List<ulong>();

            ResignJob?.ReportProgress(0);

            // Same walk as in CheckDatabase. A lower store id ends it, and rows of other stores or
            // with lower ids are skipped.
            while (Posting_Found)
            {
                Posting.StructuralLoad();

                if (GetDefaultStore() > Posting.GetStoreId())
                {
                    break;
                }

                if (GetDefaultStore() == Posting.GetStoreId() && PostingIdLower <= Posting.GetId())
                {
                    // With FromStartReceipt the start posting itself is left out, so only the
                    // postings after it are collected.
                    if (!FromStartReceipt || PostingIdLower < Posting.GetId())
                    {
                        Resignables.Add(Posting.GetId());
                    }

                    Report.WriteLine(string.Format("Scanned...\t{0}\t{1}\t{2}\t{3}", Posting.GetSerialNumber(), Posting.GetId(), Posting.GetBalanceId(), Posting.GetCashierId()));
                }

                Posting_Found = Posting.FindRightByIndex();
            }

            #endregion

            Posting.Dispose();

            long PreviousId = 0;
            foreach (ulong CurrentId in Resignables)
            {
                // Ids are compared as long. For example, 5, 6, 6 fails on the second 6, while an
                // empty list passes.
                if ((long)CurrentId <= PreviousId)
                {
                    Report.WriteLine("Check certificate... failed.");
                    Report.Close();
                    return false;
                }
                else
                {
                    PreviousId = (long)CurrentId;
                }
            }
            Report.WriteLine("Check certificate... completed.");

            // No is the default button. Answering No closes the log and reports success without
            // changing any posting.
            if (MessageBoxResult.No == MessageBox.Show(Translator.GetString("RKSV_StartResign"), Translator.GetString("RkSv_Data"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                Report.Close();
                return true;
            }

            #region Start resignation

            // Once true, this stays true. Re-signing one posting changes the reference value that
            // RawData embeds into the next posting, so every later posting is re-signed whatever
            // its serial. With FromStartReceipt it starts out true.
            bool ResignAlways = FromStartReceipt;

            ResignJob?.ReportProgress(0);
            double Progress = 0;

            Report.WriteLine("Resign certificate...");
            string SerialNo;
            bool type;

            // The serial is fetched once and used only as the "new serial" column of the log.
            Seriennummer(StoreId, out SerialNo, out type);
            Debug("Resign SerialNo: " + SerialNo + " | Type: " + type);

            foreach (ulong CurrentId in Resignables)
            {
                Posting = new Transaction();

                // A posting that fails to load is skipped, but it still counts toward progress.
                if (Posting.LoadByTransactionNo(CurrentId, StoreId))
                {
                    string CurrentSerialNo = Posting.GetSerialNumber();


                    //NEW Web
                    if (CurrentSerialNo.Equals("") && Environment.IsModuleTrue(Module.RksvWebService) && RKSV_WebServiceGetIsWeb(GetDefaultStore(), RKSV_WebServiceReadXML_CertAtr(GetDefaultStore())) && RKSV_WebServiceReadXML_Aktiv(StoreId, RKSV_WebServiceReadXML_CertAtr(GetDefaultStore()), false).Equals("true"))
                    {
                        // A posting without a serial takes the web certificate's id when the web
                        // signer is configured and that certificate's own Aktiviert entry reads
                        // "true" (the V1 false lookup).
                        CurrentSerialNo = RKSV_Get_WebCertificateHex();
                    }

                    if (ResignAlways || string.IsNullOrEmpty(CurrentSerialNo))
                    {
                        if (Posting.Resign())
                        {
                            Report.WriteLine(string.Format("Resigned...\t{0}\t{1}\t{2}", Posting.GetId(), SerialNo, CurrentSerialNo));
                        }

                        ResignAlways = true;
                    }
                }

                // Progress is the share of ids processed. For example, the 3rd of 4 reports
                // (int)(3.0/4*100) = 75.
                ResignJob?.ReportProgress((int)((Progress = Progress + 1) / Resignables.Count * 100));

                Posting.Dispose();
            }

            Report.WriteLine("Resign certificate... completed.");
            Report.Close();

            #endregion

            return true;
        }

        #region 2015-09-18 V2, optimized for versions 2.1.2 to 2.2.8

        /// <summary>
        /// Restores lost signatures of the store's postings from event-log text. It collects the
        /// ids from the last start posting onward, checks that they ascend and asks the user. Then,
        /// for each posting, it searches for a StdSig/StdRef pair tagged with that posting and
        /// store id: first in the sorted evlog_*.zip archives, each paired with its successor and
        /// the last one with evlog.dat, then in the plain evlog.dat. A found pair is written back
        /// through RepairSignature and logged with 1 or 0; otherwise "Missing data" is logged.
        /// </summary>
        public bool Repair(out string ReportFile, int StoreId, BackgroundWorker RepairJob = null)
        {
            if (Environment.IsModuleTrue(Module.RksvWebService))
            {
                if (RKSV_WebServiceGetIsWeb(GetDefaultStore(), RKSV_WebServiceReadXML_CertAtr(GetDefaultStore())))
                {
                    if (asw == null)
                    {
                        asw = ASignWeb.Get_WebClassPointer();
                    }
                }
            }
            bool ResignAfterwards = false; //* Not yet implemented
            string SerialNoAfterwards = string.Empty; //* ..

            #region Initialize 

            ReportFile = GetGlobalDataDirectory() + "$$wklog_" + GetSortableTimeStampWithHyphen() + ".log";
            File.Delete(ReportFile);
            StreamWriter Report = new StreamWriter(ReportFile);
            Report.WriteLine("Check certificate...");
            if (Accounts == null)
            {
                Open();
            }

            #endregion

            #region Read last Posting from store

            // The lower bound is the last start posting, as in Resign.
            ulong PostingIdLower = Accounts.GetRkSvLastStartPosting(StoreId);
            Transaction Posting = new Transaction();
            bool Posting_Found = false;
            Posting_Found = Posting.FindByTransactionNo(PostingIdLower, StoreId);

            #endregion

            #region 2015-09-15, one store only 

            // Rules to repair missing certificates:
            // 1. Only transactions from this store

            List<ulong> Repairables = new List<ulong>();

            RepairJob?.ReportProgress(0);

            while (Posting_Found)
            {
                Posting.StructuralLoad();

                if (GetDefaultStore() > Posting.GetStoreId())
                {
                    break;
                }

                if (GetDefaultStore() == Posting.GetStoreId() && PostingIdLower <= Posting.GetId())
                {
                    Repairables.Add(Posting.GetId());

                    Report.WriteLine(string.Format("Scanned...\t{0}\t{1}\t{2}\t{3}", Posting.GetSerialNumber(), Posting.GetId(), Posting.GetBalanceId(), Posting.GetCashierId()));
                }

                Posting_Found = Posting.FindRightByIndex();
            }

            #endregion

            Posting.Dispose();

            long PreviousId = 0;
            foreach (ulong CurrentId in Repairables)
            {
                if ((long)CurrentId <= PreviousId)
                {
                    Report.WriteLine("Check certificate... failed.");
                    Report.Close();
                    return false;
                }
                else
                {
                    PreviousId = (long)CurrentId;
                }
            }
            Report.WriteLine("Check certificate... completed.");


            // No is the default button. Declining leaves the postings untouched and returns true.
            if (MessageBoxResult.No == MessageBox.Show(Translator.GetString("RKSV_StartRepair"), Translator.GetString("RkSv_Data"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                Report.Close();
                return true;
            }

            #region Start repair

            RepairJob?.ReportProgress(0);
            double Progress = 0;

            Report.WriteLine("Repair certificate...");

            string SerialNo;
            bool type;

            Seriennummer(StoreId, out SerialNo, out type);

            // Sorting by name orders the archives by the date digits that follow "evlog_", oldest
            // first.
            string[] evlogs = new List<string>(Directory.EnumerateFiles(GetGlobalDataDirectory(), "evlog_*.zip", SearchOption.TopDirectoryOnly)).ToArray();
            Array.Sort(evlogs);

            foreach (ulong CurrentId in Repairables)
            {
                Posting = new Transaction();

                if (Posting.LoadByTransactionNo(CurrentId, StoreId))
                {
                    string CurrentSerialNo = "";
                    // The serial tested here comes from Seriennummer, that is, from RKAesIcm or
                    // the web configuration, not from the posting. Recovery from the logs runs
                    // only when neither source yields a serial.
                    Seriennummer(StoreId, out CurrentSerialNo, out type);

                    if (string.IsNullOrEmpty(CurrentSerialNo))
                    {
                        string Sig = string.Empty;
                        string Ref = string.Empty;
                        string sId = string.Empty;
                        string Evl = string.Empty;

                        //**** Evlog1 to Evlog2 1. 2. 3. 4.
                        for (int i = 0; i < evlogs.Length; i++)
                        {
                            // Pairing each archive with its successor lets a StdSig line near the
                            // end of one file find its StdRef and "Fibu END" lines in the next.
                            // The newest archive is paired with the live evlog.dat.
                            if (i == evlogs.Length - 1)
                            {

                                bw(out Sig, out Ref, out sId, out Evl, CurrentId, StoreId, evlogs[i], GetGlobalDataDirectory() + "evlog.dat", true);
                            }
                            else
                            {
                                bw(out Sig, out Ref, out sId, out Evl, CurrentId, StoreId, evlogs[i], evlogs[i + 1], true);
                            }

                            // The search stops at the first file pair that yields all three
                            // values, so later files are not read.
                            if (!(Sig == string.Empty || Ref == string.Empty || sId == string.Empty))
                            {
                                break;
                            }
                        }
                        //** evlog.dat 5. if there is no log data
                        if (Sig == string.Empty || Ref == string.Empty || sId == string.Empty)
                        {
                            // As a last resort, the live evlog.dat is read as plain text.
                            bw(out Sig, out Ref, out sId, out Evl, CurrentId, StoreId, GetGlobalDataDirectory() + "evlog.dat", null, false);
                        }

                        if (!(Sig == string.Empty || Ref == string.Empty || sId == string.Empty))
                        {
                            // Sig is standard Base64 once bw has restored the padding. RefSig is
                            // recomputed exactly as StartRef and CreateRef compute it, from the
                            // full "header.payload.signature" text in Ref. The serial is stored as
                            // UTF-8 bytes.
                            byte[] RawSig = Convert.FromBase64String(Sig);
                            byte[] RefSig = ExtractFirstBytes(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(Ref)), 8);
                            byte[] SerNr = Encoding.UTF8.GetBytes(sId);

                            #region Compare certificate 
                            if (ResignAfterwards)
                            {
                                Transaction NextPosting = new Transaction();

                                if (NextPosting.LoadByTransactionNo(CurrentId + 1, StoreId))
                                {
                                    SerialNoAfterwards = CompareRefSig(NextPosting.GetStoreId(), NextPosting.GetId(), NextPosting.GetTransactionDate().Year, NextPosting.GetTransactionDate().Month, NextPosting.GetTransactionDate().Day,
                                    NextPosting.GetTransactionDate().Hour, NextPosting.GetTransactionDate().Minute, NextPosting.GetTransactionDate().Second, RefSig, NextPosting.GetSignature(), NextPosting.GetSerialNumber(),
                                    NextPosting.GetCounterAsLong(), NextPosting.GetAmountByStandardRated(), NextPosting.GetAmountByReducedRated1(), NextPosting.GetAmountByReducedRated2(),
                                    NextPosting.GetAmountByZeroRated(), NextPosting.GetAmountByDiverseRated());
                                }

                                NextPosting.Dispose();
                            }
                            #endregion
                            // The result only selects the 1 or 0 flag in the report line, and the
                            // loop continues either way.
                            if (RepairSignature(Posting.GetDatabaseId(), Posting.GetStoreId(), (int)Posting.GetId(), RawSig, RefSig, SerNr))
                            {
                                Report.WriteLine(string.Format("Repaired...\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", 1, Posting.GetId(), Evl, sId, Sig, Ref, SerialNoAfterwards));
                            }
                            else
                            {
                                Report.WriteLine(string.Format("Repaired...\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", 0, Posting.GetId(), Evl, sId, Sig, Ref, SerialNoAfterwards));
                            }
                        }
                        else
                        {
                            // Logged when no file supplied all of the signature, the reference and
                            // the serial.
                            Report.WriteLine(string.Format("Repaired...\t{0}\t{1}\t{2}", 0, Posting.GetId(), "Missing data"));
                        }
                    }
                }

                RepairJob?.ReportProgress((int)((Progress = Progress + 1) / Repairables.Count * 100));

                Posting.Dispose();
            }

            Report.WriteLine("Repair certificate... completed.");
            Report.Close();

            #endregion

            return true;
        }

        /// <summary>
        /// Rebuilds the full signed JWS text of a posting from its fields, its previous reference
        /// value and its signature, and returns it as text without hashing.
        /// </summary>
        private string CompareRefSig(int StoreId, ulong PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second, byte[] RefSig, byte[] RawSig, string SerialNo, long Counter, int StdAmt = 0, int Red1Amt = 0, int Red2Amt = 0, int ZeroAmt = 0, int SpecAmt = 0)
        {
            string JwsPartOne = GetJwsProtectedHeader() + "." + GetJwsPayload(RawData(StoreId, PostingId, new DateTime(Year, Month, Day, Hour, Minute, Second), SerialNo, RefSig, Counter, StdAmt, Red1Amt, Red2Amt, ZeroAmt, SpecAmt));

            return JwsPartOne + '.' + Base64Url(RawSig);
        }

        #endregion

        /// <summary>
        /// Reloads the chart so that newly saved start or stop data is visible. It always returns
        /// true, so the conditional in RegStartSig and RegStoppSig yields true after a successful
        /// save.
        /// </summary>
        private bool ReOpen()
        {
            Open();
            return true;
        }

        /// <summary>
        /// Builds the payload fields of a start posting, joined with '_': the ZDA for the serial,
        /// the cash desk IV, the posting id, the local date and time, five zero amounts "0,00", the
        /// Base64 of the AES-encrypted turnover counter 0, the serial, and as chain value the
        /// Base64 of the first 8 bytes of SHA-256 over the IV text. All store values come from the
        /// current chart.
        /// </summary>
        private string StartRawData(int StoreId, ulong PostingId, DateTime PostingDate, string SerialNo)
        {
            StringBuilder Data = new StringBuilder();

            Data.Append(Accounts.GetRkSvZda(StoreId, SerialNo));
            Data.Append('_');
            Data.Append(Accounts.GetRkSvCashDeskIV(StoreId));
            Data.Append('_');
            Data.Append(PostingId.ToString());
            Data.Append('_');
            // Local time with no offset or fractions. For example, nine seconds past 14:05 prints
            // "T14:05:09" after the date.
            Data.Append(PostingDate.ToString("yyyy-MM-ddTHH:mm:ss"));
            Data.Append('_');
            // A start posting carries no turnover, so all five amount fields are fixed zeros with
            // a comma separator, as D2S would format them.
            Data.Append("0,00");
            Data.Append('_');
            Data.Append("0,00");
            Data.Append('_');
            Data.Append("0,00");
            Data.Append('_');
            Data.Append("0,00");
            Data.Append('_');
            Data.Append("0,00");
            Data.Append('_');
            Data.Append(Convert.ToBase64String(RKAesIcm.Encrypt(0L, Accounts.GetRkSvCashDeskIV(StoreId), PostingId.ToString(), Accounts.GetRkSvAesKey(StoreId))));
            Data.Append('_');
            Data.Append(SerialNo);
            Data.Append('_');
            // The start posting has no predecessor, so the hash of the cash desk IV fills the
            // position where RawData puts the previous reference value.
            string Hash = Convert.ToBase64String(ExtractFirstBytes(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(Accounts.GetRkSvCashDeskIV(StoreId))), 8));
            Data.Append(Hash);
            return Data.ToString();
        }

        /// <summary>
        /// Same layout, but EposId replaces the chart's cash desk IV in the second field, in the
        /// encryption and in the chain hash. AesKey is decoded from Base64 before use, and invalid
        /// Base64 throws FormatException.
        /// </summary>
        private string StartRawData(int StoreId, ulong PostingId, DateTime PostingDate, string SerialNo, string AesKey, string EposId)
        {

            StringBuilder Data = new StringBuilder();

            Data.Append(Accounts.GetRkSvZda(StoreId, SerialNo));
            Data.Append('_');
            Data.Append(EposId);
            Data.Append('_');
            Data.Append(PostingId.ToString());
            Data.Append('_');
            Data.Append(PostingDate.ToString("yyyy-MM-ddTHH:mm:ss"));
            Data.Append('_');
            Data.Append("0,00");
            Data.Append('_');
            Data.Append("0,00");
            Data.Append('_');
            Data.Append("0,00");
            Data.Append('_');
            Data.Append("0,00");
            Data.Append('_');
            Data.Append("0,00");
            Data.Append('_');
            Data.Append(Convert.ToBase64String(RKAesIcm.Encrypt(0L, EposId, PostingId.ToString(), Convert.FromBase64String(AesKey))));
            Data.Append('_');
            Data.Append(SerialNo);
            Data.Append('_');
            string Hash = Convert.ToBase64String(ExtractFirstBytes(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(EposId)), 8));
            Data.Append(Hash);
            return Data.ToString();
        }

        /// <summary>
        /// Payload of standard and final postings. The first four fields are the same as in
        /// StartRawData. Then come the five amounts converted from cents by D2S (1999 becomes
        /// "19,99", -250 becomes "-2,50"), the encrypted counter Amount, the serial, and the Base64
        /// of Signature, which callers fill with the previous posting's reference value.
        /// </summary>
        private string RawData(int StoreId, ulong PostingId, DateTime PostingDate, string SerialNo, byte[] Signature, long Amount, int StdAmt = 0, int Red1Amt = 0, int Red2Amt = 0, int ZeroAmt = 0, int SpecAmt = 0)
        {
            StringBuilder Data = new StringBuilder();

            Data.Append(Accounts.GetRkSvZda(StoreId, SerialNo));
            Data.Append('_');
            Data.Append(Accounts.GetRkSvCashDeskIV(StoreId));
            Data.Append('_');
            Data.Append(PostingId.ToString());
            Data.Append('_');
            Data.Append(PostingDate.ToString("yyyy-MM-ddTHH:mm:ss"));
            Data.Append('_');
            // Dividing as decimal keeps the cents exact, and integer division would drop them.
            Data.Append(D2S((decimal)StdAmt / 100));
            Data.Append('_');
            Data.Append(D2S((decimal)Red1Amt / 100));
            Data.Append('_');
            Data.Append(D2S((decimal)Red2Amt / 100));
            Data.Append('_');
            Data.Append(D2S((decimal)ZeroAmt / 100));
            Data.Append('_');
            Data.Append(D2S((decimal)SpecAmt / 100));
            Data.Append('_');
            Data.Append(Convert.ToBase64String(RKAesIcm.Encrypt(Amount, Accounts.GetRkSvCashDeskIV(StoreId), PostingId.ToString(), Accounts.GetRkSvAesKey(StoreId))));
            Data.Append('_');
            Data.Append(SerialNo);
            Data.Append('_');
            // The full Signature bytes are encoded here, unlike StartRawData, which hashes and
            // truncates the IV.
            string Hash = Convert.ToBase64String(Signature);
            Data.Append(Hash);
            return Data.ToString();
        }

        /// <summary>
        /// Variant that takes the AES key as Base64 and uses EposId in place of the chart's cash
        /// desk IV, as in the matching StartRawData overload.
        /// </summary>
        private string RawData(int StoreId, ulong PostingId, DateTime PostingDate, string SerialNo, string AesKey, string EposId, byte[] Signature, long Amount, int StdAmt = 0, int Red1Amt = 0, int Red2Amt = 0, int ZeroAmt = 0, int SpecAmt = 0)
        {
           
            StringBuilder Data = new StringBuilder();

            Data.Append(Accounts.GetRkSvZda(StoreId, SerialNo));
            Data.Append('_');
            Data.Append(EposId);
            Data.Append('_');
            Data.Append(PostingId.ToString());
            Data.Append('_');
            Data.Append(PostingDate.ToString("yyyy-MM-ddTHH:mm:ss"));
            Data.Append('_');
            Data.Append(D2S((decimal)StdAmt / 100));
            Data.Append('_');
            Data.Append(D2S((decimal)Red1Amt / 100));
            Data.Append('_');
            Data.Append(D2S((decimal)Red2Amt / 100));
            Data.Append('_');
            Data.Append(D2S((decimal)ZeroAmt / 100));
            Data.Append('_');
            Data.Append(D2S((decimal)SpecAmt / 100));

            // ACHTUNG, EposId == CashDesk, IN V2 ist ein RKSV CashBox / EPOS Workstation AES-KEY

            Data.Append('_');
            Data.Append(Convert.ToBase64String(RKAesIcm.Encrypt(Amount, EposId, PostingId.ToString(), Convert.FromBase64String(AesKey))));
            Data.Append('_');
            Data.Append(SerialNo);
            Data.Append('_');
            string Hash = Convert.ToBase64String(Signature);
            Data.Append(Hash);

            return Data.ToString();
        }

        /// <summary>
        /// Formats with exactly two decimals in the current culture and turns a '.' separator into
        /// ','. Where the culture already uses ',', Replace changes nothing.
        /// </summary>
        private string D2S(decimal value)
        {
            return value.ToString("0.00").Replace(".", ",");
        }

        /// <summary>
        /// Returns the first ExtractSize bytes as a new array, or an empty array when the input is
        /// shorter. A 32-byte SHA-256 hash with size 8 yields its first 8 bytes.
        /// </summary>
        private static byte[] ExtractFirstBytes(byte[] ConcatRaw, int ExtractSize = 8)
        {
            if (ConcatRaw.Length < ExtractSize)
            {
                return new byte[0];
            }
            byte[] subset = new byte[ExtractSize];
            Array.Copy(ConcatRaw, subset, subset.Length);
            return subset;
        }

        /// <summary>
        /// Base64Url of the JSON header that names the ES256 algorithm. Every call yields the same
        /// text, so signing, reference hashing and rebuilt JWS strings agree.
        /// </summary>
        private static string GetJwsProtectedHeader()
        {
            return Base64Url("{\"alg\":\"ES256\"}");
        }

        /// <summary>
        /// QR texts use this prefixed text directly, and JWS payloads Base64Url-encode it first.
        /// </summary>
        private static string GetPayload(string RawText)
        {
            return "_R1-" + RawText;
        }

        private static string GetJwsPayload(string RawText)
        {
            return Base64Url(GetPayload(RawText));
        }

        private static string Base64Url(string Input)
        {
            return Base64Url(Encoding.UTF8.GetBytes(Input));
        }

        /// <summary>
        /// Produces standard Base64 without '=' padding, with '+' changed to '-' and '/' to '_'.
        /// For example, bytes FB FF give "+/8=", then "+/8", then "-_8". bw reverses this mapping
        /// when reading the logs.
        /// </summary>
        private static string Base64Url(byte[] Input)
        {
            StringBuilder Builder = new StringBuilder(Convert.ToBase64String(Input).TrimEnd('='));
            Builder.Replace('+', '-');
            Builder.Replace('/', '_');
            return Builder.ToString();
        }

        /// <summary>
        /// Creates asw if needed, then starts the session, marks it active, creates the ZDA and
        /// then the certificate. Returns true only if all three calls succeed.
        /// </summary>
        public bool Rksv_StartWebSession(string userWeb, string pwWeb)
        {
            if (asw == null)
            {
                asw = ASignWeb.Get_WebClassPointer();
            }

            if (asw.StartWebSession(userWeb, pwWeb))
            {
                Debug("ASing Rksv_StartWebSession OK");
                asw.SetWebSessionStatus(true);
                // The session stays marked active even when the ZDA or certificate step fails.
                if (asw.CreateWebZDA())
                {
                    if (asw.CreateWebCertificate())
                    {
                        Debug("ASing Rksv_StartWebSession CreateWebCertificate OK");
                        return true;
                    }
                    Error("ASing Rksv_StartWebSession CreateWebCertificate ERROR");
                    return false;
                }
                Error("ASing Rksv_StartWebSession CreateWebZDA ERROR");
                return false;
            }
            Error("ASing Rksv_StartWebSession Start ERROR");
            return false;
        }

        /// <summary>
        /// This and the following RKSV_* wrappers forward to the shared asw without a null check,
        /// except RKSV_Get_WebCertificateHex, which creates asw on demand.
        /// </summary>
        public bool RKSV_TESTVerifySig(string jws, string beleg, byte[] signature, string certificate)
        {
            return asw.VerifySignature(signature, jws, beleg, certificate);
        }

        public void RKSV_Set_WebSessionStatus(bool status)
        {
            asw.SetWebSessionStatus(status);
        }

        public void RKSV_Set_WebServiceDeaktive(bool status)
        {
            asw.SetWebDeaktive(status);
        }

        public bool RKSV_Get_WebServiceDeaktive()
        {
            return asw.GetWebDeaktive();
        }

        public bool RKSV_Get_WebSessionStatus()
        {
            return asw.GetWebSessionStatus();
        }

        public bool RKSV_Create_WebZDA()
        {
            if (asw.CreateWebZDA())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string RKSV_Get_WebZDA()
        {
            return asw.GetWebZDA();
        }

        public bool RKSV_Create_WebCertificate()
        {
            if (asw.CreateWebCertificate())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string RKSV_Get_WebCertificateHex()
        {
            if (asw == null)
            {
                asw = ASignWeb.Get_WebClassPointer();
            }
            return asw.Get_WebCertificateHex();
        }

        public bool RKSV_End_WebSession()
        {
            return asw.EndWebSession();
        }

        /// <summary>
        /// Returns the signer's status code, and StartSig and CreateSig treat only 0 as success.
        /// </summary>
        public int RKSV_Create_SignWeb(string belegzeile, out byte[] signature)
        {
            return asw.SigniereWeb(belegzeile, out signature);
        }
        public void RKSV_CreateJWS(string belegzeile, out byte[] jws)
        {
            asw.SigniereJWSWeb(belegzeile, out jws);
        }
        public void RKSV_SetJWS(string jws)
        {
            asw.SetJWS(jws);
        }

        public byte[] RKSV_Get_SignatureWEB()
        {
            return asw.GetWebSignature();
        }

        public string RKSV_Get_WebCertificate()
        {
            return asw.GetWebCertificate();
        }

        public string RKSV_Get_Issuer_sigcert()
        {
            return asw.Get_Issuer_sigcert();
        }

        /// <summary>
        /// Appends a new Certificate element with Id SerialNo under lorvoRa/Finance/RkSv in the
        /// store's file. Its children are Manufacturer, Zda, Signature, Issuer, Benutzer, Password,
        /// Aktiviert, web set to "true", WEBDate1 with the certificate's expiry text and WEBDate2
        /// with today's date. An existing entry with the same Id is kept, and a second element is
        /// added.
        /// </summary>
        public bool RKSV_WebServiceWriteXML(int StoreId, string SerialNo, string Zda, string Manufacturer, string Signature, string IssuerInf, string User, string Password, string deaktiviert)
        {
            string directoryName = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
            // A negative store id or a missing file logs an error and returns false without
            // writing anything.
            if (StoreId < 0 || !File.Exists(directoryName))
            {
                Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                return false;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(directoryName);
            Environment.Mailslot.Debug("WEB Client XML schreiben");
            // The RkSv node must exist, because the new certificate is appended to it.
            XmlNode rowNode = doc.SelectSingleNode("lorvoRa/Finance/RkSv");
            XmlElement certificate = doc.CreateElement("Certificate");
            XmlAttribute Id = doc.CreateAttribute("Id");
            Id.Value = SerialNo;
            certificate.SetAttributeNode(Id);

            // eposdtrl.xml 04.09.2020 RKSV Version 2
            XmlElement cherm = doc.CreateElement("Manufacturer");
            XmlElement zda = doc.CreateElement("Zda");
            XmlElement sig = doc.CreateElement("Signature");
            XmlElement ising = doc.CreateElement("Issuer");
            XmlElement webuser = doc.CreateElement("Benutzer");
            XmlElement webpw = doc.CreateElement("Password");
            XmlElement webactive = doc.CreateElement("Aktiviert");
            XmlElement webaktiv = doc.CreateElement("web");
            XmlElement webdate1 = doc.CreateElement("WEBDate1");
            XmlElement webdate2 = doc.CreateElement("WEBDate2");
            cherm.AppendChild(doc.CreateTextNode(Manufacturer));
            certificate.AppendChild(cherm);

            zda.AppendChild(doc.CreateTextNode(Zda));
            certificate.AppendChild(zda);

            sig.AppendChild(doc.CreateTextNode(Signature));
            certificate.AppendChild(sig);

            ising.AppendChild(doc.CreateTextNode(IssuerInf));
            certificate.AppendChild(ising);
            // The element is attached before the remaining children are added, which is fine
            // because everything stays in memory until Save.
            rowNode.AppendChild(certificate);
            webuser.AppendChild(doc.CreateTextNode(User));
            certificate.AppendChild(webuser);
            // RKSV_WebServiceReadXML with option 0 reverses this Base64 encoding using ASCII
            // decoding.
            webpw.AppendChild(doc.CreateTextNode(Convert.ToBase64String(Encoding.ASCII.GetBytes(Password))));
            certificate.AppendChild(webpw);
            webactive.AppendChild(doc.CreateTextNode(deaktiviert));
            certificate.AppendChild(webactive);
            webaktiv.AppendChild(doc.CreateTextNode("true"));
            certificate.AppendChild(webaktiv);
            webdate1.AppendChild(doc.CreateTextNode(RKSV_SignatureDate(Signature)));
            certificate.AppendChild(webdate1);
            DateTime ftime;
            ftime = new DateTime();
            ftime = DateTime.Now;
            int tag = ftime.Day;
            int monat = ftime.Month;
            int jahr = ftime.Year;
            // Day and month have no leading zeros. For example, day 5 and month 3 give "5.3."
            // followed by the year. The constructors parse this value back with DateTime.Parse.
            string datum = tag + "." + monat + "." + jahr;
            webdate2.AppendChild(doc.CreateTextNode(datum));
            certificate.AppendChild(webdate2);
            doc.Save(directoryName);
            return true;
        }

        /// <summary>
        /// Reads the Signature text as the ASCII bytes of an X.509 certificate and returns its
        /// expiry in local time, formatted by GetExpirationDateString. Empty input gives an empty
        /// string, and text the constructor cannot parse makes it throw.
        /// </summary>
        public string RKSV_SignatureDate(string signature)
        {
            string res = "";
            if (!signature.Equals(""))
            {
                System.Security.Cryptography.X509Certificates.X509Certificate X509signature = new System.Security.Cryptography.X509Certificates.X509Certificate(Encoding.ASCII.GetBytes(signature));
                res = X509signature.GetExpirationDateString();
            }
            return res;
        }

        /// <summary>
        /// Streams through the file. At each Certificate element it keeps the first attribute value
        /// and stops once that value equals CheckID. The first text node after a Certificate start
        /// tag, which comes from its first child, is also compared with CheckID. A text match is
        /// returned only when it is exactly 8 characters long. Otherwise the last attribute seen is
        /// returned, which is empty when the file has no certificates.
        /// </summary>
        public string RKSV_WebServiceReadXML_CertAtr(int StoreId, string CheckID)
        {
            bool isStartTag = false, Beendet = false;
            string cert_HEX = "";
            string cert_Atr = "";
            string directoryName = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
            if (StoreId < 0 || !File.Exists(directoryName))
            {
                Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                return "";
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(directoryName);

            //Load XML file as FileStream
            XmlTextReader reader = new XmlTextReader(directoryName);
            reader.XmlResolver = null;

            // After a match, Read runs once more before the flag ends the loop, which does not
            // change the result.
            while (reader.Read() && !Beendet)
            {
                switch (reader.NodeType)
                {
                    // Read beginning of element.
                    case XmlNodeType.Element:
                        if (reader.Name == "Certificate")
                        {
                            if (reader.HasAttributes)
                            {
                                // GetAttribute(0) takes the first attribute by position, whatever
                                // its name. RKSV_WebServiceWriteXML writes Id as the only
                                // attribute.
                                cert_Atr = reader.GetAttribute(0);
                                if (CheckID == cert_Atr)
                                {
                                    Beendet = true;
                                }
                            }
                            isStartTag = true;
                        }
                        break;
                    // Read text content of element.
                    case XmlNodeType.Text:  //Display the text in each element.
                        if (isStartTag)
                        {
                            if (CheckID == reader.Value)
                            {
                                cert_HEX = reader.Value;
                                Beendet = true;
                            }
                            isStartTag = false;
                        }
                        break;
                }
            }
            reader.Close();
            // For example, when CheckID "AB12CD34" matches a first child's text, that 8-character
            // text is returned.
            if (cert_HEX.Equals("") || cert_HEX.Length != 8)
            {
                return cert_Atr;
            }
            return cert_HEX;
        }

        /// <summary>
        /// Without a check id, this stops at the first Certificate. Its first attribute is the
        /// result, unless the first text inside it is exactly 8 characters long, in which case that
        /// text is returned. Callers pass this value as the certificate id to
        /// RKSV_WebServiceGetIsWeb and RKSV_WebServiceReadXML_Aktiv.
        /// </summary>
        public string RKSV_WebServiceReadXML_CertAtr(int StoreId)
        {
            bool isStartTag = false, Beendet = false;
            string cert_HEX = "";
            string cert_Atr = "";
            string directoryName = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
            if (StoreId < 0 || !File.Exists(directoryName))
            {
                Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                return "";
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(directoryName);

            //Load XML file as FileStream
            XmlTextReader reader = new XmlTextReader(directoryName);
            reader.XmlResolver = null;

            while (reader.Read() && !Beendet)
            {
                switch (reader.NodeType)
                {
                    // Read beginning of element.
                    case XmlNodeType.Element:
                        if (reader.Name == "Certificate")
                        {
                            if (reader.HasAttributes)
                            {
                                cert_Atr = reader.GetAttribute(0);
                            }
                            isStartTag = true;
                        }
                        break;
                    // Read text content of element.
                    case XmlNodeType.Text:  //Display the text in each element.
                        if (isStartTag)
                        {
                            cert_HEX = reader.Value;
                            isStartTag = false;
                            Beendet = true;
                        }
                        break;
                }
            }
            reader.Close();
            if (cert_HEX.Equals("") || cert_HEX.Length != 8)
            {
                return cert_Atr;
            }
            return cert_HEX;
        }

        /// <summary>
        /// Returns the Id of the first Certificate that has a web child element, or an empty string
        /// when none has one or the file is missing.
        /// </summary>
        public string RKSV_WebServiceReadXML_Cert(int StoreId)
        {
            string cert = "";
            string directoryName = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
            if (StoreId < 0 || !File.Exists(directoryName))
            {
                Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                return cert;
            }
            //Load the XmlDocument with the XML.
            XmlDocument doc = new XmlDocument();
            doc.Load(directoryName);
            XPathNavigator nav = doc.CreateNavigator();

            // Find a Single node.
            XPathExpression expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
            XPathNodeIterator iterator = nav.Select(expr);

            foreach (XPathNavigator n in iterator)
            {
                string id = n.GetAttribute("Id", "");
                Environment.Mailslot.Debug("RKSV_WebServiceReadXML_Cert 1 sId " + id);
                if (id != null && !string.IsNullOrEmpty(id))
                {
                    //check web alway exits
                    if (n.SelectSingleNode("web") != null)
                    {
                        cert = id;
                        break;
                    }
                }
            }
            Environment.Mailslot.Debug("RKSV_WebServiceReadXML_Cert 1 " + cert);
            return cert;
        }

        /// <summary>
        /// Returns the text of the last Signature element in the file, in document order, whichever
        /// certificate holds it. The result is empty when there is none or the file is missing.
        /// </summary>
        public string RKSV_WebServiceReadXML_Sig(int StoreId, string SerialNo)
        {
            bool isStartTag = false;
            string siganture = "";
            string directoryName = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
            if (StoreId < 0 || !File.Exists(directoryName))
            {
                Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                return "";
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(directoryName);

            //Load XML file as FileStream
            XmlTextReader reader = new XmlTextReader(directoryName);
            reader.XmlResolver = null;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    // Read beginning of element.
                    case XmlNodeType.Element:
                        if (reader.Name == "Signature")
                        {
                            isStartTag = true;
                        }
                        break;
                    // Read text content of element.
                    case XmlNodeType.Text:  //Display the text in each element.
                        if (isStartTag)
                        {
                            siganture = reader.Value;
                            isStartTag = false;
                        }
                        break;
                }
            }
            reader.Close();
            return siganture;
        }

        //0  for Password
        //1  for WebUser
        public string RKSV_WebServiceReadXML(int StoreId, int option)
        {
            // Reads the first Password (option 0) or Benutzer (any other option) text in the file.
            // A password that is neither empty nor a single space is Base64-decoded as ASCII. An
            // empty result becomes the string "false", while a missing file returns an empty
            // string.
            bool isStartTag = false, Beendet = false;
            string passwort_User = "";
            string attribut = "";
            if (option == 0)
            {
                attribut = "Password";
            }
            else
            {
                attribut = "Benutzer";
            }
            string directoryName = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
            if (!File.Exists(directoryName))
            {
                Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                return "";
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(directoryName);

            //Load XML file as FileStream
            XmlTextReader reader = new XmlTextReader(directoryName);
            reader.XmlResolver = null;

            // Only the first matching element's text counts, because the flag ends the loop right
            // after it.
            while (reader.Read() && !Beendet)
            {
                switch (reader.NodeType)
                {
                    // Read beginning of element.
                    case XmlNodeType.Element:
                        if (reader.Name == attribut)
                        {
                            isStartTag = true;
                        }
                        break;
                    // Read text content of element.
                    case XmlNodeType.Text:  //Display the text in each element.
                        if (isStartTag)
                        {
                            if (passwort_User.Equals(""))
                            {
                                passwort_User = reader.Value;
                                Beendet = true;
                            }
                        }
                        break;
                }
            }
            // A stored password that is not valid Base64 makes FromBase64String throw.
            if (option == 0 && !passwort_User.Equals("") && !passwort_User.Equals(" "))
            {
                passwort_User = new ASCIIEncoding().GetString(Convert.FromBase64String(passwort_User));
            }
            reader.Close();
            // CreateSig's web path passes this value straight to the session start, so a missing
            // entry arrives there as "false".
            if (passwort_User.Equals(""))
            {
                passwort_User = "false";
            }
            return passwort_User;
        }

        // 0 aktuell letzer Web Start 1 Committed
        public string RKSV_WebServiceReadXML_Date(int StoreId, int i)
        {
            // Collects the values of every WEBDate1 and WEBDate2 element, and with several
            // certificates the last one in document order wins. An i of 0 selects WEBDate1 and any
            // other value selects WEBDate2. The result is empty when the element is absent or the
            // file is missing.
            string directoryName = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
            string date_w1 = "";
            string date_w2 = "";
            string date = "";
            if (StoreId < 0 || !File.Exists(directoryName))
            {
                Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                return date;
            }
            //Load the XmlDocument with the XML.
            XmlDocument doc = new XmlDocument();
            doc.Load(directoryName);
            XPathNavigator nav = doc.CreateNavigator();
            // Find a Single node.
            XPathExpression expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/WEBDate1");
            foreach (XPathNavigator n in nav.Select(expr))
            {
                if (n != null)
                {
                    date_w1 = n.Value;
                }
            }

            XPathExpression expr2 = nav.Compile("lorvoRa/Finance/RkSv/Certificate/WEBDate2");
            foreach (XPathNavigator n2 in nav.Select(expr2))
            {
                if (n2 != null)
                {
                    date_w2 = n2.Value;
                }
            }
            // The document is written back even though reading changed nothing.
            doc.Save(directoryName);

            if (i == 0)
            {
                date = date_w1;
            }
            else
            {
                date = date_w2;
            }
            return date;
        }

        // V1 = true Serial Datenzugestimmung FALSE Zertfikats Datenzugestimmung
        public string RKSV_WebServiceReadXML_Aktiv(int StoreId, string cert, bool V1)
        {
            // With V1 true, the result is the first Aktiviert text in the file, whatever
            // certificate holds it, and cert is not consulted. With V1 false, it is the Aktiviert
            // child of the certificate whose Id equals cert exactly. Both return "false" when
            // nothing is found, except that a missing file returns an empty string.
            string aktiv = "";
            //Alte Funktion Zertifikat Abfrage
            if (V1)
            {
                bool isStartTag = false, Beendet = false;

                string directoryName = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
                if (!File.Exists(directoryName))
                {
                    Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                    EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                    return "";
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(directoryName);

                //Load XML file as FileStream
                XmlTextReader reader = new XmlTextReader(directoryName);
                reader.XmlResolver = null;

                while (reader.Read() && !Beendet)
                {
                    switch (reader.NodeType)
                    {
                        // Read beginning of element.
                        case XmlNodeType.Element:
                            if (reader.Name == "Aktiviert")
                            {
                                isStartTag = true;
                            }
                            break;
                        // Read text content of element.
                        case XmlNodeType.Text:  //Display the text in each element.
                            if (isStartTag)
                            {
                                if (aktiv.Equals(""))
                                {
                                    aktiv = reader.Value;
                                    Beendet = true;
                                }
                            }
                            break;
                    }
                }
                reader.Close();
                if (aktiv.Equals(""))
                {
                    aktiv = "false";
                }
                return aktiv;
            }
            //2020
            else
            {
                string directoryName = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(directoryName))
                {
                    Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                    EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                    return aktiv;
                }
                //Load the XmlDocument with the XML.
                XmlDocument doc = new XmlDocument();
                doc.Load(directoryName);
                XPathNavigator nav = doc.CreateNavigator();

                // Find a Single node.
                XPathExpression expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
                // Each matching certificate overwrites aktiv, so with duplicate Ids the last one
                // wins.
                foreach (XPathNavigator n in nav.Select(expr))
                {
                    string id = n.GetAttribute("Id", "");

                    if (id != null && !string.IsNullOrEmpty(id))
                    {
                        if (cert.Equals(id))
                        {
                            XPathNavigator nn = n.SelectSingleNode("Aktiviert");

                            if (nn != null)
                            {
                                aktiv = nn.Value;
                            }
                        }
                    }
                }
                if (aktiv.Equals(""))
                {
                    aktiv = "false";
                }
                Environment.Mailslot.Debug("RKSV_WebServiceReadXML_Cert 2 " + cert);
                return aktiv;
            }
        }

        /// <summary>
        /// Returns true only when the first Certificate whose Id exactly equals cert
        /// (case-sensitive, as id.Equals requires) has a web child. The file is saved back before
        /// returning.
        /// </summary>
        public bool RKSV_WebServiceGetIsWeb(int StoreId, string cert)
        {
            string path = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
            if (StoreId < 0 || !File.Exists(path))
            {
                Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                return false;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XPathNavigator nav = doc.CreateNavigator();
            XPathExpression expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
            bool isweb = false;
            foreach (XPathNavigator node in nav.Select(expr))
            {
                string id = node.GetAttribute("Id", "");
                Environment.Mailslot.Debug("RKSV_WebServiceGetIsWeb " + id + " cert: " + cert);

                if (id != null && !string.IsNullOrEmpty(id) && id.ToUpperInvariant() == cert.ToUpperInvariant() && id.Equals(cert))
                {
                    Environment.Mailslot.Debug("RKSV_WebServiceGetIsWeb sID");
                    // A matching certificate without a web child ends the search with false, and
                    // later certificates are not checked.
                    if (node.SelectSingleNode("web") == null)
                    {
                        break;
                    }
                    isweb = true;
                    Environment.Mailslot.Debug("RKSV_WebServiceGetIsWeb Update");
                    break;
                }
            }
            doc.Save(path);
            return isweb;
        }

        //Zertifikat mit Seriennummer updaten
        public bool RKSV_WebServiceUpdateCertificate(int StoreId, string SerialNo, string Signature, string IssuerInf, string deaktiviert)
        {
            // Updates the first Certificate whose Id matches SerialNo, ignoring case. Signature
            // and Issuer are set only when they differ, Aktiviert is always set, and web is set to
            // "true". Returns true when Signature, Issuer or Aktiviert was written, so an existing
            // Aktiviert alone makes it true. With no match it returns false.
            string path = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
            if (StoreId < 0 || !File.Exists(path))
            {
                Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                return false;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XPathNavigator nav = doc.CreateNavigator();
            XPathExpression expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
            bool isupdate = false;
            foreach (XPathNavigator node in nav.Select(expr))
            {
                string id = node.GetAttribute("Id", "");
                if (id != null && !string.IsNullOrEmpty(id) && id.ToUpperInvariant() == SerialNo.ToUpperInvariant())
                {
                    XPathNavigator nn = node.SelectSingleNode("Signature");
                    XPathNavigator nn1 = node.SelectSingleNode("Issuer");
                    XPathNavigator deaktiv1 = node.SelectSingleNode("Aktiviert");
                    XPathNavigator web = node.SelectSingleNode("web");
                    //alte Daten aktualisieren
                    if (nn != null)
                    {
                        if (nn.Value != Signature)
                        {
                            isupdate = true;
                            nn.SetValue(Signature);
                        }
                    }
                    if (nn1 != null)
                    {
                        if (nn1.Value != IssuerInf)
                        {
                            isupdate = true;
                            nn1.SetValue(IssuerInf);
                        }
                    }
                    if (deaktiv1 != null)
                    {
                        isupdate = true;
                        deaktiv1.SetValue(deaktiviert);
                    }
                    if (web != null)
                    {
                        web.SetValue("true");
                    }
                    break;
                }
            }
            // The document is saved whenever the file exists, even when nothing matched.
            doc.Save(path);
            return isupdate;
        }

        //Zertifikat web heraus finden <Aktiv> updaten 
        public bool RKSV_WebServiceUpdateCertificateAktiv(int StoreId, string SerialNo, string User, string Password, string deaktiviert)
        {
            // Uses the same certificate search. It sets Aktiviert, web to "true", Benutzer, and
            // Password as the Base64 of its ASCII bytes, each only if that child exists. The
            // result shows only whether Aktiviert was present.
            string path = GetGlobalDataDirectory() + Finance.EposCfg.LocalEposDtrl(StoreId);
            if (StoreId < 0 || !File.Exists(path))
            {
                Mailslot.Error("eposdtrl.xml Datei Existiert nicht");
                EventLog.Error("eposdtrl.xml Datei Existiert nicht");
                return false;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XPathNavigator nav = doc.CreateNavigator();
            XPathExpression expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
            bool isupdate = false;
            foreach (XPathNavigator node in nav.Select(expr))
            {
                string id = node.GetAttribute("Id", "");
                if (id != null && !string.IsNullOrEmpty(id) && id.ToUpperInvariant() == SerialNo.ToUpperInvariant())
                {
                    XPathNavigator deaktiv = node.SelectSingleNode("Aktiviert");
                    XPathNavigator deaktiv1 = node.SelectSingleNode("web");
                    XPathNavigator user = node.SelectSingleNode("Benutzer");
                    XPathNavigator passwort = node.SelectSingleNode("Password");
                    //alte Daten aktualisieren
                    if (deaktiv != null)
                    {
                        isupdate = true;
                        deaktiv.SetValue(deaktiviert);
                    }
                    if (deaktiv1 != null)
                    {
                        deaktiv1.SetValue("true");
                    }

                    if (user != null)
                    {
                        user.SetValue(User);
                    }
                    if (passwort != null)
                    {
                        passwort.SetValue(Convert.ToBase64String(Encoding.ASCII.GetBytes(Password)));
                    }
                    break;
                }
            }
            doc.Save(path);
            return isupdate;
        }

        public void RKSV_SetWebDecodePW(string decodepw)
        {
            asw.SetWebDecodePW(decodepw);
        }

        public void RKSV_SetWebUser(string user)
        {
            asw.SetWebUser(user);
        }

        public void RKSV_SetWebEncodePW(string encodepw)
        {
            asw.SetWebEncodePW(encodepw);
        }

        public string RKSV_GetWebDecodePW()
        {
            return asw.GetWebDecodePW();
        }

        public string RKSV_GetWebUser()
        {
            return asw.GetWebUser();
        }

        public string RKSV_GetWebEncodePW()
        {
            return asw.GetWebEncodePW();
        }

        public void SetWebAktiv(bool web)
        {
            aktiv_Web = web;
        }

        public static string TestSignature = "";

        #region 2015-09-18

        /// <summary>
        /// Searches event-log lines for one posting's signature data. With IsZipped false, Evlog1
        /// is read as plain text. Otherwise Evlog1 is a zip and Evlog2 either a .dat or a .zip, and
        /// an archive is used only when it holds exactly one entry. Returns true at the first match
        /// with Sig, Ref, sId and Evl set; otherwise false, with Evl empty and Sig, Ref and sId
        /// possibly partly filled.
        /// </summary>
        internal static bool bw(out String Sig, out String Ref, out String sId, out String Evl, ulong FinancialPostingId, int FinancialStoreId, string Evlog1, string Evlog2, bool IsZipped)
        {
            Information("ExtractSignature");
            Sig = string.Empty;
            Ref = string.Empty;
            sId = string.Empty;
            Evl = string.Empty;
            List<string> Lines = new List<string>();
            // object.Equals(false, IsZipped) compares the two boxed values, so this branch runs
            // exactly when IsZipped is false.
            if (object.Equals(false, IsZipped))
            {
                Lines.AddRange(File.ReadAllLines(Evlog1, Encoding.GetEncoding("Windows-1252")));
            }
            else
            {
                if (!string.IsNullOrEmpty(Evlog1))
                {
                    ZipArchive archive = ZipFile.OpenRead((Evlog1));
                    // The entry is extracted next to the archive under the same name with .dat,
                    // then read as Windows-1252 and deleted. Any file already at that path is
                    // deleted first, because ExtractToFile without overwrite throws when the
                    // target exists.
                    Evlog1 = Path.ChangeExtension(Evlog1, "dat");
                    if (archive.Entries.Count == 1)
                    {
                        // Evl labels the files read, in the form "name1 (name2)" when two files
                        // contribute.
                        Evl = Path.GetFileNameWithoutExtension(Evlog1);
                        File.Delete(Evlog1);
                        archive.Entries[0].ExtractToFile(Evlog1);
                        Lines.AddRange(File.ReadAllLines(Evlog1, Encoding.GetEncoding("Windows-1252")));
                        File.Delete(Evlog1);
                    }
                }
                // Evlog2 may be the live .dat log, read directly, or the next archive, unpacked
                // the same way as Evlog1.
                if (!string.IsNullOrEmpty(Evlog2))
                {
                    if (Path.GetExtension(Evlog2).ToLower().Contains("dat"))
                    {
                        Evl = Evl + (" (" + Path.GetFileNameWithoutExtension(Evlog2) + ")");
                        Lines.AddRange(File.ReadAllLines(Evlog2, Encoding.GetEncoding("Windows-1252")));
                    }
                    if (Path.GetExtension(Evlog2).ToLower().Contains("zip"))
                    {
                        ZipArchive archive = ZipFile.OpenRead((Evlog2));
                        Evlog2 = Path.ChangeExtension(Evlog2, "dat");
                        if (archive.Entries.Count == 1)
                        {
                            Evl = Evl + (" (" + Path.GetFileNameWithoutExtension(Evlog2) + ")");
                            File.Delete(Evlog2);
                            archive.Entries[0].ExtractToFile(Evlog2);
                            Lines.AddRange(File.ReadAllLines(Evlog2, Encoding.GetEncoding("Windows-1252")));
                            File.Delete(Evlog2);
                        }
                    }
                }
            }
            for (int iLine = 0; iLine < Lines.Count; iLine++)
            {
                // For each StdSig line, the code looks ahead for a StdRef line and a "Fibu END"
                // line, and the forward scan stops once both appear after it in the order StdSig,
                // StdRef, Fibu END.
                if (Lines[iLine].Contains("StdSig:"))
                {
                    int indStdSig = iLine;
                    int indStdRef = 0;
                    int indFiBuEnd = 0;
                    for (int iLine1 = indStdSig + 1; iLine1 < Lines.Count; iLine1++)
                    {
                        if (Lines[iLine1].Contains("StdRef:"))
                        {
                            indStdRef = iLine1;
                        }
                        if (Lines[iLine1].Contains("Fibu END"))
                        {
                            indFiBuEnd = iLine1;
                        }
                        if (0 < indStdRef && 0 < indFiBuEnd && indStdSig < indStdRef && indStdRef < indFiBuEnd)
                        {
                            break;
                        }
                    }
                    // The same order test is repeated because the forward scan can also end at the
                    // last line without finding both.
                    if (0 < indStdRef && 0 < indFiBuEnd && indStdSig < indStdRef && indStdRef < indFiBuEnd && Lines[indFiBuEnd].Contains("Fibu END"))
                    {
                        int indPos = Lines[indFiBuEnd].IndexOf("Fibu END");
                        // The text after "Fibu END " (9 characters), minus its last two
                        // characters, is split at spaces. The first token must equal the posting
                        // id and the second the store id, and non-numeric tokens make the Parse
                        // calls throw.
                        string[] elem = Lines[indFiBuEnd].Substring(indPos + 9, Lines[indFiBuEnd].Length - indPos - 9 - 2).Split(new string[] { " " }, StringSplitOptions.None);
                        if (FinancialPostingId == ulong.Parse(elem[0]) && FinancialStoreId == int.Parse(elem[1]))
                        {
                            if (Lines[indStdSig].Contains("StdSig:"))
                            {
                                int indPos2 = Lines[indStdSig].IndexOf("StdSig:");
                                // The StdSig value is a JWS. Its third dot-separated part is
                                // mapped back from Base64Url to Base64 and padded with none, one
                                // or two '=' until IsBase64Encoding accepts it.
                                string tStr = Lines[indStdSig].Substring(indPos2 + 7, Lines[indStdSig].Length - indPos2 - 7).Split(new string[] { "." }, StringSplitOptions.None)[2].Replace('_', '/').Replace('-', '+');
                                if (welritra.Helper.IsBase64Encoding(tStr))
                                {
                                    Sig = tStr;
                                }
                                else if (welritra.Helper.IsBase64Encoding(tStr + "="))
                                {
                                    Sig = tStr + "=";
                                }
                                else if (welritra.Helper.IsBase64Encoding(tStr + "=="))
                                {
                                    Sig = tStr + "==";
                                }
                            }
                            if (Lines[indStdRef].Contains("StdRef:"))
                            {
                                int indPos2 = Lines[indStdRef].IndexOf("StdRef:");
                                string[] elems = Lines[indStdRef].Substring(indPos2 + 7, Lines[indStdRef].Length - indPos2 - 7).Split(new string[] { "." }, StringSplitOptions.None);
                                // Ref keeps the whole "header.payload.signature" text, which
                                // Repair hashes into the reference value. The payload is decoded
                                // and split at '_', and the second-to-last field is the serial,
                                // matching RawData, where the serial precedes the chain value. For
                                // example, "_R1-Z_IV_7_..._SER_CH" splits into an empty first
                                // field, then "R1-Z", and so on, ending with "SER" and "CH".
                                Ref = elems[0] + "." + elems[1] + "." + elems[2];
                                string tStr = elems[1].Replace('_', '/').Replace('-', '+');
                                if (welritra.Helper.IsBase64Encoding(tStr))
                                {
                                    // The same decoding is tried with no padding, one '=' and two
                                    // '=', as for the signature.
                                    string[] tElem = Encoding.UTF8.GetString(Convert.FromBase64String(tStr)).Split(new string[] { "_" }, StringSplitOptions.None);
                                    sId = tElem[tElem.Length - 2];
                                }
                                else if (welritra.Helper.IsBase64Encoding(tStr + "="))
                                {
                                    tStr = tStr + "=";
                                    string[] tElem = Encoding.UTF8.GetString(Convert.FromBase64String(tStr)).Split(new string[] { "_" }, StringSplitOptions.None);
                                    sId = tElem[tElem.Length - 2];
                                }
                                else if (welritra.Helper.IsBase64Encoding(tStr + "=="))
                                {
                                    tStr = tStr + "==";
                                    string[] tElem = Encoding.UTF8.GetString(Convert.FromBase64String(tStr)).Split(new string[] { "_" }, StringSplitOptions.None);
                                    sId = tElem[tElem.Length - 2];
                                }
                            }
                            // All three values must be non-empty. Otherwise the search continues
                            // with the next StdSig line.
                            if (!(string.IsNullOrEmpty(Sig) || string.IsNullOrEmpty(Ref) || string.IsNullOrEmpty(sId)))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            // On failure Evl is cleared, so callers cannot mistake a partly read file label for a
            // match.
            Evl = string.Empty;
            return false;
        }
        #endregion
    }
}
