using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace SignoAPI.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("SignoAPI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        private static Bitmap GetBitmap(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, resourceCulture);
        }

        public static Bitmap AlphaCancel { get { return GetBitmap("AlphaCancel"); } }

        public static Bitmap AlphaConfirm { get { return GetBitmap("AlphaConfirm"); } }

        public static Bitmap AlphaRetry { get { return GetBitmap("AlphaRetry"); } }

        public static Bitmap AlphaSigLineNew { get { return GetBitmap("AlphaSigLineNew"); } }

        public static Bitmap Cancel_BW { get { return GetBitmap("Cancel_BW"); } }

        public static Bitmap Cancel_RGB { get { return GetBitmap("Cancel_RGB"); } }

        public static Bitmap Capture_Delta { get { return GetBitmap("Capture_Delta"); } }

        public static string CertFixPath
        {
            get { return ResourceManager.GetString("CertFixPath", resourceCulture); }
        }

        public static string CertificatePassword
        {
            get { return ResourceManager.GetString("CertificatePassword", resourceCulture); }
        }

        public static Bitmap DeltaSigLine { get { return GetBitmap("DeltaSigLine"); } }

        public static Bitmap GammaSigLineNew { get { return GetBitmap("GammaSigLineNew"); } }

        public static Bitmap image { get { return GetBitmap("image"); } }

        public static string GarsavikPath
        {
            get { return ResourceManager.GetString("GarsavikPath", resourceCulture); }
        }

        public static Bitmap KeypadCancel_BW { get { return GetBitmap("KeypadCancel_BW"); } }

        public static Bitmap KeypadOk_BW { get { return GetBitmap("KeypadOk_BW"); } }

        public static Bitmap KeypadRetry_BW { get { return GetBitmap("KeypadRetry_BW"); } }

        public static Bitmap Land_D { get { return GetBitmap("Land_D"); } }

        public static Bitmap Land_F { get { return GetBitmap("Land_F"); } }

        public static Bitmap Land_GB { get { return GetBitmap("Land_GB"); } }

        public static Bitmap Logo_Sigma { get { return GetBitmap("Logo_Sigma"); } }

        public static Bitmap ok { get { return GetBitmap("ok"); } }

        public static Bitmap OK_BW { get { return GetBitmap("OK_BW"); } }

        public static Bitmap OK_RGB { get { return GetBitmap("OK_RGB"); } }

        public static Bitmap OmegaCancel { get { return GetBitmap("OmegaCancel"); } }

        public static Bitmap OmegaConfirm { get { return GetBitmap("OmegaConfirm"); } }

        public static Bitmap OmegaRetry { get { return GetBitmap("OmegaRetry"); } }

        public static Bitmap OmegaSigLineNew { get { return GetBitmap("OmegaSigLineNew"); } }

        public static Bitmap Rastergrafik { get { return GetBitmap("Rastergrafik"); } }

        public static Bitmap refresh { get { return GetBitmap("refresh"); } }

        public static Bitmap refresh___Kopie { get { return GetBitmap("refresh___Kopie"); } }

        public static Bitmap rundeEcke { get { return GetBitmap("rundeEcke"); } }

        public static Bitmap rundeEcke1 { get { return GetBitmap("rundeEcke1"); } }

        public static Bitmap rundeEckeGrau { get { return GetBitmap("rundeEckeGrau"); } }

        public static Bitmap rundeEckeGruen { get { return GetBitmap("rundeEckeGruen"); } }

        public static Bitmap rundeEckerot { get { return GetBitmap("rundeEckerot"); } }

        public static Bitmap Scroll_RGB { get { return GetBitmap("Scroll_RGB"); } }

        public static Bitmap settings_garsavik { get { return GetBitmap("settings_garsavik"); } }

        public static Icon settings_garsavik1
        {
            get { return (Icon)ResourceManager.GetObject("settings_garsavik1", resourceCulture); }
        }

        public static Bitmap SigmaCancel { get { return GetBitmap("SigmaCancel"); } }

        public static Bitmap SigmaConfirm { get { return GetBitmap("SigmaConfirm"); } }

        public static Bitmap SigmaRetry { get { return GetBitmap("SigmaRetry"); } }

        public static Bitmap SigmaSigLineNew { get { return GetBitmap("SigmaSigLineNew"); } }

        public static Bitmap SignoPad { get { return GetBitmap("SignoPad"); } }

        public static Bitmap SignoPad_graueEcke { get { return GetBitmap("SignoPad_graueEcke"); } }

        public static Bitmap SignoPad_iconDisabled { get { return GetBitmap("SignoPad_iconDisabled"); } }

        public static Bitmap SignoPad_iconDisabled1 { get { return GetBitmap("SignoPad_iconDisabled1"); } }

        public static Bitmap SignoPad1 { get { return GetBitmap("SignoPad1"); } }

        public static Bitmap SignoPad65x65 { get { return GetBitmap("SignoPad65x65"); } }

        public static Bitmap SignoPadSave_icon { get { return GetBitmap("SignoPadSave_icon"); } }

        public static Bitmap SignoPadSavw_icon { get { return GetBitmap("SignoPadSavw_icon"); } }

        public static Bitmap SignoPadTouch { get { return GetBitmap("SignoPadTouch"); } }

        public static Bitmap storno { get { return GetBitmap("storno"); } }

        public static Bitmap tree_reo { get { return GetBitmap("tree_reo"); } }
    }
}
