using System;
using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry3
{
    /// <summary>
    /// An icon followed by its text on one line, as the order entry's snapshot strip shows its
    /// delayed-data notice and its get-snapshot button: an image and a text colour for each of the
    /// normal, hovered and disabled states, the image drawn at ImageLocation and the text at
    /// TextOffset. IsEnabled is the button's own enabled look (the strip keeps the control
    /// enabled so that its tooltip still shows when no snapshot may be asked for).
    /// </summary>
    public class SnapshotButton : Control
    {
        private bool isEnabled = true;
        private bool hovered;

        public Image shImageNormal { get; set; }
        public Image shImageOnMouseHover { get; set; }
        public Image shImageOnDisabled { get; set; }

        public Color ForeColorNormal { get; set; }
        public Color ForeColorOnMouseHover { get; set; }
        public Color ForeColorOnDisabled { get; set; }

        public Point ImageLocation { get; set; }
        public Point TextOffset { get; set; }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                Cursor = value ? Cursors.Hand : Cursors.Default;
                Invalidate();
            }
        }

        public SnapshotButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            Cursor = Cursors.Hand;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            hovered = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hovered = false;
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            bool disabled = !Enabled || !isEnabled;
            Image image = disabled ? shImageOnDisabled : hovered ? shImageOnMouseHover : shImageNormal;
            Color color = disabled ? ForeColorOnDisabled : hovered ? ForeColorOnMouseHover : ForeColorNormal;
            if (image != null)
                e.Graphics.DrawImage(image, ImageLocation.X, ImageLocation.Y, image.Width, image.Height);
            if (!string.IsNullOrEmpty(Text))
            {
                // Drawn as the strip measures it (Graphics.MeasureString), so the text fits the width it was given.
                using (var brush = new SolidBrush(color.IsEmpty ? ForeColor : color))
                    e.Graphics.DrawString(Text, Font, brush, TextOffset.X, TextOffset.Y);
            }
        }
    }
}
