// Stand-in for the syntax tree library's expressions (see TextLocation.cs). The program's names are kept:
// Identifier is a name used as an expression, SetterValue a cast, AccessorDeclaration an anonymous method
// (delegate (params) { body }) passed as an argument.
using System.Collections.Generic;
using Trading.Parser;

namespace Visuals
{
    public abstract class Expression : AbstractNode, IVisualNull
    {
        /// <summary>The absent expression (a declarator without initializer, a for without condition).</summary>
        public static readonly Expression Null = new NullExpression();

        public virtual bool IsNull
        {
            get { return false; }
        }

        private sealed class NullExpression : Expression
        {
            public override bool IsNull
            {
                get { return true; }
            }

            public override object AcceptVisitor(IAstVisitor visitor, object data)
            {
                return null;
            }
        }
    }

    /// <summary>A literal: a number, a string, a char, a bool or null.</summary>
    public class PrimitiveExpression : Expression
    {
        public PrimitiveExpression(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitPrimitiveExpression(this, data);
        }
    }

    /// <summary>A name used as an expression: a local, a parameter, a member, or a dotted static member path.</summary>
    public class Identifier : Expression
    {
        public Identifier(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitIdentifier(this, data);
        }
    }

    /// <summary>A call: the target (the method's name or member access) and the arguments in order.</summary>
    public class InvocationExpression : Expression
    {
        private Expression targetObject;
        private readonly List<Expression> arguments;

        public InvocationExpression(Expression targetObject)
            : this(targetObject, new List<Expression>())
        {
        }

        public InvocationExpression(Expression targetObject, List<Expression> arguments)
        {
            TargetObject = targetObject;
            this.arguments = AdoptAll(arguments ?? new List<Expression>());
        }

        public Expression TargetObject
        {
            get { return targetObject; }
            set { targetObject = Adopt(value ?? Expression.Null); }
        }

        public List<Expression> Arguments
        {
            get { return arguments; }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitInvocationExpression(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield return targetObject;
            foreach (Expression argument in arguments)
                yield return argument;
        }
    }

    /// <summary>An assignment (=, +=, ...; the operator kind is the program's VisualStyleA).</summary>
    public class AssignmentExpression : Expression
    {
        private Expression left;
        private Expression right;

        public AssignmentExpression(Expression left, VisualStyleA op, Expression right)
        {
            Left = left;
            Op = op;
            Right = right;
        }

        public Expression Left
        {
            get { return left; }
            set { left = Adopt(value ?? Expression.Null); }
        }

        public VisualStyleA Op { get; set; }

        public Expression Right
        {
            get { return right; }
            set { right = Adopt(value ?? Expression.Null); }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitAssignmentExpression(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield return left;
            yield return right;
        }
    }

    /// <summary>A cast of an expression to a type (the cast kind, (T)x or x as T, is the program's VisualModeA).</summary>
    public class SetterValue : Expression
    {
        private Expression expression;

        public SetterValue(TypeReference castTo, Expression expression, VisualModeA castType)
        {
            CastTo = castTo;
            Expression = expression;
            CastType = castType;
        }

        public TypeReference CastTo { get; set; }

        public Expression Expression
        {
            get { return expression; }
            set { expression = Adopt(value ?? Expression.Null); }
        }

        public VisualModeA CastType { get; set; }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitSetterValue(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield return expression;
        }
    }

    /// <summary>
    /// An anonymous method used as an argument: its parameters and body. The two renderings that build it call the
    /// body Body and Block.
    /// </summary>
    public class AccessorDeclaration : Expression
    {
        private readonly List<ParameterDeclaration> parameters = new List<ParameterDeclaration>();
        private BlockStatement body;

        public List<ParameterDeclaration> Parameters
        {
            get { return parameters; }
        }

        public BlockStatement Body
        {
            get { return body; }
            set { body = Adopt(value); }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitAccessorDeclaration(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            foreach (ParameterDeclaration parameter in parameters)
                yield return parameter;
            yield return body;
        }
    }

    /// <summary>An expression that writes nothing (a placeholder statement's expression).</summary>
    public class EmptyExpression : Expression
    {
        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitEmptyExpression(this, data);
        }
    }
}
