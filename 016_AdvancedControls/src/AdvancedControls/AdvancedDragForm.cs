/*
 * Shows a borderless, disabled, topmost window over other windows during a drag, painting a themed
 * icon with text above and below it. A single shared instance is created on first use through the
 * private DragForm property and is placed and clipped by SetBoundsAndRegion. The icons are loaded
 * from the active theme in the static constructor and loaded again whenever the theme handler
 * fires. OnPaint builds a rounded region whenever Region is null, and OnResize clears the region
 * after the form is shown, so the next paint reshapes it to the new size.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using App.Runtime;
using App.Shared;
using System.Drawing.Drawing2D;

namespace AdvancedControls
{
    [ComponentName("AdvancedDragForm")]
    public class AdvancedDragForm : Form, IIdentifiedItem
    {
        /// <summary>
        /// Shared instance, created on the first read of DragForm and never reset here.
        /// </summary>
        private static AdvancedDragForm instance;
        private readonly string guid;
        private static readonly StringFormat centerFormat;
        private static readonly Font textFont;
        private static Image succeededImage;
        private static Image forbiddenImage;
        private static Image moveImage;
        public string PrimaryText;
        public string SecondaryText;
        public string FooterText;
        public bool IsForbidden;
        private static int textMargin;
        /// <summary>
        /// When true and the form is not 200 by 200, OnPaint moves the icon and text 95 pixels
        /// down.
        /// </summary>
        public bool IsShifted;
        public bool ShowContent = true;
        /// <summary>
        /// Set in OnShown; until then OnResize leaves Region and BackColor unchanged.
        /// </summary>
        private bool isShown;
        private static AdvancedDragForm DragForm
        {
            get
            {
                if (instance == null)
                {
                    instance = new AdvancedDragForm();
                    // instance is already assigned here, so the DragForm getter inside this call
                    // returns it instead of creating another; the empty rectangle gives zero
                    // bounds and an empty region, so showing the form below displays nothing.
                    SetBoundsAndRegion(Rectangle.Empty);
                    instance.BackColor = ThemeManager.Instance.ActiveTheme.Colors.DragForm_BackColor;
                    instance.TopMost = true;
                    instance.Opacity = 0.7;
                    // With ShowContent false, OnPaint draws only the background of the shared
                    // form.
                    instance.ShowContent = false;
                    instance.Show(false);
                }
                return instance;
            }
        }
        public string Guid => guid;
        public AdvancedDragForm()
        {
            guid = SessionIdProvider.CreateSessionGuid();
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            Enabled = false;
            TopMost = true;
        }
        static AdvancedDragForm()
        {
            centerFormat = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            };
            textFont = ThemeManager.Instance.ThemeState.Font14Bold;
            textMargin = 10;
            LoadImages();
            ThemeManager.Instance.AddThemeHandler(new RefreshCallback(LoadImages));
        }
        /// <summary>
        /// An empty rectangle also installs an empty region so nothing shows, while any other
        /// rectangle clears the region so the next OnPaint builds a rounded one for the new client
        /// area.
        /// </summary>
        public static void SetBoundsAndRegion(Rectangle rect)
        {
            DragForm.Bounds = rect;
            if (rect == Rectangle.Empty)
            {
                DragForm.Region = new Region(Rectangle.Empty);
                return;
            }
            if (DragForm.Region != null)
            {
                DragForm.Region = null;
            }
        }
        public virtual void Show(bool bActivate)
        {
            base.Show();
            if (bActivate)
            {
                Activate();
            }
        }
        private static void LoadImages()
        {
            succeededImage = ThemeManager.Instance.ActiveTheme.GetBitmap("o_notification.48x48_icon_succeeded.png", false);
            forbiddenImage = ThemeManager.Instance.ActiveTheme.GetBitmap("o_notification.48x48_icon_forbidden.png", false);
            moveImage = ThemeManager.Instance.ActiveTheme.GetBitmap("o_notification.58x48_icon_move.png", false);
        }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                // ORs extra extended window style bits into the parameters used when the handle is
                // created.
                createParams.ExStyle |= 134217856;
                return createParams;
            }
        }
        protected override void WndProc(ref Message m)
        {
            // Replies to this one window message with -1 and skips default handling; every other
            // message goes to the base form.
            if (m.Msg == 132)
            {
                m.Result = new IntPtr(-1);
                return;
            }
            base.WndProc(ref m);
        }
        protected override bool ShowWithoutActivation => true;
        protected override void OnPaint(PaintEventArgs e)
        {
            // A null region means a new size or a first paint, so a rounded region is built from
            // the current client rectangle.
            if (Region == null)
            {
                Region = new Region(AdvancedForm.GetPathRadius4(ClientRectangle, true, true));
            }
            base.OnPaint(e);
            try
            {
                if (ShowContent)
                {
                    // A 200 by 200 size selects the move or forbidden icon and skips the fit check
                    // below; any other size uses the succeeded icon.
                    bool flag = Size.Width == 200 && Height == 200;
                    int num = IsShifted && !flag ? -95 : 0;
                    Rectangle clientRectangle = ClientRectangle;
                    Image image = succeededImage;
                    if (flag)
                    {
                        image = IsForbidden ? forbiddenImage : moveImage;
                    }
                    Point point = new Point(clientRectangle.X + clientRectangle.Width / 2 - image.Width / 2,
                        clientRectangle.Y + clientRectangle.Height / 2 - image.Height / 2 - num);
                    Size size = new Size(image.Width, image.Height + 2 * textMargin + 2 * textFont.Height);
                    // For other sizes content is drawn only when the icon plus two margins and two
                    // text lines ends above the bottom edge and stays under half the client width
                    // and height; with a 48x48 icon, margin 10 and a font height of 20, the block
                    // is 48 by 108, so the client must be wider than 96 and taller than 216.
                    if (flag || point.Y + size.Height < clientRectangle.Height && size.Width < clientRectangle.Width / 2 &&
                        size.Height < clientRectangle.Height / 2)
                    {
                        // The top line sits one margin and one text height above the icon's top
                        // edge and spans the full width, so centerFormat centers it horizontally.
                        Rectangle layoutRectangle = new Rectangle(0, clientRectangle.Y + clientRectangle.Height / 2 -
                            image.Height / 2 - num - textMargin - textFont.Height, clientRectangle.Width, textFont.Height);
                        // Only the 200 by 200 forbidden state shows SecondaryText; every other
                        // case shows PrimaryText.
                        e.Graphics.DrawString(flag && IsForbidden ? SecondaryText : PrimaryText, textFont, ThemeManager.Instance.ActiveTheme.Brushes.LabelForeBrush, layoutRectangle, centerFormat);
                        e.Graphics.DrawImageUnscaled(image, point.X, point.Y);
                        // The footer line starts one margin below the icon's bottom edge.
                        layoutRectangle = new Rectangle(0, clientRectangle.Y + clientRectangle.Height / 2 +
                            image.Height / 2 - num + textMargin, clientRectangle.Width, textFont.Height);
                        e.Graphics.DrawString(FooterText, textFont, ThemeManager.Instance.ActiveTheme.Brushes.LabelForeBrush, layoutRectangle, centerFormat);
                    }
                }
            }
            catch
            {
            }
        }
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            if (isShown && Region != null)
            {
                Region = null;
            }
            if (isShown)
            {
                // A 200 by 200 size uses the docking background color; any other size uses the
                // active docking color.
                BackColor = Width == 200 && Height == 200 ?
                    ThemeManager.Instance.ActiveTheme.Colors.Docking_BackgroundColor : ThemeManager.Instance.ActiveTheme.Colors.DockingActive_BackgroundColor;
            }
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.isShown = true;
        }
    }
}
