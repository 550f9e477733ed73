/*
 * Wraps one dividend calendar entry as a quick table row whose column metadata, sort types, raw
 * values and display labels all use the same ten column indices, 0 to 9. getValue supplies the raw
 * cell value, getColumnLabel turns it into text and GetDataType tells the table how to compare it,
 * so the three must agree on each index. MatchesFilter decides visibility from an exchange list
 * and a day of the week, and the caller stores the result through Visible. Instruments are looked
 * up on demand through the shared instrument cache, and Dispose drops both the entry and the
 * cache.
 */
using Core2;
using com.TalnoNor.Trading.DividendsCalendar;
using com.TalnoNor.Trading.util;
using Accounts;
using AccountSelection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using nAoB;
using InstrumentsCache = App.DataSource.InstrumentCache;
using DividendsItem = App.Calendar.DividendCalendarEntry;

namespace App.DividendsCalendar
{
    class DividendsRow : TableItemBase, ITableItem2.ITableItem, IDisposable
    {
        /// <summary>
        /// Shared across all rows: each constructor takes the current value as its id and then
        /// increments it, so ids run "0", "1", "2" in creation order.
        /// </summary>
        private static int nextId;
        private readonly string itemId;
        public string ItemId { get => itemId; }

        /// <summary>
        /// The row passes the calendar's exchange / day filter: kept as the item's filter state and put
        /// on its table row at once.
        /// </summary>
        public bool Visible
        {
            get { return FilterVisible; }
            set
            {
                // Row can be null while the item is not yet attached to a table row, and the
                // filter state is still kept in FilterVisible.
                FilterVisible = value;
                if (Row != null)
                    Row.Visible = value;
            }
        }
        public DividendsRow(InstrumentsCache instrumentsCache, DividendsItem dividendsItem, TradeHistory.SessionSettings sessionSettings) : base(sessionSettings)
        {
            itemId = nextId.ToString();
            nextId++;
            cache = instrumentsCache;
            item = dividendsItem;
        }

        /// <summary>
        /// Columns 0 to 2 are text, 3 to 7 are the five dividend dates, and 8 and 9 are amount and
        /// taxation; any other index falls back to string comparison.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            switch (columnIndex)
            {
                case 0:
                case 1:
                case 2: return QuickTableComparingType.STRING;
                case 3:
                case 4:
                case 5:
                case 6:
                case 7: return QuickTableComparingType.DATE;
                case 8:
                case 9: return QuickTableComparingType.NUMERIC;
                default: return QuickTableComparingType.STRING;
            }
        }

        /// <summary>
        /// Listeners are accepted and ignored, and the row never raises item change events.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public override global::Trading.Orders.IInstrument GetCurrentInstrument()
        {
            if (item is null)
                return null;
            // The cache may hold several instruments for one tradable id. The row keeps only the
            // first one whose trading exchange equals the entry's Remarks (the exchange column),
            // or null when none matches.
            return cache.GetInstrumentsByTradableId(item.Identifier.ToString()).FirstOrDefault(instrument => { return instrument.TradingExchange == item.Remarks; });
        }

        private InstrumentsCache cache;
        private DividendsItem item;
        private bool disposed;

        private bool MatchesTradingExchange(global::Trading.Orders.IInstrument instrument)
        {
            return instrument.TradingExchange == item.Remarks;
        }
        /// <summary>
        /// The order must match the indices used by getValue, getColumnLabel and GetDataType, and
        /// ColumnCount reports these ten entries.
        /// </summary>
        private static readonly ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Symbol", 65, ColumnAlignment.STRING, false, true, false, false, false, 0.0, 30, ColumnAlignment2.straight, false),
            new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Description", 65, ColumnAlignment.STRING, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Exchange", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("panel.DividendsCalendar.DividendsTableItem.AnnouncementDate", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("panel.DividendsCalendar.DividendsTableItem.DeclarationDate", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("panel.DividendsCalendar.DividendsTableItem.EXDate", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("panel.DividendsCalendar.DividendsTableItem.RecordDate", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("panel.DividendsCalendar.DividendsTableItem.PaymentDate", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Dividends", 65, ColumnAlignment.INTEGER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Taxation", 65, ColumnAlignment.INTEGER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false)
        };

        public int ColumnCount() => columns.Length;

        /// <summary>
        /// There is no bounds check, so an index outside 0 to 9 throws IndexOutOfRangeException.
        /// </summary>
        public ColumnParams GetColumnParams(int i) => columns[i];

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    {
                        // The unboxing cast holds because getValue returns the entry's DateTime
                        // for these columns. An unset date (default DateTime) shows the translated
                        // N/A text, and any other date shows as two-digit day, two-digit month and
                        // four-digit year separated by slashes.
                        DateTime localValue = (DateTime)value;
                        if (localValue == default)
                            return global::Charting.Localization2.Translate("general.N_A");
                        return localValue.ToString("dd/MM/yyyy");
                    }

                case 8:
                    {
                        // Uses the entry's amount and currency rather than the boxed value, so the
                        // label carries the currency while sorting still uses the plain amount.
                        return DividendsItem.FormatAmount(
                            item.Amount, item.Currency);
                    }

                case 9:
                    {
                        if (item.Rate.HasValue)
                            return item.Rate.Value.ToString();
                        return global::Charting.Localization2.Translate("general.N_A");
                    }

                default:
                    // Covers the text columns and out-of-range columns; a null symbol, name,
                    // exchange or value becomes an empty string.
                    return value?.ToString() ?? string.Empty;
            }
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return item.Symbol;

                case 1:
                    return item.CompanyName;

                case 2:
                    return item.Remarks;

                case 3:
                    return item.AnnouncementDate;

                case 4:
                    return item.DeclarationDate;

                case 5:
                    return item.ExDate;

                case 6:
                    return item.RecordDate;

                case 7:
                    return item.PaymentDate;

                case 8:
                    return item.Amount;

                case 9:
                    // A missing taxation sorts as NaN, since the numeric column type casts the value.
                    return item.Rate ?? double.NaN;

                default:
                    return null;
            }
        }

        public bool MatchesFilter(List<string> allowedExchanges, DividendsDayType dividendsDayType, DayOfWeek? dayOfWeek)
        {
            // The entry's Remarks must appear in the allowed exchange list, compared by exact
            // string equality, so an empty list rejects every row.
            bool res = allowedExchanges.Contains(item.Remarks);
            // The day type picks which of the five dates is tested. Any other value falls back to
            // default(DateTime), which is a Monday, so such a row passes only with no day filter
            // or with a Monday filter.
            var date = dividendsDayType switch
            {
                DividendsDayType.Announcement => item.AnnouncementDate,
                DividendsDayType.Declaration => item.DeclarationDate,
                DividendsDayType.Ex => item.ExDate,
                DividendsDayType.Record => item.RecordDate,
                DividendsDayType.Payment => item.PaymentDate,
                _ => default
            };
            // A null dayOfWeek disables the day test; for example, Ex with Friday keeps only rows
            // whose ex-date falls on a Friday.
            res &= (dayOfWeek == null || date.DayOfWeek == dayOfWeek.Value);
            return res;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing. After disposal item is null, so
            // GetCurrentInstrument returns null.
            if (!disposed)
            {
                item = null;
                cache = null;

                disposed = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
