// Stand-in for ASignP11, the A-Trust signature card for the Austrian RKSV (smart card behind the PKCS#11 driver
// asignp11.dll). No card reader or card is here: the driver check fails, no certificate is found and nothing is signed.
public static class ASignP11
{
    /// <summary>Result of Sign when there is no card</summary>
    public const int NoCard = -1;

    /// <summary>Whether the card's mini driver is installed in a usable version</summary>
    public static bool CheckMiniDriverVersion() => false;

    /// <summary>Whether a signature certificate is on the card, and its serial number</summary>
    public static bool CheckCertificate(out string SerialNo)
    {
        SerialNo = string.Empty;
        return false;
    }

    /// <summary>Signs the data with the card's key; 0 on success</summary>
    public static int Sign(byte[] Data, out byte[] Signature)
    {
        Signature = null;
        return NoCard;
    }
}
