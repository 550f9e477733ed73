namespace OrderEntry2
{
	public partial class DrawingToolbar
	{
		/// <summary>Mouse trading (or quick orders) is on: the chart panel's mouse trading button state.</summary>
		public bool ScaleModeActive { get; set; }
	}
}
