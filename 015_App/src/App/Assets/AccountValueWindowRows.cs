/*
 * Supplies two kinds of quick-table rows: a four-column name/value row with hidden Group and
 * SortIndex columns, and a market-depth row that shows a quote message, an aggregated Level2
 * entry, or account-position data. Each row class pairs a COLUMN_PARAMS array with a TYPES array
 * indexed by column, so GetColumnParams and GetDataType must stay aligned with the switch cases in
 * getValue and getColumnLabel. getColumnLabel first calls getValue and then formats the raw value,
 * so the raw type returned for a column decides what the label code may cast it to. Columns past
 * the configured list are served from extraValues and extraLabels.
 */
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using AccountsUi;
using Calendar;
using Contracts;
using HotKeys;
using Localization;

namespace App.Assets
{
    public partial class AccountDetailsRow : ItemBase, IQuickTableItem
    {
        /// <summary>
        /// Comparison kind per column, indexed like COLUMN_PARAMS; the entry for column 1 is
        /// bypassed because GetDataType returns the row's ComparingType there.
        /// </summary>
        private static QuickTableComparingType[] TYPES = new QuickTableComparingType[]
        {
            QuickTableComparingType.DEFAULT,
            QuickTableComparingType.DEFAULT,
            QuickTableComparingType.DEFAULT,
            QuickTableComparingType.INT
        };

        /// <summary>
        /// Name and Value are the visible columns; GetColumnParams forces Group and SortIndex
        /// hidden, but getValue still returns their data, and SortIndex compares as INT.
        /// </summary>
        static ColumnParams[] COLUMN_PARAMS = new ColumnParams[]
        {
            new ColumnParams("AccountDetailesPanel.quickTable.Name", 200, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("AccountDetailesPanel.quickTable.Value", 300, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("Group", 80, ColumnAlignment.LEFT, false, false, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("SortIndex", 80, ColumnAlignment.LEFT, false, false, true, false, false, 0.0, 30, ColumnFormat.Default, true)
        };

        /// <summary>
        /// Builds a row without session settings; control type 3 is the value that
        /// WrapperRowOperator in VerticalApplicationPanel skips when attaching a cell control, and
        /// the group starts as General with an empty value.
        /// </summary>
        public AccountDetailsRow() : base(null)


        {
            this.DynPropertyControltype = 3;
            this.RowValue = string.Empty;
            this.GroupStr = "General";
        }

        /// <summary>
        /// rowKey serves as both the displayed name and the key; the defaults set first are then
        /// overwritten by the arguments, so a null RowValue or GroupStr passed in replaces them.
        /// </summary>
        public AccountDetailsRow(string id, string rowKey, string RowValue, string GroupStr,int SortIndex, SessionSettings sessionSettings) : base(sessionSettings)


        {
            this.DynPropertyControltype = 3;
            this.RowValue = string.Empty;
            this.GroupStr = "General";
            this.id = id;
            this.RowName = rowKey;
            this.RowKey = rowKey;
            this.RowValue = RowValue;
            this.GroupStr = GroupStr;
            this.SortIndex = SortIndex;
        }


        public string ItemId
        {
            get { return id; }
        }

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        public QuickTableComparingType ComparingType
        {
            get { return comparingType; }
            internal set { comparingType = value; }
        }

        public int ColumnCount()
        {
            return COLUMN_PARAMS.Length;
        }

        public void addItemListener(IItemListener listener) { }
        public void removeItemListener(IItemListener listener) { }
        /// <summary>
        /// Column 1 shows VariableValue when one is set and falls back to RowValue; any exception
        /// is logged and, like an unknown column index, yields an empty string rather than null.
        /// </summary>
        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        return this.RowKey;
                    case 1:
                        return (this.VariableValue != null)
                        ? this.VariableValue
                        : this.RowValue;
                    case 2:
                        return GroupStr;
                    case 3:
                        return SortIndex;
                }
            }
            catch (Exception e)
            {
                e.log();
            }
            return "";
        }
        /// <summary>
        /// The out parameter always receives getValue's result, but the label for column 1 comes
        /// straight from RowValue, so a VariableValue reaches only the out parameter; null values
        /// become empty text.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            switch (column)
            {
                case 1:
                    return (this.RowValue != null) ? this.RowValue : "";
                case 4:
                    return string.Empty;
                default:
                    if (o == null) return "";
                    return o.ToString();
            }
        }

        /// <summary>
        /// Column 1 sorts by the ComparingType set on this row; the other known columns use TYPES,
        /// and any index past it compares as DOUBLE.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex == 1)
                return ComparingType;
            if (columnIndex < TYPES.Length)
                return TYPES[columnIndex];
            else
                return QuickTableComparingType.DOUBLE;
        }

        /// <summary>
        /// Group and SortIndex are marked hidden every time they are requested, whatever the array
        /// entry says.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            ColumnParams res = COLUMN_PARAMS[i];
            if (i == 2 || i == 3)
                res.ColumnHidden = true;
            return res;
        }
    }

    public partial class Level2QuoteRow : ItemBase, IQuickTableItem
    {
        /// <summary>
        /// Setting a quote copies its size into Size, and clearing it resets Size to 1; getValue
        /// and getColumnLabel check this field before they look at Level2.
        /// </summary>
        public Quote2Message Quote
        {
            get { return quoteMessage; }
            set
            {
                quoteMessage = value;
                if (quoteMessage != null)
                {
                    Size = quoteMessage.Size;
                }
                else
                    Size = 1;
            }
        }

        public override Instrument2 GetCurrentInstrument()
        {
            return Instrument;
        }

        /// <summary>
        /// Only a changed instrument updates LotSize and the exp2 rounding step used by columns 9
        /// and 10; a null instrument resets LotSize to 1 but leaves exp2 as it was.
        /// </summary>
        public Instrument2 Instrument
        {
            get { return instrument; }
            set
            {
                if (instrument != value)
                {
                    instrument = value;
                    if (instrument != null)
                    {
                        LotSize = instrument.LotSize;
                        exp2 = AppContext2.AppContext.CurrentUser().DataCache.DCache.PriceRoundingStep(instrument.Exp2);
                    }
                    else
                        LotSize = 1;
                }
            }
        }

        public double QuoteSize
        {
            get { return Size; }
        }

        #region .ctor

        /// <summary>
        /// Uses the current user's session settings.
        /// </summary>
        public Level2QuoteRow()
            : this(AppContext2.AppContext.CurrentUser().getSessionSettings
            ())
        {

        }

        /// <summary>
        /// Each new row takes the next value of the shared static counter as its id, so ids run
        /// "1", "2", ... in creation order; Index starts at -1 and LotSize and Size start at 1.
        /// </summary>
        public Level2QuoteRow(SessionSettings sett)
            : base(sett)
        {
            LotSize = 1;
            Size = 1;
            Index = -1;
            nextId++;
            id = nextId.ToString();
        }
        #endregion

        public string ItemId
        {
            get { return id; }
        }

        public virtual int ColumnCount()
        {
            return COLUMN_PARAMS.Length;
        }

        public void addItemListener(IItemListener listener) { }
        public void removeItemListener(IItemListener listener) { }
        /// <summary>
        /// Columns beyond COLUMN_PARAMS that have an extra label return that label and its extra
        /// value directly. Otherwise the raw value from getValue is formatted by whichever source
        /// is present, the quote message first and then the Level2 entry; columns that neither
        /// switch handles fall back to the value's ToString or an empty string.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            if (column >= COLUMN_PARAMS.Length && extraLabels.ContainsKey(column))
            {
                value = extraValues[column];
                return extraLabels[column];
            }
            else
            {
                value = getValue(column);
            }
            if (quoteMessage != null)
            {
                switch (column)
                {
                    // The price text depends on the quote type: MMMQUOTE formats its price,
                    // AUCTIONQUOTE shows the instrument's indicative auction price with a
                    // localized suffix (or "-" when it is NaN), and SESSIONMMQUOTE shows "-".
                    case 1:
                        if (quoteMessage.QuoteType == Leve2QuoteType.MMMQUOTE)
                        {
                            return instrument.formatPrice(quoteMessage.Price, true);
                        }
                        else if (quoteMessage.QuoteType == Leve2QuoteType.AUCTIONQUOTE)
                        {
                            return double.IsNaN(Instrument.Level1.getIndicativeAuctionPrice) ? "-" :
                                Instrument.Level1.strIndicativeAuctionPrice + " " + "panel.level2.Auction".Localized();
                        }
                        else if (quoteMessage.QuoteType == Leve2QuoteType.SESSIONMMQUOTE)
                        {
                            return "-";
                        }
                        else
                            return "invalid quote type";
                    case 2:
                        // Size is formatted with this row's lots mode and rounding settings.
                        return FormatSize(Size, mdLotsMode, roundedPrecision, roundedPrecisionValue, instrument);
                    case 3:
                        // These casts expect getValue to return a DateTime or double for the
                        // column; a different type throws InvalidCastException.
                        return ((DateTime)value).ToLongTimeString();
                    case 4:
                        return instrument.formatPricePrecision(AveragePriceBorder);
                    case 5:
                        return instrument.DataCache.tryFormatCurrency(instrument, (double)value, DateFormatter.PanelShowAsLots(),
                                Utils.roundUpToWhole);
                    // In lots mode, the value from getValue (already divided by LotSize) is
                    // formatted as a currency amount; otherwise the day volume is truncated to an
                    // integer and formatted as a price.
                    case 8:
                        if (AppContext2.AppContext.CurrentUser().getSessionSettings().PanelShowAsLots())
                            return instrument.DataCache.tryFormatCurrency(instrument, (double)value, DateFormatter.PanelShowAsLots(),
                                Utils.roundUpToWhole);
                        return instrument.formatPrice((int)quoteMessage.DayTradeVolume);
                    case 9:
                        // The contract-currency value is shown only for MMMQUOTE quotes, rounded
                        // by exp2; other quote types show "-".
                        if (quoteMessage.QuoteType == Leve2QuoteType.MMMQUOTE)
                            return exp2.formatPrice((double)value);
                        return "-";
                    case 10:
                        return exp2.formatPrice((double)value);
                    case 11:
                        // The age in milliseconds from getValue becomes hours, minutes and
                        // seconds; for example, 3725000 ms gives 01:02:05.
                        return TimeSpan.FromMilliseconds(Convert.ToDouble(value)).ToString("hh\\:mm\\:ss");
                    case 12:
                        return quoteMessage.NumberOfOrders.ToString();
                }
            }
            else if (Level2 != null)
            {
                switch (column)
                {
                    // For a row with only a Level2 entry, these columns show "-".
                    case 0:
                    case 4:
                    case 5:
                    case 6:
                    case 8:
                    case 9:
                    case 10:
                        return "-";
                    case 1:
                        // The ask/bid price is rounded to the instrument's precision before
                        // formatting.
                        return instrument.formatPrice(Math.Round(Level2.AskBid, Instrument.getPrecision()), true);
                    case 2:
                        // Level2.Size is multiplied by LotSize here, and FormatSize divides by
                        // LotSize again in lots mode; for example, size 3 with lot size 100 gives
                        // 300 in share mode and 3 in lots mode.
                        return FormatSize(Level2.Size * instrument.LotSize, mdLotsMode, roundedPrecision, roundedPrecisionValue, instrument);
                    case 3:
                        return ((DateTime)value).ToLongTimeString();
                }
            }
            if (value != null)
                return value.ToString();
            else
                return "";
        }

        /// <summary>
        /// Returns null without an instrument and uses the portfolio formatter for portfolios.
        /// Otherwise an explicit AsLots or AsShares mode overrides the session's show-as-lots
        /// setting. With RoundedPrecision the number is printed with a fixed count of decimals; for
        /// example, 250 shares, lot 100, precision 2 in lots mode gives "2.50". Without it, share
        /// mode goes through tryFormatCurrency and lots mode is decided below.
        /// </summary>
        public static string FormatSize(double size, LotsMode mdLotsMode, bool RoundedPrecision,
           int RoundedPrecisionValue, Instrument2 Instrument)
        {
            if (Instrument == null)
            {
                return null;
            }
            if (Instrument is IPortfolio)
            {
                return PortfolioLevel1Calculator.getFormatVolumePortfolio(size);
            }
            double tmpSize = size;

            bool isLots = AppContext2.AppContext.CurrentUser().getSessionSettings().PanelShowAsLots();
            if (mdLotsMode == LotsMode.AsLots)
                isLots = true;
            else if (mdLotsMode == LotsMode.AsShares)
                isLots = false;
            string volume = "";

            if (isLots)
            {
                if (RoundedPrecision)
                {
                    size = tmpSize / Instrument.LotSize;
                    volume = size.ToString("F" + RoundedPrecisionValue);
                }
                else
                {
                    size = tmpSize / Instrument.LotSize;
                    // Compares the lot count with the one computed from the size truncated to an
                    // integer. When it is larger, the lot count goes through tryFormatCurrency
                    // with rounding up; otherwise it is truncated to an int and formatted with
                    // formatPrice.
                    if (Math.Abs(size) > (int)tmpSize / Instrument.LotSize)
                    {
                        volume = Instrument.DataCache.tryFormatCurrency(Instrument, size, isLots, Utils.roundUpToWhole);
                    }
                    else
                        volume = Instrument.formatPrice((int)size);
                }
            }
            else
            {
                size = tmpSize;
                if (RoundedPrecision)
                {
                    volume = size.ToString("F" + RoundedPrecisionValue);
                }
                else
                {
                    volume = Instrument.DataCache.tryFormatCurrency(Instrument, tmpSize, isLots, Utils.roundUpToWhole);
                }
            }
            return volume;
        }

        /// <summary>
        /// Extra columns come first, and a row without an instrument is served entirely by
        /// getValueAccountPosition. After that the quote message, if set, takes precedence over
        /// Level2, and any column that neither switch returns falls through to
        /// getValueAccountPosition.
        /// </summary>
        public object getValue(int column)
        {
            if (column >= COLUMN_PARAMS.Length && extraValues.ContainsKey(column))
            {
                return extraValues[column];
            }
            else if (Instrument == null)
            {
                return getValueAccountPosition(column);
            }
            if (quoteMessage != null)
            {
                switch (column)
                {
                    case 0:
                        return MPID;
                    case 1:
                        return Math.Round(quoteMessage.Price, Instrument.getPrecision());
                    // Lots mode divides Size by LotSize (500 shares at lot 100 gives 5); an
                    // explicit mdLotsMode overrides the session setting.
                    case 2:
                        bool isLots = AppContext2.AppContext.CurrentUser().getSessionSettings().PanelShowAsLots();
                        if (mdLotsMode == LotsMode.AsLots)
                            isLots = true;
                        else if (mdLotsMode == LotsMode.AsShares)
                            isLots = false;
                        double lots = 0;
                        if (isLots)
                            lots = Size / LotSize;
                        else
                            lots = Size;
                        return lots;
                    case 3:
                        return AppContext2.AppContext.CurrentUser().getSessionSettings().FromUTCToClientTime(quoteMessage.cTime,
                            instrument.DataCache);
                    case 4:
                        return AveragePriceBorder;
                    case 5:
                        // Total volume follows only the session setting, not mdLotsMode.
                        return AppContext2.AppContext.CurrentUser().getSessionSettings().PanelShowAsLots() ? TotalVolumeBorder / LotSize : TotalVolumeBorder;
                    case 6:
                        return quoteMessage.Source;
                    case 7:
                        return DayStats;
                    // In lots mode, a volume that would fall below 0.01 lots is returned
                    // undivided: volume 0.5 with lot 100 would be 0.005, so 0.5 is returned. In
                    // share mode the volume is truncated to an int.
                    case 8:
                        if (AppContext2.AppContext.CurrentUser().getSessionSettings().PanelShowAsLots())
                        {
                            if ((instrument != null ? quoteMessage.DayTradeVolume / LotSize : quoteMessage.DayTradeVolume) < 0.01)
                            {
                                return quoteMessage.DayTradeVolume;
                            }
                            return quoteMessage.DayTradeVolume / LotSize;
                        }
                        else
                            return (int)quoteMessage.DayTradeVolume;
                    // The contract-currency value is price times size times the contract
                    // multiplier, for example 10 * 200 * 1 = 2000; column 10 applies the same
                    // product to the border totals.
                    case 9:
                        return quoteMessage.Price * Size * IPosition.ContractMultiplier(instrument);
                    case 10:
                        return TotalVolumeBorder * AveragePriceBorder * IPosition.ContractMultiplier(instrument);
                    // The age is the milliseconds elapsed since the quote's cTime, which
                    // getColumnLabel turns into hh:mm:ss.
                    case 11:
                        return Utils.currentTimeMilliseconds() - quoteMessage.cTime;
                    case 12:
                        return quoteMessage.NumberOfOrders;
                }
            }
            else if (Level2 != null)
            {
                switch (column)
                {
                    case 1:
                        return Level2.AskBid;
                    // Level2 sizes are taken as lots here: lots mode returns Level2.Size unchanged
                    // and share mode multiplies it by LotSize, the reverse of the quote branch.
                    case 2:
                        bool isLots = AppContext2.AppContext.CurrentUser().getSessionSettings().PanelShowAsLots();
                        if (mdLotsMode == LotsMode.AsLots)
                            isLots = true;
                        else if (mdLotsMode == LotsMode.AsShares)
                            isLots = false;
                        double lots = 0;
                        if (isLots)
                            lots = Level2.Size;
                        else
                            lots = Level2.Size * LotSize;
                        return lots;
                    // Returns the time of the most recent tick in client time; with no ticks, the
                    // break falls through to getValueAccountPosition.
                    case 3:
                        if (Level2.TickList.Count > 0)
                            return AppContext2.AppContext.CurrentUser().getSessionSettings().
                                FromUTCToClientTime(Level2.TickList[Level2.TickList.Count - 1].GetOriginTimeUTC(),
                                                    instrument.DataCache);
                        break;
                    case 7:
                        return DayStats;
                }
            }
            return getValueAccountPosition(column);
        }

        /// <summary>
        /// Indexes past TYPES, extra columns included, compare as DOUBLE.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < TYPES.Length)
                return TYPES[columnIndex];
            else
                return QuickTableComparingType.DOUBLE;
        }

        /// <summary>
        /// Keeps the part before the first colon and renames INET and ISLD to INETBK and ARCA to
        /// ARCHIP, so "ISLD:1" gives "INETBK" and "ABC:2" gives "ABC"; names without a colon are
        /// returned unchanged.
        /// </summary>
        private string formatTradersName(string sMMID)
        {
            int colonIdx = sMMID.IndexOf(':');
            if (colonIdx != -1)
            {
                string tmpMMID = sMMID.Substring(0, colonIdx);
                switch (tmpMMID)
                {
                    case "INET":
                    case "ISLD":
                        return "INETBK";
                    case "ARCA":
                        return "ARCHIP";
                    default:
                        return tmpMMID;
                }
            }
            return sMMID;
        }

        public virtual ColumnParams GetColumnParams(int i)
        {
            return COLUMN_PARAMS[i];
        }

        /// <summary>
        /// Shared by all rows; the constructor increments it to build each id.
        /// </summary>
        private static long nextId = 0;

        /// <summary>
        /// Comparison kind per column, in the same order as COLUMN_PARAMS, with 13 entries each;
        /// Time compares as LONG.
        /// </summary>
        private static QuickTableComparingType[] TYPES = new QuickTableComparingType[]
        {
            QuickTableComparingType.DEFAULT,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.LONG,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DEFAULT,
            QuickTableComparingType.INT,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.INT
        };

        /// <summary>
        /// The order here fixes the indices used by every switch in getValue and getColumnLabel: 0
        /// MPID, 1 price, 2 size, 3 time, 4 average price, 5 total volume, 6 source, 7 number, 8
        /// day volume, 9 and 10 contract-currency values, 11 age, 12 number of orders. Indices from
        /// 13 up are extra columns.
        /// </summary>
        static ColumnParams[] COLUMN_PARAMS = new ColumnParams[]
        {
            new ColumnParams("panel.Level2.MPID", 70, ColumnAlignment.LEFT,false,false,false,false,false, 0.0, 30, 
            ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.Price", 55, ColumnAlignment.RIGHT, false, true,false,false,false, 0.0, 30,
            ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.Size", 105, ColumnAlignment.RIGHT, false, true,false,false,false, 0.0, 30,
            ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.Time", 70, ColumnAlignment.CENTER, false, false,false,false, false, 0.0, 30,
            ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.AvgPrice", 70, ColumnAlignment.RIGHT, false,false,false,false,false, 0.0, 30,
            ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.TotalVol", 70, ColumnAlignment.RIGHT, false,false,false,false,false, 0.0, 30,
            ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.Source", 70, ColumnAlignment.LEFT, false,false,false,false,false, 0.0, 300, ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.Number", 70, ColumnAlignment.RIGHT, false,false,false,false,false, 0.0, 30, ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.DayTradeVolume", 70, ColumnAlignment.RIGHT, false,false,false,true,false, 0.0, 30,
            ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.Contr. CCY value", 70, ColumnAlignment.RIGHT, false,false,false,false,false, 0.0, 30,
            ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.Contr. CCY Total value", 70, ColumnAlignment.RIGHT, false,false,false,false,false, 0.0, 30,
            ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.Age", 70, ColumnAlignment.RIGHT, false,false,false,false,false, 0.0, 30, ColumnFormat.Default,true),
            new ColumnParams("panel.Level2.NumberOfOrders", 70, ColumnAlignment.RIGHT, false,false,false,false,false, 0.0, 30,
            ColumnFormat.Default,true)
        };
    }
}
