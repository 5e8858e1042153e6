namespace lorvoRa
{
    /// <summary>Requests of WpfNoah to the lorvoRa Noah database plug-in, sent through the Noah host (BusinessAPI.HandleNoahDataWrapper).</summary>
    public enum MyNoahEvents
    {
        /// <summary>
        /// Members take implicit values 0 to 12. Reordering or inserting one changes the value sent
        /// for the others.
        /// </summary>
        NOAH_USER_REQUEST_GET_UI_LANG,
        NOAH_USER_REQUEST_UPDATE_ACTION,
        NOAH_USER_REQUEST_IMPORT_NHAXFILE_ON_CREATE_DB,
        NOAH_USER_REQUEST_GET_EMPLOTEE_NO,
        NOAH_USER_REQUEST_GET_PATHNAME,
        NOAH_USER_REQUEST_GET_PROG_DATA,
        NOAH_USER_REQUEST_GET_PLUGINPATH,
        NOAH_USER_REQUEST_LOGIN_OUT,
        NOAH_USER_REQUEST_DELETE_ACTION,
        NOAH_USER_REQUEST_IMPORT_NHAX_FILE,
        NOAH_USER_REQUEST_DELETE_TMPFILE,
        NOAH_USER_REQUEST_GET_PATIENT_ID,
        NOAH_USER_REQUEST_GET_USER_ID,
    }

    /// <summary>One request: the command, its argument (the answer comes back in Data) and public action data.</summary>
    public class MyNoahCommand
    {
        public MyNoahEvents Command;
        public object Data;
        public byte[] PubData;
    }

    /// <summary>The patient and the user that the lorvoRa cash register has selected, asked of its Noah database plug-in.</summary>
    public static class Noah4Database
    {
        public static int GetPatientID() { return Ask(MyNoahEvents.NOAH_USER_REQUEST_GET_PATIENT_ID); }

        public static int GetUserID() { return Ask(MyNoahEvents.NOAH_USER_REQUEST_GET_USER_ID); }

        /// <summary>
        /// This requires the running application to be WpfNoah.App with an initialized BusinessApi.
        /// Otherwise the cast or the call throws.
        /// </summary>
        private static int Ask(MyNoahEvents request)
        {
            object Cmd = new MyNoahCommand { Command = request };
            ((WpfNoah.App)System.Windows.Application.Current).BusinessApi.HandleNoahDataWrapper(ref Cmd);
            // Anything but a boxed int in Data yields 0, so a real ID of 0 cannot be told apart
            // from no answer.
            return (Cmd as MyNoahCommand)?.Data as int? ?? 0;
        }
    }
}
