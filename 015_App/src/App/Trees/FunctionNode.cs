using System.Drawing;
using System.Windows.Forms;

namespace App.Trees
{
    /// <summary>
    /// A node of the program's node trees (NodeTree: the account lookup's tree, the function and script lookups, the
    /// info-bar settings): its text and images, its children, its check box and the object it stands for. The tree
    /// lays it out and keeps where it drew its parts (Bounds, TextBounds ...).
    /// </summary>
    public partial class FunctionNode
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

        /// <summary>The file or folder the node stands for (the script explorer's nodes).</summary>
        public string FullPath { get; set; }

        public NodeCollection<FunctionNode> Children { get; private set; }

        public bool HasChildren
        {
            get { return Children.Count > 0; }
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

        /// <summary>The node is shown with its picture (the toolbar customizer sets it for commands that have one); held - the tree draws a node's Image whenever it has one.</summary>
        public bool Preview { get; set; }

        /// <summary>The node shows a count after its text.</summary>
        public bool ShowItemCount { get; set; }

        public int ItemCount { get; set; }

        public NodeButton Button { get; set; }

        private NodeImageSet buttonImages;

        /// <summary>The node's button as images and a click action (null: no button): sets Button, as the instrument
        /// tree's nodes do (the info bar settings tree gives each node its delete button so).</summary>
        public NodeImageSet ImageSet
        {
            get { return buttonImages; }
            set
            {
                buttonImages = value;
                if (value == null)
                {
                    Button = null;
                    return;
                }
                NodeButton button = new NodeButton(value.Image) { HoverImage = value.HoverImage };
                button.Click += (sender, args) => value.Click?.Invoke(args);
                Button = button;
            }
        }

        /// <summary>The node's hover action buttons as the tree drew them (none unless the tree gives the node some).</summary>
        public NodeGraphics BoundNodeGraphics { get; set; }

        /// <summary>The object the node stands for (an account, a script, an info-bar item ...).</summary>
        public object Object { get; set; }

        /// <summary>What the tree keeps with the node besides the object it stands for (a connection, a marker ...).</summary>
        public object Tag { get; set; }

        /// <summary>The image drawn for the node while it is checked (Image while it is not).</summary>
        public Image CheckedImage { get; set; }

        /// <summary>A second icon after the text (e.g. the logged-in user's mark) and its colour.</summary>
        public Image IconAlt { get; set; }

        public Brush IconAltBrush { get; set; }

        /// <summary>The node's children are being loaded.</summary>
        public bool IsBusy { get; set; }

        /// <summary>The node is counted in its parent's item count.</summary>
        public bool Countable { get; set; } = true;

        /// <summary>The node is a group (a folder) of other nodes rather than an item.</summary>
        public bool IsFolder { get; set; }

        /// <summary>The user may rename the node.</summary>
        public bool Editable { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
