/*
 * Represents one watchlist row bound to a single instrument. It turns that instrument's market
 * data into per-column raw values for sorting and formatted strings for display, and pushes each
 * change to registered item listeners. A row is created from an instrument description, then
 * ResolveInstrument looks up the live instrument in the cache, seeds the row from the latest
 * stored level-1 quote and last trade, and hooks quote, auction-start, session-name and instrument
 * update events. Those events lead to fireUpdate, which calls each listener and marshals to the UI
 * thread for controls. UnsubscribeInstrument, also reached through Dispose, marks the row disposed
 * and detaches the hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IOrderEntry;
using BasketInterfaces;
using TradeSelectors;
using LorbeVik.Cache.Instruments;

using Session;
using Positions;
using App.Toolbar;
using Microsoft.Win32;
using System.Windows.Forms;
using System.ComponentModel;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Orders2;
using Globals;
using com.TalnoNor.Trading.cache;

namespace BasketPanel
{
    /// <summary>
    /// The column index is the key shared by columnDataTypes, columns, getValue, getColumnLabel and
    /// GetColumnParams, so a new built-in column has to be added at the same position in each of
    /// them. Indices at or beyond columns.Length are served from CustomValues and CustomLabels
    /// instead.
    /// </summary>
    public class WatchlistItem : QuickTableRowBase, IBasketItem, IQuoteListener, IDisposable, IQuickTableItem
    {
        /// <summary>
        /// Shared by all rows. The description-based constructor takes its current value as the
        /// row's ItemId and then increments it, so the first such row gets "0", the next "1", and
        /// so on.
        /// </summary>
        private static int instanceCounter;
        /// <summary>
        /// Extended-field name and required value, both read once from the English translation
        /// table. Together they gate the column at index 85 in GetColumnParams, and an empty value
        /// for either keeps that column hidden.
        /// </summary>
        private static readonly string allowKey;
        private static readonly string allowValue;
        /// <summary>
        /// Sort comparison type for each column, with one entry per header in columns (93 each),
        /// read by GetDataType. Columns past its end compare as Double.
        /// </summary>
        private static readonly QuickTableComparingType[] columnDataTypes;
        /// <summary>
        /// Static header definitions for the 93 built-in columns. The array position is the column
        /// index used by getValue and getColumnLabel, and ColumnCount reports the array's length.
        /// </summary>
        private static readonly ColumnParams[] columns;
        /// <summary>
        /// Header keys in column-menu order. GetMenuIndex returns a key's position in this list,
        /// and keys not listed sort after all listed ones.
        /// </summary>
        private static readonly List<string> menuOrder;

        /// <summary>
        /// Row identity returned by ItemId. It stays null when only the settings constructor is
        /// used.
        /// </summary>
        private string itemId;
        /// <summary>
        /// Contract expiry parts copied from the instrument by UpdateContractMonth. getValue and
        /// getColumnLabel fall back to them for the expiration column when no instrument is bound.
        /// </summary>
        private int contractMonth;
        private int contractDay;
        private int contractYear;
        /// <summary>
        /// Subscribers notified by fireUpdate in insertion order, with no duplicates.
        /// </summary>
        private List<IItemListener> listeners;
        /// <summary>
        /// Latest quotes handed to newQuote: type 1 messages land in lastQuote1 and type 4 messages
        /// in lastQuote3. ResolveInstrument also writes lastQuote1 directly when seeding the row.
        /// </summary>
        private Quote1Message lastQuote1;
        private Quote3Message lastQuote3;
        /// <summary>
        /// Set by fireUpdate and by each type 1 quote, and cleared by ResolveInstrument when no
        /// stored quote exists. While it is false, the date and time columns show N/A.
        /// </summary>
        private bool hasData;

        /// <summary>
        /// Free text shown in column 47. The label turns carriage returns and line feeds into
        /// spaces so the text fits one cell.
        /// </summary>
        public string Comment{ get; set; }

        /// <summary>
        /// Looked up again from the application context on every read, so account-dependent price
        /// columns use whatever account is accessible at the moment the cell is read.
        /// </summary>
        private com.TalnoNor.Trading.cache.Account CurrentAccount
        {
            get { return Session.AppContext.GetInstance().Core.GetUser().GetAccessibleAccount(); }
        }
        public LorbeVik.Cache.Instruments.InstrumentDescription InstrumentInfo
        {
            get { return instrumentDescription; }
        }

        InstrumentDescription instrumentDescription;

        Instrument2 instrument;

        /// <summary>
        /// Setting the instrument moves the OnInstrumentUpdate handler from the old instrument to
        /// the new one. Only the bound instrument raises row updates, and assigning null just
        /// detaches the handler.
        /// </summary>
        public Instrument2 Instrument
        {
            get
            {
                return (Instrument2)instrument;
            }
            protected set
            {
                if (instrument != null)
                {
                    instrument.Update -= new EventHandler(OnInstrumentUpdate);
                }

                instrument = value;

                if (instrument != null)
                {
                    instrument.Update += new EventHandler(OnInstrumentUpdate);
                }
            }
        }

        /// <summary>
        /// Any update raised by the bound instrument re-notifies the row's listeners.
        /// </summary>
        private void OnInstrumentUpdate(object sender, EventArgs e)
        {
            fireUpdate();
        }

        /// <summary>
        /// Обновление описания инструмента
        /// </summary>
        protected void OnInstrumentDescriptionChanged()
        {
            // Callback registered with a synthetic symbol's allowed-instrument source. It
            // refreshes the cached description from the bound instrument and notifies listeners,
            // and does nothing when no instrument is bound.
            if (Instrument != null)
            {
                instrumentDescription = (Instrument as Instrument2).InstrumentDescription;
                fireUpdate();
            }
        }

        /// <summary>
        /// Получить инструмент
        /// </summary>
        /// <returns></returns>
        public override Instrument2 GetCurrentInstrument()
        {
            return Instrument;
        }


        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="sessionSettings"></param>
        public WatchlistItem(SessionSettings sessionSettings) : base(sessionSettings)
        {
            // The listener list starts with room for ten. No instrument or id is set here, so this
            // constructor alone yields a row with a null ItemId.
            listeners = new List<IItemListener>(10);

        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="instDescr"></param>
        /// <param name="sessionSettings"></param>
        public WatchlistItem(InstrumentDescription instDescr, SessionSettings sessionSettings) : this(sessionSettings)
        {
            // Post-increment: this row takes the current counter value and the next row gets one
            // more.
            itemId = instanceCounter++.ToString();
            // Only the description is kept at this point. The live instrument is bound later by
            // ResolveInstrument, which searches with this description.
            instrumentDescription = instDescr;
        }

        static WatchlistItem()
        {
            instanceCounter = 0;
            // Both strings use the fixed "en" translation, so the gate in GetColumnParams compares
            // against the same value whatever the UI language is.
            allowKey = Localization.TranslateFor("ITAdvancedChart.AllowKey", "en");
            allowValue = Localization.TranslateFor("ITAdvancedChart.AllowValue", "en");

            // Entries line up one-to-one with the headers below; for example, indices 5 and 6
            // (Date, Time) are DateTime, 18 (LotSize) is Int and 19 (ExpDate) is DateTime.
            columnDataTypes = new QuickTableComparingType[]
            {
                QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Double, QuickTableComparingType.Double,
                QuickTableComparingType.DateTime, QuickTableComparingType.DateTime, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double,
                QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double,
                QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Int, QuickTableComparingType.DateTime,
                QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Double,
                QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Double,
                QuickTableComparingType.Double, QuickTableComparingType.Long, QuickTableComparingType.Long, QuickTableComparingType.Long, QuickTableComparingType.Double,
                QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double,
                QuickTableComparingType.Long, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.String,
                QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.String, QuickTableComparingType.Double, QuickTableComparingType.Double,
                QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double,
                QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.String, QuickTableComparingType.Double,
                QuickTableComparingType.Double, QuickTableComparingType.DateTime, QuickTableComparingType.String, QuickTableComparingType.Double, QuickTableComparingType.Double,
                QuickTableComparingType.Long, QuickTableComparingType.Long, QuickTableComparingType.Double, QuickTableComparingType.Long, QuickTableComparingType.Int,
                QuickTableComparingType.DateTime, QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Int, QuickTableComparingType.Int,
                QuickTableComparingType.Int, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String,
                QuickTableComparingType.String, QuickTableComparingType.Double, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String,
                QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Double, QuickTableComparingType.Double,
                QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.DateTime
            };

            // Each entry passes the header key, width and alignment, plus further flags and
            // settings, to ColumnParams. The header key is also what GetMenuIndex looks up in
            // menuOrder.
            columns = new ColumnParams[]
            {
                new ColumnParams("panel.watchlist.Instrument", 100, ColumnAlignment.Left, true, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
                new ColumnParams("panel.watchlist.Company", 110, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Market", 40, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Last", 60, ColumnAlignment.Right, false, true, false, false, true, -1d, 30, ColumnAlignment2.Right, true),
                new ColumnParams("panel.watchlist.LastSize", 60, ColumnAlignment.Right, false, false, false, false, false, -1d, 30, ColumnAlignment2.Right, true),
                new ColumnParams("panel.watchlist.Date", 60, ColumnAlignment.Center, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Time", 60, ColumnAlignment.Center, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Main Volume", 60, ColumnAlignment.Right, true, true, false, false, true, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Bid", 60, ColumnAlignment.Right, false, false, false, false, false, -1d, 30, ColumnAlignment2.Right, true),
                new ColumnParams("panel.watchlist.BidSize", 70, ColumnAlignment.Right, true, false, false, false, false, -1d, 30, ColumnAlignment2.Right, true),
                new ColumnParams("panel.watchlist.Ask", 70, ColumnAlignment.Right, false, false, false, false, false, -1d, 30, ColumnAlignment2.Right, true),
                new ColumnParams("panel.watchlist.AskSize", 70, ColumnAlignment.Right, true, false, false, false, false, -1d, 30, ColumnAlignment2.Right, true),
                new ColumnParams("panel.watchlist.Change", 70, ColumnAlignment.Right, false, false, false, false, false, -1d, 30, ColumnAlignment2.Center, true),
                new ColumnParams("panel.watchlist.ChangePr", 70, ColumnAlignment.Right, false, true, false, false, false, -1d, 30, ColumnAlignment2.Center, true),
                new ColumnParams("panel.watchlist.Open", 70, ColumnAlignment.Right, false, false, false, false, false, -1d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.High", 70, ColumnAlignment.Right, false, false, false, false, false, -1d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Low", 70, ColumnAlignment.Right, false, false, false, false, false, -1d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.PrevClose", 70, ColumnAlignment.Right, false, false, false, false, false, -1d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.LotSize", 70, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.ExpDate", 70, ColumnAlignment.Center, false, false, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Spread", 70, ColumnAlignment.Right, false, false, false, false, false, -1d, 30, ColumnAlignment2.Center, true),
                new ColumnParams("panel.watchlist.SpreadPr", 70, ColumnAlignment.Right, false, false, false, false, false, -1d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Descr", 100, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Type", 70, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.MarketCap", 70, ColumnAlignment.Right, false, false, false, true, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.noQuotes", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.IndicativeAuctionPrice", 70, ColumnAlignment.Right, false, false, false, false, true, -1d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.CurrentSession", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.TradingStatus", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.OpenPreMarket", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.ClosePostMarket", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Ticks", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.TicksPreMarket", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.TicksPostMarket", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.VolumePreMarket", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.VolumePostMarket", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.PreMarketChange%", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.PreMarketChange", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.ChangeFromOpen%", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.ChangeFromOpen", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.OpenInterest", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.SettlementPrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.PrevSettlementPrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Close", 70, ColumnAlignment.Right, false, false, false, true, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.ExchangeMarketData", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Volume", 60, ColumnAlignment.Right, true, true, false, false, false, -1d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Match Volume", 60, ColumnAlignment.Right, true, false, false, false, false, -1d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Comment", 60, ColumnAlignment.Left, true, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.High13", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Low13", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.High26", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Low26", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.High52", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Low52", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.ReferencePrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.TradedValue", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.OffExchangeVolume", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.OffExchangeValue", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.NormalMarketSize", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Limit.High", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Limit.Low", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.CBAuctionStart", 70, ColumnAlignment.Center, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.AuctionEndTime", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.AveragePrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.TotalBuyQuantity", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.HighOpenInterest", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.LowOpenInterest", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.InitiatorPrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.InitiatorSize", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.InitiatorType", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.LastTradedTime", 70, ColumnAlignment.Center, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.TotalSellQuantity", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.CalculatedTradedValue", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.AuctionNumber", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.AuctionStatus", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Code", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.DailyPriceRange", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.InstrumentType", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.MarketType", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.ExtSymbol", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Series", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.RemainingQuantity", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.RemainingQuantitySide", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.Order", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.MarketOrder", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.ITAdvancedChart", 65, ColumnAlignment.Left, false, false, false, true, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.ExchangeTrading", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.LastSource", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.BidSource", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.AskSource", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.LPPHighLow", 70, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.CurrentFundingRate", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.watchlist.NextFundingSettlement", 70, ColumnAlignment.Center, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true)
            };

            // Menu positions differ from array positions; for example, "panel.watchlist.Descr" is
            // at menu position 1 although it is column 22.
            menuOrder = new List<string>()
            {
                "panel.watchlist.Instrument", "panel.watchlist.Descr", "panel.watchlist.Type", "panel.watchlist.ExchangeMarketData",
                "panel.watchlist.ExchangeTrading", "panel.watchlist.LotSize", "panel.watchlist.ExpDate", "panel.watchlist.noQuotes",
                "panel.watchlist.Date", "panel.watchlist.Time", "panel.watchlist.Last", "panel.watchlist.LastSize",
                "panel.watchlist.LastSource", "panel.watchlist.Bid", "panel.watchlist.BidSize", "panel.watchlist.BidSource",
                "panel.watchlist.Ask", "panel.watchlist.AskSize", "panel.watchlist.AskSource", "panel.watchlist.Spread",
                "panel.watchlist.SpreadPr", "panel.watchlist.Main Volume", "panel.watchlist.Change", "panel.watchlist.ChangePr",
                "panel.watchlist.Open", "panel.watchlist.High", "panel.watchlist.Low", "panel.watchlist.PrevClose",
                "panel.watchlist.OpenInterest", "panel.watchlist.Ticks", "panel.watchlist.Close", "panel.watchlist.IndicativeAuctionPrice",
                "panel.watchlist.Match Volume", "panel.watchlist.CurrentSession", "panel.watchlist.TradingStatus", "panel.watchlist.Volume",
                "panel.watchlist.OpenPreMarket", "panel.watchlist.ClosePostMarket", "panel.watchlist.TicksPreMarket", "panel.watchlist.TicksPostMarket",
                "panel.watchlist.VolumePreMarket", "panel.watchlist.VolumePostMarket", "panel.watchlist.PreMarketChange%", "panel.watchlist.PreMarketChange",
                "panel.watchlist.ChangeFromOpen%", "panel.watchlist.ChangeFromOpen", "panel.watchlist.SettlementPrice", "panel.watchlist.PrevSettlementPrice",
                "panel.watchlist.Company", "panel.watchlist.Market", "panel.watchlist.MarketCap", "panel.watchlist.TradedValue",
                "panel.watchlist.OffExchangeVolume", "panel.watchlist.OffExchangeValue", "panel.watchlist.NormalMarketSize", "panel.watchlist.Limit.High",
                "panel.watchlist.Limit.Low", "panel.watchlist.CBAuctionStart", "panel.watchlist.Comment", "panel.watchlist.ReferencePrice",
                "panel.watchlist.RemainingQuantity", "panel.watchlist.RemainingQuantitySide", "panel.watchlist.Order", "panel.watchlist.MarketOrder",
                "panel.watchlist.ITAdvancedChart"
            };
        }

        /// <summary>
        /// Для сортировки
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public override string GetGroupKey(int i)
        {
            // Only the Type column (23) of an option instrument gets a group key. It is one of two
            // translated labels, chosen by whether PutCall differs from NoOption, and every other
            // column or instrument returns null.
            if (i == 23 && Instrument != null && Instrument.isOptionSymbol())
            {
                if (Instrument.PutCall != InstrumentTypeEnumExtention.OptionRight.NoOption)
                {
                    return Localization.Translate("panel.watchlist.Type.Option.Put");
                }
                else
                {
                    return Localization.Translate("panel.watchlist.Type.Option.Call");
                }
            }

            return null;
        }

        /// <summary>
        /// Возвращает тип данных для колонки
        /// </summary>
        /// <param name="columnIndex"></param>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Custom columns added beyond the built-in table have no entry here, so they are
            // compared as Double.
            if (columnIndex < columnDataTypes.Length)
            {
                return columnDataTypes[columnIndex];
            }
            else
            {
                return QuickTableComparingType.Double;
            }
        }


        /// <summary>
        /// Уникальный идентификатор
        /// </summary>
        public virtual string ItemId
        {
            get
            {
                return itemId;
            }
        }

        /// <summary>
        /// Количество колонок
        /// </summary>
        /// <returns></returns>
        public virtual int ColumnCount()
        {
            // Counts only the built-in columns; custom columns at higher indices are not included.
            return columns.Length;
        }// ColumnCount


        /// <summary>
        /// Добавить подписчика
        /// </summary>
        /// <param name="listener"></param>
        public void addItemListener(IItemListener listener)
        {
            // Adding a listener that is already registered has no effect, so each listener is
            // called once per update.
            if (listeners.Contains(listener) == false)
                listeners.Add(listener);
        }

        /// <summary>
        /// Удалить подписчика
        /// </summary>
        /// <param name="listener"></param>
        public void removeItemListener(IItemListener listener)
        {
            // Removing a listener that was never registered does nothing.
            if (listeners.Contains(listener) == true)
                listeners.Remove(listener);
        }

        /// <summary>
        /// Уведомить объекты подписанные на изменения
        /// </summary>
        public override void fireUpdate()
        {
            // After UnsubscribeInstrument sets IsDisposed, late events from the instrument no
            // longer reach listeners.
            if (IsDisposed)
            {
                return;
            }


            // Any update marks the row as having data, which lets the date and time labels show
            // values. ResolveInstrument depends on this order: it clears the flag again after its
            // seeding update when no real quote exists.
            hasData = true;
            IItemListener listener = null;
            try
            {

                // Notifies listeners in the order they were added. An exception from one listener
                // does not stop the remaining listeners from getting the update.
                for (int i = 0; i < listeners.Count; i++)
                {
                    listener = listeners[i];
                    try
                    {
                    // A listener that is a control created on another thread gets the update
                    // queued to its own thread through BeginInvoke. It then reads the row state
                    // when the queued call runs, not at this moment.
                    if (listener is Control && ((Control)listener).InvokeRequired)
                    {
                        ((Control)listener).BeginInvoke(new ItemUpdateHandler(listener.updateItem), new Object[] { this });
                    }
                    else
                    {
                        listener.updateItem(this);
                    }
                    }
                    catch { }
                }
            }
            catch { };
        }


        /// <summary>
        /// Значение в заданной колонке
        /// </summary>
        /// <param name="column"> 0 - код бумаги</param>
        /// <returns></returns>
        public virtual object getValue(int column)
        {
            // Indices past the built-in columns return the stored custom value. An index past the
            // table with no custom value falls through to the switch and ends in default,
            // returning 0.0.
            if (column >= columns.Length && CustomValues.ContainsKey(column))
            {
                return CustomValues[column];
            }

            //если не удастся получить, то будет String
            switch (column)
            {
                // Before ResolveInstrument finds an instrument, the name comes from the
                // description, or is empty text when that is null too.
                case 0: //Код инструмента
                    if (Instrument == null)
                    {
                        return (instrumentDescription != null ? instrumentDescription.InstrumentName : ""); ;
                    }
                    return Instrument.DisplayName;

                // Many cases here box an int 0 when no instrument is bound but a double otherwise,
                // so callers should not assume a single boxed numeric type per column.
                case 3: //Последняя цена
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getLastPrice(CurrentAccount, true), 0d) : 0);

                case 4: //LastSize
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getLastSize(Settings.GetDefaultSubsystem()), 0d) : 0);

                // Columns 5 and 6 return the same value: the last message time converted to local
                // time. getColumnLabel prints only the date for column 5 and only the time for
                // column 6, and DateTime.MinValue stands for no message yet.
                case 5: //Lastup - дата.
                    return (Instrument != null && Instrument.Level1.getLastMessageTime != DateTime.MinValue) ? Settings.DataTimeToLocal(Instrument.Level1.getLastMessageTime, Instrument.DataCache) : DateTime.MinValue;
                case 6: //Lastup - время.
                    return (Instrument != null && Instrument.Level1.getLastMessageTime != DateTime.MinValue) ? Settings.DataTimeToLocal(Instrument.Level1.getLastMessageTime, Instrument.DataCache) : DateTime.MinValue;


                case 8: //Спрос - цена
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getBid(CurrentAccount), 0d) : 0);
                case 9: //Спрос - размер
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getBidSize(Settings.GetDefaultSubsystem()), 0d) : 0);
                case 10: //Предложение - цена
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getAsk(CurrentAccount), 0d) : 0);
                case 11: //Предложение - размер
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getAskSize(Settings.GetDefaultSubsystem()), 0d) : 0);

                // A missing change reads as 0. getChange is evaluated once for the check and again
                // for the value.
                case 12: //Изменение
                    return (Instrument != null ? Instrument.Level1.getChange(CurrentAccount).HasValue? Instrument.Level1.getChange(CurrentAccount).Value : 0 : 0);
                case 13: //Изменение, %
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getChangePercent(CurrentAccount), 0d) : 0);
                case 14: //Сессия-Открытие
                    return (Instrument != null ? Utils.nullToZero(Instrument.InstrumentDayInfo.getOpen(CurrentAccount), 0d) : 0);
                case 15: //Сессия-Максимум
                    return (Instrument != null ? Utils.nullToZero(Instrument.InstrumentDayInfo.getHigh(CurrentAccount), 0d) : 0);
                case 16: //Сессия-Минимум
                    return (Instrument != null ? Utils.nullToZero(Instrument.InstrumentDayInfo.getLow(CurrentAccount), 0d) : 0);
                case 17: //Сессия-Предыдущая дневная цена закрытия
                    return (Instrument != null ? Utils.nullToZero(Instrument.InstrumentDayInfo.getClose(CurrentAccount), 0d) : 0);

                // Lot size is reported only for percent-quoted instruments; any other quoting
                // type, or no instrument, gives 0.
                case 18: //Лот
                    return Instrument != null? (Instrument.QuotingType == QuotingType.percent ? Instrument.LotSize : 0) : 0;

                case 19: //Экспирации
                    if (Instrument != null)
                    {
                        // An expiry counts only when its year is after 2000 and its month and day
                        // are positive; otherwise the column holds DateTime.MinValue.
                        if (Instrument.ExpDateReal.Year > 2000)
                        {
                            if (Instrument.ExpDateReal.Month > 0)
                            {
                                if (Instrument.ExpDateReal.Day > 0)
                                {
                                    return Settings.DataTimeToLocal(Instrument.ExpDateReal, Instrument.DataCache);
                                }
                            }
                        }
                        
                        return DateTime.MinValue;
                    }
                    else
                    {
                        // Without an instrument the stored contract parts are used, and a zero day
                        // falls back to the first of the month, so month 6 with day 0 gives day 1
                        // of month 6. A zero month or year gives DateTime.MinValue.
                        if (contractMonth > 0 && contractYear > 0)
                        {
                            if (contractDay > 0)
                            {
                                return new DateTime(contractYear, contractMonth, contractDay);
                            }
                            else
                            {
                                return new DateTime(contractYear, contractMonth, 1);
                            }
                        }
                        else
                        {
                            return DateTime.MinValue;
                        }
                    }
                // Both spread columns return -1 when no instrument is bound.
                case 20: //Спрэд-размер
                    return (Instrument != null ? Instrument.Level1.getSpread(CurrentAccount) : -1);
                case 21: //Спрэд-размер, %
                    return (Instrument != null ? Instrument.Level1.getSpreadPercent(CurrentAccount) : -1);
                case 22: //Описание
                    // Null or empty descriptions become empty text. getColumnLabel shows a
                    // synthetic-symbol label instead for synthetic instruments.
                    return ((string.IsNullOrEmpty(Instrument?.Description)) ? string.Empty : Instrument.Description);
                case 23: //Тип
                    if (Instrument != null)
                    {
                        return Utils.GetInstrumentSymbolType(Instrument);
                    }
                    return "";

                case 24:

                        return 0.0;

                case 25:
                    // Returns the raw last-update value from Level1, or 0 without an instrument.
                    return (Instrument != null ? Instrument.Level1.getLastUpdate : 0);
                case 26:
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getIndicativeAuctionPrice, 0d) : 0);
                case 27: //Операционный период
                    // With no instrument, the session column holds the translated general N/A
                    // text, so it is a string in both branches.
                    return Instrument == null ? Localization.Translate("general.N_A") : Instrument.ExchangeSessionName;
                case 28: //Статус торгов
                    return NumberFormatter.getTradingStatus(Instrument, Settings);
                // Any index without a case, including the hidden columns 1, 2, 7, 29, 30 and 32 to
                // 39, returns 0.0. In C# the position of default inside the switch does not
                // matter, and the cases after it are still matched.
                default:
                    return 0.0;
                case 31:
                    return (Instrument != null ? Utils.nullToZero(Instrument.InstrumentDayInfo.getCalculationPrice(), 0d) : 0);
                case 40: //Открытый интерес
                    // Open interest is shown only when positive. Zero, a negative value or missing
                    // day info gives 0, because the lifted comparison with null is false.
                    return (Instrument?.InstrumentDayInfo?.getOpenInterest() > 0) ? Instrument.InstrumentDayInfo.getOpenInterest() : 0;
                case 41: //Расчетная цена для фьючерсов
                    return (Instrument != null ? Utils.nullToZero(Instrument.InstrumentDayInfo.getSettlementPrice(), 0d) : 0);
                case 42: //Предыдущая расчетная цена для фьючерсов
                    return (Instrument != null ? Utils.nullToZero(Instrument.InstrumentDayInfo.getPreviousSettlementPrice(), 0d) : 0);
                case 43: //Цена закрытия
                    return (Instrument != null ? Utils.nullToZero(Instrument.InstrumentDayInfo.getClosePrice(CurrentAccount), 0d) : 0);

                case 44: //Биржа Рыночных Данных
                    return Instrument == null ? string.Empty : Instrument.MarketDataExchange;
                case 45: //Объем
                    return (Instrument != null ? Utils.nullToZero(Instrument.InstrumentDayInfo.getTotalTradedVolume(), 0d) : 0);
                case 46:
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getIndicativeAuctionVolume(Settings.GetDefaultSubsystem()), 0d) : 0);
                case 47:
                    return string.IsNullOrEmpty(Comment) ? string.Empty : Comment;
                case 48:
                    // Columns 48 to 51 box a double, using 0d when the instrument or the value is
                    // missing.
                    return (Instrument == null || Instrument.InstrumentDayInfo.getHigh13() == null) ? (object)0d : Instrument.InstrumentDayInfo.getHigh13().Value;
                case 49:
                    return (Instrument == null || Instrument.InstrumentDayInfo.getLow13() == null) ? (object)0d : Instrument.InstrumentDayInfo.getLow13().Value;
                case 50:
                    return (Instrument == null || Instrument.InstrumentDayInfo.getHigh26() == null) ? (object)0d : Instrument.InstrumentDayInfo.getHigh26().Value;
                case 51:
                    return (Instrument == null || Instrument.InstrumentDayInfo.getLow26() == null) ? (object)0d : Instrument.InstrumentDayInfo.getLow26().Value;
                case 52:
                    return (Instrument == null || Instrument.InstrumentDayInfo.getHigh52() == null) ? 0 : Utils.nullToZero(Instrument.InstrumentDayInfo.getHigh52(), 0d);
                case 53:
                    return (Instrument == null || Instrument.InstrumentDayInfo.getLow52() == null) ? 0 : Utils.nullToZero(Instrument.InstrumentDayInfo.getLow52(), 0d);
                case 54:
                    return (Instrument != null ? Utils.nullToZero(Instrument.InstrumentDayInfo.getAutomaticThresholdPrice(), 0d) : 0);
                case 55://Оборот
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getTradedValue, 0d) : 0);

                case 56://OffExchange Объём
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getOffExchangeVolume(Settings.GetDefaultSubsystem()), 0d) : 0);

                case 57://OffExchange Стоимость
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.getOffExchangeValue, 0d) : 0);

                case 58://Размер рынка
                    return Instrument == null ? string.Empty : Instrument.Level1.getNormalMarketSize;

                case 59://Лимит цен
                    return (Instrument != null ? Utils.nullToZero(Instrument.Limits.getLimitUp(), 0d) : 0);
                case 60:
                    return (Instrument != null ? Utils.nullToZero(Instrument.Limits.getLimitDown(), 0d) : 0);
                case 61://Начало аукциона
                    // Auction start is returned as stored in Level1, or DateTime.MinValue without
                    // an instrument.
                    return Instrument != null ? Instrument.Level1.CbAuctionStart : DateTime.MinValue;
                case 62://Окончание аукциона
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.AuctionEndTime;
                case 63://Средняя цена
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.AveragePrice, 0d) : 0);
                case 64://Суммарый спрос
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.TotalBuyQuantity, 0d) : 0);
                case 65://Мах открытый интерес
                    // Columns 65, 66 and 68 use long defaults (0L) and column 69 an int default,
                    // matching their Long and Int entries in columnDataTypes.
                    return (Instrument != null ? Utils.OrDefault(Instrument.Level1.HighOpenInterest, 0L) : 0L);
                case 66://Min открытый интерес
                    return (Instrument != null ? Utils.OrDefault(Instrument.Level1.LowOpenInterest, 0L) : 0L);
                case 67://Контрагент по сделки - цена
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.InitiatorPrice, 0d) : 0);
                case 68://Контрагент по сделки - объем
                    return (Instrument != null ? Utils.OrDefault(Instrument.Level1.InitiatorSize, 0L) : 0L);
                case 69://Контрагент по сделки - тип
                    return (Instrument != null ? Utils.IntOrDefault(Instrument.Level1.InitiatorType, 0) : 0);
                case 70://Время последней сделки
                    return (Instrument != null ? Utils.OrDefault(Instrument.Level1.LastTradedTime) : DateTime.MinValue);
                case 71://Объем предложений
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.TotalSellQuantity, 0d) : 0);

                case 72://Расчётный объём рынка
                    return (Instrument != null ? Utils.nullToZero(Instrument.Level1.CalculatedTradedValue, 0d) : 0);
                case 73://Номер аукциона
                    return (Instrument != null ? Utils.IntOrDefault(Instrument.Level1.AuctionNumber, 0) : 0);

                case 74://Статус аукциона
                    return (Instrument != null ? Utils.IntOrDefault(Instrument.Level1.AuctionStatus, 0) : 0);

                case 75:
                    // Reads an int field named "Token" through NumberFormatter and returns the
                    // nullable int when found, otherwise 0.
                    return Instrument != null && NumberFormatter.getSpecificInstrumentIntField(Instrument, "Token", out int? token) ? token : 0;

                case 76:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : NumberFormatter.getDailyPriceRange(Instrument);

                case 77:
                    // Columns 77 to 80 read named text fields of the instrument through
                    // NumberFormatter and return empty text when the field is missing.
                    return Instrument != null && NumberFormatter.getSpecificInstrumentField(Instrument, "Instrument name", out string instrumentName) ? instrumentName : string.Empty;

                case 78:
                    return Instrument != null && NumberFormatter.getSpecificInstrumentField(Instrument, "Market type", out string marketType) ? marketType : string.Empty;

                case 79:
                    return Instrument != null && NumberFormatter.getSpecificInstrumentField(Instrument, "Symbol", out string symbol) ? symbol : string.Empty;

                case 80:
                    return Instrument != null && NumberFormatter.getSpecificInstrumentField(Instrument, "Series", out string series) ? series : string.Empty;

                case 81:
                    // Falls back to 0 when no instrument is bound.
                    return Instrument?.Level1.RemainingQuantity ?? 0;

                case 82:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.RemainingQuantitySideStr;

                // Columns 83 to 85 have no cell value. Columns 83 and 84 get their header state
                // from SendOrderRequests, and column 85 is gated in GetColumnParams.
                case 83:
                case 84:
                case 85:

                    return null;

                //Биржа исполнения
                case 86:

                    // Trading exchange of the instrument, or empty text when unbound.
                    return Instrument == null ? string.Empty : Instrument.TradingExchange;

                case 87:
                    {
                        // Columns 87 to 89 return day-info values when an instrument is bound and
                        // the translated N/A text otherwise, so their boxed type differs between
                        // the two cases.
                        return Instrument?.InstrumentDayInfo.getTicksPreMarket() ?? Localization.Translate("panel.watchlist.NA");
                    }

                case 88:
                 {
                     return Instrument?.InstrumentDayInfo.getPostMarketClosePrice() ?? Localization.Translate("panel.watchlist.NA");
                    }

                case 89:
                    {
                        return Instrument?.InstrumentDayInfo.getTicksPostMarket() ?? Localization.Translate("panel.watchlist.NA");
                    }
                //Строка с ценой Limit Price Prot., начиная высоким и заканчивая низким значенем
                case 90:
                    // Null without an instrument or Level1; getColumnLabel has no case for this
                    // column, so its final fallback prints empty text.
                    return Instrument?.Level1?.strLPPHighLow();


                case 91:
                    // The funding rate comes from QtInstrumentExtensions using the current account
                    // and defaults to 0d.
                    return Instrument != null ? Utils.nullToZero(QtInstrumentExtensions.GetFundingRateValue(CurrentAccount, Instrument), 0d) : 0;
                case 92: 
                // Null when unbound; the label case for 92 uses its own string form.
                return Instrument?.Level1.GetNextFundingSettlement();
            }// switch
        }


        /// <summary>
        /// Строковое представление значения колонки
        /// </summary>
        /// <param name="column"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        public virtual string getColumnLabel(int column, out object o)
        {
            // A custom column needs an entry in CustomLabels for its stored label to be used, and
            // o is filled from CustomValues for the same index.
            if (column >= columns.Length && CustomLabels.ContainsKey(column))
            {
                o = CustomValues[column];
                return CustomLabels[column];
            }

            // The raw value is computed first for every column, even where the label ignores it,
            // because several cases below cast or format o.
            o = getValue(column);

            double ignoredPrice;


            switch (column)
            {
                case 0:
                    return (o == null) ? "" : o.ToString();
                case 3:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strLastPrice(CurrentAccount);
                case 4:
                    return Instrument == null || Instrument is SyntheticSymbol ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strLastSize(Settings.GetDefaultSubsystem());
                case 5:
                    DateTime lastDate = (DateTime)o;
                    // With hasData false, for example right after ResolveInstrument seeded an
                    // empty quote, the date label is N/A even if a time is known. A bound
                    // instrument recomputes the local time rather than reusing o.
                    return (!hasData || lastDate == DateTime.MinValue) ? Localization.Translate("general.N_A") : (Instrument == null ? lastDate.ToShortDateString() : Settings.DataTimeToLocal(Instrument.Level1.getLastMessageTime, Instrument.DataCache).ToShortDateString());
                case 6:
                    DateTime lastTime = (DateTime)o;
                    return (!hasData || lastTime == DateTime.MinValue) ? Localization.Translate("general.N_A") : (Instrument == null ? lastTime.ToLongTimeString() : Settings.DataTimeToLocal(Instrument.Level1.getLastMessageTime, Instrument.DataCache).ToLongTimeString());

                case 8:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strBid(CurrentAccount, out ignoredPrice);
                case 9:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strBidSize(Settings.GetDefaultSubsystem());
                case 10:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strAsk(CurrentAccount, out ignoredPrice);
                case 11:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strAskSize(Settings.GetDefaultSubsystem());
                case 12:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strChange(CurrentAccount);
                case 13:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strChangePercent(CurrentAccount, "F2");
                case 14:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.getOpenStr(CurrentAccount);
                case 15:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.getHighStr(CurrentAccount);
                case 16:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.getLowStr(CurrentAccount);
                case 17:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.getCloseStr(CurrentAccount);
                case 18:
                    // Lot label rules: futures show empty text, non-percent quoting uses Level1's
                    // own lot string, a synthetic symbol with LotSize -1 shows N/A, and otherwise
                    // the numeric LotSize is printed.
                    if (Instrument == null)
                    {
                        return Localization.Translate("panel.watchlist.NA");
                    }

                    if (Instrument.InstrType == InstrumentTypeEnum.Futures)
                    {
                        return String.Empty;
                    }

                    if ( Instrument.QuotingType != QuotingType.percent)
                    {
                        return Instrument.Level1.GetLotSize() ?? string.Empty;

                    }

                    if (Instrument is SyntheticSymbol && Instrument.LotSize == -1)
                    {
                        return Localization.Translate("panel.watchlist.NA");
                    }
                    return Instrument.LotSize.ToString();

                case 20:
                    // spreadTicks stays NaN when no instrument is bound, and NaN after the call
                    // selects N/A. Otherwise the spread text gets the translated ticks suffix, so
                    // "3" becomes "3 " followed by that suffix.
                    double spreadTicks = double.NaN;
                    string spreadText = Instrument == null ? null : Instrument.Level1.strSpread(CurrentAccount, out spreadTicks);
                    return double.IsNaN(spreadTicks) ? Localization.Translate("panel.watchlist.NA") : spreadText + " " + Localization.Translate("panel.watchlist.cell.ticks");
                case 21:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strSpreadPercent(CurrentAccount);
                case 25:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strLastUpdate;
                case 26:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strIndicativeAuctionPrice;
                case 31:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.getCalculationPriceStr();
                case 40:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.getOpenInterestStr();
                case 41:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strSettlementPrice();
                case 42:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strPrevSettlementPrice();
                case 43:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.getClosePriceStr(CurrentAccount);
                case 45:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strVolume(false);
                case 46:
                    return Instrument == null || Instrument is SyntheticSymbol ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strIndicativeAuctionVolume(Settings.GetDefaultSubsystem());

                case 48:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                    // The high/low columns expect a double in o. NaN or no instrument gives N/A,
                    // and any other value uses the instrument's price format.
                    if (Instrument == null || double.IsNaN((double)o))
                    {
                        return Localization.Translate("panel.watchlist.NA");
                    }

                    return Instrument.formatPrice((double)o, true);

                case 34:
                case 35:
                case 7:
                    // getValue has no case for columns 7, 34 and 35, so o is the default 0.0 here.
                    // A value of -1 would mean N/A; with a data cache the amount uses the
                    // instrument's volume format, otherwise plain text.
                    double volume = (double)o;
                    if (volume != -1)
                    {
                        if (Instrument != null && Instrument.DataCache != null)
                        {
                            return Utils.formatAmount(volume, PriceFormatter.getVolumeFormat(Instrument, volume, false, Utils.DefaultContext), null);
                        }
                        else
                        {
                            return String.Format("{0}", volume);
                        }
                    }
                    else
                    {
                        return Localization.Translate("panel.watchlist.NA");
                    }
                // Non-synthetic descriptions break out of the switch and are printed by the string
                // branch of the generic formatting below.
                case 22:
                    if (Instrument is SyntheticSymbol)
                    {
                        return Localization.Translate("panel.watchlist.SyntheticSymbol");
                    }
                    break;
                case 54:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.getAutomaticThresholdPriceStr();
                case 55:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strTradedValue;

                case 56:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strOffExchangeVolume(Settings.GetDefaultSubsystem());

                case 57:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strOffExchangeValue;

                case 58:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.getNormalMarketSize;

                case 59:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Limits.getLimitUpStr();
                case 60:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Limits.getLimitDownStr();
                case 61:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.strCbAuctionStart(Settings);
                case 62:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.AuctionEndTime;
                case 63:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrAveragePrice;
                case 64:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrTotalBuyQuantity;
                case 65:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrHighOpenInterest;
                case 66:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrLowOpenInterest;
                case 67:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrInitiatorPrice;
                case 68:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrInitiatorSize;
                case 69:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrInitiatorType;
                case 70:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrLastTradedTime;
                case 71:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrTotalSellQuantity;
                case 72:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrCalculatedTradedValue;
                case 73:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrAuctionNumber;

                case 74:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.StrAuctionStatus;
                case 75:
                    return Instrument != null && NumberFormatter.getSpecificInstrumentIntField(Instrument, "Token", out int? token) ? token.ToString() : string.Empty;

                case 76:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : NumberFormatter.getDailyPriceRange(Instrument);

                case 77:
                    return Instrument != null && NumberFormatter.getSpecificInstrumentField(Instrument, "Instrument name", out string instrumentName) ? instrumentName : string.Empty;

                case 78:
                    return Instrument != null && NumberFormatter.getSpecificInstrumentField(Instrument, "Market type", out string marketType) ? marketType : string.Empty;

                case 79:
                    return Instrument != null && NumberFormatter.getSpecificInstrumentField(Instrument, "Symbol", out string symbol) ? symbol : string.Empty;

                case 80:
                    return Instrument != null && NumberFormatter.getSpecificInstrumentField(Instrument, "Series", out string series) ? series : string.Empty;

                case 81:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.RemainingQuantityStr;

                case 29:
                case 30:
                case 37:
                case 39:
                    // getValue returns the default 0.0 for these columns. A value of -1 maps to
                    // N/A, and other prices use the instrument's price format, or plain ToString
                    // without an instrument.
                    double price = (double)o;
                    if (price != -1)
                    {
                        String priceText = "";
                        if (Instrument != null)
                        {
                            priceText = Instrument.formatPrice(price, true);
                        }
                        else
                        {
                            priceText = o.ToString();
                        }

                        return priceText;
                    }
                    else
                    {
                        return Localization.Translate("panel.watchlist.NA");
                    }


                case 36:
                case 38:

                    // These columns always show two decimals, and a value that is not a double
                    // shows 0.00.
                    if (o is Double)
                    {
                        return ((Double)o).ToString("F2");
                    }

                    return ((Double)(0)).ToString("F2");
                // A bound synthetic symbol shows N/A. Other bound instruments format the DateTime
                // from getValue, which is MinValue when the expiry failed the checks there.
                case 19: //Время экспирации
                    if (Instrument != null)
                    {
                        if (Instrument is SyntheticSymbol)
                        {
                            return Localization.Translate("panel.watchlist.NA");
                        }


                        return Utils.ExpirationDateToString((DateTime)o);
                    }
                    // An unbound row shows a built expiry only when the stored contract year is
                    // the current year or later; earlier or zero years give the no-expiry text.
                    // The instrument passed on this path is null.
                    if (contractYear >= Utils.Now().Year)
                    {
                        return NumberFormatter.BuildOrderExpirationDate(Instrument, contractDay, contractMonth, contractYear);
                    }
                    return Localization.Translate("panel.watchlist.No expiry date");
                case 47:
                    // Line breaks are flattened so a multi-line comment fits one cell.
                    return string.IsNullOrEmpty(Comment) ? string.Empty : Comment.Replace('\n', ' ').Replace('\r', ' ');
                case 91:
                    return Instrument == null ? Localization.Translate("panel.watchlist.NA") : Instrument.Level1.GetSpreadedFundingRateValueString(CurrentAccount);
                case 92:
                    return Instrument?.Level1.StrNextFundingSettlement ?? Localization.Translate("panel.watchlist.NA");
            } //switch

            // Generic formatting for columns without a label case, chosen by the runtime type of
            // o. Strings print as they are; int, long and double use the instrument's price format
            // when bound; DateTime uses the default ToString; null prints as empty text.
            if (o is string)
            {
                return (o == null) ? "" : o.ToString();
            }

            if (o is long)
            {
                return (Instrument != null) ? Instrument.formatPrice((long)o) : o.ToString();
            }

            if (o is int)
            {
                return (Instrument != null) ? Instrument.formatPrice((int)o) : o.ToString();
            }

            if (o is double)
            {
                // Unbound doubles get four decimals in the current culture, so 0.0 prints as
                // 0.0000.
                return (Instrument != null) ? Instrument.formatPrice((double)o, true) : ((double)o).ToString("F4");
            }

            if (o is DateTime)
            {
                return ((DateTime)o).ToString();
            }

            return (o == null) ? "" : o.ToString();
        }

        /// <summary>
        /// Новая котировка
        /// </summary>
        /// <param name="mess"></param>
        public void newQuote(com.TalnoNor.Trading.message.QuoteMessage mess)
        {
            // Null messages are ignored.
            if (mess == null)
            {
                return;
            }
            // Only type 1 marks the row as having data. Type 4 is kept separately and does not
            // touch hasData.
            if (mess.Type == 1)
            {
                lastQuote1 = (com.TalnoNor.Trading.message.Quote1Message)mess;
                hasData = true;
            }
            else
            {
                if (mess.Type == 4)
                {
                    lastQuote3 = (com.TalnoNor.Trading.message.Quote3Message)mess;
                }
            }
            // Types 16 and 32 are not stored but still notify listeners. Every type other than 1,
            // 4, 16 and 32 is dropped without notifying.
            if (mess.Type == 1 || mess.Type == 4 || mess.Type == 16 || mess.Type == 32)
            {
                fireUpdate();
            }
        }

        /// <summary>
        /// Handles the instrument's NewQuote and auction-start change events by rereading the
        /// latest valid quote and routing it through newQuote. These events therefore update
        /// listeners only when such a quote exists and is of a type newQuote reacts to.
        /// </summary>
        void referenceChanged()
        {
            if (Instrument != null)
            {
                var lastQuote = Instrument.GetLastQuote(QuoteValid.valid);

                if (lastQuote != null)
                    newQuote(lastQuote);
            }
        }

        /// <summary>
        /// Session name changes notify listeners directly, without reading a quote.
        /// </summary>
        void exchangeSessionChanged()
        {
            fireUpdate();
        }

        /// <summary>
        /// Обновление инструмента
        /// </summary>
        protected void UpdateContractMonth()
        {
            // Copies the day, month and year from ContractMonthDate. Synthetic continuous
            // instruments and unbound rows keep the values already stored.
            if (Instrument != null)
            {
                if (Instrument.InstrType != InstrumentTypeEnum.SyntheticContinuous)
                {
                    contractDay = Instrument.ContractMonthDate.Day;
                    contractMonth = Instrument.ContractMonthDate.Month;
                    contractYear = Instrument.ContractMonthDate.Year;
                }
            }
        }

        /// <summary>
        /// Получить строчное представление
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Instrument == null ? "<Empty>" : Instrument.DisplayName;
        }

        /// <summary>
        /// Поиск инструмента
        /// </summary>
        public void ResolveInstrument(SearchType searchInstrumentType )
        {
            // The whole resolve runs inside a catch-all. A failed lookup or subscription leaves
            // the row with whatever state it reached, and nothing is raised to the caller.
            try
            {
                var inst = InstrumentInfo;
                Quote3Message lastTrade = null;

                // Handlers on the previous instrument are removed first so that resolving again
                // does not stack duplicates. Removing with new delegate instances works because
                // delegate equality compares target and method.
                if (Instrument != null)
                {
                    if (Instrument is SyntheticSymbol)
                    {
                        var ssInstrument = Instrument as SyntheticSymbol;
                        ((IAllowedInstrumentSource)ssInstrument).UnsubscribeAllowedInstrument(new AllowedInstrumentListener(OnInstrumentDescriptionChanged));
                    }

                    Instrument.NewQuote -= new Action(referenceChanged);
                    Instrument.Level1.OnCbAuctionStartChanged -= new Action(referenceChanged);
                    Instrument.ExchangeSessionNameUpdated -= new Action(exchangeSessionChanged);
                }

                if (searchInstrumentType == SearchType.ById)
                {
                    // Looks up by tradable id and route id. The assignment goes through the
                    // Instrument setter, which moves the Update handler.
                    Instrument = Session.AppContext.GetInstance().Core.GetInstrumentCache().GetInstrumentByTradableIdRouteId(inst.TradableId, inst.RouteId);

                    // If nothing matches and the tradable id is a continuous one, the first
                    // instrument with the same instrument id that is a continuous contract is
                    // used.
                    if (Instrument == null && InstrumentDescription.IsContiniousTradableId(inst.TradableId))
                    {
                        Instrument = Session.AppContext.GetInstance().Core.GetInstrumentCache().GetInstrumentsByInstrumentId(inst.InstrumentId).FirstOrDefault(instr => instr.IsContiniousContract);
                    }
                }
                else if (searchInstrumentType == SearchType.ByDescription)
                {
                    // This search casts the cache to DescriptionCache; a failed cast ends up in
                    // the outer catch.
                    Instrument = ((DescriptionCache)Session.AppContext.GetInstance().Core.GetInstrumentCache()).GetByDescription(inst);
                }
                else if (searchInstrumentType == SearchType.ByDisplayName)
                {
                    // Candidates sharing the display name are sorted with InstrumentNameComparer;
                    // an exact display-name match is preferred, and the first sorted entry is the
                    // fallback. An empty list leaves Instrument as it was before this call.
                    List<Instrument2> list = Session.AppContext.GetInstance().Core.GetInstrumentCache().GetInstrumentsByDisplayName(InstrumentInfo.InstrumentName);
                    list.Sort(new InstrumentNameComparer(InstrumentInfo.InstrumentName));
                    if (list.Count > 0)
                    {
                        Instrument = list.Find((instr) => { return instr.DisplayName == InstrumentInfo.InstrumentName; });
                        if (Instrument == null)
                        {
                            Instrument = list[0];
                        }
                        instrumentDescription = Instrument.InstrumentDescription;
                        
                    }


                }

                // A bound instrument seeds the row from its last valid quote, or from the data
                // cache's quote store when there is none, and also fetches the last trade for its
                // description.
                if (Instrument != null)
                {
                    instrumentDescription = Instrument?.InstrumentDescription;
                    lastQuote1 = Instrument.GetLastQuote(QuoteValid.valid);
                    if (lastQuote1 == null)
                    {
                        if (Instrument.DataCache?.GetQuoteStore() != null)
                        {
                            lastQuote1 = Instrument.DataCache.GetQuoteStore().GetLastLevel1Quote(Instrument);
                        }
                    }
                    lastTrade = Instrument.DataCache?.GetQuoteStore()?.GetLastTrade(Instrument?.InstrumentDescription);
                }
                else
                {
                    lastQuote1 = null;
                    lastTrade = null;
                }

                // In order book mode every row is visible. Otherwise the row is visible only when
                // it is bound and the instrument is not hidden by the route mode setting.
                IsVisible = PositionsContext.IsOrderBookMode || Instrument != null && !Instrument.InvisibleByUpdateHideRouteMode;

                // The table is told about the quote before the listeners are updated below.
                Table?.OnQuoteReceived(this);

                // When no quote is found, an empty Quote1Message is fed through newQuote and
                // fireUpdate so listeners still draw the row. hasData is then cleared because
                // fireUpdate set it, so the date and time columns show N/A until the next update.
                if (lastQuote1 == null)
                {
                    lastQuote1 = new com.TalnoNor.Trading.message.Quote1Message();


                    
                    
                    UpdateContractMonth();
                    newQuote(lastQuote1);
                    fireUpdate();

                    hasData = false;
                }
                else
                {
                    // UpdateContractMonth runs before the update so the expiry columns see the new
                    // contract parts.
                    UpdateContractMonth();

                    newQuote(lastQuote1);
                    fireUpdate();
                }

                // The last trade is replayed after the level-1 quote, so it is processed last;
                // newQuote stores it only if its type is 4.
                if (lastTrade != null)
                {
                    newQuote(lastTrade);
                }

                // Subscriptions are set up only after seeding, so live events come after the
                // stored snapshot has been applied. The quote subscription is made only when the
                // instrument has a data cache.
                if (Instrument != null)
                {
                    if (Instrument.DataCache != null)
                    {
                        Instrument?.SubscribeListener(this, SubscriptionContext.Quote, SubscriptionMode.Default);
                    }

                    if (Instrument is SyntheticSymbol)
                    {
                        var syntheticSymbol = Instrument as SyntheticSymbol;
                        ((IAllowedInstrumentSource)syntheticSymbol).SubscribeAllowedInstrument(new AllowedInstrumentListener(OnInstrumentDescriptionChanged));
                    }
                    // NewQuote and auction-start changes both go through referenceChanged. These
                    // are the same handlers removed at the start of this method and in
                    // UnsubscribeInstrument.
                    Instrument.NewQuote += new Action(referenceChanged);
                    Instrument.Level1.OnCbAuctionStartChanged += new Action(referenceChanged);
                    Instrument.ExchangeSessionNameUpdated += new Action(exchangeSessionChanged);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Отпишемся от обновлений
        /// </summary>
        public void UnsubscribeInstrument()
        {
            // Teardown runs inside a catch-all, so a failure at one step skips the remaining
            // detach steps without reporting it.
            try
            {
                // The row is marked disposed first, so fireUpdate drops any event still in flight
                // while the handlers are being removed.
                IsDisposed = true;
                if (Instrument != null && Instrument.DataCache != null)
                {
                    // The quote listener stays subscribed when the instrument is a NumberFormatter
                    // flagged IsUnderlyingAssetForFunding. Every other instrument with a data
                    // cache is unsubscribed.
                    if (!(Instrument is NumberFormatter && ((NumberFormatter)Instrument).IsUnderlyingAssetForFunding))
                    {
                        Instrument?.UnsubscribeListener(this, SubscriptionContext.Quote, SubscriptionMode.Default);
                    }
                }
                if (Instrument is SyntheticSymbol)
                {
                    var ssInstrument = Instrument as SyntheticSymbol;
                    ((IAllowedInstrumentSource)ssInstrument).UnsubscribeAllowedInstrument(new AllowedInstrumentListener(OnInstrumentDescriptionChanged));
                }

                if (Instrument != null)
                {
                    Instrument.NewQuote -= new Action(referenceChanged);
                }
                if (Instrument != null)
                {
                    Instrument.Level1.OnCbAuctionStartChanged -= new Action(referenceChanged);
                }
                if (Instrument != null)
                {
                    Instrument.ExchangeSessionNameUpdated -= new Action(exchangeSessionChanged);
                }
                // The Update handler added by the Instrument setter is removed here as well, but
                // the field keeps its instrument reference.
                if (instrument != null)
                {
                    instrument.Update -= new EventHandler(OnInstrumentUpdate);
                }


            }
            catch { };

        }

        /// <summary>
        /// Получить параметры колонки
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public virtual ColumnParams GetColumnParams(int i)
        {
            // Each call sets MenuIndex from menuOrder and, for some indices, Hidden and Available
            // on the table entry before returning it.
            ColumnParams ret = columns[i];
            ret.MenuIndex = GetMenuIndex(ret.HeaderKey);

            switch (i)
            {
                // These columns start hidden: 1, 2, 29, 30, 32, 33 and 36 to 39 here, and the
                // volume columns 7, 34 and 35 in the next group.
                case 1: //Company
                case 2: //рынок
                case 29:
                case 30:
                case 32:
                case 33:
                case 36:
                case 37:
                case 38:
                case 39:
                    {
                        ret.Hidden = true; break;
                    }
                case 34: //Объем
                case 35: //Объем
                case 7: //Объем
                    {
                        ret.Hidden = true; break;
                    }
                case 85:
                    // Column 85 is offered only when an advanced chart provider exists, both gate
                    // strings are non-empty, and the user's extended fields, as a
                    // Dictionary<string, string>, map allowKey to exactly allowValue. A missing
                    // account, user or field, or a different value, keeps it off.
                    var addColumnKeyValueExists = (PositionsContext.AdvancedChartProvider != null && !string.IsNullOrEmpty(allowKey) && !string.IsNullOrEmpty(allowValue));

                    if (addColumnKeyValueExists)
                    {
                        addColumnKeyValueExists = CurrentAccount?.User?.UserExtendedFields is Dictionary<string, string> userExtendedFields && userExtendedFields.TryGetValue(allowKey, out string userExtendedFieldValue) ? userExtendedFieldValue == allowValue : false;
                    }

                    // The same result sets both flags, so the column is either hidden and
                    // unavailable or shown and available.
                    ret.Hidden = !addColumnKeyValueExists;

                    ret.Available = addColumnKeyValueExists;

                    break;
                default:
                    {
                        break;
                    }
            } // switch
            return ret;
        }

        /// <summary>
        /// True for every row. MenuIndex, set in GetColumnParams, gives each column's place in the
        /// menu.
        /// </summary>
        public bool NeedSortMenu
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the header's position in menuOrder, for example 0 for
        /// "panel.watchlist.Instrument". A header not listed, such as "panel.watchlist.High13",
        /// gets 1000, which places it after every listed header.
        /// </summary>
        public int GetMenuIndex(string headerKey)
        {
            if (menuOrder.Contains(headerKey))
            {
                return menuOrder.IndexOf(headerKey);
            }
            else
            {
                return 1000;
            }
        }

        /// <summary>
        /// Dispose only runs UnsubscribeInstrument, so a disposed row stops notifying listeners.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeInstrument();
        }

        /// <summary>
        /// Обновляет доступность кнопок заявок
        /// </summary>
        public void SendOrderRequests()
        {
            // Does nothing for an unbound row.
            if (Instrument != null)
            {
                // Gets the header state entries for columns 83 and 84, which receive their Enabled
                // flag and tooltip from the two validations below.
                var actionGross = Table.HeaderState[83, true];
                var actionVol = Table.HeaderState[84, true];

                // Two long-side validation requests are built for the instrument, each with its
                // own numeric code and no order attached. Each result drives one header button.
                var reqLongGross = new ValidationRequest(null, Instrument, 10030, Utils.DefaultContext);
                reqLongGross.SetForLong(true);
                var actionLG = OrderValidator.RequestPositiveLongShort(reqLongGross);

                var reqLongVol = new ValidationRequest(null, Instrument, 10031, Utils.DefaultContext);
                reqLongVol.SetForLong(true);
                var actionLV = OrderValidator.RequestPositiveLongShort(reqLongVol);

                actionGross.Enabled = !actionLG.ActionIsForbidden;
                // A tooltip is set only when the action is forbidden, explaining why the button
                // is disabled. An allowed action gets no tooltip.
                actionGross.ToolTip = actionLG.ActionIsForbidden ? actionLG.GetErrorToolTip() : null;

                // The second header follows the same rule, using the second validation result.
                actionVol.Enabled = !actionLV.ActionIsForbidden;
                actionVol.ToolTip = actionLV.ActionIsForbidden ? actionLV.GetErrorToolTip() : null;
                return;
            }
        }
    }
}
