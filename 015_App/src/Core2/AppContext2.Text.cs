using System.Drawing;

namespace Core2
{
	/// <summary>
	/// Text with the theme's shadow (ThemeManager.DrawShadowedText: the shadow brush 1 px off, then the text;
	/// a null brush is not drawn), under the names the message forms and the notice popup call.
	/// </summary>
	public partial class AppContext2
	{
		public static void DrawString(string text, Font font, Graphics gr, Brush textBrush, Brush shadowBrush, Rectangle rect, StringFormat sf, TextDrawOptions options)
		{
			App.Runtime.ThemeManager.DrawShadowedText(text, font, gr, textBrush, shadowBrush, rect, sf);
		}

		/// <summary>
		/// Without a StringFormat the text is laid out with the given horizontal alignment.
		/// </summary>
		public static void DrawShadowedString(string text, Font font, Graphics gr, Brush textBrush, Brush shadowBrush, Rectangle rect, StringFormat sf, TextAlignment alignment)
		{
			if (sf != null)
			{
				App.Runtime.ThemeManager.DrawShadowedText(text, font, gr, textBrush, shadowBrush, rect, sf);
				return;
			}
			using (StringFormat format = new StringFormat { Alignment = (StringAlignment)alignment })
			{
				App.Runtime.ThemeManager.DrawShadowedText(text, font, gr, textBrush, shadowBrush, rect, format);
			}
		}

		public static void DrawShadowedString(string text, Font font, Graphics gr, Brush textBrush, Brush shadowBrush, float x, float y, StringFormat sf, TextAlignment alignment)
		{
			if (sf != null)
			{
				App.Runtime.ThemeManager.DrawShadowedTextAt(text, font, gr, textBrush, shadowBrush, x, y, sf);
				return;
			}
			using (StringFormat format = new StringFormat { Alignment = (StringAlignment)alignment })
			{
				App.Runtime.ThemeManager.DrawShadowedTextAt(text, font, gr, textBrush, shadowBrush, x, y, format);
			}
		}
	}
}
