/*
 * A plain table item with three text columns, holding an id, a name and a group. The constructors
 * assign each item the next number from a shared static counter as its id. getValue serves the
 * three columns, translating the name and group when the localizer knows them as keys. The static
 * constructor builds the shared column definitions and type array that ColumnCount,
 * GetColumnParams and GetDataType read.
 */
using System;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using Core2;
using ITableItem2;
using Resources;

namespace TableItems
{
    public partial class DataItem : TableItemBase, ITableItem
    {
        public string ItemId
        {
            get { return _id; }
        }

        /// <summary>The tag the row was made with (the settings screen's PropertyCategory of a category row).</summary>
        public object Category => _tag;

        /// <summary>
        /// This constructor leaves the id, name and group unset.
        /// </summary>
        public DataItem()
            : base(null)
        {
        }

        public DataItem(string name, string group, SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            // The shared counter is read and then incremented, so each item made by these
            // constructors gets the next id as a decimal string.
            int id = s_nextId++;
            _id = id.ToString();
            _name = name;
            _group = group;
        }

        public DataItem(string name, string group, SessionSettings sessionSettings, object tag)
            : this(name, group, sessionSettings)
        {
            _tag = tag;
        }

        /// <summary>
        /// The item keeps no listener list; registering and removing listeners does nothing.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public int ColumnCount()
        {
            return Columns.Length;
        }

        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        return _id;
                    case 1:
                        // Name and group are treated as resource keys when the localizer knows
                        // them, and shown as given otherwise.
                        if (Localizer.HasKey(_name))
                            return Charting.Localization2.Translate(_name);
                        return _name;
                    case 2:
                        if (Localizer.HasKey(_group))
                            return Charting.Localization2.Translate(_group);
                        return _group;
                    // Any column past the third returns an empty string. An exception while
                    // translating is logged and also returns an empty string.
                    default:
                        return "";
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return "";
            }
        }

        /// <summary>
        /// Returns the value's text, or an empty string for null, and also hands back the raw
        /// value.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            if (o == null)
                return "";
            return o.ToString();
        }

        public ColumnParams GetColumnParams(int i)
        {
            // There is no bounds check; an index past the three definitions throws
            // IndexOutOfRangeException.
            return Columns[i];
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return ColumnTypes[columnIndex];
        }

        static DataItem()
        {
            // The type array's three entries stay at the enum's default value.
            ColumnTypes = new QuickTableComparingType[3];
            // The order of these definitions matches getValue's cases 0, 1 and 2.
            Columns = new ColumnParams[]
            {
                new ColumnParams("ID", 80, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
                new ColumnParams("Name", 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
                new ColumnParams("Group", 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true)
            };
        }
    }
}
