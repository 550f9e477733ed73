using System.Windows.Forms;

namespace OrderEntry
{
	/// <summary>
	/// The compact entry's own layout parts: the switch its constructor sets to say that the entry
	/// labels its pending orders (the pending-orders caption it lays out), and the 2-pixel full-width
	/// strip UpdateControls places between the pending orders and the symbol row (created on first
	/// layout, in the entry's own colours, so it only separates the two rows).
	/// </summary>
	public partial class NewStyleOrderEntryPanel2
	{
		private bool lLabelOrders;

		private Panel longShortStrip;

		private Panel pnlLongShort
		{
			get
			{
				if (longShortStrip == null)
				{
					longShortStrip = new Panel { TabStop = false };
					Controls.Add(longShortStrip);
				}
				return longShortStrip;
			}
		}
	}
}
