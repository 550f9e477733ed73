using System;
using System.Collections;
using System.Windows.Forms;

namespace ChartControls
{
    /// <summary>
    /// The Fibonacci levels editor's names: the table's header column menu switch (the table's ShowColumnMenu), and the
    /// settings editors of a level built by the program's property layout (the properties form's builder) and cleared
    /// again (the editors removed and disposed; the second argument, null at the only caller, is not told apart).
    /// </summary>
    internal static class FibonacciManagerNames
    {
        extension(QuickTableControls.QuickTable table)
        {
        }

        extension(TableItems.AdvancedLayoutHelper)
        {

            public static void ClearProperties(AdvancedControls.AdvancedScrollablePanel panel, object unused)
            {
                if (panel == null)
                    return;
                Control.ControlCollection controls = panel.GetControls();
                for (int i = controls.Count - 1; i >= 0; i--)
                {
                    Control control = controls[i];
                    controls.RemoveAt(i);
                    control.Dispose();
                }
            }
        }
    }
}
