/*
 * Supplies the market depth panel's default tab order: ten enabled items, each pairing a control
 * name with a title key, listed in the order Tab moves focus. The base manager calls
 * CreateDefaultTabOrder in its constructor and whenever no saved order exists, and
 * LoadTabProperties keeps only saved entries whose id matches one here. An id must equal the Name
 * of a control inside the panel for that control to be collected and focused.
 */
using System.Collections.Generic;
using TabOrdering;

namespace MarketDepthTabOrder
{
    internal class MarketDepthTabOrderManager<T> : TabOrderManager<T> where T : Positions.MarketDepthPanel
    {
        public MarketDepthTabOrderManager(T mdPanel) : base(mdPanel)
        {
        }

        /// <summary>
        /// Default tab order properties
        /// </summary>
        /// <returns>Default tab order properties</returns>
        internal override List<TabOrderItem> CreateDefaultTabOrder()
        {
            // Each call builds new items, so the enabled flags that LoadTabProperties sets on its
            // copy never change later defaults.
            List<TabOrderItem> retList = new List<TabOrderItem>();

            retList.Add(CreateItem("MD_TOP_PANEL_INSTRUMENT_LOOKUP_NAME", "panel.newOrderEntry.instrumentLabel"));
            retList.Add(CreateItem("MD_TOP_PANEL_ACCOUNT_LOOKUP_NAME", "panel.newOrderEntry.accountLabel"));
            retList.Add(CreateItem("ADVANCED_OE_ORDER_TYPE_NAME", "panel.newOrderEntry.typePanel"));
            retList.Add(CreateItem("ADVANCED_OE_ORDER_TIME_IN_FORCE_NAME", "panel.newOrderEntry.tifPanel"));
            retList.Add(CreateItem("ADVANCED_OE_QUANTITY_NAME", "panel.newOrderEntry.amountPanel"));
            retList.Add(CreateItem("Price", "panel.newOrderEntry.pricePanel"));
            retList.Add(CreateItem("StopPrice", "panel.newOrderEntry.stopPricePanel"));
            retList.Add(CreateItem("MD_OE_AVDVANCED_BUY_BUTTON_NAME", "panel.Level2.oe.BuyButton"));
            retList.Add(CreateItem("MD_OE_AVDVANCED_SELL_BUTTON_NAME", "panel.Level2.oe.SellButton"));
            retList.Add(CreateItem("MD_OE_AVDVANCED_CANCELL_ALL_BUTTON_NAME", "Panels.MarketDepth.CancelAll"));

            return retList;
        }

        /// <summary>
        /// Creates an enabled tab order item
        /// </summary>
        /// <param name="id">Control name</param>
        /// <param name="title">Title key</param>
        /// <returns>Tab order item</returns>
        private static TabOrderItem CreateItem(string id, string title)
        {
            TabOrderItem item = new TabOrderItem();
            // Items start enabled, but GetNextTabbedElement still skips an item whose control is
            // missing, hidden or disabled.
            item.setEnabled(true);
            item.setPropID(id);
            item.setTitle(title);
            return item;
        }
    }
}
