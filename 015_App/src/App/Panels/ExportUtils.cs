using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using App.MutualClosing;
using com.TalnoNor.Trading.util;
using QuickTableControls;

namespace App.Panels
{
	/// <summary>
	/// The report panel's file steps: writing a report's tables to one CSV file (each table under its name, a
	/// blank line between tables) and opening the folder an export was written to.
	/// </summary>
	public static class ExportUtils
	{
		public static void ExportToCSV(List<DataTableResult> tables, string fileName)
		{
			if (tables == null || string.IsNullOrEmpty(fileName))
				return;
			StringBuilder sb = new StringBuilder();
			foreach (DataTableResult table in tables)
			{
				if (table == null)
					continue;
				if (!string.IsNullOrEmpty(table.TableName))
					sb.AppendLine(table.TableName);
				sb.Append(ExportHelper.ToCsv(table));
				sb.AppendLine();
			}
			try
			{
				File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
			}
			catch (Exception ex)
			{
				Utils.LogError("ExportUtils", ex.Message);
			}
		}

		/// <summary>
		/// Opens the folder holding the exported file in the system's file browser. The status text and the owner
		/// are what the panel has at hand when it asks; the folder opens without a further question.
		/// </summary>
		public static void OpenFolder(string filePath, string statusText, object owner)
		{
			try
			{
				string folder = Path.GetDirectoryName(filePath);
				if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
					return;
				Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });
			}
			catch (Exception ex)
			{
				Utils.LogError("ExportUtils", ex.Message);
			}
		}
	}
}
