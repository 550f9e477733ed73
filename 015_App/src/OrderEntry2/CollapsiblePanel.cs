/*
 * Hosts a content control under a header strip. When a second, collapsed-state control is given, a
 * header click toggles between the two. The panel then resizes to header height plus the visible
 * control's height plus one pixel. The Collapsed setter is where visibility is swapped, Height
 * recomputed, the panel repainted and CollapseState_Changed raised. Header colors live in
 * per-instance brushes and pens whose Color is updated by ThemeChanged; the open/closed arrow
 * images are static and reloaded by a handler registered in the static constructor. ThemeChanged
 * forwards to the content's children, Localize to the children of both hosted controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry2
{
    /// <summary>
    /// wraps a content control with a clickable header; when a collapsed content control
    /// is given, clicking the header switches between the two.
    /// </summary>
    public partial class CollapsiblePanel : System.Windows.Forms.Panel, ICollapsible, Resources.IThemeable, IPasswordEntry
    {
        /// <summary>
        /// Shared by all panels and replaced by InitializeImages on theme change; DrawHeader skips
        /// an image that is null.
        /// </summary>
        private static Image opendImage;
        private static Image collapsedImage;

        /// <summary>
        /// True while the pointer is over the panel; selects the hover brush, pen and text color in
        /// DrawHeader.
        /// </summary>
        private bool isMouse;
        /// <summary>
        /// Set only by the content constructor; the parameterless constructor leaves this and every
        /// drawing object null, so painting, resizing and theming need the other constructor.
        /// </summary>
        private Control panelToCollapse;
        private Control notCollapsingPanel;
        /// <summary>
        /// True only when a collapsed-state control was supplied; without one the panel never
        /// collapses and draws no arrow.
        /// </summary>
        private bool SubPanelExist;
        /// <summary>
        /// Header area at the top; OnResize keeps its width equal to the panel's, and its height
        /// stays as the constructor set it.
        /// </summary>
        private Rectangle headerRect;
        private SolidBrush headerBrush;
        private Pen headerPen;
        private SolidBrush headerHoverBrush;
        private Pen headerHoverPen;
        private Pen headerBorderPen;
        private SolidBrush headerTextColor;
        private SolidBrush headerHoverTextColor;
        private SolidBrush borderPen;
        private SolidBrush collapsedBorderPen;
        private Font headerFont;
        private string Title;
        private bool isCollapsed;

        public CollapsiblePanel()
        {
            
        }

        public bool Collapsed
        {
            get
            {
                return isCollapsed;
            }
            set
            {
                // No-op when the value is unchanged or there is no collapsed-state control, so the
                // event fires only on a real change.
                if (isCollapsed == value || !SubPanelExist)
                {
                    return;
                }
                isCollapsed = value;
                // Exactly one of the two hosted controls is visible at a time.
                panelToCollapse.Visible = !isCollapsed;
                notCollapsingPanel.Visible = isCollapsed;
                if (isCollapsed)
                {
                    // E.g. a 25-pixel header and a 40-pixel collapsed control give Height 66.
                    Height = headerRect.Height + notCollapsingPanel.Height + 1;
                }
                else
                {
                    Height = headerRect.Height + panelToCollapse.Height + 1;
                }
                // Refresh repaints at once, so the arrow image already matches the new state when
                // listeners run.
                this.Refresh();
                if (CollapseState_Changed != null)
                {
                    CollapseState_Changed(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler CollapseState_Changed;

        static CollapsiblePanel()
        {
            // Each theme change replaces both static arrow images; the direct call below loads
            // them the first time.
            ThemeManager.Instance.AddThemeChangedHandler(new Core2.SmartCallback(InitializeImages));
            InitializeImages();
        }

        public CollapsiblePanel(Control content, Control collapsedContent = null, int headerHeight = 25)
        {
            ResizeRedraw = true;
            DoubleBuffered = true;

            // Width is the panel's size at construction; OnResize keeps it in step afterwards.
            headerRect = new Rectangle(0, 0, Width, headerHeight);
            // Every color except borderPen's is overwritten by the ThemeChanged call below; the
            // objects must exist first because ThemeChanged only sets their Color.
            borderPen = new SolidBrush(Color.Black);
            collapsedBorderPen = new SolidBrush(Color.Black);
            headerBrush = new SolidBrush(Color.Green);
            headerHoverBrush = new SolidBrush(Color.Green);
            headerPen = new Pen(Color.Red);
            headerHoverPen = new Pen(Color.Red);
            headerBorderPen = new Pen(Color.Red);
            headerTextColor = new SolidBrush(Color.White);
            headerHoverTextColor = new SolidBrush(Color.White);

            panelToCollapse = content;
            // Placed directly under the header, one pixel in from the left.
            panelToCollapse.Location = new Point(1, headerRect.Bottom);
            panelToCollapse.Width = Width;
            panelToCollapse.Height = content.Height;
            panelToCollapse.Cursor = Cursors.Default;
            panelToCollapse.Padding = new System.Windows.Forms.Padding(0, 8, 0, 8);

            this.Controls.Add(panelToCollapse);
            if (collapsedContent != null)
            {
                notCollapsingPanel = collapsedContent;
                notCollapsingPanel.Location = new Point(1, headerRect.Bottom);
                notCollapsingPanel.Width = Width;
                notCollapsingPanel.Height = collapsedContent.Height;
                notCollapsingPanel.Cursor = Cursors.Default;
				this.Controls.Add(notCollapsingPanel);
                // Hidden at first because the panel starts expanded.
                notCollapsingPanel.Visible = false;
                SubPanelExist = true;
                // Hand cursor set here only when the header can toggle.
                Cursor = Cursors.Hand;
            }

            // isCollapsed is still false here, so this always computes the expanded height.
            if (isCollapsed && SubPanelExist)
            {
                Height = headerRect.Height + notCollapsingPanel.Height + 1;
            }
            else
            {
                Height = headerRect.Height + panelToCollapse.Height + 1;
            }

            // Returns at once because isCollapsed is already false, so the Height set above stands
            // and no event fires.
            Collapsed = false;

            // Applies themed colors and the header font; headerFont is null until this runs, and
            // DrawHeader draws with it.
            ThemeChanged();

            Title = "Header";
        }
        protected override void Dispose(bool disposing)
        {
            // A null borderPen means the content constructor never ran, so none of the drawing
            // objects exist to dispose.
            if (disposing && borderPen != null)
            {
                borderPen.Dispose();
                collapsedBorderPen.Dispose();
                headerBrush.Dispose();
                headerHoverBrush.Dispose();
                headerPen.Dispose();
                headerHoverPen.Dispose();
                headerBorderPen.Dispose();
                headerTextColor.Dispose();
                headerHoverTextColor.Dispose();
            }
            base.Dispose(disposing);
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Only clicks inside the header toggle; clicks elsewhere on the panel reach just the
            // base handler.
            if (headerRect.Contains(e.Location))
            {
                Collapsed = !Collapsed;
            }

            base.OnMouseClick(e);
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            isMouse = true;

            // The hand cursor is set on enter even when the panel cannot toggle.
            Cursor = Cursors.Hand;
            this.Invalidate();
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            isMouse = false;

            Cursor = Cursors.Default;
            this.Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // The outer border is drawn first, then the header over it, then base painting raises
            // Paint for subscribers.
            DrawHeaderBorder(e.Graphics);
            DrawHeader(e.Graphics);
            base.OnPaint(e);
        }
        protected virtual void DrawHeaderBorder(Graphics gr)
        {
            App.Rendering.GraphicsExtensions.DrawRectangleInset(gr, headerPen, ClientRectangle, 0, 0, 0, 0);
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            // Keeps the header and both hosted controls as wide as the panel; heights are left
            // alone.
            headerRect.Width = Width;
            if (SubPanelExist)
            {
                notCollapsingPanel.Width = Width;
            }
			
            panelToCollapse.Width = Width;
        }
        public void ResizeContentToHeight()
        {
			// Gives the content all height below the header, without the extra pixel Collapsed
			// adds; the panel's own Height is unchanged.
			panelToCollapse.Height = this.Height - headerRect.Height;
        }

        protected virtual void DrawHeader(Graphics gr)
        {
            gr.FillRectangle(isMouse ? headerHoverBrush : headerBrush, headerRect);

            App.Rendering.GraphicsExtensions.DrawRectangleInset(gr, isMouse ? headerHoverPen : headerPen, headerRect, 0, 0, 0, 0);
            if (SubPanelExist)
            {
                if (Collapsed)
                {
                    if (collapsedImage != null)
                    {
                        // Arrow sits 18 pixels from the left, centered vertically: a 25-pixel
                        // header and a 16-pixel image give a top offset of 4.
                        gr.DrawImageUnscaled(collapsedImage, headerRect.Left + 18, headerRect.Top + (headerRect.Height - collapsedImage.Height) / 2);
                    }
                }
                else
                {
                    if (opendImage != null)
                    {
                        gr.DrawImageUnscaled(opendImage, headerRect.Left + 18, headerRect.Top + (headerRect.Height - opendImage.Height) / 2);
                    }
                }
            }
            // Text starts at 35 pixels, past the arrow, centered by font height; the hover text
            // color is used only while expanded.
            gr.DrawString(Title, headerFont, isMouse && !Collapsed ? headerHoverTextColor : headerTextColor, headerRect.Left + 35, headerRect.Top + (headerRect.Height - headerFont.Height) / 2);
        }
        public virtual void ThemeChanged()
        {

            headerBrush.Color = AppContext2.Instance.ThemeColors.Colors.CollapsiblePanel_HeaderBackColor;
            headerHoverBrush.Color = AppContext2.Instance.ThemeColors.Colors.CollapsiblePanel_HeaderHoverBackColor;
            collapsedBorderPen.Color = AppContext2.Instance.ThemeColors.Colors.AccountPerformance_CollapsedPanelBackColor;
            headerPen.Color = AppContext2.Instance.ThemeColors.Colors.CollapsiblePanel_HeaderBorderColor;
            headerHoverPen.Color = AppContext2.Instance.ThemeColors.Colors.CollapsiblePanel_HeaderHoverBorderColor;
            headerBorderPen.Color = AppContext2.Instance.ThemeColors.Colors.CollapsiblePanel_HeaderBorderColor;
            headerTextColor.Color = AppContext2.Instance.ThemeColors.Colors.CollapsiblePanel_HeaderTextColor;
            headerHoverTextColor.Color = AppContext2.Instance.ThemeColors.Colors.CollapsiblePanel_HeaderHoverTextColor;
            headerFont = AppContext2.Instance.GetFonts().GetMenuFont();

            // Only direct children of the content control get ThemeChanged; the collapsed-state
            // control's children are not visited.
            foreach (var control in panelToCollapse.Controls)
            {
                if(control is Resources.IThemeable)
                    (control as Resources.IThemeable).ThemeChanged();
            }
        }

        static void InitializeImages()
        {

            opendImage = AppContext2.Instance.ThemeColors.GetBitmap(@"components.tables.16x16_icon_group_open.png", App.Runtime.ScaleMode.UI);
            collapsedImage = AppContext2.Instance.ThemeColors.GetBitmap(@"components.tables.16x16_icon_group_closed.png", App.Runtime.ScaleMode.UI);
        }

        public virtual void Localize()
        {
            // Unlike ThemeChanged, this visits direct children of both hosted controls.
            foreach (var control in panelToCollapse.Controls)
            {
                if (control is IPasswordEntry)
                    (control as IPasswordEntry).Localize();
            }
            if (SubPanelExist)
            {
                foreach (var control in notCollapsingPanel.Controls)
                {
                    if (control is IPasswordEntry)
                        (control as IPasswordEntry).Localize();
                }
            }
        }
    }
}
