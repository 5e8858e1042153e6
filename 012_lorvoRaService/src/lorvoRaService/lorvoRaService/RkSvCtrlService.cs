using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using wellatra;

namespace lorvoRa
{
    internal class RkSvCtrlService : IDisposable
    {
        private wellatra.Rksv m_pRkSvCtrl;
        public RkSvCtrlService()
        {
            global::wellatra.Translator.rUICulture = wellatra.Environment.GetCulture();
            m_pRkSvCtrl = new wellatra.Rksv();
        }

        private void SafeCleanup()
        {
            if (m_pRkSvCtrl is not null and IDisposable disposable)
            {
                disposable.Dispose();
            }

            m_pRkSvCtrl = null;
        }

        private void CarefulCleanup()
        {
            SafeCleanup();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        public void Open()
        {
            m_pRkSvCtrl.Open();
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool StartDataExist(int StoreId)
        {
            if (m_pRkSvCtrl != null)
            {
                return m_pRkSvCtrl.StartDataExist(StoreId);
            }

            return false;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool IsValid(int StoreId)
        {
            if (m_pRkSvCtrl != null)
            {
                return m_pRkSvCtrl.IsValid(StoreId);
            }

            return false;
        }

        public int RegStartSig(int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second)
        {
            if (m_pRkSvCtrl.RegStartSig(StoreId, PostingId, Year, Month, Day, Hour, Minute, Second))
            {
                return 1;
            }

            return 0;
        }

        public int RegStoppSig(int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second)
        {
            if (m_pRkSvCtrl.RegStoppSig(StoreId, PostingId, Year, Month, Day, Hour, Minute, Second))
            {
                return 1;
            }

            return 0;
        }

        public int IsCertificateAvailable()
        {
            if (m_pRkSvCtrl != null && m_pRkSvCtrl.IsCertificateAvailable())
            {
                return 1;
            }

            return 0;
        }

        public int Resign(int StoreId)
        {
            if (m_pRkSvCtrl == null)
            {
                return 0;
            }

            string hashCode = "";
            return (!m_pRkSvCtrl.Resign(out hashCode, StoreId, false, (BackgroundWorker)null)) ? 0 : 1;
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
