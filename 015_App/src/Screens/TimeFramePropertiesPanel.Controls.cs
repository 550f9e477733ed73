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

        // The aggregation kinds and their panels.
        private AdvancedComboBox aggregationTypeCombo => aggregationStyleComboBox;
        private AdvancedPanel renkoPanel => renkoNewPanel;
        private AdvancedPanel priceRangePanel => rangePanel;

        // Tick, time, Heiken Ashi, price range and volume.
        private NumericInput tickCountInput => tickValueNumeric;
        private AdvancedComboBox timePeriodCombo => timeBuildFromComboBox;
        private NumericInput timeCountInput => timeValueNumeric;
        private AdvancedComboBox heikenAshiPeriodCombo => timeHeikenAshiComboBox;
        private NumericInput heikenAshiCountInput => timeHeikenAshiNumeric;
        private NumericInput priceRangeSizeInput => rangeValueNumeric;
        // The designer's range panel has one input only: the count the code also sets stays off the panel.
        private readonly NumericInput priceRangeCountInput = new NumericInput();
        private NumericInput volumeSizeInput => volumeValueNumeric;

        // Renko: the rows in the order the layout places them (period, count, brick size, style,
        // then the two extension rows of the FixIc/FixId styles), then the three check boxes.
        private AdvancedComboBox renkoPeriodCombo => renkoBuildFromComboBox;
        private AdvancedLabel renkoPeriodLabel => renkoBuildFromLabel;
        private NumericInput renkoCountInput => renkoValueNumeric;
        private AdvancedLabel renkoCountLabel => renkoValueLabel;
        private NumericInput renkoBrickSizeInput => renkoReversalNumeric;
        private AdvancedLabel renkoBrickSizeLabel => renkoReversalLabel;
        private AdvancedComboBox renkoStyleCombo => renkoStyleComboBox;
        private NumericInput renkoFirstInput => renkoNewExtensionNumeric;
        private AdvancedLabel renkoFirstLabel => renkoNewExtensionLabel;
        private NumericInput renkoSecondInput => renkoExtensionNumeric;
        private AdvancedLabel renkoSecondLabel => renkoExtensionLabel;
        private AdvancedCheckBox renkoFirstCheckBox => showWicksCheckBox;
        private AdvancedCheckBox renkoSecondCheckBox => buildCurrentBarCheckBox;
        private AdvancedCheckBox renkoThirdCheckBox => newBoxOnBreakCheckBox;

        // Kagi, point and figure, line break.
        private AdvancedComboBox kagiPeriodCombo => kagiBuildFromComboBox;
        private NumericInput kagiCountInput => kagiValueNumeric;
        private NumericInput kagiReversalInput => kagiReversalNumeric;
        private AdvancedComboBox pnfPeriodCombo => pnfBuildFromComboBox;
        private NumericInput pnfCountInput => pnfValueNumeric;
        private NumericInput pnfBoxSizeInput => pnfBoxNumeric;
        private NumericInput pnfReversalInput => pnfReversalNumeric;
        private AdvancedComboBox pnfStyleCombo => pnfStyleComboBox;
        private AdvancedComboBox lineBreakPeriodCombo => lineBreakBuildFromComboBox;
        private NumericInput lineBreakCountInput => lineBreakValueNumeric;
        private NumericInput lineBreakLinesInput => lineBreakLinesNumeric;

        // Cluster: period, count, the volume mode with its pair and imbalance rows, the groups.
        private AdvancedComboBox clusterPeriodCombo => clusterBuildFromComboBox;
        private NumericInput clusterCountInput => clusterValueNumeric;
        private AdvancedComboBox volumeModeCombo => clusterDataTypeComboBox;
        private AdvancedComboBox pairFirstModeCombo => clusterPar1ComboBox;
        private AdvancedLabel pairFirstModeLabel => clusterPar1Label;
        private AdvancedComboBox pairSecondModeCombo => clusterPar2ComboBox;
        private AdvancedLabel pairSecondModeLabel => clusterPar2Label;
        private NumericInput imbalanceRatioInput => setPercentageNumeric;
        private AdvancedLabel imbalanceRatioLabel => setPercentageLabel;
        private NumericInput imbalanceVolumeInput => minDifferenceNumeric;
        private AdvancedLabel imbalanceVolumeLabel => minDifferenceLabel;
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
        private NumericInput tickValue_numericInt => tickValueNumeric;
        private AdvancedLabel tl_tlbl2 => timeBuildFromLabel;
        private AdvancedComboBox buildFromTimechartTimePeriods => timeBuildFromComboBox;
        private AdvancedLabel tl_tlbl3 => timeValueLabel;
        private NumericInput customSecondTimeIntervalForTimeChart_textLbl => timeValueNumeric;
        private AdvancedLabel haLbl1 => timeHeikenAshiNumericLabel;
        private NumericInput numericinterval_HeikenAshi => timeHeikenAshiNumeric;
        private AdvancedLabel haLbl2 => timeHeikenAshiComboLabel;
        private AdvancedComboBox comboBoxtimePeriod_HeikenAshi => timeHeikenAshiComboBox;
        private AdvancedLabel tl_rlbl1 => rangeValueLabel;
        private NumericInput range_valueLbl => rangeValueNumeric;
        private AdvancedLabel tl_vrlbl1 => volumeRangeValueLabel;
        private NumericInput volumeRange_valueLbl => volumeRangeValueNumeric;
        private AdvancedLabel r_lbl1 => renkoBuildFromLabel;
        private AdvancedComboBox r_cb_buildfrom => renkoBuildFromComboBox;
        private AdvancedLabel r_lbl2 => renkoValueLabel;
        private NumericInput r_cb_tlt => renkoValueNumeric;
        private AdvancedLabel r_lbl3 => renkoReversalLabel;
        private NumericInput r_cb_reversal => renkoReversalNumeric;
        private AdvancedLabel r_lbl4 => renkoStyleLabel;
        private AdvancedComboBox renko_style => renkoStyleComboBox;
        private AdvancedLabel r_lbl5 => renkoExtensionLabel;
        private NumericInput r_cb_extension => renkoExtensionNumeric;
        private AdvancedLabel r_lbl6 => renkoNewExtensionLabel;
        private NumericInput r_cb_inversion => renkoNewExtensionNumeric;
        private AdvancedCheckBox renko_show_wicks_lbl => showWicksCheckBox;
        private AdvancedCheckBox renko_build_uncompleted_bar_lbl => buildCurrentBarCheckBox;
        private AdvancedCheckBox renko_new_box_on_break_lbl => newBoxOnBreakCheckBox;
        private AdvancedLabel k_lbl1 => kagiBuildFromLabel;
        private AdvancedComboBox k_cb_BuildFrom => kagiBuildFromComboBox;
        private AdvancedLabel k_lbl2 => kagiValueLabel;
        private NumericInput k_cb_tlt => kagiValueNumeric;
        private AdvancedLabel k_lbl3 => kagiReversalLabel;
        private NumericInput k_cb_Reversal => kagiReversalNumeric;
        private AdvancedLabel pnf_lbl1 => pnfBuildFromLabel;
        private AdvancedComboBox pnf_cb_BuildFrom => pnfBuildFromComboBox;
        private AdvancedLabel pnf_lbl2 => pnfValueLabel;
        private NumericInput pnf_cb_tlt => pnfValueNumeric;
        private AdvancedLabel pnf_lbl3 => pnfReversalLabel;
        private NumericInput pnf_cb_reversal => pnfReversalNumeric;
        private AdvancedLabel pnf_lbl4 => pnfStyleLabel;
        private AdvancedComboBox pnf_cb_style => pnfStyleComboBox;
        private AdvancedLabel pnf_lbl5 => pnfBoxLabel;
        private NumericInput pnf_cb_boxPeriods => pnfBoxNumeric;
        private AdvancedLabel lb_lbl1 => lineBreakBuildFromLabel;
        private AdvancedComboBox lb_cb_BuildFrom => lineBreakBuildFromComboBox;
        private AdvancedLabel lb_lbl2 => lineBreakValueLabel;
        private NumericInput lb_cb_tlt => lineBreakValueNumeric;
        private AdvancedLabel lb_lbl3 => lineBreakLinesLabel;
        private NumericInput lb_cb_LineBreaks => lineBreakLinesNumeric;
        private AdvancedLabel volVbl2 => volumeValueLabel;
        private NumericInput volumeValue_numericInt => volumeValueNumeric;
        private AdvancedLabel cl_clusterLbl1 => clusterBuildFromLabel;
        private AdvancedLabel numericIntType_valueLbl1 => clusterValueLabel;
        private NumericInput clusterValue_numericInt => clusterValueNumeric;
        private AdvancedLabel cl_clusterLbl2 => clusterDataTypeLabel;
        private AdvancedLabel param1_cluster_valueLbl => clusterPar1Label;
        private AdvancedLabel param2_cluster_valueLbl => clusterPar2Label;
        private AdvancedLabel setPercentageLbl => setPercentageLabel;
        private AdvancedLabel chkMinDifferenceLbl => minDifferenceLabel;
        private AdvancedLabel buyersellerFilter_valueLbl => clusterBuyerSellerLabel;
        private MultiCheckBoxSelector clusterSymbolLookup => clusterBuyerSellerSelector;
        private AdvancedCheckBox marketData_valueLbl1 => level2SurfaceCheckBox;
        private AdvancedCheckBox lbl_volumeDotsValue => volumeDotsCheckBox;
        private AdvancedLabel tl_mplbl1 => mpBasedOnLabel;
        private AdvancedLabel tl_mpcl1 => mpBasedOnValueLabel;
        private AdvancedComboBox cb_profilebasedOn => mpBasedOnComboBox;
        private NumericInput profileBasedValue_numericInt => mpBasedOnValueNumeric;
        private AdvancedLabel tl_mplbl2 => mpBuildFromLabel;
        private AdvancedLabel tl_mpcl2 => mpBuildFromValueLabel;
        private AdvancedComboBox cb_profilebuildFrom => mpBuildFromComboBox;
        private NumericInput profileBuildFromValue_numericInt => mpBuildFromValueNumeric;
        // The Series code's names (the time frame read from and written to the same controls).
        private AdvancedComboBox chartTypeCombo => aggregationStyleComboBox;
        private NumericInput tickCount => tickValueNumeric;
        private AdvancedCheckBox chkShowLots => level2SurfaceCheckBox;
        private AdvancedCheckBox chkVolumesDots => volumeDotsCheckBox;
        private AdvancedComboBox modfactor => timeBuildFromComboBox;
        private NumericInput mintuesMultiplier => timeValueNumeric;
        private NumericInput priceRange => rangeValueNumeric;
        private NumericInput volumeRange => volumeValueNumeric;
        private NumericInput volumeRangeBarSize => volumeRangeValueNumeric;
        private AdvancedComboBox heiken_mod => timeHeikenAshiComboBox;
        private NumericInput heiken_mod_multiplier => timeHeikenAshiNumeric;
        private AdvancedComboBox renkoNew_mod => renkoBuildFromComboBox;
        private NumericInput renkoNew_mod_multiplier => renkoValueNumeric;
        private AdvancedComboBox kagi_mod => kagiBuildFromComboBox;
        private NumericInput kagi_mod_multiplier => kagiValueNumeric;
        private NumericInput kagi_rangeValue => kagiReversalNumeric;
        private AdvancedComboBox pnf_mod => pnfBuildFromComboBox;
        private NumericInput pnf_mod_multiplier => pnfValueNumeric;
        private NumericInput pnf_rangeValue => pnfBoxNumeric;
        private NumericInput pnf_reversalValue => pnfReversalNumeric;
        private AdvancedComboBox pnfStyle => pnfStyleComboBox;
        private AdvancedComboBox linebreak_mod => lineBreakBuildFromComboBox;
        private NumericInput linebreak_mod_multiplier => lineBreakValueNumeric;
        private NumericInput lineBreaksCount => lineBreakLinesNumeric;
        private AdvancedComboBox cluster_mod => clusterBuildFromComboBox;
        private NumericInput cluster_modMultiplier => clusterValueNumeric;
        private AdvancedComboBox cluster_type => clusterDataTypeComboBox;
        private AdvancedComboBox clusterPriceType_1 => clusterPar1ComboBox;
        private AdvancedComboBox clusterPriceType_2 => clusterPar2ComboBox;
        // The imbalance's ratio in percent (150 by default) and its minimal difference (30 by default).
        private NumericInput sat_rangeValue => setPercentageNumeric;
        private NumericInput sat_percentValue => minDifferenceNumeric;
        private MultiCheckBoxSelector cluster_showTypes => clusterBuyerSellerSelector;
        private AdvancedComboBox marketProfile_mod => mpBuildFromComboBox;
        private NumericInput marketProfile_modMultiplier => mpBuildFromValueNumeric;
        private AdvancedComboBox volumeProfile_mod => mpBasedOnComboBox;
        private NumericInput volumeProfile_modMultiplier => mpBasedOnValueNumeric;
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

        // The Series code's renko names read the renko page's rows in their order: the brick size, the
        // advanced styles' extension and inversion rows (with their labels), and the three check boxes
        // (show wicks, build the current bar, a new box on a break).
        private NumericInput renko_upColor => renkoReversalNumeric;
        private NumericInput renko_downColor => renkoExtensionNumeric;
        private NumericInput renko_noChangesColor => renkoNewExtensionNumeric;
        private AdvancedLabel renko_downColor_Label => renkoExtensionLabel;
        private AdvancedLabel renko_noChangesColor_Label => renkoNewExtensionLabel;
        private AdvancedCheckBox renkoNew_HideNoChange => showWicksCheckBox;
        private AdvancedCheckBox renkoNew_ShowPercent => buildCurrentBarCheckBox;
        private AdvancedCheckBox renkoNew_showOnly50Percent => newBoxOnBreakCheckBox;
    }
}
