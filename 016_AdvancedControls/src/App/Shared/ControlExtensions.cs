/*
 * Finds the first control with a given name among a control's descendants, searching depth-first,
 * then focuses it and reports whether it found one.
 */
using System.Windows.Forms;


namespace App.Shared
{
	public static class ControlExtensions
	{
		public static bool FocusControl(this Control control, string controlName)
		{
			// The starting control itself is never compared, only its children and deeper.
			return FocusControl(control.Controls, controlName);
		}

		private static bool FocusControl(Control.ControlCollection controls, string controlName)
		{
			foreach (Control control in controls)
			{
				if (control.Name == controlName)
				{
					control.Focus();
					return true;
				}
				if (control.Controls.Count > 0)
				{
					if (FocusControl(control.Controls, controlName)) return true;
				}
			}
			return false;
		}
	}
}
