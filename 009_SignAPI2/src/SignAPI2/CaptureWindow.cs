/*
 * Runs a signing dialog for a signature pad: on Load it binds the pad library to the on-form
 * control, subscribes to disconnect and hotspot events, draws buttons and either a signature line
 * or a cut-out of a PDF page on the pad, then starts capture. Pad hotspot presses are marshalled
 * onto the UI thread and routed to the same OK, Cancel and Retry handlers that the form's three
 * picture boxes use. The caller must set PRI before the form loads for a PDF page to be shown,
 * since SetupPad reads it during Load. OK closes with DialogResult.OK only after the signature
 * passes a length check.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using obsanor.STPadLibNet;
using System.Runtime.Serialization;

namespace SignAPI2
{
	public class CaptureWindow : System.Windows.Forms.Form
	{
		#region Fields
		/// <summary>
		/// obsanor STPadLibNet object reference.
		/// </summary>
		private STPadLib mStPadLib;
		/// <summary>
		/// Hotspot ids returned by SensorAddHotSpot in SetupPad; they stay -1 until then, and also
		/// stay -1 if the pad type matches no branch there.
		/// </summary>
		private int _IDOK = -1;
		private int _IDCANCEL = -1;
		private int _IDRETRY = -1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Pad control whose DeviceDisconnected and SensorHotSpotPressed events drive the form once
		/// CaptureWindow_Load subscribes to them.
		/// </summary>
		private STPadLibControl stPadLibControl1;
		/// <summary>
		/// On-screen OK, Cancel and Retry buttons in that order; InitializeComponent wires their
		/// Click events to the same handlers that the pad hotspots reach.
		/// </summary>
		private PictureBox pictureBox1;
		private PictureBox pictureBox2;
		private PictureBox pictureBox3;

		#endregion

		#region Properties
		/// <summary>
		/// Which PDF page to show on the pad and where the signature region lies on it; RenderPdf
		/// divides the four Sig values by 72 to get inches. A default instance has CurrentPage 0,
		/// which SetupPad reads as no PDF, while the constructor rejects pages below 1, so only a
		/// constructed value turns PDF display on.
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
			/// Validates before assigning: page at least 1, each bound at least 0 and data
			/// non-null; a failure throws before any property is set. The bounds are not checked
			/// against each other.
			/// </summary>
			public PdfRenderInformation(int currentPage, double sigLeft, double sigRight, double sigTop, double sigBottom, byte[] pdfFileData) : this()
			{
				if(currentPage < 1)
					throw new ArgumentOutOfRangeException("currentPage");
				if(sigLeft < 0.0)
					throw new ArgumentOutOfRangeException("sigLeft");
				if(sigRight < 0.0)
					throw new ArgumentOutOfRangeException("sigRight");
				if(sigTop < 0.0)
					throw new ArgumentOutOfRangeException("sigTop");
				if(sigBottom < 0.0)
					throw new ArgumentOutOfRangeException("sigBottom");
				if(pdfFileData == null)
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
		/// Write-only from outside: callers set it before the form loads, and only SetupPad and
		/// RenderPdf read it.
		/// </summary>
		public PdfRenderInformation PRI { private get; set; }
		#endregion

		#region Constructor / Destructor


		/// <summary>
		/// Private, so outside callers must use the constructor that supplies the pad library,
		/// which every handler dereferences.
		/// </summary>
		private CaptureWindow()
        {
			InitializeComponent();
        }
		
		public CaptureWindow(STPadLib stPadLib)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The library is not bound to the control here; CaptureWindow_Load does that with
			// ControlSetSTPadLib.
			this.mStPadLib = stPadLib;
		}

		#endregion

		#region Windows Close / Destroy

		/// <summary>
		/// We need to deregister our two EventHandlers at the end.
		/// </summary>
		/// <param name="e">
		/// Cancel event args, passed on to the base class.
		/// </param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Removes the two handlers added in CaptureWindow_Load so pad events after closing no
			// longer reach this form; an exception is shown in a message box instead of
			// propagating.
			try
			{
				// Deregister events handler.
				stPadLibControl1.DeviceDisconnected -= mStPadLib_DeviceDisconnected;
				stPadLibControl1.SensorHotSpotPressed -= mStPadLib_SensorHotSpotPressed;

				base.OnClosing(e);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
		#endregion


		/// <summary>
		/// This method handles the DeviceDisconnected Event.
		/// This event will only get fired, if a device will got disconnected(usb cable unplugged).
		/// </summary>
		/// <param name="sender"> Source of Event </param>
		/// <param name="e"> DeviceDisconnected Event </param>
		private void mStPadLib_DeviceDisconnected(object sender,DeviceDisconnectedEventArgs e)
		{
			// Invoke runs DeviceDisconnected synchronously on the form's thread, so it can show a
			// message box and close the form.
			DeviceDisconnectedEventHandler mMethInvoker = new DeviceDisconnectedEventHandler(DeviceDisconnected);
			this.Invoke(mMethInvoker,new object[]{sender, e});
		}



		private void mStPadLib_SensorHotSpotPressed(object sender, SensorHotSpotPressedEventArgs e)
        {
			// Make sure that your appliation is not responsible for the current
			// thread. If necessary, use the Invoke function for this.
			SensorHotSpotPressedEventHandler mMethInvoker = new SensorHotSpotPressedEventHandler(SensorHotSpotPressed);
			this.Invoke(mMethInvoker, new object[] { sender, e });
		}

		private void SensorHotSpotPressed(object sender, SensorHotSpotPressedEventArgs e)
        {
			// Each case uses a when guard because the ids are runtime fields, not constants; the
			// first matching id wins and an id matching none is ignored. Example: if SetupPad
			// stored _IDRETRY = 1, a press reporting hotSpotId 1 runs btRetry_Click.
			switch (e.hotSpotId)
			{
				case var _ when e.hotSpotId == _IDOK:
					btOk_Click(sender, EventArgs.Empty);
					break;
				case var _ when e.hotSpotId == _IDCANCEL:
					btCancel_Click(sender, EventArgs.Empty);
					break;
				case var _ when e.hotSpotId == _IDRETRY:
					btRetry_Click(sender, EventArgs.Empty);
					break;
			}
		}

		private void DeviceDisconnected(object sender,DeviceDisconnectedEventArgs e)
		{
			// Only a disconnect at index 0 closes the form, the same device index SetupPad
			// queries; other indices are ignored.
			if(e.index == 0)
			{
				System.Windows.Forms.MessageBox.Show("The device was disconnected");
				this.Close();
			}
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
			try
			{
				// Cancels capture on the pad before closing; DialogResult is not set to OK here,
				// unlike btOk_Click.
				mStPadLib.SignatureCancel();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void btRetry_Click(object sender, EventArgs e)
		{
			try
			{
				// Clears the captured signature and keeps the form open so the signer can sign
				// again.
				mStPadLib.SignatureRetry();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
		private void btOk_Click(object sender, EventArgs e)
		{
			try
			{
				// The value SignatureConfirm returns is compared against 100; anything lower
				// counts as too short. Example: 60 throws, 100 passes.
				int siglen = mStPadLib.SignatureConfirm();
				if(siglen < 100)
                {
					// Thrown to reach the handler below, which shows the message and calls
					// SignatureRetry, leaving the form open.
					throw new SignatureTooShortException("Die Unterschrift war zu kurz, bitte Unterschreiben Sie erneut");
                }

				int result = mStPadLib.SignatureState;
				// Setting DialogResult before Close lets a ShowDialog caller receive OK.
				DialogResult = DialogResult.OK;
				this.Close();
			}
			catch(SignatureTooShortException ex)
			{
				MessageBox.Show(ex.Message);
				mStPadLib.SignatureRetry();
			}
			catch (Exception ex)
			{
				// Any other failure is only reported; capture is neither retried nor cancelled
				// here.
				MessageBox.Show(ex.Message, "CaptureWindow.cs");
			}
		}

		private void CaptureWindow_Load(object sender, EventArgs e)
		{
			try
			{
			// The library is bound to the control first, since the subscriptions and
			// SignatureStart below go through the control; SetupPad runs before SignatureStart so
			// the layout and hotspot ids exist when capture begins.
			stPadLibControl1.ControlSetSTPadLib(mStPadLib);
			stPadLibControl1.DeviceDisconnected += mStPadLib_DeviceDisconnected;
			stPadLibControl1.SensorHotSpotPressed += mStPadLib_SensorHotSpotPressed;
			SetupPad();
			stPadLibControl1.SignatureStart();
			}
			catch (STPadException ex)
			{
				// Only STPadException is caught; on it the form closes without starting capture.
				MessageBox.Show(ex.Message, "CaptureWindow.cs line 178");
				this.Close();
			}
		}

		/// <summary>
		/// Draws the pad layout for device 0: the device type picks button positions and images,
		/// each button gets a hotspot whose id is stored, then RenderPdf or the signature-line
		/// image fills the area below, and finally the background buffer is shown.
		/// </summary>
		private void SetupPad()
		{

			string serial;
			int type;
			// Only the type output is used below, where it picks the layout branch.
			mStPadLib.DeviceGetInfo(out serial, out type, 0);
			int conn = mStPadLib.DeviceGetConnectionType(0);
			int count = mStPadLib.DeviceGetCount(); 
			if (mStPadLib.DeviceGetCapabilities(0).HasBacklight)
			{
				mStPadLib.DisplaySetBacklight(BacklightMode.Maximum);
			}


			// All drawing goes to the background buffer first so the finished layout reaches the
			// foreground in one step at the end.
			mStPadLib.DisplaySetTarget(DisplayTarget.BackgroundBuffer);
			int x = 0, y = 0;
			System.Drawing.Bitmap image = null;


			// Auswahl der korrekten Bildschirmdarstellung in Abhängigkeit
			// vom Gerättyp. Zugleich werden die Bilder geladen.
			mStPadLib.RSASetHash(HashAlgo.SHA256);
			// Each branch repeats one pattern: draw a button image at (x, y), register a hotspot
			// of exactly that image's width and height, and store the id for SensorHotSpotPressed.
			// After the branch, x and y hold the signature line position, which RenderPdf also
			// takes as the top edge of the PDF area.
			if (type == 1 || type == 2)
			{
				x = 10;
				y = 6;
				image = Properties.Resources.SigmaCancel;

				mStPadLib.DisplaySetImage(x, y, image);
				_IDCANCEL = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);

				x = 120;
				y = 6;
				image = Properties.Resources.SigmaRetry;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDRETRY = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);

				x = 230;
				y = 6;
				image = Properties.Resources.SigmaConfirm;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDOK = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);

				mStPadLib.SensorSetSignRect(0, 39, 0, 0);
				x = 19; y = 80;
				image = Properties.Resources.SigmaSigLineNew;
				mStPadLib.DisplaySetImage(x, y, image);
			}
			else if (type == 11 || type == 12)
			{
				x = 24;
				y = 10;
				image = Properties.Resources.OmegaCancel;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDCANCEL = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				x = 234;
				image = Properties.Resources.OmegaRetry;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDRETRY = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				x = 444;
				image = Properties.Resources.OmegaConfirm;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDOK = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				mStPadLib.SensorSetSignRect(0,86,0,0);
				x = 23; y = 86;
				image = Properties.Resources.OmegaSigLineNew;
			}
			else if (type == 15 || type == 16)
			{
				x = 15;
				y = 10;
				image = Properties.Resources.OmegaCancel;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDCANCEL = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				x = 309;
				image = Properties.Resources.OmegaRetry;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDRETRY = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				x = 602;
				image = Properties.Resources.OmegaConfirm;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDOK = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				mStPadLib.SensorSetSignRect(0, 86, 0, 0);
				x = 15; y = 86;
				image = Properties.Resources.GammaSigLineNew;
			}
			else if (type == 21 || type == 22)
			{
				x = 150;
				y = 20;
				image = Properties.Resources.OmegaCancel;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDCANCEL = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				x = 555;
				image = Properties.Resources.OmegaRetry;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDRETRY = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				x = 960;
				image = Properties.Resources.OmegaConfirm;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDOK = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				mStPadLib.SensorSetSignRect(0, 100, 0, 0);
				// This type's signature line starts at x 0; its y is replaced below when no PDF is
				// shown.
				y = 100;
				x = 0;
				image = Properties.Resources.DeltaSigLine;
			}
			else if (type == 31 || type == 32 || type == 33)
			{
				x = 30;
				y = 30;
				image = Properties.Resources.AlphaCancel;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDCANCEL = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				x = 344;
				image = Properties.Resources.AlphaRetry;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDRETRY = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				x = 658;
				image = Properties.Resources.AlphaConfirm;
				mStPadLib.DisplaySetImage(x, y, image);
				_IDOK = mStPadLib.SensorAddHotSpot(x, y, image.Width, image.Height);
				mStPadLib.SensorSetSignRect(0, 120, 768, 1246);
				x = 75; y = 120;
				image = Properties.Resources.AlphaSigLineNew;
			}
			// CurrentPage is above 0 only when PRI was built with its constructor, so an unset PRI
			// falls through to the signature line.
			if(PRI.CurrentPage > 0)
            {
				RenderPdf(type, x, y);
			}
            else
            {
				// For these types the line goes at a fixed y instead of the branch's y: 200 above
				// the display's bottom edge for types 21 and 22, and 600 for types 31 to 33.
				if (type == 21 || type == 22)
				{
					y = mStPadLib.DisplayHeight - 200;
				}
				if (type == 31 || type == 32 || type == 33)
				{
					y = 600;
				}
				mStPadLib.DisplaySetImage(x, y, image);
			}
			// Switches back to the foreground before copying the stored background onto it.
			mStPadLib.DisplaySetTarget(DisplayTarget.ForegroundBuffer);

			// Bilder in den Vordergrundbildschirm übertragen
			mStPadLib.DisplaySetImageFromStore(DisplayTarget.BackgroundBuffer);
		}

		/// <summary>
		/// Shows the part of PRI's page around the signature region in the area below top: it sizes
		/// a window in inches that centres the region horizontally with twice as much room above as
		/// below, scales down when the region does not fit, keeps the window inside the page, pads
		/// with black bars when the page is smaller than the area, then draws it. For types 1 and 2
		/// it draws nothing.
		/// </summary>
		private void RenderPdf(int padType, int left, int top)
        {
			double sigLeft = PRI.SigLeft;
			double sigRight = PRI.SigRight;
			double sigTop = PRI.SigTop;
			double sigBottom = PRI.SigBottom;

			bool isSigma = false;
			if (padType == 1 || padType == 2)
			{
				isSigma = true;
			}
			if(!isSigma)
            {
				mStPadLib.PDFLoad(PRI.PdfFileData);
				// Pixels per inch for this page, used to turn the pad's pixel sizes into inches.
				// Example: a page 612 pixels and 8.5 inches wide gives 72, so a 640-pixel display
				// spans about 8.89 inches.
				double factor = mStPadLib.PDFGetWidth(PRI.CurrentPage, MeasurementUnit.Pixels) / mStPadLib.PDFGetWidth(PRI.CurrentPage, MeasurementUnit.Inches);
				double displayWidth = mStPadLib.DisplayWidth / factor;
				// Only the height below top is available, since the buttons occupy the space above
				// it.
				double displayHeight = (mStPadLib.DisplayHeight - top) / factor;

				double sigWidth = (sigRight - sigLeft) / 72.0;
				double sigHeight = (sigBottom - sigTop) / 72.0;
				sigLeft = sigLeft / 72.0;
				sigTop = sigTop / 72.0;

				double xScale = 0.0;
				double yScaleUpper = 0.0;
				double yScaleLower = 0.0;
				double scale = 1.0;

				// Falls das Bildschirminhalt über den Rand hinaus geht, muss der Ausschnitt skaliert werden
				if (sigWidth > displayWidth || sigHeight > displayHeight)
				{
					double diffWidth = sigWidth - displayWidth;
					double diffHeight = sigHeight - displayHeight;
					// The dimension that overflows more decides the scale; spare space in the
					// other one is split as in the fitting case. Example: region 12 by 2, display
					// 10 by 4 gives diffWidth 2 ≥ -2, scale 10/12 ≈ 0.833, yScaleLower (4.8 − 2)/3
					// ≈ 0.93 and yScaleUpper ≈ 1.87.
					if (diffWidth >= diffHeight)          //x-Skalierung
					{
						scale = displayWidth / sigWidth;
						yScaleLower = (displayHeight/scale-sigHeight)/3;
						yScaleUpper = yScaleLower*2;
					}
					else                                 //y-Skalierung
					{
						scale = displayHeight / sigHeight;
						xScale = (displayWidth/scale-sigWidth)/2;
					}
				}
				else
				{
					// Fitting case: spare width split evenly left and right, spare height one
					// third below and two thirds above. Example: display 10 by 4 inches and region
					// 4 by 1 gives xScale 3, yScaleLower 1, yScaleUpper 2.
					xScale = (displayWidth - sigWidth) / 2.0;
					yScaleLower = (displayHeight - sigHeight) / 3.0;
					yScaleUpper = yScaleLower * 2.0;
				}
				// Window size is the region plus its margins; in the fitting case this gives back
				// the display size, e.g. 4 + 2·3 = 10.
				displayWidth = sigWidth + 2 * xScale;
				displayHeight = sigHeight + yScaleLower + yScaleUpper;

				// Shifts the left edge by the margin, clamped so the window starts at 0 or ends at
				// the page's right edge rather than leaving the page.
				if (sigLeft - xScale < 0)                   //Auschnitt zu weit links
				{
					sigLeft = 0;
				}
				else if (sigLeft + sigWidth + xScale > mStPadLib.PDFGetWidth(PRI.CurrentPage, MeasurementUnit.Inches))       //Auschnitt zu weit nach rechts
				{
					sigLeft = mStPadLib.PDFGetWidth(PRI.CurrentPage, MeasurementUnit.Inches) - (sigWidth + xScale * 2);
				}
				else
				{
					sigLeft -= xScale;
				}

				// Same clamping vertically, placing the region below the larger upper margin.
				if (sigTop - yScaleUpper < 0)               //Ausschnitt zu weit oben
				{
					sigTop = 0;
				}
				else if (sigTop + sigHeight + yScaleUpper + yScaleLower > mStPadLib.PDFGetHeight(PRI.CurrentPage, MeasurementUnit.Inches))     //Ausschnitt zu weit unten
				{
					sigTop = mStPadLib.PDFGetHeight(PRI.CurrentPage, MeasurementUnit.Inches) - (sigHeight + yScaleLower + yScaleUpper);
				}
				else
				{
					sigTop -= yScaleUpper;
				}

				//Korrektur falls der Auschnitt größer ist als die PDF-Datei.
				int paddingX = 0, paddingY = 0;
				// When the page is narrower than the window, the whole page width is shown from 0
				// and paddingX is half the leftover display width in pixels after scaling the page
				// width.
				if (displayWidth > mStPadLib.PDFGetWidth(PRI.CurrentPage, MeasurementUnit.Inches))
				{
					displayWidth = mStPadLib.PDFGetWidth(PRI.CurrentPage, MeasurementUnit.Inches);
					paddingX = (int)Math.Round(((mStPadLib.DisplayWidth/factor - mStPadLib.PDFGetWidth(PRI.CurrentPage, MeasurementUnit.Inches) * scale) * factor) / 2);
					sigLeft = 0;
				}
				if (displayHeight > mStPadLib.PDFGetHeight(PRI.CurrentPage, MeasurementUnit.Inches))
				{
					displayHeight = mStPadLib.PDFGetHeight(PRI.CurrentPage, MeasurementUnit.Inches);
					paddingY = (int)Math.Round(((mStPadLib.DisplayHeight - top) / factor - mStPadLib.PDFGetHeight(PRI.CurrentPage, MeasurementUnit.Inches) * scale) * factor / 2);
					sigTop = 0;
				}

				//Ränder schwarz ausfüllen
				if (paddingX != 0 || paddingY != 0)
				{
					if (paddingX != 0)
					{
						// One black strip paddingX pixels wide and as tall as the area, drawn at
						// both the left and right edges.
						System.Drawing.Bitmap padRectX = new System.Drawing.Bitmap(paddingX, mStPadLib.DisplayHeight - top);
						using (Graphics g = System.Drawing
							.Graphics.FromImage(padRectX))
						{
							g.FillRectangle(Brushes.Black, 0, 0, padRectX.Width, padRectX.Height);
						}
						mStPadLib.DisplaySetImage(0, top, padRectX);
						mStPadLib.DisplaySetImage(mStPadLib.DisplayWidth - paddingX, top, padRectX);
					}
					if (paddingY != 0)
					{
						// One full-width strip paddingY pixels tall, drawn at the top of the area
						// and at the display's bottom edge.
						System.Drawing.Bitmap padRectY = new System.Drawing.Bitmap(mStPadLib.DisplayWidth, paddingY);
						using (Graphics g = System.Drawing
							.Graphics.FromImage(padRectY))
						{
							g.FillRectangle(Brushes.Black, 0, 0, padRectY.Width, padRectY.Height);
						}
						mStPadLib.DisplaySetImage(left, top, padRectY);
						mStPadLib.DisplaySetImage(left, mStPadLib.DisplayHeight - paddingY, padRectY);
					}
				}
				//PDF auswählen und auf Bildschirm ausgeben
				mStPadLib.PDFSelectRect(PRI.CurrentPage, sigLeft, sigTop, displayWidth, displayHeight, MeasurementUnit.Inches);
				// The page cut-out is offset by the padding so it sits between the black bars, and
				// drawn at the computed scale.
				mStPadLib.DisplaySetPDF(paddingX, top + paddingY, PRI.CurrentPage, scale, PdfFlag.None);
			}
        }

	    #region Dispose

		/// <summary>
		/// Clean up any resources being used.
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
		#endregion

		#region Generated Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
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
			this.stPadLibControl1.ControlBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.stPadLibControl1.ControlMirrorDisplay = obsanor.STPadLibNet.MirrorMode.Signature;
			this.stPadLibControl1.ControlPenColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(255)))));
			this.stPadLibControl1.ControlPenWidth = 0;
			this.stPadLibControl1.ControlRectColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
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
			this.pictureBox1.BackgroundImage = global::SignAPI2.Properties.Resources.rundeEckeGruen;
			this.pictureBox1.Image = global::SignAPI2.Properties.Resources.ok;
			this.pictureBox1.Location = new System.Drawing.Point(17, 176);
			this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 48);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 7;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Click += new System.EventHandler(this.btOk_Click);
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackgroundImage = global::SignAPI2.Properties.Resources.rundeEckerot;
			this.pictureBox2.Image = global::SignAPI2.Properties.Resources.storno;
			this.pictureBox2.Location = new System.Drawing.Point(101, 176);
			this.pictureBox2.Margin = new System.Windows.Forms.Padding(4);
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
			this.pictureBox3.BackgroundImage = global::SignAPI2.Properties.Resources.rundeEcke1;
			this.pictureBox3.Image = global::SignAPI2.Properties.Resources.refresh;
			this.pictureBox3.Location = new System.Drawing.Point(195, 176);
			this.pictureBox3.Margin = new System.Windows.Forms.Padding(4);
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
			this.Margin = new System.Windows.Forms.Padding(4);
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
		#endregion
	}

	/// <summary>
	/// Used by btOk_Click to signal a too-short signature; it is caught there and never leaves the
	/// form. The serialization constructor goes with the Serializable attribute.
	/// </summary>
	[Serializable]
	internal class SignatureTooShortException : Exception
	{
		public SignatureTooShortException()
		{
		}

		public SignatureTooShortException(string message) : base(message)
		{
		}

		public SignatureTooShortException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected SignatureTooShortException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
