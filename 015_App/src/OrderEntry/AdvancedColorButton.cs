/*
 * Draws a colour swatch button with a theme-coloured border and an optional centred label. The
 * static constructor loads the pens, the disabled brush and the empty-colour image into static
 * fields, and it reloads them on every theme change, so all instances share one set.
 * DrawColorButton is static and reads the static labelFont that each instance constructor assigns.
 * OnPaint passes the control's own BackColor and buttonText to it.
 */
using Localization;
using AppSettings;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System;
using System.Drawing;
using System.Windows.Forms;
namespace OrderEntry
{
	[ControlName("AdvancedColorButton")]
	public partial class AdvancedColorButton : AdvancedButton, IThemeable
	{
		public AdvancedColorButton()
		{
			Font = (labelFont = ThemeManager.Current2().ThemePalette.Font_12px_bold);
		}

		static AdvancedColorButton()
		{
			LoadResources();
			// Re-running LoadResources on theme change replaces the shared pens and image for
			// every instance at once.
			ThemeManager.Current2().SubscribeThemeChanged(LoadResources, true);
		}

		public void ThemeChanged()
		{
		}

		public static void LoadResources()
		{
			hoverPen = ThemeManager.Current2().ThemePalette.ColorAdvancedSelector_BorderHoverPen;
			defaultPen = ThemeManager.Current2().ThemePalette.ColorAdvancedSelector_BorderDefaultPen;
			disabledPen = ThemeManager.Current2().ThemePalette.ColorAdvancedSelector_BorderDisabledPen;
			disabledBrush = ThemeManager.Current2().ThemePalette.ColorAdvancedSelector_DisabledColorBrush;
			emptyColorImage = new ThemedImage("components.ColorPicker.49x20_emptyColor.png");
		}

		public static void DrawColorButton(Graphics gr, Rectangle displayRect, Color color, string text, AdvancedButtonState state = AdvancedButtonState.Default, IconSize thread = IconSize.Large)
		{
			// Inset of 2 px per side keeps the fill inside the border: a 53x25 display area gives
			// a 49x21 fill at (2,2).
			Rectangle rectangle = new Rectangle(displayRect.X + 2, displayRect.Y + 2, displayRect.Width - 4, displayRect.Height - 4);
			gr.FillRectangle(ThemeManager.Current2().ThemePalette.ContentBackGroundColorBrush, displayRect);
			// A transparent, empty or zero-alpha colour counts as "no colour" and shows the
			// empty-colour image instead of a fill.
			if (color == Color.Transparent || color == Color.Empty || (int)color.A == 0)
			{
				gr.DrawImage(emptyColorImage.GetImage(thread), rectangle);
			}
			else
			{
				// In the disabled state the real colour is hidden behind the theme's disabled
				// brush.
				if (state == AdvancedButtonState.Disable)
				{
					gr.FillRectangle(disabledBrush, rectangle);
				}
				else
				{
					using (SolidBrush fillBrush = new SolidBrush(color))
					{
						gr.FillRectangle(fillBrush, rectangle);
					}
				}
			}
			Pen pen = ((state == AdvancedButtonState.Hover) ? hoverPen : ((state == AdvancedButtonState.Disable) ? disabledPen : defaultPen));
			// The width and height are reduced by the pen width so the border stays inside the
			// area: a 1 px pen on 53x25 draws a 52x24 rectangle.
			gr.DrawRectangle(pen, new Rectangle(displayRect.X, displayRect.Y, displayRect.Width - (int)pen.Width, displayRect.Height - (int)pen.Width));
			// Text is drawn only over a real colour, and its brush is picked from that colour so
			// it contrasts with the fill.
			if (text != null && !(color == Color.Transparent) && !(color == Color.Empty) && (int)color.A != 0)
			{
				using (SolidBrush textBrush = new SolidBrush(color.getTextColorAccuordingToBackgroud(false)))
				{
					// Centred horizontally with integer half-width: Left 0, width 53 and a text 20
					// px wide give x = 26 - 10 = 16. The text sits 5 px below the top.
					gr.DrawString(text, labelFont, textBrush, (float)(displayRect.Left + displayRect.Width / 2) - gr.MeasureString(text, labelFont).Width / 2f, displayRect.Top + 5);
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Clears all hover and press flags, then repaints so the hover border goes away.
			mouseIn = false;
			mouseSplitIn = false;
			mouseDown = false;
			mouseSplitDown = false;
			Refresh();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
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
			// Uses the small image size for the empty-colour image.
			DrawColorButton(pevent.Graphics, base.DisplayRectangle, base.BackColor, buttonText, base.ButtonState, IconSize.Small);
		}
	}
}
