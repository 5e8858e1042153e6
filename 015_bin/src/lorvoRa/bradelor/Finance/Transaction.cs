/*
 * Wraps two natively allocated objects, a 12-byte finance transaction and a 16-byte Shortcut. It
 * exposes the transaction's data through instance methods that pass the stored pointer to native
 * functions. Both blocks are allocated and constructed in place by the constructor, and released
 * by Dispose through ReleaseNativeObjects. Navigation calls and getters all go through the same
 * m_pTransaction pointer, so they share whatever state that native object keeps. Patient names are
 * read from the separate Shortcut object. Strings and byte buffers are copied into managed objects
 * before they are returned.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace lorvoRa.bradelor.Finance
{
    public partial class Transaction : IDisposable
    {
        /// <summary>
        /// Owned by this instance. It is set to null once released, so a second release finds null
        /// and does nothing.
        /// </summary>
        private unsafe lorvoRa.Finance.Transaction* m_pTransaction;

        /// <summary>
        /// Used only for patient data: LoadPatient passes it a patient id, and the two patient-name
        /// getters read from it.
        /// </summary>
        private unsafe lorvoRa.Shortcut* m_pShortcut;

        /// <summary>
        /// Follows the same allocation sequence as the parameterless constructor, except that A_0
        /// is handed to the transaction's in-place construction.
        /// </summary>
        public unsafe Transaction(void* A_0)
        {
            // The byte counts here must match the sizes given to FreeNative in the catch blocks
            // and in ReleaseNativeObjects. Changing one size means changing every occurrence.
            lorvoRa.Finance.Transaction* pTransaction = (lorvoRa.Finance.Transaction*)AllocateNative(12u);
            try
            {
                // A null allocation leaves the field null instead of constructing. If construction
                // throws, the raw block is freed without Destruct, because construction did not
                // complete, and the exception is rethrown.
                m_pTransaction = pTransaction != null ? Construct(pTransaction, A_0) : null;
            }
            catch
            {
                FreeNative(pTransaction, 12u);
                throw;
            }
            // The shortcut is allocated only after the transaction has been constructed, using the
            // same guard pattern.
            lorvoRa.Shortcut* pShortcut = (lorvoRa.Shortcut*)AllocateNative(16u);
            try
            {
                m_pShortcut = pShortcut != null ? Construct(pShortcut) : null;
            }
            catch
            {
                FreeNative(pShortcut, 16u);
                throw;
            }
        }

        /// <summary>
        /// Constructs the transaction first and then the shortcut, each guarded the same way as in
        /// the constructor that takes A_0.
        /// </summary>
        public unsafe Transaction()
        {
            lorvoRa.Finance.Transaction* pTransaction = (lorvoRa.Finance.Transaction*)AllocateNative(12u);
            try
            {
                m_pTransaction = pTransaction != null ? Construct(pTransaction) : null;
            }
            catch
            {
                FreeNative(pTransaction, 12u);
                throw;
            }
            lorvoRa.Shortcut* pShortcut = (lorvoRa.Shortcut*)AllocateNative(16u);
            try
            {
                m_pShortcut = pShortcut != null ? Construct(pShortcut) : null;
            }
            catch
            {
                FreeNative(pShortcut, 16u);
                throw;
            }
        }

        /// <summary>
        /// Each block is destructed before it is freed. Both fields are set to null even when
        /// already null, so a repeated call does nothing the second time.
        /// </summary>
        private unsafe void ReleaseNativeObjects()
        {
            lorvoRa.Finance.Transaction* pTransaction = m_pTransaction;
            if (pTransaction != null)
            {
                Destruct(pTransaction);
                FreeNative(pTransaction, 12u);
            }
            m_pTransaction = null;
            lorvoRa.Shortcut* pShortcut = m_pShortcut;
            if (pShortcut != null)
            {
                Destruct(pShortcut);
                FreeNative(pShortcut, 16u);
            }
            m_pShortcut = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindFirstByIndex()
        {
            return FindFirstByIndex(m_pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindNextByIndex()
        {
            return FindNextByIndex(m_pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindRightByIndex()
        {
            return FindRightByIndex(m_pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindLeftByIndex()
        {
            return FindNextByIndex(m_pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindByTransactionNo(int A_0, int A_1)
        {
            // The trailing -1 is fixed for this search and the two neighbouring transaction-number
            // searches, so callers cannot set it.
            return FindByTransactionNo(m_pTransaction, A_0, A_1, -1);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindPreviousByTransactionNo(int A_0, int A_1)
        {
            return FindPreviousByTransactionNo(m_pTransaction, A_0, A_1, -1);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindNextByTransactionNo(int A_0, int A_1)
        {
            return FindNextByTransactionNo(m_pTransaction, A_0, A_1, -1);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool NavigateExportNext(int StoreId)
        {
            return NavigateExportNext(m_pTransaction, StoreId);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindByStore(int A_0, int A_1)
        {
            return FindByStore(m_pTransaction, A_0, A_1);
        }

        public unsafe int FindPatientId()
        {
            lorvoRa.Finance.Transaction* pTransaction = m_pTransaction;
            // Returns 0 without calling native code when no native transaction exists, that is,
            // when the allocation returned null or the object has been disposed.
            return pTransaction == null ? 0 : FindPatientId(pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetCurrentKey(int A_0)
        {
            return SetCurrentKey(m_pTransaction, A_0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetCurrentKey()
        {
            return SetCurrentKey(m_pTransaction);
        }

        public unsafe int GetCurrentKey()
        {
            return GetCurrentKey(m_pTransaction);
        }

        /// <summary>
        /// Returns only the native Load result; the result of LoadPatient is ignored. The current
        /// key is read right after loading and written back after the optional patient load.
        /// Whatever LoadPatient does to the native key, the transaction therefore ends on the key
        /// it had after Load.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Load([MarshalAs(UnmanagedType.U1)] bool WithPatient)
        {
            bool result = Load(m_pTransaction);
            int currentKey = GetCurrentKey(m_pTransaction);
            if (WithPatient)
                LoadPatient();
            SetCurrentKey(m_pTransaction, currentKey);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool LoadWithoutNhs([MarshalAs(UnmanagedType.U1)] bool WithPatient)
        {
            bool result = Load(m_pTransaction);
            int currentKey = GetCurrentKey(m_pTransaction);
            if (WithPatient)
                LoadPatient();
            SetCurrentKey(m_pTransaction, currentKey);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool LoadWithPurchase()
        {
            bool result = LoadWithPurchase(m_pTransaction);
            GetCurrentKey(m_pTransaction);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Resign()
        {
            lorvoRa.Finance.Transaction* pTransaction = m_pTransaction;
            // Short-circuits to false when the transaction pointer is null, so native Resign is
            // never called in that case.
            return pTransaction != null && Resign(pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool StructuralLoad()
        {
            return StructuralLoad(m_pTransaction);
        }

        public unsafe int FindAccountingPeriod()
        {
            return FindAccountingPeriod(m_pTransaction);
        }

        public unsafe int GetId()
        {
            return GetId(m_pTransaction);
        }

        public unsafe ValueType GetTransactionDate()
        {
            // Combines the separate native date and time values into one DateTime. It is returned
            // boxed as ValueType, so callers must cast it.
            return lorvoRa.bradelor.Environment.SerialdateToDateTime(GetTransactionDate(m_pTransaction), GetTransactionTime(m_pTransaction));
        }

        public unsafe int GetCashDeskId()
        {
            return GetCashDeskId(m_pTransaction);
        }

        public unsafe int GetDatabaseId()
        {
            // Returns the same value as GetCurrentKey.
            return GetCurrentKey(m_pTransaction);
        }

        public unsafe int GetBalanceId()
        {
            return GetBalanceId(m_pTransaction);
        }

        public unsafe int GetStoreId()
        {
            return GetStoreId(m_pTransaction);
        }

        public unsafe string GetStoreName()
        {
            // PtrToStringAnsi copies the native ANSI text into a new managed string, so later
            // changes to the native buffer do not affect the result. GetMemo, GetInvoiceNoAsString
            // and the patient-name getters work the same way.
            return Marshal.PtrToStringAnsi((IntPtr)(void*)GetStoreName(m_pTransaction));
        }

        public unsafe int GetDebitAccount(int Index)
        {
            // Index is passed through without a range check. The credit, amount, taxrate, quantity
            // and memo getters take their Index the same way.
            return GetDebitAccount(m_pTransaction, Index);
        }

        public unsafe int GetCreditAccount(int Index)
        {
            return GetCreditAccount(m_pTransaction, Index);
        }

        public unsafe int GetAmount(int Index)
        {
            return GetAmount(m_pTransaction, Index);
        }

        public unsafe int GetTaxrate(int Index)
        {
            return GetTaxrate(m_pTransaction, Index);
        }

        public unsafe int GetQuantity(int Index)
        {
            return GetQuantity(m_pTransaction, Index);
        }

        public unsafe string GetMemo(int Index)
        {
            return Marshal.PtrToStringAnsi((IntPtr)(void*)GetMemo(m_pTransaction, Index));
        }

        public unsafe int GetAccountingPeriod()
        {
            return GetAccountingPeriod(m_pTransaction);
        }

        public unsafe int GetCheckDigit()
        {
            return GetCheckDigit(m_pTransaction);
        }

        public unsafe int GetOrderId()
        {
            return GetOrderId(m_pTransaction);
        }

        public unsafe int GetOrderNumber()
        {
            return GetOrderNumber(m_pTransaction);
        }

        public unsafe int GetBranchOfOrder()
        {
            return GetBranchOfOrder(m_pTransaction);
        }

        public unsafe string GetOrderIdAsString()
        {
            // Built from the branch and the order number through Environment.GetOrderIdAsString,
            // rather than read from native code as a single value.
            return lorvoRa.bradelor.Environment.GetOrderIdAsString(GetBranchOfOrder(m_pTransaction), GetOrderNumber(m_pTransaction));
        }

        public unsafe string GetInvoiceNoAsString()
        {
            return Marshal.PtrToStringAnsi((IntPtr)(void*)GetInvoiceNoAsString(m_pTransaction));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsReversal()
        {
            return IsReversal(m_pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsComplete()
        {
            return IsComplete(m_pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsVoid()
        {
            return IsVoid(m_pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsLegal()
        {
            return IsLegal(m_pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Is0xFF()
        {
            return Is0xFF(m_pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Is0xFC()
        {
            return Is0xFC(m_pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsConformity()
        {
            return IsConformity(m_pTransaction);
        }

        public unsafe int GetCashierId()
        {
            return GetCashierId(m_pTransaction);
        }

        public unsafe int GetPatientId()
        {
            // Non-positive ids are reported as 0; for example, a native -1 becomes 0. The native
            // getter is called twice, once for the test and once for the returned value.
            return GetPatientId(m_pTransaction) > 0 ? GetPatientId(m_pTransaction) : 0;
        }

        public unsafe string GetPatientLastName()
        {
            // Reads from m_pShortcut rather than the transaction. LoadPatient, or Load with
            // WithPatient set, is the only place here that passes that object a patient id.
            return Marshal.PtrToStringAnsi((IntPtr)(void*)GetLastName(m_pShortcut));
        }

        public unsafe string GetPatientFirstName()
        {
            return Marshal.PtrToStringAnsi((IntPtr)(void*)GetFirstName(m_pShortcut));
        }

        public unsafe int GetLength()
        {
            return GetLength(m_pTransaction);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool LoadPatient()
        {
            // Passes the raw native patient id, not the clamped value from GetPatientId, so a
            // negative id reaches LoadPatient unchanged.
            return LoadPatient(m_pShortcut, GetPatientId(m_pTransaction));
        }

        public unsafe int GetRkSvCryptography()
        {
            return GetRkSvCryptography(m_pTransaction);
        }

        public unsafe int GetRkSvSignatureKind()
        {
            return GetRkSvSignatureKind(m_pTransaction);
        }

        /// <summary>
        /// The array is allocated at the reported length, then filled byte by byte as long as the
        /// native pointer is non-null. A null pointer leaves a zero-filled array of that length.
        /// The length is queried again on every step. Example: a length of 3 copies indices 0, 1
        /// and 2. A negative length makes the array allocation throw OverflowException.
        /// </summary>
        public unsafe byte[] GetRkSvPrevConcatSig()
        {
            byte* rkSvPrevConcatSig = GetRkSvPrevConcatSig(m_pTransaction);
            byte[] bytes = new byte[GetRkSvPrevConcatSigLength(m_pTransaction)];
            int index = 0;
            if (0 < GetRkSvPrevConcatSigLength(m_pTransaction))
            {
                while (rkSvPrevConcatSig != null)
                {
                    bytes[index] = rkSvPrevConcatSig[index];
                    ++index;
                    if (index >= GetRkSvPrevConcatSigLength(m_pTransaction))
                        break;
                }
            }
            return bytes;
        }

        /// <summary>
        /// Uses the same copy scheme as GetRkSvPrevConcatSig, sized by the serial-number length.
        /// </summary>
        public unsafe byte[] GetRkSvSerialNumber()
        {
            byte* rkSvSerialNumber = GetRkSvSerialNumber(m_pTransaction);
            byte[] bytes = new byte[GetRkSvSerialNumberLength(m_pTransaction)];
            int index = 0;
            if (0 < GetRkSvSerialNumberLength(m_pTransaction))
            {
                while (rkSvSerialNumber != null)
                {
                    bytes[index] = rkSvSerialNumber[index];
                    ++index;
                    if (index >= GetRkSvSerialNumberLength(m_pTransaction))
                        break;
                }
            }
            return bytes;
        }

        /// <summary>
        /// Uses the same copy scheme again, sized by the signature length.
        /// </summary>
        public unsafe byte[] GetRkSvSignature()
        {
            byte* rkSvSignature = GetRkSvSignature(m_pTransaction);
            byte[] bytes = new byte[GetRkSvSignatureLength(m_pTransaction)];
            int index = 0;
            if (0 < GetRkSvSignatureLength(m_pTransaction))
            {
                while (rkSvSignature != null)
                {
                    bytes[index] = rkSvSignature[index];
                    ++index;
                    if (index >= GetRkSvSignatureLength(m_pTransaction))
                        break;
                }
            }
            return bytes;
        }

        public unsafe byte[] GetRkSvConcatSig()
        {
            byte* rkSvConcatSig = GetRkSvConcatSig(m_pTransaction);
            byte[] bytes = new byte[GetRkSvPrevConcatSigLength(m_pTransaction)];
            int index = 0;
            if (0 < GetRkSvPrevConcatSigLength(m_pTransaction))
            {
                while (rkSvConcatSig != null)
                {
                    bytes[index] = rkSvConcatSig[index];
                    ++index;
                    if (index >= GetRkSvPrevConcatSigLength(m_pTransaction))
                        break;
                }
            }
            return bytes;
        }

        /// <summary>
        /// The counter is the only RkSv getter here that returns a 64-bit value.
        /// </summary>
        public unsafe long GetRkSvCounter()
        {
            return GetRkSvCounter(m_pTransaction);
        }

        public unsafe int GetRkSvAmountByStandardRated()
        {
            return GetRkSvAmountByStandardRated(m_pTransaction);
        }

        public unsafe int GetRkSvAmountByReducedRated1()
        {
            return GetRkSvAmountByReducedRated1(m_pTransaction);
        }

        public unsafe int GetRkSvAmountByReducedRated2()
        {
            return GetRkSvAmountByReducedRated2(m_pTransaction);
        }

        public unsafe int GetRkSvAmountByZeroRated()
        {
            return GetRkSvAmountByZeroRated(m_pTransaction);
        }

        public unsafe int GetRkSvAmountByDiverseRated()
        {
            return GetRkSvAmountByDiverseRated(m_pTransaction);
        }

        /// <summary>
        /// Hands out the raw transaction pointer. The object stays owned by this instance, and the
        /// pointer refers to freed memory after Dispose.
        /// </summary>
        [SpecialName]
        public static unsafe lorvoRa.Finance.Transaction* op_AddressOf(Transaction n)
        {
            return n.m_pTransaction;
        }

        /// <summary>
        /// Returns the same pointer as op_AddressOf, not the shortcut.
        /// </summary>
        [SpecialName]
        public static unsafe lorvoRa.Finance.Transaction* op_MemberSelection(Transaction n)
        {
            return n.m_pTransaction;
        }

        /// <summary>
        /// Both balance helpers pass their three arguments to AddBalance unchanged and differ only
        /// in the flag: true here, false for the opening balance.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool CreateStandardFinalBalance(int A_0, int A_1, int A_2) => AddBalance(A_0, A_1, A_2, true);

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool CreateStandardOpeningBalance(int A_0, int A_1, int A_2) => AddBalance(A_0, A_1, A_2, false);

        /// <summary>
        /// A_0 is not checked, so the native objects are released whichever value is passed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            ReleaseNativeObjects();
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime that no finalization is needed once the native memory has been
            // released explicitly.
            GC.SuppressFinalize(this);
        }
    }
}
