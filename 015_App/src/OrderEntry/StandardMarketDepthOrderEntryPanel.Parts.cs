using System.Collections;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
	/// <summary>
	/// The rows the depth panel's compact entry hides, under the names its layout gives them.
	/// Three are the base entry's own controls: the account row's caption (accountSelector; the
	/// account list itself is AccountList), the side row's caption (sideSelector; the compact entry
	/// trades with its buy and sell buttons) and the care comment box (notesControl). The others are
	/// rows of the other rendering's entry that this entry does not have - route, the separate SL,
	/// TP and trailing-stop pickers (here all in the SL/TP control), expiry date and time, the
	/// position and account info strips, the quantity-type picker and the price lock: the compact
	/// entry never shows them, so they are kept hidden and are not added to its controls. The
	/// advanced parameters view is not built by this entry (null), so the guarded lines skip it.
	/// </summary>
	public partial class StandardMarketDepthOrderEntryPanel
	{

		private readonly Control routeSelector = Hidden();
		private readonly Control routeLabel = Hidden();
		private readonly Control stopLossSelector = Hidden();
		private readonly Control takeProfitSelector = Hidden();
		private readonly Control trailingStopSelector = Hidden();
		private readonly Control expiryDatePicker = Hidden();
		private readonly Control expiryTimePicker = Hidden();
		private readonly Control expiryLabel = Hidden();
		private readonly Control positionInfoControl = Hidden();
		private readonly Control accountInfoControl = Hidden();
		private readonly Control quantityTypeSelector = Hidden();
		private readonly Control priceLockControl = Hidden();

		private ParamsView advancedParamsView;

		private static Control Hidden()
		{
			return new Control { Visible = false };
		}

		/// <summary>A view of the order type's advanced parameters (not built by this entry).</summary>
		private sealed class ParamsView
		{
			public bool Visible { get; set; }

			public ArrayList Parameters { get; set; }
		}
	}
}
