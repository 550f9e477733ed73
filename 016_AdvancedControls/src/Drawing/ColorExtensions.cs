/*
 * Converts System.Drawing colours into GDI+ brushes and pens, and into WPF colours. Empty and
 * Transparent give null instead of a brush or pen, so callers must check for null. By the usual
 * Color equality, a colour built from ARGB with alpha 0 matches neither and still gets one. The
 * width and dash overloads start from the 1-pixel pen and change it.
 */
using System.Windows.Media;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using SolidBrush = System.Drawing.SolidBrush;

namespace Drawing
{
	internal static class ColorExtensions
	{
		#region SolidBrush

		internal static SolidBrush ToSolidBrush(this Color color)
		{
			if (color == Color.Empty || color == Color.Transparent)
				return null;

			return new SolidBrush(color);
		}

		#endregion

		#region Pen

		internal static Pen ToPen(this Color color)
		{
			if (color == Color.Empty || color == Color.Transparent)
				return null;

			return new Pen(color, 1);
		}

		internal static Pen ToPen(this Color color, float width)
		{
			var ret = ToPen(color);
			if (ret != null)
				ret.Width = width;
			return ret;
		}

		internal static Pen ToPen(this Color color, float width, System.Drawing.Drawing2D.DashStyle dashStyle)
		{
			var ret = ToPen(color);
			if (ret != null)
			{
				ret.Width = width;
				ret.DashStyle = dashStyle;
			}

			return ret;
		}
		#endregion

		#region Converters
		/// <summary>
		/// Copies alpha and each colour channel unchanged.
		/// </summary>
		internal static System.Windows.Media.Color ToMediaColor(this Color color)
		{
			return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
		}
		#endregion
	}
}
