/*
 * Derives the far point of an angle ray from its first screen point and the tool's angle in
 * degrees, then hands off to the AngleLabel update. The point is written into the tool's fields[1]
 * only when the tool's HasAngle is false, and this happens before base.UpdateScreenPoints runs.
 */
using System;
using Charting;
using ChartTools;
using ChartTools2;

namespace App.Drawing
{

    public class AngleRay : AngleLabel
    {
        public AngleRay(DrawingTool dcTool) : base(dcTool)
        {
        }

        public override void UpdateScreenPoints(ChartWindow ww, ChartSeries2 cashItemSeries = null)
        {
            var tool = (AngleLineTool)this.DCTool;
            if (!tool.HasAngle)
            {
                double[] pt = { this.drawScreenPoints[0][0], this.drawScreenPoints[0][1] };

                double angle = tool.Angle * Math.PI / 180;

                // Multiples of 90 take a fixed point instead of the tangent, which is infinite at
                // 90 and 270. The switch casts to int, so values such as 360 or -90 match no case
                // and leave pt at the start point.
                if (tool.Angle % 90 == 0)
                {
                    switch ((int)tool.Angle)
                    {
                        case 0:
                            pt[0] += 1000;
                            break;
                        case 90:
                            pt[1] = 0;
                            break;
                        case 180:
                            pt[0] = 0;
                            break;
                        case 270:
                            pt[1] += 1000;
                            break;
                    }
                    pt[0] = (double)ww.Converter.PixelToTime(pt[0]);
                    pt[1] = (double)ww.Converter.PriceToPixel(pt[1]);
                }
                else
                {
                    // Steps 100 px along the angle and halves the step each time a converted
                    // coordinate comes out negative. The weight goes 100, 50, 25, 12.5, 6.25,
                    // 3.125, 1.5625, so there are at most seven tries, and the last one is kept
                    // even if it is still negative.
                    var weight = 100d;

                    var tmp = new double[] { 0, 0 };

                    do
                    {
                        tmp[0] = pt[0];
                        tmp[1] = pt[1];
                        // Between 90 and 270 degrees x decreases; y moves against the tangent
                        // because screen y grows downward. For example, 45 degrees with weight 100
                        // gives (+100, -100), and 135 gives (-100, -100).
                        if (tool.Angle > 90 && tool.Angle < 270)
                        {
                            tmp[0] -= weight;
                            tmp[1] += weight * Math.Tan(angle);
                        }
                        else
                        {
                            tmp[0] += weight;
                            tmp[1] -= weight * Math.Tan(angle);
                        }
                        tmp[0] = (double)ww.Converter.PixelToTime(tmp[0]);
                        tmp[1] = (double)ww.Converter.PriceToPixel(tmp[1]);

                        weight = weight / 2;
                    }
                    while ((tmp[0] < 0 || tmp[1] < 0) && weight >= 1);

                    pt = tmp;
                }
                tool.fields[1][0] = pt[0];
                tool.fields[1][1] = pt[1];
            }

            base.UpdateScreenPoints(ww, cashItemSeries);
        }
    }
}
