using ChartTools;
using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools2 {

    /// <summary>
    /// This class represent Fibonacci spiral object
    /// </summary>
    public partial class FibonacciSpiralTool : DrawingTool {

        /// <summary>
        /// Create a new instance of Fibonacci spiral object
        /// </summary>
        public FibonacciSpiralTool() {
            toolType = DataCacheToolToolType.FibonacciSpiral;
            // Two user points plus 220 additional points give the 222 points that are allocated
            // here.
            AllocatePoints(222);
        }

        /// <summary>
        /// Init block for variables
        /// </summary>
        public override void InitBlock() {
            base.InitBlock();
            orientation = 1;
            // This is the default spiral width factor.
            spWidth = 1.618;


        }

        /// <summary>
        /// Gets a maximum points count of Fibonacci spiral object
        /// </summary>
        public override int MaxPointsCount {
            get { return 2; }
        }

        /// <summary>
        /// Gets a minimum points count of Fibonacci spiral object
        /// </summary>
        public override int MinPointsCount {
            get { return 2; }
        }

        /// <summary>
        /// Gets a count of additional points of Fibonacci spiral object
        /// </summary>
        public override int AdditionalPointsCount {
            // This must stay equal to the allocation in the constructor minus the two user points.
            get { return 220; }
        }

        #region Fields

        protected internal int orientation;
        protected internal double spWidth;

        #endregion
    }
}
