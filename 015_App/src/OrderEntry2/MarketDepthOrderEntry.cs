/*
 * Builds a compact order entry strip for a market depth view on top of the shared order entry
 * panel. The constructor adds buy, cancel-all and sell buttons. UpdateControls then places every
 * visible control on a three-column grid and sets the panel height from the last row.
 * PopulateAdvancedControls collects the selected order type's dynamic properties, adds fixed price
 * or stop price fields for some type ids, sorts them and passes them to BuildAdvancedEditors,
 * whose rebuild callback calls PopulateAdvancedControls again. ProcessIsTrading enables the three
 * buttons from order service checks, and UpdateMaxAmount caps the amount editor from the session's
 * maximum amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
    public partial class MarketDepthOrderEntry : NewStyleOrderEntryPanel2
    {
        /// <summary>
        /// Panel layout id compared with orderModel.GetPanelLayout(). The product combo is shown,
        /// and the label-less layout reserves an extra row, only when this id matches and the
        /// account combo has items.
        /// </summary>
        private const int AccountProductCombosLayout = 10070;

        #region Fields & Properties
        
        /// <summary>
        /// The setter updates each property's inner label before the editors are rebuilt from those
        /// properties, with a label height that matches the new value.
        /// </summary>
        public bool ShowInnerLabels
        {
            get { return showInnerLabels; }
            set
            {
                showInnerLabels = value;
                UpdateInnerLabels();
                BuildAdvancedEditors(showInnerLabels);
            }
        }
        #endregion

        #region .ctor
        /// <summary>
        /// The buttons are created before ThemeChanged and UpdateControls run, because
        /// UpdateControls skips button placement while buyButton is null.
        /// </summary>
        public MarketDepthOrderEntry(DataCache app, SessionSettings sessionSettings): base(app, sessionSettings)
        {
	        showInnerLabels = true;
			IsComboSelected = false;
            marginInfoPanel.Visible = false;
	        showMarginInfo = false;

			buyButton = new AdvancedButton();
			buyButton.IsTradingButton = true;
			buyButton.AdvancedButtonStyle = AdvancedButtonStyle.REGULAR_BUY;
			buyButton.Text = Localization.Localizer.GetString("panel.Level2.oe.BuyButton");
            buyButton.Name = "MD_OE_AVDVANCED_BUY_BUTTON_NAME";
            buyButton.Click += OnBuyButtonClick;

			Controls.Add(buyButton);

			AppSettings.ToolTipHelper.ToolTipService().SetToolTip(buyButton, Localization.Localizer.GetString("panel.Level2.oe.tooltip.buyButton"), false, false);

			cancelAllButton = new AdvancedButton();
			cancelAllButton.IsTradingButton = true;
			cancelAllButton.Text = Localization.Localizer.GetString("Panels.MarketDepth.CancelAll");
            cancelAllButton.Name = "MD_OE_AVDVANCED_CANCELL_ALL_BUTTON_NAME";
            cancelAllButton.Click += OnCancelAllButtonClick;
			Controls.Add(cancelAllButton);

			AppSettings.ToolTipHelper.ToolTipService().SetToolTip(cancelAllButton, Localization.Localizer.GetString("panel.Level2.oe.tooltip.clxButton"), false, false);

			sellButton =  new AdvancedButton();
            sellButton.IsTradingButton = true;
            sellButton.AdvancedButtonStyle = AdvancedButtonStyle.REGULAR_SELL;
            sellButton.Text = Localization.Localizer.GetString("panel.Level2.oe.SellButton");
            sellButton.Name = "MD_OE_AVDVANCED_SELL_BUTTON_NAME";
            sellButton.Visible = true;
            sellButton.Click += OnSellButtonClick;

			Controls.Add(sellButton);

			AppSettings.ToolTipHelper.ToolTipService().SetToolTip(sellButton, Localization.Localizer.GetString("panel.Level2.oe.tooltip.sellButton"), false, false);

            MinimumSize = new Size(100, 0);
            DoubleBuffered = true;

	        // The reverse-order string is always read for the language "en", so it does not follow
	        // the UI language. A missing or empty value leaves buttonsOrderReversed unset, and
	        // UpdateControls then falls back to Utils.ReverseTradingButtons. Any value other than
	        // "true" sets it to false.
	        string reverseButtonsOrder = Localization.Localizer.GetStringForLanguage("marketDepthPanel.ReverseButtonsOrder", "en");
			if (!string.IsNullOrEmpty(reverseButtonsOrder))
			{
				buttonsOrderReversed = reverseButtonsOrder == "true";
			}

            ThemeChanged();
            UpdateControls();

            // Sets the amount cap once at construction; UpdateControls and UpdateLots apply it
            // again later.
            UpdateMaxAmount(AppContext2.AppContext.CurrentUser().GetSettings().IsLotsMode);
        }
        #endregion

        #region Form Controls Event Handlers

        private void OnBuyButtonClick(object sender, EventArgs e)
        {
            // Operation is set before the shared place-order handler runs, so the order goes out
            // with the buy code; the sell handler uses 10001.
            Operation = 10000;
            placeOrderButton_Click(sender, e);
        }

        private void OnCancelAllButtonClick(object sender, EventArgs e)
        {
            // Uses the current instrument and the account picked in the combo. ProcessIsTrading
            // disables this button when there are no active orders for the symbol.
            NewStyleOrderEntryPanel2.CancelAllOrders(orderModel.Instrument, GetSelectedAccount());
        }

        private void OnSellButtonClick(object sender, EventArgs e)
        {
            Operation = 10001;
            placeOrderButton_Click(sender, e);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Overridden with an empty body, so calling it does nothing here; the margin panel is also
        /// hidden in the constructor.
        /// </summary>
        public override void InitializeMarginInfoControlState()
        {

        }
        public override void Localize()
        {
            base.Localize();

            // Returns while buyButton is still null. The three buttons are created together in the
            // constructor, and the updates below dereference all of them.
            if (buyButton == null)
                return;

            buyButton.Text = Localization.Localizer.GetString("panel.Level2.oe.BuyButton");
            cancelAllButton.Text = Localization.Localizer.GetString("Panels.MarketDepth.CancelAll");
            sellButton.Text = Localization.Localizer.GetString("panel.Level2.oe.SellButton");

            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(buyButton, Localization.Localizer.GetString("panel.Level2.oe.tooltip.buyButton"), false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(cancelAllButton, Localization.Localizer.GetString("panel.Level2.oe.tooltip.clxButton"), false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(sellButton, Localization.Localizer.GetString("panel.Level2.oe.tooltip.sellButton"), false, false);

	        // The amount label text is refreshed here too, so it follows the language change.
	        amountLabelText = Localization.Localizer.GetString("panel.newOrderEntry.amountLabel");
        }
        

        protected override AppContext2.MenuState ProcessIsTrading(Instrument2 symb, List<Account> accs)
        {
            // Starts from the base result. Only when the base allows trading is that result
            // replaced by a CheckPlaceOrder check for the selected accounts, symbol, order type
            // (-1 when none is selected) and current side. Buy and sell share this single result,
            // so they are always enabled or disabled together.
            var placeOrderButtonResult = base.ProcessIsTrading(symb, accs);

            bool hasActiveOrders = false;
            AppContext2.MenuState cancellMyOrdersResult;

            if (placeOrderButtonResult.IsAllowed)
            {
                int orderTypeId = -1;
                OrderType2 orderType = selectedOrderType;
                if (orderType != null)
                    orderTypeId = orderType.GetTypeId();
                placeOrderButtonResult = AppContext2.OrderService.CheckPlaceOrder(SelectedAccounts, symb, orderTypeId, orderModel.Side, -1, -1, -1, false, false, false, true, null, true, false);
            }

            buyButton.SetEnabilityByIsAllowed(placeOrderButtonResult.IsAllowed, placeOrderButtonResult.GetReason());
            sellButton.SetEnabilityByIsAllowed(placeOrderButtonResult.IsAllowed, placeOrderButtonResult.GetReason());

            // Cancel-all is denied with a reason when no symbol is selected or there are no active
            // orders; otherwise the order service decides. Only the place-order result is
            // returned.
            hasActiveOrders = AppContext2.AppContext.CurrentUser().Session.GetOrdersCache().HasActiveOrders(symb, SelectedAccount, null);

            if (symb == null)
                cancellMyOrdersResult = AppContext2.MenuState.Deny("Symbol have not selected");
            else if (!hasActiveOrders)
                cancellMyOrdersResult = AppContext2.MenuState.Deny("Have not active orders");
            else
                cancellMyOrdersResult = AppContext2.OrderService.CheckOperation(symb, SessionOpeartions.CancelAll, SelectedAccount);

            cancelAllButton.SetEnabilityByIsAllowed(cancellMyOrdersResult.IsAllowed, cancellMyOrdersResult.GetReason());

            return placeOrderButtonResult;

        }

        /// <summary>
        /// Hides the base controls this strip does not use, then lays out the rest on three equal
        /// columns, and finally sets Height to the bottom of the button row.
        /// </summary>
        public override void UpdateControls()
        {
            priceEditor.Visible = priceLabel.Visible = false;
            stopPriceEditor.Visible = stopPriceLabel.Visible = false;
            expirationLabel.Visible = expirationComboBox.Visible = expirationDateLabel.Visible = false;
            slippageLabel.Visible = false;
            buyingPowerSellLabel.Visible = buyingPowerBuyLabel.Visible = false;
            slippageEditor.Visible = false;
            instrumentLabel.Visible = instrumentLink.Visible = false;

            if (advancedParamsForm != null)
                advancedParamsForm.Visible = false;

			bool showBuySellLabels = Calendar.ChannelFeatures.ShowBuySellLabels();

            var bounds = defaultLayoutBounds;

	        int top = 0;

	        // Each column is a third of the width minus 3. For example, Width 300 gives
	        // paddingBetween 97 and columns starting at 1, 101 and 202.
	        int paddingBetween = (Width / 3) - 3;

			// The bounds-based column values are replaced by fixed offsets just below. Rows keep
			// bounds.Y only where the branch taken does not assign them.
			int column1 = bounds.X;
	        int column2 = bounds.X;
	        int column3 = bounds.X;
	        int row1 = bounds.Y;
	        int row2 = bounds.Y;
	        int row3 = bounds.Y;
	        int row4 = bounds.Y;
	        int row5 = bounds.Y;
	        int row6 = bounds.Y;

	        column1 = 1;
			column2 = paddingBetween + 4;
			column3 = (paddingBetween * 2) + 8;

	        // With inner labels, rows are 25 px tall with 3 px gaps. If buy/sell labels are shown,
	        // rows 1 and 2 take the first 50 px, giving row3 50, row4 78, row5 106 and row6 131.
	        // If they are hidden, row3 starts at 0, giving 28, 56 and 81.
	        if (showInnerLabels)
	        {
	            if (showBuySellLabels == false)
	            {
	                row1 = bounds.Y;
	                row2 = bounds.Y;
	            }
	            else
	            {
	                row1 = top;
	                top += 25;
	                row2 = top;
	                top += 25;
	            }

	            row3 = top;
	            row4 = row3 + 25 + 3;
	            row5 = row4 + 25 + 3;
	            row6 = row5 + 25;
	        }
	        else
	        {
	            // Without inner labels, row2 is 2. Row4 drops a further 27 px only when buy/sell
	            // labels or an allowed product combo need that row, otherwise 2 px, so it is 29 or
	            // 4. Row6 sits 27 px below row4.
	            row1 = bounds.Y;
	            row2 = top + 2;
	            row3 = bounds.Y;

	            row4 = row2 + ((showBuySellLabels || (accountComboBox.Items.Count > 0 && orderModel.GetPanelLayout() == AccountProductCombosLayout && IsProductAllowed)) ? (25 + 2) : 2);
	            row5 = bounds.Y;
	            row6 = row4 + 25 + 2;
	        }

			// Set Buy Sell Labels
			buyLabel.Bounds = new Rectangle(column1, row1, paddingBetween, 25);
			sellLabel.Bounds = new Rectangle(column1, row2, paddingBetween, 25);

	        buyLabel.Visible = sellLabel.Visible = showBuySellLabels;

			productLabel.Visible = false;

			// Set account combobox and product combobox
			if (accountComboBox.Items.Count > 0 && orderModel.GetPanelLayout() == AccountProductCombosLayout)
			{
				// The product combo sits in column 3, on row2 when products are allowed and on
				// row4 otherwise. It is disabled when it has no items.
				productComboBox.Bounds = new Rectangle(column3, IsProductAllowed ? row2 : row4, paddingBetween, 25);
				productComboBox.Visible = true;
				productComboBox.Enabled = productComboBox.Items.Count > 0;
			}
			else
			{
				productComboBox.Enabled = productComboBox.Visible = false;
			}

			// Set quantity row
			accountLabel.Bounds = new Rectangle(column1, row3, paddingBetween, 25);
			accountComboBox.Bounds = new Rectangle(column1, row4, paddingBetween, 25);
	        accountLabel.Visible = accountComboBox.Visible = true;
			orderTypeComboBox.Visible = true;

	        orderTypeLabel.Visible = true;
			orderTypeLabel.Bounds = new Rectangle(column2, row3, paddingBetween, 25); 
	        orderTypeComboBox.Bounds = new Rectangle(column2, row4, paddingBetween, 25);

			if (IsProductAllowed)
			{
				validityLabel.Visible = validityComboBox.Visible = true;
				validityLabel.Bounds = new Rectangle(column3, row3, paddingBetween, 25);
				validityComboBox.Bounds = new Rectangle(column3, row4, paddingBetween, 25);
			}
			else
			{
				validityLabel.Visible = validityComboBox.Visible = false;
			}
			// Editor rows for the advanced panel are the editor count plus one, three per row,
			// rounded up. For example, 4 editors give ceil(5/3) = 2 rows, so the panel is 103 px
			// tall with inner labels or 57 px without.
			int productParamsNumber = selectedOrderType != null ? (int)Math.Ceiling((OrderType2.GetEditorCount(advancedProperties) + 1) / 3.0) : 1;

			advancedParamsPanel.Bounds = new Rectangle(0, showInnerLabels ? row5 : row6, this.Width, (showInnerLabels ? 51 : 28) * productParamsNumber + 1);

			// Set buttons row
			{
				int currentEditor = 0;
				int numberOfColumns = 3;
				int horizontalSpacing = 4;
				string groupKey = string.Empty;

				// Assigns each control in the advanced panel to one of three columns. The column
				// advances, wrapping after the third, whenever a control's tag (a property tag's
				// name or a string) differs from the previous key, so controls sharing a key stay
				// in one column. Since currentEditor starts at 0 and the first new key increments
				// it, the first group lands in column 1. Controls with other tags keep the current
				// column.
				for (int index = 0; index < advancedParamsPanel.GetControls().Count; index++)
				{
					if ((advancedParamsPanel.GetControls()[index].Tag is Ui3.PropertyTag && ((Ui3.PropertyTag)advancedParamsPanel.GetControls()[index].Tag).Property.Name != groupKey)
						|| (advancedParamsPanel.GetControls()[index].Tag is string && ((string)advancedParamsPanel.GetControls()[index].Tag) != groupKey))
					{
						if (currentEditor >= (numberOfColumns - 1))
							currentEditor = 0;
						else
							currentEditor++;

						groupKey = advancedParamsPanel.GetControls()[index].Tag is Ui3.PropertyTag ? ((Ui3.PropertyTag) advancedParamsPanel.GetControls()[index].Tag).Property.Name : (string) advancedParamsPanel.GetControls()[index].Tag;
					}

					advancedParamsPanel.GetControls()[index].Width = paddingBetween;
					advancedParamsPanel.GetControls()[index].Left = currentEditor*(paddingBetween + horizontalSpacing);
				}
			}
	        // The amount label and editor are children of the advanced panel, and are placed here
	        // after the column loop has run.
	        amountLabel.Bounds = new Rectangle(column1, showBuySellLabels ? row1 : row3, paddingBetween, 25);
	        amountEditor.Bounds = new Rectangle(column1, showBuySellLabels ? row2 : row4, paddingBetween, 25);
	        // The buttons sit 4 px under the advanced panel, and the panel height ends 26 px below
	        // them.
	        int buttonsRow = advancedParamsPanel.Bottom + 4;

			if (buyButton != null)
			{
				Rectangle firstPlace = new Rectangle(column1, buttonsRow, paddingBetween, 26);
				Rectangle secondPlace = new Rectangle(column2, buttonsRow, paddingBetween, 26);
				Rectangle thirdPlace = new Rectangle(column3, buttonsRow, paddingBetween, 26);

				// The localized setting, when present, overrides Utils.ReverseTradingButtons. When
				// reversed, sell goes first and buy third; cancel-all always takes the middle
				// place.
				if (buttonsOrderReversed != null)
				{
					buyButton.Bounds = buttonsOrderReversed.Value == false ? firstPlace : thirdPlace;
					sellButton.Bounds = buttonsOrderReversed.Value == false ? thirdPlace : firstPlace;
				}
				else
				{
					buyButton.Bounds = Utils.ReverseTradingButtons == false ? firstPlace : thirdPlace;
					sellButton.Bounds = Utils.ReverseTradingButtons == false ? thirdPlace : firstPlace;
				}

				cancelAllButton.Bounds = secondPlace;

			}

            top = buttonsRow + 26;

            Height = top;
            
            // Re-applies the amount cap and lots suffix on every layout pass.
            UpdateMaxAmount(AppContext2.AppContext.CurrentUser().GetSettings().IsLotsMode);
            Refresh();
		}

        public override void UpdateLots(bool showLots)
        {
            base.UpdateLots(showLots);
            UpdateMaxAmount(showLots);
        }

        /// <summary>
        /// Does nothing when there is no instrument. The session's max amount for the account and
        /// side is rounded with 0 digits, and only a positive result replaces MaxValue, so zero
        /// keeps the previous cap. In lots mode the value is used as is; otherwise it is multiplied
        /// by LotSize, so 12 with LotSize 1000 gives 12000.
        /// </summary>
        private void UpdateMaxAmount(bool showLots)
        {
            Instrument2 e = GetInstrument();
            if (e != null)
            {
                decimal f = (decimal) Utils.RoundDouble(AppContext2.AppContext.CurrentUser().Session.getMaxAmount(e, GetAccount(), orderModel.Side), 0);
                if (f > decimal.Zero)
                    amountEditor.MaxValue =
                        AppContext2.AppContext.CurrentUser().GetSettings().IsLotsMode
                            ? f
                            : f*(decimal) e.LotSize;

                amountEditor.SuffixText =
                    AppContext2.AppContext.CurrentUser().GetSettings().IsLotsMode
                        ? Localization.Localizer.GetString("general.trading.lots")
                        : string.Empty;
            }
        }

        /// <summary>
        /// Returns early when no order type is selected. Current editor values are cached under
        /// recoverableKey before the list is rebuilt and restored by type id afterwards.
        /// </summary>
        protected override void PopulateAdvancedControls()
        {
            OrderType2 symb = selectedOrderType;

	        if (symb == null)
		        return;

	        CacheRecoverableProperties(recoverableKey);
	        // The value read before GetAdvancedPanelSettings runs is the one passed to every
	        // property lookup below.
	        var tmpOrderTypeAdvParam = OrderTypeAdvancedParams;
	        GetAdvancedPanelSettings();

	        var actualProps = new ArrayList();
            
	        // Get the correct order type
	        if (symb != null && symb.Properties.Count > 0)
	        {
		        for (int i = 0; i < symb.Properties.Count; i++)
		        {
			        var tmpProp = symb.GetProperty(((DynProperty) symb.Properties[i]).Name, tmpOrderTypeAdvParam);
			        actualProps.Add(tmpProp);
		        }
	        }
	        
	        // Unless the session has the disabling rule, some type ids get extra disabled fields:
	        // 10031 gets price and stop price, 10030 and 10034 get stop price, and 10073 gets
	        // price. These fields come from other order types' definitions.
	        if (AppContext2.AppContext.CurrentUser().Session.HasRule("FUNCTION_DISABLE_STATIC_MD_CONTROLS", null) == false)
	        {
		        switch (symb.GetTypeId())
		        {
			        case 10031:
				        AddPriceProperty(actualProps, tmpOrderTypeAdvParam);
				        AddStopPriceProperty(actualProps, tmpOrderTypeAdvParam);
				        break;
			        case 10030:
			        case 10034:
				        AddStopPriceProperty(actualProps, tmpOrderTypeAdvParam);
				        break;
			        case 10073:
				        AddPriceProperty(actualProps, tmpOrderTypeAdvParam);
				        break;
		        }
	        }

	        actualProps.Sort(new Ui3.PropertyComparer());

	        advancedProperties = actualProps;

			UpdateInnerLabels();

			BuildAdvancedEditors(ShowInnerLabels);

            if (symb != null)
                RestoreRecoverableProperties(symb.GetTypeId(), advancedProperties);

            if (advancedParamsForm != null)
                advancedParamsForm.Properties = advancedProperties;
        }

        /// <summary>
        /// Adds a disabled Price property with SortIndex 0, taken from order type 10030's
        /// definition. Nothing is added when the session has no such type.
        /// </summary>
        private void AddPriceProperty(ArrayList actualProps, Calendar.AdvancedOrderParams orderTypeAdvancedParams)
        {
            var symb = AppContext2.AppContext.CurrentUser().Session.OrderTypes.FindOrderType(10030);
            if (symb != null)
            {
                var property = symb.GetProperty("Price", orderTypeAdvancedParams);
                property.Enabled = false;
                property.SortIndex = 0;
                actualProps.Add(property);
            }
        }
        /// <summary>
        /// Adds a disabled StopPrice property with SortIndex 1, taken from order type 10073's
        /// definition. Nothing is added when the type is absent.
        /// </summary>
        private void AddStopPriceProperty(ArrayList actualProps, Calendar.AdvancedOrderParams orderTypeAdvancedParams)
        {
            var symb = AppContext2.AppContext.CurrentUser().Session.OrderTypes.FindOrderType(10073);
            if (symb != null)
            {
                var property = symb.GetProperty("StopPrice", orderTypeAdvancedParams);
                property.Enabled = false;
                property.SortIndex = 1;
                actualProps.Add(property);
            }
        }

        /// <summary>
        /// Label height is 42 px when labels are shown and 25 px otherwise. The amount label and
        /// editor are taken out before the build and appended again after, so the build works only
        /// on property editors and the amount controls end up last in the panel's controls. The
        /// rebuild callback calls PopulateAdvancedControls, which calls this method again.
        /// </summary>
        private void BuildAdvancedEditors(bool labelsVisibility = true)
        {
            var options = new Ui2.AdvancedPanelSettings
            {
                Height = 200,
                GroupViewHeight = 21,
                MinWidth = 100,
                MaxWidth = 100,
                Mode = Ui2.LayoutMode.Columns,
                LabelPadding = 3,
                PaddingBetween = 1, 
                LabelHeight = labelsVisibility ? 42 : 25,
                PaddingBeforeListEditor = labelsVisibility ? 0 : 3,
                PaddingBeforeInternalButton = 4,
                ShowLabels = labelsVisibility, 
                ShowErrors = true, 
                AutoResizeEnabled = AnchorStyles.Top | AnchorStyles.Left
            };

			advancedParamsPanel.GetControls().Remove(amountLabel);
			advancedParamsPanel.GetControls().Remove(amountEditor);

			Ui3.ActionDispatcher.BuildPropertyEditors(advancedParamsPanel, advancedProperties, () =>
			{
				Ui3.ActionDispatcher.RebuildLayout(advancedParamsPanel, () =>
				{
					PopulateAdvancedControls();
				});
			}, RefreshDependentProperties, false, true, false, -1, options, 10, 15);
			
			advancedParamsPanel.GetControls().Add(amountLabel);
			advancedParamsPanel.GetControls().Add(amountEditor);
		}

		/// <summary>
		/// Does nothing until a property list exists. Inner labels are created only for enabled
		/// properties while outer labels are hidden; with no order type selected, the type id
		/// passed is 0.
		/// </summary>
		private void UpdateInnerLabels()
		{
			if (advancedProperties == null)
				return;

			var currentProductType = selectedOrderType?.GetTypeId() ?? 0;

			foreach (DynProperty prop in advancedProperties)
			{
				if (!prop.Enabled || ShowInnerLabels)
					prop.InnerLabelConfiguration = null;
				else
					prop.InnerLabelConfiguration = CreateInnerLabel(prop.Name, currentProductType);
			}
		}

		# region Order action

		public override void SubmitOrder()
		{
			// Tags the order as placed from market depth before the base submits it; the value is
			// cast through int to convert between the two enum types.
			orderModel.Origin = (Charting.ActiveTradeManager.PlacedFrom)(int)(PlacedFrom.MarketDepth);
			base.SubmitOrder();
		}
		#endregion

		#region Quotes

		public ArrayList GetPendingOrders()
		{
			return orderModel.PendingOrders;
		}
		
		/// <summary>
		/// Reads the form into orderParameters and returns null when validation against the
		/// selected order type and current quote fails; otherwise it returns the model's parameter
		/// table.
		/// </summary>
		public Hashtable BuildOrderParameters()
		{
			GetDataFromForm();
			if (!orderModel.Validate(orderParameters, false, selectedOrderType, currentQuote))
				return null;

			return orderModel.BuildParameters();
		}

		/// <summary>
		/// Overridden with an empty body, so a call from the base subscribes to nothing here.
		/// </summary>
		protected override void Subscribe()
		{
		}

		protected override void InitializeMarketDataControl()
		{
		}

		#endregion

		/// <summary>
		/// Amounts below the editor minimum are ignored rather than clamped; accepted values are
		/// forced into the inner editor.
		/// </summary>
		public override void SetAmount(decimal amount)
		{
			if (amountEditor == null || amount < amountEditor.MinValue)
				return;
			amountEditor.InnerEditor.ForceSetValue(amount);
		}

		/// <summary>
		/// Performs the same rebuild as the callback registered in BuildAdvancedEditors.
		/// </summary>
		private void RebuildAdvancedControls()
		{
			Ui3.ActionDispatcher.RebuildLayout(advancedParamsPanel, () =>
			{
				PopulateAdvancedControls();
			});
		}

        #endregion
    }
}
