/*
 * Button that draws its image and text side by side and centres the pair as one group. The image
 * sits on the left by default, or right of the text when ImageAlign is MiddleRight. DrawButton
 * fills and frames the client area with the style for the current button state, then measures the
 * text. It places each part from the group's left edge and centres each vertically within the
 * taller of the two.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Drawing;
using System.Windows.Forms;


namespace com.TalnoNor.Trading.controls.element.StepsControl
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal class ImageBesideTextButton : AdvancedButton

    {
        public int SpacingBetweenImageAndText { get; set; }


        public ImageBesideTextButton() { ImageAlign = ContentAlignment.MiddleLeft; }

        protected override void DrawButton(PaintEventArgs e)
        {
            var current = _styles[Style].GetCurrentStyle(MainButtonState);
            var brush = current.TextStyle;
            var brush2 = current.FontColorTextStyle;
            var pen = current.BorderStyle;
            // A custom border pen, when set, overrides the style's border.
            if (CustomBorderPen != null)
                pen = CustomBorderPen;

            Core2.AppContext2.DrawFramedRectangle(
                e.Graphics,
                brush,
                pen,
                ClientRectangle,
                null,
                MainButtonGroupLocation,
                true,
                7);

            var image = base.GetImage(MainButtonState);

            string text = this.Text ?? string.Empty;

            // Measuring is capped at the client width, so long text wraps and grows in height.
            Size textSize = e.Graphics.MeasureString(text, Font, ClientRectangle.Width, sf).ToSize();

            int textWidth = textSize.Width + 5;
            int textHeight = textSize.Height;

            int imgWidth = image?.Width ?? 0;
            int imgHeight = image?.Height ?? 0;

            int totalWidth = textWidth + (image != null ? imgWidth : 0);
            // The gap counts only when both an image and text are present.
            if (image != null && text.Length > 0) totalWidth += SpacingBetweenImageAndText;

            int maxHeight = Math.Max(imgHeight, textHeight);

            // Центрирование всей группы картинка+текст
            int groupLeft = (ClientRectangle.Width - totalWidth) / 2;
            int groupTop = (ClientRectangle.Height - maxHeight) / 2;

            // Example: width 100, text 40 plus 5, image 16 and spacing 4 give a total of 65 and
            // groupLeft 17, so the image draws at 17 and the text at 37. Alignments other than
            // MiddleLeft and MiddleRight draw only the background.
            switch (ImageAlign)
            {
                case ContentAlignment.MiddleLeft:
                    int currentLeft = groupLeft;
                    if (image != null)
                    {
                        e.Graphics.DrawImage(image, currentLeft, groupTop + (maxHeight - imgHeight) / 2, imgWidth, imgHeight);
                        currentLeft += imgWidth + SpacingBetweenImageAndText;
                    }
                    // The minus one lifts the text one pixel above its centred spot.
                    Rectangle textRectLeft = new Rectangle(currentLeft, groupTop + (maxHeight - textHeight) / 2 - 1, textWidth, textHeight);
                    e.Graphics.DrawString(text, Font, brush2, textRectLeft, sf);
                    break;

                case ContentAlignment.MiddleRight:
                    int currentLeft2 = groupLeft;
                    Rectangle textRectRight = new Rectangle(currentLeft2, groupTop + (maxHeight - textHeight) / 2 - 1, textWidth, textHeight);
                    e.Graphics.DrawString(text, Font, brush2, textRectRight, sf);
                    // The gap is added here even without an image, but nothing is drawn after it
                    // then.
                    currentLeft2 += textWidth + SpacingBetweenImageAndText;
                    if (image != null)
                    {
                        e.Graphics.DrawImage(image, currentLeft2, groupTop + (maxHeight - imgHeight) / 2, imgWidth, imgHeight);
                    }
                    break;
            }

        }
    }
}
