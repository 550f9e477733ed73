/*
 * Configures a two-point harmonic pattern drawing tool. InitBlock sets the defaults, applies theme
 * colours through ThemeChanged and fills a 4 by 6 table of ratios. The area colour setters keep
 * the fill brushes and the areaColors pair in step with each colour. Properties adds font, label
 * colour, Fibonacci line, price type, minimum bar count and up/down area entries to the base list.
 * callBack reads the same names back, marks the tool for recalculation and copies the style pen's
 * dash settings onto the ray pen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Charts.Drawings;
using AppCore;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using Localization;

namespace ChartTools
{
    /// <summary>
    /// Butterfly Gartley 
    /// </summary>
    public partial class ButterflyGartleyTool : CursorGrabbableTool, IChartTool
    {
        public ButterflyGartleyTool()
        {
            ToolType = DataCacheToolToolType.ButterflyGartley;
            AllocatePoints(2);
            InitBlock();
        }

        public override void InitBlock()
        {
            base.InitBlock();
            priceType = PriceType.Close;
            drawLabels = true;
            // This must be set before ThemeChanged, because the area colour setters that
            // ThemeChanged calls build their brushes with this alpha.
            fillAlpha = 115;
            ThemeChanged();
            // The captions are assigned after ThemeChanged because it replaces areaColors with a
            // new pair, which would drop captions set earlier.
            areaColors.ColorText1 = Localizer.Translate("PairColorSelector.Up");
            areaColors.ColorText2 = Localizer.Translate("PairColorSelector.Down");
            seriesCount = 3;
            // The pen starts black with style 6 and width 2, and callBack later replaces its
            // colour, width and style from the FibonacciLines entry.
            fibonacciPen = new Pen(Color.Black);
            fibonacciPenStyle = 6;
            Utils.SetPenStyle(fibonacciPen, fibonacciPenStyle);
            fibonacciGroupLikeColor = true;
            needsRecalculation = false;
            anchorMode = AnchorMode.Bar;
            minBarCount = 10;
            // This overrides the earlier drawLabels = true, so a freshly initialised tool starts
            // with labels off.
            drawLabels = false;
            fibonacciPen.Width = 2f;
            // The table has four rows of six ratios, and every cell is set below. In each row the
            // first four values are below 1 and the last two are above 1.
            Ratios = new double[4, 6];
            Ratios[0, 0] = 0.5;
            Ratios[0, 1] = 0.618;
            Ratios[0, 2] = 0.618;
            Ratios[0, 3] = 0.786;
            Ratios[0, 4] = 1.272;
            Ratios[0, 5] = 1.618;
            Ratios[1, 0] = 0.786;
            Ratios[1, 1] = 0.886;
            Ratios[1, 2] = 0.382;
            Ratios[1, 3] = 0.886;
            Ratios[1, 4] = 1.618;
            Ratios[1, 5] = 2.618;
            Ratios[2, 0] = 0.382;
            Ratios[2, 1] = 0.5;
            Ratios[2, 2] = 0.382;
            Ratios[2, 3] = 0.886;
            Ratios[2, 4] = 1.618;
            Ratios[2, 5] = 2.618;
            Ratios[3, 0] = 0.382;
            Ratios[3, 1] = 0.618;
            Ratios[3, 2] = 0.382;
            Ratios[3, 3] = 0.886;
            Ratios[3, 4] = 2.24;
            Ratios[3, 5] = 3.618;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // One theme colour drives the main colour and both area colours, so the up and down
            // areas look the same until they are edited.
            Color butterflyToolColor = ThemeProvider.ThemeManager().UiSettings.Chart_ButterflyToolColor;
            Color = butterflyToolColor;
            // A new pair is created before the setters run. If a setter then finds its colour
            // unchanged it does nothing, but the new pair already carries that colour.
            areaColors = new PairColor(butterflyToolColor, butterflyToolColor);
            AreaUpColor = butterflyToolColor;
            AreaDownColor = butterflyToolColor;
        }

        public override int MinPointsCount => 2;

        public override int MaxPointsCount => 2;

        public double[,] Ratios
        {
            get
            {
                return ratios;
            }
            set
            {
                ratios = value;
            }
        }

        public int SeriesCount => seriesCount;

        public Color AreaUpColor
        {
            get
            {
                return areaUpColor;
            }
            set
            {
                // Equal colours are skipped, so the brush is not disposed and rebuilt on every
                // property callback.
                if (areaUpColor != value)
                {
                    areaUpColor = value;
                    // The old brush is disposed before it is replaced. The new brush uses
                    // fillAlpha, for example 115 out of 255, so the area stays translucent.
                    TopBrush?.Dispose();
                    topBrush = new SolidBrush(Color.FromArgb(fillAlpha, areaUpColor));
                    areaColors.Color1 = areaUpColor;
                }
            }
        }

        public Color AreaDownColor
        {
            get
            {
                return areaDownColor;
            }
            set
            {
                if (areaDownColor != value)
                {
                    areaDownColor = value;
                    BottomBrush?.Dispose();
                    bottomBrush = new SolidBrush(Color.FromArgb(fillAlpha, areaDownColor));
                    areaColors.Color2 = areaDownColor;
                }
            }
        }

        public Brush TopBrush => topBrush;

        public Brush BottomBrush => bottomBrush;

        public List<PatternSegment[]> PatternSets
        {
            get
            {
                return patternSets;
            }
            set
            {
                patternSets = value;
            }
        }

        public override ArrayList Properties
        {
            get
            {
                DynProperty dynProperty = null;
                ArrayList properties = base.Properties;
                // The inherited Line entry gets sort index 6, which places it among the entries
                // added below.
                dynProperty = DynProperty.FindProperty(properties, "Line");
                if (dynProperty != null)
                {
                    dynProperty.SortIndex = 6;
                }
                dynProperty = new DynProperty("Font", TextFont, 26, "property.appearance");
                dynProperty.PropertyComment = Localizer.Translate("property.chart.butterflyGartley.Font");
                dynProperty.SortIndex = 7;
                properties.Add(dynProperty);
                // The label colours are edited as one pair, foreground first, which matches how
                // callBack splits Color1 and Color2.
                properties.Add(new DynProperty("LableColors", new PairColor(BilletForeColor, BilletBackColor), 183, "property.appearance")
                {
                    PropertyComment = Localizer.Translate("chart.tools.labelcolors"),
                    SortIndex = 8
                });
                // The LineStyle carries the pen's colour, its style and its width truncated to an
                // int, and callBack writes all three back to fibonacciPen.
                dynProperty = new DynProperty("FibonacciLines", new Localization.LineStyle(fibonacciPen.Color, fibonacciPenStyle, (int)fibonacciPen.Width)
                {
                    WidthEditor = true,
                    GroupLikeColor = fibonacciGroupLikeColor
                }, 187, "property.appearance");
                dynProperty.SortIndex = 4;
                dynProperty.PropertyComment = Localizer.Translate("property.chart.butterflyGartley.FibonacciLines");
                // This assignment replaces the 4 set above, so the entry sorts at 2.
                dynProperty.SortIndex = 2;
                properties.Add(dynProperty);
                // Each combo item pairs a translated caption with the int stored in the property.
                // callBack casts the chosen int back to PriceType, so these values must match that
                // enum.
                var propertyByName2 = new DynProperty("PriceType", (int)priceType, 185, "property.appearance",
                    new object[8]
                    {
                        new Utils.ComboItem(Localizer.Translate("property.Open"), 1),
                        new Utils.ComboItem(Localizer.Translate("property.Close"), 2),
                        new Utils.ComboItem(Localizer.Translate("property.High"), 3),
                        new Utils.ComboItem(Localizer.Translate("property.Low"), 4),
                        new Utils.ComboItem(Localizer.Translate("property.Typical"), 9),
                        new Utils.ComboItem(Localizer.Translate("property.Medium"), 8),
                        new Utils.ComboItem(Localizer.Translate("property.Weighted"), 10),
                        new Utils.ComboItem(Localizer.Translate("property.HightLow"), 83)
                    });
                propertyByName2.SortIndex = 3;
                propertyByName2.COMBOBOX_TYPE = 0;
                propertyByName2.PropertyComment = Localizer.Translate("property.chart.butterflyGartley.PriceType");
                // This assignment replaces the 3 set above, leaving the price type at sort index
                // 4.
                propertyByName2.SortIndex = 4;
                properties.Add(propertyByName2);
                if (anchorPoints != null)
                {
                    // Each Y entry for an anchor point that exists is switched to allow variant
                    // editing, and missing entries are skipped.
                    for (int i = 0; i < anchorPoints.Length; i++)
                    {
                        DynProperty dynProperty2 = DynProperty.FindProperty(properties, "Y" + i);
                        if (dynProperty2 != null)
                        {
                            dynProperty2.EnableEditVariant = true;
                        }
                    }
                }
                DynProperty dynProperty3 = new DynProperty("MinBarCount", minBarCount, 0, "property.appearance")
                {
                    SortIndex = 3
                };
                dynProperty3.PropertyComment = Localizer.Translate("property.chart.butterflyGartley.MinBarCount");
                // The editor limits the minimum bar count to whole steps from 1 to 50.
                dynProperty3.Minimal = 1.0;
                dynProperty3.Maximal = 50.0;
                dynProperty3.Increment = 1.0;
                properties.Add(dynProperty3);
                // Area colours are written as ARGB ints and come back through Color.FromArgb in
                // callBack, so transparency is kept.
                dynProperty = new DynProperty("property.chart.butterflyGartley.Area.Up", areaUpColor.ToArgb(), 2, "property.appearance")
                {
                    SortIndex = 9
                };
                properties.Add(dynProperty);
                dynProperty = new DynProperty("property.chart.butterflyGartley.Area.Down", areaDownColor.ToArgb(), 2, "property.appearance")
                {
                    SortIndex = 10
                };
                properties.Add(dynProperty);
                return properties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            DynProperty propertyByName = DynProperty.FindProperty(properties, "property.chart.butterflyGartley.Area.Up");
            if (propertyByName != null)
            {
                // Assigning through the property rather than the field rebuilds the fill brush and
                // updates areaColors.
                AreaUpColor = Color.FromArgb((int)propertyByName.Value);
            }
            propertyByName = DynProperty.FindProperty(properties, "property.chart.butterflyGartley.Area.Down");
            if (propertyByName != null)
            {
                AreaDownColor = Color.FromArgb((int)propertyByName.Value);
            }
            propertyByName = DynProperty.FindProperty(properties, "Font");
            if (propertyByName != null && propertyByName.Value is Font)
            {
                TextFont = (Font)propertyByName.Value;
            }
            propertyByName = DynProperty.FindProperty(properties, "FibonacciLines");
            // The pattern match checks the type and gives access to the colour, width and style in
            // one step.
            if (propertyByName != null && propertyByName.Value is Localization.LineStyle pairInt)
            {
                fibonacciPen.Color = pairInt.Color;
                fibonacciPen.Width = (float)pairInt.Width;
                Utils.SetPenStyle(fibonacciPen, pairInt.Style);
                fibonacciGroupLikeColor = ((Localization.LineStyle)propertyByName.Value).GroupLikeColor;
            }
            propertyByName = DynProperty.FindProperty(properties, "PriceType");
            if (propertyByName != null && propertyByName != null && propertyByName.Value is int)
            {
                priceType = (PriceType)(int)propertyByName.Value;
            }
            propertyByName = DynProperty.FindProperty(properties, "MinBarCount");
            if (propertyByName != null && propertyByName != null && propertyByName.Value is int)
            {
                minBarCount = (int)propertyByName.Value;
            }
            // This is set every time callBack runs, whether or not any value changed.
            needsRecalculation = true;
            // The colour pair is applied first, and the single FontColor and billet.backgr entries
            // override it when they are also present.
            propertyByName = DynProperty.FindProperty(properties, "LableColors");
            if (propertyByName != null && propertyByName.Value is PairColor)
            {
                Color color1 = ((PairColor)propertyByName.Value).Color1;
                Color color2 = ((PairColor)propertyByName.Value).Color2;
                BilletForeColor = color1;
                BilletBackColor = color2;
            }
            propertyByName = DynProperty.FindProperty(properties, "FontColor");
            if (propertyByName != null)
            {
                BilletForeColor = Color.FromArgb((int)propertyByName.Value);
            }
            propertyByName = DynProperty.FindProperty(properties, "billet.backgr");
            if (propertyByName != null)
            {
                BilletBackColor = Color.FromArgb((int)propertyByName.Value);
            }
            // The ray pen follows the style pen's dash settings each time properties are applied.
            RayPen.DashStyle = StylePen.DashStyle;
            RayPen.DashCap = StylePen.DashCap;
            RayPen.DashOffset = StylePen.DashOffset;
            // The dash pattern is copied only for non-solid styles, since a solid pen has no
            // pattern to read.
            if (RayPen.DashStyle != DashStyle.Solid)
            {
                RayPen.DashPattern = StylePen.DashPattern;
            }
        }

        /// <summary>
        /// TopColor and BottomColor are aliases for the area colours, so setting them also rebuilds
        /// the brushes.
        /// </summary>
        public Color TopColor
        {
            get
            {
                return AreaUpColor;
            }
            set
            {
                AreaUpColor = value;
            }
        }

        public Color BottomColor
        {
            get
            {
                return AreaDownColor;
            }
            set
            {
                AreaDownColor = value;
            }
        }
    }
}
