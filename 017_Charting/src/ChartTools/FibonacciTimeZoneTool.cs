/*
 * Configures the Fibonacci time zone tool on a single point, with the theme-driven grab cursor
 * inherited from CursorGrabbableTool. It also marks the point coordinate entries in its property
 * list as editable.
 */
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    /// <summary>
    /// Временная зона Фибоначчи
    /// </summary>
    public class FibonacciTimeZoneTool : CursorGrabbableTool
    {
        public FibonacciTimeZoneTool()
        {
            Type = DataCacheToolToolType.FibonacciTimeZone;
            AllocatePoints(1);
        }

        public override void InitBlock()
        {
            // No levels are set, unlike the FibonacciBase tools.
            base.InitBlock();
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
                DynProperty p = null;

                System.Collections.ArrayList res = base.Properties;

                // With no ResultPrice, the base list is returned unchanged. Otherwise each index i
                // looks up "Y" + i, so one point gives "Y0", and names the base list lacks are
                // skipped.
                if (ResultPrice != null)
                {
                    for (int i = 0; i < ResultPrice.Length; i++)
                    {
                        p = DynProperty.FindProperty(res, "Y" + i.ToString());
                        if (p != null)
                        {
                            p.EnableEditVariant = true;
                        }
                    }
                }
                return res;
            }
        }
    }
}
