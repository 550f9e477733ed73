/*
 * Maps the polyline's points beyond the tool's base points to screen positions and detects hits on
 * the segments between them. Each stored point is turned from time to x through the window's
 * converter. Its price can first pass through the series' log or relative scale, chosen by the
 * series scale type, before it becomes y. UpdateScreenPoints rebuilds the list on each call, and
 * IsSelectCheck reads it.
 */
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Drawing2D;

using System.Xml.Serialization;

using TooltipTypes;
using System.Windows.Forms;
using ScaleMode = Charting.DataMode;

namespace Charting
{
    public partial class PolylineTool : ChartDrawing
    {
        public PolylineTool(ChartTools.DrawingTool tool)
            : base(tool)
        {
        }

        public override void UpdateScreenPoints(ChartWindow ww, ChartSeries2 cashItemSeries = null)
        {
            // The flag is cleared before the recalculation, so additional points are rebuilt once
            // per change.
            if (Tool.NeedsRecalculation)
            {
                Tool.NeedsRecalculation = false;

                this.UpdateAdditionalPoints(ww, -1, cashItemSeries);
            }

            // Base screen points are refreshed on every call, whether or not a recalculation ran.
            this.UpdateScreenPointsALL(ww, cashItemSeries, false);

            // Without a series or its settings, prices are mapped with no scale transform.
            ScaleMode phantomFrontend = cashItemSeries?.Settings != null ? cashItemSeries.Settings.ScaleType : ScaleMode.WITHOUT_TRANSFORMATION;

            List<PointF> currentPoints = new List<PointF>();

            // Starts at BasePointsCount, so only the additional points go into screenPolyline.
            for (int i = Tool.BasePointsCount; i < ScreenPoints.Length; i++)
            {
                // Points[i][0] holds time and Points[i][1] holds price.
                float x = (float)ww.PointsConverter.TimeToPixel((decimal)Tool.Points[i][0], null);
                float y = 0;
                
                switch(phantomFrontend)
                {
                    case ScaleMode.WITHOUT_TRANSFORMATION:
                        y = (float)ww.PointsConverter.PriceToValue(Tool.Points[i][1]);
                        break;

                    case ScaleMode.FRONTEND_WITH_SUPPRESSION_CALCULATION:
                        if(cashItemSeries?.Settings != null)
                            y = (float)ww.PointsConverter.PriceToValue(cashItemSeries.Settings.LogScale.ToScale(Tool.Points[i][1]));
                        break;

                    case ScaleMode.PARSER_WITH_SUPPRESSION_CALCULATION:
                        if (cashItemSeries?.Settings != null)
                            y = (float)ww.PointsConverter.PriceToValue(cashItemSeries.Settings.RelativeScale.ToScale(Tool.Points[i][1]));
                        break;
                }
                
                currentPoints.Add(new PointF(x, y));
            }

            // A new list replaces the old one, so readers always see a complete set.
            this.screenPolyline = currentPoints;

        }

        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            try
            {
                if (this.screenPolyline != null)
                {
                    // Only consecutive pairs are tested and there is no closing segment; with
                    // fewer than two points no segment is tested.
                    for (int i = 1; i < this.screenPolyline.Count; i++)
                    {
                        if (GeometryHelper.DistanceToSegment(this.screenPolyline[i - 1], screenPolyline[i], x, y) <= Tool.HandleRadius)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            { }

            // When no segment is within HandleRadius, the base check decides.
            return base.IsSelectCheck(x, y, screenRect);
        }

        #region Fields

        protected internal List<PointF> screenPolyline;
        /// <summary>
        /// Both properties return the same list as screenPolyline.
        /// </summary>
        protected List<PointF> curvePoints => screenPolyline;
        protected List<PointF> CurvePoints => screenPolyline;

        #endregion
    }
}
