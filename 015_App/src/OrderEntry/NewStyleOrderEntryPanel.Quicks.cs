using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
	/// <summary>
	/// The caption and the holder panel of the quick-order row that wider layouts of the chart order
	/// entry show above the quick buttons; this entry lays its quick buttons out directly on itself,
	/// so the two stay empty and off the panel, and the compact entry hides them.
	/// </summary>
	public partial class NewStyleOrderEntryPanel
	{
		protected readonly AdvancedLabel lblQuicks = new AdvancedLabel();
		protected readonly Panel pnlQuicks = new Panel();
	}
}
