/*
 * Applies linked-window properties and saved XML settings to the order entry panel, and reacts to
 * user changes of instrument, account, side, product type and time in force. Property lists from a
 * link container or from the XmlSettingsTemplate setter both go through callBack, which updates
 * the account, symbol and view options and then hands the list to the base class and the order
 * parameters panel. Instrument and account changes re-sync the validator, trading tools and info
 * panel, then refill the product type and TIF combos, moving UI work onto the UI thread when
 * called from another thread. Tick, driven from outside, applies a waiting quote and refreshes
 * trading state. Shared fields such as availableProductTypes, isPopulatingTifs and pendingQuote
 * link these steps, so UpdateAvailableProductTypes must run before PopulateProductTypes reads the
 * list it fills.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Localization;
using IOrderEntryView;
using LorbeVik.Cache.Accounts;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using Orders2;
using Calendar;
using Ui2;
using LorbeVik.Utils;
using LorbeVik;
using LorbeVik.Exceptions;
using AppSettings;
using com.TalnoNor.Trading.cache.data;
using LorbeVik.Cache.Messages;

namespace OrderEntry2
{
    /// <summary>
    /// New style order entry panel
    /// </summary>
    [ControlName("AdvancedOE")]
    public partial class NewStyleOrderEntryPanel2 : OrderEntryBase,
        IQuoteListener, ILocalizable, QuickTableControls.ISettingsProvider
    {
        #region Overriden Methods
        /// <summary>
        /// Overriden callback method of ToolWindow object; usually
        /// used by connection container object
        /// </summary>
        /// <param name="properties">properties with which linked object
        /// should be synchronized</param>
        public override void callBack(ArrayList properties)
        {
            // Every step sits in one try block, so an exception from any property stops all later
            // steps, including the base callback, and is only logged.
            try
            {
                // The account is applied only when the value is a string and the accounts combo
                // already exists; other value types are ignored.
                DynProperty itemProp = DynProperty.FindProperty(properties, "Account");
                if (itemProp != null && itemProp.Value is string && accountsList != null)
                {
                    var account = (string)itemProp.Value;
                    accountsList.SelectedItems = account;
                }

                if (orderInfoPanel != null)
                {
                    // The VWAP flag is read only when the info panel exists and is applied only
                    // for a bool value.
                    itemProp = DynProperty.FindProperty(properties, "vwapPanelVisible");
                    if (itemProp != null && itemProp.Value is bool)
                    {
                        orderInfoPanel.VwapPanelVisible = (bool)itemProp.Value;
                    }
                }

                if (tradingTools != null)
                {
                    // Trading tools get the whole list before this panel handles ToAccount, Symbol
                    // and the advanced-controls flag.
                    tradingTools.callBack(properties);
                }

                itemProp = DynProperty.FindProperty(properties, "ToAccount");
                if (itemProp != null && itemProp.Value is string s && toAccountsList != null)
                {
                    // If needed, select To Account with itemProp
                    toAccountsList.SelectedItems = s;
                }

                itemProp = DynProperty.FindProperty(properties, "Symbol");
                // Any non-null Symbol value is turned into text and parsed into symbolSetting; the
                // selector must exist but is not changed here.
                if (itemProp != null && itemProp.Value != null && symbolSelector != null)
                {
                    itemProp.Value.ToString();
                    // If needed, select Symbol with itemProp
                    symbolSetting = Calendar.NumberFormat.Parse(itemProp.Value.ToString());
                }

                itemProp = DynProperty.FindProperty(properties, "Level1PanelVisible");
                // A bool Level1PanelVisible value switches the advanced controls on or off.
                if (itemProp != null && itemProp.Value is bool b)
                {
                    ShowAdvancedControls = b;
                }

                // The base callback and the order parameters panel run only for a non-null list,
                // after this panel's own properties are applied.
                if (properties != null)
                {
                    base.callBack(properties);
                }

                if (properties != null)
                {
                    orderParamsPanel.ApplyProperties(properties);
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e, "NewStyleOrderEntryPanel::callBack");
            }
        }

        /// <summary>
        /// Xml settings template
        /// </summary>
        public virtual XmlElement XmlSettingsTemplate
        {
            get
            {
                // A new element is built on each read, in the shared application document, so
                // callers get a fresh snapshot each time.
                var ret = AppPaths.XmlDocumentFactory.Document.CreateElement("NewStyleOrderEntryPanel");

                try
                {
                    for (var i = 0; i < Properties.Count; i++)
                    {
                        var prop = (DynProperty)Properties[i];
                        // Only properties in the "property.hidden" group are saved, and Account,
                        // ToAccount and Symbol are left out, so applying the template later
                        // through the setter does not change the account or symbol selection.
                        if (prop.Group == "property.hidden" && prop.Name != "Account" && prop.Name != "ToAccount" && prop.Name != "Symbol")
                        {
                            // ImportNode with deep set to true copies the property XML and its
                            // children into the shared document so it can be appended to the
                            // result element.
                            ret.AppendChild(AppPaths.XmlDocumentFactory.Document.ImportNode(prop.ToXml(), true));
                        }
                    }
                }
                catch (Exception e)
                {
                    Utils.LogException(e, "NewStyleOrderEntryPanel::XmlSettingsTemplate(get)");
                }

                // If an error stops the loop, the element is returned with the properties appended
                // up to that point.
                return ret;
            }
            set
            {
                try
                {
					var be = new ArrayList();
					// Only element children named "property" become DynProperty objects; text,
					// comments and other elements are skipped.
					for (var i = 0; i < value.ChildNodes.Count; i++)
					{
						if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "property")
						{
							be.Add(new DynProperty(value.ChildNodes[i]));
						}
					}

					// The parsed list takes the same path as a link update, so a template with no
					// properties still reaches the base callback and the parameters panel with an
					// empty list.
					callBack(be);
				}
				catch (Exception e)
                {
                    Utils.LogException(e, "NewStyleOrderEntryPanel::XmlSettingsTemplate(set)");
                }
            }
        }

        /// <summary>
        /// returns current instrument, overriden from TradeControl
        /// </summary>
        /// <returns></returns>
        public override Instrument2 GetInstrument()
        {
            // Reads the selector each time, so this is null while no instrument is chosen.
            return SelectedSymbol;
        }

        /// <summary>
        /// returns current account, overriden from TradeControl
        /// </summary>
        /// <returns></returns>
        public override Account GetAccount()
        {
            // Returns the account cached by ApplyAccountChange, not a fresh read of the accounts
            // combo.
            return currentAccount;
        }

        /// <summary>
        /// Refreshes the lots description of the quantity controls
        /// </summary>
        public void RefreshLotDescription()
        {
            // Controls are updated first; the quantity description and lots indicator are then set
            // from the current user's ShowLots setting.
            UpdateControls();

            // Force to show Quantity when in Lots mode
            orderParamsPanel.QuantityField.ValueDescription = AppContext2.AppContext.CurrentUser().GetSettings().ShowLots
                ? Localization.Localizer.GetString("general.trading.lots")
                : null;

            // A null unit clears the indicator text when lots mode is off.
            lotsIndicator.SetUnits(AppContext2.AppContext.CurrentUser().GetSettings().ShowLots
                ? Localization.Localizer.GetString("general.trading.lots")
                : null);

            InitializeMarginInfoControlState();
        }

        /// <summary>
        /// Initializes the state of the margin info control
        /// </summary>
        public virtual void InitializeMarginInfoControlState()
        {
            // The option is read for the "en" locale and must equal the exact string "true"; any
            // other value leaves ShowAllPositions unchanged rather than setting it false.
            if (marginInfoControl != null && Localization.Localizer.GetOption("panel.newOrderEntry.menu.view.InfoBlockModeShowAllTime", "en") == "true")
            {
                // set current "show all positions" mode from Settings.xml
                marginInfoControl.ShowAllPositions = true;
            }

        }

        /// <summary>
        /// Recalculates the order total
        /// </summary>
        public virtual void RecalculateTotal()
        {
            // this is stub for enhanced OE panel; original functionality switched off
        }

        /// <summary>
        /// Timer callback which should be periodically called every second
        /// to refresh some values on form. Really such timer which calls
        /// this function periodically is located in containing TradeForm
        /// object.
        /// </summary>
        public virtual void Tick()
        {
            // Only the quote waiting at tick time is applied, and the field is cleared afterwards
            // so the same quote is not applied twice.
            if (pendingQuote != null)
            {
                newQuoteAction(pendingQuote);
                pendingQuote = null;
            }

            if (tradingTools != null)
            {
                tradingTools.OnTimerTick();
            }

            ValidateDisclosedQuantity();

            // Fix for AU-11047
            if (SelectedSymbol != null)
            {
                // Trading state is checked on every tick against orderAccounts, the snapshot taken
                // in ApplyAccountChange, and only while a symbol is selected.
                ProcessIsTrading(SelectedSymbol, orderAccounts);
            }

            if (orderInfoPanel != null)
            {
                // update OE Order footprints
                orderInfoPanel.UpdateFootprints();
            }

            // Pending updates are processed last, after the quote, tools, validation and
            // footprints have been refreshed.
            ProcessPendingUpdate();
        }

        /// <summary>
        /// Overriden method of TradeForm class
        /// </summary>
        /// <param name="showLots"></param>
        public override void UpdateLots(bool showLots)
        {
            // The flag stays raised for the refresh, interface update and localization; if one of
            // them throws, the flag is not cleared and the stamp is not written.
            isUpdatingLots = true;
            RefreshLotDescription();
            UpdateInterface(InterfaceUpdateKind.general, null);
            Localize();

            isUpdatingLots = false;
            // Records when the last full lots update finished.
            lotsUpdateStamp = Utils.Timestamp;
        }

        /// <summary>
        /// Overriden method of TradeForm class
        /// </summary>
        /// <param name="block"></param>
        public override void BlockControls(bool block)
        {
            // The flag is stored first because UpdateControls reads the panel state to enable or
            // disable controls.
            controlsBlocked = block;
            UpdateControls();
        }

        #endregion Overriden Methods

        #region Properties

        /// <summary>
        /// Whether notifications are enabled
        /// </summary>
        public bool IsNotifyEnabled
        {
            // The property has no state of its own and reads and writes notifySettings directly.
            get { return notifySettings.Enabled; }
            set
            {
                notifySettings.Enabled = value;
            }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Contains no await, so the body runs synchronously on the caller's thread.
        /// </summary>
        private async void StartAsyncRefresh()
        {
            // Skips the control update while the selected account's connection is offline; with no
            // selected account the update always runs.
            if (SelectedAccount != null && SelectedAccount.DataCache.GetConnection().IsOffline())
            {
                return;
            }
            UpdateControls();
        }

        /// <summary>
        /// Currently selected instrument
        /// </summary>
        protected virtual Instrument2 SelectedSymbol
        {
            get
            {
                // Not cached: each read goes to the symbol selector.
                return symbolSelector.Instrument;
            }
        }

        /// <summary>
        /// Handles the change of the selected instrument
        /// </summary>
        /// <param name="sender"></param>
        private void OnInstrumentChanged(object sender)
        {
			try
			{

				// Quotes for the old instrument are dropped before the switch; Subscribe further
				// down registers for the new one.
				UnsubscribeQuotes();

				// Get the updated instrument
				currentInstrument = GetInstrument();

				// Set the instrument type
				InstrumentType = (currentInstrument != null)
					   ? currentInstrument.InstrType
					   : LorbeVik.Cache.Instruments.InstrumentTypeEnum.InstrumentTypeUnknown;

                // Set instrument to validator
                orderValidator.SetInstrument(currentInstrument);

                // The trailing-stop check for stop-loss depends on the instrument, so it is re-run
                // here.
                IsAllowableTS_ForSL();

                if (tradingTools != null)
                {
                    tradingTools.Instrument = currentInstrument;
                }

                // AU-541 Cleans the accumulated custom lots on symbol change.
                if (lastInstrument != null && lastInstrument != SelectedSymbol)
                {
                    // Custom lots are cleared only when moving from an earlier instrument to a
                    // different one; the first selection after load keeps them.
                    customLots.Clear();
                }

                // The general interface update runs before the info panel and subscription change
                // so they see the refreshed layout.
                UpdateInterface(InterfaceUpdateKind.general, null);

                if (orderInfoPanel != null)
                {
                    orderInfoPanel.Instrument = SelectedSymbol;
                }

                Subscribe();

                if (currentInstrument != null)
                {
                    // A non-null instrument passes its description; the null branch passes a typed
                    // null so the same overload is used.
                    RaiseSymbolChanged(currentInstrument?.InstrumentDescription);
                }
                else
                {
                    RaiseSymbolChanged((InstrumentDescription)null);
                }

                RefreshOrderState();

                // Save Instrument
                lastInstrument = SelectedSymbol;

                //Fix ALT orders potantialy crashing the app
                RefreshPanelValues();

				// Unlike Tick, this uses SelectedAccounts straight from the combo, not the
				// orderAccounts snapshot.
				ProcessIsTrading(currentInstrument, SelectedAccounts);

                // Index 4391 Re-populate the Order Types.
                UpdateAvailableProductTypes();

                // The available list is rebuilt first, then the combo is filled on the panel's own
                // thread.
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(PopulateProductTypes));
                }
                else
                {
                    PopulateProductTypes();
                }

                UpdateAssetBalances(SelectedAccount, currentInstrument);

                // AU-13294 - Send Order with GTT TIF causes the TIF selection to change to DAY
                if (ComboHelper.UiThreadControl.InvokeRequired)
                {
                    // The TIF arguments are read back from the validator, which was given the new
                    // instrument earlier in this method.
                    ComboHelper.UiThreadControl.Invoke(new Action(()=> PopulateTifs(orderValidator.GetOrderType(), orderValidator.GetInstrument(), orderValidator.GetAccountName())));
                }
                else
                {
                    PopulateTifs(orderValidator.GetOrderType(), orderValidator.GetInstrument(), orderValidator.GetAccountName());
                }

                if (CounterpartyIsAllowed)
                {
                    // Counterparties are refilled only when the feature is allowed; otherwise the
                    // combo keeps its old items.
                    PopulateCounterparties(counterpartyList, orderValidator.GetInstrument());
                }

                if (ComboHelper.UiThreadControl.InvokeRequired)
                {
                    ComboHelper.UiThreadControl.Invoke(new Action(UpdateControls));
                }
                else
                {
                    UpdateControls();
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e, "NewStyleOrderEntryPanel::OnInstrumentChanged");
			}
        }

        /// <summary>
        /// Refreshes the accounts list
        /// </summary>
        public void RefreshAccountsList()
        {
            // Get List of accounts
            List<Object> accountsObj = GetAccountsListObj();


            // Update the account list
            string SelectedAccountName = accountsList.SelectedItems;

			// The name is chosen in order: pending name, then the current selection, then the
			// default account. Example: with no pending name and "A1" selected, "A1" stays
			// selected after the refill.
			string newAccountName = pendingAccountName;
			if (string.IsNullOrEmpty(newAccountName))
			{
				newAccountName = SelectedAccountName;
			}
            if (string.IsNullOrEmpty(newAccountName))
            {
                newAccountName = Utils.DefaultAccount;
            }

            object acc = null;
            if (!string.IsNullOrEmpty(newAccountName))
            {
                // The lookup may return null, which is then passed as the item to select.
                acc = DataCache.GetAccounts().FindAccount(newAccountName);
            }
            // The combo is cleared and refilled; the pending name is used up even when the account
            // was not found.
            accountsList.AddItemsWithClear(accountsObj, true, acc);
            pendingAccountName = null;
        }

        /// <summary>
        /// Refills the power of attorney combo for the selected account
        /// </summary>
        protected void ResetPowerOfAttorneyCombo()
        {
            // Updated POA combo with Account related Power Of Attorneys
            PopulatePowerOfAttorney(powerOfAttorneyList, SelectedAccount);
        }

        /// <summary>
        /// Refills the received by combo
        /// </summary>
        protected void ResetReceivedByCombo()
        {
            // Updated ReceivedBy combo
            PopulateReceivedBy(receivedByList);
        }

        /// <summary>
        /// Index 27814 - Add Power of Attorney field to trading tickets and blotter.
        /// </summary>
        /// <param name="powerOfAttorneyCombobox"></param>
        /// <param name="account"></param>
        internal static void PopulatePowerOfAttorney(AdvancedComboBox powerOfAttorneyCombobox, Account account)
        {
            // The "None" item with value "-1" is always first, whatever the account has.
            powerOfAttorneyCombobox.Items.Clear();
            powerOfAttorneyCombobox.Items.Add(new Utils.ComboItem(Localization.Localizer.GetString("panel.newOrderEntry.PowerOfAttorney.None"), "-1"));

            foreach (var v in Calendar.ChannelFeatures.GetPowersOfAttorney(account))
            {
                powerOfAttorneyCombobox.Items.Add(new Utils.ComboItem(v.Key, v.Value));
            }
            // The combo is enabled only when there is at least one real power of attorney besides
            // "None", and the selection is always reset to "None".
            powerOfAttorneyCombobox.Enabled = powerOfAttorneyCombobox.Items.Count > 1;
            powerOfAttorneyCombobox.SelectedIndex = 0;
        }

        /// <summary>
        /// Index 27814 - Add Power of Attorney field to trading tickets and blotter.
        /// </summary>
        /// <param name="receivedByCombobox"></param>
        internal static void PopulateReceivedBy(AdvancedComboBox receivedByCombobox)
        {
            // The combo is cleared and refilled with the items in the order ReceivedByFeatures
            // returns them, and the first item is selected.
            receivedByCombobox.Items.Clear();

            foreach (Utils.ComboItem item in Calendar.ReceivedByFeatures.GetItems())
            {
                receivedByCombobox.Items.Add(item);
            }

            receivedByCombobox.SelectedIndex = 0;
        }

        /// <summary>
        /// 15026 - Display Counterparty for the selected symbol
        /// </summary>
        /// <param name="cmbox"></param>
        /// <param name="instr"></param>
        internal static void PopulateCounterparties(AdvancedComboBox cmbox, Instrument2 instr)
        {
            // The combo is cleared first, so pairs, a null instrument or a route with no
            // counterparties all leave it empty.
            cmbox.Items.Clear();
            if (instr == null || instr.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.InstrumentTypePair)
            {
                return;
            }

            // The route is found through the instrument's own data cache; a missing cache or
            // routes list gives null and the early return below.
            var route = ((Calendar.CacheItem)instr).DataCache?.GetRoutes()?.FindRoute(instr.RouteId);
            if (route == null || route.Counterparties.Count == 0)
            {
                return;
            }

            // A blank first item with a null value makes "no counterparty" the default choice.
            cmbox.Items.Add(new Utils.ComboItem(string.Empty, null)); // dummy item
            var comboItems = route.Counterparties.Select(c => new Utils.ComboItem(c, c)).ToList();
            cmbox.Items.AddRange(comboItems);

            cmbox.SelectedIndex = 0;
        }

        /// <summary>
        /// Gets account names
        /// </summary>
        /// <returns></returns>
        protected virtual List<Object> GetAccountsListObj()
        {
            // Names come from accountFilter with a null data cache argument.
            return new List<object>(AccountQueries.GetAccountNames(accountFilter, (DataCache)null, false));
        }

        /// <summary>
        /// Date dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void tiffButtonList_OnSameItemSelected(object sender, EventArgs e)
        {
            // The expire time picker opens only outside PopulateTifs; choosing the same TIF again
            // lets the user pick a new date.
            DateTime dt = ExpireTime;
            if (!isPopulatingTifs)
            {
                OrderEntryBase.PickExpireTime(tifList, ref dt, this.FindForm(), null);
                ExpireTime = dt;
            }
        }

        /// <summary>
        /// Place order button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void placeOrderButton_Click(object sender, EventArgs e)
        {
            // While trading is locked, nothing is sent unless sendWhileLocked is set.
            if (Utils.IsTradingLocked() && !sendWhileLocked)
            {
                return;
            }

            SubmitOrder();

            // The amount selection is cleared and the first counterparty selected after every
            // submit attempt, whatever SubmitOrder did.
            ClearAmountSelection();
            SelectFirstCounterparty();
        }

        /// <summary>
        /// 15026 - Display Counterparty for the selected symbol
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void CounterpartyList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The counterparty is passed to the order processor as the selected item's text, so
            // the blank dummy item sends an empty string.
            OrderProcessor.SetCounterparty(counterpartyList.GetItemText(counterpartyList.SelectedItem, false));
        }

        /// <summary>
        /// Applies the change of the selected account
        /// </summary>
        /// <param name="text"></param>
        private void ApplyAccountChange(string text)

        {
            try
            {
                // unsubscribe from account callback
                if (accountGroup != null)
                {
                    // Delegate equality compares target and method, so this new Action removes the
                    // handler added earlier for the same group.
                    accountGroup.RemoveChangedHandler(new Action(RefreshAccountData));
                }

                // make order immutable by save link to resulted account object
                if (SelectedAccount != null)
                {
                    // The validator keeps the account name as text, so later checks do not depend
                    // on the combo.
                    orderValidator.SetAccountName(SelectedAccount.ToString());
                }
                else
                {
                    orderValidator.SetAccountName(null);
                }

                // These snapshots are what Tick uses when checking whether trading is possible.
                orderAccount = SelectedAccount;
                orderAccounts = SelectedAccounts;

                // if account is not found try to find it in DataCacheContainer
                if (orderAccount == null && !string.IsNullOrEmpty(text))
                {
                    var act = AppContext2.AppContext.CurrentUser().Cache.GetAccountGroups().FindGroup(text);
                    if (act != null)
                    {
                        accountGroup = act;
                        accountGroup.AddChangedHandler(new Action(RefreshAccountData));
                    }
                }

                StartAsyncRefresh();

                RefreshOrderState();
                ResetPowerOfAttorneyCombo();

				// Saved before the events are raised so handlers already see the new account as
				// the last one.
				lastAccount = SelectedAccount;

                RaiseAccountChanged(text);

                // notify that controls has been changed
                if (accountChanged != null && text != null)
                {
                    // The accountChanged delegate is called only for non-null text, while
                    // RaiseAccountChanged above runs in every case.
                    accountChanged(text);
                }

                if (SelectedAccount != null)
                {
                    // The permission names a disabling function, so the result is negated: allowed
                    // means closing positions is turned off.
                    canClosePositions = !SelectedAccount.DataCache.GetPermissions().IsAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", SelectedAccount);
                }
                else
                {
                    // With no selected account, the user-level cache is asked with a null account.
                    canClosePositions = !AppContext2.AppContext.CurrentUser().Cache.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", (Account)null);
                }

                // Buy and sell rights are re-checked for the current symbol against the new
                // account.
                isBuyAllowed = Utils.IsBuyAllowed(SelectedSymbol, SelectedAccount);
                isSellAllowed = Utils.IsSellAllowed(SelectedSymbol, SelectedAccount);

                // This is the value GetAccount returns to other code.
                currentAccount = SelectedAccount;

                if (orderInfoPanel != null)
                {
                    orderInfoPanel.Account = currentAccount;
				}

                IsAllowableTS_ForSL();

                if (ComboHelper.UiThreadControl.InvokeRequired)
                {
                    ComboHelper.UiThreadControl.Invoke(new Action(UpdateControls));
                }
                else
                {
                    UpdateControls();
                }

                UpdateInterface(InterfaceUpdateKind.account);

                // The available list is rebuilt before the combo is filled from it.
                UpdateAvailableProductTypes();			  // Populate product types
                PopulateProductTypes();	// Populate product types

                UpdateAssetBalances(SelectedAccount, currentInstrument);

                if (tradingTools != null)
                {
                    tradingTools.Account = currentAccount;
                }

                if (ComboHelper.UiThreadControl.InvokeRequired)
                {
                    // The TIF list depends on the account, so it is refilled with the validator's
                    // current order type, instrument and account.
                    ComboHelper.UiThreadControl.Invoke(new Action(() => PopulateTifs(orderValidator.GetOrderType(), orderValidator.GetInstrument(), orderValidator.GetAccountName())));
                }
                else
                {
                    PopulateTifs(orderValidator.GetOrderType(), orderValidator.GetInstrument(), orderValidator.GetAccountName());
                }

                // Fix for ALT orders potentially throwing exceptions
                RefreshPanelValues();
            }
            catch (Exception e)
            {
                Utils.LogException(e, "NewStyleOrderEntryPanel::ApplyAccountChange");
            }
        }

		/// <summary>
		/// Populates TIFs list
		/// </summary>
		/// <param name="orderType"></param>
		/// <param name="instrument"></param>
		/// <param name="Account"></param>
		/// <param name="currentTif"></param>
		protected virtual void PopulateTifs(int orderType, Instrument2 instrument, string Account, int? currentTif = null, bool setExpireTime = true)
        {
            // While this flag is set, the TIF change handlers do not open the expire time picker;
            // the finally block clears it even after the early return.
            isPopulatingTifs = true;

			try
			{
				int price = Localization.TifCatalog.GetTif(Utils.DefaultOrderType).Item1;

				// AU-5880 Click FAK then A then S->Go clicking at Send, GTD becomes selected instead of FAK
				price = currentTif ?? Utils.GetDefaultTif(orderType, instrument);

				// The TIF to keep is currentTif or the default for the order type, but an item
				// already selected in the combo wins over both. Example: with 5 selected and
				// currentTif 7, 5 is kept.
				if (tifList.SelectedItem != null)
				{
					price = (int)((Utils.ComboItem)tifList.SelectedItem).value;
				}

				// If the order type is unknown or not allowed for this instrument and account, the
				// list is left empty and the method returns; the finally block still runs, but the
				// Refresh at the end is skipped.
				tifList.Items.Clear();

                var mt = AppContext2.AppContext.CurrentUser().Cache.OrderTypes.Find(orderType);
                if (mt == null || !mt.IsAllowed(new AdvancedOrderParams { Instrument = instrument, Account = SelectedAccount, AutoFill = IsAutoFill }))
                {
                    return;
                }

                // TifValues and TifNames are parallel arrays read at the same index; only TIFs the
                // order processor allows for this instrument and order type are added.
                for (var i = 0; i < Localization.TifCatalog.TifValues.Length; i++)
				{
					var itemValue = Localization.TifCatalog.TifValues[i];
					if (IOrderProcessor.IsTifAllowed(instrument, itemValue, orderType))
					{
                        tifList.Items.Add(new Utils.ComboItem(Localization.Localizer.GetString(Localization.TifCatalog.TifNames[i]), itemValue));
					}
				}

				// SelectValue returns false when the kept TIF is no longer offered, and the first
				// item is then selected.
				if (!ComboHelper.SelectValue(tifList, price) && tifList.Items.Count > 0)
				{
					tifList.SelectedIndex = 0;
				}

				// The expire time is recomputed only when setExpireTime is true and the selected
				// TIF value is 11003 or 11005; other TIFs keep the current ExpireTime.
				if (setExpireTime && tifList.SelectedItem != null && ((int)((Utils.ComboItem)tifList.SelectedItem).value == 11003 || (int)((Utils.ComboItem)tifList.SelectedItem).value == 11005))
				{
					ExpireTime = Utils.GetExpireTime(orderType, Utils.ExpireDateMode, Utils.ExpireTimeOfDay, Utils.ExpireOffset, instrument);
				}
			}
			finally
			{
				isPopulatingTifs = false;
				// The date text is applied after the flag is cleared, so it also reflects an
				// expire time set above.
				ApplyTifDateText(ExpireTime, tifList);
			}

			tifList.Refresh();
        }

        /// <summary>
        /// Populates product types list
        /// </summary>
        protected virtual void PopulateProductTypes()
        {
            // When product types are not allowed, the default type is set on the order processor
            // directly and the combo stays empty.
            productTypeList.Items.Clear();

            //disabled Product Type
            if (!IsProductAllowed)
            {
                //disable comboBox to avoid creation of the order with wrong user input
                OrderProcessor.ProductType = Calendar.NumberFormat.GetDefaultProductType(OrderProcessor.GetInstrument(), SelectedAccount);

                if (ComboHelper.UiThreadControl.InvokeRequired)
                {
                    ComboHelper.UiThreadControl.Invoke(new Action(UpdateControls));
                }
                else
                {
                    UpdateControls();
                }

                return;
            }

            // Reads the list filled by UpdateAvailableProductTypes, so that method must run first.
            var p = GetAvailableProductTypes();
            foreach (var productType in p)
            {
                productTypeList.Items.Add(new Utils.ComboItem(Calendar.NumberFormat.GetProductTypeName(OrderProcessor.GetInstrument(), productType), productType));
            }

            // One type disables the combo with it selected; more than one enables it with the
            // default selected; zero leaves an empty, enabled combo.
            if (p.Count == 1)
            {
                productTypeList.Enabled = false;
                ComboHelper.SelectValue(productTypeList, p[0]);
            }
            else
            {
                productTypeList.Enabled = true;
                ComboHelper.SelectValue(productTypeList, Calendar.NumberFormat.GetDefaultProductType(OrderProcessor.GetInstrument(), SelectedAccount));
            }

            RefreshPanelValues();

            if (ComboHelper.UiThreadControl.InvokeRequired)
            {
                ComboHelper.UiThreadControl.Invoke(new Action(UpdateControls));
            }
            else
            {
                UpdateControls();
            }
        }

        /// <summary>
        /// virtual copy of metod from ITraderControl implementation. Say the last word. Yes it is virtual.
        /// </summary>
        /// <returns></returns>
        protected virtual List<ProductType> GetAvailableProductTypes()
        {
            // Returns the shared field itself, not a copy, so callers see later refills.
            return availableProductTypes;
        }

        /// <summary>
        /// Handles the change of the selected product type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnProductTypeChanged(object sender, EventArgs e)
        {
            // A null selection, as while the combo is being cleared, is ignored.
            if (productTypeList.SelectedItem == null)
            {
                return;
            }

            // The type is pushed to the order processor and trading tools before the account-level
            // interface update and PushParamsToControl read it.
            var productType = (ProductType)((Utils.ComboItem)productTypeList.SelectedItem).value;
            OrderProcessor.ProductType = productType;

            if (tradingTools != null)
            {
                tradingTools.ProductType = productType;
			}

			UpdateInterface(InterfaceUpdateKind.account);
            PushParamsToControl();
        }

        /// <summary>
        /// Gets product types for current account
        /// </summary>
        private void UpdateAvailableProductTypes()
        {
            // The list is cleared first, so with no account, risk plan or instrument it stays
            // empty.
            availableProductTypes.Clear();

            Account curAccount = SelectedAccount;
            var curInstrument = OrderProcessor.GetInstrument();
            if (curAccount == null || curAccount.RiskPlan == null || curInstrument == null)
            {
                return;
            }

            if (curInstrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.InstrumentTypePair)
            {
                // For a pair, the result is the types allowed for every leg: it starts with leg
                // 0's list and drops any type another leg lacks.
                var pi = (curInstrument as IPortfolio).Legs;

                if (pi == null || pi.Count == 0)
                {
                    return;
                }

                var compare = RiskPlan.GetAvailableProductTypes(curAccount, pi[0]);
                for (var i = 1; i < pi.Count; i++)
                {
                    var data = pi[i];
                    var availableProductTypesNew = RiskPlan.GetAvailableProductTypes(curAccount, data);
                    for (var j = 0; j < compare.Count; j++)
                    {
                        // Example: leg 0 gives [A, B, C] and leg 1 gives [A, C]; B is removed and
                        // j is stepped back so C is not skipped, leaving [A, C].
                        if (!availableProductTypesNew.Contains(compare[j]))
                        {
                            compare.RemoveAt(j--);
                        }
                    }
                }
                availableProductTypes.AddRange(compare);

                // Off the UI thread, the view refresh is invoked on the panel's thread and the
                // method returns without running it again here.
                if (this.InvokeRequired)
                {
                    Invoke(new Action(RefreshProductTypesView));
                    return;
                }
                RefreshProductTypesView();
                return;
            }

            // Any instrument that is not a pair uses the risk plan's list for the instrument
            // directly.
            availableProductTypes.AddRange(RiskPlan.GetAvailableProductTypes(curAccount, curInstrument));

            if (this.InvokeRequired)
            {
                Invoke(new Action(RefreshProductTypesView));
                return;
            }

            RefreshProductTypesView();
        }

        /// <summary>
        /// Refills the product types list and refreshes the controls
        /// </summary>
        private void RefreshProductTypesView()
        {
            // PopulateProductTypes already updates the controls; they are updated again here and
            // the panel is then repainted with Update.
            PopulateProductTypes();
            if (ComboHelper.UiThreadControl.InvokeRequired)
            {
                ComboHelper.UiThreadControl.Invoke(new Action(() => UpdateControls()));
            }
            else
            {
                UpdateControls();
            }
            this.Update();
        }

        /// <summary>
        /// Handles the change of the sell side selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSellSideChanged(object sender, EventArgs e)
        {
            // Sell checked gives 10001 and unchecked gives 10000, matching the values the buy
            // handler uses.
            if (sellRadio.Checked)
            {
                Operation = 10001;
            }
            else
            {
                Operation = 10000;
            }

            if (orderInfoPanel != null)
            {
                // IsBuy is read from the buy radio, so both side handlers set the same value.
                orderInfoPanel.Settings.IsBuy = buyRadio.Checked;
            }

            // This local shadows the field and holds the selector's instrument; with no
            // instrument, the tools get a null quote.
            var currentInstrument = SelectedSymbol;
            if (tradingTools != null && currentInstrument != null)
            {
                // tradingTools is checked here as it is a few lines below.
                tradingTools.SetQuote(currentInstrument.LastQuote);
            }
            else if (tradingTools != null)
            {
                tradingTools.SetQuote(null);
            }

            RefreshPanelValues();

            if (tradingTools != null)
            {
                // The tools' side is set after RefreshPanelValues, using the same two values as
                // Operation.
                tradingTools.Side = sellRadio.Checked ? 10001 : 10000;
            }

            // The send button style follows Operation and is repainted at once.
            UpdateButtonStyle(Operation);
            sendButton.Refresh();

            if (orderInfoPanel != null)
            {
                orderInfoPanel.RefreshOrders();
            }

            // Update mandatory fields
            RefreshDependentProperties(null);
        }

        /// <summary>
        /// Handles the change of the buy side selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBuySideChanged(object sender, EventArgs e)
        {
            // Buy checked gives 10000 and unchecked gives 10001.
            if (buyRadio.Checked)
            {
                Operation = 10000;
            }
            else
            {
                Operation = 10001;
            }

            if (orderInfoPanel != null)
            {
                orderInfoPanel.Settings.IsBuy = buyRadio.Checked;
            }

            var currentInstrument = SelectedSymbol;
            if (tradingTools != null && currentInstrument != null)
            {
                tradingTools.SetQuote(currentInstrument.LastQuote);
            }
            else if (tradingTools != null)
            {
                tradingTools.SetQuote(null);
            }

            RefreshPanelValues();

            if (tradingTools != null)
            {
                // The tools' side uses the same two values as Operation.
                tradingTools.Side = buyRadio.Checked ? 10000 : 10001;
            }

            UpdateButtonStyle(Operation);
            sendButton.Refresh();

            // Unlike the sell handler, this also refreshes asset balances, using the field set in
            // OnInstrumentChanged rather than the local read from the selector above.
            UpdateAssetBalances(SelectedAccount, this.currentInstrument);

            if (orderInfoPanel != null)
            {
                orderInfoPanel.RefreshOrders();
            }

            // Update mandatory fields
            RefreshDependentProperties(null);
        }

        /// <summary>
        /// Handles the change of the selected TIF
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void tiffButtonList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null selection, as while PopulateTifs clears the list, is ignored.
            if (tifList.SelectedItem == null)
            {
                return;
            }

            // The chosen TIF value becomes Duration and is copied to the info panel settings.
            Duration = (int)((Utils.ComboItem)tifList.SelectedItem).value;

            if (orderInfoPanel != null)
            {
                orderInfoPanel.Settings.Duration = Duration;
            }

            RefreshPanelValues();

            // As in the same-item handler, the expire time picker opens only outside PopulateTifs.
            DateTime dt = ExpireTime;
            if (!isPopulatingTifs)
            {
                OrderEntryBase.PickExpireTime(tifList, ref dt, this.FindForm(), null);
                ExpireTime = dt;
            }

            // The understanding update is skipped while settings load or when the disclosed label
            // is hidden.
            bool isDisclosedControlState = Localization.Localizer.IsHidden("panel.newOrderEntry.disclosedLabel");
            if (!isLoadingSettings && !isDisclosedControlState)
            {
                UpdateInterface(InterfaceUpdateKind.understanding);
            }

            IsAllowableTS_ForSL();

            UpdateControls();

            if (orderInfoPanel != null)
            {
                orderInfoPanel.RefreshOrders();
            }
        }

        /// <summary>
        /// Gets order types list which must be forbidden
        /// </summary>
        /// <returns></returns>
        protected virtual List<int> GetForbiddenOrderTypes()
        {
            // Returns null, not an empty list.
            return null;
        }

        /// <summary>
        /// Updates color of the Send button
        /// </summary>
        protected virtual void UpdateButtonStyle(int side)
        {
            // Only the values 10000 and 10001 change the style; any other value leaves the current
            // style.
            if (side == 10000)
            {
                sendButton.AdvancedButtonStyle = AdvancedButtonStyle.BuyStyle;
            }
            else if (side == 10001)
            {
                sendButton.AdvancedButtonStyle = AdvancedButtonStyle.SellStyle;
            }
        }
        #endregion Events
    }
}
