/*
 * Turns the advanced order entry into a protective-order panel whose quantity comes from a risk
 * calculator. The SL/TP panel is replaced with a ProtectiveSlTpControl in RiskCalculator mode, and
 * a common-parameters control is built on that control's calculator. The constructor casts
 * _slTpPanel, so the InitializeSLTPControl override must already have run and created it. Account
 * selection changes and explicit refreshes only repaint the common-parameters control.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using Bindings2;
using Core2;
using OrderEntry;
using OrderEntry2;
using ApplicationHost = Charting.UserSession;

namespace App.Trading.Protective
{
    public partial class ProtectiveOrdersPanel : AdvancedOrderEntry
    {
        protected override bool IsProtectedOrdersMode => true;
        public ProtectiveOrdersPanel(ApplicationHost app, SessionSettings sessionSettings, bool useDefaultSymbolLookupSelection)
            : base(app, sessionSettings, useDefaultSymbolLookupSelection)
        {
            InitializeComponent();
            // Quantity is not user-driven here; SubmitOrder fills it from the calculator, so lock,
            // auto-refresh and order-type choice are switched off.
            IsQuantityLocked = false;
            amountLabel.Visible = false;
            IsAutoRefreshEnabled = false;
            IsOrderTypeEnabled = false;
            commonParamsControl = new ProtectiveSlTpCommonParamsControl(sessionSettings, ((ProtectiveSlTpControl)_slTpPanel).Calculator);
            Controls.Add(commonParamsControl);
            commonParamsControl.BringToFront();
            AccountList.SelectedItemsChanged += OnAccountsChanged;
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Left empty so the base margin-info setup is skipped for this panel.
        /// </summary>
        protected override void InitializeMarginInfoControl()
        {
        }

        protected override void InitializeSLTPControl(SltpMode mode)
        {
            _slTpPanel = new ProtectiveSlTpControl(ProtectiveOrdersMode.RiskCalculator, mode);
            _slTpPanel.Operation = Operation;
            _slTpPanel.OrderParamsChanged += RaiseUpdateOrderParams;
            _slTpPanel.LayoutChanged = UpdateControls;
            Controls.Add(_slTpPanel);
        }

        protected override int LeftControlWidth => 120;

        // The rules take the width the entry's first 342 pixels leave (UpdateLayout, before the entry lays out).
        protected override int RightPanelWidth => commonParamsControl?.Width ?? 0;

        public override void UpdateControls()
        {
            lotsInput.Visible = false;
            // The common-parameters control is laid out first so its width, returned by
            // RightPanelWidth, is current when the base lays out.
            commonParamsControl?.UpdateLayout(Width, IsOrderEntryReadOnly);
            base.UpdateControls();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // The null check covers calls made before the constructor has created
            // commonParamsControl.
            if (commonParamsControl != null)
            {
                commonParamsControl.ThemeChanged();
            }
        }

        public override void Localize()
        {
            base.Localize();
            if (commonParamsControl != null)
            {
                commonParamsControl.Localize();
            }
        }

        protected override AdvancedPanelSettings GetAdvancedPanelSettings()
        {
            AdvancedPanelSettings advancedPanelSettings = base.GetAdvancedPanelSettings();
            // Kept equal to LeftControlWidth so saved panel settings match the layout.
            advancedPanelSettings.LeftControlWidth = 120;
            return advancedPanelSettings;
        }

        private void OnAccountsChanged(List<Account> accounts)
        {
            commonParamsControl.Invalidate();
        }

        public void RefreshAdvancedPanel()
        {
            commonParamsControl.Invalidate();
        }

        public override void SubmitOrder()
        {
            // The calculated quantity replaces whatever lotsInput held; a NaN result cannot pass
            // the decimal cast, so validation must have ruled it out.
            double num = ((ProtectiveSlTpControl)_slTpPanel).CalculateQuantity();
            lotsInput.Quantity = (decimal)num;
            base.SubmitOrder();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing stops the account list from calling into a disposed panel.
                AccountList.SelectedItemsChanged -= OnAccountsChanged;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
