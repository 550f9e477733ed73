/*
 * Sets up a scalper-derived panel whose body menu has chart trading switched on, with an
 * auto-hiding order entry button that shows or hides the chart trading panel. jbInit builds the
 * chart trading panel and the button and wires the button's CheckedChanged handler, which keeps
 * the panel's visibility equal to the button state; destroy removes that handler. The button state
 * is saved in the Properties list as a "ShowOe" entry and restored in callBack, which again goes
 * through the same handler. preparePopup hides several context menu entries, while ThemeChanged
 * and Localize refresh the button's images and tooltips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountsUi;
using AppSettings;
using HotKeys;
using Localization;
using OrderEntry;

namespace Panels
{
    [ControlName("MatrixPanel")]
    public partial class NewMatrixPanel : ScalperPanel
    {
       
        public override string PanelHeader
        {
            get {  return Localizer.Get("panel.newMatrix"); }
        }

        public NewMatrixPanel() : base() 
        {
            HelpTopic = "NewMatrixPanel.helpIndex";
        }

        public override string ToString()
        {
            return "NEW_MATRIXPANEL";
        }

        public override void jbInit()
        {
            // Chart trading is enabled on the body menu before the base initialisation runs and
            // before createChartTradingPanel is called on it.
            panelBodyMenu.ChartTradingEnabled = true;
            base.jbInit();
            chartTradingPanel = panelBodyMenu.createChartTradingPanel();
            Controls.Add(chartTradingPanel);
            orderEntryButton = new AdvancedButton();
            orderEntryButton.AdvancedButtonStyle = AdvancedButtonStyle.AUTOHIDE_BUTTON; 
            orderEntryButton.ImageAlign = ContentAlignment.MiddleCenter; 
            orderEntryButton.Tag = "OrderEntry"; 
            orderEntryButton.Size = new Size(25, 25);
            orderEntryButton.ToolStripItemGroupIndex = 0;
            orderEntryButton.AutoCheckOnClick = true;          
            orderEntryButton.IsTradingButton = true;

            // The same button object is given to both the auto-hide toolstrip, on its right edge,
            // and the panel toolbar below.
            AutoHideToolstrip.showControl(orderEntryButton, AutoHideToolstripPanelAlignment.Right);
            orderEntryButton.CheckedChanged += new EventHandler(OnOrderEntryButtonCheckedChanged);
            panelToolbar.ToolbarItems.Add(orderEntryButton);
            panelToolbar.SendToBack();
            panelMenu.Visible = false;
            // The handler is attached above, before this assignment, so a change of value here
            // runs OnOrderEntryButtonCheckedChanged and the chart trading panel starts out
            // visible.
            orderEntryButton.Checked = true;
        }

        private void OnOrderEntryButtonCheckedChanged(object sender, EventArgs e) 
        {
            // Checked shows the chart trading panel and unchecked hides it.
            chartTradingPanel.Visible = orderEntryButton.Checked;
        }

        public override void preparePopup()
        {
            base.preparePopup();
            ToolStripMenuItem instrumentMenu = panelMenuInstrument;
            ToolStripMenuItem comboMenu = panelMenuCombo;
            ToolStripMenuItem orderEntryMenu = panelMenuOrderEntry;
            bool instrumentVisible, comboVisible, orderEntryVisible;
            // The chained assignments all carry false, so the trade community, linking, order
            // entry, combo and instrument items end up hidden, whatever the base popup preparation
            // set.
            panelMenuTradeCommunity.Visible = orderEntryVisible = panelMenuLinking.Visible = false;
            orderEntryMenu.Visible = comboVisible = orderEntryVisible;
            comboMenu.Visible = instrumentVisible = comboVisible;
            instrumentMenu.Visible = instrumentVisible;
        }

        /// <summary>
        /// In release mode no actions are exposed and null is returned; otherwise the inherited
        /// actions list is returned.
        /// </summary>
        public override System.Collections.Generic.List<PanelAction> GetActions => (Utils.IsReleaseMode()
        ? (System.Collections.Generic.List<PanelAction>)null
        : actions);

        /// <summary>
        /// This method is used to update panel when settings are changed
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            // If the body menu is absent, only the base settings update runs.
            if (panelBodyMenu != null) {
                panelBodyMenu.updateShowLots(showLots);
            }
        }

        public void PlaceBuyOrder() 
        {
            OrdersPanel.CancelLatestOrder(panelBodyMenu.SelectedInstrument, panelBodyMenu.SelectedAccount, PlacedFrom.MATRIX_PANEL);
        }

        public void PlaceSellOrder()
        {
            OrdersPanel.CancelOrdersForInstrument(panelBodyMenu.SelectedInstrument, panelBodyMenu.SelectedAccount, PlacedFrom.MATRIX_PANEL);
        }

        public override void destroy()
        {
            if (orderEntryButton != null)
            {
                // A new delegate for the same instance method compares equal to the one added in
                // jbInit, so this removes that subscription.
                orderEntryButton.CheckedChanged -= new EventHandler(OnOrderEntryButtonCheckedChanged);
            }
            base.destroy();
        }

        public override System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList v = base.Properties;
                // The current button state is appended to the base property list under the name
                // ShowOe, which callBack later looks up.
                v.Add(new DynProperty("ShowOe", orderEntryButton.Checked, 4, "property.hidden"));
                return v;
            }
            set
            {
                base.Properties = value;
            }
        }

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);
            DynProperty di = DynProperty.FindProperty(properties, "ShowOe");
            if (di != null)
            {
                object val = di.Value;
                // Only a boolean value is applied, and a missing entry or any other type leaves
                // the button unchanged. Setting Checked raises CheckedChanged, which updates the
                // chart trading panel's visibility.
                if (val is bool)
                {
                    bool v = (bool)val;
                    orderEntryButton.Checked = v;
                }
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (orderEntryButton != null)
            {
                // Images are fetched again from the current theme palette on each theme change:
                // regular and checked variants for the auto-hide button, plus regular and hover
                // toolstrip item images.
                orderEntryButton.ThemeImage = ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.chart_trading_button_regular.png", false);
                orderEntryButton.ThemeImageCheked = ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.chart_trading_button_checked.png", false);
                orderEntryButton.SetToolStripItemImages(ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_regular.png", false), ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_hover.png", false));
            }
        }

        public override void Localize()
        {
            base.Localize();
            // Each tooltip is set only when its control exists, so a null control is skipped.
            if (panelMenuSettings != null)
            {
            panelMenuSettings.Tooltip = Localizer.Get("panel.matrix.menu.settings.Tooltip");
            }
            if (orderEntryButton != null)
            {             
            orderEntryButton.Tooltip = Localizer.Get("panel.MDTopPanel.orderEntryButton.ToolTip");
            }
        }
    }
}
