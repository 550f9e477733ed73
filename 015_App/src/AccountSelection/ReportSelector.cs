/*
 * A WinForms control that lets the user pick one of the session's allowed reports, fill in an
 * input control for each supported parameter of that report, and request it in a chosen export
 * format. Selecting a report (from LoadReportTypes, Localize or the user) runs
 * ReportTypeCombo_SelectedIndexChanged, which rebuilds the parameters panel through
 * CreateParamControl. An export menu item calls RunReport, which turns the panel into a
 * ReportRequest through BuildParamsXml and starts reportThread. External reports are fetched from
 * the data cache's vendor stream and passed to the UI thread by OnReportResponse; every path ends
 * in CompleteReport, which clears reportThread, re-enables the controls and raises ReportReceived.
 * The summary flag, the chosen user group and the "by user group" checkbox live in static fields,
 * so they carry over between report switches and between instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AccountLookup;
using App.Panels;
using Controls2;
using Instruments2;
using LoadingIndicators;
using OrderEntry2;
using QuickTableControls;
using ReportRequests;
using Resources;
using Overlays;
using ApplicationHost = Charting.UserSession;
using Utility = com.TalnoNor.Trading.util.Utils;
using GroupItem = App.Alerts.GroupMessage;

namespace AccountSelection
{
	// The server report request and its answer (018's names; App.Panels.ReportRequest is the panels' print request).
	using ReportRequest = App.Messages.ReportDefinition;
	using ReportResponse = Trading.Orders.QuickTableSet;
	using DateRange = App.Messages.DateRange;

	public class ReportSelector : UserControl, ILocalizable, IThemeable
	{
		/// <summary>
		/// Ranks parameters for display. Account-type parameters get 1, date boxes whose name
		/// contains "from" get 5, other date boxes get 6, and everything else gets 100. The ranks
		/// are small, so subtracting them cannot overflow, and parameters of equal rank have no
		/// fixed relative order because List&lt;T&gt;.Sort is not stable.
		/// </summary>
		private class ParamOrderComparer : IComparer<AllowedReportParam>
		{
			public int Compare(AllowedReportParam x, AllowedReportParam y)
			{
				return GetOrder(x) - GetOrder(y);
			}

			private static int GetOrder(AllowedReportParam r)
			{
				if (r.ParamType == AllowedReportParamType.AccountGroup || r.ParamType == AllowedReportParamType.AccountLookup || r.ParamType == AllowedReportParamType.AccountsAndGroups || r.ParamType == AllowedReportParamType.AccountLookupOnlyOneSelect)
				{
					return 1;
				}
				if (r.ParamType == AllowedReportParamType.DateBox)
				{
					// Contains is case-sensitive. For example, "fromDate" ranks 5 and "toDate"
					// ranks 6, so the From picker is laid out above the To picker.
					if (r.Name.Contains("from"))
					{
						return 5;
					}
					return 6;
				}
				return 100;
			}
		}

		/// <summary>
		/// Combo entry that wraps an AllowedReport. Its ToString supplies the text the combo shows.
		/// </summary>
		public class ReportItem
		{
			public AllowedReport Report;

			public bool DisplayVendor;

			public ReportItem(AllowedReport report, bool displayVendor)
			{
				Report = report;
				DisplayVendor = displayVendor;
			}

			public override string ToString()
			{
				// Set when more than one data cache exists, so that reports with the same name can
				// be told apart by route, e.g. "Statement on RouteA". A report with no data cache
				// shows "Statement on ".
				if (DisplayVendor)
				{
					return Report.ToString() + " on " + Report.FDataCache?.RouteName;
				}
				return Report.ToString();
			}
		}

		private bool paramsEnabled = true;

		/// <summary>
		/// RunReport overwrites this on every run, either from the clicked menu item or with Csv,
		/// so a value set from outside lasts only until the next run.
		/// </summary>
		private ReportExportFormat exportFormatValue = ReportExportFormat.Csv;

		/// <summary>
		/// Session given to the second constructor. LoadReportTypes and RunReport read caches
		/// through it, so the control must be built with that constructor before either is called.
		/// </summary>
		private ApplicationHost multiDataCache;

		/// <summary>
		/// Comma-separated account names. OnAccountsSelected updates this, and it is cleared when
		/// the selected report has no account control. RunReport copies it into the request title.
		/// </summary>
		private string accountNames;

		/// <summary>
		/// Route name of the selected report. The static CreateParamControl reads it to pick the
		/// data cache, so it is set before any parameter control is created. Being static, it is
		/// shared by all instances.
		/// </summary>
		private static string currentDataCacheKey = "";

		/// <summary>
		/// Maps each data cache to the ReportRequest built for it. RunReport creates a new table on
		/// every run, and the worker thread enumerates it.
		/// </summary>
		private Hashtable requestTable = new Hashtable();

		private bool layoutEnabled = true;

		private LoadingOverlay reportLoader;

		private ToolStripMenuItem excelMenuItem;

		private ToolStripMenuItem csvMenuItem;

		private ToolStripMenuItem htmlMenuItem;

		/// <summary>
		/// Non-null only while a report is running. It doubles as the busy flag: RunReport and the
		/// button click cancel instead of starting a new run when it is set.
		/// </summary>
		private Thread reportThread;

		/// <summary>
		/// Remembered state of the "by user group" checkbox. It is restored whenever a group
		/// checkbox is created.
		/// </summary>
		private static bool userGroupChecked = false;

		/// <summary>
		/// Last summary flag and user group read from a lookup selector by SaveParamsState. Both
		/// are pushed back into the next lookup that gets created.
		/// </summary>
		private static bool showSummary = false;

		private static GroupItem userGroupId = null;

		/// <summary>
		/// The TextChanged handlers of these pickers are detached, and both fields are reset to
		/// null, each time the report changes.
		/// </summary>
		private AdvancedDateTimePicker fromDatePicker;

		private AdvancedDateTimePicker toDatePicker;

		private IContainer components = null;

		private AdvancedComboBox reportTypeCombo;

		private AdvancedLabel reportTypeLabel;

		private AdvancedButton getReportButton;

		private AdvancedMainBorderedPanel topPanel;

		private AdvancedMainBorderedPanel buttonPanel;

		private AdvancedMainBorderedPanel paramsPanel;

		public event Action<LookupSelectorBase, List<Account>> AccountSelectionChanged;

		public event ReportSelectorSizeChangedHandler ReportSelectorSizeChanged;

		public event ReportReceivedHandler ReportReceived;

		public event ReportStartedHandler ReportStarted;

		public bool ParamsEnabled
		{
			get
			{
				return paramsEnabled;
			}
			set
			{
				paramsEnabled = value;
			}
		}

		public ReportExportFormat ExportFormat
		{
			get
			{
				return exportFormatValue;
			}
			set
			{
				exportFormatValue = value;
			}
		}

		/// <summary>
		/// Matches by reference against the ReportItem wrappers. If nothing matches, the current
		/// selection is kept. Errors, such as an entry that is not a ReportItem, are swallowed.
		/// </summary>
		public void SelectReport(AllowedReport value)
		{
			try
			{
				for (int i = 0; i < reportTypeCombo.Items.Count; i++)
				{
					if (((ReportItem)reportTypeCombo.Items[i]).Report == value)
					{
						reportTypeCombo.SelectedItem = reportTypeCombo.Items[i];
						break;
					}
				}
			}
			catch
			{
			}
		}

		public string AccountNames
		{
			get
			{
				return accountNames;
			}
			set
			{
				// Assigning the names also pushes them into the combo and the lookup selectors
				// through ApplyAccount.
				accountNames = value;
				ApplyAccount = accountNames;
			}
		}

		/// <summary>
		/// Write-only. When several data caches exist, it first selects the first report whose
		/// route matches the account's data cache. That rebuilds the parameters panel, so the loop
		/// below reaches the new AccountLookupSelector controls.
		/// </summary>
		public string ApplyAccount
		{
			set
			{
				if (global::Charting.UserSession.Current.GetDataCaches().Count > 1)
				{
					Account acc = global::Charting.UserSession.Current.GetAccountCache().FindAccount(value);
					if (acc != null && acc.DataCache != null)
					{
						string valueDataCacheName = acc.DataCache.RouteName;
						// -1 means no report on the account's route was found, and the selection
						// is then left alone.
						int selectIndex = -1;
						for (int j = 0; j < reportTypeCombo.Items.Count; j++)
						{
							string currentDataCacheName = ((ReportItem)reportTypeCombo.Items[j]).Report.FDataCache?.RouteName;
							if (valueDataCacheName == currentDataCacheName)
							{
								selectIndex = j;
								break;
							}
						}
						if (selectIndex != -1)
						{
							reportTypeCombo.SelectedIndex = selectIndex;
						}
					}
				}
				try
				{
					for (int i = 0; i < paramsPanel.Controls.Count; i++)
					{
						AccountLookupSelector p = paramsPanel.Controls[i] as AccountLookupSelector;
						if (p != null)
						{
							p.SelectAccount(value);
						}
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// The setter reruns UpdateLayout whatever value is assigned.
		/// </summary>
		public bool LayoutEnabled
		{
			get
			{
				return layoutEnabled;
			}
			set
			{
				layoutEnabled = value;
				UpdateLayout();
			}
		}

		/// <summary>
		/// Builds the designer layout, then attaches the loading overlay to the parameters panel.
		/// Each export menu item is created only when its localization key is not hidden, so any of
		/// the three fields may stay null. Localize comes last because it sets the texts of the
		/// items that were created.
		/// </summary>
		public ReportSelector()
		{
			InitializeComponent();
			reportLoader = new LoadingOverlay(paramsPanel);
			paramsPanel.Padding = new Padding(0);
			reportTypeCombo.MaxDisplayedItems = 20;
			ParamsEnabled = false;
			AutoSize = true;
			getReportButton.ShowSubItems = true;
			getReportButton.AutoExpandOnClick = true;
			getReportButton.Style = AdvancedButtonStyle.Standard;
			// Clicking the button face only cancels a running report. Exports are started from the
			// drop-down items.
			getReportButton.Click += new EventHandler(GetReportButton_Click);
			if (!Localizer.IsHidden("screen.reportSelector.csv"))
			{
				csvMenuItem = new ToolStripMenuItem();
				csvMenuItem.Tag = ReportExportFormat.Csv;
				csvMenuItem.Click += new EventHandler(ExportMenuItem_Click);
				csvMenuItem.AutoSize = false;
				// Item width follows the button width, so the drop-down lines up under the button.
				csvMenuItem.Width = getReportButton.Width;
				getReportButton.DropDownItems.Add(csvMenuItem);
			}
			if (!Localizer.IsHidden("screen.reportSelector.excel"))
			{
				excelMenuItem = new ToolStripMenuItem();
				excelMenuItem.Tag = ReportExportFormat.Excel;
				excelMenuItem.Click += new EventHandler(ExportMenuItem_Click);
				excelMenuItem.AutoSize = false;
				excelMenuItem.Width = getReportButton.Width;
				getReportButton.DropDownItems.Add(excelMenuItem);
			}
			if (!Localizer.IsHidden("screen.reportSelector.html"))
			{
				htmlMenuItem = new ToolStripMenuItem();
				htmlMenuItem.Tag = ReportExportFormat.Html;
				htmlMenuItem.Click += new EventHandler(ExportMenuItem_Click);
				htmlMenuItem.AutoSize = false;
				htmlMenuItem.Width = getReportButton.Width;
				getReportButton.DropDownItems.Add(htmlMenuItem);
			}
			Localize();
			ThemeChanged();
		}

		/// <summary>
		/// Passes the item's Tag, a ReportExportFormat, as the sender, because RunReport reads the
		/// format from its sender argument.
		/// </summary>
		private void ExportMenuItem_Click(object sender, EventArgs e)
		{
			if (sender != null && ((ToolStripMenuItem)sender).Tag is ReportExportFormat)
			{
				RunReport(((ToolStripMenuItem)sender).Tag, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Besides setting texts, this re-selects the current index (or 0 when nothing is
		/// selected). It then calls the selection handler directly, so the parameter labels are
		/// rebuilt in the new language even when the index does not change.
		/// </summary>
		public void Localize()
		{
			Text = Charting.Localization2.Translate("screen.reportSelector.title");
			reportTypeLabel.Text = Charting.Localization2.Translate("screen.reportSelector.reportType");
			if (csvMenuItem != null)
			{
				csvMenuItem.Text = Charting.Localization2.Translate("screen.reportSelector.csv");
			}
			if (excelMenuItem != null)
			{
				excelMenuItem.Text = Charting.Localization2.Translate("screen.reportSelector.excel");
			}
			if (htmlMenuItem != null)
			{
				htmlMenuItem.Text = Charting.Localization2.Translate("screen.reportSelector.html");
			}
			getReportButton.Text = Charting.Localization2.Translate("screen.reportSelector.exportToButton");
			getReportButton.Tooltip = Charting.Localization2.Translate("screen.reportSelector.exportToButton");
			paramsPanel.Text = "";
			int index = 0;
			if (reportTypeCombo.SelectedIndex >= 0)
			{
				index = reportTypeCombo.SelectedIndex;
			}
			if (reportTypeCombo.Items.Count > index)
			{
				reportTypeCombo.SelectedIndex = index;
				ReportTypeCombo_SelectedIndexChanged(reportTypeCombo, null);
			}
			TooltipTypes.ToolTipR.Instance().SetToolTip(reportTypeCombo, Charting.Localization2.Translate("screen.reportSelector.reportTypeCombobox.ToolTip"), false, false);
		}

		/// <summary>
		/// Applies theme colours to the control and the button panel, and forwards the change to
		/// every IThemeable parameter control. QuickTable parameters also get the alternative
		/// background colour on their header.
		/// </summary>
		public void ThemeChanged()
		{
			ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			buttonPanel.Separator.TopColor = AppContext2.Instance.ThemeColors.Colors.ReportSelector_BorderPanel_SeparatorTopColor;
			buttonPanel.Separator.BottomColor = AppContext2.Instance.ThemeColors.Colors.ReportSelector_BorderPanel_SeparatorBottomColor;
			buttonPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.ReportSelector_BorderPanel_BackColor;
			for (int i = 0; i < paramsPanel.Controls.Count; i++)
			{
				IThemeable obj = paramsPanel.Controls[i] as IThemeable;
				obj?.ThemeChanged();
				QuickTable val = paramsPanel.Controls[i] as QuickTable;
				if (val != null)
				{
					val.HeaderBackColor = AppContext2.Instance.ThemeColors.Colors.TableAlternativeBackgroundColor;
				}
			}
			Refresh();
		}

		/// <summary>
		/// Runs the parameterless constructor first, then keeps the session and makes all three
		/// panels visible.
		/// </summary>
		public ReportSelector(ApplicationHost multiDataCache)
			: this()
		{
			this.multiDataCache = multiDataCache;
			paramsPanel.Visible = (topPanel.Visible = (buttonPanel.Visible = true));
			Padding = Padding.Empty;
		}

		/// <summary>
		/// Fills the combo from the allowed reports. The report hashtable is only checked for null.
		/// Entries whose key contains the technical marker are skipped. The vendor suffix is shown
		/// only when Manager and DataCaches exist and there are more than one; a null result
		/// becomes false. Selecting index 0 fires the selection handler, which builds the
		/// parameters for the first report.
		/// </summary>
		public void LoadReportTypes()
		{
			Hashtable reportList = multiDataCache.GetReportCache().GetReports();
			ArrayList availableReports = multiDataCache.GetReportCache().GetAllowedReports();
			reportTypeCombo.Items.Clear();
			bool? displayVendor = global::Charting.UserSession.Current.Manager?.DataCaches?.Count > 1;
			if (reportList != null)
			{
				foreach (AllowedReport item in availableReports)
				{
					if (!item.Key.Contains("_TECHNICALREPORTKEY_"))
					{
						reportTypeCombo.Items.Add(new ReportItem(item, displayVendor.GetValueOrDefault()));
					}
				}
				if (reportTypeCombo.Items.Count > 0)
				{
					reportTypeCombo.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// While disabled, the drop-down is off and the button shows the processing text, so a
		/// click can only reach GetReportButton_Click, which cancels.
		/// </summary>
		private void SetControlsEnabled(bool enabled)
		{
			reportTypeCombo.Enabled = (paramsPanel.Enabled = enabled);
			getReportButton.ShowSubItems = enabled;
			getReportButton.AutoExpandOnClick = enabled;
			if (enabled)
			{
				getReportButton.Tooltip = (getReportButton.Text = Charting.Localization2.Translate("screen.reportSelector.exportToButton"));
			}
			else
			{
				getReportButton.Image = null;
				getReportButton.Tooltip = (getReportButton.Text = Charting.Localization2.Translate("screen.reportSelector.processingRequset"));
			}
		}

		private void GetReportButton_Click(object sender, EventArgs e)
		{
			if (reportThread != null)
			{
				CompleteReport(null, null);
			}
		}

		/// <summary>
		/// The sender is either a ReportExportFormat from a menu item or anything else, which means
		/// Csv. If a run is already active, this call cancels it and returns without starting a new
		/// one.
		/// </summary>
		public void RunReport(object sender, EventArgs e)
		{
			AllowedReport allowedReport;
			if (sender is ReportExportFormat)
			{
				ReportExportFormat reportType = (ReportExportFormat)sender;
				ExportFormat = reportType;
			}
			else
			{
				ExportFormat = ReportExportFormat.Csv;
			}
			try
			{
				if (reportThread != null)
				{
					CompleteReport(null, null);
					return;
				}
			}
			catch
			{
			}
			reportLoader.ShowLoading();
			ReportStarted?.Invoke(true);
			try
			{
				allowedReport = ((reportTypeCombo.SelectedItem == null) ? null : ((ReportItem)reportTypeCombo.SelectedItem).Report);
				// The request title starts as the current account names. BuildParamsXml may
				// overwrite it from the lookup control, and the account step below may clear it.
				requestTable = new Hashtable();
				ReportRequest request = new ReportRequest();
				request.Parameters.Title = AccountNames;
				requestTable[allowedReport.FDataCache] = request;
				int reportId = 0;
				string fixedParams = "";
				if (allowedReport != null)
				{
					reportId = allowedReport.Id;
					fixedParams = ((ReportItem)reportTypeCombo.SelectedItem).Report.KeyForServer;
				}
				foreach (DictionaryEntry i2 in requestTable)
				{
					ReportRequest pTable = (ReportRequest)i2.Value;
					pTable.ReportId = reportId;
					pTable.ReportName = fixedParams;
					pTable.Parameters.StartDate = new DateTime?(Utility.ServerTime);
					pTable.PageSize = new int?(600000);
					DateTime fromDate;
					DateTime toDate;
					// Returns null when the panel has no controls, and an empty string when none
					// of the controls is tagged with a parameter. Both cases skip the date checks.
					string customXomlParams = BuildParamsXml(pTable, out fromDate, out toDate);
					if (!string.IsNullOrEmpty(customXomlParams))
					{
						// Stops before the controls are disabled or a thread is created. Hiding
						// the loader and raising ReportReceived with nulls is enough to undo what
						// was done so far.
						if (fromDate > toDate)
						{
							AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("screen.reportSelector.rangeError"), (string)null);
							ReportReceived?.Invoke(null, null);
							reportLoader.HideLoading();
							return;
						}
						pTable.Filter = customXomlParams;
						// DateTime.MinValue marks a missing picker, so a range is sent only when
						// both From and To exist. For example, a To of 23:59:59 today is cut back
						// to the current server time.
						if (fromDate != DateTime.MinValue && toDate != DateTime.MinValue)
						{
							if (toDate > Utility.ServerTime)
							{
								toDate = Utility.ServerTime;
							}
							pTable.Parameters.SetRange(new DateRange(fromDate, toDate));
						}
					}
					else
					{
						customXomlParams = $"<param name='showLots' value='{Charting.AppContext.Instance.GetSettings().IsQuantityInLots}' />";
					}
					pTable.Parameters.Email = TradeHistory.BrandingManager.FindRuleText("BRANDING_EMAIL");
					pTable.Parameters.Company = TradeHistory.BrandingManager.FindRuleText("BRANDING_COMPANY_DESC");
					pTable.Parameters.Phone = TradeHistory.BrandingManager.FindRuleText("BRANDING_PHONE");
					pTable.Parameters.Url = TradeHistory.BrandingManager.FindRuleText("BRANDING_COMPANY_URL");
					pTable.Parameters.CompanyTitle = TradeHistory.BrandingManager.FindRuleText("BRANDING_COMPANY_NAME");
					// The title is looked up from its first comma-separated entry. With "A1" the
					// request gets A1's currency. With "A1,A2" the title is cleared, but only when
					// A1 is found. The owner is set in both cases.
					if (!string.IsNullOrEmpty(pTable.Parameters.Title))
					{
						string[] accountMasks = pTable.Parameters.Title.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries);
						string uniqueAccMask = ((accountMasks.Length != 0) ? accountMasks[0] : "");
						Account acc = multiDataCache.GetAccountCache().FindAccount(uniqueAccMask);
						if (acc != null)
						{
							if (accountMasks.Length == 1)
							{
								if (acc != null)
								{
									pTable.Parameters.Currency = acc.Currency;
								}
							}
							else
							{
								pTable.Parameters.Title = "";
							}
						}
						pTable.Parameters.Owner = global::Charting.UserSession.Current.DCache.LoginInfo.GetUser().Account.Owner;
					}
				}
				// Disabled before the thread starts, so there is no window in which a second click
				// could start another run.
				SetControlsEnabled(enabled: false);
				// The worker handles each request in turn. External reports are fetched
				// synchronously from the data cache's vendor stream and handed to
				// OnReportResponse, which answers with null when there is no stream. Other reports
				// get no fetch here: CompleteReport is called with the request and a null
				// response.
				reportThread = new Thread((ThreadStart)delegate
				{
					foreach (DictionaryEntry table in requestTable)
					{
						ReportRequest pTable2 = (ReportRequest)table.Value;
						TradeHistory.DataCache2 dataCache = (TradeHistory.DataCache2)table.Key;
						if (allowedReport.ExternalType)
						{
							ReportResponseHandler d = OnReportResponse;
							if (dataCache != null && dataCache.VendorStream != null)
							{
								ReportResponse responce = dataCache.VendorStream.GetReport(pTable2);
								d?.Invoke(pTable2, responce);
							}
							else
							{
								d(pTable2, null);
							}
						}
						else
						{
							CompleteReport(null, pTable2);
						}
					}
				});
				reportThread.Start();
			}
			catch (Exception)
			{
				reportThread = null;
				SetControlsEnabled(enabled: true);
				ReportReceived?.Invoke(null, null);
				reportLoader.HideLoading();
			}
		}

		/// <summary>
		/// Runs on the worker thread. BeginInvoke queues CompleteReport on the UI thread with the
		/// arguments in (response, request) order.
		/// </summary>
		private void OnReportResponse(ReportRequest pTable, ReportResponse responce)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new ReportReceivedHandler(CompleteReport), new object[2] { responce, pTable });
			}
			else
			{
				CompleteReport(responce, pTable);
			}
		}

		/// <summary>
		/// Does nothing when reportThread is already null, so only the first completion or
		/// cancellation of a run raises ReportReceived. A cancellation from a click passes nulls
		/// for both the response and the request.
		/// </summary>
		private void CompleteReport(ReportResponse responce, ReportRequest pTable)
		{
			try
			{
				if (reportThread != null)
				{
					reportThread.Abort();
					reportThread = null;
				}
				else
				{
					return;
				}
			}
			catch
			{
			}
			SetControlsEnabled(enabled: true);
			ReportReceived?.Invoke(responce, pTable);
			reportLoader.HideLoading();
		}

		/// <summary>
		/// Rebuilds the parameters panel for the selected report. The order matters:
		/// currentDataCacheKey must be set before CreateParamControl reads it, and SaveParamsState
		/// must read the old lookup controls before they are disposed.
		/// </summary>
		private void ReportTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (reportTypeCombo.SelectedItem == null)
			{
				return;
			}
			paramsPanel.Visible = false;
			buttonPanel.Visible = false;
			SuspendLayout();
			currentDataCacheKey = ((ReportItem)reportTypeCombo.SelectedItem).Report.FDataCache?.RouteName;
			if (fromDatePicker != null)
			{
				fromDatePicker.TextChanged -= new EventHandler(FromDatePicker_TextChanged);
			}
			if (toDatePicker != null)
			{
				toDatePicker.TextChanged -= new EventHandler(ToDatePicker_TextChanged);
			}
			fromDatePicker = (toDatePicker = null);
			AllowedReport report = ((reportTypeCombo.SelectedItem == null) ? null : ((ReportItem)reportTypeCombo.SelectedItem).Report);
			SaveParamsState();
			// The controls are copied out first because disposing them while walking the live
			// collection would change it.
			Control[] oldParamControls = paramsPanel.Controls.Cast<Control>().ToArray();
			paramsPanel.Controls.Clear();
			foreach (Control oldParamControl in oldParamControls)
			{
				oldParamControl.Dispose();
			}
			// A report without parameters shows only the button panel. In this case
			// ReportSelectorSizeChanged is not raised.
			if (report?.ReportParams == null)
			{
				paramsPanel.Visible = false;
				buttonPanel.Visible = true;
				ResumeLayout();
				return;
			}
			// leftOffset (8) is the starting Y of the first row, and topOffset (9) is the X of
			// each label.
			int leftOffset = 8;
			int topOffset = 9;
			int paramY = leftOffset;
			List<AllowedReportParam> PARAMS = new List<AllowedReportParam>(report.ReportParams.ToArray());
			PARAMS.Sort(new ParamOrderComparer());
			bool accountMaskUsed = false;
			for (int i = 0; i < PARAMS.Count; i++)
			{
				AllowedReportParam p = PARAMS[i];
				// Only these five parameter types get a control. Parameters of any other type are
				// left out of the panel and therefore out of the filter.
				if (p.ParamType == AllowedReportParamType.AccountLookup || p.ParamType == AllowedReportParamType.AccountsAndGroups || p.ParamType == AllowedReportParamType.AccountGroup || p.ParamType == AllowedReportParamType.DateBox || p.ParamType == AllowedReportParamType.AccountLookupOnlyOneSelect)
				{
					Control c = CreateParamControl(p);
					if (c == null)
					{
						continue;
					}
					LookupSelectorBase asp = c as LookupSelectorBase;
					// A lookup with one entry or none offers no choice, so it is skipped and its
					// parameter is not sent.
					if (asp != null && asp.Count <= 1)
					{
						continue;
					}
					// All lookups share the "AdditionalProperty.Account" label key, while other
					// parameters use their own name. A label is added only when the key exists.
					string paramName = "AdditionalProperty." + ((asp != null) ? "Account" : p.Name);
					if (Localizer.HasKey(paramName))
					{
						AdvancedLabel lbl = new AdvancedLabel();
						lbl.Size = new Size(80, 25);
						lbl.TextLineAlignment = StringAlignment.Center;
						lbl.Location = new Point(topOffset, paramY);
						lbl.Text = Charting.Localization2.Translate(paramName);
						paramsPanel.Controls.Add(lbl);
					}
					paramsPanel.Controls.Add(c);
					c.Bounds = new Rectangle(91, paramY, 200, 25);
					// A show-lots checkbox is filled from the user's lots setting, hidden, and
					// skips the row advance, so it takes no space.
					if (p.Name == "IsShowLots" && c is AdvancedCheckBox)
					{
						((AdvancedCheckBox)c).Checked = Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
						c.Visible = false;
						paramsPanel.Controls.Add(c);
						continue;
					}
					// Tables are 100 pixels high, and a table row advances 75 + 33 = 108.
					if (c is QuickTable)
					{
						c.Height = 100;
						paramY += 75;
					}
					else if (c is AdvancedCheckBox checkBoxParam)
					{
						checkBoxParam.Text = Charting.Localization2.Translate(p.Name);
						c.Left -= 4;
						c.Top = paramY + 5;
					}
					else if (c is LookupSelectorBase opa)
					{
						// New lookups get the remembered summary flag, user group and account
						// names, and report their selection changes to OnAccountsSelected.
						accountMaskUsed = true;
						opa.IsSummaryChecked = showSummary;
						if (userGroupId != null)
						{
							opa.SelectedGroup = userGroupId;
						}
						if (!string.IsNullOrEmpty(AccountNames) && c is AccountLookupSelector opa2)
						{
							opa2.SelectAccount(AccountNames);
						}
						opa.AccountsChanged += new Action<LookupSelectorBase, List<Account>>(OnAccountsSelected);
						if (opa.HasGroupItems)
						{
							AdvancedCheckBox checkBox = new AdvancedCheckBox();
							checkBox.Text = Charting.Localization2.Translate("screen.reportSelector.byUserGroup");
							checkBox.Location = new Point(0, paramY + 36);
							checkBox.Width = 91;
							checkBox.Height = 20;
							checkBox.Tag = c;
							// UpdateLayout moves every control that is not a label to X 91. This
							// handler puts the group checkbox back at 88 after every such move.
							checkBox.LocationChanged += delegate
							{
								checkBox.Left = 88;
							};
							checkBox.CheckedChanged += new EventHandler(UserGroupCheckBox_CheckedChanged);
							checkBox.Checked = userGroupChecked;
							paramsPanel.Controls.Add(checkBox);
							checkBox.BringToFront();
						}
						// A lookup with groups takes 32 + 33 = 65 pixels. For example, a lookup
						// with groups followed by From and To pickers gives 8 + 65 + 33 + 33 =
						// 139, and the panel height becomes 139 - 8 = 131.
						int h = (opa.HasGroupItems ? 32 : 0);
						paramY += h;
					}
					paramY += 33;
				}
			}
			if (!accountMaskUsed)
			{
				// Uses the field, not the property, so clearing the names does not run
				// ApplyAccount.
				accountNames = null;
			}
			if (paramsPanel.Controls.Count > 0)
			{
				paramsPanel.Height = paramY - 8;
				paramsPanel.Visible = true;
				buttonPanel.Separator.IsVisible = true;
			}
			else
			{
				paramsPanel.Height = 0;
				paramsPanel.Visible = false;
				buttonPanel.Separator.IsVisible = false;
			}
			buttonPanel.Visible = true;
			ThemeChanged();
			ResumeLayout();
			// Reports the control's width and the bottom of the button panel, which is the height
			// the content needs.
			if (ReportSelectorSizeChanged != null)
			{
				ReportSelectorSizeChanged(Width, buttonPanel.Bottom);
			}
		}

		/// <summary>
		/// Stores the new selection as comma-separated names for the next request title, then
		/// forwards the event unchanged.
		/// </summary>
		private void OnAccountsSelected(LookupSelectorBase sender, List<Account> accounts)
		{
			accountNames = Account.GetAccountsNames(accounts);
			if (AccountSelectionChanged != null)
			{
				AccountSelectionChanged(sender, accounts);
			}
		}

		/// <summary>
		/// Expects the sender's Tag to hold the paired To picker, and keeps its earliest date at
		/// the From value.
		/// </summary>
		private void FromDatePicker_TextChanged(object sender, EventArgs e)
		{
			((AdvancedDateTimePicker)((AdvancedDateTimePicker)sender).Tag).MinDate = ((AdvancedDateTimePicker)sender).Value;
		}

		private void ToDatePicker_TextChanged(object sender, EventArgs e)
		{
			((AdvancedDateTimePicker)((AdvancedDateTimePicker)sender).Tag).MaxDate = ((AdvancedDateTimePicker)sender).Value;
		}

		/// <summary>
		/// The checkbox Tag holds the lookup it controls. The checked state turns group filtering
		/// on for that lookup and is remembered in the static field for the next rebuild.
		/// </summary>
		private void UserGroupCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (sender is AdvancedCheckBox)
			{
				LookupSelectorBase target = ((AdvancedCheckBox)sender).Tag as LookupSelectorBase;
				if (target != null)
				{
					target.UseGroupFilter = ((AdvancedCheckBox)sender).Checked;
					userGroupChecked = ((AdvancedCheckBox)sender).Checked;
				}
			}
		}

		/// <summary>
		/// Walks the tagged controls in panel order and joins one &lt;param name type value/&gt;
		/// element per parameter, with type holding the enum's integer value. fromDate and toDate
		/// stay DateTime.MinValue when their picker is missing, which RunReport reads as no range.
		/// </summary>
		public string BuildParamsXml(ReportRequest pTable, out DateTime fromDate, out DateTime toDate)
		{
			fromDate = DateTime.MinValue;
			toDate = DateTime.MinValue;
			if (paramsPanel.Controls.Count == 0)
			{
				return null;
			}
			string customXomlRightPart = "";
			for (int i = 0; i < paramsPanel.Controls.Count; i++)
			{
				Control c = paramsPanel.Controls[i];
				if (c == null || !(c.Tag is AllowedReportParam))
				{
					continue;
				}
				AllowedReportParam rp = (AllowedReportParam)c.Tag;
				string value = "";
				switch (rp.ParamType)
				{
				case AllowedReportParamType.DateBox:
				{
					DateTime param = ((AdvancedDateTimePicker)c).Value;
					if (c != null && c.Tag is AllowedReportParam)
					{
						if (((AllowedReportParam)c.Tag).Name == "fromDate")
						{
							fromDate = param;
						}
						else if (((AllowedReportParam)c.Tag).Name == "toDate")
						{
							toDate = param;
						}
					}
					// fromDate and toDate keep the picker's own value for the range check, while
					// the value sent in the filter is converted to server time and passed through
					// Utility.toTicks.
					param = Charting.AppContext.Instance.GetSettings().ToServerTime(param, global::Charting.UserSession.Current.DCache, false);
					value = Utility.toTicks(param.Ticks).ToString();
					break;
				}
				case AllowedReportParamType.AccountLookup:
				case AllowedReportParamType.AccountGroup:
				case AllowedReportParamType.AccountsAndGroups:
					// In group mode the lookup's own parameter is replaced by userGroupId and
					// showSummary elements (summary as "1" or "0"). Nothing is emitted when no
					// group is selected.
					if (((LookupSelectorBase)c).UseGroupFilter)
					{
						GroupItem selectedUserGroup = ((LookupSelectorBase)c).SelectedGroup;
						if (selectedUserGroup != null)
						{
							string isShowSummaryCData = (((LookupSelectorBase)c).IsSummaryChecked ? "1" : "0");
							customXomlRightPart += $"<param name='userGroupId' type='{(int)rp.ParamType}' value='{selectedUserGroup.GroupId}' />";
							customXomlRightPart += $"<param name='showSummary' type='{(int)rp.ParamType}' value='{isShowSummaryCData}' />";
						}
						value = null;
						break;
					}
					value = ((LookupSelectorBase)c).SelectedValue;
					// "All" in any letter case means no account filter and is sent as an empty
					// value. Otherwise trailing commas and spaces are trimmed, e.g. "A1, A2, "
					// becomes "A1, A2".
					if (value == null || value.ToLower() == "All".ToLower())
					{
						value = "";
					}
					else
					{
						value = value.TrimEnd(',', ' ');
					}
					pTable.Parameters.Title = value;
					break;
				case AllowedReportParamType.AccountLookupOnlyOneSelect:
					value = ((AccountLookup2)c).SelectedItem.ToString();
					break;
				}
				if (value != null)
				{
					customXomlRightPart += $"<param name='{rp.Name}' type='{(int)rp.ParamType}' value='{value}' />";
				}
			}
			return customXomlRightPart;
		}

		/// <summary>
		/// When the panel holds several lookups, the last one wins, because each overwrites the
		/// same static fields.
		/// </summary>
		private void SaveParamsState()
		{
			if (paramsPanel == null)
			{
				return;
			}
			for (int i = 0; i < paramsPanel.Controls.Count; i++)
			{
				LookupSelectorBase obj = paramsPanel.Controls[i] as LookupSelectorBase;
				if (obj != null)
				{
					showSummary = obj.IsSummaryChecked;
					userGroupId = obj.SelectedGroup;
				}
			}
		}

		/// <summary>
		/// Saves the lookup state to the static fields, then disposes the loading overlay and
		/// leaves reportLoader null.
		/// </summary>
		public void ReleaseParamsState()
		{
			SaveParamsState();
			reportLoader?.Dispose();
			reportLoader = null;
		}

		/// <summary>
		/// Builds the input control for one parameter and tags it with that parameter, which
		/// BuildParamsXml relies on. It returns null for unsupported types, and for account types
		/// when the current data cache has exactly one filtered account. AccountsAndGroups lookups
		/// are the only account type created with AllowMultySelect off.
		/// </summary>
		public static Control CreateParamControl(AllowedReportParam param)
		{
			Control rv = null;
			switch (param.ParamType)
			{
			case AllowedReportParamType.AccountLookup:
			case AllowedReportParamType.AccountGroup:
			case AllowedReportParamType.AccountsAndGroups:
			{
				TradeHistory.DataCache2 userDC = global::Charting.UserSession.Current.GetDataCache(currentDataCacheKey);
				if (userDC == null || userDC.AccountCache.GetFilteredAccounts(true, true, false).Count != 1)
				{
					LookupSelectorBase rv2 = LookupSelectorBase.Create(currentDataCacheKey, param.ParamType);
					rv2.AllowMultySelect = param.ParamType != AllowedReportParamType.AccountsAndGroups;
					rv = rv2;
				}
				break;
			}
			case AllowedReportParamType.AccountLookupOnlyOneSelect:
			{
				// Lists every account in the session and starts with the All item selected.
				AccountLookup2 myControl = new AccountLookup2
				{
					UseAllItem = true,
					ForceShow = true
				};
				List<Account> accountList = global::Charting.UserSession.Current.GetAccounts().Values.ToList();
				myControl.AddItems(accountList, true, null, true);
				myControl.SelectedItems = AccountLookup2.AllAccountItem.ToList();
				rv = myControl;
				break;
			}
			case AllowedReportParamType.DateBox:
			{
				AdvancedDateTimePicker adtp = new AdvancedDateTimePicker(false);
				adtp.CustomFormat = Utility.GetDateTimeFormat(Charting.PropertyKindB.ONLY_DATE);
				adtp.Format = DateTimePickerFormat.Custom;
				adtp.Bounds = new Rectangle(0, 0, 100, 25);
				DateTime dt = Utility.ServerTime;
				// Adding 1950 and 2030 years to DateTime.MinValue, which is year 1, sets the
				// limits at the start of year 1951 and year 2031.
				adtp.MinDate = DateTime.MinValue.AddYears(1950);
				adtp.MaxDate = DateTime.MinValue.AddYears(2030);
				// From starts at 00:00:00 on the current server day and To at 23:59:59, so the
				// default range covers the whole day.
				if (param.Name == "fromDate")
				{
					adtp.Value = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
					adtp.DateTimePickerType = DateTimePickerType.From;
				}
				else if (param.Name == "toDate")
				{
					adtp.Value = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
					adtp.DateTimePickerType = DateTimePickerType.To;
				}
				rv = adtp;
				TooltipTypes.ToolTipR.Instance().SetToolTip(adtp, Charting.Localization2.Translate("screen.reportSelector.beginDatePicker.ToolTip"), false, false);
				TooltipTypes.ToolTipR.Instance().SetToolTip(adtp.ButtonDropDown, Charting.Localization2.Translate("screen.reportSelector.beginDatePicker.ButtonDropDown.ToolTip"), false, false);
				break;
			}
			}
			if (rv != null)
			{
				rv.Tag = param;
			}
			return rv;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateLayout();
		}

		/// <summary>
		/// Labels go to X 8 and all other parameter controls to X 91. The group checkbox is then
		/// moved back to 88 by its own handler.
		/// </summary>
		private void UpdateLayout()
		{
			int leftOffset = 8;
			if (topPanel != null)
			{
				reportTypeLabel.Location = new Point(leftOffset, 20);
				reportTypeCombo.Location = new Point(91, 14);
			}
			if (buttonPanel != null)
			{
				buttonPanel.Controls.OfType<AdvancedLabel>().ToList()
					.ForEach(delegate(AdvancedLabel x)
					{
						x.Left = leftOffset;
					});
			}
			if (paramsPanel != null)
			{
				Control.ControlCollection siftProps = paramsPanel.Controls;
				for (int i = 0; i < siftProps.Count; i++)
				{
					if (siftProps[i] is AdvancedLabel)
					{
						siftProps[i].Left = leftOffset;
					}
					else
					{
						siftProps[i].Left = 91;
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// All three panels dock to the top. WinForms docks the last-added control first, so
		/// topPanel (added last) sits at the top, followed by paramsPanel and then buttonPanel.
		/// </summary>
		private void InitializeComponent()
		{
			reportTypeCombo = new AdvancedComboBox();
			reportTypeLabel = new AdvancedLabel();
			getReportButton = new AdvancedButton();
			topPanel = new AdvancedMainBorderedPanel();
			buttonPanel = new AdvancedMainBorderedPanel();
			paramsPanel = new AdvancedMainBorderedPanel();
			((ISupportInitialize)getReportButton).BeginInit();
			topPanel.SuspendLayout();
			buttonPanel.SuspendLayout();
			SuspendLayout();
			reportTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			reportTypeCombo.DroppedDown = false;
			reportTypeCombo.ForeColor = Color.FromArgb(240, 240, 240);
			reportTypeCombo.Location = new Point(9, 27);
			reportTypeCombo.MaxDisplayedItems = 10;
			reportTypeCombo.MaxDropDownWidth = 400;
			reportTypeCombo.MinDropDownWidth = 20;
			reportTypeCombo.Name = "reportTypeCombobox";
			reportTypeCombo.SelectedIndex = -1;
			reportTypeCombo.SelectedItem = null;
			reportTypeCombo.Size = new Size(200, 21);
			reportTypeCombo.TabIndex = 12;
			reportTypeCombo.SelectedIndexChanged += new EventHandler(ReportTypeCombo_SelectedIndexChanged);
			reportTypeLabel.Location = new Point(6, 5);
			reportTypeLabel.Name = "reportTypeLabel";
			reportTypeLabel.Size = new Size(86, 14);
			reportTypeLabel.TabIndex = 11;
			reportTypeLabel.Text = "Report type:";
			reportTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
			getReportButton.AccessibleRole = AccessibleRole.PushButton;
			getReportButton.Checked = false;
			getReportButton.DialogResult = DialogResult.None;
			getReportButton.Image = null;
			getReportButton.ImageAlign = ContentAlignment.MiddleLeft;
			getReportButton.Location = new Point(11, 16);
			getReportButton.Name = "getReportButton";
			getReportButton.Size = new Size(280, 25);
			getReportButton.TabIndex = 16;
			getReportButton.TabStop = true;
			getReportButton.Style = AdvancedButtonStyle.Standard;
			getReportButton.Text = "Get report";
			getReportButton.MinimumDropDownSize = getReportButton.Size;
			topPanel.Controls.Add(reportTypeCombo);
			topPanel.Controls.Add(reportTypeLabel);
			topPanel.Dock = DockStyle.Top;
			topPanel.Location = new Point(0, 0);
			topPanel.Name = "advancedMainBorderedPanel1";
			topPanel.Size = new Size(230, 39);
			topPanel.TabIndex = 29;
			buttonPanel.Controls.Add(getReportButton);
			buttonPanel.Dock = DockStyle.Top;
			buttonPanel.Location = new Point(0, 192);
			buttonPanel.Name = "advancedMainBorderedPanel2";
			buttonPanel.Size = new Size(230, 52);
			buttonPanel.TabIndex = 30;
			paramsPanel.Dock = DockStyle.Top;
			paramsPanel.Location = new Point(0, 52);
			paramsPanel.Name = "advancedParamsPanel";
			paramsPanel.Size = new Size(230, 120);
			paramsPanel.TabIndex = 31;
			AutoScaleMode = AutoScaleMode.None;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Controls.Add(buttonPanel);
			Controls.Add(paramsPanel);
			Controls.Add(topPanel);
			Name = "ReportSelector";
			Size = new Size(302, 621);
			MinimumSize = new Size(302, 0);
			((ISupportInitialize)getReportButton).EndInit();
			topPanel.ResumeLayout(false);
			buttonPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
