using System;
using System.Collections.Generic;

namespace IpoCalendar
{
    /// <summary>
    /// The week table's data of the IPO and dividends calendars: the entries of each weekday, and
    /// the part of them left by the exchange filter. Row i of the week table shows the i-th
    /// filtered entry of each day, so the table has as many rows as the fullest day.
    /// </summary>
    public class IpoWeekItem
    {
        private readonly Dictionary<DayOfWeek, List<IPOItem>> entries = new Dictionary<DayOfWeek, List<IPOItem>>();
        private readonly Dictionary<DayOfWeek, List<IPOItem>> filtered = new Dictionary<DayOfWeek, List<IPOItem>>();

        public void Add(DayOfWeek day, IPOItem item)
        {
            if (!entries.TryGetValue(day, out List<IPOItem> list))
            {
                list = new List<IPOItem>();
                entries[day] = list;
            }
            list.Add(item);
        }

        /// <summary>The entry goes to the weekday of the date.</summary>
        public void Add(DateTime date, IPOItem item)
        {
            Add(date.DayOfWeek, item);
        }

        public void RemoveCollection()
        {
            entries.Clear();
            filtered.Clear();
        }

        /// <summary>
        /// Keeps the entries whose exchange is one of the checked exchanges; a null list keeps all.
        /// </summary>
        public void ApplyFilter(List<string> exchanges)
        {
            filtered.Clear();
            foreach (KeyValuePair<DayOfWeek, List<IPOItem>> day in entries)
            {
                filtered[day.Key] = exchanges == null ? new List<IPOItem>(day.Value) : day.Value.FindAll(e => exchanges.Contains(e.exchange));
            }
        }

        /// <summary>The number of week rows: the filtered entries of the fullest day.</summary>
        public int GetDataCount()
        {
            int count = 0;
            foreach (List<IPOItem> list in filtered.Values)
            {
                count = Math.Max(count, list.Count);
            }
            return count;
        }

        /// <summary>The filtered entries of a day (empty when it has none).</summary>
        public List<IPOItem> getIpoItemsForDay(DayOfWeek day)
        {
            return filtered.TryGetValue(day, out List<IPOItem> list) ? list : new List<IPOItem>();
        }
    }
}
