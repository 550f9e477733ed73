/*
 * Panel that fills itself with one axe control created for an OptionTrader and forwards its
 * lifecycle calls to it. The constructor finishes the panel setup, creates and docks the control,
 * and assigns the panel's toolStrip to the control's table. It localizes and themes only once
 * everything exists. The overrides call the base and then the control's matching method, except
 * Localize, which updates the control before the base. Most overrides skip the control once
 * destroy has disposed it and set it to null.
 */
using __nc9c88cbf811d2d0d4c4c0d31;
using Localization;
using PanelEnums;
using Panels;

namespace OptionTraderPanels
{
    public partial class TestOnPaperPanel : ApplicationPanel
    {
        public TestOnPaperPanel(OptionTrader optionTrader)
            : base(AppContext2.AppContext.CurrentUser())
        {
            SymbolInfoEnabled = true;
            tabState = SelectionState.ShouldBeHiden;
            headerState = headerState;
            PanelIcon = null;
            PrimaryBitmap = null;
            SecondaryBitmap = null;
            BuildPopupMenu(true);
            optionChainControl = new axe(this, optionTrader);
            optionChainControl.Dock = System.Windows.Forms.DockStyle.Fill;
            Controls.Add(optionChainControl);
            optionChainTable = optionChainControl.adxj;
            optionChainTable.sdo = toolStrip;
            ProcessHotkeysMenu();
            UpdatePanelName();
            InitializeSearchControl(null, null);
            // Reset after the setup calls so the new panel starts without pending changes.
            hasChanges = false;
            optionChainTable.scv = false;
            optionChainTable.tableColumns[22].sxo = false;
            Localize();
            ThemeChanged();
        }

        public override void Localize()
        {
            if (optionChainControl != null)
            {
                optionChainControl.adyh();
            }

            base.Localize();
        }

        /// <summary>
        /// Disposing the control and setting it to null makes the null-checked overrides skip it
        /// afterwards.
        /// </summary>
        public override void destroy()
        {
            if (optionChainControl != null)
            {
                optionChainControl.Dispose();
                optionChainControl = null;
            }

            base.destroy();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (optionChainControl != null)
            {
                optionChainControl.adyi();
            }
        }

        public override void UpdateItems()
        {
            base.UpdateItems();
        }

        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            optionChainControl?.adyt(showLots);
        }

        public override string PanelHeader => Localizer.__n8d65d341c7c2363f50df522e("panel.Test on paper");

        public override void populate()
        {
            base.populate();
            // The control's adyd runs only while the panel is Authorized; it has no null check, so
            // populate must not run after destroy.
            if (panelState != PanelState.Authorized)
            {
                return;
            }

            optionChainControl.adyd();
        }

        public override string ToString()
        {
            return "TESTONPAPERPANEL";
        }

        public override void RecalculateTotal()
        {
            base.UpdateTotal();
            if (optionChainControl != null)
            {
                optionChainControl.adyk();
            }
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();
            if (optionChainControl != null)
            {
                optionChainControl.adyl();
            }
        }

        public override void ReInitialize()
        {
            base.ReInitialize();
            optionChainControl?.adym();
        }

        /// <summary>
        /// Calls the control and its table without a null check, so this must run before destroy.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            optionChainControl.adyc();
            optionChainControl.adyb();
            optionChainControl.adya();
            optionChainControl.adxj.ssd();
            optionChainControl.adxj.ski();
            optionChainControl.adxj.skx();
        }
    }
}
