using System.Drawing;

namespace OrderEntry2
{
	/// <summary>
	/// The data-source header's drawing state, loaded from the theme (colours, pens, brushes, the
	/// expand/collapse arrows), its text and font, the tooltip shown last, and whether the parent
	/// allows changing its instrument.
	/// </summary>
	partial class DataSourceControl
	{
		private readonly bool isAllowedByParent;
		private Font font;
		private string text;
		private Color backColorDefault;
		private Color backColorHovered;
		private Brush separatorBrush;
		private Brush defaultTextBrush;
		private Brush hoveredTextBrush;
		private Brush disabledTextBrush;
		private Pen defaultBorderPen;
		private Pen hoveredBorderPen;
		private Bitmap expandImage;
		private Bitmap expandHoverImage;
		private Bitmap expandDisabledImage;
		private Bitmap collapseImage;
		private Bitmap collapseHoverImage;
		private Charting.TooltipInfo currentTooltip;
	}
}
