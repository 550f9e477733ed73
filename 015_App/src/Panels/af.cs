/*
 * Three panels for an options trading view. OptionPositionsPanel and OptionOrdersPanel reuse the
 * generic positions and orders panels but take their data from an OptionTrader's TradeCache. Their
 * constructors subscribe to that cache's events, and the handlers pass each change to the base
 * class's add, remove and update methods. The virtual cache-event overrides are left empty, so the
 * base logic runs only when these handlers call it. Each panel supplies its own per-column totals
 * callback, and destroy unsubscribes from the cache. PortfolioInstrumentPanel hosts a
 * PortfolioControl and repopulates it when the active portfolio's instruments change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache;
using AccountsPanel;
using AccountsUi;
using AppSettings;
using Calendar;
using Localization;
using NetTrader;
using OrderEntry;
using PanelEnums;
using QuickTables;

namespace Panels
{
    public class OptionPositionsPanel : PositionsPanel
    {
        /// <summary>
        /// Set by the constructor and cleared by destroy; after destroy, GetPositionList returns an
        /// empty list.
        /// </summary>
        private OptionTrader optionTrader;

        public OptionPositionsPanel(OptionTrader optionTrader) : base(AppContext2.AppContext.CurrentUser(), true)
        {
            this.optionTrader = optionTrader;

            // The four cache subscriptions are removed again in destroy, and the two lists must
            // stay in step.
            this.optionTrader.TradeCache.AddPaperAddedHandler(new PaperPositionHandler(this.OnPaperAdded));
            this.optionTrader.TradeCache.AddPaperRemovedHandler(new PaperPositionHandler(this.OnPaperRemoved));
            this.optionTrader.TradeCache.AddPapersReloadedHandler(new ActionCallback(this.OnPapersReloaded));
            this.optionTrader.TradeCache.AddPaperChangedHandler(new PaperChangedHandler(this.OnPaperChanged));

            this.showTotals = false;
            this.isSortedByStrike = false;
            this.showClosedPositions = false;
            this.isColumnsLocked = false;
            this.isPanelReady = true;

            ToolStripMenuItem menu = this.GetMenuCommandById("panel.copypanel");
            if (menu != null)
                menu.Visible = false;

            // The totals callback is not attached here but in populate, so custom totals only
            // appear after the first populate.
            this.quickTable.ShowTotals = true;
            // Column 3 is also the column whose total GetTotalText computes as a signed sum.
            this.quickTable.tableColumns[3].IsSortColumn = true;
        }

        public override void destroy()
        {
            // New delegate instances are built for removal; C# delegates compare equal by target
            // and method, so they match the ones registered in the constructor.
            if (optionTrader?.TradeCache != null)
            {
                optionTrader.TradeCache.RemovePaperAddedHandler(new PaperPositionHandler(this.OnPaperAdded));
                optionTrader.TradeCache.RemovePaperRemovedHandler(new PaperPositionHandler(this.OnPaperRemoved));
                optionTrader.TradeCache.RemovePapersReloadedHandler(new ActionCallback(this.OnPapersReloaded));
                optionTrader.TradeCache.RemovePaperChangedHandler(new PaperChangedHandler(this.OnPaperChanged));
                optionTrader = null;
            }
            base.destroy();
        }

        private void OnPapersReloaded()
        {
            this.populate();
        }

        /// <summary>
        /// Calls the base implementation explicitly, because this class overrides the virtual
        /// method with an empty body.
        /// </summary>
        private void OnPaperRemoved(Paper paper)
        {
            if (paper.Position != null)
                base.BaseDataCache_RemovePositionEvent(null, paper.Position);
        }

        /// <summary>
        /// Papers without a Position are ignored. UpdateOptionColumns runs after the add so the new
        /// row gets its Trader set and the option columns are refreshed.
        /// </summary>
        private void OnPaperAdded(Paper paper)
        {
            if (paper.Position != null)
            {
                base.BaseDataCache_AddPositionEvent(null, paper.Position);
                UpdateOptionColumns();
            }
        }

        /// <summary>
        /// Scans every row and fires an update on each item whose position Id matches the changed
        /// paper's position; byQuote is not used.
        /// </summary>
        private void OnPaperChanged(Paper paper, bool byQuote)
        {
            if (paper.Position != null)
            {
                foreach (TreeRow row in this.quickTable.Rows)
                {
                    PositionItem row_item = row.Item as PositionItem;
                    if (row_item != null && ((DataCacheBusinessObject)row_item.Position).Id == ((DataCacheBusinessObject)paper.Position).Id)
                        row_item.fireUpdate();
                }
            }
        }

        /// <summary>
        /// The totals callback is re-attached after the base populate, then the option columns are
        /// refreshed on the rebuilt rows.
        /// </summary>
        public override void populate()
        {
            base.populate();
            this.quickTable.TotalTextProvider = new QuickTable2.TotalTextHandler(this.GetTotalText);
            UpdateOptionColumns();
        }

        /// <summary>
        /// Builds the panel's rows from the trade cache's papers, skipping papers with no Position.
        /// An empty list is returned when the trader or its cache is null, as after destroy.
        /// </summary>
        protected override List<IPosition> GetPositionList()
        {
            if (optionTrader?.TradeCache == null)
                return new List<IPosition>();
            List<Paper> papers = optionTrader.TradeCache.GetPapers();
            List<IPosition> result = new List<IPosition>();
            foreach (Paper paper in papers)
            {
                if (paper.Position != null)
                    result.Add(paper.Position);
            }
            return result;
        }

        /// <summary>
        /// Only positions that are also Order instances reach the close dialog. Any exception from
        /// building the list or from the dialog is shown to the user.
        /// </summary>
        public override void closeAllPositions(object event_sender, EventArgs e)
        {
            try
            {
                List<IPosition> positionList = GetPositionList();
                ClosePositionsForm.ShowCloseDialog(false, new List<Order>(positionList.OfType<Order>()), null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Left empty so that calls through the virtual method do nothing; only the TradeCache
        /// handlers above reach the base add logic.
        /// </summary>
        protected override void BaseDataCache_AddPositionEvent(DataCache sender, IPosition position)
        {
        }

        protected override void BaseDataCache_RemovePositionEvent(DataCache sender, IPosition position)
        {
        }

        public override string ToString() => "OPTION_POSITIONSPANEL";

        /// <summary>
        /// Columns 37 to 42 show the table's precomputed total parTotalValue, and column 41 is
        /// formatted as a percentage. "P3" multiplies by 100 with three decimals, so 0.01234
        /// becomes about 1.234 %. Column 3 gets a freshly computed signed sum. Every other column
        /// returns false with a zero total and an empty string.
        /// </summary>
        private bool GetTotalText(TableColumn col, out double totalValue, out string formatedTotalValue, int parTotalCount, double parTotalValue, double parAbsTotalValue)
        {
            totalValue = 0;
            formatedTotalValue = string.Empty;

            int index = col.columnIndex;
            if (!((index > 36 && index < 43) || index == 3))
                return false;

            if (index != 3)
            {
                totalValue = parTotalValue;
                if (index == 41)
                    formatedTotalValue = parTotalValue.ToString("P3");
                else
                    formatedTotalValue = NumberFormat.Format(parTotalValue, Utils.DetectPrecision(parTotalValue, 2, 4));
                return true;
            }

            double delta = 0d;
            int maxPrecision = 0;

            // Top-level rows are skipped. Each remaining row is cast to PositionItem, and its
            // Cells[2] value is unboxed as double, so such rows must carry a PositionItem and a
            // boxed double.
            for (int i = 0; i < quickTable.Rows.Count; i++)
            {
                if (!(quickTable.Rows[i] is TopLevelRow))
                {
                    PositionItem item = quickTable.Rows[i].Item as PositionItem;
                    // Rows for the trader's underlying instrument are left out, so the sum covers
                    // only the option legs. With no qualifying rows the total is 0, formatted at
                    // precision 0.
                    if (item.GetCurrentInstrument() != this.optionTrader.GetUnderlyingInstrument())
                    {
                        delta += OptionTraderPanel.CalculateSignedValue(item.Position.Quantity, (double)quickTable.Rows[i].Cells[2].Value, ((Order)item.Position).GetMultiplier());
                        // The total is formatted with the largest price precision among the rows
                        // that were summed.
                        maxPrecision = Math.Max(((Order)item.Position).GetPriceType().getPrecision(), maxPrecision);
                    }
                }
            }
            totalValue = delta;
            formatedTotalValue = NumberFormat.Format(totalValue, maxPrecision);
            return true;
        }

        /// <summary>
        /// Gives every PositionItem row the option trader, then unhides columns 37 to 42.
        /// Visibility is set before UpdateColumns, widths, header and the row refresh so that those
        /// steps see the final column set.
        /// </summary>
        private void UpdateOptionColumns()
        {
            if (quickTable == null)
                return;

            foreach (TreeRow row in quickTable.Rows)
            {
                PositionItem item = row.Item as PositionItem;
                if (item != null)
                    item.Trader = optionTrader;
            }
            TableColumn col1 = quickTable.tableColumns[37];
            TableColumn col2 = quickTable.tableColumns[38];
            TableColumn col3 = quickTable.tableColumns[39];
            TableColumn col4 = quickTable.tableColumns[40];

            quickTable.tableColumns[41].Hidden = quickTable.tableColumns[42].Hidden = false;
            col1.Hidden = col2.Hidden = col3.Hidden = col4.Hidden = false;
            quickTable.UpdateColumns();
            quickTable.UpdateColumnWidths();
            quickTable.UpdateHeader();
            quickTable.RefreshRows(true);
        }

        /// <summary>
        /// Base defaults and column visibility are applied first. Column 25 is then hidden, and
        /// UpdateOptionColumns runs last, so columns 37 to 42 end up visible whatever the defaults
        /// say.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            ApplyColumnVisibility();
            SetColumnDisplayOrder();

            this.quickTable.tableColumns[25].Hidden = true;
            this.UpdateOptionColumns();
        }
    }

    public class OptionOrdersPanel : OrdersPanel
    {
        /// <summary>
        /// Set by the constructor and cleared by destroy; GetOrdersList returns an empty list once
        /// it is null.
        /// </summary>
        private OptionTrader optionTrader;

        public OptionOrdersPanel(OptionTrader optionTrader)
            : base(AppContext2.AppContext.CurrentUser())
        {
            this.optionTrader = optionTrader;

            // A reload repopulates the whole panel. Each of the seven subscriptions has a matching
            // removal in destroy.
            this.optionTrader.TradeCache.AddOrdersReloadedHandler(new ActionCallback(this.populate));
            this.optionTrader.TradeCache.AddOrderReplacedHandler(new Action<DataCache, Order>(this.OnOrderReplaced));
            this.optionTrader.TradeCache.AddOrderModifiedHandler(new Action<DataCache, Order>(this.OnOrderModified));
            this.optionTrader.TradeCache.AddOrderClosedHandler(new OrderEventHandler(this.OnOrderClosedEvent));
            this.optionTrader.TradeCache.AddOrderCancelledHandler(new OrderEventHandler(this.OnOrderCancelledEvent));
            this.optionTrader.TradeCache.AdpriviTecddedHandler(new Action<DataCache, Order>(this.OnOrderAdded));
            this.optionTrader.TradeCache.AddOrderRemovedHandler(new OrderEventHandler(this.OnOrderRemoved));

            // Filled orders are hidden, and active-only listing follows the isFinished and
            // isCancelled checks in GetOrdersList.
            this.showTotals = this.showFilledOrders = false;
            this.isSortedByTime = false;
            this.isSortedByStrike = false;
            this.showClosedPositions = false;
            this.isLocked = false;
            this.isColumnsLocked = false;
            this.isPanelReady = true;

            ToolStripMenuItem menu = this.GetMenuCommandById("panel.copypanel");
            if (menu != null)
                menu.Visible = false;

            // Unlike the positions panel, the totals callback is attached once, in the
            // constructor.
            this.quickTable.TotalTextProvider = new QuickTable2.TotalTextHandler(GetTotalText);
            this.quickTable.ShowTotals = true;
            // Column 6 is also one of the two columns whose total GetTotalText computes.
            this.quickTable.tableColumns[6].IsSortColumn = true;
        }

        public override void destroy()
        {
            // The removal delegates compare equal to the registered ones by target and method.
            if (optionTrader?.TradeCache != null)
            {
                optionTrader.TradeCache.RemoveOrdersReloadedHandler(new ActionCallback(this.populate));
                optionTrader.TradeCache.RemoveOrderReplacedHandler(new Action<DataCache, Order>(this.OnOrderReplaced));
                optionTrader.TradeCache.RemoveOrderModifiedHandler(new Action<DataCache, Order>(this.OnOrderModified));
                optionTrader.TradeCache.RemoveOrderClosedHandler(new OrderEventHandler(this.OnOrderClosedEvent));
                optionTrader.TradeCache.RemoveOrderCancelledHandler(new OrderEventHandler(this.OnOrderCancelledEvent));
                optionTrader.TradeCache.RemoveOrderAddedHandler(new Action<DataCache, Order>(this.OnOrderAdded));
                optionTrader.TradeCache.RemoveOrderRemovedHandler(new OrderEventHandler(this.OnOrderRemoved));
                optionTrader = null;
            }
            base.destroy();
        }

        private void OnOrderRemoved(DataCache sender, Order order)
        {
            base.BaseDataCache_RemoveOrderEvent(sender, order);
        }

        private void OnOrderAdded(DataCache sender, Order order)
        {
            base.BaseDataCache_AddOrderEvent(sender, order);
        }

        private void OnOrderCancelledEvent(DataCache sender, Order order)
        {
            OnOrderCancelled(sender, order);
        }

        private void OnOrderClosedEvent(DataCache sender, Order order)
        {
            OnOrderClosed(sender, order);
        }

        /// <summary>
        /// Only the modified order goes through the base add path. The original order is not
        /// removed by this handler.
        /// </summary>
        private void OnOrderModified(DataCache sender, Order order)
        {
            base.BaseDataCache_AddOrderEvent(sender, order.GetModifiedOrder());
        }

        /// <summary>
        /// The replacement order is added through the base add path, and this handler does not
        /// remove the order it replaces.
        /// </summary>
        private void OnOrderReplaced(DataCache sender, Order order)
        {
            base.BaseDataCache_AddOrderEvent(sender, order.GetReplacementOrder());
        }

        /// <summary>
        /// With activeOnly, only orders that are neither finished nor cancelled are kept. Otherwise
        /// every cached order is returned in cache order.
        /// </summary>
        protected override List<Order> GetOrdersList(bool activeOnly)
        {
            if (optionTrader?.TradeCache == null)
                return new List<Order>();

            List<Order> result = new List<Order>();
            foreach (Order order in optionTrader.TradeCache.GetOrders())
            {
                if (!activeOnly || (!order.IsFinished() && !order.IsCancelled()))
                    result.Add(order);
            }
            return result;
        }

        protected override void CancelAll_Click(object sender, EventArgs e)
        {
            try
            {
                // Only active orders are offered for cancelling. OfType also drops any null
                // entries. Any exception is silently swallowed.
                List<Order> orderList = GetOrdersList(true);
                ClosePositionsForm.ShowCloseDialog(true, new List<Order>(orderList.OfType<Order>()), null, null);
            }
            catch { }
        }

        /// <summary>
        /// The overrides are empty so that calls through the virtual methods do nothing. The order
        /// handlers above call the base versions directly.
        /// </summary>
        protected override void BaseDataCache_AddOrderEvent(DataCache sender, Order order)
        {
        }

        protected override void BaseDataCache_RemoveOrderEvent(DataCache sender, Order order)
        {
        }

        public override string ToString() => "OPTION_ORDERSPANEL";

        /// <summary>
        /// Columns 6 and 7 both receive the same computed total; every other column returns false.
        /// Rows for the underlying instrument and orders whose side is 10076 are left out. Each
        /// remaining order's quantity is signed by ToSignedQuantity: negative mode for sides 10073
        /// and 10034, positive mode otherwise. It is then combined with the row's Cells[5] value
        /// and the order's multiplier.
        /// </summary>
        private bool GetTotalText(TableColumn col, out double totalValue, out string formatedTotalValue, int parTotalCount, double parTotalValue, double parAbsTotalValue)
        {
            totalValue = 0;
            formatedTotalValue = string.Empty;
            if (col.columnIndex != 6 && col.columnIndex != 7)
                return false;

            double delta = 0d;
            int maxPrecision = 0;

            // Non-top-level rows are cast to OrderRow, and their Cells[5] value is unboxed as
            // double, so such rows must carry an OrderRow and a boxed double.
            for (int i = 0; i < quickTable.Rows.Count; i++)
            {
                if (quickTable.Rows[i] is TopLevelRow)
                    continue;

                OrderRow item = quickTable.Rows[i].Item as OrderRow;
                if (item.GetCurrentInstrument() != this.optionTrader.GetUnderlyingInstrument() && item.Order.GetSide() != 10076)
                {
                    delta += OptionTraderPanel.CalculateSignedValue(
                        Utils.ToSignedQuantity(item.Order.Quantity, item.Order.GetPrice(), item.Order.GetSide() != 10073 && item.Order.GetSide() != 10034 ? Utils.SignMode.Positive : Utils.SignMode.Negative, item.Order.GetSide(), false),
                        (double)quickTable.Rows[i].Cells[5].Value, item.Order.GetMultiplier());
                    // The total's display precision is the largest price precision among the
                    // orders that were summed; with none it stays 0.
                    maxPrecision = Math.Max(item.Order.GetPriceType().getPrecision(), maxPrecision);
                }
            }

            totalValue = delta;
            formatedTotalValue = NumberFormat.Format(totalValue, maxPrecision);
            return true;
        }

        /// <summary>
        /// Column 29 is hidden right after the base reset, before column visibility and display
        /// order are applied. The table is then rebuilt and fully refreshed.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            this.quickTable.tableColumns[29].Hidden = true;
            ApplyColumnVisibility();
            SetColumnDisplayOrder();
            this.quickTable.UpdateColumns();
            this.quickTable.UpdateColumnWidths();
            this.quickTable.UpdateHeader();
            this.quickTable.RefreshAll();
        }
    }

    /// <summary>
    /// Instrument events are subscribed on the portfolio that is active when jbInit runs. destroy
    /// removes them from that same portfolio.
    /// </summary>
    [ControlName("OptionTraderPanel")]
    public class PortfolioInstrumentPanel : ApplicationPanel
    {
        private PortfolioControl portfolioControl;
        private LorbeVik.Cache.Instruments.InstrumentDescription selectedInstrument;
        /// <summary>
        /// Holds a closure over the portfolio subscribed in jbInit. destroy calls it once and then
        /// clears it, so a second destroy removes nothing.
        /// </summary>
        private Action removeInstrumentHandlers;

        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                // Hiding or showing the toolbar also toggles the portfolio control's panels.
                this.portfolioControl.PanelsVisible = base.ShowToolBar = value;
            }
        }

        public PortfolioInstrumentPanel()
            : base(AppContext2.AppContext.CurrentUser())
        {
            // isLoaded is set before jbInit runs, and jbInit is called from the constructor, so
            // subscriptions and the child control exist before the panel name is computed.
            isLoaded = true;
            jbInit();
            UpdatePanelName();

            HelpTopic = "portfolioPanel.helpIndex";
            initialSize = new Size(200, 150);
            this.isInitialized = true;
        }

        public override void jbInit()
        {
            // The local portfolio variable is captured by the removal closure below.
            var portfolio = AppContext2.AppContext.CurrentUser().PortfolioManager.GetActivePortfolio();
            portfolio.AddInstrumentAddedHandler(new Action<LorbeVik.Cache.Instruments.InstrumentDescription>(this.OnInstrumentAdded));
            portfolio.AddInstrumentRemovedHandler(new Action<LorbeVik.Cache.Instruments.InstrumentDescription>(this.OnInstrumentRemoved));
            portfolio.AddInstrumentReplacedHandler(new Action<LorbeVik.Cache.Instruments.InstrumentDescription, LorbeVik.Cache.Instruments.InstrumentDescription>(this.OnInstrumentReplaced));
            this.removeInstrumentHandlers = () =>
            {
                portfolio.RemoveInstrumentAddedHandler(new Action<LorbeVik.Cache.Instruments.InstrumentDescription>(this.OnInstrumentAdded));
                portfolio.RemoveInstrumentRemovedHandler(new Action<LorbeVik.Cache.Instruments.InstrumentDescription>(this.OnInstrumentRemoved));
                portfolio.RemoveInstrumentReplacedHandler(new Action<LorbeVik.Cache.Instruments.InstrumentDescription, LorbeVik.Cache.Instruments.InstrumentDescription>(this.OnInstrumentReplaced));
            };

            // CreatePortfolioControl is virtual. Any override must assign portfolioControl,
            // because the next lines use it straight away.
            this.CreatePortfolioControl();
            portfolioControl.Dock = DockStyle.Fill;
            portfolioControl.SelectionChanged += new ActionCallback(this.OnSelectionChanged);
            this.Controls.Add(this.portfolioControl);

            // quickTable is taken from the control only when its instruments table and model
            // exist; otherwise it keeps its previous value.
            if (portfolioControl.InstrumentsTable != null && this.portfolioControl.InstrumentsTable != null && this.portfolioControl.InstrumentsTable.Model != null)
                quickTable = portfolioControl.InstrumentsTable;

            ProcessHotkeysMenu();

            ResizePanel(794, 350);
            this.CenterOnOwner();
            InitializeSearchControl(this.portfolioControl.InstrumentsTable, this.portfolioControl.GetRightTopPanel());
        }

        /// <summary>
        /// Subclasses can override this to supply a different PortfolioControl instance.
        /// </summary>
        protected virtual void CreatePortfolioControl()
        {
            portfolioControl = new PortfolioControl();
        }

        public override void Localize()
        {
            base.Localize();
            if (this.portfolioControl != null)
                portfolioControl.UpdateTexts();
        }

        public override void preparePopup()
        {
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (this.portfolioControl != null)
                portfolioControl.ThemeChanged();
        }

        /// <summary>
        /// Stores the control's CurrentPortfolio as the selected instrument. OnInstrumentReplaced
        /// compares its InstrumentId to decide when to rename the panel.
        /// </summary>
        private void OnSelectionChanged()
        {
            selectedInstrument = portfolioControl.CurrentPortfolio;
            UpdatePanelName();
        }

        public override string PanelHeader
        {
            get { return Localizer.GetString("panel.portfolioInstruments"); }
        }

        /// <summary>
        /// The base populate always runs, but the portfolio control is refilled only while the
        /// panel state is Active.
        /// </summary>
        public override void populate()
        {
            base.populate();
            if (this.panelState != PanelState.Active)
                return;

            if (portfolioControl != null)
                portfolioControl.Populate();
        }

        public override string ToString() => "PORTFOLIOINSTRUMENTPANEL";
        public override void destroy()
        {
            // The base cleanup runs first, then the instrument subscriptions are removed from the
            // portfolio captured in jbInit.
            base.destroy();
            if (this.removeInstrumentHandlers != null)
            {
                this.removeInstrumentHandlers();
                this.removeInstrumentHandlers = null;
            }
        }

        private void OnInstrumentReplaced(LorbeVik.Cache.Instruments.InstrumentDescription oldInstrDescr, LorbeVik.Cache.Instruments.InstrumentDescription newInstrDescr)
        {
            try
            {
                // Repopulation is skipped while the control is already updating. The panel name is
                // refreshed only when the replacement has the selected instrument's id, and any
                // exception is swallowed.
                if (this.portfolioControl != null && !this.portfolioControl.IsUpdating)
                    this.portfolioControl.Populate();

                if (this.selectedInstrument != null && this.selectedInstrument.InstrumentId == newInstrDescr.InstrumentId)
                    UpdatePanelName();
            }
            catch { }
        }

        /// <summary>
        /// Exceptions from repopulating are swallowed, so a failed refresh leaves the control as it
        /// was.
        /// </summary>
        private void OnInstrumentRemoved(LorbeVik.Cache.Instruments.InstrumentDescription s)
        {
            try
            {
                if (this.portfolioControl != null && !this.portfolioControl.IsUpdating)
                    this.portfolioControl.Populate();
            }
            catch { }
        }

        private void OnInstrumentAdded(LorbeVik.Cache.Instruments.InstrumentDescription s)
        {
            try
            {
                // This also waits while the currently active portfolio is loading. That portfolio
                // is looked up now and may differ from the one subscribed in jbInit.
                if (this.portfolioControl != null && !this.portfolioControl.IsUpdating && !AppContext2.AppContext.CurrentUser().PortfolioManager.GetActivePortfolio().IsLoading())
                    this.portfolioControl.Populate();
            }
            catch { }
        }

        /// <summary>
        /// After the base total update, the control's layout is reset.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();
            if (this.portfolioControl != null)
                portfolioControl.ResetLayout();
        }

        /// <summary>
        /// Saves the control's layout without calling the base implementation.
        /// </summary>
        public override void UpdateItems()
        {
            if (this.portfolioControl != null)
                portfolioControl.SaveLayout();
        }
    }
}
