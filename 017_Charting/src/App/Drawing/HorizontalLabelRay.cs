/*
 * Draws a horizontal line at the first screen point's height, from its x to the window's right
 * edge, plus a value label above it when not highlighted. The label shows a formatted price or a
 * percent depending on the window's difference mode, and is blanked when the tool's dataFormat is
 * None. Its position follows the tool's rulesTextAlignment, and rulesTextSize carries an anchored
 * label's offset from one draw to the next.
 */
using System;
using System.Drawing;
using Charting;
using ChartTools;
using ChartTools2;

namespace App.Drawing
{
    public partial class HorizontalLabelRay : ChartDrawing
    {
        public HorizontalLabelRay(DrawingTool tool) : base(tool)
        {
            BilletCount = 1;
            rulesTextSize = 0;
        }

        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            if (this.DCTool == null)
                return false;
            // Forward when extendRightSide is set and None otherwise, the same choice DrawLines
            // makes.
            RayDirection dir = ((this.DCTool as HorizontalLineTool).extendRightSide) ? RayDirection.Forward : RayDirection.None;
            return IsPointNearSegment(new Point(this.drawScreenPoints[0][0], this.drawScreenPoints[0][1]), new Point(screenRect.Right, this.drawScreenPoints[0][1]), dir, screenRect, x, y);
        }

        void DrawLines(Graphics gr, ChartWindow ww, bool highlight)
        {
            Pen p = highlight ? DCTool.HoverPen2 : DCTool.BorderPen;
            Rectangle r = ww.ClientRectangle;

            var tmp = this.DCTool as HorizontalLineTool;
            LabelLocation rulesTextPos = tmp.rulesTextAlignment;
            HorizontalLineDataFormat rtValue = tmp.dataFormat;

            string text = string.Empty;
            // Falls back to absolute unless the window has a difference and diffSettings is
            // present, so the percent case can read diffSettings without a null check. Any mode
            // other than the three cases below leaves the text empty.
            DataMode priceLinePos = (DataMode)((ww.hasDifference && ww.diffSettings != null) ? (int)ww.diffSettings.diffLinesSelected : (int)DataMode.absolute);
            switch (priceLinePos)
            {
                case DataMode.absolute:
                    text = UserSession.Current.formatPrice(DCTool.Instrument, DCTool.fields[0][1]);
                    break;
                case DataMode.percent:
                    text = string.Format("{0}%", ww.diffSettings.RelativeScale.ToScale(DCTool.fields[0][1]).ToString("N2"));
                    break;
                case DataMode.absolute_percent:
                    text = UserSession.Current.formatPrice(DCTool.Instrument, DCTool.fields[0][1]);
                    break;
            }

            if (rtValue == HorizontalLineDataFormat.None)
                text = string.Empty;

            RayDirection dir = (tmp.extendRightSide) ? RayDirection.Forward : RayDirection.None;
            DrawRayLine(gr, ww, drawScreenPoints[0][0], drawScreenPoints[0][1], r.Right, drawScreenPoints[0][1], dir, p, DCTool.SelectionPen, highlight, DCTool.HandlePen);

            if (!highlight)
            {
                // Only the line's y is really checked, since x is r.X itself, so the label is
                // skipped when the line is above or below the visible area.
                if (r.Contains(r.X, drawScreenPoints[0][1]))
                {
                    int labelX = 0;
                    int labelY = 0;
                    // Every case puts the top of the label one text height plus 6 px above the
                    // line.
                    switch (rulesTextPos)
                    {
                        case LabelLocation.Anchored:
                            labelY = drawScreenPoints[0][1] - (int)gr.MeasureString(text, DCTool.defaultDrawFont).Height - 6;
                            // The offset from the line start is computed once, so the label ends
                            // 11 px before the right edge on that draw and then moves with the
                            // line. For example, a right edge of 800, text 60 wide and a start of
                            // 200 give an offset of 529 and a label x of 729; after the start
                            // scrolls to 100, the label sits at 629.
                            if (rulesTextSize <= 0)
                                rulesTextSize = (r.Right - (int)gr.MeasureString(text, DCTool.defaultDrawFont).Width - 11) - drawScreenPoints[0][0];
                            labelX = drawScreenPoints[0][0] + rulesTextSize;
                            break;
                        case LabelLocation.Right:
                            // Right keeps the label 7 px inside the right edge on every draw.
                            labelX = r.Right - (int)gr.MeasureString(text, DCTool.defaultDrawFont).Width - 7;
                            labelY = drawScreenPoints[0][1] - (int)gr.MeasureString(text, DCTool.defaultDrawFont).Height - 6;
                            break;
                        case LabelLocation.Left:
                            // Left clamps a start that lies off the left edge to x 0, unlike
                            // Start, which follows the start x even when it is negative.
                            if (drawScreenPoints[0][0] < 0)
                            {
                                labelX = 0;
                                labelY = drawScreenPoints[0][1] - (int)gr.MeasureString(text, DCTool.defaultDrawFont).Height - 6;
                            }
                            else
                            {
                                labelX = drawScreenPoints[0][0];
                                labelY = drawScreenPoints[0][1] - (int)gr.MeasureString(text, DCTool.defaultDrawFont).Height - 6;
                            }
                            break;
                        case LabelLocation.Start:
                            labelX = drawScreenPoints[0][0];
                            labelY = drawScreenPoints[0][1] - (int)gr.MeasureString(text, DCTool.defaultDrawFont).Height - 6;
                            break;
                    }

                    // Any other alignment resets the cache to -1, so switching back to Anchored
                    // recomputes the offset.
                    if (rulesTextPos != LabelLocation.Anchored)
                        rulesTextSize = -1;

                    // The label is drawn when the line starts left of the window's width or
                    // extends forward. Its bounds go into the single stepPoints entry, matching
                    // BilletCount 1.
                    if (drawScreenPoints[0][0] < r.Width || dir == RayDirection.Forward)
                        stepPoints[0] = DrawRotatedText(gr, text, DCTool.defaultDrawFont, new Point(labelX, labelY));
                }
            }
        }

        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            // An exception in DrawLines also skips base.Draw for that pass, and nothing is
            // reported.
            try
            {
                DrawLines(gr, ww, false);
                base.Draw(gr, ww, param);
            }
            catch { }
        }

        protected override void DrawSelection(Graphics gr, ChartWindow ww)
        {
            if (IsPointerOnDrawing())
                DrawLines(gr, ww, true);

            base.DrawSelection(gr, ww);
        }

        #region Fields

        /// <summary>
        /// Holds 0 from the constructor, -1 after a non-anchored draw, or the cached anchored
        /// offset. Any value of 0 or less makes the Anchored case recompute it.
        /// </summary>
        protected internal int rulesTextSize;

        #endregion
    }
}
