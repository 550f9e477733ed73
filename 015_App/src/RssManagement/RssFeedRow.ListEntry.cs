/*
 * Wraps one feed entry as a four-column table row: active flag, name, url and a remove column.
 * Each row takes a sequential string id from a static counter. All rows share one static
 * column-layout array. Cell values are read from the wrapped entry on every getValue call, and
 * getColumnLabel turns them into text for the name and url columns only. Listener registration
 * does nothing, the account and instrument lookups return null, and Dispose drops the entry
 * reference.
 */
using com.TalnoNor.Trading.cache;

using AccountsPanel;
using Calendar;
using Contracts;
using HotKeys;

namespace RssManagement
{
    using System;

    public class RssFeedRow : ItemBase, IQuickTableItem, IDisposable
    {
        /// <summary>
        /// Shared by every row and only ever incremented, so ids are unique within one process run
        /// and restart at zero on the next run.
        /// </summary>
        private static int nextId = 0;
        private IListEntry feed = null;
        private string itemId;
        /// <summary>
        /// The array order defines the column indexes: getValue, getColumnLabel and the manager
        /// control all use 0 for active, 1 for name, 2 for url and 3 for remove.
        /// </summary>
        private static ColumnParams[] columns = {
            new ColumnParams(
            "panel.Rss.QuickTable.Column.Active",
            45,
            ColumnAlignment.Default,
            false,
            true,
            false,
            false,
            false,
            0D,
            30,
            ColumnFormat.Label,
            true),
            new ColumnParams(
            "rssManager.QuickTable.Column.Name",
            105,
            ColumnAlignment.Default,
            false,
            true,
            false,
            false,
            false,
            0D,
            30,
            ColumnFormat.Label,
            true),
            new ColumnParams(
            "rssManager.QuickTable.Column.Url",
            105,
            ColumnAlignment.Default,
            false,
            true,
            false,
            false,
            false,
            0D,
            30,
            ColumnFormat.Label,
            true),
            new ColumnParams(
            "panel.Rss.QuickTable.Column.Remove",
            45,
            ColumnAlignment.Default,
            false,
            true,
            false,
            false,
            false,
            0D,
            30,
            ColumnFormat.Label,
            true)};

        public RssFeedRow(IListEntry item) : base(null)
        {
            // Post-increment, so the first row created gets "0" and the next "1"; the manager's
            // template row also uses up one id.
            itemId = (nextId++).ToString();
            Feed = item;
        }

        public IListEntry Feed
        {
            get
            {
                return feed;
            }
            private set { feed = value; }
        }

        public string ItemId { get { return itemId; } }

        public int ColumnCount()
        {
            return columns.Length;
        }

        #region ItemListeners
        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }
        #endregion

        /// <summary>
        /// Columns 0 and 3 get an empty label, yet value still carries the raw result, so column 0
        /// of an active feed gives value true and label "".
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            if (value == null)
            {
                return string.Empty;
            }
            switch (column)
            {
                case 1:
                    return value.ToString();
                case 2:
                    return value.ToString();

            }
            return String.Empty;
        }

        /// <summary>
        /// The entry is queried on each call rather than cached, so a row refresh after an edit
        /// shows the new name, url or flag. Index 3 and above yield null.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return Feed.IsActive();
                case 1:
                    return Feed.GetName();
                case 2:
                    return Feed.GetUrl();
                default:
                    return null;
            }
        }

        /// <summary>
        /// No bounds check: an index outside 0 to 3 throws IndexOutOfRangeException.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        public Account GetCurrentAccount()
        {
            return null;
        }

        public Instrument2 GetCurrentInstrument()
        {
            return null;
        }

        public void Dispose()
        {
            Feed = null;
        }
    }
}
