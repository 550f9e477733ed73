using System;
using System.Drawing;
using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A picture with a text, placed towards each other the way a button places its image and text
    /// (TextImageRelation): the side panels' "nothing to show" notice, an icon above a line of text.
    /// The picture and the text are centred in the control as one block; the text is drawn in the
    /// control's Font and ForeColor, and its string alignment places it in the space beside the
    /// picture (Near: right next to it).
    /// </summary>
    public class AdvancedPictureBoxWithText : Control
    {
        private int spacing = 6;

        private Image image;
        private TextImageRelation textImageRelation = TextImageRelation.ImageAboveText;
        private StringAlignment textAlignment = StringAlignment.Center;

        public AdvancedPictureBoxWithText()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        public Image Image
        {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        public void SetTextImageRelation(TextImageRelation relation)
        {
            textImageRelation = relation;
            Invalidate();
        }

        public void SetStringFormatAlignment(StringAlignment alignment)
        {
            textAlignment = alignment;
            Invalidate();
        }

        /// <summary>
        /// The space in pixels between the picture and the text (6 unless set); the sliding panel's
        /// no-data notice sets it.
        /// </summary>
        public void SetSpacing(int pixels)
        {
            spacing = pixels;
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle client = ClientRectangle;
            Size imageSize = image != null ? image.Size : Size.Empty;
            bool hasText = !string.IsNullOrEmpty(Text);
            Size textSize = hasText ? Size.Ceiling(e.Graphics.MeasureString(Text, Font, client.Width)) : Size.Empty;
            int gap = image != null && hasText ? spacing : 0;
            bool vertical = textImageRelation == TextImageRelation.ImageAboveText || textImageRelation == TextImageRelation.TextAboveImage;
            bool textFirst = textImageRelation == TextImageRelation.TextAboveImage || textImageRelation == TextImageRelation.TextBeforeImage;

            Rectangle imageRect;
            Rectangle textRect;
            if (textImageRelation == TextImageRelation.Overlay)
            {
                imageRect = new Rectangle(client.X + (client.Width - imageSize.Width) / 2, client.Y + (client.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
                textRect = client;
            }
            else if (vertical)
            {
                int top = client.Y + (client.Height - (imageSize.Height + gap + textSize.Height)) / 2;
                int imageTop = textFirst ? top + textSize.Height + gap : top;
                imageRect = new Rectangle(client.X + (client.Width - imageSize.Width) / 2, imageTop, imageSize.Width, imageSize.Height);
                // The text gets the whole band beside the picture; its alignment places it in that band.
                textRect = textFirst
                    ? Rectangle.FromLTRB(client.Left, client.Top, client.Right, imageRect.Top - gap)
                    : Rectangle.FromLTRB(client.Left, imageRect.Bottom + gap, client.Right, client.Bottom);
            }
            else
            {
                int left = client.X + (client.Width - (imageSize.Width + gap + textSize.Width)) / 2;
                int imageLeft = textFirst ? left + textSize.Width + gap : left;
                imageRect = new Rectangle(imageLeft, client.Y + (client.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
                textRect = textFirst
                    ? Rectangle.FromLTRB(client.Left, client.Top, imageRect.Left - gap, client.Bottom)
                    : Rectangle.FromLTRB(imageRect.Right + gap, client.Top, client.Right, client.Bottom);
            }

            if (image != null)
            {
                e.Graphics.DrawImage(image, imageRect);
            }
            if (hasText)
            {
                using (var format = new StringFormat())
                using (var brush = new SolidBrush(ForeColor))
                {
                    // The alignment set applies across the band (away from or towards the picture);
                    // along the band the text is centred.
                    StringAlignment across = textFirst ? Opposite(textAlignment) : textAlignment;
                    format.Alignment = vertical ? StringAlignment.Center : across;
                    format.LineAlignment = vertical ? across : StringAlignment.Center;
                    if (textImageRelation == TextImageRelation.Overlay)
                    {
                        format.Alignment = textAlignment;
                        format.LineAlignment = textAlignment;
                    }
                    e.Graphics.DrawString(Text, Font, brush, textRect, format);
                }
            }
        }

        private static StringAlignment Opposite(StringAlignment alignment)
        {
            return alignment == StringAlignment.Near ? StringAlignment.Far : alignment == StringAlignment.Far ? StringAlignment.Near : alignment;
        }
    }
}
