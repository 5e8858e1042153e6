/*
 * Wraps one wellatra.Gdpdu built for a parent window and shows it through Show, writing debug
 * messages to wellatra.Environment.Mailslot around each construction step. Disposing releases the
 * object, clears the field and forces a full collection with finalizers.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using wellatra;

namespace lorvoRa
{
    internal class GoBDService : IDisposable
    {
        private wellatra.Gdpdu m_pGDPdU;
        public unsafe GoBDService(HWND__* hWnd)
        {
            // The three numbered messages mark progress, so the last one logged shows which step
            // was reached before a failure.
            wellatra.Environment.Mailslot.Debug("Entering GoBDService 1");
            global::wellatra.Translator.rUICulture = wellatra.Environment.GetCulture();
            wellatra.Environment.Mailslot.Debug("Entering GoBDService 2");
            nint windowHandle = (IntPtr)hWnd;
            m_pGDPdU = new wellatra.Gdpdu(windowHandle);
            wellatra.Environment.Mailslot.Debug("Entering GoBDService 3");
        }

        private void SafeCleanup()
        {
            if (m_pGDPdU is not null and IDisposable disposable)
            {
                disposable.Dispose();
            }

            m_pGDPdU = null;
        }

        private void CarefulCleanup()
        {
            SafeCleanup();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        public void Show()
        {
            // Requires that the object has not been disposed; the cleared field would throw
            // NullReferenceException.
            m_pGDPdU.Show();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                SafeCleanup();
                // The second Collect frees objects whose finalizers ran during
                // WaitForPendingFinalizers.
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
