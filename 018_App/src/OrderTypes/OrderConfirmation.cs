/*
 * Forms the base of the order confirmation builders. A caller gets a subclass from Create by order
 * type id, may set Order and the stop loss and take profit properties or add extra parameters, and
 * then calls GetConfirmationText. That call joins the subclass's BuildConfirmationText, which
 * reads CollectParameters, with BuildStopsText, which reads CollectStopParameters, and puts a
 * translated prefix in front. CollectParameters merges fixed OrderDetails values, stop parameters
 * and extraParams into one sorted dictionary, and subclasses extend it after calling the base. The
 * stop properties are plain state, so they must be set before GetConfirmationText to appear in the
 * text.
 */
namespace OrderTypes
{
    #region Usings

    using System.Collections.Generic;
    using Charting;
    using Core.Enums;
    using com.TalnoNor.Trading.commons;
    using com.TalnoNor.Trading.util;
    using LorbeVik.Cache.Orders;
    using InstrumentLookup = global::Trading.Orders.CachedInstrument;

    #endregion

    /// <summary>Provides the content of a new order confirmation dialog.</summary>
	public abstract class OrderConfirmation
    {
        /// <summary> orderType (value) for unknown order type </summary>
        public const int None = 0;
        /// <summary> Current order settings. </summary>
        protected readonly OrderDetails advancedParams;
        /// <summary>
        /// Order is only ever read as Position2. Its existing StopLossOrder and TakeProfitOrder
        /// supply fallback trigger types in CollectStopParameters and the remove notices in
        /// BuildStopsText.
        /// </summary>
        private PositionBase order;
        /// <summary>
        /// A null trigger means no explicit choice, so CollectStopParameters falls back to the
        /// trigger type of the matching order on Order.
        /// </summary>
        private TriggerPrice? stopLossOrderTrigger;
        private string stopLossPrice;
        private TriggerPrice? stopLossTriggerPrice;
        private string stopLossLimitPrice;
        private string takeProfitPrice;
        private TriggerPrice? takeProfitTriggerPrice;
        /// <summary>
        /// When both this flag and stopLossIsTrailing are true, CollectStopParameters treats the
        /// stop loss as an offset.
        /// </summary>
        private bool stopLossIsOffset;
        private bool stopLossIsTrailing;
        private bool takeProfitIsOffset;
        /// <summary>
        /// Points selects the points label for offset values, and any other value selects pips.
        /// </summary>
        private OffsetModeView offsetMode;

		/// <summary>
		/// Subclasses fill the shared template here. GetConfirmationText calls this before
		/// BuildStopsText and appends the stop text directly after it.
		/// </summary>
		protected abstract string BuildConfirmationText();
        /// <summary> Represents the part in the confirmation message that informs on the order applied to account or MAM. </summary>
        protected OrderConfirmationParameter AccountParameter => advancedParams.IsEnabled ? OrderConfirmationParameter.MAMGroup : OrderConfirmationParameter.Account;

        /// <summary> Gets or sets the order (sent to server or created in Quick Trade). </summary>
        public PositionBase Order
        {
            get => order;
            set => order = value;
        }

        /// <summary> Gets or sets the order`s StopLoss trigger. </summary>
        public TriggerPrice? StopLossOrderTrigger
        {
            get => stopLossOrderTrigger;
            set => stopLossOrderTrigger = value;
        }

        /// <summary> Gets or sets the order`s StopLoss price or offset. </summary>
        public string StopLossPrice
        {
            get => stopLossPrice;
            set => stopLossPrice = value;
        }

        /// <summary> Gets or sets the order`s StopLoss trigger price. </summary>
        public TriggerPrice? StopLossTriggerPrice
        {
            get => stopLossTriggerPrice;
            set => stopLossTriggerPrice = value;
        }

        /// <summary> Gets or sets the order`s StopLimit price or offset. </summary>
        public string StopLossLimitPrice
        {
            get => stopLossLimitPrice;
            set => stopLossLimitPrice = value;
        }

        /// <summary> Gets or sets the order`s TakeProfit price or offset. </summary>
        public string TakeProfitPrice
        {
            get => takeProfitPrice;
            set => takeProfitPrice = value;
        }

        /// <summary> Gets or sets the order`s TakeProfit trigger price. </summary>
        public TriggerPrice? TakeProfitTriggerPrice
        {
            get => takeProfitTriggerPrice;
            set => takeProfitTriggerPrice = value;
        }

        /// <summary> Gets or sets a value indicating whether the StopLoss is set as an offset. </summary>
        public bool StopLossIsOffset
        {
            get => stopLossIsOffset;
            set => stopLossIsOffset = value;
        }

        /// <summary> Gets or sets a value indicating whether the StopLoss is trailing. </summary>
        public bool StopLossIsTrailing
        {
            get => stopLossIsTrailing;
            set => stopLossIsTrailing = value;
        }

        /// <summary> Gets or sets a value indicating whether the TakeProfit is set as an offset. </summary>
        public bool TakeProfitIsOffset
        {
            get => takeProfitIsOffset;
            set => takeProfitIsOffset = value;
        }

        /// <summary> Gets or sets the order`s offset mode (Points/Pips). </summary>
        public OffsetModeView OffsetMode
        {
            get => offsetMode;
            set => offsetMode = value;
        }

        /// <summary> Alternative confirmation params (price/offset/SP/LP etc). </summary>
		protected readonly Dictionary<OrderConfirmationParameter, string> extraParams = new Dictionary<OrderConfirmationParameter, string>();
        /// <summary>Initializes a new instance of the OrderConfirmation class.</summary>
		protected OrderConfirmation(OrderDetails orderTypeAdvancedParams)
        {
            advancedParams = orderTypeAdvancedParams;
        }
        /// <summary>Builds additional confirmation part concerning SL/TP. If no additional content should be added, empty string will be return</summary>
		protected string BuildStopsText()
        {
            // Both parts start empty, so a missing stop loss or take profit adds nothing to the
            // joined result.
            var stopLossAsString = string.Empty;
            var takeProfitAsString = string.Empty;
            var additionalConfirmationParamsList = CollectStopParameters();

            // Stop loss kinds are checked in a fixed priority: price, then offset, then trailing.
            // CollectStopParameters adds at most one of these keys, so the priority only decides
            // which label and limit key go together. For example, SLPrice 1.2050 with SLLPrice
            // 1.2040 gives the translated stop loss label, a colon and 1.2050/1.2040.
            if (additionalConfirmationParamsList.ContainsKey(OrderConfirmationParameter.SLPrice))
            {
                stopLossAsString = additionalConfirmationParamsList[OrderConfirmationParameter.SLPrice];
                if (additionalConfirmationParamsList.ContainsKey(OrderConfirmationParameter.SLLPrice))
                    stopLossAsString = stopLossAsString + "/" + additionalConfirmationParamsList[OrderConfirmationParameter.SLLPrice];
                stopLossAsString = Localization2.Translate("panel.newOrderEntry.stopLossCheckBox") + ": " + stopLossAsString;
            }
            else if (additionalConfirmationParamsList.ContainsKey(OrderConfirmationParameter.SLOffset))
            {
                stopLossAsString = additionalConfirmationParamsList[OrderConfirmationParameter.SLOffset];
                if (additionalConfirmationParamsList.ContainsKey(OrderConfirmationParameter.SLLOffset))
                    stopLossAsString = stopLossAsString + "/" + additionalConfirmationParamsList[OrderConfirmationParameter.SLLOffset];
                stopLossAsString = Localization2.Translate("panel.newOrderEntry.stopLossCheckBox.offset") + ": " + stopLossAsString;
            }
            else if (additionalConfirmationParamsList.ContainsKey(OrderConfirmationParameter.SLTrailing))
            {
                // A trailing stop reads its limit part from SLLOffset, because
                // CollectStopParameters stores the limit under SLLOffset for both offset and
                // trailing stops.
                stopLossAsString = additionalConfirmationParamsList[OrderConfirmationParameter.SLTrailing];
                if (additionalConfirmationParamsList.ContainsKey(OrderConfirmationParameter.SLLOffset))
                    stopLossAsString = stopLossAsString + "/" + additionalConfirmationParamsList[OrderConfirmationParameter.SLLOffset];
                stopLossAsString = Localization2.Translate("screen.modifyOrder.trailingStop") + ": " + stopLossAsString;
            }
            else
            {
                // When no new stop loss is given, an existing stop loss on a Position2 order is
                // reported as being removed; for any other kind of Order nothing is shown.
                var updateOrderMessage = Order as Position2;
                if (updateOrderMessage != null && updateOrderMessage.StopLossOrder != null)
                    stopLossAsString = Localization2.Translate("screen.modifyOrder.Remove SL");
            }

            // Take profit follows the same pattern, with price checked before offset and no
            // trailing variant.
            if (additionalConfirmationParamsList.ContainsKey(OrderConfirmationParameter.TPPrice))
                takeProfitAsString = Localization2.Translate("panel.newOrderEntry.takeProfitCheckBox") + ": " + additionalConfirmationParamsList[OrderConfirmationParameter.TPPrice];
            else if (additionalConfirmationParamsList.ContainsKey(OrderConfirmationParameter.TPOffset))
                takeProfitAsString = Localization2.Translate("panel.newOrderEntry.takeProfitCheckBox.offset") + ": " + additionalConfirmationParamsList[OrderConfirmationParameter.TPOffset];
            else
            {
                var updateOrderMessage = Order as Position2;
                if (updateOrderMessage != null && updateOrderMessage.TakeProfitOrder != null)
                    takeProfitAsString = Localization2.Translate("screen.modifyOrder.Remove TP");
            }
            // The semicolon is added only when both parts are non-empty, so a part that stands
            // alone has no stray separator.
            var delimiter = !string.IsNullOrEmpty(stopLossAsString) && !string.IsNullOrEmpty(takeProfitAsString) ? ";" : string.Empty;
            return stopLossAsString + delimiter + takeProfitAsString;
        }

        /// <summary> Gets additional confirmation parameters for display. </summary>
        protected SortedDictionary<OrderConfirmationParameter, string> CollectStopParameters()
        {
            // A new dictionary is built on every call, so changes to the stop properties between
            // calls show up in the next result.
            var additionalConfirmationParameters = new SortedDictionary<OrderConfirmationParameter, string>();
            var updateOrderMessage = Order as Position2;
            var priceOffsetString = Localization2.Translate(OffsetMode == OffsetModeView.Points ? "general.trading.points" : "general.trading.pips");

            // Because && binds tighter than ||, the stop loss part is added when StopLossPrice has
            // text, or when the stop is an offset and the Position2 order already has a stop loss.
            // In the second case an empty price still produces an entry made of a space and the
            // unit label.
            if (!string.IsNullOrEmpty(StopLossPrice) || StopLossIsOffset && updateOrderMessage?.StopLossOrder != null)
            {
                // Offset takes precedence over trailing when both flags are true. For example,
                // offset 20 in Pips mode stores SLOffset as 20, a space and the translated pips
                // label.
                if (StopLossIsOffset || StopLossIsTrailing)
                {
                    var stopLossParameter = StopLossIsOffset ? OrderConfirmationParameter.SLOffset : OrderConfirmationParameter.SLTrailing;
                    additionalConfirmationParameters.Add(stopLossParameter, StopLossPrice + " " + priceOffsetString);

                    if (!string.IsNullOrEmpty(StopLossLimitPrice))
                        additionalConfirmationParameters.Add(OrderConfirmationParameter.SLLOffset, StopLossLimitPrice + " " + priceOffsetString);
                }
                else
                {
                    // Absolute prices are stored exactly as given, with no unit appended.
                    additionalConfirmationParameters.Add(OrderConfirmationParameter.SLPrice, StopLossPrice);
                    if (!string.IsNullOrEmpty(StopLossLimitPrice))
                        additionalConfirmationParameters.Add(OrderConfirmationParameter.SLLPrice, StopLossLimitPrice);
                }

                // An explicitly set trigger wins; otherwise the trigger type of the existing stop
                // loss order is used. With neither, no trigger entry is added. The enum
                // description serves as the translation key.
                var tigggerPrice = StopLossTriggerPrice ?? updateOrderMessage?.StopLossOrder?.TriggerType;
                if (tigggerPrice != null)
                {
                    var slTriggerTypeAsstring = Localization2.Translate(EnumDescriptionExtensions.GetDescription((TriggerPrice)tigggerPrice));
                    additionalConfirmationParameters.Add(OrderConfirmationParameter.SLTriggerPrice, slTriggerTypeAsstring);
                }
            }

            // Unlike the stop loss, the take profit part depends only on TakeProfitPrice having
            // text; an existing take profit order on its own adds nothing here.
            if (!string.IsNullOrEmpty(TakeProfitPrice))
            {
                if (TakeProfitIsOffset)
                    additionalConfirmationParameters.Add(OrderConfirmationParameter.TPOffset, TakeProfitPrice + " " + priceOffsetString);
                else
                    additionalConfirmationParameters.Add(OrderConfirmationParameter.TPPrice, TakeProfitPrice);

                var tigggerPrice = TakeProfitTriggerPrice ?? updateOrderMessage?.TakeProfitOrder?.TriggerType;
                if (tigggerPrice != null)
                {
                    var tpTriggerTypeAsstring = Localization2.Translate(EnumDescriptionExtensions.GetDescription((TriggerPrice)tigggerPrice));
                    additionalConfirmationParameters.Add(OrderConfirmationParameter.TPTriggerPrice, tpTriggerTypeAsstring);
                }
            }
            return additionalConfirmationParameters;
        }

        /// <summary>Returns all parameters that need to be shown in order confirm message.</summary>
        public virtual SortedDictionary<OrderConfirmationParameter, string> CollectParameters()
        {
            // Fixed keys are copied from OrderDetails members as they stand. The account value
            // goes under Account or MAMGroup according to AccountParameter, so only one of those
            // two keys exists.
            var res = new SortedDictionary<OrderConfirmationParameter, string>
            {
                [OrderConfirmationParameter.Operation] = advancedParams.Comment,
                [OrderConfirmationParameter.OrderType] = advancedParams.Description,
                [OrderConfirmationParameter.Tif] = advancedParams.ClientId,
                [OrderConfirmationParameter.ProductType] = advancedParams.Status,
                [OrderConfirmationParameter.Amount] = advancedParams.Note,
                [OrderConfirmationParameter.Instrument] = advancedParams.Tag,
                [OrderConfirmationParameter.InstrumentType] = advancedParams.Reference,
                [OrderConfirmationParameter.TradingExchnage] = advancedParams.ExternalId,
                [OrderConfirmationParameter.Route] = advancedParams.Memo,
                [this.AccountParameter] = advancedParams.Label,
            };

            // Add throws ArgumentException on a key that is already present. That happens when an
            // extra parameter repeats a fixed key or a stop key, and this call then throws.
            // Subclasses that assign through the indexer after this call overwrite entries
            // instead.
            foreach (var confirmParameter in CollectStopParameters())
                res.Add(confirmParameter.Key, confirmParameter.Value);
            foreach (var confirmParameter in extraParams)
                res.Add(confirmParameter.Key, confirmParameter.Value);

            return res;
        }

        /// <summary> Gets the confirmation string </summary>
		public string GetConfirmationText()
        {
            // The stop text is appended directly after the order text, with no separator between
            // them.
            var mainPart = this.BuildConfirmationText() + BuildStopsText();
            // Spaces are collapsed in passes: each run of three becomes one, then two passes turn
            // each pair into one, so a run of five spaces becomes three, then two, then one. A
            // final pass removes the space before a comma.
            return Localization2.Translate("general.trading.confirmation.prefix") + (mainPart.Replace("   ", " ").Replace("  ", " ").Replace("  ", " ").Replace(" , ", ", "));
        }

        /// <summary>Adds a specific confirmation part</summary>
		public void AddExtraParameter(OrderConfirmationParameter orderConfirmationParameter, string value)
        {
            // Dictionary.Add throws ArgumentException when the same parameter is added twice. The
            // entry is merged into the result of every later CollectParameters call.
            extraParams.Add(orderConfirmationParameter, value);
        }

        /// <summary> Helper method - returns the bracketed time in force and product type. </summary>
        protected static string FormatTimeInForce(SortedDictionary<OrderConfirmationParameter, string> confirmParams)
        {
            // Both keys are always present because the base CollectParameters sets them, though
            // either may be null.
            var timeInForce = confirmParams[OrderConfirmationParameter.Tif];
            var productType = confirmParams[OrderConfirmationParameter.ProductType];

            // Without a time in force nothing is returned, even when a product type exists.
            if (string.IsNullOrEmpty(timeInForce))
                return string.Empty;

            // For example, DAY with CASH gives (DAY, CASH), while DAY alone gives (DAY).
            var parmForBracket = timeInForce;
            if (!string.IsNullOrEmpty(productType))
                parmForBracket = timeInForce + ", " + productType;

            return "(" + parmForBracket + ")";
        }

        /// <summary> Helper method - returns the instrument description. </summary>
        protected static string FormatInstrument(SortedDictionary<OrderConfirmationParameter, string> confirmParams)
        {
            // All four keys are set by the base CollectParameters.
            var orderedInstr = confirmParams[OrderConfirmationParameter.Instrument];
            var route = confirmParams[OrderConfirmationParameter.Route];
            var orderedInstrExchange = confirmParams[OrderConfirmationParameter.TradingExchnage];
            var orderedInstrType = confirmParams[OrderConfirmationParameter.InstrumentType];

            // The steps run in order: exchange in brackets, then the route through
            // InstrumentLookup.AppendRoute, then the instrument type in front. For example, with
            // no route, Tag ABC, exchange X and type T give T ABC (X).
            var res = orderedInstr;
            if (!string.IsNullOrEmpty(orderedInstrExchange))
                res = res + " (" + orderedInstrExchange + ")";
            if (!string.IsNullOrEmpty(route))
                res = InstrumentLookup.AppendRoute(res, route);
            if (!string.IsNullOrEmpty(orderedInstrType))
                res = orderedInstrType + " " + res;
            return res;
        }

        /// <summary> Helper method - returns the prefix for a parameter. </summary>
        protected static string GetParameterPrefix(OrderConfirmationParameter orderConfirmParam, OrderDetails advancedParams)
        {
            switch (orderConfirmParam)
            {
                case OrderConfirmationParameter.Route:
                    // This checks Memo, which is also the Route value, so the on prefix appears
                    // only when there is a route to show.
                    if (!string.IsNullOrEmpty(advancedParams.Memo))
                        return Localization2.Translate("general.trading.on");
                    else
                        return string.Empty;
                case OrderConfirmationParameter.Account:
                case OrderConfirmationParameter.MAMGroup:
                    // This checks Label, the value stored under the account key. When IsEnabled is
                    // true, the translated MAM group word follows the for prefix.
                    if (!string.IsNullOrEmpty(advancedParams.Label))
                        return Localization2.Translate("general.trading.for") + (advancedParams.IsEnabled ? " " + Localization2.Translate("screen.modifyOrder.MAMgroup") : "");
                    else
                        return string.Empty;
                case OrderConfirmationParameter.Price:
                case OrderConfirmationParameter.StopPrice:
                case OrderConfirmationParameter.LimitPrice:
                    // The at prefix is dropped only when both TradableId and Symbol are null; an
                    // empty string still gets the prefix. The check is the same for all three
                    // price keys.
                    if (advancedParams.TradableId == null && advancedParams.Symbol == null)
                        return string.Empty;
                    else
                        return Localization2.Translate("general.trading.at");
                case OrderConfirmationParameter.Offset:
                    // The with-offset prefix is returned whatever the order details hold.
                    return Localization2.Translate("general.trading.with offset");
                default:
                    return string.Empty;
            }
        }

        /// <summary>Creates a builder for the specified order id and arguments.</summary>
        public static OrderConfirmation Create(int id, OrderDetails orderTypeAdvancedParams)
        {
            // Each listed id maps to one builder, and any other id, None included, gets
            // SimpleOrderConfirmation.
            switch (id)
            {
                case 10031:
                    return new MarketOrderConfirmation(orderTypeAdvancedParams);
                case 10030:
                    return new LimitOrderConfirmation(orderTypeAdvancedParams);
                case 10073:
                    return new StopOrderConfirmation(orderTypeAdvancedParams);
                case 10033:
                    return new StopLimitOrderConfirmation(orderTypeAdvancedParams);
                case 10034:
                    return new OffsetOrderConfirmation(orderTypeAdvancedParams);
                case 10070:
                    return new SpreadOrderConfirmation(orderTypeAdvancedParams);
                case 10076:
                    return new OcoOrderConfirmation(orderTypeAdvancedParams);
                default:
                    return new SimpleOrderConfirmation(orderTypeAdvancedParams);
            }
        }
    }
}
