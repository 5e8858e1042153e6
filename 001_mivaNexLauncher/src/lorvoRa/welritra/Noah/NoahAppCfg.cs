/*
 * Keeps the launcher's settings in one XML document that is loaded from a file in a folder chosen
 * by the caller, or built with defaults and saved to that file when it is missing. Every method
 * reads or edits the same in-memory tree under the root element lorvoRa. The Settings child holds
 * flags and Base64-encoded text, Permissions holds the permission definitions, and MobileApps
 * holds one App entry per module id. The mobile-app and permission methods save the file as soon
 * as they change it. The scalar setters only change memory and report whether the value differed,
 * so a caller must call Write afterwards to keep their changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;


namespace lorvoRa.welritra.Noah
{ 
    /// <summary>
    /// Each instance is bound to one file path when it is built. Two instances on the same file
    /// hold separate trees, and whichever saves last overwrites the other's changes.
    /// </summary>
    public class NoahAppCfg
    {
        /// <summary>
        /// The in-memory document that every getter reads and every setter edits. It is set once in
        /// the constructor and is never null afterwards.
        /// </summary>
        XDocument Settings;
        /// <summary>
        /// Builds the shared settings folder: two fixed subfolder names under the machine-wide
        /// application data folder. It ends with a backslash so that it can be passed straight to
        /// the constructor, which joins folder and file name by plain string concatenation.
        /// </summary>
        public static string CommonAppDataPath()
        {
            // Path.Combine does not add a trailing separator, so the backslash is appended here by
            // hand. Without it, the constructor would fuse the last folder name and the file name
            // into one segment.
            string appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GARSAVIK", "Noah") + "\\";
            return appData;
        }
        /// <summary>
        /// Only the bare file name, with no folder. The constructor adds it to whatever folder it
        /// is given, so the same name is used in any folder.
        /// </summary>
        public static string CommonAppDataFile() 
        {
            return "lorvoRa.NoahMobile.xml";
        }
        /// <summary>
        /// Rebuilds the same path as CommonAppDataPath and only tests whether that directory
        /// exists. It does not create the directory, and it does not check for the XML file inside
        /// it.
        /// </summary>
        public static bool CommonAppDataPathExists() 
        {
            string appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GARSAVIK", "Noah") + "\\";
            return Directory.Exists(appData);
        }

        /// <summary>
        /// Full path of the settings file: the folder passed to the constructor followed by
        /// CommonAppDataFile(). Every Save call in the class writes to this path.
        /// </summary>
        string XmlFile;

        /// <summary>
        /// Folder must end with a directory separator, as CommonAppDataPath() does, because it is
        /// joined by plain concatenation. If the folder does not exist, the first Save throws. An
        /// existing file that is not well-formed XML makes XDocument.Load throw, and no defaults
        /// are used in that case.
        /// </summary>
        public NoahAppCfg(string Folder)
        {
            // Plain concatenation, not Path.Combine. With a folder "C:\x" and no trailing
            // separator, the result is "C:\xlorvoRa.NoahMobile.xml".
            XmlFile = Folder + CommonAppDataFile();
            // The existing file is loaded as it is, with no merging of defaults. Any element or
            // attribute that is missing from it stays missing, and the methods below that do not
            // use ?. will throw when they reach it.
            if (File.Exists(XmlFile))
            {
                Settings = XDocument.Load(XmlFile);
            }//load
            else
            {
                // The default tree has the root lorvoRa with three children in this order.
                // Settings holds the IsCloud, IsLAN and DefaultAccessLevel attributes and the
                // Support, Alias, Proxy, DataCentre, User and Agreement elements. Permissions
                // holds 26 Permission definitions with Ids 1 to 26. MobileApps starts empty.
                // DefaultAccessLevel is stored as the enum's text form, Limited, which is the same
                // text that DefaultAccessLevel() matches. All the text attributes start empty, and
                // DataCentre Id starts at 0.
                Settings = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                new XElement("lorvoRa",
                                            new XAttribute("Noah", "04.09.01.4163"),
                                            new XAttribute("Version", "1.0.0.0"),
                                                new XElement("Settings",
                                                            new XAttribute("IsCloud", "False"),
                                                            new XAttribute("IsLAN", "False"),
                                                            new XAttribute("DefaultAccessLevel", AppAccessLevel.Limited),
                                                               new XElement("Support",
                                                                    new XAttribute("Email", "")),
                                                               new XElement("Alias",
                                                                    new XAttribute("Name", "")),
                                                                    new XElement("Proxy",
                                                                        new XAttribute("UseProxy", "False"),
                                                                        new XAttribute("Host", ""),
                                                                        new XAttribute("Port", "")),
                                                                    new XElement("DataCentre",
                                                                        new XAttribute("Id", 0)),
                                                                    new XElement("User",
                                                                        new XAttribute("Login", ""),
                                                                        new XAttribute("Password", "")),
                                                                        new XElement("Agreement",
                                                                        new XAttribute("Date", ""),
                                                                        new XAttribute("Name", ""),
                                                                        new XAttribute("Company", ""),
                                                                        new XAttribute("Title", ""),
                                                                        new XAttribute("Email", ""))),
                                                                        new XElement("Permissions",
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "1"),
                                                                                new XElement("Name", "ActivePatient"),
                                                                                new XElement("Type", "Int16"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "0")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "2"),
                                                                                new XElement("Name", "FirstName"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "True"),
                                                                                new XElement("Default", "True"),
                                                                                new XElement("ReadOnly", "True"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "3"),
                                                                                new XElement("Name", "MiddleName"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "4"),
                                                                                new XElement("Name", "LastName"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "True"),
                                                                                new XElement("Default", "True"),
                                                                                new XElement("ReadOnly", "True"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "5"),
                                                                                new XElement("Name", "Gender"),
                                                                                new XElement("Type", "Int16"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "True"),
                                                                                new XElement("ReadOnly", "True"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "0")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "6"),
                                                                                new XElement("Name", "BirthDate"),
                                                                                new XElement("Type", "DateTime"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "True"),
                                                                                new XElement("ReadOnly", "True"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "0")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "7"),
                                                                                new XElement("Name", "Salutation"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "8"),
                                                                                new XElement("Name", "Title"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "9"),
                                                                                new XElement("Name", "Address1"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "10"),
                                                                                new XElement("Name", "Address2"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "11"),
                                                                                new XElement("Name", "Address3"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "12"),
                                                                                new XElement("Name", "Province"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "13"),
                                                                                new XElement("Name", "Zip"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "20")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "14"),
                                                                                new XElement("Name", "City"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "15"),
                                                                                new XElement("Name", "Country"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "16"),
                                                                                new XElement("Name", "HomePhone"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "17"),
                                                                                new XElement("Name", "WorkPhone"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "18"),
                                                                                new XElement("Name", "MobilePhone"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "19"),
                                                                                new XElement("Name", "EMail"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "50")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "20"),
                                                                                new XElement("Name", "SSNumber"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "20")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "21"),
                                                                                new XElement("Name", "Physician"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "22"),
                                                                                new XElement("Name", "Referral"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "23"),
                                                                                new XElement("Name", "Insurance1"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "24"),
                                                                                new XElement("Name", "Insurance2"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "25"),
                                                                                new XElement("Name", "Other1"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30")),
                                                                            new XElement("Permission",
                                                                                new XElement("Id", "26"),
                                                                                new XElement("Name", "Other2"),
                                                                                new XElement("Type", "String"),
                                                                                new XElement("Required", "False"),
                                                                                new XElement("Default", "False"),
                                                                                new XElement("ReadOnly", "False"),
                                                                                new XElement("MinLength", "0"),
                                                                                new XElement("MaxLength", "30"))),
                                                                        new XElement("MobileApps"))
                                                            );
                // The new defaults are written to disk at once, so the next constructor call on
                // the same folder takes the load branch instead of building defaults again.
                Settings.Save(XmlFile);   
           }//create
        }//constructor

        /// <summary>
        /// Saves the whole tree, including any unsaved changes from the Enable*, Set* and DelAlias
        /// methods, which do not save on their own.
        /// </summary>
        public void Write()
        {
            Settings.Save(XmlFile);
        }

        /// <summary>
        /// Turns each App element under MobileApps into a MobileAppData. Permission is always left
        /// null, and the AccessLevel element is not read, so a caller needs GetMobileAppPermissions
        /// to get an app's permission ids.
        /// </summary>
        public MobileAppData[] GetMobileAppsData()
        {
            List<MobileAppData> list = new List<MobileAppData>();
            // The ?. chain gives null when the root or MobileApps is missing, instead of throwing.
            var mapps = Settings.Element("lorvoRa")?.Element("MobileApps")?.Elements("App");
            // The loop runs only when at least one App element exists. Otherwise the method
            // returns an empty array rather than null.
            if (mapps!=null &&  1 <= mapps.Count())
            {
                // Each App must have Type, ModuleId, Name, Version and AcceptStatus children, and
                // ModuleId must be an integer. A missing child or a non-numeric id throws, and
                // nothing is returned.
                foreach (XElement e in mapps)
                    list.Add(new MobileAppData()
                    {
                        Type=e.Element("Type").Value,
                        ModuleId = Int32.Parse(e.Element("ModuleId").Value),
                        Name = e.Element("Name").Value,
                        Version = e.Element("Version").Value,
                        AcceptStatus = e.Element("AcceptStatus").Value,
                        Permission=null
                    });
            }
            // The array keeps the same order as the App elements in the file.
            return list.ToArray();
        }
        /// <summary>
        /// Reads every Permission definition under Permissions into an AppPermissionSet, in file
        /// order. PutMobileAppPermissions uses the length of this array to tell full access from
        /// limited access.
        /// </summary>
        public AppPermissionSet[] GetAppPermissions()
        {
            List<AppPermissionSet> list = new List<AppPermissionSet>();
            // A file without Permissions gives an empty array, not an exception.
            var perms = Settings.Element("lorvoRa")?.Element("Permissions")?.Elements("Permission");
            if (perms != null)
            {
                // Boolean.Parse accepts "True" and "False" in any letter case, which matches what
                // PutAppPermission writes with bool.ToString(). A missing child or text that does
                // not parse throws for the whole call.
                foreach (XElement e in perms)
                    list.Add(new AppPermissionSet()
                    {
                        Type  = e.Element("Type").Value,
                        Id = Int32.Parse(e.Element("Id").Value),
                        Name = e.Element("Name").Value,
                        Required = Boolean.Parse(e.Element("Required").Value),
                        Default = Boolean.Parse(e.Element("Default").Value),
                        ReadOnly = Boolean.Parse(e.Element("ReadOnly").Value),
                        MinLength = Int32.Parse(e.Element("MinLength").Value),
                        MaxLength = Int32.Parse(e.Element("MaxLength").Value)
                    });
            }
            return list.ToArray();
        }
        /// <summary>
        /// Replaces any App entry that has the same ModuleId with a fresh one, so there is at most
        /// one entry per id. The fresh entry has empty Permissions, so registering again clears the
        /// app's stored permission ids. The access level is stored as text. Full and Limited map to
        /// their own names, and any other enum value becomes None. The file is saved at once. The
        /// removal parses every existing ModuleId, so a non-numeric one throws before anything
        /// changes.
        /// </summary>
        public void RegisterMobileAppData(string AppType, string  AcceptStatus, int ModuleId, string Name, string Version, AppAccessLevel AccessLevel)
        {
            //Delete a Key with the same ModuleId
            Settings.Element("lorvoRa").Element("MobileApps").Elements("App").Where((e) => Int32.Parse(e.Element("ModuleId").Value) == ModuleId).Remove();
            //(Re)Add Key
            XElement newElement = new XElement(new XElement("App",
                                                new XElement("Type", AppType),
                                                new XElement("ModuleId", ModuleId.ToString()),
                                                new XElement("Name", Name),
                                                new XElement("AccessLevel", (AppAccessLevel.Full == AccessLevel) ? "Full"
                                                                    : (AppAccessLevel.Limited == AccessLevel) ? "Limited" : "None"),
                                                new XElement("Version", Version),
                                                new XElement("AcceptStatus", AcceptStatus),
                                                new XElement("Permissions", "")
                                                ));
            // The new entry goes at the end of MobileApps, so an app that is registered again
            // moves to the end of the list that GetMobileAppsData returns.
            Settings.Element("lorvoRa").Element("MobileApps").Add(newElement);
            // Saving here makes the registration permanent at once, unlike the scalar setters that
            // wait for Write.
            Settings.Save(XmlFile);    
        }
        /// <summary>
        /// Removes every App with this ModuleId and saves. An id that is not present leaves the
        /// tree unchanged, but the file is still saved.
        /// </summary>
        public void UnRegisterMobileAppData(int ModuleId)
        {
            //Delete a Key with the same ModuleId
            Settings.Element("lorvoRa").Element("MobileApps").Elements("App").Where((e) => Int32.Parse(e.Element("ModuleId").Value) == ModuleId).Remove();
            // The save also writes out any unsaved scalar changes that are waiting in memory.
            Settings.Save(XmlFile);
        }

        /// <summary>
        /// Reads an app's stored permission ids from its Permissions text, which is a
        /// comma-separated list. For example, "2,4,19" gives [2, 4, 19]. An unknown ModuleId, a
        /// missing Permissions element, or empty text all give an empty array.
        /// </summary>
        public int[] GetMobileAppPermissions(int ModuleId)
        {
            // SingleOrDefault throws if two App elements share the ModuleId. RegisterMobileAppData
            // keeps ids unique, but an edited file might not.
            var app = Settings.Element("lorvoRa").Element("MobileApps").Elements("App")?.Where((e) => 
                Int32.Parse(e.Element("ModuleId").Value) == ModuleId).SingleOrDefault();

            // Empty Permissions text is the state that RegisterMobileAppData and
            // DelMobileAppPermissions leave behind, and it means no ids.
            if (app != null && app.Element("Permissions") != null
              && String.IsNullOrEmpty(app.Element("Permissions").Value) == true)
            {
                return new int[0];
            }
            else if (app != null && app.Element("Permissions") != null
                     && String.IsNullOrEmpty(app.Element("Permissions").Value) == false)
            {
                // Each part is parsed with Int32.Parse, so a trailing comma or a space in the text
                // throws. For example, "1,2," fails on the empty last part.
                return app.Element("Permissions").Value.Split(',').Select(i => Int32.Parse(i)).ToArray();
            }
            else
            {
                // This is reached when the app is not registered or has no Permissions element.
                return (new int[0]);
            }
        }

        /// <summary>
        /// Withdraws an app's permissions: AccessLevel becomes None and the id list is emptied. The
        /// App entry itself stays, and the file is saved even when the ModuleId is unknown.
        /// </summary>
        public void DelMobileAppPermissions(int ModuleId)
        {
            // Same lookup as GetMobileAppPermissions. A duplicate ModuleId throws here.
            var app =  Settings.Element("lorvoRa").Element("MobileApps").Elements("App")?.Where((e) => 
                Int32.Parse(e.Element("ModuleId").Value) == ModuleId).SingleOrDefault();
            // The element is only set when it already exists, so this method never adds a missing
            // AccessLevel.
            if (app != null && app.Element("AccessLevel") != null)
            {
                app.SetElementValue("AccessLevel", "None");
            }
            // The list is emptied rather than removed, so GetMobileAppPermissions afterwards
            // returns an empty array through its first branch.
            if (app != null && app.Element("Permissions") != null)
            {
                app.SetElementValue("Permissions", "");
            }
            // Saving here also persists any pending scalar changes.
            Settings.Save(XmlFile);
        }

        /// <summary>
        /// Stores the granted permission ids for a registered app and derives its access level from
        /// the count alone. If the number of ids equals the number of Permission definitions, the
        /// level is Full. Any other count, including zero, gives Limited. Null gives None and
        /// leaves the old id list in place. The ModuleId must already be registered, or the first
        /// SetElementValue call dereferences null.
        /// </summary>
        public void PutMobileAppPermissions(int ModuleId, int[] PermissionIds)
        {
            // Modname is the App element, not a name. It is null when no App has this ModuleId.
            var Modname = Settings.Element("lorvoRa").Element("MobileApps").Elements("App")?.Where((e) =>
                Int32.Parse(e.Element("ModuleId").Value) == ModuleId).SingleOrDefault();

            // Only the length of the definitions is used. The ids themselves are not checked
            // against the definitions, so 26 arbitrary ids still count as full access.
            AppPermissionSet[] ps = GetAppPermissions();
            // Worked case: with the 26 default definitions, passing ids 1 to 26 gives Full, and
            // passing [2, 4] gives Limited.
            if (PermissionIds != null && ps.Length == PermissionIds.Length)
            {
                // SetElementValue adds the AccessLevel and Permissions children when they are
                // missing, so this works even on a hand-written App entry.
                Modname.SetElementValue("AccessLevel", "Full");
                Modname.SetElementValue("Permissions", String.Join(",", PermissionIds.Select( p => p.ToString()).ToArray()));                           
            }
            else if (PermissionIds != null && ps.Length != PermissionIds.Length)
            {
                // An empty, non-null array also lands here. It gives Limited with empty
                // Permissions text.
                Modname.SetElementValue("AccessLevel", "Limited");
                Modname.SetElementValue("Permissions", String.Join(",", PermissionIds.Select( p => p.ToString()).ToArray()));
            }
            else 
            {
                // A null array changes only the level. Any earlier id list is kept, so
                // GetMobileAppPermissions may still return ids for an app whose level is None.
                Modname.SetElementValue("AccessLevel", "None");
            }
            // The file is saved on every path.
            Settings.Save(XmlFile);
        }

        /// <summary>
        /// Adds a Permission definition or replaces one by Id, then saves. Replacing moves the
        /// definition to the end of the list, which changes the order that GetAppPermissions
        /// returns. Adding or removing definitions changes the count that PutMobileAppPermissions
        /// compares against, so an app stored as Full is not re-rated.
        /// </summary>
        public void PutAppPermission(int PermissionId, string Name, string Type, bool Required, bool Default, bool ReadOnly,
                                     int MinLength, int MaxLength)
        {
            //Delete a Permission with the same Id
            Settings.Element("lorvoRa").Element("Permissions").Elements("Permission").Where((e) 
                  => Int32.Parse(e.Element("Id").Value) == PermissionId).Remove();

            // Booleans are written with bool.ToString(), which gives "True" or "False", and
            // GetAppPermissions parses those back.
            XElement newElement = new XElement(new XElement("Permission",
                                                new XElement("Id", PermissionId.ToString() ),
                                                new XElement("Name", Name),
                                                new XElement("Type", Type),
                                                new XElement("Required", Required.ToString()),
                                                new XElement("Default", Default.ToString()),
                                                new XElement("ReadOnly", ReadOnly.ToString()),
                                                new XElement("MinLength", MinLength.ToString()),
                                                new XElement("MaxLength", MaxLength.ToString())
                                                ));
            // This throws when the loaded file has no Permissions element. The method does not
            // create one.
            Settings.Element("lorvoRa").Element("Permissions").Add(newElement);
            // The file is saved at once, together with any pending scalar changes.
            Settings.Save(XmlFile);
        }

        /// <summary>
        /// Removes every definition with this Id and saves. App entries that list the Id in their
        /// Permissions text keep it.
        /// </summary>
        public void DelAppPermission(int PermissionId)
        {
            // Every existing Id is parsed, so one non-numeric Id throws before anything is
            // removed.
            Settings.Element("lorvoRa").Element("Permissions").Elements("Permission").Where((e) =>
                Int32.Parse(e.Element("Id").Value) == PermissionId).Remove();
            // The file is saved even when no definition matched.
            Settings.Save(XmlFile);
        }

        /// <summary>
        /// Reads the IsCloud attribute. A missing attribute passes null to Boolean.Parse, and text
        /// that is not a boolean makes it throw. The catch turns both cases into false.
        /// </summary>
        public bool IsCloudEnabled()
        {
            try
            {
                // The catch also covers a missing root or Settings element, because any exception
                // in this chain becomes false.
                return Boolean.Parse(Settings.Element("lorvoRa").Element("Settings").Attribute("IsCloud")?.Value);
            }
            catch (Exception e)
            {
                // False here cannot be told apart from a stored "False".
                return false;
            }
        }

        /// <summary>
        /// Writes IsCloud in memory only and returns whether the requested value differs from what
        /// IsCloudEnabled() read. For example, an unreadable value counts as false, so asking for
        /// false returns false. Call Write to persist the change.
        /// </summary>
        public bool EnableCloud(bool ToSet)
        {
            bool HasChanged = false;
            // The comparison runs before the write, so the result reflects the old state.
            if (IsCloudEnabled() != ToSet) HasChanged = true;

            // Unlike the read, this has no ?. and no catch, so a missing IsCloud attribute throws
            // here.
            Settings.Element("lorvoRa").Element("Settings").Attribute("IsCloud").Value = ToSet.ToString();
            return HasChanged;
        }

        /// <summary>
        /// Same pattern as IsCloudEnabled, applied to the IsLAN attribute. Anything unreadable
        /// counts as false.
        /// </summary>
        public bool IsLanEnabled()
        {
            try
            {
                return Boolean.Parse(Settings.Element("lorvoRa").Element("Settings").Attribute("IsLAN")?.Value);
            }
            catch (Exception e)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Same pattern as EnableCloud, applied to IsLAN. The change stays in memory until Write,
        /// and the result compares against the old value.
        /// </summary>
        public bool EnableLan(bool ToSet)
        {
            bool HasChanged = false;
            if (IsLanEnabled() != ToSet) HasChanged = true;

            Settings.Element("lorvoRa").Element("Settings").Attribute("IsLAN").Value = ToSet.ToString();
            return HasChanged;
        }

        /// <summary>
        /// Reads the UseProxy flag of the Proxy element. A missing element, a missing attribute or
        /// text that is not a boolean all give false.
        /// </summary>
        public bool UseProxy()
        {
            try
            {
                // This chain has no ?. steps, so a missing node surfaces as an exception, which
                // the catch turns into false.
                return Boolean.Parse(Settings.Element("lorvoRa").Element("Settings").Element("Proxy").Attribute("UseProxy").Value);
            }
            catch (Exception ex){
                return false;
            }
        }

        /// <summary>
        /// Reads the Proxy Port as an integer. The default empty text makes Int32.Parse throw, so
        /// an unset port reads as 0.
        /// </summary>
        public int ProxyPort()
        {
            try
            {
                // Values above Int32.MaxValue or text that is not numeric also end in the catch
                // and read as 0.
                return Int32.Parse(Settings.Element("lorvoRa").Element("Settings").Element("Proxy").Attribute("Port").Value);
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the DataCentre Id. Text that cannot be read becomes 0, which is also the default
        /// and the value that SetCloudDataCentreId falls back to.
        /// </summary>
        public int CloudDataCentreId()
        {
            try
            {
                return Int32.Parse(Settings.Element("lorvoRa").Element("Settings").Element("DataCentre").Attribute("Id").Value);
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// The login is stored as Base64 of its UTF-8 bytes. The stored text is decoded back here,
        /// and text that cannot be decoded, or a missing element, gives an empty string.
        /// </summary>
        public string UserLogin()
        {
            try
            {
                // Convert.FromBase64String throws on null and on malformed input, and both cases
                // land in the catch.
                return Encoding.UTF8.GetString(Convert.FromBase64String(Settings.Element("lorvoRa").Element("Settings").Element("User")?.Attribute("Login")?.Value));
            }
            catch (Exception e)
            {
                return "";
            }
        }

        /// <summary>
        /// An agreement counts as present when the Date attribute is non-empty. A missing Agreement
        /// element or Date attribute counts as absent, because the ?. steps give null.
        /// </summary>
        public bool AgreementExists()
        {
            // Only the Date is checked. Name, Company, Title and Email may be filled while this
            // still returns false.
            if (String.IsNullOrEmpty(Settings.Element("lorvoRa").Element("Settings").Element("Agreement")?.Attribute("Date")?.Value))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Parses the stored Date as fixed positions in the form dd.MM.yyyy, which is the form
        /// SetAgreementDate writes. It returns null when no date is stored.
        /// </summary>
        public DateTime? DateOfAgreement()
        {
            // This guard means s is non-null and non-empty below.
            if (!AgreementExists()) return null;
            var s = Settings.Element("lorvoRa").Element("Settings").Element("Agreement")?.Attribute("Date")?.Value;
            // Positions: Substring(0,2) is the day, (3,2) the month and (6,4) the year. The
            // separators are skipped rather than checked. Text shorter than 10 characters, or with
            // digits in other places, throws, and this method has no catch.
            return new DateTime(Int32.Parse(s.Substring(6,4)), Int32.Parse(s.Substring(3,2)), Int32.Parse(s.Substring(0,2)));
        }

        /// <summary>
        /// Writes the agreement date in memory as dd.MM.yyyy and returns whether it differs from
        /// the stored one. A null Date formats as an empty string, which makes AgreementExists()
        /// false afterwards. The change is not saved until Write.
        /// </summary>
        public bool SetAgreementDate(DateTime? Date)
        {
            bool HasChanged = false;
            // DateOfAgreement runs outside the try, so a stored date that cannot be parsed throws
            // from here. The comparison is on DateTime? values, so null against null counts as
            // unchanged.
            if (DateOfAgreement() != Date) HasChanged = true;
            try
            {
                // The dots are literal characters in this custom format and do not depend on the
                // culture, so the output matches the positions that DateOfAgreement reads. The ?.
                // steps make this do nothing when Agreement or Date is missing.
                Settings.Element("lorvoRa").Element("Settings").Element("Agreement")?.Attribute("Date")?.SetValue(
                        String.Format("{0:dd.MM.yyyy}", Date));
            }
            catch (Exception e)
            {
                // False here means the write failed, but it looks the same as "unchanged".
                return false;
            }          
            return HasChanged;
        }

        /// <summary>
        /// Stores the login as Base64 of its UTF-8 bytes, in memory only, and reports whether the
        /// decoded old value differed. A null Login makes Encoding.GetBytes throw before the
        /// attribute changes.
        /// </summary>
        public bool SetUserLogin(string Login)
        {
            bool HasChanged = false;
            if (UserLogin() != Login) HasChanged = true;
            // There is no ?. here, so a file without a User element or Login attribute throws.
            Settings.Element("lorvoRa").Element("Settings").Element("User").Attribute("Login").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(Login));
            return HasChanged;
        }

        /// <summary>
        /// Same decoding as UserLogin, applied to the Password attribute. Text that cannot be
        /// decoded, or a missing node, gives an empty string.
        /// </summary>
        public string UserPassword()
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(Settings.Element("lorvoRa").Element("Settings").Element("User")?.Attribute("Password")?.Value));
            }
            catch (Exception e)
            {
                return "";
            }
        }

        /// <summary>
        /// Same as SetUserLogin for the Password attribute: Base64 of UTF-8, kept in memory until
        /// Write.
        /// </summary>
        public bool SetUserPassword(string Password)
        {
            bool HasChanged = false;
            if (UserPassword() != Password) HasChanged = true;
            Settings.Element("lorvoRa").Element("Settings").Element("User").Attribute("Password").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(Password));
            return HasChanged;
        }

        /// <summary>
        /// Writes the port as decimal text and compares it with ProxyPort(). An unreadable stored
        /// port reads as 0, so setting 0 then returns false. No range check is made.
        /// </summary>
        public bool SetProxyPort(int Port)
        {
            bool HasChanged = false;
            if (ProxyPort() != Port) HasChanged = true;
            Settings.Element("lorvoRa").Element("Settings").Element("Proxy").Attribute("Port").Value = Port.ToString();
            return HasChanged;
        }

        /// <summary>
        /// Only 0 and 1 are stored. Any other id writes "0". The returned flag compares the
        /// requested id, not the stored one. For example, with 0 stored, a request for 5 returns
        /// true while 0 stays stored.
        /// </summary>
        public bool SetCloudDataCentreId(int CentreId)
        {
            bool HasChanged = false;
            if (CloudDataCentreId() != CentreId) HasChanged = true;
            
            // The range check is inclusive at both ends, so negative ids also fall back to "0".
            if (0 <= CentreId && CentreId <= 1)
                Settings.Element("lorvoRa").Element("Settings").Element("DataCentre").Attribute("Id").Value = CentreId.ToString();
            else
               Settings.Element("lorvoRa").Element("Settings").Element("DataCentre").Attribute("Id").Value = "0";
            // The change is held in memory until Write.
            return HasChanged;
        }

        /// <summary>
        /// Decodes the Proxy Host from Base64 of UTF-8. There is no catch here, so a missing
        /// attribute (null) or malformed text throws to the caller.
        /// </summary>
        public string ProxyHost()
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(Settings.Element("lorvoRa").Element("Settings").Element("Proxy").Attribute("Host")?.Value));
        }

        /// <summary>
        /// The old host is decoded first, so a stored value that cannot be decoded makes this
        /// setter throw before it writes. The new host is encoded the same way and kept in memory
        /// until Write.
        /// </summary>
        public bool SetProxyHost(string Host)
        {
            bool HasChanged = false;
            if (ProxyHost() != Host) HasChanged = true;
            Settings.Element("lorvoRa").Element("Settings").Element("Proxy").Attribute("Host").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(Host));
            return HasChanged;
        }


        /// <summary>
        /// Decodes the Agreement Name attribute from Base64 of UTF-8. Like the other Agreement and
        /// Support getters below, it has no catch, so a missing node or malformed text throws.
        /// </summary>
        public string Name()
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(Settings.Element("lorvoRa").Element("Settings").Element("Agreement").Attribute("Name")?.Value));
        }

        /// <summary>
        /// Decodes the Agreement Email. This is separate from the Support Email that SupportEmail()
        /// reads.
        /// </summary>
        public string Email()
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(Settings.Element("lorvoRa").Element("Settings").Element("Agreement").Attribute("Email")?.Value));
        }

        /// <summary>
        /// Decodes the Email attribute of the Support element, not of Agreement.
        /// </summary>
        public string SupportEmail()
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(Settings.Element("lorvoRa").Element("Settings").Element("Support").Attribute("Email")?.Value));
        }

        /// <summary>
        /// Decodes the Agreement Title attribute.
        /// </summary>
        public string Title()
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(Settings.Element("lorvoRa").Element("Settings").Element("Agreement").Attribute("Title")?.Value));
        }

        /// <summary>
        /// Decodes the Agreement Company attribute.
        /// </summary>
        public string Company()
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(Settings.Element("lorvoRa").Element("Settings").Element("Agreement").Attribute("Company")?.Value));
        }

        /// <summary>
        /// this.Name() is needed because the parameter hides the method name. The old value is
        /// decoded first, so a stored value that cannot be decoded throws before the write. The
        /// write stays in memory until Write.
        /// </summary>
        public bool SetName(string Name)
        {
            bool HasChanged = false;
            if (this.Name() != Name) HasChanged = true;
            Settings.Element("lorvoRa").Element("Settings").Element("Agreement").Attribute("Name").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(Name));
            return HasChanged;
        }

        /// <summary>
        /// Compares the new value with the decoded Agreement Email, then stores Base64 of its UTF-8
        /// bytes. A null Mail throws in GetBytes.
        /// </summary>
        public bool SetEmail(string Mail)
        {
            bool HasChanged = false;
            if (Email() != Mail) HasChanged = true;
            Settings.Element("lorvoRa").Element("Settings").Element("Agreement").Attribute("Email").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(Mail));
            return HasChanged;
        }

        /// <summary>
        /// Same pattern as SetEmail, but it targets Support Email, which SupportEmail() reads back.
        /// </summary>
        public bool SetSupportEmail(string Mail)
        {
            bool HasChanged = false;
            if (SupportEmail() != Mail) HasChanged = true;
            Settings.Element("lorvoRa").Element("Settings").Element("Support").Attribute("Email").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(Mail));
            return HasChanged;
        }

        /// <summary>
        /// Same pattern for the Agreement Title. The this. prefix separates the Title() method from
        /// the parameter.
        /// </summary>
        public bool SetTitle(string Title)
        {
            bool HasChanged = false;
            if (this.Title() != Title) HasChanged = true;
            Settings.Element("lorvoRa").Element("Settings").Element("Agreement").Attribute("Title").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(Title));
            return HasChanged;
        }

        /// <summary>
        /// Same pattern for the Agreement Company. The this. prefix separates the Company() method
        /// from the parameter.
        /// </summary>
        public bool SetCompany(string Company)
        {
            bool HasChanged = false;
            if (this.Company() != Company) HasChanged = true;
            Settings.Element("lorvoRa").Element("Settings").Element("Agreement").Attribute("Company").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(Company));
            return HasChanged;
        }

        /// <summary>
        /// Writes the UseProxy flag as "True" or "False" in memory and compares it with UseProxy().
        /// An unreadable flag counts as false there.
        /// </summary>
        public bool EnableProxy(bool IsProxy)
        {
            bool HasChanged = false;
            if (UseProxy() != IsProxy) HasChanged = true;
            Settings.Element("lorvoRa").Element("Settings").Element("Proxy").Attribute("UseProxy").Value = IsProxy.ToString();
            return HasChanged;
        }

        /// <summary>
        /// Decodes the Alias Name. The chain has no ?., so a missing Alias element or Name
        /// attribute throws, as does malformed Base64.
        /// </summary>
        public string Alias()
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(Settings.Element("lorvoRa").Element("Settings").Element("Alias").Attribute("Name").Value));
        }

        /// <summary>
        /// SetValue on the attribute has the same effect here as assigning Value. The old alias is
        /// decoded first for the comparison, and the change stays in memory until Write.
        /// </summary>
        public bool SetAlias(string Alias)
        {
            bool HasChanged = false;
            if (this.Alias() != Alias) HasChanged = true;
            Settings.Element("lorvoRa").Element("Settings").Element("Alias").Attribute("Name").SetValue(Convert.ToBase64String(Encoding.UTF8.GetBytes(Alias)));
            return HasChanged;
        }

        /// <summary>
        /// Empties the Alias Name in memory only. It reports nothing, and the change needs Write to
        /// reach the file.
        /// </summary>
        public void DelAlias()
        {
            Settings.Element("lorvoRa").Element("Settings").Element("Alias").Attribute("Name").SetValue("");
        }

        /// <summary>
        /// Maps the stored text back to the enum. Only the exact, case-sensitive texts Full and
        /// Limited are recognised. A missing attribute, or any other text, gives None.
        /// </summary>
        public AppAccessLevel DefaultAccessLevel()
        {
            // A missing attribute gives null through ?., and a switch on a null string takes the
            // default branch.
            switch (Settings.Element("lorvoRa").Element("Settings").Attribute("DefaultAccessLevel")?.Value) 
            {
                case "Full": return AppAccessLevel.Full;
                case "Limited": return AppAccessLevel.Limited;
                default: return AppAccessLevel.None;
            }
        }

        /// <summary>
        /// Stores the default level as text in memory and returns whether it differs from what
        /// DefaultAccessLevel() read. The change needs Write to persist.
        /// </summary>
        public bool SetDefaultAccessLevel(AppAccessLevel Default)
        {
            bool HasChanged = false;
            if (this.DefaultAccessLevel() != Default) HasChanged = true;
            // "None" is written first so that any enum value the switch does not list ends up
            // stored as None, which is the same result DefaultAccessLevel() would give for it.
            Settings.Element("lorvoRa").Element("Settings").Attribute("DefaultAccessLevel").Value = "None";
            switch (Default)
            {
                case AppAccessLevel.Full: Settings.Element("lorvoRa").Element("Settings").Attribute("DefaultAccessLevel").Value = "Full"; break;
                case AppAccessLevel.Limited: Settings.Element("lorvoRa").Element("Settings").Attribute("DefaultAccessLevel").Value = "Limited"; break;
            }
            return HasChanged;
        }

    }
}
