/*
 * Shows a drop-down list of the tools held by a ButtonedToolBase next to its button and handles
 * mouse input while the list is open. Show subscribes to the tool's Closed event and makes the
 * overlay visible; Hide unsubscribes and releases the owning MouseTradingRenderer. Mouse down
 * records a drag origin. Moving more than 20 px from it starts dragging a tool that allows it, and
 * when the pointer enters the renderer's bounds the drag goes to BeginDrag and the list hides.
 * Hovering moves the highlight, and a click outside the list closes it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Localization;

namespace App.Scalper.Rendering
{
    internal class VisualTradingOverlay : ScalperRendererBase
    {
        public VisualTradingOverlay()
        {
            _collapseButton = true;
            // The overlay stays hidden until Show is given a ButtonedToolBase.
            _visible = false;
        }

        /// <summary>
        /// While true, Draw skips the labelled button drawn at the pointer.
        /// </summary>
        private bool _collapseButton;

        private MouseTradingRenderer _scalperRend;

        private Rectangle _traidingToolRect;

        private ButtonedToolBase _visTrading;

        private VisualToolBase _active;

        private Rectangle _tool_collapseRect;

        private SolidBrush _cell4Brush;

        private SolidBrush _cell6Brush;

        private Point _ptDrag;

        private VisualToolBase _dragItem;

        private Point _ptMoving;

        private Cursor _dragCursor;

        private Brush _collapseBtnBrush;

        private Font _collapseBtnFont;

        private string _collapseBtnText;

        /// <summary>
        /// The old tool's handler is removed first, so only one Closed subscription exists at a
        /// time. If the new tool is not a ButtonedToolBase, _visTrading becomes null and the method
        /// returns without changing visibility, so Draw stops at its null check.
        /// </summary>
        public void Show(MouseTradingRenderer traidingToolsRenderer, VisualToolBase tradingTool, Rectangle tradingToolRect)
        {
            if (_visTrading != null)
                _visTrading.Closed -= Hide;

            _visTrading = tradingTool as ButtonedToolBase;
            if (_visTrading == null)
                return;

            _scalperRend = traidingToolsRenderer;
            _traidingToolRect = tradingToolRect;

            // Drag state is cleared so a newly opened list does not carry on an earlier drag.
            _visTrading.Closed += Hide;
            _ptDrag = Point.Empty;
            _dragItem = null;
            _visible = true;
        }

        public void Hide()
        {
            if (_visTrading != null)
            {
                _visTrading.Closed -= Hide;
            }

            _visible = false;
            // After this the mouse handlers return at their _visible check, so none of them
            // reaches the cleared renderer.
            _scalperRend = null;
        }

        public override void Draw(Graphics gr)
        {
            base.Draw(gr);

            if (!_collapseButton)
            {
                var size = gr.MeasureString(_collapseBtnText, _collapseBtnFont);

                var collapseBtnRect = new Rectangle(_ptMoving.X + 5, _ptMoving.Y + 5,
                    (int)Math.Floor(size.Width) + 10, (int)Math.Floor(size.Height));

                AppContext2.ThemeManager.DrawEmbeddedButton(gr, _collapseBtnBrush, null, collapseBtnRect, null,
                    AdvancedButtonGroupLocation.NONE, true, 7);

                gr.DrawString(_collapseBtnText, _collapseBtnFont, Brushes.White, collapseBtnRect,
                    Utils.CenterStringFormat);
            }

            if (!_visible) return;

            if (_visTrading == null) return;

            var rendererPars = new DrawContext { Mode = DrawMode.ListTools };

            // While dragging, only the dragged tool is drawn, 200 px wide at the pointer, in place
            // of the list.
            if (_dragItem != null)
            {
                var movebleToolRect = new Rectangle(_ptMoving.X, _ptMoving.Y, 200, _traidingToolRect.Height);

                _dragItem.Draw(gr, movebleToolRect, rendererPars);

                return;
            }

            // Example: 3 tools with 20 px rows give 3 * 21 + 1 + 6 = 70. The extra 6 px leave room
            // for the pointer tip, so the painted list is 64 px high.
            int height = _visTrading.Count * (_traidingToolRect.Height + 1) + 1 + 6;

            Rectangle normalizeRect = new Rectangle(_traidingToolRect.X, _traidingToolRect.Bottom, 200, height);

            // The 200 px list lines up its left edge with the button unless that would pass the
            // right edge of the bounds; then it lines up its right edge with the button's.
            int left = _visTrading.ButtonRect.X + 200 < _Bounds.Right
                ? _visTrading.ButtonRect.X
                : _visTrading.ButtonRect.Right - 200;

            int top;
            int tipTop;
            bool tipDirection; //true - to the top, false - to the bottom
            // The list opens below the button, 6 px down to leave room for the tip, when it ends
            // above _Bounds.Bottom. Otherwise it opens above, ending 6 px over the button's top.
            if (_visTrading.ButtonRect.Bottom + height < _Bounds.Bottom)
            {
                tipTop = top = _visTrading.ButtonRect.Bottom + 6;
                tipDirection = true;
            }
            else
            {
                top = _visTrading.ButtonRect.Top - height;
                tipTop = _visTrading.ButtonRect.Top - 1;
                tipDirection = false;
            }


            Rectangle normRect = new Rectangle(left, top, normalizeRect.Width, normalizeRect.Height - 6);
            // The background brush follows the renderer's RendererType: Left uses _cell4Brush, and
            // any other value uses _cell6Brush.
            var innrerRowBrush = _scalperRend.RendererType == ScalperMetrics.MorganLocation.Left
                ? _cell4Brush
                : _cell6Brush;

            gr.FillRectangle(innrerRowBrush, normRect);


            // This rectangle, 1 px inside the background, is the hit area for GetToolByLoc and
            // ProcessMouseClick, so clicks on the 1 px border count as outside.
            _tool_collapseRect = new Rectangle(normRect.X + 1, normRect.Y + 1, normRect.Width - 2, normRect.Height - 2);

            _visTrading.DrawInnerTools(gr, _tool_collapseRect, _traidingToolRect.Height, rendererPars);

            gr.SmoothingMode = SmoothingMode.AntiAlias;

            // The triangle is 10 px wide and 6 px tall. Its apex points up at the button when the
            // list is below it and down when the list is above.
            gr.FillPolygon(innrerRowBrush, new Point[] {
                new Point(_visTrading.ButtonRect.X + 3, tipDirection ? tipTop : tipTop - 6),
                new Point(_visTrading.ButtonRect.X + 8, tipDirection ? tipTop - 6 : tipTop),
                new Point(_visTrading.ButtonRect.X + 13, tipDirection ? tipTop : tipTop - 6)});

            // Smoothing is reset so later drawing on the same Graphics is not antialiased.
            gr.SmoothingMode = SmoothingMode.Default;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            // Both brushes are disposed and rebuilt on every theme change. The button brush and
            // font come from the theme and are not disposed here.
            if (_cell4Brush != null) _cell4Brush.Dispose();
            _cell4Brush = new SolidBrush(Color.FromArgb(83, 167, 255));

            if (_cell6Brush != null) _cell6Brush.Dispose();
            _cell6Brush = new SolidBrush(Color.FromArgb(250, 88, 88));

            _collapseBtnBrush = WidgetKit.Palette.ButtonBrush;

            _collapseBtnFont = AppContext2.ThemeManager.Current2().ThemePalette.Font_9px_regular;

            _dragCursor = AppContext2.ImageLoader.LoadCursor("p_visual_trading.cursor-move-active.png", 0, 0);
        }

        public override void Localize()
        {
            base.Localize();

            _collapseBtnText = Localizer.Get("chart.visualTrading.Invalid price");
        }

        public override bool ProcessMouseMove(MouseEventArgs e)
        {
            if (!_visible) return false;

            _ptMoving = e.Location;

            // A drag starts only when the mouse went down on a tool row, the pointer has moved
            // more than 20 px, and that tool's AllowDrag is set.
            if (_dragItem == null && !_ptDrag.IsEmpty && GetDistance(_ptDrag, e.Location) > 20)
            {
                VisualToolBase mtool = GetToolByLoc(_ptDrag);

                if (mtool != null && mtool.AllowDrag)
                {
                    _dragItem = mtool;
                    _dragItem.State = ToolButtonState.Normal;
                }
            }

            // Once the dragged tool reaches the renderer's bounds, BeginDrag takes over and the
            // overlay hides; until then the overlay keeps drawing the tool at the pointer.
            if (_dragItem != null && _scalperRend._Bounds.Contains(e.Location))
            {
                _scalperRend.BeginDrag(_dragItem);

                Hide();

                return true;
            }
            if (_dragItem == null)
            {
                VisualToolBase mtool = GetToolByLoc(e.Location);

                // Only a change of hovered tool resets the previous one and calls SetHoverTool.
                // Moving within the same row, or off the list, keeps the current highlight.
                if (mtool != null && !ReferenceEquals(_active, mtool))
                {
                    if (_active != null)
                        _active.State = ToolButtonState.Normal;

                    _active = mtool;
                    mtool.State = ToolButtonState.Mouseover;

                    _scalperRend.SetHoverTool(_active);
                }
            }

            // Every move is consumed while the overlay is visible.
            return true;
        }

        public override bool ProcessMouseClick(MouseEventArgs e)
        {
            if (!_visible) return false;

            // A click outside the tool list closes it and is consumed.
            if (!_tool_collapseRect.Contains(e.Location))
            {
                Hide();
                return true;
            }

            VisualToolBase mtool = GetToolByLoc(e.Location);

            if (mtool != null && mtool.State == ToolButtonState.Mouseover)
            {
                // The point is made relative to the list, the same way GetToolByLoc does it,
                // before being passed to the tool's button handlers.
                Point newLocation = new Point(e.X - _tool_collapseRect.Left, e.Y - _tool_collapseRect.Top);

                //обработка нажатия на крестик
                if (mtool.ProcessButtonXClick(newLocation, _tool_collapseRect.Width,
                    _scalperRend._outerRowHeight))
                { return true; }

                //обработка дополнительно панели инструмента
                if (mtool.ProcessAdditionalButtonClick(newLocation, _tool_collapseRect,
                    _scalperRend._outerRowHeight) != null)
                { return true; }

            }

            // A click on a tool that neither button handler takes is not consumed.
            return false;
        }

        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            // The origin is recorded even while hidden; moves while hidden return before they use
            // it.
            _ptDrag = e.Location;
            return false;
        }

        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            if (!_visible) return false;

            _ptDrag = Point.Empty;

            // Releasing a drag that never reached the renderer's bounds drops the tool and closes
            // the list.
            if (_dragItem != null)
            {
                _dragItem = null;

                Hide();
            }

            return true;
        }

        /// <summary>
        /// Leaving the control always closes an open list.
        /// </summary>
        public override bool ProcessMouseLeave(EventArgs e)
        {
            if (_visible)
            {
                Hide();
                return true;
            }

            return false;
        }

        public override Cursor GetCursor(Point location)
        {
            if (_visible && _dragItem != null)
                return _dragCursor;

            return base.GetCursor(location);
        }


        #region PRIVATE

        private VisualToolBase GetToolByLoc(Point eLocation)
        {
            if (!_tool_collapseRect.Contains(eLocation)) return null;

            Point newLoc = new Point(eLocation.X - _tool_collapseRect.Left, eLocation.Y - _tool_collapseRect.Top);

            // Row index comes from integer division by the tool height plus the 1 px gap. Points
            // outside the list return null.
            int index = newLoc.Y / (_traidingToolRect.Height + 1);

            // Example: with 20 px tools, y 45 inside the list gives 45 / 21 = 2, the third tool.
            // This check rejects rows past the last tool.
            if (index >= _visTrading.Count || index < 0) return null;

            return _visTrading.GetToolByIndex(index);
        }

        /// <summary>
        /// Euclidean distance truncated to whole pixels; ProcessMouseMove compares it with its 20
        /// px drag threshold.
        /// </summary>
        public static int GetDistance(Point a, Point b)
        {
            int dx = b.X - a.X;
            int dy = b.Y - a.Y;
            return (int)Math.Sqrt((dx * dx) + (dy * dy));
        }

        #endregion
    }
}
