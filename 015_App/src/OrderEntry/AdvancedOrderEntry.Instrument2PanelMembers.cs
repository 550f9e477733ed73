/*
 * Implements the theming, localization, settings persistence and external parameter entry of the
 * advanced order entry panel. ThemeChanged and Localize apply style colours, fonts and localized
 * text to the panel's own controls, then pass the same call on to child panels. Properties and
 * callBack form a round trip of OrderParam lists holding the symbol, account, VWAP visibility and
 * amount settings. XmlSettingsTemplate writes part of that list to XML and sends XML it reads back
 * through callBack. ApplyParams and the smaller setters fill the form from ScalperPanelData or
 * from single values: prices go into the advanced parameter list and the bound control is then
 * refreshed, and ApplyParams can end by running the place order click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using AccountDetails;
using CommonControls;
using Globals;
using Orders2;
using App.Shared;

namespace OrderEntry
{
    [PanelName("AdvancedOE")]
    public partial class AdvancedOrderEntry : UserControl, IQuoteListener, IPanel, IThemeLocalizable, ILocalizableScreen, ICommandHandler<AdvancedComboBoxCommand>, IInputFieldHost, IParamsReceiver, IMultiSelector, IOrderEntryPanel
    {
        #region Public Functions

        /// <summary>
        /// Reapplies the current AppStyle theme in three stages: fonts and colours set directly on
        /// this panel's controls, then a restyle call to each child that supports theming, then a
        /// recomputation of the price label colours and a repaint. The optional children (the
        /// cancel and place buttons, the advanced params, quote info and VWAP panels) are
        /// null-checked. The lookups, numerics, summary panel and risk panel are used without a
        /// null check.
        /// </summary>
        public virtual void ThemeChanged()
        {
            if (cancelButton != null)
            {
                cancelButton.Font = Session.AppStyle.GetInstance().GetFonts().GetMediumFont();
            }
            if (placeOrderButton != null)
            {
                placeOrderButton.Font = Session.AppStyle.GetInstance().GetFonts().GetMediumFont();
            }
            var colors = Session.AppStyle.GetInstance().ThemeSettings.Colors;
            // The chained assignment gives both numerics the same window background colour.
            amountNumeric.BackColor = disclosedNumeric.BackColor = colors.Window_BackgroundColor;
            headerPanel.BackColor = colors.Window_BackgroundColor;
            headerPanel.Separator.SetTopColor(colors.Window_SeparatorTopColor);
            headerPanel.Separator.BottomColor = colors.Window_SeparatorBottomColor;
            // Setting BackColor to Color.Empty makes the radio buttons take the parent's
            // background, so buy and sell are told apart only by their fore colours.
            buyRadioButton.BackColor = Color.Empty;
            sellRadioButton.BackColor = Color.Empty;
            buyRadioButton.CustomForeColor = colors.BuyColor;
            sellRadioButton.CustomForeColor = colors.SellColor;
            // Only the Transparent theme gives the sell button explicit border and background
            // colours; this method never calls SetCustomColors on the buy button.
            if (Session.AppStyle.GetInstance().GetTheme() == ThemeCode.Transparent)
            {
                sellRadioButton.SetCustomColors(colors.RadioButton_DefaultBorderColor, colors.SellColor,
                    colors.RadioButton_DisabledBorderColor, colors.SellColor, colors.RadioButton_CheckedDisabledBackgroundColor);
            }
            instrumentLookup.UpdateTheme();
            accountLookup.ThemeChanged();
            amountNumeric.ThemeChanged();
            disclosedNumeric.ThemeChanged();
            if (advancedParamsPanel != null)
            {
                advancedParamsPanel.ThemeChanged();
            }
            BackColor = Session.AppStyle.GetInstance().ThemeSettings.Colors.Window_BackgroundColor;
            if (quoteInfoPanel != null)
            {
                quoteInfoPanel.ThemeChanged();
            }
            if (vwapPanel != null)
            {
                vwapPanel.ThemeChanged();
            }
            orderSummaryPanel.ThemeChanged();
            // Controls in the extra controls panel are restyled only if they implement
            // IThemeLocalizable; the others keep their current look.
            foreach (var ct in extraControlsPanel.GetControls().OfType<IThemeLocalizable>())
            {
                ct.ThemeChanged();
            }
            riskDetailsPanel.ThemeChanged();
            // Runs after every theme colour has been applied and before the two refreshes repaint
            // the extra controls panel and the whole panel.
            UpdatePriceLabelColors();
            extraControlsPanel.Refresh();
            Refresh();
        }
        /// <summary>
        /// Reloads every caption and tooltip from UserMessages and passes the call on to children
        /// that support localization. It also reruns the population of the order type, power of
        /// attorney and calculation type combos, since their item text comes from resources.
        /// </summary>
        public virtual void Localize()
        {
            amountNumeric.GetNumeric().SetCustomErrorHeader(UserMessages.Format("advancedNumeric.ErrorHeaderText"));
            disclosedNumeric.NumericBox.SetCustomErrorHeader(UserMessages.Format("advancedNumeric.ErrorHeaderText"));
            typeLabel.Text = UserMessages.Format("panel.newOrderEntry.typePanel");
            powerOfAttorneyLabel.Text = UserMessages.Format("panel.newOrderEntry.PowerOfAttorney");
            tifLabel.Text = UserMessages.Format("panel.newOrderEntry.tifPanel");
            productTypeLabel.Text = UserMessages.Format("panel.newOrderEntry.ProductType");
            sellRadioButton.Text = UserMessages.Format("panel.newOrderEntry.sellSideCheckBox");
            buyRadioButton.Text = UserMessages.Format("panel.newOrderEntry.buySideCheckBox");
            sideLabel.Text = UserMessages.Format("panel.newOrderEntry.Side");
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(riskDetailsPanel, UserMessages.Format("panel.newOrderEntry.riskDetailsPanel"), false, false);
            placeOrderButton.Text = UserMessages.Format("panel.newOrderEntry.placeOrderButton");
            instrumentLabel.Text = UserMessages.Format("panel.newOrderEntry.instrumentLabel");
            accountLabel.Text = UserMessages.Format("panel.newOrderEntry.accountLabel");
            cancelButton.Text = UserMessages.Format("panel.newOrderEntry.cancelButton");
            // The cancel button is hidden when its localized caption is blank, so a language
            // resource can remove the button.
            cancelButton.Visible = !UserMessages.IsBlank("panel.newOrderEntry.cancelButton");
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(accountLookup, UserMessages.Format("panel.newOrderEntry.usersLookup.ToolTip"), false, false);
            instrumentLookup.Localize();

            amountLabel.Text = UserMessages.Format("panel.newOrderEntry.amountLabel");
            disclosedLabel.Text = UserMessages.Format("panel.newOrderEntry.disclosedLabel");
            if (quoteInfoPanel != null)
            {
                quoteInfoPanel.Localize();
            }

            if (advancedParamsPanel != null)
            {
                advancedParamsPanel.Localize();
            }

            leverageControl?.Localize();
            PopulateOrderTypes();
            // Power of attorney choices are rebuilt for whichever account is selected at the time
            // of the call.
            PopulatePowerOfAttorneyCombo(powerOfAttorneyCombo, SelectedAccount);
            if (vwapPanel != null)
            {
                vwapPanel.Localize();
            }
            orderSummaryPanel.Localize();
            InitializeCalculationTypes();
            accountRiskLabel.Text = UserMessages.Format("panel.OrderEntry.PositionSizeCalculator.AccountRisk");
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(positionSizeCalculator.GetAccountRiskControl(), UserMessages.Format("panel.OrderEntry.PositionSizeCalculator.AccountRisk.Tooltip"), false, false);

            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(orderTypeCombo, UserMessages.Format("panel.newOrderEntry.typePanel.descr"), false, false);
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(powerOfAttorneyCombo, UserMessages.Format("panel.newOrderEntry.PowerOfAttorney.descr"), false, false);
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(powerOfAttorneyLabel, UserMessages.Format("panel.newOrderEntry.PowerOfAttorney.Tooltip"), PanelNameAttribute.ToolTipAlignment.Bottom, Rectangle.Empty, false, false);
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(tifCombo, UserMessages.Format("panel.newOrderEntry.tifPanel.descr"), false, false);
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(productTypeCombo, UserMessages.Format("panel.newOrderEntry.ProductType.descr"), false, false);
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(amountNumeric.GetNumeric(), UserMessages.Format("panel.newOrderEntry.amountPanel.descr"), false, false);
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(disclosedNumeric, UserMessages.Format("panel.newOrderEntry.disclosedPanel.descr"), false, false);
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(placeOrderButton, UserMessages.Format("panel.newOrderEntry.placeOrderButton.descr"), false, false);
            PanelNameAttribute.ToolTipManager.GetInstance().SetToolTip(cancelButton, UserMessages.Format("panel.newOrderEntry.cancelButton.descr"), false, false);
        }
        #endregion

        #region IPanel Implementation

        /// <summary>
        /// Builds a new settings list on each read. It holds the symbol key (empty when no
        /// instrument is set), the account names, the VWAP visibility when that panel exists, and
        /// whatever properties the amount control adds. If an exception occurs, it is logged and
        /// the entries built so far are returned.
        /// </summary>
        public virtual ArrayList Properties
        {
            get
            {
                ArrayList properties = new ArrayList();
                try
                {
                    // Symbol and Account are tagged property.hidden, but the XML template getter
                    // skips these names explicitly, so they are not written there.
                    properties.Add(new OrderParam("Symbol", (instrumentLookup != null && instrumentLookup.Instrument != null) ? NumberFormatter.ToSymbolKey(instrumentLookup.Instrument) : "", 3, "property.hidden"));
                    properties.Add(new OrderParam("Account", Account.GetAccountsNames(accountLookup.SelectedItems), 3, "property.hidden"));
                    if (vwapPanel != null)
                    {
                        properties.Add(new OrderParam("vwapPanelVisible", vwapPanel.PanelVisible, 4, "property.hidden"));
                    }
                    if (amountNumeric.Properties != null)
                    {
                        properties.AddRange(amountNumeric.Properties);
                    }
                    return properties;
                }
                catch (Exception x)
                {
                    Utils.LogException(x, "NewStyleOrderEntryPanel::Properties");
                    return properties;
                }
            }
        }

        /// <summary>
        /// Restores settings of the kind produced by Properties. The account is looked up by alias
        /// in the accounts cache and is selected only if found. VWAP visibility is applied only
        /// when the stored value is a bool. The first exception stops the remaining steps and is
        /// logged rather than thrown.
        /// </summary>
        public virtual void callBack(ArrayList properties)
        {
            try
            {
                OrderParam property = OrderParam.Find(properties, "Account");
                if (property != null && property.GetValue() is string && accountLookup != null)
                {
                    string accountAlias = (string)property.GetValue();
                    Account account = accountsCache.GetAccounts().FindByAlias(accountAlias);
                    if (account != null)
                    {
                        accountLookup.SelectedItems = account.ToList();
                    }
                }
                if (vwapPanel != null)
                {
                    property = OrderParam.Find(properties, "vwapPanelVisible");
                    if (property != null && property.GetValue() is bool)
                    {
                        vwapPanel.PanelVisible = (bool)property.GetValue();
                    }
                }
                property = OrderParam.Find(properties, "Symbol");
                if (property != null && property.GetValue() != null && instrumentLookup != null)
                {
                    // The parsed symbol is only stored in requestedSymbol; this method does not
                    // change the lookup's instrument.
                    requestedSymbol = NumberFormatter.ParseSymbolKey(property.GetValue().ToString());
                }
                if (properties != null)
                {
                    amountNumeric.ApplyProperties(properties);
                }
            }
            catch (Exception x)
            {
                Utils.LogException(x, "NewStyleOrderEntryPanel::callBack");
            }
        }

        /// <summary>
        /// Writes only hidden-category properties whose names are not Account, ToAccount or Symbol.
        /// For example, vwapPanelVisible is written when the VWAP panel exists, while the symbol
        /// and account are left out.
        /// </summary>
        public virtual XmlElement XmlSettingsTemplate
        {
            get
            {
                XmlElement xmlElement = SettingsStore.Document.CreateElement("NewStyleOrderEntryPanel");
                try
                {
                    // Properties builds a new list on every read; the loop reads it once for the
                    // count and again for each item.
                    for (int i = 0; i < Properties.Count; i++)
                    {
                        OrderParam property = (OrderParam)Properties[i];
                        if (property.GetCategory() == "property.hidden" && property.GetName() != "Account" && property.GetName() != "ToAccount" && property.GetName() != "Symbol")
                        {
                            // A node can be appended only to an element of its own document, so
                            // each property's XML is deep-imported into SettingsStore.Document
                            // first.
                            xmlElement.AppendChild(SettingsStore.Document.ImportNode(property.GetXml(), deep: true));
                        }
                    }
                    return xmlElement;
                }
                catch (Exception x)
                {
                    Utils.LogException(x, "NewStyleOrderEntryPanel::XmlSettingsTemplate(get)");
                    return xmlElement;
                }
            }
            // Rebuilds OrderParams only from direct child elements named property, ignoring text,
            // comments and other elements, and passes them to callBack. A null value throws inside
            // the try and is logged.
            set
            {
                try
                {
                    ArrayList arrayList = new ArrayList();
                    for (int i = 0; i < value.ChildNodes.Count; i++)
                    {
                        if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "property")
                        {
                            arrayList.Add(new OrderParam(value.ChildNodes[i]));
                        }
                    }
                    callBack(arrayList);
                }
                catch (Exception x)
                {
                    Utils.LogException(x, "NewStyleOrderEntryPanel::XmlSettingsTemplate(set)");
                }
            }
        }
        #endregion

        /// <summary>
        /// Fills the form from a ScalperPanelData, applying each part only when it is present:
        /// account, instrument, side, order type, prices, TIF and expiry, product type, quantities,
        /// advanced settings, options, brackets and leverage. The order type is selected before any
        /// price is written, because SetPrice picks its parameter key from the model's order type.
        /// An exception is logged, and the steps after it are not applied.
        /// </summary>
        public void ApplyParams(ScalperPanelData param)
        {
            try
            {
                if (param == null)
                {
                    return;
                }
                if (param.GetAccount() != null)
                {
                    accountLookup.SelectedItems = param.GetAccount().ToList();
                }

                if (param.GetInstrumentDescription() != null)
                {
                    // The instrument is resolved by its description through the instrument
                    // repository cache.
                    instrumentLookup.SetInstrument(((InstrumentRepository)Session.AppContext.Current().Caches.GetInstruments()).GetByDescription(param.GetInstrumentDescription()), setAmountToPreviousValue: false);
                }

                // num becomes the reference price passed to SetBrackets near the end of the
                // method; it is chosen below according to the order type.
                decimal num = default(decimal);
                if (param.GetOperation().HasValue)
                {
                    int operation = param.GetOperation().Value;
                    // Operation 10000 checks the buy radio button; any other value checks sell.
                    // Operation is then set to the requested value.
                    if (operation == 10000)
                    {
                        buyRadioButton.Checked = true;
                    }
                    else
                    {
                        sellRadioButton.Checked = true;
                    }

                    Operation = operation;
                }

                // Failures while selecting the order type are swallowed by this inner try, so
                // prices, TIF and quantities are still applied.
                try
                {
                    if (param.GetOrderType().HasValue)
                    {
                        int orderTypeId = param.GetOrderType().Value;
                        string typeName = OrderTypeFormatter.GetName(orderTypeId, null);
                        IInstrumentRule orderType = null;
                        // Looks up the cache first by the formatted type name. If that name is
                        // missing, it scans by id instead, where the last match wins because the
                        // loop does not stop. If neither lookup finds a rule, null is passed to
                        // SelectValue.
                        if (!Session.AppContext.Current().Caches.OrderTypes.GetAll().TryGetValue(typeName, out orderType))
                        {
                            foreach (KeyValuePair<string, IInstrumentRule> item in Session.AppContext.Current().Caches.OrderTypes.GetAll())
                            {
                                if (item.Value.GetId() == orderTypeId)
                                {
                                    orderType = item.Value;
                                }
                            }
                        }

                        av.ControlUtils.SelectValue(orderTypeCombo, orderType);
                    }

                    // The model's order type is copied from selectedOrderType; the reference price
                    // choice below reads it back through orderModel.GetOrderType.
                    if (selectedOrderType != null)
                    {
                        orderModel.SetOrderType(selectedOrderType.GetId());
                    }
                }
                catch
                {
                }

                double num2 = 0.0;
                if (param.GetStopPrice().HasValue)
                {
                    // A NaN stop price is ignored. Equals is used because NaN == NaN is false,
                    // while double.Equals treats NaN as equal to NaN.
                    if (!param.GetStopPrice().Value.Equals(double.NaN))
                    {
                        num2 = param.GetStopPrice().Value;
                        // Prices go into the parameter list of the supplied advanced settings when
                        // there is one, otherwise into the panel's own advancedParams.
                        SetStopPrice((decimal) num2, param.GetAdvancedSettings()?.Params ?? advancedParams);
                    }
                }

                double num3 = 0.0;
                if (param.GetPrice().HasValue)
                {
                    num3 = param.GetPrice().Value;
                    SetPrice((decimal) num3, param.GetAdvancedSettings()?.Params ?? advancedParams);
                }

                // Chooses the reference price for the brackets. Type 10031 uses the market price
                // for the instrument, side and account, or 0 when none is returned. Type 10073
                // uses the stop price, and any other type uses the limit price. For example, a
                // price of 101.5 on another type gives 101.5, and with no price supplied it gives
                // 0.
                if (orderModel.GetOrderType() == 10031)
                {
                    num = (decimal) Utils.ValueOrDefault(OrderProcessor.GetMarketPrice(orderModel.GetInstrument(), Operation, SelectedAccount, QuoteValid.Valid), 0.0);
                }
                else if (orderModel.GetOrderType() == 10073)
                {
                    num = (decimal) num2;
                }
                else
                {
                    num = (decimal) num3;
                }

                if (param.GetTif().HasValue)
                {
                    int tif = param.GetTif().Value;
                    // updatingTif is true only while this method changes the combo selection and
                    // is reset right after.
                    updatingTif = true;
                    av.ControlUtils.SelectValue(tifCombo, tif);
                    updatingTif = false;
                    // The expire time is applied only with TIF 11003 or 11005; for any other TIF a
                    // supplied expire time is ignored. The combo text is then updated and
                    // repainted to show it.
                    if (param.GetExpireTime().HasValue && (tif == 11003 || tif == 11005))
                    {
                        ExpireTime = param.GetExpireTime().Value;
                        UpdateTifExpiryText(ExpireTime, tifCombo);
                        tifCombo.Refresh();
                    }
                }

                if (param.GetProductType().HasValue)
                {
                    av.ControlUtils.SelectValue(productTypeCombo, param.GetProductType().Value);
                }

                if (param.GetQuantity().HasValue)
                {
                    // Quantities in param are taken as lots. When the panel counts units instead,
                    // they are multiplied by the lot size: 2 lots with a lot size of 100 become
                    // 200.
                    decimal num4 = (decimal)param.GetQuantity().Value;
                    if (!amountInLots)
                    {
                        num4 *= (decimal)SelectedSymbol.LotSize;
                    }

                    amountNumeric.Value = num4;
                }

                if (param.GetDisclosedQuantity().HasValue)
                {
                    decimal num5 = (decimal)param.GetDisclosedQuantity().Value;
                    if (!amountInLots)
                    {
                        num5 *= (decimal)SelectedSymbol.LotSize;
                    }

                    disclosedNumeric.SetValue(num5);
                }

                // The supplied advanced settings replace the current ones before the advanced
                // controls are rebuilt from them.
                if (param.GetAdvancedSettings() != null)
                {
                    advancedSettings = param.GetAdvancedSettings();
                    PopulateAdvancedControls();
                }

                // Options are set even when param holds none, and the brackets receive the
                // reference price chosen above.
                orderModel.SetOptions(param.GetOptions());
                advancedParamsPanel.SetBrackets(param.GetBracketParams(), num);
                // Leverage is applied only when the control exists and leverageVisible is set.
                if (param.GetLeverage().HasValue && leverageControl != null && leverageVisible)
                {
                    leverageControl.SetLeverage(param.GetLeverage().Value);
                }

                // When trading is enabled, any AutoSubmit value, true or false, is stored on the
                // model and the place order click handler runs at once. Keeping this as the last
                // step means the click sees every field already filled.
                if (!Utils.IsTradingDisabled() && param.GetAutoSubmit().HasValue)
                {
                    orderModel.SetAutoSubmit(param.GetAutoSubmit().Value);
                    placeOrderButton_Click(placeOrderButton, EventArgs.Empty);
                }
            }
            catch (Exception x)
            {
                Utils.LogException(x);
            }
        }

        /// <summary>
        /// Returns the leverage only when the control exists and leverageVisible is set; otherwise
        /// returns null.
        /// </summary>
        public short? OptionalShortValue
        {
            get
            {
                if (leverageControl != null && leverageVisible)
                {
                    return leverageControl.Leverage;
                }

                return null;
            }
        }

        /// <summary>
        /// The all-accounts lookup entry is ignored entirely, leaving both lastAccountLogin and the
        /// selection unchanged. A null account clears the selection. lastAccountLogin is recorded
        /// before the selection changes.
        /// </summary>
        public void SetAccount(Account acc)
        {
            if (Account.IsAllLookupAccount(acc))
            {
                return;
            }
            lastAccountLogin = acc?.AccountLogin;

            if (acc == null)
            {
                accountLookup.SelectedIndex = -1;
            }
            else
            {
                accountLookup.SelectedItems = acc.ToList();
            }
        }

        /// <summary>
        /// Any exception from setting the instrument is discarded, and the caller gets no
        /// indication of it.
        /// </summary>
        public void SetSymbol(Instrument2 symbol)
        {
            try
            {
                instrumentLookup.SetInstrument(symbol, setAmountToPreviousValue: false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Does nothing unless the maximum amount is positive. Otherwise it runs the max-quantity
        /// double-click handler, then overwrites the amount with the maximum value and focuses the
        /// amount field.
        /// </summary>
        public void FocusAmountFromPrice()
        {
            double maxAmount = GetMaxAmount();
            if (maxAmount > 0.0)
            {
                MaxQuantityDblClick(this, EventArgs.Empty);
                amountNumeric.Value = (decimal) maxAmount;
                amountNumeric.Focus();
            }
        }

        /// <summary>
        /// Writes into the panel's own advancedParams list.
        /// </summary>
        public void SetPrice(decimal price)
        {
            SetPrice(price, advancedParams);
        }

        /// <summary>
        /// Writes the price into the given parameter list, then refreshes the control bound to that
        /// parameter. Order type 10034 stores the price under Tr. Stop Price and any other type
        /// under Price.
        /// </summary>
        public void SetPrice(decimal price, ArrayList advancedParams)
        {
            string key = ((orderModel.GetOrderType() == 10034) ? "Tr. Stop Price" : "Price");
            OrderParam priceParam = OrderParam.Find(advancedParams, key);
            if (priceParam != null)
            {
                priceParam.SetValue((double)price);
            }

            am.ParamBinder.UpdateControl(priceParam, FindPropertyControl(priceParam));
        }

        /// <summary>
        /// Writes into the panel's own advancedParams list.
        /// </summary>
        public void SetStopPrice(decimal price)
        {
            SetStopPrice(price, advancedParams);
        }

        /// <summary>
        /// Same as SetPrice, but always uses the StopPrice key whatever the order type.
        /// </summary>
        public void SetStopPrice(decimal price, ArrayList advancedParams)
        {
            OrderParam stopPriceParam = OrderParam.Find(advancedParams, "StopPrice");
            if (stopPriceParam != null)
            {
                stopPriceParam.SetValue((double)price);
            }

            am.ParamBinder.UpdateControl(stopPriceParam, FindPropertyControl(stopPriceParam));
        }

        /// <summary>
        /// Scans the combo items and skips entries that are not ComboItem. An item with a null
        /// value is selected and ends the scan at once, so it wins over any later match. Otherwise
        /// the last item whose rule id matches is selected, and with no match the selection is left
        /// unchanged.
        /// </summary>
        public void SelectOrderType(int OrderType)
        {
            for (int i = 0; i < ((ArrayList)orderTypeCombo.Items).Count; i++)
            {
                Utils.ComboItem item = ((ArrayList)orderTypeCombo.Items)[i] as Utils.ComboItem;
                if (item == null)
                {
                    continue;
                }

                if (item.value == null)
                {
                    orderTypeCombo.SelectedIndex = i;
                    return;
                }

                if ((item.value as IInstrumentRule).GetId() == OrderType)
                {
                    orderTypeCombo.SelectedIndex = i;
                }
            }
        }

        /// <summary>
        /// A null or empty name focuses the instrument label. SL, SLL and TP go to the advanced
        /// panel only when that feature is enabled. Price and StopPrice are found by control name,
        /// and unknown names do nothing.
        /// </summary>
        public void FocusControl(string controlName)
        {
            switch (controlName)
            {
                case null:
                case "":
                    instrumentLabel.Focus();
                    break;
                case "Quantity":
                    amountNumeric.Focus();
                    break;
                case "SL":
                case "SLL":
                    if (stopLossEnabled)
                    {
                        advancedParamsPanel.FocusField(controlName);
                    }

                    break;
                case "TP":
                    if (takeProfitEnabled)
                    {
                        advancedParamsPanel.FocusField(controlName);
                    }

                    break;
                case "Price":
                case "StopPrice":
                    ControlExtension.FocusByName(this, controlName);
                    break;
            }
        }

        /// <summary>
        /// Does nothing when there is no advanced params panel.
        /// </summary>
        public void ApplyAdvancedParams(ScalperPanelData orderParameters)
        {
            advancedParamsPanel?.ApplyParams(orderParameters);
        }

        public void ResetAdvancedPanel()
        {
            if (advancedParamsPanel != null)
            {
                advancedParamsPanel.Reset();
            }
        }

        public void ClearPendingItems()
        {
            pendingItems.Clear();
        }

        /// <summary>
        /// Puts the panel into dialog mode. It subscribes OnOrderParamsSubmitted, optionally
        /// replaces the button caption, records whether the dialog closes on create, and then
        /// updates the controls. Each call adds another handler subscription.
        /// </summary>
        public void Configure(string placeOrderButtonText, bool isCloseDialogOnCreate)
        {
            OrderParamsSubmitted += OnOrderParamsSubmitted;
            if (!string.IsNullOrEmpty(placeOrderButtonText))
            {
                // A later Localize call resets the place order caption from resources, replacing
                // this text.
                placeOrderButton.Text = placeOrderButtonText;
            }
            dialogMode = true;
            closeDialogOnCreate = isCloseDialogOnCreate;
            UpdateControls();
        }
    }
}
