/*
 * Prints a list of entries. ESR3HtmlBuilder renders the collection to HTML, which is written to
 * camt.html in the folder given by Path.GetDirectoryName of the program directory. The file is
 * printed through the external iBrowso.exe and then deleted. An empty collection or empty HTML
 * produces nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace lorvoRa.wellatra
{
    class ESR3Exporter
    {

        private const string FileName = "camt.html";

        private String CreateExportString(ObservableCollection<ESR3Entry> collection)
        {
            ESR3HtmlBuilder esr3HtmlBuilder = new ESR3HtmlBuilder();
            return esr3HtmlBuilder.CreateHtml(collection);
        }

        public void ExportCollection(ObservableCollection<ESR3Entry> collection)
        {
            if (collection == null || collection.Count == 0)
                return;

            string htmlString = CreateExportString(collection);
            if (String.IsNullOrEmpty(htmlString))
                return;

            // The same fixed file name is reused on every export, replacing any earlier file.
            var filePath = Path.GetDirectoryName(Environment.GetProgramDirectory()) + "\\" + FileName;
            if (String.IsNullOrEmpty(filePath))
                return;

            File.WriteAllText(filePath, htmlString);

            PrintCollection(filePath);

            // Deletion happens only after PrintCollection returns, and PrintCollection waits for
            // the print process to exit, so the file still exists while it is being read.
            File.Delete(filePath);
        }

        private void PrintCollection(string filePath)
        {
            ProcessStartInfo myProcessInfo = new ProcessStartInfo();

            myProcessInfo.Arguments = BuildParameterString(filePath);
            myProcessInfo.FileName = Environment.GetProgramDirectory() + @"iBrowso.exe";
            myProcessInfo.WindowStyle = ProcessWindowStyle.Hidden;
            myProcessInfo.CreateNoWindow = true;

            using Process p = Process.Start(myProcessInfo);
            p.WaitForExit();

            int _ = p.ExitCode;
        }

        /// <summary>
        /// Produces -2 -f"path" -u, with -u last as its own comment requires.
        /// </summary>
        private string BuildParameterString(string filePath)
        {
            var parameterBuilder = new StringBuilder();

            //-2: Disable Preview window (instead only the print dialog is displayed)
            //This parameter requires -u
            parameterBuilder.Append("-2");
            parameterBuilder.Append(" ");

            parameterBuilder.Append(String.Format("-f\"{0}\"", filePath));
            parameterBuilder.Append(" ");

            //enables unattended printing, set this parameter as final parameter
            parameterBuilder.Append("-u");

            return parameterBuilder.ToString();
        }
    }
}
