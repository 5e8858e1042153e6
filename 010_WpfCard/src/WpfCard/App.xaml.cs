/*
 * Hosts the Noah business API: startup initializes it on localhost with this app as callback,
 * subscribes to its events and asks for the current user, and an app-exit event shuts the app
 * down.
 */
using System.Windows;
using Himsa.Noah.BusinessAPI;

namespace WpfCard {
	/// <summary>
	/// App.xaml 的互動邏輯
	/// </summary>
	public partial class App : IBSCallBack {
		public BusinessAPI BusinessApi;

		/// <summary>
		/// Ignores the given info and reports one fixed patient ID, 652, as a success.
		/// </summary>
		public bool GetPatientIDsByInfo(object PatientInfo, out int[] PatientID) {
			PatientID = new int[] { 652 };
			return true;
		}

		public bool Login(out int UserID) {
			UserID = 4;
			return true;
		}

		public bool SetPatientIDByInfo(int[] PatientIDs, out int PatientID) {
			PatientID = 652;
			return true;
		}

		private void App_Startup(object sender, StartupEventArgs e) {
			BusinessApi = new BusinessAPI();
			BusinessApi.Initialize("localhost", null, this, NoahAppType.External);
			BusinessApi.BusinessAPIEvent += new BusinessAPIEventDelegate(OnBusinessAPIEvent);

			BusinessApi.GetCurrentUser();
		}

		private void OnBusinessAPIEvent(IBusinessAPIEventArg arg) {
			// Every other event type is ignored.
			if (arg.EventType == BusinessAPI.NOAHEventType.AppExit) Shutdown();
		}
	}
}
