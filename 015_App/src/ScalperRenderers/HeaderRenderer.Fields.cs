using System.Collections.Generic;
using System.Drawing;

namespace ScalperRenderers
{
	/// <summary>
	/// The column header's state: the columns it titles (the control adds them through ColumnsContainer), its
	/// caption font, layout and colours, and the drag of a column's right edge (the column, and its width and
	/// right edge when the drag began).
	/// </summary>
	partial class HeaderRenderer
	{
		private List<ColumnRenderer> columns;
		private Font headerFont;
		private StringFormat headerFormat;
		private Color fontColor;
		private SolidBrush fontBrush;
		private Color separatorColor;
		private Pen separatorPen;
		private bool isResizing;
		private ColumnRenderer resizedColumn;
		private int savedWidth;
		private int savedRight;

		public List<ColumnRenderer> ColumnsContainer => columns;
	}
}
