/*
 * Sets up the orders panel's eleven toolbar buttons, each with a translated caption and a Tag
 * holding its localization key, and sends every click through one handler that switches on that
 * Tag. Most buttons call SubmitOrderAction with a numeric action code, the panel's filter list,
 * ShowOrderError as the error callback and the hot-button origin. The selected-orders and
 * by-instrument buttons first read PositionStore's selected rows to supply order IDs or an
 * instrument and account. Two static helpers collect up to eleven distinct instruments or accounts
 * from an order list. The Tag strings set in InitializeButtons must stay identical to the case
 * labels in OnButtonClick, or clicks do nothing.
 */
#region using

using System;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using Accounts;
using App.Panels;
using TalnoNor.Trading.util;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.Collections.Generic;
using Microsoft.Win32;
using Controls2;
using Resources;
using Instruments2;
using Core2;
using OrderComparer = TradeHistory.OrderComparer;
#endregion

namespace Positions
{
    [ScreenName("OrdersPanel")]
    public partial class OrdersPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Gives each button its style through ConfigureButton, then its caption, its key and the
        /// click handler; when toolBarPanel is null every button is left without text, tag or
        /// handler. Call it only once, because each call adds OnButtonClick again and one click
        /// would then run the action several times.
        /// </summary>
        private void InitializeButtons()
        {
            if (toolBarPanel != null)
            {
                ConfigureButton(toolBarButton1);
                toolBarButton1.Text = Charting.Localization2.Translate(("panels.orders.buttons.CancelAllButton"));
                // The Tag keeps the untranslated key, so the click handler's matching does not
                // depend on the language the caption is shown in.
                toolBarButton1.Tag = ("panels.orders.buttons.CancelAllButton");
                toolBarButton1.Click += OnButtonClick;

                ConfigureButton(toolBarButton2);
                toolBarButton2.Text = Charting.Localization2.Translate(("panels.orders.buttons.CancelBuyButton"));
                toolBarButton2.Tag = ("panels.orders.buttons.CancelBuyButton");
                toolBarButton2.Click += OnButtonClick;

                ConfigureButton(toolBarButton3);
                toolBarButton3.Text = Charting.Localization2.Translate(("panels.orders.buttons.CancelSellButton"));
                toolBarButton3.Tag = ("panels.orders.buttons.CancelSellButton");
                toolBarButton3.Click += OnButtonClick;

                ConfigureButton(toolBarButton4);
                toolBarButton4.Text = Charting.Localization2.Translate(("panels.orders.buttons.CancelStopsButton"));
                toolBarButton4.Tag = ("panels.orders.buttons.CancelStopsButton");
                toolBarButton4.Click += OnButtonClick;

                ConfigureButton(toolBarButton5);
                toolBarButton5.Text = Charting.Localization2.Translate(("panels.orders.buttons.CancelLimitsButton"));
                toolBarButton5.Tag = ("panels.orders.buttons.CancelLimitsButton");
                toolBarButton5.Click += OnButtonClick;

                ConfigureButton(toolBarButton6);
                toolBarButton6.Text = Charting.Localization2.Translate(("panels.orders.buttons.CancelDayButton"));
                toolBarButton6.Tag = ("panels.orders.buttons.CancelDayButton");
                toolBarButton6.Click += OnButtonClick;

                ConfigureButton(toolBarButton7);
                toolBarButton7.Text = Charting.Localization2.Translate(("panels.orders.buttons.CancelGTCButton"));
                toolBarButton7.Tag = ("panels.orders.buttons.CancelGTCButton");
                toolBarButton7.Click += OnButtonClick;

                ConfigureButton(toolBarButton8);
                toolBarButton8.Text = Charting.Localization2.Translate(("panels.orders.buttons.CancelSelectedButton"));
                toolBarButton8.Tag = ("panels.orders.buttons.CancelSelectedButton");
                toolBarButton8.Click += OnButtonClick;

                ConfigureButton(toolBarButton9);
                toolBarButton9.Text = Charting.Localization2.Translate(("panels.orders.buttons.CancelByInstrumentButton"));
                toolBarButton9.Tag = ("panels.orders.buttons.CancelByInstrumentButton");
                toolBarButton9.Click += OnButtonClick;

                ConfigureButton(toolBarButton10);
                // The ModifyOrder and AsMarket keys have no "Button" suffix; the case labels in
                // OnButtonClick use the same spelling.
                toolBarButton10.Text = Charting.Localization2.Translate(("panels.orders.buttons.ModifyOrder"));
                toolBarButton10.Tag = ("panels.orders.buttons.ModifyOrder");
                toolBarButton10.Click += OnButtonClick;

                ConfigureButton(toolBarButton11);
                toolBarButton11.Text = Charting.Localization2.Translate(("panels.orders.buttons.AsMarket"));
                toolBarButton11.Tag = ("panels.orders.buttons.AsMarket");
                toolBarButton11.Click += OnButtonClick;

            }

        }
        /// <summary>
        /// Senders that are not an AdvancedButton are ignored, and a Tag that matches no case does
        /// nothing. Any exception thrown by an action is caught, and only its message is shown
        /// through Utils.ShowError, so a failure does not leave this event handler.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {
            AdvancedButton button = sender as AdvancedButton;

            if (button != null)
            {
                try
                {
                    // A Tag that is not a string gives null here, and null matches no case label.
                    string bid = button.Tag as string;
                    switch (bid)
                    {
                        // Codes 0 and 2 to 7 pass no instrument, account or ID list, only the
                        // current filter list; which orders each code covers is decided inside
                        // SubmitOrderAction.
                        case "panels.orders.buttons.CancelAllButton":
                            SubmitOrderAction(0, null, null, null, GetFilterList(), ShowOrderError, PlacedFrom.ORDERS_PANEL_HOT_BTN);
                            break;
                        case "panels.orders.buttons.CancelBuyButton":
                            SubmitOrderAction(2, null, null, null, GetFilterList(), ShowOrderError, PlacedFrom.ORDERS_PANEL_HOT_BTN);
                            break;
                        case "panels.orders.buttons.CancelSellButton":
                            SubmitOrderAction(3, null, null, null, GetFilterList(), ShowOrderError, PlacedFrom.ORDERS_PANEL_HOT_BTN);
                            break;
                        case "panels.orders.buttons.CancelStopsButton":
                            SubmitOrderAction(4, null, null, null, GetFilterList(), ShowOrderError, PlacedFrom.ORDERS_PANEL_HOT_BTN);
                            break;
                        case "panels.orders.buttons.CancelLimitsButton":
                            SubmitOrderAction(5, null, null, null, GetFilterList(), ShowOrderError, PlacedFrom.ORDERS_PANEL_HOT_BTN);
                            break;
                        case "panels.orders.buttons.CancelDayButton":
                            SubmitOrderAction(6, null, null, null, GetFilterList(), ShowOrderError, PlacedFrom.ORDERS_PANEL_HOT_BTN);
                            break;
                        case "panels.orders.buttons.CancelGTCButton":
                            SubmitOrderAction(7, null, null, null, GetFilterList(), ShowOrderError, PlacedFrom.ORDERS_PANEL_HOT_BTN);
                            break;
                        case "panels.orders.buttons.CancelSelectedButton":
                            {
                                // Without a position store there is no selection to read, so the
                                // break leaves the switch without submitting anything.
                                if (PositionStore == null)
                                {
                                    break;
                                }
                                // Cast throws if any selected row is not an OrderTableModel; that
                                // exception reaches the catch below and is shown as an error. A
                                // row whose CurrentOrder is null puts a null in this list.
                                List<OrderTypes.ProtectiveOrder> selectedOrders =
                                    new List<OrderTypes.ProtectiveOrder>(
                                        PositionStore.SelectedRows.Cast<Accounts.OrderTableModel>().Select(s => s.CurrentOrder));
                                // Sorting with OrderComparer fixes the order in which the IDs are
                                // submitted, whatever order the rows were selected in.
                                selectedOrders.Sort(new OrderComparer());

                                List<string> selectedOrderIDs = new List<string>();
                                foreach (OrderTypes.ProtectiveOrder b in selectedOrders)
                                {
                                    // Null orders from rows without a current order are skipped,
                                    // so the ID list holds only real IDs.
                                    if (b != null)
                                    {
                                        selectedOrderIDs.Add(b.GetId());
                                    }
                                }
                                // Code 8 is submitted even when nothing is selected; in that case
                                // the ID list is empty.
                                SubmitOrderAction(8, null, null, selectedOrderIDs, GetFilterList(), ShowOrderError, PlacedFrom.ORDERS_PANEL_HOT_BTN);
                            }
                            break;
                        case "panels.orders.buttons.CancelByInstrumentButton":
                            {
                                if (PositionStore == null)
                                {
                                    break;
                                }
                                // Only the first selected row is used. For example, with three
                                // rows on two instruments selected, only the first row's
                                // instrument and account are sent with code 1.
                                System.Collections.ArrayList list = PositionStore.SelectedRows;
                                if (list.Count > 0 && (list[0] is Accounts.OrderTableModel))
                                {
                                    Accounts.OrderTableModel bmddata = (Accounts.OrderTableModel)list[0];
                                    // If the first row's CurrentOrder is null, this throws, and
                                    // the catch shows the message instead of submitting.
                                    SubmitOrderAction(1, bmddata.CurrentOrder.GetInstrument(), bmddata.CurrentOrder.GetAccount(), null, GetFilterList(), ShowOrderError, PlacedFrom.ORDERS_PANEL_HOT_BTN);
                                }
                            }
                            break;
                        case "panels.orders.buttons.ModifyOrder":
                            {
                                // Both of these buttons hand off to other handlers, passing a null
                                // sender, so those handlers must not rely on the sender.
                                OnModifyClick(null, EventArgs.Empty);
                            }
                            break;
                        case "panels.orders.buttons.AsMarket":
                            {
                                ExecuteAllOrders(null, EventArgs.Empty);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Utils.ShowError(ex.Message);
                }
            }
        }

        private void LogMessage(string message)
        {
        }

        /// <summary>
        /// creates a instrument description list from the orders
        /// </summary>
        /// <param name="orders">the orders</param>
        /// <returns>a list of instruments, or empty array</returns>
        public static List<LorbeVik.Cache.Instruments.InstrumentDescription> GetInstrumentDescriptions(List<OrderTypes.ProtectiveOrder> orders)
        {
            // The orders argument must not be null, because orders.Count is read straight away. An
            // empty list returns this new empty list.
            List<LorbeVik.Cache.Instruments.InstrumentDescription> instrumentNameSymbols = new List<LorbeVik.Cache.Instruments.InstrumentDescription>();
            if (orders.Count >= 1)
            {
                List<IInstrument> instrumentObjects = new List<IInstrument>();
                for (int i = 0; i < orders.Count; i++)
                {
                    // Duplicates are found with List.Contains, so two orders count as the same
                    // instrument only when their instruments are equal under Equals. A null
                    // instrument is added once.
                    if (!instrumentObjects.Contains(orders[i].GetInstrument()))
                    {
                        instrumentObjects.Add(orders[i].GetInstrument());
                    }
                    // The check runs after the add, so collection stops at eleven distinct
                    // instruments. For example, 20 orders spread over 15 instruments yield 11
                    // entries.
                    if (instrumentObjects.Count > 10) break;
                }

                // Entries keep the order in which each instrument first appears in the orders, and
                // a null instrument becomes a null description.
                return instrumentObjects.Select(x => x?.InstrumentDescription).ToList();
            }
            return instrumentNameSymbols;
        }

        /// <summary>
        /// Returns the distinct accounts of the orders in the order they first appear, capped at
        /// eleven, or an empty list for no orders. Equality comes from List.Contains, and a null
        /// orders argument throws at orders.Count.
        /// </summary>
        public static List<com.TalnoNor.Trading.cache.Account> GetAccounts(List<OrderTypes.ProtectiveOrder> orders)
        {
            List<com.TalnoNor.Trading.cache.Account> accountlist = new List<com.TalnoNor.Trading.cache.Account>();
            if (orders.Count >= 1)
            {
                string accs = "";
                for (int i = 0; i < orders.Count; i++)
                {
                    if (!accountlist.Contains(orders[i].GetAccount()))
                    {
                        accountlist.Add(orders[i].GetAccount());
                    }

                    // As with instruments, the add comes before this check, so the list can reach
                    // eleven accounts before the loop stops.
                    if (accountlist.Count > 10)
                    {
                        break;
                    }

                }
                for (int i = 0; i < accountlist.Count; i++)
                {
                    accs += accountlist[i] + ",";
                }
            }
            return accountlist;
        }
    }

}
