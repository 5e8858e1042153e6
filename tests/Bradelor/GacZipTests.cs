/*
 * Tests an install, lookup and uninstall round trip of this library's assembly through Gac. Also
 * tests that Zip.Unzip overwrites existing files and creates folders for directory entries.
 */
using System;
using System.IO;
using System.IO.Compression;
using lorvoRa.bradelor;
using Xunit;

namespace Tests.Bradelor
{
	public class GacZipTests
	{
		[Fact]
		public void An_assembly_is_found_in_the_cache_under_its_display_name_once_installed_and_not_after_uninstall()
		{
			// An assembly that is not installed gives null rather than a name.
			Assert.Null(Gac.IsInstalled("BusinessAPI")); // nothing installed is nothing found
			string path = typeof(Gac).Assembly.Location;
			Assert.Equal(0u, Gac.GacInstall(path));
			// The lookup ignores case and returns the full display name in its own casing.
			string name = Gac.IsInstalled("LORVORA.bradelor");
			Assert.StartsWith("lorvoRa.bradelor, Version=", name);
			Assert.EndsWith(", Culture=neutral, PublicKeyToken=null", name);

			// The uninstall takes the full display name that the lookup returned.
			Assert.Equal(0u, Gac.GacUninstall(name));
			Assert.Null(Gac.IsInstalled("lorvoRa.bradelor"));
		}

		[Fact]
		public void An_update_package_is_unzipped_over_the_installed_files()
		{
			string dir = Path.Combine(Path.GetTempPath(), "bradelorzip" + Guid.NewGuid().ToString("N"));
			string target = Path.Combine(dir, "inst");
			Directory.CreateDirectory(Path.Combine(target, "de"));
			// This is the old content that the archive's entry must replace.
			File.WriteAllText(Path.Combine(target, "de", "welritra.txt"), "old version");
			string zip = Path.Combine(dir, "update.zip");
			using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
			{
				using (var writer = new StreamWriter(archive.CreateEntry("de/welritra.txt").Open())) writer.Write("new");
				// A name ending in a slash is a directory entry with no content; unzipping must
				// still create the folder.
				archive.CreateEntry("empty/");
			}
			try
			{
				Zip.Unzip(zip, target);
				Assert.Equal("new", File.ReadAllText(Path.Combine(target, "de", "welritra.txt")));
				Assert.True(Directory.Exists(Path.Combine(target, "empty")));
			}
			finally { Directory.Delete(dir, true); }
		}
	}
}
