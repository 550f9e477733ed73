using System.Drawing;

namespace Positions
{
	/// <summary>
	/// A brush of the depth table whose colour the market depth panel's colour settings change:
	/// the painting code takes its brush, the settings read and set its colour.
	/// </summary>
	public class ThemeBrush
	{
		private SolidBrush brush;

		public ThemeBrush(Color color)
		{
			brush = new SolidBrush(color);
		}

		public Brush GetBrush()
		{
			return brush;
		}

		public Color GetColor()
		{
			return brush.Color;
		}

		public void SetColor(Color color)
		{
			brush.Color = color;
		}
	}
}
