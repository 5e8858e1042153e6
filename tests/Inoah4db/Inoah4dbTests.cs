using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using inoah4dbInterface;
using NOAHErrorLib;
using NoahDataObjects;
using Xunit;

namespace Tests.Inoah4db
{
	public class Inoah4dbTests
	{
		// The plug-in shows a message box before it maps an error; the test clicks it away as the user would.
		static T WithMessageBoxClosed<T>(Func<T> call)
		{
			// Application.Idle fires while the box's modal loop waits, so closing every open form
			// ends the box and lets call return or throw.
			EventHandler close = (s, e) => { foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Close(); };
			Application.Idle += close;
			try { return call(); }
			finally { Application.Idle -= close; }
		}

		[Fact]
		public void Host_opens_the_plugin_asks_for_a_client_before_any_is_chosen_and_closes_it_without_a_pipe()
		{
			var db = new inoah4ManagedDatabase();
			// -1 names no client, and the error's name travels as the message.
			var ex = Assert.Throws<NoahDatabaseException>(() => db.GetClient(-1, out Client client));
			Assert.Equal(nameof(NOAHErrorType.NOAH_db_invalid_id), ex.Message);
			var client = new Client();
			Assert.Equal(nameof(NOAHErrorType.NOAH_func), Assert.Throws<NoahDatabaseException>(() => db.PutClient(ref client)).Message); // clients are kept in lorvoRa
			db.Dispose(); // the pipe was never opened: nothing is sent
		}

		[Fact]
		public void A_COM_error_from_below_reaches_the_host_as_that_Noah_error_and_others_are_left_to_the_caller()
		{
			var db = new inoah4ManagedDatabase();
			var com = new Exception("call failed", new COMException("no client", (int)NOAHErrorType.NOAH_ERROR_CLIENT_NOT_FOUND));
			var ex = Assert.Throws<NoahDatabaseException>(() => WithMessageBoxClosed(() => db.HandleException(com)));
			// The Noah code of the inner COMException reaches the host as HResult.
			Assert.Equal((int)NOAHErrorType.NOAH_ERROR_CLIENT_NOT_FOUND, ex.HResult);
			// An exception without a COM error is answered with false, not a throw.
			Assert.False(WithMessageBoxClosed(() => db.HandleException(new InvalidOperationException())));
		}
	}
}
