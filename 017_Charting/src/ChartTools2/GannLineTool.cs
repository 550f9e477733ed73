using System.Collections;
using ChartStyles;
using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools2 {
    /// <summary>
    /// This class represent Gann line
    /// </summary>
    public class GannLineTool : FibonacciToolDefaults {
        /// <summary>
        /// Create a new instance of Gann line
        /// </summary>
        public GannLineTool() {
            toolType = DataCacheToolToolType.GannLine;
            // A Gann line is placed with a single point. The allocation must agree with the min
            // and max counts of 1.
            AllocatePoints(1);
        }
        /// <summary>
        /// Gets a maximum tool points count of Gann line 
        /// </summary>
        public override int MaxPointsCount {
            get { return 1; }
        }
        /// <summary>
        /// Gets a minimum tool points count of Gann line 
        /// </summary>
        public override int MinPointsCount {
            get { return 1; }
        }
        /// <summary>
        /// Gets a list of Gann line properties
        /// </summary>
        public override ArrayList Properties {
            get {
                ArrayList props = base.Properties;

                // The dialog value is cast to bool in callBack, so this item must keep a boolean
                // value.
                props.Add(new PropertyItem("chart.tools.mirrored", mirrored, 4, "property.appearance") { SortIndex = 1 });

                return props;
            }
        }
        /// <summary>
        /// Callback event from tool preferences form
        /// </summary>
        /// <param name="properties">List of the tool properties</param>
        public override void callBack(ArrayList properties) {
            base.callBack(properties);
            PropertyItem propertyBase = PropertyItem.Find(properties, "chart.tools.mirrored");
            if (propertyBase != null) {
                // The direct cast throws if this item ever returns a value that is not a bool.
                mirrored = (bool)propertyBase.Value;
            }
        }

        #region Fields

        protected internal bool extendRightSide;
        protected internal bool mirrored;

        #endregion
    }
}
