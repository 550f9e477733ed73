using System.Windows.Forms;

namespace App.Grid
{
    /// <summary>
    /// Gives the program's tables their colours again after the settings changed (the settings form's OK): every
    /// table of the open windows takes the current colours and is drawn again.
    /// </summary>
    public sealed class GridColorUpdater
    {
        private static readonly GridColorUpdater instance = new GridColorUpdater();

        public static GridColorUpdater GetInstance()
        {
            return instance;
        }

        public void ApplyColors()
        {
            foreach (Form form in Application.OpenForms)
            {
                ApplyColors(form);
            }
        }

        private static void ApplyColors(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                QuickTableControls.QuickTable table = control as QuickTableControls.QuickTable;
                if (table != null)
                {
                    table.ThemeChanged();
                    table.Invalidate();
                }
                else
                {
                    ApplyColors(control);
                }
            }
        }
    }
}
