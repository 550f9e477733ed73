using System.Windows.Forms;
using AdvancedStyle = com.TalnoNor.Trading.controls.AdvancedStyle;

namespace TradingIdeas2
{
    /// <summary>
    /// The rows of the order entry the card hides, under the names the card gives them. This entry
    /// builds the price, stop-price, validity and expiration rows as the order type's parameter rows
    /// inside its advanced panel, so hiding any of them is hiding that panel; the side row is the
    /// entry's buy and sell switches; the expiry row is the card's own, made on first use.
    /// </summary>
    public partial class TradingIdeaAdvancedOrderEntry
    {
        private Control priceLabel => advancedControlsPanel;
        private Control priceInput => advancedControlsPanel;
        private Control priceTypeLabel => advancedControlsPanel;
        private Control stopPriceLabel => advancedControlsPanel;
        private Control stopPriceTypeLabel => advancedControlsPanel;
        private Control stopPriceInput => advancedControlsPanel;
        private Control validityPanel => advancedControlsPanel;
        private Control expirationLabel => advancedControlsPanel;
        private Control expirationPicker => advancedControlsPanel;

        private SideRow sideSelector => new SideRow(buySideCheckBox, sellSideCheckBox);

        private ExpiryInfoPanel expiryPanel;

        private ExpiryInfoPanel advancedExpiryControl
        {
            get
            {
                if (expiryPanel == null)
                {
                    expiryPanel = new ExpiryInfoPanel(() => OrderEntryState) { Visible = false };
                    Controls.Add(expiryPanel);
                }
                return expiryPanel;
            }
        }

        /// <summary>The buy and sell switches shown or hidden together.</summary>
        private sealed class SideRow
        {
            private readonly AdvancedStyle.AdvancedRadioButton buy;
            private readonly AdvancedStyle.AdvancedRadioButton sell;

            public SideRow(AdvancedStyle.AdvancedRadioButton buy, AdvancedStyle.AdvancedRadioButton sell)
            {
                this.buy = buy;
                this.sell = sell;
            }

            public bool Visible
            {
                get { return (buy != null && buy.Visible) || (sell != null && sell.Visible); }
                set
                {
                    if (buy != null) buy.Visible = value;
                    if (sell != null) sell.Visible = value;
                }
            }
        }
    }
}
