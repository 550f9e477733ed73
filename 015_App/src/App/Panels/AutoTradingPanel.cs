/*
 * Works as a trading-tools renderer that passes one selected strategy's orders and positions to
 * its storage. Setting PerfItem moves the order and remove-position listeners from the old item to
 * the new one. Each event looks the item up in the app's data cache, keeps it only if its id
 * preferences equal the panel's fIdPreferences, and hands it to storage.AddOrderPosition. Entry
 * orders and child orders go through, except those classified as stop-loss or take-profit. Each
 * cache handler that Subscribe adds after the base hookup has a matching removal in Unsubscribe.
 */
using System;
using BuilderPanels;
using Charting;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using Performance;

namespace App.Panels
{
    public class AutoTradingPanel : FilteredTradeSource
    {
        public override IPerformItems PerfItem
        {
            get
            {
                return base.PerfItem;
            }
            set
            {
                // The listeners are detached while the old item is still current and attached
                // again after the base setter has run, so only the current strategy sends events
                // to this panel.
                Unsubscribe_Drawing_LotSize_Changed_Events();
                base.PerfItem = value;
                Subscribe_Drawing_LotSize_Changed_Events();
            }
        }

        public AutoTradingPanel(Core2.AppContext app, TradingToolsStorage storage)
            : base(app, storage)
        {
        }

        private void Subscribe_Drawing_LotSize_Changed_Events()
        {
            // Items that are not account performance items get no listeners.
            IAccountPerformItems obj = fPerfItem as IAccountPerformItems;
            if (obj != null)
            {
                obj.AddRemovePositionListener(new PositionMessageHandler(selectedStrategy_RemovePositionEvent));
                obj.AddOrderListener(new OpenOrderHandler(selectedStrategy_AddOrderEvent));
            }
        }

        private void Unsubscribe_Drawing_LotSize_Changed_Events()
        {
            IAccountPerformItems obj = fPerfItem as IAccountPerformItems;
            if (obj != null)
            {
                // A new delegate for the same method and target compares equal to the one added
                // earlier, which lets these remove calls match the earlier adds.
                obj.RemoveRemovePositionListener(new PositionMessageHandler(selectedStrategy_RemovePositionEvent));
                obj.RemoveOrderListener(new OpenOrderHandler(selectedStrategy_AddOrderEvent));
            }
        }

        private void selectedStrategy_AddOrderEvent(IPerformItems sender, OpenOrderMessage message)
        {
            // The event is logged and dropped instead of throwing on the lookups below.
            if (message == null || fApp == null || storage == null)
            {
                Utils.Log("AutoTradingPanel::selectedStrategy_AddOrderEvent::Reason:message == null || fApp == null || storage == null");
                return;
            }

            Order order = fApp.FeatureFlags.GetDataCache().FindOrder(message.OrderNumber);
            // When the order is not found, the ?. yields null, so the event goes on only if
            // fIdPreferences is also null. In that case nothing is stored, because both later
            // conditions need an order.
            if (fIdPreferences != ((TradeItem)order)?.GetIdPreferences())
            {
                return;
            }

            // A parent id counts only when it is neither empty nor "-1".
            bool hasParent = order != null && order.GetParentOrderId() != "" && order.GetParentOrderId() != "-1";
            if ((order != null && order.IsEntryOrder()) || hasParent)
            {
                bool isStopLoss = false;
                bool isTakeProfit = false;
                // The order is non-null here, because either it is an entry order or hasParent
                // already checked it. A non-entry child of order type 10073, or any order flagged
                // IsSLOrder, counts as a stop-loss.
                if ((hasParent && order.GetOrderType() == 10073 && !order.IsEntryOrder()) || order.IsSLOrder)
                {
                    isStopLoss = true;
                }
                else if ((hasParent && OrderExecutionHelper.IsLimitType(order.GetOrderType()) && !order.IsEntryOrder()) || order.IsTPOrder)
                {
                    isTakeProfit = true;
                }

                // Example: a non-entry child limit order is a take-profit and is skipped, while an
                // entry order with neither flag set is stored.
                if (!(isStopLoss || isTakeProfit))
                {
                    storage.AddOrderPosition((TradeItem)order);
                }
            }
        }

        private void selectedStrategy_RemovePositionEvent(IPerformItems sender, PositionMessage message)
        {
            // There is no null check on message or on the cache here, unlike the order handler. A
            // position that is not found is stored only if fIdPreferences is also null.
            IPosition position = fApp.FeatureFlags.GetDataCache().FindPosition(message.PositionId);
            if (fIdPreferences == ((TradeItem)position)?.GetIdPreferences())
            {
                storage.AddOrderPosition((TradeItem)position);
            }
        }

        public override void Subscribe()
        {
            base.Subscribe();
            // Each handler added here is removed in Unsubscribe in the same order, again with
            // fresh delegates that compare equal.
            fApp.FeatureFlags.GetDataCache().AdpriviTecddedHandler(new DataEventHandler(orderAdded_internal));
            fApp.FeatureFlags.GetDataCache().AddOrderRemovedHandler(new PositionChangedHandler(orderRemoved_internal));
            fApp.FeatureFlags.GetDataCache().AddPositionAddedHandler(new Action<DataCache, IPosition>(positionAdded_internal));
            fApp.FeatureFlags.GetDataCache().AddPositionRemovedHandler(new Action<DataCache, IPosition>(positionRemoved_internal));
            fApp.FeatureFlags.GetAlgoOrderCache().AddAlgoOrderHandler(new AlgoOrderHandler(updateAlgoOrderAdded_internal));
        }

        public override void Unsubscribe()
        {
            base.Unsubscribe();
            fApp.FeatureFlags.GetDataCache().RemoveOrderAddedHandler(new DataEventHandler(orderAdded_internal));
            fApp.FeatureFlags.GetDataCache().RemoveOrderRemovedHandler(new PositionChangedHandler(orderRemoved_internal));
            fApp.FeatureFlags.GetDataCache().RemovePositionAddedHandler(new Action<DataCache, IPosition>(positionAdded_internal));
            fApp.FeatureFlags.GetDataCache().RemovePositionRemovedHandler(new Action<DataCache, IPosition>(positionRemoved_internal));
            fApp.FeatureFlags.GetAlgoOrderCache().RemoveAlgoOrderHandler(new AlgoOrderHandler(updateAlgoOrderAdded_internal));
        }
    }
}
