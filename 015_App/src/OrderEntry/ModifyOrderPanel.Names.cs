namespace OrderEntry
{
	/// <summary>
	/// What the modify screen reads and sets on its panel: the order or position being changed,
	/// whether it is changed for its whole group, and where the change was started from.
	/// </summary>
	public partial class ModifyOrderPanel
	{
		public bool IsByGroup
		{
			get { return isByGroup; }
			set { isByGroup = value; }
		}

		public OrderTypes.PositionBase Position => orderPosition;

		/// <summary>
		/// Where the change was started from (the modify screen hands it over; the modify request is
		/// sent with it). OTHER until set, as for a group change.
		/// </summary>
		public com.TalnoNor.Trading.util.PlacedFrom PlacedFrom { get; set; } = com.TalnoNor.Trading.util.PlacedFrom.OTHER;

		/// <summary>
		/// The quick SL/TP selection the modify screen opens the panel with; it is the panel's request
		/// state, which the change's request marks sent.
		/// </summary>
		public QuickSlTpParams SltpSelection
		{
			get { return requestState; }
			set { requestState = value; }
		}
	}
}
