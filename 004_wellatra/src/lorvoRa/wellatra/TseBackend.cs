/*
 * Presents one facade over a TSE device backend. It covers card initialisation, proxy and cloud
 * settings, PIN unblocking, backup, and reading serial numbers, keys, certificates, signature
 * algorithms and lifecycle state. Calls go either to this instance's own TSEApi object or to the
 * shared iprokv0.TSE.asign object, and most are logged through Environment.Mailslot. An XML store,
 * keyed by device serial number, holds per-device data such as type, active flag, dates, key and
 * certificate. IsCloud, GetTSEType and GetStatusTSE derive their answers from that store. The long
 * TSECardInit overload creates the store before it initialises the card.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Controls;
using iprokv0 = lorvoRa.bradelor;


namespace lorvoRa.wellatra
{
	public class TSE
	{
		/// <summary>
		/// Each TSE instance owns its TSEApi. The ret field keeps the last return code and is
		/// written by TSEInit, TSECardInit and GetOpenTransaction.
		/// </summary>
		private TSEApi tse_api = new TSEApi();
		private int ret = -1;

        /// <summary>
        /// These are static, so all instances share them. TSECardInit passes the time-admin PIN and
        /// PUK pair to InitCard instead of taking them from the caller.
        /// </summary>
        static string TEST_adminPin  = "11111111";
        static string TEST_adminPuk  = "something!";
        static string TEST_timeAdminPin = "22222222";
        static string TEST_timeAdminPuk = "something!";

        static int transaction_counter      = 0;
        static int transaction_number       = 0;

        /// <summary>
        /// This static key is shared across instances. GetPublicKey and GetPublicKeyWND overwrite
        /// it and return it, so the last read wins for every instance.
        /// </summary>
        static string publicKey      = "";
        static byte[] serial         = null;
        static string certificationID= "";
        static DateTime enddate = DateTime.Now;

		#region TSE Modul Init
		public int TSEInit()
		{
			Environment.Mailslot.Information("TSEInit");
			// No library call happens here: ret is set to 0, and the cast to
			// TSEAsignDLL.ErrorCodes only turns it into readable log text.
			this.ret = 0;
			iprokv0.Mailslot.Information("TSE ASignLoad ErrorCode OK: " + (TSEAsignDLL.ErrorCodes)ret);
			return ret;
		}

		#endregion
		#region TSE Card Init
		public int TSECardInit(string adminPin, string adminPuk, int cloud = 0)
		{
			Environment.Mailslot.Information("TSECardInit ");
			string startdate = "";
			string enddate = "";
			string serial = "";
			bool init = false;
			// This overload calls the full overload and discards its start date, end date, serial
			// and init outputs.
			return TSECardInit(adminPin, adminPuk, out startdate, out enddate, out serial, out init, cloud);
		}
		public int TSECardInit(string adminPin, string adminPuk, out string i_datestart, out string i_enddate, out string i_serial, out bool init, int cloud = 0)
		{
			Environment.Mailslot.Information("TSECardInit ");
			Environment.Mailslot.Information("adminPin *** | adminPuk ***");
			CreateXML_TSE();
			i_serial = null;
			i_datestart = null;
			i_enddate = null;
			DateTime enddate = DateTime.Now;
			string serial = "";
			string startdate;
			// The caller's admin PIN and PUK are passed through under the fixed role names "Admin"
			// and "TimeAdmin".
			ret = tse_api.InitCard("Admin", adminPin, adminPuk, "TimeAdmin", TEST_timeAdminPin, TEST_timeAdminPuk, out startdate, out enddate, out serial, out init,cloud);
			if (serial == null) { serial = ""; }
			if (startdate == null) { startdate = ""; }
			// Return code 42 is accepted alongside 0. For any other code, the three string outputs
			// stay null while init keeps whatever InitCard set. The end date is formatted with
			// DateTime.ToString in the current culture.
			if (ret == 0 || ret == 42)
			{
				i_serial = serial;
				i_datestart = startdate;
				i_enddate = enddate.ToString();
			}
			return ret;
		}

		#endregion
		#region TSE Authenticate
		public int TseAuthenticateUser(string userId, string userPin)
		{
			// Returns -1 if the call throws. The state value filled by the call is discarded.
			int authenticationResult = -1;
			short state = -1;
			try
			{
				iprokv0.TSE.asign.authenticateUser(userId, userPin, ref authenticationResult, ref state);
				return authenticationResult;
			}
			catch { return authenticationResult; }
		}
		#endregion
		#region TSE Proxy
		public int TSEProxy(string proxy = "")
		{
			Environment.Mailslot.Information("TSEProxy");
			// An empty proxy is replaced by a fixed internal proxy only when the RandD module flag
			// is on. Otherwise the empty string is passed on unchanged.
			if (proxy.Equals("") && Environment.IsModuleTrue(Environment.Module.RandD))
			{
				proxy = "http://proxy.intranet.example:8080";
			}
			return tse_api.SetProxy(proxy);
		}
		#endregion
		#region ASign Activate
		public int AddClient() // ueberladen wenn clientId leer ist
		{
			// The local starts empty, so this overload always registers the default client name.
			string clientId = "";
			if (clientId.Equals("")) { clientId = "lorvoRaClient"; }
			return tse_api.AddClient(clientId);
		}
		public int AddClient(string clientId)
		{
			return tse_api.AddClient(clientId);
		}
		public int ActivateAsignCloudTSE(string vtssid, string apikey, string lizenz)
		{
			Environment.Mailslot.Information("ActivateOnlineTSE");
			string connparam = "";

			// With the RandD flag on, connparam points at a test endpoint; otherwise an empty
			// connection parameter is saved. The four settings are saved after the proxy is set,
			// and 0 is returned whatever the setters do.
			if (Environment.IsModuleTrue(Environment.Module.RandD))
			{
				connparam = "https://testbox.a-trust.at/kassensichvupdate/v1";
			}
			TSEProxy("");
			tse_api.SetSaveConnparam(connparam);
			tse_api.SetSaveApiKey(apikey);
			tse_api.SetSaveVtssID(vtssid);
			tse_api.SetSaveLizenz(lizenz);
			return 0;
		}
		public int ActivateCryptoCloudTSE(string vtssid, string apikey, string lizenz)
		{
			Environment.Mailslot.Information("ActivateCryptoTSE");
			string connparam = "";

				// Same sequence as ActivateAsignCloudTSE; only the log text differs.
				if (Environment.IsModuleTrue(Environment.Module.RandD)) // Test Cloud
				{
					connparam = "https://testbox.a-trust.at/kassensichvupdate/v1";
				}

			TSEProxy("");
			tse_api.SetSaveConnparam(connparam);
			tse_api.SetSaveApiKey(apikey);
			tse_api.SetSaveVtssID(vtssid);
			tse_api.SetSaveLizenz(lizenz);
			return 0;
		}
		#endregion
		#region TSE Remove
		public int RemoveTSE(string tseID)
		{
			return -1;
		}
		#endregion
		#region TSE Usermanagement
		public void NewUserPin(string user, string puk, string newpin, out int retwert, out int unblockResult)
		{
			Environment.Mailslot.Information("NewUserPin");
			unblockResult = -1;
			int authenticationResult = -1;
			short state = -1;
			Environment.Mailslot.Information("NewUserPin authenticateUser Admin authRes: " + authenticationResult + " | " + state);
			// retwert gets unblockUser's return value and unblockResult is filled by reference.
			// The earlier log line prints the initial -1 values of authenticationResult and state.
			retwert = iprokv0.TSE.asign.unblockUser(user, puk, newpin, ref unblockResult);
		}

		#endregion
		#region TSE Backup
		public bool TseBackup()
		{
			return iprokv0.TSE.asign.TseBackup();
		}
		public void ResetAsignObj()
		{
			iprokv0.TSE.asign.ResetAsignObj();
		}
		#endregion
		#region TSE Read

		#region TSE ASign Read 
		public string GetSerialNumber()
		{
			Environment.Mailslot.Information("GetTseSerialNumber");
			string serialnumber = "";
			// Returns an empty string if the shared object does not fill the reference.
			iprokv0.TSE.asign.getSerialNumber(ref serialnumber);
			Environment.Mailslot.Information("GetTseSerialNumber Return: " + serialnumber);
			return serialnumber;
		}
		public int GetSerialNumber(out byte[] serialnumber)
		{
			serialnumber = null;
			return tse_api.GetSerialNumber(out serialnumber);
		}
		public string GetTSESerialNumberByIndex(uint index)
		{
			string serial = "";
			tse_api.GetTSESerialNumberByIndex(index, out serial );
			return serial;
		}
		public long GetTseExpirationDate(string serialnum)
		{
			Environment.Mailslot.Information("GetTseExpirationDate");
			string expirationdate = "";
			long expdate = 0;
			// Returns the number filled by the shared object, or 0 if it writes nothing. The
			// logged string stays empty.
			iprokv0.TSE.asign.getCertificateExpirationDate(serialnum, ref expdate);
			Environment.Mailslot.Information("GetTseExpirationDate Return: " + expirationdate);
			return expdate;
		}
		public long GetTseStartDate(string serialnum)
		{
            Environment.Mailslot.Information("GetTseStartDate");
            string expirationdate = ReadXML_Start_Date(serialnum);
            DateTime parsedDateTime = new DateTime();
            // Parsing uses the current culture. If TryParse fails, parsedDateTime keeps
            // default(DateTime), and that value is what gets converted to a Unix timestamp.
            DateTime.TryParse(expirationdate, out parsedDateTime);
            long expdate = TSEAsignDLL.DateTimeUtcToUnixTimeStamp(parsedDateTime);
            Environment.Mailslot.Information("GetTseStartDate Return: " + expirationdate);
			return expdate;
        }
		public string GetTseCertificationID()
		{
			Environment.Mailslot.Information("GetTseCertificationID");
			string certificationId = "";
			iprokv0.TSE.asign.getCertificationId(ref certificationId);
			Environment.Mailslot.Information("GetTseCertificationID Return: " + certificationId);
			return certificationId;
		}
		public int GetOpenTransaction(out uint transactionnumber, out uint transactionnumberlen)
		{
			transactionnumber = 0;
			transactionnumberlen = 0;
			try
			{
				// A nonzero code is logged to both EventLog and Mailslot and returned. If the call
				// throws, the catch logs and returns the ret value left by an earlier call,
				// because the assignment never ran.
				ret = tse_api.GetOpenTransation(out transactionnumber, out transactionnumberlen);
				if (ret != 0)
				{
					iprokv0.EventLog.Error("Fehler GetOpenTransation Fehlercode: " + ret + " | " + (TSEAsignDLL.ErrorCodes)ret);
					Environment.Mailslot.Error("Fehler GetOpenTransation Fehlercode:" + ret + " | " + (TSEAsignDLL.ErrorCodes)ret);
					return ret;
				}
				iprokv0.EventLog.Information("GetOpenTransation: "+ ret);
				return ret;
			}
			catch { iprokv0.EventLog.Error("Fehler GetOpenTransation Fehlercode: " + ret + " | " +(TSEAsignDLL.ErrorCodes)ret); Environment.Mailslot.Error("Fehler GetOpenTransation Fehlercode:" + ret+ " | " + (TSEAsignDLL.ErrorCodes)ret); return ret; }
		}
		public string GetPublicKey()
		{
			Environment.Mailslot.Information("GetPublicKeyWND");
			iprokv0.TSE.asign.getPublicKey(ref publicKey); 	
			Environment.Mailslot.Information("GetPublicKeyWND return: "+ publicKey);
			return publicKey;
		}
		public string GetPublicKeyWND()
		{
			Environment.Mailslot.Information("GetPublicKeyWND");
			tse_api.GetPublikKeyWND(out publicKey); 
			return publicKey;
		}
		public int GetPublicKey(out byte[] publiKey, out uint keylen)
		{
			publiKey = null;
			keylen = 0;
			return -1;
		}
		public int GetTSEPublicKeyBySerialNumber(string serial,out byte[] pubkey, out uint pubkey_len)
		{
			return tse_api.ReadXML_PublicKey(serial, out pubkey, out pubkey_len);
		}
		public int GetTSESignatureAlgorithm(out byte[] algo, out uint algolen)
		{
			algolen = 0;
			algo = null;
			return -1;
		}
		public string GetTSESignatureAlgorithmBySerialNumber(string serial)
		{
			return tse_api.ReadXML_SignaturAlgo(serial);
		}
		public int GetTSESignaturAlgorithm(out string algo)
		{
			Environment.Mailslot.Information("GetTSESignatureAlgorithm");
			algo = "";
			// This local ret hides the field, so this call leaves the shared last-result code
			// unchanged.
			int ret = iprokv0.TSE.asign.getSignatureAlgorithm(ref algo);
			Environment.Mailslot.Information("GetTSESignatureAlgorithm Return " + algo);
			return ret;
		}
		public int GetLifeCycleState(out string state)
		{
			Environment.Mailslot.Information("GetLifeCycleState");
			return tse_api.GetLifeCycleState(out state);
		}
		public int GetLifeCycleState()
		{
			Environment.Mailslot.Information("GetLifeCycleState");
			int state = -1;
			iprokv0.TSE.asign.getLifecycleState(ref state);
			Environment.Mailslot.Information("GetLifeCycleState Return: " + state);
			return state;
		}
		public int GetNumberOfTSEs()
		{
			return tse_api.GetNumberOfTSEs();
		}
		#endregion
		#region TSE ASign XML Archive
		public int GetTSECertificateBySerialNumber(string serial, out byte[] cert, out uint cert_len)
		{
			cert = null;
			cert_len = 0;
			int ret = -1;
			// The certificate text is stored as UTF-8 bytes; for example, "AB" gives 2 bytes and
			// cert_len 2. GetBytes never returns null, so any returned string yields 0, while a
			// null string throws ArgumentNullException.
			var certString = tse_api.ReadXML_Certificate(serial);
			cert = System.Text.Encoding.UTF8.GetBytes(certString);
			cert_len = (uint)cert.Length;
			if (cert != null)
			{
				ret = 0;
			}
			return ret;
		}
		#endregion
		#region TSE ASign GetLog
		public string GetTSELogTimeFormatBySerialNumber(string serial)
		{
			return tse_api.GetTSELogTimeFormatBySerialNumber (serial);
		}
		#endregion
		#endregion
		#region TSE Write
		public bool Write_AsignConf(string tseID, string type, string connparam, string timeadmin, string timeadminPin, string api, string vtss)
		{
			return tse_api.Write_AsignConf(tseID, type, connparam, timeadmin, timeadminPin, api, vtss);
		}
		#endregion
		#region TSE XML

		public void CreateXML_TSE()
		{
			tse_api.CreateXML_TSE();
		}
		public void WriteXML_OfflineASignTSE(string adminPin, string startdate, string enddate, string serialnumber, string id_BSI, string pubkey, string cert, string algorithm)
		{
			bool aktiv = true;
			// Every entry written through these methods is flagged active.
			tse_api.WriteXML_OfflineASignTSE(adminPin, startdate, enddate, serialnumber, id_BSI, pubkey, cert, algorithm, aktiv);
		}
		public void WriteXML_OnlineASignTSE(string adminPin, string startdate, string enddate, string serialnumber, string id_BSI, string pubkey, string certifikat, string algorithm, string tseID, string connParam, string proxy, string username, string api_key, string vtss)
		{
			bool aktiv = true;
			// Both online variants go through the same TSEApi writer and differ only in the type
			// label passed last.
			tse_api.WriteXML_OnlineASignTSE(adminPin, startdate, enddate, serialnumber, id_BSI, pubkey, certifikat, algorithm, aktiv, tseID, connParam, proxy, username, api_key, vtss, "TSE-Cloud");
		}

		public void WriteXML_OnlineCryptovisionTSE(string adminPin, string startdate, string enddate, string serialnumber, string id_BSI, string pubkey, string certifikat, string algorithm, string tseID, string connParam, string proxy, string username, string api_key, string vtss)
		{
			bool aktiv = true;
			tse_api.WriteXML_OnlineASignTSE(adminPin, startdate, enddate, serialnumber, id_BSI, pubkey, certifikat, algorithm, aktiv, tseID, connParam, proxy, username, api_key, vtss, "Cryptovision");
		}

		public void WriteXML_Aktiv(string serial, bool aktiv)
		{
			tse_api.WriteXML_Aktiv(serial, aktiv);
		}
		public void WriteXML_PIN(string serial, string pin)
		{
			tse_api.WriteXML_PIN(serial, pin);
		}
		public bool WriteXML_Clients(string client)
		{
			return tse_api.WriteXML_Clients(client);
		}
		public bool WriteXML_UpdateConnParam(string serial, string connparam)
		{
			return tse_api.WriteXML_UpdateConnParam(serial, connparam);
		}
		public bool WriteXML_UpdateCloudUser(string serial, string user)
		{
			return tse_api.WriteXML_UpdateCloudUser(serial, user);
		}

		public bool WriteXML_ServerAPI(bool status, string serial)
		{
			return tse_api.WriteXML_ServerAPI(status, serial);
		}
		public string[] ReadXML_SerienNumber()
		{
			// Reads the serial numbers with index argument 0.
			return tse_api.ReadXML_SerienNumber(0);
		}
		public string ReadXML_AktivSerial()
		{
			return tse_api.ReadXML_AktivSerial();
		}
		public bool ReadXML_CheckSierial(string serial)
		{
			return tse_api.ReadXML_CheckSierial(serial);
		}
		public string ReadXML_Certificate(string serial)
		{
			return tse_api.ReadXML_Certificate(serial);
		}
		public string ReadXML_CertificateID(string serial)
		{
			return tse_api.ReadXML_CertificateID(serial);
		}
		public string ReadXML_Aktiv(string serial)
		{
			Environment.Mailslot.Information("ReadXML_Aktiv");
			return tse_api.ReadXML_Aktiv(serial);

		}
		public string ReadXML_Start_Date(string serial)
		{
			return tse_api.ReadXML_Start_Date(serial);
		}
		public string ReadXML_End_Date(string serial)
		{
			return tse_api.ReadXML_End_Date(serial);
		}
		public string ReadXML_PublicKey(string serial)
		{
			return tse_api.ReadXML_PublicKey(serial);
		}
		public string ReadXML_SignaturAlgo(string serial)
		{
			return tse_api.ReadXML_SignaturAlgo(serial);
		}
		public string ReadXML_Type(string serial)
		{
			Environment.Mailslot.Information("ReadXML_Type");
			return tse_api.ReadXML_Type(serial);
		}
		public bool IsCloud(string serial)
		{
			var type = -1;
			bool ret = false;
			// GetTSEType returns 1 only for a "Web"/"web" entry. Stick entries (0) and unknown or
			// missing types (-1) both count as not cloud.
			type = GetTSEType(serial);
			if (type == 0)
			{
				ret = false;
			}
			else if (type == 1)
			{
				ret = true;
			}
			else
			{
				ret = false;
			}
			return ret;
		}
		public bool IsCloud()
		{
			Environment.Mailslot.Information("IsCloud");
			return IsCloud(tse_api.ReadXML_AktivSerial());
		}

		public bool ReadXML_ServerAPI()
		{
            Environment.Mailslot.Information("ReadXML_ServerAPI");
			return tse_api.ReadXML_ServerAPI();

		}
		public void ReadXML_OfflineASignTSE(out string username, out string publicKey, out string startdate, out string extdate, out string serial, out string aktiv, out string type)
		{
			tse_api.ReadXML_OfflineASignTSE(out username,out publicKey ,out startdate,out extdate ,out serial ,out aktiv,out type);
		}
		public void ReadXML_OnlineASignTSE(out string username, out string publicKey, out string startdate, out string extdate, out string serial, out string aktiv, out string type, out string tseId, out string cloudUser, out string api_key, out string vsst)
		{
			// C# requires the callee to assign every out argument, so these empty defaults are
			// always overwritten.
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
			tse_api.ReadXML_OnlineASignTSE(out username, out publicKey, out startdate, out extdate, out serial, out aktiv, out type, out tseId, out cloudUser, out api_key, out vsst);
		}
		public void ReadXML_OnlineCryptovision(out string username, out string publicKey, out string startdate, out string extdate, out string serial, out string aktiv, out string type, out string tseId, out string cloudUser, out string api_key, out string vsst)
		{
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
			tse_api.ReadXML_OnlineCryptovision(out username, out publicKey, out startdate, out extdate, out serial, out aktiv, out type, out tseId, out cloudUser, out api_key, out vsst);
		}
		public string ReadXML_Cloud_VTSS()
		{
			Environment.Mailslot.Information("ReadXML_VTSS");
			return tse_api.ReadXML_VTSS();
		}
		public string ReadXML_Cloud_APIKey()
		{
			Environment.Mailslot.Information("ReadXML_Cloud_APIKey");
			return tse_api.ReadXML_APIKey();
		}
		public string ReadXML_Cloud_APIKeyTseID(string tseId)
		{
			Environment.Mailslot.Information("ReadXML_Cloud_APIKey");
			return tse_api.ReadXML_APIKey_TSEId(tseId);
		}
		

		#endregion
		private void CheckTSEStick()
		{
			var isDriveExistingFound = false;
			if (System.IO.File.Exists(Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf"))
			{
				string[] lines = System.IO.File.ReadAllLines(Environment.GetGlobalDataDirectory() + @"\asigntseonline.conf");
				string seriennummer = lines[2].Substring(lines[2].Length - 2, 2) + "TSE-IO.bin";
				foreach (var drive in System.IO.DriveInfo.GetDrives())
				{
					if (drive.DriveType == System.IO.DriveType.Removable)
					{
						string fileToFind = drive.Name + "TSE-IO.bin";
						string txt2 = "conn_param=" + drive.Name.Replace("\\", "");
						if (System.IO.File.Exists(fileToFind) )
						{
							if (!lines[2].Equals(txt2))
							{
								lines[2] = "conn_param=" + drive.Name.Replace("\\", "");
                                 
								using (StreamWriter outputFile = new StreamWriter(Path.Combine(Environment.GetGlobalDataDirectory(), "asigntseonline.conf")))
								{
									foreach (string line in lines) { outputFile.WriteLine(line); Environment.Mailslot.Information("lines: " + line); }
								}
							}
							isDriveExistingFound = true;
							break;
						}
					}
				}
				if (isDriveExistingFound == false)
				{
					Environment.Mailslot.Information("Kein Technische Sicherheitseinrichtung gefunden. Alle Laufwerkesverbindungen wurden geprüft.");
					iprokv0.EventLog.Information("Kein Technische Sicherheitseinrichtung gefunden. Alle Laufwerkesverbindungen wurden geprüft.");
				}
			}
			else { Environment.Mailslot.Information("ASignConf ConnParam aktuell"); }
		}

		#region Cloud commands
		public int GetTSEType(string serial)
		{
			Environment.Mailslot.Information("GetTSEType");
			int ret = -1;
			// Matching is exact and case-sensitive beyond the two listed spellings, so "WEB" or
			// "STICK" yield -1.
			switch (ReadXML_Type(serial))
			{
				case "Stick":
				case "stick":
					ret = 0;
					break;
				case "Web":
				case "web":
                    ret = 1;
					break;
				default: break;
			}
			Environment.Mailslot.Information("GetTSEType: " + ret);
			return ret;
		}
		public bool GetStatusTSE(string serial)

		{
			Environment.Mailslot.Information("GetStatusTSE");
			bool ret = false;
			Environment.Mailslot.Information("GetStatusTSE serial: " + serial);
			// An empty serial first falls back to the device serial from the shared object, then
			// to the active serial in the XML store. A null serial makes Equals throw.
			if (serial.Equals(""))
			{
				serial = GetSerialNumber();
				Environment.Mailslot.Information("GetStatusTSE serial Equals: " + serial);
				if (serial.Equals("")) {
					serial = ReadXML_AktivSerial();
				}
				Environment.Mailslot.Information("GetStatusTSE ReadXML_AktivSerial: " + serial);
			}
			// The active flag is read from the XML store, and the read may run twice. Only "true"
			// and "True" count as active.
			if (ReadXML_Aktiv(serial).Equals("true") || ReadXML_Aktiv(serial).Equals("True"))
			{
				ret = true;
			}
            Environment.Mailslot.Information("GetStatusTSE return aktiv: " + ret);
			return ret;
		}
		#endregion

	}

}
