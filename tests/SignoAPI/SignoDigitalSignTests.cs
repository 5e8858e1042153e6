/*
 * Runs the SignoDigitalSign window on generated one-page PDFs and checks the signature fields the
 * signing library reports. Each test gets a fresh temp folder. When no certificate file sits next
 * to the test host, openssl makes a self-signed PKCS#12 one whose password goes into the app
 * settings, and Dispose removes both. RunForm drives the window on its own STA thread and gives
 * control to a callback once it is shown. ClickSign presses the sign button, and Fields reads back
 * each field's name, status and rectangle.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using SignoAPI;
using Xunit;

namespace Tests.SignoAPI
{
    // run alone: other tests close every open form of the process on Application.Idle
    [CollectionDefinition("SignoAPI windows", DisableParallelization = true)]
    public class SignoApiWindows { }

    // The signing jobs through SignoDigitalSign as the program starts it, under Xvfb, with the stand-in pad and
    // mobile device signing by themselves (SIGNO_AUTOSIGN=1).
    [Collection("SignoAPI windows")]
    public class SignoDigitalSignTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test writes its PDFs and openssl output
        /// to a folder of its own.
        /// </summary>
        readonly string mDir = Path.Combine(Path.GetTempPath(), "signo-" + Guid.NewGuid().ToString("N"));
        // the certificate the program reads next to the running exe (here the test host)
        readonly string mCertificate = Path.Combine(Application.StartupPath, "IPROCP12.FIX");
        /// <summary>
        /// True only when the constructor made the certificate, so Dispose never deletes one that
        /// was already there.
        /// </summary>
        readonly bool mOwnCertificate;
        // a site's own certificate password, set in SignoAPI.exe.config
        readonly string mPassword = Guid.NewGuid().ToString("N");

        public SignoDigitalSignTests()
        {
            Directory.CreateDirectory(mDir);
            // Set for the whole process and not undone in Dispose.
            Environment.SetEnvironmentVariable("SIGNO_AUTOSIGN", "1");
            if (!File.Exists(mCertificate))
            {
                mOwnCertificate = true;
                // Writes key.pem and cert.pem into mDir, the working directory Run uses. The
                // certificate is valid for two days.
                Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=SignoTest -keyout key.pem -out cert.pem");
                // Bundles key and certificate into the certificate file with SHA1/3DES protection,
                // locked by the random password.
                Run("openssl", "pkcs12 -export -inkey key.pem -in cert.pem -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -passout pass:"
                    + mPassword + " -out \"" + mCertificate + "\"");
                SignoHelper.SetAppSetting("CertificatePassword", mPassword);
            }
        }

        public void Dispose()
        {
            Directory.Delete(mDir, true);
            if (mOwnCertificate)
                File.Delete(mCertificate);
        }

        /// <summary>
        /// Reading standard error to the end before WaitForExit stops a full pipe from blocking the
        /// child. A non-zero exit code fails the test.
        /// </summary>
        void Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = mDir, UseShellExecute = false, RedirectStandardError = true });
            p.StandardError.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        // a one-page PDF with the lines in Helvetica
        string MakePdf(string name, params string[] lines)
        {
            // Each line becomes a string operand followed by the ' operator, which moves down one
            // 16-point leading and shows the text. Parentheses are escaped so the string does not
            // end early.
            string text = "BT /F1 12 Tf 72 720 Td 16 TL " + string.Concat(lines.Select(l => "(" + l.Replace("(", "\\(").Replace(")", "\\)") + ") ' ")) + "ET";
            string[] objects = {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>", "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream" };
            var pdf = new StringBuilder("%PDF-1.4\n");
            // ToList runs the lambda at once and in order, so every object is appended and its
            // start recorded before the xref table. The offsets count StringBuilder characters,
            // which equal bytes because the file is written as ASCII.
            var offsets = objects.Select((o, i) => { int at = pdf.Length; pdf.Append(i + 1).Append(" 0 obj\n").Append(o).Append("\nendobj\n"); return at; }).ToList();
            int xref = pdf.Length;
            // Entry 0 is the free-list head. The five objects follow as ten-digit offsets,
            // matching /Size 6.
            pdf.Append("xref\n0 6\n0000000000 65535 f \n").Append(string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            pdf.Append("trailer\n<< /Size 6 /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            string path = Path.Combine(mDir, name);
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
            return path;
        }

        // runs the main window on the PDF as the command line gives it; onShown acts as the user
        static void RunForm(string pdf, Action<SignoDigitalSign> onShown, string uiCulture = "de-DE")
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(uiCulture);
                    // Built with a null argument, then the PDF path is placed in the private
                    // mPdfFileName field by reflection.
                    var form = new SignoDigitalSign(null);
                    typeof(SignoDigitalSign).GetField("mPdfFileName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, pdf);
                    // BeginInvoke queues the callback on the form's message loop, so it runs after
                    // the Shown handlers return.
                    form.Shown += (s, e) => form.BeginInvoke(new Action(() => onShown(form)));
                    Application.Run(form);
                }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // Waits 90 seconds. Because the thread is a background thread, a hung window does not
            // keep the test process alive.
            Assert.True(thread.Join(90000), "SignoDigitalSign did not end (a message box waits?)");
            if (error != null)
                throw new Exception("SignoDigitalSign failed", error);
        }

        static void ClickSign(SignoDigitalSign form)
        {
            // Calls the protected OnClick of the direct child named SignOnPad, which raises its
            // Click handlers without mouse input.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.Controls["SignOnPad"], new object[] { EventArgs.Empty });
        }

        static XElement[] Fields(byte[] pdf)
        {
            string xml = null;
            // The library fills xml with one digsignature element per field.
            new SIGNPDF3Lib.SignDigSigPDF().GetDSFieldInfoMemory(pdf, ref xml, 0);
            return XElement.Parse(xml).Elements("digsignature").ToArray();
        }

        static void ChooseDevice(string pad, string mobile)
        {
            SignoHelper.SetAppSetting("onlySignoPad", pad);
            SignoHelper.SetAppSetting("onlyMobile", mobile);
        }

        [Fact]
        public void SigningOnThePadWritesTheSignedPdfAndEnds()
        {
            ChooseDevice("ja", "nein");
            string pdf = MakePdf("vertrag.pdf", "Vertrag", "signature(60,20,Max Mustermann)");

            // The UI culture is Italian, yet the field below is still named Unterschrift 1.
            RunForm(pdf, ClickSign, "it-IT");

            byte[] signed = File.ReadAllBytes(pdf);
            var field = Assert.Single(Fields(signed));
            Assert.Equal("Unterschrift 1", field.Attribute("Name").Value);
            // Status 0 marks a signed field here. The unsigned fields in the marker test report 3.
            Assert.Equal("0", field.Element("Status").Value);
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(signed);
            Assert.Contains("/Device(SIM-0001)", text);
            Assert.Contains("/ByteRange[0 ", text);
        }

        [Fact]
        public void SigningOnTheMobileDeviceWritesTheSignedPdf()
        {
            ChooseDevice("nein", "ja");
            SignoHelper.SetAppSetting("SimPhone", "4711");
            string pdf = MakePdf("vertrag.pdf", "Vertrag", "signature(60,20,Max Mustermann)");

            RunForm(pdf, ClickSign);

            byte[] signed = File.ReadAllBytes(pdf);
            Assert.Equal("0", Assert.Single(Fields(signed)).Element("Status").Value);
            Assert.Contains("/Device(SimPhone)", Encoding.GetEncoding("ISO-8859-1").GetString(signed));
        }

        [Fact]
        public void SettingsWindowKeepsTheChoiceInTheExeConfig()
        {
            ChooseDevice("ja", "nein");
            // Checking a radio button writes both settings right away, while the form is still
            // open.
            using (var settings = new SettingsForm())
            {
                ((RadioButton)settings.Controls["rbMobileDevice"]).Checked = true;
                Assert.Equal("nein", SignoHelper.GetAppSetting("onlySignoPad"));
                Assert.Equal("ja", SignoHelper.GetAppSetting("onlyMobile"));

                ((RadioButton)settings.Controls["rbSignoTablet"]).Checked = true;
                Assert.Equal("ja", SignoHelper.GetAppSetting("onlySignoPad"));
                Assert.Equal("nein", SignoHelper.GetAppSetting("onlyMobile"));
            }
        }

        [Fact]
        public void EachMarkerGetsAFieldAtItsOwnPlaceAndSizeInPoints()
        {
            string pdf = MakePdf("vertrag.pdf", "Kunde: signature(45,20,Max Mustermann)   Berater: signature(60,30,Erika Muster)");
            byte[] loaded = null;

            // Closes the window as soon as it is shown, so nothing is signed. mPdfFileData then
            // holds the PDF with fields added at the markers.
            RunForm(pdf, form => { loaded = form.mPdfFileData; form.Close(); });

            var fields = Fields(loaded);
            Assert.Equal(new[] { "Unterschrift 1", "Unterschrift 2" }, fields.Select(f => f.Attribute("Name").Value));
            Assert.All(fields, f => Assert.Equal("3", f.Element("Status").Value));
            Func<XElement, string, int> rect = (f, side) => int.Parse(f.Element("Rect").Element(side).Value);
            Assert.True(rect(fields[1], "Left") > rect(fields[0], "Right"), "the second field lies on the second marker");
            // By the formula beside each assert, the quotients are about 12.76 and 8.51, so the
            // expected sizes keep only the whole part.
            Assert.Equal(12, rect(fields[0], "Right") - rect(fields[0], "Left"));   // 45 -> 4.5 / 0.3527
            Assert.Equal(8, rect(fields[1], "Bottom") - rect(fields[1], "Top"));    // 30 -> 3.0 / 0.3527
        }

        [Fact]
        public void APdfWithFieldsGetsOnlyItsEmptyFieldSigned()
        {
            ChooseDevice("ja", "nein");
            string pdf = MakePdf("vertrag.pdf", "Kunde: signature(60,20,Max Mustermann)   Berater: signature(60,20,Erika Muster)");
            byte[] withFields = null;
            RunForm(pdf, form => { withFields = form.mPdfFileData; form.Close(); });
            object half = withFields;
            int written = 0;
            // Signs Unterschrift 1 outside the window with device name Earlier, leaving
            // Unterschrift 2 empty. half is typed object because the call takes it by ref as
            // object.
            new SIGNPDF3Lib.SignDigSigPDF().SignPdfDocumentMemory("Earlier", ref half, new byte[0], "Unterschrift 1", null, null, null, null,
                "<SIGNATURE_INFO><Name>Max Mustermann</Name></SIGNATURE_INFO>", null, 0, ref written);
            File.WriteAllBytes(pdf, (byte[])half);

            RunForm(pdf, ClickSign);

            byte[] signed = File.ReadAllBytes(pdf);
            // Both fields end up signed and both device names appear, so the window signed only
            // the field that was still empty.
            Assert.All(Fields(signed), f => Assert.Equal("0", f.Element("Status").Value));
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(signed);
            Assert.Contains("/Device(Earlier)", text);
            Assert.Contains("/Device(SIM-0001)", text);
        }
    }
}
