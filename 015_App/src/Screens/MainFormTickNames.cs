using System;
using System.Collections.Generic;
using System.Linq;

namespace Screens
{
    /// <summary>
    /// What the main window's tick reads of the session: the positions selected in the open positions view (the
    /// menu items that act on a selection are enabled by their count; with true, only the positions that carry a
    /// stop loss or take profit), and the trading calendar of the overnight margin notice.
    /// </summary>
    internal static class MainFormTickNames
    {
        extension(Charting.UserSession session)
        {
            public SessionSelection GetSelection()
            {
                return SessionSelection.Current;
            }
        }

        extension(Trading.Core.AppContext context)
        {
            public SessionHolidays GetHolidays()
            {
                return SessionHolidays.Current;
            }
        }
    }

    /// <summary>The positions selected in the open positions view (Positions.PositionsView).</summary>
    public class SessionSelection
    {
        internal static readonly SessionSelection Current = new SessionSelection();

        public List<OrderTypes.Position2> GetSelectedItems()
        {
            return GetSelectedItems(false);
        }

        /// <summary>All the selected positions, or (true) those with a stop loss or take profit order.</summary>
        public List<OrderTypes.Position2> GetSelectedItems(bool withProtectiveOrders)
        {
            Positions.PositionsPanel view = Positions.PositionsView.GetCurrent();
            List<OrderTypes.Position2> positions = view?.GetSelectedPositions() ?? new List<OrderTypes.Position2>();
            if (!withProtectiveOrders)
            {
                return positions;
            }
            return positions.Where(p => p != null && (p.GetStopLoss() != null || p.GetTakeProfit() != null)).ToList();
        }
    }

    /// <summary>
    /// The trading calendar the notices read: the last trading moment of a day. No session calendar (trading hours,
    /// holidays) comes with the data caches in this build, so a day trades to its end.
    /// </summary>
    public class SessionHolidays
    {
        internal static readonly SessionHolidays Current = new SessionHolidays();

        public DateTime GetLastTradingTime(DateTime date, TradeHistory.DataCache2 cache)
        {
            return date.Date.AddDays(1).AddSeconds(-1);
        }
    }
}
