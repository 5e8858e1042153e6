/*
 * Adds a substring test that takes a StringComparison, so callers can choose case and culture
 * rules for the search.
 */
using System;

namespace lorvoRa
{
    public static class StringExtensions
    {
        public static bool Contains(this string str, string substring, StringComparison comp)
        {
            // A null substring or an undefined comparison value throws before any search runs.
            if (substring == null)
                throw new ArgumentNullException("substring",
                                                "substring cannot be null.");
            else if (!Enum.IsDefined(typeof(StringComparison), comp))
                throw new ArgumentException("comp is not a member of StringComparison",
                                            "comp");

            // IndexOf returns -1 when absent; an empty substring gives 0, so it always counts as
            // found.
            return str.IndexOf(substring, comp) >= 0;
        }
    }
}
