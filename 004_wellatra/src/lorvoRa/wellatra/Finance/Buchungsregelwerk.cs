using System;
using c = lorvoRa.bradelor.Finance;
using iprokv0 = lorvoRa.bradelor;

namespace lorvoRa.wellatra.Finance
{
    public partial class ChartOfAccounts
    {
	    /// <summary>
	    /// SyncRequiredByMD5 is set to true first, so every early return leaves a sync requested.
	    /// Only the final branch clears it and returns true. That branch needs eposdtrl.xml to
	    /// exist and be non-empty, both ini files to exist, and each file's Base64 MD5 to equal
	    /// Ref/cfg1 and Ref/cfg2.
	    /// </summary>
	    private static Boolean CheckMD5()
	    {
			SyncRequiredByMD5 = true;

			// Step 1: Check if file exists, must be available locally

			String sLocalFile = Environment.GetGlobalDataDirectory() + "eposdtrl.xml";
			if (!System.IO.File.Exists(sLocalFile)) { return false; };

			// Step 1: Check if file has contents at all, must be available locally
			System.IO.FileInfo fiLocal = new System.IO.FileInfo(sLocalFile);
			if (fiLocal.Length == 0) { return false; };

			// Step 2: Get contents of both critical files into buffer and calculate MD5 Hash, if file is available
			byte[] bCfg000 = null;
		    byte[] bKonten = null;
		    if (System.IO.File.Exists(iprokv0.Environment.GetGlobalDataDirectory() + "wkcfg000.ini"))
		    {
			    bCfg000 = System.IO.File.ReadAllBytes(iprokv0.Environment.GetGlobalDataDirectory() + "wkcfg000.ini");
		    }
		    if (System.IO.File.Exists(iprokv0.Environment.GetGlobalDataDirectory() + "wkkonten.ini"))
		    {
			    bKonten = System.IO.File.ReadAllBytes(iprokv0.Environment.GetGlobalDataDirectory() + "wkkonten.ini");
		    }
		    if ((bCfg000 != null) && (bKonten != null))
		    {
				// The hashes are compared as Base64 strings, so cfg1 and cfg2 must hold the Base64
				// form of the digest.
				String sMD5_Config = Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(bCfg000));
				String sMD5_Konten = Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(bKonten));

				// Step 3: Load file and check response

				System.Xml.Linq.XDocument xdoc = System.Xml.Linq.XDocument.Load(sLocalFile);


				// A missing Accounts GUID counts as a mismatch. A file carrying any of the four
				// GUIDs below never passes, whatever its hashes.
				if (xdoc.Element("lorvoRa")?.Element("Finance")?.Element("Accounts")?.Attribute("GUID") == null) { return false; };
				if (xdoc.Element("lorvoRa").Element("Finance").Element("Accounts").Attribute("GUID").Value == "51eecf61-5b03-4a4e-bde5-df30a3ed1577") { return false; };
				if (xdoc.Element("lorvoRa").Element("Finance").Element("Accounts").Attribute("GUID").Value == "94af148d-8360-44c0-9f14-78dadcc5a23d") { return false; };
				if (xdoc.Element("lorvoRa").Element("Finance").Element("Accounts").Attribute("GUID").Value == "bed8c87e-bdea-4a39-a655-e83dda92f36d") { return false; };
				if (xdoc.Element("lorvoRa").Element("Finance").Element("Accounts").Attribute("GUID").Value == "53c7085b-3154-4670-adc3-a0755336b4bd") { return false; };
				if ((xdoc != null) && (xdoc.Element("lorvoRa") != null) && (xdoc.Element("lorvoRa").Element("Ref") != null) && (xdoc.Element("lorvoRa").Element("Ref").Element("cfg1") != null) && (xdoc.Element("lorvoRa").Element("Ref").Element("cfg2") != null)) // File seems intact
				{
				    // Both hashes must match. A change to either ini file keeps the sync
				    // requested.
				    if ((sMD5_Config == xdoc.Element("lorvoRa").Element("Ref").Element("cfg1").Value) && (sMD5_Konten == xdoc.Element("lorvoRa").Element("Ref").Element("cfg2").Value))
				    {
					    //File seems valid and the Hash is correct, no sync required!
					    SyncRequiredByMD5 = false;

				        return true;
				    }
				}
				
			}
			return false;
		}

    }
}
