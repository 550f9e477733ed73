using System;
using System.IO;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>The files the panels save their reports to, and the notice that one was saved.</summary>
    public static class ReportFileHelper
    {
        /// <summary>
        /// A report file's path in the reports folder: the report's name (characters a file name cannot hold
        /// replaced by '_') with the date and time it is made, and the extension. E.g. "Strategy 2026-12-14
        /// 11-05-09.html".
        /// </summary>
        public static string MakeFileName(string reportName, string extension)
        {
            string name = string.IsNullOrEmpty(reportName) ? "Report" : reportName;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            string fileName = name + " " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + (extension ?? string.Empty);
            return Path.Combine(global::Resources.ProjectPaths.GetLastReportExportDir(), fileName);
        }

        /// <summary>Tells the user the report was saved and where (the caption names what was saved).</summary>
        public static void ShowFileSaved(string fileName, string caption, IWin32Window owner)
        {
            MessageBox.Show(owner, fileName, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
