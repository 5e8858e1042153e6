// Stand-in for the A-Trust TSE driver in the native core bradelor.dll (lorvoRa.bradelor.TSE.asign): there is no
// TSE here, so every call answers with the error NoTse and leaves its output values as they were.
namespace lorvoRa.bradelor.TSE
{
    public partial class asign
    {
        internal const int NoTse = -1;

        public static int authenticateUser(string UserId, string Pin, ref int AuthenticationResult, ref short RemainingRetries) => NoTse;
        public static int logOut(string UserId) => NoTse;
        public static int getPinStatus(ref int PinState) => NoTse;
        public static int initializePinValues(string AdminPin, string AdminPuk, string TimeAdminPin, string TimeAdminPuk) => NoTse;
        public static int getLifecycleState(ref int State) => NoTse;
        public static int getCertificationId(ref string CertificationId) => NoTse;
        public static int getSerialNumber(ref string SerialNumber) => NoTse;
        public static int getCertificateExpirationDate(string SerialNumber, ref long ExpirationDate) => NoTse;
        public static int getPublicKey(ref string PublicKey) => NoTse;
        public static int getCertificate(ref string Certificate) => NoTse;
        public static int getSignatureAlgorithm(ref string Algorithm) => NoTse;
        public static int registerClientId(string ClientId) => NoTse;
        public static int unblockUser(string UserId, string Puk, string NewPin, ref int UnblockResult) => NoTse;
        public static int cfgTseRemove(string TseId) => NoTse;
    }
}
