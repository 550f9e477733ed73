using System.Windows.Forms;

namespace App.Binding
{
    /// <summary>
    /// The program's start as the settings form sees it: a settings window shown while the main window is not shown
    /// yet (settings asked for during the start) is the start's window, so it is brought to the front.
    /// </summary>
    internal static class Startup
    {
        public static void OnFormShown()
        {
            if (Screens.MainForm.HasInstance && Screens.MainForm.Instance.Visible)
            {
                return;
            }
            for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
            {
                PropertiesForm form = Application.OpenForms[i] as PropertiesForm;
                if (form != null && form.Visible)
                {
                    form.Activate();
                    form.BringToFront();
                    return;
                }
            }
        }
    }
}
