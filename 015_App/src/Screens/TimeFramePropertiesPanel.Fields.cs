using System.ComponentModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using AccountLookup;

namespace Screens
{
    partial class TimeFramePropertiesPanel
    {
        private IContainer components;

        // The content panels of the time frame kinds by their key (the .cs piece fills it in its constructor).
        private System.Collections.Generic.Dictionary<string, AdvancedPanel> panelsByKey;

        private sealed partial class LambdaCache
        {
            /// <summary>The one shared instance (.5's static constructor makes it).</summary>
            internal static readonly LambdaCache Instance2;
        }
        private AdvancedPanel aggregationTypePanel;
        private AdvancedLabel aggregationTypeLabel;
        private AdvancedPanel tickPanel;
        private AdvancedPanel heikenAshiPanel;
        private AdvancedComboBox timeHeikenAshiComboBox;
        private AdvancedControls.NumericControl timeHeikenAshiNumeric;
        private AdvancedLabel timeHeikenAshiNumericLabel;
        private AdvancedLabel timeHeikenAshiComboLabel;
        private AdvancedControls.NumericControl tickValueNumeric;
        private AdvancedLabel tickValueLabel;
        private AdvancedPanel timePanel;
        private AdvancedComboBox timeBuildFromComboBox;
        private AdvancedControls.NumericControl timeValueNumeric;
        private AdvancedLabel timeValueLabel;
        private AdvancedLabel timeBuildFromLabel;
        private AdvancedPanel rangePanel;
        private AdvancedPanel volumeRangePanel;
        private AdvancedControls.NumericControl rangeValueNumeric;
        private AdvancedLabel rangeValueLabel;
        private AdvancedControls.NumericControl volumeRangeValueNumeric;
        private AdvancedLabel volumeRangeValueLabel;
        private AdvancedPanel renkoNewPanel;
        private AdvancedComboBox renkoStyleComboBox;
        private AdvancedComboBox renkoBuildFromComboBox;
        private AdvancedControls.NumericControl renkoReversalNumeric;
        private AdvancedControls.NumericControl renkoValueNumeric;
        private AdvancedControls.NumericControl renkoNewExtensionNumeric;
        private AdvancedControls.NumericControl renkoExtensionNumeric;
        private AdvancedLabel renkoStyleLabel;
        private AdvancedLabel renkoExtensionLabel;
        private AdvancedLabel renkoNewExtensionLabel;
        private AdvancedLabel renkoReversalLabel;
        private AdvancedLabel renkoValueLabel;
        private AdvancedLabel renkoBuildFromLabel;
        private AdvancedPanel kagiPanel;
        private AdvancedComboBox kagiBuildFromComboBox;
        private AdvancedControls.NumericControl kagiReversalNumeric;
        private AdvancedControls.NumericControl kagiValueNumeric;
        private AdvancedLabel kagiReversalLabel;
        private AdvancedLabel kagiValueLabel;
        private AdvancedLabel kagiBuildFromLabel;
        private AdvancedPanel pnfPanel;
        private AdvancedComboBox pnfStyleComboBox;
        private AdvancedComboBox pnfBuildFromComboBox;
        private AdvancedControls.NumericControl pnfReversalNumeric;
        private AdvancedControls.NumericControl pnfValueNumeric;
        private AdvancedLabel pnfStyleLabel;
        private AdvancedLabel pnfReversalLabel;
        private AdvancedLabel pnfValueLabel;
        private AdvancedLabel pnfBuildFromLabel;
        private AdvancedControls.NumericControl pnfBoxNumeric;
        private AdvancedLabel pnfBoxLabel;
        private AdvancedPanel lineBreakPanel;
        private AdvancedComboBox lineBreakBuildFromComboBox;
        private AdvancedControls.NumericControl lineBreakLinesNumeric;
        private AdvancedControls.NumericControl lineBreakValueNumeric;
        private AdvancedLabel lineBreakLinesLabel;
        private AdvancedLabel lineBreakValueLabel;
        private AdvancedLabel lineBreakBuildFromLabel;
        private AdvancedPanel volumePanel;
        private AdvancedControls.NumericControl volumeValueNumeric;
        private AdvancedLabel volumeValueLabel;
        private AdvancedPanel clusterPanel;
        private AdvancedComboBox clusterPar2ComboBox;
        private AdvancedLabel clusterPar2Label;
        private AdvancedComboBox clusterPar1ComboBox;
        private AdvancedLabel clusterPar1Label;
        private AdvancedLabel clusterBuyerSellerLabel;
        private MultiCheckBoxSelector clusterBuyerSellerSelector;
        private AdvancedLabel setPercentageLabel;
        private AdvancedControls.NumericControl setPercentageNumeric;
        private AdvancedLabel minDifferenceLabel;
        private AdvancedControls.NumericControl minDifferenceNumeric;
        private AdvancedComboBox clusterDataTypeComboBox;
        private AdvancedControls.NumericControl clusterValueNumeric;
        private AdvancedComboBox clusterBuildFromComboBox;
        private AdvancedLabel clusterDataTypeLabel;
        private AdvancedLabel clusterValueLabel;
        private AdvancedLabel clusterBuildFromLabel;
        private AdvancedComboBox aggregationStyleComboBox;
        private AdvancedPanel marketProfilePanel;
        private AdvancedControls.NumericControl mpBuildFromValueNumeric;
        private AdvancedLabel mpBuildFromValueLabel;
        private AdvancedComboBox mpBuildFromComboBox;
        private AdvancedControls.NumericControl mpBasedOnValueNumeric;
        private AdvancedComboBox mpBasedOnComboBox;
        private AdvancedLabel mpBuildFromLabel;
        private AdvancedLabel mpBasedOnValueLabel;
        private AdvancedLabel mpBasedOnLabel;
        private AdvancedCheckBox level2SurfaceCheckBox;
        private AdvancedCheckBox volumeDotsCheckBox;
        private AdvancedCheckBox showWicksCheckBox;
        private AdvancedCheckBox buildCurrentBarCheckBox;
        private AdvancedCheckBox newBoxOnBreakCheckBox;
    }
}
