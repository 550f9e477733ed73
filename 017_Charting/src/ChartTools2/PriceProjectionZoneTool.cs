/*
 * A two-point price projection zone tool that stores the zone settings (height, response time,
 * price action, control points, swing window, price type, fill and label colors) and passes them
 * to the property editor and back. InitBlock sets the defaults and marks the tool not ready. Each
 * callBack copies the edited values into the fields and then marks it ready, which also turns off
 * auto resize. The computed results, such as Zones and the NoZones, IsCalculated and
 * HasIncorrectData flags, are plain properties this class only stores.
 */
#region

using System;
using System.Collections;
using System.Drawing;
using ChartStyles;
using ChartTools;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;
using AdvancedStyle = com.TalnoNor.Trading.controls.AdvancedStyle;

#endregion

namespace ChartTools2
{
    public partial class PriceProjectionZoneTool : GrabbableTool
    {
        #region constructors

        public PriceProjectionZoneTool()
        {
            ToolType = DataCacheToolToolType.PPZ;
            AllocatePoints(2);
            // InitBlock runs here, after the two points are allocated, to set the defaults and the
            // fill brush.
            InitBlock();
        }

        #endregion

        #region public properties

        public override int MinPointsCount => 2;

        public override int MaxPointsCount => 2;


        public bool IsReady
        {
            get => this.isReady;
            // Setting true also clears autoResize; setting false leaves autoResize as it is.
            set
            {
                this.isReady = value;
                if (this.isReady)
                {
                    this.autoResize = false;
                }
            }
        }

        public bool IsFixedHeight => this.fixedHeight;


        public Color FillColor
        {
            get => this._fillColor;
            // The brush uses COUNT as its alpha over the chosen color, so opaque red with COUNT 50
            // becomes a brush of ARGB 50, 255, 0, 0. An equal color returns early and keeps the
            // old brush, even if COUNT has changed since.
            set
            {
                if (this._fillColor == value)
                {
                    return;
                }

                this._fillColor = value;
                if (this._backgroundBrush != null)
                {
                    this._backgroundBrush.Dispose();
                }

                this._backgroundBrush = new SolidBrush(Color.FromArgb(COUNT, this._fillColor));
            }
        }


        public Brush FillBrush3 => this._backgroundBrush;

        #endregion

        #region public methods

        public override ArrayList Properties
        {
            get
            {
                PropertyItem prop = null;
                ArrayList res = base.Properties;

                // Height, response time and price action may not go below 1 in the editor.
                prop = new PropertyItem("PPZHeight", pHeightZone, 0, "property.appearance");
                prop.SortIndex = 3;
                prop.MinValue = 1d;
                prop.Tooltip = Charting.Localization2.Translate("property.chart.ppz.PPZHeight");
                res.Add(prop);

                prop = new PropertyItem("PriceResponseTime", pResponseTime, 0, "property.appearance");
                prop.SortIndex = 6;
                prop.MinValue = 1d;
                prop.Tooltip = Charting.Localization2.Translate("property.chart.ppz.PriceResponseTime");
                res.Add(prop);

                prop = new PropertyItem("PriceActionValue", pActionValue, 0, "property.appearance");
                prop.SortIndex = 7;
                prop.MinValue = 1d;
                prop.Tooltip = Charting.Localization2.Translate("property.chart.ppz.PriceActionValue");
                res.Add(prop);

                // At least two control points are allowed here, and the swing window below starts
                // at 3.
                prop = new PropertyItem("ControlPoints", pControlPoints, 0, "property.appearance");
                prop.SortIndex = 4;
                prop.MinValue = 2d;
                prop.Tooltip = Charting.Localization2.Translate("property.chart.ppz.ControlPoints");
                res.Add(prop);

                prop = new PropertyItem("FractalDimension", pFractalDimension, 0, "property.appearance");
                prop.SortIndex = 5;
                prop.MinValue = 3d;
                prop.ArgAsObject = new object[]
                {
                    // Even and odd numbers alike: the drawing lowers an even window by one.
                    AdvancedStyle.EvenOddMode.None
                };
                prop.Tooltip = Charting.Localization2.Translate("property.chart.ppz.FractalDimension");
                res.Add(prop);

                // Close maps to ZonePriceType.close and HighLow to ZonePriceType.profile; callBack
                // converts the chosen value back to the enum.
                prop = new PropertyItem("PriceType", (int)pType, 185, "property.appearance");
                prop.ArgAsObject = new object[]
                {
                    new Utils.ComboItem(
                        Charting.Localization2.Translate(
                                 "property.PPZPriceType.Close"),
                             (int) ZonePriceType.close),
                    new Utils.ComboItem(
                        Charting.Localization2.Translate(
                                 "property.PPZPriceType.HighLow"),
                             (int) ZonePriceType.profile)
                };
                prop.SortIndex = 8;
                prop.Tooltip = Charting.Localization2.Translate("property.chart.ppz.PriceType");
                res.Add(prop);
                
                // The editor gets the full fill color, not the brush color with COUNT as alpha, so
                // a round trip through callBack rebuilds the brush with the same alpha.
                prop = new PropertyItem("FillColor", FillColor.ToArgb(), 2, "property.appearance");
                prop.SortIndex = 10;
                prop.Tooltip = Charting.Localization2.Translate("property.chart.ppz.PPZArea");
                res.Add(prop);

                prop = new PropertyItem("ShowControlPoints", this.showControlPointsWidgets, 4, "property.appearance");
                prop.Tooltip = Charting.Localization2.Translate("property.chart.ppz.ControlPounts");
                prop.SortIndex = 2;
                res.Add(prop);

                // The base Line entry is hidden rather than removed, so it stays in the list
                // passed back to callBack.
                prop = PropertyItem.Find(res, "Line");
                if (prop != null)
                {
                    prop.Group = "property.hidden";
                }

                // One Y row per allocated point is hidden: with two points, Y0 and Y1 get both
                // CompareValue and IsVisible set to false.
                if (_propArr != null)
                {
                    for (var i = 0; i < _propArr.Length; i++)
                    {
                        prop = PropertyItem.Find(res, $"Y{i}");
                        if (prop != null)
                        {
                            prop.CompareValue = prop.IsVisible = false;
                        }
                    }
                }

                // The pair carries ForeColor first and BackColor second, and callBack reads them
                // back in that order.
                ColorPair colors = new ColorPair(ForeColor, BackColor);
                prop = new PropertyItem("LableColors", colors, 183, "property.appearance");
                prop.Tooltip = Charting.Localization2.Translate("chart.tools.labelcolors");
                prop.SortIndex = 9;
                res.Add(prop);
                return res;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            PropertyItem prop = PropertyItem.Find(properties, "PPZHeight");
            if (prop != null)
            {
                pHeightZone = (int) prop.Value;
            }

            prop = PropertyItem.Find(properties, "PriceResponseTime");
            if (prop != null)
            {
                pResponseTime = (int) prop.Value;
            }

            prop = PropertyItem.Find(properties, "PriceActionValue");
            if (prop != null)
            {
                pActionValue = (int) prop.Value;
            }

            prop = PropertyItem.Find(properties, "ControlPoints");
            if (prop != null)
            {
                pControlPoints = (int) prop.Value;
            }

            prop = PropertyItem.Find(properties, "FractalDimension");
            if (prop != null)
            {
                pFractalDimension = (int) prop.Value;
            }

            prop = PropertyItem.Find(properties, "PriceType");
            if (prop != null)
            {
                // Convert.ToInt32 accepts any boxed numeric value or numeric string, while the
                // other entries must come back as boxed ints for their casts to succeed.
                pType = (ZonePriceType) Convert.ToInt32(prop.Value);
            }

            prop = PropertyItem.Find(properties, "FillColor");
            if (prop != null)
            {
                // Goes through the FillColor setter, so the brush is rebuilt with the current
                // COUNT alpha.
                FillColor = Color.FromArgb((int) prop.Value);
            }

            prop = PropertyItem.Find(properties, "ShowControlPoints");
            if (prop != null)
            {
                this.showControlPointsWidgets = (bool) prop.Value;
            }

            prop = PropertyItem.Find(properties, "LableColors");
            if (prop != null)
            {
                if (prop.Value is ColorPair)
                {
                    Color back = ((ColorPair) prop.Value).SecondColor;
                    Color font = ((ColorPair) prop.Value).FirstColor;

                    ForeColor = font;
                    BackColor = back;
                }
            }

            // Read after LableColors, so when present it overrides the background that pair just
            // set.
            prop = PropertyItem.Find(properties, "billet.backgr");
            if (prop != null)
            {
                this.BackColor = Color.FromArgb((int) prop.Value);
            }

            // Marking the tool ready after every callback also switches off autoResize.
            IsReady = true;
		}
		#endregion

        #region initialization

        /// <summary>
        /// Defaults are swing window 3, zone height 50, response time 10, price action 50, three
        /// control points, close prices, time anchoring and hidden control point widgets.
        /// </summary>
        public override void InitBlock()
        {
            base.InitBlock();
            // COUNT must be set before FillColor because the setter bakes COUNT into the brush.
            // With the default of 0, the fill would be fully transparent and would stay so until
            // the color changes.
            COUNT = 50;
            // The fill starts as the tool's base color, taken after base.InitBlock has run.
            FillColor = base.Color;
            _changeEnterResize = true;
            fixedHeight = false;
            IsReady = false;
            pFractalDimension = 3;
            pHeightZone = 50;
            pResponseTime = 10;
            pActionValue = 50;
            pControlPoints = 3;
            showControlPointsWidgets = false;
            pType = ZonePriceType.close;
            anchorMode = AnchorMode.Time;
        }

        #endregion

        #region Fields

        protected internal bool _changeEnterResize;
        protected internal Color _fillColor;
        protected internal bool autoResize;
        /// <summary>
        /// The alpha given to the fill brush, 50 after InitBlock.
        /// </summary>
        public int COUNT { get; set; }
        protected internal bool fixedHeight;
        public bool HasIncorrectData { get; set; }
        public bool IsCalculated { get; set; }
        protected internal bool isReady;
        /// <summary>The fewest swing points a zone needs (the ControlPoints setting).</summary>
        public int MinPoints { get { return pControlPoints; } set { pControlPoints = value; } }
        public bool NoZones { get; set; }
        protected internal int pActionValue;
        protected internal int pControlPoints;
        protected internal int pFractalDimension;
        protected internal int pHeightZone;
        protected internal int pResponseTime;
        protected internal ZonePriceType pType;
        /// <summary>The zone's height and the price move that counts as price action, in points.</summary>
        public int ZoneHeight => pHeightZone;
        public int PriceAction => pActionValue;
        /// <summary>Bars a swing point must lead on each side of it (the FractalDimension setting).</summary>
        public int SwingWindow => pFractalDimension;
        public ZonePriceType PriceType => pType;
        /// <summary>The alpha of the zone's fill.</summary>
        protected int Alpha => COUNT;
        /// <summary>The points whose price rows the editor hides.</summary>
        protected double[][] _propArr => points;
        /// <summary>
        /// The response time setting widened to double.
        /// </summary>
        public double ResponseTime => pResponseTime;
        protected internal bool showControlPointsWidgets;
        public bool ShowPoints => showControlPointsWidgets;
        public System.Collections.Generic.List<ZonePointGroup> Zones { get; set; }

        #endregion

        #region Fields the code above uses

        protected internal SolidBrush _backgroundBrush;

        #endregion
    }
}
