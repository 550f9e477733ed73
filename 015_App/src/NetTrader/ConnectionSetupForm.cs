/*
 * Edits working copies of a connection list in a checkable, renamable tree, with the focused
 * connection's properties shown as editors in a side panel. LoadConnections fills m_Connections
 * and the initial selection, FillTree builds the nodes, and every selection goes through
 * SelectNode into the CurrentConnection setter, which rebuilds the editors with ShowProperties. A
 * host-name editor can start a background test through StartHostTest; TestHosts probes each listed
 * host and hands its result back to the UI thread through ShowTestResult, with m_TestThread
 * marking which test is current. OK requires a checked connection and a valid current connection,
 * then writes check states and tree order into the connections before closing.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using App.Controls.Trees;
using Ui3;
using Ui2;
using OrderEntry;
using Dispatch;
using AppSettings;
using Localization;
using Grid;

#endregion

namespace NetTrader
{
    [ControlName("SetupScreen")]
    public partial class ConnectionSetupForm : AdvancedForm, IThemeable
    {
        #region Private vars

        private System.Windows.Forms.ToolStripMenuItem subConnectionMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newConnectionMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeMenuItem;
        private ScrollablePanel propertyPanel;
        private System.Windows.Forms.PictureBox json;
        /// <summary>
        /// Tree level treated as top level, set to 0 in the constructor; only nodes at this level
        /// are dropped from m_Connections on removal, and sub-connection commands walk up to it.
        /// </summary>
        private int m_RootLevel;
        /// <summary>
        /// True when any loaded connection's vendorName property offers more than one variant; it
        /// decides whether the Sub connection items are shown.
        /// </summary>
        private bool m_HasSubConnections;
        /// <summary>
        /// One settings object, default layout with 21-pixel rows, passed to every editor fill in
        /// ShowProperties.
        /// </summary>
        private AdvancedPanelSettings m_PanelSettings;

        /// <summary>
        /// The current connection's own Properties list, not a separate list, so the sort in
        /// ShowProperties reorders the connection's properties; host tests and OK validation read
        /// it too.
        /// </summary>
        private ArrayList m_Properties;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel propertyEditorPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton cancelButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton okButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton addNewButton;
        private System.Windows.Forms.Panel connectionsPanel;
        private EditableTree qtConnections;
        /// <summary>
        /// One-shot flag: when true, the next close attempt is cancelled and the flag is reset.
        /// </summary>
        private bool m_CancelClose;
        /// <summary>
        /// Reason from the last host test; it is passed through Localizer.GetString when the
        /// failure message is built.
        /// </summary>
        private string m_TestFailReason = "";
        /// <summary>
        /// Written on the test thread by TestConnection and read on the UI thread by TestHosts'
        /// caller chain and ShowTestResult.
        /// </summary>
        private bool m_TestSucceeded;
        /// <summary>
        /// Property names mapped to sort indexes that ShowProperties forces before sorting; only
        /// hostName is listed.
        /// </summary>
        private Dictionary<string, int> m_SortIndexes;

        /// <summary>
        /// The running host test; replaced by each new test, aborted on selection change or close,
        /// and compared in ShowTestResult so results from a replaced test are dropped.
        /// </summary>
        private System.Threading.Thread m_TestThread = null;

        /// <summary>
        /// Connections reported as the choice; filled from the list's child connections at load,
        /// where its first entry picks the initial node, and replaced on OK by the focused node's
        /// connection.
        /// </summary>
        private List<Connection2> m_SelectedConnections;
        private AppContext2.AppContext m_App;
        /// <summary>
        /// Top-level connections the form edits and returns through ConnectionList; sorted once at
        /// load, later additions are appended unsorted.
        /// </summary>
        private List<Connection2> m_Connections;
        private Connection2 m_CurrentConnection;
        /// <summary>
        /// Node that was focused when CurrentConnection last changed; its text is reset to its
        /// connection's name on the next change.
        /// </summary>
        private ConnectionNode m_PreviousNode;
        /// <summary>
        /// Optional group nodes; when set, GetParentList places non-vendor connections under this
        /// one and FillTree shows it only if it has children.
        /// </summary>
        private ConnectionNode m_UserGroupNode;
        /// <summary>
        /// Optional group for vendor connections; FillTree shows it as a group only when the user
        /// group is also shown.
        /// </summary>
        private ConnectionNode m_VendorGroupNode;

        #endregion

        #region Constructors

        public ConnectionSetupForm(Dispatch.ConnectionList connList, AppContext2.AppContext baseApp)
            : base(false)
        {
            // Both lists must exist before LoadConnections, which fills them at the end of the
            // constructor.
            m_SelectedConnections = new List<Connection2>();
            m_Connections = new List<Connection2>();

            InitializeComponent();

            m_PanelSettings = new AdvancedPanelSettings();
            m_PanelSettings.Mode = LayoutMode.Default;
            m_PanelSettings.RowHeight = 21;

            m_SortIndexes = new Dictionary<string, int>();
            // Puts hostName at sort position 2 whenever ShowProperties reorders a property list.
            m_SortIndexes.Add("hostName", 2);
            
            // The tree and the form share the theme's 12px regular font.
            qtConnections.Font = this.Font = ThemeManager.Current2().ThemePalette.Font_12px_regular;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;

            m_App = baseApp;

            qtConnections.ShowRootLines = true;
            qtConnections.ItemSpacing = 0;
            
            m_RootLevel = 0;
            qtConnections.MultiSelect = true;

            qtConnections.CheckBoxes = true;

            // Renames, double-clicks, drags and check changes on the tree are routed to this
            // form's handlers.
            qtConnections.RenameNode += Tree_NodeRenamed;

            qtConnections.NodeDoubleClick += Tree_NodeDoubleClick;

            qtConnections.CheckBoxAlignment = CheckAlignment.Right;
            qtConnections.CheckBoxes = true;

            qtConnections.NodeDragOver += Tree_NodeDragOver;
            qtConnections.ScrollMode = TreeScrollMode.Vertical;

            qtConnections.NodeCheckedChanged += Tree_NodeChecked;

            // The split part of the button offers the same two add commands as the context menu;
            // clicking the button face runs AddConnection_Click, wired in InitializeComponent.
            addNewButton.ShowSubItems = true;
            addNewButton.SplitButton = true;

            System.Windows.Forms.ToolStripMenuItem addConnectionMenuItem = new System.Windows.Forms.ToolStripMenuItem("New Connection...");
            addConnectionMenuItem.Click  += AddConnection_Click;
            addNewButton.DropDownItems.Add(addConnectionMenuItem);

            System.Windows.Forms.ToolStripMenuItem addSubConnectionMenuItem = new System.Windows.Forms.ToolStripMenuItem("Sub connection...");
            addSubConnectionMenuItem.Click += AddSubConnection_Click;
            addNewButton.DropDownItems.Add(addSubConnectionMenuItem);

            // The Sub connection dropdown entry is enabled or disabled each time the popup opens.
            addNewButton.PopupOpen += AddNewButton_PopupOpen;

            // Context menu whose items are shown or hidden per focused connection in
            // PopupMenu_Opening.
            AccountToolStrip popupMenu = new AccountToolStrip();
            popupMenu.Renderer = ButtonImages.Current2();
            popupMenu.Opening += PopupMenu_Opening;

            newConnectionMenuItem = new System.Windows.Forms.ToolStripMenuItem("New Connection...");
            newConnectionMenuItem.Click += AddConnection_Click;
            popupMenu.Items.Add(newConnectionMenuItem);

            subConnectionMenuItem = new System.Windows.Forms.ToolStripMenuItem("Sub connection...");
            subConnectionMenuItem.Click += AddSubConnection_Click;
            popupMenu.Items.Add(subConnectionMenuItem);

            popupMenu.Items.Add(new ToolStripSeparator());

            renameMenuItem = new System.Windows.Forms.ToolStripMenuItem("Rename");
            renameMenuItem.Click += RenameMenuItem_Click;
            popupMenu.Items.Add(renameMenuItem);

            removeMenuItem = new System.Windows.Forms.ToolStripMenuItem("Remove");
            removeMenuItem.Click += RemoveMenuItem_Click;
            popupMenu.Items.Add(removeMenuItem);

            // Item heights are recomputed after the items are added and again after each
            // visibility change.
            AccountToolStrip.ResetItemsHeight(popupMenu.Items);

            qtConnections.ContextMenuStrip = popupMenu;
            
            // Runs last, after the tree, menus and handlers are set up, because it builds the
            // nodes and selects the initial one.
            LoadConnections(connList);
            ApplyLocalizedTexts();
            ThemeChanged();
        }

        /// <summary>
        /// Enables the dropdown's Sub connection entry only when the focused node's top-level
        /// connection is not a vendor connection; with nothing focused the entry keeps its previous
        /// state.
        /// </summary>
        private void AddNewButton_PopupOpen(object sender, EventArgs e)
        {
            ConnectionNode focusedTreeNode = qtConnections.FocusedNode;
            if (focusedTreeNode == null)
                return;

            if (focusedTreeNode.Level != m_RootLevel)
            {
                // Sub connections hang off a top-level connection, so a deeper node is replaced by
                // its root.
                focusedTreeNode = qtConnections.GetRootNode(focusedTreeNode, null);
            }

            foreach (System.Windows.Forms.ToolStripItem item in addNewButton.DropDownItems)
            {
                // The entry is found by its literal English text, so that text and the one given
                // in the constructor must stay equal.
                if (item.Text == "Sub connection...")
                {
                    item.Enabled = (focusedTreeNode != null &&
                        !(focusedTreeNode.Tag as Connection2).vendorType);
                }
            }
        }

        /// <summary>
        /// A checkbox change is written straight into the connection's enabled flag; OK writes all
        /// of them again in StoreNodeStates.
        /// </summary>
        private void Tree_NodeChecked(object sender, NodeChangedEventArgs ev)
        {
            if (ev.Node != null && ev.Node.Tag != null && ev.Node.Tag is Connection2)
            {
                (ev.Node.Tag as Connection2).enabled = ev.Node.Checked;
            }
        }

        /// <summary>
        /// Refuses a drop when source and target share the same root node, such as moving a sub
        /// connection onto its own parent; drops between different roots are allowed.
        /// </summary>
        private void Tree_NodeDragOver(object sender, NodeEventArgs e)
        {
            if (e.SourceNode != null && e.TargetNode != null && 
                qtConnections.GetRootNode(e.SourceNode, null) == qtConnections.GetRootNode(e.TargetNode, null))
            {
                e.Allow = false;
                return;
            }

            e.Allow = true;
        }

        private void Tree_NodeDoubleClick(object sender, NodeChangedEventArgs ev)
        {
            // Double-clicking a node starts the same in-place rename as the Rename menu item.
            RenameMenuItem_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// With nothing focused only New Connection is shown; vendor connections can be renamed but
        /// never removed or given sub connections, and Sub connection also needs
        /// m_HasSubConnections.
        /// </summary>
        private void PopupMenu_Opening(object sender, CancelEventArgs e)
        {
            Connection2 focus = null;
            if (qtConnections.FocusedNode != null && qtConnections.FocusedNode.Tag != null)
            {
                focus = qtConnections.FocusedNode.Tag as Connection2;
            }

            if (focus == null)
            {
                newConnectionMenuItem.Visible = true;
                renameMenuItem.Visible = false;
                removeMenuItem.Visible = false;
                subConnectionMenuItem.Visible = false;
            }
            else
            {
                newConnectionMenuItem.Visible = true;
                renameMenuItem.Visible = true;
                removeMenuItem.Visible = !focus.vendorType;
                subConnectionMenuItem.Visible = !focus.vendorType && m_HasSubConnections;
            }

            AccountToolStrip.ResetItemsHeight(qtConnections.ContextMenuStrip.Items);
        }

        /// <summary>
        /// Adds each non-null connection's copy() result to m_Connections, and sets
        /// m_HasSubConnections as soon as one vendorName property has more than one variant; for
        /// example a vendorName with two variants turns it on, and later connections are no longer
        /// checked.
        /// </summary>
        private void LoadConnections(Dispatch.ConnectionList connList)
        {
            bool childExists = false;

            // GetRange(0, Count) gives a separate list holding the same items, so the loop walks
            // that list.
            foreach (Connection2 conn in connList.connections.GetRange(0, connList.connections.Count))
            {
                if (conn != null)
                {
                    Connection2 newConnection = conn.copy();

                    m_Connections.Add(newConnection);

                    if (!childExists)
                    {
                        com.TalnoNor.Trading.util.DynProperty vendorName =
                            com.TalnoNor.Trading.util.DynProperty.FindProperty(newConnection.Properties, "vendorName");

                        if (vendorName != null)
                        {
                            // The variants are cast to object[], so vendorName is expected to
                            // carry an array there.
                            childExists |= ((object[])vendorName.ObjectVariants).Length > 1;
                        }
                    }
                }
            }

            addNewButton.ShowSubItems = m_HasSubConnections = childExists;

            // The initial selection list is rebuilt from copies of the child connections; only its
            // first entry is used below.
            SelectedNodes.Clear();

            foreach (Connection2 conn in connList.getChildConnections().GetRange(0, connList.getChildConnections().Count))
            {
                if (conn != null)
                {
                    Connection2 newConnection = conn.copy();
                    SelectedNodes.Add(newConnection);
                }
            }

            // Sorting before FillTree makes the tree order follow ConnectionInfoComparer.
            m_Connections.Sort(new ConnectionInfoComparer());

            FillTree(m_Connections);

            if (SelectedNodes != null && SelectedNodes.Count > 0)
            {
                bool isFound = false;

                // Looks for the selected connection by name in the list it would be placed in, the
                // vendor group, the user group or the roots.
                List<ConnectionNode> linkedNodes = GetParentList(SelectedNodes[0]);

                for (int i = 0; i < linkedNodes.Count; i++)
                {
                    if (linkedNodes[i].Tag != null &&
                        (linkedNodes[i].Tag as Connection2).name == SelectedNodes[0].name)
                    {
                        SelectNode(linkedNodes[i], true);
                        isFound = true;
                        break;
                    }
                }

                // Falls back to the root list only when that list is empty.
                if (linkedNodes.Count == 0 && !isFound)
                {
                    for (int i = 0; i < qtConnections.RootNodes.Count; i++)
                    {
                        if ((qtConnections.RootNodes[i].Tag as Connection2).name == SelectedNodes[0].name)
                        {
                            SelectNode(qtConnections.RootNodes[i], true);
                            isFound = true;
                            break;
                        }
                    }
                }

                // With no match, selects the first root, or the first child when that root is a
                // group; this needs at least one root node.
                if (!isFound)
                {
                    ConnectionNode selectedNode = qtConnections.RootNodes[0];

                    if (qtConnections.RootNodes[0] == m_UserGroupNode)
                        selectedNode = m_UserGroupNode.Nodes[0];
                    else if (qtConnections.RootNodes[0] == m_VendorGroupNode)
                        selectedNode = m_VendorGroupNode.Nodes[0];

                    SelectNode(selectedNode, true);
                }
            }
        }

        #endregion

        #region Properties

        public Connection2 CurrentConnection
        {
            get
            {
                return m_CurrentConnection;
            }
            // Setting the same value does nothing; otherwise the previously focused node's text is
            // reset to its connection's name, the focused node becomes the new previous node, and
            // the editors are rebuilt for the value, with null clearing the panel.
            set
            {
                if (m_CurrentConnection == value)
                {
                    return;
                }

                if (m_PreviousNode != null && m_PreviousNode.Tag != null)
                {
                    m_PreviousNode.Text = (m_PreviousNode.Tag as Connection2).name;
                }

                m_PreviousNode = qtConnections.FocusedNode;
                m_CurrentConnection = value;
                ShowProperties();
            }
        }

        /// <summary>
        /// Returns the live list, so changes made by callers are seen by the form.
        /// </summary>
        public List<Connection2> SelectedNodes
        {
            get
            {
                return m_SelectedConnections;
            }
        }

        public List<Connection2> ConnectionList
        {
            get
            {
                return m_Connections;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the editor panel for the current connection: forces configured sort indexes,
        /// gives hostName a test variant when its Type is 201, sorts, and fills the editors with
        /// ShowProperties as the rebuild callback and OnPropertyChanged as the change handler.
        /// </summary>
        void ShowProperties()
        {
            if (m_CurrentConnection == null)
            {
                propertyPanel.GetControls().Clear();
                return;
            }

            // Sorting m_Properties below reorders the connection's own property list.
            m_Properties = m_CurrentConnection.Properties;
     
            //reorder
            foreach (var item in m_Properties)
            {
                com.TalnoNor.Trading.util.DynProperty prop = item as com.TalnoNor.Trading.util.DynProperty;

                if (prop == null) continue;

                if( m_SortIndexes.ContainsKey(prop.Name) )
                {
                    prop.SortIndex = m_SortIndexes[prop.Name];
                }


                if (prop.Name == "hostName" && prop.Type == 201)
                {
                    // The variant carries StartHostTest, which is how the host editor launches a
                    // test with its LoginParameter.
                    prop.ObjectVariants = new object[] { new HostTestVariant(StartHostTest) };
                }
            }

            m_Properties.Sort(new PropertyComparer());

            // The json picture box is taken out of the panel before the editors are filled in.
            propertyPanel.GetControls().Remove(json);

            ActionDispatcher.FillEditors(propertyPanel, m_Properties, new ActionCallback(() =>
            {
                ActionDispatcher.Rebuild(propertyPanel, new ActionCallback(ShowProperties));
            }), new Action<com.TalnoNor.Trading.util.DynProperty>(OnPropertyChanged), false, false, false, -1, m_PanelSettings, 8, 15);

            // For vendor connections every vendorName editor in the panel is disabled; the loop
            // keeps scanning after a match.
            if (m_CurrentConnection.vendorType)
            {
                for (int num = 0; num < propertyPanel.GetControls().Count; num++)
                {
                    if (propertyPanel.GetControls()[num].Tag is PropertyTag && (propertyPanel.GetControls()[num].Tag as PropertyTag).Property.Name == "vendorName")
                    {
                        propertyPanel.GetControls()[num].Enabled = false;
                        continue;
                    }
                }
            }
        }
        /// <summary>
        /// Stops any host test on every close attempt, even one that is then cancelled; a close
        /// with DialogResult still None is refused, so the form closes only after OK or Cancel sets
        /// a result.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            StopTestThread();

            if (m_CancelClose)
            {
                m_CancelClose = false;
                e.Cancel = true;
                return;
            }

            if (base.DialogResult == DialogResult.None)
            {
                e.Cancel = true;

                return;
            }

            base.OnClosing(e);
        }
        /// <summary>
        /// Needs at least one checked connection anywhere in the tree, otherwise shows a message
        /// and stays open; then the focused connection becomes the only selected one, the current
        /// connection is validated, and on success check states and order are stored and
        /// DialogResult OK closes the form.
        /// </summary>
        void OkButton_Click(object sender, EventArgs e)
        {
            bool existNode = false;
            HasCheckedNode(qtConnections.RootNodes, ref existNode);

            if (!existNode)
            {
                AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.SetupScreen.NoConnections"), Localizer.GetString("screen.SetupScreen.NoConnections.Caption"),
                    MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
                return;
            }

            if (qtConnections.FocusedNode != null && qtConnections.FocusedNode.Tag != null)
            {
                SelectedNodes.Clear();
                SelectedNodes.Add(qtConnections.FocusedNode.Tag as Connection2);
            }

            if (!ValidateConnection(m_CurrentConnection, m_Connections, m_Properties))
            {
                // Resetting the result to None makes OnClosing refuse the close, so the user can
                // correct the input.
                DialogResult = DialogResult.None;
                return;
            }

            int index = 0;
            StoreNodeStates(qtConnections.RootNodes, ref index);

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Depth-first search for a checked connection node; it only ever sets isChecked to true,
        /// so the caller must pass false.
        /// </summary>
        void HasCheckedNode(List<ConnectionNode> nodes, ref bool isChecked)
        {
            foreach (ConnectionNode node in nodes)
            {
                if (node.Tag != null &&
                    node.Tag is Connection2 && 
                    node.Checked)
                {
                    isChecked = true;
                    return;
                }
                
                HasCheckedNode(node.Nodes, ref isChecked);
            }
        }
        /// <summary>
        /// Numbers connection nodes in pre-order, parents before their children; for roots A with
        /// children a1 and a2, then B, the indexes are A 0, a1 1, a2 2, B 3. Group nodes take no
        /// number but their children do.
        /// </summary>
        void StoreNodeStates(List<ConnectionNode> nodes, ref int sortIndex)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            foreach (ConnectionNode node in nodes)
            {
                if (node.Tag != null && node.Tag is Connection2)
                {
                    (node.Tag as Connection2).enabled = node.Checked;
                    (node.Tag as Connection2).sortIndex = sortIndex++;
                }

                StoreNodeStates(node.Nodes, ref sortIndex);
            }
        }
        void CancelButton_Click(object sender, EventArgs e)
        {
            // A Cancel result passes OnClosing's check and closes the form.
            DialogResult = DialogResult.Cancel;
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            // Delete in the tree removes the selected connections and consumes the key, except
            // while a node label is being edited.
            if (qtConnections.ContainsFocus && keyData == System.Windows.Forms.Keys.Delete)
            {
                if (qtConnections.FocusedNode != null && qtConnections.IsEditing == false)
                {
                    RemoveMenuItem_Click(null, EventArgs.Empty);
                    return true;
                }
            }

            // F2 disables the property panel like the Rename command; the key still goes on to
            // base processing.
            if (qtConnections.ContainsFocus && keyData == System.Windows.Forms.Keys.F2)
            {
                if (qtConnections.FocusedNode != null)
                {
                    propertyPanel.Enabled = false;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// A pending host test is aborted so its result is not shown against another connection,
        /// with any abort exception ignored; the tree already moved its focus, so SelectNode is
        /// told not to set it again.
        /// </summary>
        void Tree_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (m_TestThread != null)
                {
                    m_TestThread.Abort();
                    m_TestThread = null;
                }
            }
            catch { }

            if (qtConnections.FocusedNode != null && qtConnections.FocusedNode.Tag != null)
            {
                SelectNode(qtConnections.FocusedNode, false);
            }
        }

        void RenameMenuItem_Click(object sender, EventArgs e)
        {
            if (qtConnections.FocusedNode == null || qtConnections.FocusedNode.Tag == null)
                return;

            // The property panel is disabled while the node label is being edited.
            propertyPanel.Enabled = false;
            qtConnections.BeginEdit(qtConnections.FocusedNode);
        }

        /// <summary>
        /// Rebuilds the tree from the list under the Updating flag: connection nodes go to the
        /// roots or group nodes, and each group is added only when it has children. With no user
        /// entries the vendor group is not shown and its children become roots, so 0 user and 2
        /// vendor connections give two vendor nodes at root level.
        /// </summary>
        void FillTree(List<Connection2> cList)
        {
            qtConnections.Updating = true;

            qtConnections.RootNodes.ClearNodes();

            if (m_UserGroupNode != null)
                m_UserGroupNode.Nodes.Clear();

            if (m_VendorGroupNode != null)
                m_VendorGroupNode.Nodes.Clear();

            if (cList != null && cList.Count > 0)
            {
                foreach (Connection2 conn in cList)
                {
                    AddConnectionNode(conn);
                }
            }

            if (m_UserGroupNode != null && m_UserGroupNode.Nodes.Count > 0)
            {
                qtConnections.RootNodes.Add(m_UserGroupNode);
            }

            if (m_VendorGroupNode != null && m_VendorGroupNode.Nodes.Count > 0)
            {
                if (m_UserGroupNode != null && m_UserGroupNode.Nodes.Count > 0)
                {
                    qtConnections.RootNodes.Add(m_VendorGroupNode);
                }
                else
                {
                    foreach (ConnectionNode item in m_VendorGroupNode.Nodes)
                    {
                        qtConnections.RootNodes.Add(item);
                    }

                    m_VendorGroupNode.Nodes.Clear();
                }
            }

            qtConnections.Updating = false;
            qtConnections.RefreshNodes();
        }

        /// <summary>
        /// Roots by default; vendor connections go to the vendor group and others to the user group
        /// when that group exists.
        /// </summary>
        List<ConnectionNode> GetParentList(Connection2 connection)
        {
            List<ConnectionNode> linkedNodes = qtConnections.RootNodes;

            if (connection.vendorType == true && m_VendorGroupNode != null)
            {
                linkedNodes = m_VendorGroupNode.Nodes;
            }
            else if (connection.vendorType == false && m_UserGroupNode != null)
            {
                linkedNodes = m_UserGroupNode.Nodes;
            }

            return linkedNodes;
        }

        /// <summary>
        /// Creates a checkable, renamable node whose check reflects the connection's enabled flag;
        /// only non-vendor connections get a remove button that calls RemoveNode.
        /// </summary>
        void AddConnectionNode(Connection2 connection)
        {
            ConnectionNode node = new ConnectionNode(connection.name);
            node.Tag = connection;

            node.CheckBox = true;
            node.Checked = connection.enabled;
            node.Editable = true;

            if (!connection.vendorType)
            {
                node.ActionButton = new NodeImageSet()
                {
                    Image = ThemeManager.Current2().ThemePalette.GetBitmap("g_login.16x16_icon_connections_remove.png", false),
                    HoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("g_login.16x16_icon_connections_remove_hover.png", false),
                    Click = RemoveNode
                };
            }

            GetParentList(connection).Add(node);
        }

        /// <summary>
        /// Creates a renamable sub-connection node under the given node and returns it so the
        /// caller can select it; it gets a remove button only when the parent's connection is not a
        /// vendor one, and is not added to m_Connections.
        /// </summary>
        ConnectionNode AddSubConnectionNode(ConnectionNode connectionNode, Connection2 childConnection)
        {
            ConnectionNode node = new ConnectionNode(childConnection.name);
            node.Tag = childConnection;
            node.Image = ThemeManager.Current2().ThemePalette.GetBitmap("g_login.16x16_icon_connections_subelem_binder.png", false);
            node.Editable = true;

            if (connectionNode.Tag != null && !(connectionNode.Tag as Connection2).vendorType)
            {
                node.ActionButton = new NodeImageSet()
                {
                    Image = ThemeManager.Current2().ThemePalette.GetBitmap("g_login.16x16_icon_connections_remove.png", false),
                    HoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("g_login.16x16_icon_connections_remove_hover.png", false),
                    Click = RemoveNode
                };
            }

            connectionNode.Nodes.Add(node);

            return node;
        }

        /// <summary>
        /// Nodes without a connection, such as group nodes, are ignored; with selectInTable the
        /// tree focus is moved to the node first, then CurrentConnection rebuilds the editors and
        /// the focused node is scrolled into view.
        /// </summary>
        void SelectNode(ConnectionNode node, bool selectInTable = true)
        {
            Connection2 conn = node.Tag as Connection2;

            if (conn == null)
                return;

            if (selectInTable && qtConnections.FocusedNode != node)
            {
                qtConnections.FocusedNode = node;
            }

            CurrentConnection = conn;

            qtConnections.EnsureVisible(qtConnections.FocusedNode);

            qtConnections.Updating = false;
            qtConnections.RefreshNodes();
        }

        void AddNewButton_MouseEnter(object sender, EventArgs e)
        {
            // Keeps the add button drawn above the controls it overlaps while the pointer is on
            // it.
            addNewButton.BringToFront();
        }

        /// <summary>
        /// Adds a sub connection under the focused node's top-level connection, refusing vendor
        /// ones; its name always ends in 1, without the uniqueness search AddConnection_Click does,
        /// and it takes the current connection's vendor name.
        /// </summary>
        void AddSubConnection_Click(object sender, EventArgs e)
        {
            ConnectionNode focusedTreeNode = qtConnections.FocusedNode;
            if (focusedTreeNode == null)
                return;

            if (focusedTreeNode.Level != m_RootLevel)
            {
                focusedTreeNode = qtConnections.GetRootNode(focusedTreeNode, null);
            }

            if (focusedTreeNode == null)
                return;

            if ((focusedTreeNode.Tag as Connection2).vendorType)
                return;

            int conNumber = 1;
            Connection2 newConnection = Connection2.create(
                Localizer.GetString("screen.LoginScreen.Settings.NewConnection") + " " + conNumber.ToString(),
                m_CurrentConnection != null ? m_CurrentConnection.getVendorName() : null);

            newConnection.setSubConnection(true);
            SelectNode(AddSubConnectionNode(focusedTreeNode, newConnection), true);
        }

        /// <summary>
        /// Picks the smallest number from 1 upward that no connection uses in its name; with names
        /// ending in 1 and 2 already present, the scan restarts twice and settles on 3. The new
        /// connection is appended, the tree rebuilt, and the last node of the user group or root
        /// list selected, where the appended connection is expected to land.
        /// </summary>
        void AddConnection_Click(object sender, EventArgs e)
        {
            int conNumber = 1;

            bool exist = false;
            while (!exist)
            {
                exist = true;
                foreach (Connection2 conn in m_Connections)
                {
                    if (conn.name == Localizer.GetString("screen.LoginScreen.Settings.NewConnection") + " " + conNumber.ToString())
                    {
                        conNumber++;
                        exist = false;

                        break;
                    }
                }
            }

            Connection2 connection = Connection2.create(
                Localizer.GetString("screen.LoginScreen.Settings.NewConnection") + " " + conNumber.ToString(),
                m_CurrentConnection != null ? m_CurrentConnection.getVendorName() : null);
            connection.setSubConnection(false);
            m_Connections.Add(connection);

            FillTree(m_Connections);

            if (m_UserGroupNode == null)
            {
                SelectNode(qtConnections.RootNodes[qtConnections.RootNodes.Count - 1], true);
            }
            else
            {
                SelectNode(m_UserGroupNode.Nodes[m_UserGroupNode.Nodes.Count - 1], true);
            }
        }

        /// <summary>
        /// Continues only when at least one selected node is a non-vendor connection, asks one
        /// confirmation for all of them, removes each without a further prompt, and rebuilds the
        /// tree once at the end.
        /// </summary>
        void RemoveMenuItem_Click(object sender, EventArgs e)
        {
            if (qtConnections.SelectedNodes == null || qtConnections.FocusedNode.Tag == null)
                return;

            bool isExtNeeded = false;
            foreach( ConnectionNode node1 in qtConnections.SelectedNodes)
            {
                if( node1.Tag != null &&!( node1.Tag as Connection2).vendorType)
                {
                    isExtNeeded = true;
                    break;
                }
            }
            if (!isExtNeeded)
                return;

            if (AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.LoginScreen.Settings.removeconnection"), Localizer.GetString("screen.LoginScreen.Settings.RemoveButton"),
                MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.None, true, null, null, true) == DialogResult.Cancel)
                return;

            if (qtConnections.SelectedNodes.Count > 0)
            {
                // ToList takes a snapshot because RemoveNode changes the tree's selection while
                // the loop runs.
                foreach (ConnectionNode node in qtConnections.SelectedNodes.ToList())
                {
                    RemoveNode(new NodeRemoveArgs(node, false));
                }

                FillTree(m_Connections);
            }
        }

        /// <summary>
        /// Used by the node remove buttons and by the menu; nodes no longer in the tree and vendor
        /// connections are left alone, and a prompt is shown only when Confirm is set.
        /// </summary>
        void RemoveNode(object obj)
        {
            NodeRemoveArgs ev = obj as NodeRemoveArgs;

            if (ev == null || ev.Node == null || ev.Node.Tag == null)
                return;

            if (!qtConnections.RootNodes.Contains(ev.Node) &&
                qtConnections.GetRootNode(ev.Node, null) == null)
            {
                return;
            }

            if(ev.Confirm && 
                AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.LoginScreen.Settings.removeconnection"), Localizer.GetString("screen.LoginScreen.Settings.RemoveButton"),
                MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.None, true, null, null, true) == DialogResult.Cancel)
                return;

            Connection2 node = ev.Node.Tag as Connection2;

            if (node.vendorType)
                return;

            // Only top-level connections are held in m_Connections; sub connections just leave the
            // tree.
            if (ev.Node.Level == m_RootLevel)
            {
                m_Connections.Remove(node);
            }

            // The initial selection is cleared when its first entry has the removed connection's
            // name.
            if (SelectedNodes.Count > 0 && SelectedNodes[0] != null &&
                SelectedNodes[0].name == node.name)
            {
                SelectedNodes.Clear();
            }

            // Focus moves to the previous node before removal unless the focused node is the first
            // one.
            if (!qtConnections.IsFirstNode(qtConnections.FocusedNode))
            {
                qtConnections.SelectPreviousNode(qtConnections.FocusedNode);
            }

            qtConnections.RemoveNode(ev.Node);

            // An empty tree clears the current connection and with it the property panel.
            if (qtConnections.RootNodes.Count == 0)
                CurrentConnection = null;

            // The menu path passes Confirm false and rebuilds the tree itself once after all
            // removals.
            if (ev.Confirm)
                FillTree(m_Connections);
        }

        /// <summary>
        /// Called from the host editor on the UI thread; any running test is aborted, ignoring
        /// abort exceptions, before a new thread runs TestHosts with the editor's parameter.
        /// </summary>
        void StartHostTest(LoginParameter parameter)
        {
            try
            {
                if (m_TestThread != null)
                {
                    m_TestThread.Abort();
                    m_TestThread = null;
                }
            }
            catch { }

            m_TestThread = ThreadPoolHelper.StartThread(new WaitCallback(TestHosts), parameter);
        }

        /// <summary>
        /// Runs on the test thread: splits the host text on commas, semicolons and spaces and tests
        /// each host in order until one succeeds; for example "a:80; b:80" tries a:80 then b:80.
        /// </summary>
        void TestHosts(object obj)
        {
            LoginParameter param = obj as LoginParameter;

            if (param == null)
                return;

            string text = param.HostText;

            if (string.IsNullOrEmpty(text))
                return;

            string[] hosts = text.Split(new string[] { ",", ";", " " }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < hosts.Length; i++)
            {
                string url = hosts[i].Trim(' ');

                TestHost(url);

                //check url in loop
                if (m_TestSucceeded)
                {
                    // On success the host text is cleared, so no host name is shown.
                    param.HostText = "";
                    ShowTestResult(param);
                    break;
                }
            }

            //if cannot find valid connection
            if (!m_TestSucceeded)
            {
                // On failure the host is named only when exactly one was given.
                param.HostText = (hosts.Length == 1) ? hosts[0] : "";
                ShowTestResult(param);
            }
        }

        void TestHost(string url)
        {
            try
            {
                string tempUrl = url;

                if (tempUrl.StartsWith("localhost:"))
                {
                    tempUrl = tempUrl.Replace("localhost:", "127.0.0.1:");
                }

                // Any scheme given by the user is stripped because the scheme is chosen by the
                // useSSL property below.
                if (tempUrl.StartsWith("https://"))
                    tempUrl = tempUrl.Remove(0, 8);
                else if (tempUrl.StartsWith("http://"))
                    tempUrl = tempUrl.Remove(0, 7);
                
                string fullUrl = "";

                com.TalnoNor.Trading.util.DynProperty serverSSL = com.TalnoNor.Trading.util.DynProperty.FindProperty(m_Properties, "useSSL");
                if (serverSSL != null && serverSSL.Value is bool && (bool)serverSSL.Value == true)
                    fullUrl = "https://" + tempUrl;
                else
                    fullUrl = "http://" + tempUrl;

                if (!fullUrl.Contains("Trading")) 
                    fullUrl = fullUrl + "/Trading"; 

                TestConnection(fullUrl);
            }
            catch (Exception ex)
            {
                Utils.log(ex);
            }
        }

        /// <summary>
        /// The request takes the edited properties with hostName set to the tested url, and the
        /// result and any fail reason are read back from the same property list afterwards.
        /// </summary>
        void TestConnection(object urlObj)
        {
            TestConnectionRequest req = new TestConnectionRequest();
            // A new list holding the same property items, in which the hostName slot is replaced
            // by host.Clone() with the tested URL as its value.
            ArrayList parameters = new ArrayList(m_Properties);
            com.TalnoNor.Trading.util.DynProperty host = com.TalnoNor.Trading.util.DynProperty.FindProperty(parameters, "hostName");
            if (host != null)
            {
                parameters[parameters.IndexOf(host)] = host = host.Clone();
                host.Value = urlObj;
            }
            req.setParameters(parameters);

            Connection stream = com.TalnoNor.Trading.VendorServices.GetOrderStream("SelviFen");

            try
            {
                stream.SendMessageToVendor(req);
                // The fail reason starts as a generic text and is replaced by the failReason
                // property's value when the request list has one; any exception counts as failure
                // with its message.
                m_TestSucceeded = req.isSuccess();
                m_TestFailReason = "Unexpected error during connect";
                com.TalnoNor.Trading.util.DynProperty prop = com.TalnoNor.Trading.util.DynProperty.FindProperty(parameters, "failReason");
                if (prop != null)
                {
                    m_TestFailReason = (string)prop.Value;
                }
            }
            catch (Exception ex)
            {
                m_TestSucceeded = false;
                m_TestFailReason = ex.Message;
            }
            finally
            {
                // The stream is disposed on every path; a null stream makes the send throw inside
                // the try, so it is reported as a failure.
                if (stream != null)
                    stream.Dispose();
            }
        }

        /// <summary>
        /// Off the UI thread it posts itself back with the calling thread captured; on the UI
        /// thread it marks the editor Success or Failure, shows an error with the host and
        /// localized reason on failure, and then clears m_TestThread.
        /// </summary>
        void ShowTestResult(object obj)
        {
            if (this.InvokeRequired)
            {
                Thread caller = Thread.CurrentThread;
                BeginInvoke(new Action(() =>
                {
                    // A result from a test that has since been replaced is dropped.
                    if (m_TestThread == caller)
                        ShowTestResult(obj);
                }));
                return;
            }

            LoginParameter param = obj as LoginParameter;

            if (param == null)
                return;

            string hostText = param.HostText;

            if (m_TestSucceeded)
            {
                if (param.SetState != null)
                {
                    param.SetState(AdvancedTextBoxState.Success);
                }
            }
            else
            {
                if (param.SetState != null)
                {
                    param.SetState(AdvancedTextBoxState.Failure);
                }
                string message = Localizer.GetString("screen.editConnection.connectProblemToServer");
                if (!string.IsNullOrEmpty(hostText))
                {
                    message += ": " + hostText;
                }
                message += "\n" + Localizer.GetString("screen.editConnection.connectError") + " " + Localizer.GetString(m_TestFailReason);

                AdvancedMessageBox.ShowError(message, null);
            }
            
            StopTestThread();
        }

        /// <summary>
        /// A changed vendorName updates the connection's vendor, takes the hostName default from
        /// that vendor's login parameters and rebuilds the editors; any other change passes a copy
        /// of the property list to the connection's callBack.
        /// </summary>
        void OnPropertyChanged(com.TalnoNor.Trading.util.DynProperty prop)
        {
            com.TalnoNor.Trading.util.DynProperty vendorName = com.TalnoNor.Trading.util.DynProperty.FindProperty(m_Properties, "vendorName");

            if (m_CurrentConnection == null || vendorName == null)
                return;

            string vendorNameStr = vendorName.Value.ToString();
            if (m_CurrentConnection.getVendorName() != vendorNameStr)
            {
                m_CurrentConnection.setVendorName(vendorNameStr);
                com.TalnoNor.Trading.util.DynProperty hostPop = com.TalnoNor.Trading.util.DynProperty.FindProperty(com.TalnoNor.Trading.VendorServices.GetOrderLoginParameters(m_CurrentConnection.getVendorName()), "hostName");
                if (hostPop != null && hostPop.Value is string)
                    m_CurrentConnection.setHostName(hostPop.Value as string);
                ShowProperties();
            }
            else
                m_CurrentConnection.callBack(new ArrayList(m_Properties));
        }

        /// <summary>
        /// A null connection passes. The name property must be a string that is non-empty after
        /// trimming and not already used by another connection; for example renaming A to B while B
        /// exists fails, while keeping A passes. An empty string hostName also fails, but a missing
        /// one passes. Each failure shows one message and returns false.
        /// </summary>
        public static bool ValidateConnection(Connection2 connection, List<Connection2> connectionsList, ArrayList fields)
        {
            if (connection == null)
                return true;

            bool hasError = false;

            com.TalnoNor.Trading.util.DynProperty name =
                com.TalnoNor.Trading.util.DynProperty.FindProperty(fields, "name");

            if (name != null && name.Value is string)
            {
                bool nameIsUnique = true;

                string connName = name.Value.ToString().Trim();

                if (string.IsNullOrEmpty(connName))
                {
                    hasError = true;
                }

                int num = 0;
                foreach (Connection2 tmpConn in connectionsList)
                {
                    if (tmpConn.name == connName)
                    {
                        num++;
                    }
                }

                // A matching name counts as taken unless it is the connection's own current name.
                if (num > 0 && connection.name != connName)
                {
                    nameIsUnique = false;
                }

                if (nameIsUnique)
                {
                    // The trimmed name is written into the connection before the empty-name and
                    // host checks, so an empty name is assigned and then reported below.
                    connection.name = connName;
                }
                else
                {
                    AdvancedMessageBox.ShowError(Localizer.GetString("screen.editConnection.exist_connection"), null);
                    return false;
                }
            }
            else
            {
                hasError = true;
            }

            if (hasError)
            {
                AdvancedMessageBox.ShowError(Localizer.GetString("screen.editConnection.empty_connection_name"), null);
                return false;
            }

            name = com.TalnoNor.Trading.util.DynProperty.FindProperty(fields, "hostName");
            if (name != null && name.Value is string &&
                string.IsNullOrEmpty(name.Value.ToString()))
            {
                hasError = true;
            }

            if (hasError)
            {
                AdvancedMessageBox.ShowError(Localizer.GetString("screen.editConnection.empty_host_name"), null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Aborts and forgets the current test thread; nothing happens when none is running.
        /// </summary>
        void StopTestThread()
        {
            if (m_TestThread != null)
            {
                m_TestThread.Abort();
                m_TestThread = null;
            }
        }

        /// <summary>
        /// Returns whether a file named after the startup shortcut with a .lnk extension exists in
        /// the startup folder; any exception yields false.
        /// </summary>
        bool IsStartupShortcutExists()
        {
            try
            {
                string commonStartupPath =
                ApplicationInfo.GetFolderPath(System.Environment.SpecialFolder.Startup);

                string startupPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                string startupShortcutPath = commonStartupPath +
                    "\\" + ApplicationShortcut.GetStartupShortcutName() + ".lnk";

                return (File.Exists(startupShortcutPath));
            }
            catch { return false; }
        }
        #endregion

        /// <summary>
        /// Only the property panel's background follows the theme.
        /// </summary>
        public void ThemeChanged()
        {
            propertyPanel.SetBackColor(ThemeManager.Current2().ThemePalette.Window_BackgroundColor);
        }

        /// <summary>
        /// Replaces the designer's default English captions with localized texts.
        /// </summary>
        public void ApplyLocalizedTexts()
        {
            this.Text = Localizer.GetString("screen.LoginScreen.Settings.FormCaption");
            addNewButton.Text = Localizer.GetString("screen.LoginScreen.Settings.AddNewButton");
            okButton.Text = Localizer.GetString("screen.LoginScreen.Settings.OKButton");
            cancelButton.Text = Localizer.GetString("screen.LoginScreen.Settings.CancelButton");
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionSetupForm));
            this.connectionsPanel = new System.Windows.Forms.Panel();
            this.addNewButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.qtConnections = new EditableTree();
            this.okButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.cancelButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.propertyPanel = new ScrollablePanel();
            this.propertyEditorPanel = new System.Windows.Forms.Panel();
            this.json = new System.Windows.Forms.PictureBox();
            this.connectionsPanel.SuspendLayout();
            this.propertyPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.addNewButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.okButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
            this.SuspendLayout();
            // 
            // connectionsPanel
            // 
            this.connectionsPanel.Controls.Add(this.qtConnections);
            this.connectionsPanel.Controls.Add(this.propertyEditorPanel);
            this.connectionsPanel.Location = new System.Drawing.Point(3, 25);
            this.connectionsPanel.Name = "connectionsPanel";
            this.connectionsPanel.Size = new System.Drawing.Size(422, 281);
            this.connectionsPanel.TabIndex = 93;
            // 
            // addNewButton
            // 
            this.addNewButton.Checked = false;
            this.addNewButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.addNewButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.addNewButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.addNewButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.addNewButton.Location = new System.Drawing.Point(8, 318);
            this.addNewButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.addNewButton.Name = "addNewButton";
            this.addNewButton.Size = new System.Drawing.Size(100, 25);
            this.addNewButton.TabIndex = 7;
            this.addNewButton.AdvancedButtonStyle = AdvancedButtonStyle.Base;
            this.addNewButton.Text = "Add new";
            this.addNewButton.Tooltip = null;
            this.addNewButton.Click += new System.EventHandler(this.AddConnection_Click);
            this.addNewButton.MouseEnter += new System.EventHandler(this.AddNewButton_MouseEnter);
            // 
            // qtConnections
            // 
            this.qtConnections.AllowDrop = true;
            this.qtConnections.Location = new System.Drawing.Point(5, 6);
            this.qtConnections.Name = "qtConnections";
            this.qtConnections.Size = new System.Drawing.Size(194, 275);
            this.qtConnections.TabIndex = 97;
            this.qtConnections.SelectionChanged += new System.EventHandler(this.Tree_SelectionChanged);
            this.qtConnections.HotTracking = true;
            this.qtConnections.NodeIndent = 7;
            // 
            // okButton
            // 
            this.okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.okButton.Checked = false;
            this.okButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.okButton.Image = null;
            this.okButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.okButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.okButton.Location = new System.Drawing.Point(229, 318);
            this.okButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(98, 25);
            this.okButton.TabIndex = 78;
            this.okButton.AdvancedButtonStyle = AdvancedButtonStyle.Base;
            this.okButton.Text = "OK";
            this.okButton.Tooltip = null;
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cancelButton.Checked = false;
            this.cancelButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cancelButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.cancelButton.Location = new System.Drawing.Point(331, 318);
            this.cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(98, 25);
            this.cancelButton.TabIndex = 58;
            this.cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.Base;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Tooltip = null;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // propertyPanel
            // 
            this.propertyPanel.AutoScroll = false;
            this.propertyPanel.Size = new System.Drawing.Size(210, 279);
            this.propertyPanel.Dock = DockStyle.Fill;
            // 
            // propertyEditorPanel
            // 
            this.propertyEditorPanel.Location = new System.Drawing.Point(216, 0);
            this.propertyEditorPanel.Size = new System.Drawing.Size(210, 300);
            this.propertyEditorPanel.Padding = new Padding(0, 0, 0, 0);
            this.propertyEditorPanel.Controls.Add(this.propertyPanel);
            // 
            // json
            // 
            this.json.Location = new System.Drawing.Point(75, 249);
            this.json.Size = new System.Drawing.Size(125, 30);
            // 
            // SetupScreen
            // 
            this.ClientSize = new System.Drawing.Size(437, 351);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.connectionsPanel);
            this.Controls.Add(this.addNewButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Setup";
            this.connectionsPanel.ResumeLayout(false);
            this.connectionsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.addNewButton)).EndInit();
            this.propertyPanel.ResumeLayout(false);
            this.propertyPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.okButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Asks the dispatcher to rebuild the panel, with ShowProperties as its callback, just as
        /// the editors' own rebuild callback does.
        /// </summary>
        private void RefreshProperties()
        {
            ActionDispatcher.Rebuild(propertyPanel, new ActionCallback(ShowProperties));
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// The designer container is disposed only when disposing is true; the base class handles
        /// the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
