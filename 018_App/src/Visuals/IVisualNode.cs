/*
 * Contract of a tree node with a parent, children, start and end text locations and user data,
 * visited through IAstVisitor either on itself or on its children, each visit returning an object.
 */
using System.Collections.Generic;
using Trading.Parser;

namespace Visuals
{
    public interface IVisualNode
    {
        IVisualNode Parent { get; set; }

        List<IVisualNode> Children { get; }

        TextLocation StartLocation { get; set; }

        TextLocation EndLocation { get; set; }

        object UserData { get; set; }

        object AcceptChildren(IAstVisitor visitor, object data);

        object AcceptVisitor(IAstVisitor visitor, object data);
    }
}
