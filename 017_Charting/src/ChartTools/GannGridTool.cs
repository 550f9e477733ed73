using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools
{
    /// <summary>
    /// Сетка Ганна.
    /// </summary>
    public class GannGridTool : DefaultToolBase
    {
        /// <summary>
        /// The grid is defined by two anchors, and the user must place both.
        /// </summary>
        public GannGridTool()
        {
            Type = DataCacheToolToolType.GannGrid;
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
    }
}
