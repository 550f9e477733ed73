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
        /// <summary>The zoom buttons' name of IsEnabled (the button can be clicked).</summary>
        public bool IsActive { get { return IsEnabled; } set { IsEnabled = value; } }

        /// <summary>
        /// The state under the names the chart panel's menus read: Visible/Checked are IsVisible/IsChecked,
        /// Name and TextKey the menu text key (MenuKey), ImageName and HoverImageName the two image names the
        /// processor keeps in Caption and HintKey, ToolTip the tooltip key (ButtonKey),
        /// Warning the details (Payload: a warning key such as "chart.VolumeProfile.OutOfChartRange"), TextArgument the text's arguments (ItemKeys).
        /// </summary>
        public bool Visible { get { return IsVisible; } set { IsVisible = value; } }
        public bool isVisible { get { return IsVisible; } set { IsVisible = value; } }
        public bool Checked { get { return IsChecked; } set { IsChecked = value; } }
        public string Name => MenuKey;
        public string TextKey => MenuKey;
        public string ImageName => Caption;
        public string HoverImageName => HintKey;
        public string ToolTip => ButtonKey;
        public object Warning => Payload;
        public string[] TextArgument => ItemKeys;

        /// <summary>
        /// The same under the drawing toolbar's names: IconName is the icon the processor keeps in Payload (e.g.
        /// "arrow_icon", from which the toolbar builds its image names), ImagePath/CheckedImagePath the images in
        /// Caption/HintKey, TooltipKey the tooltip key (ButtonKey).
        /// </summary>
        public object IconName => Payload;
        public string ImagePath => Caption;
        public string CheckedImagePath => HintKey;
        public string TooltipKey => ButtonKey;
        public string Tooltip => ButtonKey;

        /// <summary>
        /// The state under the names the settings model reads: whether the action is offered, and
        /// its menu text key.
        /// </summary>
        public bool IsAvailable => IsVisible && IsEnabled;
        public string TitleKey => MenuKey;

        /// <summary>
        /// The zoom buttons' name for the area-zoom state's payload: ChartActionProcessor puts
        /// rectZoomSuspended there (area zoom switched off at the zoom limit); null for other states.
        /// </summary>
        public bool? AllowZoomToData => Payload as bool?;

        #endregion
    }
}
