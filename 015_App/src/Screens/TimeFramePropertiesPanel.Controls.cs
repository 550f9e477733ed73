using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using AccountLookup;

namespace Screens
{
    /// <summary>
    /// The controls of the designer piece under the names the constructor, layout and event code
    /// call them by, and the panel's state that code keeps.
    /// </summary>
    partial class TimeFramePropertiesPanel
    {
        // Shows the cluster groups block only when the localizer does not hide it (set once, in the static constructor).
        private static bool clusterBuyerSellerHidden;

        // A market list is open: the one-instrument kinds (cluster, market profile, volume) are not offered.
        private bool isMultiInstrumentSelected;

        // The instrument's series cache has cluster groups to choose from.
        private bool clusterGroupsVisible;
        // The designer's range panel has one input only: the count the code also sets stays off the panel.
        private readonly AdvancedControls.NumericControl priceRangeCountInput = new AdvancedControls.NumericControl();
        private System.Action<int> OnRecalculatePanelHeight => RecalculatePanelHeight;
        private System.Action<bool> OnValidStateChanged => ValidStateChanged;
        // The Series code's names (the time frame read from and written to the same controls).
        private AdvancedComboBox chartTypeCombo => aggregationStyleComboBox;
        // Names of the layout and theme code the designer has no control for. The designer puts the
        // kind pages straight on the panel, so the panel itself is the content area; it has no page
        // without values (so FitHeightToPanel never meets one) and no "more settings" button; the
        // third market profile input is a box of its own, not placed.
        private TimeFramePropertiesPanel panel_content => this;
        private AdvancedPanel noneValueChangedPanel;
        private AdvancedButton btn_moreSetting;
        private readonly AdvancedControls.NumericControl marketProfileValue_numericInt = new AdvancedControls.NumericControl();
    }
}
