/*
 * Presents one basket order as a row of a quick table, turning the order's fields into a raw value
 * per column through getValue and into display text through getColumnLabel, which calls getValue
 * first and then formats the result column by column. Three static tables built in the static
 * constructor shape the layout: comparingTypes gives each column index its sort type, columnParams
 * gives each index its header key and layout and sets ColumnCount, and menuKeys fixes where each
 * header appears in the column menu. The constructor subscribes to the order's change event, so
 * every change reaches fireUpdate, which hands this row to each registered listener; Dispose
 * detaches that handler and then disposes the order. Static helpers decide which time-in-force
 * codes an order may use and build the stop-loss and take-profit price text.
 */
using System;
using System.Collections.Generic;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

using LorbeVik.Cache.Instruments;

using TradeSelectors;

namespace BasketPanel
{
    /// <summary>
    /// A basket order shown as a row of the basket table.
    /// </summary>
    public partial class BasketOrderItem : QuickTableRowBase, BasketInterfaces.IBasketItem, System.IDisposable, IQuickTableItem
    {
        /// <summary>
        /// Define the basket order Value.
        /// </summary>
        public string OrderSummary
        {
            // Builds a new order request from the basket order on every read and asks it for its
            // summary, so the text always reflects the order's current fields and market prices.
            // The instrument is checked before the account, so an order missing both reports the
            // unknown symbol.
            get
            {
                Orders2.BasketOrder2 order = this.BasketOrder;
                if (order.GetInstrument() == null)
                {
                    return Globals.Localization.Translate("general.trading.Symbol is unknown.");
                }
                if (this.BasketOrder.GetAccount() == null)
                {
                    return Globals.Localization.Translate("general.trading.Account is unknown.");
                }
                // The request is only a carrier for the summary text; it is built, filled and read
                // here and not kept.
                OrderRequests.OrderRequest request = new OrderRequests.OrderRequest();
                request.SetInstrument(order.GetInstrument());
                request.SetAccount(this.BasketOrder.GetAccount());
                request.SetSide(order.GetSide());
                request.SetOrderType(order.GetOrderType());
                request.SetMarketAsk(order.GetMarketAsk());
                request.SetMarketBid(order.GetMarketBid());
                request.SetMarketLast(order.GetMarketLast());
                // Marks the request as a basket entry, and below as a new order rather than a
                // modification; what these flags change in the text is decided by GetSummary.
                request.SetIsBasket(true);
                // Each flag is true only when bracket prices exist and that bracket value is not
                // NaN, so a null BracketPrices sets both flags to false instead of throwing.
                request.SetHasStopLoss(order.BracketPrices != null && !double.IsNaN(order.BracketPrices.StopLossValue));
                request.SetHasTakeProfit(order.BracketPrices != null && !double.IsNaN(order.BracketPrices.TakeProfitValue));
                request.SetIsModification(false);
                request.SetProductType(this.BasketOrder.ProductType);
                // The order keeps its quantity in lots, the unit that column 10 multiplies by the
                // lot size, and the request takes lots, so it is passed unchanged.
                request.SetLots(order.GetQuantity());
                request.SetPrice(order.GetPrice());
                request.SetStopPrice(order.GetStopPrice());
                request.SetDisclosedQuantity(order.GetDisclosedQuantity());
                // NaN marks an absent stop-loss price, so the price and the trailing flag are
                // copied only together; the request never gets a trailing setting without a
                // stop-loss price.
                if (!double.IsNaN(order.GetStopLossPrice()))
                {
                    request.SetStopLossPrice(order.GetStopLossPrice());
                    request.SetTrailingStop(order.IsTrailingStop());
                }
                // Same NaN rule for take profit: a NaN price leaves the request's take-profit
                // price unset.
                if (!double.IsNaN(order.GetTakeProfitPrice()))
                {
                    request.SetTakeProfitPrice(order.GetTakeProfitPrice());
                }
                return request.GetSummary(false, null, null, null);
            }
        }

        /// <summary>
        /// The basket order.
        /// </summary>
        public Orders2.BasketOrder2 BasketOrder
        {
            get
            {
                // Null when the item was built with a null order. Only members that use ?. on it,
                // such as InstrumentInfo and the current account and instrument getters, return
                // null in that case.
                return this.basketOrder;
            }
        }

        /// <summary>
        /// The instrument to display.
        /// </summary>
        public LorbeVik.Cache.Instruments.InstrumentDescription InstrumentInfo
        {
            get
            {
                // Yields null when either the order or its instrument is missing. Column 2 uses
                // this description as its raw value, while its label comes from the instrument's
                // DisplayName.
                return this.BasketOrder?.GetInstrument()?.InstrumentDescription;
            }
        }

        /// <summary>
        /// Initializes a new instance of the BasketOrderItem class.
        /// </summary>
        /// <param name="basketOrder">The basket order.</param>
        /// <param name="application">The application used.</param>
        /// <param name="sessionSettings">The session settings used.</param>
        public BasketOrderItem(Orders2.BasketOrder2 basketOrder, Session.AppContext application, Session.SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            // The listener list is created first so listener registration and fireUpdate work even
            // when the order passed in is null.
            this.listeners = new List<IItemListener>();
            this.application = application;
            // With a null order, basketOrder keeps its default and no change handler is attached,
            // so such a row never updates itself.
            if (basketOrder != null)
            {
                this.basketOrder = basketOrder;
                // From here on, each change the order reports calls OnOrderChanged and so
                // fireUpdate, until Dispose removes this handler.
                this.BasketOrder.AddChangedHandler(this.OnOrderChanged);
            }
        }

        /// <summary>
        /// The current account to use.
        /// </summary>
        /// <returns>The session account.</returns>
        public override com.TalnoNor.Trading.cache.Account GetCurrentAccount()
        {
            // Both this getter and GetCurrentInstrument return null rather than throw when the
            // order is missing.
            return this.BasketOrder?.GetAccount();
        }

        /// <summary>
        /// The current instrument to use.
        /// </summary>
        /// <returns>The session Instrument.</returns>
        public override Orders2.Instrument2 GetCurrentInstrument()
        {
            return this.BasketOrder?.GetInstrument();
        }

        /// <summary>
        /// Gets the tif that can be used with a basket { BO type}.
        /// </summary>
        /// <param name="BasketOrder">The order.</param>
        /// <returns>A list of Int tif.</returns>
        public static List<int> GetAllowedTifs(Orders2.BasketOrder2 BasketOrder)
        {
            // Walks the global table of time-in-force codes in its own order and keeps each code
            // IsTifAllowed accepts, so the result follows that table's order.
            List<int> Tifs = new List<int>();
            try
            {
                // A null order gives an empty list rather than an exception.
                if (BasketOrder == null)
                {
                    return Tifs;
                }
                // The order's fields are read again for every code, so a large code table means
                // repeated route lookups.
                for (int i = 0; i < Globals.EnumLocalizer.TifCodes.Length; i++)
                {
                    int tif = Globals.EnumLocalizer.TifCodes[i];
                    if (BasketOrderItem.IsTifAllowed(BasketOrder, tif))
                    {
                        Tifs.Add(tif);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed; codes collected before the failure are
                // still returned, so the list can be partial.
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }
            return Tifs;
        }

        /// <summary>
        /// Determine if lTif can be use by the basket order.
        /// </summary>
        /// <param name="BasketOrder">The basket order.</param>
        /// <param name="lTif">The tif to be use.</param>
        /// <returns>true if can be use.</returns>
        public static bool IsTifAllowed(Orders2.BasketOrder2 BasketOrder, int lTif)
        {
            // Checks run in a fixed order: a null order is rejected, order type 10070 accepts
            // every code, a missing instrument rejects, a smart-routed instrument accepts only
            // code 10008, order type 0 rejects, and otherwise the order's route decides.
            if (BasketOrder == null)
            {
                return false;
            }
            // This test comes before the instrument lookup, so an order of type 10070 accepts
            // every code even with no instrument.
            if (BasketOrder.GetOrderType() == 10070)
            {
                return true;
            }
            Orders2.Instrument2 instrument = BasketOrder.GetInstrument();
            if (instrument == null)
            {
                return false;
            }
            // Without a current session the smart-routing test is skipped and routing places no
            // limit on the codes.
            if (Session.AppContext.GetInstance().CurrentSession != null)
            {
                // For a smart-routed instrument the answer is final here: lTif 10008 gives true
                // and any other code false, whatever the route or order type.
                if (Session.AppContext.GetInstance().CurrentSession.GetSmartRouting().IsSmartRouted(instrument?.InstrumentDescription))
                {
                    if(lTif == 10008)
                        return true;
                    else
                        return false;
                }
            }

            // Order type 0 is rejected only after the smart-routing test, so a smart-routed order
            // of type 0 still accepts code 10008.
            if (BasketOrder.GetOrderType() == 0)
            {
                return false;
            }
            // Uses the data cache of the order's account when the account is found; when it is not
            // found the cast gives null, ?. yields null and the instrument's own data cache is
            // used instead.
            Session.IDataCache dataCache = ((DataCacheBusinessObject) Session.AppContext.GetInstance().CurrentSession.GetAccounts().FindAccount(BasketOrder.GetAccountId()))?.DataCache ?? ((Orders2.IInstrumentData)instrument).DataCache;
            if (dataCache == null)
            {
                return false;
            }
            // The route name is null when the order has no route.
            string route = BasketOrder.GetRoute()?.RouteName;
            // Looks the route up by name in the chosen cache first and then in the instrument's
            // cache, so an account cache that lacks the route can still be backed by the
            // instrument's cache.
            com.TalnoNor.Trading.cache.Route routeInfo = dataCache.GetRoutes().FindRoute(route) ?? ((Orders2.IInstrumentData)instrument).DataCache.GetRoutes().FindRoute(route);
            if (routeInfo == null)
            {
                return false;
            }
            // Otherwise the route's own IsAllowableTif rule, given both the code and the order
            // type, gives the result.
            return BasketOrder.GetOrderType() == 10070 || routeInfo.IsAllowableTif(lTif, BasketOrder.GetOrderType());
        }

        /// <summary>
        /// The Item Id which is the symbol of item.
        /// </summary>
        public virtual string ItemId
        {
            get
            {
                // The id is the order's symbol, so two rows for the same symbol share an ItemId.
                return this.BasketOrder.GetSymbol();
            }
        }

        /// <summary>
        /// Gets the total number of columns.
        /// </summary>
        /// <returns>The int value int.</returns>
        public virtual int ColumnCount()
        {
            // Counts only the built-in columns; indices at or past this count reach getValue and
            // getColumnLabel only through the override dictionaries.
            return BasketOrderItem.columnParams.Length;
        }

        /// <summary>
        /// Get the string representation of self object.
        /// </summary>
        /// <returns>The string representation of self object.</returns>
        public override string ToString()
        {
            return this.BasketOrder.ToString();
        }

        /// <summary>
        /// Add a listener to the list.
        /// </summary>
        /// <param name="listener">The listener to be add.</param>
        public virtual void addItemListener(IItemListener listener)
        {
            // The Contains check keeps each listener once, so adding the same listener twice still
            // gives one notification per update.
            if (!this.listeners.Contains(listener))
            {
                this.listeners.Add(listener);
            }
        }

        /// <summary>
        /// remove a listener from the list.
        /// </summary>
        /// <param name="listener">The listener to remove.</param>
        public virtual void removeItemListener(IItemListener listener)
        {
            // Removing a listener that was never added does nothing.
            if (this.listeners.Contains(listener))
            {
                this.listeners.Remove(listener);
            }
        }

        /// <summary>
        /// To get the type of specific column.
        /// </summary>
        /// <param name="columnIndex">The int number of column index.</param>
        /// <returns>The QuickTableComparingType type</returns>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Any index past the comparingTypes table, override columns included, sorts as OBJECT.
            // That table has 40 entries and columnParams 41, so column 40 (leverage) also gets
            // OBJECT from this fallback.
            if (columnIndex < BasketOrderItem.comparingTypes.Length)
            {
                return BasketOrderItem.comparingTypes[columnIndex];
            }
            return QuickTableComparingType.OBJECT;
        }

        /// <summary>
        /// To get the value of specific column.
        /// </summary>
        /// <param name="column">The int value of column</param>
        /// <returns>The value of this column.</returns>
        public virtual object getValue(int column)
        {
            // Overrides are read only for indices at or past the column count, so built-in columns
            // 0 to 40 always come from the switch below; an override index missing from the
            // dictionary falls through and gives an empty string.
            if (column >= BasketOrderItem.columnParams.Length && this.overrideValues.ContainsKey(column))
            {
                return this.overrideValues[column];
            }
            switch (column)
            {
                // Values are returned untyped and unformatted: getColumnLabel turns them into
                // text, and comparingTypes decides how the table compares them.
                case 0:
                    return this.BasketOrder.IsActive();
                case 1:
                    return this.BasketOrder.GetAccountId();
                case 2:
                    return this.InstrumentInfo;
                case 3:
                    return Globals.EnumLocalizer.GetSideKey(this.BasketOrder.GetSide());
                case 4:
                    return this.BasketOrder.GetRatio();
                case 5:
                    return Orders2.OrderTypeFormatter.Format(this.BasketOrder.DisplayOrderType ?? this.BasketOrder.GetOrderType());
                case 6:
                    // For order types 10031, 10034 and 10073 the price column holds 0, which
                    // getColumnLabel shows as a blank cell because it treats values of 0 or less
                    // that way.
                    if (this.BasketOrder.GetOrderType() == 10031 || this.BasketOrder.GetOrderType() == 10034 || this.BasketOrder.GetOrderType() == 10073)
                    {
                        return 0d;
                    }
                    return this.BasketOrder.GetPrice();
                case 7:
                    if (this.BasketOrder.GetInstrument() != null)
                    {
                        // Prefers the bid of the instrument's latest quote accepted at DELAYED
                        // validity, and falls back to the order's own bid only when there is no
                        // instrument or no such quote.
                        Quote1Message bidQuote = this.BasketOrder.GetInstrument().GetLastQuote(QuoteValid.DELAYED);
                        if (bidQuote != null)
                        {
                            return bidQuote.Bid;
                        }
                    }
                    return this.BasketOrder.GetBid();
                case 8:
                    if (this.BasketOrder.GetInstrument() != null)
                    {
                        // Same rule as the bid column, using the quote's ask.
                        Quote1Message askQuote = this.BasketOrder.GetInstrument().GetLastQuote(QuoteValid.DELAYED);
                        if (askQuote != null)
                        {
                            return askQuote.Ask;
                        }
                    }
                    return this.BasketOrder.GetAsk();
                case 9:
                    // Unlike bid and ask, the last price is never refreshed from a quote; it is
                    // always the order's stored value.
                    return this.BasketOrder.GetLast();
                case 10:
                    if (this.BasketOrder.GetInstrument() != null)
                    {
                        // In lots mode the stored lot count is shown as is; otherwise it is
                        // converted to units below.
                        if (this.modeProvider.IsQuantityInLots())
                        {
                            return (this.BasketOrder.GetQuantity());
                        }
                        // Multiplies in decimal before converting back to double so the product is
                        // exact where double arithmetic would drift: 3 lots of size 0.1 give 0.3
                        // here, where doubles would give 0.30000000000000004.
                        return (double)((decimal)this.BasketOrder.GetQuantity() * (decimal)this.BasketOrder.GetInstrument().LotSize);
                    }
                    // With no instrument there is no lot size, so the stored quantity is returned
                    // whatever the quantity mode.
                    return this.BasketOrder.GetQuantity();
                case 11:
                    // A code of -1 gives an empty cell instead of a translated name.
                    int tif = this.BasketOrder.GetTif();
                    if (tif != -1)
                    {
                        string expirationText = string.Empty;
                        // Code 11003 appends the expiration as a short date, code 11005 appends
                        // the full DateTime text with its time; every other code shows the name
                        // alone.
                        if (tif == 11003)
                        {
                            expirationText = " " + this.BasketOrder.GetExpirationDate().ToShortDateString();
                        }
                        else if (tif == 11005)
                        {
                            expirationText = " " + this.BasketOrder.GetExpirationDate();
                        }
                        // The name is looked up under the "property." prefix and the expiration
                        // text is added after translation, so the date itself is never translated.
                        return Globals.Localization.Translate("property." + Globals.EnumLocalizer.GetTifKey(this.BasketOrder.GetTif())) + expirationText;
                    }
                    return string.Empty;
                case 12:
                    return this.BasketOrder.GetStatus();
                case 13:
                    // Columns 13 and 25 carry no value; getColumnLabel gives both an empty label.
                    return null;
                case 14:
                    if (this.BasketOrder.GetInstrument() != null)
                    {
                        // In TIME_OFFSET mode the offset is multiplied by the instrument's point
                        // size, otherwise by 1: an offset of 20 with point size 0.01 gives 0.2 in
                        // that mode and 20 otherwise. The label for this column formats SlOffset
                        // itself, not this product.
                        return this.BasketOrder.SlOffset * (Utils.OffsetMode == OffsetModeView.TIME_OFFSET ? this.BasketOrder.GetInstrument().PointSize : 1);
                    }
                    return 0d;
                case 15:
                    if (this.BasketOrder.GetInstrument() != null)
                    {
                        return this.BasketOrder.TpOffset * (Utils.OffsetMode == OffsetModeView.TIME_OFFSET ? this.BasketOrder.GetInstrument().PointSize : 1);
                    }
                    return 0d;
                case 16:
                    return this.BasketOrder.IsTrailingStop();
                case 17:
                    // Order type 10034 keeps its trailing distance in the price field; in
                    // TIME_OFFSET mode with an instrument it is scaled by the point size.
                    if (this.BasketOrder.GetOrderType() == 10034)
                    {
                        return Utils.OffsetMode == OffsetModeView.TIME_OFFSET && this.BasketOrder.GetInstrument() != null ? this.BasketOrder.GetPrice() * this.BasketOrder.GetInstrument().PointSize : this.BasketOrder.GetPrice();
                    }
                    // Type 10076 shows its stop price directly, before the order-type rule is
                    // consulted.
                    if (this.BasketOrder.GetOrderType() == 10076)
                    {
                        return this.BasketOrder.GetStopPrice();
                    }
                    // For the other types the session's rule for the order type decides whether a
                    // price is shown at all.
                    Orders2.IInstrumentRule rule = Session.AppContext.GetInstance().CurrentSession.OrderTypeRules.GetRule(this.BasketOrder.GetOrderType());
                    // A rule that gives no answer on price use is treated like one that uses a
                    // price.
                    if (!rule.UsesPrice().HasValue || rule.UsesPrice().Value)
                    {
                        if (this.BasketOrder.GetOrderType() == 10073)
                        {
                            return this.BasketOrder.GetStopPrice();
                        }
                        // Otherwise the trigger price chosen from price and stop price is shown,
                        // with NaN turned into 0 so the label shows a blank cell.
                        return com.TalnoNor.Trading.util.Utils.NanToValue(com.TalnoNor.Trading.util.Utils.GetTriggerPrice(this.BasketOrder.GetOrderType(), this.BasketOrder.GetPrice(), this.BasketOrder.GetStopPrice()), 0d);
                    }
                    return 0d;
                case 19:
                    // Option type and strike are shown only for option instruments; any other
                    // instrument gives empty strings.
                    if (this.BasketOrder.GetInstrument() != null && this.BasketOrder.GetInstrument().InstrType == InstrumentTypeEnum.OPTION)
                    {
                        return Globals.EnumLocalizer.GetOptionTypeName(this.BasketOrder.GetOptionType());
                    }
                    return string.Empty;
                case 20:
                    if (this.BasketOrder.GetInstrument() != null && this.BasketOrder.GetInstrument().InstrType == InstrumentTypeEnum.OPTION)
                    {
                        // The strike is cast to double and formatted with the instrument's price
                        // formatting.
                        return this.BasketOrder.GetInstrument().formatPrice((double) this.BasketOrder.GetStrikePrice(), true).ToString();
                    }
                    return string.Empty;
                case 21:
                    if (this.BasketOrder.GetInstrument() != null)
                    {
                        if (this.BasketOrder.GetInstrument().isFutureOrOption() || this.BasketOrder.GetInstrument().InstrType == InstrumentTypeEnum.PRD)
                        {
                            // Expiry is shown only for futures, options and PRD instruments whose
                            // expiry year is after 2000; earlier dates give an empty cell.
                            if (this.BasketOrder.GetInstrument().ExpDateReal.Year > 2000)
                            {
                                // The expiry is converted to a local date through the mode
                                // provider, using the instrument's data cache.
                                return this.modeProvider.ConvertToLocalDate(this.BasketOrder.GetInstrument().ExpDateReal, ((Orders2.IInstrumentData)this.BasketOrder.GetInstrument()).DataCache).ToShortDateString();
                            }
                        }
                    }
                    return string.Empty;
                case 22:
                    // These five order types show no link; the same types, except 10073, also
                    // blank the Offset label.
                    switch (this.BasketOrder.GetOrderType())
                    {
                        case 10031:
                        case 10033:
                        case 10076:
                        case 10060:
                        case 10034:
                            return string.Empty;
                    }
                    // The link's ToString is the raw value; getColumnLabel translates it under the
                    // "property." prefix.
                    return this.BasketOrder.GetLink().ToString();
                case 23:
                    // Same point-size scaling as the stop-loss offset column: the multiplier is
                    // the point size only in TIME_OFFSET mode with an instrument, and 1 otherwise.
                    return this.BasketOrder.GetOffset() * (
                     Utils.OffsetMode == OffsetModeView.TIME_OFFSET &&
                     this.BasketOrder.GetInstrument() != null ? this.BasketOrder.GetInstrument().PointSize : 1);
                case 24:
                    return this.BasketOrder.GetInstrument()?.TradingExchange ?? string.Empty;
                case 25:
                    return null;
                case 26:
                    return BasketOrderItem.GetStopOffsetText(this.BasketOrder, true);
                case 27:
                    return BasketOrderItem.GetStopOffsetText(this.BasketOrder, false);
                case 28:
                    // The route shown is the instrument's route name, not the order route that
                    // IsTifAllowed reads.
                    return this.BasketOrder.GetInstrument()?.RouteName ?? string.Empty;
                case 29:
                    if (this.BasketOrder.GetInstrument() != null)
                    {
                        // Disclosed quantity follows the same lots-or-units rule as the quantity
                        // column, including the decimal multiplication.
                        if (this.modeProvider.IsQuantityInLots())
                        {
                            return (this.BasketOrder.GetDisclosedQuantity());
                        }
                        return (double)((decimal)this.BasketOrder.GetDisclosedQuantity() * (decimal)this.BasketOrder.GetInstrument().LotSize);
                    }
                    return this.BasketOrder.GetDisclosedQuantity();
                case 30:
                    return this.BasketOrder.GetStopLossPrice();
                // Column 38 sits next to 30 and 39 next to 32 to pair each limit value with its
                // stop-loss counterpart; a switch does not depend on case order.
                case 38:
                    return this.BasketOrder.GetStopLossLimitPrice();
                case 31:
                    return this.BasketOrder.GetTakeProfitPrice();
                case 32:
                    return this.BasketOrder.GetStopLossOffset() * (Utils.OffsetMode == OffsetModeView.TIME_OFFSET && this.BasketOrder.GetInstrument() != null ? this.BasketOrder.GetInstrument().PointSize : 1);
                case 39:
                    // The stop-loss limit offset is nullable; only a present value is scaled by
                    // the point size.
                    double? stopLimitOffset = this.BasketOrder?.GetStopLossLimitOffset();
                    if (stopLimitOffset != null)
                    {
                        return ((double)stopLimitOffset) * (Utils.OffsetMode == OffsetModeView.TIME_OFFSET && this.BasketOrder.GetInstrument() != null ? this.BasketOrder.GetInstrument().PointSize : 1);
                    }
                    // A null offset is returned as null, and getColumnLabel then shows an empty
                    // cell for it.
                    return stopLimitOffset;
                case 33:
                    return this.BasketOrder.GetTakeProfitOffset() * (Utils.OffsetMode == OffsetModeView.TIME_OFFSET && this.BasketOrder.GetInstrument() != null ? this.BasketOrder.GetInstrument().PointSize : 1);
                case 34:
                    return this.BasketOrder.ProductType;
                case 35:
                    // The column is empty when the order has no advanced parameters or its order
                    // type has no rule.
                    if (this.BasketOrder.AdvancedParameters == null)
                    {
                        return string.Empty;
                    }
                    Orders2.IInstrumentRule advancedRule = Session.AppContext.GetInstance().CurrentSession.OrderTypeRules.GetRule(this.BasketOrder.GetOrderType());
                    if (advancedRule == null)
                    {
                        return string.Empty;
                    }
                    // The context gives the rule the instrument, account and parameters it formats
                    // from.
                    Orders2.OrderContext context = new Orders2.OrderContext
                    {
                        Instrument = this.BasketOrder.GetInstrument(),
                        Account = this.BasketOrder.GetAccount(),
                        AdvancedParameters = this.BasketOrder.AdvancedParameters
                    };
                    // The parameters are joined with "| " between them.
                    return advancedRule.FormatAdvancedParameters(context, "| ");
                case 36:
                    return this.BasketOrder.ChartCoefficient;
                case 37:
                    return Utils.GetSymbolType(this.BasketOrder.GetInstrument());
                case 40:
                    // Leverage may be null; getColumnLabel shows that as the translated N/A text.
                    return this.BasketOrder.GetLeverage();
            }
            // Indices with no case, such as column 18 or an override index without a stored value,
            // give an empty string.
            return string.Empty;
        }

        /// <summary>
        /// This method is used to get the formatted string for target and bracket orders.
        /// </summary>
        /// <param name="GBasketOrder">The basket order to use.</param>
        /// <param name="isSL">true if StopLoss.</param>
        /// <returns>The string representation of values.</returns>
        public static string GetStopOffsetText(Orders2.BasketOrder2 GBasketOrder, bool isSL)
        {
            // && binds tighter than ||, so this reads as a stop-loss request with a zero SlOffset
            // or a take-profit request with a zero TpOffset; either gives "-".
            if (isSL && GBasketOrder.SlOffset == 0d || !isSL && GBasketOrder.TpOffset == 0d)
            {
                return "-";
            }
            double SL_Price;
            // Chooses the base price by order type: 0 for 10031, the stop price for 10073, the
            // trailing stop price derived from the order's price for 10034, and the order's price
            // for every other type.
            if (GBasketOrder.GetOrderType() == 10031)
            {
                SL_Price = 0;
            }
            else if (GBasketOrder.GetOrderType() == 10073)
            {
                SL_Price = GBasketOrder.GetStopPrice();
            }
            else if (GBasketOrder.GetOrderType() == 10034)
            {
                SL_Price = (double) com.TalnoNor.Trading.util.Utils.GetTrailingStopPrice(GBasketOrder.GetInstrument(), GBasketOrder.GetAccount(), GBasketOrder.GetSide(), Convert.ToDecimal(GBasketOrder.GetPrice()), false);
            }
            else
            {
                SL_Price = GBasketOrder.GetPrice();
            }
            // A zero base price gives "-" for every type except 10031, whose base is always 0 and
            // still goes on to the calculation.
            if (GBasketOrder.GetOrderType() != 10031 && SL_Price == 0)
            {
                return "-";
            }
            string txtSL_Price;
            string txtSL_Offset;
            string txtTP_Price;
            string txtTP_Offset;
            // Computes stop-loss and take-profit text in one call. The market price passed is the
            // last price unless it is NaN, then the bid; the ask goes separately, and the second
            // price is the stop price for type 10033 and the base price otherwise.
            com.TalnoNor.Trading.util.Utils.CalculateSlTpValues(
                true,
                true,
                GBasketOrder.GetOrderType(),
                GBasketOrder.GetSide() == 10000,
                true, true,
                System.Convert.ToDecimal(
                    !double.IsNaN(GBasketOrder.GetMarketLast())
                        ? GBasketOrder.GetMarketLast()
                        : GBasketOrder.GetMarketBid()),
                System.Convert.ToDecimal(GBasketOrder.GetMarketAsk()),
                GBasketOrder.GetInstrument(),
                GBasketOrder.GetAccount(),
                GBasketOrder.GetAccount().GetAssetBalanceCorrect(GBasketOrder.GetInstrument(), GBasketOrder.GetOrderType() == 10000),
                System.Convert.ToDecimal(SL_Price),
                System.Convert.ToDecimal(GBasketOrder.GetOrderType() == 10033 ? GBasketOrder.GetStopPrice() : SL_Price),
                System.Convert.ToDecimal(GBasketOrder.GetQuantity()),
                out txtSL_Price,
                out txtSL_Offset,
                out txtTP_Price,
                out txtTP_Offset, GBasketOrder.ProductType);
            // Only one of the four outputs is returned: the take-profit price text when isSL is
            // false, the stop-loss price text when it is true; both offset texts are discarded.
            if (!isSL)
                return txtTP_Price;
            return txtSL_Price;
        }

        /// <summary>
        /// To get pair of column label and it's value. <para></para>
        /// In addition, the method gives possibility of overriding value passed to model.
        /// </summary>
        /// <param name="column">The int column index.</param>
        /// <param name="value">The object to be get.</param>
        /// <returns>The string value.</returns>
        public virtual string getColumnLabel(int column, out object value)
        {
            // Override labels apply only to indices at or past the column count; the value comes
            // from the override values for that index.
            if (column >= BasketOrderItem.columnParams.Length && this.overrideLabels.ContainsKey(column))
            {
                value = this.overrideValues[column];
                return this.overrideLabels[column];
            }
            // Every built-in column first takes its raw value from getValue; each case below may
            // format it or, as for the side, replace it.
            value = this.getValue(column);
            switch (column)
            {
                case 2:
                    // The label is the instrument's DisplayName while the value stays the
                    // instrument description from getValue, so display and value differ for this
                    // column.
                    if (this.BasketOrder == null || this.BasketOrder.GetInstrument() == null)
                    {
                        return string.Empty;
                    }
                    return this.BasketOrder.GetInstrument().DisplayName;

                case 25:
                    return string.Empty;

                case 3:
                    // Both value and label become the translated side text, so the table compares
                    // this column by its translated text.
                    value = Globals.Localization.Translate("general.trading." + Globals.EnumLocalizer.GetSideKey(this.BasketOrder.GetSide()));
                    return Globals.Localization.Translate("general.trading." + Globals.EnumLocalizer.GetSideKey(this.BasketOrder.GetSide()));
                case 22:
                    // An empty link value stays empty; any other is translated under the
                    // "property." prefix.
                    if (!string.IsNullOrEmpty(value.ToString()))
                    {
                        return Globals.Localization.Translate("property." + value.ToString());
                    }
                    return string.Empty;
                case 11:
                    // getValue already built the translated time-in-force text, so it is shown as
                    // is.
                    return value.ToString();
                case 6:
                    // Type 10031, or a price of 0 or less, shows a blank cell; this is what turns
                    // the 0 that getValue returns for some order types into nothing.
                    if (this.BasketOrder.GetOrderType() == 10031 || value is double && (double) value <= 0)
                    {
                        return string.Empty;
                    }
                    if (value is double && this.BasketOrder.GetInstrument() != null)
                    {
                        // Type 10070 uses formatPricePrecision, every other type formatPrice;
                        // without an instrument the value's own ToString is used at the end.
                        if (this.BasketOrder.GetOrderType() == 10070)
                        {
                            return this.BasketOrder.GetInstrument().formatPricePrecision((double) value);
                        }
                        return this.BasketOrder.GetInstrument().formatPrice((double) value, true);
                    }
                    break;
                case 7:
                case 8:
                case 9:
                    // A price of -1 is not formatted as a number; it is shown as the translated
                    // N/A text instead.
                    if (value is double && this.BasketOrder != null && this.BasketOrder.GetInstrument() != null && (double) value != -1)
                    {
                        return this.BasketOrder.GetInstrument().formatPrice((double) value, true);
                    }
                    if (value is double && (double) value == -1)
                    {
                        return Globals.Localization.Translate("general.N_A");
                    }
                    return value.ToString();
                case 10:
                    // A double goes through the quantity formatter with the current lots mode and
                    // product type, so the label and the value agree on lots or units.
                    if (value is double && this.BasketOrder != null && this.BasketOrder.GetInstrument() != null)
                    {
                        return Orders2.PriceFormatter.FormatQuantity(this.BasketOrder.GetInstrument(), (double) value, this.modeProvider.IsQuantityInLots(), this.BasketOrder.ProductType);
                    }
                    // A long is formatted as a whole number; any other type falls through to its
                    // ToString.
                    if (value is long)
                    {
                        return Utils.NumberFormat.FormatLong((long) value);
                    }
                    break;
                case 13:
                    return string.Empty;
                case 14:
                    if (this.BasketOrder.GetInstrument() == null)
                    {
                        return value.ToString();
                    }
                    // These offset labels format the order's raw SlOffset and TpOffset, not the
                    // point-size-scaled values getValue returns; without an instrument the value's
                    // ToString is shown.
                    return this.BasketOrder.GetInstrument().formatOffset(this.BasketOrder.SlOffset, false, false);
                case 15:
                    if (this.BasketOrder.GetInstrument() == null)
                    {
                        return value.ToString();
                    }
                    return this.BasketOrder.GetInstrument().formatOffset(this.BasketOrder.TpOffset, false, false);
                case 17:
                    // Type 10031, or a stop price of 0 or less, shows a blank cell.
                    if (this.BasketOrder.GetOrderType() == 10031 || value is double && (double) value <= 0)
                    {
                        return "";
                    }
                    // A price-formatted label is used unless the order is type 10034 outside
                    // TIME_OFFSET mode; in that case the unscaled trailing distance is shown
                    // through ToString. Type 10034 always gets the " (Trailing)" suffix.
                    if (value is double && this.BasketOrder.GetInstrument() != null && (this.BasketOrder.GetOrderType() != 10034 || Utils.OffsetMode == OffsetModeView.TIME_OFFSET))
                    {
                        return this.BasketOrder.GetInstrument().formatPrice((double) value, true) + (this.BasketOrder.GetOrderType() == 10034 ? " (Trailing)" : "");
                    }
                    return value.ToString() + (this.BasketOrder.GetOrderType() == 10034 ? " (Trailing)" : string.Empty);
                case 23:
                    // Offset is blank for these order types and also when the link equals the
                    // first entry of LinkTypes.
                    if (this.BasketOrder.GetOrderType() == 10031 || this.BasketOrder.GetOrderType() == 10033 || this.BasketOrder.GetOrderType() == 10060 || this.BasketOrder.GetOrderType() == 10076 || this.BasketOrder.GetOrderType() == 10034 || this.BasketOrder.GetLink() == this.BasketOrder.LinkTypes[0])
                    {
                        return string.Empty;
                    }
                    if (this.BasketOrder.GetInstrument() == null)
                    {
                        return this.BasketOrder.GetOffset().ToString();
                    }
                    return this.BasketOrder.GetInstrument().formatOffset((decimal)this.BasketOrder.GetOffset(), false, false);
                case 29:
                    // Disclosed quantity is blank when the validator reports that the order type,
                    // time in force and instrument do not support it.
                    if (this.BasketOrder != null && this.BasketOrder.GetInstrument() != null && !Session.OrderValidator.SupportsDisclosedQuantity(this.BasketOrder.GetOrderType(), this.BasketOrder.GetTif(), this.BasketOrder.GetInstrument()))
                    {
                        return string.Empty;
                    }
                    if (value is double && this.BasketOrder != null && this.BasketOrder.GetInstrument() != null)
                    {
                        return Orders2.PriceFormatter.FormatQuantity(this.BasketOrder.GetInstrument(), (double) value, this.modeProvider.IsQuantityInLots(), this.BasketOrder.ProductType);
                    }
                    if (value is long)
                    {
                        return Utils.NumberFormat.FormatLong((long) value);
                    }
                    break;
                case 30:
                case 31:
                case 38:
                    // These columns hold doubles from getValue; 0 shows a blank cell and other
                    // values are price-formatted when an instrument is present.
                    if ((double) value == 0)
                    {
                        return string.Empty;
                    }
                    if (this.BasketOrder != null && this.BasketOrder.GetInstrument() != null)
                    {
                        return this.BasketOrder.GetInstrument().formatPrice((double) value, true);
                    }
                    break;
                case 32:
                    if ((double) value == 0)
                    {
                        return string.Empty;
                    }
                    if (this.BasketOrder != null && this.BasketOrder.GetInstrument() != null)
                    {
                        // The label formats the order's stop-loss offset directly, honouring the
                        // instrument's fractional-tick setting, so the TIME_OFFSET scaling in
                        // getValue does not reach this text.
                        return this.BasketOrder.GetInstrument().formatOffset(this.BasketOrder.GetStopLossOffset(), this.BasketOrder.GetInstrument().AllowUseFractinalTicksForForex, false);
                    }
                    break;
                case 39:
                    double? stopLimitOffset = this.BasketOrder?.GetStopLossLimitOffset();
                    if (stopLimitOffset != null && this.BasketOrder.GetInstrument() != null)
                    {
                        // A null limit offset, or a missing instrument, breaks to the final
                        // fallback, which shows an empty cell for null.
                        return this.BasketOrder.GetInstrument().formatOffset((double)stopLimitOffset, this.BasketOrder.GetInstrument().AllowUseFractinalTicksForForex, false);
                    }
                    break;
                case 33:
                    if ((double) value == 0)
                    {
                        return string.Empty;
                    }
                    if (this.BasketOrder != null && this.BasketOrder.GetInstrument() != null)
                    {
                        return this.BasketOrder.GetInstrument().formatOffset(this.BasketOrder.GetTakeProfitOffset(), this.BasketOrder.GetInstrument().AllowUseFractinalTicksForForex, false);
                    }
                    break;
                case 34:
                    if (this.BasketOrder?.GetInstrument() == null)
                    {
                        return string.Empty;
                    }
                    // Product type is formatted against the instrument; without one the cell is
                    // blank.
                    return Orders2.NumberFormatter.FormatProductType(this.BasketOrder.GetInstrument(), (ProductType) value);

                case 40:
                    // A null leverage shows the translated N/A text; any other value uses its
                    // ToString.
                    if (value == null)
                    {
                        return Globals.Localization.Translate("general.N_A");
                    }
                    break;
            }
            // Cases that break land here: the value's ToString, or an empty string for null.
            return value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// To Update the display.
        /// </summary>
        public override void fireUpdate()
        {
            try
            {
                // Listeners are called in the order they were added, each with this row as the
                // item to redraw.
                for (int i = 0; i < this.listeners.Count; i++)
                {
                    this.listeners[i].updateItem(this);
                }
            }
            catch (System.Exception ex)
            {
                // An exception from one listener is logged and stops the loop, so listeners after
                // it miss that update.
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Action to perform when a event is raised.
        /// </summary>
        /// <param name="sender">The sender of event.</param>
        /// <param name="e">The EventArgs object.</param>
        private void OnOrderChanged(object sender, System.EventArgs e)
        {
            // Bridges the order's change event to the listeners, so each order change redraws this
            // row.
            this.fireUpdate();
        }

        /// <summary>
        /// Destruct the whole object.
        /// </summary>
        public void Dispose()
        {
            // The handler is removed first so the order no longer reaches this row, and then the
            // order itself is disposed; this item's BasketOrder refers to a disposed order
            // afterwards.
            this.BasketOrder.RemoveChangedHandler(this.OnOrderChanged);
            this.BasketOrder.Dispose();
        }

        /// <summary>
        /// The returned column parameters.
        /// </summary>
        /// <param name="i">The index i.</param>
        /// <returns> The column parameters.</returns>
        public ColumnParams GetColumnParams(int i)
        {
            // Takes the entry for the index from the static table and sets its menu position and
            // visibility before returning it.
            ColumnParams column = BasketOrderItem.columnParams[i];
            // The menu position is recomputed from the header key on every call.
            column.MenuIndex = GetMenuIndex(column.HeaderKey);
            // Permission checks run on every call, so visibility follows the permissions of the
            // current session.
            switch (i)
            {
                // Columns 4, 14, 15, 18, 26 and 27 are always hidden; indices with no case keep
                // the Hidden state the entry already holds.
                case 14:
                case 15:
                case 26:
                case 27:
                    column.Hidden = true;
                    break;
                case 16:
                    // Trailing stop, route and the stop-loss/take-profit columns are hidden when
                    // the session lacks the permission named in each test.
                    column.Hidden = !Session.AppContext.GetInstance().CurrentSession.HasPermission("FUNCTION_TRAILING_STOP");
                    break;
                case 28:
                    column.Hidden = !Session.AppContext.GetInstance().CurrentSession.HasPermission("FUNCTION_POSITIONSADMIN");
                    break;
                case 30:
                case 31:
                case 32:
                case 33:
                case 38:
                case 39:
                    column.Hidden = !Session.AppContext.GetInstance().CurrentSession.HasPermission("FUNCTION_SLTP");
                    break;
                case 34:
                    column.Hidden = !Utils.IsProductTypeEnabled;
                    break;
                // Ratio and range are hidden whatever the session allows.
                case 4:
                case 18:
                    column.Hidden = true;
                    break;
                default:
                    break;
            }
            return column;
        }

        public bool NeedSortMenu
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the position of a column in the column menu.
        /// </summary>
        /// <param name="headerKey">The column header key.</param>
        /// <returns>The menu position, or 1000 if the column is not listed.</returns>
        public int GetMenuIndex(string headerKey)
        {
            // Matching is exact and case-sensitive, so "SL_offset" and "SL_Offset" are separate
            // entries with separate positions: 15 and 32.
            if (BasketOrderItem.menuKeys.Contains(headerKey))
            {
                return BasketOrderItem.menuKeys.IndexOf(headerKey);
            }
            // 1000 is larger than any index the 35-entry list can return, so headers not listed,
            // such as route, ProductType, AdvancedParameters, ChartCoef, Leverage and the exchange
            // column, all take a position after every listed one.
            return 1000;
        }

        /// <summary>
        /// Runs once, before any static member of the class is first used, so the tables are ready
        /// before any row reads them.
        /// </summary>
        static BasketOrderItem()
        {
            // Indexed by column number, in step with columnParams; entry 18, the range column, is
            // the only INT.
            comparingTypes = new QuickTableComparingType[]
            {
                QuickTableComparingType.STRING,
                QuickTableComparingType.STRING,
                QuickTableComparingType.STRING,
                QuickTableComparingType.STRING,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.STRING,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.STRING,
                QuickTableComparingType.STRING,
                QuickTableComparingType.STRING,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.STRING,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.INT,
                QuickTableComparingType.STRING,
                QuickTableComparingType.STRING,
                QuickTableComparingType.DATE,
                QuickTableComparingType.STRING,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.STRING,
                QuickTableComparingType.STRING,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.STRING,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.STRING,
                QuickTableComparingType.STRING,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.STRING,
                QuickTableComparingType.OBJECT,
                QuickTableComparingType.OBJECT
            };
            // The position of each entry is its column index, the same number the switches in
            // getValue, getColumnLabel and GetColumnParams use, so inserting or reordering entries
            // shifts every column after it.
            columnParams = new ColumnParams[]
            {
                new ColumnParams("panel.BasketOrder.active", 70, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.account", 200, ColumnAlignment.Left, false, false, false, false, true, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.instrument", 200, ColumnAlignment.Left, false, true, false, false, true, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.operation", 100, ColumnAlignment.Left, false, true, false, false, true, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.ratio", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.OrderType", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.price", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.BasketOrder.bid", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.BasketOrder.ask", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.BasketOrder.last", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.BasketOrder.quantity", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.tif", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.status", 200, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.SubmitOrder", 150, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.SL_offset", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.TP_offset", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.TrailingStop", 70, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.stopPrice", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.BasketOrder.range", 100, ColumnAlignment.Right, false, false, false, true, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.OptionsType", 100, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.StrikePrice", 100, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.ExpiryDate", 100, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.Link", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.Offset", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.orders.ExchangeTrading", 100, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.RemoveOrder", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.SL_absolute", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.TP_absolute", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.route", 70, ColumnAlignment.Left, false, false, true, false, false, 0d, int.MaxValue, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.disclosedQty", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.SL_Price", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.BasketOrder.TP_Price", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.BasketOrder.SL_Offset", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.BasketOrder.TP_Offset", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.BasketOrder.ProductType", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.AdvancedParameters", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.ChartCoef", 65, ColumnAlignment.Right, false, false, false, true, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.SymbolType", 65, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.BasketOrder.SLL_Price", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.BasketOrder.SLL_Offset", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.BasketOrder.Leverage", 65, ColumnAlignment.Center, false, false, true, false, false, 0d, 30, ColumnAlignment2.Default, false)
            };
            // The order of this list is the column menu order and is independent of column index;
            // only header keys found here get a real position.
            menuKeys = new List<string>()
            {
                "panel.BasketOrder.active",
                "panel.BasketOrder.RemoveOrder",
                "panel.BasketOrder.SubmitOrder",
                "panel.BasketOrder.account",
                "panel.BasketOrder.instrument",
                "panel.BasketOrder.SymbolType",
                "panel.BasketOrder.operation",
                "panel.BasketOrder.OrderType",
                "panel.BasketOrder.price",
                "panel.BasketOrder.quantity",
                "panel.BasketOrder.disclosedQty",
                "panel.BasketOrder.stopPrice",
                "panel.BasketOrder.tif",
                "panel.BasketOrder.ratio",
                "panel.BasketOrder.Offset",
                "panel.BasketOrder.SL_offset",
                "panel.BasketOrder.TP_offset",
                "panel.BasketOrder.TrailingStop",
                "panel.BasketOrder.OptionsType",
                "panel.BasketOrder.StrikePrice",
                "panel.BasketOrder.ExpiryDate",
                "panel.BasketOrder.last",
                "panel.BasketOrder.bid",
                "panel.BasketOrder.ask",
                "panel.BasketOrder.range",
                "panel.BasketOrder.status",
                "panel.BasketOrder.Link",
                "panel.BasketOrder.SL_absolute",
                "panel.BasketOrder.TP_absolute",
                "panel.BasketOrder.SL_Price",
                "panel.BasketOrder.SLL_Price",
                "panel.BasketOrder.TP_Price",
                "panel.BasketOrder.SL_Offset",
                "panel.BasketOrder.SLL_Offset",
                "panel.BasketOrder.TP_Offset"
            };
        }
    }
}
