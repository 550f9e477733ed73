using System.ComponentModel;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        protected com.TalnoNor.Trading.controls.AdvancedStyle.InfoCombobox orderTypeCombo;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton sellSideCheckBox;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton buySideCheckBox;
        private Controls2.CustomPanel riskDetailsPanel;
        private Controls2.ImagePanel imageRiskDetailsPanel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton placeOrderButton;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel accountLabel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton cancelButton;
        private Controls2.CustomPanel separatorPanelSymbol;
        protected Controls2.CustomPanel cancelPanel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labCancelInfo;
        protected System.Windows.Forms.Panel buttonsPanel;
        protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel sideLabel;
    }
}
