/*
 * Holds one SEPA direct-debit record as public fields keyed by DBKey, plus two static helpers that
 * call into Module1. LanguageIdAsString passes the result of afpc to npc. Login stores the result
 * of afpd in its ref argument.
 */
using System;


namespace lorvoRa.bradelor
{
    public partial class SepaEntry
    {
        public static ValueType Offset1900;
        public uint DBKey = 0;
        public string Patient;
        public string Clubmark;
        public string DebtorName;
        public string DebtorIBAN;
        public string DebtorBIC;
        public string CreditorName;
        public string CreditorIBAN;
        public string CreditorBIC;
        public string CreditorID;
        public string Mandate;
        public string Remarks;
        public string End2End;
        public string Amount;
        public string OrderNo;
        public Int32 Status;
        public Boolean IsSigned;
        public string LastPosting;
        public string DateOfSignature;
        public Int32 Rejected;
        public static unsafe string LanguageIdAsString()
        {
            return Module1.npc(Module1.afpc());
        }
        /// <summary>
        /// DBKey is the only field set here; the string fields stay null until they are assigned.
        /// </summary>
        public SepaEntry( uint aDBKey)
        {
            DBKey = aDBKey;
        }                
        public static void Login(ref bool IsLoggedIn)
        {
            IsLoggedIn = Module1.afpd();
        }
    }
}
