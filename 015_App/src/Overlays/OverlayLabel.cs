using System;
using System.Drawing;
using System.Windows.Forms;

namespace Overlays
{
    /// <summary>
    /// A label laid over a control that is switched off: it shows the attached control's text, so the
    /// control reads as usual, and takes the clicks the disabled control would not get.
    /// </summary>
    public class OverlayLabel : Control
    {
        private Control attachedControl;

        public OverlayLabel(Control attachedControl)
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            AttachedControl = attachedControl;
        }

        public Control AttachedControl
        {
            get { return attachedControl; }
            set
            {
                if (attachedControl != null)
                    attachedControl.TextChanged -= OnAttachedTextChanged;
                attachedControl = value;
                if (attachedControl != null)
                    attachedControl.TextChanged += OnAttachedTextChanged;
                Invalidate();
            }
        }

        private void OnAttachedTextChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            string text = attachedControl != null ? attachedControl.Text : Text;
            if (string.IsNullOrEmpty(text))
                return;
            Font font = attachedControl != null ? attachedControl.Font : Font;
            TextRenderer.DrawText(e.Graphics, text, font, ClientRectangle, ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                AttachedControl = null;
            base.Dispose(disposing);
        }
    }
}
