using System.Drawing.Drawing2D;

namespace ControlLayout
{
	public partial class LineStyleSet
	{
		/// <summary>The styles as the line style list draws them (DashStyles).</summary>
		public DashStyle[] LineStyles
		{
			get { return DashStyles; }
		}

		/// <summary>The list's items: the styles' numbers (Indices), the value a line style field stores.</summary>
		public int[] StyleItems
		{
			get { return Indices; }
		}
	}
}
