/*
 * Formats entries from Gac.GacEnum, each an array of strings, into lines with fields joined by ",
 * ". IsInstalled searches those lines by their first field. The other four methods send every line
 * to the debug listeners, the mailslot or the event log, or return them as a list. DEBUG is
 * defined here because the compiler removes System.Diagnostics.Debug.WriteLine calls when that
 * symbol is undefined.
 */
#define DEBUG
using System;
using System.Collections.Generic;
using System.Text;
using lorvoRa;

namespace lorvoRa.bradelor
{
    public partial class Gac
    {
        #region   Function

        /// <summary>
        /// Returns the joined line of the first entry whose first field equals sName, ignoring
        /// case. It returns null when nothing matches or when GacEnum returns null. Example: the
        /// entry {"Foo", "1.0"} with sName "foo" gives "Foo, 1.0".
        /// </summary>
        public static string IsInstalled(string sName)
        {
            Mailslot.Debug(string.Format("Search for {0}", sName));
            String[][] pList = Gac.GacEnum();
            if (pList != null)
            {
                // The whole list is logged before the search, so every call writes each entry to
                // the mailslot.
                Gac.PrintDebugLine(pList);
                {
                    StringBuilder pBuilder = new StringBuilder();
                    Boolean Found = false;
                    for (int p = 0; p < pList.Length; p++)
                    {
                        String[] pEntry = pList[p];
                        for (int e = 0; e < pEntry.Length; e++)
                        {
                            // Only field 0 is compared. The test repeats for each field with the
                            // same outcome, and an empty entry never runs it, so an empty entry
                            // never matches.
                            if (pEntry[0].ToLower() == sName.ToLower())
                            {
                                Found = true;
                            }
                            pBuilder.Append(pEntry[e]);
                            if (e < pEntry.Length - 1)
                            {
                                pBuilder.Append(", ");
                            }
                        }
                        // Found is never reset because the first match returns at once. A
                        // non-matching entry's text is discarded before the next entry starts.
                        if (Found == true)
                        {
                            Mailslot.Debug(string.Format("Found String {0}", sName));
                            return pBuilder.ToString();
                        }
                        else
                        {
                            pBuilder.Clear();
                        }
                    }
                }
            }
            Mailslot.Debug(string.Format("Not found {0}", sName));
            return null;
        }

        /// <summary>
        /// Writes one joined line per entry to the debug listeners. pList must not be null, and an
        /// empty inner array gives an empty line.
        /// </summary>
        public static void WriteDebugLine(String[][] pList)
        {
            StringBuilder pBuilder = new StringBuilder();
            for (int p = 0; p < pList.Length; p++)
            {
                String[] pEntry = pList[p];
                for (int e = 0; e < pEntry.Length; e++)
                {
                    pBuilder.Append(pEntry[e]);
                    if (e < pEntry.Length - 1)
                    {
                        pBuilder.Append(", ");
                    }
                }
                System.Diagnostics.Debug.WriteLine(pBuilder.ToString());
                pBuilder.Clear();
            }
        }

        /// <summary>
        /// Uses the same formatting as WriteDebugLine but sends each line to Mailslot.Debug.
        /// IsInstalled calls it to dump the full list.
        /// </summary>
        public static void PrintDebugLine(String[][] pList)
        {
            StringBuilder pBuilder = new StringBuilder();
            for (int p = 0; p < pList.Length; p++)
            {
                String[] pEntry = pList[p];
                for (int e = 0; e < pEntry.Length; e++)
                {
                    pBuilder.Append(pEntry[e]);
                    if (e < pEntry.Length - 1)
                    {
                        pBuilder.Append(", ");
                    }
                }
                Mailslot.Debug(pBuilder.ToString());
                pBuilder.Clear();
            }
        }

        /// <summary>
        /// Writes the same joined lines as Information entries through EventLog.
        /// </summary>
        public static void Write2EventLog(String[][] pList)
        {
            StringBuilder pBuilder = new StringBuilder();
            for (int p = 0; p < pList.Length; p++)
            {
                String[] pEntry = pList[p];
                for (int e = 0; e < pEntry.Length; e++)
                {
                    pBuilder.Append(pEntry[e]);
                    if (e < pEntry.Length - 1)
                    {
                        pBuilder.Append(", ");
                    }
                }
                EventLog.Information(pBuilder.ToString());
                pBuilder.Clear();
            }
        }

        /// <summary>
        /// Returns one string per entry in input order; for example, {{"A","1"},{"B"}} gives "A, 1"
        /// and "B".
        /// </summary>
        public static List<String> ConvertToList(String[][] pList)
        {
            List<String> pResult = new List<string>();
            StringBuilder pBuilder = new StringBuilder();
            for (int p = 0; p < pList.Length; p++)
            {
                String[] pEntry = pList[p];
                for (int e = 0; e < pEntry.Length; e++)
                {
                    pBuilder.Append(pEntry[e]);
                    if (e < pEntry.Length - 1)
                    {
                        pBuilder.Append(", ");
                    }
                }
                pResult.Add(pBuilder.ToString());
                pBuilder.Clear();
            }
            return pResult;
        }
#endregion
    }
}
