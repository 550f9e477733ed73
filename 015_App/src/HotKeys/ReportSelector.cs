/*
 * Shows a report picker: the user chooses a report in a combo box, fills in parameter controls
 * built for that report, and picks an export format to send a report request on a background
 * thread. LoadReports fills the combo from the data cache passed to the constructor. Each
 * selection change rebuilds the parameter panel through CreateParamControl, in the order set by
 * ParamOrderComparer. RunReport reads those controls through BuildParamsXml into a ReportRequest,
 * disables the UI and starts reportThread. The result is marshalled back by OnReportResponse to
 * InvokeWithResponseAndNvlMethod, which raises ReportReceived and re-enables the UI. Static fields
 * carry the account-group choices across parameter rebuilds and across instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AccountLookup;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Localization;
using OrderEntry;
using Panels;
using QuickTables;
using ReportData;


namespace HotKeys
{
    public class ReportSelector : UserControl, ITranslatable, IThemeAware
    {
        /// <summary>
        /// Only stored and read back through ParamsVisible; the constructor sets it to false.
        /// </summary>
        private bool paramsVisible = true;
        private ExportFormat exportFormat = ExportFormat.csv;
        /// <summary>
        /// Source of the report list and of account lookups in RunReport; it stays null when only
        /// the parameterless constructor is used, so LoadReports and RunReport need the constructor
        /// that takes a cache.
        /// </summary>
        private DataCache2 multiDataCache;
        private string accountName;
        /// <summary>
        /// Name of the selected report's data cache. It is static because the static
        /// CreateParamControl reads it, so it must be set before parameter controls are created.
        /// </summary>
        private static string currentDataCache = "";
        /// <summary>
        /// Maps a data cache to the ReportRequest for it; it is replaced on every RunReport and
        /// then read by the background thread.
        /// </summary>
        private Hashtable reportTable = new Hashtable();
        private bool layoutEnabled = true;
        private Animations.WaitIndicator waitIndicator;
        private ToolStripMenuItem excelMenuItem;
        private ToolStripMenuItem csvMenuItem;
        private ToolStripMenuItem htmlMenuItem;
        /// <summary>
        /// Serves as the busy flag: it is non-null from the start of a request until
        /// InvokeWithResponseAndNvlMethod clears it, and that method raises ReportReceived only
        /// when it finds the flag set.
        /// </summary>
        private Thread reportThread;
        /// <summary>
        /// These three static fields are shared by every ReportSelector and restore the group
        /// checkbox, summary flag and selected group onto each newly built AccountSelector.
        /// </summary>
        private static bool userGroupChecked = false;
        private static bool showSummary = false;
        private static IOrderEntryView.ComboItem2 userGroup = null;
        private AdvancedDateTimePicker fromDatePicker;
        private AdvancedDateTimePicker toDatePicker;
        private IContainer components = null;
        private AdvancedComboBox reportTypeCombo;
        private AdvancedLabel reportTypeLabel;
        private AdvancedButton exportButton;
        private AdvancedPanel topPanel;
        private AdvancedPanel bottomPanel;
        private AdvancedPanel paramsPanel;

        public event AccountChangedHandler AccountChanged;

        public event ReportSelectorSizeChangedHandler ReportSelectorSizeChanged;

        public bool ParamsVisible
        {
            get
            {
                return paramsVisible;
            }
            set
            {
                paramsVisible = value;
            }
        }

        public ExportFormat ExportFormat
        {
            get
            {
                return exportFormat;
            }
            set
            {
                exportFormat = value;
            }
        }

        /// <summary>
        /// Matches by reference, not by equality; if no item holds the same object, the selection
        /// is left as it was. Any exception, such as a combo item that is not a ReportItem, is
        /// swallowed.
        /// </summary>
        public AllowedReport SelectedReport
        {
            set
            {
                try
                {
                    for (int i = 0; i < reportTypeCombo.Items.Count; i++)
                    {
                        if (object.ReferenceEquals(((ReportItem)reportTypeCombo.Items[i]).Report, value))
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
        }

        /// <summary>
        /// The getter returns the last value set here or by account_SelectedNameChanged; the setter
        /// also pushes the value through AccountSelection.
        /// </summary>
        public string SelectedAccount
        {
            get
            {
                return accountName;
            }
            set
            {
                accountName = value;
                AccountSelection = accountName;
            }
        }

        /// <summary>
        /// Write-only: pushes an account into the combo and the account selectors without storing
        /// it in accountName.
        /// </summary>
        public string AccountSelection
        {
            set
            {
                // With more than one data cache, the combo first switches to the first report
                // whose data cache matches the account's. For example, an account in cache B with
                // items [report on A, report on B] selects index 1. That selection rebuilds the
                // parameter panel, so the loop below reaches the newly created selectors.
                if (AppContext2.AppContext.CurrentUser().MainDataCache.GetDataCaches().Count > 1)
                {
                    Account account = AppContext2.AppContext.CurrentUser().MainDataCache.GetAccountCache().FindAccount(value);
                    if (account != null && account.DataCache != null)
                    {
                        string accountCacheName = account.DataCache.GetName();
                        int reportIndex = -1;
                        for (int i = 0; i < reportTypeCombo.Items.Count; i++)
                        {
                            string reportCacheName = ((DataCacheBusinessObject)((ReportItem)reportTypeCombo.Items[i]).Report).FDataCache.GetName();
                            if (accountCacheName == reportCacheName)
                            {
                                reportIndex = i;
                                break;
                            }
                        }
                        if (reportIndex != -1)
                        {
                            reportTypeCombo.SelectedIndex = reportIndex;
                        }
                    }
                }

                // Only multi-account and account-ID selectors receive the value; plain Account
                // selectors keep their own choice. Exceptions from the selectors are swallowed.
                try
                {
                    for (int i = 0; i < paramsPanel.Controls.Count; i++)
                    {
                        AccountSelector accountSelector = paramsPanel.Controls[i] as AccountSelector;
                        if (accountSelector != null)
                        {
                            if (accountSelector.ParamType == AllowedReportParamType.AccountCommaSeparated
                                || accountSelector.ParamType == AllowedReportParamType.AccountID)
                            {
                                accountSelector.SetSelectedItems(value);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The setter repositions controls whatever value is given; updateControlPositions does not
        /// read layoutEnabled.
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
                updateControlPositions();
            }
        }

        public ReportSelector()
        {
            InitializeComponent();
            // The wait animation is drawn over the parameter panel, so it is started and stopped
            // around each request.
            waitIndicator = new Animations.WaitIndicator(paramsPanel);
            paramsPanel.Padding = new System.Windows.Forms.Padding(0);

            // Overrides the limit of 10 set in InitializeComponent.
            reportTypeCombo.MaxDisplayedItems = 20;

            reportTypeCombo.DropDownMode = DropDownFormWidthMode.ParentWidth;

            ParamsVisible = false;
            AutoSize = true;
            exportButton.ShowSubItems = true;
            exportButton.AutoExpandOnClick = true;
            exportButton.AdvancedButtonStyle = AdvancedButtonStyle.Standard;

            exportButton.Click += ExportToButton_Click;

            // A format menu item is created only when its localization key is not hidden, so each
            // of the three fields may stay null. Localize checks for that. The Tag carries the
            // ExportFormat that ExportMenuItem_Click passes on.
            if (!Localizer.IsHidden("screen.reportSelector.csv")) {
                csvMenuItem = new ToolStripMenuItem();
                csvMenuItem.Tag = ExportFormat.csv;
                csvMenuItem.Click += ExportMenuItem_Click;

                exportButton.DropDownItems.Add(csvMenuItem);
            }

            if (!Localizer.IsHidden("screen.reportSelector.excel"))
            {
                excelMenuItem = new ToolStripMenuItem();
                excelMenuItem.Tag = ExportFormat.excel;
                excelMenuItem.Click += ExportMenuItem_Click;

                exportButton.DropDownItems.Add(excelMenuItem);
            }

            if (!Localizer.IsHidden("screen.reportSelector.html"))
            {
                htmlMenuItem = new ToolStripMenuItem();
                htmlMenuItem.Tag = ExportFormat.html;
                htmlMenuItem.Click += ExportMenuItem_Click;

                exportButton.DropDownItems.Add(htmlMenuItem);
            }

            // Localize also reselects the current report and rebuilds its parameters. ThemeChanged
            // then colours both the control and those new parameters.
            Localize();
            ThemeChanged();
        }

        private void ExportMenuItem_Click(object sender, EventArgs e)
        {
            // Items whose Tag is not an ExportFormat do nothing. The format itself is passed as
            // the sender to RunReport, which reads it from there.
            if (sender != null && ((ToolStripMenuItem)sender).Tag is ExportFormat)
            {
                RunReport(((ToolStripMenuItem)sender).Tag, EventArgs.Empty);
            }
        }

        public void Localize()
        {
            Text = Localizer.Get("screen.reportSelector.title");
            reportTypeLabel.Text = Localizer.Get("screen.reportSelector.reportType");

            if (csvMenuItem != null)
            {
                csvMenuItem.Text = Localizer.Get("screen.reportSelector.csv");
            }
            if (excelMenuItem != null)
            {
                excelMenuItem.Text = Localizer.Get("screen.reportSelector.excel");
            }
            if (htmlMenuItem != null)
            {
                htmlMenuItem.Text = Localizer.Get("screen.reportSelector.html");
            }
            exportButton.Text = Localizer.Get("screen.reportSelector.exportToButton");
            exportButton.Tooltip = Localizer.Get("screen.reportSelector.exportToButton");
            paramsPanel.Text = "";

            // Keeps the current selection, or falls back to the first item when nothing is
            // selected. An empty combo is skipped by the count check.
            int reportIndex = 0;
            if (reportTypeCombo.SelectedIndex >= 0)
            {
                reportIndex = reportTypeCombo.SelectedIndex;
            }

            if (reportTypeCombo.Items.Count > reportIndex)
            {
                reportTypeCombo.SelectedIndex = reportIndex;
                // Called directly so the parameter controls, with their localized texts, are
                // rebuilt whether or not setting the index raises the event.
                reportTypeCombobox_SelectedIndexChanged(reportTypeCombo, null);
            }

            ToolTipHelper.ToolTipService().SetToolTip(reportTypeCombo, Localizer.Get("screen.reportSelector.reportTypeCombobox.ToolTip"), false, false);
        }

        public void ThemeChanged()
        {
            BackColor = ThemeManager.Current2().ThemePalette.ContentBackGroundColor;
            ForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
            bottomPanel.Separator.SetTopColor(ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor);
            bottomPanel.Separator.BottomColor = ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor;
            bottomPanel.BackColor = ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColor;

            // Forwards the theme to parameter controls that implement IThemeAware and sets the row
            // colour of any QuickTable2. Each rebuild calls this so new controls pick up the
            // current palette.
            for (int i = 0; i < paramsPanel.Controls.Count; i++)
            {
                IThemeAware themeAwareControl = paramsPanel.Controls[i] as IThemeAware;
                if (themeAwareControl != null)
                {
                    themeAwareControl.ThemeChanged();
                }

                QuickTable2 table = paramsPanel.Controls[i] as QuickTable2;
                if (table != null)
                {
                    table.RowBackColor = ThemeManager.Current2().ThemePalette.TableRowBackColor;
                }
            }

            Refresh();
        }

        /// <summary>
        /// The only constructor that sets multiDataCache and makes the panels visible; LoadReports
        /// must be called afterwards to fill the combo.
        /// </summary>
        public ReportSelector(DataCache2 multiDataCache) : this()
        {
            this.multiDataCache = multiDataCache;

            topPanel.Visible = bottomPanel.Visible = true;
            paramsPanel.Visible = true;
            this.Padding = Padding.Empty;
        }

        /// <summary>
        /// reportsTable serves only as a null check; the items come from the report list in its
        /// order. Setting index 0 raises SelectedIndexChanged, which builds the first report's
        /// parameters.
        /// </summary>
        public void LoadReports()
        {
            Hashtable reportsTable = multiDataCache.GetReports().GetTable();
            ArrayList allReports = multiDataCache.GetReports().GetList();
            reportTypeCombo.Items.Clear();
            // True only when the registry holds more than one data cache. A null registry or list
            // gives null, which the ?? turns into false. When true, each ReportItem shows its
            // cache name.
            bool? enableSource = AppContext2.AppContext.CurrentUser().GetDataCacheRegistry()?.GetAll()?.Count > 1;
            if (reportsTable != null)
            {
                foreach (AllowedReport report in allReports)
                {
                    // Reports whose key contains this marker are left out of the combo.
                    if (!report.Key.Contains("_TECHNICALREPORTKEY_"))
                    {
                        reportTypeCombo.Items.Add(new ReportItem(report, enableSource ?? false));
                    }
                }
                if (reportTypeCombo.Items.Count > 0)
                {
                    reportTypeCombo.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Passing false locks the combo and the parameters, stops the export drop-down and shows
        /// the processing text while a request runs; true restores them. The button image is
        /// cleared here and is not put back by this method.
        /// </summary>
        void controlConfigChanged(bool enabled)
        {
            reportTypeCombo.Enabled = paramsPanel.Enabled = enabled;
            exportButton.ShowSubItems = enabled;
            exportButton.AutoExpandOnClick = enabled;
            if (enabled)
            {
                exportButton.Tooltip = exportButton.Text = Localizer.Get("screen.reportSelector.exportToButton");
            }
            else
            {
                exportButton.Image = null;
                exportButton.Tooltip = exportButton.Text = Localizer.Get("screen.reportSelector.processingRequset");
            }
        }

        #region Export

        /// <summary>
        /// While no request is running, a click on the button itself does nothing. While one runs,
        /// the click ends it with a null response, which re-enables the UI and raises
        /// ReportReceived.
        /// </summary>
        void ExportToButton_Click(object sender, EventArgs e)
        {
            if (reportThread == null)
            {
                return;
            }
            InvokeWithResponseAndNvlMethod(null, null);
        }

		/// <summary>
		/// Экспорт файлов
		/// </summary>
		/// <param name="sender">обект</param>
		/// <param name="e">параметры</param>
        public void RunReport(object sender, EventArgs e)
        {
            // A sender that is not an ExportFormat, such as a plain button click, selects CSV.
            AllowedReport allowedReport;

            if (sender is ExportFormat)
            {
                ExportFormat enumValue = (ExportFormat)sender;

                ExportFormat = enumValue;
            }
            else
            {
                ExportFormat = ExportFormat.csv;
            }

            try
            {
                // A second call while a request is running ends that request instead of starting a
                // new one.
                if (reportThread != null)
                {
                    InvokeWithResponseAndNvlMethod(null, null);
                    return;
                }
            }
            catch { } 

            // From here the wait indicator runs until InvokeWithResponseAndNvlMethod stops it, or
            // until the date-range error path or the catch at the bottom of this method stops it.
            waitIndicator.Start();

            ReportStarted?.Invoke(true);

            try
            {
                allowedReport = reportTypeCombo.SelectedItem == null ? null : ((ReportItem)reportTypeCombo.SelectedItem).Report;
                // The table gets exactly one entry, keyed by the selected report's data cache, so
                // each of the loops below runs once.
                reportTable = new Hashtable();
                ReportRequest reportRequest = new ReportRequest();
                // SelectedAccount is only the starting value; BuildParamsXml overwrites it from
                // any account selector that is not in group mode.
                reportRequest.Fields.SetAccount(SelectedAccount);
                // This cast runs before the null check below, so a null selected report makes the
                // cast throw, and the catch at the bottom then ends the request.
                reportTable[((DataCacheBusinessObject)allowedReport).FDataCache] = reportRequest;
                int reportTypeID = 0;
                string reportTypeKey = "";

                if (allowedReport != null)
                {
                    reportTypeID = allowedReport.Id;
                    reportTypeKey = ((ReportItem)reportTypeCombo.SelectedItem).Report.KeyForServer;
                }

                foreach (DictionaryEntry dataCachesTable in reportTable)
                {
                    ReportRequest reportParams = (ReportRequest)dataCachesTable.Value;

                    reportParams.SetReportId(reportTypeID);
                    reportParams.SetReportKey(reportTypeKey);

                    reportParams.Fields.SetCurrentTime(Utils.GetDateTimeByLocation());
                    reportParams.SetStartTimeRequestReport(600000);

                    DateTime reportFromDate;
                    DateTime reportToDate;
                    // BuildParamsXml returns null for an empty panel and an empty string when no
                    // control carries a parameter Tag. Both cases take the else branch, which
                    // sends only the showLots setting.
                    string xmlstr = BuildParamsXml(reportParams, out reportFromDate, out reportToDate);

                    if (!string.IsNullOrEmpty(xmlstr))
                    {
                        // This early return happens before controlConfigChanged(false) and before
                        // reportThread is set, so the UI stays enabled and only the wait indicator
                        // needs stopping.
                        if (reportFromDate > reportToDate)
                        {
                            AdvancedMessageBox.ShowError(Localizer.Get("screen.reportSelector.rangeError"), null);
                            ReportReceived?.Invoke(null, null);
                            waitIndicator.Stop();
                            return;
                        }
                        
                        reportParams.SetXmlReportParams(xmlstr);

                        // DateTime.MinValue means that picker was not found, so the range is set
                        // only when both from and to pickers exist.
                        if (reportFromDate != DateTime.MinValue
                            && reportToDate != DateTime.MinValue)
                        {
                            // The end is clamped to the current time. For example, a to date of
                            // 23:59:59 today, run at 14:00, gives a range ending at 14:00. The XML
                            // built above still holds the unclamped value.
                            if (reportToDate > Utils.GetDateTimeByLocation())
                            {
                                reportToDate = Utils.GetDateTimeByLocation();
                            }
                            reportParams.Fields.SetDateRange(
                                new DateRange(reportFromDate, reportToDate));
                        }
                    }
                    else
                    {
                        xmlstr = string.Format("<param name='showLots' value='{0}' />",
                            AppContext2.AppContext.CurrentUser().GetSettings().IsShowLots());
                        reportParams.SetXmlReportParams(xmlstr);
                    }
                    
                    reportParams.Fields.SetEmailCompany(Branding.GetBranding("BRANDING_EMAIL"));
                    reportParams.Fields.SetHeaderCompany(Branding.GetBranding("BRANDING_COMPANY_DESC"));
                    reportParams.Fields.SetPhoneCompany(Branding.GetBranding("BRANDING_PHONE"));
                    reportParams.Fields.SetUrlCompany(Branding.GetBranding("BRANDING_COMPANY_URL"));
                    reportParams.Fields.SetNameCompany(Branding.GetBranding("BRANDING_COMPANY_NAME"));

                    // Only the first of the comma-separated accounts is looked up. With one
                    // account its base currency is sent. With several, such as "A1,A2", the
                    // account field is cleared, but only when the first account was found. The
                    // owner company is set whenever the account string is not empty.
                    if (!string.IsNullOrEmpty(reportParams.Fields.GetAccount()))
                    {
						string[] allAccounts = reportParams.Fields.GetAccount().Split(new char[] { ',' },
							StringSplitOptions.RemoveEmptyEntries);
						string accountOne = (allAccounts.Length > 0) ? allAccounts[0] : "";
						Account account = multiDataCache.GetAccountCache().FindAccount(accountOne);

						if (account != null)
						{
							if (allAccounts.Length == 1)
							{
								if (account != null)
								{
									reportParams.Fields.SetBaseCurrency(account.BaseCurrency);
								}
							}
							else
							{
								reportParams.Fields.SetAccount("");
							}
						}
						reportParams.Fields.SetOwnerCompany(AppContext2.AppContext.CurrentUser().MainDataCache
							.DCache.Profile.Account.Owner);
                    }
                }

                // The UI is locked before the thread starts; if starting it throws, the catch
                // below unlocks it.
                controlConfigChanged(false);
                // Runs off the UI thread. External-type reports fetch the result synchronously
                // through the export file handler, or report a null response when no handler is
                // reachable. Other reports report a null response at once. allowedReport is
                // captured from the enclosing call.
                reportThread = new Thread(() =>
                {
                    foreach (DictionaryEntry dataCachesTable in reportTable)
                    {
                        ReportRequest reportParams = (ReportRequest)dataCachesTable.Value;
                        DataCache dataCache = (DataCache)dataCachesTable.Key;

                        if (allowedReport.ExternalType)
                        {
                            ReportCallback reportCallback = new ReportCallback(OnReportResponse);
                            if (dataCache != null && dataCache.GetRequestManager() != null && dataCache.GetRequestManager().GetExportFileHandler() != null)
                            {
                                ResponseList responceList = dataCache.GetRequestManager().GetExportFileHandler().GetReport(reportParams);
                                reportCallback?.Invoke(reportParams, responceList);
                            }
                            else
                            {
                                reportCallback.Invoke(reportParams, null);
                            }
                        }
                        else
                        {
                            OnReportResponse(reportParams, null);
                        }
                    }
                });

                reportThread.Start();
            }
            catch (Exception)
            {
                // Any exception while building or starting the request resets the busy flag and
                // the UI, and raises ReportReceived with nulls so listeners still see the request
                // end.
                reportThread = null;
                controlConfigChanged(true);
                ReportReceived?.Invoke(null, null);
                waitIndicator.Stop();
            }
        }

        /// <summary>
        /// Reached on the background thread; BeginInvoke posts the call to the UI thread. The
        /// arguments are reordered to the (ResponseList, ReportRequest) order that the delegate
        /// takes.
        /// </summary>
        private void OnReportResponse(ReportRequest pTable, ResponseList responce)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ReportReceivedHandler(InvokeWithResponseAndNvlMethod), responce, pTable);
                return;
            }
            InvokeWithResponseAndNvlMethod(responce, pTable);
        }

        /// <summary>
        /// Ends a request and notifies listeners on the UI thread; it is reached both when a
        /// response arrives and when the user cancels.
        /// </summary>
        private void InvokeWithResponseAndNvlMethod(ResponseList responce, ReportRequest pTable)
        {
            try
            {
                // Only the first call while a request is busy gets past this check, clears the
                // flag and raises ReportReceived. A later response for a request that was already
                // cancelled returns here without notifying. Exceptions while ending the thread are
                // swallowed so the UI is still restored.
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
            catch { }
            controlConfigChanged(true);

            ReportReceived?.Invoke(responce, pTable);
            waitIndicator.Stop();
        }

        #endregion

        #region Reports

        public event ReportReceivedHandler ReportReceived;

        public event ReportStartedHandler ReportStarted;

        /// <summary>
        /// Rebuilds the parameter panel for the newly selected report. The panels are hidden and
        /// layout is suspended during the rebuild, and every exit path below resumes layout.
        /// </summary>
        void reportTypeCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (reportTypeCombo.SelectedItem == null)
            {
                return;
            }
            
            paramsPanel.Visible = false;
            bottomPanel.Visible = false;
            this.SuspendLayout();
            // Must be set before CreateParamControl runs, because that method builds account
            // selectors for this cache name.
            currentDataCache = ((DataCacheBusinessObject)((ReportItem)reportTypeCombo.SelectedItem).Report).FDataCache.GetName();

            // Detaches the date handlers from the old pickers before those pickers are disposed.
            if (fromDatePicker != null)
            {
                fromDatePicker.TextChanged -= FromDateTimePickerOnTextChanged;
            }

            if (toDatePicker != null)
            {
                toDatePicker.TextChanged -= ToDateTimePickerOnTextChanged;
            }

            fromDatePicker = toDatePicker = null;

            AllowedReport allowedReport = reportTypeCombo.SelectedItem == null ? null : ((ReportItem)reportTypeCombo.SelectedItem).Report;

            // Runs before the old controls are disposed so the static group and summary fields
            // capture the last selector's settings.
            saveUserGroupState();
            Control[] oldParamControls = paramsPanel.Controls.Cast<Control>().ToArray();
            paramsPanel.Controls.Clear();
            foreach (Control oldParamControl in oldParamControls)
            {
                oldParamControl.Dispose();
            }
            // A report without parameters shows only the export bar.
            if(allowedReport?.ReportParams == null) {
                paramsPanel.Visible = false;
                this.bottomPanel.Visible = true;
                this.ResumeLayout();
                return;
            }

            int labelOffset = 5;

            // Sorts a copy, so the report's own parameter list keeps its order. List.Sort is not
            // stable, so parameters with equal weight may come out in any order.
            List<AllowedReportParam> reportParams = new List<AllowedReportParam>(allowedReport.ReportParams.ToArray());
            reportParams.Sort(new ParamOrderComparer());

            for (int i = 0; i < reportParams.Count; i++)
            {
                AllowedReportParam param = reportParams[i];
				
                // Only these five parameter types get controls; parameters of any other type are
                // skipped.
                if (
                    param.ParamType == AllowedReportParamType.AccountCommaSeparated
                    || param.ParamType == AllowedReportParamType.AccountID
                    || param.ParamType == AllowedReportParamType.Account
                    || param.ParamType == AllowedReportParamType.DateTime
                    || param.ParamType == AllowedReportParamType.Selector
                )
                {
                    // Returns null for account types when the report's cache has exactly one
                    // account; no selector is shown and no vertical space is used.
                    Control control = CreateParamControl(param);

					if (control != null)
					{
                        var accountSelector = control as AccountSelector;
                        // A selector with one item or none is neither added nor given vertical
                        // space.
                        if (accountSelector != null && accountSelector.accountCombobox != null
                            && accountSelector.accountCombobox.Items.Count <= 1) { continue; }
						paramsPanel.Controls.Add(control);

						int controlHeight = 25;
						// Every parameter control sits at x=120, is 200 wide and has its top at
						// the running offset.
						control.Bounds = new Rectangle(120, labelOffset, 200, controlHeight);
					}

                    if (param.Name == "IsShowLots" && control is AdvancedCheckBox)
                    {
                        ((AdvancedCheckBox)control).Checked =
                            AppContext2.AppContext.CurrentUser().GetSettings().IsShowLots();

						control.Visible = false;
                        paramsPanel.Controls.Add(control);
                    }
                    else
                    {
                        if (control is QuickTable2)
						{
							control.Height = 100;
							labelOffset += 75;
                        }
                        else if (control is AdvancedCheckBox)
                        {
                            control.Text = Localizer.GetParamText(param.Name);
							control.Left -= 4;
							control.Top = labelOffset + 5;
						}
						else if (control is AccountSelector)
						{
                            ((AccountSelector)control).IsSummary = showSummary;
							// Restores the group and summary choices saved from the previous
							// selector, and then preselects SelectedAccount for the multi-account
							// and account-ID kinds.
							if (userGroup != null)
							{
								((AccountSelector)control).SelectedGroup = userGroup;
							}

							if (!string.IsNullOrEmpty(SelectedAccount))
							{
								if (
									param.ParamType == AllowedReportParamType.AccountCommaSeparated
									|| param.ParamType == AllowedReportParamType.AccountID
								)
								{
									((AccountSelector)control).SetSelectedItems(SelectedAccount);
								}
							}

							((AccountSelector)control).AccountChanged += account_SelectedNameChanged;

							int labelUserGroupGapForNextCtrlHeight;
							// The group checkbox sits one row below its selector, and its Tag
							// links it back to that selector.
							if (((AccountSelector)control).HasAccountChoices)
							{											
								AdvancedCheckBox userGroupCheckBox = new AdvancedCheckBox();
								userGroupCheckBox.Text = Localizer.Get("screen.reportSelector.byUserGroup");
								userGroupCheckBox.Location = new Point(6, labelOffset + 33);
								userGroupCheckBox.Width = 91;
								userGroupCheckBox.Height = 20;
								userGroupCheckBox.Tag = control;
								userGroupCheckBox.CheckedChanged +=
									new System.EventHandler(this.userGroupCheckBox_CheckedChanged);

								// The handler is attached before Checked is set, so restoring true
								// raises CheckedChanged and switches the new selector into group
								// mode. Restoring false raises nothing, because the default is
								// already false.
								if (userGroupChecked)
								{
									userGroupCheckBox.Checked = true;
								}
								else
								{
									userGroupCheckBox.Checked = false;
								}

								paramsPanel.Controls.Add(userGroupCheckBox);
								userGroupCheckBox.BringToFront();
							}
							// An account selector with choices takes 66 pixels and any other
							// control takes 33. For example, with an account selector, fromDate
							// and toDate, the tops are 5, 71 and 104, the checkbox is at 38, the
							// offset ends at 137 and the panel is 142 high.
							labelUserGroupGapForNextCtrlHeight = (((AccountSelector)control).HasAccountChoices) ? 33 : 0;
                            labelOffset += labelUserGroupGapForNextCtrlHeight;
						} 

						if (control != null)
						{
							labelOffset += 33;
						}
                    }
                }
            }

            // The panel is sized to the last offset plus 5. With no controls it and the separator
            // are hidden.
            if (paramsPanel.Controls.Count > 0)
            {
                paramsPanel.Height = labelOffset + 5;
                paramsPanel.Visible = true;
                bottomPanel.Separator.Visible = true;
            }
            else
            {
                paramsPanel.Height = 0;
                paramsPanel.Visible = false;
                bottomPanel.Separator.Visible = false;
            }

            this.bottomPanel.Visible = true;
            ThemeChanged();

			this.ResumeLayout();
            // Tells the host the width and the bottom of the export bar so it can resize around
            // the rebuilt panel.
            if(ReportSelectorSizeChanged != null) ReportSelectorSizeChanged(this.Width, bottomPanel.Bottom);
        }

        #endregion

        #region Params

        #region Events

        /// <summary>
        /// Writes the field directly rather than through SelectedAccount, so a change made in the
        /// selector does not re-select the report in the combo.
        /// </summary>
        void account_SelectedNameChanged(string newAccount)
        {
            accountName = newAccount;
            AccountChanged?.Invoke(newAccount);
        }

        /// <summary>
        /// Treats the sender's Tag as the paired end picker and raises that picker's MinDate to
        /// this picker's value.
        /// </summary>
        private void FromDateTimePickerOnTextChanged(object sender, EventArgs e)
        {
            ((AdvancedDateTimePicker)((AdvancedDateTimePicker)sender).Tag).MinDate =
                ((AdvancedDateTimePicker)sender).Value;
        }

        /// <summary>
        /// Treats the sender's Tag as the paired start picker and lowers that picker's MaxDate to
        /// this picker's value.
        /// </summary>
        private void ToDateTimePickerOnTextChanged(object sender, EventArgs e)
        {
            ((AdvancedDateTimePicker)((AdvancedDateTimePicker)sender).Tag).MaxDate =
                ((AdvancedDateTimePicker)sender).Value;
        }

        /// <summary>
        /// Switches the linked selector's group mode and records the choice in the static field, so
        /// the next rebuild restores it.
        /// </summary>
        private void userGroupCheckBox_CheckedChanged(object sender, EventArgs e)
		{
            if (sender is AdvancedCheckBox && ((AdvancedCheckBox)sender).Tag is AccountSelector) {
                ((AccountSelector)((AdvancedCheckBox)sender).Tag).GroupModeEnabled
                    = ((AdvancedCheckBox)sender).Checked;
                userGroupChecked = ((AdvancedCheckBox)sender).Checked;
            }	
		}

        #endregion

        #region Utility

        /// <summary>
        /// Concatenates one param element per control whose Tag is an AllowedReportParam; the group
        /// checkbox is skipped because its Tag is the selector. It also reports the raw from and to
        /// picker values, with DateTime.MinValue for any picker that is missing.
        /// </summary>
        public string BuildParamsXml(ReportRequest pTable, out DateTime fromDate, out DateTime toDate)
        {
            fromDate = DateTime.MinValue;
            toDate = DateTime.MinValue;

            // Returning null here, rather than an empty string, matters only to the caller's
            // null-or-empty check, which treats both alike.
            if (paramsPanel.Controls.Count == 0)
            {
                return null;
            }

            string xmlReportParams = "";

            for (int i = 0; i < paramsPanel.Controls.Count; i++)
            {
                Control reportParameterControl = paramsPanel.Controls[i];
                if (reportParameterControl != null && reportParameterControl.Tag is AllowedReportParam)
                {
                    AllowedReportParam reportParameter = (AllowedReportParam)reportParameterControl.Tag;
                    string valueReport = "";

                    switch (reportParameter.ParamType)
                    {
                        case AllowedReportParamType.DateTime:
                            // The out dates take the picker value before the location conversion
                            // below, but the XML gets the converted value encoded through its
                            // ticks.
                            DateTime dateret = ((AdvancedDateTimePicker)reportParameterControl).Value;

                            if (reportParameterControl != null
                                && reportParameterControl.Tag is AllowedReportParam)
                            {
                                if (((AllowedReportParam)reportParameterControl.Tag).Name == "fromDate")
                                {
                                    fromDate = dateret;
                                }
                                else if (((AllowedReportParam)reportParameterControl.Tag).Name == "toDate")
                                {
                                    toDate = dateret;
                                }
                            }

                            dateret = AppContext2.AppContext.CurrentUser().GetSettings().ConvertDateTimeByLocation(dateret, AppContext2.AppContext.CurrentUser().MainDataCache.DCache, false);

                            valueReport = Utils.GetDateTimeForTicksString(dateret.Ticks).ToString();

                            break;
                        case AllowedReportParamType.AccountCommaSeparated:
                        case AllowedReportParamType.Account:
                        case AllowedReportParamType.AccountID:
                            // Outside group mode, "All" in any letter case becomes an empty value,
                            // and trailing commas and spaces are trimmed, so "A1, A2, " becomes
                            // "A1, A2". The value is also written into the request's account
                            // field.
                            if (!((AccountSelector)reportParameterControl).GroupModeEnabled)
                            {
                                valueReport = ((AccountSelector)reportParameterControl).SelectedAccounts;
                                if (valueReport == null || valueReport.ToLower() == "All".ToLower())
                                {
                                    valueReport = "";
                                }
                                else
                                {
                                    valueReport = valueReport.TrimEnd(new char[] { ',', ' ' });
                                }
                                
                                pTable.Fields.SetAccount(valueReport);
                            }
                            else
                            {
                                // In group mode, userGroupId and showSummary params are emitted
                                // when a group is chosen. Setting valueReport to null suppresses
                                // the account param itself.
                                AccountSelector currentUserGroupSelector
                                    = ((AccountSelector)reportParameterControl);
                                IOrderEntryView.ComboItem2 currentUserGroup = currentUserGroupSelector.SelectedGroup;
                                if (currentUserGroup != null)
                                {
                                    string valueReportShowSummaryTable = (currentUserGroupSelector.IsSummary) ?
                                        "1" : "0";

                                    xmlReportParams += String.Format("<param name='userGroupId' type='{0}' value='{1}' />",
                                                                 (int)reportParameter.ParamType,
                                                                 currentUserGroup.GetId());
                                    xmlReportParams += String.Format("<param name='showSummary' type='{0}' value='{1}' />",
                                                                (int)reportParameter.ParamType,
                                                                valueReportShowSummaryTable);
                                }

                                valueReport = null;
                            }

                            break;
                        case AllowedReportParamType.Selector:
                            // Sends the lookup's selected item as text.
                            valueReport = ((AdvancedAccountLookup)reportParameterControl).SelectedItem.ToString();
                            break;
                    }
                    // Every parameter type outside this switch keeps an empty string and is still
                    // emitted with an empty value.
                    if (valueReport != null)
                    {
                        xmlReportParams += String.Format("<param name='{0}' type='{1}' value='{2}' />", reportParameter.Name,
                            (int)reportParameter.ParamType, valueReport);
                    }
                }
            }
            return xmlReportParams;
        }

        /// <summary>
        /// When several account selectors exist, the last one in the panel decides the saved state.
        /// </summary>
        private void saveUserGroupState() {
            if(paramsPanel == null){ return; }
            for (int i = 0; i < paramsPanel.Controls.Count; i++)
            {
                if(paramsPanel.Controls[i] is AccountSelector) {
                    showSummary = ((AccountSelector)paramsPanel.Controls[i]).IsSummary;
                    userGroup = ((AccountSelector)paramsPanel.Controls[i]).SelectedGroup;
                }
            }
        }

        /// <summary>
        /// For the host to call when it is done with the control; it saves the group state and
        /// disposes the wait indicator.
        /// </summary>
        public void ReleaseResources()
        {
            saveUserGroupState();
            waitIndicator?.Dispose();
            waitIndicator = null;
        }

		/// <summary>
		/// Значения отображаемых данных для параметров отчётов
		/// </summary>
		/// <param name="param">параметр</param>
		public static Control CreateParamControl(AllowedReportParam param)
        {
            // Builds one input control per parameter and stores the parameter in the control's
            // Tag, which is how BuildParamsXml finds it later.
            Control control = null;

            switch (param.ParamType)
            {
                case AllowedReportParamType.AccountCommaSeparated:
                case AllowedReportParamType.Account:
                case AllowedReportParamType.AccountID:
                    // The lookup uses the static currentDataCache name. A selector is created
                    // unless that cache is found and has exactly one account. Only account-ID
                    // selectors are single-select.
                    DataCache symbolCache = AppContext2.AppContext.CurrentUser().MainDataCache.FindDataCache(currentDataCache);
                    if (symbolCache == null || symbolCache.GetAccountList(true, true).Count != 1)
                    {
                        control = new AccountSelector(currentDataCache, param.ParamType)
                        {
                            MultiSelect = param.ParamType != AllowedReportParamType.AccountID
                        };
                    }

                    break;
                case AllowedReportParamType.Selector:
                    // Lists every account of the main data cache with checkboxes and starts with
                    // "All" selected.
                    AdvancedAccountLookup accountLookup = new AdvancedAccountLookup()
                    {
                        DrawCheckBoxes = true
                    };
                    List<Account> allAccounts =
                            AppContext2.AppContext.CurrentUser().MainDataCache.GetAccountCache().GetAccounts().GetAll();
                    accountLookup.AddItemsWithClear(new List<object>(allAccounts), true, null);

                    accountLookup.SelectedItems = "All";

                    control = accountLookup;
                    break;
                case AllowedReportParamType.DateTime:
                    AdvancedDateTimePicker dateTimePicker = new AdvancedDateTimePicker(false);
                    dateTimePicker.CustomFormat = Utils.GetCustomFormatDateTimePicker(DateFormat.DateTimeFormatWithRecords);
                    dateTimePicker.Format = DateTimePickerFormat.Custom;

                    dateTimePicker.Bounds = new Rectangle(0, 0, 100, 25);

                    DateTime ret = Utils.GetDateTimeByLocation();
                    // Adding years to DateTime.MinValue, which is year 1, gives a MinDate in year
                    // 1951 and a MaxDate in year 2031.
                    dateTimePicker.MinDate = DateTime.MinValue.AddYears(1950);
                    dateTimePicker.MaxDate = DateTime.MinValue.AddYears(2030);

                    // fromDate starts at midnight today and toDate at 23:59:59 today; a picker
                    // with any other name keeps its default value.
                    if (param.Name == "fromDate")
                    {
                        dateTimePicker.Value = new DateTime(ret.Year, ret.Month, ret.Day, 0, 0, 0);
                        dateTimePicker.DateTimePickerType = DateTimePickerType.Begin;
                    }
                    else if (param.Name == "toDate")
                    {
                        dateTimePicker.Value = new DateTime(ret.Year, ret.Month, ret.Day, 23, 59, 59);
                        dateTimePicker.DateTimePickerType = DateTimePickerType.End;
                    }

                    control = dateTimePicker;

                    ToolTipHelper.ToolTipService().SetToolTip(dateTimePicker,
                        Localizer.Get("screen.reportSelector.beginDatePicker.ToolTip"), false, false);
                    ToolTipHelper.ToolTipService().SetToolTip(dateTimePicker.ButtonDropDown,
                        Localizer.Get("screen.reportSelector.beginDatePicker.ButtonDropDown.ToolTip"), false, false);
                    break;
            }

            // Every branch except an account type with a single account yields a control, and that
            // control gets the parameter as its Tag.
            if (control != null)
            {
                control.Tag = param;
            }
            
            return control;
        }

        #region Control Routine

        /// <summary>
        /// Re-applies the fixed x positions after every resize.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            updateControlPositions();
        }

        /// <summary>
        /// Sets fixed x positions: labels go to 10 and every other control in the params panel goes
        /// to 120. That includes the group checkbox first placed at x=6.
        /// </summary>
        private void updateControlPositions()
        {
            int leftOffset = 5;
            if (topPanel != null)
            {
                reportTypeLabel.Location = new Point(10, 14);
                reportTypeCombo.Location = new Point(120, 8);
            }

            if (bottomPanel != null)
            {
                bottomPanel.Controls.OfType<AdvancedLabel>().ToList()
                    .ForEach(x => x.Left = leftOffset);
            }

            if (paramsPanel != null)
            {
                Control.ControlCollection allControls = paramsPanel.Controls;
                for (int i = 0; i < allControls.Count; i++)
                {
                    if (allControls[i] is AdvancedLabel)
                    {
                        allControls[i].Left = 10;
                    }
                    else
                    {
                        allControls[i].Left = 120;
                    }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(
            bool disposing
            )
        {
            // components is never assigned by InitializeComponent, so this branch runs only if it
            // is set elsewhere.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        //инициализация компонентов
        private void InitializeComponent()
        {
            reportTypeCombo = new AdvancedComboBox();
            reportTypeLabel = new AdvancedLabel();
            exportButton = new AdvancedButton();
            topPanel = new AdvancedPanel();
            bottomPanel = new AdvancedPanel();
            paramsPanel = new AdvancedPanel();
            ((ISupportInitialize)exportButton).BeginInit();
            topPanel.SuspendLayout();
            bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // reportTypeCombobox
            // 
            reportTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            reportTypeCombo.DroppedDown = false;
            reportTypeCombo.ForeColor = Color.FromArgb(240, 240, 240);
            reportTypeCombo.Location = new Point(9, 21);
            reportTypeCombo.MaxDisplayedItems = 10;
            reportTypeCombo.MaxDropDownWidth = 400;
            reportTypeCombo.MinDropDownWidth = 20;
            reportTypeCombo.Name = "reportTypeCombobox";
            reportTypeCombo.SelectedIndex = -1;
            reportTypeCombo.SelectedItem = null;
            reportTypeCombo.Size = new Size(200, 21);
            reportTypeCombo.TabIndex = 12;
            reportTypeCombo.SelectedIndexChanged += reportTypeCombobox_SelectedIndexChanged;
            // 
            // reportTypeLabel
            // 
            reportTypeLabel.Location = new Point(6, 5);
            reportTypeLabel.Name = "reportTypeLabel";
            reportTypeLabel.Size = new Size(86, 14);
            reportTypeLabel.TabIndex = 11;
            reportTypeLabel.Text = "Report type:";
            reportTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // exportToButton
            // 
            exportButton.AccessibleRole = AccessibleRole.PushButton;
            exportButton.Checked = false;
            exportButton.DialogResult = DialogResult.None;
            exportButton.Image = null;
            exportButton.ImageAlign = ContentAlignment.MiddleLeft;
            exportButton.Location = new Point(100, 8);
            exportButton.Name = "getReportButton";
            exportButton.Padding = new Padding(5, 0, 0, 0);
            exportButton.Size = new Size(135, 25);
            exportButton.TabIndex = 16;
            exportButton.TabStop = true;
            exportButton.AdvancedButtonStyle = AdvancedButtonStyle.Blue;
            exportButton.Text = "Get report";
            // 
            // advancedMainBorderedPanel1
            // 
            topPanel.Controls.Add(reportTypeCombo);
            topPanel.Controls.Add(reportTypeLabel);
            topPanel.Dock = DockStyle.Top;
            topPanel.Location = new Point(0, 0);
            topPanel.Name = "advancedMainBorderedPanel1";
            topPanel.Size = new Size(230, 35);
            topPanel.TabIndex = 29;
            // 
            // advancedMainBorderedPanel2
            // 
            bottomPanel.Controls.Add(exportButton);
            bottomPanel.Dock = DockStyle.Top;
            bottomPanel.Location = new Point(0, 192);
            bottomPanel.Name = "advancedMainBorderedPanel2";
            bottomPanel.Size = new Size(230, 35);
            bottomPanel.TabIndex = 30;
            // 
            // advancedParamsPanel
            // 
            paramsPanel.Dock = DockStyle.Top;
            paramsPanel.Location = new Point(0, 52);
            paramsPanel.Name = "advancedParamsPanel";
            paramsPanel.Size = new Size(230, 120);
            paramsPanel.TabIndex = 31;
            // 
            // ReportSelector
            // 
            AutoScaleMode = AutoScaleMode.None;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(bottomPanel);
            Controls.Add(paramsPanel);
            Controls.Add(topPanel);
            Name = "ReportSelector";
            Padding = new Padding(0, 18, 0, 0);
            Size = new Size(354, 621);

            ((ISupportInitialize)exportButton).EndInit();
            topPanel.ResumeLayout(false);
            bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Orders parameters by weight: account and selector kinds first, then the from date, then
        /// other dates, then everything else.
        /// </summary>
        private class ParamOrderComparer : IComparer<AllowedReportParam>
        {
            public Int32 Compare(AllowedReportParam x, AllowedReportParam y)
            {
                // Subtraction is safe here because the weights lie between 1 and 100. For example,
                // toDate (6) against fromDate (5) gives 1, so fromDate sorts first.
                return weiht(x) - weiht(y);
            }

			/// <summary>
			/// A date parameter counts as the start date when its name contains "from", which is
			/// case-sensitive, so "fromDate" gets weight 5.
			/// </summary>
			private static Int32 weiht(AllowedReportParam r)
			{
				if (
					r.ParamType == AllowedReportParamType.Account
					|| r.ParamType == AllowedReportParamType.AccountCommaSeparated
					|| r.ParamType == AllowedReportParamType.AccountID
					|| r.ParamType == AllowedReportParamType.Selector)
				{
					return 1;
				}

				if (r.ParamType == AllowedReportParamType.DateTime)
                {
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
        /// Combo box entry whose ToString supplies the text shown in the list.
        /// </summary>
        public class ReportItem
        {
            public readonly AllowedReport Report;
            /// <summary>
            /// True when the list covers more than one data cache, so the entries must say which
            /// cache each report runs on.
            /// </summary>
            private readonly bool displayVendor;

            public ReportItem(AllowedReport report, bool displayVendor)
            {
                this.Report = report;
                this.displayVendor = displayVendor;
            }

            /// <summary>
            /// For example, a report with text "Trades" on cache "B" is shown as "Trades on B". The
            /// cast requires Report to be a DataCacheBusinessObject, as the other casts in this
            /// control do.
            /// </summary>
            public override string ToString()
            {
                if (displayVendor)
                {
                    return Report.ToString() + " on " + ((DataCacheBusinessObject)Report).FDataCache.GetName();
                }
                return Report.ToString();
            }
        }
    }
}
