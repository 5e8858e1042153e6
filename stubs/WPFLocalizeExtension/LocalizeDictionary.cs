// Stand-in for WPFLocalizeExtension (not served by a registry): the one member WpfNoah sets, the culture of its
// localized texts. WpfNoah's texts come from its own Translator markup extension, so nothing more is needed.
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;
    }
}
