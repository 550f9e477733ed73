/*
 * Persists the chart panel's settings as XML and routes the chart's trading and alert requests.
 * Settings combine the base panel's element, the chart control's own settings and, when present,
 * the nested all-price and time-and-sales panels' settings wrapped in "allPricePanel" and
 * "tsPanel" child elements; nested settings that arrive before those panels exist are kept in
 * fields. VisualTrading fills order parameters from the panel's trading settings and either hands
 * them to the embedded order entry or opens a ticket form through TradeViaOe, shifts the price
 * window, or passes other actions on to the order entry. ChartAlerts opens the alert screen,
 * deletes alerts, or re-evaluates a moved alert's condition on a worker task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Drawing.Imaging;
using System.Threading.Tasks;
// The chart's requests as the panel receives them (ChartStyles.ChartPanelContext): an order or
// position line's request with its price and order parameters (the position: BaseOrderPosition, a global alias of
// OrderTypes.PositionBase), an alert line's request with the dragged price.
using VisualTradingAction = ChartStyles.VisualTradingAction;
using VisualTradingArgs = ChartStyles.TradingContext;
using ChartAlertsOperation = ChartStyles.AlertAction;
using ChartAlertsOperationValues = ChartStyles.AlertMoveArgs;

namespace App.Panels
{
	[Controls2.ScreenName("AdvancedChartPanel")]
	partial class AdvancedChartPanel2 : ApplicationPanelBase, Resources.IChartAlertsController, Resources.VisualTradingController, IPanelLinking,
				DataFeeds.IDataConsumer<global::Charting.ChartBar>, App.Shared.ICommandHandler<com.TalnoNor.Trading.controls.ChartsExecutorTarget>, IChartQuantityHost
	{
		public override XmlElement XmlSettings
		{
			get {
				XmlElement root = base.XmlSettings;
				// The chart control writes into the same root element the base panel produced, so
				// one element carries both sets of settings.
				chartControl.SaveSettings(root);
				if (allPricePanel != null)
				{
					// Each nested panel's settings are wrapped in a named container so the setter
					// and SetXmlSettings can tell them apart by element name.
					XmlElement allPriceElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("allPricePanel");
					allPriceElement.AppendChild(allPricePanel.XmlSettings);
					root.AppendChild(allPriceElement);
				}
				if (timeSalesPanel != null)
				{
					XmlElement timeSalesElement=global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("tsPanel");
					timeSalesElement.AppendChild(timeSalesPanel.XmlSettings);
					root.AppendChild(timeSalesElement);
				}
				return root;
			}
			set {
				// The chart control reads the element first, then the base panel reads the same
				// element.
				chartControl.LoadSettings(value);
				base.XmlSettings=value;
				
				// Only the first child is checked for a "properties" node; its entries are scanned
				// for the one whose name attribute is "instrument", its value attribute is parsed
				// into the remembered instrument, and the scan stops at that first match.
				XmlNode child = value.FirstChild;
				if(child!=null && child.Name=="properties")
					for(int k=0;k<child.ChildNodes.Count;k++)
						if(child.ChildNodes[k].Attributes["name"].Value=="instrument")
						{
							_wastakenInstrumentId = CachedInstrument.FromString(child.ChildNodes[k].Attributes["value"].Value);
							break;
						}
				// Containers with no children are skipped; for the others only the first child is
				// taken as the nested settings and stored by container name, not applied to a
				// panel here.
				for (int k = 0; k < value.ChildNodes.Count; k++)
					if(value.ChildNodes[k].ChildNodes.Count!=0)
						if(value.ChildNodes[k].Name=="allPricePanel")
							PanelXmlSettings=(XmlElement)value.ChildNodes[k].ChildNodes[0];
						else if (value.ChildNodes[k].Name == "tsPanel")
							SecondaryXmlSettings = (XmlElement)value.ChildNodes[k].ChildNodes[0];
			}
		}
		
		/// <summary>
		/// Return an xml element representing saved panel settings.
		/// </summary>
		/// <param name="isCommon">Flag that indicates whether to return only common settings.</param>
		/// <param name="allowHidden">Flag that indicates whether to return all the settings, or only editable settings.</param>
		public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
		{
			// Only a common request adds the chart control's common and panel-type settings;
			// nested panels are added either way.
			XmlElement root=base.GetXmlSettings(isCommon, allowHidden, isTemplate);
			if (isCommon)
			{
				chartControl.SaveCommonSettings(root);
				chartControl.SavePanelTypeSettings(root);
			}
			// An exception from a nested panel is swallowed, so the caller still gets the root
			// with whatever was appended before it.
			try
			{
				if (allPricePanel != null)
				{
					XmlElement allPriceElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("allPricePanel");
					allPriceElement.AppendChild(allPricePanel.GetXmlSettings(isCommon, allowHidden, isTemplate));
					root.AppendChild(allPriceElement);
				}
			
				if (timeSalesPanel != null)
				{
					XmlElement timeSalesElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("tsPanel");
					timeSalesElement.AppendChild(timeSalesPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));
					root.AppendChild(timeSalesElement);
				}
			}
			catch
			{
			}
			return root;
		}

		/// <summary>
		/// Apply the settings from the element provided.
		/// </summary>
		/// <param name="element">Element with settings to apply on panel.</param>
		public override void SetXmlSettings(XmlElement element)
		{
			// Steps run in order: chart common settings, panel-type settings, base settings, then
			// nested containers; an exception at any step is logged and the remaining steps are
			// skipped.
			try
			{
				chartControl.LoadCommonSettings(element);
				chartControl.LoadPanelTypeSettings(element);
				base.SetXmlSettings(element);
				for (int k = 0; k < element.ChildNodes.Count; k++)
					if (element.ChildNodes[k].ChildNodes.Count != 0)
						if (element.ChildNodes[k].Name == "allPricePanel")
						{
							// When a nested panel does not exist yet, its element is kept in a
							// pending field instead of being applied.
							if (allPricePanel != null)
								allPricePanel.SetXmlSettings((XmlElement)element.ChildNodes[k].ChildNodes[0]);
							else
								pendingAllPriceSettings= (XmlElement)element.ChildNodes[k].ChildNodes[0];
						}
						else if (element.ChildNodes[k].Name == "tsPanel")
						{
							if (timeSalesPanel != null)
								timeSalesPanel.SetXmlSettings((XmlElement)element.ChildNodes[k].ChildNodes[0]);
							else
								pendingTimeSalesSettings = (XmlElement)element.ChildNodes[k].ChildNodes[0];
						}
			}
			catch (Exception exc) {
				com.TalnoNor.Trading.util.Utils.LogException(exc);
			}
		}

		/// <summary>
		/// The common element is applied before the style element, and the chart is reloaded only
		/// after both are in place.
		/// </summary>
		public void ApplyTemplate(string templateName, XmlElement common, XmlElement style) {
			LinkedSymbol = templateName;
			SetXmlSettings(common);
			SetXmlSettings(style);
			chartControl.ReloadChart(false, false, false);
		}

		public void VisualTrading(
			OrderTypes.PositionBase parentBaseOrderPosition,
			VisualTradingAction AdvancedChartTradingOperation,
			VisualTradingArgs AdvancedChartTradingOperationValues = null)
		{
			// PrepareBo and SetRightScale are handled here; every other action goes to the
			// embedded order entry unchanged.
			switch(AdvancedChartTradingOperation) 
			{
				case VisualTradingAction.PrepareBo:
					{
						// A request without arguments or without order parameters ends here with
						// nothing done.
						var placeOrderParams = (AdvancedChartTradingOperationValues == null) ? null : AdvancedChartTradingOperationValues.Order;
						if (placeOrderParams == null)
							return;
						// Ticket mode needs UseOrderTicket and an order type other than 10076 as
						// carried by the request, read before the panel's order type replaces it
						// below; only non-ticket orders get the order entry's placed-from value.
						bool isTicket=chartControl.Options.UseOrderTicket? (placeOrderParams.GetOrderType()!=10076):false;
						if(!isTicket)
							placeOrderParams.SetPlacedFrom(_orderEntry.VisualPlacedFrom);
						// The panel's trading settings replace the order type and time in force
						// carried by the request.
						placeOrderParams.SetOrderType(tradingSettings.OrderType);
						placeOrderParams.SetTimeInForce(tradingSettings.TimeInForce);
						
						// Stop-limit conversion needs the global switch, the panel's order type
						// being 10073 or 10033, and a passing allowance check for type 10033 on
						// the selected account, instrument and product type.
						if (com.TalnoNor.Trading.util.Utils.UseStopLimitOrders &&
							(placeOrderParams.GetOrderType() == 10073 || placeOrderParams.GetOrderType() == 10033))
						{
							var checkResult = TradeHistory.TradeAllowance.Evaluate(new TradeHistory.AccountFilter(
								new List<com.TalnoNor.Trading.cache.Account>(){_orderEntry.SelectedAccount},
								Instrument, 10033, _orderEntry.SelectedProductType));
							if(checkResult.IsAllowed)
							{
								placeOrderParams.SetExecutionType(10033);
								// The dragged price becomes the stop price, and the limit price is
								// computed by the instrument from it and StopLimitOffset, passed
								// positive for side 10000 and negative for any other side.
								var stopPrice = placeOrderParams.GetPrice().Value;
								var position = (double)Instrument.CalculatePrice(stopPrice,
									(decimal)((placeOrderParams.GetSide() == 10000) ?
									(com.TalnoNor.Trading.util.Utils.StopLimitOffset) :
									(-com.TalnoNor.Trading.util.Utils.StopLimitOffset)), true);
								placeOrderParams.SetLimitPrice(position);
								placeOrderParams.SetStopPrice(stopPrice);
							}
						}

						// When the order carries an extension, it receives the current stop-limit
						// offset and the panel's order type, and the order's own type is set to
						// match.
						if (AdvancedChartTradingOperationValues.Order.GetExtension() != null)
						{
							var holdData = AdvancedChartTradingOperationValues.Order.GetExtension();
							holdData.StopLimitOffset = com.TalnoNor.Trading.util.Utils.StopLimitOffset;
							AdvancedChartTradingOperationValues.Order.SetOrderType(tradingSettings.OrderType);
							holdData.OrderType = tradingSettings.OrderType;
						}
						if (_orderEntry.Visible)
							_orderEntry.ApplyParams(AdvancedChartTradingOperationValues.Order);
						// Ticket orders open or refresh the separate ticket form; other orders go
						// to the embedded order entry.
						if (isTicket)
							TradeViaOe(AdvancedChartTradingOperationValues.Order);
						else
							_orderEntry.ApplyParams(AdvancedChartTradingOperationValues.Order);
						return;
					}
				case VisualTradingAction.SetRightScale:
					{
						// The price scale's range and conversions are the chart's main window's (its
						// visible minimum/maximum, its value <-> y mapping, its auto scale and
						// SetMinMaxScale(max, min, converter, force)).
						global::Charting.ChartWindow priceWindow = chartControl.MainWindow;
						double min = priceWindow.Minimum;
						double max = priceWindow.Maximum;
						double scaleMaxValue = AdvancedChartTradingOperationValues.NewPrice;
						// The requested price is pushed 30 pixels toward the visible range, so the
						// target level does not sit right on the scale edge.
						// (The mapper's PriceToValue is value -> y, its PriceToPixel y -> value.)
						if (scaleMaxValue < min)
							scaleMaxValue = priceWindow.Scale.PriceToPixel(priceWindow.Scale.PriceToValue(scaleMaxValue) + 30);
						else
							scaleMaxValue = priceWindow.Scale.PriceToPixel(priceWindow.Scale.PriceToValue(scaleMaxValue) - 30);
						// The shift n moves both bounds by the same amount, keeping the range
						// width. With min 90 and max 110: an adjusted price of 120 gives n = 10
						// and range 100 to 120; 80 (below min) gives n = -10 and range 80 to 100;
						// 100 (inside) gives n = -10 and range 80 to 100, putting it at the top
						// edge.
						double n = (scaleMaxValue > min) ? (scaleMaxValue - max) : (scaleMaxValue - min);
						// Auto scale is switched off before the explicit range is set on the
						// window.
						priceWindow.AutoScale = false;
						priceWindow.SetMinMaxScale((max + n), (min + n), null, true);
						return;
					}
				default:
					_orderEntry.VisualTrading(parentBaseOrderPosition, AdvancedChartTradingOperation, AdvancedChartTradingOperationValues);
					return;
			}
		}

		public void ChartAlerts(com.TalnoNor.Trading.Alerts.InstrumentAlert instrumentAlert,
			ChartAlertsOperation alertOperation,
			ChartAlertsOperationValues advancedChartAlertsOperationValues = null)
		{
			// Three alert operations are handled; any other operation does nothing.
			switch(alertOperation) {
				case ChartAlertsOperation.PrepareCreateAlert:
					App.Alerts.AlertScreen.ShowAlert(true, true, instrumentAlert, this);
					break;
				case ChartAlertsOperation.RemoveAlert:
					// With isShowConfirms off, the alert is deleted without asking.
					if (!com.TalnoNor.Trading.util.Utils.isShowConfirms ||
						DialogResult.OK == OrderEntry2.AdvancedMessageBox.ShowOnUiThread(global::Charting.Localization2.Translate("screen.Alerts.RemoveAlertMessage"), 
						global::Charting.Localization2.Translate("screen.Alerts.Alert"),
						MessageBoxButtons.OKCancel, com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Question))
					{
						// The delete command is addressed by the alert's id and account id.
						AlertManagement.AlertManager.Instance.SendCommand(instrumentAlert.AlertID,
							instrumentAlert.AccountId,
							com.TalnoNor.Trading.Alerts.AlertCommand.Delete);
					}
					break;
				case ChartAlertsOperation.ModifyAlert:
					{
						// A modify request without move arguments is ignored.
						if (advancedChartAlertsOperationValues != null)
						{
							var alertCallbackRunner = new AlertCallbackRunner();
							alertCallbackRunner.instrumentAlert = instrumentAlert;
							alertCallbackRunner.advancedChartAlertsOperationValues = advancedChartAlertsOperationValues;
							var alertConditionEvaluator = new AlertConditionEvaluator();
							alertConditionEvaluator.runner = alertCallbackRunner;
							// The current price for the chart's history type is taken from the
							// last quote and pricing options, then compared with the dragged price
							// to pick a condition; when none comes back, the alert's stored
							// condition is used.
							var getPriceByHistoryType = com.TalnoNor.Trading.Alerts.InstrumentAlert.GetPriceByHistoryType(
								Charting.OverlayHelper.GetCurrentPrice(chartControl.GetLastQuote(), (int)chartControl.HistoryType),
								(int)chartControl.HistoryType,
								chartControl.GetPricingOptions());
							var conditionByCurrentPriceAndAlertPrice = com.TalnoNor.Trading.Alerts.InstrumentAlert.GetConditionByCurrentPriceAndAlertPrice(
								getPriceByHistoryType,
								advancedChartAlertsOperationValues.Price);
							alertConditionEvaluator.condition = (conditionByCurrentPriceAndAlertPrice != null)
								? (com.TalnoNor.Trading.Alerts.AlertCondition)conditionByCurrentPriceAndAlertPrice
								: instrumentAlert.Settings.GetCondition();

							// The condition check runs on a pool thread and HandleAlertResult runs
							// as its continuation; both share the runner that holds the alert and
							// the move arguments.
							Task.Run<bool>(alertConditionEvaluator.EvaluateAlertCondition)
								.ContinueWith(alertCallbackRunner.HandleAlertResult);
						}
						break;
					}
			}
		}

		/// <summary>
		/// Fills each unset field from the panel (account, instrument description, product type,
		/// quantity, expiration) and always overwrites time in force, before showing the parameters
		/// in a ticket form.
		/// </summary>
		private void TradeViaOe(Instruments2.OrderParameters placeOrderParams)
		{
			try
			{
				if (placeOrderParams.GetAccount() == null)
					placeOrderParams.SetAccount(Account);
				if(placeOrderParams.GetInstrument()==null)
					placeOrderParams.SetInstrument(Instrument?.InstrumentDescription);
				if (placeOrderParams.GetProductType() == null)
				{
					var productType = _orderEntry.SelectedProductType;
					placeOrderParams.SetProductType(productType);
				}
				if (placeOrderParams.GetQuantity() == null)
				{
					// When quantities are not counted in lots, the default is divided by the lot
					// size: a default of 500 with lot size 100 gives 5.
					var defQty = tradingSettings.DefaultQuantity;
					if ((!global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots) && (Instrument!=null))
						defQty = tradingSettings.DefaultQuantity / (decimal)Instrument.LotSize;
					placeOrderParams.SetQuantity((double)defQty);
				}
				if (placeOrderParams.GetExpireTime() == null)
				{
					var dt = tradingSettings.ExpirationDate;
					placeOrderParams.SetExpirationDate((DateTime?)dt);
				}
				placeOrderParams.SetTimeInForce(tradingSettings.TimeInForce);
				HistoryRequests2.OrderTriggerState parentOrder = placeOrderParams.GetSlTpHolder();
				// Attached stop and limit offsets are turned into absolute prices around the
				// order's stop price, or its price when no stop price is set; this is skipped in
				// simple mode or when the holder has no prices.
				if ((parentOrder != null) && (!parentOrder.HasNoPrices) &&(!com.TalnoNor.Trading.util.Utils.IsSimpleMode()))
				{
					// belongByOco is true only for side 10000 and is passed to every price
					// calculation below.
					var belongByOco = placeOrderParams.GetSide() == 10000;
					var price = placeOrderParams.GetStopPrice() ?? placeOrderParams.GetPrice().Value;

					// A clone is changed so the request's own holder keeps its original offsets.
					var newCommand = (HistoryRequests2.OrderTriggerState)parentOrder.Clone();
					// The sides are set to Price because the copied values are absolute prices
					// now, not offsets.
					newCommand.StopTriggerType = global::App.Alerts.OffsetType.Price;
					newCommand.LimitTriggerType = global::App.Alerts.OffsetType.Price;

					if (!parentOrder.IsStopPriceUnset)
					{
						newCommand.StopPrice = global::Pricing.PriceCalculator.CalculatePositionSlTp(Instrument,belongByOco,
							true, price, parentOrder.StopPrice, parentOrder.StopTriggerType);
					}
					if (!parentOrder.IsLimitPriceUnset)
					{
						newCommand.LimitPrice = global::Pricing.PriceCalculator.CalculateLimitPrice(Instrument,belongByOco,
							price, parentOrder.StopPrice, parentOrder.LimitPrice, parentOrder.StopTriggerType);
					}
					if (!parentOrder.IsTrailingPriceUnset)
					{
						newCommand.TrailingPrice = global::Pricing.PriceCalculator.CalculatePositionSlTp(Instrument, belongByOco,
							false, price, parentOrder.TrailingPrice, parentOrder.LimitTriggerType);
					}
					placeOrderParams.SetSlTp(newCommand);
				}

				// A new ticket form is built only when none exists or it has no order entry
				// control; otherwise the open form just receives the new parameters.
				if (orderEntryForm==null || orderEntryForm.OrderEntryControl==null)
				{
					orderEntryForm = new AdvancedOrderEntryPanel(global::Charting.AppContext.Instance, null, false, false);
					if (!orderEntryForm.HasSavedSettings)
						orderEntryForm.SaveDeafaultSettings(true);
					orderEntryForm.StartPosition = FormStartPosition.CenterScreen;
					orderEntryForm.populate();
					orderEntryForm.OrderEntryControl.ApplyParams(placeOrderParams);
					// CancelRequested is wired to OnOeFormClosed so cancelling tears the form
					// down; the form is then set to neither dock nor float, marked as a ticket and
					// owned by this panel before it is shown.
					orderEntryForm.OrderEntryControl.CancelRequested+=OnOeFormClosed;
					orderEntryForm.AllowDock=orderEntryForm.AllowFloat=orderEntryForm.IsInitialized=false;
					orderEntryForm.IsTicket = true;
					orderEntryForm.Owner = this;
					TalnoNor.Workspaces.WorkspaceManager.Instance.ShowForm(orderEntryForm, true, true);
				}
				else
					orderEntryForm.OrderEntryControl.ApplyParams(placeOrderParams);
			}
			catch (Exception sdw) {
				// Any failure while filling parameters or building the form is logged and the
				// request is dropped.
				com.TalnoNor.Trading.util.Utils.LogException(sdw, "AdvancedChartPanel::TradeViaOe");
			}
		}

		/// <summary>
		/// Unsubscribes before destroying and closing the form, then clears the field so the next
		/// ticket request builds a new form.
		/// </summary>
		void OnOeFormClosed() {
			orderEntryForm.OrderEntryControl.CancelRequested -= OnOeFormClosed;
			orderEntryForm.destroy();
			orderEntryForm.Close();
			orderEntryForm = null;
		}
	}
}
