using System.Drawing;
using Core2;

/// <summary>
/// Text with the theme's shadow (ThemeManager.DrawShadowedText: the shadow brush 1 px off, then the text;
/// a null brush is not drawn), under the names the message forms and the notice popup call.
/// </summary>
public partial class AppContext2
{
	/// <summary>
	/// A text in a rectangle, vertically centred and cut with an ellipsis, in its own font (the control's font
	/// when none is given), with the theme's shadow when a shadow brush is given.
	/// </summary>
	public static void DrawText(string text, Font controlFont, Graphics gr, Brush textBrush, Brush shadowBrush, Rectangle rect, Font font, TextAlign align)
	{
		using (StringFormat format = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
		{
			App.Runtime.ThemeManager.DrawShadowedText(text, font ?? controlFont, gr, textBrush, shadowBrush, rect, format);
		}
	}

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
