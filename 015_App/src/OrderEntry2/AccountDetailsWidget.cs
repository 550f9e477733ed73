/*
 * Draws a compact account strip for the app header with a coloured account-type badge, the account
 * name and three chosen metric values, and opens an account menu or a floating details panel when
 * the pointer rests on one of its areas. The details panel is created on the first
 * accounts-repopulated event from the main form. It then supplies the selected account, the metric
 * rows and, through a renderer built on it, the formatted values. Mouse and drag events feed a
 * single hover state, whose setter opens or hides popups after a 500 ms delay and repaints. Rows
 * dragged out of the panel's table can be dropped on a metric slot, and the slot keys and column
 * widths round-trip through SerializedState.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.TerminalController;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace OrderEntry2 {
    [Controls2.ScreenNameAttribute("AccountDetailsWidget")]
    public partial class AccountDetailsWidget : UserControl, Resources.IThemeable, ILocalizable, CellBase, App.Shared.ICommandHandler<ChangeStateCommand>, IChartQuantityHost, App.Shared.ICommandHandler<AccountsMenuCommand> {
        /// <summary>
        /// Built once in CreateMenu. Account entries are added to its top each time it opens and
        /// removed again on close, while the command items below them stay.
        /// </summary>
        public ChartActionToolStrip AccountsMenu {
            get {
                return accountsMenu;
            }
            private set {
                accountsMenu = value;
            }
        }

        /// <summary>
        /// Fixed per instance in the constructor from GuidFactory; the private setter keeps it from
        /// being replaced afterwards.
        /// </summary>
        public String Guid {
            get {
                return guid;
            }
            private set {
                guid = value;
            }
        }

        /// <summary>
        /// Reads and writes through the details panel, so it is null and assignments are dropped
        /// until CreatePanel has run on the first accounts-repopulated event. Once the panel
        /// exists, layout and drawing code dereference it without a null check.
        /// </summary>
        public Account SelectedAccount {
            get {
                return panel?.GetAccount();
            }
            set {
                panel?.SetAccount(value);
            }
        }

        /// <summary>
        /// Set while a row is being dragged out of the panel's table; OnPaint then draws three drop
        /// targets instead of the metrics. The setter repaints only on an actual change.
        /// </summary>
        private Boolean IsDragging {
            get {
                return isDragging;
            }
            set {
                if (isDragging != value) {
                    isDragging = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Each change first runs UpdatePopups, which opens or hides the menu, panel and tooltip
        /// for the new area. Refresh then repaints at once rather than queueing an invalidation, so
        /// the hover highlight follows the pointer. Assigning the current value does nothing.
        /// </summary>
        private HoverArea CurrentHover {
            get {
                return hoverArea;
            }
            set {
                if (hoverArea != value) {
                    hoverArea = value;
                    UpdatePopups();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Set when the pointer enters the widget; cleared by OnMouseLeave, by OnPopupMouseLeave
        /// and when the menu closes or an account is chosen.
        /// </summary>
        private Boolean IsMouseOver {
            get {
                return isMouseOver;
            }
            set {
                if (isMouseOver != value) {
                    isMouseOver = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// While any of these holds, OnPaint uses the bordered, tighter-rounded look: pointer over
        /// the widget, a drag in progress, the menu open, or the details panel shown.
        /// </summary>
        private Boolean IsHighlighted {
            get {
                return IsMouseOver || IsDragging || AccountsMenu.Visible || (panel != null && panel.Visible);
            }
        }

        /// <summary>
        /// More than one user in the account cache switches the menu from a flat list of accounts
        /// to the hosted link control, and turns off the link icon's hover look and click toggle.
        /// </summary>
        private Boolean HasMultipleOwners {
            get {
                return global::Charting.UserSession.Current.GetAccountCache().GetUsers().Count > 1;
            }
        }

        #region Inits

        /// <summary>
        /// Order matters here. The string formats and dragPreview must exist before Localize and
        /// ThemeChanged use them, and CreateMenu must run before Localize because UpdateMenuItems
        /// reads the menu. No panel exists yet, so the layout work inside Localize returns early.
        /// </summary>
        public AccountDetailsWidget() {
            dragPreview = CreateDragPreview();
            headerText = String.Empty;
            tooltipText = String.Empty;
            Guid = GuidFactory.NewGuid();
            DoubleBuffered = true;
            AllowDrop = true;
            // Header text sits at the bottom of the upper half and values at the top of the lower
            // half, so the two lines meet in the middle of each area. Neither wraps, and both end
            // in an ellipsis when too long.
            headerFormat = new StringFormat {
                FormatFlags = StringFormatFlags.NoWrap,
                Trimming = StringTrimming.EllipsisCharacter,
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Far
            };
            valueFormat = new StringFormat {
                FormatFlags = StringFormatFlags.NoWrap,
                Trimming = StringTrimming.EllipsisCharacter,
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Near
            };
            // Used only when the account text is too wide for the normal font. It uses typographic
            // metrics, counts trailing spaces, and uses LineLimit so that only whole lines that
            // fit are drawn.
            compactFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
            compactFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.LineLimit;
            compactFormat.Trimming = StringTrimming.EllipsisCharacter;
            compactFormat.Alignment = StringAlignment.Near;
            compactFormat.LineAlignment = StringAlignment.Near;
            badgeFormat = RenderResources.CenterFormat.Clone() as StringFormat;
            // Centres the formatted value in the drag preview bitmap.
            previewFormat = new StringFormat {
                FormatFlags = StringFormatFlags.NoWrap,
                Trimming = StringTrimming.EllipsisCharacter,
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Near
            };
            InitializeComponent();
            CreateMenu();
            Localize();
            ThemeChanged();
            RightToLeft = RightToLeft.No;
            // The main form holds these handlers until Dispose removes them. Repopulated is what
            // first creates the details panel.
            Screens.MainForm.Instance.Repopulated += OnAccountsChanged;
            Screens.MainForm.Instance.Backgr6Tick += OnBackgroundTick;
        }

        /// <summary>
        /// The first call only creates and populates the panel. Later calls reinitialize and
        /// repopulate the existing one.
        /// </summary>
        public void OnAccountsChanged(Object sender, EventArgs e) {
            if (panel == null) {
                CreatePanel();
                return;
            }
            panel.ReInitialize();
            panel.populate();
        }

        /// <summary>
        /// Reinitializes the panel when it exists, then refreshes menu text and visibility and the
        /// widget's layout.
        /// </summary>
        public void RefreshAll() {
            panel?.ReInitialize();
            UpdateMenuItems();
            UpdateLayout();
        }

        /// <summary>
        /// Runs once, from the first OnAccountsChanged. The workspace loading flag and the panel's
        /// initializing flag stay set while the panel populates and, when it has no saved settings,
        /// stores its defaults. Both flags are cleared again once that setup is done.
        /// </summary>
        private void CreatePanel() {
            TalnoNor.Workspaces.WorkspaceManager.Instance.IsLoading = true;
            panel = new App.Panels.AccountDetailsPanel(Charting.AppContext.Instance, Charting.AppContext.Instance.GetSettings());
            Screens.MainFormBase.registeredItems.Add(panel);
            panel.ShowInTaskbar = false;
            panel.IsInitializing = true;
            panel.SetPanelMode();
            panel.populate();
            if (!panel.HasSavedSettings) {
                panel.SaveDeafaultSettings(true);
            }
            panel.IsInitializing = false;
            // Column widths that SerializedState read before the panel existed are applied here
            // and then cleared, so they take effect only on this first creation. Column 0 is the
            // name column and column 1 the value column, matching OnDrawCell.
            if (nameColumnWidth != null) {
                panel.PositionStore.tableColumns[0].Width = (int)nameColumnWidth.Value;
                nameColumnWidth = null;
            }
            if (valueColumnWidth != null) {
                panel.PositionStore.tableColumns[1].Width = (int)valueColumnWidth.Value;
                valueColumnWidth = null;
            }
            // On this first call renderer is still null, so MeasureWidgetItem returns 0 and each
            // metric area is only its 16 px of padding. The PopulateTableCompleted handler wired
            // below reruns this method, and by then the renderer exists.
            UpdateWidgetItems();
            TalnoNor.Workspaces.WorkspaceManager.Instance.IsLoading = false;
            // Lets rows be dragged out of the table. The start, end and feedback events wired
            // below drive IsDragging and the floating preview.
            panel.PositionStore.IsDragSource = true;
            panel.Deactivate += OnPanelDeactivate;
            panel.MouseLeave += OnPopupMouseLeave;
            panel.PopulateTableCompleted += UpdateWidgetItems;
            panel.PositionStore.DragDropStarted += OnDragDropStarted;
            panel.PositionStore.DragDropEnded += OnDragDropEnded;
            panel.PositionStore.DrawCell += OnDrawCell;
            panel.PositionStore.SpacingWidth += 4;
            panel.PositionStore.GiveFeedback += OnGiveFeedback;
            // The renderer formats values by item id. It serves the widget's metric values, the
            // table's value column and the drag preview, and also acts as the table's layout-state
            // provider.
            renderer = new AccountDetailsRenderer(panel);
            panel.PositionStore.LayoutStateProvider = renderer;
        }

        /// <summary>
        /// Creates the link control used when several owners exist, and the themed command menu
        /// whose opening, closing and click events manage the account entries.
        /// </summary>
        private void CreateMenu() {
            linkControl = new AccountLinkControl();
            linkControl.AccountChanged += OnAccountChanged;
            linkControl.AccountLinkingChanged += OnAccountLinkingChanged;
            linkControl.ClearRequested += OnClearRequested;
            AccountsMenu = new ChartActionToolStrip();
            AccountsMenu.Renderer = (ToolStripRenderer)App.Runtime.ThemedMenuRenderer.Instance;
            var menuItems = BuildMenuItems();
            AccountsMenu.Items.AddRange(Screens.MainForm.CreateMenuItems<ToolStripMenuItem>(menuItems, null).ToArray());
            AccountsMenu.MouseLeave += OnPopupMouseLeave;
            AccountsMenu.Opening += OnMenuOpening;
            AccountsMenu.Closing += OnMenuClosing;
            AccountsMenu.Closed += OnMenuClosed;
            AccountsMenu.ItemClicked += OnMenuItemClicked;
        }

        /// <summary>
        /// Fixed order of commands looked up by id; the asset balances entry is left out when the
        /// feature toggle hides it. The two separators set the password commands apart. Account
        /// entries added on opening go above all of these.
        /// </summary>
        internal static List<AccountLookup.RibbonCommand> BuildMenuItems() {
            var items = new List<AccountLookup.RibbonCommand>();
            if (!FeatureToggles.HideAssetBalances()) {
                items.Add(AccountLookup.RibbonCommand.commandsById["PANELS_ASSET_BALANCES_PANEL"]);
            }
            items.Add(AccountLookup.RibbonCommand.commandsById["PANELS_TRADEPERFORMANCEPANEL"]);
            items.Add(AccountLookup.RibbonCommand.commandsById["PANELS_NEW_TRADEPERFORMANCEPANEL"]);
            items.Add(AccountLookup.RibbonCommand.commandsById["PANELS_NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL"]);
            items.Add(AccountLookup.RibbonCommand.commandsById["ACCOUNT_WITHDRAWAL"]);
            items.Add(AccountLookup.RibbonCommand.commandsById["ACCOUNT_TRANSFER"]);
            items.Add(AccountLookup.RibbonCommand.commandsById["PANELS_NEWREPORTSPANEL"]);
            items.Add(AccountLookup.RibbonCommand.commandsById["PANELS_NAMEACCOUNTOPERATIONPANEL"]);
            items.Add(AccountLookup.RibbonCommand.commandsById["PANELS_NAME_PRODUCTS_PANEL"]);
            items.Add(AccountLookup.RibbonCommand.commandsById["PANELS_NAME_COPY_TRADING_PANEL"]);
            items.Add(AccountLookup.RibbonCommand.commandsById["PANELS_NAME_MANAGED_ACCOUNT_STATISTICS_PANEL"]);
            items.Add(new AccountLookup.MenuSeparator());
            items.Add(AccountLookup.RibbonCommand.commandsById["ENVIROMENT_TRADING_PASSWORD"]);
            items.Add(AccountLookup.RibbonCommand.commandsById["ENVIROMENT_PASSWORD"]);
            items.Add(new AccountLookup.MenuSeparator());
            items.Add(AccountLookup.RibbonCommand.commandsById["ACCOUNT_CLOSEACCOUNT"]);
            return items;
        }

        /// <summary>
        /// Refreshes the direction, visibility and localized text of each command item. The loop
        /// leaves separator holding the last separator in the menu, the one before the
        /// close-account command. It is shown only when at least one of the two password commands
        /// is both not hidden by the localizer and enabled.
        /// </summary>
        private void UpdateMenuItems() {
            if (AccountsMenu != null) {
                AccountsMenu.RightToLeft = global::Charting.Localization2.IsRightToLeft() ? RightToLeft.Yes : RightToLeft.No;
                var showSeparator = false;
                ToolStripItem separator = null;
                for (int i = 0; i < AccountsMenu.Items.Count; i++) {
                    if (AccountsMenu.Items[i] is ToolStripSeparator) {
                        separator = AccountsMenu.Items[i];
                    } else {
                        AccountLookup.GroupedMenuStrip.UpdateItemVisibility(AccountsMenu.Items[i]);
                        AccountLookup.GroupedMenuStrip.LocalizeItem(AccountsMenu.Items[i]);
                        var command = AccountsMenu.Items[i].Tag as AccountLookup.RibbonCommand;
                        if (command != null) {
                            if (command.Id == "ENVIROMENT_TRADING_PASSWORD" || command.Id == "ENVIROMENT_PASSWORD") {
                                showSeparator |= !Localization.Localizer.IsHidden(command.TitleKey) && command.Enabled;
                            }
                        }
                    }
                }

                if (separator != null) { separator.Visible = showSeparator; }
            }
        }

        /// <summary>
        /// Hides the panel when it loses activation. A held mouse button keeps it open, so a press
        /// or drag still in progress does not close it.
        /// </summary>
        private void OnPanelDeactivate(Object sender, EventArgs e) {
            if (Controls2.MouseState.IsButtonPressed()) {
                return;
            }
            if (panel != null && panel.Visible) {
                panel.Visible = false;
            }
        }

        /// <summary>
        /// Shared MouseLeave handler for the menu and the panel. Hover state is cleared only when
        /// the cursor is outside the menu, the panel and the widget. The menu and panel bounds are
        /// compared with the screen cursor directly; the widget's rectangles are converted to
        /// screen coordinates first.
        /// </summary>
        private void OnPopupMouseLeave(Object sender, EventArgs e) {
            if (AccountsMenu.Bounds.Contains(Cursor.Position)) {
                return;
            }
            if (panel != null) {
                if (panel.Bounds.Contains(Cursor.Position)) {
                    return;
                }
            }
            if (!RectangleToScreen(ClientRectangle).Contains(Cursor.Position)) {
                if (!RectangleToScreen(accountNameBounds).Contains(Cursor.Position)) {
                    CurrentHover = HoverArea.None;
                    IsMouseOver = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the three slots from the panel rows that match the stored keys, falling back to
        /// fixed default keys for a slot with no key yet. A key with no matching row gives a
        /// WidgetItem whose ValueId is null, which OnPaint skips. Any exception is logged and
        /// swallowed.
        /// </summary>
        private void UpdateWidgetItems() {
            if (panel == null) {
                return;
            }
            try {
                string leftKey = !String.IsNullOrEmpty(leftRowKey) ? leftRowKey : "2";
                string centerKey = !String.IsNullOrEmpty(centerRowKey) ? centerRowKey : "5";
                string rightKey = !String.IsNullOrEmpty(rightRowKey) ? rightRowKey : "15";
                // One lookup returns the rows for all three keys as a tuple, in left, centre,
                // right order.
                var rows = panel.FindItemsByKeys(leftKey, centerKey, rightKey);
                var leftRow = rows.Item1;
                var centerRow = rows.Item2;
                var rightRow = rows.Item3;
                leftItem = new WidgetItem(leftRow?.NameKey, leftRow?.ValueId, leftRow?.TooltipKey);
                centerItem = new WidgetItem(centerRow?.NameKey, centerRow?.ValueId, centerRow?.TooltipKey);
                rightItem = new WidgetItem(rightRow?.NameKey, rightRow?.ValueId, rightRow?.TooltipKey);
                UpdateLayout();
                Invalidate();
            } catch (Exception ex) {
                Utils.LogException(ex, "AccountDetailsWidget::UpdateWidgetItems");
            }
        }

        /// <summary>
        /// Skips work while hidden or while the data cache is not ready. Otherwise it repaints
        /// synchronously and lets the panel update itself when it needs to.
        /// </summary>
        public void RefreshIfVisible() {
            if (!Visible || !global::Charting.UserSession.Current.DCache.IsReady) {
                return;
            }
            Refresh();
            panel?.UpdateIfNeeded();
        }

        /// <summary>
        /// Totals are recalculated on the background tick only while the panel is visible.
        /// </summary>
        private void OnBackgroundTick() {
            if (panel != null && panel.Visible) {
                panel.RecalculateTotal();
            }
        }

        /// <summary>
        /// Lays out the areas left to right, each starting at the previous one's Right, with 8 px
        /// of padding on both sides of every measured width and a 2 px margin top and bottom. The
        /// account name area is capped at 86 px in total. For example, a 50 px name gives 8 + 50 +
        /// 8 = 66, while a 100 px name gives 86.
        /// </summary>
        private void UpdateLayout() {
            if (panel == null) {
                return;
            }

            int itemLeft = 8;
            int itemsTop = 2;
            int itemsHeight = Height - 4;
            accountTypeBounds = new Rectangle(Padding.Left, itemsTop, 70, itemsHeight);

            using (Graphics gr = CreateGraphics()) {
                // The space after the type badge is sized for the preferred instrument type's
                // image when one exists, otherwise for the arrow icon.
                var arrowWidth = arrowIcon.Width;
                var prefIcon = App.Rendering.InstrumentImageCache.GetInstrumentTypeImage(SelectedAccount.PrefferedInstrumentType, false, App.Runtime.ScaleMode.UI);
                if (prefIcon != null) { arrowWidth = prefIcon.Width; }

                // The type area's width is 8 + badge text width + 2 + icon width + 8.
                accountTypeBounds = new Rectangle(Padding.Left, itemsTop, itemLeft + AccountMenu.AccountTypeMenuItem.MeasureAccountTypeWidth(AccountMenu.AccountTypeMenuItem.GetAccountTypeText(SelectedAccount), badgeFont) + 2 + arrowWidth + itemLeft, itemsHeight);
                accountNameBounds = new Rectangle(accountTypeBounds.Right, itemsTop, Math.Min(itemLeft + MeasureAccountColumn(gr) + itemLeft, 86), itemsHeight);

                // Metric areas follow the account name with no gaps; a slot measured as 0 still
                // takes 16 px.
                leftItemBounds = new Rectangle(accountNameBounds.Right, itemsTop, itemLeft + MeasureWidgetItem(gr, leftItem) + itemLeft, itemsHeight);
                centerItemBounds = new Rectangle(leftItemBounds.Right, itemsTop, itemLeft + MeasureWidgetItem(gr, centerItem) + itemLeft, itemsHeight);
                rightItemBounds = new Rectangle(centerItemBounds.Right, itemsTop, itemLeft + MeasureWidgetItem(gr, rightItem) + itemLeft, itemsHeight);
            }

            // A changed Width raises OnSizeChanged, which calls this method again. With the same
            // inputs the second pass yields the same width, so no further size change follows.
            Width = rightItemBounds.Right + Padding.Right;
        }

        /// <summary>
        /// Returns the wider of the two lines drawn in the account name area, the uppercase header
        /// and the account text, each with 2 px of slack.
        /// </summary>
        private Int32 MeasureAccountColumn(Graphics gr) {
            var headerMaxWidth = (Int32)gr.MeasureString(headerText.ToUpperInvariant(), Font).Width + 2;
            var accMaxWith = (Int32)gr.MeasureString(SelectedAccount.ToString(), Font).Width + 2;

            return Math.Max(headerMaxWidth, accMaxWith);
        }

        /// <summary>
        /// Measures a metric as the wider of its uppercase title and its formatted value, the value
        /// in the drag preview's font when there is one. The result is capped at 168 px before
        /// UpdateLayout adds 16 px of padding. For example, a 60 px title and a 180 px value give
        /// 168, so the area is 184 px wide. A null item or no renderer gives 0.
        /// </summary>
        private Int32 MeasureWidgetItem(Graphics gr, WidgetItem widgetItem) {
            if (widgetItem == null || renderer == null) {
                return 0;
            }

            string title = widgetItem.Title ?? String.Empty;
            Int32 headerMaxWidth = (Int32)gr.MeasureString(title.ToUpperInvariant(), Font).Width + 2;

            string nameWithPrefixes = widgetItem.ValueId ?? String.Empty;
            var widgetFont = dragPreview?.CurrentFont ?? Font;
            SizeF sizeOfText = renderer != null ? renderer.MeasureFormattedTextSize(gr, nameWithPrefixes, widgetFont, true) : SizeF.Empty;
            Int32 itemMaxWidth = (Int32)sizeOfText.Width;

            return Math.Min(Math.Max(headerMaxWidth, itemMaxWidth), 168);
        }

        /// <summary>
        /// Custom drawing for the panel's table. In the name column, only rows currently shown in
        /// one of the widget's slots are drawn here, in a brush that depends on whether the row is
        /// selected; other rows are left to the table. In the value column the renderer draws the
        /// formatted value, and Handled reports whether it did.
        /// </summary>
        private void OnDrawCell(Graphics gr, QuickTableControls.CellPaintEventArgs ev) {
            if (ev.ColumnIndex == 0) {
                if (IsWidgetItem(ev.Item?.ItemId)) {
                    var brush = GetRowBrush(ev);
                    gr.DrawString(ev.Cell.Text, ev.Font, brush, ev.Bounds, ev.Format);
                    ev.Handled = true;
                }
            } else if (ev.ColumnIndex == 1) {
                ev.Handled = renderer.TryDrawFormattedText(gr, ev.Item.ItemId, ev.Font, ev.Bounds, ev.Format, false);
            }
        }

        /// <summary>
        /// Matches the item id against the value ids of all three slots. A null id also matches a
        /// slot whose item is null or whose ValueId is null.
        /// </summary>
        private Boolean IsWidgetItem(String itemId) {
            return itemId == leftItem?.ValueId || itemId == centerItem?.ValueId || itemId == rightItem?.ValueId;
        }

        /// <summary>
        /// Selected rows get selectedRowBrush and all others defaultRowBrush; both brushes are
        /// built in ThemeChanged.
        /// </summary>
        private Brush GetRowBrush(QuickTableControls.CellPaintEventArgs ev) {
            // The table's selection holds its rows; the cell knows only its item.
            foreach (QuickTableControls.TableRow row in ev.Table.SelectedRows) {
                if (row.Item == ev.Item)
                    return selectedRowBrush;
            }
            return defaultRowBrush;
        }
        #endregion

        #region Dropdown

        /// <summary>
        /// Rebuilds the top of the menu each time it opens, after removing whatever the previous
        /// opening added. With a single owner and more than one account, one entry per account is
        /// inserted at indexes 0 to n-1, checked for the current account, with a separator at index
        /// n; a single account adds nothing. With several owners, the link control is hosted as the
        /// first item instead.
        /// </summary>
        private void OnMenuOpening(Object sender, CancelEventArgs e) {
            RemoveAccountItems();
            if (!HasMultipleOwners) {
                var accounts = global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(true, true);
                if (accounts.Count > 1) {
                    // Entry text includes the leverage part only if at least one account has a
                    // known preferred instrument type. All entries share the widest type badge
                    // width so their columns line up.
                    var showLeverageString = accounts.Exists(acc => acc.PrefferedInstrumentType != global::LorbeVik.Cache.Instruments.InstrumentTypeEnum.UNKNOWN);
                    var maxIconWidth = AccountMenu.AccountTypeMenuItem.GetMaxAccountTypeWidth(accounts);
                    for (int i = 0; i < accounts.Count; i++) {
                        var accountInfo = new AccountMenu.AccountTypeMenuItem(accounts[i], showLeverageString, maxIconWidth) {
                            Checked = SelectedAccount == accounts[i]
                        };
                        accountInfo.Click += OnAccountItemClick;
                        AccountsMenu.Items.Insert(i, accountInfo);
                    }
                    AccountsMenu.Items.Insert(accounts.Count, new ToolStripSeparator());
                }
            } else {
                linkControl.SetSelectedAccount(SelectedAccount);
                linkControl.LinkButtonChecked = panel.IsLinkChecked;
                linkControl.ButtonVisible = !Instruments2.ActionGate.IsEnabled();
                // The hosted control spans the menu's display width at a fixed 38 px height.
                linkControl.Size = new Size(AccountsMenu.DisplayRectangle.Width, 38);
                var accountsListHost = new ToolStripControlHost(linkControl);
                AccountsMenu.Items.Insert(0, accountsListHost);
            }
        }

        /// <summary>
        /// Keeps the menu open when a mouse button is down over the account-type area that opens
        /// it.
        /// </summary>
        private void OnMenuClosing(Object sender, ToolStripDropDownClosingEventArgs e) {
            if (Controls2.MouseState.IsButtonPressed()) {
                if (RectangleToScreen(accountTypeBounds).Contains(Cursor.Position)) {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Item clicks are left to the click handlers. Account entries call this method themselves,
        /// and other items post a call from OnMenuItemClicked. Every other close reason cleans up
        /// here by removing the account entries and clearing the hover, which also hides any popup.
        /// </summary>
        private void OnMenuClosed(Object sender, ToolStripDropDownClosedEventArgs e) {
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked) {
                return;
            }
            RemoveAccountItems();
            CurrentHover = HoverArea.None;
            IsMouseOver = false;
        }

        /// <summary>
        /// BeginInvoke queues the cleanup so it runs after the menu has finished handling the
        /// click. Account entries are skipped because OnAccountItemClick closes the menu itself.
        /// </summary>
        private void OnMenuItemClicked(Object sender, ToolStripItemClickedEventArgs e) {
            if (e.ClickedItem is AccountMenu.AccountTypeMenuItem) {
                return;
            }
            BeginInvoke(new Action(() => OnMenuClosed(AccountsMenu, new ToolStripDropDownClosedEventArgs(ToolStripDropDownCloseReason.CloseCalled))));
        }

        /// <summary>
        /// Detaches and removes every account entry. After the last one it removes the first
        /// separator in the menu, which is the one OnMenuOpening inserted right below the entries.
        /// With no entries, no separator is touched. A hosted link control, if present, is removed
        /// as well.
        /// </summary>
        private void RemoveAccountItems() {
            var prevAccounts = AccountsMenu.Items.OfType<AccountMenu.AccountTypeMenuItem>().ToList();
            for (int i = 0; i < prevAccounts.Count; i++) {
                prevAccounts[i].Click -= OnAccountItemClick;
                AccountsMenu.Items.Remove(prevAccounts[i]);
                if (i == prevAccounts.Count - 1) {
                    var sep = AccountsMenu.Items.OfType<ToolStripSeparator>().First();
                    AccountsMenu.Items.Remove(sep);
                }
            }
            var prevAccountsHost = AccountsMenu.Items.OfType<ToolStripControlHost>().FirstOrDefault();
            if (prevAccountsHost != null) {
                AccountsMenu.Items.Remove(prevAccountsHost);
            }
        }

        /// <summary>
        /// Passes the link toggle from the hosted control to the panel and gives focus back to the
        /// menu.
        /// </summary>
        private void OnAccountLinkingChanged(Object sender, Boolean isChecked) {
            panel.IsLinkChecked = isChecked;
            AccountsMenu.Focus();
        }

        private void OnClearRequested() {
            AccountsMenu.Hide();
        }

        /// <summary>
        /// Takes the first account of the selection, so it expects a non-empty list. Clearing the
        /// hover afterwards hides the menu through UpdatePopups.
        /// </summary>
        private void OnAccountChanged(Object sender, List<Account> selectedAccounts) {
            SelectedAccount = selectedAccounts[0];

            IsMouseOver = false;
            CurrentHover = HoverArea.None;
            Refresh();
        }

        /// <summary>
        /// Changes the account only when a different one was picked, and always closes the menu. An
        /// entry without an account just closes it.
        /// </summary>
        private void OnAccountItemClick(Object sender, EventArgs e) {
            var menuItem = sender as AccountMenu.AccountTypeMenuItem;
            if (menuItem?.Account == null) {
                OnMenuClosed(AccountsMenu, new ToolStripDropDownClosedEventArgs(ToolStripDropDownCloseReason.CloseCalled));
                return;
            }
            if (SelectedAccount != menuItem.Account) {
                SelectedAccount = menuItem.Account;
                Refresh();
            }
            OnMenuClosed(AccountsMenu, new ToolStripDropDownClosedEventArgs(ToolStripDropDownCloseReason.CloseCalled));
        }
        #endregion

        #region Paint
        /// <summary>
        /// Fills the background clipped to a rounded path. When highlighted, it uses a 6 px radius
        /// and a 1 px border in the account-type colour, inset by one pixel. Otherwise it uses an
        /// 11 px radius and no border. The clip stays in force for all later drawing and is reset
        /// at the end.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            var hasFocus = IsHighlighted;

            var newBounds = new Rectangle(Padding.Left, 2, ClientRectangle.Width - (Padding.Left + Padding.Right), ClientRectangle.Height - 4);
            var background = GetBackgroundBrush(true);
            var penColor = GetBorderPen();
            if (hasFocus) {
                using (GraphicsPath rounded = AppHost.AppContext2.CreateRoundedPath(new Rectangle(newBounds.X, newBounds.Y, newBounds.Width - 1, newBounds.Height - 1), 6, AppHost.TextAnchor.All, true)) {
                    e.Graphics.DrawPath(penColor, rounded);
                    e.Graphics.SetClip(rounded);
                    e.Graphics.FillRectangle(background, newBounds);
                }
            } else {
                using (GraphicsPath rounded = AppHost.AppContext2.CreateRoundedPath(newBounds, 11, AppHost.TextAnchor.All, true)) {
                    e.Graphics.SetClip(rounded);
                    e.Graphics.FillRectangle(background, newBounds);
                }
            }

            DrawAccountType(e.Graphics);
            DrawAccountName(e.Graphics);

            // During a drag the three slots show drop targets, with the hovered one marked,
            // instead of their metrics and separators.
            if (IsDragging) {
                DrawDropTarget(e.Graphics, leftItemBounds, CurrentHover == HoverArea.LeftDrop);
                DrawDropTarget(e.Graphics, centerItemBounds, CurrentHover == HoverArea.CenterDrop);
                DrawDropTarget(e.Graphics, rightItemBounds, CurrentHover == HoverArea.RightDrop);
            } else {
                // A separator closes the account name area. Each drawn metric gets one on its
                // right only when a later slot is also present, so none trails the last metric. A
                // slot counts as present when it has an item and a non-empty area, and it is drawn
                // only if its ValueId is not null.
                DrawSeparator(e.Graphics, accountNameBounds.Right);

                var hasAccMetric = leftItem != null && !leftItemBounds.IsEmpty;
                var hasRiskMetric = centerItem != null && !centerItemBounds.IsEmpty;
                var hasDailyProfitMetric = rightItem != null && !rightItemBounds.IsEmpty;

                if (hasAccMetric && leftItem.ValueId != null) {
                    DrawWidgetItem(e.Graphics, leftItem, leftItemBounds);
                    if (hasRiskMetric || hasDailyProfitMetric) {
                        DrawSeparator(e.Graphics, leftItemBounds.Right);
                    }
                }
                if (hasRiskMetric && centerItem.ValueId != null) {
                    DrawWidgetItem(e.Graphics, centerItem, centerItemBounds);
                    if (hasDailyProfitMetric) {
                        DrawSeparator(e.Graphics, centerItemBounds.Right);
                    }
                }
                if (hasDailyProfitMetric && rightItem.ValueId != null) {
                    DrawWidgetItem(e.Graphics, rightItem, rightItemBounds);
                }
            }
            e.Graphics.ResetClip();
        }

        /// <summary>
        /// Layout depends on Height, so every resize recomputes the areas.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);

            UpdateLayout();
        }

        protected override void OnMouseEnter(EventArgs e) {
            base.OnMouseEnter(e);
            IsMouseOver = true;
        }

        /// <summary>
        /// Picks the first area that contains the pointer. linkIconBounds, set during painting
        /// around the icon above the type badge, is tested before the type area. It is empty until
        /// the first paint and is skipped when several owners exist or the action gate is on. A
        /// point in none of the areas, such as the padding, leaves the hover unchanged. During a
        /// drag the metric areas report their drop variants.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);

            if (linkIconBounds.Contains(e.Location) && !HasMultipleOwners && !Instruments2.ActionGate.IsEnabled()) {
                CurrentHover = HoverArea.LinkIcon;
            } else if (accountTypeBounds.Contains(e.Location)) {
                CurrentHover = HoverArea.AccountType;
            } else if (accountNameBounds.Contains(e.Location)) {
                CurrentHover = HoverArea.AccountName;
            } else if (leftItemBounds.Contains(e.Location)) {
                CurrentHover = IsDragging ? HoverArea.LeftDrop : HoverArea.LeftMetric;
            } else if (centerItemBounds.Contains(e.Location)) {
                CurrentHover = IsDragging ? HoverArea.CenterDrop : HoverArea.LeftMetric;
            } else if (rightItemBounds.Contains(e.Location)) {
                CurrentHover = IsDragging ? HoverArea.RightDrop : HoverArea.RightMetric;
            }
        }

        /// <summary>
        /// Moving into the open menu or the visible panel keeps the current hover so the popup
        /// stays. The popups' own MouseLeave handler clears it later.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);

            if (AccountsMenu.Visible && AccountsMenu.Bounds.Contains(Cursor.Position) ||
                panel != null && panel.Visible && panel.Bounds.Contains(Cursor.Position)) {
                return;
            }

            CurrentHover = HoverArea.None;
            IsMouseOver = false;
        }

        /// <summary>
        /// Clicking the link icon toggles the panel's link state, except while the action gate is
        /// on.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e) {
            base.OnMouseClick(e);

            if (CurrentHover == HoverArea.LinkIcon) {
                if (panel != null && !Instruments2.ActionGate.IsEnabled()) {
                    panel.IsLinkChecked = !panel.IsLinkChecked;
                }
            }
        }

        /// <summary>
        /// Decides what the current hover should show: the account-type area asks for the menu, and
        /// the account name and metric areas ask for the panel. Only the account name area has a
        /// tooltip, carrying the full account text. Anything not asked for is hidden at once, while
        /// showing waits 500 ms in the delayed methods. The tooltip is reset only when its text
        /// changes, so moving to another area clears it once with an empty message.
        /// </summary>
        private void UpdatePopups() {
            bool toolTipShown = false, panelsShown = false;
            string toolTipMessage = string.Empty; Rectangle toolTipBounds = Rectangle.Empty;

            switch (CurrentHover) {
                case HoverArea.AccountType:
                    toolTipShown = true;
                    break;
                case HoverArea.AccountName:
                    panelsShown = true;
                    toolTipBounds = accountNameBounds;
                    toolTipMessage = SelectedAccount?.ToString() ?? String.Empty;
                    break;
                case HoverArea.LeftMetric:
                case HoverArea.CenterMetric:
                case HoverArea.RightMetric:
                    panelsShown = true;
                    break;
            }

            if (!toolTipShown && AccountsMenu.Visible) { AccountsMenu.Hide(); }
            if (!panelsShown && panel != null && panel.Visible) { panel.Visible = false; }

            if (toolTipShown && !AccountsMenu.Visible) {
                ShowMenuDelayed();
            } else if (panelsShown && panel != null && !panel.Visible) {
                ShowPanelDelayed();
            }

            if (tooltipText != toolTipMessage) {
                tooltipText = toolTipMessage;
                TooltipTypes.ToolTipR.Instance().SetTooltip(
                    this, tooltipText,
                    AdvancedControls.TooltipPlacement.Below,
                    RectangleToScreen(toolTipBounds),
                    true, false
                );
            }
        }

        /// <summary>
        /// Runs on the UI thread. After the delay the hover is checked again, so a pointer that
        /// moved away in the meantime opens nothing. The menu opens at the type area's left edge,
        /// and the main window is activated afterwards.
        /// </summary>
        private async void ShowMenuDelayed() {
            await Task.Delay(500);

            if (CurrentHover == HoverArea.AccountType) {
                AccountsMenu.Show(this, new Point(accountTypeBounds.X, Bottom - 2));
                Charting.AppContext.MainWindow?.Activate();
            }
        }

        /// <summary>
        /// Applies the same delayed recheck against panelAreas. The panel is placed under the
        /// widget's left edge, 336 px wide and 546 px high with its toolbar or 505 px without.
        /// </summary>
        private async void ShowPanelDelayed() {
            await Task.Delay(500);

            if (panelAreas.Contains(CurrentHover)) {
                var pos = PointToScreen(new Point(ClientRectangle.X, Bottom - 2));
                panel.Location = pos;
                panel.Width = 336;
                panel.Height = panel.ShowToolBar ? 546 : 505;
                panel.Show();
            }
        }

        /// <summary>
        /// Draws the type area. A bordered highlight appears while the area or link icon is hovered
        /// or the menu is open. Then comes the 13 px high type badge, placed 2 px below the
        /// vertical centre of the area inset 8 px per side, with its shadow and text. This method
        /// also sets linkIconBounds, which OnMouseMove uses, centring the icon horizontally on the
        /// badge just above it.
        /// </summary>
        private void DrawAccountType(Graphics gr) {
            Rectangle arrowRect = accountTypeBounds;
            if (CurrentHover == HoverArea.AccountType || CurrentHover == HoverArea.LinkIcon || AccountsMenu.Visible) {
                var background = GetBackgroundBrush(true);
                var penColor = GetBorderPen();
                using (GraphicsPath rounded = AppHost.AppContext2.CreateRoundedPath(new Rectangle(arrowRect.X, arrowRect.Y, arrowRect.Width - 1, arrowRect.Height - 1), 6, AppHost.TextAnchor.All, true)) {
                    gr.DrawPath(penColor, rounded);
                    gr.FillPath(background, rounded);
                }
            }

            arrowRect.Inflate(-8, 0);
            var accType = AccountMenu.AccountTypeMenuItem.GetAccountTypeText(SelectedAccount);
            var typeWidth = AccountMenu.AccountTypeMenuItem.MeasureAccountTypeWidth(accType, badgeFont);
            Rectangle accTypeRect = new Rectangle(arrowRect.X, arrowRect.Y + arrowRect.Height / 2 + 2, typeWidth, 13);
            AppContext2.DrawShadow(gr, accTypeRect, 9, 1f);
            var typeBackground = GetBackgroundBrush(false);
            using (GraphicsPath typeRounded = AppHost.AppContext2.CreateRoundedPath(accTypeRect, 9, AppHost.TextAnchor.All, true)) {
                gr.FillPath(typeBackground, typeRounded);
            }

            // Draw account type text
            accTypeRect.Y -= 1;
            var textHeight = Rendering.TextMetrics.GetTopOffset(badgeFont, accType);
            Rectangle accTypeTextRect = new Rectangle(accTypeRect.X, accTypeRect.Y + textHeight, accTypeRect.Width, accTypeRect.Height);
            gr.DrawString(accType, badgeFont, accountTypeTextBrush, accTypeTextRect, badgeFormat);

            // The icon follows the panel's static linking flag. Its hover variants appear only
            // when the icon can be toggled, under the same conditions OnMouseMove checks.
            var accIcon = App.Panels.AccountDetailsPanel.IsAccountLinking ? linkedAccountIcon : accountIcon;
            if (!HasMultipleOwners && CurrentHover == HoverArea.LinkIcon && !Instruments2.ActionGate.IsEnabled()) {
                accIcon = App.Panels.AccountDetailsPanel.IsAccountLinking ? linkActiveHoverIcon : linkInactiveHoverIcon;
            }
            linkIconBounds = new Rectangle(accTypeRect.X + accTypeRect.Width / 2 - accIcon.Width / 2, accTypeRect.Y - 2 - accIcon.Height, accIcon.Width, accIcon.Height);
            gr.DrawImageUnscaledAndClipped(accIcon, linkIconBounds);

            // The arrow is always drawn right of the badge, centred vertically on the icon row.
            // When the account has a known preferred instrument type, that type's image is first
            // stretched into a 28 by 13 box behind the arrow.
            Image prefIcon = arrowIcon;
            if (SelectedAccount.PrefferedInstrumentType != global::LorbeVik.Cache.Instruments.InstrumentTypeEnum.UNKNOWN) {
                var instrumentBadgeBackRect = new Rectangle(accTypeRect.Right + 2, accTypeRect.Y + 1, 28, 13);
                Rectangle instrumentRect = new Rectangle(instrumentBadgeBackRect.X + instrumentBadgeBackRect.Width / 2 - prefIcon.Width / 2, linkIconBounds.Y + linkIconBounds.Height / 2 - prefIcon.Height / 2, prefIcon.Width, prefIcon.Height);
                Image instrumentBadge = App.Rendering.InstrumentImageCache.GetInstrumentTypeImage(SelectedAccount.PrefferedInstrumentType, false, App.Runtime.ScaleMode.UI);
                if (instrumentBadge != null) { gr.DrawImage(instrumentBadge, instrumentBadgeBackRect); }
                gr.DrawImageUnscaledAndClipped(prefIcon, instrumentRect);
            } else {
                Rectangle arrowIconRect = new Rectangle(accTypeRect.Right + 2, linkIconBounds.Y + linkIconBounds.Height / 2 - prefIcon.Height / 2, prefIcon.Width, prefIcon.Height);
                gr.DrawImageUnscaledAndClipped(prefIcon, arrowIconRect);
            }
        }

        /// <summary>
        /// The header fills the upper half and the account text the lower half, both inset 8 px.
        /// The text keeps the normal font only if its unbounded typographic width fits; otherwise
        /// it is drawn in the small font with compactFormat. With the 86 px cap from UpdateLayout
        /// the inner width is at most 70 px, so a name measuring 90 px switches to the small font.
        /// </summary>
        private void DrawAccountName(Graphics gr) {
            Rectangle tileNameRect = new Rectangle(accountNameBounds.X, accountNameBounds.Y, accountNameBounds.Width, accountNameBounds.Height / 2);
            tileNameRect.Inflate(-8, 0);
            Core2.TextDrawing.DrawString(gr, headerText, Font, foregroundBrush, tileNameRect, headerFormat, 2);

            var acc = SelectedAccount;
            // The header is drawn even with no account; only the value line needs one.
            if (acc == null) { return; }

            Rectangle tileValueRect = new Rectangle(accountNameBounds.X, accountNameBounds.Y + accountNameBounds.Height / 2, accountNameBounds.Width, accountNameBounds.Height / 2);
            tileValueRect.Inflate(-8, 0);

            string text = acc.ToString();
            StringFormat format = new StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            if (gr.MeasureString(text, Font, new Size(Int32.MaxValue, Int32.MaxValue), format).Width <= tileValueRect.Width) {
                Core2.TextDrawing.DrawString(gr, text, Font, accountBrush, tileValueRect, valueFormat, 2);
                return;
            }

            var font = AppContext2.Instance.GetFonts().GetSmallFont();
            {
                var brush = accountBrush; {
                    gr.DrawString(text, font, brush, tileValueRect, compactFormat);
                }
            }
        }

        /// <summary>
        /// Uses the same two-half layout as the account name: the uppercase title on top, and below
        /// it the value the renderer draws from the item's value id.
        /// </summary>
        private void DrawWidgetItem(Graphics gr, WidgetItem item, Rectangle itemRect) {
            Rectangle tileNameRect = new Rectangle(itemRect.X, itemRect.Y, itemRect.Width, itemRect.Height / 2);
            tileNameRect.Inflate(-8, 0);
            gr.DrawString(item.Title, Font, foregroundBrush, tileNameRect, headerFormat);

            Rectangle tileValueRect = new Rectangle(itemRect.X, itemRect.Y + itemRect.Height / 2, itemRect.Width, itemRect.Height / 2);
            tileValueRect.Inflate(-8, 0);
            renderer.TryDrawFormattedText(gr, item.ValueId, Font, tileValueRect, valueFormat, true);
        }

        /// <summary>
        /// The rectangle is shrunk by the pen width so the stroke stays inside the slot. With a 1
        /// px pen, a 100 by 30 slot gets a 99 by 29 outline. The hovered slot gets the active
        /// border and the hover icon, centred in it.
        /// </summary>
        private void DrawDropTarget(Graphics gr, Rectangle rectangle, Boolean isHovered) {
            var penColor = isHovered ? activeBorderPen : borderPen;
            var icon = isHovered ? dropHoverIcon : dropIcon;
            Rectangle rect = new Rectangle(rectangle.X, rectangle.Y, rectangle.Width - (Int32)penColor.Width, rectangle.Height - (Int32)penColor.Width);
            gr.DrawRectangle(penColor, rect);
            gr.DrawImage(icon, App.Runtime.ThemeManager.CenterImageRect(rect, icon.Size));
        }

        /// <summary>
        /// Draws the separator image at full control height with its right edge at x, so it lies
        /// inside the area that ends there.
        /// </summary>
        private void DrawSeparator(Graphics gr, Int32 x) {
            var separator = separatorImage;
            var sepRect = new Rectangle(x - separator.Width, 0, separator.Width, Height);
            gr.DrawImageUnscaledAndClipped(separator, sepRect);
        }

        /// <summary>
        /// With true, picks the translucent background fill for the account type, falling back to
        /// the demo brush when there is no account or the type is not listed. With false, it asks
        /// AccountTypeMenuItem for the badge fill.
        /// </summary>
        private Brush GetBackgroundBrush(Boolean isTransparent) {
            if (isTransparent) {
                switch (SelectedAccount?.Type) {
                    case AccountSeal.Demo:
                        return demoBrush;
                    case AccountSeal.Live:
                        return liveBrush;
                    case AccountSeal.Contest:
                        return contestBrush;
                    case AccountSeal.Challenge:
                        return challengeBrush;
                    case AccountSeal.Funded:
                        return fundedBrush;
                }
                return demoBrush;
            } else {
                return AccountMenu.AccountTypeMenuItem.GetAccountTypeBrush(SelectedAccount);
            }
        }

        /// <summary>
        /// Border colour by account type, with the same demo fallback as the background.
        /// </summary>
        private Pen GetBorderPen() {
            switch (SelectedAccount?.Type) {
                case AccountSeal.Demo:
                    return demoPen;
                case AccountSeal.Live:
                    return livePen;
                case AccountSeal.Contest:
                    return contestPen;
                case AccountSeal.Challenge:
                    return challengePen;
                case AccountSeal.Funded:
                    return fundedPen;
            }
            return demoPen;
        }

        /// <summary>
        /// Hover areas in which a delayed panel opening still goes ahead; they match the areas for
        /// which UpdatePopups asks for the panel.
        /// </summary>
        private static readonly HashSet<HoverArea> panelAreas = new HashSet<HoverArea> {
            HoverArea.LeftMetric,
            HoverArea.CenterMetric,
            HoverArea.RightMetric,
            HoverArea.AccountName
        };

        /// <summary>
        /// Drop slots are chosen by X alone, with a 5 px tolerance past each area's right edge. The
        /// account name area and anything left of the left slot count as left, and anything past
        /// the centre slot counts as right. For example, with the left area ending at 200 and the
        /// centre at 320, X 203 is left, 206 is centre and 330 is right. The account-type area is
        /// tested first and takes no drop.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent) {
            Point point = PointToClient(new Point(drgevent.X, drgevent.Y));
            if (accountTypeBounds.Contains(point)) {
                CurrentHover = HoverArea.AccountType;
            } else if (point.X <= leftItemBounds.Right + 5) {
                CurrentHover = HoverArea.LeftDrop;
            } else if (point.X <= centerItemBounds.Right + 5) {
                CurrentHover = HoverArea.CenterDrop;
            } else {
                CurrentHover = HoverArea.RightDrop;
            }
        }

        /// <summary>
        /// Offers a copy only when the data carries an object array holding an account detail row;
        /// anything else is refused.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent) {
            var instrumentItem = GetDraggedRow(drgevent);
            drgevent.Effect = instrumentItem != null ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Clearing the hover hides any popup. IsDragging stays set until the table reports that
        /// the drag ended.
        /// </summary>
        protected override void OnDragLeave(EventArgs e) {
            CurrentHover = HoverArea.None;
        }

        /// <summary>
        /// Puts the dropped row into the hovered slot and stores its name key, which
        /// UpdateWidgetItems and SerializedState use to find the row again. A drop over the
        /// account-type area assigns nothing, though the layout is still refreshed.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent) {
            var item = GetDraggedRow(drgevent);
            switch (CurrentHover) {
                case HoverArea.LeftDrop:
                    leftItem = new WidgetItem(item.NameKey, item.ValueId, item.TooltipKey);
                    leftRowKey = item.NameKey;
                    break;
                case HoverArea.CenterDrop:
                    centerItem = new WidgetItem(item.NameKey, item.ValueId, item.TooltipKey);
                    centerRowKey = item.NameKey;
                    break;
                case HoverArea.RightDrop:
                    rightItem = new WidgetItem(item.NameKey, item.ValueId, item.TooltipKey);
                    rightRowKey = item.NameKey;
                    break;
            }

            UpdateLayout();
            Invalidate();
        }

        /// <summary>
        /// Returns the first account detail row in the dropped object array, or null when there is
        /// no such array or row.
        /// </summary>
        private MarketDepth.AccountDetailRow GetDraggedRow(DragEventArgs drgevent) {
            object[] items = null;
            if (drgevent.Data.GetDataPresent(typeof(object[]))) {
                items = (object[])drgevent.Data.GetData(typeof(object[]));
            }
            if (items != null) {
                for (int i = 0; i < items.Count(); i++) {
                    if (items[i] is MarketDepth.AccountDetailRow) {
                        return items[i] as MarketDepth.AccountDetailRow;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Instrument Drag&Drop

        /// <summary>
        /// Raised by the panel's table. Switches the widget to its drop-target view and, when a
        /// selected row is an account detail row, shows a preview of the first one.
        /// </summary>
        private void OnDragDropStarted(Object sender, EventArgs e) {
            IsDragging = true;
            var item = GetSelectedRow();
            if (item == null) {
                return;
            }
            ShowDragPreview(item);
        }

        private MarketDepth.AccountDetailRow GetSelectedRow() {
            return panel.PositionStore.SelectedRows.OfType<MarketDepth.AccountDetailRow>().FirstOrDefault();
        }

        /// <summary>
        /// Renders the row's formatted value into a transparent bitmap sized to it, rounded up to
        /// whole pixels. The bitmap goes to the preview together with the translated row name, and
        /// the preview is placed 5 px right of and below the cursor.
        /// </summary>
        private void ShowDragPreview(MarketDepth.AccountDetailRow item) {
            var mousePos = Cursor.Position;
            dragPreview.Left = mousePos.X + 5;
            dragPreview.Top = mousePos.Y + 5;

            var size = renderer.MeasureFormattedTextSize(CreateGraphics(), item.ItemId, dragPreview.CurrentFont, true);
            int width = (Int32)Math.Ceiling(size.Width), height = (Int32)Math.Ceiling(size.Height);
            using (Bitmap image = new Bitmap(width, height)) {
                using (Graphics gr = Graphics.FromImage(image)) {
                    gr.Clear(Color.Transparent);
                    Rectangle rect = new Rectangle(0, 0, width, height);
                    renderer.TryDrawFormattedText(gr, item.ItemId, dragPreview.CurrentFont, rect, previewFormat, true);
                    dragPreview.SetDescription(Charting.Localization2.Translate(item.NameKey), image);
                    dragPreview.Show();
                }
            }
        }

        /// <summary>
        /// Raised when the table's drag ends, whether or not the row was dropped here.
        /// </summary>
        private void OnDragDropEnded(Object sender, EventArgs e) {
            IsDragging = false;
            dragPreview.Hide();
        }

        /// <summary>
        /// Keeps the preview following the cursor at the same 5 px offset while the drag runs.
        /// </summary>
        private void OnGiveFeedback(Object sender, GiveFeedbackEventArgs e) {
            var mousePos = Cursor.Position;
            dragPreview.Left = mousePos.X + 5;
            dragPreview.Top = mousePos.Y + 5;
        }
        #endregion

        /// <summary>
        /// The getter writes only non-empty values, so a slot with no item, a missing account or a
        /// missing panel leaves that attribute out. Each slot key is the item's description key,
        /// the name key it was built from.
        /// </summary>
        public XmlElement SerializedState {
            get {
                var widgetIds = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("AccoutDetailsWidget");
                AddAttribute("leftWidgetRowKey", leftItem?.DescriptionKey, widgetIds);
                AddAttribute("centerWidgetRowKey", centerItem?.DescriptionKey, widgetIds);
                AddAttribute("rightWidgetRowKey", rightItem?.DescriptionKey, widgetIds);
                AddAttribute("account", SelectedAccount?.AccountId, widgetIds);
                var tableColumns = panel?.PositionStore?.tableColumns;
                var nameCol = tableColumns?[0];
                var valueCol = tableColumns?[1];
                AddAttribute("nameColumnWidth", nameCol?.Width.ToString(), widgetIds);
                AddAttribute("valueColumnWidth", valueCol?.Width.ToString(), widgetIds);
                return widgetIds;
            }

            // Reads the three slot keys first. If any is missing, the null attribute throws, the
            // empty catch ends the setter, and the account and widths after it are not read. The
            // account id becomes the panel class's pending login, and the widths are held until
            // CreatePanel applies them.
            set {
                try {
                    if (value == null) {
                        return;
                    }

                    // These keys take effect on the next UpdateWidgetItems, not immediately.
                    leftRowKey = value.Attributes.GetNamedItem("leftWidgetRowKey").Value;
                    centerRowKey = value.Attributes.GetNamedItem("centerWidgetRowKey").Value;
                    rightRowKey = value.Attributes.GetNamedItem("rightWidgetRowKey").Value;

                    if (value.Attributes["account"] != null) {
                        var accountId = value.Attributes.GetNamedItem("account").Value;
                        if (!string.IsNullOrEmpty(accountId)) {
                            App.Panels.AccountDetailsPanel.PendingAccountLogin = accountId;
                        }
                    }

                    // Widths are written as integers and read with Double.TryParse; a value that
                    // does not parse leaves the earlier pending width in place.
                    if (value.Attributes["nameColumnWidth"] != null && Double.TryParse(value.Attributes.GetNamedItem("nameColumnWidth").Value, out Double width)) {
                        nameColumnWidth = width;
                    }
                    if (value.Attributes["valueColumnWidth"] != null && Double.TryParse(value.Attributes.GetNamedItem("valueColumnWidth").Value, out Double width1)) {
                        valueColumnWidth = width1;
                    }
                }
                catch {
                }
            }
        }

        #region ThemeManager/Language

        /// <summary>
        /// Rebuilds every brush, pen and bitmap from the current theme. Fills use alpha 255 * 24 /
        /// 100 = 61 in integer arithmetic, about 24 percent opacity, while the pens use the full
        /// colour. The preview, panel and link control are re-themed too, and the menu repaints
        /// only when it is open.
        /// </summary>
        public void ThemeChanged() {
            var theme = AppContext2.Instance.ThemeColors;
            var colors = theme.Colors;
            var alpha = 255 * 24 / 100;
            demoBrush = BrushFactory.CreateSolidBrush(Color.FromArgb(alpha, colors.AccountDetailsWidget_DemoColor));
            demoPen = BrushFactory.CreatePen(colors.AccountDetailsWidget_DemoColor);
            liveBrush = BrushFactory.CreateSolidBrush(Color.FromArgb(alpha, colors.AccountDetailsWidget_LiveColor));
            livePen = BrushFactory.CreatePen(colors.AccountDetailsWidget_LiveColor);
            contestBrush = BrushFactory.CreateSolidBrush(Color.FromArgb(alpha, colors.AccountDetailsWidget_ContestColor));
            contestPen = BrushFactory.CreatePen(colors.AccountDetailsWidget_ContestColor);
            challengeBrush = BrushFactory.CreateSolidBrush(Color.FromArgb(alpha, colors.AccountDetailsWidget_ChallengeColor));
            challengePen = BrushFactory.CreatePen(colors.AccountDetailsWidget_ChallengeColor);
            fundedBrush = BrushFactory.CreateSolidBrush(Color.FromArgb(alpha, colors.AccountDetailsWidget_FundedColor));
            fundedPen = BrushFactory.CreatePen(colors.AccountDetailsWidget_FundedColor);
            foregroundBrush = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_ForegroundColor);
            accountTypeTextBrush = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_AccountTypeForegroundColor);
            accountBrush = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_AccountForegroundColor);
            borderPen = BrushFactory.CreatePen(colors.Window_DarkBorderColor);
            activeBorderPen = BrushFactory.CreatePen(colors.Window_ActiveBorderColor);
            defaultRowBrush = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_SelectedItem_DefaultRow_ForegroundColor);
            selectedRowBrush = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_SelectedItem_SelectedRow_ForegroundColor);

            accountIcon = theme.GetBitmap("a_header.account_details_widget_account.png");
            linkedAccountIcon = theme.GetBitmap("a_header.account_details_widget_account_linked.png");
            linkInactiveHoverIcon = theme.GetBitmap("a_header.account_details_widget_account_linked_inactive_hover.png");
            linkActiveHoverIcon = theme.GetBitmap("a_header.account_details_widget_account_linked_active_hover.png");
            arrowIcon = theme.GetBitmap("a_header.account_details_widget_arrow.png");
            separatorImage = theme.GetBitmap("a_header.account_details_widget_separator.png");
            dropIcon = theme.GetBitmap("a_header.account_details_widget_drag_drop_default.png");
            dropHoverIcon = theme.GetBitmap("a_header.account_details_widget_drag_drop_hover.png");
            dragPreview?.ThemeChanged();
            panel?.ThemeChanged();
            linkControl?.ThemeChanged();

            if (AccountsMenu != null && AccountsMenu.Visible)
                AccountsMenu.Refresh();
        }

        /// <summary>
        /// Reloads fonts and translated text for the widget, the panel, the slots and the link
        /// control, then recomputes the layout because the text widths change.
        /// </summary>
        public void Localize() {
            Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            badgeFont = AppContext2.Instance.GetFonts().GetBadgeFont();
            headerText = Charting.Localization2.Translate("accountDetailsWidget.DropdownButton").ToUpperInvariant();
            panel?.Localize();
            leftItem?.Localize();
            centerItem?.Localize();
            rightItem?.Localize();
            linkControl?.Localize();
            UpdateLayout();
            UpdateMenuItems();
            Invalidate();
        }
        #endregion

        #region Commands

        /// <summary>
        /// The Account command acts as if the pointer rested on the account name. The hover change
        /// sets the tooltip and opens the panel after the usual delay, provided the hover is still
        /// in a panel area by then.
        /// </summary>
        public void ProcessCommand(ChangeStateCommand command, params object[] parameters) {
            if (command == ChangeStateCommand.Account) {
                CurrentHover = HoverArea.AccountName;
                return;
            }
        }

        /// <summary>
        /// Fill runs the same rebuild as opening the menu, without showing it, and Clear removes
        /// what it added. Exceptions from either are swallowed.
        /// </summary>
        public void ProcessCommand(AccountsMenuCommand command, params object[] parameters) {
            try {
                switch (command) {
                    case AccountsMenuCommand.Fill:
                        OnMenuOpening(this, new CancelEventArgs());
                        break;
                    case AccountsMenuCommand.Clear:
                        RemoveAccountItems();
                        break;
                }
            } catch {
            }
        }

        /// <summary>
        /// String commands are parsed as ChangeStateCommand values; Enum.TryParse accepts names and
        /// numeric strings, and text that parses as neither is ignored.
        /// </summary>
        public void ProcessCommand(string command, params object[] parameters) {
            if (Enum.TryParse(command, out ChangeStateCommand conductorCommand)) {
                ProcessCommand(conductorCommand, parameters);
            }
        }
        #endregion

        #region Wiget

        partial class WidgetItem : ILocalizable {
            /// <summary>
            /// Keys may be null when no row matched; Title and Tooltip then stay empty and ValueId
            /// is null.
            /// </summary>
            public WidgetItem(String descriptionKey, String valueId, String tooltipKey) {
                Title = string.Empty;
                Tooltip = string.Empty;
                ValueId = string.Empty;
                DescriptionKey = descriptionKey;
                ValueId = valueId;
                TooltipKey = tooltipKey;
                Localize();
            }

            /// <summary>
            /// Translates again on each call, so a language change updates the texts. An empty key
            /// leaves the earlier text in place.
            /// </summary>
            public void Localize() {
                if (!String.IsNullOrEmpty(DescriptionKey)) {
                    Title = Charting.Localization2.Translate(DescriptionKey).ToUpperInvariant();
                }

                if (!String.IsNullOrEmpty(TooltipKey)) {
                    Tooltip = Charting.Localization2.Translate(TooltipKey);
                }
            }
        }
        #endregion

        protected override void Dispose(Boolean disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            // The details popup is a window of its own, not a child control: it goes with the
            // widget that made it.
            if (disposing) {
                // The main form holds these handlers; removing them keeps it from calling into a
                // disposed widget. The instance check covers the case where the main form no
                // longer exists.
                if (Screens.MainForm.HasInstance) {
                    Screens.MainForm.Instance.Repopulated -= OnAccountsChanged;
                    Screens.MainForm.Instance.Backgr6Tick -= OnBackgroundTick;
                }
                panel?.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }
        /// <summary>
        /// Runs the same cleanup as a menu close that was not caused by an item click.
        /// </summary>
        private void CloseMenu() {
            OnMenuClosed(AccountsMenu, new ToolStripDropDownClosedEventArgs(ToolStripDropDownCloseReason.CloseCalled));
        }

        /// <summary>
        /// Skips null or empty values, so the matching attribute is simply absent from the element.
        /// </summary>
        private static void AddAttribute(String name, String value, XmlElement element) {
            if (!String.IsNullOrEmpty(value)) {
                element.SetAttribute(name, value);
            }
        }
    }
}
