using System.Drawing;

namespace OrderEntry2
{
	/// <summary>
	/// The SL/TP panel's members under the advanced order entry's names: the order's cash amount in cash
	/// mode, an immediate refresh of the risk figures, and the colours of the stop loss rows.
	/// </summary>
	public partial class SlTpControl
	{
		private decimal cashAmount;

		/// <summary>The order's cost in cash mode; the risk figures are worked out again on the next tick.</summary>
		public decimal CashAmount
		{
			get { return cashAmount; }
			set
			{
				cashAmount = value;
				MarkDirty();
			}
		}

		/// <summary>Works the risk figures out now rather than on the next tick.</summary>
		public void RefreshValues()
		{
			MarkDirty();
			Tick();
		}

		/// <summary>
		/// Lays the SL/TP rows out for the order entry (its session settings, care mode, whether SL and TP may be
		/// set, and the row geometry): the trailing stop as this panel allows it, the rows shown where SL or TP may
		/// be set. The settings and care mode change nothing here.
		/// </summary>
		public void UpdateControls(TradeHistory.SessionSettings settings, bool isCareMode, bool allowSL, bool allowTP, int leftBorder, int leftControlWidth, int rightControlX, int rightControlWidth, int controlHeight, int hSeparator)
		{
			UpdateControls(SlTrailingStopAllowed, true, allowSL, allowTP, leftBorder, leftControlWidth, rightControlX, rightControlWidth, controlHeight, hSeparator);
		}

		private bool showInfoButton = true;

		/// <summary>Whether the SL/TP inputs show their info (the text shown on focus, SetInfoText); off clears it.</summary>
		public bool ShowInfoButton
		{
			get { return showInfoButton; }
			set
			{
				showInfoButton = value;
				if (!value)
					SetInfoText(null);
			}
		}
	}
}
