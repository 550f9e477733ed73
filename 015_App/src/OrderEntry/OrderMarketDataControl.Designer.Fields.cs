using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
    partial class OrderMarketDataControl
    {
        private AdvancedPanel mainInfoPanel;
        private AdvancedPanel showVwapPanelButton;
        private AdvancedLabel spreadLabel;
        private System.Windows.Forms.Label sellPanel;
        private System.Windows.Forms.Label buyPanel;
        private AdvancedPanel rightPriceSeparator;
        private AdvancedPanel leftPriceSeparator;
        private AdvancedPanel additionalInfoPanel;
        private AdvancedPanel rightVwapSeparatorPanel;
        private AdvancedPanel leftVwapSeparatorPanel;
        private AdvancedLabel vwapSpread;
        private AdvancedLabel vwapSpreadLabel;
        private AdvancedLabel vwapSellValue;
        private AdvancedLabel vwapBuyValue;
    }
}
