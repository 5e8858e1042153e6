/*
 * Drives a signing device through the iprokv0.TSE.asign calls and records what it learns in a
 * per-store XML file named eposdtrl.NNN.xml in the global data directory. InitCard is the main
 * path. It either prepares PINs and an admin login on a local device (offline = 0) or uses
 * connection data that earlier SetSave*, AddOnline* and SetProxy calls left in static fields
 * (offline 1 or 2). It then reads serial, certificate data and expiry, logs out and hands
 * everything to one of the WriteXML_* writers. The ReadXML_* and WriteXML_* helpers each load the
 * whole file, walk the Certificate or Store elements and match a serial by its first 25 characters
 * or in full. CreateXML_TSE has to produce the file first, since most writers return early when it
 * is absent, and a separate group of helpers rewrites fixed lines of asigntseonline.conf in the
 * same directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text; 
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using System.Windows;
using iprokv0 = lorvoRa.bradelor;


namespace lorvoRa.wellatra
{
    /// <summary>
    /// The fields below are static, so they are shared by every TSEApi instance: values set through
    /// one object, such as saved credentials, the proxy or the admin login, are seen by InitCard
    /// and AddClient on any other. Nearly every method logs to both Environment.Mailslot and
    /// iprokv0.EventLog. Device results travel as Int32 codes, which are cast to
    /// TSEAsignDLL.ErrorCodes only so the log shows a readable name next to the number.
    /// </summary>
    class TSEApi
    {
        /// <summary>
        /// Admin user and PIN remembered from the last InitCard call. AddClient falls back to
        /// built-in defaults while either is still empty, which is the situation in a process that
        /// has not yet run InitCard.
        /// </summary>
        private static string admin_TSE = ""; 
        private static string admin_PIN = "";
        private static string s_datestart = "";
        private static string s_dateende = "";
        private static string s_serial = "";
        private static string s_certId = ""; 
        /// <summary>
        /// Proxy URL stored by SetProxy. InitCard's online branch copies it into exURL, and from
        /// there it becomes the Proxy element of the new certificate entry.
        /// </summary>
        private static string save_proxy = "";
        /// <summary>
        /// Cloud user name from SetSaveAsignUser, AddOnlineASignTSE or AddOnlineCryptovisionTSE.
        /// InitCard writes it as CloudUser when offline is not 0.
        /// </summary>
        private static string save_Asignuser = "";
        private static string save_AsignPw = "";
        /// <summary>
        /// API key from SetSaveApiKey or AddOnlineASignTSE, later written to the APIKey element by
        /// InitCard's online branch.
        /// </summary>
        private static string save_apiKey = "";
        private static string save_connparam = "";
        /// <summary>
        /// Value written to the VTSS element. AddOnlineCryptovisionTSE stores its api_key argument
        /// here, not in save_apiKey.
        /// </summary>
        private static string save_vtss = "";
        /// <summary>
        /// Licence text from SetSaveLizenz. Both WriteXML_OnlineASignTSE and Update_OnlineXML copy
        /// it into the Lizenz element, so it has to be set before either of them runs.
        /// </summary>
        private static string save_lizenz = "";

        /// <summary>
        /// Prepares the device by logging in the built-in admin with an empty PIN, initializing the
        /// description set and, on success, logging out again. The return value is res, which these
        /// steps leave at 0, so a failed description-set step shows up only in the logs and not in
        /// the result.
        /// </summary>
        public Int32 ASignLoad()
        {
            Environment.Mailslot.Information("ASignLoad");
            Int32 res = -1;
            string configName = "";
            string admin = "Admin";
            string adminPin = "";
            int authRes = 0;
            short nRetries = 0; 

            try
            {
                res = 0;
                if (res != 0)
                {
                    iprokv0.EventLog.Error("Fehler ASignLoad Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    Environment.Mailslot.Error("Fehler ASignLoad Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    return res;
                }

                iprokv0.EventLog.Information("ASignLoad OK: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);

                // The file name is joined to the data directory by plain concatenation, without
                // inserting a path separator.
                configName = lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"asigntseonline.conf";
                Environment.Mailslot.Information("ASignLoad set Config File " + configName);
                ConvertToBytes(configName); 
                res = 0;
                if (res != 0)
                {
                    iprokv0.EventLog.Error("Fehler set Config File Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res + " | " + configName);
                    Environment.Mailslot.Error("Fehler set Config File  Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res + " | " + configName);
                    return res;
                }
                iprokv0.EventLog.Information("ASignLoad set Config File OK | Pfad: " + configName); 
                Environment.Mailslot.Information("ASignLoad set Config File OK | Pfad: " + configName);

                // Admin login with an empty PIN. Its result rc and the authRes and nRetries
                // outputs are only logged, so the next step runs whether or not the login was
                // accepted.
                Int32 rc = iprokv0.TSE.asign.authenticateUser(admin, adminPin, ref authRes, ref nRetries); 
                iprokv0.EventLog.Information("InitCard Benutzer Anmeldung [Admin]: " + rc.ToString() );

                // Only this call's own result decides between the error log and the logout branch.
                rc = iprokv0.TSE.asign.initializeDescriptionSet(); 
                if (rc != 0)
                {
                    iprokv0.EventLog.Error("Fehler ASignLoad Initialisiere DescriptionSet Fehlercode: " + rc + " | " + (TSEAsignDLL.ErrorCodes)rc);
                    Environment.Mailslot.Error("Fehler ASignLoad initialize DescriptionSet Fehlercode: " + rc + " | " + (TSEAsignDLL.ErrorCodes)rc);
                }
                else
                {
                    iprokv0.EventLog.Information("ASignLoad Initialisiere DescriptionSet OK: " + rc);
                    // Logout is requested only on the success branch. After a failed
                    // initializeDescriptionSet no logout call is made here.
                    rc = iprokv0.TSE.asign.logOut(admin);
                    iprokv0.EventLog.Information("ASignLoad Initialisiere Logout Admin: " + rc);
                    Environment.Mailslot.Information("ASignLoad Initialisiere DescriptionSet OK: " + rc);
                }

                return res;
            }
            catch
            {
                iprokv0.EventLog.Error("Fehler ASignLoad Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                Environment.Mailslot.Error("Fehler ASignLoad Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                return res; 
            }
        }

        public Int32 ASignUnload()
        {
            Environment.Mailslot.Information("ASignUnload");
            return -1; 
        }

        public Int32 LOGInit()
        {
            Environment.Mailslot.Information("LOGInit");
            return 0; 
        }

        /// <summary>
        /// Sets up one device and records it in the XML file. offline chooses the path: 0 works
        /// with a local device (PIN setup, lifecycle check, admin login, BSI id, expiry), while 1
        /// and 2 skip those steps and use the static save_* fields, writing CloudType "asign" or
        /// "crypto". The result is 0 on success, a device code from an early failure, -1 when the
        /// admin login is refused, or 42 when the serial is already in the XML file. Any other
        /// offline value runs the shared reads but writes nothing.
        /// </summary>
        public Int32 InitCard(string admin, string adminPin, string adminPuk, string timeadmin, string timeAdminPin, string timeAdminPuk, out string datestart, out DateTime expiry, out string serialnumber, out bool init, int offline = 0)
        {


            Environment.Mailslot.Information("InitCard");
            init = false;
            Int32 res = -1;
            string publicKey = "";
            string cert = "";
            string id_BSI = "";
            string algorithm = "";

            // Kept for AddClient, which later logs in with these values without receiving them as
            // arguments.
            admin_TSE = admin;
            admin_PIN = adminPin;
            serialnumber = null;
            // Defaults for the outputs. On the online paths expiry is never read from the device,
            // so it stays the current time and is written as End_Date.
            expiry = DateTime.Now;
            int authRes = 0;
            // datestart is only the current local time as text. The Start_Date written to XML
            // comes from a separate DateTime.Now call further down.
            datestart = DateTime.Now.ToString();
            Int32 lifecycleState = 0;
            Int32 pinState = 0;
            short nRetries = 0;

            string exURL = "";
            string user = "";
            string tseID = "";
            string api_key = "";
            string vtss_id = "";
            string connparam = "";

            try
            {
                // Verbose logging of all credential arguments happens only where the RandD module
                // is enabled.
                if (Environment.IsModuleTrue(Environment.Module.RandD))
                {
                    lorvoRa.bradelor.EventLog.Information("InitCard admin: " + admin + " adminPin: " + adminPin + " adminPuk: " + adminPuk + " timeadmin: " + timeadmin + " timeAdminPin: " + timeAdminPin + " timeAdminPuk: " + timeAdminPuk + " offline = 0 | cloud = 1: " + offline);
                    Environment.Mailslot.Information("InitCard admin: " + admin + " adminPin: " + adminPin + " adminPuk: " + adminPuk + " timeadmin: " + timeadmin + " timeAdminPin: " + timeAdminPin + " timeAdminPuk: " + timeAdminPuk + " offline = 0 | cloud = 1: " + offline);
                }

                // PIN and PUK initialization
                if (offline == 0)
                {

                    // A pinState of 0 means PIN and PUK values are already set, and any other
                    // value leads to initializePinValues with the four credentials passed in. A
                    // failing status read ends InitCard with that code before anything else
                    // touches the device.
                    res = iprokv0.TSE.asign.getPinStatus(ref pinState);
                    if (res != 0)
                    {
                        iprokv0.EventLog.Error("Fehler PIN Status Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        Environment.Mailslot.Error("Fehler PIN Status Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        return res;
                    }
                    if (pinState == 0)
                    {
                        iprokv0.EventLog.Information("PIN/PUK wurde schon initialisiert: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        Environment.Mailslot.Debug("PIN/PUK wurde schon initialisiert: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    }
                    else
                    {
                        // init pin and puk
                        iprokv0.EventLog.Information("InitCard PIN/PUK initialisieren");
                        // Sets the admin and time-admin PIN/PUK pairs in a single call. A non-zero
                        // result ends InitCard with that code, logged at information level.
                        res = iprokv0.TSE.asign.initializePinValues(adminPin, adminPuk, timeAdminPin, timeAdminPuk);
                        if (res != 0)
                        {
                            iprokv0.EventLog.Information("InitCard InitPIN Error: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                            return res;
                        }
                        iprokv0.EventLog.Information("InitCard InitPIN OK");
                    }
                }

                Environment.Mailslot.Information("at_getLifecycleState");
                // lifecycle
                if (offline == 0)
                {
                    // The cast happens before res is checked, but the state is logged only after a
                    // successful call. On this path the state only selects a log message:
                    // NOT_INITIALIZED and every other state continue the same way.
                    res = iprokv0.TSE.asign.getLifecycleState(ref lifecycleState);
                    TSEAsignDLL.LifecycleState lcState = (TSEAsignDLL.LifecycleState)lifecycleState;
                    if (res != 0)
                    {
                        iprokv0.EventLog.Error("Fehler getting lifecycle Status Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        Environment.Mailslot.Error("Fehler getting lifecycle Status Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        return res;
                    }
                    iprokv0.EventLog.Information("InitCard lifecycle state OK: " + lcState);
                    if (lcState == TSEAsignDLL.LifecycleState.NOT_INITIALIZED)
                    {
                        iprokv0.EventLog.Information("Initialisiere Karte");
                        Environment.Mailslot.Information("InitCard Initialisiere Karte");
                    }
                    else
                    {
                        iprokv0.EventLog.Information("InitCard Card war schon initialisiert");
                    }
                }
                else
                {
                    // Online paths take the proxy stored earlier by SetProxy instead of querying
                    // the device.
                    Environment.Mailslot.Information("cfgSetHttpProxy: " + save_proxy);
                    exURL = save_proxy;
                }

                // service login
                if (offline == 0)
                {
                    if (Environment.IsModuleTrue(Environment.Module.RandD))
                    {
                        Environment.Mailslot.Information("Benutzer Anmeldung 1: " + admin + " | " + adminPin);
                    }
                    Environment.Mailslot.Information("Benutzer Anmeldung 1: " + admin + " | " + adminPin.Length);
                    // Admin login on the local path. The description-set initialization, the
                    // certificate reads and the final logOut below all run inside this session.
                    res = iprokv0.TSE.asign.authenticateUser(admin, adminPin, ref authRes, ref nRetries);

                    // A failing call and a refused login both end InitCard with -1. A non-zero
                    // authRes is logged as a TSEAsignDLL.AuthenticationResult; otherwise the
                    // call's error code is logged.
                    if (res != 0 || authRes != 0)
                    {
                        if (authRes != 0)
                        {
                            iprokv0.EventLog.Error("Fehler Benutzer Anmeldung [Admin] authresult:" + (Int32)authRes + " | " + (TSEAsignDLL.AuthenticationResult)authRes);
                            Environment.Mailslot.Error("Fehler Benutzer Anmeldung [Admin] authresult: " + (Int32)authRes + " | " + (TSEAsignDLL.AuthenticationResult)authRes);
                        }
                        else
                        {
                            iprokv0.EventLog.Error("Fehler Benutzer Anmeldung [Admin] Fehlercode:" + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                            Environment.Mailslot.Error("Fehler Benutzer Anmeldung [Admin] Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        }
                        return -1;
                    }
                    Environment.Mailslot.Information("InitCard Benutzer Anmeldung [Admin] authresult: " + (TSEAsignDLL.AuthenticationResult)authRes + " | remaining: " + nRetries);
                    iprokv0.EventLog.Information("InitCard Benutzer Anmeldung [Admin] authresult: " + (TSEAsignDLL.AuthenticationResult)authRes + " | remaining: " + nRetries);

                    // offlinetse init desrition
                    res = iprokv0.TSE.asign.initializeDescriptionSet();
                    // A failure here is logged but does not stop InitCard, because res is
                    // overwritten by the next device call.
                    if (res != 0)
                    {
                        iprokv0.EventLog.Error("Fehler Initialisiere DescriptionSet Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        Environment.Mailslot.Error("Fehler initialize DescriptionSet Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    }
                    else
                    {
                        iprokv0.EventLog.Information("InitCard Initialisiere DescriptionSet OK: " + res);
                    }
                }
                else
                {
                    // onlinetse init desrition
                    Environment.Mailslot.Information("Initialisiere DescriptionSet");
                    // The online path also initializes the description set, without a preceding
                    // login, and again a failure is only logged.
                    res = iprokv0.TSE.asign.initializeDescriptionSet();
                    if (res != 0)
                    {
                        iprokv0.EventLog.Error("Fehler Initialisiere DescriptionSet Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        Environment.Mailslot.Error("Fehler initialize DescriptionSet Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    }
                    else
                    {
                        iprokv0.EventLog.Information("InitCard Initialisiere DescriptionSet OK: " + res);
                        iprokv0.Mailslot.Information("InitCard Initialisiere DescriptionSet OK: " + res);
                    }
                }
                // BSI - Zertifikat für die TSE holen - Neu seit Version 5.2.1
                Environment.Mailslot.Information("BSI Zertifikat");
                string idBSI = "";
                if (offline == 0)
                {
                    // The decoding runs before the result check. The error log is therefore
                    // reached only when the call fails but still returns a non-empty string, and
                    // an empty string skips both logs and leaves id_BSI empty.
                    res = iprokv0.TSE.asign.getCertificationId(ref idBSI);
                    if (idBSI.Equals("") == false)
                    {
                        // Splits the hex text into two-character pieces and turns each piece into
                        // one character, so "4142" becomes "AB". The lookbehind on \G cuts after
                        // every second character, and the lookahead prevents an empty piece at the
                        // end. An odd length leaves a one-character last piece that Convert.ToByte
                        // still parses, while a non-hex piece throws FormatException and ends in
                        // the catch block.
                        id_BSI = string.Join("", Regex.Split(idBSI, "(?<=\\G..)(?!$)")
                             .Select(x => (char)Convert.ToByte(x, 16)));
                        if (res != 0)
                        {
                            iprokv0.EventLog.Error("Fehler BSI Zertifikat Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                            Environment.Mailslot.Error("Fehler BSI Zertifikat Fehlercode:" + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        }
                        else
                        {
                            iprokv0.EventLog.Information("InitCard BSI Zertifikat: " + id_BSI);
                        }
                    }
                }
                // serialnummer holen
                Environment.Mailslot.Information("AtGetSerialNumber");
                // The serial is read on every path. serialnumber stays null when the device does
                // not fill it, and a failure is only logged.
                res = iprokv0.TSE.asign.getSerialNumber(ref serialnumber);
                if (res != 0)
                {
                    iprokv0.EventLog.Error("Fehler Serialnumber Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    Environment.Mailslot.Error("Fehler Serialnumber Fehlercode:" + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                }
                else
                {
                    iprokv0.EventLog.Information("InitCard AtGetSerialNumber: " + serialnumber);
                }
                // Cloud - Ablaufdatum holen 
                if (offline == 0)
                {
                    Environment.Mailslot.Information("CVGetCertificateExpirationDate");
                    
                    // -1 is the value left when the call does not fill the output. The conversion
                    // runs before res is checked, so End_Date receives the converted value even
                    // after a failed call.
                    long tmp_expiry = -1;
                    res = iprokv0.TSE.asign.getCertificateExpirationDate(serialnumber, ref tmp_expiry);
                    Environment.Mailslot.Information("CVGetCertificateExpirationDate tmp_expiry: " + tmp_expiry);
                    expiry = TSEAsignDLL.UnixTimeStampToDateTime(tmp_expiry);
                    if (res != 0)
                    {
                        iprokv0.EventLog.Error("Fehler Ablaufdatum Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        Environment.Mailslot.Error("Fehler Ablaufdatum Fehlercode:" + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    }
                    else
                    {
                        iprokv0.EventLog.Information("InitCard GetCertificateExpirationDate: " + expiry);
                    }
                }
                // Publickey holen
                res = iprokv0.TSE.asign.getPublicKey(ref publicKey);
                // Zertifikat holen
                res = iprokv0.TSE.asign.getCertificate(ref cert);
                // Algorithmus holen
                res = iprokv0.TSE.asign.getSignatureAlgorithm(ref algorithm);
                // logout Admin
                Environment.Mailslot.Information("logOut");
                // The results of getPublicKey, getCertificate and getSignatureAlgorithm just above
                // are overwritten here without being checked. A failed logout is logged and then
                // reset to 0, so it does not make InitCard fail.
                res = iprokv0.TSE.asign.logOut(admin);
                if (res != 0)
                {
                    iprokv0.EventLog.Error("Fehler Admin Logout Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    Environment.Mailslot.Error("Fehler Admin Logout Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    res = 0; 

                }
                else
                {
                    iprokv0.EventLog.Information("InitCard Admin Logout OK: " + res);
                }
                // Daten in Datei speichern
                Environment.Mailslot.Information("serialnumber: " + serialnumber + "\nXML Speichern");
                // Duplicate check against the XML file, using the serial without dashes in the
                // same form the writers store it; "AB-CD" is looked up as "ABCD". A null serial
                // skips the check, so serialCheck stays false and a new entry is attempted.
                bool serialCheck = false;
                if (serialnumber != null)
                {
                    Environment.Mailslot.Information("serialnumber Check");
                    serialCheck = ReadXML_CheckSierial(serialnumber.Replace("-", ""));
                    // The log line repeats the lookup, which loads the XML file a second time.
                    Environment.Mailslot.Information("ReadXML_CheckSierial: " + ReadXML_CheckSierial(serialnumber.Replace("-", "")));
                }
                if (serialCheck == false)
                {
                    // init records that the serial was new. It is set before the writer runs and
                    // does not reflect the writer's own true or false result.
                    init = true;
                    if (offline == 0)
                    {
                        // Local device: written as a "Stick" entry, with the current time as
                        // Start_Date and the read expiry as End_Date, both in the machine's
                        // default DateTime text format.
                        WriteXML_OfflineASignTSE(adminPin, DateTime.Now.ToString(), expiry.ToString(), serialnumber, id_BSI, publicKey, cert, algorithm, true);
                    }
                    else
                    {
                        // Online paths take their credentials from the static fields, while tseID
                        // and connparam are still the empty strings set at the top of the method.
                        user = save_Asignuser;
                        api_key = save_apiKey;
                        vtss_id = save_vtss;
                        if (offline == 1)
                        {
                            WriteXML_OnlineASignTSE(adminPin, DateTime.Now.ToString(), expiry.ToString(), serialnumber, id_BSI, publicKey, cert, algorithm, true, tseID, connparam, exURL, user, api_key, vtss_id, "asign" );
                        }
                        else if (offline == 2)
                        {
                            WriteXML_OnlineASignTSE(adminPin, DateTime.Now.ToString(), expiry.ToString(), serialnumber, id_BSI, publicKey, cert, algorithm, true, tseID, connparam, exURL, user, api_key, vtss_id, "crypto");
                        }
                    }
                }
                else
                {
                    init = false;
                    // 42 tells the caller that the serial is already recorded, and init is false
                    // in this case.
                    res = 42; 
                }
                return res;
            }
            catch (Exception e)
            {
                // The returned code is whatever res held when the exception occurred, not a
                // dedicated error value.
                iprokv0.EventLog.Error("Fehler InitCard Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                iprokv0.EventLog.Error("Fehler InitCard Exception: " + e.Message);
                Environment.Mailslot.Error("Fehler InitCard Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                Environment.Mailslot.Error("Fehler InitCard Exception: " + e.Message);
                return res;
            }
        }

        /// <summary>
        /// Each SetSave* method only stores its argument in a static field. Nothing reaches the
        /// device or the XML file until InitCard or one of the writers uses the value.
        /// </summary>
        public void SetSaveAsignUser(string Asignuser)
        {
            save_Asignuser = Asignuser;
        }
        public void SetSaveAsignPw(string AsignPw)
        {
            save_AsignPw = AsignPw; 
        }
        public void SetSaveConnparam(string conn)
        {
            save_connparam = conn; 
        }
        public void SetSaveApiKey(string apik)
        {
            save_apiKey = apik; 
        }
        public void SetSaveVtssID(string vtss)
        {
            save_vtss = vtss; 
        }
        /// <summary>
        /// Has to run before WriteXML_OnlineASignTSE or Update_OnlineXML, which copy save_lizenz
        /// into the Lizenz element.
        /// </summary>
        public void SetSaveLizenz(string liz)
        {
            save_lizenz = liz;
        }
        /// <summary>
        /// Registers clientId on the device inside an admin session and records it in the Clients
        /// list of the XML file. Returns -1 when the login fails and otherwise registerClientId's
        /// code. The XML entry is written only when that code is 0.
        /// </summary>
        public Int32 AddClient(string clientId)
        {
            Environment.Mailslot.Information("AddClient " + clientId);
            Int32 res = -1;
            int authRes = 0;
            short nRetries = 0;

            // The defaults apply when InitCard has not run in this process: user "Admin" and a PIN
            // built as "00" followed by the software id.
            if (admin_TSE.Equals(""))
            {
                admin_TSE = "Admin"; 
            }
            if (admin_PIN.Equals(""))
            {
                admin_PIN = "00" + lorvoRa.bradelor.Environment.GetSoftwareId(); 
            }
            // Only the PIN length goes to the log.
            Environment.Mailslot.Information("AddClient User: " + admin_TSE + " | Pin: " + admin_PIN.Length); 
            try
            {
                // login admin
                Environment.Mailslot.Information("AddClient authenticateAdmin");
                res = iprokv0.TSE.asign.authenticateUser(admin_TSE, admin_PIN, ref authRes, ref nRetries);
                // As in InitCard, a failing call and a refused login both give -1, and the log
                // shows authRes when it is non-zero and the call's code otherwise.
                if (res != 0 || authRes != 0)
                {
                    if (authRes != 0)
                    {
                        iprokv0.EventLog.Error("Fehler Benutzer Anmeldung [Admin] authresult:" + (Int32)authRes + " | " + (TSEAsignDLL.AuthenticationResult)authRes);
                        Environment.Mailslot.Error("Fehler Benutzer Anmeldung [Admin] authresult: " + (Int32)authRes + " | " + (TSEAsignDLL.AuthenticationResult)authRes);
                    }
                    else
                    {
                        iprokv0.EventLog.Error("Fehler Benutzer Anmeldung [Admin] Fehlercode:" + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        Environment.Mailslot.Error("Fehler Benutzer Anmeldung [Admin] Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    }
                    return -1;
                }
                // add clientid
                Environment.Mailslot.Information("AddClient registerClientId");
                res = iprokv0.TSE.asign.registerClientId(clientId);
                if (res != 0)
                {
                    iprokv0.EventLog.Error("Fehler register ClientId Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    Environment.Mailslot.Error("Fehler register ClientId Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                }
                else
                {
                    iprokv0.EventLog.Information("register ClientId: " + clientId);
                    Environment.Mailslot.Information("register ClientId: " + clientId + " OK");

                    // WriteXML_Clients skips IDs that are already listed, so registering the same
                    // clientId twice leaves a single XML entry.
                    WriteXML_Clients(clientId); 
                }

                // logout admin
                iprokv0.TSE.asign.logOut(admin_TSE);

                // Logout was requested just above whether or not registration worked, and its
                // result is ignored.
                return res;
            }
            catch
            {
                // The catch block also requests a logout before logging, so an exception after a
                // successful login still ends the admin session from this side.
                iprokv0.TSE.asign.logOut(admin_TSE);
                iprokv0.EventLog.Error("Fehler register ClientId Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                Environment.Mailslot.Error("Fehler register ClientId Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                return res;
            }
        }
        /// <summary>
        /// Logs in any user and passes authRes and nRetries back to the caller. Returns 0 only when
        /// both the call and the login succeed, and -1 for a refused login or a failing call, so
        /// the caller has to read authRes to tell the two apart.
        /// </summary>
        public Int32 AuthenticateUser(string userId, string pin, out int authRes, out Int16 nRetries)
        {

            Environment.Mailslot.Information("AuthenticateUser");
            Int32 res = -1;
            authRes = 0;
            nRetries = 0;
            try
            {
                // user authentifizieren
                res = iprokv0.TSE.asign.authenticateUser(userId, pin, ref authRes, ref nRetries);

                if (res != 0 || authRes != 0)
                {
                    if (authRes != 0)
                    {
                        iprokv0.EventLog.Error("Fehler Benutzer Anmeldung [Admin] authresult:" + (Int32)authRes + " | " + (TSEAsignDLL.AuthenticationResult)authRes);
                        Environment.Mailslot.Error("Fehler Benutzer Anmeldung [Admin] authresult: " + (Int32)authRes + " | " + (TSEAsignDLL.AuthenticationResult)authRes);
                    }
                    else
                    {
                        iprokv0.EventLog.Error("Fehler Benutzer Anmeldung [Admin] Fehlercode:" + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                        Environment.Mailslot.Error("Fehler Benutzer Anmeldung [Admin] Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    }
                    return -1;
                }
                iprokv0.EventLog.Information("register ClientId: " + userId + " OK" + " | authresult: " +(Int32)authRes + " | " + (TSEAsignDLL.AuthenticationResult)authRes);
                return res;
            }
            catch
            {
                iprokv0.EventLog.Error("Fehler AuthenticateUser Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                Environment.Mailslot.Error("Fehler AuthenticateUser Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                return res;
            }
        }

        public Int32 AuthenticateUserWithTse(string userId, string pin, out Int32 authRes, out short nRetries)
        {
            Environment.Mailslot.Information("AuthenticateUserWithTse");
            Int32 res = -1;
            authRes = 0;
            nRetries = 0;
            return res; 
        }

        /// <summary>
        /// Unblocks userId with its PUK and sets newpin as the new PIN. Returns the device error
        /// code when unblockUser fails, 0 when unblockResult is 1, and -1 for any other unblock
        /// result, which is logged as a TSEAsignDLL.UnblockResult.
        /// </summary>
        public Int32 NewUserPin(string userId, string puk, string newpin, out Int32 authRes, out Int32 unblockResult)
        {
            Environment.Mailslot.Information("NewUserPin");
            Int32 res = -1;
            unblockResult = -1;
            authRes = 0;
            try
            {
                ConvertToBytes("Admin");
                string admin = "xxxxxxxx";
                short numRetries = 3;
                while (numRetries > 0 && res == 0)
                {
                    res = iprokv0.TSE.asign.authenticateUser(userId, admin, ref authRes, ref numRetries);
                    Console.WriteLine(String.Format("    authenticateUser (Admin) with incorrect PIN returns: {0}, authRes: {1}, nRetries: {2}", res, authRes, numRetries));
                }

                res = iprokv0.TSE.asign.unblockUser(userId, puk, newpin, ref unblockResult);

                if (res != 0)
                {
                    iprokv0.EventLog.Error("Fehler NewUserPin Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    Environment.Mailslot.Error("Fehler NewUserPin Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    return res;
                }
                // An unblockResult of 1 is the only value treated as success, and the value
                // reaches the caller through the out parameter in every branch.
                if (unblockResult == 1)
                {
                    iprokv0.EventLog.Information("NewUserPin | UserID: " + userId);
                    return res; 
                }
                else
                {
                    iprokv0.EventLog.Error("Fehler NewUserPin Unblockresult Code: " + unblockResult + " | " + (TSEAsignDLL.UnblockResult)unblockResult + " |  Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    return -1;
                }
            }
            catch
            {
                iprokv0.EventLog.Error("Fehler NewUserPin Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                Environment.Mailslot.Error("Fehler NewUserPin Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                return res;
            }
        }

        public Int32 NewUserPinWithTse(string userId, byte[] puk, byte[] newpin, byte[] tseID, out Int32 unblockResult)
        {
            Environment.Mailslot.Information("NewUserPinWithTse");
            Int32 res = -1;
            unblockResult = 0;
            return res; 
        }

        /// <summary>
        /// Stores user, API key and connection parameter in the static fields for a later InitCard
        /// with offline 1, then compares the key with the one recorded for TSEId "tse_1". res is
        /// never changed, so -1 comes back whether or not the key matched, and the saved fields are
        /// the lasting effect of the call.
        /// </summary>
        public Int32 AddOnlineASignTSE(string connParam, string username, string api_key, string timeAdmin = "", string timeAdminPin = "")
        {
            Environment.Mailslot.Information("AddOnlineASignTSE");
            Int32 res = -1;
            int step = 1;

            // These are saved before any check, so they stay set even when the key turns out to be
            // recorded already.
            save_Asignuser = username; 
            save_apiKey = api_key; 
            save_connparam = connParam; 

            try
            {
                string configLocation = "";
                // ReadXML_APIKey_TSEId returns "" when no entry has this TSEId, so an empty
                // api_key is treated as already recorded. A null api_key throws inside the try and
                // is caught and logged.
                string addTseID = "tse_" + @"1";

                // api key schon einmal gespeichert
                if (api_key.Equals(ReadXML_APIKey_TSEId(addTseID)))
                {
                    iprokv0.EventLog.Error("Fehler AddOnlineTSE API Error");
                    Environment.Mailslot.Error("Fehler AddOnlineTSE API Error: " + res + " | " + (TSEAsignDLL.ErrorCodes)res); 
                    return res; 
                }
            }
            catch
            {
                iprokv0.EventLog.Error("Fehler AddOnlineTSE Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                Environment.Mailslot.Error("Fehler AddOnlineTSE Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
            }

            return res;
        }

        /// <summary>
        /// Looks up the API key of the entry whose TSEId is empty, which is the form InitCard
        /// writes for online devices. When api_key differs from it, the method saves username,
        /// connParam and api_key, the last into save_vtss so that InitCard writes it as VTSS.
        /// Returns -1 in every path.
        /// </summary>
        public Int32 AddOnlineCryptovisionTSE(string connParam, string username, string api_key, string timeAdmin = "", string timeAdminPin = "", string readxml_api_key = "")

        {
            Environment.Mailslot.Information("AddOnlineCryptovisionTSE");
            Int32 res = -1;
            int step = 1;

            try
            {
                string addTseID = "";

                if (!api_key.Equals(ReadXML_APIKey_TSEId(addTseID)))
                {
                    save_Asignuser = username;
                    save_connparam = connParam;
                    save_vtss = api_key;
                }

            }
            catch
            {
                iprokv0.EventLog.Error("Fehler AddOnlineTSE Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                Environment.Mailslot.Error("Fehler AddOnlineTSE Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
            }

            return res;
        }

        /// <summary>
        /// Stores the URL for InitCard's online branch. Nothing is sent to the device here.
        /// </summary>
        public Int32 SetProxy(string url)
        {
            Environment.Mailslot.Information("SetProxy");
            Int32 res = -1;
            save_proxy = url;
            if (res != 0)
            {
                iprokv0.EventLog.Error("Fehler SetProxy Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res + " URL: " + url);
                Environment.Mailslot.Error("Fehler SetProxy Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                return res;
            }
            iprokv0.EventLog.Information("SetProxy OK: " + res);
            return res;
        }

        /// <summary>
        /// Passes tseID to cfgTseRemove and returns its code. The XML file is not touched, so
        /// entries for that device stay in it.
        /// </summary>
        public Int32 RemoveTSE(string tseID)
        {
            Environment.Mailslot.Information("RemoveTSE");
            Int32 res = -1;
            try
            {
                res = iprokv0.TSE.asign.cfgTseRemove(tseID);
                if (res != 0)
                {
                    iprokv0.EventLog.Error("Fehler RemoveTSE Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    Environment.Mailslot.Error("Fehler RemoveTSE Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    return res;
                }
                iprokv0.EventLog.Information("RemoveTSE OK: " + res);
                return res;
            }
            catch
            {
                iprokv0.EventLog.Error("Fehler RemoveTSE Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                Environment.Mailslot.Error("Fehler RemoveTSE Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                return res;
            }
        }

        public Int32 GetOpenTransation(out UInt32 transactionnumber, out UInt32 transactionnumberlen)
        {
            Environment.Mailslot.Information("GetOpenTransation");
            Int32 res = -1;
            transactionnumber = 0;
            IntPtr ipReqData = IntPtr.Zero;
            transactionnumberlen = 0;
            return res;
        }

        /// <summary>
        /// Returns the certification id as the device reports it, without the hex-to-text
        /// conversion InitCard applies before storing it. null signals a device error or an
        /// exception, so callers have to test for null rather than for an empty string.
        /// </summary>
        public string GetCertificationID()
        {
            Environment.Mailslot.Information("GetCertificationID");
            Int32 res = -1;
            string id = "";
            try
            {
                res = iprokv0.TSE.asign.getCertificationId(ref id);
                if (res != 0)
                {
                    iprokv0.EventLog.Error("Fehler GetCertificationID Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    Environment.Mailslot.Error("Fehler GetCertificationID Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    return null;
                }
                iprokv0.EventLog.Information("GetCertificationID: " + id);
                return id;
            }
            catch
            {
                iprokv0.EventLog.Error("Fehler GetCertificationID Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                Environment.Mailslot.Error("Fehler GetCertificationID Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                return null;
            }
        }

        /// <summary>
        /// Reads the serial straight from the device, with null meaning failure. The text is
        /// returned without the dash removal the XML writers apply.
        /// </summary>
        public string GetTseSerialNumber()
        {
            Environment.Mailslot.Information("GetSerialNumber");
            Int32 res = -1;
            string serial = "";

            try
            {
                res = iprokv0.TSE.asign.getSerialNumber(ref serial);
                if (res != 0)
                {
                    iprokv0.EventLog.Error("Fehler AtGetSerialNumber Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    Environment.Mailslot.Error("Fehler AtGetSerialNumber Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                    return null;
                }
                iprokv0.EventLog.Information("AtGetSerialNumber: " + serial);
                Environment.Mailslot.Information("AtGetSerialNumber: " + serial);
                return serial;
            }
            catch
            {
                iprokv0.EventLog.Error("Fehler AtGetSerialNumber Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                Environment.Mailslot.Error("Fehler AtGetSerialNumber Fehlercode: " + res + " | " + (TSEAsignDLL.ErrorCodes)res);
                return null;
            }
        }


        public Int32 GetSerialNumber(out byte[] serial)
        {
            Int32 res = -1;
            serial = null;
            return res; 
        }

        public string GetCertificateExpirationDate(byte[] serial)
        {
            return ""; 
        }

        private string GetAPIKey()
        {
            Environment.Mailslot.Information("GetAPIKey");
            return ""; 
        }

        /// <summary>
        /// Fills pubkey with the device's public key and returns the call's status code.
        /// </summary>
        public Int32 GetPublikKeyWND(out string pubkey)
        {
            Environment.Mailslot.Information("GetPublikKeyWND");
            pubkey = "";
            return iprokv0.TSE.asign.getPublicKey(ref pubkey); 
        }

        public Int32 GetPublikKey(string pubkey)
        {
            Environment.Mailslot.Information("GetPublikKey");
            return iprokv0.TSE.asign.getPublicKey(ref pubkey); 
        }

        public Int32 GetSignatureAlgorithm(string algorithm)
        {
            Environment.Mailslot.Information("GetSignatureAlgorithm");
            return iprokv0.TSE.asign.getSignatureAlgorithm(ref algorithm); 
        }

        /// <summary>
        /// Returns the device status code and the lifecycle state as its enum name. A number with
        /// no matching TSEAsignDLL.LifecycleState member comes out as its digits, as Enum.ToString
        /// does.
        /// </summary>
        public Int32 GetLifeCycleState(out string state)
        {
            state = "";
            int tmp_state = 0;
            Int32 rc = iprokv0.TSE.asign.getLifecycleState(ref tmp_state);
            TSEAsignDLL.LifecycleState lcState = (TSEAsignDLL.LifecycleState)tmp_state;
            state = lcState.ToString();
            return rc; 
        }

        /// <summary>
        /// Creates the per-store file only when it is missing: a lorvoRa root holding Version and
        /// an empty Finance/TSE, which the writers later fill. An existing file is left untouched.
        /// Write errors are logged and swallowed, so the caller cannot tell from this method
        /// whether the file exists afterwards.
        /// </summary>
        public void CreateXML_TSE()
        {
            Environment.Mailslot.Information("TSE CreateXML_TSE");
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            Environment.Mailslot.Information("TSE CreateXML_TSE: " + filename);
            if (!File.Exists(filename))
            {
                try
                {
                    // Create a new XML-File
                    XmlDocument doc = new XmlDocument();
                    doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));

                    // The writer streams straight to the file, and the three WriteEndElement calls
                    // close TSE, Finance and the root in that order.
                    XmlTextWriter xmlNewWriter = new XmlTextWriter(filename, System.Text.Encoding.UTF8);
                    xmlNewWriter.WriteStartDocument();
                    xmlNewWriter.WriteStartElement("lorvoRa");
                    xmlNewWriter.WriteElementString("Version", version);
                    xmlNewWriter.WriteStartElement("Finance");
                    xmlNewWriter.WriteStartElement("TSE");
                    xmlNewWriter.WriteEndElement();
                    xmlNewWriter.WriteEndElement();
                    xmlNewWriter.WriteEndElement();
                    xmlNewWriter.Close();
                }
                catch (Exception ex)
                {
                    iprokv0.EventLog.Error("Fehler eposTSE XML: " + ex.Message);
                    Environment.Mailslot.Error("Fehler eposTSE XML: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Appends a Store element and a Certificate element for a local ("Stick") device and saves
        /// the file. Returns false when the file is missing, when the serial is already listed or
        /// when the document has no Finance element, and true after saving.
        /// </summary>
        public bool WriteXML_OfflineASignTSE(string adminPin, string startdate, string enddate, string serialnumber, string id_BSI, string publikKey, string cert, string algorithm, bool time)
        {
            Environment.Mailslot.Information("WriteXML_OfflineASignTSE");
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (!File.Exists(filename))
            {
                Environment.Mailslot.Information("eposdtrl.xml Datei Existiert nicht: " + filename);
                lorvoRa.bradelor.EventLog.Error("eposdtrl.xml Datei Existiert nicht: " + filename);
                return false;
            }
            // ReadXML_CheckSierial accepts a match on the first 25 characters or on the whole
            // stored serial.
            if (ReadXML_CheckSierial(serialnumber) == true)
            {
                Environment.Mailslot.Information(LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore()) + " besitzt schon diese Serialnummer");
                lorvoRa.bradelor.EventLog.Information(LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore()) + " besitzt schon diese Serialnummer");
                return false;
            }
            Environment.Mailslot.Information("XmlDocument: " + filename);
            XmlDocument doc = new XmlDocument();
            doc.Load(filename);
            Environment.Mailslot.Information("Load: " + filename);
            // Normal case: the TSE element made by CreateXML_TSE exists, and both new elements
            // become its children. Store holds the store ID, Start_Date, the dash-free serial and
            // ServerAPI "false"; Certificate repeats the serial and holds the PIN, dates, key
            // material, flags and formats.
            XmlNode nodetst = doc.SelectSingleNode("lorvoRa/Finance/TSE");
            if (nodetst != null)
            {
                XmlElement store = doc.CreateElement("Store");
                XmlElement id = doc.CreateElement("ID");
                XmlElement start_datetst = doc.CreateElement("Start_Date");
                XmlElement seriennummer = doc.CreateElement("Seriennummer");
                XmlElement serverAPI = doc.CreateElement("ServerAPI");
                id.AppendChild(doc.CreateTextNode(StoreId));
                store.AppendChild(id);
                start_datetst.AppendChild(doc.CreateTextNode(startdate));
                store.AppendChild(start_datetst);
                seriennummer.AppendChild(doc.CreateTextNode(serialnumber.Replace("-", "")));
                store.AppendChild(seriennummer);
                serverAPI.AppendChild(doc.CreateTextNode("false"));
                store.AppendChild(serverAPI);
                nodetst.AppendChild(store);
                XmlElement cert_node = doc.CreateElement("Certificate");
                XmlElement seriennummer2 = doc.CreateElement("Seriennummer");
                XmlElement PW = doc.CreateElement("PW");
                XmlElement start_datetst2 = doc.CreateElement("Start_Date");
                XmlElement end_datetst = doc.CreateElement("End_Date");
                XmlElement publicKeytst = doc.CreateElement("PublicKey");
                XmlElement certtst = doc.CreateElement("Cert");
                XmlElement Aktiv = doc.CreateElement("Aktiv");
                XmlElement Type = doc.CreateElement("Typ");
                XmlElement BSI = doc.CreateElement("BSI");
                XmlElement signaturAlg = doc.CreateElement("SignaturAlg");
                XmlElement timeFormat = doc.CreateElement("TimeFormat");
                seriennummer2.AppendChild(doc.CreateTextNode(serialnumber.Replace("-", "")));
                cert_node.AppendChild(seriennummer2);
                // PW holds the admin PIN as Base64 of its ASCII bytes, so "1234" becomes
                // "MTIzNA==". Characters outside ASCII turn into '?' before encoding.
                PW.AppendChild(doc.CreateTextNode(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(adminPin))));
                cert_node.AppendChild(PW);
                start_datetst2.AppendChild(doc.CreateTextNode(startdate));
                cert_node.AppendChild(start_datetst2);
                end_datetst.AppendChild(doc.CreateTextNode(enddate));
                cert_node.AppendChild(end_datetst);
                publicKeytst.AppendChild(doc.CreateTextNode(publikKey));
                cert_node.AppendChild(publicKeytst);
                certtst.AppendChild(doc.CreateTextNode(cert));
                cert_node.AppendChild(certtst);
                // New entries start active. WriteXML_Aktiv changes the flag later, and
                // ReadXML_Aktiv reads it back in lower case.
                Aktiv.AppendChild(doc.CreateTextNode("true"));
                cert_node.AppendChild(Aktiv);
                Type.AppendChild(doc.CreateTextNode("Stick"));
                cert_node.AppendChild(Type);
                BSI.AppendChild(doc.CreateTextNode(id_BSI));
                cert_node.AppendChild(BSI);
                signaturAlg.AppendChild(doc.CreateTextNode(algorithm));
                cert_node.AppendChild(signaturAlg);
                // time true writes "UnixTime", which GetTSELogTimeFormatBySerialNumber reads back.
                // false writes an empty TimeFormat, so this writer produces the element in both
                // cases.
                if (time == true)
                {
                    timeFormat.AppendChild(doc.CreateTextNode("UnixTime"));
                    cert_node.AppendChild(timeFormat);
                }
                else
                {
                    timeFormat.AppendChild(doc.CreateTextNode(""));
                    cert_node.AppendChild(timeFormat);
                }
                nodetst.AppendChild(cert_node);
            }
            else
            {
                // Fallback when TSE is missing but Finance exists: a new TSE element is built with
                // the same children, except that ServerAPI starts empty here instead of "false".
                nodetst = doc.SelectSingleNode("lorvoRa/Finance");
                if (nodetst != null)
                {
                    XmlElement tse = doc.CreateElement("TSE");
                    XmlElement store = doc.CreateElement("Store");
                    XmlElement id = doc.CreateElement("ID");
                    XmlElement start_datetst = doc.CreateElement("Start_Date");
                    XmlElement seriennummer = doc.CreateElement("Seriennummer");
                    XmlElement serverAPI = doc.CreateElement("ServerAPI");
                    id.AppendChild(doc.CreateTextNode(StoreId));
                    store.AppendChild(id);
                    start_datetst.AppendChild(doc.CreateTextNode(startdate));
                    store.AppendChild(start_datetst);
                    seriennummer.AppendChild(doc.CreateTextNode(serialnumber.Replace("-", "")));
                    store.AppendChild(seriennummer);
                    serverAPI.AppendChild(doc.CreateTextNode(""));
                    store.AppendChild(serverAPI);
                    tse.AppendChild(store);
                    XmlElement cert_node = doc.CreateElement("Certificate");
                    XmlElement seriennummer2 = doc.CreateElement("Seriennummer");
                    XmlElement PW = doc.CreateElement("PW");
                    XmlElement start_datetst2 = doc.CreateElement("Start_Date");
                    XmlElement end_datetst = doc.CreateElement("End_Date");
                    XmlElement publicKeytst = doc.CreateElement("PublicKey");
                    XmlElement certtst = doc.CreateElement("Cert");
                    XmlElement Aktiv = doc.CreateElement("Aktiv");
                    XmlElement Type = doc.CreateElement("Typ");
                    XmlElement BSI = doc.CreateElement("BSI");
                    XmlElement signaturAlg = doc.CreateElement("SignaturAlg");
                    XmlElement timeFormat = doc.CreateElement("TimeFormat");
                    seriennummer2.AppendChild(doc.CreateTextNode(serialnumber.Replace("-", "")));
                    cert_node.AppendChild(seriennummer2);
                    PW.AppendChild(doc.CreateTextNode(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(adminPin))));
                    cert_node.AppendChild(PW);
                    start_datetst2.AppendChild(doc.CreateTextNode(startdate));
                    cert_node.AppendChild(start_datetst2);
                    end_datetst.AppendChild(doc.CreateTextNode(enddate));
                    cert_node.AppendChild(end_datetst);
                    publicKeytst.AppendChild(doc.CreateTextNode(publikKey));
                    cert_node.AppendChild(publicKeytst);
                    certtst.AppendChild(doc.CreateTextNode(cert));
                    cert_node.AppendChild(certtst);
                    Aktiv.AppendChild(doc.CreateTextNode("true"));
                    cert_node.AppendChild(Aktiv);
                    Type.AppendChild(doc.CreateTextNode("Stick"));
                    cert_node.AppendChild(Type);
                    BSI.AppendChild(doc.CreateTextNode(id_BSI));
                    cert_node.AppendChild(BSI);
                    signaturAlg.AppendChild(doc.CreateTextNode(algorithm));
                    cert_node.AppendChild(signaturAlg);
                    if (time == true)
                    {
                        timeFormat.AppendChild(doc.CreateTextNode("UnixTime"));
                        cert_node.AppendChild(timeFormat);
                    }
                    else
                    {
                        timeFormat.AppendChild(doc.CreateTextNode(""));
                        cert_node.AppendChild(timeFormat);
                    }
                    tse.AppendChild(cert_node);
                    nodetst.AppendChild(tse);
                }
                else
                {
                    // With neither TSE nor Finance in the document, nothing is written.
                    Environment.Mailslot.Information("eposdtse.xml Datei Existiert nicht: " + filename);
                    lorvoRa.bradelor.EventLog.Error("eposdtse.xml Datei Existiert nicht: " + filename);
                    return false;
                }
            }

            // Saving replaces the whole file with the in-memory document.
            doc.Save(filename);
            return true;
        }


        /// <summary>
        /// Online variant: adds Store and Certificate elements with Typ "Web", plus TSEId, Proxy,
        /// CloudUser, APIKey, VTSS, CloudType and Lizenz. When the first APIKey in the file already
        /// equals api_key, it updates the existing data through Update_OnlineXML and returns false.
        /// true means a new entry was saved.
        /// </summary>
        public bool WriteXML_OnlineASignTSE(string adminPin, string startdate, string enddate, string serialnumber, string id_BSI, string publikKey, string cert, string algorithm, bool time, string tseID, string connParam, string proxy, string username, string api_key, string vtss, string cloud)
        {
            Environment.Mailslot.Information("WriteXML_OnlineASignTSE");
            Environment.Mailslot.Information("WriteXML_OnlineASignTSE xLizenz " + save_lizenz);
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (!File.Exists(filename))
            {
                Environment.Mailslot.Information("eposdtrl.xml Datei Existiert nicht: " + filename);
                lorvoRa.bradelor.EventLog.Error("eposdtrl.xml Datei Existiert nicht: " + filename);
                return false;
            }
            // ReadXML_APIKey returns the APIKey of the first Certificate that has one, or "" when
            // none exists. An empty api_key therefore counts as known while the file has no online
            // entry.
            if (ReadXML_APIKey().Equals(api_key))
            {
                Environment.Mailslot.Information(LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore()) + " besitzt schon diesen API Key");
                lorvoRa.bradelor.EventLog.Information(LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore()) + " besitzt schon diesen API Key");

                Update_OnlineXML(adminPin, startdate, enddate, serialnumber, id_BSI, publikKey, cert, algorithm, time, tseID, connParam, proxy, username, api_key, vtss, cloud);
                return false; // existiert schon, update durchführen
            }
            Environment.Mailslot.Information("XmlDocument: " + filename);
            XmlDocument doc = new XmlDocument();
            doc.Load(filename);
            Environment.Mailslot.Information("Load: " + filename);
            // A missing serial is stored as an empty string, so the Replace calls below have a
            // string to work on.
            if (serialnumber == null)
            {
                serialnumber = ""; 
            }
            // As in the offline writer, the TSE element is used when present and otherwise created
            // under Finance. In this writer ServerAPI starts empty in both branches.
            XmlNode nodetst = doc.SelectSingleNode("lorvoRa/Finance/TSE");
            if (nodetst != null)
            {   
                XmlElement store = doc.CreateElement("Store");
                XmlElement id = doc.CreateElement("ID");
                XmlElement start_datetst = doc.CreateElement("Start_Date");
                XmlElement seriennummer = doc.CreateElement("Seriennummer");
                XmlElement serverAPI = doc.CreateElement("ServerAPI");
                id.AppendChild(doc.CreateTextNode(StoreId));
                store.AppendChild(id);
                start_datetst.AppendChild(doc.CreateTextNode(startdate));
                store.AppendChild(start_datetst);
                seriennummer.AppendChild(doc.CreateTextNode(serialnumber.Replace("-", "")));
                store.AppendChild(seriennummer);
                serverAPI.AppendChild(doc.CreateTextNode(""));
                store.AppendChild(serverAPI);
                nodetst.AppendChild(store);
                XmlElement cert_node = doc.CreateElement("Certificate");
                XmlElement seriennummer2 = doc.CreateElement("Seriennummer");
                XmlElement PW = doc.CreateElement("PW");
                XmlElement start_datetst2 = doc.CreateElement("Start_Date");
                XmlElement end_datetst = doc.CreateElement("End_Date");
                XmlElement publicKeytst = doc.CreateElement("PublicKey");
                XmlElement certtst = doc.CreateElement("Cert");
                XmlElement Aktiv = doc.CreateElement("Aktiv");
                XmlElement Type = doc.CreateElement("Typ");
                XmlElement BSI = doc.CreateElement("BSI");
                XmlElement signaturAlg = doc.CreateElement("SignaturAlg");
                XmlElement timeFormat = doc.CreateElement("TimeFormat");
                XmlElement tseIdX = doc.CreateElement("TSEId");
                XmlElement proxyX = doc.CreateElement("Proxy");
                XmlElement userX = doc.CreateElement("CloudUser");
                XmlElement apikeyX = doc.CreateElement("APIKey");
                XmlElement vtssX = doc.CreateElement("VTSS");
                XmlElement cloudTypeX = doc.CreateElement("CloudType");
                XmlElement LizenzX = doc.CreateElement("Lizenz");
                seriennummer2.AppendChild(doc.CreateTextNode(serialnumber.Replace("-", "")));
                cert_node.AppendChild(seriennummer2);
                PW.AppendChild(doc.CreateTextNode(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(adminPin))));
                cert_node.AppendChild(PW);
                start_datetst2.AppendChild(doc.CreateTextNode(startdate));
                cert_node.AppendChild(start_datetst2);
                end_datetst.AppendChild(doc.CreateTextNode(enddate));
                cert_node.AppendChild(end_datetst);
                publicKeytst.AppendChild(doc.CreateTextNode(publikKey));
                cert_node.AppendChild(publicKeytst);
                certtst.AppendChild(doc.CreateTextNode(cert));
                cert_node.AppendChild(certtst);
                Aktiv.AppendChild(doc.CreateTextNode("true"));
                cert_node.AppendChild(Aktiv);
                Type.AppendChild(doc.CreateTextNode("Web"));
                cert_node.AppendChild(Type);
                BSI.AppendChild(doc.CreateTextNode(id_BSI));
                cert_node.AppendChild(BSI);
                signaturAlg.AppendChild(doc.CreateTextNode(algorithm));
                cert_node.AppendChild(signaturAlg);
                if (time == true)
                {
                    timeFormat.AppendChild(doc.CreateTextNode("UnixTime"));
                    cert_node.AppendChild(timeFormat);
                }
                else
                {
                    timeFormat.AppendChild(doc.CreateTextNode(""));
                    cert_node.AppendChild(timeFormat);
                }
                tseIdX.AppendChild(doc.CreateTextNode(tseID));
                cert_node.AppendChild(tseIdX);
                proxyX.AppendChild(doc.CreateTextNode(proxy));
                cert_node.AppendChild(proxyX);
                userX.AppendChild(doc.CreateTextNode(username));
                cert_node.AppendChild(userX);
                apikeyX.AppendChild(doc.CreateTextNode(api_key));
                cert_node.AppendChild(apikeyX);
                vtssX.AppendChild(doc.CreateTextNode(vtss));
                cert_node.AppendChild(vtssX);
                cloudTypeX.AppendChild(doc.CreateTextNode(cloud));
                cert_node.AppendChild(cloudTypeX);
                // Lizenz comes from the static save_lizenz, not from an argument.
                LizenzX.AppendChild(doc.CreateTextNode(save_lizenz));
                cert_node.AppendChild(LizenzX);
                nodetst.AppendChild(cert_node);
            }
            else
            {
                nodetst = doc.SelectSingleNode("lorvoRa/Finance");
                if (nodetst != null)
                {
                    XmlElement tse = doc.CreateElement("TSE");
                    XmlElement store = doc.CreateElement("Store");
                    XmlElement id = doc.CreateElement("ID");
                    XmlElement start_datetst = doc.CreateElement("Start_Date");
                    XmlElement seriennummer = doc.CreateElement("Seriennummer");
                    XmlElement serverAPI = doc.CreateElement("ServerAPI");
                    id.AppendChild(doc.CreateTextNode(StoreId));
                    store.AppendChild(id);
                    start_datetst.AppendChild(doc.CreateTextNode(startdate));
                    store.AppendChild(start_datetst);
                    seriennummer.AppendChild(doc.CreateTextNode(serialnumber.Replace("-", "")));
                    store.AppendChild(seriennummer);
                    serverAPI.AppendChild(doc.CreateTextNode(""));
                    store.AppendChild(serverAPI);
                    tse.AppendChild(store);
                    XmlElement cert_node = doc.CreateElement("Certificate");
                    XmlElement seriennummer2 = doc.CreateElement("Seriennummer");
                    XmlElement PW = doc.CreateElement("PW");
                    XmlElement start_datetst2 = doc.CreateElement("Start_Date");
                    XmlElement end_datetst = doc.CreateElement("End_Date");
                    XmlElement publicKeytst = doc.CreateElement("PublicKey");
                    XmlElement certtst = doc.CreateElement("Cert");
                    XmlElement Aktiv = doc.CreateElement("Aktiv");
                    XmlElement Type = doc.CreateElement("Typ");
                    XmlElement BSI = doc.CreateElement("BSI");
                    XmlElement signaturAlg = doc.CreateElement("SignaturAlg");
                    XmlElement timeFormat = doc.CreateElement("TimeFormat");
                    XmlElement tseIdX = doc.CreateElement("TSEId");
                    XmlElement proxyX = doc.CreateElement("Proxy");
                    XmlElement userX = doc.CreateElement("CloudUser");
                    XmlElement apikeyX = doc.CreateElement("APIKey");
                    XmlElement vtssX = doc.CreateElement("VTSS");
                    XmlElement cloudTypeX = doc.CreateElement("CloudType");
                    XmlElement LizenzX = doc.CreateElement("Lizenz");
                    seriennummer2.AppendChild(doc.CreateTextNode(serialnumber.Replace("-", "")));
                    cert_node.AppendChild(seriennummer2);
                    PW.AppendChild(doc.CreateTextNode(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(adminPin))));
                    cert_node.AppendChild(PW);
                    start_datetst2.AppendChild(doc.CreateTextNode(startdate));
                    cert_node.AppendChild(start_datetst2);
                    end_datetst.AppendChild(doc.CreateTextNode(enddate));
                    cert_node.AppendChild(end_datetst);
                    publicKeytst.AppendChild(doc.CreateTextNode(publikKey));
                    cert_node.AppendChild(publicKeytst);
                    certtst.AppendChild(doc.CreateTextNode(cert));
                    cert_node.AppendChild(certtst);
                    Aktiv.AppendChild(doc.CreateTextNode("true"));
                    cert_node.AppendChild(Aktiv);
                    Type.AppendChild(doc.CreateTextNode("Web"));
                    cert_node.AppendChild(Type);
                    BSI.AppendChild(doc.CreateTextNode(id_BSI));
                    cert_node.AppendChild(BSI);
                    signaturAlg.AppendChild(doc.CreateTextNode(algorithm));
                    cert_node.AppendChild(signaturAlg);
                    if (time == true)
                    {
                        timeFormat.AppendChild(doc.CreateTextNode("UnixTime"));
                        cert_node.AppendChild(timeFormat);
                    }
                    else
                    {
                        timeFormat.AppendChild(doc.CreateTextNode(""));
                        cert_node.AppendChild(timeFormat);
                    }
                    tseIdX.AppendChild(doc.CreateTextNode(tseID));
                    cert_node.AppendChild(tseIdX);
                    proxyX.AppendChild(doc.CreateTextNode(proxy));
                    cert_node.AppendChild(proxyX);
                    userX.AppendChild(doc.CreateTextNode(username));
                    cert_node.AppendChild(userX);
                    apikeyX.AppendChild(doc.CreateTextNode(api_key));
                    cert_node.AppendChild(apikeyX);
                    vtssX.AppendChild(doc.CreateTextNode(vtss));
                    cert_node.AppendChild(vtssX);
                    cloudTypeX.AppendChild(doc.CreateTextNode(cloud));
                    cert_node.AppendChild(cloudTypeX);
                    LizenzX.AppendChild(doc.CreateTextNode(save_lizenz));
                    cert_node.AppendChild(LizenzX);
                    tse.AppendChild(cert_node);
                    nodetst.AppendChild(tse);
                }
                else
                {
                    Environment.Mailslot.Information("eposdtse.xml Datei Existiert nicht: " + filename);
                    lorvoRa.bradelor.EventLog.Error("eposdtse.xml Datei Existiert nicht: " + filename);
                    return false;
                }
            }
            doc.Save(filename);
            return true;
        }

        /// <summary>
        /// Overwrites the children of every Certificate whose APIKey equals api_key. Only elements
        /// that already exist are changed, except Lizenz, which is added when missing. The file is
        /// loaded without an existence check, so a missing file makes doc.Load throw to the caller.
        /// </summary>
        public void Update_OnlineXML(string adminPin, string startdate, string enddate, string serialnumber, string id_BSI, string publikKey, string cert, string algorithm, bool time, string tseID, string connParam, string proxy, string username, string api_key, string vtss, string cloud)
        {
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            Environment.Mailslot.Information("Update_OnlineXML XmlDocument: " + filename);
            XmlDocument doc = new XmlDocument();
            doc.Load(filename);
            // A null serial becomes "". The serial is stored as passed, without the dash removal
            // the writers apply.
            if (serialnumber == null)
            {
                serialnumber = "";
            }

            XPathNavigator nav = doc.CreateNavigator();
            XPathExpression expr = null;

            //Get Certificate
            expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
            if (expr != null)
            {
                // Iterates every Certificate, so several entries sharing one key are all updated
                // the same way.
                XPathNodeIterator iterator = nav.Select(expr);
                while (iterator.MoveNext() == true)
                {
                    XPathNavigator iteratorNav = iterator.Current;
                    XPathNavigator navcheck = iteratorNav.SelectSingleNode("APIKey");
                    if (navcheck != null)
                    {
                        if (navcheck.Value.Equals(api_key) == true)
                        {
                            // Get the text value
                            XPathNavigator navseriennummer2 = iteratorNav.SelectSingleNode("Seriennummer");
                            if (navseriennummer2 != null)
                            {
                                navseriennummer2.SetValue(serialnumber);
                            }
                            XPathNavigator navPW = iteratorNav.SelectSingleNode("PW");
                            if (navPW != null)
                            {
                                navPW.SetValue(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(adminPin)));
                            }
                            XPathNavigator navstart_datetst2 = iteratorNav.SelectSingleNode("Start_Date");
                            if (navstart_datetst2 != null)
                            {
                                navstart_datetst2.SetValue(startdate);
                            }
                            XPathNavigator navend_datetst = iteratorNav.SelectSingleNode("End_Date");
                            if (navend_datetst != null)
                            {
                                navend_datetst.SetValue(enddate);
                            }
                            XPathNavigator navpublicKeytst = iteratorNav.SelectSingleNode("PublicKey");
                            if (navpublicKeytst != null)
                            {
                                navpublicKeytst.SetValue(publikKey);
                            }
                            XPathNavigator navcerttst = iteratorNav.SelectSingleNode("Cert");
                            if (navcerttst != null)
                            {
                                navcerttst.SetValue(cert);
                            }
                            XPathNavigator navAktiv = iteratorNav.SelectSingleNode("Aktiv");
                            if (navAktiv != null)
                            {
                                navAktiv.SetValue("true");
                            }
                            XPathNavigator navType = iteratorNav.SelectSingleNode("Typ");
                            if (navType != null)
                            {
                                navType.SetValue("Web");
                            }
                            XPathNavigator navBSI = iteratorNav.SelectSingleNode("BSI");
                            if (navBSI != null)
                            {
                                navBSI.SetValue(id_BSI);
                            }
                            XPathNavigator navsignaturAlg = iteratorNav.SelectSingleNode("SignaturAlg");
                            if (navsignaturAlg != null)
                            {
                                navsignaturAlg.SetValue(algorithm);
                            }
                            XPathNavigator navtimeFormat = iteratorNav.SelectSingleNode("TimeFormat");
                            if (navtimeFormat != null)
                            {
                                if (time == true)
                                {
                                    navtimeFormat.SetValue("UnixTime");
                                }
                                else
                                {
                                    navtimeFormat.SetValue("");
                                }
                            }
                            XPathNavigator navtseIdX = iteratorNav.SelectSingleNode("TSEId");
                            if (navtseIdX != null)
                            {
                                navtseIdX.SetValue(tseID);
                            }
                            // The writers in this class do not create ConnectionParameter, so
                            // connParam is stored only where that element already exists.
                            XPathNavigator navproxyX = iteratorNav.SelectSingleNode("ConnectionParameter");
                            if (navproxyX != null)
                            {
                                navproxyX.SetValue(connParam);
                            }
                            XPathNavigator navproxy = iteratorNav.SelectSingleNode("Proxy");
                            if (navproxy != null)
                            {
                                navproxy.SetValue(proxy);
                            }
                            XPathNavigator navuserX = iteratorNav.SelectSingleNode("CloudUser");
                            if (navuserX != null)
                            {
                                navuserX.SetValue(username);
                            }
                            XPathNavigator navapikeyX = iteratorNav.SelectSingleNode("APIKey");
                            if (navapikeyX != null)
                            {
                                navapikeyX.SetValue(api_key);
                            }
                            XPathNavigator navvtssX = iteratorNav.SelectSingleNode("VTSS");
                            if (navvtssX != null)
                            {
                                navvtssX.SetValue(vtss);
                            }
                            XPathNavigator navcloudTypeX = iteratorNav.SelectSingleNode("CloudType");
                            if (navcloudTypeX != null)
                            {
                                navcloudTypeX.SetValue(cloud);
                            }
                            XPathNavigator navcloudLizenzX = iteratorNav.SelectSingleNode("Lizenz");
                            if (navcloudLizenzX != null)
                            {
                                navcloudLizenzX.SetValue(save_lizenz);
                            } else {
                                // Uses the Certificate's own prefix and namespace so that the
                                // added element matches its siblings, with save_lizenz as its
                                // text.
                                iteratorNav.AppendChildElement(iteratorNav.Prefix, "Lizenz", iteratorNav.LookupNamespace(iteratorNav.Prefix), save_lizenz);
                            }
                        }
                    }
                }
                // The file is saved even when no entry matched.
                doc.Save(filename);
            }
        }


        /// <summary>
        /// Sets the Aktiv flag of the first Certificate whose serial starts with the given
        /// 25-character serial. bool.ToString writes "True" or "False", which is why readers
        /// lower-case the value. Stored serials under 25 characters are skipped, an argument of any
        /// other length cannot match, and the file is saved even without a match.
        /// </summary>
        public void WriteXML_Aktiv(string serial, bool aktiv)
        {
            Environment.Mailslot.Information("WriteXML_Aktiv");
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            // Compares only the first 25 characters. A stored serial of 28
                            // characters matches when serial equals its first 25.
                            string tmp = seriennummerCheck.Value.Substring(0, 25);
                            Environment.Mailslot.Information("WriteXML_Aktiv - Seriennummer: " + tmp);
                            if (tmp.Equals(serial))
                            {
                                XPathNavigator navAktiv = element.SelectSingleNode("Aktiv");
                                if (navAktiv != null)
                                {
                                    Environment.Mailslot.Information("WriteXML_Aktiv - Aktiv: " + aktiv.ToString());
                                    navAktiv.SetValue(aktiv.ToString());
                                    // Stops at the first match that has an Aktiv child. A matching
                                    // entry without one does not end the search.
                                    break;
                                }
                            }
                        }
                    }
                }
                doc.Save(filename);
            }
            else
            {
                Environment.Mailslot.Information("eposdtse.xml Datei Existiert nicht: " + filename);
                lorvoRa.bradelor.EventLog.Error("eposdtse.xml Datei Existiert nicht: " + filename);
            }

        }

        /// <summary>
        /// Replaces PW of the first Certificate matching the 25-character serial with the Base64 of
        /// the new PIN's ASCII bytes, the same encoding the writers use. Nothing is returned, and a
        /// missing file is only logged.
        /// </summary>
        public void WriteXML_PIN(string serial, string pin)
        {
            Environment.Mailslot.Information("WriteXML_PIN");
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        if (seriennummerCheck.Value.Length > 24 && (seriennummerCheck.Value.Substring(0, 25)).Equals(serial))
                        {
                            XPathNavigator navPW = element.SelectSingleNode("PW");
                            if (navPW != null)
                            {
                                navPW.SetValue(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(pin)));
                                break;
                            }
                        }
                    }
                }
                doc.Save(filename);
            }
            else
            {
                Environment.Mailslot.Information("eposdtse.xml Datei Existiert nicht: " + filename);
                lorvoRa.bradelor.EventLog.Error("eposdtse.xml Datei Existiert nicht: " + filename);
            }
        }

        /// <summary>
        /// Adds client as a new ID under lorvoRa/Finance/TSE/Clients unless the same text is
        /// already listed. Returns false only when the file is missing, and otherwise true after
        /// saving, including for a duplicate.
        /// </summary>
        public bool WriteXML_Clients(string client)
        {
            Environment.Mailslot.Information("WriteXML_Clients");
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            bool XMLCheck = false;
            if (!File.Exists(filename))
            {
                Environment.Mailslot.Information("eposdtse.xml Datei Existiert nicht: " + filename);
                lorvoRa.bradelor.EventLog.Error("eposdtse.xml Datei Existiert nicht: " + filename);
                return false;
            }
            else
            {
                // XML laden
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                Environment.Mailslot.Information("Load: " + filename);
                XmlElement root = doc.DocumentElement;
                string xpath = "/lorvoRa/Finance/TSE/Clients/ID";
                foreach (XmlNode node in root.SelectNodes(xpath))
                {
                    // Exact, case-sensitive comparison with the text of each listed ID.
                    if (client.Equals(node.InnerText))
                    {
                        XMLCheck = true;
                        break;
                    }
                }
                if (XMLCheck == false)
                {
                    Environment.Mailslot.Information("WriteXML_Clients New Clients");
                    XmlNode nodetst = doc.SelectSingleNode("lorvoRa/Finance/TSE/Clients");
                    XmlElement ClientChild = doc.CreateElement("ID");
                    ClientChild.AppendChild(doc.CreateTextNode(client));
                    nodetst.AppendChild(ClientChild);
                }

                doc.Save(filename);
                return true;
            }
        }

        /// <summary>
        /// Returns true only when a Certificate matched the 25-character serial and had a
        /// ConnectionParameter child to update. Once the file exists it is saved in either case.
        /// </summary>
        public bool WriteXML_UpdateConnParam(string serial, string connparam)
        {
            Environment.Mailslot.Information("WriteXML_UpdateConnParam");
            bool ret = false;
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            string tmp = seriennummerCheck.Value.Substring(0, 25);
                            if (tmp.Equals(serial))
                            {
                                XPathNavigator navAktiv = element.SelectSingleNode("ConnectionParameter");
                                if (navAktiv != null)
                                {
                                    navAktiv.SetValue(connparam);
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                doc.Save(filename);
            }
            else
            {
                Environment.Mailslot.Information("eposdtse.xml Datei Existiert nicht: " + filename);
                lorvoRa.bradelor.EventLog.Error("eposdtse.xml Datei Existiert nicht: " + filename);
                return false;
            }

            return ret;
        }

        /// <summary>
        /// Same pattern for the User child: the result is true only when that element was found and
        /// replaced.
        /// </summary>
        public bool WriteXML_UpdateCloudUser(string serial, string user)
        {
            Environment.Mailslot.Information("WriteXML_UpdateCloudUser");
            bool ret = false;
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            string tmp = seriennummerCheck.Value.Substring(0, 25);
                            if (tmp.Equals(serial))
                            {
                                XPathNavigator navAktiv = element.SelectSingleNode("User");
                                if (navAktiv != null)
                                {
                                    navAktiv.SetValue(user);
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                doc.Save(filename);
            }
            else
            {
                Environment.Mailslot.Information("eposdtse.xml Datei Existiert nicht: " + filename);
                lorvoRa.bradelor.EventLog.Error("eposdtse.xml Datei Existiert nicht: " + filename);
                return false;
            }
            return ret;
        }

        /// <summary>
        /// Sets ServerAPI to "True" or "False" in the first Store element whose serial starts with
        /// the 25-character serial. ReadXML_ServerAPI accepts both this form and the "true" used
        /// elsewhere. Returns true whenever the file exists, whether or not an entry matched.
        /// </summary>
        public bool WriteXML_ServerAPI(bool status, string serial)
        {
            Environment.Mailslot.Information("WriteXML_ServerAPI");
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Store/.");
                // This walks Store elements, not Certificate elements, because ServerAPI is kept
                // only under Store.
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            string tmp = seriennummerCheck.Value.Substring(0, 25);
                            if (tmp.Equals(serial))
                            {
                                XPathNavigator navAktiv = element.SelectSingleNode("ServerAPI");
                                if (navAktiv != null)
                                {
                                    navAktiv.SetValue(status.ToString());
                                    break;
                                }
                            }
                        }
                    }
                }
                doc.Save(filename);
            }
            else
            {
                Environment.Mailslot.Information("eposdtse.xml Datei Existiert nicht: " + filename);
                lorvoRa.bradelor.EventLog.Error("eposdtse.xml Datei Existiert nicht: " + filename);
                return false;
            }
            Environment.Mailslot.Information("WriteXML_ServerAPI OK");
            return true;
        }

        /// <summary>
        /// Replaces APIKey of the first Certificate matching the 25-character serial. The result is
        /// true only when that element existed. A later WriteXML_OnlineASignTSE compares against
        /// the first APIKey in the file, so the change affects that comparison when this entry
        /// comes first.
        /// </summary>
        public bool WriteXML_UpdateAPIKey(string serial, string apikey)
        {
            Environment.Mailslot.Information("WriteXML_UpdateAPIKey");
            bool ret = false;
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            string tmp = seriennummerCheck.Value.Substring(0, 25);
                            if (tmp.Equals(serial))
                            {
                                XPathNavigator navAktiv = element.SelectSingleNode("APIKey");
                                if (navAktiv != null)
                                {
                                    navAktiv.SetValue(apikey);
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                doc.Save(filename);
            }
            else
            {
                Environment.Mailslot.Information("eposdtse.xml Datei Existiert nicht: " + filename);
                lorvoRa.bradelor.EventLog.Error("eposdtse.xml Datei Existiert nicht: " + filename);
                return false;
            }
            return ret;
        }

        /// <summary>
        /// Counts Certificate entries that have a Seriennummer child, whatever its length.
        /// ReadXML_SerienNumber keeps only serials of 25 or more characters, so the two can differ:
        /// with entries of 28, 25 and 10 characters this method returns 3 while that array holds 2.
        /// A missing file gives 0.
        /// </summary>
        public int GetNumberOfTSEs()
        {
            Environment.Mailslot.Information("GetNumberOfTSEs");
            int i = 0;
            List<string> sertmp = new List<string>();
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            Environment.Mailslot.Information("ReadXML_OfflineASignTSE: " + filename);
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        sertmp.Add(seriennummerCheck.Value);
                        i++;
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// Returns the serial at index from the full-length list produced by
        /// ReadXML_SerienNumber(1). An index past the end leaves serial empty. The return code
        /// stays -1 in both cases, so callers have to check serial itself.
        /// </summary>
        public Int32 GetTSESerialNumberByIndex(uint index, out string serial)
        {
            Environment.Mailslot.Information("GetTSESerialNumberByIndex");
            Int32 res = -1;
            serial = ""; 
            string[] sertmp = ReadXML_SerienNumber(1);
            if (index < sertmp.Length)
            {
                string serialtmp = sertmp[index];
                Environment.Mailslot.Information("GetTSESerialNumberByIndex sertmp: " + serialtmp);
                serial = serialtmp; 
            }

            return res; 
        }

        /// <summary>
        /// Looks up TimeFormat by an exact match on the whole stored serial, unlike the readers
        /// that also accept a 25-character prefix. The result is "UnixTime" or "" as the writers
        /// store it, and "" when nothing matches.
        /// </summary>
        public string GetTSELogTimeFormatBySerialNumber(string serial)
        {
            Environment.Mailslot.Information("GetTSELogTimeFormatBySerialNumber");
            string logtime = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        if (seriennummerCheck.Value.Equals(serial))
                        {
                            XPathNavigator logtimeCheck = element.SelectSingleNode("TimeFormat");
                            if (logtimeCheck != null)
                            {
                                logtime = logtimeCheck.Value;
                                break; 
                            }
                        }
                    }
                }
            }
            return logtime; 
        }

        /// <summary>
        /// Lists the serials of entries whose Seriennummer has at least 25 characters, in document
        /// order. id 0 gives the first 25 characters of each serial, id 1 the full text, and any
        /// other id an empty array. For a stored 28-character serial, id 0 yields its first 25
        /// characters and id 1 all 28.
        /// </summary>
        public string[] ReadXML_SerienNumber(int id = 0)
        {
            List<string> sertmp = new List<string>();
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            Environment.Mailslot.Information("ReadXML_OfflineASignTSE: " + filename);
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig 25-Stellen anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (id == 0)
                            {
                                sertmp.Add(seriennummerCheck.Value.Substring(0,25));
                            }
                            else if (id == 1)
                            {
                                sertmp.Add(seriennummerCheck.Value);
                            }
                        }
                    }
                }
            }
            return sertmp.ToArray();
        }

        /// <summary>
        /// Walks the Store elements and keeps the serial of the last one with at least 25
        /// characters, cut to 25. Returns "" when no Store qualifies.
        /// </summary>
        public string ReadXML_AktivSerial()
        {
            string lastSerialtmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            Environment.Mailslot.Information("ReadXML_OfflineASignTSE: " + filename);
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Store/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            lastSerialtmp = seriennummerCheck.Value.Substring(0,25);
                        }
                    }
                }
            }
            return lastSerialtmp;
        }

        /// <summary>
        /// True when some Certificate serial of 25 or more characters either has first 25
        /// characters equal to serial or equals it whole. A 25-character argument matches a longer
        /// stored serial by prefix, a longer argument needs an exact match, and stored serials
        /// under 25 characters are not considered.
        /// </summary>
        public bool ReadXML_CheckSierial(string serial)
        {
            Environment.Mailslot.Information("ReadXML_CheckSierial");
            bool ret = false;
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig 25-Stellen anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                ret = true;
                                break;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the Cert text of the first Certificate matching under ReadXML_CheckSierial's
        /// prefix-or-whole rule, or "" when none matches.
        /// </summary>
        public string ReadXML_Certificate(string serial)
        {

            Environment.Mailslot.Information("ReadXML_Certificate");
            string certtmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                XPathNavigator navcert = element.SelectSingleNode("Cert");
                                if (navcert != null)
                                {
                                    certtmp = navcert.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
    
            return certtmp;
        }

        /// <summary>
        /// Byte-array variant. BitConverter.ToString turns the serial bytes into uppercase hex
        /// pairs joined by dashes, e.g. {0x0A, 0xFF} becomes "0A-FF", and that text is matched like
        /// a string serial.
        /// </summary>
        public Int32 ReadXML_Certificate(byte[] serial, uint serial_len, out byte[] i_cert, out uint cert_len)
        {

            Environment.Mailslot.Information("ReadXML_Certificate 2");
            i_cert = null;
            cert_len = 0;
            Int32 res = -1;
            string certtmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(BitConverter.ToString(serial)) || seriennummerCheck.Value.Equals(BitConverter.ToString(serial)))
                            {
                                XPathNavigator navcert = element.SelectSingleNode("Cert");
                                if (navcert != null)
                                {
                                    certtmp = navcert.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // A found certificate is copied to unmanaged memory as ANSI text and handed to
            // TSEAsignDLL.CharStarStarToByteArray with its character count as the length. res
            // becomes 0 only when that produces a non-empty array. When nothing matched, i_cert
            // stays null and cert_len stays 0.
            if (!certtmp.Equals(""))
            {
                cert_len = (uint)certtmp.Length;
                IntPtr cert = IntPtr.Zero;
                cert = Marshal.StringToHGlobalAnsi(certtmp);
                i_cert = TSEAsignDLL.CharStarStarToByteArray(ref cert, cert_len);
                if (i_cert.Length != 0)
                {
                    res = 0;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the PublicKey text for a string serial under the prefix-or-whole rule, or ""
        /// when none matches.
        /// </summary>
        public string ReadXML_PublicKey(string serial)
        {
            Environment.Mailslot.Information("ReadXML_PublicKey");
            string pubkeytmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                XPathNavigator navpubkey = element.SelectSingleNode("PublicKey");
                                if (navpubkey != null)
                                {
                                    pubkeytmp = navpubkey.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return pubkeytmp;
        }

        /// <summary>
        /// Matches the serial bytes in BitConverter.ToString form and returns the key as bytes
        /// through the same unmanaged copy as the certificate reader. res is 0 only for a non-empty
        /// result.
        /// </summary>
        public Int32 ReadXML_PublicKey(byte[] serial, uint serial_len, out byte[] pubkey, out uint pubkey_len)
        {
            Environment.Mailslot.Information("ReadXML_PublicKey");
            Int32 res = -1;
            pubkey = null;
            pubkey_len = 0; 
            string pubkeytmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(BitConverter.ToString(serial)) || seriennummerCheck.Value.Equals(BitConverter.ToString(serial)))
                            {
                                XPathNavigator navpubkey = element.SelectSingleNode("PublicKey");
                                if (navpubkey != null)
                                {
                                    pubkeytmp = navpubkey.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (!pubkeytmp.Equals(""))
            {
                pubkey_len = (uint)pubkeytmp.Length;
                IntPtr publickey = IntPtr.Zero;
                publickey = Marshal.StringToHGlobalAnsi(pubkeytmp);
                pubkey = TSEAsignDLL.CharStarStarToByteArray(ref publickey, pubkey_len);
                if (pubkey.Length != 0)
                {
                    res = 0;
                }
            }
            return res;
        }

        /// <summary>
        /// Combines the string matching of the first ReadXML_PublicKey overload with the byte
        /// conversion of the second. res is -1 when no key was found or the conversion produced no
        /// bytes.
        /// </summary>
        public Int32 ReadXML_PublicKey(string serial, out byte[] pubkey, out uint pubkey_len)
        {
            Environment.Mailslot.Information("ReadXML_PublicKey");
            Int32 res = -1;
            pubkey = null;
            pubkey_len = 0;
            string pubkeytmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                XPathNavigator navpubkey = element.SelectSingleNode("PublicKey");
                                if (navpubkey != null)
                                {
                                    pubkeytmp = navpubkey.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (!pubkeytmp.Equals(""))
            {
                pubkey_len = (uint)pubkeytmp.Length;
                IntPtr publickey = IntPtr.Zero;
                publickey = Marshal.StringToHGlobalAnsi(pubkeytmp);
                pubkey = TSEAsignDLL.CharStarStarToByteArray(ref publickey, pubkey_len);
                if (pubkey.Length != 0)
                {
                    res = 0;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the BSI text of the first matching Certificate, with three short identifiers
        /// widened to their suffixed forms. Any other value, including the decoded text InitCard
        /// stores, is returned unchanged, and "" means no match.
        /// </summary>
        public string ReadXML_CertificateID(string serial)
        {
            // als String
            Environment.Mailslot.Information("ReadXML_Certificate");
            string certIdtmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                XPathNavigator navcert = element.SelectSingleNode("BSI");
                                if (navcert != null)
                                {
                                    // Alias mappen. Karte muss ungültig sein 
                                    string tmp = navcert.Value;
                                    // Exact comparisons, so only these three literal values are
                                    // replaced; "BSI-K-TR-0477", for instance, becomes
                                    // "BSI-K-TR-0477-2021".
                                    if( tmp == "BSI-K-TR-0412" )
                                    {
                                        tmp = "BSI-K-TR-0412-2020";
                                    }
                                    if (tmp == "BSI-K-TR-0477")
                                    {
                                        tmp = "BSI-K-TR-0477-2021";
                                    }
                                    if (tmp == "BSI-K-TR-0563")
                                    {
                                        tmp = "BSI-K-TR-0563-2023";
                                    }

                                    certIdtmp = tmp;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return certIdtmp;
        }

        /// <summary>
        /// Returns the Aktiv text in lower case, so "True" from WriteXML_Aktiv and "true" from the
        /// writers both read as "true". Returns "" when no entry matches.
        /// </summary>
        public string ReadXML_Aktiv(string serial)
        {
            Environment.Mailslot.Information("ReadXML_Aktiv");
            string aktivtmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                XPathNavigator navcert = element.SelectSingleNode("Aktiv");
                                if (navcert != null)
                                {
                                    aktivtmp = navcert.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return aktivtmp.ToLower();
        }

        /// <summary>
        /// Returns Typ: "Stick" for entries from the offline writer, "Web" for online ones, and ""
        /// when no entry matches.
        /// </summary>
        public string ReadXML_Type(string serial)
        {
            Environment.Mailslot.Information("ReadXML_Type");
            string typetmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                XPathNavigator navcert = element.SelectSingleNode("Typ");
                                if (navcert != null)
                                {
                                    typetmp = navcert.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return typetmp;
        }

        /// <summary>
        /// Returns the signature algorithm text for a string serial under the prefix-or-whole rule.
        /// </summary>
        public string ReadXML_SignaturAlgo(string serial)
        {
            Environment.Mailslot.Information("ReadXML_SignaturAlgo");
            string signtmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                XPathNavigator navcert = element.SelectSingleNode("SignaturAlg");
                                if (navcert != null)
                                {
                                    signtmp = navcert.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return signtmp;
        }

        /// <summary>
        /// Same lookup, keyed by the serial bytes in BitConverter.ToString form.
        /// </summary>
        public string ReadXML_SignaturAlgo(byte[] serial)
        {
            Environment.Mailslot.Information("ReadXML_SignaturAlgo");
            string signtmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(BitConverter.ToString(serial)) || seriennummerCheck.Value.Equals(BitConverter.ToString(serial)))
                            {
                                XPathNavigator navcert = element.SelectSingleNode("SignaturAlg");
                                if (navcert != null)
                                {
                                    signtmp = navcert.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return signtmp;
        }

        /// <summary>
        /// Start_Date comes back as stored, in whatever text format DateTime.ToString produced
        /// under the writing machine's culture. Code that parses it depends on that format.
        /// </summary>
        public string ReadXML_Start_Date(string serial)
        {

            Environment.Mailslot.Information("ReadXML_Start_Date");
            string startdatetmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                XPathNavigator navstartdate = element.SelectSingleNode("Start_Date");
                                if (navstartdate != null)
                                {
                                    startdatetmp = navstartdate.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return startdatetmp;
        }

        /// <summary>
        /// End_Date comes back as stored, written from the expiry DateTime in InitCard, or from the
        /// current time on the online paths.
        /// </summary>
        public string ReadXML_End_Date(string serial)
        {
            Environment.Mailslot.Information("ReadXML_End_Date");
            string endtmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                XPathNavigator navenddate = element.SelectSingleNode("End_Date");
                                if (navenddate != null)
                                {
                                    endtmp = navenddate.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return endtmp;
        }

        /// <summary>
        /// Walks every Certificate and overwrites each output whenever that entry has the element.
        /// With several entries, each value comes from the last entry that carries it, and the
        /// values need not belong to one device. All outputs are "" when the file is missing or
        /// empty.
        /// </summary>
        public void ReadXML_OfflineASignTSE(out string username, out string publicKey, out string startdate, out string extdate, out string serial, out string aktiv, out string type)
        {
            Environment.Mailslot.Information("ReadXML_OfflineASignTSE");
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            username = "";
            publicKey = "";
            startdate = "";
            extdate = "";
            serial = "";
            aktiv = "";
            type = ""; 
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator navSerial = element.SelectSingleNode("Seriennummer");
                    XPathNavigator navStart = element.SelectSingleNode("Start_Date");
                    XPathNavigator navEnd = element.SelectSingleNode("End_Date");
                    XPathNavigator navPublikCert = element.SelectSingleNode("PublicKey");
                    XPathNavigator navAktiv = element.SelectSingleNode("Aktiv");
                    XPathNavigator navType = element.SelectSingleNode("Typ");
                    
                    if (navSerial != null)
                    {
                        serial = navSerial.Value;
                    }
                    if (navStart != null)
                    {
                        startdate = navStart.Value;
                    }
                    if (navEnd != null)
                    {
                        extdate = navEnd.Value;
                    }
                    if (navPublikCert != null)
                    {
                        publicKey = navPublikCert.Value;
                    }
                    if (navAktiv != null)
                    {
                        // Lower-cased as in ReadXML_Aktiv, so "True" and "true" read the same.
                        aktiv = navAktiv.Value.ToLower();
                    }
                    if (navType != null)
                    {
                        type = navType.Value;
                    }
                }
            }
        }

        /// <summary>
        /// The result comes from the last Store element with a ServerAPI child: true for "true" or
        /// "True", false for anything else, including the empty value from the online writer or a
        /// missing file.
        /// </summary>
        public bool ReadXML_ServerAPI()
        {
            Environment.Mailslot.Information("ReadXML_ServerAPI");
            bool ret = false; 
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string testtmp = "";
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Store/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator tmp = element.SelectSingleNode("ServerAPI");
                    if (tmp != null)
                    {
                        testtmp = tmp.Value;
                    }
                }
            }
            if (testtmp.Equals("true") || testtmp.Equals("True"))
            {
                ret = true;
            }
            return ret; 
        }

        public void ReadXML_OnlineASignTSE(out string username, out string publicKey, out string startdate, out string extdate, out string serial, out string aktiv, out string type, out string tseId, out string cloudUser, out string api_key, out string vsst)
        {
            Environment.Mailslot.Information("ReadXML_OnlineASignTSE");

            username = "";
            publicKey = "";
            startdate = "";
            extdate = "";
            serial = "";
            aktiv = "";
            type = "";
            tseId = "";
            cloudUser = "";
            api_key = "";
            vsst = "";

        }

        public void ReadXML_OnlineCryptovision(out string username, out string publicKey, out string startdate, out string extdate, out string serial, out string aktiv, out string type, out string tseId, out string cloudUser, out string api_key, out string vsst)
        {
            Environment.Mailslot.Information("ReadXML_OnlineCryptovision");
            
            username = "";
            publicKey = "";
            startdate = "";
            extdate = "";
            serial = "";
            aktiv = "";
            type = "";
            tseId = "";
            cloudUser = "";
            api_key = "";
            vsst = "";
            
        }

        /// <summary>
        /// Returns the ConnectionParameter text of the first matching Certificate, or "" when there
        /// is no match or no such child.
        /// </summary>
        public string ReadXML_Connection(string serial)
        {

            Environment.Mailslot.Information("ReadXML_Connection");
            string certtmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                XPathNavigator navcert = element.SelectSingleNode("ConnectionParameter");
                                if (navcert != null)
                                {
                                    certtmp = navcert.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return certtmp;
        }

        /// <summary>
        /// Reads the User child, the element WriteXML_UpdateCloudUser updates, and returns "" when
        /// it is absent.
        /// </summary>
        public string ReadXML_CloudUser(string serial)
        {

            Environment.Mailslot.Information("ReadXML_Connection");
            string certtmp = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator seriennummerCheck = element.SelectSingleNode("Seriennummer");
                    if (seriennummerCheck != null)
                    {
                        // bei Karte aus der Konfig nur die 25 Stelle anzeigen
                        if (seriennummerCheck.Value.Length > 24)
                        {
                            if (seriennummerCheck.Value.Substring(0,25).Equals(serial) || seriennummerCheck.Value.Equals(serial))
                            {
                                XPathNavigator navcert = element.SelectSingleNode("User");
                                if (navcert != null)
                                {
                                    certtmp = navcert.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return certtmp;
        }

        /// <summary>
        /// Returns the APIKey of the first Certificate that has one, even when its text is empty,
        /// without regard to serial. Offline entries carry no APIKey and are passed over. Returns
        /// "" when none exists.
        /// </summary>
        public string ReadXML_APIKey()
        {
            Environment.Mailslot.Information("ReadXML_APIKey");
            string API_Key = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator navsA = element.SelectSingleNode("APIKey");
                    if (navsA != null)
                    {
                        API_Key = navsA.Value;
                        break;
                    }
                }
            }
            return API_Key;
        }

        /// <summary>
        /// Returns the APIKey of the first Certificate whose TSEId equals tseId exactly. An entry
        /// with that TSEId but no APIKey does not end the search.
        /// </summary>
        public string ReadXML_APIKey_TSEId(string tseId)
        {
            // als String
            Environment.Mailslot.Information("ReadXML_APIKey_TSEId");
            string API_Key = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator tseIdCheck = element.SelectSingleNode("TSEId");
                    if (tseIdCheck != null)
                    {
                        if (tseIdCheck.Value.Equals(tseId))
                        {
                            XPathNavigator navsa = element.SelectSingleNode("APIKey");
                            if (navsa != null)
                            {
                                API_Key = navsa.Value;
                                break;
                            }
                        }
                    }
                }
            }
            return API_Key;
        }

        /// <summary>
        /// Returns the first VTSS value in document order, independent of serial or TSEId.
        /// </summary>
        public string ReadXML_VTSS()
        {
            // als String
            Environment.Mailslot.Information("ReadXML_APIKey_TSEId");
            string id = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator navsA = element.SelectSingleNode("VTSS");
                    if (navsA != null)
                    {
                        id = navsA.Value;
                        break;
                    }
                }
            }
            return id;

        }

        /// <summary>
        /// Returns the Proxy of the first Certificate whose TSEId matches, or "".
        /// </summary>
        public string ReadXML_Proxy(string tseId)
        {
            // als String
            Environment.Mailslot.Information("ReadXML_APIKey_TSEId");
            string proxy = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator navsA = element.SelectSingleNode("TSEId");
                    if (navsA != null && navsA.Value.Equals(tseId))
                    {
                        XPathNavigator navsB = element.SelectSingleNode("Proxy");
                        if (navsB != null)
                        {
                            proxy = navsB.Value;
                            break;
                        }
                    }
                }
            }
            return proxy;
        }

        /// <summary>
        /// Compares the argument with each CloudType and, on a match, returns that same CloudType,
        /// so the result is either the argument itself or "". It therefore acts as a test of
        /// whether any entry has this cloud type, e.g. "crypto".
        /// </summary>
        public string ReadXML_CloudType(string tseId)
        {
            // als String
            Environment.Mailslot.Information("ReadXML_APIKey_TSEId");
            string proxy = "";
            string dataDir = lorvoRa.bradelor.Environment.GetGlobalDataDirectory();
            string StoreId = lorvoRa.bradelor.Environment.GetDefaultStore().ToString();
            String version = lorvoRa.bradelor.Environment.GetVersion();
            string filename = dataDir + LocalEposTSE(lorvoRa.bradelor.Environment.GetDefaultStore());
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = null;
                //Get Certificate
                expr = nav.Compile("lorvoRa/Finance/TSE/Certificate/.");
                foreach (XPathNavigator element in nav.Select(expr))
                {
                    XPathNavigator navsA = element.SelectSingleNode("CloudType");
                    if (navsA != null && navsA.Value.Equals(tseId))
                    {
                        XPathNavigator navsB = element.SelectSingleNode("CloudType");
                        if (navsB != null)
                        {
                            proxy = navsB.Value;
                            break;
                        }
                    }
                }
            }
            return proxy;
        }

        /// <summary>
        /// Builds the per-store file name with at least three digits: store 7 gives
        /// "eposdtrl.007.xml", and store 1234 gives "eposdtrl.1234.xml". Every XML reader and
        /// writer in the class takes its file name from here.
        /// </summary>
        static string LocalEposTSE(int StoreId)
        {
            return string.Format("eposdtrl.{0:D3}.xml", StoreId);
        }

        /// <summary>
        /// True when some line of asigntseonline.conf equals tseID exactly, so a header line
        /// "[tse_1]" does not equal "tse_1". False when the file is missing.
        /// </summary>
        bool Check_AsignConf(string tseID, string type, string connparam, string timeadmin, string timeadminPin, string api, string vtss)
        {
            bool ret = false;
            if (File.Exists(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf"))
            {
                string[] lines = System.IO.File.ReadAllLines(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf");
                foreach (string line in lines)
                {
                    if (line.Equals(tseID))
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Rewrites the first five lines of an existing asigntseonline.conf as one section:
        /// "[tseID]", tss_type, conn_param, then either the time-admin pair or the API key and VTSS
        /// pair. Lines after the fifth are kept. The file needs at least five lines, or the
        /// assignments throw IndexOutOfRangeException. Returns false without writing when the file
        /// is missing.
        /// </summary>
        public bool Write_AsignConf(string tseID, string type, string connparam, string timeadmin, string timeadminPin, string api, string vtss)
        {
            bool ret = false;
            if (File.Exists(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf"))
            {
                string[] lines = System.IO.File.ReadAllLines(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf");
                lines[0] = "[" + tseID + "]";
                lines[1] = @"tss_type=" + type;
                lines[2] = @"conn_param=" + connparam;
                // With timeadmin "T" and pin "P", the next two lines become time_admin_id=T and
                // time_admin_pwd=P. An empty timeadmin writes atrust_api_key and atrust_vtss_id
                // from api and vtss instead.
                if (!timeadmin.Equals(""))
                {
                    lines[3] = @"time_admin_id=" + timeadmin;
                    lines[4] = @"time_admin_pwd=" + timeadminPin;
                }
                else
                {
                    lines[3] = @"atrust_api_key=" + api;
                    lines[4] = @"atrust_vtss_id=" + vtss;
                }
                System.IO.File.WriteAllLines(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf", lines);

                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Replaces the third line with connparam as given, without adding a "conn_param=" prefix,
        /// so the caller passes the complete line. The file needs at least three lines. Returns
        /// false when the file is missing.
        /// </summary>
        private bool Write_AsignConf_Connparam(string connparam)
        {
            bool ret = false;
            if (File.Exists(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf"))
            {
                string[] lines = System.IO.File.ReadAllLines(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf");

                lines[2] = connparam;

                System.IO.File.WriteAllLines(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf", lines);

                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Rewrites indices 0 to 4 the same way as Write_AsignConf, but only when some line equals
        /// tseID exactly. The positions are fixed and do not follow the matching line, several
        /// matches repeat the same assignments, and the file is written only after a match.
        /// </summary>
        private bool Update_AsignConf(string tseID, string type, string connparam, string timeadmin, string timeadminPin, string api, string vtss)
        {
            bool ret = false;
            if (File.Exists(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf"))
            {
                string[] lines = System.IO.File.ReadAllLines(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf");
                // Assigning into the array while looping over it is allowed for arrays, and the
                // loop goes on over the updated values.
                foreach (string line in lines)
                {
                    if (line.Equals(tseID))
                    {
                        lines[0] = "[" + tseID + "]";
                        lines[1] = @"tss_type=" + type;
                        lines[2] = @"conn_param=" + connparam;

                        if (!timeadmin.Equals(""))
                        {
                            lines[3] = @"time_admin_id=" + timeadmin;
                            lines[4] = @"time_admin_pwd=" + timeadminPin;
                        }
                        else
                        {
                            lines[3] = @"atrust_api_key=" + api;
                            lines[4] = @"atrust_vtss_id=" + vtss;
                        }

                        ret = true;
                    }
                }
                if (ret) System.IO.File.WriteAllLines(lorvoRa.bradelor.Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf", lines);
            }
            return ret;
        }

        /// <summary>
        /// UTF-8 helpers; ConvertToString reverses ConvertToBytes for any string.
        /// </summary>
        private static byte[] ConvertToBytes(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        private static string ConvertToString(byte[] b)
        {
            return Encoding.UTF8.GetString(b);
        }
    }
}
