using System;
using System.Drawing;
using App.Trees;

namespace App.ConnectionSetup
{
    /// <summary>
    /// A connection node's own remove button in the connection manager's tree (the node tree's
    /// NodeButton): a click hands the action the removal of that node, still to be confirmed by the
    /// user (RemoveNodeEventArgs with Confirm set). The screen sets its image, the image under the
    /// mouse and the action.
    /// </summary>
    internal class RemoveNodeButton : NodeButton
    {
        private Image normalImage;
        private Image hoverImage;

        public RemoveNodeButton()
            : base(null)
        {
            Click += OnClick;
        }

        /// <summary>The button's image.</summary>
        public Image NormalImage
        {
            get { return normalImage; }
            set
            {
                normalImage = value;
                Image = value;
            }
        }

        /// <summary>The image for the mouse over the button; the node tree draws a button's Image only, so it is kept, not drawn.</summary>
        public Image HoverImage
        {
            get { return hoverImage; }
            set { hoverImage = value; }
        }

        /// <summary>What removes the node: called with a RemoveNodeEventArgs of the node.</summary>
        public Action<object> RemoveAction { get; set; }

        private void OnClick(object sender, NodeButtonEventArgs e)
        {
            App.Trees.FunctionNode node = e.Node as App.Trees.FunctionNode;
            Action<object> action = RemoveAction;
            if (node != null && action != null)
            {
                action(new RemoveNodeEventArgs(node, true));
            }
        }
    }
}
