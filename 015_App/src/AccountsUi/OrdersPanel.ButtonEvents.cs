/*
 * Gives the orders panel its toolbar buttons and context-menu items for cancelling and modifying
 * orders, and routes toolbar clicks to the matching action. WireButtonEvents labels each toolbar
 * button from the localizer, stores the localization key in its Tag and subscribes it to
 * OnButtonClick. ApplyButtonLabels labels the context-menu items the same way but does not
 * subscribe them. OnButtonClick reads the Tag back, picks one of the CancelMode constants and
 * passes it with the current selection to CancelOrdersByMode, with ShowErrorMessage as the result
 * callback. Two static helpers collect distinct instruments or account strings from an order list,
 * each stopping at eleven distinct entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using AppSettings;
using Calendar;
using Dispatch;
using Localization;
using Panels;
using LorbeVik.Cache.Instruments;

namespace AccountsUi
{
    /// <summary>
    /// A control for displaying the orders list.
    /// </summary>
    [ControlName("OrdersPanel")]
    public partial class OrdersPanel : ApplicationPanel
    {
        /// <summary>
        /// Mode codes passed as the first argument of CancelOrdersByMode, and OnButtonClick picks
        /// one per toolbar key. Only CancelModeSelected is sent with an order-id list, and only
        /// CancelModeByInstrument with an instrument and account. Every other mode gets null for
        /// all three.
        /// </summary>
        private const int CancelModeAll = 0;
        private const int CancelModeByInstrument = 1;
        private const int CancelModeBuy = 2;
        private const int CancelModeSell = 3;
        private const int CancelModeStops = 4;
        private const int CancelModeLimits = 5;
        private const int CancelModeDay = 6;
        private const int CancelModeGtc = 7;
        private const int CancelModeSelected = 8;

        #region Buttons Updated

        /// <summary>
        /// Update the strings in the menu items.
        /// </summary>
        private void ApplyButtonLabels()
        {
            // Without a context menu nothing is relabelled, and UpdateOrderButtonsColors is not
            // called either.
            if (ordersContextMenu != null)
            {
                // Every item gets the same three steps: add it through AddMenuItem, set its text
                // from the localizer, and store the key in Tag. The Tag values are the same keys
                // that OnButtonClick switches on for the toolbar buttons.
                AddMenuItem(cancelAllMenuItem);
                cancelAllMenuItem.Text = Localizer.GetString("panels.orders.buttons.CancelAllButton");
                cancelAllMenuItem.Tag = "panels.orders.buttons.CancelAllButton";

                AddMenuItem(cancelBuyMenuItem);
                cancelBuyMenuItem.Text = Localizer.GetString("panels.orders.buttons.CancelBuyButton");
                cancelBuyMenuItem.Tag = "panels.orders.buttons.CancelBuyButton";

                AddMenuItem(cancelSellMenuItem);
                cancelSellMenuItem.Text = Localizer.GetString("panels.orders.buttons.CancelSellButton");
                cancelSellMenuItem.Tag = "panels.orders.buttons.CancelSellButton";

                AddMenuItem(cancelStopsMenuItem);
                cancelStopsMenuItem.Text = Localizer.GetString("panels.orders.buttons.CancelStopsButton");
                cancelStopsMenuItem.Tag = "panels.orders.buttons.CancelStopsButton";
                // Stops, limits, selected, modify and as-market items are set Checked on every
                // call, so running this again puts those five back to checked whatever their state
                // was.
                cancelStopsMenuItem.Checked = true;

                AddMenuItem(cancelLimitsMenuItem);
                cancelLimitsMenuItem.Text = Localizer.GetString("panels.orders.buttons.CancelLimitsButton");
                cancelLimitsMenuItem.Tag = "panels.orders.buttons.CancelLimitsButton";
                cancelLimitsMenuItem.Checked = true;

                AddMenuItem(cancelDayMenuItem);
                cancelDayMenuItem.Text = Localizer.GetString("panels.orders.buttons.CancelDayButton");
                cancelDayMenuItem.Tag = "panels.orders.buttons.CancelDayButton";

                AddMenuItem(cancelGtcMenuItem);
                cancelGtcMenuItem.Text = Localizer.GetString("panels.orders.buttons.CancelGTCButton");
                cancelGtcMenuItem.Tag = "panels.orders.buttons.CancelGTCButton";

                AddMenuItem(cancelSelectedMenuItem);
                cancelSelectedMenuItem.Text = Localizer.GetString("panels.orders.buttons.CancelSelectedButton");
                cancelSelectedMenuItem.Tag = "panels.orders.buttons.CancelSelectedButton";
                cancelSelectedMenuItem.Checked = true;

                AddMenuItem(cancelByInstrumentMenuItem);
                cancelByInstrumentMenuItem.Text = Localizer.GetString("panels.orders.buttons.CancelByInstrumentButton");
                cancelByInstrumentMenuItem.Tag = "panels.orders.buttons.CancelByInstrumentButton";

                AddMenuItem(modifyOrderMenuItem);
                modifyOrderMenuItem.Text = Localizer.GetString("panels.orders.buttons.ModifyOrder");
                modifyOrderMenuItem.Tag = "panels.orders.buttons.ModifyOrder";
                modifyOrderMenuItem.Checked = true;

                AddMenuItem(asMarketMenuItem);
                asMarketMenuItem.Text = Localizer.GetString("panels.orders.buttons.AsMarket");
                asMarketMenuItem.Tag = "panels.orders.buttons.AsMarket";
                asMarketMenuItem.Checked = true;

                // Colours are refreshed only after all items are labelled, and only in the branch
                // where the context menu exists.
                UpdateOrderButtonsColors();
            }
        }

        /// <summary>
        /// Do initialization on buttons.
        /// </summary>
        private void WireButtonEvents()
        {
            // Toolbar buttons are set up only when the toolbar exists. Otherwise no button gets a
            // Click handler, and OnButtonClick is never reached from them.
            if (ordersToolBar != null)
            {
                AddAdvancedButton(cancelAllButton);
                cancelAllButton.Text = Localizer.GetString("panels.orders.buttons.CancelAllButton");
                cancelAllButton.Tag = "panels.orders.buttons.CancelAllButton";
                // Each call adds another subscription, so running this method twice makes one
                // click run OnButtonClick twice and send the request twice.
                cancelAllButton.Click += new EventHandler(OnButtonClick);

                AddAdvancedButton(cancelBuyButton);
                cancelBuyButton.Text = Localizer.GetString("panels.orders.buttons.CancelBuyButton");
                cancelBuyButton.Tag = "panels.orders.buttons.CancelBuyButton";
                cancelBuyButton.Click += new EventHandler(OnButtonClick);

                AddAdvancedButton(cancelSellButton);
                cancelSellButton.Text = Localizer.GetString("panels.orders.buttons.CancelSellButton");
                cancelSellButton.Tag = "panels.orders.buttons.CancelSellButton";
                cancelSellButton.Click += new EventHandler(OnButtonClick);

                AddAdvancedButton(cancelStopsButton);
                cancelStopsButton.Text = Localizer.GetString("panels.orders.buttons.CancelStopsButton");
                cancelStopsButton.Tag = "panels.orders.buttons.CancelStopsButton";
                cancelStopsButton.Click += new EventHandler(OnButtonClick);

                AddAdvancedButton(cancelLimitsButton);
                cancelLimitsButton.Text = Localizer.GetString("panels.orders.buttons.CancelLimitsButton");
                cancelLimitsButton.Tag = "panels.orders.buttons.CancelLimitsButton";
                cancelLimitsButton.Click += new EventHandler(OnButtonClick);

                AddAdvancedButton(cancelDayButton);
                cancelDayButton.Text = Localizer.GetString("panels.orders.buttons.CancelDayButton");
                cancelDayButton.Tag = "panels.orders.buttons.CancelDayButton";
                cancelDayButton.Click += new EventHandler(OnButtonClick);

                AddAdvancedButton(cancelGtcButton);
                cancelGtcButton.Text = Localizer.GetString("panels.orders.buttons.CancelGTCButton");
                cancelGtcButton.Tag = "panels.orders.buttons.CancelGTCButton";
                cancelGtcButton.Click += new EventHandler(OnButtonClick);

                AddAdvancedButton(cancelSelectedButton);
                cancelSelectedButton.Text = Localizer.GetString("panels.orders.buttons.CancelSelectedButton");
                cancelSelectedButton.Tag = "panels.orders.buttons.CancelSelectedButton";
                cancelSelectedButton.Click += new EventHandler(OnButtonClick);

                AddAdvancedButton(cancelByInstrumentButton);
                cancelByInstrumentButton.Text = Localizer.GetString("panels.orders.buttons.CancelByInstrumentButton");
                cancelByInstrumentButton.Tag = "panels.orders.buttons.CancelByInstrumentButton";
                cancelByInstrumentButton.Click += new EventHandler(OnButtonClick);

                AddAdvancedButton(modifyOrderButton);
                modifyOrderButton.Text = Localizer.GetString("panels.orders.buttons.ModifyOrder");
                modifyOrderButton.Tag = "panels.orders.buttons.ModifyOrder";
                modifyOrderButton.Click += new EventHandler(OnButtonClick);

                AddAdvancedButton(asMarketButton);
                asMarketButton.Text = Localizer.GetString("panels.orders.buttons.AsMarket");
                asMarketButton.Tag = "panels.orders.buttons.AsMarket";
                asMarketButton.Click += new EventHandler(OnButtonClick);
            }
        }

        /// <summary>
        /// Occurs when any of the buttons are clicked.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {
            // Senders that are not an AdvancedButton are ignored and no message is shown.
            AdvancedButton btn = sender as AdvancedButton;
            if (btn != null)
            {
                try
                {
                    // Tag holds the localization key set in WireButtonEvents, and the switch
                    // matches on that key, so a key renamed there must be renamed in the cases
                    // below too. A non-string Tag makes the cast throw, and the catch below then
                    // ends the click after showing the error.
                    string tag = (string)btn.Tag;
                    switch (tag)
                    {
                        case "panels.orders.buttons.CancelAllButton":
                            // The mode constant is the only argument that differs among these
                            // seven cases. Each one also passes the current GetSelectedOrders()
                            // result and reports through ShowErrorMessage.
                            CancelOrdersByMode(CancelModeAll, null, null, null, GetSelectedOrders(), new ResultCallback(ShowErrorMessage), PlacedFrom.GUI_OrdersPanel);
                            break;
                        case "panels.orders.buttons.CancelBuyButton":
                            CancelOrdersByMode(CancelModeBuy, null, null, null, GetSelectedOrders(), new ResultCallback(ShowErrorMessage), PlacedFrom.GUI_OrdersPanel);
                            break;
                        case "panels.orders.buttons.CancelSellButton":
                            CancelOrdersByMode(CancelModeSell, null, null, null, GetSelectedOrders(), new ResultCallback(ShowErrorMessage), PlacedFrom.GUI_OrdersPanel);
                            break;
                        case "panels.orders.buttons.CancelStopsButton":
                            CancelOrdersByMode(CancelModeStops, null, null, null, GetSelectedOrders(), new ResultCallback(ShowErrorMessage), PlacedFrom.GUI_OrdersPanel);
                            break;
                        case "panels.orders.buttons.CancelLimitsButton":
                            CancelOrdersByMode(CancelModeLimits, null, null, null, GetSelectedOrders(), new ResultCallback(ShowErrorMessage), PlacedFrom.GUI_OrdersPanel);
                            break;
                        case "panels.orders.buttons.CancelDayButton":
                            CancelOrdersByMode(CancelModeDay, null, null, null, GetSelectedOrders(), new ResultCallback(ShowErrorMessage), PlacedFrom.GUI_OrdersPanel);
                            break;
                        case "panels.orders.buttons.CancelGTCButton":
                            CancelOrdersByMode(CancelModeGtc, null, null, null, GetSelectedOrders(), new ResultCallback(ShowErrorMessage), PlacedFrom.GUI_OrdersPanel);
                            break;
                        case "panels.orders.buttons.CancelSelectedButton":
                            // With no selection state this case does nothing. An empty selection
                            // still calls CancelOrdersByMode, with an empty id list.
                            if (SelectionState != null)
                            {
                                // Cast<OrderRow> throws if any selected row is of another type.
                                // The catch then turns that into a message box before anything is
                                // cancelled.
                                var filtered = new List<Order>(SelectionState.SelectedRows.Cast<OrderRow>().Select(s => s.Order));
                                // Sorting with OrderRecordComparer sets the order of ids in
                                // orderIdList. The ids follow the comparer, whatever order the
                                // rows were selected in.
                                filtered.Sort(new OrderRecordComparer());

                                List<string> orderIdList = new List<string>();
                                foreach (Order item in filtered)
                                {
                                    // Rows without an Order are skipped, so the id list can be
                                    // shorter than the selection.
                                    if (item != null)
                                    {
                                        orderIdList.Add(item.Id);
                                    }
                                }
                                CancelOrdersByMode(CancelModeSelected, null, null, orderIdList, GetSelectedOrders(), new ResultCallback(ShowErrorMessage), PlacedFrom.GUI_OrdersPanel);
                            }
                            break;
                        case "panels.orders.buttons.CancelByInstrumentButton":
                            // Returning here leaves the handler early. Nothing follows the switch,
                            // so this has the same effect as break.
                            if (SelectionState == null)
                            {
                                return;
                            }
                            ArrayList list = SelectionState.SelectedRows;
                            // Only the first selected row counts: its instrument and account are
                            // what is passed, even if other selected rows belong to other
                            // instruments. An empty selection, or a first row that is not an
                            // OrderRow, does nothing.
                            if (list.Count > 0 && list[0] is OrderRow)
                            {
                                CancelOrdersByMode(CancelModeByInstrument, ((OrderRow)list[0]).Order.GetInstrument(), ((OrderRow)list[0]).Order.GetAccount(), null, GetSelectedOrders(), new ResultCallback(ShowErrorMessage), PlacedFrom.GUI_OrdersPanel);
                            }
                            break;
                        case "panels.orders.buttons.ModifyOrder":
                            // Both remaining actions reuse existing event handlers, passing a null
                            // sender and EventArgs.Empty.
                            OnModifyOrderClick(null, EventArgs.Empty);
                            break;
                        case "panels.orders.buttons.AsMarket":
                            CloseAllOrders(null, EventArgs.Empty);
                            break;
                        // Tags that match no case are ignored without any message.
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The panel is given as owner so the message box opens over it. Only the
                    // exception text is shown.
                    MessageBox.Show(this, ex.Message);
                }
            }
        }

        #endregion Buttons Updated

        private void ShowMessage(string message)
        {
        }

        /// <summary>
        /// Collects the distinct instruments of the orders and returns their descriptions in
        /// first-seen order. The count check comes after the add, so the loop stops once eleven
        /// distinct instruments are gathered. For example, 20 orders on 15 instruments yield 11
        /// descriptions. A null instrument counts as one entry and maps to a null description. An
        /// empty list gives an empty list, while a null list throws.
        /// </summary>
        public static List<InstrumentDescription> GetInstrumentDescriptions(List<Order> orders)
        {
            List<InstrumentDescription> list = new List<InstrumentDescription>();
            if (orders.Count >= 1)
            {
                List<Instrument2> instruments = new List<Instrument2>();
                for (int i = 0; i < orders.Count; ++i)
                {
                    // List.Contains compares with Equals, so orders whose instruments are equal
                    // add that instrument only once.
                    if (!instruments.Contains(orders[i].GetInstrument()))
                        instruments.Add(orders[i].GetInstrument());
                    if (instruments.Count > 10)
                        break;
                }

                // When the orders list is not empty, the result comes from this projection and not
                // from the list declared above.
                return instruments.Select(x => {
                    if (x == null)
                        return null;

                    return x.InstrumentDescription;
                }).ToList();
            }

            return list;
        }

        /// <summary>
        /// Collects each distinct GetAccount().ToString() value of the orders in first-seen order,
        /// up to eleven, and joins them with commas. For orders on accounts A, B and A the result
        /// is "A,B". An empty list gives an empty string.
        /// </summary>
        public static string JoinOrderIds(List<Order> orders)
        {
            if (orders.Count >= 1)
            {
                string tmp = "";
                List<string> accounts = new List<string>();
                for (int i = 0; i < orders.Count; ++i)
                {
                    // Distinctness is by the string form of the account, so accounts with the same
                    // ToString() text are merged into one entry.
                    if (!accounts.Contains(orders[i].GetAccount().ToString()))
                        accounts.Add(orders[i].GetAccount().ToString());
                    if (accounts.Count > 10)
                        break;
                }
                for (int i = 0; i < accounts.Count; ++i)
                {
                    tmp = tmp + accounts[i] + ",";
                }
                // TrimEnd drops the comma appended after the last account.
                return tmp.TrimEnd(',');
            }

            return "";
        }
    }
}
