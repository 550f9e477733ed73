/*
 * Each instance is one watchlist row bound to one instrument. LoadInstrument finds the instrument
 * in the user's data cache, subscribes the row to its market data and events, and seeds the row
 * with the last known quotes. Each later quote, instrument update or session change reaches
 * fireUpdate, which tells every registered IItemListener. Listeners then read raw, sortable cell
 * values through getValue and display strings through getColumnLabel. A column index is the shared
 * key for the static column tables, the comparison types, the menu order and both switch
 * statements. Unsubscribe detaches the row, and after it no further updates are sent.
 */
using System;
using System.Collections.Generic;

using LorbeVik.Cache.Instruments;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

using Contracts;
using IOrderEntryView;
using HotKeys;
using QuickTables;
using Localization;
using Calendar;
using AccountLookup;
using AccountsUi;

namespace AccountsPanel
{
    public class WatchlistRow : ItemBase, IQuickTableItem,
                                IQuoteListener,
                                IDisposable,
                                IQuickTableModel
    {
        /// <summary>
        /// Shared by all rows. It gives each row built with a description a distinct sequential id:
        /// the first such row gets "0" and the next gets "1".
        /// </summary>
        private static int _itemIdCounter = 0;
        /// <summary>
        /// Set only by the constructor that takes a description. Rows built with the settings-only
        /// constructor keep a null ItemId.
        /// </summary>
        private string _id;
        /// <summary>
        /// Free text returned by the Comment property and shown in column 47.
        /// </summary>
        private string _note;
        /// <summary>
        /// Describes which instrument LoadInstrument searches for. Once an instrument is bound, it
        /// is replaced by that instrument's own description, so it can differ from the one passed
        /// to the constructor.
        /// </summary>
        private InstrumentDescription _instrDescr;
        /// <summary>
        /// Holds the account spread plan's entry for _instrDescr. It is recomputed by
        /// UpdateSpreadPlan and is null when there is no formatter, account or plan.
        /// </summary>
        private object _spreadQty;
        private Instrument2 _instrument;
        /// <summary>
        /// These three fields are copied from the instrument's contract month by
        /// UpdateContractMonth. Column 19 falls back on them to build an expiry date when no
        /// instrument is bound, and all three stay 0 until a non-swap instrument has been loaded.
        /// </summary>
        private int m_contractMonthMonth;
        private int m_contractMonthDay;
        private int m_contractMonthYear;
        /// <summary>
        /// Listeners notified by fireUpdate. addItemListener keeps the list free of duplicates.
        /// </summary>
        private List<IItemListener> m_listeners;
        /// <summary>
        /// The last type 1 quote, set by newQuote or read from the instrument in LoadInstrument.
        /// </summary>
        private Quote1Message m_lq;
        /// <summary>
        /// The last type 4 quote that newQuote received.
        /// </summary>
        private Quote3Message m_advMess;
        /// <summary>
        /// Gates the Date and Time labels (columns 5 and 6). fireUpdate and type 1 quotes set it to
        /// true, and LoadInstrument clears it when no real last quote was found.
        /// </summary>
        private bool m_valid;
        /// <summary>
        /// Taken from the instrument's additional fields in LoadInstrument and cleared when no
        /// instrument is found.
        /// </summary>
        private string _callStatus_Telephone_Number;

        public string Comment
        {
            get { return _note; }
            set { _note = value; }
        }

        public InstrumentDescription Description => _instrDescr;

        public Instrument2 Instrument
        {
            get => _instrument;
            // The old instrument's Update handler is removed before the swap, so an instrument
            // that was replaced no longer refreshes this row. Assigning null detaches the row
            // without attaching anything.
            protected set
            {
                if (_instrument != null)
                    _instrument.Update -= OnInstrumentUpdate;
                _instrument = value;
                if (_instrument != null)
                    _instrument.Update += OnInstrumentUpdate;
            }
        }

        /// <summary>
        /// Forwards any Update event of the bound instrument to the row's listeners.
        /// </summary>
        void OnInstrumentUpdate(object sender, EventArgs e)
        {
            fireUpdate();
        }

        /// <summary>
        /// Registered as the legs-changed handler of portfolio instruments. It re-reads the
        /// description, recomputes the spread plan entry and notifies listeners. It does nothing
        /// while no instrument is bound.
        /// </summary>
        protected void RefreshInstrumentState()
        {
            if (_instrument != null)
            {
                _instrDescr = _instrument?.InstrumentDescription;
                UpdateSpreadPlan();
                fireUpdate();
            }
        }

        public override Instrument2 GetCurrentInstrument()
        {
            return Instrument;
        }

        public WatchlistRow(SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            // The settings-only constructor leaves the id, description and instrument unset. A
            // later assignment or LoadInstrument call has to fill them.
            m_listeners = new List<IItemListener>(10);
        }

        public WatchlistRow(InstrumentDescription instDescr, SessionSettings sessionSettings) : this(sessionSettings)
        {
            // The post-increment uses the counter's current value as the id, then advances it for
            // the next row.
            _id = (_itemIdCounter++).ToString();
            _instrDescr = instDescr;
            // The spread plan entry is resolved at construction from the given description, before
            // any instrument is found.
            UpdateSpreadPlan();
        }

        /// <summary>
        /// Comparison type for each column index, read by GetDataType when the table sorts. Entry n
        /// must describe the same column as entry n of sColumnNames, so inserting a column means
        /// inserting into both tables at the same position.
        /// </summary>
        readonly static QuickTableComparingType[] m_dataType = {
            QuickTableComparingType.NONE,     //Instrument
            QuickTableComparingType.NONE,     //Company
            QuickTableComparingType.NONE,     //Market
            QuickTableComparingType.DOUBLE,   //Last
            QuickTableComparingType.DOUBLE,   //Last Size
            QuickTableComparingType.DATE,     //Date
            QuickTableComparingType.DATE,     //Time
            QuickTableComparingType.DOUBLE,   //Main Volume
            QuickTableComparingType.DOUBLE,   //Bid
            QuickTableComparingType.DOUBLE,   //Bid Size
            QuickTableComparingType.DOUBLE,   //Ask
            QuickTableComparingType.DOUBLE,   //Ask Size
            QuickTableComparingType.DOUBLE,   //Change
            QuickTableComparingType.DOUBLE,   //Change %
            QuickTableComparingType.DOUBLE,   //Open
            QuickTableComparingType.DOUBLE,   //High
            QuickTableComparingType.DOUBLE,   //Low
            QuickTableComparingType.DOUBLE,   //PrevClose
            QuickTableComparingType.INTEGER,  //Contract Size
            QuickTableComparingType.DATE,     //Exp. Date
            QuickTableComparingType.DOUBLE,   //Spread
            QuickTableComparingType.DOUBLE,   //Spread Pr.
            QuickTableComparingType.NONE,     //Descr.
            QuickTableComparingType.NONE,     //Type
            QuickTableComparingType.DOUBLE,   //Market Capitalization
            QuickTableComparingType.DOUBLE,   //NOQuotes
            QuickTableComparingType.DOUBLE,   //IndP
            QuickTableComparingType.NONE,     //Current session
            QuickTableComparingType.NONE,     //Trading status
            QuickTableComparingType.DOUBLE,   //Open pre market
            QuickTableComparingType.DOUBLE,   //Close post market
            QuickTableComparingType.LONG,     //Ticks
            QuickTableComparingType.LONG,     //Ticks pre market
            QuickTableComparingType.LONG,     //Ticks post market
            QuickTableComparingType.DOUBLE,   //Volume pre market
            QuickTableComparingType.DOUBLE,   //Volume post market
            QuickTableComparingType.DOUBLE,   //Pre market change %
            QuickTableComparingType.DOUBLE,   //Pre market change
            QuickTableComparingType.DOUBLE,   //Change from open %
            QuickTableComparingType.DOUBLE,   //Change from open
            QuickTableComparingType.LONG,     //OI
            QuickTableComparingType.DOUBLE,   //settlement Price
            QuickTableComparingType.DOUBLE,   //Prev settlement Price
            QuickTableComparingType.DOUBLE,   //Close
            QuickTableComparingType.NONE,     //ExchangeMarketData
            QuickTableComparingType.DOUBLE,   //Volume
            QuickTableComparingType.DOUBLE,   //Match Volume
            QuickTableComparingType.NONE,     //Comment
            QuickTableComparingType.DOUBLE,   //High13
            QuickTableComparingType.DOUBLE,   //Low13
            QuickTableComparingType.DOUBLE,   //High26
            QuickTableComparingType.DOUBLE,   //Low26
            QuickTableComparingType.DOUBLE,   //High52
            QuickTableComparingType.DOUBLE,   //Low52
            QuickTableComparingType.DOUBLE,   //Reference price
            QuickTableComparingType.DOUBLE,   //Traded value
            QuickTableComparingType.DOUBLE,   //Off Exchange volume
            QuickTableComparingType.DOUBLE,   //Off Exchange value
            QuickTableComparingType.NONE,     //normal market size
            QuickTableComparingType.DOUBLE,   //limit high
            QuickTableComparingType.DOUBLE,   //limit low
            QuickTableComparingType.DATE,     //cb auction start
            QuickTableComparingType.NONE,     //auction end time
            QuickTableComparingType.DOUBLE,   //average price
            QuickTableComparingType.DOUBLE,   //total buy quantity
            QuickTableComparingType.LONG,     //high open interest
            QuickTableComparingType.LONG,     //low open interest
            QuickTableComparingType.DOUBLE,   //initiator price
            QuickTableComparingType.LONG,     //initiator size
            QuickTableComparingType.INTEGER,  //initiator type
            QuickTableComparingType.DATE,     //last traded time
            QuickTableComparingType.DOUBLE,   //total sell quantity
            QuickTableComparingType.DOUBLE,   //calculated traded value
            QuickTableComparingType.INTEGER,  //auction number
            QuickTableComparingType.INTEGER,  //auction status
            QuickTableComparingType.INTEGER,  //code
            QuickTableComparingType.NONE,     //daily price range
            QuickTableComparingType.NONE,     //instrument type
            QuickTableComparingType.NONE,     //market type
            QuickTableComparingType.NONE,     //symbol
            QuickTableComparingType.NONE,     //series
            QuickTableComparingType.DOUBLE,   //remaining quantity
            QuickTableComparingType.NONE,     //remaining quantity side
            QuickTableComparingType.NONE,     //order
            QuickTableComparingType.NONE,     //market order
            QuickTableComparingType.NONE,     //advanced chart
            QuickTableComparingType.NONE,     //exchange trading
            QuickTableComparingType.NONE};

        //name of the columns.
        readonly static ColumnParams[] sColumnNames = {
            new ColumnParams("panel.watchlist.Instrument",             100, ColumnAlignment.Left,   true,  true,  false, false, false,  0d, 30, ColumnFormat.Symbol,  true),
            new ColumnParams("panel.watchlist.Company",                110, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Market",                  40, ColumnAlignment.Left,   false, false, true,  false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Last",                    60, ColumnAlignment.Right,  false, true,  false, false, true,  -1d, 30, ColumnFormat.Numeric, true),
            new ColumnParams("panel.watchlist.LastSize",                60, ColumnAlignment.Right,  false, false, false, false, false, -1d, 30, ColumnFormat.Numeric, true),
            new ColumnParams("panel.watchlist.Date",                    60, ColumnAlignment.Center, false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Time",                    60, ColumnAlignment.Center, false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Main Volume",             60, ColumnAlignment.Right,  true,  true,  false, false, true,   0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Bid",                     60, ColumnAlignment.Right,  false, false, false, false, false, -1d, 30, ColumnFormat.Numeric, true),
            new ColumnParams("panel.watchlist.BidSize",                 70, ColumnAlignment.Right,  true,  false, false, false, false, -1d, 30, ColumnFormat.Numeric, true),
            new ColumnParams("panel.watchlist.Ask",                     70, ColumnAlignment.Right,  false, false, false, false, false, -1d, 30, ColumnFormat.Numeric, true),
            new ColumnParams("panel.watchlist.AskSize",                 70, ColumnAlignment.Right,  true,  false, false, false, false, -1d, 30, ColumnFormat.Numeric, true),
            new ColumnParams("panel.watchlist.Change",                  70, ColumnAlignment.Right,  false, false, false, false, false, -1d, 30, ColumnFormat.Signed,  true),
            new ColumnParams("panel.watchlist.ChangePr",                70, ColumnAlignment.Right,  false, true,  false, false, false, -1d, 30, ColumnFormat.Signed,  true),
            new ColumnParams("panel.watchlist.Open",                    70, ColumnAlignment.Right,  false, false, false, false, false, -1d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.High",                    70, ColumnAlignment.Right,  false, false, false, false, false, -1d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Low",                     70, ColumnAlignment.Right,  false, false, false, false, false, -1d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.PrevClose",               70, ColumnAlignment.Right,  false, false, false, false, false, -1d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.ContractSize",            70, ColumnAlignment.Left,   false, false, true,  false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.ExpDate",                 70, ColumnAlignment.Center, false, false, true,  false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Spread",                  70, ColumnAlignment.Right,  false, false, false, false, false, -1d, 30, ColumnFormat.Signed,  true),
            new ColumnParams("panel.watchlist.SpreadPr",                70, ColumnAlignment.Right,  false, false, false, false, false, -1d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Descr",                  100, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Type",                    70, ColumnAlignment.Left,   false, false, true,  false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.MarketCap",               70, ColumnAlignment.Right,  false, false, false, true,  false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.noQuotes",                70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.IndicativeAuctionPrice",  70, ColumnAlignment.Right,  false, false, false, false, true,  -1d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.CurrentSession",          70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.TradingStatus",           70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.OpenPreMarket",           70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.ClosePostMarket",         70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Ticks",                   70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.TicksPreMarket",          70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.TicksPostMarket",         70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.VolumePreMarket",         70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.VolumePostMarket",        70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.PreMarketChange%",        70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.PreMarketChange",         70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.ChangeFromOpen%",         70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.ChangeFromOpen",          70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.OpenInterest",            70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.SettlementPrice",         70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.PrevSettlementPrice",     70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Close",                   70, ColumnAlignment.Right,  false, false, false, true,  false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.ExchangeMarketData",      70, ColumnAlignment.Left,   false, true,  false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Volume",                  60, ColumnAlignment.Right,  true,  true,  false, false, false, -1d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Match Volume",            60, ColumnAlignment.Right,  true,  false, false, false, false, -1d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Comment",                 60, ColumnAlignment.Left,   true,  false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.High13",                  70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Low13",                   70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.High26",                  70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Low26",                   70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.High52",                  70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Low52",                   70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.ReferencePrice",          70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true), //reference price
            new ColumnParams("panel.watchlist.TradedValue",             70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true), //traded value
            new ColumnParams("panel.watchlist.OffExchangeVolume",       70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true), //off exchange volume
            new ColumnParams("panel.watchlist.OffExchangeValue",        70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true), //off exchange value
            new ColumnParams("panel.watchlist.NormalMarketSize",        70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true), //normal market size
            new ColumnParams("panel.watchlist.Limit.High",              70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true), //daily high price limit
            new ColumnParams("panel.watchlist.Limit.Low",               70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true), //daily low price limit
            new ColumnParams("panel.watchlist.CBAuctionStart",          70, ColumnAlignment.Center, false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.AuctionEndTime",          70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.AveragePrice",            70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.TotalBuyQuantity",        70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.HighOpenInterest",        70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.LowOpenInterest",         70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.InitiatorPrice",          70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.InitiatorSize",           70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.InitiatorType",           70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.LastTradedTime",          70, ColumnAlignment.Center, false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.TotalSellQuantity",       70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.CalculatedTradedValue",   70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.AuctionNumber",           70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.AuctionStatus",           70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Code",                    70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.DailyPriceRange",         70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.InstrumentType",          70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.MarketType",              70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.ExtSymbol",               70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Series",                  70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.RemainingQuantity",       70, ColumnAlignment.Right,  false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.RemainingQuantitySide",   70, ColumnAlignment.Left,   false, false, false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.Order",                   65, ColumnAlignment.Left,   false, true,  false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.MarketOrder",             65, ColumnAlignment.Left,   false, true,  false, false, false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.ITAdvancedChart",         65, ColumnAlignment.Left,   false, false, false, true,  false,  0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.watchlist.ExchangeTrading",         70, ColumnAlignment.Left,   false, true,  false, false, false,  0d, 30, ColumnFormat.Default, true)
        };

        /// <summary>
        /// Order of column header keys in the column menu. GetColumnParams turns a key's position
        /// in this list into that column's Priority, and keys missing here, such as Code or Series,
        /// sort after all listed ones.
        /// </summary>
        readonly static List<string> menuItems = new List<string> {
            "panel.watchlist.Instrument",
            "panel.watchlist.Descr",
            "panel.watchlist.Type",
            "panel.watchlist.ExchangeMarketData",
            "panel.watchlist.ExchangeTrading",
            "panel.watchlist.ExpDate",
            "panel.watchlist.noQuotes",
            "panel.watchlist.Date",
            "panel.watchlist.Time",
            "panel.watchlist.Last",
            "panel.watchlist.LastSize",
            "panel.watchlist.Bid",
            "panel.watchlist.BidSize",
            "panel.watchlist.Ask",
            "panel.watchlist.AskSize",
            "panel.watchlist.Spread",
            "panel.watchlist.SpreadPr",
            "panel.watchlist.Main Volume",
            "panel.watchlist.Change",
            "panel.watchlist.ChangePr",
            "panel.watchlist.Open",
            "panel.watchlist.High",
            "panel.watchlist.Low",
            "panel.watchlist.PrevClose",
            "panel.watchlist.OpenInterest",
            "panel.watchlist.Ticks",
            "panel.watchlist.Close",
            "panel.watchlist.IndicativeAuctionPrice",
            "panel.watchlist.Match Volume",
            "panel.watchlist.CurrentSession",
            "panel.watchlist.TradingStatus",
            "panel.watchlist.Volume",
            "panel.watchlist.OpenPreMarket",
            "panel.watchlist.ClosePostMarket",
            "panel.watchlist.TicksPreMarket",
            "panel.watchlist.TicksPostMarket",
            "panel.watchlist.VolumePreMarket",
            "panel.watchlist.VolumePostMarket",
            "panel.watchlist.PreMarketChange%",
            "panel.watchlist.PreMarketChange",
            "panel.watchlist.ChangeFromOpen%",
            "panel.watchlist.ChangeFromOpen",
            "panel.watchlist.SettlementPrice",
            "panel.watchlist.PrevSettlementPrice",
            "panel.watchlist.Company",
            "panel.watchlist.Market",
            "panel.watchlist.MarketCap",
            "panel.watchlist.TradedValue",
            "panel.watchlist.OffExchangeVolume",
            "panel.watchlist.OffExchangeValue",
            "panel.watchlist.NormalMarketSize",
            "panel.watchlist.Limit.High",
            "panel.watchlist.Limit.Low",
            "panel.watchlist.CBAuctionStart",
            "panel.watchlist.Comment",
            "panel.watchlist.ReferencePrice",
            "panel.watchlist.RemainingQuantity",
            "panel.watchlist.RemainingQuantitySide",
            "panel.watchlist.Order",
            "panel.watchlist.MarketOrder",
            "panel.watchlist.ITAdvancedChart"
            };

        /// <summary>
        /// Indexes below the number of defined columns read m_dataType. Higher indexes, such as the
        /// extra columns served from extraValues, are compared as doubles.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return columnIndex < sColumnNames.Length ? m_dataType[columnIndex] : QuickTableComparingType.DOUBLE;
        }

        /// <summary>
        /// Null for rows created without an instrument description.
        /// </summary>
        public virtual String ItemId { get { return _id; } }

        public virtual int ColumnCount()
        {
            // Counts only the fixed columns in sColumnNames. Extra columns with higher indexes are
            // not included.
            return sColumnNames.Length;
        }

        #region Listeners methods

        /// <summary>
        /// Adding a listener that is already registered has no effect, so it is never notified
        /// twice for one update.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
            if (!m_listeners.Contains(listener))
                m_listeners.Add(listener);
        }

        /// <summary>
        /// Removing a listener that was never added does nothing.
        /// </summary>
        public void removeItemListener(IItemListener listener)
        {
            if (m_listeners.Contains(listener))
                m_listeners.Remove(listener);
        }

        /// <summary>
        /// Once Unsubscribe has set m_deleted, no listener is notified again. Before notifying, the
        /// row is marked valid so that date and time labels show values again.
        /// </summary>
        public override void fireUpdate()
        {
            if (m_deleted) return;
            m_valid = true;

            IItemListener listener = null;
            try
            {
                // An index loop is used so the list is read in its current order. An exception
                // from any listener ends the loop silently, and listeners after it miss that
                // update.
                for (int i = 0; i < m_listeners.Count; i++)
                {
                    listener = m_listeners[i];
                    // A WinForms control created on another thread gets the update queued to its
                    // own thread through BeginInvoke, so the call returns at once. Every other
                    // listener, and any control already on the right thread, is updated
                    // synchronously.
                    if ((listener is System.Windows.Forms.Control) && ((System.Windows.Forms.Control)listener).InvokeRequired)
                    {
                        ((System.Windows.Forms.Control)listener).BeginInvoke(new UpdateItemDelegate(listener.updateItem), new object[] { this });
                    }
                    else
                    {
                        listener.updateItem(this);
                    }
                }
            }
            catch
            {
            }
        }
        #endregion Listeners methods

        /// <summary>
        /// Returns the raw cell value used for sorting and for the labels. Numeric columns come
        /// back as double, long or int (some nullable), dates as DateTime, and text as string.
        /// Columns without a case here, such as 1, 2, 7, 18, 29 to 39 and 24, return 0.0. Without
        /// an instrument most numeric columns give 0, and text columns give an empty or N/A string.
        /// </summary>
        public virtual object getValue(int column)
        {
            // Extra columns past the fixed set are served from extraValues when a value is stored.
            // An index with no stored value falls through to the switch and yields the default
            // 0.0.
            if (column >= sColumnNames.Length)
            {
                if (extraValues.ContainsKey(column))
                {
                    return extraValues[column];
                }
            }

            switch (column)
            {
                // Prefers the bound instrument's display name, then the name from the description,
                // then an empty string.
                case 0: return Instrument == null ?
                                (_instrDescr == null ? "" : _instrDescr.InstrumentName) : Instrument.DisplayName;
                case 3: return Instrument != null ? Utils.Round(Instrument.Level1.getLastPrice(DateFormatter.Account), 0d) : (double)0;
                case 4: return Instrument != null ? Utils.Round(Instrument.Level1.getLastSize(DateFormatter.GetSession()), 0d) : (double)0;
                // Columns 5 and 6 return the same timestamp, and getColumnLabel shows its date and
                // its time part. A missing message time (DateTime.MinValue) stays MinValue instead
                // of being converted.
                case 5: return Instrument != null && Instrument.Level1.getLastMessageTime != DateTime.MinValue ? DateFormatter.MsFixTimestampToDateTime(Instrument.Level1.getLastMessageTime, Instrument.DataCache) : DateTime.MinValue;
                case 6: return Instrument != null && Instrument.Level1.getLastMessageTime != DateTime.MinValue ? DateFormatter.MsFixTimestampToDateTime(Instrument.Level1.getLastMessageTime, Instrument.DataCache) : DateTime.MinValue;
                case 8: return Instrument != null ? Utils.Round(Instrument.Level1.getBid(DateFormatter.Account), 0d) : (double)0;
                case 9: return Instrument != null ? Utils.Round(Instrument.Level1.getBidSize(DateFormatter.GetSession()), 0d) : (double)0;
                case 10: return Instrument != null ? Utils.Round(Instrument.Level1.getAsk(DateFormatter.Account), 0d) : (double)0;
                case 11: return Instrument != null ? Utils.Round(Instrument.Level1.getAskSize(DateFormatter.GetSession()), 0d) : (double)0;
                // A null change from Level1 becomes 0 through the null-coalescing operator.
                case 12: return Instrument == null ? (double)0 : Instrument.Level1.getChange(DateFormatter.Account) ?? 0;
                case 13: return Instrument != null ? Utils.Round(Instrument.Level1.getChangePercent(DateFormatter.Account, false), 0d) : (double)0;
                case 14: return Instrument != null ? Utils.Round(Instrument.InstrumentDayInfo.getOpen(DateFormatter.Account), 0d) : (double)0;
                case 15: return Instrument != null ? Utils.Round(Instrument.InstrumentDayInfo.getMax(DateFormatter.Account), 0d) : (double)0;
                case 16: return Instrument != null ? Utils.Round(Instrument.InstrumentDayInfo.getMin(DateFormatter.Account), 0d) : (double)0;
                case 17: return Instrument != null ? Utils.Round(Instrument.InstrumentDayInfo.getPrevClose(DateFormatter.Account), 0d) : (double)0;
                // With an instrument, its real expiry date is used only if year, month and day all
                // look set (year above 2000), else MinValue. Without one, the stored contract
                // month is used. For example, year Y, month 3 and day 0 give the first day of
                // month 3 of year Y, and a year or month of 0 gives MinValue.
                case 19:
                    {
                        return (Instrument != null) ? ((Instrument.ExpDateReal.Year > 2000 && Instrument.ExpDateReal.Month > 0 && Instrument.ExpDateReal.Day > 0) ?
                                                        DateFormatter.MsFixTimestampToDateTime(Instrument.ExpDateReal, Instrument.DataCache) : DateTime.MinValue) :
                              ((m_contractMonthYear <= 0 || m_contractMonthMonth <= 0) ?
                               DateTime.MinValue : (m_contractMonthDay <= 0 ?
                                                    new DateTime(m_contractMonthYear, m_contractMonthMonth, 1) :
                                                    new DateTime(m_contractMonthYear, m_contractMonthMonth, m_contractMonthDay)));
                    }
                // Spread and spread percent fall back to -1 rather than 0 when no instrument is
                // bound.
                case 20: return Instrument != null ? Instrument.Level1.getSpread(DateFormatter.Account) : (double)-1;
                case 21: return Instrument != null ? Instrument.Level1.getSpreadPercent(DateFormatter.Account) : (double)-1;
                case 22: return Instrument == null ? "" : Instrument.getCompanyName();
                case 23: return Instrument == null ? "" : Utils.GetTradingExchangeName(Instrument, DateFormatter);
                // Market capitalization is always 0 here, so its label comes from the generic
                // double formatting at the end of getColumnLabel.
                case 24: return (double)0;
                case 25: return Instrument != null ? Instrument.Level1.getLastUpdate : (double)0;
                case 26: return Instrument != null ? Utils.Round(Instrument.Level1.getIndicativeAuctionPrice, 0d) : (double)0;
                // Shows the localized N/A text when no instrument is bound.
                case 27: return Instrument == null ? Localizer.Get("general.N_A") : Instrument.ExchangeSessionName;
                // The instrument is passed even when null, and NumberFormat.ResolveTradingStatus
                // decides what to show then.
                case 28: return NumberFormat.ResolveTradingStatus(Instrument, DateFormatter);
                case 31: return Instrument != null ? Utils.Round(Instrument.InstrumentDayInfo.getTicksOpen(), 0d) : (double)0;
                // Open interest is returned only when the day info exists and the value is
                // positive; every other case yields 0L. The result is always a long, which
                // getColumnLabel case 40 casts back without a type check.
                case 40: return Instrument?.InstrumentDayInfo?.getOpenInterest() > 0L ? Instrument.InstrumentDayInfo.getOpenInterest() : 0L;
                case 41: return Instrument != null ? Utils.Round(Instrument.InstrumentDayInfo.getSettlementPrice(), 0d) : (double)0;
                case 42: return Instrument != null ? Utils.Round(Instrument.InstrumentDayInfo.getPrevSettlementPrice(), 0d) : (double)0;
                case 43: return Instrument != null ? Utils.Round(Instrument.InstrumentDayInfo.getClosePrice(DateFormatter.Account), 0d) : (double)0;
                case 44: return Instrument == null ? String.Empty : Instrument.MarketDataExchange;
                case 45: return Instrument != null ? Utils.Round(Instrument.InstrumentDayInfo.getTotalVolume(), 0d) : (double)0;
                case 46: return Instrument != null ? Utils.Round(Instrument.Level1.getIndicativeAuctionVolume(DateFormatter.GetSession()), 0d) : (double)0;
                // Raw comment text. Line breaks are only removed for the label.
                case 47: return String.IsNullOrEmpty(_note) ? String.Empty : _note;
                // Missing 13, 26 and 52 week highs and lows become 0. Columns 52 and 53 also check
                // HasValue before rounding.
                case 48: return Instrument != null ? (Instrument.InstrumentDayInfo.getHigh13() ?? 0) : (double)0;
                case 49: return Instrument != null ? (Instrument.InstrumentDayInfo.getLow13() ?? 0) : (double)0;
                case 50: return Instrument != null ? (Instrument.InstrumentDayInfo.getHigh26() ?? 0) : (double)0;
                case 51: return Instrument != null ? (Instrument.InstrumentDayInfo.getLow26() ?? 0) : (double)0;
                case 52: return Instrument != null && Instrument.InstrumentDayInfo.getHigh52().HasValue ? Utils.Round(Instrument.InstrumentDayInfo.getHigh52(), 0d) : (double)0;
                case 53: return Instrument != null && Instrument.InstrumentDayInfo.getLow52().HasValue ? Utils.Round(Instrument.InstrumentDayInfo.getLow52(), 0d) : (double)0;
                case 54: return Instrument != null ? Utils.Round(Instrument.InstrumentDayInfo.getReferencePrice(), 0d) : (double)0;
                case 55: return Instrument != null ? Utils.Round(Instrument.Level1.getTradedValue, 0d) : (double)0;
                case 56: return Instrument != null ? Utils.Round(Instrument.Level1.getOffExchangeVolume(DateFormatter.GetSession()), 0d) : (double)0;
                case 57: return Instrument != null ? Utils.Round(Instrument.Level1.getOffExchangeValue, 0d) : (double)0;
                case 58: return Instrument == null ? String.Empty : Instrument.Level1.getNormalMarketSize;
                case 59: return Instrument != null ? Utils.Round(Instrument.Limits.getHighLimit(), 0d) : (double)0;
                case 60: return Instrument != null ? Utils.Round(Instrument.Limits.getLowLimit(), 0d) : (double)0;
                case 61: return Instrument != null ? Instrument.Level1.CbAuctionStart : DateTime.MinValue;
                case 62: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.AuctionEndTime;
                case 63: return Instrument != null ? Utils.Round(Instrument.Level1.AveragePrice, 0d) : (double)0;
                case 64: return Instrument != null ? Utils.Round(Instrument.Level1.TotalBuyQuantity, 0d) : (double)0;
                // These cases return nullable longs, ints or DateTimes through the Utils helpers,
                // with 0 or MinValue when no instrument is bound.
                case 65: return Instrument != null ? Utils.NullableOrDefault(Instrument.Level1.HighOpenInterest, 0L) : (long?)0;
                case 66: return Instrument != null ? Utils.NullableOrDefault(Instrument.Level1.LowOpenInterest, 0L) : (long?)0;
                case 67: return Instrument != null ? Utils.Round(Instrument.Level1.InitiatorPrice, 0d) : (double)0;
                case 68: return Instrument != null ? Utils.NullableOrDefault(Instrument.Level1.InitiatorSize, 0L) : (long?)0;
                case 69: return Instrument != null ? Utils.NullableIntToInt(Instrument.Level1.InitiatorType, 0) : (int?)0;
                case 70: return Instrument != null ? Utils.NullableOrDefault(Instrument.Level1.LastTradedTime) : (DateTime?)DateTime.MinValue;
                case 71: return Instrument != null ? Utils.Round(Instrument.Level1.TotalSellQuantity, 0d) : (double)0;
                case 72: return Instrument != null ? Utils.Round(Instrument.Level1.CalculatedTradedValue, 0d) : (double)0;
                case 73: return Instrument != null ? Utils.NullableIntToInt(Instrument.Level1.AuctionNumber, 0) : (int?)0;
                // The code column reads an integer additional field named "Token". It falls back
                // to 0 when there is no instrument or no such field.
                case 74: return Instrument != null ? Utils.NullableIntToInt(Instrument.Level1.AuctionStatus, 0) : (int?)0;
                case 75:
                    {
                        int? code;
                        return Instrument != null && NumberFormat.TryGetIntValue(Instrument, "Token", out code) ? code : (int?)0;
                    }
                case 76: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : NumberFormat.GetDailyPriceRange(Instrument);
                // Columns 77 to 80 read string additional fields by name and return an empty
                // string when the field is absent.
                case 77:
                    {
                        string name;
                        return Instrument != null && NumberFormat.TryGetStringValue(Instrument, "Instrument name", out name) ? name : string.Empty;
                    }
                case 78:
                    {
                        string name;
                        return Instrument != null && NumberFormat.TryGetStringValue(Instrument, "Market type", out name) ? name : string.Empty;
                    }
                case 79:
                    {
                        string name;
                        return Instrument != null && NumberFormat.TryGetStringValue(Instrument, "Symbol", out name) ? name : string.Empty;
                    }
                case 80:
                    {
                        string name;
                        return Instrument != null && NumberFormat.TryGetStringValue(Instrument, "Series", out name) ? name : string.Empty;
                    }
                case 81: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.RemainingQuantityStr;
                case 82: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.RemainingQuantitySideStr;
                // Columns 83 to 85 carry no value. UpdateOrderFlags configures the styles of 83
                // and 84.
                case 83: return null;
                case 84: return null;
                case 85: return null;
                case 86: return Instrument == null ? string.Empty : Instrument.TradingExchange;
                default: return (double)0;
            }
        }

        /// <summary>
        /// Returns the display text for a column and, through o, the raw value behind it. Columns
        /// that break out of the switch, or have no case, are formatted at the end by the runtime
        /// type of o. For example, column 24 holds 0.0, which becomes formatPrice(0.0, true) with
        /// an instrument and "0.0000" without one.
        /// </summary>
        public virtual String getColumnLabel(int column, out object o)
        {
            // An extra column with a stored label returns that label and its extra value directly
            // and skips getValue.
            if (column >= sColumnNames.Length)
            {
                if (extraLabels.ContainsKey(column))
                {
                    o = extraValues[column];
                    return extraLabels[column];
                }
            }

            // getValue runs for every fixed column first, so o is always set before any case
            // returns.
            o = getValue(column);
            switch (column)
            {
                case 0:
                    if (o == null) return "";
                    else
                        return o.ToString();
                case 3:
                    return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strLastPrice(DateFormatter.Account);
                case 4:
                    // Portfolio instruments have no meaningful last size, so N/A is shown instead.
                    return Instrument == null || Instrument is IPortfolio ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strLastSize(DateFormatter.GetSession());
                case 5:
                    DateTime t1 = ((DateTime)o);
                    // The date is shown only while the row is valid and a message time exists.
                    // Otherwise the localized "price not available" text is shown.
                    if (m_valid && t1 != DateTime.MinValue)
                    {
                        // With an instrument, the timestamp is converted again from Level1 rather
                        // than reused from o, so it reflects the message time at the moment the
                        // label is built.
                        return Instrument == null ? t1.ToShortDateString() : DateFormatter.MsFixTimestampToDateTime(Instrument.Level1.getLastMessageTime, Instrument.DataCache).ToShortDateString();
                    }
                    return Localizer.Get("general.trading.priceNotAvailable");
                case 6:
                    DateTime t2 = ((DateTime)o);
                    if (m_valid && t2 != DateTime.MinValue)
                    {
                        return Instrument == null ? t2.ToLongTimeString() : DateFormatter.MsFixTimestampToDateTime(Instrument.Level1.getLastMessageTime, Instrument.DataCache).ToLongTimeString();
                    }
                    return Localizer.Get("general.trading.priceNotAvailable");
                // The discarded out value of strBid and strAsk is not needed for the label.
                case 8: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strBid(DateFormatter.Account, out _);
                case 9: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strBidSize(DateFormatter.GetSession());
                case 10: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strAsk(DateFormatter.Account, out _);
                case 11: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strAskSize(DateFormatter.GetSession());
                case 12: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strChange(DateFormatter.Account);
                case 13: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strChangePercent(DateFormatter.Account, "F2");
                case 14: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.InstrumentDayInfo.strOpen(DateFormatter.Account);
                case 15: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.InstrumentDayInfo.strMax(DateFormatter.Account);
                case 16: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.InstrumentDayInfo.strMin(DateFormatter.Account);
                case 17: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.InstrumentDayInfo.strPrevClose(DateFormatter.Account);
                // Bag instruments show an empty contract size. The int -1 check only matches an
                // int value of -1, and getValue returns 0.0 for this column, so the normal path
                // breaks out to the generic double formatting.
                case 18:
                    if (Instrument != null && Instrument.InstrType == InstrumentTypeEnum.InstrTypeBag) return String.Empty;
                    if (Instrument is IPortfolio && o is int && (((int)o) == -1))
                    {
                        return Localizer.Get("panel.watchlist.NA");
                    }
                    break;
                case 20:
                    // NaN is the marker for "no spread". When Instrument is null, the
                    // null-conditional call is skipped, the out value stays NaN and N/A is shown.
                    // Otherwise the label is the spread followed by the localized "ticks" suffix.
                    double tempSpreadTicks = Double.NaN;
                    string tempSpreadResult = Instrument?.Level1.strSpread(DateFormatter.Account, out tempSpreadTicks);
                    return (Double.IsNaN(tempSpreadTicks)) ? Localizer.Get("panel.watchlist.NA") : (tempSpreadResult + " " + Localizer.Get("panel.watchlist.cell.ticks"));
                case 21: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strSpreadPercent(DateFormatter.Account);
                case 25: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strLastUpdate;
                case 26: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strIndicativeAuctionPrice;
                case 31: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.InstrumentDayInfo.strTicksOpen();
                case 40://OpenInterest
                    // o is always a long here because of getValue case 40. ValueOrNAString chooses
                    // between N/A and the price formatting of that value, or o's plain text when
                    // there is no instrument.
                    return Utils.ValueOrNAString((long)o, Instrument?.formatPrice((long)o) ?? o.ToString());
                case 41: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strSettlementPrice();
                case 42: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strPrevSettlementPrice();
                case 43: //close
                    {
                        if (Instrument == null)
                        {
                            return Localizer.Get("panel.watchlist.NA");
                        }
                        else
                        {
                            return Instrument.InstrumentDayInfo.strClosePrice(DateFormatter.Account);
                        }
                    }
                case 45: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strVolume(false);
                case 46: return Instrument == null || Instrument is IPortfolio ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strIndicativeAuctionVolume(DateFormatter.GetSession());
                // getValue gives these columns the default 0.0, so the -1 check passes and the
                // value is formatted as a duration-based timestamp when the instrument has a data
                // cache. Without a data cache, the plain number is shown.
                case 7:
                case 34:
                case 35:
                    {
                        double doubTemp = (double)o;
                        if (doubTemp != -1d)
                        {
                            if (Instrument != null && Instrument.DataCache != null)
                            {
                                return Utils.ValueOrNAString(doubTemp, Instrument.DataCache.MsFixTimestampToStringBasedOnDuration(Instrument, doubTemp, false, Utils.localTimeBasedOnDuration));
                            }
                            else
                            {
                                return doubTemp.ToString();
                            }
                        }
                        else
                        {
                            return Localizer.Get("panel.watchlist.NA");
                        }
                    }
                // Only -1 counts as missing here. The getValue default of 0.0 is formatted as a
                // price, or as plain text without an instrument.
                case 29:
                case 30:
                case 37:
                case 39:
                    {
                        if (((double)o) != -1d)
                        {
                            string toPrint = "";
                            if (Instrument != null)
                            {
                                toPrint = Instrument.formatPrice((double)o, true);
                            }
                            else
                            {
                                toPrint = o.ToString();
                            }
                            return toPrint;
                        }
                        else
                        {
                            return Localizer.Get("panel.watchlist.NA");
                        }
                    }
                // Both percentage-style columns print two decimals. The default 0.0 from getValue
                // gives "0.00".
                case 36:
                case 38:
                    return o is double ? ((double)o).ToString("F2") : (0d).ToString("F2");
                // With an instrument, portfolios show N/A and the others show the formatted expiry
                // date from getValue. Without one, the contract month is formatted only when its
                // year is the current year or later. Zeroed fields, year 0, fall to "No expiry
                // date".
                case 19:
                    if (Instrument != null)
                    {
                        return (Instrument is IPortfolio) ? Localizer.Get("panel.watchlist.NA") : Utils.getDateString((DateTime)o);
                    }
                    else
                    {
                        return (m_contractMonthYear >= Utils.GetNow().Year) ?
                                NumberFormat.FormatExpiryDate(Instrument, m_contractMonthDay, m_contractMonthMonth, m_contractMonthYear) :
                                 Localizer.Get("panel.watchlist.No expiry date");
                    }
                case 47:
                    // Each CR or LF becomes a space so a multi-line comment fits one cell. For
                    // example, "a\r\nb" becomes "a  b" with two spaces.
                    return String.IsNullOrEmpty(_note) ? String.Empty : _note.Replace('\n', ' ').Replace('\r', ' ');
                case 48:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                    // A missing high or low comes back from getValue as 0, so it is formatted as a
                    // price. Only a NaN from the day info gives N/A.
                    if (Instrument == null || Double.IsNaN((double)o))
                    {
                        return Localizer.Get("panel.watchlist.NA");
                    }
                    return Instrument.formatPrice((double)o, true);
                case 22:
                    // Portfolio instruments get a fixed synthetic-symbol label. Other instruments
                    // break out and show the company name string from getValue.
                    if (Instrument is IPortfolio)
                    {
                        return Localizer.Get("panel.watchlist.SyntheticSymbol");
                    }
                    break;
                case 54: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.InstrumentDayInfo.strReferencePrice();
                case 55: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strTradedValue;
                case 56: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strOffExchangeVolume(DateFormatter.GetSession());
                case 57: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strOffExchangeValue;
                case 58: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.getNormalMarketSize;
                case 59: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Limits.strHighLimit(DateFormatter);
                case 60: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Limits.strLowLimit(DateFormatter);
                case 61:
                    return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.strCbAuctionStart(DateFormatter);
                case 62: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.AuctionEndTime;
                case 63: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrAveragePrice;
                case 64: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrTotalBuyQuantity;
                case 65: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrHighOpenInterest;
                case 66: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrLowOpenInterest;
                case 67: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrInitiatorPrice;
                case 68: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrInitiatorSize;
                case 69: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrInitiatorType;
                case 70: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrLastTradedTime;
                case 71: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrTotalSellQuantity;
                case 72: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrCalculatedTradedValue;
                case 73: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrAuctionNumber;
                case 74: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : Instrument.Level1.StrAuctionStatus;
                case 75:
                    {
                        int? token;
                        // Shown as text here, but as a number in getValue. A missing token gives
                        // an empty string rather than the 0 used for sorting.
                        return Instrument != null && NumberFormat.TryGetIntValue(Instrument, "Token", out token) ? token.ToString() : string.Empty;
                    }
                case 76: return Instrument == null ? Localizer.Get("panel.watchlist.NA") : NumberFormat.GetDailyPriceRange(Instrument);
                case 77:
                    {
                        string name;
                        return Instrument != null && NumberFormat.TryGetStringValue(Instrument, "Instrument name", out name) ? name : string.Empty;
                    }
                case 78:
                    {
                        string name;
                        return Instrument != null && NumberFormat.TryGetStringValue(Instrument, "Market type", out name) ? name : string.Empty;
                    }
                case 79:
                    {
                        string name;
                        return Instrument != null && NumberFormat.TryGetStringValue(Instrument, "Symbol", out name) ? name : string.Empty;
                    }
                case 80:
                    {
                        string name;
                        return Instrument != null && NumberFormat.TryGetStringValue(Instrument, "Series", out name) ? name : string.Empty;
                    }
            }

            // Generic formatting for values that reached no return in the switch. Strings pass
            // through, integers and doubles use the instrument's price formatting (four decimals
            // without an instrument), and DateTime uses its default string.
            if (o is String)
            {
                if (o == null) return "";
                else
                    return o.ToString();
            }
            else if (o is long)
            {
                return Instrument != null ? Instrument.formatPrice((long)o) : o.ToString();
            }
            else if (o is int)
            {
                return Instrument != null ? Instrument.formatPrice((int)o) : o.ToString();
            }
            else if (o is double)
            {
                return Instrument != null ? Instrument.formatPrice((double)o, true) : ((double)o).ToString("F4");
            }
            else if (o is DateTime)
            {
                return ((DateTime)o).ToString();
            }
            else if (o == null) return "";
            else return o.ToString();
        }

        /// <summary>
        /// Only message types 1, 4, 16 and 32 trigger a refresh, and every other type is ignored.
        /// Type 1 also replaces the stored last quote and marks the row valid, and type 4 replaces
        /// the stored advanced message. Types 16 and 32 only notify listeners.
        /// </summary>
        public void newQuote(QuoteMessage mess)
        {
            if (mess == null) return;

            if (mess.Type == 1)
            {
                m_lq = (Quote1Message)mess;
                m_valid = true;
            }
            else if (mess.Type == 4)
            {
                m_advMess = (Quote3Message)mess;
            }

            if (mess.Type == 1 ||
                mess.Type == 4 ||
                mess.Type == 16 ||
                mess.Type == 32)
            {
                fireUpdate();
            }
        }

        /// <summary>
        /// Handler for the instrument's NewQuote and auction-start events. It fetches the latest
        /// valid quote and passes it through newQuote, so the stored quote and m_valid are updated
        /// the same way as for pushed quotes.
        /// </summary>
        private void updateLastQuote()
        {
            if (Instrument != null)
            {
                Quote1Message messQ = Instrument.GetLastQuote(QuoteValid.ACTUALY);
                if (messQ != null)
                {
                    newQuote(messQ);
                }
            }
        }

        /** 
         * The current exchange session has changed.
         */
        void ExchangeSessionNameUpdated()
        {
            // Session name changes only require a redraw. The new name is read from the instrument
            // when column 27 is drawn.
            fireUpdate();
        }

        /// <summary>
        /// Swap instruments and unbound rows keep the previous contract month values, which may
        /// still be the initial zeros.
        /// </summary>
        protected void UpdateContractMonth()
        {
            if (Instrument != null && Instrument.InstrType != InstrumentTypeEnum.InstrTypeSwap)
            {
                m_contractMonthDay = Instrument.ContractMonthDate.Day;
                m_contractMonthMonth = Instrument.ContractMonthDate.Month;
                m_contractMonthYear = Instrument.ContractMonthDate.Year;
            }
        }

        /// <summary>
        /// Uses "&lt;Empty&gt;" when no instrument is bound.
        /// </summary>
        public override String ToString()
        {
            if (Instrument == null)
                return "<Empty>";
            else
                return Instrument.DisplayName;
        }

        /**
         * Searches the data cache for the instrument of this row, by tradable id and route,
         * by name, or by symbol, and subscribes to its quotes.
         */
        public void LoadInstrument(SearchInstrumentType searchInstrumentType)
        {
            // Any exception during loading is swallowed, which leaves the row in whatever state
            // the failed step reached.
            try
            {
                InstrumentDescription descr = Description;

                Quote3Message advMess = null;

                // The old instrument's handlers are removed before a new instrument is looked up,
                // so reloading never leaves this row attached twice or attached to a replaced
                // instrument. Removal with a new Action works because delegates compare equal by
                // target and method.
                if (Instrument != null)
                {
                    if (Instrument is IPortfolio portfolio)
                    {
                        ((ILegsOwner)portfolio).RemoveLegsChangedHandler(new InstrumentDescriptionUpdated(RefreshInstrumentState));
                    }
                    Instrument.NewQuote -= new Action(updateLastQuote);
                    Instrument.Level1.OnCbAuctionStartChanged -= new Action(updateLastQuote);
                    Instrument.ExchangeSessionNameUpdated -= new Action(ExchangeSessionNameUpdated);
                }

                // ALL_INSTRUMENTS looks up an exact tradable id and route id. The result may be
                // null, which unbinds the row.
                if (searchInstrumentType == SearchInstrumentType.ALL_INSTRUMENTS)
                {
                    Instrument = AppContext2.AppContext.CurrentUser().Connection.GetCache().findInstrumentByIdAndRouteId(
                                            descr.TradableId, descr.RouteId);

                }
                else if (searchInstrumentType == SearchInstrumentType.SYNTHETICS_ONLY)
                {
                    // SYNTHETICS_ONLY needs the cache to implement IInstrumentNameLookup and looks
                    // the instrument up by the full description.
                    Instrument = ((IInstrumentNameLookup)AppContext2.AppContext.CurrentUser().Connection.GetCache()).findInstrumentByName(descr);
                }
                else if (searchInstrumentType == SearchInstrumentType.INSTRUMENTS_ONLY)
                {
                    // INSTRUMENTS_ONLY runs a text search on the name and sorts the hits with
                    // SymbolOrderComparer. An exact display-name match wins, and otherwise the
                    // first hit after sorting is taken. For example, a search for "XY" that
                    // returns "XYZ" and "XY" binds "XY". When nothing is found, Instrument keeps
                    // its previous value.
                    List<Instrument2> foundInstruments = AppContext2.AppContext.CurrentUser().Connection.GetCache().searchInstruments(Description.InstrumentName);
                    foundInstruments.Sort(new SymbolOrderComparer(Description.InstrumentName));
                    if (foundInstruments.Count > 0)
                    {
                        Instrument = foundInstruments.Find(x => x.DisplayName == Description.InstrumentName);
                        if (Instrument == null)
                        {
                            Instrument = foundInstruments[0];
                        }
                        _instrDescr = Instrument.InstrumentDescription;
                    }
                }


                // The description is re-read from the bound instrument so later lookups and the
                // spread plan use the cache's own data.
                if (Instrument != null)
                {
                    _instrDescr = Instrument?.InstrumentDescription;
                    UpdateSpreadPlan();

                    // The last quote comes from the instrument first. Non-special instruments fall
                    // back to the data cache's last-quotes handler when the instrument has none.
                    m_lq = Instrument.GetLastQuote(QuoteValid.ACTUALY);
                    if (m_lq == null && !(Instrument is ISpecialInstrument))
                    {
                        if (Instrument.DataCache != null && Instrument.DataCache.GetLastQuotesHandler() != null)
                        {
                            m_lq = Instrument.DataCache.GetLastQuotesHandler().GetLastQuote(Instrument);
                        }
                    }

                    // The last trade is fetched here and applied only after the main quote has
                    // been processed.
                    if (Instrument.DataCache != null && Instrument.DataCache.GetLastQuotesHandler() != null)
                        advMess = Instrument.DataCache.GetLastQuotesHandler().GetLastTrade(Instrument?.InstrumentDescription);

                    if (Instrument.AdditionalFields != null
                        && Instrument.AdditionalFields.TryGetValue("Call status_telephone number", out string callStatusTelephoneNumber))
                    {
                        this._callStatus_Telephone_Number = callStatusTelephoneNumber;
                    }
                }
                else
                {
                    m_lq = null;
                    advMess = null;
                    this._callStatus_Telephone_Number = null;
                }

                // A row counts as found when hidden instruments are shown, or when an instrument
                // is bound and is not hidden by the route mode.
                _found = ConfigurationOptions.ShowHiddenInstruments || (Instrument != null && !Instrument.InvisibleByUpdateHideRouteMode);

                // The row re-registers with its table, if it has one, after its instrument may
                // have changed.
                m_quickTable?.Register(this);

                // Without any last quote, an empty Quote1Message stands in so m_lq is never null
                // afterwards. fireUpdate sets m_valid to true, so m_valid is cleared after it.
                // Date and time labels then show "price not available" until the next fireUpdate
                // or type 1 quote.
                if (m_lq == null)
                {
                    m_lq = new Quote1Message();

                    UpdateContractMonth();
                    newQuote(m_lq);

                    fireUpdate();
                    m_valid = false;
                }
                else
                {
                    // The contract month is refreshed before newQuote so that the expiry column is
                    // current when listeners are notified.
                    UpdateContractMonth();
                    newQuote(m_lq);
                    fireUpdate();
                }

                if (advMess != null)
                    newQuote(advMess);

                // Market data is subscribed only when the instrument has a data cache, and the
                // events are attached after the initial quotes are applied. Portfolios also attach
                // RefreshInstrumentState so that a change to their legs refreshes the row.
                if (Instrument != null)
                {
                    if (Instrument.DataCache != null)
                    {
                        Instrument?.SubscribeListener(this, QuoteEvent.MarketData);
                    }
                    if (Instrument is IPortfolio newPortfolio)
                    {
                        ((ILegsOwner)newPortfolio).AddLegsChangedHandler(new InstrumentDescriptionUpdated(RefreshInstrumentState));
                    }
                    Instrument.NewQuote += new Action(updateLastQuote);
                    Instrument.Level1.OnCbAuctionStartChanged += new Action(updateLastQuote);
                    Instrument.ExchangeSessionNameUpdated += new Action(ExchangeSessionNameUpdated);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Exceptions are logged and leave _spreadQty at its previous value. A missing formatter,
        /// account or spread plan sets it to null.
        /// </summary>
        protected void UpdateSpreadPlan()
        {
            try
            {
                if (DateFormatter != null)
                {
                    Account account = DateFormatter.Account;
                    if (account != null && account.SpreadPlan != null)
                        _spreadQty = account.SpreadPlan.GetItem(_instrDescr);
                    else
                        _spreadQty = null;
                }
                else
                    _spreadQty = null;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }


        /// <summary>
        /// m_deleted is set first so that fireUpdate stops notifying at once, even if a later step
        /// fails. Any exception is swallowed.
        /// </summary>
        public void Unsubscribe()
        {
            try
            {

                m_deleted = true;
                if (Instrument != null)
                {
                    if (Instrument.DataCache != null)
                    {
                        // Instruments that are NumberFormat with isOverBoundIndicator set are left
                        // subscribed. Every other instrument with a data cache is unsubscribed
                        // from market data.
                        if (!(Instrument is NumberFormat &&
                              ((NumberFormat)Instrument).isOverBoundIndicator))
                            Instrument?.UnsubscribeListener(this, QuoteEvent.MarketData);
                    }
                }
                // Mirrors the handlers attached in LoadInstrument, removing the legs handler and
                // the three events in the same pairs.
                if (Instrument != null && Instrument is IPortfolio)
                {
                    ((ILegsOwner)Instrument).RemoveLegsChangedHandler(new InstrumentDescriptionUpdated(RefreshInstrumentState));
                }

                if (Instrument != null) Instrument.NewQuote -= new Action(updateLastQuote);
                if (Instrument != null) Instrument.Level1.OnCbAuctionStartChanged -= new Action(updateLastQuote);
                if (Instrument != null) Instrument.ExchangeSessionNameUpdated -= new Action(ExchangeSessionNameUpdated);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the static column definition for index i with Priority set from the menu order
        /// and the AlwaysReceive, AlwaysUpdate and Hidden flags set for the listed columns. An
        /// index outside sColumnNames throws, so callers must stay below ColumnCount.
        /// </summary>
        public virtual ColumnParams GetColumnParams(int i)
        {
            ColumnParams parameters = sColumnNames[i];
            parameters.Priority = GetMenuIndex(parameters.MenuHeaderKey);
            switch (i)
            {
                case 1:
                case 2:
                case 18://contract size
                case 29:
                case 30:
                case 32:
                case 33:
                case 36:
                case 37:
                case 38:
                case 39:
                    parameters.AlwaysReceive = true;
                    break;
                case 7:
                case 34:
                case 35:
                    parameters.AlwaysReceive = true;
                    parameters.AlwaysUpdate = true;
                    break;
                case 85:
                    // Column 85 is hidden whenever advanced-chart options exist. When the English
                    // resource "ITAdvancedChart.AllowOnly4Users" reads "true", hiding is instead
                    // decided by the login: only a login that starts with "4" shows it. A shown
                    // column is always received.
                    bool hideColumn = ConfigurationOptions.AdvancedChartOptions != null;
                    if (hideColumn && Localizer.GetForLanguage("ITAdvancedChart.AllowOnly4Users", "en") == "true")
                    {
                        string userLogin = AppContext2.AppContext.CurrentUser().GetSessionSettings().Account?.UserLogin;
                        hideColumn = string.IsNullOrEmpty(userLogin) || !userLogin.StartsWith("4");
                    }
                    parameters.AlwaysReceive = !hideColumn;
                    parameters.Hidden = hideColumn;
                    break;
            }
            return parameters;
        }

        /// <summary>
        /// Always true for this model.
        /// </summary>
        public bool NeedSortMenu
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the key's position in menuItems, or 1000 for an unlisted key. For example,
        /// "panel.watchlist.Instrument" gives 0, "panel.watchlist.Descr" gives 1 and
        /// "panel.watchlist.Code" gives 1000.
        /// </summary>
        public int GetMenuIndex(string headerKey)
        {
            return menuItems.Contains(headerKey) ? menuItems.IndexOf(headerKey) : 1000;
        }


        /// <summary>
        /// Disposing only unsubscribes, so a disposed row stops updating but keeps its instrument
        /// reference and listeners.
        /// </summary>
        public void Dispose()
        {
            Unsubscribe();
        }

        /// <summary>
        /// Enables or disables the cell styles of the Order (83) and MarketOrder (84) columns from
        /// the order service's menu state for the bound instrument, and fills their menu items when
        /// shown. It requires m_quickTable to be set and does nothing without an instrument.
        /// </summary>
        public void UpdateOrderFlags()
        {
            if (Instrument != null)
            {
                GridStyle orderStyle = m_quickTable.Styles[83];
                GridStyle marketOrderStyle = m_quickTable.Styles[84];
                MenuState orderMenuData = OrderService.GetMenuItemData(null, Instrument, 10030, Utils.localTimeBasedOnDuration, -1, -1, -1, false, false, false, true, null, true, false);
                MenuState marketOrderMenuData = OrderService.GetMenuItemData(null, Instrument, 10031, Utils.localTimeBasedOnDuration, -1, -1, -1, false, false, false, true, null, true, false);
                // A hidden menu disables the cell and clears its items, so a stale menu from an
                // earlier instrument is not left behind.
                orderStyle.IsEnabled = !orderMenuData.Hidden;
                orderStyle.MenuItems = orderMenuData.Hidden ? null : orderMenuData.GenerateItems();
                marketOrderStyle.IsEnabled = !marketOrderMenuData.Hidden;
                marketOrderStyle.MenuItems = marketOrderMenuData.Hidden ? null : marketOrderMenuData.GenerateItems();
            }
        }
    }
}
