/*
 * Builds a strip of drawing-tool buttons, each tagged with a DrawingToolbarItem. Group buttons
 * hold child tools that are listed in the shared AdvancedChartDrawingsPopupForm. Clicking a plain
 * button runs its action through the action processor. A group opens its popup after the cursor
 * rests on it for ten GUI timer ticks, or after the mouse is held down on it for three ticks, and
 * the popup's selection becomes the group's current tool. Button enabled and checked states follow
 * the processor's StateChanged event. Properties and callBack save and restore each group's chosen
 * tool type. The timer and processor handlers are attached in the constructor and detached in
 * Dispose.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using AppSettings;
using Localization;
using WidgetKit;
using RssManagement;
using NetTrader;

namespace OrderEntry
{
    public class DrawingToolbar : ToolStrip, ILocalizable, IDynProperty, IThemeable, IToolTipFactory
    {
        private IChartActionProcessor actionProcessor;
        private string currentToolTip;
        private ToolStripButton mouseDownButton;
        private ToolStripButton hoverButton;
        /// <summary>
        /// Set when press-and-hold opened the popup, so the following button mouse-up does not also
        /// run the group's action. That mouse-up or the popup's own mouse-up clears it.
        /// </summary>
        internal bool popupOpenedFromClick;
        /// <summary>
        /// True between a button's MouseDown and MouseUp. The timer counts holdTicks only while it
        /// is set.
        /// </summary>
        private bool mouseDownPending;
        private int holdTicks;
        /// <summary>
        /// Hover-to-open state. It is set when the cursor enters a button and cleared on leave or
        /// once the popup opens, while hoverTicks counts the timer ticks in between.
        /// </summary>
        private bool hoverTimerActive;
        private int hoverTicks;

        /// <summary>
        /// Every toolbar uses the same popup instance, so showing it for one button replaces any
        /// group shown before.
        /// </summary>
        private AdvancedChartDrawingsPopupForm Popup
        {
            get
            {
                return AdvancedChartDrawingsPopupForm.Instance;
            }
        }

        public DrawingToolbar(IChartActionProcessor processor)
            : base()
        {
            this.Renderer = (ToolStripRenderer)AccountLookup.ToolbarRenderers.DrawingToolsMenuRenderer;
            this.Stretch = true;
            this.ShowItemToolTips = false;
            this.ImageScalingSize = new Size(30, 30);
            this.Size = new Size(31, 31);
            this.CanOverflow = false;

            actionProcessor = processor;
            // Subscribed here and removed in Dispose. Processor state changes drive the buttons'
            // enabled and checked states.
            actionProcessor.StateChanged += _processor_StateChanged;

            // The tick source depends on the installation type. Dispose tests the same flag to
            // unsubscribe from the matching window.
            if (Utils.IsSTPInstallation)
                AppState.ChromeWindow.GuiTimerTick1Elapsed += OnMouseMove;
            else
                MainForm.Instance.GuiTimerTick1Elapsed += OnMouseMove;

            // Button margins depend on the parent's dock side, so they are set again whenever the
            // toolbar is re-parented.
            this.ParentChanged += onParentChanged;
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Runs on each GUI timer tick, not on mouse movement. Hover: on the tenth tick after
        /// entering a button, hoverTicks is 9 before the increment, so the popup opens for
        /// hoverButton and this tick ends. Hold: holdTicks grows only while a press is pending, and
        /// on the third tick a held group button opens its popup and is marked as click-opened.
        /// </summary>
        private void OnMouseMove()
        {
            if (hoverTimerActive)
            {
                if (hoverTicks++ > 8)
                {
                    hoverTimerActive = false;
                    hoverTicks = 0;
                    // ShowPopup ignores buttons that are not groups, so resting on a plain button
                    // only ends the hover count.
                    this.ShowPopup(hoverButton);
                    return;
                }
            }

            if (!mouseDownPending)
            {
                holdTicks = 0;
                return;
            }

            if (mouseDownPending)
                holdTicks++;

            if (holdTicks > 2 && mouseDownButton != null && (mouseDownButton.Tag as DrawingToolbarItem)?.IsToolGroup == true)
            {
                holdTicks = 0;
                mouseDownPending = false;

                // Marks the press as used, so _tsButton_MouseUp returns without running the
                // group's action when the button is released.
                popupOpenedFromClick = true;
                ShowPopup(mouseDownButton);
            }
        }

        /// <summary>
        /// Horizontal docks get a 4-pixel right margin and vertical docks a 4-pixel bottom margin,
        /// spacing buttons along the strip. Only the buttons present when this runs are changed.
        /// </summary>
        private void onParentChanged(object sender, EventArgs eventArgs)
        {
            if (this.Parent == null)
                return;
            DockStyle dock = this.Parent.Dock;

            foreach (object item in this.Items)
            {
                ToolStripButton tsButton = item as ToolStripButton;
                if (tsButton != null)
                {
                    if (dock == DockStyle.Top || dock == DockStyle.Bottom)
                        tsButton.Margin = new Padding(0, 0, 4, 0);
                    else
                        tsButton.Margin = new Padding(0, 0, 0, 4);
                }
            }
        }

        /// <summary>
        /// Wraps the buttons in one group item, refreshing each child from the processor, and makes
        /// the first button's action the group's initial tool. buttons must hold at least one
        /// element, since buttons[0] is read. The group is then added like any other button.
        /// </summary>
        public void AddGroup(DataCacheToolGroup group, DrawingToolbarItem[] buttons)
        {
            var groupDescriptor = new DrawingToolbarItem(group);
            foreach (var item in buttons)
            {
                item.RefreshFromProcessor(actionProcessor);

                groupDescriptor.children.Add(item);
            }
            groupDescriptor.Assign(buttons[0].action, actionProcessor);
            AddButton(groupDescriptor);
        }

        /// <summary>
        /// A Separator action yields a ToolStripSeparator with no handlers. Any other item becomes
        /// a fixed 30x30 image-only button whose Tag is the item, and the rest of the toolbar reads
        /// the item back from that Tag.
        /// </summary>
        public void AddButton(DrawingToolbarItem topButton)
        {
            // Refreshing first fills NormalImagePath, which the button's image is loaded from
            // below.
            topButton.RefreshFromProcessor(actionProcessor);

            if (topButton.action.Action == ChartActionKind.Separator)
            {
                ToolStripSeparator s = new ToolStripSeparator();
                this.Items.Add(s);
                return;
            }

            ToolStripButton tsButton = new ToolStripButton(ThemeManager.Current2().ThemePalette.GetBitmap(topButton.NormalImagePath, false))
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Tag = topButton,
                Width = 30,
                Height = 30,
                Padding = new Padding(0, 0, 0, 0),
                AutoSize = false,
                ImageAlign = ContentAlignment.TopLeft,
                ImageScaling = ToolStripItemImageScaling.None
            };

            tsButton.MouseEnter += _tsButton_MouseEnter;
            tsButton.MouseLeave += _tsButton_MouseLeave;
            tsButton.MouseDown += _tsButton_MouseDown;
            tsButton.MouseUp += _tsButton_MouseUp;

            this.Items.Add(tsButton);
        }

        /// <summary>
        /// Opens the popup for group buttons only. If the popup already shows this button's group
        /// it stays open. If it shows another group, that group is hidden first and this one is
        /// shown. Placement uses the parent's Dock, so the toolbar must have a parent here.
        /// </summary>
        private void ShowPopup(ToolStripButton tsButton)
        {
            var tag = tsButton.Tag as DrawingToolbarItem;
            if (tag == null || !tag.IsToolGroup)
                return;

            if (Popup.IsShown())
            {
                if (Popup.anchorButton == tsButton)
                    return;
                else
                    Popup.HideForm(null);
            }

            Popup.ShowAt(tsButton, actionProcessor, this.Parent.Dock);
        }

        /// <summary>
        /// Starts the hold count for the timer and remembers which button was pressed for the
        /// hold-to-open check.
        /// </summary>
        private void _tsButton_MouseDown(object sender, MouseEventArgs e)
        {
            mouseDownPending = true;
            mouseDownButton = (ToolStripButton)sender;
        }

        /// <summary>
        /// Ends any pending hold. The release that follows a hold-opened popup is swallowed once.
        /// Otherwise a left release runs the button's current action, which for a group is the tool
        /// last assigned to it, so a quick click reuses the previous selection.
        /// </summary>
        private void _tsButton_MouseUp(object sender, MouseEventArgs mouseEventArgs)
        {
            mouseDownPending = false;

            if (popupOpenedFromClick)
            {
                popupOpenedFromClick = false;
                return;
            }

            if (mouseEventArgs.Button != MouseButtons.Left)
                return;

            var tag = (sender as ToolStripButton)?.Tag as DrawingToolbarItem;

            actionProcessor.ProcessAdvancedChartAction(tag?.action, false);
        }

        /// <summary>
        /// Starts the hover count for the entered button. When the popup is already open, it moves
        /// straight to this group without waiting. Plain buttons show their localized tooltip, and
        /// groups clear it.
        /// </summary>
        private void _tsButton_MouseEnter(object sender, EventArgs e)
        {
            var tag = (sender as ToolStripItem)?.Tag as DrawingToolbarItem;

            if (tag == null)
                return;

            var tsButton = sender as ToolStripButton;
            if (tsButton != null)
            {
                hoverButton = tsButton;
                hoverTimerActive = true;
                hoverTicks = 0;

                if (Popup.IsShown() && tag.IsToolGroup)
                {
                    ShowPopup(tsButton);
                    return;
                }
            }
            SetToolTip(tag.IsToolGroup ? string.Empty : Localizer.GetValueOrEqualToKey(tag.ToolTip));
        }

        /// <summary>
        /// Stopping the count here means leaving before the delay opens nothing.
        /// </summary>
        private void _tsButton_MouseLeave(object sender, EventArgs e)
        {
            hoverTimerActive = false;
            hoverTicks = 0;

            if (sender is ToolStripItem)
                SetToolTip("");
        }

        /// <summary>
        /// Exposes one editable property per group button, named with the DrawingToolbarDefaults.
        /// prefix plus the group name, whose value is the text of the group's current action
        /// argument. callBack parses these names back. Plain buttons are skipped because their
        /// toolGroup is Enabled.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                ArrayList arrayList = new ArrayList();
                foreach (object item in this.Items)
                {
                    var descriptor = (item as ToolStripButton)?.Tag as DrawingToolbarItem;
                    if (descriptor != null && descriptor.toolGroup != DataCacheToolGroup.Enabled)
                    {
                        DynProperty property = new DynProperty("DrawingToolbarDefaults." + descriptor.toolGroup, descriptor.action.ArgType.ToString(), DynProperty.PropertyVisibility.Editable,
                            "property.hidden");
                        arrayList.Add(property);
                    }
                }
                return arrayList;
            }
        }

        /// <summary>
        /// Restores saved group defaults. It strips the prefix to get the group name, finds the
        /// group button whose toolGroup text matches, and parses the value as a
        /// DataCacheToolToolType. If one of that group's children has that tool type, the group is
        /// assigned a SelectTool action for it. Entries with an empty name, an unknown group, an
        /// unparsable value or no matching child are ignored.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            foreach (DynProperty property in properties)
            {
                if (property.Name.StartsWith("DrawingToolbarDefaults."))
                {
                    string dataCacheToolGroupText = property.Name.Replace("DrawingToolbarDefaults.", "");
                    if (string.IsNullOrEmpty(dataCacheToolGroupText))
                        continue;

                    foreach (var item in Items)
                    {
                        var descriptor = (item as ToolStripButton)?.Tag as DrawingToolbarItem;

                        if (descriptor != null && descriptor.IsToolGroup)
                        {
                            if (descriptor.toolGroup.ToString() != dataCacheToolGroupText)
                                continue;

                            DataCacheToolToolType toolType;
                            if (Enum.TryParse(property.Value.ToString(), out toolType))
                            {
                                // The nullable cast makes children whose argument is not a tool
                                // type compare as null, so they never match.
                                var toolDescriptor = descriptor.children.FirstOrDefault(db =>
                                   (db.action.ArgType as DataCacheToolToolType?) == toolType);
                                if (toolDescriptor != null)
                                    descriptor.Assign(ChartAction.Create(ChartActionKind.SelectTool, toolType, true), actionProcessor);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches both subscriptions made in the constructor, so the processor and the timer's
        /// window stop calling into a disposed toolbar.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (actionProcessor != null)
                actionProcessor.StateChanged -= _processor_StateChanged;

            if (Utils.IsSTPInstallation && AppState.ChromeWindow != null)
                AppState.ChromeWindow.GuiTimerTick1Elapsed -= OnMouseMove;
            else if (MainForm.Instance != null)
                MainForm.Instance.GuiTimerTick1Elapsed -= OnMouseMove;

            base.Dispose(disposing);
        }

        void _processor_StateChanged(object sender, EventArgs eventArgs)
        {
            UpdateToolBarButtonStates();
        }

        /// <summary>
        /// Moves to the UI thread with BeginInvoke when called from another thread. It returns
        /// before the handle exists, since BeginInvoke needs a handle.
        /// </summary>
        void UpdateToolBarButtonStates()
        {
            if (!this.IsHandleCreated)
                return;

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { UpdateToolBarButtonStates(); }));
                return;
            }

            foreach (ToolStripItem item in Items)
            {
                var tsButton = item as ToolStripButton;
                var descriptor = tsButton?.Tag as DrawingToolbarItem;

                if (descriptor != null)
                {
                    if (descriptor.IsToolGroup)
                    {
                        // Children are checked in order, and the button takes each child's enabled
                        // and checked state until one is checked, which also becomes the group's
                        // current tool. If none is checked, the button keeps the last child's
                        // state. With no children, the button is left unchanged.
                        foreach (var drawingToolInfo in descriptor.children)
                        {
                            var actState = actionProcessor.GetAdvancedChartActionState(drawingToolInfo.action);
                            tsButton.Enabled = actState.Enabled;
                            tsButton.Checked = actState.IsChecked;

                            if (actState.IsChecked)
                            {
                                descriptor.Assign(drawingToolInfo.action, actionProcessor);
                                tsButton.Invalidate();
                                break;
                            }
                        }
                    }
                    else
                    {
                        var actState = actionProcessor.GetAdvancedChartActionState(descriptor.action);
                        tsButton.Enabled = actState.Enabled;
                        tsButton.Checked = actState.IsChecked;
                    }

                }
            }
        }



        /// <summary>
        /// Skips the tooltip service when the text is unchanged, so repeated enter events do not
        /// set the same tooltip again.
        /// </summary>
        private void SetToolTip(string toolTip)
        {
            if (currentToolTip == toolTip)
                return;
            ToolTipHelper.ToolTipService().SetToolTip(this, toolTip, false, false);
            currentToolTip = toolTip;
        }

        /// <summary>
        /// Reloads item images and tooltips from the processor for every top-level item and, for
        /// groups, for each child.
        /// </summary>
        public void ThemeChanged()
        {
            foreach (var item in this.Items)
            {
                var descriptor = ((ToolStripItem)item).Tag as DrawingToolbarItem;
                if (descriptor != null)
                {
                    descriptor.RefreshFromProcessor(actionProcessor);

                    if (descriptor.IsToolGroup)
                    {
                        foreach (var drawingToolInfo in descriptor.children)
                        {
                            drawingToolInfo.RefreshFromProcessor(actionProcessor);
                        }
                    }
                }
            }
        }

        public void Localize()
        {
            foreach (ToolStripItem item in this.Items)
            {
                var descriptor = item.Tag as DrawingToolbarItem;
                if (descriptor != null)
                    item.ToolTipText = Localizer.GetValueOrEqualToKey(descriptor.ToolTip);
            }
        }
        #region IToolTipFactory Members

        /// <summary>
        /// A horizontal layout puts tooltips to the right and any other layout puts them below. The
        /// setter ignores assignments.
        /// </summary>
        public TooltipDirection2 TooltipDirection
        {
            get
            {
                if (this.LayoutStyle == ToolStripLayoutStyle.HorizontalStackWithOverflow)
                    return TooltipDirection2.Right;
                else
                    return TooltipDirection2.Bottom;
            }
            set
            {
            }
        }

        /// <summary>
        /// Screen rectangle of the item under the cursor, or an empty rectangle when the cursor is
        /// over no item.
        /// </summary>
        public Rectangle TooltipArea
        {
            get
            {
                ToolStripItem tsItem = this.GetItemAt(this.PointToClient(Cursor.Position));

                if (tsItem != null)
                    return this.RectangleToScreen(tsItem.Bounds);
                else
                    return new Rectangle();
            }
        }

        #endregion
    }
}
