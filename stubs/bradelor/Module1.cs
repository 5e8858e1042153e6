// Stand-in for the native cash-register core bradelor.dll: the unnamed native functions (Module1.af*, npc) that the
// 015 classes call. Plain: no licensed modules, no R&D release, no SQL, one store, the UI culture of this process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

internal static class Module1
{
    private static readonly HashSet<int> Profiles = new HashSet<int>();
    private static readonly Dictionary<string, IntPtr> AnsiStrings = new Dictionary<string, IntPtr>();

    // Startup with financial preload, startup, ZApp init, cleanup
    internal static void afkw() { }
    internal static void afky() { }
    internal static void afmc() { }
    internal static void afkx() { }

    // IsRandD
    internal static bool aflw() => false;

    // IsModuleTrue: modules are licensed features of the core, none is licensed here
    internal static bool aflx(int ModuleId) => false;

    // IsProfileTrue: profiles as SetProfile left them
    internal static bool GetProfile(int ProfileId)
    {
        lock (Profiles) return Profiles.Contains(ProfileId);
    }

    // SetProfile
    internal static bool afly(int ProfileId, bool Status, bool WriteFile)
    {
        lock (Profiles)
        {
            if (Status) Profiles.Add(ProfileId);
            else Profiles.Remove(ProfileId);
        }
        return true;
    }

    // IsSqlInstalled: 1 = installed
    internal static int aflj() => 0;

    // culture id (LCID) of the user interface
    internal static int aflz() => CultureInfo.CurrentUICulture.LCID;

    // country code: 0 = undefined
    internal static int afmb() => 0;

    // default store
    internal static int afma() => lorvoRa.bradelor.BradelorDll.DefaultStoreId;

    // language id for Abacus and SEPA, as a native ANSI string
    internal static unsafe sbyte* afgg() => Ansi(lorvoRa.bradelor.Environment.GetLanguageName());
    internal static unsafe sbyte* afpc() => Ansi(lorvoRa.bradelor.Environment.GetLanguageName());

    // SEPA login
    internal static bool afpd() => true;

    // A-Trust asign: initializeDescriptionSet (error: no TSE), TseBackup, ResetAsignObj
    internal static int afpm() => lorvoRa.bradelor.TSE.asign.NoTse;
    internal static bool afpz() => false;
    internal static void afqa() { }

    // native string to managed string
    internal static unsafe string npc(sbyte* Text) => Text == null ? "" : Marshal.PtrToStringAnsi((IntPtr)Text);

    private static unsafe sbyte* Ansi(string Text)
    {
        lock (AnsiStrings)
        {
            if (!AnsiStrings.TryGetValue(Text, out IntPtr p))
                AnsiStrings[Text] = p = Marshal.StringToHGlobalAnsi(Text);
            return (sbyte*)p;
        }
    }
}
