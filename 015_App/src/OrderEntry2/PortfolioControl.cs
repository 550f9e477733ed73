/*
 * Shows a two-pane editor: the left table lists the session's portfolios and the right table lists
 * the instruments of the portfolio selected there. Selecting a portfolio row sets
 * SelectedPortfolio, which rebuilds the instrument rows from the instrument cache and raises
 * SelectionChanged. Instruments are added from a symbol lookup dialog or from hot-word groups in
 * the list button menu, and removed from context menus or per-row remove buttons. Each change goes
 * through the portfolio's IPortfolioEditor and is then followed by a call to its Create. Row
 * counts are capped by the workspace throttle limit for the portfolio instrument panel, where -1
 * means no limit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AccountSelection;
using QuickTableControls;
using Resources;
using LorbeVik.Cache.Instruments;

namespace OrderEntry2
{
    using InstrumentCache = App.DataSource.InstrumentCache;
	/// <summary>
	/// Hosts both tables, their context menus and the list button; the constructor only binds
	/// columns, so Populate must be called to fill the portfolio table with rows.
	/// </summary>
	public class PortfolioControl : System.Windows.Forms.UserControl, Resources.IItemDragManager
	{
		/// <summary>
		/// Setter only; shows or hides both header strips together, while the tables and the bottom
		/// button strips keep their visibility.
		/// </summary>
		public bool PanelsVisible
		{
			set
			{
				leftTopPanel.Visible = rightTopPanel.Visible = value;
			}
		}
		/// <summary>
		/// Задает/получает Basket, список которого отображается.
		/// </summary>
		public Trading.Orders.PortfolioInstrument SelectedPortfolio
		{
			get
			{
				return currentPortfolio;
			}
			set
			{
				currentPortfolio = value;

				// ResetRows clears every instrument row; the reorder flag is read before it and
				// written back after it, so the user's reorder setting survives the rebuild
				// whatever the reset does to it.
				bool oe = instrumentsTable.AllowReorder;
				instrumentsTable.ResetRows();
				instrumentsTable.AllowReorder = oe;

				if (value != null)
				{
					// A limit of -1 lets any number of rows through; otherwise a portfolio larger
					// than the limit gets no rows at all and only an error box, e.g. limit 50 with
					// 60 instruments shows an empty table.
					int count = TalnoNor.Workspaces.WorkspaceManager.GetThrottleLimit("PORTFOLIOINSTRUMENTPANEL", com.TalnoNor.Trading.util.Utils.ThrottlingControlType.ROWS);
					if ((count == -1) || (value.Instruments.Count <= count))
					{
						for (int i = 0; i < value.Instruments.Count; i++)
						{
							// The portfolio lists descriptions; the row takes the cached instrument (as the lookup and drop handlers below do).
							Trading.Orders.IInstrument ins = ((InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument(value.Instruments[i]);
							// Descriptions the cache cannot resolve are skipped without a message,
							// so the table can hold fewer rows than the portfolio has
							// descriptions.
							if (ins != null)
							{
								InstrumentTableItem infor = CreatePortfolioInstrumentItem(SelectedPortfolio);
								infor.SetInstrument(ins);
								instrumentsTable.GetOrCreateRow(infor);
								// The row is found by item reference so that SetEditingInfo can
								// style its cells and make the selected portfolio row resubscribe.
								SetEditingInfo(instrumentsTable.Rows.Find(m => m.Item == infor));
							}
						}
					}
					else
					{
						AdvancedMessageBox.ShowErrorOnUiThread(Localizer.GetString("error.Throtling.Rows", new string[] { TalnoNor.Workspaces.WorkspaceManager.PanelDisplayName("PORTFOLIOINSTRUMENTPANEL") }, null), "Info");
					}

				}
				// The help text appears only while no portfolio is selected;
				// OnInstrumentsMenuOpening treats a non-null HelpComment as the signal to suppress
				// the instrument context menu.
				instrumentsTable.HelpComment = currentPortfolio == null ? Charting.Localization2.Translate("panel.PortfolioInstruments.helpComment") as object : null;

				// Raised on every assignment, including null and a reassignment of the same
				// portfolio.
				if (SelectionChanged != null)
				{
					SelectionChanged();
				}
			}
		}
		/// <summary>
		/// Возникает, когда меняется выбранный Basket.
		/// </summary>
		public event RefreshHandler SelectionChanged;
		public QuickTableControls.QuickTable InstrumentTable
		{
			get
			{
				return instrumentsTable;
			}
		}
		/// <summary>
		/// Конструктор.
		/// </summary>
		public PortfolioControl()
		{
			instrumentsMenu = new ChartActionToolStrip();
			portfoliosMenu = new ChartActionToolStrip();

			// These icons are loaded again by ThemeChanged at the end of the constructor;
			// SetEditingInfo copies the field values into each new row's remove cell.
			removeImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
			removeHoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);

			InitializeComponent();

			instrumentsMenu.Renderer = portfoliosMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;

			portfoliosTable = new QuickTable();
			portfoliosTable.Name = "lqt";
			// Binding with an item that has no portfolio only sets up the columns: column 0 holds
			// the name edited in HandlePortfolioEditAsync, and column 2 holds the remove button
			// handled in OnPortfolioButtonItem.
			portfoliosTable.BindTable(new PortfolioTableItem(null), null);
			// After each reset request, the fixed width and display position of column 2 are
			// applied again through SetupPortfolioColumns.
			portfoliosTable.ResetRequested += new EventHandler<EventArgs>(OnPortfoliosReset);
			portfoliosTable.AfterEditItem += OnPortfolioAfterEditItem;
			portfoliosTable.AfterButtonItem += OnPortfolioButtonItem;
			portfoliosTable.SelectionChanged += OnPortfolioSelectionChanged;
			portfoliosTable.Dock = System.Windows.Forms.DockStyle.Fill;
			portfoliosTable.FullRowSelect = true;
			portfoliosTable.AllowGrouping = false;
			portfoliosTable.AllowSorting = false;
			portfoliosTable.DisplayMode = TableSelectionMode.allTogether;

			SetupPortfolioColumns();

			portfoliosTable.CollectUpdateColumns();
			portfoliosTable.SortColumns();
			portfoliosTable.AutoRefresh = true;

			leftTablePanel.Controls.Add(portfoliosTable);

			instrumentsTable = new QuickTableControls.QuickTable();
			// Instrument columns: 0 is the instrument, 1 the weight edited in list2_AfterEditItem,
			// 4 the remove button handled in OnInstrumentButtonItem.
			instrumentsTable.BindTable(CreatePortfolioInstrumentItem(null), null);
			instrumentsTable.AllowSorting = false;
			instrumentsTable.KeyDown += OnInstrumentTableKeyDown;

			instrumentsTable.Dock = System.Windows.Forms.DockStyle.Fill;
			instrumentsTable.AutoRefresh = true;
			instrumentsTable.FullRowSelect = true;

			instrumentsTable.tableColumns[0].CellHandler = new QuickTableControls.ColumnFilter(false);
			// The remove column is shown at display position 5; its width is fixed at 25 pixels
			// further down.
			instrumentsTable.tableColumns[4].DisplayIndex = 5;

			instrumentsTable.CollectUpdateColumns();
			instrumentsTable.SortColumns();

			rightPanel.Controls.Add(instrumentsTable);

			// Each menu item keeps its localization key in Tag so that ApplyLocalizedText can
			// translate its text again later.
			System.Windows.Forms.ToolStripMenuItem addMenuItem = new System.Windows.Forms.ToolStripMenuItem(Charting.Localization2.Translate("panel.PortfolioInstruments.menu.AddInstrument"));
			addMenuItem.Tag = "panel.PortfolioInstruments.menu.AddInstrument";
			addMenuItem.Click += new EventHandler(OnAddInstrumentClick);
			instrumentsMenu.Items.Add(addMenuItem);

			System.Windows.Forms.ToolStripMenuItem removeMenuItem = new System.Windows.Forms.ToolStripMenuItem(Charting.Localization2.Translate("panel.PortfolioInstruments.menu.RemoveInstrument"));
			removeMenuItem.Tag = "panel.PortfolioInstruments.menu.RemoveInstrument";
			removeMenuItem.Click += new EventHandler(OnRemoveInstrumentClick);
			// Kept so that OnInstrumentsMenuOpening can enable it only while instrument rows are
			// selected.
			removeInstrumentItem = removeMenuItem;
			instrumentsMenu.Items.Add(removeMenuItem);
			instrumentsMenu.Opening += OnInstrumentsMenuOpening;

			rightPanel.ContextMenuStrip = instrumentsMenu;
			instrumentsTable.ContextMenuStrip = instrumentsMenu;

			System.Windows.Forms.ToolStripMenuItem addPortfolioMenuItem = new System.Windows.Forms.ToolStripMenuItem(Charting.Localization2.Translate("panel.PortfolioInstruments.menu.AddPortfolio"));
			addPortfolioMenuItem.Tag = "panel.PortfolioInstruments.menu.AddPortfolio";
			// Shares its handler with createButton, which InitializeComponent wires to
			// newGroupBI_Click.
			addPortfolioMenuItem.Click += newGroupBI_Click;
			portfoliosMenu.Items.Add(addPortfolioMenuItem);


			System.Windows.Forms.ToolStripMenuItem removePortfolioMenuItem = new System.Windows.Forms.ToolStripMenuItem(Charting.Localization2.Translate("panel.PortfolioInstruments.menu.RemovePortfolio"));
			removePortfolioMenuItem.Tag = "panel.PortfolioInstruments.menu.RemovePortfolio";
			removePortfolioMenuItem.Click += OnRemovePortfolioClick;
			removePortfolioItem = removePortfolioMenuItem;
			portfoliosMenu.Items.Add(removePortfolioMenuItem);
			portfoliosMenu.Opening += OnPortfoliosMenuOpening;

			leftPanel.ContextMenuStrip = portfoliosMenu;
			portfoliosTable.ContextMenuStrip = portfoliosMenu;

			instrumentsTable.BringToFront();

			// Cell edits and button-cell clicks in the instrument table are routed to
			// list2_AfterEditItem and OnInstrumentButtonItem.
			instrumentsTable.AfterEditItem += list2_AfterEditItem;
			instrumentsTable.AfterButtonItem += OnInstrumentButtonItem;

			instrumentsTable.tableColumns[4].Width = 25;
			instrumentsTable.tableColumns[4].IsFixedWidth = true;

			// Minimums of 150 pixels on each side match the left panel's starting width of 150 set
			// in InitializeComponent.
			verticalSplitter.Width = 5;
            verticalSplitter.MinSize = 150;
            verticalSplitter.MinExtra = 150;
            verticalSplitter.SplitPosition = 150;

			listButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			listButton.MainButtonGroupLocation = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.Right;

            listButton.Bounds = new System.Drawing.Rectangle(0, 0, 25, 25);
			listButton.AutoExpandOnClick = true;
			listButton.DontDrawAutoExpandArrow = true;
			listButton.ShowSubItems = true;
			// Stays disabled until OnPortfolioSelectionChanged finds a selected portfolio, because
			// adding needs a target.
			listButton.Enabled = false;
			listButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			listButton.TooltipDirection = AdvancedControls.TooltipPlacement.down;

			rightBottomPanel.Controls.Add(listButton);

			// The drop-down is built now and again on every favorites change; Dispose removes this
			// subscription.
			RebuildListButtonMenu();

			Charting.AppContext.Instance.HotWords().FavoritesChanged += RebuildListButtonMenu;

			// Both calls run last because they touch the tables, the list button and the menus,
			// all of which must exist by this point.
			ThemeChanged();
			ApplyLocalizedText();
		}
		/// <summary>
		/// Factory for instrument rows that subclasses can override; a null portfolio yields the
		/// template item used for column binding.
		/// </summary>
		protected virtual InstrumentTableItem CreatePortfolioInstrumentItem(Trading.Orders.PortfolioInstrument mlt)
		{
			return new InstrumentTableItem(mlt);
		}
		/// <summary>
		/// Основной обработчик нажатий на клавиши.
		/// </summary>
		/// <param name="sender">object.</param>
		/// <param name="e">KeyEventArgs.</param>
		private void OnInstrumentTableKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{

		}
		/// <summary>
		/// Rebuilds the drop-down from scratch: the lookup entry first, then a separator and one
		/// entry per hot-word group only when at least one group exists. Each group entry carries
		/// its group in Tag for OnHotWordsGroupClick. This runs from the constructor, from
		/// ApplyLocalizedText and on favorites changes, so the entries are recreated and
		/// retranslated each time.
		/// </summary>
		private void RebuildListButtonMenu()
		{
			listButton.ClearDropDownItems();

			fromLookupMenuItem = new System.Windows.Forms.ToolStripMenuItem(Charting.Localization2.Translate("panel.watchlist.menu.FromLookup"));
			fromLookupMenuItem.Tag = "panel.watchlist.menu.FromLookup";
			fromLookupMenuItem.Click += OnFromLookupClick;
			listButton.DropDownItems.Add(fromLookupMenuItem);

			List<App.Panels.HotWordsGroup> hotWordsGroupsInstruments = App.Panels.HotWordsGroup.Load(Charting.AppContext.Instance.HotWords().GetHotWordsGroups());

			if (hotWordsGroupsInstruments.Count > 0)
				listButton.DropDownItems.Add(new System.Windows.Forms.ToolStripSeparator());

			for (int i = 0; i < hotWordsGroupsInstruments.Count; i++)
			{
				System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem((hotWordsGroupsInstruments[i]).Name);
				item.Tag = (hotWordsGroupsInstruments[i]);
				item.Click += OnHotWordsGroupClick;
				listButton.DropDownItems.Add(item);
			}

			listButton.Refresh();
		}
		private void OnHotWordsGroupClick(object sender, EventArgs e)
		{
			// Adds every instrument of the clicked group to the selected portfolio; a sender that
			// is not a menu item, a Tag that is not a group, or an empty group does nothing.
			if (sender is System.Windows.Forms.ToolStripMenuItem &&
				(sender as System.Windows.Forms.ToolStripMenuItem).Tag is App.Panels.HotWordsGroup)
			{
				App.Panels.HotWordsGroup hotWordsGeroup = (sender as System.Windows.Forms.ToolStripMenuItem).Tag as App.Panels.HotWordsGroup;

				if (hotWordsGeroup != null && hotWordsGeroup.Instruments.Count > 0)
				{
					AddInstruments(hotWordsGeroup.Instruments);
				}
			}
		}
		/// <summary>
		/// Opens the multi-select symbol lookup over all instruments; when the user chooses at
		/// least one, the list is handed to a background work item instead of being added here.
		/// </summary>
		private void OnFromLookupClick(object sender, EventArgs e)
		{
			List<InstrumentDescription> instruments = AccountLookup.AdvancedSymbolLookupDropDownForm.SelectInstruments(AccountLookup.InstrumentFilter.Create(Data2.InstrumentSortType.AllInstruments, null), FindForm(), true, null, false, true, AccountLookup.SymbolLookupMode.Default);
			if (instruments.Count > 0)
			{
				// The list travels as the first element of an object array; AddInstrumentsJob
				// reads only that element, not the null and false that follow it.
				com.TalnoNor.Trading.util.Utils.RunInBackground(new Charting.WorkItem(new WaitCallback(AddInstrumentsJob), new object[] { instruments, null, false }));
			}
		}
		/// <summary>
		/// Work item entry point; it returns without action on a null argument, on an argument that
		/// is not an array, or on a missing or empty list.
		/// </summary>
		private void AddInstrumentsJob(object obj)
		{
			if (obj == null)
				return;

			List<InstrumentDescription> instruments = (obj as object[])?[0] as List<InstrumentDescription>;

            if (instruments == null || instruments.Count == 0) return;

			AddInstruments(instruments);
		}
		/// <summary>
		/// Adds descriptions to the portfolio selected in the left table and creates a row for each
		/// one. Descriptions the cache cannot resolve count as invalid. Those already in the
		/// portfolio, or whose instrument is itself a portfolio, count as not added. Create on the
		/// current portfolio runs even when no portfolio row is selected.
		/// </summary>
		private void AddInstruments(List<InstrumentDescription> list, bool showMessage = false)
		{
			lastAddedInstruments = list;
			if (portfoliosTable.SelectedTableRows.Count > 0)
			{
				int notAdded = 0, hasInvalidDescription = 0;
				Trading.Orders.PortfolioInstrument mlt = (portfoliosTable.SelectedTableRows[0].Item as PortfolioTableItem).Portfolio;

				int count = TalnoNor.Workspaces.WorkspaceManager.GetThrottleLimit("PORTFOLIOINSTRUMENTPANEL", com.TalnoNor.Trading.util.Utils.ThrottlingControlType.ROWS);
				// The check covers the whole list at once, duplicates included: with limit 20, 15
				// rows and 6 new entries, nothing is added and only the error box appears.
				if (count != -1 && (list.Count + InstrumentTable.RowCount) > count)
				{
					AdvancedMessageBox.ShowErrorOnUiThread(Localizer.GetString("error.Throtling.Rows", new string[] { TalnoNor.Workspaces.WorkspaceManager.PanelDisplayName("PORTFOLIOINSTRUMENTPANEL") }, null), "Info");
					return;
				}

				for (int count1 = 0; count1 < list.Count; count1++)
				{
					Trading.Orders.IInstrument instrument = ((InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument(list[count1]);
					if (instrument == null)
					{
						hasInvalidDescription++;
						continue;
					}
					// Rejecting instruments that are themselves portfolios keeps one portfolio
					// from being nested inside another.
					if (((Instruments2.IPortfolioEditor)mlt).GetInstrumentDescriptions().Contains(instrument.InstrumentDescription) || instrument is Trading.Orders.PortfolioInstrument)
						notAdded++;
					else
					{
						// The try/finally clears isUpdating even if the add call throws.
						isUpdating = true;
						try
						{
							((Instruments2.IPortfolioEditor)SelectedPortfolio).AddInstrument(instrument.InstrumentDescription);
						}
						finally
						{
							isUpdating = false;
						}
						InstrumentTableItem infor = CreatePortfolioInstrumentItem(mlt);
						infor.SetInstrument(instrument);
						instrumentsTable.GetOrCreateRow(infor);
						SetEditingInfo(infor.Row);
					}
				}

				if (showMessage)
				{
					// Reports added, skipped and invalid counts; added is the total minus the
					// other two, e.g. 10 given, 2 already present and 1 unknown report 7, 2 and 1.
					AdvancedMessageBox.ShowErrorOnUiThread(Localizer.GetString("PortfolioControl.AddingInstrument.Message", new string[] { (list.Count - notAdded - hasInvalidDescription).ToString(), notAdded.ToString(), hasInvalidDescription.ToString() }, null), Charting.Localization2.Translate("panel.portfolioInstruments"));
				}
			}

			((Instruments2.IPortfolioEditor)currentPortfolio).Create();
		}
		/// <summary>
		/// Translates the labels, tooltips and instrument menu items again, and rebuilds the list
		/// button menu. Only the instrument menu is walked here, so the portfolio menu keeps the
		/// texts it received at construction.
		/// </summary>
		public void ApplyLocalizedText()
		{
			leftLabel.Text = Charting.Localization2.Translate("panel.PortfolioInstruments.leftLabel");
			rightLabel.Text = Charting.Localization2.Translate("panel.PortfolioInstruments.rightLabel");

			// The create button shows only its image, so its text is cleared and the wording lives
			// in the tooltip.
			createButton.Text = "";
			createButton.Tooltip = Charting.Localization2.Translate("panel.PortfolioInstruments.create.tooltip");

			listButton.Tooltip = Charting.Localization2.Translate("panel.PortfolioInstruments.listButton.Tooltip");

			if (instrumentsMenu != null)
			{
				for (int i = 0; i < instrumentsMenu.Items.Count; i++)
				{
					if (instrumentsMenu.Items[i].Tag is string)
					{
						instrumentsMenu.Items[i].Text = Charting.Localization2.Translate((string)instrumentsMenu.Items[i].Tag);
					}
				}
			}

			RebuildListButtonMenu();

			if (instrumentsTable != null)
			{
				instrumentsTable.HelpComment = currentPortfolio == null ? Charting.Localization2.Translate("panel.PortfolioInstruments.helpComment") as object : null;
			}
		}

		/// <summary>
		/// Cancels the menu while the table is hidden or its help text is shown. When no column is
		/// visible, or the column chooser is already open, the chooser is shown at the cursor in
		/// place of this menu. Otherwise Remove is enabled only when rows are selected.
		/// </summary>
		private void OnInstrumentsMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (instrumentsTable != null)
			{
				if (!instrumentsTable.Visible || instrumentsTable.HelpComment != null)
				{
					e.Cancel = true;
					return;
				}

				// Starts true and turns false at the first visible column, so it stays true only
				// when every column is hidden.
				bool hasInvisibleColumns = true;

				for (int i = 0; i < instrumentsTable.tableColumns.Count; i++)
				{
					if (instrumentsTable.tableColumns[i].Visible)
					{
						hasInvisibleColumns = false;
					}
				}

				if (hasInvisibleColumns || instrumentsTable.ColumnsMenu.Visible)
				{
					if (instrumentsTable.ColumnsMenu != null)
						instrumentsTable.ColumnsMenu.Show(System.Windows.Forms.Cursor.Position);

					e.Cancel = true;
					return;
				}

				if (removeInstrumentItem != null)
				{
					removeInstrumentItem.Enabled = instrumentsTable.SelectedRows.Count > 0;
				}
			}
		}
		/// <summary>
		/// Follows the same column-chooser logic as the instrument menu, without the checks for a
		/// hidden table or help text.
		/// </summary>
		private void OnPortfoliosMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (portfoliosTable != null)
			{
				bool hasInvisibleColumns = true;

				for (int i = 0; i < portfoliosTable.tableColumns.Count; i++)
				{
					if (portfoliosTable.tableColumns[i].Visible)
					{
						hasInvisibleColumns = false;
					}
				}

				if (hasInvisibleColumns || portfoliosTable.ColumnsMenu.Visible)
				{
					if (portfoliosTable.ColumnsMenu != null)
						portfoliosTable.ColumnsMenu.Show(System.Windows.Forms.Cursor.Position);

					e.Cancel = true;
					return;
				}

				if (removePortfolioItem != null)
				{
					removePortfolioItem.Enabled = portfoliosTable.SelectedRows.Count > 0;
				}
			}
		}
		private void OnAddInstrumentClick(object tsender, EventArgs e)
		{
			// Reuses the lookup flow; the null sender and arguments are not read there.
			OnFromLookupClick(null, null);
		}
		/// <summary>
		/// Removes each selected instrument row and its description from the current portfolio,
		/// then calls Create once for the whole batch. Exceptions are logged instead of raised, so
		/// removals done before a failure stay in effect.
		/// </summary>
		private void OnRemoveInstrumentClick(object tsender, System.EventArgs e)
		{
			if (currentPortfolio == null)
				return;
			try
			{
				System.Collections.ArrayList aList = instrumentsTable.SelectedRows;

				for (int i = 0; i < aList.Count; i++)
				{
					// Only instrument items are handled; any other selected object is skipped.
					if (aList[i] is InstrumentTableItem)
					{
						InstrumentTableItem elementInfor = (InstrumentTableItem)aList[i];

						instrumentsTable.RemoveRow(elementInfor.ItemId);

						if (elementInfor.GetCurrentInstrument() != null)
						{
							((Instruments2.IPortfolioEditor)currentPortfolio).RemoveInstrument(elementInfor.GetCurrentInstrument().InstrumentDescription);
						}

						// The selected portfolio row resubscribes after each removed instrument,
						// not once after the loop.
						if (portfoliosTable.SelectedTableRows.Count > 0)
							(portfoliosTable.SelectedTableRows[0].Item as PortfolioTableItem).Resubscribe();
					}
				}

				isUpdating = true;
				((Instruments2.IPortfolioEditor)currentPortfolio).Create();
				isUpdating = false;
			}
			catch (Exception x)
			{
				com.TalnoNor.Trading.util.Utils.LogException(x, "PortfolioControl::RemoveInstrument_Click");
			}
		}
		private void OnRemovePortfolioClick(object tsender, System.EventArgs e)
		{
			try
			{
				// Each selected portfolio goes through RemovePortfolio, so the user may be asked
				// to confirm once per non-empty portfolio.
				System.Collections.ArrayList aList = portfoliosTable.SelectedRows;

				for (int i = 0; i < aList.Count; i++)
				{
					RemovePortfolio((aList[i] as PortfolioTableItem).Portfolio);
				}

			}
			catch (Exception x)
			{
				com.TalnoNor.Trading.util.Utils.LogException(x, "PortfolioControl::RemovePortfolio_Click");
			}
		}
		private void OnPortfolioButtonItem(ITableItem item, int index)
		{
			// Column 2 is the remove button column; clicks on other button cells are ignored.
			if (index == 2)
			{
				RemovePortfolio((item as PortfolioTableItem).Portfolio);
			}
		}
		private void OnPortfolioAfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			// The returned task is not awaited, so this handler returns before a rename completes.
			HandlePortfolioEditAsync(sender, item, index, value, comboIndex);
		}
		/// <summary>
		/// Only column 0, the name, triggers a rename; edits in other columns only refresh the row,
		/// and empty values are dropped first. A name matching another row's portfolio, compared
		/// case-insensitively, is rejected, while a match on the row itself passes, e.g. renaming
		/// "abc" to "ABC". The name is uppercased before renaming, and a non-empty answer from
		/// RenameInstrument is shown to the user as an error.
		/// </summary>
		private async Task HandlePortfolioEditAsync(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			if (item is PortfolioTableItem)
			{
				if (value != null && !string.IsNullOrEmpty(value.ToString()))
				{
					if (index == 0)
					{
						PortfolioTableItem group = item as PortfolioTableItem;
						QuickTableControls.TableRow edittingRow = portfoliosTable.Rows.Find(m => (m.Item as PortfolioTableItem)?.Portfolio != null && string.Equals((m.Item as PortfolioTableItem).Portfolio.DisplayName, value.ToString(), StringComparison.OrdinalIgnoreCase));
						if (value.ToString() == "" || edittingRow != null && edittingRow != (item as PortfolioTableItem).Row)
						{
							AdvancedMessageBox.ShowErrorDialog("This Portfolio name alredy exists, or is empty.", Charting.Localization2.Translate("panel.portfolioInstruments"));
						}
						else
						{
							string answer = await global::Charting.UserSession.Current.Portfolios().RenameInstrument(group.Portfolio, value.ToString().ToUpper());
							if (!string.IsNullOrEmpty(answer))
							{
								AdvancedMessageBox.ShowErrorDialog(answer, Charting.Localization2.Translate("panel.portfolioInstruments"));
							}
						}
					}
					else
					{
						(item as PortfolioTableItem).Row.RefreshColumns(item);
					}
					// The table repaints after any non-empty edit, whatever the rename outcome.
					portfoliosTable.RequestRepaint();
				}
			}
		}
		private void OnInstrumentButtonItem(ITableItem item, int index)
		{
			if (currentPortfolio == null)
				return;
			// Column 4 is the remove button; this single removal is followed directly by Create
			// and then a resubscribe of the selected portfolio row.
			if (index == 4)
			{
				InstrumentTableItem ie = (item as InstrumentTableItem);
				instrumentsTable.RemoveRow(ie.ItemId);

				if (ie.GetCurrentInstrument() != null)
				{
					((Instruments2.IPortfolioEditor)currentPortfolio).RemoveInstrument(ie.GetCurrentInstrument().InstrumentDescription);
				}

				isUpdating = true;
				((Instruments2.IPortfolioEditor)currentPortfolio).Create();
				isUpdating = false;

				if (portfoliosTable.SelectedTableRows.Count > 0)
					(portfoliosTable.SelectedTableRows[0].Item as PortfolioTableItem).Resubscribe();
			}
		}

		/// <summary>
		/// Column 0 swaps the row's instrument. It rejects an instrument already in the portfolio,
		/// or one whose display name equals the portfolio's own. Column 1 sets the weight, and a
		/// zero weight is ignored. Every accepted change is followed by Create, and every edit,
		/// even a rejected one, ends with a row refresh, a repaint and a resubscribe.
		/// </summary>
		protected virtual void list2_AfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			if (currentPortfolio == null)
				return;

			InstrumentTableItem infoRow = item as InstrumentTableItem;
			switch (index)
			{
				case 0:
					{
						Trading.Orders.IInstrument ins = ((InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument(value as InstrumentDescription);
						// Choosing the same instrument again, or a description the cache cannot
						// resolve, changes nothing.
						if (ins != null && infoRow.GetCurrentInstrument() != ins)
						{
							if (((Instruments2.IPortfolioEditor)currentPortfolio).GetInstrumentDescriptions().Contains(ins.InstrumentDescription))
							{
								AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.PortfolioInstruments.AlreadyExists"), Charting.Localization2.Translate("panel.portfolioInstruments"));
							}
							else if (currentPortfolio.DisplayName == ins.DisplayName)
							{
								AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.PortfolioInstruments.CurrentPortfolio"), Charting.Localization2.Translate("panel.portfolioInstruments"));
							}
							else
							{
								isUpdating = true;
								try
								{
									infoRow.SetInstrument(ins);
									((Instruments2.IPortfolioEditor)currentPortfolio).Create();
								}
								finally
								{
									isUpdating = false;
								}
							}
						}
						break;
					}
				case 1:
					{
						// The cell style set in SetEditingInfo limits weights to the range
						// -1,000,000 to 1,000,000.
						if (infoRow.Portfolio != null && infoRow.GetCurrentInstrument() != null && (double)value != 0)
						{
							isUpdating = true;
							try
							{
								((Instruments2.IPortfolioEditor)infoRow.Portfolio).SetWeight(infoRow.GetCurrentInstrument().InstrumentDescription, (double)value);
								((Instruments2.IPortfolioEditor)currentPortfolio).Create();
							}
							finally
							{
								isUpdating = false;
							}
						}
						break;
					}
			}
			infoRow.Row.RefreshColumns(infoRow);
			instrumentsTable.RequestRepaint();
			if (portfoliosTable.SelectedTableRows.Count > 0)
				(portfoliosTable.SelectedTableRows[0].Item as PortfolioTableItem).Resubscribe();
		}
		/// <summary>
		/// Creates a portfolio through the session and sets its destination panel. It then adds and
		/// styles the portfolio's row and makes that row the only selected one. The try/finally
		/// clears isUpdating even when creation throws.
		/// </summary>
		protected virtual void newGroupBI_Click(object sender, EventArgs e)
		{
			isUpdating = true;
			try
			{
				Trading.Orders.PortfolioInstrument toAdd = global::Charting.UserSession.Current.Portfolios().CreateInstrument(false);
				SetMultiInstrumentDestinationPanel(toAdd);
				PortfolioTableItem newGroup = new PortfolioTableItem(toAdd);
				portfoliosTable.GetOrCreateRow(newGroup);
				SetEditingInfo(newGroup.Row);
				portfoliosTable.ClearSelectedItems();
				portfoliosTable.SelectItem(newGroup.Row);
			}
			finally
			{
				isUpdating = false;
			}
		}
		/// <summary>
		/// Populate shows only portfolios for which this returns false, which by default means a
		/// destination panel of Trading; subclasses that change it should keep
		/// SetMultiInstrumentDestinationPanel consistent with it.
		/// </summary>
		protected virtual bool SkipMultiInstrumentCondition(Trading.Orders.PortfolioInstrument mlt)
		{
			return mlt.DestinationPanelValueProperty != com.TalnoNor.Trading.cache.DestinationPanel.Trading;
		}
		/// <summary>
		/// 	by default, if we create new portfolio via manager panel, route is Trading, but can be set here, if some other is needed 
		/// </summary>
		/// <param name="mlt"></param>
		protected virtual void SetMultiInstrumentDestinationPanel(Trading.Orders.PortfolioInstrument mlt)
		{
			mlt.DestinationPanelValueProperty = com.TalnoNor.Trading.cache.DestinationPanel.Trading;
		}
		private void RemoveSelectedPortfolio()
		{
			RemovePortfolio(SelectedPortfolio);
		}
		/// <summary>
		/// Asks for confirmation only when needConfirm is set and the portfolio has at least one
		/// instrument; Cancel aborts and any other result proceeds, so an empty portfolio is
		/// removed without asking.
		/// </summary>
		protected void RemovePortfolio(Trading.Orders.PortfolioInstrument portfolio, bool needConfirm = true)
		{
			if (needConfirm && ((Instruments2.IPortfolioEditor)portfolio).GetInstrumentDescriptions() != null && ((Instruments2.IPortfolioEditor)portfolio).GetInstrumentDescriptions().Count > 0 &&
				AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("panel.PortfolioInstruments.AreYouSureToRemove") + " " + portfolio.ToString() + "?", Charting.Localization2.Translate("panel.PortfolioInstruments.confirmation"), System.Windows.Forms.MessageBoxButtons.OKCancel, com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.None, true, null, null, true, "", MessageBoxOptions.None) == System.Windows.Forms.DialogResult.Cancel)
			{
				return;
			}
			isUpdating = true;

			try
			{
				// Unregistering comes first, so if finding or removing the row then fails, the
				// portfolio is already gone from the session.
				global::Charting.UserSession.Current.Portfolios().Unregister(portfolio);
				// The row is matched by portfolio reference. Any exception here is logged, and a
				// missing row leaves the list unchanged.
				portfoliosTable.RemoveRow(portfoliosTable.Rows.Find(m => (m.Item as PortfolioTableItem).Portfolio == portfolio).Item.ItemId);
			}
			catch (Exception x)
			{
				com.TalnoNor.Trading.util.Utils.LogException(x, "PortfolioControl::RemovePortfolio");
			}
			finally
			{
				isUpdating = false;
			}
		}

		/// <summary>
		/// Refills the portfolio table from the session. It skips portfolios flagged to skip symbol
		/// registration and those excluded by SkipMultiInstrumentCondition. The previous selection
		/// is found again by reference. If it is gone, the first row is selected, and with no rows
		/// SelectedPortfolio is cleared. Finally every row resubscribes.
		/// </summary>
		public virtual void Populate()
		{
			Trading.Orders.PortfolioInstrument prtf = SelectedPortfolio; //сейвим выделенный, чтобы его найти потом после очистки

			portfoliosTable.ResetRows();

			Trading.Orders.PortfolioInstrument group = null;
			for (int i = 0; i < global::Charting.UserSession.Current.Portfolios().Instruments.Count; i++)
			{
				group = global::Charting.UserSession.Current.Portfolios().Instruments[i];
				if (!group.SkipSymbolRegistration && !SkipMultiInstrumentCondition(group))
				{
					PortfolioTableItem newGroup = new PortfolioTableItem(group);
					portfoliosTable.GetOrCreateRow(newGroup);
					SetEditingInfo(newGroup.Row);
				}
			}

			// Becomes true only when the previously selected portfolio is still listed and has
			// been selected again.
			bool needToSelect = false;
			if (prtf != null)
				foreach (QuickTableControls.TableRow r in portfoliosTable.Rows)
					if ((r.Item as PortfolioTableItem).Portfolio == prtf)
					{
						portfoliosTable.SelectItem(r);
						needToSelect = true;
						break;
					}

			if (!needToSelect)
				if (portfoliosTable.Rows != null && portfoliosTable.Rows.Count > 0)
					portfoliosTable.SelectItem(portfoliosTable.Rows[0]);
				else
					SelectedPortfolio = null;

			foreach (QuickTableControls.TableRow r in portfoliosTable.Rows)
				(r.Item as PortfolioTableItem).Resubscribe();
		}
		/// <summary>
		/// Keeps the instrument pane in step with the left table: the first selected row's
		/// portfolio becomes SelectedPortfolio, and no selection clears it. Exceptions from the
		/// rebuild are logged, and the list button is then enabled by whether a portfolio ended up
		/// set.
		/// </summary>
		private void OnPortfolioSelectionChanged(object sender, EventArgs e)
		{
			try
			{
				if (portfoliosTable != null && portfoliosTable.SelectedTableRows.Count > 0)
				{
					SelectedPortfolio = (portfoliosTable.SelectedTableRows[0].Item as PortfolioTableItem).Portfolio;
				}
				else
				{
					SelectedPortfolio = null;
				}
			}
			catch (Exception x)
			{
				com.TalnoNor.Trading.util.Utils.LogException(x, "PortfolioControl::OnPortfolioSelectionChanged");
			}

			listButton.Enabled = SelectedPortfolio != null;
		}
		private void OnPortfoliosReset(object sender, EventArgs e)
		{
			SetupPortfolioColumns();
		}
		private void SetupPortfolioColumns()
		{
			// Column 2 is the remove button column, kept at a fixed width and placed at display
			// position 5.
			portfoliosTable.tableColumns[2].IsFixedWidth = true;
			portfoliosTable.tableColumns[2].DisplayIndex = 5;
		}
		/// <summary>
		/// Styles the cells of a new row and sets every styled cell disabled. Instrument rows get a
		/// column 0 style with SortType AllInstruments and a column 1 numeric style with two
		/// decimals. They also get the remove images in column 4. Portfolio rows get a default
		/// column 0 style and the remove images in column 2. Null rows or items return early, and
		/// exceptions are logged.
		/// </summary>
		protected virtual void SetEditingInfo(QuickTableControls.TableRow row)
		{
			try
			{
				if (row == null || row.Item == null)
					return;

				if (row.Item is InstrumentTableItem)
				{
					QuickTableControls.CellStyle itemColumnType = new QuickTableControls.CellStyle();
					itemColumnType.Kind = 55;
					row.Cells[0, true].Style = itemColumnType;
					itemColumnType.SortType = Data2.InstrumentSortType.AllInstruments;
					row.Cells[0, true].IsEnabled = false;

					itemColumnType = new QuickTableControls.CellStyle();
					itemColumnType.Kind = 1;
					itemColumnType.Minimum = new decimal(-1000000);
					itemColumnType.Maximum = new decimal(1000000);
					// This decimal constructor takes the value 1 with scale 2, giving a step of
					// 0.01.
					itemColumnType.Increment = new decimal(1, 0, 0, false, 2);
					itemColumnType.DecimalPlaces = 2;
					row.Cells[1, true].Style = itemColumnType;
					row.Cells[1, true].IsEnabled = false;

					itemColumnType = new QuickTableControls.CellStyle();
					itemColumnType.Kind = 174;
					itemColumnType.Image = removeImage;
					itemColumnType.HoverImage = removeHoverImage;
					row.Cells[4, true].Style = itemColumnType;
					row.Cells[4, true].IsEnabled = false;

					if (portfoliosTable.SelectedTableRows.Count > 0)
						(portfoliosTable.SelectedTableRows[0].Item as PortfolioTableItem).Resubscribe();

				}

				if (row.Item is PortfolioTableItem)
				{
					QuickTableControls.CellStyle itemColumnType = new QuickTableControls.CellStyle();
					row.Cells[0, true].Style = itemColumnType;
					row.Cells[0, true].IsEnabled = false;

					itemColumnType = new QuickTableControls.CellStyle();
					itemColumnType.Kind = 174;
					itemColumnType.Image = removeImage;
					itemColumnType.HoverImage = removeHoverImage;
					row.Cells[2, true].Style = itemColumnType;
					row.Cells[2, true].IsEnabled = false;

					(row.Item as PortfolioTableItem).Resubscribe();
				}
			}
			catch (Exception x)
			{
				com.TalnoNor.Trading.util.Utils.LogException(x);
			}
		}
		public void Empty()
		{

		}
		/// <summary>
		/// Flushes pending updates to both tables; instrument aggregates are recalculated only
		/// while reordering is allowed.
		/// </summary>
		public void CommitEdits()
		{
			if (instrumentsTable != null)
			{
				instrumentsTable.ProcessUpdates();
				if (instrumentsTable != null && instrumentsTable.AllowReorder)
				{
					instrumentsTable.UpdateAggregates();
				}
			}
			if (portfoliosTable != null)
			{
				portfoliosTable.ProcessUpdates();
			}
		}
		/// <summary>
		/// Устанавливает последнюю тему оформления.
		/// </summary>
		public void ThemeChanged()
		{
			// Reloads the remove icons into the fields and writes them into the remove cells of
			// existing rows, column 4 for instruments and column 2 for portfolios; rows added
			// later pick them up through SetEditingInfo.
			com.TalnoNor.Trading.Theme theme = AppContext2.Instance.ThemeColors;

			removeImage = theme.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
			removeHoverImage = theme.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);


			var addImg = theme.GetBitmap("common_icons.16x16_icon_add.png", false);
			var addOverImg = theme.GetBitmap("common_icons.16x16_icon_add_hovered.png", false);
			var addDisabledImg = theme.GetBitmap("common_icons.16x16_icon_add_disabled.png", false);
			AdvancedControls.ButtonStyleMap buttonStyle = AdvancedControls.ButtonStyleMap.Get(com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard);
			// The same add-icon style is applied to the create button and the list button.
			buttonStyle.SetImages(addImg, addOverImg, addOverImg, addDisabledImg);
			createButton.ApplyStyles(buttonStyle);

			if ((object)listButton != null)
				listButton.ApplyStyles(buttonStyle);

			com.TalnoNor.Trading.ThemeColors colors = theme.Colors;

			BackColor = colors.Window_BackgroundColor;

			leftTopPanel.BackColor = colors.TableHeaderBackColor;
			rightTopPanel.BackColor = colors.TableHeaderBackColor;

			leftTopPanel.SetBorderColors(colors.PortfolioControl_TableBorderColor, System.Drawing.Color.Empty);
			rightTopPanel.SetBorderColors(colors.PortfolioControl_TableBorderColor, System.Drawing.Color.Empty);

			if (instrumentsTable != null)
			{
				instrumentsTable.ThemeChanged();

				instrumentsTable.SeparatorColor = colors.PortfolioControl_TableBorderColor;

				foreach (QuickTableControls.TableRow row in instrumentsTable.Rows)
				{
					if (row.Item != null && row.Cells[4, true].Style != null)
					{
						row.Cells[4, true].Style.Image = removeImage;
						row.Cells[4, true].Style.HoverImage = removeHoverImage;
					}
				}
			}

			if (portfoliosTable != null)
			{
				portfoliosTable.ThemeChanged();

				portfoliosTable.SeparatorColor = colors.PortfolioControl_TableBorderColor;

				foreach (QuickTableControls.TableRow row in portfoliosTable.Rows)
				{
					if (row.Item != null && row.Cells[2, true].Style != null)
					{
						row.Cells[2, true].Style.Image = removeImage;
						row.Cells[2, true].Style.HoverImage = removeHoverImage;
					}
				}
			}
			verticalSplitter?.ThemeChanged();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removes the favorites subscription made in the constructor, so the
				// application-wide hot words source stops calling RebuildListButtonMenu on this
				// control after disposal.
				Charting.AppContext.Instance.HotWords().FavoritesChanged -= RebuildListButtonMenu;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the right header strip only, not the whole right pane.
		/// </summary>
		public System.Windows.Forms.Panel GetRightPanel() { return rightTopPanel; }

		/// <summary>
		/// Builds the fixed layout: a left pane holding a header label, the portfolio table host
		/// and a bottom strip with the create button; a 5-pixel splitter; and a right pane holding
		/// a header and a bottom strip for the list button. The instrument table is added to the
		/// right pane by the constructor. Controls are added to this control with the fill pane
		/// first, because Windows Forms docks the last-added control first; the left pane therefore
		/// takes the edge and the right pane fills what remains.
		/// </summary>
		private void InitializeComponent()
		{
			createButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();

			leftTopPanel = new AdvancedControls.AdvancedPanel();
			leftBottomPanel = new AdvancedControls.AdvancedPanel();
			rightTopPanel = new AdvancedControls.AdvancedPanel();
			rightPanel = new System.Windows.Forms.Panel();
			verticalSplitter = new Controls2.AdvancedSplitter();
			leftPanel = new System.Windows.Forms.Panel();
			leftTablePanel = new System.Windows.Forms.Panel();
			leftLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			rightLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			rightBottomPanel = new AdvancedControls.AdvancedPanel();
			leftTopPanel.SuspendLayout();
			leftBottomPanel.SuspendLayout();
			rightTopPanel.SuspendLayout();
			rightPanel.SuspendLayout();
			leftPanel.SuspendLayout();
			SuspendLayout();
			// 
			// createButton
			// 
			createButton.Cursor = System.Windows.Forms.Cursors.Hand;
			createButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			createButton.Location = new System.Drawing.Point(0, 0);
			createButton.Name = "createButton";
			createButton.Size = new System.Drawing.Size(25, 25);
			createButton.TabIndex = 0;
			createButton.TabStop = true;
			createButton.MainButtonGroupLocation = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.Right;
			createButton.Click += newGroupBI_Click;
			createButton.TooltipDirection = AdvancedControls.TooltipPlacement.down;
			// 
			// leftTopPanel
			// 
			leftTopPanel.Controls.Add(leftLabel);
			leftTopPanel.Padding = new System.Windows.Forms.Padding(1, 1, 1, 0);
			leftTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
			leftTopPanel.Name = "leftTopPanel";
			leftTopPanel.Height = 24;
			leftTopPanel.TabIndex = 0;
			// 
			// leftBottomPanel
			// 
			leftBottomPanel.Controls.Add(createButton);
			leftBottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			leftBottomPanel.Name = "leftBottomPanel";
			leftBottomPanel.Height = 25;
			// 
			// rightTopPanel
			// 
			rightTopPanel.Controls.Add(rightLabel);
			rightTopPanel.Padding = new System.Windows.Forms.Padding(1, 1, 1, 0);
			rightTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
			rightTopPanel.Name = "rightTopPanel";
			rightTopPanel.Height = 24;
			rightTopPanel.TabIndex = 2;
			// 
			// rightBottomPanel
			// 
			rightBottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			rightBottomPanel.Height = 25;
			rightBottomPanel.Name = "rightBottomPanel";
			// 
			// rightPanel
			// 
			rightPanel.Controls.Add(rightTopPanel);
			rightPanel.Controls.Add(rightBottomPanel);
			rightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			rightPanel.Name = "rightPanel";
			rightPanel.TabIndex = 0;
			// 
			// verticalSplitter
			// 
			verticalSplitter.Location = new System.Drawing.Point(150, 0);
			verticalSplitter.Name = "verticalSplitter";
			verticalSplitter.Size = new System.Drawing.Size(5, 305);
			verticalSplitter.TabIndex = 51;
			verticalSplitter.TabStop = false;
			// 
			// leftPanel
			// 
			leftPanel.Controls.Add(leftTablePanel);
			leftPanel.Controls.Add(leftTopPanel);
			leftPanel.Controls.Add(leftBottomPanel);
			leftPanel.Dock = System.Windows.Forms.DockStyle.Left;
			leftPanel.Width = 150;
			leftPanel.Name = "leftPanel";
			leftPanel.TabIndex = 2;
			// 
			// leftTablePanel
			// 
			leftTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			leftTablePanel.Name = "leftTablePanel";
			leftTablePanel.TabIndex = 3;
			// 
			// leftLabel
			// 
			leftLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			leftLabel.Name = "leftLabel";
			leftLabel.TabIndex = 3;
			leftLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			leftLabel.WordWrap = false;
			leftLabel.AutoEllipsis = true;
			// 
			// rightLabel
			// 
			rightLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			rightLabel.Name = "rightLabel";
			rightLabel.TabIndex = 4;
			rightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			rightLabel.WordWrap = false;
			rightLabel.AutoEllipsis = true;
			// 
			// PortfolioControl
			// 
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			Controls.Add(rightPanel);
			Controls.Add(verticalSplitter);
			Controls.Add(leftPanel);
			Name = "PortfolioControl";
			Size = new System.Drawing.Size(795, 305);
			leftTopPanel.ResumeLayout(false);
			leftBottomPanel.ResumeLayout(false);
			rightTopPanel.ResumeLayout(false);
			rightPanel.ResumeLayout(false);
			leftPanel.ResumeLayout(false);
			ResumeLayout(false);

		}
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton createButton;
		private AdvancedControls.AdvancedPanel leftTopPanel;
		private AdvancedControls.AdvancedPanel leftBottomPanel;
		private AdvancedControls.AdvancedPanel rightTopPanel;
		private System.Windows.Forms.Panel rightPanel;
		private Controls2.AdvancedSplitter verticalSplitter;
		private System.Windows.Forms.Panel leftPanel;
		private System.Windows.Forms.Panel leftTablePanel;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel leftLabel;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel rightLabel;
		private AdvancedControls.AdvancedPanel rightBottomPanel;

		/// <summary>
		/// The portfolio whose instruments are shown; it is assigned only through the
		/// SelectedPortfolio setter.
		/// </summary>
		private Trading.Orders.PortfolioInstrument currentPortfolio;
		private QuickTableControls.QuickTable instrumentsTable;
		private QuickTableControls.QuickTable portfoliosTable;
		private ChartActionToolStrip instrumentsMenu;
		private ChartActionToolStrip portfoliosMenu;
		private System.Windows.Forms.ToolStripMenuItem removeInstrumentItem;
		private System.Windows.Forms.ToolStripMenuItem removePortfolioItem;
		private System.Windows.Forms.ToolStripMenuItem fromLookupMenuItem;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton listButton;
		private List<InstrumentDescription> lastAddedInstruments;
		/// <summary>
		/// Set true around portfolio edits made by this control; it is internal, so code elsewhere
		/// in the assembly can read it.
		/// </summary>
		internal bool isUpdating;
		/// <summary>
		/// Current theme's remove icons, replaced in ThemeChanged and copied into remove cells by
		/// SetEditingInfo.
		/// </summary>
		private System.Drawing.Bitmap removeImage;
		private System.Drawing.Bitmap removeHoverImage;

	}
}
