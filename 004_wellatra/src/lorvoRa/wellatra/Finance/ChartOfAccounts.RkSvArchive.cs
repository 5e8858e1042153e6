/*
 * Reads per-store RkSv settings from an XML file whose path joins the global data directory with
 * EposCfg.LocalEposDtrl(StoreId). From its Start, Stopp, Aes and CashDeskIV nodes it builds dates,
 * posting ids, archive records and new cash-desk identifiers. Every reader repeats the same guard
 * order: a negative id or missing file, then LocalDtrlCheckNotNullable, then a full load of the
 * document, so each call re-reads the file and no state is kept between calls. Current values sit
 * under lorvoRa/Finance/RkSv/Store and past periods under lorvoRa/Finance/RkSv/Archive/Store. Both
 * are matched by parsing the Store's Id attribute, and dates are rebuilt from separate Date and
 * Time texts.
 */
using System;
using System.Xml;
using System.Security;
using wellatra;
using System.Xml.XPath;
using System.IO;

namespace lorvoRa.wellatra
{
    namespace Finance
    {
        public partial class ChartOfAccounts
        {
            /// <summary>
            /// Each numeric value equals the digits in its chart name, so a plain number such as 4
            /// casts directly to SKR04. 0 is the default of an unset field.
            /// </summary>
            public enum Standard
            {
                Undefined = 0,
                SKR03 = 3,
                SKR04 = 4,
                SKR07 = 7
            }

            public partial class RkSvCfg
            {
                /// <summary>
                /// One archived period of a store, as built by GetArchives. Fields whose XML node
                /// is absent keep their initial values: 0 posting ids, empty strings and
                /// default(DateTime). IsHit is not set by the readers here.
                /// </summary>
                public class Archive
                {
                    public bool IsHit = false;
                    public string AesKey = String.Empty;
                    public DateTime StartDate;
                    public DateTime StoppDate;
                    public string EposId = String.Empty;
                    public ulong StartPostingId = 0;
                    public ulong StoppPostingId = 0;  
                }

                /// <summary>
                /// Returns default(DateTime), not null, both when the guards fail and when the
                /// matching Store has no usable Start node, so the result alone cannot tell these
                /// cases apart.
                /// </summary>
                public static DateTime GetLastStartDate(int StoreId)
                {
                    string sLocalStoreFile = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);

                    if ((StoreId < 0) || (File.Exists(sLocalStoreFile) == false))
                        return (default(DateTime));

                    if (LocalDtrlCheckNotNullable(sLocalStoreFile) == false)
                        return (default(DateTime));

                    XmlDocument xd = new XmlDocument();
                    xd.Load(sLocalStoreFile);

                    XPathNavigator xmlNav = xd.CreateNavigator();
                    XPathExpression xmlExpr = xmlNav.Compile("lorvoRa/Finance/RkSv/Store/.");

                    DateTime xdRes = default(DateTime);

                    // Only the first Store whose Id equals StoreId is used, because the method
                    // returns from inside the loop, so later Store elements for the same id are
                    // ignored. A non-numeric Id makes int.Parse throw.
                    foreach (XPathNavigator xmlItm in xmlNav.Select(xmlExpr))
                    {
                        string sStoreId = xmlItm.GetAttribute("Id", "");
                        if (sStoreId != null && !String.IsNullOrEmpty(sStoreId))
                        {
                            if (int.Parse(sStoreId) == StoreId)
                            {
                                xdRes = default(DateTime);
                                // With several Start children, the last one with well-formed Date
                                // and Time wins. A malformed one is skipped without clearing an
                                // earlier value.
                                foreach (XPathNavigator xmlTtl in xmlItm.Select("Start/."))
                                {
                                    XPathNavigator xmlDate = xmlTtl.SelectSingleNode("Date");
                                    XPathNavigator xmlTime = xmlTtl.SelectSingleNode("Time");
                                    // The lengths 10 and 8 are the only format check. The
                                    // separator characters are never inspected, because the digits
                                    // are read by position.
                                    if ((!String.IsNullOrEmpty(xmlDate.Value)) && (xmlDate.Value.Length == 10) &&
                                        (!String.IsNullOrEmpty(xmlTime.Value)) && (xmlTime.Value.Length == 8))
                                    {
                                        // Date text is read as DD?MM?YYYY and time as hh?mm?ss,
                                        // where ? is any single character. Date characters 0-1
                                        // give the day, 3-4 the month and 6-9 the year; time
                                        // characters 0-1, 3-4 and 6-7 give hours, minutes and
                                        // seconds. Out-of-range parts make the DateTime
                                        // constructor throw.
                                        xdRes = new DateTime(int.Parse(xmlDate.Value.Substring(6, 4)),
                                                             int.Parse(xmlDate.Value.Substring(3, 2)),
                                                             int.Parse(xmlDate.Value.Substring(0, 2)),
                                                             int.Parse(xmlTime.Value.Substring(0, 2)),
                                                             int.Parse(xmlTime.Value.Substring(3, 2)),
                                                             int.Parse(xmlTime.Value.Substring(6, 2)));
                                    }
                                }
                                return (xdRes);
                            }
                        }
                    }
                    return (default(DateTime));
                }

                /// <summary>
                /// Null comes only from the guards or from a store with no matching Store element.
                /// A matching Store without a valid Stopp node still yields a non-null value
                /// holding default(DateTime).
                /// </summary>
                public static Nullable<DateTime> GetLastStoppDate(int StoreId)
                {
                    string sLocalStoreFile = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);

                    if ((StoreId < 0) || (File.Exists(sLocalStoreFile) == false))
                        return (default(Nullable<DateTime>));

                    if (LocalDtrlCheckNotNullable(sLocalStoreFile) == false)
                        return (default(Nullable<DateTime>));

                    XmlDocument xd = new XmlDocument();
                    xd.Load(sLocalStoreFile);

                    XPathNavigator xmlNav = xd.CreateNavigator();
                    XPathExpression xmlExpr = xmlNav.Compile("lorvoRa/Finance/RkSv/Store/.");

                    DateTime xdRes = default(DateTime);

                    foreach (XPathNavigator xmlItm in xmlNav.Select(xmlExpr))
                    {
                        string sStoreId = xmlItm.GetAttribute("Id", "");
                        if (sStoreId != null && !String.IsNullOrEmpty(sStoreId))
                        {
                            if (int.Parse(sStoreId) == StoreId)
                            {
                                xdRes = default(DateTime);
                                foreach (XPathNavigator xmlTtl in xmlItm.Select("Stopp/."))
                                {
                                    XPathNavigator xmlDate = xmlTtl.SelectSingleNode("Date");
                                    XPathNavigator xmlTime = xmlTtl.SelectSingleNode("Time");
                                    if ((!String.IsNullOrEmpty(xmlDate.Value)) && (xmlDate.Value.Length == 10) &&
                                        (!String.IsNullOrEmpty(xmlTime.Value)) && (xmlTime.Value.Length == 8))
                                    {
                                       xdRes = new DateTime(int.Parse(xmlDate.Value.Substring(6, 4)),
                                                             int.Parse(xmlDate.Value.Substring(3, 2)),
                                                             int.Parse(xmlDate.Value.Substring(0, 2)),
                                                             int.Parse(xmlTime.Value.Substring(0, 2)),
                                                             int.Parse(xmlTime.Value.Substring(3, 2)),
                                                             int.Parse(xmlTime.Value.Substring(6, 2)));
                                    }
                                }
                                return (new Nullable<DateTime>((DateTime)(xdRes)));
                            }
                        }
                    }
                    return (default(Nullable<DateTime>));
                }

                /// <summary>
                /// Walks every Archive element and every matching Store inside it without returning
                /// early, so the result is the last valid Stopp in document order across all
                /// archives. Null comes only from the guards; a file with no matching archive
                /// yields a non-null default(DateTime).
                /// </summary>
                public static Nullable<DateTime> GetLastStoppDateFromArchive(int StoreId)
                {
                    string sLocalStoreFile = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);

                    if ((StoreId < 0) || (File.Exists(sLocalStoreFile) == false))
                        return (default(Nullable<DateTime>));

                    if (LocalDtrlCheckNotNullable(sLocalStoreFile) == false)
                        return (default(Nullable<DateTime>));

                    XmlDocument xd = new XmlDocument();
                    xd.Load(sLocalStoreFile);

                    DateTime xdRes = default(DateTime);

                    XPathNavigator xmlNav = xd.CreateNavigator();
                    XPathExpression xmlExpr = xmlNav.Compile("lorvoRa/Finance/RkSv/Archive/.");

                    foreach (XPathNavigator xmlItmA in xmlNav.Select(xmlExpr))
                    {
                        foreach (XPathNavigator xmlItm in xmlItmA.Select("Store/."))
                        {
                            string sStoreId = xmlItm.GetAttribute("Id", "");
                            if (sStoreId != null && !String.IsNullOrEmpty(sStoreId))
                            {
                                if (int.Parse(sStoreId) == StoreId)
                                {
                                    // Each qualifying Stopp overwrites xdRes, so an entry later in
                                    // the file replaces an earlier one even if its date is older.
                                    foreach (XPathNavigator xmlTtl in xmlItm.Select("Stopp/."))
                                    {
                                        XPathNavigator xmlDate = xmlTtl.SelectSingleNode("Date");
                                        XPathNavigator xmlTime = xmlTtl.SelectSingleNode("Time");
                                        if ((!String.IsNullOrEmpty(xmlDate.Value)) && (xmlDate.Value.Length == 10) &&
                                            (!String.IsNullOrEmpty(xmlTime.Value)) && (xmlTime.Value.Length == 8))
                                        {
                                            xdRes = new DateTime(int.Parse(xmlDate.Value.Substring(6, 4)),
                                                                 int.Parse(xmlDate.Value.Substring(3, 2)),
                                                                 int.Parse(xmlDate.Value.Substring(0, 2)),
                                                                 int.Parse(xmlTime.Value.Substring(0, 2)),
                                                                 int.Parse(xmlTime.Value.Substring(3, 2)),
                                                                 int.Parse(xmlTime.Value.Substring(6, 2)));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return (new Nullable<DateTime>((DateTime)(xdRes)));
                }

                /// <summary>
                /// True only when the first Store for StoreId has a Start child whose Id attribute
                /// parses to a nonzero posting id. If several Start children carry an Id, the last
                /// one decides, so a trailing Id of 0 gives false. A non-numeric Id makes
                /// ulong.Parse throw.
                /// </summary>
                public static bool StartDataExist(int StoreId)
                {
                    string sLocalStoreFile = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);

                    if ((StoreId < 0) || (File.Exists(sLocalStoreFile) == false))
                        return (false);

                    if (LocalDtrlCheckNotNullable(sLocalStoreFile) == false)
                        return (false);

                    XmlDocument xd = new XmlDocument();
                    xd.Load(sLocalStoreFile);

                    XPathNavigator xmlNav = xd.CreateNavigator();
                    XPathExpression xmlExpr = xmlNav.Compile("lorvoRa/Finance/RkSv/Store/.");

                    foreach (XPathNavigator xmlItm in xmlNav.Select(xmlExpr))
                    {
                        string sStoreId = xmlItm.GetAttribute("Id", "");
                        if (sStoreId != null && !String.IsNullOrEmpty(sStoreId))
                        {
                            if (int.Parse(sStoreId) == StoreId)
                            {
                                ulong ulPostingId = 0;
                                foreach (XPathNavigator xmlTtl in xmlItm.Select("Start/."))
                                {
                                    if (!String.IsNullOrEmpty(xmlTtl.GetAttribute("Id", "")))
                                        ulPostingId = ulong.Parse(xmlTtl.GetAttribute("Id", ""));
                                }
                                return (ulPostingId != 0);
                            }
                        }
                    }
                    return (false);
                }

                /// <summary>
                /// Same rule as StartDataExist, applied to the Stopp children of the first matching
                /// Store.
                /// </summary>
                public static bool StoppDataExist(int StoreId)
                {
                    string sLocalStoreFile = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);

                    if ((StoreId < 0) || (File.Exists(sLocalStoreFile) == false))
                        return (false);

                    if (LocalDtrlCheckNotNullable(sLocalStoreFile) == false)
                        return (false);

                    XmlDocument xd = new XmlDocument();
                    xd.Load(sLocalStoreFile);

                    XPathNavigator xmlNav = xd.CreateNavigator();
                    XPathExpression xmlExpr = xmlNav.Compile("lorvoRa/Finance/RkSv/Store/.");

                    foreach (XPathNavigator xmlItm in xmlNav.Select(xmlExpr))
                    {
                        string sStoreId = xmlItm.GetAttribute("Id", "");
                        if (sStoreId != null && !String.IsNullOrEmpty(sStoreId))
                        {
                            if (int.Parse(sStoreId) == StoreId)
                            {
                                ulong ulPostingId = 0;
                                foreach (XPathNavigator xmlTtl in xmlItm.Select("Stopp/."))
                                {
                                    if (!String.IsNullOrEmpty(xmlTtl.GetAttribute("Id", "")))
                                        ulPostingId = ulong.Parse(xmlTtl.GetAttribute("Id", ""));
                                }
                                return (ulPostingId != 0);
                            }
                        }
                    }
                    return (false);
                }

                /// <summary>
                /// Builds one Archive for each Store matching StoreId under any Archive element, in
                /// document order, so a store listed in several archives yields several records.
                /// Guard failures give an empty array rather than null.
                /// </summary>
                public static Archive[] GetArchives(int StoreId)
                {
                    string sLocalStoreFile = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);

                    System.Collections.Generic.List<Archive> xaRes = new System.Collections.Generic.List<Archive>();

                    if ((StoreId < 0) || (File.Exists(sLocalStoreFile) == false))
                        return (xaRes.ToArray());

                    if (LocalDtrlCheckNotNullable(sLocalStoreFile) == false)
                        return (xaRes.ToArray());

                    XmlDocument xd = new XmlDocument();
                    xd.Load(sLocalStoreFile);

                    XPathNavigator xmlNav = xd.CreateNavigator();
                    XPathExpression xmlExpr = xmlNav.Compile("lorvoRa/Finance/RkSv/Archive/.");

                    foreach (XPathNavigator xmlItmA in xmlNav.Select(xmlExpr))
                    {
                        foreach (XPathNavigator xmlItm in xmlItmA.Select("Store/."))
                        {
                            string sStoreId = xmlItm.GetAttribute("Id", "");
                            if (sStoreId != null && !String.IsNullOrEmpty(sStoreId))
                            {
                                if (int.Parse(sStoreId) == StoreId)
                                {
                                    Archive xaArchive = new Archive();
                                    // Date and posting id are read separately. A Start node with
                                    // an Id but a malformed Date or Time still sets
                                    // StartPostingId, and with several Start nodes the last valid
                                    // value of each field wins.
                                    foreach (XPathNavigator xmlTtl in xmlItm.Select("Start/."))
                                    {
                                        XPathNavigator xmlDate = xmlTtl.SelectSingleNode("Date");
                                        XPathNavigator xmlTime = xmlTtl.SelectSingleNode("Time");
                                        if ((!String.IsNullOrEmpty(xmlDate.Value)) && (xmlDate.Value.Length == 10) &&
                                            (!String.IsNullOrEmpty(xmlTime.Value)) && (xmlTime.Value.Length == 8))
                                        {
                                            xaArchive.StartDate = new DateTime(int.Parse(xmlDate.Value.Substring(6, 4)),
                                                                               int.Parse(xmlDate.Value.Substring(3, 2)),
                                                                               int.Parse(xmlDate.Value.Substring(0, 2)),
                                                                               int.Parse(xmlTime.Value.Substring(0, 2)),
                                                                               int.Parse(xmlTime.Value.Substring(3, 2)),
                                                                               int.Parse(xmlTime.Value.Substring(6, 2)));
                                        }
                                        // An Id attribute that is present but not numeric makes
                                        // UInt64.Parse throw, which aborts the whole call and
                                        // returns no records.
                                        string sTtlPid = xmlTtl.GetAttribute("Id", "");
                                        if ((sTtlPid != null) && (!String.IsNullOrEmpty(sTtlPid)))
                                            xaArchive.StartPostingId = UInt64.Parse(sTtlPid);
                                    }
                                    foreach (XPathNavigator xmlTtl in xmlItm.Select("Stopp/."))
                                    {
                                        XPathNavigator xmlDate = xmlTtl.SelectSingleNode("Date");
                                        XPathNavigator xmlTime = xmlTtl.SelectSingleNode("Time");
                                        if ((!String.IsNullOrEmpty(xmlDate.Value)) && (xmlDate.Value.Length == 10) &&
                                            (!String.IsNullOrEmpty(xmlTime.Value)) && (xmlTime.Value.Length == 8))
                                        {
                                            xaArchive.StoppDate = new DateTime(int.Parse(xmlDate.Value.Substring(6, 4)),
                                                                               int.Parse(xmlDate.Value.Substring(3, 2)),
                                                                               int.Parse(xmlDate.Value.Substring(0, 2)),
                                                                               int.Parse(xmlTime.Value.Substring(0, 2)),
                                                                               int.Parse(xmlTime.Value.Substring(3, 2)),
                                                                               int.Parse(xmlTime.Value.Substring(6, 2)));
                                        }
                                        string sTtlPid = xmlTtl.GetAttribute("Id", "");
                                        if ((sTtlPid != null) && (!String.IsNullOrEmpty(sTtlPid)))
                                            xaArchive.StoppPostingId = UInt64.Parse(sTtlPid);
                                    }
                                    // Aes and CashDeskIV are optional. When either node is absent,
                                    // AesKey or EposId stays an empty string.
                                    XPathNavigator xmlAes = null;
                                    xmlAes = xmlItm.SelectSingleNode("Aes");
                                    if (xmlAes != null)
                                    {
                                        if (xmlAes.Value != null)
                                            xaArchive.AesKey = xmlAes.Value;
                                    }
                                    XPathNavigator xmlCashDeskIV = null;
                                    xmlCashDeskIV = xmlItm.SelectSingleNode("CashDeskIV");
                                    if (xmlCashDeskIV != null)
                                    {
                                        if (xmlCashDeskIV.Value != null)
                                            xaArchive.EposId = xmlCashDeskIV.Value;
                                    }
                                    // The record is added even when no child nodes were found, so
                                    // an empty Store element still yields a record with default
                                    // values.
                                    xaRes.Add(xaArchive);
                                }
                            }
                        }
                   }
                   return (xaRes.ToArray());                    
                }

                /// <summary>
                /// Proposes a cash-desk identifier for StoreId that differs, ignoring case, from
                /// every CashDeskIV already stored for that store in any archive. Returns
                /// String.Empty when the guards fail.
                /// </summary>
                private static String GetNewCashDeskIV(int StoreId)
                {
                    string sLocalStoreFile = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);

                    if ((StoreId < 0) || (File.Exists(sLocalStoreFile) == false))
                        return (String.Empty);

                    if (LocalDtrlCheckNotNullable(sLocalStoreFile) == false)
                        return (String.Empty);

                    XmlDocument xd = new XmlDocument();
                    xd.Load(sLocalStoreFile);

                    // Only spaces are trimmed from the store name; tabs and other whitespace stay
                    // in the identifier.
                    String sStoreName = lorvoRa.bradelor.Environment.GetStoreName(StoreId).TrimStart(new char[] { ' ' }).TrimEnd(new char[] { ' ' });
                    // SortedSet drops duplicate identifiers, and storing them upper-cased makes
                    // the later Contains check case-insensitive. The Count used for numbering is
                    // therefore the number of distinct identifiers.
                    System.Collections.Generic.SortedSet<string> xaKasseIV = new System.Collections.Generic.SortedSet<string>();

                    XPathNavigator xmlNav = xd.CreateNavigator();
                    XPathExpression xmlExpr = xmlNav.Compile("lorvoRa/Finance/RkSv/Archive/.");

                    foreach (XPathNavigator xmlItmA in xmlNav.Select(xmlExpr))
                    {
                        foreach (XPathNavigator xmlItm in xmlItmA.Select("Store/."))
                        {
                            string sStoreId = xmlItm.GetAttribute("Id", "");
                            if (sStoreId != null && !String.IsNullOrEmpty(sStoreId))
                            {
                                if (int.Parse(sStoreId) == StoreId)
                                {
                                    XPathNavigator xmlCashDesk = xmlItm.SelectSingleNode("CashDeskIV");
                                    // An empty CashDeskIV element adds the empty string to the
                                    // set, which still raises Count and so shifts the numbering.
                                    if (xmlCashDesk != null && xmlCashDesk.Value != null)
                                    {
                                        xaKasseIV.Add(xmlCashDesk.Value.ToUpper());
                                    }
                                }
                            }
                        }
                    }

                    if (xaKasseIV.Count == 0)
                    {
                        // A store's first identifier is its id, a space and its name, passed
                        // through HelperFunctions.TrimId.
                        return (HelperFunctions.TrimId(String.Format("{0} {1}", StoreId, sStoreName)));
                    }
                    else
                    {
                        // Numbering starts at Count+1 and rises until a candidate is free. For
                        // example, store 3 named Main with two existing identifiers first tries
                        // "3(3) Main" before TrimId; if its upper-cased form is taken, it tries
                        // "3(4) Main".
                        for (int i = 1; ; i++)
                        {
                            string sTestIV = HelperFunctions.TrimId(String.Format("{0}({1}) {2}", StoreId, xaKasseIV.Count + i, sStoreName));
                            if (!xaKasseIV.Contains(sTestIV.ToUpper()))
                                return (sTestIV);
                        }
                    }
                }

                /// <summary>
                /// The checks run in a fixed order and stop at the first failure: the driver
                /// version, then CheckCertificate, which returns SignCertId, then
                /// Accountsplan.RkSvIdExists for the default store with that id. An empty id counts
                /// as unavailable even when CheckCertificate succeeded.
                /// </summary>
                public static bool IsCertificateAvailable(ChartOfAccounts Accountsplan)
                {
                    string SignCertId = string.Empty;
                    if (!ASignP11.CheckMiniDriverVersion()) return false;
                    if (!ASignP11.CheckCertificate(out SignCertId)) return false;
                    if (string.IsNullOrEmpty(SignCertId) ||
                        !Accountsplan.RkSvIdExists(Environment.GetDefaultStore(), SignCertId)) return false;
                    return true;
                }

            }
        }
    }
}
