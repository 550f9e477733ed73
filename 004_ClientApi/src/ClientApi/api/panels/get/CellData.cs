/*
 * Holds one table cell's state: its GUID, value, read-only flag, tooltip and screen rectangle,
 * each a plain settable property.
 */
using System.Drawing;
using System.Reflection;

namespace ClientApi.api.panels.get
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal class CellData
	{
		public string GUID { get; set; }

		public object Value { get; set; }

		public bool ReadOnly { get; set; } // Признак невозможности изменения значения ячейки

		public string ToolTip { get; set; }

		public Rectangle DisplayRectangle { get; set; }
	}
}
