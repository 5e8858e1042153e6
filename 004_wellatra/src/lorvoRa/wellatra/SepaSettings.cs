/*
 * Edits and stores the SEPA export settings in a modal WPF dialog. The constructor loads a
 * GarsavikSepaXml object and copies each stored "0"/"1" flag into an s-field and into an
 * unchanging i-field snapshot. It then sets the checkboxes and selects the message format. The
 * checkbox handlers update the s-fields, and Click_OK writes them, the chosen format and the
 * converted remark text back to the XML object and saves it; Click_Save only changes the target
 * directory in memory, so that change reaches disk only when a later OK succeeds. Errors are shown
 * in a message box and, except SepaExportException, logged through HandleException; the static
 * Convert helper truncates and transliterates text for SEPA fields.
 */
using Microsoft.Win32;

using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Subsembly.Sepa;

namespace lorvoRa.wellatra
{
    public partial class SepaSettings: Window
    {
        /// <summary>
        /// Settings document loaded in the constructor; every handler reads or writes its nodes,
        /// and a node that is null is skipped.
        /// </summary>
        private readonly GarsavikSepaXml m_GarsavikSepaXml;
        /// <summary>
        /// Supplies the list bound to the format combo box; list positions serve as SelectedIndex
        /// values, so the binding and every index lookup must use this same instance.
        /// </summary>
        private readonly SepaFormats SepaFormats = new SepaFormats();
        /// <summary>
        /// Help data directory from the registry value GlobDataPath, read once in the constructor;
        /// null when the value is missing.
        /// </summary>
        private readonly string DataPath;
        /// <summary>
        /// Format chosen at load time: the stored one if it is in the list, otherwise the default;
        /// stays empty when the document has no format node.
        /// </summary>
        private readonly string sFormat = string.Empty;

        /// <summary>
        /// Konvertiert ungueltige Zeichen fuer SEPA.
        /// </summary>
        /// <param name="bConvert">Konvertierung flag.</param>
        /// <param name="sOriginalText">Originaler string.</param>
        /// <param name="MaxLength">Maximale laenge.</param>
        /// <returns>Konvertierter string.</returns>
        public static string Convert(bool bConvert, string sOriginalText, int MaxLength)
        {
            var sOut = sOriginalText;
            // Truncation comes before replacement, so the limit applies to the input, not the
            // output: deleted characters make the result shorter, and each backslash or pipe
            // turned into two slashes can make it longer than MaxLength. sOriginalText must not be
            // null and MaxLength must not be negative, or this line or Substring throws.
            if (sOriginalText.Length > MaxLength)
            {
                sOut = sOriginalText.Substring(0, MaxLength);
            }
            // Without conversion the caller gets only the truncated text, e.g. Convert(false,
            // "Größe;Preis", 8) returns "Größe;Pr".
            if (bConvert == false)
            {
                return sOut;
            }
            // Replacements run in order over the whole buffer. Example: Convert(true,
            // "Größe;Preis", 8) truncates to "Größe;Pr", then ö becomes o, ß becomes s and the
            // semicolon a comma, giving "Grose,Pr".
            var sBuilder = new StringBuilder(sOut);
            sBuilder.Replace("Ä", "A");
            sBuilder.Replace("Ö", "O");
            sBuilder.Replace("Ü", "U");
            sBuilder.Replace("ä", "a");
            sBuilder.Replace("ö", "o");
            sBuilder.Replace("ü", "u");
            sBuilder.Replace("ß", "s");
            sBuilder.Replace(";", ",");
            sBuilder.Replace("Á", "A");
            sBuilder.Replace("À", "A");
            sBuilder.Replace("á", "a");
            sBuilder.Replace("à", "a");
            sBuilder.Replace("Í", "I");
            sBuilder.Replace("Ì", "I");
            sBuilder.Replace("í", "i");
            sBuilder.Replace("ì", "i");
            sBuilder.Replace("Ó", "O");
            sBuilder.Replace("Ò", "O");
            sBuilder.Replace("ó", "o");
            sBuilder.Replace("ò", "o");
            sBuilder.Replace("Ú", "U");
            sBuilder.Replace("Ù", "U");
            sBuilder.Replace("ú", "u");
            sBuilder.Replace("ù", "u");
            sBuilder.Replace("É", "E");
            sBuilder.Replace("È", "E");
            sBuilder.Replace("é", "e");
            sBuilder.Replace("è", "e");
            sBuilder.Replace("Ë", "e");
            sBuilder.Replace("ë", "e");
            sBuilder.Replace('@', '.');
            sBuilder.Replace('*', '.');
            sBuilder.Replace('$', '.');
            sBuilder.Replace('%', '.');
            sBuilder.Replace('#', '.');
            sBuilder.Replace('!', '.');
            sBuilder.Replace('=', '.');
            sBuilder.Replace('"', '.');
            sBuilder.Replace('^', '.');
            sBuilder.Replace('_', '-');
            sBuilder.Replace('~', '-');
            sBuilder.Replace('[', '(');
            sBuilder.Replace(']', ')');
            sBuilder.Replace('{', '(');
            sBuilder.Replace('}', ')');
            // These three characters are deleted rather than replaced.
            sBuilder.Replace("&", "");
            sBuilder.Replace("<", "");
            sBuilder.Replace(">", "");
            // Backslash and pipe each become two characters.
            sBuilder.Replace("\\", "//");
            sBuilder.Replace("|", "//");
            return sBuilder.ToString();
        }

        /// <summary>
        /// Current flag values, "0" or "1", loaded from the document in the constructor, changed by
        /// the checkbox handlers and written back by Click_OK; each stays "0" when its node is
        /// missing.
        /// </summary>
        private string sFullID = "0";
        private string sBankID = "0";
        private string sTestID = "0";
        private string sPairID = "0";
        private string sCodeID = "0";
        private string sClubID = "0";
        private string sShowNo = "0";
        private string sMyIBAN = "0";
        private string sDataID = "0";
        private string sLockID = "0";

        /// <summary>
        /// Snapshot of the loaded flag values, set once in the constructor; the FullID, BankID,
        /// DataID and LockID handlers compare against it to decide whether to show the
        /// SEPAMessage_04 notice.
        /// </summary>
        private readonly string iFullID = "0";
        private readonly string iBankID = "0";
        private readonly string iTestID = "0";
        private readonly string iPairID = "0";
        private readonly string iCodeID = "0";
        private readonly string iClubID = "0";
        private readonly string iShowNo = "0";
        private readonly string iMyIBAN = "0";
        private readonly string iDataID = "0";
        private readonly string iLockID = "0";

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="Parent">SepaView Object</param>
        /// <param name="noThrow">If true then no exception is thrown on an outdated format.</param>
        public SepaSettings(SepaView Parent, bool noThrow = false)
        {
            InitializeComponent();

            // Owner keeps the dialog tied to the SepaView window that opened it.
            Owner = Parent;

            DataPath = Registry.GetValue(@"HKEY_CURRENT_USER\Software\GARSAVIK\Config\", "GlobDataPath", null) as string;

            SepaMessage.ItemsSource = SepaFormats.Formats;

            // Passes false when FileExist reports an existing file and true otherwise.
            m_GarsavikSepaXml = GarsavikSepaXml.FileExist() ? new GarsavikSepaXml(false) : new GarsavikSepaXml(true);

            if (m_GarsavikSepaXml.m_Format != null)
            {
                // A stored format no longer in the list is replaced by the default and reported to
                // the user; unless noThrow is set, the constructor then throws SepaExportException
                // after the message, so the remaining fields and checkboxes are never set.
                if (SepaFormats.Formats.Contains(m_GarsavikSepaXml.m_Format.Value))
                {
                    sFormat = m_GarsavikSepaXml.m_Format.Value;
                }
                else
                {
                    sFormat = SepaFormats.GetDefaultFormat();
                    MessageBox.Show(
                        string.Format(
                            global::wellatra.Translator.GetString("SepaFormatPreassigned")
                            , sFormat
                        )
                        , "SEPA"
                    );

                    if (!noThrow)
                    {
                        throw new SepaExportException("Old sepa format.");
                    }
                }
            }
            // Each flag overrides its "0" default only when its node exists.
            if (m_GarsavikSepaXml.m_FullId != null)
            {
                sFullID = m_GarsavikSepaXml.m_FullId.Value;
            }
            if (m_GarsavikSepaXml.m_BankId != null)
            {
                sBankID = m_GarsavikSepaXml.m_BankId.Value;
            }
            if (m_GarsavikSepaXml.m_TestId != null)
            {
                sTestID = m_GarsavikSepaXml.m_TestId.Value;
            }
            if (m_GarsavikSepaXml.m_PairId != null)
            {
                sPairID = m_GarsavikSepaXml.m_PairId.Value;
            }
            if (m_GarsavikSepaXml.m_CodeId != null)
            {
                sCodeID = m_GarsavikSepaXml.m_CodeId.Value;
            }
            if (m_GarsavikSepaXml.m_ClubId != null)
            {
                sClubID = m_GarsavikSepaXml.m_ClubId.Value;
            }
            if (m_GarsavikSepaXml.m_ShowNo != null)
            {
                sShowNo = m_GarsavikSepaXml.m_ShowNo.Value;
            }
            if (m_GarsavikSepaXml.m_MyIban != null)
            {
                sMyIBAN = m_GarsavikSepaXml.m_MyIban.Value;
            }
            if (m_GarsavikSepaXml.m_DataId != null)
            {
                sDataID = m_GarsavikSepaXml.m_DataId.Value;
            }
            if (m_GarsavikSepaXml.m_LockId != null)
            {
                sLockID = m_GarsavikSepaXml.m_LockId.Value;
            }
            if (m_GarsavikSepaXml.m_TextId != null)
            {
                // Stored text is converted with TextIDToAlpha for display; Click_OK applies
                // AlphaToTextID on the way back.
                SEPAText.Text = HelperFunctions.TextIDToAlpha(m_GarsavikSepaXml.m_TextId.Value);
            }

            // FullID is inverted: its box is checked when the stored value is "0", while every
            // other box is checked on "1"; CheckBoxFullID_Clicked keeps the same inversion.
            FullID.IsChecked = (sFullID == "0");
            BankID.IsChecked = (sBankID == "1");
            TestID.IsChecked = (sTestID == "1");
            PairID.IsChecked = (sPairID == "1");
            CodeID.IsChecked = (sCodeID == "1");
            ClubID.IsChecked = (sClubID == "1");
            MyIBAN.IsChecked = (sMyIBAN == "1");
            ShowNo.IsChecked = (sShowNo == "1");
            DataID.IsChecked = (sDataID == "1");
            LockID.IsChecked = (sLockID == "1");

            // Snapshot taken after loading so the handlers can tell a real change from toggling
            // back to the loaded value.
            iFullID = sFullID;
            iBankID = sBankID;
            iTestID = sTestID;
            iPairID = sPairID;
            iCodeID = sCodeID;
            iClubID = sClubID;
            iShowNo = sShowNo;
            iMyIBAN = sMyIBAN;
            iDataID = sDataID;
            iLockID = sLockID;

            // Normally sFormat is in the list, so this selects it and returns; the switch below
            // handles a value not found, including the empty string when there is no format node.
            var iIndex = SepaFormats.Formats.IndexOf(sFormat);
            if (0 <= iIndex)
            {
                SepaMessage.SelectedIndex = iIndex;
                return;
            }

            // Maps the listed older identifiers to their successor entry; any other value selects
            // the first list entry. If a successor is missing, IndexOf gives -1, which leaves
            // nothing selected and makes Click_OK reject the index.
            switch (sFormat)
            {
                case "Generic pain.008.001.01":
                    SepaMessage.SelectedIndex = SepaFormats.Formats.IndexOf("Generic pain.008.001.02");
                    break;
                case "urn:sepade:xsd:pain.008.001.01":
                    SepaMessage.SelectedIndex = SepaFormats.Formats.IndexOf("urn:sepade:xsd:pain.008.001.02");
                    break;
                case "urn:swift:xsd:$pain.008.002.01":
                    SepaMessage.SelectedIndex = SepaFormats.Formats.IndexOf("urn:swift:xsd:$pain.008.002.02");
                    break;
                case "APC:STUZZA:payments:ISO:pain:008:001:01:austrian:002":
                    SepaMessage.SelectedIndex = SepaFormats.Formats.IndexOf("APC:STUZZA:payments:ISO:pain:008:001:02:001:austrian:002");
                    break;
                default:
                    SepaMessage.SelectedIndex = 0;
                    break;
            }
        }

        /// <summary>
        /// Writes the dialog state into the document and saves it; the window closes with
        /// DialogResult true only when every step succeeds, otherwise it stays open after showing
        /// the error.
        /// </summary>
        private void Click_OK(object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_GarsavikSepaXml == null)
                {
                    throw new Exception("Garsavik sepa xml ist null.");
                }

                if (m_GarsavikSepaXml.m_Format != null)
                {
                    // Guards the list lookup below; SelectedIndex is -1 when nothing is selected.
                    if (0 > SepaMessage.SelectedIndex || SepaMessage.SelectedIndex >= SepaFormats.Formats.Count)
                    {
                        throw new Exception("Index passt nicht zur Formatliste.");
                    }

                    // The format is saved only when the document has a format node.
                    m_GarsavikSepaXml.m_Format.Value = SepaFormats.Formats[SepaMessage.SelectedIndex];
                }
                if (m_GarsavikSepaXml.m_FullId != null)
                {
                    m_GarsavikSepaXml.m_FullId.Value = sFullID;
                }
                if (m_GarsavikSepaXml.m_BankId != null)
                {
                    m_GarsavikSepaXml.m_BankId.Value = sBankID;
                }
                if (m_GarsavikSepaXml.m_TestId != null)
                {
                    m_GarsavikSepaXml.m_TestId.Value = sTestID;
                }
                if (m_GarsavikSepaXml.m_PairId != null)
                {
                    m_GarsavikSepaXml.m_PairId.Value = sPairID;
                }
                if (m_GarsavikSepaXml.m_CodeId != null)
                {
                    m_GarsavikSepaXml.m_CodeId.Value = sCodeID;
                }
                if (m_GarsavikSepaXml.m_ClubId != null)
                {
                    m_GarsavikSepaXml.m_ClubId.Value = sClubID;
                }
                if (m_GarsavikSepaXml.m_ShowNo != null)
                {
                    m_GarsavikSepaXml.m_ShowNo.Value = sShowNo;
                }
                if (m_GarsavikSepaXml.m_MyIban != null)
                {
                    m_GarsavikSepaXml.m_MyIban.Value = sMyIBAN;
                }
                if (m_GarsavikSepaXml.m_DataId != null)
                {
                    m_GarsavikSepaXml.m_DataId.Value = sDataID;
                }
                if (m_GarsavikSepaXml.m_LockId != null)
                {
                    m_GarsavikSepaXml.m_LockId.Value = sLockID;
                }
                if (m_GarsavikSepaXml.m_TextId != null)
                {
                    m_GarsavikSepaXml.m_TextId.Value = HelperFunctions.AlphaToTextID(SEPAText.Text);
                }
                Environment.EventLog.Information("Exportiere Sepa xml.");
                m_GarsavikSepaXml.Save();
                Environment.EventLog.Information("Sepa xml erfolgreich exportiert.");
            }
            catch (SepaExportException ex)
            {
                // SepaExportException messages are shown without being logged; all other
                // exceptions are also written to the event log.
                MessageBox.Show(ex.Message, "SEPA");
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SEPA");
                HandleException(ex);
                return;
            }

            // Reached only after Save returned; setting DialogResult closes the modal dialog.
            DialogResult = true;
            e.Handled = true;
        }

        /// <summary>
        /// Writes one error entry combining source, message, target method and stack trace,
        /// substituting a fixed text for each value that is null.
        /// </summary>
        private void HandleException(Exception ex)
        {
            var sExceptionMessage = ex.Message;
            var sSource = string.Empty;
            // Reading Source is wrapped so that a throwing getter does not stop the log entry;
            // sSource then stays empty.
            try
            {
                sSource = ex.Source;
            }
            catch (Exception)
            {
                // ignored
            }
            const string sNothingWasThrowned = "Unbekanntes Objekt.";
            sSource = sSource ?? sNothingWasThrowned;
            var sExceptionStackTrace = ex.StackTrace ?? "Kein Stacktrace.";
            var tt = ex.TargetSite;
            var sTargetSite = tt == null ? "Unbekanntes Ziel." : tt.ToString();

            Environment.EventLog.Error("Sepafehler: "
                + sSource
                + ". Mit Nachricht: "
                + sExceptionMessage
                + ". Von Ziel: "
                + sTargetSite
                + ". Mit Stacktrace: "
                + sExceptionStackTrace
            );
        }

        private void Click_Cancel(object sender, RoutedEventArgs e)
        {
            // Closes without calling Save, so flag and target directory changes made in this
            // dialog are not written.
            DialogResult = false;
            e.Handled = true;
        }

        /// <summary>
        /// Save-Button.
        /// </summary>
        private void Click_Save(object sender, RoutedEventArgs e)
        {
            // Lets the user pick an export folder and stores it in the document's target directory
            // node; it reaches disk only through a later Click_OK.
            try
            {
                var productPath = string.Empty;
                if (GarsavikSepaXml.FileExist() == true)
                {
                    if (m_GarsavikSepaXml.m_TimeSpan != null)
                    {
                        // ReSharper disable once UnusedVariable
                        var iTimeSpan = int.Parse(m_GarsavikSepaXml.m_TimeSpan.Value);
                    }
                    if (m_GarsavikSepaXml.m_TargetDir != null)
                    {
                        productPath = m_GarsavikSepaXml.m_TargetDir.Value;
                    }
                }
                // A stored target whose parent directory no longer exists falls back to the
                // registry ExePath value.
                if (productPath != "" && Directory.Exists(Path.GetDirectoryName(productPath)) == false)
                {
                    // When user changes path then directory must exists.
                    productPath = Registry.GetValue(@"HKEY_CURRENT_USER\Software\GARSAVIK\Config\", "ExePath", null) as string;
                }
                // Also falls back when no target was stored or the document file does not exist.
                if (productPath == null || productPath == "")
                {
                    productPath = Registry.GetValue(@"HKEY_CURRENT_USER\Software\GARSAVIK\Config\", "ExePath", null) as string;
                }

                Microsoft.Win32.SaveFileDialog dlg = null;
                // InitialDirectory is the directory part of productPath, so a stored path ending
                // in a backslash such as C:\Export\ opens C:\Export itself.
                dlg = new Microsoft.Win32.SaveFileDialog
                {
                    DefaultExt = ".xml",
                    Filter = "SEPA documents (.xml)|*.xml",
                    FileName = "MySEPA_Export.xml",
                    InitialDirectory = Path.GetDirectoryName(productPath)
                };
                var bResult = dlg.ShowDialog();
                if (bResult == true)
                {
                    // Only the folder of the chosen file is kept; the file name is discarded.
                    productPath = Path.GetDirectoryName(dlg.FileName);
                    // The trailing backslash keeps the stored value a folder:
                    // Path.GetDirectoryName("C:\Export\") returns "C:\Export", so the next
                    // Click_Save opens that folder rather than its parent.
                    productPath = productPath + @"\";
                    if (m_GarsavikSepaXml.m_TargetDir != null)
                    {
                        m_GarsavikSepaXml.m_TargetDir.Value = productPath;
                    }
                }
            }
            catch (SepaExportException ex)
            {
                MessageBox.Show(ex.Message, "SEPA");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SEPA");
                HandleException(ex);
            }
        }

        /// <summary>
        /// Checked maps to "0" here, the inverse of the other boxes, matching the constructor.
        /// </summary>
        private void CheckBoxFullID_Clicked(object sender, RoutedEventArgs e)
        {
            if (FullID.IsChecked == true)
            {
                sFullID = "0";
            }
            else
            {
                sFullID = "1";
            }
            // The notice appears whenever the new value differs from the loaded one, so two clicks
            // in a row show it only on the first.
            if (iFullID != sFullID)
            {
                var wTextBlock = (TextBlock)FindResource("SEPAMessage_04");
                MessageBox.Show(wTextBlock.Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Unchecked maps to "0"; as with FullID, a change from the loaded value shows the
        /// SEPAMessage_04 notice.
        /// </summary>
        private void CheckBoxBankID_Clicked(object sender, RoutedEventArgs e)
        {
            if (BankID.IsChecked == true)
            {
                sBankID = "1";
            }
            else
            {
                sBankID = "0";
            }
            if (iBankID != sBankID)
            {
                var wTextBlock = (TextBlock)FindResource("SEPAMessage_04");
                MessageBox.Show(wTextBlock.Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// TestID, PairID, CodeID, ClubID, ShowNo and MyIBAN only record the new value, with no
        /// notice.
        /// </summary>
        private void CheckBoxTestID_Clicked(object sender, RoutedEventArgs e)
        {
            if (TestID.IsChecked == true)
            {
                sTestID = "1";
            }
            else
            {
                sTestID = "0";
            }
        }

        private void CheckBoxPairID_Clicked(object sender, RoutedEventArgs e)
        {
            if (PairID.IsChecked == true)
            {
                sPairID = "1";
            }
            else
            {
                sPairID = "0";
            }
        }

        private void CheckBoxCodeID_Clicked(object sender, RoutedEventArgs e)
        {
            if (CodeID.IsChecked == true)
            {
                sCodeID = "1";
            }
            else
            {
                sCodeID = "0";
            }
        }

        private void CheckBoxClubID_Clicked(object sender, RoutedEventArgs e)
        {
            if (ClubID.IsChecked == true)
            {
                sClubID = "1";
            }
            else
            {
                sClubID = "0";
            }
        }

        private void CheckBoxShowNo_Clicked(object sender, RoutedEventArgs e)
        {
            if (ShowNo.IsChecked == true)
            {
                sShowNo = "1";
            }
            else
            {
                sShowNo = "0";
            }
        }
        private void CheckBoxMyIBAN_Clicked(object sender, RoutedEventArgs e)
        {
            if (MyIBAN.IsChecked == true)
            {
                sMyIBAN = "1";
            }
            else
            {
                sMyIBAN = "0";
            }
        }

        /// <summary>
        /// Shows the same notice as FullID and BankID when the value differs from the loaded one.
        /// </summary>
        private void CheckBoxDataID_Clicked(object sender, RoutedEventArgs e)
        {
            if (DataID.IsChecked == true)
            {
                sDataID = "1";
            }
            else
            {
                sDataID = "0";
            }
            if (iDataID != sDataID)
            {
                var wTextBlock = (TextBlock)FindResource("SEPAMessage_04");
                MessageBox.Show(wTextBlock.Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Same pattern as DataID: record the value, then show the notice on a change from the
        /// loaded value.
        /// </summary>
        private void CheckBoxLockID_Clicked(object sender, RoutedEventArgs e)
        {
            if (LockID.IsChecked == true)
            {
                sLockID = "1";
            }
            else
            {
                sLockID = "0";
            }
            if (iLockID != sLockID)
            {
                var wTextBlock = (TextBlock)FindResource("SEPAMessage_04");
                MessageBox.Show(wTextBlock.Text, "SEPA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Runs on every text change and only colours the field; Click_OK saves non-Latin-1 text
        /// all the same.
        /// </summary>
        private void Remarks_TextInput(object sender, TextChangedEventArgs e)
        {
            if (SepaUtil.IsLatin1(SEPAText.Text) == false)
            {
                // Text with any character outside Latin-1 turns the background light coral.
                SEPAText.Background = new SolidColorBrush(Colors.LightCoral);
            }
            else
            {
                // Otherwise restores the fixed opaque colour RGB(220,227,239).
                var c = new Color
                {
                    A = 255,
                    R = 220,
                    G = 227,
                    B = 239
                };
                SEPAText.Background = new SolidColorBrush(c);
            }
        }

        /// <summary>
        /// Neuer HelpButton.
        /// </summary>
        private void Click_Help(object sender, RoutedEventArgs e)
        {
            try
            {
                // DataPath is read from the registry in the constructor; if it is null, string
                // concatenation treats it as empty and the path becomes relative.
                var sPath = this.DataPath + @"HDB\\" + @"iprohelp.chm";
                // Opens the named topic inside the compiled help file; failures are shown and
                // logged.
                System.Windows.Forms.Help.ShowHelp(null, sPath, "asue_sepa-export_einstellungen.html");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SEPA");
                HandleException(ex);
            }
        }
    }
}
