using System.Collections.Generic;
using System.Drawing;

namespace ScalperRenderers
{
	/// <summary>
	/// The ladder grid's state: the columns whose right edges get a vertical line (the control adds them through
	/// HighlightedColumns), which lines are drawn, and the grid colour and its pen.
	/// </summary>
	partial class LadderGridRenderer
	{
		private List<ColumnRenderer> columns;
		private GridDrawType gridType;
		private Color gridColor;
		private Pen gridPen;

		public List<ColumnRenderer> HighlightedColumns => columns;
	}
}
