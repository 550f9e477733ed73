/*
 * Draws a circle from two screen points: the centre (point 0) and a point on the rim (point 1).
 * UpdateAdditionalPoints samples the circle at AdditionalPointsCount angles, turns each sample
 * back into bar and price coordinates, and writes them into GeneratrixPoints after the first two.
 * drawDot paints the closed curve through curvePoints, plus a plain ellipse while a handle is
 * active and the left button is up. Draw and UpdateAdditionalPoints log and swallow any exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using com.TalnoNor.Trading.util;
using ChartTools;
using ChartTools2;
using Charting;

namespace App.Drawing
{
    public class CircleDrawing : PolylineTool
    {        
        /// <summary>
        /// A curve whose first point reaches this magnitude in either coordinate, positive or
        /// negative, is not drawn.
        /// </summary>
        private const double ScreenLimit = 9.999999999999999e+08;

        public CircleDrawing(DrawingTool tool)
            : base(tool)
        {
		}
#region Methods

        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            try
            {
                drawDot(gr, ww, false);
                base.Draw(gr, ww, param);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        #endregion

        #region Overridables
        private void drawDot(Graphics gr, ChartWindow ww, bool highlight)
        {
			if (curvePoints == null) return;
            // The ellipse comes straight from the two screen points, so it needs no converted
            // points.
            if (moveState.MovingPointIndex >= 0 && Control.MouseButtons != MouseButtons.Left)
            {
                int cx, cy, x1, y1, radius;
                getSizes(out cx, out cy, out x1, out y1, out radius);
				
				if (((ColoredDrawingTool)Tool).IsFilled) gr.FillEllipse(((ColoredDrawingTool)Tool).FillBrush2, cx - radius, cy - radius, radius * 2, radius * 2);
                gr.DrawEllipse(Tool.BorderPen, cx - radius,cy - radius, radius * 2, radius * 2);
            }

            PointF[] points0 = curvePoints.ToArray();
            if (points0.Length > 2)
            {


                // Only the first curve point is checked against ScreenLimit; the highlight outline
                // below is drawn even when this check fails.
                if (!(curvePoints[0].X >= ScreenLimit) && !(curvePoints[0].Y >= ScreenLimit) && !(curvePoints[0].X <= -ScreenLimit) && !(curvePoints[0].Y <= -ScreenLimit))
                {
                    gr.DrawClosedCurve(Tool.BorderPen, points0);
					if (((ColoredDrawingTool)Tool).IsFilled) gr.FillClosedCurve(((ColoredDrawingTool)Tool).FillBrush2, points0);
				}
                                
                if (highlight) gr.DrawClosedCurve(Tool.HandlePen, points0);
            }
        }

        internal override void UpdateAdditionalPoints(ChartWindow ww, int movePointNo,  ChartSeries2 cashItemSeries = null)
        {            
            try
            {
                // Screen points are refreshed first because getSizes reads them to get the centre
                // and radius.
                UpdateScreenPointsALL(ww, cashItemSeries, true);
                List<double[]> additionalPoints = getAdditionalPoints(ww, cashItemSeries);
                double[][] allPoints = Tool.ClonePoints();            

                for (int i = 0; i < additionalPoints.Count; i++)
                {
                    // Slots 0 and 1 keep the centre and rim point. The clone must already hold 2
                    // plus the number of samples; otherwise the loop throws, the exception is
                    // logged and GeneratrixPoints is left unchanged.
                    allPoints[2 + i] = additionalPoints[i];
                }
                Tool.GeneratrixPoints = allPoints;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        private List<double[]> getAdditionalPoints(ChartWindow ww, ChartSeries2 cashItemSeries)
        {

            List<double[]> additionalPoints = new List<double[]>();
            int cx, cy, x1, y1, radius;
            getSizes(out cx, out cy, out x1, out y1, out radius);

            // A zero radius, with both points on the same pixel, yields no samples.
            if (radius == 0) return additionalPoints;
            double sin = 0;

            double r1 = radius;
            double r2 = radius;
            // Angle step for AdditionalPointsCount samples over 6.28 radians; 36 samples give a
            // step of about 0.174.
            double dp = 6.28 / Tool.AdditionalPointsCount;
            
            for (double p = 0; p < 6.28; p += dp)
            {
                    
                // By the angle-sum identities, these equal r·cos(p + sin) and r·sin(p + sin), with
                // sin stepped by dp along with p.
                double x = r1*Math.Cos(p)*Math.Cos(sin) - r2 * Math.Sin(p) * Math.Sin(sin);
                double y = r2*Math.Cos(sin)*Math.Sin(p) + r1*Math.Cos(p)*Math.Sin(sin);
                // Bars come from pixelToBar. For line charts, prices go through the series'
                // LogScale or RelativeScale FromScale; otherwise they are used as converted,
                // including when no series is given.
                if (cashItemSeries != null && cashItemSeries.settings.ScaleType == DataMode.charLine)
                {
                    additionalPoints.Add(new double[] { ww.valueConvert.pixelToBar(x + cx), cashItemSeries.settings.LogScale.FromScale(ww.valueConvert.PriceToPixel(y + cy)) });
                }
                else if (cashItemSeries != null && cashItemSeries.settings.ScaleType == DataMode.lineBar)
                {
                    additionalPoints.Add(new double[] { ww.valueConvert.pixelToBar(x + cx), cashItemSeries.settings.RelativeScale.FromScale(ww.valueConvert.PriceToPixel(y + cy)) }); 
                }
                else
                    additionalPoints.Add(new double[] { ww.valueConvert.pixelToBar(x + cx), ww.valueConvert.PriceToPixel(y + cy) }); 
                sin += dp;
               
                 
                
           }


            return additionalPoints;
        }

       

        /// <summary>
        /// The outline is redrawn with HandlePen only while the pointer is over the drawing; the
        /// handles are drawn in every case.
        /// </summary>
        protected override void DrawSelection(Graphics gr, ChartWindow ww)
        {
            if (IsPointerOnDrawing())
            {
                drawDot(gr, ww, true);
            }
            DrawAllPoints(gr, ww);
        }
        
        protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
        {
            // The guide line through the centre and rim point is extended in both directions.
            DrawLineWithRay(gr, ww, screenPoints[0][0], screenPoints[0][1], screenPoints[1][0], screenPoints[1][1], RayDirection.BOTH);
        }

        private void getSizes(out int centerX, out int centerY, out int circleX, out int circleY, out int radius)
        {
            centerX = screenPoints[0][0];
            centerY = screenPoints[0][1];            
            circleX = screenPoints[1][0];
            circleY = screenPoints[1][1];
            // The radius is the pixel distance truncated to an int.
            radius = (int)DistanceMath.Distance(new Point(centerX, centerY), new Point(circleX, circleY));
        }
#endregion  
    }
}
