/*
 * Shows the tools of one toolbar group in a single shared popup window, drawn as 30-pixel rows
 * with an icon and a translated name. DrawingToolbar calls ShowFor with the pressed button, its
 * processor and its dock side. OnPaint then measures the labels, resizes the window to fit them
 * and moves it beside the button. Moving the pointer picks the highlighted row, and a left release
 * applies that tool, makes it the group button's action and hides the popup; clicks outside the
 * window and one window message also hide it. DrawingToolbarButton holds each tool's action, image
 * paths, bitmaps and tooltip key, reloaded from the processor's state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using Charting;
using Controls2;
using Core2;
using Instruments2;
using Resources;
using Region = System.Drawing.Region;

namespace OrderEntry2
{
    public partial class DrawingsPopupForm : AdvancedControls.AdvancedPopupForm, IThemeable
    {
        /// <summary>
        /// Reads the model through the owner button's Tag, so ShowFor must set OwnerButton before
        /// any painting or mouse handling.
        /// </summary>
        private DrawingToolbarButton OwnerItem
        {
            get { return OwnerButton.Tag as DrawingToolbarButton; }
        }

        /// <summary>
        /// The constructor is private so that the Lazy in the static constructor creates the only
        /// instance, which is reached through Instance.
        /// </summary>
        private DrawingsPopupForm()
        {
            CloseOnDeactivate = false;
            KeepOnTop = true;
            ThemeChanged();
        }

        public static DrawingsPopupForm Instance
        {
            get { return instance.Value; }
        }

        public void ShowFor(ToolStripButton topButton, ChartActionProcessor processor, DockStyle dockStyle)
        {
            OwnerButton = topButton;
            // Setting -1 makes OnPaint measure the new group's labels from scratch instead of
            // keeping the previous group's width.
            maxTextWidth = -1;
            currentDock = dockStyle;
            chartProcessor = processor;
            // This first placement uses the current size, which may still be the previous group's;
            // OnPaint places the window again after resizing.
            var p = GetPopupLocation(OwnerButton, this, 2);
            ShowForm(p, null);
        }

        /// <summary>
        /// Draws one 30-pixel row starting at currentCoord and returns the top of the next row. The
        /// icon is at x 5, the label at x 45 and 7 pixels down, and the row is highlighted when it
        /// is the active item. It also widens maxTextWidth to the widest label seen. Example: a row
        /// drawn at 60 returns 90.
        /// </summary>
        private int DrawItem(Graphics gr, DrawingToolbarButton item, int currentCoord)
        {
            var currentActive = item == activeItem;
            var img = currentActive ? item.HoverImage : item.NormalImage;

            var currentRect = new Rectangle(0, currentCoord, Width, 30);
            if (currentActive)
            {
                gr.FillRectangle(hoverBackgroundBrush, currentRect);
            }

            if (img != null)
            {
                gr.DrawImage(img, new Rectangle(5, currentCoord, 30, 30));
            }

            var text = Localization2.Translate(item.TooltipKey);
            var textSize = gr.MeasureString(text, AppContext2.Instance.GetFonts().GetDefaultFont());
            if (textSize.Width > maxTextWidth)
            {
                maxTextWidth = (int) textSize.Width;
            }
            
            var brush = currentActive ? hoverForegroundBrush : defaultForegroundBrush;
            gr.DrawString(text, AppContext2.Instance.GetFonts().GetDefaultFont(), brush, new Point(45, currentCoord + 7));

            return currentCoord + 30;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The region is reset to the full client area on each paint.
            Region = new Region(ClientRectangle);

            using (var bgBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.DrawingToolsToolBar_DefaultBackgroundColor))
            {
                e.Graphics.FillRectangle(bgBrush, ClientRectangle);
            }

            var currentCoord = 0;
            foreach (var toolbarButton in OwnerItem.Items)
            {
                currentCoord = DrawItem(e.Graphics, toolbarButton, currentCoord);
            }

            // Width is the widest label plus the 45-pixel text start and 10 pixels of space on the
            // right; height is 30 per row. Example: four tools with a widest label of 120 give a
            // size of 175 by 120.
            var targetSize = new Size(maxTextWidth + 45 + 10, currentCoord);
            if (Size != targetSize)
            {
                Size = targetSize;
            }

            // The window is placed again after resizing, because whether it flips to the near side
            // depends on its size.
            Location = GetPopupLocation(OwnerButton, this, 2);
            UpdateBounds();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Rows are 30 pixels tall, so a Y of 65 gives index 2, the third row; a point below
            // the last row returns early.
            var itemIndex = e.Location.Y / 30;

            try
            {
                if (OwnerItem.Items.Count <= itemIndex)
                {
                    return;
                }

                var newActive = OwnerItem.Items[itemIndex];
                // Repainting only when the row changes avoids a redraw on every pixel of movement.
                if (activeItem != newActive)
                {
                    activeItem = newActive;
                    Refresh();
                }

                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                // The log has no protocol-message kind (OrderTypes.QuoteField2); these are plain information entries.
                Utils.Log("AdvancedChartDrawingsPopupForm", "OnMouseMove::Exception::" + ex.Message,
                    OrderTypes.QuoteField2.Info);
                Utils.Log("AdvancedChartDrawingsPopupForm", "OnMouseMove::itemIndex::" + itemIndex,
                    OrderTypes.QuoteField2.Info);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The flag is cleared by the first release that sees it, so only that one release is
            // ignored.
            if (eventAlreadyProcessedInParent)
            {
                eventAlreadyProcessedInParent = false;
                return;
            }

            if (e.Button != MouseButtons.Left || activeItem == null)
            {
                return;
            }

            var actionProcessor = chartProcessor;
            // Choosing the tool that is already checked only closes the popup; any other tool
            // becomes the group button's action and is run by the processor.
            if (!actionProcessor.GetAdvancedChartActionState(activeItem.Action).IsChecked)
            {
                OwnerItem?.SetAction(activeItem.Action, chartProcessor);
                chartProcessor.ProcessAdvancedChartAction(activeItem.Action, false);
            }

            HideForm(null);

            // The toolbar may still hold mouse capture from the press that opened the popup.
            // Releasing capture and clearing PopupOpenedByHold keeps the toolbar's next release
            // from being swallowed.
            var parentForm = OwnerButton.GetCurrentParent() as DrawingToolbar;
            if (parentForm != null)
            {
                parentForm.Capture = false;
                parentForm.PopupOpenedByHold = false;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            Refresh();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            Refresh();
        }

        protected override void ProcessCreateParams(CreateParams cp)
        {
            cp.ClassStyle &= ~0x20000;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // New brushes are made on each theme change to pick up the theme colours; the earlier
            // brushes are disposed first.
            hoverBackgroundBrush?.Dispose();
            defaultForegroundBrush?.Dispose();
            hoverForegroundBrush?.Dispose();
            hoverBackgroundBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.DrawingToolsToolBar_HoverBackgroundColor);
            defaultForegroundBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.DrawingToolsToolBar_DefaultForegroundColor);
            hoverForegroundBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.DrawingToolsToolBar_HoverForegroundColor);
        }

        /// <summary>
        /// While the pointer is outside the popup, either of the two mouse message codes tested
        /// here hides it; every hook call is still passed on to the base handler.
        /// </summary>
        public override int MouseHookProc(int nCode, IntPtr wParam, nint lParam)
        {
            if (!IsMouseOver)
            {
                if (wParam.ToInt32() == 513 || wParam.ToInt32() == 516)
                {
                    HideForm(null);
                }
            }

            return base.MouseHookProc(nCode, wParam, lParam);
        }

        protected override void WndProc(ref Message m)
        {
            // This message hides the popup, and normal processing then continues.
            if (m.Msg == 28)
            {
                HideForm(null);
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Works out the top-left screen point from the toolbar's screen origin and the button's
        /// bounds, and tests against the edges of the screen under the cursor. Example: with a top
        /// dock, a toolbar at screen y 100 that is 31 pixels high and a padding of 2 puts the popup
        /// at y 133. Left and the remaining docks line the popup up with the button's top. The last
        /// branch covers Right and any dock that is not an edge, and opens the popup to the
        /// toolbar's left.
        /// </summary>
        private Point GetPopupLocation(ToolStripButton tsButton, AdvancedControls.AdvancedPopupForm popupFrom, int padding)
        {
            var defaultOwner = tsButton.Owner;
            var screenCoord = defaultOwner.PointToScreen(defaultOwner.ClientRectangle.Location);
            var screenBound = Screen.FromPoint(Cursor.Position).Bounds;
            var buttonBound = tsButton.Bounds;
            Point p;
            // The popup opens on the far side of the docked toolbar and flips to the near side
            // when it would run past the screen's bottom or right edge.
            if (currentDock == DockStyle.Top)
            {
                p = new Point(screenCoord.X + buttonBound.X, screenCoord.Y + defaultOwner.Height + padding);
                if (p.Y + popupFrom.Height > screenBound.Bottom)
                {
                    p.Y = screenCoord.Y - popupFrom.Height - padding;
                }
            }
            else if (currentDock == DockStyle.Bottom)
            {
                p = new Point(screenCoord.X + buttonBound.X, screenCoord.Y - popupFrom.Height - padding);
                if (p.Y + popupFrom.Height > screenBound.Bottom)
                {
                    p.Y = screenCoord.Y + defaultOwner.Height + padding;
                }
            }
            else if (currentDock == DockStyle.Left)
            {
                p = new Point(screenCoord.X + defaultOwner.Width + padding, screenCoord.Y + buttonBound.Y);
                if (p.X + popupFrom.Width > screenBound.Right)
                {
                    p.X = screenCoord.X - popupFrom.Width - padding;
                }
            }
            else
            {
                p = new Point(screenCoord.X - popupFrom.Width - padding, screenCoord.Y + buttonBound.Y);
                if (p.X + popupFrom.Width > screenBound.Right)
                {
                    p.X = screenCoord.X + defaultOwner.Width + padding;
                }
            }

            return p;
        }

        static DrawingsPopupForm()
        {
            // The Lazy builds the form on the first access to Instance, not when the type loads.
            instance = new Lazy<DrawingsPopupForm>(() => new DrawingsPopupForm());
        }
    }

    public partial class DrawingToolbarButton : IToolbarItem
    {
        /// <summary>
        /// A group is any button whose Group is not None. Only the group constructor creates Items,
        /// so Items is null for single tools and is read only behind IsGroup.
        /// </summary>
        public bool IsGroup
        {
            get { return Group != DataCacheToolGroup.None; }
        }

        public Image NormalImage
        {
            get { return normalImage; }
            set { normalImage = value; }
        }

        public Image HoverImage
        {
            get { return hoverImage; }
            set { hoverImage = value; }
        }

        public Image CheckedImage
        {
            get { return checkedImage; }
            set { checkedImage = value; }
        }

        public string NormalImagePath
        {
            get { return normalImagePath; }
            set { normalImagePath = value; }
        }

        public string HoverImagePath
        {
            get { return hoverImagePath; }
            set { hoverImagePath = value; }
        }

        public string CheckedImagePath
        {
            get { return checkedImagePath; }
            set { checkedImagePath = value; }
        }

        public string TooltipKey
        {
            get { return tooltipKey; }
            private set { tooltipKey = value; }
        }

        public DrawingToolbarButton(DataCacheToolGroup group)
        {
            Group = group;
            Items = new List<DrawingToolbarButton>();
        }
        

        public DrawingToolbarButton(ChartAction action)
        {
            Group = DataCacheToolGroup.None;
            Action = action;
        }

        /// <summary>
        /// The processor is optional; when it is null only the action changes, and the images keep
        /// their earlier values.
        /// </summary>
        public void SetAction(ChartAction action, ChartActionProcessor processor)
        {
            Action = action;
            if (processor != null)
            {
                RefreshFromProcessor(processor);
            }
        }

        /// <summary>
        /// Reloads paths, bitmaps and tooltip key from the processor's state for the current
        /// action; nothing happens when there is no action.
        /// </summary>
        public void RefreshFromProcessor(ChartActionProcessor processor)
        {
            if (Action == null)
            {
                return;
            }

            var actionState = processor.GetAdvancedChartActionState(Action);
            var menu = actionState.Payload as string;
            // A string payload names the image set and gives three paths: no suffix, _hovered and
            // _checked. For example, payload abc gives h_chart.new_toolbar.toolbar.abc_hovered.png
            // as the hover path.
            if (menu != null)
            {
                NormalImagePath = $"h_chart.new_toolbar.toolbar.{menu}.png";
                HoverImagePath = $"h_chart.new_toolbar.toolbar.{menu}_hovered.png";
                CheckedImagePath = $"h_chart.new_toolbar.toolbar.{menu}_checked.png";
            }
            else
            {
                // Without a string payload, Caption is used as the normal image path and HintKey
                // as the checked one, and the hover path keeps its earlier value.
                NormalImagePath = actionState.Caption;
                CheckedImagePath = actionState.HintKey;
            }

            TooltipKey = actionState.ButtonKey;

            // A null path leaves the bitmap that was loaded before.
            if (NormalImagePath != null)
            {
                NormalImage = AppContext2.Instance.ThemeColors.GetBitmap(NormalImagePath, false);
            }

            if (HoverImagePath != null)
            {
                HoverImage = AppContext2.Instance.ThemeColors.GetBitmap(HoverImagePath, false);
            }

            if (CheckedImagePath != null)
            {
                // When no checked bitmap is found, the hover image is used instead.
                CheckedImage = AppContext2.Instance.ThemeColors.GetBitmap(CheckedImagePath, false) ?? HoverImage;
            }
        }
    }
}
