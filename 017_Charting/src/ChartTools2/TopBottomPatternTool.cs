/*
 * Extends the price projection zone tool into a two-point top/bottom pattern with a second
 * coloured area. The base FillColor is labelled as the top area and the new FillTopColor as the
 * bottom area, and TopColor and BottomColor follow that same mapping. FillTopColor owns a
 * translucent brush, rebuilt on each change and exposed as FillBrush4. Properties and callBack add
 * one colour row for it on top of the base rows.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using ChartTools;
using IChartTool = Charting.IChartTool;

namespace ChartTools2
{
    public partial class TopBottomPatternTool : PriceProjectionZoneTool, IChartTool
    {
        public TopBottomPatternTool()
        {
            chartToolType = DataCacheToolToolType.TopBottomPattern;
            AllocatePoints(2);
        }

        public override void InitBlock()
        {
            base.InitBlock();
            // The setter builds its brush from whatever Alpha holds at this point, after the base
            // InitBlock has run.
            FillTopColor = Color.Red;
            _drawpreliminaryData = true;
        }
        public override int MinPointsCount
        {
            get
            {
                return 2;
            }
        }
        public override int MaxPointsCount
        {
            get
            {
                return 2;
            }
        }
        public Color FillTopColor
        {
            get
            {
                return _FillcolorTop;
            }
            set
            {
                // Reassigning the same colour keeps the existing brush; a new colour disposes the
                // old brush before creating the next one.
                if (_FillcolorTop == value) return;
                _FillcolorTop = value;
                if (_fillBrushTop != null) _fillBrushTop.Dispose();
                _fillBrushTop = new SolidBrush(Color.FromArgb(Alpha, _FillcolorTop));
            }
        }
        public Brush FillBrush4
        {
            get
            {
                return _fillBrushTop;
            }
        }
        /// <summary>
        /// TopColor maps to the base FillColor and BottomColor to FillTopColor, matching the area
        /// labels given in Properties.
        /// </summary>
        public Color TopColor
        {
            set
            {
                FillColor = value;
            }
            get
            {
                return FillColor;
            }
        }
        public Color BottomColor
        {
            set
            {
                FillTopColor = value;
            }
            get
            {
                return FillTopColor;
            }
        }
        public override ArrayList Properties
        {
            get
            {
                PropertyItem property = null;
                ArrayList properties = base.Properties;
                property = PropertyItem.Find(properties, "FillColor");
                if (property != null)
                {
                    property.Description = Charting.Localization2.Translate("property.chart.ppz.TopArea");
                }
                property = PropertyItem.Find(properties, "PriceResponseTime");
                if (property != null)
                {
                    // Moving the response-time row into the hidden group keeps it in the list but
                    // out of view.
                    property.Group = "property.hidden";
                }
                // The colour is stored as a packed ARGB int; callBack rebuilds it through the
                // FillTopColor setter, which also renews the brush.
                property = new PropertyItem("FillTopColor", FillTopColor.ToArgb(), 2, "property.appearance");
                property.Description = Charting.Localization2.Translate("property.chart.ppz.BottomArea");
                properties.Add(property);
                return properties;
            }

        }

        public override void callBack(ArrayList properties)
        {
            PropertyItem property;


            base.callBack(properties);

            property = PropertyItem.Find(properties, "FillTopColor");
            if (property != null)
            {
                FillTopColor = System.Drawing.Color.FromArgb((int)property.Value);
            }

        }

        #region Fields

        protected internal bool _drawpreliminaryData;
        protected internal Color _FillcolorTop;

        #endregion

        #region Fields the code above uses

        protected internal SolidBrush _fillBrushTop;

        #endregion
    }
}
