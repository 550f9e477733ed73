/*
 * Carries drawing options: one flag, reachable both as showRightBorder and as SnapToNextBar, plus
 * brushes and pens for hovered and selected bars.
 */
namespace Charting
{
	public class RenderSettings
	{
		/// <summary>
		/// Backing field of SnapToNextBar, so setting either name changes both. It stays false
		/// unless the constructor is given true.
		/// </summary>
		public bool showRightBorder;

		public RenderSettings()
		{
			showRightBorder = false;
		}
		public RenderSettings(bool showRightBorder)
		{
			this.showRightBorder = showRightBorder;
		}

		/// <summary>
		/// A time between two bars maps to the later one.
		/// </summary>
		public bool SnapToNextBar
		{
			get { return showRightBorder; }
			set { showRightBorder = value; }
		}

        #region Fields

        public System.Drawing.Brush HoverBarBrush { get; set; }
        public System.Drawing.Brush HoverBarMarkerBrush { get; set; }
        public System.Drawing.Pen HoverBarPen { get; set; }
        public System.Drawing.Brush SelectedBarBrush { get; set; }
        public System.Drawing.Brush SelectedBarMarkerBrush { get; set; }
        public System.Drawing.Pen SelectedBarPen { get; set; }

        #endregion
    }
}
