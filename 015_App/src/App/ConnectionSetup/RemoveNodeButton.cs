using System;
using System.Drawing;
using App.Trees;

namespace App.ConnectionSetup
{
    /// <summary>
    /// A connection node's own remove button in the connection manager's tree (the node tree's
    /// NodeButton): a click hands the action the removal of that node, still to be confirmed by the
    /// user (RemoveNodeEventArgs with Confirm set). Its members keep the hashed names the screen
    /// sets them by: the image, the image under the mouse and the action.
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
        public Image __n0ba4c84f785259f89a68473d
        {
            get { return normalImage; }
            set
            {
                normalImage = value;
                Image = value;
            }
        }

        /// <summary>The image for the mouse over the button; the node tree draws a button's Image only, so it is kept, not drawn.</summary>
        public Image __n3616959b164a22cb0e160b06
        {
            get { return hoverImage; }
            set { hoverImage = value; }
        }

        /// <summary>What removes the node: called with a RemoveNodeEventArgs of the node.</summary>
        public Action<object> __n9c7f29816ed8c7568ad47761 { get; set; }

        private void OnClick(object sender, NodeButtonEventArgs e)
        {
            App.Trees.FunctionNode node = e.Node as App.Trees.FunctionNode;
            Action<object> action = __n9c7f29816ed8c7568ad47761;
            if (node != null && action != null)
            {
                action(new RemoveNodeEventArgs(node, true));
            }
        }
    }
}
