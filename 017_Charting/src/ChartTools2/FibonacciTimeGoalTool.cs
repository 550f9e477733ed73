/*
 * Models a Fibonacci time goal anchored on two points, using a fixed default set of levels. The
 * Properties getter adds font, label colour, caption content and caption location entries to the
 * base list. The caption content can only be "none" or "percent", and the location entry is
 * enabled only while captions are shown. callBack looks each entry up by key and applies only
 * those it finds.
 */
using System.Collections;
using System.Drawing;
using ChartStyles;
using ChartTools;
using com.TalnoNor.Trading.cache.Tools;
using static com.TalnoNor.Trading.util.Utils;
using Color = System.Drawing.Color;

namespace ChartTools2 {
    /// <summary>
    /// This class represent Fibonacci time goal object
    /// </summary>
    public partial class FibonacciTimeGoalTool : FibonacciToolBase {
        /// <summary>
        /// Create new instance of Fibonacci time goal object
        /// </summary>
        public FibonacciTimeGoalTool() {
            // Captions default to percentages shown at the fixed right position; the two points
            // match the tool's fixed point count.
            dataTgaFormat = FibArcDataFormat.percent;
            labelLocations = LabelLocation.FixedRight;
            toolType = DataCacheToolToolType.FibonacciTimeGoal;
            AllocatePoints(2);
        }
        /// <summary>
        /// Init block for variables
        /// </summary>
        public override void InitBlock() {
            base.InitBlock();
            // All levels are percentages; the lowest one is 61.8 and the highest is 685.4.
            SetLevels(new double[] { 61.8, 100, 161.8, 261.8, 423.6, 685.4 });

        }
        /// <summary>
        /// Gets a maximum points count of Fibonacci time goal object
        /// </summary>
        public override int MaxPointsCount {
            // Minimum and maximum are both 2, so the tool always takes exactly two points.
            get { return 2; }
        }
        /// <summary>
        /// Gets a minimum points count of Fibonacci time goal object
        /// </summary>
        public override int MinPointsCount {
            get { return 2; }
        }
        /// <summary>
        /// Gets a list of tool properties
        /// </summary>
        public override ArrayList Properties {
            get {
                ArrayList props = base.Properties;
                // Its key is the translated text itself and its value is always true.
                PropertyItem negativeLevels = new PropertyItem(Charting.Localization2.Translate("EnableNegativeFibonacciValue"), true, 4, "property.Fibonacci");
                props.Add(negativeLevels);
                props.Add(new PropertyItem("property.chart.tools.fibretr.font", font, 26, "property.appearance") { SortIndex = 32 });
                PropertyItem labelColorsProperty = new PropertyItem("LableColors", new ColorPair(ForeColor, BackColor), 183, "property.appearance");
                labelColorsProperty.Description = Charting.Localization2.Translate("chart.tools.labelcolors");
                labelColorsProperty.SortIndex = 33;
                props.Add(labelColorsProperty);

                // Only two locations are listed, and includedValues holds only 1. The entry is
                // enabled only while dataTgaFormat is not none.
                PropertyItem prop = new PropertyItem("chart.tools.label.labelLocation", (int)labelLocations, 185, "property.appearance") {
                    attConvertValues = new[] {
                        new ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedLeft"), 0),
                        new ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedRight"), 1)
                    },
                    backColorIndependentOfProperty = 0,
                    includedValues = new[] { 1 },
                    Enabled = dataTgaFormat != FibArcDataFormat.none,
                    SortIndex = 31
                };
                props.Add(prop);
                // Offers 0 for none and 1 for percent; callBack casts the chosen integer straight
                // to FibArcDataFormat. linkIDs points at the location entry, whose Enabled state
                // follows this choice.
                prop = new PropertyItem("chart.tools.FibTga.datatFormat", (int)dataTgaFormat, 185, "property.appearance") {
                    attConvertValues = new[] {
                        new ComboItem(Charting.Localization2.Translate("chart.tools.FibTga.datatFormat.none"), 0),
                        new ComboItem(Charting.Localization2.Translate("chart.tools.FibTga.datatFormat.percent"), 1)
                    },
                    backColorIndependentOfProperty = 0,
                    linkIDs = { "chart.tools.label.labelLocation" },
                    SortIndex = 29
                };
                props.Add(prop);
                return props;
            }
        }
        /// <summary>
        /// Callback event from tool preferences form
        /// </summary>
        /// <param name="properties">List of the tool properties</param>
        public override void callBack(ArrayList properties) {
            // The base entries are applied before the entries specific to this tool.
            base.callBack(properties);
            PropertyItem propertyBase = PropertyItem.Find(properties, "property.chart.tools.fibretr.font");
            if (propertyBase != null)
                font = (Font)propertyBase.Value;

            // The first colour becomes the text colour and the second the background.
            propertyBase = PropertyItem.Find(properties, "LableColors");
            if (propertyBase != null && propertyBase.Value is ColorPair) {
                Color fCLR = ((ColorPair)propertyBase.Value).FirstColor;
                Color bCLR = ((ColorPair)propertyBase.Value).SecondColor;
                ForeColor = fCLR;
                BackColor = bCLR;
            }

            propertyBase = PropertyItem.Find(properties, "chart.tools.label.labelLocation");
            if (propertyBase != null && propertyBase.Value is int)
                labelLocations = (LabelLocation)(int)propertyBase.Value;

            // This key differs from the one used by the retracement tool. Because it is read after
            // the colour pair, a value here replaces the pair's background; it is cast to int
            // without a type check.
            propertyBase = PropertyItem.Find(properties, "billet.backgr");
            if (propertyBase != null)
                BackColor = Color.FromArgb((int)propertyBase.Value);

            // Read after the pair as well, so it overrides the text colour when present.
            propertyBase = PropertyItem.Find(properties, "property.chart.tools.fibretr.fontcolor");
            if (propertyBase != null)
                ForeColor = Color.FromArgb((int)propertyBase.Value);

            // The format is stored last, and the location entry's Enabled state is recomputed from
            // it the next time Properties is read.
            propertyBase = PropertyItem.Find(properties, "chart.tools.FibTga.datatFormat");
            if (propertyBase != null && propertyBase.Value is int)
                dataTgaFormat = (FibArcDataFormat)(int)propertyBase.Value;

        }

        #region Fields

        /// <summary>
        /// Integer view of dataTgaFormat.
        /// </summary>
        public int CaptionMode => (int)dataTgaFormat;

        #endregion

        #region Fields

        /// <summary>
        /// Set to FixedRight in the constructor and exposed read-only through CaptionLocation.
        /// </summary>
        protected internal LabelLocation labelLocations;
        /// <summary>What the time-goal labels show.</summary>
        protected internal FibArcDataFormat dataTgaFormat;

        /// <summary>Where the level captions are drawn.</summary>
        public LabelLocation CaptionLocation => labelLocations;

        #endregion
    }
}
