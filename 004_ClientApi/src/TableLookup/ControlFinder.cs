using System.Collections.Generic;
using System.Windows.Forms;

namespace TableLookup
{
    /// <summary>
    /// The controls of a kind inside a window or control (TRoot: what the caller holds it as), walked on the control's
    /// thread, in the order of the control tree.
    /// </summary>
    internal static class ControlFinder
    {
        internal static List<T> FindControls<T, TRoot>(TRoot root)
        {
            List<T> found = new List<T>();
            Control control = root as Control;
            if (control == null)
                return found;
            ClientApi.Parameters.JsonHelper.tm(control, () => Collect(control, found));
            return found;
        }

        private static void Collect<T>(Control control, List<T> found)
        {
            foreach (Control child in control.Controls)
            {
                if (child is T item)
                    found.Add(item);
                Collect(child, found);
            }
        }
    }
}
