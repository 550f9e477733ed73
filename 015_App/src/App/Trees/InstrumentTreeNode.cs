using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace App.Trees
{
    /// <summary>
    /// A node of the instrument trees (App.Trees.QuickTree: the symbol lookup, the instrument defaults): a title (the
    /// symbol or a group), a description and an exchange, its children, its check box and the object it stands for
    /// (Tag). The tree lays it out and keeps where it drew its parts (r, r_title, r_description ...).
    /// </summary>
    public class InstrumentTreeNode
    {
        /// <summary>The shadow drawn under a node's status image.</summary>
        public static Image StatusImageShadow;

        // Where the tree drew the node, its texts and its buttons (set as the tree lays the nodes out).
        public Rectangle r;
        public Rectangle r_title;
        public Rectangle r_description;
        public Rectangle r_exchange;
        public Rectangle r_expandCollapseRect;
        public Rectangle r_expandCollapseImageButtonArea;
        public Rectangle r_auxiliaryItemImageArea;
        public Rectangle r_Additional_for_search_match;
        public Rectangle mainTitleExpandButtonArea;

        /// <summary>
        /// The node's height in the tree (the lookup's drop-down is as high as its rows): a row of 24 px, 35 px for a
        /// node whose description goes on a second line under its title.
        /// </summary>
        public int Height => isDescriptionOnSecondLine ? 35 : 24;

        /// <summary>The node's depth in the tree as drawn.</summary>
        public int realLevel;

        // What the tree worked out as it laid the node out.
        public bool isTitleOverhanging;
        public bool isExchangeTitleOverhanging;
        /// <summary>A node with a description shows it on a second line, under its title.</summary>
        public bool isDescriptionOnSecondLine => !string.IsNullOrEmpty(Description);
        public bool isOverhangingNodeDescription;
        public bool hasVisibledChilds;

        public InstrumentTreeNode(string title)
            : this(title, string.Empty, string.Empty)
        {
        }

        public InstrumentTreeNode(string title, string description)
            : this(title, description, string.Empty)
        {
        }

        public InstrumentTreeNode(string title, string description, string exchange)
        {
            Title = title;
            Description = description;
            Exchange = exchange;
            Childs = new List<InstrumentTreeNode>();
            isVisible = true;
            isCollapsed = true;
        }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Exchange { get; set; }

        /// <summary>A marker the lookup keeps on a node (e.g. which part loads when it is expanded).</summary>
        public string Name { get; set; }

        /// <summary>The key under which the tree remembers whether the node was collapsed (null: not remembered).</summary>
        public string lookupCollapseID { get; set; }

        /// <summary>The object the node stands for (an instrument, a group node ...).</summary>
        public object Tag { get; set; }

        /// <summary>A second object the lookup keeps with the node.</summary>
        public object SubTag1 { get; set; }

        public List<InstrumentTreeNode> Childs { get; private set; }

        private NodeImageSet buttonImages;

        /// <summary>The node's button as images and a click action (null: no button): sets MenuButton.</summary>
        public NodeImageSet ftd
        {
            get { return buttonImages; }
            set
            {
                buttonImages = value;
                if (value == null)
                {
                    MenuButton = null;
                    return;
                }
                NodeButton button = new NodeButton(value.Image) { HoverImage = value.HoverImage };
                button.Click += (sender, args) => value.Click?.Invoke(args);
                MenuButton = button;
            }
        }

        public bool HasChildNodes
        {
            get { return Childs.Count > 0; }
        }

        /// <summary>The number shown after the title (e.g. how many items the search found under it).</summary>
        public int ItemsCount { get; set; }

        /// <summary>The node's children are being loaded.</summary>
        public bool IsBusy { get; set; }

        public bool isCollapsed { get; set; }

        public bool isSelected { get; set; }

        public bool isVisible { get; set; }

        /// <summary>The node matches the text searched for.</summary>
        public bool IsForeSearchMatch { get; set; }

        public bool HasCheckbox { get; set; }

        public CheckState CheckState { get; set; }

        public bool IsChecked
        {
            get { return CheckState == CheckState.Checked; }
            set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        /// <summary>The image drawn before the title (the node's kind) and the one drawn at its status place.</summary>
        public Image auxiliaryItemImage { get; set; }

        public Image StatusImage { get; set; }

        /// <summary>The button of the node's menu (drawn on the selected node).</summary>
        public NodeButton MenuButton { get; set; }

        /// <summary>The name of the underlying (base) instrument a group node stands for.</summary>
        public string BaseName { get; set; }

        /// <summary>The flag of the instrument's country, drawn with the node.</summary>
        public Image FlagImage { get; set; }

        /// <summary>The small pictures of the instrument's categories by its country (the symbol lookup sets them beside
        /// FlagImage); held with the node.</summary>
        public System.Collections.Generic.List<Image> CategoryImages { get; set; }

        /// <summary>The node can be selected (group nodes of some lookups cannot).</summary>
        public bool Selectable { get; set; } = true;

        public bool IsExpanded
        {
            get { return !isCollapsed; }
            set { isCollapsed = !value; }
        }

        /// <summary>The node shows the number of its items after its title.</summary>
        public bool ShowInstrumentsCount { get; set; }

        public int ChildrenCount
        {
            get { return Childs.Count; }
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
