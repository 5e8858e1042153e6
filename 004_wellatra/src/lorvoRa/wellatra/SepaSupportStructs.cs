using System;

namespace lorvoRa.wellatra
{
    /// <summary>
    /// SEPA Connect structure
    /// </summary>
    public class SepaConnect
    {
        /// <summary>
        /// CutoffDate
        /// </summary>
        public DateTime CutoffDate { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// IBAN
        /// </summary>
        public string IBAN { get; set; }
        /// <summary>
        /// BIC
        /// </summary>
        public string BIC { get; set; }
        /// <summary>
        /// CreditorName
        /// </summary>
        public string CreditorName { get; set; }
        /// <summary>
        /// CreditorID
        /// </summary>
        public string CreditorID { get; set; }
        /// <summary>
        /// MandateKind
        /// </summary>
        public string MandateKind { get; set; }
        /// <summary>
        /// BackwardCompatible
        /// </summary>
        public string BackwardCompatible { get; set; }

        /// <summary>
        /// Is Short
        /// </summary>
        public bool? IsShort()
        {
            // A null or empty kind returns null, so callers can tell an unset mandate kind from a
            // non-short one.
            if (string.IsNullOrEmpty(MandateKind))
                return null;
            // Only the exact, case-sensitive "Short" gives true; any other non-empty value, such
            // as "short", gives false rather than null.
            return MandateKind == "Short" ? true : false;
        }

        /// <summary>
        /// Is Compatible
        /// </summary>
        public bool? IsCompatible()
        {
            if (string.IsNullOrEmpty(BackwardCompatible))
                return null;
            // The match is exact and case-sensitive, so any non-empty value other than "True",
            // including "true", gives false rather than null.
            return BackwardCompatible == "True" ? true : false;
        }
    }

    /// <summary>
    /// SEPA Pair structure
    /// </summary>
    public class SepaPair
    {
        /// <summary>
        /// StoreIndex
        /// </summary>
        public int Store;
        /// <summary>
        /// GlobalIndex
        /// </summary>
        public int Index;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iStore">Store index</param>
        /// <param name="iIndex">Global index</param>
        public SepaPair(int iStore, int iIndex)
        {
            Store = iStore;
            Index = iIndex;
        }
    }
}
