/*
 * Wraps one calendar news record as a row of a quick table, turning its fields into cell values,
 * labels, comparison types and column layout by column index. The constructor subscribes to the
 * record's change event, and each change is passed on through fireUpdate to every registered item
 * listener. Dispose removes that subscription again, so it should be called when the row leaves
 * the table. Column indices come from the NEWS_* constants, which must stay in step with
 * columnParams, dataTypes and headerNames. Columns past the fixed set are read from the
 * extraValues and extraLabels dictionaries.
 */
using AccountsPanel;
using System;
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util.settings;
using com.TalnoNor.Trading.data;
using HotKeys;
using com.TalnoNor.Trading;
using Localization;

namespace AccountsPanel
{
    public class NewsItem : ItemBase, Contracts.IQuickTableItem, IDisposable
    {
        public NewsItem(Calendar.NewsRecord news, AppContext2.SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            this.rowId = "";
            itemListeners = new ArrayList();
            this.newsData = news;
            if ((object)this.newsData != null)
            {
                newsData.AddChangedHandler(new System.EventHandler(OnNewsChanged));
            }

            // The row id is the record's own id when it has one. Otherwise it is a number from a
            // static counter shared by every NewsItem, so such rows get ids "1", "2" and so on in
            // creation order.
            if (news.GetId() == null)
            {
                this.rowId = (++instanceCounter).ToString();
            }
            else
            {
                this.rowId = news.GetId();
            }
        }
       
        public Calendar.NewsRecord News
        {
            get
            {
                return newsData;
            }
        }

        /// <summary>
        /// Holds no news record, so only members that do not read newsData work on an item built
        /// this way.
        /// </summary>
        public NewsItem()
            : base(null)
        {
            this.rowId = "";
            itemListeners = new ArrayList();
        }
        
        public void Dispose()
        {
            if ((object)this.newsData != null)
            {
                // A fresh delegate for the same instance and method compares equal to the one
                // added in the constructor, so this removes that subscription.
                newsData.RemoveChangedHandler(new System.EventHandler(OnNewsChanged));
            }
        }

        private void OnNewsChanged(object sender, System.EventArgs e)
        {
            fireUpdate();
        }

        public string ItemId
        {
            get
            {
                return rowId;
            }
        }

        public int ColumnCount()
        {
            return NColumns;
        }

        public virtual void fireUpdate()
        {
            // Listeners are called in the order they were added. Each one gets this item so it can
            // read the new values.
            for (int i = 0; i < itemListeners.Count; i++)
            {
                ((IItemListener)itemListeners[i]).updateItem(this);
            }
        }

        public virtual void addItemListener(IItemListener listener)
        {
            // A listener already in the list is not added a second time, so it is notified only
            // once per update.
            if (!itemListeners.Contains(listener))
            {
                itemListeners.Add(listener);
            }
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (itemListeners.Contains(listener))
            {
                itemListeners.Remove(listener);
            }
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // An index past the dataTypes table is compared as a string.
            if (columnIndex < dataTypes.Length)
                return dataTypes[columnIndex];
            else return QuickTableComparingType.TYPE_STRING;
        }

        virtual public object getValue(int column)
        {
            // An index beyond the fixed columns is served from extraValues when that dictionary
            // has an entry for it. Otherwise the switch below handles it, and an index no case
            // matches reaches the exception at the end.
            if (column >= columnParams.Length  && extraValues.ContainsKey(column))
                return extraValues[column];

            switch (column)
            {
                case NEWS_RECEIVED:
                {
                    // The received time is stored as ticks. It is formatted with the current
                    // user's connection data cache, or with the record's own FDataCache when there
                    // is no connection.
                    return DateFormatter.Format(new System.DateTime(newsData.GetReceivedTicks()), (AppContext2.AppContext.CurrentUser().Connection != null
                         ? AppContext2.AppContext.CurrentUser().Connection.DCache : ((DataCacheBusinessObject)newsData).FDataCache));
                }
                case NEWS_SOURCE:
                {
                    return this.newsData.GetSource();
                }
                case NEWS_SUBJECT:
                {
                    if (string.IsNullOrEmpty(newsData.GetSubject()))
                        return "";

                    // Removes a CDATA wrapper and any trailing ']' and '>' characters, then drops
                    // newlines. For example, "<![CDATA[Rates up]]>" becomes "Rates up".
                    if (this.newsData.GetSubject().StartsWith("<![CDATA["))
                        return this.newsData.GetSubject().Remove(0, "<![CDATA[".Length).TrimEnd(']', '>').Replace("\n","");
                    return this.newsData.GetSubject().Replace("\n", "");
                }
                case NEWS_CONTENT:
                {
                    if (this.newsData.GetContent() != "")
                    {
                        string content = this.newsData.GetContent();
                        // Removes a CDATA prefix, written with or without its leading '<', and any
                        // trailing ']' characters.
                        if(content.StartsWith("![CDATA["))
                            content = content.Remove(0, "![CDATA[".Length).TrimEnd(']');

                        if (content.StartsWith("<![CDATA["))
                            content = content.Remove(0, "<![CDATA[".Length).TrimEnd(']');

                        // When the first newline falls at index 1 to 49, only the text before it
                        // is shown. For "Headline\nBody" the newline is at 8, so the cell shows
                        // "Headline". A newline at index 0 or at 50 and beyond leaves the whole
                        // content.
                        if (content.IndexOf("\n") > 0 && content.IndexOf("\n") < 50)
                            return content.Substring(0, content.IndexOf("\n"));
                        else
                            return content;
                    }
                    return "";
                }
                case NEWS_CATEGORY:
                {
                    return this.newsData.Category;
                }
                case NEWS_SYMBOL:
                {
                    return this.newsData.Symbol;
                }
                case NEWS_PRIORITY:
                {
                    return this.newsData.Priority;
                }
                case NEWS_LINK:
                {
                    return this.newsData.Link;
                }
            }
            throw new System.ArgumentException("Illegal column number for News: " + column);
        }

        virtual public string getColumnLabel(int column, out object value)
        {
            // Extra columns return both their stored value and their stored label.
            if (column >= columnParams.Length && extraLabels.ContainsKey(column))
            {
                value = extraValues[column];
                return extraLabels[column];
            }

            value = getValue(column);

            // Known priority values are shown as localized text: an empty value, "1", "5" and
            // "10". Any other priority falls through to its plain string.
            if (column == NEWS_PRIORITY && value != null)
            {
                if (value.ToString() == "")
                    return Localizer.GetString("panel.News.Priority_All");
                if (value.ToString() == "1")
                    return Localizer.GetString("panel.News.Priority_1");
                if (value.ToString() == "5")
                    return Localizer.GetString("panel.News.Priority_5");
                if (value.ToString() == "10")
                    return Localizer.GetString("panel.News.Priority_10");
            }


            if (value is string) return value.ToString();
            // A DateTime and any other non-null value go through ToString, and null becomes an
            // empty string.
            if (value is DateTime)
                return value.ToString();
            else return value == null ? "" : value.ToString();
        }

        virtual protected string GetHeaderValue(int column)
        {
            return headerNames[column];
        }


        virtual protected string GetHeaderColumnLabel(int column)
        {
            // The header text is the localized string for the header key of that column.
            return Localizer.GetString(GetHeaderValue(column));
        }

        public bool IsActive { get => isActiveFlag; set => isActiveFlag = value; }

        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        public override string ToString()
        {
            return rowId;
        }

        /// <summary>
        /// These indices select the switch cases in getValue. They also index dataTypes and
        /// columnParams, so all three must keep the same column order.
        /// </summary>
        private const int NEWS_RECEIVED = 0;
        private const int NEWS_SOURCE = 1;
        private const int NEWS_SUBJECT = 2;
        private const int NEWS_CONTENT = 3;
        private const int NEWS_CATEGORY = 4;
        private const int NEWS_SYMBOL = 5;
        private const int NEWS_PRIORITY = 6;
        private const int NEWS_LINK = 7;
        /// <summary>
        /// Returned by ColumnCount as the number of fixed columns.
        /// </summary>
        private const int NColumns = 8;

        Calendar.NewsRecord newsData;

        /// <summary>
        /// Shared by all instances and increased only when a record without an id is wrapped.
        /// </summary>
        static int instanceCounter = 0;

        string rowId;

        /// <summary>
        /// Marked NonSerialized, so the listener list is left out when the item is serialized.
        /// </summary>
        [NonSerialized]
        ArrayList itemListeners;

        /// <summary>
        /// The received column is compared as an integer and every other column as a string. The
        /// 'new' modifier hides a member of the same name in the base class.
        /// </summary>
        new static private QuickTableComparingType[] dataTypes = { QuickTableComparingType.TYPE_INTEGER, QuickTableComparingType.TYPE_STRING, QuickTableComparingType.TYPE_STRING, QuickTableComparingType.TYPE_STRING, QuickTableComparingType.TYPE_STRING, QuickTableComparingType.TYPE_STRING, QuickTableComparingType.TYPE_STRING, QuickTableComparingType.TYPE_STRING };

        string[] headerNames =
            { 
 "news.received",
 "news.source",
 "news.subject",
 "news.content",
 "news.category",
 "news.symbol",
 "news.priority"
            };

        /// <summary>
        /// Each entry sets the label key, width and alignment of one column, in the order of the
        /// NEWS_* indices.
        /// </summary>
        static ColumnParams[] columnParams = {
            new ColumnParams("panel.News.Received",150,ColumnAlignment.Center,false,true,false,false,false,0d,30,ColumnFormat.None,true),
            new ColumnParams("panel.News.Source",100,ColumnAlignment.Left,false,true,true,false,false,0d,30,ColumnFormat.None,true),
            new ColumnParams("panel.News.Subject",200,ColumnAlignment.Left,false,true,false,false,false,0d,30,ColumnFormat.None,true),
            new ColumnParams("panel.News.Content",250,ColumnAlignment.Left,false,false,false,false,false,0d,30,ColumnFormat.None,true),
            new ColumnParams("panel.News.Category",100,ColumnAlignment.Left,false,false,false,false,false,0d,30,ColumnFormat.None,true),
            new ColumnParams("panel.News.Symbol",100,ColumnAlignment.Left,false,false,false,false,false,0d,30,ColumnFormat.None,true),
            new ColumnParams("panel.News.Priority",100,ColumnAlignment.Left,false,false,false,false,false,0d,30,ColumnFormat.None,true),
            new ColumnParams("panel.News.Link",100,ColumnAlignment.Left,false,false,false,false,false,0d,30,ColumnFormat.None,true)
        };

        bool isActiveFlag;
    }
}
