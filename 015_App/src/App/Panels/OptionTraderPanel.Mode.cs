namespace App.Panels
{
	partial class OptionTraderPanel
	{
		/// <summary>
		/// How often the panel refreshes its values. The panel names only the one-minute refresh it starts in
		/// (the terminal's Charting.PanelMode has no readable names).
		/// </summary>
		public enum PanelMode
		{
			Default,
			_1MinRefreshValue
		}

		/// <summary>The panel's refresh mode (held: the panel's refresh runs on the terminal's own cadence).</summary>
		public PanelMode CurrentMode { get; set; }
	}
}
