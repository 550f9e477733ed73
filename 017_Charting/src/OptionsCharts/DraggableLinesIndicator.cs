/*
 * Draws vertical split lines at chart X values, each with two text labels, and lets the user drag
 * them with the mouse. A mouse-down within 10 pixels of a line captures it in dragElement. Each
 * move then converts the cursor X back to a value, clamps it against BoundaryValue according to
 * the line's LimitMode, stores it and raises LinesMoved. A mouse-up releases the line. Setting
 * BoundaryValue also pushes lines lying on the wrong side of it onto it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AppCore;
using Charting;
using com.TalnoNor.Trading.util;
using Localization;

namespace OptionsCharts
{
    public class DraggableLinesIndicator : ChartElement
    {
        private StringFormat textFormat;
        private Double _PlPoint;
        private List<SplitLine> _lines;
        private LineStyle _PlLineOutsideStyle;
        private Font _Font;

        /// <summary>
        /// Moving the boundary pulls Maximum lines below it up to it and Minimum lines above it
        /// down to it; e.g. boundary 50 moves a Maximum line at 40 to 50 and leaves a Minimum line
        /// at 30 alone. LinesMoved is not raised here.
        /// </summary>
        public Double BoundaryValue
        {
            get { return _PlPoint; }
            set
            {
                if (_PlPoint == value) return;  // No Difference no actions required by Drawing
                _PlPoint = value;

                foreach (SplitLine element in _lines)
                {
                    switch (element.LineType)
                    {
                        case LimitMode.Maximum:
                            if (_PlPoint > element.PlPoint) element.PlPoint = _PlPoint;
                            break;
                        case LimitMode.Minimum:
                            if (_PlPoint < element.PlPoint) element.PlPoint = _PlPoint;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Элементы подписей в две строки слева, сверху.
        /// </summary>
        public List<SplitLine> Lines
        {
            get { return _lines; }
            private set { _lines = value; }
        }

        public LineStyle SplitLineStyle
        {
            get { return _PlLineOutsideStyle; }
            set { _PlLineOutsideStyle = new LineStyle(value.Color, value.Style, value.Width); }
        }

        public Font LabelFont
        {
            get { return _Font; }
            set { _Font = value; }
        }

        /// <summary>
        /// Raised with the whole Lines list after every mouse move that repositions a captured
        /// line.
        /// </summary>
        public event Action<List<SplitLine>> LinesMoved;

        private void NotifyChanging()
        {
            if (LinesMoved != null) LinesMoved(Lines);
        }

        public DraggableLinesIndicator()
        {
            Lines = new List<SplitLine>();
            SplitLineStyle = new LineStyle(Color.Pink, 1, 1);
            textFormat = new StringFormat(StringFormatFlags.NoWrap);
            // Far alignment puts the end of the first label against the right side of its box,
            // next to the line.
            textFormat.Alignment = StringAlignment.Far;
            LabelFont = ThemeProvider.ThemeManager().Resources.Font_11_25px_regular;
        }

        /// <summary>
        /// Находит элемент таким координатам.
        /// </summary>
        private SplitLine GetElementByXPosition(Double fromScreenX, ChartCoordinates pConverter)
        {
            // Returns the first line, in list order, whose screen X is within 10 px of
            // fromScreenX, so of two close lines the earlier one wins; null when none is near.
            foreach (var element in Lines)
            {
                Double currentBorderCoords = pConverter.ValueToX((decimal)element.PlPoint, null); // Translate to screen values: double to pixels
                // Eсли мышь рядом с одной из линий
                if (Math.Abs(fromScreenX - currentBorderCoords) <= 10) return element;
            }
            return null;
        }

        /// <summary>
        /// Line being dragged; set by a hit on mouse-down and cleared on any mouse-up.
        /// </summary>
        SplitLine dragElement;
        Int32 dragOffset;

        public override Boolean ProcessMouseDown(ChartMouseEventArgs e)
        {
            if (e.Window == null) return false;

            dragElement = GetElementByXPosition(e.X, e.Window.Coordinates);

            if (dragElement != null)
            {
                dragOffset = e.X;

                return true;
            }
            return base.ProcessMouseDown(e);
        }

        public override Boolean ProcessMouseMove(ChartMouseEventArgs e)
        {
            if (dragElement != null && e.Window != null)
            {
                // Cursor X is converted back to a chart value; without a captured line the move
                // goes straight to the base class.
                Double screenDiff = (Double)e.Window.Coordinates.XToValue(e.X);
                switch (dragElement.LineType)
                {
                    case LimitMode.Maximum:
                        // A Maximum line cannot go below BoundaryValue and a Minimum line cannot
                        // go above it; e.g. with boundary 100 and cursor value 90, a Maximum line
                        // lands at 100.
                        if (screenDiff < BoundaryValue) screenDiff = BoundaryValue;
                        break;
                    case LimitMode.Minimum:
                        if (screenDiff > BoundaryValue) screenDiff = BoundaryValue;
                        break;
                }

                dragElement.PlPoint = screenDiff;
                NotifyChanging();
            }
            return base.ProcessMouseMove(e);
        }

        public override Boolean ProcessMouseUp(ChartMouseEventArgs e)
        {
            dragElement = null;
            return base.ProcessMouseUp(e);
        }

        internal override System.Windows.Forms.Cursor GetCursor(ChartMouseEventArgs e)
        {
            if (e.Window == null) return base.GetCursor(e);

            // The split cursor shows whenever the pointer is near a line, whether or not a drag is
            // in progress.
            SplitLine left = GetElementByXPosition(e.X, e.Window.Coordinates);
            if (left != null) return Cursors.VSplit;

            return Cursors.Default;
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, Object advParams = null)
        {
            Rectangle area = window.ContentRectangle;
            gr.SetClip(area); // Нельзя рисовать за пределами панели графика.

            for (Int32 i = 0; i < Lines.Count; i++)
            {
                using (Pen pen = Utils.CreatePen(SplitLineStyle.Color, SplitLineStyle.Width, SplitLineStyle.Style))
                using (SolidBrush brusch = new SolidBrush(SplitLineStyle.Color))
                {
                    // Despite its name, this holds the line's screen X, used for the vertical line
                    // and both labels.
                    Int32 yCoord = (Int32)window.Coordinates.ValueToX((decimal)Lines[i].PlPoint, null);
                    gr.DrawLine(pen, yCoord, area.Top, yCoord, area.Bottom);
                    Int32 topCoord = area.Top;
                    // Only the second line is checked against the first. When their label boxes
                    // overlap, its labels are moved down by the height of the label font.
                    if (i == 1)
                    {
                        // Уточняем координату области который будет выводится нам подпись через область, потмоу 
                        // что она будет мешаться невозможно будет разобрать подписи на самом пике.
                        Int32 p1 = (Int32)window.Coordinates.ValueToX((decimal)Lines[0].PlPoint, null);
                        // Width of this line's right-hand label plus a 4 px gap and half the pen
                        // width.
                        Int32 xOffset1 = SplitLineStyle.Width / 2 + 4 + (Int32)gr.MeasureString(Lines[i].SecondString, LabelFont).Width;
                        Int32 leftText = p1 + xOffset1;
                        Int32 rightText = yCoord + xOffset1;

                        // Tests whether the label spans of the two lines overlap; e.g. p1 = 200,
                        // yCoord = 230, width 1 and a 40 px label give xOffset1 = 44, and since
                        // 176 < 244 and 274 > 146, the labels drop by one font height.
                        if (yCoord - SplitLineStyle.Width / 2 - 54 < leftText && rightText > p1 - SplitLineStyle.Width / 2 - 54) topCoord += LabelFont.Height;
                    }

                    // The first label fills a box from the panel's left edge to 54 px left of the
                    // line, so the right-aligned text ends beside the line.
                    gr.DrawString(Lines[i].FirstString, LabelFont, brusch,
                        new Rectangle(area.Left, topCoord, yCoord - SplitLineStyle.Width / 2 - 54 - area.Left, area.Height), textFormat);
                    gr.DrawString(Lines[i].SecondString, LabelFont, brusch,
                        new Point(yCoord + SplitLineStyle.Width / 2 + 4, topCoord));
                }
            }

            // Clears the clip set at the start, so later elements can draw outside the content
            // area.
            gr.ResetClip();
        }
    }
}
