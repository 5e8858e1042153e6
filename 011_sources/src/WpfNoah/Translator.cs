using System;
using System.Text;
using System.Resources;
using System.Windows.Markup;

namespace WpfNoah
{
    public class Translator : MarkupExtension
    {
        /// <summary>
        /// Shared by every lookup. While it is empty, the first key ends in "_", e.g. "IDS_Save_".
        /// </summary>
        public static string sUILanguage = "";
        public string Label
        {
            set { Identifier = value; }
            get { return Identifier; }
        }
        private string Identifier = String.Empty;

        public Translator()
        {
            
        }

        /// <summary>
        /// Receives the positional argument written in markup.
        /// </summary>
        public Translator(string Input)
        {
            this.Identifier = Input;
        }

        /// <summary>
        /// Lookup order is "IDS_&lt;id&gt;_&lt;sUILanguage&gt;", then "IDS_&lt;id&gt;_en", then
        /// "IDS_&lt;id&gt;", and finally the identifier itself. For "Save" with language "de", that
        /// is IDS_Save_de, IDS_Save_en, IDS_Save, then "Save". Empty resource values count as
        /// missing.
        /// </summary>
        public static string GetString(string Identifier)
        {
            string Result = String.Empty;

            // get the culture
            Result = WpfNoah.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier + "_" + sUILanguage);

            // check if the returned string is null
            if (!String.IsNullOrEmpty(Result))
            {
                return Result;
            }

            Result = WpfNoah.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier + "_en");
            if (!String.IsNullOrEmpty(Result))
            {
                return Result;
            }

            Result = WpfNoah.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier);

            // check if the returned string is null
            if (!String.IsNullOrEmpty(Result))
            {
                return Result;
            }
            // return the unknown string
            return Identifier;
        }


        /// <summary>
        /// Repeats the lookup in GetString, so both must change together. The result is fixed when
        /// the markup is parsed, so a later change to sUILanguage leaves it unchanged.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // the result string
            string Result = String.Empty;

            // get the culture
            Result = WpfNoah.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier + "_" + sUILanguage);

            // check if the returned string is null
            if (!String.IsNullOrEmpty(Result))
            {
                return Result;
            }

            // english fall back
            Result = WpfNoah.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier + "_en");

            // check if the returned string is null
            if (!String.IsNullOrEmpty(Result))
            {
                return Result;
            }

            Result = WpfNoah.Properties.Resources.ResourceManager.GetString("IDS_" + Identifier);

            // check if the returned string is null
            if (!String.IsNullOrEmpty(Result))
            {
                return Result;
            }
            // return the unknown string
            return Identifier;
        }
    }
}
