/*
 * Shows trading performance statistics for the chosen developer accounts and period in a docked
 * panel, and can save them as an HTML report. The constructor builds the top bar (period selector,
 * asset combo, refresh indicator, export button), creates the loader that serves as presenter, and
 * then adds the user selector, localizes and applies the theme. A reload starts either from the
 * period selector's ReloadRequested or from a refresh through HelperGraphic_Click; both reach
 * GetDataForHtml, which calls presenter.ReloadData. The loader's OnAccountPerformLoadComplete then
 * brings control to OnDataLoad, which moves the call to the UI thread and runs UpdateData to fill
 * the view. A change of account only sets a flag, and UpdateTotal acts on that flag after three
 * calls. Export shows a dialog on the UI thread, builds the report on a thread-pool worker from
 * presenter.Display, and posts the final file step back to the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.global;
using com.TalnoNor.Trading.util;
using System.IO;
using System.Threading;
using System.Security.Authentication;
using Localization;
using OrderEntry;
using HotKeys;
namespace Panels //NewAccountPerfomance
{
	[ControlName("AccountPerfomancePanel")]
	public partial class AccountPerformancePanel : ApplicationPanel, RssManagement.IPanelSubscriber
	{
		/// <summary>
		/// The getter only forwards to the base class; the setter also shows or hides the button
		/// panel so it follows the base toolbar flag.
		/// </summary>
		public override bool ShowToolBar
		{
			get
			{
				return base.ShowToolBar;
			}

			set
			{
				// In this chained assignment the base setter receives the value first, and then
				// the same value is assigned to advancedButtonPanel.Visible.
				this.advancedButtonPanel.Visible = base.ShowToolBar = value;
			}
		}
		/// <summary>
		/// Forwards to the presenter's Display. The getter returns null when there is no presenter,
		/// and the setter drops the value in that case.
		/// </summary>
		public virtual Orders2.PerformanceItem CurrentPerformItems
		{
			get
			{
				if (this.accountPerformPresenter != null)
				{
					return this.accountPerformPresenter.Display;
				}
				return null;
			}

			set
			{
				if (this.accountPerformPresenter != null)
				{
					this.accountPerformPresenter.Display = value;
				}
			}
		}
		/// <summary>
		/// Exposes the loader's accounts list only while the presenter is an
		/// AccountPerformanceLoader; otherwise the getter returns null and the setter drops the
		/// value. InitializeAccounts assigns null here to mean all accounts.
		/// </summary>
		public System.Collections.Generic.List<Account> SelectedAccounts
		{
			get
			{
				if (!(this.accountPerformPresenter is AccountPerformanceLoader))
				{
					return null;
				}

				return (this.accountPerformPresenter as AccountPerformanceLoader).accounts;
			}

			set
			{
				AccountPerformanceLoader realAccountPerformLoader = this.accountPerformPresenter as AccountPerformanceLoader;
				if (realAccountPerformLoader != null)
				{
					realAccountPerformLoader.accounts = value;
				}
			}
		}

		//---------------------------------------------
		public AccountPerformancePanel(AppContext2.AppContext app)
		{
			// This call has to come first, because the later steps add controls to
			// advancedMainPanel and advancedButtonPanel, which it creates.
			this.InitializeComponents();   //create components at first
			// CoreApplication must be set before the view is built, because the view receives it
			// and its time source.
			this.CoreApplication = app;

			this.InitializeAccountPerfomanceControl();


			// Later calls use this loading indicator: GetDataForHtml when a load starts and
			// OnDataLoad when it ends.
			this.resizeController = new Indicators.LoadingIndicator(this);

			this.ResizeRedraw = true;
			this.DoubleBuffered = true;
			this.UseSidebar = this.Resizable = true;//allow sidebar

			// The presenter is created before the top panel because the timer handler subscribed
			// there can trigger HelperGraphic_Click, which reads presenter.Display.
			this.InitializeDataProvider();

			this.InitializeTopPanel();

			// ReInitialize creates the user selector and adds it to the button panel after the
			// top-bar controls.
			this.ReInitialize();

			// Localize runs after every child exists so each tooltip and label gets its
			// translation.
			this.Localize();

			//------------ frame setting -------
			this.HelpTopic = "TradePerformance.helpIndex";

			// ThemeChanged also calls UpdateData, so the view is filled from the new presenter
			// here for the first time.
			this.ThemeChanged();

			this.StartPosition = FormStartPosition.CenterScreen;

			// The size is applied before CenterOnOwner so the centring uses the final size.
			this.ResizePanel(635, 757);

			this.CenterOnOwner();

		}

		/// <summary>
		/// Counts GUI timer ticks since the last refresh; HelperGraphic_Click resets it to zero.
		/// </summary>
		int helperCounter = 0;
		/// <summary>
		/// Runs on each main-form GuiTimerTick1Elapsed and turns the tick count into indicator
		/// progress. The counter is divided by 20: at tick 300 the progress is 15, and at tick 600
		/// it is 30, the same number passed first to the TimerRefreshControl constructor.
		/// </summary>
		private void HelperDataCollector()
		{
			helperCounter++;
			helperGraphic.Progress = helperCounter /20f; 
			// Every 600th tick starts an automatic refresh. The refresh resets the counter, so the
			// next one comes after another 600 ticks.
			if (helperCounter % 600 == 0)
			{
				// The sender and event arguments are null; the handler does not read them.
				this.HelperGraphic_Click(null, null);
			}
		}

		/// <summary>
		/// Virtual, so a subclass can supply another view; the view fills the content area of the
		/// main panel.
		/// </summary>
		protected virtual void InitializeAccountPerfomanceControl()
		{
			// The null-conditional call passes a null time source when no application context is
			// set.
			this.accountPerfomanceControl = new PerformanceControls.AccountPerformanceView(this.CoreApplication, this.CoreApplication?.GetTimeSource());
			this.accountPerfomanceControl.Dock = DockStyle.Fill;
			this.advancedMainPanel.GetContentControls().Add(this.accountPerfomanceControl);
		}

		/// <summary>
		/// Keeps the period selector as wide as the space the other top-bar items leave free.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// OnResize can fire before InitializeTopPanel has created these controls, so the width
			// is only set once they all exist.
			if (this.periodPresetSelector != null && this.panelAccounts != null && this.exportDataButton != null)
			{
				// Subtracts each neighbour's width plus a 4-pixel gap. Example: with Width 635,
				// the accounts panel hidden, a 103-pixel user selector and a 21-pixel export
				// button, the result is 635-4-0-103-4-21-4 = 499.
				this.periodPresetSelector.Width = Width - 4 - (this.panelAccounts.Visible ? this.panelAccounts.Width + 4 : 0) - this.userSelCtrl.Width - 4 - this.exportDataButton.Width - 4;
			}
		}

		/// <summary>
		/// Builds the top-bar controls. Each one docks to an edge of advancedButtonPanel, so the
		/// order of the Add calls affects where they end up.
		/// </summary>
		protected virtual void InitializeTopPanel()
		{
			// The button panel is made visible here because InitializeComponents created it
			// hidden.
			this.advancedButtonPanel.Visible = true;
			//new period selector 

			periodPresetSelector = new NewTradeSelector(false,
												   false);
			this.periodPresetSelector.Dock = DockStyle.Top;

			this.periodPresetSelector.Location = new Point(155, 0);
			this.periodPresetSelector.Size = new Size(587, 25);

			this.periodPresetSelector.IntPresetSelector.Width = 150;
			this.periodPresetSelector.RangePicker.Width = 200;
			this.periodPresetSelector.IntPresetSelector.Location = new Point(0, 0);
			this.periodPresetSelector.RangePicker.Location = new Point(0, 0);
			this.periodPresetSelector.RangePicker.Format = DateTimePickerFormat.Short;
			this.periodPresetSelector.AttachHost(null);
			// The selector reports start time, end time and a parameter table; that path always
			// asks for a reload with reload set to true.
			this.periodPresetSelector.ReloadRequested += new CriteriaChangedHandler(this.PeriodPresetSelectorOnReCalc);
			this.advancedButtonPanel.Controls.Add(this.periodPresetSelector);


			// Holds the asset combo. It starts hidden and HideAccountsCombo keeps it hidden;
			// OnResize counts its width only while it is visible.
			this.panelAccounts = new Panel();
			this.panelAccounts.Dock = DockStyle.Left;
			this.panelAccounts.Location = new System.Drawing.Point(159, 0);
			this.panelAccounts.Padding = new Padding(3, 0, 0, 0);
			this.panelAccounts.Size = new System.Drawing.Size(162, 50);
			this.panelAccounts.Visible = false;

			this.advancedButtonPanel.Controls.Add(this.panelAccounts);

			this.cmbAccounts = new AdvancedComboBox();
			this.cmbAccounts.Dock = DockStyle.Left;
			this.cmbAccounts.Width = 153;
			// A change of selection hands the chosen ComboItem to the loader as its selectedAsset.
			this.cmbAccounts.SelectedIndexChanged += new EventHandler(this.CmbAccountsOnSelectedIndexChanged);
			// DropDown style with AutoComplete lets the user type an asset name as well as pick
			// one.
			this.cmbAccounts.DropDownStyle = ComboBoxStyle.DropDown;
			this.cmbAccounts.AutoComplete = true;
			this.cmbAccounts.Visible = true;

			this.panelAccounts.Controls.Add(this.cmbAccounts);

			this.advancedRightPanel = new Panel();
			this.advancedRightPanel.Dock = DockStyle.Right;
			this.advancedRightPanel.Padding = new Padding(3, 0, 0, 0);
			this.advancedRightPanel.AutoSize = true;
			this.advancedButtonPanel.Controls.Add(this.advancedRightPanel);

			// Progress indicator for the automatic refresh, driven by HelperDataCollector;
			// clicking it refreshes at once and restarts the count.
			this.helperGraphic = new TimerRefreshControl(30f, 1f);
			this.helperGraphic.BackColor = Color.Transparent;
			this.helperGraphic.Size = new Size(19, 19);
			this.helperGraphic.Dock = DockStyle.Right;
			this.helperGraphic.Click += new EventHandler(this.HelperGraphic_Click);
			this.helperGraphic.TabStop = false;
			this.helperGraphic.Padding = new Padding(0, 2, 0, 5);
			this.advancedButtonPanel.Controls.Add(this.helperGraphic);

			// Subscribes to the main form's global timer. Dispose removes the handler; until then
			// the main form keeps a reference to this panel.
			NetTrader.MainForm.Instance.GuiTimerTick1Elapsed += new ActionCallback(this.HelperDataCollector);

			// The export button opens the save dialog and starts the HTML report.
			this.exportDataButton = new AdvancedButton();
			this.exportDataButton.Checked = false;
			this.exportDataButton.Dock = DockStyle.Right;
			this.exportDataButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.exportDataButton.MaximumSize = new System.Drawing.Size(21, 21);
			this.exportDataButton.Name = "ExportDataButton";
			this.exportDataButton.Size = new System.Drawing.Size(21, 21);
			this.exportDataButton.TabStop = true;
			this.exportDataButton.AdvancedButtonStyle = AdvancedButtonStyle.SquerizedStyle;
			this.exportDataButton.Visible = true;
			this.exportDataButton.Click += new EventHandler(this.ExportDataButton_Click);


			this.advancedButtonPanel.Controls.Add(this.exportDataButton);
		}
		/// <summary>
		/// Restarts the refresh count and reloads the range held by the displayed
		/// NullBacktestResults. It passes an empty parameter table and reload set to false, whereas
		/// the period-selector path passes true.
		/// </summary>
		private void HelperGraphic_Click(object sender, EventArgs e)
		{
			helperCounter = 0;

			NullBacktestResults dataProvider = this.accountPerformPresenter.Display as NullBacktestResults;
			GetDataForHtml(dataProvider.startTime, dataProvider.endTime, new Hashtable(), false);
		}

		private void ExportDataButton_Click(object sender, EventArgs e)
		{
			this.ExportData();
		}

		/// <summary>
		/// UI-thread part of the export. It picks a default file name, shows the save dialog, and
		/// hands the chosen path to the worker overload.
		/// </summary>
		private void ExportData()
		{
			try
			{
				SaveFileDialog dlg = new SaveFileDialog();
				dlg.OverwritePrompt = true;
				dlg.CheckPathExists = true;
				dlg.Filter = "Html (*.html)|*.htm";
				string name = Localizer.TranslateString("panel.strategy");

				// The default name uses the TradePerformance title when EntityPerformPeriodFilter,
				// cast to int, is 0, and the strategy title otherwise.
				if ((int)this.accountPerformPresenter.EntityPerformPeriodFilter == 0)
				{
					name = Localizer.TranslateString("panel.TradePerformance");
				}

				// Only the file-name part of the generated name is kept; the folder comes from
				// InitialDirectory.
				dlg.FileName = Path.GetFileName(App.Gui.Login.FileHelper.GenerateFileName(name, ".html"));
				dlg.InitialDirectory = ApplicationInfo.GetAutoTradingPath();
				// Work is queued only after OK. The path goes in as the WaitCallback state object,
				// so the HTML is built off the UI thread.
				if (dlg.ShowDialog() == DialogResult.OK)
					AppContext2.ThreadPoolHelper.QueueWorkItem(new WaitCallback(this.ExportData), dlg.FileName);
			}
			catch (Exception e)
			{
				// Failures while showing the dialog or queuing the work are passed to
				// Utils.ProcessException and not thrown further.
				Utils.ProcessException(e);
			}


		}



		/// <summary>
		/// Thread-pool worker that builds the whole report in one StringBuilder, writes it in a
		/// single call, and in finally posts the follow-up file step to the UI thread. A null or
		/// empty path returns before the try block, so nothing is posted.
		/// </summary>
		private void ExportData(object mas)
		{
            // Set to false when there is no data or an exception occurs; the code posted from
            // finally reads it to decide whether to act on the file.
            bool success = true;
            if (mas == null)
            {
                return;
            }
            string fileName = mas.ToString();
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            try
            {
                // Creates the target folder when it does not exist, so the write does not fail on
                // a missing directory.
                string dname = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(dname))
                    Directory.CreateDirectory(dname);
                StringBuilder sb = new StringBuilder();
                sb.Append("<!DOCTYPE html>");
                sb.Append("<html><head>"
                          + "  <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /> "
                          + "<meta name=\"format-detection\" content=\"telephone=no\" />"
                          + "<title>");
                string title = "Report";
                sb.Append(title + "</title>  ");


                // The shared style from ReportPanel comes first; the inline block that follows
                // defines the panel and property classes used below.
                sb.Append(ReportPanel.BuildHtmlStyle());
                sb.Append("<style type=\"text/css\">.panel{float: center;width: 50%;margin: 2px;}.panel-frame{    border:1px solid rgb(102,102,102);}.panel-header{    height:8px;    border-radius: 4px 4px 0px 0px;    border-top:1px solid rgb(102,102,102);    border-bottom:1px solid rgb(17,17,17);    border-left:1px solid rgb(102,102,102);    border-right:1px solid rgb(102,102,102);}.property-lower-div{    height:8px;    border-top:1px solid rgb(102,102,102);    border-bottom:1px solid rgb(17,17,17);}.property-upper-div{    height:8px;    border-bottom:1px solid rgb(102,102,102);    border-top:1px solid rgb(17,17,17);}.width912{float: left; width:912px;}.panel-title{    padding-left: 4px;    height:20px;    border-bottom:1px solid rgb(34,34,34);    color:rgb(98,183,255);    font-size:11px;    line-height: 20px;}.panel-content{    margin: 4px} .property-row{border-top:1px solid rgb(28,28,28);border-bottom:1px solid rgb(63,63,63);padding: 4px;font-size:12px;color:rgb(153,153,153);}.window-small{float: left; width:454px;}</style>");
                // The body background takes the current theme's window colour, turned into an HTML
                // colour string by ColorTranslator.ToHtml.
                sb.Append("</head> "
                          + "<body style='background-color: " +
                          ColorTranslator.ToHtml(AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor) + ";'>");

                //global performance panel
                sb.Append("<table style='border: 0px currentColor; background-color: transparent;' class='table'  width='100%'>");
                // The outer table has two rows: the summary and report-info panels side by side,
                // then the additional statistics table.
                sb.Append("<tr  align='center'  >");
                sb.Append("<td style='width: 50%;' >");
                sb.Append("<table style='border: 0px currentColor; background-color: transparent; width: 50%;'  >");
                sb.Append("<tr align='top' > <td style='width: 75%;'>");//0005-------general summary-------

                // In the summary panel each row holds two parameter/value pairs, which gives four
                // columns.
                sb.Append("<div class='panel'  style='width: 100%; margin-left: -3px;' ><div class='panel-frame'><div class='panel-title' style='text-align: center;'>"
                          + Localizer.TranslateString("panel.AccountPerformance.Report.TableHeader.Summary") + "</div><div class='panel-content'>");
                sb.Append("<table  width='100%' class ='table' >");
                sb.Append("<tr class='headerRow'>");
                sb.Append("<th class='header_cell'>" + Localizer.TranslateString("panel.AccountPerformance.Report.Column.Parameter") + "</th>");
                sb.Append("<th class='header_cell'>" + Localizer.TranslateString("panel.AccountPerformance.Report.Column.Value") + "</th>");
                sb.Append("<th class='header_cell'>" + Localizer.TranslateString("panel.AccountPerformance.Report.Column.Parameter") + "</th>");
                sb.Append("<th class='header_cell'>" + Localizer.TranslateString("panel.AccountPerformance.Report.Column.Value") + "</th>");
                sb.Append("</tr>");

                // Display is read on the worker thread. When it is null the method returns;
                // finally still runs, but success is false, so no file step follows.
                Orders2.PerformanceItem pitem = accountPerformPresenter.Display;
                if (pitem == null)
                {
                    success = false;
                    return;
                }
                // reportItem is null when Display is not a NullBacktestResults; in that case the
                // initial and final figures come from the StatisticReport.
                NullBacktestResults reportItem = pitem as NullBacktestResults;

                StatisticReport report = pitem.Report;
                double initialBalance = report.InitialBalance;
                // Despite its name this holds the final capital, initial balance plus total net
                // profit: 10000 + 250 gives 10250.
                double netProfit = initialBalance + report.NetProfit.Total;
                // For a NullBacktestResults its InitialCapital and FinalCapital replace both
                // report-based figures.
                if (reportItem != null)
                {
                    initialBalance = reportItem.InitialCapital;
                    netProfit = reportItem.FinalCapital;
                }

                // All five drawdown figures stay 0 unless the presenter supplies at least five
                // values.
                double maxDrawDown = 0.0;
                double maxDrawDownPercent = 0.0;
                double avgDD = 0.0;
                double avgDDPercent = 0.0;
                double maxAbsDD = 0;
                // Count() > 4 means at least five entries. They are read by position: max, max
                // percent, average, average percent, max absolute.
                if (this.accountPerformPresenter.DrawDownReport != null &&
                    this.accountPerformPresenter.DrawDownReport.Count() > 4)
                {
                    maxDrawDown = this.accountPerformPresenter.DrawDownReport[0];
                    maxDrawDownPercent = this.accountPerformPresenter.DrawDownReport[1];
                    avgDD = this.accountPerformPresenter.DrawDownReport[2];
                    avgDDPercent = this.accountPerformPresenter.DrawDownReport[3];
                    maxAbsDD = this.accountPerformPresenter.DrawDownReport[4];
                }

                //0008
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.StartCapital") &&
                    !Localizer.IsHidden("panel.AccountPerformance.Report.AbsoluteDrawdown"))
                {
                    // A row is written only when neither of its two labels is hidden; hiding
                    // either label drops the whole row.
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.StartCapital") + "</td>");
                    // F2 prints two decimals in the current culture, so 10000 appears as 10000.00
                    // in en-US.
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", initialBalance) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.AbsoluteDrawdown") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", maxAbsDD) + "</td>");
                    sb.Append("</tr>");
                }

                //0007
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.FinalCapital") &&
                    !Localizer.IsHidden("panel.AccountPerformance.Report.MaximalDrawdown"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.FinalCapital") + "</td>");
                    // netProfit at this point is the final capital worked out above, not a profit
                    // figure.
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", netProfit) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.MaximalDrawdown") + "</td>");
                    // N with no precision uses the culture's default, two decimals in en-US:
                    // 1234.5 and 12.345 print as "1234.50 (12.35%)".
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2} ({1:N}%)", maxDrawDown, maxDrawDownPercent) + "</td>");
                    sb.Append("</tr>");
                }

                //0010
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.DepositAmount") &&
                    !Localizer.IsHidden("panel.AccountPerformance.Report.AverageDrawdown"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.DepositAmount") + "</td>");
                    // The deposit is read through a direct cast of Display and printed with its
                    // default ToString, not F2.
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              ((NullBacktestResults)accountPerformPresenter.Display).Deposit.ToString() + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.AverageDrawdown") + "</td>");
                    // The average drawdown prints N/A when it is NaN; otherwise it shows the
                    // amount and its percent.
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(avgDD)
                                  ? "N/A"
                                  : string.Format("{0:F2} ({1:N}%)", avgDD, avgDDPercent)) + "</td>" + "</tr>");
                }


                //0011:
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.WithdrawalAmount"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.WithdrawalAmount") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              ((NullBacktestResults)accountPerformPresenter.Display).Withdrawal.ToString() + "</td>");
                    // The withdrawal row has no partner pair, so two blank cells keep the
                    // four-column layout.
                    sb.Append("<td class='string_cell'>" + "&nbsp; </td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp; </td>");
                    sb.Append("</tr>");
                }
                sb.Append("</table>");

                sb.Append("</div></div></div>");
                sb.Append("</td>"); //0005--------end------

                //report info table------
                sb.Append("<td style='width: 25%; vertical-align: top;'>"); //0006

                sb.Append("<div class='panel' style='width: 100%;'><div class='panel-frame'>"
                          + "<div class='panel-title' style='text-align: center;'>"
                          + Localizer.TranslateString("panel.AccountPerformance.Report.TableHeader.ReportInfo") + "</div>"
                          + "<div class='panel-content'>");
                // The report info shows the first selected account's login, or the all-accounts
                // string when the list is null or empty.
                Account acc = SelectedAccounts != null && SelectedAccounts.Count > 0 ? SelectedAccounts[0] : null;
                sb.Append("<table  width='100%' class ='table' >");
                sb.Append("<tr><td>" + Localizer.TranslateString("panel.AutoTrading.Account") + "</td><td>&nbsp;" +
                          (acc != null ? acc.AccountLogin : Utils.ALL_ACCOUNTS_STR) + "</td></tr>");
                // Start and end are converted from local to server time with the current user's
                // time source and the connection's data cache.
                sb.Append("<tr><td>" + Localizer.TranslateString("panel.AutoTrading.From") + "</td><td>&nbsp;" +
                          AppContext2.AppContext.CurrentUser().GetTimeSource().StringFromLocalTimeToServerTime(reportItem.startTime,
                              AppContext2.AppContext.CurrentUser().Connection.DCache).ToString() + "</td></tr>");
                sb.Append("<tr><td>" + Localizer.TranslateString("panel.AutoTrading.To") + "</td><td>&nbsp;" +
                          AppContext2.AppContext.CurrentUser().GetTimeSource().StringFromLocalTimeToServerTime(reportItem.endTime,
                              AppContext2.AppContext.CurrentUser().Connection.DCache).ToString() + "</td></tr>");
                sb.Append("</table>");
                sb.Append("</div></div></div>");

                sb.Append("</td> </tr> </table> ");
                sb.Append("</td> </tr>");

                // The second outer row holds the additional statistics table.
                sb.Append("<tr  align='center'  >");
                sb.Append("<td style='width: 50%;' >");

                sb.Append("</br>");

                //---additional summary table----
                sb.Append("<div class='panel'><div class='panel-frame'>"
                          + "<div class='panel-title'>"
                          + Localizer.TranslateString("panel.AccountPerformance.Report.TableHeader.AdditionalInfo") + "</div>"
                          + "<div class='panel-content'>");
                sb.Append("<table width='100%' class ='table' >");
                sb.Append("<tr class='headerRow'>");
                sb.Append("<th class='header_cell'>" + Localizer.TranslateString("panel.AccountPerformance.Report.Column.Parameter") +
                          "</th>");
                sb.Append("<th class='header_cell'>" + Localizer.TranslateString("panel.AccountPerformance.Report.Column.Total") +
                          "</th>");
                sb.Append("<th class='header_cell'>" + Localizer.TranslateString("panel.AccountPerformance.Report.Column.Buy") +
                          "</th>");
                sb.Append("<th class='header_cell'>" + Localizer.TranslateString("panel.AccountPerformance.Report.Column.Sell") +
                          "</th>");
                sb.Append("</tr>");

                // Counts the rows written in the current group. A blank alternateRow separator
                // follows a group only if it wrote at least one row, and the count is reset before
                // the next group; the last group gets no separator.
                int additionalCounter = 0; //0012

                //0012
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.GrossP/L"))
                {
                    // Each side's net profit is shown with its percent of initial balance; the
                    // percent stays 0 when the initial balance is 0. Example: 250 / 10000 * 100 =
                    // 2.5, printed as "250.00 (2.50%)".
                    double netP_LTotalsqrt = report.NetProfit.Total;
                    double netP_LTotal = 0;
                    if (initialBalance != 0)
                    {
                        netP_LTotal = netP_LTotalsqrt / initialBalance * 100;
                    }

                    double netP_LBuy = 0;
                    if (initialBalance != 0)
                    {
                        netP_LBuy = report.NetProfit.Buy / initialBalance * 100;
                    }

                    double netP_LSell = 0;
                    if (initialBalance != 0)
                    {
                        netP_LSell = report.NetProfit.Sell / initialBalance * 100;
                    }


                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.GrossP/L") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2} ({1:N}%)", netP_LTotalsqrt, netP_LTotal) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2} ({1:N}%)", report.NetProfit.Buy, netP_LBuy) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2} ({1:N}%)", report.NetProfit.Sell, netP_LSell) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }


                // Declared outside the block because the fee row divides by it even when this row
                // is hidden.
                double grossP_LTotal = report.GrossProfit.Total;
                //0003
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.NetP/L"))
                {
                    // This row prints the GrossProfit values, each with its percent of initial
                    // balance, guarded against a zero balance in the same way.
                    double grossP_LTotalPTC = 0;
                    if (initialBalance != 0)
                        grossP_LTotalPTC = grossP_LTotal / initialBalance * 100;

                    double grossP_LBuy = report.GrossProfit.Buy;
                    double grossP_LBuyPTC = 0;
                    if (initialBalance != 0)
                        grossP_LBuyPTC = grossP_LBuy / initialBalance * 100;

                    double grossP_LSell = report.GrossProfit.Sell;
                    double grossP_LSellPTC = 0;
                    if (initialBalance != 0)
                        grossP_LSellPTC = grossP_LSell / initialBalance * 100;

                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.NetP/L") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2} ({1:N}%)", grossP_LTotal, grossP_LTotalPTC) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2} ({1:N}%)", grossP_LBuy, grossP_LBuyPTC) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2} ({1:N}%)", grossP_LSell, grossP_LSellPTC) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }

                //0004
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.Fee"))
                {
                    // Fee percentages are taken against total gross profit, not initial balance: a
                    // commission of 20 against 400 gross gives 5%. They stay 0 when gross profit
                    // is 0.
                    double feeTotal = report.Commission.Total;
                    double feeTotalPTC = 0;
                    if (grossP_LTotal != 0)
                        feeTotalPTC = feeTotal / grossP_LTotal * 100;

                    double feeBuy = report.Commission.Buy;
                    double feeBuyPTC = 0;
                    if (grossP_LTotal != 0)
                        feeBuyPTC = feeBuy / grossP_LTotal * 100;

                    double feeSell = report.Commission.Sell;
                    double feeSellPTC = 0;
                    if (grossP_LTotal != 0)
                        feeSellPTC = feeSell / grossP_LTotal * 100;

                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.Fee") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2} ({1:N}%)", feeTotal, feeTotalPTC) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2} ({1:N}%)", feeBuy, feeBuyPTC) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2} ({1:N}%)", feeSell, feeSellPTC) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }
                
                // Separator after the P/L and fee group.
                if (additionalCounter > 0)
                {
                    sb.Append("<tr class='alternateRow'>"); //0013
                    sb.Append("<td class='string_cell'>&nbsp;</td><td class='string_cell'>&nbsp;</td>" +
                              "<td class='string_cell'>&nbsp;</td><td class='string_cell'>&nbsp;</td>");
                    sb.Append("</tr>");
                }

                additionalCounter = 0;

                //0014
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.Trades"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.Trades") + "</td>");
                    // The trade counts are also formatted with F2, so 12 trades print as 12.00.
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2}", report.NumberOfTrades.Total) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2}", report.NumberOfTrades.Buy) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2}", report.NumberOfTrades.Sell) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }


                //0002
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.AverageP/L"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.AverageP/L") + "</td>");
                    // Only the amount is checked for NaN; when it is a number, the matching
                    // AverageProfitPercent is printed beside it.
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.AverageProfit.Total)
                                  ? "N/A"
                                  : String.Format("{0:F2} ({1:N}%)", report.AverageProfit.Total,
                                      report.AverageProfitPercent.Total)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.AverageProfit.Buy)
                                  ? "N/A"
                                  : String.Format("{0:F2} ({1:N}%)", report.AverageProfit.Buy,
                                      report.AverageProfitPercent.Buy)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.AverageProfit.Sell)
                                  ? "N/A"
                                  : String.Format("{0:F2} ({1:N}%)", report.AverageProfit.Sell,
                                      report.AverageProfitPercent.Sell)) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }

                if (additionalCounter > 0)
                {
                    sb.Append("<tr class='alternateRow'>");
                    sb.Append("<td class='string_cell'>&nbsp;</td><td class='string_cell'>&nbsp;</td>" +
                              "<td class='string_cell'>&nbsp;</td><td class='string_cell'>&nbsp;</td>");
                    sb.Append("</tr>");
                }

                additionalCounter = 0;

                //0015
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.WinniningTrades"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.WinniningTrades") + "</td>");
                    // Each side shows the win count and, in parentheses, the value
                    // Utils.DoublePercent returns for the win percent with 0 as the second
                    // argument.
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:N}%)", report.WinsCount.Total,
                                  Utils.DoublePercent(report.WinsPercent.Total, 0)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:N}%)", report.WinsCount.Buy,
                                  Utils.DoublePercent(report.WinsPercent.Buy, 0)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:N}%)", report.WinsCount.Sell,
                                  Utils.DoublePercent(report.WinsPercent.Sell, 0)) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }


                //0016
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.SummaryProfit"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.SummaryProfit") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", report.WinsPnl.Total) +
                              "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", report.WinsPnl.Buy) +
                              "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", report.WinsPnl.Sell) +
                              "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }


                //0020
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.AvgWin"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.AvgWin") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.AverageWinProfit.Total)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.AverageWinProfit.Total)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.AverageWinProfit.Buy)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.AverageWinProfit.Buy)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.AverageWinProfit.Sell)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.AverageWinProfit.Sell)) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }

                //0024
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.MaxConsecutiveWins"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.MaxConsecutiveWins") + "</td>");
                    // Each side shows the count of consecutive wins and, in parentheses, the money
                    // for that streak with two decimals.
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:F2})", report.ConsecWinsCount.Total,
                                  report.ConsecWinMoney.Total) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:F2})", report.ConsecWinsCount.Buy,
                                  report.ConsecWinMoney.Buy) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:F2})", report.ConsecWinsCount.Sell,
                                  report.ConsecWinMoney.Sell) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }


                //0026
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.LargestWinner"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.LargestWinner") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2}", report.LargestWin.Total) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2}", report.LargestWin.Buy) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0:F2}", report.LargestWin.Sell) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }

                if (additionalCounter > 0)
                {
                    sb.Append("<tr class='alternateRow'>");
                    sb.Append("<td class='string_cell'>&nbsp;</td><td class='string_cell'>&nbsp;</td>" +
                              "<td class='string_cell'>&nbsp;</td><td class='string_cell'>&nbsp;</td>");
                    sb.Append("</tr>");
                }

                additionalCounter = 0;

                //0016
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.LossingTrades"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.LossingTrades") + "</td>");
                    // The loss rows mirror the win rows, using the LossesCount and LossesPercent
                    // figures.
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:N}%)", report.LossesCount.Total,
                                  Utils.DoublePercent(report.LossesPercent.Total, 0)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:N}%)", report.LossesCount.Buy,
                                  Utils.DoublePercent(report.LossesPercent.Buy, 0)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:N}%)", report.LossesCount.Sell,
                                  Utils.DoublePercent(report.LossesPercent.Sell, 0)) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }

                //0028
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.SummaryLoss"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.SummaryLoss") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", report.LossesPnl.Total) +
                              "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", report.LossesPnl.Buy) +
                              "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", report.LossesPnl.Sell) +
                              "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }

                //0033
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.AvgLoss"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.AvgLoss") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.AverageLossProfit.Total)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.AverageLossProfit.Total)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.AverageLossProfit.Buy)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.AverageLossProfit.Buy)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.AverageLossProfit.Sell)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.AverageLossProfit.Sell)) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }

                //0037
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.Max.consecutiveLoss"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.Max.consecutiveLoss") + "</td>");
                    // Each side shows the count of consecutive losses and the money for that
                    // streak.
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:F2})", report.ConsecLossesCount.Total,
                                  report.ConsecLossesMoney.Total) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:F2})", report.ConsecLossesCount.Buy,
                                  report.ConsecLossesMoney.Buy) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              String.Format("{0} ({1:F2})", report.ConsecLossesCount.Sell,
                                  report.ConsecLossesMoney.Sell) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }

                //0039
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.LargestLoser"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.LargestLoser") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", report.LargestLoss.Total) +
                              "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", report.LargestLoss.Buy) +
                              "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" + String.Format("{0:F2}", report.LargestLoss.Sell) +
                              "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }

                if (additionalCounter > 0)
                {
                    sb.Append("<tr class='alternateRow'>");
                    sb.Append("<td class='string_cell'>&nbsp;</td><td class='string_cell'>&nbsp;</td>" +
                              "<td class='string_cell'>&nbsp;</td><td class='string_cell'>&nbsp;</td>");
                    sb.Append("</tr>");
                }

                additionalCounter = 0;


                //0041
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.ProfitFactor"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.ProfitFactor") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.ProfitFactor.Total)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.ProfitFactor.Total)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.ProfitFactor.Buy)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.ProfitFactor.Buy)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.ProfitFactor.Sell)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.ProfitFactor.Sell)) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }


                //0042
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.RecoveryFactor"))
                {
                    // Recovery factor is gross profit divided by report.GetMaxDrawDown for each
                    // side: 600 / 200 prints 3.00. When GetMaxDrawDown is 0 the outer test is
                    // false, so all three stay 0 and print 0.00; N/A appears only when a quotient
                    // is itself NaN.
                    double recoveryFactorTotal = 0;
                    double recoveryFactorBuy = 0;
                    double recoveryFactorSell = 0;
                    if (report.GetMaxDrawDown != 0)
                    {
                        recoveryFactorTotal = report.GetMaxDrawDown != 0
                            ? (report.GrossProfit.Total / report.GetMaxDrawDown)
                            : Double.NaN;
                        recoveryFactorBuy = report.GetMaxDrawDown != 0
                            ? (report.GrossProfit.Buy / report.GetMaxDrawDown)
                            : Double.NaN;
                        recoveryFactorSell = report.GetMaxDrawDown != 0
                            ? (report.GrossProfit.Sell / report.GetMaxDrawDown)
                            : Double.NaN;
                    }

                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.RecoveryFactor") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(recoveryFactorTotal) ? "N/A" : String.Format("{0:F2}", recoveryFactorTotal)) +
                              "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(recoveryFactorBuy) ? "N/A" : String.Format("{0:F2}", recoveryFactorBuy)) +
                              "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(recoveryFactorSell) ? "N/A" : String.Format("{0:F2}", recoveryFactorSell)) +
                              "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }


                //0043
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.ExpectedPayoff"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.ExpectedPayoff") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.ExpectedPayoff.Total)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.ExpectedPayoff.Total)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.ExpectedPayoff.Buy)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.ExpectedPayoff.Buy)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.ExpectedPayoff.Sell)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.ExpectedPayoff.Sell)) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }

                //0044
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.SharpeRatio"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.SharpeRatio") + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.SharpeRatio.Total)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.SharpeRatio.Total)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.SharpeRatio.Buy)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.SharpeRatio.Buy)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.SharpeRatio.Sell)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.SharpeRatio.Sell)) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }

                //0045
                if (!Localizer.IsHidden("panel.AccountPerformance.Report.Winning/LossingRatio"))
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              Localizer.TranslateString("panel.AccountPerformance.Report.Winning/LossingRatio") +
                              "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.WinLossRatio.Total)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.WinLossRatio.Total)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.WinLossRatio.Buy)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.WinLossRatio.Buy)) + "</td>");
                    sb.Append("<td class='string_cell'>" + "&nbsp;" +
                              (double.IsNaN(report.WinLossRatio.Sell)
                                  ? "N/A"
                                  : String.Format("{0:F2}", report.WinLossRatio.Sell)) + "</td>");
                    sb.Append("</tr>");
                    additionalCounter += 1;
                }


                // Closes the additional table, its panel divs, the outer table and the document.
                sb.Append("</table>");
                sb.Append("</div></div></div>");
                sb.Append("</td> </tr> </table>");
                sb.Append("</body></html>");

                // The report is written in one call and replaces any existing file; Encoding.UTF8
                // also writes a byte-order mark.
                File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);

            }
            catch (Exception ins)
            {
                // Any failure while building or writing clears success and goes to
                // Utils.ProcessException.
                success = false;
                Utils.ProcessException(ins);
            }
            finally
            {
                // The worker must not touch the UI, so BeginInvoke queues the file step on the
                // panel's thread; it runs only when success is still true.
                this.BeginInvoke((MethodInvoker)delegate
                {
                    if (success)
                        App.Gui.Login.FileHelper.ExecAfterFileCreation(fileName, Localizer.TranslateString("screen.reports.reports.ExpingToHTML"), null);
                });
            }

        }

		/// <summary>
		/// The loader starts with an empty NullBacktestResults as its Display. An override must
		/// subscribe OnDataLoad itself to receive load results.
		/// </summary>
		protected virtual void InitializeDataProvider()
		{
			NullBacktestResults accountPerformData = new NullBacktestResults();
			this.accountPerformPresenter = new AccountPerformanceLoader(accountPerformData);
			(this.accountPerformPresenter as AccountPerformanceLoader).OnAccountPerformLoadComplete += new ActionCallback(this.OnDataLoad);
		}
		/// <summary>
		/// Detaches OnDataLoad and disposes the presenter. Removing a handler with a new delegate
		/// works because delegates compare equal by target and method.
		/// </summary>
		protected virtual void DestroyDataProvider()
		{
			if (this.accountPerformPresenter != null)
			{
				if (this.accountPerformPresenter is AccountPerformanceLoader)
					(this.accountPerformPresenter as AccountPerformanceLoader).OnAccountPerformLoadComplete -= new ActionCallback(this.OnDataLoad);

				this.accountPerformPresenter.Dispose();
			}
		}

		/// <summary>
		/// Rebuilds SelectedAccounts from the user selector, fills the asset combo for a first
		/// account holding several assets, and passes the selection to linked panels. It does
		/// nothing while populating or when the selector has no selected item.
		/// </summary>
		private void InitializeAccounts()
		{
			try
			{
				Account acc = null;
				if (this.populating || this.userSelCtrl == null || this.userSelCtrl.Lookup == null ||
					this.userSelCtrl.Lookup.SelectedItem == null)
					return;

				if (SelectedAccounts != null)
					SelectedAccounts.Clear();

				string value = this.userSelCtrl.SelectedLogins;
				// The literal "All" stores null, meaning no account filter; any other value is
				// parsed as a list of names.
				if (value == "All")
					SelectedAccounts = null;
				else
					parseArrayOfAccounts(value);

				// Runs after the account list is rebuilt, so the period selector works with the
				// new selection.
				this.periodPresetSelector?.RefreshSelection();

				if (SelectedAccounts != null && SelectedAccounts.Count > 0)
				{
					acc = SelectedAccounts[0];
				}
				// The asset list is built only when the first account has more than one asset
				// balance. Assets are sorted by name, with an "All" entry first.
				if (acc != null && acc.assetBalances.Count > 1)
				{
					cmbAccounts.Items.Clear();
					List<AssetBalance> assetBalances = new List<AssetBalance>(acc.GetAssetBalances());
					assetBalances.Sort(delegate (AssetBalance a, AssetBalance b) { return a.Asset.Name.CompareTo(b.Asset.Name); });
					List<Utils.ComboItem> comboItems = new List<Utils.ComboItem>();
					comboItems.Add(new Utils.ComboItem("All", "All"));
					foreach (AssetBalance assetBalance in assetBalances)
					{
						comboItems.Add(new Utils.ComboItem(assetBalance.Asset.Name, assetBalance.Asset.Name));
					}
					cmbAccounts.Items.AddRange(comboItems);
					// The default asset is the data cache's PerfomanceAsset when a cache exists,
					// and otherwise the alphabetically first asset.
					string defaultAsset = AppContext2.AppContext.CurrentUser().Connection?.DCache != null
						? AppContext2.AppContext.CurrentUser().Connection.DCache.PerfomanceAsset
						: assetBalances[0].Asset.Name;

					if (cmbAccounts != null && cmbAccounts.Items.Count > 0)
					{
						Ui2.ComboHelper.SelectItem(cmbAccounts, defaultAsset);
						// When the default asset is not in the list, the first item, "All", is
						// selected.
						if (cmbAccounts.SelectedIndex == -1)
				cmbAccounts.SelectedIndex = 0;
					}
				}

				// The combo panel is hidden in every case, even after its list has been filled.
				HideAccountsCombo();
				AccountLinking_Out(value);
			}
			catch (Exception e)
			{
				Utils.ProcessException(e);
			}


		}

		/// <summary>
		/// Does not reload at once: it restarts the UpdateTotal countdown and asks for an account
		/// reload. While populating, the flag stays false, so programmatic refills do not trigger a
		/// reload.
		/// </summary>
		private void ButtonAccounts_SelectedUserChanged(object sender, EventArgs e)
		{
			_helperTimer = 0;
			reloadDataOnAccountInit = !populating;
		}

		/// <summary>
		/// Turns a comma-separated login string into SelectedAccounts. A bracketed entry is
		/// expanded into its group's members, each name is looked up in the local account store,
		/// and unknown names are skipped. Example: "A1,[Team],B2" gives A1, Team's members, then
		/// B2. In NoUIMode nothing changes.
		/// </summary>
		private void parseArrayOfAccounts(string value)
		{
			if (Utils.NoUIMode)
			{
				return;
			}

			string[] accounts = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

			if (SelectedAccounts != null)
				SelectedAccounts.Clear();


			for (int i = 0; i < accounts.Length; i++)
			{
				// The list is created only when there is at least one entry, so an empty string
				// leaves a null list null.
				if (SelectedAccounts == null)
					SelectedAccounts = new List<Account>();

				if (accounts[i].StartsWith("["))
				{
					// The brackets are trimmed before the group name is split into member names.
					string[] groupAccounts = CoreApplication.Connection.GetAccountGroups().SplitGroupName(accounts[i].TrimStart('[').TrimEnd(']'));

					for (int j = 0; j < groupAccounts.Length; j++)
					{
						Account acc = CoreApplication.Connection.GetAccountStore().GetLocalAccountByName(groupAccounts[j]);
						if (acc != null)
							SelectedAccounts.Add(acc);
					}
				}
				else
				{
					Account acc = CoreApplication.Connection.GetAccountStore().GetLocalAccountByName(accounts[i]);
					if (acc != null)
						SelectedAccounts.Add(acc);
				}
			}

		}

		/// <summary>
		/// Passes the chosen asset to the loader and refreshes the period selection so it uses that
		/// asset.
		/// </summary>
		private void CmbAccountsOnSelectedIndexChanged(object sender, EventArgs e)
		{
			AccountPerformanceLoader perfDataLoader = this.accountPerformPresenter as AccountPerformanceLoader;
			if (perfDataLoader != null)
				perfDataLoader.selectedAsset = (Utils.ComboItem)cmbAccounts.SelectedItem;

			this.periodPresetSelector?.RefreshSelection();
		}

		private void HideAccountsCombo()
		{
			panelAccounts.Visible = false;
		}

		/// <summary>
		/// Loads triggered by the period selector always use reload set to true.
		/// </summary>
		private void PeriodPresetSelectorOnReCalc(DateTime startTime, DateTime endTime, Hashtable par)
		{
			GetDataForHtml(startTime, endTime, par, true);
		}

		/// <summary>
		/// Does nothing while disconnected. When ReloadData reports that no load started, the
		/// loading indicator is left alone; otherwise it updates at once, and OnDataLoad later
		/// makes the matching update.
		/// </summary>
		private void GetDataForHtml(DateTime startTime, DateTime endTime, Hashtable par, bool reload)
		{
            if (!AppContext2.AppContext.CurrentUser().Connection.IsConnectedToHost())
			{
				return;
			}
			if (!this.accountPerformPresenter.ReloadData(startTime, endTime, par, reload))
				return;
			this.resizeController.VisibilityControllUpdateImmediate();
		}

		/// <summary>
		/// The loader may raise this on another thread, so the handler re-posts itself through the
		/// period selector's BeginInvoke. If the selector does not exist, nothing happens.
		/// </summary>
		private void OnDataLoad()
		{
			if (this.periodPresetSelector != null)
			{
				if (this.periodPresetSelector.InvokeRequired)
				{
					this.periodPresetSelector.BeginInvoke(new ActionCallback(this.OnDataLoad));
					return;
				}

				UpdateData(true);
				this.resizeController.PanelDisplayControllUpdateImmediate();
			}
		}

		/// <summary>
		/// Passes the presenter to the view; fullRefresh is forwarded unchanged.
		/// </summary>
		public virtual void UpdateData(bool fullRefresh=true)
		{
			if (this.accountPerfomanceControl != null)
				this.accountPerfomanceControl.fillData(this.accountPerformPresenter, fullRefresh);
		}

		/// <summary>
		/// Refills the user selector with developer accounts only, then reparses its logins into
		/// SelectedAccounts. populating blocks InitializeAccounts and deferred reloads during the
		/// refill. Exceptions are swallowed, and finally always clears the flag.
		/// </summary>
		public override void populate()
		{
			if (!this.CoreApplication.Connection.IsConnectedToHost())
			{
				return;
			}

			try
			{
				this.populating = true;
				base.populate();

				if (this.userSelCtrl != null)
				{
					List<object> allAccounts = Orders2.AccountQueries.GetLocalAccounts(this.CoreApplication.Connection, null);
					List<Account> devAccounts = new List<Account>();
					foreach (object account in allAccounts)
					{
						if (account is Account && ((Account)account).AccountType == AccountType.DEVELOPER)
						{
							devAccounts.Add((Account)account);
						}
					}

					// The initial selection is the first selected account's login, or the
					// all-accounts string when none is selected.
					this.userSelCtrl.PopulateUsers(SelectedAccounts == null || SelectedAccounts.Count == 0 ? Utils.ALL_ACCOUNTS_STR : SelectedAccounts[0].AccountLogin, new List<object>(devAccounts));
					string value = this.userSelCtrl.SelectedLogins;
					// The selector's final logins are parsed again so SelectedAccounts matches
					// what the selector shows.
					parseArrayOfAccounts(value);
					this.populating = false;
				}


                if (this.periodPresetSelector != null)
                    this.periodPresetSelector.RefreshSelection();
			}
			catch
			{
				;
			}
			finally
			{
				this.populating = false;
			}
		}

		/// <summary>
		/// Fixed identifier string for this panel type.
		/// </summary>
		public override string ToString()
		{
			return "NEW_TRADEPERFORMANCEPANEL";
		}

		public override string PanelHeader
		{
			get
			{
				return Localizer.TranslateString("panel.NewTradePerformance");
			}
		}

		/// <summary>
		/// Each child is null-checked, so this runs correctly whether or not that child has been
		/// created yet.
		/// </summary>
		public override void Localize()
		{
			base.Localize();
			if (this.accountPerfomanceControl != null)
			{
				this.accountPerfomanceControl.Localize();
			}

			if (userSelCtrl != null)
			{
				this.userSelCtrl.UpdateTooltip();
			}

			if (this.periodPresetSelector != null)
			{
				this.periodPresetSelector.RefreshLocalization();
			}

			if (this.exportDataButton != null)
			{
				this.exportDataButton.Tooltip =
					Localizer.TranslateString("panel.AccountPerformance.ExportData.Tooltip");
			}
			AppSettings.ToolTipHelper.ToolTipService().HtmlTextForToolTipHelpPanel(this.helperGraphic,
				   Localizer.TranslateString("panel.AccountPerformance.RefreshControl.descr"), false, false);
		}

		/// <summary>
		/// Calls base first, then releases the presenter, detaches the user-selector handler and
		/// disposes the loading indicator.
		/// </summary>
		public override void destroy()
		{
			base.destroy();

			if (this.accountPerformPresenter != null)
			{
				if (this.accountPerformPresenter is AccountPerformanceLoader)
					(this.accountPerformPresenter as AccountPerformanceLoader).OnAccountPerformLoadComplete -= new ActionCallback(this.OnDataLoad);

				this.accountPerformPresenter.Dispose();
			}
			// Repeats the unsubscribe and Dispose on the same presenter, so the presenter receives
			// Dispose twice.
			this.DestroyDataProvider();
			//---------------
			if (this.userSelCtrl != null)
			{
				this.userSelCtrl.UserChanged -= this.ButtonAccounts_SelectedUserChanged;
			}

			this.resizeController?.Dispose();
			this.resizeController = null;
		}
		/// <summary>
		/// Reapplies theme colours to the view, the main panel borders and the top-bar controls. It
		/// then refills the view and repaints the panel.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			if (this.accountPerfomanceControl != null)
				this.accountPerfomanceControl.ThemeChanged();

			if (this.advancedMainPanel != null)
			{
				this.advancedMainPanel.darkTheme(AppContext2.ThemeManager.Current2().ThemePalette.AccountPerformance_ContainerBackColor);
			}

			this.userSelCtrl?.ThemeChanged();
			this.periodPresetSelector?.ThemeChanged();

			if (this.advancedMainPanel != null)
			{
				this.advancedMainPanel.topBorderElement.SetBackColor(AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor);
				this.advancedMainPanel.topBorderElement.BorderColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor;
				this.advancedMainPanel.bottomBorderElement.SetBackColor(AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor);
				this.advancedMainPanel.bottomBorderElement.BorderColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor;
			}
			if (exportDataButton != null)
				exportDataButton.Image = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_export.png", false);

			if (accountPerformPresenter != null)
			{
				this.UpdateData(true);
			}
			Refresh();
		}
		/// <summary>
		/// Creates the user selector once and adds it to the button panel. On every call its
		/// visibility follows the account store's group-manage mode; without an application context
		/// it is hidden.
		/// </summary>
		public override void ReInitialize()
		{
			try
			{
				base.ReInitialize();
				if (this.CoreApplication != null)
				{
					if (userSelCtrl == null)
					{
						userSelCtrl = new UserSelector(this.CoreApplication.Connection);
						userSelCtrl.showAllUsers = false;
						userSelCtrl.Dock = DockStyle.Left;
						userSelCtrl.SendToBack();
						userSelCtrl.Width = 103;
						userSelCtrl.comboBoxUsers.Width = 98;

						userSelCtrl.comboBoxUsers.EnableAllAccountSearch = false;
						userSelCtrl.comboBoxUsers.EnableAccountSearch = false;

						// A change of user starts the deferred account reload through
						// ButtonAccounts_SelectedUserChanged.
						userSelCtrl.UserChanged += this.ButtonAccounts_SelectedUserChanged;
						userSelCtrl.UpdateTooltip();

						userSelCtrl.comboBoxUsers.Top = 0;

						this.advancedButtonPanel.Controls.Add(this.userSelCtrl);
						// Afterwards the list of linked controls holds only the selector's combo
						// box.
						this.allLinkedControls.Clear();
						this.allLinkedControls.Add(userSelCtrl.comboBoxUsers);
					}
					this.userSelCtrl.Visible = this.CoreApplication.Connection.GetAccountStore().InGroupManageMode();
				}
				else if (userSelCtrl != null)
				{
					this.userSelCtrl.Visible = false;
				}
			}
			catch (Exception e)
			{
				Utils.ProcessException(e);
			}

		}

        /// <summary>
        /// Call back for linking with the rest of the panels
        /// </summary>
        /// <param name="account"></param>
        public override void AccountLinking_In(string account, ApplicationPanel app = null)
        {
            if (this.userSelCtrl != null)
            {
			this.userSelCtrl.SelectedLogins = account;
		}
        }

		public override void UpdateSettings(bool showLots)
		{
			base.UpdateSettings(showLots);
			UpdateData(true);
		}

		/// <summary>
		/// Called repeatedly. _helperTimer counts calls since the last user change, and once the
		/// reload flag is set and the count reaches 3, InitializeAccounts runs once: a change
		/// resets the count to 0, and the third call after it reloads. Each call also refreshes the
		/// view's covers and selects the SharpeRatio display.
		/// </summary>
		public override void UpdateTotal()
		{
			base.UpdateTotal();
			_helperTimer++;
			if (reloadDataOnAccountInit && _helperTimer >= 3)
			{
				reloadDataOnAccountInit = false;
				InitializeAccounts();
			}

			if (this.accountPerfomanceControl != null)
			{
				this.accountPerfomanceControl.FillInformationCovers(this.accountPerformPresenter);
				this.accountPerfomanceControl.SelectDisplayData(AccountPerfomanceControl.AccountPerfomanceDataType.SharpeRatio);
			}
		}

		/// <summary>
		/// Saved settings are the period selector's properties plus a hidden entry holding the
		/// selected logins, which callBack reads back.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList kz = base.Properties;
				if (this.periodPresetSelector != null)
				{
					kz.AddRange(this.periodPresetSelector.BuildPropertyList());
				}

				if (this.userSelCtrl != null)
				{
					kz.Add(new DynProperty("userSelector.SelectedUser", this.userSelCtrl.SelectedLogins, 3,
						"property.hidden"));
				}

				return kz;
			}

			set
			{
				base.Properties = value;
			}

		}
		/// <summary>
		/// Restores the period index, converted to int, into the period selector. It then re-parses
		/// the saved logins into SelectedAccounts and finally calls base.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			DynProperty n = DynProperty.FindProperty(properties, "NewTradeSelector.periodSelIndex");

			if (n != null)
			{
				ArrayList props = new ArrayList();
				props.Add(new DynProperty(n.Name, Convert.ToInt32(n.Value), 0,
						"property.hidden"));

				this.periodPresetSelector.ApplyProperties(props);
			}

			n = DynProperty.FindProperty(properties, "userSelector.SelectedUser");
			if (n != null && n.Value != null)
			{
				this.parseArrayOfAccounts(n.Value.ToString());
			}
			base.callBack(properties);
		}

		/// <summary>
		/// The timer handler is detached on every call, whatever the value of disposing, before
		/// components and base are disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			NetTrader.MainForm.Instance.GuiTimerTick1Elapsed -= new ActionCallback(this.HelperDataCollector);

			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the main and button panels. The Fill panel is added first so the later-added Top
		/// panel docks first and the Fill panel takes the remaining space; the button panel starts
		/// hidden.
		/// </summary>
		private void InitializeComponents()
		{
			this.advancedButtonPanel = new AppSettings.AdvancedPanel();
			this.advancedMainPanel = new AppSettings.ScrollablePanel();

			this.Controls.Add(advancedMainPanel);
			this.Controls.Add(advancedButtonPanel);

			// 
			// advancedButtonPanel
			// 

			this.advancedButtonPanel.Dock = DockStyle.Top;
			this.advancedButtonPanel.Location = new System.Drawing.Point(0, 0);
			this.advancedButtonPanel.AutoSize = false;
			this.advancedButtonPanel.Size = new System.Drawing.Size(527, 26);
			this.advancedButtonPanel.Visible = false;
			this.advancedButtonPanel.Padding = new Padding(0, 0, 0, 0);

			// 
			// advancedMainPanel
			// 
			this.advancedMainPanel.AutoScroll = true;
			this.advancedMainPanel.Dock = DockStyle.Fill;
			this.advancedMainPanel.Padding = new Padding(0);
			this.advancedMainPanel.Location = new System.Drawing.Point(5, 50);
			this.advancedMainPanel.Name = "mainPanel";
			this.advancedMainPanel.Size = new System.Drawing.Size(527, 278);
			this.advancedMainPanel.TabIndex = 2;
			// The components container created here is disposed in Dispose.
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "NewAccountPerfomance";
		}
	}
}
