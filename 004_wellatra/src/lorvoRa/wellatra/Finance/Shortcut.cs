/*
 * Classifies and builds nine-digit ledger account numbers by arithmetic on their digits, and wraps
 * one account as a change-notifying object. The leading digits pick the class, as the Type
 * enumeration lays out with 1 for current assets up to 9 for balance accounts. The tens digit
 * carries a tax key, and the last digit carries both side and kind, with even meaning debit and
 * odd meaning credit. The static Is* predicates test these digit groups, and the Create*, Map* and
 * Normalize* helpers add or strip the same offsets. Instances hold a raw number plus six
 * alternative code and name pairs: a MapToOption* call switches which pair Code and Name return
 * and shifts Id by 30 or 60. The StandardBalance methods rewrite Id's parity to the side of the
 * balance they compute.
 */
using System;
using System.ComponentModel;

namespace lorvoRa.wellatra.Finance
{
    /// <summary>
    /// One ledger account. Id, Code and Name can be redirected to one of six tax-option variants
    /// through the mapping flags. Every property setter raises PropertyChanged only when the stored
    /// value really changes.
    /// </summary>
    public class Account : INotifyPropertyChanged
    {
        /// <summary>
        /// Raw account number. The Id getter returns it plus 30 or 60 while a mapping flag is set.
        /// The StandardBalance methods read this field directly, so the mapping offset is never
        /// written back into it.
        /// </summary>
        ulong _Id;
        string _Code;
        string _Name;
        bool? _IsActive;
        bool? _IsDebitCreditLabel;
        bool? _IsOffset;

        /// <summary>
        /// Six alternative code and name pairs, numbered 1 to 6 for tax keys 4 to 9. While the
        /// matching IsMappedTo flag is set, Code and Name return one of these pairs instead of
        /// _Code and _Name.
        /// </summary>
        string _Option1TaxCode4;
        string _Option1TaxName4;
        string _Option2TaxCode5;
        string _Option2TaxName5;
        string _Option3TaxCode6;
        string _Option3TaxName6;
        string _Option4TaxCode7;
        string _Option4TaxName7;
        string _Option5TaxCode8;
        string _Option5TaxName8;
        string _Option6TaxCode9;
        string _Option6TaxName9;
        string _VATReference;
        string _CostCentre1;
        string _CostCentre2;

        /// <summary>
        /// Every constructor sets these three to null. They only get values through the Ref, Audit
        /// and DefaultAudit properties, SetToDefaultAudit, WriteDefaultAudit or CreateAuditFields.
        /// </summary>
        AuditAccount[] _Ref;
        AuditAccount _Audit;
        AuditAccount _DefaultAudit;

        string _Annotation;

        /// <summary>
        /// Mapping flags that the Id, Code and Name getters test in order from option 1 to option
        /// 6. Each MapTo* method leaves at most one of them true, and MapToSelf and
        /// InitializeTaxOptionFields clear all of them.
        /// </summary>
        bool IsMappedToOption1TaxCode4 = false;
        bool IsMappedToOption2TaxCode5 = false;
        bool IsMappedToOption3TaxCode6 = false;
        bool IsMappedToOption4TaxCode7 = false;
        bool IsMappedToOption5TaxCode8 = false;
        bool IsMappedToOption6TaxCode9 = false;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check makes this a no-op while nobody has subscribed, which is the case during
        /// construction.
        /// </summary>
        void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region Static Methods

        /// <summary>
        /// True for any number from 1 to 499999999, the union of the four ranges tested below. Zero
        /// and numbers whose first digit is 5 or more give false. Example: 312000000 fails the
        /// asset and liability checks and then passes IsRevenue.
        /// </summary>
        public static bool IsOECD(ulong Acc)
        {
            if (IsCurrentAsset( Acc )) return true;
            if (IsCurrentLiability( Acc )) return true;
            if (IsExpense( Acc )) return true;
            if (IsRevenue( Acc )) return true;
            return false;
        }

        /// <summary>
        /// This is a range test, not a digit test. Every value from 1 to 199999999 counts, so a
        /// short number such as 42 is accepted too, while 0 is excluded explicitly.
        /// </summary>
        public static bool IsCurrentAsset(ulong Acc)
        {
            if (Acc == 0 ) return false;
            if (Acc > 200000000 - 1) return false;
            return true;
        }

        /// <summary>
        /// Accepts 200000000 through 299999999, the block of the CurrentLiability type and its
        /// payable, supply and output-tax members.
        /// </summary>
        public static bool IsCurrentLiability(ulong Acc)
        {
            if (Acc < 200000000 ) return false;
            if (Acc > 300000000 - 1) return false;
            return true;
        }
        
        /// <summary>
        /// Dividing by 10000000 keeps the first two digits of a nine-digit number. For example,
        /// 119100004 / 10000000 = 11, so every number from 110000000 to 119999999 matches. The same
        /// division is used below with the prefixes 21, 15, 92, 91, 12, 22, 33, 43, 31 and 32.
        /// </summary>
        public static bool IsReceivable(ulong Acc)
        {
            if (Acc / 10000000 != 11) return false;
            return true;
        }

        /// <summary>
        /// Adds the kind check from IsTrading, so the last digit must be 2 or 3. For example,
        /// 119100002 passes, while the insurance number 119100004 fails.
        /// </summary>
        public static bool IsTradeReceivable(ulong Acc)
        {
            if (Acc / 10000000 != 11) return false;
            if (!IsTrading(Acc)) return false;
            return true;
        }

        /// <summary>
        /// Needs the 11 prefix and an insurance last digit of 4 or 5. Example: 110060004 passes.
        /// </summary>
        public static bool IsInsReceivable(ulong Acc)
        {
            if (!IsReceivable(Acc)) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }

        public static bool IsPayable(ulong Acc)
        {
            // The 21 prefix covers 210000000 to 219999999, the block that holds CollectivePayable,
            // the supply accounts and TaxPayable.
            if (Acc / 10000000 != 21) return false;
            return true;
        }

        /// <summary>
        /// Revenue is the whole 3 block, from 300000000 to 399999999, whatever the remaining digits
        /// hold.
        /// </summary>
        public static bool IsRevenue(ulong Acc)
        {
            if (Acc < 300000000 ) return false;
            if (Acc > 400000000 - 1) return false;
            return true;
        }
        
        /// <summary>
        /// Expense is the whole 4 block, from 400000000 to 499999999. That includes the 41 to 49
        /// cost blocks that IsPurchaseAccount narrows down.
        /// </summary>
        public static bool IsExpense(ulong Acc)
        {
            if (Acc < 400000000 ) return false;
            if (Acc > 500000000 - 1) return false;
            return true;
        }

        public static bool IsPayment(ulong Acc)
        {
            // The 15 prefix covers 150000000 to 159999999, the block holding the Cash, DebitCard,
            // Cheque and Coupon types as well as the delimited credit-note and loyalty-card
            // numbers.
            if (Acc / 10000000 != 15) return false;
            return true;
        }
        public static bool IsEquity(ulong Acc)
        {
            // Equity is the 5 block, from 500000000 to 599999999, which includes the personal
            // accounts and CollectveDifferenceAcc.
            if (Acc < 500000000 ) return false;
            if (Acc > 600000000 - 1 ) return false;
            return true;
        }

        public static bool IsOpeningBalance(ulong Acc)
        {
            if (Acc / 10000000 != 92) return false;
            return true;
        }

        public static bool IsClosingBalance(ulong Acc)
        {
            if (Acc / 10000000 != 91) return false;
            return true;
        }

        /// <summary>
        /// True when the number is in either the 92 block (opening) or the 91 block (closing).
        /// </summary>
        public static bool IsBalanceAccount(ulong Acc)
        {
            if (!IsOpeningBalance(Acc) && !IsClosingBalance(Acc)) return false;
            return true;
        }

        /// <summary>
        /// Side is encoded only in parity: even is debit and odd is credit. IsDebit(0) is therefore
        /// true, and IsDebit and IsCredit always give opposite answers for the same number.
        /// </summary>
        public static bool IsDebit(ulong Acc)
        {
            if (Acc % 2 != 0) return false;
            return true;
        }

        /// <summary>
        /// Reads the mapping-aware Id. The offsets of 30 and 60 are even, so mapping never changes
        /// the side this reports.
        /// </summary>
        public bool IsDebit()
        {
            if (Id % 2 != 0) return false;
            return true;
        }

        public static bool IsCredit(ulong Acc)
        {
            if (Acc % 2 == 0) return false;
            return true;
        }

        public bool IsCredit()
        {
            if (Id % 2 == 0) return false;
            return true;
        }

        /// <summary>
        /// Any nonzero value counts as an account; no class or digit layout is checked.
        /// </summary>
        public static bool IsAccount(ulong Acc)
        {
            if (1 > Acc ) return false;
            return true;
        }

        public bool IsAccount()
        {
            if (1 > Id ) return false;
            return true;
        }

        /// <summary>
        /// Accepts 150100000 to 150599999, the range from Cash through BankTransfer in Type. Coupon
        /// at 150600000 lies just outside it.
        /// </summary>
        public static bool IsCashflowCategory (ulong Acc)
        {
            if (Acc < 150100000) return false;
            if (Acc > 150600000 - 1) return false;
            return true;            
        }

        public static bool IsStatisticalAccount (ulong Acc)
        {
            // Integer division followed by multiplication clears the lower eight digits. For
            // example, 712345678 becomes 700000000, which matches; 612345678 becomes 600000000,
            // which does not.
            ulong u = Acc / 100000000 * 100000000;
            if ( u == 700000000 )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        public static bool IsLocked (ulong Acc)
        {
            // (Acc % 100) / 10 isolates the tens digit, the tax key. For example, 300000020 % 100
            // = 20, and 20 / 10 = 2. Digit 0 counts as locked, 1 as standard rated, 2 as reduced,
            // 3 as zero rated, and 4 to 9 as tax options. Unlike GetTaxCode, these checks ignore
            // the account class.
            ulong a = (Acc % 100) / 10;

            if ( a != 0 ) return false;
            return true;
        }

        public static bool IsStandardRated (ulong Acc)
        {
            ulong a = (Acc % 100) / 10;

            if ( a != 1 ) return false;
            return true;
        }

        public static bool IsReduced (ulong Acc)
        {
            ulong a = (Acc % 100) / 10;

            if ( a != 2 ) return false;
            return true;
        }

        public static bool IsZeroRated (ulong Acc)
        {
            ulong a = (Acc % 100) / 10;

            if ( a != 3 ) return false;
            return true;
        }

        public static bool IsRatedByTaxOption(ulong Acc)
        {
            // Tax keys 4 to 9 are the six option variants. MapToOption1TaxCode4 through
            // MapToOption6TaxCode9 produce them by adding 30 or 60 to a base key of 1 to 3.
            ulong a = (Acc % 100) / 10;

            if (a < 4) return false;
            return true;
        }

        public static int GetTaxCode(ulong Acc)
        {
            // Returns -1 outside revenue and expense, so callers can tell "no tax key" from key 0.
            // For example, 400000030 gives 3, while 150100000 gives -1.
            // NormalizeIfTaxOptionAccount and MapToTaxOptionAccountIfPossible both rely on this
            // sentinel.
            if (!IsRevenue(Acc) && !IsExpense(Acc)) return -1;
            return (int)((Acc % 100) / 10);
        }

        public static bool IsInputTaxAccount(ulong Acc)
        {
            if ( Acc / 10000000 != 12 ) return false;
            return true;
        }

        public static bool IsOutputTaxAccount(ulong Acc)
        {
            if ( Acc / 10000000 != 22 ) return false;
            return true;
        }

        public static bool IsTaxAccount(ulong Acc)
        {
            // True for either the 12 block (input tax) or the 22 block (output tax).
            if (!IsInputTaxAccount(Acc) && !IsOutputTaxAccount(Acc)) return false;
            return true;
        }


        public static bool IsOutputTaxBaseAccount(ulong Acc)
        {
            // Dividing by 1000000 keeps a three-digit prefix; for example, 221000000 / 1000000 =
            // 221. Prefixes 220, 221 and 222 separate the base output-tax account from its two
            // portion accounts, as CreateTaxBaseAccount uses.
            if (Acc / 1000000 != 220) return false;
            return true;
        }
        public static bool IsOutputTaxNHS1Account(ulong Acc)
        {
            if (Acc / 1000000 != 221) return false;
            return true;
        }

        public static bool IsOutputTaxNHS2Account(ulong Acc)
        {
            if (Acc / 1000000 != 222) return false;
            return true;
        }

        public static bool IsCollective(ulong Acc)
        {
            // The last digit pairs kinds with sides: 0/1 collective, 2/3 trading, 4/5 insurance,
            // 6/7 discount, 8/9 sales item, with the even member for debit. The branch follows
            // parity, so each of these tests passes exactly when the last digit is one of its
            // pair. For example, 150100001 is a credit collective and 150100003 a credit trading
            // number.
            if (IsDebit(Acc))
            {
                if (Acc % 10 != 0) return false;
            }
            else
            {
                if (Acc % 10 != 1) return false;
            }
            return true;
        }

        public static bool IsTrading(ulong Acc)
        {
            // Last digit 2 (debit) or 3 (credit); for example, 119100002 and 119100003 both pass.
            if (IsDebit(Acc))
            {
                if (Acc % 10 != 2) return false;
            }
            else
            {
                if (Acc % 10 != 3) return false;
            }
            return true;
        }

        public static bool IsInsurance(ulong Acc)
        {
            // Last digit 4 (debit) or 5 (credit). Most of the receivable sub-type checks below
            // combine this with a prefix test.
            if (IsDebit(Acc))
            {
                if (Acc % 10 != 4) return false;
            }
            else
            {
                if (Acc % 10 != 5) return false;
            }
            return true;
        }

        public static bool IsDiscount(ulong Acc)
        {
            // Last digit 6 (debit) or 7 (credit).
            if (IsDebit(Acc))
            {
                if (Acc % 10 != 6) return false;
            }
            else
            {
                if (Acc % 10 != 7) return false;
            }
            return true;
        }

        public static bool IsSalesItem(ulong Acc)
        {
            // Last digit 8 (debit) or 9 (credit).
            if (IsDebit(Acc))
            {
                if (Acc % 10 != 8) return false;
            }
            else
            {
                if (Acc % 10 != 9) return false;
            }
            return true;
        }

        public static bool IsCollectiveCoverage(ulong Acc)
        {
            // Dividing by 10000 keeps the first five digits. For example, 110000004 gives 11000
            // and ends in 4, so it passes; this is the CollectiveInsCoverage type value.
            if (Acc / 10000 != 11000) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }
        
        public static bool IsNHS1(ulong Acc)
        {
            // Needs the five-digit prefix 11006 with an insurance last digit, as in 110060004. The
            // three checks below differ only in the prefix: 11007, 11008 and 11009.
            if (Acc / 10000 != 11006) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }

        public static bool IsNHS2(ulong Acc)
        {
            if (Acc / 10000 != 11007) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }

        public static bool IsNHSOptics(ulong Acc)
        {
            if (Acc / 10000 != 11008) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }

        public static bool IsNHSAcoustics(ulong Acc)
        {
            if (Acc / 10000 != 11009) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }

        // General:
        // prefix | 118: Tax receivable
        // prefix | 218: Tax payable

        // Trading
        // prefix | 119: Receivable, trading balance
        // prefix | 1191: Receivable, trading inflow
        // prefix | 1192: Receivable, trading outflow
        // prefix | 1199: Receivable, trading offset

        // Insurance
        // prefix | 1191: Receivable, inflow
        // prefix | 1192: Receivable, outflow
        // prefix | 1199: Receivable, offset

        public static bool IsTaxReceivable(ulong Acc)
        {
            // Any number from 118000000 to 118999999 passes; no side or kind digit is checked.
            if (Acc / 1000000 != 118) return false;
            return true;
        }

        public static bool IsTaxPayable(ulong Acc)
        {
            if (Acc / 1000000 != 218) return false;
            return true;
        }

        public static bool IsReceivableTradeBalance(ulong Acc)
        {
            // The inflow, outflow and offset numbers (1191, 1192, 1199) share the 119 prefix, so
            // they pass here too. For example, 119100002 is both a trade balance and a trade
            // inflow by these tests.
            if (Acc / 1000000 != 119) return false;
            if (!IsTrading(Acc)) return false;
            return true;
        }

        public static bool IsReceivableTradeInflow(ulong Acc)
        {
            // Dividing by 100000 keeps four digits: 119100002 / 100000 = 1191.
            if (Acc / 100000 != 1191) return false;
            if (!IsTrading(Acc)) return false;
            return true;
        }

        public static bool IsReceivableTradeOutflow(ulong Acc)
        {
            if (Acc / 100000 != 1192) return false;
            if (!IsTrading(Acc)) return false;
            return true;
        }

        public static bool IsReceivableTradeOffset(ulong Acc)
        {
            if (Acc / 100000 != 1199) return false;
            if (!IsTrading(Acc)) return false;
            return true;
        }

        public static bool IsReceivableInscovBalance(ulong Acc)
        {
            // Insurance counterpart of IsReceivableTradeBalance. It accepts every 119 number
            // ending in 4 or 5, including the inflow, outflow and offset ones.
            if (Acc / 1000000 != 119) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }

        public static bool IsReceivableInscovInflow(ulong Acc)
        {
            if (Acc / 100000 != 1191) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }

        public static bool IsClearingOffice(ulong Acc)
        {
            // Accepts the five-digit prefixes 11918, 11919, 11928 and 11929, each only with an
            // insurance last digit. For example, 119280004 gives 11928 and ends in 4, so it
            // passes, matching ReceivableInsOutflowOptics.
            if (Acc / 10000 == 11918 && IsInsurance(Acc) == true)
            {
                return true;
            }
            else if (Acc / 10000 == 11919 && IsInsurance(Acc) == true)
            {
                return true;
            }
            else if (Acc / 10000 == 11928 && IsInsurance(Acc) == true)
            {
                return true;
            }
            else if (Acc / 10000 == 11929 && IsInsurance(Acc) == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsReceivableInscovOutflow(ulong Acc)
        {
            if (Acc / 100000 != 1192) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }
                
        public static bool IsReceivableNHSOffset(ulong Acc)
        {
            if (Acc / 100000 != 1199) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }

        public static bool IsClub(ulong Acc)
        {
            // The prefix 1130 covers 113000000 to 113099999, which holds CollectiveClubAccount and
            // ClubDelimited.
            if (Acc / 100000 != 1130) return false;
            return true;
        }

        public static bool IsFinancialOffset(ulong Acc)
        {
            // Unlike IsReceivableTradeOffset and IsInsOffset, this checks no kind digit, so a 1199
            // number of any kind passes.
            if (Acc / 100000 != 1199) return false;
            return true;
        }

        /// <summary>
        /// Both bounds are exclusive: IsBetween(5, 5, 10) is false and IsBetween(6, 5, 10) is true.
        /// </summary>
        public static bool IsBetween(ulong Acc, ulong Min, ulong Max)
        {
            if (Acc <= Min) return false;
            if (Acc >= Max) return false;
            return true;
        }

        public static bool IsLessThanOrEqual(ulong Acc, ulong Max, ulong Divisor)
        {
            // Compares only after dropping the digits below Divisor. For example, Acc 300000099,
            // Max 300000050 and Divisor 100 both give 3000000, so the result is true even though
            // Acc is larger. A Divisor of 0 throws DivideByZeroException.
            if (Acc / Divisor > Max / Divisor) return false;
            return true;
        }

        public static bool IsLessThanOrEqual(ulong Acc, ulong Max)
        {
            // With the divisor fixed at 100, the tax and kind digits are ignored. For example,
            // 300000039 counts as less than or equal to 300000010.
            if (Acc / 100 > Max / 100) return false;
            return true;
        }

        public static bool IsCash(ulong Acc)
        {
            // The whole 150 block passes, from 150000000 to 150999999, including every payment
            // subtype below.
            if (Acc / 1000000 != 150) return false;
            return true;
        }

        public static bool IsLoyalityCard(ulong Acc)
        {
            if (Acc / 1000000 != 152) return false;
            return true;
        }

        public static bool IsMoney( ulong Acc )
        {
            // Payment subtypes differ in the fourth digit of the 150 block: 1501 here, then 1502
            // debit card, 1503 cheque, 1504 direct debit, 1505 transfer, 1506 coupon and 1508
            // invoice. Each is tested as Acc / 100000.
            if (Acc / 100000 != 1501) return false;
            return true;
        }

        public static bool IsDebitCard(ulong Acc)
        {
            if (Acc / 100000 != 1502) return false;
            return true;
        }

        public static bool IsActivatedPaymentMode(ulong Acc)
        {
            // Returns the negation of the bradelor Shortcut check, which receives the number cast
            // to int.
            return !lorvoRa.bradelor.Shortcut.IsInactivatedPaymentMode((int)Acc);
        }

        public static bool IsIndividualDebitCard(ulong Acc)
        {
            // Needs the 1502 prefix and a two-digit card id from 11 to 19. For example, 150213000
            // gives the id 13 and passes, while 150200000 gives 0 and fails.
            if (!IsDebitCard(Acc)) return false;
            if (GetIndividualDebitCardId(Acc) < 11) return false;
            if (GetIndividualDebitCardId(Acc) > 19) return false;
            return true;
        }
        
        public static int GetIndividualDebitCardId(ulong Acc)
        {
            // (Acc % 100000) / 1000 takes the digits in the ten-thousands and thousands places:
            // 150213000 % 100000 = 13000, and 13000 / 1000 = 13. The prefix is not checked here.
            int a = (int)((Acc % 100000) / 1000);
            return a;
        }
        
        public static bool IsCheque(ulong Acc)
        {
            if (Acc / 100000 != 1503) return false;
            return true;
        }

        public static bool IsDirectDebit(ulong Acc)
        {
            if (Acc / 100000 != 1504) return false;
            return true;
        }

        public static bool IsBankTransfer(ulong Acc)
        {
            if (Acc / 100000 != 1505) return false;
            return true;
        }

        public static bool IsCoupon(ulong Acc)
        {
            if (Acc / 100000 != 1506) return false;
            return true;
        }

        public static bool IsInvoice( ulong Acc )
        {
            if (Acc / 100000 != 1508) return false;
            return true;
        }

        public static bool IsMerchandise(ulong Acc)
        {
            // The 33 block holds merchandise revenue items as CreateMerchandiseItem builds them;
            // the 43 block below holds their cost counterparts.
            if (Acc / 10000000 != 33) return false;
            return true;
        }

        public static bool IsCostOfMerchandise(ulong Acc)
        {
            if (Acc / 10000000 != 43) return false;
            return true;
        }

        public static bool IsDiscountMark(ulong Acc)
        {
            if (Acc / 100000 != 3801) return false;
            return true;
        }

        public static bool IsPurchaseAccount(ulong Acc)
        {
            // Accepts 410000000 to 489999999. The 40 block (operating expense) and the 49 block
            // (OtherCostOfSales at 490000000) fall outside.
            if (Acc < 410000000 ) return false;
            if (Acc > 490000000 - 1) return false;
            return true;
        }

        public static bool IsGift(ulong Acc)
        {
            if (Acc / 100000 != 4011) return false;
            return true;
        }

        public static bool IsCollectiveDifference(ulong Acc)
        {
            if (Acc / 100000 != 5100) return false;
            return true;
        }

        public static bool IsBank(ulong Acc)
        {
            if (Acc / 100000 != 1300) return false;
            return true;
        }

        public static bool IsCurrentAssets( ulong Acc )
        {
            // Tests the same 150 prefix as IsCash, so the two agree on every number.
            if (Acc / 1000000 != 150) return false;
            return true;
        }
        
        public static bool IsInsDebtorCollective(ulong Acc)
        {
            // The number must be a 119 insurance number, not in the 1199 offset range, and have a
            // clearing id of 0. For example, 119100004 passes, while 119100124 has clearing id 12
            // and fails. 119000004 passes because GetInsClearingId returns 0 outside the inflow
            // and outflow prefixes.
            if (Acc / 1000000 != 119) return false;
            if (!IsInsurance(Acc)) return false;
            if (IsInsOffset(Acc)) return false;
            if (GetInsClearingId(Acc) != 0) return false;
            return true;
        }

        public static bool IsInsDebtorCollectiveInflow(ulong Acc)
        {
            // Same test as IsReceivableInscovInflow; GetInsClearingId uses it together with the
            // outflow check below.
            if (Acc / 100000 != 1191) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }

        public static bool IsInsDebtorCollectiveOutflow(ulong Acc)
        {
            if (Acc / 100000 != 1192) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }

        public static bool IsInsOffset(ulong Acc)
        {
            if (Acc / 100000 != 1199) return false;
            if (!IsInsurance(Acc)) return false;
            return true;
        }

        public static bool IsOpticsCollectiveGroup(ulong Acc)
        {
            if (Acc / 10000000 != 31) return false;
            return true;
        }

        public static bool IsAcousticsCollectiveGroup(ulong Acc)
        {
            if (Acc / 10000000 != 32) return false;
            return true;
        }

        public static bool IsMerchandiseCollectiveGroup(ulong Acc)
        {
            // Three-digit prefix 350, from 350000000 to 350999999, the range where
            // CreateMerchandiseItemGroup builds its numbers.
            if (Acc / 1000000 != 350) return false;
            return true;
        }

        public static bool IsProfitOrLossAccount(ulong Acc)
        {
            // True for the whole 3 and 4 blocks, which are the only classes that have a tax key in
            // GetTaxCode and GetTaxKey.
            if (IsRevenue(Acc) || IsExpense(Acc)) return true;
            return false;
        }

        #endregion

        #region Static Read/Write Account 

        public static ulong CreateSelfie(ulong Acc)
        {
            // Identity. CreateCollective and CreateLocked below are identities as well, since
            // collective and locked are the zero values of their digits.
            return Acc;
        }

        public static ulong CreateDebit(ulong Acc)
        {
            // Clears the credit bit by subtracting 1 from odd numbers: 119100005 becomes
            // 119100004, and even numbers come back unchanged.
            if (Acc % 2 == 0) return Acc;
            return Acc - 1;
        }

        public static ulong CreateCredit(ulong Acc)
        {
            // Sets the credit bit by adding 1 to even numbers: 119100004 becomes 119100005, and
            // odd numbers come back unchanged.
            if (Acc % 2 != 0) return Acc;
            return Acc + 1;
        }

        public static ulong CreateCollective(ulong Acc)
        {
            return Acc;
        }

        public static ulong CreateLocked (ulong Acc)
        {
            return Acc;
        }

        public static ulong CreateStandardRated(ulong Acc)
        {
            // Adds to the tens digit without clearing it first, so the input should have tax key
            // 0. For example, 300000000 becomes 300000010, while 300000010 would become 300000020.
            return Acc + 10;
        }

        public static ulong CreateReduced(ulong Acc)
        {
            return Acc + 20;
        }

        public static ulong CreateZeroRated(ulong Acc)
        {
            return Acc + 30;
        }

        public static ulong CreateTrading(ulong Acc)
        {
            // Adds to the last digit and expects it to be 0 first. Combined with CreateCredit,
            // 119100000 becomes 119100002 and then 119100003.
            return Acc + 2;
        }

        public static ulong CreateInsurance(ulong Acc)
        {
            return Acc + 4;
        }

        public static ulong CreateDiscount(ulong Acc)
        {
            return Acc + 6;
        }

        public static ulong CreateSalesItem(ulong Acc)
        {
            return Acc + 8;
        }

        public static ulong CreateTaxBaseAccount(ulong Acc)
        {
            // Portion accounts are moved back to the 220 block: 221000000 minus 1000000 and
            // 222000000 minus 2000000 both give 220000000. A 220 number is returned as is, and
            // anything else gives 0.
            if (IsOutputTaxNHS1Account(Acc)) return Acc - 1000000;
            if (IsOutputTaxNHS2Account(Acc)) return Acc - 2000000;
            if (IsOutputTaxBaseAccount(Acc)) return Acc;
            return 0;
        }

        public static ulong CreateIndividualDebitCard( ulong Acc, int Index )
        {
            // Clears the two card-id digits and keeps the rest. Example with Acc 150215004 and
            // Index 2: (15004 / 1000) * 1000 = 15000, so 150200004 remains. Adding (10 + 2) * 1000
            // gives 150212004, whose id of 12 IsIndividualDebitCard accepts for Index 1 to 9.
            ulong tempdc = (Acc - (Acc % 100000) / 1000 *1000);
            tempdc += (10 + (ulong)Index) * 1000;
            
            return tempdc; 
        }

        public static ulong NormalizeIfTaxOptionAccount(ulong Acc)
        {
            // Undoes the tax-option offset. Keys 4 to 6 lose 30 and keys 7 to 9 lose 60, returning
            // key 1, 2 or 3. For example, 300000070 becomes 300000010. Numbers with keys 0 to 3,
            // and numbers outside revenue and expense, come back unchanged.
            int TaxCode = GetTaxCode(Acc);
            if (TaxCode < 0) return Acc;

            if (TaxCode == 4)
            {
                return Acc - 30;
            }
            else if (TaxCode == 5)
            {
                return Acc - 30;
            }
            else if (TaxCode == 6)
            {
                return Acc - 30;
            }
            else if (TaxCode == 7)
            {
                return Acc - 60;
            }
            else if (TaxCode == 8)
            {
                return Acc - 60;
            }
            else if (TaxCode == 9)
            {
                return Acc - 60;
            }
            return Acc;
        }

        public static Account MapToTaxOptionAccountIfPossible(Account Acc, ulong ReferenceCode)
        {
            // The tax key of ReferenceCode picks the option, and the account's own key must be the
            // matching base: 1 for options 4 and 7, 2 for 5 and 8, 3 for 6 and 9. Example: Acc.Id
            // 400000020 with reference 300000050 maps to option 2, and Id then reads 400000050. An
            // account that is already mapped has a key of 4 or more, matches none of these, and is
            // returned unchanged.
            int TaxCode = GetTaxCode(ReferenceCode);
            if (TaxCode < 0) return Acc;

            if (TaxCode == 4)
            {
                if (IsRevenue(Acc.Id) || IsExpense(Acc.Id))
                {
                    if (IsStandardRated(Acc.Id))
                    {
                        // The MapTo* methods change the passed instance and return it; no new
                        // Account is created.
                        return Acc.MapToOption1TaxCode4();
                    }
                }
            }
            else if (TaxCode == 5)
            {
                if (IsRevenue(Acc.Id) || IsExpense(Acc.Id))
                {
                    if (IsReduced(Acc.Id))
                    {
                        return Acc.MapToOption2TaxCode5();
                    }
                }
            }
            else if (TaxCode == 6)
            {
                if (IsRevenue(Acc.Id) || IsExpense(Acc.Id))
                {
                    if (IsZeroRated(Acc.Id))
                    {
                        return Acc.MapToOption3TaxCode6();
                    }
                }
            }
            else if (TaxCode == 7)
            {
                if (IsRevenue(Acc.Id) || IsExpense(Acc.Id))
                {
                    if (IsStandardRated(Acc.Id))
                    {
                        return Acc.MapToOption4TaxCode7();
                    }
                }
            }
            else if (TaxCode == 8)
            {
                if (IsRevenue(Acc.Id) || IsExpense(Acc.Id))
                {
                    if (IsReduced(Acc.Id))
                    {
                        return Acc.MapToOption5TaxCode8();
                    }
                }
            }
            else if (TaxCode == 9)
            {
                if (IsRevenue(Acc.Id) || IsExpense(Acc.Id))
                {
                    if (IsZeroRated(Acc.Id))
                    {
                        return Acc.MapToOption6TaxCode9();
                    }
                }
            }
            return Acc;
        }

        public static ulong MapToPurchaseAccount(ulong Acc)
        {
            // Moves a revenue number to the same position in the 4 block: 311100000 becomes
            // 411100000, which is CostOfLenses in Type. Anything outside the 3 block gives 0.
            // MapToRevenueAccount below is the reverse.
            if (Acc / 100000000 != 3) return 0;
            return Acc + 100000000;
        }

        public static ulong MapToRevenueAccount(ulong Acc)
        {
            if (Acc / 100000000 != 4) return 0;
            return Acc - 100000000;
        }

        public static ulong NormalizeCashAccount(ulong Acc)
        {
            // Only the 150 and 152 blocks are handled; anything else gives 0. The steps strip the
            // kind from the last digit and keep the side. Trading 150100002 becomes 150100000, and
            // credit trading 150100003 becomes 150100001 through - 3 + 1. Discount and sales-item
            // numbers fall through to 0.
            if (!IsCash(Acc) && !IsLoyalityCard(Acc)) return 0;

            if (IsCollective(Acc) && IsDebit(Acc)) return Acc;
            if (IsCollective(Acc) && IsCredit(Acc)) return Acc - 1 + 1;
            if (IsTrading(Acc) && IsDebit(Acc)) return Acc - 2;
            if (IsTrading(Acc) && IsCredit(Acc)) return Acc - 3 + 1;
            if (IsInsurance(Acc) && IsDebit(Acc)) return Acc - 4;
            if (IsInsurance(Acc) && IsCredit(Acc)) return Acc - 5 + 1;

            return 0;
        }

        public static ulong CreateMerchandiseItem( ulong i, ulong j )
        {
            // Builds 330000001 + i * 10000 + j * 100; for example, i = 5 and j = 3 give 330050301.
            // The last digit of 1 makes it a credit collective. GetMerchandiseItemGroup and
            // GetMerchandiseModel read i and j back while i stays below 1000 and j below 100.
            return 33 * 10000000 + 1 + ( i * 10000 + j * 100 );
        }

        public static ulong CreateCostOfMerchandiseItem( ulong i, ulong j )
        {
            return 43 * 10000000 + 1 + ( i * 10000 + j * 100 );
        }

        public static ulong CreateMerchandiseItemGroup(ulong i, ulong j)
        {
            // Same layout in the 35 block, with the cost variant below in the 45 block: i = 5 and
            // j = 3 give 350050301.
            return 35 * 10000000 + 1 + (i * 10000 + j * 100);
        }

        public static ulong CreateCostOfMerchandiseItemGroup(ulong i, ulong j)
        {
            return 45 * 10000000 + 1 + (i * 10000 + j * 100);
        }

        public static ulong CreateDiscountMark(ulong i)
        {
            // 380000000 + 1000000 + 1 + i * 100; for example, i = 2 gives 381000201.
            return 38 * 10000000 + 1 * 1000000 + 1 + i * 100;
        }

        public static ulong CreateOperatingExpense(ulong i)
        {
            // 401000000 + i * 100; for example, i = 7 gives 401000700, in the block that starts at
            // the OperatingExpense type.
            return 40 * 10000000 + 1 * 1000000 + i * 100;
        }

        public static ulong GetMerchandiseItemGroup(ulong Acc)
        {
            // Drops the two-digit prefix and the lower four digits: 330050301 % 10000000 = 50301,
            // and 50301 / 10000 = 5.
            return (Acc % 10000000) / 10000;
        }
              
        public static ulong GetMerchandiseModel(ulong Acc)
        {
            // Keeps the hundreds and thousands digits: 330050301 % 10000 = 301, and 301 / 100 = 3.
            return (Acc % 10000) / 100;
        }
        
        public static ulong GetAccountType(ulong Acc)
        {
            // Clears everything below the first digit; for example, 311100000 gives 300000000. The
            // StandardBalance methods compare accounts by this value.
            ulong a = Acc / 100000000 * 100000000;
            return a;
        }        
      
        public static int GetInsClearingId(ulong Acc)
        {
            // The id comes only from inflow (1191) and outflow (1192) insurance numbers and is 0
            // for all others. (Acc % 10000) / 10 takes the hundreds, tens and thousands digits:
            // 119100124 gives 124 / 10 = 12. For 119180004 the 8 lies above that window, so the id
            // is 0.
            int a = 0;
            if (IsInsDebtorCollectiveInflow(Acc) || IsInsDebtorCollectiveOutflow(Acc))
            {
                a = (int)(Acc % 10000 / 10);
            }
            return a;
        }
        #endregion

        #region Instance Methods

        public ulong GetAccountType( )
        {
            // Uses the mapping-aware Id. A mapping offset of 30 or 60 does not reach the first
            // digit of a nine-digit number whose tax key is 1 to 3.
            ulong a = Id / 100000000 * 100000000;
            return a;
        }

        public static ulong GetSubaccountOf(ulong Acc)
        {
            // Current assets and revenue keep two leading digits, while expenses keep three. For
            // example, 411130012 gives 411000000 and 119100004 gives 110000000. Liabilities,
            // equity and the other classes give 0.
            if (IsCurrentAsset(Acc))
            {
                return (Acc / 10000000) * 10000000;
            }
            else if (IsRevenue(Acc)) 
            {
                return (Acc / 10000000) * 10000000;
            }
            else if (IsExpense(Acc)) 
            {
                return (Acc / 1000000) * 1000000;
            }
            return 0;
        }

        public static ulong GetCategory(ulong Acc)
        {
            // Rounds a cashflow number down to its category: 150213000 becomes 150200000. Numbers
            // outside IsCashflowCategory give 0.
            if (IsCashflowCategory(Acc)) return (Acc / 100000) * 100000;
            return 0;
        }

        public static ulong GetIndexOfStatisticalAccount(ulong Acc)
        {
            // Takes the ten-thousands and hundred-thousands digits: 700120000 % 1000000 = 120000,
            // and 120000 / 10000 = 12.
            ulong i = Acc % 1000000 / 10000;
            return i;

        }
        public static ulong GetIndexOfNHS(ulong Acc)
        {
            // Takes the thousands, hundreds and tens digits: 110060124 % 10000 = 124, and 124 / 10
            // = 12.
            ulong i = Acc % 10000 / 10;
            return i;

        }
        
        public  ulong GetTaxKey()
        {
            // Reads the mapping-aware Id, so an account mapped to option 1 reports key 4 even
            // though _Id holds key 1.
            if (IsRevenue(Id) || IsExpense(Id))
            {
                return (Id % 100) / 10;
            }
            else
            {
                return 0;
            }
        }

        public static ulong GetTaxKey(ulong Acc)
        {
            // Same digit as GetTaxCode, but it returns 0 instead of -1 outside revenue and
            // expense. In the ByTax balances, non-P&L accounts and key-0 accounts therefore
            // compare equal.
            if (IsRevenue(Acc) || IsExpense(Acc))
            {
                return (Acc % 100) / 10;
            }
            else
            {
                return 0;
            }
        }

        #endregion

        #region Instance Constructor / Copy Constructor / Clone




        /// <summary>
        /// VATReference is not assigned and stays null, so IsAutoVAT is false. The null flags make
        /// IsActiveByDefault true and WithOffset and WithDebitCreditLabel false.
        /// </summary>
        public Account()
            : base()
        {
            Id = 0;
            Code = string.Empty;
            Name = string.Empty;
            IsActive = null;
            Ref = null;
            Audit = null;
            DefaultAudit = null;
            IsDebitCreditLabel = null;
            IsOffset = null;
            CostCentre1 = string.Empty;
            CostCentre2 = string.Empty;
            Annotation = string.Empty;
            // Runs last so the account starts unmapped and Id, Code and Name read the raw values
            // just assigned.
            InitializeTaxOptionFields();
        }

        public Account( ulong uId )
            : base()
        {
            Id = uId;
            Code = string.Empty;
            Name = string.Empty;
            IsActive = null;
            Ref = null;
            Audit = null;
            DefaultAudit = null;
            IsDebitCreditLabel = null;
            IsOffset = null;
            CostCentre1 = string.Empty;
            CostCentre2 = string.Empty;
            Annotation = string.Empty;
            InitializeTaxOptionFields();
        }

        /// <summary>
        /// Used by Clone. Optional arguments that are left out default to null, not empty, for the
        /// cost centres, the option pairs and Annotation.
        /// </summary>
        public Account(
            ulong uId,
            string sCode,
            string sName,
            bool bActive,
            bool bDebitCreditLabel,
            bool bOffset,
            string sVATRef,
            string sCostCentre1 = null,
            string sCostCentre2 = null,
            string sOption1TaxCode4 = null,
            string sOption1TaxName4 = null,
            string sOption2TaxCode5 = null,
            string sOption2TaxName5 = null,
            string sOption3TaxCode6 = null,
            string sOption3TaxName6 = null,
            string sOption4TaxCode7 = null,
            string sOption4TaxName7 = null,
            string sOption5TaxCode8 = null,
            string sOption5TaxName8 = null,
            string sOption6TaxCode9 = null,
            string sOption6TaxName9 = null,
            string sAnnotation = null)
            : base()
        {
            Id = uId;
            Code = sCode;
            Name = sName;
            IsActive = bActive;
            Ref = null;
            Audit = null;
            DefaultAudit = null;
            VATReference = sVATRef;
            IsDebitCreditLabel = bDebitCreditLabel;
            IsOffset = bOffset;
            CostCentre1 = sCostCentre1;
            CostCentre2 = sCostCentre2;
            Annotation = sAnnotation;
            InitializeTaxOptionFields();

            // These must come after InitializeTaxOptionFields, which would otherwise overwrite
            // them with empty strings. Option arguments that were left out become null here.
            Option1TaxCode4 = sOption1TaxCode4;
            Option1TaxName4 = sOption1TaxName4;
            Option2TaxCode5 = sOption2TaxCode5;
            Option2TaxName5 = sOption2TaxName5;
            Option3TaxCode6 = sOption3TaxCode6;
            Option3TaxName6 = sOption3TaxName6;
            Option4TaxCode7 = sOption4TaxCode7;
            Option4TaxName7 = sOption4TaxName7;
            Option5TaxCode8 = sOption5TaxCode8;
            Option5TaxName8 = sOption5TaxName8;
            Option6TaxCode9 = sOption6TaxCode9;
            Option6TaxName9 = sOption6TaxName9;
        }

        /// <summary>
        /// Takes Id straight from the enum value, for example Account(Type.CollectiveCash) gives Id
        /// 150000000. VATReference, CostCentre1 and CostCentre2 are not assigned here and stay
        /// null.
        /// </summary>
        public Account(Account.Type _Type)
            : base()
        {
            Id = (ulong)_Type;
            Code = string.Empty;
            Name = string.Empty;
            IsActive = null;
            Ref = null;
            Audit = null;
            DefaultAudit = null;
            IsDebitCreditLabel = null;
            IsOffset = null;
            Annotation = string.Empty;
            InitializeTaxOptionFields();
        }

        public Account Clone()
        {
            // Id, Code and Name are read through the mapping-aware getters, so a mapped account
            // clones into an unmapped one that stores the mapped values. The object initializer
            // then restores the nullable flags, because GetValueOrDefault would have turned a null
            // flag into false.
            return new Account(
                Id,
                Code,
                Name,
                IsActive.GetValueOrDefault(),
                IsDebitCreditLabel.GetValueOrDefault(),
                IsOffset.GetValueOrDefault(),
                VATReference,
                CostCentre1,
                CostCentre2,
                Option1TaxCode4,
                Option1TaxName4,
                Option2TaxCode5,
                Option2TaxName5,
                Option3TaxCode6,
                Option3TaxName6,
                Option4TaxCode7,
                Option4TaxName7,
                Option5TaxCode8,
                Option5TaxName8,
                Option6TaxCode9,
                Option6TaxName9,
                Annotation) { IsActive = this.IsActive, IsDebitCreditLabel = this.IsDebitCreditLabel, IsOffset = this.IsOffset };
        }


        void InitializeTaxOptionFields()
        {
            // Writes go through the property setters, so changes would raise PropertyChanged. In
            // the constructors no handler is attached yet.
            Option1TaxCode4 = string.Empty;
            Option2TaxCode5 = string.Empty;
            Option3TaxCode6 = string.Empty;
            Option4TaxCode7 = string.Empty;
            Option5TaxCode8 = string.Empty;
            Option6TaxCode9 = string.Empty;
            Option1TaxName4 = string.Empty;
            Option2TaxName5 = string.Empty;
            Option3TaxName6 = string.Empty;
            Option4TaxName7 = string.Empty;
            Option5TaxName8 = string.Empty;
            Option6TaxName9 = string.Empty;
            IsMappedToOption1TaxCode4 = false;
            IsMappedToOption2TaxCode5 = false;
            IsMappedToOption3TaxCode6 = false;
            IsMappedToOption4TaxCode7 = false;
            IsMappedToOption5TaxCode8 = false;
            IsMappedToOption6TaxCode9 = false;
        }

        public bool IsValid()
        {
            // Only zero is rejected; no digit layout or class is checked.
            if (Id == 0) return false;
            return true;
        }

        public bool IsValid(Account.Type _Type)
        {
            // Both sides are reduced to their debit form first, so the side is ignored. For
            // example, Id 119100005 is valid for ReceivableInsInflow (119100004), while 119100006
            // is not.
            if (Id == 0 || CreateDebit(Id) != CreateDebit((ulong)_Type)) return false;
            return true;
        }

        #endregion

    
        public bool WithDebitCreditLabel()
        {
            // A null flag counts as false here, while IsActiveByDefault treats a null IsActive as
            // true.
            if (IsDebitCreditLabel == null) return false;
            return IsDebitCreditLabel.Value;
        }
        
        public bool WithOffset()
        {
            if (IsOffset == null) return false;
            return IsOffset.Value;
        }
        
        public string GetVATReference()
        {
            return VATReference;
        }
        
        public bool IsAutoVAT()
        {
            // The comparison is ordinal and case-sensitive: only the exact text "Auto" enables it,
            // so "auto" does not.
            if (string.IsNullOrEmpty(VATReference)) return false;
            if (VATReference != "Auto") return false;
            return true;
        }

        public bool IsActiveByDefault()
        {
            if (IsActive == null) return true;
            return IsActive.Value;
        }

        public bool IsOffsetAccount()
        {
            // Comparing the nullable to true makes both null and false give false.
            if (IsOffset == true) return true; 
            return false;
        }

        public int GetInsClearingId()
        {
            return GetInsClearingId(Id);
        }

        public bool IsInsDebtorCollective()
        {
            // The static check already rejects 1199 offset numbers, so the extra IsInsOffset test
            // only repeats that condition. The check reads the mapping-aware Id.
            if (IsInsDebtorCollective(Id) && IsInsOffset(Id) == false) return true;
            return false;
        }
        
        public ulong Id
        {
            get
            {
                // A mapped account reads as its option variant: options 1 to 3 add 30 and options
                // 4 to 6 add 60. For example, an _Id of 300000010 mapped to option 4 reads
                // 300000070. NormalizeIfTaxOptionAccount removes the same amounts.
                if (IsMappedToOption1TaxCode4)
                {
                    return _Id + 30;
                }
                else if (IsMappedToOption2TaxCode5)
                {
                    return _Id + 30;
                }
                else if (IsMappedToOption3TaxCode6)
                {
                    return _Id + 30;
                }
                else if (IsMappedToOption4TaxCode7)
                {
                    return _Id + 60;
                }
                else if (IsMappedToOption5TaxCode8)
                {
                    return _Id + 60;
                }
                else if (IsMappedToOption6TaxCode9)
                {
                    return _Id + 60;
                }
                else
                {
                    return _Id;
                }
            }
            set
            {
                // Compares against and stores the raw _Id. While a mapping flag is set, reading Id
                // right after setting X still returns X plus the offset.
                if (value != _Id)
                {
                    _Id = value;
                    NotifyPropertyChanged("Id");
                }
            }
        }

        public string Code
        {
            get
            {
                // While mapped, the option code is returned instead of _Code. The setter below
                // still writes _Code, so a value set now is hidden until MapToSelf clears the
                // flags.
                if (IsMappedToOption1TaxCode4)
                {
                    return _Option1TaxCode4;
                }
                else if (IsMappedToOption2TaxCode5)
                {
                    return _Option2TaxCode5;
                }
                else if (IsMappedToOption3TaxCode6)
                {
                    return _Option3TaxCode6;
                }
                else if (IsMappedToOption4TaxCode7)
                {
                    return _Option4TaxCode7;
                }
                else if (IsMappedToOption5TaxCode8)
                {
                    return _Option5TaxCode8;
                }
                else if (IsMappedToOption6TaxCode9)
                {
                    return _Option6TaxCode9;
                }
                else
                {
                    return _Code;
                }
            }
            set
            {
                if (value != _Code)
                {
                    _Code = value;
                    NotifyPropertyChanged("Code");
                }
            }
        }

        public string Name
        {
            get
            {
                // Same selection as Code, using the option name fields.
                if (IsMappedToOption1TaxCode4)
                {
                    return _Option1TaxName4;
                }
                else if (IsMappedToOption2TaxCode5)
                {
                    return _Option2TaxName5;
                }
                else if (IsMappedToOption3TaxCode6)
                {
                    return _Option3TaxName6;
                }
                else if (IsMappedToOption4TaxCode7)
                {
                    return _Option4TaxName7;
                }
                else if (IsMappedToOption5TaxCode8)
                {
                    return _Option5TaxName8;
                }
                else if (IsMappedToOption6TaxCode9)
                {
                    return _Option6TaxName9;
                }
                else
                {
                    return _Name;
                }
            }
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }


        /// <summary>
        /// A plain notifying property; the Code getter returns this value while option 1 is mapped.
        /// The other eleven option properties below follow the same pattern for their own pair.
        /// </summary>
        public string Option1TaxCode4
        {
            get
            {
                return _Option1TaxCode4;
            }
            set
            {
                if (value != _Option1TaxCode4)
                {
                    _Option1TaxCode4 = value;
                    NotifyPropertyChanged("Option1TaxCode4");
                }
            }
        }

        public string Option2TaxCode5
        {
            get
            {
                return _Option2TaxCode5;
            }
            set
            {
                if (value != _Option2TaxCode5)
                {
                    _Option2TaxCode5 = value;
                    NotifyPropertyChanged("Option2TaxCode5");
                }
            }
        }

        public string Option3TaxCode6
        {
            get
            {
                return _Option3TaxCode6;
            }
            set
            {
                if (value != _Option3TaxCode6)
                {
                    _Option3TaxCode6 = value;
                    NotifyPropertyChanged("Option3TaxCode6");
                }
            }
        }

        public string Option4TaxCode7
        {
            get
            {
                return _Option4TaxCode7;
            }
            set
            {
                if (value != _Option4TaxCode7)
                {
                    _Option4TaxCode7 = value;
                    NotifyPropertyChanged("Option4TaxCode7");
                }
            }
        }

        public string Option5TaxCode8
        {
            get
            {
                return _Option5TaxCode8;
            }
            set
            {
                if (value != _Option5TaxCode8)
                {
                    _Option5TaxCode8 = value;
                    NotifyPropertyChanged("Option5TaxCode8");
                }
            }
        }

        public string Option6TaxCode9
        {
            get
            {
                return _Option6TaxCode9;
            }
            set
            {
                if (value != _Option6TaxCode9)
                {
                    _Option6TaxCode9 = value;
                    NotifyPropertyChanged("Option6TaxCode9");
                }
            }
        }

        public string Option1TaxName4
        {
            get
            {
                return _Option1TaxName4;
            }
            set
            {
                if (value != _Option1TaxName4)
                {
                    _Option1TaxName4 = value;
                    NotifyPropertyChanged("Option1TaxName4");
                }
            }
        }

        public string Option2TaxName5
        {
            get
            {
                return _Option2TaxName5;
            }
            set
            {
                if (value != _Option2TaxName5)
                {
                    _Option2TaxName5 = value;
                    NotifyPropertyChanged("Option2TaxName5");
                }
            }
        }

        public string Option3TaxName6
        {
            get
            {
                return _Option3TaxName6;
            }
            set
            {
                if (value != _Option3TaxName6)
                {
                    _Option3TaxName6 = value;
                    NotifyPropertyChanged("Option3TaxName6");
                }
            }
        }

        public string Option4TaxName7
        {
            get
            {
                return _Option4TaxName7;
            }
            set
            {
                if (value != _Option4TaxName7)
                {
                    _Option4TaxName7 = value;
                    NotifyPropertyChanged("Option4TaxName7");
                }
            }
        }

        public string Option5TaxName8
        {
            get
            {
                return _Option5TaxName8;
            }
            set
            {
                if (value != _Option5TaxName8)
                {
                    _Option5TaxName8 = value;
                    NotifyPropertyChanged("Option5TaxName8");
                }
            }
        }

        public string Option6TaxName9
        {
            get
            {
                return _Option6TaxName9;
            }
            set
            {
                if (value != _Option6TaxName9)
                {
                    _Option6TaxName9 = value;
                    NotifyPropertyChanged("Option6TaxName9");
                }
            }
        }

        /// <summary>
        /// Null is a real third state. IsActiveByDefault reads it as active, and Clone keeps it. A
        /// nullable comparison counts a change from null to false as a change.
        /// </summary>
        public bool ? IsActive
        {
            get
            {
                return _IsActive;
            }
            set
            {
                if (value != _IsActive)
                {
                    _IsActive = value;
                    NotifyPropertyChanged("IsActive");
                }
            }
        }

        public bool? IsDebitCreditLabel
        {
            get
            {
                return _IsDebitCreditLabel;
            }
            set
            {
                if (value != _IsDebitCreditLabel)
                {
                    _IsDebitCreditLabel = value;
                    NotifyPropertyChanged("IsDebitCreditLabel");
                }
            }
        }

        public bool ? IsOffset
        {
            get
            {
                return _IsOffset;
            }
            set
            {
                if (value != _IsOffset)
                {
                    _IsOffset = value;
                    NotifyPropertyChanged("IsOffset");
                }
            }
        }
       
        /// <summary>
        /// IsAutoVAT tests this text; it is set only by the full constructor or through this
        /// property.
        /// </summary>
        public string VATReference
        {
            get
            {
                return _VATReference;
            }
            set
            {
                if (value != _VATReference)
                {
                    _VATReference = value;
                    NotifyPropertyChanged("VATReference");
                }
            }
        }


        public string CostCentre1
        {
            get
            {
                return _CostCentre1;
            }
            set
            {
                if (value != _CostCentre1)
                {
                    _CostCentre1 = value;
                    NotifyPropertyChanged("CostCentre1");
                }
            }
        }

        public string CostCentre2
        {
            get
            {
                return _CostCentre2;
            }
            set
            {
                if (value != _CostCentre2)
                {
                    _CostCentre2 = value;
                    NotifyPropertyChanged("CostCentre2");
                }
            }
        }

        public AuditAccount Audit
        {
            get
            {
                return _Audit;
            }
            set
            {
                // Casting both sides to object makes the comparison reference equality, so any ==
                // operator that AuditAccount defines is bypassed here.
                if ((object)value != (object)_Audit)
                {
                    _Audit = value;
                    NotifyPropertyChanged("Audit");
                }
            }
        }

        public AuditAccount DefaultAudit
        {
            get
            {
                return _DefaultAudit;
            }
            set
            {
                if ((object)value != (object)_DefaultAudit)
                {
                    _DefaultAudit = value;
                    NotifyPropertyChanged("DefaultAudit");
                }
            }
        }

        public AuditAccount[] Ref
        {
            get
            {
                return _Ref;
            }
            set
            {
                // An array compared with != is compared by reference, so replacing the array with
                // an equal copy still raises PropertyChanged.
                if (value != _Ref)
                {
                    _Ref = value;
                    NotifyPropertyChanged("Ref");
                }
            }
        }

        public string Annotation
        {
            get
            {
                return _Annotation;
            }
            set
            {
                if (value != _Annotation)
                {
                    _Annotation = value;
                    NotifyPropertyChanged("Annotation");
                }
            }
        }

        #region Account Mapping

        public Account MapToOption1TaxCode4()
        {
            // Exactly one flag is left true. The getters test options in order from 1 to 6, so
            // clearing the others keeps an earlier flag from taking precedence. Only the flags
            // change, and no PropertyChanged event is raised, even though Id, Code and Name read
            // differently afterwards.
            IsMappedToOption1TaxCode4 = true;
            IsMappedToOption2TaxCode5 = false;
            IsMappedToOption3TaxCode6 = false;
            IsMappedToOption4TaxCode7 = false;
            IsMappedToOption5TaxCode8 = false;
            IsMappedToOption6TaxCode9 = false;
            return this;
        }

        public Account MapToOption2TaxCode5()
        {
            // Option 2: Id reads _Id + 30 and Code and Name read the option 2 pair. The same holds
            // for option 3 below.
            IsMappedToOption1TaxCode4 = false;
            IsMappedToOption2TaxCode5 = true;
            IsMappedToOption3TaxCode6 = false;
            IsMappedToOption4TaxCode7 = false;
            IsMappedToOption5TaxCode8 = false;
            IsMappedToOption6TaxCode9 = false;
            return this;
        }

        public Account MapToOption3TaxCode6()
        {
            IsMappedToOption1TaxCode4 = false;
            IsMappedToOption2TaxCode5 = false;
            IsMappedToOption3TaxCode6 = true;
            IsMappedToOption4TaxCode7 = false;
            IsMappedToOption5TaxCode8 = false;
            IsMappedToOption6TaxCode9 = false;
            return this;
        }

        public Account MapToOption4TaxCode7()
        {
            // Option 4: Id reads _Id + 60. Options 5 and 6 below also add 60.
            IsMappedToOption1TaxCode4 = false;
            IsMappedToOption2TaxCode5 = false;
            IsMappedToOption3TaxCode6 = false;
            IsMappedToOption4TaxCode7 = true;
            IsMappedToOption5TaxCode8 = false;
            IsMappedToOption6TaxCode9 = false;
            return this;
        }

        public Account MapToOption5TaxCode8()
        {
            IsMappedToOption1TaxCode4 = false;
            IsMappedToOption2TaxCode5 = false;
            IsMappedToOption3TaxCode6 = false;
            IsMappedToOption4TaxCode7 = false;
            IsMappedToOption5TaxCode8 = true;
            IsMappedToOption6TaxCode9 = false;
            return this;
        }

        public Account MapToOption6TaxCode9()
        {
            IsMappedToOption1TaxCode4 = false;
            IsMappedToOption2TaxCode5 = false;
            IsMappedToOption3TaxCode6 = false;
            IsMappedToOption4TaxCode7 = false;
            IsMappedToOption5TaxCode8 = false;
            IsMappedToOption6TaxCode9 = true;
            return this;
        }

        public Account MapToSelf()
        {
            // Clears every flag, so Id, Code and Name read _Id, _Code and _Name again.
            IsMappedToOption1TaxCode4 = false;
            IsMappedToOption2TaxCode5 = false;
            IsMappedToOption3TaxCode6 = false;
            IsMappedToOption4TaxCode7 = false;
            IsMappedToOption5TaxCode8 = false;
            IsMappedToOption6TaxCode9 = false;
            return this;
        }

        public void MapToPersonalInsDebtor(Account CollectiveInsDebtor, Account Debtor)
        {
            // Runs only when the collective account is an offset account, its Code is non-empty,
            // and this account passes IsInsDebtorCollective. Example: Code "10000" and a debtor Id
            // of 119100124 (clearing id 12) give Code "10012". Int32.Parse throws on a non-numeric
            // or too large Code.
            if (CollectiveInsDebtor.IsOffsetAccount())
            {

                if (!string.IsNullOrEmpty(CollectiveInsDebtor.Code) && this.IsInsDebtorCollective())
                {
                    int s1 = Int32.Parse(CollectiveInsDebtor.Code);
                    int s2 = Debtor.GetInsClearingId();

                    Code = (s1 + s2).ToString();
                }
            }
        }


        #endregion

        #region Standard Account Balance

        public decimal StandardBalance(DailyJournal Journal)
        {
            // Sums, across every journal item, the amounts whose debit or credit account is in the
            // same first-digit class as this account. The tax key and lower digits are ignored.
            // For example, any two revenue numbers both count toward a revenue account.
            decimal sum_debit = 0;
            decimal sum_credit = 0;

            foreach (JournalEntry _JournalEntry in Journal.GetEntries())
            {
                foreach (JournalItem _JournalItem in _JournalEntry.GetItems())
                {
                    if (GetAccountType(_JournalItem.DebitAccountId) == this.GetAccountType()) sum_debit += _JournalItem.Amount;
                    if (GetAccountType(_JournalItem.CreditAccountId) == this.GetAccountType()) sum_credit += _JournalItem.Amount;
                }
            }

            // A tie counts as debit and returns 0. For example, debits of 120.50 and credits of 80
            // turn Id even and return 40.50. Starting from the raw _Id keeps the mapping offset
            // out of the stored number.
            if (sum_debit >= sum_credit)
            {
                this.Id = Account.CreateDebit(this._Id);
                return sum_debit - sum_credit;
            }
            else
            {
                this.Id = Account.CreateCredit(this._Id);
                return sum_credit - sum_debit;
            }
        }

        public decimal StandardBalanceByTax(DailyJournal Journal)
        {
            // Like StandardBalance, but an item counts only when its tax key also matches this
            // account's mapping-aware key. Outside revenue and expense both keys are 0, so the
            // result equals StandardBalance.
            decimal sum_debit = 0;
            decimal sum_credit = 0;

            foreach (JournalEntry _JournalEntry in Journal.GetEntries())
            {
                foreach (JournalItem _JournalItem in _JournalEntry.GetItems())
                {
                    if (GetAccountType(_JournalItem.DebitAccountId) == this.GetAccountType() && GetTaxKey(_JournalItem.DebitAccountId) == this.GetTaxKey()) sum_debit += _JournalItem.Amount;
                    if (GetAccountType(_JournalItem.CreditAccountId) == this.GetAccountType() && GetTaxKey(_JournalItem.CreditAccountId) == this.GetTaxKey()) sum_credit += _JournalItem.Amount;
                }
            }

            if (sum_debit >= sum_credit)
            {
                this.Id = Account.CreateDebit(this._Id);
                return sum_debit - sum_credit;
            }
            else
            {
                this.Id = Account.CreateCredit(this._Id);
                return sum_credit - sum_debit;
            }
        }

        public decimal StandardBalance(Transaction Trx)
        {
            // Amounts are summed as int and divided by 100 for the decimal result. For example, a
            // debit of 12050 and a credit of 8000 give 40.50 on the debit side.
            int sum_debit = 0;
            int sum_credit = 0;

            // An empty transaction returns 0 before the side is set, so Id keeps its current
            // parity, unlike the journal version.
            if (Trx.GetLength() == 0) return 0.00M;

            foreach (DoubleEntry _Item in Trx.GetDoubleEntries())
            {
                if (GetAccountType(_Item.DebitAccount) == this.GetAccountType()) sum_debit += _Item.Amount;
                if (GetAccountType(_Item.CreditAccount) == this.GetAccountType()) sum_credit += _Item.Amount;
            }

            if (sum_debit >= sum_credit)
            {
                this.Id = Account.CreateDebit(this._Id);
                return ((decimal)sum_debit - (decimal)sum_credit) / 100;
            }
            else
            {
                this.Id = Account.CreateCredit(this._Id);
                return ((decimal)sum_credit - (decimal)sum_debit) / 100;
            }
        }

        public decimal StandardBalanceByTax(Transaction Trx)
        {
            // Tax-key-filtered form of the transaction balance, with the same int sums and
            // division by 100.
            int sum_debit = 0;
            int sum_credit = 0;

            if (Trx.GetLength() == 0) return 0.00M;

            foreach (DoubleEntry _Item in Trx.GetDoubleEntries())
            {
                if (GetAccountType(_Item.DebitAccount) == this.GetAccountType() && GetTaxKey(_Item.DebitAccount) == this.GetTaxKey()) sum_debit += _Item.Amount;
                if (GetAccountType(_Item.CreditAccount) == this.GetAccountType() && GetTaxKey(_Item.CreditAccount) == this.GetTaxKey()) sum_credit += _Item.Amount;
            }

            if (sum_debit >= sum_credit)
            {
                this.Id = Account.CreateDebit(this._Id);
                return ((decimal)sum_debit - (decimal)sum_credit) / 100;
            }
            else
            {
                this.Id = Account.CreateCredit(this._Id);
                return ((decimal)sum_credit - (decimal)sum_debit) / 100;
            }
        }

        public decimal StandardBalance(DoubleEntry Item)
        {
            // The balance of a single entry: at most one amount lands on each side. For example,
            // an entry crediting this class with 500 makes Id odd and returns 5.00. If both
            // accounts share the class, the amounts cancel to 0 on the debit side.
            int sum_debit = 0;
            int sum_credit = 0;

            if (GetAccountType(Item.DebitAccount) == this.GetAccountType()) sum_debit += Item.Amount;
            if (GetAccountType(Item.CreditAccount) == this.GetAccountType()) sum_credit += Item.Amount;

            if (sum_debit >= sum_credit)
            {
                this.Id = Account.CreateDebit(this._Id);
                return ((decimal)sum_debit - (decimal)sum_credit) / 100;
            }
            else
            {
                this.Id = Account.CreateCredit(this._Id);
                return ((decimal)sum_credit - (decimal)sum_debit) / 100;
            }
        }

        public decimal StandardBalanceByTax(DoubleEntry Item)
        {
            // Single-entry form with the tax-key filter; an entry that fails the filter on both
            // sides returns 0 and makes Id even.
            int sum_debit = 0;
            int sum_credit = 0;

            if (GetAccountType(Item.DebitAccount) == this.GetAccountType() && GetTaxKey(Item.DebitAccount) == this.GetTaxKey()) sum_debit += Item.Amount;
            if (GetAccountType(Item.CreditAccount) == this.GetAccountType() && GetTaxKey(Item.CreditAccount) == this.GetTaxKey()) sum_credit += Item.Amount;

            if (sum_debit >= sum_credit)
            {
                this.Id = Account.CreateDebit(this._Id);
                return ((decimal)sum_debit - (decimal)sum_credit) / 100;
            }
            else
            {
                this.Id = Account.CreateCredit(this._Id);
                return ((decimal)sum_credit - (decimal)sum_debit) / 100;
            }
        }

        #endregion

        #region Audit Balance

        public void SetToDefaultAudit()
        {
            // Assigns through the Audit setter, which raises PropertyChanged only if the two
            // references differ.
            this.Audit = this.DefaultAudit;
        }

        public void WriteDefaultAudit()
        {
            this.DefaultAudit = this.Audit;
        }

        public void CreateAuditFields(string sCode, string sName)
        {
            // Audit and DefaultAudit get separate instances built from the same code and name. The
            // first ChartOfAccounts.AuditFinancial entry with an equal Code supplies LocalIndex to
            // both. Without a match, LocalIndex keeps whatever the AuditAccount constructor set.
            this.Audit = new AuditAccount(sCode, sName);
            this.DefaultAudit = new AuditAccount(sCode, sName);

            foreach (AuditAccount _AuditAccount in ChartOfAccounts.AuditFinancial)
            {
                if (_AuditAccount.Code == this.Audit.Code)
                {
                    this.Audit.LocalIndex = _AuditAccount.LocalIndex;
                    this.DefaultAudit.LocalIndex = _AuditAccount.LocalIndex;
                    break;
                }
            }
        }
        #endregion

        #region Enumerations

        public enum CollectiveKind : int
        {
            Self = 0,
            Tax = 1,
            Type = 2,
            Sale = 3,
            Gcd = 4,
            Map = 5,
        }

        public enum ETaxOption : int
        {
            Purchase = 1,
            PurchaseMitSt = 2,
            PurchaseOhneSt = 3,
            PurchaseUSt = 4,
            PurchaseMitStUSt = 5,
            PurchaseOhneStUSt = 6,
        }

        public enum Interface : int
        {
            Undefined = 0,
            DATEV = 1,
            SAF = 2,
        }

        /// <summary>
        /// Reference numbers in the digit layout the predicates test. CollectiveInsCoverage
        /// (110000004) ends in the insurance digit 4, RevenueByReduced (300000020) has tax key 2,
        /// and CollectiveClubAccount (113000002) has the 1130 prefix that IsClub checks.
        /// Account(Type) and IsValid(Type) use these values directly as Id.
        /// </summary>
        public enum Type : ulong
        {
            Undefined = 0,
            CurrentAsset = 100000000,
            CollectiveReceivable = 110000000,
            CollectiveInsCoverage = 110000004,
            CollectiveNHS1 = 110060004,
            CollectiveNHS2 = 110070004,
            NHSOptics = 110080004,
            NHSAcoustics = 110090004,
            UnSettledReceivable = 111000000,
            WriteOff = 111100000,
            WriteOffTrading = 111100002,
            ZeroReceivable = 111200000,
            AuditReceivable = 111900000,
            AuditReceivableTrading = 111900002,
            AuditRksvReceivable = 111900010,
            AuditRksvReceivableTrading = 111900012,
            CollectiveVoucher = 112000002,
            VoucherType1 = 112100002,
            VoucherType2 = 112200002,
            VoucherDelimited = 112900002,
            CollectiveClubAccount = 113000002,
            ClubDelimited = 113010002,
            TaxReceivable = 118000000,
            ReceivableTradeBalance = 119000002,
            ReceivableTradeInflow = 119100002,
            ReceivableTradeOutflow = 119200002,
            ReceivableTradeOffset = 119900002,
            ReceivableInsBalance = 119000004,
            ReceivableInsInflow = 119100004,
            ReceivableInsOutflow = 119200004,
            ReceivableInsOffset = 119900004,
            ReceivableInsInflowOptics = 119180004,
            ReceivableInsOutflowOptics = 119280004,
            ReceivableInsInflowAcoustics = 119190004,
            ReceivableInsOutflowAcoustics = 119290004,
            InputTax = 120000000,
            BankAccount = 130000000,
            ExchangeRate = 140000002,
            CollectiveCash = 150000000,
            CollectiveTradingCash = 150000002,
            CollectiveNHSPortion = 150000004,
            Cash = 150100000,
            DebitCard = 150200000,
            Cheque = 150300000,
            DirectDebit = 150400000,
            BankTransfer = 150500000,
            Coupon = 150600000,
            NHSDifferenceAccount = 150900004,
            CrediteNoteDelimited = 151900002,
            LoyalityCardDelimited = 152900002,
            CurrentLiability = 200000000,
            CollectivePayable = 210000000,
            UnsettledPayable = 211000000,
            CollectiveSupply = 212000000,
            CollectiveTradingSupply = 212000002,
            LensesSupply = 212010000,
            FramesSupply = 212020000,
            ContactLensesSupply = 212030000,
            MerchandiseSupply = 212040000,
            HearingAidsSupply = 212050000,
            SupplyDelimited = 212990000,
            TaxPayable = 218000000,
            OutputTax = 220000000,
            OutputTaxNHS1Portion = 221000000,
            OutputTaxNHS2Portion = 222000000,
            Revenue = 300000000,
            RevenueByStandardRated = 300000010,
            RevenueByReduced = 300000020,
            RevenueByZeroRated = 300000030,
            Optics = 310000000,
            Glasses = 311000000,
            Lenses = 311100000,
            LensesDelimited = 311110000,
            Frames = 311200000,
            Sunglasses = 311300000,
            Repairs = 311400000,
            ContactLenses = 312000000,
            CLens = 312100000,
            CLensDelimited = 312199900,
            Services = 312200000,
            Acoustics = 320000000,
            HearingAids = 321000000,
            EarMould = 322000000,
            Merchandise = 330000000,
            Excess = 340000000,
            CurrencyDifferences = 341000001,
            MerchandiseGroups = 350000000,
            MerchandiseGroupsDelimited = 360000000,
            Charges = 380000001,
            CollectiveDiscountMark = 380010001,
            OtherRevenue = 390000001,
            Expense = 400000000,
            ExpenseByStandardRated = 400000010,
            ExpenseByReduced = 400000020,
            ExpenseByZeroRated = 400000030,
            OperatingExpense = 401000000,
            Gifts = 401100000,
            OtherExpenses = 402000000,
            CostOfOptics = 410000000,
            CostOfGlasses = 411000000,
            CostOfLenses = 411100000,
            CostOfLensesDelimited = 411110000,
            CostOfFrames = 411200000,
            CostOfSunglasses = 411300000,
            CostOfRepairs = 411400000,
            CostOfContactLenses = 412000000,
            CostOfCLens = 412100000,
            CostOfCLensDelimited = 412199900,
            CostOfServices = 412200000,
            CostofAcoustics = 420000000,
            CostOfHearingAids = 421000000,
            CostOfEarMould = 422000000,
            CostOfMerchandise = 430000000,
            CostOfExcess = 440000000,
            CostOfMiscellaneous = 450000000,
            CostOfMerchandiseGroups = 460000000,
            OtherCostOfSales = 490000000,
            Equity = 500000000,
            CollectivePersonalAcc1 = 500100000,
            PersonalAcc1Withdrawal = 500100010,
            PersonalAcc1Deposit = 500100020,
            CollectivePersonalAcc2 = 500200000,
            PersonalAcc2Withdrawa = 500200010,
            PersonalAcc2Deposit = 500200020,
            CollectveDifferenceAcc = 510000000,
            StatisticalAccount = 700000000,
            ProfitAndLoss = 800000000,
            BalanceSheetAccount = 900000000,
            ClosingBalance = 910000000,
            OpeningBalance = 920000000,
        }

        #endregion
    }

}
