using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// A menu item of the chart's drop-downs that shows up to three small buttons after its text, each an image
    /// pair (normal, hover) given by theme image names: the analysis-tools menu uses the first as the tool's
    /// settings button and the second as the extra right button (the volume profile's value chart); the
    /// template menu uses them as remove, rename and re-save buttons. A click on a button goes to that button's
    /// handler instead of the item's Click; a click on the item's own image (the warning icon at its left) goes to
    /// the icon handler. The buttons show while the item is hovered, or always with KeepCloseButtonVisibility.
    /// </summary>
    public class ChartActionMenuItem : ToolStripMenuItem
    {
        private const int IconSize = 16;
        private const int IconMargin = 4;

        private readonly Image[] images = new Image[3];
        private readonly Image[] hoverImages = new Image[3];
        private readonly string[] toolTips = new string[3];
        private readonly EventHandler[] handlers = new EventHandler[3];

        private EventHandler iconRectClick;
        private int hoverButton = -1;
        private string itemToolTip;

        /// <summary>Over a button the item shows that button's tooltip instead of its own.</summary>
        public bool UseCustomToolTip { get; set; }

        /// <summary>Whether the item's image (left) is shown and clickable.</summary>
        public bool ShowIcon { get; set; }

        /// <summary>Shows the buttons also when the item is not hovered.</summary>
        public bool KeepCloseButtonVisibility { get; set; }

        /// <summary>The item's image is a warning the portfolio returns panel sets and clears with it; nothing of the item reads it.</summary>
        public bool ImageCorrectionNecessary { get; set; }

        public string SettingsIconToolTip { get { return toolTips[0]; } set { toolTips[0] = value; } }

        public string RightIconToolTip { get { return toolTips[1]; } set { toolTips[1] = value; } }

        public string DeleteNameToolTip { get { return toolTips[0]; } set { toolTips[0] = value; } }

        public string ChangeNameToolTip { get { return toolTips[1]; } set { toolTips[1] = value; } }

        public string ResaveToolTip { get { return toolTips[2]; } set { toolTips[2] = value; } }

        /// <summary>Click on the first button (remove).</summary>
        public event EventHandler DeleteItemClick { add { handlers[0] += value; } remove { handlers[0] -= value; } }

        /// <summary>Click on the second button (rename).</summary>
        public event EventHandler EditItemClick { add { handlers[1] += value; } remove { handlers[1] -= value; } }

        /// <summary>Click on the third button (re-save).</summary>
        public event EventHandler RenameItemClick { add { handlers[2] += value; } remove { handlers[2] -= value; } }

        public ChartActionMenuItem(string text)
            : base(text)
        {
        }

        /// <summary>The image arguments are theme image names, a normal and a hover one per button; null leaves that button out.</summary>
        public ChartActionMenuItem(string text, string firstImageName, string firstHoverImageName, string secondImageName, string secondHoverImageName)
            : this(text, firstImageName, firstHoverImageName, secondImageName, secondHoverImageName, null, null)
        {
        }

        public ChartActionMenuItem(string text, string firstImageName, string firstHoverImageName, string secondImageName, string secondHoverImageName, string thirdImageName, string thirdHoverImageName)
            : base(text)
        {
            SetButton(0, firstImageName, firstHoverImageName);
            SetButton(1, secondImageName, secondHoverImageName);
            SetButton(2, thirdImageName, thirdHoverImageName);
        }

        private void SetButton(int index, string imageName, string hoverImageName)
        {
            images[index] = LoadImage(imageName);
            hoverImages[index] = LoadImage(hoverImageName) ?? images[index];
        }

        private static Image LoadImage(string name)
        {
            return string.IsNullOrEmpty(name) ? null : AppContext2.Instance.ThemeColors.GetBitmap(name, false);
        }

        /// <summary>Handler of a click on the item's image (its left icon).</summary>
        public void MouseClickOnIconRect(EventHandler handler)
        {
            iconRectClick = handler;
        }

        /// <summary>Handler of a click on the first button (the settings button).</summary>
        public void IconRectClick(EventHandler handler)
        {
            handlers[0] = handler;
        }

        /// <summary>Handler of a click on the second button (the right button).</summary>
        public void RightIconClick(EventHandler handler)
        {
            handlers[1] = handler;
        }

        private int ButtonCount
        {
            get
            {
                int count = 0;
                foreach (Image image in images)
                    if (image != null)
                        count++;
                return count;
            }
        }

        public override Size GetPreferredSize(Size constrainingSize)
        {
            Size size = base.GetPreferredSize(constrainingSize);
            size.Width += ButtonCount * (IconSize + IconMargin);
            return size;
        }

        /// <summary>The buttons sit at the item's right edge, in their order from left to right.</summary>
        private Rectangle ButtonBounds(int index)
        {
            if (images[index] == null)
                return Rectangle.Empty;
            int after = 0;
            for (int i = index + 1; i < images.Length; i++)
                if (images[i] != null)
                    after++;
            int right = Width - IconMargin - after * (IconSize + IconMargin);
            return new Rectangle(right - IconSize, (Height - IconSize) / 2, IconSize, IconSize);
        }

        private int ButtonAt(Point location)
        {
            for (int i = 0; i < images.Length; i++)
                if (ButtonBounds(i).Contains(location))
                    return i;
            return -1;
        }

        private Rectangle ImageBounds
        {
            get { return new Rectangle(0, 0, Math.Max(IconSize + 2 * IconMargin, Height), Height); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!KeepCloseButtonVisibility && !Selected)
                return;
            for (int i = 0; i < images.Length; i++)
                if (images[i] != null)
                    e.Graphics.DrawImage(i == hoverButton ? hoverImages[i] : images[i], ButtonBounds(i));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int button = ButtonAt(PointerLocation);
            if (button != hoverButton)
            {
                hoverButton = button;
                if (UseCustomToolTip)
                    SwapToolTip();
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hoverButton = -1;
            SwapToolTip();
            Invalidate();
        }

        private void SwapToolTip()
        {
            if (hoverButton >= 0 && toolTips[hoverButton] != null)
            {
                if (itemToolTip == null)
                    itemToolTip = ToolTipText ?? string.Empty;
                ToolTipText = toolTips[hoverButton];
            }
            else if (itemToolTip != null)
            {
                ToolTipText = itemToolTip;
                itemToolTip = null;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            Point location = PointerLocation;
            int button = ButtonAt(location);
            if (button >= 0 && handlers[button] != null)
            {
                // The drop-down closes as on the item's own click (under Mono only ToolStripMenuItem.OnClick closes it).
                EventHandler handler = handlers[button];
                (Owner as ToolStripDropDown)?.Close(ToolStripDropDownCloseReason.ItemClicked);
                handler(this, e);
                return;
            }
            if (iconRectClick != null && ShowIcon && ImageBounds.Contains(location))
            {
                iconRectClick(this, e);
                return;
            }
            base.OnClick(e);
        }

        /// <summary>
        /// The pointer's place in the item. The mouse event's place is not used: Mono hands the item its strip's
        /// own event, with the place in the whole strip.
        /// </summary>
        private Point PointerLocation
        {
            get { return Owner != null ? ToItem(Owner.PointToClient(Cursor.Position)) : Point.Empty; }
        }

        private Point ToItem(Point ownerPoint)
        {
            return new Point(ownerPoint.X - Bounds.Left, ownerPoint.Y - Bounds.Top);
        }
    }
}
