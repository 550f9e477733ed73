// Stand-in for the syntax tree library's statements (see TextLocation.cs). A block keeps its statements in
// Children; the other statements keep the nodes they hold in properties (TrueStatement, EmbeddedStatement ...).
using System.Collections.Generic;
using Trading.Parser;

namespace Visuals
{
    public abstract class Statement : AbstractNode
    {
    }

    /// <summary>{ ... }: its statements are its Children.</summary>
    public class BlockStatement : Statement
    {
        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitBlockStatement(this, data);
        }
    }

    /// <summary>An expression used as a statement (a call, an assignment).</summary>
    public class ExpressionStatement : Statement
    {
        private Expression expression;

        public ExpressionStatement(Expression expression)
        {
            Expression = expression;
        }

        public Expression Expression
        {
            get { return expression; }
            set { expression = Adopt(value ?? Expression.Null); }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitExpressionStatement(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield return expression;
        }
    }

    /// <summary>One declarator of a local variable or field declaration: its name, initializer and type.</summary>
    public class VariableDeclaration : AbstractNode
    {
        private Expression initializer = Expression.Null;

        public VariableDeclaration(string name)
            : this(name, Expression.Null, null)
        {
        }

        public VariableDeclaration(string name, Expression initializer, TypeReference typeReference)
        {
            Name = name;
            Initializer = initializer;
            TypeReference = typeReference;
        }

        public string Name { get; set; }

        public Expression Initializer
        {
            get { return initializer; }
            set { initializer = Adopt(value ?? Expression.Null); }
        }

        public TypeReference TypeReference { get; set; }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitVariableDeclaration(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield return initializer;
        }
    }

    /// <summary>A local variable declaration: the declared type, the modifiers (const) and the declarators.</summary>
    public class LocalVariableDeclaration : Statement
    {
        private readonly List<VariableDeclaration> variables = new List<VariableDeclaration>();

        public LocalVariableDeclaration(TypeReference typeReference)
        {
            TypeReference = typeReference;
        }

        /// <summary>A declaration of one variable, of the declarator's type.</summary>
        public LocalVariableDeclaration(VariableDeclaration declaration)
            : this(declaration == null ? null : declaration.TypeReference)
        {
            if (declaration != null)
                variables.Add(Adopt(declaration));
        }

        public TypeReference TypeReference { get; set; }

        public VisualFlags Modifier { get; set; }

        public List<VariableDeclaration> Variables
        {
            get { return variables; }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitLocalVariableDeclaration(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            foreach (VariableDeclaration variable in variables)
                yield return variable;
        }
    }

    /// <summary>if (Condition) TrueStatement [else if ...] [else FalseStatement].</summary>
    public class IfElseStatement : Statement
    {
        private Expression condition = Expression.Null;
        private readonly List<Statement> trueStatement = new List<Statement>();
        private readonly List<Statement> falseStatement = new List<Statement>();
        private readonly List<ElseIfSection> elseIfSections = new List<ElseIfSection>();

        public Expression Condition
        {
            get { return condition; }
            set { condition = Adopt(value ?? Expression.Null); }
        }

        public List<Statement> TrueStatement
        {
            get { return trueStatement; }
        }

        public List<Statement> FalseStatement
        {
            get { return falseStatement; }
        }

        public List<ElseIfSection> ElseIfSections
        {
            get { return elseIfSections; }
        }

        public bool HasElseIfSections
        {
            get { return elseIfSections.Count > 0; }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitIfElseStatement(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield return condition;
            foreach (Statement statement in trueStatement)
                yield return statement;
            foreach (ElseIfSection section in elseIfSections)
                yield return section;
            foreach (Statement statement in falseStatement)
                yield return statement;
        }
    }

    /// <summary>else if (Condition) EmbeddedStatement.</summary>
    public class ElseIfSection : Statement
    {
        private Expression condition = Expression.Null;
        private Statement embeddedStatement;

        public Expression Condition
        {
            get { return condition; }
            set { condition = Adopt(value ?? Expression.Null); }
        }

        public Statement EmbeddedStatement
        {
            get { return embeddedStatement; }
            set { embeddedStatement = Adopt(value); }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitElseIfSection(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield return condition;
            yield return embeddedStatement;
        }
    }

    /// <summary>for (Initializers; Condition; Iterator) EmbeddedStatement.</summary>
    public class ForStatement : Statement
    {
        private readonly List<Statement> initializers = new List<Statement>();
        private Expression condition = Expression.Null;
        private readonly List<Statement> iterator = new List<Statement>();
        private Statement embeddedStatement;

        public List<Statement> Initializers
        {
            get { return initializers; }
        }

        public Expression Condition
        {
            get { return condition; }
            set { condition = Adopt(value ?? Expression.Null); }
        }

        public List<Statement> Iterator
        {
            get { return iterator; }
        }

        public Statement EmbeddedStatement
        {
            get { return embeddedStatement; }
            set { embeddedStatement = Adopt(value); }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitForStatement(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            foreach (Statement statement in initializers)
                yield return statement;
            yield return condition;
            foreach (Statement statement in iterator)
                yield return statement;
            yield return embeddedStatement;
        }
    }

    /// <summary>foreach (TypeReference VariableName in Expression) EmbeddedStatement.</summary>
    public class ForeachStatement : Statement
    {
        private Expression expression = Expression.Null;
        private Statement embeddedStatement;

        public TypeReference TypeReference { get; set; }

        public string VariableName { get; set; }

        public Expression Expression
        {
            get { return expression; }
            set { expression = Adopt(value ?? Expression.Null); }
        }

        public Statement EmbeddedStatement
        {
            get { return embeddedStatement; }
            set { embeddedStatement = Adopt(value); }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitForeachStatement(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield return expression;
            yield return embeddedStatement;
        }
    }

    /// <summary>while (Condition) EmbeddedStatement, or do EmbeddedStatement while (Condition).</summary>
    public class DoLoopStatement : Statement
    {
        private Expression condition = Expression.Null;
        private Statement embeddedStatement;

        public Expression Condition
        {
            get { return condition; }
            set { condition = Adopt(value ?? Expression.Null); }
        }

        /// <summary>Whether the condition is tested after the body (do ... while).</summary>
        public bool TestAtEnd { get; set; }

        public Statement EmbeddedStatement
        {
            get { return embeddedStatement; }
            set { embeddedStatement = Adopt(value); }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitDoLoopStatement(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            if (!TestAtEnd)
                yield return condition;
            yield return embeddedStatement;
            if (TestAtEnd)
                yield return condition;
        }
    }

    /// <summary>switch (SwitchExpression) { sections }: the sections are its Children.</summary>
    public class SwitchStatement : Statement
    {
        private Expression switchExpression = Expression.Null;

        public Expression SwitchExpression
        {
            get { return switchExpression; }
            set { switchExpression = Adopt(value ?? Expression.Null); }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitSwitchStatement(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield return switchExpression;
        }
    }

    /// <summary>One switch section: its case labels, and its statements as its Children.</summary>
    public class SwitchSection : BlockStatement
    {
        private readonly List<Expression> labels = new List<Expression>();

        /// <summary>The case values (an absent expression stands for default:).</summary>
        public List<Expression> SwitchLabels
        {
            get { return labels; }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitSwitchSection(this, data);
        }
    }

    public class ReturnStatement : Statement
    {
        private Expression expression;

        public ReturnStatement(Expression expression)
        {
            Expression = expression;
        }

        public Expression Expression
        {
            get { return expression; }
            set { expression = Adopt(value ?? Expression.Null); }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitReturnStatement(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield return expression;
        }
    }

    public class ThrowStatement : Statement
    {
        private Expression expression;

        public ThrowStatement(Expression expression)
        {
            Expression = expression;
        }

        public Expression Expression
        {
            get { return expression; }
            set { expression = Adopt(value ?? Expression.Null); }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitThrowStatement(this, data);
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            yield return expression;
        }
    }

    public class BreakStatement : Statement
    {
        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitBreakStatement(this, data);
        }
    }
}
