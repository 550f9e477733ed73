using System;
using System.Collections;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The quantity box's members under the names the advanced order entry (OrderEntry.AdvancedOrderEntry)
	/// calls them by: its cash figure, the stored point, the rounding of a calculated size, the quick lot,
	/// the saved properties and the state updates the entry runs on each layout.
	/// </summary>
	public partial class QuantityControl
	{
		private double cashAmount = double.NaN;

		/// <summary>
		/// The order's cost in the account's money (the margin the server works out for the quantity), shown
		/// in the estimate row while the box is in cash mode; NaN while it is being worked out.
		/// </summary>
		public double CashAmount
		{
			get { return cashAmount; }
			set
			{
				cashAmount = value;
				if (QuantityMode != QuantityEnums.QuantityMode.CashQuantity || estQuantityLabel == null)
					return;
				estQuantityLabel.Text = string.Format(estQtyTextFormat ?? "{0}", double.IsNaN(value) ? calculatingText : value.ToString("N2"));
			}
		}

		/// <summary>The decimals the amount is shown with (DecimalPlaces): the lot's point (its digits) in the entry's words.</summary>
		public decimal CountLots
		{
			get { return DecimalPlaces; }
			set { DecimalPlaces = (int)value; }
		}

		/// <summary>
		/// The amount's bounds from the instrument's lot limits for the account and product; an empty box
		/// starts at the given quantity. The amount box takes the instrument (InitializeAmount), so its
		/// drop-down lists the instrument's default lots and the edit item that opens the types manager.
		/// </summary>
		public void UpdateAssetMinMax(IInstrument instrument, decimal currentQuantity)
		{
			if (instrument == null)
				return;
			InitializeAmount(instrument, currentQuantity);
			MinAllowed = (decimal)Trading.Orders.LotLimits.GetMinOrderLots(instrument, SelectedAccount, ProductKind);
			MaxAllowed = (decimal)Trading.Orders.LotLimits.GetMaxOrderLots(instrument, SelectedAccount, ProductKind);
			if (Quantity == 0 && currentQuantity > 0)
				Quantity = currentQuantity;
		}

		/// <summary>The amount is a lot picked in lot style (a quick lot is valid while it is above 0).</summary>
		public bool IsQuickLot => IsLotsMode && Quantity > 0;

		/// <summary>Stops a pending recalculation of the estimate (the GUI-tick counter starts again).</summary>
		public void KillClickUpdates()
		{
			updateCounter = 0;
		}

		/// <summary>
		/// Enables or disables the box. The refresh and sell-allowed flags the entry hands over do not change
		/// the box (the sides are checked when the order is sent).
		/// </summary>
		public void SetEnabledState(bool isEnabled, bool isAutoRefreshEnabled, bool isSellAllowed)
		{
			Enabled = isEnabled;
		}

		/// <summary>The amount read as a percentage while the box takes a risk amount (and percent is not locked out); otherwise none.</summary>
		public double? PercentValue => QuantityMode == QuantityEnums.QuantityMode.RiskAmount && LockPercent != QuantityEnums.QuantityMode.Locked ? (double?)(double)Quantity : null;

		/// <summary>Locked: the box is kept out of percent mode (the modify panel's quantity).</summary>
		public QuantityEnums.QuantityMode LockPercent { get; set; }

		/// <summary>The amount's upper bound from the instrument's lot limits for the account and product.</summary>
		public void UpdateMaxQuantity()
		{
			if (SelectedInstrument != null)
				MaxAllowed = (decimal)Trading.Orders.LotLimits.GetMaxOrderLots(SelectedInstrument, SelectedAccount, ProductKind);
		}
	}
}
