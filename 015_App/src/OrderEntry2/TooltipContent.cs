using System.Collections.Generic;
using System.Linq;

namespace OrderEntry2
{
	/// <summary>
	/// A status bar ticket (the terminal's tooltip item): a header and a text, given as two texts (localization keys
	/// for the system tickets) or as lines, which are joined one per line.
	/// </summary>
	public class TooltipContent : NetTrader.TooltipItem
	{
		public TooltipContent(string header, string text, Resources.TooltipType type)
			: base(header, text, type)
		{
		}

		public TooltipContent(List<TooltipLine> headers, List<TooltipLine> texts, Resources.TooltipType type)
			: base(Join(headers), Join(texts), type)
		{
		}

		private static string Join(List<TooltipLine> lines)
		{
			return lines == null ? string.Empty : string.Join(System.Environment.NewLine, lines.Where(l => l != null).Select(l => l.Text));
		}
	}
}
