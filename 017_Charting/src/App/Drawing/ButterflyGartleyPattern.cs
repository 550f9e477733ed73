/*
 * Finds and draws harmonic five-point figures between two vertical lines on the price chart.
 * CalculatePatterns converts the two line times to a bar range and collects swing extremums there
 * into allExtremumsMixed. It then starts fillFiguresRecursively from each extremum; the recursion
 * picks points 1 to 4 one at a time using the ratio bands in tool.Ratios and merges finished
 * figures into a list stored as tool.LineGroups. Draw reruns that search only while
 * NeedRecalculate is set, which ProcessMoveFinish and OnFinishCreationTool raise, then paints each
 * figure as two filled triangles with ratio labels, or a not-found message when no figure was
 * painted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using SD=System.Drawing;
using System.Resources;
using System.Windows.Forms;
using ChartTools;
using ChartTools2;
using Charting;

namespace App.Drawing
{
    public partial class ButterflyGartleyPattern : VerticalLinesTool
    {
        public ButterflyGartleyPattern(DrawingTool tool)
            : base(tool)
        {
        }

        #region Methods
		/// <summary>
		/// Rebuilds tool.LineGroups from scratch: it is set to null first, so an early return
		/// leaves no figures while NeedRecalculate stays false until the next move.
		/// </summary>
		public void CalculatePatterns(ChartWindow ww, DrawParams param, ButterflyGartleyTool tool)
        {
			tool.NeedRecalculate = false;
			tool.LineGroups = null;			
            double minValue = Math.Min(tool.GeneratrixPoints[0][0], tool.GeneratrixPoints[1][0]);
            double maxValue = Math.Max(tool.GeneratrixPoints[0][0], tool.GeneratrixPoints[1][0]);            
			// Ceiling and Floor keep only whole bars inside the two lines, so times that map to
			// bars 10.3 and 20.7 give first = 11 and last = 20.
			int first = (int)Math.Ceiling(ww.valueConvert.TimeToBar((decimal)minValue)); 
			int last = (int)Math.Floor(ww.valueConvert.TimeToBar((decimal)maxValue));
			// An even LineCount is lowered to the next odd number (4 becomes 3, 5 stays 5) before
			// it is passed to FindSwingPoints.
			int margin = ((tool.LineCount % 2) == 0) ? tool.LineCount - 1 : tool.LineCount;
			ChartSeries2 series = (ChartSeries2)param.SeriesRenderer.Series;
			
			// The mixed type runs two searches, with types 3 and 4, and keeps only bottoms from
			// the first and only tops from the second.
			if (tool.HarmonicType == PatternType.mixed)
            {
                List<ChartStyles.ChartPoint> bullsMin = FindSwingPoints(first, last, margin, series, 3, param);
                bullsMin = bullsMin.Where(x => !x.IsTop()).ToList();
                var bullsMax = FindSwingPoints(first, last, margin, series, 4, param);
                bullsMax = bullsMax.Where(x => x.IsTop()).ToList();
                if (bullsMin == null || bullsMax == null || (bullsMin.Count == 0 && bullsMax.Count == 0)) return;
                if (allExtremumsMixed == null) allExtremumsMixed = new List<ChartStyles.ChartPoint>();
                allExtremumsMixed.Clear();
                allExtremumsMixed.AddRange(bullsMin);
                allExtremumsMixed.AddRange(bullsMax);
                // Sorting by position and then grouping on it keeps one extremum per bar; because
                // OrderBy is stable and bottoms were added first, a bottom wins over a top at the
                // same position.
                allExtremumsMixed = allExtremumsMixed.OrderBy(x => x.getPosition()).ToList();
                allExtremumsMixed = allExtremumsMixed.GroupBy(x => x.getPosition()).Select(x=>x.First()).ToList();
            }
            else
            {
                allExtremumsMixed = FindSwingPoints(first, last, margin, series, (int)tool.HarmonicType, param);
            }

            // With no extremums the method returns with LineGroups still null, which Draw treats
            // as nothing to paint.
            if (allExtremumsMixed == null || allExtremumsMixed.Count == 0) return;
			// This flag is raised here and cleared by Draw once a figure is painted; if it is
			// still set after drawing, Draw shows the not-found text.
			tool.ChangePointsArtLaw = true;
			var figuresList = new List<ChartStyles.ChartPoint[]>();
			// Every extremum is tried as point 0, each with a fresh five-slot array; its top flag
			// sets the direction that the recursion uses for all later comparisons.
			for (int i = 0; i < allExtremumsMixed.Count; i++)
			{
				bool direction = allExtremumsMixed[i].IsTop();
				var points = new ChartStyles.ChartPoint[5]{allExtremumsMixed[i],null,null,null,null};				
                fillFiguresRecursively(points, i, 1, figuresList, direction, tool);
			}

			// When no figure is found, LineGroups stays null rather than becoming an empty list.
			if (figuresList.Count != 0) tool.LineGroups = figuresList;

        }
        
        /// <summary>
        /// Fills slot level of points from the extremums after index, then recurses to the next
        /// slot. One working array is shared by the whole branch, so later calls overwrite its
        /// slots, and only copies made by savePoints are stored in indexes. Each return ends the
        /// scan at this level rather than skipping just the current candidate.
        /// </summary>
        private void fillFiguresRecursively(ChartStyles.ChartPoint[] points, int index, int level, List<ChartStyles.ChartPoint[]> indexes, bool direction, ButterflyGartleyTool tool)
        {
             // Only slots 0 to 4 exist, so a call past level 4 has nothing to fill.
             if (level > 4) return;
             for (int p = index + 1; p < allExtremumsMixed.Count; p++)
            {
                // The scan stops at the first candidate on the wrong side of point 0: for a top
                // start, one below it; for a bottom start, one at or above it. The next lines
                // bound the candidate by point 1 from level 2 on, by point 2 at level 3 and by
                // point 3 at level 4, alternating the side tested.
                if ((allExtremumsMixed[p].getVal() < points[0].getVal()) == direction) return;
                if ((level != 1) && (allExtremumsMixed[p].getVal() > points[1].getVal()) == direction) return;
                if ((level == 3) && (allExtremumsMixed[p].getVal() < points[2].getVal()) == direction) return;
                if ((level == 4) && (allExtremumsMixed[p].getVal() > points[3].getVal()) == direction) return;

                // range is the height of the previous leg, between slots level-2 and level-1;
                // points at 100 and 80 give 20 at level 2. Level 1 has no previous leg and uses 0.
                double range = (level == 1) ? 0 : Math.Abs(points[level - 2].getVal() - points[level - 1].getVal());
                double min = double.MaxValue;
                double max = double.MinValue;
                bool directionMatch = true;
                // Each row of Ratios defines its own band, so one candidate can match several rows
                // and start several recursions. Despite their names, min is the upper bound and
                // max the lower bound in the test below.
                for (int level1 = 0; level1 < tool.Ratios.GetLength(0); level1++)
                {
                    switch (level)
                    {

                        // Level 1: the candidate must lie strictly beyond point 0 (above it for a
                        // top start, below it for a bottom start) and must have the opposite top
                        // flag.
                        case 1:
                            min = (direction) ? allExtremumsMixed[p].getVal() + 1 : points[0].getVal();
                            max = (direction) ? points[0].getVal() : allExtremumsMixed[p].getVal() - 1;
                            directionMatch = allExtremumsMixed[p].IsTop() != direction;
                            break;
                        // Level 2: the band is measured from point 1 using columns 0 and 1. With
                        // point 1 at 80, range 20 and a row starting 0.5, 0.8, a top start accepts
                        // values between 64 and 70, and a bottom start accepts values between 90
                        // and 96.
                        case 2:
                            min = (direction) ? points[1].getVal() - tool.Ratios[level1, 0] * range : points[1].getVal() + tool.Ratios[level1, 1] * range;
                            max = (direction) ? points[1].getVal() - tool.Ratios[level1, 1] * range : points[1].getVal() + tool.Ratios[level1, 0] * range;
                            directionMatch = allExtremumsMixed[p].IsTop() == direction;
                            break;
                        // Level 3 measures from point 2 with columns 2 and 3, on the side opposite
                        // to level 2, and again needs the top flag opposite to point 0's.
                        case 3:
                            min = (direction) ? points[2].getVal() + tool.Ratios[level1, 3] * range : points[2].getVal() - tool.Ratios[level1, 2] * range;
                            max = (direction) ? points[2].getVal() + tool.Ratios[level1, 2] * range : points[2].getVal() - tool.Ratios[level1, 3] * range;
                            directionMatch = allExtremumsMixed[p].IsTop() != direction;
                            break;
                        // Level 4 measures from point 3 with columns 4 and 5 and needs the same
                        // top flag as point 0.
                        case 4:
                            min = (direction) ? points[3].getVal() - tool.Ratios[level1, 4] * range : points[3].getVal() + tool.Ratios[level1, 5] * range;
                            max = (direction) ? points[3].getVal() - tool.Ratios[level1, 5] * range : points[3].getVal() + tool.Ratios[level1, 4] * range;
                            directionMatch = allExtremumsMixed[p].IsTop() == direction;
                            break;
                        default:
                            break;

                    }
                    // Both bounds are strict, so a value exactly on a band edge is rejected.
                    if ((allExtremumsMixed[p].getVal() < min) && (allExtremumsMixed[p].getVal() > max) && directionMatch)
                    {
                        points[level] = allExtremumsMixed[p];
                        // Stores the new leg's length as a fraction of the previous leg: point 1
                        // at 80, range 20 and a candidate at 67 give 13 / 20 = 0.65, the number
                        // Draw prints for points 2 to 4.
                        points[level].setPoint(Math.Abs(allExtremumsMixed[p].getVal() - points[level - 1].getVal()) / range);
                        switch (level)
                        {
                            case 1:
                            case 3:
                                // The candidate must be the most extreme value since the
                                // previously chosen point; if any extremum between them goes
                                // further in the tested direction, the scan at this level ends.
                                for (int k = index; k < p; k++)
                                {
                                    if ((allExtremumsMixed[k].getVal() > allExtremumsMixed[p].getVal()) == direction) return;
                                }
                                fillFiguresRecursively(points, p, level + 1, indexes, direction, tool);
                                break;
                            // Level 2 moves the other way, so it applies the mirrored test.
                            case 2:
                                for (int k = index; k < p; k++)
                                {
                                    if ((allExtremumsMixed[k].getVal() < allExtremumsMixed[p].getVal()) == direction) return;
                                }
                                fillFiguresRecursively(points, p, level + 1, indexes, direction, tool);
                                break;
                            case 4:
                                // a1 holds the stored figures whose span contains the new figure's
                                // first or last position.
                                List<ChartStyles.ChartPoint[]> a1 = indexes.Where(x => (points[0].getPosition() >= x[0].getPosition() && points[0].getPosition() <= x[4].getPosition()) || (points[4].getPosition() >= x[0].getPosition() && points[4].getPosition() <= x[4].getPosition())).ToList();
                                // a2 holds the stored figures that lie wholly inside the new
                                // figure's span.
                                List<ChartStyles.ChartPoint[]> a2 = indexes.Where(x => points[0].getPosition() <= x[0].getPosition() && points[4].getPosition() >= x[4].getPosition()).ToList();
                                // Overlaps keep only the longest figure among the overlapping ones
                                // and the new one; on a tie in span, the first match in a1 wins,
                                // so an older figure beats the new one.
                                if (a1.Count() != 0)
                                {

                                    a1.Add(points);
                                    double maxTime = a1.Max(x => x[4].getPosition() - x[0].getPosition());
                                    ChartStyles.ChartPoint[] maxValue = a1.FirstOrDefault(x => x[4].getPosition() - x[0].getPosition() == maxTime);
                                    // The winner is copied before the removals because it may be
                                    // the shared working array.
                                    ChartStyles.ChartPoint[] saved=savePoints(maxValue);

                                    // Removing points itself has no effect, since only copies are
                                    // ever stored in indexes.
                                    foreach (var item in a1)
                                    {
                                        indexes.Remove(item);
                                    }
                                    indexes.Add(saved);
                                }
                                else if (a2.Count() != 0)
                                {                                    
                                    // A new figure that encloses stored ones, with neither of its
                                    // ends inside any of them, replaces them all.
                                    foreach (var item in a2)
                                    {
                                        indexes.Remove(item);
                                    }
                                    indexes.Add(savePoints(points));
                                }
                                else indexes.Add(savePoints(points));

                                break;
                            default:
                                break;
                        }


                    }
                }

            }

        }
        
        /// <summary>
        /// Calls clone on each entry so the stored figure no longer shares ChartPoint objects with
        /// the working array; the loop always copies exactly five entries, so points needs at least
        /// five slots.
        /// </summary>
        private ChartStyles.ChartPoint[] savePoints(ChartStyles.ChartPoint[] points)
        {
            ChartStyles.ChartPoint[] newPoints = new ChartStyles.ChartPoint[points.Length];
            for (int i = 0; i < 5; i++)
            {
                newPoints[i] = points[i].clone();
            }
            return newPoints;
        }

        #endregion
        #region Overrides
        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            ButterflyGartleyTool drawTool = Tool as ButterflyGartleyTool;
            if (drawTool == null) return;
            if (drawTool.NeedRecalculate)
            {
                CalculatePatterns(ww, param, drawTool);
            }
            if (drawTool.LineGroups!=null)
            {
                rectangles = new List<Rectangle>();
                for (int i = 0; i < drawTool.LineGroups.Count; i++)
                {
                    // The span is the last position minus the first, so with MinLength 10 a figure
                    // from bar 40 to bar 48 is skipped.
                    if (drawTool.LineGroups[i][drawTool.LineGroups[i].Length - 1].getPosition() - drawTool.LineGroups[i][0].getPosition() >= drawTool.MinLength)
                    {
                        ChartSeries2 series = (ChartSeries2)param.SeriesRenderer.Series;
                        DataMode chartType = param.SeriesRenderer.settings.ScaleType;
                        // points1 is the triangle through points 0, 1 and 2, and points2 the one
                        // through points 2, 3 and 4, so the two share point 2.
                        SD.Point[] points1 = new SD.Point[3];
                        SD.Point[] points2 = new SD.Point[3];
						int halfBarWidth = (int)(ww.barWidthPixel / 2d);
                        // Candle charts shift x by half a bar width in pixels after conversion and
                        // use raw prices. Line charts add halfBarWidth to the bar number before
                        // conversion and map prices through LogScale or RelativeScale first. Any
                        // other scale type leaves both arrays at (0, 0).
                        switch (chartType)
                        {
                            case DataMode.candle:
                                for (int p = 0; p < 3; p++)
                                {
                                    
									points1[p] = new SD.Point((int)ww.valueConvert.barToPixel((decimal)drawTool.LineGroups[i][p].getPosition(), null) + (int)halfBarWidth, (int)ww.valueConvert.PriceToValue(drawTool.LineGroups[i][p].getVal()));
										
									points2[p] = new SD.Point((int)ww.valueConvert.barToPixel((decimal)drawTool.LineGroups[i][p + 2].getPosition(), null) + (int)halfBarWidth, (int)ww.valueConvert.PriceToValue(drawTool.LineGroups[i][p + 2].getVal()));
                                }
                                break;
                            case DataMode.charLine:
                                for (int p = 0; p < 3; p++)
                                {
									
                                    points1[p] = new SD.Point((int)ww.valueConvert.barToPixel((decimal)drawTool.LineGroups[i][p].getPosition() + (decimal)halfBarWidth, null),
                                        (int)ww.valueConvert.PriceToValue(series.settings.LogScale.ToScale(drawTool.LineGroups[i][p].getVal())));
									
                                    points2[p] = new SD.Point((int)ww.valueConvert.barToPixel((decimal)drawTool.LineGroups[i][p + 2].getPosition() + (decimal)halfBarWidth, null),
                                        (int)ww.valueConvert.PriceToValue(series.settings.LogScale.ToScale(drawTool.LineGroups[i][p + 2].getVal())));
                                }
                                break;
                            case DataMode.lineBar:
                                for (int p = 0; p < 3; p++)
                                {
									points1[p] = new SD.Point((int)ww.valueConvert.barToPixel((decimal)drawTool.LineGroups[i][p].getPosition() + (decimal)halfBarWidth, null), 
										(int)ww.valueConvert.PriceToValue(series.settings.RelativeScale.ToScale(drawTool.LineGroups[i][p].getVal())));
									
                                    points2[p] = new SD.Point((int)ww.valueConvert.barToPixel((decimal)drawTool.LineGroups[i][p + 2].getPosition() + (decimal)halfBarWidth, null), 
										(int)ww.valueConvert.PriceToValue(series.settings.RelativeScale.ToScale(drawTool.LineGroups[i][p + 2].getVal())));
                                }
                                break;
                            default:
                                break;
                        }
                        // Antialiasing is turned on only for the triangles, and the previous mode
                        // is restored afterwards.
                        var sm=gr.SmoothingMode;
                        gr.SmoothingMode = SD.Drawing2D.SmoothingMode.AntiAlias;
						
						// Figures that start from a bottom use BottomBrush; those that start from
						// a top use TopBrush.
						SD.Brush brush = !drawTool.LineGroups[i][0].IsTop() ? drawTool.BottomBrush : drawTool.TopBrush;
                        
                        gr.DrawPolygon(drawTool.BorderPen, points1);
                        gr.FillPolygon(brush, points1);
                        gr.DrawPolygon(drawTool.BorderPen, points2);
                        gr.FillPolygon(brush, points2);
                        gr.SmoothingMode = sm;
                        // When numbers are shown, extra lines join point 1 to point 3 and point 0
                        // to point 4. The ratios stored by setPoint for points 2, 3 and 4 are
                        // printed with three decimals at the middles of segments 0-2, 1-3 and 2-4.
                        if (drawTool.isNumbersVisible)
                        {
                            gr.DrawLine(drawTool.pen2, points1[1], points2[1]);
                            gr.DrawLine(drawTool.pen2, points1[0], points2[2]);
                            string num = drawTool.LineGroups[i][2].getPoint().ToString("N3");
                            SizeF size = gr.MeasureString(num, drawTool.font);
                            // Centres the text horizontally at the midpoint of points 0 and 2
                            // minus half the measured width; y is the midpoint of the two y
                            // values.
                            float numX = points1[0].X + (points1[2].X - points1[0].X) / 2 - (int)size.Width / 2;
                            float numY = ((points1[0].Y < points1[2].Y) ? points1[0].Y : points1[2].Y) + Math.Abs(points1[2].Y - points1[0].Y) / 2;
                            rectangles.Add(DrawRotatedText(gr, num, drawTool.font, new SD.Point((int)numX, (int)numY)));

                            num = drawTool.LineGroups[i][3].getPoint().ToString("N3");
                            size = gr.MeasureString(num, drawTool.font);
                            numX = points1[1].X + (points2[1].X - points1[1].X) / 2 - (int)(gr.MeasureString(num, drawTool.font)).Width / 2;
                            numY = ((points1[1].Y < points2[1].Y) ? points1[1].Y : points2[1].Y) + Math.Abs(points1[1].Y - points2[1].Y) / 2;
                            rectangles.Add(DrawRotatedText(gr, num, drawTool.font, new SD.Point((int)numX, (int)numY)));

                            num = drawTool.LineGroups[i][4].getPoint().ToString("N3");
                            size = gr.MeasureString(num, drawTool.font);
                            numX = points2[0].X + (points2[2].X - points2[0].X) / 2 - (int)(gr.MeasureString(num, drawTool.font)).Width / 2;
                            numY = ((points2[0].Y < points2[2].Y) ? points2[0].Y : points2[2].Y) + Math.Abs(points2[2].Y - points2[0].Y) / 2;
                            rectangles.Add(DrawRotatedText(gr, num, drawTool.font, new SD.Point((int)numX, (int)numY)));
                        }
                        // Any painted figure clears the not-found flag. rectangles keeps growing
                        // across figures, so after the loop textRectangles holds every label.
                        drawTool.ChangePointsArtLaw = false;
                        textRectangles = rectangles.ToArray();
                    }
                }
            }
            // If the flag is still set, no figure was painted since CalculatePatterns raised it.
            // The not-found text is then centred between the two vertical lines at mid height, and
            // its bounds go into slot 0 of textRectangles.
            if (drawTool.ChangePointsArtLaw)
            {
                BilletCount = 1;
                int X = screenPoints[0][0] + (screenPoints[1][0] - screenPoints[0][0]) / 2 - (int)gr.MeasureString(_notFoundText, drawTool.font).Width / 2;
                int Y = ww.ClientRectangle.Height / 2;
                textRectangles[0] = DrawRotatedText(gr, _notFoundText, drawTool.font, new SD.Point(X, Y));
            }
            base.Draw(gr, ww, param);
        }

        public override void Localize()
        {
            base.Localize();
			// Fills the message that Draw shows when no figure is painted.
			_notFoundText = Localization2.Translate("chart.noButterflyGartley");
		}

        /// <summary>
        /// Moving a vertical line changes the bar range, so the next Draw reruns CalculatePatterns.
        /// </summary>
        public override void ProcessMoveFinish()
        {
            base.ProcessMoveFinish();
            (Tool as ButterflyGartleyTool).NeedRecalculate = true;
        }

        /// <summary>
        /// Makes the first Draw after the tool is placed run the search.
        /// </summary>
        public override void OnFinishCreationTool()
        {
            base.OnFinishCreationTool();
            (Tool as ButterflyGartleyTool).NeedRecalculate = true;
        }
        #endregion

        #region Fields

        protected internal string _notFoundText;
        /// <summary>
        /// Extremums in the current bar range, shared by CalculatePatterns and the recursion; the
        /// recursion walks the list by index and treats later indices as later points.
        /// </summary>
        protected internal List<ChartStyles.ChartPoint> allExtremumsMixed;
        protected internal List<Rectangle> rectangles;

        #endregion

        #region Fields

        protected internal Rectangle[] textRectangles;

        #endregion
    }
}
