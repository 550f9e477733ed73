/*
 * Draws a themed color swatch button. The static DrawColorButton paints a background, then a fill,
 * then a border chosen by state, then optional contrasting text. The fill is the swatch color, a
 * disabled fill, or a "no color" image for transparent or empty colors. OnPaint routes the
 * control's BackColor, Title and MainButtonState through DrawColorButton. Pens, brushes, the image
 * and the text font are static fields shared by every instance: the static constructor loads them,
 * and registers LoadThemeResources so theme changes replace them. Each new instance also resets
 * the shared text font from its constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
    [Controls2.ScreenName("AdvancedColorButton")]
    public class AdvancedColorButton : AdvancedButton, Resources.IThemeable
    {
        /// <summary>
        /// Shared drawing resources that LoadThemeResources replaces together; DrawColorButton
        /// reads them, so they must be loaded before any painting, which the static constructor
        /// does.
        /// </summary>
        private static Pen defaultBorderPen;
        private static Pen hoverBorderPen;
        private static Pen disableBorderPen;
        private static Brush disableBrush;
        private static Core2.ImageResource noColor;
        private static Font textFont;

        /// <summary>
        /// Text drawn centered on the swatch by OnPaint; null draws no text.
        /// </summary>
        public string Title;

        public AdvancedColorButton()
        {
            // Sets both this control's Font and the shared textFont that DrawColorButton measures
            // and draws with.
            Font = textFont = AppContext2.Instance.GetFonts().GetMenuFont();
        }

        static AdvancedColorButton()
        {
            LoadThemeResources();
            // Runs LoadThemeResources again on each theme change, replacing the shared pens,
            // brushes and image.
            ThemeManager.Instance.AddThemeChangedHandler(new Core2.SmartCallback(LoadThemeResources), true);
        }

        /// <summary>
        /// Does nothing; every themed resource this class uses is static and is refreshed by
        /// LoadThemeResources instead.
        /// </summary>
        public void ThemeChanged()
        {

        }

        public static void LoadThemeResources()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            hoverBorderPen = BrushFactory.CreatePen(colors.ColorAdvancedSelector_BorderHoverColor);
            defaultBorderPen = BrushFactory.CreatePen(colors.ColorAdvancedSelector_BorderDefaultColor);
            disableBorderPen = BrushFactory.CreatePen(colors.ColorAdvancedSelector_BorderDisabledColor);
            disableBrush = BrushFactory.CreateSolidBrush(colors.ColorAdvancedSelector_DisabledColor);
            noColor = new Core2.ImageResource("components.ColorPicker.49x20_emptyColor.png");
        }

        public static void DrawColorButton(Graphics gr, Rectangle displayRect, Color color, string text, AdvancedButtonState state = AdvancedButtonState.Normal, App.Runtime.ScaleMode thread = App.Runtime.ScaleMode.Control)
        {
            // Inner rectangle inset 2 pixels on each side, leaving room for the border; a 53x25
            // rectangle at (0,0) gives (2,2,49,21).
            Rectangle displayRectNoBorder = new Rectangle(displayRect.X + 2, displayRect.Y + 2, displayRect.Width - 4, displayRect.Height - 4);
            gr.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.ContentBackgroundBrush, displayRect);

            // A fully transparent or empty color shows the no-color image, whatever the state, so
            // Disabled only changes the fill of real colors.
            if (color == Color.Transparent || color == Color.Empty || color.A == 0)
            {
                gr.DrawImage(noColor.GetImage(thread), displayRectNoBorder);
            }
            else
            {
                if (state == AdvancedButtonState.Disabled)
                {
                    gr.FillRectangle(disableBrush, displayRectNoBorder);
                }
                else
                {
                    // A new brush is created per call because the color varies, and is disposed
                    // right after the fill.
                    using (var fillBrush = new SolidBrush(color))
                    {
                        gr.FillRectangle(fillBrush, displayRectNoBorder);
                    }
                }
            }
            // Hover is checked first, then Disabled; every other state uses the default border.
            Pen borderPen = state == AdvancedButtonState.Hover ? hoverBorderPen : (state == AdvancedButtonState.Disabled ? disableBorderPen : defaultBorderPen);
            // Width and height shrink by the pen width so the right and bottom edges stay inside;
            // a 1-pixel pen on a 53x25 rectangle outlines x 0..52, y 0..24.
            gr.DrawRectangle(borderPen, new Rectangle(displayRect.X, displayRect.Y, displayRect.Width - (int)borderPen.Width, displayRect.Height - (int)borderPen.Width));
            // Text is skipped in exactly the cases that show the no-color image.
            if (text != null && color != Color.Transparent && color != Color.Empty && color.A != 0)
            {
                // Text is centered horizontally, 5 pixels from the top, in a color that contrasts
                // with the fill (black or white by the fill's luminance).
                using (var textBrush = new SolidBrush(ChartStyles.ColorHelper.GetContrastColor(color)))
                {
                    gr.DrawString(text, textFont, textBrush, displayRect.Left + displayRect.Width / 2 - gr.MeasureString(text, textFont).Width / 2, displayRect.Top + 5);
                }
            }
        }

        /// <summary>
        /// Clears all hover and press flags, then repaints right away.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mouseIn = false;
            mouseSplitIn = false;
            mouseDown = false;
            mouseSplitDown = false;
            Refresh();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Any exception thrown by the base mouse-move handling is swallowed here.
            try
            {
                base.OnMouseMove(e);
            }
            catch
            {
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // Paints with the UI scale mode, while DrawColorButton's default is Control.
            DrawColorButton(pevent.Graphics, DisplayRectangle, BackColor, Title, MainButtonState, App.Runtime.ScaleMode.UI);
        }
    }
}
