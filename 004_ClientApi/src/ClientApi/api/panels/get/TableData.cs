/*
 * Groups a table's GUID with column and row lists, both created empty so callers can add to them
 * without null checks.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.api.panels.get
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal class TableData
	{
		public string GUID { get; set; }

		public List<ColumnData> ColumnsData { get; private set; } = new List<ColumnData>();

		public List<RowData> RowsData { get; private set; } = new List<RowData>();
	}
}
