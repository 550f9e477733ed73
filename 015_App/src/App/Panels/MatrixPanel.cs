using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using LorbeVik.Abstractions.Instruments;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Settlement;
using LorbeVik.Trading.Brokers.Algorithmic;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.common;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.amConditions;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.panels;
using com.TalnoNor.Trading.glcore;
using com.TalnoNor.Trading.resource;
using com.TalnoNor.Trading.util;

namespace App.Panels
{
    [Controls2.ScreenName("MatrixPanel")]
    public partial class MatrixPanel : ScalperPanel
    {
        public MatrixPanel(global::Charting.AppContext app) : base(app)
        {
            this.HelpTopic = "NewMatrixPanel.helpIndex";
        }

        public override string PanelHeader
        {
            get
            {
                return global::Charting.Localization2.Translate("panel.newMatrix");
            }
        }

        public override string ToString()
        {
            return "NEW_MATRIXPANEL";
        }

        public override void jbInit()
        {
            // Set before base.jbInit() runs so the base setup builds the matrix panel with an
            // external entry pane; the entry panel fetched just after is hosted and shown by this
            // panel.
            matrixPanel.UseExternalEntryPanel = true;
            base.jbInit();
            matrixEntryPanel = matrixPanel.getMatrixEntryPanel();
            Controls.Add(matrixEntryPanel);
            orderEntryButton = new AdvancedButton()
            {
                Style = AdvancedButtonStyle.Standard,
                ImageAlign = ContentAlignment.MiddleCenter,
                Tag = "OrderEntry",
                Size = new Size(25, 25),
                MainButtonGroupLocation = AdvancedButtonGroupLocation.Right,
                ToolStripItemGroupIndex = 0,
                AutoCheckOnClick = true,
                IsTradingButton = true
            };
            Positions.ButtonPanel.SetToolbarPanelAlignment(this.orderEntryButton, AutoHideToolstripPanelAlignment.Right);
            this.orderEntryButton.CheckedChanged += new System.EventHandler(this.OnOrderEntryButtonCheckedChanged);
            topPanel.Buttons.Add(orderEntryButton);

            // Sends the toolbar to the back of the z-order so docking lays it out before the entry
            // pane added above.
            topPanel.SendToBack();

            exposureButton1.Visible = false;

            // Checking the button last raises CheckedChanged after the handler is attached, so the
            // entry pane is shown at startup; a saved "ShowOe" value applied in callBack can later
            // override it.
            this.orderEntryButton.Checked = true; //order entry button default value
        }

        /// <summary>
        /// Keeps the entry pane's visibility tied to the toggle; this is the only place it changes
        /// after setup.
        /// </summary>
        private void OnOrderEntryButtonCheckedChanged(object sender, System.EventArgs e)
        {
            matrixEntryPanel.Visible = orderEntryButton.Checked;
        }
        public override void preparePopup()
        {
            base.preparePopup();
            toolbarMenu.Visible =
            btnConfigTick.Visible = btnConfigStrike.Visible = toolStripSeparator14.Visible = btnConfigPrice.Visible = btnConfigVolume.Visible = false;
        }

        public override List<AccountSelection.ActionInfo> GetActions
        {
            get
            {
                // Under the condition Utils.IsL2() the panel offers no actions and returns null,
                // so callers must handle null as well as a list.
                return Utils.IsLiteVersion ? null : matrixActions;
            }
        }

        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);

            if (matrixPanel != null)
                matrixPanel.Reincarnate(showLots);
        }

        /// <summary>
        /// Despite its name this cancels the most recent matrix-placed order for the selected
        /// instrument and account; it does not open an entry.
        /// </summary>
        public void OpenLongEntry()
        {
            Positions.OrdersPanel.CancelMostRecent(matrixPanel.SelectedInstrument, matrixPanel.SelectedAccount, PlacedFrom.MATRIX);
        }

        /// <summary>
        /// Despite its name this cancels all matrix-placed orders for the selected instrument and
        /// account.
        /// </summary>
        public void OpenShortEntry()
        {
            Positions.OrdersPanel.CancelAllForInstrument(matrixPanel.SelectedInstrument, matrixPanel.SelectedAccount, PlacedFrom.MATRIX);
        }

        public override void destroy()
        {
            // Detaches the handler before base teardown so a late CheckedChanged cannot touch a
            // disposed entry pane.
            if (orderEntryButton != null)
                orderEntryButton.CheckedChanged -= this.OnOrderEntryButtonCheckedChanged;
            base.destroy();
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList list = base.Properties;

                // Saves the toggle state under "ShowOe"; callBack reads the same key back, so the
                // two names must stay equal.
                list.Add(new PropertyItem("ShowOe", (object)orderEntryButton.Checked, 4, "property.hidden"));
                return list;
            }
            set => base.Properties = value;
        }
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            var obj = PropertyItem.Find(properties, "ShowOe");
            if (obj != null)
            {
                bool val;
                object value = obj.Value;
                // Only a boolean restores the toggle; a missing key or a value of any other type
                // leaves the current state as it is.
                if (value is bool)
                {
                    val = (bool)value;
                    orderEntryButton.Checked = val;
                }
            }


        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            Theme theme = AppContext2.Instance.ThemeColors;

            if (orderEntryButton != null)
            {
                // The second argument is false for every bitmap loaded here, so all button images
                // follow the same load rule.
                var toggleOn = theme.GetBitmap("p_visual_trading.chart_trading_button_checked.png", false);
                var toggleOff = theme.GetBitmap("p_visual_trading.chart_trading_button_default.png", false);
                var toggleHover = theme.GetBitmap("p_visual_trading.chart_trading_button_hover.png", false);

                var state = AdvancedControls.ButtonStyleMap.FromStyle(AdvancedButtonStyle.Standard);

                // The unchecked image is used for normal, pressed and disabled backgrounds, with a
                // distinct image only on hover; the checked image serves as the border in every
                // state.
                state.SetBaseImages(toggleOff, toggleHover, toggleOff, toggleOff);
                state.SetCheckedImages(toggleOn, toggleOn, toggleOn, toggleOn);

                this.orderEntryButton.ApplyStyles(state);

                this.orderEntryButton.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_regular.png", false), theme.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_hover.png", false));
            }
        }

        public override void Localize()
        {
            base.Localize();
            if (settingsButton != null)
            {
                settingsButton.Tooltip = global::Charting.Localization2.Translate("panel.matrix.menu.settings.Tooltip");
            }
            if (orderEntryButton != null)
            {
                orderEntryButton.Tooltip = global::Charting.Localization2.Translate("panel.MDTopPanel.orderEntryButton.ToolTip");
            }
        }
    }
}
