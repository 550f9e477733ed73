/*
 * A themed link cell that raises one Clicked event from both the label's LinkClicked and Click
 * events, unless it is locked. The constructor creates a drag-and-drop identifier, builds the
 * designer layout, then recolours and shifts the link using the current theme, and ThemeChanged
 * reapplies the same colours later. Highlighted switches the link and background colours. After
 * ArrangeCompact has shrunk the layout, OnPaint also draws a small triangle to the left of the
 * link while the item is highlighted.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using Controls2;
using Core2;
using __nea952cebd9d84b68f296905b;

namespace OrderEntry2 {
    [ScreenName("PropertyGroupItem")]
    public partial class PropertyGroupLinkItem : UserControl, Resources.IThemeable, CellBase
    {

        #region CellBase members

        /// <summary>
        /// Created once in the constructor, so it stays the same for the control's lifetime.
        /// </summary>
        public string Guid { get { return dragDropGuid; } }

        #endregion

        private string dragDropGuid;
        private Image icon;
        /// <summary>
        /// Backs Highlighted and is read by OnPaint.
        /// </summary>
        private bool selected;
        /// <summary>
        /// Set only by ArrangeCompact, and it enables the triangle in OnPaint.
        /// </summary>
        private bool specialMode;
        /// <summary>
        /// Backs IsLocked, and while it is true RaiseClick does nothing.
        /// </summary>
        private bool readOnly;

        /// <summary>
        /// Theme values replace the designer colours. The link then moves to the left edge, grows
        /// by 18 by 5 pixels and rises 3 pixels, and the control narrows by 7. From the designer's
        /// 159x23 link at (23,3), this gives a 177x28 link at (0,0) in a control 177 wide.
        /// </summary>
        public PropertyGroupLinkItem()
        {
            dragDropGuid = GuidFactory.NewGuid();
            InitializeComponent();
            AutoScaleMode = AutoScaleMode.None;
            linkLabel1.Font = global::AppHost.AppContext2.GetInstance().FontList.GetDefaultFont();
            linkLabel1.LinkColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
            linkLabel1.ActiveLinkColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
            linkLabel1.DisabledLinkColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
            BackColor = AppContext2.Instance.ThemeColors.Colors.TableAlternativeBackgroundColor;
            linkLabel1.BackColor = Color.Transparent;
            linkLabel1.Location = new Point(0, linkLabel1.Location.Y);
            linkLabel1.Width += 18;
            linkLabel1.Height += 5;
            linkLabel1.Top -= 3;
            Width -= 7;
        }

        /// <summary>
        /// Raises the event only when a handler is attached and the item is not locked; every click
        /// path ends here.
        /// </summary>
        public void RaiseClick()
        {
            if (Clicked != null && !readOnly)
            {
                Clicked.Invoke(this, new EventArgs());
            }
        }

        public event EventHandler Clicked;

        /// <summary>
        /// Sets the link text and keeps image for the Image property.
        /// </summary>
        public PropertyGroupLinkItem(string text, Image image, Image activeImage, Image selectedItemImage)
            : this()
        {
            linkLabel1.Text = text;
            icon = image;
        }

        /// <summary>
        /// Reapplies the constructor's theme colours and leaves the layout unchanged.
        /// </summary>
        public void ThemeChanged()
        {
            linkLabel1.LinkColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
            linkLabel1.ActiveLinkColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
            linkLabel1.DisabledLinkColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
            BackColor = AppContext2.Instance.ThemeColors.Colors.TableAlternativeBackgroundColor;
            linkLabel1.BackColor = Color.Transparent;
        }

        private void poufControl1_Load(object sender, EventArgs e)
        {

        }

        private void linkLabel1_LinkClicked(object sender, EventArgs e)
        {
            RaiseClick();
        }

        /// <summary>
        /// Wired by the designer to LinkClicked.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            RaiseClick();
        }

        public string LinkText
        {
            get
            {
                return linkLabel1.Text;
            }
        }

        public Image Image
        {
            get { return icon; }
        }

        /// <summary>
        /// Changing the value swaps the link colour and background between the highlight and normal
        /// theme colours, then repaints so OnPaint can add or remove the triangle. Assigning the
        /// current value again does nothing. Color.Empty lets the label use its parent's
        /// background.
        /// </summary>
        public bool Highlighted
        {
            get
            {
                return selected;
            }
            set
            {
                if (selected != value)
                {
                    selected = value;
                    if (selected)
                    {
                        linkLabel1.LinkColor = AppContext2.Instance.ThemeColors.Colors.LinkColor;
                        linkLabel1.BackColor = AppContext2.Instance.ThemeColors.Colors.TableAlternativeRowBackColor;
                    }
                    else
                    {
                        linkLabel1.LinkColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
                        linkLabel1.BackColor = Color.Empty;
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The anchor is changed first so that shrinking the control to 18 pixels does not stretch
        /// the label through its bottom anchor. The link starts 17 pixels in, leaving room for the
        /// triangle, and with the constructor's 177-pixel link its width becomes 160.
        /// </summary>
        public void ArrangeCompact()
        {
            linkLabel1.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            linkLabel1.Width -= 17;
            linkLabel1.Left = 17;
            Height = 18;
            linkLabel1.Top = 0;
            linkLabel1.Height = 18;
            specialMode = true;
        }

        /// <summary>
        /// Locking disables the link and its underline and cursor. Setting false enables the link
        /// again, with its hover underline and hand cursor.
        /// </summary>
        public bool IsLocked
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                if (value)
                {
                    // Disabling the link alone would not stop the label's Click event, so
                    // RaiseClick also checks readOnly.
                    linkLabel1.Links[0].Enabled = false;
                    linkLabel1.Cursor = Cursors.Default;
                    linkLabel1.DisabledLinkColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
                    linkLabel1.Cursor = Cursors.Default;
                    linkLabel1.LinkBehavior = LinkBehavior.NeverUnderline;
                    Cursor = Cursors.Default;
                }
                else
                {
                    linkLabel1.Links[0].Enabled = true;
                    linkLabel1.LinkBehavior = LinkBehavior.HoverUnderline;
                }
            }
        }

        /// <summary>
        /// Wired by the designer to the label's Click event.
        /// </summary>
        private void PropertyGroupItem_Click(object sender, EventArgs e)
        {
            RaiseClick();
        }

        /// <summary>
        /// Draws the triangle only when the item is highlighted and in compact mode. Its points sit
        /// 10 and 5 pixels left of the link and 5 to 11 pixels below its top; with the link at Left
        /// 17 and Top 0, it spans x 7 to 12 and y 5 to 11.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if(selected && specialMode)
            {
                using (GraphicsPath p = new GraphicsPath())
                using (SolidBrush b = new SolidBrush(Color.FromArgb(54, 177, 238)))
                {
                    p.AddPolygon(new Point[] {
                        new Point(linkLabel1.Bounds.X - 10, linkLabel1.Bounds.Y + 5),
                        new Point(linkLabel1.Bounds.X - 5, linkLabel1.Bounds.Y + 8),
                        new Point(linkLabel1.Bounds.X - 10, linkLabel1.Bounds.Y + 11)
                    });
                    e.Graphics.FillPath(b, p);
                }
            }
        }

    }
}
