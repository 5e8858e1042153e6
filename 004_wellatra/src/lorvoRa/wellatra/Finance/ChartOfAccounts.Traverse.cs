/*
 * Finds the parent account code that a given code rolls up into for a chosen collection kind,
 * using a single private method that reads no instance state. The code is reduced to its debit
 * form, and the class of the original code then picks a block: current asset, current liability
 * (which also holds the equity limits), revenue or expense. Inside a block, predicates and
 * ascending limits are tested in order and the first match returns, so each limit only sees values
 * that every earlier test let past. Asset and liability parents keep the child's side through
 * Account.CreateDebit or Account.CreateCredit, while tax and kind breakdowns subtract fixed
 * offsets and pass the result to one of the Map*Kind helpers. Unmatched expense codes and
 * unmatched Sale or Map revenue requests give 0, and a code that no block places comes back
 * unchanged.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using lorvoRa.wellatra.Finance;

namespace lorvoRa.wellatra.Finance
{
    public partial class ChartOfAccounts
    {


        #region 内部処理

        /// <summary>
        /// 勘定科目コードから、集計区分に応じた上位（集計先）の勘定科目コードを求める
        /// </summary>
        private ulong Traverse(ulong ulCode, Account.CollectiveKind AccType)
        {

            // ulMain holds the debit form of the code from Account.CreateDebit, and every limit
            // and shape test below compares against it, so one set of limits serves both sides.
            // ulCode is kept unchanged for the class tests, for Account.IsDebit when choosing the
            // side of the parent, and as the first argument to the Map*Kind helpers.
            ulong ulMain = Account.CreateDebit(ulCode);

            // Class tests run on the original ulCode. When no test inside a class block returns,
            // control leaves that block and reaches the next class test. If none of the later
            // blocks returns either, ulCode itself is returned at the end.
            if (Account.IsCurrentAsset(ulCode))
            {
                //--------------------------------------------------

                if (Account.IsInputTaxAccount(ulMain) && AccType == Account.CollectiveKind.Tax)
                {

                    // Only input tax accounts under the Tax kind take this path. For any other
                    // kind, or for a code without the input tax shape, the entry is placed by the
                    // asset ranges below instead.
                    if (Account.IsLocked(ulMain))
                    {
                        ulMain = ulMain;
                    }

                    // The rate tests are separate ifs, not an else chain, so each later test sees
                    // the value left by earlier subtractions. For example, when IsStandardRated
                    // holds, ulMain drops by 10, and IsReduced is then asked about that smaller
                    // number rather than the original code. Reordering these tests changes which
                    // offsets are removed.
                    if (Account.IsStandardRated(ulMain))
                    {
                        ulMain -= 10;
                    }

                    if (Account.IsReduced(ulMain))
                    {
                        ulMain -= 20;
                    }

                    if (Account.IsZeroRated(ulMain))
                    {
                        ulMain -= 30;
                    }

                    // MapVatKind receives the original code, which still carries the side, and the
                    // rate-stripped value as both of its other arguments.
                    return MapVatKind(ulCode, ulMain, ulMain);
                }

                //--------------------------------------------------

                if (ulMain <= 110000000)
                {
                    // Codes whose debit form is at most 110000000 roll up to 100000000. The parent
                    // is built on the same side as ulCode: a credit-side child gives
                    // CreateCredit(100000000) and a debit-side child gives CreateDebit(100000000).
                    // The same two-way pattern repeats for every range in the asset and liability
                    // blocks.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(100000000);
                    }

                    return Account.CreateDebit(100000000);
                }
                //--------------------------------------------------

                if (Account.IsCollectiveCoverage(ulMain))
                {
                    // The zero and non-zero GetIndexOfNHS tests cover every result, so once
                    // IsCollectiveCoverage holds, this block returns as long as both calls give
                    // the same index. Index 0 rolls up to 110000000 and any other index rolls up
                    // to 110000004.
                    if (Account.GetIndexOfNHS(ulMain) == 0)
                    {
                        if (!Account.IsDebit(ulCode))
                        {
                            return Account.CreateCredit(110000000);
                        }

                        return Account.CreateDebit(110000000);
                    }
                    if (Account.GetIndexOfNHS(ulMain) != 0)
                    {
                        if (!Account.IsDebit(ulCode))
                        {
                            return Account.CreateCredit(110000004);
                        }

                        return Account.CreateDebit(110000004);
                    }
                }

                if (Account.IsNHS1(ulMain))
                {
                    // For IsNHS1, index 0 rolls up to 110000004 and a non-zero index rolls up to
                    // 110060004. The three NHS predicates after it use the same split with their
                    // own non-zero parents.
                    if (Account.GetIndexOfNHS(ulMain) == 0)
                    {
                        if (!Account.IsDebit(ulCode))
                        {
                            return Account.CreateCredit(110000004);
                        }

                        return Account.CreateDebit(110000004);
                    }
                    if (Account.GetIndexOfNHS(ulMain) != 0)
                    {
                        if (!Account.IsDebit(ulCode))
                        {
                            return Account.CreateCredit(110060004);
                        }

                        return Account.CreateDebit(110060004);
                    }
                }

                if (Account.IsNHS2(ulMain))
                {
                    // For IsNHS2, a non-zero index goes to 110070004, while index 0 shares
                    // 110000004 with the other NHS groups.
                    if (Account.GetIndexOfNHS(ulMain) == 0)
                    {
                        if (!Account.IsDebit(ulCode))
                        {
                            return Account.CreateCredit(110000004);
                        }

                        return Account.CreateDebit(110000004);
                    }
                    if (Account.GetIndexOfNHS(ulMain) != 0)
                    {
                        if (!Account.IsDebit(ulCode))
                        {
                            return Account.CreateCredit(110070004);
                        }

                        return Account.CreateDebit(110070004);
                    }
                }

                if (Account.IsNHSOptics(ulMain))
                {
                    // For IsNHSOptics, a non-zero index goes to 110080004.
                    if (Account.GetIndexOfNHS(ulMain) == 0)
                    {
                        if (!Account.IsDebit(ulCode))
                        {
                            return Account.CreateCredit(110000004);
                        }

                        return Account.CreateDebit(110000004);
                    }
                    if (Account.GetIndexOfNHS(ulMain) != 0)
                    {
                        if (!Account.IsDebit(ulCode))
                        {
                            return Account.CreateCredit(110080004);
                        }

                        return Account.CreateDebit(110080004);
                    }
                }

                if (Account.IsNHSAcoustics(ulMain))
                {
                    // For IsNHSAcoustics, a non-zero index goes to 110090004.
                    if (Account.GetIndexOfNHS(ulMain) == 0)
                    {
                        if (!Account.IsDebit(ulCode))
                        {
                            return Account.CreateCredit(110000004);
                        }

                        return Account.CreateDebit(110000004);
                    }
                    if (Account.GetIndexOfNHS(ulMain) != 0)
                    {
                        if (!Account.IsDebit(ulCode))
                        {
                            return Account.CreateCredit(110090004);
                        }

                        return Account.CreateDebit(110090004);
                    }
                }

                if (ulMain <= 111000000)
                {
                    // Every earlier range has already returned, so this test only catches debit
                    // forms from 110000001 to 111000000 that no NHS predicate above claimed. They
                    // go to 100000000, not to 110000000.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(100000000);
                    }

                    return Account.CreateDebit(100000000);
                }
                if (ulMain <= 111100000)
                {
                    // Example: a debit form of 111050000 fails the 111000000 limit and passes this
                    // one, so it rolls up to 111000000 on the side of ulCode. The next two ranges,
                    // up to 111200000 and up to 111900000, go to the same parent.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(111000000);
                    }

                    return Account.CreateDebit(111000000);
                }
                if (ulMain <= 111200000)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(111000000);
                    }

                    return Account.CreateDebit(111000000);
                }
                if (ulMain <= 111900000)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(111000000);
                    }

                    return Account.CreateDebit(111000000);
                }
                //--------------------------------------------------

                if (ulMain <= 111900010)
                {
                    // Values from 111900001 to 111900010 roll up one step to 111900000 rather than
                    // to 111000000. The 111900000 limit above must therefore stay before this one.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(111900000);
                    }

                    return Account.CreateDebit(111900000);
                }
                //--------------------------------------------------

                if (ulMain <= 112000002)
                {
                    // This range and the next one, up to 113000002, both go to 110000000. Values
                    // from 113000003 to 113010002 then roll up to 113000002.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(110000000);
                    }

                    return Account.CreateDebit(110000000);
                }
                if (ulMain <= 113000002)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(110000000);
                    }

                    return Account.CreateDebit(110000000);
                }
                //--------------------------------------------------

                if (ulMain <= 113010002)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(113000002);
                    }

                    return Account.CreateDebit(113000002);
                }
                //--------------------------------------------------

                if (ulMain <= 118000000)
                {
                    // Everything above 113010002 and up to 118000000 goes to 110000000.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(110000000);
                    }

                    return Account.CreateDebit(110000000);
                }
                //--------------------------------------------------

                if (Account.IsTaxReceivable(ulMain))
                {
                    // The receivable tax breakdown applies only for
                    // default(Account.CollectiveKind), Type, Sale or Gcd. With any other kind, a
                    // tax receivable falls past this block to the ranges that follow. The kind
                    // offsets 2, 4, 6 and 8 are removed in sequence, each test seeing the value
                    // left by the one before, and MapReceivableKind gets the original code plus
                    // the stripped value.
                    if (AccType == default(Account.CollectiveKind) || AccType == Account.CollectiveKind.Type || AccType == Account.CollectiveKind.Sale || AccType == Account.CollectiveKind.Gcd)
                    {
                        if (Account.IsCollective(ulMain))
                        {
                            ulMain = ulMain;
                        }

                        if (Account.IsTrading(ulMain))
                        {
                            ulMain -= 2;
                        }

                        if (Account.IsInsurance(ulMain))
                        {
                            ulMain -= 4;
                        }

                        if (Account.IsDiscount(ulMain))
                        {
                            ulMain -= 6;
                        }

                        if (Account.IsSalesItem(ulMain))
                        {
                            ulMain -= 8;
                        }

                        return MapReceivableKind(ulCode, ulMain, ulMain);
                    }
                }
                //--------------------------------------------------

                if (ulMain <= 119000002)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        // From here the receivable limits come in pairs ending in 2 and 4. The
                        // first pair, up to 119000002 and up to 119000004, goes to 110000000.
                        // Later limits ending in 2 roll up to 119000002 and those ending in 4 roll
                        // up to 119000004.
                        return Account.CreateCredit(110000000);
                    }

                    return Account.CreateDebit(110000000);
                }
                //--------------------------------------------------

                if (ulMain <= 119000004)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(110000000);
                    }

                    return Account.CreateDebit(110000000);
                }
                //--------------------------------------------------

                if (ulMain <= 119100002)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        // Example: 119100001 is above 119000004, so it reaches this test, passes
                        // it, and rolls up to 119000002. 119100003 fails this test and is caught
                        // by the next one, rolling up to 119000004.
                        return Account.CreateCredit(119000002);
                    }

                    return Account.CreateDebit(119000002);
                }
                //--------------------------------------------------

                if (ulMain <= 119100004)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(119000004);
                    }

                    return Account.CreateDebit(119000004);
                }
                //--------------------------------------------------

                if (Account.IsReceivableInscovInflow(ulMain))
                {
                    // The inflow predicate is tested only after the 119100004 limit, so it can
                    // only claim values above that. It sends them to 119100004 itself rather than
                    // to 119000004.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(119100004);
                    }

                    return Account.CreateDebit(119100004);
                }
                //--------------------------------------------------

                if (ulMain <= 119200002)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        // The 119200002 and 119200004 limits follow the same pair pattern as the
                        // 119100000 ones.
                        return Account.CreateCredit(119000002);
                    }

                    return Account.CreateDebit(119000002);
                }
                //--------------------------------------------------

                if (ulMain <= 119200004)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(119000004);
                    }

                    return Account.CreateDebit(119000004);
                }
                //--------------------------------------------------

                if (Account.IsReceivableInscovOutflow(ulMain))
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        // Likewise, outflow entries above 119200004 roll up to 119200004.
                        return Account.CreateCredit(119200004);
                    }

                    return Account.CreateDebit(119200004);
                }
                //--------------------------------------------------

                if (ulMain <= 119900002)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        // The last pair, up to 119900002 and up to 119900004, again goes to
                        // 119000002 and 119000004.
                        return Account.CreateCredit(119000002);
                    }

                    return Account.CreateDebit(119000002);
                }
                //--------------------------------------------------

                if (ulMain <= 119900004)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(119000004);
                    }

                    return Account.CreateDebit(119000004);
                }
                //--------------------------------------------------

                if (ulMain <= 130000000)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        // Values above 119900004 and up to 130000000 return to 100000000.
                        return Account.CreateCredit(100000000);
                    }

                    return Account.CreateDebit(100000000);
                }
                //--------------------------------------------------

                if (Account.IsBetween(ulMain, 130000000, 140000002))
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        // IsBetween sends values past 130000000 and up to 140000002 to 130000000.
                        // The next limit only catches what IsBetween leaves out up to 140000002,
                        // and sends it to 100000000.
                        return Account.CreateCredit(130000000);
                    }

                    return Account.CreateDebit(130000000);
                }

                //--------------------------------------------------

                if (ulMain <= 140000002)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(100000000);
                    }

                    return Account.CreateDebit(100000000);
                }

                //--------------------------------------------------

                if (ulMain <= 150000000)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        // Values up to 150000000 go to 100000000. Values from 150000001 to
                        // 150000002, and from 150000003 to 150000004, both roll up to 150000000.
                        return Account.CreateCredit(100000000);
                    }

                    return Account.CreateDebit(100000000);
                }

                //--------------------------------------------------

                if (ulMain <= 150000002)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000000);
                    }

                    return Account.CreateDebit(150000000);
                }

                if (ulMain <= 150000004)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000000);
                    }

                    return Account.CreateDebit(150000000);
                }

                if (AccType == Account.CollectiveKind.Tax)
                {
                    // Each named kind here returns Account.NormalizeCashAccount(ulMain) with no
                    // side taken from ulCode. The payment-method tests and ranges below therefore
                    // run only when AccType is none of Tax, Type, Sale, Gcd or Map.
                    return Account.NormalizeCashAccount(ulMain);
                }

                if (AccType == Account.CollectiveKind.Type)
                {
                    return Account.NormalizeCashAccount(ulMain);
                }

                if (AccType == Account.CollectiveKind.Sale)
                {
                    return Account.NormalizeCashAccount(ulMain);
                }

                if (AccType == Account.CollectiveKind.Gcd)
                {
                    return Account.NormalizeCashAccount(ulMain);
                }

                if (AccType == Account.CollectiveKind.Map)
                {
                    return Account.NormalizeCashAccount(ulMain);
                }

                //--------------------------------------------------

                if (Account.IsTrading(ulMain) && Account.IsMoney(ulMain))
                {
                    // Each payment-method pair sends trading entries to 150000002 and insurance
                    // entries to 150000004, on the side of ulCode. Trading is tested first in
                    // every pair, so an entry that satisfies both predicates goes to 150000002.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000002);
                    }

                    return Account.CreateDebit(150000002);
                }

                if (Account.IsInsurance(ulMain) && Account.IsMoney(ulMain))
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000004);
                    }

                    return Account.CreateDebit(150000004);
                }

                if (Account.IsTrading(ulMain) && Account.IsDebitCard(ulMain))
                {
                    // Debit card entries use the same trading and insurance split as money.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000002);
                    }

                    return Account.CreateDebit(150000002);
                }

                if (Account.IsInsurance(ulMain) && Account.IsDebitCard(ulMain))
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000004);
                    }

                    return Account.CreateDebit(150000004);
                }

                if (Account.IsTrading(ulMain) && Account.IsCheque(ulMain))
                {
                    // Cheque entries follow the same split.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000002);
                    }

                    return Account.CreateDebit(150000002);
                }

                if (Account.IsInsurance(ulMain) && Account.IsCheque(ulMain))
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000004);
                    }

                    return Account.CreateDebit(150000004);
                }


                if (Account.IsTrading(ulMain) && Account.IsDirectDebit(ulMain))
                {
                    // Direct debit entries follow the same split.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000002);
                    }

                    return Account.CreateDebit(150000002);
                }
                if (Account.IsInsurance(ulMain) && Account.IsDirectDebit(ulMain))
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000004);
                    }

                    return Account.CreateDebit(150000004);
                }

                if (Account.IsTrading(ulMain) && Account.IsBankTransfer(ulMain))
                {
                    // Bank transfer entries follow the same split.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000002);
                    }

                    return Account.CreateDebit(150000002);
                }

                if (Account.IsInsurance(ulMain) && Account.IsBankTransfer(ulMain))
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000004);
                    }

                    return Account.CreateDebit(150000004);
                }

                if (Account.IsTrading(ulMain) && Account.IsInvoice(ulMain))
                {
                    // Invoice entries follow the same split and are the last payment method
                    // tested.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000002);
                    }

                    return Account.CreateDebit(150000002);
                }

                if (Account.IsInsurance(ulMain) && Account.IsInvoice(ulMain))
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000004);
                    }

                    return Account.CreateDebit(150000004);
                }

                if (ulMain <= 150900004)
                {
                    // Entries that no payment predicate claimed fall back to ranges. Up to
                    // 150900004 goes to 150000004, and from 150900005 to 152900002 goes to
                    // 150000002. Above 152900002, the asset block ends without a return.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000004);
                    }

                    return Account.CreateDebit(150000004);
                }

                if (ulMain <= 151900002)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000002);
                    }

                    return Account.CreateDebit(150000002);
                }

                if (ulMain <= 152900002)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(150000002);
                    }

                    return Account.CreateDebit(150000002);
                }

            }
            //--------------------------------------------------

            if (Account.IsCurrentLiability(ulCode))
            {
                if (Account.IsOutputTaxAccount(ulMain))
                {
                    // Output tax accounts are handled per AccType. A kind with no case here leaves
                    // the switch without returning, and the code is then placed by the liability
                    // ranges below.
                    switch (AccType)
                    {
                        case Account.CollectiveKind.Tax:
                            {
                                // Under Tax, only the rate offsets 10, 20 and 30 are removed,
                                // tested in sequence on the running value, before MapVatKind.
                                if (Account.IsLocked(ulMain))
                                {
                                    ulMain = ulMain;
                                }

                                if (Account.IsStandardRated(ulMain))
                                {
                                    ulMain -= 10;
                                }

                                if (Account.IsReduced(ulMain))
                                {
                                    ulMain -= 20;
                                }

                                if (Account.IsZeroRated(ulMain))
                                {
                                    ulMain -= 30;
                                }

                                return MapVatKind(ulCode, ulMain, ulMain);
                            }
                        case Account.CollectiveKind.Type:
                            {
                                // Under Type, base, NHS1 and NHS2 output tax shapes are converted
                                // with CreateTaxBaseAccount. The three tests are separate ifs, so
                                // each one is asked about the value the previous conversion
                                // produced. No rate offset is subtracted in this case.
                                if (Account.IsOutputTaxBaseAccount(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                if (Account.IsOutputTaxNHS1Account(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                if (Account.IsOutputTaxNHS2Account(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                return MapVatKind(ulCode, ulMain, ulMain);
                            }
                        case Account.CollectiveKind.Sale:
                            {
                                // Sale makes the same three conversions as Type and subtracts no
                                // rate offset either.
                                if (Account.IsOutputTaxBaseAccount(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                if (Account.IsOutputTaxNHS1Account(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                if (Account.IsOutputTaxNHS2Account(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                return MapVatKind(ulCode, ulMain, ulMain);
                            }
                        case Account.CollectiveKind.Gcd:
                            {
                                // Gcd first converts to the base account, as Type does, and then
                                // strips the rate offsets, as Tax does. MapVatKind therefore
                                // receives a value with both adjustments, and the rate tests see
                                // the converted value.
                                if (Account.IsOutputTaxBaseAccount(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                if (Account.IsOutputTaxNHS1Account(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                if (Account.IsOutputTaxNHS2Account(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                if (Account.IsLocked(ulMain))
                                {
                                    ulMain = ulMain;
                                }

                                if (Account.IsStandardRated(ulMain))
                                {
                                    ulMain -= 10;
                                }

                                if (Account.IsReduced(ulMain))
                                {
                                    ulMain -= 20;
                                }

                                if (Account.IsZeroRated(ulMain))
                                {
                                    ulMain -= 30;
                                }

                                return MapVatKind(ulCode, ulMain, ulMain);
                            }
                        case Account.CollectiveKind.Map:
                            {
                                // Map repeats the Gcd steps in the same order: base conversion
                                // first, then rate stripping.
                                if (Account.IsOutputTaxBaseAccount(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                if (Account.IsOutputTaxNHS1Account(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                if (Account.IsOutputTaxNHS2Account(ulMain))
                                {
                                    ulMain = Account.CreateTaxBaseAccount(ulMain);
                                }

                                if (Account.IsLocked(ulMain))
                                {
                                    ulMain = ulMain;
                                }

                                if (Account.IsStandardRated(ulMain))
                                {
                                    ulMain -= 10;
                                }

                                if (Account.IsReduced(ulMain))
                                {
                                    ulMain -= 20;
                                }

                                if (Account.IsZeroRated(ulMain))
                                {
                                    ulMain -= 30;
                                }

                                return MapVatKind(ulCode, ulMain, ulMain);
                            }
                    }
                }

                if (ulMain <= 210000000)
                {
                    // Liability ranges: up to 210000000 goes to 200000000, and up to 211000000 or
                    // up to 212000000 goes to 210000000. Values above 212000000 and up to
                    // 212990000 go to 212000002.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(200000000);
                    }

                    return Account.CreateDebit(200000000);
                }

                if (ulMain <= 211000000)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(210000000);
                    }

                    return Account.CreateDebit(210000000);
                }

                if (ulMain <= 212000000)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(210000000);
                    }

                    return Account.CreateDebit(210000000);
                }

                if (ulMain <= 212990000)
                {
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(212000002);
                    }

                    return Account.CreateDebit(212000002);
                }

                if (Account.IsTaxPayable(ulMain))
                {
                    if (AccType == default(Account.CollectiveKind) || AccType == Account.CollectiveKind.Type || AccType == Account.CollectiveKind.Sale || AccType == Account.CollectiveKind.Gcd)
                    {
                        // The payable tax breakdown mirrors the receivable one. Only
                        // default(Account.CollectiveKind), Type, Sale or Gcd strip the offsets 2,
                        // 4, 6 and 8 in sequence and call MapPayableKind. Other kinds continue to
                        // the 218000000 range.
                        if (Account.IsCollective(ulMain))
                        {
                            ulMain = ulMain;
                        }
                        if (Account.IsTrading(ulMain))
                        {
                            ulMain -= 2;
                        }
                        if (Account.IsInsurance(ulMain))
                        {
                            ulMain -= 4;
                        }
                        if (Account.IsDiscount(ulMain))
                        {
                            ulMain -= 6;
                        }
                        if (Account.IsSalesItem(ulMain))
                        {
                            ulMain -= 8;
                        }

                        return MapPayableKind(ulCode, ulMain, ulMain);
                    }
                }

                if (ulMain <= 218000000)
                {
                    // Values above 212990000 and up to 218000000 go to 210000000, unless
                    // IsTaxPayable already took them above.
                    if (!Account.IsDebit(ulCode))
                    {
                        return Account.CreateCredit(210000000);
                    }

                    return Account.CreateDebit(210000000);
                }

                if (Account.IsEquity(ulMain))
                {
                    // Equity entries are tested inside the liability block and always get their
                    // parent from CreateDebit, whatever the side of ulCode. Example: 500100015
                    // fails the 500000000, 500100000 and 500100010 limits and passes 500100020, so
                    // it rolls up to 500100000. An equity entry above 500200020 leaves with no
                    // return.
                    if (ulMain <= 500000000)
                    {
                        return Account.CreateDebit(500000000);
                    }

                    if (ulMain <= 500100000)
                    {
                        return Account.CreateDebit(500000000);
                    }

                    if (ulMain <= 500100010)
                    {
                        return Account.CreateDebit(500100000);
                    }

                    if (ulMain <= 500100020)
                    {
                        return Account.CreateDebit(500100000);
                    }

                    if (ulMain <= 500200000)
                    {
                        return Account.CreateDebit(500000000);
                    }

                    if (ulMain <= 500200010)
                    {
                        return Account.CreateDebit(500200000);
                    }

                    if (ulMain <= 500200020)
                    {
                        return Account.CreateDebit(500200000);
                    }
                }
            }
            //--------------------------------------------------

            if (Account.IsRevenue(ulCode))
            {
                //SaleItem
                ulong ulCodeProduct = 0;

                // ulCodeProduct starts at 0 and changes only for merchandise entries further down.
                // Under Tax, revenue strips the rate offsets 10, 20 and 30 in sequence and passes
                // the result to MapRevenueKind as both the adjusted and the target value.
                if (AccType == Account.CollectiveKind.Tax)
                {

                    if (Account.IsLocked(ulMain))
                    {
                        ulMain = ulMain;
                    }

                    if (Account.IsStandardRated(ulMain))
                    {
                        ulMain -= 10;
                    }

                    if (Account.IsReduced(ulMain))
                    {
                        ulMain -= 20;
                    }

                    if (Account.IsZeroRated(ulMain))
                    {
                        ulMain -= 30;
                    }

                    return MapRevenueKind(ulCode, ulMain, ulMain);
                }

                if (AccType == Account.CollectiveKind.Type)
                {
                    // Under Type, only the kind offsets are stripped: 2 for trading, 4 for
                    // insurance, 6 for discount and 8 for sales item. Each test sees the result of
                    // the previous one.
                    if (Account.IsCollective(ulMain))
                    {
                        ulMain = ulMain;
                    }

                    if (Account.IsTrading(ulMain))
                    {
                        ulMain -= 2;
                    }

                    if (Account.IsInsurance(ulMain))
                    {
                        ulMain -= 4;
                    }

                    if (Account.IsDiscount(ulMain))
                    {
                        ulMain -= 6;
                    }

                    if (Account.IsSalesItem(ulMain))
                    {
                        ulMain -= 8;
                    }

                    return MapRevenueKind(ulCode, ulMain, ulMain);
                }

                if (AccType == Account.CollectiveKind.Sale)
                {
                    // Under Sale, a sales-item code is rebuilt from trading or discount entries.
                    // Both predicates in each condition are asked about the unchanged ulMain,
                    // because the subtractions happen only after a match. Example for trading at
                    // standard rate: ulMain loses 2 for the kind and 10 for the rate, then
                    // CreateSalesItem and CreateStandardRated are applied, and MapRevenueKind gets
                    // that rebuilt value.
                    if (Account.IsTrading(ulMain) && Account.IsLocked(ulMain))
                    {
                        //売上
                        ulMain -= 2;

                        //課非
                        ulMain = ulMain;

                        //商品価格
                        ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    if (Account.IsTrading(ulMain) && Account.IsStandardRated(ulMain))
                    {
                        //売上
                        ulMain -= 2;

                        //課非
                        ulMain -= 10;

                        //商品価格
                        ulMain = Account.CreateStandardRated(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    // Reduced rate takes off 20 and rebuilds with CreateReduced. Zero rate, next,
                    // takes off 30 and rebuilds with CreateZeroRated.
                    if (Account.IsTrading(ulMain) && Account.IsReduced(ulMain))
                    {
                        //売上
                        ulMain -= 2;

                        //課非
                        ulMain -= 20;

                        //商品価格
                        ulMain = Account.CreateReduced(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    if (Account.IsTrading(ulMain) && Account.IsZeroRated(ulMain))
                    {
                        //売上
                        ulMain -= 2;

                        //課非
                        ulMain -= 30;

                        //商品価格
                        ulMain = Account.CreateZeroRated(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);

                    }

                    // Discount entries follow the same pattern with a kind offset of 6 instead of
                    // 2. They are reached only when no trading test matched.
                    if (Account.IsDiscount(ulMain) && Account.IsLocked(ulMain))
                    {
                        //売上
                        ulMain -= 6;

                        //課非
                        ulMain = ulMain;

                        //割引料
                        ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    if (Account.IsDiscount(ulMain) && Account.IsStandardRated(ulMain))
                    {
                        //売上
                        ulMain -= 6;

                        //課非
                        ulMain -= 10;

                        //割引料
                        ulMain = Account.CreateStandardRated(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    if (Account.IsDiscount(ulMain) && Account.IsReduced(ulMain))
                    {
                        //売上
                        ulMain -= 6;

                        //課非
                        ulMain -= 20;

                        //割引料
                        ulMain = Account.CreateReduced(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);

                    }

                    if (Account.IsDiscount(ulMain) && Account.IsZeroRated(ulMain))
                    {
                        //売上
                        ulMain -= 6;

                        //課非
                        ulMain -= 30;

                        //割引料
                        ulMain = Account.CreateZeroRated(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    // Under Sale, a revenue entry that is neither trading nor discount with one of
                    // the four rate flags returns 0 rather than ulCode.
                    return 0;
                }
                if (AccType == Account.CollectiveKind.Gcd)
                {
                    // Gcd strips the rate offsets first and then the kind offsets, so the kind
                    // tests see the rate-free value. Type skips the rate step, and Tax skips the
                    // kind step.
                    if (Account.IsLocked(ulMain))
                    {
                        ulMain = ulMain;
                    }

                    if (Account.IsStandardRated(ulMain))
                    {
                        ulMain -= 10;
                    }

                    if (Account.IsReduced(ulMain))
                    {
                        ulMain -= 20;
                    }

                    if (Account.IsZeroRated(ulMain))
                    {
                        ulMain -= 30;
                    }

                    if (Account.IsCollective(ulMain))
                    {
                        ulMain = ulMain;
                    }

                    if (Account.IsTrading(ulMain))
                    {
                        ulMain -= 2;
                    }

                    if (Account.IsInsurance(ulMain))
                    {
                        ulMain -= 4;
                    }

                    if (Account.IsDiscount(ulMain))
                    {
                        ulMain -= 6;
                    }

                    if (Account.IsSalesItem(ulMain))
                    {
                        ulMain -= 8;
                    }

                    return MapRevenueKind(ulCode, ulMain, ulMain);
                }

                if (AccType == Account.CollectiveKind.Map)
                {
                    // Map follows the Sale pattern of subtracting the kind and rate offsets and
                    // rebuilding with CreateSalesItem. Here, every case wraps the result in
                    // CreateLocked, whichever rate test matched.
                    if (Account.IsTrading(ulMain) && Account.IsLocked(ulMain))
                    {
                        //売上
                        ulMain -= 2;

                        //課非
                        ulMain = ulMain;

                        //商品価格
                        ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    if (Account.IsTrading(ulMain) && Account.IsStandardRated(ulMain))
                    {
                        //売上
                        ulMain -= 2;

                        //課非
                        ulMain -= 10;

                        //商品価格
                        ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    if (Account.IsTrading(ulMain) && Account.IsReduced(ulMain))
                    {
                        //売上
                        ulMain -= 2;

                        //課非
                        ulMain -= 20;

                        //商品価格
                        ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);

                    }

                    if (Account.IsTrading(ulMain) && Account.IsZeroRated(ulMain))
                    {
                        //売上
                        ulMain -= 2;

                        //課非
                        ulMain -= 30;

                        //商品価格
                        ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    if (Account.IsDiscount(ulMain) && Account.IsLocked(ulMain))
                    {
                        //売上
                        ulMain -= 6;

                        //課非
                        ulMain = ulMain;

                        //割引料
                        ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    if (Account.IsDiscount(ulMain) && Account.IsStandardRated(ulMain))
                    {
                        //売上
                        ulMain -= 6;

                        //課非
                        ulMain -= 10;

                        //割引料
                        ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    if (Account.IsDiscount(ulMain) && Account.IsReduced(ulMain))
                    {
                        //売上
                        ulMain -= 6;

                        //課非
                        ulMain -= 20;

                        //割引料
                        ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);

                    }

                    if (Account.IsDiscount(ulMain) && Account.IsZeroRated(ulMain))
                    {
                        //売上
                        ulMain -= 6;

                        //課非
                        ulMain -= 30;

                        //割引料
                        ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                        return MapRevenueKind(ulCode, ulMain, ulMain);
                    }

                    // Under Map, a revenue entry that is neither trading nor discount with one of
                    // the rate flags also returns 0.
                    return 0;
                }

                //--------------------------------------------------

                //売上高
                if (Account.IsLessThanOrEqual(ulMain, 310000000))
                {
                    // For any other kind, the entry is placed by ascending limits compared with
                    // IsLessThanOrEqual. Unlike the branches above, the third argument to
                    // MapRevenueKind is a fixed parent code rather than the adjusted value. Up to
                    // 310000000, the parent is 300000000.
                    return MapRevenueKind(ulCode, ulMain, 300000000);
                }

                //商品売上一覧
                if (Account.IsLessThanOrEqual(ulMain, 311000000))
                {
                    return MapRevenueKind(ulCode, ulMain, 310000000);
                }

                //商品売上
                if (Account.IsLessThanOrEqual(ulMain, 311100000))
                {
                    return MapRevenueKind(ulCode, ulMain, 311000000);
                }

                //商品売上(輸入)
                if (Account.IsLessThanOrEqual(ulMain, 311110000))
                {
                    // Example: 311105000 fails the 311100000 limit and passes 311110000, so its
                    // parent is 311100000. The three limits after it send values from 311110001 to
                    // 311400000 back to 311000000.
                    return MapRevenueKind(ulCode, ulMain, 311100000);
                }

                if (Account.IsLessThanOrEqual(ulMain, 311200000))
                {
                    return MapRevenueKind(ulCode, ulMain, 311000000);
                }

                if (Account.IsLessThanOrEqual(ulMain, 311300000))
                {
                    return MapRevenueKind(ulCode, ulMain, 311000000);
                }

                if (Account.IsLessThanOrEqual(ulMain, 311400000))
                {
                    return MapRevenueKind(ulCode, ulMain, 311000000);
                }

                //--------------------------------------------------

                //材料売上一覧
                if (Account.IsLessThanOrEqual(ulMain, 312000000))
                {
                    // The material ranges mirror the merchandise ones. Up to 312000000 goes to
                    // 310000000, up to 312100000 to 312000000, up to 312199900 to 312100000, and
                    // up to 312200000 back to 312000000.
                    return MapRevenueKind(ulCode, ulMain, 310000000);
                }

                //材料売上
                if (Account.IsLessThanOrEqual(ulMain, 312100000))
                {
                    return MapRevenueKind(ulCode, ulMain, 312000000);
                }

                //材料売上(輸入)
                if (Account.IsLessThanOrEqual(ulMain, 312199900))
                {
                    return MapRevenueKind(ulCode, ulMain, 312100000);
                }

                //LW-P
                if (Account.IsLessThanOrEqual(ulMain, 312200000))
                {
                    return MapRevenueKind(ulCode, ulMain, 312000000);
                }

                //--------------------------------------------------

                //役務収入一覧
                if (Account.IsLessThanOrEqual(ulMain, 320000000))
                {
                    // Up to 320000000 goes to 300000000, and the next two ranges, up to 322000000,
                    // go to 320000000.
                    return MapRevenueKind(ulCode, ulMain, 300000000);
                }

                //技術料
                if (Account.IsLessThanOrEqual(ulMain, 321000000))
                {
                    return MapRevenueKind(ulCode, ulMain, 320000000);
                }

                //技工料
                if (Account.IsLessThanOrEqual(ulMain, 322000000))
                {
                    return MapRevenueKind(ulCode, ulMain, 320000000);
                }

                //--------------------------------------------------
                //NHS商品売上

                if (Account.IsLessThanOrEqual(ulMain, Account.CreateMerchandiseItem(0, 0)))
                {
                    // Anything above 322000000 and up to CreateMerchandiseItem(0, 0) rolls up to
                    // 300000000. This limit comes from Account rather than a literal, so its order
                    // against the later literal limits depends on what that call returns.
                    return MapRevenueKind(ulCode, ulMain, 300000000);
                }

                //--------------------------------------------------
                //商品

                if (Account.IsMerchandise(ulMain))
                {
                    // For a merchandise entry, ulCodeProduct becomes its item group from
                    // GetMerchandiseItemGroup. For any other entry it stays 0, so the range test
                    // that follows is built for group 0.
                    ulCodeProduct = Account.GetMerchandiseItemGroup(ulMain);
                    Account.GetMerchandiseModel(ulMain);
                }

                //商品売上
                if (Account.IsBetween(ulMain, Account.CreateMerchandiseItem(ulCodeProduct, 1), Account.CreateMerchandiseItem(ulCodeProduct, 99)))
                {
                    // Items 1 to 99 of a group roll up to item 0 of that same group, with bounds
                    // built by CreateMerchandiseItem. Account.IsBetween decides whether those
                    // bounds are inclusive.
                    return MapRevenueKind(ulCode, ulMain, Account.CreateMerchandiseItem(ulCodeProduct, 0));
                }

                //商品売上
                if (Account.IsBetween(ulMain, Account.CreateMerchandiseItem(0, 0), 340000000))
                {
                    // Remaining values from CreateMerchandiseItem(0, 0) up to 340000000 go to item
                    // 0 of group 0. What IsBetween leaves out up to 340000000, and then values up
                    // to 341000001, go to 300000000.
                    return MapRevenueKind(ulCode, ulMain, Account.CreateMerchandiseItem(0, 0));
                }

                //商品売上原価
                if (Account.IsLessThanOrEqual(ulMain, 340000000))
                {
                    return MapRevenueKind(ulCode, ulMain, 300000000);
                }

                //--------------------------------------------------

                //商品売上数量
                if (Account.IsLessThanOrEqual(ulMain, 341000001))
                {
                    return MapRevenueKind(ulCode, ulMain, 300000000);
                }

                //外部技工料
                if (Account.IsBetween(ulMain, Account.CreateMerchandiseItemGroup(0, 0), 360000000))
                {
                    // The span from CreateMerchandiseItemGroup(0, 0) to 360000000 rolls up to
                    // CreateMerchandiseItemGroup(0, 0). What remains up to 360000000, and then up
                    // to 380000001, goes to 300000000.
                    return MapRevenueKind(ulCode, ulMain, Account.CreateMerchandiseItemGroup(0, 0));
                }

                //外部技工料
                if (Account.IsLessThanOrEqual(ulMain, 360000000))
                {
                    return MapRevenueKind(ulCode, ulMain, 300000000);
                }

                //--------------------------------------------------

                //売上値引
                if (Account.IsLessThanOrEqual(ulMain, 380000001))
                {
                    return MapRevenueKind(ulCode, ulMain, 300000000);
                }

                //割引料
                if (Account.IsBetween(ulMain, Account.CreateDiscountMark(1), Account.CreateDiscountMark(999)))
                {
                    // Discount marks 1 to 999 built by CreateDiscountMark roll up to
                    // CreateDiscountMark(0), and values up to 390000001 then go to 300000000. A
                    // revenue entry past all these limits leaves the block without a return and
                    // comes back unchanged, unless IsExpense also holds for ulCode.
                    return MapRevenueKind(ulCode, ulMain, Account.CreateDiscountMark(0));
                }

                //売上原価
                if (Account.IsLessThanOrEqual(ulMain, 390000001))
                {
                    return MapRevenueKind(ulCode, ulMain, 300000000);
                }
            }

            if (Account.IsExpense(ulCode))
            {
                // Under Tax, an expense strips the rate offsets 10, 20 and 30 in sequence and
                // returns through MapExpenseKind.
                if (AccType == Account.CollectiveKind.Tax)
                {
                    if (Account.IsLocked(ulMain))
                    {
                        ulMain = ulMain;
                    }

                    if (Account.IsStandardRated(ulMain))
                    {
                        ulMain -= 10;
                    }

                    if (Account.IsReduced(ulMain))
                    {
                        ulMain -= 20;
                    }

                    if (Account.IsZeroRated(ulMain))
                    {
                        ulMain -= 30;
                    }

                    return MapExpenseKind(ulCode, ulMain, ulMain);
                }

                //販売費及び一般管理費
                if (ulMain <= Account.CreateOperatingExpense(99))
                {
                    // Entries up to CreateOperatingExpense(99) go to 400000000. Anything still
                    // below 402000000 goes to 401000000; this is a strict comparison, unlike the
                    // other limits.
                    return MapExpenseKind(ulCode, ulMain, 400000000);
                }

                //非営業収益
                if (ulMain < 402000000)
                {
                    return MapExpenseKind(ulCode, ulMain, 401000000);
                }

                //--------------------------------------------------

                ulong ulCodeProduct = 0;

                // The purchase branch is chosen by Account.IsPurchaseAccount on the original
                // ulCode. An expense code that is not a purchase account, or a purchase entry past
                // every limit, returns 0 at the end of the block.
                if (Account.IsPurchaseAccount(ulCode))
                {

                    //仕入高
                    if (AccType == Account.CollectiveKind.Tax)
                    {
                        if (Account.IsLocked(ulMain))
                        {
                            ulMain = ulMain;
                        }

                        if (Account.IsStandardRated(ulMain))
                        {
                            ulMain -= 10;
                        }

                        if (Account.IsReduced(ulMain))
                        {
                            ulMain -= 20;
                        }

                        if (Account.IsZeroRated(ulMain))
                        {
                            ulMain -= 30;
                        }

                        return MapPurchaseKind(ulCode, ulMain, ulMain);
                    }

                    if (AccType == Account.CollectiveKind.Type)
                    {
                        // Under Type, the kind offsets 2, 4, 6 and 8 are stripped in sequence, as
                        // in revenue, and the result returns through MapPurchaseKind.
                        if (Account.IsCollective(ulMain))
                        {
                            ulMain = ulMain;
                        }

                        if (Account.IsTrading(ulMain))
                        {
                            ulMain -= 2;
                        }

                        if (Account.IsInsurance(ulMain))
                        {
                            ulMain -= 4;
                        }

                        if (Account.IsDiscount(ulMain))
                        {
                            ulMain -= 6;
                        }

                        if (Account.IsSalesItem(ulMain))
                        {
                            ulMain -= 8;
                        }

                        return MapPurchaseKind(ulCode, ulMain, ulMain);
                    }

                    if (AccType == Account.CollectiveKind.Sale)
                    {
                        // Under Sale, trading and discount purchase entries are rebuilt exactly as
                        // revenue does: subtract the kind offset, subtract the rate offset, then
                        // apply CreateSalesItem and the matching rate creator. Example for trading
                        // at reduced rate: minus 2, minus 20, then
                        // CreateReduced(CreateSalesItem(...)).
                        if (Account.IsTrading(ulMain) && Account.IsLocked(ulMain))
                        {
                            //売上
                            ulMain -= 2;

                            //課非
                            ulMain = ulMain;

                            //商品価格
                            ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                            return MapPurchaseKind(ulCode, ulMain, ulMain);
                        }

                        if (Account.IsTrading(ulMain) && Account.IsStandardRated(ulMain))
                        {
                            //売上
                            ulMain -= 2;

                            //課非
                            ulMain -= 10;

                            //商品価格
                            ulMain = Account.CreateStandardRated(Account.CreateSalesItem(ulMain));

                            return MapPurchaseKind(ulCode, ulMain, ulMain);
                        }

                        if (Account.IsTrading(ulMain) && Account.IsReduced(ulMain))
                        {
                            //売上
                            ulMain -= 2;

                            //課非
                            ulMain -= 20;

                            //商品価格
                            ulMain = Account.CreateReduced(Account.CreateSalesItem(ulMain));

                            return MapPurchaseKind(ulCode, ulMain, ulMain);
                        }

                        if (Account.IsTrading(ulMain) && Account.IsZeroRated(ulMain))
                        {
                            //売上
                            ulMain -= 2;

                            //課非
                            ulMain -= 30;

                            //商品価格
                            ulMain = Account.CreateZeroRated(Account.CreateSalesItem(ulMain));

                            return MapPurchaseKind(ulCode, ulMain, ulMain);

                        }

                        // Discount purchase entries use the kind offset 6 with the same four rate
                        // variants.
                        if (Account.IsDiscount(ulMain) && Account.IsLocked(ulMain))
                        {
                            //売上
                            ulMain -= 6;

                            //課非
                            ulMain = ulMain;

                            //割引料
                            ulMain = Account.CreateLocked(Account.CreateSalesItem(ulMain));

                            return MapPurchaseKind(ulCode, ulMain, ulMain);
                        }

                        if (Account.IsDiscount(ulMain) && Account.IsStandardRated(ulMain))
                        {
                            //売上
                            ulMain -= 6;

                            //課非
                            ulMain -= 10;

                            //割引料
                            ulMain = Account.CreateStandardRated(Account.CreateSalesItem(ulMain));

                            return MapPurchaseKind(ulCode, ulMain, ulMain);
                        }

                        if (Account.IsDiscount(ulMain) && Account.IsReduced(ulMain))
                        {
                            //売上
                            ulMain -= 6;

                            //課非
                            ulMain -= 20;

                            //割引料
                            ulMain = Account.CreateReduced(Account.CreateSalesItem(ulMain));

                            return MapPurchaseKind(ulCode, ulMain, ulMain);

                        }

                        if (Account.IsDiscount(ulMain) && Account.IsZeroRated(ulMain))
                        {
                            //売上
                            ulMain -= 6;

                            //課非
                            ulMain -= 30;

                            //割引料
                            ulMain = Account.CreateZeroRated(Account.CreateSalesItem(ulMain));

                            return MapPurchaseKind(ulCode, ulMain, ulMain);
                        }

                        // Under Sale, a purchase entry that is neither trading nor discount with a
                        // rate flag returns 0.
                        return 0;
                    }

                    if (AccType == Account.CollectiveKind.Gcd)
                    {
                        // Gcd strips the rate offsets before the kind offsets, as in the revenue
                        // branch. There is no Map case in the purchase branch, so a Map request
                        // falls through to the limits below.
                        if (Account.IsLocked(ulMain))
                        {
                            ulMain = ulMain;
                        }

                        if (Account.IsStandardRated(ulMain))
                        {
                            ulMain -= 10;
                        }

                        if (Account.IsReduced(ulMain))
                        {
                            ulMain -= 20;
                        }

                        if (Account.IsZeroRated(ulMain))
                        {
                            ulMain -= 30;
                        }

                        if (Account.IsCollective(ulMain))
                        {
                            ulMain = ulMain;
                        }

                        if (Account.IsTrading(ulMain))
                        {
                            ulMain -= 2;
                        }

                        if (Account.IsInsurance(ulMain))
                        {
                            ulMain -= 4;
                        }

                        if (Account.IsDiscount(ulMain))
                        {
                            ulMain -= 6;
                        }

                        if (Account.IsSalesItem(ulMain))
                        {
                            ulMain -= 8;
                        }

                        return MapPurchaseKind(ulCode, ulMain, ulMain);
                    }

                    //--------------------------------------------------

                    //仕入高
                    if (Account.IsLessThanOrEqual(ulMain, 410000000))
                    {
                        // The purchase limits mirror the revenue ones with 4 in place of 3 as the
                        // leading digit, and the parent is passed as MapPurchaseKind's third
                        // argument. Up to 410000000, the parent is 400000000.
                        return MapPurchaseKind(ulCode, ulMain, 400000000);
                    }

                    //商品仕入一覧
                    if (Account.IsLessThanOrEqual(ulMain, 411000000))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 410000000);
                    }

                    //商品仕入
                    if (Account.IsLessThanOrEqual(ulMain, 411100000))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 411000000);
                    }

                    //商品仕入(輸入)
                    if (Account.IsLessThanOrEqual(ulMain, 411110000))
                    {
                        // Example: 411105000 fails the 411100000 limit and passes 411110000, so
                        // its parent is 411100000. The next three limits, up to 411400000, send
                        // values back to 411000000.
                        return MapPurchaseKind(ulCode, ulMain, 411100000);
                    }

                    if (Account.IsLessThanOrEqual(ulMain, 411200000))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 411000000);
                    }

                    if (Account.IsLessThanOrEqual(ulMain, 411300000))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 411000000);
                    }

                    if (Account.IsLessThanOrEqual(ulMain, 411400000))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 411000000);
                    }

                    //--------------------------------------------------

                    //材料仕入一覧
                    if (Account.IsLessThanOrEqual(ulMain, 412000000))
                    {
                        // The material purchase limits go to 410000000, 412000000, 412100000 and
                        // 412000000 in turn, matching the revenue pattern.
                        return MapPurchaseKind(ulCode, ulMain, 410000000);
                    }

                    //材料仕入
                    if (Account.IsLessThanOrEqual(ulMain, 412100000))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 412000000);
                    }

                    //材料仕入(輸入)
                    if (Account.IsLessThanOrEqual(ulMain, 412199900))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 412100000);
                    }

                    //LW-P
                    if (Account.IsLessThanOrEqual(ulMain, 412200000))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 412000000);
                    }

                    //--------------------------------------------------

                    //NHS商品仕入
                    if (Account.IsLessThanOrEqual(ulMain, 420000000))
                    {
                        // Up to 420000000 goes to 400000000, and the next two limits, up to
                        // 422000000, go to 420000000.
                        return MapPurchaseKind(ulCode, ulMain, 400000000);
                    }

                    //役務収入一覧
                    if (Account.IsLessThanOrEqual(ulMain, 421000000))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 420000000);
                    }

                    //技術料
                    if (Account.IsLessThanOrEqual(ulMain, 422000000))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 420000000);
                    }

                    //--------------------------------------------------
                    //NHS商品仕入

                    if (Account.IsLessThanOrEqual(ulMain, Account.CreateCostOfMerchandiseItem(0, 0)))
                    {
                        // Values past 422000000 and up to CreateCostOfMerchandiseItem(0, 0) go to
                        // 400000000.
                        return MapPurchaseKind(ulCode, ulMain, 400000000);
                    }

                    //--------------------------------------------------
                    //商品

                    if (Account.IsCostOfMerchandise(ulMain))
                    {
                        // A cost-of-merchandise entry sets ulCodeProduct to its item group, so
                        // items 1 to 99 of that group roll up to item 0 of the same group. For
                        // other entries, the group stays 0.
                        ulCodeProduct = Account.GetMerchandiseItemGroup(ulMain);
                        Account.GetMerchandiseModel(ulMain);
                    }

                    //商品仕入
                    if (Account.IsBetween(ulMain, Account.CreateCostOfMerchandiseItem(ulCodeProduct, 1), Account.CreateCostOfMerchandiseItem(ulCodeProduct, 99)))
                    {
                        return MapPurchaseKind(ulCode, ulMain, Account.CreateCostOfMerchandiseItem(ulCodeProduct, 0));
                    }

                    //--------------------------------------------------

                    //商品仕入
                    if (Account.IsBetween(ulMain, Account.CreateCostOfMerchandiseItem(0, 0), 440000000))
                    {
                        // The rest of the span from CreateCostOfMerchandiseItem(0, 0) up to
                        // 440000000 goes to item 0 of group 0.
                        return MapPurchaseKind(ulCode, ulMain, Account.CreateCostOfMerchandiseItem(0, 0));
                    }

                    if (Account.IsLessThanOrEqual(ulMain, 440000000))
                    {
                        return MapRevenueKind(ulCode, ulMain, 400000000);
                    }

                    //--------------------------------------------------
                    //外部技工料

                    if (Account.IsBetween(ulMain, Account.CreateCostOfMerchandiseItemGroup(0, 0), 460000000))
                    {
                        // The span from CreateCostOfMerchandiseItemGroup(0, 0) to 460000000 goes
                        // to CreateCostOfMerchandiseItemGroup(0, 0). What remains up to 460000000,
                        // and then up to 490000000, goes to 400000000.
                        return MapPurchaseKind(ulCode, ulMain, Account.CreateCostOfMerchandiseItemGroup(0, 0));
                    }

                    //--------------------------------------------------

                    //外部技工料
                    if (Account.IsLessThanOrEqual(ulMain, 460000000))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 400000000);
                    }

                    //--------------------------------------------------

                    //仕入値引
                    if (Account.IsLessThanOrEqual(ulMain, 490000000))
                    {
                        return MapPurchaseKind(ulCode, ulMain, 400000000);
                    }
                }

                // Any expense that found no parent above returns 0 rather than ulCode. This
                // includes every non-purchase code that the two operating limits did not place.
                return 0;
            }

            //--------------------------------------------------

            return ulCode;
        }
        #endregion
    }
}
