/*
 * Draws the column header strip and lets the user resize columns by dragging their right edges.
 * For each column renderer it draws the header text over the column's x range and a separator line
 * at its right edge. A left press on a resize handle records that column's width and right edge.
 * Each following move raises the column's Resized event with the width implied by the cursor, and
 * mouse up ends the drag. IsResizing and _activeRenderer carry this state between the three
 * handlers, and GetCursor shows a split cursor over handles or during a drag.
 */
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace App.Scalper.Rendering
{
    internal partial class HeaderRenderer : ScalperRendererBase
    {
        private Color _fontColor
        {
            get { return _fontPenColor; }
            set
            {
                _fontPenColor = value;
                if (_fontBrush != null)
                    _fontBrush.Dispose();
                _fontBrush = new SolidBrush(_fontPenColor);
            }
        }

        private Color _sepColor
        {
            get { return _sepPenColor; }
            set
            {
                _sepPenColor = value;
                if (_sepPen != null)
                    _sepPen.Dispose();
                _sepPen = new Pen(_sepPenColor);
            }
        }

        /// <summary>
        /// True from a press on a resize handle until the next mouse up; the move handler and
        /// GetCursor both depend on it.
        /// </summary>
        public bool IsResizing { get; private set; }

        public override void Draw(Graphics gr)
        {
            base.Draw(gr);

            foreach (ResizableBarBase renderer in _renderers)
            {
                // Columns with empty bounds get neither header text nor a separator.
                if (renderer._bounds.IsEmpty)
                    continue;

                if (!string.IsNullOrEmpty(renderer.HeaderText))
                    gr.DrawString(renderer.HeaderText, _font, _fontBrush, new Rectangle(renderer._bounds.X, _bounds.Y,
                        renderer._bounds.Width, _bounds.Height), _generalStringFormat);

                if (_sepPen != null)
                    gr.DrawLine(_sepPen, renderer._bounds.Right, _bounds.Top, renderer._bounds.Right, _bounds.Bottom);
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            _generalStringFormat = Utils.GeneralStringFormat;
            if (_font != null)
                _font.Dispose();
            // The previous font is disposed before a new one is built from the palette font.
            _font = new Font(ThemeManager.Current2().ThemePalette.Font_11_25px_regular, FontStyle.Regular);
            _fontColor = ThemeManager.Current2().ThemePalette.ScalperHeaderRendererFontColor;
            Color = ThemeManager.Current2().ThemePalette.ScalperHeaderRendererBackColor;
            _sepColor = ThemeManager.Current2().ThemePalette.ScalperHeaderRendererSeparatorColor;
        }

        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            // Presses outside the strip, presses with any button other than left, and presses
            // during a drag all go to the base handler.
            if (!_bounds.Contains(e.Location) || IsResizing || e.Button != MouseButtons.Left)
                return base.ProcessMouseDown(e);

            // The first resizable column whose handle lies under the cursor X wins; columns with
            // ResizeTempDisabled set are passed over.
            foreach (ResizableBarBase renderer in _renderers)
                if (renderer.IsResizable && !renderer.ResizeTempDisabled && renderer.IsOnResizeHandle(e.X))
                {
                    _activeRenderer = renderer;
                    break;
                }

            if (_activeRenderer == null)
                return base.ProcessMouseDown(e);

            IsResizing = true;
            // Width and right edge are captured at press time, so every move computes the new
            // width from the same starting point rather than from bounds that change as the drag
            // goes on.
            _activeRendererWidth = _activeRenderer._bounds.Width;
            _activeRendererRight = _activeRenderer._bounds.Right;

            return true;
        }

        public override bool ProcessMouseMove(MouseEventArgs e)
        {
            // Moves are handled here only during a drag, and then even after the cursor leaves the
            // strip.
            if (!_bounds.Contains(e.Location) && !IsResizing)
                return base.ProcessMouseMove(e);
            if(!IsResizing)
                return base.ProcessMouseMove(e);

            int x = e.X;
            // Only the left side is clamped, so dragging past the strip's left edge stops
            // shrinking the column there.
            if (e.X < _bounds.Left)
                x = _bounds.Left;

            // For example, with width 80 and right edge 200 at press time, a cursor at 230 gives
            // dx 30 and a requested width of 110, while a cursor at 170 gives 50.
            int dx = x - _activeRendererRight;

            // The new width is only requested through the event; this renderer does not change the
            // column's bounds itself.
            _activeRenderer.RaiseResized(new ResizeEventArgs(_activeRenderer, _activeRendererWidth + dx));
            return true;
        }

        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            if (!IsResizing)
                return base.ProcessMouseUp(e);

            // Mouse up ends the drag wherever it happens and clears the column, so the next press
            // searches again.
            IsResizing = false;
            _activeRenderer = null;
            return true;
        }

        public override Cursor GetCursor(Point location)
        {
            if (!_bounds.Contains(location))
                return base.GetCursor(location);

            // During a drag the split cursor stays even when the cursor is not over any handle.
            if (IsResizing)
                return Cursors.VSplit;

            ResizableBarBase renderer = null;
            foreach (ResizableBarBase ren in _renderers)
            {
                if (ren.IsResizable && !ren.ResizeTempDisabled && ren.IsOnResizeHandle(location.X))
                {
                    renderer = ren;
                    break;
                }
            }

            if (renderer != null)
                return Cursors.VSplit;

            return base.GetCursor(location);
        }

        public HeaderRenderer()
        {
            _renderers = new List<ResizableBarBase>();
        }
    }
}
