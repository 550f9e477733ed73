using System.Windows.Forms;

namespace App.Panels
{
	/// <summary>
	/// Where the mouse is relative to a control (the account details panel ignores a grid's mouse-leave while the
	/// cursor is still over the panel itself).
	/// </summary>
	public static class FormMouseHelper
	{
		/// <summary>True when the cursor is over the control's client area (in screen coordinates).</summary>
		public static bool IsCursorInside(Control control)
		{
			return control.RectangleToScreen(control.ClientRectangle).Contains(Control.MousePosition);
		}
	}
}
