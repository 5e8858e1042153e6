using System.IO;
using System.IO.Compression;

namespace lorvoRa.bradelor
{
    public class Zip
    {
        /// <summary>
        /// Extracts every entry of the zip file into the target directory, overwriting existing files
        /// </summary>
        public static void Unzip(string ZipFileName, string TargetDirectory)
        {
            using (ZipArchive archive = ZipFile.OpenRead(ZipFileName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string path = Path.Combine(TargetDirectory, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    if (entry.Name.Length != 0)
                        entry.ExtractToFile(path, true);
                }
            }
        }
    }
}
