/*
 * Hosts a Windows Forms window that opens a PDF, adds signature fields wherever the page text
 * contains signature(...) markers, and signs those fields with a signature captured on a signing
 * pad or a mobile device. On load, a PDF path from the command line is read into mPdfFileData and
 * shown in the viewer control. CreateSignField then scans it, writes new fields into the bytes and
 * records one signer name per field. Clicking the pad icon walks the document's field list and
 * calls CreateSignatures for open fields one after another; each call captures a signature, signs
 * the bytes in memory and reloads them through LoadPdf. The byte array mPdfFileData is the shared
 * state that every step replaces, and once no fields remain to sign it is written back to the
 * input path and the window closes.
 */
using obsanor.STPadLibNet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SIGNPDF2Lib;
using System.IO;
using SIGNPDF3Lib;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using SignoAPI.Properties;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Path = System.IO.Path;
using System.Drawing;
using System.Linq;
using System.Xml;
using Point = System.Drawing.Point;
using System.Resources;
using System.Text;
using signoMobileCapture.API;
using SignoMobile;

namespace SignoAPI
{
    public class SignoDigitalSign : Form
    {
        /// <summary>
        /// Static, so shared across instances: set to the number of fields created while scanning,
        /// then overwritten after each signing with the count still left to sign.
        /// </summary>
        public static int numberOfSignFields { get; set; }
        private STPadLib stPad = new STPadLib();
        private SignPDF mSignPdf;
        private SignDigSigPDF mSignPdfDigSig;
        /// <summary>
        /// Current PDF bytes. Every field creation and signing replaces this array, and LoadPdf
        /// reloads the viewer from it. It is null until a document is opened and again after the
        /// final save.
        /// </summary>
        public byte[] mPdfFileData;
        /// <summary>
        /// Turned off for good once any marker's fourth argument contains Nein. While it is true,
        /// the pad capture window also shows the field's region of the PDF.
        /// </summary>
        private bool mDisplayPdf = true;
        private string mPdfFileName = string.Empty;
        /// <summary>
        /// Signer name from the most recent marker that has a third argument; markers without one
        /// keep the previous value.
        /// </summary>
        private string mPdfSigner = string.Empty;
        /// <summary>
        /// One entry per created field, in creation order; CreateXML reads entry mCurrentSignField
        /// - 1.
        /// </summary>
        List<string> mPdfSigners = new List<string>();

        /// <summary>
        /// One-based position of the field being signed, set in SignOnPad_Click before
        /// CreateSignatures runs.
        /// </summary>
        private int mCurrentSignField = new int();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button ButtonLoadPDF;
        private System.Windows.Forms.PictureBox SignOnPad;
        public AxSTIMGCTLLib.AxSTImgCtl axSTImgCtl1;
        private System.Windows.Forms.PictureBox pbSettings;
        private System.Windows.Forms.PictureBox setLanguage;

        public SignoDigitalSign(string threeLetterISOLanguageName = null)
        {
            System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.CurrentUICulture;
            InitializeComponent();

            axSTImgCtl1.AllowMouseSelection(0);
            axSTImgCtl1.ShowToolbar(2);
            // The load button stays hidden, so documents normally arrive through the command line
            // in SignoDigitalSign_Load.
            ButtonLoadPDF.Visible = false;
            this.AutoScroll = true;
            axSTImgCtl1.Size = new System.Drawing.Size(673, 556);
        }

        public void LoadForm()
        {
            string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            ToolTip signOnPad = new ToolTip();
            signOnPad.ShowAlways = true;
            ComponentResourceManager manager = new ComponentResourceManager(typeof(SignoDigitalSign));
            string ansignOnPad = manager.GetString("signOnPad");
            string ansignMobile = manager.GetString("signMobile");


            // The value ja selects the pad tooltip; any other value, including empty, shows the
            // mobile tooltip.
            if (SignoHelper.GetAppSetting("onlySignoPad") == "ja")
            {
                signOnPad.SetToolTip(SignOnPad, manager.GetString("signOnPad"));
            }
            else
            {
                signOnPad.SetToolTip(SignOnPad, manager.GetString("signMobile"));
            }
            SignOnPad.SizeMode = PictureBoxSizeMode.Normal;

            ToolTip settings = new ToolTip();
            settings.ShowAlways = true;
            settings.SetToolTip(pbSettings, manager.GetString("settings"));
            ToolTip setLanguage = new ToolTip();

            setLanguage.ShowAlways = true;

            // Only de, en and fr keep the current culture; any other UI language switches both
            // thread cultures to en-US. This runs after the tooltips were fetched, so they keep
            // the earlier culture, while later resource lookups on this thread use en-US.
            switch (language)
            {
                case ("de"):
                    break;
                case ("en"):
                    break;
                case ("fr"):
                    break;
                default:
                    System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                    break;
            }


        }


        /// <summary>
        /// Runs once when the form loads: creates the two signing COM objects, takes the PDF path
        /// from the command line, then loads and scans the document.
        /// </summary>
        private void SignoDigitalSign_Load(object sender, EventArgs e)
        {
            mSignPdf = null;
            mSignPdfDigSig = null;
            try
            {
                axSTImgCtl1.SetRenderInternal(1);
                axSTImgCtl1.EnablePDFFormularMode(1);
                axSTImgCtl1.SetHighlightFields(1);

                if (mSignPdf == null)
                {
                    mSignPdf = new SIGNPDF2Lib.SignPDF();
                }
                if (mSignPdfDigSig == null)
                {
                    mSignPdfDigSig = new SIGNPDF3Lib.SignDigSigPDF();
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Creation errors are only shown. A null mSignPdfDigSig then fails inside the
                // second try, which exits the process.
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "COM-Object error");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error");
            }

            // Every argument ending in .pdf, in any case, overwrites the path, so the last one
            // wins. With none, nothing is loaded and the window stays empty.
            foreach (string str in System.Environment.GetCommandLineArgs())
            {
                if (str.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    mPdfFileName = str;
                }
            }




            LoadForm();

            try
            {
                if (string.IsNullOrEmpty(mPdfFileName) == false)
                {
                    LoadPdf(mPdfFileName);

                    int iPdfProtected = new int();
                    // After LoadPdf has had the chance to add fields, a zero count with flag 1
                    // closes the form at once.
                    mSignPdfDigSig.GetReferenceCountMemory(mPdfFileData, 0, ref iPdfProtected, 1);
                    if (iPdfProtected == 0)
                    {
                        Close();
                    }
                }
            }
            catch (System.Exception exception)
            {
                MessageBox.Show(this, exception.Message + mPdfFileName, "Error, line 152");
                // Any failure while loading ends the process with exit code 1 after the message.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Shows mPdfFileData in the viewer and the pad library and chooses form mode, then adds
        /// signature fields when the flag-1 count is zero or less. With mPdfFileData null, the
        /// bytes are first read from mPdfFileName; the sFilePath argument is not consulted.
        /// </summary>
        private void LoadPdf(string sFilePath = null)
        {
            if (mPdfFileData != null)
            {
                axSTImgCtl1.LoadDocument2(mPdfFileData);
                stPad.PDFLoad(mPdfFileData);

                int IsProtected = 0;
                // Form mode is switched on only when the viewer reports form fields and this
                // flag-0 count is zero; otherwise it is off.
                mSignPdfDigSig.GetReferenceCountMemory(mPdfFileData, -1, ref IsProtected, 0);

                axSTImgCtl1.FitTo(0);
                if (axSTImgCtl1.PDFTotalFormularFields > 0 && IsProtected == 0)
                {
                    axSTImgCtl1.EnablePDFFormularMode(1);
                }
                else
                {
                    axSTImgCtl1.EnablePDFFormularMode(0);
                }                
            }
            else
            {
                // Reached on first load from the command line. A missing or unreadable file throws
                // out of LoadPdf to the caller's catch.
                mPdfFileData = System.IO.File.ReadAllBytes(mPdfFileName);
                axSTImgCtl1.LoadDocument2(mPdfFileData);
                stPad.PDFLoad(mPdfFileData);
                int IsProtected = 0;
                mSignPdfDigSig.GetReferenceCountMemory(mPdfFileData, -1, ref IsProtected, 0);

                axSTImgCtl1.FitTo(0);
                if (axSTImgCtl1.PDFTotalFormularFields > 0 && IsProtected == 0)
                {
                    axSTImgCtl1.EnablePDFFormularMode(1);
                }
                else
                {
                    axSTImgCtl1.EnablePDFFormularMode(0);
                }
            }
            int fileProtected = 0;
            try
            {
                // Fields are added only while this count is zero or less. A document whose count
                // is already positive is therefore not scanned again, including on the reload
                // after signing.
                mSignPdfDigSig.GetReferenceCountMemory(mPdfFileData, -1, ref fileProtected, 1);
                if (fileProtected <= 0)
                {
                    CreateSignField();
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "COM-Object error");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error");
            }
        }

        /// <summary>
        /// Scans each page's text for signature(...) markers and creates one digital signature
        /// field per marker, in page order and then text order. Fields are named with the
        /// windowtitle resource plus a running counter starting at 1. Each field is placed at its
        /// marker's text position and sized from the marker's first two arguments. After each
        /// field, the viewer reloads the bytes and saves them back into mPdfFileData.
        /// </summary>
        private void CreateSignField()
        {
            int iFieldRectLeft = new int();
            int iFieldRectTop = new int();
            int iFieldRectWidth = new int();
            int iFieldRectHeight = new int();
            double dTopCoordinate = new double();
            double dLeftCoordinate = new double();
            double dWidth = new double();
            double dHeight = new double();
            // Boxed copy of the bytes, passed by ref to CreateDSFieldMemory so that each new field
            // builds on the previous ones.
            object pdfFileData = mPdfFileData;
            int iPageToUse = -1;
            int iDummyVal = -1;

            mSignPdf.GetPdfDocumentSize(mPdfFileName, ref iPageToUse, ref iDummyVal);

            int iPageCount = 0;
            int signFieldCounter = 1;
            mSignPdf.GetPdfPageCount(mPdfFileName, ref iPageCount);

            for (int page = 1; page <= iPageCount; ++page)
            {
                // Pages are one-based; setting the viewer page also selects the page whose text is
                // read below.
                axSTImgCtl1.Page = page;

                string sText = string.Empty;
                mSignPdf.GetAsciiText2(mPdfFileName, ref sText, axSTImgCtl1.Page);

                // Captures everything between signature( and the next closing bracket, ignoring
                // case. For the page text SIGNATURE(500,200,Signer,Nein), the match value is
                // 500,200,Signer,Nein.
                string expressionSignBoxes = "(?<=signature\\()(?<Content>.*?)(?=\\))";
                // The position values are passed by ref into the position lookup, so they are
                // zeroed before scanning each further page.
                if (page > 1)
                {
                    dTopCoordinate = 0;
                    dLeftCoordinate = 0;
                    dWidth = 0;
                    dHeight = 0;
                }

                // Counts matches on this page so that the nth regex match is paired with the nth
                // text position lookup.
                int occurrence = 0;
                foreach (Match matchSignBox in Regex.Matches(sText, expressionSignBoxes, RegexOptions.IgnoreCase))
                {
                    //  Retrieve the position of the Text String 
                    mSignPdf.GetAsciiTextPosition3(mPdfFileName, "SIGNATURE(", ref page, ref dLeftCoordinate, ref dTopCoordinate, ref dWidth, ref dHeight, occurrence++, 0);

                    string signatureArgs = matchSignBox.Value;
                    // Arguments are split on commas only; spaces stay part of each value.
                    List<string> signatureList = signatureArgs.Split(',').ToList();

                    // The third argument is the signer name. & becomes und and angle brackets are
                    // removed, because the name is later placed unescaped inside the XML built by
                    // CreateXML.
                    if (signatureList.Count > 2)
                    {
                        mPdfSigner = signatureList[2];
                        mPdfSigner = mPdfSigner.Replace("&", "und");
                        mPdfSigner = mPdfSigner.Replace("<", "");
                        mPdfSigner = mPdfSigner.Replace(">", "");
                    }

                    //Get width of field box & convert it from mm to points
                    int rectLeft;
                    // A value that does not parse leaves 0. A marker with fewer than two arguments
                    // makes the index throw, which LoadPdf's catch reports.
                    Int32.TryParse(signatureList[0], out rectLeft);
                    // ConvertToPoint treats the value as tenths of a millimetre, so 500 becomes a
                    // field width of 141 points.
                    Int32 iLeft = ConvertToPoint(rectLeft);

                    //Get height of field box & convert it from mm to points
                    int rectHeight;
                    Int32.TryParse(signatureList[1], out rectHeight);
                    // The second argument becomes the field height the same way: 200 gives 56
                    // points.
                    Int32 iTop = ConvertToPoint(rectHeight);

                    // A fourth argument containing Nein anywhere, ignoring spaces and case, turns
                    // mDisplayPdf off for this field and every later one.
                    if (signatureList.Count > 3)
                    {
                        //Get StandardField Argument; "Nein" hides the document on the pad
                        string standardFieldExpression = signatureList[3].Replace(" ", "");
                        string standardField = "(Nein)";
                        foreach (Match m1 in Regex.Matches(standardFieldExpression, standardField, RegexOptions.IgnoreCase))
                        {
                            if (m1.Success)
                            {
                                mDisplayPdf = false;
                            }
                        }
                    }

                    // Left and top come from the marker's text position; width and height come
                    // from the marker arguments, not from the measured text size.
                    iFieldRectTop = (int)dTopCoordinate;
                    iFieldRectWidth = (int)iLeft;
                    iFieldRectLeft = (int)dLeftCoordinate;
                    iFieldRectHeight = (int)iTop;

                    string iDummyText = string.Empty;
                    ResourceManager resources = new ResourceManager(typeof(MobileForm));
                    string strDigSigfieldName = resources.GetString("windowtitle");
                    int widthPdf = 0;
                    int heightPdf = 0;
                    mSignPdf.GetPdfDocumentSize(mPdfFileName, ref widthPdf, ref heightPdf);
                    try
                    {
                        // A failure here shows which numbered field could not be placed and ends
                        // the process with exit code -3 before anything is written to disk.
                        mSignPdfDigSig.CreateDSFieldMemory(ref pdfFileData, strDigSigfieldName + " " + signFieldCounter, page, (double)iFieldRectLeft, (double)iFieldRectTop, (double)iFieldRectWidth, (double)iFieldRectHeight, 0);
                        mSignPdfDigSig.GetDSFieldInfoMemory(pdfFileData, ref iDummyText, 1);
                        // The signer is added only after the field exists, which keeps mPdfSigners
                        // aligned with the field numbers.
                        mPdfSigners.Add(mPdfSigner);
                    }
                    catch (Exception exception)
                    {
                        ResourceManager resourceLabel = new ResourceManager(typeof(InvalidBoundsForm));
                        string useLabel = resourceLabel.GetString("label1.Text");
                        MessageBox.Show(string.Format(strDigSigfieldName + " {0} {1} ", signFieldCounter, useLabel), exception.Message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        Environment.Exit(-3);
                    }
                    // Holds the number of fields created so far.
                    numberOfSignFields = signFieldCounter;
                    ++signFieldCounter;

                    // Reloading and saving makes mPdfFileData hold the document with the new field
                    // before the next marker is processed.
                    axSTImgCtl1.LoadDocument2(pdfFileData);
                    mPdfFileData = (byte[])axSTImgCtl1.SaveDocument();
                    iFieldRectWidth = iFieldRectHeight = iFieldRectLeft = iFieldRectTop = 0;
                }
            }
            // Returns the viewer to the first page after scanning.
            axSTImgCtl1.Page = 1;


        }

        /// <summary>
        /// Divides by 10 and then by 0.3527, about the millimetres in one point, truncating toward
        /// zero: 500 gives 50 / 0.3527 = 141.76, returned as 141.
        /// </summary>
        private int ConvertToPoint(int number)
        {
            double result = new double();
            result = ((number / 10d) / 3.527e-1);
            return (int)result;
        }




        /// <summary>
        /// Reads the chosen file into mPdfFileData before calling LoadPdf, so LoadPdf takes its
        /// first branch.
        /// </summary>
        private void ButtonLoadPDF_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.AddExtension = true;
            ofd.Title = "Datei öffnen";
            ofd.DefaultExt = ".pdf";
            ofd.Filter = "Pdf Files|*.pdf";
            if (ofd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    mPdfFileData = System.IO.File.ReadAllBytes(ofd.FileName);
                    mPdfFileName = ofd.FileName;
                    LoadPdf(mPdfFileName);

                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    System.Windows.Forms.MessageBox.Show(this, ex.Message, "COM-Object error");
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error");
                }
            }
        }

        /// <summary>
        /// Signs the document's open fields one after another. It lists the fields from the
        /// library's XML, and for each field with Status 3 it selects the field's rectangle in the
        /// viewer and calls CreateSignatures. The loop stops at the first call that returns true
        /// (cancel, last field signed, or no capture source); a false return moves on to the next
        /// field.
        /// </summary>
        private void SignOnPad_Click(object sender, EventArgs e)
        {
            // Form mode is remembered and turned off before signing; it is turned back on only in
            // the case checked after a successful call.
            int iPdfEncrypted = axSTImgCtl1.PDFFormularMode;
            if (iPdfEncrypted == 1)
            {
                axSTImgCtl1.EnablePDFFormularMode(0);
            }
            if (mPdfFileData == null)
            {
                MessageBox.Show("Es wurde noch kein Dokument geöffnet");
                return;
            }




            int iOverallFields = 0;
            int iFieldsToSign = 0;
            string fieldName = string.Empty;
            string strText = string.Empty;
            int currentPage = -1;
            int iFieldRectTop = 0;
            int iFieldRectLeft = 0;
            int iFieldRectBottom = 0;
            int iFieldRectRight = 0;

            try
            {
                string iDummyText = string.Empty;
                mSignPdfDigSig.GetDSFieldInfoMemory(mPdfFileData, ref iDummyText, 0);
                mSignPdfDigSig.GetReferenceCountMemory(mPdfFileData, -1, ref iOverallFields, 0);
                mSignPdfDigSig.GetReferenceCountMemory(mPdfFileData, -1, ref iFieldsToSign, 1);
                // Proceeds only when the flag-1 count exceeds the flag-0 count. CreateSignatures
                // uses the same difference to decide whether fields remain.
                if (iFieldsToSign - iOverallFields > 0)
                {
                    mSignPdfDigSig.GetDSFieldInfoMemory(mPdfFileData, ref iDummyText, 0);

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(iDummyText);
                    // The XML is read once. Statuses are not refreshed after a field is signed;
                    // the loop simply advances to the next node.
                    XmlNodeList listDigSig = doc.DocumentElement.SelectNodes("descendant::digsignature");

                    for (int i = 0; i < listDigSig.Count; i++)
                    {
                        // A missing node or non-numeric text throws, which the catch below
                        // reports, ending the loop.
                        currentPage = Convert.ToInt32(listDigSig.Item(i).SelectSingleNode("Page").InnerText);
                        iFieldRectLeft = Convert.ToInt32(listDigSig.Item(i).SelectSingleNode("Rect/Left").InnerText);
                        iFieldRectRight = Convert.ToInt32(listDigSig.Item(i).SelectSingleNode("Rect/Right").InnerText);
                        iFieldRectTop = Convert.ToInt32(listDigSig.Item(i).SelectSingleNode("Rect/Top").InnerText);
                        iFieldRectBottom = Convert.ToInt32(listDigSig.Item(i).SelectSingleNode("Rect/Bottom").InnerText);
                        fieldName = listDigSig.Item(i).Attributes.GetNamedItem("Name").Value.ToString();
                        ResourceManager manager = new ResourceManager(typeof(MobileForm));
                        string title = manager.GetString("windowtitle");
                        mCurrentSignField = i + 1;
                        // The name read from the XML is replaced by the windowtitle resource plus
                        // i + 1, the pattern CreateSignField used, so a field's list position must
                        // match its creation order.
                        fieldName = title + " " + mCurrentSignField;
                        if (listDigSig.Item(i).SelectSingleNode("Status").InnerText == "3")
                        {
                            axSTImgCtl1.EnablePDFFormularMode(0);
                            int res = axSTImgCtl1.SetSelection(currentPage, iFieldRectLeft, iFieldRectTop, iFieldRectRight, iFieldRectBottom, 1);
                            if (res != 0)
                            {
                                MessageBox.Show("Error setting the selection. Refer to the documentation under SetSelection for further information. (Return value: " + res + " )");
                            }
                            // Saving only when modified keeps mPdfFileData in step with the
                            // viewer, whose bytes CreateSignatures renders and signs.
                            if (axSTImgCtl1.IsModified() == 1)
                            {
                                mPdfFileData = (byte[])(axSTImgCtl1.SaveDocument());
                            }

                            bool save = CreateSignatures(fieldName, currentPage, iFieldRectLeft, iFieldRectTop, iFieldRectRight, iFieldRectBottom);

                            Cursor = Cursors.Arrow;
                            if (save)
                            {
                                // Form mode returns only when it was on before and the flag-0
                                // count was zero.
                                if (iPdfEncrypted == 1 && iOverallFields == 0)
                                {
                                    axSTImgCtl1.EnablePDFFormularMode(1);
                                }
                                break;
                            }

                        }
                    }
                }
                else
                {
                    MessageBox.Show("Es wurde kein (leeres) Unterschriftenfeld in diesem Dokument gefunden");
                }
            }

            catch (System.Runtime.InteropServices.COMException ex)
            {
                Cursor = Cursors.Arrow;
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "COM-Object error");
            }
            catch (System.Exception ex)
            {
                Cursor = Cursors.Arrow;
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error");

            }
        }

        /// <summary>
        /// Captures one signature and signs the named field in mPdfFileData. The onlySignoPad
        /// setting selects the pad; otherwise onlyMobile selects the mobile form, and with neither
        /// set it returns true without signing. It returns true when the caller should stop
        /// (cancel, all fields signed, or no source) and false when fields remain or an error
        /// occurred.
        /// </summary>
        private bool CreateSignatures(string strDigSigfieldName, int iPage, int iLeft, int iTop, int iRight, int iBottom)
        {
            PadBase pad = null;
            Byte[] signData = null;
            Byte[] signatureImage = null;
            string deviceName = string.Empty;
            // An empty setting first prompts and opens the settings dialog; the setting is then
            // read again below.
            if (SignoHelper.GetAppSetting("onlySignoPad") == string.Empty)
            {
                ComponentResourceManager manager = new ComponentResourceManager(typeof(MessageFormSigningTool));
                string message = manager.GetString("label1.Text");
                if (MessageBox.Show(message, "", MessageBoxButtons.OK) == DialogResult.OK)
                {
                    SettingsForm settingsForm = new SettingsForm();
                    settingsForm.ShowDialog();
                }
                else return true;

            }

            try
            {
                if (SignoHelper.GetAppSetting("onlySignoPad") == "ja")
                {
                    pad = new PadStPadLibNet();
                    pad.WindowTitle = strDigSigfieldName;
                    pad.PadType = 101;
                    pad.FileType = 101;
                    pad.ImageDpi = 72;
                    // The capture image is four times the field size and the pen a fourteenth of
                    // its height: a 141 by 56 field gives a 564 by 224 image and a pen width of 4.
                    pad.ImagePenWidth = (iBottom - iTop) / 14;
                    pad.ImageWidth = (iRight - iLeft) * 4;
                    pad.ImageHeight = (iBottom - iTop) * 4;
                    pad.ImageColor = System.Drawing.Color.Blue;
                    pad.ImageOptions = SignatureImageFlag.DontCrop |
                                SignatureImageFlag.TimestampRelToImage |
                                SignatureImageFlag.Smooth |
                                SignatureImageFlag.TransparentBack;
                    // With mDisplayPdf set, the page, the field rectangle and the current bytes go
                    // to the capture window.
                    if (mDisplayPdf)
                    {
                        pad.PRI = new CaptureWindow.PdfRenderInformation(iPage, iLeft, iRight, iTop, iBottom, mPdfFileData);
                    }
                    pad.Capture();

                    if (pad.DialogCancel)
                    {
                        // Cancelling returns true, which stops the loop in SignOnPad_Click.
                        return true;
                    }
                    deviceName = pad.PadId;
                    signatureImage = pad.SignatureImage;
                    signData = pad.SignData;

                }
                else if (SignoHelper.GetAppSetting("onlyMobile") == "ja")
                {
                    MobileForm mobileF = new MobileForm();
                    mobileF.Text = strDigSigfieldName;
                    mobileF.ShowDialog();
                    // Without signature data, the form is disconnected and disposed and signData
                    // stays null. No signing happens, but the reload and count below still run.
                    if (mobileF.SignatureData != null)
                    {
                        signatureImage = mobileF.SignatureDataImage;
                        signData = mobileF.SignatureData;
                        deviceName = mobileF.Device;
                    }
                    else
                    {
                        mobileF.Disconnect();
                        mobileF.Dispose();
                        GC.SuppressFinalize(mobileF);

                    }
                }
                else
                {
                    return true;
                }



                var timestamp = DateTime.Now;
                string tsaUrl = null;
                Byte[] key = null;
                try
                {
                    // The key file is read from the application folder. Loading it as a
                    // certificate with the configured password shows a message if the password or
                    // file is wrong, but signing continues with whatever key bytes were read.
                    string test = Path.Combine(Application.StartupPath, "IPROCP12.FIX");
                    key = System.IO.File.ReadAllBytes(test);
                    X509Certificate2 signerCert = new X509Certificate2(test, SignoHelper.GetAppSetting("CertificatePassword"), X509KeyStorageFlags.Exportable);

                }
                catch (System.Exception f)
                {
                    System.Windows.Forms.MessageBox.Show("Error: " + f.Message + "\n Dateipfad " + Path.Combine(Application.StartupPath, "IPROCP12.FIX") + "\n Application.StartupPath " + Application.StartupPath + "\n Environment.CurrentDirectory" + Environment.CurrentDirectory, "SignoDigitalSign.cs line 540");
                }

                if (signData != null)
                {
                    Rectangle signRect = new Rectangle(iLeft, iTop, iRight, iBottom);
                    // Appearance XML for the field: mCurrentSignField selects the signer, and
                    // tsaUrl is null here.
                    string xml2 = CreateXML(mCurrentSignField, iLeft, iRight, iTop, iBottom, iPage, timestamp, tsaUrl);

                    string passWord = SignoHelper.GetAppSetting("CertificatePassword");
                    object pdfFileData = mPdfFileData;
                    int writetoFile = 0;
                    object iDummy = null;
                    string iDummyText = null;
                    mPdfFileData = (Byte[])pdfFileData;
                    string getSignField = null;
                    mSignPdfDigSig.GetDSFieldInfoMemory(pdfFileData, ref getSignField, 0);
                    // The library updates pdfFileData through ref, and the result replaces
                    // mPdfFileData on the next line.
                    mSignPdfDigSig.SignPdfDocumentMemory(deviceName, ref pdfFileData, signData, strDigSigfieldName, key, passWord, iDummy, iDummyText, xml2, signatureImage, 0, ref writetoFile);
                    mPdfFileData = (Byte[])pdfFileData;
                }
                // Reloads the viewer and pad library from the signed bytes and returns to the
                // signed field's page.
                LoadPdf(null);
                axSTImgCtl1.Page = iPage;
                axSTImgCtl1.FitTo(0);
                int protectedFile = 0;
                mSignPdfDigSig.GetReferenceCountMemory(mPdfFileData, -1, ref protectedFile, 0);
                int firstSigned = 0;
                mSignPdfDigSig.GetReferenceCountMemory(mPdfFileData, -1, ref firstSigned, 1);

                // Fields still to sign are the flag-1 count minus the flag-0 count. For example, 3
                // and 1 leave 2, so MessageForm shows and false lets the caller continue.
                int fieldsToSign = firstSigned - protectedFile;
                string iDummyText2 = string.Empty;
                numberOfSignFields = fieldsToSign;
                if (fieldsToSign == 0)
                {
                    // Strips the last four characters and appends .pdf, so input.PDF is written as
                    // input.pdf; with a lowercase extension this overwrites the input file.
                    System.IO.File.WriteAllBytes(mPdfFileName.Remove(mPdfFileName.Length - 4) + ".pdf", mPdfFileData);
                    axSTImgCtl1.ClearDisplay();
                    // Clearing the bytes makes a later pad click report that no document is open.
                    mPdfFileData = null;
                    Close();

                    return true;
                }
                else
                {

                    MessageForm mf = new MessageForm();
                    mf.ShowDialog();
                    return false;
                }
            }
            catch (System.Runtime.InteropServices.COMException exception)
            {
                System.Windows.Forms.MessageBox.Show(exception.Message, "SignoDigitlSign.cs line 603");
                return false;
            }
            catch (System.Exception exception)
            {
                System.Windows.Forms.MessageBox.Show(exception.Message, "SignoDigitlSign.cs line 608");
                return false;
            }
            finally
            {
                // The pad is disposed on every exit path, including cancel and errors.
                if (pad != null)
                {
                    pad.Dispose();
                    pad = null;
                }
            }
        }

        /// <summary>
        /// Builds the appearance and metadata XML by string concatenation, without escaping values.
        /// The signer comes from mPdfSigners at mCurrentSignField - 1; ElementAtOrDefault yields
        /// null past the end of the list, which concatenates as empty text.
        /// </summary>
        private string CreateXML(int strDigSigfieldName, int left, int right, int top, int bottom, int page, DateTime timestamp, string signatureh1h2)
        {
            string xml2 = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\n";
            xml2 = xml2 + "<SIGNATURE_INFO>";
            xml2 = xml2 + "<TimeStamp>";
            // Formats a PDF date string: D: followed by year, month, day, hour, minute and second,
            // then the hour offset and a literal '00', giving D:yyyyMMddHHmmss+01'00' at UTC+1.
            xml2 = xml2 + "<Text>" + timestamp.ToString("\\D\\:yyyyMMddHHmmsszz\\'\\0\\0\\'") + "</Text>";
            xml2 = xml2 + "<Color>FF0000</Color>";
            xml2 = xml2 + "</TimeStamp>\n";
            xml2 = xml2 + "<CustomText>";
            xml2 = xml2 + "<Text>" + mPdfSigners.ElementAtOrDefault(mCurrentSignField - 1) + " </Text>";
            xml2 = xml2 + "</CustomText>\n";
            xml2 = xml2 + "<Name>" + mPdfSigners.ElementAtOrDefault(mCurrentSignField - 1) + "</Name>\n";
            // The reason sentence places the signer name between fixed words.
            xml2 = xml2 + "<Reason>Ich " + mPdfSigners.ElementAtOrDefault(mCurrentSignField - 1);
            xml2 = xml2 + " habe das Dokument gelesen</Reason>\n";
            xml2 = xml2 + "<Location>Musterstadt</Location>\n";
            xml2 = xml2 + "<ContactInfo>GARSAVIK GmbH</ContactInfo>\n";
            xml2 = xml2 + "<Signature><Color>ffffff</Color></Signature>";
            xml2 = xml2 + "<Rect>\n";
            xml2 = xml2 + "<Left>" + left + "</Left>\n";
            xml2 = xml2 + "<Right>" + right + "</Right>\n";
            xml2 = xml2 + "<Top>" + top + "</Top>\n";
            xml2 = xml2 + "<Bottom>" + bottom + "</Bottom>\n";
            xml2 = xml2 + "</Rect>\n";
            // Status is always written as 0; the rectangle and page values are written as given.
            xml2 = xml2 + "<Status>" + 0 + "</Status>\n";
            xml2 = xml2 + "<Page>" + page + "</Page>\n";
            xml2 = xml2 + "</SIGNATURE_INFO>";
            return xml2;
        }

        /// <summary>
        /// Writes a SIGNATURE_INFO element with TimeStamp, Text and Color children through
        /// XmlWriter into a StringBuilder and returns that text.
        /// </summary>
        private string CreateXML(Rectangle signRect, int page, PadBase pad)
        {
            StringBuilder sb = new StringBuilder();
            string xml2 = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";

            XmlWriter xml = XmlWriter.Create(sb);



            xml.WriteStartElement("SIGNATURE_INFO");
            xml.WriteElementString("TimeStamp", DateTime.Now.ToString("\\D\\:yyyyMMddHHmmsszz\\'\\0\\0\\'"));
            xml.WriteElementString("Text", DateTime.Now.ToString("\\D\\:yyyyMMddHHmmsszz\\'\\0\\0\\'"));
            xml.WriteElementString("Color", "808080");
            xml2 = xml2 + "<Signature><Color>ffffff</Color><Alignment>1</Alignment></Signature>";

            xml.WriteEndElement();
            xml.Close();

            return sb.ToString();
        }

        /// <summary>
        /// Settings.Default.Save persists user-scoped settings after the dialog closes, so they are
        /// kept for the next run.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            SettingsForm settingsForm = new SettingsForm();
            settingsForm.ShowDialog();
            Settings.Default.Save();

        }

        /// <summary>
        /// Decodes image bytes through a MemoryStream that is closed when the method returns.
        /// </summary>
        private static Image ByteArrayToImage(byte[] byteArrayIn)
        {
            Image returnImage = null;
            using (MemoryStream ms = new MemoryStream(byteArrayIn))
            {
                returnImage = Image.FromStream(ms);
            }
            return returnImage;
        }

        /// <summary>
        /// ImageConverter returns the image encoded as a byte array.
        /// </summary>
        private static byte[] ImageToByteArry(System.Drawing.Image img)
        {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }

        /// <summary>
        /// Disposes the designer components only when called from Dispose, then disposes the form
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the viewer, the hidden load button and the three picture boxes, wires
        /// the click and load handlers, and restores the viewer state from the form resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignoDigitalSign));
            this.axSTImgCtl1 = new AxSTIMGCTLLib.AxSTImgCtl();
            this.ButtonLoadPDF = new System.Windows.Forms.Button();
            this.SignOnPad = new System.Windows.Forms.PictureBox();
            this.pbSettings = new System.Windows.Forms.PictureBox();
            this.setLanguage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.axSTImgCtl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SignOnPad)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.setLanguage)).BeginInit();
            this.SuspendLayout();
            // 
            // axSTImgCtl1
            // 
            this.axSTImgCtl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.axSTImgCtl1.Enabled = true;
            this.axSTImgCtl1.Location = new System.Drawing.Point(13, 111);
            this.axSTImgCtl1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.axSTImgCtl1.Name = "axSTImgCtl1";
            this.axSTImgCtl1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSTImgCtl1.OcxState")));
            this.axSTImgCtl1.Size = new System.Drawing.Size(673, 556);
            this.axSTImgCtl1.TabIndex = 0;
            this.axSTImgCtl1.TabStop = false;
            // 
            // ButtonLoadPDF
            // 
            this.ButtonLoadPDF.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonLoadPDF.Location = new System.Drawing.Point(256, 25);
            this.ButtonLoadPDF.Name = "ButtonLoadPDF";
            this.ButtonLoadPDF.Size = new System.Drawing.Size(57, 49);
            this.ButtonLoadPDF.TabIndex = 1;
            this.ButtonLoadPDF.Text = "Load PDF";
            this.ButtonLoadPDF.UseVisualStyleBackColor = true;
            this.ButtonLoadPDF.Click += new System.EventHandler(this.ButtonLoadPDF_Click);
            // 
            // SignOnPad
            // 
            this.SignOnPad.BackColor = System.Drawing.Color.Transparent;
            this.SignOnPad.Image = global::SignoAPI.Properties.Resources.Rastergrafik;
            this.SignOnPad.ImageLocation = "";
            this.SignOnPad.Location = new System.Drawing.Point(13, 25);
            this.SignOnPad.Margin = new System.Windows.Forms.Padding(0);
            this.SignOnPad.Name = "SignOnPad";
            this.SignOnPad.Size = new System.Drawing.Size(48, 48);
            this.SignOnPad.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.SignOnPad.TabIndex = 7;
            this.SignOnPad.TabStop = false;
            this.SignOnPad.Click += new System.EventHandler(this.SignOnPad_Click);
            // 
            // pbSettings
            // 
            this.pbSettings.BackgroundImage = global::SignoAPI.Properties.Resources.rundeEcke1;
            this.pbSettings.Image = global::SignoAPI.Properties.Resources.tree_reo;
            this.pbSettings.Location = new System.Drawing.Point(608, 25);
            this.pbSettings.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.pbSettings.Name = "pbSettings";
            this.pbSettings.Size = new System.Drawing.Size(48, 48);
            this.pbSettings.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbSettings.TabIndex = 10;
            this.pbSettings.TabStop = false;
            this.pbSettings.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // setLanguage
            // 
            this.setLanguage.InitialImage = null;
            this.setLanguage.Location = new System.Drawing.Point(568, 39);
            this.setLanguage.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.setLanguage.Name = "setLanguage";
            this.setLanguage.Size = new System.Drawing.Size(23, 16);
            this.setLanguage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.setLanguage.TabIndex = 11;
            this.setLanguage.TabStop = false;
            // 
            // SignoDigitalSign
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(698, 687);
            this.Controls.Add(this.setLanguage);
            this.Controls.Add(this.pbSettings);
            this.Controls.Add(this.SignOnPad);
            this.Controls.Add(this.ButtonLoadPDF);
            this.Controls.Add(this.axSTImgCtl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SignoDigitalSign";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "SignoDigitalSign";
            this.Load += new System.EventHandler(this.SignoDigitalSign_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axSTImgCtl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SignOnPad)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.setLanguage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
