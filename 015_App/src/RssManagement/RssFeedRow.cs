/*
 * Adapts one feed source record to a table row. getValue maps column 0 to the active flag, 1 to
 * the name label and 2 to the source URL, and getColumnLabel turns only the name and URL into
 * text. The column layout comes from one static array of four column definitions shared by every
 * row; the fourth column has no value and carries the remove image set up by the panel. Each row
 * takes its id from a static counter, so ids differ between rows within a process.
 */
using System;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.cache;
using Instruments2;
using ITableItem2;

namespace RssManagement
{
    public class RssFeedRow : TableItemBase, ITableItem, IDisposable
    {
        #region Constructor

        public RssFeedRow(FeedSourceInfo item) : base(null)
        {
            // Post-increment gives the first row id "0", the next "1", and so on; the counter is
            // shared by every row created, including the row built on an empty source that the
            // panel binds when setting up its table.
            ItemId = ((_itemId++).ToString());
            Feed = item;
        }
        #endregion

        #region Properties

        public FeedSourceInfo Feed
        {
            get => _rss;
            private set => _rss = value;
        }

        public string ItemId { get; }

        #endregion

        #region Visual representation
        public int ColumnCount()
        {
            return Columns.Length;
        }

        public void addItemListener(IItemListener listener) { }

        public void removeItemListener(IItemListener listener) { }

        /// <summary>
        /// Returns empty text for the active column (0) and for any column whose value is null,
        /// such as the remove column (3) or a URL that was never set; the raw value still goes out
        /// through value.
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
                    {
                        return value.ToString();
                    }                    
                case 2:
                    {
                        return value.ToString();
                    }                    
                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// Columns outside 0 to 2, including the remove column 3, yield null. Feed must be
        /// non-null, so calling this after Dispose throws a NullReferenceException.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return Feed.Active;
                case 1:
                    return Feed.NameLabel;
                case 2:
                    return Feed.SourceUrl;
                default:
                    return null;
            }
        }

        /// <summary>
        /// There is no bounds check: i must be 0 to 3, matching the four entries of Columns.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return Columns[i];
        }

        /// <summary>
        /// A feed row carries no account or instrument, so both lookups return null.
        /// </summary>
        public Account GetCurrentAccount()
        {
            return null;
        }

        public IInstrument GetCurrentInstrument()
        {
            return null;
        }

        /// <summary>
        /// Only drops this row's reference; the feed object itself is unchanged and may still be
        /// held by the panel's list.
        /// </summary>
        public void Dispose()
        {
            Feed = null;
        }

        #endregion

        #region Fields
        private static int _itemId = 0;

        private FeedSourceInfo _rss;

        #endregion

        #region Constants
        /// <summary>
        /// The order of entries fixes the column indices that getValue and the panel rely on: 0
        /// active, 1 name, 2 URL, 3 remove.
        /// </summary>
        private static readonly ColumnParams[] Columns =
        {
            new ColumnParams("panel.Rss.QuickTable.Column.Active", 45, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Left, true),
            new ColumnParams("rssManager.QuickTable.Column.Name", 105, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Left, true),
            new ColumnParams("rssManager.QuickTable.Column.Url", 105, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Left, true),
            new ColumnParams("panel.Rss.QuickTable.Column.Remove", 45, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Left, true)
        };
        #endregion
    }
}
