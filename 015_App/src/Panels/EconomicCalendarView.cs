using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Localization;
using OrderTypes;

namespace Panels
{
    /// <summary>
    /// The economic calendar panel's content: the economic events the session's data cache holds (the
    /// vendor's EconomicEventMessage entries, DataCache2.GetOptionOrders), one line each - date, country,
    /// event, period, importance, actual, forecast, previous and remark - oldest first. Populate and
    /// UpdateItems read the cache again; destroy empties the list.
    /// </summary>
    public class EconomicCalendarView : UserControl
    {
        private readonly EconomicCalendar owner;
        private readonly ListView list;

        // The columns' localization keys and the text shown when a key has no translation.
        private static readonly string[][] columnTexts =
        {
            new[] { "panel.economicCalendar.Date", "Date" },
            new[] { "panel.economicCalendar.Country", "Country" },
            new[] { "panel.economicCalendar.Event", "Event" },
            new[] { "panel.economicCalendar.Period", "Period" },
            new[] { "panel.economicCalendar.Importance", "Importance" },
            new[] { "panel.economicCalendar.Actual", "Actual" },
            new[] { "panel.economicCalendar.Forecast", "Forecast" },
            new[] { "panel.economicCalendar.Previous", "Previous" },
            new[] { "panel.economicCalendar.Remark", "Remark" },
        };

        private static readonly int[] columnWidths = { 120, 70, 180, 70, 70, 70, 70, 70, 200 };

        public EconomicCalendarView(EconomicCalendar owner)
        {
            this.owner = owner;
            list = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false,
            };
            for (int i = 0; i < columnTexts.Length; i++)
            {
                list.Columns.Add(string.Empty, columnWidths[i]);
            }
            Controls.Add(list);
            Localize();
        }

        /// <summary>The column headers in the current language.</summary>
        public void Localize()
        {
            for (int i = 0; i < columnTexts.Length && i < list.Columns.Count; i++)
            {
                string text = Localizer.GetString(columnTexts[i][0]);
                list.Columns[i].Text = string.IsNullOrEmpty(text) || text == columnTexts[i][0] ? columnTexts[i][1] : text;
            }
        }

        /// <summary>The list takes the panel's colours.</summary>
        public void ThemeChanged()
        {
            list.BackColor = owner != null ? owner.BackColor : BackColor;
            list.ForeColor = owner != null ? owner.ForeColor : ForeColor;
        }

        /// <summary>Fills the list from the session's data cache.</summary>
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

            List<EconomicEventMessage> events = ReadEvents();
            events.Sort((a, b) => a.Date.CompareTo(b.Date));

            list.BeginUpdate();
            try
            {
                list.Items.Clear();
                foreach (EconomicEventMessage ev in events)
                {
                    var item = new ListViewItem(ev.Date == default(DateTime) ? string.Empty : ev.Date.ToString("g"));
                    item.SubItems.Add(ev.Country ?? string.Empty);
                    item.SubItems.Add(ev.EventName ?? string.Empty);
                    item.SubItems.Add(ev.Period ?? string.Empty);
                    item.SubItems.Add(ev.Importance ?? string.Empty);
                    item.SubItems.Add(ev.Actual ?? string.Empty);
                    item.SubItems.Add(ev.Forecast ?? string.Empty);
                    item.SubItems.Add(ev.Previous ?? string.Empty);
                    item.SubItems.Add(ev.Remark ?? string.Empty);
                    item.Tag = ev;
                    list.Items.Add(item);
                }
            }
            finally
            {
                list.EndUpdate();
            }
        }

        /// <summary>New events came: the list is read again.</summary>
        public void UpdateItems()
        {
            Populate();
        }

        /// <summary>The panel closes: the list is emptied.</summary>
        public void destroy()
        {
            if (!IsDisposed)
            {
                list.Items.Clear();
            }
        }

        private static List<EconomicEventMessage> ReadEvents()
        {
            var cache = Core2.AppContext.AppSession()?.AccountData?.DCache;
            if (cache == null)
            {
                return new List<EconomicEventMessage>();
            }
            return cache.GetOptionOrders() ?? new List<EconomicEventMessage>();
        }
    }
}
