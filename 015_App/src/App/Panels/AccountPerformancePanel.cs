/*
 * Shows account performance figures for a chosen account and date range in a window panel, and can
 * export them to an HTML file. The constructor builds the content area, the performance view, a
 * loading overlay, the data provider and then the top bar with the date range selector, asset
 * combo, refresh and export buttons and the account selector. Date range requests and refresh
 * clicks go to the provider's ReloadData and show the overlay. When the provider raises
 * ReloadDataFinished, UpdateData2 moves to the UI thread, passes the provider to the view and
 * hides the overlay. A GUI tick counter drives the refresh button's progress and repeats the
 * refresh every 600 ticks, and the export builds its HTML on a pool thread from the provider's
 * report and samples.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AccountSelection;
using RssManagement;
using AccountPerformanceUi;
using Screens;
using OrderEntry2;
using Bindings2;
using App.MutualClosing;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.element.pageModel;
using com.TalnoNor.Trading.util;
using PerformanceData;
using Overlays;
using Instruments2;
using Core2;
using Controls2;
using Resources;
using TradeControls;
using com.TalnoNor.Trading;
using AccountPerfomanceControl = com.TalnoNor.Trading.controls.element.AccountPerfomanceControl;

namespace App.Panels
{
    /// <summary>
    /// Страница отчетов
    /// </summary>
    [ScreenName("AccountPerfomancePanel")]
    public class AccountPerformancePanel : ApplicationPanelBase, IPanel
    {
        #region fields

        /// <summary>
        /// Top bar; InitializeComponent2 creates it hidden, InitializeTopPanel shows it, and the
        /// ShowToolBar setter drives its visibility afterwards.
        /// </summary>
        private Controls2.ColoredPanel topPanel;
        /// <summary>
        /// Scrollable fill area below the top bar; the performance view is added to its content
        /// controls, and derived panels reach it through contentPanel.
        /// </summary>
        private AdvancedControls.AdvancedScrollablePanel mainPanel;
        /// <summary>
        /// Account selector; ReInitialize creates it only once and only when Application is set, so
        /// it stays null for a panel built without an application context.
        /// </summary>
        private UserSelector accountsList;
        /// <summary>
        /// Date range selector; its ReloadRequested event reaches UpdateData through
        /// updateData_Event, and OnResize recomputes its width from the other top bar controls.
        /// </summary>
        private NewTradeSelector tradeSelectornew;
        /// <summary>
        /// Asset combo held inside picker; UpdateTopPanel fills it, and each selection change is
        /// handed to the account provider's AccountSelector.
        /// </summary>
        private AdvancedComboBox comboBox;
        /// <summary>
        /// Holder for the asset combo; it starts hidden and CustomizeTopPanel hides it again, so
        /// OnResize subtracts its width only while it is visible.
        /// </summary>
        private System.Windows.Forms.Panel picker;
        private System.Windows.Forms.Panel panelButtom;
        /// <summary>
        /// Export button; its click runs ExportHtml, and ThemeChanged gives it its icons.
        /// </summary>
        private AdvancedButton button;
        /// <summary>
        /// Refresh button; timeRestart advances its Elapsed value on each GUI tick, and a click
        /// reloads the range the provider last loaded.
        /// </summary>
        private ProgressRefreshButton RefreshControl;
        /// <summary>
        /// Data provider that every read in this panel goes through (Item, Report, samples,
        /// ItemKind); InitializeDataProvider makes it an account provider over a new
        /// BacktestContext.
        /// </summary>
        private global::AccountPerformance.DataSeriesBase accountsData;
        /// <summary>
        /// Held true while populate refreshes the account list, so UpdateTopPanel returns at once
        /// and accountsList_UserChanged does not arm the delayed top bar update.
        /// </summary>
        private bool _isLockPreed;
        private AccountPerformanceUi.AccountPerformancePanel accountPerfomanceControl;
        /// <summary>
        /// Overlay shown when ReloadData reports that a load started and hidden in UpdateData2 when
        /// the provider reports it finished.
        /// </summary>
        private LoadingOverlay loadingOverlay;
        /// <summary>
        /// Armed by a user change made outside populate; UpdateTotal clears it and runs
        /// UpdateTopPanel once refreshTotalCount reaches 3.
        /// </summary>
        private bool _isNeedGetGridLoadedState;
        /// <summary>
        /// Number of UpdateTotal calls since the last user change; accountsList_UserChanged resets
        /// it to 0.
        /// </summary>
        private int refreshTotalCount;
        /// <summary>
        /// Number of GuiTick1 ticks since the last refresh; RefreshControl_Click resets it to 0.
        /// </summary>
        private int TimeSecond;
        /// <summary>
        /// Container created in InitializeComponent2 and disposed in Dispose when disposing is
        /// true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>The application context the panel was made with (the ctor sets it; the account data is read through it).</summary>
        protected global::Charting.AppContext Application { get; set; }

        /// <summary>The panel's content area (the control panel the performance view is added to); derived panels put their own view there.</summary>
        protected AdvancedControls.AdvancedScrollablePanel contentPanel => mainPanel;

        /// <summary>The panel's performance view and its data under the names a derived panel sets them by (the builder's
        /// performance panel puts its own view and provider there; the panel updates, themes and localizes them).</summary>
        protected AccountPerformanceUi.AccountPerformancePanel performanceControl { get { return accountPerfomanceControl; } set { accountPerfomanceControl = value; } }
        /// <summary>
        /// Setting it only swaps the field; hooking ReloadDataFinished and disposing stay with
        /// InitializeDataProvider, DestroyDataProvider and destroy, which act on whatever provider
        /// the field holds then.
        /// </summary>
        protected global::AccountPerformance.DataSeriesBase dataProvider { get { return accountsData; } set { accountsData = value; } }

        /// <summary>
        /// The getter reads only the base flag, while the setter writes the base flag and the top
        /// bar's visibility together.
        /// </summary>
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                // The chained assignment stores value in the base property first and then gives
                // the same value to topPanel.Visible.
                topPanel.Visible = base.ShowToolBar = value;
            }
        }

        /// <summary>
        /// Passes straight through to the provider's Item; with no provider the getter gives null
        /// and the setter does nothing.
        /// </summary>
        public virtual Indicators.IScriptRuntime CurrentPerformItems
        {
            get
            {
                if (accountsData != null)
                {
                    return accountsData.Item;
                }
                return null;
            }
            set
            {
                if (accountsData != null)
                {
                    accountsData.Item = value;
                }
            }
        }

        /// <summary>
        /// Only an account provider carries an account list; for any other provider the getter
        /// gives null and the setter drops the value. A null list is also what UpdateTopPanel
        /// stores for the "all accounts" choice, and the export then names all accounts.
        /// </summary>
        public List<Account> SelectedAccounts
        {
            get
            {
                if (!(accountsData is global::AccountPerformance.AccountPerformancePanel))
                {
                    return null;
                }
                return (accountsData as global::AccountPerformance.AccountPerformancePanel).Accounts;
            }
            set
            {
                global::AccountPerformance.AccountPerformancePanel provider = accountsData as global::AccountPerformance.AccountPerformancePanel;
                if (provider != null)
                {
                    provider.Accounts = value;
                }
            }
        }

        #region main constructor

        /// <summary>
        /// Конструктор
        /// </summary>
        public AccountPerformancePanel(global::Charting.AppContext app)
        {
            // Компоненты
            InitializeComponent2();

            // Set before InitializeAccountPerfomanceControl, which reads it for the view's
            // settings, and before ReInitialize, which creates the account selector only when it
            // is non-null.
            Application = app;

            // The view is made before the provider and before Localize and ThemeChanged, which
            // both look for it and would skip it if it were still null.
            InitializeAccountPerfomanceControl();
            loadingOverlay = new LoadingOverlay(this);

            ResizeRedraw = true;
            DoubleBuffered = true;

            IsLayoutAvailable = true;
            IsToolTipAvailabe = true;

            // The provider must exist before the top bar, because the refresh click, the combo
            // handler and the date range handler all read accountsData.
            InitializeDataProvider();

            InitializeTopPanel();

            // ReInitialize adds the account selector to the top bar after InitializeTopPanel has
            // placed the date selector, picker and buttons there.
            ReInitialize();

            // Localize runs after all top bar controls exist, since it sets their captions and
            // tooltips.
            Localize();

            HelpTopic = "TradePerformance.helpIndex";
            // ThemeChanged comes last because it ends by calling UpdateData, which hands the
            // finished provider to the view.
            ThemeChanged();

            this.StartPosition = FormStartPosition.CenterScreen;
            SetSizeLimited(635, 757);

            // Positioning runs after the size limits are set, so it works with the final window
            // size.
            PositionOnOwner();
        }

        /// <summary>
        /// Hooked to GuiTick1 in InitializeTopPanel and unhooked in Dispose. Each tick adds one and
        /// sets Elapsed to ticks / 20, so tick 300 gives 15 and tick 600 gives 30. At every
        /// multiple of 600 it calls the refresh click, which resets the counter to 0 and starts the
        /// cycle again.
        /// </summary>
        private void timeRestart()
        {
            TimeSecond++;
            RefreshControl.Elapsed = TimeSecond / 20f;

            if(TimeSecond % 600 == 0)
            {
                // The click handler ignores sender and arguments, so nulls are passed.
                RefreshControl_Click(null, null);
            }

        }

        /// <summary>
        /// Инициализация контрола производительности счета
        /// </summary>
        protected virtual void InitializeAccountPerfomanceControl()
        {
            // With no application context the view gets null settings, because the
            // null-conditional call yields null.
            accountPerfomanceControl = new AccountPerformanceUi.AccountPerformancePanel(Application, Application?.GetSettings());
            accountPerfomanceControl.Dock = DockStyle.Fill;
            // Filling the scrollable panel's content area makes the view take all the space below
            // the top bar.
            mainPanel.GetContentControls().Add(accountPerfomanceControl);
        }

        /// <summary>
        /// The date selector gets the panel width minus the account selector, the export button, a
        /// visible picker and 4-pixel gaps. With Width 800, picker hidden, accountsList 103 and
        /// button 21 that is 800 - 4 - 0 - 103 - 4 - 21 - 4 = 664.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (tradeSelectornew != null)
            {
                if (picker != null && button != null)
                {
                    tradeSelectornew.Width = Width - 4 - (picker.Visible ? picker.Width + 4 : 0) - accountsList.Width - 4 - button.Width - 4;
                }
            }
        }
        #endregion

        #region top panel
        /// <summary>
        /// Инициализация верхней панели
        /// </summary>
        protected virtual void InitializeTopPanel()
        {
            // The top bar starts hidden in InitializeComponent2 and becomes visible only here.
            topPanel.Visible = true;

            tradeSelectornew = new NewTradeSelector(false, false);
            tradeSelectornew.Dock = System.Windows.Forms.DockStyle.Top;
            tradeSelectornew.Location = new System.Drawing.Point(155, 0);
            tradeSelectornew.Size = new System.Drawing.Size(587, 25);
            tradeSelectornew.RangePicker.Width = 150;
            tradeSelectornew.RangePicker.Width = 200;
            tradeSelectornew.RangePicker.Location = new Point(0, 0);
            tradeSelectornew.RangePicker.Location = new Point(0, 0);
            // Short format shows dates without times in the range picker.
            tradeSelectornew.RangePicker.Format = DateTimePickerFormat.Short;

            tradeSelectornew.AttachToHost(null);
            // A reload request from the selector reaches UpdateData with reload set to true; see
            // updateData_Event.
            tradeSelectornew.ReloadRequested += new Action<DateRangeChangedArgs>(updateData_Event);
            topPanel.Controls.Add(tradeSelectornew);

            // Picker is docked left and kept hidden; it exists to hold the asset combo.
            picker = new System.Windows.Forms.Panel();
            picker.Dock = System.Windows.Forms.DockStyle.Left;
            picker.Location = new System.Drawing.Point(159, 0);
            picker.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            picker.Size = new System.Drawing.Size(162, 50);
            picker.Visible = false;

            this.topPanel.Controls.Add(picker);

            comboBox = new AdvancedComboBox();
            comboBox.Dock = DockStyle.Left;
            comboBox.Width = 153;
            // Each selection change pushes the chosen asset item into the provider and refreshes
            // the date selector.
            comboBox.SelectedIndexChanged += new EventHandler(comboBox_SelectedIndexChanged);
            // DropDown style with AutoComplete lets the user type an asset name instead of only
            // picking one.
            comboBox.DropDownStyle = ComboBoxStyle.DropDown;
            comboBox.AutoComplete = true;
            comboBox.Visible = true;
            picker.Controls.Add(comboBox);

            panelButtom = new System.Windows.Forms.Panel();
            panelButtom.Dock = DockStyle.Right;
            panelButtom.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            panelButtom.AutoSize = true;
            topPanel.Controls.Add(panelButtom); // добавление

            RefreshControl = new ProgressRefreshButton(30f, 1f);
            RefreshControl.BackColor = System.Drawing.Color.Transparent;
            RefreshControl.Size = new System.Drawing.Size(19, 19);
            RefreshControl.Dock = System.Windows.Forms.DockStyle.Right;
            // A click reloads the last loaded range without the reload flag; the same handler is
            // reused by timeRestart.
            RefreshControl.Click += new System.EventHandler(RefreshControl_Click);
            RefreshControl.TabStop = false;
            RefreshControl.Padding = new Padding(0, 2, 0, 5);
            topPanel.Controls.Add(RefreshControl); // добавление

            // GuiTick1 belongs to the main form, so this handler must be removed in Dispose. The
            // removal uses a new delegate for the same method, which works because C# delegate
            // equality compares target and method.
            MainForm.Instance.GuiTick1 += new RefreshHandler(timeRestart);

            button = new AdvancedButton();
            button.ImageAlign = ContentAlignment.MiddleCenter;
            button.MainButtonGroupLocation = AdvancedButtonGroupLocation.Middle;
            button.Checked = false;
            button.Dock = System.Windows.Forms.DockStyle.Right;
            button.MaximumSize = new System.Drawing.Size(21, 21);
            button.Name = "ExportDataButton";
            button.Size = new System.Drawing.Size(21, 21);
            button.TabStop = true;
            button.Visible = true;
            // A click opens the save dialog and starts the HTML export.
            button.Click += new System.EventHandler(button_Click);
            topPanel.Controls.Add(button); // добавление
        }
        /// <summary>
        /// Resets the tick counter and reloads the date range stored in the provider's current
        /// Item, read as a BacktestContext, so both a manual and a timed refresh repeat the last
        /// loaded range. It passes allowCancel false and reload false.
        /// </summary>
        private void RefreshControl_Click(object sender, EventArgs e)
        {
            TimeSecond = 0;
            BacktestContext o2 = accountsData.Item as BacktestContext;
            UpdateData(o2.StartDate, o2.EndDate, false, false);
        }

        private void button_Click(object sender, EventArgs e)
        {
            this.ExportHtml();
        }

        /// <summary>
        /// Runs on the UI thread to pick a file name, then queues WriteHtmlReport on a pool thread
        /// so the UI does not wait while the HTML is built. Any exception from the dialog or the
        /// queueing is logged and dropped.
        /// </summary>
        private void ExportHtml()
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.OverwritePrompt = true;
                dialog.CheckPathExists = true;
                dialog.Filter = "Html (*.html)|*.htm";

                // The suggested file name starts from the strategy report caption and switches to
                // the trade performance caption when the provider's ItemKind is TradePerformance.
                string reportName = global::Charting.Localization2.Translate("panel.strategy");
                if (accountsData.ItemKind == PerformanceReportType.TradePerformance)
                {
                    reportName = global::Charting.Localization2.Translate("panel.TradePerformance");
                }

                // MakeFileName returns a path; only its file name part goes into the dialog, while
                // the folder comes from the last report export directory.
                dialog.FileName = Path.GetFileName(ReportFileHelper.MakeFileName(reportName, ".html"));
                dialog.InitialDirectory = ProjectPaths.GetLastReportExportDir();

                // Only an OK result starts the export, and the chosen path travels to
                // WriteHtmlReport as the work item's state.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    ThreadPool2.QueueUserWorkItem(new WaitCallback(WriteHtmlReport), dialog.FileName);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Формирование HTML-отчета и запись его в файл
        /// </summary>
        private void WriteHtmlReport(object state)
        {
            // The finally block reads this flag to decide whether to show the saved-file message.
            // The two early returns below come before the try block, so for a null or empty state
            // no message is posted at all.
            bool success = true;
            if (state == null)
            {
                return;
            }

            string fileName = state.ToString();
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            try
            {
                // The target folder is created when it is missing, so a path chosen in the dialog
                // always has a folder to be written into.
                string directory = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The whole document is built in memory and written with one call at the end, so a
                // failure while building leaves no file from this run.
                StringBuilder html = new StringBuilder();
                html.Append("<!DOCTYPE html>");
                html.Append("<html><head>  <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /> ");
                html.Append("<meta name=\"format-detection\" content=\"telephone=no\" />");
                html.Append("<title>");
                string title = "Report";
                html.Append(title + "</title>  ");
                // Shared table styles come from ReportPanel, and the inline block that follows
                // adds the panel, title and row styles used below.
                html.Append(ReportPanel.BuildHtmlStyles());
                html.Append("<style type=\"text/css\">.panel{float: center;width: 50%;margin: 2px;}.panel-frame{    border:1px solid rgb(102,102,102);}.panel-header{    height:8px;    border-radius: 4px 4px 0px 0px;    border-top:1px solid rgb(102,102,102);    border-bottom:1px solid rgb(17,17,17);    border-left:1px solid rgb(102,102,102);    border-right:1px solid rgb(102,102,102);}.property-lower-div{    height:8px;    border-top:1px solid rgb(102,102,102);    border-bottom:1px solid rgb(17,17,17);}.property-upper-div{    height:8px;    border-bottom:1px solid rgb(102,102,102);    border-top:1px solid rgb(17,17,17);}.width912{float: left; width:912px;}.panel-title{    padding-left: 4px;    height:20px;    border-bottom:1px solid rgb(34,34,34);    color:rgb(98,183,255);    font-size:11px;    line-height: 20px;}.panel-content{    margin: 4px} .property-row{border-top:1px solid rgb(28,28,28);border-bottom:1px solid rgb(63,63,63);padding: 4px;font-size:12px;color:rgb(153,153,153);}.window-small{float: left; width:454px;}</style>");
                // The body background follows the current theme's window background colour,
                // converted to an HTML colour string by ColorTranslator.ToHtml.
                html.Append("</head> <body style='background-color: " + ColorTranslator.ToHtml(AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor) + ";'>");
                html.Append("<table style='border: 0px currentColor; background-color: transparent;' class='table'  width='100%'>");
                html.Append("<tr  align='center'  >");
                html.Append("<td style='width: 50%;' >");
                html.Append("<table style='border: 0px currentColor; background-color: transparent; width: 50%;'  >");
                html.Append("<tr align='top' > <td style='width: 75%;'>");
                html.Append("<div class='panel'  style='width: 100%; margin-left: -3px;' ><div class='panel-frame'><div class='panel-title' style='text-align: center;'>" + global::Charting.Localization2.Translate("panel.AccountPerformance.Report.TableHeader.Summary") + "</div><div class='panel-content'>");
                html.Append("<table  width='100%' class ='table' >");
                // The summary table has four columns: two parameter and value pairs side by side.
                AppendHeaderRow(html,
                    global::Charting.Localization2.Translate("panel.AccountPerformance.Report.Column.Parameter"),
                    global::Charting.Localization2.Translate("panel.AccountPerformance.Report.Column.Value"),
                    global::Charting.Localization2.Translate("panel.AccountPerformance.Report.Column.Parameter"),
                    global::Charting.Localization2.Translate("panel.AccountPerformance.Report.Column.Value"));

                // With no Item there is nothing to report; the flag is set to false so the finally
                // block shows no saved-file message, and nothing is written.
                Indicators.IScriptRuntime items = accountsData.Item;
                if (items == null)
                {
                    success = false;
                    return;
                }

                // The context is null when Item is not a BacktestContext; the capital values below
                // then come from the report alone.
                BacktestContext context = items as BacktestContext;
                StatisticReport report = items.Report;

                // Without a BacktestContext, final capital is initial balance plus total net
                // profit: InitialBalance 1000 and NetProfit.Total 250 give 1000 and 1250. With a
                // BacktestContext, its StartPrice and EndPrice replace both values.
                double startCapital = report.InitialBalance;
                double finalCapital = startCapital + report.NetProfit.Total;
                if (context != null)
                {
                    startCapital = context.StartPrice;
                    finalCapital = context.EndPrice;
                }

                // The drawdown values stay 0 unless the provider's samples hold at least five
                // entries, read in this order: 0 maximal, 1 maximal percent, 2 average, 3 average
                // percent, 4 absolute.
                double maxDrawdown = 0d;
                double maxDrawdownPercent = 0d;
                double averageDrawdown = 0d;
                double averageDrawdownPercent = 0d;
                double absoluteDrawdown = 0d;
                if (accountsData.samples != null && accountsData.samples.Count() > 4)
                {
                    maxDrawdown = accountsData.samples[0];
                    maxDrawdownPercent = accountsData.samples[1];
                    averageDrawdown = accountsData.samples[2];
                    averageDrawdownPercent = accountsData.samples[3];
                    absoluteDrawdown = accountsData.samples[4];
                }

                // Each summary row pairs two keys, and a row is written only when neither key is
                // hidden, so one hidden key drops both of its figures.
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.StartCapital") && !Localizer.IsHidden("panel.AccountPerformance.Report.AbsoluteDrawdown"))
                {
                    AppendRow(html, global::Charting.Localization2.Translate("panel.AccountPerformance.Report.StartCapital"),
                        string.Format("{0:F2}", startCapital),
                        global::Charting.Localization2.Translate("panel.AccountPerformance.Report.AbsoluteDrawdown"),
                        string.Format("{0:F2}", absoluteDrawdown));
                }

                if (!Localizer.IsHidden("panel.AccountPerformance.Report.FinalCapital") && !Localizer.IsHidden("panel.AccountPerformance.Report.MaximalDrawdown"))
                {
                    AppendRow(html, global::Charting.Localization2.Translate("panel.AccountPerformance.Report.FinalCapital"),
                        string.Format("{0:F2}", finalCapital),
                        global::Charting.Localization2.Translate("panel.AccountPerformance.Report.MaximalDrawdown"),
                        FormatWithPercent(maxDrawdown, maxDrawdownPercent));
                }

                // A NaN average drawdown prints "N/A" instead of a number in the right-hand cell
                // of this row.
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.DepositAmount") && !Localizer.IsHidden("panel.AccountPerformance.Report.AverageDrawdown"))
                {
                    AppendRow(html, global::Charting.Localization2.Translate("panel.AccountPerformance.Report.DepositAmount"),
                        context.Deposit.ToString(),
                        global::Charting.Localization2.Translate("panel.AccountPerformance.Report.AverageDrawdown"),
                        double.IsNaN(averageDrawdown) ? "N/A" : FormatWithPercent(averageDrawdown, averageDrawdownPercent));
                }

                // The withdrawal row has no partner figure, so its right-hand pair is filled with
                // single spaces to keep four cells.
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.WithdrawalAmount"))
                {
                    AppendRow(html, global::Charting.Localization2.Translate("panel.AccountPerformance.Report.WithdrawalAmount"),
                        context.Withdrawal.ToString(), " ", " ");
                }
                html.Append("</table>");

                html.Append("</div></div></div>");
                html.Append("</td>");
                html.Append("<td style='width: 25%; vertical-align: top;'>");
                // The second panel beside the summary shows the report's account and its From and
                // To dates.
                html.Append("<div class='panel' style='width: 100%;'><div class='panel-frame'><div class='panel-title' style='text-align: center;'>" + global::Charting.Localization2.Translate("panel.AccountPerformance.Report.TableHeader.ReportInfo") + "</div><div class='panel-content'>");

                // Reads the first selected account. SelectedAccounts is null when "all accounts"
                // is chosen, and it may be empty; the report then names all accounts.
                Account account = SelectedAccounts != null && SelectedAccounts.Count > 0 ? SelectedAccounts[0] : null;
                html.Append("<table  width='100%' class ='table' >");
                // The account cell shows the first selected account's login, or the all-accounts
                // string when none is selected.
                html.Append("<tr><td>" + global::Charting.Localization2.Translate("panel.AutoTrading.Account") + "</td><td>&nbsp;" + (account != null ? account.AccountLogin : Utils.AllAccountsString) + "</td></tr>");
                // Both dates are taken from the BacktestContext and converted with
                // FormatReportTime.
                html.Append("<tr><td>" + global::Charting.Localization2.Translate("panel.AutoTrading.From") + "</td><td>&nbsp;" + FormatReportTime(context.StartDate) + "</td></tr>");
                html.Append("<tr><td>" + global::Charting.Localization2.Translate("panel.AutoTrading.To") + "</td><td>&nbsp;" + FormatReportTime(context.EndDate) + "</td></tr>");
                html.Append("</table>");
                html.Append("</div></div></div>");
                html.Append("</td> </tr> </table> ");
                html.Append("</td> </tr>");
                html.Append("<tr  align='center'  >");
                html.Append("<td style='width: 50%;' >");
                html.Append("</br>");
                // The additional info table has a parameter column followed by total, buy and sell
                // columns.
                html.Append("<div class='panel'><div class='panel-frame'><div class='panel-title'>" + global::Charting.Localization2.Translate("panel.AccountPerformance.Report.TableHeader.AdditionalInfo") + "</div><div class='panel-content'>");
                html.Append("<table width='100%' class ='table' >");
                AppendHeaderRow(html,
                    global::Charting.Localization2.Translate("panel.AccountPerformance.Report.Column.Parameter"),
                    global::Charting.Localization2.Translate("panel.AccountPerformance.Report.Column.Total"),
                    global::Charting.Localization2.Translate("panel.AccountPerformance.Report.Column.Buy"),
                    global::Charting.Localization2.Translate("panel.AccountPerformance.Report.Column.Sell"));

                // Прибыль и комиссии
                int rowCount = 0;
                // The total gross profit is kept because it is the base for the commission
                // percentages below.
                double grossTotal = report.GrossProfit.Total;

                // Each AppendReportRow gives true when it wrote a row; rowCount counts the written
                // rows of a group, so a separator follows only a group that printed something.
                // Profit percentages are of start capital: 250 of 1000 prints as 250.00 (25.00%).
                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.GrossP/L",
                    FormatWithPercent(report.NetProfit.Total, PercentOf(report.NetProfit.Total, startCapital)),
                    FormatWithPercent(report.NetProfit.Buy, PercentOf(report.NetProfit.Buy, startCapital)),
                    FormatWithPercent(report.NetProfit.Sell, PercentOf(report.NetProfit.Sell, startCapital))) ? 1 : 0;

                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.NetP/L",
                    FormatWithPercent(grossTotal, PercentOf(grossTotal, startCapital)),
                    FormatWithPercent(report.GrossProfit.Buy, PercentOf(report.GrossProfit.Buy, startCapital)),
                    FormatWithPercent(report.GrossProfit.Sell, PercentOf(report.GrossProfit.Sell, startCapital))) ? 1 : 0;

                // Commission is shown as a percent of total gross profit: 20 of 400 gives 5.00%,
                // and a zero gross total gives 0% through PercentOf.
                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.Fee",
                    FormatWithPercent(report.Commission.Total, PercentOf(report.Commission.Total, grossTotal)),
                    FormatWithPercent(report.Commission.Buy, PercentOf(report.Commission.Buy, grossTotal)),
                    FormatWithPercent(report.Commission.Sell, PercentOf(report.Commission.Sell, grossTotal))) ? 1 : 0;

                // No separator is written when every row in the group above was hidden.
                AppendSeparatorRow(html, rowCount);

                // Сделки
                rowCount = 0;
                // The trade counts use the same two-decimal format as the money figures.
                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.Trades",
                    string.Format("{0:F2}", report.NumberOfTrades.Total),
                    string.Format("{0:F2}", report.NumberOfTrades.Buy),
                    string.Format("{0:F2}", report.NumberOfTrades.Sell)) ? 1 : 0;

                // Each column is checked for NaN on its own, so one side without trades prints
                // "N/A" while the others print value and percent.
                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.AverageP/L",
                    double.IsNaN(report.AverageProfit.Total) ? "N/A" : FormatWithPercent(report.AverageProfit.Total, report.AverageProfitPercent.Total),
                    double.IsNaN(report.AverageProfit.Buy) ? "N/A" : FormatWithPercent(report.AverageProfit.Buy, report.AverageProfitPercent.Buy),
                    double.IsNaN(report.AverageProfit.Sell) ? "N/A" : FormatWithPercent(report.AverageProfit.Sell, report.AverageProfitPercent.Sell)) ? 1 : 0;

                AppendSeparatorRow(html, rowCount);

                // Прибыльные сделки
                rowCount = 0;
                // NaN win percentages are replaced by 0, so a side with no trades prints its count
                // followed by (0.00%).
                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.WinniningTrades",
                    string.Format("{0} ({1:N}%)", report.WinsCount.Total, Utils.ReplaceNaN(report.WinsPercent.Total, 0d)),
                    string.Format("{0} ({1:N}%)", report.WinsCount.Buy, Utils.ReplaceNaN(report.WinsPercent.Buy, 0d)),
                    string.Format("{0} ({1:N}%)", report.WinsCount.Sell, Utils.ReplaceNaN(report.WinsPercent.Sell, 0d))) ? 1 : 0;

                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.SummaryProfit",
                    string.Format("{0:F2}", report.WinsPnl.Total),
                    string.Format("{0:F2}", report.WinsPnl.Buy),
                    string.Format("{0:F2}", report.WinsPnl.Sell)) ? 1 : 0;

                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.AvgWin",
                    FormatValue(report.AverageWinProfit.Total),
                    FormatValue(report.AverageWinProfit.Buy),
                    FormatValue(report.AverageWinProfit.Sell)) ? 1 : 0;

                // Each cell shows the longest winning streak's count followed by its money amount
                // in parentheses, such as 3 (120.50).
                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.MaxConsecutiveWins",
                    string.Format("{0} ({1:F2})", report.ConsecWinsCount.Total, report.ConsecWinMoney.Total),
                    string.Format("{0} ({1:F2})", report.ConsecWinsCount.Buy, report.ConsecWinMoney.Buy),
                    string.Format("{0} ({1:F2})", report.ConsecWinsCount.Sell, report.ConsecWinMoney.Sell)) ? 1 : 0;

                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.LargestWinner",
                    string.Format("{0:F2}", report.LargestWin.Total),
                    string.Format("{0:F2}", report.LargestWin.Buy),
                    string.Format("{0:F2}", report.LargestWin.Sell)) ? 1 : 0;

                AppendSeparatorRow(html, rowCount);

                // Убыточные сделки
                rowCount = 0;
                // Losing trades follow the same count and percent layout as winning trades, with
                // NaN percentages shown as 0.
                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.LossingTrades",
                    string.Format("{0} ({1:N}%)", report.LossesCount.Total, Utils.ReplaceNaN(report.LossesPercent.Total, 0d)),
                    string.Format("{0} ({1:N}%)", report.LossesCount.Buy, Utils.ReplaceNaN(report.LossesPercent.Buy, 0d)),
                    string.Format("{0} ({1:N}%)", report.LossesCount.Sell, Utils.ReplaceNaN(report.LossesPercent.Sell, 0d))) ? 1 : 0;

                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.SummaryLoss",
                    string.Format("{0:F2}", report.LossesPnl.Total),
                    string.Format("{0:F2}", report.LossesPnl.Buy),
                    string.Format("{0:F2}", report.LossesPnl.Sell)) ? 1 : 0;

                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.AvgLoss",
                    FormatValue(report.AverageLossProfit.Total),
                    FormatValue(report.AverageLossProfit.Buy),
                    FormatValue(report.AverageLossProfit.Sell)) ? 1 : 0;

                // Each cell shows the longest losing streak's count followed by its money amount
                // in parentheses.
                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.Max.consecutiveLoss",
                    string.Format("{0} ({1:F2})", report.ConsecLossesCount.Total, report.ConsecLossesMoney.Total),
                    string.Format("{0} ({1:F2})", report.ConsecLossesCount.Buy, report.ConsecLossesMoney.Buy),
                    string.Format("{0} ({1:F2})", report.ConsecLossesCount.Sell, report.ConsecLossesMoney.Sell)) ? 1 : 0;

                rowCount += AppendReportRow(html, "panel.AccountPerformance.Report.LargestLoser",
                    string.Format("{0:F2}", report.LargestLoss.Total),
                    string.Format("{0:F2}", report.LargestLoss.Buy),
                    string.Format("{0:F2}", report.LargestLoss.Sell)) ? 1 : 0;

                AppendSeparatorRow(html, rowCount);

                // Коэффициенты
                AppendReportRow(html, "panel.AccountPerformance.Report.ProfitFactor",
                    FormatValue(report.ProfitFactor.Total),
                    FormatValue(report.ProfitFactor.Buy),
                    FormatValue(report.ProfitFactor.Sell));

                // The ratio rows ignore the written flag and no separator follows them. Recovery
                // factor is gross profit divided by the report's maximal drawdown, not the sampled
                // one above: 400 / 200 gives 2.00, and a zero drawdown gives 0.00.
                double maxDrawDown = report.MaximalDrawdown;
                AppendReportRow(html, "panel.AccountPerformance.Report.RecoveryFactor",
                    FormatValue(maxDrawDown != 0d ? report.GrossProfit.Total / maxDrawDown : 0d),
                    FormatValue(maxDrawDown != 0d ? report.GrossProfit.Buy / maxDrawDown : 0d),
                    FormatValue(maxDrawDown != 0d ? report.GrossProfit.Sell / maxDrawDown : 0d));

                // Expected payoff reuses the average profit figures, so NaN values print "N/A".
                AppendReportRow(html, "panel.AccountPerformance.Report.ExpectedPayoff",
                    FormatValue(report.AverageProfit.Total),
                    FormatValue(report.AverageProfit.Buy),
                    FormatValue(report.AverageProfit.Sell));

                AppendReportRow(html, "panel.AccountPerformance.Report.SharpeRatio",
                    FormatValue(report.SharpeRatio.Total),
                    FormatValue(report.SharpeRatio.Buy),
                    FormatValue(report.SharpeRatio.Sell));

                AppendReportRow(html, "panel.AccountPerformance.Report.Winning/LossingRatio",
                    FormatValue(report.WinLossRatio.Total),
                    FormatValue(report.WinLossRatio.Buy),
                    FormatValue(report.WinLossRatio.Sell));

                html.Append("</table>");
                html.Append("</div></div></div>");
                html.Append("</td> </tr> </table>");
                html.Append("</body></html>");

                // File.WriteAllText with Encoding.UTF8 replaces any existing file; the dialog has
                // already asked before overwriting.
                File.WriteAllText(fileName, html.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // Any failure while building or writing is logged, and the cleared flag stops the
                // saved-file message.
                success = false;
                Utils.LogException(ex);
            }
            finally
            {
                // This code runs on a pool thread, so the message is posted back to the panel's UI
                // thread with BeginInvoke.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    if (success)
                    {
                        ReportFileHelper.ShowFileSaved(fileName, global::Charting.Localization2.Translate("screen.reports.reports.ExpingToHTML"), null);
                    }
                }));
            }
        }

        /// <summary>
        /// The stored time is converted through the application settings' ToLocalTime using the
        /// session's data cache, then printed with the default DateTime format of the current
        /// culture.
        /// </summary>
        private static string FormatReportTime(DateTime time)
        {
            return global::Charting.AppContext.Instance.GetSettings().ToLocalTime(time, global::Charting.UserSession.Current.DCache).ToString();
        }

        /// <summary>
        /// NaN prints "N/A"; any other value gets two decimals, so 1.456 prints 1.46.
        /// </summary>
        private static string FormatValue(double value)
        {
            return double.IsNaN(value) ? "N/A" : string.Format("{0:F2}", value);
        }

        /// <summary>
        /// No NaN check is made here; 250 and 25 print as 250.00 (25.00%), with the current
        /// culture's separators.
        /// </summary>
        private static string FormatWithPercent(double value, double percent)
        {
            return string.Format("{0:F2} ({1:N}%)", value, percent);
        }

        /// <summary>
        /// A zero total gives 0 instead of an infinite or NaN result; 50 of 200 gives 25.
        /// </summary>
        private static double PercentOf(double value, double total)
        {
            return total != 0d ? value / total * 100d : 0d;
        }

        /// <summary>
        /// Writes one header cell per caption, so the caption count sets the header's width.
        /// </summary>
        private static void AppendHeaderRow(StringBuilder html, params string[] captions)
        {
            html.Append("<tr class='headerRow'>");
            foreach (string caption in captions)
            {
                html.Append("<th class='header_cell'>");
                html.Append(caption + "</th>");
            }
            html.Append("</tr>");
        }

        /// <summary>
        /// Writes the caption cell and then one cell per value, each starting with a non-breaking
        /// space.
        /// </summary>
        private static void AppendRow(StringBuilder html, string caption, params string[] values)
        {
            html.Append("<tr>");
            html.Append("<td class='string_cell'>");
            html.Append("&nbsp;" + caption + "</td>");
            foreach (string value in values)
            {
                html.Append("<td class='string_cell'>");
                html.Append("&nbsp;" + value + "</td>");
            }
            html.Append("</tr>");
        }

        /// <summary>
        /// A hidden key writes nothing and gives false; otherwise the translated key becomes the
        /// row caption and the method gives true, which callers count per group.
        /// </summary>
        private static bool AppendReportRow(StringBuilder html, string key, params string[] values)
        {
            if (Localizer.IsHidden(key))
            {
                return false;
            }

            AppendRow(html, global::Charting.Localization2.Translate(key), values);
            return true;
        }

        /// <summary>
        /// The empty row has four cells to match the four-column table, and it is written only when
        /// rowCount is above zero.
        /// </summary>
        private static void AppendSeparatorRow(StringBuilder html, int rowCount)
        {
            if (rowCount > 0)
            {
                html.Append("<tr class='alternateRow'>");
                html.Append("<td class='string_cell'>&nbsp;</td><td class='string_cell'>&nbsp;</td><td class='string_cell'>&nbsp;</td><td class='string_cell'>&nbsp;</td>");
                html.Append("</tr>");
            }
        }

        /// <summary>
        /// Обновление верхней панели
        /// </summary>
        private void UpdateTopPanel()
        {
            // Reads the selector's accounts into the provider (null for "all accounts"), refreshes
            // the date selector, rebuilds the asset combo for the first account and sends the
            // selection to linked panels. Within this file it is called from UpdateTotal once the
            // delayed update is armed, and errors are logged.
            try
            {
                Account account = null;

                // Stops while populate holds the lock, and whenever the selector, its lookup or
                // the lookup's selected item is missing.
                if (_isLockPreed || accountsList == null || accountsList.AccountLookup == null || accountsList.AccountLookup.SelectedItem == null)
                {
                    return;
                }

                // The provider's current list is emptied before the new selection replaces it.
                if (SelectedAccounts != null)
                {
                    SelectedAccounts.Clear();
                }

                List<Account> accounts = accountsList.SelectedAccounts;
                // The "all accounts" entry is stored as a null selection, which the export and the
                // account list refresh read as all accounts.
                if (Account.IsAllLookupAccount(accounts))
                {
                    SelectedAccounts = null;
                }
                else
                {
                    SelectedAccounts = accounts;
                }

                if (tradeSelectornew != null)
                {
                    tradeSelectornew.RefreshSelection();
                }

                if (SelectedAccounts.Count > 0)
                {
                    account = SelectedAccounts[0];
                }

                // The asset combo is rebuilt only when the first account holds more than one asset
                // balance; otherwise its earlier items stay.
                if (account != null && account.assetBalances.Count > 1)
                {
                    comboBox.Items.Clear();

                    // Assets are sorted by name and listed after an "All" item, so index 0 is
                    // always "All".
                    List<AssetBalance> assets = new List<AssetBalance>(account.GetAssetBalances());
                    assets.Sort((a, b) => (a.Asset.Name).CompareTo(b.Asset.Name));
                    List<Utils.ComboItem> assetList = new List<Utils.ComboItem>();
                    assetList.Add(new Utils.ComboItem("All", "All"));
                    foreach (AssetBalance assetbal in assets)
                    {
                        assetList.Add(new Utils.ComboItem(assetbal.Asset.Name, assetbal.Asset.Name));
                    }
                    comboBox.Items.AddRange(assetList);

                    // The default asset is the session's base currency when the session and its
                    // cache exist, otherwise the first asset in name order.
                    string defaultAsset = global::Charting.UserSession.Current != null && global::Charting.UserSession.Current.DCache != null ? global::Charting.UserSession.Current.DCache.BaseCurrency : assets[0].Asset.Name;
                    if (comboBox != null && comboBox.Items.Count > 0)
                    {
                        // When the default asset is not in the list the index stays -1 and the
                        // combo falls back to "All". Setting the index raises
                        // SelectedIndexChanged, which passes the item to the provider.
                        ComboBoxHelper.SelectItem(comboBox, defaultAsset);

                        if (comboBox.SelectedIndex == -1)
                        {
                            comboBox.SelectedIndex = 0;
                        }
                    }
                }

                if (!ActionGate.IsEnabled())
                {
                    this.AccountLinking_Out(SelectedAccounts);
                }

                // CustomizeTopPanel hides the picker, so the asset combo filled above stays out of
                // view.
                CustomizeTopPanel();
                this.AccountLinking_Out(SelectedAccounts);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Resets the UpdateTotal counter and arms the delayed top bar update unless populate is
        /// refreshing the list, so a user change is read on the third UpdateTotal call after it.
        /// </summary>
        private void accountsList_UserChanged(object sender, EventArgs e)
        {
            refreshTotalCount = 0;
            _isNeedGetGridLoadedState = !_isLockPreed;
        }

        /// <summary>
        /// Only an account provider takes the asset selection; for other providers the item is
        /// ignored, but the date selector is still refreshed.
        /// </summary>
        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            global::AccountPerformance.AccountPerformancePanel o3 = accountsData as global::AccountPerformance.AccountPerformancePanel;

            if (o3 != null)
            {
                o3.AccountSelector = (Utils.ComboItem)comboBox.SelectedItem;
            }

            if (tradeSelectornew != null)
            {
                tradeSelectornew.RefreshSelection();
            }
        }

        /// <summary>
        /// Настройка верхней панели
        /// </summary>
        private void CustomizeTopPanel()
        {
            picker.Visible = false;
        }

        /// <summary>
        /// The selector's CancelOnly flag is passed as allowCancel, and reload is always true for
        /// this path.
        /// </summary>
        private void updateData_Event(DateRangeChangedArgs prms)
        {
            UpdateData(prms.StartTime, prms.EndTime, prms.CancelOnly, true);
        }

        /// <summary>
        /// Nothing is requested while the session disallows requests; the overlay is shown only
        /// when ReloadData reports that it started a load.
        /// </summary>
        private void UpdateData(DateTime startTime, DateTime endTime, bool allowCancel, bool reload)
        {
            if (!global::Charting.UserSession.Current.IsRequestAllowed())
            {
                return;
            }

            if (accountsData.ReloadData(startTime, endTime, allowCancel, reload))
            {
                loadingOverlay.ShowLoading();
            }
        }

        /// <summary>
        /// Handles the provider's ReloadDataFinished. With no date selector it does nothing, so the
        /// overlay shown for the load stays on.
        /// </summary>
        private void UpdateData2()
        {
            if (tradeSelectornew != null)
            {
                // The provider may raise ReloadDataFinished off the UI thread. This re-posts the call
                // through the selector's handle so that controls are touched only on the UI
                // thread.
                if (tradeSelectornew.InvokeRequired)
                {
                    tradeSelectornew.BeginInvoke(new RefreshHandler(UpdateData2));
                    return;
                }

                // A full refresh of the view comes before hiding the overlay, so the new figures
                // are in place when it disappears.
                UpdateData(true);
                loadingOverlay.HideLoading();
            }
        }

        /// <summary>
        /// Обновление вида
        /// </summary>
        public virtual void UpdateData(bool fullRefresh = true)
        {
            // Hands the provider to the view; Called by ThemeChanged, UpdateSettings and
            // UpdateData2, and a no-op while the view is null.
            if (accountPerfomanceControl != null)
            {
                accountPerfomanceControl.UpdateData2(accountsData, fullRefresh);
            }
        }
        #endregion

        /// <summary>
        /// Инициализация провайдера данных
        /// </summary>
        protected virtual void InitializeDataProvider()
        {
            // The account provider wraps a new BacktestContext, which RefreshControl_Click and
            // WriteHtmlReport later read back from its Item.
            BacktestContext context = new BacktestContext();
            accountsData = new global::AccountPerformance.AccountPerformancePanel(context);
            (accountsData as global::AccountPerformance.AccountPerformancePanel).ReloadDataFinished += new RefreshHandler(UpdateData2);
        }

        /// <summary>
        /// Удаление провайдера данных
        /// </summary>
        protected virtual void DestroyDataProvider()
        {
            // Unhooks the finish event before disposing, so a late ReloadDataFinished from this
            // provider no longer reaches UpdateData2.
            if (accountsData != null)
            {
                if (accountsData is global::AccountPerformance.AccountPerformancePanel)
                {
                    (accountsData as global::AccountPerformance.AccountPerformancePanel).ReloadDataFinished -= new RefreshHandler(UpdateData2);
                }

                accountsData.Dispose();
            }
        }

        #region populate

        /// <summary>
        /// Does nothing while the session disallows requests. The lock is held during the base
        /// populate and the account list refresh so selector events raised there do not arm the
        /// delayed update, and finally clears it on every path.
        /// </summary>
        public override void populate()
        {
            if (!global::Charting.UserSession.Current.IsRequestAllowed())
            {
                return;
            }
            try
            {
                _isLockPreed = true;
                base.populate();
                UpdatelookupAccounts();
                _isLockPreed = false;


                if (tradeSelectornew != null)
                {
                    tradeSelectornew.RefreshSelection();
                }
            }
            catch
            {
                // Any exception is dropped here without logging; the finally block still clears
                // the lock.
                return;
            }
            finally
            {
                _isLockPreed = false;
            }
        }

        /// <summary>
        /// Does nothing before the account selector exists, which happens when the panel has no
        /// application context.
        /// </summary>
        private void UpdatelookupAccounts()
        {
            if (accountsList is null)
            {
                return;
            }

            // Combines non-demo accounts and liquidity pools, then keeps only objects that are
            // Accounts (every account this server sends is a trading one: its AccountType names
            // currency and fund kinds only).
            List<object> baseAccounts = new List<object>(global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(true, true, false));
            // Liquidity pools join the filtered account list, and only the entries that are
            // Account objects reach the selector.
            baseAccounts.AddRange(global::Charting.UserSession.Current.GetServerObjectsCache().GetLiquidityPools());
            List<Account> loolupAccounts = new List<Account>();
            foreach (object baseAccount in baseAccounts)
            {
                if (baseAccount is Account)
                {
                    loolupAccounts.Add((Account)baseAccount);
                }
            }

            // The selector is told which login to select: the first selected account's, or the
            // all-accounts string when there is no selection.
            string selectedAccountLogin = SelectedAccounts == null || SelectedAccounts.Count == 0 ? Utils.AllAccountsString : SelectedAccounts[0].AccountLogin;
            accountsList.PopulateAccounts(selectedAccountLogin, loolupAccounts);

            // The list's "All" entry is set through the lookup, which is single-select: it takes "All"
            // as its first account (AccountLookupComboBox.SelectedItems), whose data the provider reports.
            accountsList.SelectedAccounts = accountsList.SelectedAccounts;
            // The provider's selection is taken back from the selector so both hold the same
            // accounts.
            SelectedAccounts = accountsList.SelectedAccounts;
        }
        #endregion

        /// <summary>
        /// Fixed identifier for this panel, independent of language.
        /// </summary>
        public override string ToString()
        {
            return "NEW_TRADEPERFORMANCEPANEL";
        }

        /// <summary>
        /// Заголовок панели.
        /// Выводится в список открытых происков
        /// </summary>
        public override string PanelHeader { get { return global::Charting.Localization2.Translate("panel.NewTradePerformance"); } }

        /// <summary>
        /// Перевод элементов интерфейса
        /// </summary>
        public override void Localize()
        {
            // Each child control is checked for null, because Localize can run before ReInitialize
            // or a derived panel has created it.
            base.Localize();
            if (accountPerfomanceControl != null)
                accountPerfomanceControl.Localize();

            if (accountsList != null)
            {
                accountsList.RefreshTooltip();
            }

            if (tradeSelectornew != null)
                tradeSelectornew.RefreshCaptions();

            if (button != null)
            {
                button.Tooltip = global::Charting.Localization2.Translate("panel.AccountPerformance.ExportData.Tooltip");
            }

            // The refresh button's tooltip is set through the shared tooltip instance rather than
            // a control property.
            TooltipTypes.ToolTipR.Instance().SetToolTip(RefreshControl, global::Charting.Localization2.Translate("panel.AccountPerformance.RefreshControl.descr"), false, false);
        }

        public override void destroy()
        {
            // Tears down in order: base panel, the provider's finish event and the provider,
            // DestroyDataProvider (virtual, so a derived panel's provider teardown runs here), the
            // selector's user change event and the overlay.
            base.destroy();

            if (accountsData != null)
            {
                if (accountsData is global::AccountPerformance.AccountPerformancePanel)
                {
                    ((accountsData as global::AccountPerformance.AccountPerformancePanel)).ReloadDataFinished -= new RefreshHandler(UpdateData2);
                }

                accountsData.Dispose();
            }

            DestroyDataProvider();

            if (accountsList != null)
            {
                // Unhooking the user change event stops the selector from arming the delayed
                // update on a destroyed panel.
                accountsList.UserChanged -= new EventHandler(accountsList_UserChanged);
            }

            if (loadingOverlay != null)
            {
                loadingOverlay.Dispose();
            }
            // The field is cleared after disposal.
            loadingOverlay = null;
        }

        /// <summary>
        /// Pushes the current theme to the view, content panel, selectors, borders and export
        /// button icons, then redraws the figures with UpdateData and repaints the panel.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            Theme theme = AppContext2.Instance.ThemeColors;
            com.TalnoNor.Trading.ThemeColors colors = theme.Colors;

            if (this.accountPerfomanceControl != null)
            {
                accountPerfomanceControl.ThemeChanged();
            }

            if (mainPanel != null)
            {
                mainPanel.SetBackColor(colors.AccountPerformance_ContainerBackColor);
            }

            if (accountsList != null)
            {
                accountsList.ThemeChanged();
            }

            if (tradeSelectornew != null)
            {
                tradeSelectornew.ThemeChanged();
            }

            if (this.mainPanel != null)
            {
                // Both the top and bottom borders take the window separator colour for their line
                // and outer colour alike.
                this.mainPanel.TopBorder.SetColor(colors.Window_SeparatorTopColor);

                this.mainPanel.TopBorder.OuterColor = colors.Window_SeparatorTopColor;

                this.mainPanel.BottomBorder.SetColor(colors.Window_SeparatorTopColor);

                this.mainPanel.BottomBorder.OuterColor = colors.Window_SeparatorTopColor;
            }

            if (button != null)
            {
                // The checked icon is reused for two of the button's image states.
                Image exportToHtmlImage = theme.GetBitmap("common_icons.16x16_icon_export.png", false);
                Image exportToHtmlImageChecked = theme.GetBitmap("common_icons.16x16_icon_export_checked.png", false);
                AdvancedControls.ButtonStyleMap styles = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.Standard);
                styles.SetImages(exportToHtmlImage, exportToHtmlImageChecked, exportToHtmlImageChecked, null);

                button.ApplyStyles(styles);
            }

            if (accountsData != null)
            {
                // The view is refreshed only when a provider exists, since UpdateData passes the
                // provider to the view.
                UpdateData();
            }

            this.Refresh();
        }

        public override void ReInitialize()
        {
            try
            {
                // Base reinitialisation runs first; any exception from it or from the selector
                // setup is logged and dropped.
                base.ReInitialize();

                if (Application != null)
                {
                    // The selector is created only once; later calls reuse it and only update its
                    // visibility.
                    if (accountsList == null)
                    {
                        accountsList = new UserSelector(global::Charting.UserSession.Current);
                        accountsList.LabelVisible = false;
                        accountsList.Dock = DockStyle.Left;
                        accountsList.SendToBack();
                        accountsList.Width = 103;
                        accountsList.AccountLookup.Width = 98;
                        accountsList.AccountLookup.AutoWidth = false;
                        // Multi-selection is turned off, so the lookup holds one account or the
                        // all-accounts entry.
                        accountsList.AccountLookup.AllowMultySelect = false;
                        accountsList.UserChanged += new EventHandler(accountsList_UserChanged);
                        accountsList.RefreshTooltip();
                        accountsList.AccountLookup.Top = 0;
                        topPanel.Controls.Add(accountsList);
                        // The base list of account boxes is replaced with this single lookup.
                        AccountListBoxes.Clear();
                        AccountListBoxes.Add(accountsList.AccountLookup);
                    }

                    // The selector is shown only when the account cache reports more than one
                    // account, and this is rechecked on each call.
                    accountsList.Visible = global::Charting.UserSession.Current.GetAccountCache().HasMultipleAccounts();
                }
                else if (accountsList != null)
                {
                    // Without an application context any existing selector is hidden.
                    accountsList.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        #region UpdateSelection +

        /// <summary>
        /// Обновление выбранных счетов
        /// </summary>
        /// <param name="accounts">Счета</param>
        /// <param name="app">Панель-источник</param>
        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            // The source panel is ignored; incoming accounts are applied as a local selection.
            SetAccounts(accounts);
        }
        /// <summary>
        /// Applies a selection to the provider first and then to the account selector, when one
        /// exists.
        /// </summary>
        public void SetAccounts(List<Account> accounts)
        {
            SelectedAccounts = accounts;

            if (accountsList != null)
            {
                accountsList.SelectedAccounts = accounts;
            }
        }
        #endregion

        /// <summary>
        /// Обновление настроек отображения панели
        /// </summary>
        /// <param name="showLots">Указывает, нужно ли показывать позиции в лотах</param>
        public override void UpdateSettings(bool showLots)
        {
            // After the base settings change, the view is redrawn from the provider.
            base.UpdateSettings(showLots);
            UpdateData();
        }

        public override void UpdateTotal()
        {
            // After a user change the counter is 0 and the flag set; calls 1 and 2 do nothing,
            // call 3 clears the flag and runs UpdateTopPanel, and later calls skip it until the
            // next change. Every call also refreshes the capital and the Sharpe ratio in the view.
            base.UpdateTotal();
            refreshTotalCount++;
            if (_isNeedGetGridLoadedState && refreshTotalCount >= 3)
            {
                _isNeedGetGridLoadedState = false;
                UpdateTopPanel();
            }

            if (accountPerfomanceControl != null)
            {
                accountPerfomanceControl.UpdateCapital(accountsData);
                accountPerfomanceControl.UpdateItem(AccountPerfomanceControl.AccountPerfomanceDataType.SharpeRatio);
            }
        }

        /// <summary>
        /// Обновление отступов
        /// </summary>
        internal override void UpdatePadding()
        {
            base.UpdatePadding();
            // Left and right padding become 1 pixel while top and bottom keep their current
            // values.
            SetPanelPadding(new Padding(1, PanelPadding.Top, 1, PanelPadding.Bottom));
        }

        #region Properties

        /// <summary>
        /// Возвращает список свойств данной страницы
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                // The base list is extended with the date selector's properties and the selected
                // account names, saved as a hidden property under the key callBack reads.
                ArrayList list = base.Properties;

                if (tradeSelectornew != null)
                {
                    list.AddRange(tradeSelectornew.GetProperties());
                }
                if (accountsList != null)
                {
                    list.Add(new PropertyItem("userSelector.SelectedUser", Account.GetAccountsNames(accountsList.SelectedAccounts), 3, "property.hidden"));
                }
                return list;
            }
            set
            {
                base.Properties = value;
            }
        }

        public override void callBack(System.Collections.ArrayList properties)
        {
            // A stored period index is converted to an int and applied to the date selector as a
            // hidden property; Convert.ToInt32 throws when the stored value is not a number.
            PropertyItem period = PropertyItem.Find(properties, "NewTradeSelector.periodSelIndex");
            if (period != null)
            {
                ArrayList properties2 = new ArrayList();
                properties2.Add(new PropertyItem(period.Name, Convert.ToInt32(period.Value), 0, "property.hidden"));
                tradeSelectornew.ApplyProperties(properties2);
            }

            // The saved account names are applied before the base callback runs.
            PropertyItem selectedAccount = PropertyItem.Find(properties, "userSelector.SelectedUser");
            if (selectedAccount != null && selectedAccount.Value != null)
            {
                SetSelectedAccount(selectedAccount.Value.ToString());
            }

            base.callBack(properties);
        }
        #endregion

        #region IAccountLinking

        /// <summary>
        /// Does nothing while the tester mode flag is set. The saved value is split on commas with
        /// empty parts dropped, so "A,,B" gives A and B, and each name is looked up in the account
        /// cache; names the cache does not know are skipped.
        /// </summary>
        private void SetSelectedAccount(string value)
        {
            if (Utils._modeTesterRunning)
            {
                return;
            }

            string[] accounts = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (SelectedAccounts != null)
            {
                SelectedAccounts.Clear();
            }
            for (int i = 0; i < accounts.Length; i++)
            {
                // The list is recreated when it is null. The provider setter keeps it, and the
                // next getter call returns that same list; a panel whose data is not the account
                // provider (the builder's performance report) keeps no list and no selection.
                if (SelectedAccounts == null)
                {
                    SelectedAccounts = new List<Account>();
                }
                Account account = global::Charting.UserSession.Current.GetAccountCache().GetAccount(accounts[i]);

                if (account != null)
                {
                    SelectedAccounts?.Add(account);
                }
            }
        }
        #endregion

        #region Dispose & InitializeComponent

        protected override void Dispose(bool disposing)
        {
            // The GUI tick handler is removed on both dispose paths, since the main form would
            // otherwise keep calling timeRestart.
            MainForm.Instance.GuiTick1 -= new RefreshHandler(timeRestart);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Первоначальная настройка компонентов 
        /// </summary>
        private void InitializeComponent2()
        {
            // Builds the two container panels before anything else, because every later init step
            // adds controls to them.
            this.topPanel = new Controls2.ColoredPanel();
            this.mainPanel = new AdvancedControls.AdvancedScrollablePanel();

            this.Controls.Add(this.mainPanel);
            // The top bar is added last, so WinForms docks it first at the top and the filling
            // main panel takes the space below it.
            this.Controls.Add(this.topPanel);

            // 
            // topPanel 
            // 
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.AutoSize = false;
            this.topPanel.Size = new System.Drawing.Size(527, 26);
            // Hidden here; InitializeTopPanel makes it visible once its controls are in place.
            this.topPanel.Visible = false;

            this.topPanel.Padding = new Padding(8, 0, 8, 0);

            // 
            // mainPanel 
            // 
            this.mainPanel.AutoScroll = true;
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Padding = new Padding(0);
            this.mainPanel.Location = new System.Drawing.Point(5, 50);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(527, 278);
            this.mainPanel.TabIndex = 2;

            // The container is created here and disposed in Dispose.
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "NewAccountPerfomance";
        }
        #endregion
        #endregion
    }
}
