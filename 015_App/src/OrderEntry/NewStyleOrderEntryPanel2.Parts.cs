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

		/// <summary>
		/// The summed-quantity box of the entries that show one, whose header title this compact
		/// entry hides. The compact entry builds no such box in this version, so the field stays
		/// null and the constructor's guard skips it.
		/// </summary>
		private SumQuantityBox bdlcSumQuantity;

		private sealed class SumQuantityBox
		{
			public SumQuantityHeader Header { get; set; }
		}

		private sealed class SumQuantityHeader
		{
			public bool ShowTitle { get; set; } = true;
		}

		/// <summary>
		/// The key the order is booked under for the account: the account's id (an account keys
		/// its orders the same way whatever the instrument, so the symbol does not change it);
		/// null without an account.
		/// </summary>
		private static string GetAccountKey(com.TalnoNor.Trading.cache.Account account, IInstrument symbol)
		{
			return account?.AccountId;
		}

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
