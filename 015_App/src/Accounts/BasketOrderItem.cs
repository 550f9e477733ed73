/*
 * Wraps one BasketOrder2 as a row of a quick table grid. getValue maps each column index to a raw
 * value taken from the order, its instrument or its account, and getColumnLabel turns that value
 * into display text while handing the value back through its out parameter. Static tables give
 * each column its comparison type, its header parameters and its place in the column menu, and
 * GetColumnParams adjusts visibility from the user's permissions. The constructor subscribes to
 * the order's update event, and each update is relayed to the registered item listeners through
 * fireUpdate; Dispose detaches the handler and disposes the order. ValidationError runs local
 * checks and then an order-entry validator to produce error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AccountSelection;
using MarketDepth;
using Core2;
using Resources;
using Pricing;
using Instruments2;
using ITableItem2;
using ICSharpCode.NRefactory;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using OrderValidator = App.Localization.OrderEntryValidator;
using OrderEntry;
using CommentedOrder = OrderTypes.CommentedOrder;

namespace Accounts
{
    /// <summary>
    /// A row stays bound to one order for its lifetime, because _basketOrder is readonly and is set
    /// only in the constructor.
    /// </summary>
    public class BasketOrderItem : TableItemBase, ITableItem, IQuickTableRow, IDisposable, App.Grid.IMenuSortable
    {
        #region ------ Static

        /// <summary>
        /// GetDataType reads this table. It has 40 entries (indices 0-39), so the Leverage and Cash
        /// columns, 40 and 41, fall back to DOUBLE there.
        /// </summary>
        private static readonly QuickTableComparingType[] _columnDataTypes;
        /// <summary>
        /// Header parameters for the 42 columns. The array index is the column index that getValue,
        /// getColumnLabel and GetColumnParams switch on, so reordering entries would require
        /// matching changes in those switches.
        /// </summary>
        private static readonly ColumnParams[] _columns;
        /// <summary>
        /// Header keys in the order they appear in the column menu. Keys compare case-sensitively,
        /// so panel.BasketOrder.SL_offset and panel.BasketOrder.SL_Offset are separate entries.
        /// </summary>
        private static readonly List<string> _menuOrder;

        static BasketOrderItem()
        {
            _columnDataTypes = new QuickTableComparingType[]
            {
                QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, //0-4
                QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, //5-9
                QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, //10-14
                QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.INTEGER, QuickTableComparingType.STRING, //15-19
                QuickTableComparingType.STRING, QuickTableComparingType.DATE, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, //20-24
                QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, //25-29
                QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, //30-34
                QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE //35-39
            };
            // The trailing comment on each entry is its column index. The first argument is the
            // header key that GetMenuIndex looks up in _menuOrder.
            _columns = new ColumnParams[]
            {
                new ColumnParams("panel.BasketOrder.active", 70, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //0
                new ColumnParams("panel.BasketOrder.account", 200, ColumnAlignment.LEFT, false, false, false, false, true, 0d, 30, ColumnAlignment2.Empty, true), //1
                new ColumnParams("panel.BasketOrder.instrument", 200, ColumnAlignment.LEFT, false, true, false, false, true, 0d, 30, ColumnAlignment2.Empty, true), //2
                new ColumnParams("panel.BasketOrder.operation", 100, ColumnAlignment.LEFT, false, true, false, false, true, 0d, 30, ColumnAlignment2.Empty, true), //3
                new ColumnParams("panel.BasketOrder.ratio", 100, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //4
                new ColumnParams("panel.BasketOrder.OrderType", 100, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //5
                new ColumnParams("panel.BasketOrder.price", 100, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //6
                new ColumnParams("panel.BasketOrder.bid", 100, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //7
                new ColumnParams("panel.BasketOrder.ask", 100, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //8
                new ColumnParams("panel.BasketOrder.last", 100, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //9
                new ColumnParams("panel.BasketOrder.quantity", 100, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //10                
                new ColumnParams("panel.BasketOrder.tif", 100, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //11
                new ColumnParams("panel.BasketOrder.status", 200, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //12
                new ColumnParams("panel.BasketOrder.SubmitOrder", 150, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //13
                new ColumnParams("panel.BasketOrder.SL_offset", 100, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //14
                new ColumnParams("panel.BasketOrder.TP_offset", 100, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //15
                new ColumnParams("panel.BasketOrder.TrailingStop", 70, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //16
                new ColumnParams("panel.BasketOrder.stopPrice", 100, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //17
                new ColumnParams("panel.BasketOrder.range", 100, ColumnAlignment.RIGHT, false, false, false, true, false, 0d, 30, ColumnAlignment2.Empty, true), //18
                new ColumnParams("panel.BasketOrder.OptionsType", 100, ColumnAlignment.LEFT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //19
                new ColumnParams("panel.BasketOrder.StrikePrice", 100, ColumnAlignment.LEFT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //20
                new ColumnParams("panel.BasketOrder.ExpiryDate", 100, ColumnAlignment.LEFT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //21
                new ColumnParams("panel.BasketOrder.Link", 100, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //22
                new ColumnParams("panel.BasketOrder.Offset", 100, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //23
                new ColumnParams("panel.orders.ExchangeTrading", 100, ColumnAlignment.LEFT, false, false, true, false, false, 0d, 30, ColumnAlignment2.Empty, true), //24
                new ColumnParams("panel.BasketOrder.RemoveOrder", 100, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //25
                new ColumnParams("panel.BasketOrder.SL_absolute", 100, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //26
                new ColumnParams("panel.BasketOrder.TP_absolute", 100, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //27
                new ColumnParams("panel.BasketOrder.route", 70, ColumnAlignment.LEFT, false, false, true, false, false, 0d, int.MaxValue, ColumnAlignment2.Empty, true), //28
                new ColumnParams("panel.BasketOrder.disclosedQty", 100, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //29
                new ColumnParams("panel.BasketOrder.SL_Price", 65, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //30
                new ColumnParams("panel.BasketOrder.TP_Price", 65, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //31
                new ColumnParams("panel.BasketOrder.SL_Offset", 65, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //32
                new ColumnParams("panel.BasketOrder.TP_Offset", 65, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //33
                new ColumnParams("panel.BasketOrder.ProductType", 65, ColumnAlignment.LEFT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //34
                new ColumnParams("panel.BasketOrder.AdvancedParameters", 65, ColumnAlignment.LEFT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, true), //35
                new ColumnParams("panel.BasketOrder.ChartCoef", 65, ColumnAlignment.RIGHT, false, false, false, true, false, 0d, 30, ColumnAlignment2.Empty, true), //36
                new ColumnParams("panel.BasketOrder.SymbolType", 65, ColumnAlignment.LEFT, false, false, true, false, false, 0d, 30, ColumnAlignment2.Empty, true), //37
                new ColumnParams("panel.BasketOrder.SLL_Price", 65, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //38
                new ColumnParams("panel.BasketOrder.SLL_Offset", 65, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Empty, false), //39
                new ColumnParams("panel.BasketOrder.Leverage", 65, ColumnAlignment.CENTER, false, false, true, false, false, 0d, 30, ColumnAlignment2.Empty, false), //40
                new ColumnParams("panel.BasketOrder.Cash", 65, ColumnAlignment.RIGHT, false, false, true, false, false, 0d, 30, ColumnAlignment2.Empty, true), //41
            };
            // Holds 36 of the 42 header keys. The exchange, route, product type, advanced
            // parameters, chart coefficient and leverage columns are not listed, so GetMenuIndex
            // gives them 1000.
            _menuOrder = new List<string>() { "panel.BasketOrder.active", "panel.BasketOrder.RemoveOrder", "panel.BasketOrder.SubmitOrder", "panel.BasketOrder.account", "panel.BasketOrder.instrument", "panel.BasketOrder.SymbolType",  "panel.BasketOrder.operation",
                "panel.BasketOrder.OrderType", "panel.BasketOrder.price", "panel.BasketOrder.quantity", "panel.BasketOrder.Cash", "panel.BasketOrder.disclosedQty", "panel.BasketOrder.stopPrice", "panel.BasketOrder.tif",
                "panel.BasketOrder.ratio", "panel.BasketOrder.Offset", "panel.BasketOrder.SL_offset", "panel.BasketOrder.TP_offset",
                "panel.BasketOrder.TrailingStop", "panel.BasketOrder.OptionsType", "panel.BasketOrder.StrikePrice", "panel.BasketOrder.ExpiryDate", "panel.BasketOrder.last", "panel.BasketOrder.bid", "panel.BasketOrder.ask",
                "panel.BasketOrder.range", "panel.BasketOrder.status", "panel.BasketOrder.Link", "panel.BasketOrder.SL_absolute", 
                "panel.BasketOrder.TP_absolute", "panel.BasketOrder.SL_Price", "panel.BasketOrder.SLL_Price", "panel.BasketOrder.TP_Price",
                "panel.BasketOrder.SL_Offset", "panel.BasketOrder.SLL_Offset", "panel.BasketOrder.TP_Offset" };
        }

        #endregion

        #region ------ Data

        /// <summary>
        /// The order shown by this row; it stays null when the constructor was given null.
        /// </summary>
        private readonly BasketOrder2 _basketOrder;
        private readonly Charting.AppContext _application;
        /// <summary>
        /// Listeners that fireUpdate notifies; addItemListener keeps this list free of duplicates.
        /// </summary>
        private List<IItemListener> _instrumentListeners = new List<IItemListener>();

        /// <summary> Validation error text of the order, empty if the order is valid </summary>
        public string ValidationError
        {
            get
            {
                // The checks run in order and the first failure is returned: missing instrument,
                // missing account, quantity or cash step, cash permission, then the full
                // validator. The instrument and account checks must come first because
                // CheckQuantity dereferences both.
                var basketOrder = _basketOrder;
                if (basketOrder.GetInstrument() == null)
                    return Charting.Localization2.Translate("general.trading.Symbol is unknown.");
                if (_basketOrder.GetAccount() == null)
                    return Charting.Localization2.Translate("general.trading.Account is unknown.");

                var error = CheckQuantity(basketOrder);
                if (error.IsNullOrWhiteSpace() == false)
                    return error;

                // A non-null cash amount means the order is sized in money rather than in lots.
                // This is accepted only for order types that LotLimits.SupportsCash allows and
                // when the risk plan permits cash trading for this account, instrument and product
                // type.
                var quoteValid = basketOrder.GetCash();
                if (quoteValid != null)
                {
                    if (!Trading.Orders.LotLimits.SupportsCash(_basketOrder.GetOrderType()))
                        return Charting.Localization2.Translate("general.trading.cashIsForbiddenForOrderType");

                    if (!com.TalnoNor.Trading.cache.RiskPlan.GetIsCashTradingAllowed(basketOrder.GetAccount(),
                                                                                           basketOrder.GetInstrument(),
                                                                                           basketOrder.ProductType))
                        return Charting.Localization2.Translate("general.trading.cashIsForbidden");
                }

                // The validator is filled from the order's fields and flagged as a new basket
                // order rather than a modification. The text returned by Validate becomes the
                // error.
                var ticket = new OrderValidator();
                ticket.Instrument = basketOrder.GetInstrument();
                ticket.Account = basketOrder.GetAccount();
                ticket.Operation = basketOrder.GetSide();
                ticket.OrderType = basketOrder.GetOrderType();
                ticket.SetIsBasketOrder(true);
                ticket.SetSlTpSettings(basketOrder.StopsSettings);
                ticket.IsModifyOrder = false;
                ticket.ProductType = basketOrder.ProductType;
                // The validator receives the quantity in lots, the unit the order stores it in.
                ticket.Quantity = basketOrder.GetQuantity();
                ticket.Price = basketOrder.GetPrice();
                ticket.StopPrice = basketOrder.GetStopPrice();
                ticket.SetDisclosedQuantity(basketOrder.GetDisclosedQuantity());
                ticket.SetCash(basketOrder.GetCash());
                return ticket.Validate(false, null, null, null); 
            }
        }

        /// <summary>
        /// Picks the step and the value to validate. For example, with cash 150 and an asset
        /// MinChange of 0.01 it calls ValidateQuantity(0.01, 150, true); with no cash, quantity 3
        /// and lot step 1 it calls ValidateQuantity(1, 3, false). The caller must ensure that the
        /// account and instrument are non-null.
        /// </summary>
        private static string CheckQuantity(BasketOrder2 item)
        {
            // Order type 10000 is passed as the flag to GetAssetBalanceCorrect. The asset is
            // fetched even without cash, although only the cash branch uses it.
            var asset = item.GetAccount().GetAssetBalanceCorrect(item.GetInstrument(),
                                                           item.GetOrderType() == 10000).Asset;
            var cash = item.GetCash().HasValue;
            return Trading.Orders.LotLimits.ValidateQuantity(cash ? (decimal)asset.MinChange :
                                                                                   Trading.Orders.LotLimits.GetLotStep(item.GetAccount(), item.GetInstrument(), item.ProductType),
                                                                                   cash ? item.GetCash().Value : item.GetQuantity(), cash);
        }

        public BasketOrder2 Order
        {
            get { return _basketOrder; }
        }

        /// <summary>
        /// Null when the order or its instrument is null; getValue returns this object for the
        /// instrument column.
        /// </summary>
        public InstrumentDescription InstrumentInfo
        {
            get
            {
                return Order?.GetInstrument()?.InstrumentDescription;
            }
        }
        
        /// <summary>
        /// False when the order is null or when GetIsOvernight has no value.
        /// </summary>
        public bool IsOvernightTradingHours => Order?.GetIsOvernight().GetValueOrDefault(false) ?? false;
        #endregion ------ Data



        /// <summary>
        /// The update handler is attached only when an order is given, and Dispose detaches it
        /// again.
        /// </summary>
        public BasketOrderItem(BasketOrder2 basketOrder, Charting.AppContext application, SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            _application = application;
            if (basketOrder != null)
            {
                _basketOrder = basketOrder;
                _basketOrder.AddUpdatedHandler(OnOrderUpdated);

            }
        }

        /// <summary>
        /// Both current-account and current-instrument lookups return null when the row has no
        /// order.
        /// </summary>
        public override com.TalnoNor.Trading.cache.Account GetCurrentAccount()
        {
            return Order?.GetAccount();
        }

        public override Trading.Orders.IInstrument GetCurrentInstrument()
        {
            return Order?.GetInstrument();
        }

        /// <summary>
        /// Returns the TIFs from Charting.ActiveTradeManager.TifCodes accepted by IsTifSupported, in the AllTifs
        /// order. A null order or any exception yields the list built so far, possibly empty, and
        /// the exception is logged.
        /// </summary>
        public static List<int> GetApplicableTifs(BasketOrder2 BasketOrder) 
        {
            List<int> args = new List<int>();
            try
            {
                if (BasketOrder == null)
                    return args;
                for (int i = 0; i < Charting.ActiveTradeManager.TifCodes.Length; i++)
                {
                    var tif = Charting.ActiveTradeManager.TifCodes[i];
                    if (IsTifSupported(BasketOrder, tif))
                        args.Add(tif);
                }
            }
            catch (Exception err)
            {
                Utils.LogException(err);
            }
            return args;
        }

        /// <summary>
        /// The checks run in order. A null order is never supported, and order type 10070 accepts
        /// every TIF even without an instrument. After that, a missing instrument or order type 0
        /// rejects the TIF; otherwise OrderTicket.IsTifAllowed decides for the instrument, TIF and
        /// order type.
        /// </summary>
        public static bool IsTifSupported(BasketOrder2 BasketOrder, int lTif)
        {
            if (BasketOrder == null)
                return false;

            if (BasketOrder.GetOrderType() == 10070)
                return true;

            var instr = BasketOrder.GetInstrument();
            if (instr == null)
                return false;
            
            if (BasketOrder.GetOrderType() == 0)
                return false;

            return OrderTypes.OrderTicket.IsTifAllowed(instr, lTif, BasketOrder.GetOrderType());
           
        }

        #region ------ ITableItem ------

        /// <summary>
        /// Reads the order's id, so it requires a non-null order.
        /// </summary>
        public virtual string ItemId
        {
            get { return _basketOrder.GetId(); }
        }

        public virtual int ColumnCount()
        {
            return _columns.Length;
        }

        public override string ToString()
        {
            return _basketOrder.ToString();
        }
        /// <summary>
        /// Duplicate registrations are ignored, so each listener gets one updateItem call per
        /// fireUpdate.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (!_instrumentListeners.Contains(listener))
                _instrumentListeners.Add(listener);
        }

        /// <summary>
        /// Because addItemListener prevents duplicates, removing the first match removes the
        /// listener entirely. A listener that was never added is ignored.
        /// </summary>
        public virtual void removeItemListener(IItemListener listener)
        {
            if (_instrumentListeners.Contains(listener))
                _instrumentListeners.Remove(listener);
        }

        #endregion ITableItem

        #region ------ IQuickTableRow ------
        /// <summary>
        /// Columns past the end of _columnDataTypes compare as DOUBLE. This includes 40, 41 and any
        /// extra column.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < _columnDataTypes.Length)
                return _columnDataTypes[columnIndex];
            return QuickTableComparingType.DOUBLE;
        }
        

        /// <summary>
        /// Returns the raw cell value that getColumnLabel formats, and its type differs by column.
        /// Columns with no case below, such as 18, return an empty string.
        /// </summary>
        public virtual object getValue(int column)
        {
            // Columns beyond the 42 fixed ones come from ExtraValues. An extra column without an
            // entry falls into the switch and reaches the default empty string.
            if (column >= _columns.Length)
            {
                if (ExtraValues.ContainsKey(column))
                    return ExtraValues[column];
            }
            switch (column)
            {
                case 0:
                    return _basketOrder.IsSelected();
                case 1:
                    return _basketOrder.GetAccountName();
                case 2:
                    {
                        return InstrumentInfo;
                    }
                case 3:
                    return Charting.ActiveTradeManager.GetOperationName(_basketOrder.GetSide());
                case 4:
                    return _basketOrder.GetBaseQuantity();
                case 5:
                    return OrderTypes.OrderTypeMapper.GetOrderTypeName(_basketOrder.DisplayOrderType ?? _basketOrder.GetOrderType(), null);
                case 6:
                    // These three order types report a price of 0, which getColumnLabel shows as a
                    // blank label.
                    if (_basketOrder.GetOrderType() == 10031 || _basketOrder.GetOrderType() == 10034 || _basketOrder.GetOrderType() == 10073)
                        return 0d;
                    else return _basketOrder.GetPrice();
                case 7:
                    // The instrument's last valid quote takes precedence. The order's stored bid,
                    // or ask in column 8, is used only when there is no instrument or no such
                    // quote.
                    if (_basketOrder.GetInstrument() != null)
                    {
                        var quoteMessage = _basketOrder.GetInstrument().GetLastQuote(com.TalnoNor.Trading.cache.QuoteValid.Valid);
                        if (quoteMessage != null)
                            return quoteMessage.Bid;
                    }

                    return _basketOrder.GetBid();
                case 8:
                    if (_basketOrder.GetInstrument() != null)
                    {
                        var quoteMessage = _basketOrder.GetInstrument().GetLastQuote(com.TalnoNor.Trading.cache.QuoteValid.Valid);
                        if (quoteMessage != null)
                            return quoteMessage.Ask;
                    }
                    return _basketOrder.GetAsk();
                case 9:
                    return _basketOrder.GetLast();
                case 10:
                    // When quantity is shown in units rather than lots, the lots are multiplied by
                    // LotSize in decimal and then converted to double. For example, 2.5 lots with
                    // LotSize 100 give 250.
                    if (_basketOrder.GetInstrument() != null)
                        return SessionSettings.IsQuantityInLots ? _basketOrder.GetQuantity() :
                                                                    (double)((decimal)_basketOrder.GetQuantity() * (decimal)_basketOrder.GetInstrument().LotSize);
                    return _basketOrder.GetQuantity();
                case 11:
                    // A TIF of -1 means none and yields an empty cell. TIF 11003 appends the
                    // expiry as a short date, and 11005 appends the expiry in DateTime's default
                    // string form. The TIF name itself is localized under the property. prefix.
                    var tif = _basketOrder.GetTif();
                    if (tif != -1)
                    {
                        string date = string.Empty;
                        if (tif == 11003)
                            date = " " + _basketOrder.GetExpireTime().ToShortDateString();
                        else if (tif == 11005)
                            date = string.Format(" {0}", _basketOrder.GetExpireTime());

                        return Charting.Localization2.Translate("property." + Charting.ActiveTradeManager.GetTifName(_basketOrder.GetTif())) + date;
                    }
                    return string.Empty;
                case 12:
                    return _basketOrder.GetStatus();
                case 13:
                    // The submit and remove button columns (13 and 25) have no value, and the
                    // offset columns 14 and 15 always hold 0.
                    return null;
                case 14:
                case 15:
                    return 0d;
                case 16:
                    return _basketOrder.IsTrailingStop();
                case 17:
                    {
                        // For order type 10034 the order price is shown as the stop value,
                        // multiplied by PointSize when offsets are viewed in points. For example,
                        // price 50 with PointSize 0.01 shows 0.5.
                        if (_basketOrder.GetOrderType() == 10034)
                            return this._basketOrder.GetInstrument() != null ?
                                Utils.OffsetMode == OffsetModeView.Points ?
                                this._basketOrder.GetPrice() * this._basketOrder.GetInstrument().PointSize : this._basketOrder.GetPrice() : _basketOrder.GetPrice();
                        if (this._basketOrder.GetOrderType() == 10076)
                            return this._basketOrder.GetStopPrice();
                        // For other types, the stop price is shown only when the order type's stop
                        // flag is true or unset. Order type 10073 shows the stored stop price, and
                        // the rest use Utils.CalculateStopPrice with 0 as the default.
                        var type = global::Charting.UserSession.Current.OrderTypes.FindOrderType(this._basketOrder.GetOrderType());
                        if (type.GetStopFlag() ?? true)
                        {
                            if (this._basketOrder.GetOrderType() == 10073)
                                return this._basketOrder.GetStopPrice();
                            return Utils.ValueOrDefault(Utils.CalculateStopPrice(this._basketOrder.GetOrderType(), this._basketOrder.GetPrice(), 
                            this._basketOrder.GetStopPrice()), 0d);
                        }
                        return 0d;
                    }

                case 19:
                    // The option type here and the strike in column 20 are filled only for option
                    // instruments.
                    if ( _basketOrder.GetInstrument() != null &&
                         _basketOrder.GetInstrument().InstrType == InstrumentTypeEnum.OPTIONS)
                        return Charting.ActiveTradeManager.GetOptionTypeName(_basketOrder.GetOptionType());
                    return string.Empty;
                case 20:
                    if ( _basketOrder.GetInstrument() != null &&
                         _basketOrder.GetInstrument().InstrType == InstrumentTypeEnum.OPTIONS)
                        return _basketOrder.GetInstrument().formatPrice((double)_basketOrder.GetStrikePrice(), true).ToString();
                    return string.Empty;
                case 21:
                    if (_basketOrder.GetInstrument() != null)
                    {
                        // Expiry is shown only for futures, options and future bills whose real
                        // expiry year is after 2000. It is converted by
                        // SessionSettings.ToLocalTime with the instrument's data cache, and the
                        // cast requires the instrument to be a CachedInstrument.
                        if (_basketOrder.GetInstrument().isFutureOrOption() || _basketOrder.GetInstrument().InstrType == InstrumentTypeEnum.FUTURE_BILL)
                        {
                            if (_basketOrder.GetInstrument().ExpDateReal.Year > 2000)
                                return SessionSettings.ToLocalTime(_basketOrder.GetInstrument().ExpDateReal,
                                                                       ((CachedInstrument)_basketOrder.GetInstrument()).DataCache).ToShortDateString();
                        }
                    }
                    return string.Empty;
                case 22:
                    // The link is blank for these order types.
                    switch (_basketOrder.GetOrderType())
                    {
                        case 10031:
                        case 10033:
                        case 10076:
                        case 10060:
                        case 10034:
                            return string.Empty;
                    }
                    return _basketOrder.GetLink().ToString();
                case 23:
                    // The offset is multiplied by PointSize in points mode when there is an
                    // instrument, and by 1 otherwise. For example, offset 20 with PointSize 0.001
                    // gives 0.02.
                    return _basketOrder.GetOffset() * (Utils.OffsetMode == OffsetModeView.Points && _basketOrder.GetInstrument() != null ? _basketOrder.GetInstrument().PointSize : 1d);
                case 24:
                    return _basketOrder.GetInstrument()?.TradingExchange ?? string.Empty;
                case 25:
                    return null;
                case 26:
                    return string.Empty;
                case 27:
                    return string.Empty;
                case 28:
                    return _basketOrder.GetInstrument()?.RouteName ?? string.Empty;
                case 29:
                    // Converts between lots and units in the same way as the quantity column 10.
                    if (_basketOrder.GetInstrument() != null)
                    {
                        return SessionSettings.IsQuantityInLots ?
                            _basketOrder.GetDisclosedQuantity() :
                            (double)((decimal)_basketOrder.GetDisclosedQuantity() * (decimal)_basketOrder.GetInstrument().LotSize);
                    }
                    return _basketOrder.GetDisclosedQuantity();
                case 30:
                    return _basketOrder.GetSlPrice();
                case 38:
                    return _basketOrder.GetSlLimitPrice();
                case 31:
                    return _basketOrder.GetTpPrice();
                case 32:
                    // When the stop trigger is not a plain price, PriceCalculator expands the
                    // stored offset in the stop-loss mode from StopsSettings, or in the
                    // instrument's default mode when that mode is null. With a price trigger the
                    // offset is returned unchanged.
                    if (_basketOrder.GetInstrument() != null && _basketOrder.StopsSettings.StopTriggerType != App.Alerts.OffsetType.Price)
                    {
                        var modeView = PriceCalculator.GetSlMode(_basketOrder.GetInstrument(),
                                                                                                                    _basketOrder.StopsSettings) ??
                                        PriceCalculator.GetDefaultMode(_basketOrder.GetInstrument());
                        return PriceCalculator.ExpandValue(
                            _basketOrder.GetSlOffset(), _basketOrder.GetInstrument(), modeView);
                    }
                    else
                        return _basketOrder.GetSlOffset();
                // The stop-limit offset follows the stop-loss trigger type and stop-loss mode.
                case 39:
                    if (_basketOrder.GetInstrument() != null && _basketOrder.StopsSettings.StopTriggerType != App.Alerts.OffsetType.Price)
                    {
                        var modeView = PriceCalculator.GetSlMode(_basketOrder.GetInstrument(),
                                                                                                                    _basketOrder.StopsSettings) ??
                                        PriceCalculator.GetDefaultMode(_basketOrder.GetInstrument());
                        return PriceCalculator.ExpandValue(
                            _basketOrder.GetSlLimitOffset(), _basketOrder.GetInstrument(), modeView);
                    }
                    else
                        return _basketOrder.GetSlLimitOffset();
                // The take-profit offset works the same way, using the limit trigger type and the
                // TP mode.
                case 33:
                    if (_basketOrder.GetInstrument() != null && _basketOrder.StopsSettings.LimitTriggerType != App.Alerts.OffsetType.Price)
                    {
                        var modeView = PriceCalculator.GetTpMode(_basketOrder.GetInstrument(),
                                                                                                                    _basketOrder.StopsSettings) ??
                                        PriceCalculator.GetDefaultMode(_basketOrder.GetInstrument());
                        return PriceCalculator.ExpandValue(
                            _basketOrder.GetTpOffset(), _basketOrder.GetInstrument(), modeView);
                    }
                    else
                        return _basketOrder.GetTpOffset();
                case 34:
                    return _basketOrder.ProductType;
                case 35:
                    // Describes the advanced parameters through the order type's BuildDescription,
                    // passing "| " as its string argument. The cell is blank when there are no
                    // parameters or the order type is not found. A CommentedOrder type with a
                    // non-blank comment also gets the localized comment label and the comment text
                    // appended.
                    if (_basketOrder.AdvancedParameters == null)
                        return string.Empty;
                    var type1 = global::Charting.UserSession.Current.OrderTypes.FindOrderType(_basketOrder.GetOrderType());
                    if (type1 == null)
                        return string.Empty;
                    var func_param = new OrderValidationContext()
                    {
                        Request = _basketOrder.GetInstrument(),
                        TradingAccount = _basketOrder.GetAccount(),
                        Legs = _basketOrder.AdvancedParameters
                    };
                    string type_text = type1.BuildDescription(func_param, "| ");
                    if (type1 is CommentedOrder && !this._basketOrder.GetComment().IsNullOrWhiteSpace())
                        type_text += Charting.Localization2.Translate("panel.BasketOrder.Comment") + " = " + _basketOrder.GetComment();
                    return type_text;
                case 36:
                    return _basketOrder.ChartCoefficient;
                case 37:
                    return Utils.GetInstrumentTypeName(_basketOrder.GetInstrument());
                case 40:
                    return _basketOrder.GetLeverage();
                case 41:
                    return _basketOrder.GetCash();
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Returns the display text for a column and sets value to the cell value that goes with
        /// it, normally getValue's result. Columns without a special case below show value's string
        /// form, or an empty string for null.
        /// </summary>
        public virtual string getColumnLabel(int column, out object value)
        {
            // An extra column with a label takes its value from ExtraValues under the same key.
            if (column >= _columns.Length)
            {
                if (ExtraLabels.ContainsKey(column))
                {
                    value = ExtraValues[column];
                    return ExtraLabels[column];
                }
            }

            value = getValue(column);
            switch (column)
            {
                // The label is the instrument's display name, while value stays the
                // InstrumentDescription from getValue.
                case 2:
                    {
                        if (_basketOrder == null || _basketOrder.GetInstrument() == null)
                            return string.Empty;
                        return _basketOrder.GetInstrument().DisplayName;
                    }
                case 25:
                    return string.Empty;
                case 3:
                    // The out value is replaced by the localized operation name so that value and
                    // label agree; getValue itself returns the untranslated name.
                    var operText = Charting.Localization2.Translate("general.trading." + Charting.ActiveTradeManager.GetOperationName(_basketOrder.GetSide()));
                    value = operText;
                    return Charting.Localization2.Translate("general.trading." + Charting.ActiveTradeManager.GetOperationName(_basketOrder.GetSide()));

                case 22:
                    {
                        // A non-empty link name is localized under the property. prefix.
                        if (!(string.IsNullOrEmpty(value.ToString())))
                            return Charting.Localization2.Translate("property." + value.ToString());
                        return "";
                    }
                case 11:
                    {
                        string text = value.ToString();
                        return text;
                    }
                case 6:
                    // Order type 10031 and non-positive prices give a blank label; since && binds
                    // tighter than ||, the type test alone is enough. Order type 10070 is
                    // formatted with formatPricePrecision and other types with formatPrice.
                    if (_basketOrder.GetOrderType() == 10031 || value is double && (double)value <= 0)
                        return "";
                    if (value is double && _basketOrder.GetInstrument() != null)
                    {
                        if (_basketOrder.GetOrderType() == 10070)
                            return _basketOrder.GetInstrument().formatPricePrecision((double)value);
                        return _basketOrder.GetInstrument().formatPrice((double)value, true);
                    }
                    break;
                case 7:
                case 8:
                case 9:
                    // A value of -1 marks a missing price and is shown as the localized N/A text.
                    // Other doubles use the instrument's price format.
                    if (value is double && _basketOrder != null && _basketOrder.GetInstrument() != null && (double)value != -1)
                        return _basketOrder.GetInstrument().formatPrice((double)value, true);
                    if (value is double && (double)value == -1)
                        return Charting.Localization2.Translate("general.N_A");
                    return value.ToString();
                
                case 10:
                    // A cash-sized order shows no quantity label; its amount appears in column 41.
                    if (_basketOrder.GetCash() != null)
                        return string.Empty;
                    if (value is double && _basketOrder != null && _basketOrder.GetInstrument() != null)
                        return Trading.Orders.LotLimits.FormatVolume(_basketOrder.GetInstrument(),
                                                                      (double)value, SessionSettings.IsQuantityInLots, _basketOrder.ProductType);
                    if (value is long)
                        return Utils.QuantityFormat.Format((long)value);
                    break;
                case 13:
                    return string.Empty;
                case 14:
                case 15:
                    return string.Empty;
                case 17:
                    // For order type 10034 in points mode, the value goes through formatPrice.
                    // Outside points mode it is shown as its raw string. Both forms get the "
                    // (Trailing)" suffix.
                    if (_basketOrder.GetOrderType() == 10031 || value is double && (double)value <= 0)
                        return "";
                    if (value is double && _basketOrder.GetInstrument() != null)
                        if (_basketOrder.GetOrderType() != 10034 || Utils.OffsetMode == OffsetModeView.Points)
                            return _basketOrder.GetInstrument().formatPrice((double)value, true) + (_basketOrder.GetOrderType() == 10034 ? " (Trailing)" : "");
                    return value.ToString() + (_basketOrder.GetOrderType() == 10034 ? " (Trailing)" : string.Empty);

                case 23:
                    // The label is blank for these order types and when the link equals the first
                    // entry of LinkValues. Formatting uses the stored offset through formatOffset,
                    // not the point-scaled value that getValue produced.
                    if (_basketOrder.GetOrderType() == 10031 ||
                        _basketOrder.GetOrderType() == 10033 ||
             _basketOrder.GetOrderType() == 10060 ||
             _basketOrder.GetOrderType() == 10076 ||
             _basketOrder.GetOrderType() == 10034 ||
             _basketOrder.GetLink() == _basketOrder.LinkValues[0])
                        return String.Empty;
                    if (_basketOrder.GetInstrument() == null)
                        return _basketOrder.GetOffset().ToString();
                    return _basketOrder.GetInstrument().formatOffset((decimal)_basketOrder.GetOffset(), false, false);

                case 29:
                    // The disclosed quantity is blank when TradeAllowance does not allow the
                    // order's duration for this order type, TIF and instrument.
                    if (_basketOrder != null && _basketOrder.GetInstrument() != null && 
                        (!TradeHistory.TradeAllowance.IsDurationAllowed(_basketOrder.GetOrderType(), 
                            _basketOrder.GetTif(), _basketOrder.GetInstrument())))
                        return String.Empty;
                    if (value is double && _basketOrder != null && _basketOrder.GetInstrument() != null)
                        return Trading.Orders.LotLimits.FormatVolume(_basketOrder.GetInstrument(), (double)value,
                                                                      SessionSettings.IsQuantityInLots, _basketOrder.ProductType);
                    if (value is long)
                        return Utils.QuantityFormat.Format((long)value);
                    break;
                case 30:
                case 31:
                case 38:
                    // The unboxing cast requires getValue to have returned a double for these
                    // columns. A value of 0 is shown as blank.
                    if ((double)value == 0)
                        return string.Empty;
                    if (_basketOrder != null && _basketOrder.GetInstrument() != null)
                        return _basketOrder.GetInstrument().formatPrice((double)value, true);
                    break;
                case 32:
                case 39:
                    // NaN and 0 are shown as blank. Otherwise the value is formatted in the
                    // stop-loss mode, or the default mode, followed by a space and that mode's
                    // suffix. The stop-limit offset (39) uses the same stop-loss mode.
                    var priceVal = (double)value;
                    if (double.IsNaN(priceVal) || priceVal == 0)
                        return string.Empty;
                    if (_basketOrder.GetInstrument() != null)
                    {
                        var ModeView = (PriceCalculator.GetSlMode(_basketOrder.GetInstrument(),
                                                                                                                    _basketOrder.StopsSettings)
                                        ?? PriceCalculator.GetDefaultMode(_basketOrder.GetInstrument()));
                        return PriceCalculator.FormatValue(priceVal, _basketOrder.GetInstrument(), ModeView) + " " +
                            PriceCalculator.GetOffsetModeSuffix(ModeView);
                    }
                    return string.Empty;
                case 33:
                    // The take-profit offset is formatted the same way but with the TP mode.
                    priceVal = (double)value;
                    if (double.IsNaN(priceVal) || priceVal == 0)
                        return string.Empty;
                    if (_basketOrder.GetInstrument() != null)
                    {
                        var ModeView = (PriceCalculator.GetTpMode(_basketOrder.GetInstrument(),
                                                                                                                    _basketOrder.StopsSettings)
                                        ?? PriceCalculator.GetDefaultMode(_basketOrder.GetInstrument()));
                        return PriceCalculator.FormatValue(priceVal, _basketOrder.GetInstrument(), ModeView) + " " +
                            PriceCalculator.GetOffsetModeSuffix(ModeView);
                    }
                    return string.Empty;
                case 34:
                    if (_basketOrder?.GetInstrument() == null)
                        return String.Empty;
                    // The cast requires getValue to have returned the cache ProductType for this
                    // column.
                    return CachedInstrument.FormatProductType(_basketOrder.GetInstrument(), (com.TalnoNor.Trading.cache.ProductType)value);

                case 40:
                    // A missing leverage shows N/A; otherwise the value's string form is used.
                    if (value == null)
                        return Charting.Localization2.Translate("general.N_A");
                    break;

                case 41:
                    // Cash is formatted by the account's asset balance for the instrument, chosen
                    // with the same order type 10000 flag as CheckQuantity. With no account or no
                    // balance, the plain string is used.
                    if (value == null || _basketOrder?.GetInstrument() == null)
                        return string.Empty;
                    return _basketOrder.GetAccount()?.GetAssetBalanceCorrect(_basketOrder.GetInstrument(),
                                                                                       _basketOrder.GetOrderType() == 10000)
                                                             ?.formatPrice((double) value) ?? value?.ToString();
            }
            return value?.ToString() ?? string.Empty;
        }
        #endregion IQuickTableRow

        /// <summary>
        /// Listeners are called in registration order. An exception from a listener is logged and
        /// ends the pass, so the listeners after it get no call that time.
        /// </summary>
        public override void fireUpdate()
        {
            try
            {
                for (int i = 0; i < _instrumentListeners.Count; i++)
                    _instrumentListeners[i].updateItem(this);
            }
            catch (Exception err)
            {
                Utils.LogException(err);
            }
        }

        /// <summary>
        /// Each update event from the order calls fireUpdate.
        /// </summary>
        private void OnOrderUpdated(object sender, EventArgs e)
        {
            fireUpdate();
        }

        /// <summary>
        /// The row owns the order. It first detaches its handler so the order no longer calls back
        /// into the row, then disposes the order; this requires a non-null order.
        /// </summary>
        public void Dispose()
        {
            _basketOrder.RemoveUpdatedHandler(OnOrderUpdated);
            _basketOrder.Dispose();
        }

        #region ------ Column parameters
        ///	<summary>	Gets column settings for choosen column	</summary>
        ///	<param name="i">	Column index	</param>
        /// <returns>	An initialized ColumnParams object	</returns>
        public ColumnParams GetColumnParams(int i)
        {
            // Indexing throws for i outside 0-41. MenuIndex comes from _menuOrder, and IsShown is
            // set only for the cases below; other columns leave it unchanged.
            ColumnParams qi = _columns[i];
            qi.MenuIndex = GetMenuIndex(qi.HeaderKey);
            switch (i)
            {
                case 14:
                case 15:
                case 26:
                case 27:
                    qi.IsShown = true;
                    break;
                case 16:
                    // The trailing-stop, route and SL/TP columns are shown only when the user
                    // session does not forbid the named function.
                    qi.IsShown = !global::Charting.UserSession.Current.IsForbidden("FUNCTION_TRAILING_STOP", null);
                    break;
                case 28:
                    qi.IsShown = !global::Charting.UserSession.Current.IsForbidden("FUNCTION_POSITIONSADMIN", null);
                    break;
                case 30:
                case 31:
                case 32:
                case 33:
                case 38:
                case 39:
                    qi.IsShown = !global::Charting.UserSession.Current.IsForbidden("FUNCTION_SLTP", null);
                    break;
                case 34:
                    qi.IsShown = Utils.ShowProductType;
                    break;

                // The ratio and range columns are always shown, as are columns 14, 15, 26 and 27.
                case 4:
                case 18:
                    qi.IsShown = true;
                    break;
            }
            return qi;
        }
        ///	<summary>	True if MenuOrder need to be used	</summary>
        public bool NeedSortMenu
        {
            get { return true; }
        }

        ///	<summary>	Gets index of the header in MenuOrder</summary>
        public int GetMenuIndex(string headerKey)
        {
            // Returns the key's position in _menuOrder, for example 0 for panel.BasketOrder.active
            // and 2 for panel.BasketOrder.SubmitOrder. Unlisted keys get 1000, which is above
            // every position in the 36-entry list.
            if (_menuOrder.Contains(headerKey))
                return _menuOrder.IndexOf(headerKey);
            return 1000;
        }



        #endregion
    }
}
