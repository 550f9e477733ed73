using System.Collections;
using ChartStyles;
using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools2 {
    /// <summary>
    /// This class represent Fibonacci Time Zone object
    /// </summary>
    public class FibonacciTimeZoneTool : GrabbableTool {
        /// <summary>
        /// Create new instance of Fibonacci Time Zone object
        /// </summary>
        public FibonacciTimeZoneTool() {
            toolType = DataCacheToolToolType.FibonacciTimeZone;
            AllocatePoints(1);
        }
        /// <summary>
        /// Init block for variables
        /// </summary>
        public override void InitBlock() {
            base.InitBlock();
        }
        /// <summary>
        /// Gets a maximum points count of Fibonacci Time Zone object
        /// </summary>
        public override int MaxPointsCount {
            get { return 1; }
        }

        /// <summary>
        /// Gets a minimum points count of Fibonacci Time Zone object
        /// </summary>
        public override int MinPointsCount {
            get { return 1; }
        }
        /// <summary>
        /// Gets a list of tool properties
        /// </summary>
        public override ArrayList Properties {
            get {
                // Holds the Y item for each point while the loop runs. The variable is reused for
                // every index.
                PropertyItem showVar0 = null;
                ArrayList props = base.Properties;

                // A time zone depends only on time. For each allocated point the Y (price) item,
                // if it exists, is turned off in the dialog.
                if (points != null) {
                    for (int i = 0; i < points.Length; i++) {
                        showVar0 = PropertyItem.Find(props, "Y" + i);
                        if (showVar0 != null) {
                            // Both flags are set to false by this one assignment.
                            showVar0.IsVisible = showVar0.Enabled = false;
                        }
                    }
                }
                return props;
            }
        }

    }
}
