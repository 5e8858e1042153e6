/*
 * Shows a fixed message: ApplyResources fills the single label and the form's own size and text
 * from the form's resource file. The form has no event handlers or logic of its own, so a caller
 * only shows it and disposes it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using obsanor.STPadLibNet;

namespace SignoAPI
{
    // Simple form that shows up if we tried to sign PDFs with invalid bounds
    public class InvalidBoundsForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public InvalidBoundsForm()
        {
            InitializeComponent();
        }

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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InvalidBoundsForm));
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // InvalidBoundsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Name = "InvalidBoundsForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
    }
}
