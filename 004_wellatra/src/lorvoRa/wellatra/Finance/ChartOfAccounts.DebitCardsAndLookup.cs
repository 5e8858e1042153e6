/*
 * Answers debit-card and tax-option questions for the chart of accounts, and resolves an account
 * code to the Account used for booking. Debit-card checks read either the in-memory CardTable or
 * the eposdtrl.xml file in the global data directory, which is loaded fresh on each call. The
 * public FindAccount resolves a code in stages. It first tries direct and traversed lookups in
 * HashTable. It then optionally applies company, store and cash-desk overrides from XmlFile, and
 * finally remaps item-level revenue or expense accounts onto a collective group account that has
 * the same Code. The tax helpers copy or inspect the Tax section under lorvoRa/Finance.
 */
using System.Xml;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

namespace lorvoRa.wellatra.Finance
{
    public partial class ChartOfAccounts
    {
        /// <summary>
        /// Copies the Tax section of the XML file at sXml into XmlFile, replacing the Tax node
        /// already there. This happens only when the source Tax element has a Version attribute and
        /// no Country children. Otherwise XmlFile is left untouched. The source must have a
        /// lorvoRa/Finance root path, because the chained Element calls dereference each level.
        /// </summary>
        private void SyncTaxOptionsIfExist(string sXml)
        {
            XDocument d = XDocument.Load(sXml);
            if (d.Element("lorvoRa").Element("Finance").Element("Tax") != null &&
                d.Element("lorvoRa").Element("Finance").Element("Tax").Attribute("Version") != null &&
                !d.Element("lorvoRa").Element("Finance").Element("Tax").Elements("Country").Any())
            {
                // The file is loaded a second time as an XmlDocument because the copy below needs
                // XmlNode objects, which ImportNode can bring into XmlFile.
                XmlDocument dc = new XmlDocument();
                dc.Load(sXml);
                // XmlFile must already contain lorvoRa/Finance/Tax, because its parent is
                // dereferenced to detach it. The old node is removed before the import so that
                // Finance does not end up with two Tax children.
                XmlNode eT = XmlFile.SelectSingleNode("lorvoRa/Finance/Tax"); // NOTE: Empty tag instead of deprecated one.
                eT.ParentNode.RemoveChild(eT);
                eT = XmlFile.SelectSingleNode("lorvoRa/Finance");
                XPathNavigator sourceNav = dc.CreateNavigator();
                // The trailing "/." is the self step, so the expression selects the Tax element
                // itself rather than its children, and the whole element is copied in one piece.
                XPathExpression tExpr = sourceNav.Compile("lorvoRa/Finance/Tax/.");
                foreach (XPathNavigator item in sourceNav.Select(tExpr))
                {
                    if (item != null)
                    {
                        if (item.IsNode)
                        {
                            XmlNode _item = item.UnderlyingObject as XmlNode;
                            if (_item != null)
                            {
                                // ImportNode with deep=true copies the node and all its
                                // descendants into XmlFile's context. Appending a node owned by dc
                                // directly would be rejected, because it belongs to another
                                // document.
                                eT.AppendChild(XmlFile.ImportNode(_item, true));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the debit-card type dialog modally for account AccId, parented to hWnd and working
        /// on eposdtrl.xml. It returns the dialog's result once the dialog closes, so the call
        /// blocks until then.
        /// </summary>
        public bool ShowCardTypeDialog(System.IntPtr hWnd, ulong AccId)
        {
            DebitCardTypeDialog dlg = new DebitCardTypeDialog(hWnd, AccId, Environment.GetGlobalDataDirectory() + "eposdtrl.xml");
            dlg.ShowDialog();
            return dlg.DialogResult.Value;
        }

        /// <summary>
        /// True only when CardTable is loaded and holds at least one entry. It reads memory only
        /// and never touches the XML file.
        /// </summary>
        public bool AnyDebitCards()
        {
            return  null != CardTable && CardTable.Any();
        }

        /// <summary>
        /// Reads eposdtrl.xml from disk on every call, not XmlFile. It returns true when any
        /// debit-card account in it has a CollectiveAccount_of child element. Every Account element
        /// needs a numeric Id attribute, or ulong.Parse throws.
        /// </summary>
        public bool HasDebitCards()
        {
            IEnumerable<XElement> eD = XDocument.Load(Environment.GetGlobalDataDirectory() + "eposdtrl.xml")
                            .Element("lorvoRa").Element("Finance").Element("Accounts")
                            .Elements("Account").Where(i => Account.IsDebitCard(ulong.Parse(i.Attribute("Id").Value)));
            return null != eD && eD.Where(i => i.Element("CollectiveAccount_of") != null).Any();
        }

        /// <summary>
        /// Only checks whether AccId may be the enabled card type; it writes nothing. At most one
        /// card type may carry CollectiveAccount_of. For example, if card A is enabled and card B
        /// is not, asking for A returns true, asking for B returns false, and with no card enabled
        /// any id returns true.
        /// </summary>
        public bool EnableDebitCard(ulong AccId)
        {
            IEnumerable<XElement> items = XDocument.Load(Environment.GetGlobalDataDirectory() + "eposdtrl.xml")
                            .Element("lorvoRa").Element("Finance").Element("Accounts")
                            .Elements("Account").Where(i => Account.IsDebitCard(ulong.Parse(i.Attribute("Id").Value)));
            if (null != items)
            {
                // SingleOrDefault throws if two Account elements share AccId. It yields null when
                // AccId is not a debit-card account in the file, and the next check then decides.
                XElement eD = items.Where(i => AccId == ulong.Parse(i.Attribute("Id").Value)).SingleOrDefault();
                if (null != eD && eD.Element("CollectiveAccount_of") != null)
                {
                    return true; // OK, this card type is enabled already.
                }
                // Only other card types count here, so AccId itself being enabled or not does not
                // block it.
                if (!items.Where(i => AccId != ulong.Parse(i.Attribute("Id").Value)).Where(i => i.Element("CollectiveAccount_of") != null).Any())
                {
                    return true; // OK, there is no other card type enabled.
                }
            }
            return false;
        }
        
        /// <summary>
        /// Maps a standard debit-card account to the brand-specific account linked in CardTable. It
        /// returns 0 when StdId is not a debit card or no cards are loaded. It returns StdId itself
        /// when no entry matches, so callers can tell "not applicable" apart from "no brand
        /// mapping".
        /// </summary>
        public ulong FindStdDebitCardAccountId(ulong StdId, string BrandName)
        {
            if (!Account.IsDebitCard(StdId) || !AnyDebitCards())
            {
                return 0;
            }
            // The first matching entry in CardTable's enumeration order wins, so two keys that
            // both match one brand resolve to whichever comes first.
            foreach (KeyValuePair<string, DebitCard> pair in CardTable)
            {
                // The match ignores case: either an exact name, or the brand containing a
                // non-empty key. For example, key "visa" matches brand "VISA Electron". The
                // empty-key guard stops an empty key from matching every brand through Contains.
                // BrandName must not be null.
                if (BrandName.ToLower() == pair.Key.ToLower() ||
                    pair.Key.ToLower() != string.Empty && BrandName.ToLower().Contains(pair.Key.ToLower()))
                {
                    // The four branches cover each debit/credit pairing of StdId and the card's
                    // Id. When both sides agree, Reference is compared with StdId as it is. When
                    // they differ, the credit-side code is turned into its debit form with
                    // CreateDebit before comparing.
                    if (Account.IsDebit(StdId) && Account.IsDebit(pair.Value.Id) && pair.Value.Reference == StdId)
                    {
                        return pair.Value.Link;
                    }
                    else if (Account.IsDebit(StdId) && Account.IsCredit(pair.Value.Id) && Account.CreateDebit(pair.Value.Reference) == StdId)
                    {
                        return pair.Value.Link;
                    }
                    else if (Account.IsCredit(StdId) && Account.IsDebit(pair.Value.Id) && Account.CreateDebit(StdId) == pair.Value.Reference)
                    {
                        return pair.Value.Link;
                    }
                    else if (Account.IsCredit(StdId) && Account.IsCredit(pair.Value.Id) && pair.Value.Reference == StdId)
                    {
                        return pair.Value.Link;
                    }
                }
            }
            // No brand entry matched on both name and reference, so the standard account stays in
            // use.
            return StdId;
        }

        /// <summary>
        /// Forwards to the ulong overload with the enum's numeric value as the account code.
        /// </summary>
        public Account FindAccount(Account.Type _Type, bool Map = false, int StoreId = -1, int EposId = -1, bool ExportRangeCtrl = false)
        {
            return FindAccount((ulong)_Type, Map, StoreId, EposId, ExportRangeCtrl);
        }
        
        /// <summary>
        /// Resolves a code to an Account. It returns null when HashTable is missing or the code is
        /// 0. Every hit goes through the same two-step pattern. First, either the store/cash-desk
        /// overrides (when Map is true) or only the tax-option mapping is applied. Second, the
        /// single-argument FindAccount performs the collective-group remap.
        /// </summary>
        public Account FindAccount(ulong ulCode, bool Map = false, int StoreId = -1, int EposId = -1, bool ExportRangeCtrl = false)
        {
            if (null == HashTable)
            {
                return null;
            }
            bool found = false;
            if (ulCode == 0)
            {
                return null;
            }
            // tempCode keeps the code as the caller passed it, before normalizing and traversal.
            // It is always handed on as the reference code for tax-option mapping.
            ulong tempCode = ulCode;
            ulCode = Account.NormalizeIfTaxOptionAccount(ulCode);
            Account acc = new Account(ulCode);
            // An account that fails IsValid is not looked up in HashTable. It goes straight
            // through the mapping and remap steps.
            if (!acc.IsValid())
            {
                // acc.Clone() is passed on because the later overloads assign Name, Id and cost
                // centres to the account object they receive.
                return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
            }
            // Direct Hit 1
            if (HashTable.TryGetValue(Account.CreateSelfie(ulCode), out acc))
            {
                return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
            }
            // Direct Hit 2
            if (HashTable.TryGetValue(Account.CreateDebit(ulCode), out acc)) // CreateDebit: e.g. 199999999 (if IsFixed(199999999)) -> Asset
            {
                return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
            }
            // Direct Hit 3
            if (HashTable.TryGetValue(Account.CreateCredit(ulCode), out acc))
            {
                return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
            }
            int i = 0;
            ulong simpleCode = 0;
            // Runs at most nine rounds. Each round derives six candidate codes from the same
            // ulCode with Traverse, in the order Sale, Tax, Type, Gcd, Map, Self. Each candidate
            // is tried in its stored, debit and credit forms, and the first HashTable hit returns.
            while (i < 9 && !found)
            {
                // Indirect Hit (simple same type code)
                simpleCode = Traverse(ulCode, Account.CollectiveKind.Sale);
                if (HashTable.TryGetValue(Account.CreateSelfie(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateDebit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateCredit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                // Indirect Hit (taxed same type code)
                simpleCode = Traverse(ulCode, Account.CollectiveKind.Tax);
                if (HashTable.TryGetValue(Account.CreateSelfie(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateDebit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateCredit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                // Indirect Hit (distinguish between debit-/credit-liability, loss-/profit-managment)
                simpleCode = Traverse(ulCode, Account.CollectiveKind.Type);
                if (HashTable.TryGetValue(Account.CreateSelfie(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateDebit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateCredit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                // Indirect Hit (general classification)
                simpleCode = Traverse(ulCode, Account.CollectiveKind.Gcd);
                if (HashTable.TryGetValue(Account.CreateSelfie(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateDebit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateCredit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                // Indirect Hit (maps to another account),
                // actually it's not an indirect Hit (Remap-Info).
                simpleCode = Traverse(ulCode, Account.CollectiveKind.Map);
                if (HashTable.TryGetValue(Account.CreateSelfie(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateDebit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateCredit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                // Indirect Hit (Self-Map)
                simpleCode = Traverse(ulCode, Account.CollectiveKind.Self);
                if (HashTable.TryGetValue(Account.CreateSelfie(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateDebit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                if (HashTable.TryGetValue(Account.CreateCredit(simpleCode), out acc))
                {
                    return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
                }
                // Only the Self traversal result feeds the next round. The other five kinds are
                // always derived from the round's starting code, not from each other.
                ulCode = simpleCode; // Next Try
                i++;
            }
            // No-Hit (Account Not Found!)
            if (null == acc)
            {
                // On a miss the returned Account is built from the last traversed code, not from
                // the caller's code or the normalized one, and it may fail IsValid.
                return new Account(ulCode);
            }
            return FindAccount((Map ? FindAccount(acc.Clone(), tempCode, StoreId, EposId, ExportRangeCtrl) : Account.MapToTaxOptionAccountIfPossible(acc.Clone(), tempCode)));
        }
        
        /// <summary>
        /// Applies per-site overrides from XmlFile to Acc. The priority is a cash-desk Account for
        /// EposId, then a store Account for StoreId, then the company default Account, then Acc
        /// itself with any store cost centres set. Each result goes through tax-option mapping with
        /// ReferenceCode. An invalid Acc is returned as-is, without mapping.
        /// </summary>
        private Account FindAccount(Account Acc, ulong ReferenceCode, int StoreId = -1, int EposId = -1, bool ExportRangeCtrl = false)
        {
            // Check Passed Account
            if (!Acc.IsValid())
            {
                return Acc;
            }
            XPathNavigator sourceNav = XmlFile.CreateNavigator();
            XPathExpression categoriesExpr = sourceNav.Compile("lorvoRa/Finance/Accounts/Account/.");
            foreach (XPathNavigator item in sourceNav.Select(categoriesExpr))
            {
                // Account elements with no Id are skipped, but a non-numeric Id makes ulong.Parse
                // throw.
                string sId = item.GetAttribute("Id", "");
                if (!string.IsNullOrEmpty(sId))
                {
                    // Only the first Account element whose Id equals Acc.Id is used. Every path
                    // inside this block returns.
                    if (ulong.Parse(sId) == Acc.Id)
                    {
                        // The company default is read up front but applied only after no store or
                        // cash-desk override has returned.
                        XPathNavigator temp = item.SelectSingleNode("Company/Account");
                        string CC1 = string.Empty;
                        string CC2 = string.Empty;
                        foreach (XPathNavigator nav in item.Select("Company/Store/."))
                        {
                            string sStore = nav.GetAttribute("Id", "");
                            if (!string.IsNullOrEmpty(sStore))
                            {
                                // With the default StoreId of -1, no store matches unless one is
                                // stored with Id -1. The company default or Acc then decides, with
                                // empty cost centres.
                                if (int.Parse(sStore) == StoreId)
                                {
                                    XPathNavigator tmp = nav.SelectSingleNode("Account");
                                    // Cost-Banks.
                                    foreach (XPathNavigator navC in nav.Select("CostCentre/."))
                                    {
                                        // Cost centre 1 and 2 codes are collected only from the
                                        // matching store. Empty codes are ignored, and a later
                                        // CostCentre with the same Id overwrites an earlier one.
                                        string sCC = navC.GetAttribute("Id", "");
                                        if (!string.IsNullOrEmpty(sCC))
                                        {
                                            if (int.Parse(sCC) == 1)
                                            {
                                                XPathNavigator navCC1 = navC.SelectSingleNode("Code");
                                                if (null != navCC1 && null != navCC1.Value && !string.IsNullOrEmpty(navCC1.Value))
                                                {
                                                    CC1 = navCC1.Value;
                                                }
                                            }
                                            if (int.Parse(sCC) == 2)
                                            {
                                                XPathNavigator navCC2 = navC.SelectSingleNode("Code");
                                                if (null != navCC2 && null != navCC2.Value && !string.IsNullOrEmpty(navCC2.Value))
                                                {
                                                    CC2 = navCC2.Value;
                                                }
                                            }
                                        }
                                    }
                                    // CashDesk.
                                    foreach (XPathNavigator navP in nav.Select("CashDesk/."))
                                    {
                                        string sPos = navP.GetAttribute("Id", "");
                                        if (!string.IsNullOrEmpty(sPos))
                                        {
                                            // A cash desk is considered only inside the matching
                                            // store. Its Account wins over the store's own
                                            // Account, but it keeps the store's cost centres
                                            // gathered above.
                                            if (int.Parse(sPos) == EposId)
                                            {
                                                // NOTE: CashDesk overrides today's Store!
                                                XPathNavigator tmp2 = navP.SelectSingleNode("Account");
                                                if (null != tmp2 && null != tmp2.Value && !string.IsNullOrEmpty(tmp2.Value))
                                                {
                                                    // A new Account is built so that only the account
                                                    // text and the cost centres change. Id, name, flags,
                                                    // VAT reference and all six tax-option code/name
                                                    // pairs are carried over from Acc.
                                                    return Account.MapToTaxOptionAccountIfPossible(new Account(Acc.Id, tmp2.Value, Acc.Name,
                                                                                    Acc.IsActiveByDefault(), Acc.WithDebitCreditLabel(), Acc.WithOffset(), Acc.GetVATReference(),
                                                                                    CC1, CC2,  // NOTE: Cost-Bank Values From Sales-Store Remapped.
                                                                                    Acc.Option1TaxCode4, Acc.Option1TaxName4,
                                                                                    Acc.Option2TaxCode5, Acc.Option2TaxName5,
                                                                                    Acc.Option3TaxCode6, Acc.Option3TaxName6,
                                                                                    Acc.Option4TaxCode7, Acc.Option4TaxName7,
                                                                                    Acc.Option5TaxCode8, Acc.Option5TaxName8,
                                                                                    Acc.Option6TaxCode9, Acc.Option6TaxName9), ReferenceCode);
                                                }
                                            }
                                        }
                                    }
                                    // Used only when no cash desk of this store supplied a
                                    // non-empty Account.
                                    if (null != tmp && null != tmp.Value && !string.IsNullOrEmpty(tmp.Value))
                                    {
                                        return Account.MapToTaxOptionAccountIfPossible(new Account(Acc.Id, tmp.Value, Acc.Name,
                                                                               Acc.IsActiveByDefault(), Acc.WithDebitCreditLabel(), Acc.WithOffset(), Acc.GetVATReference(),
                                                                               CC1, CC2,  // NOTE: Cost-Bank Values From Sales-Store Remapped.
                                                                               Acc.Option1TaxCode4, Acc.Option1TaxName4,
                                                                               Acc.Option2TaxCode5, Acc.Option2TaxName5,
                                                                               Acc.Option3TaxCode6, Acc.Option3TaxName6,
                                                                               Acc.Option4TaxCode7, Acc.Option4TaxName7,
                                                                               Acc.Option5TaxCode8, Acc.Option5TaxName8,
                                                                               Acc.Option6TaxCode9, Acc.Option6TaxName9), ReferenceCode);
                                    }
                                }
                            }
                        }
                        // NOTE: Company-Default Account *) Action=>[Always!]
                        if (null != temp && null != temp.Value && !string.IsNullOrEmpty(temp.Value))
                        {
                            // Cost centres gathered from a matching store still apply when only
                            // the company-wide Account is set.
                            return Account.MapToTaxOptionAccountIfPossible(new Account(Acc.Id, temp.Value, Acc.Name,
                                                                   Acc.IsActiveByDefault(), Acc.WithDebitCreditLabel(), Acc.WithOffset(), Acc.GetVATReference(),
                                                                   CC1, CC2,  // NOTE: Cost-Bank Values From Sales-Store Remapped.
                                                                   Acc.Option1TaxCode4, Acc.Option1TaxName4,
                                                                   Acc.Option2TaxCode5, Acc.Option2TaxName5,
                                                                   Acc.Option3TaxCode6, Acc.Option3TaxName6,
                                                                   Acc.Option4TaxCode7, Acc.Option4TaxName7,
                                                                   Acc.Option5TaxCode8, Acc.Option5TaxName8,
                                                                   Acc.Option6TaxCode9, Acc.Option6TaxName9), ReferenceCode);
                        }
                        // With no override account anywhere, Acc itself is kept. Only the
                        // non-empty store cost centres are written onto it, so existing values
                        // survive empty ones.
                        if (!string.IsNullOrEmpty(CC1))
                        {
                            Acc.CostCentre1 = CC1;
                        }
                        if (!string.IsNullOrEmpty(CC2))
                        {
                            Acc.CostCentre2 = CC2;
                        }
                        return Account.MapToTaxOptionAccountIfPossible(Acc, ReferenceCode);
                    }
                }
            }
            // Check Remapping For Merchandise/Revenues-Services and Acoustics/Optics if Passed Account Is Norm.
            return Account.MapToTaxOptionAccountIfPossible(Acc, ReferenceCode);
        }

        /// <summary>
        /// Remaps Acc onto another HashTable account that shares its Code. This happens when Acc is
        /// an item-level revenue or purchase account and the other is a merchandise, optics or
        /// acoustics collective group. Only Id and Name are taken from the match; Code and all
        /// other fields stay as in Acc. The first qualifying entry in HashTable's enumeration order
        /// wins, and if none qualifies Acc is returned unchanged.
        /// </summary>
        private Account FindAccount(Account Acc)
        {
            // Check Remapping For Merchandise/Revenues-Services and Acoustics/Optics.
            foreach (var acc in HashTable)
            {
                if (acc.Value.Code == Acc.Code)
                {
                    #region SalesRelated

                    // Iteration 1: Full MatSer Group
                    if (!Account.IsPurchaseAccount(acc.Value.Id) && !Account.IsPurchaseAccount(Acc.Id))
                    {
                        if (Account.IsRevenue(acc.Value.Id) && Account.IsRevenue(Acc.Id))
                        {
                            // Acc must lie between CreateMerchandiseItem(0, 0) and 340000000 as
                            // checked by IsBetween, and the candidate must lie outside that span.
                            // This way an account inside the span is never remapped onto another
                            // account inside it.
                            if (Account.IsBetween(Acc.Id, Account.CreateMerchandiseItem(0, 0), 340000000))
                            {
                                if (!Account.IsBetween(acc.Value.Id, Account.CreateMerchandiseItem(0, 0), 340000000))
                                {
                                    if (Account.IsMerchandiseCollectiveGroup(acc.Value.Id) ||
                                        Account.IsOpticsCollectiveGroup(acc.Value.Id) || Account.IsAcousticsCollectiveGroup(acc.Value.Id))
                                    {
                                        // Acc is changed in place and returned, so the caller's
                                        // object is the one that carries the new Id and Name.
                                        Acc.Name = acc.Value.Name;
                                        Acc.Id = acc.Value.Id;
                                        return Acc;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    #region PurchaseRelated

                    // Iteration 1: Full MatSer Group
                    if (Account.IsPurchaseAccount(acc.Value.Id) && Account.IsPurchaseAccount(Acc.Id))
                    {
                        if (Account.IsExpense(acc.Value.Id) && Account.IsExpense(Acc.Id))
                        {
                            if (Account.IsBetween(Acc.Id, Account.MapToPurchaseAccount(Account.CreateMerchandiseItem(0, 0)),
                                                                Account.MapToPurchaseAccount(340000000)))
                            {
                                if (!Account.IsBetween(acc.Value.Id, Account.MapToPurchaseAccount(Account.CreateMerchandiseItem(0, 0)),
                                                                    Account.MapToPurchaseAccount(340000000)))
                                {
                                    if (Account.IsMerchandiseCollectiveGroup(Account.MapToRevenueAccount(acc.Value.Id)) ||
                                        Account.IsAcousticsCollectiveGroup(Account.MapToRevenueAccount(acc.Value.Id)) ||
                                        Account.IsOpticsCollectiveGroup(Account.MapToRevenueAccount(acc.Value.Id)))
                                    {
                                        Acc.Name = acc.Value.Name;
                                        Acc.Id = acc.Value.Id;
                                        return Acc;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            return Acc;
        }

        /// <summary>
        /// Reports whether any tax option carries a non-zero rate. It is false when eposdtrl.xml is
        /// absent, when the net accounting policy is active, when Tax is missing, or when Tax does
        /// not hold exactly six Option elements. The file's existence is checked on disk, but the
        /// content is read through ToXDocument().
        /// </summary>
        public static bool IsAnyTaxOptionDefined()
        {
            string sXml = Environment.GetGlobalDataDirectory() + "eposdtrl.xml";
            if (!System.IO.File.Exists(sXml))
            {
                return false;
            }
            if (EposCfg.IsNetAccountingPolicy())
            {
                return false;
            }
            XElement xT = ToXDocument().Element("lorvoRa").Element("Finance").Element("Tax");
            // Exactly six Options are required; five or seven give false before any rate is
            // examined.
            if (null == xT || null == xT.Elements("Option") || xT.Elements("Option").Count() != 6)
            {
                return false;
            }
            // T1
            IEnumerable<XElement> temp = null;
            // Options are checked in Id order 1 to 6 and the first non-zero rate returns true.
            // First() throws if no Option has the wanted Id, for example when six Options contain
            // a duplicate Id. Each Entry must have Rate/Value, or the chained Element calls fail.
            temp = xT.Elements("Option").Where(i => i.Attribute("Id").Value == "1").First().Elements("Entry");
            if (null != temp)
            {
                foreach (var element in temp)
                {
                    // Only six-character values count, and Substring(2, 4) reads their last four
                    // characters while ignoring the first two. For example, "xx0700" gives "0700",
                    // which is 700 and not zero, so the method returns true; "xx0000" gives 0 and
                    // is skipped. Non-numeric last characters make Convert.ToDecimal throw.
                    if (element.Element("Rate").Element("Value").Value.Length == 6 && decimal.Zero != System.Convert.ToDecimal(element.Element("Rate").Element("Value").Value.Substring(2, 4)))
                    {
                        return true;
                    }
                }
            }
            // T2
            temp = xT.Elements("Option").Where(i => i.Attribute("Id").Value == "2").First().Elements("Entry");
            if (null != temp)
            {
                foreach (var element in temp)
                {
                    if (element.Element("Rate").Element("Value").Value.Length == 6 && decimal.Zero != System.Convert.ToDecimal(element.Element("Rate").Element("Value").Value.Substring(2, 4)))
                    {
                        return true;
                    }
                }
            }
            // T3
            temp = xT.Elements("Option").Where(i => i.Attribute("Id").Value == "3").First().Elements("Entry");
            if (null != temp)
            {
                foreach (var element in temp)
                {
                    if (element.Element("Rate").Element("Value").Value.Length == 6 && decimal.Zero != System.Convert.ToDecimal(element.Element("Rate").Element("Value").Value.Substring(2, 4)))
                    {
                        return true;
                    }
                }
            }
            // T4
            temp = xT.Elements("Option").Where(i => i.Attribute("Id").Value == "4").First().Elements("Entry");
            if (null != temp)
            {
                foreach (var element in temp)
                {
                    if (element.Element("Rate").Element("Value").Value.Length == 6 && decimal.Zero != System.Convert.ToDecimal(element.Element("Rate").Element("Value").Value.Substring(2, 4)))
                    {
                        return true;
                    }
                }
            }
            // T5
            temp = xT.Elements("Option").Where(i => i.Attribute("Id").Value == "5").First().Elements("Entry");
            if (null != temp)
            {
                foreach (var element in temp)
                {
                    if (element.Element("Rate").Element("Value").Value.Length == 6 && decimal.Zero != System.Convert.ToDecimal(element.Element("Rate").Element("Value").Value.Substring(2, 4)))
                    {
                        return true;
                    }
                }
            }
            // T6
            temp = xT.Elements("Option").Where(i => i.Attribute("Id").Value == "6").First().Elements("Entry");
            if (null != temp)
            {
                foreach (var element in temp)
                {
                    if (element.Element("Rate").Element("Value").Value.Length == 6 && decimal.Zero != System.Convert.ToDecimal(element.Element("Rate").Element("Value").Value.Substring(2, 4)))
                    {
                        return true;
                    }
                }
            }
            // All six options were present, but none held a six-character rate with a non-zero
            // numeric part.
            return false;
        }
    }
}
