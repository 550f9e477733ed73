using System.Drawing;

namespace ScalperRenderers
{
	/// <summary>
	/// The state every renderer of the ladder has: the area it draws in (set by the control's layout; the
	/// renderers call it RenderArea, Bounds and controlRectangle), its background, whether it is shown, and the column title.
	/// </summary>
	internal abstract partial class RendererBase
	{
		protected Rectangle bounds;
		private Color backgroundColor;
		private SolidBrush backgroundBrush;
		private bool visible;

		public Rectangle Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		public string Title { get; set; }

		// Whether it is shown (starts true); the high-low row reads it as Visible, the control as IsVisible.
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

	}
}
