/*
 * Builds a chart's drop-down menu of analysis tools, one item per tool and settings action pair,
 * and keeps each item in step with the state the chart action processor reports. The menu items
 * are created once in the constructor. Processor state changes, theme changes, localization and
 * opening the drop-down all lead to RefreshItems, which re-reads each item's enabled, checked,
 * visible, text, tooltip and icon state. Clicks on an item's body, settings icon, right icon or
 * status icon become processor actions taken from the pair stored in the item's Tag.
 * ProcessCommand lets the same clicks be triggered by command name and item text.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Charting;
using Core2;
using Resources;
using __nd2716bc18dd2c4f79f2704ca;
using __nea952cebd9d84b68f296905b;
using com.TalnoNor.Trading.controls;
using App.Shared;
using IChartActionProcessor = Charting.ChartActionProcessor;

namespace App.Panels
{
    public class AnalyseToolsMenu : Resources.IThemeable, Resources.ILocalizableComponent, Controls2.IDropDownMenu, ICommandHandler<ChartsAnalyseToolsExecutorCommand>, IChartQuantityHost
    {
        /// <summary>
        /// Each key is a tool's toggle action and each value is that tool's settings action. Every
        /// menu item carries one such pair in its Tag, and the click handlers pick the Key or the
        /// Value from it.
        /// </summary>
        private static readonly Dictionary<ChartAction, ChartAction> actionPairs;

        private IChartActionProcessor chartProcessor;

        private ToolStrip toolStrip;

        private string toolStripText;

        /// <summary>
        /// Starts at -1 from the constructor and keeps that value until a host sets
        /// ToolStripItemGroupIndex.
        /// </summary>
        private int toolStripGroupIndex;

        private System.Drawing.Image normalIcon;

        /// <summary>
        /// OnIconRectClick compares item images to this field by reference, so only an item showing
        /// this exact image starts a refresh.
        /// </summary>
        private System.Drawing.Image warningIcon;

        public event EventHandler<bool> MenuVisibleChanged;

        /// <summary>The chart panel's tear-down name of MenuVisibleChanged (the menu shown or hidden).</summary>
        public event EventHandler<bool> CheckedChanged { add { MenuVisibleChanged += value; } remove { MenuVisibleChanged -= value; } }

        public AnalyseToolsMenu(IChartActionProcessor processor)
        {
            toolStripGroupIndex = -1;
            chartProcessor = processor;
            // Every processor state change re-reads all menu items through RefreshItems.
            chartProcessor.StateChanged += OnProcessorStateChanged;
            CreateMenu();
            ThemeChanged();
        }

        private void CreateMenu()
        {
            // This strip is later cast to ToolStripDropDown for Show, Visible and DropDown, so it
            // must be a drop-down type.
            toolStrip = new ChartActionToolStrip();
            toolStrip.Renderer = (ToolStripRenderer)App.Runtime.ThemedMenuRenderer.Instance;
            toolStrip.ShowItemToolTips = false;
            // Showing or hiding the strip is passed on to listeners as MenuVisibleChanged.
            toolStrip.VisibleChanged += OnToolStripVisibleChanged;
            // Each item is built from the processor's state at this moment and is kept current
            // afterwards by RefreshItems.
            foreach (KeyValuePair<ChartAction, ChartAction> actionPair in actionPairs)
            {
                toolStrip.Items.Add((ToolStripItem)CreateMenuItem(actionPair));
            }
        }

        /// <summary>
        /// Seven tools are registered, each toggle created with a null second argument and paired
        /// with its matching settings action.
        /// </summary>
        static AnalyseToolsMenu()
        {
            actionPairs = new Dictionary<ChartAction, ChartAction>();
            actionPairs.Add(ChartAction.Create(ChartActionType.AnchoredVolumeProfile, null, true), ChartAction.Create(ChartActionType.AnchoredVolumeProfileSettings, null, true));
            actionPairs.Add(ChartAction.Create(ChartActionType.VolumeProfile, null, true), ChartAction.Create(ChartActionType.VolumeProfileSettings, null, true));
            actionPairs.Add(ChartAction.Create(ChartActionType.Footprint, null, true), ChartAction.Create(ChartActionType.FootprintSettings, null, true));
            actionPairs.Add(ChartAction.Create(ChartActionType.MarketProfile, null, true), ChartAction.Create(ChartActionType.MarketProfileSettings, null, true));
            actionPairs.Add(ChartAction.Create(ChartActionType.MultiTimeFrameVolumeProfile, null, true), ChartAction.Create(ChartActionType.MultiTimeFrameVolumeProfileSettings, null, true));
            actionPairs.Add(ChartAction.Create(ChartActionType.Heatmap, null, true), ChartAction.Create(ChartActionType.HeatmapSettings, null, true));
            actionPairs.Add(ChartAction.Create(ChartActionType.Vwap, null, true), ChartAction.Create(ChartActionType.VwapSettings, null, true));
        }

        private void OnProcessorStateChanged(object sender, EventArgs e)
        {
            RefreshItems();
        }

        public void RefreshItems()
        {
            // State changes can arrive off the UI thread. BeginInvoke queues the whole refresh on
            // the strip's thread and returns without waiting for it.
            if (toolStrip.InvokeRequired)
            {
                toolStrip.BeginInvoke(new Action(RefreshItems));
                return;
            }

            // The foreach casts every item to ChartActionMenuItem, which holds because CreateMenu
            // adds only that type.
            foreach (ChartActionMenuItem item in toolStrip.Items)
            {
                if (item == null)
                {
                    continue;
                }

                ChartAction advancedChartActionType = null;
                ChartAction advancedChartActionType2 = null;
                // The Tag holds the pair set in CreateMenuItem, and items without such a pair are
                // left untouched.
                if (item.Tag != null && item.Tag is KeyValuePair<ChartAction, ChartAction>)
                {
                    advancedChartActionType = ((KeyValuePair<ChartAction, ChartAction>)item.Tag).Key;
                    advancedChartActionType2 = ((KeyValuePair<ChartAction, ChartAction>)item.Tag).Value;
                }

                if (advancedChartActionType != null)
                {
                    ChartActionState advancedChartActionState = chartProcessor.GetAdvancedChartActionState(advancedChartActionType);
                    item.Enabled = advancedChartActionState.Enabled;
                    item.Checked = advancedChartActionState.IsChecked;
                    // The translated MenuKey becomes the text only when the state has no Caption.
                    // A non-empty Caption leaves Text set to null.
                    item.Text = (string.IsNullOrEmpty(advancedChartActionState.Caption) ? Localization2.Translate(advancedChartActionState.MenuKey) : null);
                    item.Visible = advancedChartActionState.IsVisible;
                    // A string Payload is treated as a status message: it becomes the translated
                    // tooltip, an icon is shown, and three spaces are appended to the text.
                    string text = advancedChartActionState.Payload as string;
                    if (text != null)
                    {
                        item.Text += "   ";
                        item.ToolTipText = Localization2.Translate(text);
                        item.ShowIcon = true;
                        // Only the out-of-chart-range message gets warningIcon, and that image is
                        // what makes the icon clickable as a refresh in OnIconRectClick. Any other
                        // payload message gets normalIcon.
                        if (text == "chart.VolumeProfile.OutOfChartRange")
                        {
                            item.Image = warningIcon;
                        }
                        else
                        {
                            item.Image = normalIcon;
                        }
                    }
                    else
                    {
                        // Without a payload, the tooltip falls back to the ButtonKey and the image
                        // is cleared, so a warning that has gone away stops being clickable.
                        item.ToolTipText = Localization2.Translate(advancedChartActionState.ButtonKey);
                        item.ShowIcon = false;
                        item.Image = null;
                    }

                    // Only the settings tooltip is refreshed here. Whether the item has a settings
                    // icon at all was fixed in CreateMenuItem.
                    if (advancedChartActionType2 != null)
                    {
                        advancedChartActionState = chartProcessor.GetAdvancedChartActionState(advancedChartActionType2);
                        item.SettingsIconToolTip = Localization2.Translate(advancedChartActionState.ButtonKey);
                    }
                }
            }
        }

        private void OnToolStripVisibleChanged(object sender, EventArgs e)
        {
            // The null check skips raising the event when nobody listens. The argument is true
            // when the menu is shown.
            if (this.MenuVisibleChanged != null)
            {
                this.MenuVisibleChanged(this, ((ToolStripDropDown)toolStrip).Visible);
            }
        }

        private ToolStripMenuItem CreateMenuItem(KeyValuePair<ChartAction, ChartAction> actionPair)
        {
            // Three states are read: the tool, its settings action and the value-chart data-tool
            // toggle. The third is used only for the VolumeProfile item.
            ChartActionState advancedChartActionState = chartProcessor.GetAdvancedChartActionState(actionPair.Key);
            ChartActionState advancedChartActionState2 = chartProcessor.GetAdvancedChartActionState(actionPair.Value);
            ChartAction chartActionType = ChartAction.Create(ChartActionType.ToggleDataTool, com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.ValueChart, true);
            ChartActionState advancedChartActionState3 = chartProcessor.GetAdvancedChartActionState(chartActionType);
            // The settings icon and its click handler are added only if the settings action is
            // visible when the item is created. Later state changes never add or remove them.
            bool hasSettings = advancedChartActionState2.IsVisible;
            bool flag = actionPair.Key.ActionType == ChartActionType.VolumeProfile;
            // The right-hand icon's caption and hint are passed only for VolumeProfile; every
            // other tool gets null for both.
            ChartActionMenuItem tooltipToolStripMenuItem = new ChartActionMenuItem(Localization2.Translate(advancedChartActionState.MenuKey), hasSettings ? "components.buttons.04_toolbar_settings_button_default.png" : null, hasSettings ? "components.buttons.04_toolbar_settings_button_hover.png" : null, flag ? advancedChartActionState3.Caption : null, flag ? advancedChartActionState3.HintKey : null);
            tooltipToolStripMenuItem.UseCustomToolTip = true;
            tooltipToolStripMenuItem.ToolTipText = Localization2.Translate(advancedChartActionState.ButtonKey);
            tooltipToolStripMenuItem.Enabled = advancedChartActionState.Enabled;
            // The whole pair is stored, boxed, so each handler can recover either the toggle or
            // the settings action.
            tooltipToolStripMenuItem.Tag = actionPair;
            tooltipToolStripMenuItem.Checked = advancedChartActionState.IsChecked;
            tooltipToolStripMenuItem.Click += OnItemClick;
            // Clicks inside the status icon's rectangle go to OnIconRectClick.
            tooltipToolStripMenuItem.MouseClickOnIconRect(OnIconRectClick);
            if (hasSettings)
            {
                tooltipToolStripMenuItem.IconRectClick(OnSettingsIconClick);
                tooltipToolStripMenuItem.SettingsIconToolTip = Localization2.Translate(advancedChartActionState2.ButtonKey);
            }

            if (flag)
            {
                tooltipToolStripMenuItem.RightIconClick(OnRightIconClick);
                tooltipToolStripMenuItem.RightIconToolTip = Localization2.Translate(advancedChartActionState3.ButtonKey);
            }

            return tooltipToolStripMenuItem;
        }

        /// <summary>
        /// A click on the item body runs the pair's Key, which is the tool toggle, with false as
        /// the second argument.
        /// </summary>
        private void OnItemClick(object sender, EventArgs e)
        {
            object tag = ((ChartActionMenuItem)sender).Tag;
            if (tag is KeyValuePair<ChartAction, ChartAction>)
            {
                chartProcessor.ProcessAdvancedChartAction(((KeyValuePair<ChartAction, ChartAction>)tag).Key, false);
            }
        }

        /// <summary>
        /// The settings icon runs the pair's Value, which is the tool's settings action.
        /// </summary>
        private void OnSettingsIconClick(object sender, EventArgs e)
        {
            object tag = ((ChartActionMenuItem)sender).Tag;
            if (tag is KeyValuePair<ChartAction, ChartAction>)
            {
                chartProcessor.ProcessAdvancedChartAction(((KeyValuePair<ChartAction, ChartAction>)tag).Value, false);
            }

            if (tag is ChartAction)
            {
                chartProcessor.ProcessAdvancedChartAction((ChartAction)tag, false);
            }
        }

        /// <summary>
        /// Only items whose toggle is VolumeProfile map to an action, the value-chart data-tool
        /// toggle, matching the right icon created for them in CreateMenuItem. For any other item
        /// nothing is sent to the processor.
        /// </summary>
        private void OnRightIconClick(object sender, EventArgs e)
        {
            object tag = ((ChartActionMenuItem)sender).Tag;
            ChartAction advancedChartActionType = null;
            if (tag is KeyValuePair<ChartAction, ChartAction>)
            {
                if (((KeyValuePair<ChartAction, ChartAction>)tag).Key.ActionType == ChartActionType.VolumeProfile)
                {
                    advancedChartActionType = ChartAction.Create(ChartActionType.ToggleDataTool, com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.ValueChart, true);
                }
            }

            if (advancedChartActionType != null)
            {
                chartProcessor.ProcessAdvancedChartAction(advancedChartActionType, false);
            }
        }

        /// <summary>
        /// Acts only while the item shows warningIcon, which RefreshItems sets for the
        /// out-of-chart-range payload.
        /// </summary>
        private void OnIconRectClick(object sender, EventArgs e)
        {
            if (!(sender is ChartActionMenuItem tooltipToolStripMenuItem))
            {
                return;
            }

            object tag = tooltipToolStripMenuItem.Tag;
            KeyValuePair<ChartAction, ChartAction> keyValuePair;
            if (tag is KeyValuePair<ChartAction, ChartAction>)
            {
                keyValuePair = (KeyValuePair<ChartAction, ChartAction>)tag;
            }
            else
            {
                return;
            }

            if (tooltipToolStripMenuItem.Image == warningIcon)
            {
                ChartActionType actionType = keyValuePair.Key.ActionType;
                RefreshOutOfRangeTool(actionType);
            }
        }

        /// <summary>
        /// Maps three profile tools to their refresh actions, for example AnchoredVolumeProfile to
        /// RefreshAnchoredVolumeProfile. Any other tool leaves the value null and returns without
        /// calling the processor.
        /// </summary>
        private void RefreshOutOfRangeTool(ChartActionType actionType)
        {
            ChartActionType? advancedChartActionTypes = null;
            switch (actionType)
            {
                case ChartActionType.VolumeProfile:
                    advancedChartActionTypes = ChartActionType.RefreshVolumeProfile;
                    break;
                case ChartActionType.AnchoredVolumeProfile:
                    advancedChartActionTypes = ChartActionType.RefreshAnchoredVolumeProfile;
                    break;
                case ChartActionType.MultiTimeFrameVolumeProfile:
                    advancedChartActionTypes = ChartActionType.RefreshMultiTimeFrameVolumeProfile;
                    break;
            }

            if (!advancedChartActionTypes.HasValue)
            {
                return;
            }

            ChartAction actionType2 = ChartAction.Create(advancedChartActionTypes.Value, null, true);
            chartProcessor.ProcessAdvancedChartAction(actionType2, false);
        }

        /// <summary>
        /// Refreshes the items and then reloads both status bitmaps from the current theme.
        /// </summary>
        public void ThemeChanged()
        {
            RefreshItems();
            normalIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.12x12_error_yellow.png", false);
            warningIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_attention_reset.png", false);
        }

        public void Localize()
        {
            RefreshItems();
            // The new text is used by GetToolstripItem for the parent entry. Entries that were
            // created earlier keep their old text.
            ToolStripItemText = Localization2.Translate("chart.autoHideToolStripItem.analyseTools");
        }

        /// <summary>
        /// Refreshes first so the state is current, then opens the drop-down just below the
        /// control. A control 24 pixels tall opens it at (0, 25) relative to the control.
        /// </summary>
        public void ShowDropDown(global::System.Windows.Forms.Control control)
        {
            if (control != null && toolStrip != null)
            {
                RefreshItems();
                ((ToolStripDropDown)toolStrip).Show(control, new global::System.Drawing.Point(0, control.Height + 1));
            }
        }

        public string ToolStripItemText {
            get {
                return toolStripText;
            }
            set {
                toolStripText = value;
            }
        }

        public int ToolStripItemGroupIndex {
            get {
                return toolStripGroupIndex;
            }
            set {
                toolStripGroupIndex = value;
            }
        }

        public void SetToolStripItemImages(global::System.Drawing.Image normalStateImage, global::System.Drawing.Image hoverStateImage)
        {
        }

        /// <summary>
        /// Each call creates a new parent item with the current text, sharing the same drop-down.
        /// Text set after the call does not reach items returned earlier.
        /// </summary>
        public ToolStripItem GetToolstripItem()
        {
            return new ToolStripMenuItem(ToolStripItemText) {
                DropDown = (ToolStripDropDown)toolStrip
            };
        }

        /// <summary>
        /// parameters[0] must be a string equal to an item's current Text. After RefreshItems, that
        /// text may end in three spaces or be null. If several items match, the last one wins, and
        /// if none match nothing happens.
        /// </summary>
        public void ProcessCommand(ChartsAnalyseToolsExecutorCommand command, params object[] parameters)
        {
            string text = (string)parameters[0];
            ChartActionMenuItem tooltipToolStripMenuItem = null;
            foreach (ChartActionMenuItem item in toolStrip.Items)
            {
                if (!(item.Text != text))
                {
                    tooltipToolStripMenuItem = item;
                }
            }

            if (tooltipToolStripMenuItem == null)
            {
                return;
            }

            // Commands go through the same handlers as mouse clicks, so they follow the same Tag
            // rules.
            switch (command)
            {
                case ChartsAnalyseToolsExecutorCommand.ClickOnTool:
                    OnItemClick(tooltipToolStripMenuItem, EventArgs.Empty);
                    break;
                case ChartsAnalyseToolsExecutorCommand.ClickOnToolSettings:
                    OnSettingsIconClick(tooltipToolStripMenuItem, EventArgs.Empty);
                    break;
                case ChartsAnalyseToolsExecutorCommand.ClickOnToolAdditionalButton:
                    OnRightIconClick(tooltipToolStripMenuItem, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// Enum.TryParse matches the command name case-sensitively and also accepts a numeric
        /// string. A value that is not defined then matches no case in the switch, and a name that
        /// fails to parse is ignored.
        /// </summary>
        public void ProcessCommand(string command, params object[] parameters)
        {
            if (Enum.TryParse<ChartsAnalyseToolsExecutorCommand>(command, out ChartsAnalyseToolsExecutorCommand result))
            {
                ProcessCommand(result, parameters);
            }
        }
    }
}
