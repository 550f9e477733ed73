/*
 * Provides the edit panel for an already open position, built on the shared ModifyOrderPanel base.
 * On submit it takes one of two paths. If a product-type change is allowed, it confirms and sends
 * that change in the background and then closes. Otherwise it builds an OrderModifyRequest from
 * the position's own values plus the SL/TP settings and sends it asynchronously. The panel listens
 * to the trading cache for the position's removal, and to the quantity checkbox for switching
 * modes. Both subscriptions are undone in Dispose. jbInit creates the open-price and created
 * labels, AddStaticControls places them, and UpdateControls positions them.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls;
using System.Threading.Tasks;
using Instruments2;
using Core2;
using Resources;
using OrderEntry2;
using Bindings2;
using Connection;
using Position = OrderTypes.Position2;
using PositionChangedHandler = TradeHistory.PositionEventHandler;
// The product-type change request of a position (Position2.CreateProductChangeRequest makes it; the order executor sends it).
using PositionModifyRequest = Connections.ProductOrder;
// The SL/TP panels the advanced panel holds (re-themed with the panel): this version's SL/TP control.
using ISLTPPanel = OrderEntry2.SlTpControl;
// The instrument the panel's quote subscription is taken off (the base's UnsubscribeTarget type).
using QuoteData = Trading.Orders.IInstrument;

namespace OrderEntry
{
    public partial class ModifyOrderPanel3 : ModifyOrderPanel
    {
        /// <summary>
        /// Caption and value labels for the open price and open time, created in jbInit and filled
        /// in Populate.
        /// </summary>
        private AdvancedLabel openPriceLabel;
        private AdvancedLabel openPrice;
        private AdvancedLabel createdLabel;
        private AdvancedLabel created;
        /// <summary>
        /// The position under edit, kept with its concrete type because the base constructor only
        /// receives it as an argument.
        /// </summary>
        private OrderTypes.Position2 position;

        /// <summary>
        /// Identifies the panel as the position-modify kind, hides the care comment and runs the
        /// SL/TP handler in open-position mode.
        /// </summary>
        public override OrderEntryPanelKind OrderEntryPanelType => OrderEntryPanelKind.ModifyPosition;

        protected override bool IsCareCommentVisible => false;

        protected override SltpMode SLTPMode => SltpMode.OpenPosition;

        public ModifyOrderPanel3(OrderTypes.Position2 position, CancelRequest cancelRequestObject) : base(position, cancelRequestObject, false)
        {
            // Stored before the event subscription below, so OnPositionRemoved can compare against
            // it from its first call.
            this.position = position;
            // Subscribes to position removal (the position book's PositionClosed) so the panel can
            // close when this position disappears. Dispose removes the handler again, so the two must
            // stay paired.
            global::Charting.UserSession.Current.GetTradingCache().PositionClosed += new TradeHistory.OrderUpdateHandler(this.OnPositionRemoved);
            // Refreshes whether a trailing stop may be offered for this position.
            UpdateIsAllowTS();
            // The account comes from the position being modified, so it cannot be changed here (the
            // modify panel makes no account box of its own).
            if (AccountList != null)
                AccountList.Enabled = false;
            // Switching between quantity/product-type mode and SL/TP mode rewires the SL/TP error
            // tracking in OnModifyQuantityCheckedChanged.
            modifyProductTypeControl.ModifyQuantityCheckedChanged += OnModifyQuantityCheckedChanged;
        }

        protected override AdvancedPanelSettings GetAdvancedPanelSettings()
        {
            AdvancedPanelSettings settings = base.GetAdvancedPanelSettings();
            // Overrides only the comment length limit and keeps every other base setting.
            settings.OrderCommentMaxLength = 165;
            return settings;
        }

        public override void ModifyOrder(bool showConfirm = true)
        {
            // In product-type mode the wait handle is held while the user confirms, so
            // OnPositionRemoved blocks until the confirmation is over. The finally block releases
            // it and closes the panel whether the user answered Yes or No, or the confirmation
            // threw.
            if (ProductTypeAllowed)
            {
                waitHandle.Wait();
                try
                {
                    ConfirmModifyProductType(this.position, ProductType, ProductTypeAmount);
                    // Set only after ConfirmModifyProductType returns normally; the background
                    // send it may start is not awaited.
                    CancelRequestObject.Handled = true;
                }
                finally
                {
                    waitHandle.Release();
                    UnblockAndClose();
                }
            }
            else
            {
                // Open price, close-by flag, order type and product category are copied from the
                // position unchanged, so only SL/TP and the attorney choice can differ from the
                // current state. A missing open price is sent as 0.
                OrderModifyRequest orderRequest = new OrderModifyRequest((Position)position, IsByGroup);
                orderRequest.SetPammGroup(IsByGroup);
                orderRequest.ProductType = ((Position)this.position).ProductCategory;
                orderRequest.SetOpenPrice(Utils.ValueOrDefault(((Position)this.position).GetOpenPrice(), 0d));
                orderRequest.SetClose(((Position)this.position).IsCloseByPosition());
                // With nothing selected, for example when the attorney selector was never shown,
                // "-1" is sent.
                orderRequest.PowerOfAttorney = powerOfAttorneyList.SelectedItem != null ? (string)((Utils.ComboItem)powerOfAttorneyList.SelectedItem).value : "-1";
                orderRequest.SetOrderType(((Position)this.position).GetOrderType());

                // ReceivedBy is only set when expert-advisor functionality is on. It takes the
                // advanced parameter's value only if that parameter exists, is usable and holds an
                // int; every other case falls back to 8.
                if (OrderTypeAdvancedParams.AllowExpertAdvisorFunctionality())
                {
                    PropertyItem receivedByParam = PropertyItem.Find(advancedParamList, "panel.newOrderEntry.ReceivedBy");
                    if (receivedByParam != null && receivedByParam.CanUse)
                    {
                        var receivedBy = receivedByParam.Value;
                        if (receivedBy is int)
                        {
                            var recdBy = (int)receivedBy;
                            orderRequest.ReceivedBy = recdBy;
                        }
                        else
                            orderRequest.ReceivedBy = 8;
                    }
                    else
                        orderRequest.ReceivedBy = 8;
                }
                // Copies the SL/TP inputs into the request before it is sent; without an SL/TP
                // handler the request carries none.
                if (sltpHandler != null)
                    sltpHandler.BindSLTPParamsToOrderRequest();
                SendModifyOrderAsync(orderRequest, showConfirm);
            }
        }

        private void ConfirmModifyProductType(OrderTypes.Position2 position, ProductType newProductType, double amount)
        {
            // In disconnected mode the dialog is shown and nothing is sent, but the caller still
            // closes the panel.
            if (global::Charting.UserSession.Current.IsDisconnected())
            {
                AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("general.messageBox.Function is not allowed in disconnected mode!"), null);
                return;
            }

            // Utils.AskConfirmation is passed by ref, so the dialog can switch off future
            // confirmations. The message shows the symbol, the new product type, the instrument
            // name, the amount converted for display settings and the formatted open price.
            if (Utils.AskConfirmation)
            {
                if (AdvancedMessageBox.ShowWithInstrument(string.Format(Charting.Localization2.Translate("panel.positions.confirmation.ModifyProductType"), ((Position)position).Symbol, newProductType,
                   ((Position)position).Instrument.DisplayName, Accounts.PositionRow.ConvertAmount(amount, ((Position)position).Instrument, Charting.AppContext.Instance.GetSettings()), ((Position)position).Instrument.formatPrice(((Position)position).GetOpenPrice(), true)),
                     Charting.Localization2.Translate("general.messageBox.Confirmation"), MessageBoxButtons.YesNo, ref Utils.AskConfirmation, null, null, null, null, true) == DialogResult.Yes)
                {
                    ModifyProductTypeAsync(position, newProductType, amount);
                }
            }
            else
            {
                ModifyProductTypeAsync(position, newProductType, amount);
            }
        }

        /// <summary>
        /// Builds and sends the product change on a thread-pool thread so the UI thread is not held
        /// by the connection call. Callers do not await the returned task, so a failure inside it
        /// is not reported to the panel.
        /// </summary>
        private Task ModifyProductTypeAsync(OrderTypes.Position2 position, ProductType newProductType, double amount)
        {
            return Task.Run(() =>
            {
                PositionModifyRequest request = position.CreateProductChangeRequest(newProductType, amount);
                // The product change goes out through the connection's order executor (its ModifyPosition request).
                ((Position)position).GetOwnerCache().ConnectionManager.ModifyPosition(request);
            });
        }

        public override void UpdateControls()
        {
            base.UpdateControls();

            // Value controls share one column at x=177 and captions start at x=9. Each row is
            // moved only if its key is in rowTops, where AddStaticControls registers it with 0 and
            // uses whatever top rowTops holds after base.UpdateControls.
            int valueXCoord = 177;

            if (rowTops.ContainsKey(OrderPanelRow.SL))
            {
                this.slLabel.Location = new Point(9, rowTops[OrderPanelRow.SL]);
                this.sl.Location = new Point(valueXCoord, rowTops[OrderPanelRow.SL]);
                this.slLabel.Height = 22;
            }

            if (rowTops.ContainsKey(OrderPanelRow.Price))
            {
                this.openPriceLabel.Location = new Point(9, rowTops[OrderPanelRow.Price]);
                this.openPrice.Location = new Point(valueXCoord, rowTops[OrderPanelRow.Price]);
                this.openPriceLabel.Height = 22;
            }

            if (rowTops.ContainsKey(OrderPanelRow.Created))
            {
                this.createdLabel.Location = new Point(9, rowTops[OrderPanelRow.Created]);
                this.created.Location = new Point(valueXCoord, rowTops[OrderPanelRow.Created]);
                this.createdLabel.Height = 22;
            }
        }

        /// <summary> Sets the width. </summary>
        /// <param name="width"> The width. </param>
        public void ApplyWidth(int width)
        {
            // The three sub-panels are kept at the full panel width so they line up when the panel
            // is resized.
            this.Width = width;
            // Panel with editable values
            this.modifyProductTypeControl.Width = this.powerOfAttorneyPanel.Width = this.mainGroupBox.Width = this.Width;
        }

        public override void Populate()
        {
            base.Populate();
            // The attorney choices depend on SelectedAccount, which is fixed to the position's
            // account.
            AdvancedOrderEntry.PopulatePowerOfAttorneyCombo(this.powerOfAttorneyList, SelectedAccount);

            if (sltpHandler != null)
            {
                // The SL/TP handler is seeded from the position: existing stop and take-profit
                // amounts in currency, with the currency flags cleared, then the lot size and
                // position before PopulateSlAndTpDataAsync runs.
                sltpHandler.calculateSLandTPValuesOnPanelLoad = true;
                if (position.GetStopLoss() != null)
                {
                    sltpHandler.stopLossProfit = position.GetStopLoss().GetAmountInCurrency();
                    sltpHandler.stopLossCurrency = false;
                }

                if (position.GetTakeProfit() != null)
                {
                    sltpHandler.takeProfitLoss = position.GetTakeProfit().GetAmountInCurrency();
                    sltpHandler.takeProfitCurrency = false;
                }

                int lotSize = ((Position)position).GetTrader().LotSize;
                // StopLossValue is amount when quantities are shown in lots, otherwise amount
                // times the lot size; for example amount 2 with lot size 100 gives 200.
                StopLossValue = (decimal)amount;
                if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
                    StopLossValue = (decimal)amount * lotSize;
                sltpHandler.position = position;
                sltpHandler.isActivatedLimit = ((Position)position).IsActivatedLimit;
                sltpHandler.currentLotSize = (decimal)amount;
                sltpHandler.PopulateSlAndTpDataAsync();
                modifyProductTypeControl.RiskPosition = position;
            }

            openPrice.Text = ((Position)position).GetTrader().formatPricePrecision(((Position)position).GetOpenPrice());
            // The open time is converted to local time with the position's owner cache before it
            // is shown.
            created.Text = Charting.AppContext.Instance.GetSettings().ToLocalTime(((Position)position).GetOpenTime(), ((Position)position).GetOwnerCache()).ToString();
        }

        /// <summary> Localizes this object. </summary>
        public override void Localize()
        {
            base.Localize();
            openPriceLabel.Text = Charting.Localization2.Translate("screen.modifyOrder.price");
            // A group modify shows the group-ID caption in place of the order-number caption.
            orderNumberLabel.Text = Charting.Localization2.Translate(IsByGroup ? "screen.modifyOrder.MAM Group ID" : "screen.modifyOrder.number");
            createdLabel.Text = Charting.Localization2.Translate("screen.modifyOrder.created");
        }

        /// <summary> Handles the theme change. </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            var color = AppContext2.Instance.ThemeColors.Colors;
            this.mainGroupBox.BackColor = color.Window_BackgroundColor;
            this.openPrice.CustomForeColor = color.ContentColor;
            this.created.CustomForeColor = color.ContentColor;

            // All row captions and values get the info-area colour, while mainGroupBox gets the
            // window background.
            this.commentLabelPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
            this.valuePanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
            this.slLabel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
            this.sl.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
            this.openPriceLabel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
            this.openPrice.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
            this.createdLabel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
            this.created.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
            if (advancedControlsPanel != null)
            {
                // Only children that are SL/TP controls are re-themed; other advanced controls and
                // null entries are skipped.
                for (int i = 0; i < this.advancedControlsPanel.GetControls().Count; i++)
                {
                    if (this.advancedControlsPanel.GetControls()[i] != null && this.advancedControlsPanel.GetControls()[i] is ISLTPPanel)
                    {
                        ((ISLTPPanel)this.advancedControlsPanel.GetControls()[i]).ThemeChanged();
                    }
                }
            }
        }

        /// <summary> Initializes this object. </summary>
        protected override void jbInit()
        {
            base.jbInit();
            // The group box paint handler draws the text-box background behind the rows down to
            // the created row; see panelEditable_Paint.
            this.mainGroupBox.Paint += panelEditable_Paint;
            // These labels must exist before AddStaticControls adds them to mainGroupBox. The
            // locations set here are initial values, and UpdateControls later moves them to the
            // row tops.
            openPrice = new AdvancedLabel();
            this.openPriceLabel = new AdvancedLabel();
            this.openPriceLabel.CustomBackColor = Color.Empty;
            this.openPriceLabel.CustomForeColor = Color.Empty;
            this.openPriceLabel.CustomShadowColor = Color.Empty;
            this.openPriceLabel.Location = new Point(3, 132);
            this.openPriceLabel.Name = "openPriceLabel";
            this.openPriceLabel.ShowToolTip = false;
            this.openPriceLabel.Size = new Size(100, 22);
            this.openPriceLabel.TabIndex = 12;
            // Placeholder text that Localize overwrites.
            this.openPriceLabel.Text = "NameOpenPrice";
            this.openPriceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.openPriceLabel.TextAlignment = StringAlignment.Near;
            this.openPriceLabel.TextLineAlignment = StringAlignment.Center;
            this.createdLabel = new AdvancedLabel();
            this.createdLabel.CustomBackColor = Color.Empty;
            this.createdLabel.CustomForeColor = Color.Empty;
            this.createdLabel.CustomShadowColor = Color.Empty;
            this.createdLabel.Location = new Point(3, 220);
            this.createdLabel.Name = "createdLabel";
            this.createdLabel.ShowToolTip = false;
            this.createdLabel.Size = new Size(100, 22);
            this.createdLabel.TabIndex = 26;
            this.createdLabel.Text = "Created";
            this.createdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.createdLabel.TextAlignment = StringAlignment.Near;
            this.createdLabel.TextLineAlignment = StringAlignment.Center;
            this.created = new AdvancedLabel();
            this.created.Width = 200;
        }

        protected override void AddStaticControls()
        {
            base.AddStaticControls();
            this.mainGroupBox.Controls.Add(this.slLabel);
            this.mainGroupBox.Controls.Add(this.sl);
            // Registering a row key here is what lets UpdateControls move that row's controls; a
            // row whose key is missing keeps its jbInit location.
            this.rowTops.Add(OrderPanelRow.SL, 0);

            this.mainGroupBox.Controls.Add(this.openPriceLabel);
            this.mainGroupBox.Controls.Add(this.openPrice);
            this.rowTops.Add(OrderPanelRow.Price, 0);

            this.mainGroupBox.Controls.Add(this.createdLabel);
            this.mainGroupBox.Controls.Add(this.created);
            this.rowTops.Add(OrderPanelRow.Created, 0);

            this.mainGroupBox.Controls.Add(this.valuePanel);

            // The power-of-attorney selector is shown only when that feature is enabled (the same
            // PowerOfAttorneyService check the base layout uses for this panel). When it is off,
            // ModifyOrder sends "-1".
            if (global::OrderTypes.PowerOfAttorneyService.IsPowerOfAttorneyEnabled())
            {
                this.powerOfAttorneyPanel.Controls.Add(this.powerOfAttorneyLbl);
                this.powerOfAttorneyPanel.Controls.Add(this.powerOfAttorneyList);
                this.powerOfAttorneyLbl.Visible = this.powerOfAttorneyList.Visible = true;
            }

            this.mainGroupBox.Controls.Add(this.advancedControlsPanel);
        }

        /// <summary>
        /// Quote unsubscription on close targets the currently selected symbol.
        /// </summary>
        protected override QuoteData UnsubscribeTarget => SelectedSymbol;

        protected override void Dispose(bool disposing)
        {
            // The quantity handler is removed before base disposal and the position-closed handler
            // after it. A new delegate over the same target and method matches the subscribed one,
            // so the -= removes it.
            modifyProductTypeControl.ModifyQuantityCheckedChanged -= OnModifyQuantityCheckedChanged;
            base.Dispose(disposing);
            global::Charting.UserSession.Current.GetTradingCache().PositionClosed -= new TradeHistory.OrderUpdateHandler(this.OnPositionRemoved);
        }

        private void OnModifyQuantityCheckedChanged()
        {
            // Entering product-type mode clears any pending SL/TP error flags, re-lays out the
            // rows and starts watching SL/TP amount changes. Leaving it stops watching them.
            if (ProductTypeAllowed)
            {
                if (sltpHandler.slErrorText)
                {
                    sltpHandler.slErrorText = false;
                }
                if (sltpHandler.tpErrorText)
                {
                    sltpHandler.tpErrorText = false;
                }
                UpdateControls();
                sltpHandler.OnslAmountInCurrencyChanged += OnAmountInCurrencyChanged;
                sltpHandler.OntpAmountInCurrencyChanged += OnAmountInCurrencyChanged;
            }
            else
            {
                sltpHandler.OnslAmountInCurrencyChanged -= OnAmountInCurrencyChanged;
                sltpHandler.OntpAmountInCurrencyChanged -= OnAmountInCurrencyChanged;
            }
        }

        private void OnAmountInCurrencyChanged()
        {
            // Once an SL/TP amount change raises an error flag, product-type mode is switched off,
            // so ModifyOrder takes the SL/TP request path.
            if ((sltpHandler.slErrorText || sltpHandler.tpErrorText) && ProductTypeAllowed)
            {
                ProductTypeAllowed = false;
            }
        }

        protected void OnPositionRemoved(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            // Waiting on and at once releasing the handle makes this method wait until a
            // product-type confirmation in ModifyOrder has finished.
            waitHandle.Wait();
            waitHandle.Release();
            // Reacts only to the removal of this exact position and not while orderModifyFilter is
            // active. Off the UI thread the call is re-posted with BeginInvoke and runs this
            // method again there, including the wait.
            if (position == this.position && !orderModifyFilter.IsActive())
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action<TradeHistory.DataCache2, OrderTypes.Position2>(OnPositionRemoved), new object[] { sender, position });
                }
                else
                {
                    AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("screen.modifyOrder.positionWasRemovedMessage"), Charting.Localization2.Translate("screen.modifyOrder.modifyingPosition"));
                    RaiseCloseRequested();
                }
            }
        }

        private void panelEditable_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // The filled area ends 7 pixels below the created caption; with that label at top 220
            // and height 22, its bottom is 242 and 249 pixels are filled.
            int height = createdLabel.Bottom + 7;
            int width = this.Width;
            g.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.TextBoxBackgroundBrush, 0, 0, width, height);
        }
    }
}
