/*
 * Converts the legacy INI settings into one XML configuration file written to sExportFile. The
 * sources are wkcfg000.ini for global flags, the wkcfg*.ini files for cash desks and wkkonten.ini
 * for the account list. ConvertFromIniToXml returns at once when CheckMD5 reports true. Otherwise
 * it scans the header sections of wkcfg000.ini for flags and builds a Version/Ref/Finance tree. It
 * may add a SAF-T interface for Austria and a DATEV interface with per-store cash desks, then
 * turns each account line into an Account element. Last come the Preferences and Tax parts and the
 * MD5 hashes of the two INI files in Ref. AddAdministration, AddCashDesk, AddExtendedTaxOption and
 * CreateStandardAccounts each fill one part of the tree.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows;

using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Globalization;
using lorvoRa.bradelor.Finance;
using Store = lorvoRa.bradelor.Store;


namespace lorvoRa.wellatra.Finance{
	using Env = lorvoRa.bradelor.Environment;

	public partial class ChartOfAccounts
	{
        /************************************************************************/
        /* Convert eposdtrl.ini to eposdtrl.xml                                 */
        /************************************************************************/
        public static bool ConvertFromIniToXml(String sExportFile, Boolean WithIDs = true)
		{
            // Raw file bytes for the two hashes written into Ref near the end; both must be
            // non-null for any hash to be written.
            Byte[] ConfigurationBytes = null;
            Byte[] ChartOfAccountBytes = null;

			// A true result from CheckMD5 ends the call here, before logging, so no XML file is
			// created or replaced.
			if(CheckMD5())
			{
				return true;
			}

			//
			// Create new chart of account eposdtrl.xml
			//
			Environment.EventLog.Information("eposdtrl.xml conversion start");
            // Stays null when wkcfg000.ini is missing; every flag then keeps its default and
            // Product stays Undefined, so no DATEV block is built.
            String[] InitializationFile = null;

			if(File.Exists(Env.GetGlobalDataDirectory() + "wkcfg000.ini"))
			{
				// Windows code page 1252 is used for every INI read in this method.
				InitializationFile = File.ReadAllLines(Env.GetGlobalDataDirectory() + "wkcfg000.ini", Encoding.GetEncoding(1252));
			}
						
			//
			// Read known eposdtrl.ini parameters
			//
			Account.Interface Product = Account.Interface.Undefined;
			// Filled only from an ExpDate= line; the DATEV block falls back to today when it stays
			// null.
			DateTime? StartDate = null;
			// Holds the converted export directory, or empty when no usable Path= line was found.
			String ExportPath = "";
			// Switched on by [wkFibuId] or [wkExport] and off by the seven listed section headers;
			// any other header leaves it unchanged, so lines of such a section are still read as
			// header settings.
			Boolean HeaderSection = false;
			Boolean AllInOneJournal = false;
			Boolean HiddenEndOfDay = false;
			Boolean DiscountMark = false;
			Boolean Sunglasses = false;
			Boolean NetAccountingPolicy = false;
			Boolean ExpenseViaLiability = false;
			Boolean InsuranceDebtor = false;
			Boolean CLensManufacturer = false;
			Boolean LensSupplier = false;
			
			// Skipped entirely when wkcfg000.ini does not exist.
			if(InitializationFile != null)
			{
				// Lines are compared exactly, with no trimming or case folding, so "Format = 2" or
				// a trailing space does not match. Flags are only ever set to true, so a later
				// "=0" line never clears one.
				foreach(String line in InitializationFile)
				{				
					// The section line itself is also checked below against the key patterns once
					// the flag is on, but no header text matches them.
					if("[wkFibuId]" == line)
					{
						HeaderSection = true;
					}

					if("[wkExport]" == line)
					{
						HeaderSection = true;
					}

					if(line == "[Zuordnung]" || line == "[Schublade]" || line == "[Kundendisplay]" || line == "[EC-Terminal]" || 
						line == "[SURFACE]" || line == "[DIVERS]" || line == "[Bondruck]")
					{
						HeaderSection = false;
					}

					if(HeaderSection)
					{
						// Either key marks the DATEV product, which later decides whether the
						// DATEV interface and the per-account Export elements are built.
						if(line == "Format=2" || line == "bDv2017=1")
						{
							Product = Account.Interface.DATEV;
						}

						if(line == "bVSturz=1" || line == "bVcStar=1")
						{
							HiddenEndOfDay = true;
						}

						if(line == "SetZero=1")
						{
							AllInOneJournal = true;
						}

						if(line == "bRbtPin=1")
						{
							DiscountMark = true;
						}

						if(line == "bSbrPin=1")
						{
							Sunglasses = true;
						}

						if(line == "bNetAcc=1")
						{
							NetAccountingPolicy = true;
						}

						if(line == "isSplit=1")
						{
							ExpenseViaLiability = true;
						}

						if(line == "CSABook=1")
						{
							InsuranceDebtor = true;
						}

						if(line == "WG01Acc=1")
						{
							LensSupplier = true;
						}

						if(line == "WG03Acc=1")
						{
							CLensManufacturer = true;
						}

						// "ExpDate=" is 8 characters plus a 10-character dd.MM.yyyy date. For
						// example, "ExpDate=31.12.2019" gives day Substring(8,2)=31, month
						// Substring(11,2)=12 and year Substring(14,4)=2019.
						if(line.Contains("ExpDate=") && line.Length == 18)
						{
							try
							{
								// Only a FormatException is caught. Parts that parse but are out
								// of range, such as month 13, make the DateTime constructor throw
								// ArgumentOutOfRangeException, which is not caught here.
								StartDate = new DateTime( int.Parse(line.Substring(14, 4)) , int.Parse(line.Substring(11, 2)) , int.Parse(line.Substring(8, 2)) );
							}
							catch(FormatException)
							{
								StartDate = null;
							}
						}

						// Any line containing "Path=" qualifies except FtpPath= lines. The first
						// five characters are dropped as the key, and only the directory part of
						// the rest is kept, with a backslash appended.
						if(line.Contains("Path=") && !line.Contains("FtpPath=") && line.Length >= 6)
						{
							try
							{
								// The directory string is stored in HelperFunctions.AlphaToTextID
								// form and turned back with TextIDToAlpha for the existence check.
								ExportPath = HelperFunctions.AlphaToTextID( System.IO.Path.GetDirectoryName(line.Substring(5, line.Length-5)) + "\\" );

								// The path is cleared when the converted value equals "092" or
								// when the directory does not exist on this machine.
								if(ExportPath == "092" || Directory.Exists(HelperFunctions.TextIDToAlpha(ExportPath)) == false)
								{
									ExportPath = string.Empty;
								}
							}
							catch(FormatException)
							{
								ExportPath = "";
							}
						}
					}
				}
			}

			
			//
			// create configuration file tree
			//
			XmlDocument xmlDoc = new XmlDocument();
			// Declares XML 1.0 with UTF-8, which XmlDocument.Save uses for the output encoding.
			xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
			XmlElement root = xmlDoc.CreateElement("lorvoRa");
			xmlDoc.AppendChild(root);

			//
			// Add version and reference
			//
			XmlElement e_version = xmlDoc.CreateElement("Version");
			root.AppendChild(e_version);
			XmlElement reference = null;
			// Ref holds cfg1 and cfg2, which stay empty until the MD5 hashes of wkcfg000.ini and
			// wkkonten.ini are added at the end.
			root.AppendChild(reference = xmlDoc.CreateElement("Ref"));
			XmlElement md5_ini = xmlDoc.CreateElement("cfg1");
			XmlElement md5_ctrl = xmlDoc.CreateElement("cfg2");
			reference.AppendChild(md5_ini);
			reference.AppendChild(md5_ctrl);
			// Version text comes from Env.GetVersion at conversion time.
			e_version.AppendChild(xmlDoc.CreateTextNode(Env.GetVersion()));
			
			//
			// Create root tag for Finance
			//
			XmlElement rootFinance = null;
			// Finance collects Accounts, the optional Export, Preferences and Tax, in the order
			// they are appended.
			root.AppendChild( rootFinance = xmlDoc.CreateElement("Finance"));

			//
			// Create root tag for Accounts
			//
			XmlElement rootAccounts = xmlDoc.CreateElement("Accounts");
			// Version, GUID and Type are fixed. Length starts at "0" and is overwritten for each
			// converted account.
			XmlAttribute attVersion = xmlDoc.CreateAttribute("Version");
			XmlAttribute attGUID = xmlDoc.CreateAttribute("GUID");
			XmlAttribute attLength = xmlDoc.CreateAttribute("Length");
			XmlAttribute attType = xmlDoc.CreateAttribute("Type");
			// GUID created at https://www.guidgenerator.com/online-guid-generator.aspx
			attVersion.Value = "1.0.0.*";
			attGUID.Value = "40b68277-56dc-466b-9573-defba41280c4";
			attLength.Value = "0";
			attType.Value = "Nominal account";
			rootAccounts.SetAttributeNode(attVersion);
			rootAccounts.SetAttributeNode(attGUID);
			rootAccounts.SetAttributeNode(attLength);
			rootAccounts.SetAttributeNode(attType);
			// Accounts is appended before the Account elements are created, so they are added
			// straight into the live tree.
			rootFinance.AppendChild(rootAccounts);


			//
			// Add parameters for EFSta or DATEV interface
			//
			XmlElement exportTag = xmlDoc.CreateElement("Export");
			XmlElement interfaceTag = null;

			// Add export to EFSta chart of account file
			if(Environment.Country.Austria == Environment.GetCountryCode())
			{
				// For Austria, Export gets a SAF-T interface in XML format with a fixed start date
				// of 01.01.2016 and one Store per store, each with an empty tax office and tax
				// number and IsSmallBusiness False.
				rootFinance.AppendChild(exportTag);
				interfaceTag = xmlDoc.CreateElement("Interface");
				XmlAttribute attProduct = xmlDoc.CreateAttribute("Product");
				XmlAttribute attFormat = xmlDoc.CreateAttribute("Format");
				XmlElement e_startDate = xmlDoc.CreateElement("StartDate");

				// The Product text is the enum name with "-T" appended, so an enum value SAF
				// yields "SAF-T".
				attProduct.Value = Account.Interface.SAF.ToString() + "-T";
				attFormat.Value = "XML";
				e_startDate.AppendChild(xmlDoc.CreateTextNode(new DateTime(2016, 1, 1).ToString("dd.MM.yyyy")));
				interfaceTag.SetAttributeNode(attProduct);
				interfaceTag.SetAttributeNode(attFormat);
				interfaceTag.AppendChild(e_startDate);
				exportTag.AppendChild(interfaceTag);

				// One tag per store
				foreach(Store store in Environment.GetStores())
				{
					// Element tag for "per store"
					XmlElement e_store = xmlDoc.CreateElement("Store");
					XmlAttribute e_sid = xmlDoc.CreateAttribute("Id");
					XmlAttribute e_sname = xmlDoc.CreateAttribute("Name");
					// Store Id is written as a decimal string and Name as given by the store list.
					e_sid.Value = Convert.ToString(store.Id);
					e_sname.Value = store.Name;
					e_store.SetAttributeNode(e_sid);
					e_store.SetAttributeNode(e_sname);
					interfaceTag.AppendChild(e_store);

					XmlElement e_taxOffice = xmlDoc.CreateElement("TaxOffice");
					XmlElement e_taxNo = xmlDoc.CreateElement("TaxNo");
					XmlElement e_isSmallBusiness = xmlDoc.CreateElement("IsSmallBusiness");
					e_taxOffice.AppendChild(xmlDoc.CreateTextNode(""));
					e_taxNo.AppendChild(xmlDoc.CreateTextNode(""));
					e_isSmallBusiness.AppendChild(xmlDoc.CreateTextNode("False"));
					e_store.AppendChild(e_taxOffice);
					e_store.AppendChild(e_taxNo);
					e_store.AppendChild(e_isSmallBusiness);
				}
			}

			// Add export to DATEV chart of account file
			if(Account.Interface.DATEV == Product)
			{
				// If the Austrian block already ran, this append only moves exportTag to the end
				// of Finance, because AppendChild first removes a node from its current place.
				// Export then holds both Interface elements, since interfaceTag is replaced with a
				// new element.
				rootFinance.AppendChild(exportTag);
				interfaceTag = xmlDoc.CreateElement("Interface");
				XmlAttribute attProduct = xmlDoc.CreateAttribute("Product");
				XmlAttribute attFormat = xmlDoc.CreateAttribute("Format");
				XmlAttribute attIsZipped = xmlDoc.CreateAttribute("IsZipped");
				XmlAttribute attWithSubfolder = xmlDoc.CreateAttribute("WithSubfolder");
				XmlAttribute attWithInvoiceNo = xmlDoc.CreateAttribute("WithInvoiceNo");
				XmlAttribute attWithTotals = xmlDoc.CreateAttribute("WithTotals");
				XmlAttribute attCulture = xmlDoc.CreateAttribute("Culture");
				XmlAttribute attExportAdr = xmlDoc.CreateAttribute("ExportAdr");
				XmlAttribute attExcludeStrings = xmlDoc.CreateAttribute("ExcludeStrings");
				XmlElement e_startDate = xmlDoc.CreateElement("StartDate");
				XmlElement e_exportPath = xmlDoc.CreateElement("ExportPath");
				XmlElement e_generateRefNo = xmlDoc.CreateElement("GenerateRefNo");
				XmlElement e_transit = xmlDoc.CreateElement("Transit");
				XmlElement e_expense = xmlDoc.CreateElement("Expense");
				XmlElement e_voucher = xmlDoc.CreateElement("Voucher");
				XmlAttribute e_garsta = xmlDoc.CreateAttribute("Status");
				XmlAttribute e_earsta = xmlDoc.CreateAttribute("Status");
				XmlAttribute e_varsta = xmlDoc.CreateAttribute("Status");

				// Initial values are set to DATEV standard default setting
				attProduct.Value = Product.ToString();
				attIsZipped.Value = "False";
				attWithSubfolder.Value = "False";
				attWithInvoiceNo.Value = "False";
				attWithTotals.Value = "False";
				attCulture.Value = "False";
				attExportAdr.Value = "False";
				attExcludeStrings.Value = string.Empty;
				attFormat.Value = "EXTF";

				// Configuration file tree settings
				interfaceTag.SetAttributeNode(attProduct);
				interfaceTag.SetAttributeNode(attFormat);
				interfaceTag.SetAttributeNode(attWithSubfolder);
				interfaceTag.SetAttributeNode(attIsZipped);
				interfaceTag.SetAttributeNode(attWithTotals);
				interfaceTag.SetAttributeNode(attCulture);
				interfaceTag.SetAttributeNode(attExportAdr);
				interfaceTag.SetAttributeNode(attWithInvoiceNo);
				interfaceTag.SetAttributeNode(attExcludeStrings);
				// GenerateRefNo has three children, Transit, Expense and Voucher, each with its
				// own Status attribute; the values are set after the start date is written.
				e_generateRefNo.AppendChild(e_transit);
				e_transit.SetAttributeNode(e_garsta);
				e_generateRefNo.AppendChild(e_expense);
				e_expense.SetAttributeNode(e_earsta);
				e_generateRefNo.AppendChild(e_voucher);
				e_voucher.SetAttributeNode(e_varsta);
				interfaceTag.AppendChild(e_generateRefNo);
				interfaceTag.AppendChild(e_startDate);
				interfaceTag.AppendChild(e_exportPath);
				exportTag.AppendChild(interfaceTag);

				// Without a parsed ExpDate the start date is the day of conversion, so repeated
				// runs on different days produce different files.
				if(StartDate == null)
				{
					StartDate = DateTime.Today;
				}

				e_startDate.AppendChild(xmlDoc.CreateTextNode(StartDate.Value.ToString("dd.MM.yyyy")));
				e_exportPath.AppendChild(xmlDoc.CreateTextNode(ExportPath));
				
				// The Status values are read from EposCfg at conversion time, not from
				// wkcfg000.ini.
				e_garsta.Value = EposCfg.GenerateRefNoForAutomatic() ? "True" : "False";
				e_earsta.Value = EposCfg.ParseReceiptNoForExpenses() ? "True" : "False";
				e_varsta.Value = EposCfg.ParseReceiptNoForExpenses() ? "True" : "False";

				// One tag per store
				var storeList = Environment.GetStores();
				// The pattern also matches wkcfg000.ini itself; it is listed once here and reused
				// for every store.
				string[] EposdtrlFileList = Directory.GetFiles(Env.GetGlobalDataDirectory(), "wkcfg*.ini");

				foreach(Store store in storeList)
				{
					// Element tag for "per store"
					XmlElement e_store = xmlDoc.CreateElement("Store");
					XmlAttribute e_sid = xmlDoc.CreateAttribute("Id");
					XmlAttribute e_sname = xmlDoc.CreateAttribute("Name");
					e_sid.Value = Convert.ToString(store.Id);
					e_sname.Value = store.Name;
					e_store.SetAttributeNode(e_sid);
					e_store.SetAttributeNode(e_sname);
					
					//
					// Grundeinstellung - Kasse 0
					//
					XmlElement e_cashDesk = xmlDoc.CreateElement("CashDesk");
					XmlAttribute e_cid = xmlDoc.CreateAttribute("Id");
					e_cid.Value = "0";
					e_cashDesk.SetAttributeNode(e_cid);
					AddAdministration(xmlDoc, e_cashDesk, 0, store.Id);
					e_store.AppendChild(e_cashDesk);

					// All wkcfg*.ini files are filtered one after the other
					foreach(String EposdtrlFile in EposdtrlFileList)
					{
						String filenameWithoutExtension = Path.GetFileNameWithoutExtension(EposdtrlFile);

						//Check if filenanme, without ini extension, has a length of 8 signs
						if(filenameWithoutExtension.Length == 8)
						{
							int cashDeskID = int.Parse( filenameWithoutExtension.Substring( filenameWithoutExtension.Length-3, 3) );

							//Check if cash desk id is 0
							if(cashDeskID != 0)
							{
								//Get file content and convert it into an array of string
								String[] lines = File.ReadAllLines(EposdtrlFile, Encoding.GetEncoding(1252));
								// Stays -1 until a Filiale= line is met. Because the comparison
								// runs after every line, lines before that point never match a
								// store.
								int storeOfDesk = -1;

								// Filter all lines starting with "Filiale="
								foreach(String line in lines)
								{
									// StartsWith ignores upper and lower case
									if(line.StartsWith("Filiale=", true, CultureInfo.CurrentCulture))
									{
										// The store number follows the 8 characters of "Filiale="
										storeOfDesk = int.Parse(line.Substring(8, line.Length-8));
									}

									if(storeOfDesk == store.Id)
									{
										// When the desk belongs to this store, it is added once
										// and the loop over its lines stops, so a second Filiale=
										// line in the same file is never read.
										XmlElement e_deskStore = xmlDoc.CreateElement("CashDesk");
										
										XmlAttribute e_idCash = xmlDoc.CreateAttribute("Id");
										e_idCash.Value = Convert.ToString(cashDeskID);
										e_deskStore.SetAttributeNode(e_idCash);

										AddAdministration(xmlDoc, e_deskStore, cashDeskID, store.Id);
										e_store.AppendChild(e_deskStore);

										break; // leave 'foreach(String line in lines)'
									}
								} // foreach(String line in lines)
							} // if(cashDeskID != 0)
						}
					} // foreach(String EposdtrlFile in EposdtrlFileList)

					// Store is appended after all of its desks, so desk 0 always comes first,
					// followed by the other desks in file-listing order.
					interfaceTag.AppendChild(e_store);
				} // foreach(Store store in storeList)
			}
			//
			// datev-ende
			//

			// All lines of financial account file
			string[] EposdtrlIniFile = null;

			// When wkkonten.ini is missing, a standard chart is created first, SKR07 for Austria
			// and SKR03 for every other country, and the file is then read. The read expects
			// CreateStandardAccounts to have written it.
			if(File.Exists(Env.GetGlobalDataDirectory() + "wkkonten.ini"))
			{
				EposdtrlIniFile = File.ReadAllLines(Env.GetGlobalDataDirectory() + "wkkonten.ini", Encoding.GetEncoding(1252));
			}
			else
			{
				// Create standard files first
				if(Environment.Country.Austria == Environment.GetCountryCode())
				{
					// Create chart of Account file
					CreateStandardAccounts(ChartOfAccounts.Standard.SKR07);
				}

				if(Environment.Country.Austria != Environment.GetCountryCode())
				{
					// Create chart of Account file
					CreateStandardAccounts(ChartOfAccounts.Standard.SKR03);
				}

				EposdtrlIniFile = File.ReadAllLines(Env.GetGlobalDataDirectory() + "wkkonten.ini", Encoding.GetEncoding(1252));
			}

			//
			// add chart of accounts
			//
			foreach(string cocLine in EposdtrlIniFile)
			{
				// Fields are tab-separated: 0 is the numeric account id, 1 the code, 2 the name,
				// and 3, if present, either subaccount codes or an "@" annotation with option
				// flags.
				string[] cocElement = cocLine.Split( new string[] {"\t"}, StringSplitOptions.None);
				
				//
				// Remove comment lines 42 == "*" and empty lines
				//				
				if( cocElement.Length >= 3 && cocElement[0].Contains("*") == false && int.Parse(cocElement[0]) != 0 )
				{						
					// A line is used only if it has at least three fields, its first field has no
					// "*" and it parses to a nonzero integer. Section headers such as "[-m...]"
					// split into a single field and drop out before int.Parse runs. A non-numeric
					// first field with three or more fields makes int.Parse throw.
					XmlElement account = xmlDoc.CreateElement("Account");
					rootAccounts.AppendChild(account);

					// With WithIDs false the numeric id is left out of the output, but it is still
					// used below to classify the account.
					if(WithIDs)
					{
						XmlAttribute es_id = xmlDoc.CreateAttribute("Id");
						account.SetAttributeNode(es_id);
						es_id.Value = cocElement[0];
					}

					//
					// Account attribute Code
					//
					XmlAttribute ic_code = xmlDoc.CreateAttribute("Code");
					account.SetAttributeNode(ic_code);
					ic_code.Value = cocElement[1];

					//
					// Account attribute name
					//
					XmlAttribute is_name = xmlDoc.CreateAttribute("Name");
					account.SetAttributeNode(is_name);
					// Directly after the name, the Length attribute of Accounts is overwritten
					// with this account's code length. For example, code "4400" sets "4", so the
					// final value is the code length of the last converted account.
					is_name.Value = cocElement[2];

					//
					// Account length is account ID length
					//					
					attLength.Value = Convert.ToString( cocElement[1].Length );

					//
					// Account attribute status
					//
					XmlAttribute ic_is_status = xmlDoc.CreateAttribute("Status");
					// Starts Active and becomes Inactive only when the annotation contains "-h".
					account.SetAttributeNode(ic_is_status);
					ic_is_status.Value = "Active";

					//
					// Account attribute is protected
					//
					XmlAttribute ic_is_protected = xmlDoc.CreateAttribute("IsProtected");
					// Starts False and becomes True for any "@" annotation.
					account.SetAttributeNode(ic_is_protected);
					ic_is_protected.Value = "False";

					//
					// Account type
					//
					XmlElement ss_type = xmlDoc.CreateElement("Type");
					account.AppendChild(ss_type);
					// The type is written as the Account.Type enum name in "G" format, or as the
					// number when no name matches.
					ss_type.AppendChild(xmlDoc.CreateTextNode(Enum.Format(typeof(Account.Type), Account.GetAccountType(UInt64.Parse(cocElement[0])), "G")));

					//
					// Account VAT-type [Locked, Standard, Reduced, Zero]
					// 
					if(Account.IsRevenue(UInt64.Parse(cocElement[0])) || Account.IsExpense(UInt64.Parse(cocElement[0])))
					{
						// The checks run Locked, Standard, Reduced, Zero, so when more than one is
						// true the last one wins. When none is true the attribute is added without
						// a value being assigned.
						XmlAttribute attVat = xmlDoc.CreateAttribute("VAT");
						if(Account.IsLocked(UInt64.Parse(cocElement[0])))
						{
							attVat.Value = "Locked";
						}

						if(Account.IsStandardRated(UInt64.Parse(cocElement[0])))
						{
							attVat.Value = "Standard";
						}

						if(Account.IsReduced(UInt64.Parse(cocElement[0])))
						{
							attVat.Value = "Reduced";
						}

						if(Account.IsZeroRated(UInt64.Parse(cocElement[0])))
						{
							attVat.Value = "Zero";
						}

						// Set for all revenue and expense accounts
						account.SetAttributeNode(attVat);
					}

					//
					// Statistical account with index and subaccounts
					//
					if(Account.IsStatisticalAccount(UInt64.Parse(cocElement[0])))
					{
						// Index comes from Account.GetIndexOfStatisticalAccount for the numeric
						// id.
						XmlAttribute attIndex = xmlDoc.CreateAttribute("Index");
						attIndex.Value = Convert.ToString(Account.GetIndexOfStatisticalAccount(UInt64.Parse(cocElement[0])));
						account.SetAttributeNode(attIndex);

						XmlElement e_subs = xmlDoc.CreateElement("Subaccounts");
						account.AppendChild(e_subs);

						if(4 == cocElement.Length)
						{
							// Field 3 is cut into pieces as long as the code. For example, code
							// "4400" with field 3 "44014402" gives two Subaccount entries, "4401"
							// and "4402". A length that is not a multiple of the code length
							// leaves Subaccounts empty.
							if(0 == (cocElement[3].Length % cocElement[1].Length))
							{
								int I = cocElement[3].Length / cocElement[1].Length;
								for(int i = 0; i < I; i++)
								{
									XmlElement e_sub = xmlDoc.CreateElement("Subaccount");
									e_subs.AppendChild(e_sub);
									e_sub.AppendChild(xmlDoc.CreateTextNode(cocElement[3].Substring(i * (cocElement[3].Length / I), cocElement[3].Length/I)));
								}
							}
						}
					}

					//
					// Account identifer of subaccount of
					//
					if(Account.GetSubaccountOf(UInt64.Parse(cocElement[0])) != 0)
					{
						// The parent is formatted through the Account.Type enum, as Type is; a
						// value of 0 means no parent and adds no element.
						XmlElement ss_subof = xmlDoc.CreateElement("Subaccount_of");
						account.AppendChild(ss_subof);
						ss_subof.AppendChild(xmlDoc.CreateTextNode(Enum.Format(typeof(Account.Type), Account.GetSubaccountOf(UInt64.Parse(cocElement[0])), "G")));
					}

					//
					// Account adjustment category to the selected chart of Account module
					//
					if(Account.GetCategory(UInt64.Parse(cocElement[0])) != 0)
					{
						// A category of 0 adds no element; any other value is formatted through
						// Account.Type like the type.
						XmlElement es_cat = xmlDoc.CreateElement("Category");
						account.AppendChild(es_cat);
						es_cat.AppendChild(xmlDoc.CreateTextNode(Enum.Format(typeof(Account.Type), Account.GetCategory(UInt64.Parse(cocElement[0])), "G")));
					}

					//
					// Account annotation starting with "@"
					//
					if(4 == cocElement.Length && 3 <= cocElement[3].Length && cocElement[3][0] == 64 /* @ */)
					{
						// An annotation needs a fourth field of at least three characters starting
						// with '@'. Its text without the '@' is stored, and the account is marked
						// protected. For example, "@-h" stores "-h", protects the account and,
						// through the next check, makes it Inactive.
						XmlElement es_annotation = xmlDoc.CreateElement("Annotation");
						account.AppendChild(es_annotation);
						es_annotation.AppendChild(xmlDoc.CreateTextNode(cocElement[3].Substring(1, cocElement[3].Length-1) /* skip @ */));
						ic_is_protected.Value = "True";
					}

					if(4 == cocElement.Length && 3 <= cocElement[3].Length && cocElement[3][0] == 64 && cocElement[3].Contains("-h"))
					{
						// "-h" anywhere in the annotation deactivates the account.
						ic_is_status.Value = "Inactive";
					}

					if(4 == cocElement.Length && 3 <= cocElement[3].Length && cocElement[3][0] == 64 && cocElement[3].Contains("-p"))
					{
						// "-p" protects the account, which the '@' prefix alone already does.
						ic_is_protected.Value = "True";
					}

					//
					// Account company account (Filial-Personenkonto)
					//
					if(4 == cocElement.Length && 3 <= cocElement[3].Length && cocElement[3][0] == 64 && cocElement[3].Contains("-m") && 1 <= cocElement[3].IndexOf("-m") ) 
					{
						// A "-m" flag at position 1 or later creates a Company element whose
						// Account holds the text after "-m". For example, "@-m1600" gives "1600".
						// The flag's own section "[-m<id>]" is then read below.
						XmlElement es_cpa = xmlDoc.CreateElement("Company");
						account.AppendChild(es_cpa);
	
						XmlElement ss_cpaacc = xmlDoc.CreateElement("Account");
						// cocElement[3].IndexOf("-m" )+2 indicates end of @-m position in cocElement[3] because -m has length of 2.
						es_cpa.AppendChild(ss_cpaacc);
						String PersonAccount = "";
						// For a three-character annotation, "@-m" alone, the account text stays
						// empty.
						if(4 <= cocElement[3].Length)
						{
							PersonAccount = cocElement[3].Substring(cocElement[3].IndexOf("-m" )+2, cocElement[3].Length - cocElement[3].IndexOf("-m")-2);
						}
						ss_cpaacc.AppendChild(xmlDoc.CreateTextNode(PersonAccount));

						// Search all lines of the account file
						for(int i = 0; i < EposdtrlIniFile.Length; i++)
						{
							// Each account with "-m" rescans the whole file from the start, and
							// the outer loop keeps going after a match, so a repeated section
							// header adds its stores again.
							string[] cocMatch = EposdtrlIniFile[i].Split( new string[] {"\t"}, StringSplitOptions.None);
							
							//
							// Find the section header of this account
							//
							if(cocMatch.Length == 1 && 13 == cocMatch[0].Length && "[-m" + cocElement[0] + "]" == cocMatch[0])
							{								
								// Lines up to the next empty line or the end of the file belong to
								// the section. Each non-empty line needs a 4-digit store id at the
								// start and a '-' before a '<'. Without them the Substring calls
								// throw.
								for(int j = i+1; j < EposdtrlIniFile.Length; j++)
								{
									string line = EposdtrlIniFile[j];

									// At least 1 character is discovered
									if(1 <= line.Length)
									{
										XmlElement ss_store = xmlDoc.CreateElement("Store");
										string storeID = line.Substring(0, 4);
										// The text between the first '-' and '<' is the desk list,
										// and the text after '<' is the amount or cost value. For
										// example, "0001-1=2,3=4<150000" gives store 1, desk list
										// "1=2,3=4" and "150000".
										string storeCashDeskURI = line.Substring(line.IndexOf('-')+1, line.IndexOf('<') -line.IndexOf('-')-1);
										string storeCostAccount = line.Substring(line.IndexOf('<') +1, line.Length - line.IndexOf('<') -1);
										XmlAttribute sid = xmlDoc.CreateAttribute("Id");
										sid.Value = Convert.ToString(int.Parse(storeID));
										XmlAttribute sname = xmlDoc.CreateAttribute("Name");
										sname.Value = Env.GetStoreName( int.Parse(storeID) );
										ss_store.SetAttributeNode(sname);
										ss_store.SetAttributeNode(sid);
										string[] arrayCashDeskURI = null;
										arrayCashDeskURI = storeCashDeskURI.Split( new string[] {","}, StringSplitOptions.RemoveEmptyEntries);

										if(arrayCashDeskURI != null && 1 <= arrayCashDeskURI.Length)
										{
											// Store is added under Company only when the desk list
											// has at least one non-empty entry; otherwise the
											// element is dropped.
											es_cpa.AppendChild(ss_store);

											if(arrayCashDeskURI.Length == 1)
											{
												// This is the position of '=' in the single entry;
												// AddCashDesk receives it to split the two sides.
												int commaPos = arrayCashDeskURI[0].IndexOf('=');

												//
												// rule for 'terminalnr.-kassennr.' has format: terminalnumber = cash desk id (Terminalnummer=Kassennummer)
												//
												if(0 <= commaPos)
												{													
													AddCashDesk(xmlDoc, ss_store, arrayCashDeskURI[0], commaPos, storeCostAccount);
												}
												
												//
												// rule for 'initial ammount' without a 'equals sign'
												//
												if(0 > commaPos)
												{
													// Account initial amount
													string initOfAccount = "";

													// A single entry without '=' is an account with an
													// initial amount. For example, "0001-1600<150000"
													// gives Account 1600 and InitialAmount 1500.00 in
													// current-culture currency format.
													XmlElement ss_caccnt = xmlDoc.CreateElement("Account");
													XmlElement ss_intampt = xmlDoc.CreateElement("InitialAmount");
													ss_store.AppendChild(ss_caccnt);
													ss_store.AppendChild(ss_intampt);

													// A value of "0" leaves InitialAmount empty instead
													// of formatting a zero amount.
													if(storeCostAccount != "0")
													{
														// The value is in hundredths, so it is divided by
														// 100 and then formatted with "{0:C}" in the current
														// culture. Non-numeric text makes int.Parse throw.
														initOfAccount = string.Format("{0:C}", int.Parse(storeCostAccount)/100.00);
													}

													ss_caccnt.AppendChild(xmlDoc.CreateTextNode(arrayCashDeskURI[0]));
													ss_intampt.AppendChild(xmlDoc.CreateTextNode( initOfAccount ));
													
												}
											}

											if(2 <= arrayCashDeskURI.Length)
											{
												// With two or more entries, only "a=b" entries are
												// passed to AddCashDesk, and entries without '=' are
												// ignored.
												foreach(string desk in storeCashDeskURI.Split( new string[] {","}, StringSplitOptions.RemoveEmptyEntries))
												{
													int commaPos = desk.IndexOf('=');

													if(0 <= commaPos)
													{
														AddCashDesk(xmlDoc, ss_store, desk, commaPos, storeCostAccount);
													}
												}
											}									
										}
									}

									// Empty line, leave 'for each line'
									if(line.Length == 0) 
									{
										break;
									}
								} // for(int j = i+1; j < EposdtrlIniFile.Length; j++)
							} // if(cocMatch.Length == 1 && 13 == cocMatch[0].Length && "[-m" + cocElement[0] + "]" == cocMatch[0])
						} // for(int i = 0; i < EposdtrlIniFile.Length; i++)
					}

					//
					// Account cost accounting = KOST1 + KOST2
					//
					if(4 == cocElement.Length && 3 <= cocElement[3].Length && cocElement[3][0] == 64 /* @ */ && cocElement[3].Contains("-d") && 1 <= cocElement[3].IndexOf("-d") ) 
					{
						// A "-d" flag at position 1 or later builds another Company element,
						// separate from any "-m" one, with the text after "-d" as its account. Its
						// stores come from the "[-d<id>]" section, which likewise only matches
						// 9-character ids.
						XmlElement es_cpa = xmlDoc.CreateElement("Company");
						account.AppendChild(es_cpa);
	
						XmlElement ss_cpaacc = xmlDoc.CreateElement("Account");
						// cocElement[3].IndexOf("-d" )+2 indicates end of @-d position in cocElement[3] because -d has length of 2.
						es_cpa.AppendChild(ss_cpaacc);
						String costAccount = "";
						if(4 <= cocElement[3].Length)
						{
							costAccount = cocElement[3].Substring(cocElement[3].IndexOf("-d" )+2, cocElement[3].Length - cocElement[3].IndexOf("-d")-2);
						}
						ss_cpaacc.AppendChild(xmlDoc.CreateTextNode(costAccount));

						// Search all lines of the account file
						for(int i = 0; i < EposdtrlIniFile.Length; i++)
						{
							string[] cocMatch = EposdtrlIniFile[i].Split( new string[] {"\t"}, StringSplitOptions.None);
							
							//
							// Find the section header of this account
							//
							if(cocMatch.Length == 1 && 13 == cocMatch[0].Length && "[-d" + cocElement[0] + "]" == cocMatch[0])
							{								
								for(int j = i+1; j < EposdtrlIniFile.Length; j++)
								{
									string line = EposdtrlIniFile[j];
									
									// At least 1 character is discovered
									if(1 <= line.Length)
									{
										XmlElement ss_store = xmlDoc.CreateElement("Store");
										string storeID = line.Substring(0, 4);
										// Only the part between the first '-' and '<' is used
										// here; the text after '<' is ignored in "-d" sections.
										string storeCashDesk = line.Substring(line.IndexOf('-')+1, line.IndexOf('<') -line.IndexOf('-')-1);
										XmlAttribute sid = xmlDoc.CreateAttribute("Id");
										sid.Value = Convert.ToString(int.Parse(storeID));
										XmlAttribute sname = xmlDoc.CreateAttribute("Name");
										sname.Value = Env.GetStoreName(int.Parse(storeID));
										ss_store.SetAttributeNode(sname);
										ss_store.SetAttributeNode(sid);

										// Two cost centres with Ids 1 and 2 are always created,
										// and only the one named by the "#1" or "#2" prefix gets a
										// code. The value must have at least two characters, since
										// index 1 is read.
										if(!string.IsNullOrEmpty(storeCashDesk))
										{
											XmlElement ss_costa = xmlDoc.CreateElement("CostCentre");
											XmlElement ss_costb = xmlDoc.CreateElement("CostCentre");
											
											ss_store.AppendChild(ss_costa);
											ss_store.AppendChild(ss_costb);

											// <CostCentre Id="1">							<-> ss_costa
											XmlAttribute attrIdAttr = xmlDoc.CreateAttribute("Id");
											attrIdAttr.Value = "1";
											ss_costa.SetAttributeNode(attrIdAttr);

											//   <Code>?</Code>  This Element node = "Kost1-Id" in account file
											XmlElement attrId = xmlDoc.CreateElement("Code");
											// For example, "0001-#1-3986<" gives desk text
											// "#1-3986", so cost centre 1 gets code 3986 and cost
											// centre 2 keeps an empty Code.
											if(storeCashDesk[0] == '#' && storeCashDesk[1] == '1')
											{
												// storeCashDesk="#1-3986"
												// "#1-" deleting => "3986
												attrId.AppendChild(xmlDoc.CreateTextNode(storeCashDesk.Substring(storeCashDesk.IndexOf('-')+1, storeCashDesk.Length-storeCashDesk.IndexOf('-')-1)));
											}
											ss_costa.AppendChild(attrId);

											// <CostCentre Id="2">							<-> ss_costb
											XmlAttribute attrIdAttr2 = xmlDoc.CreateAttribute("Id");
											attrIdAttr2.Value = "2";
											ss_costb.SetAttributeNode(attrIdAttr2);

											//   <Code></Code>  This Element node = "Kost2-Id" in account file
											XmlElement attrId2 = xmlDoc.CreateElement("Code");
											if(storeCashDesk[0] == '#' && storeCashDesk[1] == '2')
											{
												// storeCashDesk="#2-3987"
												// "#2-" deleting => "3987"
												attrId2.AppendChild(xmlDoc.CreateTextNode(storeCashDesk.Substring(storeCashDesk.IndexOf('-')+1, storeCashDesk.Length-storeCashDesk.IndexOf('-')-1)));
											}
											ss_costb.AppendChild(attrId2);
											// The store is appended only when the desk text is
											// non-empty; otherwise it is built and dropped.
											es_cpa.AppendChild(ss_store);
										}
									}

									// Empty line, leave 'for each line'
									if(line.Length == 0) 
									{
										break;
									}
								} // for(int j = i+1; j < EposdtrlIniFile.Length; j++)
							} // if(cocMatch.Length == 1 && 13 == cocMatch[0].Length && "[-d" + cocElement[0] + "]" == cocMatch[0])
						} // for(int i = 0; i < EposdtrlIniFile.Length; i++)
					}

					//
					// Accounts owns attriute EXPORT contains interface to DATEV
					//
					if(Account.Interface.DATEV == Product)
					{
						// Only in DATEV mode does each account get its own Export element, which
						// is appended even when none of the children below qualify.
						XmlElement ss_export = xmlDoc.CreateElement("Export");
						account.AppendChild(ss_export);
						XmlElement ss_intface = xmlDoc.CreateElement("Interface");
						XmlElement ss_offset = xmlDoc.CreateElement("Offset");
						XmlElement ss_vatoffset = xmlDoc.CreateElement("VAT");
						XmlElement ss_dclose = xmlDoc.CreateElement("DCL");
						
						ss_intface.AppendChild(xmlDoc.CreateTextNode(Product.ToString()));
						bool taxOffset = false;
						bool isDCLose = false;
						bool isRevOffset = false;

						// The "-v", "-i" and "-r" flags are found with Contains anywhere in the
						// annotation, not only at its start.
						if(4 == cocElement.Length && 3 <= cocElement[3].Length && cocElement[3][0] == 64 && cocElement[3].Contains("-v"))
						{
							taxOffset = true;
						}

						if(4 == cocElement.Length && 3 <= cocElement[3].Length && cocElement[3][0] == 64 && cocElement[3].Contains("-i"))
						{
							isDCLose = true;
						}

						if(4 == cocElement.Length && 3 <= cocElement[3].Length && cocElement[3][0] == 64 && cocElement[3].Contains("-r"))
						{
							isRevOffset = true;
						}

						if(Account.IsRevenue(UInt64.Parse(cocElement[0])))
						{
							// For revenue, "-v" sets the VAT offset to "This" and its absence to
							// "Auto"; for expense the mapping is reversed.
							if(taxOffset)
							{
								ss_vatoffset.AppendChild(xmlDoc.CreateTextNode("This"));
							}
							else
							{
								ss_vatoffset.AppendChild(xmlDoc.CreateTextNode("Auto"));
							}
						}

						if(Account.IsExpense(UInt64.Parse(cocElement[0])))
						{
							if(taxOffset)
							{
								ss_vatoffset.AppendChild(xmlDoc.CreateTextNode("Auto"));
							}
							else
							{
								ss_vatoffset.AppendChild(xmlDoc.CreateTextNode("This"));
							}
						}

						if(Account.IsRevenue(UInt64.Parse(cocElement[0])) || Account.IsExpense(UInt64.Parse(cocElement[0])))
						{
							// DCL is written as "True" or "False" from the "-i" flag, and only for
							// revenue or expense accounts.
							ss_dclose.AppendChild(xmlDoc.CreateTextNode(isDCLose.ToString()));
						}

						if(Account.IsInsDebtorCollective(UInt64.Parse(cocElement[0])))
						{
							// Offset carries the "-r" flag, and only for insurance debtor
							// collective accounts.
							ss_offset.AppendChild(xmlDoc.CreateTextNode(isRevOffset.ToString()));
						}

						// Interface is attached only when Account.IsAccount accepts the id; the
						// other children follow their own revenue, expense and collective checks.
						if(Account.IsAccount(UInt64.Parse(cocElement[0])))
						{
							ss_export.AppendChild(ss_intface);
						}

						if(Account.IsRevenue(UInt64.Parse(cocElement[0])) || Account.IsExpense(UInt64.Parse(cocElement[0])))
						{
							ss_export.AppendChild(ss_vatoffset);
						}

						if(Account.IsRevenue(UInt64.Parse(cocElement[0])) || Account.IsExpense(UInt64.Parse(cocElement[0])))
						{
							ss_export.AppendChild(ss_dclose);
						}

						if(Account.IsInsDebtorCollective(UInt64.Parse(cocElement[0])))
						{
							ss_export.AppendChild(ss_offset);
						}
					}

					//
					// Audit tag with an empty code and name per country
					//
					XmlElement ssf_audit	= xmlDoc.CreateElement("Audit");
					XmlElement ssa_audit	= xmlDoc.CreateElement("AT");
					XmlElement ssb_audit	= xmlDoc.CreateElement("DE");
					XmlElement ssc_audit	= xmlDoc.CreateElement("FR");
					XmlElement ssd_audit	= xmlDoc.CreateElement("LU");
					XmlElement sse_audit	= xmlDoc.CreateElement("PL");
					XmlElement ssg_audit	= xmlDoc.CreateElement("PT");

					XmlAttribute a_code	= xmlDoc.CreateAttribute("Code");
					XmlAttribute a_dcode	= xmlDoc.CreateAttribute("Code");
					XmlAttribute a_fcode	= xmlDoc.CreateAttribute("Code");
					XmlAttribute a_lcode	= xmlDoc.CreateAttribute("Code");
					XmlAttribute a_pcode	= xmlDoc.CreateAttribute("Code");
					XmlAttribute a_gcode	= xmlDoc.CreateAttribute("Code");
					XmlAttribute a_name	= xmlDoc.CreateAttribute("Name");
					XmlAttribute a_dname	= xmlDoc.CreateAttribute("Name");
					XmlAttribute a_fname	= xmlDoc.CreateAttribute("Name");
					XmlAttribute a_lname	= xmlDoc.CreateAttribute("Name");
					XmlAttribute a_pname	= xmlDoc.CreateAttribute("Name");
					XmlAttribute a_gname	= xmlDoc.CreateAttribute("Name");
					a_code.Value	= "";
					a_dcode.Value	= "";
					a_fcode.Value	= "";
					a_lcode.Value	= "";
					a_pcode.Value	= "";
					a_gcode.Value	= "";
					a_name.Value	= "";
					a_dname.Value	= "";
					a_fname.Value	= "";
					a_lname.Value	= "";
					a_pname.Value	= "";
					a_gname.Value	= "";
					ssa_audit.SetAttributeNode(a_code);
					ssa_audit.SetAttributeNode(a_name);
					ssb_audit.SetAttributeNode(a_dcode);
					ssb_audit.SetAttributeNode(a_dname);
					ssc_audit.SetAttributeNode(a_fcode);
					ssc_audit.SetAttributeNode(a_fname);
					ssd_audit.SetAttributeNode(a_lcode);
					ssd_audit.SetAttributeNode(a_lname);
					sse_audit.SetAttributeNode(a_pcode);
					sse_audit.SetAttributeNode(a_pname);
					ssg_audit.SetAttributeNode(a_gcode);
					ssg_audit.SetAttributeNode(a_gname);
					ssf_audit.AppendChild(ssa_audit);
					ssf_audit.AppendChild(ssb_audit);
					ssf_audit.AppendChild(ssc_audit);
					ssf_audit.AppendChild(ssd_audit);
					ssf_audit.AppendChild(sse_audit);
					ssf_audit.AppendChild(ssg_audit);
					account.AppendChild(ssf_audit);

					//
					// Compose of VAT only for revenue and expense
					//
					if(Account.IsRevenue(UInt64.Parse(cocElement[0])) || Account.IsExpense(UInt64.Parse(cocElement[0])))
					{
						// A TaxOption with two entries is added only for revenue or expense
						// accounts that are standard, reduced or zero rated.
						if(Account.IsStandardRated(UInt64.Parse(cocElement[0])) || Account.IsReduced(UInt64.Parse(cocElement[0])) || Account.IsZeroRated(UInt64.Parse(cocElement[0])))
						{
							XmlElement ss_txopt = xmlDoc.CreateElement("TaxOption");
							account.AppendChild(ss_txopt);
							XmlElement id_entry = xmlDoc.CreateElement("Entry");
							XmlElement se_entry = xmlDoc.CreateElement("Entry");
							XmlAttribute id_txopt = xmlDoc.CreateAttribute("Id");
							id_entry.SetAttributeNode(id_txopt);

							// The first entry gets Id 1, 2 or 3 and the second 4, 5 or 6 for
							// standard, reduced and zero. Later checks win, as for the VAT
							// attribute. The same numbers 1 to 6 are passed to
							// AddExtendedTaxOption below.
							if(Account.IsStandardRated(UInt64.Parse(cocElement[0])))
							{
								id_txopt.Value = "1";
							}

							if(Account.IsReduced(UInt64.Parse(cocElement[0])))
							{
								id_txopt.Value = "2";
							}

							if(Account.IsZeroRated(UInt64.Parse(cocElement[0])))
							{
								id_txopt.Value = "3";
							}

							XmlAttribute se_txopt = xmlDoc.CreateAttribute("Id");
							se_entry.SetAttributeNode(se_txopt);

							if(Account.IsStandardRated(UInt64.Parse(cocElement[0])))
							{
								se_txopt.Value = "4";
							}

							if(Account.IsReduced(UInt64.Parse(cocElement[0])))
							{
								se_txopt.Value = "5";
							}

							if(Account.IsZeroRated(UInt64.Parse(cocElement[0])))
							{
								se_txopt.Value = "6";
							}

							XmlElement id_ecode = xmlDoc.CreateElement("Code");
							id_entry.AppendChild(id_ecode);
							XmlElement id_ename = xmlDoc.CreateElement("Name");
							id_entry.AppendChild(id_ename);
							XmlElement se_ecode = xmlDoc.CreateElement("Code");
							se_entry.AppendChild(se_ecode);
							XmlElement se_ename = xmlDoc.CreateElement("Name");
							se_entry.AppendChild(se_ename);
							id_ecode.AppendChild(xmlDoc.CreateTextNode(""));
							id_ename.AppendChild(xmlDoc.CreateTextNode(""));
							se_ecode.AppendChild(xmlDoc.CreateTextNode(""));
							se_ename.AppendChild(xmlDoc.CreateTextNode(""));
							ss_txopt.AppendChild(id_entry);
							ss_txopt.AppendChild(se_entry);
						}
					}
				} // if( cocElement.Length >= 3 && cocElement[0].Contains("*") == false && int.Parse(cocElement[0]) != 0 )
			} // foreach(string cocLine in EposdtrlIniFile)

			//
			// Add preferences parameters
			//
			XmlElement rootPreferences = xmlDoc.CreateElement("Preferences");
			// Preferences come after Accounts and hold the wkcfg000.ini flags, each as a Status
			// child with "True" or "False".
			rootFinance.AppendChild(rootPreferences);

			//
			// Preferences for accounting
			//
			XmlElement accParameters = xmlDoc.CreateElement("Accounting");
			rootPreferences.AppendChild(accParameters);

			XmlElement deliveryReceipt = xmlDoc.CreateElement("AllInOneJournal");
			XmlElement status = xmlDoc.CreateElement("Status");
			status.AppendChild(xmlDoc.CreateTextNode(AllInOneJournal ? "True" : "False"));
			deliveryReceipt.AppendChild(status);
			accParameters.AppendChild(deliveryReceipt);

			XmlElement eosd = xmlDoc.CreateElement("HiddenEndOfDay");
			XmlElement a_status = xmlDoc.CreateElement("Status");
			a_status.AppendChild(xmlDoc.CreateTextNode(HiddenEndOfDay ? "True" : "False"));
			eosd.AppendChild(a_status);
			accParameters.AppendChild(eosd);

			XmlElement dcMark = xmlDoc.CreateElement("DiscountMark");
			XmlElement b_status = xmlDoc.CreateElement("Status");
			b_status.AppendChild(xmlDoc.CreateTextNode(DiscountMark ? "True" : "False"));
			dcMark.AppendChild(b_status);
			accParameters.AppendChild(dcMark);

			XmlElement contactLens = xmlDoc.CreateElement("Sunglasses");
			XmlElement c_status = xmlDoc.CreateElement("Status");
			c_status.AppendChild(xmlDoc.CreateTextNode(Sunglasses ? "True" : "False"));
			contactLens.AppendChild(c_status);
			accParameters.AppendChild(contactLens);

			XmlElement netBalneg = xmlDoc.CreateElement("NetAccountingPolicy");
			XmlElement d_status = xmlDoc.CreateElement("Status");
			d_status.AppendChild(xmlDoc.CreateTextNode(NetAccountingPolicy ? "True" : "False"));
			netBalneg.AppendChild(d_status);
			accParameters.AppendChild(netBalneg);

			XmlElement exVLiability = xmlDoc.CreateElement("ExpenseViaLiability");
			XmlElement e_status = xmlDoc.CreateElement("Status");
			e_status.AppendChild(xmlDoc.CreateTextNode(ExpenseViaLiability ? "True" : "False"));
			exVLiability.AppendChild(e_status);
			accParameters.AppendChild(exVLiability);

			XmlElement insDebtor = xmlDoc.CreateElement("InsuranceDebtor");
			XmlElement f_status = xmlDoc.CreateElement("Status");
			f_status.AppendChild(xmlDoc.CreateTextNode(InsuranceDebtor ? "True" : "False"));
			insDebtor.AppendChild(f_status);
			accParameters.AppendChild(insDebtor);

			XmlElement clsShop = xmlDoc.CreateElement("CLensManufacturer");
			XmlElement g_status = xmlDoc.CreateElement("Status");
			g_status.AppendChild(xmlDoc.CreateTextNode(CLensManufacturer ? "True" : "False"));
			clsShop.AppendChild(g_status);
			accParameters.AppendChild(clsShop);

			XmlElement lnsprof = xmlDoc.CreateElement("LensSupplier");
			XmlElement h_status = xmlDoc.CreateElement("Status");
			h_status.AppendChild(xmlDoc.CreateTextNode(LensSupplier ? "True" : "False"));
			lnsprof.AppendChild(h_status);
			accParameters.AppendChild(lnsprof);
			
			
			//
			// Tax configuration information
			//
			XmlElement ruleset = xmlDoc.CreateElement("Tax");
			// Tax is appended after Preferences and holds six extended options numbered 1 to 6.
			rootFinance.AppendChild(ruleset);
			XmlAttribute iversion = xmlDoc.CreateAttribute("Version");
			iversion.Value = "1.0.0";
			ruleset.SetAttributeNode(iversion);

			ruleset.AppendChild(AddExtendedTaxOption(xmlDoc, 1));
			ruleset.AppendChild(AddExtendedTaxOption(xmlDoc, 2));
			ruleset.AppendChild(AddExtendedTaxOption(xmlDoc, 3));
			ruleset.AppendChild(AddExtendedTaxOption(xmlDoc, 4));
			ruleset.AppendChild(AddExtendedTaxOption(xmlDoc, 5));
			ruleset.AppendChild(AddExtendedTaxOption(xmlDoc, 6));

			//
			// Read wkcfg000.ini and wkkonten.ini => MD5
			//			
			if(File.Exists(Env.GetGlobalDataDirectory() + "wkcfg000.ini"))
			{
				// The hashes are taken over the raw file bytes, not the decoded lines, so any byte
				// change in a file, including line endings, changes its hash.
				ConfigurationBytes = File.ReadAllBytes(Env.GetGlobalDataDirectory() + "wkcfg000.ini");
			}
			
			if(File.Exists(Env.GetGlobalDataDirectory() + "wkkonten.ini"))
			{
				ChartOfAccountBytes = File.ReadAllBytes(Env.GetGlobalDataDirectory() + "wkkonten.ini");
			}

			//
			// generate references if initialisation and chart of accounts exit
			//
			if(ConfigurationBytes != null && ChartOfAccountBytes != null)
			{
				//
				// Generate MD5
				//
				string MD5_1 = Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(ConfigurationBytes));
				// MD5 gives 16 bytes, which encode to 24 Base64 characters ending in "==". cfg1
				// holds the wkcfg000.ini hash and cfg2 the wkkonten.ini hash.
				string MD5_2 = Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(ChartOfAccountBytes));

				//
				// Write generated MD5 to configuration tree
				//
				md5_ini.AppendChild(xmlDoc.CreateTextNode(MD5_1));
				md5_ctrl.AppendChild(xmlDoc.CreateTextNode(MD5_2));
			}

			//
			// if configuration file allready exist
			//
			if(File.Exists(sExportFile))
			{
				// An existing output file is deleted before saving, so the new document replaces
				// it completely.
				File.Delete(sExportFile);
			}

			//
			// write into configuration file
			//
			xmlDoc.Save(sExportFile);
			
			// EposCfg.CheckArchive is called with the path only after the file is saved; the end
			// of the conversion is logged after that.
			EposCfg.CheckArchive(sExportFile);
			Environment.EventLog.Information("eposdtrl.xml conversion end");
			
			// Returns true when the account file's lines were read, and false only when
			// EposdtrlIniFile is still null.
			if(EposdtrlIniFile != null)
			{
				return true;
			}
			
			return false;
						
		}
	}
}
