/*
 * Draws a row of tabs held in a TabItemCollection, in one of several visual styles, and handles
 * selection, hover, per-tab close/action/more buttons, drag reordering and overflow when the tabs
 * do not fit. OnPaint makes two passes: a measuring pass that decides whether every tab fits, then
 * a painting pass that starts at scrolledIndex, stops at maxX and records each tab's
 * DisplayRectangle and Displayed flag. The mouse handlers, tooltips and the overflow menu all
 * hit-test against those rectangles from the last paint. Selection always goes through SelectTab,
 * which sets the Selected flags, recomputes the scroll position, raises SelectedTabChanged and
 * swaps the attached controls. Brushes, pens and tab images are static, shared by every strip, and
 * rebuilt by a static theme handler.
 */
namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using AdvancedControls;
    using App.Runtime;
    using App.Shared;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [ComponentName("AdvancedTabStrip")]
    public class AdvancedTabStrip : Control, ITooltipProvider, IIdentifiedItem
    {
        #region Constants

        public const int BORDER_LEFT_OFFSET = 8;

        public const int DEFAULT_OFFSET_BETWEEN_TABS = 2;

        /// <summary>
        /// Height of tab rectangles in the Workspace and EvoCode styles and the size of
        /// workspace-style buttons; OnPaint also reserves this width at the right for the add
        /// button and again for the action button.
        /// </summary>
        private const int TABSTRIP_WORKSPACE_HEIGHT = 25;

        /// <summary>
        /// Height of tabs and buttons in the Standard-like styles; they are placed at Height minus
        /// this value so they sit on the bottom edge, except StandardBottom tabs, which start at
        /// the top.
        /// </summary>
        private const int TABSTRIP_STANDARD_HEIGHT = 25;

        /// <summary>
        /// Gap kept on each side of the separator line drawn after the last tab; OnPaint also
        /// reserves this width at the right when the add button is hidden.
        /// </summary>
        private const int SEPARATOR_OFFSET = 8;
        #endregion Constants


        #region Properties

        /// <summary>
        /// Assigned once in the constructor from SessionIdProvider and never changed.
        /// </summary>
        public string Guid { get; }

        /// <summary>
        /// X position where the first tab starts in both paint passes; the Fit width style
        /// subtracts it twice from the strip width, once for each side.
        /// </summary>
        public int LeftPadding { get; set; }

        /// <summary>
        /// Minimal width of tab item
        /// </summary>
        public int MinTabWidth { get; set; } = 98;

        /// <summary>
        /// Upper clamp for the Fixed width style. Example: text 180 px plus 27 for padding plus 27
        /// for an action button gives 234, which is cut to 200.
        /// </summary>
        public int MAX_TAB_WIDTH = 200;

        /// <summary>
        /// Added after every visible tab's width when advancing the paint position, and reserved
        /// between visible tabs by the Fit width style.
        /// </summary>
        public int OffsetBetweenTabs { get; set; }

        /// <summary>
        /// The getter returns the first item whose Selected flag is set, or null. The setter
        /// rejects items not in TabItems, and null is passed on to SelectTab, which then clears
        /// every Selected flag.
        /// </summary>
        public AdvancedTabItem SelectedTabItem
        {
            get
            {
                for (int i = 0; i < TabItems.Count; i++)
                {
                    if (TabItems[i].Selected)
                        return TabItems[i];
                }

                return null;
            }

            set
            {
                if (value != null && !TabItems.Contains(value))
                {
                    throw new ArgumentException("Item from another TabStrip");
                }

                SelectTab(value);
            }
        }

        /// <summary>
        /// Loads the shared images and brushes once and registers a theme handler, so a later theme
        /// change rebuilds them for all strips at once.
        /// </summary>
        static AdvancedTabStrip()
        {
            ThemeChangedStatic();
            ThemeManager.Instance.AddThemeHandler(new RefreshCallback(ThemeChangedStatic));
        }

        /// <summary>
        /// Replaces every static image, brush and pen from the active theme; instances read these
        /// fields while painting, so the new values show on each strip's next repaint.
        /// </summary>
        private static void ThemeChangedStatic()
        {
            Theme t = ThemeManager.Instance.ActiveTheme;

            tabCloseImage = t.GetBitmap("c_workspaces_toolbar.tabs.16x16_icon_def_tab_close_default.png", false);
            tabCloseImageHover = t.GetBitmap("c_workspaces_toolbar.tabs.16x16_icon_def_tab_close_hover.png", false);
            tabMoreImage = t.GetBitmap("c_workspaces_toolbar.tabs.more_default.png", false);
            tabMoreImageHover = t.GetBitmap("c_workspaces_toolbar.tabs.more_hover.png", false);

            var c = t.Colors;
            workspace_tabItemDefaultBrush = new SolidBrush(c.Tabs_WorkspaceTabItemDefaultColor);
            workspace_tabItemHoverBrush = new SolidBrush(c.Tabs_WorkspaceTabItemHoverColor);
            workspace_tabItemSelectedBrush = new SolidBrush(c.Tabs_WorkspaceTabItemSelectedColor);
            standard_borderPen = new Pen(c.Tabs_StandartBorderColor);
            standard_tabItemDefaultBrush = new SolidBrush(c.Tabs_StandartTabItemDefaultColor);
            standard_tabItemHoverBrush = new SolidBrush(c.Tabs_StandartTabItemHoverColor);
            standard_tabItemSelectedBrush = new SolidBrush(c.Tabs_StandartTabItemSelectedColor);
            dynProperty_borderPen = new Pen(c.Tabs_DynPropertyBorderColor);
            dynProperty_tabItemDefaultBrush = new SolidBrush(c.Tabs_DynPropertyTabItemDefaultColor);
            dynProperty_tabItemHoverBrush = new SolidBrush(c.Tabs_DynPropertyTabItemHoverColor);
            dynProperty_tabItemSelectedBrush = new SolidBrush(c.Tabs_DynPropertyTabItemSelectedColor);
            productsTabItemBackgroundBrush = new SolidBrush(c.Tabs_ProductsBackgroundColor);
            productsTabItemForegroundDefaultBrush = new SolidBrush(c.Tabs_ProductsForegroundDefaultColor);
            productsTabItemForegroundHoveredBrush = new SolidBrush(c.Tabs_ProductsForegroundHoveredColor);
            productsTabItemForegroundSelectedBrush = new SolidBrush(c.Tabs_ProductsForegroundSelectedColor);
            // Two pixels wide and in the selected foreground color; the Products style draws it
            // under the text of the selected tab.
            productUnderlinePen = new Pen(c.Tabs_ProductsForegroundSelectedColor, 2);
            algo_tabItemBrush = new SolidBrush(c.Tabs_EvoCodeTabItemDefaultColor);
            algo_tabItemHoverBrush = new SolidBrush(c.Tabs_EvoCodeTabItemHoverColor);
            algo_tabItemSelectedBrush = new SolidBrush(c.Tabs_EvoCodeTabItemSelectedColor);
            algo_tabItemBorderPen = new Pen(c.Tabs_EvoCodeTabItemSelectedColor);
        }

        /// <summary>
        /// A non-transparent color builds a brush that GetTabItemBackgroundBrush returns for every
        /// tab, overriding all style and state brushes; Transparent or Empty drops the brush and
        /// brings the style brushes back.
        /// </summary>
        public Color TabItemsBackgroundColor
        {
            get => _tabItemsBackgrondColor;
            set
            {
                _tabItemsBackgrondColor = value;
                if (_tabItemsBackgrondColor == Color.Transparent || _tabItemsBackgrondColor == Color.Empty)
                {
                    _tabItemsBackgroundBrush = null;
                    return;
                }
                _tabItemsBackgroundBrush = new SolidBrush(_tabItemsBackgrondColor);
            }
        }

        private Brush _tabItemsBackgroundBrush;
        private Color _tabItemsBackgrondColor;

        /// <summary>
        /// OnMouseDown records a drag start point only while this is true, so no drag can begin
        /// when it is false.
        /// </summary>
        public bool CanReorderTabs;

        /// <summary>
        /// Shown for the selected tab on a click of its more-actions button, or on a right click
        /// when the tab has no such button; its Tag is set to the tab's Tag before showing.
        /// </summary>
        public ContextMenuStrip TabItemContextMenuStrip;

        /// <summary>
        /// Shown on a right click whose X lies right of GetLeftCoord, i.e. past the tabs and
        /// toolbar buttons.
        /// </summary>
        public ContextMenuStrip EmptyAreaContextMenu;

        /// <summary>
        /// Overflow menu opened by the more button; it is built with a fixed set of 20 items, so
        /// only the first 20 tabs can ever be listed in it.
        /// </summary>
        private ContextMenuStrip tabsContextMenu;

        private bool showTooltips;

        /// <summary>
        /// Setting the value re-registers or removes the tooltips at once.
        /// </summary>
        public bool ShowTooltips
        {
            get => showTooltips;
            set
            {
                showTooltips = value;
                UpdateTooltips();
            }
        }

        /// <summary>
        /// AddButtonTooltip and ActionButtonTooltip are registered on their buttons by
        /// UpdateTooltips; the three tab tooltips are shown by OnMouseMove when the cursor enters
        /// the matching button of the hovered tab.
        /// </summary>
        public string AddButtonTooltip;
        public string ActionButtonTooltip;
        public string ActionTabTooltip;
        public string CloseTabTooltip;
        public string MoreTabTooltip;

        /// <summary>
        /// When enabled, the strip itself is registered with empty text so OnMouseMove can later
        /// swap in per-tab and per-button tips; when disabled all three registrations are removed.
        /// </summary>
        public void UpdateTooltips()
        {
            if (showTooltips == true)
            {
                ToolTipForm.Instance.ShowTip(addButton, AddButtonTooltip, false, false);
                ToolTipForm.Instance.ShowTip(actionButton, ActionButtonTooltip, false, false);
                ToolTipForm.Instance.ShowTip(this, "", false, false);
            }
            else
            {
                ToolTipForm.Instance.RemoveTip(addButton);
                ToolTipForm.Instance.RemoveTip(actionButton);
                ToolTipForm.Instance.RemoveTip(this);
            }
        }

        /// <summary>
        /// The getter yields -1 when nothing is selected, because IndexOf(null) finds no item. The
        /// setter treats -1 or any index at or past the end as clearing the selection.
        /// </summary>
        public int SelectedTabIndex
        {
            get => TabItems.IndexOf(SelectedTabItem);
            set
            {
                if (value != -1 && value < TabItems.Count)
                    SelectedTabItem = TabItems[value];
                else
                    SelectedTabItem = null;
            }
        }

        private AdvancedTabStripStyle advancedTabStripStyle;
        /// <summary>
        /// Changing the style reloads the more button images for that style and re-lays out the
        /// toolbar buttons vertically.
        /// </summary>
        public AdvancedTabStripStyle AdvancedTabStripStyle
        {
            get => advancedTabStripStyle;
            set
            {
                advancedTabStripStyle = value;
                UpdateMoreButtonStyle();
                UpdateButtonsSize();
            }
        }

        /// <summary>
        /// Workspace gets its own pair of more-button images; every other style uses the panel tab
        /// images, and the hover image is reused for the remaining button states.
        /// </summary>
        private void UpdateMoreButtonStyle()
        {
            Image moreDefaultImage = null;
            Image moreHoverImage = null;
            if (advancedTabStripStyle == AdvancedTabStripStyle.Workspace)
            {
                moreDefaultImage = ThemeManager.Instance.ActiveTheme.GetBitmap("c_workspaces_toolbar.workspace_more_default.png", false);
                moreHoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("c_workspaces_toolbar.workspace_more_hover.png", false);
            }
            else
            {
                moreDefaultImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.panels_tabs.14x14_icon_more_default.png", false);
                moreHoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.panels_tabs.14x14_icon_more_hover.png", false);
            }
            moreButton.ApplyImages(moreDefaultImage, moreHoverImage, moreDefaultImage, moreHoverImage, moreHoverImage, null, false);
        }

        /// <summary>
        /// Standard, EvoCode, StandardBottom and DynProperty keep 23x23 buttons on the bottom edge;
        /// Workspace and Products fall to the second branch with 25x25 buttons at the top, and only
        /// that branch sizes the action button. Left is kept here because OnPaint sets it.
        /// </summary>
        private void UpdateButtonsSize()
        {
            if (advancedTabStripStyle == AdvancedTabStripStyle.Standard ||
                advancedTabStripStyle == AdvancedTabStripStyle.EvoCode ||
                advancedTabStripStyle == AdvancedTabStripStyle.StandardBottom ||
                advancedTabStripStyle == AdvancedTabStripStyle.DynProperty)
            {
                addButton.Bounds = new Rectangle(addButton.Left, Height - TABSTRIP_STANDARD_HEIGHT, 23, 23);
                moreButton.Bounds = new Rectangle(moreButton.Left, Height - TABSTRIP_STANDARD_HEIGHT, 23, 23);
            }
            else
            {
                addButton.Bounds = new Rectangle(addButton.Left, 0, TABSTRIP_WORKSPACE_HEIGHT, TABSTRIP_WORKSPACE_HEIGHT);
                moreButton.Bounds = new Rectangle(moreButton.Left, 0, TABSTRIP_WORKSPACE_HEIGHT, TABSTRIP_WORKSPACE_HEIGHT);
                actionButton.Bounds = new Rectangle(actionButton.Left, 0, 25, 25);
            }
        }

        /// <summary>
        /// Shares OnResizeRefresh with OnSizeChanged, so the scroll position is recomputed on
        /// either notification.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            OnResizeRefresh();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            OnResizeRefresh();
        }

        /// <summary>
        /// Relies on fit and maxX from the last paint. When tabs overflow and one is selected, it
        /// walks left from the selected tab, subtracting visible widths from maxX, and keeps the
        /// leftmost index that still leaves room. Example: maxX 400, every tab 100 wide, tab 5
        /// selected and not last: x starts at 300, then i=5 gives 200 (index 5), i=4 gives 100
        /// (index 4), i=3 gives 0 and stops, so scrolledIndex becomes 4.
        /// </summary>
        private void OnResizeRefresh()
        {
            UpdateButtonsSize();
            int index = TabItems.IndexOf(this.SelectedTabItem);

            if (!fit)
            {
                if (SelectedTabItem != null)
                {
                    int x = maxX;
                    //Left tabs of selected tab are more important.
                    if (index != TabItems.Count - 1)
                        x -= GetTabItemWidth(TabItems[index]);
                    for (int i = index; i >= 0; i--)
                    {
                        if (TabItems[i].visible)
                        {
                            x -= GetTabItemWidth(TabItems[i]);
                            if (x <= 0)
                                break;
                            index = i;
                        }
                    }
                    scrolledIndex = index;
                }
            }
            else
            {
                scrolledIndex = 0;
            }
            // Repaints synchronously, which recomputes fit, maxX and every tab rectangle from the
            // new size.
            Refresh();
        }

        /// <summary>
        /// Fixed measures each tab's text; Fit splits the strip width evenly among visible tabs and
        /// never sets a right limit in OnPaint; any other value makes GetTabItemWidth return 0.
        /// </summary>
        public AdvancedTabWidthStyle WidthStyle;

        #region AddTabItem
        /// <summary>
        /// Raised by the add button's click with this strip as sender.
        /// </summary>
        public event EventHandler OnNewTabItemButtonClick;
        #endregion AddTabItem

        /// <summary>
        /// Receives a TabItemPair whose LeftTab is the previous and RightTab the new selection;
        /// raised before the attached controls are swapped.
        /// </summary>
        public event EventArgsHandler SelectedTabChanged;
        public event TabItemHandler ActionTabItem;
        /// <summary>
        /// Gets raised when user clicks remove-button on tabitem, or middle-clicks on tabitem
        /// </summary>
        public event TabItemHandler OnRemoveTabItem;
        /// <summary>
        /// Invoked for a double click on a tab body but not on its buttons; the returned task is
        /// not awaited.
        /// </summary>
        public event Func<AdvancedTabItem, Task> OnDoubleClickTabItem;
        #endregion Properties

        #region Renaming tab item
        /// <summary>
        /// In the Fixed style the width depends on the text, so the scroll position is recomputed
        /// for this tab (when tabs overflow and it is currently cut off) before repainting.
        /// </summary>
        public void RenameTabItem(AdvancedTabItem item, string text)
        {
            item.Text = text;
            UpdateButtonsSize();
			
            CalculateDisplayedTabs(item);
            Refresh();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Order in this list is the display order. AddTabItem and AddTabItems call InitTab on each
        /// item; list methods such as Add or Insert called directly do not.
        /// </summary>
        public TabItemCollection TabItems;

        /// <summary>
        /// Tab under the mouse while no drag is running; it selects hover brushes and images and is
        /// what TooltipArea reads. Cleared when the mouse leaves.
        /// </summary>
        private AdvancedTabItem hoveredTabItem;

        /// <summary>
        /// Index of the first tab the painting pass may show; tabs before it get empty rectangles
        /// and are marked not displayed.
        /// </summary>
        private int scrolledIndex;

        /// <summary>
        /// Near-aligned, character-trimmed format; only the Workspace style uses it and its
        /// right-to-left twin.
        /// </summary>
        private StringFormat textSf;

        /// <summary>
        /// Centered, path-trimmed format used by every style except Workspace.
        /// </summary>
        private StringFormat middletextSf;

        /// <summary>
        /// Used instead of the left-to-right formats when the static IsRightToLeft flag is set.
        /// </summary>
        private StringFormat rightToLeftSf;

        private StringFormat middleRightToLeftSf;

        /// <summary>
        /// The three toolbar buttons are public, but OnPaint sets their Left on every paint and
        /// hides or shows the more button itself.
        /// </summary>
        public AdvancedButton addButton;

        public AdvancedButton moreButton;

        public AdvancedButton actionButton;

        public BrandingLinkLabel brandingLink;

        /// <summary>
        /// Draws border lines from the end of the tabs to the right edge and up to LeftPadding on
        /// the left; only the Standard, StandardBottom and DynProperty styles draw them.
        /// </summary>
        public bool DrawBottomLine;

        /// <summary>
        /// Set by the painting pass to the last tab it marked displayed; the drop marker uses it to
        /// tell a drop after the last shown tab.
        /// </summary>
        private int indexOfLastVisibleTabItem;

        /// <summary>
        /// Stays -1 when the painting pass displays no tab.
        /// </summary>
        private int indexOfFirstVisibleTabItem;

        /// <summary>
        /// Tab being dragged. It is set by OnMouseMove after 3 px of horizontal movement with the
        /// left button held, and cleared by OnMouseUp or when a mouse down triggers a remove or
        /// action.
        /// </summary>
        private AdvancedTabItem movedItem;

        /// <summary>
        /// Right limit that a tab's right edge may not pass in the painting pass; -1 means no
        /// limit. Written by OnPaint and read by OnResizeRefresh and SetTabPosition.
        /// </summary>
        private int maxX = -1;

        /// <summary>
        /// True when the last measuring pass placed all tabs and the branding link left of the
        /// available edge; starting true means selections made before the first paint never scroll.
        /// </summary>
        private bool fit = true;

        /// <summary>
        /// Point.Empty means no drag can start; set only by a left press on a tab while reordering
        /// is allowed.
        /// </summary>
        private Point lastMouseDown = Point.Empty;

        /// <summary>
        /// Last mouse position; OnPaint and OnMouseUp turn it into the drop position for a dragged
        /// tab.
        /// </summary>
        private Point lastMouseMove = Point.Empty;

        /// <summary>
        /// TabItems is created first, and all three buttons exist before ThemeChanged runs at the
        /// end, because ThemeChanged applies images to them.
        /// </summary>
        public AdvancedTabStrip()
        {
            Guid = SessionIdProvider.CreateSessionGuid();
            TabItems = new TabItemCollection(this);

            textSf = new StringFormat();
            textSf.LineAlignment = StringAlignment.Center;
            textSf.Alignment = StringAlignment.Near;
            textSf.FormatFlags = StringFormatFlags.NoWrap;
            textSf.Trimming = StringTrimming.EllipsisCharacter;

            middletextSf = new StringFormat();
            middletextSf.LineAlignment = StringAlignment.Center;
            middletextSf.Alignment = StringAlignment.Center;
            middletextSf.FormatFlags = StringFormatFlags.NoWrap;
            middletextSf.Trimming = StringTrimming.EllipsisPath;


            rightToLeftSf = new StringFormat();
            rightToLeftSf.LineAlignment = StringAlignment.Center;
            rightToLeftSf.Alignment = StringAlignment.Far;
            rightToLeftSf.FormatFlags = StringFormatFlags.DirectionRightToLeft | StringFormatFlags.NoWrap;
            rightToLeftSf.Trimming = StringTrimming.EllipsisCharacter;

            middleRightToLeftSf = new StringFormat();
            middleRightToLeftSf.LineAlignment = StringAlignment.Center;
            middleRightToLeftSf.Alignment = StringAlignment.Center;
            middleRightToLeftSf.FormatFlags = StringFormatFlags.DirectionRightToLeft | StringFormatFlags.NoWrap;
            middleRightToLeftSf.Trimming = StringTrimming.EllipsisPath;



            // Together with double buffering, painting only in WM_PAINT avoids a separate
            // background erase; ResizeRedraw repaints the whole control on every resize.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;

            // add button
            addButton = new AdvancedButton();
            addButton.Style = AdvancedButtonStyle.ToolBar;
            addButton.Click += addButton_Click;
            addButton.ImageAlign = ContentAlignment.MiddleCenter;
            Controls.Add(addButton);

            // more button
            moreButton = new AdvancedButton();
            moreButton.Style = AdvancedButtonStyle.ToolBar;
            moreButton.Click += moreButton_Click;
            moreButton.ImageAlign = ContentAlignment.MiddleCenter;
            // The tooltip text lookup is skipped in design mode.
            if (!AdvancedForm.myDesignMode)
            {
                moreButton.Tooltip = ThemeManager.Lookup.Invoke("Control.AdvancedTabStrip.moreButton.ToolTip");
            }
            Controls.Add(moreButton);

            // action button
            actionButton = new AdvancedButton();
            actionButton.Style = AdvancedButtonStyle.ToolBar;
            actionButton.Visible = false;
            actionButton.ImageAlign = ContentAlignment.MiddleCenter;
            Controls.Add(actionButton);

            // branding link
            brandingLink = new BrandingLinkLabel
            {  
                Visible = true,
                TextAlign = ContentAlignment.MiddleCenter,            
                Top = 5,
                AutoSize = true,

                LinkColor = ThemeManager.Instance.ActiveTheme.Colors.EvoCodeTab_text_active,
                ForeColor = ThemeManager.Instance.ActiveTheme.Colors.EvoCodeTab_text_active
            };

            Controls.Add(brandingLink);

            tabsContextMenu = new ContextMenuStrip();
            tabsContextMenu.Font = ThemeManager.Instance.ThemeState.MenuFont;
            tabsContextMenu.Renderer = ThemedMenuRenderer.Instance;

            // Each item's Tag is its position, which it_Click maps back to the tab at that index
            // in TabItems.
            ToolStripMenuItem[] items = new ToolStripMenuItem[20];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new ToolStripMenuItem();
                items[i].Tag = i;
                items[i].Click += it_Click;
            }
            tabsContextMenu.Items.AddRange(items);

            ThemeChanged();
        }

        private void moreButton_Click(object sender, EventArgs e)
        {
            // Item texts and visibility are refreshed from the current tabs right before the menu
            // opens.
            if (tabsContextMenu != null)
            {
                UpdateTabContextMenuItems();
                tabsContextMenu.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Tags past the current tab count, left over from tabs removed since, are ignored;
        /// SelectTab itself ignores disabled tabs and the tab already selected.
        /// </summary>
        private void it_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem && ((ToolStripMenuItem)sender).Tag is int &&
                (int)((ToolStripMenuItem)sender).Tag < TabItems.Count)
                SelectTab(TabItems[(int)((ToolStripMenuItem)sender).Tag]);
        }

        #endregion Fields

        #region Methods

        /// <summary>
        /// An entry is shown only for a visible tab that the last paint did not display, so the
        /// menu lists exactly the tabs cut off by scrolling or overflow; the selected one is
        /// checked, and surplus entries are hidden.
        /// </summary>
        private void UpdateTabContextMenuItems()
        {
            for (int i = 0; i < tabsContextMenu.Items.Count; i++)
            {
                if (i >= TabItems.Count)
                    tabsContextMenu.Items[i].Visible = false;
                else
                {
                    tabsContextMenu.Items[i].Text = TabItems[i].Text;
                    tabsContextMenu.Items[i].Visible = TabItems[i].visible && !TabItems[i].Displayed;
                    ((ToolStripMenuItem)tabsContextMenu.Items[i]).Checked = TabItems[i].Selected;
                }
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            if (OnNewTabItemButtonClick != null)
            {
                OnNewTabItemButtonClick(this, e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Design mode shows only what the base control paints.
            if (AdvancedForm.myDesignMode)
                return;
            Graphics gr = e.Graphics;
            Rectangle r = DisplayRectangle;
            // The usable width loses 25 px for a visible add button, or 8 px for the separator gap
            // when it is hidden, and another 25 px for a visible action button.
            r.Width -= addButton.Visible ? TABSTRIP_WORKSPACE_HEIGHT : SEPARATOR_OFFSET;
            r.Width -= actionButton.Visible ? TABSTRIP_WORKSPACE_HEIGHT : 0;

            r.Height--;

            // Clearing the limit lets the measuring pass add up every tab without being cut off.
            maxX = -1;
            fit = true;

            int currentX = LeftPadding;

            // whether we can fit all tabs - to display "more button" if it is required
            for (int i = 0; i < TabItems.Count; i++)
                PaintTab(TabItems[i], gr, ref currentX, Rectangle.Empty, true, maxX);
            // Example: width 600 with the add button shown and action button hidden gives r.Right
            // 575; tabs ending at 560 plus a 40 px branding link make 600, which is not below 575,
            // so fit is false.
            fit = ((brandingLink.Visible) ? brandingLink.Width + currentX : currentX) < r.Right;

            // With the example above, maxX = (575 - 3) - (23 + 2) - 40 = 507. The Fit width style
            // never gets a limit because its tabs are sized to the strip.
            if (!fit && WidthStyle != AdvancedTabWidthStyle.Fit)
                maxX = (r.Width - 3) - (moreButton.Width + 2) - (brandingLink.Visible ? brandingLink.Width : 0);
            else
            {
                // When everything fits the view is reset to the first tab and no limit applies.
                scrolledIndex = 0;
                maxX = -1;
            }

            currentX = LeftPadding;

            indexOfLastVisibleTabItem = 0;
            indexOfFirstVisibleTabItem = -1;
            // actually paint tabs
            for (int i = 0; i < TabItems.Count; i++)
            {
                // Tabs scrolled off to the left get empty rectangles, so hit-testing can never
                // find them.
                if (i < scrolledIndex)
                {
                    TabItems[i].DisplayRectangle = Rectangle.Empty;
                    TabItems[i].Displayed = false;
                }
                else if (PaintTab(TabItems[i], gr, ref currentX, Rectangle.Empty, false, maxX))
                {
                    TabItems[i].Displayed = true;
                    indexOfLastVisibleTabItem = i;
                    if (indexOfFirstVisibleTabItem == -1)
                        indexOfFirstVisibleTabItem = i;
                }
                else
                {
                    for (int j = i; j < TabItems.Count; j++)
                    {
                        TabItems[j].Displayed = false;
                        TabItems[j].DisplayRectangle = Rectangle.Empty;
                    }
                    break;
                }
            }

            // Saved because repainting the selected tab below advances currentX a second time.
            int actuallyUsedTabsWidth = currentX;

            // paint selected tab actually
            AdvancedTabItem selected = SelectedTabItem;
            // The selected tab is painted again over its recorded rectangle so its border and
            // buttons lie on top of neighbouring tabs.
            if (selected != null && !selected.DisplayRectangle.IsEmpty)
                PaintTab(selected, gr, ref currentX, selected.DisplayRectangle, false, -1);

            // Drop marker: a 3 px vertical line, 21 px high, at the left edge of the target tab,
            // or at the right edge of the previous tab when the drop lands just after the last
            // shown tab.
            if (movedItem != null)
            {
                int n = GetNewPlaceForTab(lastMouseMove);
                if (n != -1)
                {
                    int newmoveX = 0;
                    int newmoveY = 0;
                    if (n < TabItems.Count && n <= indexOfLastVisibleTabItem)
                    {
                        newmoveX = TabItems[n].DisplayRectangle.Left;
                        newmoveY = TabItems[n].DisplayRectangle.Top;
                    }
                    else if (n == TabItems.Count || n == indexOfLastVisibleTabItem + 1)
                    {
                        newmoveX = TabItems[n - 1].DisplayRectangle.Right;
                        newmoveY = TabItems[n - 1].DisplayRectangle.Top;
                    }

                    using (Pen p = new Pen(ThemeManager.Instance.ActiveTheme.Colors.QuickTable_ColumnResizeActiveColor))
                    {
                        p.Width = 3;
                        e.Graphics.DrawLine(p, newmoveX, newmoveY, newmoveX, newmoveY + 21);
                    }
                }
            }

            // From here the layout continues from the end of the tabs, not from the selected tab's
            // second pass.
            currentX = actuallyUsedTabsWidth;

            int x = currentX;
            if (moreButton.Visible || addButton.Visible || !fit)
            {
                // The separator sits 7 px right of the tabs and the buttons start 9 px beyond it,
                // 16 px after the last tab in all.
                x += SEPARATOR_OFFSET - 1;
                e.Graphics.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.ToolStripSeparatorPen, x, 0, x, Height);
                x += SEPARATOR_OFFSET + 1;
            }

            // Buttons are laid out left to right: more (shown only when the tabs do not fit),
            // action (its width plus 5 px is always reserved), add, then the branding link.
            moreButton.Left = x;
            moreButton.Visible = !fit;
            if (moreButton.Visible)
                x += moreButton.Width + 1;

            actionButton.Left = x;
            x += actionButton.Width + 5;

            addButton.Left = x;
            if (addButton.Visible)
                x += addButton.Width + 1;

            brandingLink.Left = x;

            if (DrawBottomLine)
            {
                // bottom line of the rectangle
                if (AdvancedTabStripStyle == AdvancedTabStripStyle.StandardBottom)
                {
                    // StandardBottom draws the line along the top edge from the end of the tabs,
                    // plus a 5 px tick at LeftPadding.
                    e.Graphics.DrawLine(standard_borderPen, currentX, 0, Width - 1, 0);
                    e.Graphics.DrawLine(standard_borderPen, LeftPadding, 0, LeftPadding, 5);
                }
                else if (AdvancedTabStripStyle == AdvancedTabStripStyle.Standard)
                {
                    // Standard and DynProperty draw along the bottom edge on both sides of the tab
                    // area, leaving the span under the tabs to the tabs' own borders.
                    e.Graphics.DrawLine(standard_borderPen, currentX - 1, Height - 1, Width - 1, Height - 1);
                    e.Graphics.DrawLine(standard_borderPen, 0, Height - 1, LeftPadding, Height - 1);
                }
                else if (AdvancedTabStripStyle == AdvancedTabStripStyle.DynProperty)
                {
                    e.Graphics.DrawLine(dynProperty_borderPen, currentX - 1, Height - 1, Width - 1, Height - 1);
                    e.Graphics.DrawLine(dynProperty_borderPen, 0, Height - 1, LeftPadding, Height - 1);
                }
            }
        }

        /// <summary>
        /// Fixed example: text 60 px plus 27 gives 87, below MinTabWidth, so 98. Fit example: width
        /// 600, four visible tabs, OffsetBetweenTabs 2, LeftPadding 10 reserve 2*3 + 20 = 26, so
        /// each tab gets 574 / 4 = 143 after integer division. Invisible tabs are not counted.
        /// </summary>
        private int GetTabItemWidth(AdvancedTabItem tabItem)
        {
            int width = 0;
            if (WidthStyle == AdvancedTabWidthStyle.Fixed)
            {
                width = TextRenderer.MeasureText(tabItem.Text, this.Font).Width;
                width += 27;
                if (tabItem.AllowActionButton)
                    width += 27;
                if (tabItem.AllowMoreActionsButton)
                    width += 27;

                if (width < MinTabWidth)
                    width = MinTabWidth;
                else if (width > MAX_TAB_WIDTH)
                    width = MAX_TAB_WIDTH;
            }
            else if (WidthStyle == AdvancedTabWidthStyle.Fit)
            {
                int visibleTabItemsCount = TabItems.Count(x => x.visible);
                int offsetBetweenTabs = OffsetBetweenTabs * (visibleTabItemsCount - 1);
                offsetBetweenTabs += LeftPadding * 2;
                width = ((Width - offsetBetweenTabs) / visibleTabItemsCount);
            }
            return width;
        }

        /// <summary>
        /// Returns false only when the right limit is exceeded, and then draws nothing and leaves
        /// currentX unchanged. An invisible tab gets an empty rectangle, returns true and takes no
        /// space. A non-empty r reuses a recorded rectangle, which OnPaint uses to repaint the
        /// selected tab.
        /// </summary>
        private bool PaintTab(AdvancedTabItem tabItem, Graphics gr, ref int currentX, Rectangle r, bool onlyCalculate, int maxX)
        {
            if (!tabItem.visible)
            {
                tabItem.DisplayRectangle = Rectangle.Empty;
                return true;
            }

            AdvancedTabStripStyle tabStyle = AdvancedTabStripStyle;

            int width = GetTabItemWidth(tabItem);
            Rectangle rr = r;
            if (rr.IsEmpty)
            {
                switch (tabStyle)
                {
                    case AdvancedTabStripStyle.StandardBottom:
                        rr = new Rectangle(currentX, 0, width, TABSTRIP_STANDARD_HEIGHT);
                        break;
                    case AdvancedTabStripStyle.Workspace:
                    case AdvancedTabStripStyle.EvoCode:
                        rr = new Rectangle(currentX, 0, width, TABSTRIP_WORKSPACE_HEIGHT);
                        break;
                    case AdvancedTabStripStyle.Products:
                        rr = new Rectangle(currentX, 0, width, this.Height);
                        break;
                    default:
                        rr = new Rectangle(currentX, Height - TABSTRIP_STANDARD_HEIGHT, width, TABSTRIP_STANDARD_HEIGHT);
                        break;
                }
            }

            // return false if there us no room to paint tab
            if (maxX != -1 && currentX + width > maxX)
            {
                tabItem.DisplayRectangle = Rectangle.Empty;
                return false;
            }

            //Background
            if (!onlyCalculate)
            {
                Brush tabItemBackgroundBrush = GetTabItemBackgroundBrush(tabItem);
                if (tabItemBackgroundBrush != null)
                {
                    Rectangle currentTabRectangle = rr;
                    gr.FillRectangle(tabItemBackgroundBrush, currentTabRectangle);

                    Pen p = GetTabItemBackgroundPen(tabItem);
                    if (p != null)
                    {
                        if (tabItem.Selected)
                        {
                            gr.DrawLine(p, currentTabRectangle.Left, currentTabRectangle.Bottom, currentTabRectangle.Left, currentTabRectangle.Top);
                            gr.DrawLine(p, currentTabRectangle.Left, currentTabRectangle.Top, currentTabRectangle.Right, currentTabRectangle.Top);
                            gr.DrawLine(p, currentTabRectangle.Right, currentTabRectangle.Top, currentTabRectangle.Right, currentTabRectangle.Bottom);
                        }
                        else if (tabStyle == AdvancedTabStripStyle.EvoCode)
                        {
                            gr.DrawRectangle(p, currentTabRectangle.Left - p.Width, currentTabRectangle.Y, currentTabRectangle.Width + p.Width, currentTabRectangle.Height);
                        }                        
                        else
                        {
                            gr.DrawLine(p,
                                        currentTabRectangle.Right + 1,
                                        currentTabRectangle.Bottom - 1,
                                        currentTabRectangle.Left - 1,
                                        currentTabRectangle.Bottom - 1);
                        }
                    }
                }

                // Text area: 5 px in from the left, 20 px narrower and 1 px up; each action or
                // more-actions button takes another 23 px, and an action button shifts it 5 px
                // further right. Example: a 150 px tab with an action button gets text at X+10
                // with width 107.
                rr.X = rr.X + 5;
                rr.Width = rr.Width - 20;
                rr.Y--;

                var tabItemForegroundBrush = GetTabItemForegroundBrush(tabItem);

                if (tabItem.AllowActionButton)
                {
                    rr.Width = rr.Width - 23;
                }
                if (tabItem.AllowMoreActionsButton)
                {
                    rr.Width = rr.Width - 23;
                }

                if (tabItem.AllowActionButton)
                {
                    rr.X = rr.X + 5;
                }

                bool isNotWorkspaceStyle = tabStyle != AdvancedTabStripStyle.Workspace;
                StringFormat textStringFormat;
                if (IsRightToLeft)
                {
                    textStringFormat = isNotWorkspaceStyle ? middleRightToLeftSf : rightToLeftSf;
                }
                else
                {
                    textStringFormat = isNotWorkspaceStyle ? middletextSf : textSf;
                }

                switch (tabStyle)
                {
                    case AdvancedTabStripStyle.Workspace:
                        if (tabItem.Selected)
                            gr.DrawString(tabItem.Text, this.Font, tabItemForegroundBrush, rr, textStringFormat);
                        else
                            gr.DrawString(tabItem.Text, this.Font, tabItemForegroundBrush, new Rectangle(rr.X, rr.Y, rr.Width - 2, rr.Height), textStringFormat);
                        break;
                    case AdvancedTabStripStyle.Standard:
                    case AdvancedTabStripStyle.DynProperty:
                        gr.DrawString(tabItem.Text, this.Font, tabItemForegroundBrush, rr, textStringFormat);
                        break;
                    case AdvancedTabStripStyle.Products:
                        if (tabItem.Selected)
                        {
                            // The underline is the measured text width centered on the text area
                            // and extended 1 px each side. Example: area at X 105 and 100 wide
                            // with 40 px text gives center 155, half-width 21, a line from 134 to
                            // 176.
                            var textSize = gr.MeasureString(tabItem.Text, this.Font, rr.Width, textStringFormat).ToSize();
                            var lineY = rr.Bottom;
                            var lineCenterX = rr.Width / 2 + rr.X;
                            var halfWidth = textSize.Width / 2 + 1;
                            gr.DrawLine(productUnderlinePen, lineCenterX - halfWidth, lineY, lineCenterX + halfWidth, lineY);
                        }
                        gr.DrawString(tabItem.Text, this.Font, tabItemForegroundBrush, rr, textStringFormat);
                        break;
                    default:
                        gr.DrawString(tabItem.Text, this.Font, tabItemForegroundBrush, new Rectangle(rr.X, rr.Y, rr.Width - 2, rr.Height), textStringFormat);
                        break;
                }

                // Each adjustment is undone in reverse so the stored DisplayRectangle covers the
                // whole tab.
                if (tabItem.AllowActionButton)
                {
                    rr.Width = rr.Width + 23;
                }
                if (tabItem.AllowMoreActionsButton)
                {
                    rr.Width = rr.Width + 23;
                }
                if (tabItem.AllowActionButton)
                {
                    rr.X = rr.X - 5;
                }

                rr.Y++;
                rr.X = rr.X - 5;
                rr.Width = rr.Width + 20;

                // This rectangle is what hit-testing, drop placement and TooltipArea rely on until
                // the next paint.
                tabItem.DisplayRectangle = rr;

                // Only the selected tab gets buttons, placed right to left from its right edge:
                // close, then more actions, then action. Each is as wide as its image and as tall
                // as the tab, and uses its hover image when this tab is hovered with that button
                // active.
                if (tabItem.Selected)
                {
                    int tabX = rr.Right;

                    if (tabItem.AllowClose)
                    {
                        Image closeImage = tabCloseImage;

                        if (hoveredTabItem == tabItem && tabItem.ActiveButton == AdvancedTabItemActiveButton.Close)
                            closeImage = tabCloseImageHover;

                        tabItem.CloseButtonRectangle = new Rectangle(tabX - closeImage.Width,
                                                                     rr.Y,
                                                                     closeImage.Width,
                                                                     rr.Height);
                        gr.DrawImageUnscaled(closeImage, ThemeManager.CenterImageOrigin(tabItem.CloseButtonRectangle, closeImage.Size));

                        tabX -= tabItem.CloseButtonRectangle.Width;
                    }
                    else
                        tabItem.CloseButtonRectangle = Rectangle.Empty;


                    if (tabItem.AllowMoreActionsButton)
                    {
                        Image moreImage = tabMoreImage;
                        if (hoveredTabItem == tabItem && tabItem.ActiveButton == AdvancedTabItemActiveButton.More)
                        {
                            moreImage = tabMoreImageHover;
                        }
                        tabItem.MoreActionsButtonRectangle = new Rectangle(tabX - moreImage.Width,
                            rr.Y,
                            moreImage.Width,
                            rr.Height);
                        gr.DrawImageUnscaled(moreImage, ThemeManager.CenterImageOrigin(tabItem.MoreActionsButtonRectangle, moreImage.Size));

                        tabX -= tabItem.MoreActionsButtonRectangle.Width;
                    }
                    else
                    {
                        tabItem.MoreActionsButtonRectangle = Rectangle.Empty;
                    }

                    if (tabItem.AllowActionButton)
                    {
                        // The inactive images are preferred whenever they are set.
                        Image actionImage = tabItem.InactiveActionImage != null ? tabItem.InactiveActionImage : tabItem.ActionImage;

                        if (hoveredTabItem == tabItem && tabItem.ActiveButton == AdvancedTabItemActiveButton.Action)
                            actionImage = tabItem.InactiveActionImageHover != null ? tabItem.InactiveActionImageHover : tabItem.ActionImageHover;

                        tabItem.ActionButtonRectangle = new Rectangle(tabX - actionImage.Width,
                                                                     rr.Y,
                                                                     actionImage.Width,
                                                                     rr.Height);
                        gr.DrawImageUnscaled(actionImage, ThemeManager.CenterImageOrigin(tabItem.ActionButtonRectangle, actionImage.Size));
                    }
                    else
                        tabItem.ActionButtonRectangle = Rectangle.Empty;
                }
                else
                {
                    tabItem.CloseButtonRectangle = Rectangle.Empty;
                    tabItem.MoreActionsButtonRectangle = Rectangle.Empty;
                    tabItem.ActionButtonRectangle = Rectangle.Empty;
                }
            }
            // Also runs in the measuring pass, which is how the total width is summed.
            currentX = currentX + (width + OffsetBetweenTabs);

            return true;
        }

        /// <summary>
        /// Precedence is the override brush from TabItemsBackgroundColor, then the style and state.
        /// Standard and DynProperty show hover only for enabled tabs; StandardBottom always uses
        /// the selected brush; Products has one brush for every state.
        /// </summary>
        private Brush GetTabItemBackgroundBrush(AdvancedTabItem tabItem)
        {
            if (_tabItemsBackgroundBrush != null)
            {
                return _tabItemsBackgroundBrush;
            }

            var brush = (Brush)null;
            switch (AdvancedTabStripStyle)
            {
                case AdvancedTabStripStyle.Workspace:
                    if (tabItem.Selected)
                    {
                        brush = workspace_tabItemSelectedBrush;
                    }
                    else if (hoveredTabItem == tabItem)
                    {
                        brush = workspace_tabItemHoverBrush;
                    }
                    else
                    {
                        brush = workspace_tabItemDefaultBrush;
                    }
                    break;
                case AdvancedTabStripStyle.Standard:
                    if (tabItem.Selected)
                    {
                        brush = standard_tabItemSelectedBrush;
                    }
                    else if (hoveredTabItem == tabItem && tabItem.Enabled)
                    {
                        brush = standard_tabItemHoverBrush;
                    }
                    else
                    {
                        brush = standard_tabItemDefaultBrush;
                    }
                    break;
                case AdvancedTabStripStyle.DynProperty:
                    if (tabItem.Selected)
                    {
                        brush = dynProperty_tabItemSelectedBrush;
                    }
                    else if (hoveredTabItem == tabItem && tabItem.Enabled)
                    {
                        brush = dynProperty_tabItemHoverBrush;
                    }
                    else
                    {
                        brush = dynProperty_tabItemDefaultBrush;
                    }
                    break;
                case AdvancedTabStripStyle.StandardBottom:
                    brush = standard_tabItemSelectedBrush;
                    break;
                case AdvancedTabStripStyle.EvoCode:
                    if (tabItem.Selected)
                    {
                        brush = algo_tabItemSelectedBrush;
                    }
                    else if (hoveredTabItem == tabItem)
                    {
                        brush = algo_tabItemHoverBrush;
                    }
                    else
                    {
                        brush = algo_tabItemBrush;
                    }
                    break;
                case AdvancedTabStripStyle.Products:
                    brush = productsTabItemBackgroundBrush;
                    break;
            }
            return brush;
        }

        /// <summary>
        /// Only Standard, DynProperty and EvoCode have a pen; EvoCode returns it only for tabs that
        /// are neither selected nor hovered.
        /// </summary>
        private Pen GetTabItemBackgroundPen(AdvancedTabItem tabItem)
        {
            var brush = (Pen)null;
            switch (AdvancedTabStripStyle)
            {
                case AdvancedTabStripStyle.Standard:
                    brush = standard_borderPen;
                    break;
                case AdvancedTabStripStyle.DynProperty:
                    brush = dynProperty_borderPen;
                    break;
                case AdvancedTabStripStyle.EvoCode:
                    if (!tabItem.Selected && hoveredTabItem != tabItem)
                    {
                        brush = algo_tabItemBorderPen;
                    }
                    break;
            }
            return brush;
        }

        /// <summary>
        /// In the Standard family a disabled strip uses the disabled brush whatever the tab's
        /// state. Styles not listed, including Workspace, use the workspace text brushes.
        /// </summary>
        private Brush GetTabItemForegroundBrush(AdvancedTabItem tabItem)
        {
            var brush = (Brush)null;
            var tabItemIsHovered = hoveredTabItem == tabItem;
            switch (this.AdvancedTabStripStyle)
            {
                case AdvancedTabStripStyle.Standard:
                case AdvancedTabStripStyle.StandardBottom:
                case AdvancedTabStripStyle.DynProperty:
                    if (!this.Enabled)
                    {
                        brush = ThemeManager.Instance.ActiveTheme.Brushes.TabTextDisabledBrush;
                    }
                    else if (tabItem.Selected)
                    {
                        brush = ThemeManager.Instance.ActiveTheme.Brushes.TabTextActiveBrush;
                    }
                    else if (tabItemIsHovered)
                    {
                        brush = ThemeManager.Instance.ActiveTheme.Brushes.TabTextHoveredBrush;
                    }
                    else
                    {
                        brush = ThemeManager.Instance.ActiveTheme.Brushes.TabTextDefaultBrush;
                    }
                    break;
                case AdvancedTabStripStyle.EvoCode:
                    if (tabItem.Selected)
                    {
                        brush = ThemeManager.Instance.ActiveTheme.Brushes.EvoCodeTabTextActiveBrush;
                    }
                    else if (tabItemIsHovered)
                    {
                        brush = ThemeManager.Instance.ActiveTheme.Brushes.EvoCodeTabTextHoveredBrush;
                    }
                    else
                    {
                        brush = ThemeManager.Instance.ActiveTheme.Brushes.EvoCodeTabTextDefaultBrush;
                    }
                    break;
                case AdvancedTabStripStyle.Products:
                    if (tabItem.Selected)
                    {
                        brush = productsTabItemForegroundSelectedBrush;
                    }
                    else if (tabItemIsHovered)
                    {
                        brush = productsTabItemForegroundHoveredBrush;
                    }
                    else
                    {
                        brush = productsTabItemForegroundDefaultBrush;
                    }
                    break;
                default:
                    if (tabItem.Selected)
                    {
                        brush = ThemeManager.Instance.ActiveTheme.Brushes.WorkspaceTabTextActiveBrush;
                    }
                    else if (tabItemIsHovered)
                    {
                        brush = ThemeManager.Instance.ActiveTheme.Brushes.WorkspaceTabTextHoveredBrush;
                    }
                    else
                    {
                        brush = ThemeManager.Instance.ActiveTheme.Brushes.WorkspaceTabTextDefaultBrush;
                    }
                    break;
            }
            return brush;
        }
        #endregion Methods

        #region Mouse Events

        /// <summary>
        /// Repaints only when a tab was hovered; clearing lastToolTip lets the same tab's tooltip
        /// show again on re-entry.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (hoveredTabItem != null)
            {
                hoveredTabItem = null;
                Refresh();
            }

            lastToolTip = null;
        }

        private string lastToolTip;

        /// <summary>
        /// A tab's own tooltip is shown when the cursor moves onto a different tab whose tooltip
        /// differs from the last one shown.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            bool refresh = false;

            var item = GetTabItemUnderCursor(e.X, e.Y);
            if (item != null && hoveredTabItem != item)
            {
                if (item.Tooltip != lastToolTip)
                {
                    lastToolTip = item.Tooltip;
                    ToolTipForm.Instance.ShowTip(this, lastToolTip, true, false);
                }
            }

            // Hover tracking is frozen while a tab is dragged.
            if (movedItem == null)
            {
                if (hoveredTabItem != item)
                {
                    hoveredTabItem = item;

                    refresh = true;
                }

                if (hoveredTabItem == null)
                {
                    ToolTipForm.Instance.ShowTip(this, "", true, false);
                }
                else
                {
                    // Every tab's ActiveButton is recomputed; only the hovered tab can get a value
                    // other than None. Button rectangles of tabs without that button are empty, so
                    // they never contain the cursor.
                    for (int i = 0; i < TabItems.Count; i++)
                    {
                        AdvancedTabItemActiveButton newActiveButton = AdvancedTabItemActiveButton.None;

                        if (TabItems[i] != hoveredTabItem)
                            newActiveButton = AdvancedTabItemActiveButton.None;
                        else if (TabItems[i].CloseButtonRectangle.Contains(e.Location))
                            newActiveButton = AdvancedTabItemActiveButton.Close;
                        else if (TabItems[i].AllowActionButton && TabItems[i].ActionButtonRectangle.Contains(e.Location))
                            newActiveButton = AdvancedTabItemActiveButton.Action;
                        else if (TabItems[i].AllowMoreActionsButton && TabItems[i].MoreActionsButtonRectangle.Contains(e.Location))
                            newActiveButton = AdvancedTabItemActiveButton.More;

                        else
                            newActiveButton = AdvancedTabItemActiveButton.None;

                        if (TabItems[i].ActiveButton != newActiveButton)
                        {
                            refresh = true;
                            TabItems[i].ActiveButton = newActiveButton;

                            if (newActiveButton == AdvancedTabItemActiveButton.Close)
                                ToolTipForm.Instance.ShowTip(this, CloseTabTooltip, true, false);
                            else if (newActiveButton == AdvancedTabItemActiveButton.Action)
                                ToolTipForm.Instance.ShowTip(this, ActionTabTooltip, true, false);
                            else if (newActiveButton == AdvancedTabItemActiveButton.More)
                                ToolTipForm.Instance.ShowTip(this, MoreTabTooltip, true, false);
                            else
                                ToolTipForm.Instance.ShowTip(this, "", true, false);
                        }
                    }
                }
            }

            // A drag starts after a left press on a tab and at least 3 px of horizontal movement;
            // vertical movement does not count. movedItem stays null if the press point is no
            // longer on a tab.
            if (CanReorderTabs && movedItem == null && e.Button == MouseButtons.Left && lastMouseDown != Point.Empty && Math.Abs(e.X - lastMouseDown.X) >= 3)
            {
                movedItem = GetTabItemUnderCursor(lastMouseDown.X, lastMouseDown.Y);
                refresh = true;
            }

            // While dragging, every move repaints so the drop marker follows the cursor.
            if (movedItem != null)
                refresh = true;

            lastMouseMove = e.Location;
            if (refresh)
            {
                Refresh();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            AdvancedTabItem tab = GetTabItemUnderCursor(e.X, e.Y);

            if (tab != null)
            {
                // Close and more-actions react only to the left button; an action click is checked
                // for the left button further down.
                bool closeClicked = tab.CloseButtonRectangle.Contains(e.X, e.Y) && e.Button == MouseButtons.Left;
                bool actionClicked = tab.AllowActionButton && tab.ActionButtonRectangle.Contains(e.X, e.Y);
                bool moreActionsClicked = tab.AllowMoreActionsButton && tab.MoreActionsButtonRectangle.Contains(e.X, e.Y) && e.Button == MouseButtons.Left;

                bool tabIsSelected = false;
                AdvancedTabItem selectedTab = null;

                // In the Workspace style a click on a tab's button acts on that tab without
                // changing the selection; otherwise the tab is selected first. If SelectTab
                // refuses (disabled tab), selectedTab differs from tab and none of the actions
                // below fire.
                if (((actionClicked || moreActionsClicked || closeClicked)
                    && this.AdvancedTabStripStyle == AdvancedTabStripStyle.Workspace))
                {
                    tabIsSelected = true;
                    selectedTab = tab;
                }
                else
                {
                    tabIsSelected = tab.Selected;
                    this.SelectTab(tab);
                    selectedTab = this.SelectedTabItem;
                }

                // The close button or a middle click only raises OnRemoveTabItem; the handler has
                // to do the removal.
                if (selectedTab == tab && (closeClicked || e.Button == MouseButtons.Middle))
                {
                    OnRemoveTabItem?.Invoke(selectedTab);
                    movedItem = null;
                }
                else if (actionClicked && tabIsSelected && e.Button == MouseButtons.Left)
                {
                    ActionTabItem?.Invoke(selectedTab);
                    movedItem = null;
                }
                else if (this.TabItemContextMenuStrip != null && selectedTab == tab)
                {
                    if (moreActionsClicked || (e.Button == MouseButtons.Right && !(selectedTab.AllowMoreActionsButton)))
                    {
                        TabItemContextMenuStrip.Tag = selectedTab.Tag;
                        TabItemContextMenuStrip.Show(Cursor.Position);
                    }
                }

                Refresh();
            }

            // This check runs whether or not a tab was hit.
            if (e.Button == MouseButtons.Right && EmptyAreaContextMenu != null)
            {
                if (e.Location.X > GetLeftCoord())
                {
                    EmptyAreaContextMenu.Show(Cursor.Position);
                }
            }

            // Only a left press on a tab can become a drag.
            if (CanReorderTabs && e.Button == MouseButtons.Left && tab != null)
                lastMouseDown = e.Location;
            else
                lastMouseDown = Point.Empty;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            AdvancedTabItem tab = GetTabItemUnderCursor(e.X, e.Y);

            if (tab != null)
            {
                bool closeClicked = tab.CloseButtonRectangle.Contains(e.X, e.Y) && e.Button == MouseButtons.Left;
                bool actionClicked = tab.AllowActionButton && tab.ActionButtonRectangle.Contains(e.X, e.Y);
                bool moreActionsClicked = tab.AllowMoreActionsButton && tab.MoreActionsButtonRectangle.Contains(e.X, e.Y) && e.Button == MouseButtons.Left;

                if (!(closeClicked || actionClicked || moreActionsClicked))
                {
                    this.OnDoubleClickTabItem?.Invoke(tab);
                }
            };
        }

        /// <summary>
        /// Returns the right edge of the more button if shown, else of the add button, else of the
        /// last tab's recorded rectangle, which gives 0 when that tab was not displayed; 0 with no
        /// tabs.
        /// </summary>
        private int GetLeftCoord()
        {
            if (this.moreButton.Visible)
            {
                return this.moreButton.Location.X + this.moreButton.DisplayRectangle.Width;
            }
            else if (this.addButton.Visible)
            {
                return this.addButton.Location.X + this.addButton.DisplayRectangle.Width;
            }
            else if (this.TabItems.Count > 0)
            {
                var tab = TabItems[TabItems.Count - 1];
                return tab.DisplayRectangle.X + tab.DisplayRectangle.Width;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// n is a position in the list before removal; it is turned into the tab after which the
        /// moved one goes, and n = 0 puts it first. Example: tabs A,B,C,D, A dropped on C's right
        /// half: n=3, before=C; removing A leaves B,C,D, and inserting at IndexOf(C)+1 gives
        /// B,C,A,D. A drop on no tab, or right after the moved tab itself, changes nothing.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (movedItem != null)
            {
                try
                {
                    int n = GetNewPlaceForTab(lastMouseMove);
                    if (n != -1)
                    {
                        AdvancedTabItem before = null; // to this tab we put tab item
                        if (n > 0)
                        {
                            n--;
                            before = TabItems[n];
                        }

                        if (movedItem != before)
                        {
                            // The item is taken out of the list, and the same object is then
                            // inserted again. The catch swallows any error, so a failed drop only
                            // ends the drag.
                            TabItems.Remove(movedItem);

                            if (before == null)
                                TabItems.Insert(0, movedItem);
                            else 
                                TabItems.Insert(TabItems.IndexOf(before) + 1, movedItem);
                        }
                    }
                }
                catch { }

                movedItem = null;

                Refresh();
            }
        }

        /// <summary>
        /// A point on a visible tab's left half gives that tab's index, on its right half the next
        /// index; -1 when the point is on no visible tab.
        /// </summary>
        private int GetNewPlaceForTab(Point pt)
        {
            int returnvalue = -1;

            for (int i = 0; i < TabItems.Count; i++)
            {
                if (TabItems[i].visible && TabItems[i].DisplayRectangle.Contains(pt))
                {
                    if (pt.X > TabItems[i].DisplayRectangle.Left + TabItems[i].DisplayRectangle.Width / 2)
                    {
                        returnvalue = i + 1;
                        break;
                    }

                    returnvalue = i;
                    break;
                }
            }

            return returnvalue;
        }

        /// <summary>
        /// Does nothing while a tab is being dragged.
        /// </summary>
        public void GoingToHideOrRemoveSelectedTab()
        {
            if (movedItem == null)
                SelectedTabIndex = GetNearestIndex(SelectedTabIndex);
        }

        /// <summary>
        /// Prefers the nearest visible tab to the left, then to the right. With fewer than two tabs
        /// it returns 0; with no other visible tab it returns -1, which clears the selection.
        /// Example: index 3 with tab 2 hidden and tab 1 visible gives 1.
        /// </summary>
        private int GetNearestIndex(int index)
        {
            if (TabItems.Count < 2)
                return 0;
            for (int i = index - 1; i >= 0; i--)
            {
                if (TabItems[i].visible)
                    return i;
            }
            for (int i = index + 1; i < TabItems.Count; i++)
            {
                if (TabItems[i].visible)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns early for the tab already selected or a disabled one; null clears every flag.
        /// Moving to a higher index keeps the new tab at the right edge of the view, moving to a
        /// lower one makes it the first shown.
        /// </summary>
        private void SelectTab(AdvancedTabItem clickedTabItem)
        {
            AdvancedTabItem tabNow = SelectedTabItem;
            int indexBefore = SelectedTabIndex;

            if (clickedTabItem != null)
            {
                if (clickedTabItem == tabNow || !clickedTabItem.Enabled)
                    return;
            }

            // handle selected attribute of all tabs
            for (int i = 0; i < TabItems.Count; i++)
                TabItems[i].Selected = clickedTabItem == TabItems[i];

            AdvancedTabItem tabAfter = SelectedTabItem;

            int indexAfter = SelectedTabIndex;
            CalculateDisplayedTabs(clickedTabItem, false, indexAfter > indexBefore);

            if (SelectedTabChanged != null)
                SelectedTabChanged(new TabItemPair { LeftTab = tabNow, RightTab = tabAfter });

            // Attached controls are swapped after the event, so handlers still see the old control
            // visible.
            if (tabNow != null && tabNow.AttachedControl != null)
                tabNow.AttachedControl.Visible = false;
            if (tabAfter != null && tabAfter.AttachedControl != null)
                tabAfter.AttachedControl.Visible = true;

            Refresh();
        }
        /// <summary>
        /// Scrolls only when the tabs overflowed in the last paint and the target was not displayed
        /// then, or when forced; when all fit the view is reset to the first tab.
        /// </summary>
        private void CalculateDisplayedTabs(AdvancedTabItem clickedTabItem, bool forceRecalculate = false, bool setRightmost = true)
        {
            if (!fit)
            {
                if ((clickedTabItem != null && !clickedTabItem.Displayed) || forceRecalculate)//Not visible or Recalculate required
                {
                    SetTabPosition(clickedTabItem, setRightmost ? AdvancedTabActiveLocation.Right : AdvancedTabActiveLocation.Left);
                }
            }
            else
            {
                scrolledIndex = 0;
            }
        }
        /// <summary>
        /// Right example: maxX 507, tabs 120 wide, index 6: x goes 387 (6), 267 (5), 147 (4), 27
        /// (3), then -93 stops, so scrolledIndex is 3. This walk counts every tab, visible or not,
        /// and leaves out OffsetBetweenTabs.
        /// </summary>
        private void SetTabPosition(AdvancedTabItem tab, AdvancedTabActiveLocation location)
        {
            int index = TabItems.IndexOf(tab);
            if (location == AdvancedTabActiveLocation.Left)
            {
                scrolledIndex = index;
            }
            else if (location == AdvancedTabActiveLocation.Right)
            {
                int x = maxX;
                int firstIndex = index;
                for (int i = index; i >= 0; i--)
                {
                    x -= GetTabItemWidth(TabItems[i]);
                    if (x <= 0)
                        break;
                    firstIndex = i;
                }
                scrolledIndex = firstIndex;
            }
        }

        #endregion Mouse Events

        #region Helper functions

        /// <summary>
        /// Gets tab which is under mouse cursor
        /// </summary>
        /// <param name="x">Cursor X coordinate</param>
        /// <param name="y">Cursor Y coordinate</param>
        /// <returns>Over hovered tab or Null if tab is not found</returns>
        private AdvancedTabItem GetTabItemUnderCursor(int x, int y)
        {
            // Uses the rectangles from the last paint; tabs not displayed have empty rectangles
            // and never match.
            for (int i = 0; i < TabItems.Count; i++)
                if (TabItems[i].DisplayRectangle.Contains(x, y))
                    return TabItems[i];

            return null;
        }

        #endregion Helper functions

        #region Theme Changed
        /// <summary>
        /// Per-instance theme work: applies the add and action button images, reloads the more
        /// button images for the current style and sets the text color.
        /// </summary>
        public void ThemeChanged()
        {
            Image defaultImage = ThemeManager.Instance.ActiveTheme.GetBitmap("c_workspaces_toolbar.workspace_add_default.png", false);
            Image hoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("c_workspaces_toolbar.workspace_add_hover.png", false);
            addButton.ApplyImages(defaultImage, hoverImage, defaultImage, hoverImage, hoverImage, null, false);

            defaultImage = ThemeManager.Instance.ActiveTheme.GetBitmap("c_workspaces_toolbar.workspace_moreactions_default.png", false);
            hoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("c_workspaces_toolbar.workspace_moreactions_hover.png", false);
            actionButton.ApplyImages(defaultImage, hoverImage, defaultImage, hoverImage, hoverImage, null, false);

            UpdateMoreButtonStyle();
            ForeColor = ThemeManager.Instance.ActiveTheme.Colors.AdvancedTabStrip_ForeColor;
            // The tabs are painted with the theme's brushes; the owner's Refresh does not reach a
            // strip nested in its panels under Mono.
            Invalidate();
        }
        #endregion Theme Changed

        #region Image pointers
        /// <summary>
        /// Static and shared by all strips; ThemeChangedStatic overwrites them and PaintTab and the
        /// brush getters read them.
        /// </summary>
        public static Image tabCloseImage;
        public static Image tabCloseImageHover;
        public static Image tabMoreImage;
        public static Image tabMoreImageHover;
        public static Pen standard_borderPen;
        public static Brush standard_tabItemDefaultBrush;
        public static Brush standard_tabItemHoverBrush;
        public static Brush standard_tabItemSelectedBrush;
        public static Pen dynProperty_borderPen;
        public static Brush dynProperty_tabItemDefaultBrush;
        public static Brush dynProperty_tabItemHoverBrush;
        public static Brush dynProperty_tabItemSelectedBrush;
        public static Brush workspace_tabItemDefaultBrush;
        public static Brush workspace_tabItemHoverBrush;
        public static Brush workspace_tabItemSelectedBrush;
        public static Brush algo_tabItemBrush;
        public static Brush algo_tabItemHoverBrush;
        public static Brush algo_tabItemSelectedBrush;
        public static Pen algo_tabItemBorderPen;
        private static Brush productsTabItemBackgroundBrush;
        private static Brush productsTabItemForegroundDefaultBrush;
        private static Brush productsTabItemForegroundHoveredBrush;
        private static Brush productsTabItemForegroundSelectedBrush;
        private static Pen productUnderlinePen;

        #endregion Image pointers

        /// <summary>
        /// Static, so it switches the text direction of every strip at once.
        /// </summary>
        public static bool IsRightToLeft = false;

        /// <summary>
        /// The next index is assigned first, which selects that tab (or clears the selection past
        /// the end) and raises SelectedTabChanged; the loop then moves on to the first visible tab
        /// at or after it, wrapping to index 0 past the end.
        /// </summary>
        public void ScrollNext()
        {
            int index = SelectedTabIndex + 1;
            SelectedTabIndex = index;
            if (index >= TabItems.Count)
                index = 0;
            for (int i = index; i < TabItems.Count; i++)
            {
                if (TabItems[i].visible)
                {
                    SelectedTabIndex = i;
                    break;
                }
            }
        }
        /// <summary>
        /// Mirror of ScrollNext: assigns the previous index (at least -1) first, then picks the
        /// nearest visible tab at or before it, wrapping to the last tab below 0.
        /// </summary>
        public void ScrollPrev()
        {
            int index = SelectedTabIndex - 1;
            SelectedTabIndex = Math.Max(index, -1);
            if (index < 0)
                index = TabItems.Count - 1;
            for (int i = index; i >= 0; i--)
            {
                if (TabItems[i].visible)
                {
                    SelectedTabIndex = i;
                    break;
                }
            }
        }

        #region Dispose
        /// <summary>
        /// Tabs are disposed and removed one at a time from the front; the overflow menu is
        /// disposed only on an explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (TabItems != null)
            {
                while (TabItems.Count != 0)
                {
                    TabItems[0].Dispose();
                    TabItems.RemoveAt(0);
                }
            }
            if (disposing)
                tabsContextMenu?.Dispose();
            base.Dispose(disposing);
        }
        #endregion Dispose





        /// <summary>
        /// A list that keeps a reference to its strip so its helper methods can keep selection,
        /// InitTab and disposal in step; the base list methods bypass all of that.
        /// </summary>
        public class TabItemCollection : List<AdvancedTabItem>
        {
            private AdvancedTabStrip tabStrip;

            public TabItemCollection(AdvancedTabStrip tabStrip)
            {
                this.tabStrip = tabStrip;
            }

            /// <summary>
            /// The item is disposed even if it was not in this list; reselection runs before
            /// removal, so the nearest index is taken from the list that still holds the tab.
            /// </summary>
            public bool RemoveTabItem(AdvancedTabItem item)
            {
                if (item.Selected)
                    tabStrip.GoingToHideOrRemoveSelectedTab();
                // With a single tab GetNearestIndex returns 0, which reselects the same tab, so
                // the selection is cleared explicitly here.
                if (item.Selected && Count == 1)
                    tabStrip.SelectedTabIndex = -1;
                bool result = Remove(item);
                item.Dispose();
                return result;
            }

            /// <summary>
            /// Removes first, then disposes, then reselects from the shortened list if the removed
            /// tab was selected; an index out of range reaches RemoveAt, which throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            private void RemoveTabItemAt(int index)
            {
                AdvancedTabItem item = null;
                if (index >= 0 && index < Count)                
                    item = this[index];                
                RemoveAt(index);
                if (item != null)
                    item.Dispose();
                if (item != null && item.Selected)
                    tabStrip.GoingToHideOrRemoveSelectedTab();
            }

            public void ClearTabItems()
            {
                foreach (var item in this)
                    item.Dispose();
                Clear();
                // On the now empty list the nearest index is 0, which is past the end, so the
                // selection ends up cleared.
                tabStrip.GoingToHideOrRemoveSelectedTab();
            }

            /// <summary>
            /// A null item is ignored; InitTab runs before the item joins the list. Nothing is
            /// selected or repainted here.
            /// </summary>
            public void AddTabItem(AdvancedTabItem item)
            {
                if (item == null)
                    return;
                item.InitTab(tabStrip);
                Add(item);
            }

            /// <summary>
            /// The sequence is enumerated twice, once for InitTab and once by AddRange, so it must
            /// yield the same items both times.
            /// </summary>
            public void AddTabItems(IEnumerable<AdvancedTabItem> collection)
            {
                if (collection == null)
                    return;
                foreach (var item in collection)
                    item.InitTab(tabStrip);
                AddRange(collection);
            }
        }

        #region ITooltipProvider implementation
        /// <summary>
        /// The setter pushes the placement to all three toolbar buttons as well.
        /// </summary>
        public TooltipPlacement TooltipDirection
        {
            get => tooltipDirection;
            set
            {
                addButton.TooltipDirection = moreButton.TooltipDirection = actionButton.TooltipDirection = tooltipDirection = value;
            }
        }
        private TooltipPlacement tooltipDirection;

        /// <summary>
        /// Screen rectangle of the hovered tab's active button, or of the whole tab when no button
        /// is active; it reads hoveredTabItem directly, so it needs a hovered tab.
        /// </summary>
        public Rectangle TooltipArea
        {
            get
            {
                var newTooltipArea = hoveredTabItem.DisplayRectangle;
                switch (hoveredTabItem.ActiveButton)
                {
                    case AdvancedTabItemActiveButton.Action:
                        newTooltipArea = hoveredTabItem.ActionButtonRectangle;
                        break;
                    case AdvancedTabItemActiveButton.Close:
                        newTooltipArea = hoveredTabItem.CloseButtonRectangle;
                        break;
                    case AdvancedTabItemActiveButton.More:
                        newTooltipArea = hoveredTabItem.MoreActionsButtonRectangle;
                        break;
                }
                return RectangleToScreen(newTooltipArea);
            }
        }
        #endregion ITooltipProvider implementation
    }
}
