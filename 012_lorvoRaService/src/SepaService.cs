/*
 * Creates a lorvoRa.wellatra.IPSepaDlg on each ShowDialog call and passes it the owner window
 * handle and id array. The dialog is disposed afterwards when it implements IDisposable. The class
 * holds no fields, so its cleanup and Dispose methods have nothing to release.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using lorvoRa.wellatra;

internal class SepaService : IDisposable
{
    public SepaService()
    {
    }

    private void SafeCleanup()
    {
    }

    private void CarefulCleanup()
    {
    }

    public void ShowDialog(nint hWnd, uint[] ids)
    {
        IPSepaDlg sepaDialog = new IPSepaDlg();
        sepaDialog.ShowDialog(hWnd, ids);
        if (sepaDialog is IDisposable disposable)
        {
            disposable.Dispose();
        }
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
