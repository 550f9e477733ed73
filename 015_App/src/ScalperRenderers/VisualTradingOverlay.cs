/*
 * A chart overlay that shows the tools of an icon tool group as a pop-up list next to the group's
 * icon, and lets the user hover, click or drag the tools inside it. AttachTool turns the overlay
 * on for one IconTool and subscribes to its OnComplete event. DetachTool turns it off and can be
 * reached from completion, a click outside the list, the mouse leaving, a drag released early, or
 * a drag reaching the chart. Draw lays out the pop-up and stores its inner area in toolsArea,
 * which the mouse handlers then use to map a point to a tool row. A press followed by more than 20
 * px of movement turns the pressed tool into a dragged tool, which is handed to the owning
 * MouseTradingRenderer once the pointer enters that renderer's bounds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Core2;
using Resources;
using Scalper;
using ToolState = Scalper.ToolState;
namespace ScalperRenderers
{
    internal partial class VisualTradingOverlay : RendererBase
    {
        /// <summary>
        /// Renderer that attached the current group. It supplies the buy/sell type, the theme flag
        /// and drag handling, and it is set to null on detach.
        /// </summary>
        private MouseTradingRenderer toolsRenderer;
        /// <summary>
        /// Rectangle of one tool row. Its height sets the row pitch in both drawing and
        /// hit-testing.
        /// </summary>
        private Rectangle toolRect;
        private IconTool activeToolGroup;
        private BaseTradingTool hoveredTool;
        /// <summary>
        /// Inner area of the pop-up from the last Draw. Hit-testing uses whatever was last drawn
        /// here.
        /// </summary>
        private Rectangle toolsArea;
        private SolidBrush buyBrush;
        private SolidBrush sellBrush;
        /// <summary>
        /// Where the last mouse button went down. Point.Empty means no press is in progress.
        /// </summary>
        private Point mouseDownLocation;
        private BaseTradingTool draggedTool;
        private Point mouseLocation;
        private Cursor dragCursor;
        /// <summary>
        /// While false, Draw shows the invalid-price message next to the cursor, whether or not a
        /// group is attached.
        /// </summary>
        private bool isPriceValid;
        private Brush panelBackground;
        private Font messageFont;
        private string invalidPriceText;
        /// <summary>
        /// Whether a group is attached. Every mouse handler except ProcessMouseDown returns false
        /// while this is false.
        /// </summary>
        private bool isActive;

        public VisualTradingOverlay()
        {
            isPriceValid = true;
            isActive = false;
        }
        /// <summary>
        /// Ignores any tool that is not an IconTool. Resets the press and drag state so a gesture
        /// from the previous group cannot carry over.
        /// </summary>
        public void AttachTool(MouseTradingRenderer traidingToolsRenderer, BaseTradingTool tradingTool, Rectangle tradingToolRect)
        {
            IconTool group = tradingTool as IconTool;
            if (group == null)
            {
                return;
            }
            if (activeToolGroup != null)
            {
                activeToolGroup.OnComplete -= DetachTool;
            }
            activeToolGroup = group;
            toolsRenderer = traidingToolsRenderer;
            toolRect = tradingToolRect;
            // Subscribed here and removed in DetachTool or by the next attach, so a tool never
            // keeps the handler after another one is shown.
            activeToolGroup.OnComplete += DetachTool;
            mouseDownLocation = Point.Empty;
            draggedTool = null;
            isActive = true;
        }
        /// <summary>
        /// Leaves activeToolGroup and toolsArea as they are, so only isActive stops drawing and
        /// input. The renderer reference is cleared until the next attach.
        /// </summary>
        public void DetachTool()
        {
            if (activeToolGroup != null)
            {
                activeToolGroup.OnComplete -= DetachTool;
            }
            isActive = false;
            toolsRenderer = null;
        }
        public override void Draw(Graphics gr)
        {
            base.Draw(gr);
            if (!isPriceValid)
            {
                SizeF st = gr.MeasureString(invalidPriceText, messageFont);
                // The message box sits 5 px right of and below the cursor and is 10 px wider than
                // the measured text.
                Rectangle RectForString = new Rectangle(mouseLocation.X + 5, mouseLocation.Y + 5, (int)Math.Floor(st.Width) + 10, (int)Math.Floor(st.Height));
                ThemeManager.DrawButtonFrame(gr, panelBackground, null, RectForString, null, AdvancedButtonGroupLocation.Left, true, 7);
                gr.DrawString(invalidPriceText, messageFont, Brushes.White, RectForString, RenderResources.TopCenter);
            }
            if (!isActive)
            {
                return;
            }
            if (activeToolGroup == null)
            {
                return;
            }
            DrawOptions NoFillState = new DrawOptions
            {
                DrawStyle = ToolDrawStyle.DesignTool
            };
            //нарисовать только себя
            if (draggedTool != null)
            {
                // While a drag is in progress it replaces the pop-up, and the tool follows the
                // cursor at the row height of toolRect.
                Rectangle rectOnlyForTool = new Rectangle(mouseLocation.X, mouseLocation.Y, 200, toolRect.Height);
                draggedTool.Draw(gr, rectOnlyForTool, NoFillState);
                return;
            }
            // Pop-up height is one row per tool plus a 1 px gap each, a 1 px border, and 6 px for
            // the arrow. For example, 3 tools with 20 px rows give 3 × 21 + 1 + 6 = 70.
            int heightTools = activeToolGroup.Count * (toolRect.Height + 1) + 1 + 6;
            Rectangle rect = new Rectangle(toolRect.X, toolRect.Bottom, 200, heightTools);
            // Aligned to the icon's left edge unless the 200 px pop-up would go past the overlay's
            // right edge; in that case it is aligned to the icon's right edge.
            int X = activeToolGroup.ToolLocationOnScreen.X + 200 < Bounds.Right ? activeToolGroup.ToolLocationOnScreen.X : activeToolGroup.ToolLocationOnScreen.Right - 200;
            int Y;
            int arrowY;
            bool arrowUp;
            // Opens below the icon with an upward arrow when it ends above the overlay's bottom
            // edge; otherwise it opens above the icon with a downward arrow.
            if (activeToolGroup.ToolLocationOnScreen.Bottom + heightTools < Bounds.Bottom)
            {
                Y = arrowY = activeToolGroup.ToolLocationOnScreen.Bottom + 6;
                arrowUp = true;
            }
            else
            {
                Y = activeToolGroup.ToolLocationOnScreen.Top - heightTools;
                arrowY = activeToolGroup.ToolLocationOnScreen.Top - 1;
                arrowUp = false;
            }
            // The 6 px kept for the arrow is taken off the filled body.
            Rectangle rectArea = new Rectangle(X, Y, rect.Width, rect.Height - 6);
            // RendererType 0 uses the blue buy brush and any other value uses the red sell brush.
            SolidBrush BrushArea = toolsRenderer.RendererType == 0 ? buyBrush : sellBrush;
            gr.FillRectangle(BrushArea, rectArea);
            // Stored for hit-testing. The 1 px inset leaves a frame of the fill colour around the
            // rows.
            toolsArea = new Rectangle(rectArea.X + 1, rectArea.Y + 1, rectArea.Width - 2, rectArea.Height - 2);
            activeToolGroup.DrawInnerTools(gr, toolsArea, toolRect.Height, NoFillState);
            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // A triangle 10 px wide, from 3 to 13 px right of the icon's left edge, with its tip 6
            // px from its base and pointing toward the icon.
            gr.FillPolygon(BrushArea, new Point[]{new Point(activeToolGroup.ToolLocationOnScreen.X + 3, arrowUp ? arrowY : arrowY - 6), new Point(activeToolGroup.ToolLocationOnScreen.X + 8, arrowUp ? arrowY - 6 : arrowY), new Point(activeToolGroup.ToolLocationOnScreen.X + 13, arrowUp ? arrowY : arrowY - 6) });
            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
        }
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Each brush is disposed before it is replaced, so repeated theme changes do not pile
            // up GDI objects.
            buyBrush?.Dispose();
            buyBrush = new SolidBrush(Color.FromArgb(83, 167, 255));
            sellBrush?.Dispose();
            sellBrush = new SolidBrush(Color.FromArgb(250, 88, 88));
            panelBackground = ToolInfoFormatter.PopupLabelBackground;
            messageFont = AppContext2.Instance.GetFonts().GetBoldFont();
            dragCursor = Assets.ImageCache.yh("p_visual_trading.cursor-move-active.png", 0, 0);
        }

        public override void Localize()
        {
            base.Localize();
            invalidPriceText = Localization2.Translate("chart.visualTrading.Invalid price");
        }

        /// <summary>
        /// Tracks the cursor, turns a press into a drag, and updates the hover state. While active
        /// it returns true on every move, so the pop-up takes all mouse moves.
        /// </summary>
        public override bool ProcessMouseMove(MouseEventArgs e)
        {
            if (!isActive)
            {
                return false;
            }
            mouseLocation = e.Location;
            // A drag starts only after the pointer is more than 20 px from the press point, and
            // only if the pressed tool allows dragging.
            if (draggedTool == null && !mouseDownLocation.IsEmpty && GetDistance(mouseDownLocation, e.Location) > 20)
            {
                //трансформация в переносимый инструмент, перемещение курсором мыши
                BaseTradingTool pulled = GetToolByLocation(mouseDownLocation);
                if (pulled != null && pulled.AllowDrag)
                {
                    draggedTool = pulled;
                    // The pulled tool drops its hover look before it is dragged.
                    draggedTool.State = ToolState.Idle;
                }
            }
            // Once the dragged tool reaches the chart renderer's bounds, that renderer takes over
            // the drag and the pop-up closes. draggedTool stays set until the next attach clears
            // it.
            if (draggedTool != null && toolsRenderer.Bounds.Contains(e.Location))
            {
                //переносим перетягиваемый элемент в рабочую область чарта
                toolsRenderer.StartDrag(draggedTool);
                DetachTool();
                return true;
            }
            //Не перетаскиваемый элемент
            if (draggedTool == null)
            {
                BaseTradingTool tool = GetToolByLocation(e.Location);
                // Hover changes only when a different tool is under the cursor. Moving off all
                // rows keeps the last hovered tool.
                if (tool != null && hoveredTool != tool)
                {
                    if (hoveredTool != null)
                    {
                        hoveredTool.State = ToolState.Idle;
                    }
                    hoveredTool = tool;
                    tool.State = ToolState.MouseOver;
                    toolsRenderer.SetHoverTool(hoveredTool);
                }
                return true;
            }
                return true;
        }

        /// <summary>
        /// A click outside the tool rows closes the pop-up and is consumed. Inside the rows, only a
        /// tool already in the MouseOver state gets the click, in coordinates local to toolsArea,
        /// and its X button is tried before its additional button.
        /// </summary>
        public override bool ProcessMouseClick(MouseEventArgs e)
        {
            if (!isActive)
            {
                return false;
            }
            if (!toolsArea.Contains(e.Location))
            {
                DetachTool();
                return true;
            }
            BaseTradingTool tool = GetToolByLocation(e.Location);
            if (tool != null && tool.State == ToolState.MouseOver)
            {
                Point pointToolLocalPosition = new Point(e.X - toolsArea.Left, e.Y - toolsArea.Top);

                if (tool.ProcessButtonXClick(pointToolLocalPosition, toolsArea.Width, toolsRenderer.IsDarkTheme))
                {
                    return true;
                }
                if (tool.ProcessAdditionalButtonClick(pointToolLocalPosition, toolsArea, toolsRenderer.IsDarkTheme) != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Records the press even while inactive, and always returns false so the event is not
        /// claimed.
        /// </summary>
        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            mouseDownLocation = e.Location;
            return false;
        }

        /// <summary>
        /// Releasing the button ends any press. A drag that never reached the chart also closes the
        /// pop-up here.
        /// </summary>
        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            if (!isActive)
            {
                return false;
            }
            mouseDownLocation = Point.Empty;
            if (draggedTool != null)
            {
                draggedTool = null;
                DetachTool();
                return true;
            }
            return true;
        }

        /// <summary>
        /// The mouse leaving closes an active pop-up.
        /// </summary>
        public override bool ProcessMouseLeave(EventArgs e)
        {
            if (isActive)
            {
                DetachTool();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the move cursor only while a drag is in progress and the overlay is active.
        /// </summary>
        public override Cursor GetCursor(Point location)
        {
            if (isActive && draggedTool != null)
            {
                return dragCursor;
            }
            return base.GetCursor(location);
        }

        /// <summary>
        /// Returns null outside toolsArea or past the last row. For example, with 20 px rows a
        /// local y of 45 gives row 45 / 21 = 2.
        /// </summary>
        private BaseTradingTool GetToolByLocation(Point eLocation)
        {
            if (!toolsArea.Contains(eLocation))
            {
                return null;
            }
            Point pointToolLocalPosition = new Point(eLocation.X - toolsArea.Left, eLocation.Y - toolsArea.Top);
            // Row index from the vertical offset; each row is the tool height plus a one-pixel gap.
            int ind = pointToolLocalPosition.Y / (toolRect.Height + 1);
            if (ind < activeToolGroup.Count && ind >= 0)
            {
                return activeToolGroup.GetToolByIndex(ind);
            }
            return null;
        }

        /// <summary>
        /// Straight-line distance cut down to an int. For example, (0,0) to (3,4) gives 5.
        /// </summary>
        public static int GetDistance(Point a, Point b)
        {
            int dY = b.X - a.X;
            int dX = b.Y - a.Y;
            return (int)Math.Sqrt(dX * dX + dY * dY);
        }
    }
}
