/*
 * Runs one signature capture on a connected signing pad: a small form mirrors the pad on screen
 * while SetupPad draws cancel, retry and confirm buttons and a signature line, or a section of a
 * PDF page, into the pad's display. On Load the form binds its preview control to the shared
 * STPadLib object, subscribes to disconnect and hotspot events, lays out the pad and starts
 * signing. OnClosing unsubscribes again. Pad hotspots and the on-screen picture boxes both lead to
 * the same three click handlers, matched through the hotspot ids that SetupPad records. PRI has to
 * be assigned before the form loads, because SetupPad reads it to decide whether a PDF page is
 * rendered.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using obsanor.STPadLibNet;

namespace SignoAPI
{
    public class CaptureWindow : Form
    {
        /// <summary>
        /// Placement data for showing part of a PDF page on the pad: the 1-based page number, the
        /// signature box edges and the raw file bytes. RenderPdf divides the edges by 72, so they
        /// are PDF points measured from the page's left and top.
        /// </summary>
        public struct PdfRenderInformation
        {
            public int CurrentPage { get; private set; }
            public double SigLeft { get; private set; }
            public double SigRight { get; private set; }
            public double SigTop { get; private set; }
            public double SigBottom { get; private set; }
            public byte[] PdfFileData { get; private set; }

            /// <summary>
            /// Rejects a page below 1, any negative edge and null data. Chaining to this()
            /// zero-initializes the struct so the auto-property setters may be called inside the
            /// constructor. Because valid pages start at 1, a default value (CurrentPage 0) is how
            /// SetupPad recognizes that no PDF was given.
            /// </summary>
            public PdfRenderInformation(int currentPage, double sigLeft, double sigRight, double sigTop, double sigBottom, byte[] pdfFileData) : this()
            {
                if (currentPage < 1)
                    throw new ArgumentOutOfRangeException("currentPage");
                if (sigLeft < 0)
                    throw new ArgumentOutOfRangeException("sigLeft");
                if (sigRight < 0)
                    throw new ArgumentOutOfRangeException("sigRight");
                if (sigTop < 0)
                    throw new ArgumentOutOfRangeException("sigTop");
                if (sigBottom < 0)
                    throw new ArgumentOutOfRangeException("sigBottom");
                if (pdfFileData == null)
                    throw new ArgumentNullException("pdfFileData");

                CurrentPage = currentPage;
                SigLeft = sigLeft;
                SigRight = sigRight;
                SigTop = sigTop;
                SigBottom = sigBottom;
                PdfFileData = pdfFileData;
            }
        }

        /// <summary>
        /// The library instance passed in by the caller. Every device, display and signature call
        /// goes through it, and the preview control is bound to it in CaptureWindow_Load.
        /// </summary>
        private STPadLib mStPadLib;
        private System.ComponentModel.IContainer components = null;
        private STPadLibControl stPadLibControl1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;

        /// <summary>
        /// Write-only from outside. SetupPad and RenderPdf read it during Load, so it must be set
        /// before the form is shown. If it is never set it keeps the default value with CurrentPage
        /// 0, and no PDF is rendered.
        /// </summary>
        public PdfRenderInformation PRI { private get; set; }
        /// <summary>
        /// Only builds the controls; mStPadLib stays null, so this instance has no library to
        /// drive.
        /// </summary>
        private CaptureWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the library for later; no device access happens until the Load event.
        /// </summary>
        public CaptureWindow(STPadLib stPadLib)
        {
            // Einfaches Unterschriften-Popup, das von der STPadLib-API angesprochen wird
            InitializeComponent();
            mStPadLib = stPadLib;
        }

        /// <summary>
        /// Detaching the handlers before base.OnClosing stops further pad events from reaching a
        /// closing form. Removing with a new delegate works because delegates compare equal by
        /// target and method. If removal throws, the message is shown and base.OnClosing is not
        /// reached.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                //Abmelden von den Events
                stPadLibControl1.DeviceDisconnected -= new DeviceDisconnectedEventHandler(mStPadLib_DeviceDisconnected);
                stPadLibControl1.SensorHotSpotPressed -= new SensorHotSpotPressedEventHandler(mStPadLib_SensorHotSpotPressed);
                base.OnClosing(e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        //Hotspot und Disconnect Events erzeugen einen Fehler, wenn nicht wie hier beschrieben angemeldet wird
        //http://www.obsanor.de/tigheader.php?Page=779&Length=5
        void mStPadLib_DeviceDisconnected(object sender, DeviceDisconnectedEventArgs e)
        {
            // Invoke runs DeviceDisconnected on the thread that owns the form and waits for it, so
            // that handler may show a message box and close the form.
            DeviceDisconnectedEventHandler d = new DeviceDisconnectedEventHandler(DeviceDisconnected);
            this.Invoke(d, new object[] { sender, e });
        }

        void mStPadLib_SensorHotSpotPressed(object sender, SensorHotSpotPressedEventArgs e)
        {
            // Same marshalling for hotspot presses, so the click handlers reached from
            // SensorHotSpotPressed can close the form.
            SensorHotSpotPressedEventHandler d = new SensorHotSpotPressedEventHandler(SensorHotSpotPressed);
            this.Invoke(d, new object[] { sender, e });
        }

        /// <summary>
        /// Hotspot ids returned by SensorAddHotSpot in SetupPad. For a pad type that SetupPad does
        /// not list they keep -1.
        /// </summary>
        private int _IDOK = -1;
        private int _IDCANCEL = -1;
        private int _IDRETRY = -1;

        /// <summary>
        /// Sends a pad hotspot to the same handler as the matching on-screen picture box, so pad
        /// and screen buttons behave the same; an id matching none of the three is ignored.
        /// </summary>
        private void SensorHotSpotPressed(object sender, SensorHotSpotPressedEventArgs e)
        {
            if (e.hotSpotId == _IDOK)
                btOk_Click(sender, EventArgs.Empty);
            else if (e.hotSpotId == _IDCANCEL)
                btCancel_Click(sender, EventArgs.Empty);
            else if (e.hotSpotId == _IDRETRY)
                btRetry_Click(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Only index 0, the device that SetupPad configures, closes the window; disconnects
        /// reported for other indices are ignored.
        /// </summary>
        private void DeviceDisconnected(object sender, DeviceDisconnectedEventArgs e)
        {
            if (e.index == 0)
            {

                MessageBox.Show("The device was disconnected");
                this.Close();
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, unlike btOk_Click, which sets OK. A library error
        /// is shown and the form stays open.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {

            try
            {
                //Hier wird die Signatur abgebrochen
                mStPadLib.SignatureCancel();
                this.Close();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Leaves the form open so the signer can sign again on the same pad layout.
        /// </summary>
        private void btRetry_Click(object sender, EventArgs e)
        {
            try
            {
                //Hier wird die aktuelle Signatur gelï¿½scht und kann erneut unterschrieben werden
                mStPadLib.SignatureRetry();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// A SignatureConfirm result under 100 raises SignatureTooShortException, which is caught
        /// right here: the message is shown and SignatureRetry clears the pad for a new attempt
        /// without closing. Otherwise DialogResult becomes OK before Close, so a caller using
        /// ShowDialog gets OK back. Other errors are shown and the window stays open.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {

            try
            {
                //Hier wird die Signatur bestï¿½tigt und zum Client geschickt
                if (mStPadLib.SignatureConfirm() < 100)
                    throw new SignatureTooShortException("Die Unterschrift war zu kurz, bitte Unterschreiben Sie erneut");

                bool state = mStPadLib.SignatureState;

                DialogResult = DialogResult.OK;

                this.Close();
            }
            catch (SignatureTooShortException ex)
            {
                MessageBox.Show(ex.Message);
                mStPadLib.SignatureRetry();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "CaptureWindow.cs");
            }
        }

        /// <summary>
        /// Order matters: the preview control is bound to the library before events are subscribed
        /// on it, SetupPad draws the screen and registers the hotspots, and only then does
        /// SignatureStart begin capture. An STPadException at any step is shown and closes the
        /// form; other exception types are not caught here.
        /// </summary>
        void CaptureWindow_Load(object sender, EventArgs e)
        {
            try
            {
                //Das PadLibControl instanzieren, damit die Signatur auf dem Bildschirm dargestellt wird
                stPadLibControl1.ControlSetSTPadLib(mStPadLib);
                //Anmelden der Events
                stPadLibControl1.DeviceDisconnected += new DeviceDisconnectedEventHandler(mStPadLib_DeviceDisconnected);
                stPadLibControl1.SensorHotSpotPressed += new SensorHotSpotPressedEventHandler(mStPadLib_SensorHotSpotPressed);

                SetupPad();

                this.stPadLibControl1.SignatureStart();
            }
            catch (STPadException ex)
            {
                MessageBox.Show(ex.Message, "CaptureWindow.cs line 178");
                this.Close();
            }
        }

        /// <summary>
        /// Builds the pad screen for device 0. The padType from DeviceGetInfo selects one of five
        /// layouts. Each layout puts the cancel, retry and confirm bitmaps in a row, registers a
        /// hotspot over each bitmap and sets the sign rectangle below that row.
        /// </summary>
        void SetupPad()
        {
            string devName;
            int padType;
            mStPadLib.DeviceGetInfo(out devName, out padType, 0);

            //first device
            int devIndex = 0;

            int connectionType = mStPadLib.DeviceGetConnectionType(devIndex);

            int no = mStPadLib.DeviceGetCount();

            // The backlight is set only when the capabilities report one.
            PadCapabilities devCaps = mStPadLib.DeviceGetCapabilities(devIndex);
            //no HID for standard resolution devices/backlight is always maximum
            if (devCaps.HasBacklight)
            {
                this.mStPadLib.DisplaySetBacklight(BacklightMode.Maximum);
            }
            // All drawing goes to the background buffer until the end of the method.
            mStPadLib.DisplaySetTarget(DisplayTarget.BackgroundBuffer);

            int x = 0;
            int y = 0;
            Bitmap bmp = null;


            // Selects SHA-256 for the library's RSA hashing before signing starts.
            mStPadLib.RSASetHash(HashAlgo.SHA256);

            // Sigma layout: buttons 110 px apart at y 6 and a sign area from y 39. The signature
            // line is drawn at once at (19, 80).
            if (padType == 1 || padType == 2) // sigma family
            {
                x = 10;
                y = 6;
                bmp = SignoAPI.Properties.Resources.SigmaCancel;
                mStPadLib.DisplaySetImage(x, y, bmp);
                // The hotspot covers exactly the bitmap just drawn, here at x 10, y 6 with the
                // image's width and height. The returned id is what SensorHotSpotPressed compares
                // against.
                _IDCANCEL = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);


                x = 120;
                bmp = SignoAPI.Properties.Resources.SigmaRetry;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDRETRY = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                x = 230;
                bmp = SignoAPI.Properties.Resources.SigmaConfirm;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDOK = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);


                mStPadLib.SensorSetSignRect(0, 39, 0, 0);
                x = 19;
                y = 80;
                bmp = SignoAPI.Properties.Resources.SigmaSigLineNew;
                mStPadLib.DisplaySetImage(x, y, bmp);
            }
            else if (padType == 11 || padType == 12) //omega family
            {
                // Omega layout: buttons at x 24, 234 and 444, y 10, with the sign area and line
                // starting at y 86. The line bitmap is only chosen here; it is drawn after the
                // branch or replaced by the PDF section.
                x = 24;
                y = 10;
                bmp = SignoAPI.Properties.Resources.OmegaCancel;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDCANCEL = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                x = 234;
                bmp = SignoAPI.Properties.Resources.OmegaRetry;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDRETRY = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                x = 444;
                bmp = SignoAPI.Properties.Resources.OmegaConfirm;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDOK = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                mStPadLib.SensorSetSignRect(0, 86, 0, 0);
                x = 23;
                y = 86;
                bmp = SignoAPI.Properties.Resources.OmegaSigLineNew;
            }
            else if (padType == 15 || padType == 16) //gamma family
            {
                // Gamma reuses the Omega button bitmaps with wider spacing (x 15, 309, 602) and
                // has its own signature line.
                x = 15;
                y = 10;
                bmp = SignoAPI.Properties.Resources.OmegaCancel;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDCANCEL = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                x = 309;
                bmp = SignoAPI.Properties.Resources.OmegaRetry;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDRETRY = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                x = 602;
                bmp = SignoAPI.Properties.Resources.OmegaConfirm;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDOK = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                mStPadLib.SensorSetSignRect(0, 86, 0, 0);
                x = 15;
                y = 86;
                bmp = SignoAPI.Properties.Resources.GammaSigLineNew;
            }
            else if (padType == 21 || padType == 22) //delta family
            {
                // Delta layout: buttons at y 20 and a sign area from y 100. Without a PDF, the
                // line at x 0 is moved to 200 px above the display's bottom.
                x = 150;
                y = 20;
                bmp = SignoAPI.Properties.Resources.OmegaCancel;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDCANCEL = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                x = 555;
                bmp = SignoAPI.Properties.Resources.OmegaRetry;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDRETRY = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                x = 960;
                bmp = SignoAPI.Properties.Resources.OmegaConfirm;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDOK = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                mStPadLib.SensorSetSignRect(0, 100, 0, 0);
                y = 100;
                x = 0;
                bmp = SignoAPI.Properties.Resources.DeltaSigLine;
            }
            else if (padType == 31 || padType == 32 || padType == 33) //10.4"
            {
                // Layout for the 10.4" types: buttons at y 30 and a sign rectangle starting at y
                // 120. Without a PDF, the line is drawn at y 600.
                x = 30;
                y = 30;
                bmp = SignoAPI.Properties.Resources.AlphaCancel;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDCANCEL = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                x = 344;
                bmp = SignoAPI.Properties.Resources.AlphaRetry;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDRETRY = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                x = 658;
                bmp = SignoAPI.Properties.Resources.AlphaConfirm;
                mStPadLib.DisplaySetImage(x, y, bmp);
                _IDOK = mStPadLib.SensorAddHotSpot(x, y, bmp.Width, bmp.Height);

                mStPadLib.SensorSetSignRect(0, 120, 768, 1246);
                x = 75;
                y = 120;
                bmp = SignoAPI.Properties.Resources.AlphaSigLineNew;
            }

            // A CurrentPage above 0 can only come from the PdfRenderInformation constructor, so it
            // shows that PRI was set. In that case the page section is drawn from the layout's x
            // and y instead of the signature-line image.
            if (this.PRI.CurrentPage > 0)
                RenderPdf(padType, x, y);
            else
            {
                if (padType == 21 || padType == 22)
                    y = mStPadLib.DisplayHeight - 200;
                if (padType == 31 || padType == 32 || padType == 33)
                    y = 600;
                mStPadLib.DisplaySetImage(x, y, bmp);
            }

            // Switching to the foreground and copying the finished background buffer makes the
            // whole layout appear in one step.
            mStPadLib.DisplaySetTarget(DisplayTarget.ForegroundBuffer);

            mStPadLib.DisplaySetImageFromStore(DisplayTarget.BackgroundBuffer);
        }

        /// <summary>
        /// Renders the area around PRI's signature box below top. Sigma pads (type 1 or 2) skip all
        /// of it. Box and page are handled in inches, and display pixels are turned into inches
        /// through hDpi. The method picks a scale and a page rectangle, places that rectangle
        /// around the box, adds black bars where the page is smaller than the rectangle, then
        /// renders.
        /// </summary>
        void RenderPdf(int padType, int left, int top)
        {
            var sigLeft = this.PRI.SigLeft;
            var sigRight = this.PRI.SigRight;
            var sigTop = this.PRI.SigTop;
            var sigBottom = this.PRI.SigBottom;
            
            bool is_Sigma = false;
            if (padType == 1 || padType == 2)
                is_Sigma = true;
            if (is_Sigma == false)
            {
            this.mStPadLib.PDFLoad(this.PRI.PdfFileData);
            // hDpi is rendered pixels per page inch: page width in pixels divided by page width in
            // inches. For example, with hDpi 100, an 800 × 480 display and top 86, maxWidth is 8
            // in and maxHeight is 3.94 in.
            var hDpi = this.mStPadLib.PDFGetWidth(this.PRI.CurrentPage, MeasurementUnit.Pixels) / this.mStPadLib.PDFGetWidth(this.PRI.CurrentPage, MeasurementUnit.Inches);
            var maxWidth = this.mStPadLib.DisplayWidth / hDpi;
            var maxHeight = (this.mStPadLib.DisplayHeight - top) / hDpi;

            // Check the ratio of the physical space and the display space
            var boundsWidth = (sigRight - sigLeft) / 72;
            // PDF points are 72 per inch, so a box 144 pt wide and 72 pt tall is 2 × 1 in.
            var boundsHeight = (sigBottom - sigTop) / 72;

            #region calcWidthAndHeight
            // sigLeft and sigTop are still needed below
            sigLeft = sigLeft / 72;
            // Converted to inches so they can be compared with the page size from PDFGetWidth and
            // PDFGetHeight.
            sigTop = sigTop / 72;

            // Set the dimensions of the contract area
            var currentWidth = boundsWidth;
            var currentHeight = boundsHeight;

            var extraWhiteWidth = 0d;
            var extraWhiteHeight = 0d;

            // extraPdfCompressHeight is the margin below the box, and extraWhiteHeight, twice as
            // large, is the margin above it. This puts 2/3 of the spare height above the box and
            // 1/3 below.
            var extraPdfCompressHeight = 0d;

            // Calculate the space around the contract area to have a nice looking report (at least 2/3 white space)
            var scalingFactor = 1d;

            // Check if we need to scale the contract area because it is too big for the display

            if (boundsWidth > maxWidth || boundsHeight > maxHeight)
            {
                var diffFactorMaxWidth = boundsWidth - maxWidth;
                var diffFactorMaxHeight = boundsHeight - maxHeight;

                // The axis that overshoots by more inches sets the scale. Example: a 10 × 2 in box
                // in an 8 × 3.94 in area overshoots width by 2 in, so scalingFactor is 0.8 and the
                // margins below and above become (4.925 − 2) / 3 ≈ 0.975 and 1.95 in.
                if (diffFactorMaxWidth >= diffFactorMaxHeight)
                {
                    // Downscale the selected area to fit into the display's width
                    scalingFactor = maxWidth / boundsWidth;
                    // Calculate new height
                    extraPdfCompressHeight = (maxHeight / (scalingFactor) - boundsHeight) / 3;
                    extraWhiteHeight = extraPdfCompressHeight * 2;
                }
                else
                {
                    // Downscale the selected area to fit into the display's height
                    scalingFactor = maxHeight / boundsHeight;
                    // Calculate new width
                    extraWhiteWidth = (maxWidth / scalingFactor - boundsWidth) / 2;
                }
            }
            else
            {
                // Contract area is too small -> fill it up with whitespace
                extraWhiteWidth = (maxWidth - boundsWidth) / 2;
                // Factor to make the margin between text and signature smaller
                extraPdfCompressHeight = (maxHeight - boundsHeight) / 3;
                // Example without scaling: a 2 × 1 in box in an 8 × 3.94 in area gives
                // extraWhiteWidth 3, extraPdfCompressHeight ≈ 0.98 and extraWhiteHeight ≈ 1.96.
                extraWhiteHeight = extraPdfCompressHeight * 2;
            }
            // update the dimensions
            currentWidth = boundsWidth + 2 * extraWhiteWidth;
            // In every branch the selection comes out as maxWidth / scalingFactor by maxHeight /
            // scalingFactor, the display area in page inches. The position below shifts it left
            // and up by the margins, clamping at 0 or at the page's far edge.
            currentHeight = boundsHeight + extraPdfCompressHeight + extraWhiteHeight;

            // Adjust the coordinates of the top left corner so that the white space is added to the right and left and the PDF is compressed on the top and bottom

            // sigLeft
            if (sigLeft - extraWhiteWidth < 0)
            {
                // The white space doesn't fit on the left side
                // -> Set the left PDF border to 0
                sigLeft = 0;
            }
            else if (sigLeft + boundsWidth + extraWhiteWidth > this.mStPadLib.PDFGetWidth(this.PRI.CurrentPage, MeasurementUnit.Inches))
            {
                // The white space doesn't fit on the right side
                // -> Set the left PDF border so that the whole contract area fits into the display
                sigLeft = this.mStPadLib.PDFGetWidth(this.PRI.CurrentPage, MeasurementUnit.Inches) - (boundsWidth + extraWhiteWidth * 2);
            }
            else
            {
                // Add the extra white space
                sigLeft = sigLeft - extraWhiteWidth;
            }

            // sigTop
            if (sigTop - extraWhiteHeight < 0)
            {
                // The white space doesn't fit on the top
                // -> Set the top PDF border to 0
                sigTop = 0;
            }
            else if (sigTop + boundsHeight + extraPdfCompressHeight + extraWhiteHeight > this.mStPadLib.PDFGetHeight(this.PRI.CurrentPage, MeasurementUnit.Inches))
            {
                // The white space doesn't fit at the bottom
                // -> Set the top PDF border so that the whole contract area and the white space fit into the display
                sigTop = this.mStPadLib.PDFGetHeight(this.PRI.CurrentPage, MeasurementUnit.Inches) - (boundsHeight + extraWhiteHeight + extraPdfCompressHeight);
            }
            else
            {
                // Add the extra white space
                sigTop = sigTop - extraWhiteHeight;
            }

            // Pixel widths of the black bars, kept as ints. They stay 0 unless the page is smaller
            // than the selection.
            var extraWidth = 0;
            var extraHeight = 0;

            // Check if continuing padding is necessary
            if (currentWidth > this.mStPadLib.PDFGetWidth(this.PRI.CurrentPage, MeasurementUnit.Inches))
            {
                // Display the complete PDF if it is too small for the select rect
                currentWidth = this.mStPadLib.PDFGetWidth(this.PRI.CurrentPage, MeasurementUnit.Inches);
                // Set up the centered PDF area and the white space on the left and right
                extraWidth = (int)Math.Round((this.mStPadLib.DisplayWidth / hDpi - this.mStPadLib.PDFGetWidth(this.PRI.CurrentPage, MeasurementUnit.Inches) * scalingFactor) * hDpi / 2);
                // Example: a display 8 in wide at scale 1 and a page 7 in wide give (8 − 7) × 100
                // / 2 = 50 px of bar on each side, and the selection starts at the page's left
                // edge.
                sigLeft = 0;
            }

            if (currentHeight > this.mStPadLib.PDFGetHeight(this.PRI.CurrentPage, MeasurementUnit.Inches))
            {
                // Display the complete PDF if it is too small for the select rect
                currentHeight = this.mStPadLib.PDFGetHeight(this.PRI.CurrentPage, MeasurementUnit.Inches);
                // Set up the centered PDF area and the white space on the top and bottom
                extraHeight = (int)Math.Round(((this.mStPadLib.DisplayHeight - top) / hDpi - this.mStPadLib.PDFGetHeight(this.PRI.CurrentPage, MeasurementUnit.Inches) * scalingFactor) * hDpi / 2);
                // Same as for width, but measured in the display height below top.
                sigTop = 0;
            }

            // DisplaySetPDF later draws the page at extraWidth, top + extraHeight, which places it
            // between these bars.
            if (extraWidth != 0 || extraHeight != 0)
            {
                // Extend the PDF area and add the white space
                if (extraWidth != 0)
                {
                    // Each side bar spans the height below top. One copy goes at the left edge and
                    // one at DisplayWidth − extraWidth.
                    var blackSideBitmap = new Bitmap(extraWidth, this.mStPadLib.DisplayHeight - top);
                    // Fill it black
                    using (Graphics g = Graphics.FromImage(blackSideBitmap))
                        g.FillRectangle(Brushes.Black, 0, 0, blackSideBitmap.Width, blackSideBitmap.Height);
                    // Add the border left and right of the PDF area
                    this.mStPadLib.DisplaySetImage(0, top, blackSideBitmap);
                    this.mStPadLib.DisplaySetImage(this.mStPadLib.DisplayWidth - extraWidth, top, blackSideBitmap);
                }

                if (extraHeight != 0)
                {
                    // The top and bottom bars span the display width. One sits at top and the
                    // other ends at the display's bottom edge; both start at x left.
                    var blackHeightBitmap = new Bitmap(this.mStPadLib.DisplayWidth, extraHeight);
                    // Fill it black
                    using (Graphics g = Graphics.FromImage(blackHeightBitmap))
                        g.FillRectangle(Brushes.Black, 0, 0, blackHeightBitmap.Width, blackHeightBitmap.Height);
                    // Add the border above and below the PDF area
                    this.mStPadLib.DisplaySetImage(left, top, blackHeightBitmap);
                    this.mStPadLib.DisplaySetImage(left, this.mStPadLib.DisplayHeight - extraHeight, blackHeightBitmap);
                }
            }
            #endregion

            // Set the PDF area which will be rendered
            this.mStPadLib.PDFSelectRect(this.PRI.CurrentPage, sigLeft, sigTop, currentWidth, currentHeight, MeasurementUnit.Inches);
            // Display the PDF area
            this.mStPadLib.DisplaySetPDF(extraWidth, top + extraHeight, this.PRI.CurrentPage, scalingFactor, PdfFlag.None);
            }
        }

        /// <summary>
        /// components stays null in this code, so the disposal work is done by base.Dispose, which
        /// also disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the preview control, which mirrors the signature in a blue pen, above three 48 px
        /// picture boxes wired to btOk_Click, btCancel_Click and btRetry_Click, and wires Load to
        /// CaptureWindow_Load. ControlBox is off, so there is no title-bar close button and the
        /// window is left through these buttons or the pad hotspots.
        /// </summary>
        private void InitializeComponent()
        {
            this.stPadLibControl1 = new obsanor.STPadLibNet.STPadLibControl();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // stPadLibControl1
            // 
            this.stPadLibControl1.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.stPadLibControl1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.stPadLibControl1.ControlAppName = "(null)";
            this.stPadLibControl1.ControlBackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.stPadLibControl1.ControlMirrorDisplay = obsanor.STPadLibNet.MirrorMode.Signature;
            this.stPadLibControl1.ControlPenColor = System.Drawing.Color.FromArgb(0, 0, 255);
            this.stPadLibControl1.ControlPenWidth = 0;
            this.stPadLibControl1.ControlRectColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.stPadLibControl1.DeviceLedDefaultFlag = true;
            this.stPadLibControl1.DisplayRotation = 0;
            this.stPadLibControl1.DisplayScrollSpeed = 100;
            this.stPadLibControl1.Location = new System.Drawing.Point(17, 31);
            this.stPadLibControl1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.stPadLibControl1.Name = "stPadLibControl1";
            this.stPadLibControl1.Size = new System.Drawing.Size(359, 126);
            this.stPadLibControl1.TabIndex = 6;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = SignoAPI.Properties.Resources.rundeEckeGruen;
            this.pictureBox1.Image = SignoAPI.Properties.Resources.ok;
            this.pictureBox1.Location = new System.Drawing.Point(17, 176);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 7;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.btOk_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackgroundImage = SignoAPI.Properties.Resources.rundeEckerot;
            this.pictureBox2.Image = SignoAPI.Properties.Resources.storno;
            this.pictureBox2.Location = new System.Drawing.Point(101, 176);
            this.pictureBox2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(48, 48);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 8;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // pictureBox3
            // 
            this.pictureBox3.BackColor = System.Drawing.SystemColors.Control;
            this.pictureBox3.BackgroundImage = SignoAPI.Properties.Resources.rundeEcke1;
            this.pictureBox3.Image = SignoAPI.Properties.Resources.refresh;
            this.pictureBox3.Location = new System.Drawing.Point(195, 176);
            this.pictureBox3.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(48, 48);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox3.TabIndex = 9;
            this.pictureBox3.TabStop = false;
            this.pictureBox3.Click += new System.EventHandler(this.btRetry_Click);
            // 
            // CaptureWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(407, 257);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.stPadLibControl1);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CaptureWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CaptureWindow";
            this.Load += new System.EventHandler(this.CaptureWindow_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
