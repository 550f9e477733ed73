// Stand-in for the syntax tree library's node base (see TextLocation.cs): a node of a parsed script with its
// parent, its child nodes in source order (the statements of a block, the members of a type), its source span,
// and the double dispatch to a visitor. Nodes held in properties (a condition, an embedded statement, an
// initializer) take the node that holds them as parent when they are set; nodes put into a list (Children, a for's
// Initializers, an if's TrueStatement ...) get their parent from whoever builds the tree (AddChild sets it).
using System.Collections.Generic;
using Trading.Parser;

namespace Visuals
{
    public abstract class AbstractNode : IVisualNode
    {
        private readonly List<IVisualNode> children = new List<IVisualNode>();

        public IVisualNode Parent { get; set; }

        public List<IVisualNode> Children
        {
            get { return children; }
        }

        public TextLocation StartLocation { get; set; }

        public TextLocation EndLocation { get; set; }

        public object UserData { get; set; }

        /// <summary>
        /// What the tree keeps of the parsed source as written, for the parts it does not model: a member's or
        /// type's head (up to its opening brace), or the whole text of a node kept as written (see Verbatim.cs).
        /// Null for the nodes made in code.
        /// </summary>
        public string SourceText { get; set; }

        /// <summary>Adds a child at the end and makes this node its parent.</summary>
        public void AddChild(IVisualNode childNode)
        {
            if (childNode == null)
                return;
            childNode.Parent = this;
            children.Add(childNode);
        }

        /// <summary>
        /// Visits the nodes under this one: those held in properties first (in source order), then the child list.
        /// The list is copied first, so a visitor may insert nodes while it walks.
        /// </summary>
        public object AcceptChildren(IAstVisitor visitor, object data)
        {
            foreach (IVisualNode node in GetPropertyNodes())
            {
                if (node != null)
                    node.AcceptVisitor(visitor, data);
            }
            foreach (IVisualNode node in children.ToArray())
            {
                if (node != null)
                    node.AcceptVisitor(visitor, data);
            }
            return data;
        }

        public abstract object AcceptVisitor(IAstVisitor visitor, object data);

        /// <summary>The nodes this node holds in properties rather than in Children (none by default).</summary>
        protected virtual IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield break;
        }

        /// <summary>Makes this node the parent of a node set into one of its properties, and returns it.</summary>
        protected T Adopt<T>(T node) where T : class, IVisualNode
        {
            // The shared Null node keeps no parent.
            if (node != null && !(node is IVisualNull absent && absent.IsNull))
                node.Parent = this;
            return node;
        }

        /// <summary>Makes this node the parent of every node of a list held in one of its properties.</summary>
        protected List<T> AdoptAll<T>(List<T> nodes) where T : class, IVisualNode
        {
            foreach (T node in nodes)
                Adopt(node);
            return nodes;
        }
    }
}
