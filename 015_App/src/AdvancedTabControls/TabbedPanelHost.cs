/*
 * Hosts controls as tabs, with a tab strip docked at the top and a frame filling the rest, both
 * inside one content panel. AddTab wraps each control in its own padded, initially hidden panel
 * inside the frame. It attaches that panel to a new tab item titled with the translated key and
 * remembers the key. Localize later retranslates the titles from those keys by position,
 * ThemeChanged recolors the three containers from the current palette, and the strip's selection
 * changes are passed on through SelectedTabChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Localization;
using AppSettings;

namespace AdvancedTabControls
{
    public partial class TabbedPanelHost : UserControl, IThemedComponent, ILocalizedComponent
    {
        public AdvancedTabWidthStyle WidthStyle
        {
            get => tabStrip.WidthStyle;
            set => tabStrip.WidthStyle = value;
        }

        public string SelectedTabText => tabStrip?.SelectedTabItem?.Text;
        /// <summary>
        /// Translation keys in the same order as the strip's tab items; Localize pairs key i with
        /// item i, so tabs must be added only through AddTab to keep the two aligned.
        /// </summary>
        private List<string> localizeKeys;

        /// <summary>
        /// Returns the control given to AddTab for the selected tab, because it is the only child
        /// of that tab's wrapper panel; null when no tab is selected.
        /// </summary>
        public Control SelectedTabContent => tabStrip?.SelectedTabItem?.AttachedControl?.Controls?.OfType<Control>().FirstOrDefault();

        public event AdvancedControls.EventArgsHandler SelectedTabChangedEvent;

        public TabbedPanelHost()
        {
            localizeKeys = new List<string>();
            AutoScaleDimensions = new SizeF(6f, 13f);
            Dock = DockStyle.Fill;

            tabStrip = new AdvancedTabStrip();
            tabStrip.Dock = DockStyle.Top;
            tabStrip.ForeColor = Color.FromArgb(119, 119, 119);
            tabStrip.Location = new Point(0, 0);
            tabStrip.SelectedTabIndex = -1;
            tabStrip.SelectedTabItem = null;
            tabStrip.Size = new Size(764, 25);
            tabStrip.addButton.Visible = false;
            tabStrip.LeftPadding = 0;
            tabStrip.DrawBottomLine = true;
            tabStrip.SelectedTabIndex = 0;

            tabFrame = new AdvancedPanel();
            tabFrame.Dock = DockStyle.Fill;
            tabFrame.Location = new Point(0, 25);
            tabFrame.Padding = new Padding(1, 0, 1, 2);
            tabFrame.Size = new Size(764, 175);

            contentPanel = new Panel();
            contentPanel.Dock = DockStyle.Fill;
            contentPanel.Size = new Size(764, 200);

            Controls.Add(contentPanel);

            // The frame is added before the strip because WinForms docks controls in reverse order
            // of their index: the strip, added last, claims the top 25 pixels first and the frame
            // fills what remains.
            contentPanel.Controls.Add(tabFrame);
            contentPanel.Controls.Add(tabStrip);

            // Runs after all three containers exist, so each null check in ThemeChanged passes and
            // the initial colors are applied.
            ThemeChanged();

            tabStrip.SelectedTabChanged += OnTabStripSelectedTabChanged;
        }

        private void OnTabStripSelectedTabChanged(AdvancedControls.TabItemPair ev)
        {
            SelectedTabChangedEvent?.Invoke(ev);
        }

        public void AddTab(Control apn, string localizeKey)
        {
            AddTab(apn, localizeKey, new Padding(5));
        }

        public void AddTab(Control apn, string localizeKey, Padding padding)
        {
            var panel = new Panel();
            panel.Location = new Point(179, 98);
            panel.Size = new Size(136, 47);
            panel.Visible = false;
            panel.Dock = DockStyle.Fill;
            panel.Padding = padding;
            tabFrame.Controls.Add(panel);
            // The tab copies the control's Enabled state only once, here; later changes on the
            // control do not reach the tab.
            var item = new AdvancedTabItem(Charting.Localization2.Translate(localizeKey))
            {
                Enabled = apn.Enabled
            };
            item.AttachedControl = panel;
            item.AllowClose = false;
            tabStrip.TabItems.AddTabItem(item);
            panel.Controls.Add(apn);
            // Every add moves the selection back to the first tab.
            tabStrip.SelectedTabIndex = 0;
            localizeKeys.Add(localizeKey);
        }

        /// <summary>
        /// Returns false and leaves the selection unchanged for any index outside 0 to Count - 1;
        /// with three tabs, 2 is accepted and 3 is not.
        /// </summary>
        public bool SelectTab(int index)
        {
            if (tabStrip.TabItems.Count > 0 && index >= 0 && index < tabStrip.TabItems.Count)
            {
                tabStrip.SelectedTabIndex = index;
                return true;
            }

            return false;
        }

        public void ThemeChanged()
        {
            if ((object)tabStrip != null)
            {
                tabStrip.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            }

            if (contentPanel != null)
            {
                contentPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            }

            if ((object)tabFrame != null)
            {
                // The bottom border gets the outer-border color for its inner line and the
                // inner-border color as its main color.
                tabFrame.LeftBorder.SetColor(ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
                tabFrame.RightBorder.SetColor(ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
                tabFrame.BottomBorder.InnerLineColor = ThemeManager.Current2().ThemePalette.TabFrameOuterBorder;
                tabFrame.BottomBorder.SetColor(ThemeManager.Current2().ThemePalette.TabFrameInnerBorder);
            }
        }

        public void Localize()
        {
            for (var i = 0; i < localizeKeys.Count; i++)
            {
                tabStrip.TabItems[i].Text =
                    Charting.Localization2.Translate(localizeKeys[i]);
            }

            tabStrip?.Refresh();
        }
    }
}
