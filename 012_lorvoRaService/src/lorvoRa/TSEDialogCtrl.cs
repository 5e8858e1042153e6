/*
 * Creates a wellatra.TseDlg for a parent window handle, logging before and after construction, and
 * shows it modally through the WPF Window.ShowDialog. Unlike the other services in this folder, it
 * does not set the translator culture.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using wellatra;

namespace lorvoRa
{
    internal class TSEDialogervice : IDisposable
    {
        private wellatra.TseDlg m_TseDlg;
        public TSEDialogervice(nint hWnd)
        {
            // The two messages bracket the constructor, so a missing second message means TseDlg
            // construction did not finish.
            wellatra.Environment.Mailslot.Debug("TSEDialogCtrl Anfang");
            m_TseDlg = new wellatra.TseDlg(hWnd);
            wellatra.Environment.Mailslot.Debug("TSEDialogCtrl Erstellt");
        }

        private void SafeCleanup()
        {
            if (m_TseDlg is not null and IDisposable disposable)
            {
                disposable.Dispose();
            }

            m_TseDlg = null;
        }

        private void CarefulCleanup()
        {
            SafeCleanup();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// The cast to System.Windows.Window makes the call use Window.ShowDialog, which blocks
        /// until the dialog closes.
        /// </summary>
        public void Show()
        {
            ((System.Windows.Window)m_TseDlg).ShowDialog();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                SafeCleanup();
                // The second Collect reclaims objects whose finalizers ran while waiting.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                return;
            }

            SafeCleanup();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
