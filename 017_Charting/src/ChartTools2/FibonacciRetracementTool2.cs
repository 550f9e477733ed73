/*
 * Models a Fibonacci retracement drawn between two anchor points, with levels given as percentages
 * of the price move between them. CalculatePriceByLevel turns a level into a price. The Properties
 * getter extends the base list with ray, font, label colour, caption content and caption location
 * entries for the preferences form. callBack reads the edited list back by key and applies only
 * the entries it finds with the expected value type, so any missing entry leaves its field
 * unchanged. InitBlock sets the default levels and caption placement.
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
    /// This class represent ray fobonacci retracemement object
    /// </summary>
    public partial class FibonacciRetracementTool2 : FibonacciToolBase {
        /// <summary>
        /// Create new instance of fibonacci retracement object
        /// </summary>
        public FibonacciRetracementTool2() {
            // Two points are allocated, matching the fixed count of two reported by MinPointsCount
            // and MaxPointsCount.
            toolType = DataCacheToolToolType.FibonacciRetracement;
            AllocatePoints(2);
        }

        /// <summary>
        /// Init block for variables
        /// </summary>
        public override void InitBlock() {
            base.InitBlock();
            // Levels are percentages fed to CalculatePriceByLevel, where 0 lands on the second
            // point's price and 100 on the first point's price. Values above 100, such as 161.8,
            // extend past the first point.
            SetLevels(new double[] {0, 23.6, 38.2, 50, 61.8, 78.6, 100, 138.2, 161.8, 261.8, 423.6});
            // By default each level caption shows both the percentage and the price, and captions
            // sit at the fixed left position.
            fiboDisplayVariants = LabelMode.pcntAndPrice;
            labelLocations = LabelLocation.FixedLeft;
        }
        /// <summary>
        /// Gets a minimum points count of fibonacci retracement object
        /// </summary>
        public override int MinPointsCount {
            // Minimum and maximum are both 2, so the tool always needs exactly two anchor points.
            get { return 2; }
        }
        /// <summary>
        /// Gets a maximum points count of fibonacci retracement object
        /// </summary>
        public override int MaxPointsCount {
            get { return 2; }
        }
        /// <summary>
        /// Calculate a price on current level
        /// </summary>
        public override double CalculatePriceByLevel(double level, bool roundPrice = false) {
            // Index 1 of each point is its price coordinate. The difference keeps its sign, so the
            // direction of the levels follows the order of the points: with point 0 at 100 and
            // point 1 at 120, diff is 20.
            double diff = points[1][1] - points[0][1];
            // Continuing the example, level 61.8 gives 120 - 20 * 61.8 / 100 = 107.64, and level
            // 161.8 gives 87.64, which lies beyond point 0.
            double price = points[1][1] - diff * level / 100;

            // The price is rounded to the instrument's tick through the current user session only
            // when the caller asks for it; otherwise the raw value is returned.
            return roundPrice ? global::Charting.UserSession.Current.RoundPrice(Instrument, price) : price;
        }
        /// <summary>
        /// Gets a list of tool properties
        /// </summary>
        public override ArrayList Properties {
            get {
                ArrayList props = base.Properties;

                // The key for this entry is the already translated text, and its value is always
                // true.
                props.Add(new PropertyItem(Charting.Localization2.Translate("EnableNegativeFibonacciValue"), true, 4, "property.Fibonacci"));

                // The two checkboxes are derived from rayType: RayDirection.Ray ticks both of
                // them, while RayLeft or RayRight ticks only one. callBack rebuilds rayType from
                // them through ParseRayMode.
                props.Add(new PropertyItem("property.Left ray", rayType == RayDirection.RayLeft || rayType == RayDirection.Ray, 4, "property.appearance") {SortIndex = 2});
                props.Add(new PropertyItem("property.Right ray", rayType == RayDirection.RayRight || rayType == RayDirection.Ray, 4, "property.appearance") {SortIndex = 3});
                // A LineStyle is used here only to carry the ray dash style, so its colour and
                // width editors are hidden.
                props.Add(new PropertyItem("property.Ray style", new LineStyle(Color.Empty, rayStyle, 1) {
                    HideColor = true, HideWidth = true
                }, 187, "property.appearance") {SortIndex = 4});

                props.Add(new PropertyItem("property.chart.tools.fibretr.font", font, 26, "property.appearance") {SortIndex = 32});

                // The first colour of the pair is the label text colour and the second is the
                // label background. callBack unpacks them in the same order.
                PropertyItem labelColorsProperty = new PropertyItem("LableColors", new ColorPair(ForeColor, BackColor), 183, "property.appearance");
                labelColorsProperty.Description = Charting.Localization2.Translate("chart.tools.labelcolors");
                labelColorsProperty.SortIndex = 33;
                props.Add(labelColorsProperty);

                // The integer chosen in this combo is cast straight back to LabelMode in callBack.
                // linkIDs ties this entry to the caption location entry, whose Enabled flag
                // depends on this choice.
                PropertyItem stateProperty = new PropertyItem("fib.display.variants", (int)fiboDisplayVariants, 185, "property.appearance") {
                    attConvertValues = new[] {
                        new ComboItem(Charting.Localization2.Translate("fib.display.variants.none"), 0),
                        new ComboItem(Charting.Localization2.Translate("fib.display.variants.price"), 1),
                        new ComboItem(Charting.Localization2.Translate("fib.display.variants.percent"), 2),
                        new ComboItem(Charting.Localization2.Translate("fib.display.variants.priceandpercent"), 3)
                    },
                    linkIDs = { "chart.tools.label.labelLocation" },
                    backColorIndependentOfProperty = 0,
                    SortIndex = 5
                };
                props.Add(stateProperty);

                // This entry is enabled only while captions are not hidden. Its current value
                // comes from labelLocations, and the selection is written back to that same field.
                stateProperty = new PropertyItem("chart.tools.label.labelLocation", (int)labelLocations, 185, "property.appearance") {
                    attConvertValues = new[] {
                        new ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedLeft"), 0),
                        new ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedRight"), 1),
                        new ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingLeft"), 2),
                        new ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingRight"), 3)
                    },
                    backColorIndependentOfProperty = 0,
                    includedValues = new[] { 1, 2, 3 },
                    Enabled = fiboDisplayVariants != LabelMode.Hide,
                    SortIndex = 31
                };
                props.Add(stateProperty);

                return props;
            }
        }
        /// <summary>
        /// Callback event from tool preferences form
        /// </summary>
        /// <param name="properties">List of the tool properties</param>
        public override void callBack(ArrayList properties) {
            // The base class applies its own entries first, then this method applies the
            // retracement-specific ones.
            base.callBack(properties);

            PropertyItem propertyBase = PropertyItem.Find(properties, "property.chart.tools.fibretr.font");
            if (propertyBase != null)
                font = (Font)propertyBase.Value;

            propertyBase = PropertyItem.Find(properties, "property.Ray style");
            if (propertyBase != null) {
                // The ray style may arrive either as a LineStyle, in which case only its dashStyle
                // is taken, or as a plain int.
                if (propertyBase.Value is LineStyle)
                    StyleRay = ((LineStyle)propertyBase.Value).dashStyle;
                if (propertyBase.Value is int)
                    StyleRay = (int)propertyBase.Value;
            }

            // The ray direction is worked out from the whole list rather than from a single entry.
            rayType = DrawingTool.ParseRayMode(properties);

            propertyBase = PropertyItem.Find(properties, "fib.display.variants");
            // The integer is cast to LabelMode without a range check.
            if (propertyBase != null && propertyBase.Value is int)
                fiboDisplayVariants = (LabelMode)(int)propertyBase.Value;

            propertyBase = PropertyItem.Find(properties, "LableColors");
            // Both colours are applied only when the value really is a ColorPair.
            if (propertyBase != null && propertyBase.Value is ColorPair) {
                Color fCLR = ((ColorPair)propertyBase.Value).FirstColor;
                Color bCLR = ((ColorPair)propertyBase.Value).SecondColor;
                ForeColor = fCLR;
                BackColor = bCLR;
            }

            propertyBase = PropertyItem.Find(properties, "chart.tools.label.labelLocation");
            if (propertyBase != null && propertyBase.Value is int)
                labelLocations = (LabelLocation)(int)propertyBase.Value;

            // This lookup and the next run after the colour pair, so when present they override
            // BackColor and ForeColor. Their values are cast to int without a type check.
            propertyBase = PropertyItem.Find(properties, "chart.tools.fibretr.billet.backgr");
            if (propertyBase != null)
                BackColor = Color.FromArgb((int)propertyBase.Value);

            propertyBase = PropertyItem.Find(properties, "property.chart.tools.fibretr.fontcolor");
            if (propertyBase != null)
                ForeColor = Color.FromArgb((int)propertyBase.Value);
        }


        #region Fields

        /// <summary>
        /// This auto-property is separate from labelLocations, and callBack never writes to it.
        /// </summary>
        public LabelLocation CaptionLocation { get; set; }
        protected internal LabelLocation labelLocations;
        protected internal RayDirection rayType;

        #endregion

        /// <summary>What the level captions show.</summary>
        protected internal LabelMode fiboDisplayVariants;
        /// <summary>
        /// Read-only view of fiboDisplayVariants.
        /// </summary>
        public LabelMode PriceLabelMode => fiboDisplayVariants;
    }
}
