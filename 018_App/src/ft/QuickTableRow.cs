/*
 * An ordered list of cells. The single-argument AddCell uses the value's ToString as the text, and
 * an empty string for null.
 */
using System.Collections.Generic;

namespace ft
{
	public class QuickTableRow
	{
		public List<QuickTableCell> Cells;

		public const string TotalsLabel = "Totals:";

		public const string TotalLabel = "Total";

		/// <summary>
		/// Needs at least one cell. A row is a total row when its first cell's text exactly equals
		/// either label.
		/// </summary>
		public bool IsTotalRow => Cells[0].Text == "Totals:" || Cells[0].Text == "Total";

		public QuickTableRow()
		{
			Cells = new List<QuickTableCell>();
		}

		public void AddCell(string label, object value)
		{
			Cells.Add(new QuickTableCell
			{
				Text = label,
				Value = value
			});
		}

		public void AddCell(object value)
		{
			Cells.Add(new QuickTableCell
			{
				Text = ((value != null) ? value.ToString() : ""),
				Value = value
			});
		}
	}
}
