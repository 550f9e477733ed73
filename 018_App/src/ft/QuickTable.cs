/*
 * Stores a named table as columns and rows, with string metadata, and finds cells by column name.
 */
using System.Collections.Generic;
using System.Linq;

namespace ft
{
	public class QuickTable
	{
		public string Name;

		public string Description;

		public string FetchSize;

		public List<QuickTableColumn> Columns;

		public List<QuickTableRow> Rows;

		public QuickTable()
		{
			Name = string.Empty;
			Description = string.Empty;
			FetchSize = string.Empty;
			Columns = new List<QuickTableColumn>();
			Rows = new List<QuickTableRow>();
		}

		/// <summary>
		/// Returns null when the column is unknown or the row has too few cells. A rowIndex outside
		/// Rows throws from the list indexer.
		/// </summary>
		public QuickTableCell GetCell(string columnName, int rowIndex)
		{
			int num = IndexOfColumn(columnName);
			if (num >= 0 && num < Rows[rowIndex].Cells.Count)
			{
				return Rows[rowIndex].Cells[num];
			}
			return null;
		}

		public bool HasColumn(string columnName)
		{
			return IndexOfColumn(columnName) != -1;
		}

		private int IndexOfColumn(string columnName)
		{
			// Matching is case-sensitive, the first column with that name wins, and -1 means no
			// column has the name.
			return Columns.Select((QuickTableColumn c) => c.ColumnName).ToList().IndexOf(columnName);
		}
	}
}
