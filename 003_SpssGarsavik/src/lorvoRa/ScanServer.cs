/*
 * Answers cell lookups from tab-separated data files in an install folder read from the registry,
 * keeping each parsed file in a cache shared by all instances. GetDecimal, GetDate, GetStr and
 * GetLen32 each let positive *Set arguments override the position, record it in a per-table
 * bounding box, build the file path with GenerateKey, load that file once, and turn position and
 * template into a key with Parse. A hit yields a decimal, a serial day number, a string or its
 * length; a miss yields 0 or an empty string. A static instance count clears the caches and
 * deletes a lock file at zero.
 */
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime;

namespace lorvoRa
{
    public class ScanServer : IDisposable
    {
        /// <summary>
        /// One data-file entry: numeric entries fill m_dVal and leave m_sStr null, literal entries
        /// fill m_sStr and leave m_dVal zero, so a reader must know which kind a key holds.
        /// </summary>
        public class tagItem
        {
            public string m_sStr;

            public decimal m_dVal;

            public tagItem(decimal d)
            {
                m_sStr = null;
                m_dVal = d;
            }

            public tagItem(string d)
            {
                m_sStr = d;
                decimal d3 = default(decimal);
                m_dVal = d3;
            }

            public tagItem()
            {
                m_sStr = null;
                decimal d = default(decimal);
                m_dVal = d;
            }
        }

        /// <summary>
        /// Parsed contents of one data file, keyed by upper-cased entry name; m_pData stays null
        /// when the file does not exist, which is why callers check GetData for null.
        /// </summary>
        public class DataBy : IDisposable
        {
            private global::System.Collections.Generic.IDictionary<string, tagItem> m_pData;

            /// <summary>
            /// Reads the file at path d line by line and keeps only lines whose split on tab leaves
            /// exactly two entries in the list. A key containing CEL, SUM or NUM in any case is
            /// stored as a decimal, and that test runs before the literal names, so a key with both
            /// kinds is numeric; keys matching neither are skipped. Dictionary.Add throws on a key
            /// repeated after upper-casing, and Convert.ToDecimal throws when the value is not a
            /// number in the current culture.
            /// </summary>
            public DataBy(string d)
            {
                m_pData = null;
                if (File.Exists(d))
                {
                    m_pData = new global::System.Collections.Generic.Dictionary<string, tagItem>();
                    StreamReader streamReader = new StreamReader(d);
                    string text = streamReader.ReadLine();
                    if (text != null)
                    {
                        do
                        {
                            // A fresh list per line so fields from the previous line never count
                            // toward the two-field check.
                            global::System.Collections.Generic.List<string> list = new global::System.Collections.Generic.List<string>();
                            global::Module1.gq(text, list, '\t');
                            if (list.Count == 2)
                            {
                                if (isNumeric(list[0]))
                                {
                                    decimal d2 = Convert.ToDecimal(list[1]);
                                    // Upper-casing here matches Parse, which upper-cases the
                                    // template before it is used as a lookup key.
                                    m_pData.Add(list[0].ToUpper(), new tagItem(d2));
                                }
                                else if (isLiteral(list[0]))
                                {
                                    m_pData.Add(list[0].ToUpper(), new tagItem(list[1]));
                                }
                            }
                            text = streamReader.ReadLine();
                        }
                        while (text != null);
                    }
                    streamReader.Close();
                }
            }

            private void ClearData()
            {
                IDisposable disposable = m_pData as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                m_pData = null;
            }

            /// <summary>
            /// True only when the file existed and yielded at least one kept entry; false for a
            /// missing file, a file with no kept lines, or after Dispose.
            /// </summary>
            public bool hasData()
            {
                global::System.Collections.Generic.IDictionary<string, tagItem> pData = m_pData;
                if (null != pData && 1 <= pData.Count)
                {
                    return true;
                }
                return false;
            }

            public global::System.Collections.Generic.IDictionary<string, tagItem> GetData()
            {
                return m_pData;
            }

            /// <summary>
            /// Case-insensitive substring test against the seven text token names; the name may sit
            /// anywhere in the key, so LAB2 and MYLAB both count.
            /// </summary>
            private bool isLiteral(string d)
            {
                if (d.ToUpper().Contains("DAY"))
                {
                    return true;
                }
                if (d.ToUpper().Contains("IDX"))
                {
                    return true;
                }
                if (d.ToUpper().Contains("LAB"))
                {
                    return true;
                }
                if (d.ToUpper().Contains("VAR"))
                {
                    return true;
                }
                if (d.ToUpper().Contains("DIM"))
                {
                    return true;
                }
                if (d.ToUpper().Contains("FRQ"))
                {
                    return true;
                }
                return d.ToUpper().Contains("USE");
            }

            /// <summary>
            /// Case-insensitive substring test for CEL, SUM or NUM; the constructor asks this
            /// before isLiteral.
            /// </summary>
            private bool isNumeric(string d)
            {
                if (d.ToUpper().Contains("CEL"))
                {
                    return true;
                }
                if (d.ToUpper().Contains("SUM"))
                {
                    return true;
                }
                return d.ToUpper().Contains("NUM");
            }

            /// <summary>
            /// Dropping the dictionary reference makes GetData return null and hasData false, so
            /// ScanServer lookups through this instance miss afterwards.
            /// </summary>
            protected virtual void Dispose(bool d)
            {
                if (d)
                {
                    IDisposable disposable = m_pData as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                    m_pData = null;
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Rectangle of cells seen for one table: m_L and m_R are the smallest and largest column,
        /// m_T and m_B the smallest and largest row.
        /// </summary>
        public struct tagRange
        {
            public int m_L;

            public int m_T;

            public int m_R;

            public int m_B;

            /// <summary>
            /// Builds a one-cell range; the argument order is row then column, the reverse of the
            /// field order left, top.
            /// </summary>
            public tagRange(int row, int col)
            {
                m_L = col;
                m_T = row;
                m_R = col;
                m_B = row;
            }
        }

        /// <summary>
        /// Full paths already found to exist by IsReleaseMode; only positive results are
        /// remembered.
        /// </summary>
        private static ConcurrentBag<string> m_pMode;

        /// <summary>
        /// Loaded data files keyed by the full path from GenerateKey; an entry is added even when
        /// the file is missing, so a file created later is not seen until ReleaseAll replaces the
        /// dictionary.
        /// </summary>
        private static ConcurrentDictionary<string, DataBy> m_pData;

        /// <summary>
        /// Bounding range per table number, grown by RegPoint and read by GetRange.
        /// </summary>
        private static ConcurrentDictionary<int, tagRange> m_pHull;

        /// <summary>
        /// Count of live instances; the constructor raises it, Dispose lowers it, and reaching zero
        /// triggers ReleaseAll.
        /// </summary>
        private static int m_Ref;

        /// <summary>
        /// Full path of the log file whose existence Logfile reports.
        /// </summary>
        private static string m_sLogf;

        /// <summary>
        /// Install folder; paths are formed by plain concatenation, so they land inside the folder
        /// only when this value ends with a backslash.
        /// </summary>
        private static string m_sPath;

        /// <summary>
        /// Lock file that exists on disk while any instance is alive.
        /// </summary>
        private static string m_sLock;

        private static string m_Trace;

        private static string[] m_pFiles;

        private static ConcurrentBag<Catalog> m_pCatalog;

        /// <summary>
        /// Returns the decimal stored under the key built from position and template, or 0 when the
        /// file or key is missing; a literal entry also gives 0 because its m_dVal is left at zero.
        /// </summary>
        public decimal GetDecimal(int Case, int V1, int V2, int CaseSet, int V1Set, int V2Set, int nTab, int byCns, int Case0, int V10, int V20, int byVal, int nLen, string sVal, string sLib)
        {
            int result = 0;
            DataBy value = null;
            if (0 < CaseSet)
            {
                Case = CaseSet;
            }
            if (0 < V1Set)
            {
                V1 = V1Set;
            }
            if (0 < V2Set)
            {
                V2 = V2Set;
            }
            // The range is recorded with V2 as table number, Case as row and V1 as column, using
            // raw positions before Parse groups them by Case0, V10 or V20.
            RegPoint(V2, Case, V1);
            string key = GenerateKey(sLib, nTab, byCns);
            // Each data file is read at most once per path; with ContainsKey followed by TryAdd,
            // two concurrent callers may both read the file, but only the first DataBy is stored
            // and both then use the stored one via TryGetValue.
            if (!m_pData.ContainsKey(key))
            {
                m_pData.TryAdd(key, new DataBy(key));
            }
            if (m_pData.TryGetValue(key, out value))
            {
                string key2 = Parse(Case, V1, V2, Case0, V10, V20, byVal, sVal);
                // An empty key from Parse never matches, because every stored key contains one of
                // the token names.
                if (value != null && value.GetData() != null && value.GetData().ContainsKey(key2) && value.GetData().TryGetValue(key2, out var value2))
                {
                    return value2.m_dVal;
                }
                return result;
            }
            return result;
        }

        /// <summary>
        /// Same lookup as GetDecimal, but converts the entry's text with Serialdate using nLen as
        /// the format code; the day number is cast to int, and 0 means a missing entry or text that
        /// did not fit that format.
        /// </summary>
        public int GetDate(int Case, int V1, int V2, int CaseSet, int V1Set, int V2Set, int nTab, int byCns, int Case0, int V10, int V20, int byVal, int nLen, string sVal, string sLib)
        {
            DataBy value = null;
            if (0 < CaseSet)
            {
                Case = CaseSet;
            }
            if (0 < V1Set)
            {
                V1 = V1Set;
            }
            if (0 < V2Set)
            {
                V2 = V2Set;
            }
            RegPoint(V2, Case, V1);
            string key = GenerateKey(sLib, nTab, byCns);
            if (!m_pData.ContainsKey(key))
            {
                m_pData.TryAdd(key, new DataBy(key));
            }
            if (m_pData.TryGetValue(key, out value))
            {
                string key2 = Parse(Case, V1, V2, Case0, V10, V20, byVal, sVal);
                if (value != null && value.GetData() != null && value.GetData().ContainsKey(key2) && value.GetData().TryGetValue(key2, out var value2))
                {
                    // Serialdate returns 0 for text it cannot place, so a malformed stored date
                    // reads the same as a miss.
                    return (int)new Serialdate(value2.m_sStr, nLen).GetSerialDate();
                }
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Returns the length of the text GetStr would return for the same arguments. With length
        /// above 0 and a longer text it gives length + 3, counting the three dots GetStr appends;
        /// for text 'ab|cdefg', idx 2 and length 3 the field is 'cdefg', so the result is 6 and
        /// GetStr gives 'cde...'.
        /// </summary>
        public int GetLen32(int Case, int V1, int V2, int CaseSet, int V1Set, int V2Set, int nTab, int byCns, int Case0, int V10, int V20, int byVal, int length, int idx, string sVal, string sLib)
        {
            DataBy value = null;
            if (0 < CaseSet)
            {
                Case = CaseSet;
            }
            if (0 < V1Set)
            {
                V1 = V1Set;
            }
            if (0 < V2Set)
            {
                V2 = V2Set;
            }
            RegPoint(V2, Case, V1);
            string key = GenerateKey(sLib, nTab, byCns);
            if (!m_pData.ContainsKey(key))
            {
                m_pData.TryAdd(key, new DataBy(key));
            }
            if (m_pData.TryGetValue(key, out value))
            {
                string key2 = Parse(Case, V1, V2, Case0, V10, V20, byVal, sVal);
                if (value != null && value.GetData() != null && value.GetData().ContainsKey(key2))
                {
                    if (!value.GetData().TryGetValue(key2, out var value2))
                    {
                        return 0;
                    }
                    string sStr = value2.m_sStr;
                    char[] separator = new char[1] { '|' };
                    // Entries may hold several '|'-separated fields; idx picks one, 1-based, while
                    // idx 0 or below keeps the whole text with its separators.
                    string[] array = sStr.Split(separator);
                    if (1 <= idx)
                    {
                        if (idx <= array.Length)
                        {
                            sStr = array[idx - 1];
                        }
                        else
                        {
                            // An idx beyond the field count is a miss, so idx 3 on 'a|b' returns
                            // 0.
                            return 0;
                        }
                    }
                    // A length of 0 or less means no truncation, so the full field length is
                    // returned.
                    if (length <= 0)
                    {
                        return sStr.Length;
                    }
                    if (sStr.Length <= length)
                    {
                        return sStr.Length;
                    }
                    return length + 3;
                }
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Returns an entry's text, optionally one '|'-separated field of it, optionally cut to
        /// length characters plus '...'. Lookup steps and miss handling match GetLen32, with an
        /// empty string in place of 0.
        /// </summary>
        public string GetStr(int Case, int V1, int V2, int CaseSet, int V1Set, int V2Set, int nTab, int byCns, int Case0, int V10, int V20, int byVal, int length, int idx, string sVal, string sLib)
        {
            DataBy value = null;
            if (0 < CaseSet)
            {
                Case = CaseSet;
            }
            if (0 < V1Set)
            {
                V1 = V1Set;
            }
            if (0 < V2Set)
            {
                V2 = V2Set;
            }
            RegPoint(V2, Case, V1);
            string key = GenerateKey(sLib, nTab, byCns);
            if (!m_pData.ContainsKey(key))
            {
                m_pData.TryAdd(key, new DataBy(key));
            }
            if (m_pData.TryGetValue(key, out value))
            {
                string key2 = Parse(Case, V1, V2, Case0, V10, V20, byVal, sVal);
                if (value != null && value.GetData() != null && value.GetData().ContainsKey(key2))
                {
                    if (!value.GetData().TryGetValue(key2, out var value2))
                    {
                        return string.Empty;
                    }
                    string sStr = value2.m_sStr;
                    char[] separator = new char[1] { '|' };
                    string[] array = sStr.Split(separator);
                    if (1 <= idx)
                    {
                        if (idx <= array.Length)
                        {
                            sStr = array[idx - 1];
                        }
                        else
                        {
                            // Same out-of-range rule as GetLen32: idx past the last field gives an
                            // empty string rather than an exception.
                            return string.Empty;
                        }
                    }
                    if (length <= 0)
                    {
                        return sStr;
                    }
                    if (sStr.Length <= length)
                    {
                        return sStr;
                    }
                    // Truncation example: 'abcdef' with length 4 gives 'abcd...', and GetLen32
                    // reports 7 for the same arguments.
                    return sStr.Substring(0, length) + "...";

                }
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Each instance adds to the shared count and makes sure the lock file exists; the stream
        /// is disposed at once so the file is not held open. The static constructor must have found
        /// an install path, otherwise m_sLock is null and File.Open throws.
        /// </summary>
        public ScanServer()
        {
            m_Ref++;
            File.Open(m_sLock, FileMode.OpenOrCreate).Dispose();
        }

        private void Release()
        {
            m_Ref--;
            if (m_Ref == 0)
            {
                ReleaseAll();
            }
        }

        /// <summary>
        /// Replaces the cached data files, ranges and release-mode hits with fresh empty
        /// collections, so the next lookup rereads files from disk and ranges start over, then
        /// deletes the lock file.
        /// </summary>
        private void ReleaseAll()
        {
            IDisposable disposable = m_pData as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            IDisposable disposable2 = m_pHull as IDisposable;
            if (disposable2 != null)
            {
                disposable2.Dispose();
            }
            IDisposable disposable3 = m_pMode as IDisposable;
            if (disposable3 != null)
            {
                disposable3.Dispose();
            }
            IDisposable disposable4 = m_pCatalog as IDisposable;
            if (disposable4 != null)
            {
                disposable4.Dispose();
            }
            m_pHull = new ConcurrentDictionary<int, tagRange>();
            m_pMode = new ConcurrentBag<string>();
            m_pData = new ConcurrentDictionary<string, DataBy>();
            File.Delete(m_sLock);
        }

        /// <summary>
        /// Copies the recorded range for table iTab into the ref arguments and returns true; with
        /// nothing recorded it returns false and leaves them unchanged.
        /// </summary>
        public bool GetRange(int iTab, ref int _pL, ref int _pT, ref int _pR, ref int _pB)
        {
            tagRange value = default(tagRange);
            value.m_L = (value.m_T = (value.m_R = (value.m_B = 0)));
            if (!m_pHull.TryGetValue(iTab, out var value2))
            {
                return false;
            }
            _pL = value2.m_L;
            _pT = value2.m_T;
            _pR = value2.m_R;
            _pB = value2.m_B;
            return true;
        }

        /// <summary>
        /// Grows the table's range to include the cell at row _Row, column _Col; a negative value
        /// in any argument makes the call do nothing. Example: stored L2 T5 R4 B5 plus row 7,
        /// column 1 becomes L1 T5 R4 B7.
        /// </summary>
        public void RegPoint(int iTab, int _Row, int _Col)
        {
            if (iTab < 0 || _Row < 0 || _Col < 0)
            {
                return;
            }
            tagRange value = default(tagRange);
            value.m_L = _Col;
            value.m_T = _Row;
            value.m_R = _Col;
            value.m_B = _Row;
            tagRange value2 = default(tagRange);
            value2.m_L = 0;
            value2.m_T = 0;
            value2.m_R = 0;
            value2.m_B = 0;
            tagRange value3 = default(tagRange);
            value3.m_L = 0;
            value3.m_T = 0;
            value3.m_R = 0;
            value3.m_B = 0;
            // The first point for a table stores a one-cell range.
            if (!m_pHull.TryGetValue(iTab, out value2))
            {
                m_pHull.TryAdd(iTab, value);
                return;
            }
            value3 = value2;
            // Each bound becomes the min or max of its old value and the new coordinate; value3
            // keeps the unchanged snapshot for the compare below.
            int num = value2.m_L;
            int num2 = ((_Col >= num) ? num : _Col);
            value2.m_L = num2;
            int num3 = value2.m_T;
            int num4 = ((_Row >= num3) ? num3 : _Row);
            value2.m_T = num4;
            int num5 = value2.m_R;
            int num6 = ((_Col <= num5) ? num5 : _Col);
            value2.m_R = num6;
            int num7 = value2.m_B;
            int num8 = ((_Row <= num7) ? num7 : _Row);
            value2.m_B = num8;
            // TryUpdate writes only if the stored range still equals the snapshot value3; if
            // another thread changed it in between, that thread's range stays and this point is
            // not merged.
            m_pHull.TryUpdate(iTab, value2, value3);
        }

        public bool Logfile()
        {
            return File.Exists(m_sLogf);
        }

        /// <summary>
        /// True when the file strLib exists inside the install folder. A hit is remembered in
        /// m_pMode, so later calls skip the disk check even if the file is removed; a miss is
        /// checked on disk every time.
        /// </summary>
        public bool IsReleaseMode(string strLib)
        {
            string text = m_sPath + strLib;
            if (global::System.Linq.Enumerable.Contains(m_pMode, text))
            {
                return true;
            }
            if (File.Exists(text))
            {
                m_pMode.Add(text);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the full data-file path from the name of stationName without folder or extension,
        /// a table number when dsValueNr is 2 or more, an 's' when byCNS is 1, and the .bsw
        /// extension. Example: 'Abc.dat', 3, 1 gives install path + 'Abc03s.bsw'; 'Abc.dat', 1, 0
        /// gives install path + 'Abc.bsw'.
        /// </summary>
        public string GenerateKey(string stationName, int dsValueNr, int byCNS)
        {
            // Any byCNS other than 1, negatives included, is treated as 0.
            if (byCNS != 1)
            {
                byCNS = 0;
            }
            // The d2 format pads to at least two digits, so 3 gives '03', 12 gives '12' and 123
            // gives '123'.
            string text = string.Format("{0:d2}", dsValueNr);
            string text2 = global::System.IO.Path.GetFileNameWithoutExtension(stationName);
            if (2 <= dsValueNr)
            {
                text2 += text.ToString();
            }
            if (1 == byCNS)
            {
                text2 += "s";
            }
            text2 += ".bsw";
            return m_sPath + text2;
        }

        /// <summary>
        /// Returns the inconsistent-data notice for type 1 in English (language 1) or German
        /// (language 2); any other combination returns an empty string.
        /// </summary>
        public string GetInfo(int language, int type)
        {
            if (language == 1)
            {
                if (type == 1)
                {
                    return "Data imported into the table may be inconsistent. Should this message appear repeatedly, please contact hotline@vendor.example with reference to the statistics used.";
                }
            }
            else if (language == 2 && type == 1)
            {
                return "In der Tabelle importierte Daten sind möglicherweise inkonsistent. Sollte diese Meldung wiederholt auftreten, wenden Sie sich bitte unter Angabe der Statistik an die GARSAVIK Hotline.";
            }
            return string.Empty;
        }

        /// <summary>
        /// Null when the static constructor found neither registry value.
        /// </summary>
        public string GetInstallPath()
        {
            return m_sPath;
        }

        /// <summary>
        /// Looks up the install folder in two current-user registry values: the first is used as
        /// is, the fallback gets a fixed subfolder appended. Lock, log and trace paths and the
        /// shared collections are set only when one lookup succeeds; otherwise they stay null and
        /// the instance constructor and value getters throw on first use.
        /// </summary>
        static ScanServer()
        {
            m_Ref = 0;
            m_pFiles = null;
            m_pCatalog = null;
            m_Ref = 0;
            m_pData = null;
            m_pHull = null;
            m_pMode = null;
            m_sPath = null;
            // flag records that the first value was used, so only the fallback path gets the
            // subfolder.
            bool flag = true;
            if (m_sPath == null)
            {
                m_sPath = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\R&D\\Diagnostics", "Path", null);
            }
            if (m_sPath == null)
            {
                m_sPath = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\Config", "GlobDataPath", null);
                flag = false;
            }
            if (m_sPath != null)
            {
                if (!flag)
                {
                    m_sPath += "GarsaVikStat\\";
                }
                m_sLock = m_sPath + "iprostat.lck";
                m_Trace = m_sPath;
                m_sLogf = m_sPath;
                m_sLogf += "iprostat.log";
                m_Trace += "$statclr.log";
                m_pData = new ConcurrentDictionary<string, DataBy>();
                m_pHull = new ConcurrentDictionary<int, tagRange>();
                m_pMode = new ConcurrentBag<string>();
                m_pCatalog = new ConcurrentBag<Catalog>();
            }
        }

        /// <summary>
        /// Turns the template sVal into a data-file key: positions are divided into groups,
        /// optional validation may reject the template, then dash-bounded placeholders I, J and K
        /// are replaced with the case, V1 and V2 numbers.
        /// </summary>
        private static string Parse(int Case, int V1, int V2, int Case0, int V10, int V20, int byVal, string sVal)
        {
            // With a group size Case0 of 1 or more, Case becomes the ceiling of Case / Case0: a
            // nonzero remainder r adds r and then subtracts (Case - 1) % Case0, which is r - 1.
            // Example Case 7, Case0 3: 7 / 3 = 2, r = 1, so 2 + 1 - 0 = 3; Case 6 gives 2.
            if (1 <= Case0)
            {
                int num = Case % Case0;
                int caseIdx = Case / Case0 + num;
                if (num != 0)
                {
                    caseIdx -= (Case - 1) % Case0;
                }
                Case = caseIdx;
            }
            // V1 and V2 are grouped the same way by V10 and V20; a group size below 1 leaves the
            // number as is.
            if (1 <= V10)
            {
                int num2 = V1 % V10;
                int v1Idx = V1 / V10 + num2;
                if (num2 != 0)
                {
                    v1Idx -= (V1 - 1) % V10;
                }
                V1 = v1Idx;
            }
            if (1 <= V20)
            {
                int num3 = V2 % V20;
                int v2Idx = V2 / V20 + num3;
                if (num3 != 0)
                {
                    v2Idx -= (V2 - 1) % V20;
                }
                V2 = v2Idx;
            }
            // With byVal 1, a template containing a space, an upper-case -I-, -J- or -K-, or a
            // dash-wrapped token name not written fully upper case yields an empty key, which
            // matches no stored entry.
            if (byVal == 1)
            {
                if (sVal.Contains(" "))
                {
                    return string.Empty;
                }
                if (!CheckIndex(sVal))
                {
                    return string.Empty;
                }
                if (!CheckLabel(sVal))
                {
                    return string.Empty;
                }
            }
            // Upper-casing comes before substitution, so lower-case placeholders such as -i- are
            // found too, and the key matches the upper-cased stored names.
            sVal = sVal.ToUpper();
            if (1 <= Case && -1 != CheckIdx(sVal, 'I'))
            {
                int num4 = Case;
                sVal = sVal.Remove(CheckIdx(sVal, 'I'), 1).Insert(CheckIdx(sVal, 'I'), num4.ToString());
            }
            if (1 <= V1 && -1 != CheckIdx(sVal, 'J'))
            {
                int num5 = V1;
                // Replace changes every J in the key, not only the placeholder; none of the token
                // names contains J or K.
                sVal = sVal.Replace("J", num5.ToString());
            }
            if (1 <= V2 && -1 != CheckIdx(sVal, 'K'))
            {
                int num6 = V2;
                sVal = sVal.Replace("K", num6.ToString());
            }
            return sVal;
        }

        private static int CheckIdx(string input, char chk)
        {

            for (int i = 0; i <= input.Length - 1; i++)
            {
                if (3 <= input.Length - 1 && input[i] == chk)
                {
                    if (i == 0)
                    {
                        if (input[1] == '-')
                        {
                            return 0;
                        }
                    }
                    else if (i == input.Length - 1)
                    {
                        if (input[i - 1] == '-')
                        {
                            return i;
                        }
                    }
                    else if (0 < i && i < input.Length - 1 && input[i - 1] == '-' && input[i + 1] == '-')
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private static bool CheckBlank(string sVal)
        {
            return !sVal.Contains(" ");
        }

        /// <summary>
        /// False when an upper-case placeholder -I-, -J- or -K- appears; the test is
        /// case-sensitive, so -i- passes.
        /// </summary>
        private static bool CheckIndex(string sVal)
        {
            if (sVal.Contains("-I-"))
            {
                return false;
            }
            if (sVal.Contains("-J-"))
            {
                return false;
            }
            return !sVal.Contains("-K-");
        }

        /// <summary>
        /// False when any of the ten token names appears between dashes in a casing other than all
        /// upper case; for each name the seven other casings are listed, so an all-upper -DAY-
        /// passes.
        /// </summary>
        private static bool CheckLabel(string sVal)
        {
            if (sVal.Contains("-DAy-"))
            {
                return false;
            }
            if (sVal.Contains("-DaY-"))
            {
                return false;
            }
            if (sVal.Contains("-dAY-"))
            {
                return false;
            }
            if (sVal.Contains("-Day-"))
            {
                return false;
            }
            if (sVal.Contains("-daY-"))
            {
                return false;
            }
            if (sVal.Contains("-dAy-"))
            {
                return false;
            }
            if (sVal.Contains("-day-"))
            {
                return false;
            }
            if (sVal.Contains("-IDx-"))
            {
                return false;
            }
            if (sVal.Contains("-IdX-"))
            {
                return false;
            }
            if (sVal.Contains("-iDX-"))
            {
                return false;
            }
            if (sVal.Contains("-Idx-"))
            {
                return false;
            }
            if (sVal.Contains("-idX-"))
            {
                return false;
            }
            if (sVal.Contains("-iDx-"))
            {
                return false;
            }
            if (sVal.Contains("-idx-"))
            {
                return false;
            }
            if (sVal.Contains("-VAr-"))
            {
                return false;
            }
            if (sVal.Contains("-VaR-"))
            {
                return false;
            }
            if (sVal.Contains("-vAR-"))
            {
                return false;
            }
            if (sVal.Contains("-Var-"))
            {
                return false;
            }
            if (sVal.Contains("-vaR-"))
            {
                return false;
            }
            if (sVal.Contains("-vAr-"))
            {
                return false;
            }
            if (sVal.Contains("-var-"))
            {
                return false;
            }
            if (sVal.Contains("-LAb-"))
            {
                return false;
            }
            if (sVal.Contains("-LaB-"))
            {
                return false;
            }
            if (sVal.Contains("-lAB-"))
            {
                return false;
            }
            if (sVal.Contains("-Lab-"))
            {
                return false;
            }
            if (sVal.Contains("-laB-"))
            {
                return false;
            }
            if (sVal.Contains("-lAb-"))
            {
                return false;
            }
            if (sVal.Contains("-lab-"))
            {
                return false;
            }
            if (sVal.Contains("-DIm-"))
            {
                return false;
            }
            if (sVal.Contains("-DiM-"))
            {
                return false;
            }
            if (sVal.Contains("-dIM-"))
            {
                return false;
            }
            if (sVal.Contains("-Dim-"))
            {
                return false;
            }
            if (sVal.Contains("-diM-"))
            {
                return false;
            }
            if (sVal.Contains("-dIm-"))
            {
                return false;
            }
            if (sVal.Contains("-dim-"))
            {
                return false;
            }
            if (sVal.Contains("-FRq-"))
            {
                return false;
            }
            if (sVal.Contains("-FrQ-"))
            {
                return false;
            }
            if (sVal.Contains("-fRQ-"))
            {
                return false;
            }
            if (sVal.Contains("-Frq-"))
            {
                return false;
            }
            if (sVal.Contains("-frQ-"))
            {
                return false;
            }
            if (sVal.Contains("-fRq-"))
            {
                return false;
            }
            if (sVal.Contains("-frq-"))
            {
                return false;
            }
            if (sVal.Contains("-SUm-"))
            {
                return false;
            }
            if (sVal.Contains("-SuM-"))
            {
                return false;
            }
            if (sVal.Contains("-sUM-"))
            {
                return false;
            }
            if (sVal.Contains("-Sum-"))
            {
                return false;
            }
            if (sVal.Contains("-suM-"))
            {
                return false;
            }
            if (sVal.Contains("-sUm-"))
            {
                return false;
            }
            if (sVal.Contains("-sum-"))
            {
                return false;
            }
            if (sVal.Contains("-NUm-"))
            {
                return false;
            }
            if (sVal.Contains("-NuM-"))
            {
                return false;
            }
            if (sVal.Contains("-nUM-"))
            {
                return false;
            }
            if (sVal.Contains("-Num-"))
            {
                return false;
            }
            if (sVal.Contains("-nuM-"))
            {
                return false;
            }
            if (sVal.Contains("-nUm-"))
            {
                return false;
            }
            if (sVal.Contains("-num-"))
            {
                return false;
            }
            if (sVal.Contains("-CEl-"))
            {
                return false;
            }
            if (sVal.Contains("-CeL-"))
            {
                return false;
            }
            if (sVal.Contains("-cEL-"))
            {
                return false;
            }
            if (sVal.Contains("-Cel-"))
            {
                return false;
            }
            if (sVal.Contains("-ceL-"))
            {
                return false;
            }
            if (sVal.Contains("-cEl-"))
            {
                return false;
            }
            if (sVal.Contains("-cel-"))
            {
                return false;
            }
            if (sVal.Contains("-USe-"))
            {
                return false;
            }
            if (sVal.Contains("-UsE-"))
            {
                return false;
            }
            if (sVal.Contains("-uSE-"))
            {
                return false;
            }
            if (sVal.Contains("-Use-"))
            {
                return false;
            }
            if (sVal.Contains("-usE-"))
            {
                return false;
            }
            if (sVal.Contains("-uSe-"))
            {
                return false;
            }
            return !sVal.Contains("-use-");
        }

        /// <summary>
        /// Disposing lowers the shared count and clears the caches only when it reaches zero; the
        /// non-disposing branch clears them regardless of other live instances.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool d)
        {
            if (d)
            {
                m_Ref--;
                if (m_Ref == 0)
                {
                    ReleaseAll();
                }
            }
            else
            {
                ReleaseAll();
            }
        }

        /// <summary>
        /// Each call lowers the shared count, so each instance has to be disposed exactly once for
        /// the count to reach zero at the right time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
