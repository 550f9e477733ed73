using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace TradingIdeas2
{
    partial class AnalystOrderEntry
    {
        // The analyst's own rows, made in the constructor: the current price, the idea's expiry,
        // the two attachments (a file and a chart snapshot), the title and description, and the
        // send button.
        private AdvancedLabel currentPriceLabel;
        private AdvancedLabel priceValueLabel;
        private string priceStr;
        private AdvancedLabel expireDateLabel;
        private AdvancedDateTimePicker expireDateEditbox;
        private AnalystAttachmentControl scr1FileControl;
        private AnalystAttachmentControl scr2FileControl;
        private AdvancedLabel titleLabel;
        private AdvancedTextBox titleTextBox;
        private AdvancedLabel descriptionLabel;
        private AdvancedTextBox descriptionTextBox;
        private AdvancedButton sendIdeaButton;

        // The chart panel the snapshot is taken from while it is open (null otherwise).
        private TradingIdeaAnalystChartPanel _chartSelectionForm;
    }
}
