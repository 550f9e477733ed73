/*
 * Holds a price scale's marking and grid settings and carries them to and from a generic property
 * list. The Properties getter builds ChartStyles.PropertyItem entries from the fields on every
 * read: the grid line, the scale colours, the custom Y step, the highlight step and the highlight
 * line. callBack reads edited entries back into the same fields by name. The names therefore have
 * to match on both sides. ThemeChanged resets the scale and grid colours from the active theme,
 * overwriting values that callBack applied. The drawing-resource properties build brushes and pens
 * from the theme at the moment they are read.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using com.TalnoNor.Trading.util;
using MenuAction = global::Charting.ChartActionType;

#endregion

namespace Charting {
    public partial class CustomMarkingsIndicator : ChartScaleSettings {
        #region Public fields

        public RelativeCalcType CalcType {
            get {
                return calcType;
            }
            set {
                calcType = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Defaults are a Y marking step of 1, an X step of 10 and a highlight every 100 markings.
        /// HighlightWidth is assigned through its setter, so scaleFormat is built from the start.
        /// </summary>
        public CustomMarkingsIndicator() {
            customYMarkingValue = 1; //CustomYMarkingValue
            customXMarkingValue = 10;
            highlightMarkingsStep = 100;
            markingsEnabled = true;
            showPriceScale = true;
            menuActions = new List<MenuAction>();
            HighlightWidth = 3;
        }

        #endregion

        #region Public members

        /// <summary>
        /// Every assignment rebuilds scaleFormat from its current value and the new width through
        /// Utils.UpdateFormat. Writing the highlightWidth field directly skips that update.
        /// </summary>
        public int HighlightWidth {
            get {
                return highlightWidth;
            }
            set {
                highlightWidth = value;
                scaleFormat = Utils.UpdateFormat(scaleFormat, highlightWidth);
            }
        }

        public bool ShowPriceScale {
            get {
                return showPriceScale;
            }
            set {
                showPriceScale = value;
            }
        }

        /// <summary>
        /// GridColor and GridLineColor both receive the theme's grid price colour, replacing any
        /// distinct values that callBack set.
        /// </summary>
        public override void ThemeChanged() {
            base.ThemeChanged();
            PriceScaleAxisColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_PriceScaleAxisColor;
            PriceScaleBackColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_PriceScaleBackColor;
            PriceScaleTextColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_PriceScaleTextColor;
            GridColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_GridPriceColor;
            GridLineColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_GridPriceColor;
        }

        /// <summary>
        /// Appends entries to the base list on each read. The names used here are the keys callBack
        /// looks up, so renaming one side breaks the round trip.
        /// </summary>
        public override ArrayList Properties {
            get {
                ArrayList pl = base.Properties;

                ChartStyles.PropertyItem main;
                var gridSep = "#-3#" + Localization2.Translate("property.SeparatorGroup.Grid");
                var gridPriceLineProp = new ChartStyles.LineStyle(
                    GridColor, GridLineStyle, GridWidth) {
                        ShowApply = true,
                        AllowNoneColor = gridAllowNoneColor
                    };
                main = new ChartStyles.PropertyItem("GridPrice", gridPriceLineProp, 187, "property.appearance");
                main.Tag = gridSep;
                main.SortIndex = 0;
                pl.Add(main);

                string appearanceHeader = "#3#" + Localization2.Translate("property.SeparatorGroup.Appearance");
                // Colours travel as ARGB ints, and callBack turns them back with Color.FromArgb.
                main = new ChartStyles.PropertyItem("property.PriceScaleTextColor", PriceScaleTextColor.ToArgb(), 2, "property.Price Scale");
                main.SortIndex = 1;
                main.Tag = appearanceHeader;
                pl.Add(main);
                main = new ChartStyles.PropertyItem("property.PriceScaleAxisColor", PriceScaleAxisColor.ToArgb(), 2, "property.Price Scale");
                main.SortIndex = 2;
                main.Tag = appearanceHeader;
                pl.Add(main);
                main = new ChartStyles.PropertyItem("property.PriceScaleBackColor", PriceScaleBackColor.ToArgb(), 2, "property.Price Scale");
                main.SortIndex = 3;
                main.Tag = appearanceHeader;
                pl.Add(main);

                // When the price scale is hidden, the marking entries move to the
                // "property.hidden" category instead of the price scale one.
                string pscateg = ShowPriceScale ? "property.Price Scale" : "property.hidden";
                string scaleMarkSep = "#2#" + Localization2.Translate("property.SeparatorGroup.ScaleMarkings");

                // The value entry below is enabled only while custom Y markings are on, and it is
                // listed as dependent on this switch.
                main = new ChartStyles.PropertyItem("property.UseCustomYMarkings", useCustomYMarkings, 4, pscateg);
                main.SortIndex = 0;
                main.Tag = scaleMarkSep;
                main.DependentNames.Add("property.CustomYMarkingValue");
                pl.Add(main);
                main = new ChartStyles.PropertyItem("property.CustomYMarkingValue", customYMarkingValue, 1, pscateg);
                main.SortIndex = 1;
                main.Enabled = useCustomYMarkings;
                main.MinValue = 0;
                main.DecimalPlaces = 1;
                main.Increment = 1;
                main.Tag = scaleMarkSep;
                pl.Add(main);

                // The enable flag and the step travel together in one CheckedValue. The highlight
                // line entry depends on it and is enabled by the same flag.
                main = new ChartStyles.PropertyItem("property.HighlightMarkingsStep", new CheckedValue(highlightMarkingsEnabled, highlightMarkingsStep), 186, pscateg);
                main.SortIndex = 2;
                main.DecimalPlaces = 0;
                main.Increment = 1;
                main.MinValue = 0;
                main.DependentNames.Add("GridPriceHighLight");
                main.Tag = scaleMarkSep;
                pl.Add(main);

                // HighlightWidth occupies the slot that the GridPrice entry uses for its dash
                // style, and GridLineWidth occupies the width slot. callBack reads them back the
                // same way.
                var gridPriceHighlightLineProperty = new ChartStyles.LineStyle(
                    GridLineColor, HighlightWidth, GridLineWidth) {
                        ShowApply = false
                    };
                main = new ChartStyles.PropertyItem("GridPriceHighLight", gridPriceHighlightLineProperty, 187, pscateg);
                main.Tag = scaleMarkSep;
                main.Enabled = highlightMarkingsEnabled;
                main.SortIndex = 3;
                pl.Add(main);
                return pl;
            }
        }

        /// <summary>
        /// Reads each value by name, passing the current value as the fallback argument. The whole
        /// body sits in one try with an empty catch. A failed cast or lookup silently stops the
        /// remaining assignments, while the ones already made stay, so step order matters. Unboxing
        /// casts such as (double) and (bool) need values boxed as exactly those types.
        /// </summary>
        public override void callBack(ArrayList properties) {
            try {
                // This name and the X marking names are not among the entries that the getter
                // above adds.
                CalcType = (RelativeCalcType)Convert.ToInt32(ChartStyles.PropertyItem.GetValue(properties, "relativeCalcType", (int)calcType));

                useCustomYMarkings = (bool)ChartStyles.PropertyItem.GetValue(properties, "property.UseCustomYMarkings", useCustomYMarkings);
                useCustomXMarkings = (bool)ChartStyles.PropertyItem.GetValue(properties, "UseCustomXMarkings", useCustomXMarkings);
                customYMarkingValue = (double)ChartStyles.PropertyItem.GetValue(properties, "property.CustomYMarkingValue", customYMarkingValue);
                customXMarkingValue = (double)ChartStyles.PropertyItem.GetValue(properties, "CustomXMarkingValue", customXMarkingValue);

                ChartStyles.PropertyItem prop = ChartStyles.PropertyItem.Find(properties, "property.HighlightMarkingsStep");
                if (prop != null) {
                    // The highlight flag travels in the IsChecked field of the step object.
                    highlightMarkingsEnabled = ((CheckedValue)prop.Value).IsChecked;
                    // The (int) cast drops any fraction of the step amount.
                    highlightMarkingsStep = (int)((CheckedValue)prop.Value).Amount;
                }

                prop = ChartStyles.PropertyItem.Find(properties, "GridPriceHighLight");
                if (prop != null && prop.Value != null) {
                    GridLineWidth = ((ChartStyles.LineStyle)prop.Value).width;
                    GridLineColor = ((ChartStyles.LineStyle)prop.Value).lineColor;
                    // Assigns through HighlightWidth rather than the field so that scaleFormat is
                    // refreshed too.
                    HighlightWidth = ((ChartStyles.LineStyle)prop.Value).dashStyle;
                }
                customYMarkingValue = (double)ChartStyles.PropertyItem.GetValue(properties, "property.CustomYMarkingValue", customYMarkingValue);
                prop = ChartStyles.PropertyItem.Find(properties, "GridPrice");
                if (prop != null && prop.Value != null) {
                    GridColor = ((ChartStyles.LineStyle)prop.Value).lineColor;
                    GridLineStyle = ((ChartStyles.LineStyle)prop.Value).dashStyle;
                    gridAllowNoneColor = ((ChartStyles.LineStyle)prop.Value).AllowNoneColor;
                    GridWidth = ((ChartStyles.LineStyle)prop.Value).width;
                }

                // A stored value that is not a boxed int throws here and ends callBack before the
                // remaining colours are set.
                PriceScaleAxisColor = Color.FromArgb((int)ChartStyles.PropertyItem.GetValue(properties, "property.PriceScaleAxisColor", PriceScaleAxisColor.ToArgb()));
                PriceScaleBackColor = Color.FromArgb((int)ChartStyles.PropertyItem.GetValue(properties, "property.PriceScaleBackColor", PriceScaleBackColor.ToArgb()));
                PriceScaleTextColor = Color.FromArgb((int)ChartStyles.PropertyItem.GetValue(properties, "property.PriceScaleTextColor", PriceScaleTextColor.ToArgb()));
            } catch {
            }
        }

        #endregion

        #region Fields

        public bool AllowAxisAutomation { get; set; }
        protected internal double customXMarkingValue;
        protected internal double customYMarkingValue;
        protected internal bool gridTimeVisible;
        /// <summary>
        /// The highlight interval. It defaults to 100 and is set by callBack from the CheckedValue
        /// amount.
        /// </summary>
        protected internal int highlightMarkingsStep;
        protected internal int highlightWidth;
        public bool IsCustomDrawingLineOn { get; set; }
        public bool IsMinAxisStepDeltaUsed { get; set; }
        protected internal bool markingsEnabled;
        protected internal List<MenuAction> menuActions;

        #region drawing resources of the price scale (from the theme)

        /// <summary>
        /// Each resource below reads the active theme at the moment it is accessed.
        /// </summary>
        private static com.TalnoNor.Trading.ThemeColors ThemeColors => ThemeManager.Instance.ActiveTheme.Colors;

        /// <summary>The scale's background.</summary>
        public SolidBrush BgBrush => new SolidBrush(ThemeColors.Chart_PriceScaleBackColor);
        /// <summary>The scale's border and tick marks.</summary>
        public Pen BorderLine => new Pen(ThemeColors.Chart_PriceScaleAxisColor);
        /// <summary>The scale's labels.</summary>
        public SolidBrush TextBrush => new SolidBrush(ThemeColors.Chart_PriceScaleTextColor);
        /// <summary>The horizontal grid lines drawn across the window.</summary>
        public Pen GridLine => gridPen ?? new Pen(ThemeColors.Chart_GridPriceColor);
        /// <summary>The step of custom grid lines, in minimum price steps.</summary>
        public int CustomLineStep { get; set; } = 1;
        /// <summary>The smallest step between labels, in pips.</summary>
        public double MinAxisStepDelta { get; set; } = 1d;
        /// <summary>The scale menu's items switched off for this scale.</summary>
        public List<MenuAction> DisabledActions => menuActions;

        #endregion
        protected internal bool showPriceScale;
        protected internal bool useCustomXMarkings;
        protected internal bool useCustomYMarkings;

        #endregion

        #region Fields

        protected internal bool highlightMarkingsEnabled;
        /// <summary>
        /// Exposed through CalcType, and read by callBack under the name "relativeCalcType".
        /// </summary>
        protected internal RelativeCalcType calcType;
        /// <summary>The grid line may be switched off by picking "no colour".</summary>
        protected internal bool gridAllowNoneColor;

        #endregion

        #region Fields

        public bool GridVisible { get; set; }

        #endregion
    }
}
