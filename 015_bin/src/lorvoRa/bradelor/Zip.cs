/*
 * Extracts a zip archive with System.IO.Compression. Each entry's fully resolved path is checked
 * against the target directory before anything is written for that entry.
 */
using System;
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
                    // GetFullPath resolves .. segments, so an entry such as ../x.txt resolves
                    // outside the target and fails the prefix test.
                    string path = Path.GetFullPath(Path.Combine(TargetDirectory, entry.FullName));
                    // The appended separator stops a sibling folder such as out2 from passing as
                    // inside out. The test is ordinal and therefore case-sensitive.
                    string root = Path.GetFullPath(TargetDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    if (!path.StartsWith(root, StringComparison.Ordinal))
                        throw new IOException("Zip entry lies outside the target directory: " + entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // Entries with an empty Name are directory entries; for those, only the
                    // CreateDirectory call above runs.
                    if (entry.Name.Length != 0)
                        entry.ExtractToFile(path, true);
                }
            }
        }
    }
}
