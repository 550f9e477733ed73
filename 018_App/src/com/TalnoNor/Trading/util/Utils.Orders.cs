using System;
using System.Collections;
using Charting;
using com.TalnoNor.Trading.cache;
using OrderTypes;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The order side of Utils: the confirmation text of a new order, the error of
    /// a server answer, the expiry of a good-till-date order and the price display switches the
    /// instruments read.
    /// </summary>
    public partial class Utils
    {
        /// <summary>
        /// When set, prices are always shown with the instrument's own precision
        /// (CachedInstrument.formatPricePrecision does not widen it to show every digit).
        /// </summary>
        public static bool UseInstrumentPrecision;

        /// <summary>
        /// The order tables' price columns (ResolveOrderPrice by the order type): the order's price (NaN
        /// for a stop-type order, which has no limit price) and its stop price.
        /// </summary>
        public static double GetOrderPrice(int orderType, double price, double stopPrice)
        {
            return ResolveOrderPrice(price, stopPrice, OrderPriceKind.LIMIT, orderType, true);
        }

        /// <summary>
        /// The price the option trader counts an order's notional at: a market order (10031) at the current
        /// market price, any other order at its own price (the current price while it has none).
        /// </summary>
        public static double GetCorrectOrderPrice(int orderType, double currentPrice, double price)
        {
            if (orderType == OrderTypeMarket || double.IsNaN(price) || price == 0)
                return currentPrice;
            return price;
        }

        /// <summary>
        /// The same for the stop kinds: a stop (10073) at its trigger price, a trailing stop (10034), whose
        /// trigger follows the market, at the current market price.
        /// </summary>
        public static double GetCorrectSpecialOrderPrice(int orderType, double currentPrice, double price)
        {
            if (orderType == OrderTypeTrailingStop)
                return currentPrice;
            return GetCorrectOrderPrice(orderType, currentPrice, price);
        }

        public static double GetStopPrice(int orderType, double price, double stopPrice)
        {
            return ResolveOrderPrice(price, stopPrice, OrderPriceKind.STOP, orderType, true);
        }

        /// <summary>
        /// When set, an instrument on the tester route matches the same tradable instrument on any
        /// other route (CachedInstrument's instrument comparison).
        /// </summary>
        public static bool IsTesterRouteShared;

        /// <summary>
        /// Builds the confirmation of a new order (the text the order entry asks the user to
        /// confirm and the strategies write to their log): side, order type with time in force
        /// and product type, amount, instrument with exchange and route, price/stop price and the
        /// account or group. The builder is picked by the order type (OrderConfirmation.Create).
        /// </summary>
        /// <param name="orderType">order type code (10030 limit, 10031 market, 10073 stop, ...)</param>
        /// <param name="side">10000 buy, 10001 sell</param>
        /// <param name="amount">the amount as it is shown (lots or units)</param>
        /// <param name="tif">time in force code</param>
        /// <param name="price">formatted price (limit price, or the offset of a trailing stop)</param>
        /// <param name="stopPrice">formatted stop price</param>
        /// <param name="accounts">the account names, or the group name when isGroup</param>
        /// <param name="instrument">the instrument</param>
        /// <param name="productType">product type</param>
        /// <param name="secondLeg">the OCO second-leg settings, or null</param>
        /// <param name="isGroup">the order goes to a MAM group (accounts is the group's name)</param>
        /// <param name="spread">the spread-order settings, or null</param>
        /// <param name="priceIsPrice">the trailing stop is given as a price, not as an offset</param>
        /// <param name="legs">the order type's extra properties, or null</param>
        public static OrderConfirmation CreateConfirmation(int orderType, int side, double amount, int tif, string price, string stopPrice, string accounts, IInstrument instrument, ProductType productType, global::Trading.Orders.OrderTemplate secondLeg, bool isGroup, SpreadSettings spread, bool priceIsPrice, ArrayList legs)
        {
            var details = new OrderDetails
            {
                Request = instrument,
                // The spread confirmation reads the side from Quantity.
                Quantity = side,
                Comment = Localization2.Translate("general.trading." + ActiveTradeManager.GetOrderSideName(side)),
                Description = OrderTypeMapper.GetOrderTypeName(orderType),
                ClientId = tif > 0 ? Localization2.Translate("property." + ActiveTradeManager.GetTifName(tif)) : string.Empty,
                Status = instrument != null ? global::Trading.Orders.CachedInstrument.GetProductTypeName(instrument, productType) : string.Empty,
                Note = FormatConfirmationAmount(amount),
                Tag = instrument?.ShortName ?? string.Empty,
                Reference = string.Empty,
                ExternalId = instrument?.TradingExchange ?? string.Empty,
                Memo = instrument?.RouteName ?? string.Empty,
                Label = accounts ?? string.Empty,
                IsEnabled = isGroup,
                Symbol = price,
                TradableId = stopPrice,
                TimeInForce = secondLeg,
                PriceSource = spread,
                IsStopLoss = priceIsPrice,
                Legs = legs,
            };
            var confirmation = OrderConfirmation.Create(orderType, details);
            confirmation.OffsetMode = Utils.OffsetMode;
            return confirmation;
        }

        /// <summary>The amount as the confirmation shows it: no trailing zeros ("2", "0.5").</summary>
        private static string FormatConfirmationAmount(double amount)
        {
            if (double.IsNaN(amount) || double.IsInfinity(amount))
            {
                return string.Empty;
            }
            return ((decimal)amount).ToString("0.########", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The error a server answer to an order request carries: the text of its
        /// &lt;error code="N"&gt;text&lt;/error&gt; element (also the &lt;error code&gt;text&lt;/error code&gt;
        /// form the modify dialog builds); null when the answer has no error (an accepted order
        /// answers with &lt;order-id&gt;) or is null.
        /// </summary>
        public static string GetOrderError(string answer)
        {
            if (string.IsNullOrEmpty(answer))
            {
                return null;
            }
            int start = answer.IndexOf("<error", StringComparison.OrdinalIgnoreCase);
            if (start < 0)
            {
                return null;
            }
            int textStart = answer.IndexOf('>', start);
            if (textStart < 0)
            {
                return answer;
            }
            textStart++;
            int end = answer.IndexOf("</error", textStart, StringComparison.OrdinalIgnoreCase);
            string text = end < 0 ? answer.Substring(textStart) : answer.Substring(textStart, end - textStart);
            text = text.Trim();
            return text.Length == 0 ? answer : text;
        }

        /// <summary>
        /// The expiry of a new order: the date of expireDate at the time of day of expireTime;
        /// when no date is set (MinValue), defaultExpire. Market orders (10031) have no expiry
        /// (DateTime.MinValue).
        /// </summary>
        /// <summary>
        /// The time in force a new order of the type starts with: the user's default for limit,
        /// stop-limit and stop orders (tif_Limit, tif_StopLimit, tif_Stop) when the instrument's
        /// route allows it; else the first the route allows of 10008, 10011, 10010, 11000 and
        /// 11003 (the order of ModifyOrderData.GetDefaultTif); 10008 when none is allowed.
        /// </summary>
        public static int GetDefaultTif(int orderType, IInstrument instrument)
        {
            int preferred = 0;
            if (orderType == OrderTypeLimit)
                preferred = Utils.tif_Limit;
            else if (orderType == OrderTypeStopLimit)
                preferred = Utils.tif_StopLimit;
            else if (orderType == OrderTypeStop || orderType == OrderTypeStopMarket)
                preferred = Utils.tif_Stop;
            if (preferred > 0 && OrderTicket.IsTifAllowed(instrument, preferred, orderType))
                return preferred;
            foreach (int tif in new int[] { 10008, 10011, 10010, 11000, 11003 })
            {
                if (OrderTicket.IsTifAllowed(instrument, tif, orderType))
                    return tif;
            }
            return 10008;
        }

        public static DateTime GetExpireTime(int orderType, DateTime expireDate, DateTime expireTime, DateTime defaultExpire, IInstrument instrument)
        {
            if (orderType == 10031)
            {
                return DateTime.MinValue;
            }
            if (expireDate == DateTime.MinValue)
            {
                return defaultExpire;
            }
            return expireDate.Date + (expireTime == DateTime.MinValue ? TimeSpan.Zero : expireTime.TimeOfDay);
        }
    }
}
