/*
 * Configures the Fibonacci fan tool with two points, default levels 38.2, 50 and 61.8 and the
 * up/down fan data format. callBack applies the base settings, then font, colour pair, data format
 * and finally the single billet colours. The last two therefore override the pair when both are
 * present.
 */
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    /// <summary>
    /// Веера Фибоначчи.
    /// </summary>
    public partial class FibonacciFansTool : FibonacciBase
    {
        public FibonacciFansTool()
        {
            DataFormat = FibFanDataFormat.UpDown;
            Type = DataCacheToolToolType.FibonacciFans;
            AllocatePoints(2);
        }

        public override void InitBlock()
        {
            base.InitBlock();

            SetLevels(new double[] { 38.2, 50, 61.8 });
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

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);

            DynProperty p = DynProperty.FindProperty(properties, "property.chart.tools.fibretr.font");

            if (p != null)
            {
                // The cast throws if the value is not a Font, while null passes through to
                // LabelFont.
                LabelFont = (System.Drawing.Font)p.Value;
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
            // An int outside FibFanDataFormat's defined values is still stored, and non-int values
            // are skipped.
            p = DynProperty.FindProperty(properties, "chart.tools.FibFan.DataFormat");
            if (p != null)
            {
                if (p.Value is int)
                {
                    this.DataFormat = (FibFanDataFormat)((int)p.Value);
                }
            }
            // These are packed ARGB ints. They come after LableColors, so they win over its Color1
            // and Color2.
            p = DynProperty.FindProperty(properties, "property.chart.tools.fibretr.fontcolor");
            if (p != null)
            {
                BilletForeColor = System.Drawing.Color.FromArgb((int)p.Value);
            }
            p = DynProperty.FindProperty(properties, "billet.backgr");
            if (p != null)
            {
                BilletBackColor = System.Drawing.Color.FromArgb((int)p.Value);
            }
        }

    }
}
