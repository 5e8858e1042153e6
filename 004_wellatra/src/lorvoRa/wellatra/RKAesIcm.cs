using System;
using System.Security.Cryptography;
using System.Text;

namespace lorvoRa.wellatra
{
    /// <summary>
    /// RKSV turnover counter encryption (AES-256 in ICM/CTR mode) and the A-Trust signature card behind the receipts
    /// </summary>
    public static class RKAesIcm
    {
        /// <summary>Whether the A-Trust card's assets (driver) can be used on this computer</summary>
        public static bool Assets()
        {
            // True when the card driver check in ASignP11 passes.
            return ASignP11.CheckMiniDriverVersion();
        }

        /// <summary>Serial number of the signature certificate on the A-Trust card, or "" without a card</summary>
        public static string GetRkSvSerialNumberViaASignDll()
        {
            // An empty string stands for "no card or no certificate", and callers compare against
            // "" to fall back to the web service.
            return ASignP11.CheckCertificate(out string SerialNo) ? SerialNo ?? "" : "";
        }

        /// <summary>
        /// Encrypts the turnover counter of a receipt: the counter as 8 bytes big-endian (two's complement), XORed with
        /// the AES-256 key stream whose initial counter block is the first 16 bytes of SHA-256(cash desk id + receipt id)
        /// </summary>
        public static byte[] Encrypt(long Turnover, string CashDeskId, string ReceiptId, byte[] AesKey)
        {
            // A single 16-byte counter block is enough, because the result is only 8 bytes, less
            // than one AES block of key stream.
            byte[] Counter;
            using (SHA256 Sha = SHA256.Create())
            {
                Counter = Sha.ComputeHash(Encoding.UTF8.GetBytes(CashDeskId + ReceiptId));
            }
            // SHA-256 gives 32 bytes. Resizing keeps the first 16 as the initial counter block.
            Array.Resize(ref Counter, 16);

            byte[] Stream = new byte[16];
            using (Aes Cipher = Aes.Create())
            {
                // Setting Key below overrides this size, so the key's own length decides: 16, 24
                // or 32 bytes are accepted and other lengths throw.
                Cipher.KeySize = 256;
                // ECB without padding on one block is the bare AES block encryption, which is
                // exactly the first key stream block of CTR mode.
                Cipher.Mode = CipherMode.ECB;
                Cipher.Padding = PaddingMode.None;
                Cipher.Key = AesKey;
                using (ICryptoTransform Encryptor = Cipher.CreateEncryptor())
                {
                    Encryptor.TransformBlock(Counter, 0, 16, Stream, 0);
                }
            }

            byte[] Result = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                // Byte i holds bits 63-8i down to 56-8i, most significant first. For example, 258
                // gives 00 00 00 00 00 00 01 02 before the XOR, and -1 gives eight FF bytes.
                Result[i] = (byte)((Turnover >> (56 - 8 * i)) ^ Stream[i]);
            }
            return Result;
        }
    }
}
