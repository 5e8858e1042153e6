/*
 * Keeps per-store RkSv signing data in an XML document. A Store element holds Aes and CashDeskIV
 * values plus Start/Stopp posting records, Certificate elements are keyed by an Id attribute, and
 * Archive elements hold copies of finished Store periods. Each static RkSvCfg method finds the
 * file from the global data directory and the store id, rejects an all-zero file, loads it fresh
 * and saves it again after any change, so no state is kept between calls. The ChartOfAccounts
 * instance methods read the same layout from RkSvDefaultStoreData instead of the file.
 * SetStoppData archives the current Store and then clears its key and IV through NullData, and
 * FindRkSvData maps a posting id back to an archived key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using iprokv0 = lorvoRa.bradelor;

namespace lorvoRa.wellatra.Finance
{
    public partial class ChartOfAccounts
    {
        public partial class RkSvCfg
        {
            /// <summary>
            /// Certificate Id attribute, as filled in by GetRkSvCertificates.
            /// </summary>
            public string SerialNo;
            /// <summary>
            /// Holds the certificate's Signature text, not an id; GetRkSvCertificates creates
            /// entries only for certificates whose Signature is non-empty.
            /// </summary>
            public string Certificate;

            /// <summary>
            /// Every file-based method calls this before loading. A file of only zero bytes is
            /// logged to both channels and deleted, so the caller returns its failure value and
            /// later calls find no file. A zero-length file counts too, because All is true on an
            /// empty sequence. The whole file is read into memory here before XmlDocument reads it
            /// again.
            /// </summary>
            private static bool LocalDtrlCheckNotNullable(string LocalDtrl)
            {
                if (File.ReadAllBytes(LocalDtrl).All(b => b == 0))
                {
                    Environment.Mailslot.Error("eposdtrl.xml Datei beschädigt");
                    Environment.EventLog.Error("eposdtrl.xml Datei beschädigt");
                    File.Delete(LocalDtrl);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Writes the given AES key as base64, plus a fresh cash-desk IV, into the first Store
            /// whose numeric Id equals StoreId, then saves. Returns false for a negative id, a
            /// missing or zeroed file, or no matching Store. Returns true once a Store matched,
            /// even if it has neither an Aes nor a CashDeskIV element; the ?. calls then write
            /// nothing and the unchanged document is saved.
            /// </summary>
            public static bool InitData(int StoreId, byte[] AESKey)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return false;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return false;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nav = xmlEposDtrl.CreateNavigator();
                // Selects every Store directly under lorvoRa/Finance/RkSv, and the trailing /.
                // selects the Store itself. Stores with an empty Id are skipped. Any other Id goes
                // through int.Parse, so a non-numeric Id throws a FormatException instead of being
                // passed over.
                var expr = nav.Compile("lorvoRa/Finance/RkSv/Store/.");
                foreach (XPathNavigator ndStore in nav.Select(expr))
                {
                    var storeId = ndStore.GetAttribute("Id", "");
                    if (!string.IsNullOrEmpty(storeId) && int.Parse(storeId) == StoreId)
                    {
                        iprokv0.Environment.GetStoreName(StoreId);

                        var aes = ndStore.SelectSingleNode("Aes");
                        aes?.SetValue(Convert.ToBase64String(AESKey));

                        var civ = ndStore.SelectSingleNode("CashDeskIV");
                        // With ?. the argument is evaluated only when the element exists:
                        // GetNewCashDeskIV runs only if CashDeskIV is present, and the key is
                        // converted to base64 only if Aes is present.
                        civ?.SetValue(GetNewCashDeskIV(StoreId));

                        xmlEposDtrl.Save(LocalDtrl);
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Same lookup as InitData, but it blanks Aes and CashDeskIV instead of filling them.
            /// Afterwards AesKeyExists and CivExists report false. SetStoppData calls it as its
            /// last step.
            /// </summary>
            public static bool NullData(int StoreId)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return false;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return false;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nav = xmlEposDtrl.CreateNavigator();
                var expr = nav.Compile("lorvoRa/Finance/RkSv/Store/.");
                foreach (XPathNavigator ndStore in nav.Select(expr))
                {
                    var storeId = ndStore.GetAttribute("Id", "");
                    if (!string.IsNullOrEmpty(storeId) && int.Parse(storeId) == StoreId)
                    {
                        iprokv0.Environment.GetStoreName(StoreId);

                        var aes = ndStore.SelectSingleNode("Aes");
                        aes?.SetValue("");

                        var civ = ndStore.SelectSingleNode("CashDeskIV");
                        civ?.SetValue("");

                        xmlEposDtrl.Save(LocalDtrl);
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Appends a Certificate element with Id, Manufacturer, Zda, Signature and Issuer
            /// children under RkSv, beside the Store elements, and saves. StoreId only selects the
            /// file. No existing Id is checked for, so adding the same serial twice leaves two
            /// elements; the lookups that scan Certificate elements then stop at the first one in
            /// document order.
            /// </summary>
            public static bool AddCertificate(int StoreId, string SerialNo, string Zda, string Manufacturer, string Signature, string IssuerInf)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return false;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return false;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nodeRkSv = xmlEposDtrl.SelectSingleNode("lorvoRa/Finance/RkSv");

                var nodeCertificate = xmlEposDtrl.CreateElement("Certificate");
                var attSerialNo = xmlEposDtrl.CreateAttribute("Id");
                attSerialNo.Value = SerialNo;
                nodeCertificate.SetAttributeNode(attSerialNo);

                var nodeManufacturer = xmlEposDtrl.CreateElement("Manufacturer");
                var nodeZda = xmlEposDtrl.CreateElement("Zda");
                var nodeSignature = xmlEposDtrl.CreateElement("Signature");
                var nodeIssuer = xmlEposDtrl.CreateElement("Issuer");
                nodeManufacturer.AppendChild(xmlEposDtrl.CreateTextNode(Manufacturer));
                nodeCertificate.AppendChild(nodeManufacturer);
                nodeZda.AppendChild(xmlEposDtrl.CreateTextNode(Zda));
                nodeCertificate.AppendChild(nodeZda);
                nodeSignature.AppendChild(xmlEposDtrl.CreateTextNode(Signature));
                nodeCertificate.AppendChild(nodeSignature);
                nodeIssuer.AppendChild(xmlEposDtrl.CreateTextNode(IssuerInf));
                nodeCertificate.AppendChild(nodeIssuer);

                nodeRkSv.AppendChild(nodeCertificate);

                xmlEposDtrl.Save(LocalDtrl);
                return true;
            }

            /// <summary>
            /// Updates the first Certificate whose Id contains SerialNo, ignoring case. Signature
            /// and Issuer are overwritten only where the element exists and its text differs. The
            /// file is saved and true returned only if something changed, so identical values, no
            /// match or missing elements all give false.
            /// </summary>
            public static bool UpdateCertificate(int StoreId, string SerialNo, string Signature, string IssuerInf)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return false;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return false;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nav = xmlEposDtrl.CreateNavigator();
                var expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
                bool fModified = false;
                foreach (XPathNavigator ndCert in nav.Select(expr))
                {
                    string sNo = ndCert.GetAttribute("Id", "");
                    // Substring match after ToUpperInvariant on both sides: stored Id "AB12CD"
                    // matches SerialNo "b12". An empty SerialNo is contained in every Id, so it
                    // matches the first certificate.
                    if (!string.IsNullOrEmpty(sNo) && sNo.ToUpperInvariant().Contains(SerialNo.ToUpperInvariant()))
                    {
                        var ndSig = ndCert.SelectSingleNode("Signature");
                        var ndIss = ndCert.SelectSingleNode("Issuer");
                        if (ndSig != null && ndSig.Value != Signature)
                        {
                            fModified = true;
                            ndSig.SetValue(Signature);
                        }
                        if (ndIss != null && ndIss.Value != IssuerInf)
                        {
                            fModified = true;
                            ndIss.SetValue(IssuerInf);
                        }
                        // Only the first matching certificate is ever updated.
                        break;
                    }
                }

                if (fModified)
                    xmlEposDtrl.Save(LocalDtrl);

                return fModified;
            }

            /// <summary>
            /// Builds the list in display order. The translated RksvUSB entry comes first, then the
            /// web-signature entry only when that module is enabled, then every non-empty
            /// certificate Id in document order. Certificate Ids therefore start at index 1 or 2.
            /// On a negative id or a missing or zeroed file, only the fixed entries are returned.
            /// </summary>
            public static string[] GetCertificates(int StoreId)
            {
                var result = new List<string>();
                result.Add(global::wellatra.Translator.GetString("RksvUSB"));
                if (Environment.IsModuleTrue(Environment.Module.RksvWebService))
                    result.Add("Web Signatureinheit aktivieren/aktualisieren");

                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return result.ToArray();

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return result.ToArray();

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nav = xmlEposDtrl.CreateNavigator();
                var expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
                foreach (XPathNavigator ndCert in nav.Select(expr))
                {
                    string sNo = "";
                    sNo = ndCert.GetAttribute("Id", "");
                    if (!string.IsNullOrEmpty(sNo))
                        result.Add(sNo);
                }
                return result.ToArray();
            }

            /// <summary>
            /// True when the stored Aes text is non-empty. GetAESKey decodes that text, so text
            /// that is not valid base64 makes this throw instead of returning false.
            /// </summary>
            public static bool AesKeyExists(int StoreId)
            {
                return GetAESKey(StoreId) != null;
            }

            /// <summary>
            /// Returns null rather than an empty array when no key is stored; AesKeyExists tests
            /// for exactly that null.
            /// </summary>
            public static byte[] GetAESKey(int StoreId)
            {
                var s = GetAESKeyAsString(StoreId);
                return string.IsNullOrEmpty(s) ? null : Convert.FromBase64String(s);
            }

            /// <summary>
            /// Returns the Aes text of the first Store whose numeric Id matches and that has an Aes
            /// element. A matching Store without Aes is passed over and the search goes on to later
            /// Stores. Every failure case returns an empty string.
            /// </summary>
            public static string GetAESKeyAsString(int StoreId)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return string.Empty;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return string.Empty;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nav = xmlEposDtrl.CreateNavigator();
                var expr = nav.Compile("lorvoRa/Finance/RkSv/Store/.");
                foreach (XPathNavigator ndStore in nav.Select(expr))
                {
                    var storeId = ndStore.GetAttribute("Id", "");
                    if (!string.IsNullOrEmpty(storeId) && int.Parse(storeId) == StoreId)
                    {
                        var aes = ndStore.SelectSingleNode("Aes");
                        if (aes != null)
                            return aes.Value;
                    }
                }
                return string.Empty;
            }

            /// <summary>
            /// CashDeskIV text that is empty or absent counts as not existing.
            /// </summary>
            public static bool CivExists(int StoreId)
            {
                return !string.IsNullOrEmpty(GetCashDeskIV(StoreId));
            }

            /// <summary>
            /// Returns the CashDeskIV text of the first Store whose numeric Id matches. Returns an
            /// empty string when the id is negative, the file is missing or zeroed, or no Store
            /// matches.
            /// </summary>
            public static string GetCashDeskIV(int StoreId)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return string.Empty;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return string.Empty;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nav = xmlEposDtrl.CreateNavigator();
                var expr = nav.Compile("lorvoRa/Finance/RkSv/Store/.");
                foreach (XPathNavigator ndStore in nav.Select(expr))
                {
                    var storeId = ndStore.GetAttribute("Id", "");
                    if (!string.IsNullOrEmpty(storeId) && int.Parse(storeId) == StoreId)
                        return ndStore.SelectSingleNode("CashDeskIV").Value;
                }
                return string.Empty;
            }

            /// <summary>
            /// Finds the first Certificate whose Id contains SerialNo, ignoring case, and passes
            /// its Zda text out through sZda. Returns true only when that text is non-empty. sZda
            /// is set to empty up front, so every false return before a match leaves it empty.
            /// </summary>
            public static bool ZdaExists(int StoreId, string SerialNo, out string sZda)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                sZda = string.Empty;
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return false;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return false;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nav = xmlEposDtrl.CreateNavigator();
                var expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
                foreach (XPathNavigator ndCert in nav.Select(expr))
                {
                    string sNo = ndCert.GetAttribute("Id", "");
                    if (!string.IsNullOrEmpty(sNo) && sNo.ToUpperInvariant().Contains(SerialNo.ToUpperInvariant()))
                    {
                        var ndZda = ndCert.SelectSingleNode("Zda");
                        sZda = ndZda.Value;
                        if (ndZda != null && !string.IsNullOrEmpty(ndZda.Value))
                            return true;
                        return false;
                    }
                }
                return false;
            }

            /// <summary>
            /// Uses the same case-insensitive substring match as ZdaExists, without reading any
            /// child element.
            /// </summary>
            public static bool IdExists(int StoreId, string SerialNo)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return false;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return false;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nav = xmlEposDtrl.CreateNavigator();
                var expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
                foreach (XPathNavigator ndCert in nav.Select(expr))
                {
                    string sNo = ndCert.GetAttribute("Id", "");
                    if (!string.IsNullOrEmpty(sNo) && sNo.ToUpperInvariant().Contains(SerialNo.ToUpperInvariant()))
                        return true;
                }
                return false;
            }

            /// <summary>
            /// True only when four things are all present: a CashDeskIV, a non-empty Aes key, a
            /// non-empty Zda for SerialNo and a certificate Id containing SerialNo. Each check
            /// reloads the file, and the first missing item ends the test. sZda is used only as the
            /// out argument.
            /// </summary>
            public static bool DataExist(int StoreId, string SerialNo)
            {
                string sZda = string.Empty;

                if (string.IsNullOrEmpty(GetCashDeskIV(StoreId)))
                    return false;

                if (!AesKeyExists(StoreId))
                    return false;

                if (!ZdaExists(StoreId, SerialNo, out sZda))
                    return false;

                if (!IdExists(StoreId, SerialNo))
                    return false;

                return true;
            }

            /// <summary>
            /// Appends a Start record to the Store for StoreId and saves. The record holds the
            /// posting id as its Id attribute, Date as dd.MM.yyyy, Time as HH:mm:ss and the
            /// certificate serial. Earlier Start records are kept, and the GetLast readers take the
            /// last one in document order.
            /// </summary>
            public static bool SetStartData(int StoreId, ulong PostingId, DateTime PostingDate, string SerialNo)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return false;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return false;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                // The predicate compares the Id attribute as text with StoreId in decimal form. An
                // Id written as "07" is not found here, although the int.Parse loops in the other
                // methods would match it to 7.
                var nodeRkSvStore = xmlEposDtrl.SelectSingleNode(string.Format("lorvoRa/Finance/RkSv/Store[@Id='{0}']", StoreId));
                if (nodeRkSvStore == null)
                    return false;

                var nodeStart = xmlEposDtrl.CreateElement("Start");
                var attPostingnummer = xmlEposDtrl.CreateAttribute("Id");
                var nodeDatum = xmlEposDtrl.CreateElement("Date");
                var nodeUhrzeit = xmlEposDtrl.CreateElement("Time");
                var nodeCertificate = xmlEposDtrl.CreateElement("Certificate");

                attPostingnummer.Value = PostingId.ToString();
                nodeStart.SetAttributeNode(attPostingnummer);
                // GetRkSvLastStartDate and FindRkSvData parse these strings back by fixed
                // positions, requiring lengths 10 and 8, so both formats have to stay in step with
                // those readers.
                nodeDatum.AppendChild(xmlEposDtrl.CreateTextNode(PostingDate.ToString("dd.MM.yyyy")));
                nodeUhrzeit.AppendChild(xmlEposDtrl.CreateTextNode(PostingDate.ToString("HH:mm:ss")));
                nodeCertificate.AppendChild(xmlEposDtrl.CreateTextNode(SerialNo));
                nodeStart.AppendChild(nodeDatum);
                nodeStart.AppendChild(nodeUhrzeit);
                nodeStart.AppendChild(nodeCertificate);

                nodeRkSvStore.AppendChild(nodeStart);

                xmlEposDtrl.Save(LocalDtrl);

                return true;
            }

            /// <summary>
            /// Ends the current period. It appends a Stopp record built like SetStartData's Start,
            /// then copies the whole Store into a new Archive element placed before it. It removes
            /// the first Start and the first Stopp from the live Store, saves, and finally blanks
            /// the live Aes and CashDeskIV through NullData, whose result it returns.
            /// </summary>
            public static bool SetStoppData(int StoreId, ulong PostingId, DateTime PostingDate, string SerialNo)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return false;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return false;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nodeRkSvStore = xmlEposDtrl.SelectSingleNode(string.Format("lorvoRa/Finance/RkSv/Store[@Id='{0}']", StoreId));
                if (nodeRkSvStore == null)
                    return false;

                var nodeStop = xmlEposDtrl.CreateElement("Stopp");
                var attPostingnummer = xmlEposDtrl.CreateAttribute("Id");
                var nodeDatum = xmlEposDtrl.CreateElement("Date");
                var nodeUhrzeit = xmlEposDtrl.CreateElement("Time");
                var nodeCertificate = xmlEposDtrl.CreateElement("Certificate");

                attPostingnummer.Value = PostingId.ToString();
                nodeStop.SetAttributeNode(attPostingnummer);
                nodeDatum.AppendChild(xmlEposDtrl.CreateTextNode(PostingDate.ToString("dd.MM.yyyy")));
                nodeUhrzeit.AppendChild(xmlEposDtrl.CreateTextNode(PostingDate.ToString("HH:mm:ss")));
                nodeCertificate.AppendChild(xmlEposDtrl.CreateTextNode(SerialNo));
                nodeStop.AppendChild(nodeDatum);
                nodeStop.AppendChild(nodeUhrzeit);
                nodeStop.AppendChild(nodeCertificate);

                nodeRkSvStore.AppendChild(nodeStop);

                // The Archive is filled before the removals below and before NullData. That way
                // the copy keeps the key, the IV and the posting range that FindRkSvData later
                // searches.
                var nodeArchive = xmlEposDtrl.CreateElement("Archive");

                var nodeRkSv = xmlEposDtrl.SelectSingleNode("lorvoRa/Finance/RkSv");
                nodeRkSv.InsertBefore(nodeArchive, nodeRkSvStore);

                // ImportNode with deep set to true, on the same document, yields a full copy of
                // the Store subtree. The live Store stays where it is for the next period.
                nodeArchive.AppendChild(xmlEposDtrl.ImportNode(nodeRkSvStore, true));

                // SelectSingleNode returns the first child of that name. With several Start
                // records only the earliest is removed here, while the archive copy holds them
                // all.
                nodeRkSvStore.RemoveChild(nodeRkSvStore.SelectSingleNode("Start"));
                nodeRkSvStore.RemoveChild(nodeRkSvStore.SelectSingleNode("Stopp"));

                xmlEposDtrl.Save(LocalDtrl);

                // NullData reopens the file from disk, so the save above must come first;
                // otherwise NullData's own save would write a document without the archive and the
                // removals.
                return NullData(StoreId);
            }

            /// <summary>
            /// Returns the Id of the last Start record with a non-empty Id under the first matching
            /// Store, or 0 when there is none. Example: Start Ids 100 and then 400 give 400.
            /// </summary>
            public static ulong GetLastStartPosting(int StoreId)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return 0;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return 0;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nav = xmlEposDtrl.CreateNavigator();
                var expr = nav.Compile("lorvoRa/Finance/RkSv/Store/.");
                foreach (XPathNavigator ndStore in nav.Select(expr))
                {
                    var storeId = ndStore.GetAttribute("Id", "");
                    if (!string.IsNullOrEmpty(storeId) && int.Parse(storeId) == StoreId)
                    {
                        ulong startPosting = 0;
                        foreach (XPathNavigator ndStart in ndStore.Select("Start/."))
                        {
                            if (!string.IsNullOrEmpty(ndStart.GetAttribute("Id", "")))
                                startPosting = ulong.Parse(ndStart.GetAttribute("Id", ""));
                        }
                        return startPosting;
                    }
                }
                return 0;
            }

            /// <summary>
            /// Same as GetLastStartPosting, for Stopp records. When the live Store held a single
            /// Stopp, SetStoppData removes it, and this then returns 0.
            /// </summary>
            public static ulong GetLastStoppPosting(int StoreId)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return 0;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return 0;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nav = xmlEposDtrl.CreateNavigator();
                var expr = nav.Compile("lorvoRa/Finance/RkSv/Store/.");
                foreach (XPathNavigator ndStore in nav.Select(expr))
                {
                    var storeId = ndStore.GetAttribute("Id", "");
                    if (!string.IsNullOrEmpty(storeId) && int.Parse(storeId) == StoreId)
                    {
                        ulong stoppPosting = 0;
                        foreach (XPathNavigator ndStopp in ndStore.Select("Stopp/."))
                        {
                            if (!string.IsNullOrEmpty(ndStopp.GetAttribute("Id", "")))
                                stoppPosting = ulong.Parse(ndStopp.GetAttribute("Id", ""));
                        }
                        return stoppPosting;
                    }
                }
                return 0;
            }

            /// <summary>
            /// Returns the Certificate text of the last Start record that has one, which is the
            /// serial written when the latest Start was recorded.
            /// </summary>
            public static string GetLastStartCertificate(int StoreId)
            {
                string LocalDtrl = Environment.GetGlobalDataDirectory() + EposCfg.LocalEposDtrl(StoreId);
                if (StoreId < 0 || !File.Exists(LocalDtrl))
                    return string.Empty;

                if (!LocalDtrlCheckNotNullable(LocalDtrl))
                    return string.Empty;

                var xmlEposDtrl = new XmlDocument();
                xmlEposDtrl.Load(LocalDtrl);

                var nav = xmlEposDtrl.CreateNavigator();
                var expr = nav.Compile("lorvoRa/Finance/RkSv/Store/.");
                foreach (XPathNavigator ndStore in nav.Select(expr))
                {
                    var storeId = ndStore.GetAttribute("Id", "");
                    if (!string.IsNullOrEmpty(storeId) && int.Parse(storeId) == StoreId)
                    {
                        string startCertificate = "";
                        foreach (XPathNavigator ndStart in ndStore.Select("Start/."))
                        {
                            var ndCertificate = ndStart.SelectSingleNode("Certificate");
                            if (ndCertificate != null)
                                startCertificate = ndCertificate.Value;
                        }
                        return startCertificate;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads RkSvDefaultStoreData rather than the file. Returns the Zda of the first
        /// Certificate whose Id contains SerialNo, ignoring case, and stops at that certificate
        /// even if its Zda is empty. StoreId only rejects negative values and selects nothing.
        /// </summary>
        public string GetRkSvZda(int StoreId, string SerialNo)
        {
            if (StoreId < 0 || RkSvDefaultStoreData == null)
                return string.Empty;

            var nav = RkSvDefaultStoreData.CreateNavigator();
            var expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
            foreach (XPathNavigator ndCert in nav.Select(expr))
            {
                string sNo = ndCert.GetAttribute("Id", "");
                if (!string.IsNullOrEmpty(sNo) && sNo.ToUpperInvariant().Contains(SerialNo.ToUpperInvariant()))
                {
                    var ndZda = ndCert.SelectSingleNode("Zda");
                    if (ndZda != null && !string.IsNullOrEmpty(ndZda.Value))
                        return ndZda.Value;
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike GetRkSvZda, a matching Certificate with an empty or missing Signature does not
        /// end the search; later matches are tried. Each call first logs an information message.
        /// </summary>
        public string GetRkSvCertificate(string SerialNo)
        {

            Environment.Mailslot.Information("Finance.cs GetRkSvCertificate");

            if (RkSvDefaultStoreData == null)
                return string.Empty;

            var nav = RkSvDefaultStoreData.CreateNavigator();
            var expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
            foreach (XPathNavigator ndCert in nav.Select(expr))
            {
                string sNo = ndCert.GetAttribute("Id", "");
                if (!string.IsNullOrEmpty(sNo) && sNo.ToUpperInvariant().Contains(SerialNo.ToUpperInvariant()))
                {
                    var ndSig = ndCert.SelectSingleNode("Signature");
                    if (ndSig != null && !string.IsNullOrEmpty(ndSig.Value))
                    {
                        return ndSig.Value;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same search as GetRkSvCertificate, but it returns the Issuer text.
        /// </summary>
        public string GetRkSvIssuer(string SerialNo)
        {

            Environment.Mailslot.Information("Finance.cs GetRkSvIssuer");

            if (RkSvDefaultStoreData == null)
                return string.Empty;

            var nav = RkSvDefaultStoreData.CreateNavigator();
            var expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
            foreach (XPathNavigator ndCert in nav.Select(expr))
            {
                string sNo = ndCert.GetAttribute("Id", "");
                if (!string.IsNullOrEmpty(sNo) && sNo.ToUpperInvariant().Contains(SerialNo.ToUpperInvariant()))
                {
                    var ndIss = ndCert.SelectSingleNode("Issuer");
                    if (ndIss != null && !string.IsNullOrEmpty(ndIss.Value))
                    {
                        return ndIss.Value;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// In-memory counterpart of RkSvCfg.GetLastStartPosting, with the same last-record-wins
        /// rule.
        /// </summary>
        public ulong GetRkSvLastStartPosting(int StoreId)
        {
            if (StoreId < 0 || RkSvDefaultStoreData == null)
                return 0;

            var nav = RkSvDefaultStoreData.CreateNavigator();
            var expr = nav.Compile("lorvoRa/Finance/RkSv/Store/.");
            foreach (XPathNavigator ndStore in nav.Select(expr))
            {
                string storeId = ndStore.GetAttribute("Id", "");
                if (!string.IsNullOrEmpty(storeId) && int.Parse(storeId) == StoreId)
                {
                    ulong startPosting = 0;
                    foreach (XPathNavigator ndStart in ndStore.Select("Start/."))
                    {
                        if (!string.IsNullOrEmpty(ndStart.GetAttribute("Id", "")))
                            startPosting = ulong.Parse(ndStart.GetAttribute("Id", ""));
                    }
                    return startPosting;
                }
            }
            return 0;
        }

        /// <summary>
        /// Rebuilds the timestamp of the last Start record whose Date and Time texts have lengths
        /// 10 and 8. Records with other lengths are skipped and the earlier value stays. Returns
        /// default(DateTime) when no Store or no usable record matches.
        /// </summary>
        public DateTime GetRkSvLastStartDate(int StoreId)
        {
            if (StoreId < 0 || RkSvDefaultStoreData == null)
                return default(DateTime);

            var nav = RkSvDefaultStoreData.CreateNavigator();
            var expr = nav.Compile("lorvoRa/Finance/RkSv/Store/.");
            foreach (XPathNavigator ndStore in nav.Select(expr))
            {
                string storeId = ndStore.GetAttribute("Id", "");
                if (!string.IsNullOrEmpty(storeId) && int.Parse(storeId) == StoreId)
                {
                    DateTime startDate = default(DateTime);
                    foreach (XPathNavigator ndStart in ndStore.Select("Start/."))
                    {
                        var ndDate = ndStart.SelectSingleNode("Date");
                        var ndTime = ndStart.SelectSingleNode("Time");
                        if (!string.IsNullOrEmpty(ndDate.Value) && ndDate.Value.Length == 10 &&
                            !string.IsNullOrEmpty(ndTime.Value) && ndTime.Value.Length == 8)
                        {
                            // Date text dd.MM.yyyy gives the year from index 6 for 4 characters,
                            // the month from index 3 and the day from index 0. Time text
                            // "14:05:09" gives hour 14, minute 5 and second 9.
                            startDate = new DateTime(int.Parse(ndDate.Value.Substring(6, 4)), int.Parse(ndDate.Value.Substring(3, 2)), int.Parse(ndDate.Value.Substring(0, 2)),
                                                     int.Parse(ndTime.Value.Substring(0, 2)), int.Parse(ndTime.Value.Substring(3, 2)), int.Parse(ndTime.Value.Substring(6, 2)));
                        }
                    }
                    return startDate;
                }
            }
            return default(DateTime);
        }


        /// <summary>
        /// Walks every Certificate with a non-empty Id and sets sSerialNo to each in turn. Returns
        /// false at the first one whose Signature or Issuer element exists but is empty; missing
        /// elements do not fail. On true, sSerialNo holds the last Id seen, or stays empty when
        /// there are no certificates. StoreId only rejects negative values.
        /// </summary>
        public bool IsDepAvailable(int StoreId, out string sSerialNo)
        {
            sSerialNo = string.Empty;

            if (StoreId < 0 || RkSvDefaultStoreData == null)
                return false;

            var nav = RkSvDefaultStoreData.CreateNavigator();
            var expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
            foreach (XPathNavigator ndCert in nav.Select(expr))
            {
                string sNo = ndCert.GetAttribute("Id", "");
                if (!string.IsNullOrEmpty(sNo))
                {
                    var ndSig = ndCert.SelectSingleNode("Signature");
                    var ndIss = ndCert.SelectSingleNode("Issuer");
                    sSerialNo = sNo;
                    if (ndSig != null && string.IsNullOrEmpty(ndSig.Value))
                        return false;
                    if (ndIss != null && string.IsNullOrEmpty(ndIss.Value))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns only certificates that have both a non-empty Id and a non-empty Signature. The
        /// array is empty when RkSvDefaultStoreData is null.
        /// </summary>
        public RkSvCfg[] GetRkSvCertificates()
        {
            var certList = new List<RkSvCfg>();

            if (RkSvDefaultStoreData == null)
                return certList.ToArray();

            var nav = RkSvDefaultStoreData.CreateNavigator();
            var expr = nav.Compile("lorvoRa/Finance/RkSv/Certificate/.");
            foreach (XPathNavigator ndCert in nav.Select(expr))
            {
                string sNo = ndCert.GetAttribute("Id", "");
                if (!string.IsNullOrEmpty(sNo))
                {
                    var ndSig = ndCert.SelectSingleNode("Signature");
                    if (ndSig != null && !string.IsNullOrEmpty(ndSig.Value))
                    {
                        var cfg = new RkSvCfg() { Certificate = ndSig.Value, SerialNo = sNo };
                        certList.Add(cfg);
                    }
                }
            }
            return certList.ToArray();
        }

        /// <summary>
        /// Finds the key and IV that were active for PostingId. Each archived Store for StoreId
        /// becomes a period taken from its last Start and Stopp records. The first period that
        /// contains PostingId supplies its Aes and CashDeskIV. Example: an archive with Start 100
        /// and Stopp 250 answers PostingId 180, while PostingId 300 falls through to the current
        /// values.
        /// </summary>
        public bool FindRkSvData(int StoreId, ulong PostingId, out string AesKey, out string EposId)
        {
            AesKey = string.Empty;
            EposId = string.Empty;

            if (RkSvDefaultStoreData == null)
                return false;

            var nav = RkSvDefaultStoreData.CreateNavigator();
            var exprArchive = nav.Compile("lorvoRa/Finance/RkSv/Archive/.");
            foreach (XPathNavigator ndArchive in nav.Select(exprArchive))
            {
                foreach (XPathNavigator ndStore in ndArchive.Select("Store/."))
                {
                    string storeId = ndStore.GetAttribute("Id", "");
                    if (!string.IsNullOrEmpty(storeId) && int.Parse(storeId) == StoreId)
                    {
                        // A new Archive object for each matching Store keeps values from one
                        // archived period out of the next.
                        RkSvCfg.Archive archive = new RkSvCfg.Archive();

                        foreach (XPathNavigator ndStart in ndStore.Select("Start/."))
                        {
                            var ndDate = ndStart.SelectSingleNode("Date");
                            var ndTime = ndStart.SelectSingleNode("Time");
                            if (!string.IsNullOrEmpty(ndDate.Value) && ndDate.Value.Length == 10 &&
                                !string.IsNullOrEmpty(ndTime.Value) && ndTime.Value.Length == 8)
                            {
                                archive.StartDate = new DateTime(int.Parse(ndDate.Value.Substring(6, 4)), int.Parse(ndDate.Value.Substring(3, 2)), int.Parse(ndDate.Value.Substring(0, 2)),
                                                                 int.Parse(ndTime.Value.Substring(0, 2)), int.Parse(ndTime.Value.Substring(3, 2)), int.Parse(ndTime.Value.Substring(6, 2)));
                            }
                            // The Id is read whether or not the date parsed, and the loop keeps
                            // the values of the last Start record.
                            string sStartPostingId = ndStart.GetAttribute("Id", "");
                            if (!string.IsNullOrEmpty(sStartPostingId))
                                archive.StartPostingId = ulong.Parse(sStartPostingId);
                        }

                        foreach (XPathNavigator ndStopp in ndStore.Select("Stopp/."))
                        {
                            var ndDate = ndStopp.SelectSingleNode("Date");
                            var ndTime = ndStopp.SelectSingleNode("Time");
                            if (!string.IsNullOrEmpty(ndDate.Value) && ndDate.Value.Length == 10 &&
                                !string.IsNullOrEmpty(ndTime.Value) && ndTime.Value.Length == 8)
                            {
                                archive.StoppDate = new DateTime(int.Parse(ndDate.Value.Substring(6, 4)), int.Parse(ndDate.Value.Substring(3, 2)), int.Parse(ndDate.Value.Substring(0, 2)),
                                                                 int.Parse(ndTime.Value.Substring(0, 2)), int.Parse(ndTime.Value.Substring(3, 2)), int.Parse(ndTime.Value.Substring(6, 2)));
                            }
                            string sStoppPostingId = ndStopp.GetAttribute("Id", "");
                            if (!string.IsNullOrEmpty(sStoppPostingId))
                                archive.StoppPostingId = ulong.Parse(sStoppPostingId);
                        }

                        var aes = ndStore.SelectSingleNode("Aes");
                        if (aes != null && aes.Value != null)
                            archive.AesKey = aes.Value;

                        var civ = ndStore.SelectSingleNode("CashDeskIV");
                        if (civ != null && civ.Value != null)
                            archive.EposId = civ.Value;

                        // Both bounds are inclusive, so the start and stop postings themselves
                        // belong to the archived period.
                        if (archive.StartPostingId <= PostingId && PostingId <= archive.StoppPostingId)
                        {
                            AesKey = archive.AesKey;
                            EposId = archive.EposId;
                            return true;
                        }
                    }
                }
            }

            // Falls back to the live key and IV. True only when both are non-empty.
            AesKey = GetRkSvAesKeyAsString(StoreId);
            EposId = GetRkSvCashDeskIV(StoreId);
            if (string.IsNullOrEmpty(AesKey) || string.IsNullOrEmpty(EposId))
                return false;

            return true;
        }

        /// <summary>
        /// Static and unrelated to the RkSv data; it only empties AuditFinancial.
        /// </summary>
        public static void ClearAuditAccountCandidates()
        {
            AuditFinancial.Clear();
        }
    }
}
