/*
 * Provides checklist rows that carry a selected flag, a colour, one typed value and a line width,
 * shown as four columns: flag, value, colour and width. ValueItem<T> fills its sort-type and
 * column-parameter arrays in its constructor by calling virtual hooks that DoubleItem,
 * ExpiryDateItem and ModelNameItem override. Each subclass also chooses how the value column is
 * labelled. Row ids come from a counter unless the caller forces one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Instruments2;
using Resources;
using ITableItem2;
using com.TalnoNor.Trading.util;
using Accounts;
using AccountSelection;
using BAMB = OrderTypes.ExpiryDate;

namespace MarketDepth
{
    internal partial class ValueItem<T> : TableItemBase, ITableItem
    {
        /// <summary>
        /// The line width starts at 1. The two arrays come from virtual hooks, which run the
        /// subclass override before the subclass constructor body, so overrides must not rely on
        /// instance fields; the ones below build literal arrays only.
        /// </summary>
        public ValueItem()
            : base(null)
        {
            anwy = 1;
            anxb = new List<IItemListener>();
            anxc = new string[0];
            anxe = GetDataTypes();
            anxf = GetColumnParams();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the column arrays exist before the
        /// row's own values are set.
        /// </summary>
        public ValueItem(bool selected, Color color, T value, string forceID = "")
            : this()
        {
            anwv = selected;
            anww = color;
            anwx = value;
            if (!string.IsNullOrEmpty(forceID))
            {
                anxa = forceID;
            }
            else
            {
                // Without a forced id the counter supplies one and then advances; with the counter
                // at 1, the first such item gets "1" and the next gets "2".
                anxa = (anwz++).ToString();
            }
        }

        /// <summary>
        /// Sets the counter's starting value before any instance is created.
        /// </summary>
        static ValueItem()
        {
            anwz = 1;
        }

        /// <summary>
        /// Columns beyond the subclass's type array, such as extra columns, sort as numbers.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < anxe.Length)
            {
                return anxe[columnIndex];
            }
            return QuickTableComparingType.TExchangeNumber;
        }

        public string ItemId
        {
            get
            {
                return anxa;
            }
        }

        public int ColumnCount()
        {
            return anxf.Length;
        }

        public virtual void addItemListener(IItemListener listener)
        {
            if (!anxb.Contains(listener))
            {
                anxb.Add(listener);
            }
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (anxb.Contains(listener))
            {
                anxb.Remove(listener);
            }
        }

        public virtual void fireUpdate()
        {
            for (int i = 0; i < anxb.Count; i++)
            {
                anxb[i].updateItem(this);
            }
        }

        /// <summary>
        /// Extra columns past the fixed ones are served from ExtraValues when present. Otherwise
        /// columns 0 to 3 map to selected, value, colour and width, and anything else yields an
        /// empty string.
        /// </summary>
        public object getValue(int column)
        {
            if (column >= anxf.Length && ExtraValues.ContainsKey(column))
            {
                return ExtraValues[column];
            }
            switch (column)
            {
                case 0:
                    return anwv;
                case 1:
                    return anwx;
                case 2:
                    return anww;
                case 3:
                    return anwy;
                default:
                    return "";
            }
        }

        /// <summary>
        /// The check tests ExtraLabels but reads from ExtraValues, so an extra column needs an
        /// entry in both dictionaries.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            if (column >= anxf.Length && ExtraLabels.ContainsKey(column))
            {
                o = ExtraValues[column];
                return ExtraLabels[column];
            }
            o = getValue(column);
            // The flag column is labelled with empty text and carries only its value through o.
            if (column == 0)
            {
                return "";
            }
            if (column == 1)
            {
                return GetValueLabel(o);
            }
            // Width is labelled in pixels, so the default width shows as "1 px".
            if (column == 3)
            {
                return o + " px";
            }
            return o.ToString();
        }

        /// <summary>
        /// The base gives an empty label; each subclass supplies its own text for the value column.
        /// </summary>
        protected virtual string GetValueLabel(object o)
        {
            return string.Empty;
        }

        /// <summary>
        /// Null means the hook gives no ordering of its own.
        /// </summary>
        protected virtual int? CompareValue(object o1, object o2)
        {
            return null;
        }

        protected virtual string GetHeaderValue(int column)
        {
            return anxc[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Charting.Localization2.Translate(GetHeaderValue(column));
        }

        public bool IsSelected
        {
            get
            {
                return anxd;
            }
            set
            {
                anxd = value;
            }
        }

        public ColumnParams GetColumnParams(int i)
        {
            return anxf[i];
        }

        /// <summary>
        /// Both base hooks return null, so a concrete row type needs overrides for both.
        /// </summary>
        protected virtual QuickTableComparingType[] GetDataTypes()
        {
            return null;
        }

        protected virtual ColumnParams[] GetColumnParams()
        {
            return null;
        }
    }

    internal partial class DoubleItem : ValueItem<double>
    {
        public DoubleItem()
        {
        }

        public DoubleItem(bool selected, Color color, double number, string forceID = "")
            : base(selected, color, number, forceID)
        {
        }

        /// <summary>
        /// The value column sorts as a number; the flag and colour columns sort as text.
        /// </summary>
        protected override QuickTableComparingType[] GetDataTypes()
        {
            return new[] { QuickTableComparingType.TExchangeString, QuickTableComparingType.TExchangeNumber, QuickTableComparingType.TExchangeString, QuickTableComparingType.TExchangeStringNumbers };
        }

        protected override ColumnParams[] GetColumnParams()
        {
            return new[] {
                                 new ColumnParams("Checked", 20, ColumnAlignment.text,         false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true) ,
                                 new ColumnParams("Number", 40, ColumnAlignment.number,       false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true),
                                 new ColumnParams("Color", 20, ColumnAlignment.text,         false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true) ,
                                 new ColumnParams("LineWidth", 25, ColumnAlignment.number,       false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true)
                             };
        }

        protected override string GetValueLabel(object o)
        {
            return o + "";
        }

        /// <summary>
        /// Scales the difference by 1000 and truncates it to an int, so differences below 0.001
        /// count as equal: 1.2345 against 1.2340 gives 0.5, which truncates to 0.
        /// </summary>
        protected override int? CompareValue(object o1, object o2)
        {
            if (o1 is double)
            {
                // The difference is truncated toward zero, so the sign of the result shows which
                // value is larger.
                return (int)((((double)o1) - ((double)o2)) * 1000);
            }
            return null;
        }
    }

    /// <summary>
    /// The value column sorts as a comparable string and is labelled with FormatExpiryDate.
    /// </summary>
    internal class ExpiryDateItem : ValueItem<BAMB>
    {
        public ExpiryDateItem()
        {
        }

        public ExpiryDateItem(bool selected, Color color, BAMB date, string forceID = "")
            : base(selected, color, date, forceID)
        {
        }

        protected override QuickTableComparingType[] GetDataTypes()
        {
            return new[] { QuickTableComparingType.TExchangeString, QuickTableComparingType.TComparableString, QuickTableComparingType.TExchangeString, QuickTableComparingType.TExchangeStringNumbers };
        }

        protected override ColumnParams[] GetColumnParams()
        {
            return new[] {
                                 new ColumnParams("Checked", 15 , ColumnAlignment.text, false, true,true, false, false, 0.0, 30, ColumnAlignment2.none, true),
                                 new ColumnParams("date", 50, ColumnAlignment.text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
                                 new ColumnParams("Color", 15, ColumnAlignment.text, false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true),
                                 new ColumnParams("LineWidth",25, ColumnAlignment.number,

                                     false,
                                     false,
                                     true,
                                     false,
                                     false,
                                     0.0, 30, ColumnAlignment2.none, true)
                             };
        }

        /// <summary>
        /// Year 1 is the year of DateTime's default value, so an unset date gets a blank label, and
        /// so does null.
        /// </summary>
        protected override string GetValueLabel(object o)
        {
            if (o == null || ((BAMB)o).Date.Year == 1)
            {
                return "";
            }
            return FormatExpiryDate((BAMB)o);
        }

        /// <summary>
        /// Compares tick counts and returns 1 when o1 is later, -1 when o2 is later and 0 when they
        /// are equal. Null is returned unless o1 is a DateTime.
        /// </summary>
        protected override int? CompareValue(object o1, object o2)
        {
            if (o1 is DateTime)
            {
                var longOne = ((DateTime)o2).Ticks;
                var longTwo = ((DateTime)o1).Ticks;
                if (longOne > longTwo)
                {
                    return -1;
                }
                if (longOne < longTwo)
                {
                    return 1;
                }
                return 0;
            }
            return null;
        }

        /// <summary>
        /// Adds the series group name and a dash only when the name is non-empty, then the day, the
        /// month name looked up as "general.month." plus the month number, and the year. For day 5
        /// of month 3 with no group, the result is "5 ", then the translation of "general.month.3",
        /// a space and the year.
        /// </summary>
        public static string FormatExpiryDate(BAMB expDateSerieInfo)
        {
            return (String.IsNullOrEmpty(expDateSerieInfo.SeriesGroupName) ? "" : expDateSerieInfo.SeriesGroupName + " - ") + expDateSerieInfo.Date.Day + " " + Charting.Localization2.Translate("general.month." + expDateSerieInfo.Date.Month) + " " + expDateSerieInfo.Date.Year;
        }
    }

    internal class ModelNameItem : ValueItem<string>
    {
        public ModelNameItem()
        {
        }

        public ModelNameItem(bool selected, Color color, string modelName, string forceID = "")
            : base(selected, color, modelName, forceID)
        {
        }

        protected override QuickTableComparingType[] GetDataTypes()
        {
            return new[] { QuickTableComparingType.TExchangeString, QuickTableComparingType.TExchangeString, QuickTableComparingType.TExchangeString, QuickTableComparingType.TExchangeStringNumbers };
        }

        protected override ColumnParams[] GetColumnParams()
        {
            return new[] {
                                 new ColumnParams("Checked", 20, ColumnAlignment.text, false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true),
                                 new ColumnParams("ModelName", 40, ColumnAlignment.text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
                                 new ColumnParams("Color", 20, ColumnAlignment.text, false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true),
                                 new ColumnParams("LineWidth", 25, ColumnAlignment.number, false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true)
                             };
        }

        /// <summary>
        /// The model name is appended to a fixed localization prefix, so each model needs a
        /// matching "property.OptionsVolatilityModel." entry to show translated text.
        /// </summary>
        protected override string GetValueLabel(object o)
        {
            return Charting.Localization2.Translate("property.OptionsVolatilityModel." + o);
        }
    }
}
