/*
 * Carries everything needed to paint one grid cell: table, row item, column index, cell, font,
 * string format, brush and bounds. All of them are given once, in the constructor. IsHandled
 * starts false.
 */
using App.Grid;
using System;
using System.Drawing;

namespace GridCellEditors
{
	using QuickTable = QuickTableControls.QuickTable;
	public partial class CellPaintEventArgs : EventArgs
	{
		public bool IsHandled;
		/// <summary>
		/// -1 is the value before the constructor sets the real index.
		/// </summary>
		public int ColumnIndex = -1;
		public Font CellFont;
		public StringFormat ContentFormat;
		public SolidBrush CellBrush;
		public Rectangle CellBounds;
		public CellPaintEventArgs(QuickTable table, GridItem rowItem, int columnIndex, ColumnCell cell, Font curFont, StringFormat contentSF, SolidBrush cellBrush, Rectangle cellRect)
		{
			this.Table = table;
			this.RowItem = rowItem;
			this.ColumnIndex = columnIndex;
			this.Cell = cell;
			this.CellFont = curFont;
			this.ContentFormat = contentSF;
			this.CellBrush = cellBrush;
			this.CellBounds = cellRect;
		}
	}
}
