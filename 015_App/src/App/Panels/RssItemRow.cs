/*
 * Wraps one RSS SyndicationItem as a row of the news table, mapping column indexes 0 to 6 to the
 * received time, feed name, source title, subject, one-line summary, joined categories and joined
 * links. ItemId yields the RSS Id when present, otherwise text built from hash codes of the title
 * and first absolute link, or a per-instance counter string once the item is gone. Column layouts
 * live in one static array built by the static constructor and shared by every row. GetDataType
 * makes column 0 compare as a date-time. Dispose only drops the item reference, after which ItemId
 * falls back to the counter value.
 */
using AccountSelection;
using Accounts;

using System;
using System.ServiceModel.Syndication;
using System.Text;

using com.TalnoNor.Trading.util;
using ITableItem2;
using Instruments2;

namespace App.Panels
{
    /// <summary>
    /// Строка таблицы новостей
    /// </summary>
    public class RssItemRow : TableItemBase, ITableItem, IDisposable
    {
        /// <summary>
        /// RSS сообщение
        /// </summary>
        public SyndicationItem SyndicationItem { get; private set; }

        /// <summary>
        /// Показывали ранее это сообщение или нет
        /// </summary>
        public bool IsHighlighted { get; set; }

        /// <summary>
        /// Сконструировать новость из заданного RSS
        /// </summary>
        /// <param name="item">RSS сообщение</param>
        /// <param name="rssFeedName">источник новости</param>
        public RssItemRow(SyndicationItem item, string rssFeedName)
            : base(global::Charting.AppContext.Instance.GetSettings())
        {
            // The counter is static, so each row built in the process gets its own number: the
            // first row gets "0" and the next "1". The value is read only when SyndicationItem is
            // null.
            this.fallbackId = (instanceCounter++).ToString();

            this.SyndicationItem = item;
            // Kept as given and returned unchanged as column 1.
            this.feedName = rssFeedName;
        }
         
        /// <summary>
        /// Runs once, before the first row is used, so every row shares the same counter, builder
        /// and column array.
        /// </summary>
        static RssItemRow()
        {
            instanceCounter = 0;
            idBuilder = new StringBuilder();

            // The order of entries must match the cases in getValue: received, feed, source,
            // subject, content, category, link. The first argument of each entry is the
            // localization key of the column header, and GetColumnParams(i) returns entry i.
            columnParams = new ColumnParams[]{
                new ColumnParams("panel.Rss.QuickTable.Column.Received", 100, ColumnAlignment.RIGHT, false, true, false, false, false, 0, 30, ColumnAlignment2.TEXT, true),
                new ColumnParams("panel.Rss.QuickTable.Column.RssFeed", 100, ColumnAlignment.LEFT, false, false, true, false, false, 0, 30, ColumnAlignment2.TEXT, true),
                new ColumnParams("panel.Rss.QuickTable.Column.Source", 100, ColumnAlignment.LEFT, false, true, true, false, false, 0, 30, ColumnAlignment2.TEXT, true),
                new ColumnParams("panel.Rss.QuickTable.Column.Subject", 100, ColumnAlignment.LEFT, false, true, false, false, false, 0, 30, ColumnAlignment2.TEXT, true),
                new ColumnParams("panel.Rss.QuickTable.Column.Content", 100, ColumnAlignment.LEFT, false, false, false, false, false, 0, 30, ColumnAlignment2.TEXT, true),
                new ColumnParams("panel.Rss.QuickTable.Column.Category", 100, ColumnAlignment.LEFT, false, false, true, false, false, 0, 30, ColumnAlignment2.TEXT, true),
                new ColumnParams("panel.Rss.QuickTable.Column.Link", 100, ColumnAlignment.LEFT, false, true, false, false, false, 0, 30, ColumnAlignment2.TEXT, true)};
        }

        static int instanceCounter;
        private string feedName;
        private string fallbackId;
        /// <summary>
        /// One builder shared by all rows and reused by each ItemId call.
        /// </summary>
        private static StringBuilder idBuilder;
        private static ColumnParams[] columnParams;



        /// <summary>
        /// Получить уникальный идентификатор этой новости
        /// - либо из Id RSS, либо сгенерировать.
        /// </summary>
        public string ItemId
        {
            get
            {
                // Reached after Dispose, or when the row was built with a null item.
                if (this.SyndicationItem == null) { return this.fallbackId; }

                // The builder is shared, so it is emptied first; otherwise hash text from the last
                // call would stay at its front.
                idBuilder.Remove(0, idBuilder.Length);

                if (!string.IsNullOrEmpty(this.SyndicationItem.Id))
                {
                    return this.SyndicationItem.Id;
                }

                // Hash codes are appended as decimal text with no separator. For example, a title
                // hash of -123 and a link hash of 456 give "-123456". With neither a title nor an
                // absolute link the result is an empty string. String hash codes are not
                // guaranteed to match between processes, so these ids are only comparable within
                // one run.
                if (this.SyndicationItem.Title != null && this.SyndicationItem.Title.Text != null)
                {
                    idBuilder.Append(this.SyndicationItem.Title.Text.GetHashCode());
                }

                // Only the first link counts, and only when it is absolute, because AbsoluteUri
                // throws for a relative Uri.
                if (this.SyndicationItem.Links != null && this.SyndicationItem.Links.Count > 0 && this.SyndicationItem.Links[0].Uri.IsAbsoluteUri)
                {
                    idBuilder.Append(this.SyndicationItem.Links[0].Uri.AbsoluteUri.GetHashCode());
                }

                return idBuilder.ToString();
            }
        }

        public int ColumnCount()
        {
            return RssItemRow.columnParams.Length;
        }

        public void addItemListener(          IItemListener listener)
        {  }

        public void removeItemListener(                   IItemListener listener)
        {  }


        /// <summary>
        /// The label is the ToString of the getValue result, and the out value keeps the raw
        /// object, such as the DateTime of column 0.
        /// </summary>
        public string getColumnLabel(int column,
                                     out Object value)
        {
            value = getValue(column);
            return value.ToString();
        }
        public Object getValue(int column)
        {
            switch (column)
            {
                // PublishDate is taken as UTC and turned into the user's local time by the session
                // settings, giving a DateTime that matches the qt_datetime type of GetDataType.
                case 0:
                    // значение, для сортировки и т.д.
                    return SessionSettings.ToLocalTime(SyndicationItem.PublishDate.UtcDateTime, global::Charting.UserSession.Current.DCache);
                case 1:
                    return feedName;
                case 2:
                    // This is empty when the item carries no source feed or title, which some feeds
                    // omit.
                    if (SyndicationItem.SourceFeed == null || SyndicationItem.SourceFeed.Title == null || SyndicationItem.SourceFeed.Title.Text == null)
                    {
                        return string.Empty;
                    }
                    return SyndicationItem.SourceFeed.Title.Text;
                case 3:
                    return SyndicationItem.Title.Text;
                case 4:
                    if (SyndicationItem.Summary != null && SyndicationItem.Summary.Text != null)
                    {
                        // "\r\n" is replaced before "\n", so Windows line ends become one space
                        // and leave no stray '\r'. For example, "a\r\nb\nc " becomes "a b c".
                        return SyndicationItem.Summary.Text.Replace("\r\n", " ").Replace("\n", " ").Trim();
                    }
                    return string.Empty;
                case 5:
                    return this.GetCategoriesText();
                case 6:
                    return this.GetLinksText();
                // Any index outside 0 to 6 yields null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// i must be from 0 to 6; no range check is made.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        /// <summary>
        /// News rows have no account or instrument, so both getters return null.
        /// </summary>
        public com.TalnoNor.Trading.cache.Account GetCurrentAccount()
        {
            return null;
        }

        public global::Trading.Orders.IInstrument GetCurrentInstrument()
        {
            return null;
        }

        public void Dispose()
        {
            SyndicationItem = null;
        }

        /// <summary>
        /// Column 0 sorts as a date-time; every other column uses the base type.
        /// </summary>
        override public QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex == 0)
            {
                return QuickTableComparingType.qt_datetime;
            }
            return base.GetDataType(columnIndex);
        }

        /// <summary>
        /// Категории новости
        /// </summary>
        /// <returns></returns>
        private string GetCategoriesText()
        {
            StringBuilder sb = new StringBuilder();
            // Returning early on an empty list keeps the Remove below from getting a negative
            // start.
            if (SyndicationItem.Categories == null || SyndicationItem.Categories.Count == 0)
            {
                return string.Empty;
            }
            foreach (System.ServiceModel.Syndication.SyndicationCategory category in SyndicationItem.Categories)
            {
                sb.Append(category.Name).Append(", ");
            }
            // Drops the last ", ": with categories a and b the builder holds "a, b, " and returns
            // "a, b".
            return sb.Remove(sb.Length - 2, 2).ToString();
        }

        /// <summary>
        /// Ссылки новости
        /// </summary>
        /// <returns></returns>
        private string GetLinksText()
        {
            StringBuilder sb = new StringBuilder();
            if (SyndicationItem.Links == null || SyndicationItem.Links.Count == 0)
            {
                return string.Empty;
            }
            foreach (SyndicationLink link in SyndicationItem.Links)
            {
                // Each Uri goes through its ToString, so relative links appear as written. The
                // panel splits this text on commas to open each link.
                sb.Append(link.Uri).Append(", ");
            }
            return sb.Remove(sb.Length - 2, 2).ToString();
        }
    }


}
