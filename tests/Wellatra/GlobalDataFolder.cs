using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests.Wellatra
{
    /// <summary>
    /// Points HKCU\Software\GARSAVIK\Config\GlobDataPath (how the code finds its data) at a new temp folder
    /// </summary>
    sealed class GlobalDataFolder : IDisposable
    {
        const string Key = @"HKEY_CURRENT_USER\Software\GARSAVIK\Config";
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "wellatra" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        readonly object previous = Registry.GetValue(Key, "GlobDataPath", null);

        public GlobalDataFolder()
        {
            Directory.CreateDirectory(Folder);
            Registry.SetValue(Key, "GlobDataPath", Folder);
        }

        public void Dispose()
        {
            Registry.SetValue(Key, "GlobDataPath", previous ?? "");
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("GlobalData", DisableParallelization = true)]
    public class GlobalDataCollection { }
}
