using System;
using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox tiffButtonList;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox productTypeComboBox;
        protected OrderEntry2.QuantityControl lotsInput;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel orderTypeLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel powerOfAttorneyLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox orderTypeComboBox;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel tifLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labelProductType;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel amountLabel;
        protected AdvancedControls.NumericControl disclosedQtyNumeric;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel disclosedLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel instrumentLabel;
        protected AdvancedControls.AdvancedScrollablePanel advancedControlsPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel primaryPositionSizingRiskLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel secondaryPositionSizingRiskLabel;
        protected Controls2.AdvancedNumericGroup positionSizingRiskNumeric;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel secondaryPositionSizingRiskResultLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel careCommentLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox careCommentTextBox;
    }
}
