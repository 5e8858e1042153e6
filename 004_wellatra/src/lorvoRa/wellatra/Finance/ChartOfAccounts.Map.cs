namespace lorvoRa.wellatra.Finance
{
    // The Map*Kind pieces that Traverse calls and no file of the first commit holds. Traverse hands them the
    // collective account with its tax and kind offsets already taken off (S == B): the result is that account
    // on the debit or credit side of the requested code, as MapRevenueKind/MapPurchaseKind return theirs.
    public partial class ChartOfAccounts
    {
        /// <summary>
        /// S is not read here; only B and the side of ulCode decide the result, so the VAT,
        /// receivable and payable kinds all map the same way.
        /// </summary>
        private ulong MapVatKind(ulong ulCode, ulong S, ulong B)
        {
            // Any code that is not on the debit side yields the credit form of B.
            if (!Account.IsDebit(ulCode)) return Account.CreateCredit(B);
            return Account.CreateDebit(B);
        }

        private ulong MapReceivableKind(ulong ulCode, ulong S, ulong B)
        {
            if (!Account.IsDebit(ulCode)) return Account.CreateCredit(B);
            return Account.CreateDebit(B);
        }

        private ulong MapPayableKind(ulong ulCode, ulong S, ulong B)
        {
            if (!Account.IsDebit(ulCode)) return Account.CreateCredit(B);
            return Account.CreateDebit(B);
        }
    }
}
