using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools2 {
    /// <summary>
    /// This class represent Gann grid
    /// </summary>
    public class GannGridTool : FibonacciToolDefaults {
        /// <summary>
        /// Create a new instance of Gann grid
        /// </summary>
        public GannGridTool() {
            toolType = DataCacheToolToolType.GannGrid;
            // Two points are allocated, which must agree with the min and max counts of 2.
            AllocatePoints(2);
        }
        /// <summary>
        /// Gets a maximum tool points count of Gann grid
        /// </summary>
        public override int MaxPointsCount {
            get { return 2; }
        }
        /// <summary>
        /// Gets a minimum tool points count of Gann grid
        /// </summary>
        public override int MinPointsCount {
            get { return 2; }
        }
    }
}
