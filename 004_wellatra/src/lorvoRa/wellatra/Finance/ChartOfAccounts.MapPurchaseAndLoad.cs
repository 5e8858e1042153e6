/*
 * Turns account identifier codes into purchase account codes and loads the chart of accounts from
 * XML into in-memory lookup tables. MapPurchaseKind reads a category and a tax-rate kind from one
 * code, strips kind offsets from a base code, and rebuilds a code from them. LoadFromXml parses
 * every Account element into Account objects, fills TableView, AuditView, HashTable (keyed by Id)
 * and CardTable (keyed by card brand or card Id), then checks the card table with
 * FindDebitCardTableStatus. FindDebitCardTableStatus and LinkToAuditAccounts read the collections
 * LoadFromXml creates, so it must run first. LoadFromSql only loads XmlFile and builds none of the
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;
using System.Xml.XPath;
using wellatra;

namespace lorvoRa.wellatra.Finance
{
    public partial class ChartOfAccounts
    {
        private ulong MapPurchaseKind(ulong ulCode, ulong S, ulong B)
        {
            // Branches are tried in this order and the first match returns, so if S answers true
            // for more than one rate kind, the earlier branch wins (locked before standard,
            // reduced and zero rated).
            if (Account.IsCollective(S) && Account.IsLocked(S))
            {
                // The tests run one after another on the value being reduced, so each later test
                // sees B after the earlier subtractions. For example, if B passes IsStandardRated
                // it drops by 10, and IsReduced then tests that smaller value, not the original B.
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                // Only ulCode decides debit or credit; the debit state of S and B plays no part in
                // the result.
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateLocked(Account.CreateCollective(B)));
                else
                    return Account.CreateDebit(Account.CreateLocked(Account.CreateCollective(B)));
            }
            if (Account.IsCollective(S) && Account.IsStandardRated(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateStandardRated(Account.CreateCollective(B)));
                else
                    return Account.CreateDebit(Account.CreateStandardRated(Account.CreateCollective(B)));
            }
            if (Account.IsCollective(S) && Account.IsReduced(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateReduced(Account.CreateCollective(B)));
                else
                    return Account.CreateDebit(Account.CreateReduced(Account.CreateCollective(B)));
            }
            if (Account.IsCollective(S) && Account.IsZeroRated(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateZeroRated(Account.CreateCollective(B)));
                else
                    return Account.CreateDebit(Account.CreateZeroRated(Account.CreateCollective(B)));
            }

            // Same stripping and rebuilding as the collective group, but the category applied is
            // trading; collective combinations of S are matched before these.
            if (Account.IsTrading(S) && Account.IsLocked(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateLocked(Account.CreateTrading(B)));
                else
                    return Account.CreateDebit(Account.CreateLocked(Account.CreateTrading(B)));
            }
            if (Account.IsTrading(S) && Account.IsStandardRated(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateStandardRated(Account.CreateTrading(B)));
                else
                    return Account.CreateDebit(Account.CreateStandardRated(Account.CreateTrading(B)));
            }
            if (Account.IsTrading(S) && Account.IsReduced(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateReduced(Account.CreateTrading(B)));
                else
                    return Account.CreateDebit(Account.CreateReduced(Account.CreateTrading(B)));
            }
            if (Account.IsTrading(S) && Account.IsZeroRated(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateZeroRated(Account.CreateTrading(B)));
                else
                    return Account.CreateDebit(Account.CreateZeroRated(Account.CreateTrading(B)));
            }

            // Discount category group; it is reached only when S matched none of the collective or
            // trading combinations.
            if (Account.IsDiscount(S) && Account.IsLocked(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateLocked(Account.CreateDiscount(B)));
                else
                    return Account.CreateDebit(Account.CreateLocked(Account.CreateDiscount(B)));
            }
            if (Account.IsDiscount(S) && Account.IsStandardRated(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateStandardRated(Account.CreateDiscount(B)));
                else
                    return Account.CreateDebit(Account.CreateStandardRated(Account.CreateDiscount(B)));
            }
            if (Account.IsDiscount(S) && Account.IsReduced(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateReduced(Account.CreateDiscount(B)));
                else
                    return Account.CreateDebit(Account.CreateReduced(Account.CreateDiscount(B)));
            }
            if (Account.IsDiscount(S) && Account.IsZeroRated(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateZeroRated(Account.CreateDiscount(B)));
                else
                    return Account.CreateDebit(Account.CreateZeroRated(Account.CreateDiscount(B)));
            }

            // Sales item category group, the last one tested; the rate kind again comes from S.
            if (Account.IsSalesItem(S) && Account.IsLocked(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateLocked(Account.CreateSalesItem(B)));
                else
                    return Account.CreateDebit(Account.CreateLocked(Account.CreateSalesItem(B)));
            }
            if (Account.IsSalesItem(S) && Account.IsStandardRated(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateStandardRated(Account.CreateSalesItem(B)));
                else
                    return Account.CreateDebit(Account.CreateStandardRated(Account.CreateSalesItem(B)));
            }
            if (Account.IsSalesItem(S) && Account.IsReduced(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateReduced(Account.CreateSalesItem(B)));
                else
                    return Account.CreateDebit(Account.CreateReduced(Account.CreateSalesItem(B)));
            }
            if (Account.IsSalesItem(S) && Account.IsZeroRated(S))
            {
                if (Account.IsStandardRated(B)) B -= 10;
                if (Account.IsReduced(B)) B -= 20;
                if (Account.IsZeroRated(B)) B -= 30;
                if (Account.IsTrading(B)) B -= 2;
                if (Account.IsInsurance(B)) B -= 4;
                if (Account.IsDiscount(B)) B -= 6;
                if (Account.IsSalesItem(B)) B -= 8;
                if (!Account.IsDebit(ulCode))
                    return Account.CreateCredit(Account.CreateZeroRated(Account.CreateSalesItem(B)));
                else
                    return Account.CreateDebit(Account.CreateZeroRated(Account.CreateSalesItem(B)));
            }
            // 0 means S matched none of the 16 category and rate combinations above; B is not used
            // in that case.
            return 0;
        }

        /// <summary>
        /// Only replaces the contents of XmlFile from the element; no navigator is built and no
        /// table is filled, so callers that need the tables still depend on LoadFromXml.
        /// </summary>
        private void LoadFromSql(XElement Accountsplan)
        {
            XmlFile.Load(Accountsplan.CreateReader());
        }

        /// <summary>
        /// Reads the account file, builds one Account per Account element, and fills the lookup
        /// tables. Errors while building or inserting one account are reported and logged, and
        /// loading goes on with the next element. When bDiagnosis is true, WritoToDebugListener is
        /// called at the end.
        /// </summary>
        private void LoadFromXml(string sXmlFile, bool bDiagnosis = false)
        {
            XmlFile.Load(sXmlFile);
            xNavi = XmlFile.CreateNavigator();

            // Selects every Account element under lorvoRa/Finance/Accounts, in document order.
            xExpr = xNavi.Compile("lorvoRa/Finance/Accounts/Account/.");
            // All four collections are created anew, so a second load drops whatever an earlier
            // load put in them.
            AuditView = new ObservableCollection<Account>();
            TableView = new ObservableCollection<Account>();
            HashTable = new Dictionary<ulong, Account>();
            CardTable = new Dictionary<string, DebitCard>();

            // Holds the Id of the last account that has a CollectiveAccount_of child; it stays 0
            // if no account has one, and FindDebitCardTableStatus then skips its checks.
            ulong Id = 0;

            foreach (XPathNavigator xcAccount in xNavi.Select(xExpr))
            {
                // GetAttribute returns an empty string when the attribute is missing, so these
                // values are never null.
                string Id0 = xcAccount.GetAttribute("Id", "");
                string Code0 = xcAccount.GetAttribute("Code", "");
                string Name0 = xcAccount.GetAttribute("Name", "");
                // Only the exact text Active counts as active; any other value, or a missing
                // attribute, gives false.
                bool Status0 = (xcAccount.GetAttribute("Status", "") == "Active");

                XPathNavigator anotationNode = xcAccount.SelectSingleNode("Annotation");
                string Annotation = string.Empty;
                if (anotationNode != null)
                {
                    if (anotationNode.Value != null)
                    {
                        Annotation = anotationNode.Value;
                    }
                }

                // The audit code and name come from the child named after the current country
                // code; without such a child both stay empty.
                XPathNavigator xcAudit = xcAccount.SelectSingleNode("Audit/" + Environment.GetCountryCodeAsString());
                string CodeAudit = "";
                string NameAudit = "";
                if (xcAudit != null)
                {
                    CodeAudit = xcAudit.GetAttribute("Code", "");
                    NameAudit = xcAudit.GetAttribute("Name", "");
                }

                string CodeST = string.Empty;
                string NameST = string.Empty;
                string CodeRS = string.Empty;
                string NameRS = string.Empty;
                string CodeZT = string.Empty;
                string NameZT = string.Empty;

                string CodeIDST = string.Empty;
                string NameIDST = string.Empty;
                string CodeIDRS = string.Empty;
                string NameIDRS = string.Empty;
                string CodeIDZT = string.Empty;
                string NameIDZT = string.Empty;

                XPathNavigator xcTaxOption = null;

                // The rate flags are read from the account Id itself, and more than one block can
                // run for the same account, filling several code and name pairs.
                if (Account.IsStandardRated(Convert.ToUInt64(Id0)))
                {
                    // The entry is matched by its Id attribute against the enum value as an
                    // integer; each rate kind reads a plain entry and a USt entry.
                    xcTaxOption = xcAccount.SelectSingleNode(string.Format("TaxOption/Entry[@Id='{0}']", (int)Account.ETaxOption.Purchase));
                    if (xcTaxOption != null)
                    {
                        CodeST = xcTaxOption.SelectSingleNode("Code").Value;
                        NameST = xcTaxOption.SelectSingleNode("Name").Value;
                    }

                    xcTaxOption = xcAccount.SelectSingleNode(string.Format("TaxOption/Entry[@Id='{0}']", (int)Account.ETaxOption.PurchaseUSt));
                    if (xcTaxOption != null)
                    {
                        CodeIDST = xcTaxOption.SelectSingleNode("Code").Value;
                        NameIDST = xcTaxOption.SelectSingleNode("Name").Value;
                    }
                }

                if (Account.IsReduced(Convert.ToUInt64(Id0)))
                {
                    xcTaxOption = xcAccount.SelectSingleNode(string.Format("TaxOption/Entry[@Id='{0}']", (int)Account.ETaxOption.PurchaseMitSt));
                    if (xcTaxOption != null)
                    {
                        CodeRS = xcTaxOption.SelectSingleNode("Code").Value;
                        NameRS = xcTaxOption.SelectSingleNode("Name").Value;
                    }

                    xcTaxOption = xcAccount.SelectSingleNode(string.Format("TaxOption/Entry[@Id='{0}']", (int)Account.ETaxOption.PurchaseMitStUSt));
                    if (xcTaxOption != null)
                    {
                        CodeIDRS = xcTaxOption.SelectSingleNode("Code").Value;
                        NameIDRS = xcTaxOption.SelectSingleNode("Name").Value;
                    }
                }

                if (Account.IsZeroRated(Convert.ToUInt64(Id0)))
                {
                    xcTaxOption = xcAccount.SelectSingleNode(string.Format("TaxOption/Entry[@Id='{0}']", (int)Account.ETaxOption.PurchaseOhneSt));
                    if (xcTaxOption != null)
                    {
                        CodeZT = xcTaxOption.SelectSingleNode("Code").Value;
                        NameZT = xcTaxOption.SelectSingleNode("Name").Value;
                    }

                    xcTaxOption = xcAccount.SelectSingleNode(string.Format("TaxOption/Entry[@Id='{0}']", (int)Account.ETaxOption.PurchaseOhneStUSt));
                    if (xcTaxOption != null)
                    {
                        CodeIDZT = xcTaxOption.SelectSingleNode("Code").Value;
                        NameIDZT = xcTaxOption.SelectSingleNode("Name").Value;
                    }
                }

                // All three export settings keep their defaults (empty text, false, false) when
                // the node is absent.
                XPathNavigator xcExportVAT = xcAccount.SelectSingleNode("Export/VAT");

                string XchgVat = string.Empty;
                if (xcExportVAT != null)
                {
                    if (xcExportVAT.Value != null)
                    {
                        XchgVat = xcExportVAT.Value;
                    }
                }

                XPathNavigator xcExportDCL = xcAccount.SelectSingleNode("Export/DCL");
                bool XchgDCL = false;
                if (xcExportDCL != null)
                {
                    if (xcExportDCL.Value != null)
                    {
                        // Boolean.Parse accepts true or false in any letter case; any other text
                        // throws.
                        XchgDCL = Boolean.Parse(xcExportDCL.Value);
                    }
                }

                XPathNavigator xcExportOffset = xcAccount.SelectSingleNode("Export/Offset");
                bool XchgInternal = false;
                if (xcExportOffset != null)
                {
                    if (xcExportOffset.Value != null)
                    {
                        XchgInternal = Boolean.Parse(xcExportOffset.Value);
                    }
                }

                // The try covers building the account, the table inserts and the card entries, so
                // a failure here skips the rest of this account only.
                try
                {
                    Account account = new Account((ulong)Convert.ToUInt64(Id0), Code0, Name0, Status0, XchgDCL, XchgInternal, XchgVat,
                        null, null,
                        CodeST, NameST, CodeRS, NameRS, CodeZT, NameZT,
                        CodeIDST, NameIDST, CodeIDRS, NameIDRS, CodeIDZT, NameIDZT, Annotation);

                    account.CreateAuditFields(CodeAudit, NameAudit);
                    // The account goes into TableView and AuditView before HashTable. If
                    // HashTable.Add throws on a duplicate Id, the account stays in the two views
                    // but is missing from HashTable.
                    TableView.Add(account);

                    // Statistical accounts appear in TableView but not in AuditView.
                    if (!Account.IsStatisticalAccount(account.Id))
                    {
                        AuditView.Add(account);
                    }

                    HashTable.Add(account.Id, account);

                    // Id is overwritten for each CollectiveAccount_of child, so after the loop it
                    // holds the Id of the last such account in the file.
                    foreach (XPathNavigator xcCollectiveAccount in xcAccount.Select("CollectiveAccount_of/."))
                    {
                        Id = account.Id;
                        // Only version 1 card lists are read. A missing Version attribute makes
                        // Int32.Parse throw, which lands in the catch below.
                        if (Int32.Parse(xcCollectiveAccount.GetAttribute("Version", "")) == 1)
                        {
                            foreach (XPathNavigator xcDebitCard in xcCollectiveAccount.Select("DebitCard/."))
                            {
                                // Brand is split on commas with empty parts dropped, so an empty
                                // attribute gives an empty array. Id and Link must be numeric or
                                // UInt64.Parse throws.
                                DebitCard card = new DebitCard
                                {
                                    Reference = account.Id,
                                    Brand = xcDebitCard.GetAttribute("Brand", "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries),

                                    Id = UInt64.Parse(xcDebitCard.GetAttribute("Id", "")),
                                    Code = xcDebitCard.GetAttribute("Code", ""),
                                    Name = xcDebitCard.GetAttribute("Name", ""),
                                    Link = UInt64.Parse(xcDebitCard.GetAttribute("Link", "")),
                                };

                                // Split never returns null, so this is true exactly when at least
                                // one brand name was given.
                                if (card.Brand?.Any() ?? false)
                                {
                                    foreach (string Brand in card.Brand)
                                    {
                                        // Keys are lowercased and trimmed, so " Visa" becomes
                                        // "visa". A brand that is already a key, from this card or
                                        // another, makes Add throw.
                                        CardTable.Add(Brand.ToLower().Trim(), card);
                                    }

                                    // Each branded card also gets its own Account under the card
                                    // Id. It takes the card's code and name, reuses the parent's
                                    // status, export and tax fields, and has no annotation.
                                    HashTable.Add(card.Id, new Account(card.Id, card.Code, card.Name, Status0, XchgDCL, XchgInternal, XchgVat,
                                        null, null,
                                        CodeST, NameST, CodeRS, NameRS, CodeZT, NameZT,
                                        CodeIDST, NameIDST, CodeIDRS, NameIDRS, CodeIDZT, NameIDZT, null));
                                }
                                else
                                {
                                    // A card without brands is keyed by its numeric Id as text, so
                                    // it cannot be found by brand.
                                    CardTable.Add(card.Id.ToString(), card);
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The dialog is shown only when the process name contains winkasso, in any
                    // letter case; its title key depends on whether the country is Germany. The
                    // message is logged in every case.
                    if(Process.GetCurrentProcess().ProcessName.ToLower().Contains("winkasso"))
                    { 
                        if (Environment.Country.Germany == Environment.GetCountryCode())
                            MessageBox.Show(
                                $"{exc.Message} Name: {Code0} {Name0} (Id={Id0})",
                                Translator.GetString("GoBD_Data"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                        if (Environment.Country.Germany != Environment.GetCountryCode())
                            MessageBox.Show(
                                $"{exc.Message} Name: {Code0} {Name0} (Id={Id0})",
                                Translator.GetString("RkSv_Data"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                    }

                    Environment.EventLog.Information($"{exc.Message} Name: {Code0} {Name0} (Id={Id0})");
                    Environment.Mailslot.Debug("LoadFromFile");
                }
            }

            // Runs once after all accounts are read, checking cards against the last collective
            // account found.
            if (!FindDebitCardTableStatus(Id))
            {
                if (Process.GetCurrentProcess().ProcessName.ToLower().Contains("winkasso"))
                {
                    MessageBox.Show(Translator.GetString("InvalidDebitCardTable"),
                                    Translator.GetString("ChartOfAccounts"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                }

                Environment.EventLog.Information(Translator.GetString("InvalidDebitCardTable"));
            }

            // Only runs when the caller asks for diagnosis.
            if (bDiagnosis)
            {
                WritoToDebugListener();
            }
        }

        /// <summary>
        /// Returns false when the card table is inconsistent with HashTable. Every card Link must
        /// be in HashTable, be an activated payment mode, and match the card's Code and Name. Also,
        /// every activated, non-individual debit card account in HashTable must be some card's
        /// Link, except KeyDebitCard. It returns true at once when there are no cards or
        /// KeyDebitCard is 0.
        /// </summary>
        public bool FindDebitCardTableStatus(ulong KeyDebitCard)
        {
            bool status = true;

            // ToArray never returns null, so the null check only guards Any; an empty card table
            // skips every check below.
            ulong[] Links = CardTable.Select(i => i.Value.Link).ToArray();
            if ((Links?.Any() ?? false) && KeyDebitCard != 0)
            {
                foreach (KeyValuePair<string, DebitCard> pair in CardTable)
                {
                    // The first failing card ends the scan with false; later cards are not
                    // checked.
                    if (!HashTable.ContainsKey(pair.Value.Link))
                        status = false;
                    else if (!Account.IsActivatedPaymentMode(pair.Value.Link))
                    { 
                        status = false;
                    }
                    else
                    { 
                        // The new Account is replaced by TryGetValue, which finds the entry
                        // because ContainsKey was true just above.
                        Account account = new Account();
                        HashTable.TryGetValue(pair.Value.Link, out account);

                        // Both code and name must match exactly, letter case included.
                        if (account.Code != pair.Value.Code)
                            status = false;
                        if (account.Name != pair.Value.Name)
                            status = false;
                    }

                    if (!status)
                        return status;
                }

                // Unlinked debit card accounts count only when they are activated and not
                // individual; KeyDebitCard is exempt even if no card links to it.
                foreach (KeyValuePair<ulong, Account> Item in HashTable)
                {
                    if (Account.IsDebitCard(Item.Key) && !Account.IsIndividualDebitCard(Item.Key) && !Links.Any(i => i == Item.Key) && Item.Key != KeyDebitCard && Account.IsActivatedPaymentMode(Item.Key))
                    {
                        status = false;
                    }

                    if (!status)
                        return false;
                }
            }

            return status;
        }

        public void WritoToDebugListener()
        {
            foreach (KeyValuePair<ulong, Account> Item in HashTable)
            {
            }
        }

        /// <summary>
        /// Gives every account in AuditView a Ref array built from ChartOfAccounts.AuditFinancial;
        /// it reads AuditView as LoadFromXml left it, so it must run after a load.
        /// </summary>
        public void LinkToAuditAccounts()
        {
            foreach (Account AuditAccount in AuditView)
            {
                AuditAccount.Ref = ChartOfAccounts.AuditFinancial.ToArray();
            }
        }
    }
}
