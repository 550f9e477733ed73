using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    /// <summary>
    /// Picture box of the themed screens: the image is drawn with the given interpolation and
    /// smoothing, over its ShadowImages (drawn first, in the image's place).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class AdvancedPictureBox : PictureBox
    {
        public Image[] ShadowImages { get; set; }

        public InterpolationMode InterpolationMode { get; set; } = InterpolationMode.Default;

        public SmoothingMode SmoothingMode { get; set; } = SmoothingMode.Default;

        protected override void OnPaint(PaintEventArgs pe)
        {
            pe.Graphics.InterpolationMode = InterpolationMode;
            pe.Graphics.SmoothingMode = SmoothingMode;
            if (Image != null && ShadowImages != null)
            {
                Rectangle place = GetImagePlace(Image.Size);
                foreach (Image shadow in ShadowImages)
                {
                    if (shadow != null)
                        pe.Graphics.DrawImage(shadow, place);
                }
            }
            base.OnPaint(pe);
        }

        /// <summary>
        /// Where PictureBox puts an image of this size for the current SizeMode and Padding.
        /// </summary>
        private Rectangle GetImagePlace(Size imageSize)
        {
            Rectangle area = new Rectangle(Padding.Left, Padding.Top, ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical);
            switch (SizeMode)
            {
                case PictureBoxSizeMode.StretchImage:
                    return area;
                case PictureBoxSizeMode.CenterImage:
                    return new Rectangle(area.X + (area.Width - imageSize.Width) / 2, area.Y + (area.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
                case PictureBoxSizeMode.Zoom:
                    float scale = System.Math.Min((float)area.Width / imageSize.Width, (float)area.Height / imageSize.Height);
                    Size zoomed = new Size((int)(imageSize.Width * scale), (int)(imageSize.Height * scale));
                    return new Rectangle(area.X + (area.Width - zoomed.Width) / 2, area.Y + (area.Height - zoomed.Height) / 2, zoomed.Width, zoomed.Height);
                default:
                    return new Rectangle(area.Location, imageSize);
            }
        }
    }
}
