/*
 * Models one row of a time-and-sales grid: a trade or quote print with its instrument, time,
 * price, size, bid/ask and source fields. The grid reads a row by column number. getValue returns
 * the raw value used for sorting, and getColumnLabel turns that value into display text. Both use
 * the column order 0 to 13, which the static comparers and columnParams tables share. Row colors
 * are stored on the item and pushed onto its listItem by ResetColors, and Mode decides whether the
 * buyer and seller source columns show anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using AccountsUi;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Contracts;
using HotKeys;
using Localization;
using LorbeVik.Cache.Instruments;

namespace AccountsPanel
{

    /// <summary>
    /// Implements IQuickTableItem so a quick table can ask each row for its column count, sort
    /// type, cell values, labels and colors.
    /// </summary>
    public class TimeSaleItem : ItemBase, IQuickTableItem
    {
        /// <summary>
        /// Only columns 12 and 13 read Mode: in TimeSaleMode.TimeAndSales they are blank whatever
        /// the buyer and seller sources hold.
        /// </summary>
        public TimeSaleMode Mode
        {
            get { return this.mode; }
            set { this.mode = value; }
        }

        /// <summary>
        /// Volume is the same stored value that column 3 shows as Size; the setter only assigns and
        /// does not recolor or relabel the row.
        /// </summary>
        public double Volume
        {
            get { return this.size; }
            set { this.size = value; }
        }

        /// <summary>
        /// Rows carry no account, so this always returns null.
        /// </summary>
        public override Account GetCurrentAccount()
        {
            return null;
        }

        public override Instrument2 GetCurrentInstrument()
        {
            return this.instrument;
        }

        public string AskSource
        {
            get { return this.askSource; }
            set
            {
                // Null assignments are ignored, so askSource keeps its previous string (empty by
                // default) and column 10 never receives null.
                if (value != null)
                {
                    this.askSource = value;
                }
            }
        }

        public string BidSource
        {
            get { return this.bidSource; }
            set
            {
                // Same null guard as AskSource; column 9 shows this value.
                if (value != null)
                {
                    this.bidSource = value;
                }
            }
        }

        /// <summary>
        /// No session settings are passed to the base and no instrument is set; agressorFlag starts
        /// at -1, which column 11 shows as None.
        /// </summary>
        public TimeSaleItem() : base(null)
        {
            this.agressorFlag = -1;
            this.askSource = "";
            this.bidSource = "";
            this.listeners = new ArrayList();
            this.headerValues = new string[0];
            this.foreColor = System.Drawing.Color.Empty;
            this.backColor = System.Drawing.Color.Empty;
            this.timeFormat = TimeSalesPanel.TimeFormatLong;
            this.selectable = true;
        }

        /// <summary>
        /// Sets the same defaults as the parameterless constructor, then replaces the long time
        /// format with the given one, which getColumnLabel uses for column 1.
        /// </summary>
        public TimeSaleItem(string timeFormat) : base(null)
        {
            this.agressorFlag = -1;
            this.askSource = "";
            this.bidSource = "";
            this.listeners = new ArrayList();
            this.headerValues = new string[0];
            this.foreColor = System.Drawing.Color.Empty;
            this.backColor = System.Drawing.Color.Empty;
            this.timeFormat = TimeSalesPanel.TimeFormatLong;
            this.selectable = true;
            this.timeFormat = timeFormat;
        }

        /// <summary>
        /// Defaults are set first and then overwritten by the arguments, so only fields the
        /// arguments do not cover (the four sources, precision, header values) keep their initial
        /// values.
        /// </summary>
        public TimeSaleItem(string id, Instrument2 instrument, DateTime time, string action, double Price, double Size, string Exchange, string annotation, double Ask, double Bid, string AskBidSize, SessionSettings sessionSettings, int agressorFlag, Color foreColor, Color backColor) : base(sessionSettings)
        {
            this.agressorFlag = -1;
            this.askSource = "";
            this.bidSource = "";
            this.listeners = new ArrayList();
            this.headerValues = new string[0];
            this.foreColor = System.Drawing.Color.Empty;
            this.backColor = System.Drawing.Color.Empty;
            this.timeFormat = TimeSalesPanel.TimeFormatLong;
            this.selectable = true;
            this.id = id;
            this.instrument = instrument;
            this.time = time;
            this.action = action;
            this.price = Price;
            this.size = Size;
            this.exchange = Exchange;
            this.annotation = annotation;
            this.ask = Ask;
            this.bid = Bid;
            this.askBidSize = AskBidSize;
            this.agressorFlag = agressorFlag;
            this.foreColor = foreColor;
            this.backColor = backColor;
        }

        /// <summary>
        /// Chains to the main constructor with empty colors, then sets the sources through the
        /// properties, so a null source leaves the empty default in place.
        /// </summary>
        public TimeSaleItem(string id, Instrument2 instrument, DateTime time, string action, double Price, double Size, string Exchange, string annotation, double Ask, double Bid, string AskBidSize, string AskSource, string BidSource, SessionSettings sessionSettings, int agressorFlag) : this(id, instrument, time, action, Price, Size, Exchange, annotation, Ask, Bid, AskBidSize, sessionSettings, agressorFlag, System.Drawing.Color.Empty, System.Drawing.Color.Empty)
        {
            this.AskSource = AskSource;
            this.BidSource = BidSource;
        }

        /// <summary>
        /// Exchange is passed on as null, so column 4 shows an empty label; the buyer and seller
        /// sources feed columns 12 and 13 rather than the bid and ask sources.
        /// </summary>
        public TimeSaleItem(string id, Instrument2 instrument, DateTime time, string action, double Price, double Size, string buyerSource, string sellerSource, string annotation, double Ask, double Bid, string AskBidSize, SessionSettings sessionSettings, int agressorFlag, Color foreColor, Color backColor) : this(id, instrument, time, action, Price, Size, null, annotation, Ask, Bid, AskBidSize, sessionSettings, agressorFlag, foreColor, backColor)
        {
            this.buyerSource = buyerSource;
            this.sellerSource = sellerSource;
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Columns past the 14 entries of comparers fall back to numeric sorting; for example,
            // column 20 sorts as Double.
            if (columnIndex < comparers.Length)
            {
                return comparers[columnIndex];
            }
            return QuickTableComparingType.Double;
        }

        public string ItemId
        {
            get { return this.id; }
        }

        public int ColumnCount()
        {
            // Equals the 14 columnParams entries, which is also the number of columns getValue
            // handles before its default case.
            return columnParams.Length;
        }

        public void addItemListener(IItemListener listener)
        {
            // Adding the same listener twice keeps one entry.
            if (!this.listeners.Contains(listener))
            {
                this.listeners.Add(listener);
            }
        }

        public void removeItemListener(IItemListener listener)
        {
            // Removing a listener that was never added does nothing.
            if (this.listeners.Contains(listener))
            {
                this.listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Returns the raw cell value, whose type varies by column: strings, the converted time for
        /// column 1, and doubles for price, size, bid and ask, matching the comparers table.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    if (this.instrument == null)
                    {
                        return "";
                    }
                    return this.instrument.DisplayName;
                case 1:
                    // Converts the stored time through ToTimeZoneTime, passing the instrument's
                    // DataCache, or null when there is no instrument or no cache.
                    return this.time.ToTimeZoneTime(((instrument == null || instrument.DataCache == null)?null:instrument.DataCache));
                case 2:
                    return this.price;
                case 3:
                    return this.size;
                case 4:
                    return this.exchange;
                case 5:
                    {
                        // Looks up the instrument type by the instrument's GroupId; without an
                        // instrument, a cache or a matching type, the cell is empty.
                        if (this.instrument != null && instrument.DataCache != null)
                        {
                            InstrumentType type = instrument.DataCache.GetInstrumentTypes().Get(instrument.GroupId);
                            if(type != null)
                                return type.Name as object;
                        }
                        return "" as object;
                    }
                case 6:
                    return this.bid;
                case 7:
                    return this.ask;
                case 8:
                    return this.askBidSize;
                case 9:
                    return this.BidSource;
                case 10:
                    return this.AskSource;
                case 11:
                    {
                        // Aggressor codes map as follows: -2 is blank, -1 or 255 is None, 0 Buy, 1
                        // Sell, 2 CrossTrade and 4 RLP. Every other value, such as 3 or 5, falls
                        // through to Auction. getColumnLabel repeats this mapping with localized
                        // text, so both must change together.
                        if (this.agressorFlag == -2)
                        {
                            return "";
                        }
                        if (this.agressorFlag == -1 || this.agressorFlag == 255)
                        {
                            return "None";
                        }
                        if (this.agressorFlag == 0)
                        {
                            return "Buy";
                        }
                        if (this.agressorFlag == 1)
                        {
                            return "Sell";
                        }
                        if (this.agressorFlag == 2)
                        {
                            return "CrossTrade";
                        }
                        if (this.agressorFlag == 4)
                        {
                            return "RLP";
                        }
                        return "Auction";
                    }
                case 12:
                    // In TimeAndSales mode the buyer column is always empty. In other modes, null,
                    // empty, "0" and "-1" all count as no source and show the localized N/A text.
                    if (this.Mode == TimeSaleMode.TimeAndSales)
                    {
                        return string.Empty;
                    }
                    if (this.buyerSource == null || this.buyerSource == "0" || this.buyerSource == "-1" || this.buyerSource == string.Empty)
                    {
                        return Localizer.GetString("general.N_A");
                    }
                    return this.buyerSource;
                case 13:
                    // Same rules as column 12, applied to the seller source.
                    if (this.Mode == TimeSaleMode.TimeAndSales)
                    {
                        return string.Empty;
                    }
                    if (this.sellerSource == null || this.sellerSource == "0" || this.sellerSource == "-1" || this.sellerSource == string.Empty)
                    {
                        return Localizer.GetString("general.N_A");
                    }
                    return this.sellerSource;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Fills o with the raw getValue result for every column and returns the display text.
        /// Columns 1, 2, 3, 6, 7 and 11 get their own formatting; all others use ToString, with
        /// null shown as empty.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            o = this.getValue(column);
            if (column == 1)
            {
                // The cast relies on getValue returning a DateTime for column 1. The text uses
                // timeFormat, which is the long format unless the timeFormat constructor set
                // another.
                return ((DateTime)o).ToString(this.timeFormat);
            }
            if (column == 2)
            {
                if (this.price == 0.0)
                {
                    return "";
                }
                if (this.instrument == null)
                {
                    return this.price.ToString();
                }
                // Compares the price with itself rounded to the instrument precision. With
                // precision 2, a price of 1.2345 rounds to 1.23, differs, and a non-bond shows the
                // full 1.2345; a price of 1.23 is unchanged and goes through formatPrice. Bonds
                // always use formatPrice.
                decimal num = (decimal)this.price;
                bool flag = num != Math.Round(num, this.instrument.getPrecision());
                if (this.instrument.InstrType != InstrumentTypeEnum.BOND && flag)
                {
                    return num.ToString();
                }
                return this.instrument.formatPrice(this.price, true);
            }
            else if (column == 3)
            {
                // Rows with a nonzero bid or ask show no size, so column 3 is filled only where
                // both are zero.
                if(bid != 0.0 || ask != 0.0)
                {
                    return "";
                }
                if (this.fixedPrecision)
                {
                    // Fixed precision prints the size with exactly that many decimals; for
                    // example, precision 2 turns 3.5 into "3.50".
                    return this.size.ToString("F" + this.precision.ToString());
                }
                // A size with a positive fractional part, such as 2.5 (2.5 - 2 = 0.5), goes to the
                // DataCache's ToSizeType when the instrument has a cache. Whole sizes such as 100,
                // and fractional ones without a cache, go through FormatNumber after the fraction
                // is cut off, so 2.5 without a cache shows as 2.
                if (this.size - (int)this.size > 0.0 && instrument != null && instrument.DataCache != null)
                {
                    return instrument.DataCache.ToSizeType(instrument, this.size, DateFormatter.GetSizeTypeMode(), Utils.SymbolNullTextWidth);
                }
                return Utils.dcFormater.FormatNumber((long)this.size);

            }
            else if (column == 6)
            {
                // A zero bid is shown blank. Otherwise it uses the instrument's price format, or
                // plain decimal formatting when there is no instrument; column 7 does the same for
                // the ask.
                if (this.bid == 0.0)
                {
                    return "";
                }
                if(instrument != null)
                {
                    return instrument.formatPrice(this.bid, true);
                }
                return Utils.dcFormater.FormatDecimal(this.bid);
            }
            else if (column == 7)
            {
                if (this.ask == 0.0)
                {
                    return "";
                }
                if (instrument != null)
                {
                    return instrument.formatPrice(this.ask, true);
                }
                return Utils.dcFormater.FormatDecimal(this.ask);
            }
            else if (column == 11)
            {
                // Localized form of the getValue mapping. The language comes from
                // editableColumnHandler when one is set, otherwise from the current user's
                // configuration.
                if (this.agressorFlag == -2)
                {
                    return "";
                }
                if (this.agressorFlag == -1 || this.agressorFlag == 255)
                {
                    return Localizer.GetString("panel.timeSales.AgressorFlag.None", editableColumnHandler != null ? editableColumnHandler.LanguageType : AppContext2.AppContext.CurrentUser().GetConfigType().LanguageType);
                }
                if (this.agressorFlag == 0)
                {
                    return Localizer.GetString("panel.timeSales.AgressorFlag.Buy", editableColumnHandler != null ? editableColumnHandler.LanguageType : AppContext2.AppContext.CurrentUser().GetConfigType().LanguageType);
                }
                if (this.agressorFlag == 1)
                {
                    return Localizer.GetString("panel.timeSales.AgressorFlag.Sell", editableColumnHandler != null ? editableColumnHandler.LanguageType : AppContext2.AppContext.CurrentUser().GetConfigType().LanguageType);
                }
                if (this.agressorFlag == 2)
                {
                    return Localizer.GetString("panel.timeSales.AgressorFlag.CrossTrade", editableColumnHandler != null ? editableColumnHandler.LanguageType : AppContext2.AppContext.CurrentUser().GetConfigType().LanguageType);
                }
                if (this.agressorFlag == 4)
                {
                    return Localizer.GetString("panel.timeSales.AgressorFlag.RLP", editableColumnHandler != null ? editableColumnHandler.LanguageType : AppContext2.AppContext.CurrentUser().GetConfigType().LanguageType);
                }
                return Localizer.GetString("panel.timeSales.AgressorFlag.Auction", editableColumnHandler != null ? editableColumnHandler.LanguageType : AppContext2.AppContext.CurrentUser().GetConfigType().LanguageType);
            }
            else
            {
                if (o == null)
                {
                    return "";
                }
                return o.ToString();
            }
        }

        protected virtual string GetHeaderValue(int column)
        {
            // Returns the stored header key for the column; GetHeaderColumnLabel localizes
            // whatever this returns, so overriding it changes the label too.
            return this.headerValues[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Localizer.GetString(this.GetHeaderValue(column));
        }

        public bool Highlighted
        {
            get
            {
                return this.highlighted;
            }
            set
            {
                this.highlighted = value;
            }
        }

        public ColumnParams GetColumnParams(int i)
        {
            // Requesting column 5 sets isBidAsk on the shared static entry, so the flag then holds
            // for every TimeSaleItem, not just this one.
            if (i == 5)
            {
                columnParams[i].isBidAsk = true;
            }
            return columnParams[i];
        }

        public void SetColors(Color foreColor, Color backColor)
        {
            // Stores the colors and applies them to the whole row at once through
            // ResetColors(null).
            this.foreColor = foreColor;
            this.backColor = backColor;
            this.ResetColors(null);
        }

        public PairColor GetColors()
        {
            // Builds a new pair on each call from the current colors.
            return new PairColor(this.foreColor, this.backColor);
        }

        /// <summary>
        /// Does nothing until a listItem exists. A null list colors the whole row; otherwise only
        /// the listed sub-items are colored, and any index at or past SubItemsT.Count is skipped.
        /// For example, indexes {1, 20} on a 14-cell row touch only cell 1.
        /// </summary>
        public override void ResetColors(List<int> columnIndex = null)
        {
            if (this.listItem == null)
            {
                return;
            }
            if (columnIndex == null)
            {
                this.listItem.BackColor = this.backColor;
                this.listItem.ForeColor = this.foreColor;
                return;
            }
            for (int i = 0; i < columnIndex.Count; i++)
            {
                int num = columnIndex[i];
                if (num < this.listItem.SubItemsT.Count)
                {
                    this.listItem.SubItemsT[num].BackColor = this.backColor;
                    this.listItem.SubItemsT[num].ForeColor = this.foreColor;
                }
            }
        }

        private TimeSaleMode mode;

        private double size;

        private Instrument2 instrument;

        private string timeFormat;

        private string id;

        private DateTime time;

        private string action;

        private double price;

        /// <summary>
        /// precision and fixedPrecision are read only by the column 3 branch of getColumnLabel.
        /// </summary>
        private int precision;

        private bool fixedPrecision;

        private string exchange;

        private string annotation;

        private double ask;

        private double bid;

        private string askBidSize;

        /// <summary>
        /// Code decoded by column 11 in both getValue and getColumnLabel; -1 until a constructor
        /// argument replaces it.
        /// </summary>
        private int agressorFlag;

        private string askSource;

        private string bidSource;

        private string buyerSource;

        private string sellerSource;

        private ArrayList listeners;

        private string[] headerValues;

        private bool highlighted;

        /// <summary>
        /// Empty by default; SetColors and the color-taking constructors replace the colors, and
        /// ResetColors applies them.
        /// </summary>
        private Color foreColor;

        private Color backColor;

        /// <summary>
        /// Sort type per column in getValue order; GetDataType treats columns beyond this table as
        /// Double.
        /// </summary>
        private static QuickTableComparingType[] comparers = new QuickTableComparingType[]
        {
            QuickTableComparingType.String,
            QuickTableComparingType.DateTime,
            QuickTableComparingType.Double,
            QuickTableComparingType.Double,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.Double,
            QuickTableComparingType.Double,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.String
        };

        /// <summary>
        /// Column definitions in the same order as getValue, shared by all items, so changes made
        /// through GetColumnParams affect every row. Entries 9 to 11 differ from the rest only in
        /// their fifth argument.
        /// </summary>
        private static ColumnParams[] columnParams = new ColumnParams[]
        {
            new ColumnParams("panel.timeSales.Instrument", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Instrument, true),
            new ColumnParams("panel.timeSales.Time", 70, ColumnAlignment.Center, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.Price", 70, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.Size", 70, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.Exchange", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.Type", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.bid", 70, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.ask", 70, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.AskBidSize", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.BidSource", 70, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.AskSource", 70, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.Agressor flag", 70, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.BuyerSource", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true),
            new ColumnParams("panel.timeSales.SellerSource", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true)
        };
    }
}
