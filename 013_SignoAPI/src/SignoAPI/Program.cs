/*
 * Runs the signing window only when this process can hold a named system mutex, so a second copy
 * ends with exit code -2; any exception from the window is shown in a message box.
 */
using System;
using System.Windows.Forms;

namespace SignoAPI
{
    /// <summary>
    /// SignoAPI Program Class
    /// </summary>
    static class Program
    {
        private static readonly Int32 opensAnotherInstanceFailure = -2;

        // Main app
        [STAThread]
        private static Int32 Main()
        {
             Application.EnableVisualStyles();
            
            Boolean IsApplicationAlreadyRunning;
            System.Threading.Mutex mutex = new System.Threading.Mutex(true, 
                "{ BA68DA8C - 1D3F - 46CE - 9F64 - E4FE098047FA }", out IsApplicationAlreadyRunning);
            try
            {
                // A zero timeout returns at once, succeeding when this process already owns the
                // mutex and failing while another process holds it.
                if (mutex.WaitOne(0, false))
                {
                    Application.Run(new SignoDigitalSign(null));
                }
                else
                {
                    Environment.Exit(opensAnotherInstanceFailure);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "");
            }
            return Environment.ExitCode;
        }
    }
}
