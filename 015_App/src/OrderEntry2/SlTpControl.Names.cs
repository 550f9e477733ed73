namespace OrderEntry2
{
	/// <summary>
	/// Focusing one of the SL/TP fields ("SL", "SLL", "TP") under the names the order entries call it by.
	/// </summary>
	public partial class SlTpControl
	{

		/// <summary>
		/// The balance the legs' risk is computed on (the order entry hands it the operation's asset
		/// balance; the risk texts read it).
		/// </summary>
		public com.TalnoNor.Trading.cache.AssetBalance AssetBalance
		{
			get { return assetBalance; }
			set { assetBalance = value; }
		}

		/// <summary>
		/// The order or position whose SL/TP the control edits (the modify panel hands it its
		/// order): the item the market price side and the stop-limit default are read from.
		/// </summary>
		public OrderTypes.PositionBase OrderPosition
		{
			get { return tradeItem; }
			set { tradeItem = value; }
		}

		/// <summary>
		/// What the host runs when the control's layout changed (RaiseLayoutChanged calls it): the
		/// modify panel's name (LayoutChanged) and the protective orders panel's (UpdateLayoutAction).
		/// </summary>
		public System.Action LayoutChanged
		{
			get { return layoutChanged; }
			set { layoutChanged = value; }
		}
	}
}
