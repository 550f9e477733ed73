/*
 * Keeps the advanced order entry form's secondary controls in step with the chosen order type,
 * instrument and account, and reads them back into the shared order state. PopulateTifs and
 * PopulateAdvancedControls rebuild the duration combo and the order-type parameter panel. When the
 * saved parameters belong to the same order type, instrument and account, their values are
 * restored. UpdateInterface builds a parameter table and passes it through
 * ApplyControlsParamsTable to the disclosed quantity box, the SL/TP panel and the quantity input,
 * scaling by lot size in a way that GetDataFromForm reverses when it copies control values into
 * OrderEntryState. Several methods re-post themselves to the UI thread first, and Dispose detaches
 * the handlers the form registered with the session, caches, child controls and main form.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using App.Panels;
using Bindings2;
using Cells;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using Resources;
using Screens;
using TableItems;
using App.Shared;
using OrderParams = OrderTypes.OrderTypeBase;
using OrderTypeFilter = OrderSupport.OrderDialogs;

namespace OrderEntry
{
    /// <summary>
    /// Базовый класс для заявочных форм
    /// </summary>
    [ScreenName("AdvancedOE")]
    public partial class AdvancedOrderEntry : UserControl, IQuoteListener, Views.IOrderEntryView, ILayoutPersistable, ISelectionSource, ICommandHandler<AdvancedComboBoxCommand>, IChartQuantityHost, IPropertyProvider, CellBase, ChartSymbol
    {
        /// <summary>
        /// These codes are compared with the values stored in the duration combo items and with the
        /// OrderTypeId of the selected order type, so they have to be the same numbers those
        /// sources use.
        /// </summary>
        private const int TifGoodTillDate = 11003;
        private const int TifEndOfWeek = 11005;
        private const int TifDay = 10011;
        private const int AonOrderType = 10031;
        private const int TrailingStopOrderType = 10034;

        #region ADDITIONAL CONTROLS
        /// <summary>
        /// Заполнение доступных durations
        /// </summary>
        /// <param name="orderType"></param>
        /// <param name="instrument"></param>
        /// <param name="Account"></param>
        /// <param name="currentTif">tif который проставляем у ордера, нужен для редактирования ордера без сброса времени экспирации</param>
        /// <param name="setExpireTime">Указывает, нужно ли менять время экспирации. По умолчанию всегда нужно. Если мы меняем только Tif, то время менять не нужно.
        /// В остальных случаях время меняется, т.к. при смене инструмента или типа ордера дефолтный Tif может измениться и желательно менять и время экспирации. 
        /// А в случае если мы меняем только Tif, то нам ненужно переустанавливать время.</param>
        protected virtual void PopulateTifs(int orderType, Trading.Orders.IInstrument instrument, string Account, int? currentTif = null, bool setExpireTime = true)
        {
            // Control members may only be touched on the thread that owns the handle, so a call
            // from another thread is re-run synchronously through Invoke with the same arguments,
            // and this call then returns without doing anything.
            if (InvokeRequired)
            {
                // Вызываем метод PopulateTifs в потоке пользовательского интерфейса.
                Invoke(new Action<int, Trading.Orders.IInstrument, string, int?, bool>(PopulateTifs), orderType, instrument, Account, currentTif, setExpireTime);
                return;
            }
            // The flag stays set while the items are cleared and re-added. The finally block
            // clears it even when a step throws or the method returns early for an unavailable
            // order type.
            _updatingTifButtons = true;
            try
            {
                // определяем текущее значение Tif
                int currentTifValue = AppTitles.GetDefaultTifs(Utils.TifSettings).Item1;
                // A passed TIF, used when editing an order, wins over the default for the order
                // type. Both are overridden below by whatever the combo had selected before it is
                // cleared.
                if (currentTif != null)
                {
                    currentTifValue = (int)currentTif;
                }
                else
                {
                    currentTifValue = Utils.GetDefaultTif(orderType, instrument);
                }
                // Example: the combo shows TifDay and currentTif is TifGoodTillDate; TifDay is
                // kept, because this read happens before the Clear that follows.
                if (tiffButtonList.SelectedItem != null)
                {
                    currentTifValue = (int)((Utils.ComboItem)tiffButtonList.SelectedItem).value;
                }

                tiffButtonList.Items.Clear();

                OrderParams ot = global::Charting.UserSession.Current.OrderTypes.GetOrderTypeById(orderType);
                // If the order type is unknown or not available for this instrument, account and
                // destination, the list is left empty. The finally block still runs, but the
                // Refresh at the end is skipped.
                if (ot == null || !ot.IsAvailable(new OrderValidationContext { Request = instrument, TradingAccount = SelectedAccount, Destination = _destination })) return;

                // Добавляем
                for (int z = 0; z < Charting.ActiveTradeManager.TifCodes.Length; z++)
                {
                    // TifCodes and TifNames are parallel arrays, so index z pairs a code with its
                    // display name. Only codes that OrderBuilder allows for this instrument and
                    // order type are added.
                    int Tif = Charting.ActiveTradeManager.TifCodes[z];
                    if (OrderBuilder.IsTifAllowed(instrument, Tif, orderType))
                    {
                        tiffButtonList.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate(Charting.ActiveTradeManager.TifNames[z]), Tif));
                    }
                }
                // If the earlier value is not among the rebuilt items, the first item is selected
                // instead; with no items, nothing is selected.
                if (!ComboBoxHelper.SelectValue(tiffButtonList, currentTifValue) && tiffButtonList.Items.Count > 0)
                {
                    tiffButtonList.SelectedIndex = 0;
                }

                // Expiry is recalculated only when setExpireTime is true and the selected value is
                // TifGoodTillDate or TifEndOfWeek. For other durations, or when only the TIF
                // changes, the current ExpireTime is kept.
                if (setExpireTime)
                {
                    if (tiffButtonList.SelectedItem != null && (
                  (int)((Utils.ComboItem)tiffButtonList.SelectedItem).value == TifGoodTillDate ||
                  (int)((Utils.ComboItem)tiffButtonList.SelectedItem).value == TifEndOfWeek))
                    {
                        ExpireTime = Utils.GetExpireTime(orderType, Utils.CutExpireTimeAtHourEnd, Utils.CutExpireTimeAtEvening, Utils.CutExpireTimeAtMorning, instrument);
                    }
                }
            }
            finally
            {
                _updatingTifButtons = false;
                // Because this sits in finally after the flag is cleared, the dates are appended
                // on every path past the thread check, including a throw.
                AppendTifDatesToCombo(ExpireTime, tiffButtonList);
            }

            tiffButtonList.Refresh();
        }

        /// <summary>
        /// Rebuilds the parameter list for the selected advanced order type and shows it in the
        /// advanced panel. Each property is cloned from the order type with the current validation
        /// context. Values saved for the same order type, instrument and account are copied back,
        /// every value is applied, and the list is sorted before the panel is built. The result
        /// replaces advancedParamList even when the order type has no properties, in which case it
        /// is empty. The SL/TP panel and RefreshPropertyValues receive that same list.
        /// </summary>
        protected virtual void PopulateAdvancedControls()
        {
            OrderParams sQAUB = advancedOrderType;


            var pendingParams = new ArrayList();
            // Received quantity and price are reset on every rebuild, whether or not the order
            // type has properties.
            ReceivedQuantity = null;
            ReceivedPrice = null;
            if (sQAUB != null && sQAUB.Properties.Count > 0)
            {
                OrderValidationContext aProperty = OrderTypeAdvancedParams;
                var layoutSettings = GetAdvancedPanelSettings();
                for (int p = 0; p < sQAUB.Properties.Count; p++)
                {
                    PropertyItem pendingProp = sQAUB.CloneAdvancedParam(((Charting.DynProperty)sQAUB.Properties[p]).Name, aProperty);
                    // Descriptors are looked up only when the panel settings show a banner. The
                    // default settings from GetAdvancedPanelSettings have ShowBanner false, so
                    // only an override of that method turns descriptors on.
                    if (layoutSettings.ShowBanner)
                    {
                        pendingProp.Descriptor = GetParamDescriptor(((Charting.DynProperty)sQAUB.Properties[p]).Name, sQAUB.OrderTypeId);
                    }
                    pendingParams.Add(pendingProp);
                }
                // Saved value, custom state and custom data are copied by property name. A saved
                // property with no matching name is ignored, and a new property with no saved
                // match keeps its cloned default.
                if (MatchesSavedParams(advancedParamSet, sQAUB))
                {
                    foreach (PropertyItem prop in pendingParams)
                    {
                        var savedProp = PropertyItem.Find(advancedParamSet.Legs, prop.Name);
                        if (savedProp != null)
                        {
                            prop.Value = savedProp.Value;
                            prop.CustomState = savedProp.CustomState;
                            prop.CustomData = savedProp.CustomData;
                        }
                    }
                }

                // All values are applied before the sort and before the panel is built, so the
                // controls are created from the final values.
                foreach (PropertyItem prop in pendingParams)
                {
                    ApplyPropertyValue(prop);
                }
                
                pendingParams.Sort(new ControlOrderComparer());
                // The first callback rebuilds the whole panel by calling this same method inside
                // FreezeRefreshList, and UpdateDependentParams is passed as the second callback.
                // The remaining arguments are layout flags and sizes passed as they stand.
                AdvancedLayoutHelper.UpdateValueListControl(advancedControlsPanel, pendingParams, () =>
                        {
                            AdvancedLayoutHelper.FreezeRefreshList(advancedControlsPanel, PopulateAdvancedControls);
                        },
                        UpdateDependentParams,
                        false, true, false, 300, layoutSettings, 8, 0);
            }
            advancedParamList = pendingParams;
            if (_slTpPanel != null)
                _slTpPanel.OrderList = advancedParamList;

            if (sQAUB != null)
                RefreshPropertyValues(sQAUB.OrderTypeId, advancedParamList);
        }

        /// <summary>
        /// Saved parameters are reused only when all of these match: order type id, instrument
        /// description against OrderEntryState.Instrument, and account login against
        /// OrderEntryState.AccountName. Example: values saved for the same order type and
        /// instrument but under another account give false, so the freshly cloned defaults stay.
        /// </summary>
        protected bool MatchesSavedParams(OrderValidationContext savedParams, OrderParams selectedOrderType)
        {
            return savedParams != null
                && savedParams.OrderTypeId == selectedOrderType.OrderTypeId
                && savedParams.Request != null && savedParams.Request.Description == OrderEntryState.Instrument.Description
                && savedParams.TradingAccount != null && savedParams.TradingAccount.AccountLogin == OrderEntryState.AccountName;
        }
        #endregion PopulateADvancedControls

        #region IListenerFor methods

        protected virtual void Subscribe()
        {
            if (SelectedSymbol == null) { return; }
            // After subscribing, the last quote of any validity is pushed through newQuote at
            // once, so the form shows prices without waiting for the next quote.
            SelectedSymbol.SubscribeListener(this, TradeHistory.SubscriptionFlags.QUOTE, TradeHistory.SubscriptionSource.SET, true);
            this.newQuote(SelectedSymbol.GetLastQuote(QuoteValid.ANY));
        }

        /// <summary>
        /// Unsubscribing targets the instrument in OrderEntryState rather than SelectedSymbol, and
        /// does nothing when either the state or its instrument is null.
        /// </summary>
        protected virtual Trading.Orders.IInstrument UnsubscribeTarget => OrderEntryState?.Instrument;
        protected virtual void Unsubscribe() =>
                    UnsubscribeTarget?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.QUOTE, TradeHistory.SubscriptionSource.SET);
        #endregion IListenerFor methods

        protected virtual List<Account> GetAccountsListObj() => commandCache.GetAccountCache().GetFilteredAccounts(false, true, false);

        /// <summary>
        /// Returns an empty list when leverage sorting is off or there is no account, risk plan or
        /// instrument. RefreshProductTypes treats an empty list as "use the default product type".
        /// </summary>
        protected virtual List<ProductType> GetAvailableProductTypes()
        {
            var result = new List<ProductType>();

            var account = SelectedAccount;
            var instrument = OrderEntryState.Instrument;
            if (!Utils.SortAccordingToLeverage || account == null || account.RiskPlan == null || instrument == null)
                return result;

            if (instrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS)
            {
                // For options, only product types available for every leg are kept. Example: leg 0
                // allows A, B and C and leg 1 allows A and C; B is removed and the result is A and
                // C. An empty leg list gives an empty result.
                var instruments = (instrument as MultiLegInstrument).Legs;
                if (instruments == null || instruments.Count == 0)
                    return result;
                var productTypes = RiskPlan.GetAvailableProductTypes(account, instruments[0]);
                for (int i = 1; i < instruments.Count; i++)
                {
                    var container = RiskPlan.GetAvailableProductTypes(account, instruments[i]);
                    for (int j = 0; j < productTypes.Count; j++)
                    {
                        // The j-- after RemoveAt keeps the index on the item that slid into the
                        // removed slot, so no entry is skipped.
                        if (!container.Contains(productTypes[j]))
                            productTypes.RemoveAt(j--);
                    }
                }

                result.AddRange(productTypes);
            }
            else
                result.AddRange(RiskPlan.GetAvailableProductTypes(account, instrument));

            return result;
        }
        protected virtual void UpdateInterface(DefaultValueUpdate updateToDefaultValue)
        {
            try
            {
                // The thread check uses ComboBoxHelper.UiThreadControl, not this control, and the
                // re-posted call runs synchronously.
                if (ComboBoxHelper.UiThreadControl.InvokeRequired)
                {
                    ComboBoxHelper.UiThreadControl.Invoke(new Action<DefaultValueUpdate>(UpdateInterface), updateToDefaultValue);
                    return;
                }
                // A style-only request updates the quantity style and returns without building the
                // parameter table, so limits and values stay untouched.
                if ((updateToDefaultValue & DefaultValueUpdate.UPDATE_ONLY_STYLE) == DefaultValueUpdate.UPDATE_ONLY_STYLE)
                {
                    UpdateQuantityStyle(updateToDefaultValue, true);
                    return;
                }
                // The table is built from the account, instrument, order type and product type
                // held in OrderEntryState, so that state must be current before this runs.
                var controlsParams = CreateParamSettings(OrderEntryState.AccountName, OrderEntryState.Instrument, OrderEntryState.OrderType, OrderEntryState.ProductType);
                ApplyControlsParamsTable(controlsParams, updateToDefaultValue);
            }
            catch (Exception ex)
            {
                // Errors are logged by message only and are not rethrown. Controls updated before
                // the failure keep their new settings.
                Utils.LogError($"OrderEntryBase::UpdateInterface() error: {ex.Message}");
            }
        }

        protected virtual void UpdateIsAllowTS()
        {
            // Falls back to Utils.DefaultProductType when there is no order state or product type.
            // If trailing stops are not allowed for the result, the SL/TP panel's trailing stop
            // flag is switched off so it cannot stay on.
            isAllowTS = IsTrailingStopAllowed(SelectedSymbol, SelectedAccount,
                OrderEntryState?.ProductType ?? Utils.DefaultProductType);
            if (_slTpPanel != null && _slTpPanel.IsSlTrailingStop && (!isAllowTS))
                _slTpPanel.IsSlTrailingStop = false;
        }

        /// <summary>
        /// Sets the quantity input's steps and limits and, when the UPDATE_QUANTITY flag is
        /// present, its value. The value starts from the table default; in lots mode a quick lot
        /// above zero replaces it, otherwise a stored quantity does.
        /// </summary>
        protected void ApplyQuantityParams(Dictionary<string, ControlParameter> controlsParams, DefaultValueUpdate updateToDefaultValue)
        {
            var instrument = SelectedSymbol;

            double quantityValue = (double)controlsParams["Quantity"].noQoute;

            // Если есть валидный текущий квик лот - записываем его в точку
            // (this version's box holds a plain amount: a quick lot is valid while it is above 0)
            if (lotsInput.IsLotsMode && lotsInput.Quantity > 0)
                quantityValue = (double)lotsInput.Quantity;
            // В точке хранится кол-во в лотах, получаем кол-во в единицах и записываем в точку.
            else if (lotsInput.StoredQuantity.HasValue)
            {
                // The stored quantity is in lots; when IsAccountTradable is false it is scaled to
                // units. Example: stored 2 with LotSize 100 gives 200, and GetDataFromForm later
                // divides by LotSize again.
                quantityValue = (double)lotsInput.StoredQuantity.Value;
                if (!IsAccountTradable)
                    quantityValue *= SelectedSymbol.LotSize;
            }

            if (lotsInput.IsLotsMode)
            {
                // In lots mode the step settings come from the operation asset balance. If there
                // is none, the previous steps and limits remain.
                if (operationAssetBalance != null)
                {
                    var asset = operationAssetBalance.Asset;

                    // заполняем контрол.
                    decimal point = (decimal)asset.MinChange;

                    // шаг стрелочек в количестве , которое перескок. обычно на кфд = lot size, для акций =1
                    lotsInput.CountLots = asset.Point;

                    // измнение значения при изменении стрелочками, число которых соответствует кол-ву Lots
                    lotsInput.Step = point;

                    // шаг ввода с клавиатуры
                    lotsInput.LotStep = point;

                    // The smallest enterable amount equals the asset's minimal change, and the
                    // upper bound is int.MaxValue.
                    lotsInput.MinAllowed = point;

                    // предел ввода
                    lotsInput.MaxAllowed = int.MaxValue;
                }
            }
            else
            {
                // иначе обновление кол-ва
                lotsInput.CountLots = controlsParams["Quantity"].PointValue;
                // Outside lots mode, Step comes from the table's max increment, while LotStep
                // comes from CalculateQuantityStep.
                lotsInput.Step = controlsParams["Quantity"].maxIncrement;
                lotsInput.LotStep = CalculateQuantityStep();

                double currentQuantity = 0;
                if (controlsParams.ContainsKey("Quantity"))
                    currentQuantity = (double)controlsParams["Quantity"].noQoute;
                // The asset bounds are derived from the table's default quantity. The table's
                // explicit min and max are then applied only when an instrument is selected.
                lotsInput.UpdateAssetMinMax(instrument, (decimal)currentQuantity);
                if (instrument != null)
                {
                    lotsInput.MinAllowed = controlsParams["Quantity"].minAmount;
                    lotsInput.MaxAllowed = controlsParams["Quantity"].maxAmount;
                }
            }

            // The limits above are updated in every case; the displayed number changes only when
            // the caller asked for a quantity update.
            if ((updateToDefaultValue & DefaultValueUpdate.UPDATE_QUANTITY) == DefaultValueUpdate.UPDATE_QUANTITY)
                AdvancedNumeric.SetNumericValue(lotsInput.GetNumeric(), quantityValue);
        }

        /// <summary>
        /// Expects the table to contain DisclosedQty and Quantity entries, since the dictionary
        /// indexer throws KeyNotFoundException otherwise, and UpdateInterface catches and logs
        /// that. Settings are applied to the disclosed quantity box, then the SL/TP panel, then the
        /// main quantity input, and a recalculation is requested last.
        /// </summary>
        protected virtual void ApplyControlsParamsTable(Dictionary<string, ControlParameter> controlsParams, DefaultValueUpdate updateToDefaultValue)
        {
            var instrument = SelectedSymbol;
            bool disclosedQtyEnabled = controlsParams["DisclosedQty"].visible;

            disclosedQtyNumeric.Enabled = disclosedQtyEnabled;
            // The disclosed quantity box takes its decimal places, increment and bounds from the
            // Quantity entry, so it follows the same limits as the main quantity. Bounds are set
            // only when an instrument is selected.
            disclosedQtyNumeric.DecimalPlaces = (int)controlsParams["Quantity"].PointValue;
            disclosedQtyNumeric.SetIncrement(controlsParams["Quantity"].maxIncrement);
            disclosedQtyNumeric.SetIncrement(CalculateQuantityStep());
            if (instrument != null)
            {
                disclosedQtyNumeric.SetMinimum(controlsParams["Quantity"].minAmount);
                disclosedQtyNumeric.SetMaximum(controlsParams["Quantity"].maxAmount);
            }

            if ((updateToDefaultValue & DefaultValueUpdate.UPDATE_QUANTITY) == DefaultValueUpdate.UPDATE_QUANTITY)
                AdvancedNumeric.SetNumericValue(disclosedQtyNumeric.InnerNumeric, (double)controlsParams["Quantity"].noQoute);

            // The SL/TP panel receives the same table only while it allows SL/TP updates.
            if (_slTpPanel != null && _slTpPanel.IsAllowUpdateSLTP)
                _slTpPanel.ApplyControlsParamsTable(controlsParams, _slTpPanel.GetSlTpHolder());

            ApplyQuantityParams(controlsParams, updateToDefaultValue);

            // Recalculation is requested only after every control has its new limits and values.
            RequestRecalculation(true);
        }

        /// <summary>
        /// Returns the quantity step used for keyboard entry: -1 when the command cache, its data
        /// cache or the order state is missing, 1 when no instrument is set, and otherwise the lot
        /// step for the account, instrument and product type. When IsAccountTradable is false the
        /// step is expressed in units, so it is multiplied by lot size. Example: a lot step of 0.5
        /// with lot size 100 gives 50.
        /// </summary>
        private decimal CalculateQuantityStep()
        {
            if (commandCache == null || commandCache.DCache == null || OrderEntryState == null)
                return -1;

            int lotSize;
            decimal step;
            if (OrderEntryState.Instrument == null)
                step = lotSize = 1;
            else
            {
                step = Trading.Orders.LotLimits.GetLotStep(SelectedAccount, OrderEntryState.Instrument, OrderEntryState.ProductType);
                lotSize = OrderEntryState.Instrument.LotSize;
            }

            if (!IsAccountTradable) // передается в едиинах, умножаем на лот
                step *= lotSize;

            return step;
        }
        protected virtual TradeHistory.TradeAccessResult ProcessIsTrading()
        {
            // Trading access is checked for the selected symbol with a list holding only the
            // selected account.
            return CheckOrderAllowed(SelectedSymbol, new List<Account> { SelectedAccount });
        }

        /// <summary>
        /// Получение настроек с формы ввода
        /// </summary>
        protected virtual void GetDataFromForm()
        {
            try
            {
                var instrument = SelectedSymbol;
                OrderEntryState.Instrument = instrument;

                // The amount is reset before the quantities are read, and Quantity and
                // DisplayAmount then take the values from the controls.
                OrderEntryState.SetAmount(0);
                double quantityBase = (double)lotsInput.Quantity;
                double quantityMarket = (double)disclosedQtyNumeric.GetValue();

                // если квантити контрол показывает не единицы а лоты , то конвертируем лоты в ед.
                if (!IsAccountTradable)
                {
                    // This reverses the scaling in ApplyQuantityParams: when IsAccountTradable is
                    // false, units are divided by lot size. Example: 200 units with LotSize 100
                    // become 2. In lots mode the main quantity is already in lots and is left as
                    // is, but the disclosed amount is always divided.
                    if (!lotsInput.IsLotsMode)
                        quantityBase /= instrument.LotSize;
                    quantityMarket /= instrument.LotSize;
                }

                OrderEntryState.Quantity = quantityBase;

                if (lotsInput != null) 
                    OrderEntryState.SetQuickLot(lotsInput.IsQuickLot);
                lotsInput.KillClickUpdates();

                OrderEntryState.DisplayAmount = quantityMarket;

                // Price comes from the order type's price parameter and StopPrice from the
                // StopPrice entry in the current parameter list. PopulateAdvancedControls must
                // therefore have built that list for the same order type.
                OrderEntryState.Price = advancedOrderType.GetPriceValue(OrderTypeAdvancedParams);
                OrderEntryState.StopPrice = global::OrderTypes.OrderTypeBase.GetPropertyValue(advancedParamList, "StopPrice");


                // For the trailing stop order type, the trailing value is Price converted to ticks
                // from a rounded offset for this instrument, account and side; any other type
                // clears it.
                if (advancedOrderType.OrderTypeId == TrailingStopOrderType)
                {
                    OrderEntryState.TrailingStopPrice = (double?)Utils.TicksFromRoundedOffset(instrument, SelectedAccount, Operation, (decimal)OrderEntryState.Price, true);
                }
                else
                    OrderEntryState.TrailingStopPrice = null;

                // Spread Initialization
                PropertyItem np = PropertyItem.Find(advancedParamList, "controls.SpreadControl.Spread");
                if (np != null)
                {
                    // The spread entry holds the type, and the companion value entry is an object
                    // array of value and measure. Example: an array of 1.5 and 0 gives value 1.5
                    // with measure 0 cast to SpreadMeasure. When the value entry is missing or not
                    // an array, value 0 with the default measure is used.
                    var type = (ManualSpread.SpreadType)(int)np.Value;
                    var measure = default(ManualSpread.SpreadMeasure);
                    double value = 0;

                    np = PropertyItem.Find(advancedParamList, "controls.SpreadControl.SpreadValue");
                    if (np != null && np.Value is object[])
                    {
                        value = (double)((object[])np.Value)[0];
                        measure = (ManualSpread.SpreadMeasure)(int)((object[])np.Value)[1];
                    }
                    OrderEntryState.SetSpread(new ManualSpread(type, measure, value));
                }


                np = PropertyItem.Find(advancedParamList, "panel.newOrderEntry.Counterparty");
                // A counterparty is taken only from a visible entry; a missing or hidden entry
                // sets null.
                if (np != null && np.Group != "property.hidden")
                {
                    OrderEntryState.SetCounterparty(np.Value?.ToString());
                }
                else
                {
                    OrderEntryState.SetCounterparty(null);//null для заполнения default counterappty
                }

                np = PropertyItem.Find(advancedParamList, "panel.newOrderEntry.ReceivedBy");
                if (np != null && np.Group != "property.hidden")
                {
                    // ReceivedBy accepts only a boxed int id. Any other value, a hidden entry or
                    // no entry sets null.
                    if (np.Value is int id)
                        OrderEntryState.SetReceivedBy(id);
                    else
                        OrderEntryState.SetReceivedBy(null);//null для заполнения default broker
                }
                else
                    OrderEntryState.SetReceivedBy(null);//null для заполнения default broker

                np = PropertyItem.Find(advancedParamList, "controls.Manual.Comment");
                // The comment is set only when the entry has a value; otherwise the comment
                // OrderEntryState already held is left unchanged.
                if (np?.Value != null)
                    OrderEntryState.SetComment(np.Value.ToString());
                // With nothing selected in the duration combo, Duration falls back to TifDay.
                Duration = tiffButtonList.SelectedItem != null ? (int)((Utils.ComboItem)tiffButtonList.SelectedItem).value : TifDay;

                if (advancedOrderType != null)
                    OrderEntryState.OrderType = advancedOrderType.OrderTypeId;

                // For AonOrderType the price read above is replaced by the spread price from
                // OrderBuilder for the instrument, side and account. This check runs after
                // OrderType has been set from advancedOrderType.
                if (OrderEntryState.OrderType == AonOrderType)
                    OrderEntryState.Price = OrderBuilder.GetSpreadPrice(OrderEntryState.Instrument,
                        Operation,
                        SelectedAccount,
                        QuoteValid.ASK_BID_SIZE);
                if (_slTpPanel != null)
                    OrderEntryState.SetSlTp(_slTpPanel.GetSlTpHolder());

                OrderEntryState.Legs = advancedParamList;
                OrderEntryState.SetSlTpOffset(SlTpOffset);
                OrderEntryState.SetOrderTag(_tagTextBox.Text);

                // The notify-when-tradable flag comes from the checkbox only when
                // CanTradeOtherSymbol is true, and is null otherwise.
                if (CanTradeOtherSymbol)
                    OrderEntryState.SetNotifyWhenTradable(new bool?(overnightExecutionCheckBox.Checked));
                else
                    OrderEntryState.SetNotifyWhenTradable(null);
            }
            catch (Exception exh)
            {
                // Any failure is logged and swallowed, leaving OrderEntryState filled only up to
                // the failing step.
                Utils.LogException(exh);
            }
        }

        #region ------------------ ADDITIONAL METHODS ----------------
        /// <summary>
        /// Позволяет переопределить значения настроек расширенной панели
        /// </summary>
        protected virtual AdvancedPanelSettings GetAdvancedPanelSettings() 
            => new AdvancedPanelSettings
        {
            LeftControlWidth = 0,
            PanelHeight = 200,
            RowHeight = 21,
            RightControlWidth = LeftControlWidth,
            BannerWidth = LeftControlWidth,
            ShowBanner = false,
            Market = true
        };

        /// <summary>
        /// Перезапись OnHandleCreated с добавлением в него инициализации контролов в потоке.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            // The base handler runs first, so UpdateControls runs after the handle has been
            // created.
            base.OnHandleCreated(e);
            try
            {
                UpdateControls();
            }
            // Если ошибка, то она проявиться в нужном месте в нормальном режиме работы приложения. 
            // Поэтому, игнорируем.
            catch
            {
            }
        }

        /// <summary>
        /// Перезапись OnResize с добавлением в него заморозки перерисовки панели OnResize.
        /// Нужно для того, что бы избежать подергивания контролов при OnResize.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // Layout stays suspended while UpdateControls and ArrangeCareButton move controls, and
            // ResumeLayout(true) then performs the pending layout once.
            this.SuspendLayout();
            base.OnResize(e);
            UpdateControls();
            ArrangeCareButton();
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Detaches this form from quote updates, the session, the instrument cache, the data
        /// caches, child controls and the main form tick, so those sources stop calling into a
        /// disposed control. Child panels are disposed and their fields cleared before base.Dispose
        /// runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Unsubscribe();
            if (CancelRequestObject != null)
            {
                CancelRequestObject.RemoveRefreshHandler(RefreshControlsSafely);
                CancelRequestObject = null;
            }
            if (tiffButtonList != null)
            {
                tiffButtonList.OnSameItemSelected -= tiffButtonList_OnSameItemSelected;
            }
            // PlaceOrderRequested is detached only when IsInitialized is true.
            if (IsInitialized)
                PlaceOrderRequested -= OnOrderParametersConfirmed;
            global::Charting.UserSession.Current.GetInstrumentCache().OnUpdateInstrumentEvent -= OnInstrumentUpdated;
            global::Charting.UserSession.Current.RemoveDataChangedHandler(OnDataChanged);

            if (commandCache != null && commandCache.GetDataCaches() != null)
            {
                // Both RiskPlanChanged and AccountChanged handlers are removed from each data
                // cache.
                foreach (TradeHistory.DataCache2 cache in commandCache.GetDataCaches())
                {
                    cache.RiskPlanChanged -= OnRiskPlanChanged;
                    cache.AccountChanged -= OnAccountUpdated;
                }
            }

            if (spread_Greeks_Urls != null)
                spread_Greeks_Urls.Dispose();
            if (_slTpPanel != null)
            {
                _slTpPanel.OrderParamsChanged -= RaiseUpdateOrderParams;
                _slTpPanel.Dispose();
                _slTpPanel = null;
            }
            if (lotsInput != null)
            {
                lotsInput.InputValidated -= OnSubmitStateChanged;
                lotsInput.Dispose();
                lotsInput = null;
            }
            if (dataSourceControl != null)
                dataSourceControl.StateChanged -= OnRefreshRequested;
            // components is disposed only on an explicit Dispose call, as in the usual Windows
            // Forms pattern.
            if (disposing && components != null)
                components.Dispose();

            roundingLotsProvider?.Dispose();
            roundingLotsProvider = null;

            // commandCache is cleared only after the data cache loop above, which reads it, has
            // finished.
            commandCache = null;

            if (OrderEntryState != null)
            {
                OrderEntryState.GroupConfirmHandler -= ConfirmOrderForAccounts;
                OrderEntryState.GroupOrderHandler -= OrderTypeFilter.ShowOrderDialog;
                OrderEntryState.BusyChanged -= SetControlsBlocked;
            }

            if (_settingsSource != null)
            {
                _settingsSource.GetNotifier().RemoveChangedHandler(ResetInterface);
                _settingsSource = null;
            }

            // Without this, the main form's GUI tick would keep calling FlushPendingUpdates on
            // this control after disposal.
            MainForm.Instance.GuiTick1 -= FlushPendingUpdates;

            base.Dispose(disposing);
        }

        #endregion


        /// <summary>
        /// Creates the SL/TP panel, copies the current side into it, wires its change and layout
        /// callbacks and adds it to Controls. Dispose detaches OrderParamsChanged and disposes this
        /// panel.
        /// </summary>
        protected virtual void InitializeSLTPControl(SltpMode mode)
        {
            this._slTpPanel = new SlTpControl(mode);
            _slTpPanel.Operation = this.Operation;
            _slTpPanel.OrderParamsChanged += RaiseUpdateOrderParams;
            _slTpPanel.LayoutChanged = UpdateControls;
            Controls.Add(_slTpPanel);
        }

        protected void RefreshProductTypes()
        {

            // Unlike PopulateTifs, this re-posts itself with BeginInvoke, so a call from another
            // thread returns before the combo is refilled.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(RefreshProductTypes));
                return;
            }
            productTypeComboBox.Items.Clear();
            var prodTypes = GetAvailableProductTypes();

            // With no product types, or only General (the "no product type" of a plan), the combo stays empty and the state takes the
            // default product type.
            if (prodTypes.Count == 0 || (prodTypes.Count == 1 && prodTypes[0] == ProductType.General))
            {
                // This branch does not raise the order params update; only UpdateControls follows.
                OrderEntryState.ProductType = CachedInstrument.GetDefaultProductType(OrderEntryState.Instrument, SelectedAccount);
                this.UpdateControls();
                return;
            }
            foreach (var pT in prodTypes)
                productTypeComboBox.Items.Add(new Utils.ComboItem(CachedInstrument.GetProductTypeName(OrderEntryState.Instrument, pT), pT));
            // A single product type is shown but locked. With several, the combo is enabled and
            // preselects the default product type for the instrument and account.
            if (prodTypes.Count == 1)
            {
                productTypeComboBox.Enabled = false;
                ComboBoxHelper.SelectValue(productTypeComboBox, prodTypes[0]);
            }
            else
            {
                productTypeComboBox.Enabled = true;
                ComboBoxHelper.SelectValue(productTypeComboBox, CachedInstrument.GetDefaultProductType(OrderEntryState.Instrument, SelectedAccount));
            }
            RaiseUpdateOrderParams();
            this.UpdateControls();

        }

        /// <summary>
        /// Re-posts through BeginInvoke like RefreshProductTypes, sets AvailableLeverages on the
        /// leverage control, then raises the order params update before refreshing the controls.
        /// </summary>
        protected virtual void PopulateLeverages()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(PopulateLeverages));
                return;
            }

            leverageControl.SetLeverages(AvailableLeverages);

            RaiseUpdateOrderParams();

            this.UpdateControls();
        }
    }
}
