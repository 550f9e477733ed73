/*
 * A user control that shows a delayed-data indicator on the left and a get-snapshot button on the
 * right for the selected instrument. Localize and ThemeChanged fill in the text, icons and
 * colours. LayoutButtonLabels then sizes both items from their icon width and measured text, so it
 * gives the right widths only after those two have run. RefreshSnapshotButton moves to the UI
 * thread and calls ChangeSnapshotState, which reads the remaining snapshot request count from the
 * session rules and enables or disables the button. The cached count in availableRequests is
 * shared by that refresh and the click handler, and it is cleared whenever the instrument changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using Core2;
using Resources;

namespace OrderEntry3
{
    public class SnapshotControl : UserControl, ILocalizable, Resources.IThemeable
    {
        /// <summary>
        /// Instrument used for the delayed-data visibility check and passed to the snapshot screen
        /// on click.
        /// </summary>
        private IInstrument instrument;
        /// <summary>
        /// Last snapshot request count read from the session rules. Null means it has not been read
        /// yet, so the next refresh always applies the button state. A value of -1 is treated as
        /// unlimited in ChangeSnapshotState.
        /// </summary>
        private int? availableRequests;
        private IContainer components;
        private SnapshotButton getSnapshotButton;
        private SnapshotButton delayedDataLabel;

        public IInstrument SelectedInstrument
        {
            get
            {
                return instrument;
            }
            set
            {
                instrument = value;
                // Clearing the cached count makes the next ChangeSnapshotState apply the button
                // state and tooltip again, even when the rule value has not changed.
                availableRequests = null;
            }
        }
        public SnapshotControl()
        {
            InitializeComponent();
        }
        public void Localize()
        {
            delayedDataLabel.Text = Charting.Localization2.Translate("panel.OrderEntry.OeSnapshot.DelayedData");
            getSnapshotButton.Text = Charting.Localization2.Translate("panel.OrderEntry.OeSnapshot.GetSnapshot");
        }

        public void ThemeChanged()
        {
            Theme theme = AppContext2.Instance.ThemeColors; com.TalnoNor.Trading.ThemeColors colors = theme.Colors;
            Color colorBackground = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
            BackColor = colorBackground;
            delayedDataLabel.BackColor = colorBackground;
            // The delayed-data item uses one icon for the normal, hover and disabled states, so it
            // looks the same in every state. It is also created disabled in InitializeComponent.
            delayedDataLabel.shImageNormal = delayedDataLabel.shImageOnMouseHover = delayedDataLabel.shImageOnDisabled = theme.GetBitmap("common_icons.16x16_icon_delayed_data_default.png", false);
            getSnapshotButton.BackColor = colorBackground;
            // The snapshot button, unlike the indicator, gets a separate icon and text colour for
            // the normal, hover and disabled states.
            getSnapshotButton.shImageNormal = theme.GetBitmap("common_icons.16x16_icon_get_snapshot_default.png", false);
            getSnapshotButton.shImageOnMouseHover = theme.GetBitmap("common_icons.16x16_icon_get_snapshot_hover.png", false);
            getSnapshotButton.shImageOnDisabled = theme.GetBitmap("common_icons.16x16_icon_get_snapshot_disabled.png", false);
            getSnapshotButton.ForeColorNormal = colors.SnapshotScreenGetSnapshotForegroundDefault;
            getSnapshotButton.ForeColorOnMouseHover = colors.SnapshotScreenGetSnapshotForegroundHover;
            getSnapshotButton.ForeColorOnDisabled = colors.SnapshotScreenGetSnapshotForegroundDisabled;
            delayedDataLabel.ForeColorNormal = delayedDataLabel.ForeColorOnMouseHover = delayedDataLabel.ForeColorOnDisabled = colors.SnapshotScreenDelayedDataForegroundDefault;
        }
        /// <summary>
        /// Puts the delayed-data item at the top-left and right-aligns the snapshot button, sizing
        /// each to its icon width plus a 2 px gap plus its measured text width. It does nothing
        /// while the control is hidden, so it has to be called again once the control becomes
        /// visible.
        /// </summary>
        public void LayoutButtonLabels()
        {
            if (!Visible)
            {
                return;
            }
            int offsetTop = 4;
            int offsetLeft = 6;
            // The indicator shows only when an instrument is selected and its maximum delay for
            // delayed-data subscriptions is above zero.
            delayedDataLabel.Visible = SelectedInstrument != null && SelectedInstrument.InstrumentDayInfo.GetExtraFieldsUsage().GetMaxDelay(TradeHistory.SubscriptionFlags.DelayedData) > 0;
            int textWidth = 0;
            // A missing icon counts as zero width, so layout still works before ThemeChanged has
            // set the images.
            int iconWidth = delayedDataLabel.shImageNormal == null ? 0 : delayedDataLabel.shImageNormal.Width;
            int iconIndent = 2;
            using (Graphics g = delayedDataLabel.CreateGraphics())
            {
                textWidth = g.MeasureString(delayedDataLabel.Text, delayedDataLabel.Font).ToSize().Width;
            }
            // Example: a 16 px icon and 60 px of text give 16 + 2 + 60 = 78 px.
            int panelWidth = iconWidth + iconIndent + textWidth;
            delayedDataLabel.Location = new Point(offsetLeft, offsetTop);
            delayedDataLabel.Width = panelWidth;
            delayedDataLabel.ImageLocation = new Point(0, 0);
            // The icon is drawn at the item's own origin and the text starts just past the icon
            // and the gap.
            delayedDataLabel.TextOffset = new Point(iconWidth + iconIndent, 0);
            iconWidth = getSnapshotButton.shImageNormal == null ? 0 : getSnapshotButton.shImageNormal.Width;
            using (Graphics g = getSnapshotButton.CreateGraphics())
            {
                textWidth = g.MeasureString(getSnapshotButton.Text, getSnapshotButton.Font).ToSize().Width;
            }
            panelWidth = iconWidth + iconIndent + textWidth;
            // Right-aligned with a 16 px margin. On a 300 px wide control, a 78 px button starts
            // at x = 300 - 78 - 16 = 206.
            offsetLeft = Width - panelWidth - 16;
            getSnapshotButton.Width = panelWidth;
            getSnapshotButton.Location = new Point(offsetLeft, offsetTop);
            getSnapshotButton.ImageLocation = new Point(0, 0);
            getSnapshotButton.TextOffset = new Point(iconWidth + iconIndent, 0);
        }

        /// <summary>
        /// Keeps both child items on this control's background and repaints them at once.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            delayedDataLabel.BackColor = this.BackColor;
            delayedDataLabel.Invalidate();
            getSnapshotButton.BackColor = this.BackColor;
            getSnapshotButton.Invalidate();
        }

        /// <summary>
        /// Returns every child control except the snapshot button, in a new list. The delayed-data
        /// item added in InitializeComponent is among them.
        /// </summary>
        public IEnumerable GetOtherControls()
        {
            List<Control> list = new List<Control>();
            foreach (Control item in Controls.OfType<Control>())
            {
                if (item != getSnapshotButton)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Opens the snapshot screen for the selected instrument. A cached count of zero blocks the
        /// click even if the button is enabled. A null count, meaning not read yet, does not block
        /// it.
        /// </summary>
        private void GetSnapshotPanel_Click(object sender, EventArgs e)
        {
            if (availableRequests == 0)
            {
                return;
            }
            if (!getSnapshotButton.IsEnabled)
            {
                return;
            }
            Screens.GetSnapshotScreen.Show(ParentForm, SelectedInstrument);
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it runs ChangeSnapshotState
        /// synchronously through the shared UI-thread control and returns without running it a
        /// second time.
        /// </summary>
        public void RefreshSnapshotButton()
        {
            if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Bindings2.ComboBoxHelper.UiThreadControl.Invoke(new Action(() => 
                {
                    ChangeSnapshotState();
                }));
                return;
            }
            ChangeSnapshotState();
        }

        private void ChangeSnapshotState()
        {
            // A missing cache gives 0, which disables the button. The rule value is a double cut
            // down to an int, so 3.0 becomes 3.
            int snapshotAvailable = (int)(global::Charting.UserSession.Current.DCache?.Rules.getRuleDoubleValue("AVAILABLE_NUMBER_OF_SNAPSHOT_REQUESTS") ?? 0);
            // Returns early when the count has not changed, so repeated refreshes do not set the
            // tooltip again.
            if (availableRequests == snapshotAvailable)
            {
                return;
            }
            availableRequests = snapshotAvailable;
            // -1 counts as unlimited and enables the button like any positive count. Zero and
            // every other negative value disable it and show the too-many-requests tooltip.
            if (availableRequests > 0 || availableRequests == -1)
            {
                getSnapshotButton.IsEnabled = true;
                TooltipTypes.ToolTipR.Instance().SetToolTip(getSnapshotButton, Charting.Localization2.Translate("panel.OrderEntry.OeSnapshot.GetSnapshot.Tooltip"), false, false);
            }
            else
            {
                getSnapshotButton.IsEnabled = false;
                TooltipTypes.ToolTipR.Instance().SetToolTip(getSnapshotButton, Charting.Localization2.Translate("Screen.GetSnapshot.Error.ToManyRequests"), false, false);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            getSnapshotButton = new SnapshotButton();
            delayedDataLabel = new SnapshotButton();
            SuspendLayout();
            // 
            // delayedDataPanel
            // 
            delayedDataLabel.Enabled = false;
            delayedDataLabel.Location = new Point(22, 97);
            delayedDataLabel.Name = "delayedDataPanel";
            delayedDataLabel.Size = new Size(16, 16);
            delayedDataLabel.TabIndex = 2;
            delayedDataLabel.TabStop = false;
            delayedDataLabel.Text = "DelayedData";
            // 
            // getSnapshotPanel
            // 
            getSnapshotButton.Location = new Point(24, 115);
            getSnapshotButton.Name = "getSnapshotPanel";
            getSnapshotButton.Size = new Size(16, 16);
            getSnapshotButton.TabIndex = 3;
            getSnapshotButton.TabStop = true;
            getSnapshotButton.Text = "GetSnapshot";
            getSnapshotButton.Click += GetSnapshotPanel_Click;
            // 
            // OeSnapshotControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(getSnapshotButton);
            Controls.Add(delayedDataLabel);
            Name = "OeSnapshotControl";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
