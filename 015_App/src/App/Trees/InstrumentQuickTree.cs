/*
 * Lets the user tick instrument nodes in a tree and read them back, and drives node selection
 * through commands. CheckedNodes walks the root collection recursively to gather ticked nodes.
 * Painting fills the background before the base tree draws, and mouse moves update the hover state
 * of the column buttons. Commands come in as enum values or as their names, and both paths end in
 * SelectNode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using Controls2;
using App.Shared;

namespace App.Trees
{
    [ScreenName("InstrumentQuickTree")]
    public partial class InstrumentQuickTree : QuickTree<InstrumentTreeNode>, ICommandHandler<QuickTreeExecutorCommand>, IChartQuantityHost
    {
        public List<InstrumentTreeNode> CheckedNodes
        {
            get
            {
                // A new list is built on every read, so callers can change it without touching the
                // tree.
                List<InstrumentTreeNode> l = new List<InstrumentTreeNode>();
                for (int i = 0; i < RootNodes.Count; i++)
                {
                    CollectCheckedNodes(RootNodes[i], l);

                }
                return l;
            }
        }
        

        /// <summary>
        /// Depth-first pre-order: a ticked parent lands in the list before any of its ticked
        /// descendants, and siblings keep their collection order.
        /// </summary>
        protected void CollectCheckedNodes(InstrumentTreeNode node, List<InstrumentTreeNode> checkeNodes)
        {
            if (node.IsChecked)
                checkeNodes.Add(node);
            for (int i = 0; i < node.Childs.Count; i++)
            {
                CollectCheckedNodes(node.Childs[i], checkeNodes);
            }
        }

        public InstrumentQuickTree(bool isInstrumentDefaultsMode)
        {
            this.Guid = GuidFactory.NewGuid();
            this.isInstrumentDefaultsMode = isInstrumentDefaultsMode;
            hierarchiedNodesList = new NodeCollection<InstrumentTreeNode>();
            HeaderOffset = 5;
            // Runs after hierarchiedNodesList is assigned, so RootNodes already returns a list by
            // then.
            SubscribeNodesCleared();
        }

        public NodeCollection<InstrumentTreeNode> RootNodes
        {
            get
            {
                return hierarchiedNodesList;
            }
        }

        protected override void DrawTree(Graphics gr)
        {
            // While painting is suspended nothing is drawn, not even the background.
            if (PaintSuspended) return;
            gr.FillRectangle(BackgroundBrush, this.ClientRectangle);
            base.DrawTree(gr);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {

            // The column captured before the base handler runs is saved here, so its button can be
            // reset to normal if the pointer has left it.
            fRestoreColumn = fOldCapturedColumn;
            base.OnMouseMove(e);
            if (fRestoreColumn != null && fRestoreColumn.wrp != null && fRestoreColumn.wrp.ImgButton != null && !fRestoreColumn.wrp.ImgButton.Bounds.Contains(e.X, e.Y))
                fRestoreColumn.wrp.ImgButton.SetNormalState();

            if (fOldCapturedColumn != null && fOldCapturedColumn.wrp != null && fOldCapturedColumn.wrp.ImgButton != null)
            {
                if (fOldCapturedColumn.wrp.ImgButton.Bounds.Contains(e.X, e.Y))
                    fOldCapturedColumn.wrp.ImgButton.SetHoverState();
                else
                    fOldCapturedColumn.wrp.ImgButton.SetNormalState();
                // IsMoving is set only when the captured column has a button.
                fMouseState.IsMoving = true;
            }
        }

        public void HandleMouseDown(MouseEventArgs e)
        {

            OnMouseDown(e);
            // Refresh repaints at once, so the effect of the click shows before this method
            // returns.
            this.Refresh();
        }

        public void ProcessCommand(QuickTreeExecutorCommand command, params object[] parameters)
        {
            switch (command)
            {
                case QuickTreeExecutorCommand.COMMAND_ADD_NODE:
                    // Any other argument count or type leaves the tree unchanged, for example a
                    // node with only one bool.
                    if (parameters != null && parameters.Length == 3)
                    {
                        if (parameters[0] is InstrumentTreeNode node)
                        {
                            if (parameters[1] is bool bval && parameters[2] is bool cval)
                                SelectNode(node, bval, cval);
                        }
                    }
                    break;
                case QuickTreeExecutorCommand.COMMAND_CLEAR_ALL:
                    // A null node with the last flag true clears the whole selection.
                    SelectNode(null, false, true);
                    break;
            }
        }
        public void ProcessCommand(string command, params object[] parameters)
        {
            // The name must match an enum member, such as "COMMAND_CLEAR_ALL"; any name that
            // doesn't parse is ignored.
            if (Enum.TryParse<QuickTreeExecutorCommand>(command, out var commandValue))
            {
                ProcessCommand(commandValue, parameters);
            }
        }
    }
}
