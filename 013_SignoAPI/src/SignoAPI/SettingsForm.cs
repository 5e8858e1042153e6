/*
 * Lets the user choose between the signature tablet and a mobile device. The two radio buttons are
 * kept opposite by their CheckedChanged handlers. Each handler writes the choice to two stores:
 * the app settings onlySignoPad and onlyMobile as "ja" or "nein", and the user settings
 * cbSignMobileChecked and useMobileDevice, which are saved at once. On load the buttons follow the
 * app settings, and the save picture box saves again and closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SignoAPI
{
    public class SettingsForm : Form
    {
        private System.ComponentModel.IContainer components;

        private Label lbUseSignoPad;
        private Label lbUseMobile;
        private PictureBox pbSaveSettings;
        private RadioButton rbSignoTablet;
        private RadioButton rbMobileDevice;
        
        public SettingsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets rbMobileDevice to the opposite state and writes both stores. If that changes
        /// rbMobileDevice, radioButton2_CheckedChanged runs and writes the same values again.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (rbSignoTablet.Checked)
            {
                SignoHelper.SetAppSetting("onlySignoPad", "ja");
                SignoHelper.SetAppSetting("onlyMobile", "nein");
                Properties.Settings.Default.cbSignMobileChecked = false;
                Properties.Settings.Default.useMobileDevice = false;
                this.rbMobileDevice.Checked = false;
                Properties.Settings.Default.Save();
            }
            else
            {
                this.rbMobileDevice.Checked = true;
                SignoHelper.SetAppSetting("onlySignoPad", "nein");
                SignoHelper.SetAppSetting("onlyMobile", "ja");
                Properties.Settings.Default.cbSignMobileChecked = true;
                Properties.Settings.Default.useMobileDevice = true;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Mirrors radioButton1_CheckedChanged. For example, unchecking it checks rbSignoTablet and
        /// stores onlySignoPad=ja, onlyMobile=nein and useMobileDevice=false.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            if (rbMobileDevice.Checked)
            {
                this.rbSignoTablet.Checked = false;
                SignoHelper.SetAppSetting("onlySignoPad", "nein");
                SignoHelper.SetAppSetting("onlyMobile", "ja");
                Properties.Settings.Default.cbSignMobileChecked = true;
                Properties.Settings.Default.useMobileDevice = true;
                Properties.Settings.Default.Save();
            }
            else
            {
                this.rbSignoTablet.Checked = true;
                SignoHelper.SetAppSetting("onlySignoPad", "ja");
                SignoHelper.SetAppSetting("onlyMobile", "nein");
                Properties.Settings.Default.cbSignMobileChecked = false;
                Properties.Settings.Default.useMobileDevice = false;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// onlySignoPad=ja takes precedence, then onlyMobile=ja; with neither, both buttons stay
        /// unchecked. A button checked here fires its CheckedChanged handler, so loading also
        /// rewrites and saves the settings.
        /// </summary>
        private void SettingsForm_Load(object sender, EventArgs e)
        {
            if (SignoHelper.GetAppSetting("onlySignoPad") == "ja")
            {
                this.rbSignoTablet.Checked = true;
                this.rbMobileDevice.Checked = false;
            }
            else if (SignoHelper.GetAppSetting("onlyMobile") == "ja")
            {
                this.rbSignoTablet.Checked = false;
                this.rbMobileDevice.Checked = true;
            }
            else
            {
                this.rbSignoTablet.Checked = false;
                this.rbMobileDevice.Checked = false;
            }
        }

        /// <summary>
        /// Saves the user settings once more and closes; the handlers above have already saved each
        /// change.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            SignoAPI.Properties.Settings.Default.Save();
            this.Close();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsForm));
            this.lbUseSignoPad = new System.Windows.Forms.Label();
            this.lbUseMobile = new System.Windows.Forms.Label();
            this.pbSaveSettings = new System.Windows.Forms.PictureBox();
            this.rbSignoTablet = new System.Windows.Forms.RadioButton();
            this.rbMobileDevice = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.pbSaveSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // lbUseSignoPad
            // 
            resources.ApplyResources(this.lbUseSignoPad, "lbUseSignoPad");
            this.lbUseSignoPad.Name = "lbUseSignoPad";
            // 
            // lbUseMobile
            // 
            resources.ApplyResources(this.lbUseMobile, "lbUseMobile");
            this.lbUseMobile.Name = "lbUseMobile";
            // 
            // pbSaveSettings
            // 
            this.pbSaveSettings.BackgroundImage = global::SignoAPI.Properties.Resources.rundeEcke1;
            this.pbSaveSettings.Image = global::SignoAPI.Properties.Resources.ok;
            resources.ApplyResources(this.pbSaveSettings, "pbSaveSettings");
            this.pbSaveSettings.Name = "pbSaveSettings";
            this.pbSaveSettings.TabStop = false;
            this.pbSaveSettings.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // rbSignoTablet
            // 
            resources.ApplyResources(this.rbSignoTablet, "rbSignoTablet");
            this.rbSignoTablet.Name = "rbSignoTablet";
            this.rbSignoTablet.UseVisualStyleBackColor = true;
            this.rbSignoTablet.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // rbMobileDevice
            // 
            resources.ApplyResources(this.rbMobileDevice, "rbMobileDevice");
            this.rbMobileDevice.Name = "rbMobileDevice";
            this.rbMobileDevice.UseVisualStyleBackColor = true;
            this.rbMobileDevice.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // SettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.rbMobileDevice);
            this.Controls.Add(this.rbSignoTablet);
            this.Controls.Add(this.pbSaveSettings);
            this.Controls.Add(this.lbUseMobile);
            this.Controls.Add(this.lbUseSignoPad);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbSaveSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
