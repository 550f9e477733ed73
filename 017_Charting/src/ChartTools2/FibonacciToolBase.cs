/*
 * Common base for Fibonacci drawing tools, keeping their levels in one array that the editor shows
 * as items Level0, Level1 and so on in the property.Fibonacci group. Properties writes those items
 * together with an IsFibbonacci marker, and callBack rebuilds the array from them in list order.
 * AddLevel and the remove methods never edit the array in place. Each builds a new array, so a
 * caller still holding the old one keeps seeing the old levels. GetLevelStyle picks the pen, font
 * and caption color for a level, either its custom style or the tool's defaults.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ChartStyles;
using ChartTools;
using com.TalnoNor.Trading.util;
using FibonacciLevel = global::Charting.FibonacciLevel;
using static Charting.UtilsNames;

namespace ChartTools2
{
    public abstract class FibonacciToolBase : DrawingTool
    {
        // Starts empty rather than null, so the level methods and Properties work before any levels
        // are set. An initializer runs before the base constructor, whose InitBlock sets a tool's
        // default levels.
        protected internal FibonacciLevel[] Levels = new FibonacciLevel[0];

        protected FibonacciToolBase()
        {
        }

        /// <summary>
        /// Replaces every level, dropping any custom styles. lines must be non-null, and an empty
        /// array leaves no levels.
        /// </summary>
        protected void SetLevels(double[] lines)
        {
            Levels = new FibonacciLevel[lines.Length];
            for (int i = 0; i < lines.Length; i++)
            {
                Levels[i] = new FibonacciLevel(lines[i]);
            }
        }

        /// <summary>
        /// Bundle of what a level is drawn with. The setters are private, so the values are fixed
        /// at construction.
        /// </summary>
        public class LevelStyle
        {
            public Pen LinePen { get; private set; }

            public Font CaptionFont { get; private set; }

            public Color CaptionFontColor { get; private set; }

            public LevelStyle(Pen linePen, Font captionFont, Color captionFontColor)
            {
                LinePen = linePen;
                CaptionFont = captionFont;
                CaptionFontColor = captionFontColor;
            }
        }

        /// <summary>
        /// options may be null, and a null entry falls back to the tool's defaults. When options is
        /// non-null, index must lie inside it. The custom branch builds a new Pen on each call,
        /// while the default branch returns the tool's own HoverPen2 or BorderPen.
        /// </summary>
        public LevelStyle GetLevelStyle(bool highlight, FibonacciLevel[] options, int index)
        {
            if (options != null && options[index] != null && options[index].UseCustom)
            {
                // Highlighting lightens the level's own color, and the width is the level line's
                // width converted to float.
                Pen pen = new Pen(highlight ? LightenColor(options[index].Line.lineColor) : options[index].Line.lineColor, (float) options[index].Line.width);
                Utils.ApplyLineStyle(pen, options[index].Line.dashStyle);
                Font captionFont = options[index].CaptionFont;
                Color captionColor = options[index].CaptionFontColor;
                return new LevelStyle(pen, captionFont, captionColor);
            }
            return new LevelStyle(highlight ? HoverPen2 : BorderPen, Font, ForeColor);
        }

        public void AddLevel(FibonacciLevel level)
        {
            // A null level is ignored rather than stored.
            if (level == null)
                return;
            List<FibonacciLevel> list = Levels.ToList();
            list.Add(level);
            Levels = list.ToArray();
        }

        public void RemoveLevel(FibonacciLevel level)
        {
            List<FibonacciLevel> list = Levels.ToList();
            // List.Remove drops only the first equal entry and does nothing when the level is
            // absent.
            list.Remove(level);
            Levels = list.ToArray();
        }

        public void RemoveLevelAt(int index)
        {
            List<FibonacciLevel> list = Levels.ToList();
            // An index outside 0 to Length - 1 throws ArgumentOutOfRangeException before Levels is
            // replaced.
            list.RemoveAt(index);
            Levels = list.ToArray();
        }

        /// <summary>
        /// Returns 0.0 unless a derived tool overrides it.
        /// </summary>
        public virtual double CalculatePriceByLevel(double level, bool roundPrice = false) => 0.0;

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                if (Levels != null)
                {
                    // The marker lets callBack know the Fibonacci group was edited even when no
                    // level items remain, so clearing every level works.
                    properties.Add(new PropertyItem("IsFibbonacci", true, PropertyValueType.Bool, "property.Fibonacci"));

                    for (int i = 0; i < Levels.Length; i++)
                    {
                        // With three levels this adds Level0, Level1 and Level2, with HelpIndex 0,
                        // 10 and 20.
                        PropertyItem property = new PropertyItem($"Level{i.ToString()}", Levels[i], PropertyValueType.FibonacciLevel, "property.Fibonacci");
                        property.Caption = Charting.Localization2.Translate("property.Level") + i.ToString();
                        property.Increment = 0.01;
                        property.DecimalPlaces = 2;
                        property.HelpIndex = i * 10;
                        properties.Add(property);
                    }
                }

                return properties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            var levelsProperties = new List<PropertyItem>();

            // Levels are recognised by group, not by name, so every item in property.Fibonacci
            // except the two flag names counts as a level, in list order.
            foreach (PropertyItem item in properties)
            {
                if (item.Group == "property.Fibonacci" && item.Name != "IsFibbonacci" &&
                    !(item.Name == "EnableNegativeFibonacciValue"))
                {
                    levelsProperties.Add(item);
                }
            }

            // With neither level items nor the marker, Levels is left as it was.
            if (levelsProperties.Count > 0 || PropertyItem.Find(properties, "IsFibbonacci") != null)
            {
                Levels = new FibonacciLevel[levelsProperties.Count];
                for (int i = 0; i < levelsProperties.Count; i++)
                {

                    // A value that is neither a FibonacciLevel nor a double leaves a null slot,
                    // which GetLevelStyle handles with the tool's defaults.
                    if (levelsProperties[i].Value != null && levelsProperties[i].Value is FibonacciLevel)
                    {
                        Levels[i] = levelsProperties[i].Value as FibonacciLevel;
                    }
                    else if (levelsProperties[i].Value != null && levelsProperties[i].Value is double)
                    {
                        // A plain double is wrapped in a new FibonacciLevel.
                        Levels[i] = new FibonacciLevel((double)levelsProperties[i].Value);
                    }
                }
            }
        }

        #region Fields

        protected internal string[] Args;
        protected internal FibonacciLevel[] ExtremumsLevels;

        #endregion
    }
}
