using System.Collections.Generic;

// The module-level helpers that ScanServer calls (the rest of the native <Module> class stays out of the build).
internal static class Module1
{
    // Splits a table line into its fields.
    internal static void gq(string line, List<string> items, char separator)
    {
        // Split keeps empty fields, so a line with N separators always adds N+1 entries, appended
        // after whatever the list already holds.
        items.AddRange(line.Split(separator));
    }
}
