/*
 * Tests EposCfg.ConvertToXml, which turns the legacy wkcfgNNN.ini files in the registry's data
 * folder into eposctrl.xml. Each cash desk in the XML carries a Ref, the Base64 MD5 of its ini
 * file. When a list of earlier Refs is passed, files that still match it are not converted again,
 * and no XML is written.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using lorvoRa.bradelor;
using Xunit;

namespace Tests.Bradelor
{
	[Collection("GARSAVIK registry")]
	public class EposCfgTests
	{
		/// <summary>
		/// Store 1, workplace 2. The later [Bondrucker] section also has a Name key.
		/// </summary>
		const string FrontDesk = "[Zuordnung]\r\nFiliale=1\r\nArbeitsplatz=2\r\nName=Kasse vorne\r\n[Bondrucker]\r\nName=TM-T88\r\n";
		/// <summary>
		/// Store 1, workplace 3, with an EFT terminal whose IP, port and ID are empty. The
		/// [Sonstiges] section has its own Type and Name.
		/// </summary>
		const string BackDesk = "[Zuordnung]\r\nFiliale=1\r\nArbeitsplatz=3\r\nName=Kasse hinten\r\n[EC-Terminal]\r\nType=EFT\r\nComPort=3\r\necIP=\r\necPort=\r\n" +
			"ecPrinterWidth=32\r\necPrinter=EC-Drucker\r\necID=\r\n[Sonstiges]\r\nType=ATM\r\nName=Lager\r\n";

		/// <summary>
		/// Same form as the Ref element: the Base64 text of the MD5 of the file's bytes.
		/// </summary>
		static string Md5(string file) => Convert.ToBase64String(MD5.Create().ComputeHash(File.ReadAllBytes(file)));

		[Fact]
		public void Legacy_ini_files_of_two_cash_desks_and_a_terminal_become_the_cash_desk_xml()
		{
			using (var reg = new GarsavikRegistry())
			{
				File.WriteAllText(reg.DataPath + "wkcfg001.ini", FrontDesk);
				File.WriteAllText(reg.DataPath + "wkcfg002.ini", BackDesk);
				string xml = reg.DataPath + "eposctrl.xml";

				// Null means there are no earlier Refs, so every ini file is converted.
				Assert.True(EposCfg.ConvertToXml(xml, null));

				var root = XDocument.Load(xml).Root;
				// The version comes from the registry value that GarsavikRegistry sets.
				Assert.Equal("8.1.2", root.Element("Version").Value);
				var workplaces = root.Element("Settings").Element("Workplaces");
				Assert.Equal("30", workplaces.Element("ReviewPeriod").Attribute("Days").Value);
				var desks = workplaces.Elements("CashDesk").OrderBy(d => d.Attribute("Id").Value).ToList();
				// The Ids are 1 and 2 even though the workplaces are 2 and 3.
				Assert.Equal(new[] { "1", "2" }, desks.Select(d => d.Attribute("Id").Value));
				Assert.Equal(new[] { "1", "1" }, desks.Select(d => d.Attribute("StoreId").Value));
				Assert.Equal(new[] { "2", "3" }, desks.Select(d => d.Attribute("WorkplaceId").Value));
				// the names of later sections ([Bondrucker], [Sonstiges]) don't overwrite the cash desk's
				Assert.Equal(new[] { "Kasse vorne", "Kasse hinten" }, desks.Select(d => d.Attribute("Name").Value));
				Assert.Equal(Md5(reg.DataPath + "wkcfg002.ini"), desks[1].Element("Ref").Value);

				// The front desk has no [EC-Terminal] section, so its PaymentTerminal element is
				// present but empty.
				Assert.False(desks[0].Element("PaymentTerminal").HasElements);
				var terminal = desks[1].Element("PaymentTerminal");
				Assert.Equal("SIX MPD (Multi Protocol Driver)", terminal.Elements("Device").Single().Value); // Type=ATM of [Sonstiges] is not a device
				Assert.Equal("False", terminal.Element("Device").Attribute("TIM").Value);
				Assert.Equal("3", terminal.Element("Comport").Value);
				Assert.Equal("0.0.0.0", terminal.Element("IPConnectionString").Value);
				Assert.Equal("0000", terminal.Element("IPConnectionPort").Value);
				Assert.Equal("EC-Drucker", terminal.Element("Printer").Element("Name").Value);
				Assert.Equal("32", terminal.Element("Printer").Element("Width").Value); // given before the printer
				Assert.Equal("0", terminal.Element("Id").Value);
			}
		}

		[Fact]
		public void Unchanged_ini_files_are_not_converted_again_and_a_changed_one_is()
		{
			using (var reg = new GarsavikRegistry())
			{
				File.WriteAllText(reg.DataPath + "wkcfg001.ini", FrontDesk);
				File.WriteAllText(reg.DataPath + "wkcfg002.ini", BackDesk);
				string xml = reg.DataPath + "eposctrl.xml";
				Assert.True(EposCfg.ConvertToXml(xml, null));
				// The XML is deleted so that the next calls show, by whether the file reappears,
				// if anything was converted.
				string[] refs = XDocument.Load(xml).Descendants("Ref").Select(r => r.Value).ToArray();
				File.Delete(xml);

				// Both files still match the Refs, so the result is false and nothing is written.
				Assert.False(EposCfg.ConvertToXml(xml, refs));
				Assert.False(File.Exists(xml));

				// The appended line changes the MD5 of the second file, so it no longer matches
				// its Ref.
				File.AppendAllText(reg.DataPath + "wkcfg002.ini", "ecID=7\r\n");
				Assert.True(EposCfg.ConvertToXml(xml, refs));
				Assert.True(File.Exists(xml));
			}
		}
	}
}
