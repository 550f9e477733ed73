using App.Charts.Drawings;
using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools
{
    /// <summary>
    /// Спираль Фибоначчи.
    /// </summary>
    public partial class FibonacciSpiralTool : ChartDrawingTool
    {
        /// <summary>
        /// The two anchors are followed by 220 extra slots (see AdditionalPointsCount), so 222
        /// points are allocated in total.
        /// </summary>
        public FibonacciSpiralTool()
        {
            Type = DataCacheToolToolType.FibonacciSpiral;
            AllocatePoints(222);
        }

        public override void InitBlock()
        {
            base.InitBlock();

            // The default is a single ray that spirals by a factor of 1.618.
            SpiralRays = 1;
            Spiraling = 1.618;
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
                return 220;
            }
        }

    }
}
