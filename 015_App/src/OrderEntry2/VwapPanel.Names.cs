namespace OrderEntry2
{
	/// <summary>
	/// Whether the VWAP panel is shown (ToggleVisible, its _isPanelVisible), under the name the
	/// order entry saves and restores it by ("vwapPanelVisible").
	/// </summary>
	public partial class VwapPanel
	{

		/// <summary>
		/// The state the strip prices by (the order price, real-time switch...), which the order entry
		/// fills as the order changes.
		/// </summary>
		public OrderEntryState Settings => _lastDisplayData;

		private System.Action updateRequested;

		/// <summary>
		/// The host's re-layout, called when the strip is expanded or collapsed (IsVwapExpandedChanged),
		/// as the order entry hands it its UpdateControls.
		/// </summary>
		public System.Action UpdateRequested
		{
			get => updateRequested;
			set
			{
				if (updateRequested != null)
				{
					IsVwapExpandedChanged -= updateRequested;
				}
				updateRequested = value;
				if (value != null)
				{
					IsVwapExpandedChanged += value;
				}
			}
		}
	}
}
