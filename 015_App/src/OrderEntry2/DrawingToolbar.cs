/*
 * Hosts the chart drawing tools as a ToolStrip of image buttons and runs each click through the
 * shared ChartActionProcessor. Each strip button carries its DrawingToolbarButton model in Tag. A
 * group button stands for several tools: hovering over it for ten GUI ticks, or holding a press on
 * it for three ticks, opens the shared DrawingsPopupForm so one tool can be picked. When the popup
 * was opened by a hold, the mouse-up that follows does nothing. Processor state changes refresh
 * the checked and enabled states, and a group's button takes the action of whichever child is
 * checked. The tool chosen for each group is saved and restored as hidden properties.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using AccountLookup;
using Charting;
using Common2;
using Controls2;
using Core2;
using Resources;

namespace OrderEntry2
{
    public partial class DrawingToolbar : ToolStrip, IThemeable, ILocalizable,
        IPropertyProvider, IToolTipHost, CellBase
    {
        public ChartActionProcessor Processor
        {
            get { return actionProcessor; }
        }

        private DrawingsPopupForm Popup
        {
            get { return DrawingsPopupForm.Instance; }
        }

        public string Guid
        {
            get { return guid; }
        }

        public DrawingToolbar(ChartActionProcessor processor)
        {
            guid = GuidFactory.NewGuid();
            Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            Stretch = true;
            // The ToolStrip's own item tooltips are off; tooltip text goes through SetToolTip and
            // the tooltip host members at the end instead.
            ShowItemToolTips = false;
            ImageScalingSize = new Size(30, 30);
            Size = new Size(31, 31);
            CanOverflow = false;
            actionProcessor = processor;
            // The processor and tick subscriptions are removed in Dispose, which chooses the tick
            // source with the same mode test as below.
            actionProcessor.StateChanged += OnProcessorStateChanged;
            if (Utils.IsRssManagementMode)
            {
                Charting.AppContext.Instance.GuiTick1 += OnGuiTick;
            }
            else
            {
                Screens.MainForm.Instance.GuiTick1 += OnGuiTick;
            }
            ParentChanged += OnParentChanged;
            // Both run before any items have been added, so at this point they change nothing;
            // AddButton refreshes each new button itself.
            ThemeChanged();
            Localize();
        }
        
        /// <summary>
        /// Runs two timers on the GUI tick. For hover, the counter is compared before it is
        /// incremented: after a reset to 0, ticks one to nine see 0 to 8, and the tenth sees 9,
        /// which opens the popup. For a hold, holdTicks rises 1, 2, 3 while the press lasts, and
        /// the popup opens on the third tick.
        /// </summary>
        private void OnGuiTick()
        {
            if (delayHover)
            {
                if (hoverCounter++ > 8)
                {
                    delayHover = false;
                    hoverCounter = 0;
                    ShowPopupFor(currentButtonInHover);
                    // Returning here skips the hold check on the tick that opened the hover popup.
                    return;
                }
            }
            
            if (!isMouseDown)
            {
                // Any release restarts the hold count, so only an unbroken press opens the popup.
                holdTicks = 0;
                return;
            }

            if (isMouseDown)
            {
                holdTicks++;
            }

            if (holdTicks > 2 && pressedButton != null)
            {
                holdTicks = 0;
                // Clearing isMouseDown stops the same press from firing the popup again.
                isMouseDown = false;
                // Only a group sets the flag, since ShowPopupFor ignores single tools.
                // OnButtonMouseUp then swallows the release so the group's current tool does not
                // also run.
                PopupOpenedByHold = (pressedButton.Tag as DrawingToolbarButton)?.IsGroup == true;
                ShowPopupFor(pressedButton);
            }
        }

        /// <summary>
        /// Spaces the buttons along the toolbar: a 4-pixel right margin when the parent is docked
        /// top or bottom, and a 4-pixel bottom margin for any other dock. Separators keep their
        /// margins.
        /// </summary>
        private void OnParentChanged(object sender, EventArgs eventArgs)
        {
            if (Parent == null)
            {
                return;
            }

            var dockStyle = Parent.Dock;
            foreach (var item in Items)
            {
                var tsb = item as ToolStripButton;
                if (tsb != null)
                {
                    if (dockStyle == DockStyle.Top || dockStyle == DockStyle.Bottom)
                    {
                        tsb.Margin = new Padding(0, 0, 4, 0);
                    }
                    else
                    {
                        tsb.Margin = new Padding(0, 0, 0, 4);
                    }
                }
            }
        }

        /// <summary>
        /// The group's top button first shows its first child's action, so buttons needs at least
        /// one entry; an empty array throws at buttons[0]. Each child is refreshed first so its
        /// images and tooltip key exist before the popup draws it.
        /// </summary>
        public void AddGroup(DataCacheToolGroup @group, DrawingToolbarButton[] buttons)
        {
            var topButton = new DrawingToolbarButton(@group);
            foreach (var toolbarButton in buttons)
            {
                toolbarButton.RefreshFromProcessor(actionProcessor);
                topButton.Items.Add(toolbarButton);
            }

            topButton.SetAction(buttons[0].Action, actionProcessor);
            AddButton(topButton);
        }

        public void AddButton(DrawingToolbarButton topButton)
        {
            // Refreshing first fills NormalImagePath, which the bitmap lookup below reads.
            topButton.RefreshFromProcessor(actionProcessor);
            if (topButton.Action.ActionType == ChartActionType.Separator)
            {
                // A separator action gets a plain separator with no mouse handlers and no Tag, so
                // every loop that reads Tag skips it.
                var button = new ToolStripSeparator();
                Items.Add(button);
            }
            else
            {
                // Tag links the strip item to its model; every handler and loop here gets back to
                // the DrawingToolbarButton through it.
                var button = new ToolStripButton(AppContext2.Instance.ThemeColors.GetBitmap(topButton.NormalImagePath, false))
                             {
                                 DisplayStyle = ToolStripItemDisplayStyle.Image
                                 , Tag = topButton
                                 , Width = 30
                                 , Height = 30
                                 , Padding = new Padding(0, 0, 0, 0)
                                 , AutoSize = false
                                 , ImageAlign = ContentAlignment.TopLeft
                                 , ImageScaling = ToolStripItemImageScaling.None
                             };

                button.MouseEnter += OnButtonMouseEnter;
                button.MouseLeave += OnButtonMouseLeave;
                button.MouseDown += OnButtonMouseDown;
                button.MouseUp += OnButtonMouseUp;
                Items.Add(button);
            }
        }

        /// <summary>
        /// Only groups open the popup, and there is one shared popup. If it is already showing for
        /// this button nothing happens; if it is showing for another button it is hidden and then
        /// reopened here. Parent must be set, because its Dock decides which side the popup opens
        /// on.
        /// </summary>
        private void ShowPopupFor(ToolStripButton tsButton)
        {
            var he = tsButton.Tag as DrawingToolbarButton;
            if (he == null || !he.IsGroup)
            {
                return;
            }

            if (Popup.IsShown)
            {
                if (Popup.OwnerButton == tsButton)
                {
                    return;
                }

                Popup.HideForm(null);
            }

            Popup.ShowFor(tsButton, actionProcessor, Parent.Dock);
        }

        private void OnProcessorStateChanged(object sender, EventArgs eventArgs)
        {
            UpdateStates();
        }

        private void UpdateStates()
        {
            // Until the handle exists, BeginInvoke cannot be used, so state changes are dropped.
            if (!IsHandleCreated)
            {
                return;
            }

            if (InvokeRequired)
            {
                // When StateChanged arrives off the UI thread, the update is queued onto the UI
                // thread and runs again there.
                BeginInvoke(new Action(() => UpdateStates()));
                return;
            }

            foreach (var item in Items)
            {
                var tsb = item as ToolStripButton;
                var toolbarButton = tsb?.Tag as DrawingToolbarButton;
                if (toolbarButton != null)
                {
                    // For a group, each child's state overwrites the button's Enabled and Checked
                    // until the first checked child is reached, and that child also becomes the
                    // button's action. Example: with children A, B and C and B checked, the button
                    // shows B's state and action, and C is never read. With none checked, the
                    // button shows C's state and keeps its old action.
                    if (toolbarButton.IsGroup)
                    {
                        foreach (var child in toolbarButton.Items)
                        {
                            var itemState = actionProcessor.GetAdvancedChartActionState(child.Action);
                            tsb.Enabled = itemState.Enabled;
                            tsb.Checked = itemState.IsChecked;
                            if (itemState.IsChecked)
                            {
                                toolbarButton.SetAction(child.Action, actionProcessor);
                                tsb.Invalidate();
                                break;
                            }
                        }
                    }
                    else
                    {
                        var itemState = actionProcessor.GetAdvancedChartActionState(toolbarButton.Action);
                        tsb.Enabled = itemState.Enabled;
                        tsb.Checked = itemState.IsChecked;
                    }
                }
            }
        }

        /// <summary>
        /// The call is skipped when the text has not changed, so repeated enter events do not set
        /// the same tooltip again.
        /// </summary>
        private void SetToolTip(string toolTip)
        {
            if (currentToolTip == toolTip)
            {
                return;
            }

            TooltipTypes.ToolTipR.Instance().SetToolTip(this, toolTip, false, false);
            currentToolTip = toolTip;
        }

        protected override void Dispose(bool disposing)
        {
            // Detaching from the processor and the tick source stops them from calling into the
            // disposed toolbar.
            if (actionProcessor != null)
            {
                actionProcessor.StateChanged -= OnProcessorStateChanged;
            }
            if (Utils.IsRssManagementMode && Charting.AppContext.Instance != null)
            {
                Charting.AppContext.Instance.GuiTick1 -= OnGuiTick;
            }
            else if (Screens.MainForm.Instance != null)
            {
                Screens.MainForm.Instance.GuiTick1 -= OnGuiTick;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reloads images and tooltip keys for every top button and, for groups, every child, so
        /// the models hold the current theme's bitmaps.
        /// </summary>
        public void ThemeChanged()
        {
            foreach (var item in Items)
            {
                var toolbarButton = ((ToolStripItem) item).Tag as DrawingToolbarButton;
                if (toolbarButton != null)
                {
                    toolbarButton.RefreshFromProcessor(actionProcessor);
                    if (toolbarButton.IsGroup)
                    {
                        foreach (var child in toolbarButton.Items)
                        {
                            child.RefreshFromProcessor(actionProcessor);
                        }
                    }
                }
            }
        }

        public void Localize()
        {
            foreach (ToolStripItem item in Items)
            {
                var toolbarButton = item.Tag as DrawingToolbarButton;
                if (toolbarButton != null)
                {
                    // ToolTipText is set even though the strip's own tooltips are off;
                    // OnButtonMouseEnter translates TooltipKey again when it shows the tooltip.
                    item.ToolTipText = Localization2.Translate(toolbarButton.TooltipKey);
                }
            }
        }

        private void OnButtonMouseDown(object sender, MouseEventArgs e)
        {
            // Any mouse button starts the hold count; which button was pressed is checked only on
            // release.
            isMouseDown = true;
            pressedButton = (ToolStripButton) sender;
        }

        private void OnButtonMouseUp(object sender, MouseEventArgs mouseEventArgs)
        {
            isMouseDown = false;
            // Holding the press already opened a group popup, so this release is consumed once and
            // no action runs.
            if (PopupOpenedByHold)
            {
                PopupOpenedByHold = false;
                return;
            }

            if (mouseEventArgs.Button != MouseButtons.Left)
            {
                return;
            }

            var child = (sender as ToolStripButton)?.Tag as DrawingToolbarButton;

            // Runs the button's current action; for a group, that is the child last picked,
            // checked or restored.
            actionProcessor.ProcessAdvancedChartAction(child?.Action, false);
        }

        private void OnButtonMouseEnter(object sender, EventArgs e)
        {
            var _sender = sender as ToolStripItem;
            var child = _sender?.Tag as DrawingToolbarButton;
            if (child == null)
            {
                return;
            }

            var button = _sender as ToolStripButton;
            if (button != null)
            {
                // Each entry restarts the hover countdown for this button.
                currentButtonInHover = button;
                delayHover = true;
                hoverCounter = 0;
                // When a popup is already open, moving onto another group switches the popup at
                // once instead of waiting out the countdown.
                if (Popup.IsShown && child.IsGroup)
                {
                    ShowPopupFor(button);
                    return;
                }
            }

            // Groups show no tooltip, because their popup lists the tool names.
            SetToolTip(child.IsGroup ? string.Empty : Localization2.Translate(child.TooltipKey));
        }

        private void OnButtonMouseLeave(object sender, EventArgs e)
        {
            // Leaving cancels the pending hover popup and clears the tooltip.
            delayHover = false;
            hoverCounter = 0;
            if (sender is ToolStripItem)
            {
                SetToolTip("");
            }
        }

        /// <summary>
        /// Saves one hidden entry per group. The key is DrawingToolbarDefaults followed by the
        /// group name, for example DrawingToolbarDefaults.G, and the value is the string of the
        /// current action's Details, that is, the name of the chosen tool. Single tools are not
        /// saved.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                var arrayList = new ArrayList();
                foreach (var item in Items)
                {
                    var toolbarButton = (item as ToolStripButton)?.Tag as DrawingToolbarButton;
                    if (toolbarButton != null && toolbarButton.Group != DataCacheToolGroup.None)
                    {
                        var p = new PropertyItem("DrawingToolbarDefaults." + toolbarButton.Group,
                            ((object) toolbarButton.Action.Details).ToString(),
                            3, "property.hidden");
                        arrayList.Add(p);
                    }
                }

                return arrayList;
            }
        }

        /// <summary>
        /// Restores what Properties saved. The prefix is stripped to get the group name, which is
        /// matched against each group's Group.ToString(), and the value is parsed as
        /// DataCacheToolToolType. The tool is applied as a new drawing-tool action only when one of
        /// that group's children has the same Details. Names without the prefix, values that do not
        /// parse and values that match no child are ignored.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            foreach (PropertyItem property in properties)
            {
                var name = property.Name;
                if (name.StartsWith("DrawingToolbarDefaults."))
                {
                    var cacheToolGroup = name.Replace("DrawingToolbarDefaults.", "");
                    if (!string.IsNullOrEmpty(cacheToolGroup))
                    {
                        foreach (var item in Items)
                        {
                            var toolbarButton = (item as ToolStripButton)?.Tag as DrawingToolbarButton;
                            if (toolbarButton != null && toolbarButton.IsGroup)
                            {
                                var group = toolbarButton.Group;
                                if (group.ToString() == cacheToolGroup)
                                {
                                    DataCacheToolToolType toolType;
                                    if (Enum.TryParse(((object) property.Value).ToString(), out toolType))
                                    {
                                        var toolButton = toolbarButton.Items.Any(db => db.Action.Details as DataCacheToolToolType? == toolType);
                                        if (toolButton)
                                        {
                                            toolbarButton.SetAction(ChartAction.Create(
                                                ChartActionType.DrawingTool,
                                                toolType, true), actionProcessor);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public AdvancedControls.TooltipPlacement TooltipDirection
        {
            get
            {
                // Tooltips appear below a horizontal strip and to the right for any other layout;
                // the setter ignores assignments.
                return LayoutStyle == ToolStripLayoutStyle.HorizontalStackWithOverflow
                    ? AdvancedControls.TooltipPlacement.Bottom
                    : AdvancedControls.TooltipPlacement.Right;
            }
            set { }
        }

        public Rectangle TooltipArea
        {
            get
            {
                // Returns the screen bounds of the item under the cursor, so the tooltip sits
                // beside that item, or an empty rectangle when the cursor is over no item.
                var item = GetItemAt(PointToClient(Cursor.Position));
                return item == null ? new Rectangle() : RectangleToScreen(item.Bounds);
            }
        }
    }
}
