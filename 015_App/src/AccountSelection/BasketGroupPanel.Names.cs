using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AccountSelection
{
    partial class BasketGroupPanel
    {
        /// <summary>The "place all orders" button (the basket panel enables it while there are orders to place).</summary>
        public AdvancedButton PlaceAllButton
        {
            get { return placeAllOrdersButton; }
        }
    }
}
