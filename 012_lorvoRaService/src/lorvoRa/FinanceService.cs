/*
 * Static helpers that answer questions about a native transaction and about tax rates for native
 * callers. Each Is* method wraps the pointer in a lorvoRa.wellatra.Finance.Transaction, asks one
 * question, disposes the wrapper and returns the stored answer. The tax methods scale decimal
 * rates by 10000 and return them as int. The instance part holds no fields.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using lorvoRa.wellatra.Finance;

namespace lorvoRa
{
    internal class FinanceService : IDisposable
    {
        public FinanceService()
        {
        }

        private void SafeCleanup()
        {
        }

        private void CarefulCleanup()
        {
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public static unsafe bool IsSale(void* nativeTransaction)
        {
            // The wrapper lives only for this call; the answer is read into result before Dispose,
            // so it can still be returned afterwards.
            Transaction transaction = new Transaction(nativeTransaction, false);
            bool result = transaction.IsSale();
            if (transaction != null)
            {
                ((IDisposable)transaction).Dispose();
            }

            return result;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public static unsafe bool IsInvoice(void* nativeTransaction)
        {
            Transaction transaction = new Transaction(nativeTransaction, false);
            bool result = transaction.IsInvoice();
            if (transaction != null)
            {
                ((IDisposable)transaction).Dispose();
            }

            return result;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public static unsafe bool IsVoid(void* nativeTransaction)
        {
            Transaction transaction = new Transaction(nativeTransaction, false);
            bool result = transaction.IsVoid();
            if (transaction != null)
            {
                ((IDisposable)transaction).Dispose();
            }

            return result;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public static unsafe bool IsReversal(void* nativeTransaction)
        {
            Transaction transaction = new Transaction(nativeTransaction, false);
            bool result = transaction.IsReversal();
            if (transaction != null)
            {
                ((IDisposable)transaction).Dispose();
            }

            return result;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public static unsafe bool IsPayment(void* nativeTransaction)
        {
            Transaction transaction = new Transaction(nativeTransaction, false);
            bool result = transaction.IsPayment();
            if (transaction != null)
            {
                ((IDisposable)transaction).Dispose();
            }

            return result;
        }

        public static unsafe int CreateStandardChartOfAccounts(HWND__* hWnd)
        {
            // The window pointer is passed on as an IntPtr, and the dialog's int result is
            // returned unchanged.
            return wellatra.Finance.EposCfg.CreateStandardAccountsDialog((IntPtr)hWnd);
        }

        public static int FindTaxRateAsIntWith2DecimalPlaces(int code, int year, int month, int day)
        {
            // Scaling by 10000 turns a rate of 0.19 into 1900. ToInt32 truncates toward zero, so
            // 0.07125 gives 712, and a product outside the int range throws OverflowException.
            int num = 10000;
            // code is widened to ulong with sign extension, so a negative code becomes a very
            // large value.
            return decimal.ToInt32(ChartOfAccounts.FindExtendedTaxRate((ulong)code, year, month, day) * (decimal)num);
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public static bool IsAnyTaxOptionDefined()
        {
            return ChartOfAccounts.IsAnyTaxOptionDefined();
        }

        public static int FindTaxRateByOption(int option, int year, int month, int day)
        {
            // Same scaling and truncation as FindTaxRateAsIntWith2DecimalPlaces, here for a rate
            // chosen by option.
            int num = 10000;
            return decimal.ToInt32(ChartOfAccounts.FindTaxRateByOption(option, year, month, day) * (decimal)num);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
