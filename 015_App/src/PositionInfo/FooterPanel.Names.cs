namespace PositionInfo
{
	/// <summary>
	/// What the depth table calls on its footer: the instrument whose position it shows (= DisplayMode), and
	/// UpdateValues on each quote and refresh tick: the figures are worked out again and drawn.
	/// </summary>
	public partial class FooterPanel
	{
		public void UpdateValues()
		{
			ResetState();
			RequestRedraw();
		}
	}
}
