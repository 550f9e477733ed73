using System;
using System.Threading.Tasks;
using OrderEntry2;

namespace OrderEntry
{
	/// <summary>
	/// The position modify panel's SL/TP state beside its SL/TP control: the position's current SL / TP amounts in
	/// the account's money (loaded when the panel opens), whether they are entered in money, the position and its
	/// lot size, and whether the control's SL / TP hold an error. The change events are the control's
	/// OrderParamsChanged (any SL/TP value changed), after which the error flags are read again.
	/// </summary>
	public class SlTpAmountHandler
	{
		private readonly SlTpControl control;

		public SlTpAmountHandler(SlTpControl control)
		{
			this.control = control;
			if (control != null)
				control.OrderParamsChanged += RefreshErrors;
		}

		public bool calculateSLandTPValuesOnPanelLoad;
		public double? stopLossProfit;
		public bool stopLossCurrency;
		public double? takeProfitLoss;
		public bool takeProfitCurrency;
		public OrderTypes.Position2 position;
		public bool isActivatedLimit;
		public decimal currentLotSize;

		/// <summary>The stop loss / take profit as entered is in error (cleared by the panel while it changes the product type).</summary>
		public bool slErrorText;
		public bool tpErrorText;

		/// <summary>Told when the SL (TP) amount changes: the control's OrderParamsChanged.</summary>
		public event Action OnslAmountInCurrencyChanged
		{
			add { if (control != null) control.OrderParamsChanged += value; }
			remove { if (control != null) control.OrderParamsChanged -= value; }
		}

		public event Action OntpAmountInCurrencyChanged
		{
			add { if (control != null) control.OrderParamsChanged += value; }
			remove { if (control != null) control.OrderParamsChanged -= value; }
		}

		/// <summary>
		/// Brings the control's SL / TP figures up to date for the loaded position (its risk labels are worked out
		/// again), then ends the loading state.
		/// </summary>
		public Task PopulateSlAndTpDataAsync()
		{
			control?.RefreshValues();
			RefreshErrors();
			calculateSLandTPValuesOnPanelLoad = false;
			return Task.CompletedTask;
		}

		/// <summary>
		/// The SL / TP go with the modify request as the control holds them (the panel's SendModifyOrderAsync takes
		/// its SlTpHolder); here the control's pending edits are worked out first.
		/// </summary>
		public void BindSLTPParamsToOrderRequest()
		{
			control?.RefreshValues();
		}

		private void RefreshErrors()
		{
			if (control == null)
				return;
			slErrorText = control.IsSlEnabled && !control.IsSlCorrectValue;
			tpErrorText = control.IsTpEnabled && !control.IsTpCorrectValue;
		}
	}
}
