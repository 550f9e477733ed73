using System;
using System.Collections.Generic;
using System.Windows.Forms;

using OrderEntry;
using OrderTypes;
using QuickTableControls;

namespace Panels
{
    /// <summary>
    /// The economic calendar panel's content: a table of the economic events the session's data cache
    /// holds (the vendor's EconomicEventMessage entries, DataCache2.GetOptionOrders), one calendar row
    /// (OrderEntry.CalendarTableItem) each, which follows its event's changes. Populate and UpdateItems
    /// read the cache again; destroy empties the table.
    /// </summary>
    public class EconomicCalendarView : UserControl
    {
        private readonly QuickTable table;
        private readonly List<CalendarTableItem> items = new List<CalendarTableItem>();

        public EconomicCalendarView(EconomicCalendar owner)
        {
            table = new QuickTable();
            table.BindTable(new CalendarTableItem(), owner);
            table.AllowTotal = false;
            table.Dock = DockStyle.Fill;
            Controls.Add(table);
        }

        /// <summary>The column headers in the current language.</summary>
        public void Localize()
        {
            table.Localize();
        }

        /// <summary>The table takes the theme's colours.</summary>
        public void ThemeChanged()
        {
            table.ThemeChanged();
        }

        /// <summary>Fills the table from the session's data cache.</summary>
        public void Populate()
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke((Action)Populate);
                return;
            }

            destroy();
            var cache = global::Charting.UserSession.Current?.DCache;
            List<EconomicEventMessage> events = cache != null ? cache.GetOptionOrders() : null;
            if (events == null)
            {
                return;
            }
            foreach (EconomicEventMessage ev in events)
            {
                CalendarTableItem item = new CalendarTableItem(ev, global::Charting.AppContext.Instance.GetSettings());
                items.Add(item);
                table.GetOrCreateRow(item);
            }
        }

        /// <summary>The panel closes: the rows let their events go and the table is emptied.</summary>
        public void destroy()
        {
            foreach (CalendarTableItem item in items)
            {
                item.Dispose();
            }
            items.Clear();
            if (!table.IsDisposed)
            {
                table.ResetRows();
            }
        }
    }
}
