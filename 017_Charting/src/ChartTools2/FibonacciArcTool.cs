/*
 * A two-point Fibonacci arc tool that reserves 400 further points and adds full-arc, font, colour,
 * label-location and label-format settings to the inherited ones. Properties turns the fields into
 * editor items. callBack runs after the base class has applied its own items and copies back
 * whichever of these items are present. The constructor sets the label defaults, and InitBlock
 * sets three levels and turns full arcs off.
 */
using ChartTools;
using LabelAlignment = Charting.LabelAlignment;
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ChartTools2
{
    public partial class FibonacciArcTool : FibonacciToolBase
    {
        public FibonacciArcTool() : base()
        {
            this.labelAlignment = LabelAlignment.FixedBottom;
            this.labelDataFormat = FibArcDataFormat.Percent;

            this.toolType = com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.FibonacciArc;
            // Two placed points plus the 400 counted by AdditionalPointsCount.
            this.AllocatePoints(402);
        }

        public override void InitBlock()
        {
            base.InitBlock();
            SetLevels(new double[] { 38.2, 50, 61.8 });

            showFullArc = false;
        }

        public override int MaxPointsCount
        {
            get { return 2; }
        }

        public override int MinPointsCount
        {
            get { return 2; }
        }

        public override int AdditionalPointsCount
        {
            get { return 400; }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;

                // This item lists labelLocation as a dependent because that item's IsReadOnly is
                // computed from showFullArc.
                var propShowFullArc = new ChartStyles.PropertyItem(Charting.Localization2.Translate("Show Full Arc"), showFullArc, 4, "property.appearance")
                {
                    SortIndex = 1
                };
                propShowFullArc.DependentNames.Add("chart.tools.label.labelLocation");
                propShowFullArc.EditorKind = ChartStyles.PropertyEditorKind.Toggle;
                propShowFullArc.Caption = Charting.Localization2.Translate("property.ShowFullArc");
                properties.Add(propShowFullArc);
                var propEnableNegative = new ChartStyles.PropertyItem(Charting.Localization2.Translate("EnableNegativeFibonacciValue"), false, 4, "property.Fibonacci");
                properties.Add(propEnableNegative);
                properties.Add(new ChartStyles.PropertyItem("property.chart.tools.fibretr.font", this.font, 26, "property.appearance")
                {
                    SortIndex = 32
                });
                // Both label colours travel as one pair, first ForeColor then BackColor, in the
                // order callBack unpacks them.
                var cp = new ChartStyles.PropertyItem("LableColors", new global::Charting.ColorPair(this.ForeColor, this.BackColor), 183, "property.appearance");
                cp.Caption = Charting.Localization2.Translate("chart.tools.labelcolors");                cp.SortIndex = 33; properties.Add(cp);
                // Stored as the integer value of the enum, which callBack casts back only after
                // checking that it is an int.
                var labelLocation = new ChartStyles.PropertyItem("chart.tools.label.labelLocation", (int) this.labelAlignment, 185, "property.appearance");
                labelLocation.ArgAsObject = new Utils.ComboItem[]
                {
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedTop"), (int) LabelAlignment.FixedTop),
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedBottom"), (int) LabelAlignment.FixedBottom),
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingTop"), (int) LabelAlignment.FloatingTop),
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingBottom"), (int) LabelAlignment.FloatingBottom),
                };
                labelLocation.DefaultIndex = 0;
                labelLocation.DisabledItems = new int[] { Convert.ToInt32(!showFullArc) };
                labelLocation.DisabledItems = new int[] { 1 };
                // Location is read-only while full arcs are shown and disabled when the data
                // format is None (0); with Percent (1) and no full arc it can be edited.
                labelLocation.IsReadOnly = this.showFullArc;
                labelLocation.Enabled = (uint)this.labelDataFormat > 0;
                labelLocation.SortIndex = 31;
                properties.Add(labelLocation);
                // Only None and Percent are offered; labelLocation depends on this item because
                // its Enabled flag follows the value.
                var dataFormat = new ChartStyles.PropertyItem("chart.tools.FibArc.dataFormat", (int) this.labelDataFormat, 185, "property.appearance");
                dataFormat.ArgAsObject = new Utils.ComboItem[]
                {
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.FibArc.dataFormat.None"), (int) FibArcDataFormat.None),
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.FibArc.dataFormat.percent"), (int) FibArcDataFormat.Percent)
                };
                dataFormat.DefaultIndex = 0;
                dataFormat.DependentNames.Add("chart.tools.label.labelLocation");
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

            // The full-arc flag, the font and the two ARGB colours are cast directly and throw on
            // a value of another type, while the colour pair, location and format are type-checked
            // and otherwise skipped.
            var prop = ChartStyles.PropertyItem.Find(properties, "Show Full Arc");
            if (prop != null)
            {
                this.showFullArc = (bool) prop.Value;
            }

            prop = ChartStyles.PropertyItem.Find(properties, "property.chart.tools.fibretr.font");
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

            prop = ChartStyles.PropertyItem.Find(properties, "chart.tools.FibArc.dataFormat");
            if (prop != null)
            {
                if (prop.Value is int)
                {
                    this.labelDataFormat = (FibArcDataFormat) ((int) prop.Value);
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

        public bool DrawEllipse { get; set; }
        /// <summary>
        /// Makes the location item read-only when true; InitBlock sets it to false.
        /// </summary>
        protected internal bool showFullArc;
        /// <summary>Where the level labels sit, and what they show (None: no labels).</summary>
        protected internal LabelAlignment labelAlignment;
        /// <summary>
        /// Drives the Enabled flag of the location item; Percent is the constructor default.
        /// </summary>
        protected internal FibArcDataFormat labelDataFormat;

        // The renderer's names of the same members.
        protected internal bool gmh => showFullArc;
        protected internal global::Charting.FibonacciLevel[] gjy => Levels;
        protected internal LabelAlignment gmi => labelAlignment;
        protected internal FibArcDataFormat gmj => labelDataFormat;

        #endregion
    }
}
