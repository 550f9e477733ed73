namespace com.TalnoNor.Trading.util
{
    public partial class Utils
    {
        /// <summary>
        /// Whether a modal dialog of the program is shown now (a visible open form with Modal set);
        /// panels suppress their hotkeys while one is.
        /// </summary>
        public static bool IsModalWindowOpened()
        {
            try
            {
                foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                {
                    if (form != null && !form.IsDisposed && form.Visible && form.Modal)
                        return true;
                }
            }
            catch (System.InvalidOperationException)
            {
                // The collection changed while it was read (a form opened or closed meanwhile).
            }
            return false;
        }
    }
}
