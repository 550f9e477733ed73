/*
 * Connects the advanced order entry panel to its callers. It saves and restores panel state as
 * property lists and XML, applies an incoming order request to the controls field by field, and
 * validates input before an order is placed. Properties builds the list that the
 * XmlSettingsTemplate getter serializes; the setter parses property elements and passes them to
 * callBack, which restores the account, VWAP visibility, lots settings and a pending symbol.
 * ApplyParams writes the request in a fixed order and may submit at its end. Other members set
 * price fields through the advanced parameter list, focus named controls, compute the open
 * position quantity for the selected symbol and account, lay out the parameters control beside the
 * side panel, and fill the account list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using AccountLookup;
using App.Panels;
using Bindings2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Instruments2;
using OrderEntry2;
using QuantityEnums;
using Resources;
using TableItems;
using LorbeVik.Cache.Instruments;
using UiCommon;
using App.Shared;
using OrderParams = OrderTypes.OrderTypeBase;

namespace OrderEntry
{
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;
    // The position as the quantity lookup reads it; the bare name is also the namespace PositionInfo.
    using PositionInfo = OrderTypes.Position2;
    // The instrument the entry trades (its SelectedSymbol).
    using SymbolInfo = Trading.Orders.IInstrument;

    using InstrumentCache = App.DataSource.InstrumentCache;
	[ScreenName("AdvancedOE")]
	public partial class AdvancedOrderEntry : UserControl, IQuoteListener, ISettingsPanel, IXmlSettingsProvider, IAccountPanel, ICommandHandler<AdvancedComboBoxCommand>, IChartQuantityHost, IPropertyProvider, CellBase, ChartSymbol
	{
		#region IPropertyProvider Members

		/// <summary>
		/// Builds a new list on every read, with each item in the "property.hidden" group. Symbol
		/// is an empty string when nothing is selected, and Account holds the names of the selected
		/// accounts. If an exception occurs partway, it is logged and the items added so far are
		/// still returned.
		/// </summary>
		public virtual ArrayList Properties
		{
			get
			{
				ArrayList    result = new ArrayList();
				try
				{
					result.Add(new PropertyItem("Symbol", (object)((symbolSelector != null) && (symbolSelector.SelectedInstrument != null) ? CachedInstrument.Format(symbolSelector.SelectedInstrument) : ""), 3, "property.hidden"));
					result.Add(new PropertyItem("Account", (object)(com.TalnoNor.Trading.cache.Account.GetAccountsNames(AccountList.SelectedItems)), 3, "property.hidden"));
					if (vwapPanel != null)
						result.Add(new PropertyItem("vwapPanelVisible", (object)vwapPanel.ToggleVisible, 4, "property.hidden"));
					if (lotsInput.ExportedProperties != null)
						result.AddRange(lotsInput.ExportedProperties);

					return result;
				}
				catch (Exception e)
				{
					Utils.LogException(e, "NewStyleOrderEntryPanel::Properties");
				}
				return result;
			}
		}

		/// <summary>
		/// Restores state from a property list, reading only the items it knows by name. A missing
		/// item, or one of the wrong type, is skipped. An exception is logged and skips every step
		/// after the one that threw.
		/// </summary>
		public virtual void callBack(ArrayList properties)
		{
			try
			{
				PropertyItem tmp = PropertyItem.Find(properties, "Account");
				if ((tmp != null) && ((tmp.Value is string) && (AccountList != null)))
				{
					string    value = (string)tmp.Value;
					// The account is found by its string value in the account cache. An unknown
					// value leaves the current selection as it is.
					com.TalnoNor.Trading.cache.Account account = commandCache.GetAccountCache().FindAccount(value);
					if (account != null)
					{
						AccountList.SelectedItems = account.ToList();
					}
				}
				if (vwapPanel != null)
				{
					tmp = PropertyItem.Find(properties, "vwapPanelVisible");
					if ((tmp != null) && (tmp.Value is bool))
					{
						vwapPanel.ToggleVisible = (bool)tmp.Value;
					}
				}
				tmp = PropertyItem.Find(properties, "Symbol");
				if ((tmp != null) && ((tmp.Value != null) && (symbolSelector != null)))
				{
					// The symbol is only stored here; Populate applies it to the selector once
					// the data has loaded.
					restoredSymbol = CachedInstrument.Parse(tmp.Value.ToString());
				}
				// Lots settings are restored only from a non-null list, after the other items have
				// been read.
				if (properties != null)
					lotsInput.SetProperties(properties);
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "NewStyleOrderEntryPanel::callBack");
			}
		}

		public virtual System.Xml.XmlElement XmlSettingsTemplate
		{
			get
			{
				// Only hidden properties other than Account, ToAccount and Symbol are written, so
				// the template never carries an account or a symbol.
				System.Xml.XmlElement xmlElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("NewStyleOrderEntryPanel");
				try
				{
					// Properties is a computed getter, so both the loop bound and the indexer
					// rebuild the whole list on each iteration.
					for (int i = 0; i < Properties.Count; i++)
					{
						PropertyItem prop = (PropertyItem)Properties[i];
						if ((prop.Group == "property.hidden") && (prop.Name != "Account") && (prop.Name != "ToAccount") && (prop.Name != "Symbol"))
						xmlElement.AppendChild(Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(prop.ToXmlElement(), true));
					}
				}
				catch (Exception ex)
				{
					Utils.LogException(ex, "NewStyleOrderEntryPanel::XmlSettingsTemplate(get)");
				}
				return xmlElement;
			}
			set
			{
				try
				{
					// Only element children named "property" are parsed; text, comment and other
					// nodes are ignored. The collected list then goes through callBack exactly
					// like a direct restore.
					ArrayList PropSet = new ArrayList();
					for (int i = 0; i < value.ChildNodes.Count; i++)
					{
						if ((value.ChildNodes[i].NodeType == System.Xml.XmlNodeType.Element) && (value.ChildNodes[i].Name == "property"))
						PropSet.Add((object)new PropertyItem(value.ChildNodes[i]));
					}

					callBack(PropSet);
				}
				catch (Exception ex)
				{
					Utils.LogException(ex, "NewStyleOrderEntryPanel::XmlSettingsTemplate(set)");
				}
			}
		}

		#endregion

		#region --- NewStyleOrderEntryPanel Members ---

		/// <summary>
		/// Each field is applied only when the request carries it, so absent fields leave their
		/// controls unchanged. A null request does nothing, and any exception is logged by the
		/// outer catch.
		/// </summary>
		public void ApplyParams(OrderParameters param)
		{
			try
			{
				if (param == null)
					return;

				if (param.GetAccount() != null)
					AccountList.SelectedItems = param.GetAccount().ToList();

				// The instrument is resolved through the session's instrument cache before it is
				// handed to the symbol selector.
				if (param.GetInstrument() != null)
					symbolSelector.ResetLookup(((InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument(param.GetInstrument()), false);

				if (param.GetSide() != null)
				{
					// Any side value other than 10000 checks the sell box, not only 10001.
					// Operation keeps the raw value.
					int operation = (int)param.GetSide();
					if (operation == 10000)//2	10000	BUY
						buySideCheckBox.Checked = true;
					else//1	10001	SELL
						sellSideCheckBox.Checked = true;

					Operation = operation;
				}

				// This inner try discards any exception, so a failed order type lookup does not
				// stop the price, expiry and quantity steps that follow.
				try
				{
					if (param.GetOrderType() != null)
					{
						int typ = (int)param.GetOrderType();
						var orderName = OrderTypes.OrderTypeMapper.GetOrderTypeName(typ, null);

						OrderParams ordertype = null;
						// The name from the mapper is tried first. If that fails, every order type
						// is scanned for a matching id, and the last match found wins. With no
						// match, ordertype stays null and null is passed to the combo.
						if (!global::Charting.UserSession.Current.OrderTypes.GetAll().TryGetValue(orderName, out ordertype))
						{
							foreach (var orderTypeEntry in global::Charting.UserSession.Current.OrderTypes.GetAll())
							{
								if (orderTypeEntry.Value.OrderTypeId == typ)
									ordertype = orderTypeEntry.Value;
							}
						}

						ComboBoxHelper.SelectValue(orderTypeComboBox, ordertype);
					}

					// OrderEntryState.OrderType is synced from advancedOrderType after the combo
					// selection. SetPrice reads it to choose the price field name, so this step
					// must come before the price steps.
					if (advancedOrderType != null)
						OrderEntryState.OrderType = advancedOrderType.OrderTypeId;
				}
				catch { }

				// The stop price is applied only when it is present and not NaN. Both prices use
				// the request's own legs when it has advanced parameters, and otherwise the
				// panel's current list.
				double stopPrice = 0;
				if (param.GetStopPrice() != null)
				{
					if (!double.IsNaN((double)param.GetStopPrice()))
					{
						stopPrice = (double)param.GetStopPrice();
						SetStopPrice((decimal)stopPrice, param.GetAdvancedParams()?.Legs ?? advancedParamList);
					}
				}

				double price = 0;
				if (param.GetPrice() != null)
				{
					price = (double)param.GetPrice();
					SetPrice((decimal)price, param.GetAdvancedParams()?.Legs ?? advancedParamList);
				}

				if (param.GetExpireType() != null)
				{
					int exp = (int)param.GetExpireType();
					// isSilentExpireTimeChange is true only while the expiry combo is being set
					// here, and is cleared right after.
					isSilentExpireTimeChange = true;
					ComboBoxHelper.SelectValue(tiffButtonList, exp);
					isSilentExpireTimeChange = false;

					if (param.GetExpireTime() != null)
					{
						// The expire time from the request is used only for expiry values 11003
						// and 11005. It is then added to the combo's dates and the combo is
						// redrawn. For other values the time is ignored.
						if (exp == 11003 || exp == 11005)
						{
							ExpireTime = (DateTime)param.GetExpireTime();
							AppendTifDatesToCombo(ExpireTime, this.tiffButtonList);
							tiffButtonList.Refresh();
						}
					}
				}

				if (param.GetProductType() != null)
				{
					ComboBoxHelper.SelectValue(productTypeComboBox, (int)param.GetProductType());
				}

				// An explicit quantity wins over lots. The input is switched to the Quantity type
				// and restyled before the value is written, so the number is read as a quantity.
				if (param.GetQuantity() != null)
				{
					lotsInput.SetQuantityType(DefaultQuantityType.Quantity);
					UpdateQuantityStyle(DefaultValueUpdate.None, true);
					lotsInput.Quantity = (decimal)param.GetQuantity();
				}
				else if (param.GetLots() != null)
				{
					// When the account is not tradable, lots are converted using the lot size. For
					// example, 2 lots with LotSize 100 become 200.
					decimal q = (decimal)param.GetLots();
					if (!IsAccountTradable)
						q = q * (decimal)SelectedSymbol.LotSize;

					lotsInput.Quantity = q;
				}

				if (param.GetDisclosedQuantity() != null)
				{
					// A disclosed quantity is applied only when the request has no explicit
					// quantity, and it is scaled the same way as lots.
					if (param.GetQuantity() == null)
					{
						decimal q = (decimal)param.GetDisclosedQuantity();
						if (!IsAccountTradable)
							q = q * (decimal)SelectedSymbol.LotSize;

						disclosedQtyNumeric.SetValue(q);
					}
				}

				if (param.GetAdvancedParams() != null)
				{
					// The request's advanced parameters replace the panel's set and the advanced
					// controls are rebuilt. This happens after the prices above were written into
					// the request's legs.
					advancedParamSet = param.GetAdvancedParams();
					PopulateAdvancedControls();
				}

				// The SL/TP mode is always passed on, even when the request carries none.
				OrderEntryState.SetSltpMode(param.GetSltpMode());

				if (param.GetAdditionalProperties() != null)
				{
					_slTpPanel.SlTpState = param.GetAdditionalProperties();
				}

				if (param.GetLeverage() != null && leverageControl != null && HasLeverages)
				{
					leverageControl.SelectLeverage(param.GetLeverage().Value);
				}

				if (!string.IsNullOrWhiteSpace(param.GetComment()))
				{
					if (IsCareCommentVisible)
						careCommentTextBox.Text = param.GetComment();
				}

				if (loaSwitch != null)
					loaSwitch.Checked = param.GetLoaChecked() ?? Utils.defLOAChecked;

				// When Utils.IsRoach() is false, parameters that carry where they are placed from (an
				// order of the chart's or the ladder's visual trading) submit the order straight away,
				// so this step must stay last, after every other field has been applied.
				if (!Utils.IsRoach())
				{
					if (param.GetPlacedFrom() != null)
					{
						// The placing source is recorded in the state before the submit handler is
						// invoked as if the place button had been clicked.
						OrderEntryState.SetPlacedFrom(param.GetPlacedFrom().Value);
						OnSubmitClicked(this.placeOrderButton, System.EventArgs.Empty);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		public short? SlTpOffset
		{
			get
			{
				// Returns the selected leverage only when a leverage control exists and leverages
				// apply; otherwise it returns null.
				if (leverageControl != null && HasLeverages)
					return leverageControl.SelectedLeverage;
				return null;
			}
		}

		public bool IsOrderTypeEnabled
		{
			get
			{
				// With no order type chosen, only the flag counts. Otherwise the order type must
				// also pass LotLimits.SupportsCash. The setter writes only the flag.
				if (advancedOrderType == null) return isOnflyCurrencyExchange;
				return Trading.Orders.LotLimits.SupportsCash(advancedOrderType.OrderTypeId) && isOnflyCurrencyExchange;
			}
			protected set
			{
				isOnflyCurrencyExchange = value;
			}
		}

		public void SetAccount(com.TalnoNor.Trading.cache.Account acc)
		{
			// The "all accounts" lookup entry is ignored entirely, leaving both the remembered
			// login and the selection unchanged.
			if (com.TalnoNor.Trading.cache.Account.IsAllLookupAccount(acc))
				return;

			// The login is remembered for PopulateAccounts. A null account clears both the login
			// and the list selection.
			selectedAccountLogin = acc?.AccountLogin;

			if (acc == null)
			{
				AccountList.SelectedIndex = -1;
				return;
			}

			AccountList.SelectedItems = acc.ToList();
		}

		public void SetSymbol(SymbolInfo symbol)
		{
			try
			{
				// Exceptions from the selector are discarded, so a symbol that cannot be applied
				// leaves the current one in place.
				symbolSelector.ResetLookup(symbol, false);
			}
			catch { }
		}

		public void ApplyPositionQuantity()
		{
			double qty = GetOpenPositionQuantity();
			// Only a positive position quantity is applied. The change handler runs before the new
			// value is written, and then the quantity field gets focus.
			if (qty > 0)
			{
				OnQuantityChanged(this, System.EventArgs.Empty);

				lotsInput.Quantity = (decimal)qty;
				lotsInput.FocusControl("Quantity");
			}
		}

		public void SetPrice(decimal price)
		{
			SetPrice(price, advancedParamList);
		}

		public void SetPrice(decimal price, ArrayList advancedParams)
		{
			// For order type 10034 the price lives in the "Tr. Stop Price" item; for every other
			// type it is "Price". The value is written to the parameter item and then shown in its
			// control.
			string name = (OrderEntryState.OrderType == 10034)? "Tr. Stop Price" : "Price";

			PropertyItem priceItem = PropertyItem.Find(advancedParams, name);
			priceItem?.Value = (double)price;

			AdvancedLayoutHelper.SetMainControlValue(priceItem, FindControlForParam(priceItem));
		}

		public void SetStopPrice(decimal price)
		{
			SetStopPrice(price, advancedParamList);
		}

		public void SetStopPrice(decimal price, ArrayList advancedParams)
		{
			PropertyItem priceItem = PropertyItem.Find(advancedParams, "StopPrice");
			priceItem?.Value = (double)price;

			AdvancedLayoutHelper.SetMainControlValue(priceItem, FindControlForParam(priceItem));
		}

		public void SelectOrderType(int OrderType)
		{
			// The scan does not stop at a matching id, so a later match replaces an earlier one.
			// Reaching an item with a null value selects that item and ends the scan.
			for (int i = 0; i < orderTypeComboBox.Items.Count; i++)
			{
				Utils.ComboItem cbi = orderTypeComboBox.Items[i] as Utils.ComboItem;
				if (cbi?.value != null)
				{
					if ((cbi.value as OrderParams).OrderTypeId == OrderType)
						orderTypeComboBox.SelectedIndex = i;
				}
				else if (cbi != null && cbi.value == null)
				{
					orderTypeComboBox.SelectedIndex = i;
					break;
				}
			}
		}

		/// <summary>
		/// Устанавливает фокус на указанный контрол.
		/// </summary>
		public void HandleControlChanged(string controlName)
		{
			// Null or empty names go to the default focus control. SL, SLL and TP are focused only
			// when that part is enabled, and unknown names are ignored.
			switch (controlName)
			{
				case null:
				case "":
					defaultFocusControl.Focus();
					break;
				case "Quantity":
					lotsInput.FocusControl(controlName);
					break;
				case "SL":
				case "SLL":
					if (IsStopLossEnabled)
						_slTpPanel.FocusControl(controlName);
					break;
				case "TP":
					if (IsTakeProfitEnabled)
						_slTpPanel.FocusControl(controlName);
					break;
				case "Price":
				case "StopPrice":
					FocusHelper.FocusControl(this, controlName);
					break;
			}
		}

		public void FillSlTpParameters(OrderParameters orderParameters)
		{
			if (_slTpPanel != null)
			{
				// Does nothing when there is no SL/TP panel; otherwise the panel's current SL/TP
				// holder is copied into the request.
				orderParameters.SetSlTp(_slTpPanel.GetSlTpHolder());
			}
		}

		public void RefreshSlTp()
		{
			if (_slTpPanel != null)
			{
				_slTpPanel.RefreshAll();
			}
		}

		public void ClearPendingRequests()
		{
			pendingRequests.Clear();
		}

		public void PrepareOrderAction(string placeOrderButtonText)
		{
			// Each call adds another subscription to PlaceOrderRequested. An empty button text
			// keeps the current label, and IsInitialized is set before the controls are updated.
			PlaceOrderRequested += OnOrderParametersConfirmed;
			if (!string.IsNullOrEmpty(placeOrderButtonText))
				placeOrderButton.Text = placeOrderButtonText;

			IsInitialized = true;

			UpdateControls();
		}

		public bool ValidateInput(bool checkAmount, bool checkDisclosedQty, bool checkPrice, bool checkSLTP)
		{
			// Without an order type, input is invalid. The checks then run in this order: amount,
			// disclosed quantity, prices, SL/TP. The first failure shows one error dialog and
			// returns false.
			var advocType = advancedOrderType;
			if (advocType == null)
				return false;

			// Order type 10070 checks only the cross rate, and only when its checkbox is visible
			// and checked. It then returns true whatever the other flags ask for.
			if (advocType.OrderTypeId == 10070)
			{
				var advControlCrossBuying = FindControlForParam(
					PropertyItem.Find(advancedParamList, "AdditionalProperty.crossrate"));

				if (advControlCrossBuying is EnabilityControl enabilityControl)
					if (enabilityControl.IsEnabilityVisible && enabilityControl.CheckBox.Checked)
					{
						if (enabilityControl.LinkedControl is AdvancedControls.NumericControl crossRateInput)
						{
							if (!crossRateInput.CorrectValue)
							{
								AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.OE.IncorrectCrossPrice"), null);
								return false;
							}
						}
					}

				return true;
			}

			if (checkAmount)
				if (!lotsInput.IsValid)
				{
					string errorString = lotsInput.ErrorText;
					AdvancedMessageBox.ShowErrorDialog(String.IsNullOrEmpty(errorString) ? Charting.Localization2.Translate("panel.OE.IncorrectAmount") : errorString, null);
					return false;
				}

			if (checkDisclosedQty)
			{
				// An invalid disclosed quantity fails only while its control is visible.
				if (!disclosedQtyNumeric.CorrectValue && disclosedQtyNumeric.Visible)
				{
					var errorString = disclosedQtyNumeric.InnerNumeric.ErrorText;
					AdvancedMessageBox.ShowErrorDialog(String.IsNullOrEmpty(errorString) ? Charting.Localization2.Translate("panel.OE.IncorrectAmount") : errorString, null);
					return false;
				}
			}

			if (checkPrice)
			{
				List<PropertyItem> prcLs = new List<PropertyItem>();

				// Which price fields are checked depends on the order type; types with no price
				// field pass this step. Limit and Care orders (the limit types) check Price.
				if (global::OrderTypes.OrderStatusMapper.IsLimitOrderType(advocType.OrderTypeId))
					prcLs.Add(PropertyItem.Find(advancedParamList, "Price"));
				else if (advocType.OrderTypeId == 10073)
					prcLs.Add(PropertyItem.Find(advancedParamList, "StopPrice"));
				else if (advocType.OrderTypeId == 10034)
					prcLs.Add(PropertyItem.Find(advancedParamList, "Tr. Stop Price"));
				else if ((advocType.OrderTypeId == 10033) || (advocType.OrderTypeId == 10076))
				{
					prcLs.Add(PropertyItem.Find(advancedParamList, "Price"));
					prcLs.Add(PropertyItem.Find(advancedParamList, "StopPrice"));
				}

				if (prcLs.Count > 0)
				{
					foreach (PropertyItem item in prcLs)
					{
						Control advControl = FindControlForParam(item);
						// A price control may be wrapped in a LabelHostPanel, so the inner content
						// is checked. Controls that are neither numeric type count as correct.
						if (advControl is LabelHostPanel hostPanel)
						{
							advControl = hostPanel.Content;
						}

						bool correctPrice = true;
						if (advControl is AdvancedControls.NumericControl numericInput)
						{
							correctPrice = numericInput.CorrectValue;
						}
						else if (advControl is AdvancedNumeric advNumeric)
						{
							correctPrice = advNumeric.CorrectValue;
						}

						if (!correctPrice)
						{
							AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.OE.IncorrectPrice"), null);
							return false;
						}
					}
				}
			}

			if (checkSLTP)
			{
				// Because && binds tighter than ||, this fails when SL is enabled and invalid, or
				// TP is enabled and invalid. A disabled side is never checked.
				if (_slTpPanel.IsSlEnabled && !_slTpPanel.IsSlCorrectValue || _slTpPanel.IsTpEnabled && !_slTpPanel.IsTpCorrectValue)
				{
					AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.OE.IncorrectSlTP"), null);
					return false;
				}
			}

			return true;
		}

		public double GetOpenPositionQuantity()
		{
			SymbolInfo    instrument = SelectedSymbol;
			com.TalnoNor.Trading.cache.Account account = SelectedAccount;
			// Only positions on the currently selected symbol and account are counted (all of the
			// position book's positions are filtered); references are compared, so an equal but
			// distinct instrument object does not match.
			var    ls = global::Charting.UserSession.Current.GetTradingCache().Positions.OfType<OrderTypes.Position2>().Where(pos => ((PositionInfo)pos).GetInstrument() == instrument && ((PositionInfo)pos).GetAccount() == account).ToList();

			double result = 0;
			// With no matching positions, or an unlisted position type, the result is 0. Net uses
			// the first position, Gross uses the latest by open time, and Hedge sums all of them.
			// Lots are returned as they are when the session is enabled, and are otherwise
			// multiplied by the lot size. For example, hedge lots of 1.5 and 0.5 with LotSize 1000
			// give 2000.
			if (ls.Count > 0)
				switch (instrument.TradingPositionType)
				{
				case TradingPositionType.Net:
					{
						OrderTypes.Position2 posFirst = ls.First();
						result = Charting.AppContext.Instance.GetSession().IsEnabled ? ((PositionInfo)posFirst).GetLots()
						: ((PositionInfo)posFirst).GetLots() * instrument.LotSize;
						break;
					}
				case TradingPositionType.Gross:
					{
					OrderTypes.Position2 posLast = ls.OrderBy(pos => pos.GetOpenTime()).Last();
						result = Charting.AppContext.Instance.GetSession().IsEnabled ? ((PositionInfo)posLast).GetLots()
						: ((PositionInfo)posLast).GetLots() * instrument.LotSize;
						break;
					}
				case TradingPositionType.Hedge:
					result = Charting.AppContext.Instance.GetSession().IsEnabled ? ls.Sum(pos => ((PositionInfo)pos).GetLots())
					: ls.Sum(pos => ((PositionInfo)pos).GetLots()) * instrument.LotSize;
					break;
				}
			return result;
		}

		public void ArrangeCareButton()
		{
			if (OrderEntryParametersControl == null)
				return;

			// The side panel is laid out first so its width is current before the parameters
			// control is placed to its left.
			int ctrlsWidth = 0;
			if (sidePanel != null)
			{
				sidePanel.UpdateLayout(this.Width, IsOrderEntryReadOnly);
				ctrlsWidth = sidePanel.Width;
			}

			// 6 pixels are reserved only when the panel is hosted in a visible tab and the side
			// panel is absent or collapsed.
			int scrollBarWidth = ((IsHostedInVisibleTab == true) && ((sidePanel == null) || (sidePanel.IsExpanded == false))) ? 6 : 0;

			// The control is right-aligned at full height. For example, width 400, side panel 100,
			// control 150 and scroll 6 give x = 400 - 100 - 150 - 6 + 1 = 145.
			OrderEntryParametersControl.Bounds = new Rectangle(this.Width - ctrlsWidth - OrderEntryParametersControl.Width - scrollBarWidth + 1, 0, OrderEntryParametersControl.Width, this.Height);

			if (sidePanel != null)
			{
				// If the control still overlaps an expanded side panel, it is moved so that its
				// right edge ends one pixel past the panel's left edge.
				if ((OrderEntryParametersControl.Bounds.Right > sidePanel.Bounds.X) && (sidePanel.IsExpanded == true))
				{
					OrderEntryParametersControl.Location = new Point(sidePanel.Bounds.X - OrderEntryParametersControl.Bounds.Width + 1, OrderEntryParametersControl.Location.Y);
				}
			}
		}

		public void UpdateSettings()
		{
			UpdateLots(true);
		}

		/// <summary>
		/// The account to select is chosen in priority order. First comes the login remembered by
		/// SetAccount, then the first currently selected item. Last comes the current user's login,
		/// used only when the exchange is neither back office nor front office.
		/// </summary>
		public virtual void PopulateAccounts()
		{
			List<com.TalnoNor.Trading.cache.Account> accounts = GetAccountsListObj();
			string accountLogin = selectedAccountLogin;

			com.TalnoNor.Trading.cache.Account selectedAccount = null;
			if (!string.IsNullOrEmpty(accountLogin))
				selectedAccount = commandCache.GetAccountCache().FindAccount(accountLogin);

			if (selectedAccount == null)
				selectedAccount = com.TalnoNor.Trading.cache.Account.GetFirstAccount(AccountList.SelectedItems);

			bool chNet;
			ExchangeInfo exch = global::Charting.UserSession.Current.GetExchange();
			chNet = exch != null && (exch.GetExchangeType() == ExchangeType.BackOffice || exch.GetExchangeType() == ExchangeType.FrontOffice);

			if (selectedAccount == null && chNet == false)
			{
				selectedAccount = commandCache.GetAccountCache().FindAccount(Utils.CurrentAccountLogin);
			}

			AccountList.AddItems(accounts, true, selectedAccount, !chNet);

			// The remembered login is cleared so that it applies to one population only.
			selectedAccountLogin = null;
		}

		#endregion --- /OrderEntryPanel Members ---
	}
}
