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

        #region Fields

        public bool Enabled { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// The state under the names the settings model reads: whether the action is offered, and
        /// its menu text key.
        /// </summary>
        public bool IsAvailable => IsVisible && IsEnabled;
        public string TitleKey => MenuKey;

        #endregion
    }
}
