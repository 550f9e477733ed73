/*
 * Configures the Fibonacci expansion tool, which needs exactly three points, and computes a
 * level's value from all three. CalculatePriceByLevel projects the first-to-second move from the
 * third point, scaled by the level in percent. callBack applies the base settings, then the
 * expansion's own keys. The fore and back billet colour keys are each read twice.
 */
using App.Charts.Drawings;
using AppCore;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using Localization;

namespace ChartTools
{
    /// <summary>
    /// Расширения Фибоначчи.
    /// </summary>
    public partial class FibonacciExpansionTool : FibonacciBase
    {
        public FibonacciExpansionTool()
        {
            Type = DataCacheToolToolType.FibonacciExpansion;
            AllocatePoints(3);
        }

        public override void InitBlock()
        {
            base.InitBlock();

            SetLevels(new double[] { 61.8, 100, 161.8 });
            // Labels start in the OnlyPercent display variant, and "fib.display.variants" can
            // change it.
            DataDisplayVariant = FibVariants.OnlyPercent;
        }

        /// <summary>
        /// Минимальное количество точек инструмента
        /// </summary>
        public override int MinPointsCount
        {
            get
            {
                return 3;
            }
        }

        public override int MaxPointsCount
        {
            get
            {
                return 3;
            }
        }

        public override double CalculatePriceByLevel(
            double level,
            bool roundPrice = false)
        {
            // Level 0 returns the third point directly. The factor below divides by level/(-100),
            // which would be infinite at zero.
            if (level == 0)
                return ResultPrice[2][1];

            double AB = ResultPrice[2][1] - ResultPrice[1][1];
            // The three lines reduce to p2 + level/100 * (p1 - p0), where pN is ResultPrice[N][1].
            // Example: p0 = 100, p1 = 120, p2 = 110 and level 61.8 give KEF = 1.618 / -0.618 ≈
            // -2.618. Then (100 - 2.618 * 120) / -1.618 ≈ 132.36, and adding AB = -10 gives
            // 122.36. Level 100 gives 130.
            double KEF = ((level / 100 + 1) / (level / (-100)));
            double CAB = ((ResultPrice[0][1] + KEF * ResultPrice[1][1]) / (1 + KEF)) + AB;

            // RoundPrice with the tool's Symbol applies only when roundPrice is true, and the raw
            // value is returned otherwise.
            if (roundPrice)
                return ServiceLocator.Current().GraphicsHelpers.RoundPrice(Symbol, CAB);
            else
                return CAB;
        }

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);

            // The fore colour is set here and again at the end of the method. The later read comes
            // after LableColors, so it decides the final value when present.
            DynProperty p = DynProperty.FindProperty(properties, "property.chart.tools.fibretr.fontcolor");
            if (p != null)
            {
                BilletForeColor = System.Drawing.Color.FromArgb((int)p.Value);
            }

            p = DynProperty.FindProperty(properties, "property.Ray style");

            if (p != null)
            {
                // A LineStyle contributes only its Style, a bare int is taken as the style itself,
                // and other types are ignored.
                if (p.Value is LineStyle)
                    this.StyleRay = ((LineStyle)p.Value).Style;
                if (p.Value is int)
                    this.StyleRay = (int)p.Value;
            }

            // RayMode is assigned on every call, whether or not a ray entry is in the list.
            RayMode = ChartDrawingTool.ReadRayMode(properties);

            p = DynProperty.FindProperty(properties, "property.chart.tools.fibretr.font");

            if (p != null)
            {
                LabelFont = (System.Drawing.Font)p.Value;
            }

            p = DynProperty.FindProperty(properties, "billet.backgr");
            if (p != null)
            {
                BilletBackColor = System.Drawing.Color.FromArgb((int)p.Value);
            }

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

            p = DynProperty.FindProperty(properties, "billet.backgr");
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
