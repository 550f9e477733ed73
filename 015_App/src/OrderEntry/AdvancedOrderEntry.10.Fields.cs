using System;
using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox tiffButtonList;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox productTypeComboBox;
        protected OrderEntry2.QuantityControl lotsInput;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel orderTypeLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel powerOfAttorneyLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox orderTypeComboBox;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel tifLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labelProductType;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel amountLabel;
        private NumericInput disclosedQtyNumeric;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel disclosedLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel instrumentLabel;
        protected AdvancedControlPanel advancedControlsPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel primaryPositionSizingRiskLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel secondaryPositionSizingRiskLabel;
        private Controls2.AdvancedNumericGroup positionSizingRiskNumeric;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel secondaryPositionSizingRiskResultLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel careCommentLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox careCommentTextBox;
    }
}
