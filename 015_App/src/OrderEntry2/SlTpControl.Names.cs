namespace OrderEntry2
{
	/// <summary>
	/// Focusing one of the SL/TP fields ("SL", "SLL", "TP") under the names the order entries call it by.
	/// </summary>
	public partial class SlTpControl
	{
		public void FocusModificator(string controlType)
		{
			FocusControl(controlType);
		}

		public void SetFocusElement(string controlType)
		{
			FocusControl(controlType);
		}

		// The entries' names of the control's switches and checks: whether a trailing stop may be
		// chosen, whether each leg holds a correct value, whether each leg is set (switched on; a
		// leg switched off counts as empty), and the legs to show (SlTpState).
		public bool AllowTrailingStop
		{
			get { return SlTrailingStopAllowed; }
			set { SlTrailingStopAllowed = value; }
		}

		public bool HasStopLossCorrectValues => IsSlCorrectValue;
		public bool HasTakeProfitCorrectValues => IsTpCorrectValue;
		public bool HasStopLossFilled => IsSlEnabled;
		public bool HasTakeProfitFilled => IsTpEnabled;

		public void SetState(Execution.SlTpHolder holder)
		{
			SlTpState = holder;
		}

		/// <summary>
		/// The balance the legs' risk is computed on (the order entry hands it the operation's asset
		/// balance; the risk texts read it).
		/// </summary>
		public com.TalnoNor.Trading.cache.AssetBalance AssetBalance
		{
			get { return assetBalance; }
			set { assetBalance = value; }
		}
	}
}
