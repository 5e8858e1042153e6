/*
 * Builds a fixed-border dialog without minimize or maximize boxes, holding one German message
 * label and an OK button, centred on its parent.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SignoAPI
{
    // Note shown after a field is signed while others remain to be signed
    public class MessageForm : Form
    {
        public MessageForm()
        {
            var label = new Label { Text = "Die Unterschrift wurde gespeichert. Bitte unterschreiben Sie das nächste Feld.", Location = new Point(12, 12), Size = new Size(300, 40) };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(237, 60), Size = new Size(75, 25) };
            Controls.Add(label);
            Controls.Add(ok);
            // The OK button carries DialogResult.OK, so clicking it, or pressing Enter through
            // AcceptButton, closes a modal form with that result.
            AcceptButton = ok;
            ClientSize = new Size(324, 97);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            Text = "SignoDigitalSign";
        }
    }
}
