/*
 * Turns an ordered list of RibbonCommand objects into toolbar items and reports clicks and drags
 * on those items as commands. Setting ButtonKeys resolves ids through RibbonCommand.commandsById
 * and calls RebuildItems, which recreates every item and stores each command in its button's Tag.
 * OnItemClicked and OnMouseMove later read that Tag to raise ButtonClicked and ButtonDragged.
 * Built-in tooltips are replaced by ToolTipR: item hover handlers push text for both the strip and
 * its overflow dropdown, and Dispose unregisters both. ThemeChanged, Localize and UpdateVisibility
 * update the existing items in place without rebuilding them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using com.TalnoNor.Base.Localization;
using com.TalnoNor.Trading.util;

namespace AccountLookup
{
    public partial class AdvancedToolStrip : ToolStrip, Resources.IThemeable, ILocalizable, HeaderControl, Controls2.IToolTipHost
    {
        public List<string> ButtonKeys
        {
            get
            {
                // Builds a fresh list on each read, so changing the returned list does not change
                // the strip; assign a new list to apply changes.
                List<string> keys = new List<string>();
                {
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        keys.Add(buttons[i].Id);
                    }
                }

                return keys;
            }
            set
            {
                // Each "SEPARATOR" entry becomes a new MenuSeparator, and ids missing from
                // commandsById are skipped without error; for example, ["A", "SEPARATOR", "X"]
                // with only A registered yields A followed by a separator.
                List<RibbonCommand> new_buttons = new List<RibbonCommand>();

                for (int i = 0; i < value.Count; i++)
                {
                    if (value[i] == "SEPARATOR")
                    {
                        new_buttons.Add(new MenuSeparator());
                    }
                    else
                    {
                        RibbonCommand aux;

                        if (RibbonCommand.commandsById.TryGetValue(value[i], out aux))
                        {
                            new_buttons.Add(aux);
                        }
                    }
                }

                // The list is replaced before RebuildItems, which reads it; the visible items
                // change only when RebuildItems runs.
                buttons = new_buttons;
                RebuildItems();
            }
        }

        public bool InHeaderNow
        {
            get => inHeaderNow;
            set => inHeaderNow = value;
        }

        public AdvancedToolStrip()
        {
            buttons = new List<RibbonCommand>();
            dragStartPoint = Point.Empty;

            // The renderer is set before ThemeChanged below, which forwards the theme to the
            // renderer when it is IThemeable.
            Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            ImageScalingSize = new Size(24, 24);
            Stretch = true;

            MinimumSize = new Size(10, 36);
            // Built-in tooltips are off on the strip and on its overflow dropdown. Tooltips go
            // only through ToolTipR, which OnItemMouseEnter and OnItemMouseLeave drive.
            ShowItemToolTips = false;
            OverflowButton.DropDown.ShowItemToolTips = false;

            ThemeChanged();

            // Registers the strip and its overflow dropdown with ToolTipR using an empty
            // tooltip, so later calls only change the text. This relies on currentToolTip starting
            // as something other than "".
            ShowToolTip("");
        }

        #region mainButtons

        /// <summary>
        /// Lets items created outside RebuildItems use the same ToolTipR hover tooltips; a null
        /// item is ignored. RebuildItems detaches these handlers again only from ToolStripButton
        /// items.
        /// </summary>
        public void AttachHoverHandlers(ToolStripItem button)
        {
            if (button != null)
            {
                button.MouseEnter += OnItemMouseEnter;
                button.MouseLeave += OnItemMouseLeave;
            }
        }

        /// <summary>
        /// Detaches hover handlers from the current buttons before clearing them, so discarded
        /// items no longer call into this strip. It then makes one item per command: a
        /// ToolStripSeparator for each MenuSeparator and a ToolStripButton otherwise. Tag holds the
        /// command itself, which clicks, drags, Localize, UpdateVisibility and FindButton rely on.
        /// </summary>
        public void RebuildItems()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                ToolStripButton button = Items[i] as ToolStripButton;

                if (button != null)
                {
                    button.MouseEnter -= OnItemMouseEnter;
                    button.MouseLeave -= OnItemMouseLeave;
                }
            }
            Items.Clear();

            List<ToolStripItem> new_items = new List<ToolStripItem>();
            List<RibbonCommand> buttons_list = new List<RibbonCommand>(buttons);

            for (int i = 0; i < buttons_list.Count; i++)
            {
                if (buttons_list[i] is MenuSeparator)
                {
                    new_items.Add(new ToolStripSeparator());
                }
                else
                {
                    ToolStripButton toolStripButton = new ToolStripButton(Charting.Localization2.Translate(buttons_list[i].TitleKey), buttons_list[i].DefaultImage);
                    toolStripButton.ToolTipText = Charting.Localization2.Translate(Charting.Localization2.Translate(buttons_list[i].ToolTipKey));
                    toolStripButton.Tag = buttons_list[i];
                    toolStripButton.DisplayStyle = buttons_list[i].DisplayStyle;
                    toolStripButton.Alignment = (buttons_list[i].AlignRight) ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
                    // The fixed 36 by 36 size holds only for buttons left with AutoSize false
                    // below; text styles size themselves to their content.
                    toolStripButton.Width = 36;
                    toolStripButton.Height = 36;
                    toolStripButton.Margin = new Padding(0, 0, 0, 0);

                    // Text-only and None styles take the theme's content color, ImageAndText
                    // stacks the image above the text, and any other style, such as Image, keeps
                    // the fixed size.
                    if (buttons_list[i].DisplayStyle == ToolStripItemDisplayStyle.Text || buttons_list[i].DisplayStyle == ToolStripItemDisplayStyle.None)
                    {
                        toolStripButton.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
                        toolStripButton.AutoSize = true;
                    }
                    else if (buttons_list[i].DisplayStyle == ToolStripItemDisplayStyle.ImageAndText)
                    {
                        toolStripButton.AutoSize = true;
                        toolStripButton.TextImageRelation = TextImageRelation.ImageAboveText;

                        toolStripButton.TextAlign = ContentAlignment.BottomCenter;
                        toolStripButton.ImageAlign = ContentAlignment.TopCenter;
                    }
                    else
                    {
                        toolStripButton.AutoSize = false;
                    }

                    toolStripButton.MouseEnter += OnItemMouseEnter;
                    toolStripButton.MouseLeave += OnItemMouseLeave;

                    // Compares references, so the Tag matches only when it is the very object
                    // registered under that id, as the ButtonKeys setter stores it. The
                    // lock-trading button is checked when Utils.IsReadOnlyMode is true at rebuild
                    // time.
                    if (toolStripButton.Tag == RibbonCommand.commandsById["ENVIROMENT_LOCKTRADING"])
                    {
                        toolStripButton.Checked = Utils.IsReadOnlyMode;
                    }

                    new_items.Add(toolStripButton);
                }
            }
            Items.AddRange(new_items.ToArray());
        }

        /// <summary>
        /// Skips calls whose text equals the last text sent, so ToolTipR is updated only when the
        /// text changes. The same text goes to the strip and to its overflow dropdown, so items
        /// shown in the overflow menu get tooltips too.
        /// </summary>
        private void ShowToolTip(string toolTip)
        {
            if (currentToolTip != toolTip)
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(this, toolTip, false, false);
                TooltipTypes.ToolTipR.Instance().SetToolTip(this.OverflowButton.DropDown, toolTip, false, false);
                currentToolTip = toolTip;
            }
        }

        private void OnItemMouseLeave(object sender, EventArgs e)
        {
            if (sender is ToolStripItem)
            {
                ShowToolTip("");
            }
        }

        private void OnItemMouseEnter(object sender, EventArgs e)
        {
            if (sender is ToolStripItem)
            {
                ShowToolTip(((ToolStripItem)sender).ToolTipText);
            }
        }

        /// <summary>
        /// Runs the base handler first, so ItemClicked subscribers see the click before
        /// ButtonClicked handlers. A press on a split button's arrow alone only opens its dropdown
        /// and raises no command, unless its button part is pressed as well. Items whose Tag is not
        /// a RibbonCommand raise nothing.
        /// </summary>
        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            base.OnItemClicked(e);

            if (e.ClickedItem is ToolStripSplitButton && (e.ClickedItem as ToolStripSplitButton).DropDownButtonPressed)
            {
                if (!(e.ClickedItem is ToolStripSplitButton) || !(e.ClickedItem as ToolStripSplitButton).ButtonPressed)
                {
                    return;
                }
            }

            if (ToolStripButtonClicked != null && e.ClickedItem != null && e.ClickedItem.Tag is RibbonCommand)
            {
                ToolStripSplitButton button = e.ClickedItem as ToolStripSplitButton;

                // An open split-button dropdown is closed before the command handlers run.
                if (button != null && button.DropDown != null && button.DropDown.Visible)
                {
                    button.DropDown.Close();
                }

                ToolStripButtonClicked((RibbonCommand)e.ClickedItem.Tag);
            }
        }

        /// <summary>
        /// Subscribes with a compare-and-swap loop: it combines the handler with a snapshot of the
        /// field and retries whenever another thread changed the field before the swap, so
        /// concurrent subscriptions and removals are not lost.
        /// </summary>
        public event AccountLookup.ActionEventHandler ButtonClicked
        {
            add
            {
                AccountLookup.ActionEventHandler delegate1, delegate2 = this.ToolStripButtonClicked;
                do
                {
                    delegate1 = delegate2;
                    AccountLookup.ActionEventHandler delegate3 = (AccountLookup.ActionEventHandler)global::System.Delegate.Combine(delegate1, value);
                    delegate2 = System.Threading.Interlocked.CompareExchange(ref this.ToolStripButtonClicked, delegate3, delegate1);
                }
                while (delegate2 != delegate1);
            }
            remove
            {
                AccountLookup.ActionEventHandler delegate1, delegate2 = this.ToolStripButtonClicked;
                do
                {
                    delegate1 = delegate2;
                    AccountLookup.ActionEventHandler delegate3 = (AccountLookup.ActionEventHandler)global::System.Delegate.Remove(delegate1, value);
                    delegate2 = System.Threading.Interlocked.CompareExchange(ref this.ToolStripButtonClicked, delegate3, delegate1);
                }
                while (delegate2 != delegate1);
            }
        }

        /// <summary>
        /// Same lock-free pattern as ButtonClicked; OnMouseMove raises this event when a panel
        /// command is dragged.
        /// </summary>
        public event AccountLookup.ActionEventHandler ButtonDragged
        {
            add
            {
                AccountLookup.ActionEventHandler delegate1, delegate2 = this.ToolStripButtonDragged;
                do
                {
                    delegate1 = delegate2;
                    AccountLookup.ActionEventHandler delegate3 = (AccountLookup.ActionEventHandler)global::System.Delegate.Combine(delegate1, value);
                    delegate2 = System.Threading.Interlocked.CompareExchange(ref this.ToolStripButtonDragged, delegate3, delegate1);
                }
                while (delegate2 != delegate1);
            }
            remove
            {
                AccountLookup.ActionEventHandler delegate1, delegate2 = this.ToolStripButtonDragged;
                do
                {
                    delegate1 = delegate2;
                    AccountLookup.ActionEventHandler delegate3 = (AccountLookup.ActionEventHandler)global::System.Delegate.Remove(delegate1, value);
                    delegate2 = System.Threading.Interlocked.CompareExchange(ref this.ToolStripButtonDragged, delegate3, delegate1);
                }
                while (delegate2 != delegate1);
            }
        }

        /// <summary>
        /// The strip and its overflow dropdown share one background color, while the overflow
        /// button gets its own. Only ToolStripButton items get the theme's content color and
        /// default font, so separators keep their own look.
        /// </summary>
        public void ThemeChanged()
        {
            BackColor = OverflowButton.DropDown.BackColor = AppContext2.Instance.ThemeColors.Colors.AdvancedToolStrip_BackColor;
            OverflowButton.BackColor = AppContext2.Instance.ThemeColors.Colors.AdvancedToolStrip_OverflowButton_BackColor;

            foreach (object item in Items)
            {
                if (item is ToolStripButton)
                {
                    ((ToolStripButton)item).ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
                    ((ToolStripButton)item).Font = AppContext2.Instance.GetFonts().GetDefaultFont();
                }
            }

            if (Renderer is Resources.IThemeable)
            {
                ((Resources.IThemeable)Renderer).ThemeChanged();
            }

            Font = AppContext2.Instance.GetFonts().GetDefaultFont();
        }

        /// <summary>
        /// Retranslates text and tooltips of command-tagged items in place, without rebuilding. A
        /// tooltip already sent to ToolTipR keeps its old text until the pointer enters an item
        /// again.
        /// </summary>
        public void Localize()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Tag is RibbonCommand)
                {
                    Items[i].ToolTipText = Charting.Localization2.Translate(((RibbonCommand)Items[i].Tag).ToolTipKey);
                    Items[i].Text = Charting.Localization2.Translate(((RibbonCommand)Items[i].Tag).TitleKey);
                }
            }
        }

        /// <summary>
        /// Copies each command's Visible flag onto its item; items without a command keep their
        /// visibility. Hidden items are also skipped by GetVisibleItemAt, so they cannot start a
        /// drag.
        /// </summary>
        public void UpdateVisibility()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                RibbonCommand manager_button = Items[i].Tag as RibbonCommand;

                if (manager_button != null)
                {
                    Items[i].Visible = manager_button.Visible;
                }
            }
        }

        /// <summary>
        /// Returns the first item whose command Id equals id, or null when none matches or when the
        /// matching item is not a ToolStripButton.
        /// </summary>
        public ToolStripButton FindButton(string id)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Tag is RibbonCommand && (Items[i].Tag as RibbonCommand).Id == id)
                {
                    return Items[i] as ToolStripButton;
                }
            }

            return null;
        }

        #endregion

        #region Dragging

        /// <summary>
        /// Records the press point only when it falls on a visible item whose command IsPanel.
        /// Otherwise the point is reset to Point.Empty, which marks that no drag is pending.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mea)
        {
            base.OnMouseDown(mea);
            dragStartPoint = mea.Location;

            ToolStripItem item = GetVisibleItemAt(dragStartPoint);
            if (item == null || !(item.Tag is RibbonCommand) || !((RibbonCommand)item.Tag).IsPanel)
            {
                dragStartPoint = Point.Empty;
            }

            Focus();
        }

        /// <summary>
        /// Starts a drag once the left button moves more than 3 pixels from the press point on
        /// either axis: a press at (10, 10) fires at (14, 11) but not at (13, 12). The event fires
        /// once per press because the point is then reset.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs mea)
        {
            base.OnMouseMove(mea);

            if (mea.Button == MouseButtons.Left)
            {
                if (!dragStartPoint.IsEmpty)
                {
                    if (Math.Abs(mea.X - dragStartPoint.X) > 3 || Math.Abs(mea.Y - dragStartPoint.Y) > 3)
                    {
                        // An exception from the item lookup or from a handler is swallowed;
                        // dragStartPoint then stays set, so the next move tries again.
                        try
                        {
                            if (ToolStripButtonDragged != null)
                            {
                                ToolStripButtonDragged(((RibbonCommand)(GetVisibleItemAt(dragStartPoint).Tag)));
                            }
                            dragStartPoint = Point.Empty;
                        }
                        catch { }
                    }
                }
            }
        }

        private ToolStripItem GetVisibleItemAt(Point pt)
        {
            ToolStripItem ret = null;

            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Visible)
                {
                    if (Items[i].Bounds.Contains(pt))
                    {
                        ret = Items[i];
                        break;
                    }
                }
            }
            return ret;
        }

        protected override void OnMouseUp(MouseEventArgs mea)
        {
            base.OnMouseUp(mea);
            // Releasing a button ends a pending drag that never passed the 3-pixel threshold.
            dragStartPoint = Point.Empty;
        }

        /// <summary>
        /// Unregisters the strip and its overflow dropdown from ToolTipR, matching the registration
        /// made by ShowToolTip in the constructor, before the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            TooltipTypes.ToolTipR.Instance().RemoveTooltip(this);
            TooltipTypes.ToolTipR.Instance().RemoveTooltip(this.OverflowButton.DropDown);
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Tooltips appear above a horizontal strip with overflow and to the west in any other
        /// layout; the setter ignores its value.
        /// </summary>
        public AdvancedControls.TooltipPlacement TooltipDirection
        {
            get => LayoutStyle == ToolStripLayoutStyle.HorizontalStackWithOverflow
                ? AdvancedControls.TooltipPlacement.NORTH
                : AdvancedControls.TooltipPlacement.WEST;
            set { }
        }

        /// <summary>
        /// Gives the screen rectangle of the item under the cursor, or an empty rectangle when the
        /// cursor is over no item.
        /// </summary>
        public Rectangle TooltipArea
        {
            get
            {
                var item = GetItemAt(PointToClient(Cursor.Position));
                return item == null ? new Rectangle() : RectangleToScreen(item.Bounds);
            }
        }
    }
}
