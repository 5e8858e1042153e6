/*
 * Maps an account code to a new code from a selector value S and a base value B. For revenue, the
 * first matching pair of a category test and a rate-or-locked test on S picks a branch. That
 * branch lowers B by fixed amounts wherever the Account predicates on B hold, then rebuilds it
 * with the category and rate wrappers named by the branch. Expense mapping leaves B as it is and
 * wraps it with the first rate-or-locked flag found on S. In both methods, ulCode decides only
 * whether the result is wrapped as credit or debit, and 0 is returned when S matches none of the
 * tested combinations.
 */
using System.Data.SqlClient;

namespace lorvoRa.wellatra.Finance
{
	public partial class ChartOfAccounts 
	{
		/// <summary>
		/// The twenty branches are tested top to bottom and the first match returns. If S passes
		/// more than one category test, collective wins over trading, then insurance, then
		/// discount, then sales item. Within a category, locked wins over standard rated, reduced
		/// and zero rated. Every branch runs the same steps on B and differs only in the two Create
		/// wrappers it applies at the end.
		/// </summary>
		private ulong MapRevenueKind(ulong ulCode, ulong S, ulong B)
		{
			#region Discount of Collective

			//
			// Handling discount-types that are locked on collective
			//
			if (Account.IsCollective(S) && Account.IsLocked(S))
			{
				// These three tests run in sequence on the changing B, so each later test sees the
				// value already lowered by an earlier one. For example, if IsStandardRated(B)
				// holds, B drops by 10 before IsReduced is asked about the new value.
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				// The category steps follow the rate steps, so the rate subtractions can change
				// which category tests hold on B. Nothing restores B afterwards, so the rebuilt
				// code starts from whatever is left after all seven checks.
				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				// The wrappers apply from the inside out: CreateCollective on the stripped B, then
				// CreateLocked, then CreateCredit or CreateDebit. The side is chosen from ulCode
				// alone, and any code for which IsDebit is false gets the credit wrapper.
				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateLocked(Account.CreateCollective(B)));
				return Account.CreateDebit(Account.CreateLocked(Account.CreateCollective(B)));
			}

			//
			// Handling discount-types that are standard_rated on collective
			//
			if (Account.IsCollective(S) && Account.IsStandardRated(S))
			{
				// Same stripping as in the locked-collective branch; only the final wrapper
				// changes to standard rated.
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				// Same debit/credit split as above, with CreateStandardRated in place of
				// CreateLocked.
				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateStandardRated(Account.CreateCollective(B)));
				return Account.CreateDebit(Account.CreateStandardRated(Account.CreateCollective(B)));
			}

			//
			// Handling discount-types that are reduced on collective
			//
			if (Account.IsCollective(S) && Account.IsReduced(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateReduced(Account.CreateCollective(B)));
				return Account.CreateDebit(Account.CreateReduced(Account.CreateCollective(B)));
			}

			//
			// Handling discount-types that are zero_rated on collective
			//
			if (Account.IsCollective(S) && Account.IsZeroRated(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateZeroRated(Account.CreateCollective(B)));
				return Account.CreateDebit(Account.CreateZeroRated(Account.CreateCollective(B)));
			}
			
			#endregion
			
			#region Discount of Trading

			//
			// Handling discount-types that are locked on trading
			//
			if (Account.IsTrading(S) && Account.IsLocked(S))
			{
				// The trading group repeats the stripping steps used for collective. A locked
				// trading S reaches this branch only if IsCollective(S) was false, since the
				// collective branches were tested first.
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				// CreateTrading replaces CreateCollective as the innermost wrapper here, and it is
				// applied to the stripped B.
				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateLocked(Account.CreateTrading(B)));
				return Account.CreateDebit(Account.CreateLocked(Account.CreateTrading(B)));
			}

			//
			// Handling discount-types that are standard_rated on trading
			//
			if (Account.IsTrading(S) && Account.IsStandardRated(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateStandardRated(Account.CreateTrading(B)));
				return Account.CreateDebit(Account.CreateStandardRated(Account.CreateTrading(B)));
			}

			//
			// Handling discount-types that are reduced on trading
			//
			if (Account.IsTrading(S) && Account.IsReduced(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateReduced(Account.CreateTrading(B)));
				return Account.CreateDebit(Account.CreateReduced(Account.CreateTrading(B)));
			}

			//
			// Handling discount-types that are zero_rated on trading
			//
			if (Account.IsTrading(S) && Account.IsZeroRated(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateZeroRated(Account.CreateTrading(B)));
				return Account.CreateDebit(Account.CreateZeroRated(Account.CreateTrading(B)));
			}
			
			#endregion
			
			#region Discount of Insurance

			//
			// Handling discount-types that are locked on insurance
			//
			if (Account.IsInsurance(S) && Account.IsLocked(S))
			{
				// An insurance S reaches this branch only when none of the collective or trading
				// combinations matched S.
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				// The result is built from the stripped B with CreateInsurance innermost, then
				// CreateLocked, then the side wrapper chosen from ulCode.
				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateLocked(Account.CreateInsurance(B)));
				return Account.CreateDebit(Account.CreateLocked(Account.CreateInsurance(B)));
			}

			//
			// Handling discount-types that are standard_rated on insurance
			//
			if (Account.IsInsurance(S) && Account.IsStandardRated(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateStandardRated(Account.CreateInsurance(B)));
				return Account.CreateDebit(Account.CreateStandardRated(Account.CreateInsurance(B)));
			}

			//
			// Handling discount-types that are reduced on insurance
			//
			if (Account.IsInsurance(S) && Account.IsReduced(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateReduced(Account.CreateInsurance(B)));
				return Account.CreateDebit(Account.CreateReduced(Account.CreateInsurance(B)));
			}

			//
			// Handling discount-types that are zero_rated on insurance
			//
			if (Account.IsInsurance(S) && Account.IsZeroRated(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateZeroRated(Account.CreateInsurance(B)));
				return Account.CreateDebit(Account.CreateZeroRated(Account.CreateInsurance(B)));
			}
			
			#endregion
			
			#region Discount of Discount

			//
			// Handling discount-types that are locked on discount
			//
			if (Account.IsDiscount(S) && Account.IsLocked(S))
			{
				// A discount-category S is handled like the other categories: B loses the same
				// fixed amounts under the same predicate order.
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				// The result is rebuilt with CreateDiscount innermost, whatever discount-related
				// amount was removed from B above.
				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateLocked(Account.CreateDiscount(B)));
				return Account.CreateDebit(Account.CreateLocked(Account.CreateDiscount(B)));
			}

			//
			// Handling discount-types that are standard_rated on discount
			//
			if (Account.IsDiscount(S) && Account.IsStandardRated(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateStandardRated(Account.CreateDiscount(B)));
				return Account.CreateDebit(Account.CreateStandardRated(Account.CreateDiscount(B)));
			}

			//
			// Handling discount-types that are reduced on discount
			//
			if (Account.IsDiscount(S) && Account.IsReduced(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateReduced(Account.CreateDiscount(B)));
				return Account.CreateDebit(Account.CreateReduced(Account.CreateDiscount(B)));
			}

			//
			// Handling discount-types that are zero_rated on discount
			//
			if (Account.IsDiscount(S) && Account.IsZeroRated(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateZeroRated(Account.CreateDiscount(B)));
				return Account.CreateDebit(Account.CreateZeroRated(Account.CreateDiscount(B)));
			}
			
			#endregion
			
			#region Discount of SalesItem

			//
			// Handling discount-types that are locked on salesitem
			//
			if (Account.IsSalesItem(S) && Account.IsLocked(S))
			{
				// The sales-item group is the last one tested, so it is reached only when every
				// earlier category test failed on S.
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateLocked(Account.CreateSalesItem(B)));
				return Account.CreateDebit(Account.CreateLocked(Account.CreateSalesItem(B)));
			}

			//
			// Handling discount-types that are standard_rated on salesitem
			//
			if (Account.IsSalesItem(S) && Account.IsStandardRated(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateStandardRated(Account.CreateSalesItem(B)));
				return Account.CreateDebit(Account.CreateStandardRated(Account.CreateSalesItem(B)));
			}

			//
			// Handling discount-types that are reduced on salesitem
			//
			if (Account.IsSalesItem(S) && Account.IsReduced(S))
			{
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateReduced(Account.CreateSalesItem(B)));
				return Account.CreateDebit(Account.CreateReduced(Account.CreateSalesItem(B)));
			}

			//
			// Handling discount-types that are zero_rated on salesitem
			//
			if (Account.IsSalesItem(S) && Account.IsZeroRated(S))
			{
				// The zero-rated sales-item branch is the last combination tested before the
				// method gives up.
				if (Account.IsStandardRated(B)) B -= 10;
				if (Account.IsReduced(B)) B -= 20;
				if (Account.IsZeroRated(B)) B -= 30;

				if (Account.IsTrading(B)) B -= 2;
				if (Account.IsInsurance(B)) B -= 4;
				if (Account.IsDiscount(B)) B -= 6;
				if (Account.IsSalesItem(B)) B -= 8;

				// This is the last branch that can return a nonzero code for revenue.
				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateZeroRated(Account.CreateSalesItem(B)));
				return Account.CreateDebit(Account.CreateZeroRated(Account.CreateSalesItem(B)));
			}
			
			#endregion

			// If S passes none of the twenty category and rate pairs, the method returns 0, and B
			// and ulCode are not used.
			return 0;
		}

		/// <summary>
		/// Unlike the revenue mapping, B is passed to the wrapper unchanged and S is checked only
		/// for the rate-or-locked flags, not for a category.
		/// </summary>
		private ulong MapExpenseKind(ulong ulCode, ulong S, ulong B)
		{
			// The checks go in the order locked, standard rated, reduced, zero rated, and the
			// first one that holds decides the result. If S passes more than one, the earlier flag
			// wins.
			if (Account.IsLocked(S))
			{
				// The debit or credit side comes from ulCode, as in the revenue mapping: any code
				// for which IsDebit is false gets the credit wrapper.
				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateLocked(B));
				return Account.CreateDebit(Account.CreateLocked(B));
			}
			if (Account.IsStandardRated(S))
			{
				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateStandardRated(B));
				return Account.CreateDebit(Account.CreateStandardRated(B));
			}
			if (Account.IsReduced(S))
			{
				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateReduced(B));
				return Account.CreateDebit(Account.CreateReduced(B));
			}
			if (Account.IsZeroRated(S))
			{
				if (!Account.IsDebit(ulCode)) return Account.CreateCredit(Account.CreateZeroRated(B));
				return Account.CreateDebit(Account.CreateZeroRated(B));
			}
			// The method returns 0 when S passes none of the four rate-or-locked tests.
			return 0;
		}
	}
}
