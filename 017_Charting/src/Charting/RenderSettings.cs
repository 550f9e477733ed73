namespace Charting
{
	public class RenderSettings
	{
		public bool showRightBorder;

		public RenderSettings()
		{
			showRightBorder = false;
		}
		public RenderSettings(bool showRightBorder)
		{
			this.showRightBorder = showRightBorder;
		}
	}
}
