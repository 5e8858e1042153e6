/*
 * Checks two RKSV receipt cryptography routines against independent BouncyCastle code. The
 * encrypted turnover counter is decrypted with a separate AES counter-mode cipher. A receipt is
 * signed here with a fresh P-256 key and checked by ASignWeb.VerifySignature against a self-signed
 * certificate carrying that key. Both tests compute their expected values at run time instead of
 * using stored vectors, so a change to the IV derivation, the byte order or the signing input
 * makes them fail.
 */
using System;
using System.Linq;
using System.Text;
using lorvoRa.wellatra;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests.Tse
{
    public class RksvTests
    {
        /// <summary>
        /// Base64url without padding, as the compact signature form uses for header and payload:
        /// "=" is trimmed, "+" becomes "-" and "/" becomes "_", so "ab+/==" turns into "ab-_".
        /// </summary>
        static string B64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>
        /// Left-pads an unsigned big integer to 32 bytes so that r and s each fill exactly half of
        /// the 64-byte raw ES256 signature. A 31-byte value is copied to offset 1, leaving one
        /// leading zero. P-256 values are below the curve order and so never exceed 32 bytes.
        /// </summary>
        static byte[] Fixed32(BigInteger n)
        {
            byte[] value = n.ToByteArrayUnsigned(), result = new byte[32];
            Array.Copy(value, 0, result, 32 - value.Length, value.Length);
            return result;
        }

        [Fact]
        public void TurnoverCounterIsAes256IcmEncryptedWithTheReceiptsCounterBlock()
        {
            // Bytes 7, 14, …, 224 give a 32-byte AES-256 key; the largest product, 32 * 7 = 224,
            // still fits in a byte.
            byte[] key = Enumerable.Range(1, 32).Select(i => (byte)(i * 7)).ToArray();
            long turnover = 1234567L;

            byte[] encrypted = RKAesIcm.Encrypt(turnover, "KASSE-01", "4711", key);
            // Only the 8 bytes of the long counter are returned; the rest of the 16-byte keystream
            // block is dropped.
            Assert.Equal(8, encrypted.Length);

            // decrypt with an independent AES counter mode: IV = first 16 bytes of SHA-256(cash desk id + receipt id)
            byte[] iv = System.Security.Cryptography.SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("KASSE-014711")).Take(16).ToArray();
            var ctr = new SicBlockCipher(new AesEngine());
            ctr.Init(false, new ParametersWithIV(new KeyParameter(key), iv));
            // The ciphertext is padded with 8 zero bytes to a full block. Counter mode XORs each
            // byte with its own keystream byte, so the padding does not change the first 8
            // plaintext bytes.
            byte[] block = encrypted.Concat(new byte[8]).ToArray(), plain = new byte[16];
            ctr.ProcessBlock(block, 0, plain, 0);
            // Folds the first 8 bytes big-endian, most significant first, so the counter must have
            // been encrypted in that byte order to come back as 1234567.
            Assert.Equal(turnover, plain.Take(8).Aggregate(0L, (value, b) => (value << 8) | b));

            // Receipt id 4712 instead of 4711 changes the hashed IV and therefore the keystream
            // and the ciphertext.
            Assert.NotEqual(encrypted, RKAesIcm.Encrypt(turnover, "KASSE-01", "4712", key));
        }

        [Fact]
        public void SignatureVerificationAcceptsTheSignedReceiptOnlyUnchanged()
        {
            var generator = new ECKeyPairGenerator();
            // prime256v1 is the P-256 curve that the ES256 header names.
            generator.Init(new ECKeyGenerationParameters(X962NamedCurves.GetOid("prime256v1"), new SecureRandom()));
            AsymmetricCipherKeyPair keys = generator.GenerateKeyPair();

            var certificate = new X509V3CertificateGenerator();
            certificate.SetSerialNumber(BigInteger.One);
            certificate.SetIssuerDN(new X509Name("CN=RKSV Test"));
            certificate.SetSubjectDN(new X509Name("CN=RKSV Test"));
            certificate.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificate.SetNotAfter(DateTime.UtcNow.AddYears(1));
            certificate.SetPublicKey(keys.Public);
            // The certificate is signed with its own key; verification only needs the public key
            // it carries, and the validity window spans the current time.
            string certificateBase64 = Convert.ToBase64String(certificate.Generate(new Asn1SignatureFactory("SHA256WITHECDSA", keys.Private)).GetEncoded());

            string header = B64Url(Encoding.UTF8.GetBytes("{\"alg\":\"ES256\"}"));
            string receipt = "_R1-AT1_KASSE-01_4711_2026-03-01T10:00:00_10,00_0,00_0,00_0,00_0,00_abc=_U:ATU12345678-01_def=";
            var signer = new ECDsaSigner();
            signer.Init(true, keys.Private);
            // The signed input is the header, a dot and the base64url receipt, hashed with SHA-256
            // as in the JWS compact form.
            BigInteger[] rs = signer.GenerateSignature(DigestUtilities.CalculateDigest("SHA-256", Encoding.UTF8.GetBytes(header + "." + B64Url(Encoding.UTF8.GetBytes(receipt)))));
            byte[] signature = Fixed32(rs[0]).Concat(Fixed32(rs[1])).ToArray();

            var web = new ASignWeb();
            Assert.True(web.VerifySignature(signature, header, receipt, certificateBase64));
            // Changing one amount from 10,00 to 11,00 changes the payload hash, so the same
            // signature must now be rejected.
            Assert.False(web.VerifySignature(signature, header, receipt.Replace("10,00", "11,00"), certificateBase64));
        }
    }
}
