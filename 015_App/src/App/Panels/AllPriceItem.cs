/*
 * Wraps one price level of an all-prices profile as a table row, turning the level's price and its
 * volume statistics into fourteen columns. getValue produces the raw value of each column and
 * converts volumes to lots when the session shows quantities in lots. getColumnLabel then formats
 * that value by the instrument, as a percent, or as plain text. The panel sets symbolInfo and the
 * three size thresholds on each item before its row is shown. The row is found again through
 * ItemId, which uses the same key format as the panel's live-quote lookup, and the static tables
 * give each column's header settings and sort type.
 */
using System;
using Accounts;
using AccountSelection;
using Charting;
using Instruments2;
using ITableItem2;
using Parties;
using com.TalnoNor.Trading.util;
using PriceLevelInfo = Charting3.VolumeStatistics;
using VolumeHistoryMode = Charting3.VolumeHistoryMode;
// The big-trade sizes are entered in lots and compared in units (the chart's amount conversion).
using VolumeUnits = Charting.ChartDrawingUtils;

namespace App.Panels
{
    /// <summary>
    /// Represents an item in the "All Prices" panel, containing price and volume information.
    /// </summary>
    public partial class AllPriceItem : TableItemBase, ITableItem, IDisposable
    {
        /// <summary>
        /// Holds the level price and its statistics object as given; symbolInfo and the thresholds
        /// stay unset until the panel's ApplySettings fills them.
        /// </summary>
        public AllPriceItem(double price, PriceLevelInfo info) : base(global::Charting.AppContext.Instance.GetSettings())
        {
            this.price = price;
            this.info = info;
        }


        /// <summary>
        /// Zero price and empty statistics; the panel binds its table with an item built this way,
        /// so it serves as the column template.
        /// </summary>
        public AllPriceItem() : this(0.0, new PriceLevelInfo())
        {
        }


        /// <summary>
        /// Row key for a price level. Both ItemId and the panel's quote handler build the key here,
        /// so a live trade rounded to the same price finds the existing row; the key is the default
        /// ToString of the double, so equal doubles give equal keys.
        /// </summary>
        internal static string FormatPriceKey(double price)
        {
            return price.ToString();
        }


        public string ItemId => FormatPriceKey(this.price);

        public int ColumnCount()
        {
            // Always fourteen, the length of the static column table.
            return columnParams.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Returns the display text for a column and hands back, through value, the raw value it
        /// was formatted from.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                // Price column: formatted with the instrument's price format, or the plain double
                // when no instrument is known.
                case 0:
                    {
                        if (this.symbolInfo == null)
                        {
                            return this.price.ToString();
                        }
                        return this.symbolInfo.formatPrice(this.price, true);
                    }
                // Volume columns (total, buy, sell, delta, average size) are already converted by
                // getValue; LotLimits formats them in lots or units by the session setting.
                case 2:
                case 3:
                case 4:
                case 5:
                case 9:
                    {
                        if (this.symbolInfo == null)
                        {
                            return value.ToString();
                        }
                        return global::Trading.Orders.LotLimits.FormatVolume(this.symbolInfo, (double)value, SessionSettings.IsQuantityInLots, global::com.TalnoNor.Trading.cache.ProductType.General);
                    }
                // Percent columns round to two places, e.g. 12.3456 shows as "12.35 %".
                case 6:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                    {
                        return Math.Round((double)value, 2).ToString() + " %";
                    }
                // Trade count, open interest and any other column fall back to the value's own
                // ToString.
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Gives the volume in the unit the table shows. It is unchanged when there is no
        /// instrument or the history counts ticks, and divided by the lot size when quantities are
        /// shown in lots, e.g. 500 units with a lot size of 100 gives 5.
        /// </summary>
        private object ConvertVolume(object value)
        {
            if (this.symbolInfo == null || this.symbolInfo.VolumeHistoryMode == VolumeHistoryMode.TickCount)
            {
                return (double)value;
            }
            return SessionSettings.IsQuantityInLots ? ((double)value / this.symbolInfo.LotSize) : ((double)value);
        }


        /// <summary>
        /// Raw value for each column, in the order of the static column tables; unknown column
        /// numbers give 0.0.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return this.price;
                case 1:
                    return this.info.TradeCount;
                case 2:
                    return ConvertVolume(this.info.TotalVolume);
                case 3:
                    return ConvertVolume(this.info.BuyVolume);
                case 4:
                    return ConvertVolume(this.info.SellVolume);
                case 5:
                    return ConvertVolume(this.info.Delta);
                case 6:
                    return this.info.BuyPercent;
                case 7:
                    return this.info.SellPercent;
                case 8:
                    return this.info.DeltaPercent;
                case 9:
                    return ConvertVolume(this.info.AverageSize);
                case 10:
                    // The three big-trade columns use the statistics' share-above-size methods,
                    // and the threshold held in lots is converted with ConvertLotsValue before
                    // comparison. Column 10 uses rangeFrom, column 11 rangeTo and column 12
                    // sessionFilter.
                    return this.info.PercentAbove(VolumeUnits.ConvertLotsValue(this.symbolInfo, this.rangeFrom, false));
                case 11:
                    return this.info.SellPercentAbove(VolumeUnits.ConvertLotsValue(this.symbolInfo, this.rangeTo, false));
                case 12:
                    return this.info.BuyPercentAbove(VolumeUnits.ConvertLotsValue(this.symbolInfo, this.sessionFilter, false));
                case 13:
                    return this.info.OpenInterestSum;
                default:
                    return 0.0;
            }
        }


        /// <summary>
        /// Column 13 (open interest) is marked collapsed on the shared static entry each time it is
        /// asked for, so the flag holds for every item.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            if (i == 13)
            {
                columnParams[i].Collapse = true;
            }
            return columnParams[i];
        }

        /// <summary>
        /// Column indexes beyond the type table sort as strings.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < columnTypes.Length)
            {
                return columnTypes[columnIndex];
            }
            return QuickTableComparingType.nStr;
        }

        /// <summary>
        /// Drops the statistics reference; the panel's quote handler gives a row a new empty
        /// statistics object when it finds this null.
        /// </summary>
        public void Dispose()
        {
            this.info = null;
        }



        static AllPriceItem()
        {
            // Only the trade count column compares as a number, and every other column uses nStr.
            // Both tables hold fourteen entries, one per column number used in getValue.
            QuickTableComparingType[] array = new QuickTableComparingType[14];
            array[0] = QuickTableComparingType.nStr;
            array[1] = QuickTableComparingType.Float;
            array[2] = QuickTableComparingType.nStr;
            array[3] = QuickTableComparingType.nStr;
            array[4] = QuickTableComparingType.nStr;
            array[5] = QuickTableComparingType.nStr;
            array[6] = QuickTableComparingType.nStr;
            array[7] = QuickTableComparingType.nStr;
            array[8] = QuickTableComparingType.nStr;
            array[9] = QuickTableComparingType.nStr;
            array[10] = QuickTableComparingType.nStr;
            array[11] = QuickTableComparingType.nStr;
            array[12] = QuickTableComparingType.nStr;
            array[13] = QuickTableComparingType.nStr;
            columnTypes = array;
            columnParams = new ColumnParams[]
            {
                new ColumnParams("AP.Price", 20, ColumnAlignment.FIXED, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.Trades", 20, ColumnAlignment.FIXED, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.Volume", 20, ColumnAlignment.FIXED, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.BuyVolume", 20, ColumnAlignment.FIXED, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.SellVolume", 20, ColumnAlignment.FIXED, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.Delta", 20, ColumnAlignment.FIXED, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.BuyVolume,%", 20, ColumnAlignment.FIXED, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.SellVolume,%", 20, ColumnAlignment.FIXED, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.Delta,%", 20, ColumnAlignment.FIXED, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.AverageSize", 20, ColumnAlignment.FIXED, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.BigTotalVolumeTrades", 20, ColumnAlignment.FIXED, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.BigSellVolumeTrades", 20, ColumnAlignment.FIXED, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.BigBuyVolumeTrades", 20, ColumnAlignment.FIXED, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("AP.OpenInterest", 20, ColumnAlignment.FIXED, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true)
            };
        }

        /// <summary>
        /// Comparison type for each column.
        /// </summary>
        private static readonly QuickTableComparingType[] columnTypes;

        /// <summary>
        /// Array of column settings for initializing the table.
        /// </summary>
        private static readonly ColumnParams[] columnParams;
    }
}
