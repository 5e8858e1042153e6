using System;
using System.Runtime.InteropServices;

namespace lorvoRa.bradelor.Finance
{
    // the members of the posting wrapper that the exports and the audit of 004 call
    public partial class Transaction
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindFirstByDate(DateTime From, DateTime To)
        {
            // Like the other members here, this passes m_pTransaction without a null check, so it
            // must not be called after Dispose has cleared the pointer.
            return FindFirstByDate(m_pTransaction, From, To);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindFirstByDate(DateTime From, DateTime To, int StoreId)
        {
            return FindFirstByDate(m_pTransaction, From, To, StoreId);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindNextByDate(DateTime To)
        {
            return FindNextByDate(m_pTransaction, To);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindNextByDate(DateTime To, int StoreId)
        {
            return FindNextByDate(m_pTransaction, To, StoreId);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool NavigateExportStart(int StoreId, DateTime MinDate, int MinId)
        {
            return NavigateExportStart(m_pTransaction, StoreId, MinDate, MinId);
        }

        public unsafe string FindPatientNo()
        {
            // The native ANSI string is copied into a managed string; a null native pointer gives
            // null.
            return Marshal.PtrToStringAnsi((IntPtr)(void*)FindPatientNo(m_pTransaction));
        }

        public unsafe string GetPatientAddressXML(int PatientId)
        {
            // Patient data comes from the shortcut object, not from the transaction. It reflects
            // whichever patient was last loaded into the shortcut, for example by LoadPatient.
            return Marshal.PtrToStringAnsi((IntPtr)(void*)GetAddressXML(m_pShortcut, PatientId));
        }

        public unsafe string GetPatientName()
        {
            return Marshal.PtrToStringAnsi((IntPtr)(void*)GetName(m_pShortcut));
        }

        public unsafe string GetCashierName()
        {
            return Marshal.PtrToStringAnsi((IntPtr)(void*)GetCashierName(m_pTransaction));
        }

        public unsafe string GetCashierLastName()
        {
            return Marshal.PtrToStringAnsi((IntPtr)(void*)GetCashierLastName(m_pTransaction));
        }

        public unsafe string GetCashierFirstName()
        {
            return Marshal.PtrToStringAnsi((IntPtr)(void*)GetCashierFirstName(m_pTransaction));
        }
    }
}
