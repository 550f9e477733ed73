/*
 * A two-point Fibonacci ellipse tool with levels at 61.8, 100 and 161.8 percent and label settings
 * without a full-arc option. Properties appends font, colour-pair, label-location and data-format
 * items to the base list. callBack runs after the base class and copies back whichever of these
 * items are present. Only the two placed points are allocated, with no additional points.
 */
using com.TalnoNor.Trading.util;
using System.Collections;
using System.Drawing;
using LabelAlignment = Charting.LabelAlignment;

namespace ChartTools2
{
    public partial class FibonacciEllipseTool : FibonacciToolBase
    {
        public FibonacciEllipseTool() : base()
        {
            // Labels default to the fixed-bottom location showing percent values.
            this.labelAlignment = LabelAlignment.FixedBottom;
            this.labelDataFormat = FibEllipseDataFormat.Percent;

            this.toolType = com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.FibonacciEllipse;
            this.AllocatePoints(2);
        }

        public override void InitBlock()
        {
            base.InitBlock();
            SetLevels(new double[] { 61.8, 100.0, 161.8 });
        }

        public override int MaxPointsCount
        {
            get { return 2; }
        }

        public override int MinPointsCount
        {
            get { return 2; }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                var propEnableNegative = new ChartStyles.PropertyItem(Charting.Localization2.Translate("EnableNegativeFibonacciValue"), false, 4, "property.Fibonacci");
                properties.Add(propEnableNegative);
                properties.Add(new ChartStyles.PropertyItem("property.chart.tools.fibretr.font", this.font, 26, "property.appearance")
                {
                    SortIndex = 32
                });
                // Both label colours travel as one pair, first ForeColor then BackColor, in the
                // order callBack unpacks them.
                var cp = new ChartStyles.PropertyItem("LableColors", new global::Charting.ColorPair(this.ForeColor, this.BackColor), 183, "property.appearance");
                cp.Caption = Charting.Localization2.Translate("chart.tools.labelcolors");
                cp.SortIndex = 33;
                properties.Add(cp);
                // Holds the enum as an int; callBack accepts it back only when the value is still
                // an int.
                var labelLocation = new ChartStyles.PropertyItem("chart.tools.label.labelLocation", (int) this.labelAlignment, 185, "property.appearance");
                labelLocation.ArgAsObject = new Utils.ComboItem[]
                {
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedTop"), (int) LabelAlignment.FixedTop),
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedBottom"), (int) LabelAlignment.FixedBottom),
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingTop"), (int) LabelAlignment.FloatingTop),
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingBottom"), (int) LabelAlignment.FloatingBottom),
                };
                labelLocation.DefaultIndex = 0;
                labelLocation.DisabledItems = new int[] { 1 };
                // Location has no read-only rule here and is enabled only while the data format is
                // not None (0).
                labelLocation.Enabled = (uint)this.labelDataFormat > 0;
                labelLocation.SortIndex = 31;
                properties.Add(labelLocation);
                // The key here is chart.tools.FibEllipses.dataFormat, and callBack reads the same
                // key, so the two must change together.
                var dataFormat = new ChartStyles.PropertyItem("chart.tools.FibEllipses.dataFormat", (int) this.labelDataFormat, 185, "property.appearance");
                dataFormat.ArgAsObject = new Utils.ComboItem[]
                {
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.FibEllipses.dataFormat.none"), (int)FibEllipseDataFormat.None),
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.FibEllipses.dataFormat.percent"), (int)FibEllipseDataFormat.Percent)
                };
                // Listed as a dependent because the location item's Enabled flag follows this
                // value.
                dataFormat.DependentNames.Add("chart.tools.label.labelLocation");
                dataFormat.DefaultIndex = 0;
                dataFormat.SortIndex = 7;
                properties.Add(dataFormat);
                return properties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            // Base items are applied first; each block below changes a field only when its item is
            // present.
            base.callBack(properties);

            // The font and the two ARGB colours are cast directly and throw on a value of another
            // type; the colour pair, location and format are type-checked and otherwise skipped.
            var prop = ChartStyles.PropertyItem.Find(properties, "property.chart.tools.fibretr.font");
            if (prop != null)
            {
                this.font = (Font) prop.Value;
            }

            prop = ChartStyles.PropertyItem.Find(properties, "LableColors");
            if (prop != null)
            {
                if (prop.Value is global::Charting.ColorPair)
                {
                    var boxf = (global::Charting.ColorPair) prop.Value;
                    var dFormat = boxf.FirstColor;
                    var background = boxf.SecondColor;
                    this.ForeColor = dFormat;
                    this.BackColor = background;
                }
            }

            prop = ChartStyles.PropertyItem.Find(properties, "chart.tools.label.labelLocation");
            if (prop != null)
            {
                if (prop.Value is int)
                {
                    this.labelAlignment = (LabelAlignment) ((int) prop.Value);
                }
            }

            prop = ChartStyles.PropertyItem.Find(properties, "chart.tools.FibEllipses.dataFormat");
            if (prop != null)
            {
                if (prop.Value is int)
                {
                    this.labelDataFormat = (FibEllipseDataFormat) ((int) prop.Value);
                }
            }

            // These ARGB integers are read after the colour pair, so when both are present they
            // decide the final colours.
            prop = ChartStyles.PropertyItem.Find(properties, "billet.backgr");
            if (prop != null)
            {
                BackColor = Color.FromArgb((int) prop.Value);
            }

            prop = ChartStyles.PropertyItem.Find(properties, "property.chart.tools.fibretr.fontcolor");
            if (prop != null)
            {
                ForeColor = Color.FromArgb((int) prop.Value);
            }
        }

        #region Fields

        public double[][] AnchorPoints { get; set; }
        /// <summary>Where the level labels sit, and what they show (None: no labels).</summary>
        protected internal LabelAlignment labelAlignment;
        protected internal FibEllipseDataFormat labelDataFormat;
        /// <summary>
        /// Read-only view of the format; None (0) also disables the location item in Properties.
        /// </summary>
        public FibEllipseDataFormat DataFormat => labelDataFormat;

        public enum FibEllipseDataFormat
        {
            None = 0,
            Percent = 1,
            // The renderer's name of the level (percent) format.
            frtFibLine = Percent
        }

        #endregion

        #region Fields

        public Charting.LabelAlignment TextAlignment { get; set; }

        #endregion
    }
}
