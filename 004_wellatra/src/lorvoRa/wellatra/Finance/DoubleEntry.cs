/*
 * Holds one debit/credit line of a posting as public fields. It answers questions about the line
 * by classifying its two account numbers through Account and by scanning Memo for embedded
 * references. Methods that use Posting need it set to a Transaction, and Dispose releases that
 * Transaction and clears the field.
 */
using System;
using System.Text;

namespace lorvoRa.wellatra
{
    namespace Finance
    {
        public class DoubleEntry : IDisposable
        {
            public int Index;
            public ulong DebitAccount;
            public ulong CreditAccount;
            public int Amount;
            public int Taxrate;
            public int Quantity;
            public string Memo;
            public ulong AccountingPeriod;
            public Transaction Posting;

            /// <summary>
            /// Taxrate is not assigned here and keeps its default of 0.
            /// </summary>
            public DoubleEntry()
            {
                Index = 0;
                DebitAccount = 0;
                CreditAccount = 0;
                Amount = 0;
                Quantity = 0;
                Memo = "";
                AccountingPeriod = 0;
                Posting = null;
            }

            /// <summary>
            /// Clearing Posting makes a second Dispose call do nothing.
            /// </summary>
            public void Dispose()
            {
                if (Posting != null)
                {
                    Posting.Dispose();
                    Posting = null;
                }
            }

            public bool IsZero()
            {
                if (Amount == 0)
                    return (true);
                else
                    return (false);
            }

            /// <summary>
            /// True only for a bank account booked against a current-assets account, in either
            /// direction, whose Memo contains the translated text for key Automatic_dpre. The
            /// result therefore depends on the active translation.
            /// </summary>
            public bool IsAutomatic()
            {
                if ((Account.IsBank(DebitAccount) == true) && (Account.IsCurrentAssets(CreditAccount) == true))
                {
                    if (!String.IsNullOrEmpty(Memo))
                        if (Memo.Contains(global::wellatra.Translator.GetString("Automatic_dpre")) == true)
                            return (true);
                        else
                            return (false);
                    else
                        return (false);
                }
                else if ((Account.IsBank(CreditAccount) == true) && (Account.IsCurrentAssets(DebitAccount) == true))
                {
                    if (!String.IsNullOrEmpty(Memo))
                        if (Memo.Contains(global::wellatra.Translator.GetString("Automatic_dpre")) == true)
                            return (true);
                        else
                            return (false);
                    else
                        return (false);
                }
                else
                    return (false);
            }

            /// <summary>
            /// Scans from one character after the first "dp re" to the end of Memo, collecting
            /// every digit and skipping everything else, and returns the result only if exactly 12
            /// digits were found. For example, "dp re 1234 5678 9012" gives 123456789012, while 11
            /// or 13 digits give String.Empty. Char.IsNumber also accepts non-ASCII numeric
            /// characters.
            /// </summary>
            public string GetDpReferenceIfExists()
            {
                StringBuilder sbDpRef = new StringBuilder();
                if (!String.IsNullOrEmpty(Memo) && Memo.Contains("dp re"))
                {
                    for (int i = Memo.IndexOf("dp re") + 1; i < Memo.Length; i++)
                    {
                        if (Char.IsNumber(Memo[i]))
                            sbDpRef.Append(Memo[i]);
                    }
                }
                if (12 == sbDpRef.Length)
                    return (sbDpRef.ToString());
                else
                    return (String.Empty);
            }

            /// <summary>
            /// Takes the run of digits right after the first '#' and stops at the first non-digit.
            /// "#4711 paid" gives "4711", but "# 4711" gives an empty string because the space ends
            /// the run.
            /// </summary>
            public string GetReceiptIfExists()
            {
                StringBuilder sbDpRef = new StringBuilder();
                if (!String.IsNullOrEmpty(Memo) && Memo.Contains("#"))
                {
                    for (int i = Memo.IndexOf("#") + 1; i < Memo.Length; i++)
                    {
                        if (Char.IsNumber(Memo[i]))
                            sbDpRef.Append(Memo[i]);
                        else
                            break;
                    }
                }
                return (sbDpRef.ToString());
            }

            /// <summary>
            /// Uses the same contiguous-digit rule as GetReceiptIfExists, starting after the five
            /// characters of "SEPA ", and enforces no length.
            /// </summary>
            public string GetSepaIdIfExists()
            {
                StringBuilder sbDpRef = new StringBuilder();
                if (!String.IsNullOrEmpty(Memo) && Memo.Contains("SEPA "))
                {
                    for (int i = Memo.IndexOf("SEPA ") + 5; i < Memo.Length; i++)
                    {
                        if (Char.IsNumber(Memo[i]))
                            sbDpRef.Append(Memo[i]);
                        else
                            break;
                    }
                }
                return (sbDpRef.ToString());
            }

            /// <summary>
            /// Posting must not be null, since FindPatientId is called on it: once for the test and
            /// again for the name lookup.
            /// </summary>
            public string GetTradingDebtorOnDemand()
            {
                if (Posting.FindPatientId() != 0)
                    return (Patient.GetName(Posting.FindPatientId()));
                return ("");
            }

            public bool TradingDebtorOnDemandExist()
            {
                if (Posting.FindPatientId() != 0)
                    return (true);
                return (false);
            }

            /// <summary>
            /// The debit side is checked first, so when both accounts are insurance collective
            /// accounts the name comes from DebitAccount.
            /// </summary>
            public string GetInsuranceDebtorOnDemand()
            {
                if (Account.IsInsDebtorCollectiveInflow(DebitAccount) ||
                    Account.IsInsDebtorCollectiveOutflow(DebitAccount))
                {
                    return
                        ClearingOffice.GetName(Account.GetInsClearingId(DebitAccount),
                                               Account.IsClearingOffice(DebitAccount));
                }
                else if (Account.IsInsDebtorCollectiveInflow(CreditAccount) ||
                         Account.IsInsDebtorCollectiveOutflow(CreditAccount))
                {
                    return
                        ClearingOffice.GetName(Account.GetInsClearingId(CreditAccount),
                                               Account.IsClearingOffice(CreditAccount));
                }
                return ("");
            }

            /// <summary>
            /// True when either side is a club account, or an account that is both a financial
            /// offset and trading.
            /// </summary>
            public bool IsFinancialTradingDebtor()
            {
                if (Account.IsClub(DebitAccount) ||
                    (Account.IsFinancialOffset(DebitAccount) && Account.IsTrading(DebitAccount)))
                    return (true);
                else if (Account.IsClub(CreditAccount) ||
                         (Account.IsFinancialOffset(CreditAccount) && Account.IsTrading(CreditAccount)))
                    return (true);
                return (false);
            }

            public bool IsFinancialInsuranceDebtor()
            {
                if (Account.IsFinancialOffset(DebitAccount) && Account.IsInsurance(DebitAccount))
                    return (true);
                else if (Account.IsFinancialOffset(CreditAccount) && Account.IsInsurance(CreditAccount))
                    return (true);
                return (false);
            }
        }
    }
}
