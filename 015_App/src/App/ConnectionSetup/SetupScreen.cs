/*
 * Runs a modal dialog for setting up connections: a tree on the left lists the connections taken
 * from a ConnectionList, and a panel on the right edits the fields of the selected one. Selection
 * goes from the tree through selectConnection into SelectedConnection, which rebuilds the panel
 * from the connection's Properties in showProps. Adding, renaming, removing and reordering work on
 * the tree and on the _conns list, and syncInnerTreeTableObjects rebuilds the tree from that list.
 * A host-name field can start a connection test on a worker thread (connect, getConnection,
 * doConnect), and doCheckConnect reports its result back on the UI thread. OK validates the edited
 * connection, writes each node's check state and tree order into its connection, and closes the
 * dialog only when validation passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using af;
using App.Binding;
using App.Trading.Ui;
using ControlLayout;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using __nace610bb5dc23c8bbc321a66;
using __nfbd2a975eb46aab1823cd5cc;
using __n87f25a92f642ed04df4e8b0e;
using ConnectionList = Connections.ConnectionList;
using PanelControl = AdvancedControls.AdvancedPanel;
using NodeEventArgs = App.Trees.NodeEventArgs;
using NodeDropEventArgs = App.Trees.NodeEventArgs2;
using NodeEventHandler = App.Trees.NodeEventHandler;
using NodeEventHandler2 = App.Trees.NodeEventHandler2;
using RenameNodeHandler = App.Trees.RenameNodeHandler;
using ahc = Controls2.ControlOrderComparer;
using azi = OrderEntry.TestConnectionHandler;
using azk = OrderEntry.TestConnectionEventArgs;
using __n8ee01950138e3b9de8a995f9 = Connections.TradeSession;
using ServerConnection = Connections.ConnectionEndpoint;

namespace App.ConnectionSetup
{
    public partial class SetupScreen : AdvancedForm
    {
        /// <summary>
        /// The one connection-test thread that is running, or null when no test runs; every new
        /// test, selection change and close aborts it first.
        /// </summary>
        private Thread _thConnect = null;

        /// <summary>
        /// Written by doConnect on the worker thread and read by doCheckConnect on the UI thread
        /// after the result has been marshalled there.
        /// </summary>
        private string _err_Msg;
        private bool _connect_result;
        /// <summary>
        /// The tree node whose connection the property panel shows at present; when the selection
        /// moves away, its text is reset to that connection's Name.
        /// </summary>
        private App.Trees.FunctionNode _gridCon;
        /// <summary>
        /// The field list of the connection being edited; the panel, the connection test and
        /// ValidateConnection all read this same list.
        /// </summary>
        private ArrayList _Props;
        /// <summary>
        /// Layout used for each panel rebuild: labels on the left, rows 25 pixels high, default
        /// width 273.
        /// </summary>
        private LabelLayoutSettings _currnetPropertyGridSetting;
        /// <summary>
        /// Sort-index overrides by field name, applied in showProps before the fields are sorted;
        /// "hostName" is given index 2.
        /// </summary>
        private Dictionary<string, int> _keyOrders;
        private ToolStripMenuItem _newConnameItem;
        private ToolStripMenuItem _renameItem;
        private ToolStripMenuItem _removeItem;
        /// <summary>
        /// Tree level of top-level connection nodes; a node at any other level is treated as a sub
        /// connection, and its parent is used instead.
        /// </summary>
        private int _rootDepth;

        /// <summary>
        /// Optional group nodes; when non-null, regular connections go under _connectionsRoot and
        /// default connections go under _subConnectionsRoot (see findCollectionByConName).
        /// </summary>
        private App.Trees.FunctionNode _connectionsRoot;
        private App.Trees.FunctionNode _subConnectionsRoot;
        private IContainer components;
        private AdvancedButton _acceptButton;
        private AdvancedButton _cancelButton;
        private AdvancedButton _newConlabel;

		/// <summary>
		/// Connection shown in the property panel; setting it rebuilds the panel for the node that
		/// is selected in the tree at that moment.
		/// </summary>
		public global::Connections.VendorConnection SelectedConnection
		{
			get
			{
				return _cmp;
			}
			set
			{
				// Setting the same instance again is a no-op, so the panel is not rebuilt and any
				// edits shown in it are kept.
				if (ReferenceEquals(_cmp, value))
					return;

				// Restores the previous node's caption from its connection's Name, which drops any
				// text left on the node that was never saved into the connection.
				if (_gridCon != null && _gridCon.Tag != null)
					_gridCon.Text = ((global::Connections.VendorConnection)_gridCon.Tag).Name;

				// Takes the tree's selected node, not a node passed in, so callers must update the
				// tree selection before setting this property.
				_gridCon = _conntable.SelectedNode;
				_cmp = value;
				showProps();
			}
		}

        /// <summary>
        /// After a successful OK this holds only the connection selected in the tree; at
        /// construction it holds the active connections of the list.
        /// </summary>
        public List<global::Connections.VendorConnection> SelectedConnections
        {
            get
            {
                return _connsToShow;
            }
        }

        /// <summary>
        /// Every top-level connection the dialog manages, including connections added during this
        /// session and excluding removed ones.
        /// </summary>
        public List<global::Connections.VendorConnection> AllConnections
        {
            get
            {
                return _conns;
            }
        }

        /// <summary>
        /// Builds the dialog, wires the tree and menu events, loads the connections from connList
        /// and selects one, then applies text and theme.
        /// </summary>
        public SetupScreen(ConnectionList connList, global::Charting.AppContext baseApp) : base(false)
		{
            _connsToShow = new List<global::Connections.VendorConnection>();
            _conns = new List<global::Connections.VendorConnection>();

			// Must run first, because it creates _conntable, the buttons and the panel that the
			// following lines configure.
			InitializeComponent();

			isDrawCaptionSeparator = true;
			
			// MaxWidth 4, offset 15 and row height 25 are handed to
			// PropertiesForm.BuildPropertyControls for every rebuild.
			_currnetPropertyGridSetting = new LabelLayoutSettings();
			_currnetPropertyGridSetting.MaxWidth = 4;
			_currnetPropertyGridSetting.DefaultWidth = 273;
			_currnetPropertyGridSetting.OffsetY = 15;
			_currnetPropertyGridSetting.LabelPosition = LayoutMode.Left;
			_currnetPropertyGridSetting.RowHeight = 25;

			_keyOrders = new Dictionary<string, int>();
            _keyOrders.Add("hostName", 2);

			FormBorderStyle = FormBorderStyle.FixedSingle;

			// Keeps the dialog above other windows while it is open.
			TopMost = true;

            _conntable.fkl = true;
            _conntable.fkm = 0;
            _rootDepth = 0;

            // Multiple selection lets the Remove command and the Delete key act on several nodes
            // in one go.
            _conntable.SelectionMode = App.Trees.SelectionMode.Multiple;
            _conntable.fkg = true;
            // The rename event is routed to _conntable_select; a double click starts a rename
            // through newButton_Click.
            _conntable.RenameNode += new RenameNodeHandler(_conntable_select);
            _conntable.NodeDoubleClicked += new NodeEventHandler(_conntable_DoubleClick);
			_conntable.aqea = ko.Ascending;
            _conntable.fkg = true;
            _conntable.NodeDropping += new NodeEventHandler2(_conntable_RowDragDrop);
            _conntable.fkn = kb.Disabled;
			_conntable.NodeCheckChanged += new NodeEventHandler(oTable_RowAfterCheck);

			// The add button gets a drop-down with "New Connection..." and "Sub connection...";
			// _newConnamelabel_PopupOpen enables the second entry only when it applies.
			_newConlabel.ShowSubItems = true;

			// The Click handlers find the items by these texts: _newConnamelabel_PopupOpen
			// compares against the literal "Sub connection...", so renaming the item disables that
			// check.
			ToolStripMenuItem newConnectionItem = new ToolStripMenuItem("New Connection...");
			newConnectionItem.Click += new EventHandler(_newConlabel_Click);
			_newConlabel.DropDownItems.Add(newConnectionItem);

			ToolStripMenuItem subConnectionItem = new ToolStripMenuItem("Sub connection...");
			subConnectionItem.Click += new EventHandler(_newConlabel_Popup);
			_newConlabel.DropDownItems.Add(subConnectionItem);

			_newConlabel.PopupOpen += new System.EventHandler(_newConnamelabel_PopupOpen);

			// The tree's context menu holds New, a separator, Rename and Remove;
			// ContextMenuStrip_Opening sets their visibility before each show.
			ChartActionToolStrip contextMenu = new ChartActionToolStrip();
			contextMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;

			contextMenu.Opening += new System.ComponentModel.CancelEventHandler(ContextMenuStrip_Opening);

			_newConnameItem = new ToolStripMenuItem("New Connection...");
			_newConnameItem.Click += new EventHandler(_newConlabel_Click);

			contextMenu.Items.Add(_newConnameItem);
			contextMenu.Items.Add(new ToolStripSeparator());

			_renameItem = new ToolStripMenuItem("Rename");
			_renameItem.Click += new EventHandler(newButton_Click);

			contextMenu.Items.Add(_renameItem);

			_removeItem = new ToolStripMenuItem("Remove");
			_removeItem.Click += new EventHandler(_removeConnButton_Click);

			contextMenu.Items.Add(_removeItem);

			// Hides separators left without neighbours once items are shown or hidden.
			ChartActionToolStrip.UpdateSeparators(contextMenu.Items);

            _conntable.ContextMenuStrip = contextMenu;
         
			// Runs after the menus are built, so the first selection and panel build find every
			// handler in place.
			getConnectionsList(connList);
			ApplyLocalizedText();
			ThemeChanged();
		}

        /// <summary>
        /// Enables "Sub connection..." only when the top-level connection of the selection (the
        /// node itself, or its parent for a child) is not a default connection; with no selection
        /// the item keeps its previous state.
        /// </summary>
        void _newConnamelabel_PopupOpen(object sender, System.EventArgs e)
        {
            App.Trees.FunctionNode currNode = _conntable.SelectedNode;

            if (currNode == null)
                return;


            // For a child node its parent is used, because sub connections attach only to
            // top-level nodes.
            if (currNode.Level != _rootDepth)
                currNode = _conntable.FindParentNode(currNode, null);

            foreach (var item in _newConlabel.DropDownItems)
            {
                var menuItem = item as ToolStripItem;

                if (menuItem.Text == "Sub connection...")
                {
                    menuItem.Enabled = (currNode != null && !(currNode.Tag as global::Connections.VendorConnection).isDefaultConnection);
                }

            }
        }

        #region Main Table Events

		/// <summary>
		/// Connection checked changed handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ev"></param>
        void oTable_RowAfterCheck(object sender, NodeEventArgs ev)
        {
            // The check box on a node writes straight into its connection, so isChecked always
            // follows what the tree shows.
            if (ev.Node != null && ev.Node.Tag != null && ev.Node.Tag is global::Connections.VendorConnection)
            {
                (ev.Node.Tag as global::Connections.VendorConnection).isChecked = ev.Node.IsChecked;
            }
        }


		/// <summary>
		/// Allows the drop only between nodes of the same parent
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        void _conntable_RowDragDrop(object sender, NodeDropEventArgs e)
        {
            // Two top-level nodes are both given a null parent by FindParentNode, so they compare
            // equal and can be reordered among themselves as well.
            if (e.DraggedNode != null && e.TargetNode != null && _conntable.FindParentNode(e.DraggedNode, null) == _conntable.FindParentNode(e.TargetNode, null))
            {
                e.Cancel = false;
                return;
            }
            e.Cancel = true;
        }

        /// <summary>
		/// Connection lable double click handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ev"></param>
        private void _conntable_DoubleClick(object sender, NodeEventArgs ev)
        {
            // A double click behaves the same as the Rename menu item.
            newButton_Click(null, EventArgs.Empty);
        }

		/// <summary>
		/// Context menu opening handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // With no connection selected only New is offered; Remove stays hidden for default
            // connections even when one is selected.
            global::Connections.VendorConnection userSetting = null;

            if (_conntable.SelectedNode != null && _conntable.SelectedNode.Tag != null)
                userSetting = _conntable.SelectedNode.Tag as global::Connections.VendorConnection;

            if (userSetting == null)
            {
                _newConnameItem.Visible = true;
                _renameItem.Visible = false;
                _removeItem.Visible = false;
            }
            else
            {
                _newConnameItem.Visible = true;
                _renameItem.Visible = true;
                _removeItem.Visible = !userSetting.isDefaultConnection;
            }

            // Runs after the visibility changes, because which separators are needed depends on
            // the visible items.
            ChartActionToolStrip.UpdateSeparators(_conntable.ContextMenuStrip.Items);
        }
		#endregion

        /// <summary>
		/// Copies the connections of the list and selects the last used one
		/// </summary>
        private void getConnectionsList(ConnectionList connList)
		{
			// GetRange over the whole list iterates a separate List, so later changes to
			// connList.Connections do not disturb this loop; null entries are skipped.
			foreach (global::Connections.VendorConnection cs in connList.Connections.GetRange(0, connList.Connections.Count))
			{
				if (cs != null)
				{
				    // The dialog edits and stores the values from Copy, never the entries of
				    // connList directly.
				    var userSettings = cs.Copy;
					_conns.Add(userSettings);
				}
			}

			// Turns off the add button's sub-item drop-down for this session.
			_newConlabel.ShowSubItems = false;

            _connsToShow.Clear();
			// Collects the active connections the same way; the first of them decides which node
			// is selected below.
			foreach (global::Connections.VendorConnection cs in connList.ActiveConnections.GetRange(0, connList.ActiveConnections.Count))
			{
				if (cs != null)
				{
				    var userSettings = cs.Copy;
					_connsToShow.Add(userSettings);
				}
			}
            // Sorting with ConnectionComparer before the rebuild sets the order of the nodes in
            // the tree.
            _conns.Sort(new global::Connections.ConnectionComparer());
            syncInnerTreeTableObjects(_conns);

            if (_connsToShow != null && _connsToShow.Count > 0)
            {
                bool selected = false;
                //select the last connection
                var parentCollection = findCollectionByConName(_connsToShow[0]);
                // Looks for the first active connection by Name in the collection where its kind
                // belongs: the sub-root group for a default connection, the connections group for
                // the others, or the top level when that group is null.
                for (int i = 0; i < parentCollection.Count; i++)
                {
                    if (parentCollection[i].Tag != null && (parentCollection[i].Tag as global::Connections.VendorConnection).Name == _connsToShow[0].Name)
					{
                        selectConnection(parentCollection[i], true);
                        selected = true;
                        break;
                    }
                }

                // Only when that collection is empty are the top-level nodes searched by Name; a
                // non-empty collection without a match falls through to the default choice.
                if (parentCollection.Count == 0 && !selected)
                {
                    for (int i = 0; i < _conntable.Nodes.Count; i++)
                    {
                        if ((_conntable.Nodes[i].Tag as global::Connections.VendorConnection).Name == _connsToShow[0].Name)
                        {
                            selectConnection(_conntable.Nodes[i], true);
                            selected = true;
                            break;
                        }
                    }
                }

                // Default choice: the first top-level node, or the first child of a group node
                // when that node is a group root; for example, with only _connectionsRoot shown,
                // its first child is chosen.
                if (!selected)
                {
                    App.Trees.FunctionNode node = _conntable.Nodes[0];
                    if (_conntable.Nodes[0] == _connectionsRoot)
                        node = _connectionsRoot.Children[0];
                    else if (_conntable.Nodes[0] == _subConnectionsRoot)
                        node = _subConnectionsRoot.Children[0];

                    selectConnection(node, true);
                }
            }
		}

		/// <summary>
		/// Rebuilds the field controls for _cmp, adjusting sort indexes and the test handler before
		/// each build; with no connection it only clears the panel.
		/// </summary>
		private void showProps()
		{
			if (_cmp == null)
			{
				_validateValuePropertyGrid.GetControls().Clear();
				return;
			}
			_Props = _cmp.Properties;

			for (int i = 0; i < _Props.Count; i++)
			{
				ConnectionField elem = _Props[i] as ConnectionField;
				if (elem != null)
				{
					// An override from _keyOrders replaces the field's own SortIndex before the
					// sort, for example "hostName" gets 2.
					if (_keyOrders.ContainsKey(elem.Name))
						elem.SortIndex = _keyOrders[elem.Name];

					// A host-name field of type code 201 is given a test handler, so the field can
					// trigger connect with its own event data.
					if (elem.Name == "hostName" && elem.TypeCode == 201)
						elem.Items = new object[] { new azi(connect) };
				}
			}
			// The sort must follow the index overrides, otherwise the new indexes have no effect
			// on the order of the controls.
			_Props.Sort(new ahc());

			// The refresh callback calls showProps again through RefreshIfChanged, and value edits
			// go to _validateValuePropertyGrid_PropertyValueChanged.
			PropertiesForm.BuildPropertyControls(
				_validateValuePropertyGrid,
				_Props,
				() =>
					PropertiesForm.RefreshIfChanged(_validateValuePropertyGrid, showProps),
				_validateValuePropertyGrid_PropertyValueChanged,
				false,
				false,
				false,
				-1,
				_currnetPropertyGridSetting,
				8,
				15);
		}
		

        /// <summary>
        /// Handler calls when the dialog has just been opened
        /// </summary>
        /// <param name="e">EventArgs with event data</param>
        protected override void OnShown(EventArgs e)
        {
            // Registers this dialog as UiHelper.LastInvokeControl while it is shown; OnClosing
            // clears it again.
            UiHelper.LastInvokeControl = this;

            base.OnShown(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Any connection test still running is aborted, even when the close is then refused.
            __cancelConnect();

            // A close while DialogResult is still None is cancelled; okButton_Click sets None
            // after failed validation so that the dialog stays open.
            if (DialogResult == DialogResult.None)
            {
                e.Cancel = true;
                return;
            }

            UiHelper.LastInvokeControl = null;

            base.OnClosing(e);
        }

		private void okButton_Click(object sender, System.EventArgs e)
        {
            bool isChecked = false;
            // Searches the whole tree, children included, for at least one checked connection;
            // with none checked the dialog does not close.
            isConnectionChecked(_conntable.Nodes, ref isChecked);
            //check if there is at least 1 connection
            if (!isChecked)
            {
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("screen.SetupScreen.NoConnections"),
                        global::Charting.Localization2.Translate("screen.SetupScreen.NoConnections.Caption"), MessageBoxButtons.OK,
                        AdvancedMessageBoxIcon.Information, true, (IWin32Window)null, (string)null, true, "", OrderEntry2.MessageBoxOptions.None);
                return;
            }

            // The selected connection becomes the only entry of SelectedConnections; with no
            // selection the list keeps its earlier contents.
            if (_conntable.SelectedNode != null && _conntable.SelectedNode.Tag != null)
            {
                _connsToShow.Clear();

                _connsToShow.Add((global::Connections.VendorConnection)_conntable.SelectedNode.Tag);
            }

            // Validates the connection being edited against all top-level connections using the
            // fields shown in the panel.
            if (!ValidateConnection(_cmp, _conns, _Props))
            {
                this.DialogResult = DialogResult.None;
                return;
            }
			
			// Numbers every connection in tree order starting at 0 and stores its check state, so
			// the saved order is the one the user left in the tree.
			int sort = 0;
            setConnectionsOrder(_conntable.Nodes, ref sort);
			
			 this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Sets isChecked to true when any connection node in the subtree is checked. A match
        /// returns only from the level it is found at, so the outer loops keep going, but the flag
        /// is never set back to false.
        /// </summary>
        private void isConnectionChecked(List<App.Trees.FunctionNode> nodes, ref bool isChecked)
        {
            foreach (var node in nodes)
            {
                if (node.Tag != null && node.IsChecked && node.Tag is global::Connections.VendorConnection)
                {
                    isChecked = true;
                    return;
                }
                else
                    isConnectionChecked(node.Children, ref isChecked);
            }
        }

        /// <summary>
        /// Numbers connection nodes depth first in pre-order. For the tree A (with child B)
        /// followed by C, A gets 0, B gets 1 and C gets 2; group nodes without a connection get no
        /// number, but their children do.
        /// </summary>
        private void setConnectionsOrder(List<App.Trees.FunctionNode> nodes, ref int sortIndex)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            foreach(var node in nodes)
            {
                if (node.Tag != null && node.Tag is global::Connections.VendorConnection)
                {
                    (node.Tag as global::Connections.VendorConnection).isChecked = node.IsChecked;
                    (node.Tag as global::Connections.VendorConnection).connectionSortIndex = sortIndex++;
                }
                setConnectionsOrder(node.Children, ref sortIndex);
            }
        }

		private void cancelButton_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// While the tree has focus, Delete removes the selection (but not during a rename), and F2
        /// disables the panel the same way newButton_Click does; F2 still goes on to the base
        /// handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (_conntable.ContainsFocus)
            {
                if (keyData == Keys.Delete && _conntable.SelectedNode != null && !_conntable.IsEditing)
                {
                    _removeConnButton_Click(null, EventArgs.Empty);
                    return true;
                }
                else if (keyData == Keys.F2 && _conntable.SelectedNode != null)
                {
                    _validateValuePropertyGrid.Enabled = false;
                }
            }

           return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Aborts any running test on a selection change, ignoring exceptions from Abort, so a
        /// result from the old connection's fields is not reported.
        /// </summary>
        private void connectionsTable_ActiveRowChanged(object sender, System.EventArgs e)
        {
            try
			{
				if(this._thConnect != null)
				{
					this._thConnect.Abort();
					this._thConnect=null;
				}
            }
			catch
			{
			}

            // Passes false because the tree already holds this node as its selection.
            if (_conntable.SelectedNode != null && _conntable.SelectedNode.Tag != null)
            {
                selectConnection(_conntable.SelectedNode, false);
            }
        }

		/// <summary>
		/// Starts an in-place rename of the selected node. The panel is disabled first so that its
		/// values cannot be edited during the rename.
		/// </summary>
		private void newButton_Click(object sender, System.EventArgs e)
        {
            if (_conntable.SelectedNode == null || _conntable.SelectedNode.Tag == null)
                return;

            _validateValuePropertyGrid.Enabled = false;
            _conntable.BeginRename(_conntable.SelectedNode);
        }

        /// <summary>
        /// Rebuilds every tree node from cList with drawing suspended. Both group roots are shown
        /// when both have children; when only the sub-root group has children, those nodes are
        /// moved to the top level and the group is emptied.
        /// </summary>
        private void syncInnerTreeTableObjects(List<global::Connections.VendorConnection> cList)
        {
            _conntable.IsDrawingSuspended = true;
            _conntable.Nodes.Clear();

            if (_connectionsRoot != null)
                _connectionsRoot.Children.Clear();

            if (_subConnectionsRoot != null)
                _subConnectionsRoot.Children.Clear();

            if (cList != null && cList.Count > 0)
            {
                foreach (global::Connections.VendorConnection connection in cList)
                    addConnectionNode(connection);
            }

            // An empty group root is left out of the tree.
            if (_connectionsRoot != null && _connectionsRoot.Children.Count > 0)
                _conntable.Nodes.Add(_connectionsRoot);

            if (_subConnectionsRoot != null && _subConnectionsRoot.Children.Count > 0)
            {
                if (_connectionsRoot != null && _connectionsRoot.Children.Count > 0)
                {
                    _conntable.Nodes.Add(_subConnectionsRoot);
                }
                else
                {
                    // Without a regular group to sit beside, the sub-root's nodes are moved up to
                    // the top level.
                    foreach (App.Trees.FunctionNode node in _subConnectionsRoot.Children)
                        _conntable.Nodes.Add(node);

                    _subConnectionsRoot.Children.Clear();
                }
            }

            _conntable.IsDrawingSuspended = false;
            _conntable.RebuildAndRefresh();
        }

        /// <summary>
        /// Returns the list a connection's node belongs in: default connections go in the sub-root
        /// group, the others in the connections group, and the top-level node list is used when
        /// that group is null.
        /// </summary>
        private List<App.Trees.FunctionNode> findCollectionByConName(global::Connections.VendorConnection connection)
        {
            List<App.Trees.FunctionNode> collection = _conntable.Nodes;

            if (connection.isDefaultConnection && _subConnectionsRoot != null)
                collection = _subConnectionsRoot.Children;
            else if (!connection.isDefaultConnection && _connectionsRoot != null)
                collection = _connectionsRoot.Children;

            return collection;
        }

        /// <summary>
        /// Creates a checkable, renamable node for a connection and adds it to the collection
        /// chosen by findCollectionByConName.
        /// </summary>
        private void addConnectionNode(global::Connections.VendorConnection connection)
        {
            App.Trees.FunctionNode node = new App.Trees.FunctionNode(connection.Name);
            node.Tag = connection;
            node.Checkable = true;
            node.IsChecked = connection.isChecked;
            node.Editable = true;

            // Only connections that are not default get an inline remove button, so default ones
            // can't be deleted from the row.
            if (!connection.isDefaultConnection)
            {
                node.Button = new RemoveNodeButton()
                {
                    NormalImage = ThemeManager.Current().ActiveTheme.GetBitmap("g_login.16x16_icon_connections_remove.png", false),
                    HoverImage = ThemeManager.Current().ActiveTheme.GetBitmap("g_login.16x16_icon_connections_remove_hover.png", false),
                    RemoveAction = new Action<object>(removeConnectionNode)
                };
            }

            findCollectionByConName(connection).Add(node);
        }

        /// <summary>
        /// Adds a child node for a sub connection under connectionNode and returns it. The child
        /// gets a remove button only when its parent's connection is not a default one.
        /// </summary>
        private App.Trees.FunctionNode createChildConnection(App.Trees.FunctionNode connectionNode, global::Connections.VendorConnection childConnection)
        {
            App.Trees.FunctionNode node = new App.Trees.FunctionNode(childConnection.Name);
            node.Tag = childConnection;
            node.Image = ThemeManager.Current().ActiveTheme.GetBitmap("g_login.16x16_icon_connections_subelem_binder.png", false);
            node.Editable = true;

            if (connectionNode.Tag != null && !((global::Connections.VendorConnection)connectionNode.Tag).isDefaultConnection)
            {
                node.Button = new RemoveNodeButton()
                {
                    NormalImage = ThemeManager.Current().ActiveTheme.GetBitmap("g_login.16x16_icon_connections_remove.png", false),
                    HoverImage = ThemeManager.Current().ActiveTheme.GetBitmap("g_login.16x16_icon_connections_remove_hover.png", false),
                    RemoveAction = new Action<object>(removeConnectionNode)
                };
            }

            connectionNode.Children.Add(node);
            return node;
        }

        /// <summary>
        /// Shows a node's connection in the panel and scrolls it into view; nodes without a
        /// connection are ignored. With selectInTable false the tree selection is left unchanged.
        /// </summary>
        private void selectConnection(App.Trees.FunctionNode node, bool selectInTable = true)
        {
            global::Connections.VendorConnection connection = node.Tag as global::Connections.VendorConnection;

            if (connection == null)
                return;

            // The tree selection must be set before SelectedConnection, whose setter reads
            // _conntable.SelectedNode.
            if (selectInTable && _conntable.SelectedNode != node)
                _conntable.SelectedNode = node;

            SelectedConnection = connection;
            // Also ends any drawing suspension left by an earlier rebuild, then redraws the tree.
            _conntable.ScrollNodeIntoView(_conntable.SelectedNode);
            _conntable.IsDrawingSuspended = false;
            _conntable.RebuildAndRefresh();
        }

        private void _newConlabel_MouseEnter(object sender, EventArgs e)
        {
            _newConlabel.BringToFront();
        }

		/// <summary>
		/// Adds a new sub connection under the top-level connection of the selection and selects
		/// it. Nothing happens with no selection or when that connection is a default one.
		/// </summary>
		private void _newConlabel_Popup(object sender, EventArgs e)
		{
            if (_conntable.SelectedNode == null)
                return;
           
            App.Trees.FunctionNode currNode = _conntable.SelectedNode;

            // A child selection is moved to its parent, so sub connections always attach at the
            // top level.
            if (currNode.Level != _rootDepth)
                currNode = _conntable.FindParentNode(currNode, null);

            if (currNode != null)
            {
                if ((currNode.Tag as global::Connections.VendorConnection).isDefaultConnection)
                    return;

				//create new sub connection
                int counter = 1;
				
				// The name is the translated new-connection prefix plus " 1"; unlike
				// _newConlabel_Click, no unused number is searched for.
				string newConnectionName = global::Charting.Localization2.Translate("screen.LoginScreen.Settings.NewConnection") + " " + counter;

				// The new connection takes the vendor of the connection being edited, or null when
				// none is selected.
				global::Connections.VendorConnection newConnection = global::Connections.VendorConnection.Create(newConnectionName, _cmp != null ? _cmp.VendorName : null);
                newConnection.IsSubConnection = true;

                selectConnection(createChildConnection(currNode, newConnection), true);
            }
		}

		/// <summary>
		/// Creates a top-level connection whose name is not in use, adds it to _conns, rebuilds the
		/// tree and selects it.
		/// </summary>
		private void _newConlabel_Click(object sender, EventArgs e)
		{
			int counter = 1;

	        bool finded = false;

	        // Tries counter values in turn until no name in _conns matches. For example, when the
	        // prefix with " 1" and with " 2" already exist, the loop restarts twice and counter
	        // ends at 3.
	        while (!finded)
	        {
	            finded = true;
	            for (int i = 0; i < _conns.Count; i++)
	            {
					string newtext = global::Charting.Localization2.Translate("screen.LoginScreen.Settings.NewConnection") + " " + counter;

					if (_conns[i].Name == newtext)
		            {
		                counter++;
		                finded = false;
		                break;
		            }
	            }
	        }

			string newConnectionName = global::Charting.Localization2.Translate("screen.LoginScreen.Settings.NewConnection") + " " + counter;
			
	        global::Connections.VendorConnection newConnection = global::Connections.VendorConnection.Create(newConnectionName, _cmp != null ? _cmp.VendorName : null);
	        newConnection.IsSubConnection = false;
	        _conns.Add(newConnection);

	        // The full rebuild places the new node according to its kind; it is not inserted in
	        // sorted order, so it is the last one in its collection.
	        syncInnerTreeTableObjects(_conns);

	        // The new connection is the last node at the top level, or the last child of
	        // _connectionsRoot when that group exists.
	        if (_connectionsRoot == null)
	            selectConnection(_conntable.Nodes[_conntable.Nodes.Count - 1], true);
	        else
	            selectConnection(_connectionsRoot.Children[_connectionsRoot.Children.Count - 1], true);
		}

		/// <summary>
		/// Asks once for confirmation, then removes every selected connection that is not a default
		/// one. Nothing happens when no selected node is removable.
		/// </summary>
		private void _removeConnButton_Click(object sender, System.EventArgs e)
        {
            if (_conntable.SelectedNodes == null || _conntable.SelectedNode.Tag == null)
                return;

            // The prompt is shown only if at least one selected node is not a default connection.
            bool removable = false;
            foreach (App.Trees.FunctionNode node in _conntable.SelectedNodes)
            {
                if (node.Tag != null && !((global::Connections.VendorConnection)node.Tag).isDefaultConnection)
                {
                    removable = true;
                    break;
                }
            }

            if (!removable)
                return;

            if (OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("screen.LoginScreen.Settings.removeconnection"), global::Charting.Localization2.Translate("screen.LoginScreen.Settings.RemoveButton"), MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.Information, true, (IWin32Window)null, (string)null, true, "", OrderEntry2.MessageBoxOptions.None) == DialogResult.Cancel)
                return;

            if (_conntable.SelectedNodes.Count > 0)
            {
                // Iterates a snapshot taken with ToList, because each removal changes the
                // selection. Confirm is false, so no prompt or rebuild happens per node.
                foreach (var node in _conntable.SelectedNodes.ToList())
                {
                    removeConnectionNode(new RemoveNodeEventArgs(node, false));
                }

                // A single rebuild after all removals.
                syncInnerTreeTableObjects(_conns);
            }
        }

		/// <summary>
		/// Removes one node, used both by the inline remove button and by _removeConnButton_Click.
		/// Only the top-level removal takes the connection out of _conns.
		/// </summary>
		private void removeConnectionNode(object obj)
        {
            RemoveNodeEventArgs args = obj as RemoveNodeEventArgs;

			// Rejects arguments with no node or connection, and nodes that are neither at the top
			// level nor under a parent the tree can find.
			if (args == null || args.Node == null || args.Node.Tag == null || !_conntable.Nodes.Contains(args.Node) && _conntable.FindParentNode(args.Node, null) == null)
				return;

            // Confirm is true for the inline button, which asks itself; the bulk path asks once
            // beforehand and passes false.
            if (args.Confirm && OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("screen.LoginScreen.Settings.removeconnection"), global::Charting.Localization2.Translate("screen.LoginScreen.Settings.RemoveButton"), MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.Information, true, (IWin32Window)null, (string)null, true, "", OrderEntry2.MessageBoxOptions.None) == DialogResult.Cancel)
                return;

            global::Connections.VendorConnection uc = (global::Connections.VendorConnection)args.Node.Tag;

            if (uc.isDefaultConnection)
                return;

            // A child node is removed only from the tree, because sub connections are not members
            // of _conns.
            if (args.Node.Level == _rootDepth)
                _conns.Remove(uc);

            // If the removed connection was the first entry of SelectedConnections, the whole list
            // is cleared.
            if (_connsToShow.Count > 0 && _connsToShow[0] != null && _connsToShow[0].Name == uc.Name)
                _connsToShow.Clear();
				
            // Moves the selection to the previous node before removal, so that something stays
            // selected; this is skipped when the selected node is the first one.
            if (!_conntable.IsFirstNode(_conntable.SelectedNode))
                _conntable.SelectPreviousNode(_conntable.SelectedNode);

            _conntable.RemoveNode(args.Node);

            // An empty tree leaves nothing to edit, so the panel is cleared through the property
            // setter.
            if (_conntable.Nodes.Count == 0)
                SelectedConnection = null;

            // Only the single-node path rebuilds here; the bulk path rebuilds once after its loop.
            if (args.Confirm)
                syncInnerTreeTableObjects(_conns);
        }

        /// <summary>
        /// Replaces any running test with a new thread running getConnection, so only one test runs
        /// at a time; errors from Abort are ignored.
        /// </summary>
        private void connect(azk parameter)
        {
            try
            {
                if (_thConnect != null)
                {
                    _thConnect.Abort();
                    _thConnect = null;
                }
            }
            catch
            {
            }

            _thConnect = Core2.ThreadPool2.StartThread(new WaitCallback(getConnection), parameter);
        }

        /// <summary>
        /// Worker-thread entry point. It does nothing without test event data or with an empty
        /// host, otherwise it runs the test and then hands the event data to doCheckConnect.
        /// </summary>
        private void getConnection(object oNode)
		{
			if (oNode == null)
				return;
			
			azk node = oNode as azk;

			if (node == null)
				return;

			string host = node.Host;

			if (string.IsNullOrEmpty(host))
			{
				return;
			}

            doConnect();
            doCheckConnect(node);
		}

        /// <summary>
        /// Sends a test message built from the current fields and stores the outcome in
        /// _connect_result and _err_Msg for doCheckConnect.
        /// </summary>
        private void doConnect()
        {
            global::Connections.ConnectionTestMessage usmReq = new global::Connections.ConnectionTestMessage();
            // The parameters come from _Props, so the test uses the values shown in the panel even
            // when they were never saved.
            usmReq.SetParameters(_Props);

            __n8ee01950138e3b9de8a995f9 usSelviFen = com.TalnoNor.Trading.VendorServices.GetOrderStream("SelviFen");
            try
            {
                usSelviFen.SendMessageToVendor(usmReq);
                _connect_result = usmReq.IsSuccess();
                // The error text is chosen in this order: a "failReason" field value, then the
                // message's own error, then this fixed text.
                _err_Msg = "Unexpected error during connect";

                ConnectionField connect_result = ConnectionField.getPropertyVo(_Props, "failReason");

                if (connect_result != null)
                    _err_Msg = (string)connect_result.Value;
                else if (!string.IsNullOrEmpty(usmReq.GetError()) == true)
                    _err_Msg = usmReq.GetError();
            }
            catch (Exception exception)
            {
                // Any exception counts as a failed test and its message becomes the error text.
                _connect_result = false;
                _err_Msg = exception.Message;
            }
            finally
            {
                ((IDisposable)usSelviFen)?.Dispose();
            }
        }

        /// <summary>
        /// Reports the test result on the UI thread, calling itself again through BeginInvoke when
        /// run from the worker.
        /// </summary>
        private void doCheckConnect(object obj)
        {
            if (InvokeRequired)
            { 
                // The worker thread is captured here so that the queued call can compare it with
                // _thConnect.
                Thread caller = Thread.CurrentThread;
                BeginInvoke(new Action(() =>
                {
                    // A result from a test that has since been stopped or replaced is dropped.
                    if (_thConnect == caller)
                        doCheckConnect(obj);
                }));
                return;
            }
            azk node = obj as azk;

            if (node == null)
                return;

            string hostName = node.Host;

            // OnResult gets OK or Error to mark the field. A failure also shows a message with the
            // host name and the translated error.
            if(_connect_result)
            {
                if(node.OnResult != null)
                    node.OnResult(AdvancedTextBoxState.OK);
            }
            else
            {
                if(node.OnResult != null)
                    node.OnResult(AdvancedTextBoxState.Error);

                string msg = global::Charting.Localization2.Translate("screen.editConnection.connectProblemToServer");

                if (!string.IsNullOrEmpty(hostName))
                    msg += ": " + hostName;

                msg += "\n" + global::Charting.Localization2.Translate("screen.editConnection.connectError") +
                            " " + global::Charting.Localization2.Translate(_err_Msg);

                OrderEntry2.AdvancedMessageBox.ShowWithFocus(msg, (string)null);
            }
            // Clears _thConnect once the result has been reported, so a later selection change or
            // close has no thread to abort.
            __cancelConnect();
        }

		/// <summary>
		/// Each edit passes a new ArrayList with the same field objects to the connection's
		/// callBack.
		/// </summary>
		private void _validateValuePropertyGrid_PropertyValueChanged(ConnectionField prop)
        {
			if (_cmp == null)
                return;

            _cmp.callBack(new ArrayList(_Props));
        }

		/// <summary>
		/// Checks that the name is not empty and not used by another connection, and that the host
		/// is not empty; shows a message and returns false on the first failure. A null connection
		/// passes.
		/// </summary>
		public static bool ValidateConnection(global::Connections.VendorConnection connection, List<global::Connections.VendorConnection> connectionsList, ArrayList fields)
        {
            if (connection == null)
                return true;

            bool emptyConName = false;

            //validate the name
            ConnectionField elem = ConnectionField.getPropertyVo(fields, "name");

            if (elem != null && elem.Value is string)
            {
                bool nameCorrect = true;
                // The name is trimmed before any check, so a name of spaces only counts as empty.
                string conName = ((object)elem.Value).ToString().Trim();

                if (string.IsNullOrEmpty(conName))
                {
                    emptyConName = true;
                }

                int equal = 0;

                foreach (global::Connections.VendorConnection conn in connectionsList)
                {
                    if (conn.Name == conName)
                        equal++;
                }

                // A clash counts only when the name changes. For example, with "A" and "B" in the
                // list, renaming "A" to "B" fails, while keeping "A" passes even though "A"
                // matches itself.
                if (equal > 0 && connection.Name != conName)
                {
                    nameCorrect = false;
                }

                // A name that passes the duplicate check is written back to connection.Name in its
                // trimmed form.
                if (nameCorrect)
                {
                    connection.Name = conName;
                }
                else
                {
                    OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("screen.editConnection.exist_connection"), (string)null);
                    return false;
                }
            }
            else
            {
                emptyConName = true;
            }

            // A missing or non-string name field also ends up here as an empty name.
            if (emptyConName)
            {
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("screen.editConnection.empty_connection_name"), (string)null);
                return false;
            }

            //validate the host
            emptyConName = false;
            elem = ConnectionField.getPropertyVo(fields, "hostName");

            // The host fails only when the field exists, holds a string, and that string is empty;
            // with no host field the check passes.
            if (elem != null && elem.Value is string && string.IsNullOrEmpty(((object)elem.Value).ToString()))
            {
                emptyConName = true;
            }

            if (emptyConName)
            {
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("screen.editConnection.empty_host_name"), (string)null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Aborts and forgets the test thread; with no thread it does nothing.
        /// </summary>
        private void __cancelConnect()
        {
            if (_thConnect != null)
            {
                _thConnect.Abort();
                _thConnect = null;
            }
        }

        /// <summary>
        /// Colours the panel borders and the property area from the active theme after the base
        /// theme update.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            var theme = ThemeManager.Current().ActiveTheme.Colors;

            _leftPanel.RightBorder.SetColor(theme.TableSettingsCategoriesBorderColor);
            _bottomPanel.TopBorder.SetColor(theme.TableSettingsCategoriesBorderColor);

            _validateValuePropertyGrid.SetBackColor(theme.Window_BackgroundColor);
        }

        /// <summary>
        /// Sets the fonts and all caption and button texts from translations; it is called once
        /// from the constructor.
        /// </summary>
        public void ApplyLocalizedText()
        {
            _conntable.Font = Font = ThemeManager.Current().GetFonts().GetRegularFont();
            Text = global::Charting.Localization2.Translate("screen.LoginScreen.Settings.FormCaption");
            _newConlabel.Text = global::Charting.Localization2.Translate("screen.LoginScreen.Settings.AddNewButton");
            _acceptButton.Text = global::Charting.Localization2.Translate("screen.LoginScreen.Settings.OKButton");
            _cancelButton.Text = global::Charting.Localization2.Translate("screen.LoginScreen.Settings.CancelButton");
        }

        /// <summary>
        /// Disposes the designer components when disposing, then lets the base form clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the tree in a 240-pixel left panel, the field area filling the rest,
        /// and a 58-pixel bottom strip holding the add, OK and Cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupScreen));
            this._bottomPanel = new PanelControl();
            this._leftPanel = new PanelControl();
            this._fillPanel = new PanelControl();
            this._newConlabel = new AdvancedButton();
            this._conntable = new ActionTreeView();
            this._acceptButton = new AdvancedButton();
            this._cancelButton = new AdvancedButton();
            this._validateValuePropertyGrid = new Forms2.ScrollablePanel();
            this._bottomPanel.SuspendLayout();
            this._leftPanel.SuspendLayout();
            this._fillPanel.SuspendLayout();
            this._validateValuePropertyGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // _fillPanel
            // 
            this._fillPanel.Controls.Add(this._validateValuePropertyGrid);
            this._fillPanel.Name = "fillPanel";
            this._fillPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // _leftPanel
            // 
            this._leftPanel.Controls.Add(this._conntable);
            this._leftPanel.Name = "leftPanel";
            this._leftPanel.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this._leftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this._leftPanel.Width = 240;
            // 
            // _bottomPanel
            // 
            this._bottomPanel.Controls.Add(this._acceptButton);
            this._bottomPanel.Controls.Add(this._cancelButton);
            this._bottomPanel.Controls.Add(this._newConlabel);
            this._bottomPanel.Name = "bottomPanel";
            this._bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._bottomPanel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this._bottomPanel.Height = 58;
            // 
            // newConlabel
            // 
            this._newConlabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._newConlabel.Location = new System.Drawing.Point(16, 17);
            this._newConlabel.Name = "addNewButton";
            this._newConlabel.Size = new System.Drawing.Size(98, 25);
            this._newConlabel.TabIndex = 7;
            this._newConlabel.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this._newConlabel.Click += new System.EventHandler(this._newConlabel_Click);
            this._newConlabel.MouseEnter += new System.EventHandler(this._newConlabel_MouseEnter);
            // 
            // _conntable
            // 
            this._conntable.Dock = System.Windows.Forms.DockStyle.Fill;
            this._conntable.AllowDrop = true;
            this._conntable.Name = "qtConnections";
            this._conntable.TabIndex = 97;
            this._conntable.SelectionChangedEvent += new System.EventHandler(this.connectionsTable_ActiveRowChanged);
            this._conntable.fpt = true;
            this._conntable.fiv = 7;
            // 
            // _acceptButton
            // 
            this._acceptButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this._acceptButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._acceptButton.Location = new System.Drawing.Point(327, 17);
            this._acceptButton.Name = "okButton";
            this._acceptButton.Size = new System.Drawing.Size(98, 25);
            this._acceptButton.TabIndex = 78;
            this._acceptButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this._acceptButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._cancelButton.Location = new System.Drawing.Point(429, 17);
            this._cancelButton.Name = "cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(98, 25);
            this._cancelButton.TabIndex = 58;
            this._cancelButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this._cancelButton.Tooltip = null;
            this._cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // _validateValuePropertyGrid
            // 
            this._validateValuePropertyGrid.AutoScroll = false;
            this._validateValuePropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // SetupScreen
            // 
            this.ClientSize = new System.Drawing.Size(545, 445);
            this.Controls.Add(this._fillPanel);
            this.Controls.Add(this._leftPanel);
            this.Controls.Add(this._bottomPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this._bottomPanel.ResumeLayout(true);
            this._leftPanel.ResumeLayout(true);
            this._fillPanel.ResumeLayout(true);
            this._validateValuePropertyGrid.ResumeLayout(true);
            this.ResumeLayout(false);
        }

		/// <summary>
		/// Asks PropertiesForm to refresh the panel, passing showProps as the rebuild callback.
		/// </summary>
		private void refreshProps()
		{
			PropertiesForm.RefreshIfChanged(_validateValuePropertyGrid, showProps);
		}
    }
}
