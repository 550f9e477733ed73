/*
 * Holds one editable order row of a basket: instrument, account, side, type, prices, quantity,
 * stop-loss and take-profit settings, and extra order parameters. After subscribing to its
 * instrument, the order takes level-one quotes through newQuote, which refreshes the cached bid,
 * ask and last prices, fills empty prices, reapplies any Bid/Ask/Last link through
 * RecalculatePrices and raises QuoteUpdated. Changing the symbol through SetSymbol moves that
 * subscription between instruments and reseeds prices from the latest quote. Setting the
 * instrument or account reruns the product-type and leverage checks. ToXml and FromXml store and
 * restore the order as attributes of one XML element; CopyTo and IsEqualTo copy and compare orders
 * field by field.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Xml;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;


namespace Trading.Orders
{
    public class BasketOrder : ap.IQuoteListener, IDisposable
    {
        /// <summary>
        /// Integer counterparts of LinkTypes indices 0 to 2; RecalculatePrices matches on the
        /// LinkType string, not on these, and "Last" at index 3 has no constant.
        /// </summary>
        public const int LinkNone = 0;
        public const int LinkBid = 1;
        public const int LinkAsk = 2;

        /// <summary>
        /// Codes for side, time in force, order type and quote type, compared against Side,
        /// TimeInForce, OrderType and the incoming message type throughout the class.
        /// </summary>
        private const int BuySide = 10000;
        private const int SellSide = 10001;
        private const int DayTimeInForce = 10011;
        private const int ConditionalExitOrderType = 10030;
        private const int MarketOrderType = 10031;
        private const int ConvertedStopOrderType = 10033;
        private const int TrailingStopOrderType = 10034;
        private const int StopOrderType = 10073;
        private const int ConditionalOrderType = 10076;
        private const int Quote1Type = 1;
        private const int Quote3Type = 4;

        /// <summary>
        /// Free text written to and read from the CareComment XML attribute.
        /// </summary>
        private string careComment = String.Empty;
        /// <summary>
        /// User defined order ID
        /// </summary>
        public string Note;

        private TradingInstrument instrument;
        /// <summary>
        /// Description currently chosen for this order; Symbol falls back to it while no cached
        /// instrument could be resolved, so an unresolved symbol is still kept.
        /// </summary>
        private LorbeVik.Cache.Instruments.InstrumentDescription currentDescription = null;
        /// <summary>
        /// Description held just before the latest SetSymbol call, used to decide whether to
        /// unsubscribe, resubscribe and reseed prices.
        /// </summary>
        private LorbeVik.Cache.Instruments.InstrumentDescription previousDescription = null;

        /// <summary>
        /// Include in Basket or not
        /// </summary>
        public bool IncludeInBasket;
        /// <summary>
        /// Starts as "None", which equals LinkTypes[0] and leaves RecalculatePrices without effect
        /// until another link is chosen.
        /// </summary>
        private string linkType = "None";
        /// <summary>
        /// Linking types
        /// </summary>
        public string[] LinkTypes ={ "None", "Bid", "Ask", "Last" };

        private double offset = 0;
        private string accountName;
        private com.TalnoNor.Trading.cache.Account tradeAccount;
        private string tradingExchange = String.Empty;
        private string statusText = "";
        private string action = "New";
        private bool isRunning = false;
        /// <summary>
        /// Bid, ask and last prices from the most recent quote, filled by Subscribe and newQuote
        /// and read by ActivePrice and RecalculatePrices.
        /// </summary>
        private double bidSpread;
        private double askSpread;
        private double lastPrice;
        private hv.AppContext application;
        private double percent = 1;
        private bool isTrailingStop = false;
        private double quantity = 1;
        private double price;
        private double stopPrice;
        /// <summary>
        /// Starts at -1; the value is stored, copied, compared and serialized as is.
        /// </summary>
        private double disclosedQty = -1;
        /// <summary>
        /// Holds StopOrderType after ApplyOrderTypeConversion rewrites a stop order, otherwise
        /// null; it is reset on every OrderType assignment.
        /// </summary>
        public int? ConvertedOrderType = null;
        /// <summary>
        /// Read-only so the instance itself never changes; CopyTo fills the target's holder through
        /// CopyFrom instead of replacing it.
        /// </summary>
        public readonly at.OrderRequest SlTpHolder = new at.OrderRequest();
        private int orderType = MarketOrderType;
        private bool isActive = true;
        private int putCall;
        private decimal strikePrice = decimal.Zero;
        private int side = BuySide;
        private int timeInForce = DayTimeInForce;
        private bool isRouted = false;
        private string id = "";
        private DateTime expiryDate;
        /// <summary>
        /// Static, so one counter is shared by every BasketOrder; each constructor call, FromXml
        /// included, takes the next value as Id.
        /// </summary>
        private static int orderCounter = 0;
        /// <summary>
        /// Only copied by CopyTo and compared by reference in IsEqualTo, so a copy counts as equal
        /// while a separately built order does not.
        /// </summary>
        private System.Globalization.DateTimeFormatInfo dateTimeFormat = new System.Globalization.DateTimeFormatInfo();
        /// <summary>
        /// Type of level1 data update
        /// Ask, Bid
        /// </summary>
        private Quote1Message lastQuote = null;

        /// <summary>
        /// Product type, cash or margin.
        /// </summary>
        public com.TalnoNor.Trading.cache.ProductType productKind;

        public double Multiplier = 1;

        /// <summary>
        /// Customized parameters settings
        /// </summary>
        public System.Collections.ArrayList advancedParameters = null;

        /// <summary>
        /// Set only by ApplyOrderTypeConversion for conditional orders and by CopyTo; any OrderType
        /// assignment clears it first.
        /// </summary>
        private OrderTemplate orderTemplate = null;

        /// <summary>
        /// Null means no leverage chosen; UpdateLeverage fills or clears it and ToXml writes it
        /// only when it has a value.
        /// </summary>
        private short? leverage = null;

        /// <summary>
        /// Null when no cash quantity is set; it round-trips through XML as an empty attribute.
        /// </summary>
        private double? cashQty = null;

        /// <summary>
        /// Null means not set, and then ToXml writes no IsAllowOTHTrading attribute.
        /// </summary>
        private bool? allowOthTrading = null;

        /// <summary>
        /// Leverage value.
        /// </summary>
        public short? Leverage
        {
            get
            {
                return leverage;
            }
            set
            {
                leverage = value;
            }
        }

        /// <summary>
        /// CashQty value.
        /// </summary>
        public double? CashQty
        {
            get
            {
                return cashQty;
            }
            set
            {
                cashQty = value;
            }
        }

        /// <summary>
        /// IsAllowOTHTrading value.
        /// </summary>
        public bool? AllowOthTrading
        {
            get
            {
                return allowOthTrading;
            }
            set
            {
                allowOthTrading = value;
            }
        }
        /// <summary>
        /// Reference price used by the stop-loss and take-profit calculations below: StopPrice for
        /// stop orders, the current ask for buy market or trailing-stop orders, the current bid for
        /// those orders on any other side, and Price otherwise. Example: a sell market order with
        /// bid 10.40 and ask 10.45 gives 10.40.
        /// </summary>
        public double ActivePrice
        {
            get
            {
                if (OrderType == StopOrderType)
                {
                    return StopPrice;
                }
                if (OrderType == MarketOrderType || OrderType == TrailingStopOrderType)
                {
                    if (Side != BuySide)
                    {
                        return BidSpread;
                    }
                    return AskSpread;
                }
                return Price;
            }
        }

        /// <summary>
        /// Returns NaN when the holder has no stop loss, otherwise a price from ActivePrice and the
        /// stored stop-loss value and price type, with the buy/sell flag taken from Side.
        /// </summary>
        public double StopLossBuyPrice
        {
            get
            {
                if (SlTpHolder.IsStopLossEmpty)
                {
                    return double.NaN;
                }
                return dz.OffsetModeCalculator.CalculatePrice(Instrument, Side == BuySide, true, ActivePrice, SlTpHolder.StopLossPriceValue, SlTpHolder.StopLossPriceType);
            }
        }

        /// <summary>
        /// Gated on the stop-loss limit being set, and built from both the stop-loss price value
        /// and the stop-loss limit value; NaN when the limit is empty.
        /// </summary>
        public double TakeProfitBuyPrice
        {
            get
            {
                if (SlTpHolder.IsStopLossLimitEmpty)
                {
                    return double.NaN;
                }
                return dz.OffsetModeCalculator.CalculateLimitPrice(Instrument, Side == BuySide, ActivePrice, SlTpHolder.StopLossPriceValue, SlTpHolder.StopLossLimitValue, SlTpHolder.StopLossPriceType);
            }
        }

        /// <summary>
        /// Gated on the take-profit setting and computed from the take-profit value and type with
        /// the flag false instead of true; NaN when take profit is empty.
        /// </summary>
        public double StopLossSellPrice
        {
            get
            {
                if (SlTpHolder.IsTakeProfitEmpty)
                {
                    return double.NaN;
                }
                return dz.OffsetModeCalculator.CalculatePrice(Instrument, Side == BuySide, false, ActivePrice, SlTpHolder.TakeProfitPriceValue, SlTpHolder.TakeProfitPriceType);
            }
        }

        /// <summary>
        /// Trigger level from ActivePrice plus the stop-loss value and type; NaN when there is no
        /// stop loss.
        /// </summary>
        public double StopLossBuyTrigger
        {
            get
            {
                if (SlTpHolder.IsStopLossEmpty)
                {
                    return double.NaN;
                }
                return dz.OffsetModeCalculator.CalculateTrigger(Instrument, ActivePrice, SlTpHolder.StopLossPriceValue, SlTpHolder.StopLossPriceType);
            }
        }

        /// <summary>
        /// Unlike the other triggers this one does not use ActivePrice, only the stop-loss value,
        /// the stop-loss limit value and the type.
        /// </summary>
        public double TakeProfitBuyTrigger
        {
            get
            {
                if (SlTpHolder.IsStopLossLimitEmpty)
                {
                    return double.NaN;
                }
                return dz.OffsetModeCalculator.CalculateLimitTrigger(Instrument, SlTpHolder.StopLossPriceValue, SlTpHolder.StopLossLimitValue, SlTpHolder.StopLossPriceType);
            }
        }

        /// <summary>
        /// Same calculation as StopLossBuyTrigger but fed from the take-profit value and type.
        /// </summary>
        public double StopLossSellTrigger
        {
            get
            {
                if (SlTpHolder.IsTakeProfitEmpty)
                {
                    return double.NaN;
                }
                return dz.OffsetModeCalculator.CalculateTrigger(Instrument, ActivePrice, SlTpHolder.TakeProfitPriceValue, SlTpHolder.TakeProfitPriceType);
            }
        }

        public TradingInstrument Instrument
        {
            get
            {
                return instrument;
            }
            // Assigning a non-null instrument also overwrites currentDescription and reruns the
            // product-type and leverage checks; assigning null changes only the field, so Symbol
            // then reports the last stored description.
            set
            {
                instrument = value;
                if (instrument != null)
                {
                    currentDescription = instrument.InstrumentDescription;
                    CorrectProductType();
                    UpdateLeverage();
                }
            }
        }

        public string CareComment
        {
            get { return careComment; }
            set
            {
                careComment = value;
            }
        }

        /// <summary>
        /// Linking type.
        /// </summary>
        public string LinkType
        {
            get
            {
                return linkType;
            }
            set
            {
                linkType = value;
            }
        }

        /// <summary>
        /// Price offset, used for linking
        /// </summary>
        public double Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        /// <summary>
        /// Trading market, PTS for example
        /// Default = primary market
        /// </summary>
        public string TradingExchange
        {
            get
            {
                return tradingExchange;
            }
            set
            {
                tradingExchange = value;
            }
        }

        /// <summary>
        /// Setting the name looks the account up in the application cache and reruns the
        /// product-type and leverage checks through setTradeAccount.
        /// </summary>
        public string AccountName
        {
            get { return accountName; }
            set
            {
                accountName = value;
                setTradeAccount();
            }
        }
        /// <summary>
        /// Resolves tradeAccount from the global AppContext cache by accountName, not from the
        /// application passed to the constructor; the account may come back unresolved, and
        /// UpdateLeverage then skips its work.
        /// </summary>
        public void setTradeAccount()
        {
            tradeAccount = hv.AppContext.Current.Cache.Accounts.GetAccount(accountName);
            CorrectProductType();
            UpdateLeverage();
        }
        /// <summary>
        /// Overload for callers that already hold the account object; it does not change
        /// accountName, so the name and the account can differ afterwards.
        /// </summary>
        public void setTradeAccount(com.TalnoNor.Trading.cache.Account account)
        {
            tradeAccount = account;
            CorrectProductType();
            UpdateLeverage();
        }

        public com.TalnoNor.Trading.cache.Account Account
        {
            get { return tradeAccount; }
        }
        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
            set
            {
                isRunning = value;
            }
        }

        /// <summary>
        /// Read-only from outside; only Subscribe, newQuote and CopyTo write these cached quote
        /// values.
        /// </summary>
        public double BidSpread
        {
            get { return bidSpread; }
        }

        public double AskSpread
        {
            get { return askSpread; }
        }

        public double LastPrice
        {
            get { return lastPrice; }
        }

        #region Comments

        public string StatusText
        {
            get
            {
                return statusText;
            }
            // Newlines become spaces so the text stays on one line; null is stored as null.
            set
            {
                statusText = value != null ? value.Replace("\n", " ") : value;
            }
        }

        public string Action
        {
            get { return action; }
            set
            {
                action = value;
            }
        }




        public hv.AppContext Application
        {
            get
            {
                return application;
            }
        }

        public double Percent
        {
            get
            {
                return percent;
            }
            set
            {
                percent = value;
            }
        }

        public double Commission
        {
            get
            {
                return 0;
            }
        }

        public double Quantity
        {
            get
            {
                return quantity;
            }
            set
            {
                quantity = value;
            }
        }

        /// <summary>
        /// Writes the field directly, the same as the Quantity setter.
        /// </summary>
        public void SetQuantity(double value)
        {
            quantity = value;
        }

        public double DisclosedQty
        {
            get
            {
                return disclosedQty;
            }
            set
            {
                disclosedQty = value;
            }
        }

        public bool IsTrailingStop
        {
            get
            {
                return isTrailingStop;
            }
            set
            {
                isTrailingStop = value;
            }
        }

        public double Price
        {
            get
            {
                return price;
            }
            set
            {
                price = value;
            }
        }

        public double StopPrice
        {
            get
            {
                return stopPrice;
            }
            set
            {
                stopPrice = value;
            }
        }

        /// <summary>
        /// Inactive orders report 0; active ones report the Commission property.
        /// </summary>
        public double GetCommission()
        {
            if (!IsActive)
            {
                return 0;
            }
            return Commission;
        }

        public int OrderType
        {
            get
            {
                return orderType;
            }
            // Every assignment runs ApplyOrderTypeConversion, which may replace the stored value,
            // so reading OrderType back can return a different code than the one assigned.
            set
            {
                orderType = value;
                ApplyOrderTypeConversion();
            }
        }

        public int Side
        {
            get
            {
                return side;
            }
            set
            {
                side = value;
            }
        }

        public int TimeInForce
        {
            get
            {
                return timeInForce;
            }
            set
            {
                timeInForce = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }
        #endregion
        public bool IsRouted
        {
            get
            {
                return isRouted;
            }
            set
            {
                isRouted = value;
            }
        }


        /// <summary>
        /// Put or call
        /// </summary>
        public int PutCall
        {
            // The resolved instrument wins over the stored field, so a value set while an
            // instrument is present is kept but not returned.
            get
            {
                if (Instrument != null)
                {
                    return Instrument.PutCall;
                }
                return putCall;
            }
            set
            {
                putCall = value;
            }
        }

        public decimal StrikePrice
        {
            // As with PutCall, the instrument's strike overrides the stored value whenever an
            // instrument is resolved.
            get
            {
                if (Instrument != null)
                {
                    return (decimal)Instrument.StrikePrice;
                }
                return strikePrice;
            }
            set
            {
                strikePrice = value;
            }
        }

        public DateTime ExpiryDate
        {
            get
            {
                return expiryDate;
            }
            set
            {
                expiryDate = value;
            }
        }

        /// <summary>
        /// Basket ID
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
        }

        public OrderTemplate OrderTemplateProperty
        {
            get
            {
                return orderTemplate;
            }
            private set
            {
                orderTemplate = value;
            }
        }

        /// <summary>
        /// Assigning Instrument stores the description, and SetSymbol then sees the same
        /// description as both previous and new, so no subscription is made here. Orders whose
        /// instrument is not synthetic, including a null instrument, start with the default order
        /// type by name; synthetic ones keep MarketOrderType.
        /// </summary>
        public BasketOrder(TradingInstrument instr, hv.AppContext application)
        {
            id = (++orderCounter).ToString();
            Instrument = instr;
            this.application = application;
            if (instr != null)
            {
                Symbol = instr != null ? instr.InstrumentDescription : null;
            }
            if ((Instrument is SyntheticInstrument) == false)
            {
                OrderType = OrderTypeCatalog.GetOrderTypeId(Utils.DefaultOrderTypeName);
            }
        }
        /// <summary>
        /// Resolves the new description to a cached instrument, moves the quote subscription,
        /// copies the instrument's trading exchange, and reseeds prices. Any exception is logged
        /// and swallowed, so the order may keep part of the new state.
        /// </summary>
        public void SetSymbol(LorbeVik.Cache.Instruments.InstrumentDescription newInstrumentDescription)
        {
            try
            {
                // Captured before the Instrument assignment below, because the Instrument setter
                // overwrites currentDescription.
                previousDescription = currentDescription;
                Instrument = application.Cache.Instruments.GetByDescription(newInstrumentDescription);

                // Unsubscribes from the old description when it differs from the new one, or when
                // the new one did not resolve to an instrument.
                if (newInstrumentDescription != null && previousDescription != null && (Instrument == null || (newInstrumentDescription.Equals(previousDescription) == false)))
                {
                    // The listener registered for the previous description is removed.
                    Unsubscribe(previousDescription);
                }

                currentDescription = newInstrumentDescription;

                // Uses != rather than Equals, so a new but equal description object can still
                // cause a new subscription.
                if (Instrument != null && currentDescription != previousDescription)
                {
                    Subscribe();
                }

                if (Instrument != null)
                {
                    TradingExchange = Instrument.TradingExchange;
                }

                // Trailing-stop orders keep their current Price and StopPrice across symbol
                // changes.
                if (OrderType == TrailingStopOrderType)
                {
                    return;
                }

                // Non-market orders keep their entered prices when the symbol is unchanged; market
                // orders and real symbol changes fall through to reseeding.
                if (OrderType != MarketOrderType && previousDescription != null && previousDescription.Equals(currentDescription))
                {
                    return;
                }
                // Stays 0 when no instrument or quote is available, which newQuote later treats as
                // empty and fills from the first quote.
                double stubPrice = 0;
                if (Instrument != null)
                {
                    if (Instrument.LastQuote != null)
                    {
                        // Sell orders start from the bid; every other side starts from the ask.
                        // Both Price and StopPrice get the same value.
                        if (Side == SellSide)
                        {
                            stubPrice = Instrument.LastQuote.BidSpread(Account, instrument, true);
                        }
                        else
                        {
                            stubPrice = Instrument.LastQuote.AskSpread(Account, instrument, true);
                        }
                    }
                }
                Price = StopPrice = stubPrice;
            }
            catch (Exception e)
            {
                Utils.LogException(e, "BasketOrder::SetSymbol");
            }
        }
        /// <summary>
        /// Setting this property runs the full SetSymbol logic, including subscription changes and
        /// price reseeding.
        /// </summary>
        public LorbeVik.Cache.Instruments.InstrumentDescription Symbol
        {
            get
            {
                if (instrument == null)
                {
                    return currentDescription;
                }
                return instrument.InstrumentDescription;
            }
            set
            {
                SetSymbol(value);
            }
        }

        /// <summary>
        /// Example: quantity 5 and price 12.3 gives " 5 at " followed by the instrument's formatted
        /// price. Throws if no instrument is set.
        /// </summary>
        public void SetQuantityText()
        {
            StatusText = " " + Quantity.ToString() + " at " + Instrument.formatPrice(Price, true);
        }

        /// <param name="quantity"></param>
        /// <param name="price"></param>
        public void SetCompleteText(double quantity, double price)
        {
            StatusText = quantity.ToString("F1") + " at " + Instrument.formatPrice(price, true) + " complete ";
        }

        /// <summary>
        /// Relinks a price to the market: limit-price types move Price, and stop orders move
        /// StopPrice, to the instrument's calculation from the bid, ask or last price and the
        /// Offset. A LinkType of "None", or any string not in LinkTypes[1..3], leaves both prices
        /// unchanged. Example: LinkType "Ask" on a limit order passes AskSpread and Offset to
        /// Instrument.CalculatePrice.
        /// </summary>
        public void RecalculatePrices()
        {
            // The limit check runs first, so the stop branch is reached only for types that
            // OrderStatusMapper does not treat as limit-price types.
            if (OrderStatusMapper.IsLimitPriceType(OrderType))
            {
                if (LinkType == LinkTypes[1])
                {
                    Price = (double)Instrument.CalculatePrice(BidSpread, (decimal)Offset, false);
                }
                else
                if (LinkType == LinkTypes[2])
                {
                    Price = (double)Instrument.CalculatePrice(AskSpread, (decimal)Offset, false);
                }
                else
                if (LinkType == LinkTypes[3])
                {
                    Price = (double)Instrument.CalculatePrice(LastPrice, (decimal)Offset, false);
                }
            }
            else if (OrderType == StopOrderType)
            {
                if (LinkType == LinkTypes[1])
                {
                    StopPrice = (double)Instrument.CalculatePrice(BidSpread, (decimal)Offset, false);
                }
                else
                if (LinkType == LinkTypes[2])
                {
                    StopPrice = (double)Instrument.CalculatePrice(AskSpread, (decimal)Offset, false);
                }
                else
                if (LinkType == LinkTypes[3])
                {
                    StopPrice = (double)Instrument.CalculatePrice(LastPrice, (decimal)Offset, false);
                }
            }
        }

        public event EventHandler QuoteUpdated;
        /// <summary>
        /// Passes null as the event arguments; handlers receive the order itself as sender.
        /// </summary>
        public void RaiseQuoteUpdated()
        {
            if (QuoteUpdated != null)
            {
                QuoteUpdated(this, null);
            }
        }

        /// <summary>
        /// Registers this order for the instrument's Quote1 events and seeds bid, ask and last from
        /// the instrument's latest quote when one exists. Returns true whenever an instrument is
        /// present, even if no quote has arrived yet.
        /// </summary>
        public bool Subscribe()
        {
            if (instrument != null)
            {
                instrument?.SubscribeListener(this, hv.InstrumentEvent.Quote1, hv.SubscriptionMode.Default, true);
                lastQuote = instrument.LastQuote;
                if (lastQuote != null)
                {
                    bidSpread = lastQuote.BidSpread(tradeAccount, instrument, true);
                    askSpread = lastQuote.AskSpread(tradeAccount, instrument, true);
                    lastPrice = instrument.Level1.getLastPrice(tradeAccount, true);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Without an argument it uses the current instrument's description; when neither is
        /// available nothing is unsubscribed and false is returned.
        /// </summary>
        public bool Unsubscribe(LorbeVik.Cache.Instruments.InstrumentDescription descr = null)
        {
            LorbeVik.Cache.Instruments.InstrumentDescription description = descr ?? instrument?.InstrumentDescription;
            if (description != null)
            {
                application.Cache.UnsubscribeListener(description, this, hv.InstrumentEvent.Quote1, hv.SubscriptionMode.Default);
                return true;
            }
            return false;
        }

        /// <param name="mess"></param>
        public virtual void newQuote(QuoteMessage mess)
        {
            if (mess.Type == Quote1Type)
            {
                var quote = (Quote1Message)mess;
                bidSpread = quote.BidSpread(tradeAccount, instrument, true);
                askSpread = quote.AskSpread(tradeAccount, instrument, true);
                lastPrice = instrument.Level1.getLastPrice(tradeAccount, true);
                lastQuote = quote;
                if (OrderType != TrailingStopOrderType)
                {
                    // A zero Price or StopPrice counts as unset and is filled from the bid for
                    // sell orders or the ask otherwise; nonzero values are left alone.
                    if (Price == 0)
                    {
                        Price = Side == SellSide ? bidSpread : askSpread;
                    }
                    if (StopPrice == 0)
                    {
                        StopPrice = Side == SellSide ? bidSpread : askSpread;
                    }
                }
                else
                {
                    // For trailing stops Price is compared as a distance from the market against a
                    // minimum of tick size times the instrument type's PriceIncKoef. Example: tick
                    // 0.01 and koef 5 give 0.05, so a distance of 0.02 resets Price to 1, or to
                    // 0.1 in the forex fractional-ticks view.
                    Utils.GetTickSize(instrument, out var digits, out var trueTickSize);
                    var interval = trueTickSize * instrument.getInstrumentTypeSettings().PriceIncKoef;
                    if (Utils.GetDistanceFromMarket(Instrument, Account, Side, (Decimal)Price, false) < interval)
                    {
                        Price = dz.OffsetModeCalculator.GetOffsetModeView(instrument) == OffsetModeView.TicksFractionalForForex ? 0.1 : 1;
                    }
                }
                RecalculatePrices();
                RaiseQuoteUpdated();
            }
            else
            if (mess.Type == Quote3Type)
            {
                var quote = (Quote3Message)mess;
                lastPrice = instrument.Level1.getLastPrice(tradeAccount, true);
                RecalculatePrices();
                RaiseQuoteUpdated();
            }
        }

        /// <summary>
        /// Copies the fields straight into the target, skipping the Instrument and AccountName
        /// setters, so the target is neither subscribed nor rechecked for product type or leverage.
        /// Instrument, account, quote, LinkTypes and date format are shared references; only
        /// SlTpHolder and the advanced parameters get their own copies.
        /// </summary>
        public void CopyTo(BasketOrder basketOrder)
        {
            if (basketOrder == null)
            {
                return;
            }
            basketOrder.tradeAccount = Account;
            basketOrder.dateTimeFormat = dateTimeFormat;
            basketOrder.expiryDate = expiryDate;
            basketOrder.accountName = accountName;
            basketOrder.isActive = isActive;
            basketOrder.askSpread = askSpread;
            basketOrder.bidSpread = bidSpread;
            basketOrder.action = action;
            basketOrder.instrument = instrument;
            basketOrder.lastPrice = lastPrice;
            basketOrder.linkType = linkType;
            basketOrder.isRouted = isRouted;
            basketOrder.offset = offset;
            basketOrder.side = side;
            basketOrder.percent = percent;
            basketOrder.price = price;
            basketOrder.quantity = quantity;
            basketOrder.statusText = statusText;
            basketOrder.stopPrice = stopPrice;
            basketOrder.isRunning = isRunning;
            basketOrder.timeInForce = timeInForce;
            // Goes through the setter, so conversion runs again on the target and clears its
            // converted type and template; the two lines after it restore the source's values, and
            // they must stay after this line.
            basketOrder.OrderType = OrderType;
            basketOrder.ConvertedOrderType = ConvertedOrderType;
            basketOrder.orderTemplate = orderTemplate;
            basketOrder.isTrailingStop = isTrailingStop;
            basketOrder.lastQuote = lastQuote;
            basketOrder.LinkTypes = LinkTypes;
            basketOrder.Note = Note;
            basketOrder.putCall = putCall;
            basketOrder.strikePrice = strikePrice;
            basketOrder.tradingExchange = tradingExchange;
            basketOrder.disclosedQty = disclosedQty;
            basketOrder.productKind = productKind;
            basketOrder.SlTpHolder.CopyFrom(SlTpHolder);
            basketOrder.leverage = leverage;
            basketOrder.cashQty = cashQty;
            basketOrder.careComment = careComment;
            basketOrder.allowOthTrading = allowOthTrading;
            // When the source has no advanced parameters the target keeps whatever list it already
            // had.
            if (advancedParameters != null)
            {
                basketOrder.advancedParameters = new ArrayList();
                foreach (bq.OrderProperty param in advancedParameters)
                {
                    basketOrder.advancedParameters.Add(param.Clone());
                }
            }
        }
        /// <summary>
        /// Compares a fixed subset of fields plus the stop-loss and take-profit holder. Id, cached
        /// quote prices, product type, leverage, cash quantity, care comment, extra-trading flag
        /// and advanced parameters are not compared. The date format and LinkTypes are compared by
        /// reference, which an order filled by CopyTo satisfies.
        /// </summary>
        public bool IsEqualTo(BasketOrder basketOrder)
        {
            if (basketOrder == null)
            {
                return false;
            }
            if (basketOrder == this)
            {
                return true;
            }
            // Doubles are compared with Equals, so two NaN values count as equal here, unlike with
            // ==.
            if (basketOrder.dateTimeFormat == dateTimeFormat && basketOrder.expiryDate == expiryDate && basketOrder.accountName == accountName && basketOrder.isActive == isActive && basketOrder.action == action && basketOrder.instrument == instrument && basketOrder.linkType == linkType && basketOrder.isRouted == isRouted && basketOrder.offset.Equals(offset) && basketOrder.side == side && basketOrder.percent.Equals(percent) && basketOrder.price.Equals(price) && basketOrder.quantity.Equals(quantity) && basketOrder.statusText == statusText && basketOrder.stopPrice.Equals(stopPrice) && basketOrder.isRunning == isRunning && basketOrder.timeInForce == timeInForce && basketOrder.orderType == orderType && basketOrder.isTrailingStop == isTrailingStop && basketOrder.LinkTypes == LinkTypes && basketOrder.Note == Note && basketOrder.putCall == putCall && basketOrder.strikePrice == strikePrice && (basketOrder.tradingExchange == tradingExchange) && basketOrder.disclosedQty.Equals(disclosedQty))
            {
                return basketOrder.SlTpHolder.Equals(SlTpHolder);
            }
            return false;
        }

        /// <summary>
        /// Writes one attribute per stored value, using default ToString formatting, and adds the
        /// advanced parameters as child elements. Any exception, including a null Symbol,
        /// AccountName, TradingExchange or CareComment, is logged and the method returns null.
        /// </summary>
        public XmlElement ToXml()
        {
            try
            {
                XmlElement xmlElement = bq.XmlDocumentHolder.Document.CreateElement("basketOrderElement");
                xmlElement.SetAttribute("Symbol", Symbol.Serialize());
                xmlElement.SetAttribute("Active", IsActive.ToString());
                xmlElement.SetAttribute("Price", Price.ToString());
                xmlElement.SetAttribute("Operation", Side.ToString());
                xmlElement.SetAttribute("Type", OrderType.ToString());
                xmlElement.SetAttribute("Quantity", Quantity.ToString());
                // A null CashQty writes an empty string, which FromXml reads back as null.
                xmlElement.SetAttribute("CashQty", CashQty.ToString());
                xmlElement.SetAttribute("TIF", TimeInForce.ToString());
                xmlElement.SetAttribute("Account", AccountName.ToString());
                xmlElement.SetAttribute("Percent", Percent.ToString());
                xmlElement.SetAttribute("StopPrice", StopPrice.ToString());
                xmlElement.SetAttribute("LinkType", LinkType.ToString());
                xmlElement.SetAttribute("Offset", Offset.ToString());
                // PutCall and StrikePrice are written through their getters, so a resolved
                // instrument's values are saved instead of the stored fields.
                xmlElement.SetAttribute("PutCall", PutCall.ToString());
                // The expiry date is split into separate parts; FromXml needs at least year, month
                // and day to rebuild it.
                xmlElement.SetAttribute("ExpiryDate.Year", ExpiryDate.Year.ToString());
                xmlElement.SetAttribute("ExpiryDate.Month", ExpiryDate.Month.ToString());
                xmlElement.SetAttribute("ExpiryDate.Day", ExpiryDate.Day.ToString());
                xmlElement.SetAttribute("StrikePrice", StrikePrice.ToString());
                xmlElement.SetAttribute("TradingExchange", TradingExchange.ToString());
                xmlElement.SetAttribute("productType", productKind.ToString());
                xmlElement.SetAttribute("CareComment", CareComment.ToString());
                xmlElement.SetAttribute("IsTrailingStop", IsTrailingStop.ToString());
                xmlElement.SetAttribute("DisclosedQty", DisclosedQty.ToString());
                xmlElement.SetAttribute("ExpiryDate.Hour", ExpiryDate.Hour.ToString());
                xmlElement.SetAttribute("ExpiryDate.Minute", ExpiryDate.Minute.ToString());
                xmlElement.SetAttribute("ExpiryDate.Second", ExpiryDate.Second.ToString());
                xmlElement.SetAttribute("SlTpHolder.StopLossPriceValue", SlTpHolder.StopLossPriceValue.ToString());
                xmlElement.SetAttribute("SlTpHolder.StopLossPriceType", ((int)SlTpHolder.StopLossPriceType).ToString());
                xmlElement.SetAttribute("SlTpHolder.TakeProfitPriceValue", SlTpHolder.TakeProfitPriceValue.ToString());
                xmlElement.SetAttribute("SlTpHolder.TakeProfitPriceType", ((int)SlTpHolder.TakeProfitPriceType).ToString());
                // Optional values are written only when set, so FromXml leaves them null when the
                // attribute is absent.
                if (AllowOthTrading.HasValue)
                {
                    xmlElement.SetAttribute("IsAllowOTHTrading", AllowOthTrading.Value.ToString());
                }
                if (Leverage.HasValue)
                {
                    xmlElement.SetAttribute("Leverage", Leverage.Value.ToString());
                }
                if (advancedParameters != null)
                {
                    XmlElement xmlElement2 = bq.XmlDocumentHolder.Document.CreateElement("advancedParameters");
                    foreach (bq.OrderProperty item in advancedParameters)
                    {
                        XmlElement xmlElement3 = (XmlElement)item.ToXml();
                        // Enabled and Visible are added beside each parameter's own XML so FromXml
                        // can restore them.
                        xmlElement3.SetAttribute("Enabled", item.Enabled.ToString());
                        xmlElement3.SetAttribute("Visible", item.Visible.ToString());
                        xmlElement2.AppendChild(xmlElement3);
                    }
                    xmlElement.AppendChild(xmlElement2);
                }
                return xmlElement;
            }
            catch (Exception e)
            {
                Utils.LogException(e, "BasketOrder::ToXml");
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh order and applies each attribute present, skipping absent or unparsable
        /// ones, and returns that order even when xml is null or loading throws partway. Order
        /// matters: the symbol comes before the account, Side before Type so a conditional template
        /// takes the loaded side, and TIF after Type so it can patch the template.
        /// </summary>
        public static BasketOrder FromXml(XmlElement xml)
        {
            // Takes a new Id from the shared counter and the default order type, because the
            // instrument is null.
            BasketOrder basketOrder = new BasketOrder(null, hv.AppContext.Current);
            try
            {
                if (xml == null)
                {
                    return basketOrder;
                }
                if (xml.Attributes["Symbol"] != null)
                {
                    LorbeVik.Cache.Instruments.InstrumentDescription symbol = CachedInstrument.DeserializeInstrument(xml.Attributes["Symbol"].Value);
                    // The previous description is null here, so a resolved instrument is
                    // subscribed at once; the seeded prices are later replaced by the Price and
                    // StopPrice attributes when present.
                    basketOrder.SetSymbol(symbol);
                }
                if (xml.Attributes["Account"] != null)
                {
                    // Runs setTradeAccount, which can correct productKind and pick a default
                    // leverage before the saved values below overwrite them.
                    basketOrder.AccountName = xml.Attributes["Account"].Value;
                }
                if (xml.Attributes["Active"] != null && bool.TryParse(xml.Attributes["Active"].Value, out var result))
                {
                    basketOrder.IsActive = result;
                }
                if (xml.Attributes["Price"] != null)
                {
                    basketOrder.Price = Utils.ParseDouble(xml.Attributes["Price"].Value);
                }
                if (xml.Attributes["Operation"] != null && int.TryParse(xml.Attributes["Operation"].Value, out var result2))
                {
                    basketOrder.Side = result2;
                }
                if (xml.Attributes["Type"] != null && int.TryParse(xml.Attributes["Type"].Value, out var result3))
                {
                    // Assigning the type runs conversion, which builds a conditional template from
                    // the Side and TimeInForce current at this moment.
                    basketOrder.OrderType = result3;
                }
                if (xml.Attributes["Quantity"] != null)
                {
                    basketOrder.Quantity = Utils.ParseDouble(xml.Attributes["Quantity"].Value);
                }
                if (xml.Attributes["TIF"] != null && int.TryParse(xml.Attributes["TIF"].Value, out var result4))
                {
                    basketOrder.TimeInForce = result4;
                    // The template was built from the time in force in force before this attribute
                    // was read, so its FirstIndex is patched here.
                    if (basketOrder.OrderTemplateProperty != null)
                    {
                        basketOrder.OrderTemplateProperty.FirstIndex = result4;
                    }
                }
                if (xml.Attributes["Percent"] != null)
                {
                    basketOrder.Percent = Utils.ParseDouble(xml.Attributes["Percent"].Value);
                }
                if (xml.Attributes["StopPrice"] != null)
                {
                    double num = Utils.ParseDouble(xml.Attributes["StopPrice"].Value);
                    // A NaN stop price from parsing is stored as 0, which newQuote then fills from
                    // the market.
                    basketOrder.StopPrice = ((!double.IsNaN(num)) ? num : 0.0);
                }
                if (xml.Attributes["LinkType"] != null)
                {
                    basketOrder.LinkType = xml.Attributes["LinkType"].Value;
                }
                if (xml.Attributes["TradingExchange"] != null)
                {
                    basketOrder.TradingExchange = xml.Attributes["TradingExchange"].Value;
                }
                // Offset is parsed with double.TryParse, while most other numbers go through
                // Utils.ParseDouble.
                if (xml.Attributes["Offset"] != null && double.TryParse(xml.Attributes["Offset"].Value, out var result5))
                {
                    basketOrder.Offset = result5;
                }
                if (xml.Attributes["PutCall"] != null && int.TryParse(xml.Attributes["PutCall"].Value, out var result6))
                {
                    basketOrder.PutCall = result6;
                }
                // Missing hour, minute or second default to 0. A failed int.TryParse sets its
                // value to 0, so an unreadable year, month or day makes the DateTime constructor
                // throw, and the catch returns the order loaded so far.
                if (xml.Attributes["ExpiryDate.Year"] != null && xml.Attributes["ExpiryDate.Month"] != null && xml.Attributes["ExpiryDate.Day"] != null)
                {
                    int year = 1;
                    int month = 1;
                    int day = 1;
                    int hour = 0;
                    int minute = 0;
                    int second = 0;
                    int.TryParse(xml.Attributes["ExpiryDate.Year"].Value, out year);
                    int.TryParse(xml.Attributes["ExpiryDate.Month"].Value, out month);
                    int.TryParse(xml.Attributes["ExpiryDate.Day"].Value, out day);
                    if (xml.Attributes["ExpiryDate.Hour"] != null)
                    {
                        int.TryParse(xml.Attributes["ExpiryDate.Hour"].Value, out hour);
                    }
                    if (xml.Attributes["ExpiryDate.Minute"] != null)
                    {
                        int.TryParse(xml.Attributes["ExpiryDate.Minute"].Value, out minute);
                    }
                    if (xml.Attributes["ExpiryDate.Second"] != null)
                    {
                        int.TryParse(xml.Attributes["ExpiryDate.Second"].Value, out second);
                    }
                    basketOrder.ExpiryDate = new DateTime(year, month, day, hour, minute, second);
                }
                if (xml.Attributes["StrikePrice"] != null)
                {
                    double num2 = Utils.ParseDouble(xml.Attributes["StrikePrice"].Value);
                    if (!double.IsNaN(num2))
                    {
                        // Stored in the field, but the StrikePrice getter still prefers the
                        // instrument's strike when one was resolved.
                        basketOrder.StrikePrice = (decimal)num2;
                    }
                }
                if (xml.Attributes["IsTrailingStop"] != null && bool.TryParse(xml.Attributes["IsTrailingStop"].Value, out var result7))
                {
                    basketOrder.IsTrailingStop = result7;
                }
                if (xml.Attributes["DisclosedQty"] != null)
                {
                    basketOrder.DisclosedQty = Utils.ParseDouble(xml.Attributes["DisclosedQty"].Value);
                }
                if (xml.Attributes["SlTpHolder.StopLossPriceValue"] != null && xml.Attributes["SlTpHolder.StopLossPriceType"] != null)
                {
                    basketOrder.SlTpHolder.StopLossPriceValue = Utils.ParseDouble(xml.Attributes["SlTpHolder.StopLossPriceValue"].Value);
                    // int.Parse throws on unreadable text, which ends loading through the catch
                    // below.
                    basketOrder.SlTpHolder.StopLossPriceType = (ap.PriceType)int.Parse(xml.Attributes["SlTpHolder.StopLossPriceType"].Value);
                }
                if (xml.Attributes["SlTpHolder.TakeProfitPriceValue"] != null && xml.Attributes["SlTpHolder.TakeProfitPriceType"] != null)
                {
                    basketOrder.SlTpHolder.TakeProfitPriceValue = Utils.ParseDouble(xml.Attributes["SlTpHolder.TakeProfitPriceValue"].Value);
                    basketOrder.SlTpHolder.TakeProfitPriceType = (ap.PriceType)int.Parse(xml.Attributes["SlTpHolder.TakeProfitPriceType"].Value);
                }
                if (xml.Attributes["productType"] != null && Enum.TryParse<com.TalnoNor.Trading.cache.ProductType>(xml.Attributes["productType"].Value, out var result8))
                {
                    // The saved product type overrides the one corrected when the account was set,
                    // and it is not checked again here.
                    basketOrder.productKind = result8;
                }
                if (xml.Attributes["Leverage"] != null)
                {
                    // short.Parse throws on unreadable or out-of-range text, ending the load
                    // through the catch.
                    basketOrder.Leverage = short.Parse(xml.Attributes["Leverage"].Value);
                }
                // An empty attribute, as written for a null CashQty, leaves CashQty null.
                if (xml.Attributes["CashQty"] != null && !string.IsNullOrEmpty(xml.Attributes["CashQty"].Value))
                {
                    basketOrder.CashQty = Utils.ParseDouble(xml.Attributes["CashQty"].Value);
                }
                if (xml.Attributes["CareComment"] != null)
                {
                    basketOrder.CareComment = xml.Attributes["CareComment"].Value;
                }
                if (xml.Attributes["IsAllowOTHTrading"] != null && bool.TryParse(xml.Attributes["IsAllowOTHTrading"].Value, out var result9))
                {
                    basketOrder.AllowOthTrading = result9;
                }
                foreach (XmlNode childNode in xml.ChildNodes)
                {
                    if (childNode.Name == "advancedParameters")
                    {
                        // Starts from a copy of the default parameters of the loaded order type,
                        // then overwrites values matched by name. Saved parameters with unknown
                        // names are dropped, and defaults missing from the XML are kept. If the
                        // order type is not found the call throws and loading stops through the
                        // catch.
                        OrderTypeBase orderTypeCopy = hv.AppContext.Current.Cache.OrderTypes.GetOrderType(basketOrder.OrderType).CreateCopy();
                        basketOrder.advancedParameters = orderTypeCopy.Parameters;
                        foreach (XmlNode childNode2 in childNode.ChildNodes)
                        {
                            bq.OrderProperty loadedParameter = new bq.OrderProperty(childNode2);
                            bq.OrderProperty parameter = bq.OrderProperty.Find(basketOrder.advancedParameters, loadedParameter.Name);
                            if (parameter != null)
                            {
                                parameter.Value = loadedParameter.Value;
                                if (childNode2.Attributes["Enabled"] != null)
                                {
                                    // When the text does not parse, bool.TryParse writes false
                                    // into the field.
                                    bool.TryParse(childNode2.Attributes["Enabled"].Value, out parameter.Enabled);
                                }
                                if (childNode2.Attributes["Visible"] != null)
                                {
                                    bool.TryParse(childNode2.Attributes["Visible"].Value, out parameter.Visible);
                                }
                            }
                        }
                    }
                }
                return basketOrder;
            }
            catch (Exception e)
            {
                Utils.LogException(e, "BasketOrder::FromXml");
                return basketOrder;
            }
        }

        /// <summary>
        /// Falls back to a one-item list holding the default product type when the risk plan
        /// returns null.
        /// </summary>
        public List<ProductType> GetProductTypes()
        {
            List<ProductType> list = RiskPlan.GetAvailableProductTypes(tradeAccount, instrument);
            if (list == null)
            {
                list = new List<ProductType>
                        {
                            Utils.DefaultProductType
                        };
            }
            return list;
        }
        /// <summary>
        /// Lets the risk plan replace productKind with a type allowed for the current account and
        /// instrument; it runs on every instrument or account change.
        /// </summary>
        private void CorrectProductType()
        {
            productKind = RiskPlan.CorrectProductType(tradeAccount, Instrument, productKind);
        }
        /// <summary>
        /// Does nothing until both an instrument and an account are set. For any margin type other
        /// than MARGIN_PRICE_BASED_MULTIPLE_COEF it clears the leverage. For that type it keeps an
        /// existing leverage, or else takes the first allowed value, and leaves null when the list
        /// is empty.
        /// </summary>
        private void UpdateLeverage()
        {
            if (Instrument != null && Account != null)
            {
                if (RiskPlan.GetCalculateMarginType(Account, Instrument, productKind) != MarginTypes.MARGIN_PRICE_BASED_MULTIPLE_COEF)
                {
                    Leverage = null;
                    return;
                }
                short? currentLeverage = Leverage;
                if (!currentLeverage.HasValue)
                {
                    List<short> leverages = RiskPlan.GetLeverages(Account, Instrument, productKind, false);
                    if (leverages.Any())
                    {
                        Leverage = leverages.First();
                    }
                }
            }
        }

        public override string ToString()
        {
            try
            {
                return "<basket>";
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Clears the converted type and template, then, only when conversion is enabled, rewrites
        /// stop orders to ConvertedStopOrderType while remembering StopOrderType, or gives
        /// conditional orders a template built from the current Side and TimeInForce. Other types,
        /// including an already converted stop type, stay as assigned.
        /// </summary>
        private void ApplyOrderTypeConversion()
        {
            ConvertedOrderType = null;
            OrderTemplateProperty = null;
            if (!com.TalnoNor.Trading.util.Utils.IsOrderConversionEnabled)
            {
                return;
            }
            switch (orderType)
            {
                case StopOrderType:
                    // Writes the field, not the property, so the setter and this method do not run
                    // again.
                    orderType = ConvertedStopOrderType;
                    ConvertedOrderType = StopOrderType;
                    break;
                case ConditionalOrderType:
                    OrderTemplateProperty = new OrderTemplate
                    {
                        SecondIndex = Side,
                        ThirdIndex = ConvertedStopOrderType,
                        Tolerance = Utils.DefaultTolerance,
                        FirstIndex = TimeInForce,
                        FourthIndex = ConditionalExitOrderType
                    };
                    break;
                default:
                    return;
            }
        }


        /// <summary>
        /// Removes the quote subscription of the current instrument; with no resolved instrument
        /// there is nothing to remove.
        /// </summary>
        public void Dispose()
        {
            Unsubscribe();
        }
    }
}
