/*
 * Draws two vertical lines across the clip area, one at each base point's X. The drawing is
 * hit-tested by X alone. A press near either line grabs that point, while a press elsewhere on the
 * billet switches the chart to moving the whole drawing. The selection handle for each point is
 * drawn as a full-height line rather than a marker. FindSwingPoints scans a series for local highs
 * and lows within a window around each index. The mouse overrides only set cursors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using App.Drawing;
using ChartTools;
using Charting;
using ChartTools2;

namespace App.Drawing
{
    /// <summary>
    /// Vertical line pair drawn from two base points.
    /// </summary>
    public class VerticalLinesTool : ChartDrawing
    {
        // Constructor
        public VerticalLinesTool(DrawingTool tool) : base(tool) { }

        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            try
            {
                // Both lines use the selection pen, and they span the current clip bounds rather
                // than the window rectangle.
                gr.DrawLine(Tool.SelectionPen, ScreenPoints[0][0], gr.ClipBounds.Top, ScreenPoints[0][0], gr.ClipBounds.Bottom);
                gr.DrawLine(Tool.SelectionPen, ScreenPoints[1][0], gr.ClipBounds.Top, ScreenPoints[1][0], gr.ClipBounds.Bottom);

                // An exception from the lines above also skips base.Draw, since the catch discards
                // it.
                base.Draw(gr, ww, param);
            }
            catch { }
        }

        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            // The Y coordinate is ignored: X within 9 pixels of any point, inclusive at both ends,
            // selects the drawing.
            for (int i = 0; i < Tool.BasePointsCount; i++)
            {
                float m = (float)ScreenPoints[i][0] - 9.0f;
                float n = (float)ScreenPoints[i][0] + 9.0f;

                if (x >= m && x <= n)
                    return true;
            }

            return false;
        }

        public override bool ProcessActivate(int x, int y, Rectangle windowRect)
        {
            // A handle hit records which point to move and reports activation.
            int pointNo = FindSelectedPoint(x, y);
            if (pointNo > -1)
            {
                MoveInfo.MovingPointIndex = pointNo;
                return true;
            }

            // A billet hit records the start position and puts the chart into MovingDrawing mode,
            // but still returns false.
            if (BilletIsSelectCheck(x, y))
            {
                MoveInfo.StartX = x;
                MoveInfo.StartY = y;
                MoveInfo.CurrentPoint = null;
                Chart.Mode = ChartMode.MovingDrawing;
            }

            return false;
        }

        protected override void DrawSelection(Graphics gr, ChartWindow ww)
        {
            if (IsPointerOnDrawing())
            {
                // DrawPoint is overridden below, so each handle appears as a full-height line.
                for (int i = 0; i < Tool.BasePointsCount; i++)
                {
                    DrawPoint(gr, ww, ScreenPoints[i][0], ScreenPoints[i][1]);
                }
            }
        }

        protected override void DrawPoint(Graphics gr, ChartWindow ww, int x, int y)
        {
            Rectangle clipRect = ww.ClientRectangle;

            // The line spans the window's client rectangle, not the clip bounds used by Draw.
            DrawSelectedLine(gr, ww,
                 x, clipRect.Top,
                 x, clipRect.Bottom);

        }

        protected override int FindSelectedPoint(int x, int y)
        {
            for (int i = 0; i < Tool.BasePointsCount; i++)
            {
                int[] point = ScreenPoints[i];

                // This test is strict where IsSelectCheck is inclusive. For a point at 100, x =
                // 109 selects the drawing but finds no point, so ProcessActivate falls to the
                // billet check.
                if (point[0] - x < 9 && point[0] - x > -9)
                {
                    return i;
                }
            }

            return -1;
        }


        /// <summary>
        /// half = floor(factorialDimension / 2). Each index i from indexBegin + half up to, but not
        /// including, indexEnd is checked, if the series has an exact entry for it. The walk moves
        /// outward one step at a time, up to half steps, comparing each pair of neighbours with the
        /// previous pair. Values falling away from i set isExtremum, and values rising away set
        /// isMaximum. Each flag can only survive, never return, and a mixed step clears both and
        /// ends the walk. For example, factorialDimension 5 compares i±1, then i±2.
        /// </summary>
        public List<ChartStyles.ChartPoint> FindSwingPoints(int indexBegin, int indexEnd, int factorialDimension, ChartSeries2 mainCashItemSeries, int priceIndex, DrawParams param)
        {
            DataMode dataMode = param.Chart.PriceScale.ScaleType;

            List<ChartStyles.ChartPoint> ticks = new List<ChartStyles.ChartPoint>();

            for (int i = indexBegin + (int)Math.Floor((double)factorialDimension / 2); i < indexEnd; i++)
            {
                if (mainCashItemSeries.GetIndex(i, CompareMode.Exact) >= 0)
                {
                    bool isExtremum = true;
                    bool isMaximum = true;

                    int pastIndex = i - 1;
                    int futureIndex = i + 1;

                    double prevPrice = mainCashItemSeries.GetValue(i, priceIndex);
                    // Both sides start from the value at i, so the first step compares i−1 and i+1
                    // with i itself.
                    double nextPrice = mainCashItemSeries.GetValue(i, priceIndex);

                    // With factorialDimension below 2, half is 0 and this loop never runs. Both
                    // flags then stay true, so every checked index is added with isMaximum true.
                    while (pastIndex >= i - (int)Math.Floor((double)factorialDimension / 2) && futureIndex <= i + (int)Math.Floor((double)factorialDimension / 2)
                        && (isExtremum || isMaximum))
                    {
                        double nextPastPrice = mainCashItemSeries.GetValue(pastIndex, priceIndex);
                        double nextFuturePrice = mainCashItemSeries.GetValue(futureIndex, priceIndex);

                        if (nextPastPrice < prevPrice && nextFuturePrice < nextPrice && isExtremum != false)
                        {
                            isExtremum = true;
                            isMaximum = false;
                            
                        }
                        else if (nextPastPrice > prevPrice && nextFuturePrice > nextPrice && isMaximum != false)
                        {
                            isMaximum = true;
                            isExtremum = false;
                        }
                        else
                        {
                            isExtremum = false;
                            isMaximum = false;
                        }

                        //Old_Values
                        prevPrice = nextPastPrice;
                        nextPrice = nextFuturePrice;

                        //Increase
                        pastIndex -= 1;
                        futureIndex += 1;
                    }

                    //Add pike
                    if (isExtremum || isMaximum)
                    {
                        double price = 0;

                        // The stored price is converted back from log or relative scale to match
                        // the chart's scale mode. Normal mode uses the raw series value.
                        switch (dataMode)
                        {
                            case DataMode.Normal:
                                price = mainCashItemSeries.GetValue(i, priceIndex);
                                break;
                            case DataMode.Logarithmic:
                                price = mainCashItemSeries.Scales.LogScale.FromScale(mainCashItemSeries.GetValue(i, priceIndex));
                                break;
                            case DataMode.Percent:
                                price = mainCashItemSeries.Scales.RelativeScale.FromScale(mainCashItemSeries.GetValue(i, priceIndex));
                                break;
                        }

                        // The point carries the index, converted price, column 0 of the series at
                        // i and the isMaximum flag.
                        ticks.Add(new ChartStyles.ChartPoint(i, price, mainCashItemSeries.GetValue(i, 0), isMaximum));
                    }
                }
            }

            return ticks;
        }




        internal override void OnMouseMove(ChartHitMouseEventArgs e)
        {
            // The cursor changes only while the chart is in some mode: the draw cursor during
            // drawing, otherwise the move cursor.
            if (Chart.Mode != ChartMode.None)
            {
                Cursor.Current = (IsDrawingInProgress) ? DrawingTool.DrawCursor : DrawingTool.MoveCursor;
            }
        }

        internal override void OnMouseDown(ChartHitMouseEventArgs e)
        {
            // Only a left press outside drawing shows the grab cursor.
            if (e.Button == MouseButtons.Left && !IsDrawingInProgress)
            {
                Cursor.Current = Tool.GrabCursor;
            }
        }
    }
}
