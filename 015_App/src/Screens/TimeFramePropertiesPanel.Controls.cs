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
        private AdvancedPanel renkoPanel => renkoNewPanel;
        private AdvancedPanel priceRangePanel => rangePanel;
        // The designer's range panel has one input only: the count the code also sets stays off the panel.
        private readonly NumericInput priceRangeCountInput = new NumericInput();

        // Renko: the rows in the order the layout places them (period, count, brick size, style,
        // then the two extension rows of the FixIc/FixId styles), then the three check boxes.
        private AdvancedComboBox renkoPeriodCombo => renkoBuildFromComboBox;
        private NumericInput renkoCountInput => renkoValueNumeric;
        private NumericInput renkoBrickSizeInput => renkoReversalNumeric;
        private AdvancedCheckBox renkoFirstCheckBox => showWicksCheckBox;
        private AdvancedCheckBox renkoSecondCheckBox => buildCurrentBarCheckBox;

        // Kagi, point and figure, line break.
        private AdvancedComboBox kagiPeriodCombo => kagiBuildFromComboBox;
        private AdvancedComboBox pnfPeriodCombo => pnfBuildFromComboBox;
        private NumericInput pnfCountInput => pnfValueNumeric;
        private NumericInput pnfBoxSizeInput => pnfBoxNumeric;
        private NumericInput pnfReversalInput => pnfReversalNumeric;
        private AdvancedComboBox lineBreakPeriodCombo => lineBreakBuildFromComboBox;

        // Cluster: period, count, the volume mode with its pair and imbalance rows, the groups.
        private AdvancedComboBox clusterPeriodCombo => clusterBuildFromComboBox;
        private NumericInput clusterCountInput => clusterValueNumeric;
        private AdvancedComboBox volumeModeCombo => clusterDataTypeComboBox;
        private AdvancedComboBox pairFirstModeCombo => clusterPar1ComboBox;
        private AdvancedLabel pairFirstModeLabel => clusterPar1Label;
        private AdvancedComboBox pairSecondModeCombo => clusterPar2ComboBox;
        private AdvancedLabel pairSecondModeLabel => clusterPar2Label;
        private AdvancedLabel imbalanceRatioLabel => setPercentageLabel;
        private MultiCheckBoxSelector clusterGroupsList => clusterBuyerSellerSelector;
        private AdvancedLabel clusterGroupsLabel => clusterBuyerSellerLabel;

        // Market profile: the profile's period ("build from", the larger one: IsTimeFrameValid wants it a
        // whole multiple of the other) and the bars it is based on.
        private AdvancedComboBox marketProfilePeriodCombo => mpBuildFromComboBox;
        private NumericInput marketProfileCountInput => mpBuildFromValueNumeric;
        private AdvancedComboBox marketProfileBarPeriodCombo => mpBasedOnComboBox;
        private NumericInput marketProfileBarCountInput => mpBasedOnValueNumeric;
        // The layout, localize and theme code's names (its label keys are the designer's control names).
        private System.Collections.Generic.Dictionary<string, AdvancedPanel> _propPanelList => panelsByKey;
        private System.Action<int> OnRecalculatePanelHeight => RecalculatePanelHeight;
        private System.Action<bool> OnValidStateChanged => ValidStateChanged;
        private AdvancedPanel panel_label => aggregationTypePanel;
        private AdvancedLabel tl_applylbl => aggregationTypeLabel;
        private AdvancedLabel tl_tlbl1 => tickValueLabel;
        private AdvancedLabel tl_tlbl2 => timeBuildFromLabel;
        private AdvancedComboBox buildFromTimechartTimePeriods => timeBuildFromComboBox;
        private AdvancedLabel tl_tlbl3 => timeValueLabel;
        private NumericInput customSecondTimeIntervalForTimeChart_textLbl => timeValueNumeric;
        private AdvancedLabel haLbl1 => timeHeikenAshiNumericLabel;
        private AdvancedLabel haLbl2 => timeHeikenAshiComboLabel;
        private AdvancedComboBox comboBoxtimePeriod_HeikenAshi => timeHeikenAshiComboBox;
        private AdvancedLabel tl_rlbl1 => rangeValueLabel;
        private AdvancedLabel tl_vrlbl1 => volumeRangeValueLabel;
        private AdvancedLabel r_lbl1 => renkoBuildFromLabel;
        private AdvancedLabel r_lbl2 => renkoValueLabel;
        private AdvancedLabel r_lbl3 => renkoReversalLabel;
        private AdvancedLabel r_lbl4 => renkoStyleLabel;
        private AdvancedComboBox renko_style => renkoStyleComboBox;
        private AdvancedLabel r_lbl5 => renkoExtensionLabel;
        private AdvancedLabel r_lbl6 => renkoNewExtensionLabel;
        private AdvancedLabel k_lbl1 => kagiBuildFromLabel;
        private AdvancedLabel k_lbl2 => kagiValueLabel;
        private NumericInput k_cb_tlt => kagiValueNumeric;
        private AdvancedLabel k_lbl3 => kagiReversalLabel;
        private NumericInput k_cb_Reversal => kagiReversalNumeric;
        private AdvancedLabel pnf_lbl1 => pnfBuildFromLabel;
        private AdvancedLabel pnf_lbl2 => pnfValueLabel;
        private AdvancedLabel pnf_lbl3 => pnfReversalLabel;
        private AdvancedLabel pnf_lbl4 => pnfStyleLabel;
        private AdvancedComboBox pnf_cb_style => pnfStyleComboBox;
        private AdvancedLabel pnf_lbl5 => pnfBoxLabel;
        private AdvancedLabel lb_lbl1 => lineBreakBuildFromLabel;
        private AdvancedLabel lb_lbl2 => lineBreakValueLabel;
        private NumericInput lb_cb_tlt => lineBreakValueNumeric;
        private AdvancedLabel lb_lbl3 => lineBreakLinesLabel;
        private NumericInput lb_cb_LineBreaks => lineBreakLinesNumeric;
        private AdvancedLabel volVbl2 => volumeValueLabel;
        private AdvancedLabel cl_clusterLbl1 => clusterBuildFromLabel;
        private AdvancedLabel numericIntType_valueLbl1 => clusterValueLabel;
        private AdvancedLabel cl_clusterLbl2 => clusterDataTypeLabel;
        private AdvancedLabel chkMinDifferenceLbl => minDifferenceLabel;
        private AdvancedLabel tl_mplbl1 => mpBasedOnLabel;
        private AdvancedLabel tl_mpcl1 => mpBasedOnValueLabel;
        private AdvancedLabel tl_mplbl2 => mpBuildFromLabel;
        private AdvancedLabel tl_mpcl2 => mpBuildFromValueLabel;
        // The Series code's names (the time frame read from and written to the same controls).
        private AdvancedComboBox chartTypeCombo => aggregationStyleComboBox;
        private NumericInput tickCount => tickValueNumeric;
        private AdvancedCheckBox chkShowLots => level2SurfaceCheckBox;
        private AdvancedCheckBox chkVolumesDots => volumeDotsCheckBox;
        private NumericInput priceRange => rangeValueNumeric;
        private NumericInput volumeRange => volumeValueNumeric;
        private NumericInput volumeRangeBarSize => volumeRangeValueNumeric;
        private NumericInput heiken_mod_multiplier => timeHeikenAshiNumeric;
        // The imbalance's ratio in percent (150 by default) and its minimal difference (30 by default).
        private NumericInput sat_rangeValue => setPercentageNumeric;
        private NumericInput sat_percentValue => minDifferenceNumeric;
        // Names of the layout and theme code the designer has no control for. The designer puts the
        // kind pages straight on the panel, so the panel itself is the content area; it has no page
        // without values (so FitHeightToPanel never meets one) and no "more settings" button; the
        // third market profile input is a box of its own, not placed.
        private TimeFramePropertiesPanel panel_content => this;
        private AdvancedPanel noneValueChangedPanel;
        private AdvancedButton btn_moreSetting;
        private readonly NumericInput marketProfileValue_numericInt = new NumericInput();
        // Cluster groups filter the cluster's trades only while the groups block is offered.
        private bool filterClusterTypes => clusterGroupsVisible;
        private NumericInput renko_downColor => renkoExtensionNumeric;
        private NumericInput renko_noChangesColor => renkoNewExtensionNumeric;
        private AdvancedCheckBox renkoNew_showOnly50Percent => newBoxOnBreakCheckBox;
    }
}
