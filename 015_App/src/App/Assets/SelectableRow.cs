/*
 * Provides checkable table rows, each holding a selected flag, a value of type T, a color and a
 * line width, shown as four columns. The generic base gets its column sort types and column params
 * from the virtual GetDataTypes and GetColumnParams during construction, so subclasses supply the
 * layout. The number, date and model rows each return four-column arrays and their own text for
 * the value. Rows take a numeric id from a static counter unless forceID is given, and extra
 * columns past the fixed ones are answered from the base dictionaries.
 */
using HotKeys;
using System;
using System.Drawing;
using com.TalnoNor.Trading.util;
using System.Collections.Generic;
using AccountsPanel;
using Calendar;
using Contracts;
using Localization;

namespace App.Assets
{
    internal class SelectableRow<T> : ItemBase, IQuickTableItem
    {
        /// <summary>
        /// The virtual calls here run the most-derived overrides before any derived constructor
        /// body runs, so those overrides must not depend on fields set by a subclass. The line
        /// width is always 1.
        /// </summary>
        public SelectableRow()
            : base(null)
        {
            linewidth = 1;
            OTableItems = new List<IItemListener>();
            columnKeys = new string[0];
            columnDataTypes = GetDataTypes();
            columnParams = GetColumnParams();
        }

        /// <summary>
        /// A non-empty forceID becomes the id as given. Otherwise the counter supplies "1", "2" and
        /// so on, and forced ids do not use up counter values.
        /// </summary>
        public SelectableRow(bool selected, Color color, T value, string forceID = "")
            : this()
        {
            this.selected = selected;
            this.color = color;
            this.value = value;
            if (!string.IsNullOrEmpty(forceID)) this.RowID = forceID;
            else this.RowID = (idCounter++).ToString();
        }

        private bool selected;
        private Color color;
        private T value;
        private int linewidth;
        /// <summary>
        /// Static fields of a generic class exist once per constructed type, so
        /// SelectableRow&lt;double&gt; and SelectableRow&lt;string&gt; each count from 1 and their
        /// rows can share ids.
        /// </summary>
        private static int idCounter = 1;
        private string RowID;
        private List<IItemListener> OTableItems;
        private string[] columnKeys;
        private QuickTableComparingType[] columnDataTypes;
        private ColumnParams[] columnParams;

        /// <summary>
        /// Indices past the subclass's array fall back to NumberOrString.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < columnDataTypes.Length)
                return columnDataTypes[columnIndex];
            else return QuickTableComparingType.NumberOrString;
        }
        public string ItemId
        {
            get
            {
                return RowID;
            }
        }

        public int ColumnCount()
        {
            return columnParams.Length;
        }

        public virtual void addItemListener(IItemListener listener)
        {
            if (!OTableItems.Contains(listener))
                OTableItems.Add(listener);
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (OTableItems.Contains(listener))
                OTableItems.Remove(listener);
        }

        public virtual void fireUpdate()
        {
            for (int i = 0; i < OTableItems.Count; i++)
            {
                OTableItems[i].updateItem(this);
            }
        }

        /// <summary>
        /// Extra values are checked first, but only for indices at or past the fixed column count.
        /// Columns 0 to 3 return the flag, the value, the color and the line width; any other index
        /// gives "".
        /// </summary>
        public object getValue(int column)
        {
            if (column >= columnParams.Length && extraValues.ContainsKey(column))
            {
                return extraValues[column];
            }
            switch (column)
            {
                case 0:
                    return selected;
                case 1:
                    return value;
                case 2:
                    return color;
                case 3:
                    return linewidth;
            }

            return "";
        }

        /// <summary>
        /// Column 0 returns empty text, since its value is the selected flag. Column 1 is delegated
        /// to GetValueLabel, and column 3 appends " px", so the width 1 shows as "1 px". Other
        /// columns, such as the color, use ToString.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            if (column >= columnParams.Length && extraLabels.ContainsKey(column))
            {
                o = extraValues[column];
                return extraLabels[column];
            }
            o = this.getValue(column);
            if (column == 0) return "";
            else if (column == 1)
            {
                return GetValueLabel(o);
            }
            else if (column == 3) return o.ToString() + " px";
            return o.ToString();
        }

        /// <summary>
        /// Returns empty text in the base; subclasses override it to show their own value.
        /// </summary>
        protected virtual string GetValueLabel(object o)
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns null in the base. Overrides return a signed result for the value types they
        /// handle and null otherwise.
        /// </summary>
        protected virtual int? CompareValue(object o1, object o2)
        {
            return null;
        }

        protected virtual string GetHeaderValue(int column)
        {
            return columnKeys[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Localizer.GetValue(GetHeaderValue(column));
        }

        public bool IsEnabled
        {
            get { return _isAllSelected; }
            set { _isAllSelected = value; }
        }
        private bool _isAllSelected = false;

        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        /// <summary>
        /// Called from the constructor; its result sets the sort type for each column.
        /// </summary>
        protected virtual QuickTableComparingType[] GetDataTypes()
        {
            return null;
        }

        /// <summary>
        /// Called from the constructor; its result sets the layout, and its length is what
        /// ColumnCount returns.
        /// </summary>
        protected virtual ColumnParams[] GetColumnParams()
        {
            return null;
        }
    }

    internal class SelectableNumberRow : SelectableRow<double>
    {
        public SelectableNumberRow() : base() { }

        public SelectableNumberRow(bool selected, Color color, double number, string forceID = "") : base(selected, color, number, forceID) { }

        protected override QuickTableComparingType[] GetDataTypes()
        {
            return new QuickTableComparingType[]
            {
                QuickTableComparingType.String,
                QuickTableComparingType.NumberOrString,
                QuickTableComparingType.String,
                QuickTableComparingType.Number
            };
        }

        protected override ColumnParams[] GetColumnParams()
        {
            return new ColumnParams[]
            {
                new ColumnParams("Checked",20,ColumnAlignment.Left, false,true,true),
                new ColumnParams("Number",40,ColumnAlignment.Right, false,true,true),
                new ColumnParams("Color",20,ColumnAlignment.Left, false,true,true),
                new ColumnParams("LineWidth",25,ColumnAlignment.Right, false,true,true)
            };
        }

        protected override string GetValueLabel(object o)
        {
            return o.ToString();
        }

        /// <summary>
        /// The difference is scaled by 1000 and truncated toward zero. For example, 1.2345 against
        /// 1.2340 gives 0.5, which becomes 0, so gaps under 0.001 compare equal, while 2.5 against
        /// 1 gives 1500. o2 is cast to double whenever o1 is one.
        /// </summary>
        protected override int? CompareValue(object o1, object o2)
        {
            if (o1 is double)
            {
                return (int)(((double)o1 - (double)o2) * 1000);
            }
            else
                return null;
        }
    }

    internal class SelectableDateRow : SelectableRow<ExpirationSeriesInfo>
    {
        public SelectableDateRow() : base() { }

        public SelectableDateRow(bool selected, Color color, ExpirationSeriesInfo date, string forceID = "") : base(selected, color, date, forceID) { }

        protected override QuickTableComparingType[] GetDataTypes()
        {
            return new QuickTableComparingType[]
            {
                QuickTableComparingType.String,
                QuickTableComparingType.DateTime,
                QuickTableComparingType.String,
                QuickTableComparingType.Number
            };
        }

        protected override ColumnParams[] GetColumnParams()
        {
            return new ColumnParams[]
            {
                new ColumnParams("Checked",15,ColumnAlignment.Left, false,true,true),
                new ColumnParams("date",50,ColumnAlignment.Left, false,true),
                new ColumnParams("Color",15,ColumnAlignment.Left, false,true,true),
                new ColumnParams("LineWidth",25,ColumnAlignment.Right, false,false,true)
            };
        }

        protected override string GetValueLabel(object o)
        {
            // A year of 1 is the year of the default DateTime, so a date that was never set shows
            // as empty text.
            if (o == null || ((ExpirationSeriesInfo)o).Date.Year == 1) return "";
            return FormatExpiration((ExpirationSeriesInfo)o);
        }

        /// <summary>
        /// Only DateTime arguments are compared, by their ticks, and the result is -1, 0 or 1. Any
        /// other argument type yields null.
        /// </summary>
        protected override int? CompareValue(object o1, object o2)
        {
            if (o1 is DateTime)
            {
                var t2 = ((DateTime)o2).Ticks;
                var t1 = ((DateTime)o1).Ticks;
                if (t1 < t2)
                    return -1;
                else if (t1 > t2)
                    return 1;
                else return 0;
            }
            else
                return null;
        }

        /// <summary>
        /// A name N with day 7 of month 3 gives "N - 7 ", then the localized "general.month.3"
        /// text, then the year. An empty name drops the "N - " prefix, and the day is not
        /// zero-padded.
        /// </summary>
        public static string FormatExpiration(ExpirationSeriesInfo expDateSerieInfo)
        {
            return (string.IsNullOrEmpty(expDateSerieInfo.Name) ? "" : expDateSerieInfo.Name + " - ")+ expDateSerieInfo.Date.Day.ToString() +" " + Localizer.GetValue("general.month." + expDateSerieInfo.Date.Month.ToString()) + " " + expDateSerieInfo.Date.Year.ToString();
        }
    }

    internal class SelectableModelRow : SelectableRow<string>
    {
        public SelectableModelRow() : base() { }

        public SelectableModelRow(bool selected, Color color, string modelName, string forceID = "") : base(selected, color, modelName, forceID) { }

        protected override QuickTableComparingType[] GetDataTypes()
        {
            return new QuickTableComparingType[]
            {
                QuickTableComparingType.String,
                QuickTableComparingType.String,
                QuickTableComparingType.String,
                QuickTableComparingType.Number
            };
        }

        protected override ColumnParams[] GetColumnParams()
        {
            return new ColumnParams[]
            {
                new ColumnParams("Checked",20,ColumnAlignment.Left, false,true,true),
                new ColumnParams("ModelName",40,ColumnAlignment.Left, false,true),
                new ColumnParams("Color",20,ColumnAlignment.Left, false,true,true),
                new ColumnParams("LineWidth",25,ColumnAlignment.Right, false,true,true)
            };
        }

        protected override string GetValueLabel(object o)
        {
            // The model name is appended to the "property.OptionsVolatilityModel." key prefix and
            // looked up through Localizer.
            return Localizer.GetValue("property.OptionsVolatilityModel." + o.ToString());
        }
    }
}
