/*
 * Defines a plain form whose label text, layout and window properties all come from its resource
 * file through ComponentResourceManager; it has no logic beyond building and disposing its
 * components.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SignAPI2
{
    public class InvalidBoundsForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;

        public InvalidBoundsForm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(InvalidBoundsForm));
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            componentResourceManager.ApplyResources((object)this.label1, "label1");
            this.label1.Name = "label1";
            componentResourceManager.ApplyResources((object)this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add((System.Windows.Forms.Control)this.label1);
            this.Name = "InvalidBoundsForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
