/*
 * Configures the Fibonacci time goal tool with two points, default levels from 61.8 to 685.4,
 * centred price labels and the diagonal label mode. callBack applies the base settings, then font,
 * colour pair, label location, single billet colours and finally the label mode. Each is applied
 * only when its key is in the list.
 */
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    /// <summary>
    /// Временная цель Фибоначчи.
    /// </summary>
    public partial class FibonacciTimeGoalTool : FibonacciBase
    {
        public FibonacciTimeGoalTool()
        {
            DataFormat = LabelMode.UpOrDownDiagonal;
            // Centre placement differs from the arc and ellipse, which start on the right.
            PricesLocation = App.Charts.Drawings.LabelLocation.Center;
            Type = DataCacheToolToolType.FibonacciTimeGoal;
            AllocatePoints(2);
        }

        public override void InitBlock()
        {
            base.InitBlock();

            SetLevels(new double[] { 61.8, 100, 161.8, 261.8, 423.6, 685.4 });
        }

        /// <summary>
        /// Максимальное количество точек инструмента, которое может добавить пользователь
        /// </summary>
        public override int MaxPointsCount {get { return 2; }}
        /// <summary>
        /// Минимальное количество точек инструмента
        /// </summary>
        public override int MinPointsCount {get { return 2; }}

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);

            DynProperty p = DynProperty.FindProperty(properties, "property.chart.tools.fibretr.font");

            if (p != null)
            {
                // The cast throws if the value is not a Font, while null passes through.
                LabelFont = (System.Drawing.Font)p.Value;
            }

            // The billet.backgr and fontcolor entries are applied after this pair, so they
            // override it when present.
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

            // The key is spelled "chart.tools.FibTga.datatFormat" and must match the name in the
            // property list. An int is cast to LabelMode without a range check.
            p = DynProperty.FindProperty(properties, "chart.tools.FibTga.datatFormat");
            if (p != null)
            {
                if (p.Value is int)
                {
                    this.DataFormat = (LabelMode)((int)p.Value);
                }
            }
        }
    }
}
