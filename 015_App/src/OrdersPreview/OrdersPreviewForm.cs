/*
 * Shows one preview window that lists orders prepared for the active accounts of the selected
 * portfolios, and places the checked ones. Reload asks the cache for preview orders, resolves each
 * order's instrument and account, and fills the grid. Cell edits update the row's item, the
 * button's count and its enabled state. The place button hands checked rows with a positive
 * quantity to one shared HelperTrading. Depending on the query's place-order mode, that means one
 * order per row or one multi-account order per instrument. A static instance keeps at most one
 * window open through Show, and the main-form subscriptions made in the constructor are removed on
 * dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Linq;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.communications.server;
using com.TalnoNor.Trading.communications.server.response.portfolio_management;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.logic;
using com.TalnoNor.Trading.logic.trading;
using com.TalnoNor.Trading.PortfolioManagement.Groups;
using com.TalnoNor.Trading.util;
using App.ConnectionSetup;
using App.Grid;
using App.Trading.Ui;
using AppPaths;
using BrokerModels;
using BrokerResponses;
using GridCellEditors;
using OrderSupport;
using PortfolioGroups;
using PortfolioModels;
using PortfolioOrders;

namespace OrdersPreview
{
    public partial class OrdersPreviewForm : AdvancedForm
    {
        private AdvancedButton _buttonPlaceOrders;
        /// <summary>
        /// Format string that UpdateButtonState fills with the checked-row count as argument 0 and
        /// the total row count as argument 1.
        /// </summary>
        private string _strButtonPlaceOrdersTextLocalized;
        private Image _imageClose;
        /// <summary>
        /// True while the mouse is over the header image square; OnPaintBackground uses it to draw
        /// the hover fill.
        /// </summary>
        private bool _closeButtonHover;
        /// <summary>
        /// The one open preview window, or null; Show sets it and OnClosed clears it, so a later
        /// Show builds a new form.
        /// </summary>
        private static OrdersPreviewForm instance = null;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The grid and button must exist before Localize and ThemeChanged run, because both write
        /// to them. The OrderDialogs callbacks are registered on the trade handler so that
        /// placement from this window prompts through them.
        /// </summary>
        public OrdersPreviewForm(ApplicationContext app)
        {
            this._app = app;
            this.InitializeComponent();

            this._grid = new QuickTable
            {
                Dock = DockStyle.Fill
            };
            // Columns come from a blank OrderPreviewItem; column 0 becomes the row checkbox, which
            // dataGridOrders_CellValueChanged maps to IsChecked.
            this._grid.SetColumns(new OrderPreviewItem(), null);
            this._grid.AutoFitToScreen = true;
            this._grid.BindByColumnKeyForChecking = true;
            this._grid.BeforeCellClick += dataGridOrders_BeforeCellClick;
            this._grid.AfterCellValueChanged += dataGridOrders_CellValueChanged;
            this._grid.columns[0].RowCheckMode = true;
            this._buttonPlaceOrders = new AdvancedButton { IsTradingButton = true };
            this._buttonPlaceOrders.Style = AdvancedButtonStyle.Square;
            this._buttonPlaceOrders.TabIndex = 1;
            this._buttonPlaceOrders.Click += buttonPlaceOrders_Click;

            Panel panel = new Panel();
            panel.Dock = DockStyle.Bottom;
            panel.Height = 41;

            this.Controls.Add(this._grid);
            panel.Controls.Add(this._buttonPlaceOrders);
            this.Controls.Add(panel);

            this.Localize();
            this.ThemeChanged();

            _tradeHandler = new HelperTrading(app._Cache);

            _tradeHandler.AddBasketConfirmationHandler(OrderDialogs.ConfirmGroupOrder);
            _tradeHandler.AddOrderPlacementHandler(OrderDialogs.ShowOrderDialog);

            _tradeHandler.SetOrderConfirmationModeForBasketOrders(true);
            
            this._buttonPlaceOrders.Bounds = new Rectangle(518, 8, 182, 25);
            this._buttonPlaceOrders.Anchor = AnchorStyles.Right;

            // These handlers keep the form referenced from the main form until Unsubscribe removes
            // them during Dispose.
            MainForm.Instance.OpenOrdersCountChanged += UpdateButtonState;
            MainForm.Instance.FormClosing += OnMainFormClosing;
        }

        private void OnMainFormClosing(object sender, FormClosingEventArgs e)
        {
            Close();
        }

        private void buttonPlaceOrders_Click(object sender, EventArgs e)
        {
            if (_grid.Items == null)
            {
                return;
            }

            // Only rows that are checked and have a positive quantity are placed. A checked row
            // with zero quantity still counts in the button label but is skipped here.
            List<OrderPreviewItem> selectedItems = _grid.Rows
                .Select(x => x.ItemSource)
                .Cast<OrderPreviewItem>()
                .Where(y => y.IsChecked && y.Quantity > 0)
                .ToList();

            // Sorting by order book id makes the orders go out in ascending order book id,
            // whichever mode is used.
            selectedItems.Sort((x, y) => x.OrderPreviewInput.GetOrderBookId().CompareTo(y.OrderPreviewInput.GetOrderBookId()));

            OrdersPreviewQuery query = _app?._Cache.DCache?.GetCabinet()?.GetQuery();

            // Only an explicit Multiple mode groups accounts per instrument; a missing query falls
            // back to one order per row.
            if (query != null && query.GetPlaceOrderMode() == PlaceOrderMode.Multiple)
            {
                ProcessMultipleAccountsMultipleInstruments(selectedItems);
            }
            else
            {
                ProcessSingleAccountMultipleInstruments(selectedItems);
            }
        }

        /// <summary>
        /// The shared _tradeHandler is reconfigured for every row, so each setter overwrites the
        /// previous row's value before TradeLogic and PreparePlaceOrders run. If TradeLogic returns
        /// false, placement is skipped for that row and the loop continues.
        /// </summary>
        private void ProcessSingleAccountMultipleInstruments(List<OrderPreviewItem> itemsList)
        {
            foreach (OrderPreviewItem item in itemsList)
            {
                _tradeHandler.SetAccountLogin(item.Account.AccountLogin);
                _tradeHandler.SetInstrument(item.Instrument);
                _tradeHandler.SetTransactionType(item.OrderPreviewInput.GetTransactionType());
                _tradeHandler.SetQuantity(item.Quantity);
                _tradeHandler.SetPriceType((int)item.OrderPreviewInput.GetOrderType());
                _tradeHandler.SetDisclosedQuantity(item.OrderPreviewInput.GetDisclosedQuantity());
                _tradeHandler.SetDuration(item.OrderPreviewInput.GetOrderDuration());
                _tradeHandler.SetDisclosedQuantity(Utils.GetDisclosedQuantity((int)item.OrderPreviewInput.GetOrderType(), item.Instrument));
                // A trade price is computed only for price type 11003, from the NetPrice base,
                // step and limit settings for the row's instrument.
                if (_tradeHandler.GetPriceType() == 11003)
                {
                    _tradeHandler.SetTradePrice(Utils.GetAccumulatedPrice((int)item.OrderPreviewInput.GetOrderType(), Utils.NetPriceBase, Utils.NetPriceStep, Utils.NetPriceLimit, item.Instrument));
                }

                if (_tradeHandler.TradeLogic(_app?.GetAccountTypeSelector(), false))
                {
                    _tradeHandler.PreparePlaceOrders(null, true, this);
                }
            }
        }

        /// <summary>
        /// Rows are grouped by Instrument using that type's equality. Each group becomes one
        /// PrepareMultiAccountOrder call with one helper per row. For example, three checked rows,
        /// two on instrument A and one on B, give two calls with two and one helpers.
        /// </summary>
        private void ProcessMultipleAccountsMultipleInstruments(List<OrderPreviewItem> itemsList)
        {
            IEnumerable<IGrouping<Instrument, OrderPreviewItem>> groupedByInstrument = 
                itemsList.GroupBy(x => x.Instrument);

            foreach (var instrument in groupedByInstrument)
            {
                // Every row in a group shares the key, so the first row's instrument stands for
                // the whole group.
                Instrument inst = instrument.First().Instrument;
                List<OrderPreviewItemHelper> orderPreviewInput = 
                    new List<OrderPreviewItemHelper>();
                foreach (OrderPreviewItem item in instrument)
                {
                    OrderPreviewItemHelper inputModel = 
                        new OrderPreviewItemHelper();
                    inputModel.SetAccount(item.Account);
                    inputModel.SetOrderPreviewInput(item.OrderPreviewInput);
                    inputModel.SetQuantity(item.Quantity);
                    inputModel.SetDuration(item.OrderPreviewInput.GetOrderDuration());
                    orderPreviewInput.Add(inputModel);
                }
                _tradeHandler.PrepareMultiAccountOrder(this, inst, orderPreviewInput);
            }
        }

        /// <summary>
        /// Column 9 holds the remove icon set in ThemeChanged; a click there drops the row from the
        /// grid and refreshes the button count and state.
        /// </summary>
        private void dataGridOrders_BeforeCellClick(GridItem item, int index)
        {
            OrderPreviewItem previewItem = item as OrderPreviewItem;
            if (previewItem == null)
            {
                return;
            }

            if (index == 9)
            {
                _grid.RemoveItem(previewItem.ItemId);
                UpdateButtonState();
            }
        }

        /// <summary>
        /// Only column 0 (checkbox) and column 5 (quantity) change the item, but every edit
        /// refreshes the row and the button state.
        /// </summary>
        private void dataGridOrders_CellValueChanged(object sender, GridItem item, int index, object value, int comboIndex)
        {
            OrderPreviewItem previewItem = item as OrderPreviewItem;
            if (previewItem == null)
            {
                return;
            }

            switch (index)
            {
                case 0:
                    previewItem.IsChecked = (bool)value;
                    break;

                case 5:
                    // Quantity is stored in lots. When the account type shows units instead, the
                    // entered value is divided by the lot size, so 500 entered with LotSize 100
                    // stores 2. The cast requires value to be a boxed double.
                    double quantity = !_app.GetAccountTypeSelector().IsQuantityDisplayedInLots() 
                        ? (double)value / previewItem.Instrument.LotSize : (double)value;
                    previewItem.Quantity = quantity;
                    break;
            }
            
            previewItem.Owner.UpdateGridRow(previewItem);
            _grid.RefreshRow();
            UpdateButtonState();
        }

        /// <summary>
        /// Only the format string is cached here; the button text itself is built in
        /// UpdateButtonState.
        /// </summary>
        private void Localize()
        {
            _strButtonPlaceOrdersTextLocalized = LocalizedStrings.GetString("screen.PortfolioManagement.OrdersPreview.Button.PlaceOrders");
            this.Text = LocalizedStrings.GetString("screen.PortfolioManagement.OrdersPreview.Header");
            _grid?.Localize();
        }

        /// <summary>
        /// Also runs on the main form's OpenOrdersCountChanged. With 2 of 5 rows checked, the
        /// format gets 2 and 5. The button is enabled only outside the call auction phase and with
        /// at least one checked row. Text and Enabled are written only when they change.
        /// </summary>
        internal void UpdateButtonState()
        {
            if (_buttonPlaceOrders != null)
            {
                int selectedRows = _grid.Rows.Count(x =>
                {
                    OrderPreviewItem previewItem = x.ItemSource as OrderPreviewItem;
                    return previewItem != null && previewItem.IsChecked;
                });
                string text = string.Format(_strButtonPlaceOrdersTextLocalized, selectedRows, _grid.Rows.Count);
                if (_buttonPlaceOrders.Text != text)
                {
                    _buttonPlaceOrders.Text = text;
                }

                bool newState = !Utils.IsInCallAuctionPhase() && selectedRows > 0;
                if (_buttonPlaceOrders.Enabled != newState)
                {
                    _buttonPlaceOrders.Enabled = newState;
                }
            }
        }

        /// <summary>
        /// Fetches the header reload image again, then reapplies the remove icons in column 9 and
        /// the buy/sell colors to every existing row. Those rows still hold the bitmaps and colors
        /// assigned under the previous theme.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            _imageClose = ThemeManager.GetCurrent().ThemeBrushes.GetBitmap("components.window_header.22_22_reload.png", false);
            if (_grid != null)
            {
                _grid?.ThemeChanged();
                foreach (GridRow row in _grid.Rows)
                {
                    row.Cells[9, true].Resources.Default = ThemeManager.GetCurrent().ThemeBrushes.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                    row.Cells[9, true].Resources.Hover = ThemeManager.GetCurrent().ThemeBrushes.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                    SetRowColors(row);
                }
            }
        }

        /// <summary>
        /// Builds one request for each active account with a resolved Account in every selected
        /// portfolio, sends them as one command and returns that command's orders. With no requests
        /// it shows a message and returns an empty list without sending. A missing query gives an
        /// empty list with no message.
        /// </summary>
        private List<PMOrder> GetAllOrdersPreviewPortfolios()
        {
            OrdersPreviewQuery query = _app?._Cache.DCache?.GetCabinet()?.GetQuery();
            if (query == null)
            {
                return new List<PMOrder>();
            }

            PrepareOrdersPreviewByPortfolio command = new PrepareOrdersPreviewByPortfolio();
            IEnumerable<PmPortfolio> portfolios = query.GetManager().GetItems().Where(x => x.IsSelected());
            foreach (PmPortfolio portfolio in portfolios)
            {
                foreach (PmAccount account in portfolio.GetAccounts())
                {
                    if (account.Active)
                    {
                        Account accInfo = account.Account;
                        if (accInfo != null)
                        {
                            command.AddRequest(new PrepareOrdersPreviewRequest(portfolio.GetPortfolioGuid(), accInfo.AccountId));
                        }
                    }
                }
            }

            if (command.GetRequests().Count == 0)
            {
                MessageBoxHelper.ShowWithFocus("No selected accounts", null);
                return new List<PMOrder>();
            }

            _app?._Cache.DCache?.SendRequest(command);
            return command.GetOrders();
        }

        /// <summary>
        /// Existing rows are cleared and new rows are added to the grid. Any missing instrument or
        /// account shows a message, closes the form and stops adding rows.
        /// </summary>
        public void Reload()
        {
            // The rows are copied with ToList first because RemoveItem changes the row collection
            // being walked.
            foreach (GridRow existing in _grid.Rows.ToList())
            {
                OrderPreviewItem oldItem = existing.ItemSource as OrderPreviewItem;
                if (oldItem != null)
                {
                    _grid.RemoveItem(oldItem.ItemId);
                }
            }
            _grid.ShowLoading();
            List<PMOrder> orders = GetAllOrdersPreviewPortfolios();

            // Rows are added in ascending order book id.
            orders.Sort((x, y) => x.GetOrderBookId().CompareTo(y.GetOrderBookId()));

            bool isMultiAccount = false;
            foreach (PMOrder o in orders)
            {
                Instrument instrument =
                    ((IInstrumentCache)_app._Cache.GetInstrumentManager()).GetInstrument(o.GetInstrumentId(), o.GetInstrumentRoute());
                // Breaking here leaves the rows already added in the grid while the form closes;
                // Show checks for the closed form afterwards.
                if (instrument == null)
                {
                    MessageBoxHelper.ShowWithFocus(
                        $"Can't find instrument with TradableInstrumentId: {o.GetInstrumentId()} and Route: {o.GetInstrumentRoute()}", null);
                    this.Close();
                    break;
                }

                Account account = _app._Cache.GetAccountManager().GetAccount(o.GetAccountId());
                if (account == null)
                {
                    MessageBoxHelper.ShowWithFocus("Can't find account with AccountId: " + o.GetAccountId(), null);
                    this.Close();
                    break;
                }

                GridRow row = _grid.AddItem(new OrderPreviewItem(o, account, instrument,
                    _app?.GetAccountTypeSelector()));
                SetRowColors(row);
                OrderPreviewItem.CreateSelectCell(row, _grid);

                // Becomes true once any order's account and instrument use product types, and
                // stays true for the rest of the loop.
                if (isMultiAccount == false && RiskPlan.IsUseProductType(RiskPlan.GetAvailableProductTypes(account, instrument)))
                {
                    isMultiAccount = true;
                }
            }

            // Column 8 is shown only when JWT ordering is off and no loaded order uses product
            // types.
            _grid.columns[8].IsVisibleDueToTradingSettings = !Utils.JwtOrderingEnabled && !isMultiAccount;
            UpdateButtonState();
        }

        /// <summary>
        /// Transaction type 10000 gets the buy palette: the column color on cell 3 and the row
        /// color on cells 4 to 6. Every other value gets the sell row color on cells 3 to 6. The
        /// row's ItemSource must be an OrderPreviewItem.
        /// </summary>
        private void SetRowColors(GridRow row)
        {
            if ((row.ItemSource as OrderPreviewItem).OrderPreviewInput.GetTransactionType() == 10000)
            {
                row.Cells[3, true].BackColor = ThemeManager.GetCurrent().ThemeBrushes.Colors.PortfolioManagementOrdersPreviewBuyColumnColor;
                row.Cells[4, true].BackColor = row.Cells[5, true].BackColor = row.Cells[6, true].BackColor = ThemeManager.GetCurrent().ThemeBrushes.Colors.PortfolioManagementOrdersPreviewBuyRowColor;
            }
            else
            {
                row.Cells[3, true].BackColor = ThemeManager.GetCurrent().ThemeBrushes.Colors.PortfolioManagementOrdersPreviewSellRowColor;
                row.Cells[4, true].BackColor = row.Cells[5, true].BackColor = row.Cells[6, true].BackColor = ThemeManager.GetCurrent().ThemeBrushes.Colors.PortfolioManagementOrdersPreviewSellRowColor;
            }
        }

        /// <summary>
        /// Paints the header square from GetCloseButtonRectangle: first the hover fill, then the
        /// image centered on top.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Rectangle imageBounds = GetCloseButtonRectangle();
            if (imageBounds == Rectangle.Empty)
            {
                return;
            }

            Graphics g = e.Graphics;
            if (_closeButtonHover)
            {
                g.FillRectangle(closeButtonBackgroundHoverBrush, imageBounds);
            }
            if (_imageClose != null)
            {
                g.DrawImage(_imageClose, ThemeManager.GetCenteredRectangle(imageBounds, _imageClose.Size));
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Rectangle clientRect = GetCloseButtonRectangle();
            if (clientRect == Rectangle.Empty)
            {
                return;
            }

            // Repaints only when the hover state changes, and only the top 30-pixel strip where
            // the square sits.
            bool oldValue = clientRect.Contains(e.Location);
            if (oldValue != _closeButtonHover)
            {
                _closeButtonHover = oldValue;
                this.Invalidate(new Rectangle(0, 0, this.Width, 30));
            }
        }

        /// <summary>
        /// A left click inside the header square reloads the grid; other buttons and positions do
        /// nothing beyond the base handling.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            Rectangle clientRect = GetCloseButtonRectangle();
            if (clientRect == Rectangle.Empty)
            {
                return;
            }

            if (!clientRect.Contains(e.Location))
            {
                return;
            }

            Reload();
        }

        /// <summary>
        /// Clearing instance makes the next Show create a new form instead of activating a closed
        /// one.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            instance = null;
        }

        /// <summary>
        /// Places a 28-pixel square one pixel below the top, against the right edge, and left of
        /// the close button when that is allowed. With a client right edge of 709 and a 30-wide
        /// close button, the left edge is 708 - 28 - 31 = 649. Without a caption it returns
        /// Rectangle.Empty, and the paint and mouse handlers then do nothing.
        /// </summary>
        private Rectangle GetCloseButtonRectangle()
        {
            if (!this.hasCaption)
            {
                return Rectangle.Empty;
            }

            int size = 28;

            int rightEdgeImage = ClientRectangle.Right - 1;

            rightEdgeImage -= size;

            // close button location
            if (AllowCloseButton)
            {
                rightEdgeImage -= (closeButtonRect.Width + 1);
            }

            // rectangle for image
            Rectangle imageRectangle = new Rectangle(rightEdgeImage, 1, size, size);
            return imageRectangle;
        }

        /// <summary>
        /// Reload can close the new form when an instrument or account is missing, and OnClosed may
        /// then null instance. So both null and disposed are checked before showing. An already
        /// open window is only activated, not reloaded.
        /// </summary>
        public static void Show(ApplicationContext app)
        {
            if (instance == null)
            {
                instance = new OrdersPreviewForm(app);
                instance.TopMost = true;
                instance.StartPosition = FormStartPosition.CenterScreen;
                instance.Reload();
                if (instance == null || instance.IsDisposed)
                {
                    instance = null;
                    return;
                }
                instance.Show();
                return;
            }
            instance.Activate();
        }

        public static void CloseIfOpen()
        {
            instance?.Close();
        }

        /// <summary>
        /// Removes the trade-handler callbacks and main-form handlers that the constructor added.
        /// </summary>
        private void Unsubscribe()
        {
            if (_tradeHandler != null)
            {
                _tradeHandler.RemoveBasketConfirmationHandler(OrderDialogs.ConfirmGroupOrder);
                _tradeHandler.RemoveOrderPlacementHandler(OrderDialogs.ShowOrderDialog);
            }

            MainForm.Instance.FormClosing -= OnMainFormClosing;
            MainForm.Instance.OpenOrdersCountChanged -= UpdateButtonState;
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribe runs whether or not disposing is true.
            Unsubscribe();
            if (disposing && components != null)
            {
                components.Dispose();
            }

            MainForm.Instance.OpenOrdersCountChanged -= UpdateButtonState;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only the initial client size and caption; the constructor adds the grid and the
        /// button panel afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(709, 198);
            this.Text = "OrdersPreviewScreen";
        }
    }
}
