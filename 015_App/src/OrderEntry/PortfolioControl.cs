/*
 * Hosts a two-pane editor for portfolios: the left table lists the user's portfolios, and the
 * right table lists the instruments of the portfolio whose row is selected first. Selecting a left
 * row sets CurrentPortfolio, which rebuilds the right table from that portfolio's instruments and
 * raises SelectionChanged. Instruments come from the symbol lookup or from a watchlist picked
 * under the lookup button, and they are resolved through the instrument cache before being added.
 * Every change to a portfolio's instruments or weights is followed by a Create call on it. The
 * lookup menu is rebuilt each time the watchlist store reports a change, and that listener is
 * removed again in Dispose.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using HotKeys;
using Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using QuickTables;
using LorbeVik.Cache.Instruments;
using AccountLookup;
using AppSettings;
using Calendar;
using Grid;
using InstrumentLookup;
using Localization;
using RssManagement;
using AppContext = AppContext2.AppContext;
using SelectionMode = QuickTables.SelectionMode;
using Splitter = AppSettings.Splitter;
namespace OrderEntry
{
    /// <summary>
    /// Rows of portfoliosTable carry PortfolioGroupItem objects and rows of instrumentsTable carry
    /// PortfolioInstrumentItem objects, and the handlers below cast row items to those types
    /// without checking. The portfolio table's column 2 and the instrument table's column 4 hold
    /// the remove buttons.
    /// </summary>
    public class PortfolioControl : UserControl, ILocalizable
    {
        private AdvancedButton lookupButton;
        private ToolStripMenuItem fromLookupMenuItem;
        /// <summary>
        /// Portfolio whose instruments fill instrumentsTable; null when no portfolio row is
        /// selected.
        /// </summary>
        private IPortfolio currentPortfolio;
        private QuickTable2 instrumentsTable;
        private AccountToolStrip instrumentsMenu;
        private AccountToolStrip portfoliosMenu;
        private ToolStripMenuItem removeInstrumentMenuItem;
        private ToolStripMenuItem removePortfolioMenuItem;
        private QuickTable2 portfoliosTable;
        private List<InstrumentDescription> pendingInstruments;
        /// <summary>
        /// Set to true while this control creates, changes or deletes portfolios, and reset in
        /// finally blocks where the code has them.
        /// </summary>
        private bool isUpdating;
        /// <summary>
        /// Remove-button images are kept in fields so SetEditingInfo can put them into new cell
        /// formats and ThemeChanged can swap them into rows that already exist.
        /// </summary>
        private Image removeImage;
        private Image removeHoverImage;
        private AdvancedButton createButton;
        private Panel leftTopPanel;
        private AdvancedPanel leftBottomPanel;
        private Panel rightTopPanel;
        private AdvancedPanel rightBottomPanel;
        private Splitter verticalSplitter;
        private Panel leftPanel;
        private Panel rightPanel;
        private Panel leftTablePanel;
        private AdvancedLabel leftLabel;
        private AdvancedLabel rightLabel;
        private Panel rightLabelPanel;

        /// <summary>
        /// Setter only: shows or hides both header strips together, the one holding the left label
        /// and the one holding the right label.
        /// </summary>
        public bool PanelsVisible
        {
            set
            {
                leftTopPanel.Visible = rightTopPanel.Visible = value;
            }
        }

        public IPortfolio CurrentPortfolio
        {
            get
            {
                return currentPortfolio;
            }

            // Any assignment, including null or the portfolio already shown, rebuilds
            // instrumentsTable from scratch and raises SelectionChanged.
            set
            {
                currentPortfolio = value;
                // The ShowTotals value is read before Clear and written back after it, so whatever
                // Clear does to it, the totals setting the table had before is kept.
                bool visible = instrumentsTable.ShowTotals;
                instrumentsTable.Clear();
                instrumentsTable.ShowTotals = visible;
                if (value != null)
                {
                    // A limit of -1 means no row limit. For example, with a limit of 50, a
                    // portfolio holding 60 instruments loads no rows at all and shows the
                    // throttling message instead. Null entries count toward the 60 even though
                    // they are never shown.
                    int total = WorkspaceRegistry.GetLimit("PORTFOLIOINSTRUMENTPANEL", Utils.LimitKind.Rows);
                    if (total == -1 || value.Instruments.Count <= total)
                    {
                        for (int i = 0; i < value.Instruments.Count; i++)
                        {
                            Instrument2 infor = value.Instruments[i];
                            if (infor != null)
                            {
                                // Each row item is bound to the portfolio being shown, and
                                // instruments that resolved to null are skipped without notice.
                                var param = CreatePortfolioInstrumentItem(CurrentPortfolio);
                                param.SetInstrument(infor);
                                instrumentsTable.AddItem(param);

                                // The row is found by reference to its item so that its cells get
                                // the instrument editors and remove button. SetEditingInfo also
                                // refreshes the selected portfolio row's subscriptions once for
                                // every instrument loaded.
                                SetEditingInfo(instrumentsTable.Rows.Find((m) => m.Item == param));
                            }
                        }
                    }
                    else
                    {
                        AdvancedMessageBox.ShowErrorMarshaled(Localizer.GetText("error.Throtling.Rows", new string[] { Utils.GetPanelTitle("PORTFOLIOINSTRUMENTPANEL") }, null), "Info");
                    }
                }

                // The help text appears only when no portfolio is shown, and
                // InstrumentsMenu_Opening uses a non-null EmptyText to keep the instrument menu
                // from opening.
                instrumentsTable.EmptyText = currentPortfolio == null ? Localizer.GetText("panel.PortfolioInstruments.helpComment") : null;
                SelectionChanged?.Invoke();
            }
        }

        public event ActionCallback SelectionChanged;

        public QuickTable2 InstrumentsTable
        {
            get { return instrumentsTable; }
        }

        /// <summary>
        /// Order matters here. Both menus and the remove images must exist before the tables and
        /// their rows are configured. InitializeComponent must run before the panels, the splitter
        /// and createButton are used. ThemeChanged and UpdateTexts run last because they touch both
        /// buttons and both tables.
        /// </summary>
        public PortfolioControl()
        {
            instrumentsMenu = new AccountToolStrip();
            portfoliosMenu = new AccountToolStrip();
            removeImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            removeHoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            InitializeComponent();
            portfoliosMenu.Renderer = instrumentsMenu.Renderer = ButtonImages.Current2();
            portfoliosTable = new QuickTable2
            {
                Name = "lqt"
            };
            // The table is initialized with a portfolio item that has no portfolio, which gives it
            // the portfolio column set. Column settings are applied before LoadLayout and applied
            // again on every ColumnsChanged event.
            portfoliosTable.Initialize(new PortfolioGroupItem(null), null);
            portfoliosTable.ColumnsChanged += new System.EventHandler<System.EventArgs>(PortfoliosTable_ColumnsChanged);
            portfoliosTable.AfterEdit += new QuickTable2.CellEditedHandler(PortfoliosTable_AfterEdit);
            portfoliosTable.AfterButton += new QuickTable2.CellButtonHandler(PortfoliosTable_AfterButton);
            portfoliosTable.SelectedRowsChanged += new System.EventHandler(PortfoliosTable_SelectedRowsChanged);
            portfoliosTable.Dock = DockStyle.Fill;
            portfoliosTable.FullRowSelect = true;
            portfoliosTable.ColumnHeadersVisible = false;
            portfoliosTable.AllowColumnReorder = false;
            portfoliosTable.RowSelectionMode = SelectionMode.MultiExtended;
            ConfigurePortfolioColumns();
            portfoliosTable.LoadLayout();
            portfoliosTable.ApplyStyle();
            portfoliosTable.AutoFitColumns = true;
            leftTablePanel.Controls.Add(portfoliosTable);
            // The instrument table is set up the same way, using the overridable item factory, so
            // a derived control's item type defines the columns.
            instrumentsTable = new QuickTable2();
            instrumentsTable.Initialize(this.CreatePortfolioInstrumentItem(null), null);
            instrumentsTable.AllowColumnReorder = false;
            instrumentsTable.KeyDown += InstrumentsTable_KeyDown;
            instrumentsTable.Dock = DockStyle.Fill;
            instrumentsTable.AutoFitColumns = true;
            instrumentsTable.FullRowSelect = true;
            // Columns are addressed by index: 0 is the instrument cell, 1 the weight and 4 the
            // remove button, which is moved to display position 5.
            instrumentsTable.tableColumns[0].Style = new ColumnStyle(false);
            instrumentsTable.tableColumns[4].DisplayIndex = 5;
            instrumentsTable.LoadLayout();
            instrumentsTable.ApplyStyle();
            rightPanel.Controls.Add(instrumentsTable);
            // Each menu item's Tag holds its localization key, which UpdateTexts uses to reload
            // the text.
            ToolStripMenuItem addInstrumentItem = new ToolStripMenuItem(Localizer.GetText("panel.PortfolioInstruments.menu.AddInstrument"))
            {
                Tag = "panel.PortfolioInstruments.menu.AddInstrument"
            };

            addInstrumentItem.Click += new System.EventHandler(AddInstrument_Click);
            instrumentsMenu.Items.Add(addInstrumentItem);
            ToolStripMenuItem removeInstrumentItem = new ToolStripMenuItem(Localizer.GetText("panel.PortfolioInstruments.menu.RemoveInstrument"))
            {
                Tag = "panel.PortfolioInstruments.menu.RemoveInstrument"
            };

            removeInstrumentItem.Click += new System.EventHandler(RemoveInstrument_Click);
            removeInstrumentMenuItem = removeInstrumentItem;
            instrumentsMenu.Items.Add(removeInstrumentItem);
            // The same menu is attached to the panel and to the table, so right-clicking either
            // opens it, subject to the checks in InstrumentsMenu_Opening.
            instrumentsMenu.Opening += new System.ComponentModel.CancelEventHandler(InstrumentsMenu_Opening);
            rightPanel.ContextMenuStrip = instrumentsMenu;
            instrumentsTable.ContextMenuStrip = instrumentsMenu;

            ToolStripMenuItem addPortfolioItem = new ToolStripMenuItem(Localizer.GetText("panel.PortfolioInstruments.menu.AddPortfolio"))
            {
                Tag = "panel.PortfolioInstruments.menu.AddPortfolio"
            };

            addPortfolioItem.Click += new System.EventHandler(this.newGroupBI_Click);
            portfoliosMenu.Items.Add(addPortfolioItem);
            ToolStripMenuItem removePortfolioItem = new ToolStripMenuItem(Localizer.GetText("panel.PortfolioInstruments.menu.RemovePortfolio"))
            {
                Tag = "panel.PortfolioInstruments.menu.RemovePortfolio"
            };

            removePortfolioItem.Click += new System.EventHandler(RemovePortfolio_Click);
            removePortfolioMenuItem = removePortfolioItem;
            portfoliosMenu.Items.Add(removePortfolioItem);
            portfoliosMenu.Opening += new System.ComponentModel.CancelEventHandler(PortfoliosMenu_Opening);
            leftPanel.ContextMenuStrip = portfoliosMenu;
            portfoliosTable.ContextMenuStrip = portfoliosMenu;

            // Bringing the Fill-docked table to the front makes WinForms dock it last, so it fills
            // only the space left between the top and bottom strips of the right panel.
            instrumentsTable.BringToFront();
            instrumentsTable.AfterEdit += new QuickTable2.CellEditedHandler(list2_AfterEditItem);
            instrumentsTable.AfterButton += new QuickTable2.CellButtonHandler(InstrumentsTable_AfterButton);
            // The remove-button column has a fixed width of 25 and cannot be sorted, so clicks on
            // it do not change the row order.
            instrumentsTable.tableColumns[4].FixedWidth = 25.0;
            instrumentsTable.tableColumns[4].Sortable = false;
            verticalSplitter.Width = 5;
            verticalSplitter.MinSize = 150;
            verticalSplitter.MinExtra = 150;
            verticalSplitter.SplitPosition = 150;
            // The lookup button opens its drop-down of sub items on click without drawing an
            // expand arrow. It stays disabled until PortfoliosTable_SelectedRowsChanged finds a
            // selected portfolio.
            lookupButton = new AdvancedButton();
            lookupButton.AdvancedButtonStyle = AdvancedButtonStyle.Normal;
            lookupButton.GroupLocation = AdvancedButtonGroupLocation.None;
            lookupButton.Bounds = new Rectangle(1, 1, 23, 23);
            lookupButton.AutoExpandOnClick = true;
            lookupButton.DontDrawAutoExpandArrow = true;
            this.lookupButton.ShowSubItems = true;
            lookupButton.Enabled = false;
            this.lookupButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.lookupButton.TooltipDirection = TooltipDirection2.Bottom;
            this.rightBottomPanel.Controls.Add(this.lookupButton);
            this.BuildLookupMenu();
            // The watchlist listener keeps the drop-down matching the stored watchlists; Dispose
            // removes it.
            AppContext.CurrentUser().GetWatchlistStore().AddChangedListener(new ActionCallback(this.BuildLookupMenu));
            this.ThemeChanged();
            this.UpdateTexts();
        }

        /// <summary>
        /// Factory used for every instrument row and for the table's column template; overriding it
        /// changes the row type everywhere in this control.
        /// </summary>
        protected virtual PortfolioInstrumentItem CreatePortfolioInstrumentItem(IPortfolio mlt)
        {
            return new PortfolioInstrumentItem(mlt);
        }

        private void InstrumentsTable_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the lookup drop-down from scratch: first the symbol-lookup entry, then a
        /// separator only if at least one watchlist exists, then one item per watchlist with the
        /// WatchlistGroup in its Tag. The fromLookupMenuItem field is replaced on every rebuild.
        /// </summary>
        private void BuildLookupMenu()
        {
            this.lookupButton.ClearDropDownItems();
            this.fromLookupMenuItem = new ToolStripMenuItem(Localizer.GetText("panel.watchlist.menu.FromLookup"))
            {
                Tag = "panel.watchlist.menu.FromLookup"
            };
            this.fromLookupMenuItem.Click += new System.EventHandler(this.FromLookupMenuItem_Click);
            this.lookupButton.DropDownItems.Add(this.fromLookupMenuItem);
            List<WatchlistGroup> list = WatchlistGroup.FromSettings(AppContext.CurrentUser().GetWatchlistStore().GetWatchlists());
            if (list.Count > 0)
            {
                this.lookupButton.DropDownItems.Add(new ToolStripSeparator());
            }
            foreach (WatchlistGroup watchlist in list)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(watchlist.Name)
                {
                    Tag = watchlist
                };
                item.Click += new System.EventHandler(WatchlistMenuItem_Click);
                this.lookupButton.DropDownItems.Add(item);
            }
            this.lookupButton.Refresh();
        }

        /// <summary>
        /// Empty watchlists do nothing. Otherwise all of the watchlist's instruments go through the
        /// same add path as a lookup selection, without the summary message.
        /// </summary>
        private void WatchlistMenuItem_Click(object sender, System.EventArgs e)
        {
            if (sender is ToolStripMenuItem && (sender as ToolStripMenuItem).Tag is WatchlistGroup)
            {
                WatchlistGroup watchlist = (sender as ToolStripMenuItem).Tag as WatchlistGroup;
                if (watchlist != null && watchlist.Instruments.Count > 0)
                {
                    SetSelectedGroupInstruments(watchlist.Instruments, showMessage: false);
                }
            }
        }

        /// <summary>
        /// The lookup dialog returns the chosen instruments, and adding them is deferred to the UI
        /// thread through a three-element argument array. AddInstrument_Click calls this with null
        /// sender and args, which the method does not use.
        /// </summary>
        private void FromLookupMenuItem_Click(object sender, System.EventArgs e)
        {
            List<InstrumentDescription> instrumentsList = AdvancedSymbolLookupDropDownForm.SelectInstruments(InstrumentProvider.Create(InstrumentScope.All, null), this.FindForm(), true, null, false, true, LookupDisplayMode.FullDropDown);
            if (instrumentsList.Count > 0)
            {
                Utils.RunOnUiThread(new DeferredCallback(new WaitCallback(this.AddInstrumentsCallback), new object[3] { instrumentsList, null, false }));
            }
        }
        private void AddInstrumentsCallback(object obj)
        {
            if (obj == null)
            {
                return;
            }
            // Only element 0 of the array, the instrument list, is read; a null or empty list ends
            // the call.
            var param = (obj as Array)?.GetValue(0) as List<InstrumentDescription>;
            if (param == null || param.Count == 0)
            {
                return;
            }
            SetSelectedGroupInstruments(param);
        }
        /// <summary>
        /// Adds each listed instrument to the portfolio of the first selected left row, but only if
        /// no row limit is exceeded. If no portfolio row is selected, nothing is added.
        /// </summary>
        private void SetSelectedGroupInstruments(List<InstrumentDescription> list, bool showMessage = false)
        {
            pendingInstruments = list;
            if (portfoliosTable.SelectedRows.Count != 0)
            {
                int source = 0;
                int num = 0;
                IPortfolio pc = (portfoliosTable.SelectedRows[0].Item as PortfolioGroupItem).Portfolio;
                int total = WorkspaceRegistry.GetLimit("PORTFOLIOINSTRUMENTPANEL", Utils.LimitKind.Rows);
                // The whole batch is refused when it would exceed the row limit, even if some
                // entries would be skipped as duplicates. For example, with a limit of 50, 45
                // existing rows and 10 incoming instruments, 55 > 50, so none are added.
                if (total != -1 && list.Count + InstrumentsTable.RowCount > total)
                {
                    AdvancedMessageBox.ShowErrorMarshaled(Localizer.GetText("error.Throtling.Rows", new string[] { Utils.GetPanelTitle("PORTFOLIOINSTRUMENTPANEL") }, null), "Info");
                    return;
                }
                // Each entry ends up in one of three counts: num when the cache cannot resolve it,
                // source when it is already in the portfolio or is itself a portfolio, and
                // otherwise added to the portfolio and to the table as a new row.
                for (int i = 0; i < list.Count; i++)
                {
                    Instrument2 instrument = ((IInstrumentResolver)AppContext.CurrentUser().TradingCache.GetInstrumentCache()).FindInstrument(list[i]);
                    if (instrument
                        == null)
                    {
                        num++;
                    }
                    else if (((IInstrumentGroup)pc).GetInstruments().Contains(instrument?.InstrumentDescription) || instrument is IPortfolio)
                    {
                        source++;
                    }
                    else
                    {
                        isUpdating = true;
                        try
                        {
                            ((IInstrumentGroup)CurrentPortfolio).AddInstrument(instrument?.InstrumentDescription);
                        }
                        finally
                        {
                            isUpdating = false;
                        }

                        PortfolioInstrumentItem item = CreatePortfolioInstrumentItem(pc);
                        item.SetInstrument(instrument);
                        instrumentsTable.AddItem(item);
                        SetEditingInfo(item.Row);
                    }
                }

                // The summary reports added, skipped and unresolved counts. For example, 10
                // entries with 2 already present and 1 unresolved report 7 added.
                if (showMessage)
                {
                    AdvancedMessageBox.ShowErrorMarshaled(Localizer.GetText("PortfolioControl.AddingInstrument.Message", new string[] { (list.Count
                        - source - num).ToString(), source.ToString(), num.ToString() }, null), Localizer.GetText("panel.portfolioInstruments"));
                }
            }

            ((IInstrumentGroup)CurrentPortfolio).Create();
        }
        /// <summary>
        /// Reloads every visible string from the localizer. The instrument menu items are reloaded
        /// by their Tag keys, and the lookup menu is rebuilt so its entry text is reloaded too.
        /// </summary>
        public void UpdateTexts()
        {
            leftLabel.Text = Localizer.GetText("panel.PortfolioInstruments.leftLabel");
            rightLabel.Text = Localizer.GetText("panel.PortfolioInstruments.rightLabel");
            // createButton shows only its add icon, so its text is cleared and its tooltip carries
            // the label.
            createButton.Text = "";
            createButton.Tooltip = Localizer.GetText("panel.PortfolioInstruments.create.tooltip");
            lookupButton.Tooltip = Localizer.GetText("panel.PortfolioInstruments.listButton.Tooltip");
            if (instrumentsMenu != null)
            {
                for (int i = 0; i < instrumentsMenu.Items.Count; i++)
                {
                    if (instrumentsMenu.Items[i].Tag is string)
                    {
                        instrumentsMenu.Items[i].Text = Localizer.GetText(instrumentsMenu.Items[i].Tag as string);
                    }
                }
            }

            this.BuildLookupMenu();
            if (instrumentsTable != null)
            {
                instrumentsTable.EmptyText = currentPortfolio == null ? Localizer.GetText("panel.PortfolioInstruments.helpComment") : null;
            }
        }
        /// <summary>
        /// The menu is cancelled when the table is hidden or showing its help text, meaning no
        /// portfolio is selected. When every column is hidden, or the column chooser is already
        /// open, the column chooser is shown at the cursor instead.
        /// </summary>
        private void InstrumentsMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (instrumentsTable != null)
            {
                if (!instrumentsTable.Visible || instrumentsTable.EmptyText != null)
                {
                    e.Cancel = true;
                    return;
                }

                bool flag = true;
                for (int i = 0; i < instrumentsTable.tableColumns.Count; i++)
                {
                    if (instrumentsTable.tableColumns[i].Visible)
                    {
                        flag = false;
                    }
                }

                if (flag || instrumentsTable.ColumnsMenu.Visible)
                {
                    if (this.instrumentsTable.ColumnsMenu != null)
                    {
                        this.instrumentsTable.ColumnsMenu.Show(Cursor.Position);
                    }

                    e.Cancel = true;
                    return;
                }

                // Remove is enabled only when at least one instrument row is selected.
                if (removeInstrumentMenuItem != null)
                {
                    removeInstrumentMenuItem.Enabled = instrumentsTable.SelectedItems.Count > 0;
                }
            }
        }

        /// <summary>
        /// Same column-chooser rule as the instrument menu, but with no empty-text check, so
        /// portfolios can still be added when the list is empty.
        /// </summary>
        private void PortfoliosMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (portfoliosTable != null)
            {
                bool flag = true;
                for (int i = 0; i < portfoliosTable.tableColumns.Count; i++)
                {
                    if (portfoliosTable.tableColumns[i].Visible)
                    {
                        flag = false;
                    }
                }

                if (flag || portfoliosTable.ColumnsMenu.Visible)
                {
                    if (this.portfoliosTable.ColumnsMenu != null)
                    {
                        this.portfoliosTable.ColumnsMenu.Show(Cursor.Position);
                    }

                    e.Cancel = true;
                    return;
                }

                if (removePortfolioMenuItem != null)
                {
                    removePortfolioMenuItem.Enabled = portfoliosTable.SelectedItems.Count > 0;
                }
            }
        }

        private void AddInstrument_Click(object tsender, System.EventArgs e)
        {
            FromLookupMenuItem_Click(null, null);
        }

        /// <summary>
        /// Removes each selected instrument from the table, and from the portfolio when it has an
        /// instrument, then calls Create once for the whole batch. Any exception is logged rather
        /// than thrown, so a failure partway through can leave earlier rows already removed.
        /// </summary>
        private void RemoveInstrument_Click(object tsender, System.EventArgs e)
        {
            if (currentPortfolio == null)
            {
                return;
            }

            try
            {
                ArrayList arrayList = instrumentsTable.SelectedItems;
                for (int i = 0; i < arrayList.Count; i++)
                {
                    if (arrayList[i] is PortfolioInstrumentItem)
                    {
                        PortfolioInstrumentItem data = (PortfolioInstrumentItem) arrayList[i];
                        instrumentsTable.RemoveItem(data.ItemId);
                        if (data.Instrument != null)
                        {
                            ((IInstrumentGroup) currentPortfolio).RemoveInstrument(data.Instrument?.InstrumentDescription);
                        }

                        // The selected portfolio row's subscriptions are refreshed after each
                        // removal, once per removed instrument.
                        if (portfoliosTable.SelectedRows.Count > 0)
                        {
                            (portfoliosTable.SelectedRows[0].Item as PortfolioGroupItem).RefreshSubscriptions();
                        }
                    }
                }

                isUpdating = true;
                ((IInstrumentGroup) currentPortfolio).Create();
                isUpdating = false;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "PortfolioControl::RemoveInstrument_Click");
            }
        }

        /// <summary>
        /// Each selected portfolio is removed in turn, and each one that holds instruments asks for
        /// its own confirmation.
        /// </summary>
        private void RemovePortfolio_Click(object tsender, System.EventArgs e)
        {
            try
            {
                ArrayList arrayList = portfoliosTable.SelectedItems;
                for (int i = 0; i < arrayList.Count; i++)
                {
                    RemovePortfolio((arrayList[i] as PortfolioGroupItem).Portfolio, needConfirm: true);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "PortfolioControl::RemovePortfolio_Click");
            }
        }

        /// <summary>
        /// Index 2 is the portfolio remove-button column set up in SetEditingInfo; other button
        /// columns are ignored.
        /// </summary>
        private void PortfoliosTable_AfterButton(GridItem item, int index)
        {
            if (index == 2)
            {
                RemovePortfolio((item as PortfolioGroupItem).Portfolio, needConfirm: true);
            }
        }

        /// <summary>
        /// Index 0 is the name cell. Blank values are ignored. A rename is sent to the portfolio
        /// manager in upper case, and any error text it returns is shown to the user. Because the
        /// handler is async void, the table refresh runs after the await completes, on the UI
        /// context captured by WinForms.
        /// </summary>
        private async void PortfoliosTable_AfterEdit(object sender, GridItem item, int index, object value, int comboIndex)
        {
            PortfolioGroupItem groupItem = item as PortfolioGroupItem;
            if (groupItem == null || value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return;
            }

            if (index == 0)
            {
                // Row is the listed portfolio that already has the new name (in any case); a row
                // other than the edited one refuses the rename.
                TreeRow row = portfoliosTable.Rows.Find((m) => (m.Item as PortfolioGroupItem)?.Portfolio != null && string.Equals((m.Item as PortfolioGroupItem).Portfolio.DisplayName, value.ToString(), StringComparison.OrdinalIgnoreCase));
                // For example, with "TECH" already listed, renaming another row to "tech" is
                // refused, but renaming the TECH row itself to "Tech" goes through and is stored
                // as "TECH".
                if (value.ToString() == "" || row != null && row != (item as PortfolioGroupItem).Row)
                {
                    AdvancedMessageBox.ShowError("This Portfolio name alredy exists, or is empty.", Localizer.GetText("panel.portfolioInstruments"));
                }
                else
                {
                    string error = await AppContext.CurrentUser().TradingCache.GetPortfolioManager().RenamePortfolioAsync(groupItem.Portfolio, value.ToString().ToUpper());
                    if (!string.IsNullOrEmpty(error))
                    {
                        AdvancedMessageBox.ShowError(error, Localizer.GetText("panel.portfolioInstruments"));
                    }
                }
            }
            else
            {
                // Edits to other columns only redraw the row from its item.
                groupItem.Row.RefreshAllCells(groupItem);
            }

            portfoliosTable.RefreshView();
        }

        /// <summary>
        /// Index 4 is the instrument remove-button column. Unlike RemoveInstrument_Click, this
        /// removes a single row, calls Create and then refreshes the selected portfolio's
        /// subscriptions once.
        /// </summary>
        private void InstrumentsTable_AfterButton(GridItem item, int index)
        {
            if (currentPortfolio == null)
            {
                return;
            }

            if (index == 4)
            {
                PortfolioInstrumentItem data = (PortfolioInstrumentItem) item;
                instrumentsTable.RemoveItem(data.ItemId);
                if (data.Instrument != null)
                {
                    ((IInstrumentGroup) currentPortfolio).RemoveInstrument(data.Instrument?.InstrumentDescription);
                }

                isUpdating = true;
                ((IInstrumentGroup) currentPortfolio).Create();
                isUpdating = false;
                if (portfoliosTable.SelectedRows.Count > 0)
                {
                    (portfoliosTable.SelectedRows[0].Item as PortfolioGroupItem).RefreshSubscriptions();
                }
            }
        }

        /// <summary>
        /// Index 0 replaces a row's instrument with the one resolved from the edited value, and
        /// index 1 sets that instrument's weight. Every edit ends by redrawing the row, refreshing
        /// the view and refreshing the selected portfolio's subscriptions, even when the edit was
        /// refused.
        /// </summary>
        protected virtual void list2_AfterEditItem(object sender, GridItem item, int index, object value, int comboIndex)
        {
            if (currentPortfolio == null)
            {
                return;
            }

            PortfolioInstrumentItem data = (PortfolioInstrumentItem) item;
            switch (index)
            {
                case 0:
                    Instrument2 lns = ((IInstrumentResolver) AppContext.CurrentUser().TradingCache.GetInstrumentCache()).FindInstrument(value as InstrumentDescription);
                    // Unresolved values and re-picking the row's current instrument are ignored.
                    if (lns != null && data.Instrument != lns)
                    {
                        // An instrument already in the portfolio is refused, and so is an
                        // instrument whose display name equals the current portfolio's, which
                        // stops a portfolio being entered into itself by name.
                        if (((IInstrumentGroup) currentPortfolio).GetInstruments().Contains(lns != null ? lns.InstrumentDescription : null))
                        {
                            AdvancedMessageBox.ShowError(Localizer.GetText("panel.PortfolioInstruments.AlreadyExists"), Localizer.GetText("panel.portfolioInstruments"));
                        }
                        else if (currentPortfolio.DisplayName == lns.DisplayName)
                        {
                            AdvancedMessageBox.ShowError(Localizer.GetText("panel.PortfolioInstruments.CurrentPortfolio"), Localizer.GetText("panel.portfolioInstruments"));
                        }
                        else
                        {
                            isUpdating = true;
                            try
                            {
                                data.SetInstrument(lns);
                                ((IInstrumentGroup) currentPortfolio).Create();
                            }
                            finally
                            {
                                isUpdating = false;
                            }
                        }
                    }

                    break;
                case 1:
                    // The weight cell's editor allows -1,000,000 to 1,000,000 in steps of 0.01
                    // with two decimals. The cast assumes the edited value is a boxed double. A
                    // weight of zero is ignored rather than stored.
                    if (data.Portfolio != null && data.Instrument != null && (double)value != 0.0)
                    {
                        isUpdating = true;
                        try
                        {
                            ((IInstrumentGroup) data.Portfolio).SetWeight(data.Instrument?.InstrumentDescription, (double)value);
                            ((IInstrumentGroup) currentPortfolio).Create();
                        }
                        finally
                        {
                            isUpdating = false;
                        }
                    }

                    break;
            }

            data.Row.RefreshAllCells(data);
            instrumentsTable.RefreshView();
            if (portfoliosTable.SelectedRows.Count > 0)
            {
                (portfoliosTable.SelectedRows[0].Item as PortfolioGroupItem).RefreshSubscriptions();
            }
        }

        /// <summary>
        /// Creates an empty portfolio through the manager, tags it with this control's destination
        /// so Populate keeps listing it, adds its row, and makes that row the only selection. This
        /// handler is used by both createButton and the Add Portfolio menu item.
        /// </summary>
        protected virtual void newGroupBI_Click(object sender, System.EventArgs e)
        {
            isUpdating = true;
            try
            {
                IPortfolio type = AppContext.CurrentUser().TradingCache.GetPortfolioManager().CreatePortfolio(false);
                SetMultiInstrumentDestinationPanel(type);
                PortfolioGroupItem groupItem = new PortfolioGroupItem(type);
                portfoliosTable.AddItem(groupItem);
                SetEditingInfo(groupItem.Row);
                portfoliosTable.ClearSelection();
                portfoliosTable.SelectRow(groupItem.Row);
            }
            finally
            {
                isUpdating = false;
            }
        }

        /// <summary>
        /// Populate hides portfolios for which this returns true. An override must agree with
        /// SetMultiInstrumentDestinationPanel, or portfolios this control creates will not be
        /// listed after the next Populate.
        /// </summary>
        protected virtual bool SkipMultiInstrumentCondition(IPortfolio mlt)
        {
            return mlt.GetDestination() != DestinationPanel.Portfolio;
        }

        protected virtual void SetMultiInstrumentDestinationPanel(IPortfolio mlt)
        {
            mlt.SetDestination(DestinationPanel.Portfolio);
        }

        /// <summary>
        /// Confirmation is asked only when needConfirm is set and the portfolio holds instruments;
        /// an empty portfolio is deleted without asking. Cancel leaves both the manager and the
        /// table untouched.
        /// </summary>
        protected void RemovePortfolio(IPortfolio portfolio, bool needConfirm = true)
        {
            if (needConfirm && ((IInstrumentGroup) portfolio).GetInstruments() != null && ((IInstrumentGroup) portfolio).GetInstruments().Count > 0)
            {
                DialogResult num = AdvancedMessageBox.ShowWithOptions(Localizer.GetText("panel.PortfolioInstruments.AreYouSureToRemove") + " " + portfolio.ToString() + "?", Localizer.GetText("panel.PortfolioInstruments.confirmation"), MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.None, true, null, null, true);
                if (num == DialogResult.Cancel)
                {
                    return;
                }
            }

            isUpdating = true;
            try
            {
                AppContext.CurrentUser().TradingCache.GetPortfolioManager().DeletePortfolio(portfolio);
                // If the deletion or the row lookup throws, the exception is logged and the
                // table may no longer match the manager.
                portfoliosTable.RemoveItem(portfoliosTable.Rows.Find((m) => (m.Item as PortfolioGroupItem).Portfolio == portfolio).Item
                    .ItemId);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "PortfolioControl::RemovePortfolio");
            }
            finally
            {
                isUpdating = false;
            }
        }

        /// <summary>
        /// Rebuilds the portfolio list from the manager, leaving out hidden portfolios and those
        /// this control skips. It then re-selects the previously current portfolio by reference if
        /// it is still listed, otherwise the first row, otherwise clears CurrentPortfolio. For
        /// example, if the current portfolio was deleted elsewhere and two others remain, the first
        /// of those becomes selected.
        /// </summary>
        public virtual void Populate()
        {
            IPortfolio pC = this.CurrentPortfolio;
            portfoliosTable.Clear();
            for (int i = 0; i < AppContext.CurrentUser().TradingCache.GetPortfolioManager().GetPortfolios().Count; i++)
            {
                IPortfolio pC2 = AppContext.CurrentUser().TradingCache.GetPortfolioManager().GetPortfolios()[i];
                if (!pC2.IsHidden && !SkipMultiInstrumentCondition(pC2))
                {
                    PortfolioGroupItem groupItem = new PortfolioGroupItem(pC2);
                    portfoliosTable.AddItem(groupItem);
                    SetEditingInfo(groupItem.Row);
                }
            }

            bool flag = false;
            if (pC != null)
            {
                foreach (TreeRow row in portfoliosTable.Rows)
                {
                    if ((row.Item as PortfolioGroupItem).Portfolio == pC)
                    {
                        portfoliosTable.SelectRow(row);
                        flag = true;
                        break;
                    }
                }
            }

            if (!flag)
            {
                if (portfoliosTable.Rows.Count > 0)
                {
                    portfoliosTable.SelectRow(portfoliosTable.Rows[0]);
                }
                else
                {
                    CurrentPortfolio = null;
                }
            }

            // Every listed portfolio refreshes its subscriptions, not only the selected one.
            foreach (TreeRow row2 in portfoliosTable.Rows)
            {
                (row2.Item as PortfolioGroupItem).RefreshSubscriptions();
            }
        }

        /// <summary>
        /// Selection changes drive CurrentPortfolio, which rebuilds the instrument table.
        /// </summary>
        private void PortfoliosTable_SelectedRowsChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (portfoliosTable != null && portfoliosTable.SelectedRows.Count > 0)
                {
                    // Only the first selected row drives the instrument table when several are
                    // selected. Any exception while the instrument table is rebuilt is logged
                    // here.
                    CurrentPortfolio = (portfoliosTable.SelectedRows[0].Item as PortfolioGroupItem).Portfolio;
                }
                else
                {
                    CurrentPortfolio = null;
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "PortfolioControl::PortfoliosTable_SelectedRowsChanged");
            }

            // This runs after the try block, so the lookup button follows CurrentPortfolio even
            // when rebuilding the instrument table threw.
            lookupButton.Enabled = CurrentPortfolio != null;
        }

        private void PortfoliosTable_ColumnsChanged(object sender, System.EventArgs e)
        {
            ConfigurePortfolioColumns();
        }

        /// <summary>
        /// Keeps the portfolio remove-button column unsortable and last in display order. It is
        /// reapplied on every ColumnsChanged event, so layout loads or column changes cannot move
        /// it.
        /// </summary>
        private void ConfigurePortfolioColumns()
        {
            portfoliosTable.tableColumns[2].Sortable = false;
            portfoliosTable.tableColumns[2].DisplayIndex = 5;
        }

        /// <summary>
        /// Gives each row per-cell formats that replace the table's shared formats. Instrument rows
        /// get an instrument lookup editor, a numeric weight editor and a remove button. Portfolio
        /// rows get their own name-cell format and a remove button. Both row types refresh
        /// subscriptions here, and exceptions are logged, not thrown.
        /// </summary>
        protected virtual void SetEditingInfo(TreeRow row)
        {
            try
            {
                if (row == null || row.Item == null)
                {
                    return;
                }

                if (row.Item is PortfolioInstrumentItem)
                {
                    // InheritFormat is cleared on each cell so its own format is used instead of
                    // the column's.
                    CellFormat format = new CellFormat();
                    format.EditorType = 55;
                    row.Cells[0].Format = format;
                    format.LookupScope = InstrumentScope.All;
                    row.Cells[0].InheritFormat = false;
                    format = new CellFormat();
                    format.EditorType = 1;
                    // These limits bound the weight that list2_AfterEditItem can receive for
                    // column 1.
                    format.Minimum = -1000000m;
                    format.Maximum = 1000000m;
                    format.Increment = 0.01m;
                    format.DecimalPlaces = 2;
                    row.Cells[1].Format = format;
                    row.Cells[1].InheritFormat = false;
                    // The remove cell carries the current theme images; ThemeChanged updates these
                    // formats in place on existing rows.
                    format = new CellFormat();
                    format.EditorType = 174;
                    format.Image = removeImage;
                    format.HoverImage = removeHoverImage;
                    row.Cells[4].Format = format;
                    row.Cells[4].InheritFormat = false;
                    // Instrument rows refresh the subscriptions of the selected portfolio row,
                    // since they have none of their own.
                    if (portfoliosTable.SelectedRows.Count > 0)
                    {
                        (portfoliosTable.SelectedRows[0].Item as PortfolioGroupItem).RefreshSubscriptions();
                    }
                }

                // The type checks are separate ifs, so an item that matched both types would
                // receive both sets of formats.
                if (row.Item is PortfolioGroupItem)
                {
                    CellFormat format = new CellFormat();
                    row.Cells[0].Format = format;
                    row.Cells[0].InheritFormat = false;
                    format = new CellFormat();
                    format.EditorType = 174;
                    format.Image = removeImage;
                    format.HoverImage = removeHoverImage;
                    row.Cells[2].Format = format;
                    row.Cells[2].InheritFormat = false;
                    (row.Item as PortfolioGroupItem).RefreshSubscriptions();
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public void ResetLayout()
        {
        }

        /// <summary>
        /// Stores both tables' layouts, and refreshes totals afterwards when the instrument table
        /// shows them.
        /// </summary>
        public void SaveLayout()
        {
            if (instrumentsTable != null)
            {
                instrumentsTable.SaveLayout();
                if (instrumentsTable != null && instrumentsTable.ShowTotals)
                {
                    instrumentsTable.RefreshTotals();
                }
            }

            if (portfoliosTable != null)
            {
                portfoliosTable.SaveLayout();
            }
        }

        /// <summary>
        /// Applies the current theme to both buttons, both bottom panels, and both tables.
        /// createButton and lookupButton use the same add icon.
        /// </summary>
        public void ThemeChanged()
        {
            Image bitmap = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", false);
            createButton.ApplyImages(bitmap, bitmap, bitmap, bitmap, bitmap, null, false);
            createButton.ApplyCustomBackgroundStyle(ThemeManager.Current2().ThemePalette.TableBackcolorBrush, ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundHoverBrush, ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundDisableBrush, ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundHoverBrush, ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundCeckedHoverBrush);
            if (lookupButton != null)
            {
                bitmap = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", false);
                lookupButton.ApplyImages(bitmap, bitmap, bitmap, bitmap, bitmap, null, false);
                lookupButton.ApplyCustomBackgroundStyle(ThemeManager.Current2().ThemePalette.TableBackcolorBrush, ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundHoverBrush, ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundDisableBrush, ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundHoverBrush, ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundCeckedHoverBrush);
            }

            BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            // The remove images are reloaded here as well as in the constructor, so they follow
            // theme changes.
            removeImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            removeHoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            this.leftBottomPanel.BackColor = this.rightBottomPanel.BackColor = ThemeManager.Current2().ThemePalette.TableBackcolor;
            // All four border brushes of each bottom panel, eight in all, are set to the theme's
            // dark border color.
            AdvancedPanel.ColorTarget linearGradientBrush = this.rightBottomPanel.BorderBrush;
            AdvancedPanel.ColorTarget linearGradientBrush2 = this.rightBottomPanel.BorderHoverBrush;
            AdvancedPanel.ColorTarget linearGradientBrush3 = this.rightBottomPanel.BorderDisableBrush;
            AdvancedPanel.ColorTarget linearGradientBrush4 = this.rightBottomPanel.BorderCheckedBrush;
            AdvancedPanel.ColorTarget linearGradientBrush5 = this.leftBottomPanel.BorderBrush;
            AdvancedPanel.ColorTarget linearGradientBrush6 = this.leftBottomPanel.BorderHoverBrush;
            AdvancedPanel.ColorTarget linearGradientBrush7 = this.leftBottomPanel.BorderDisableBrush;
            Color darkBorderColor;
            this.leftBottomPanel.BorderCheckedBrush.SetColor(darkBorderColor = ThemeManager.Current2().ThemePalette.AppWindow_DarkBorderColor);
            linearGradientBrush7.SetColor(darkBorderColor);
            linearGradientBrush6.SetColor(darkBorderColor);
            linearGradientBrush5.SetColor(darkBorderColor);
            linearGradientBrush4.SetColor(darkBorderColor);
            linearGradientBrush3.SetColor(darkBorderColor);
            linearGradientBrush2.SetColor(darkBorderColor);
            linearGradientBrush.SetColor(darkBorderColor);
            // Existing rows keep the cell formats built in SetEditingInfo, so the new remove
            // images are written into each row's button cell. Rows with no item or no format there
            // are skipped.
            if (instrumentsTable != null)
            {
                instrumentsTable.ThemeChanged();
                foreach (TreeRow item in instrumentsTable.Rows)
                {
                    if (item.Item != null && item.Cells[4].Format != null)
                    {
                        item.Cells[4].Format.Image = removeImage;
                        item.Cells[4].Format.HoverImage = removeHoverImage;
                    }
                }
            }

            if (portfoliosTable != null)
            {
                portfoliosTable.ThemeChanged();
                foreach (TreeRow item2 in portfoliosTable.Rows)
                {
                    if (item2.Item != null && item2.Cells[2].Format != null)
                    {
                        item2.Cells[2].Format.Image = removeImage;
                        item2.Cells[2].Format.HoverImage = removeHoverImage;
                    }
                }
            }
        }

        /// <summary>
        /// A fresh delegate over the same method and instance compares equal to the one registered
        /// in the constructor, which lets it identify that listener for removal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AppContext.CurrentUser().GetWatchlistStore().RemoveChangedListener(new ActionCallback(this.BuildLookupMenu));
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the header strip above the instrument table, the same strip that PanelsVisible
        /// shows and hides.
        /// </summary>
        public Panel GetRightTopPanel()
        {
            return rightTopPanel;
        }

        /// <summary>
        /// Builds the panel tree: a Left-docked portfolio pane with header, table host and
        /// create-button strip, a splitter, and a Fill-docked instrument pane with header and
        /// lookup-button strip. Because WinForms docks controls in reverse order of addition, the
        /// left pane is laid out first, then the splitter, and the right pane fills what remains.
        /// The same rule lets each pane's top and bottom strips claim their edges before its Fill
        /// content.
        /// </summary>
        private void InitializeComponent()
        {
            this.createButton = new AdvancedButton();
            this.leftTopPanel = new Panel();
            this.leftBottomPanel = new AdvancedPanel();
            this.rightTopPanel = new Panel();
            this.rightPanel = new Panel();
            this.verticalSplitter = new Splitter();
            this.leftPanel = new Panel();
            this.leftTablePanel = new Panel();
            this.leftLabel = new AdvancedLabel();
            this.rightLabel = new AdvancedLabel();
            this.rightLabelPanel = new Panel();
            this.rightBottomPanel = new AdvancedPanel();
            ((System.ComponentModel.ISupportInitialize)this.createButton).BeginInit();
            this.leftTopPanel.SuspendLayout();
            this.leftBottomPanel.SuspendLayout();
            this.rightTopPanel.SuspendLayout();
            this.rightPanel.SuspendLayout();
            this.leftPanel.SuspendLayout();
            this.SuspendLayout();
            this.createButton.Checked = false;
            this.createButton.Cursor = Cursors.Hand;
            this.createButton.DialogResult = DialogResult.None;
            this.createButton.Image = null;
            this.createButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.createButton.Location = new Point(1, 1);
            this.createButton.Name = "createButton";
            this.createButton.Size = new Size(23, 23);
            this.createButton.TabIndex = 0;
            this.createButton.TabStop = true;
            this.createButton.AdvancedButtonStyle = AdvancedButtonStyle.Normal;
            this.createButton.GroupLocation = AdvancedButtonGroupLocation.None;
            this.createButton.Text = "Create";
            this.createButton.Click += new System.EventHandler(this.newGroupBI_Click);
            this.createButton.TooltipDirection = TooltipDirection2.Bottom;
            this.leftTopPanel.Controls.Add(this.leftLabel);
            this.leftTopPanel.Dock = DockStyle.Top;
            this.leftTopPanel.Location = new Point(0, 0);
            this.leftTopPanel.Name = "leftTopPanel";
            this.leftTopPanel.Size = new Size(150, 24);
            this.leftTopPanel.TabIndex = 0;
            this.leftBottomPanel.Controls.Add(this.createButton);
            this.leftBottomPanel.Dock = DockStyle.Bottom;
            this.leftBottomPanel.Location = new Point(0, 0);
            this.leftBottomPanel.Name = "leftBottomPanel";
            this.leftBottomPanel.Size = new Size(150, 25);
            this.rightTopPanel.Controls.Add(this.rightLabelPanel);
            this.rightTopPanel.Dock = DockStyle.Top;
            this.rightTopPanel.Location = new Point(0, 0);
            this.rightTopPanel.Name = "rightTopPanel";
            this.rightTopPanel.Size = new Size(593, 24);
            this.rightTopPanel.TabIndex = 2;
            this.rightBottomPanel.Dock = DockStyle.Bottom;
            this.rightBottomPanel.Location = new Point(0, 0);
            this.rightBottomPanel.Name = "rightBottomPanel";
            this.rightBottomPanel.Size = new Size(593, 25);
            this.rightPanel.Controls.Add(this.rightTopPanel);
            this.rightPanel.Controls.Add(this.rightBottomPanel);
            this.rightPanel.Dock = DockStyle.Fill;
            this.rightPanel.Location = new Point(202, 0);
            this.rightPanel.Name = "rightPanel";
            this.rightPanel.Size = new Size(593, 305);
            this.rightPanel.TabIndex = 0;
            this.verticalSplitter.Location = new Point(150, 0);
            this.verticalSplitter.Name = "verticalSplitter";
            this.verticalSplitter.Size = new Size(5, 305);
            this.verticalSplitter.TabIndex = 51;
            this.verticalSplitter.TabStop = false;
            this.leftPanel.Controls.Add(this.leftTablePanel);
            this.leftPanel.Controls.Add(this.leftTopPanel);
            this.leftPanel.Controls.Add(this.leftBottomPanel);
            this.leftPanel.Dock = DockStyle.Left;
            this.leftPanel.Location = new Point(0, 0);
            this.leftPanel.Name = "leftPanel";
            this.leftPanel.Size = new Size(150, 305);
            this.leftPanel.TabIndex = 2;
            this.leftTablePanel.Dock = DockStyle.Fill;
            this.leftTablePanel.Location = new Point(0, 25);
            this.leftTablePanel.Name = "leftTablePanel";
            this.leftTablePanel.Size = new Size(150, 280);
            this.leftTablePanel.TabIndex = 3;
            this.leftLabel.Dock = DockStyle.Fill;
            this.leftLabel.BackColor = Color.Transparent;
            this.leftLabel.CustomBackColor = Color.Empty;
            this.leftLabel.CustomForeColor = Color.Empty;
            this.leftLabel.Location = new Point(45, 2);
            this.leftLabel.Name = "leftLabel";
            this.leftLabel.Size = new Size(110, 21);
            this.leftLabel.TabIndex = 3;
            this.leftLabel.Text = "Portfolio List:";
            this.leftLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.leftLabel.WordWrap = false;
            this.leftLabel.AutoEllipsis = true;
            this.rightLabel.Dock = DockStyle.Fill;
            this.rightLabel.BackColor = Color.Transparent;
            this.rightLabel.CustomBackColor = Color.Empty;
            this.rightLabel.CustomForeColor = Color.Empty;
            this.rightLabel.Location = new Point(63, 2);
            this.rightLabel.Name = "rightLabel";
            this.rightLabel.Size = new Size(227, 21);
            this.rightLabel.TabIndex = 4;
            this.rightLabel.Text = "Portfolio Instruments:";
            this.rightLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.rightLabel.TextAlignment = StringAlignment.Center;
            this.rightLabel.TextLineAlignment = StringAlignment.Center;
            this.rightLabel.WordWrap = false;
            this.rightLabelPanel.Controls.Add(this.rightLabel);
            this.rightLabelPanel.Dock = DockStyle.Fill;
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.rightPanel);
            this.Controls.Add(this.verticalSplitter);
            this.Controls.Add(this.leftPanel);
            this.Name = "PortfolioControl";
            this.Size = new Size(795, 305);
            ((System.ComponentModel.ISupportInitialize)this.createButton).EndInit();
            this.leftTopPanel.ResumeLayout(false);
            this.leftBottomPanel.ResumeLayout(false);
            this.rightTopPanel.ResumeLayout(false);
            this.rightPanel.ResumeLayout(false);
            this.leftPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
