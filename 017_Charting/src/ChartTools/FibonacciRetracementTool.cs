/*
 * Configures the Fibonacci retracement tool on two points, with eleven default levels from 0 to
 * 423.6 and left-side labels, and maps a level to a value between or beyond the two points.
 * CalculatePriceByLevel measures back from the second point by level percent of the
 * first-to-second move. callBack applies the base settings, then font, ray, display variant,
 * colours and label location.
 */
using App.Charts.Drawings;
using AppCore;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using Localization;

namespace ChartTools
{
    /// <summary>
    /// Коррекции Фибоначчи.
    /// </summary>
    public partial class FibonacciRetracementTool : FibonacciBase
    {
        public FibonacciRetracementTool()
        {
            Type = DataCacheToolToolType.FibonacciRetracement;
            AllocatePoints(2);
        }

        public override void InitBlock()
        {
            base.InitBlock();

            SetLevels(new double[] { 0, 23.6, 38.2, 50, 61.8, 76.4, 100, 138.2, 161.8, 261.8, 423.6 });
            DataDisplayVariant = FibVariants.OnlyPercent;
            // Left placement is only a default, which the label location property can change
            // later.
            PricesLocation = App.Charts.Drawings.LabelLocation.Left;
        }

        /// <summary>
        /// Минимальное количество точек инструмента
        /// </summary>
        public override int MinPointsCount
        {
            get
            {
                return 2;
            }
        }

        public override int MaxPointsCount
        {
            get
            {
                return 2;
            }
        }

        public override double CalculatePriceByLevel(
            double level,
            bool roundPrice = false)
        {
            // With p0 = ResultPrice[0][1] and p1 = ResultPrice[1][1], the result is p1 - (p1 - p0)
            // * level / 100, so level 0 gives p1 and level 100 gives p0. Example: p0 = 100, p1 =
            // 120 and level 61.8 give 120 - 20 * 0.618 = 107.64. Level 161.8 gives 87.64, past p0.
            double AB = ResultPrice[1][1] - ResultPrice[0][1];
            double ACB = ResultPrice[1][1] - AB * level / 100;

            // Rounding with the tool's Symbol happens only when roundPrice is true.
            if (roundPrice)
                return ServiceLocator.Current().GraphicsHelpers.RoundPrice(Symbol, ACB);
            else
                return ACB;
        }

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);

            DynProperty p = DynProperty.FindProperty(properties, "property.chart.tools.fibretr.font");

            if (p != null)
            {
                LabelFont = (System.Drawing.Font)p.Value;
            }

            p = DynProperty.FindProperty(properties, "property.Ray style");

            if (p != null)
            {
                // A LineStyle contributes its Style, an int is the style itself, and other types
                // are ignored.
                if (p.Value is LineStyle)
                    this.StyleRay = ((LineStyle)p.Value).Style;
                if (p.Value is int)
                    this.StyleRay = (int)p.Value;
            }

            RayMode = ChartDrawingTool.ReadRayMode(properties);

            p = DynProperty.FindProperty(properties, "fib.display.variants");
            if (p != null)
            {
                if (p.Value is int)
                {
                    this.DataDisplayVariant = (FibVariants)((int)p.Value);
                }
            }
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
            // This tool reads its billet background from "chart.tools.fibretr.billet.backgr", not
            // the "billet.backgr" key the other tools use. Like the fore colour after it, it
            // overrides the colour pair when present.
            p = DynProperty.FindProperty(properties, "chart.tools.fibretr.billet.backgr");
            if (p != null)
            {
                BilletBackColor = System.Drawing.Color.FromArgb((int)p.Value);
            }
            p = DynProperty.FindProperty(properties, "property.chart.tools.fibretr.fontcolor");
            if (p != null)
            {
                BilletForeColor = System.Drawing.Color.FromArgb((int)p.Value);
            }
        }
    }
}
