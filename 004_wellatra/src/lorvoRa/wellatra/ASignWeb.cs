/*
 * Talks to a remote signing web service over HTTPS with JSON bodies: it opens and closes a
 * session, fetches a certificate and a ZDA value, and asks the service to sign receipt lines,
 * either as a plain signature or as a JWS. Get_WebClassPointer hands out one shared instance, and
 * the session ID, key, user, password, certificate hex and last signature sit in static fields, so
 * every caller sees the same values. Each request goes through ServerQuery, and its response text
 * is cut apart by splitting on JSON punctuation, so array positions pick out the values. The user
 * and password, set by StartWebSession or the setters, must be in place before the certificate,
 * ZDA and sign calls, which build their URLs and bodies from them. VerifySignature checks a
 * returned signature locally with BouncyCastle.
 */
using lorvoRa.bradelor;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;

namespace lorvoRa.wellatra
{
    public class ASignWeb
    {
        /// <summary>
        /// Overwritten by every CreateWebCertificate call and cleared at its start, so it is empty
        /// after a failed fetch.
        /// </summary>
        private string certificateWeb = "";
        private string sigcert = "";
        private string zda = "";
        private string aesKeyWeb = "";
        private string sig = "";
        private string dep = "";
        private string userPWEncode = "";
        private string userPWDecode = "";

        private static bool webDeaktive = false;
        private static string sessionID = "";
        private static string sessionKey = "";
        /// <summary>
        /// Filled only by the first successful CreateWebCertificate while still empty; later
        /// fetches leave it unchanged.
        /// </summary>
        private static string certificateWebHex = "";
        /// <summary>
        /// Base of every request URL; the methods append the session or user path to it.
        /// </summary>
        private static string mainURL = "https://rksv.a-trust.at/asignrkonline/v2";
        private static string userWeb = "";
        private static string userPW = "";
        private bool WebSession = false;

        private static bool webclassStart = false;
        /// <summary>
        /// Shared instance; webclassStart records that it has been created.
        /// </summary>
        private static ASignWeb classPointer = null;
        /// <summary>
        /// Holds the second dot-separated segment of the last JWS response, or the value passed to
        /// SetJWS.
        /// </summary>
        private static string jws_heaer = "";
        /// <summary>
        /// Last signature from either sign method; set to null when a sign request fails.
        /// </summary>
        private static byte[] sigWEB;

        public static ASignWeb Get_WebClassPointer()
        {
	        // The first call creates the instance and sets the flag; every later call returns that
	        // same object.
	        if (webclassStart == false)
	        {
                Mailslot.Debug("ASignWeb Get_WebClassPointer");
                webclassStart = true;
		        classPointer = new ASignWeb();
	        }
	        return classPointer;
        }

        public bool GetWebDeaktive()
        {
            return webDeaktive;
        }

        public void SetWebDeaktive(bool status)
        {
            webDeaktive = status;
        }

        public bool StartWebSession(string User,string Password)
        {
            string ResponseData = "";
            string exception = "";
            string url = mainURL + "/Session/" + User;
            userWeb = User;
            userPW = Password;

            // Process-wide setting: it limits this and all later ServicePointManager-based
            // connections to TLS 1.1 and 1.2.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            string RequestData = "{\"password\":\"" + Password + "\" }";
            ServerQuery(url, "PUT", RequestData, out ResponseData, out exception);
            // Splitting on quotes, braces, colons, commas and spaces turns {"k1":"v1","k2":"v2"}
            // into k1, v1, k2, v2, so index 1 becomes the session ID and index 3 the key. A failed
            // query leaves ResponseData empty, which gives fewer than four tokens.
            string[] responseValue = ResponseData.Split(new[] { ':', ',', '}', '{', '"', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (responseValue.Length < 4)
            {
                AsingWeb_Error("A-Trust Web Session Start failed:", exception);
                return false;
            }
            AsingWeb_Information("A-Trust Web Session Start OK:", exception);
            sessionID = responseValue[1];
            sessionKey = responseValue[3];

            return true;
        }

        public void ErrorMessageShow(string message)
        {
	        // The Yes/No answer is not read; the dialog only displays the message.
	        MessageBox.Show(message, "RKSV Web Client",
            MessageBoxButton.YesNo,
	        MessageBoxImage.Question,
	        MessageBoxResult.No);
        }

        public void SetWebUser(string user)
        {
            userWeb = user;
        }

        public string GetWebUser()
        {
	        return userWeb;
        }

        public void SetWebDecodePW(string decodepw)
        {
	        userPWDecode = decodepw;
        }

        /// <summary>
        /// return Encode Password
        /// </summary>
        public string GetWebDecodePW()
        {
	        // Returns userPW, the value last stored by StartWebSession or SetWebEncodePW, not
	        // userPWDecode.
	        return userPW;
        }

        /// <summary>
        /// set Encode Password
        /// </summary>
        public void SetWebEncodePW(string encodepw)
        {
	        userPWEncode = encodepw;
	        // Also replaces userPW, so this value becomes the password sent in later sign
	        // requests.
	        userPW = encodepw;
        }

        /// <summary>
        /// return Encode Password
        /// </summary>
        public string GetWebEncodePW()
        {
	        return userPWEncode;
        }

        public bool EndWebSession()
        {
	        string ResponseData = "";
	        string exception = "";
	        // The DELETE targets the current session ID; on failure the ID and key are kept, and
	        // they are cleared only after a non-empty second token comes back.
	        ServerQuery(mainURL + "/Session/" + sessionID, "DELETE", "", out ResponseData, out exception);
            string[] responseValue = ResponseData.Split(new[] { ':', ',', '}', '{', '"', ' ' }, StringSplitOptions.RemoveEmptyEntries);
	        if (responseValue.Length < 2 || responseValue[1].Equals(""))
	        {
		        AsingWeb_Error("A-Trust Web Session End Exception:", exception);
		        return false;
	        }
	        sessionID = "";
	        sessionKey = "";
	        AsingWeb_Information("A-Trust Web Session End OK:", exception);
	        return true;
        }

        public bool CreateWebCertificate()
        {
	        string RequestData = "";
	        string ResponseData = "";
            string exception = "";
            certificateWeb = "";
	        ServerQuery(mainURL + "/" + userWeb + "/Certificate", "GET", RequestData, out ResponseData, out exception);
	        // SplitJson splits on colons and commas only, unlike the session split, so spaces stay
	        // inside tokens.
	        string[] responseValue = SplitJson(ResponseData);
	        if (responseValue.Length < 2 || responseValue[1].Equals(""))
	        {
		        AsingWeb_Error("A-Trust Web Certificate Exception:", exception);
		        return false;
	        }

	        certificateWeb = responseValue[1];
	        if (certificateWebHex.Length <= 0)
	        {
		        // Takes the third token from the end; with six tokens that is index 3.
		        certificateWebHex = responseValue[responseValue.Length - 3];
		        sigcert = responseValue[1];
	        }
	        AsingWeb_Information("A-Trust Web Certificate OK: ", exception);
	        return true;
        }

        public bool CreateWebZDA()
        {
	        string ResponseData = "";
	        string exception = "";
	        ServerQuery(mainURL + "/" + userWeb + "/ZDA", "GET", "", out ResponseData, out exception);
	        string[] responseValue = SplitJson(ResponseData);
	        if (responseValue.Length < 2 || responseValue[1].Equals(""))
	        {
		        AsingWeb_Error("A-Trust Web ZDA Response Exception:", exception);
		        return false;
	        }

	        zda = responseValue[1];
	        AsingWeb_Information("A-Trust Web ZDA Response OK: ", exception);
	        return true;
        }

        public int SigniereWeb(string belegzeile, out byte[] signature)
        {
	        string ResponseData = "";
	        string exception = "";
            string RequestData = "";
	        string base64_input_string = "";
	        string url;

	        base64_input_string = belegzeile;
	        // ASCII turns any non-ASCII character into '?' before standard (not URL-safe) base64
	        // encoding.
	        base64_input_string = Convert.ToBase64String(Encoding.ASCII.GetBytes(base64_input_string));
	        url = mainURL + "/" + userWeb + "/Sign";
	        RequestData = "{\"password\":\"" + userPW + "\", \"to_be_signed\":\"" + base64_input_string + "\" }";
	        ServerQuery(url, "POST", RequestData, out ResponseData, out exception); ;
	        string[] responseValue = SplitJson(ResponseData);
	        // Returns 244 on failure and 0 on success, and signature and sigWEB are null after a
	        // failure.
	        if (responseValue.Length < 2 || responseValue[1].Equals(""))
	        {
		        AsingWeb_Error("A-Trust Web Signiere Response Exception:", exception);
		        signature = null;
		        sigWEB = signature;
		        return 244;
	        }
	        
	        sig = responseValue[1];
	        AsingWeb_Information("A-Trust Web Signiere Response OK: ",exception);
	        // The token at index 1 is base64url text; b64_url_decode restores the standard
	        // alphabet and padding.
	        signature = b64_url_decode(sig);
	        sigWEB = signature;
	        return 0;
        }

        public int SigniereJWSWeb(string belegzeile, out byte[] signature)
        {
            string ResponseData = "";
            string exception = "";
            string RequestData = "";
            string base64_input_string = "";
            string url;

            base64_input_string = belegzeile;
            base64_input_string = Convert.ToBase64String(Encoding.ASCII.GetBytes(base64_input_string));
            url = mainURL + "/" + userWeb + "/Sign";
            // Same request as SigniereWeb except that the encoded line goes in jws_payload, so the
            // service answers with a compact JWS.
            RequestData = "{\"password\":\"" + userPW + "\", \"jws_payload\":\"" + base64_input_string + "\" }";
            ServerQuery(url, "POST", RequestData, out ResponseData, out exception); ;
            string[] responseValue = SplitJson(ResponseData);
            if (responseValue.Length < 2 || responseValue[1].Equals(""))
            {
                AsingWeb_Error("A-Trust Web Signiere Response Exception:", exception);
                signature = null;
                sigWEB = signature;
                return 244;
            }

            // Compact JWS has three dot-separated parts; a response with fewer than three throws
            // IndexOutOfRangeException at paResponse[2].
            string[] paResponse = responseValue[1].Split('.');

            AsingWeb_Information("A-Trust Web Signiere Response OK: ", exception);
            signature = b64_url_decode(paResponse[2]);
            jws_heaer = paResponse[1];
            sigWEB = signature;
            return 0;
        }

        public void SetJWS(string jws)
        {
            jws_heaer = jws;
        }

        public void SetWebSessionStatusTrueRKSVDlg()
        {
            // WebSession belongs to the instance, but since the instance is shared it acts as one
            // global flag.
            WebSession = true;
        }

        public void SetWebSessionStatus(bool status)
        {
            WebSession = status;
        }

        public bool GetWebSessionStatus()
        {
	        return WebSession;
        }

        public string GetWebSessionID()
        {
	        return sessionID;
        }

        public string GetWebSessionKey()
        {
	        return sessionKey;
        }

        public string GetWebCertificate()
        {
	        return certificateWeb;
        }

        public string GetWebZDA()
        {
	        return zda;
        }

        public string GetWebAesKey()
        {
	        return aesKeyWeb;
        }

        public string Get_WebCertificateHex()
        {
	        return certificateWebHex;
        }

        public byte[] GetWebSignature()
        {
	        return sigWEB;
        }

        public string Get_Issuer_sigcert()
        {
	        return sigcert;
        }

        public void AsingWeb_Information(string Melder, string Meldung)
        {
	        // Each message goes to both the event log and the mailslot with the same prefix.
	        EventLog.Information("RKSV WebService " + Melder + " " + Meldung);
            Mailslot.Information("RKSV WebService " + Melder + " " + Meldung);
        }

        public void AsingWeb_Error(string Melder, string Meldung)
        {
            EventLog.Error("RKSV WebService " + Melder + " " + Meldung);
            Mailslot.Error("RKSV WebService " + Melder + " " + Meldung);
        }

        private static bool ServerQuery(string fullurl, string Method, string RequestData, out string ResponseData, out string exception)
        {
            exception = "";
            ResponseData = "";

            // Built outside the try, so a malformed URL throws UriFormatException to the caller
            // instead of returning false.
            Uri uri = new Uri(fullurl);

            try
            {

#pragma warning disable SYSLIB0014
                // Callers ignore the returned bool and detect failure from the empty ResponseData
                // that any exception leaves behind.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
#pragma warning restore SYSLIB0014


                request.Method = Method;
                request.ContentType = "application/json";

                // A body is written only for non-empty RequestData; ContentLength is the UTF-8
                // byte count, not the character count.
                if (!RequestData.Equals(""))
                {
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(RequestData);
                    request.ContentLength = data.Length;
                    Stream requestStream = request.GetRequestStream();
                    requestStream.Write(data, 0, data.Length);
                }
                StreamReader streamReader = null;

#pragma warning disable SYSLIB0014
                // GetResponse throws WebException on an HTTP error status, so error bodies are
                // never read and only the exception message is kept.
                streamReader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream(), System.Text.Encoding.UTF8);
#pragma warning restore SYSLIB0014

                ResponseData = streamReader.ReadToEnd();
            }
            catch (Exception exc)
            {
                exception = exc.Message;
                EventLog.Error("A-Trust Web exception with method: " + Method + " | Exception Message: " + exception);
                return false;
            }


            return true;
        }

        private static string[] SplitJson(string responseData)
        {
            // For {"a":"b","c":"d"} this yields a, b, c, d; a colon or comma inside a value would
            // shift the later indexes.
            string[] output = responseData.Replace("{", "").Replace("}", "").Replace("\"", "").Split(new Char[] { ':', ',' });
            for (int i = 0; i < output.Length; i++)
            {
                output[i] = JsonStringDecode(output[i]);
            }
            return output;
        }

        private static string JsonStringDecode(string input)
        {
            // JSON may escape '/' as '\/', and base64 text contains '/', so the escape is undone
            // for every token.
            string output = input.Replace("\\/", "/");
            return output;
        }

        public bool VerifySignature(byte[] signature, string jws_heaer, string Belegzeile, string certificate)
        {
            string RequestData;
            try
            {
                // The signing input is the header, a dot, and the base64url of the UTF-8 receipt
                // line; the jws_heaer parameter hides the static field of the same name.
                RequestData = jws_heaer + "." + b64_url_encode(System.Text.Encoding.UTF8.GetBytes(Belegzeile));
                X509CertificateParser parser = new X509CertificateParser();
                X509Certificate cert = parser.ReadCertificate(Convert.FromBase64String(certificate));

                // The raw signature is r followed by s of equal length; a 64-byte signature gives
                // two 32-byte halves, which are read as positive integers and wrapped in a DER
                // SEQUENCE because DsaDigestSigner expects that form.
                int len = signature.Length / 2;
                BigInteger bigInteger1 = new BigInteger(1, signature, 0, len);
                BigInteger bigInteger2 = new BigInteger(1, signature, len, len);
                DerSequence Der = new DerSequence(new Asn1Encodable[]
                {
                    new DerInteger(bigInteger1),
                    new DerInteger(bigInteger2)
                });
                signature = Der.GetDerEncoded();

                ICipherParameters ec = cert.GetPublicKey();
                // ECDSA over a SHA-256 digest, with the EC public key taken from the parsed
                // certificate.
                DsaDigestSigner dsaVerify = new DsaDigestSigner(new ECDsaSigner(), new Sha256Digest());
                dsaVerify.Init(false, ec);
                // GetBytes emits no byte order mark, so these bytes match plain UTF-8 of the
                // signing input.
                byte[] data = new System.Text.UTF8Encoding(true).GetBytes(RequestData);
                dsaVerify.BlockUpdate(data, 0, data.Length);

                return dsaVerify.VerifySignature(signature);
            }
            catch (Exception exc)
            {
                // Any failure in certificate parsing, key use or verification is logged and
                // reported as false.
                EventLog.Error("A-Trust Web exception with method: VerifySignature | Exception Message: " + exc.Message);
                return false;
            }
        }

        private string b64_url_encode(byte[] data)
        {
            // Converts to base64url: '+' becomes '-', '/' becomes '_', and padding is dropped.
            return Convert.ToBase64String(data).Replace(@"+", @"-").Replace(@"/", @"_").Replace(@"=", "").Replace("\r", "").Replace("\n", "");
        }

        private byte[] b64_url_decode(string data)
        {
            data = data.Replace(@"-", @"+");
            data = data.Replace(@"_", @"/");

            // Restores padding to a multiple of four, so an 86-character input gets two '=' and
            // becomes 88.
            while (data.Length % 4 != 0)
                data += "=";

            return Convert.FromBase64String(data);
        }
    }
}
