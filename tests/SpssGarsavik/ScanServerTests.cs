/*
 * Tests ScanServer, which answers decimals, strings, dates and ranges from the .bsw files of a
 * statistics folder, addressed by row, column, table and a token pattern, and tests the Serialdate
 * conversions it uses. StatFolder is a class fixture shared by all tests in ScanServerTests. It
 * creates a temporary folder and points the registry value at it only while ScanServer's static
 * constructor runs. ScanServers alive at the same time share one set of data. After the last one
 * is disposed, the lock file is gone and the next server reads the files again.
 */
using System;
using System.IO;
using lorvoRa;
using Microsoft.Win32;
using Xunit;

namespace Tests.SpssGarsavik
{
    // ScanServer reads its folder from the registry once per process: point it at a temp folder, then restore the key.
    public class StatFolder : IDisposable
    {
        /// <summary>
        /// The N format gives 32 hex digits without hyphens. The trailing separator lets file names
        /// be appended directly, as Write does.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "garsavikstat" + Guid.NewGuid().ToString("N")) + System.IO.Path.DirectorySeparatorChar;

        public StatFolder()
        {
            Directory.CreateDirectory(Path);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\GARSAVIK\R&D\Diagnostics"))
            {
                object before = key.GetValue("Path");
                key.SetValue("Path", Path);
                // Forces the static constructor to run now, while the key points at the temporary
                // folder; ScanServer keeps that folder for the rest of the process.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ScanServer).TypeHandle);
                // Puts the key back as it was: the previous value is restored, or the value is
                // deleted if there was none.
                if (before == null) key.DeleteValue("Path"); else key.SetValue("Path", before);
            }
        }

        public void Write(string file, params string[] lines) => File.WriteAllLines(Path + file, lines);

        public void Dispose() => Directory.Delete(Path, true);
    }

    public class ScanServerTests : IClassFixture<StatFolder>
    {
        readonly StatFolder stat;
        public ScanServerTests(StatFolder stat) { this.stat = stat; }

        /// <summary>
        /// Shorthand calls that fill the unused arguments with zeros; Dec passes nTab as the table
        /// count, and Str passes length and idx where GetStr takes them.
        /// </summary>
        static decimal Dec(ScanServer s, int row, int col, int tab, string sVal, string lib, int nTab = 1) =>
            s.GetDecimal(row, col, tab, 0, 0, 0, nTab, 0, 0, 0, 0, 0, 0, sVal, lib);
        static string Str(ScanServer s, int row, string sVal, string lib, int length = 0, int idx = 0) =>
            s.GetStr(row, 1, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, length, idx, sVal, lib);

        [Fact]
        public void FrontEndReadsValuesDatesTextsAndRangeOfATable()
        {
            // Each line is a key, a tab and a value; the token SUM-I-J with row 1 and column 2
            // selects the key SUM-1-2. With these arguments, sales.sav is read from sales03s.bsw.
            stat.Write("sales03s.bsw",
                "SUM-1-2\t" + 1234.5m,
                "LAB-2\tHearing aids|Batteries|Service",
                "DAY-1\t[01.02.2026,28.02.2026]");
            using (var server = new ScanServer())
            {
                Assert.Equal(stat.Path, server.GetInstallPath());
                Assert.Equal(1234.5m, server.GetDecimal(1, 2, 4, 0, 0, 0, 3, 1, 0, 0, 0, 0, 0, "SUM-I-J", "sales.sav"));
                // The values of LAB-2 are split at '|', and idx 2 picks the second one, Batteries.
                Assert.Equal("Batteries", server.GetStr(2, 1, 4, 0, 0, 0, 3, 1, 0, 0, 0, 0, 0, 2, "LAB-I", "sales.sav"));
                // With length 6, Hearing aids is cut to Hearin and followed by three dots.
                // GetLen32 reports 6 + 3 = 9.
                Assert.Equal("Hearin...", server.GetStr(2, 1, 4, 0, 0, 0, 3, 1, 0, 0, 0, 0, 6, 1, "LAB-I", "sales.sav"));
                Assert.Equal(9, server.GetLen32(2, 1, 4, 0, 0, 0, 3, 1, 0, 0, 0, 0, 6, 1, "LAB-I", "sales.sav"));
                // DAY-1 holds a bracketed range. The argument 5 selects its end date, 28.02.2026,
                // matching Serialdate's selector below, where 1 gives the start.
                Assert.Equal((int)new Serialdate(28, 2, 2026).GetSerialDate(), server.GetDate(1, 3, 4, 0, 0, 0, 3, 1, 0, 0, 0, 0, 5, "DAY-I", "sales.sav"));
                int l = 0, t = 0, r = 0, b = 0;
                // Table 4's range spans the points the calls above asked for: rows 1 and 2,
                // columns 1 to 3. That gives left 1, top 1, right 3, bottom 2.
                Assert.True(server.GetRange(4, ref l, ref t, ref r, ref b));
                Assert.Equal(new[] { 1, 1, 3, 2 }, new[] { l, t, r, b });
            }
        }

        [Fact]
        public void NumericTokensHoldNumbersAndTextTokensHoldText()
        {
            stat.Write("tokens.bsw",
                "CEL-3-1\t" + 7m,
                "VAR-3\tAge",
                "NUM-VAR-3\t" + 42m,
                "IDX-2\tB");
            using (var server = new ScanServer())
            {
                // A lower-case token still finds CEL-3-1. A text value such as Age reads as 0
                // through GetDecimal, and a missing library also gives 0.
                Assert.Equal(7m, Dec(server, 3, 1, 1, "cel-i-j", "tokens"));
                Assert.Equal(0m, Dec(server, 3, 1, 1, "VAR-I", "tokens"));
                Assert.Equal("Age", Str(server, 3, "VAR-I", "tokens"));
                Assert.Equal(42m, Dec(server, 3, 1, 1, "NUM-VAR-I", "tokens"));
                Assert.Equal("B", Str(server, 2, "IDX-I", "tokens"));
                Assert.Equal(0m, Dec(server, 3, 1, 1, "CEL-I-J", "missing"));
                // byVal: a token that is not upper case is refused
                Assert.Equal(0m, server.GetDecimal(3, 1, 1, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, "NUM-Var-I", "tokens"));
                // Case0 groups rows: rows 5 and 6 in groups of 2 are row 3
                Assert.Equal(7m, server.GetDecimal(6, 1, 1, 0, 0, 0, 1, 0, 2, 0, 0, 0, 0, "CEL-I-J", "tokens"));
            }
        }

        [Fact]
        public void RangeIsTheHullOfThePointsAskedForPerTable()
        {
            using (var server = new ScanServer())
            {
                int l = 0, t = 0, r = 0, b = 0;
                // Nothing has been registered for table 90 yet, so there is no range.
                Assert.False(server.GetRange(90, ref l, ref t, ref r, ref b));
                server.RegPoint(90, 5, 2);
                server.RegPoint(90, 3, 7);
                server.RegPoint(90, 9, 4);
                server.RegPoint(91, 1, 1);
                server.RegPoint(90, -1, 0);
                Assert.True(server.GetRange(90, ref l, ref t, ref r, ref b));
                // The first RegPoint argument after the table is the row and the second is the
                // column. Rows 5, 3 and 9 give top 3 and bottom 9, and columns 2, 7 and 4 give
                // left 2 and right 7. Table 91's point and the negative row are left out.
                Assert.Equal(new[] { 2, 3, 7, 9 }, new[] { l, t, r, b });
            }
        }

        [Fact]
        public void ReleaseModeIsAnsweredPerLibrary()
        {
            stat.Write("released.bsw", "SUM-1\t1");
            using (var server = new ScanServer())
            {
                // Asking twice gives the same answer; draft.bsw was never written, so the answer
                // is false.
                Assert.True(server.IsReleaseMode("released.bsw"));
                Assert.True(server.IsReleaseMode("released.bsw"));
                Assert.False(server.IsReleaseMode("draft.bsw"));
            }
        }

        [Fact]
        public void ServersShareTheDataAndStartAgainAfterTheLastIsDisposed()
        {
            stat.Write("again.bsw", "SUM-1-1\t" + 5m);
            var first = new ScanServer();
            var second = new ScanServer();
            // Two live servers share the data that was read.
            Assert.Equal(5m, Dec(second, 1, 1, 1, "SUM-I-J", "again"));
            first.Dispose();
            second.Dispose();
            // Disposing the last server removes the lock file.
            Assert.False(File.Exists(stat.Path + "iprostat.lck"));
            stat.Write("again.bsw", "SUM-1-1\t" + 6m);
            // A server created after that reads the rewritten file and sees 6, not the 5 that was
            // read before.
            using (var third = new ScanServer())
                Assert.Equal(6m, Dec(third, 1, 1, 1, "SUM-I-J", "again"));
        }

        [Fact]
        public void SerialDatesAreJulianDayNumbers()
        {
            // 01.01.1901 is Julian day 2415386, and later dates add their count of days to it.
            Assert.Equal(2415386u, new Serialdate("01.01.1901", 0).GetSerialDate());
            var day = new Serialdate("29.02.2024", 11);
            Assert.Equal((uint)(new DateTime(2024, 2, 29) - new DateTime(1901, 1, 1)).TotalDays + 2415386u, day.GetSerialDate());
            Assert.Equal(new uint[] { 29, 2, 2024 }, new[] { day.GetDay(), day.GetMonth(), day.GetYear() });
            Assert.Equal(new Serialdate(1, 2, 2026).GetSerialDate(), new Serialdate("[01.02.2026,28.02.2026]", 1).GetSerialDate());
            Assert.Equal(new Serialdate(28, 2, 2026).GetSerialDate(), new Serialdate("[01.02.2026,28.02.2026]", 5).GetSerialDate());
            // 29 February 2026 does not exist and yields 0, as does a date not written as
            // dd.MM.yyyy.
            Assert.Equal(0u, new Serialdate("29.02.2026", 0).GetSerialDate());
            Assert.Equal(0u, new Serialdate("2026-02-01", 0).GetSerialDate());
        }
    }
}
