using System.Drawing;

namespace Core2
{
	/// <summary>
	/// Text drawn in a rectangle with a padding kept free on every side (the account widget's tile header and
	/// value).
	/// </summary>
	public static class TextDrawing
	{
		public static void DrawString(Graphics gr, string text, Font font, Brush brush, Rectangle rect, StringFormat format, int padding)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			Rectangle inner = rect;
			inner.Inflate(-padding, -padding);
			if (inner.Width <= 0 || inner.Height <= 0)
			{
				return;
			}
			gr.DrawString(text, font, brush, inner, format);
		}
	}
}
