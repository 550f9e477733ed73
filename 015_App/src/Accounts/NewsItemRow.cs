/*
 * Wraps one news item as a row of an account-selection quick table, giving its cell values,
 * display labels, sort types and column layout for eight fixed columns plus any extra columns held
 * by the base class. The main constructor subscribes to the item's Updated event, so every change
 * to the news object is passed through fireUpdate to each registered item listener. Read state is
 * kept in IsRead and shown by recolouring the attached table row. Dispose must be called to detach
 * the Updated handler from the news object.
 */
using System;
using System.Drawing;
using System.Collections;

namespace Accounts
{
    public class NewsItemRow : TableItemBase, ITableItem2.ITableItem, System.IDisposable
    {
        /// <summary>
        /// 可否已經被閱讀
        /// </summary>
        public bool IsRead
        {
            get { return isRead; }
            private set { isRead = value; }

        }

        #region 建構子
        /// <summary>
        /// Builds a row for the given news item; the row id is the item's own Id, or a process-wide
        /// sequence number when Id is null.
        /// </summary>
        public NewsItemRow(OrderTypes.NewsItem news, SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            isRead = false;
            itemId = string.Empty;
            listeners = new ArrayList();
            headerKeys = new string[]
		{
			"news.received",
			"news.source",
			"news.subject",
			"news.content",
			"news.category",
			"news.symbol",
			"news.priority"
		};
            this.news = news;
            // From here on, every Updated raised by the news object calls fireUpdate, which keeps
            // the news object pointing at this row until Dispose removes the handler.
            this.Source.Updated += new EventHandler(this.OnNewsUpdated);
            // Interlocked keeps ids unique when rows are built on several threads; the shared
            // counter starts at 0, so the first row without an Id gets "1", the next "2".
            this.itemId = ((this.Source.Id == null) ? System.Threading.Interlocked.Increment(ref NewsItemRow.idCounter).ToString() : this.Source.Id);
        }

        /// <summary>
        /// Builds an empty row with no news item and no session settings; Source stays null, which
        /// Dispose checks for.
        /// </summary>
        public NewsItemRow()
            : base(null)
        {
            itemId = string.Empty;
            listeners = new ArrayList();
            headerKeys = new string[]
		{
			"news.received",
			"news.source",
			"news.subject",
			"news.content",
			"news.category",
			"news.symbol",
			"news.priority"
		};
        }
        #endregion
        #region 共用函式和事件

        public OrderTypes.NewsItem Source
        {
            get { return news; }
        }

        /// <summary>
        /// 將新聞立即設為已經看過
        /// </summary>
        /// <param name="isReaded">目前是否要指定為已經被閱讀</param>
        /// <param name="isUpdateInfo">是否要立即更新工具提示資訊</param>
        ///  <param name="isOverwrite">是否要覆蓋已經閱讀的顏色文字</param>
        public void ApplyReadState(bool isReaded, bool isUpdateInfo, bool isOverwrite = true)
        {
            this.IsRead = isReaded;
            if (Row != null)
            {
                if (isReaded)
                {
                    // Read rows take the theme's read-news colour at alpha 122, so they look faded
                    // against unread rows.
                    Row.ForeColor = System.Drawing.Color.FromArgb(122, AppContext2.Instance.ThemeColors.Colors.NewsItem_QuickTableRow_Readed_ForeColor);
                }
                else if (isOverwrite)
                {
                    //還原
                    Row.ForeColor = Color.Empty;
                }
                if (isUpdateInfo)
                {
                    // The tool tip is refreshed only when the row is already placed in a table.
                    if (Row.Table != null)
                        Row.Table.UpdateToolTip();
                }
            }
        }
        #endregion

        #region 共用函式和事件
        public void Dispose()
        {
            if (this.Source != null)
            {
                // A new delegate over the same target and method compares equal to the one added
                // in the constructor, so this removes that subscription.
                this.Source.Updated -= new EventHandler(this.OnNewsUpdated);
            }
        }

        private void OnNewsUpdated(object sender, EventArgs e)
        {
            this.fireUpdate();
        }

        public string ItemId
        {
            get
            {
                return this.itemId;
            }
        }

        public int ColumnCount()
        {
            return 8;
        }

        /// <summary>
        /// Tells each listener, in the order added, that this row changed, passing the row itself.
        /// </summary>
        public virtual void fireUpdate()
        {
            for (int i = 0; i < this.listeners.Count; i++)
            {
                ((AccountSelection.IItemListener)this.listeners[i]).updateItem(this);
            }
        }

        public virtual void addItemListener(AccountSelection.IItemListener listener)
        {
            // Duplicate registrations are ignored, so a listener gets one updateItem call per
            // update.
            if (!this.listeners.Contains(listener))
            {
                this.listeners.Add(listener);
            }
        }

        public virtual void removeItemListener(AccountSelection.IItemListener listener)
        {
            if (this.listeners.Contains(listener))
            {
                this.listeners.Remove(listener);
            }
        }
        #endregion
        /// <summary>
        /// Returns the sort type for a column from the static dataTypes table; any index past its
        /// end sorts as String.
        /// </summary>
        public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < dataTypes.Length)
            {
                return dataTypes[columnIndex];
            }
            return com.TalnoNor.Trading.util.QuickTableComparingType.String;
        }

        /// <summary>
        /// Returns the raw value of a column: extra columns beyond the eight fixed ones come from
        /// the base class's ExtraValues, and columns 0 to 7 are read from the news item.
        /// </summary>
        public virtual object getValue(int column)
        {
            // An extra value is used only for an index past the fixed columns and only when one
            // was stored; any other index goes to the switch, which throws for anything over 7.
            if (column >= columnParams.Length && base.ExtraValues.ContainsKey(column))
            {
                return base.ExtraValues[column];
            }
            switch (column)
            {
                case 0:
                    // The received time is converted through the current user session's data cache
                    // when a session exists, otherwise through the news item's own cache.
                    return SessionSettings.GetConvertedTimeString(this.Source.Time, global::Charting.UserSession.Current != null ? global::Charting.UserSession.Current.DCache : this.Source.FDataCache);
                case 1:
                    return this.Source.Source;
                case 2:
                    if (string.IsNullOrEmpty(this.Source.Title))
                    {
                        return "";
                    }
                    // A CDATA-wrapped title is unwrapped: "<![CDATA[Rates rise]]>" loses its
                    // prefix, then trailing ']' and '>' characters, giving "Rates rise".
                    if (this.Source.Title.StartsWith("<![CDATA["))
                    {
                        return this.Source.Title.Remove(0, "<![CDATA[".Length).TrimEnd(new char[]
				{
					']',
					'>'
				}).Replace("\n", "");
                    }
                    return this.Source.Title.Replace("\n", "");
                case 3:
                    if (!string.IsNullOrEmpty(this.Source.Body))
                    {
                        string text = this.Source.Body;
                        // The body is checked first for the prefix without "<" and then for the
                        // full "<![CDATA[" prefix, each time trimming trailing ']' characters.
                        if (text.StartsWith("![CDATA["))
                        {
                            text = text.Remove(0, "![CDATA[".Length).TrimEnd(new char[]
					{
						']'
					});
                        }
                        if (text.StartsWith("<![CDATA["))
                        {
                            text = text.Remove(0, "<![CDATA[".Length).TrimEnd(new char[]
					{
						']'
					});
                        }
                        // Only a first line break at positions 1 to 49 shortens the body:
                        // "Headline\nmore" returns "Headline", while a break at position 0 or at
                        // 50 or later keeps the whole text.
                        if (text.IndexOf("\n") > 0 && text.IndexOf("\n") < 50)
                        {
                            return text.Substring(0, text.IndexOf("\n"));
                        }
                        return text;
                    }
                    return "";
                case 4:
                    return this.Source.Category;
                case 5:
                    return this.Source.GetSymbol();
                case 6:
                    return this.Source.Impact;
                case 7:
                    return this.Source.Url;
                default:
                    throw new System.ArgumentException("Illegal column number for News: " + column);
            }
        }

        /// <summary>
        /// Returns the display text for a column and hands back the raw value through the out
        /// parameter, so the caller gets both from one call.
        /// </summary>
        public virtual string getColumnLabel(int column, out object value)
        {
            if (column >= columnParams.Length && base.ExtraLabels.ContainsKey(column))
            {
                value = base.ExtraValues[column];
                return base.ExtraLabels[column];
            }
            value = this.getValue(column);
            // Priority values "", "1", "5" and "10" are shown as translated labels; any other
            // priority falls through to its plain string form.
            if (column == 6 && value != null)
            {
                if (value.ToString() == "")
                {
                    return Charting.Localization2.Translate("panel.News.Priority_All");
                }
                if (value.ToString() == "1")
                {
                    return Charting.Localization2.Translate("panel.News.Priority_1");
                }
                if (value.ToString() == "5")
                {
                    return Charting.Localization2.Translate("panel.News.Priority_5");
                }
                if (value.ToString() == "10")
                {
                    return Charting.Localization2.Translate("panel.News.Priority_10");
                }
            }
            if (value is string)
            {
                return value.ToString();
            }
            if (value is System.DateTime)
            {
                return ((System.DateTime)value).ToString();
            }
            // A null value, such as a missing category or link, is shown as an empty string.
            if (value == null)
            {
                return "";
            }
            return value.ToString();
        }

        /// <summary>
        /// Returns the localization key for a column header; the column must be a valid index into
        /// headerKeys.
        /// </summary>
        protected virtual string GetHeaderValue(int column)
        {
            return this.headerKeys[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Charting.Localization2.Translate(this.GetHeaderValue(column));
        }

        public bool IsHighlighted
        {
            get
            {
                return this.isHighlighted;
            }
            set
            {
                this.isHighlighted = value;
            }
        }

        /// <summary>
        /// Returns the static layout of a fixed column; only indices 0 to 7 exist in the table.
        /// </summary>
        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        public override string ToString()
        {
            return ItemId;
        }
        #region static-properties declarations

        /// <summary>
        /// Shared by all rows; it supplies ids only for news items that arrive without an Id.
        /// </summary>
        static int idCounter = 0;
        /// <summary>
        /// One sort type per fixed column, in column order: the received time sorts as a date,
        /// every other column as text.
        /// </summary>
        static com.TalnoNor.Trading.util.QuickTableComparingType[] dataTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[]
		{
			com.TalnoNor.Trading.util.QuickTableComparingType.DateTime,
			com.TalnoNor.Trading.util.QuickTableComparingType.String,
			com.TalnoNor.Trading.util.QuickTableComparingType.String,
			com.TalnoNor.Trading.util.QuickTableComparingType.String,
			com.TalnoNor.Trading.util.QuickTableComparingType.String,
			com.TalnoNor.Trading.util.QuickTableComparingType.String,
			com.TalnoNor.Trading.util.QuickTableComparingType.String,
			com.TalnoNor.Trading.util.QuickTableComparingType.String
		};
        /// <summary>
        /// Layout of the eight fixed columns in the order getValue uses: received, source, subject,
        /// content, category, symbol, priority, link, each with a translation key and a width.
        /// </summary>
        static AccountSelection.ColumnParams[] columnParams = new AccountSelection.ColumnParams[]
		{
			new AccountSelection.ColumnParams("panel.News.Received", 150, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.Left, true),
			new AccountSelection.ColumnParams("panel.News.Source", 100, AccountSelection.ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.Left, true),
			new AccountSelection.ColumnParams("panel.News.Subject", 200, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.Left, true),
			new AccountSelection.ColumnParams("panel.News.Content", 250, AccountSelection.ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.Left, true),
			new AccountSelection.ColumnParams("panel.News.Category", 100, AccountSelection.ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.Left, true),
			new AccountSelection.ColumnParams("panel.News.Symbol", 100, AccountSelection.ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.Left, true),
			new AccountSelection.ColumnParams("panel.News.Priority", 100, AccountSelection.ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.Left, true),
			new AccountSelection.ColumnParams("panel.News.Link", 100, AccountSelection.ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.Left, true)
		};
        #endregion

        #region instance-field declarations
        protected OrderTypes.NewsItem news;
        protected bool isRead = false;
        protected string itemId = string.Empty;
        protected string[] headerKeys;
        /// <summary>
        /// Holds the registered item listeners; fireUpdate casts each entry back to the listener
        /// interface.
        /// </summary>
        protected ArrayList listeners;
        protected bool isHighlighted = false;
        #endregion
    }
}
