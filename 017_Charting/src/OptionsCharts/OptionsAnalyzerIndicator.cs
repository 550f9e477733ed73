/*
 * Draws two horizontal bars just below the chart content, each spanning the lower and upper values
 * of a volatility quote fetched from an OptionTrader, with σ and 2σ marks at their ends.
 * RecalculateDeviations must run first to fill the four bounds; until one of them is non-zero,
 * Draw renders nothing. Draw also stops unless the coloring method is HistoricalVolatility.
 * Properties exposes the coloring method, percent, price type and two color pairs as DynProperty
 * entries, and callBack writes the edited values back into the fields that Draw and
 * RecalculateDeviations read.
 */
using System;
using System.Collections;
using System.Drawing;
using AppCore;
using Charting;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using Localization;

namespace OptionsCharts
{
    /// <summary>
    /// Полоски-зоны исторической волатильности.
    /// </summary>
    public class OptionsAnalyzerIndicator : ChartElement
    {
        private Pen orange; //1 STD
        private Pen orange2; //2 STD

        /// <summary>
        /// Brush for the σ labels; its color comes from the theme or from the first color of the
        /// STDColor pair.
        /// </summary>
        private SolidBrush frontColor;
        /// <summary>
        /// Brush for the 2σ labels; its color comes from the theme or from the first color of the
        /// 2xSTDColor pair.
        /// </summary>
        private SolidBrush backgroundColor;

        private Font forwardFont;

        /// <summary>
        /// The two STD bounds come from the quote requested with 1 and are drawn with orange; the
        /// two 2STD bounds come from the quote requested with 2 and are drawn first with orange2.
        /// </summary>
        private Double leftSTDPoint;
        private Double rightSTDPoint;
        private Double left2STDPoint;
        private Double right2STDPoint;

        private ColoringMethod _ColoringMethod;

        private HvPriceType _PriceType;

        /// <summary>
        /// Percent passed to both GetVolatility calls; starts at 30, and the property editor limits
        /// it to 0..1000 in 0.1 steps.
        /// </summary>
        private Double PersentsValue;

        private OptionTrader optionTrader;

        public OptionsAnalyzerIndicator(OptionTrader optionTrader)
        {
            orange = new Pen(Color.Empty);
            orange2 = new Pen(Color.Empty);

            frontColor = new SolidBrush(Color.Empty);
            backgroundColor = new SolidBrush(Color.Empty);

            _ColoringMethod = ColoringMethod.HistoricalVolatility;
            PersentsValue = 30d;

            // Both pens are semi-transparent (alpha 76 of 255) and 17 px wide, so each line drawn
            // forms a thick band.
            orange.Color = Color.FromArgb(76, 65, 255, 151);
            orange2.Color = Color.FromArgb(76, 0, 237, 255);
            orange.Width = orange2.Width = 17f;

            forwardFont = ThemeProvider.ThemeManager().Resources.Font_12px_regular;

            this.optionTrader = optionTrader;

            // Gives the label brushes a real color at once, since they start as Color.Empty.
            ThemeChanged();
        }

        public override void ThemeChanged()
        {
            // Both label brushes become white under the default theme code and dark gray
            // otherwise; this overwrites label colors chosen through callBack.
            frontColor.Color = backgroundColor.Color = ThemeProvider.ThemeManager().ThemeName == default(ThemeCode) ? Color.FromArgb(255, 255, 255) : Color.FromArgb(34, 34, 34);
        }

        public void RecalculateDeviations()
        {
            OptionQuote actual = optionTrader.GetVolatility(_PriceType, 1, PersentsValue);

            OptionQuote previous = optionTrader.GetVolatility(_PriceType, 2, PersentsValue);

            // If either quote is null, the previous bounds stay unchanged; otherwise each bound is
            // rounded to zero decimal places.
            if (actual != null && previous != null)
            {
                this.leftSTDPoint = Utils.RoundDecimal(actual.GetLower(), 0);
                this.rightSTDPoint = Utils.RoundDecimal(actual.GetHigher(), 0);
                this.left2STDPoint = Utils.RoundDecimal(previous.GetLower(), 0);
                this.right2STDPoint = Utils.RoundDecimal(previous.GetHigher(), 0);
            }
        }




        /// <summary>
        /// True when any of the four bounds is non-zero, which after construction requires a
        /// successful RecalculateDeviations.
        /// </summary>
        private Boolean isPointsInitialized
        {
            get
            {
                return
                (leftSTDPoint != 0 || rightSTDPoint != 0) ||
                (left2STDPoint != 0 || right2STDPoint != 0);
            }
        }

        /// <summary>
        /// Clamps a screen X into the content area; e.g. with X 10 and Right 500, -40 becomes 10
        /// and 620 becomes 500.
        /// </summary>
        private Single ComparePosition(Single position, Rectangle area)
        {
            if (position < area.X) return area.X;
            if (position > area.Right) return area.Right;
            return position;
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (_ColoringMethod != ColoringMethod.HistoricalVolatility || !isPointsInitialized || !Visible)
                return;

            Rectangle area = window.ContentRectangle;

            // The 2σ bar runs from x to x2 and the σ bar from x3 to x4; clamping keeps both inside
            // the content width when bounds fall off screen.
            Single x = (Single)window.Coordinates.ValueToX((decimal)left2STDPoint, null);
            Single x2 = (Single)window.Coordinates.ValueToX((decimal)right2STDPoint, null);
            Single x3 = (Single)window.Coordinates.ValueToX((decimal)leftSTDPoint, null);
            Single x4 = (Single)window.Coordinates.ValueToX((decimal)rightSTDPoint, null);

            x = ComparePosition(x, area);
            x2 = ComparePosition(x2, area);
            x3 = ComparePosition(x3, area);
            x4 = ComparePosition(x4, area);

            // The 2σ bar is drawn first so the σ bar paints over it; both sit 30 px below the
            // content bottom.
            gr.DrawLine(orange2, x, window.ContentRectangle.Bottom + 30, x2, window.ContentRectangle.Bottom + 30);
            gr.DrawLine(orange, x3, window.ContentRectangle.Bottom + 30, x4, window.ContentRectangle.Bottom + 30);

            // Left-end labels are skipped when the end is clamped to the left edge or lies within
            // 15 px of the right edge.
            if (x3 > area.X && x3 < area.Right - 15)
                gr.DrawString("σ", forwardFont, frontColor, x3, window.ContentRectangle.Bottom + 23);
            if (x > area.X && x < area.Right - 15)
                gr.DrawString("2σ", forwardFont, backgroundColor, x, window.ContentRectangle.Bottom + 23);

            // Right-end labels are shifted left, by 10 px for σ and 17 px for 2σ, to end near the
            // bar end. They are skipped within 15 px of the left edge or when clamped to the right
            // edge.
            if (x4 > area.X + 15 && x4 < area.Right)
                gr.DrawString("σ", forwardFont, frontColor, x4 - 10, window.ContentRectangle.Bottom + 23);
            if (x2 > area.X + 15 && x2 < area.Right)
                gr.DrawString("2σ", forwardFont, backgroundColor, x2 - 17, window.ContentRectangle.Bottom + 23);
        }

        /// <summary>
        /// Builds a new list on each read from the current field values; the first entry names the
        /// other four in AssignedProperty, and they are enabled only while the method equals their
        /// EnabilityValue.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList props = new ArrayList();

                string separator = "#2#" + Localizer.GetMessageByResourceKey("property.View");

                DynProperty dynProperty = new DynProperty("OptionsTraderAnalyzer.ColoringMethod", (int)_ColoringMethod, 185, "property.Options analyzer");
                dynProperty.COMBOBOX_TYPE = 0;
                dynProperty.SortIndex = 1;
                dynProperty.SeparatorGroup = separator;
                dynProperty.ObjectVariants = new object[] { 
                    new Utils.ComboItem(Localizer.GetMessageByResourceKey("OptionsTraderAnalyzer.None"), (int)ColoringMethod.None), 
                    new Utils.ComboItem(Localizer.GetMessageByResourceKey("OptionsTraderAnalyzer.HistoricalVolatility"), (int)ColoringMethod.HistoricalVolatility) 
                };
                dynProperty.AssignedProperty.AddRange(new string[]{
                    "OptionsTraderAnalyzer.HV.CurrentPercents", 
                    "OptionsTraderAnalyzer.HV.PriceType",
                    "OptionsTraderAnalyzer.HV.STDColor",
                    "OptionsTraderAnalyzer.HV.2xSTDColor"
                });
                dynProperty.DynPropertyRelationType = DynPropertyRelation.ENABLEVALUES;
                props.Add(dynProperty);

                dynProperty = new DynProperty("OptionsTraderAnalyzer.HV.CurrentPercents", PersentsValue, 200, "property.Options analyzer");
                dynProperty.Minimal = 0;
                dynProperty.Maximal = 1000;
                dynProperty.Increment = 0.1;
                dynProperty.DecimalPlaces = 1;
                dynProperty.SortIndex = 2;
                dynProperty.SeparatorGroup = separator;
                // With an OptionTrader present, a delegate to its GetPersentsValueDecimal is the
                // only variant attached to this numeric entry.
                if (optionTrader != null) dynProperty.ObjectVariants = new object[] { new Func<decimal>(optionTrader.GetPersentsValueDecimal) };
                dynProperty.EnabilityValue = (int)ColoringMethod.HistoricalVolatility;
                dynProperty.Visible = _ColoringMethod == ColoringMethod.HistoricalVolatility;
                props.Add(dynProperty);

                dynProperty = new DynProperty("OptionsTraderAnalyzer.HV.PriceType", (int)_PriceType, 185, "property.Options analyzer");
                dynProperty.ObjectVariants = new object[] { 
                    new Utils.ComboItem(Localizer.GetMessageByResourceKey("OptionsTraderAnalyzer.HV.PriceType.Last"), (int)HvPriceType.Last),
                    new Utils.ComboItem(Localizer.GetMessageByResourceKey("OptionsTraderAnalyzer.HV.PriceType.(Bid+Ask)/2"), (int)HvPriceType.BidAskAverage), 
                    new Utils.ComboItem(Localizer.GetMessageByResourceKey("OptionsTraderAnalyzer.HV.PriceType.OHLC/4"), (int)HvPriceType.OhlcAverage),
                    new Utils.ComboItem(Localizer.GetMessageByResourceKey("OptionsTraderAnalyzer.HV.PriceType.OHL/3"), (int)HvPriceType.OhlAverage) 
                };
                dynProperty.COMBOBOX_TYPE = 0;
                dynProperty.SortIndex = 3;
                dynProperty.SeparatorGroup = separator;
                dynProperty.Visible = _ColoringMethod == ColoringMethod.HistoricalVolatility;
                dynProperty.EnabilityValue = (int)ColoringMethod.HistoricalVolatility;
                props.Add(dynProperty);

                // Each pair holds the label brush color first and the bar pen color second, which
                // is how callBack unpacks Color1 and Color2.
                dynProperty = new DynProperty("OptionsTraderAnalyzer.HV.STDColor", new PairColor(frontColor.Color, orange.Color), 183, "property.Options analyzer");
                dynProperty.SortIndex = 4;
                dynProperty.SeparatorGroup = separator;
                dynProperty.Visible = _ColoringMethod == ColoringMethod.HistoricalVolatility;
                dynProperty.EnabilityValue = (int)ColoringMethod.HistoricalVolatility;
                props.Add(dynProperty);

                dynProperty = new DynProperty("OptionsTraderAnalyzer.HV.2xSTDColor", new PairColor(backgroundColor.Color, orange2.Color), 183, "property.Options analyzer");
                dynProperty.SortIndex = 5;
                dynProperty.SeparatorGroup = separator;
                dynProperty.Visible = _ColoringMethod == ColoringMethod.HistoricalVolatility;
                dynProperty.EnabilityValue = (int)ColoringMethod.HistoricalVolatility;
                props.Add(dynProperty);
                return props;
            }
        }

        

        /// <summary>
        /// Applies only the properties found; the method and price type need an int value and the
        /// percent a double, otherwise the field keeps its value. New percent or price type values
        /// reach the bars only on the next RecalculateDeviations.
        /// </summary>
        public override void callBack(ArrayList v)
        {
            DynProperty item = DynProperty.FindProperty(v, "OptionsTraderAnalyzer.ColoringMethod");
            if (item != null && item.Value is int)
                _ColoringMethod = (ColoringMethod)(int)item.Value;

            DynProperty item2 = DynProperty.FindProperty(v, "OptionsTraderAnalyzer.HV.CurrentPercents");
            if (item2 != null && item2.Value is double)
                PersentsValue = (Double)item2.Value;

            DynProperty item3 = DynProperty.FindProperty(v, "OptionsTraderAnalyzer.HV.PriceType");
            if (item3 != null && item3.Value is int)
                _PriceType = (HvPriceType)(int)item3.Value;

            // Colors are set on the existing brushes and pens, so the next Draw uses them without
            // rebuilding anything.
            DynProperty item4 = DynProperty.FindProperty(v, "OptionsTraderAnalyzer.HV.STDColor");
            if (item4 != null)
            {
                PairColor pair = (PairColor)item4.Value;
                frontColor.Color = pair.Color1;
                orange.Color = pair.Color2;
            }
            
            DynProperty item5 = DynProperty.FindProperty(v, "OptionsTraderAnalyzer.HV.2xSTDColor");
            if (item5 != null)
            {
                PairColor pair1 = (PairColor)item5.Value;
                backgroundColor.Color = pair1.Color1;
                orange2.Color = pair1.Color2;
            }
        }
    }
}
