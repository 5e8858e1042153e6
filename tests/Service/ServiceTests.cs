/*
 * Exercises the service classes as the cash-register host drives them. ServiceTests gives each
 * test a fresh registry data path and writes the files the services read there: tax options,
 * Abacus exports, and the XML the TSE dialog side records. OneProcessAtATimeTests checks that the
 * lock has one holder at a time, using threads in place of processes. CardTerminalTests checks
 * that the EFT and ATM services report failure when no terminal host is running.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using lorvoRa;
using Tests.Bradelor;
using Xunit;

namespace Tests.Service
{
    // The jobs of the 012 services as the cash-register host calls them: strings as ANSI char*, results as ints.
    // The services that open WPF windows, load the chart of accounts (AccountService, RkSvCtrlService), print or
    // talk to a terminal host are followed through the code; the ones here run under Mono.
    [Collection("GARSAVIK registry")]
    public unsafe class ServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds an instance per test, so each test gets its own data path, which Dispose
        /// releases.
        /// </summary>
        readonly GarsavikRegistry reg = new GarsavikRegistry();
        public void Dispose() { reg.Dispose(); }

        /// <summary>
        /// Returns a pointer to an unmanaged ANSI copy of s, in the form a C char* parameter takes.
        /// </summary>
        static sbyte* Ansi(string s) => (sbyte*)Marshal.StringToHGlobalAnsi(s);

        /// <summary>
        /// One tax option with its dated entries; each rate is a decimal fraction, so 0.1900 means
        /// 19%.
        /// </summary>
        static XElement Option(int id, params (string since, string rate)[] entries) =>
            new XElement("Option", new XAttribute("Id", id), entries.Select(e =>
                new XElement("Entry", new XAttribute("Since", e.since), new XElement("Rate", new XElement("Value", e.rate), new XElement("Format", "Decimal")))));

        [Fact]
        public void TaxRatesComeBackTimes10000ForTheCodeAndDateTheHostHandsIn()
        {
            // Option 1 rates 16% from 1 July 2020 and 19% from 1 January 2021. Range(2, 5) adds
            // options 2 to 6, each with one entry of rate zero and an empty Since.
            new XElement("lorvoRa", new XElement("Finance", new XElement("Tax",
                Option(1, ("01.07.2020", "0.1600"), ("01.01.2021", "0.1900")),
                Enumerable.Range(2, 5).Select(i => Option(i, ("", "0.0000")))))).Save(reg.DataPath + "eposdtrl.xml");

            Assert.True(FinanceService.IsAnyTaxOptionDefined());
            // account 300000040 has tax code 4, rated by option 1; the host passes code, day, month, year
            Assert.Equal(1900, FinanceService.FindTaxRateAsIntWith2DecimalPlaces(300000040, 15, 3, 2021));
            // 0.19 × 10000 = 1900 for March 2021, and 1 August 2020 still falls under 0.16, giving
            // 1600. Account 300000010 yields 0.
            Assert.Equal(1600, FinanceService.FindTaxRateAsIntWith2DecimalPlaces(300000040, 1, 8, 2020));
            Assert.Equal(0, FinanceService.FindTaxRateAsIntWith2DecimalPlaces(300000010, 15, 3, 2021));
            Assert.Equal(1600, FinanceService.FindTaxRateByOption(1, 31, 12, 2020));
            // 30 June 2020 lies before option 1's first entry, and the answer is -10000.
            Assert.Equal(-10000, FinanceService.FindTaxRateByOption(1, 30, 6, 2020));
        }

        [Fact]
        public void AbacusFilesOfTheHostAreConvertedToAbaConnectXml()
        {
            string kd = reg.DataPath + "KD.ASC", rg = reg.DataPath + "RG.ASC";
            // Builds a CSV line of count quoted fields: the given ones first, then empty ones. The
            // three lines have 19, 18 and 3 fields, and only the 19-field line's customer 4711
            // reaches KD.XML.
            string Line(int count, params string[] first) => string.Join(",", first.Concat(Enumerable.Repeat("", count - first.Length)).Select(f => "\"" + f + "\""));
            File.WriteAllLines(kd, new[] { Line(19, "", "", "920", "4711", "Muster"), Line(18, "", "", "921"), Line(3, "", "", "999") }, Encoding.GetEncoding(1252));
            using (var service = new AbacusService())
                Assert.True(service.Convert(Ansi(kd), Ansi(rg)));

            Assert.Equal("4711", XDocument.Load(reg.DataPath + "KD.XML").Descendants("CustomerNumber").Single().Value);
            // RG.ASC is never written; Convert still returns true and produces no RG.XML.
            Assert.False(File.Exists(reg.DataPath + "RG.XML"));
        }

        [Fact]
        public void TseStatusOfAStickTseIsAnsweredBySerialNumber()
        {
            const string Serial = "3F8A0C5E91D2B7460A1C3E5F7091B2D4E6F8091A2B3C4D5E6F708192A3B4C5D6";
            // Lookups pass only the first 25 characters and still find the TSE recorded with the
            // full serial.
            string Short = Serial.Substring(0, 25);
            using (var service = new TSECtrlService())
            {
                // Before the dialog side records anything, there is no TSE, and the status lookup
                // fails.
                Assert.Equal(0, service.TSEInit());
                Assert.Equal(0, service.GetNumberOfTSEs());
                Assert.False(service.GetStatusTSE(Ansi(Short)));

                // the TSE dialog records a stick TSE
                var dialogSide = new lorvoRa.wellatra.TSE();
                dialogSide.CreateXML_TSE();
                // Records a stick TSE. Its start time is read as UTC, as the Unix-seconds
                // comparison below shows.
                dialogSide.WriteXML_OfflineASignTSE("0012345678", "2026-03-01 10:00:00", "2031-03-01 10:00:00", Serial, "BSI-K-TR-0412", "BPubKey", "MIICert", "ecdsa-plain-SHA384");

                Assert.Equal(1, service.GetNumberOfTSEs());
                Assert.True(service.GetStatusTSE(Ansi(Short)));
                Assert.Equal(0, service.GetTSEType(Ansi(Short)));
                Assert.Equal(new DateTimeOffset(2026, 3, 1, 10, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds(), service.GetTseStartDateBySerialNumber(Ansi(Short)));
                // public key and certificate come back in memory that the host frees
                byte* bytes;
                uint size;
                Assert.Equal(0, service.GetTSEPublicKeyBySerialNumber(Ansi(Short), &bytes, &size));
                Assert.Equal("BPubKey", Encoding.ASCII.GetString(bytes, (int)size));
                Assert.Equal(0, service.GetTSECertificateBySerialNumber(Ansi(Short), &bytes, &size));
                Assert.Equal("MIICert", Encoding.ASCII.GetString(bytes, (int)size));
                Assert.False(service.IsCloud());
                Assert.False(service.IsServerAPI());
                Assert.False(service.TseBackup());
            }
        }
    }

    public class OneProcessAtATimeTests
    {
        /// <summary>
        /// Runs f on a new thread. Join makes the main thread wait, so result is read only after
        /// the thread has written it.
        /// </summary>
        static bool OnOtherThread(Func<bool> f)
        {
            bool result = false;
            var thread = new Thread(() => result = f());
            thread.Start();
            thread.Join();
            return result;
        }

        [Fact]
        public void OnlyOneHolderOfTheLockUntilItIsReleased()
        {
            using (var first = new OneProcessAtATimeCtrlService())
            using (var second = new OneProcessAtATimeCtrlService())
            {
                // a mutex belongs to a thread: the other holder is another thread, as another process would be
                Assert.True(first.Lock());
                // The second service cannot take the lock while the first holds it on the main
                // thread.
                Assert.False(OnOtherThread(() => second.Lock()));
                first.Release();
                // The other thread releases the lock it took, because only the thread that holds a
                // mutex may release it.
                Assert.True(OnOtherThread(() => { bool locked = second.Lock(); second.Release(); return locked; }));
            }
        }
    }

    public unsafe class CardTerminalTests
    {
        [Fact]
        public void WithoutTheTerminalHostEveryCommandReportsFailure()
        {
            // no process serves the pipe iproepos: the services do not connect, and no command may report success
            using (var eft = new EposEftService())
            {
                tagEposRefNo refNo;
                // Each command has its own failure value: 1 for Open, Void and Balance, 0 for
                // Debit, and int.MaxValue for Interrupt. None of them may come back as success.
                Assert.Equal(1, eft.Open(1, 7));
                Assert.Equal(0, eft.Debit(1, 1000, (sbyte*)Marshal.StringToHGlobalAnsi("EUR"), 7, &refNo));
                Assert.Equal(1, eft.Void(1, 1000, (sbyte*)Marshal.StringToHGlobalAnsi("EUR"), 7, (sbyte*)Marshal.StringToHGlobalAnsi("4711")));
                Assert.Equal(1, eft.Balance(1, 7));
                Assert.Equal(0x7FFFFFFF, eft.Interrupt());
            }
            using (var atm = new EposAtmService())
            {
                Assert.Equal(1, atm.Open(1, 7));
                Assert.Equal(1, atm.Balance(1, 7));
            }
        }
    }
}
