/*
 * Tests the fallback chain of Translator.GetString and its static culture and local resource
 * manager settings. These settings are shared by all callers, so each test resets them in finally.
 */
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
                // The culture property returns the value as it was set, de-AT, while the text
                // comes from the German resources.
                Translator.rUICulture = "de-AT";
                Assert.Equal("Seriennummer", Translator.GetString("SerialNo"));
                Assert.Equal("de-AT", Translator.rUICulture);

                Translator.rUICulture = "fr-FR";
                // There is no French text for this key, so the English one is returned.
                Assert.Equal("Serial No.", Translator.GetString("SerialNo"));

                // A key that exists in no resource is returned unchanged.
                Assert.Equal("NoSuchKeyAnywhere", Translator.GetString("NoSuchKeyAnywhere"));
                Assert.Equal("{1} of {0} items", Translator.GetString("NumberOfViewItems"));
                // the audit test report formats the period with its two dates (AuditDialog)
                Assert.Equal("Reporting period: 1 May to 31 May", string.Format(Translator.GetString("ReportingPeriodFromTo"), "1 May", "31 May"));
            }
            finally { Translator.rUICulture = ""; }
        }

        [Fact]
        public void FallsBackFromTheLocalResourcesToItsOwn()
        {
            try
            {
                // as NoahCtrl's App joins its own texts
                Translator.LocalResourceManager = global::NoahCtrl.Properties.Resources.ResourceManager;
                Translator.rUICulture = "de";
                Assert.Equal("lorvoRa Noah setup", Translator.GetString("lorvoRa_NoahSetup"));
                Assert.Equal("Einstellungen", Translator.GetString("Settings"));
                Assert.Equal("NoSuchKeyAnywhere", Translator.GetString("NoSuchKeyAnywhere"));
            }
            finally { Translator.LocalResourceManager = null; Translator.rUICulture = ""; }
        }
    }
}
