/*
 * Hosts a reports view inside an application panel, reacts when that view delivers a report, and
 * exports the report as HTML, Excel or CSV. Progress is shown through the shared reportState and a
 * centered status label. The view raises ReportLoading and ReportReceived. OnReportReceived checks
 * the data, chooses an export path from reportsView.Format, and each path ends in a finish handler
 * that sets the status and calls ShowStatusMessage, which moves the update onto the UI thread. The
 * Excel and CSV writes run on pool threads, so ExportToExcel first stores the report in
 * currentReport and currentParams. Static helpers build HTML from a theme-colored style block and
 * a placeholder header template, and static entry points open or reuse the panel or request a
 * contract specification report in the background.
 */
#pragma warning disable 0169
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Generic;

using AccountLookup;
using App.Gui.Login;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using ExcelExport;
using HotKeys;
using Localization;
using OrderEntry;
using QuickTables;
using Reporting;
using RssManagement;

// ReSharper disable once CheckNamespace
namespace Panels
{
	[ControlName("ReportPanel")]
	public partial class ReportPanel : ApplicationPanel
	{
		/// <summary>
		/// Forwards the report to the view's selection only while the view exists. Once the panel
		/// is destroyed and reportsView is null, the value is dropped rather than kept for later.
		/// </summary>
		public AllowedReport PendingReport
		{
			set
			{
				if (reportsView != null)
				{
					reportsView.SelectedReport = value;
				}
			}
		}

		/// <summary>
		/// Same rule as PendingReport: the account reaches the view only if the view still exists,
		/// otherwise it is discarded.
		/// </summary>
		public string PendingAccount
		{
			set
			{
				if (reportsView != null)
				{
					reportsView.Account = value;
				}
			}
		}

        #region Private static variables

        /// <summary>
        /// Holds the style block from the most recent BuildHtmlStyle call. It is rebuilt on every
        /// call, so the current theme colors appear in each new export.
        /// </summary>
        private static string htmlStyle;
        /// <summary>
        /// The tokens in braces are literal markers that BuildHtmlHeader swaps out with
        /// string.Replace, not string.Format, so dotted tokens such as {3.1} are valid. {0} is the
        /// logo row, the even tokens are left-hand text lines, and each {n.1}/{n.2} pair is a
        /// right-aligned label and value.
        /// </summary>
        private static string htmlHeaderTemplate = "<table border='1' width='100%' align='center' class='table' " +
           "style='font-family : Tahoma !important; font-size:10; border:0px solid #DCDADC;'>" +
           "<tr height='50px'>" +
           "\t<td width='100%' style='border:0px solid #DCDADC;' colspan='3'>{0}</td></tr>" +

           "<tr>" +
           "\t<td style='font-size:12; font-weight: bold; border: 0px; width:100%; solid #DCDADC;'><nobr>{2}" +
           "\t</nobr></td>" +
           "   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{3.1}&nbsp&nbsp</nobr></td>" +
           "   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{3.2}</nobr></td>" +
           "</tr>" +

           "<tr>" +
           "\t<td style='border:0px solid #DCDADC; width:350px'><div style=' width:300px;' align='left'>{4}" +
           "\t</div></td>" +
           "   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{5.1}&nbsp&nbsp</nobr></td>" +
           "   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{5.2}</nobr></td>" +
           "</tr>" +

           "<tr>" +
           "\t<td style='border:0px solid #DCDADC;'><nobr>{6}" +
           "\t</nobr></td>" +
           "   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{7.1}&nbsp&nbsp</nobr></td>" +
           "   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{7.2}</nobr></td>" +
           "</tr>" +
                    
           "<tr>" +
           "\t<td style='border:0px solid #DCDADC;'><nobr>{8}" +
           "\t</nobr></td>" +
           "   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{9.1}&nbsp&nbsp</nobr></td>" +
           "   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{9.2}</nobr></td>" +
           "</tr>" +

           "<tr>" +
           "\t<td style='border:0px solid #DCDADC;'><nobr>{10}" +
           "\t</nobr></td>" +
           "   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{11.1}&nbsp&nbsp</nobr></td>" +
           "   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{11.2}</nobr></td>" +
           "</tr>" +

           "<tr>" +
           "\t<td style='border:0px solid #DCDADC;'><nobr>{12}" +
           "\t</nobr></td>" +
           "   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{13.1}&nbsp&nbsp</nobr></td>" +
           "   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{13.2}</nobr></td>" +
           "</tr>" +
           "</table>";

        #endregion

        #region Private props

        /// <summary>
        /// Static, so it outlives any panel instance. destroy copies the view's current
        /// IncludeHeader setting into it.
        /// </summary>
        private static bool includeHeader = true;

		/// <summary>
		///     Report's type by default
		/// </summary>
		private static ExportFormat defaultExportFormat = ExportFormat.CSV;
		
		#endregion
		
		#region Private util

		/// <summary>
		/// Adds the padding on each side to the requested content size. With width 400, height 300
		/// and padding 5 all round, the panel becomes 410 by 310.
		/// </summary>
		private void SetContentSize(int width, int height)
		{
			Size = new Size(width + ContentPadding.Left + ContentPadding.Right, height + ContentPadding.Bottom + ContentPadding.Top);
		}

		/// <summary>
		/// Skipped when there is no view or when the IsNT branding is active. Otherwise only the
		/// first non-empty comma-separated entry is passed on, so ",A1,B2" links "A1". If the split
		/// leaves no entries, the original string is passed unchanged.
		/// </summary>
		private void LinkAccount(string newAccount)
		{
			if (reportsView != null && !BrandingSettings.IsNT())
			{
				string[] accs = newAccount.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
				if (accs.Length > 0)
				{
					newAccount = accs[0];
				}
				AccountLinking_Out(newAccount);
			}
		}

		#endregion

		#region Public util
		/// <summary>
		/// Lets the base class handle the link first, then pushes the same account name into the
		/// view.
		/// </summary>
		public override void AccountLinking_In(string newName, ApplicationPanel app = null)
		{
			base.AccountLinking_In(newName, app);
			reportsView.Account = newName;
		}

		/// <summary>
		/// Keeps the status label horizontally centered whenever the panel size changes. The label
		/// may still be null while the panel is being constructed.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (statusLabel != null)
			{
				// With a panel width of 600 and a label width of 200, Left becomes 300 - 100 =
				// 200.
				statusLabel.Left = (Width / 2) - (statusLabel.Width / 2);
			}
		}

		/// <summary>
		/// Passes the theme change on to the view, which is skipped if the view has already been
		/// released.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			if (reportsView != null)
			{
				reportsView.ThemeChanged();
			}
		}

		/// <summary>
		/// Re-localizes the view and resets the state message to the localized info text, replacing
		/// any earlier export message.
		/// </summary>
		public override void Localize()
		{
			base.Localize();
			if (reportsView != null)
			{
				reportsView.Localize();
			}
			HelpTopic = "NewReport.helpIndex";
			reportState.Message = Localizer.GetString("screen.reports.reports.info");
		}

		/// <summary>
		/// Populates the view after the base class; OpenNewReport calls this directly after adding
		/// the panel to the workspace.
		/// </summary>
		public override void populate()
		{
			base.populate();
			if (reportsView != null)
			{
				reportsView.Populate();
			}
		}

		/// <summary>
		/// This literal is the same key that the static openers pass to FindOrCreatePanel, so the
		/// two must stay in step.
		/// </summary>
		public override string ToString()
		{
			return "NEWREPORTSPANEL";
		}

		public override string PanelHeader
		{
			get { return Localizer.GetString("ribbon.tools.reports"); }
		}
		#endregion

		/// <summary>
		/// Unsubscribes both view events before Release so that no callback reaches a released
		/// view. It saves the header flag and export format into the static fields, then clears
		/// reportsView so that the null guards in OnReportReceived and ShowReport return early
		/// afterwards.
		/// </summary>
		public override void destroy()
		{
			if (reportsView != null)
			{
				reportsView.ReportReceived -= OnReportReceived;
				reportsView.ReportLoading -= OnReportLoading;
				includeHeader = reportsView.IncludeHeader;
				defaultExportFormat = reportsView.Format;
				reportsView.Release();
				reportsView = null;
			}
			base.destroy();
		}

		/// <summary>
		/// Mirrors the panel's detached state into the view.
		/// </summary>
		protected override void OnDetachedChanged()
		{
			base.OnDetachedChanged();
			reportsView.IsDetached = IsDetached;
		}

		#region Events Handlers
		
		/// <summary>
		/// Marks a new run as executing, then hides and clears the status label left by any earlier
		/// run. The call to OnResize re-centers the label.
		/// </summary>
		private void OnReportLoading(bool preview)
		{
			reportState.Status = ReportStatus.executing;
			reportState.Message = Localizer.GetString("screen.reports.reports.loading");
			statusLabel.Text = string.Empty;
			statusLabel.Visible = false;
			OnResize(EventArgs.Empty);
		}

		/// <summary>
		/// The checks run in order: released view, cancelled request, no data, and only then
		/// export. Each early exit shows its message through ShowStatusMessage.
		/// </summary>
		private void OnReportReceived(Report report, ReportParameters pTable)
		{
			if (reportsView == null)
			{
				return;
			}
			// A null report together with null parameters is treated as a cancelled request.
			if (pTable == null && report == null)
			{
				reportState.Status = ReportStatus.failed;
				reportState.Message = Localizer.GetString("screen.reports.reports.Canceled");
				ShowStatusMessage(reportState.Message);
				return;
			}
			
			// A missing report, a report with no tables, or an empty first table counts as "no
			// data". Any server error is reported afterwards through OnExportResult, which then
			// replaces the no-data message with the server's text.
			if (report == null || report.Tables.Count == 0 || report.Tables[0].Rows.Count == 0)
			{
				reportState.Status = ReportStatus.failed;
				reportState.Message = Localizer.GetString("screen.reports.reports.noData");
				ShowStatusMessage(reportState.Message);

				if (report != null)
				{
					if (report.HasError())
					{
						OnExportResult("", report.GetError());
					}
				}
				return;
			}
			
			// The period is cleared from the header unless the raw parameters contain type='2',
			// which decides whether BuildHtmlHeader later prints the From and To rows. Any
			// exception here is swallowed so that header handling never stops the export.
			try
			{
// ReSharper disable once SuspiciousTypeConversion.Global
				if (pTable != null && !string.IsNullOrEmpty(pTable.GetParams()) && !pTable.GetParams().Contains("type='2'"))
				{
					pTable.Header.SetPeriod(null);
				}
			}
			catch{}

			string fileName = null;
			// Only these three formats export here; any other value, such as the Preview format
			// used by ShowContractReport, leaves fileName null and does nothing more.
			switch (reportsView.Format)
			{
				case ExportFormat.HTML:
					reportState.Status = ReportStatus.executing;
					reportState.Message = Localizer.GetString("screen.reports.reports.ExpingToHTML");
					// ExportHtmlReport shows its save dialog synchronously and calls
					// OnHtmlExportFinished before it returns. It returns null on cancel or on
					// empty input.
					fileName = ExportHtmlReport(report, pTable, true, OnHtmlExportFinished);
					break;

				case ExportFormat.EXCEL:
					reportState.Status = ReportStatus.executing;
					reportState.Message = Localizer.GetString("screen.reports.reports.ExpingToExcel");
					ExportToExcel(report, pTable);
					break;

				case ExportFormat.CSV:
					reportState.Status = ReportStatus.executing;
					reportState.Message = Localizer.GetString("screen.reports.reports.ExpingToCSV");
					fileName = ExportToCsv(report, pTable);
					break;
			}
			// Excel never yields a file name. CSV opens its file itself once its background write
			// finishes, so only HTML is opened here.
			if (!string.IsNullOrEmpty(fileName))
			{
				if (reportsView.Format == ExportFormat.HTML)
				{
					MainShell.OpenFile(fileName, reportState.Message, null);
				}
			}
		}

		#endregion
		
		#region Private methods

			#region Util

		/// <summary>
		///     Show a status message in the panel
		/// </summary>
		/// <param name="text"></param>
		private void ShowStatusMessage(string text)
		{
// ReSharper disable once PossibleNullReferenceException
			if (statusLabel.InvokeRequired)
			{
				// BeginInvoke queues the same method on the label's UI thread and returns at once,
				// so pool-thread callers never touch the control directly. AccountChangedHandler
				// is reused here only as a delegate that takes one string.
				statusLabel.BeginInvoke(new AccountChangedHandler(ShowStatusMessage), text);
				return;
			}
			statusLabel.Visible = true;
			statusLabel.Text = text;
			OnResize(EventArgs.Empty);
		}

			#endregion

		#region Excel report
		/// <summary>
		/// Checks for a registered Excel COM ProgID before starting any work. If none is found, a
		/// warning is shown and failure is reported synchronously on the calling thread.
		/// </summary>
		void ExportToExcel(Report report, ReportParameters repParams)
		{
			// Stored in fields because WriteExcelReport receives no useful argument from the work
			// item and reads these instead.
			currentParams = repParams;
			currentReport = report;
			if (Type.GetTypeFromProgID("Excel.Application") == null)
			{
				AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.exportTable.InstallExcelfirstPlease"),
									   Localizer.GetString("screen.exportTable.Warning"),
									   MessageBoxButtons.OK,
									   AdvancedMessageBoxIcon.Exclamation,
									   true, null, null, true);
				OnExcelExportFinished(false);
				return;
			}
			
			// Viz in another thread
			ThreadPoolHelper.QueueUserWorkItem(WriteExcelReport);
		}
		
		/// <summary>
		///     Export report to excel
		/// </summary>
		private void WriteExcelReport(object t)
		{
			// Writes each table as a title row, a header row when the table has more than one
			// field, one row per visible data row, and then a blank row. The row counter starts at
			// 1 and is shared across tables.
			ExcelWriter brp = null;
			bool result = false;
			try
			{
				var repParams = currentParams;
				brp = new ExcelWriter();
				// The workbook and sheet name comes from the parameters, falling back to "Report".
				// A 45-character name keeps only its first 30 characters.
				var reportName = !string.IsNullOrEmpty(repParams.GetReportName()) ? repParams.GetReportName() : "Report";

				if (reportName.Length > 30)
				{
					reportName = reportName.Substring(0, 30);
				}
				// Procces connect with excel
				if (!brp.Open(reportName + ".xls", reportName, false))
				{
					// Thrown so that the catch block logs it and the finally block still releases
					// the writer.
					throw new Exception("Fail to connect to Excel.");
				}

				// Names of columns
				var columnNames = new string[] { };
				// Names of columns which can been visible
				var columnVisible = new bool[] { };

				// Start with 1
				int startRow = 1;
				foreach (var RTable in currentReport.Tables)
				{
					var repName = Localizer.GetReportString(RTable.Name);
					if (!string.IsNullOrEmpty(RTable.Suffix))
					{
						repName += " (" + Localizer.GetString(RTable.Suffix) + ")"; 
					}
					brp.WriteRow(new object[] {repName}, startRow, 1, new[] {true});					
					brp.FormatRange(startRow, 0, startRow, 1, true);
					startRow++;

					// A table with zero or one field gets no header row, and its hidden-column
					// list stays empty.
					bool isEmptyHeader = RTable.Fields.Count <= 1;
					
					// This counter goes up for fields whose name is not "#hidden#", and its value
					// sets the width of the borders, alignment and formatting below. For fields A,
					// #hidden#, B, the count is 2 and hidenPositions is [1].
					int countHiddenColumn = 0;
					var hidenPositions = new List<int>();
					// Header
					if (!isEmptyHeader)
					{
						columnNames = new string[RTable.Fields.Count];
						columnVisible = new bool[RTable.Fields.Count];
						for (int h = 0; h < RTable.Fields.Count; h++)
						{
							columnNames[h] = RTable.Fields[h].Name;
							columnVisible[h] = true;
							if (RTable.Fields[h].Name == "#hidden#")
							{
								columnVisible[h] = false;
								hidenPositions.Add(h);
							}
							else
							{
								countHiddenColumn++;
							}
							// Every field that is neither a date nor a string gets a number format
							// by its index.
							if (RTable.Fields[h].ComparingType != QuickTableComparingType.styleDate 
								&& RTable.Fields[h].ComparingType != QuickTableComparingType.styleString)
							{
								brp.SetNumberFormat(0, h);
							}
						}
						brp.WriteRow(columnNames, startRow, 1, columnVisible);
						brp.DrawBorders(startRow, 1, startRow, countHiddenColumn);
						for (int h = 0; h < countHiddenColumn; h++)
						{
							brp.SetAlignment(startRow, h + 1, ExcelAlignment.Center);
						}
						brp.FormatRange(startRow, 0, startRow, countHiddenColumn, true);
						startRow++;
					}
					
					// Values
					for (int rowIndex = 0; rowIndex < RTable.Rows.Count; rowIndex++)
					{
						// Hidden rows are skipped and take no row number, so visible rows stay
						// contiguous.
						if (!RTable.Rows[rowIndex].IsHidden())
						{							
							columnNames = new string[RTable.Rows[rowIndex].Cells.Count];
							columnVisible = new bool[RTable.Rows[rowIndex].Cells.Count];
							for (int colIndex = 0; colIndex < RTable.Rows[rowIndex].Cells.Count; colIndex++)
							{
								var text = RTable.Rows[rowIndex].Cells[colIndex].Text;
								// Date cells are shown in the current user's local time. The cast
								// requires Value to be a DateTime, and DateTime.MinValue becomes
								// an empty cell.
								if (RTable.Fields[colIndex].ComparingType == QuickTableComparingType.styleDate)
								{
									text = (DateTime)RTable.Rows[rowIndex].Cells[colIndex].Value != DateTime.MinValue ? AppContext2.AppContext.CurrentUser().GetTimeConverter().ToLocalTime((DateTime)RTable.Rows[rowIndex].Cells[colIndex].Value, AppContext2.AppContext.CurrentUser().Session.DCache).ToString(): string.Empty;
								}
								columnNames[colIndex] = text;
								// Cells at positions the header marked "#hidden#" are still
								// written, with their visibility flag set to false.
								columnVisible[colIndex] = !hidenPositions.Contains(colIndex);
							}
							brp.WriteRow(columnNames, startRow, 1, columnVisible);
							brp.DrawBorders(startRow, 1, startRow, countHiddenColumn);
							startRow++;
						}
					}
					// Add empty row
					startRow++;
				}

				result = true;
			}
			catch (Exception ex)
			{
				Utils.Log("ReportPanel::VizualizeExcelReport() error: " + ex.Message);
				result = false;
			}
			finally
			{
				// Runs even after a failure, so any partly written workbook is made visible and
				// the writer is released.
				if (brp != null)
				{
					brp.SetVisible(true);
					brp.Release();
				}
				brp = null;
			}
			// Runs on the pool thread; ShowStatusMessage moves the label update onto the UI
			// thread.
			OnExcelExportFinished(result);
		}

		/// <summary>
		/// On success the message keeps the "exporting to Excel" text set earlier. Only failure
		/// replaces it with the Excel error text.
		/// </summary>
		private void OnExcelExportFinished(bool result)
		{
			if (result)
			{
				reportState.Status = ReportStatus.succeed;
			}
			else
			{
				reportState.Status = ReportStatus.failed;
				reportState.Message = Localizer.GetString("screen.reports.reports.ExpToExcelErr");
			}
			
			ShowStatusMessage(reportState.Message);
		}

		#endregion
		
		#region HTML report

		/// <summary>
		/// A non-empty server error takes priority and is shown verbatim. Otherwise "OK" means
		/// success, "ERROR" shows the localized PDF error text, and any other value, including the
		/// empty string passed from OnReportReceived, is treated as cancelled.
		/// </summary>
		private void OnExportResult(string result, string errorFromServer = null)
		{
			if (!string.IsNullOrEmpty(errorFromServer))
			{ // Handle error from server 
				// A server error is shown as its own message, with a failed status.
				reportState.Status = ReportStatus.failed;
				reportState.Message = errorFromServer;
			}
			else
			{
				if (result == "OK")
				{
					reportState.Status = ReportStatus.succeed;
				}
				else if (result == "ERROR")
				{
					reportState.Status = ReportStatus.failed;
					reportState.Message = Localizer.GetString("screen.reports.reports.ExpToPDFErr");
				}
				else
				{
					reportState.Status = ReportStatus.failed;
					reportState.Message = Localizer.GetString("screen.reports.reports.Canceled");
				}
			}
			ShowStatusMessage(reportState.Message);
		}

		#endregion
		
		#endregion
		
		#region UTils for export
		
		/// <summary>
		/// The record count is the first table's row count minus one, so 11 rows give a name ending
		/// in " (10)". With no tables the count is -1 and no count is appended.
		/// </summary>
		public static void BuildReportName(Report report, ReportParameters repParams, out string repName, out int countRecords)
		{
			repName = !string.IsNullOrEmpty(repParams.GetReportName()) ? repParams.GetReportName() : "";
			repName = Localizer.GetReportString(repName);
			countRecords = -1;
			if (report.Tables.Count > 0)
			{
				countRecords = report.Tables[0].Rows.Count - 1;
				repName += " (" + countRecords + ")";
			}
		}
		
		/// <summary>
		/// Reads the current theme palette each time it is called, so colors follow the active
		/// theme. The result ends with "&lt;/style&gt;", which BuildHtmlReport removes so it can
		/// append more rules.
		/// </summary>
		public static string BuildHtmlStyle()
		{
			htmlStyle = "<style type=\"text/css\">" +
	                "    body{" +
	                   "   font-family:Tahoma, Verdana;" +
	                   "   font-size:11px;" +
	                "}" +
	                "    .table{" +
							"\tfont-size: 11px;" +
							"\tfont-weight: normal;" +
							"\tcolor: " + ColorTranslator.ToHtml(ThemeManager.Current2().ThemePalette.ContentColor) + ";" +
							"\tbackground-color: " + ColorTranslator.ToHtml(ThemeManager.Current2().ThemePalette.TableRowBackColor) + ";" +
	                   "\tborder-spacing: 1px;" +
	                   "   border-collapse: collapse;" +
	                   "   border:1px solid #232323;" +
	                "}" +

	                "   .headerRow{" +
							"\tfont-size: 11px;" +
							"\tfont-weight: bold;" +
							"\tcolor: " + ColorTranslator.ToHtml(ThemeManager.Current2().ThemePalette.TableHeaderForeColor) + ";" +
							"\tbackground-color: " + ColorTranslator.ToHtml(ThemeManager.Current2().ThemePalette.TableHeaderBackColor) + ";" +
	                "\t}" +

	                ".tableCaption\t{" +
							"\tfont-size: 11px;" +
							"\tfont-weight: bold;" +
						   "\t\tpadding-top: 5px;" +
						   "\t\tpadding-left: 0px;" +
						   "\t\tpadding-right: 7px;" +
						   "\t\tpadding-bottom: 5px;" +
						   "\t\ttext-align:left;" +
							"\t\tborder:0px solid #232323;" +
							"               border-spacing: 0px;" +
	                "\t}" +

	                "          .header_cell{" +
						"\tpadding-top: 3px;" +
						"\tpadding-left: 7px;" +
						"\tpadding-right: 7px;" +
						"\tpadding-bottom: 3px;" +
						"\ttext-align:center;" +
	                   "   border:1px solid #232323;" +
	                "}" +

	                "             .string_cell{" +
						"\tpadding-top: 3px;" +
						"\tpadding-left: 3px;" +
						"\tpadding-right: 3px;" +
						"\tpadding-bottom: 3px;" +
						"\ttext-align:left;" +
	                   "   border:1px solid #232323;" +
	                "}" +

	                "       .comment_cell{" +
						"\tpadding-top: 3px;" +
						"\tpadding-left: 0px;" +
						"\tpadding-right: 3px;" +
						"\tpadding-bottom: 3px;" +
						"\ttext-align:left;" +
	                   "   border:0px solid #232323;" +
	                "}" +

	                "       .int_cell{" +
						"\tpadding-top: 3px;" +
						"\tpadding-left: 3px;" +
						"\tpadding-right: 3px;" +
						"\tpadding-bottom: 3px;" +
						"\ttext-align:right;" +
	                   "   border:1px solid #232323;" +
	                "}" +

	                "      .alternateRow{" +
	                   "\tbackground-color: " + ColorTranslator.ToHtml(ThemeManager.Current2().ThemePalette.TableAlternativeRowBackColor) + ";" +
	                "}" +
	            "           </style>"; 
			return htmlStyle;
		}

		/// <summary>
		/// Fills every template token with string.Replace, so each token is replaced wherever it
		/// appears. Free text from the header is HTML-encoded, localized labels are inserted as
		/// they are, and a pair whose value is missing gets both its label and its value blanked.
		/// </summary>
		private static string BuildHtmlHeader(ReportParameters param, int countRecords)
		{
			var header = htmlHeaderTemplate;
			// Uses the first theme bitmap that is found: the header image, or else the login
			// branding image.
			Image logo = ThemeManager.Current2().ThemePalette.GetBitmap("a_header.brokerinfo.png", false);
			if (logo == null)
			{
				logo = ThemeManager.Current2().ThemePalette.GetBitmap("g_login.login_branding.png", false);
			}

			// Update header with logo img tag
			if (logo != null)
			{
				// Makes sure the temp directory exists before the logo is written into it.
				if (!Directory.Exists(ApplicationInfo.GetTempDirectory()))
				{
					Directory.CreateDirectory(ApplicationInfo.GetTempDirectory());
				}
				try
				{
					// Save errors are swallowed; the img tag below is still added and points at
					// the logo file path.
					logo.Save(ApplicationInfo.GetLogoFilePath(), System.Drawing.Imaging.ImageFormat.Png);
				}catch{}
				
				header = header.Replace("{0}", "<img src='//" + ApplicationInfo.GetLogoFilePath() + "' />") ;
			}
			else
			{
				header = header.Replace("{0}", "&nbsp;");
			}

			string recordCountText = "";
			if (!string.IsNullOrEmpty(param.Header.GetTitle()))
			{
				recordCountText = param.Header.GetTitle();
			}
			// {2} receives the header title, or an empty string when there is none.
			header = header.Replace("{2}", System.Net.WebUtility.HtmlEncode(recordCountText));

			string brokerInfo = "";
			if (!string.IsNullOrEmpty(param.Header.GetBrokerInfo()))
			{
				brokerInfo = param.Header.GetBrokerInfo();
			}
			header = header.Replace("{4}", System.Net.WebUtility.HtmlEncode(brokerInfo));

			string itemLine1 = "";
			if (!string.IsNullOrEmpty(param.Header.GetLine1()))
			{
				itemLine1 = param.Header.GetLine1();
			}
			header = header.Replace("{6}", System.Net.WebUtility.HtmlEncode(itemLine1));

			string itemLine2 = "";
			if (!string.IsNullOrEmpty(param.Header.GetLine2()))
			{
				itemLine2 = param.Header.GetLine2();
			}
			header = header.Replace("{8}", System.Net.WebUtility.HtmlEncode(itemLine2));

			string itemLine3 = "";
			if (!string.IsNullOrEmpty(param.Header.GetLine3()))
			{
				itemLine3 = param.Header.GetLine3();
			}
			header = header.Replace("{10}", System.Net.WebUtility.HtmlEncode(itemLine3));
			
			// {12} is always blank, so that row never shows left-hand text.
			header = header.Replace("{12}", "");

			if (param.Header.GetDate().HasValue)
			{
				// The date value is inserted using the nullable's ToString, without HTML encoding.
				header = header.Replace("{3.2}", param.Header.GetDate().ToString());
				header = header.Replace("{3.1}", Localizer.GetString("screen.reports.reportHeaders.date"));
			}
			else
			{
				header = header.Replace("{3.1}", "");
				header = header.Replace("{3.2}", "");
			}

			string broker = "";
			if (!string.IsNullOrEmpty(param.Header.GetAccount()))
			{
				broker = param.Header.GetAccount();
			}
			// An empty account or the value "all users", in any letter case, hides the account
			// row.
			if (broker.ToLower() != "all users" && !string.IsNullOrEmpty(broker))
			{
				header = header.Replace("{5.2}", System.Net.WebUtility.HtmlEncode(broker));
				header = header.Replace("{5.1}", Localizer.GetString("screen.reports.reportHeaders.account"));
			}
			else
			{
				header = header.Replace("{5.2}", "");
				header = header.Replace("{5.1}", "");
			}

			string user = "";
			if (!string.IsNullOrEmpty(param.Header.GetOwner()))
			{
				user = param.Header.GetOwner();
				header = header.Replace("{7.2}", System.Net.WebUtility.HtmlEncode(user));
				header = header.Replace("{7.1}", Localizer.GetString("screen.reports.reportHeaders.owner"));
			}
			else
			{
				header = header.Replace("{7.2}", "");
				header = header.Replace("{7.1}", "");
			}

			string currency = "";
			if (!string.IsNullOrEmpty(param.Header.GetCurrency()))
			{
				currency = param.Header.GetCurrency();
				header = header.Replace("{9.2}", System.Net.WebUtility.HtmlEncode(currency));
				header = header.Replace("{9.1}", Localizer.GetString("screen.reports.reportHeaders.currancy"));
			}
			else
			{
				header = header.Replace("{9.2}", "");
				header = header.Replace("{9.1}", "");
			}

			// The period can be cleared earlier in OnReportReceived, so From and To appear only
			// for reports whose parameters contain type='2'.
			if (param.Header.GetPeriod() != null)
			{
				var from = param.Header.GetPeriod().GetFrom().ToString();
				header = header.Replace("{11.2}", from);
				header = header.Replace("{11.1}", Localizer.GetString("screen.reports.reportHeaders.from"));

				var to = param.Header.GetPeriod().GetTo().ToString();
				header = header.Replace("{13.2}", to);
				header = header.Replace("{13.1}", Localizer.GetString("screen.reports.reportHeaders.to"));
			}
			else
			{
				header = header.Replace("{13.2}", "");
				header = header.Replace("{13.1}", "");
				header = header.Replace("{11.2}", "");
				header = header.Replace("{11.1}", "");
			}
			return header;
		}

		/// <summary>
		///     Vizualize a report to htm
		/// </summary>
		/// <param name="report">Report</param>
		/// <param name="repParams">Parameters of the report</param>
		/// <param name="withReportHeader">is including reports's header( for preview only)</param>
		/// <returns></returns>
		public static string BuildHtmlReport(Report report, ReportParameters repParams, bool withReportHeader)
		{
			// Builds a complete page: the title, the theme style block with extra scrollbar rules,
			// the body, an optional header block, and then one HTML table per report table.
			var htmlText = new StringBuilder();
			htmlText.Append("<html><head>  <meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1251\">" +
							"<title>");

			// HTML document's tilte will be report's name
			string repName;
			int countRecords;
			BuildReportName(report, repParams, out repName, out countRecords);
			htmlText.Append(System.Net.WebUtility.HtmlEncode(repName) + @"</title>");

			// Write header style
			var styles = BuildHtmlStyle();
			// When there is no header block, a width rule is inserted directly into the .table
			// rule.
			if (!withReportHeader)
			{
				// Replace properties in case print HTML doc directly
				styles = styles.Replace(".table{", ".table{width=100%;");
			}
			// Remove closing style tag
			styles = styles.Replace("</style>", "");
			htmlText.Append(styles);

			// Style display scroll bar( IE)
			var additionalProps = "";
			// The scrollbar rules go inside the style block that is still open; the next line
			// closes it.
			additionalProps = "html, body {\r\n\t            scrollbar-3dlight-color:#5A5A5A; \r\n" + "\t            scrollbar-arrow-color:#949494;\r\n" + "\t            scrollbar-highlight-color: #5A5A5A;\r\n" + "                scrollbar-face-color: " + ColorTranslator.ToHtml(ThemeManager.Current2().ThemePalette.TableBackcolor) + ";\r\n" + "\t            scrollbar-shadow-color:#5A5A5A;\r\n" + "\t            scrollbar-darkshadow-color:#5A5A5A;\r\n" + "\t            scrollbar-track-color: " + ColorTranslator.ToHtml(ThemeManager.Current2().ThemePalette.Window_BackgroundColor) + ";\r\n" + "                    }  ";
			htmlText.Append(additionalProps);
			htmlText.Append("</style>");

			htmlText.Append("</head> <body style='background-color: " +
							ColorTranslator.ToHtml(ThemeManager.Current2().ThemePalette.TextBox_BackGround_Color) +
							";'>");

			// Write header report
			if (withReportHeader)
			{
				htmlText.Append(BuildHtmlHeader(repParams, countRecords));
			}

			foreach (var RTable in report.Tables)
			{
				string reportName = "";
				try
				{
					reportName = RTable.Name;
					if (!string.IsNullOrEmpty(reportName))
					{
						// A "Custom Report:" prefix is removed and the rest is localized. The
						// localized custom-report label is placed in front only when
						// SecondaryFileExists returns false, so "Custom Report: Trades" becomes
						// that label, a space, and the localized "Trades".
						if (reportName.StartsWith("Custom Report:"))
						{
							var temp = reportName.Replace("Custom Report:", "").Trim();
							if (!Localizer.SecondaryFileExists("AdditionalProperty.customReport"))
							{
								reportName = Localizer.GetString("AdditionalProperty.customReport") + " ";
							}
							else
							{
								reportName = "";
							}
							reportName += Localizer.GetReportString(temp);
						}
						else
						{
							reportName = Localizer.GetReportString(reportName);
						}
					}

					if (!string.IsNullOrEmpty(RTable.Suffix))
					{
						reportName = reportName + " (" + Localizer.GetString(RTable.Suffix) + ")";
					}
				}
				catch (Exception)
				{
					// Any failure while building the caption leaves it empty, and an empty caption
					// is then not written.
					reportName = "";
				}

				bool isEmptyHeader = RTable.Fields.Count <= 1;

				// Single-field tables get an inline border style in place of the standard table
				// layout.
				htmlText.Append( "<table class ='table'" + (isEmptyHeader ? "style='border:1px;'" : "") + " >");

				// Report's caption
				if (!string.IsNullOrEmpty(reportName) & withReportHeader)
				{
					// A red warning is added when MaxCount parses to a positive number greater
					// than the row count minus one. With MaxCount "500" and 101 rows, 500 > 100,
					// so the warning receives 100 and 500.
					var warningMess = "";
					if (!string.IsNullOrEmpty(RTable.MaxCount))
					{
						var countText = RTable.MaxCount;
						double maxCount = 0d;
						if (double.TryParse(countText, out maxCount) && maxCount > 0)
						{
							if (maxCount > RTable.Rows.Count - 1)
							{
								warningMess = "<font color='red'> (" + Localizer.GetString("AdditionalProperty.tooLargeData", new[] { (RTable.Rows.Count-1).ToString(), maxCount.ToString()}, null) + ")</font>";
							}
						}
					}
					htmlText.Append("<caption class='tableCaption'><h4 style='text-align:center'>" + System.Net.WebUtility.HtmlEncode(reportName) + warningMess + " </h4></caption>");
				}

				// Collects the header positions named "#hidden#"; their data cells are left out of
				// each row below.
				var hidenPositions = new List<int>();

				// Write header table
				if (!isEmptyHeader)
				{
					htmlText.Append("<tr class='headerRow'>");
					for (int h = 0; h < RTable.Fields.Count; h++)
					{
						if (RTable.Fields[h].Name == "#hidden#")
						{
							hidenPositions.Add(h);
						}
						else
						{
							htmlText.Append("<th class='header_cell'>");
							htmlText.Append(System.Net.WebUtility.HtmlEncode(RTable.Fields[h].Name));
							htmlText.Append("</th>");
						}
					}
					htmlText.Append("</tr>");
				}
				
				// Report is empty
				if (RTable.Rows.Count == 0)
				{
					// For an empty table, one centered cell spans a column count that includes
					// hidden fields.
					htmlText.Append("<tr>");
					htmlText.Append("<td class='string_cell' style='text-align:center;' colspan='" + RTable.Fields.Count + "'>");
					htmlText.Append(Localizer.GetString("screen.reports.reports.noItemAvailable"));
					htmlText.Append("</td>");
					htmlText.Append("</tr>");
				}

				// Write values
				for (int rowIndex = 0; rowIndex < RTable.Rows.Count; rowIndex++)
				{
					// Rows at even indexes, starting with the first row at index 0, get the
					// alternateRow background.
					if (rowIndex%2 == 0)
					{
						htmlText.Append("<tr class='alternateRow'>");
					}
					else
					{
						htmlText.Append("<tr>");
					}
					for (int colIndex = 0; colIndex < RTable.Rows[rowIndex].Cells.Count; colIndex++)
					{
						if (!hidenPositions.Contains(colIndex))
						{
							var text = RTable.Rows[rowIndex].Cells[colIndex].Text;
							// The &amp;lt; and &amp;gt; pairs are collapsed first, then the angle
							// brackets are escaped, and newlines become "<BR>" last so that tag
							// stays intact.
							text = text.Replace("&amp;lt;", "&lt;")
									   .Replace("&amp;gt;", "&gt;")
									   .Replace("<", "&lt;")
									   .Replace(">", "&gt;")
									   .Replace("\n", "<BR>");
							// Log value or Standard value in context of isEmptyHeader
							if (isEmptyHeader)
							{
								text = Localizer.GetString(text); // message
							}
							else
							{
								text = Localizer.GetTableString(text); // value
							}


							// Double fields use the right-aligned int_cell class. A date field
							// replaces the escaped and localized text with its local-time string,
							// and DateTime.MinValue becomes an empty cell.
							if (!isEmptyHeader)
							{
								if (RTable.Fields[colIndex].ComparingType == QuickTableComparingType.styleDouble)
								{
									htmlText.Append("<td class='int_cell'>");
								}
								else
								{
									htmlText.Append("<td class='string_cell'>");
								}
								if (RTable.Fields[colIndex].ComparingType == QuickTableComparingType.styleDate)
								{
									text = (DateTime)RTable.Rows[rowIndex].Cells[colIndex].Value != DateTime.MinValue ? AppContext2.AppContext.CurrentUser().GetTimeConverter().ToLocalTime((DateTime)RTable.Rows[rowIndex].Cells[colIndex].Value, AppContext2.AppContext.CurrentUser().Session.DCache).ToString(): string.Empty;
								}
								htmlText.Append(text);
								htmlText.Append("</td>");
							}
							else
							{
								// Single-field tables render each value as a borderless
								// comment_cell that holds localized message text.
								htmlText.Append("<td class='comment_cell'>");
								htmlText.Append(text);
								htmlText.Append("</td>");
							}
						}
					}
					htmlText.Append("</tr>");
				}
				htmlText.Append("</table>");
				// Two line breaks separate consecutive tables.
				htmlText.Append("<BR><BR>");
			}
			
			htmlText.Append("</body></html>");
			return htmlText.ToString();
		}

		/// <summary>
		///     Export report report to htm file
		/// </summary>
		/// <param name="report">Report</param>
		/// <param name="repParams">Parameters of the report</param>
		/// <param name="withReportHeader">is including reports's header( for preview only)</param>
		/// <returns></returns>
		public static string ExportHtmlReport(Report report, ReportParameters repParams,
									    bool withReportHeader, AccountChangedHandler callback)
		{
			// The callback receives "Empty params" for a null report, "cancel" when the dialog is
			// dismissed, null on success, and the exception message on failure. The method returns
			// the chosen path on success, null for a null report or cancel, and after an exception
			// whatever fileName held at that point.
			string fileName = null;
			try
			{
				if (report == null)
				{
					if (callback != null)
					{
						callback.Invoke("Empty params");
					}
					return null;
				}
				string htmlText = BuildHtmlReport(report, repParams, withReportHeader);
				
				var saveFileDialog = new SaveFileDialog();
				saveFileDialog.DefaultExt = "htm";
				saveFileDialog.Filter = "HTM files(*.htm)|*.htm|All files(*.*)|*.*";

				// Default file's name will be name of report
				string repName;
				int countRecords;
				BuildReportName(report, repParams, out repName, out countRecords);
				// The suggested file name is the report name with its record count, in upper case.
				repName = repName.ToUpper();
				fileName = repName + ".htm";
				
				fileName = fileName.Replace("/", "-");
				// A colon becomes a dash only when at least two characters come before it in the
				// current match. "PL: 10:30" becomes "PL- 10-30", while "X:Y" keeps its colon.
				fileName = System.Text.RegularExpressions.Regex.Replace(fileName, @"(.{2,}?):", "$1-");
				saveFileDialog.FileName = fileName;

				ApplicationInfo.EnsureDirectory(ApplicationInfo.GetReportsDirectory());
				saveFileDialog.InitialDirectory = ApplicationInfo.GetReportsDirectory();

				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					fileName = saveFileDialog.FileName;
					// File.WriteAllText with Encoding.Unicode writes UTF-16 with a byte order
					// mark.
					File.WriteAllText(fileName, htmlText, System.Text.Encoding.Unicode);
				}
				else
				{
					if (callback != null)
					{
						callback.Invoke("cancel");
					}
					return null;
				}
				if (callback != null)
				{
					callback.Invoke(null);
				}

			}
			catch (Exception ex)
			{
				if (callback != null)
				{
					callback.Invoke(ex.Message);
				}
			}
			return fileName;
		}

		/// <summary>
		///      Handle events from export to htm
		/// </summary>
		/// <param name="errMess"></param>
		private void OnHtmlExportFinished(string errMess)
		{
			// On success the message keeps the "exporting to HTML" text that OnReportReceived set
			// before the export.
			if (string.IsNullOrEmpty(errMess))
			{
				reportState.Status = ReportStatus.succeed;
			} else if (errMess == "cancel")
			{
				reportState.Message = Localizer.GetString("screen.reports.reports.Canceled");
				reportState.Status = ReportStatus.failed;
			} else
			{
				reportState.Message = Localizer.GetString("screen.reports.reports.ExpToHTMLErr");
				reportState.Status = ReportStatus.failed;
			}
			ShowStatusMessage(reportState.Message);
		}

		/// <summary>
		///     Export report to csv
		/// </summary>
		/// <param name="report">Report</param>
		/// <param name="repParams">Parameters of the report</param>
		private string ExportToCsv(Report report, ReportParameters repParams)
		{
			currentParams = repParams;
			string fileName = null;
			string result = "ERROR";
			try
			{
				var saveFileDialog = new SaveFileDialog();
				saveFileDialog.DefaultExt = "csv";
				saveFileDialog.Filter = "CSV files(*.csv)|*.csv|All files(*.*)|*.*";

				// Default file's name will be name of report but not too long
				var repName = !string.IsNullOrEmpty(repParams.GetReportName()) ? repParams.GetReportName() : "Report";

				// Long names are cut to 30 characters before the time stamp is added.
				if (repName.Length > 30)
				{
					repName = repName.Substring(0, 30);
				}
				repName = repName.ToUpper();
				
				// The current date and time are appended. The slash and colon replacements below
				// turn their separators into dashes, so a time such as 10:30 appears as 10-30.
				fileName = repName + "_" + Utils.Now().ToShortDateString() + "_" + Utils.Now().ToShortTimeString() + ".csv";
				fileName = fileName.Replace("/", "-");
				fileName = System.Text.RegularExpressions.Regex.Replace(fileName, @"(.{2,}?):", "$1-");

				saveFileDialog.FileName = fileName;

				ApplicationInfo.EnsureDirectory(ApplicationInfo.GetReportsDirectory());
				saveFileDialog.InitialDirectory = ApplicationInfo.GetReportsDirectory();

				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					fileName = saveFileDialog.FileName;

					var toExportTable = new List<ExportData>();
					foreach (var RTable in report.Tables)
					{
						// The table title uses the "AdditionalProperty." key when that string
						// exists, and otherwise localizes the raw table name.
						var repName2 = Localizer.HasString("AdditionalProperty." + RTable.Name) ? Localizer.GetString("AdditionalProperty." + RTable.Name) : Localizer.GetString(RTable.Name);
						if (!string.IsNullOrEmpty(RTable.Suffix))
						{
							repName2 = repName2 + " (" + Localizer.GetString(RTable.Suffix) + ")";
						}
						// Each table is loaded row by row into an invisible, sortable QuickTable2.
						// Its ExportTable output becomes one titled section of the CSV file.
						var standardRTableProducer = new ReportTableConductor(RTable);
						var standardQuickTableProducer = new QuickTable2();
						standardQuickTableProducer.injectCore(new ReportTableRecord(standardRTableProducer, null), this);
						standardQuickTableProducer.Visible = false;
						standardQuickTableProducer.CanSort = true;
						
						foreach (var item in RTable.Rows)
						{
							standardQuickTableProducer.injectRecord(new ReportTableRecord(standardRTableProducer, item));
						}	
						
						var table = standardQuickTableProducer.ExportTable(null, false);
						table.Title = repName2;
						toExportTable.Add(table);
					}
					
					// result is set to "OK" before the work item is queued. The background write
					// then opens the file on the UI thread through the label's BeginInvoke and
					// reports success.
					result = "OK";					
					ThreadPoolHelper.QueueUserWorkItem(state =>
					 {
						 MainShell.ExportTablesToCsv(toExportTable, fileName);
						 statusLabel.BeginInvoke(new Action(() => MainShell.OpenFile(fileName, reportState.Message, null)));
						 OnCsvExportFinished(result);
					 });
				}
				else
				{
					// The empty file name returned on cancel tells OnReportReceived that there is
					// nothing to open.
					OnCsvExportFinished("CANCEL");
					fileName = string.Empty;
				}
			}
			catch (Exception e)
			{
				// Exceptions before the write are reported through OnCsvExportFinished with "ERROR",
				// which shows the CSV error text.
				OnCsvExportFinished(result);
				// Logged after the status update; result is still "ERROR" when the failure happens
				// before the dialog succeeds.
				Utils.Log("ReportPanel::VizualizeCSVReport() error: " + e.Message);
			}
			return fileName;
		}

		/// <summary>
		/// "OK" means success, "ERROR" shows the CSV error text, and any other value, such as
		/// "CANCEL", is treated as cancelled.
		/// </summary>
		private void OnCsvExportFinished(string result)
		{
			if (result == "OK")
			{
				reportState.Status = ReportStatus.succeed;
			}
			else if (result == "ERROR")
			{
				reportState.Status = ReportStatus.failed;
				reportState.Message = Localizer.GetString("screen.reports.reports.ExpToCSVErr");
			}
			else
			{
				reportState.Status = ReportStatus.failed;
				reportState.Message = Localizer.GetString("screen.reports.reports.Canceled");
			}

			ShowStatusMessage(reportState.Message);
		}
		#endregion
                
		/// <summary>
		/// Sorts grid columns by ascending DisplayIndex, and equal indexes compare as 0.
		/// </summary>
		public class DisplayIndexComparer: IComparer<DataGridViewColumn>
		{
			public int Compare(DataGridViewColumn x, DataGridViewColumn y)
			{
				if (x.DisplayIndex > y.DisplayIndex)
				{
					return 1;
				}
				if (x.DisplayIndex < y.DisplayIndex)
				{
					return -1;
				}
				return 0;
			}
		}

		#region Public Interface
        /// <summary>
        /// Reuses or creates the single panel registered under "NEWREPORTSPANEL". Bounds change
        /// only when a parent is given: under IsNT the panel takes the centered 80 percent of the
        /// primary screen, so 1920x1080 gives left 192, top 108 and a size of 1536x864. Otherwise
        /// it copies the parent's bounds shifted 60 pixels right and down.
        /// </summary>
        public static void OpenReportPanel(ExportFormat reportType, Report report, ReportParameters pTable,
			ReportPanel parent)
		{
			ReportPanel panel = (ReportPanel)PanelFactory.WindowManager.FindOrCreatePanel("NEWREPORTSPANEL", true, true, true);
			if (panel == null)
			{
				return;
			}
			if (parent != null)
			{
				if (BrandingSettings.IsNT())
				{
					var bounds = Screen.PrimaryScreen.Bounds;
					bounds = new Rectangle(
											(int)(bounds.Left + bounds.Width * 0.1),
											(int)(bounds.Top + bounds.Height * 0.1),
											(int)(bounds.Width * 0.8),
											(int)( bounds.Height * 0.8));
					panel.Bounds = bounds;
				}
				else
				{
					panel.Bounds = parent.Bounds;
					panel.Top += 60;
					panel.Left += 60;

				}
			}
			panel.IsPopup = true;
			panel.ShowReport(reportType, report, pTable);
		}

        /// <summary>
        /// The format must be set before OnReportReceived, because that method's switch reads
        /// reportsView.Format. pTable is dereferenced at the end, so callers must pass non-null
        /// parameters.
        /// </summary>
        private void ShowReport(ExportFormat reportType, Report report, ReportParameters pTable)
		{
			if (reportsView == null)
			{
				return;
			}
			reportsView.Format = reportType;
			OnReportReceived(report, pTable);
			if (BrandingSettings.IsNT())
			{
				// Under IsNT the view is hidden after the report is handled, and OnResize
				// re-centers the status label.
				reportsView.Visible = false;
				OnResize(EventArgs.Empty);
			}
			if (!string.IsNullOrEmpty(pTable.GetReportName()))
			{
				Text = Localizer.GetString(pTable.GetReportName());
			}
		}

		/// <summary>
		/// Reuses or creates the shared panel and preselects the report. An empty user leaves the
		/// view's account unchanged.
		/// </summary>
		public static void OpenAllowedReport(AllowedReport report, string user)
		{
			ReportPanel panel = (ReportPanel)PanelFactory.WindowManager.FindOrCreatePanel("NEWREPORTSPANEL", true, true, true);
			if (panel == null)
			{
				return;
			}
			panel.PendingReport = report;
			if (!string.IsNullOrEmpty(user))
			{
				panel.PendingAccount = user;
			}
		}

		/// <summary>
		/// Always creates a new panel rather than reusing one. It adds the panel to the workspace,
		/// then populates it before the account is set.
		/// </summary>
		public static void OpenNewReport(string acc = "")
		{
			ReportPanel panel = new ReportPanel();
			WorkspaceRegistry.Current2.Workspace.AddPanel(panel, true, false);
			if (panel != null)
			{
				panel.SetPanelMode(null);
				panel.IsPopup = true;
				panel.IsDockable = false;
				panel.Refresh();
				panel.populate();
				panel.PendingAccount = acc;
			}
		}

		/// <summary>
		///     Request a contract specification report on instruments
		/// </summary>
		/// <param name="ins">Instruments</param>
		public static void RunContractSpecificationsAsync(List<Instrument2> ins)
		{
			// Queues the request so that the report service call stays off the calling thread.
			ThreadPoolHelper.QueueUserWorkItem(GenerateContractSpecifications, ins);
		}

		/// <summary>
		/// Runs on a pool thread. The data cache comes from the first instrument's tradable and
		/// route, and a null or empty list, or a missing report key, ends the method silently.
		/// </summary>
		public static void GenerateContractSpecifications(object obj)
		{
			try
			{
				var ins = obj as List<Instrument2>;
				if (ins == null)
				{
					return;
				}
				if (ins.Count == 0)
				{
					return;
				}
				var dataCache = ((Entry)AppContext2.AppContext.CurrentUser().Session.GetTradables().Find(ins[0].TradableId, ins[0].RouteId)).DataCache;
				var allowedReport = dataCache.GetReports().FindByKey("_REPORTKEY_Contract Specification Report");

				if (allowedReport == null)
				{
					return;
				}
				var repParams = new ReportParameters(allowedReport.Id, allowedReport.ToString());

				repParams.Header.SetDate(Utils.Now());
				repParams.SetTimeout(600000);

				string instStr = "";
				// Joins the instruments with a trailing comma, so two instruments A and B give
				// "A,B,".
				for (int i = 0; i < ins.Count; i++)
				{
					instStr += ins[i] + ",";
				}

				repParams.AddParam("<param name='instruments' type='5' value='" + instStr + "' />");

				// The report is fetched synchronously on this pool thread. The result is then
				// passed to the UI thread through ComboHelper.Invoker.
				var report = dataCache.GetConnection().GetReportService().GetReport(repParams);
				Ui2.ComboHelper.Invoker.BeginInvoke(new ReportReadyHandler(ShowContractReport), report, repParams);
				

			}
			catch (Exception ex)
			{
				Utils.Log("ReportPanel::GenerateContractSpecifications() error: " + ex.Message);
				// Errors are logged and then shown in a message box on the UI thread.
				Ui2.ComboHelper.Invoker.BeginInvoke(new AccountChangedHandler(ShowContractError), ex.Message);
			}
		}

		private static void ShowContractError(string text)
		{
			AdvancedMessageBox.ShowWithOptions(text,
									   Localizer.GetString("screen.exportTable.Warning"),
									   MessageBoxButtons.OK,
									   AdvancedMessageBoxIcon.Exclamation,
									   true, null, null, true);
		}

		/// <summary>
		/// Opens with the Preview format and no parent, so the panel keeps its current bounds and
		/// OnReportReceived runs none of the three file exports.
		/// </summary>
		private static void ShowContractReport(Report report, ReportParameters pTable)
		{
			OpenReportPanel(ExportFormat.Preview, report, pTable, null);
		}

		#endregion
	}
}
