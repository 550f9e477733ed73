/*
 * Keeps a fill colour and a matching solid brush for tools that shade their background, and
 * exposes both through the dynamic property list. Properties publishes the colour and the
 * fill-by-level flag as one LineStyle under "property.chart.tools.back". callBack reads that same
 * entry back into BackgroundColor and fiboFillByLevel, so the two key strings must stay identical.
 * Setting BackgroundColor rebuilds the brush that BackgroundBrush2 hands out.
 */
using System.Collections;
using System.Drawing;
using App.Charts.Drawings;
using com.TalnoNor.Trading.util;
using Localization;

namespace ChartTools
{
    /// <summary>
    /// Инструменты с цветной заливкой фона.
    /// </summary>
    public abstract partial class ColoredBackgroundTool : ChartDrawingTool
    {
        Color drawingColor;

        /// <summary>
        /// Цвет заливки фона объекта.
        /// </summary>
        public Color BackgroundColor
        {
            get { return drawingColor; }
            // The brush is owned here. An unchanged colour skips the work. Otherwise the old brush
            // is disposed before a new one is made, so a brush fetched earlier from
            // BackgroundBrush2 is disposed once the colour changes.
            set
            {
                if (drawingColor == value) return;
                drawingColor = value;

                if (drawingBrush != null) drawingBrush.Dispose();
                drawingBrush = new SolidBrush(drawingColor);
            }
        }

        Brush drawingBrush;

        /// <summary>
        /// Кисть для закрашивания цветом фона.
        /// </summary>
        public Brush BackgroundBrush2
        {
            get { return drawingBrush; }
        }

        public ColoredBackgroundTool()
        {
            // InitBlock is virtual, so an override in a subclass runs from here, before that
            // subclass's own constructor body.
            InitBlock();
        }

        public override void InitBlock()
        {
            base.InitBlock();

            fiboFillByLevel = true;
            // Puts FillAlpha as the alpha over the RGB of the tool's line colour. Color.FromArgb
            // throws ArgumentException if that alpha lies outside 0 to 255.
            BackgroundColor = Color.FromArgb(FillAlpha, base.Color);
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList dopFields = base.Properties;

                // The fill colour and the fill flag travel together in one LineStyle, and
                // SortIndex 4 places the entry within the appearance group.
                var p = new LineStyle(drawingColor, 0, 0) { UsePointer = true, FillBackground = fiboFillByLevel, SelectAndBorderlyArea = true, TransparentSliderFlag = true };

                dopFields.Add(new DynProperty("property.chart.tools.back", p, 187, "property.appearance") { SortIndex = 4 });
                return dopFields;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            DynProperty p = DynProperty.FindProperty(properties, "property.chart.tools.back");
            if (p != null)
            {
                // Any value other than a LineStyle leaves both the colour and the flag unchanged.
                if (p.Value is LineStyle)
                {
                    LineStyle di = p.Value as LineStyle;
                    BackgroundColor = di.Color;
                    fiboFillByLevel = ((LineStyle)p.Value).FillBackground;
                }
            }
        }
    }
}
