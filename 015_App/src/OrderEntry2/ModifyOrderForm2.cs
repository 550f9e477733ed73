/*
 * Provides a modify-order form that builds on the base form by adding open-price and created rows,
 * optional power-of-attorney and received-by selectors, and its own request assembly. Setup runs
 * through the base constructor and the jbInit and AddStaticControls overrides, which create the
 * extra labels, place them in panels and register their rows in fieldRows. UpdateControls then
 * positions those rows from fieldRows. Populate, Localize and ThemeChanged fill in values, texts
 * and colours. ModifyOrder copies the current order's values into a request and sends it
 * asynchronously, and an order-change listener is held from construction until Dispose.
 */
namespace OrderEntry2
{
    using System.Windows.Forms;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.util;
    using System.Collections;
    using System.Drawing;
    using com.TalnoNor.Trading.cache;
    using Calendar;
    using Localization;

    public partial class ModifyOrderForm2 : ModifyOrderForm
    {
        public ModifyOrderForm2(Order order, CacheFilter cancelRequestObject) : 
                base(order, cancelRequestObject, false)
        {
            AppContext.CurrentUser().OrderEvents.GetDispatcher().AddListener(new OrderChangedHandler(OnOrderChanged));
            IsAllowableTS_ForSL();
            trailingStopControl.Enabled = false;
        }
        
        public override void ModifyOrder(bool showConfirm = true)
        {
            // Most fields are copied straight from currentOrder. When the order is not an
            // IPosition, the null-conditional call yields null and the open price sent is 0.
            ModifyRequestData order = new ModifyRequestData(currentOrder, cancelRequest);
            order.setOrderId(currentOrder.getOrderId());
            order.setMamGroupMode(ShowMAMGroupName);
            order.setGroupId(currentOrder.getGroupId());
            order.setOpenPrice(Utils.GetValueOrDefault((currentOrder as IPosition)?.getOpenPrice(), 0d));
            order.setPrice(currentOrder.getPrice());
            order.setAmount(currentOrder.Amount);
            // CommitChanges runs before the stop-loss and take-profit prices are read from
            // currentOrder. Moving those two reads above it would send the values the order held
            // before the commit.
            if (slTpPanel != null)
            {
                slTpPanel.CommitChanges();
            }
            order.setStopLossPrice(currentOrder.getStopLossPrice());
            order.setTakeProfitPrice(currentOrder.getTakeProfitPrice());
            order.setBindTo(currentOrder.BindTo);
            // With no power-of-attorney selection the request carries "-1". A selected item's
            // value is cast to string.
            order.setPowerOfAttorney((powerOfAttorneyCombo.SelectedItem != null) ? (string)((Utils.ComboItem) powerOfAttorneyCombo.SelectedItem).value : "-1");
            // The received-by value is set only when the feature is on. It is taken from the combo
            // only when the combo is both visible and enabled, and otherwise falls back to 8.
            if (ReceivedByFeatures.IsEnabled())
            {
                order.setReceivedBy(new int?((receivedByCombo.Visible && receivedByCombo.Enabled) ? (int)((Utils.ComboItem) receivedByCombo.SelectedItem).value : 8));
            }
            SendModifyAsync(order, showConfirm);
        }
                
        public override void UpdateControls()
        {
            base.UpdateControls();
            // Labels use x = 20 and values use x = 170, the same columns ApplyWidth gives the
            // combos and their labels. The y coordinate is each field's entry in fieldRows, and
            // only fields registered there are moved.
            int num = 170;
            if (fieldRows.ContainsKey(FieldId.Price))
            {
                priceLabel.Location = new System.Drawing.Point(20, fieldRows[FieldId.Price]);
                priceValue.Location = new System.Drawing.Point(num, fieldRows[FieldId.Price]);
                priceLabel.Height = 22;
            }
            if (fieldRows.ContainsKey(FieldId.OpenPrice))
            {
                openPriceLabel.Location = new System.Drawing.Point(20, fieldRows[FieldId.OpenPrice]);
                openPriceValue.Location = new System.Drawing.Point(num, fieldRows[FieldId.OpenPrice]);
                openPriceLabel.Height = 22;
            }
            if (fieldRows.ContainsKey(FieldId.Created))
            {
                createdLabel.Location = new System.Drawing.Point(20, fieldRows[FieldId.Created]);
                createdValue.Location = new System.Drawing.Point(num, fieldRows[FieldId.Created]);
                createdLabel.Height = 22;
            }
            // Received-by can only be edited while a stop-loss or take-profit is enabled on the
            // panel. Without a panel it stays disabled.
            if ((receivedByCombo != null) && receivedByCombo.Visible)
            {
                receivedByCombo.Enabled = ((slTpPanel != null) && (slTpPanel.IsStopLossEnabled || slTpPanel.IsTakeProfitEnabled));
            }
        }

        /// <summary>
        /// The chained assignments give soPanel, soPanel1 and soPanel2 the new form width. They
        /// place both combos at x = 170 and both labels at x = 20.
        /// </summary>
        public void ApplyWidth(int width)
        {
            this.Width = width;
            int num2;
            soPanel1.Width = num2 = soPanel.Width = this.Width;
            soPanel2.Width = num2;
            receivedByCombo.Left = num2 = 170;
            powerOfAttorneyCombo.Left = num2;
            powerOfAttorneyLabel.Left = num2 = 20;
            receivedByLabel.Left = num2;
        }
        
        public override void Populate()
        {
            base.Populate();
            ResetPowerOfAttorneyCombo();
            ResetReceivedByCombo();
            // The amount given to the panel depends on the lot/notional view setting. It is
            // orderAmount as is when that view is on, and otherwise orderAmount times the lot
            // size, so 2 lots of size 1000 become 2000.
            if (slTpPanel != null)
            {
                int inc = currentOrder.getInstrument().LotSize;
                notionalAmount = (decimal)orderAmount;
                if (!AppContext.CurrentUser().getSettings().getLotNotionalView())
                {
                    notionalAmount = (decimal)orderAmount * inc;
                }

                slTpPanel.Order = currentOrder;
                slTpPanel.IsActivatedLimit = currentOrder.IsActivatedLimit;
                slTpPanel.Amount = notionalAmount;
                slTpPanel.UpdateQuote(currentOrder.getInstrument().LastQuote);
            }
            // Positions show their own AveragePrice and other orders show the order's
            // AveragePrice, formatted to the instrument's price precision.
            IPosition position = currentOrder as IPosition;
            double num = ((position != null) ? position.AveragePrice : currentOrder.AveragePrice);
            openPriceValue.Text = currentOrder.getInstrument().formatPricePrecision(num);
            // The created value is filled with the profit/loss in pips converted through the user
            // settings. The cast throws InvalidCastException if the order is not a
            // DataCacheBusinessObject.
            createdValue.Text = AppContext.CurrentUser().getSettings().getOrderProfitLoss(currentOrder.getProfitLossInPips(), ((DataCacheBusinessObject)currentOrder).DataCache).ToString();
        }
        
        public override void Localize()
        {
            base.Localize();
            // The open-price row takes the "price" text. The number label switches to the MAM
            // group text when ShowMAMGroupName is set.
            openPriceLabel.Text = Localizer.GetString("screen.modifyOrder.price");
            numberLabel.Text = Localizer.GetString(this.ShowMAMGroupName?"screen.modifyOrder.MAM Group ID":"screen.modifyOrder.number");
            createdLabel.Text = Localizer.GetString("screen.modifyOrder.created");
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            soPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            createdValue.CustomForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
            createdValue.CustomShadowColor = ThemeManager.Current2().ThemePalette.ContentShadowColor;
        }
        protected override void jbInit()
        {
            base.jbInit();
            // These labels are created after base.jbInit, so they exist before AddStaticControls
            // adds them to soPanel. Their starting locations and texts are replaced later by
            // UpdateControls and Localize.
            openPriceValue = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            openPriceLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            openPriceLabel.CustomBackColor = Color.Empty;
            openPriceLabel.CustomForeColor = Color.Empty;
            openPriceLabel.CustomShadowColor = Color.Empty;
            openPriceLabel.Location = new System.Drawing.Point(3, 132);
            openPriceLabel.Name = "openPriceLabel";
            openPriceLabel.ShowToolTip = false;
            openPriceLabel.Size = new System.Drawing.Size(100, 22);
            openPriceLabel.TabIndex = 12;
            openPriceLabel.Text = "NameOpenPrice";
            openPriceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            openPriceLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            openPriceLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            createdLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            createdLabel.CustomBackColor = Color.Empty;
            createdLabel.CustomForeColor = Color.Empty;
            createdLabel.CustomShadowColor = Color.Empty;
            createdLabel.Location = new System.Drawing.Point(3, 220);
            createdLabel.Name = "createdLabel";
            createdLabel.ShowToolTip = false;
            createdLabel.Size = new System.Drawing.Size(100, 22);
            createdLabel.TabIndex = 26;
            createdLabel.Text = "Created";
            createdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            createdLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            createdLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            createdValue = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            createdValue.Width = 200;
        }
        protected override void AddStaticControls()
        {
            base.AddStaticControls();
            soPanel.Controls.Add(priceLabel);
            soPanel.Controls.Add(priceValue);
            // Each row is registered with y = 0 here. UpdateControls positions a pair only when
            // its FieldId is present in fieldRows.
            fieldRows.Add(FieldId.Price, 0);
            soPanel.Controls.Add(openPriceLabel);
            soPanel.Controls.Add(openPriceValue);
            fieldRows.Add(FieldId.OpenPrice, 0);
            soPanel.Controls.Add(createdLabel);
            soPanel.Controls.Add(createdValue);
            fieldRows.Add(FieldId.Created, 0);
            soPanel.Controls.Add(footerControl);
            // The power-of-attorney and received-by selectors are added to their panels and made
            // visible only when their features are on. UpdateControls and ModifyOrder read the
            // received-by combo's Visible flag to decide whether it counts.
            if (ChannelFeatures.IsEnabled())
            {
                soPanel1.Controls.Add(powerOfAttorneyLabel);
                soPanel1.Controls.Add(powerOfAttorneyCombo);
                powerOfAttorneyLabel.Visible = powerOfAttorneyCombo.Visible = true;
            }
            if (ReceivedByFeatures.IsEnabled())
            {
                soPanel2.Controls.Add(receivedByLabel);
                soPanel2.Controls.Add(receivedByCombo);
                receivedByLabel.Visible = receivedByCombo.Visible = true;
            }
        }
                
        protected override void Dispose(bool disposing)
        {
            // The order-change listener is removed after the base disposal has run. It is removed
            // with a new delegate built from the same OnOrderChanged method.
            base.Dispose(disposing);
            AppContext.CurrentUser().OrderEvents.GetDispatcher().RemoveListener(new OrderChangedHandler(OnOrderChanged));
        }

        public override void ModifyOrderAutotest(Hashtable hash)
        {
        }
    }
}
