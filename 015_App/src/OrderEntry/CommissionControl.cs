using System.Windows.Forms;

namespace OrderEntry
{
	/// <summary>The order entry's commission input: the commission the user sets for the order (none when empty).</summary>
	public class CommissionControl : Panel
	{
		public double? CommissionValue { get; set; }
	}
}
