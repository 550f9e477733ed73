/*
 * Lets the user change an existing order's amount, time in force, bind-to link and price fields,
 * then sends the change as a ModifyRequestData. jbInit creates the extra controls,
 * AddStaticControls adds them and records each field shown as a key in controlsYLocation, and
 * UpdateControls places only the fields whose keys are present. Populate loads values from Order
 * into the controls, converting lots to units when the session is not by units. ModifyOrder reads
 * them back, converts units to lots again and sends the request. The constructor registers
 * OnOrderChanged with the trading manager, and Dispose removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AppSettings;
using Calendar;
using Localization;
using InstrumentLevels;
using Ui3;
using AppContext = AppContext2.AppContext;

namespace OrderEntry2
{
	public partial class ModifyOrderPanel : ModifyOrderForm
	{
		#region Constructors
		/// <summary>
		/// Registers OnOrderChanged as an order listener on the current user's trading manager.
		/// Dispose passes a matching handler to removeOrderListener.
		/// </summary>
		public ModifyOrderPanel(Order order, CacheFilter cancelRequestObject, bool isByGroup)
			: base(order, cancelRequestObject, isByGroup)
		{
			AppContext.CurrentUser().TradingCache.getTradingManager().addOrderListener(new OrderEventHandler(OnOrderChanged));
		}
		#endregion Constructors

		#region Public Methods
		/// <summary>
		/// Amounts in the controls are in units when the session is not by units, so they are
		/// divided back into lots here. For example, with lotSize 100, CurrentAmount 500, remaining
		/// qty 3 lots (300 units) and DisplayableAmount 300: diff is 200, displayAmount is min(200,
		/// 300) = 200, and the request gets amount 5 and displayable 2.
		/// </summary>
		public override void ModifyOrder(bool showConfirm = true)
		{
			if (CancelRequestObject != null && CancelRequestObject.IsCanceled())
			{
				// A cancelled request sends nothing; it only sets DoNot2FA on the cancel object
				// before returning.
				CancelRequestObject.DoNot2FA = true;
				return;
			}
			try
			{
				// The request starts from the order and _userLevel; the setters below overwrite
				// its fields with what the panel shows.
				ModifyRequestData orderModify = new ModifyRequestData(Order, _userLevel);
				// OrderTypeInfo.Tag holds the numeric order type stored by Populate, not the
				// displayed text.
				orderModify.setOrderType((int)OrderTypeInfo.Tag);
				orderModify.setProductId(productId);
				orderModify.setPriceType(Order.getPriceType());
				orderModify.setAdvancedParams(OrderType2.GetPropertyValue(advancedProperties, OrderTypeAdvancedParams));
				orderModify.setStopPrice(OrderType2.GetPropertyValue(prProperties, "StopPrice"));

				decimal amount = CurrentAmount;
				int lotSize = Order.DataCache.getLotSize(Order.InstrumentDescr?.InstrumentDescription);
				// The remaining quantity is scaled by lotSize so it is in the same units as
				// CurrentAmount before the two are subtracted.
				decimal remaining = (decimal)Order.getRemainingQty();
				if (!AppContext.CurrentUser().getSessionSettings().isByUnitsInstrument())
					remaining *= lotSize;
				decimal diff = (amount - remaining);
				// The displayable amount is capped at the increase over the remaining quantity, so
				// it can never exceed diff.
				decimal displayAmount = (diff < DisplayableAmount) ? (diff) : DisplayableAmount;

				if (!AppContext.CurrentUser().getSessionSettings().isByUnitsInstrument())
				{
					// Decimal division keeps fractional lots, so 150 units with lotSize 100
					// becomes 1.5.
					amount /= lotSize;
					displayAmount /= lotSize;
				}
				orderModify.setAmount((double)amount);
				orderModify.setDisplayableAmount((double)displayAmount);
				// The selected ComboItem's value is used as the time in force; with nothing
				// selected, the order's existing tif is kept.
				int tif = (durationPanel.SelectedItem != null)
					? (int)(durationPanel.SelectedItem as Utils.ComboItem).value
					: Order.getTif();
				orderModify.setTif(tif);

				// The "[none]" entry is matched case-insensitively against the localized word and
				// sent as "-1"; any other entry has '#' removed, so "#12" becomes "12".
				string oldCoId = (bindToNumeric.SelectedItem != null) ? bindToNumeric.SelectedItem.ToString() : Localizer.GetWord("screen.modifyOrder.[none]");
				if (oldCoId.ToUpper() == Localizer.GetWord("screen.modifyOrder.[none]").ToUpper()) oldCoId = "-1";
				else oldCoId = oldCoId.Replace("#", "");
				orderModify.setBindTo(oldCoId);


				// Exceptions thrown while building the request, or thrown synchronously by
				// SendModifyAsync, are shown in a message box instead of propagating.
				SendModifyAsync(orderModify, showConfirm);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message);
			}
		}

		/// <summary>
		/// Rebuilds every control's contents and limits from Order. Localize calls it, so edits the
		/// user has not sent are replaced by the order's values.
		/// </summary>
		public override void Populate()
		{
			base.Populate();
			OrderTypeInfo.Text = OrderFormatter.getOrderTypeName(Order.getOrderType(), null);
			OrderTypeInfo.Tag = Order.getOrderType();

			// Fills the duration choices for the order's type, instrument and account, with the
			// order's current tif as the preselected value.
			PopulateTifs(Order.getOrderType(), Order.getOrderInstrument(), Order.getAccount().ToString(),
				Order.getTif(), false);

			durationPanel.Enabled = durationPanelAllowed;
			SetMarketPriceButton.Enabled = marketPriceButtonAllowed;

			ResetPowerOfAttorneyCombo();

			ResetReceivedByCombo();

			// Bind-to is enabled only when FUNCTION_BINDEDORDERS is allowed for the account and
			// FUNCTION_DISABLE_BINDORDER_MODIFY is not. Without a connected user, the enabled
			// state is left unchanged.
			if (Order != null && Order.DataCache != null && Order.DataCache.getConnectedUser() != null)
			{
				bool flag = Order.DataCache.getConnectedUser().IsAllowed("FUNCTION_BINDEDORDERS",
					Order.getAccount() != null ? Order.getAccount() : null) && !Order.DataCache.getConnectedUser().IsAllowed("FUNCTION_DISABLE_BINDORDER_MODIFY", (Account)null);
				bindToLabel.Enabled = bindToNumeric.Enabled = flag;
			}

			// The list is cleared on each call, so index 0 is always the "[none]" entry that
			// ModifyOrder maps to "-1".
			bindToNumeric.Items.Clear();
			bindToNumeric.Items.Add(Localizer.GetWord("screen.modifyOrder.[none]"));

			// In advanced OCO mode, the choices are the distinct, non-empty OCO group names of
			// orders on the same account; the HashSet removes duplicates.
			if (AppContext.CurrentUser().TradingCache.DCache.getConnectedUser().isAllowedForMyUser("FUNCTION_ADVANCED_OCO_MODE"))
			{
				HashSet<string> groups = new HashSet<string>();
				foreach (var pair in Order.DataCache.getTradingManager().getOrdersCollection())
				{
					if (pair.getAccount() == Order.getAccount())
					{
						groups.Add(pair.getAdvancedOcoType());
					}
				}

				foreach (var item in groups)
				{
					if (!string.IsNullOrEmpty(item))
					{
						bindToNumeric.Items.Add(item);
					}
				}

				if (string.IsNullOrEmpty(Order.getAdvancedOcoType()))
				{
					bindToNumeric.SelectedIndex = 0;
				}
				else
				{
					bindToNumeric.SelectedItem = Order.getAdvancedOcoType();
				}
			}
			else
			{
				// Outside advanced OCO mode, the choices are the bind order ids returned for this
				// order.
				foreach (string pair in ((OrderCacheSource)Order.DataCache.getTradingManager()).GetBindeOrderIdList(Order, true))
				{
					bindToNumeric.Items.Add(pair);
				}

				// A BindTo of "-1" means the order is not bound, so the "[none]" entry is
				// selected.
				if (Order.BindTo == "-1")
				{
					bindToNumeric.SelectedIndex = 0;
				}
				else
				{
					bindToNumeric.SelectedItem = Order.BindTo.ToString();
				}
			}

			SessionSettings sessionSettings = AppContext.CurrentUser().getSessionSettings();
			InstrumentDescription description = Order.InstrumentDescr?.InstrumentDescription;

			int lotSize = Order.DataCache.getLotSize(description);
			decimal min = (decimal)Order.DataCache.getInstrumentMinimalQty(description, sessionSettings, ProductType.None);
			decimal minDisplayable = (decimal)Order.DataCache.getInstrumentMinimalQty(description, sessionSettings, ProductType.None);
			decimal minStop = (decimal)Order.DataCache.getInstrumentMinimalStopPrice(Order.InstrumentDescr, Order.getAccount(), Order.ProductType);
			decimal minStopLimit = (decimal)Order.DataCache.getInstrumentMinimalStopPrice(Order.InstrumentDescr, Order.getAccount(), Order.ProductType);
			decimal tickValue = (decimal)Order.DataCache.getInstrumentStepValue(description);
			int decimals = Order.DataCache.getQuantityDecimals(Order.InstrumentDescr, sessionSettings.isByUnitsInstrument(), Order.ProductType);
			decimal qtyStep = Order.DataCache.getInstrumentQtyStep(description);

			// The minimum amount is raised to at least the remaining quantity. Remaining 3 with an
			// instrument minimum of 1 gives 3, or 300 units at lotSize 100.
			min = Math.Max((decimal)Order.getRemainingQty(), min);

			// Only min, minStop, tickValue and qtyStep are scaled to units; minDisplayable and
			// minStopLimit stay unscaled for stopControl.
			if (!sessionSettings.isByUnitsInstrument())
			{
				min = min * lotSize;
				minStop = minStop * lotSize;
				tickValue = tickValue * lotSize;
				qtyStep = qtyStep * lotSize;
			}
			this.amountControl.QuantityDecimals = decimals;
			this.amountControl.Tickvalue = tickValue;
			this.amountControl.MinStopStepPrice = minStop;
			this.amountControl.MinimalTradeQty = min;
			this.amountControl.QtyStep = qtyStep;

			amountControl.AmountNumeric.TradingNumeric = true;
			// Builds the default quantity for the instrument. It starts from the type setting's
			// Qty (or 1) and is replaced by the smallest qty among limit levels. It is multiplied
			// by the lot when lots are not shown, rounded to tickValue, then raised to min. For
			// example, limit levels 5 and 2 give 2, which becomes 200 at lot 100, and 300 if min
			// is 300.
			if (this.Order != null && Order.getOrderInstrument() != null)
			{
				Instrument2 inst = Order.getOrderInstrument();
				LevelSource st = AppContext.CurrentUser().getSessionSettings().getInstrumentSettingsCache().getInstrumentSettings(inst);
				int lot = inst.LotSize;
				double qty = ((inst.getInstrumentTypeSettings() != null) ? (double)inst.getInstrumentTypeSettings().Qty : 1d);
				if (st != null)
				{
					double? max = null;
					for (int i = 0; i < st.getLevels().Count; i++)
					{
						Level q = st.getLevels()[i];
						if (q.isLimit() && (max == null || q.getQty() < max))
						{
							max = q.getQty();
						}
					}
					if (max != null)
					{
						qty = max.Value;
					}
				}
				if (!ShowLots)
				{
					qty = qty * lot;
				}
				qty = AdvancedNumeric.RoundTo(qty, (double)tickValue);
				if (qty < (double)min)
				{
					qty = (double)min;
				}
				amountControl.SetInstrument(Order.getOrderInstrument(), (decimal)qty, amountControl.Tickvalue);
			}

			stopControl.SetDecimals(decimals);
			stopControl.SetTickValue(tickValue);
			stopControl.SetMinimalStopPrice(minStopLimit);
			stopControl.SetMinimum(minDisplayable);
			stopControl.SetQtyStep(qtyStep);
			stopControl.SetTradingNumeric(true);

			// Original amounts are stored in lots, so they are shown multiplied by lotSize when
			// the session is not by units; ModifyOrder divides them back.
			if (!sessionSettings.isByUnitsInstrument())
			{
				AdvancedNumeric.SetNumericValue(amountControl.AmountNumeric, OriginalAmount * lotSize);
				AdvancedNumeric.SetNumericValue(stopControl.Numeric, OriginalDisplayableAmount * lotSize);
			}
			else
			{
				AdvancedNumeric.SetNumericValue(amountControl.AmountNumeric, OriginalAmount);
				AdvancedNumeric.SetNumericValue(stopControl.Numeric, OriginalDisplayableAmount);
			}
			// The cached values are re-read from the controls, so ModifyOrder sends what is
			// displayed even if the user never edits a field.
			CurrentAmount = amountControl.Amount;
			DisplayableAmount = stopControl.GetValue();
			amountControl.Enabled = amountControllersEnabled;
			// The displayable amount can only be edited when amount editing is allowed, the order
			// type is 10031 or 10030, Duration is 10011, and the instrument is not MTN, BOND or a
			// CFD. tiffButtonList_SelectedIndexChanged repeats this rule using the newly chosen
			// tif.
			stopControl.Enabled = amountControllersEnabled && Order != null && (Order.getOrderType() == 10031 || Order.getOrderType() == 10030) &&
			                      Duration == 10011 && Order.getOrderInstrument().InstrType != InstrumentTypeEnum.MTN &&
			                      Order.getOrderInstrument().InstrType != InstrumentTypeEnum.BOND && !Order.getOrderInstrument().IsCfd;
		}

		/// <summary>
		/// Creates the bind-to label and combo, the order-type label and the market-price panel,
		/// and hooks the amount and price events. AddStaticControls puts them on the form later.
		/// </summary>
		protected override void jbInit()
		{
			base.jbInit();
			this.paintBackground.Paint += new PaintEventHandler(MainPanelPaint);

			this.bindToLabel = new AdvancedLabel();
			this.bindToNumeric = new AdvancedComboBox();
			this.OrderTypeInfo = new AdvancedLabel();

			// 
			// bindToLabel
			// 
			this.bindToLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.bindToLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.bindToLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.bindToLabel.Location = new System.Drawing.Point(3, 198);
			this.bindToLabel.Name = "bindToLabel";
			this.bindToLabel.ShowToolTip = false;
			this.bindToLabel.Size = new System.Drawing.Size(100, 22);
			this.bindToLabel.TabIndex = 17;
			this.bindToLabel.Text = "NameBindTo";
			this.bindToLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bindToLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.bindToLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// bindToNumeric
			// 
			this.bindToNumeric.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.bindToNumeric.DroppedDown = false;
			this.bindToNumeric.Location = new System.Drawing.Point(119, 201);
			this.bindToNumeric.MaxDisplayedItems = 10;
			this.bindToNumeric.MaxDropDownWidth = 400;
			this.bindToNumeric.MinDropDownWidth = 20;
			this.bindToNumeric.Name = "bindToNumeric";
			this.bindToNumeric.SelectedIndex = -1;
			this.bindToNumeric.SelectedItem = null;
			this.bindToNumeric.Size = new System.Drawing.Size(200, 21);
			this.bindToNumeric.TabIndex = 0;
			// 
			// OrderTypeInfo
			// 
			this.OrderTypeInfo.CustomBackColor = System.Drawing.Color.Empty;
			this.OrderTypeInfo.CustomForeColor = System.Drawing.Color.Empty;
			this.OrderTypeInfo.CustomShadowColor = System.Drawing.Color.Empty;
			this.OrderTypeInfo.Location = new System.Drawing.Point(119, 44);
			this.OrderTypeInfo.Name = "OrderTypeInfo";
			this.OrderTypeInfo.ShowToolTip = false;
			this.OrderTypeInfo.Size = new System.Drawing.Size(200, 22);
			this.OrderTypeInfo.TabIndex = 30;
			this.OrderTypeInfo.Text = "OrderType";
			this.OrderTypeInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.OrderTypeInfo.TextAlignment = System.Drawing.StringAlignment.Near;
			this.OrderTypeInfo.TextLineAlignment = System.Drawing.StringAlignment.Center;

			panel1 = new System.Windows.Forms.Panel();
			this.panel1.Controls.Add(this.marketPriceValue);
			this.panel1.Controls.Add(this.SetMarketPriceButton);
			this.panel1.Location = new System.Drawing.Point(116, 112);
			this.panel1.Margin = new System.Windows.Forms.Padding(0, 2, 3, 2);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(200, 22);
			this.panel1.TabIndex = 35;
			
			this.marketPriceValue.Location = new System.Drawing.Point(25, 0);
			this.marketPriceValue.Name = "marketPriceValue";
			this.marketPriceValue.ShowToolTip = false;
			this.marketPriceValue.Size = new System.Drawing.Size(177, 22);
			this.marketPriceValue.Text = "";
			this.marketPriceValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.marketPriceValue.TextAlignment = System.Drawing.StringAlignment.Near;
			this.marketPriceValue.TextLineAlignment = System.Drawing.StringAlignment.Center;
           
			//
			// MarketPriceBtn
			// 
			this.SetMarketPriceButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.SetMarketPriceButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.SetMarketPriceButton.Checked = false;
			this.SetMarketPriceButton.Cursor = System.Windows.Forms.Cursors.Default;
			this.SetMarketPriceButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.SetMarketPriceButton.Group = null;
			this.SetMarketPriceButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.SetMarketPriceButton.ImageCheked = null;
			this.SetMarketPriceButton.Location = new System.Drawing.Point(0, 0);
			this.SetMarketPriceButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
			this.SetMarketPriceButton.Name = "SetMarketPriceButton";
			this.SetMarketPriceButton.Size = new System.Drawing.Size(22, 21);
			this.SetMarketPriceButton.TabIndex = 11;
			this.SetMarketPriceButton.Tooltip = null;
			this.SetMarketPriceButton.TooltipSubButton = null;
			this.SetMarketPriceButton.AdvancedButtonStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.OnlyImage;
			this.SetMarketPriceButton.Click += new System.EventHandler(this.MarketPrice_Click);

			// Amount edits update CurrentAmount and the displayable amount, and displayable edits
			// update DisplayableAmount, so ModifyOrder reads the cached values rather than the
			// controls.
			amountControl.AmountChanged += new System.EventHandler(this.AmountNumeric_ValueChanged);
			stopControl.ValueChanged += new System.EventHandler(this.DisplayableAmountNumeric_ValueChanged);
		}
		/// <summary>
		/// Each key added to controlsYLocation with 0 marks a field as present so UpdateControls
		/// will place it. Dictionary.Add throws on a duplicate key, so this must run only once per
		/// dictionary.
		/// </summary>
		protected override void AddStaticControls()
		{
			base.AddStaticControls();

			this.paintBackground.Controls.Add(this.marketPrice);
			this.paintBackground.Controls.Add(this.panel1);
			// Adding these to panel1 here places the button instance created in jbInit on the
			// panel.
			this.panel1.Controls.Add(this.marketPriceValue);
			this.panel1.Controls.Add(this.SetMarketPriceButton);
			controlsYLocation.Add(FieldId.MarketPrice, 0);
			this.paintBackground.Controls.Add(this.durationPanelInfo);
			this.paintBackground.Controls.Add(this.durationPanel);
			controlsYLocation.Add(FieldId.Duration, 0);
			// Bind-to is shown only when FUNCTION_BINDEDORDERS is allowed, the order is in neither
			// switch nor bulk mode, and the bind_to label text is not empty.
			if (Order.DataCache.getConnectedUser().IsAllowed("FUNCTION_BINDEDORDERS", Order.getAccount()) && !Order.isInSwitchMode() && !Order.isInBulkOrder() && !Localizer.IsWordEmpty("screen.modifyOrder.bind_to"))
			{
				this.paintBackground.Controls.Add(bindToLabel);
				this.paintBackground.Controls.Add(bindToNumeric);
				controlsYLocation.Add(FieldId.BindTo, 0);
			}

			this.paintBackground.Controls.Add(this.OrderTypeInfoLabel);
			this.paintBackground.Controls.Add(this.OrderTypeInfo);
			controlsYLocation.Add(FieldId.OrderType, 0);

			// Bulk orders, or orders whose amount cannot be edited, get a read-only label instead
			// of the amount editor. The displayable-amount control is added only when its
			// localized label text exists.
			if (Order.isInBulkOrder() || !amountControllersEnabled)
				this.paintBackground.Controls.Add(this.lbl_amount);
			else
			{
				this.paintBackground.Controls.Add(this.amountControl);
				if (!Localizer.IsWordEmpty("screen.modifyOrder.disclosedQty"))
				{
					this.paintBackground.Controls.Add(this.stopControl);
				}
			}
			// The channel and received-by rows appear only when their feature switches are on, and
			// each registers its own position key.
			if (ChannelFeatures.IsEnabled())
			{
				this.paintBackground.Controls.Add(this.lbl_channel);
				this.paintBackground.Controls.Add(this.channelCombo);
				controlsYLocation.Add(FieldId.Channel, 0);
			}
			if (ReceivedByFeatures.IsEnabled())
			{
				this.paintBackground.Controls.Add(this.lbl_receivedBy);
				this.paintBackground.Controls.Add(this.receivedByCombo);
				controlsYLocation.Add(FieldId.ReceivedBy, 0);
			}
			this.paintBackground.Controls.Add(this.wmOrderOptionWrapper);
		}

		/// <summary>
		/// Sets the labels, then the tooltips, then repopulates, so the controls show the order's
		/// values again after each localization.
		/// </summary>
		public override void Localize()
		{
			base.Localize();
			orderNoInfo.Text = Localizer.GetWord("screen.modifyOrder.orderNumber");
			durationPanelInfo.Text = Localizer.GetWord("screen.modifyOrder.duration");
			bindToLabel.Text = Localizer.GetWord("screen.modifyOrder.bind_to");
			OrderTypeInfoLabel.Text = Localizer.GetWord("screen.modifyOrder.ordertype");
			SetToolTips();
			Populate();
		}

		/// <summary>
		/// Attaches localized tooltips to the amount, duration, bind-to, market-price,
		/// displayable-amount and instrument controls; durationPanel receives two tooltip calls.
		/// </summary>
		protected override void SetToolTips()
		{
			base.SetToolTips();
			ToolTipHelper.ToolTipService().addTooltipToControl(this.amountControl.getQuantityNumeric(), Localizer.GetWord("screen.modifyOrder.AmountNumeric.ToolTip"), false, false);
			ToolTipHelper.ToolTipService().addTooltipToControl(this.durationPanel, Localizer.GetWord("screen.modifyOrder.durationNumeric.ToolTip"), false, false);
			ToolTipHelper.ToolTipService().addTooltipToControl(this.bindToNumeric, Localizer.GetWord("screen.modifyOrder.bindToNumeric.ToolTip"), false, false);
			ToolTipHelper.ToolTipService().addTooltipToControl(this.SetMarketPriceButton, Localizer.GetWord("screen.modifyOrder.setMarketPriceTooltip"), false, false);
			ToolTipHelper.ToolTipService().addTooltipToControl(this.stopControl, Localizer.GetWord("screen.modifyOrder.DisclosedQtyNumeric.ToolTip"), false, false);
			ToolTipHelper.ToolTipService().addTooltipToControl(this.SelectedInstrumentPanel, Localizer.GetWord("panel.newOrderEntry.typePanel.descr"), false, false);
			ToolTipHelper.ToolTipService().addTooltipToControl(this.durationPanel, Localizer.GetWord("panel.newOrderEntry.tifPanel.descr"), false, false);
		}
		#endregion Public Methods

		#region Theme
		/// <summary>
		/// Reapplies palette colours and the market-price button image. Only OrderRow entries in
		/// wmOrderOptionWrapper are asked to re-theme; null and other objects are skipped.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			this.paintBackground.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			amountControl.ThemeChanged();
			stopControl.ThemeChanged();

			OrderTypeInfo.CustomForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
			OrderTypeInfo.CustomShadowColor = ThemeManager.Current2().ThemePalette.ContentShadowColor;

			OrderTypeInfoLabel.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
			OrderTypeInfo.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
			SetMarketPriceButton.Image = ThemeManager.Current2().ThemePalette.GetBitmap("components.sl_tp.12x12_breakeven_arrow.png", false);

			if (wmOrderOptionWrapper != null)
			{
				for (int tmp = 0; tmp < wmOrderOptionWrapper.getObjectsInOrder().Count; tmp++)
				{
					if (wmOrderOptionWrapper.getObjectsInOrder()[tmp] != null && wmOrderOptionWrapper.getObjectsInOrder()[tmp] is OrderRow)
					{
						((OrderRow)wmOrderOptionWrapper.getObjectsInOrder()[tmp]).ThemeChanged();
					}
				}
			}
		}
		#endregion Theme

		/// <summary>
		/// Labels go at x 20 and inputs at x 120, usually 200 wide, each at the Y stored under its
		/// FieldId. Fields without a key are not moved.
		/// </summary>
		public override void UpdateControls()
		{
			base.UpdateControls();
			int controlsX = 120;

			if (controlsYLocation.ContainsKey(FieldId.Channel))
			{
				channelCombo.Width = 200;
				channelCombo.Location = new Point(controlsX, controlsYLocation[FieldId.Channel]);
				lbl_channel.Location = new Point(20, controlsYLocation[FieldId.Channel]);
				lbl_channel.Height = 22;
				lbl_channel.Visible = channelCombo.Visible = true;
			}
			if (controlsYLocation.ContainsKey(FieldId.ReceivedBy))
			{
				receivedByCombo.Width = 200;
				receivedByCombo.Location = new Point(controlsX, controlsYLocation[FieldId.ReceivedBy]);
				lbl_receivedBy.Location = new Point(20, controlsYLocation[FieldId.ReceivedBy]);
				lbl_receivedBy.Height = 22;
				lbl_receivedBy.Visible = receivedByCombo.Visible = true;
			}
			if (controlsYLocation.ContainsKey(FieldId.Amount))
			{
				amountControl.Location = new Point(controlsX, controlsYLocation[FieldId.Amount]);
				amountControl.Width = 200;
			}
			// The displayable amount and its label are shown only if the field has a position and
			// stopControl is enabled; otherwise both are hidden.
			if (controlsYLocation.ContainsKey(FieldId.DisAmount) && stopControl.Enabled)
			{
				lbl_disAmount.Visible = stopControl.Visible = true;
				stopControl.Location = new Point(controlsX, controlsYLocation[FieldId.DisAmount]);
				stopControl.Width = 200;
			}
			else
			{
				lbl_disAmount.Visible = stopControl.Visible = false;
			}
			if (controlsYLocation.ContainsKey(FieldId.OrderType))
			{
				OrderTypeInfo.Location = new Point(controlsX, controlsYLocation[FieldId.OrderType]);
				OrderTypeInfoLabel.Location = new Point(20, controlsYLocation[FieldId.OrderType]);
				OrderTypeInfoLabel.Height = 22;
			}
			if (controlsYLocation.ContainsKey(FieldId.MarketPrice))
			{
				marketPrice.Location = new Point(20, controlsYLocation[FieldId.MarketPrice]);
				panel1.Location = new Point(controlsX, controlsYLocation[FieldId.MarketPrice]);
				marketPrice.Height = 22;
			}
			if (controlsYLocation.ContainsKey(FieldId.Duration))
			{
				durationPanel.Width = 200;
				durationPanel.Location =
					new Point(controlsX, controlsYLocation[FieldId.Duration]);
				durationPanelInfo.Location = new Point(20, controlsYLocation[FieldId.Duration]);
				durationPanelInfo.Height = 22;
			}
			if (controlsYLocation.ContainsKey(FieldId.BindTo))
			{
				bindToNumeric.Location =
					new Point(controlsX, controlsYLocation[FieldId.BindTo]);
				bindToLabel.Location = new Point(20, controlsYLocation[FieldId.BindTo]);
				bindToLabel.Height = 22;
			}
		}

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			AppContext.CurrentUser().TradingCache.getTradingManager().removeOrderListener(new OrderEventHandler(OnOrderChanged));
		}
		#endregion Dispose

		/// <summary>
		/// Applies the base selection handling, recomputes whether the displayable amount is
		/// editable for the newly selected tif, and lays the panel out again so the field appears
		/// or disappears.
		/// </summary>
		protected override void tiffButtonList_SelectedIndexChanged(object sender, EventArgs e)
		{
			base.tiffButtonList_SelectedIndexChanged(sender, e);

			int tif = (durationPanel.SelectedItem != null)
					? (int)(durationPanel.SelectedItem as Utils.ComboItem).value
					: Order.getTif();
			stopControl.Enabled = amountControllersEnabled && Order != null && (Order.getOrderType() == 10031 || Order.getOrderType() == 10030) &&
				 tif == 10011 && Order.getOrderInstrument().InstrType != InstrumentTypeEnum.MTN &&
				Order.getOrderInstrument().InstrType != InstrumentTypeEnum.BOND && !Order.getOrderInstrument().IsCfd;
			UpdateControls();
		}

		#region Event Handlers
		/// <summary>
		/// Paint the panels background.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainPanelPaint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			int bottom = titlePanel.Bottom + 7;
			int width = this.Width;
			g.FillRectangle(ThemeManager.Current2().ThemePalette.Window_InfoAreaColorBrush, 0, 0, width, bottom);
			g.DrawLine(ThemeManager.Current2().ThemePalette.Window_SeparatorTopColorPen, 0, bottom - 2, width, bottom - 2);
			g.DrawLine(ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColorPen, 0, bottom - 1, width, bottom - 1);
		}

		/// <summary>
		/// Sets the displayable amount to the new amount minus the order's remaining quantity. It
		/// then passes the new amount and the instrument's last quote to the market-price provider
		/// when one exists.
		/// </summary>
		private void AmountNumeric_ValueChanged(object sender, System.EventArgs e)
		{
			CurrentAmount = amountControl.Amount;
			AdvancedNumeric.SetNumericValue(stopControl.Numeric, CurrentAmount - (decimal)Order.getRemainingQty());
			if (marketPriceProvider != null)
			{
				marketPriceProvider.Amount = CurrentAmount;
				marketPriceProvider.UpdateMarketPriceExternal(Order.getOrderInstrument().LastQuote);
			}
		}

		private void DisplayableAmountNumeric_ValueChanged(object sender, System.EventArgs e)
		{
			DisplayableAmount = stopControl.GetValue();
		}

		/// <summary>
		/// Copies a price into the order's price properties, chosen by order type, and then
		/// refreshes the matching row control.
		/// </summary>
		private void MarketPrice_Click(object sender, System.EventArgs e)
		{
			DynProperty property;
			// For type 10034, the price comes from getTrailVarPlusOffset and its offset output is
			// written to "Tr. Stop Price", not the label text.
			if (Order.getOrderType() == 10034) // Trailing stop
			{
				int productTifType;
				decimal productPriceOffsetValue;
				Utils.getTrailVarPlusOffset(Order.InstrumentDescr, out productTifType, out productPriceOffsetValue, Order.getOrderType() == 10034, Order.LastQuotePrice, Order.getOrderSide(), Order.getOriginalPivot(),
					Order.getTrail(), Order.getHighValue(), Order.ActivationPrice, null);
				property = DynProperty.FindProperty(prProperties, "Tr. Stop Price");
				if (property != null) property.Value = (double)productPriceOffsetValue;
			}
			else if (Order.getOrderType() == 10033) // activated stop or stop-loss fixed
			{
				// For type 10033, "Price" is written when the order is an activated limit,
				// otherwise "StopPrice".
				property = DynProperty.FindProperty(prProperties, Order.IsActivatedLimit ? "Price" : "StopPrice");
				double parsed;
				// Empty or unparsable label text leaves the property unchanged.
				if (property != null && !String.IsNullOrEmpty(marketPriceValue.Text) && double.TryParse(marketPriceValue.Text, out parsed))
					property.Value = parsed;
			}
			else // market price for "price" property
			{
				// For other types, "Price" is tried first; "StopPrice" is used only when no
				// "Price" property exists.
				property = DynProperty.FindProperty(prProperties, "Price");
				double val;
				if (property != null && !String.IsNullOrEmpty(marketPriceValue.Text) && double.TryParse(marketPriceValue.Text, out val))
					property.Value = val;
				if (property == null)
				{
					property = DynProperty.FindProperty(prProperties, "StopPrice");
					if (property != null && !String.IsNullOrEmpty(marketPriceValue.Text) && double.TryParse(marketPriceValue.Text, out val))
						property.Value = val;
				}
			}
			// The property passed here is whichever one was looked up last, and it may be null
			// when none was found.
			ActionDispatcher.refreshPropertyByRowValue(property, FindControlForProperty(property));
		}

		#endregion Event Handlers

		#region Test Methods
		public override void ModifyOrderAutotest(Hashtable hash)
		{
		}
		#endregion Test Methods
	}
}
