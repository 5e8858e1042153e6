// Stand-in for ASignP11, the A-Trust PKCS#11 signature-card access (smart card reader and card driver) that the
// RKSV signing uses. No card reader can be had here: it always answers "no driver / no card".
public static class ASignP11
{
    public static bool CheckMiniDriverVersion() { return false; }

    public static bool CheckCertificate(out string CertificateId)
    {
        CertificateId = string.Empty;
        return false;
    }

    public static bool Sign(byte[] Data, out byte[] Signature)
    {
        Signature = null;
        return false;
    }
}
