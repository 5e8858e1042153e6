/*
 * Two service classes hand their stored wellatra delegates, together with a window handle and a
 * caller-supplied uint array, to a wellatra dialog. The dialog is shown and then disposed if it
 * implements IDisposable. Login is a static call that writes the result of Module1.sx or
 * Module1.tk into the caller's ref flag. Dispose clears only the get and put delegates, and it
 * does so on both paths. A Grid subclass takes its size from its constructor arguments.
 */
using System;
using System.Xml.Serialization;
using wellatra;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace lorvoRa
{
    class WPFNoahPage : Grid
    {
        public WPFNoahPage(int Width, int Height)
        {
            // The parameters hide the inherited Width and Height properties, so this. is needed to
            // set the Grid's own size.
            this.Height = Height;
            this.Width = Width;
  
        }

    }
}

class MySepaService : IDisposable
{
    public IntPtr WindowHandle = System.IntPtr.Zero;
    public wellatra.GetSepaEntry myGetSepaEntry;
    public wellatra.PutSepaEntry myPutSepaEntry;
    public wellatra.UndoSepaEntry myUndoSepaEntry;
    public wellatra.SepaLogin mySepaLogin;


    public static void Login(ref bool IsLoggedIn)
    {


        IsLoggedIn = Module1.sx();


    }

    #region private methods and code

    private void ReleaseEntries()
    {

        myGetSepaEntry = null;
        myPutSepaEntry = null;

    }


    #endregion

    #region public methods and code

    public void ShowDlg(uint[] p)
    {

        // The delegates are passed as they stand now; after Dispose, the get and put delegates
        // arrive as null.
        wellatra.IPSepaDlg ipsepadlg = new wellatra.IPSepaDlg(WindowHandle, p, myGetSepaEntry, myPutSepaEntry, myUndoSepaEntry, mySepaLogin);



        ipsepadlg.Show();
        if (ipsepadlg != null)
        {
            // The dialog is disposed as soon as Show returns, so it lives only for this call.
            System.IDisposable disposable = (object)ipsepadlg as System.IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }

    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool IsExplicitDisposing)
    {
        // Both branches clear the same two fields, while the undo and login delegates and
        // WindowHandle keep their values.
        if (IsExplicitDisposing)
        {

            myGetSepaEntry = null;
            myPutSepaEntry = null;

        }
        else
        {
            this.ReleaseEntries();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}


class MyESR3Service : IDisposable
{
    public IntPtr WindowHandle = System.IntPtr.Zero;
    public wellatra.GetESR3Entry myGetESR3Entry;
    public wellatra.PutESR3Entry myPutESR3Entry;
    public wellatra.ESR3Login myESR3Login;


    public static void Login(ref bool IsLoggedIn)
    {


        IsLoggedIn = Module1.tk();


    }

    #region private methods and code

    private void ReleaseEntries()
    {

        myGetESR3Entry = null;
        myPutESR3Entry = null;

    }

    #endregion

    #region public methods and code

    public void ShowDlg(uint[] p)
    {

        // This follows the Sepa pattern with three delegates, since there is no undo delegate.
        wellatra.IPESR3Dlg ipesrdlg = new wellatra.IPESR3Dlg(WindowHandle, p, myGetESR3Entry, myPutESR3Entry, myESR3Login);

        ipesrdlg.Show();
        if (ipesrdlg != null)
        {
            System.IDisposable disposable = (object)ipesrdlg as System.IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }

    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool IsExplicitDisposing)
    {
        if (IsExplicitDisposing)
        {

            myGetESR3Entry = null;
            myPutESR3Entry = null;

        }
        else
        {
            this.ReleaseEntries();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
