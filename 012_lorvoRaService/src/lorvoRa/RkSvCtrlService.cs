/*
 * Exposes one wellatra.Rksv to native callers. Query methods check the field and return false or 0
 * after disposal, while the signature and reference methods use it directly. Byte buffers arrive
 * as pointer and length pairs and are passed through Module1.FromHost. Results go back through
 * Module1.ToHost, which also receives the caller's size pointer. Transaction-based methods wrap
 * the native pointer in a Finance.Transaction only for the length of the call.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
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

        /// <summary>
        /// Must be called before Dispose, because the field is used without a check; the library's
        /// bool maps to 1 or 0.
        /// </summary>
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

        /// <summary>
        /// Returns 0 both when the object is gone and when no certificate is available, so callers
        /// cannot tell the two cases apart.
        /// </summary>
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

            // The hash that Resign produces is not returned; false and a null BackgroundWorker are
            // always passed.
            string hashCode = "";
            return (!m_pRkSvCtrl.Resign(out hashCode, StoreId, false, (BackgroundWorker)null)) ? 0 : 1;
        }

        public unsafe byte* StartSig(int* SizeOfSig, int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second)
        {
            return Module1.ToHost(m_pRkSvCtrl.StartSig(StoreId, PostingId, Year, Month, Day, Hour, Minute, Second), SizeOfSig);
        }

        public unsafe byte* StartRef(int* SizeOfRef, int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second, byte* pRawSig, int SizeOfRaw)
        {
            // The raw signature arrives as a pointer and a length, and it reaches StartRef as one
            // managed argument built by Module1.FromHost.
            return Module1.ToHost(m_pRkSvCtrl.StartRef(StoreId, PostingId, Year, Month, Day, Hour, Minute, Second, Module1.FromHost(pRawSig, SizeOfRaw)), SizeOfRef);
        }

        public unsafe byte* CreateSig(int* SizeOfSig, int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second, byte* pRefSig, int SizeOfRef, long Counter, int StdAmt, int Red1Amt, int Red2Amt, int ZeroAmt, int SpecAmt)
        {
            // Counter and the five amount arguments pass through unchanged; only pRefSig and
            // SizeOfRef are converted.
            return Module1.ToHost(m_pRkSvCtrl.CreateSig(StoreId, PostingId, Year, Month, Day, Hour, Minute, Second, Module1.FromHost(pRefSig, SizeOfRef), Counter, StdAmt, Red1Amt, Red2Amt, ZeroAmt, SpecAmt), SizeOfSig);
        }

        public unsafe byte* CreateRef(int* SizeOfNxt, int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second, byte* pRefSig, int SizeOfRef, byte* pRawSig, int SizeOfRaw, long Counter, int StdAmt, int Red1Amt, int Red2Amt, int ZeroAmt, int SpecAmt)
        {
            // Converts both the reference and the raw signature separately; SizeOfNxt goes to
            // ToHost in the place that SizeOfSig and SizeOfRef take in the sibling methods.
            return Module1.ToHost(m_pRkSvCtrl.CreateRef(StoreId, PostingId, Year, Month, Day, Hour, Minute, Second, Module1.FromHost(pRefSig, SizeOfRef), Module1.FromHost(pRawSig, SizeOfRaw), Counter, StdAmt, Red1Amt, Red2Amt, ZeroAmt, SpecAmt), SizeOfNxt);
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool ComputeBalances(void* pVf, int* RevenueAmountStandardRated, int* RevenueAmountReducedRated, int* RevenueAmountZeroTaxRated, int* RevenueAmountTaxExempt)
        {
            // Returns false without writing any output when the object is gone. Otherwise the four
            // totals are written straight through the caller's pointers via out, and true is
            // returned, so each pointer must refer to a writable int.
            if (m_pRkSvCtrl == null)
            {
                return false;
            }

            wellatra.Finance.Transaction transaction = new wellatra.Finance.Transaction(pVf, false);
            m_pRkSvCtrl.ComputeBalancesAsInt(transaction, out *RevenueAmountStandardRated, out *RevenueAmountReducedRated, out *RevenueAmountZeroTaxRated, out *RevenueAmountTaxExempt);
            ((IDisposable)transaction).Dispose();
            return true;
        }

        public unsafe sbyte* SignatureAsQrc(void* pVf)
        {
            wellatra.Finance.Transaction transaction = new wellatra.Finance.Transaction(pVf, false);
            // The string is read before the wrapper is disposed, so the transaction is still
            // wrapped while it is signed.
            sbyte* result = Module1.ToHost(m_pRkSvCtrl.SignatureAsQrc(transaction));
            ((IDisposable)transaction).Dispose();
            return result;
        }

        public unsafe sbyte* SignatureAsJws(void* pVf)
        {
            wellatra.Finance.Transaction transaction = new wellatra.Finance.Transaction(pVf, false);
            sbyte* result = Module1.ToHost(m_pRkSvCtrl.SignatureAsJws(transaction));
            ((IDisposable)transaction).Dispose();
            return result;
        }

        public unsafe byte* GetSerialNo(int* SizeOfSNo, int StoreId)
        {
            // The serial string is encoded with Encoding.Default, whose code page depends on the
            // runtime and system, before the bytes and SizeOfSNo go to ToHost.
            return Module1.ToHost(Encoding.Default.GetBytes(m_pRkSvCtrl.GetSerialNoAsString(StoreId)), SizeOfSNo);
        }

        public unsafe sbyte* GetAESKeyAsString(int StoreId)
        {
            return Module1.ToHost(m_pRkSvCtrl.GetAESKeyAsString(StoreId));
        }

        public unsafe sbyte* GetStartInfo(int StoreId, uint PostingId, sbyte* SerialNo)
        {
            return Module1.ToHost(m_pRkSvCtrl.GetStartInfo(StoreId, PostingId, Module1.jt(SerialNo)));
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                SafeCleanup();
                // Collect, wait for finalizers, collect: the second pass reclaims what the
                // finalizers released.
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
