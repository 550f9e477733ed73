/*
 * Configures the Gann fan tool with two points and the up/down fan data format, and copies edited
 * label settings back from the property list. It derives straight from ChartDrawingTool. It reads
 * its font from "chart.drawing.font" instead of the Fibonacci font key, while reusing the
 * Fibonacci fore colour key.
 */
using App.Charts.Drawings;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    /// <summary>
    /// Веера Ганна.
    /// </summary>
    public partial class GannFanTool : ChartDrawingTool
    {
        public GannFanTool()
        {
            DataFormat = GannFanDataFormat.UpDown;
            Type = DataCacheToolToolType.GannFan;
            AllocatePoints(2);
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

            DynProperty p = DynProperty.FindProperty(properties, "chart.drawing.font");

            if (p != null)
            {
                // The cast throws if the value is not a Font, while null passes through to
                // LabelFont.
                LabelFont = (System.Drawing.Font)p.Value;
            }

            // The fontcolor and billet.backgr entries are read after this pair, so they override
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

            p = DynProperty.FindProperty(properties, "chart.tools.GannFan.DataFormat");
            if (p != null)
            {
                if (p.Value is int)
                {
                    // An int outside GannFanDataFormat's defined values is still stored, and
                    // non-int values are skipped.
                    this.DataFormat = (GannFanDataFormat)((int)p.Value);
                }
            }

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
