/*
 * Builds the main window's ribbon groups, the workspace tab strip in the caption area and the
 * workspace tab context menu, and runs the window's periodic timer work. Ribbon entries are
 * commands looked up by id in RibbonCommand.commandsById, grouped into MenuGroup objects according
 * to feature toggles, and assigned to menuStrip; ribbon and menu clicks end in
 * ActionRegistry.ActionDispatcher.Execute. Each tab item carries its workspace in Tag, and the tab
 * strip handlers use it to call Docking or WorkspaceManager. The context menu's own Tag carries
 * the command context between menu opening and item click. AsyncTimer uses tick counters to run
 * some work every tick and other work only every Nth tick.
 */
using AccountLookup;
using App.Panels;
using Builder;
using ChartMenus;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using ExternalComponentPanels.Caching;
using Instruments2;
using Optimization;
using OrderEntry2;
using Resources;
using RssManagement;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Workers;

using DockPanel = TalnoNor.Workspaces.Workspace;
namespace Screens
{
    [ScreenName("NewNetTrader")]
    public partial class MainForm : MainFormBase
    {
        /// <summary>
        /// Rebuilds the ribbon after the base setup: it collects the groups Account, Terminal,
        /// Tools and More in that order, assigns them to menuStrip, then looks up several items by
        /// id and refreshes the script and external menus. Every id read from
        /// RibbonCommand.commandsById is expected to be registered already, so the command registry
        /// has to be filled before this runs.
        /// </summary>
        protected override void InitializeMenuStrip()
        {
            base.InitializeMenuStrip();

            // Groups are appended in the order built below. Account, Terminal and Tools depend on
            // feature toggles, while More is always appended.
            List<MenuGroup> ribbonTabStripItems = new List<MenuGroup>();

            if (FeatureToggles.IsAccountMenuEnabled()) // Account tab
            {
                // The Account group's entries come from AccountDetailsWidget.BuildMenuItems rather
                // than from fixed command ids.
                MenuGroup accountMenu = new MenuGroup("Account", "accountDetailsWidget.DropdownButton");
                accountMenu.Items.AddRange(AccountDetailsWidget.BuildMenuItems());
                ribbonTabStripItems.Add(accountMenu);
            }

            #region terminal

            MenuGroup terminalMenu = new MenuGroup("Terminal", "ribbon.tradingTerminal");
            // The group is filled in display order; each MenuSeparator splits it into sections,
            // and the trailing comments give the panel each id opens.
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_TERCERACHART_PANEL"]); // Chart
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_INFORMERPANEL"]); // Informer
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_LEVEL2PANEL"]); // Level 2
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_TRADESPANEL"]); // Trades
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_GRIDPANEL"]); // Grid panel
            terminalMenu.Items.Add(new MenuSeparator());

            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_ADVANCED_ORDER_ENTRY_PANEL"]); // Advanced Order Entry Panel
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_NEW_MATRIXPANEL"]); // Matrix
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_LADDER_VIEW"]); // Ladder
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_SCALPERPANEL"]); // Scalper Panel
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_OPTIONTRADERPANEL"]); // Option Trader Panel
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_RISK_CALCULATOR_PANEL"]); // Risk Calculator Panel
            terminalMenu.Items.Add(new MenuSeparator()); // -------------------

            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_POSITIONSPANEL"]); // Positions
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_ORDERSPANEL"]); // Orders
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_ORDERHISTORY_PANEL"]); // Order History
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_NEWTRADESPANEL"]); // Transactions
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_ASSETS_PANEL"]); // Asset
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_BALANCEPANEL"]); // Balances
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_EXPOSITIONPANEL"]); // Risk
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_BASKETPANEL"]); // Risk Basket
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_STATEMENT_PANEL"]); // Cash Flow Panel
            terminalMenu.Items.Add(new MenuSeparator()); // -------------------

            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_EVENTSPANEL"]); // Events

            // Instruments Details is listed only under the same account toggle that controls the
            // Account tab, so both appear or neither does.
            if (FeatureToggles.IsAccountMenuEnabled())
            {
                terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_INSTRUMENTDETAILSPANEL"]); // Instruments Details
            }
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_OPTIONSPANEL"]); // Option Chain

            terminalMenu.Items.Add(new MenuSeparator());
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_PORTFOLIO_MANAGEMENT_ACCOUNTS_PANEL"]);
            terminalMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_PORTFOLIO_MANAGEMENT_MODELS_PANEL"]);
            terminalMenu.Items.Add(new MenuSeparator()); // -------------------

            // The Terminal group is always built in full but attached only while the terminal is
            // not hidden, so with the terminal hidden none of these panel commands reach the
            // ribbon.
            if (!FeatureToggles.IsTerminalHidden())
            {
                ribbonTabStripItems.Add(terminalMenu);
            }
            #endregion

            #region tools
            MenuGroup toolsMenu = new MenuGroup("Tools", "ribbon.tools");

            toolsMenu.Items.Add(RibbonCommand.commandsById["TOOLS_EVOCODE"]); // EvoCode
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_AUTOTRADINGPANEL"]); // Auto Trader
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAMEMAMMANAGERPANEL"]); // Strategy Manager
            toolsMenu.Items.Add(new MenuSeparator()); // -------------------

            toolsMenu.Items.Add(RibbonCommand.commandsById["TOOLS_FUTURES_FAIR_VALUE"]); // Futures Fair Value
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_PORTFOLIOINSTRUMENTPANEL"]); // Portfolio
            toolsMenu.Items.Add(new MenuSeparator()); // -------------------

            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_AGGRESSOR_BALANCE_PANEL_NEW"]); // Buyers X Sellers New
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_HEATMAP_PANEL"]); // Heatmap Panel
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_FIXED_INCOME"]); // Fixed Income
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_ALGORITHM_HIGH_LOW_LIST_PANEL"]); // Algorithmic Highs/Lows List
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_ALGORITHM_GAINERS_LOSERS_LIST_PANEL"]); // Algorithmic Gainers/Losers List
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_ALGORITHM_MOST_TRADED_LIST_PANEL"]); // Algorithmic Most Traded List
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_TRADING_IDEAS_PANEL_V2"]); // Trade Ideas
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_NEWS_BLOTTER_PANEL"]); // Newsblotter o Time & Sales Panel
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_RSS_PANEL"]); // Rss Panel
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_IPO_CALENDAR_PANEL"]); // Initial Public Offering calendar
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_DIVIDENDS_CALENDAR_PANEL"]); // Dividends calendar and Corporate Actions
            toolsMenu.Items.Add(RibbonCommand.commandsById["PANELS_NAME_TRADING_CENTRAL_PANEL"]); // Trading Central Panel
            toolsMenu.Items.Add(new MenuSeparator()); // -------------------

            toolsMenu.Items.Add(RibbonCommand.commandsById["TOOLS_SCRIPTSERVER"]); // Scripts Server
            toolsMenu.Items.Add(RibbonCommand.commandsById["TOOLS_INSTALL_PRO_PANELS"]);
            // Same rule as the Terminal group: the Tools entries are dropped from the ribbon when
            // the terminal is hidden.
            if (!FeatureToggles.IsTerminalHidden())
            {
                ribbonTabStripItems.Add(toolsMenu);
            }

            #endregion

            #region help

            var moreMenu = new MenuGroup("More", "ribbon.help.help");

            moreMenu.Items.Add(RibbonCommand.commandsById["MORE_HOME"]);
            // With the terminal hidden, More shows Home followed directly by Onboarding, without
            // the log, data folder and log package entries or their separators.
            if (!FeatureToggles.IsTerminalHidden())
            {
                moreMenu.Items.Add(new MenuSeparator());
                moreMenu.Items.Add(RibbonCommand.commandsById["MORE_VIEWLOG"]);
                moreMenu.Items.Add(RibbonCommand.commandsById["MORE_DATAFOLDER"]);
                moreMenu.Items.Add(RibbonCommand.commandsById["MORE_GENERATE_LOGS_PACKAGE"]);
                moreMenu.Items.Add(new MenuSeparator());
            }
            moreMenu.Items.Add(RibbonCommand.commandsById["MORE_ONBOARDING"]);
            moreMenu.Items.Add(RibbonCommand.commandsById["EXTERNAL_TRADING_TOOLS"]);
            moreMenu.Items.Add(RibbonCommand.commandsById["MORE_BROKER_INFO"]);
            moreMenu.Items.Add(RibbonCommand.commandsById["MORE_ABOUT"]);

            ribbonTabStripItems.Add(moreMenu);
            #endregion

            // The ribbon items must be assigned before FindItemById runs below, because the
            // lookups search these items.
            menuStrip.Groups = ribbonTabStripItems;
            // Every ribbon button click, from any group, goes through the shared dispatcher; no
            // per-group handler exists here.
            menuStrip.ButtonClicked += new ActionEventHandler(ActionRegistry.ActionDispatcher.Execute);


            // FindItemById looks for these ids in the ribbon. "ACCOUNT_CLOSEALLPOS",
            // "ACCOUNT_CLOSEALLORDERS" and "PANELS_ASSET_BALANCES_PANEL" are not added by this
            // method, so they can only be found if they arrive from somewhere else, such as the
            // account widget items.
            closeAllPositionsItem = menuStrip.FindItemById("ACCOUNT_CLOSEALLPOS");
            closeAllOrdersItem = menuStrip.FindItemById("ACCOUNT_CLOSEALLORDERS");
            strategyManagerItem = menuStrip.FindItemById("PANELS_NAMEMAMMANAGERPANEL");
            assetBalancesItem = menuStrip.FindItemById("PANELS_ASSET_BALANCES_PANEL");


            // Runs after menuStrip.Groups is assigned, so it works against the finished ribbon
            // groups.
            ScriptMenu.ShowScripts();

            RebuildExternalMenus();

        }

        public void ResetLayoutState()
        {

        }

        /// <summary>
        /// Creates the account bar only when its toggle is on; otherwise accountDetailsWidget stays
        /// unassigned by this method.
        /// </summary>
        private void AddAccountBar()
        {
            if (FeatureToggles.IsAccountBarEnabled())
            {
                accountDetailsWidget = new AccountDetailsWidget();
                captionPanel.Controls.Add(accountDetailsWidget);
                // The handler is attached before the height is set below, so setting the height to
                // 53 raises SizeChanged when it differs from the initial size and lays out the
                // caption controls again.
                accountDetailsWidget.SizeChanged += (obj, e) =>
                {

                    ResizeCaptionControls();
                };

                accountDetailsWidget.Size = new Size(0, 53);
            }
        }

        /// <summary>
        /// Fills the caption strip: a status bar docked right at 625 pixels, the workspace tab
        /// strip docked left, and a status label filling the rest, shown only when the account bar
        /// is off. The tab strip's width is later kept at form width minus status bar width by
        /// ResizeTabStrip.
        /// </summary>
        public void BuildTabStrip()
        {
            statusBarControl = new StatusBarControl();
            statusBarControl.Name = "newStatusBar";
            statusBarControl.Dock = DockStyle.Right;
            statusBarControl.Width = 625;
            // Attached after Width is set, so the initial 625 does not trigger ResizeTabStrip
            // before the tab strip exists.
            statusBarControl.SizeChanged += OnStatusBarSizeChanged;
            statusBarOnCaption.Controls.Add(statusBarControl);

            workspaceTabStrip = new AdvancedTabStrip();
            workspaceTabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.Workspace;
            workspaceTabStrip.TooltipDirection = AdvancedControls.TooltipPlacement.Top;
            // The add button needs both the terminal to be shown and its tooltip key not hidden by
            // the localizer; the action button below follows the same rule with its own key.
            workspaceTabStrip.addButton.Visible = !FeatureToggles.IsTerminalHidden() &&
                                    !Localizer.IsHidden("workspace.AddButton.Tooltip");
            // Must follow the tab strip's creation because it writes to
            // workspaceTabStrip.brandingLink.
            UpdateBrandingLink();
            workspaceTabStrip.ShowTooltips = true;
            workspaceTabStrip.CanReorderTabs = true;

            workspaceTabStrip.OnNewTabItemButtonClick += OnNewTabClicked;
            workspaceTabStrip.SelectedTabChanged += OnSelectedTabChanged;
            workspaceTabStrip.OnRemoveTabItem += OnRemoveTab;
            workspaceTabStrip.ActionTabItem += OnTabActionRequested;
            workspaceTabStrip.OnDoubleClickTabItem += DoubleClickTabItemAsync;

            workspaceTabStrip.actionButton.Click += OnActionButtonClick;
            workspaceTabStrip.brandingLink.LinkClicked += OnBrandingLinkClicked;
            workspaceTabStrip.MouseDown += OnTabStripMouseDown;

            workspaceTabStrip.actionButton.Visible = !FeatureToggles.IsTerminalHidden() &&
                                       !Localizer.IsHidden("workspace.ActionButton.Tooltip");
            workspaceTabStrip.AllowDrop = !FeatureToggles.IsTerminalHidden();
            // Puts the cursor back to normal over the tabs, since OnTabHeaderMouseMove may have
            // left it as the resize cursor.
            workspaceTabStrip.MouseMove += (s, e) => { Cursor = Cursors.Default; };
            workspaceTabStrip.Dock = DockStyle.Left;
            // Right-clicking empty space in the tab strip shows the same context menu as the
            // status bar.
            workspaceTabStrip.EmptyAreaContextMenu = statusBarControl.ContextMenuStrip;
            workspaceTabStrip.Visible = true;

            statusBarOnCaption.Controls.Add(workspaceTabStrip);
            // Raises the tab strip above the caption's other children after it is added, and the
            // refresh repaints it at its new place.
            workspaceTabStrip.BringToFront();
            workspaceTabStrip.Refresh();

            statusLabel = new AdvancedLabel()
            {
                Dock = DockStyle.Fill,
                AutoEllipsis = true,
                WordWrap = false,
                Visible = !FeatureToggles.IsAccountBarEnabled(),
                TextAlign = ContentAlignment.MiddleLeft
            };
            statusBarOnCaption.Controls.Add(statusLabel);

            statusBarOnCaption.Paint += OnTabHeaderPaint;
            statusBarOnCaption.MouseMove += OnTabHeaderMouseMove;
            Controls.Add(statusBarOnCaption);
        }

        /// <summary>
        /// Reads the branding name and URL rules. An empty or null name hides the link entirely; a
        /// name with a URL becomes one link covering the whole text, so for a 12-character name the
        /// link spans characters 0 to 12 and carries the URL as link data.
        /// </summary>
        private void UpdateBrandingLink()
        {
            string name = TradeHistory.BrandingManager.FindRuleText("BRANDING_POWERED_BY_NAME");
            string url = TradeHistory.BrandingManager.FindRuleText("BRANDING_POWERED_BY_URL");
            if (!string.IsNullOrEmpty(name))
            {
                workspaceTabStrip.brandingLink.Visible = true;
                workspaceTabStrip.brandingLink.Text = name;
                // Existing links are cleared first, so calling this again does not stack a second
                // link on the label.
                workspaceTabStrip.brandingLink.Links.Clear();
                if (!string.IsNullOrEmpty(url))
                {
                    workspaceTabStrip.brandingLink.Links.Add(0, name.Length, url);
                }
                else
                {
                    // Without a URL the label shows plain text with no link entry, and
                    // OnBrandingLinkClicked then finds zero links and does nothing.
                    workspaceTabStrip.brandingLink.LinkBehavior = LinkBehavior.NeverUnderline;
                }
            }
            else
            {
                workspaceTabStrip.brandingLink.Visible = false;
            }
        }

        /// <summary>
        /// Opens the URL stored in the first link's data; a branding label with no links ignores
        /// the click.
        /// </summary>
        private void OnBrandingLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var labelSender = (AdvancedControls.BrandingLinkLabel)sender;
            if (labelSender.Links.Count > 0)
            {
                BrowserPanel.OpenUrl(labelSender.Links[0].LinkData.ToString());
            }
        }

        private void OnTabStripMouseDown(object sender, MouseEventArgs e)
        {
            // Gives the tab strip keyboard focus on any mouse press on it.
            workspaceTabStrip.Focus();
        }

        /// <summary>
        /// Keeps the tab strip filling the width the status bar leaves: with a 1600-pixel form and
        /// a 625-pixel status bar the tab strip becomes 975 pixels. Does nothing while the tab
        /// strip has not been built.
        /// </summary>
        private void ResizeTabStrip()
        {
            if (workspaceTabStrip != null)
            {
                workspaceTabStrip.Width = Width - statusBarControl.Width;
                workspaceTabStrip.Refresh();
            }
        }

        private void OnStatusBarSizeChanged(object sender, EventArgs e)
        {
            ResizeTabStrip();
        }
        /// <summary>
        /// Called from the tab strip's action event and hands the tab to ActionTabItemAsync without
        /// awaiting it.
        /// </summary>
        private void OnTabActionRequested(AdvancedTabItem tabItem)
        {
            ActionTabItemAsync(tabItem);
        }
        /// <summary>
        /// A tab item's Tag holds its workspace; a null tab or a tab with no Tag is ignored,
        /// otherwise the workspace is passed to DockPanel.ActionWorkspace.
        /// </summary>
        private async static Task ActionTabItemAsync(AdvancedTabItem tabItem)
        {
            if (tabItem != null && tabItem.Tag != null)
            {
                DockPanel.ActionWorkspace((DockPanel)tabItem.Tag);
            }
        }
        /// <summary>
        /// A double click on a tab does the same as the tab action event.
        /// </summary>
        private async Task DoubleClickTabItemAsync(AdvancedTabItem tabItem)
        {
            await ActionTabItemAsync(tabItem);
        }
        private void OnActionButtonClick(object sender, EventArgs e)
        {
            // The button stays checked while the workspace selector is shown;
            // ResetActionButtonState is passed as the callback that unchecks it.
            workspaceTabStrip.actionButton.Checked = true;

            Docking.ShowWorkspaceSelector(sender as Control, ResetActionButtonState);
        }

        private void ResetActionButtonState()
        {
            workspaceTabStrip.actionButton.Checked = false;
        }

        /// <summary>
        /// Closes the workspace stored in the tab's Tag; tabs with no Tag or a Tag of another type
        /// are ignored.
        /// </summary>
        private void OnRemoveTab(AdvancedTabItem tabItem)
        {
            if (tabItem != null && tabItem.Tag is DockPanel workspace)
            {
                TalnoNor.Workspaces.WorkspaceManager.Instance.CloseWorkspace(workspace, false);
            }
        }

        private void OnSelectedTabChanged(AdvancedControls.TabItemPair e)
        {
            // A tab of another workspace switches to it; a tab without a workspace, or of the
            // current one, changes nothing.
            var lastWorkspace = e.RightTab?.Tag as DockPanel;
            if (lastWorkspace != null && Docking.ActiveWorkspace != lastWorkspace)
            {
                Docking.SelectWorkspace(lastWorkspace, true);
            }
        }

        private void OnNewTabClicked(object sender, EventArgs e)
        {
            Docking.AddNewWorkspace();
        }

        /// <summary>
        /// Builds the tab context menu from workspace commands, each included only when its
        /// localization key is not hidden, so all three can be absent and the menu left empty.
        /// Items are created with OnWorkspaceMenuItemClick so each click carries the menu's
        /// context.
        /// </summary>
        private void BuildTabContextMenu()
        {
            tabItemContextMenu = new ChartActionToolStrip();
            tabItemContextMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            tabItemContextMenu.ImageScalingSize = new Size(19, 19);
            tabItemContextMenu.Opening += OnTabContextMenuOpening;

            var actions = new List<RibbonCommand>();

            if (!Localizer.IsHidden("workspace.menu.Clone"))
            {
                actions.Add(RibbonCommand.commandsById["WORKSPACE_CLONE"]);
            }

            if (!Localizer.IsHidden("workspace.Rename"))
            {
                actions.Add(RibbonCommand.commandsById["WORKSPACE_RENAME"]);
            }

            if (!Localizer.IsHidden("workspace.ResetToDefault"))
            {
                actions.Add(RibbonCommand.commandsById["ENVIROMENT_WORKSPACE_RESET_TO_DEFAULT"]);
            }

            // The generic argument makes CreateMenuItems produce plain ToolStripMenuItem entries,
            // which OnTabContextMenuOpening later casts back to that type.
            List<ToolStripItem> toolStripItems = CreateMenuItems<ToolStripMenuItem>(actions, OnWorkspaceMenuItemClick);
            tabItemContextMenu.Items.AddRange(toolStripItems.ToArray());
            workspaceTabStrip.TabItemContextMenuStrip = tabItemContextMenu;
        }


        /// <summary>
        /// The context menu's Tag holds the context for the command. It is copied onto the
        /// command's Context and then cleared, so a later click does not pick up a stale context.
        /// </summary>
        public void OnWorkspaceMenuItemClick(object sender, EventArgs e)
        {
            if (sender is ToolStripItem && ((ToolStripItem)sender).Tag is RibbonCommand)
            {
                RibbonCommand stripAction = ((ToolStripItem)sender).Tag as RibbonCommand;
                stripAction.Context = (tabItemContextMenu).Tag;
                tabItemContextMenu.Tag = null;
                ActionRegistry.ActionDispatcher.Execute(stripAction);
            }
        }



        /// <summary>
        /// Default click handler for items from CreateMenuItems when no handler is given; it runs
        /// the command from the item's Tag without setting a context.
        /// </summary>
        public static void OnStaticMenuItemClick(object sender, EventArgs e)
        {
            if (sender is ToolStripItem && ((ToolStripItem)sender).Tag is RibbonCommand)
            {
                ActionRegistry.ActionDispatcher.Execute(((ToolStripItem)sender).Tag as RibbonCommand);
            }
        }

        /// <summary>
        /// Updates the items just before the menu shows, and only when some workspace is active.
        /// Items whose Tag is not a RibbonCommand, such as separators, are skipped.
        /// </summary>
        private void OnTabContextMenuOpening(object sender, CancelEventArgs e)
        {
            if (Docking.ActiveWorkspace != null)
            {
                string toolTipReference = Charting.Localization2.Translate("workspace.menu.lockedToolTip");
                for (int itemIndex = 0; itemIndex < tabItemContextMenu.Items.Count; itemIndex++)
                {
                    RibbonCommand stripaAction = tabItemContextMenu.Items[itemIndex].Tag as RibbonCommand;
                    if (stripaAction != null)
                    {
                        ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)tabItemContextMenu.Items[itemIndex];
                        // The workspace stored in the menu's Tag takes precedence; when the Tag
                        // holds no workspace the active workspace is used.
                        var workspace = tabItemContextMenu.Tag as DockPanel ?? Docking.ActiveWorkspace;
                        switch (stripaAction.Id)
                        {
                            case "WORKSPACE_LOCK":
                                // The lock entry reflects the active workspace, not the one chosen
                                // above.
                                toolStripMenuItem.Checked = Docking.ActiveWorkspace.IsLocked;
                                break;
                            case "WORKSPACE_CLOSE":
                            case "WORKSPACE_RENAME":
                                // On a locked workspace, close and rename are disabled and show
                                // the translated locked tooltip; the tooltip is cleared again once
                                // it is unlocked.
                                toolStripMenuItem.Enabled = !(workspace.IsLocked);
                                toolStripMenuItem.ToolTipText = workspace.IsLocked ? toolTipReference : null;
                                break;
                            case "ENVIROMENT_WORKSPACE_RESET_TO_DEFAULT":
                                var alloeReset = Docking.CanResetToDefault(workspace);
                                // Available rather than Visible takes the reset entry out of the
                                // menu layout whenever Docking.CanResetToDefault returns false.
                                toolStripMenuItem.Available = alloeReset;
                                break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Converts commands to menu items in the same order and count: each MenuSeparator becomes
        /// a ToolStripSeparator, each other command a new T with translated title, default image
        /// and the command in Tag. For example, [clone, separator, rename] gives [item,
        /// ToolStripSeparator, item].
        /// </summary>
        public static List<ToolStripItem> CreateMenuItems<T>(List<RibbonCommand> advancedStripActions, EventHandler handler = null) where T : ToolStripMenuItem, new()
        {
            List<ToolStripItem> converted = new List<ToolStripItem>();

            for (int itemIndex = 0; itemIndex < advancedStripActions.Count; itemIndex++)
            {
                if (advancedStripActions[itemIndex] is MenuSeparator)
                {
                    converted.Add(new ToolStripSeparator());
                    continue;
                }

                T menuItem = (T)Activator.CreateInstance(typeof(T));
                menuItem.Text = Charting.Localization2.Translate(advancedStripActions[itemIndex].TitleKey);
                menuItem.Image = advancedStripActions[itemIndex].MenuDefaultImage;
                // Storing the command in Tag is what lets the click handlers recover and run it.
                menuItem.Tag = advancedStripActions[itemIndex];
                // With no handler given, clicks fall back to OnStaticMenuItemClick, which runs the
                // command without context.
                menuItem.Click += handler == null ? OnStaticMenuItemClick : handler;
                converted.Add(menuItem);
            }

            return converted;
        }

        private void OnTabHeaderMouseMove(object sender, MouseEventArgs e)
        {
            var statusBar = sender as CaptionStatusBar;

            if (statusBar != null)
            {
                // The resize cursor appears only near the bottom edge and only in the Normal
                // window state: with a 40-pixel bar, e.Y from 35 to 39 qualifies.
                if (e.Y > statusBar.Height - 6 && WindowState == FormWindowState.Normal)
                {
                    Cursor = Cursors.SizeNS;
                }
                else
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        private void OnTabHeaderPaint(object sender, PaintEventArgs e)
        {
            var statusBar = (CaptionStatusBar)sender;
            // Draws a one-pixel border along the bottom row of the caption strip, at y equal to
            // Height minus 1, across its full width.
            e.Graphics.DrawLine(AppContext2.Instance.ThemeColors.Brushes.WindowBorderDefaultPen, 0, statusBar.Height - 1, statusBar.Width - 1, statusBar.Height - 1);
        }

        /// <summary>
        /// Runs on each timer tick after the base work. The in-progress flag makes an overlapping
        /// tick return at once, and the finally block clears it even if a step throws, so a failure
        /// does not block later ticks.
        /// </summary>
        protected override void AsyncTimer(object sender)
        {
            base.AsyncTimer(sender);
            if (_timerIsInProgress)
            {
                return;
            }

            try
            {
                _timerIsInProgress = true;
                // Each counter counts ticks toward its own cadence. A counter resets only when it
                // passes its limit, so the block for a limit of N runs on every (N+1)th tick.
                _timerCount++;
                _slowTimerCount++;
                _automaticSaveRetryCount++;

                DataRefresher.Tick();

                // Runs every 7th tick: the counter climbs 1 to 7, and at 7 it passes 6, resets and
                // recalculates the active workspace totals, refreshes the charting context if one
                // exists, reloads cached elements and raises the slower tick event.
                if (_timerCount > 6)
                {
                    _timerCount = 0;
                    var mainWorkspace = Docking.ActiveWorkspace;
                    if (mainWorkspace != null)
                    {
                        mainWorkspace.RecalculateTotals();
                        if (Charting.AppContext.Instance != null)
                        {
                            Charting.AppContext.Instance.Update();
                        }
                    }

                    CacheManager.ReloadCachedElements();
                    RaiseBackgr6Tick();
                }

                // Marks the runner, when one exists, for recalculation and redraw on every tick
                // rather than only on the slower cadence.
                var r = BuilderManager.Instance?.Runner;
                if (r != null)
                {
                    r.NeedsRecalculation = true;
                    r.NeedsRedraw = true;
                }
                RaiseBackgrTick();

                //refresh formulas if any has a symbol request failed
                if (_atLeastOneSymbolRequestFailed)
                {
                    // Under the lock, every panel of every workspace rechecks every failed symbol,
                    // and then the list and flag are reset. With 2 workspaces of 3 panels each and
                    // 2 failed symbols this makes 12 CheckFormulaWorker calls.
                    lock (_symbolsFailedToRequest)
                    {
                        foreach (DockPanel desktop in Docking.Workspaces)
                        {
                            foreach (ApplicationPanelBase windw in desktop.Panels)
                            {
                                foreach (string symbol in _symbolsFailedToRequest)
                                {
                                    windw.CheckFormulaWorker(symbol);
                                }
                            }
                        }
                        _symbolsFailedToRequest.Clear();
                        _atLeastOneSymbolRequestFailed = false;
                    }
                }

                // Every 36001st tick, OnTimeChanged runs with a null sender.
                if (_automaticSaveRetryCount > 36000)
                {
                    _automaticSaveRetryCount = 0;
                    OnTimeChanged(null, EventArgs.Empty);
                }

                // Every 3001st tick, the chart ids are refreshed.
                if (_slowTimerCount > 3000)
                {
                    _slowTimerCount = 0;
                    RefreshChartIds();
                }
            }
            finally
            {
                _timerIsInProgress = false;
            }
        }

        /// <summary>
        /// After the base slow tick, IsPeriodicTick is invoked on this tick and its result is
        /// handed to DelayActionWorker.RunTask.
        /// </summary>
        protected override void SlowAsyncTimer(object sender)
        {
            base.SlowAsyncTimer(sender);

            DelayActionWorker.RunTask(IsPeriodicTick());
        }

        /// <summary>
        /// Saves the current workspace file and logs start and finish messages. An exception from
        /// the save is logged and not rethrown, so the finished message is written even after a
        /// failed save.
        /// </summary>
        protected override void AutoSaveWorkspaces()
        {
            Utils.Log(Charting.Localization2.Translate("workspace.autosave.start"));
            try
            {
                Docking.CurrentWorkspaceFileSave(false);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            Utils.Log(Charting.Localization2.Translate("workspace.autosave.finished"));
        }

    }

}
