/*
 * A modal dialog for choosing which info bar groups and items are shown. It edits a clone of the
 * caller's settings. EditSettings clones the settings and builds the form; FillFromSettings fills
 * the tree. On OK, ExtractSettings copies the check state of each root node into its item. The add
 * menu opens a property screen built by GetDefaultPropertiesFor. The edited list comes back
 * through callBack and SaveProperties into the same cloned settings field. Deleting nodes,
 * toggling combination entries and dragging also change that clone, and FillTree rebuilds the tree
 * from it after each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountsPanel;
using App.Controls.Trees;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Grid;
using Localization;
using Panels;
using LorbeVik.Cache.Instruments;
using Ui2;
using Ui3;
using AppContext = AppContext2.AppContext;

namespace NetTrader
{
    [ControlName("InfoBarSettingsScreen")]
    public class InfoBarSettingsScreen : AdvancedForm, IThemeable, ILocalizable, ISettingsHost
    {
        private IContainer components = null;
        private AdvancedButton addButton;
        private AdvancedCheckBox tapeRollingCheckBox;
        private AdvancedPanel quickTreePanel;
        private AdvancedButton okButton;
        private AdvancedButton cancelButton;
        private AdvancedButton collapseAllButton;
        private AdvancedButton expandAllButton;
        private EditableTree advancedTree;
        /// <summary>
        /// The cloned settings being edited. They reach the caller only when EditSettings returns
        /// them after OK.
        /// </summary>
        private InfoBarSettings settings;
        /// <summary>
        /// Parent of the combination toggles. FillSubCombination empties and refills its drop-down
        /// on each rebuild.
        /// </summary>
        private ToolStripMenuItem combinationMenuItem;
        /// <summary>
        /// Created once in GenerateMenu and put back at the end of every rebuild.
        /// FillSubCombination skips it when it unsubscribes items.
        /// </summary>
        private ToolStripMenuItem customizeCombinationMenuItem;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null-conditional call avoids an exception when no component container was
                // ever created.
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the fixed 400x500 form. The add button and rolling-tape box sit on the top row
        /// and the tree panel below them; collapse/expand are bottom left and OK/Cancel bottom
        /// right. Only okButton carries DialogResult.OK, so clicking it ends ShowDialog with OK.
        /// Cancel relies on its Click handler instead.
        /// </summary>
        private void InitializeComponent()
        {
            addButton = new AdvancedButton();
            tapeRollingCheckBox = new AdvancedCheckBox();
            quickTreePanel = new AdvancedPanel();
            okButton = new AdvancedButton();
            cancelButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(addButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(okButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cancelButton)).BeginInit();
            SuspendLayout();
            addButton.Checked = false;
            addButton.DialogResult = DialogResult.None;
            addButton.Group = null;
            addButton.Image = null;
            addButton.ImageAlign = ContentAlignment.MiddleLeft;
            addButton.ImageCheked = null;
            addButton.Location = new Point(4, 4);
            addButton.MinimumDropDownSize = new Size(0, 0);
            addButton.Name = "addButton";
            addButton.Size = new Size(48, 21);
            addButton.TabIndex = 0;
            addButton.AdvancedButtonStyle = AdvancedButtonStyle.Default;
            addButton.Tooltip = null;
            addButton.TooltipSubButton = null;
            tapeRollingCheckBox.Location = new Point(54, 4);
            tapeRollingCheckBox.Name = "tapeRollingCheckBox";
            tapeRollingCheckBox.Size = new Size(150, 21);
            tapeRollingCheckBox.TabIndex = 1;
            tapeRollingCheckBox.Text = "tapeRollingCheckBox";
            tapeRollingCheckBox.UseVisualStyleBackColor = true;
            quickTreePanel.AutoScroll = true;
            quickTreePanel.BackColor = Color.Transparent;
            quickTreePanel.Location = new Point(4, 29);
            quickTreePanel.Name = "quickTreePanel";
            quickTreePanel.Size = new Size(388, 401);
            quickTreePanel.TabIndex = 2;
            okButton.AccessibleRole = AccessibleRole.PushButton;
            okButton.Checked = false;
            okButton.DialogResult = DialogResult.OK;
            okButton.Group = null;
            okButton.Image = null;
            okButton.ImageAlign = ContentAlignment.MiddleLeft;
            okButton.ImageCheked = null;
            okButton.LinkArea = new LinkArea(0,0);
            okButton.Location = new Point(187, 445);
            okButton.MinimumDropDownSize = new Size(0, 0);
            okButton.Name = "okButton";
            okButton.Size = new Size(98, 25);
            okButton.TabIndex = 3;
            okButton.AdvancedButtonStyle = AdvancedButtonStyle.Large;
            okButton.Text = "OK";
            okButton.Tooltip = null;
            okButton.TooltipSubButton = null;
            collapseAllButton = new AdvancedButton();
            collapseAllButton.Location = new Point(6, 445);
            collapseAllButton.Size = new Size(25, 25);
            collapseAllButton.AdvancedButtonStyle = AdvancedButtonStyle.Large;
            collapseAllButton.Checked = false;
            collapseAllButton.DialogResult = DialogResult.None;
            collapseAllButton.Image = null;
            collapseAllButton.ImageAlign = ContentAlignment.MiddleLeft;
            collapseAllButton.ImageCheked = null;
            expandAllButton = new AdvancedButton();
            expandAllButton.Size = new Size(25,25);
            expandAllButton.Location = new Point(35, 445);
            expandAllButton.AdvancedButtonStyle = AdvancedButtonStyle.Large;
            expandAllButton.Checked = false;
            expandAllButton.DialogResult = DialogResult.None;  
            expandAllButton.Image = null;
            expandAllButton.ImageAlign = ContentAlignment.MiddleLeft;
            expandAllButton.ImageCheked = null;
            cancelButton.AccessibleRole = AccessibleRole.PushButton;
            cancelButton.Checked = false;
            cancelButton.DialogResult = DialogResult.None;
            cancelButton.Group = null;
            cancelButton.Image = null;
            cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            cancelButton.ImageCheked = null;
            cancelButton.LinkArea = new LinkArea(0,0);
            cancelButton.Location = new Point(290, 445);
            cancelButton.MinimumDropDownSize = new Size(0, 0);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(98, 25);
            cancelButton.TabIndex = 4;
            cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.Large;
            cancelButton.Text = "Cancel";
            cancelButton.Tooltip = null;
            cancelButton.TooltipSubButton = null;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(400, 500);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(quickTreePanel);
            Controls.Add(tapeRollingCheckBox);
            Controls.Add(addButton);
            Controls.Add(expandAllButton);
            Controls.Add(collapseAllButton);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Name = "InfoBarSettingsScreen";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "InfoBarSettingsScreen";
            ((System.ComponentModel.ISupportInitialize)(addButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(okButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cancelButton)).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Private, so the form is only created through EditSettings. InitializeComponent must run
        /// first because the lines below wire up the controls it creates. The settings field is
        /// assigned before GenerateMenu, which returns early on null settings and would otherwise
        /// leave the add menu empty. The tree is not filled here; EditSettings calls
        /// FillFromSettings afterwards.
        /// </summary>
        private InfoBarSettingsScreen(InfoBarSettings settings)
        {
            InitializeComponent();
            // Turns the add button into a drop-down that expands on click and lists the menu built
            // by GenerateMenu.
            addButton.ShowSubItems = true;
            addButton.AutoExpandOnClick = true;
            addButton.StandartContextMenuBehaviour = false;
            // The tree is created in code and docked to fill quickTreePanel, so the panel's size
            // and scrolling decide its visible area.
            advancedTree = new EditableTree();
            advancedTree.StringTrimming = StringTrimming.EllipsisCharacter;
            advancedTree.Dock = DockStyle.Fill;
            advancedTree.Size = new Size(240, 370);
            advancedTree.AllowDrop = true;
            advancedTree.HighlightCursorNode = true;
            advancedTree.HighlightSelectedNode = true;
            advancedTree.AfterDrop += advancedTree_AfterDrop;
            advancedTree.DragDropCompleted += advancedTree_DragDropCompleted;
            // The context menu holds a single Delete entry. ContextMenuStrip_Opening suppresses it
            // when nothing is selected.
            advancedTree.ContextMenuStrip = new AccountToolStrip();
            advancedTree.ContextMenuStrip.Renderer = ButtonImages.Current2();
            advancedTree.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
            quickTreePanel.Controls.Add(advancedTree);
            // Subscribed before FillFromSettings sets Checked, so filling the form writes the
            // loaded value straight back into the clone.
            tapeRollingCheckBox.CheckedChanged += tapeRollingCheckBox_CheckedChanged;
            ToolStripMenuItem deleteTMI = new ToolStripMenuItem();
            deleteTMI.Text = Localizer.GetText("InfoBar.SettingsScreen.contextMenu.delete");
            deleteTMI.Click += OnDeleteTMIClick;
            advancedTree.ContextMenuStrip.Items.Add(deleteTMI);
            cancelButton.Click += cancelButton_Click;
            this.settings = settings;
            Text = Localizer.GetText("InfoBar.SettingsScreen.Title");
            tapeRollingCheckBox.Text = Localizer.GetText("InfoBar.SettingsScreen.TapeRolling");
            collapseAllButton.Click += collapseAllButton_Click;
            expandAllButton.Click += expandAllButton_Click;
            GenerateMenu();
            advancedTree.ThemeChanged();
            ThemeChanged();
            Localize();
        }

        private void expandAllButton_Click(object sender, EventArgs e)
        {
            advancedTree.ExpandAll();
        }

        private void collapseAllButton_Click(object sender, EventArgs e)
        {
            advancedTree.CollapseAll();
        }

        /// <summary>
        /// Editing happens on a clone, so closing the dialog any way other than OK leaves the
        /// caller's object untouched. The method returns either that same original reference or the
        /// edited clone, so callers must use the return value.
        /// </summary>
        public static InfoBarSettings EditSettings(InfoBarSettings settings)
        {
            using (InfoBarSettingsScreen screen = new InfoBarSettingsScreen(settings.Clone()))
            {
                screen.FillFromSettings();
                if (screen.ShowDialog() == DialogResult.OK)
                    return screen.ExtractSettings();
            }

            return settings;
        }

        /// <summary>
        /// Only root nodes are read; each group node's check box becomes its item's active flag.
        /// Groups that FillTree left out keep their previous active flag, because they have no node
        /// here. This covers disabled groups and groups with no visible child.
        /// </summary>
        private InfoBarSettings ExtractSettings()
        {
            settings.BeginSettings(true);

            foreach (ConnectionNode treeNode in advancedTree.RootNodes)
            {
                TreeNodeData prop = treeNode.Data as TreeNodeData;
                if (prop != null && prop.Information != null)
                {
                    InfoBarItem barBase = prop.Information as InfoBarItem;
                    barBase?.SetActive(treeNode.Checked);
                }
            }

            return settings;
        }

        private void FillFromSettings()
        {
            // Without settings the tree and check box keep their designer defaults.
            if (settings == null) return;

            tapeRollingCheckBox.Checked = settings.IsRollingTapeEnabled();
            FillTree();
        }

        /// <summary>
        /// Builds three add-menu entries, shown only when their item reports IsEnabled. Account and
        /// symbol details open a property screen through AddTMIItem_Click. The combination entry
        /// has no click handler and works only through its sub-menu of toggles.
        /// </summary>
        private void GenerateMenu()
        {
            if (settings == null) return;

            InfoBarItem accountInfoBar = settings.GetInfo(InfoBarDataType.AccountDetails);
            ToolStripMenuItem accountDetailsTMI = new ToolStripMenuItem();
            accountDetailsTMI.Text = accountInfoBar.Text;
            accountDetailsTMI.Tag = accountInfoBar;
            accountDetailsTMI.Visible = accountInfoBar.IsEnabled();
            accountDetailsTMI.Click += AddTMIItem_Click;
            addButton.DropDownItems.Add(accountDetailsTMI);
            

            InfoBarItem symbolInfoBarBase= settings.GetInfo(InfoBarDataType.SymbolDetails);
            ToolStripMenuItem symbolDetailsTMI = new ToolStripMenuItem();
            symbolDetailsTMI.Text = symbolInfoBarBase.Text;
            symbolDetailsTMI.Tag = symbolInfoBarBase;
            symbolDetailsTMI.Visible = symbolInfoBarBase.IsEnabled();
            symbolDetailsTMI.Click += AddTMIItem_Click;
            addButton.DropDownItems.Add(symbolDetailsTMI);

            InfoBarItem combination = settings.GetInfo(InfoBarDataType.Combination);

            combinationMenuItem = new ToolStripMenuItem();
            combinationMenuItem.Text = combination.Text;
            combinationMenuItem.Tag = combination;
            combinationMenuItem.Visible = combination.IsEnabled();
            addButton.DropDownItems.Add(combinationMenuItem);

            customizeCombinationMenuItem = new ToolStripMenuItem();
            customizeCombinationMenuItem.Text = Localizer.GetText("screen.TimeZoneSelector.Customize");
            customizeCombinationMenuItem.Click += ShowCombinationCustomMenu;
            FillSubCombination();
        }

        /// <summary>
        /// Rebuilds the combination sub-menu from the current toggles. When there are no toggles,
        /// only the separator and the customize entry remain.
        /// </summary>
        private void FillSubCombination()
        {
            //Unsubscribe
            foreach (ToolStripMenuItem ctm in combinationMenuItem.DropDownItems.OfType<ToolStripMenuItem>())
            {
                // Handlers are removed before Clear so that discarded menu items stay unreferenced
                // by this form.
                if (ctm != customizeCombinationMenuItem)
                    ctm.Click -= Item_Click;
            }
            
            combinationMenuItem.DropDownItems.Clear();
            //Add Existing
            foreach (InfoBarToggle comboItem in settings.GetInfo(InfoBarDataType.Combination).GetSettings().OfType<InfoBarToggle>())
            {
                ToolStripMenuItem cmi = new ToolStripMenuItem();
                cmi.Text = ((ISettingsNode)comboItem).GetName();
                cmi.Tag = comboItem;
                // Checked mirrors the toggle's visibility. An entry stays available while visible,
                // or while its format id is in the current user's cache InfoBarIds; otherwise it
                // is hidden.
                cmi.Checked = comboItem.IsVisible();
                cmi.Available = comboItem.IsVisible() || AppContext.CurrentUser().Cache().InfoBarIds.Contains(comboItem.GetFormat().Id);
                cmi.Click += Item_Click;
                combinationMenuItem.DropDownItems.Add(cmi);
                combinationMenuItem.DropDown.Closing += DropDown_Closing;
            }
            
            combinationMenuItem.DropDownItems.Add(new ToolStripSeparator());
            combinationMenuItem.DropDownItems.Add(customizeCombinationMenuItem);
        }

        /// <summary>
        /// Rebuilds the whole tree from settings inside IsUpdating, then refreshes once. Root nodes
        /// get level 0 and the children of each group share that group's number i. For example, the
        /// first shown group's children are level 1 and the second's are level 2. AfterDrop
        /// compares these levels.
        /// </summary>
        private void FillTree()
        {
            if (settings == null) return;

            advancedTree.IsUpdating = true;

            advancedTree.RootNodes.ClearAll();

            int i = 1;
            foreach (InfoBarItem settingGroup in settings.GetInformations())
            {
                // Disabled groups are skipped before i is incremented, so they consume no level
                // number.
                if (!settingGroup.IsEnabled())
                    continue;

                ConnectionNode grp = new ConnectionNode(settingGroup.Text);
                grp.Data = new TreeNodeData(0, settingGroup);
                grp.Checked = settingGroup.IsActive();

                AddNodeSubDelete(grp);
                foreach (ISettingsNode setting in settingGroup.GetSettings())
                {
                    // Settings with an empty name get no node at all.
                    if (!string.IsNullOrEmpty(setting.GetName()))
                    {
                        ConnectionNode node = new ConnectionNode(setting.GetName());
                        node.Data = new TreeNodeData(i, setting);
                        AddNodeSubDelete(node);

                        // Hidden toggles are still added, but they do not count as visible
                        // children for the check below.
                        if (setting is InfoBarToggle && !((InfoBarToggle) setting).IsVisible())
                            node.NodeVisible = false;

                        grp.Nodes.Add(node);
                    }
                }

                i++;
                
                // A group is shown only when at least one child is visible. A group whose toggles
                // are all hidden therefore disappears until one is made visible again.
                if (grp.Nodes.Count(n => n.NodeVisible) > 0)
                    advancedTree.RootNodes.Add(grp);
            }

            advancedTree.RefreshNodes();
            advancedTree.IsUpdating = false;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Closing a modal form this way makes ShowDialog return Cancel, so EditSettings
            // discards the clone.
            Close();
        }

        private void tapeRollingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Written into the clone at once, so it only persists if the dialog ends with OK.
            if (settings != null)
                settings.SetRollingTape(tapeRollingCheckBox.Checked);
        }


        /// <summary>
        /// After a drag, each node's item gets its position in e.Items as SortIndex, starting at 0.
        /// For example, three items dropped in the order C, A, B get 0, 1 and 2. Items without
        /// TreeNodeData still take up a position.
        /// </summary>
        private void advancedTree_DragDropCompleted(object sender, NodeEventArgs e)
        {
            if (e.Items != null)
            {
                for (int i = 0; i < e.Items.Count; i++)
                {
                    TreeNodeData node = e.Items[i].Data as TreeNodeData;
                    if (node != null)
                        node.Information.SortIndex = i;
                }
            }
        }

        private void advancedTree_AfterDrop(object sender, NodeEventArgs e)
        {            
            // When both nodes share a level, the drop is refused as a sub-node. This applies to
            // two groups, or to two children of the same group. A node can then be reordered but
            // not nested under a node of its own rank.
            if (e.Node2 != null 
                && e.Node2.Data is TreeNodeData 
                && ((TreeNodeData)e.Node2.Data).Level == ((TreeNodeData)e.Node1.Data).Level)
            {
                e.SubNodeAccept = false;
                return;
            }
            
            e.SubNodeAccept = true;
        }

        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // With no selection the menu does not open, since Delete would have nothing to act on.
            if (advancedTree.SelectedNodes.Count == 0)
            {
                e.Cancel = true;
            }
        }

        //not allow to close the DropDown menu after click on any item
        private void DropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Closing caused by clicking outside the menu or pressing Escape still closes it.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
            {
                e.Cancel = true;
            }
        }

        #region Combination

        /// <summary>
        /// Shows the shared customization screen modally, then rebuilds the sub-menu so changes
        /// made there appear in it.
        /// </summary>
        private void ShowCombinationCustomMenu(object sender, EventArgs e)
        {
            CombinationMenuApplicationScreen.Instance.ShowDialog();
            FillSubCombination();
        }
        /// <summary>
        /// Opens the property screen for the clicked group. The hidden InfoBarDataType entry in the
        /// list tells callBack which item the returned list belongs to. The tree is rebuilt once
        /// ShowSettingsScreen returns.
        /// </summary>
        private void AddTMIItem_Click(object sender, EventArgs e)
        {
            if (!(sender is ToolStripMenuItem))
                return;
            
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                InfoBarItem ibb = menuItem.Tag as InfoBarItem;
                if (ibb != null)
                {
                    AdvancedPanelSettings ssargs = AdvancedPanelSettings.Default;
                    ssargs.WindowTopLeftDifX = 180;
                    ssargs.AdaptWidthToScreen = true;
                    ActionDispatcher.ShowSettingsScreen(new ColumnsDialogRequest(GetDefaultPropertiesFor(ibb.Type),
                                                           this,
                                                           ColumnsDialogKind.ActiveTradingMode)
                                                  {
                                                      SubScreenName = GetScreenName(ibb.Type),
                                                      UseMaximumWidth = true,
                                                      ScreenSize = new Size(400, 500),
                                                      StartButtonCenter = new Point(187, 467),
                                                      InitialButtonCenter = new Point(290, 467),
                                                      ShowScreenArgs = ssargs,
                                                      MinSize = new Size(400, 430)
                                                  },
                                                  this, 
                                                  Location,
                                                  true);
                    FillTree();
                }
            }
        }

        /// <summary>
        /// The check mark is flipped by hand and copied into the toggle's visibility. Rebuilding
        /// the tree then shows or hides that toggle's node, and with it possibly its whole group.
        /// </summary>
        private void Item_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == null) return;

            item.Checked = !item.Checked;

            (item.Tag as InfoBarToggle).SetVisible(item.Checked);

            FillTree();
        }
        #endregion

       

        #region Delete Removal
        private void OnDeleteTMIClick(object sender, EventArgs e)
        {
            DeleteSelectedItems();
        }

        /// <summary>
        /// Delete removes the selected nodes. The key is still passed to the base class afterwards.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Delete)
                DeleteSelectedItems();

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The hover icon deletes the whole selection, not just the node whose icon was clicked;
        /// obj is not used.
        /// </summary>
        private void HandleHoverDeleteClickNode(object obj)
        {
            DeleteSelectedItems();
        }

        /// <summary>
        /// For each selected node, clears a group item's contents, removes its information from
        /// settings, and removes the node from the tree. After reading slot i the index is moved
        /// back by one. If the removed node leaves SelectedNodes, the loop's ++i lands on the same
        /// slot, which now holds the next node. For example, with A and B selected, removing A
        /// leaves i at 0, pointing at B. A node that is neither a root nor has a parent is skipped
        /// by the extra ++i.
        /// </summary>
        private void DeleteSelectedItems()
        {
            for (int i = 0; i < advancedTree.SelectedNodes.Count; ++i)
            {
                TreeNodeData setting = advancedTree.SelectedNodes[i].Data as TreeNodeData;
                if (setting != null)
                {
                    InfoBarItem infoBarItem = setting.Information as InfoBarItem;
                    infoBarItem?.Clear();

                    settings.RemoveInformation(setting.Information);
                }

                ConnectionNode deletedNode = advancedTree.SelectedNodes[i--];
                ConnectionNode parent = advancedTree.FindParent(deletedNode, null);
                if (advancedTree.RootNodes.Contains(deletedNode) || parent != null)
                {
                    advancedTree.RemoveNode(deletedNode);
                    // A parent left with no visible child is removed too, matching the rule
                    // FillTree uses for showing groups.
                    if (parent != null)
                    {
                        bool visibility = false;
                        foreach (ConnectionNode node in parent.Nodes)
                        {
                            if (node.NodeVisible)
                            {
                                visibility = true;
                            }
                        }

                        if (!visibility)
                            advancedTree.RemoveNode(parent);
                    }
                }
                else
                    ++i;
            }
            
            // Rebuilds the combination sub-menu so that removed toggles drop out of it.
            FillSubCombination();
        }
        private void AddNodeSubDelete(ConnectionNode node)
        {
            // Every node gets a hover remove icon, drawn from the current theme palette, whose
            // click deletes the current selection.
            node.MouseOverImage = new NodeImageSet
            {
                Image = ThemeManager.Current2().ThemePalette.GetBitmap("g_login.16x16_icon_connections_remove.png", false),
                HoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("g_login.16x16_icon_connections_remove_hover.png", false),
                OnClick = HandleHoverDeleteClickNode
            };
        }
        #endregion

        public ArrayList Properties
        {
            // Returns a new empty list on every read.
            get { return new ArrayList(); }
        }

        public void callBack(ArrayList properties)
        {
            // Reads the hidden type marker added by GetDefaultPropertiesFor to choose how
            // SaveProperties stores the list. If the marker is missing or not an InfoBarDataType,
            // nothing is saved, but the tree is still rebuilt.
            DynProperty property = DynProperty.FindProperty(properties, "InfoBarDataType");

            if (property != null)
            {
                if (property.Value is InfoBarDataType)
                {
                    InfoBarDataType infoBarDataType = (InfoBarDataType) property.Value;

                    SaveProperties(infoBarDataType, properties);
                }
            }

            FillTree();
        }
        /// <summary>
        /// Builds the property list for one group. The first entry is always the hidden type
        /// marker. Entries created with type 4 carry a bool check state, which SaveProperties reads
        /// back. The default case returns only the marker.
        /// </summary>
        private ArrayList GetDefaultPropertiesFor(InfoBarDataType infoBarDataType)
        {
            InfoBarItem ibb = settings.GetInfo(infoBarDataType);
            ArrayList retVal = new ArrayList();
            DynProperty property = new DynProperty("InfoBarDataType", infoBarDataType, 0, "property.hidden");
            retVal.Add(property);
            switch (infoBarDataType)
            {
                case InfoBarDataType.AccountDetails:
                    AccountInfoBarItem setting = (AccountInfoBarItem)ibb;

                    // An empty stored account name falls back to the all-accounts value.
                    string accountName = string.IsNullOrEmpty(setting.GetAccountName())
                        ? Utils.ORDERS_ACCOUNT_ALL
                        : setting.GetAccountName();

                    // The account picker is visible only when the user has more than one account;
                    // otherwise it is hidden.
                    property = new DynProperty(
                        "Account",
                        new LazyAccountMulti(accountName, setting.GetAccountsAMAccounts()),
                        206,
                        AppContext.CurrentUser().Shell.Accounts().All().Count > 1
                            ? "property.appearance"
                            : "property.hidden")
                    {
                        AllowAddAllAccounts = true,
                        AllowMultySelectAccounts = true,
                        Tooltip = Localizer.GetText("usersLookup.Tooltip.Text"),
                        PropertyComment = Localizer.GetText("property.routing.account")
                    };
                    retVal.Add(property);
                    // Names of the currently saved parameters; a column starts checked when its
                    // key is in this list.
                    List<string> visiableSettings = ((InfoBarItem)setting).GetSettings().Select(
                        (ISettingsNode d) => ((InfoBarParameter)d).GetParameterName()).ToList();
                    Dictionary<string, List<AssetBalanceItem>> groups = new Dictionary<string, List<AssetBalanceItem>>();

                    // Column keys are gathered from every account and grouped by their group
                    // label. Groups whose label has no localization are skipped. The same key can
                    // arrive once per account.
                    foreach (Account account in AppContext.CurrentUser().Shell.Accounts().All())
                    {
                        AccountTableRow toolParam = new AccountTableRow(
                            account,
                            AppContext.CurrentUser().Cache(),
                            account.assetBalanceDefault,
                            account.assetBalanceDefault.Asset);
                      
                        foreach (string field in AccountDetailsPanel.GetVisibleColumnKeys(toolParam, false))
                        {
                            string group = AccountDetailsPanel.GetGroupInfo(toolParam, field);
                            if (Localizer.IsMissing(group))
                                continue; //not Localized

                            int index = AccountDetailsPanel.GetItemSortIndex(toolParam, field);
                            AssetBalanceItem currentProp = new AssetBalanceItem
                            {
                                Name = field,
                                Index = index
                            };
                            
                            if (groups.ContainsKey(group))
                            {
                                groups[group].Add(currentProp);
                            }
                            else
                            {
                                groups[group] = new List<AssetBalanceItem>
                                                                       {
                                                                           currentProp
                                                                       };
                            }
                        }
                    }

                    foreach (KeyValuePair<string, List<AssetBalanceItem>> groupProps in groups)
                    {
                        // Duplicates, as judged by AssetBalanceComparer, are dropped so each
                        // column appears once in its group.
                        foreach (AssetBalanceItem accountSymbolGroupProperty in groupProps.Value.Distinct(new AssetBalanceComparer()))
                        {
                            property = new DynProperty(accountSymbolGroupProperty.Name,
                                                       visiableSettings.Contains(
                                                           accountSymbolGroupProperty.Name),
                                                       4,
                                                       "property.appearance")
                                       {
                                           SeparatorGroup = groupProps.Key,
                                           SortIndex = accountSymbolGroupProperty.Index
                                       };
                            retVal.Add(property);
                        }
                    }
                    break;
                case InfoBarDataType.SymbolDetails:
                    SymbolInfoBarItem setting2 = (SymbolInfoBarItem) ibb;
                    List<InstrumentDescription> instruments = new List<InstrumentDescription>();
                    foreach (SymbolSelection selection in ((InfoBarItem)setting2).GetSettings().OfType<SymbolSelection>())
                    {
                        instruments.Add(selection.Instrument);
                    }

                    // SortIndex -1 places the symbol list before the column check boxes. Its type
                    // is not 4, so SaveProperties does not collect it as a column.
                    property = new DynProperty("Symbols", instruments, 155, "property.appearance")
                    {
                        SortIndex = -1
                    };
                    retVal.Add(property);

                    using (WatchlistRow row = new WatchlistRow(AppContext.CurrentUser().Cache()))
                    {
                        for (int i = 0; i < row.ColumnCount(); i++)
                        {
                            // Only three column indices are offered. Each check box's SortIndex is
                            // the column index itself, and it starts checked when that index is
                            // among the saved sort indexes.
                            if (i == 3 || i == 12 || i == 13)
                            {
                                property = new DynProperty(row.GetColumnParams(i).Caption,
                                                           setting2.GetSortIndexes().Contains(i),
                                                           4,
                                                           "property.appearance")
                                           {
                                               SortIndex = i
                                           };
                                retVal.Add(property);
                            }
                        }
                    }
                    break;

                default:
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Writes an edited property list back into the clone. Types other than account and symbol
        /// details are ignored.
        /// </summary>
        private void SaveProperties(InfoBarDataType infoBarDataType, ArrayList properties)
        {
            switch (infoBarDataType)
            {
                case InfoBarDataType.AccountDetails:
                    AccountInfoBarItem setting = (AccountInfoBarItem)settings.GetInfo(InfoBarDataType.AccountDetails);
                    // A disabled account item is left unchanged.
                    if (((InfoBarItem)setting).IsEnabled())
                    {
                        ((InfoBarItem)setting).GetSettings().Clear();
                        foreach (DynProperty prop in properties)
                        {
                            if (prop.Type == 4 && (bool)prop.Value)
                                ((InfoBarItem)setting).AddSetting(
                                    new InfoBarParameter(-1, prop.Name));
                        }

                        // The account choice is read only when the picker was shown. With a single
                        // account the name is forced to the all-accounts value.
                        if (AppContext.CurrentUser().Shell.Accounts().All().Count > 1)
                        {
                        DynProperty prop =
           DynProperty.FindProperty(
               properties, "Account");
                        if (prop != null)
                        {
                            LazyAccountMulti lam = prop.Value as LazyAccountMulti;
                            if (lam != null)
                            {
                                    setting.SetAccountName(lam.AccountName);
                                    setting.SetAccountsAMAccounts(lam.SelectedIds);

                                }
                            }
                        }
                        else
                        {
                            setting.SetAccountName(Utils.ORDERS_ACCOUNT_ALL);
                        }
                    }
                    break;
                case InfoBarDataType.SymbolDetails:
                    SymbolInfoBarItem symbolBar =
                        (SymbolInfoBarItem)settings.GetInfo(InfoBarDataType.SymbolDetails);
               
                // Both lists start empty, so a missing Symbols entry saves an empty instrument
                // list.
                List<InstrumentDescription> symbolsList = new List<InstrumentDescription>();
                List<int> propertiesList = new List<int>();

                foreach (DynProperty prop in properties)
                {
                    // Stores the SortIndex of each checked column, which is the column index. For
                    // example, checking the columns at 3 and 13 saves [3, 13], and
                    // GetDefaultPropertiesFor re-checks them next time.
                    if (prop.Type == 4 && (bool) prop.Value)
                        propertiesList.Add(prop.SortIndex);
                }

                DynProperty property = DynProperty.FindProperty(
                    properties, "Symbols");
                if (property != null)
                {
                    List<InstrumentDescription> symbols = property.Value as List<InstrumentDescription>;
                    if (symbols != null)
                        symbolsList.AddRange(symbols);
                }

                    symbolBar.SetInstrumentDescriptions(symbolsList);
                    symbolBar.SetSortIndexes(propertiesList);
                break;
            }
        }

        /// <summary>
        /// Title for the property screen. Types other than account and symbol details get an empty
        /// string.
        /// </summary>
        private string GetScreenName(InfoBarDataType infoBarDataType)
        {
            switch (infoBarDataType)
            {
                case InfoBarDataType.AccountDetails:
                    return Localizer.GetText("InfoBar.SettingsScreen.AccountDetailsScreen.Title");

                case InfoBarDataType.SymbolDetails:
                    return Localizer.GetText("InfoBar.SettingsScreen.SymbolDetailsScreen.Title");

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reloads the button icons from the current theme palette; the constructor calls it once.
        /// </summary>
        public void ThemeChanged()
        {
            collapseAllButton.Image = ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.16x16_icon_all_default.png", false);
            expandAllButton.Image = ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.16x16_icon_NodeExchanges_default.png", false);
            addButton.Image = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", false);
        }

        /// <summary>
        /// Replaces the designer texts of OK and Cancel and sets the tooltips from the localizer.
        /// </summary>
        public void Localize()
        {
            expandAllButton.Tooltip = Localizer.GetText("InfoBar.SettingsScreen.expandAllButton.toolTip");
            collapseAllButton.Tooltip = Localizer.GetText("InfoBar.SettingsScreen.collapseAllButton.toolTip");
            addButton.Tooltip = Localizer.GetText("InfoBar.SettingsScreen.addNewItemButton.toolTip");
            okButton.Text = Localizer.GetText("screen.properties.ok");
            cancelButton.Text = Localizer.GetText("screen.properties.cancel");
        }
    }
}
