/*
 * Drawing tool for a harmonic price pattern placed with exactly two chart points, holding a table
 * of four rows of six ratios, a pen for its Fibonacci lines and two semi-transparent area brushes.
 * InitBlock runs from the constructor and sets the defaults. Its call to ThemeChanged takes one
 * theme color for the outline and for both areas. Properties adds this tool's settings to the base
 * editor list and hides each point's Y item, and callBack reads the edited list back by the same
 * item names and applies it. The area color setters own the brushes: each change disposes the old
 * brush and builds a new one at areaAlpha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using AppHost;
using ChartStyles;
using ChartTools;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using IChartTool = Charting.IChartTool;
using static Charting.UtilsNames;

namespace ChartTools2
{
    // The chart's UI context, not the global one of the panels.
    using AppContext2 = AppHost.AppContext2;

    public partial class ButterflyGartleyTool : GrabbableTool, IChartTool
    {
        /// <summary>
        /// Stays false until the first callBack, which sets it whichever items are present.
        /// </summary>
        private bool created;
        /// <summary>
        /// Backing store of Ratios, filled by InitBlock with four rows of six values.
        /// </summary>
        private double[,] levels;
        /// <summary>
        /// Reported as LineCount and set to 3 in InitBlock; it is not derived from the Ratios
        /// table.
        /// </summary>
        private int levelCount;
        private PatternType priceType;
        private Color topColor;
        private Color bottomColor;
        private Brush fillTopBrush;
        private Brush fillBottomBrush;
        /// <summary>
        /// Pen for the Fibonacci lines. callBack edits this one instance in place rather than
        /// replacing it.
        /// </summary>
        private Pen fibloColor;
        /// <summary>
        /// Mirrors the ShowOuterLines flag of the FibonacciLines editor item, in both directions.
        /// </summary>
        private bool fibloInsideCloud;
        private int fibloStyle;
        /// <summary>
        /// Backing list of LineGroups, never assigned in this class, so it reads null until a
        /// caller sets it.
        /// </summary>
        private List<ChartPoint[]> cloudOptions;
        /// <summary>
        /// Defaults to 10, and the editor limits it to 1 through 50.
        /// </summary>
        private int minBarCount;

        public ButterflyGartleyTool()
        {
            toolType = DataCacheToolToolType.ButterflyGartley;
            // Two slots, matching MinPointsCount and MaxPointsCount.
            AllocatePoints(2);
            InitBlock();
        }
        public override void InitBlock()
        {
            base.InitBlock();

            priceType = PatternType.Close;
            canResizable = true;
            // Must be set before ThemeChanged, because the area color setters build their brushes
            // with this alpha, and Color.FromArgb accepts only 0 to 255.
            areaAlpha = 115;

            ThemeChanged();

            levelCount = 3;
            fibloColor = new Pen(System.Drawing.Color.Black);
            fibloStyle = 6;
            // fibloStyle keeps the style code that the editor's FibonacciLines item reports for
            // this pen.
            Utils.ApplyLineStyle(fibloColor, fibloStyle);
            fibloInsideCloud = true;
            created = false;
            anchorMode = AnchorMode.Fixed;
            minBarCount = 10;
            canResizable = false;
            fibloColor.Width = 2f;
            // A caller replacing this table through Ratios must supply the whole array, because
            // the setter swaps the reference.
            Ratios = new double[,] {
                { 0.5, 0.618, 0.618, 0.786, 1.272, 1.618},
                { 0.786, 0.886, 0.382, 0.886, 1.618, 2.618 },
                { 0.382, 0.5, 0.382, 0.886, 1.618, 2.618 } ,
                { 0.382, 0.618, 0.382, 0.886, 2.24, 3.618 }
            };
        }
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // One theme color drives the outline and both areas. The area setters rebuild a brush
            // only when this color differs from the stored one.
            System.Drawing.Color a = ThemeManager.Instance.ActiveTheme.Colors.Chart_ButterflyToolColor;
            Color = a;
            TopAreaColor = a;
            BottomAreaColor = a;
        }

        public override int MinPointsCount
        {
            get { return 2; }
        }

        public override int MaxPointsCount
        {
            get { return 2; }
        }

        public double[,] Ratios
        {
            get { return levels; }
            set { levels = value; }
        }

        public int LineCount => levelCount;

        public Color TopAreaColor
        {
            get { return topColor; }
            set
            {
                // An unchanged color keeps the current brush and skips a dispose and reallocation.
                if (topColor == value)
                    return;

                topColor = value;

                // The old brush is disposed before the field is overwritten, so the tool owns the
                // brush it exposes through TopBrush.
                if (TopBrush != null)
                    TopBrush.Dispose();
                // With areaAlpha 115, an opaque red gives a brush of ARGB (115, 255, 0, 0), since
                // only the base color's RGB part is kept.
                fillTopBrush = new SolidBrush(System.Drawing.Color.FromArgb(areaAlpha, topColor));
            }
        }

        public Color BottomAreaColor
        {
            get { return bottomColor; }
            set
            {
                if (bottomColor == value)
                    return;

                bottomColor = value;
                // Uses the same dispose-then-replace order as TopAreaColor.
                if (BottomBrush != null)
                    BottomBrush.Dispose();
                fillBottomBrush = new SolidBrush(System.Drawing.Color.FromArgb(areaAlpha, bottomColor));
            }
        }

        public Brush TopBrush => fillTopBrush;

        public Brush BottomBrush => fillBottomBrush;

        public List<ChartPoint[]> LineGroups
        {
            get { return cloudOptions; }
            set { cloudOptions = value; }
        }

        public override ArrayList Properties
        {
            get
            {
                // The list starts from the base items and is appended to. The item names are the
                // keys callBack looks up, so renaming an item means changing both places.
                ArrayList props = base.Properties;
                PropertyItem prop = null;
                prop = PropertyItem.Find(props, "Line");
                if (prop != null)
                    prop.HelpIndex = 6;

                prop = new PropertyItem("Font", Font, PropertyValueType.Font, "property.appearance");
                prop.Caption = Charting.Localization2.Translate("property.chart.butterflyGartley.Font");
                prop.HelpIndex = 7;
                props.Add(prop);
                ArrayList properties = props;
                // The label colors travel as one ColorPair, with the first color as ForeColor and
                // the second as BackColor.
                var LableColors = new PropertyItem("LableColors", new ColorPair(ForeColor, BackColor), PropertyValueType.ColorsGroup, "property.appearance");
                LableColors.Caption = Charting.Localization2.Translate("chart.tools.labelcolors");
                LableColors.HelpIndex = 8;
                properties.Add(LableColors);
                // Reports the pen's current color, its width truncated to int (2.5 becomes 2) and
                // fibloStyle, plus the inside-cloud flag as ShowOuterLines.
                prop = new PropertyItem("FibonacciLines", new LineStyle(fibloColor.Color, fibloStyle, (int)fibloColor.Width)
                { EnableOuterLines = true, ShowOuterLines = fibloInsideCloud }, PropertyValueType.FibonacciLinesStyle, "property.appearance");
                prop.HelpIndex = 4;
                prop.Caption = Charting.Localization2.Translate("property.chart.butterflyGartley.FibonacciLines");
                prop.HelpIndex = 2;
                props.Add(prop);

                // Each combo item carries the integer that callBack casts back to PatternType, so
                // the item values must stay aligned with that enum.
                prop = new PropertyItem("PriceType", (int)priceType, PropertyValueType.ComboBox, "property.appearance",
                    new Utils.ComboItem(Charting.Localization2.Translate("property.Open"), 1),
                    new Utils.ComboItem(Charting.Localization2.Translate("property.Close"), 2),
                    new Utils.ComboItem(Charting.Localization2.Translate("property.High"), 3),
                    new Utils.ComboItem(Charting.Localization2.Translate("property.Low"), 4),
                    new Utils.ComboItem(Charting.Localization2.Translate("property.Typical"), 9),
                    new Utils.ComboItem(Charting.Localization2.Translate("property.Medium"), 8),
                    new Utils.ComboItem(Charting.Localization2.Translate("property.Weighted"), 10),
                    new Utils.ComboItem(Charting.Localization2.Translate("property.HightLow"), 83));
                prop.HelpIndex = 3;
                prop.SelectedIndex = 0;
                prop.Caption = Charting.Localization2.Translate("property.chart.butterflyGartley.PriceType");
                prop.HelpIndex = 4;
                props.Add(prop);

                // captions is the points array, so this hides any Y0, Y1 and later items found,
                // one index per point.
                if (captions != null)
                {
                    for (int i = 0; i < captions.Length; i++)
                    {
                        prop = PropertyItem.Find(props, String.Format("Y{0}", i.ToString()));
                        if (prop != null)
                        {
                            prop.IsVisible = prop.EditorDesigner = false;
                        }
                    }
                }

                prop = new PropertyItem("MinBarCount", minBarCount, PropertyValueType.Int, "property.appearance")
                {
                    HelpIndex = 3
                };
                prop.Caption = Charting.Localization2.Translate("property.chart.butterflyGartley.MinBarCount");
                prop.MinValue = 1;
                prop.MaxValue = 50;
                prop.Increment = 1;
                props.Add(prop);

                // The area colors use their localization keys as item names and travel as ARGB
                // ints, which callBack turns back into colors with Color.FromArgb.
                prop = new PropertyItem("property.chart.butterflyGartley.Area.Up",
                    topColor.ToArgb(),
                    PropertyValueType.Color,
                    "property.appearance");
                prop.HelpIndex = 9;
                props.Add(prop);

                prop = new PropertyItem("property.chart.butterflyGartley.Area.Down",
                    bottomColor.ToArgb(),
                    PropertyValueType.Color,
                    "property.appearance")
                {
                    HelpIndex = 10
                };
                props.Add(prop);

                return props;
            }
        }

        public override void callBack(ArrayList properties)
        {
            // Base settings are applied first. The steps below then apply this tool's items, and
            // each step is skipped when its item is absent.
            base.callBack(properties);

            var prop = PropertyItem.Find(properties, "property.chart.butterflyGartley.Area.Up");
            if (prop != null)
                TopAreaColor = System.Drawing.Color.FromArgb(((int)prop.Value));

            prop = PropertyItem.Find(properties, "property.chart.butterflyGartley.Area.Down");
            if (prop != null)
                BottomAreaColor = System.Drawing.Color.FromArgb(((int)prop.Value));

            prop = PropertyItem.Find(properties, "Font");
            if (prop != null && prop.Value is Font)
                Font = (Font)prop.Value;

            prop = PropertyItem.Find(properties, "FibonacciLines");
            if (prop != null && prop.Value is LineStyle)
            {
                var ch = prop.Value as LineStyle;
                // The existing pen changes in place, so any holder of fibloColor sees the new
                // color, width and dash.
                fibloColor.Color = ch.lineColor;
                fibloColor.Width = (float)ch.width;
                Utils.ApplyLineStyle(fibloColor, ch.dashStyle);
                fibloInsideCloud = ((LineStyle)prop.Value).ShowOuterLines;
            }

            prop = PropertyItem.Find(properties, "PriceType");
            // Only an int value is applied, so a value of another type leaves priceType unchanged.
            if (prop != null && prop != null && prop.Value is int)
                priceType = (PatternType)prop.Value;
            prop = PropertyItem.Find(properties, "MinBarCount");
            if (prop != null && prop != null && prop.Value is int)
                minBarCount = ((int)prop.Value);
            created = true;

            prop = PropertyItem.Find(properties, "LableColors");
            if ((prop != null) && ((prop.Value) is ColorPair))
            {
                Color foreColor = ((ColorPair)prop.Value).FirstColor;
                Color backColor = ((ColorPair)prop.Value).SecondColor;
                ForeColor = foreColor;
                BackColor = backColor;
            }

            // FontColor and billet.backgr come after LableColors, so when present they override
            // its colors. Both are read as ARGB ints.
            prop = PropertyItem.Find(properties, "FontColor");
            if (prop != null)
            {
                ForeColor = System.Drawing.Color.FromArgb(((int)prop.Value));
            }

            prop = PropertyItem.Find(properties, "billet.backgr");
            if (prop != null)
            {
                BackColor = System.Drawing.Color.FromArgb(((int)prop.Value));
            }
            // The selection outline copies the border's dash settings so that both are drawn with
            // the same dashes.
            SelectionPen.DashStyle = BorderPen.DashStyle;
            SelectionPen.DashCap = BorderPen.DashCap;
            SelectionPen.DashOffset = BorderPen.DashOffset;
            // Assigning DashPattern switches a Pen to DashStyle.Custom, so it is copied only for
            // dashed borders and a solid selection pen stays solid.
            if (SelectionPen.DashStyle != DashStyle.Solid)
                SelectionPen.DashPattern = BorderPen.DashPattern;
        }

        /// <summary>
        /// Alias of TopAreaColor that shares its brush handling.
        /// </summary>
        public Color TopColor
        {
            get { return TopAreaColor; }
            set { TopAreaColor = value; }
        }

        public Color BottomColor
        {
            get { return BottomAreaColor; }
            set { BottomAreaColor = value; }
        }

        #region Fields

        /// <summary>
        /// Alpha for both area brushes, which must stay within 0 to 255 as Color.FromArgb requires.
        /// </summary>
        protected internal int areaAlpha;
        protected internal bool canResizable;
        public bool ChangePointsArtLaw { get; set; }
        protected internal bool isNumbersVisible;
        public bool NeedRecalculate { get; set; }
        /// <summary>The bar price the pattern is searched in (the PriceType setting).</summary>
        public PatternType HarmonicType => priceType;
        /// <summary>The pattern's points, whose price rows the editor hides.</summary>
        protected double[][] captions => points;

        #endregion
    }
}
