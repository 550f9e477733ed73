/*
 * Holds small in-memory models: a week calendar of IPO items grouped by weekday with an exchange
 * filter, a market quote whose prices start as NaN, and a country name with its id. The calendar's
 * filter only flips each item's Enabled flag, and the enabled-item query and MaxEnabledPerDay then
 * read that flag, so the filter should be applied before querying.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace InstrumentModels
{
    internal class IpoWeekCalendar
    {
        #region Rest

        /// <summary>
        /// A list exists for every DayOfWeek from the start and no key is ever removed, so lookups
        /// by a valid weekday never miss and ClearAll only empties the lists.
        /// </summary>
        readonly Dictionary<DayOfWeek, List<IpoWeekItem>> itemsByDay = new Dictionary<DayOfWeek, List<IpoWeekItem>>
        {
            {DayOfWeek.Monday, new List<IpoWeekItem>()},
            {DayOfWeek.Tuesday, new List<IpoWeekItem>()},
            {DayOfWeek.Wednesday, new List<IpoWeekItem>()},
            {DayOfWeek.Thursday, new List<IpoWeekItem>()},
            {DayOfWeek.Friday, new List<IpoWeekItem>()},
            {DayOfWeek.Saturday, new List<IpoWeekItem>()},
            {DayOfWeek.Sunday, new List<IpoWeekItem>()}
        };

        /// <summary>
        /// Размер наибольшего листа
        /// Используется при построении таблицы
        /// </summary>
        public int MaxEnabledPerDay { get { return itemsByDay.Max(daily => daily.Value.Count(ipoWeekItem => ipoWeekItem.Enabled)); } }

        /// <summary>
        /// Добавление элемента в таблицу
        /// </summary>
        /// <param name="dayOfWeek">Один из листов дней недели</param>
        /// <param name="ipoWeekItem">Элемент таблицы</param>
        internal void AddItem(DayOfWeek dayOfWeek, IpoWeekItem ipoWeekItem)
        {
            // Items keep their insertion order and duplicates are allowed; a new item counts as
            // enabled until a filter runs.
            itemsByDay[dayOfWeek].Add(ipoWeekItem);
        }

        /// <summary>
        /// Очистка всех листов
        /// </summary>
        internal void ClearAll()
        {
            foreach (KeyValuePair<DayOfWeek, List<IpoWeekItem>> item in itemsByDay)
            {
                item.Value.Clear();
            }
        }

        /// <summary>
        /// Фильтрация в таблице
        /// </summary>
        /// <param name="dayOfWeek">Лист дней недели</param>
        /// <returns>Элементы видимые в таблице</returns>
        internal List<IpoWeekItem> GetEnabledItems(DayOfWeek dayOfWeek)
        {
            // Returns a new list on each call, so changing it does not affect the calendar.
            return itemsByDay[dayOfWeek].Where(ipoWeekItem => ipoWeekItem.Enabled).ToList();
        }

        /// <summary>
        /// Применение фильтра по бирже
        /// </summary>
        internal void ApplyExchangeFilter(List<string> allowedExchanges)
        {
            foreach (List<IpoWeekItem> daily in itemsByDay.Values)
            {
                // A null list enables every item and an empty list disables all of them;
                // ExchangeName must match exactly, case included.
                daily.ForEach(item => item.Enabled = allowedExchanges == null || allowedExchanges.Contains(item.ExchangeName));
            }
        }

        #endregion
    }

    internal class IpoWeekItem
    {
        public readonly string InstrumentName;
        public readonly string ExchangeName;
        public bool Enabled { get { return enabled; } set { enabled = value; } }
        /// <summary>
        /// New items start enabled.
        /// </summary>
        private bool enabled = true;

        public IpoWeekItem(String instrumentName, String exchangeName)
        {
            InstrumentName = instrumentName;
            ExchangeName = exchangeName;
        }
    }

    public class InstrumentQuote
    {
        public Int64? Id { get; set; }
        public String Symbol { get; set; }
        public String Exchange { get; set; }
        public String Currency { get; set; }
        public double PreviousClose { get { return previousClose; } set { previousClose = value; } }
        public double LastPrice { get { return lastPrice; } set { lastPrice = value; } }
        public String Description { get; set; }
        public DateTime UpdatedAt { get; set; }
        public int LotSize { get; set; }
        public double HighPrice { get { return highPrice; } set { highPrice = value; } }
        public double LowPrice { get { return lowPrice; } set { lowPrice = value; } }
        public double OpenPrice { get { return openPrice; } set { openPrice = value; } }
        public double ClosePrice { get { return closePrice; } set { closePrice = value; } }

        /// <summary>
        /// Prices start as NaN, so an unset price cannot be mistaken for a real zero.
        /// </summary>
        private double previousClose = Double.NaN;
        private double lastPrice = Double.NaN;
        private double highPrice = Double.NaN;
        private double lowPrice = Double.NaN;
        private double openPrice = Double.NaN;
        private double closePrice = Double.NaN;

        /// <summary>
        /// Percent change from PreviousClose: with PreviousClose 50 and a trade at 55, the result
        /// is (55 - 50) / 50 * 100 = 10. A zero PreviousClose returns NaN instead of infinity, and
        /// an unset (NaN) one also yields NaN through the arithmetic.
        /// </summary>
        public double ChangePercent(double lastTradePrice)
        {
            if (PreviousClose == 0d)
                return double.NaN;
            return ((lastTradePrice - PreviousClose) / PreviousClose * 100);
        }
    }

    internal class CountryInfo
    {
        public readonly string Name;
        public readonly int CountryId;

        public CountryInfo(string name, int countryId)
        {
            Name = name;
            CountryId = countryId;
        }
    }
}
