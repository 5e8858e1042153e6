/*
 * Wraps one wellatra.ExportCtrl created for a parent window, an employee id and a woDialog flag;
 * Show and Automation forward to it. Disposing releases the control, clears the field and forces a
 * full garbage collection with finalizers before returning.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using wellatra;

namespace lorvoRa
{
    internal class ExportCtrlService : IDisposable
    {
        private wellatra.ExportCtrl m_pExportCtrl;
        public unsafe ExportCtrlService(HWND__* hWnd, int EmployeeId, [MarshalAsAttribute(UnmanagedType.U1)] bool woDialog)
        {
            global::wellatra.Translator.rUICulture = wellatra.Environment.GetCulture();
            nint windowHandle = (IntPtr)hWnd;
            // The culture is assigned first, so it is already set when ExportCtrl is constructed.
            m_pExportCtrl = new wellatra.ExportCtrl(windowHandle, EmployeeId, woDialog);
        }

        private void SafeCleanup()
        {
            if (m_pExportCtrl is not null and IDisposable disposable)
            {
                disposable.Dispose();
            }

            m_pExportCtrl = null;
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
            // Throws NullReferenceException after Dispose, because SafeCleanup clears the field
            // and Show does not check it.
            m_pExportCtrl.Show();
        }

        public int Automation(int mode)
        {
            return m_pExportCtrl.Automation(mode);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                SafeCleanup();
                // Collect, wait for finalizers, then collect again: the second pass reclaims
                // objects whose finalizers ran in between.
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
