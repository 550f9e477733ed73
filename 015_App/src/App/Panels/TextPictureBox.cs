using System.Drawing;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// A picture box that also shows a text (the Trading Central panel's report picture, and its
    /// "no data" state: an image before a text): the text is drawn in the fore colour with the
    /// alignment set, beside the image (ImageBeforeText) or over it (Overlay).
    /// </summary>
    public class TextPictureBox : PictureBox
    {
        private StringAlignment textAlignment = StringAlignment.Center;
        private TextImageRelation relation = TextImageRelation.Overlay;

        public TextPictureBox()
        {
            SizeMode = PictureBoxSizeMode.Zoom;
        }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        public void SetTextAlignment(StringAlignment alignment) { textAlignment = alignment; Invalidate(); }

        public void SetTextImageRelation(TextImageRelation value) { relation = value; Invalidate(); }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (relation == TextImageRelation.ImageBeforeText && Image != null && !string.IsNullOrEmpty(Text))
            {
                // The image sits left of the middle and the text right of it.
                Size size = Image.Size;
                int x = ClientRectangle.Width / 2 - size.Width - 4;
                int y = (ClientRectangle.Height - size.Height) / 2;
                pe.Graphics.DrawImage(Image, new Rectangle(System.Math.Max(0, x), System.Math.Max(0, y), size.Width, size.Height));
                var textRect = new Rectangle(ClientRectangle.Width / 2 + 4, 0, ClientRectangle.Width / 2 - 4, ClientRectangle.Height);
                using (var brush = new SolidBrush(ForeColor))
                using (var format = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center })
                    pe.Graphics.DrawString(Text, Font, brush, textRect, format);
                return;
            }
            base.OnPaint(pe);
            if (!string.IsNullOrEmpty(Text))
            {
                using (var brush = new SolidBrush(ForeColor))
                using (var format = new StringFormat { Alignment = textAlignment, LineAlignment = StringAlignment.Center })
                    pe.Graphics.DrawString(Text, Font, brush, ClientRectangle, format);
            }
        }
    }
}
