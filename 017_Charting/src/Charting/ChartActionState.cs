namespace Charting
{
    /// <summary>
    /// Actual action state description
    /// </summary>
    public class ChartActionState
    {
        /// <summary>
        /// Availability
        /// </summary>
        public bool IsEnabled = true;

        /// <summary>
        /// Visible
        /// </summary>
        public bool IsVisible = true;

        /// <summary>
        /// "Checked" state
        /// </summary>
        public bool IsChecked = false;

        /// <summary>
        /// Representer caption
        /// </summary>
        public string Caption = null;

        /// <summary>
        /// Resource key of the menu item
        /// </summary>
        public string MenuKey = null;

        /// <summary>
        /// Representation keys
        /// </summary>
        public string[] ItemKeys = null;

        /// <summary>
        /// Resource key of the toolbar button
        /// </summary>
        public string ButtonKey = null;

        /// <summary>
        /// Resource key for tooltip
        /// </summary>
        public string HintKey = null;

        /// <summary>
        /// Some details
        /// </summary>
        public object Payload = null;

        /// <summary>
        /// The action's shortcut keys, shown beside its menu item (none unless the processor
        /// gives the action one).
        /// </summary>
        public System.Windows.Forms.Keys Shortcut = System.Windows.Forms.Keys.None;

        #region Fields

        public bool Enabled { get { return IsEnabled; } set { IsEnabled = value; } }

        public string[] TextArgument => ItemKeys;

        /// <summary>
        /// The state under the names the settings model reads: whether the action is offered, and
        /// its menu text key.
        /// </summary>
        public bool IsAvailable => IsVisible && IsEnabled;

        /// <summary>
        /// The zoom buttons' name for the area-zoom state's payload: ChartActionProcessor puts
        /// rectZoomSuspended there (area zoom switched off at the zoom limit); null for other states.
        /// </summary>
        public bool? AllowZoomToData => Payload as bool?;

        #endregion
    }
}
