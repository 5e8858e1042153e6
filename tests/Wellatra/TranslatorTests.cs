using wellatra;
using Xunit;

namespace Tests.Wellatra
{
    public class TranslatorTests
    {
        [Fact]
        public void LooksUpTheTextOfTheCultureThenItsLanguageThenEnglishElseTheKey()
        {
            try
            {
                Translator.rUICulture = "de-AT";
                Assert.Equal("Seriennummer", Translator.GetString("SerialNo"));
                Assert.Equal("de", Translator.rUICulture);

                Translator.rUICulture = "fr-FR";
                Assert.Equal("Serial No.", Translator.GetString("SerialNo"));

                Assert.Equal("NoSuchKeyAnywhere", Translator.GetString("NoSuchKeyAnywhere"));
                Assert.Equal("{1} of {0} items", Translator.GetString("NumberOfViewItems"));
            }
            finally { Translator.rUICulture = ""; }
        }

        [Fact]
        public void FallsBackFromTheLocalResourcesToItsOwn()
        {
            try
            {
                Translator.LocalResourceManager = welritra.Properties.Resources.ResourceManager;
                Translator.rUICulture = "de";
                Assert.Equal("Einstellungen", Translator.GetString("Settings"));
                Assert.Equal("NoSuchKeyAnywhere", Translator.GetString("NoSuchKeyAnywhere"));
            }
            finally { Translator.LocalResourceManager = null; Translator.rUICulture = ""; }
        }
    }
}
