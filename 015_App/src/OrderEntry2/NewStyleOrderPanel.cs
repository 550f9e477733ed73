/*
 * Runs an order-entry panel in MAM mode: MamMode is always true, every order is stamped as placed
 * from MamTaskPanel, and product choices are limited to those that every account in the assigned
 * account group's risk plans allows. UpdateControls stacks account, side, symbol, disclosed, order
 * type, quantity and product rows, then the extra, advanced and bracket sections, then the submit
 * bar and a cancel overlay placed on top of it. It sets Height and reports the new size. The
 * account-changed handler and Reinitilize both store the current account selection in
 * lastSelectedAccount and lastSelectedAccounts.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Text;
using com.TalnoNor.Trading.logic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.logic.Rules;
using com.TalnoNor.Trading.controls.AdvancedStyle.FancyPanels;
using System.Web;

namespace OrderEntry2
{
    public partial class NewStyleOrderPanel : NewStyleOrderEntryPanel2
    {
        public override bool IsMamDisableTrading
        {
			get { return mamDisableTrading; }
			set { mamDisableTrading = value; }
		}

		/// <summary>
		/// Always true, and the setter ignores the value it is given.
		/// </summary>
		public override bool MamMode
        {
			get { return true; }
			set { }
		}

        /// <summary>
        /// Setting the group refills the product combo straight away, so its choices always match
        /// the latest group.
        /// </summary>
        public Calendar.AccountGroup ProductSource
        {
            set 
            {
                productSource = value;
                PopulateProductTypes();
            }
        }

        internal override bool CounterpartyIsAllowed => counterpartyAllowed;

        public NewStyleOrderPanel(DataCache app, SessionSettings sessionSettings)
            : base(app, sessionSettings) 
        {
            IsNotifyEnabled = false;
            // Account changes are routed to OnAccountChanged so that the last selection is
            // recorded.
            accountSelector.AccountChanged += new Localization.AccountChangedHandler(OnAccountChanged);
            bracketsPanel.CompactMode = true;

            isMamPanel = true;

            titleLabel.Visible = false;
            priceInput.Visible = false;
            priceLabel.Visible = false;
            exchangeInput.Visible = false;
            stopPriceInput.Visible = false;
            stopPriceLabel.Visible = false;

            // The border and header are only changed when their panels exist.
            if (advancedOptionsPanel != null)
            {
                advancedOptionsPanel.ShowBorder = false;
            }
            if (bracketsPanel != null)
            {
                bracketsPanel.ShowHeader = false;
            }
        }
        /// <summary>
        /// Uses the same top-down cursor as the compact panel but with a 200 px column at x = 4 and
        /// rows that move the cursor 25 + 6 = 31 px. The cursor starts at 15 + 9 = 24, or 29 when
        /// ControlsActive is true. The title label sits 22 px above the cursor, at y = 2 or 7.
        /// </summary>
        public override void UpdateControls()
        {
            durationLabel.Visible = false; durationInput.Visible = false;

            int _LeftWidth = 12;
            int _FeildLocationY = 15;
            int _WidthLeftColumn = 100;
            int _LocationY = _FeildLocationY;
            _LocationY += 9;



            int _Width = Width - 3;
            int _Height = Width;
            if (IsPanelActive == true)
            {
                _Width = 332;
                _Height = 335;
            }
            _Width = _Width - _LeftWidth;
            _Width = _Width - _LeftWidth;
            _Width = _Width - _WidthLeftColumn;


            int _RightWidth = _Width;
            if (_RightWidth < 100)
            {
                _RightWidth = 100;
            }
            else if (_RightWidth > 200)
            {
                _LeftWidth += ((_RightWidth - 200) / 2);
                _RightWidth = 200;
            }

            _WidthLeftColumn = 0;
            _RightWidth = 200;
            _LeftWidth = 4;

            int _XGrid = _LeftWidth + _WidthLeftColumn;
            int _HeightGrid = 25;
            int _AdditionalSpace = 6;
            if (ControlsActive == true)
            {
                _LocationY += 5;
            }

            titleLabel.Bounds = new Rectangle(_LeftWidth + 1, _LocationY - 22, _RightWidth + _WidthLeftColumn, 15);
            accountPanelLabel.Visible = accountSelector.Visible = false;

            accountLabel.Bounds = new Rectangle(_LeftWidth, _LocationY, _WidthLeftColumn, _HeightGrid);
            accountInput.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, _HeightGrid);
            _LocationY += (_HeightGrid + _AdditionalSpace);
            accountLabel.Visible = accountInput.Visible = true;
            if (accountLocked == true) { accountInput.Enabled = false; }

            sideLabel.Bounds = new Rectangle(_LeftWidth, _LocationY, _WidthLeftColumn, _HeightGrid);
            // Left to right, buy spans x 1 to 100 (4 - 3, width 100) and sell starts at x = 99 (4
            // + 100 - 5). Right-to-left swaps the two positions.
            if (Utils.IsRightToLeft == false)
            {
                buySideButton.Bounds = new Rectangle(_XGrid - 3, _LocationY, _RightWidth / 2, _HeightGrid);
                sellSideButton.Bounds = new Rectangle(_XGrid + (_RightWidth / 2) - 5, _LocationY, _RightWidth / 2, _HeightGrid);
            }
            else
            {
                buySideButton.Bounds = new Rectangle(_XGrid + (_RightWidth / 2) - 5, _LocationY, _RightWidth / 2, _HeightGrid);
                sellSideButton.Bounds = new Rectangle(_XGrid - 3, _LocationY, _RightWidth / 2, _HeightGrid);
            }
            _LocationY += (_HeightGrid + _AdditionalSpace);

            symbolLabel.Bounds = new Rectangle(_LeftWidth, _LocationY, _WidthLeftColumn, _HeightGrid);
            symbolInput.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, symbolInput.Height);
            _LocationY += (_HeightGrid + _AdditionalSpace);

            productSeparator.Visible = false;


            // The disclosed row needs its localizer key not to be hidden and the input to be
            // enabled; otherwise it takes no space.
            if (Localization.Localizer.IsHidden("panel.newOrderEntry.disclosedLabel") == false && disclosedInput.Enabled == true)
            {
                disclosedLabel.Visible = disclosedInput.Visible = true;
                disclosedLabel.Bounds = new Rectangle(_LeftWidth, _LocationY, _WidthLeftColumn, _HeightGrid);
                disclosedInput.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, _HeightGrid);
                _LocationY += (_HeightGrid + _AdditionalSpace);
            }
            else
            {
                disclosedLabel.Visible = disclosedInput.Visible = false;
            }

            orderTypeLabel.Bounds = new Rectangle(_LeftWidth, _LocationY, _WidthLeftColumn, _HeightGrid);
            
            orderTypeCombo.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, _HeightGrid);
            _LocationY += (_HeightGrid + _AdditionalSpace);

            orderTypeLabel.Visible = orderTypeCombo.Visible = true;

            bool lb_SizeEnabled = true;
            quantityInput.Visible = lb_SizeEnabled;
            quantityLabel.Visible = lb_SizeEnabled;
            if (lb_SizeEnabled == true)
            {
                quantityLabel.Bounds = new Rectangle(_LeftWidth, _LocationY, _WidthLeftColumn, _HeightGrid);

                quantityInput.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, _HeightGrid);
                _LocationY += (_HeightGrid + _AdditionalSpace);
            }

            if (IsProductAllowed == true)
            {
                productTypeLabel.Visible = productTypeCombo.Visible = true;
                productTypeLabel.Bounds = new Rectangle(_LeftWidth, _LocationY, _WidthLeftColumn, _HeightGrid);

                productTypeCombo.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, _HeightGrid);
                _LocationY += (_HeightGrid + _AdditionalSpace);
            }
            else
            {
                productTypeLabel.Visible = productTypeCombo.Visible = false;
            }

            // With an order type selected, LayoutExtraControls places the extra controls and moves
            // the cursor by ref. Without one, the extra panel goes back to extraControlsLocation
            // and the cursor does not move.
            if (orderTypeCombo.SelectedItem != null)
            {
                LayoutExtraControls(_WidthLeftColumn, _RightWidth, _HeightGrid, _AdditionalSpace, _LeftWidth, ref _LocationY);
            }
            else
            {
                extraControlsPanel.Location = extraControlsLocation;
            }


            if (advancedOptionsPanel != null)
            {
                advancedOptionsPanel.Bounds = new Rectangle(0, _LocationY, Width, 0);
                advancedOptionsPanel.UpdateControls(takeProfitEnabled, OrderEntryEnabled, stopLossEnabled, trailingEnabled, _LeftWidth, _WidthLeftColumn, _XGrid, _RightWidth, _HeightGrid, _AdditionalSpace);
                _LocationY += advancedOptionsPanel.Height;
            }

            int _WidthGrid;

            if (bracketsPanel != null)
            {
                _WidthGrid = (_WidthLeftColumn + _RightWidth);
                bool lb_BracketsEnabled = true;
                int m_nLeft2 = 0;

                int m_nWidht2 = 0;

                m_nLeft2 = _LeftWidth;
                m_nWidht2 = _RightWidth;


                // The brackets panel moves the cursor by ref, and it is given a left of 4 and
                // widths of 200 for both the column and the grid.
                bracketsPanel.UpdateLayout(m_nLeft2, ref _LocationY, m_nWidht2, _WidthGrid, _LeftWidth, lb_BracketsEnabled);
            }

            UpdateBackground();
            _LocationY += 2;
            // The submit bar is placed 2 px below the last section, 26 px tall and _Height wide.
            submitPanel.Bounds = new Rectangle(0, _LocationY, _Height, 26);

            // Hiding the submit bar also suspends its hotkeys, and showing it resumes them. The
            // cursor still moves 31 px afterwards, so the row's space is kept even while the bar
            // is hidden.
            if (hideSubmitPanel == true)
            {
                submitPanel.Visible = false;
                if (submitHotkeys != null) { submitHotkeys.Suspend(); }
            }
            else
            {
                // When ControlsActive is true, the submit button takes half the column: 200 / 2 -
                // 4 = 96 px.
                if (ControlsActive == true)
                {
                    submitButton.Bounds = new Rectangle(_LeftWidth + 1, 0, (_WidthLeftColumn + _RightWidth) / 2 - 4, 26);
                }
                else
                {
                    submitButton.Bounds = new Rectangle(_LeftWidth + 1, 0, _RightWidth + _WidthLeftColumn, 26);
                }
                submitPanel.Visible = true;
                if (submitHotkeys != null) { submitHotkeys.Resume(); }
            }
            _LocationY += (_HeightGrid + _AdditionalSpace);

            // The condition is read the same way as in the compact panel: a cancel in progress, or
            // a pending request that can still be cancelled.
            if (cancelInProgress == true || CancelRequestObject != null && CancelRequestObject.IsProcessed == false && CancelRequestObject.CanCancel() == true)
            {
                if (cancelInProgress == false)
                {
                    cancelRequestLabel.Text = Localization.Localizer.GetString("Panels.NewStyleOE.CanCancelRequest");
                }
                cancelRequestLabel.Bounds = new Rectangle(_LeftWidth, 0, _WidthLeftColumn + _RightWidth, 25);

                // tmpW = 100, so the cancel button starts at 4 + 100 + 2 = 106 and is 96 px wide,
                // which matches the half-width submit button beside it.
                int tmpW = (_RightWidth + _WidthLeftColumn) / 2;
                cancelRequestButton.Bounds = new Rectangle(_LeftWidth + tmpW + 2, 0, tmpW - 4, 26);

                cancelRequestButton.Visible = true;
                // The overlay takes the submit bar's bounds, so it covers that bar rather than
                // adding a row of its own, although the cursor still moves 31 px when the overlay
                // is shown.
                cancelRequestPanel.Bounds = submitPanel.Bounds;
                cancelRequestPanel.Visible = !cancelInProgress;
                _LocationY += (cancelInProgress == true ? 0 : _HeightGrid + _AdditionalSpace);
            }
            else
            {
                cancelRequestPanel.Visible = false;
                cancelRequestButton.Visible = false;
            }

            // The panel's own Height is the cursor, while the reported size adds 15 px below it
            // and uses _Height + 2 as the width.
            Height = _LocationY;
            RaiseHeightChanged(new Size(_Height + 2, _LocationY + 15));
        }

        protected override Ui2.AdvancedPanelSettings GetAdvancedPanelSettings()
        {
            Ui2.AdvancedPanelSettings settings = new Ui2.AdvancedPanelSettings
            {
                LeftCollapsedWidth = 200,
                LeftCollapsedOffset = 0,
                LeftRowHeight = 21,
                LeftExpandedWidth = 100,
                RightRowHeight = 0,
                LeftExpandCommand = false,
                RightCollapseCommand = true
            };

            return settings;
        }

        protected override List<object> GetAccountsListObj()
        {
			return Orders2.AccountQueries.GetAccountsList(application, null);
		}

        /// <summary>
        /// Overriding without a body means the base margin-info setup never runs for this panel.
        /// </summary>
        protected override void InitializeMarginInfoControl()
        {
        }

        /// <summary>
        /// The hash is ignored: every order from this panel is stamped MamTaskPanel.
        /// </summary>
        protected override void SetPlaceFrom(Hashtable hash)
        {
            orderRequest.SetPlacedFrom(PlacedFrom.MamTaskPanel);
        }

        protected override void PopulateProductTypes()
        {
            // The combo is cleared first, so a missing or empty account group leaves it with no
            // product types.
            productTypeCombo.Items.Clear();
			if (productSource == null || productSource.GetAccounts().Count == 0)
			{
				return;
			}

			base.PopulateProductTypes();
        }

        /// <summary>
        /// Keeps only the product types that every account's risk plan allows for the current
        /// symbol. For example, if three accounts allow {X, Y, Z}, {Y, Z} and {Z}, the list narrows
        /// to {Y, Z} and then to {Z}. The method reads the first account directly, so it relies on
        /// a group that has at least one account.
        /// </summary>
        protected override List<ProductType> GetAvailableProductTypes()
        {
            List<ProductType> products = RiskPlan.GetAvailableProductTypes(productSource.GetAccounts()[0].GetRiskPlanId(), OrderProcessor.GetSymbol());
            if (productSource.GetAccounts().Count == 1)
                return products;


            for (int i = 1; i < productSource.GetAccounts().Count; i++)
            {
                List<ProductType> tmpProd = RiskPlan.GetAvailableProductTypes(productSource.GetAccounts()[i].GetRiskPlanId(), OrderProcessor.GetSymbol());
                for (int j = 0; j < products.Count; j++)
                {
                    if (!tmpProd.Contains(products[j]))
                    {
                        // Decrementing j after RemoveAt makes the next pass read the item that
                        // moved into the removed slot.
                        products.RemoveAt(j--);
                    }
                }
            }

            // If the accounts share no product type at all, the broker's full product type list is
            // returned.
            if (products.Count == 0)
                return AppContext2.AppContext.CurrentUser().Broker.DCache.GetProductTypes();

            return products;
        }

        public override void Reinitilize()
        {
            base.Reinitilize();
            // Records the current account selection again after the base reinitialisation; the
            // handler ignores the null argument.
            OnAccountChanged(null);
        }

        private void OnAccountChanged(string text)
        {
            lastSelectedAccount = SelectedAccount;
            lastSelectedAccounts = SelectedAccounts;
        }
    }
}
