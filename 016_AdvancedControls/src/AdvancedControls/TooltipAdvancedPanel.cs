/*
 * A panel that supplies tooltip placement: a direction that is Right unless changed, and an area
 * that matches the panel's screen span horizontally but is only a cursor-high band around the
 * current cursor position vertically.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AdvancedControls {
	[ComponentName("TooltipAdvancedPanel")]
	public class TooltipAdvancedPanel : AdvancedPanel, ITooltipProvider {
		private TooltipPlacement tooltipDirection = TooltipPlacement.Right;

		public TooltipPlacement TooltipDirection {
			get => tooltipDirection;
			set => tooltipDirection = value;
		}

		public Rectangle TooltipArea {
			get {
				// Bounds are in parent coordinates, so the parent converts them when there is one.
				var boundaries = Parent != null ? Parent.RectangleToScreen(Bounds) : RectangleToScreen(Bounds);

				var cursorRect = new Rectangle(Cursor.Position, Cursor.Size);

				boundaries.Y = cursorRect.Y - (cursorRect.Height / 2);
				boundaries.Height = cursorRect.Height;

				return boundaries;
			}
		}
	}


}
