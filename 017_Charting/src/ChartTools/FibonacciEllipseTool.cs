/*
 * Configures the Fibonacci ellipse tool with exactly two points, default levels 61.8, 100 and
 * 161.8, right-side labels and the up/down data format. Unlike the arc, its allocation covers only
 * the two anchors. callBack applies the base settings first, then each ellipse key found in the
 * list, and leaves settings unchanged for absent keys.
 */
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    /// <summary>
    /// Эллипс Фибоначчи.
    /// </summary>
    public partial class FibonacciEllipseTool : FibonacciBase
    {
        public FibonacciEllipseTool()
        {
            PricesLocation = LabelLocation.Right;
            DataFormat = FibEllipseDataFormat.UpDown;
            Type = DataCacheToolToolType.FibonacciEllipse;
            // The allocation equals MinPointsCount and MaxPointsCount, so no extra points are
            // reserved.
            AllocatePoints(2);
        }

        public override void InitBlock()
        {
            base.InitBlock();

            SetLevels(new double[] { 61.8, 100, 161.8 });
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
                // The cast throws if the value is not a Font, while null passes and sets LabelFont
                // to null.
                LabelFont = (System.Drawing.Font)p.Value;
            }

            // The later billet.backgr and fontcolor entries are applied after this pair, so they
            // override its colours when present.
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
                this.PricesLocation = (LabelLocation)((int)p.Value);
            }

            // The data format has its own ellipse key. An int outside FibEllipseDataFormat's
            // defined values is still stored, because enum casts do not check range.
            p = DynProperty.FindProperty(properties, "chart.tools.FibEllipses.dataFormat");
            if (p != null)
            {
                if (p.Value is int)
                {
                    this.DataFormat = (FibEllipseDataFormat)((int)p.Value);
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
        }
    }
}
