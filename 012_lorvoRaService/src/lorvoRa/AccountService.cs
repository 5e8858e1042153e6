/*
 * Exposes a chart-of-accounts object to native callers. The constructor sets the translator
 * culture and creates one wellatra.Finance.ChartOfAccounts, and each query method checks that it
 * still exists before delegating. FindAccount copies the account's code, name and annotation into
 * zero-terminated byte strings and hands them back through pointer arguments. The other methods
 * return the library's answer, or false and 0 once Dispose has released the object.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using wellatra;

namespace lorvoRa
{
    internal class AccountService : IDisposable
    {
        private wellatra.Finance.ChartOfAccounts m_pAccCtrl;
        public AccountService()
        {
            // Set before the chart object is created, so it is already in place when that
            // constructor runs.
            global::wellatra.Translator.rUICulture = wellatra.Environment.GetCulture();
            // The cast of null selects the constructor overload that takes a
            // Saft.LoadAuditAccounts.
            m_pAccCtrl = new wellatra.Finance.ChartOfAccounts((wellatra.Saft.LoadAuditAccounts)null);
        }

        private void SafeCleanup()
        {
            // Setting the field to null afterwards makes a second call skip the dispose and makes
            // the query methods return their defaults.
            if (m_pAccCtrl is not null and IDisposable disposable)
            {
                disposable.Dispose();
            }

            m_pAccCtrl = null;
        }

        private void CarefulCleanup()
        {
            SafeCleanup();
        }

        public unsafe int FindAccount(int Code, sbyte** rpNo, sbyte** rpTx, sbyte** rpNc)
        {
            if (m_pAccCtrl == null)
            {
                return 0;
            }

            // The int code is widened through uint, so a negative code such as -1 is looked up as
            // 4294967295 rather than sign-extended.
            wellatra.Finance.Account account = m_pAccCtrl.FindAccount((ulong)(uint)Code, false, -1, -1, false);
            if (account == null)
            {
                return 0;
            }

            string code = account.Code;
            string name = account.Name;
            string annotation = account.Annotation;
            // Empty code and name become "?" and "-", so neither comes back empty; a null or empty
            // annotation becomes an empty string.
            if (code.Length == 0)
            {
                code = "?";
            }

            if (name.Length == 0)
            {
                name = "-";
            }

            if (annotation == null || annotation.Length == 0)
            {
                annotation = "";
            }

            // Each buffer has Length + 1 bytes for the terminating zero. Every UTF-16 char is
            // narrowed to its low byte, so 'A' (0x41) stays 0x41, while a char above 0xFF loses
            // its high byte.
            sbyte* pCode = (sbyte*)Module1.xo((uint)(code.Length + 1));
            int index = 0;
            // The guard skips the do-while for an empty string, which leaves index at 0 so only
            // the terminator is written.
            if (0 < code.Length)
            {
                do
                {
                    pCode[index] = (sbyte)code[index];
                    index++;
                }
                while (index < code.Length);
            }

            pCode[index] = 0;
            sbyte* pName = (sbyte*)Module1.xo((uint)(name.Length + 1));
            index = 0;
            if (0 < name.Length)
            {
                do
                {
                    pName[index] = (sbyte)name[index];
                    index++;
                }
                while (index < name.Length);
            }

            pName[index] = 0;
            sbyte* pAnnotation = (sbyte*)Module1.xo((uint)(annotation.Length + 1));
            index = 0;
            if (0 < annotation.Length)
            {
                do
                {
                    pAnnotation[index] = (sbyte)annotation[index];
                    index++;
                }
                while (index < annotation.Length);
            }

            pAnnotation[index] = 0;
            *rpNo = pCode;
            *rpTx = pName;
            *rpNc = pAnnotation;
            // The three output pointers are written only when an account is found; on the two
            // early returns of 0 they are left untouched. The account's Id is narrowed to int.
            return (int)account.Id;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool AnyDebitCards()
        {
            if (m_pAccCtrl != null)
            {
                return m_pAccCtrl.AnyDebitCards();
            }

            return false;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool HasDebitCards()
        {
            if (m_pAccCtrl != null)
            {
                return m_pAccCtrl.HasDebitCards();
            }

            return false;
        }

        public unsafe int FindStdDebitCardAccountId(int Code, sbyte* pszId)
        {
            if (m_pAccCtrl == null)
            {
                return 0;
            }

            StringBuilder pId = new StringBuilder();
            // A null pointer yields an empty id string; otherwise bytes are read up to the first
            // zero, and each one is cast to char.
            if (pszId != null)
            {
                for (sbyte* ptr = pszId; *ptr != 0; ptr++)
                {
                    pId.Append((char)(*ptr));
                }
            }

            return (int)m_pAccCtrl.FindStdDebitCardAccountId((uint)Code, pId.ToString());
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool ShowCardTypeDialog(HWND__* hWnd, int AccId)
        {
            if (m_pAccCtrl == null)
            {
                return false;
            }

            nint windowHandle = (IntPtr)hWnd;
            // AccId is converted with sign extension, so -1 becomes 18446744073709551615.
            return m_pAccCtrl.ShowCardTypeDialog(windowHandle, (ulong)AccId);
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool EnableDebitCard(int AccId)
        {
            if (m_pAccCtrl != null)
            {
                return m_pAccCtrl.EnableDebitCard((ulong)AccId);
            }

            return false;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            // Both branches run SafeCleanup, so the argument does not change what is released.
            if (disposing)
            {
                SafeCleanup();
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
