using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using QuickTableControls;

namespace App.MutualClosing
{
    /// <summary>Exports a panel's table to a file the user picks (the panel menu's Export).</summary>
    public static class ExportHelper
    {
        /// <summary>
        /// Asks for a file and writes the table's shown rows to it: a header line, then one line a
        /// row, fields separated by ';' and quoted when they hold a separator, a quote or a line
        /// break.
        /// </summary>
        public static void ShowExportDialog(ExportStructureType type, IQuickTableHost table, string name, Control panel, IWin32Window owner, bool allowPrint)
        {
            if (table == null)
                return;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "CSV (*.csv)|*.csv";
                dialog.FileName = (string.IsNullOrEmpty(name) ? "table" : name) + ".csv";
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return;
                try
                {
                    File.WriteAllText(dialog.FileName, ToCsv(table.GetExportDataTable(null, false)), Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    Utils.LogError("ExportHelper", ex.Message);
                    MessageBox.Show(owner, ex.Message, name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        public static string ToCsv(DataTableResult data)
        {
            StringBuilder sb = new StringBuilder();
            if (data == null)
                return string.Empty;
            AppendLine(sb, data.Headers);
            foreach (List<string> row in data.Rows)
                AppendLine(sb, row);
            return sb.ToString();
        }

        private static void AppendLine(StringBuilder sb, List<string> fields)
        {
            if (fields == null)
                return;
            for (int i = 0; i < fields.Count; i++)
            {
                if (i > 0)
                    sb.Append(';');
                string field = fields[i] ?? string.Empty;
                if (field.IndexOfAny(new[] { ';', '"', '\n', '\r' }) >= 0)
                    field = "\"" + field.Replace("\"", "\"\"") + "\"";
                sb.Append(field);
            }
            sb.AppendLine();
        }
    }
}
