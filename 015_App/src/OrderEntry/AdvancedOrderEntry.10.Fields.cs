using System;
using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox tiffButtonList;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox productTypeComboBox;
        private OrderEntry2.QuantityControl lotsInput;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel orderTypeLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel powerOfAttorneyLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox orderTypeComboBox;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel tifLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labelProductType;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel amountLabel;
        private NumericInput disclosedQtyNumeric;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel disclosedLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel instrumentLabel;
        private AdvancedControlPanel advancedControlsPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel primaryPositionSizingRiskLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel secondaryPositionSizingRiskLabel;
        private Controls2.AdvancedNumericGroup positionSizingRiskNumeric;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel secondaryPositionSizingRiskResultLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel careCommentLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox careCommentTextBox;
    }
}
