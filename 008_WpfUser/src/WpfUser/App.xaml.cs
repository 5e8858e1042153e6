/*
 * On startup, the app opens a Noah BusinessAPI connection and registers itself as the callback.
 * The callback answers login and patient-ID requests with fixed IDs. The app closes when the API
 * raises a shutdown event.
 */
using Himsa.Noah.BusinessAPI;
using System.Windows;

namespace WpfUser
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application, IBSCallBack
    {
        public BusinessAPI BusinessApi;
        public bool GetPatientIDsByInfo(object PatientInfo, out int[] PatientID)
        {
            PatientID = new int[] { 652 };
            return true;
        }

        public bool Login(out int UserID)
        {
            UserID = 4;
            return true;
        }

        public bool SetPatientIDByInfo(int[] PatientIDs, out int PatientID)
        {
            PatientID = 652;
            return true;
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            BusinessApi = new BusinessAPI();
            // Passing this as the callback routes the API's login and patient-ID requests to the
            // methods above.
            BusinessApi.Initialize("localhost", null, this, NoahAppType.Pacs);
            BusinessApi.BusinessAPIEvent += OnBusinessAPIEvent;
        }

        private void OnBusinessAPIEvent(IBusinessAPIEventArg arg)
        {
            // Other event types are ignored.
            if (arg.EventType == BusinessAPI.NOAHEventType.ShutDown) Shutdown();
        }
    }
}
