namespace AdvancedControls
{
	public partial class AdvancedScrollablePanel
	{
		/// <summary>The panel's frame: off hides its four sides.</summary>
		public bool ShowBorder
		{
			get => TopBorder.Visible || BottomBorder.Visible || LeftBorder.Visible || RightBorder.Visible;
			set
			{
				TopBorder.Visible = BottomBorder.Visible = LeftBorder.Visible = RightBorder.Visible = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The order entry's designer switches of an advanced section toggled by the panel's own button. This panel has
		/// no such section (the order entry lays its advanced rows out itself), so they are kept and change nothing.
		/// </summary>
		public bool ShowAdvanced { get; set; }

		public bool UseAdvancedButton { get; set; }
	}
}
