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
}
