/*
 * Runs a dialog that finds mobile signing devices, connects to one with a pairing code, captures a
 * signature on it and hands back the signature data, image bytes and device name. The
 * MobileCapture service is started in the constructor, and its found and lost events fill the
 * device combo box. Choosing a device or clicking Connect hooks this form's handlers onto that
 * MobileDevice and connects. A successful connect clicks the hidden Start button to begin capture.
 * A confirmed signature fills the public properties, sets DialogResult to OK and releases the
 * device and service, and captureReleased keeps Dispose from releasing them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using obsanor.signoMobileCapture;
using SignoAPI.Properties;

namespace SignoAPI
{
    public class MobileForm : Form
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Discovery service owned by the form. It is started in the constructor and disposed
        /// either after a confirmed signature or in Dispose.
        /// </summary>
        private MobileCapture mMobileCapture = new MobileCapture();
        /// <summary>
        /// Device whose events are routed to this form. BtConnect_Click replaces it with the combo
        /// box selection, and it is null until the first connect.
        /// </summary>
        private MobileDevice mMobileDevice;
        /// <summary>
        /// Image delivered with the confirmed signature; ImageToByteArray turns it into
        /// SignatureDataImage.
        /// </summary>
        private Image mImgSignatureImage;
        /// <summary>
        /// Set true right after Connect is called and set false by the error recovery paths, which
        /// use it to decide whether to reconnect before restarting capture. Disconnect() only
        /// reaches the device while it is true.
        /// </summary>
        private bool isConnected = false;
        private string device = string.Empty;
        /// <summary>
        /// Becomes true once the device and the discovery service have been disposed, so Dispose
        /// does not release them a second time.
        /// </summary>
        private bool captureReleased = false;

        private ComboBox comboBoxMobileDevice;
        private Label lbPairingCode;
        private TextBox tbPairingCode;
        private Button btConnect;
        private Button btDisconnect;
        private Button btStart;
        /// <summary>
        /// BtConnect_Click hands this control the same device that the form connects to.
        /// </summary>
        public MobileControl MobileControl;
        private PictureBox pbConnectStart;
        private PictureBox pbOk;
        private PictureBox pbCancel;
        private PictureBox pbRetry;

        /// <summary>
        /// Byteobjekt mit dem Unterschriftsbild
        /// </summary>
        public byte[] SignatureDataImage { get; set; }

        /// <summary>
        /// Byteobjekt mit den Signaturdaten
        /// </summary>
        public byte[] SignatureData { get; set; }

        /// <summary>
        /// Welches Gerät nutzt der Signierer
        /// </summary>
        public string Device { get; set; }

        /// <summary>
        /// Hooks the discovery events before StartService, so devices announced right away already
        /// reach the combo box. All buttons start disabled and grey, and they light up only when a
        /// device is found. If StartService throws, the message is shown, the capture objects are
        /// disposed and the process exits with code -1 instead of leaving the form open.
        /// </summary>
        public MobileForm()
        {
            InitializeComponent();

            this.mMobileCapture.MobileDeviceFound += new MobileDeviceFoundHandler(MobileCapture_MobileDeviceFound);
            this.mMobileCapture.MobileDeviceLost += new MobileDeviceLostHandler(MobileCapture_MobileDeviceLost);
            this.mMobileCapture.BonjourError += new BonjourErrorHandler(MobileCapture_BonjourError);
            this.mMobileCapture.MobileCaptureError += new MobileCaptureErrorHandler(MobileCapture_MobileCaptureError);

            btConnect.Enabled = false;
            btDisconnect.Enabled = false;

            this.disableAndGrayOutButtons();

            this.comboBoxMobileDevice.Enabled = true;

            try
            {
                this.mMobileCapture.StartService();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                if (this.mMobileDevice != null)
                {
                    this.mMobileDevice.Disconnect();
                    this.mMobileDevice.Dispose();
                }
                this.mMobileCapture.Dispose();

                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Puts the form into its no-device state: the OK, cancel, retry and connect-start picture
        /// boxes stop taking clicks and show grey images. Used at startup, when the last device
        /// disappears and after a failed connection attempt.
        /// </summary>
        private void disableAndGrayOutButtons()
        {
            this.pbOk.Enabled = false;
            this.pbCancel.Enabled = false;
            this.pbRetry.Enabled = false;
            this.pbConnectStart.Enabled = false;
            this.pbOk.BackgroundImage = Resources.rundeEckeGrau;
            this.pbCancel.BackgroundImage = Resources.rundeEckeGrau;
            this.pbRetry.BackgroundImage = Resources.rundeEckeGrau;
            this.pbConnectStart.Image = Resources.SignoPad_iconDisabled1;
        }

        /// <summary>
        /// Adds each announced device to the list, makes it the current selection and enables and
        /// recolours the action picture boxes. Exceptions are only shown, not rethrown.
        /// </summary>
        private void MobileCapture_MobileDeviceFound(object sender, MobileDeviceEventArgs e)
        {
            try
            {
                this.comboBoxMobileDevice.Items.Add(e.Device);
                // Setting SelectedItem raises SelectedIndexChanged, so a newly found device that
                // has a stored pairing code is connected at once.
                this.comboBoxMobileDevice.SelectedItem = e.Device;
                btConnect.Enabled = true;
                this.pbOk.Enabled = true;
                this.pbCancel.Enabled = true;
                this.pbRetry.Enabled = true;
                this.pbConnectStart.Enabled = true;

                this.pbOk.BackgroundImage = Resources.rundeEckeGruen;
                this.pbCancel.BackgroundImage = Resources.rundeEckerot;
                this.pbRetry.BackgroundImage = Resources.rundeEcke1;
                this.pbConnectStart.Image = Resources.Rastergrafik;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Removes the lost device and disables Disconnect and Start in every case. When no device
        /// is left, the form returns to its grey no-device state.
        /// </summary>
        private void MobileCapture_MobileDeviceLost(object sender, MobileDeviceEventArgs e)
        {
            try
            {
                this.comboBoxMobileDevice.Items.Remove(e.Device);
                if (this.comboBoxMobileDevice.Items.Count == 0)
                {
                    this.comboBoxMobileDevice.Text = string.Empty;
                    this.tbPairingCode.Text = string.Empty;
                    btConnect.Enabled = false;
                    this.disableAndGrayOutButtons();
                }
                else
                {
                    // Falls back to the last remaining entry; for example, with [A, B] and B lost,
                    // Count - 1 = 0 selects A. This raises SelectedIndexChanged before the next
                    // line clears the code box.
                    this.comboBoxMobileDevice.SelectedIndex = this.comboBoxMobileDevice.Items.Count - 1;
                    this.tbPairingCode.Text = string.Empty;
                    btConnect.Enabled = true;
                }
                btDisconnect.Enabled = false;
                btStart.Enabled = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reports the error code both as its enum name and as its integer value. The same handler
        /// is also hooked onto each connected device in BtConnect_Click.
        /// </summary>
        private void MobileCapture_BonjourError(object sender, BonjourErrorEventArgs e)
        {
            MessageBox.Show(string.Format("A communication error occured.\nBonjour returned the following error code: {0} ({1})",
                e.ErrorCode.ToString(), (int)e.ErrorCode));
        }

        /// <summary>
        /// Recovers from a capture error in order: disconnect and clear isConnected, show the
        /// warning, then reconnect and restart capture. The one exception is a connection-attempt
        /// failure, which only greys the buttons. Invoke runs each step on the form's thread and
        /// waits for it, so the steps keep this order.
        /// </summary>
        private void MobileCapture_MobileCaptureError(object sender, MobileCaptureErrorEventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                btDisconnect.PerformClick();

                this.isConnected = false;
            }));

            MessageBox.Show(e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            // The connection failure is recognised by the exception's message text, so the branch
            // depends on that exact wording.
            if (e.Exception.Message.Contains("Ein Verbindungsversuch ist fehlgeschlagen"))
            {
                this.disableAndGrayOutButtons();
                return;
            }

            // isConnected was just cleared above, so the reconnect runs here, and BtConnect_Click
            // sets the flag true again.
            if (!this.isConnected)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    this.btConnect.PerformClick();
                }));
            }

            // Restarts capture through btStart_Click, which reloads the stored pairing code and
            // calls CaptureSignature.
            this.Invoke(new MethodInvoker(() =>
            {
                this.btStart.PerformClick();
            }));
        }

        /// <summary>
        /// Handles the connect result. On success it enables Disconnect and Start, sizes the
        /// signature area to the device and starts capture. On failure it erases the stored pairing
        /// code for the device name and greys the action buttons.
        /// </summary>
        private void MobileDevice_Connected(object sender, DeviceConnectedEventArgs e)
        {
            if (e.Result == DeviceConnectResult.Success)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    this.btConnect.Enabled = false;
                    this.btDisconnect.Enabled = true;
                    this.btStart.Enabled = true;
                    // The signature area takes the device's full width and height at a fixed
                    // resolution of 72.
                    this.mMobileDevice.SignatureWidth = this.mMobileDevice.Width;
                    this.mMobileDevice.SignatureHeight = this.mMobileDevice.Height;
                    this.mMobileDevice.SignatureResolution = 72;
                }));

                this.Invoke(new Action(() =>
                {
                    // btStart is normally hidden. It is shown briefly because Button.PerformClick
                    // only fires when the button can be selected, which requires it to be visible
                    // and enabled.
                    btStart.Show();
                    btStart.PerformClick();
                    btStart.Hide();
                    this.pbOk.Enabled = true;
                    this.pbCancel.Enabled = true;
                    this.pbRetry.Enabled = true;
                    this.pbOk.BackgroundImage = Resources.rundeEckeGruen;
                    this.pbCancel.BackgroundImage = Resources.rundeEckerot;
                    this.pbRetry.BackgroundImage = Resources.rundeEcke1;
                    this.pbConnectStart.Image = Resources.Rastergrafik;
                }));
            }
            else
            {
                // BtConnect_Click stores the typed code before connecting, so the result is shown
                // only if a non-empty code was tried. The code is then blanked below, so a later
                // failure with an empty code stays silent.
                if (SignoHelper.GetAppSetting(this.mMobileDevice.Name) != string.Empty)
                {
                    MessageBox.Show(e.Result.ToString());
                }
                this.Invoke(new Action(() =>
                {
                    SignoHelper.SetAppSetting(this.mMobileDevice.Name, string.Empty);
                    this.tbPairingCode.Text = string.Empty;
                    this.pbOk.Enabled = false;
                    this.pbCancel.Enabled = false;
                    this.pbRetry.Enabled = false;
                    this.pbOk.BackgroundImage = Resources.rundeEckeGrau;
                    this.pbCancel.BackgroundImage = Resources.rundeEckeGrau;
                    this.pbRetry.BackgroundImage = Resources.rundeEckeGrau;
                }));
            }
        }

        /// <summary>
        /// Once capture runs, Start is disabled so capture is not requested twice, while Disconnect
        /// stays available.
        /// </summary>
        private void MobileDevice_SigningStarted(object sender, EventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                this.btDisconnect.Enabled = true;
                this.btStart.Enabled = false;
            }));
        }

        /// <summary>
        /// A cancel from the device ends the session and greys the action buttons.
        /// </summary>
        private void MobileDevice_SigningCanceled(object sender, EventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                this.btDisconnect.Enabled = true;
                this.btStart.Enabled = true;
                // Disconnect is enabled just above so that this PerformClick fires;
                // BtDisconnect_Click then unhooks the handlers and disconnects.
                this.btDisconnect.PerformClick();
                this.pbOk.Enabled = false;
                this.pbCancel.Enabled = false;
                this.pbRetry.Enabled = false;
                this.pbOk.BackgroundImage = Resources.rundeEckeGrau;
                this.pbCancel.BackgroundImage = Resources.rundeEckeGrau;
                this.pbRetry.BackgroundImage = Resources.rundeEckeGrau;
            }));
        }

        private void MobileDevice_SignatureConfirmed(object sender, SignatureConfirmedEventArgs e)
        {

            // With fewer than 100 points nothing is stored and SignatureTooShortException is
            // thrown; for example, 99 points throws and 100 points passes.
            if (e.NumSignaturePoints < 100)
            {
                throw new SignatureTooShortException("Der Unterschriftenzug war zu kurz, bitte wiederholen Sie den Vorgang");
            }

            Settings.Default.mobileDevice = this.mMobileDevice.Name;

            // On the form's thread, fills the results and then releases the device and the
            // discovery service. captureReleased is set so that Dispose skips them.
            this.Invoke(new MethodInvoker(() =>
            {
                this.btDisconnect.Enabled = true;
                this.btStart.Enabled = true;
                // Setting DialogResult closes a modal form. The properties below are set within
                // the same invoked call.
                this.DialogResult = DialogResult.OK;

                this.SignatureData = e.SignData;
                this.mImgSignatureImage = e.Image;
                // Called for its side effect of filling SignatureDataImage; the returned array is
                // not needed here.
                this.ImageToByteArray();
                this.Device = this.mMobileDevice.Name;

                this.mMobileDevice.Disconnect();
                this.mMobileDevice.Dispose();
                this.mMobileCapture.Dispose();
                this.captureReleased = true;
            }));
        }

        /// <summary>
        /// Konvertiert ein Image-Objekt in ein Byte-Objekt
        /// </summary>
        /// <returns>konvertiertes Bild als Byte-Objekt</returns>
        public byte[] ImageToByteArray()
        {
            // Saves the image in its own RawFormat and caches the bytes in SignatureDataImage
            // before returning them. It needs mImgSignatureImage, which is set only after a
            // confirmed signature.
            using (var ms = new System.IO.MemoryStream())
            {
                this.mImgSignatureImage.Save(ms, this.mImgSignatureImage.RawFormat);
                this.SignatureDataImage = ms.ToArray();
                return this.SignatureDataImage;
            }
        }

        /// <summary>
        /// Switches to the device selected in the combo box. Every handler is unhooked from the
        /// previous device and it is disconnected; then the same handlers are hooked onto the new
        /// one, the typed code is stored under its name and Connect is called. The result arrives
        /// later in MobileDevice_Connected, and any exception is only shown.
        /// </summary>
        private void BtConnect_Click(object sender, EventArgs e)
        {
            try
            {
                // Unhooking first keeps the old device's events from reaching this form after the
                // switch.
                if (this.mMobileDevice != null)
                {
                    this.mMobileDevice.SigningStarted -= new EventHandler(this.MobileDevice_SigningStarted);
                    this.mMobileDevice.SigningCanceled -= new EventHandler(this.MobileDevice_SigningCanceled);
                    this.mMobileDevice.SignatureConfirmed -= new SignatureConfirmedHandler(this.MobileDevice_SignatureConfirmed);
                    this.mMobileDevice.BonjourError -= new BonjourErrorHandler(this.MobileCapture_BonjourError);
                    this.mMobileDevice.MobileCaptureError -= new MobileCaptureErrorHandler(this.MobileCapture_MobileCaptureError);

                    this.mMobileDevice.DeviceConnected -= new DeviceConnectedHandler(this.MobileDevice_Connected);
                    this.mMobileDevice.Disconnect();
                }

                this.mMobileDevice = (MobileDevice)this.comboBoxMobileDevice.SelectedItem;
                // The control receives the same device, which is null when nothing is selected.
                MobileControl.MobileDevice = mMobileDevice;

                if (this.mMobileDevice != null)
                {
                    this.mMobileDevice.DeviceConnected += new DeviceConnectedHandler(this.MobileDevice_Connected);
                    this.mMobileDevice.SigningStarted += new EventHandler(this.MobileDevice_SigningStarted);
                    this.mMobileDevice.SigningCanceled += new EventHandler(this.MobileDevice_SigningCanceled);
                    this.mMobileDevice.SignatureConfirmed += new SignatureConfirmedHandler(this.MobileDevice_SignatureConfirmed);
                    this.mMobileDevice.BonjourError += new BonjourErrorHandler(this.MobileCapture_BonjourError);
                    this.mMobileDevice.MobileCaptureError += new MobileCaptureErrorHandler(this.MobileCapture_MobileCaptureError);
                    this.mMobileCapture.MobileDeviceLost += new MobileDeviceLostHandler(this.MobileCapture_MobileDeviceLost);

                    // Stored before connecting, so btStart_Click and SelectedIndexChanged can
                    // reload it later; a failed connect blanks it again.
                    SignoHelper.SetAppSetting(this.mMobileDevice.Name, this.tbPairingCode.Text);

                    this.mMobileDevice.Connect(this.tbPairingCode.Text);
                    // Set as soon as Connect returns, before MobileDevice_Connected reports
                    // whether it succeeded.
                    this.isConnected = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Unhooks the signing and error handlers, disconnects and greys the action buttons.
        /// Connect stays enabled only if any device is still listed. DeviceConnected stays hooked
        /// until BtConnect_Click removes it, and nothing happens when there is no device.
        /// </summary>
        private void BtDisconnect_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.mMobileDevice != null)
                {
                    this.mMobileDevice.SigningStarted -= new EventHandler(this.MobileDevice_SigningStarted);
                    this.mMobileDevice.SigningCanceled -= new EventHandler(this.MobileDevice_SigningCanceled);
                    this.mMobileDevice.SignatureConfirmed -= new SignatureConfirmedHandler(this.MobileDevice_SignatureConfirmed);
                    this.mMobileDevice.BonjourError -= new BonjourErrorHandler(this.MobileCapture_BonjourError);
                    this.mMobileDevice.MobileCaptureError -= new MobileCaptureErrorHandler(this.MobileCapture_MobileCaptureError);

                    this.mMobileDevice.Disconnect();

                    this.pbOk.Enabled = false;
                    this.pbCancel.Enabled = false;
                    this.pbRetry.Enabled = false;
                    this.pbOk.BackgroundImage = Resources.rundeEckeGrau;
                    this.pbCancel.BackgroundImage = Resources.rundeEckeGrau;
                    this.pbRetry.BackgroundImage = Resources.rundeEckeGrau;

                    if (this.comboBoxMobileDevice.Items.Count > 0)
                    {
                        this.btConnect.Enabled = true;
                    }
                    else
                    {
                        this.btConnect.Enabled = false;
                    }
                    this.btDisconnect.Enabled = false;
                    this.btStart.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Turns on signature transparency, sets a dark-blue pen, refills the code box from the
        /// code stored for this device and asks the device to capture. It runs through PerformClick
        /// after a connect and from the recovery paths.
        /// </summary>
        private void btStart_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.mMobileDevice != null)
                {
                    this.mMobileDevice.SignatureTransparency = true;
                    this.mMobileDevice.SignaturePenColor = Color.FromKnownColor(KnownColor.DarkBlue);

                    this.tbPairingCode.Text = SignoHelper.GetAppSetting(this.mMobileDevice.Name);

                    this.mMobileDevice.CaptureSignature();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Verbindung zum Gerät manuell trennen
        /// </summary>
        public void Disconnect()
        {
            // Lets callers drop the connection from outside the form. It is skipped when
            // isConnected is false, for example after an error path has cleared it.
            if (this.isConnected)
            {
                this.mMobileDevice.Disconnect();
            }
        }

        /// <summary>
        /// Enter in the code box acts as a click on Connect, which fires only while Connect is
        /// enabled.
        /// </summary>
        private void tbPairingCode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.btConnect.PerformClick();
            }
        }

        /// <summary>
        /// Handles a new selection. Focus moves on, any current device is disconnected, and the
        /// stored code for the new device is loaded. A non-empty code makes Connect enabled and
        /// visible and clicks it, so a known device reconnects without typing; otherwise the code
        /// box is cleared.
        /// </summary>
        private void comboBoxMobileDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SelectNextControl(comboBoxMobileDevice, true, true, false, true);

            if (this.mMobileDevice != null)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    this.btDisconnect.PerformClick();
                }));
            }

            if (SignoHelper.GetAppSetting(comboBoxMobileDevice.SelectedItem.ToString()) != string.Empty)
            {
                this.tbPairingCode.Text = SignoHelper.GetAppSetting(comboBoxMobileDevice.Items[comboBoxMobileDevice.SelectedIndex].ToString());
                this.btConnect.Enabled = true;
                this.btConnect.Visible = true;
                // Repaints the focused control so that the loaded code is shown before the connect
                // starts.
                this.ActiveControl.Update();
                this.Invoke(new MethodInvoker(() =>
                {
                    this.btConnect.PerformClick();
                }));
            }
            else
            {
                this.tbPairingCode.Clear();
            }
        }

        private void pbConnectStart_Click(object sender, EventArgs e)
        {
            this.Invoke(new Action(() =>
            {
                this.btConnect.PerformClick();
            }));

            this.Invoke(new Action(() =>
            {
                this.btStart.Show();
                this.btStart.PerformClick();
                this.btStart.Hide();
            }));
        }

        /// <summary>
        /// Confirms the signature on the device, but only when a pairing code is entered.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.tbPairingCode.Text))
            {
                try
                {
                    // If this throws, the same recovery as MobileCapture_MobileCaptureError
                    // follows: disconnect, warn, reconnect and restart capture.
                    this.mMobileDevice.ConfirmSignature();
                }
                catch (Exception ex)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        btDisconnect.PerformClick();

                        this.isConnected = false;
                    }));

                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    if (!this.isConnected)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            this.btConnect.PerformClick();
                        }));
                    }

                    this.Invoke(new MethodInvoker(() =>
                    {
                        this.btStart.PerformClick();
                    }));
                }
            }
        }

        /// <summary>
        /// Asks the device to cancel signing and ignores any exception it throws; a successful
        /// cancel comes back through MobileDevice_SigningCanceled.
        /// </summary>
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            try
            {
                this.mMobileDevice.CancelSignature();
            }
            catch { }
        }

        /// <summary>
        /// Retry is sent only when a pairing code is entered and a device is set.
        /// </summary>
        private void pictureBox3_Click(object sender, EventArgs e)
        {
            if (!tbPairingCode.Text.Equals(string.Empty) && this.mMobileDevice != null)
            {
                this.mMobileDevice.RetrySignature();
            }
        }

        /// <summary>
        /// Marks every key press as handled, so no typed character gets entered.
        /// </summary>
        private void ComboBoxMobileDevice_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer components, then the device and discovery service unless a
            // confirmed signature has already released them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && !this.captureReleased)
            {
                if (this.mMobileDevice != null)
                {
                    this.mMobileDevice.Dispose();
                }
                this.mMobileCapture.Dispose();
                this.captureReleased = true;
            }
            base.Dispose(disposing);
        }

        #region Vom Designer generierter Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MobileForm));
            this.comboBoxMobileDevice = new System.Windows.Forms.ComboBox();
            this.lbPairingCode = new System.Windows.Forms.Label();
            this.tbPairingCode = new System.Windows.Forms.TextBox();
            this.btConnect = new System.Windows.Forms.Button();
            this.btDisconnect = new System.Windows.Forms.Button();
            this.btStart = new System.Windows.Forms.Button();
            this.MobileControl = new obsanor.signoMobileCapture.MobileControl();
            this.pbConnectStart = new System.Windows.Forms.PictureBox();
            this.pbOk = new System.Windows.Forms.PictureBox();
            this.pbCancel = new System.Windows.Forms.PictureBox();
            this.pbRetry = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbConnectStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbOk)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRetry)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxMobileDevice
            // 
            this.comboBoxMobileDevice.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxMobileDevice, "comboBoxMobileDevice");
            this.comboBoxMobileDevice.Name = "comboBoxMobileDevice";
            this.comboBoxMobileDevice.SelectedIndexChanged += new System.EventHandler(this.comboBoxMobileDevice_SelectedIndexChanged);
            // 
            // lbPairingCode
            // 
            resources.ApplyResources(this.lbPairingCode, "lbPairingCode");
            this.lbPairingCode.Name = "lbPairingCode";
            // 
            // tbPairingCode
            // 
            resources.ApplyResources(this.tbPairingCode, "tbPairingCode");
            this.tbPairingCode.Name = "tbPairingCode";
            this.tbPairingCode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbPairingCode_KeyDown);
            // 
            // btConnect
            // 
            resources.ApplyResources(this.btConnect, "btConnect");
            this.btConnect.Name = "btConnect";
            this.btConnect.UseVisualStyleBackColor = true;
            this.btConnect.Click += new System.EventHandler(this.BtConnect_Click);
            // 
            // btDisconnect
            // 
            resources.ApplyResources(this.btDisconnect, "btDisconnect");
            this.btDisconnect.Name = "btDisconnect";
            this.btDisconnect.UseVisualStyleBackColor = true;
            this.btDisconnect.Click += new System.EventHandler(this.BtDisconnect_Click);
            // 
            // btStart
            // 
            resources.ApplyResources(this.btStart, "btStart");
            this.btStart.Name = "btStart";
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            // 
            // MobileControl
            // 
            this.MobileControl.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.MobileControl.BackColor = System.Drawing.Color.White;
            this.MobileControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.MobileControl.ForeColor = System.Drawing.SystemColors.HotTrack;
            resources.ApplyResources(this.MobileControl, "MobileControl");
            this.MobileControl.MobileDevice = null;
            this.MobileControl.Name = "MobileControl";
            // 
            // pbConnectStart
            // 
            this.pbConnectStart.BackColor = System.Drawing.Color.Transparent;
            this.pbConnectStart.Image = global::SignoAPI.Properties.Resources.Rastergrafik;
            resources.ApplyResources(this.pbConnectStart, "pbConnectStart");
            this.pbConnectStart.Name = "pbConnectStart";
            this.pbConnectStart.TabStop = false;
            this.pbConnectStart.Click += new System.EventHandler(this.pbConnectStart_Click);
            // 
            // pbOk
            // 
            this.pbOk.BackgroundImage = global::SignoAPI.Properties.Resources.rundeEckeGruen;
            this.pbOk.Image = global::SignoAPI.Properties.Resources.ok;
            resources.ApplyResources(this.pbOk, "pbOk");
            this.pbOk.Name = "pbOk";
            this.pbOk.TabStop = false;
            this.pbOk.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // pbCancel
            // 
            this.pbCancel.BackgroundImage = global::SignoAPI.Properties.Resources.rundeEckerot;
            this.pbCancel.Image = global::SignoAPI.Properties.Resources.storno;
            resources.ApplyResources(this.pbCancel, "pbCancel");
            this.pbCancel.Name = "pbCancel";
            this.pbCancel.TabStop = false;
            this.pbCancel.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // pbRetry
            // 
            this.pbRetry.BackgroundImage = global::SignoAPI.Properties.Resources.rundeEcke1;
            this.pbRetry.Image = global::SignoAPI.Properties.Resources.refresh;
            resources.ApplyResources(this.pbRetry, "pbRetry");
            this.pbRetry.Name = "pbRetry";
            this.pbRetry.TabStop = false;
            this.pbRetry.Click += new System.EventHandler(this.pictureBox3_Click);
            // 
            // MobileForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pbRetry);
            this.Controls.Add(this.pbCancel);
            this.Controls.Add(this.pbOk);
            this.Controls.Add(this.pbConnectStart);
            this.Controls.Add(this.btStart);
            this.Controls.Add(this.btDisconnect);
            this.Controls.Add(this.btConnect);
            this.Controls.Add(this.tbPairingCode);
            this.Controls.Add(this.lbPairingCode);
            this.Controls.Add(this.comboBoxMobileDevice);
            this.Controls.Add(this.MobileControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MobileForm";
            ((System.ComponentModel.ISupportInitialize)(this.pbConnectStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbOk)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRetry)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
