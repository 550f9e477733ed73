// Stand-in for the syntax tree library (see TextLocation.cs): the parts of a parsed script that this tree does not
// model (usings, fields, properties, events, enums, the statements and expressions other than those in
// Statements.cs and Expressions.cs) are kept as written: a node holding its source text (SourceText), which the
// formatter writes back unchanged. Visitors do not look into them.
using Trading.Parser;

namespace Visuals
{
    /// <summary>A using, an attribute or a member (field, property, event, enum ...) kept as written.</summary>
    public class VerbatimMember : AbstractNode
    {
        public VerbatimMember(string text)
        {
            SourceText = text;
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return data;
        }
    }

    /// <summary>A statement kept as written (try, using, lock, continue, goto, yield ...).</summary>
    public class VerbatimStatement : Statement
    {
        public VerbatimStatement(string text)
        {
            SourceText = text;
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return data;
        }
    }

    /// <summary>An expression kept as written (or a switch label, with its colon).</summary>
    public class VerbatimExpression : Expression
    {
        public VerbatimExpression(string text)
        {
            SourceText = text;
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return data;
        }
    }
}
