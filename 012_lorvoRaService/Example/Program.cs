/*
 * Takes an optional -d FOLDER pair that stores the folder, with a trailing separator, as the
 * registry value GlobDataPath. The next argument is the job name and everything after it the job
 * arguments, of which the first four are also parsed into integers, so jobs read numbers from n
 * and text from p. A switch hands these to one static method per job, which creates its service in
 * a using block, prints what the calls return and gives the exit code. An unknown or missing job
 * prints the usage list and returns 2.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using lorvoRa;
using Microsoft.Win32;

// Does the native cash-register host's part: it creates the services as the host does (one object per bridge,
// strings handed in as ANSI char*, owner windows as HWND) and calls the one named on the command line.
//   ServiceHostExample [-d DATAFOLDER] JOB ARGS...
// -d points HKCU\Software\GARSAVIK\Config\GlobDataPath (the host's installation setting) at a folder.
// Each job is its own method: a job that opens a WPF window can't even be compiled under Mono, the others can.
static unsafe class Program
{
    /// <summary>
    /// Copies the string into unmanaged memory as ANSI bytes with a terminating zero and hands that
    /// block over as the char* the services take.
    /// </summary>
    static sbyte* Ansi(string s) => (sbyte*)Marshal.StringToHGlobalAnsi(s);
    // the host hands over its database keys; none opens the archive (file2.cs OpenSepaArchive)
    static uint[] Keys(string[] p) => p.Length == 0 ? null : Array.ConvertAll(p, uint.Parse);
    /// <summary>
    /// Builds a managed string from the bytes up to the first zero byte; the native memory is not
    /// released here.
    /// </summary>
    static string Text(sbyte* p) => new string(p);

    static int Main(string[] args)
    {
        int a = 0;
        // -d counts only as the very first argument and only when another follows; a lone -d
        // becomes the job name and ends in the usage text.
        if (args.Length > 1 && args[0] == "-d")
        {
            string folder = Path.GetFullPath(args[1]);
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                folder += Path.DirectorySeparatorChar;
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\GARSAVIK\Config", "GlobDataPath", folder);
            a = 2;
        }
        string job = args.Length > a ? args[a] : "";
        int[] n = new int[4];
        // p holds the arguments after the job name: for -d X eft 5 1000 EUR 7, a is 2, Math.Min(3,
        // 7) is 3, and p becomes 5, 1000, EUR, 7, copied from index 3.
        string[] p = new string[args.Length - Math.Min(a + 1, args.Length)];
        Array.Copy(args, args.Length - p.Length, p, 0, p.Length);
        // At most four are parsed, and TryParse leaves 0 on failure, so the example gives n = 5,
        // 1000, 0, 7 and Eft takes the currency from p[2] instead.
        for (int i = 0; i < p.Length && i < n.Length; i++)
            int.TryParse(p[i], out n[i]);

        switch (job)
        {
            case "taxrate": return TaxRate(n);
            case "taxoption": return TaxOption(n);
            case "stdaccounts": return StandardChartOfAccounts();
            case "account": return Account(n[0]);
            case "carddialog": return CardTypeDialog(n[0]);
            // Jobs that index p directly need that many arguments, unlike the n slots, which read
            // 0 when absent.
            case "abacus": return Abacus(p[0], p[1]);
            case "lock": return Lock();
            case "tse": return Tse();
            case "tsedialog": return TseDialog();
            case "rksv": return Rksv(n[0]);
            case "eft": return Eft(n[0], n[1], p[2], n[3]);
            case "atm": return Atm(n[0], n[1], p[2], n[3]);
            case "printeft": return PrintEft(p[0], p[1]);
            case "sepa": return Sepa(Keys(p));
            case "esr3": return Esr3(Keys(p));
            case "export": return Export(n[0]);
            case "exportdialog": return ExportDialog(n[0]);
            case "gobd": return GoBD();
            case "saft": return Saft();
        }
        Console.WriteLine("jobs: taxrate CODE DAY MONTH YEAR | taxoption OPTION DAY MONTH YEAR | stdaccounts | account CODE | carddialog ACCID"
            + " | abacus KDFILE RGFILE | lock | tse | tsedialog | rksv STORE | eft|atm TID AMOUNT CURRENCY CASHIER | printeft FILE DEVICE"
            + " | sepa [ORDERKEYS] | esr3 [KEYS] | export MODE | exportdialog EMPLOYEE | gobd | saft");
        return 2;
    }

    // the host hands in code, day, month, year; the rate comes back times 10000 (1900 = 19.00 %)
    static int TaxRate(int[] n)
    {
        int rate = FinanceService.FindTaxRateAsIntWith2DecimalPlaces(n[0], n[1], n[2], n[3]);
        // Dividing by the decimal 100m keeps the fraction, so 1905 prints as 19.05 where integer
        // division would give 19.
        Console.WriteLine("tax rate {0} ({1} %)", rate, rate / 100m);
        return 0;
    }

    static int TaxOption(int[] n)
    {
        int rate = FinanceService.FindTaxRateByOption(n[0], n[1], n[2], n[3]);
        Console.WriteLine("tax options defined {0}, rate {1} ({2} %; -10000 = none)", FinanceService.IsAnyTaxOptionDefined(), rate, rate / 100m);
        return 0;
    }

    static int StandardChartOfAccounts()
    {
        Console.WriteLine("standard chart {0}", FinanceService.CreateStandardChartOfAccounts(null));
        return 0;
    }

    static int Account(int code)
    {
        using (var service = new AccountService())
        {
            sbyte* no, text, note;
            // FindAccount writes three string pointers through the addresses; an id of 0 returns
            // before any of them is read or freed.
            int id = service.FindAccount(code, &no, &text, &note);
            if (id == 0)
            {
                Console.WriteLine("no account {0}", code);
                return 1;
            }
            // the host frees the three strings
            Console.WriteLine("account id {0}: {1} {2} {3}", id, Text(no), Text(text), Text(note));
            // Freed only after Text has copied each into a managed string; reading them after
            // FreeHGlobal would touch released memory.
            Marshal.FreeHGlobal((IntPtr)no);
            Marshal.FreeHGlobal((IntPtr)text);
            Marshal.FreeHGlobal((IntPtr)note);
            Console.WriteLine("debit cards: any {0}, enabled {1}", service.AnyDebitCards(), service.HasDebitCards());
        }
        return 0;
    }

    static int CardTypeDialog(int accountId)
    {
        using (var service = new AccountService())
            Console.WriteLine("card types {0}", service.ShowCardTypeDialog(null, accountId));
        return 0;
    }

    static int Abacus(string kdFile, string rgFile)
    {
        using (var service = new AbacusService())
            Console.WriteLine("converted {0}", service.Convert(Ansi(kdFile), Ansi(rgFile)));
        return 0;
    }

    static int Lock()
    {
        using (var service = new OneProcessAtATimeCtrlService())
        {
            // A false Lock ends with exit code 1; otherwise the lock is held until Enter and
            // released before the using block disposes the service.
            if (!service.Lock())
            {
                Console.WriteLine("another process holds the lock");
                return 1;
            }
            Console.WriteLine("locked; press Enter to release");
            Console.ReadLine();
            service.Release();
        }
        return 0;
    }

    static int Tse()
    {
        using (var service = new TSECtrlService())
            Console.WriteLine("init {0}, TSEs {1}, cloud {2}, server API {3}", service.TSEInit(), service.GetNumberOfTSEs(), service.IsCloud(), service.IsServerAPI());
        return 0;
    }

    static int TseDialog()
    {
        using (var service = new TSEDialogervice(IntPtr.Zero))
            service.Show();
        return 0;
    }

    static int Rksv(int store)
    {
        using (var service = new RkSvCtrlService())
        {
            service.Open();
            Console.WriteLine("start data {0}, valid {1}, certificate {2}", service.StartDataExist(store), service.IsValid(store), service.IsCertificateAvailable());
        }
        return 0;
    }

    // the host opens the terminal, then debits; the terminal host answers on the pipe iproepos
    static int Eft(int tid, int amount, string currency, int cashier)
    {
        // Zeroed on the stack; Debit fills it through its address, and Debited reads RefNo and
        // Brand only after a positive debit result.
        tagEposRefNo refNo = default;
        using (var service = new EposEftService())
            return Debited(service.Open(tid, cashier), service.Debit(tid, amount, Ansi(currency), cashier, &refNo), &refNo);
    }

    static int Atm(int tid, int amount, string currency, int cashier)
    {
        tagEposRefNo refNo = default;
        using (var service = new EposAtmService())
            return Debited(service.Open(tid, cashier), service.Debit(tid, amount, Ansi(currency), cashier, &refNo), &refNo);
    }

    static int Debited(int open, int debit, tagEposRefNo* refNo)
    {
        Console.WriteLine("open {0} (0 = ok), debit {1} (0 = failed)", open, debit);
        if (debit > 0)
            Console.WriteLine("reference {0}, card {1}", Text(refNo->RefNo), Text(refNo->Brand));
        return debit == 0 ? 1 : 0;
    }

    static int PrintEft(string file, string device)
    {
        byte[] receipt = File.ReadAllBytes(file);
        // fixed pins the array so the pointer stays valid during the print call, which gets the
        // length as a uint.
        fixed (byte* data = receipt)
            Console.WriteLine("printed {0}", EFTPrintService.PrintReceiptFromEft(data, (uint)receipt.Length, Ansi(device)));
        return 0;
    }

    static int Sepa(uint[] keys)
    {
        using (var service = new SepaService())
            service.ShowDialog(IntPtr.Zero, keys);
        return 0;
    }

    static int Esr3(uint[] keys)
    {
        using (var service = new ESR3Service(null))
            service.ShowDialog(keys);
        return 0;
    }

    // DATEV export of last month without the dialog: mode 0 exports, any other mode is a test run
    static int Export(int mode)
    {
        // Built with 0 and true, where ExportDialog passes the employee and false.
        using (var service = new ExportCtrlService(null, 0, true))
            Console.WriteLine("exported postings {0}", service.Automation(mode));
        return 0;
    }

    static int ExportDialog(int employee)
    {
        using (var service = new ExportCtrlService(null, employee, false))
            service.Show();
        return 0;
    }

    // the GoBD (GDPdU) and SAF-T audit cockpits
    static int GoBD()
    {
        using (var service = new GoBDService(null))
            service.Show();
        return 0;
    }

    static int Saft()
    {
        using (var service = new SaftService(null))
            service.Show();
        return 0;
    }
}
