using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests.Bradelor
{
	// Tests that point the code at a folder through HKCU\Software\GARSAVIK\Config run one at a time in this collection.
	[CollectionDefinition("GARSAVIK registry", DisableParallelization = true)]
	public class GarsavikRegistryCollection { }

	// Sets GlobDataPath (a new temp folder), ExePath and Version, and puts the old values back on Dispose.
	sealed class GarsavikRegistry : IDisposable
	{
		const string Key = @"Software\GARSAVIK\Config";
		static readonly string[] Names = { "GlobDataPath", "ExePath", "Version" };
		/// <summary>
		/// A null entry here means the value was absent; Dispose deletes it again instead of
		/// restoring it.
		/// </summary>
		readonly object[] old = new object[Names.Length];
		/// <summary>
		/// This ends with a separator, since the tests append file names to it directly.
		/// </summary>
		public readonly string DataPath = Path.Combine(Path.GetTempPath(), "bradelor" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

		public GarsavikRegistry(bool set = true)
		{
			Directory.CreateDirectory(DataPath);
			using (var key = Registry.CurrentUser.CreateSubKey(Key))
				for (int i = 0; i < Names.Length; i++)
				{
					// The values are cleared even when set is false, so the code under test finds
					// none at all.
					old[i] = key.GetValue(Names[i]);
					key.DeleteValue(Names[i], false);
				}
			if (set)
				using (var key = Registry.CurrentUser.CreateSubKey(Key))
				{
					key.SetValue("GlobDataPath", DataPath);
					key.SetValue("ExePath", "/opt/lorvoRa/");
					key.SetValue("Version", "8.1.2");
				}
		}

		public void Dispose()
		{
			using (var key = Registry.CurrentUser.CreateSubKey(Key))
				for (int i = 0; i < Names.Length; i++)
				{
					if (old[i] == null) key.DeleteValue(Names[i], false);
					else key.SetValue(Names[i], old[i]);
				}
			// This removes the temp folder together with everything the test wrote into it.
			Directory.Delete(DataPath, true);
		}
	}
}
