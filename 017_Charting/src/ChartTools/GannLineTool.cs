/*
 * Configures the Gann line tool on a single point and adds a mirror option that the property list
 * round-trips through Reflected.
 */
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    /// <summary>
    /// Линии Ганна
    /// </summary>
    public class GannLineTool : DefaultToolBase
    {
        public GannLineTool()
        {
            Type = DataCacheToolToolType.GannLine;
            AllocatePoints(1);
        }

        /// <summary>
        /// Максимальное количество точек инструмента, которое может добавить пользователь
        /// </summary>
        public override int MaxPointsCount
        {
            get
            {
                return 1;
            }
        }
        /// <summary>
        /// Минимальное количество точек инструмента
        /// </summary>
        public override int MinPointsCount
        {
            get
            {
                return 1;
            }
        }

        public override System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList res = base.Properties;
                // The option is published under "chart.tools.mirrored" with SortIndex 1 in the
                // appearance group, and callBack must use the same key to read it back.
                res.Add(new DynProperty("chart.tools.mirrored", Reflected, 4, "property.appearance") { SortIndex = 1 });
                return res;
            }
        }

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);

            DynProperty p = DynProperty.FindProperty(properties, "chart.tools.mirrored");
            // The unboxing needs a bool, so a null or non-bool value throws.
            if (p != null)
                Reflected = (bool)p.Value;
        }

    }
}
