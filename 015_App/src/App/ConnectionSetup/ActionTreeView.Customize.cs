using App.Trees;

namespace App.ConnectionSetup
{
    /// <summary>
    /// The toolbar customizer's settings of its two action trees: whether a group node (one with children) may
    /// be dragged (the current toolbar's tree allows it, the available actions' tree does not: a refused drag
    /// is cancelled while it is dragged over the tree and when dropped), and the designer's look settings
    /// (full-row selection, the height and free input of the tree's drop-down), kept as set.
    /// </summary>
    internal partial class ActionTreeView
    {
        private bool dragGroups = true;
        private bool groupDragCheckAttached;

        public bool DragGroups
        {
            get { return dragGroups; }
            set
            {
                dragGroups = value;
                if (!groupDragCheckAttached)
                {
                    NodeDropping += RefuseGroupDrag;
                    DropFeedback += RefuseGroupDrag;
                    groupDragCheckAttached = true;
                }
            }
        }

        public bool FullRowSelect { get; set; }

        public int BuiltinDropDownHeight { get; set; }

        public bool BuiltinDropDownAllowInput { get; set; }

        private void RefuseGroupDrag(object sender, NodeEventArgs2 e)
        {
            if (!dragGroups && e.DraggedNode != null && e.DraggedNode.HasChildren)
            {
                e.Cancel = true;
            }
        }
    }
}
