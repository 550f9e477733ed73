/*
 * Configures the horizontal line tool with one point, price anchoring, right-side labels and the
 * price-level data format. callBack applies the base settings, then the left-ray flag, font, ray
 * style, colour pair, label location, data format and single billet colours. It uses the generic
 * drawing keys "chart.drawing.font" and "chart.drawing.fontColor" instead of the Fibonacci ones.
 */
using App.Charts.Drawings;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using Localization;

namespace ChartTools
{
    /// <summary>
    /// Горизонтальная линия.
    /// </summary>
    public partial class HorizontalLineTool : ChartDrawingTool
    {
        public HorizontalLineTool()
        {
            PricesLocation = App.Charts.Drawings.LabelLocation.Right;
            DataFormat = HorizontalDataFormat.PriceLevel;
            Type = DataCacheToolToolType.HorizontalLine;
            AllocatePoints(1);
        }

        public override void InitBlock()
        {
            base.InitBlock();

            AnchorMode = AnchorMode.Price;
        }

        /// <summary>
        /// Минимальное количество точек инструмента
        /// </summary>
        public override int MinPointsCount
        {
            get { return 1; }
        }

        public override int MaxPointsCount
        {
            get { return 1; }
        }

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);

            DynProperty p = DynProperty.FindProperty(properties, "property.HorizontalLine.LeftRay");

            // The unboxing needs a bool, so a null or non-bool value throws.
            if (p != null)
                LeftRay = (bool)p.Value;

            p = DynProperty.FindProperty(properties, "chart.drawing.font");

            if (p != null)
            {
                LabelFont = (System.Drawing.Font)p.Value;
            }

            p = DynProperty.FindProperty(properties, "property.Ray style");

            if (p != null)
            {
                // A LineStyle contributes its Style, an int is the style itself, and other types
                // leave StyleRay unchanged.
                if (p.Value is LineStyle)
                    this.StyleRay = (p.Value as LineStyle).Style;
                if (p.Value is int)
                    this.StyleRay = (int)p.Value;
            }

            // The billet.backgr and chart.drawing.fontColor entries are applied afterwards, so
            // they override the pair when present.
            p = DynProperty.FindProperty(properties, "LableColors");
            if (p != null)
            {
                if (p.Value is PairColor)
                {
                    System.Drawing.Color First = ((PairColor)p.Value).Color1, Second = ((PairColor)p.Value).Color2;
                    BilletForeColor = First;
                    BilletBackColor = Second;
                }
            }

            p = DynProperty.FindProperty(properties, "chart.tools.label.labelLocation");
            if (p != null && p.Value is int)
            {
                this.PricesLocation = (App.Charts.Drawings.LabelLocation)((int)p.Value);
            }

            p = DynProperty.FindProperty(properties, "property.HorizontalLine.DataFormat");
            if (p != null)
            {
                if (p.Value is int)
                {
                    // An int outside HorizontalDataFormat's defined values is still stored,
                    // because enum casts do not check range.
                    this.DataFormat = (HorizontalDataFormat)((int)p.Value);
                }
            }

            p = DynProperty.FindProperty(properties, "billet.backgr");
            if (p != null)
            {
                BilletBackColor = System.Drawing.Color.FromArgb((int)p.Value);
            }

            p = DynProperty.FindProperty(properties, "chart.drawing.fontColor");
            if (p != null)
            {
                BilletForeColor = System.Drawing.Color.FromArgb((int)p.Value);
            }
        }
    }
}
