/*
 * Wraps a 12-byte native Transaction object in a disposable class and returns its signature data
 * as managed values. Both constructors allocate the object with Module1.@new, pass it to afgu and
 * store the resulting pointer, which every instance getter then hands to a Module1 function.
 * ReleaseTransaction runs afgv, frees the memory and clears the pointer. Both Dispose and the
 * finalizer reach ReleaseTransaction, and Dispose suppresses finalization. Start and Stopp are
 * static and use no Transaction.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using lorvoRa.Finance;

namespace lorvoRa.bradelor.RkSv
{
    public class Signature: IDisposable
    {
        /// <summary>
        /// The owned native object. It is null if the allocation returned null, and after
        /// ReleaseTransaction.
        /// </summary>
        private unsafe Transaction* m_pTransaction;

        /// <summary>
        /// Works like the parameterless constructor, but also passes pTransactionHandle to afgu.
        /// </summary>
        public unsafe Signature( void* pTransactionHandle )
        {
            Transaction* pThis = (Transaction*)Module1.@new(12u);
            bool lFlag1 = false;
            Transaction* Result;
            try
            {
                if (pThis != null)
                {
                    Result = Module1.afgu(pThis, pTransactionHandle);
                }
                else
                {
                    Result = null;
                }
                // lFlag1 is set only after afgu returns. If afgu throws, the finally block frees
                // the 12 bytes and no pointer is stored.
                lFlag1 = true;
            }
            finally
            {
                if (!lFlag1)
                {
                    Module1.delete(pThis, 12u);
                }
            }
            this.m_pTransaction = Result;
        }

        public unsafe Signature( )
        {
            Transaction* pThis = (Transaction*)Module1.@new(12u);
            bool lFlag1 = false;
            Transaction* result;
            try
            {
                if (pThis != null)
                {
                    result = Module1.afgu(pThis);
                }
                else
                {
                    result = null;
                }
                lFlag1 = true;
            }
            finally
            {
                if (!lFlag1)
                {
                    Module1.delete(pThis, 12u);
                }
            }
            this.m_pTransaction = result;
        }

        ~Signature()
        {
            FinalizeTransaction();
        }

        private void FinalizeTransaction()
        {
            ReleaseTransaction();
        }

        private unsafe void ReleaseTransaction()
        {
            Transaction* pTransaction;
            // The null check, together with the reset to null, makes repeated calls free the
            // memory only once.
            if ((pTransaction = this.m_pTransaction) != null)
            {
                Module1.afgv(pTransaction);
                Module1.delete(pTransaction, 12u);
            }
            this.m_pTransaction = null;
        }

        public unsafe int GetSignatureKind( )
        {
            return Module1.afiv(this.m_pTransaction);
        }

        public unsafe long GetCounter( )
        {
            return Module1.afjc(this.m_pTransaction);
        }

        public unsafe byte[] GetSignature( )
        {
            byte[] arr_pRet;
            // A length below 1 from afiz returns null rather than an empty array. Otherwise that
            // many bytes are copied one at a time from the pointer afiw returns; for example, a
            // length of 3 copies indices 0 to 2.
            if (Module1.afiz(this.m_pTransaction) < 1)
            {
                return null;
            }
            arr_pRet = new byte[Module1.afiz(this.m_pTransaction)];
            int iLoop = 0;
            // The if guard and the do-while together act like a for loop over the array, and afiw
            // is called again on every iteration.
            if (iLoop < (checked((int)arr_pRet.LongLength)))
            {
                do
                {
                    ref byte reference = ref arr_pRet[iLoop];
                    ref byte src = ref ((byte*)((IntPtr)Module1.afiw(this.m_pTransaction)))[iLoop];
                    reference = src;
                    iLoop = checked(iLoop + 1);
                }
                while (iLoop <= ((checked((int)arr_pRet.LongLength)) - 1));
            }
            return arr_pRet;
        }

        public unsafe byte[] GetSerialNumber( )
        {
            byte[] arr_pRet;
            // Follows the same scheme as GetSignature, with afjb giving the length and afiy the
            // source bytes.
            if (Module1.afjb(this.m_pTransaction) < 1)
            {
                return null;
            }
            arr_pRet = new byte[Module1.afjb(this.m_pTransaction)];
            int iLoop = 0;
            if (iLoop < (checked((int)arr_pRet.LongLength)))
            {
                do
                {
                    ref byte reference = ref arr_pRet[iLoop];
                    ref byte src = ref ((byte*)((IntPtr)Module1.afiy(this.m_pTransaction)))[iLoop];
                    reference = src;
                    iLoop = checked(iLoop + 1);
                }
                while (iLoop <= ((checked((int)arr_pRet.LongLength)) - 1));
            }
            return arr_pRet;
        }

        /// <summary>
        /// U1 marshals the bool return as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Start( int StoreId, int EposId, int CashierId )
        {
            return Module1.afnw(StoreId, EposId, CashierId);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Stopp( int StoreId, int EposId, int CashierId )
        {
            return Module1.afnx(StoreId, EposId, CashierId);
        }
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose( [MarshalAs(UnmanagedType.U1)] bool A_0 )
        {
            // Both branches do the same thing, so the native object is released whatever A_0 is.
            if (A_0)
            {
                ReleaseTransaction();
                return;
            }
            ReleaseTransaction();
        }

        public void Dispose( )
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
