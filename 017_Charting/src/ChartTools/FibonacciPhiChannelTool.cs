/*
 * Configures the Fibonacci phi channel tool, which takes exactly three points and starts in the
 * OnlyValue display variant. Its default levels 0, 0.61, 1.00, 1.61, 2.61, 4.23 and 6.85 are on a
 * smaller scale than the 23.6-style lists of the other Fibonacci tools. callBack applies the base
 * settings, then ray style and mode, font, display variant, colours and label location.
 */
using App.Charts.Drawings;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using Localization;

namespace ChartTools
{
    /// <summary>
    /// PhiChannel Фибоначчи.
    /// </summary>
    public partial class FibonacciPhiChannelTool : FibonacciBase
    {
        public FibonacciPhiChannelTool()
        {
            // The display variant is set in the constructor, while the expansion and retracement
            // tools set theirs in InitBlock.
            DataDisplayVariant = FibVariants.OnlyValue;
            Type = DataCacheToolToolType.FibonacciPhiChannel;
            AllocatePoints(3);
        }

        public override void InitBlock()
        {
            base.InitBlock();

            SetLevels(new double[] { 0, 0.61, 1.00, 1.61, 2.61, 4.23, 6.85 });
        }

        /// <summary>
        /// Максимальное количество точек инструмента, которое может добавить пользователь
        /// </summary>
        public override int MaxPointsCount
        {
            get
            {
                return 3;
            }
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

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);

            DynProperty p = DynProperty.FindProperty(properties, "property.Ray style");

            if (p != null)
            {
                // A LineStyle contributes only its Style, a bare int is used as the style, and
                // other types are ignored.
                if (p.Value is LineStyle)
                    this.StyleRay = ((LineStyle)p.Value).Style;
                if (p.Value is int)
                    this.StyleRay = (int)p.Value;
            }

            p = DynProperty.FindProperty(properties, "property.chart.tools.fibretr.font");

            if (p != null)
            {
                LabelFont = (System.Drawing.Font)p.Value;
            }

            // RayMode is assigned on every call, whether or not a ray entry is present.
            RayMode = ChartDrawingTool.ReadRayMode(properties);

            p = DynProperty.FindProperty(properties, "fib.display.variants");
            if (p != null)
            {
                if (p.Value is int)
                {
                    this.DataDisplayVariant = (FibVariants)((int)p.Value);
                }
            }
            // The billet.backgr and fontcolor entries are read after this pair, so they override
            // its colours when present.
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
            p = DynProperty.FindProperty(properties, "chart.tools.label.labelLocation");
            if (p != null && p.Value is int)
            {
                // The label location goes to FiboLabelLocation here, not to PricesLocation as in
                // the other tools' callBack.
                this.FiboLabelLocation = (App.Charts.Drawings.LabelLocation)((int)p.Value);
            }
        }
    }
}
