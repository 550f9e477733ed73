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
        private NumericInput timeHeikenAshiNumeric;
        private AdvancedLabel timeHeikenAshiNumericLabel;
        private AdvancedLabel timeHeikenAshiComboLabel;
        private NumericInput tickValueNumeric;
        private AdvancedLabel tickValueLabel;
        private AdvancedPanel timePanel;
        private AdvancedComboBox timeBuildFromComboBox;
        private NumericInput timeValueNumeric;
        private AdvancedLabel timeValueLabel;
        private AdvancedLabel timeBuildFromLabel;
        private AdvancedPanel rangePanel;
        private AdvancedPanel volumeRangePanel;
        private NumericInput rangeValueNumeric;
        private AdvancedLabel rangeValueLabel;
        private NumericInput volumeRangeValueNumeric;
        private AdvancedLabel volumeRangeValueLabel;
        private AdvancedPanel renkoNewPanel;
        private AdvancedComboBox renkoStyleComboBox;
        private AdvancedComboBox renkoBuildFromComboBox;
        private NumericInput renkoReversalNumeric;
        private NumericInput renkoValueNumeric;
        private NumericInput renkoNewExtensionNumeric;
        private NumericInput renkoExtensionNumeric;
        private AdvancedLabel renkoStyleLabel;
        private AdvancedLabel renkoExtensionLabel;
        private AdvancedLabel renkoNewExtensionLabel;
        private AdvancedLabel renkoReversalLabel;
        private AdvancedLabel renkoValueLabel;
        private AdvancedLabel renkoBuildFromLabel;
        private AdvancedPanel kagiPanel;
        private AdvancedComboBox kagiBuildFromComboBox;
        private NumericInput kagiReversalNumeric;
        private NumericInput kagiValueNumeric;
        private AdvancedLabel kagiReversalLabel;
        private AdvancedLabel kagiValueLabel;
        private AdvancedLabel kagiBuildFromLabel;
        private AdvancedPanel pnfPanel;
        private AdvancedComboBox pnfStyleComboBox;
        private AdvancedComboBox pnfBuildFromComboBox;
        private NumericInput pnfReversalNumeric;
        private NumericInput pnfValueNumeric;
        private AdvancedLabel pnfStyleLabel;
        private AdvancedLabel pnfReversalLabel;
        private AdvancedLabel pnfValueLabel;
        private AdvancedLabel pnfBuildFromLabel;
        private NumericInput pnfBoxNumeric;
        private AdvancedLabel pnfBoxLabel;
        private AdvancedPanel lineBreakPanel;
        private AdvancedComboBox lineBreakBuildFromComboBox;
        private NumericInput lineBreakLinesNumeric;
        private NumericInput lineBreakValueNumeric;
        private AdvancedLabel lineBreakLinesLabel;
        private AdvancedLabel lineBreakValueLabel;
        private AdvancedLabel lineBreakBuildFromLabel;
        private AdvancedPanel volumePanel;
        private NumericInput volumeValueNumeric;
        private AdvancedLabel volumeValueLabel;
        private AdvancedPanel clusterPanel;
        private AdvancedComboBox clusterPar2ComboBox;
        private AdvancedLabel clusterPar2Label;
        private AdvancedComboBox clusterPar1ComboBox;
        private AdvancedLabel clusterPar1Label;
        private AdvancedLabel clusterBuyerSellerLabel;
        private MultiCheckBoxSelector clusterBuyerSellerSelector;
        private AdvancedLabel setPercentageLabel;
        private NumericInput setPercentageNumeric;
        private AdvancedLabel minDifferenceLabel;
        private NumericInput minDifferenceNumeric;
        private AdvancedComboBox clusterDataTypeComboBox;
        private NumericInput clusterValueNumeric;
        private AdvancedComboBox clusterBuildFromComboBox;
        private AdvancedLabel clusterDataTypeLabel;
        private AdvancedLabel clusterValueLabel;
        private AdvancedLabel clusterBuildFromLabel;
        private AdvancedComboBox aggregationStyleComboBox;
        private AdvancedPanel marketProfilePanel;
        private NumericInput mpBuildFromValueNumeric;
        private AdvancedLabel mpBuildFromValueLabel;
        private AdvancedComboBox mpBuildFromComboBox;
        private NumericInput mpBasedOnValueNumeric;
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
