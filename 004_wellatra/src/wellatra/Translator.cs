using System;
using System.Linq;
using System.Text;
using System.Windows.Markup;
using System.Resources;

namespace wellatra
{
    public class Translator : System.Windows.Markup.MarkupExtension
    {
        private string Identifier = string.Empty;
        /// <summary>
        /// Static and shared by every Translator. When set, it is searched before the built-in
        /// resources.
        /// </summary>
        private static System.Resources.ResourceManager ContextualResources = null;
        public static string rUICulture = "";

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public Translator()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Input">The Identifier</param>
        public Translator(string Input)
        {
            Identifier = Input;
        }
        #endregion

        /// <summary>
        /// Gets or sets the label/Identifier
        /// </summary>
        public string Label
        {
            get { return Identifier; }
            set { Identifier = value; }
        }

        /// <summary>
        /// Gets or sets the resource manager
        /// </summary>
        public static System.Resources.ResourceManager LocalResourceManager
        {
            get { return ContextualResources; }
            set { ContextualResources = value; }
        }

        /// <summary>
        /// Naive way to determine if the CurrentUICulture is de-DE or de-AT or anything with de in it
        /// </summary>
        /// <returns></returns>
        public static bool IsGerman()
        {
            // Ordinal, case-sensitive substring match anywhere in rUICulture; null or empty gives
            // false.
            if (!string.IsNullOrEmpty(rUICulture) && rUICulture.Contains("de"))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// string encoding converter
        /// </summary>
        /// <param name="SourceString"></param>
        /// <param name="From"></param>
        /// <param name="To"></param>
        /// <returns></returns>
        public static string StringConverter(string SourceString, Encoding From, Encoding To)
        {
            // Round trip: encode in From, convert the bytes to To, decode with To. Characters
            // either encoding cannot represent go through that encoding's fallback.
            byte[] enc = From.GetBytes(SourceString);
            byte[] dec = Encoding.Convert(From, To, enc);
            char[] arrTo = new char[To.GetCharCount(dec, 0, dec.Length)];
            To.GetChars(dec, 0, dec.Length, arrTo, 0);
            return new string(arrTo);
        }

        /// <summary>
        /// Get the string from the resource repository, simple with fallback
        /// </summary>
        /// <param name="Identifier"></param>
        /// <returns></returns>
        public static string GetString(string Identifier)
        {
            // Lookup order; the first non-empty result wins. The keys are "IDS_<id>_<culture>",
            // then the two-letter neutral key, then "_en", then the bare key. They are searched in
            // LocalResourceManager when it is set, otherwise in the built-in resources. E.g. Label
            // "Save" with rUICulture "de-AT" tries IDS_Save_de-AT, IDS_Save_de, IDS_Save_en,
            // IDS_Save.
            string ResolvedString = ContextualResources != null ? ContextualResources.GetString("IDS_" + Identifier + "_" + rUICulture) : wellatra.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier + "_" + rUICulture);
            if (!string.IsNullOrEmpty(ResolvedString))
            {
                return ResolvedString;
            }
            // search for the neutral variant
            string NeutralCulture = rUICulture;
            // Only a five-character name such as "de-AT" is cut to its two-letter prefix. "de" or
            // "zh-Hans" pass unchanged, so the neutral lookup then repeats the first key.
            if (NeutralCulture.Length == 5)
            {
                NeutralCulture = NeutralCulture.Substring(0, 2);
            }
            ResolvedString = ContextualResources != null ? ContextualResources.GetString("IDS_" + Identifier + "_" + NeutralCulture) : wellatra.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier + "_" + NeutralCulture);
            if (!string.IsNullOrEmpty(ResolvedString))
            {
                return ResolvedString;
            }
            // e.g. if cs-CZ was not found look for the default language string in the contextual resource
            ResolvedString = ContextualResources != null ? ContextualResources.GetString("IDS_" + Identifier + "_en") : wellatra.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier + "_en");
            if (!string.IsNullOrEmpty(ResolvedString))
            {
                return ResolvedString;
            }
            // e.g. if the default language was not found look for the string without suffix
            ResolvedString = ContextualResources != null ? ContextualResources.GetString("IDS_" + Identifier) : wellatra.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier);
            if (!string.IsNullOrEmpty(ResolvedString))
            {
                return ResolvedString;
            }
            // same thing in the string resources with the language name
            if (ContextualResources != null)
            {
                ResolvedString = wellatra.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier + "_" + NeutralCulture);
            }
            if (!string.IsNullOrEmpty(ResolvedString))
            {
                return ResolvedString;
            }
            // same thing with the default language name
            if (ContextualResources != null)
            {
                ResolvedString = wellatra.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier + "_en");
            }
            if (!string.IsNullOrEmpty(ResolvedString))
            {
                return ResolvedString;
            }
            // ok, last chance - check resources without suffix
            if (ContextualResources != null)
            {
                ResolvedString = wellatra.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier);
            }
            if (!string.IsNullOrEmpty(ResolvedString))
            {
                return ResolvedString;
            }
            // An empty resource value counts as missing. When nothing resolves, the identifier
            // itself is returned, so a missing string shows up as its key rather than as blank
            // text.
            return Identifier;

        }



        /// <summary>
        /// Overloaded function to bind the XAML identifier to the resource
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Resolved once, when the XAML is loaded. Changing rUICulture or LocalResourceManager
            // later does not update elements already built.
            return GetString(Identifier);
        }
    }
}
