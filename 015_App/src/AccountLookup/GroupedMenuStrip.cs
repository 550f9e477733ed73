/*
 * Builds a menu strip from a list of MenuGroup models. Assigning Groups rebuilds the top-level
 * items, and CreateGroupItem turns each group's nested groups, separators and commands into menu
 * items recursively, storing each model in the item's Tag. Clicks on command items are passed on
 * through ButtonClicked with the tagged RibbonCommand. Localize and UpdateItemsVisibility walk the
 * item tree and read text and visibility back from those Tags, so they depend on the Tags set at
 * build time. ThemeChanged refreshes the font, the back colour and the brush OnPaint uses to mark
 * top-level items whose submenus contain a disabled entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace AccountLookup
{
    public partial class GroupedMenuStrip : MenuStrip, Resources.IThemeable, ILocalizable
    {
        /// <summary>
        /// Write-only: there is no getter, and every assignment rebuilds all items at once.
        /// </summary>
        public List<MenuGroup> Groups
        {
            set
            {
                groups = value;
                RebuildItems();
            }
        }

        /// <summary>
        /// The list starts empty so that RebuildItems works before any Groups are assigned;
        /// ThemeChanged runs after the renderer is set, so the renderer is themed as well.
        /// </summary>
        public GroupedMenuStrip()
        {
            groups = new List<MenuGroup>();

            AutoSize = true;

            Renderer = App.Runtime.ThemedMenuRenderer.Instance;

            activeItemId = string.Empty;
            ThemeChanged();
        }

        /// <summary>
        /// Clears the strip and adds one top-level item per group, in list order.
        /// </summary>
        public void RebuildItems()
        {
            Items.Clear();

            for (int i = 0; i < groups.Count; i++)
            {

                // This must come before CreateGroupItem: that method attaches the group's
                // DropDownClosed delegate value to the menu item, and a delegate added later would
                // not be included. As a result, the menu item arrives as sender, and this only
                // happens for groups that have items.
                groups[i].DropDownClosed += new EventHandler(OnGroupDropDownClosed);

                Items.Add(CreateGroupItem(groups[i], new EventHandler(OnItemClicked)));
            }

        }

        /// <summary>
        /// Re-enables each direct child model of the closed menu: a child group and its immediate
        /// items, or a command. Separators are skipped by OfType.
        /// </summary>
        private void OnGroupDropDownClosed(object sender, EventArgs ev)
        {
            foreach (var i in ((ToolStripMenuItem)sender).DropDownItems.OfType<ToolStripMenuItem>())
            {
                MenuGroup value = (i.Tag as MenuGroup);
                if (value != null)
                {
                    value.Enabled = true;
                    for (int j = 0; j < value.Items.Count; j++)
                    {
                        value.Items[j].Enabled = true;
                    }
                }
                else
                {
                    (i.Tag as RibbonCommand).Enabled = true;
                }
            }
            // The dots drawn in OnPaint depend on Enabled, so the strip must repaint after the
            // flags are reset.
            Invalidate();
        }

        /// <summary>
        /// Searches only top-level items and their direct drop-down items, so commands nested
        /// deeper are never found. Any exception, such as a non-menu item failing the foreach cast,
        /// is swallowed and null is returned.
        /// </summary>
        public ToolStripItem FindItemById(string id)
        {
            try
            {
                foreach (ToolStripMenuItem item in Items)
                {
                    if (item.Tag is RibbonCommand && ((RibbonCommand)item.Tag).Id == id)
                    {
                        return item;
                    }

                    if (item.DropDownItems != null && item.DropDownItems.Count > 0)
                    {
                        for (int i = 0; i < item.DropDownItems.Count; i++)
                        {
                            if (item.DropDownItems[i].Tag is RibbonCommand && ((RibbonCommand)item.DropDownItems[i].Tag).Id == id)
                            {
                                return item.DropDownItems[i];
                            }
                        }
                    }

                }
            }
            catch
            { }

            return null;
        }

        /// <summary>
        /// Recursive and static. Only leaf command items get ItemClick; group items and separators
        /// get no click handler.
        /// </summary>
        public static ToolStripMenuItem CreateGroupItem(MenuGroup action, EventHandler ItemClick)
        {
            ToolStripMenuItem groupItem = new ToolStripMenuItem(Charting.Localization2.Translate(action.TitleKey));

            groupItem.Tag = action;

            // With Aero enabled, the standard drop shadow is turned off and the DWM calls below
            // run on every paint of the drop-down.
            if (NativeMethods.IsAeroEnabled)
            {
                groupItem.DropDown.DropShadowEnabled = false;

                groupItem.DropDown.Paint += (object sender, PaintEventArgs e) =>
                {
                    int useRoundedCorners = 2;
                    NativeMethods.DwmSetWindowAttribute(groupItem.DropDown.Handle, 2, ref useRoundedCorners, 4);
                    OrderEntry2.Win32Helper.EnableDropShadow(groupItem.DropDown.Handle);
                    NativeMethods.FrameExtents margins = new NativeMethods.FrameExtents
                    {
                        LeftWidth = 1,
                        RightWidth = 0,
                        TopHeight = 0,
                        BottomHeight = 0
                    };
                    // Extends the window frame into the client area by one pixel on the left edge
                    // only.
                    NativeMethods.DwmExtendFrameIntoClientArea(groupItem.DropDown.Handle, ref margins);
                };
            }

            for (int i = 0; i < action.Items.Count; i++)
            {
                if (action.Items[i] is MenuGroup)
                {
                    // The same click handler is passed down, so commands at any depth reach the
                    // same handler.
                    groupItem.DropDownItems.Add(CreateGroupItem((MenuGroup)action.Items[i], ItemClick));
                }
                else if (action.Items[i] is MenuSeparator)
                {
                    ToolStripSeparator cont = new ToolStripSeparator();
                    cont.Tag = action.Items[i];
                    groupItem.DropDownItems.Add(cont);
                }
                else
                {
                    // Leaf text is translated from TitleKey when the item is built; Localize later
                    // retranslates it.
                    ToolStripMenuItem menuItem = new ToolStripMenuItem(Charting.Localization2.Translate(action.Items[i].TitleKey), action.Items[i].MenuDefaultImage);
                    menuItem.Tag = action.Items[i];
                    menuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                    menuItem.Click += ItemClick;
                    groupItem.DropDownItems.Add(menuItem);
                }
            }

            // A group with no items gets neither of its opening or closing handlers.
            if (action.Items.Count > 0 && action.DropDownOpening != null)
            {
                groupItem.DropDownOpening += action.DropDownOpening;
            }
            if (action.Items.Count > 0 && action.DropDownClosed != null)
            {
                groupItem.DropDownClosed += action.DropDownClosed;
            }

            return groupItem;
        }

        /// <summary>
        /// Forwards a click only when there is a subscriber and the sender's Tag is a
        /// RibbonCommand.
        /// </summary>
        public void OnItemClicked(object sender, EventArgs e)
        {
            if (ButtonClicked != null && sender is ToolStripMenuItem && ((ToolStripMenuItem)sender).Tag is RibbonCommand)
                ButtonClicked.Invoke((RibbonCommand)((ToolStripMenuItem)sender).Tag);
        }

        public event ActionEventHandler ButtonClicked;

        public void ThemeChanged()
        {
            if (Renderer is Resources.IThemeable)
                ((Resources.IThemeable)Renderer).ThemeChanged();

            // A new brush is created on each theme change for OnPaint to use.
            Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            BackColor = AppContext2.Instance.ThemeColors.Colors.AdvancedMenuStrip_BackColor;
            dotBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.MenuStripDotColor);
        }

        public void Localize()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                LocalizeItem(Items[i]);
            }
        }

        /// <summary>
        /// Recursive. Only items tagged with a RibbonCommand get new text, but every drop-down
        /// child is visited.
        /// </summary>
        public static void LocalizeItem(ToolStripItem item)
        {
            if (item.Tag is RibbonCommand)
            {
                item.Text = Charting.Localization2.Translate(((RibbonCommand)item.Tag).TitleKey);
            }

            ToolStripMenuItem parent = item as ToolStripMenuItem;
            if (parent == null)
                return;

            for (int i = 0; i < parent.DropDownItems.Count; i++)
            {
                LocalizeItem(parent.DropDownItems[i]);
            }
        }

        public void UpdateItemsVisibility()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                UpdateItemVisibility(Items[i]);
            }
        }

        /// <summary>
        /// An item tagged with a command is shown when the command's Visible is true and
        /// Localizer.IsHidden is false for its TitleKey. A parent that has children then stays
        /// visible only if it passed that test itself and at least one non-separator child's
        /// command has Visible true. For example, a group whose only children are a separator and a
        /// command with Visible false ends up hidden. An untagged parent with children is always
        /// hidden, because IsGoneVal stays null.
        /// </summary>
        public static void UpdateItemVisibility(ToolStripItem item)
        {
            bool? IsGoneVal = null;

            RibbonCommand actionBase = item.Tag as RibbonCommand;
            if (actionBase != null)
            {
                IsGoneVal = Localization.Localizer.IsHidden(actionBase.TitleKey);

                item.Visible = actionBase.Visible && !IsGoneVal.Value;
            }

            ToolStripMenuItem parent = item as ToolStripMenuItem;
            if (parent == null)
                return;

            bool atleastOneVisible = false;

            for (int i = 0; i < parent.DropDownItems.Count; i++)
            {
                UpdateItemVisibility(parent.DropDownItems[i]);

                // This tests the command's Visible flag, not the item's computed visibility, so a
                // child hidden only by IsHidden still counts as visible here.
                if (parent.DropDownItems[i].Tag is RibbonCommand && ((RibbonCommand)parent.DropDownItems[i].Tag).Visible && !(parent.DropDownItems[i] is ToolStripSeparator))
                {
                    atleastOneVisible = true;
                }
            }

            if (parent.DropDownItems.Count > 0)
            {
                parent.Visible = atleastOneVisible && IsGoneVal.HasValue && !IsGoneVal.Value;
            }
        }

        public MenuGroup GetGroup(string groupName)
        {
            // Casts every top-level Tag to MenuGroup. SingleOrDefault returns null when no Id
            // matches and throws when two groups share the Id.
            return Items.OfType<ToolStripMenuItem>().Select(i => ((MenuGroup)i.Tag)).SingleOrDefault(g => g.Id == groupName);
        }

        /// <summary>
        /// For each top-level item, draws an 8×8 dot at its top-right corner for every child that
        /// is disabled or has a disabled submenu entry. For example, an item with Bounds.Right of
        /// 120 gets a dot from x 112 to 120 and y 0 to 8.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // ToList snapshots the collections before painting.
            foreach (ToolStripMenuItem main in Items.OfType<ToolStripMenuItem>().ToList())
            {
                foreach (ToolStripMenuItem child in main.DropDownItems.OfType<ToolStripMenuItem>().ToList())
                {
                    if ((child.Tag as RibbonCommand).Enabled)
                    {
                        if (!child.DropDownItems.OfType<ToolStripMenuItem>().Any(i => !(i.Tag as RibbonCommand).Enabled))
                        {
                            continue;
                        }
                    }

                    e.Graphics.FillEllipse(dotBrush, new Rectangle(main.Bounds.Right - 8, 0, 8, 8));
                }
            }
        }
    }
}
