using System;
using System.Drawing;
using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// The progress bar of the themed forms (the updater's download progress, the basket import):
    /// a ProgressBar that can also write its percentage on itself (ShowText) and run its marquee
    /// (Animated).
    /// </summary>
    public class ThemedProgressBar : ProgressBar
    {
        private bool showText;

        /// <summary>The bar writes its value as a percentage over itself (it then draws itself).</summary>
        public bool ShowText
        {
            get { return showText; }
            set
            {
                showText = value;
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, value);
                Invalidate();
            }
        }

        /// <summary>The marquee moves (in the Marquee style).</summary>
        public bool Animated
        {
            get { return MarqueeAnimationSpeed > 0; }
            set { MarqueeAnimationSpeed = value ? 100 : 0; }
        }

        /// <summary>Shows the given progress, kept within Minimum..Maximum.</summary>
        public void SetProgress(int value)
        {
            Value = Math.Max(Minimum, Math.Min(Maximum, value));
            if (showText)
                Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Reached only with ShowText (UserPaint): the bar, its filled part and the percentage.
            Rectangle bounds = ClientRectangle;
            e.Graphics.Clear(BackColor);
            int range = Maximum - Minimum;
            int filled = range > 0 ? (int)((long)bounds.Width * (Value - Minimum) / range) : 0;
            using (Brush fill = new SolidBrush(ForeColor))
                e.Graphics.FillRectangle(fill, new Rectangle(bounds.X, bounds.Y, filled, bounds.Height));
            string text = (range > 0 ? (100L * (Value - Minimum) / range) : 0) + " %";
            TextRenderer.DrawText(e.Graphics, text, Font, bounds, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
