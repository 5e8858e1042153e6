/*
 * Gives native callers access to one wellatra.TSE. Every query method checks the field first and
 * returns a sentinel (-1, -1L or false) once Dispose has cleared it. Serial numbers and client ids
 * arrive as native strings passed through Module1.jt. Key and certificate bytes go back through
 * Module1.ToHost together with the caller's length pointer.
 */
using System;
using System.Runtime.InteropServices;
using wellatra;
using System.Runtime.ExceptionServices;

namespace lorvoRa
{
    internal class TSECtrlService : IDisposable
    {
        private wellatra.TSE m_pTSECtrl;
        public TSECtrlService()
        {
            global::wellatra.Translator.rUICulture = wellatra.Environment.GetCulture();
            // The culture is set before the TSE object is constructed.
            m_pTSECtrl = new wellatra.TSE();
        }

        private void SafeCleanup()
        {
            if (m_pTSECtrl is not null and IDisposable disposable)
            {
                disposable.Dispose();
            }

            m_pTSECtrl = null;
        }

        private void CarefulCleanup()
        {
            SafeCleanup();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        public int TSEInit()
        {
            if (m_pTSECtrl != null)
            {
                return m_pTSECtrl.TSEInit();
            }

            // -1 marks the disposed case for each int-returning method here.
            return -1;
        }

        public unsafe int TSEAddClient(sbyte* clientID)
        {
            if (m_pTSECtrl != null)
            {
                return m_pTSECtrl.AddClient(Module1.jt(clientID));
            }

            return -1;
        }

        public unsafe long GetTseExpirationDateBySerialNumber(sbyte* serial)
        {
            if (m_pTSECtrl != null)
            {
                return m_pTSECtrl.GetTseExpirationDate(Module1.jt(serial));
            }

            // For the date methods the sentinel is -1L, a long like the library result.
            return -1L;
        }

        public unsafe long GetTseStartDateBySerialNumber(sbyte* serial)
        {
            if (m_pTSECtrl != null)
            {
                return m_pTSECtrl.GetTseStartDate(Module1.jt(serial));
            }

            return -1L;
        }

        public unsafe int GetTSEPublicKeyBySerialNumber(sbyte* serial, byte** pubkey, uint* pubkey_len)
        {
            if (m_pTSECtrl != null)
            {
                // The second out value from the library is discarded; pubkey_len is reinterpreted
                // from uint* to int* and handed to ToHost with the key.
                int result = m_pTSECtrl.GetTSEPublicKeyBySerialNumber(Module1.jt(serial), out byte[] key, out _);
                *pubkey = Module1.ToHost(key, (int*)pubkey_len);
                // *pubkey is set before the library's status is returned, whatever that status is.
                return result;
            }

            return -1;
        }

        public int GetNumberOfTSEs()
        {
            if (m_pTSECtrl != null)
            {
                return m_pTSECtrl.GetNumberOfTSEs();
            }

            return -1;
        }

        public unsafe int GetTSECertificateBySerialNumber(sbyte* serial, byte** cert, uint* cert_len)
        {
            if (m_pTSECtrl != null)
            {
                // Same handling as the public key: the second out value is discarded, and cert_len
                // is passed to ToHost as int*.
                int result = m_pTSECtrl.GetTSECertificateBySerialNumber(Module1.jt(serial), out byte[] certificate, out _);
                *cert = Module1.ToHost(certificate, (int*)cert_len);
                return result;
            }

            return -1;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool GetStatusTSE(sbyte* serial)
        {
            if (m_pTSECtrl != null)
            {
                return m_pTSECtrl.GetStatusTSE(Module1.jt(serial));
            }

            return false;
        }

        public unsafe int GetTSEType(sbyte* serial)
        {
            if (m_pTSECtrl != null)
            {
                return m_pTSECtrl.GetTSEType(Module1.jt(serial));
            }

            return -1;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool IsCloud()
        {
            if (m_pTSECtrl != null)
            {
                return m_pTSECtrl.IsCloud();
            }

            return false;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool IsServerAPI()
        {
            if (m_pTSECtrl != null)
            {
                // IsServerAPI answers with ReadXML_ServerAPI, the library method it maps to.
                return m_pTSECtrl.ReadXML_ServerAPI();
            }

            return false;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool TseBackup()
        {
            if (m_pTSECtrl != null)
            {
                return m_pTSECtrl.TseBackup();
            }

            return false;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                SafeCleanup();
                // Collect, wait for pending finalizers, then collect again: the second pass frees
                // objects whose finalizers ran in between.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                return;
            }

            // With false only SafeCleanup runs, and no collection is forced.
            SafeCleanup();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
