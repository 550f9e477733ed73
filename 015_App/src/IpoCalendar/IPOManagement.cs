using System;
using System.Collections.Generic;
using Exchange2;

namespace IpoCalendar
{
    /// <summary>
    /// The IPO calendar's source of offerings: the listed IPOs and the upcoming ones whose listing date falls in a
    /// period. The program's source holds no IPO request, message or cache (the data cache keeps no offerings, and
    /// nothing fills IpoInfoItem), so both lists are empty and the calendar shows its empty state; the lists are
    /// filtered by date here so a source added later only has to supply the items.
    /// </summary>
    public class IPOManagement
    {
        private readonly TradeHistory.DataCache2 cache;
        private readonly List<IpoInfoItem> items = new List<IpoInfoItem>();

        public IPOManagement(TradeHistory.DataCache2 cache)
        {
            this.cache = cache;
        }

        /// <summary>The data cache the offerings belong to.</summary>
        public TradeHistory.DataCache2 Cache => cache;

        /// <summary>The offerings already listed (their listing date has passed) whose listing date is within [from, to].</summary>
        public List<IpoInfoItem> GetListedIpoInfo(DateTime from, DateTime to)
        {
            return Select(from, to, true);
        }

        /// <summary>The offerings not listed yet whose listing date is within [from, to].</summary>
        public List<IpoInfoItem> GetUpcomingIpoInfo(DateTime from, DateTime to)
        {
            return Select(from, to, false);
        }

        private List<IpoInfoItem> Select(DateTime from, DateTime to, bool listed)
        {
            var result = new List<IpoInfoItem>();
            DateTime now = DateTime.Now;
            foreach (IpoInfoItem item in items)
            {
                DateTime date = item.GetDate();
                if (date < from || date > to)
                {
                    continue;
                }
                if ((date <= now) == listed)
                {
                    result.Add(item);
                }
            }
            return result;
        }
    }
}
