/*
 * Shows one shared popup that lists the child tools of a single toolbar group button, painting
 * each child as a 30-pixel row with an icon and a localized title, and sizing itself to fit the
 * widest title. ShowAt records the anchor button, dock side and action processor. Painting, mouse
 * handling and placement then read the group item back through the anchor button's Tag. Moving the
 * mouse tracks the row under the cursor, and a left mouse-up makes that child the group's current
 * action, runs it unless it is already checked, hides the popup and releases the owning
 * DrawingToolbar. The popup also hides when the mouse hook reports a left or right button press
 * (unless forceHideClose is set) and when WM_ACTIVATEAPP arrives.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using AppSettings;
using Localization;
using WidgetKit;

namespace OrderEntry {
    /// <summary>
    /// Popup form used to display list of bottons for spesific functionality group.
    /// </summary>
    public class AdvancedChartDrawingsPopupForm : AdvancedToolBarPopupForm, ILocalizable
    {
        /// <summary>
        /// Created on first access to Instance. Every toolbar shares this one popup, so each ShowAt
        /// call overwrites the anchor, processor and dock side left by the previous one.
        /// </summary>
        private static Lazy<AdvancedChartDrawingsPopupForm> lazyInstance = new Lazy<AdvancedChartDrawingsPopupForm>(() => new AdvancedChartDrawingsPopupForm());

        /// <summary>
        /// Group button the popup is currently shown for. It is internal so DrawingToolbar can
        /// compare it before reopening. Descriptor, painting, mouse-up and placement all
        /// dereference it, so ShowAt must set it before the form is shown.
        /// </summary>
        internal ToolStripButton anchorButton;
        private IChartActionProcessor actionProcessor;
        /// <summary>
        /// Child under the cursor. DrawGroupElement compares it by reference to pick the hover
        /// colours, and OnMouseUp uses it as the selection.
        /// </summary>
        private DrawingToolbarItem hoveredItem;
        private Brush hoverBackgroundBrush;
        private Brush hoverForegroundBrush;
        private Brush defaultForegroundBrush;
        /// <summary>
        /// Widest measured title in pixels. ShowAt resets it to -1 and each paint only raises it,
        /// so the form can widen but not narrow until the next ShowAt.
        /// </summary>
        private int maxTextWidth;
        private DockStyle dockSide;
        private bool suppressMouseUp;

        /// <summary>
        /// Private, so instances come only through Instance. ThemeChanged runs here so the three
        /// row brushes exist before the first paint.
        /// </summary>
        private AdvancedChartDrawingsPopupForm()
        {
            _mouseHookActive = false;
            _isModal = true;
            ThemeChanged();
        }

        public static AdvancedChartDrawingsPopupForm Instance
        {
            get
            {
                return lazyInstance.Value;
            }
        }

        /// <summary>
        /// Group item attached to the anchor button. It is null when the Tag is not a
        /// DrawingToolbarItem, and it throws if no anchor has been set yet.
        /// </summary>
        private DrawingToolbarItem Descriptor
        {
            get
            {
                return anchorButton.Tag as DrawingToolbarItem;
            }
        }

        /// <summary>
        /// Stores the state that later painting and click handling rely on, then positions and
        /// shows the form. maxTextWidth is reset so the width is measured again from the new
        /// group's titles.
        /// </summary>
        public void ShowAt(ToolStripButton topButton, IChartActionProcessor processor, DockStyle dockStyle)
        {
            anchorButton = topButton;
            maxTextWidth = -1;
            dockSide = dockStyle;
            actionProcessor = processor;
            // Placement here uses the form's current size. OnPaint places the form again once the
            // real size is known.
            Point menuLocation = GetLocationForForm(anchorButton, this, 2);
            ShowForm(menuLocation, null);
        }

        /// <summary>
        /// Draws one row starting at currentCoord and returns the next row's top, so OnPaint can
        /// chain the calls. Example: three children are drawn at 0, 30 and 60, and the last call
        /// returns 90. As a side effect it raises maxTextWidth to this title's measured width.
        /// </summary>
        private int DrawGroupElement(Graphics gr, DrawingToolbarItem item, int currentCoord)
        {
            bool isHover = item == this.hoveredItem;
            
            var icon = item.NormalImage;

            // Full-width rectangle for the hover highlight. The icon gets its own 30x30 box at
            // x=5, and the text starts at x=45.
            Rectangle iconRectangle = new Rectangle(0, currentCoord, this.Width, 30);
            
            
            if (isHover)
                gr.FillRectangle(this.hoverBackgroundBrush, iconRectangle);

            if (icon != null)
                gr.DrawImage(icon, new Rectangle(5, currentCoord, 30, 30));

            string title = Localizer.GetValueOrEqualToKey(item.ToolTip);
            // The same font is used for measuring and for drawing, so the measured width matches
            // what is painted and feeds the form size.
            SizeF textSize = gr.MeasureString(title, ThemeManager.Current2().ThemePalette.Font_13px_regular);

            if (textSize.Width > maxTextWidth)
                maxTextWidth = (int)textSize.Width;

            Brush b = isHover ? hoverForegroundBrush : defaultForegroundBrush;
            gr.DrawString(title, ThemeManager.Current2().ThemePalette.Font_13px_regular, b, new Point(45, currentCoord + 7));
            return currentCoord + 30;
        }

        /// <summary>
        /// Repaints the whole list, then resizes and repositions the form to fit it. The width is
        /// the widest title plus 45 pixels for the icon column and 10 for the right margin, and the
        /// height is 30 per child. Example: titles up to 120 pixels wide with four children give
        /// 175 by 120.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            this.Region = new Region(this.ClientRectangle);
            using (SolidBrush b = new SolidBrush(ThemeManager.Current2().ThemePalette.DrawingToolsToolBar_DefaultBackgroundColor))
                e.Graphics.FillRectangle(b, this.ClientRectangle);
            
            int currentCoord = 0;
            foreach (var descriptor in Descriptor.children)
                currentCoord = DrawGroupElement(e.Graphics, descriptor, currentCoord);

            Size requiredSize = new Size((maxTextWidth + 45 + 10), currentCoord);
            // Size is assigned only when it differs, so a later paint with the same titles leaves
            // the form as it is.
            if (this.Size != requiredSize)
                this.Size = requiredSize;

            // Placement is computed again after sizing, because the choice to open on the far side
            // of the strip depends on the popup's final height and width.
            this.Location = GetLocationForForm(anchorButton, this, 2);

            this.UpdateBounds();
        }

        /// <summary>
        /// Turns the cursor's Y into a row index by dividing by the 30-pixel row height (Y=75 gives
        /// row 2) and repaints only when the hovered child changes. An exception from the lookup is
        /// logged at detailed level together with the index, and the hover stays as it was.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            int itemIndex = (e.Location.Y / 30);
            try
            {
                if (Descriptor.children.Count < itemIndex)
                    return;
                var item = Descriptor.children[itemIndex];

                if (hoveredItem != item)
                {
                    hoveredItem = item;
                    this.Refresh();
                }

                this.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                Utils.WriteLog("AdvancedChartDrawingsPopupForm", "OnMouseMove::Exception::" + ex.Message, Calendar.LogLevels.LOG_DETAILED);
                Utils.WriteLog("AdvancedChartDrawingsPopupForm", "OnMouseMove::itemIndex::" + itemIndex, Calendar.LogLevels.LOG_DETAILED);
            }
        }

        /// <summary>
        /// A left release over a row makes the hovered child the group's current action. The action
        /// is processed only when its state is not already checked, so clicking the active tool
        /// just closes the popup. Other buttons, or a release with nothing hovered, leave the popup
        /// open.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (suppressMouseUp)
            {
                suppressMouseUp = false;
                return;
            }

            if (e.Button != MouseButtons.Left || hoveredItem == null)
                return;

            bool isChecked = actionProcessor.GetAdvancedChartActionState(hoveredItem.action).IsChecked;

            if (!isChecked)
            {
                // Assign runs before the action is processed, so the group button takes the chosen
                // tool's images and tooltip.
                Descriptor?.Assign(hoveredItem.action, actionProcessor);
                actionProcessor.ProcessAdvancedChartAction(hoveredItem.action, false);
            }

            HideForm(null);

            // Clearing popupOpenedFromClick on the owning toolbar means the toolbar's next button
            // mouse-up runs its action instead of being swallowed as the end of the press that
            // opened the popup.
            DrawingToolbar toolBar = anchorButton.GetCurrentParent() as DrawingToolbar;
            if (toolBar != null)
            {
                toolBar.Capture = false;
                toolBar.popupOpenedFromClick = false;
            }
        }

        /// <summary>
        /// Repaints on leave, and OnMouseEnter does the same on entry, so the rows reflect the
        /// current hover state.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            this.Refresh();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            this.Refresh();
        }

        /// <summary>
        /// Clears one window class-style bit in the creation parameters passed in.
        /// </summary>
        protected override void ProcessCreateParams(CreateParams cp)
        {
            cp.ClassStyle &= ~0x00020000;
        }

        /// <summary>
        /// Disposes the previous brushes before making new ones from the current palette, so
        /// repeated theme changes do not pile up brushes. The null-conditional calls cover the
        /// first call, made from the constructor.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            this.hoverBackgroundBrush?.Dispose();
            this.defaultForegroundBrush?.Dispose();
            this.hoverForegroundBrush?.Dispose();
            this.hoverBackgroundBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.DrawingToolsToolBar_HoverBackgroundColor);
            this.defaultForegroundBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.DrawingToolsToolBar_DefaultForegroundColor);
            this.hoverForegroundBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.DrawingToolsToolBar_HoverForegroundColor);
        }

        /// <summary>
        /// Any left or right button press seen by the hook hides the popup unless forceHideClose is
        /// set. The message is then always passed on to the base hook.
        /// </summary>
        public override int MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            const int WM_LBUTTONDOWN = 0x0201;
            const int WM_RBUTTONDOWN = 0x0204;

            if (!forceHideClose)
            {
                if (wParam.ToInt32() == WM_LBUTTONDOWN || wParam.ToInt32() == WM_RBUTTONDOWN)
                {
                    HideForm(null);
                }
            }
            return base.MouseHookProc(nCode, wParam, lParam);
        }


        /// <summary>
        /// WM_ACTIVATEAPP is sent when activation moves to or from another application's window, so
        /// the popup closes when the user switches apps. The message still reaches the base
        /// handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_ACTIVATEAPP = 0x1C;

            if (m.Msg == WM_ACTIVATEAPP)
                HideForm(null);
            // Let the base class deal with it
            base.WndProc(ref m);
        }

        /// <summary>
        /// Returns the screen point for the popup next to the anchor button on the side given by
        /// dockSide, flipping to the opposite side when the preferred spot would overflow the
        /// screen. Example for Top: with the strip at screen Y=0, a height of 31 and padding 2, the
        /// popup goes to Y=33, and it moves above the strip if its bottom would pass the screen
        /// bottom. Any dock value other than Top, Bottom or Left is treated as Right.
        /// </summary>
        private Point GetLocationForForm(ToolStripButton tsButton, AdvancedToolBarPopupForm popupFrom, int padding)
        {
            ToolStrip parentStrip = tsButton.Owner;

            Point topLeftStripPoint = parentStrip.PointToScreen(parentStrip.ClientRectangle.Location);
            // Uses the full bounds of the monitor under the mouse cursor, not its working area, so
            // taskbar space counts as available.
            Rectangle workingArea = Screen.FromPoint(Cursor.Position).Bounds;
            Rectangle tsButtonBounds = tsButton.Bounds;
            
            Point location;
            if (dockSide == DockStyle.Top)
            {
                location = new Point(topLeftStripPoint.X + tsButtonBounds.X, topLeftStripPoint.Y + parentStrip.Height + padding);
                if (location.Y + popupFrom.Height > workingArea.Bottom)
                    location.Y = topLeftStripPoint.Y - popupFrom.Height - padding;
            }
            else if (dockSide == DockStyle.Bottom)
            {
                location = new Point(topLeftStripPoint.X + tsButtonBounds.X, topLeftStripPoint.Y - popupFrom.Height - padding);
                if (location.Y + popupFrom.Height > workingArea.Bottom)
                    location.Y = topLeftStripPoint.Y + parentStrip.Height + padding;
            }
            else if (dockSide == DockStyle.Left)
            {
                location = new Point(topLeftStripPoint.X + parentStrip.Width + padding, topLeftStripPoint.Y + tsButtonBounds.Y);
                if (location.X + popupFrom.Width > workingArea.Right)
                    location.X = topLeftStripPoint.X - popupFrom.Width - padding;
            }
            else // Right
            {
                location = new Point(topLeftStripPoint.X - popupFrom.Width - padding, topLeftStripPoint.Y + tsButtonBounds.Y);
                if (location.X + popupFrom.Width > workingArea.Right)
                    location.X = topLeftStripPoint.X + parentStrip.Width + padding;
            }

            return location;
        }
    }
}
