using System.Drawing;

namespace OrderEntry2
{
	/// <summary>The number box's special value colour, as the option analyzer's designer sets it.</summary>
	internal static class NumericControlExtensions
	{
		/// <summary>
		/// The colour the value is shown in when it is a special value; the box keeps one colour for its text, so a colour
		/// given paints the text and Color.Empty (what the designer sets) leaves the theme's colour.
		/// </summary>
		public static void SetSpecialValueColor(this AdvancedControls.NumericControl box, Color color)
		{
			if (!color.IsEmpty)
				box.ForeColor = color;
		}
	}
}
