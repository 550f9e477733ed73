/*
 * Shows a live grid of full-log messages raised by the static Utils.OnNewFullLogMessage event,
 * with a two-row filter bar that jbInit builds above a QuickTable2 grid. Starting logging in
 * toggleLoggingButton_Click turns the message-ID filter text into filterMessageIds, locks the
 * filter inputs and subscribes the handler; stopping reverses this, and destroy unsubscribes. Each
 * incoming entry passes a compressed/uncompressed suppression check and then the include or
 * exclude ID filter before it becomes a row. It can then be counted into per-ID statistics for
 * outgoing messages. Saved layout properties restore the filter text, exclude mode and logging
 * state in callBack, which may replay buffered history before logging resumes.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountLookup;
using Alerts;
using AppSettings;
using Calendar;
using Localization;
using Orders2;
using QuickTables;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.Util.FullLogs;

namespace Panels
{
    [ControlName("FullLogsPanel")]
	public partial class FullLogsPanel : ApplicationPanel
	{
		/// <summary>
		/// The button text follows the toggle button's style, not loggingEnabled: the Button style
		/// marks the stopped state and Regular marks the running state, the same rule
		/// toggleLoggingButton_Click uses.
		/// </summary>
		public override void Localize()
		{
			base.Localize();
			filterLabel.Text = "Filter by message ID:";
			clearButton.Text = "Clear logs";
            if (toggleLoggingButton.AdvancedButtonStyle == AdvancedStyle.AdvancedButtonStyle.Button)
            {
                toggleLoggingButton.Text = "Start logging";
            }
            else 
            {
                toggleLoggingButton.Text = "Stop logging";
            }
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			filterTextBox.ThemeChanged();
			// The plus icon uses the default bitmap for three image slots and the hover bitmap for
			// two, and is reapplied on each theme change so it follows the current palette.
			addFilterButton.ApplyImages(ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_plus_default.png", false), ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_plus_hover.png", false), ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_plus_default.png", false), ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_plus_hover.png", false), ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_plus_default.png", false), null, false);
		}

		public override string PanelHeader
		{
			get
			{
				return Localizer.GetLanguageValue("ribbon.tools.full_logs");
			}
		}

		public override string ToString()
		{
			return "NAME_FULL_LOGS_PANEL";
		}

		/// <summary>
		/// Unsubscribing stops the static event from holding this panel and from adding rows after
		/// it is destroyed; removing a handler that was never added does nothing for a C# event.
		/// </summary>
		public override void destroy()
		{
			base.destroy();
            Utils.OnNewFullLogMessage -= this.Utils_OnNewFullLogMessage;
		}

		public override void UpdateTotal()
		{
			base.UpdateTotal();
		}

		public override void RecalculateTotal()
		{
			// Any exception from the base recalculation is swallowed so it never reaches the
			// caller.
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

		public override void jbInit()
		{
            // The menu item's Tag holds the same key string that preparePopup passes to
            // GetMenuCommandById when it enables or disables the command.
            var toolStripMenuItemViewSelectedMessages = new ToolStripMenuItem(Localizer.GetLanguageValue("FullLogs.ViewSelectedMessages"));
            toolStripMenuItemViewSelectedMessages.Tag = "FullLogs.ViewSelectedMessages";
            toolStripMenuItemViewSelectedMessages.Click += (obj, e) => viewSelectedLogMessageList(obj, e);

            toolStrip.Items.Add(toolStripMenuItemViewSelectedMessages);

			BuildPopupMenu(false);

            // The grid is initialized with a FullLogsRow built from a null entry, holds at most
            // 20000 lines, filters server-side with a mode switch offered to the user, and uses
            // toolStrip as its command strip; a double-click opens the selected messages just like
            // the menu command.
            SelectionState = new QuickTable2();
            SelectionState.Initialize(new FullLogsRow(null), this);
            SelectionState.Dock = DockStyle.Fill;
			SelectionState.BringToFront();
            SelectionState.MaxLines = 20000;
            SelectionState.FilterMode = GridFilterMode.ServerSide;
            SelectionState.FilterModeSwitchEnabled = true;
            SelectionState.FilterEnabled = true;
            SelectionState.CommandStrip = toolStrip;
            SelectionState.FilterButtonVisible = true;
            SelectionState.DoubleClick += viewSelectedLogMessageList;
			Controls.Add(SelectionState);

			// The bar is 55 pixels tall, enough for two 21-pixel rows placed at y 0 and y 25.
			filterPanel.Dock = DockStyle.Top;
			filterPanel.Height = 55;

			// x is a running left offset: each control is placed at x, then x grows by its width
			// plus a 4-pixel gap. The first row therefore starts at 0, 102, 306, 331, 475, 679,
			// 781, 935, 1089, 1243, 1397 and 1551, and ends at 1705.
			int x = 0;

            this.toggleLoggingButton.Location = new System.Drawing.Point(x, 0);
            this.toggleLoggingButton.Size = new System.Drawing.Size(98, 21);
            this.toggleLoggingButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // Starting in the Button style marks the panel as not logging; Localize and
            // toggleLoggingButton_Click both read this style as the state.
            this.toggleLoggingButton.AdvancedButtonStyle = AdvancedStyle.AdvancedButtonStyle.Button;
            this.toggleLoggingButton.Click += new System.EventHandler(this.toggleLoggingButton_Click);
			filterPanel.Controls.Add(toggleLoggingButton);
			x += toggleLoggingButton.Width + 4;

			//
			// messageIdComboBox
			//
			messageIdComboBox.Location = new System.Drawing.Point(x, 0);
			messageIdComboBox.Size = new System.Drawing.Size(200, 21);
			// DropDown lets the user type freely; addFilterButton_Click later accepts an entry
			// only if the typed text still equals the selected item's Text.
			messageIdComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            messageIdComboBox.AutoComplete = true;
            messageIdComboBox.MaxDisplayedItems = 22;
			filterPanel.Controls.Add(messageIdComboBox);

			x += messageIdComboBox.Width + 4;

			//
			// addFilterButton
			//
			this.addFilterButton.Location = new System.Drawing.Point(x, 0);
			this.addFilterButton.Size = new System.Drawing.Size(21, 21);
			this.addFilterButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.addFilterButton.Click += new System.EventHandler(this.addFilterButton_Click);
			filterPanel.Controls.Add(addFilterButton);
			x += addFilterButton.Width + 4;
			this.filterLabel.Location = new System.Drawing.Point(x, 0);
			this.filterLabel.Size = new System.Drawing.Size(140, 21);
			filterPanel.Controls.Add(filterLabel);

			x += filterLabel.Width + 4;
			//
			// filterTextBox
			//
			filterTextBox.Location = new System.Drawing.Point(x, 0);
			filterTextBox.Size = new System.Drawing.Size(200, 21);
			filterTextBox.Text = "";
			filterPanel.Controls.Add(filterTextBox);

			x += filterTextBox.Width + 4;
			//
			// clearButton
			//
			this.clearButton.Location = new System.Drawing.Point(x, 0);
			this.clearButton.Size = new System.Drawing.Size(98, 21);
			this.clearButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.clearButton.AdvancedButtonStyle = AdvancedStyle.AdvancedButtonStyle.Regular;
			this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
			filterPanel.Controls.Add(clearButton);

			x += clearButton.Width + 4;

            // The instrument lookup and its text box mirror each other: picking a symbol copies
            // its InstrumentId into the box, and pressing Return in the box selects the matching
            // instrument.
            instrumentComboBox = new AdvancedSymbolLookup(null);
            instrumentComboBox.Location = new Point(x, 0);
			instrumentComboBox.Size = new System.Drawing.Size(150, 21);
			instrumentComboBox.SymbolSelected += new SymbolEventHandler(instrumentComboBox_SymbolSelected);
			instrumentComboBox.TabStop = false;

			filterPanel.Controls.Add(instrumentComboBox);
			instrumentsComboControlRef = instrumentComboBox;

			x += instrumentComboBox.Width + 4;

            instrumentTextBox = new AdvancedTextBox();
            instrumentTextBox.Location = new Point(x, 0);
            instrumentTextBox.Size = new System.Drawing.Size(150, 21);
            instrumentTextBox.TabStop = false;
            instrumentTextBox.KeyDown += new KeyEventHandler(instrumentTextBox_KeyDown);
            filterPanel.Controls.Add(instrumentTextBox);

            x += instrumentTextBox.Width + 4;

			// The route combo and route text box mirror each other in the same way, matching on
			// the item's value rather than its label.
			routeComboBox = new AdvancedComboBox();
			routeComboBox.Location = new System.Drawing.Point(x, 0);
			routeComboBox.Size = new System.Drawing.Size(150, 21);
			routeComboBox.SelectedIndexChanged += new EventHandler(routeComboBox_SelectedIndexChanged);
			routeComboBox.TabStop = false;
			filterPanel.Controls.Add(routeComboBox);

			x += routeComboBox.Width + 4;

			routeTextBox = new AdvancedTextBox();
			routeTextBox.Location = new System.Drawing.Point(x, 0);
			routeTextBox.Size = new System.Drawing.Size(150, 21);
			routeTextBox.TabStop = false;
			routeTextBox.KeyDown += new KeyEventHandler(routeTextBox_KeyDown);
			filterPanel.Controls.Add(routeTextBox);

			x += routeTextBox.Width + 4;

			// The account pair maps through two lookups: the combo reports an ID resolved via
			// GetAccountByTwsUserId, while the text box is resolved via GetAccountByAccountId.
			accountComboBox = new AdvancedAccountLookup();
			accountComboBox.Location = new System.Drawing.Point(x, 0);
			accountComboBox.Size = new System.Drawing.Size(150, 21);
			accountComboBox.SelectedItemsChanged += new AccountChangedHandler(accountComboBox_SelectedItemsChanged);
			accountComboBox.TabStop = false;
			filterPanel.Controls.Add(accountComboBox);

			x += accountComboBox.Width + 4;

			accountTextBox = new AdvancedTextBox();
			accountTextBox.Location = new System.Drawing.Point(x, 0);
			accountTextBox.Size = new System.Drawing.Size(150, 21);
			accountTextBox.TabStop = false;
			accountTextBox.KeyDown += new KeyEventHandler(accountTextBox_KeyDown);
			filterPanel.Controls.Add(accountTextBox);

			x += accountTextBox.Width + 4;

			//
			// Line 2
			//
			int x2 = 0;
			// The second row sits 25 pixels down and uses its own offset x2, starting again at the
			// left edge.
			int y = 25;

            useFilterAsExcludeCheckBox = new AdvancedCheckBox();
            useFilterAsExcludeCheckBox.Location = new System.Drawing.Point(x2, y);
            useFilterAsExcludeCheckBox.Size = new System.Drawing.Size(150, 21);
            useFilterAsExcludeCheckBox.Text = "Use filter as Exclude";
            useFilterAsExcludeCheckBox.TabStop = false;
            // Checked is set before each CheckedChanged handler is attached, so these starting
            // values do not run the handlers.
            useFilterAsExcludeCheckBox.Checked = false;
            useFilterAsExcludeCheckBox.CheckedChanged += useFilterAsExcludeCheckBox_CheckedChanged;
            filterPanel.Controls.Add(useFilterAsExcludeCheckBox);
            x2 += useFilterAsExcludeCheckBox.Width + 4;

            showUncompressedCheckBox = new AdvancedCheckBox();
            showUncompressedCheckBox.Location = new System.Drawing.Point(x2, y);
            showUncompressedCheckBox.Size = new System.Drawing.Size(200, 21);
            showUncompressedCheckBox.Text = "Show uncompressed messages";
            showUncompressedCheckBox.TabStop = false;
            showUncompressedCheckBox.Checked = true;
            showUncompressedCheckBox.CheckedChanged += showUncompressedCheckBox_CheckedChanged;
            filterPanel.Controls.Add(showUncompressedCheckBox);
            x2 += showUncompressedCheckBox.Width + 4;

            useStatisticsCheckBox = new AdvancedCheckBox();
            useStatisticsCheckBox.Location = new System.Drawing.Point(x2, y);
            useStatisticsCheckBox.Size = new System.Drawing.Size(100, 21);
            useStatisticsCheckBox.Text = "Use statistics";
            useStatisticsCheckBox.TabStop = false;
            useStatisticsCheckBox.Checked = false;
            useStatisticsCheckBox.CheckedChanged += useStatisticsCheckBox_CheckedChanged;
            filterPanel.Controls.Add(useStatisticsCheckBox);

            x2 += useStatisticsCheckBox.Width + 4;

            viewStatisticsButton = new AdvancedButton();
            viewStatisticsButton.Location = new System.Drawing.Point(x2, y);
            viewStatisticsButton.Size = new System.Drawing.Size(98, 21);
            viewStatisticsButton.Text = "View statistics";
            viewStatisticsButton.Click += viewStatisticsButton_Click;
            filterPanel.Controls.Add(viewStatisticsButton);

            x2 += viewStatisticsButton.Width + 4;

			this.Controls.Add(filterPanel);
			// Theme and text are applied only once every control exists, and direction coloring
			// needs SelectionState created above.
			ThemeChanged();
			Localize();
			setupDirectionColoring();
		}

        private void showUncompressedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Turning uncompressed display off starts a fresh suppression map, which drops every
            // sequence key recorded earlier. Turning it on leaves the map as it is, but
            // Utils_OnNewFullLogMessage stops reading it.
            showUncompressed = showUncompressedCheckBox.Checked;
            if (!showUncompressed)
                suppressedMessageIds = new ConcurrentDictionary<string, bool>();
        }

        private void viewStatisticsButton_Click(object sender, EventArgs e)
        {
            // The statistics form opens only while statistics collection is on; otherwise the
            // click does nothing.
            if (useStatistics)
            {
                NetTrader.StatisticsForm.ShowStatisticsForm(statisticsByMessageId);
            }
        }

        private void useStatisticsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Each enable starts a new empty map, so counts from before a previous disable are
            // discarded; disabling keeps the map but stops adding to it.
            useStatistics = useStatisticsCheckBox.Checked;
            if (useStatistics)
                statisticsByMessageId = new ConcurrentDictionary<int, StatisticsEntry>();
        }

        private void useFilterAsExcludeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
            useFilterAsExclude = useFilterAsExcludeCheckBox.Checked;
		}

		private void routeTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// On Return, the typed route is compared as a string with each item's value. The first
			// match is selected while suppressRouteSelection is raised, so
			// routeComboBox_SelectedIndexChanged does not write back into the box; no match leaves
			// the combo unchanged.
			if (e.KeyCode == Keys.Return)
			{
				if (string.IsNullOrEmpty(routeTextBox.Text))
					return;

				Utils.ComboItem neededItem = null;

				foreach (Utils.ComboItem item in routeComboBox.Items)
				{
					if (item.value.ToString() == routeTextBox.Text)
					{
						neededItem = item;
						break;
					}
				}

				if (neededItem != null)
				{
					suppressRouteSelection = true;
					routeComboBox.SelectedItem = neededItem;
					suppressRouteSelection = false;
				}
			}
		}

		private void routeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The copy is skipped when the change came from routeTextBox_KeyDown or when the
			// selection was cleared.
			if (suppressRouteSelection || routeComboBox.SelectedItem == null)
				return;

			routeTextBox.Text = ((Utils.ComboItem)routeComboBox.SelectedItem).value.ToString();
		}

		private void instrumentTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Matching compares InstrumentId exactly, case included. The suppress flag is cleared
			// as soon as SelectInstrumentAsync returns, so a selection event raised after that
			// runs instrumentComboBox_SymbolSelected normally and copies the same ID back.
			if (e.KeyCode == Keys.Return)
			{
				if (string.IsNullOrEmpty(instrumentTextBox.Text))
					return;

				Instrument2 neededInstrument = null;

				foreach (Instrument2 instrument in instrumentComboBox.ItemsProperty)
				{
					if (instrument.InstrumentId == instrumentTextBox.Text)
					{
						neededInstrument = instrument;
						break;
					}
				}

				if (neededInstrument != null)
				{
					suppressInstrumentSelection = true;
					instrumentComboBox.SelectInstrumentAsync(neededInstrument);
					suppressInstrumentSelection = false;
				}
			}
		}

		private void accountTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				if (string.IsNullOrEmpty(accountTextBox.Text))
					return;

                // An unknown account ID leaves the combo selection unchanged.
                Account neededAccount = AppContext2.AppContext.CurrentUser().Cache.Accounts().GetAccountByAccountId(accountTextBox.Text);

				if (neededAccount != null)
				{
					suppressAccountSelection = true;
					accountComboBox.SelectedItem = neededAccount;
					suppressAccountSelection = false;
				}
			}
		}

		private void accountComboBox_SelectedItemsChanged(string accountId)
		{
			if (suppressAccountSelection)
				return;

            // When no account matches the reported ID, the text box keeps its current text.
            Account neededAccount = AppContext2.AppContext.CurrentUser().Cache.Accounts().GetAccountByTwsUserId(accountId);
			if (neededAccount != null)
				accountTextBox.Text = neededAccount.AccountId;
		}

		private void instrumentComboBox_SymbolSelected(object sender)
		{
			if (suppressInstrumentSelection)
				return;

			instrumentTextBox.Text = instrumentComboBox.SelectedInstrument.InstrumentId;
		}

		private void setupDirectionColoring()
		{
			try {
				// Builds one active conditional alert with one condition: rows whose value at
				// column index 5 equals the text of FulLogMessageDirection.Incoming get a light
				// yellow background (255, 255, 170) on column index 2. PerformSearch re-runs the
				// grid search so the alert takes effect; any failure is logged and the panel goes
				// on without coloring.
				ConditionalAlert alert = new ConditionalAlert();
				alert.Title = "Color by direction";
				alert.ConditionGroups.Add(new ConditionGroup());
				alert.ConditionGroups[0].Conditions.Add(new ColumnCondition(5, ConditionOperator.Equal, FulLogMessageDirection.Incoming.ToString()));

				ColorizeRowAction action = new ColorizeRowAction(alert);
				action.BackColor = Color.FromArgb(255, 255, 170);
				action.ColumnIndexes.Add(2);
				alert.AddAction(action);
				alert.IsActive = true;
				SelectionState.AlertManager.AlertList.Add(alert);
				SelectionState.PerformSearch();
			}
			catch (Exception ex){
				Utils.LogException(ex);
			}
		}

        private void viewSelectedLogMessageList(object sender, EventArgs e)
        {
            // The null checks cover both a missing grid and a missing selection. Each selected row
            // is cast to FullLogsRow, and its entry's Message goes into the list passed to the
            // form.
            var items = SelectionState?.SelItems;
            if (items == null) { return; }
            NetTrader.LogMessagesForm.ShowMessageLogsForm(items.Cast<FullLogsRow>().Select(fli => fli.Entry.Message).ToList());
        }

        public override void preparePopup()
        {
            base.preparePopup();

            var mi = GetMenuCommandById("FullLogs.ViewSelectedMessages");
            if (mi != null)
            {
                // The command is enabled only when at least one row is selected.
                mi.Enabled = SelectionState.SelItems != null && SelectionState.SelItems.Count > 0;
            }
        }

        private void addFilterButton_Click(object sender, EventArgs e)
		{
            // The text box is normalized first so filterMessageIds matches its content before the
            // duplicate check below.
            refineMessageIdList();

            var cbItem = messageIdComboBox?.SelectedItem as Utils.ComboItem;
            if (cbItem==null) { return;}

            // An ID is appended only when the combo text still equals the selected item's Text,
            // the value is an int and the ID is not listed yet. After normalization the text is
            // empty or ends with ", ", so no extra separator is usually added: "12, " plus ID 40
            // becomes "12, 40, ".
            if (cbItem.Text== messageIdComboBox.Text && cbItem.value is int && !this.filterMessageIds.Contains((int)cbItem.value))
            {
                filterTextBox.Text += (!filterTextBox.Text.Trim().EndsWith(",") && !String.IsNullOrEmpty(filterTextBox.Text.Trim()) ? ", " : "") + ((Utils.ComboItem)messageIdComboBox.SelectedItem).value +", ";
                this.filterMessageIds.Add((int)((Utils.ComboItem)messageIdComboBox.SelectedItem).value);
            }
		}

        private void refineMessageIdList()
        {
            // Splits on commas, periods and semicolons and keeps only distinct positive integers,
            // then rewrites the box from the set with each ID followed by ", ". For example " 7;
            // 3,x,7. 0" keeps 7 and 3, while text with no valid IDs leaves an empty set and an
            // empty box.
            string[] arVals = filterTextBox.Text.Split(new char[] { ',', '.', ';' }, StringSplitOptions.RemoveEmptyEntries);
            this.filterMessageIds.Clear();
            foreach (string strItem in arVals)
            {
                string strItemTrimmed = strItem.Trim();
                int idVal = -1;
                if (!string.IsNullOrEmpty(strItemTrimmed) && int.TryParse(strItemTrimmed, out idVal) && idVal > 0 && !this.filterMessageIds.Contains(idVal))
                {
                    this.filterMessageIds.Add(idVal);
                }
            }
            filterTextBox.Text = "";
            foreach (int id in filterMessageIds)
            {
                filterTextBox.Text += id.ToString()+", ";
            }
        }

        private void toggleLoggingButton_Click(object sender, EventArgs e)
        {
            // Starting normalizes the filter text into filterMessageIds and then disables the
            // filter inputs, so the ID set cannot change while messages arrive, before
            // subscribing. Stopping re-enables the inputs and unsubscribes. loggingEnabled is the
            // value the Properties getter saves and the one callBack checks.
            if (toggleLoggingButton.AdvancedButtonStyle == AdvancedStyle.AdvancedButtonStyle.Button)
            {
                refineMessageIdList();
                toggleLoggingButton.AdvancedButtonStyle = AdvancedStyle.AdvancedButtonStyle.Regular;
                toggleLoggingButton.Text = "Stop logging";
                messageIdComboBox.Enabled = addFilterButton.Enabled = filterTextBox.Enabled = false;
                Utils.OnNewFullLogMessage += this.Utils_OnNewFullLogMessage;
                loggingEnabled = true;
            }
            else
            {
                toggleLoggingButton.AdvancedButtonStyle = AdvancedStyle.AdvancedButtonStyle.Button;
                toggleLoggingButton.Text = "Start logging";
                messageIdComboBox.Enabled = addFilterButton.Enabled = filterTextBox.Enabled = true;
                Utils.OnNewFullLogMessage -= this.Utils_OnNewFullLogMessage;
                loggingEnabled = false;
            }
        }

		private void clearButton_Click(object sender, EventArgs e)
		{
			// Clearing removes the grid rows and always replaces the statistics with an empty map;
			// the suppression map and the ID filter are kept.
			SelectionState.ClearRows();

            statisticsByMessageId = new ConcurrentDictionary<int, StatisticsEntry>();
		}

		public override void populate()
		{
			base.populate();
            // Each message name becomes a combo item labelled "Name (ID)" with the int ID as its
            // value, sorted by label. addFilterButton_Click relies on that int value.
            messageNames = getServerMessagesDictionary();
            List<Utils.ComboItem> allItems = new List<Utils.ComboItem>();
            foreach (KeyValuePair<int, string> kvp in messageNames)
            {
                allItems.Add(new Utils.ComboItem(kvp.Value + " (" + kvp.Key + ")", kvp.Key));
            }

            this.messageIdComboBox.Items.Clear();
            this.messageIdComboBox.Items.AddRange(allItems.OrderBy(x => x.Text).ToArray());

			PopulateAccountFilter();
            updateInstrumentCombo();

			// Each route item shows a user ID from GetUsersServiceStatus and carries that user's
			// RouteId as its value; routeTextBox_KeyDown matches against this value, not the
			// label.
			foreach (string userId in AppContext2.AppContext.CurrentUser().Cache.Users().GetUsersServiceStatus())
			{
				this.routeComboBox.Items.Add(new Utils.ComboItem(userId, AppContext2.AppContext.CurrentUser().Cache.Users().GetUserStatusByTWSUserId(userId).RouteId));
			}

            // Brings the checkbox in line with useFilterAsExclude, which callBack sets without
            // touching the box; the resulting CheckedChanged writes the same value back.
            this.useFilterAsExcludeCheckBox.Checked = this.useFilterAsExclude;
		}

		private void updateInstrumentCombo()
		{
			if (instrumentComboBox == null)
				return;

            this.instrumentComboBox.Reset(null, false);
		}
        
		public void PopulateAccountFilter()
		{
			// Reloads the account list while keeping the current selection. An empty selection
			// falls back to Utils.ALL_USER_MERGED_NO_SERVICE, and the selection is resolved to an
			// account via GetAccountByTwsUserId and passed as the item to select.
			List<Object> accs = AccountQueries.GetAccountList(AppContext2.AppContext.CurrentUser().Cache, null);
			string selectedUser = accountComboBox.SelectedItems;
			if (string.IsNullOrEmpty(selectedUser))
			{
				selectedUser = Utils.ALL_USER_MERGED_NO_SERVICE;
			}

			Object selectedAcc = null;
			if (!string.IsNullOrEmpty(selectedUser))
			{
				selectedAcc = AppContext2.AppContext.CurrentUser().Cache.Accounts().GetAccountByTwsUserId(selectedUser);
			}

			accountComboBox.AddItemsWithClear(accs, true, selectedAcc);
		}

		private void Utils_OnNewFullLogMessage(Utils.LogEntry msg)
		{
			try
			{
                // With uncompressed display off, an ID-432 entry records its DirTruncSeqNo and an
                // ID -1 entry with the same key removes it. Any other entry whose key is still
                // recorded is dropped. With key K, a 432 entry marks K, a later ID-100 entry with
                // key K is skipped, and a -1 entry then clears K.
                if (!showUncompressed)
                {
                    if (msg.MessageID == 432) 
                        suppressedMessageIds[msg.DirTruncSeqNo] = true;
                    else if (msg.MessageID == -1)
                    {
                        bool isThere = false;
                        suppressedMessageIds.TryRemove(msg.DirTruncSeqNo, out isThere);
                    }

                    if (msg.MessageID != 432 && suppressedMessageIds.ContainsKey(msg.DirTruncSeqNo))
                    {
                        // compressed message exists
                        return;
                    }
                }

                // ID -1 entries never become rows, whatever the uncompressed setting, though they
                // still update the suppression map above.
                if (msg.MessageID == -1)
                {
                    // UncompressedMessage
                    return;
                }
                // An empty filter set accepts every message; otherwise the set works as an allow
                // list, or as a block list in exclude mode. With the set {5, 9}, message 9 is
                // shown in include mode and skipped in exclude mode.
                if (filterMessageIds.Count == 0 || (this.useFilterAsExclude ? !filterMessageIds.Contains(msg.MessageID) : filterMessageIds.Contains(msg.MessageID)))
                {
                    // The entry is stamped with the UTC time it reached the grid before it is
                    // wrapped in a row.
                    msg.RowAdded = Utils.CurrentUTCTime();
                    SelectionState.AddRow(new FullLogsRow(msg));

                    // Only outgoing messages that passed the filter are counted. The first one for
                    // an ID creates an entry with count 1 and its byte size; later ones add to
                    // both, so sends of 120 and 80 bytes give 2 messages and 200 bytes.
                    if (useStatistics && msg.Direction == FulLogMessageDirection.Outgoing)
                    {
                        StatisticsEntry ms = null;
                        statisticsByMessageId.TryGetValue(msg.MessageID, out ms);
                        if (ms == null)
                        {
                            ms = new StatisticsEntry();
                            ms.nOfMsgs = 1;
                            ms.bytesSent = msg.ByteSize;
                            ms.MessageType = msg.MessageID;
                            statisticsByMessageId[msg.MessageID] = ms;
                        }
                        else 
                        {
                            ms.nOfMsgs++;
                            ms.bytesSent += msg.ByteSize;
                        }
                    }
                }
            }
			catch (Exception ex)
			{
				// A failure while handling one entry is logged and that entry is dropped, so the
				// exception does not reach whoever raised the event.
				Utils.LogException(ex);
			}
		}

		private Dictionary<int, string> getServerMessagesDictionary()
		{
			return com.TalnoNor.Trading.VendorServices.GetMessagesDictionary("SelviFen");
		}

		public static string GetMessageName(int msgId)
		{
			// Falls back to the ID as text, so 77 becomes "77", when the ID is not among the names
			// that populate loaded.
			if (messageNames.ContainsKey(msgId))
			{
				return messageNames[msgId];
			}

			return msgId.ToString();
		}

        public override System.Collections.ArrayList Properties
        {
            get
            {
                // Adds three hidden properties to the base set so the logging state, the raw
                // filter text and the exclude mode are saved; callBack reads them back by the same
                // names.
                ArrayList properties = base.Properties;

                properties.Add(new DynProperty("enableLogging", loggingEnabled, 4, "property.hidden"));
                properties.Add(new DynProperty("messageFilterText", filterTextBox.Text, 3, "property.hidden"));
                properties.Add(new DynProperty("useFilterAsExclude", useFilterAsExclude, 4, "property.hidden"));

                return properties;
            }

            set
            {
                base.Properties = value;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            DynProperty dynProperty = null;

            // The filter text is restored first and run through addFilterButton_Click, which
            // normalizes it into filterMessageIds; the combo step in that handler adds an ID only
            // if an item is selected.
            dynProperty = DynProperty.FindProperty(properties, "messageFilterText");

            string textVal;
            if (dynProperty != null)
            {
                textVal = dynProperty.Value.ToString();
                if (!String.IsNullOrEmpty(textVal))
                {
                    this.filterTextBox.Text = textVal;
                    addFilterButton_Click(null, null);
                }
            }
            dynProperty = DynProperty.FindProperty(properties, "useFilterAsExclude");
            bool useFilterAsExcludeVal;
            // Exclude mode is applied only when the stored value parses as a boolean; otherwise
            // the current setting stays.
            if (dynProperty != null && dynProperty.Value != null && bool.TryParse(dynProperty.Value.ToString(), out useFilterAsExcludeVal))
            {
                this.useFilterAsExclude = useFilterAsExcludeVal;
            }

            dynProperty = DynProperty.FindProperty(properties, "enableLogging");
            // Logging resumes only if it was saved as on and is not already running, so a repeated
            // callBack does not subscribe twice. When HandleFlushFullLogBuffer returns true, each
            // buffered history entry is first fed through the live handler, so the same filters
            // apply, and the buffer is then flushed. Errors here are ignored so logging still
            // starts.
            if(dynProperty!=null && (bool)dynProperty.Value && !loggingEnabled)
            {
                try
                {
                    if (FullLogBuffer.HandleFlushFullLogBuffer())
                    {
                        foreach (Utils.LogEntry msg in FullLogBuffer.FullLogMessagesHistory)
                        {
                            Utils_OnNewFullLogMessage(msg);
                        }
                        FullLogBuffer.FlushFullLogBuffer(false);
                    }
                }
                catch
                {
                }
                // The panel is in the stopped style at this point, so the click handler switches
                // it to running and subscribes to new messages.
                toggleLoggingButton_Click(null, null);
            }
        }
    }
}
