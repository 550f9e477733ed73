/*
 * Base class for tools that draw a list of levels stored as a FibonacciLevel array. SetLevels,
 * AddLevel, RemoveLevel, RemoveLevelAt and callBack each replace the whole array, with callBack
 * rebuilding it from the Level entries that Properties writes. GetLineStyle turns one level's
 * settings into a pen, font and colour bundle, and falls back to the tool's own style when the
 * level is absent or disabled. CalculatePriceByLevel is virtual and returns 0 here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using App.Charts.Drawings;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using Localization;

namespace ChartTools
{
    /// <summary>
    /// Базовый класс для инструментов с уровнями
    /// </summary>
    public abstract partial class FibonacciBase : ChartDrawingTool
    {
        public partial class LineStyleSet
        {
            /// <summary>
            /// The setters are private, so a LineStyleSet cannot change after construction.
            /// </summary>
            public Pen LinePen
            {
                get
                {
                    return linePen;
                }
                private set
                {
                    linePen = value;
                }
            }

            public Font CaptionFont
            {
                get
                {
                    return captionFont;
                }
                private set
                {
                    captionFont = value;
                }
            }

            public Color CaptionFontColor
            {
                get
                {
                    return captionFontColor;
                }
                private set
                {
                    captionFontColor = value;
                }
            }

            public LineStyleSet(Pen linePen, Font captionFont, Color captionFontColor)
            {
                LinePen = linePen;
                CaptionFont = captionFont;
                CaptionFontColor = captionFontColor;
            }
        }

        protected FibonacciBase()
        {
            // Starting with an empty array rather than null lets the add, remove and property code
            // run before any level is set.
            levels = new FibonacciLevel[0];
        }

        protected void SetLevels(double[] lines)
        {
            // This builds a new array with one level per value, in the given order, and replaces
            // any earlier levels along with their styles.
            levels = new FibonacciLevel[lines.Length];
            for (int i = 0; i < lines.Length; i++)
            {
                levels[i] = new FibonacciLevel(lines[i]);
            }
        }

        /// <summary>
        /// Настройки пера для уровня
        /// </summary>
        public LineStyleSet GetLineStyle(bool highlight, FibonacciLevel[] options, int index)
        {
            // options may be null, but when it is not, index must lie within its bounds. A null or
            // disabled entry uses the fallback below.
            if (options != null && options[index] != null && options[index].IsEnabled())
            {
                // This branch creates a new Pen on each call, while the fallback returns the
                // tool's own HighlightLinePen or StylePen. Disposing the result in the fallback
                // case therefore disposes the tool's pen.
                Pen item = new Pen(highlight ? Lighten(options[index].GetLine().Color) : options[index].GetLine().Color, (float)options[index].GetLine().Width);
                Utils.SetPenStyle(item, options[index].GetLine().Style);
                Font item2 = options[index].GetFont();
                Color item3 = options[index].GetFontColor();
                return new LineStyleSet(item, item2, item3);
            }
            return new LineStyleSet(highlight ? HighlightLinePen : StylePen, TextFont, BilletForeColor);
        }

        /// <summary>
        /// Добавим/Удалим новый уровень
        /// </summary>
        public void AddLevel(FibonacciLevel level)
        {
            // A null level is ignored rather than stored.
            if (level == null)
            {
                return;
            }
            // Each change copies the levels into a list and back into a new array, so an array
            // obtained earlier keeps its old contents.
            List<FibonacciLevel> list = levels.ToList();
            list.Add(level);
            levels = list.ToArray();
        }

        public void RemoveLevel(FibonacciLevel level)
        {
            List<FibonacciLevel> list = levels.ToList();
            // A level that is not in the array leaves it unchanged, and only the first match is
            // removed.
            list.Remove(level);
            levels = list.ToArray();
        }

        public void RemoveLevelAt(int index)
        {
            List<FibonacciLevel> list = levels.ToList();
            // An index outside the array throws ArgumentOutOfRangeException.
            list.RemoveAt(index);
            levels = list.ToArray();
        }

        /// <summary>
        /// Calculate price level for current level number
        /// </summary>
        public virtual double CalculatePriceByLevel(double level, bool roundPrice = false)
        {
            return 0.0;
        }

        /// <summary>
        /// Свойства
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                if (levels != null)
                {
                    // The IsFibbonacci marker is written even when there are no levels, which lets
                    // callBack tell an emptied level list apart from a list with no Fibonacci
                    // entries.
                    properties.Add(new DynProperty("IsFibbonacci", true, 4, "property.Fibonacci"));
                    for (int i = 0; i < levels.Length; i++)
                    {
                        DynProperty dynProperty = new DynProperty("Level" + i, levels[i], 182, "property.Fibonacci");
                        dynProperty.PropertyComment = Localizer.Translate("property.Level") + i;
                        dynProperty.Increment = 0.01;
                        dynProperty.DecimalPlaces = 2;
                        // Sort indexes of 0, 10, 20 and so on keep the levels in array order.
                        dynProperty.SortIndex = i * 10;
                        properties.Add(dynProperty);
                    }
                }
                return properties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            List<DynProperty> list = new List<DynProperty>();
            foreach (DynProperty item in properties)
            {
                // This keeps entries in the Fibonacci group except the marker and the
                // negative-value switch, so only level entries remain, in list order.
                if (!(item.Group != "property.Fibonacci") && !(item.Name == "IsFibbonacci") && !(item.Name == "EnableNegativeFibonacciValue"))
                {
                    list.Add(item);
                }
            }
            // The method returns early only when there are no level entries and no marker. With
            // the marker present and no levels, the array becomes empty.
            if (list.Count <= 0 && DynProperty.FindProperty(properties, "IsFibbonacci") == null)
            {
                return;
            }
            levels = new FibonacciLevel[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                // A value of any other type leaves that slot null, which GetLineStyle treats as a
                // level without its own style.
                if (list[i].Value != null && list[i].Value is FibonacciLevel)
                {
                    levels[i] = (list[i].Value as FibonacciLevel);
                }
                else if (list[i].Value != null && list[i].Value is double)
                {
                    levels[i] = new FibonacciLevel((double)list[i].Value);
                }
            }
        }
    }
}
