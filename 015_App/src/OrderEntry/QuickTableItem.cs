/*
 * Grid row model that holds a localization key for its name, a value label, a group and a sort
 * index, and exposes them as four columns. Column types and layout come from static tables shared
 * by every row, indexed the same way as getValue's cases. Grid code reads cells through getValue
 * or getColumnLabel and column metadata through GetDataType and GetColumnParams. Registered
 * IItemListeners receive updateItem whenever the RowValue or GroupLabel setter runs.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using HotKeys;
using Localization;
using AccountsPanel;
using Contracts;

namespace OrderEntry{
    //Quick table Row Item
    public class QuickTableItem : ItemBase, IQuickTableItem
    {
        private string itemId;
        private string rowLocalizationKey;
        private string label;
        private string group;
        private Int32 sortIndex;
        private List<IItemListener> listeners;

        /// <summary>
        /// A non-empty explicit itemId wins. When a row is built with itemId null, its id is the
        /// localization key, so rows that share a key and have no id also share an id.
        /// </summary>
        public string ItemId
        {
            get
            {
                if (string.IsNullOrEmpty(this.itemId) == false)
                    return this.itemId;
                return this.rowLocalizationKey;
            }
        }
        //Column structure
        private static QuickTableComparingType[] columnTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.STRING, 
            QuickTableComparingType.STRING, 
            QuickTableComparingType.STRING,
            QuickTableComparingType.INT
        };
        /// <summary>
        /// Entries match getValue's columns: 0 name, 1 value, 2 group, 3 sort index, and
        /// ColumnCount returns this length, 4. The first two headers are localized once, when the
        /// type initializes. The Group and SortIndex headers are literal text.
        /// </summary>
        private static ColumnParams[] columnDefinitions = new ColumnParams[]
{
            new ColumnParams( Localizer.Localized("OrderEntry.quickTable.Name"), 270, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnFormat.None, true),
            new ColumnParams( Localizer.Localized("OrderEntry.quickTable.Value"), 230, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnFormat.None, true),
            new ColumnParams( "Group", 80, ColumnAlignment.Left, false, false, true, false, false, 0, 30, ColumnFormat.None, true),
            new ColumnParams( "SortIndex", 80, ColumnAlignment.Left, false, false, true, false, false, 0, 30, ColumnFormat.None, true)
};

        public String RowValue
        {
            get { return this.label; }
            set { this.label = value; this.fireUpdate(); }
        }

        public String GroupLabel
        {
            get { return this.group; }
            set { this.group = value; this.fireUpdate(); }
        }
		
        public QuickTableItem(String rowLocalizationKey, String rowValue, String groupLocalizedStr, Int32 sortIndex, SessionSettings sessionSettings, String itemId=null) : base (sessionSettings)
        {
            // The list must exist before RowValue is set on the next lines, because that setter
            // calls fireUpdate, which iterates the listeners.
            listeners = new List<IItemListener>();
            this.rowLocalizationKey = rowLocalizationKey;
            this.RowValue = rowValue;
            // The group is assigned to the field directly, so unlike GroupLabel it sends no
            // update.
            this.group = groupLocalizedStr;
            this.sortIndex = sortIndex;
            this.itemId = itemId;
        }

        public Int32 ColumnCount()
        {
            return columnDefinitions.Length;
        }

        /// <summary>
        /// Duplicate registrations are ignored, so each listener gets one updateItem per change.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener) == false)
                listeners.Add(listener);
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
                listeners.Remove(listener);
        }

        public virtual void fireUpdate()
        {
            // Listeners are notified in registration order.
            for (int i = 0; i < listeners.Count; i++)
            {
                listeners[i].updateItem(this);
            }
        }
        public object getValue(Int32 column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        // The name is localized on every read rather than stored.
                        return Localizer.Localized(this.rowLocalizationKey, DateFormatter.NoTranslation);
                    case 1:
                        return this.label;
                    case 2:
                        return this.group;
                    case 3:
                        return this.sortIndex;
                    default:
                        // Unknown column indices yield an empty string instead of throwing.
                        return "";
                }
            }
            catch (Exception e)
            {
                // A failing lookup is logged and shows as an empty cell.
                Utils.LogException(e);
            }
            return "";
        }

        public virtual string getColumnLabel(Int32 column, out object o)
        {
            o = this.getValue(column);
            // A null label or group gives "", while the boxed sort index prints as digits, for
            // example 5 gives "5".
            if (o == null)
                return "";
            return o.ToString();
        }

        public override QuickTableComparingType GetDataType(Int32 columnIndex)
        {
            // Indices 4 and above report OBJECT.
            if (columnIndex < columnTypes.Length)
                return columnTypes[columnIndex];
            return QuickTableComparingType.OBJECT;
        }

        //Return the column params
        public ColumnParams GetColumnParams(Int32 i)
        {
            // i must be 0 to 3. Columns 2 and 3 are marked ColumnFix on every request.
            ColumnParams columnParams = columnDefinitions[i];
            // set group and sortIndex column fixed
            if (i == 2 || i == 3)
                columnParams.ColumnFix = true;

            return columnParams;
        }
    }
}
