/*
 * A one-point horizontal line anchored to price, with an optional left ray, a ray dash style,
 * label colors, a label location and a data format that decides whether a price label is shown.
 * Properties appends these entries to the base list with sort indexes within the appearance group.
 * callBack runs the base callback first, then copies each entry it finds back into the fields and
 * skips any that are absent.
 */
#region

using System.Collections;
using System.Drawing;
using ChartStyles;
using ChartTools;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

#endregion

namespace ChartTools2
{
    public partial class HorizontalLineTool : DrawingTool
    {
        /// <summary>
        /// Starts with a price label floating on the right.
        /// </summary>
        public HorizontalLineTool()
        {
            labelLocation = LabelLocation.FloatingRight;
            dataFormat = HorizontalLineDataFormat.Price;
            ToolType = DataCacheToolToolType.HorizontalLine;
            AllocatePoints(1);
        }

        public override void InitBlock()
        {
            base.InitBlock();
            // Set after base.InitBlock so the price anchor is not replaced by whatever the base
            // sets.
            anchorMode = AnchorMode.Price;
        }

        public override int MinPointsCount => 1;

        public override int MaxPointsCount => 1;

        public override ArrayList Properties
        {
            get
            {
                ArrayList res = base.Properties;
                PropertyItem leftRayProp = new PropertyItem("property.HorizontalLine.LeftRay", leftRay, 4,
                    "property.appearance") { SortIndex = 3 };
                res.Add(leftRayProp);
                res.Add(new PropertyItem("chart.drawing.font", Font, 26, "property.appearance") { SortIndex = 32 });

                // The ray style uses LineStyle only for its dash: color and width are hidden, and
                // the value is built with an empty color and width 1.
                PropertyItem rayStyle = new PropertyItem("property.Ray style", new LineStyle(Color.Empty, styleRay, 1)
                {
                    HideColor = true,
                    HideWidth = true
                }, 187, "property.appearance");
                rayStyle.SortIndex = 4;
                res.Add(rayStyle);

                PropertyItem colors = new PropertyItem("LableColors", new ColorPair(ForeColor, BackColor), 183,
                    "property.appearance");
                colors.Tooltip = Charting.Localization2.Translate("chart.tools.labelcolors");
                colors.SortIndex = 32;
                res.Add(colors);

                PropertyItem location = new PropertyItem("chart.tools.label.labelLocation", (int)labelLocation, 185,
                    "property.appearance");
                // callBack casts the chosen value straight to LabelLocation, so picking floating
                // left stores (LabelLocation)2.
                location.ArgAsObject = new object[]
                {
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedLeft"), 0),
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedRight"), 1),
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingLeft"), 2),
                    new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingRight"), 3)
                };
                // Holds 1, the Price value of the data format combo, and the item is shown only
                // while the format is not None.
                location.CompareValue = new int[] { 1 };
                location.IsVisible = dataFormat != HorizontalLineDataFormat.None;
                location.ValueType = 0;
                location.SortIndex = 31;
                res.Add(location);

                PropertyItem format = new PropertyItem("property.HorizontalLine.DataFormat", (int)dataFormat, 185,
                    "property.appearance");
                format.ArgAsObject = new object[]
                {
                    new Utils.ComboItem(Charting.Localization2.Translate("property.HorizontalLine.DataFormat.None"), 0),
                    new Utils.ComboItem(Charting.Localization2.Translate("property.HorizontalLine.DataFormat.Price"), 1)
                };
                format.ValueType = 0;
                // Lists the label location entry as dependent on this one, which fits its
                // visibility being tied to the data format.
                format.DependentNames.Add("chart.tools.label.labelLocation");
                format.SortIndex = 5;
                res.Add(format);

                return res;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            PropertyItem prop = PropertyItem.Find(properties, "property.HorizontalLine.LeftRay");
            if (prop != null)
            {
                leftRay = (bool)prop.Value;
            }

            prop = PropertyItem.Find(properties, "chart.drawing.font");
            if (prop != null)
            {
                Font = (Font)prop.Value;
            }

            prop = PropertyItem.Find(properties, "property.Ray style");
            if (prop != null)
            {
                // The ray style may come back either as a LineStyle, whose dash style is taken, or
                // as a plain int dash value; any other type leaves StyleRay unchanged.
                if (prop.Value is LineStyle)
                {
                    StyleRay = ((LineStyle)prop.Value).dashStyle;
                }

                if (prop.Value is int)
                {
                    StyleRay = (int)prop.Value;
                }
            }

            prop = PropertyItem.Find(properties, "LableColors");
            // The first color of the pair is the label's text color and the second is its
            // background.
            if (prop != null && prop.Value is ColorPair)
            {
                Color font = ((ColorPair)prop.Value).FirstColor;
                Color back = ((ColorPair)prop.Value).SecondColor;
                ForeColor = font;
                BackColor = back;
            }

            prop = PropertyItem.Find(properties, "chart.tools.label.labelLocation");
            if (prop != null && prop.Value is int)
            {
                labelLocation = (LabelLocation)(int)prop.Value;
            }

            prop = PropertyItem.Find(properties, "property.HorizontalLine.DataFormat");
            if (prop != null && prop.Value is int)
            {
                dataFormat = (HorizontalLineDataFormat)(int)prop.Value;
            }

            // These two ARGB int entries are read after LableColors, so when present they override
            // the colors that pair just set.
            prop = PropertyItem.Find(properties, "billet.backgr");
            if (prop != null)
            {
                BackColor = Color.FromArgb((int)prop.Value);
            }

            prop = PropertyItem.Find(properties, "chart.drawing.fontColor");
            if (prop != null)
            {
                ForeColor = Color.FromArgb((int)prop.Value);
            }
        }

        #region Fields

        protected internal bool extendRightSide;
        /// <summary>
        /// Whether the line also extends to the left; set from the LeftRay editor entry.
        /// </summary>
        protected internal bool leftRay;
        public bool ShowPriceLabel { get; set; }

        #endregion

        #region Fields

        protected internal LabelLocation labelLocation;
        protected internal LabelLocation rulesTextAlignment;

        #endregion

        /// <summary>What the drawing's labels show (None: no labels).</summary>
        protected internal HorizontalLineDataFormat dataFormat;
    }
}
