/*
 * Models a regression channel drawn between two anchor points and keeps its settings in step with
 * a property sheet. InitBlock sets defaults for the two deviation multipliers, the two border
 * pens, the band colours and their translucent brushes. Properties exposes these as localized rows
 * appended to the base list, and callBack reads the same rows back by name after the base has
 * applied its own. The area colour setters own the two fill brushes, disposing and rebuilding one
 * whenever its colour changes, and the renderer reads the result through the aliases at the end of
 * the class.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.cache.Tools;
using ChartTools;
using LineStyle = ChartStyles.LineStyle;
using Utils = com.TalnoNor.Trading.util.Utils;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using IChartTool = Charting.IChartTool;

namespace ChartTools2
{
    public partial class RegressionChannelTool : DrawingTool, IChartTool
    {
        /// <summary>
        /// InitBlock runs here so the pens exist before Properties or callBack dereference them.
        /// </summary>
        public RegressionChannelTool()
        {
            chartToolType = DataCacheToolToolType.RegressionChanel;
            AllocatePoints(2);
            InitBlock();
        }

        public override void InitBlock()
        {
            base.InitBlock();
            // Alpha must be set before the two area colours below, because each colour setter
            // bakes the current Alpha into its brush; 50 out of 255 makes the bands roughly one
            // fifth opaque.
            Alpha = 50;
            AllowTextLabel = true;
            _penFirstPositiveUpDeviation = new Pen(Color.Red);
            _penFirstPositiveDownDeviation = new Pen(Color.Red);
            // This first assignment always builds a brush, since the field still holds the default
            // Color, which differs from Blue.
            TopAreaColor = Color.Blue;
            BottomAreaColor = Color.Red;
            // _lineWidth and _lineType hold the upper and lower deviation multipliers (read as
            // dif1 and dif2), so a new channel starts at +1 and -1.
            _lineWidth = 1;
            _lineType = -1;
            _drawpreliminaryData = true;
            _penFirstPositiveUpDeviation.Width = 2;
            _penFirstPositiveDownDeviation.Width = 2;
        }
        /// <summary>
        /// Maps the chosen price type to a fixed numeric code; for example, Close gives 2 and
        /// Typical gives 9, and any value outside the seven listed cases yields -1.
        /// </summary>
        public int PriceTypeCode
        {
            get
            {
                switch (_priceType)
                {
                    case PriceType.Open:
                        return 1;
                    case PriceType.Close:
                        return 2;
                    case PriceType.High:
                        return 3;
                    case PriceType.Low:
                        return 4;
                    case PriceType.Medium:
                        return 8;
                    case PriceType.Typical:
                        return 9;
                    case PriceType.Weihgted:
                        return 10;
                    default:
                        return -1;
                }
            }
        }
        public Color TopAreaColor
        {
            set
            {
                // Assigning the current colour again returns early, so the existing brush is
                // neither disposed nor rebuilt.
                if (_TopColor == value) return;

                _TopColor = value;
                // The old brush is disposed before it is replaced, so repeated colour changes do
                // not keep GDI+ brush handles alive.
                if (_FillBrush != null) _FillBrush.Dispose();
                _FillBrush = new SolidBrush(Color.FromArgb(Alpha, _TopColor));
            }
            get
            {
                return _TopColor;
            }
        }
        public Color BottomAreaColor
        {
            set
            {
                if (_BottomColor == value) return;

                _BottomColor = value;
                if (_FillBrush2 != null) _FillBrush2.Dispose();
                _FillBrush2 = new SolidBrush(Color.FromArgb(Alpha, _BottomColor));
            }
            get
            {
                return _BottomColor;
            }
        }
        /// <summary>
        /// TopColor and BottomColor are plain aliases, so setting either one goes through the area
        /// setter and rebuilds the matching brush.
        /// </summary>
        public Color TopColor
        {
            set
            {
                TopAreaColor = value;
            }
            get
            {
                return TopAreaColor;
            }
        }
        public Color BottomColor
        {
            set
            {
                BottomAreaColor = value;
            }
            get
            {
                return BottomAreaColor;
            }
        }

        public override int MinPointsCount
        {
            get
            {
                return 2;
            }
        }

        public override ArrayList Properties
        {
            get
            {
                PropertyItem property = null;
                ArrayList properties = base.Properties;

                // The base line row is relabelled and re-sorted in place rather than replaced; its
                // name stays "Line".
                property = PropertyItem.Find(properties, "Line");
                if (property != null)
                {
                    property.Description = Charting.Localization2.Translate("property.chart.regression.RegressionLine");
                    property.SortIndex = 5;
                }
                // The minimum of 1 here and the maximum of -1 on the lower row keep the upper
                // multiplier at 1 or more and the lower at -1 or less, so the two never share a
                // sign.
                property = new PropertyItem("UpperDeviation", this._lineWidth, 0, "property.appearance");
                property.MinValue = 1;
                property.SortIndex = 2;
                property.Description = Charting.Localization2.Translate("property.chart.regression.UpperDeviation");
                properties.Add(property);
                property = new PropertyItem("LowerDeviation", this._lineType, 0, "property.appearance");
                property.MaxValue = -1;
                property.SortIndex = 3;
                property.Description = Charting.Localization2.Translate("property.chart.regression.LowerDeviation");
                properties.Add(property);

                // Each combo entry carries the enum's integer value, which callBack casts straight
                // back to PriceType, so the order of the entries does not change the stored value.
                property = new PropertyItem("PriceType", (int)_priceType, 185, "property.appearance"
                    , new ComboItem(Charting.Localization2.Translate("property.Open"), (int)PriceType.Open)
                    , new ComboItem(Charting.Localization2.Translate("property.Close"), (int)PriceType.Close)
                    , new ComboItem(Charting.Localization2.Translate("property.High"), (int)PriceType.High)
                    , new ComboItem(Charting.Localization2.Translate("property.Low"), (int)PriceType.Low)
                    , new ComboItem(Charting.Localization2.Translate("property.Typical"), (int)PriceType.Typical)
                    , new ComboItem(Charting.Localization2.Translate("property.Medium"), (int)PriceType.Medium)
                    , new ComboItem(Charting.Localization2.Translate("property.Weighted"), (int)PriceType.Weihgted)
                    );

                property.SortIndex = 4;
                property.OptionalIndex = 0;
                property.Description = Charting.Localization2.Translate("property.chart.regression.PriceType");
                properties.Add(property);
                // UpLine is filled from the "down" pen and DownLine from the "up" pen; callBack
                // writes each row back to the same pen it was read from, and penDifference_top is
                // the pen behind UpLine.
                property = new PropertyItem("UpLine", new LineStyle(_penFirstPositiveDownDeviation.Color, (int)_penFirstPositiveDownDeviation.DashStyle
                    , (int)_penFirstPositiveDownDeviation.Width), 187, "property.appearance");
                property.SortIndex = 5;
                property.Description = Charting.Localization2.Translate("property.chart.regression.UpLine");
                properties.Add(property);
                property = new PropertyItem("DownLine", new LineStyle(_penFirstPositiveUpDeviation.Color, (int)_penFirstPositiveUpDeviation.DashStyle
                    , (int)_penFirstPositiveUpDeviation.Width), 187, "property.appearance");
                property.SortIndex = 7;
                property.Description = Charting.Localization2.Translate("property.chart.regression.DownLine");
                properties.Add(property);
                // The row carries the stored colour, not the brush's translucent one; Alpha is
                // applied again when callBack passes the colour through the area setter.
                property = new PropertyItem("AreaTop", _TopColor.ToArgb(), 2, "property.appearance");
                property.Description = Charting.Localization2.Translate("property.chart.regression.Area.Top");
                property.SortIndex = 8;
                properties.Add(property);
                property = new PropertyItem("AreaBottom", _BottomColor.ToArgb(), 2, "property.appearance");
                property.Description = Charting.Localization2.Translate("property.chart.regression.Area.Bottom");
                property.SortIndex = 9;
                properties.Add(property);
                return properties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            PropertyItem property;

            base.callBack(properties);

            // The cast expects a boxed int, which is the form Properties created the row with.
            property = PropertyItem.Find(properties, "UpperDeviation");
            if (property != null)
            {
                _lineWidth = (int)property.Value;
            }
            property = PropertyItem.Find(properties, "LowerDeviation");
            if (property != null)
            {
                _lineType = (int)property.Value;
            }
            property = PropertyItem.Find(properties, "PriceType");
            // A row whose value is not an int leaves the current price type unchanged.
            if (property != null && property.Value is int)
                _priceType = (PriceType)property.Value;

            property = PropertyItem.Find(properties, "UpLine");
            if (property != null)
            {
                // A row holding anything other than a LineStyle is ignored, and the pen keeps its
                // current settings.
                LineStyle style = property.Value as LineStyle;
                if (style != null)
                {
                    _penFirstPositiveDownDeviation.Color = style.lineColor;
                    _penFirstPositiveDownDeviation.Width = style.size;
                    Utils.ApplyLineStyle(_penFirstPositiveDownDeviation, style.dashStyle);
                }
            }
            property = PropertyItem.Find(properties, "DownLine");
            if (property != null)
            {
                LineStyle style = property.Value as LineStyle;
                if (style != null)
                {
                    _penFirstPositiveUpDeviation.Color = style.lineColor;
                    _penFirstPositiveUpDeviation.Width = style.size;
                    Utils.ApplyLineStyle(_penFirstPositiveUpDeviation, style.dashStyle);
                }
            }
            property = PropertyItem.Find(properties, "AreaTop");
            if (property != null)
            {
                // Going through the area setters rather than the fields rebuilds the fill brushes
                // with the current Alpha.
                TopAreaColor = System.Drawing.Color.FromArgb((int)property.Value);
            }
            property = PropertyItem.Find(properties, "AreaBottom");
            if (property != null)
            {
                BottomAreaColor = System.Drawing.Color.FromArgb((int)property.Value);
            }
            // The flag is raised after every apply, whichever rows were present, just as InitBlock
            // raises it.
            _drawpreliminaryData = true;
        }

        #region Fields

        protected internal Color _BottomColor;
        protected internal bool _drawpreliminaryData;
        /// <summary>
        /// _FillBrush paints with TopAreaColor and _FillBrush2 with BottomAreaColor; each is
        /// created and disposed only by its colour setter.
        /// </summary>
        protected internal SolidBrush _FillBrush;
        protected internal SolidBrush _FillBrush2;
        protected internal int _lineType;
        protected internal int _lineWidth;
        protected internal Pen _penFirstPositiveDownDeviation;
        protected internal Pen _penFirstPositiveUpDeviation;
        protected internal PriceType _priceType;
        protected internal Color _TopColor;
        public bool AllowTextLabel { get; set; }
        public int Alpha { get; set; }
        protected internal bool drawLine;

        // The renderer's names: the two anchor points (their prices become the fitted line's),
        // the fit over the bars between them, the deviation multipliers of the upper and lower
        // borders, and the pens and brushes of the borders and bands ("UpLine" styles the upper
        // border).
        protected internal double[][] dataValues => points;
        protected internal Charting.LinearRegression slope;
        protected internal double dif1 => _lineWidth;
        protected internal double dif2 => _lineType;
        protected internal Pen penDifference_top => _penFirstPositiveDownDeviation;
        protected internal Pen penDifference_bottom => _penFirstPositiveUpDeviation;
        protected internal SolidBrush channelFillBrush => _FillBrush;
        protected internal SolidBrush channelFillBrushB => _FillBrush2;

        #endregion
    }
}
