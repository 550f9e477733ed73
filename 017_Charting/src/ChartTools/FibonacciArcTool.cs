/*
 * Configures the Fibonacci arc tool. It has exactly two user-placed points, default levels 38.2,
 * 50 and 61.8, right-side labels and a point buffer far larger than its two anchors. callBack
 * first lets the base apply shared settings, then reads each arc-specific key from the edited
 * property list. A missing key leaves its setting as it was.
 */
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    /// <summary>
    /// Дуга Фибоначчи.
    /// </summary>
    public partial class FibonacciArcTool : FibonacciBase
    {
        public FibonacciArcTool()
        {
            PricesLocation = LabelLocation.Right;
            DataFormat = LabelMode.UpOrDownDiagonal;
            Type = DataCacheToolToolType.FibonacciArc;
            // 402 is MaxPointsCount 2 plus AdditionalPointsCount 400, so the two anchors and the
            // extra points come from this one allocation.
            AllocatePoints(402);
        }

        public override void InitBlock()
        {
            base.InitBlock();

            SetLevels(new double[] { 38.2, 50, 61.8 });
            // Arcs start as partial arcs, and the "Show Full Arc" property can switch this.
            ShowFullArc = false;
        }

        /// <summary>
        /// Максимальное количество точек инструмента, которое может добавить пользователь
        /// </summary>
        public override int MaxPointsCount
        {
            get
            {
                return 2;
            }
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
        /// <summary>
        /// Сколько точек надо выделить под заранее неизвестное количество добавляемых инструментов.
        /// </summary>
        public override int AdditionalPointsCount
        {
            get
            {
                return 400;
            }
        }

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);

            DynProperty p = DynProperty.FindProperty(properties, "Show Full Arc");
            if (p != null)
            {
                // The unboxing needs a bool, so a null or non-bool value throws.
                ShowFullArc = (bool)p.Value;
            }

            p = DynProperty.FindProperty(properties, "property.chart.tools.fibretr.font");

            if (p != null)
            {
                LabelFont = (System.Drawing.Font)p.Value;
            }

            // The pair sets the fore and back billet colours together. The billet.backgr and
            // fontcolor entries are applied after it, so they override the pair when present.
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
            // The is-int test skips values of any other type instead of failing on the cast.
            if (p != null && p.Value is int)
            {
                this.PricesLocation = (LabelLocation)((int)p.Value);
            }

            p = DynProperty.FindProperty(properties, "chart.tools.FibArc.dataFormat");
            if (p != null)
            {
                if (p.Value is int)
                {
                    this.DataFormat = (LabelMode)((int)p.Value);
                }
            }

            p = DynProperty.FindProperty(properties, "billet.backgr");
            if (p != null)
            {
                // The value is a packed ARGB int, as produced by Color.ToArgb, and a non-int value
                // throws on unboxing.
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
