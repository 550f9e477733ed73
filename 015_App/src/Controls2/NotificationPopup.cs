namespace Controls2
{
    /// <summary>
    /// The main window's notification pop-up: one for the program, made when first asked for (the main window
    /// localizes it with the other shared pop-ups); a disposed one is made anew.
    /// </summary>
    public class NotificationPopup : AdvancedControls.AdvancedPopupForm
    {
        private static NotificationPopup instance;

        public static NotificationPopup Current()
        {
            if (instance == null || instance.IsDisposed)
            {
                instance = new NotificationPopup();
            }
            return instance;
        }

        protected override void Dispose(bool disposing)
        {
            if (instance == this)
            {
                instance = null;
            }
            base.Dispose(disposing);
        }
    }
}
