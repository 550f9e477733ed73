using System.Drawing;

namespace Localization
{
	/// <summary>
	/// Shared string formats for text drawn in a rectangle.
	/// </summary>
	public static class TextFormats
	{
		public static readonly StringFormat CenterCenter = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
		public static readonly StringFormat LeftCenter = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
		public static readonly StringFormat RightCenter = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
	}
}
