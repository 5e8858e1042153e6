/*
 * Wraps one wellatra.Saft built for a parent window after the translator culture is set, and shows
 * it through Show. Disposing releases it, clears the field so that a repeated call does nothing,
 * and runs collect, wait for finalizers, collect.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using wellatra;

namespace lorvoRa
{
    internal class SaftService : IDisposable
    {
        private wellatra.Saft m_pSaft;
        public unsafe SaftService(HWND__* hWnd)
        {
            global::wellatra.Translator.rUICulture = wellatra.Environment.GetCulture();
            nint windowHandle = (IntPtr)hWnd;
            m_pSaft = new wellatra.Saft(windowHandle);
        }

        private void SafeCleanup()
        {
            if (m_pSaft is not null and IDisposable disposable)
            {
                disposable.Dispose();
            }

            m_pSaft = null;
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
            // Throws NullReferenceException if called after Dispose, because the field is then
            // null.
            m_pSaft.Show();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                SafeCleanup();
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
