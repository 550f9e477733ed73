using System.Drawing;
using System.Windows.Forms;

namespace App.Trees
{
    /// <summary>
    /// A node of the program's node trees (NodeTree: the account lookup's tree, the function and script lookups, the
    /// info-bar settings): its text and images, its children, its check box and the object it stands for. The tree
    /// lays it out and keeps where it drew its parts (Bounds, TextBounds ...).
    /// </summary>
    public class FunctionNode
    {
        private string key;

        // Where the tree drew the node, its text, its expander, its check box and its item count.
        public Rectangle Bounds;
        public Rectangle TextBounds;
        public Rectangle ExpanderBounds;
        public Rectangle CheckBoxBounds;
        public Rectangle CountBounds;

        public FunctionNode()
            : this(string.Empty)
        {
        }

        public FunctionNode(string text)
        {
            Text = text;
            Children = new NodeCollection<FunctionNode>();
            Visible = true;
        }

        public string Text { get; set; }

        /// <summary>The node's key in the tree's saved expanded states (its text unless set).</summary>
        public string Key
        {
            get { return key ?? Text; }
            set { key = value; }
        }

        public string ToolTip { get; set; }

        public NodeCollection<FunctionNode> Children { get; private set; }

        public NodeCollection<FunctionNode> Nodes
        {
            get { return Children; }
        }

        public NodeCollection<FunctionNode> childNodes
        {
            get { return Children; }
        }

        public bool HasChildren
        {
            get { return Children.Count > 0; }
        }

        public bool IsParentNode
        {
            get { return HasChildren; }
        }

        /// <summary>Some child is shown (the tree works it out as it flattens the nodes).</summary>
        public bool HasVisibleChildren { get; set; }

        /// <summary>The depth of the node (the tree sets it as it flattens the nodes).</summary>
        public int Level { get; set; }

        public bool Visible { get; set; }

        public bool Collapsed { get; set; }

        public bool Expanded
        {
            get { return !Collapsed; }
            set { Collapsed = !value; }
        }

        public bool Selected { get; set; }

        public bool HideExpander { get; set; }

        public bool AlwaysShowExpander { get; set; }

        /// <summary>The node has a check box.</summary>
        public bool Checkable { get; set; }

        public bool CanCheck
        {
            get { return Checkable; }
            set { Checkable = value; }
        }

        public CheckState CheckState { get; set; }

        public bool IsChecked
        {
            get { return CheckState == CheckState.Checked; }
            set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        public Font Font { get; set; }

        public Brush ForeBrush { get; set; }

        public Image Image { get; set; }

        public Image SelectedImage { get; set; }

        public Image Icon
        {
            get { return Image; }
            set { Image = value; }
        }

        public Image SelectedIcon
        {
            get { return SelectedImage; }
            set { SelectedImage = value; }
        }

        /// <summary>The node shows a count after its text.</summary>
        public bool ShowItemCount { get; set; }

        public int ItemCount { get; set; }

        public NodeButton Button { get; set; }

        /// <summary>The object the node stands for (an account, a script, an info-bar item ...).</summary>
        public object Object { get; set; }

        public object Data
        {
            get { return Object; }
            set { Object = value; }
        }

        public object Value
        {
            get { return Object; }
            set { Object = value; }
        }

        public string LocalizedTextRepresentation
        {
            get { return Text; }
        }

        public Rectangle TreeView_Rectangle
        {
            get { return Bounds; }
        }

        public Rectangle NodeBounds
        {
            get { return Bounds; }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
