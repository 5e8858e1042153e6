// Stand-in for the commercial Subsembly.Sepa library (Subsembly GmbH): IBAN, BIC and creditor-id capture and checks,
// Latin-1 check and message ids, only the members that lorvoRa's SEPA direct-debit export calls.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Subsembly.Sepa
{
    public class SepaException : Exception
    {
        public SepaException(string message) : base(message) { }
    }

    public class SepaIBAN
    {
        public string IBAN { get; }

        public SepaIBAN(string iban)
        {
            if (!IsValid(iban)) throw new SepaException("Invalid IBAN: " + iban);
            IBAN = iban;
        }

        // Takes an IBAN as typed or printed (spaces, lower case) into its electronic form.
        public static string Capture(string iban) => SepaUtil.Compact(iban);

        public static bool IsValid(string iban) =>
            iban != null && Regex.IsMatch(iban, "^[A-Z]{2}[0-9]{2}[A-Z0-9]{11,30}$") && SepaUtil.Mod97(iban.Substring(4) + iban.Substring(0, 4)) == 1;
    }

    public class SepaBIC
    {
        public string BIC { get; }

        public SepaBIC(string bic)
        {
            if (!IsValid(bic)) throw new SepaException("Invalid BIC: " + bic);
            BIC = bic;
        }

        public static string Capture(string bic) => SepaUtil.Compact(bic);

        // Bank code, country code, location code, optional branch code.
        public static bool IsValid(string bic) => bic != null && Regex.IsMatch(bic, "^[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3})?$");
    }

    public static class SepaCreditorID
    {
        public static string Capture(string creditorId) => SepaUtil.Compact(creditorId);

        // Country code, check digits, creditor business code, national identifier; the check digits cover the national
        // identifier, country code and check digits, as in an IBAN, while the business code is left out.
        internal static bool IsValid(string id) =>
            id != null && Regex.IsMatch(id, "^[A-Z]{2}[0-9]{2}[A-Z0-9]{3}[A-Z0-9]{1,28}$") && SepaUtil.Mod97(id.Substring(7) + id.Substring(0, 4)) == 1;
    }

    public static class SepaUtil
    {
        private static readonly object s_Lock = new object();
        private static string s_LastId;

        public static bool IsLatin1(string text) => text == null || text.All(c => c <= '\u00FF');

        // A message or payment id of at most 35 characters, unique within this process.
        public static string GenerateIdentification(string prefix)
        {
            lock (s_Lock)
            {
                string id;
                do id = prefix + DateTime.Now.ToString("yyyyMMddHHmmssfff"); while (id == s_LastId);
                return s_LastId = id;
            }
        }

        internal static string Compact(string text) =>
            new string((text ?? "").Where(c => !char.IsWhiteSpace(c)).ToArray()).ToUpperInvariant();

        // ISO 7064 mod 97-10 over digits and letters (A = 10 ... Z = 35).
        internal static int Mod97(string text)
        {
            var digits = new StringBuilder();
            foreach (char c in text) digits.Append(char.IsDigit(c) ? (c - '0').ToString() : (c - 'A' + 10).ToString());
            int rest = 0;
            foreach (char d in digits.ToString()) rest = (rest * 10 + (d - '0')) % 97;
            return rest;
        }
    }
}
