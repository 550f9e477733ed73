using System.Windows.Forms;

namespace OrderEntry
{
	/// <summary>Puts the focus on the child control of the given name (searched through the whole control tree).</summary>
	public static class FocusHelper
	{
		public static bool FocusControl(Control root, string controlName)
		{
			if (root == null || string.IsNullOrEmpty(controlName))
				return false;
			Control[] found = root.Controls.Find(controlName, true);
			return found.Length > 0 && found[0].Focus();
		}
	}
}
