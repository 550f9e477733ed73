/*
 * Bundles two brushes, a pen and optional images that describe how one visual state is painted.
 * The constructors turn three colours into solid background and foreground brushes and a border
 * pen through the colour extensions. The four-argument form also stores a background image.
 */
using System.Drawing;

using Drawing;

namespace AdvancedControls {

	public class PaintStyle {

		private Brush backgroundBrush;

		private Brush foregroundBrush;

		private Pen borderPen;

		private Image backgroundImage;

		private Image foregroundImage;

		public Brush BackgroundBrush {
			get => backgroundBrush;
			set => backgroundBrush = value;
		}

		public Brush ForegroundBrush {
			get => foregroundBrush;
			set => foregroundBrush = value;
		}

		public Pen BorderPen {
			get => borderPen;
			set => borderPen = value;
		}

		public Image BackgroundImage {
			get => backgroundImage;
			set => backgroundImage = value;
		}

		public Image ForegroundImage {
			get => foregroundImage;
			set => foregroundImage = value;
		}

		/// <summary>
		/// Neither constructor sets ForegroundImage; only its setter fills it.
		/// </summary>
		public PaintStyle(Color background, Color foreground, Color border) {
			BackgroundBrush = ColorExtensions.ToSolidBrush(background);
			ForegroundBrush = ColorExtensions.ToSolidBrush(foreground);
			BorderPen = ColorExtensions.ToPen(border);
		}

		public PaintStyle(Color background, Color foreground, Color border, Image image)
			: this(background, foreground, border) {
			BackgroundImage = image;
		}

		/// <summary>
		/// A new style holding the same brushes, pen and images, for a state that is to be set apart.
		/// </summary>
		public PaintStyle Copy() => (PaintStyle)MemberwiseClone();
	}
}
