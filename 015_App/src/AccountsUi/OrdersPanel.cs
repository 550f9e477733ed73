/*
 * Shows the current user's orders in a QuickTable2 grid and keeps the rows in step with order
 * events from the user's data cache. OnConnectToCore attaches eight handlers and
 * OnDisconnectFromCore detaches the same eight, so the two calls must stay paired. Each event
 * handler refreshes the matching row through UpdateOrderRow. Some handlers also add or remove the
 * row of a related order when SltpEnabled holds. Adding goes through BaseDataCache_AddOrderEvent,
 * which creates or reuses a row and then lets RefreshRowCells set each cell's format, enabled
 * state and action predicate.
 */
namespace AccountsUi {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using AccountsPanel;
    using AppSettings;
    using HotKeys;
    using Localization;
    using OrderEntry;
    using Panels;
    using QuickTables;
    using com.TalnoNor.Trading.util;
    using com.TalnoNor.Trading.controls.AdvancedStyle;

    [ControlName("OrdersPanel")]
    public partial class OrdersPanel : ApplicationPanel {
        /// <summary>
        /// Yields null instead of lcl whenever the Utils check is true, so callers must cope with
        /// having no action list.
        /// </summary>
        public override List<PanelAction> GetActions => Utils.__na54de5d0249635545e1b463e() ? null : lcl;

        /// <summary>
        /// The first check on ahry returns true at once. Otherwise the ahry check for
        /// "FUNCTION_SLTP" must pass and the Show_SL/TP menu command must exist and be checked. The
        /// handlers below read this on every event, so unchecking the menu stops related-order rows
        /// from being added or removed.
        /// </summary>
        public bool SltpEnabled {
            get {
                if (ahry.__n9da5bb750a8199ca7dc13853.__n3b8a62f47a75328130ced005()) return true;
                var menu = GetMenuCommandById("panel.orders.menu.Show_SL/TP");
                return (ahry != null) && ahry.__n9da5bb750a8199ca7dc13853.__nb961f9c3f98c7ace7eb4e4cb("FUNCTION_SLTP", null) && (menu != null) && menu.Checked;
            }
        }

        /// <summary>
        /// Every handler is attached to the cache reached from the current user, and
        /// base.OnConnectToCore runs only after all of them are in place.
        /// </summary>
        protected override void OnConnectToCore() {
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__nb965f0886b25bae4051d323f(BaseDataCache_AddOrderEvent);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n39cc01ae48947ce2cf2ff991(OnOrderAddedLinked);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__ndc4b4fe1440bd2489916fe29(OnOrderModified);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n528c08603cc39ad8f8029a6b(OnOrderAdded);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n65b52a34bfdaf60fea2df922(OnOrderUpdated);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n54430646a62fdd7a4ad856dc(BaseDataCache_RemoveOrderEvent);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__nf4200125d37d2c834a82fb9b(OnOrderClosed);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n626258c47216449f2cf76a46(OnOrderCancelled);
            base.OnConnectToCore();
        }

        /// <summary>
        /// Each removal mirrors one addition in OnConnectToCore. A handler added there without a
        /// matching removal here stays attached after disconnect.
        /// </summary>
        protected override void OnDisconnectFromCore() {
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n3d3eb41831ad6a67fd944048(BaseDataCache_AddOrderEvent);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n3d057ca1be55770cbc9c46e3(OnOrderAddedLinked);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__ncf095f6ed0c145205af79d88(OnOrderModified);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__nc603ee4a5b4a8023fddcf76a(OnOrderAdded);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__nec0cc03499353a582fa388e4(OnOrderUpdated);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__nbb22018178b4541cd2ded11a(BaseDataCache_RemoveOrderEvent);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__ne9e7630c9a50fa0046a459d4(OnOrderClosed);
            AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n769bb4e9e05346d497e66106().__n1c8d844f25108fa445024d37(OnOrderCancelled);
            base.OnDisconnectFromCore();
        }

        /// <summary>
        /// Unhooks event handlers and drops references to menus and the tool strip, then runs the
        /// base cleanup last.
        /// </summary>
        public override void destroy() {
            MenuBuilder.ViewState.aapr = null;
            // Items are cleared before Dispose so the dropdown is emptied before the menu is
            // disposed and the field is dropped.
            if (lcp != null) {
                lcp.DropDownItems.Clear();
                lcp.Dispose();
                lcp = null;
            }
            // ahmt itself stays assigned, so the order handlers' ahmt == null guards still pass
            // after this point.
            if (ahmt != null) {
                ahmt.sce = null;
                ahmt.RowDoubleClicked -= ConfirmCancelOrder;
                ahmt.AfterButton -= lev;
                ahmt.MouseDown -= HandleGridMouseUp;
            }
            if (ldq != null) {
                ldq.DropDownItems.Clear();
                ldq = null;
            }

            // ldn is used through both its ToolStripDropDown and ToolStrip views; the loop unhooks
            // only ToolStripMenuItem entries and skips separators or other item types.
            if (ldn != null) {
                ((ToolStripDropDown)ldn).Closing -= leu;
                ((ToolStripDropDown)ldn).Opening -= les;

                for (var index = 0; index < ((ToolStrip)ldn).Items.Count; index++) {
                    if (!(((ToolStrip)ldn).Items[index] is ToolStripMenuItem item)) continue;
                    item.CheckedChanged -= OnMenuItemCheckedChanged;
                    item.MouseDown -= MarkMenuClicked;
                    item = null;
                }

                ldn = null;
            }

            base.destroy();
        }

        /// <summary>
        /// Column 46 keeps its icon bitmaps in each row's cell format, so every row gets fresh
        /// default and hover bitmaps from the current theme before the grid re-themes itself.
        /// </summary>
        public override void ThemeChanged() {
            base.ThemeChanged();

            if (ahmt != null) {
                foreach (TreeRow rowComplex in ahmt.apsh) {
                    rowComplex.tfs[46].sve.tdu   = AppContext2.ThemeManager.Current2().__n80f9cd063983ebe8384d12d0.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                    rowComplex.tfs[46].sve.tdv = AppContext2.ThemeManager.Current2().__n80f9cd063983ebe8384d12d0.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                }

                ahmt.ThemeChanged();
                ahmt.skx();
            }

            // Runs whether or not the grid exists, so ldm must already be created, which the
            // constructor does.
            ldm.BackColor = AppContext2.ThemeManager.Current2().__n80f9cd063983ebe8384d12d0.Window_BackgroundColor;
        }

        /// <summary>
        /// Only looks up an existing row by the order's item id and never creates one; an order
        /// with no row is ignored here.
        /// </summary>
        private void UpdateOrderRow(Calendar.Order order) {
            var row = ahmt.smo(OrderRow.GetItemId(order));
            if (row != null && row.tfy is OrderRow item) row.updateItem(item);
        }

        /// <summary>
        /// After refreshing the cancelled order's own row, removes the row of the order returned by
        /// __naf35d92c226e1f6decf26b25 when SltpEnabled holds.
        /// </summary>
        protected void OnOrderCancelled(DataCache sender, Calendar.Order order) {
            if (ahmt == null) return;
            UpdateOrderRow(order);
            if (SltpEnabled && (order.__naf35d92c226e1f6decf26b25() != null)) BaseDataCache_RemoveOrderEvent(null, order.__naf35d92c226e1f6decf26b25());
        }

        /// <summary>
        /// Same pattern as OnOrderCancelled, but the row removed belongs to the order returned by
        /// __n36482e35f392709b98b3f805.
        /// </summary>
        protected void OnOrderClosed(DataCache sender, Calendar.Order order) {
            if (ahmt == null) return;
            UpdateOrderRow(order);
            if (SltpEnabled && (order.__n36482e35f392709b98b3f805() != null)) BaseDataCache_RemoveOrderEvent(null, order.__n36482e35f392709b98b3f805());
        }

        /// <summary>
        /// Unlike cancel, a modification adds or refreshes the related order's row instead of
        /// removing it.
        /// </summary>
        protected void OnOrderModified(DataCache sender, Calendar.Order order) {
            if (ahmt == null) return;
            UpdateOrderRow(order);
            if (SltpEnabled && (order.__naf35d92c226e1f6decf26b25() != null)) BaseDataCache_AddOrderEvent(null, order.__naf35d92c226e1f6decf26b25());
        }

        /// <summary>
        /// Always passes the order itself on. Whether a row is actually added is decided inside
        /// BaseDataCache_AddOrderEvent, not here.
        /// </summary>
        protected void OnOrderAdded(DataCache sender, Calendar.Order order) {
            if (ahmt == null) return;
            UpdateOrderRow(order);

            BaseDataCache_AddOrderEvent(null, order);
        }

        /// <summary>
        /// Pairs with OnOrderClosed: the same related order is added here and removed there.
        /// </summary>
        protected void OnOrderAddedLinked(DataCache sender, Calendar.Order order) {
            if (ahmt == null) return;
            UpdateOrderRow(order);
            if (SltpEnabled && (order.__n36482e35f392709b98b3f805() != null)) BaseDataCache_AddOrderEvent(null, order.__n36482e35f392709b98b3f805());
        }

        protected void OnOrderUpdated(DataCache sender, Calendar.Order order) {
            if (ahmt == null) return;
            UpdateOrderRow(order);
        }

        /// <summary>
        /// sender is not read. The handlers above call this with null.
        /// </summary>
        protected virtual void BaseDataCache_RemoveOrderEvent(DataCache sender, Calendar.Order order) {
            if (ahmt == null) return;
            ahmt.snl(OrderRow.GetItemId(order));
        }

        /// <summary>
        /// Creates the row for an order or refreshes the existing one, then recomputes its cells.
        /// </summary>
        protected virtual void BaseDataCache_AddOrderEvent(DataCache sender, Calendar.Order order) {
            if (ahmt == null) return;
            // An order is skipped only when its own check fails and SltpEnabled is also off. If
            // either is true, processing continues.
            if (!order.__nb8248b2c465c02be8ef74286() && !SltpEnabled) return;
            var row = ahmt.smo(OrderRow.GetItemId(order));
            // New rows get the session settings from ahry. The constructor's template row gets a
            // cache and a null order instead.
            if (row == null) row = ahmt.snh(CreateOrderItem(null, order, ahry.__ne4c9b87fb64783130bfcac02()));
            else {
                var item = row.tfy;
                if (item is OrderRow o) {
                    var convertItem = o;
                    // The row's Order is replaced only when a different instance arrives, so an
                    // event carrying a fresh object for the same id rebinds the row.
                    if (!ReferenceEquals(convertItem.Order, order)) {
                        convertItem.Order = order;
                    }

                    row.updateItem(item);
                }
            }

            // Runs for both new and reused rows, so enabled states and predicates always reflect
            // the latest order data.
            RefreshRowCells(row);
        }

        /// <summary>
        /// Any exception is caught and handed to the Utils handler, so a failing row does not
        /// propagate into the cache event that triggered it.
        /// </summary>
        private void RefreshRowCells(TreeRow row) {
            try {
                // filters is built per call and bound to this row's item. The Can* delegates
                // stored in cells therefore evaluate against this row's OrderRow.
                var filters = new OrderActionFilters();
                if (ahmt == null || row == null) return;
                var item = row.tfy as OrderRow;
                filters.item = item;
                if (item == null) return;
                bool hasLinkedOrders = HasLinkedOrders(item);

                // Walks every column by index; the switch picks per-column rules, and columns not
                // listed get no new format.
                for (var i = 0; i < ahmt.tableColumns.Count; i++) {
                    CellFormat tempSettings = null;
                    // Reset for every column, so the override for column 46 below does not leak
                    // into later columns.
                    var cellHasLinkedOrders = hasLinkedOrders;
                    switch (i) {
                        case 0:
                            RefreshInstrumentName(item);
                            break;
                        case 5:
                            tempSettings = new CellFormat {tdc = 174, tdl = false};

                            // When the order's check is true, the column 5 action is always
                            // allowed; otherwise filters.CanCancelItem decides each time it is
                            // evaluated.
                            row.tfs[i].sut = item.Order.__ne9e692375d68b2cae15654c3()
                                ? () => { return true; }
                                : (System.Func<bool>)filters.CanCancelItem;

                            break;
                        case 6:
                            tempSettings = new CellFormat {tdc = 174, tdl = false};

                            // Three listed codes make the column 6 action always allowed; any
                            // other code falls back to filters.CanModifyItem.
                            row.tfs[i].sut = item.Order.__nd629c9353528bd09ad90b313() == 10031 || item.Order.__nd629c9353528bd09ad90b313() == 10034 || item.Order.__nd629c9353528bd09ad90b313() == 10073
                                ? () => { return true; }
                                : (System.Func<bool>)filters.CanModifyItem;

                            break;
                        case 7:
                            tempSettings = new CellFormat {tdc = 174, tdl = false};

                            row.tfs[i].sut = item.Order.__nd629c9353528bd09ad90b313() == 10030 || item.Order.__nd629c9353528bd09ad90b313() == 10031 || item.Order.IsActivatedLimit
                                ? () => { return true; }
                                : (System.Func<bool>)filters.CanCloseItem;

                            break;
                        // Columns 21 and 22 get a format but no predicate, so their action rules
                        // come only from the enabled state below.
                        case 21:
                        case 22:
                            tempSettings = new CellFormat {tdc = 174, tdl = false};

                            break;
                        case 41:
                        case 43:
                        case 49:
                        case 50:
                            tempSettings = new CellFormat {tdc = 174, tdl = false};

                            row.tfs[i].sut = filters.CanModifyStopsItem;
                            break;

                        case 42:
                        case 44:
                            tempSettings = new CellFormat {tdc = 174, tdl = false};

                            row.tfs[i].sut = filters.CanModifyTakeProfitItem;
                            break;

                        case 46:
                            tempSettings = new CellFormat {
                                tdc = 174,
                                tdu = AppContext2.ThemeManager.Current2().__n80f9cd063983ebe8384d12d0.GetBitmap("common_icons.16x16_icon_remove_default.png", false),
                                tdv = AppContext2.ThemeManager.Current2().__n80f9cd063983ebe8384d12d0.GetBitmap("common_icons.16x16_icon_remove_hover.png", false)
                            };

                            // Setting this affects only column 46 in this pass.
                            cellHasLinkedOrders = true;
                            break;
                    }

                    // Cells are touched only when they get a new format or already had one. A cell
                    // that had a format and now gets none has it cleared and, since tempSettings
                    // is null, becomes enabled.
                    if (tempSettings != null || row.tfs[i].sve != null) {
                        row.tfs[i].sve = tempSettings;
                        // These code and column pairs stay enabled even when linked orders exist,
                        // bypassing the rule below.
                        if (i == 6 && (item.Order.__nd629c9353528bd09ad90b313() == 10034 || item.Order.__nd629c9353528bd09ad90b313() == 10073) || i == 7 && item.Order.__nd629c9353528bd09ad90b313() == 10030) {
                            row.tfs[i].IsEnabled = true;
                        }
                        else {
                            // A formatted cell is enabled only when there are no linked orders.
                            // Example: column 41 on an order with linked orders gets a format, so
                            // IsEnabled is false. Column 46 has the flag forced true, so a
                            // formatted column 46 cell is always disabled.
                            row.tfs[i].IsEnabled = !cellHasLinkedOrders || tempSettings == null;
                        }
                    }
                }
            }
            catch (Exception es) {
                Utils.__n78510eb8c502b5d74fec6973(es);
            }
        }

        /// <summary>
        /// Returns false when the row has no order. Otherwise it asks OrderService about the order
        /// itself and then about its two related orders together, and is true if either answer's
        /// flag is set.
        /// </summary>
        private static bool HasLinkedOrders(OrderRow item) {
            if (item.Order == null) return false;
            return AppContext2.OrderService.__n5f232ba2169e7557d2097fc2(item.Order).__n3a2c61c7a8b7b2facc7d2322 || AppContext2.OrderService.__n31b9f0c21f00d64f82370844(new[] { item.Order.__n36482e35f392709b98b3f805(), item.Order.__naf35d92c226e1f6decf26b25() }).__n3a2c61c7a8b7b2facc7d2322;
        }

        public override string ToString() {
            return "ORDERSPANEL";
        }

        /// <summary>
        /// Order matters. The grid and its template row must exist before jbInit, and ahlu must be
        /// set before the ShowToolBar setter runs at the end.
        /// </summary>
        public OrdersPanel(AppContext2.AppContext panel) : base(panel) {
            lcq = new AdvancedButton {IsTradingButton = true};
            lcr = new AdvancedButton {IsTradingButton = true};
            lcs = new AdvancedButton {IsTradingButton = true};
            lct = new AdvancedButton {IsTradingButton = true};
            lcu = new AdvancedButton {IsTradingButton = true};
            lcv = new AdvancedButton {IsTradingButton = true};
            lcw = new AdvancedButton {IsTradingButton = true};
            lcx = new AdvancedButton {IsTradingButton = true};
            lcy = new AdvancedButton {IsTradingButton = true};
            lcz = new AdvancedButton {IsTradingButton = true};
            lda = new AdvancedButton {IsTradingButton = true};
            ldb = new System.Windows.Forms.ToolStripMenuItem();
            ldc = new System.Windows.Forms.ToolStripMenuItem();
            ldd = new System.Windows.Forms.ToolStripMenuItem();
            lde = new System.Windows.Forms.ToolStripMenuItem();
            ldf = new System.Windows.Forms.ToolStripMenuItem();
            ldg = new System.Windows.Forms.ToolStripMenuItem();
            ldh = new System.Windows.Forms.ToolStripMenuItem();
            ldi = new System.Windows.Forms.ToolStripMenuItem();
            ldj = new System.Windows.Forms.ToolStripMenuItem();
            ldk = new System.Windows.Forms.ToolStripMenuItem();
            ldl = new System.Windows.Forms.ToolStripMenuItem();
            ldm = new Panel();
            ldn = new Grid.AccountToolStrip();
            ldo = new AutoHideToolstrip();
            ldp = PlacedFrom.OrdersPanel;
            SymbolInfoEnabled = true;
            ahqv = ApplicationPanel.SelectionState.Multiple;
            ahmt = new QuickTable2();
            // The template row is built from the panel's cache with a null order. Event-driven
            // rows use a null cache and a real order.
            ahmt.smq(CreateOrderItem(panel.__n9da5bb750a8199ca7dc13853, null, ahry.__ne4c9b87fb64783130bfcac02()), this);
            this.ahkl = true;
            this.ahkm = true;
            // ahlu is the negation of the Localizer result for the toolbar key, and it caps
            // whether the toolbar can ever be shown.
            ahlu = !Localizer.__nfd425c7f5da1fc3f95feb648("panel.orders.menu.ShowToolbar");
            jbInit();
            UpdatePanelName();
            IsCustomTitle = true;
            // The search control is first attached to ldm. The ShowToolBar assignment that follows
            // then detaches it again while the toolbar is hidden.
            SetUpSearchControl(null, ldm, false);
            ShowToolBar = false;
        }

        /// <summary>
        /// Every row, including the template row, is created here, so a subclass can override this
        /// to supply its own OrderRow type.
        /// </summary>
        public virtual OrderRow CreateOrderItem(DataCache multiCache, Calendar.Order order, AppContext2.SessionSettings sessionSettings) {
            return new OrderRow(multiCache, order, sessionSettings);
        }

        public override string PanelHeader => Localizer.__n8d65d341c7c2363f50df522e("panel.orders");

        public override bool ShowToolBar {
            get => base.ShowToolBar;
            // The stored value is value && ahlu. Example: with ahlu false, setting true stores
            // false, so ldm stays hidden and the search control is detached.
            set {
                ldm.Visible = base.ShowToolBar = value && ahlu;
                SetUpSearchControl(null, ShowToolBar ? ldm : null, false);
            }
        }
    }
}
