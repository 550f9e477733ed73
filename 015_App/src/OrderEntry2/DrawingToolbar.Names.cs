namespace OrderEntry2
{
	public partial class DrawingToolbar
	{
		/// <summary>
		/// Lays the tool buttons out again (the tool strip's own layout), as the chart panel asks when
		/// it refreshes its toolbars.
		/// </summary>
		public void UpdateLayout()
		{
			PerformLayout();
		}

		/// <summary>Mouse trading (or quick orders) is on: the chart panel's mouse trading button state.</summary>
		public bool ScaleModeActive { get; set; }
	}
}
