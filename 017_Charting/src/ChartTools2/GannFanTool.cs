/*
 * Models a Gann fan anchored on exactly two points. Its properties add a font, a label colour pair
 * and a caption format chosen from the nested two-value enum. callBack applies these back by key,
 * skipping any entry that is absent. Two extra plain-int colour keys are read after the pair, so
 * when present they take precedence over it.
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
    /// This class represent a Gann fan
    /// </summary>
    public partial class GannFanTool : DrawingTool {
        /// <summary>
        /// Create new instance of Gann fan
        /// </summary>
        public GannFanTool() {
            // Fan labels show percentages by default.
            dataMode = GannFanDataFormat.Percents;
            toolType = DataCacheToolToolType.GannFan;
            AllocatePoints(2);
        }
        /// <summary>
        /// Gets a maximum points count of Gann fan
        /// </summary>
        public override int MaxPointsCount {
            get { return 2; }
        }
        /// <summary>
        /// Gets a minimum points count of Gann fan
        /// </summary>
        public override int MinPointsCount {
            get { return 2; }
        }

        /// <summary>
        /// Get a tool properties
        /// </summary>
        public override ArrayList Properties {
            get {
                ArrayList props = base.Properties;

                // callBack looks the font up under this same key.
                props.Add(new PropertyItem("chart.drawing.font", font, 26, "property.appearance") { SortIndex = 31 });
                PropertyItem labelColorsProperty = new PropertyItem("LableColors", new ColorPair(ForeColor, BackColor), 183, "property.appearance");
                labelColorsProperty.Description = Charting.Localization2.Translate("chart.tools.labelcolors");
                labelColorsProperty.SortIndex = 32;
                props.Add(labelColorsProperty);

                // The combo values are the enum members cast to int, so the stored integer can be
                // cast straight back to GannFanDataFormat in callBack.
                PropertyItem valuesFormat = new PropertyItem("chart.tools.GannFan.DataFormat", (int)dataMode, 185, "property.appearance") {
                    attConvertValues = new[] {
                        new ComboItem(Charting.Localization2.Translate("chart.tools.GannFan.DataFormat.None"), (int)GannFanDataFormat.Hide),
                        new ComboItem(Charting.Localization2.Translate("chart.tools.GannFan.DataFormat.Percents"), (int)GannFanDataFormat.Percents),
                    },
                    backColorIndependentOfProperty = 0,
                    SortIndex = 7
                };

                props.Add(valuesFormat);

                return props;
            }
        }

        /// <summary>
        /// Callback event from tool preferences form
        /// </summary>
        /// <param name="properties">List of the tool properties</param>
        public override void callBack(ArrayList properties) {
            // Inherited entries are applied before the fan's own entries.
            base.callBack(properties);
            PropertyItem propertyBase = PropertyItem.Find(properties, "chart.drawing.font");
            if (propertyBase != null)
                font = (Font)propertyBase.Value;

            // The text and background colours are set only when the value is a ColorPair.
            propertyBase = PropertyItem.Find(properties, "LableColors");
            if (propertyBase != null && propertyBase.Value is ColorPair) {
                Color fCLR = ((ColorPair)propertyBase.Value).FirstColor;
                Color bCLR = ((ColorPair)propertyBase.Value).SecondColor;
                ForeColor = fCLR;
                BackColor = bCLR;
            }

            // Cast to the enum without checking the range.
            propertyBase = PropertyItem.Find(properties, "chart.tools.GannFan.DataFormat");
            if (propertyBase != null && propertyBase.Value is int)
                dataMode = (GannFanDataFormat)(int)propertyBase.Value;

            // These lookups run after the pair, so a value found here overrides ForeColor or
            // BackColor. Both are cast to int without a type check.
            propertyBase = PropertyItem.Find(properties, "property.chart.tools.fibretr.fontcolor");
            if (propertyBase != null)
                ForeColor = Color.FromArgb((int)propertyBase.Value);

            propertyBase = PropertyItem.Find(properties, "billet.backgr");
            if (propertyBase != null)
                BackColor = Color.FromArgb((int)propertyBase.Value);
        }


        /// <summary>What the fan's line labels show.</summary>
        protected internal GannFanDataFormat dataMode;

        /// <summary>
        /// Hide is 0 and Percents is 1; these are the two values offered in the format combo.
        /// </summary>
        public enum GannFanDataFormat
        {
            Hide = 0,
            Percents = 1
        }
    }
}
