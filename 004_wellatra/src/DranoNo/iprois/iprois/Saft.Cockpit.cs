using System;

namespace lorvoRa.wellatra
{
    // Saft's cockpit part (moved out of Saft.cs): it opens the GoBD / SAF-T AuditDialog and builds with it.
    public partial class Saft
    {
        private AuditDialog pAuditDlg;
        public Saft(IntPtr hWnd)
        {
            pAuditDlg = new AuditDialog(hWnd);
        }
        public void Show()
        {
            pAuditDlg.ShowDialog();
        }
    }
}
