namespace OrderEntry2
{
	/// <summary>
	/// Whether the VWAP panel is shown (ToggleVisible, its _isPanelVisible), under the name the
	/// order entry saves and restores it by ("vwapPanelVisible").
	/// </summary>
	public partial class VwapPanel
	{
		public bool VwapPanelVisible
		{
			get => ToggleVisible;
			set => ToggleVisible = value;
		}
	}
}
