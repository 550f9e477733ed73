/*
 * A tree control of function nodes that adds checked-node collection, in-place renaming and hover
 * action buttons on top of NodeTree. A rename starts in BeginRename, either directly or from F2.
 * It then lives in editingTextBox until editNodeFinish removes the box on Enter, Escape, a mouse
 * press or leaving the control, and only then raises RenameNode with the typed text. IsEditing is
 * derived from that same text box, and navigation keys are reported as disabled while it exists.
 * The tree never changes node text itself: both the text box path and ProcessCommand only raise
 * RenameNode, and the handler applies the name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using App.Shared;

using TreeNode = App.Trees.FunctionNode;

namespace App.Trees
{
    [ScreenName("QuickTree")]
    public partial class QuickTree2 : NodeTree<TreeNode>, CellBase, ICommandHandler<QuickTreeExecutorCommand>, IChartQuantityHost
    {
        /// <summary>
        /// Fixed per instance: assigned once in the constructor and never changed afterwards.
        /// </summary>
        public string Guid
        { get { return guid; } }

        /// <summary>
        /// Builds a fresh list on every read by a depth-first, pre-order walk of each root, so a
        /// checked parent comes before its checked children. An unchecked parent does not hide
        /// checked descendants, and an empty tree yields an empty list.
        /// </summary>
        public List<TreeNode> CheckedNodes
        {
            get
            {
                List<TreeNode> checkeNodes = new List<TreeNode>();

                for (int f = 0; f < Nodes.Count; f++)
                {
                    CollectChecked(Nodes[f], checkeNodes);
                }

                return checkeNodes;
            }
        }

        /// <summary>
        /// Adds the node before recursing into its children, which gives the pre-order result;
        /// recursion depth equals the depth of the tree.
        /// </summary>
        protected void CollectChecked(TreeNode node, List<TreeNode> checkeNodes)
        {
            if (node.IsChecked)
            {
                checkeNodes.Add(node);
            }

            for (int i = 0; i < node.Children.Count; i++)
            {
                CollectChecked(node.Children[i], checkeNodes);
            }
        }

        public QuickTree2()
        {
            this.guid = GuidFactory.NewGuid();
            this.rootNodes = new NodeCollection<TreeNode>();
            this.HeaderHeight = 5;
            this.HookRootListEvents();
        }

        public NodeCollection<TreeNode> Nodes
        {
            get { return rootNodes; }
        }

        /// <summary>
        /// A click anywhere in the tree commits an open rename, applying the typed text, before
        /// base handling can change the selection.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (this.editingTextBox != null)
                this.editNodeFinish(true);

            base.OnMouseDown(e);
        }

        /// <summary>
        /// While a rename box is open, Enter commits and Escape cancels, and both keys are
        /// consumed; every other key goes to base handling. Otherwise F2 starts renaming the
        /// selected node only when RenameNodeFlag is set, and forwardRenameKey decides whether F2
        /// also reaches base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (this.editingTextBox != null)
            {
                if (keyData == Keys.Enter)
                {
                    editNodeFinish(true);
                    return true;
                }
                if (keyData == Keys.Escape)
                {
                    editNodeFinish(false);
                    return true;
                }
                return base.ProcessCmdKey(ref msg, keyData);
            }

            if (keyData == Keys.F2 && RenameNodeFlag && this.SelectedNode != null)
            {
                this.BeginRename(this.SelectedNode);
                if (!forwardRenameKey)
                    return true;
                else
                    return base.ProcessCmdKey(ref msg, keyData);
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool IsDisableNavigationKey()
        {
            return IsEditing;
        }

        /// <summary>
        /// While drawing is suspended nothing is painted, not even the background; otherwise the
        /// whole client area is filled before base.DrawTree draws over it.
        /// </summary>
        protected override void DrawTree(Graphics gr)
        {
            if (IsDrawingSuspended)
                return;

            gr.FillRectangle(BackgroundBrush, this.ClientRectangle);

            base.DrawTree(gr);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The previously hovered node is read before base.OnMouseMove updates lastNodeOver, so
            // the buttons of a node the pointer has just left can still be hidden.
            TreeNode lastNode = lastNodeOver;
            base.OnMouseMove(e);

            if (lastNode != null && lastNode.BoundNodeGraphics != null && lastNode.BoundNodeGraphics.actionButtons != null && !lastNode.BoundNodeGraphics.actionButtons.BoundsActionButtons.Contains(e.X, e.Y))
            {
                lastNode.BoundNodeGraphics.actionButtons.HideButtons();
            }

            // The current node's buttons show only while the pointer is inside their bounds, and a
            // redraw is requested on every move over a node that has action buttons.
            if (lastNodeOver != null && lastNodeOver.BoundNodeGraphics != null && lastNodeOver.BoundNodeGraphics.actionButtons != null)
            {
                if (lastNodeOver.BoundNodeGraphics.actionButtons.BoundsActionButtons.Contains(e.X, e.Y))
                    lastNodeOver.BoundNodeGraphics.actionButtons.ShowButtons();
                else
                    lastNodeOver.BoundNodeGraphics.actionButtons.HideButtons();

                host.NeedsRedraw = true;
            }
        }

        public bool IsEditing
        {
            get { return this.editingTextBox != null; }
        }

        /// <summary>
        /// Returns silently for a null node or when renaming is disabled, but throws for a node
        /// that is not in this tree's flattened list. An open rename is committed with its text
        /// before the new one starts.
        /// </summary>
        public void BeginRename(TreeNode node)
        {
            if (!RenameNodeFlag || node == null)
                return;

            if (!FlattenedNodes.Contains(node))
                throw new InvalidOperationException("Node from another tree!");

            if (editingTextBox != null)
                editNodeFinish(true);

            editingTextBox = new AdvancedTextBox();
            editingTextBox.Bounds = node.Bounds;
            editingTextBox.TextChanged += new EventHandler(editNodeTextChanged);
            editingTextBox.Tag = node;
            editingTextBox.Text = node.Text;
            // Width is the measured text plus 20 pixels of room; the height argument is 0.
            editingTextBox.Size = new Size(TextRenderer.MeasureText(node.Text, editingTextBox.Font).Width + 20, 0);
            // The box may not extend past the control's right edge, minus 8 pixels when the scroll
            // bar is visible: with Width 300, node X 40 and a visible scroll bar, the maximum
            // width is 252.
            int extraWidth = this.ScrollVisibility ? 8 : 0;
            editingTextBox.MaximumSize = new Size(this.Width - node.Bounds.X - extraWidth, this.Height);
            this.Controls.Add(editingTextBox);
            editingTextBox.Focus();
            editingTextBox.SelectAll();
        }

        /// <summary>
        /// Only ever grows the box, to the measured text plus the same 20 pixels as in BeginRename;
        /// MaximumSize caps the growth.
        /// </summary>
        private void editNodeTextChanged(object sender, EventArgs e)
        {
            AdvancedTextBox tb = (AdvancedTextBox)sender;
            int width = TextRenderer.MeasureText(tb.Text, tb.Font).Width + 20;
            if (width > tb.Width)
                tb.Width = width;
        }

        private void editNodeFinish(bool apply)
        {
            if (editingTextBox == null)
                return;

            // Node and text are read before the box is disposed.
            TreeNode node = (TreeNode)editingTextBox.Tag;
            string text = editingTextBox.Text;

            this.Controls.Remove(editingTextBox);
            editingTextBox.TextChanged -= new EventHandler(editNodeTextChanged);
            editingTextBox.Dispose();
            // The field is cleared before RenameNode is raised, so a handler sees IsEditing as
            // false and a re-entrant call here returns at the null check.
            editingTextBox = null;

            // On cancel the event is skipped, but the cleanup above and the focus and redraw below
            // still run.
            if (apply)
            {
                if (RenameNode != null)
                    RenameNode(node, text);
            }

            this.Focus();
            this.host.NeedsRedraw = true;
        }

        /// <summary>
        /// Raised with the target node and the new text.
        /// </summary>
        public event RenameNodeHandler RenameNode;

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (this.editingTextBox != null)
                this.editNodeFinish(true);
        }

    #region ICommandHandler Members

        /// <summary>
        /// Only the RenameNode command is handled, and it bypasses the text box entirely.
        /// parameters[0] must be a TreeNode and parameters[1] a string; fewer or differently typed
        /// arguments throw.
        /// </summary>
        public void ProcessCommand(QuickTreeExecutorCommand command, params object[] parameters)
        {
            if (command == QuickTreeExecutorCommand.RenameNode)
            {
                if (RenameNode != null)
                {
                    RenameNode((TreeNode)parameters[0], (string)parameters[1]);
                }
            }
        }

        /// <summary>
        /// This Enum.TryParse overload is case-sensitive, so "RenameNode" dispatches while
        /// "renamenode" is silently ignored. A numeric string also parses, even to an undefined
        /// value, which then matches no command.
        /// </summary>
        public void ProcessCommand(string command, params object[] parameters)
        {
            QuickTreeExecutorCommand executorCommand;
            if (Enum.TryParse(command, out executorCommand))
                ProcessCommand(executorCommand, parameters);
        }

    #endregion
    }
}
