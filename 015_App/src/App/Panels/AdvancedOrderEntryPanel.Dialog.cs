namespace App.Panels
{
    /// <summary>
    /// The panel shown as a dialog for one saved order (AccountPerformance.SavedOrderController): its order entry
    /// (Panel, also the part whose size the dialog follows, xbq), the size it asks for as the entry grows or
    /// shrinks (PreferredSizeChanged = HeightChanged), the text of the place button in the dialog's mode
    /// (SetMode), and whether its window keeps its place between shows (RememberPosition).
    /// </summary>
    public partial class AdvancedOrderEntryPanel
    {

        /// <summary>The window keeps its place between shows (held: a dialog is placed by its caller).</summary>
        public bool RememberPosition { get; set; } = true;

        /// <summary>
        /// The dialog's mode: its place button reads buttonText and hands the entered order back to the dialog (which
        /// closes with OK) instead of placing it. allowCreate (the dialog makes new orders rather than editing one)
        /// changes nothing on the panel itself: the caller decides what the order is used for.
        /// </summary>
        public void SetMode(string buttonText, bool allowCreate)
        {
            SetPlaceOrderButtonText(buttonText);
        }
    }
}
