using System.Drawing;

namespace Positions
{
	/// <summary>
	/// Makes the depth table's brushes from the theme's colours.
	/// </summary>
	public static class ThemeBrushFactory
	{
		public static ThemeBrush FromColor(Color color)
		{
			return new ThemeBrush(color);
		}
	}
}
