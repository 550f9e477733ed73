/*
 * Shows the application's messages as rows in a log grid and controls which of them are kept.
 * Messages come from the static MessagesRepository.ContentCreated event into onMessageArrived, go
 * through messageQueue, and reach processMessage. processMessage drops messages by code, applies
 * the include or exclude list in filterMessageIds, adds a row, and can count input messages per
 * code. Symbol, account and route choices become a single row filter on the grid. The filter text,
 * the exclude flag and the logging state are saved through Properties and restored in callBack.
 * Imports from JSON or log files replace the grid rows directly.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

using AccountLookup;
using Bindings2;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Resources;
using Screens;
using TableAlerts;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.Util.FullLogs;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using ConditionOperator = OrderTypes.ComparisonOperator;
using ConditionGroup = OrderTypes.ConditionGroup;
using RawMessage = App.Content2.MessageRecord;
using MessagesRepository = App.Content2.ContentRegistry;
using MessageEventCache = App.Content2.CollectionSwitch;
using JsonLogRecord = App.Content2.JsonMessage;

namespace App.Panels
{
	[ScreenName("FullLogsPanel")]
	public partial class FullLogsPanel : ApplicationPanelBase
	{
		/// <summary>
		/// Records reach the panel through its queue, which adds them as rows on its own thread.
		/// </summary>
		public FullLogsPanel()
		{
			// Holds message IDs that came with code 432 while uncompressed messages are hidden. It
			// is written on the queue thread and replaced on the UI thread when the checkbox
			// changes.
			this.uncompressedMessageIds = new ConcurrentDictionary<string, bool>();
			// Process is attached here, but nothing is pushed until logToggleButton_Click
			// subscribes to the repository event.
			this.messageQueue = new Utilities.EventQueue<RawMessage>("FullLogsPanel", true);
			this.messageQueue.Process += this.processMessage;
			this.jbInit();
		}

		/// <summary>
		/// The toggle button's Style also records the logging state: Standard means stopped and
		/// CancelButton means running. Reading it here keeps the text in line with that state after
		/// each relocalization.
		/// </summary>
		public override void Localize()
		{
			base.Localize();

			this.messageIdLabel.Text = "Filter by message ID:";
			this.clearLogsButton.Text = "Clear logs";
			if (this.logToggleButton.Style == AdvancedButtonStyle.Standard)
				this.logToggleButton.Text = "Start logging";
			else
				this.logToggleButton.Text = "Stop logging";
		}
		/// <summary>
		/// The lookup and the grid are assigned in jbInit, so the null checks cover a call made
		/// before they exist.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			this.messageFilterTextBox.ThemeChanged();
			if (this.symbolFilterBox != null)
				this.symbolFilterBox.LoadThemeResources();
			if (this.logGrid != null)
				this.logGrid.ThemeChanged();
			// The plus icons are fetched again from the current theme each time the theme changes.
			this.addFilterButton.ApplyImages(
				AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_plus_default.png", false),
				AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_plus_hover.png", false),
				AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_plus_default.png", false),
				AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_plus_hover.png", false),
				AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_plus_default.png", false),
				null,
				false);
		}

		public override string PanelHeader
		{
			get { return global::Charting.Localization2.Translate("ribbon.tools.full_logs"); }
		}
		public override string ToString()
		{
			return "NAME_FULL_LOGS_PANEL";
		}
		/// <summary>
		/// Detaches the handler from the static repository event before disposing the queue.
		/// Without this, the static event would keep a reference to the panel and keep pushing into
		/// its queue.
		/// </summary>
		public override void destroy()
		{
			base.destroy();
			unsubscribe(this.onMessageArrived);
			this.messageQueue.Process -= this.processMessage;
			this.messageQueue.Dispose();
		}

		public override void UpdateTotal()
		{
			base.UpdateTotal();
		}

		/// <summary>
		/// Any exception from the base recalculation is swallowed here and never reaches the
		/// caller.
		/// </summary>
		public override void RecalculateTotal()
		{
			try
			{
				base.RecalculateTotal();
			}
			catch
			{
			}
		}

		public override void ReInitialize()
		{
			base.ReInitialize();
		}

		/// <summary>
		/// Builds the menu entries, the grid and a two-row toolbar, then applies theme, texts and
		/// row coloring. The theme and texts are applied last so that every control they touch
		/// already exists.
		/// </summary>
		public override void jbInit()
		{
			//if ui widget is not present
			if (!Localizer.IsHidden("FullLogs.ViewSelectedMessages"))
			{
				//add full logs message view
				var tsItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("FullLogs.ViewSelectedMessages"));
				// Each of the three menu entries is added only when Localizer.IsHidden returns
				// false for its key.
				tsItem.Click += (obj, e) => viewSelectedMessages(obj, e);
				this.menuToolStrip.Items.Add(tsItem);
			}

			//if ui widget is not present
			if (!Localizer.IsHidden("FullLogs.ImportFromJson"))
			{
				//add json import widget
				var tsItemImportFromJSON = new ToolStripMenuItem(global::Charting.Localization2.Translate("FullLogs.ImportFromJson"));
				tsItemImportFromJSON.Click += (obj, e) => importFromJson();
				this.menuToolStrip.Items.Add(tsItemImportFromJSON);
			}

			//if ui widget is not present
			if (!Localizer.IsHidden("FullLogs.ImportFromServer"))
			{
				//add import from server UI widget
				var tsItemImportFromJSON = new ToolStripMenuItem(global::Charting.Localization2.Translate("FullLogs.ImportFromServer"));
				// The handler discards the Task that importFromServer returns. The file dialog
				// still runs synchronously before its first await.
				tsItemImportFromJSON.Click += (obj, e) => importFromServer();
				this.menuToolStrip.Items.Add(tsItemImportFromJSON);
			}

			this.BuildPopupMenu(false);

			//init main message grid for full logs records
			this.logGrid = new QuickTable();
			// Binds the grid to the FullLogRow row type, using an instance that carries no
			// message.
			this.logGrid.BindTable(new FullLogRow(null), this);
			this.logGrid.Dock = DockStyle.Fill;
			this.logGrid.BringToFront();
			this.logGrid.MaxRowCount = 50000;
			this.logGrid.Mode = QuickTableMode.Log;
			this.logGrid.IsGridSort = true;
			this.logGrid.ShowSizeFilter = true;
			this.logGrid.MenuToolStrip = this.menuToolStrip;
			this.logGrid.ShowReorderColumnMenu = true;
			// A double-click opens the same viewer as the menu entry, with the currently selected
			// rows.
			this.logGrid.DoubleClick += (object obj, EventArgs e) => viewSelectedMessages(obj, e);
			Controls.Add(this.logGrid);

			toolbarPanel.Dock = DockStyle.Top;
			toolbarPanel.Height = 55;
			// leftPos is the x position on the first toolbar row. Each control advances it by its
			// width plus a gap. For example, the toggle (98) puts the combo at 102, the combo
			// (200) puts the add button at 306, and so on: label 331, textbox 475, clear 679, info
			// 781, symbol box 805, route combo 980, account lookup 1155.
			var leftPos = 0;
			//logging start / stop button
			this.logToggleButton.Location = new Point(leftPos, 0);
			this.logToggleButton.Size = new Size(98, 21);
			this.logToggleButton.ImageAlign = ContentAlignment.MiddleCenter;
			// Setting Standard here puts the panel in the stopped state that Localize and
			// logToggleButton_Click check.
			this.logToggleButton.Style = AdvancedButtonStyle.Standard;
			this.logToggleButton.Click += (sender, e) => logToggleButton_Click(sender, e);
			toolbarPanel.Controls.Add(this.logToggleButton);
			leftPos += this.logToggleButton.Width + 4;

			//message select with autocomplete
			this.messageIdCombo.Location = new Point(leftPos, 0);
			this.messageIdCombo.Size = new Size(200, 21);
			this.messageIdCombo.DropDownStyle = ComboBoxStyle.DropDown;
			// The items come from populate, each as "name (id)" with the numeric id as its value.
			this.messageIdCombo.AutoComplete = true;
			this.messageIdCombo.MaxDisplayedItems = 22;
			toolbarPanel.Controls.Add(this.messageIdCombo);
			leftPos += this.messageIdCombo.Width + 4;

			//add message button
			this.addFilterButton.Location = new Point(leftPos, 0);
			this.addFilterButton.Size = new Size(21, 21);
			this.addFilterButton.ImageAlign = ContentAlignment.MiddleCenter;
			this.addFilterButton.Click += (sender, e) => addFilterButton_Click(sender, e);
			toolbarPanel.Controls.Add(this.addFilterButton);
			leftPos += this.addFilterButton.Width + 4;

			//filter label message
			this.messageIdLabel.Location = new Point(leftPos, 0);
			this.messageIdLabel.Size = new Size(140, 21);
			toolbarPanel.Controls.Add(this.messageIdLabel);
			leftPos += this.messageIdLabel.Width + 4;

			//message filter textbox
			this.messageFilterTextBox.Location = new Point(leftPos, 0);
			this.messageFilterTextBox.Size = new Size(200, 21);
			this.messageFilterTextBox.Text = "";
			toolbarPanel.Controls.Add(this.messageFilterTextBox);
			leftPos += this.messageFilterTextBox.Width + 4;

			//clear logs button
			this.clearLogsButton.Location = new Point(leftPos, 0);
			this.clearLogsButton.Size = new Size(98, 21);
			this.clearLogsButton.ImageAlign = ContentAlignment.MiddleCenter;
			this.clearLogsButton.Style = AdvancedButtonStyle.CancelButton;
			this.clearLogsButton.Click += (sender, e) => clearLogsButton_Click(sender, e);
			toolbarPanel.Controls.Add(this.clearLogsButton);
			leftPos += this.clearLogsButton.Width + 4;

			//info button
			var info = new AdvancedButton();
			info.Location = new Point(leftPos, 1);
			info.Size = new Size(24, 23);
			info.ThemeImage = AppContext2.Instance.ThemeColors.GetBitmap("f_statusbar.talnonor_info.png", false);
			info.Click += infoButton_Click;
			toolbarPanel.Controls.Add(info);

			// No gap is added, so the symbol lookup sits directly after the info button.
			leftPos += info.Width;

			//symbol filter checkbox
			this.symbolFilterBox = new AdvancedSymbolLookup(null, TradeHistory.SubscriptionFlags.SymbolAll, null);
			this.symbolFilterBox.Location = new Point(leftPos, 0);
			this.symbolFilterBox.Size = new Size(150, 21);
			this.symbolFilterBox.SymbolChanged += this.symbolFilterBox_SymbolChanged;
			this.symbolFilterBox.TabStop = false;
			toolbarPanel.Controls.Add(this.symbolFilterBox);
			this.selectedSymbol = this.symbolFilterBox;
			leftPos += this.symbolFilterBox.Width + 1;
			this.useSymbolFilterCheck = new AdvancedCheckBox();
			this.useSymbolFilterCheck.Size = new Size(18, 18);
			this.useSymbolFilterCheck.Location = new Point(leftPos, 4);
			// All three checkboxes use symbolFilterChanged, which rebuilds the whole combined
			// filter each time rather than toggling just one part.
			this.useSymbolFilterCheck.CheckedChanged += this.symbolFilterChanged;
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.useSymbolFilterCheck, global::Charting.Localization2.Translate("FullLogs.UseSymbolFilter.Tooltip"), false, false);
			toolbarPanel.Controls.Add(this.useSymbolFilterCheck);
			leftPos += this.useSymbolFilterCheck.Width + 6;

			//route filter checkbox
			this.routeComboBox = new AdvancedComboBox();
			this.routeComboBox.Location = new Point(leftPos, 0);
			this.routeComboBox.Size = new Size(150, 21);
			this.routeComboBox.SelectedIndexChanged += this.routeFilterChanged;
			this.routeComboBox.TabStop = false;
			toolbarPanel.Controls.Add(this.routeComboBox);
			leftPos += this.routeComboBox.Width + 1;
			this.useRouteFilterCheck = new AdvancedCheckBox();
			this.useRouteFilterCheck.Size = new Size(18, 18);
			this.useRouteFilterCheck.Location = new Point(leftPos, 4);
			this.useRouteFilterCheck.CheckedChanged += this.symbolFilterChanged;
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.useRouteFilterCheck, global::Charting.Localization2.Translate("FullLogs.UseRouteFilter.Tooltip"), false, false);
			toolbarPanel.Controls.Add(this.useRouteFilterCheck);
			leftPos += this.useRouteFilterCheck.Width + 6;

			//account filter checkbox
			this.accountComboBox = new AccountLookup2();
			this.accountComboBox.Location = new Point(leftPos, 0);
			this.accountComboBox.Size = new Size(150, 21);
			// Selection changes made while PopulateAccounts runs are ignored through
			// populatingAccounts.
			this.accountComboBox.SelectedItemsChanged += this.accountFilterChanged;
			this.accountComboBox.TabStop = false;
			this.accountComboBox.ForceShow = true;

			toolbarPanel.Controls.Add(this.accountComboBox);
			leftPos += this.accountComboBox.Width + 1;
			this.useUserFilterCheck = new AdvancedCheckBox();
			this.useUserFilterCheck.Size = new Size(18, 18);
			this.useUserFilterCheck.Location = new Point(leftPos, 4);
			this.useUserFilterCheck.CheckedChanged += this.symbolFilterChanged;
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.useUserFilterCheck, global::Charting.Localization2.Translate("FullLogs.UseUserFilter.Tooltip"), false, false);
			toolbarPanel.Controls.Add(this.useUserFilterCheck);

			//gap reset
			leftPos = 0;

			int topPos = 30;
			//checkbox use filter as exclude message types
			this.useFilterAsExcludeCheck = new AdvancedCheckBox();
			this.useFilterAsExcludeCheck.Location = new Point(leftPos, topPos);
			this.useFilterAsExcludeCheck.Size = new Size(150, 21);
			this.useFilterAsExcludeCheck.Text = "Use filter as Exclude";
			this.useFilterAsExcludeCheck.TabStop = false;
			this.useFilterAsExcludeCheck.Checked = false;
			this.useFilterAsExcludeCheck.CheckedChanged += this.useFilterAsExcludeChanged;
			toolbarPanel.Controls.Add(this.useFilterAsExcludeCheck);
			leftPos += this.useFilterAsExcludeCheck.Width + 4;

			//show uncompressed messages
			this.showUncompressedCheck = new AdvancedCheckBox();
			this.showUncompressedCheck.Location = new Point(leftPos, topPos);
			this.showUncompressedCheck.Size = new Size(200, 21);
			this.showUncompressedCheck.Text = "Show uncompressed messages";
			this.showUncompressedCheck.TabStop = false;
			// Checked is assigned before CheckedChanged is wired, so onShowUncompressedChanged
			// does not run here and showUncompressed keeps its initial value.
			this.showUncompressedCheck.Checked = true;
			this.showUncompressedCheck.CheckedChanged += this.onShowUncompressedChanged;
			toolbarPanel.Controls.Add(this.showUncompressedCheck);
			leftPos += this.showUncompressedCheck.Width + 4;

			//use statistics
			this.useStatisticsCheck = new AdvancedCheckBox();
			this.useStatisticsCheck.Location = new Point(leftPos, topPos);
			this.useStatisticsCheck.Size = new Size(100, 21);
			this.useStatisticsCheck.Text = "Use statistics";
			this.useStatisticsCheck.TabStop = false;
			this.useStatisticsCheck.Checked = false;
			this.useStatisticsCheck.CheckedChanged += this.statisticsCheckBoxChanded;
			toolbarPanel.Controls.Add(this.useStatisticsCheck);
			leftPos += this.useStatisticsCheck.Width + 4;

			//show statistics
			this.viewStatisticsButton = new AdvancedButton();
			this.viewStatisticsButton.Location = new Point(leftPos, topPos);
			this.viewStatisticsButton.Size = new Size(98, 21);
			this.viewStatisticsButton.Text = "View statistics";
			this.viewStatisticsButton.Click += this.statisticsButton_Click;
			toolbarPanel.Controls.Add(this.viewStatisticsButton);
			leftPos += this.viewStatisticsButton.Width + 4;

			Controls.Add(toolbarPanel);

			this.ThemeChanged();
			this.Localize();

			//add color rule for drirection modifiers
			this.addDirectionColoring();
		}

		/// <summary>
		/// Turning the option off starts tracking with an empty set, so only 432 codes seen from
		/// then on mark IDs to hide. Turning it on leaves the set in place, but processMessage then
		/// stops consulting it.
		/// </summary>
		private void onShowUncompressedChanged(object sender, EventArgs e)
		{
			this.showUncompressed = this.showUncompressedCheck.Checked;
			if (!this.showUncompressed)
			{
				this.uncompressedMessageIds = new ConcurrentDictionary<string, bool>();
			}
		}
		/// <summary>
		/// Copies the statistics into a new dictionary keyed by the numeric code, with count as
		/// SecondaryCount and total size as TertiaryCount. For example, two input messages with
		/// code 5 and lengths 100 and 50 give key 5 with values 2 and 150. Nothing opens while
		/// statistics are off.
		/// </summary>
		private void statisticsButton_Click(object sender, EventArgs e)
		{
			if (this.statisticsEnabled)
				App.ConnectionSetup.FullLogsStatisticsScreen.ShowScreen(new ConcurrentDictionary<int, AccountPerformance.ValueTriplet>(this.statisticsByMessageId.Values.Select(s => new KeyValuePair<int, AccountPerformance.ValueTriplet>((int)s.MessageId, new AccountPerformance.ValueTriplet { SecondaryCount = s.MessagesCount, TertiaryCount = (int)s.totalMessageSize }))));
		}
		/// <summary>
		/// Each enable starts from an empty dictionary. Disabling keeps the old one, but
		/// processMessage stops adding to it.
		/// </summary>
		private void statisticsCheckBoxChanded(object sender, EventArgs e)
		{
			this.statisticsEnabled = this.useStatisticsCheck.Checked;
			if (this.statisticsEnabled)
				this.statisticsByMessageId = new ConcurrentDictionary<FulLogMessagesType, MessageStatistics>();
		}


		private void useFilterAsExcludeChanged(object sender, EventArgs e)
		{
			this.useFilterAsExclude = this.useFilterAsExcludeCheck.Checked;
		}

		/// <summary>
		/// The combo value is the RouteId stored by populate. The filter is always reapplied, but
		/// the route details pop up only when the route filter checkbox is not ticked.
		/// </summary>
		private void routeFilterChanged(object sender, EventArgs e)
		{
			var route = global::Charting.UserSession.Current.GetRoutes().FindRouteById((int)(this.routeComboBox.SelectedItem as ComboItem).value);
			this.symbolFilterChanged(null, null);
			if (this.useRouteFilterCheck.Checked == true)
				return;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Route Name: " + route.Name);
			sb.AppendLine(string.Format("Route Id: {0}", route.RouteId));
			if (route.QuoteRouteId.HasValue)
				sb.AppendLine(string.Format("Quote Route Id: {0}", route.QuoteRouteId.Value));

			InfoMessage.Show(sb.ToString());
		}
		/// <summary>
		/// Mirrors the route handler: always refilter, and show account details only when the user
		/// filter is not ticked.
		/// </summary>
		private void accountFilterChanged(List<Account> accounts)
		{
			if (this.populatingAccounts == true)
				return;

			this.symbolFilterChanged(null, null);
			if (this.useUserFilterCheck.Checked == true)
				return;

			this.showAccountInfoMessage();
		}
		/// <summary>
		/// Reads only SelectedItem, even though the lookup also reports a list of selected
		/// accounts.
		/// </summary>
		private void showAccountInfoMessage()
		{
			var acc = this.accountComboBox.SelectedItem as Account;
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Account name: " + acc.AccountLogin);
			sb.AppendLine("Account Id: " + acc.AccountId);
			sb.AppendLine("User Id: " + acc.UserID);
			sb.AppendLine("User name: " + acc.UserLogin);
			sb.AppendLine(string.Format("User group id: {0}", acc.User.GroupId));
			InfoMessage.Show(sb.ToString());
		}
		/// <summary>
		/// Attached by PopulateAccounts only when the lookup holds exactly one account, so clicking
		/// still shows its details.
		/// </summary>
		private void accountComboBox_MouseDown(object sender, EventArgs e)
		{
			//show account name
			this.showAccountInfoMessage();
		}
		private void symbolFilterBox_SymbolChanged(object sender)
		{
			this.symbolFilterChanged(null, null);
		}
		/// <summary>
		/// Does nothing until an instrument is chosen.
		/// </summary>
		private void infoButton_Click(object sender, EventArgs e)
		{
			if (this.symbolFilterBox.SelectedInstrument == null)
				return;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Symbol name: " + this.symbolFilterBox.SelectedInstrument.DisplayName);
			sb.AppendLine("Tradable Id: " + this.symbolFilterBox.SelectedInstrument.TradableId);
			sb.AppendLine("Instrument Id: " + this.symbolFilterBox.SelectedInstrument.InstrumentId);
			InfoMessage.Show(sb.ToString());
		}
		/// <summary>
		/// Builds one condition group from the ticked filters and replaces all condition groups of
		/// the grid's existing RowFilter. Each filter is a Present condition on column 2 with a
		/// "tag=value" text. For example, symbol ticked with tradable 1234 plus route ticked with
		/// route 7 gives "655=1234" and "85=7". With nothing ticked, the group is empty but the
		/// filter is still enabled.
		/// </summary>
		private void symbolFilterChanged(object sender, EventArgs e)
		{
			TableAlert currentFilterSet = null;
			currentFilterSet = this.logGrid.RowFilter;
			ArrayList contarr = new ArrayList();
			if (this.useSymbolFilterCheck.Checked)
				contarr.Add(new ColumnCondition(2, ConditionOperator.Present, "655" + "=" + this.symbolFilterBox.SelectedInstrument.TradableId));
			if (this.useUserFilterCheck.Checked)
				contarr.Add(new ColumnCondition(2, ConditionOperator.Present, "90" + "=" + (this.accountComboBox.SelectedItem as Account).UserID));
			if (this.useRouteFilterCheck.Checked)
			{
				var selectedroute = global::Charting.UserSession.Current.GetRoutes().FindRouteById((int)(this.routeComboBox.SelectedItem as ComboItem).value);
				contarr.Add(new ColumnCondition(2, ConditionOperator.Present, "85" + "=" + selectedroute.RouteId));
			}
			currentFilterSet.ConditionGroups.Clear();
			var filterCollection = new ConditionGroup();
			for (int i = 0; i < contarr.Count; i++)
				filterCollection.Conditions.Add((ColumnCondition)contarr[i]);
			currentFilterSet.ConditionGroups.Add(filterCollection);
			currentFilterSet.Enabled = true;
			this.logGrid.RefreshAlerts();
		}

		/// <summary>
		/// Adds a grid alert that paints column 2 light yellow (255, 255, 170) when column 5 equals
		/// the Output direction text. Any failure is logged and the grid stays uncolored.
		/// </summary>
		private void addDirectionColoring()
		{
			try
			{
				var fo = new TableAlert();
				fo.Name = "Color by direction";
				fo.ConditionGroups.Add(new ConditionGroup());
				fo.ConditionGroups[0].Conditions.Add(new ColumnCondition(5, ConditionOperator.Equal, FulLogMessageDirection.Output.ToString()));
				var comp = new ColoringAlert(fo);
				comp.BackColor = Color.FromArgb(255, 255, 170);
				comp.ColumnIndexes.Add(2);
				fo.AddAction(comp);
				fo.Enabled = true;
				this.logGrid.AlertSettings.Alerts.Add(fo);
				this.logGrid.CollectUpdateColumns();

			}
			catch (Exception e1)
			{
				Utils.LogException(e1);
			}

		}

		/// <summary>
		/// Passes the Message of each selected row, in selection order, to the viewer. A null grid
		/// or selection does nothing.
		/// </summary>
		private void viewSelectedMessages(object sender, EventArgs e)
		{
			ArrayList items = this.logGrid?.SelectedRows;
			if (items == null)
				return;

			var logMessages = items.Cast<FullLogRow>().Select(fli => fli.Message).ToList();
			FullLogsView2.Show(logMessages);

		}

		/// <summary>
		/// The entry is absent when its key is hidden. Otherwise it is enabled only when at least
		/// one row is selected.
		/// </summary>
		public override void preparePopup()
		{
			base.preparePopup();

			ToolStripMenuItem abaItem = GetMenuCommandById("FullLogs.ViewSelectedMessages");
			if (abaItem != null)
				abaItem.Enabled = this.logGrid.SelectedRows != null && this.logGrid.SelectedRows.Count > 0;
		}

		/// <summary>
		/// Normalizes the textbox first, then appends the combo's id only when the combo text still
		/// equals the selected item's text. After normalizing, the text is empty or ends with ", ",
		/// so no extra separator is added. For example, "5, " plus a selected id 7 gives "5, 7, ",
		/// and choosing 5 again changes nothing.
		/// </summary>
		private void addFilterButton_Click(object sender, EventArgs e)
		{
			this.parseFilterMessageFilter();

			var comboItem = this.messageIdCombo?.SelectedItem as ComboItem;
			if (comboItem == null)
				return;

			if (comboItem.Text == this.messageIdCombo.Text)
			{
				// A value that is not an int gives null and is skipped.
				var currenVal = comboItem.value as int?;

				if (currenVal != null && !filterMessageIds.Contains((FulLogMessagesType)currenVal))
				{
					//add custom text to filter and list of ids used
					this.messageFilterTextBox.Text += (!this.messageFilterTextBox.Text.Trim().EndsWith(",") && !string.IsNullOrEmpty(this.messageFilterTextBox.Text.Trim()) ? ", " : "") + (comboItem.value != null ? comboItem.value.ToString() : "") + ", ";


					this.filterMessageIds.Add((FulLogMessagesType)(int)((ComboItem)this.messageIdCombo.SelectedItem).value);
				}

			}
		}


		/// <summary>
		/// Splits on comma, dot and semicolon, then parses each piece with Enum.TryParse, which
		/// accepts member names or any numeric string. Only positive values are kept, duplicates
		/// are removed, and the text is rewritten as ids each followed by ", ". For example, "12;
		/// 12 , abc, -3" becomes "12, ".
		/// </summary>
		private void parseFilterMessageFilter()
		{
			var strArr = this.messageFilterTextBox.Text.Split(new[] { ',', '.', ';' }, StringSplitOptions.RemoveEmptyEntries);
			// The list is rebuilt from the text alone, so an id removed from the textbox is
			// dropped even if it was added with the button.
			filterMessageIds.Clear();

			foreach (var item in strArr)
			{
				//try to parse with Enum
				var filterValTrimmed = item.Trim();
				// The -1 is only a placeholder; TryParse overwrites it.
				FulLogMessagesType fullLogMessagesType = unchecked((FulLogMessagesType)(-1));
				if (!string.IsNullOrEmpty(filterValTrimmed) && Enum.TryParse<FulLogMessagesType>(filterValTrimmed, out fullLogMessagesType) && fullLogMessagesType > 0)
				{
					//add it to list of possible values
					if (!filterMessageIds.Contains(fullLogMessagesType))
						filterMessageIds.Add(fullLogMessagesType);
				}

			}



			this.messageFilterTextBox.Text = "";
			foreach (var item in filterMessageIds)
			{
				var intVal = (int)item;
				//add custom text to filter and list of ids used
				this.messageFilterTextBox.Text += intVal + ", ";
			}
		}

		/// <summary>
		/// Starting parses the filter text into filterMessageIds and disables the filter inputs, so
		/// the list processMessage reads stays fixed while logging runs. Stopping unsubscribes and
		/// re-enables them.
		/// </summary>
		private void logToggleButton_Click(object sender, EventArgs e)
		{
			if (this.logToggleButton.Style == AdvancedButtonStyle.Standard)
			{
				this.parseFilterMessageFilter();

				//start logging and change text to stop
				this.logToggleButton.Style = AdvancedButtonStyle.CancelButton;
				this.logToggleButton.Text = "Stop logging";

				this.addFilterButton.Enabled = this.messageFilterTextBox.Enabled = this.messageIdCombo.Enabled = false;
				// The first start of logging, from the button or a restored "logging on" state,
				// replays the messages kept since the program's start through the normal filter
				// path and then switches the keeping off. Any replay failure is ignored so that
				// logging still starts.
				try
				{
					if (MessageEventCache.IsCollecting)
					{
						foreach (RawMessage item in MessageEventCache.collectedItems)
						{
							this.processMessage(item);
						}
						MessageEventCache.IsCollecting = false;
					}
				}
				catch { }
				// Subscribes only after the replay of kept messages has finished.
				subscribe(this.onMessageArrived);

				this.loggingEnabled = true;
			}
			else
			{
				//stop logging and change to start button text
				this.logToggleButton.Style = AdvancedButtonStyle.Standard;
				this.logToggleButton.Text = "Start logging";

				this.addFilterButton.Enabled = this.messageFilterTextBox.Enabled = this.messageIdCombo.Enabled = true;


				unsubscribe(this.onMessageArrived);

				this.loggingEnabled = false;
			}
		}

		/// <summary>
		/// Clears all rows and starts a new empty statistics dictionary, even while statistics are
		/// off.
		/// </summary>
		private void clearLogsButton_Click(object sender, EventArgs e)
		{
			this.logGrid.ResetRows();
			this.statisticsByMessageId = new ConcurrentDictionary<FulLogMessagesType, MessageStatistics>();
		}
		/// <summary>
		/// Fills the message combo with "name (id)" items sorted by text, then fills the accounts,
		/// the symbol lookup and the route combo, whose items carry RouteId values. Finally it
		/// syncs the exclude checkbox with the field that callBack may have restored.
		/// </summary>
		public override void populate()
		{
			base.populate();

			this.messageNames = this.getMessagesDictionary();

			List<ComboItem> list = new List<ComboItem>();

			foreach (var item in this.messageNames)
			{
				list.Add(new ComboItem(item.Value + " (" + item.Key + ")", item.Key));
			}
			this.messageIdCombo.Items.Clear();
			this.messageIdCombo.Items.AddRange(list.OrderBy(x => x.Text).ToArray());
			this.PopulateAccounts();
			this.resetSymbolLookup();
			foreach (var item in global::Charting.UserSession.Current.GetRoutes().RouteNames)
			{
				this.routeComboBox.Items.Add(new ComboItem(item, global::Charting.UserSession.Current.GetRoutes().FindRouteByName(item).RouteId));
			}
			this.useFilterAsExcludeCheck.Checked = this.useFilterAsExclude;
		}

		private void resetSymbolLookup()
		{
			this.symbolFilterBox?.ResetLookup(null, false);
		}
		/// <summary>
		/// populatingAccounts suppresses accountFilterChanged while items are added. The selection
		/// falls back to the default account when none is selected.
		/// </summary>
		public void PopulateAccounts()
		{
			this.populatingAccounts = true;
			var val = global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(true, true, false);
			var vale = Account.GetFirstAccount(this.accountComboBox.SelectedItems);
			if (vale == null)
				vale = Account.GetDefaultAccout();
			this.accountComboBox.AddItems(val, true, vale, true);
			if (this.accountComboBox.Items.Count == 1)
				this.accountComboBox.MouseDown += this.accountComboBox_MouseDown;
			this.populatingAccounts = false;
		}
		private static void subscribe(Action<RawMessage> action)
		{
			MessagesRepository.ContentCreated += action;
		}

		private static void unsubscribe(Action<RawMessage> action)
		{
			MessagesRepository.ContentCreated -= action;
		}

		/// <summary>
		/// Runs on whichever thread raises ContentCreated, and only enqueues the message.
		/// </summary>
		private void onMessageArrived(RawMessage msg)
		{
			this.messageQueue.Push(msg);
		}

		/// <summary>
		/// While uncompressed messages are hidden, code 432 marks its ID and code -1 unmarks it.
		/// Any other code with a marked ID is dropped. Code -1 is never shown. For example, with
		/// filter [5] and exclude off, code 5 is shown and 7 dropped; with exclude on, the reverse.
		/// ClockSyncRequestTime always passes the list check.
		/// </summary>
		private void processMessage(RawMessage msg)
		{
			try
			{
				var messageId = (FulLogMessagesType)msg.Code;

				if (!showUncompressed)
				{
					if ((int)messageId == 432)
						uncompressedMessageIds[msg.ID] = true;
					else if ((int)messageId == -1)
					{
						var val = false;
						uncompressedMessageIds.TryRemove(msg.ID, out val);
					}

					if ((int)messageId != 432 && uncompressedMessageIds.ContainsKey(msg.ID))
						return;
				}

				if ((int)messageId == -1)
					return;

				//add message to view
				if (filterMessageIds.Count == 0 ||
					(
						useFilterAsExclude ?
						!filterMessageIds.Contains(messageId)
						:
						filterMessageIds.Contains(messageId)
					)
					|| messageId == FulLogMessagesType.ClockSyncRequestTime
					)
				{
					// The receive time is stamped when the queue processes the message, not when
					// it was raised.
					msg.MessageReceiveTimeString = Utils.GetCurrentTimeStr();
					this.logGrid.GetOrCreateRow(new FullLogRow(msg));

					// Only input messages that passed the filters are counted.
					if (this.statisticsEnabled && msg.Side == FulLogMessageDirection.Input)
					{
						MessageStatistics entry = null;
						this.statisticsByMessageId.TryGetValue(messageId, out entry);
						if (entry == null)
						{
							entry = new MessageStatistics();
							entry.MessagesCount = 1;
							entry.totalMessageSize = msg.Length;
							entry.MessageId = messageId;
							this.statisticsByMessageId[messageId] = entry;
						}
						else
						{
							entry.MessagesCount++;
							entry.totalMessageSize += msg.Length;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A failing message is logged and skipped, and the queue carries on with the next
				// one.
				Utils.LogException(ex);
			}
		}
		private Dictionary<int, string> getMessagesDictionary()
		{
			return VendorServices.GetMessagesDictionary("SelviFen");
		}
		/// <summary>
		/// Saves three hidden settings: the logging state, the raw filter text and the exclude
		/// flag. callBack reads them back by name.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				arrayList.Add(new PropertyItem("enableLogging", loggingEnabled, 4, "property.hidden"));

				//save data filter
				arrayList.Add(new PropertyItem("messageFilterText", this.messageFilterTextBox.Text, 3, "property.hidden"));
				arrayList.Add(new PropertyItem("useFilterAsExclude", useFilterAsExclude, 4, "property.hidden"));

				return arrayList;
			}
			set
			{
				base.Properties = value;
			}
		}
		/// <summary>
		/// Restores the filter text first and normalizes it through addFilterButton_Click, then the
		/// exclude flag, then the logging state. Logging starts last, so the start-up parse sees
		/// the restored filter.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);

			PropertyItem val;

			val = PropertyItem.Find(properties, "messageFilterText");
			if (val != null)
			{
				var messageFilterText = val.Value.ToString();
				if (!string.IsNullOrEmpty(messageFilterText))
				{
					this.messageFilterTextBox.Text = messageFilterText;
					this.addFilterButton_Click(null, null);
				}
			}

			val = PropertyItem.Find(properties, "useFilterAsExclude");
			bool messageFilterAsExluded;
			if (val != null && val.Value != null && bool.TryParse(val.Value.ToString(), out messageFilterAsExluded))
			{
				this.useFilterAsExclude = messageFilterAsExluded;
			}

			val = PropertyItem.Find(properties, "enableLogging");
			// Restoring a saved "logging on" state starts logging as the button does.
			if (val != null && (bool)val.Value && !this.loggingEnabled)
			{
				this.logToggleButton_Click(null, null);
			}
		}

		/// <summary>
		/// Reads one JSON record per line and adds the records straight to the grid after clearing
		/// it. They skip processMessage, so no message filter or statistics apply. Cancelling the
		/// dialog leaves the rows untouched.
		/// </summary>
		private void importFromJson()
		{
			string file = null;
			ProjectPaths.SetDefaultDialogLocation(ProjectPaths.GetDialogLocation());

			OpenFileDialog dlg = new OpenFileDialog();
			dlg.RestoreDirectory = true;
			dlg.Filter = "Json files (*.json)|*.json";
			dlg.InitialDirectory = ProjectPaths.GetDialogLocation();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				file = dlg.FileName;
			}

			if (string.IsNullOrEmpty(file))
				return;

			this.logGrid.ResetRows();

			foreach (string l in File.ReadAllLines(file))
			{
				RawMessage r = JsonLogRecord.FromJson(l).ToMessageRecord();
				this.logGrid.GetOrCreateRow(new FullLogRow(r));
			}
		}


		/// <summary>
		/// Clears the grid, then parses the chosen file's lines on a pool thread. Lines for which
		/// LogLineParser returns null are skipped. After the await, the completion dialog is shown.
		/// </summary>
		private async Task importFromServer()
		{
			string file = null;
			ProjectPaths.SetDefaultDialogLocation(ProjectPaths.GetDialogLocation());

			OpenFileDialog dlg = new OpenFileDialog();
			dlg.RestoreDirectory = true;
			dlg.Filter = "Log files (*.log)|*.log";
			dlg.InitialDirectory = ProjectPaths.GetDialogLocation();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				file = dlg.FileName;
			}

			if (string.IsNullOrEmpty(file))
				return;

			this.logGrid.ResetRows();

			await Task.Run(() =>
			{
				foreach (string l in File.ReadAllLines(file))
				{
					var val = LogLineParser.Parse(l);
					if (val != null)
						this.logGrid.GetOrCreateRow(new FullLogRow(val));
				}
			});

			AdvancedMessageBox.ShowErrorDialog("Import complete!", "Import");
		}
	}
}
