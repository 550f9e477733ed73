/*
 * Holds one trade fill, filled either from a TradeMessage through ApplyTradeMessage or from
 * explicit values in the long constructor. Both paths resolve Account from the data cache, and the
 * message path also resolves Instrument by tradable and route. Once Instrument is set, the
 * expiration, strike, put/call and description getters prefer its values over the stored fields.
 * Setting those fields then has no visible effect wherever the instrument supplies a value.
 */
using System;


using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Instruments;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using System.Linq;

namespace Trading.Orders
{
    public partial class TradeExecution : com.TalnoNor.Trading.cache.DataCacheBusinessObject
    {
        public string TradeId;
        public string OrderId;
        public string AuxiliaryId;
        public string TradableId;
        public string AccountId;
        public double Amount;
        /// <summary>
        /// NaN marks a price not yet set; both construction paths overwrite it.
        /// </summary>
        public double Price = Double.NaN;
        public decimal Commission;
        public double Rebates;
        public decimal PnL;
        public DateTime Time;
        public string ExtId;
        public int Operation;
        public int RouteId;
        public double ExternalPrice;
        public string Exchange;
        public int OrderType;
        private InstrumentTypeEnum instrumentType = InstrumentTypeEnum.UNKNOWN;
        public InstrumentTypeEnum InstrumentType
        {
            get { return instrumentType; }
            set { instrumentType = value; }
        }

        private short? leverage;
        public short? Leverage
        {
            get { return leverage; }
            set { leverage = value; }
        }

        private string venue;
        public string ExecutionVenue
        {
            // A null or empty venue reads as the localized default text, while the field keeps the
            // raw value.
            get
            { return string.IsNullOrEmpty(venue)
                    ? Charting.Localization2.Translate("panel.NewTrades.ExecutionVenue.Default")
                    : venue; }
            set { venue = value; }
        }

        private int expirationYear;
        public int ExpYear
        {
            get
            {
                // The instrument's year wins only when it exceeds 2000, while month and day below
                // need only be positive. With an instrument present, month and day can therefore
                // come from it while the year still falls back to the stored field.
                if (Instrument != null && !expirationOverridden)
                {
                    if (Instrument.ExpDateReal.Year > 2000) return Instrument.ExpDateReal.Year;
                }

                return expirationYear;
            }
            set
            {
                expirationYear = value;
            }
        }

        private int expirationMonth;

        public int ExpMonth
        {
            get
            {
                if (Instrument != null && !expirationOverridden)
                {
                    if (Instrument.ExpDateReal.Month > 0) return Instrument.ExpDateReal.Month;
                }
                return expirationMonth;

            }
            set { expirationMonth = value; }
        }

        private int expirationDay;
        public int ExpDay
        {
            get
            {
                if (Instrument != null && !expirationOverridden)
                {
                    if (Instrument.ExpDateReal.Day > 0) return Instrument.ExpDateReal.Day;
                }
                return expirationDay;
            }
            set { expirationDay = value; }
        }

        private double strike;
        public double StrikePrice
        {
            get
            {
                // The instrument's strike wins only when positive; zero falls back to the stored
                // value.
                if (Instrument != null && Instrument.StrikePrice > 0) return Instrument.StrikePrice;
                return strike;
            }
            set { strike = value; }
        }

        public decimal OpenCrossPrice;
        public string PositionId;
        public double LastPositionAmount;
        public AccessLevel FillType;

        public int PutCall
        {
            // Unlike the expiration getters, any non-null instrument supplies PutCall, with no
            // value check.
            get { if (Instrument != null) return Instrument.PutCall; return putCallType; }
            set { putCallType = value; }
        }

        public string CounterOrderId;
        private string externalOrder;
        public string ExternalOrderId
        {
            get { return externalOrder; }
            set { externalOrder = value; }
        }
        public double Exposure;
        public Trading.Orders.IInstrument Instrument;
        public com.TalnoNor.Trading.cache.Account Account;

        public bool IsNew;
        private bool expirationOverridden = false;
        private string extraData;
        /// <summary>The instrument name the trades report gives.</summary>
        public string InstrumentName;

        public string Extra
        {
            get { return extraData; }
            set { extraData = value; }
        }

        private string descriptionText;
        public string Description
        {
            get
            {
                // An instrument with a null or empty description falls back to the stored text.
                if (string.IsNullOrEmpty(Instrument?.Description)) return descriptionText;
                return Instrument.Description;
            }
            set { descriptionText = value; }
        }
        private int putCallType;
        private string boughtText = "";
        /// <summary>
        /// Bought and Sold are set only by the long constructor; the message path leaves them empty
        /// and their amounts null.
        /// </summary>
        public string Bought
        {
            get { return boughtText; }
        }
        private System.Nullable<double> boughtValue = null;
        public System.Nullable<double> BoughtAmount
        {
            get { return boughtValue; }
        }
        private string soldText = "";
        public string Sold
        {
            get { return soldText; }
        }
        private System.Nullable<double> soldValue = null;
        public System.Nullable<double> SoldAmount
        {
            get { return soldValue; }
        }
        public App.Alerts.AdvancedParams AdvancedParams;
        public ProductType ProductType = ProductType.General;
        public BoolMode PositionSide = BoolMode.Undefined;

        /// <summary>
        /// Delegates everything to ApplyTradeMessage, which is public and can later refresh the
        /// same instance from a newer message.
        /// </summary>
        public TradeExecution(DataCache2 cache, com.TalnoNor.Trading.message.TradeMessage message) : base(cache) => ApplyTradeMessage(message);

        public TradeExecution(DataCache2 cache, string tradeID, string orderID, string tradableId, string accountID, double amount, double price, decimal comission, decimal pnl, DateTime time, string extID, int operation, int routeID, string exchange, int orderType, string positionID, double lastPositionAmount, string description, double rebates, Trading.Orders.IInstrument instrument, int expYear = 0, int expMonth = 0, int expDay = 0, double strikePrice = 0.0, int putCall = -1, decimal openCrossPrise = 0, string externalOrderId = "", double exposure = -1, string bought = "", string sold = "", ProductType productType = ProductType.General) : base(cache)
        {
            // Only this constructor marks the trade as new; one built from a TradeMessage keeps
            // IsNew false.
            IsNew = true;
            TradeId = tradeID;
            OrderId = orderID;
            TradableId = tradableId;
            AccountId = accountID;
            Amount = amount;
            Price = price;
            Commission = comission;
            Rebates = rebates;
            PnL = pnl;
            Time = time;
            ExtId = extID;
            Operation = operation;
            RouteId = routeID;
            Description = description;
            Exchange = exchange;
            OrderType = orderType;
            PositionId = positionID;
            LastPositionAmount = lastPositionAmount;
            // These setters only store fields; the instrument assigned below overrides them on
            // read where it has values.
            ExpYear = expYear;
            ExpMonth = expMonth;
            ExpDay = expDay;

            StrikePrice = strikePrice;
            PutCall = putCall;
            OpenCrossPrice = openCrossPrise;
            ExternalOrderId = externalOrderId;
            Exposure = exposure;
            ProductType = productType;
            Instrument = instrument;
            
            if (!string.IsNullOrEmpty(bought)) {
                boughtText = bought;
                // The amount is the first space-separated token, so "1.5 BTC" is parsed from "1.5"
                // via Utils.ParseNumber; a parse failure leaves the amount null while the text is
                // still kept.
                try { boughtValue = Utils.ParseNumber(bought.Split(' ')[0]); } catch { }
            }
            if (!string.IsNullOrEmpty(sold))
            {
                soldText = sold;
                try { soldValue = Utils.ParseNumber(sold.Split(' ')[0]); } catch { }
            }

            // accountID must not be null here, since ToString is called on it.
            Account = cache.AccountCache.FindAccountById(AccountId.ToString());
        }

        public void ApplyTradeMessage(com.TalnoNor.Trading.message.TradeMessage message)
        {
            TradeId = message.TradeId;
            OrderId = message.OrderId;
            TradableId = message.TradableId;
            AccountId = message.AccountId;
            Amount = message.Amount;
            Price = message.Price;
            // Commission is divided by the open cross price; a zero price leaves it as sent.
            Commission = message.OpenCrossPrise != 0 ? (decimal)message.Comission / (decimal)message.OpenCrossPrise : (decimal)message.Comission;
            Rebates = message.Rebates;
            PnL = (decimal)message.PnL;
            Time = message.Time;
            ExtId = message.ExtId;
            Operation = message.BuySell;
            ExternalPrice = message.ExternalPrice;
            Exchange = message.Exchange;
            OrderType = message.OrderType;
            RouteId = message.RouteId;
            PositionId = message.PositionID;
            LastPositionAmount = message.LastPositionAmount;
            // The raw message value is cast straight to BoolMode; it feeds the fill type test
            // below.
            PositionSide = (BoolMode)message.PositionSide;
            CounterOrderId = message.CounterOrderID;
            OpenCrossPrice = (decimal)message.OpenCrossPrise;
            ExternalOrderId = message.ExternalOrderId;

            // A zero LastPositionAmount gives AccessLevelValue3. Otherwise Operation 10000 with
            // PositionSide False, or 10001 with True, compares amounts: equal gives Value2, a
            // larger Amount Value4, a smaller one Value0. Every other pairing gives Value1.
            // Example: LastPositionAmount 5, Amount 8, Operation 10000, PositionSide False gives
            // Value4.
            if (LastPositionAmount == 0) FillType = AccessLevel.AccessLevelValue3;
            else
            if ((Operation == 10000 && PositionSide == BoolMode.False) || (Operation == 10001 && PositionSide == BoolMode.True)) {

                if (LastPositionAmount == Amount) FillType = AccessLevel.AccessLevelValue2;
                else if (Amount > LastPositionAmount) FillType = AccessLevel.AccessLevelValue4;
                else FillType = AccessLevel.AccessLevelValue0;
            }
            else FillType = AccessLevel.AccessLevelValue1;

            // The route-specific lookup comes first; if it finds nothing, the first instrument for
            // the tradable id is used. With no DataCache both lookups yield null.
            Instrument = DataCache?.Instruments.GetInstrumentByTradableRoute(TradableId, RouteId);
            if (Instrument == null) Instrument = DataCache?.Instruments.GetInstrumentsByTradableId(TradableId).FirstOrDefault();
            // A null AccountId keeps the previous Account rather than clearing it.
            if (AccountId != null)
            {
                Account = DataCache?.AccountCache.FindAccountById(AccountId.ToString());
            }

            AdvancedParams = message.AdvancedTradeParams;
            // Goes through the setter, so an empty venue still reads as the localized default.
            ExecutionVenue = message.ExecutionVenue;
            ProductType = message.ProductType;
            Leverage = message.Leverage;
        }

        private bool disposed;

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing; references are cleared before the
            // base class disposes.
            if (disposed) return;

            Instrument = null;
            Account = null;
            base.Dispose(disposing);
            disposed = true;
        }

    }
}
