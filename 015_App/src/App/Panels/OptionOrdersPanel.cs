/*
 * Shows the option trader's paper orders in the shared orders table, fed from the trader's
 * PaperPositionCache. The constructor subscribes to the cache's reload, tracked, cancelled,
 * stop-loss and take-profit events and forwards each to the base panel's add or remove handlers,
 * and destroy removes the same set, so destroy must run for the cache to let go of the panel.
 * Several base behaviours such as auto-selection, flashing and market tracking are switched off,
 * and the copy-panel menu entry is hidden. A footer callback replaces the totals of columns 6 and
 * 7 with one signed notional sum over the listed orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Accounts;
using Controls2;
using Core2;
using Instruments2;
using Positions;
using PricingLibrary;
using QuickTableControls;
using Resources;
using Screens;


using TradeItem = OrderTypes.PositionBase;
using DataEventHandler = TradeHistory.OrderEventHandler;
namespace App.Panels
{
    using OptionTrader = PricingLibrary.OptionTrader;

    [ScreenName("OrdersPanel")]
    public class OptionOrdersPanel : Positions.OrdersPanel
    {
        /// <summary>
        /// Set in the constructor and cleared by destroy. The constructor reads its
        /// PaperPositionCache without a null check, so that cache must exist when the panel is
        /// built.
        /// </summary>
        private OptionTrader _optionTrader;

        public OptionOrdersPanel(OptionTrader optionTrader) : base(global::Charting.AppContext.Instance)
        {
            this._optionTrader = optionTrader;
            // Each subscription here has a matching removal in destroy; one added here without a
            // removal there keeps the panel referenced by the cache after it is closed.
            _optionTrader.PaperPositionCache.OrdersReloaded += new RefreshHandler(populate);
            _optionTrader.PaperPositionCache.OrderTracked += new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>(_optionTrader_OrderCreated);
            _optionTrader.PaperPositionCache.OrderCancelled += new DataEventHandler(_optionTrader_OrderRemoved);
            // Stop-loss and take-profit events carry the owning position, so the handlers below
            // take the protective order from it with GetStopOrder or GetTakeOrder.
            _optionTrader.PaperPositionCache.StopLossSet += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(_optionTrader_StopOrderAdded);
            _optionTrader.PaperPositionCache.TakeProfitSet += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(_optionTrader_TakeOrderAdded);
            _optionTrader.PaperPositionCache.TakeProfitSet += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(_optionTrader_TakeOrderRemoved);
            _optionTrader.PaperPositionCache.StopLossSet += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(_optionTrader_StopOrderRemoved);

            IsShouldAutoSelectNextRow = false;

            IsUsingPLColumnColor = false;

            IsShouldFlashInstruments = false;
            IsUsingSlpTPColumnColors = false;

            OrderFindOnMarket = false;
            IsInitialized = false;
            IsTrackingMarketChanges = false;
            IsExternalDataSource = true;

            var mi = GetMenuCommandById("panel.copypanel");
            if (mi != null)
            {
                mi.Visible = false;
            }
            // CellValueCallback now answers for every column's footer but only returns true for
            // columns 6 and 7.
            PositionStore.TotalFormatter = CellValueCallback;
            PositionStore.AllowReorder = true;

            PositionStore.tableColumns[6].IsUsingAddedColor = true;
        }
        public override void destroy()
        {
            // After the first call _optionTrader is null, so a second destroy goes straight to
            // base.destroy. Removing freshly built delegates works because delegate removal
            // matches on target and method, not on the instance.
            if (_optionTrader?.PaperPositionCache != null)
            {
                _optionTrader.PaperPositionCache.OrdersReloaded -= new RefreshHandler(populate);
                _optionTrader.PaperPositionCache.OrderTracked -= new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>(_optionTrader_OrderCreated);
                _optionTrader.PaperPositionCache.OrderCancelled -= new DataEventHandler(_optionTrader_OrderRemoved);
                _optionTrader.PaperPositionCache.StopLossSet -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(_optionTrader_StopOrderAdded);
                _optionTrader.PaperPositionCache.TakeProfitSet -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(_optionTrader_TakeOrderAdded);
                _optionTrader.PaperPositionCache.TakeProfitSet -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(_optionTrader_TakeOrderRemoved);
                _optionTrader.PaperPositionCache.StopLossSet -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(_optionTrader_StopOrderRemoved);
                _optionTrader = null;
            }
            base.destroy();
        }
        private void _optionTrader_StopOrderRemoved(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            HandlePositionRemovedStopOrder(sender, position);
        }
        private void _optionTrader_TakeOrderRemoved(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            HandlePositionRemovedTakeOrder(sender, position);
        }
        private void _optionTrader_TakeOrderAdded(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            // Calls the base implementation explicitly because this class overrides
            // BaseDataCache_AddOrderEvent with an empty body; a plain virtual call here would add
            // nothing.
            base.BaseDataCache_AddOrderEvent(sender, position.GetTakeOrder());
        }
        private void _optionTrader_StopOrderAdded(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            base.BaseDataCache_AddOrderEvent(sender, position.GetStopOrder());
        }
        private void _optionTrader_OrderRemoved(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
        {
            base.BaseDataCache_RemoveOrderEvent(sender, order);
        }
        private void _optionTrader_OrderCreated(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
        {
            base.BaseDataCache_AddOrderEvent(sender, order);
        }
        #region Overrides
        /// <summary>
        /// Builds a new list on each call from PaperPositionCache.Orders; a null cache gives an
        /// empty list.
        /// </summary>
        protected override List<OrderTypes.ProtectiveOrder> GetOrdersList(bool activeOnly)
        {
            if (_optionTrader.PaperPositionCache == null)
            {
                return new List<OrderTypes.ProtectiveOrder>();
            }
            List<OrderTypes.ProtectiveOrder> list = new List<OrderTypes.ProtectiveOrder>();
            foreach (OrderTypes.ProtectiveOrder order in _optionTrader.PaperPositionCache.Orders)
            {
                // With activeOnly true every cached order is kept; with false, orders flagged
                // IsSLOrder or IsTPOrder are left out. Example: a stop-loss order is listed for
                // true and skipped for false, a plain order is listed either way.
                if (activeOnly || (!order.IsSLOrder && !order.IsTPOrder))
                {
                    list.Add(order);
                }
            }
            return list;
        }
        /// <summary>
        /// Hands every cached order, cast to PositionBase, to the close-all dialog with a first
        /// argument of true, where the positions panel passes false. Any exception from the cast or
        /// the dialog is swallowed, so a failure leaves the click with no visible effect.
        /// </summary>
        protected override void CancelAll_Click(object sender, EventArgs e)
        {
            try
            {
                List<OrderTypes.ProtectiveOrder> ordersInCurrentView = GetOrdersList(true);
                ClosePositionsForm.ShowCloseAllPositions(true, ordersInCurrentView.Cast<TradeItem>().ToList(), null, null);
            }
            catch { }
        }
        /// <summary>
        /// Left empty so calls reaching this method through virtual dispatch add nothing; orders
        /// enter the table only through the cache handlers above, which call the base version
        /// directly.
        /// </summary>
        protected override void BaseDataCache_AddOrderEvent(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
        {

        }
        public override string ToString()
        {
            return "OPTION_ORDERSPANEL";
        }
        #region FooterCustomization
        /// <summary>
        /// Both columns 6 and 7 get the same total; the passed counts and totals are ignored. Group
        /// rows, rows whose instrument equals the trader's current instrument, and orders of type
        /// 10076 are skipped. The sum is formatted with the largest underlying precision among the
        /// summed rows, or 0 when no row counts.
        /// </summary>
        private bool CellValueCallback(QuickTableColumn col, out double totalValue, out string formatedTotalValue, int parTotalCount, double parTotalValue, double parAbsTotalValue)
        {
            totalValue = 0;
            formatedTotalValue = string.Empty;

            if (col.Index != 6 && col.Index != 7)
                return false;
            double total = 0;
            int precCount = 0;
            for (var i = 0; i < PositionStore.Rows.Count; i++)
            {
                if (PositionStore.Rows[i] is GroupRow)
                    continue;

                // Every non-group row must hold an OrderTableModel, since the result is used on
                // the next line without a null check.
                OrderTableModel rowOrder = PositionStore.Rows[i].rowBase as OrderTableModel;
                if (rowOrder.GetCurrentInstrument() == _optionTrader.GetCurrentInstrument())
                    continue;

                if (rowOrder.CurrentOrder.OrderType != 10076)
                {
                    double price;
                    // Types 10073 and 10034 price through GetCorrectSpecialOrderPrice, all other
                    // types through GetCorrectOrderPrice; both receive the order's current price
                    // and its own Price.
                    if (rowOrder.CurrentOrder.OrderType != 10073 && rowOrder.CurrentOrder.OrderType != 10034)
                    {
                        price = Utils.GetCorrectOrderPrice(rowOrder.CurrentOrder.OrderType, rowOrder.CurrentOrder.GetCurrentPrice(), rowOrder.CurrentOrder.Price);
                    }
                    else
                    {
                        price = Utils.GetCorrectSpecialOrderPrice(rowOrder.CurrentOrder.OrderType, rowOrder.CurrentOrder.GetCurrentPrice(), rowOrder.CurrentOrder.Price);
                    }

                    // The column 5 cell value is unboxed straight to double, so it must hold a
                    // boxed double or this throws InvalidCastException.
                    total += OptionTraderPanel.SignedNotional(
                        Utils.Round(price, 0),
                        (double)PositionStore.Rows[i].Cells[5, true].Value,
                        rowOrder.CurrentOrder.Operation);

                    // Precision only grows: rows with precision 2 and 4 format the total with 4
                    // places.
                    precCount = Math.Max(rowOrder.CurrentOrder.UnderlyingInstrumentInfo.getPrecision(), precCount);
                }
            }

            totalValue = total;
            formatedTotalValue = CachedInstrument.FormatValue(totalValue, precCount);
            return true;
        }
        #endregion
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // Column 29 is hidden after the base defaults are applied, so the base reset cannot
            // show it again, and before the column rebuild calls below.
            PositionStore.tableColumns[29].Hidden = true;

            UpdateHiddenColumns();
            SetColumnDisplayOrder();

            PositionStore.CollectUpdateColumns();
            PositionStore.SortColumns();
            PositionStore.RebuildColumnMenu();
            PositionStore.RequestRepaint();
        }
        #endregion
    }
}
