/*
 * Writes the chosen table folder, always ending in a directory separator, into the registry value
 * Path, and only then creates the ScanServer. It then prints the install path, a period, column
 * headers, three rows, column totals and the range of cells read, each in fixed-width columns.
 */
using System;
using System.IO;
using lorvoRa;
using Microsoft.Win32;

// Does what the outside statistics front end does: points ScanServer at a folder of .bsw tables through the
// registry key it reads, asks for a few values of the table "sales" and prints them.
static class Program
{
    /// <summary>
    /// Formats a serial date as day.month.year with day and month zero-padded to two digits, so day
    /// 5 of month 3 prints as 05.03. followed by the year.
    /// </summary>
    static string Date(int serial)
    {
        var d = new Serialdate((uint)serial);
        return string.Format("{0:d2}.{1:d2}.{2}", d.GetDay(), d.GetMonth(), d.GetYear());
    }

    static int Main(string[] args)
    {
        // With no argument the folder is tables under the program's base directory; GetFullPath
        // turns a relative argument into an absolute path.
        string folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tables"));
        if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            folder += Path.DirectorySeparatorChar;
        Registry.SetValue(@"HKEY_CURRENT_USER\Software\GARSAVIK\R&D\Diagnostics", "Path", folder);

        using (var server = new ScanServer())
        {
            Console.WriteLine("Tables in {0}", server.GetInstallPath());
            Console.WriteLine("Period {0} - {1}",
                Date(server.GetDate(1, 1, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, "DAY-1", "sales")),
                Date(server.GetDate(1, 1, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 5, "DAY-1", "sales")));
            Console.WriteLine("{0,-14}{1,8}{2,14}", "",
                server.GetStr(0, 1, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, "VAR-J", "sales"),
                server.GetStr(0, 2, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 12, 0, "VAR-J", "sales"));
            for (int row = 1; row <= 3; row++)
                Console.WriteLine("{0,-14}{1,8}{2,14}",
                    server.GetStr(row, 1, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, "LAB-I", "sales"),
                    server.GetDecimal(row, 1, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, "CEL-I-J", "sales"),
                    server.GetDecimal(row, 2, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, "CEL-I-J", "sales"));
            Console.WriteLine("{0,-14}{1,8}{2,14}", "Total",
                server.GetDecimal(0, 1, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, "SUM-J", "sales"),
                server.GetDecimal(0, 2, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, "SUM-J", "sales"));
            // The four bounds start at 0 and are printed only when GetRange returns true.
            int left = 0, top = 0, right = 0, bottom = 0;
            if (server.GetRange(1, ref left, ref top, ref right, ref bottom))
                Console.WriteLine("Cells read: rows {0}-{1}, columns {2}-{3}", top, bottom, left, right);
        }
        return 0;
    }
}
