/*
 * Places one order for a group of accounts rather than a single account, on top of the advanced
 * order-entry panel. The group chosen in the group lookup decides the trading account (the first
 * enabled, non-excluded member), the product types (those shared by every member) and the accounts
 * the trade check runs against. Assigning SelectedMamGroup moves a Changed subscription onto the
 * new group; each change pushes the resolved account into the size and SL/TP controls and then
 * rebuilds the layout. UpdateControls stacks the rows from top to bottom, adding each row's height
 * to a running Top, and sizes the panel to the total.
 */
using Bindings2;
using AccountLookup;
using System;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.common;
using System.Drawing;
using System.Collections.Generic;
using com.TalnoNor.Trading.messages;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.dictionary;
using TradeControls.Channel;
using TradeControls.Controls.OrderEntry;
using Instruments2;
using Core2;
using Resources;
using com.TalnoNor.Trading.controls.AdvancedStyle;

using AccountGroup = OrderTypes.AccountGroup;
using ApplicationHost = Charting.UserSession;

namespace OrderEntry
{
    public partial class MamOrderEntryPanel : AdvancedOrderEntry
    {
        /// <summary>
        /// Starts false, so ProcessIsTrading refuses every order until a caller sets it to true.
        /// </summary>
        public bool MamEnabled { get; set; } = false;

        public AccountGroup SelectedMamGroup
        {
            get => selectedMamGroup;
            set
            {
                // The old group is unsubscribed first, so a replaced group can no longer call
                // OnMamGroupChanged. Null is accepted and simply leaves no group subscribed.
                if (selectedMamGroup != null)
                    selectedMamGroup.Changed -= OnMamGroupChanged;

                selectedMamGroup = value;

                if (selectedMamGroup != null)
                    selectedMamGroup.Changed += OnMamGroupChanged;

                // Runs after the field is set because GetAvailableProductTypes reads
                // selectedMamGroup. With null, that method returns an empty list.
                this.RefreshProductTypes();
            }
        }

        public override Account SelectedAccount
        {
            get
            {
                // The account comes from the lookup's first selected group, not from
                // SelectedMamGroup. When nothing is selected or app is null, the method returns
                // null and leaves OrderEntryState.GroupName as it was.
                AccountGroup selectedAccountGroup = mamGroupLookup.SelectedItems?.FirstOrDefault();
                if (selectedAccountGroup == null || app == null)
                    return null;

                // GroupName is cleared on every read and set again only when the group is found
                // below. A group with no member ids therefore leaves it empty.
                OrderEntryState.GroupName = string.Empty;

                string[] userIds = app.AccountGroups.GetGroupAccounts(selectedAccountGroup.ToString());

                Account tradingAccount = null;

                if (userIds != null && userIds.Length > 0)
                {
                    // The group is looked up again by its name in app.AccountGroups, so the
                    // members come from that copy rather than from the lookup item. Example:
                    // members [A disabled, B enabled but excluded, C enabled] give C. If all three
                    // were disabled, the fallback below would give A.
                    AccountGroup selectedGroup = app.AccountGroups.FindGroup(selectedAccountGroup.ToString());

                    if (selectedGroup != null)
                    {
                        // choose first enabled not empty account from selected group
                        tradingAccount = selectedGroup.Accounts?.FirstOrDefault(
                            groupItem => groupItem.LinkedAccount != null &&
                                         groupItem.IsEnabled == true &&
                                         groupItem.IsExcluded == false)?.LinkedAccount;

                        // if there is no one fit account, chose first not empty account regardless enabled or disabled status
                        if (tradingAccount == null)
                            tradingAccount = selectedGroup.Accounts?.FirstOrDefault(groupItem => groupItem.LinkedAccount != null)?.LinkedAccount;

                        // Set even when no member has a linked account, in which case the method
                        // returns null while a group name is recorded.
                        OrderEntryState.GroupName = selectedGroup.ToString();
                    }
                }

                return tradingAccount;
            }
        }

        /// <summary>
        /// Lists the linked accounts of the enabled members of the lookup's selected group, in
        /// member order. IsExcluded is not consulted here. With no selection the list is empty.
        /// ProcessIsTrading checks orders against this list.
        /// </summary>
        private List<Account> SelectedGroupAccounts
        {
            get
            {
                List<Account> accountList = new List<Account>();

                var selectedGroup = mamGroupLookup?.SelectedItems?.FirstOrDefault();
                if (selectedGroup == null)
                    return accountList;

                foreach (var groupItem in selectedGroup.Accounts)
                {
                    if (groupItem.IsEnabled == true)
                        accountList.Add(groupItem.LinkedAccount);
                }

                return accountList;
            }
        }

        public override OrderEntryPanelKind OrderEntryPanelType => OrderEntryPanelKind.SimpleOrderEntryPanel;

        /// <summary>
        /// ctor.
        /// </summary>
        public MamOrderEntryPanel(ApplicationHost app, SessionSettings sessionSettings)
            : base(app, sessionSettings)
        {
            // Created first because the selection handler below and PopulateAccounts both use it.
            mamGroupLookup = new MamGroupLookup();

            IsQuantityLocked = false;
            IsTakeProfitEnabled = true;

            OrderEntryState.SetMamMode(true);

            // The size control works in group mode and shows no margin, matching the empty
            // InitializeMarginInfoControl.
            sizeControl.IsGroupMode = true;
            sizeControl.ShowMargin = false;

            headerLabel.Visible = false;

            quantityTypeControl.Visible = false;

            quantityTypeLabel.Visible = false;

            IsAdvancedQuantityVisible = false;
            IsOrderTypeEnabled = false;

            // Trailing stops are switched off on the stop-loss side of the SL/TP panel for group
            // orders.
            if (_slTpPanel != null)
                _slTpPanel.SlTrailingStopAllowed = false;

            // Any selection change in the lookup calls ApplyAccountChange with an empty list,
            // whatever the new selection is.
            mamGroupLookup.SelectedItemsChanged += (e) => ApplyAccountChange(new List<Account>());
            IsAdvancedExpiryVisible = false;
        }

        /// <summary>
        /// Updates controls.
        /// </summary>
        public override void UpdateControls()
        {
            // вычисляем геометрию компонентов ордер-тикета на основе его текущей ширины

            int BorderOffset = 12;
            int FormTop = 15;
            int InversedInputWidth = 100;
            // The first row sits at 24 px, or at 29 px once the panel is initialized. Each later
            // row advances by Height + VerticalGap = 31.
            int Top = FormTop + 9;

            int FormWidth = this.Width - 3 , threadWidth = this.Width;
            // In read-only mode the width is fixed at 332 for the form and 335 for the buttons
            // panel and the reported size, whatever the control's actual width.
            if (IsOrderEntryReadOnly)
            {
                FormWidth = 332;
                threadWidth = 335;
            }

            FormWidth -= BorderOffset;
            FormWidth -= BorderOffset;
            FormWidth -= InversedInputWidth;
            int RemainingSpace = FormWidth;

            int InputWidth = RemainingSpace;
            if (InputWidth < 100)
                InputWidth = 100;
            else if (InputWidth > 200)
            {
                BorderOffset += (InputWidth - 200) / 2;
                InputWidth = 200;
            }

            // From here the geometry is fixed: labels take 0 px, inputs are 200 px wide and the
            // left margin is 4 px, so InputLeft is 4.
            InversedInputWidth = 0;
            InputWidth = 200;
            BorderOffset = 4;

            int InputLeft = BorderOffset + InversedInputWidth;
            int Height = 25;
            int VerticalGap = 6;


            if (this.IsInitialized)
            {
                Top += 5;
            }


            headerLabel.Bounds = new Rectangle(BorderOffset + 1, Top - 22, InputWidth + InversedInputWidth, 15);
            // The account row is hidden because the trading account comes from the group
            // selection.
            accountLabel.Visible = AccountList.ShowEnabled = false;

            instrumentLabel.Bounds = new Rectangle(BorderOffset, Top, InversedInputWidth, Height);
            symbolSelector.Bounds = new Rectangle(InputLeft, Top, InputWidth, Height);

            Top += Height + VerticalGap;
            instrumentLabel.Visible = symbolSelector.Visible = true;
            // This method only ever disables the symbol selector; it never enables it again.
            if (IsAdvancedDurationVisible == false)
            {
                symbolSelector.Enabled = false;
            }
            sideLabel.Bounds = new Rectangle(BorderOffset, Top, InversedInputWidth, Height);
            // The side row is split into two 100 px halves. With the defaults, sell starts at x =
            // 1 and buy at x = 99; the reversed-order setting swaps them.
            if (!Utils.IsReversedButtonsOrder)
            {
                sellSideCheckBox.Bounds = new Rectangle(InputLeft - 3, Top, InputWidth / 2, Height);
                buySideCheckBox.Bounds = new Rectangle(InputLeft + InputWidth / 2 - 5 , Top, InputWidth / 2, Height);
            }
            else
            {
                sellSideCheckBox.Bounds = new Rectangle(InputLeft + InputWidth / 2 - 5, Top, InputWidth / 2, Height);
                buySideCheckBox.Bounds = new Rectangle(InputLeft - 3, Top, InputWidth / 2, Height);
            }
            
            Top += Height + VerticalGap;

            if (lotsInput != null)
            {
                // The lots input is given the full width and zero height. It lays out its own
                // rows, and its resulting Height then advances Top.
                lotsInput.Bounds = new Rectangle(0, Top, this.Width, 0);
                lotsInput.LayoutControls(true, BorderOffset, InversedInputWidth, InputLeft, InputWidth, Height, VerticalGap);
                Top += lotsInput.Height;
            }

            disclosedHintLabel.Visible = false;
            // The disclosed-quantity row appears only when its label key is not hidden by the
            // localizer, the numeric field is enabled and no position is open.
            if (!Localizer.IsHidden("panel.newOrderEntry.disclosedLabel") && disclosedQtyNumeric.Enabled && !IsPositionOpen)
            {
                disclosedLabel.Visible = disclosedQtyNumeric.Visible = true;

                disclosedLabel.Bounds = new Rectangle(BorderOffset, Top, InversedInputWidth, Height);
                disclosedQtyNumeric.Bounds = new Rectangle(InputLeft, Top, InputWidth, Height);

                Top += Height + VerticalGap;
            }
            else
            {
                disclosedLabel.Visible = disclosedQtyNumeric.Visible = false;

            }

            orderTypeLabel.Bounds = new Rectangle(BorderOffset, Top, InversedInputWidth, Height);
            orderTypeComboBox.Bounds = new Rectangle(InputLeft, Top, InputWidth, Height);
            Top += Height + VerticalGap;

            orderTypeLabel.Visible = orderTypeComboBox.Visible = true;

            bool b1;

            b1 = true;

            // The time-in-force row is always shown and always takes one row.
            tiffButtonList.Visible = b1;
            tifLabel.Visible = b1;

            if(b1)
            {
                tifLabel.Bounds = new Rectangle(BorderOffset, Top , InversedInputWidth, Height);
                tiffButtonList.Bounds = new Rectangle(InputLeft, Top, InputWidth, Height);
                Top += Height + VerticalGap;
            }

            // The product type row appears only while there are pending orders.
            if (HasPendingOrders)
            {
                labelProductType.Visible = productTypeComboBox.Visible = true;
                labelProductType.Bounds = new Rectangle(BorderOffset, Top, InversedInputWidth, Height);
                productTypeComboBox.Bounds = new Rectangle(InputLeft, Top, InputWidth, Height);
                Top += Height + VerticalGap;
            }
            else
            {
                labelProductType.Visible = productTypeComboBox.Visible = false;
            }

            if (orderTypeComboBox.SelectedItem != null)
            {
                // ArrangeParamControls advances Top by ref for whatever order-type parameter rows
                // it places.
                ArrangeParamControls(InversedInputWidth, InputWidth, Height, VerticalGap, BorderOffset, ref Top);
            }
            else
            {
                advancedControlsPanel.Visible = false;
            }

            if (leverageControl != null)
            {
                if (HasLeverages)
                {
                    // The leverage row, when shown, takes one standard row.
                    leverageControl.Bounds = new Rectangle(0, Top, this.Width, Height);
                    leverageControl.LayoutControls(BorderOffset, InversedInputWidth, InputLeft, InputWidth);

                    leverageControl.Visible = true;

                    Top += Height + VerticalGap;
                }
                else
                {
                    leverageControl.Visible = false;
                }
            }

            if (_slTpPanel != null)
            {
                // As with the lots input, the panel is placed with zero height, and its own Height
                // after layout advances Top.
                _slTpPanel.Bounds = new Rectangle(0, Top, this.Width, 0);
                // The SL/TP rows are always laid out in the group entry; trailing stops as the account
                // allows them (isAllowTS), SL and TP as switched on. The stop limits come from the
                // order type's parameters (ApplyControlsParamsTable), not from the layout call.
                _slTpPanel.UpdateControls(isAllowTS, true, IsStopLossEnabled, IsTakeProfitEnabled, BorderOffset, InversedInputWidth, InputLeft, InputWidth, Height, VerticalGap);

                Top += _slTpPanel.Height;
            }
            #region Size Management

            {
                if (sizeControl != null)
                {
                    // The size control is laid out at the full input width of 200 and moves Top
                    // past its rows.
                    sizeControl.ArrangeControls(BorderOffset, ref Top, InversedInputWidth + InputWidth, true);
                }
            }

            #endregion
            // A 16 px gap sits before the 26 px buttons panel, whose width is threadWidth.
            Top += 16;
            buttonsPanel.Bounds = new Rectangle(0, Top, threadWidth, 26);
            if(isLoading)
            {
                buttonsPanel.Visible = false;
                SetLoadingState(true);
            }
            else
            {
                if (IsInitialized)
                {
                    // Once initialized, the place button takes the left half (200 / 2 - 4 = 96
                    // px). This leaves room for the cancel button at x = 4 + 100 + 2 = 106, also
                    // 96 px wide.
                    placeOrderButton.Bounds = new Rectangle(BorderOffset + 1, 0, (InversedInputWidth + InputWidth) / 2 - 4, 26);
                }
                else
                {
                    placeOrderButton.Bounds = new Rectangle(BorderOffset + 1, 0, InputWidth + InversedInputWidth, 26);
                }
                
                buttonsPanel.Visible = true;
                SetLoadingState(false);
            }
            // Top moves past the button row even while the row is hidden for loading.
            Top += Height + VerticalGap;

            //Adding cancel request button;
            if (IsInitialized || (CancelRequestObject != null && !CancelRequestObject.IsCancelled && CancelRequestObject.CanCancel()))
            {
                // Before initialization, the cancel panel covers the buttons panel's bounds and
                // shows the cancel-request text, and it adds one more row to the height.
                if (!IsInitialized)
                {
                    labCancelInfo.Text = Charting.Localization2.Translate("Panels.NewStyleOE.CanCancelRequest");
                }
                labCancelInfo.Bounds = new Rectangle(BorderOffset, 0, InversedInputWidth + InputWidth, 25);
                int controlWidth = (InputWidth + InversedInputWidth) / 2;
                cancelButton.Bounds = new Rectangle(BorderOffset + controlWidth + 2, 0, controlWidth - 4, 26);
                cancelButton.Visible = true;
                cancelPanel.Bounds = buttonsPanel.Bounds;
                cancelPanel.Visible = !IsInitialized;

                Top += !IsInitialized ? Height + VerticalGap : 0;

            }
            else
            {
                cancelPanel.Visible = false;
                cancelButton.Visible = false;
            }

            // The panel's height is the accumulated Top. The size reported to the host adds 2 px
            // to the width and 15 px to the height.
            this.Height = Top;

            RaiseHeightChanged2(new Size(threadWidth+2, Top + 15));
        }

        protected override AdvancedPanelSettings GetAdvancedPanelSettings()
        {
            // Fixed settings for the advanced area: 0 px labels, 100 px inputs, 21 px rows, no
            // drag-to-submit and spinning allowed.
            return new AdvancedPanelSettings
            {
                PanelHeight = 200,
                LeftControlWidth = 0,
                RowHeight = 21,
                RightControlWidth = 100,
                Top = 0,
                DragToSubmit = false,
                AllowSpin = true
            };
        }

        public override void PopulateAccounts()
        {
            // Fills the lookup with the groups that app.AccountGroups reports as available.
            mamGroupLookup.AddItems(app.AccountGroups.GetAvailableGroups(), true, null, true);
        }

        /// <summary>
        /// Overrides the base initialization with no action.
        /// </summary>
        protected override void InitializeMarginInfoControl()
        {
        }

        public override void SetPlacedFrom()
        {
            // Orders from this panel are marked as placed from MAM_OE.
            OrderEntryState.SetPlacedFrom(PlacedFrom.MAM_OE);
        }

        protected override List<ProductType> GetAvailableProductTypes()
        {
            // Reads selectedMamGroup rather than the lookup. A missing group or a group without
            // members yields an empty list.
            if (selectedMamGroup == null || selectedMamGroup.Accounts.Count == 0)
                return new List<ProductType>();

            List<ProductType> productTypes = RiskPlan.GetAvailableProductTypes(selectedMamGroup.Accounts[0].LinkedAccount, OrderEntryState.Instrument);

            if (selectedMamGroup.Accounts.Count == 1)
                return productTypes;

            // Keeps only the types every member allows. Example: members offering {A,B,C}, {B,C,D}
            // and {C} leave {C}.
            for (int i = 1; i < selectedMamGroup.Accounts.Count; i++)
            {
                List<ProductType> productTypesOther = RiskPlan.GetAvailableProductTypes(selectedMamGroup.Accounts[i].LinkedAccount, OrderEntryState.Instrument);

                for (int j = 0; j < productTypes.Count; j++)
                {
                    if (!productTypesOther.Contains(productTypes[j]))
                    {
                        productTypes.RemoveAt(j);
                        // Stepping j back after RemoveAt makes sure the element that shifts into
                        // slot j is checked too.
                        j--;
                    }
                }
            }

            // When the members share no product type at all, the full cached product type list (the
            // types the risk plans switch on) is offered instead of an empty one.
            if (productTypes.Count == 0)
            {
                return global::Charting.UserSession.Current.DCache.ProductTypes;
            }

            return productTypes;
        }

        protected override void ApplyControlsParamsTable(Dictionary<string, ControlParameter> controlsParams, DefaultValueUpdate updateToDefaultValue)
        {
            base.ApplyControlsParamsTable(controlsParams, updateToDefaultValue);

            // Read after the base call so the recorded decimal places match the parameters just
            // applied. SetMamLotRange passes this value on to ValidateMamLots.
            lotsInputMode = lotsInput.DecimalPlaces;
        }

        protected override TradeHistory.TradeAccessResult ProcessIsTrading()
        {
            // When this flag is not set, trading is refused and the refusal is shown. Otherwise the
            // order is checked against the enabled accounts of the selected group.
            if (!MamEnabled)
            {
                // The refusal is shown through ApplyAllowedState before the same result is
                // returned.
                TradeHistory.TradeAccessResult accounts = TradeHistory.TradeAccessResult.Create("MAM trading not allowed");
                ApplyAllowedState(accounts);
                return accounts;
            }

            // Only enabled members of the lookup's selected group are passed to the check.
            return CheckOrderAllowed(SelectedSymbol, SelectedGroupAccounts);
        }

        protected override void Dispose(bool disposing)
        {
            if (selectedMamGroup != null)
            {
                // Detaching the handler stops a group that outlives the panel from holding it
                // through the event and calling into it after disposal.
                selectedMamGroup.Changed -= OnMamGroupChanged;
            }

            base.Dispose(disposing);
        }

        internal void SetMamLotRange(double minMamLots, double maxMamLots)
        {
            // Converts the stop-loss value to lots. It divides by 1 when quantities are already in
            // lots or no symbol is selected, and otherwise by the symbol's lot size. Example: 5000
            // with a lot size of 1000 gives 5.
            double varCalLotValue = (double)StopLossValue / (Charting.AppContext.Instance.GetSettings().IsQuantityInLots || SelectedSymbol == null ? 1 : SelectedSymbol.LotSize);

            lotsInput.ValidateMamLots(varCalLotValue, minMamLots, maxMamLots, lotsInputMode);
        }

        /// <summary>
        /// The account is pushed to the size and stop loss controls before the layout is rebuilt,
        /// so the new layout reflects the new account (the stop limits come with the order type's
        /// parameters).
        /// </summary>
        private void OnMamGroupChanged()
        {
            // Reading SelectedAccount also resets OrderEntryState.GroupName from the current
            // lookup selection.
            Account onOrderAccount = this.SelectedAccount; //onOrderAccount if a group is selected

            if (sizeControl != null)
            {
                var t = sizeControl;
                t.Account = onOrderAccount;
            }

            if (_slTpPanel != null)
                _slTpPanel.Account = onOrderAccount;

            // Runs before UpdateControls so the isAllowTS passed to the SL/TP layout matches the
            // new account.
            UpdateIsAllowTS();

            UpdateControls();
        }

        public void SelectMamGroup(AccountGroup mamGroup)
        {
            // The current selection is cleared first, so a null group leaves nothing selected.
            mamGroupLookup.SelectedIndex = -1;

            if (mamGroup == null)
                return;

            mamGroupLookup.SelectedItems = new List<AccountGroup>() { mamGroup };
        }

        /// <summary>
        /// Ignores the groups passed in and always applies an empty account list.
        /// </summary>
        private void OnSelectedGroupsChanged(List<AccountGroup> e) => ApplyAccountChange(new List<Account>());
    }
}
