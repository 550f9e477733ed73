using System;
using System.Collections.Generic;
using App.Trees;

namespace App.ConnectionSetup
{
    /// <summary>
    /// The node tree's members under the names the toolbar customizer gives its two action trees: dragging a
    /// node among its siblings (AllowNodeReorder), the selected nodes, and building the rows again after the
    /// nodes were replaced (RebuildAndRefresh).
    /// </summary>
    internal partial class ActionTreeView
    {
        private EventHandler<ActionNodeDropEventArgs> nodeDrop;
        private EventHandler<ActionNodeDropEventArgs> nodeDragOver;

        /// <summary>
        /// A node is dropped on the tree (the tree's NodeDropping, before it moves the node); a handler that sets
        /// messageResult keeps the tree from moving it.
        /// </summary>
        public event EventHandler<ActionNodeDropEventArgs> NodeDrop
        {
            add
            {
                if (nodeDrop == null)
                    NodeDropping += OnNodeDropping;
                nodeDrop += value;
            }
            remove
            {
                nodeDrop -= value;
                if (nodeDrop == null)
                    NodeDropping -= OnNodeDropping;
            }
        }

        /// <summary>
        /// A node is dragged over the tree (its DropFeedback); a handler that sets messageResult refuses the drop.
        /// </summary>
        public event EventHandler<ActionNodeDropEventArgs> NodeDragOver
        {
            add
            {
                if (nodeDragOver == null)
                    DropFeedback += OnDropFeedback;
                nodeDragOver += value;
            }
            remove
            {
                nodeDragOver -= value;
                if (nodeDragOver == null)
                    DropFeedback -= OnDropFeedback;
            }
        }

        private void OnNodeDropping(object sender, NodeEventArgs2 e)
        {
            ActionNodeDropEventArgs args = new ActionNodeDropEventArgs { target = e.DraggedNode, dragNodeIndex = e.NewIndex };
            nodeDrop?.Invoke(this, args);
            if (args.messageResult)
                e.Cancel = true;
        }

        private void OnDropFeedback(object sender, NodeEventArgs2 e)
        {
            ActionNodeDropEventArgs args = new ActionNodeDropEventArgs { target = e.DraggedNode, dragNodeIndex = e.NewIndex };
            nodeDragOver?.Invoke(this, args);
            e.Cancel = args.messageResult;
        }
    }
}
