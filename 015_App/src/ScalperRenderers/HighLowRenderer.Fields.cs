using System.Drawing;

namespace ScalperRenderers
{
	/// <summary>The high-low row's colours and their brushes (each colour property rebuilds its brush).</summary>
	partial class HighLowRenderer
	{
		private Color backColor;
		private SolidBrush backBrush;
		private Color spreadColor;
		private SolidBrush spreadBrush;
		private Color barColor;
		private SolidBrush barBrush;
	}
}
