/*
 * Runs a modal dialog in which the user edits a copy of the info bar settings: which groups are
 * shown, the order of their entries, which instrument features appear, and the tape rolling flag.
 * EditSettings clones the settings and fills a checkbox tree. The tree has one top-level node per
 * possible group and one child node per entry, and the edited copy is returned only when the
 * dialog closes with OK. The add button's drop-down opens a property editor for the account or
 * symbol group, and callBack writes the edited values into the copy and rebuilds the tree.
 * Dragging renumbers SortIndex, deleting removes entries from the copy, and the feature submenu
 * toggles options whose child nodes are then hidden or shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Accounts;
using App.Panels;
using App.Trees;
using Bindings2;
using ChartTools;
using Columns;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using Resources;
using TableItems;
using LorbeVik.Cache.Instruments;
using BitmapColorMode = App.Runtime.ScaleMode;
// The info bar's settings (its groups, tape rolling, collapsed state), as the info bar strip holds them: a group by
// its data type is the collection's indexer, all groups its Items, the tape rolling flag its TapeRolling.
using InfoBarSettings = global::Trading.Orders.InfoBarSettingsCollection;
// The screen's names for the collection's groups and their entries: a group (InfoBarGroup) with the account and
// symbol groups, an entry of a group (InfoBarItem), an account field entry (its header key) and a symbol entry.
using InfoBarItem = global::Trading.Orders.InfoBarGroup;
using AccountInfoBarItem = global::Trading.Orders.AccountInfoBarGroup;
using SymbolsInfoBarItem = global::Trading.Orders.SymbolInfoBarGroup;
using InfoBarEntry = global::Trading.Orders.InfoBarItem;
using InfoBarValue = global::Trading.Orders.AccountInfoBarItem;
using SymbolEntry = global::Trading.Orders.SymbolInfoBarItem;
// The symbol group's extra columns are the watch list row's column numbers.
using ColumnKind = Screens.InfoBarColumnKind;
using AdvancedPanelSettings = ControlLayout.LabelLayoutSettings;
using ObjectEditRequest = AccountSelection.ObjectEditRequest;
using EditMode = AccountSelection.EditMode;

namespace Screens
{
    [ScreenName("InfoBarSettingsScreen")]
    public partial class InfoBarSettingsScreen : AdvancedForm, IPropertyProvider, ILocalizable, IThemeable
    {
        /// <summary>
        /// Context menu entry on the tree that deletes the selected nodes; created in the
        /// constructor before Localize sets its text.
        /// </summary>
        private ToolStripMenuItem deleteMenuItem;
        /// <summary>
        /// Tree built in code rather than in InitializeComponent; each node's Object is a NodeTag
        /// that ties it to a group or entry of infoBarSettings.
        /// </summary>
        private QuickTree2 tree;
        /// <summary>
        /// The clone handed in by EditSettings; every edit on this screen changes only this copy
        /// until it is returned.
        /// </summary>
        private InfoBarSettings infoBarSettings;
        /// <summary>
        /// Add-button entry whose submenu lists the instrument feature options;
        /// SetupToolStripMenuItemInfoFeatures rebuilds its items.
        /// </summary>
        private ToolStripMenuItem instrumentFeaturesMenuItem;
        /// <summary>
        /// Always kept as the last item of the feature submenu, after a separator; it is re-added
        /// on every rebuild rather than recreated.
        /// </summary>
        private ToolStripMenuItem customizeMenuItem;
        private IContainer components = null;

        private AdvancedButton addButton;
        private AdvancedCheckBox tapeRollingCheckBox;
        private AdvancedButton okButton;
        private AdvancedButton cancelButton;
        private AdvancedButton collapseAllButton;
        private AdvancedButton expandAllButton;
        private Panel topPanel;
        private Panel fillPanel;
        private Panel bottomPanel;

        /// <summary>
        /// Private so the dialog is only reached through EditSettings, which also calls
        /// InitializeFields after construction.
        /// </summary>
        private InfoBarSettingsScreen(InfoBarSettings settings)
        {
            SetPadding(new Padding(8, Padding.Top, 8, Padding.Bottom));
            InitializeComponent();

            // Draws the separator line under the form's caption.
            isDrawCaptionSeparator = true;

            // The add button shows its drop-down of groups when clicked instead of a standard
            // context menu.
            addButton.ShowSubItems = true;
            addButton.AutoExpandOnClick = true;
            addButton.StandartContextMenuBehaviour = false;
            // The tree has to exist before ThemeChanged runs at the end of the constructor, and
            // before the delete item is added to its context menu.
            tree = new QuickTree2();

            {
                tree.TextTrimming       = StringTrimming.EllipsisCharacter;
                tree.Dock               = DockStyle.Fill;
                // Dropping and reordering are allowed here, but TreeDropFeedback limits every drop
                // to nodes of the same group.
                tree.AllowDrop          = true;
                // Check boxes on top-level nodes become the groups' Visible flags in SetFields.
                tree.ShowCheckBoxes     = true;
                tree.AllowNodeReorder   = true;
                tree.DropFeedback       += TreeDropFeedback;
                tree.NodeDropped        += TreeNodeDropped;
                // Context menu holding only the delete item; ContextMenuOpening suppresses it when
                // nothing is selected.
                tree.ContextMenuStrip = new ChartActionToolStrip();
                {
                    tree.ContextMenuStrip.Renderer  = App.Runtime.ThemedMenuRenderer.Instance;
                    tree.ContextMenuStrip.Opening   += ContextMenuOpening;
                }
            }

            fillPanel.Controls.Add(tree);

            tapeRollingCheckBox.CheckedChanged          += TapeRollingCheckBoxCheckedChanged;

            deleteMenuItem              = new ToolStripMenuItem();
            deleteMenuItem.Click                            += DeleteMenuItemClick;
            tree.ContextMenuStrip.Items.Add(deleteMenuItem);
            // The settings must be stored before InitializeToolStripButton, which reads the groups
            // from them to build the add menu.
            infoBarSettings = settings;

            collapseAllButton.Click += CollapseAllButtonClick;
            expandAllButton.Click += ExpandAllButtonClick;

            // Order matters: the menu needs infoBarSettings, ThemeChanged needs the tree and
            // buttons, and Localize needs deleteMenuItem.
            InitializeToolStripButton();
            ThemeChanged();
            Localize();
        }

        private void ExpandAllButtonClick(object sender, EventArgs e)
        {
            tree.ExpandAll();
        }

        private void CollapseAllButtonClick(object sender, EventArgs e)
        {
            tree.CollapseAll();
        }

        /// <summary>
        /// Returns the edited clone when the user confirms with OK. With Cancel or any other close
        /// it returns the very instance passed in, so the caller's settings are never touched
        /// unless OK is pressed. The screen is disposed in either case.
        /// </summary>
        public static InfoBarSettings EditSettings(InfoBarSettings settings)
        {
            using (var screen = new InfoBarSettingsScreen(settings.Clone()))
            {
                screen.InitializeFields();

                // okButton and cancelButton carry DialogResult values, so clicking them ends
                // ShowDialog with OK or Cancel.
                if (screen.ShowDialog() == DialogResult.OK)
                    return screen.SetFields();
            }
            return settings;
        }

        /// <summary>
        /// Applies the top-level check boxes to the groups' Visible flags and returns the copy.
        /// Only top-level nodes are read, so a group that has no node, because it is not possible
        /// or has no visible entries, keeps the state set by ResetVisibility.
        /// </summary>
        private InfoBarSettings SetFields()
        {
            infoBarSettings.ResetVisibility(true);

            // Child nodes are not visited; entry visibility is handled by the feature options, not
            // by these check boxes.
            foreach (FunctionNode item in tree.Nodes)
            {
                var tag = item.Object as NodeTag;
                if (tag?.Item != null)
                {
                    InfoBarItem infoBarItem = tag.Item as InfoBarItem;
                    infoBarItem?.Visible = item.IsChecked;
                }
            }

            return infoBarSettings;
        }

        /// <summary>
        /// Called once by EditSettings before the dialog is shown.
        /// </summary>
        private void InitializeFields()
        {
            if (infoBarSettings == null)
                return;

            // Setting Checked raises TapeRollingCheckBoxCheckedChanged, which writes the same
            // value straight back.
            tapeRollingCheckBox.Checked = infoBarSettings.TapeRolling;
            InitializeListViewItems();
        }

        /// <summary>
        /// Adds three entries to the add button: accounts, symbols and instrument features. Each
        /// entry's Tag is its group, and it is hidden when the group's IsPossible returns false.
        /// Only the first two open the property editor; the features entry just holds a submenu.
        /// </summary>
        private void InitializeToolStripButton()
        {
            if (infoBarSettings == null)
                return;

            InfoBarItem accountsItem = infoBarSettings[InfoBarDataType.Account];
            ToolStripMenuItem accountsMenuItem = new ToolStripMenuItem();
            accountsMenuItem.Text = accountsItem.Text;
            accountsMenuItem.Tag = accountsItem;
            // A hidden entry stays in the drop-down, so the three entries keep their order
            // whatever IsPossible returns.
            accountsMenuItem.Visible = accountsItem.IsPossible();
            accountsMenuItem.Click += AddMenuItemClick;
            addButton.DropDownItems.Add(accountsMenuItem);

            InfoBarItem symbolsItem = infoBarSettings[InfoBarDataType.Symbols];
            ToolStripMenuItem symbolItem = new ToolStripMenuItem();
            symbolItem.Text = symbolsItem.Text;
            symbolItem.Tag = symbolsItem;
            symbolItem.Visible = symbolsItem.IsPossible();
            symbolItem.Click += AddMenuItemClick;
            addButton.DropDownItems.Add(symbolItem);

            InfoBarItem symbolInformationInstrumentFeatures = infoBarSettings[InfoBarDataType.InstrumentFeatures];
            instrumentFeaturesMenuItem = new ToolStripMenuItem();
            instrumentFeaturesMenuItem.Text = symbolInformationInstrumentFeatures.Text;
            instrumentFeaturesMenuItem.Tag = symbolInformationInstrumentFeatures;
            instrumentFeaturesMenuItem.Visible = symbolInformationInstrumentFeatures.IsPossible();
            addButton.DropDownItems.Add(instrumentFeaturesMenuItem);

            // Its text reuses a translation key from another screen; the item is added to the
            // submenu by SetupToolStripMenuItemInfoFeatures.
            customizeMenuItem = new ToolStripMenuItem();
            customizeMenuItem.Text = Charting.Localization2.Translate("screen.TimeZoneSelector.Customize");
            customizeMenuItem.Click += CustomizeMenuItemClick;

            SetupToolStripMenuItemInfoFeatures();
        }

        /// <summary>
        /// Rebuilds the feature submenu from the InstrumentFeatures group's options. It runs at
        /// start-up, after the customize dialog closes and after a deletion. Click handlers are
        /// removed before the items are cleared so discarded items no longer reference this form.
        /// </summary>
        private void SetupToolStripMenuItemInfoFeatures()
        {
            foreach (ToolStripMenuItem item in instrumentFeaturesMenuItem.DropDownItems.OfType<ToolStripMenuItem>())
            {
                // customizeMenuItem is skipped because it is reused and keeps its own click
                // handler.
                if (item != customizeMenuItem)
                    item.Click -= FeatureMenuItemClick;
            }

            instrumentFeaturesMenuItem.DropDownItems.Clear();

            InfoBarItem infoBarFeatureSymbol = infoBarSettings[InfoBarDataType.InstrumentFeatures];

            foreach (InfoBarOption option in infoBarFeatureSymbol.Items.OfType<InfoBarOption>())
            {
                ToolStripMenuItem tsmiInstrumentFeature = new ToolStripMenuItem();
                tsmiInstrumentFeature.Text = option.DisplayText;
                tsmiInstrumentFeature.Tag = option;
                tsmiInstrumentFeature.Checked = option.IsChecked();
                // An option is listed when it is already checked or its feature id is in the
                // application's available feature ids. A checked option whose feature is no longer
                // available therefore stays visible so it can still be unchecked.
                tsmiInstrumentFeature.Available = option.IsChecked() || Charting.AppContext.Instance.GetSettings().AvailableFeatureIds.Contains(option.GetFeature().Id);
                tsmiInstrumentFeature.Click += FeatureMenuItemClick;
                instrumentFeaturesMenuItem.DropDownItems.Add(tsmiInstrumentFeature);
                // Keeps the submenu open after an item is clicked so several features can be
                // toggled in one go; see FeaturesDropDownClosing.
                instrumentFeaturesMenuItem.DropDown.Closing += FeaturesDropDownClosing;
            }

            // Separator entries are not ToolStripMenuItem, so the OfType filter in the next
            // rebuild skips them when unhooking handlers.
            instrumentFeaturesMenuItem.DropDownItems.Add(new ToolStripSeparator());
            instrumentFeaturesMenuItem.DropDownItems.Add(customizeMenuItem);
        }

        /// <summary>
        /// Rebuilds the whole tree from infoBarSettings, with drawing suspended while the nodes are
        /// replaced. Each top-level node gets NodeTag group index 0. The children of the n-th
        /// possible group get index n, counting from 1, so TreeDropFeedback can compare indices to
        /// keep drops inside one level and one group.
        /// </summary>
        private void InitializeListViewItems()
        {
            if (infoBarSettings == null)
                return;

            tree.IsDrawingSuspended = true;
            tree.Nodes.Clear();

            // Starts at 1 because 0 is reserved for top-level nodes. Example: with possible groups
            // Account and Symbols, the account entries get 1 and the symbol entries get 2.
            int k = 1;

            foreach (InfoBarItem ig in infoBarSettings.Items)
            {
                if (ig.IsPossible())
                {
                    FunctionNode tagNode = new FunctionNode(ig.Text);
                    tagNode.Object = new NodeTag(0, ig);
                    tagNode.IsChecked = ig.Visible;
                    InitializeListViewItem(tagNode);

                    foreach (InfoBarEntry ifTitle in ig.Items)
                    {
                        // Entries without display text get no node and therefore cannot be
                        // reordered or deleted here.
                        if (!string.IsNullOrEmpty(ifTitle.DisplayText))
                        {
                            FunctionNode entryNode = new FunctionNode(ifTitle.DisplayText);
                            entryNode.Object = new NodeTag(k, ifTitle);
                            InitializeListViewItem(entryNode);

                            // Unchecked feature options still get a node, hidden, so toggling the
                            // option only needs a rebuild to show it.
                            if (ifTitle is InfoBarOption ifTitleCheckBox && !ifTitleCheckBox.IsChecked())
                            {
                                entryNode.Visible = false;
                            }

                            tagNode.Children.Add(entryNode);
                        }
                    }
                    // Incremented for every possible group, even one that is not added below, so
                    // indices stay tied to the group's position.
                    k++;

                    // A group whose entries are all hidden or empty is left out of the tree.
                    // SetFields then does not see it, and its Visible flag stays as
                    // ResetVisibility set it.
                    if (tagNode.Children.Count(n => n.Visible) > 0)
                    {
                        tree.Nodes.Add(tagNode);
                    }
                }
            }

            // Redraw is scheduled before drawing is re-enabled, so the cleared and refilled tree
            // is painted once.
            tree.ScheduleRefresh();
            tree.IsDrawingSuspended = false;
        }

        /// <summary>
        /// Walks the node lists recursively and sets each tagged item's SortIndex to the node's
        /// position in its own list. Example: for top-level nodes [Symbols, Account], Symbols gets
        /// 0 and Account gets 1, and each group's children are numbered from 0 again.
        /// </summary>
        private void SetItemsCheck(List<FunctionNode> nodes)
        {
            if (nodes == null)
                return;

            for (int i = 0; i < nodes.Count; ++i)
            {
                NodeTag tag = nodes[i].Object as NodeTag;
                if (tag != null)
                {
                    tag.Item.SortIndex = i;
                }

                if (nodes[i].Children.Count > 0)
                    SetItemsCheck(nodes[i].Children);
            }
        }

        private void TapeRollingCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (infoBarSettings != null)
                infoBarSettings.TapeRolling = tapeRollingCheckBox.Checked;
        }

        /// <summary>
        /// Renumbers only the list the node was dropped into. Each tagged item's SortIndex becomes
        /// its new position, so the info bar shows entries in tree order.
        /// </summary>
        private void TreeNodeDropped(object sender, NodeEventArgs2 e)
        {
            if (e.NewParent != null)
                for (var i = 0; i < e.NewParent.Count; ++i)
                {
                    var tag = e.NewParent[i].Object as NodeTag;
                    if (tag != null)
                        tag.Item.SortIndex = i;
                }
        }

        private void TreeDragDrop(object sender, DragEventArgs e)
        {
            SetItemsCheck(tree.Nodes);
        }

        /// <summary>
        /// Allows a drop only onto a tagged node whose group index equals the dragged node's. A
        /// top-level group can move only among other groups, and an entry only among entries of its
        /// own group. Every other target, including empty space, is refused.
        /// </summary>
        private void TreeDropFeedback(object sender, NodeEventArgs2 e)
        {
            if (e.TargetNode != null && e.TargetNode.Object != null && ((NodeTag)e.TargetNode.Object).GroupIndex == ((NodeTag)e.DraggedNode.Object).GroupIndex)
            {
                e.Cancel = false;
                return;
            }

            e.Cancel = true;
        }

        /// <summary>
        /// Without a selection the delete item would have nothing to act on, so the menu is not
        /// shown at all.
        /// </summary>
        private void ContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (tree.SelectedNodes.Count == 0)
                e.Cancel = true;
        }

        /// <summary>
        /// Only item clicks are blocked; closing by clicking elsewhere, Escape, or similar still
        /// closes the submenu.
        /// </summary>
        private void FeaturesDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                e.Cancel = true;
        }

        /// <summary>
        /// The customize dialog can change the available feature ids, so the submenu is rebuilt
        /// once it closes.
        /// </summary>
        private void CustomizeMenuItemClick(object sender, EventArgs e)
        {
            ShellHost.InstrumentFeaturesForm.ShowDialog();
            SetupToolStripMenuItemInfoFeatures();
        }

        /// <summary>
        /// Opens the property editor for the group stored in the clicked item's Tag. The editor is
        /// positioned at this form's location with the same 400 by 519 size as this form. The
        /// edited values come back through callBack, which applies them; the tree is rebuilt again
        /// after the editor returns.
        /// </summary>
        private void AddMenuItemClick(object sender, EventArgs e)
        {
            if (!(sender is ToolStripMenuItem))
                return;

            ToolStripMenuItem clickedItem = sender as ToolStripMenuItem;
            if (clickedItem != null)
            {
                InfoBarItem ifField = clickedItem.Tag as InfoBarItem;
                if (ifField != null)
                {
                    AdvancedPanelSettings panelSettings = AdvancedPanelSettings.Default;
                    panelSettings.DefaultWidth = 180;
                    panelSettings.IsCompact = true;
                    // The request carries this form as its owner; ShowSymbolSearch is only turned
                    // on for the symbols group.
                    App.Binding.PropertiesForm.ShowAtLocation(new ObjectEditRequest(GetProperties(ifField.Type), this, EditMode.Default)
                    {
                        Title = GetEditorTitle(ifField.Type),
                        LockSize = true,

                        PreferredSize = new Size(400, 519),

                        LabelSettings = panelSettings,

                        IsExpanded = true,
                        ShowSymbolSearch = ifField.Type == InfoBarDataType.Symbols,
                    }, this, Location, true);

                    InitializeListViewItems();
                }
            }
        }

        /// <summary>
        /// Flips the option's checked state. The tree is rebuilt so the option's node is shown or
        /// hidden to match.
        /// </summary>
        private void FeatureMenuItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
                return;

            menuItem.Checked = !menuItem.Checked;

            // устанавливаем чекбокс - индикатор видимости фич
            InfoBarOption itemFeature = menuItem.Tag as InfoBarOption;
            itemFeature.SetChecked(menuItem.Checked);

            InitializeListViewItems();
        }

        private void DeleteMenuItemClick(object sender, EventArgs e)
        {
            DeleteSelectedItems();
        }

        /// <summary>
        /// Delete deletes the selected nodes and is still passed to the base handler afterwards.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Delete)
                DeleteSelectedItems();

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Click handler of the remove icon on every node; it ignores which node was clicked and
        /// deletes the whole current selection.
        /// </summary>
        private void DeleteNodeClick(object obj)
        {
            DeleteSelectedItems();
        }

        /// <summary>
        /// For each selected node, the tagged item is removed from infoBarSettings, and a group is
        /// cleared first. The node is then taken out of the tree, and its parent goes too once no
        /// visible child is left. The feature submenu is rebuilt at the end because removed options
        /// must no longer be listed.
        /// </summary>
        private void DeleteSelectedItems()
        {
            for (int i = 0; i < tree.SelectedNodes.Count; ++i)
            {
                NodeTag tag = tree.SelectedNodes[i].Object as NodeTag;
                if (tag != null)
                {
                    InfoBarItem infoBarItem = tag.Item as InfoBarItem;
                    if (infoBarItem != null)
                        infoBarItem.Clear();

                    infoBarSettings.RemoveItem(tag.Item);
                }

                // The index is stepped back before removal, so the loop reads the same position
                // next. This relies on RemoveNode taking the node out of SelectedNodes. When the
                // node is not in the tree, the step is undone below and the loop moves on.
                FunctionNode item = tree.SelectedNodes[i--];
                FunctionNode parent = tree.FindParentNode(item, null);
                if (tree.Nodes.Contains(item) || parent != null)
                {
                    tree.RemoveNode(item);
                    if (parent != null)
                    {
                        bool isExist = false;
                        foreach (FunctionNode child in parent.Children)
                        {
                            if (child.Visible)
                                isExist = true;
                        }

                        // The parent is removed when every remaining child is hidden, matching
                        // InitializeListViewItems, which never shows a group without a visible
                        // entry.
                        if (!isExist)
                            tree.RemoveNode(parent);
                    }
                }
                else
                {
                    ++i;
                }
            }
            SetupToolStripMenuItemInfoFeatures();
        }

        /// <summary>
        /// Gives the node the remove icon, with its hover image; clicking the icon calls
        /// DeleteNodeClick.
        /// </summary>
        private void InitializeListViewItem(FunctionNode node)
        {
            node.ImageSet = new NodeImageSet()
            {
                Image = AppContext2.Instance.ThemeColors.GetBitmap("g_login.16x16_icon_connections_remove.png", false),
                HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("g_login.16x16_icon_connections_remove_hover.png", false),
                Click = DeleteNodeClick
            };
        }

        /// <summary>
        /// Always returns a new empty list; the editable properties are built per group by
        /// GetProperties instead.
        /// </summary>
        public System.Collections.ArrayList Properties
        {
            get
            {
                return new System.Collections.ArrayList();
            }
        }


        /// <summary>
        /// Receives the edited property list. The hidden InfoBarDataType entry that GetProperties
        /// puts first tells which group to update. If that entry is missing or holds another type,
        /// nothing is changed, but the tree is still rebuilt.
        /// </summary>
        public void callBack(System.Collections.ArrayList properties)
        {
            PropertyItem currentInfoBarDataType = PropertyItem.Find(properties, "InfoBarDataType");
            if (currentInfoBarDataType != null)
            {
                InfoBarDataType infoBarDataType;
                object valueInfoBarDataType = currentInfoBarDataType.Value;
                if (valueInfoBarDataType is InfoBarDataType)
                {
                    infoBarDataType = (InfoBarDataType)valueInfoBarDataType;
                    ChangeInfoBarFieldData(infoBarDataType, properties);
                }
            }

            InitializeListViewItems();
        }

        /// <summary>
        /// Builds the editor's property list for a group. Item 0 is always the hidden
        /// InfoBarDataType marker. The field choices follow as type-code 4 entries holding a bool
        /// that is true when the field is currently shown. ChangeInfoBarFieldData reads exactly
        /// these codes and names back, so both methods must change together.
        /// </summary>
        private System.Collections.ArrayList GetProperties(InfoBarDataType infoBarDataType)
        {
            InfoBarItem currentInfoBar = infoBarSettings[infoBarDataType];
            System.Collections.ArrayList properties = new System.Collections.ArrayList();

            PropertyItem infoBarDataTypeProperty = new PropertyItem("InfoBarDataType", infoBarDataType, 0, "property.hidden");
            properties.Add(infoBarDataTypeProperty);

            switch (infoBarDataType)
            {
                case InfoBarDataType.Account:
                    AccountInfoBarItem accountInfoBar = (AccountInfoBarItem)currentInfoBar;
                    List<Account> accounts;
                    // With no saved account list, the editor starts from the accounts that match
                    // the current login.
                    if (accountInfoBar.Accounts == null || !accountInfoBar.Accounts.Any())
                        accounts = global::Charting.UserSession.Current.GetAccountCache().FindAccounts(Utils.CurrentAccountLogin).ToList();
                    else
                        accounts = GetAccounts(accountInfoBar.Accounts);

                    // Type code 206 holds the accounts and their aggregate flag; the entry is
                    // hidden unless the cache has more than one account.
                    PropertyItem accountInfoBarProperty = new PropertyItem("Account", new AccountListValue(accounts, accountInfoBar.GetAggregate()), 206, global::Charting.UserSession.Current.GetAccountCache().GetAccounts().Count > 1 ? "property.appearance" : "property.hidden")
                    {
                        IsReadOnly = true,
                        ControlIsBrowsable = true,
                        ShowInEndUserMode = true,
                        Tooltip = Charting.Localization2.Translate("usersLookup.Tooltip.Text")
                    };
                    accountInfoBarProperty.Caption = Charting.Localization2.Translate("property.routing.account");
                    properties.Add(accountInfoBarProperty);

                    // Header keys currently on the bar, used below to pre-check matching field
                    // entries.
                    List<string> accountsInfoBarView = accountInfoBar.Items.Select(d => ((InfoBarValue)d).HeaderKey).ToList();
                    var groupedAccounts = new Dictionary<string, List<AccountFieldInfo>>();

                    // Collects the fields of every cached account, using each account's default
                    // asset balance, and groups them by header. Fields whose header is hidden by
                    // the Localizer are skipped. The same key usually appears once per account, so
                    // the lists can hold repeats.
                    foreach (Account acc in global::Charting.UserSession.Current.GetAccountCache().GetAccounts())
                    {
                        AccountRow balance = new AccountRow(acc, Charting.AppContext.Instance.GetSettings(), acc.assetBalanceDefault, acc.assetBalanceDefault.Asset);
                        foreach (string accountKey in AccountDetailsPanel.GetVisibleItemKeys(balance, false))
                        {
                            string groupHeader = AccountDetailsPanel.GetHeaderGroup(balance, accountKey);
                            if (Localizer.IsHidden(groupHeader))
                                continue;

                            int accountOrder = AccountDetailsPanel.GetColumnSortIndex(balance, accountKey);
                            var accountInfo = new AccountFieldInfo { Key = accountKey, Order = accountOrder };

                            if (groupedAccounts.ContainsKey(groupHeader))
                                groupedAccounts[groupHeader].Add(accountInfo);
                            else
                                groupedAccounts[groupHeader] = new List<AccountFieldInfo> { accountInfo };
                        }
                    }

                    foreach (var group in groupedAccounts)
                    {
                        // Distinct with AccountFieldComparer collapses repeats across accounts, so
                        // each field appears in the editor only once per group.
                        foreach (var account in group.Value.Distinct(new AccountFieldComparer()))
                        {
                            // The property name is the field key; ChangeInfoBarFieldData stores
                            // the name of each checked entry as the header key of a new bar entry.
                            PropertyItem itemProperty = new PropertyItem(account.Key, accountsInfoBarView.Contains(account.Key), 4, "property.appearance")
                            {
                                Group = group.Key,
                                SortIndex = account.Order
                            };
                            properties.Add(itemProperty);
                        }
                    }
                    break;
                case InfoBarDataType.Symbols:
                    SymbolsInfoBarItem symbolsInfoBar = (SymbolsInfoBarItem)currentInfoBar;
                    List<InstrumentDescription> instruments = new List<InstrumentDescription>();
                    foreach (SymbolEntry symbolEntry in symbolsInfoBar.Items.OfType<SymbolEntry>())
                        instruments.Add(symbolEntry.Instrument);

                    // Type code 155 with SortIndex -1 keeps the instrument list apart from the
                    // type-4 column entries that ChangeInfoBarFieldData counts.
                    PropertyItem symbolsProperty = new PropertyItem("Symbols", instruments, 155, "property.appearance")
                    {
                        SortIndex = -1,
                        ShowInEndUserMode = true
                    };
                    properties.Add(symbolsProperty);

                    using (WatchlistItem watchlistItem = new WatchlistItem(Charting.AppContext.Instance.GetSettings()))
                    {
                        // Only the Last, High and Low columns of a watch list row are offered as
                        // extra symbol columns.
                        for (int column = 0; column < watchlistItem.ColumnCount(); column++)
                        {
                            ColumnKind columnKind = (ColumnKind)column;
                            if (columnKind == ColumnKind.Last || columnKind == ColumnKind.High || columnKind == ColumnKind.Low)
                            {
                                // SortIndex carries the column number, and ChangeInfoBarFieldData
                                // stores it back as the column id. Example: ticking only the Last
                                // column yields AdditionalParams holding that column's number.
                                PropertyItem columnProperty = new PropertyItem(watchlistItem.GetColumnParams(column).HeaderKey, symbolsInfoBar.AdditionalParams.Contains(column), 4, "property.appearance")
                                {
                                    SortIndex = column
                                };
                                properties.Add(columnProperty);
                            }
                        }
                    }
                    break;
            }

            return properties;
        }

        /// <summary>
        /// Writes edited properties into the copy. Symbols take their instruments and checked
        /// column numbers. Accounts have their entries replaced by one per checked field, and their
        /// account list and aggregate taken from the editor. Groups that are not possible, and
        /// other data types, are left as they were.
        /// </summary>
        private void ChangeInfoBarFieldData(InfoBarDataType infoBarDataType, System.Collections.ArrayList properties)
        {
            switch (infoBarDataType)
            {
                case InfoBarDataType.Symbols:
                    SymbolsInfoBarItem symbolsItem = (SymbolsInfoBarItem)infoBarSettings[InfoBarDataType.Symbols];
                    List<InstrumentDescription> symbolTitleList = new List<InstrumentDescription>();

                    List<int> columns = new List<int>();

                    foreach (PropertyItem property in properties)
                    {
                        // The cast relies on every type-code 4 property holding a bool, as
                        // GetProperties creates them.
                        if (property.TypeCode == 4 && (bool)property.Value)
                            columns.Add(property.SortIndex);
                    }

                    PropertyItem symbolsProperty = PropertyItem.Find(properties, "Symbols");
                    // When the Symbols entry is missing or holds another type, the group is set to
                    // an empty instrument list.
                    if (symbolsProperty != null && symbolsProperty.Value is List<InstrumentDescription> currentInstrumentDescriptions)
                        symbolTitleList.AddRange(currentInstrumentDescriptions);


                    symbolsItem.SetInstruments(symbolTitleList);
                    symbolsItem.SetAdditionalParams(columns);
                    break;
                case InfoBarDataType.Account:
                    AccountInfoBarItem accountsItem = (AccountInfoBarItem)infoBarSettings[InfoBarDataType.Account];

                    if (accountsItem.IsPossible())
                    {
                        // Existing entries are dropped first, so the new entry list contains
                        // exactly the checked fields in property order.
                        accountsItem.Items.Clear();

                        foreach (PropertyItem property in properties)
                        {
                            if (property.TypeCode == 4 && (bool)property.Value)
                                accountsItem.AddItem(new InfoBarValue(-1, property.Name));
                        }

                        // With a single cached account the editor hid the account picker, so the
                        // list is pinned to the current login instead.
                        if (global::Charting.UserSession.Current.GetAccountCache().GetAccounts().Count > 1)
                        {
                            PropertyItem accountProperty = PropertyItem.Find(properties, "Account");
                            if (accountProperty != null)
                            {
                                if (accountProperty.Value is AccountListValue accountsConfig)
                                {
                                    accountsItem.Accounts = accountsConfig.Accounts.Select(a => a.AccountLogin).ToList();
                                    accountsItem.SetAggregate(accountsConfig.Aggregate);
                                }
                            }
                        }
                        else
                            accountsItem.Accounts = new List<string> { Utils.CurrentAccountLogin };
                    }
                    break;

            }
        }

        /// <summary>
        /// Title for the property editor; data types other than account and symbols get an empty
        /// string.
        /// </summary>
        private string GetEditorTitle(InfoBarDataType infoBarDataType)
        {
            switch (infoBarDataType)
            {
                case InfoBarDataType.Account:
                    return Charting.Localization2.Translate("InfoBar.SettingsScreen.AccountDetailsScreen.Title");
                case InfoBarDataType.Symbols:
                    return Charting.Localization2.Translate("InfoBar.SettingsScreen.SymbolDetailsScreen.Title");
                default:
                    return string.Empty;
            }
        }

        #region Theme

        /// <summary>
        /// Reapplies themed images to the tree, the add button and the two toolbar buttons. The
        /// tree is skipped while it is still null.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (tree != null)
                tree.ThemeChanged();

            Theme theme = AppContext2.Instance.ThemeColors;

            Bitmap _normal = theme.GetBitmap("common_icons.16x16_icon_add.png", BitmapColorMode.Default);
            Bitmap _hover = theme.GetBitmap("common_icons.16x16_icon_add_hovered.png", BitmapColorMode.Default);

            Bitmap upEnabled = theme.GetBitmap("components.select.numericbutton_standard_default.png", BitmapColorMode.Default);
            Bitmap upPressed = theme.GetBitmap("components.select.splitbutton_standard_checked.png", BitmapColorMode.Default);
            Bitmap upDisabled = theme.GetBitmap("components.select.numericbutton_standard_disabled.png", BitmapColorMode.Default);

            AdvancedControls.ButtonStyleMap addButtonStyle = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.Standard);

            // The same images are used for the normal and checked states, so toggling the button
            // does not change its icon.
            addButtonStyle.SetImages(_normal, _hover, _hover, _normal);
            addButtonStyle.SetCheckedImages(_normal, _hover, _hover, _normal);
            // The base overlays draw the button's background for the enabled, hover, pressed and
            // disabled states behind the icon.
            addButtonStyle.SetBaseImageOverlays(upEnabled, upPressed, upPressed, upDisabled);

            addButton.ApplyStyles(addButtonStyle);

            AdvancedControls.ButtonStyleMap collapseAllStyle = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);

            Bitmap collapseAllIconNormal = theme.GetBitmap("components.advanced_symbol_lookup.icon_collapse_all_default.png", false);
            Bitmap collapseAllIconHover = theme.GetBitmap("components.advanced_symbol_lookup.icon_collapse_all_hover.png", false);

            // No disabled image is given, so the toolbar buttons have no distinct disabled icon.
            collapseAllStyle.SetImages(collapseAllIconNormal, collapseAllIconHover, collapseAllIconHover, null);
            collapseAllButton.ApplyStyles(collapseAllStyle);

            AdvancedControls.ButtonStyleMap expandAllStyle = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);

            Bitmap expandAllIconNormal = theme.GetBitmap("components.advanced_symbol_lookup.icon_expand_exchanges_default.png", false);
            Bitmap expandAllIconHover = theme.GetBitmap("components.advanced_symbol_lookup.icon_expand_exchanges_hover.png", false);

            expandAllStyle.SetImages(expandAllIconNormal, expandAllIconHover, expandAllIconHover, null);
            expandAllButton.ApplyStyles(expandAllStyle);
        }

        /// <summary>
        /// Sets all visible texts; deleteMenuItem must already exist, which is why the constructor
        /// calls this last.
        /// </summary>
        public void Localize()
        {
            Text = Charting.Localization2.Translate("InfoBar.SettingsScreen.Title");
            tapeRollingCheckBox.Text = Charting.Localization2.Translate("InfoBar.SettingsScreen.TapeRolling");
            deleteMenuItem.Text = Charting.Localization2.Translate("InfoBar.SettingsScreen.contextMenu.delete");

            expandAllButton.Tooltip = Charting.Localization2.Translate("InfoBar.SettingsScreen.expandAllButton.toolTip");
            collapseAllButton.Tooltip = Charting.Localization2.Translate("InfoBar.SettingsScreen.collapseAllButton.toolTip");
            addButton.Tooltip = Charting.Localization2.Translate("InfoBar.SettingsScreen.addNewItemButton.toolTip");
            okButton.Text = Charting.Localization2.Translate("screen.properties.ok");
            cancelButton.Text = Charting.Localization2.Translate("screen.properties.cancel");
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out three docked panels: the add button and tape rolling box on top, the tree's
        /// panel in the middle, and collapse, expand, OK and Cancel at the bottom. fillPanel is
        /// added first so it is docked last and takes the space left between the top and bottom
        /// panels. The OK and Cancel buttons carry DialogResult values, which close ShowDialog for
        /// EditSettings.
        /// </summary>
        private void InitializeComponent()
        {
            topPanel = new Panel();
            fillPanel = new Panel();
            bottomPanel = new Panel();
            addButton = new AdvancedButton();
            tapeRollingCheckBox = new AdvancedCheckBox();
            collapseAllButton = new AdvancedButton();
            expandAllButton = new AdvancedButton();
            okButton = new AdvancedButton();
            cancelButton = new AdvancedButton();
            SuspendLayout();
            // 
            // topPanel
            // 
            topPanel.Controls.Add(addButton);
            topPanel.Controls.Add(tapeRollingCheckBox);
            topPanel.Name = "topPanel";
            topPanel.Dock = DockStyle.Top;
            topPanel.Height = 49;
            // 
            // fillPanel
            // 
            fillPanel.Name = "fillPanel";
            fillPanel.Dock = DockStyle.Fill;
            // 
            // bottomPanel
            // 
            bottomPanel.Controls.Add(okButton);
            bottomPanel.Controls.Add(collapseAllButton);
            bottomPanel.Controls.Add(expandAllButton);
            bottomPanel.Controls.Add(cancelButton);
            bottomPanel.Name = "bottomPanel";
            bottomPanel.Dock = DockStyle.Bottom;
            bottomPanel.Height = 57;
            // 
            // addButton
            // 
            addButton.ImageAlign = ContentAlignment.MiddleLeft;
            addButton.Location = new Point(8, 16);
            addButton.Name = "addButton";
            addButton.Size = new Size(80, 25);
            addButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Single;
            // 
            // tapeRollingCheckBox
            // 
            tapeRollingCheckBox.Location = new Point(104, 16);
            tapeRollingCheckBox.Name = "tapeRollingCheckBox";
            tapeRollingCheckBox.Size = new Size(150, 25);
            tapeRollingCheckBox.UseVisualStyleBackColor = true;
            // 
            // collapseAllButton
            // 
            collapseAllButton.Name = "collapseAllButton";
            collapseAllButton.ImageAlign = ContentAlignment.MiddleCenter;
            collapseAllButton.Location = new Point(8, 18);
            collapseAllButton.Size = new Size(25, 25);
            collapseAllButton.Style = AdvancedButtonStyle.ToolBar;
            collapseAllButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Single;
            // 
            // expandAllButton
            // 
            expandAllButton.Name = "expandAllButton";
            expandAllButton.ImageAlign = ContentAlignment.MiddleCenter;
            expandAllButton.Size = new Size(25, 25);
            expandAllButton.Location = new Point(37, 18);
            expandAllButton.Style = AdvancedButtonStyle.ToolBar;
            expandAllButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Single;
            // 
            // okButton
            // 
            okButton.AccessibleRole = AccessibleRole.PushButton;
            okButton.DialogResult = DialogResult.OK;
            okButton.ImageAlign = ContentAlignment.MiddleLeft;
            okButton.Location = new Point(176, 18);
            okButton.Name = "okButton";
            okButton.Size = new Size(98, 25);
            okButton.Style = AdvancedButtonStyle.Blue;
            // 
            // cancelButton
            // 
            cancelButton.AccessibleRole = AccessibleRole.PushButton;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            cancelButton.Location = new Point(278, 18);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(98, 25);
            cancelButton.Style = AdvancedButtonStyle.Standard;
            // 
            // InfoBarSettingsScreen
            // 
            ClientSize = new Size(400, 519);
            Controls.Add(fillPanel);
            Controls.Add(topPanel);
            Controls.Add(bottomPanel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Name = "InfoBarSettingsScreen";
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
        }
    }
}
