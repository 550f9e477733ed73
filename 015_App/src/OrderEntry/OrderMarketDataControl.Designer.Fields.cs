using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
    partial class OrderMarketDataControl
    {
        private AppSettings.AdvancedPanel mainInfoPanel;
        private AppSettings.AdvancedPanel showVwapPanelButton;
        private AdvancedLabel spreadLabel;
        private System.Windows.Forms.Label sellPanel;
        private System.Windows.Forms.Label buyPanel;
        private AppSettings.AdvancedPanel rightPriceSeparator;
        private AppSettings.AdvancedPanel leftPriceSeparator;
        private AppSettings.AdvancedPanel additionalInfoPanel;
        private AppSettings.AdvancedPanel rightVwapSeparatorPanel;
        private AppSettings.AdvancedPanel leftVwapSeparatorPanel;
        private AdvancedLabel vwapSpread;
        private AdvancedLabel vwapSpreadLabel;
        private AdvancedLabel vwapSellValue;
        private AdvancedLabel vwapBuyValue;
    }
}
