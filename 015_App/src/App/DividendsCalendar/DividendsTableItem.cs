/*
 * Models one dividend row of a ten-column table on top of an IDividendData. getValue returns the
 * raw value of each column, getColumnLabel turns that value into display text, and GetDataType
 * says how each column sorts, so all three must agree on the same column indexes. MatchesFilter
 * keeps a row when its exchange is in an allowed list and a chosen date falls on a chosen weekday.
 * GetCurrentInstrument finds the matching instrument in the InstrumentsCache by tradable id and
 * exchange. Column definitions and the id counter are static and shared by every row, and Dispose
 * drops the row's references.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.DividendsCalendar;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.DividendsCalendar
{
    /// <summary>
    /// Представляет строку таблицы календаря дивидендов.
    /// </summary>
    internal class DividendsTableItem : TableItemBase, ITableItem, IDisposable
    {
        /// <summary>
        /// Для генерации Id элемента.
        /// </summary>
        private static int itemCounter;

        /// <summary>
        /// One entry per column in display order. Index 0 is Symbol, then Description, Exchange,
        /// the five dates from Announcement to Payment, Dividends and Taxation, which is the same
        /// order that getValue, getColumnLabel and GetDataType switch on.
        /// </summary>
        private static ColumnParams[] columns;

        /// <summary>
        /// Set once in the constructor from the static counter and never changed afterwards.
        /// </summary>
        private string itemId;
        /// <summary>
        /// Source of every cell value. It becomes null after Dispose.
        /// </summary>
        private IDividendData dividend;
        /// <summary>
        /// Read only by GetCurrentInstrument.
        /// </summary>
        private InstrumentsCache cache;
        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Содержит уникальную строковую идентификацию для этого элемента.
        /// </summary>
        public String ItemId { get { return itemId; } }

        /// <summary>
        /// Runs once, before the first row is built, so every row shares the same column array.
        /// </summary>
        static DividendsTableItem()
        {
            // Ids therefore start at "0".
            itemCounter = 0;
            columns = new ColumnParams[]
            {
                new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Symbol",
                                 65,
                                 ColumnKind.LEFT,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Instrument,
                                 false),

                new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Description",
                                 65,
                                 ColumnKind.LEFT,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Exchange",
                                 65,
                                 ColumnKind.RIGHT,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("panel.DividendsCalendar.DividendsTableItem.AnnouncementDate",
                                 65,
                                 ColumnKind.RIGHT,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("panel.DividendsCalendar.DividendsTableItem.DeclarationDate",
                                 65,
                                 ColumnKind.RIGHT,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("panel.DividendsCalendar.DividendsTableItem.EXDate",
                                 65,
                                 ColumnKind.RIGHT,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("panel.DividendsCalendar.DividendsTableItem.RecordDate",
                                 65,
                                 ColumnKind.RIGHT,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("panel.DividendsCalendar.DividendsTableItem.PaymentDate",
                                 65,
                                 ColumnKind.RIGHT,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Dividends",
                                 65,
                                 ColumnKind.CENTER,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Taxation",
                                 65,
                                 ColumnKind.CENTER,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false)
            };
        }

        /// <summary>
        /// Takes the current counter value as the id and then increments it. The first row gets "0"
        /// and the second "1". This class never resets the counter, so ids do not repeat among rows
        /// it creates.
        /// </summary>
        public DividendsTableItem(InstrumentsCache instrumentsCache, IDividendData dividendsItem, SessionSettings sessionSettings) : base(sessionSettings)
        {
            itemId = itemCounter.ToString();
            itemCounter++;

            cache = instrumentsCache;
            dividend = dividendsItem;
        }

        /// <summary>
        /// Index to sort type mapping. The DateTime cases hold because getValue returns the
        /// DateTime getters for indexes 3 to 7. Index 9 can be Double because getValue swaps a
        /// missing taxation for NaN. Any index outside 0 to 9 falls back to String.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            switch(columnIndex)
            {
                case 0:
                case 1:
                case 2:
                    return QuickTableComparingType.String;
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    return QuickTableComparingType.DateTime;
                case 8:
                case 9:
                    return QuickTableComparingType.Double;
                default:
                    return QuickTableComparingType.String;
            }
        }

        /// <summary>
        /// Listener registration is accepted and ignored, so a row never sends change
        /// notifications.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Returns null once Dispose has cleared the dividend, or when no instrument matches.
        /// </summary>
        public override Instrument GetCurrentInstrument()
        {
            if (dividend == null)
            {
                return null;
            }

            // Several instruments can share one tradable id. The id is turned into a string for
            // the lookup, and the first candidate whose trading exchange equals the dividend's
            // exchange is kept.
            return cache.GetInstrumentsByTradableId(dividend.GetTradableId().ToString()).FirstOrDefault(MatchesExchange);
        }

        /// <summary>
        /// Returns the shared static entry. An index outside 0 to 9 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// The raw value goes out through value for sorting, and the returned string is only for
        /// display.
        /// </summary>
        public string getColumnLabel(int column, out Object value)
        {
            value = getValue(column);

            switch(column)
            {
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    // The cast holds because these getters return DateTime, as MatchesFilter's
                    // assignments to a DateTime also show.
                    DateTime time = (DateTime)value;
                    var text = (Resources.Localizer.GetString("general.N_A"));

                    // default(DateTime) marks a date that was never set and is shown as the
                    // localized N/A text. Any other date prints as two-digit day, two-digit month
                    // and four-digit year, separated by slashes.
                    return (time == default(DateTime)) ? text : time.ToString("dd/MM/yyyy");

                case 8:
                    // The label is built by FormatDividend from the amount and the currency, while
                    // the sort value stays the bare amount.
                    return IDividendData.FormatDividend(dividend.GetDividend(), dividend.GetCurrency());

                case 9:
                    // Taxation is nullable. A present value prints with its default ToString and a
                    // missing one as N/A, while getValue gives NaN for sorting.
                    if (dividend.GetTaxation().HasValue)
                    {
                        return dividend.GetTaxation().Value.ToString();
                    }

                    var naLabel = (Resources.Localizer.GetString("general.N_A"));
                    return naLabel;

                default:
                    // Covers the three text columns. A null symbol, description or exchange shows
                    // as an empty string.
                    return value?.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// Any index outside 0 to 9 returns null.
        /// </summary>
        public Object getValue(int column)
        {
            switch(column)
            {
                case 0:
                    return dividend.GetSymbol();
                case 1:
                    return dividend.GetDescription();
                case 2:
                    return dividend.GetExchange();
                case 3:
                    return dividend.GetAnnouncementDate();
                case 4:
                    return dividend.GetDeclarationDate();
                case 5:
                    return dividend.GetExDate();
                case 6:
                    return dividend.GetRecordDate();
                case 7:
                    return dividend.GetPaymentDate();
                case 8:
                    return dividend.GetDividend();
                case 9:
                    // A missing taxation sorts as NaN, since the Double column type casts the value.
                    return dividend.GetTaxation() ?? double.NaN;
            }
            return null;
        }

        /// <summary>
        /// A null dayOfWeek means any weekday. An empty allowedExchanges list rejects every row.
        /// </summary>
        public bool MatchesFilter(List<string> allowedExchanges, DividendsDayType dividendsDayType, DayOfWeek? dayOfWeek)
        {
            // Exact string membership in the list, with no trimming and no case folding.
            var isIncludeExchange = allowedExchanges.Contains(dividend.GetExchange());

            DateTime checkedDate;

            switch (dividendsDayType)
            {
                case DividendsDayType.AnnouncementDate:
                    checkedDate = dividend.GetAnnouncementDate(); break;

                case DividendsDayType.DeclarationDate:
                    checkedDate = dividend.GetDeclarationDate(); break;

                case DividendsDayType.ExDate:
                    checkedDate = dividend.GetExDate(); break;

                case DividendsDayType.PaymentDate:
                    checkedDate = dividend.GetPaymentDate(); break;

                case DividendsDayType.RecordDate:
                    checkedDate = dividend.GetRecordDate(); break;

                // Day types with no case here check default(DateTime). Its weekday is Monday, so
                // these rows pass only when no weekday is set or Monday is chosen.
                default:
                    checkedDate = new DateTime();  break;
            }

            // Both the exchange test and the weekday test must pass.
            bool isDayOfWeek = (dayOfWeek == null) || (checkedDate.DayOfWeek == dayOfWeek);
            return isIncludeExchange && isDayOfWeek;
        }

        /// <summary>
        /// Only clears references. The disposing flag is not read, so both call paths behave the
        /// same.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                dividend = null;
                cache = null;

                disposed = true;
            }
        }

        /// <summary>
        /// Finalization is suppressed because Dispose(bool) already did all the work.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Predicate for GetCurrentInstrument. It compares an instrument's trading exchange for
        /// equality with the dividend's exchange.
        /// </summary>
        private bool MatchesExchange(Instrument instrument)
        {
            return instrument.TradingExchange == dividend.GetExchange();
        }
    }
}
