/*
 * Describes one table column by its display index, header text, tooltip and screen rectangle, each
 * a settable property.
 */
using System.Drawing;
using System.Reflection;

namespace ClientApi.api.panels.get
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal class ColumnData
	{
		public int DisplayIndex { get; set; }

		public string HeaderText { get; set; }

		public string ToolTip { get; set; }

		public Rectangle DisplayRectangle { get; set; }
	}
}
