/*
 * Lets the user pick a report and account, then turns the received report into an Excel workbook,
 * an HTML file or a CSV file while a status object and a bottom label track progress. The selector
 * control raises a start event, which resets the status, and a received event, which runs the
 * chosen export. Excel and CSV exports hand their work to pool threads, and each export ends in a
 * Finish method that sets the status and updates the label on the UI thread. Static helpers build
 * the HTML page and its header template, open the single report panel, and fetch a contract
 * specification report on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountLookup;
using AccountSelection;
using App.MutualClosing;
using ChartActions;
using Controls2;
using Core2;
using ExcelExport;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Reporting;
using Resources;
using ExportType = AccountSelection.ReportExportFormat;
using ExportInfo = App.Panels.TableDescription;
using Report = global::Trading.Orders.QuickTableSet;
using ReportGenerationParams = global::App.Messages.ReportDefinition;
using ReportTable = global::Trading.Orders.QuickTable;
using ReportColumn = global::Trading.Orders.QuickTableColumn;
using ReportRow = global::Trading.Orders.QuickTableRow;
using AdditionalParams = global::App.Messages.AdditionalParams;

namespace App.Panels
{
	[ScreenName("ReportPanel")]
	public partial class ReportPanel : ApplicationPanelBase
	{
		/// <summary>
		/// Write-only pass-through to the selector; ignored once destroy has cleared it.
		/// </summary>
		public com.TalnoNor.Trading.AllowedReport SelectedReport
		{
			set
			{
				if (m_newReportsControl != null) m_newReportsControl.SelectReport(value);
			}
		}

		public string AccountNames
		{
			set
			{
				if (m_newReportsControl != null) m_newReportsControl.AccountNames = value;
			}
		}

		/// <summary>
		/// The status object is a field initializer, so it already exists when Localize sets its
		/// description at the end of this constructor.
		/// </summary>
		public ReportPanel(AppContext app)
			: base(app)
		{
			SetSizeLimited(312, 100);
			AutoMinimize = false;
			AutoSize = true;
			ShowValue = false;
			FloatingValue = true;

			// The selector starts with CSV as its export format and is docked at the top; the
			// bottom area below holds the result label, which stays hidden until a report
			// finishes.
			m_newReportsControl = new ReportSelector(global::Charting.UserSession.Current)
			{
				Dock = DockStyle.Top,
				ContextMenuStrip = new ChartActionToolStrip(),
				ExportFormat = ExportType.Csv
			};
			m_newReportsControl.ReportReceived += new ReportReceivedHandler(m_newReportsControl_FinishExport);
			m_newReportsControl.ReportStarted += new ReportStartedHandler(m_newReportsControl_StartExporting);
			m_newReportsControl.AccountSelectionChanged += new Action<LookupSelectorBase, List<Account>>(m_newReportsControl_AccountSelectionChanged);
			m_newReportsControl.ReportSelectorSizeChanged += new ReportSelectorSizeChangedHandler(ReportPanel_TableWidthChanged);

			Controls.Add(m_newReportsControl);

			m_bottomInfo = new AdvancedLabel() { Location = new Point(8, 0), Size = new Size(338, 40), Visible = false };
			m_bottomArea = new TradeSplitContainer() { AutoSize = true, Dock = DockStyle.Bottom };
			m_bottomArea.Controls.Add(m_bottomInfo);
			Controls.Add(m_bottomArea);

			// Theme and localization run last because both forward to the selector created above.
			BuildPopupMenu(false);

			ProcessHotkeysMenu();
			ThemeChanged();
			Localize();
			IsColumnManagerAvailable = false;
			ShowHint = true;
		}

		/// <summary>
		/// The panel is sized to the selector's content plus padding on both sides; for example, a
		/// 300 by 80 selector with padding of 6 on every side gives 312 by 92. That size is also
		/// set as the minimum, so the panel cannot shrink below it.
		/// </summary>
		void ReportPanel_TableWidthChanged(int width, int height)
		{
			Size newSize = new Size(width + PanelPadding.Left + PanelPadding.Right, height + PanelPadding.Bottom + PanelPadding.Top);
			MinimumSize = newSize; Size = newSize;
		}

		/// <summary>
		/// Pushes the selector's account choice out to linked panels, except after destroy, in
		/// multi-tools mode, while the action gate is enabled, or when the sender is disabled by an
		/// account-linked workspace that it ignores.
		/// </summary>
		void m_newReportsControl_AccountSelectionChanged(LookupSelectorBase sender, List<Account> accounts)
		{
			if (m_newReportsControl == null)
				return;
			if (FeatureToggles.MultiToolsGUI())
				return;
			if (ActionGate.IsEnabled())
				return;
			if (sender.IgnoreAccountLinkedWorkspace && sender.IsDisabledByAccountLinkedWorkspace)
				return;
			AccountLinking_Out(accounts);
		}

		/// <summary>
		/// Incoming linked accounts are turned into a names string and shown in the selector.
		/// </summary>
		public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
		{
			base.AccountLinking_In(accounts, app);
			m_newReportsControl.AccountNames = Account.GetAccountsNames(accounts);
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			if (m_newReportsControl != null)
				m_newReportsControl.ThemeChanged();
		}

		public override void Localize()
		{
			base.Localize();
			if (m_newReportsControl != null)
				m_newReportsControl.Localize();

			HelpTopic = "NewReport.helpIndex";
			prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.info");
		}

		/// <summary>
		/// Report types are loaded only while the selector still exists.
		/// </summary>
		public override void populate()
		{
			base.populate();

			if (m_newReportsControl == null)
				return;
			m_newReportsControl.LoadReportTypes();
		}

		/// <summary>
		/// The single-instance lookups in OpenReport and ShowReportForUser use this same string.
		/// </summary>
		public override string ToString()
		{
			return "NEWREPORTSPANEL";
		}

		public override string PanelHeader
		{
			get
			{
				return global::Charting.Localization2.Translate("ribbon.tools.reports");
			}

		}

		/// <summary>
		/// Only the received and started handlers are detached. The selector's parameter state and
		/// export format are copied into the static fields before it is released, and every later
		/// handler that checks for a null selector returns early.
		/// </summary>
		public override void destroy()
		{
			if (m_newReportsControl != null)
			{
				m_newReportsControl.ReportReceived -= new ReportReceivedHandler(m_newReportsControl_FinishExport);
				m_newReportsControl.ReportStarted -= new ReportStartedHandler(m_newReportsControl_StartExporting);

				preview_for_mails = m_newReportsControl.ParamsEnabled;
				m_export_mode = m_newReportsControl.ExportFormat;
				m_newReportsControl.ReleaseParamsState();
				m_newReportsControl = null;
			}
			base.destroy();
		}

		protected override void OnDetachedChanged()
		{
			base.OnDetachedChanged();
			m_newReportsControl.LayoutEnabled = IsDetached;
		}

		/// <summary>
		/// Hides and clears the result label from the previous run, then forces a relayout so the
		/// panel shrinks back.
		/// </summary>
		void m_newReportsControl_StartExporting(bool preview)
		{
			prvStatus.StatusType = StatusType.proceeding;
			prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.loading");
			m_bottomInfo.Text = string.Empty;
			m_bottomInfo.Visible = false;
			OnResize(EventArgs.Empty);
		}

		/// <summary>
		/// Both arguments null means the request was cancelled. A null report, no tables or an
		/// empty first table means no data. Only after those checks does the switch export by the
		/// selector's current format.
		/// </summary>
		void m_newReportsControl_FinishExport(Report report, ReportGenerationParams pTable)
		{
			if (m_newReportsControl == null)
				return;
			if (pTable == null && report == null)
			{
				prvStatus.StatusType = StatusType.error;
				prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.Canceled");
				FinishDownloadingReport(prvStatus.Description);
				return;
			}

			else if (report == null || report.Tables.Count == 0 || report.Tables[0].Rows.Count == 0)
			{
				prvStatus.StatusType = StatusType.error;
				prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.noData");
				FinishDownloadingReport(prvStatus.Description);
				// A server error text replaces the no-data description, because
				// FinishHTMLVizualization gives it priority. With an empty error text it falls to
				// that method's cancel branch instead.
				if (report != null && report.Status())
					FinishHTMLVizualization("", report.ErrorText);
				return;
			}

			//Clean up Additional parameters from internal params
			try
			{
				// Additional parameters are cleared unless the filter contains type='2'. Any
				// exception here is swallowed so that the export still runs.
				if (pTable != null && !string.IsNullOrEmpty(pTable.Filter) && !pTable.Filter.Contains("type='2'"))
				{
					pTable.ClientParams.SetAdditionalParams((AdditionalParams)null);
				}
			}
			catch { }

			string exportedFilePath = null;
			// The switch has no branch for other formats such as None, so for those nothing is
			// exported and the status stays as it was.
			switch (m_newReportsControl.ExportFormat)
			{
				case ExportType.Excel:
					{
						prvStatus.StatusType = StatusType.proceeding;
						prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.ExpingToExcel");
						VizualizeExcelReport(report, pTable);
						break;
					}
				case ExportType.Html:
					{
						prvStatus.StatusType = StatusType.proceeding;
						prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.ExpingToHTML");
						exportedFilePath = ExportToHtml(report, pTable, true, new VizualizationCallback(VizualizeHTMLReport_finish));
						break;
					}
				case ExportType.Csv:
					{
						prvStatus.StatusType = StatusType.proceeding;
						prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.ExpingToCSV");
						exportedFilePath = VizualizeCSVReport(report, pTable);
						break;
					}
			}
			// Only HTML and CSV return a path here. Excel runs asynchronously and returns nothing,
			// and a cancelled dialog returns null or empty, so no folder is opened in those cases.
			// CSV opens its folder itself once its background write finishes.
			if (!string.IsNullOrEmpty(exportedFilePath) && m_newReportsControl.ExportFormat == ExportType.Html)
			{
				ExportUtils.OpenFolder(exportedFilePath, prvStatus.Description, null);
			}
		}

		/// <summary>
		/// Can be called from pool threads. BeginInvoke queues the same call on the label's UI
		/// thread and returns at once.
		/// </summary>
		private void FinishDownloadingReport(string text)
		{
			if (m_bottomInfo.InvokeRequired)
			{
				m_bottomInfo.BeginInvoke(new VizualizationCallback(FinishDownloadingReport), text);
				return;
			}
			m_bottomInfo.Visible = true;

			m_bottomInfo.Text = text;
			OnResize(EventArgs.Empty);
		}

		#region Excel
		/// <summary>
		/// The report and its parameters are stored in fields because the pool-thread worker reads
		/// them from there. If no Excel ProgID is registered, a warning is shown and the export
		/// ends as failed.
		/// </summary>
		private void VizualizeExcelReport(Report report, ReportGenerationParams repParams)
		{
			lastReportParams = repParams; lastReport = report;
			Type execelType = Type.GetTypeFromProgID("Excel.Application");

			if (execelType == null)
			{
				AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("screen.exportTable.InstallExcelfirstPlease"), global::Charting.Localization2.Translate("screen.exportTable.Warning"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Exclamation, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
				FinishExcelVizualization(false);
				return;
			}

			ThreadPool2.QueueUserWorkItem(new WaitCallback(VizualizeExcel));
		}

		/// <summary>
		/// vizualize excel async
		/// </summary>
		/// <param name="t"></param>
		private void VizualizeExcel(object t)
		{
			// Runs on a pool thread and fills one worksheet from the top down with a single row
			// counter.
			ExcelWorker _excel = null;
			bool result = false;
			try
			{
				ReportGenerationParams m_RepParams = lastReportParams;
				_excel = new ExcelWorker();

				// Names longer than 30 characters are cut to their first 30, and the workbook is
				// named after the result. An empty name becomes "Report".
				String m_repName = !string.IsNullOrEmpty(m_RepParams.ReportName) ? m_RepParams.ReportName : "Report";
				if (m_repName.Length > 30)
				{
					m_repName = m_repName.Substring(0, 30);
				}

				//Create a workbook first. (Workbook name, worksheet name).
				if (!_excel.Connect(m_repName + ".xls", m_repName, false))
				{
					throw new Exception("Fail to connect to Excel.");
				}

				object[] cells = null;
				bool[] visible = null;
				// Each table uses a title row, a header row unless it has one column, one row per
				// visible data row, and one blank row. Starting at row 1, a two-column table with
				// three data rows fills rows 1 to 5, leaves row 6 blank, and the next title lands
				// on row 7.
				int row = 1;

				//Add sheets, table by table included
				foreach (ReportTable tbl in lastReport.Tables)
				{
					string tableName = global::Charting.Localization2.Translate(tbl.Name);
					if (!string.IsNullOrEmpty(tbl.Description))
					{
						tableName += " (" + global::Charting.Localization2.Translate(tbl.Description) + ")";
					}

					_excel.FillRow(new string[] { tableName }, row, 1, new bool[] { true });
					_excel.SetBold(row, 0, row, 1, true);
					row++;

					// Single-column tables get no header row and no hidden columns, so their count
					// of visible columns stays 0.
					bool oneColumnTable = (tbl.Columns.Count <= 1);
					int countVisibleColumns = 0;
					List<int> hiddenColumns = new List<int>();
					if (!oneColumnTable)
					{
						cells = new string[tbl.Columns.Count];
						visible = new bool[tbl.Columns.Count];

						for (int i = 0; i < tbl.Columns.Count; i++)
						{
							cells[i] = tbl.Columns[i].Caption;
							visible[i] = true;
							// Columns captioned "#hidden#" are written with a false visibility
							// flag and are left out of the visible count that limits borders, bold
							// and centring.
							if (tbl.Columns[i].Caption == "#hidden#")
							{
								visible[i] = false;
								hiddenColumns.Add(i);
							}
							else
								countVisibleColumns++;
							if (tbl.Columns[i].ComparingType != QuickTableComparingType.Time && tbl.Columns[i].ComparingType != QuickTableComparingType.Normal)
							{
								_excel.ColumnLeftAllign(i);
							}
						}

						_excel.FillRow(cells, row, 1, visible);
						_excel.DrawBorders(row, 1, row, countVisibleColumns);
						for (int i = 0; i < countVisibleColumns; i++)
						{
							_excel.SetAlignment(row, i + 1, ExcelAlignment.Center);
						}
						_excel.SetBold(row, 0, row, countVisibleColumns, true);
						row++;
					}

					// Time columns get text format using a one-based column index.
					foreach (ReportColumn column in tbl.Columns.Where(x => x.ComparingType == QuickTableComparingType.Time).ToList())
					{
						_excel.SetColumnTextFormat(tbl.Columns.IndexOf(column) + 1);
					}

					//Fill the cells in the worksheet.
					for (int i = 0; i < tbl.Rows.Count; i++)
					{
						if (tbl.Rows[i].IsHidden())
							continue;

						cells = new object[tbl.Rows[i].Cells.Count];
						visible = new bool[tbl.Rows[i].Cells.Count];

						for (int j = 0; j < tbl.Rows[i].Cells.Count; j++)
						{
							object valToPrint = tbl.Rows[i].Cells[j].Value;
							// A MinValue time becomes an empty cell; any other time is converted
							// to local time through the user's settings before it is written.
							if (tbl.Columns[j].ComparingType == QuickTableComparingType.Time)
								valToPrint = (DateTime)tbl.Rows[i].Cells[j].DateTimeValue != DateTime.MinValue ? (object)AppContext.Instance.GetSettings().ToLocalTime((DateTime)tbl.Rows[i].Cells[j].DateTimeValue, global::Charting.UserSession.Current.DCache) : string.Empty;

							cells[j] = valToPrint;
							visible[j] = !hiddenColumns.Contains(j);
						}

						_excel.FillRow(cells, row, 1, visible);
						_excel.DrawBorders(row, 1, row, countVisibleColumns);

						row++;
					}
					row++;	//Add additional row before next table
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
				// The workbook is made visible and disconnected even after a failure, so any rows
				// already written are shown.
				if (_excel != null)
				{
					_excel.SetVisible(true);
					_excel.Disconnect();
				}
				_excel = null;

			}
			FinishExcelVizualization(result);
		}

		/// <summary>
		/// A success keeps the current description, while a failure replaces it with the Excel
		/// error text.
		/// </summary>
		private void FinishExcelVizualization(bool result)
		{
			if (result)
				prvStatus.StatusType = StatusType.finished;
			else
			{
				prvStatus.StatusType = StatusType.error;
				prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.ExpToExcelErr");
			}
			FinishDownloadingReport(prvStatus.Description);
		}

		/// <summary>
		/// A server error comes first. Otherwise "OK" finishes, "ERROR" uses the PDF error text,
		/// and any other value, including an empty string, is shown as cancelled.
		/// </summary>
		private void FinishHTMLVizualization(string result, string errorFromServer = null)
		{
			if (!string.IsNullOrEmpty(errorFromServer))
			{
				// Server error text takes priority and is shown with an error status.
				prvStatus.StatusType = StatusType.error;
				prvStatus.Description = errorFromServer;
			}
			else if (result == "OK")
				prvStatus.StatusType = StatusType.finished;
			else if (result == "ERROR")
			{
				prvStatus.StatusType = StatusType.error;
				prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.ExpToPDFErr");
			}
			else
			{
				prvStatus.StatusType = StatusType.error;
				prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.Canceled");
			}
			FinishDownloadingReport(prvStatus.Description);
		}
		#endregion Excel

		#region Static


		/// <summary>
		/// The record count is the first table's row count minus one, and it is -1 when there are
		/// no tables. A translated name with 11 rows in its first table becomes "Name (10)".
		/// </summary>
		public static void BuildReportTitle(Report report, ReportGenerationParams repParams, out string repName, out int countRecords)
		{
			// set file name
			repName = !string.IsNullOrEmpty(repParams.ReportName) ? repParams.ReportName : "";
			repName = global::Charting.Localization2.Translate(repName);
			countRecords = -1;
			if (report.Tables.Count > 0)
			{
				countRecords = report.Tables[0].Rows.Count - 1;
				repName += " (" + countRecords + ")";
			}
		}
		/// <summary>
		/// Builds the style block from the current theme colours on every call and also stores it
		/// in the static cache field.
		/// </summary>
		public static string BuildHtmlStyles()
		{
			reportCss = "<style type=\"text/css\">    body{   font-family:Tahoma, Verdana;   font-size:11px;}    .table{\tfont-size: 11px;\tfont-weight: normal;\tcolor: " + ColorTranslator.ToHtml(AppContext2.Instance.ThemeColors.Colors.ContentColor) +
				";\tbackground-color: " + ColorTranslator.ToHtml(AppContext2.Instance.ThemeColors.Colors.TableAlternativeBackgroundColor) +
				";\tborder-spacing: 1px;   border-collapse: collapse;   border:1px solid #232323;}   .headerRow{\tfont-size: 11px;\tfont-weight: bold;\tcolor: " + ColorTranslator.ToHtml(AppContext2.Instance.ThemeColors.Colors.TableHeaderForeColor) +
				";\tbackground-color: " + ColorTranslator.ToHtml(AppContext2.Instance.ThemeColors.Colors.TableHeaderBackColor) +
				";\t}.tableCaption\t{\tfont-size: 11px;\tfont-weight: bold;\t\tpadding-top: 5px;\t\tpadding-left: 0px;\t\tpadding-right: 7px;\t\tpadding-bottom: 5px;\t\ttext-align:left;\t\tborder:0px solid #232323;               border-spacing: 0px;\t}" +
				"          .header_cell{\tpadding-top: 3px;\tpadding-left: 7px;\tpadding-right: 7px;\tpadding-bottom: 3px;\ttext-align:center;   border:1px solid #232323;}" +
				"             .string_cell{\tpadding-top: 3px;\tpadding-left: 3px;\tpadding-right: 3px;\tpadding-bottom: 3px;\ttext-align:left;   border:1px solid #232323;}" +
				"       .comment_cell{\tpadding-top: 3px;\tpadding-left: 0px;\tpadding-right: 3px;\tpadding-bottom: 3px;\ttext-align:left;   border:0px solid #232323;}" +
				"       .int_cell{\tpadding-top: 3px;\tpadding-left: 3px;\tpadding-right: 3px;\tpadding-bottom: 3px;\ttext-align:right;   border:1px solid #232323;}" +
				"      .alternateRow{\tbackground-color: " + ColorTranslator.ToHtml(AppContext2.Instance.ThemeColors.Colors.TableAlternativeRowBackColor) + ";}           </style>";
			return reportCss;
		}
		/// <summary>
		/// Fills the placeholders of the static header template in turn. Each label and value pair,
		/// such as 3.1 and 3.2, is either filled together or blanked together, so no label appears
		/// without its value, and placeholder 12 is always blank.
		/// </summary>
		private static string GetReportHeader(ReportGenerationParams param, int countRecords)
		{
			string header = headerTemplate;

			// The header image falls back to the login branding bitmap. It is written to the
			// images folder, creating that folder first. A failed save is ignored, but the img tag
			// pointing to that file is still inserted.
			var brokerInfoImg = AppContext2.Instance.ThemeColors.GetBitmap("a_header.brokerinfo.png", false) ?? AppContext2.Instance.ThemeColors.GetBitmap("g_login.login_branding.png", false);

			if (brokerInfoImg != null)
			{
				if (!Directory.Exists(ProjectPaths.ImagesFolder))
				{
					Directory.CreateDirectory(ProjectPaths.ImagesFolder);
				}

				try
				{
					brokerInfoImg.Save(ProjectPaths.GetBrokerinfoImageFilePath(), System.Drawing.Imaging.ImageFormat.Png);
				}
				catch { }

				header = header.Replace("{0}", "<img src='//" + ProjectPaths.GetBrokerinfoImageFilePath() + "' />");
			}
			else
			{
				header = header.Replace("{0}", "&nbsp;");
			}


			string legalEntity = "";
			if (!string.IsNullOrEmpty(param.ClientParams.Firm()))
			{
				legalEntity = param.ClientParams.Firm();
			}
			header = header.Replace("{2}", legalEntity);

			string reportName = "";
			if (!string.IsNullOrEmpty(param.ClientParams.Report()))
			{
				reportName = param.ClientParams.Report();
			}
			header = header.Replace("{4}", reportName);

			string disclaimer = "";
			if (!string.IsNullOrEmpty(param.ClientParams.Disclaimer()))
			{
				disclaimer = param.ClientParams.Disclaimer();
			}
			header = header.Replace("{6}", disclaimer);

			string clause = "";
			if (!string.IsNullOrEmpty(param.ClientParams.Clause()))
			{
				clause = param.ClientParams.Clause();
			}
			header = header.Replace("{8}", clause);

			string additionalInfo = "";
			if (!string.IsNullOrEmpty(param.ClientParams.Additional()))
			{
				additionalInfo = param.ClientParams.Additional();
			}
			header = header.Replace("{10}", additionalInfo);

			header = header.Replace("{12}", "");

			if (param.ClientParams.When().HasValue)
			{
				header = header.Replace("{3.2}", param.ClientParams.When().ToString());
				header = header.Replace("{3.1}", global::Charting.Localization2.Translate("screen.reports.reportHeaders.date"));
			}
			else
			{
				header = header.Replace("{3.1}", "");
				header = header.Replace("{3.2}", "");
			}

			string acNo = "";
			if (!string.IsNullOrEmpty(param.ClientParams.For()))
			{
				acNo = param.ClientParams.For();
			}
			// The account row is left out both when the account text is empty and when it equals
			// "all users" in any letter case.
			if (acNo.ToLower() != "all users" && !string.IsNullOrEmpty(acNo)) // "all users" is the texts (From BOE)
			{
				header = header.Replace("{5.2}", acNo);
				header = header.Replace("{5.1}", global::Charting.Localization2.Translate("screen.reports.reportHeaders.account"));
			}
			else
			{
				header = header.Replace("{5.2}", "");
				header = header.Replace("{5.1}", "");
			}

			string owner = "";
			if (!string.IsNullOrEmpty(param.ClientParams.Owner()))
			{
				owner = param.ClientParams.Owner();
				header = header.Replace("{7.2}", owner);
				header = header.Replace("{7.1}", global::Charting.Localization2.Translate("screen.reports.reportHeaders.owner"));
			}
			else
			{
				header = header.Replace("{7.2}", "");
				header = header.Replace("{7.1}", "");
			}

			string currency = "";
			if (!string.IsNullOrEmpty(param.ClientParams.Currency()))
			{
				currency = param.ClientParams.Currency();
				header = header.Replace("{9.2}", currency);
				header = header.Replace("{9.1}", global::Charting.Localization2.Translate("screen.reports.reportHeaders.currancy"));
			}
			else
			{
				header = header.Replace("{9.2}", "");
				header = header.Replace("{9.1}", "");
			}

			// From and To come from the same period object, so both rows are filled or blanked
			// together.
			if (param.ClientParams.Period() != null)
			{
				string fromDate = param.ClientParams.Period().From().ToString();
				header = header.Replace("{11.2}", fromDate);
				header = header.Replace("{11.1}", global::Charting.Localization2.Translate("screen.reports.reportHeaders.from"));

				string toDate = param.ClientParams.Period().To().ToString();
				header = header.Replace("{13.2}", toDate);
				header = header.Replace("{13.1}", global::Charting.Localization2.Translate("screen.reports.reportHeaders.to"));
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
		/// Writes the head, the styles, an optional header and one HTML table per report table. The
		/// order of the pieces matters because of how the style block is reopened.
		/// </summary>
		public static string BuildHtmlReport(Report report, ReportGenerationParams repParams, bool withReportHeader)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<html><head>  <meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1251\"><title>");

			string repName;
			int countRecords;
			BuildReportTitle(report, repParams, out repName, out countRecords);

			sb.Append(repName + "</title>");
			string reportStyle = BuildHtmlStyles();

			if (!withReportHeader)
			{
				// Full width is added to the table class only when the header is left out.
				reportStyle = reportStyle.Replace(".table{", ".table{width=100%;"); //width =100% must be appear only if need hide header
			}

			// The style block's closing tag is removed so that the scrollbar rules below go into
			// the same block, and it is closed again afterwards.
			reportStyle = reportStyle.Replace("</style>", "");
			sb.Append(reportStyle);

			string customScrollBars = "";
			customScrollBars =
					@"html, body {
	            scrollbar-3dlight-color:#5A5A5A; 
	            scrollbar-arrow-color:#949494;
	            scrollbar-highlight-color: #5A5A5A;
                scrollbar-face-color: " + System.Drawing.ColorTranslator.ToHtml(AppContext2.Instance.ThemeColors.Colors.TableBackcolor) + @";
	            scrollbar-shadow-color:#5A5A5A;
	            scrollbar-darkshadow-color:#5A5A5A;
	            scrollbar-track-color: " + System.Drawing.ColorTranslator.ToHtml(AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor) + @";
                    }  ";
			sb.Append(customScrollBars);

			sb.Append("</style>");
			sb.Append("</head> <body style='background-color: " + System.Drawing.ColorTranslator.ToHtml(AppContext2.Instance.ThemeColors.Colors.TextBox_BackGround_Color) + ";'>");

			if (withReportHeader)
			{
				sb.Append(GetReportHeader(repParams, countRecords));
			}

			foreach (ReportTable tbl in report.Tables)
			{
				string tableName = "";

				try
				{
					 tableName = tbl.Name;
					 if (!string.IsNullOrEmpty(tableName))
					 {
						 // For names that start with the "Custom Report:" prefix, the caption ends
						 // up as the translated remainder once the prefix is removed.
						 if (tableName.StartsWith("Custom Report:"))
						 {
							 string repNameCut = tableName.Replace("Custom Report:", "").Trim();

							 if (!Localizer.HasKey("AdditionalProperty.customReport"))
							 {
								 tableName = global::Charting.Localization2.Translate("AdditionalProperty.customReport") + " ";
							 }
							 else
								 tableName = "";

							 tableName = global::Charting.Localization2.Translate(repNameCut);
						 }
						 else
							 tableName = global::Charting.Localization2.Translate(tableName);
					 }

					 if (!string.IsNullOrEmpty(tbl.Description))
					 {
						 tableName = tableName + " (" + global::Charting.Localization2.Translate(tbl.Description) + ")";
					 }
				}
				catch(Exception )
				{
					tableName = "";
				}

				bool oneColumnTable = (tbl.Columns.Count <= 1);

				sb.Append("<table class ='table'" + (oneColumnTable ? "style='border:1px;'" : "") + " >");
				// A caption is written only when the header is shown and the name is not empty.
				if (!String.IsNullOrEmpty(tableName) & withReportHeader)
				{
					string addTableCaption = "";

					if (!string.IsNullOrEmpty(tbl.FetchSize))
					{
						string limitStr = tbl.FetchSize;
						double limitVal = 0;
						if (double.TryParse(limitStr, out limitVal))
						{
							// The red note is added when the parsed fetch size is positive and
							// larger than the row count minus one. With a fetch size of 500 and
							// 201 rows it reads with 200 and 500.
							if(limitVal>0 && limitVal > tbl.Rows.Count-1 )
								addTableCaption ="<font color='red'> (" + Localizer.GetString("AdditionalProperty.tooLargeData", new string[] { (tbl.Rows.Count-1).ToString(), limitVal.ToString() }, null) + ")</font>";
						}
					}
					sb.Append("<caption class='tableCaption'><h4 style='text-align:center'>" + tableName + addTableCaption+ " </h4></caption>");
				}

				List<int> hiddenColumns = new List<int>();
				if (!oneColumnTable)
				{
					sb.Append("<tr class='headerRow'>");
					for (int i = 0; i < tbl.Columns.Count; i++)
					{
						if (tbl.Columns[i].Caption == "#hidden#")
						{
							hiddenColumns.Add(i);
							continue;
						}
						sb.Append("<th class='header_cell'>");
						sb.Append(tbl.Columns[i].Caption);
						sb.Append("</th>");
					}
					sb.Append("</tr>");
				}

				// An empty table gets one centred placeholder row that spans every column, hidden
				// ones included.
				if (tbl.Rows.Count == 0)
				{
					sb.Append("<tr>");
					sb.Append("<td class='string_cell' style='text-align:center;' colspan='" + tbl.Columns.Count + "'>");
					sb.Append(global::Charting.Localization2.Translate("screen.reports.reports.noItemAvailable"));
					sb.Append("</td>");
					sb.Append("</tr>");
				}

				for (int i = 0; i < tbl.Rows.Count; i++)
				{
					// Rows with even indexes (0, 2, 4 and so on) get the alternate background
					// class.
					if ((i % 2) == 0) sb.Append("<tr class='alternateRow'>");
					else sb.Append("<tr>");
					for (int j = 0; j < tbl.Rows[i].Cells.Count; j++)
					{
						if (hiddenColumns.Contains(j))
							continue;

						string cellVal = tbl.Rows[i].Cells[j].Text;
						// Already-escaped angle brackets are unwrapped first and then every
						// bracket is escaped again; newlines become "<BR>" last so that tag stays
						// intact.
						cellVal = cellVal.Replace("&amp;lt;", "&lt;").Replace("&amp;gt;", "&gt;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\n", "<BR>");

						// A single-column table treats each cell as a translation key and uses the
						// borderless comment class. Other tables only expand dollar keys inside
						// the text.
						if(oneColumnTable)
							cellVal = global::Charting.Localization2.Translate(cellVal);
						else
							cellVal = global::Charting.Localization2.ExpandDollarKeys(cellVal);

						if (!oneColumnTable)
						{
							if (tbl.Columns[j].ComparingType == QuickTableComparingType.Numeric)
								sb.Append("<td class='int_cell'>");
							else
								sb.Append("<td class='string_cell'>");

							// Time columns drop the escaped cell text and show the converted local
							// time instead, or nothing for MinValue.
							if (tbl.Columns[j].ComparingType == QuickTableComparingType.Time)
								cellVal = (DateTime)tbl.Rows[i].Cells[j].DateTimeValue != DateTime.MinValue ? AppContext.Instance.GetSettings().ToLocalTime((DateTime)tbl.Rows[i].Cells[j].DateTimeValue, global::Charting.UserSession.Current.DCache).ToString() : string.Empty;

							sb.Append(cellVal);
							sb.Append("</td>");
						}
						else
						{
								sb.Append("<td class='comment_cell'>");
								sb.Append(cellVal);
								sb.Append("</td>");
						}
					}
					sb.Append("</tr>");
				}
				sb.Append("</table><BR><BR>");
			}

			sb.Append("</body></html>");
			return sb.ToString();
		}

		/// <summary>
		/// The callback receives "Empty params" for a null report, "cancel" when the dialog is
		/// dismissed, null on success, and the exception message on failure. Null is returned for
		/// the first two cases; otherwise it returns the chosen path or, after an exception,
		/// whatever name had been set before it was thrown.
		/// </summary>
		public static string ExportToHtml(Report report, ReportGenerationParams repParams, bool withReportHeader, VizualizationCallback callback)
		{
			string getFilePath = null;
			try
			{
				if (report == null)
				{
					if (callback != null)
						callback("Empty params");
					return null;
				}

				string html = BuildHtmlReport(report, repParams, withReportHeader);

				SaveFileDialog dlg = new SaveFileDialog();
				dlg.DefaultExt = "htm";
				dlg.Filter = "HTM files(*.htm)|*.htm|All files(*.*)|*.*";

				string repName;
				int countRecords;
				BuildReportTitle(report, repParams, out repName, out countRecords);
				// The suggested name is the upper-cased title with its record count. Slashes
				// become dashes, and the regex turns each colon that has at least two characters
				// before it into a dash, so "AB:CD.htm" becomes "AB-CD.htm".
				repName = repName.ToUpper();
				getFilePath = repName + ".htm";
				getFilePath = getFilePath.Replace("/", "-");
				getFilePath = System.Text.RegularExpressions.Regex.Replace(getFilePath, @"(.{2,}?):", "$1-");
				dlg.FileName = getFilePath;

				//here remember dir.
				ProjectPaths.RememberDir(ProjectPaths.GetLastReportExportDir());
				dlg.InitialDirectory = ProjectPaths.GetLastReportExportDir();

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					getFilePath = dlg.FileName;
					// The page is written as UTF-16 (Encoding.Unicode).
					File.WriteAllText(getFilePath, html, Encoding.Unicode);
				}
				else
				{
					if (callback != null)
						callback("cancel");
					return null;
				}

				if (callback != null)
					callback(null);
			}
			catch (Exception ex)
			{
				if (callback != null)
					callback(ex.Message);
			}
			return getFilePath;
		}
		static string headerTemplate = "<table border='1' width='100%' align='center' class='table' style='font-family : Tahoma !important; font-size:10; border:0px solid #DCDADC;'><tr height='50px'>\t<td width='100%' style='border:0px solid #DCDADC;' colspan='3'>{0}</td></tr>" +
			"<tr>\t<td style='font-size:12; font-weight: bold; border: 0px; width:100%; solid #DCDADC;'><nobr>{2}\t</nobr></td>   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{3.1}&nbsp&nbsp</nobr></td>   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{3.2}</nobr></td></tr>" +
			"<tr>\t<td style='border:0px solid #DCDADC; width:350px'><div style=' width:300px;' align='left'>{4}\t</div></td>   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{5.1}&nbsp&nbsp</nobr></td>   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{5.2}</nobr></td></tr>" +
			"<tr>\t<td style='border:0px solid #DCDADC;'><nobr>{6}\t</nobr></td>   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{7.1}&nbsp&nbsp</nobr></td>   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{7.2}</nobr></td></tr>" +
			"<tr>\t<td style='border:0px solid #DCDADC;'><nobr>{8}\t</nobr></td>   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{9.1}&nbsp&nbsp</nobr></td>   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{9.2}</nobr></td></tr>" +
			"<tr>\t<td style='border:0px solid #DCDADC;'><nobr>{10}\t</nobr></td>   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{11.1}&nbsp&nbsp</nobr></td>   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{11.2}</nobr></td></tr>" +
			"<tr>\t<td style='border:0px solid #DCDADC;'><nobr>{12}\t</nobr></td>   <td style='width :110; text-align:right; border:0px; solid #DCDADC;'><nobr>{13.1}&nbsp&nbsp</nobr></td>   <td style='width :130; text-align:right; border:0px; solid #DCDADC;'><nobr>{13.2}</nobr></td></tr></table>";
		#endregion

#region CSV
		/// <summary>
		/// An empty message means success and "cancel" means cancelled. Any other text, including
		/// "Empty params", is shown with the HTML error text.
		/// </summary>
		private void VizualizeHTMLReport_finish(string errMess)
		{
			if (String.IsNullOrEmpty(errMess))
				prvStatus.StatusType = StatusType.finished;
			else
			{
				if (errMess == "cancel")
				{
					prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.Canceled");
					prvStatus.StatusType = StatusType.error;
				}
				else
				{
					prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.ExpToHTMLErr");
					prvStatus.StatusType = StatusType.error;
				}
			}
			FinishDownloadingReport(prvStatus.Description);
		}


		/// <summary>
		/// Returns the chosen path, or an empty string when the dialog is cancelled. Nothing is
		/// written to disk before this method returns.
		/// </summary>
		private string VizualizeCSVReport(Report report, ReportGenerationParams repParams)
		{
			lastReportParams = repParams;
			string fileName = null;
			// The result starts as "ERROR" so that a failure before the write is queued reports
			// the CSV error text.
			string result = "ERROR";
			try
			{
				SaveFileDialog dlg = new SaveFileDialog();
				dlg.DefaultExt = "csv";
				dlg.Filter = "CSV files(*.csv)|*.csv|All files(*.*)|*.*";

				// As in the Excel path, the name defaults to "Report" and is cut to 30 characters.
				// It is then upper-cased and stamped with the server's UTC short date and time
				// before slashes and colons are replaced.
				String m_repName = !String.IsNullOrEmpty(repParams.ReportName) ? repParams.ReportName : "Report";
				if (m_repName.Length > 30)
				{
					m_repName = m_repName.Substring(0, 30);
				}
				m_repName = m_repName.ToUpper();
				fileName = m_repName + "_" + Utils.ServerUtcTime.ToShortDateString() + "_" + Utils.ServerUtcTime.ToShortTimeString() + ".csv";
				fileName = fileName.Replace("/", "-");
				fileName = System.Text.RegularExpressions.Regex.Replace(fileName, @"(.{2,}?):", "$1-");
				dlg.FileName = fileName;

				//here remember dir.
				ProjectPaths.RememberDir(ProjectPaths.GetLastReportExportDir());
				dlg.InitialDirectory = ProjectPaths.GetLastReportExportDir();

				if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					fileName = dlg.FileName;
				}
				else
				{
					// "CANCEL" matches neither "OK" nor "ERROR", so it takes the cancelled branch.
					FinishCSVReportVisualization("CANCEL");
					fileName = string.Empty;
					return fileName;
				}

				List<DataTableResult> toExportTable = new List<DataTableResult>();
				foreach (var rep in report.Tables)
				{
					string tableName;
					// A table name with an "AdditionalProperty." key is translated through that
					// key; otherwise the name itself is translated.
					var langResult = Localizer.HasKey("AdditionalProperty." + rep.Name);
					if (langResult)
						tableName = global::Charting.Localization2.Translate("AdditionalProperty." + rep.Name);
					else
						tableName = global::Charting.Localization2.Translate(rep.Name);
					if (!string.IsNullOrEmpty(rep.Description))
					{
						tableName = tableName + " (" + global::Charting.Localization2.Translate(rep.Description) + ")";
					}

					// Each report table is loaded into a hidden export-mode grid, and the grid
					// produces the data table that the CSV writer consumes.
					ExportInfo exportInfo = new ExportInfo(rep);
					QuickTable m_gridData = new QuickTable();
					m_gridData.BindTable(new ReportTableRow(exportInfo, null), this);
					m_gridData.Visible = false;
					m_gridData.IsExportTable = true;
					foreach (ReportRow row in rep.Rows)
					{
						m_gridData.GetOrCreateRow(new ReportTableRow(exportInfo, row));
					}

					DataTableResult exportTable = m_gridData.GetExportDataTable(null, false);
					exportTable.TableName = tableName;
					toExportTable.Add(exportTable);
				}

				result = "OK";
				// The CSV is written on a pool thread after the dialog closes; its folder is
				// opened once the file is written.
				ThreadPool2.QueueUserWorkItem(new WaitCallback(t =>
					{
						ExportUtils.ExportToCSV(toExportTable, fileName);
						ExportUtils.OpenFolder(fileName, prvStatus.Description, null);
						FinishCSVReportVisualization(result);
					}));
			}
			catch (Exception ex)
			{
				// Failures before the write is queued are reported with the CSV error text.
				FinishCSVReportVisualization(result);
				Utils.Log("ReportPanel::VizualizeCSVReport() error: " + ex.Message);
			}
			return fileName;
		}

		/// <summary>
		/// "OK" finishes and "ERROR" uses the CSV error text. Any other value is shown as
		/// cancelled.
		/// </summary>
		private void FinishCSVReportVisualization(string result)
		{
			if (result == "OK")
				prvStatus.StatusType = StatusType.finished;
			else if (result == "ERROR")
			{
				prvStatus.StatusType = StatusType.error;
				prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.ExpToCSVErr");
			}
			else
			{
				prvStatus.StatusType = StatusType.error;
				prvStatus.Description = global::Charting.Localization2.Translate("screen.reports.reports.Canceled");
			}
			FinishDownloadingReport(prvStatus.Description);
		}
#endregion CSV

		#region Static Methods
		/// <summary>
		/// shows report in panel
		/// </summary>
		public static void OpenReport(ExportType reportType, Report report, ReportGenerationParams pTable, ReportPanel parent)
		{
			// Fetches the one report panel by the same string that ToString returns, and gives up
			// if none is available.
			ReportPanel rep = (ReportPanel)PanelManager.Instance.GetSingleInstancePanel("NEWREPORTSPANEL", true, true, true);

			if (rep == null)
				return;

			// With a parent in multi-tools mode, the panel covers the middle 80 percent of the
			// primary screen, so a 1920 by 1080 screen gives 192, 108, 1536, 864. Without that
			// mode it copies the parent's bounds shifted 60 pixels right and down. Without a
			// parent the bounds stay as they are.
			if(parent!=null)
			{
				if(FeatureToggles.MultiToolsGUI())
				{
					Rectangle bounds = Screen.PrimaryScreen.Bounds;
					bounds = new Rectangle((int)(bounds.Left + bounds.Width * 0.1), (int)(bounds.Top + bounds.Height * 0.1), (int)(bounds.Width * 0.8), (int)(bounds.Height * 0.8));
					rep.Bounds = bounds;
				}
				else
				{
					rep.Bounds = parent.Bounds;
					rep.Top += 60;
					rep.Left += 60;
				}

			}

			rep.VizualizeReport_internal(reportType, report, pTable);
		}

		/// <summary>
		/// Forces the export format and reuses the same received-report path that the selector
		/// triggers. Multi-tools mode then hides the selector and relays out the panel.
		/// </summary>
		private void VizualizeReport_internal(ExportType reportType, Report report, ReportGenerationParams pTable)
		{

			if (m_newReportsControl == null)
				return;
			m_newReportsControl.ExportFormat = reportType;

			m_newReportsControl_FinishExport(report, pTable);
			if (FeatureToggles.MultiToolsGUI())
			{
				m_newReportsControl.Visible = false;
				OnResize(EventArgs.Empty);
			}

			// The panel title is set only when a report name is present.
			if (!string.IsNullOrEmpty(pTable.ReportName))
				Text = global::Charting.Localization2.Translate(pTable.ReportName);
		}

		/// <summary>
		/// The account names are changed only when a user is given, so an empty user keeps the
		/// current selection.
		/// </summary>
		public static void ShowReportForUser(com.TalnoNor.Trading.AllowedReport report, string user)
		{
			ReportPanel rep = (ReportPanel)PanelManager.Instance.GetSingleInstancePanel("NEWREPORTSPANEL", true, true, true);
			if (rep == null)
				return;

			rep.SelectedReport = report;
			if (!string.IsNullOrEmpty(user))
			{
				rep.AccountNames = user;
			}

		}


		/// <summary>
		/// Always builds a new panel rather than reusing the single instance. Populate loads the
		/// report types before the account names are applied, and the default empty string is
		/// applied too.
		/// </summary>
		public static void OpenNewReportPanel(string acc = "")
		{
			ReportPanel rep = new ReportPanel(AppContext.Instance);

			TalnoNor.Workspaces.WorkspaceManager.Instance.LoadPanelIfNotExists(rep, true, false);
			if (rep != null)
			{
				rep.SetPanelMode();
				rep.ShowHint = false;
				rep.Refresh();
				rep.populate();
				rep.AccountNames = acc;
			}
		}


		public static void QueueContractSpecReport(List<global::Trading.Orders.IInstrument> ins)
		{
			ThreadPool2.QueueUserWorkItem(new WaitCallback(BuildContractSpecReport), ins);
		}

		/// <summary>
		/// Runs on a pool thread. A null or empty list, or a missing report in the first
		/// instrument's data cache, ends silently. The report request then blocks this thread, and
		/// the result is handed to the UI thread.
		/// </summary>
		public static void BuildContractSpecReport(Object obj)
		{
			try
			{
				List<global::Trading.Orders.IInstrument> ins = obj as List<global::Trading.Orders.IInstrument>;
				if (ins == null) return;
				if (ins.Count == 0)
					return;
				TradeHistory.DataCache2 dCache = ((CachedInstrument)global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(ins[0].TradableId, ins[0].RouteId)).DataCache;
				AllowedReport rep = dCache?.GetReportManager().FindReportByKey("_REPORTKEY_Contract Specification Report");
				if (rep == null)
					return;

				ReportGenerationParams param = new ReportGenerationParams(rep.Id, rep.ToString());

				param.ClientParams.When(Utils.ServerUtcTime);
				param.PageSize = 600000; // 10 min


				// Instruments are joined with a trailing comma, so two instruments A and B give
				// "A,B,".
				string instrs = "";
				for (int i = 0; i < ins.Count; i++)
				{
					instrs += ins[i].ToString() + ",";
				}
				param.AddParam("<param name='instruments' type='5' value='" + instrs + "' />");
				Report ret = dCache.GetUsers().VendorStream.GetReport(param);


				// BeginInvoke on a UI-thread control moves the opening of the panel off the pool
				// thread.
				Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new ReportReceivedHandler(OpenContractSpecificationReport), ret, param);
			}
			catch (Exception ex)
			{
				Utils.Log("ReportPanel::BuildContractSpecReport() error: " + ex.Message);
				// Failures are logged and also shown to the user, again through the UI thread.
				Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new VizualizationCallback(ShowContractSpecError), ex.Message);
			}
		}

		private static void ShowContractSpecError(string text)
		{
			AdvancedMessageBox.ShowWithFocus(text, global::Charting.Localization2.Translate("screen.exportTable.Warning"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Exclamation, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
		}

		/// <summary>
		/// Opens with format None and no parent, so the panel keeps its bounds and the export
		/// switch has no branch for it.
		/// </summary>
		private static void OpenContractSpecificationReport(Report report, ReportGenerationParams pTable)
		{
			OpenReport(ExportType.None, report, pTable, null);
		}

		#endregion
		TradeSplitContainer m_bottomArea;
		/// <summary>
		/// Hidden while an export runs; shows the final status text once an export ends.
		/// </summary>
		Label m_bottomInfo;
		private ReportSelector m_newReportsControl = null;
		private ReportStatus prvStatus = new ReportStatus();
		/// <summary>
		/// Set on the UI thread before the Excel work is queued and read by the pool-thread worker.
		/// </summary>
		private Report lastReport;
		private ReportGenerationParams lastReportParams;
		/// <summary>
		/// Overwritten by each call to BuildHtmlStyles.
		/// </summary>
		private static string reportCss;

		#region exporting
		/// <summary>
		/// Orders grid columns by ascending display index, with equal indexes treated as equal.
		/// </summary>
		public class ColumnDisplayIndexComparer : System.Collections.Generic.IComparer<DataGridViewColumn>
		{
			#region Implementation of IComparer<DataGridViewColumn>

			public int Compare(DataGridViewColumn x, DataGridViewColumn y)
			{
				if (x.DisplayIndex > y.DisplayIndex)
					return 1;
				if (x.DisplayIndex < y.DisplayIndex)
					return -1;
				return 0;
			}

			#endregion
		}
		#endregion

		/// <summary>
		/// Static, so the values copied in destroy stay after the panel instance is gone.
		/// </summary>
		public static bool preview_for_mails = true;
		public static ExportType m_export_mode = ExportType.Csv;
	}
}
