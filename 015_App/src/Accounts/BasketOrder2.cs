using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Execution;
using LorbeVik.Cache.Instruments;
using Pricing;
using HistoryRequests2;
using OrderSide = App.Alerts.OffsetType;

namespace Accounts
{
    /// <summary>
    /// One order of the basket panel (a BasketOrderItem row): instrument and account, side, type,
    /// quantity (in lots; the basket's amount times the order's base quantity), prices, time in
    /// force, SL/TP, the price link, and the state the panel shows (selected, status,
    /// comment, the numbers of the orders it placed). Any change tells the row through the
    /// updated handlers; the order is saved in the panel's layout as XML.
    /// </summary>
    public class BasketOrder2 : IDisposable
    {
        private static int _counter;

        private readonly string _id;
        private readonly Charting.AppContext _context;
        private IInstrument _instrument;
        private IInstrument _defaultInstrument;
        private InstrumentDescription _instrumentDescription;
        private string _accountName;
        private bool _selected = true;
        private int _side = 10000;
        private string _action;
        private int _orderType = 10031;
        private double _quantity = 1d;
        private double _baseQuantity = 1d;
        private double _maxQuantity;
        private double _disclosedQuantity;
        private double _price;
        private double _stopPrice;
        private double _targetPrice;
        private double _initialTargetPrice;
        private int _tif = -1;
        private DateTime _expireTime = DateTime.MinValue;
        private string _priceMode;
        private string _link;
        private double _offset;
        private bool _trailingStop;
        private bool _hidden;
        private int _displaySize;
        private int _timeInterval;
        private DateTime _startTime = DateTime.MinValue;
        private string _status = "New";
        private string _comment = string.Empty;
        private string _userComment = string.Empty;
        private double? _cash;
        private short? _leverage;
        private int _chargeType;
        private decimal _commission;
        private bool? _isOvernight;
        private decimal _underlyingPrice;
        private readonly List<string> _orderNumbers = new List<string>();
        private EventHandler _updated;

        /// <summary>How the price is given: the first mode is a price of its own, the second an offset from the linked quote.</summary>
        public readonly string[] PriceModes = { "Price", "Offset" };

        /// <summary>The quote a linked price follows; the first value is no link.</summary>
        public readonly string[] LinkValues = { "None", "Bid", "Ask", "Last" };

        /// <summary>SL / TP of the order (the same holder under the two names the panel and the row use).</summary>
        public OrderTriggerState StopsSettings { get; set; } = new OrderTriggerState();

        public BasketDiscretion Discretion { get; set; } = new BasketDiscretion();

        public ProductType ProductType { get; set; }

        /// <summary>The parameters of an advanced order type (its legs), under the two names the row and the import use.</summary>
        public ArrayList AdvancedParameters { get; set; }

        /// <summary>The order type shown in the row when it differs from the one sent (null: the sent one).</summary>
        public int? DisplayOrderType { get; set; }

        public double ChartCoefficient { get; set; } = 1d;

        /// <summary>Whether the order's type, TIF and account allow it to be placed (the panel's last check).</summary>
        public bool IsOrderAllowed { get; set; } = true;

        /// <summary>The tag the placed order carries in its comment, by which the panel finds the row of a new position.</summary>
        public string RequestTag { get; set; }

        public BasketOrder2(IInstrument instrument, Charting.AppContext context)
        {
            _id = (++_counter).ToString(CultureInfo.InvariantCulture);
            _context = context;
            _priceMode = PriceModes[0];
            _link = LinkValues[0];
            SetInstrument(instrument);
        }

        public string GetId() => _id;
        public Charting.AppContext GetContext() => _context;

        #region Instrument and account

        public IInstrument GetInstrument() => _instrument ?? _defaultInstrument;

        public void SetInstrument(IInstrument instrument)
        {
            _instrument = instrument;
            _instrumentDescription = instrument?.InstrumentDescription;
            RaiseUpdated();
        }

        /// <summary>The instrument the order falls back to while it has none of its own.</summary>
        public void SetDefaultInstrument(IInstrument instrument)
        {
            _defaultInstrument = instrument;
        }

        public InstrumentDescription GetInstrumentDescription() => _instrumentDescription ?? GetInstrument()?.InstrumentDescription;

        /// <summary>Takes the instrument by its description from the session's instruments (none for null).</summary>
        public void SetInstrumentDescription(InstrumentDescription description)
        {
            _instrumentDescription = description;
            _instrument = description == null ? null : FindInstrument(_context, description);
            RaiseUpdated();
        }

        public string GetAccountName() => _accountName;

        public void SetAccountName(string accountName)
        {
            _accountName = accountName;
            RaiseUpdated();
        }

        /// <summary>The account of the order, looked up by its login in the session's accounts.</summary>
        public Account GetAccount()
        {
            if (string.IsNullOrEmpty(_accountName))
                return null;
            var context = _context ?? Charting.AppContext.Instance;
            return global::Charting.UserSession.Current?.DCache?.AccountCache?.GetByAccountLogin(_accountName);
        }

        public List<ProductType> GetProductTypes()
        {
            var types = new List<ProductType>();
            foreach (ProductType type in Enum.GetValues(typeof(ProductType)))
                types.Add(type);
            return types;
        }

        public bool? GetIsOvernight() => _isOvernight;

        #endregion

        #region Side, type, quantity

        public int GetSide() => _side;

        public void SetSide(int side)
        {
            _side = side;
            _action = Charting.ActiveTradeManager.GetOperationName(side);
            RaiseUpdated();
        }

        /// <summary>The side as text (the name the trade manager gives it); null when the text named no side.</summary>
        public string GetAction() => _action;

        public void SetAction(string action)
        {
            _action = null;
            foreach (var side in new[] { 10000, 10001 })
            {
                var name = Charting.ActiveTradeManager.GetOperationName(side);
                if (string.Equals(name, action?.Trim(), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Charting.Localization2.Translate("general.trading." + name), action?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    _side = side;
                    _action = name;
                }
            }
            RaiseUpdated();
        }

        public int GetOrderType() => _orderType;

        public void SetOrderType(int orderType)
        {
            _orderType = orderType;
            RaiseUpdated();
        }

        public double GetQuantity() => _quantity;

        public void SetQuantity(double quantity)
        {
            _quantity = quantity;
            RaiseUpdated();
        }

        /// <summary>The order's share of the basket: its quantity is the basket's amount times this.</summary>
        public double GetBaseQuantity() => _baseQuantity;

        public void SetBaseQuantity(double baseQuantity)
        {
            _baseQuantity = baseQuantity;
            RaiseUpdated();
        }

        /// <summary>The quantity the basket's amount gives the order; RestoreQuantity brings the quantity back to it.</summary>
        public void SetMaxQuantity(double quantity)
        {
            _maxQuantity = quantity;
        }

        public void RestoreQuantity()
        {
            if (_maxQuantity > 0)
                _quantity = _maxQuantity;
            RaiseUpdated();
        }

        public double GetDisclosedQuantity() => _disclosedQuantity;

        public void SetDisplaySize(int displaySize)
        {
            _displaySize = displaySize;
            _disclosedQuantity = displaySize;
            RaiseUpdated();
        }

        /// <summary>The amount of cash the order is sized by (null: sized by quantity).</summary>
        public double? GetCash() => _cash;

        public void SetFee(double cash)
        {
            _cash = cash;
            RaiseUpdated();
        }

        public short? GetLeverage() => _leverage;

        public void SetLeverage(short leverage)
        {
            _leverage = leverage;
            RaiseUpdated();
        }

        public void SetChargeType(int chargeType)
        {
            _chargeType = chargeType;
        }

        public void SetCommission(decimal commission)
        {
            _commission = commission;
        }

        #endregion

        #region Prices

        public double GetPrice() => _price;

        public void SetPrice(double price)
        {
            _price = price;
            RaiseUpdated();
        }

        public double GetStopPrice() => _stopPrice;

        public void SetStopPrice(double price)
        {
            _stopPrice = price;
            RaiseUpdated();
        }

        public void SetTargetPrice(double price)
        {
            _targetPrice = price;
            RaiseUpdated();
        }

        public void SetInitialTargetPrice(double price)
        {
            _initialTargetPrice = price;
        }

        public string GetPriceMode() => _priceMode;

        public void SetPriceMode(string mode)
        {
            _priceMode = mode;
            RaiseUpdated();
        }

        public string GetLink() => _link;
        public double GetOffset() => _offset;

        public void SetPriceOffset(double offset)
        {
            _offset = offset;
            RaiseUpdated();
        }

        /// <summary>The live bid / ask of the instrument; -1 (shown as N/A) without an instrument or quote.</summary>
        public double GetBid() => QuoteValue(q => q.Bid);
        public double GetAsk() => QuoteValue(q => q.Ask);

        /// <summary>The last traded price of the instrument; -1 without one.</summary>
        public double GetLast()
        {
            var instrument = GetInstrument();
            var trade = instrument?.DataCache?.ReturnQuoteCache()?.GetLastTrade(instrument.InstrumentDescription);
            return trade == null || double.IsNaN(trade.Price) ? -1d : trade.Price;
        }

        /// <summary>The price SL / TP distances are measured from: the order's own price, else the quote it would trade at.</summary>
        public double GetOpenPrice()
        {
            if (_price > 0)
                return _price;
            return _side == 10000 ? GetAsk() : GetBid();
        }

        public double GetStrikePrice() => GetInstrument()?.StrikePrice ?? 0d;
        public int GetOptionType() => GetInstrument()?.PutCall ?? 0;

        /// <summary>The order keeps no quote of the option's underlying: 0, unknown.</summary>
        public decimal GetUnderlyingPrice() => _underlyingPrice;

        #endregion

        #region Time in force

        public int GetTif() => _tif;

        public void SetTif(int tif)
        {
            _tif = tif;
            RaiseUpdated();
        }

        public DateTime GetExpireTime() => _expireTime;

        public void SetExpireTime(DateTime time)
        {
            _expireTime = time;
            RaiseUpdated();
        }

        public void SetTimeInterval(int interval)
        {
            _timeInterval = interval;
        }

        public void SetStartTime(DateTime time)
        {
            _startTime = time;
        }

        #endregion

        #region SL / TP

        public bool IsTrailingStop() => _trailingStop;

        public void SetTrailingStop(bool value)
        {
            _trailingStop = value;
            RaiseUpdated();
        }

        // The SL / TP as a price (0 when it is given as an offset or not set) and as an offset (NaN when it is a price).
        public double GetSlPrice() => StopsSettings.StopTriggerType == OrderSide.Price && !double.IsNaN(StopsSettings.StopPrice) ? StopsSettings.StopPrice : 0d;
        public double GetSlLimitPrice() => StopsSettings.StopTriggerType == OrderSide.Price && !double.IsNaN(StopsSettings.LimitPrice) ? StopsSettings.LimitPrice : 0d;
        public double GetTpPrice() => StopsSettings.LimitTriggerType == OrderSide.Price && !double.IsNaN(StopsSettings.TrailingPrice) ? StopsSettings.TrailingPrice : 0d;
        public double GetSlOffset() => StopsSettings.StopTriggerType == OrderSide.Price ? double.NaN : StopsSettings.StopPrice;
        public double GetSlLimitOffset() => StopsSettings.StopTriggerType == OrderSide.Price ? double.NaN : StopsSettings.LimitPrice;
        public double GetTpOffset() => StopsSettings.LimitTriggerType == OrderSide.Price ? double.NaN : StopsSettings.TrailingPrice;

        /// <summary>The SL as a distance (ticks) from the open price, for a switch to offset mode.</summary>
        public double GetDefaultSlOffset()
        {
            var instrument = GetInstrument();
            if (instrument == null || double.IsNaN(StopsSettings.StopPrice))
                return double.NaN;
            return PriceCalculator.CalculatePriceDistance(instrument, GetOpenPrice(), StopsSettings.StopPrice, StopsSettings.StopTriggerType);
        }

        /// <summary>The SL as a price, for a switch to price mode.</summary>
        public double GetDefaultSlPrice()
        {
            var instrument = GetInstrument();
            if (instrument == null || double.IsNaN(StopsSettings.StopPrice))
                return double.NaN;
            return PriceCalculator.CalculatePositionSlTp(instrument, _side == 10000, true, GetOpenPrice(), StopsSettings.StopPrice, StopsSettings.StopTriggerType);
        }

        /// <summary>The limit price of a stop-limit SL: the default limit offset away from the SL price.</summary>
        public double GetDefaultSlLimit()
        {
            var instrument = GetInstrument();
            if (instrument == null)
                return double.NaN;
            return PriceCalculator.CalculateLimitPrice(instrument, _side == 10000, GetOpenPrice(), GetDefaultSlOffset(), Utils.StopLimitOffset, OrderSide.Offset);
        }

        public double GetDefaultSlLimitOffset() => Utils.StopLimitOffset;

        #endregion

        #region State shown in the row

        public bool IsSelected() => _selected;

        public void SetSelected(bool selected)
        {
            _selected = selected;
            RaiseUpdated();
        }

        public bool IsHidden() => _hidden;

        public void SetHidden(bool hidden)
        {
            _hidden = hidden;
            RaiseUpdated();
        }

        public string GetStatus() => _status;

        public string GetComment() => string.IsNullOrEmpty(_comment) ? _userComment : _comment;

        /// <summary>A message about the order (a server answer, a rejection); it becomes the row's status too.</summary>
        public void SetComment(string comment)
        {
            _comment = comment?.Replace("\n", " ") ?? string.Empty;
            _status = _comment;
            RaiseUpdated();
        }

        /// <summary>The comment the user gives the order, sent with it.</summary>
        public void SetUserComment(string comment)
        {
            _userComment = comment ?? string.Empty;
            RaiseUpdated();
        }

        /// <summary>The numbers of the orders placed for this basket order.</summary>
        public List<string> OrderNumbers() => _orderNumbers;

        /// <summary>Re-takes the instrument by its description (after a reconnect) and tells the row.</summary>
        public void RefreshState()
        {
            var description = GetInstrumentDescription();
            if (description != null)
                _instrument = FindInstrument(_context, description) ?? _instrument;
            RaiseUpdated();
        }

        /// <summary>Recomputes what follows from the others (the SL-limit from the SL) and tells the row.</summary>
        public void Recalculate()
        {
            if (StopsSettings.StopTriggerType == OrderSide.Price && !double.IsNaN(StopsSettings.StopPrice) && double.IsNaN(StopsSettings.LimitPrice) && GetInstrument() != null)
                StopsSettings.LimitPrice = PriceCalculator.CalculateLimitPrice(GetInstrument(), _side == 10000, GetOpenPrice(), StopsSettings.StopPrice, Utils.StopLimitOffset, OrderSide.Offset);
            RaiseUpdated();
        }

        /// <summary>Copies the order's settings (not its id, state or placed orders) into another order.</summary>
        /// <summary>
        /// The same order as another: instrument, account, side, type, quantity, prices, time in force and
        /// trailing switch equal (the basket panel compares the grid with the saved list this way).
        /// </summary>
        public bool IsSameAs(BasketOrder2 other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            var description = GetInstrumentDescription();
            var otherDescription = other.GetInstrumentDescription();
            bool sameInstrument = description == null ? otherDescription == null
                : otherDescription != null && description.Serialize() == otherDescription.Serialize();
            return sameInstrument
                && string.Equals(_accountName ?? string.Empty, other._accountName ?? string.Empty)
                && _side == other._side
                && _orderType == other._orderType
                && _quantity.Equals(other._quantity)
                && _price.Equals(other._price)
                && _stopPrice.Equals(other._stopPrice)
                && _tif == other._tif
                && _trailingStop == other._trailingStop;
        }

        public void CopyTo(BasketOrder2 other)
        {
            if (other == null)
                return;
            other._instrument = _instrument;
            other._defaultInstrument = _defaultInstrument;
            other._instrumentDescription = _instrumentDescription;
            other._accountName = _accountName;
            other._selected = _selected;
            other._side = _side;
            other._action = _action;
            other._orderType = _orderType;
            other._quantity = _quantity;
            other._baseQuantity = _baseQuantity;
            other._maxQuantity = _maxQuantity;
            other._disclosedQuantity = _disclosedQuantity;
            other._price = _price;
            other._stopPrice = _stopPrice;
            other._tif = _tif;
            other._expireTime = _expireTime;
            other._priceMode = _priceMode;
            other._link = _link;
            other._offset = _offset;
            other._trailingStop = _trailingStop;
            other._hidden = _hidden;
            other._cash = _cash;
            other._leverage = _leverage;
            other._userComment = _userComment;
            other.ProductType = ProductType;
            other.AdvancedParameters = AdvancedParameters;
            other.ChartCoefficient = ChartCoefficient;
            other.StopsSettings = (OrderTriggerState)StopsSettings.Clone();
            other.RaiseUpdated();
        }

        public void AddUpdatedHandler(EventHandler handler)
        {
            _updated += handler;
        }

        public void RemoveUpdatedHandler(EventHandler handler)
        {
            _updated -= handler;
        }

        private void RaiseUpdated()
        {
            _updated?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            _updated = null;
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", Charting.ActiveTradeManager.GetOperationName(_side), _quantity, GetInstrument()?.DisplayName ?? string.Empty);
        }

        #endregion

        #region XML

        /// <summary>The order as an element of the panel's saved layout.</summary>
        public XmlElement ToXml()
        {
            var element = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("BasketOrder");
            var description = GetInstrumentDescription();
            if (description != null)
                element.SetAttribute("Instrument", description.Serialize());
            element.SetAttribute("Account", _accountName ?? string.Empty);
            element.SetAttribute("Active", _selected.ToString());
            element.SetAttribute("Side", _side.ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("OrderType", _orderType.ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("Quantity", _quantity.ToString("R", CultureInfo.InvariantCulture));
            element.SetAttribute("BaseQuantity", _baseQuantity.ToString("R", CultureInfo.InvariantCulture));
            element.SetAttribute("DisclosedQuantity", _disclosedQuantity.ToString("R", CultureInfo.InvariantCulture));
            element.SetAttribute("Price", _price.ToString("R", CultureInfo.InvariantCulture));
            element.SetAttribute("StopPrice", _stopPrice.ToString("R", CultureInfo.InvariantCulture));
            element.SetAttribute("Tif", _tif.ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("ExpireTime", _expireTime.Ticks.ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("PriceMode", _priceMode ?? string.Empty);
            element.SetAttribute("Link", _link ?? string.Empty);
            element.SetAttribute("Offset", _offset.ToString("R", CultureInfo.InvariantCulture));
            element.SetAttribute("TrailingStop", _trailingStop.ToString());
            element.SetAttribute("ProductType", ((int)ProductType).ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("Comment", _userComment ?? string.Empty);
            if (_cash.HasValue)
                element.SetAttribute("Cash", _cash.Value.ToString("R", CultureInfo.InvariantCulture));
            element.SetAttribute("SlMode", ((int)StopsSettings.StopTriggerType).ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("SlValue", StopsSettings.StopPrice.ToString("R", CultureInfo.InvariantCulture));
            element.SetAttribute("SlLimitValue", StopsSettings.LimitPrice.ToString("R", CultureInfo.InvariantCulture));
            element.SetAttribute("TpMode", ((int)StopsSettings.LimitTriggerType).ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("TpValue", StopsSettings.TrailingPrice.ToString("R", CultureInfo.InvariantCulture));
            return element;
        }

        /// <summary>An order saved by ToXml, on the current session's instruments; null when the element holds none.</summary>
        public static BasketOrder2 FromXml(XmlElement element)
        {
            if (element == null)
                return null;
            var context = Charting.AppContext.Instance;
            IInstrument instrument = null;
            var text = element.GetAttribute("Instrument");
            if (!string.IsNullOrEmpty(text))
                instrument = FindInstrument(context, InstrumentDescription.Deserialize(text));
            var order = new BasketOrder2(instrument, context);
            order._accountName = NullIfEmpty(element.GetAttribute("Account"));
            order._selected = ReadBool(element, "Active", true);
            order._side = (int)ReadDouble(element, "Side", 10000);
            order._action = Charting.ActiveTradeManager.GetOperationName(order._side);
            order._orderType = (int)ReadDouble(element, "OrderType", 10031);
            order._quantity = ReadDouble(element, "Quantity", 1d);
            order._baseQuantity = ReadDouble(element, "BaseQuantity", 1d);
            order._disclosedQuantity = ReadDouble(element, "DisclosedQuantity", 0d);
            order._price = ReadDouble(element, "Price", 0d);
            order._stopPrice = ReadDouble(element, "StopPrice", 0d);
            order._tif = (int)ReadDouble(element, "Tif", -1);
            order._expireTime = new DateTime((long)ReadDouble(element, "ExpireTime", DateTime.MinValue.Ticks));
            order._priceMode = NullIfEmpty(element.GetAttribute("PriceMode")) ?? order.PriceModes[0];
            order._link = NullIfEmpty(element.GetAttribute("Link")) ?? order.LinkValues[0];
            order._offset = ReadDouble(element, "Offset", 0d);
            order._trailingStop = ReadBool(element, "TrailingStop", false);
            order.ProductType = (ProductType)(int)ReadDouble(element, "ProductType", 0);
            order._userComment = element.GetAttribute("Comment");
            if (element.HasAttribute("Cash"))
                order._cash = ReadDouble(element, "Cash", 0d);
            order.StopsSettings.StopTriggerType = (OrderSide)(int)ReadDouble(element, "SlMode", (int)order.StopsSettings.StopTriggerType);
            order.StopsSettings.StopPrice = ReadDouble(element, "SlValue", double.NaN);
            order.StopsSettings.LimitPrice = ReadDouble(element, "SlLimitValue", double.NaN);
            order.StopsSettings.LimitTriggerType = (OrderSide)(int)ReadDouble(element, "TpMode", (int)order.StopsSettings.LimitTriggerType);
            order.StopsSettings.TrailingPrice = ReadDouble(element, "TpValue", double.NaN);
            return order;
        }

        private static IInstrument FindInstrument(Charting.AppContext context, InstrumentDescription description)
        {
            if (description == null)
                return null;
            var instruments = global::Charting.UserSession.Current?.GetInstrumentCache() as App.DataSource.InstrumentCache;
            return instruments?.FindInstrument(description);
        }

        private double QuoteValue(Func<com.TalnoNor.Trading.message.Quote1Message, double> value)
        {
            var quote = GetInstrument()?.GetLastQuote(QuoteValid.Valid);
            if (quote == null)
                return -1d;
            var result = value(quote);
            return double.IsNaN(result) ? -1d : result;
        }

        private static string NullIfEmpty(string text) => string.IsNullOrEmpty(text) ? null : text;

        private static bool ReadBool(XmlElement element, string name, bool defaultValue)
        {
            return bool.TryParse(element.GetAttribute(name), out var value) ? value : defaultValue;
        }

        private static double ReadDouble(XmlElement element, string name, double defaultValue)
        {
            return double.TryParse(element.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        #endregion
    }
}
