/*
 * Describes one table row by its GUID, a selectable flag and a cell list that starts empty.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.api.panels.get
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal class RowData
	{
		public string GUID { get; set; }

		public bool Selectable { get; set; }

		public List<CellData> CellsData { get; private set; } = new List<CellData>();
	}
}
