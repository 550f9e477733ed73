using System.Drawing;

namespace ScalperRenderers
{
	/// <summary>
	/// The state every renderer of the ladder has: the area it draws in (set by the control's layout; the
	/// renderers call it RenderArea and Bounds), its background, whether it is shown, and the column title.
	/// </summary>
	internal abstract partial class RendererBase
	{
		private Rectangle bounds;
		private Color backgroundColor;
		private SolidBrush backgroundBrush;
		private bool visible;

		public virtual Rectangle RenderArea
		{
			get { return bounds; }
			set { bounds = value; }
		}

		public Rectangle Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		public string Title { get; set; }
	}
}
