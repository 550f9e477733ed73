using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Orders;

namespace Screens
{
    /// <summary>
    /// Names the modify screen and the cancel dialog use for an order's change confirmation and its checks: the
    /// confirmation built from the order's values (Utils.CreateConfirmation), the order's type / amount / time in
    /// force, whether its SL/TP works outside the trading hours, the connection its cancel goes through, and the
    /// trading rights' checks of a change (TradeAllowance).
    /// </summary>
    internal static class ModifyActionNames
    {
        private static bool modifyDoubleClick;

        extension(Utils)
        {
            /// <summary>
            /// An order's confirmation: order type, side, amount, time in force, price and stop price texts,
            /// account, instrument, product type, its SL/TP; the other arguments (second leg, group, spread, price
            /// mode of a trailing stop, extra legs) as CreateConfirmation takes them; the effective-outside-hours
            /// value is not a row of the confirmation.
            /// </summary>
            public static ModifyActionData GetActionData(int orderType, int side, double amount, int timeInForce, string price, string stopPrice,
                string accountLogin, Trading.Orders.IInstrument instrument, ProductType productType, HistoryRequests2.OrderTriggerState slTp,
                Trading.Orders.OrderTemplate secondLeg, bool isGroup, OrderTypes.SpreadSettings spread, bool priceIsPrice, System.Collections.ArrayList legs,
                object changeInitiator, object reserved1, object reserved2, object reserved3, object reserved4, object reserved5, bool? effectiveValue)
            {
                OrderTypes.OrderConfirmation confirmation = Utils.CreateConfirmation(orderType, side, amount, timeInForce, price, stopPrice, accountLogin,
                    instrument, productType, secondLeg, isGroup, spread, priceIsPrice, legs);
                ApplySlTp(confirmation, slTp, instrument);
                ModifyActionData data = new ModifyActionData(confirmation);
                OrderTypes.PositionBase initiator = changeInitiator as OrderTypes.PositionBase;
                if (initiator != null)
                {
                    data.SetChangeInitiatorPosition(initiator);
                }
                return data;
            }

            /// <summary>
            /// A position's modify confirmation: the position's side, quantity, instrument, account and product with
            /// the new SL/TP; the two effective values are not rows of the confirmation.
            /// </summary>
            public static ModifyActionData CreateModifyActionData(OrderTypes.Position2 position, HistoryRequests2.OrderTriggerState slTp, bool isLong, object reserved,
                bool? slEffectiveValue, bool? tpEffectiveValue, object reserved2)
            {
                Trading.Orders.IInstrument instrument = position.GetInstrument();
                string openPrice = instrument != null ? instrument.formatPrice(position.GetOpenPrice(), true) : position.GetOpenPrice().ToString();
                OrderTypes.OrderConfirmation confirmation = Utils.CreateConfirmation(0, isLong ? 10000 : 10001, position.GetQuantity(), 0, openPrice, string.Empty,
                    position.GetAccount()?.AccountLogin, instrument, position.ProductCategory, null, false, null, false, null);
                ApplySlTp(confirmation, slTp, instrument);
                ModifyActionData data = new ModifyActionData(confirmation);
                data.SetChangeInitiatorPosition(position);
                return data;
            }

            /// <summary>A new SL/TP works outside the trading hours only when the user sets it so.</summary>
            public static bool DefaultEffectiveValue => false;

            /// <summary>The modify screen's cancel of an SL/TP asks through the cancel dialog (off: it is sent at once).</summary>
            public static bool ModifyDoubleClick
            {
                get { return modifyDoubleClick; }
                set { modifyDoubleClick = value; }
            }
        }

        extension(OrderTypes.ProtectiveOrder order)
        {

            /// <summary>Whether the order works outside the trading hours; the order model keeps no such value (null).</summary>
            public bool? IfEffectiveValue() => null;
        }

        extension(OrderConfirmationParameter)
        {
        }

        extension(TradeHistory.TradeAllowance)
        {
            public static bool CanModifyPosition(OrderTypes.Position2 position) => TradeHistory.TradeAllowance.CheckPositionModify(position).IsAllowed;
        }

        /// <summary>The SL/TP rows: a price in price mode (as the instrument writes it), else the distance; a trailing stop as such.</summary>
        private static void ApplySlTp(OrderTypes.OrderConfirmation confirmation, HistoryRequests2.OrderTriggerState slTp, Trading.Orders.IInstrument instrument)
        {
            if (confirmation == null || slTp == null)
            {
                return;
            }
            if (!slTp.IsStopPriceUnset)
            {
                confirmation.StopLossIsTrailing = slTp.IsStopLimit;
                confirmation.StopLossIsOffset = slTp.StopTriggerType != App.Alerts.OffsetType.Price && !slTp.IsStopLimit;
                confirmation.StopLossPrice = Format(slTp.StopPrice, slTp.StopTriggerType == App.Alerts.OffsetType.Price, instrument);
                if (!slTp.IsLimitPriceUnset)
                {
                    confirmation.StopLossLimitPrice = Format(slTp.LimitPrice, slTp.StopTriggerType == App.Alerts.OffsetType.Price, instrument);
                }
            }
            if (!slTp.IsTrailingPriceUnset)
            {
                confirmation.TakeProfitIsOffset = slTp.LimitTriggerType != App.Alerts.OffsetType.Price;
                confirmation.TakeProfitPrice = Format(slTp.TrailingPrice, slTp.LimitTriggerType == App.Alerts.OffsetType.Price, instrument);
            }
        }

        private static string Format(double value, bool isPrice, Trading.Orders.IInstrument instrument)
        {
            return isPrice && instrument != null ? instrument.formatPrice(value, true) : value.ToString();
        }
    }
}
