/*
 * Chart tool that, while _enableSettings is on, lets the user drag a rectangle with the left
 * button and then selects the drawing tools inside it. ProcessMouseDown records the start point
 * and the window under it, and ProcessMouseMove grows the rectangle and requests repaints. Draw
 * shows the rectangle clipped to that window, and ProcessMouseUp selects the tools in it and
 * clears it.
 */
using System.Windows.Forms;
using System.Drawing;
using Charting;

namespace App.CumulativeCharts
{
    public partial class RectangleSelectTool : ChartIndicatorBase
    {
        private AdvancedChartControl _chart;

        private bool _drawBorder;

        /// <summary>
        /// The drag rectangle in window pixels; its width and height are the offset from the start
        /// point and may be negative.
        /// </summary>
        private Rectangle _bordRect;

        /// <summary>
        /// The window where the drag began; clipping and selection use it even if the mouse leaves
        /// it.
        /// </summary>
        private ChartWindow _zoomer;

        private Brush _borderFill;

        private Pen _borderPen;

        public RectangleSelectTool(AdvancedChartControl chart)
        {
            _chart = chart;

            _bordRect = Rectangle.Empty;

            ThemeChanged();
        }

        private void SelectInRegion()
        {
            if (_zoomer != null && _zoomer.Tools != null)
            {
                _zoomer.Tools.SelectToolsInRect(ChartDrawingUtils.NormalizeRect(_bordRect));
            }
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            ChartWindow w = _chart.FindWindowAtPoint3(e.Location);

            if (_enableSettings && e.Button == MouseButtons.Left && w != null)
            {
                // Only the start point is set here; the size comes from the next mouse move.
                _drawBorder = true;

                _bordRect.X = e.X;
                _bordRect.Y = e.Y;

                _zoomer = w;

               return true;
            }

            return base.ProcessMouseDown(e);
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            if (_enableSettings && _drawBorder)
            {
                // Dragging left or up gives negative sizes: start (100,50) and mouse (60,80) give
                // -40 and 30. NormalizeRect is applied before drawing and selecting.
                _bordRect.Width = e.X - _bordRect.X;
                _bordRect.Height = e.Y - _bordRect.Y;
                e.needUpdate = true;
            }

            // The move is always passed on to the base class, even while dragging.
            return base.ProcessMouseMove(e);
        }

        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            // The drag ends on any mouse up, but tools are selected only on a left-button up with
            // the tool enabled.
            bool wasDrawing = _drawBorder;
            _drawBorder = false;

            if (_enableSettings && wasDrawing && e.Button == MouseButtons.Left)
            {
                SelectInRegion();
                _bordRect = Rectangle.Empty;
            }

            return base.ProcessMouseUp(e);
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            // The rectangle is drawn only during a drag, clipped to the window where the drag
            // started.
            if (_enableSettings && _drawBorder && _zoomer != null)
            {
                gr.SetClip(_zoomer.ClientRectangle);

                Rectangle r = ChartDrawingUtils.NormalizeRect(_bordRect);

                gr.DrawRectangle(_borderPen, r);
                gr.FillRectangle(_borderFill, r);

                gr.ResetClip();
            }

            base.Draw(gr, window, windowsContainer, advParams);
        }

        public override void Dispose()
        {
            _chart = null;
            
            base.Dispose();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // The pen and brush come from the active theme, and this class doesn't dispose them.
            _borderPen = ThemeManager.Instance.ActiveTheme.Brushes.ChartToolSelectorRectPen;
            _borderFill = ThemeManager.Instance.ActiveTheme.Brushes.ChartToolSelectorRectBrush;
        }

        /// <summary>
        /// Returns a cross cursor over any window's client area while enabled, and null elsewhere.
        /// </summary>
        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            if (_enableSettings)
            {
                foreach (ChartWindow w in _chart.WindowsContainer.Windows)
                {
                    if (w.ClientRectangle.Contains(e.Location))
                    {
                        return Cursors.Cross;
                    }
                }
            }

            return null;
        }

        #region Fields

        protected internal bool _enableSettings;

        #endregion
    }
}
