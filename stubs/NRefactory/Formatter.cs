// Stand-in for the syntax tree library's C# printer (see TextLocation.cs): writes a tree (a parsed script after the
// debugger or profiler inserted its calls, 018 App/Scripting/ScriptModule.cs) back as C# source. The parts kept as
// written (SourceText: member and type heads, verbatim nodes, expressions) are written unchanged; the rest is written
// from the nodes, one statement a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Visuals;

namespace CodeFormatting
{
    public class Formatter
    {
        private readonly StringBuilder output = new StringBuilder();
        private int indent;

        /// <summary>The source written by the last Execute.</summary>
        public string FormattedSource
        {
            get { return output.ToString(); }
        }

        public object Execute(IVisualNode node, object data)
        {
            output.Length = 0;
            indent = 0;
            WriteNode(node);
            return data;
        }

        private void Line(string text)
        {
            output.Append(' ', indent * 4).Append(text).Append(Environment.NewLine);
        }

        private void WriteNode(IVisualNode node)
        {
            if (node == null)
                return;
            if (node is CompilationUnit)
            {
                foreach (IVisualNode child in node.Children)
                    WriteNode(child);
            }
            else if (node is NamespaceBlock)
            {
                Line("namespace " + ((NamespaceBlock)node).Name);
                WriteBody(node.Children);
            }
            else if (node is TypeDeclaration)
            {
                TypeDeclaration type = (TypeDeclaration)node;
                Line(Head(type.SourceText) ?? (type.Type.ToString().ToLowerInvariant() + " " + type.Name));
                WriteBody(node.Children);
            }
            else if (node is MethodLikeMember)
            {
                MethodLikeMember method = (MethodLikeMember)node;
                string head = Head(method.SourceText);
                if (head == null)
                {
                    MethodDeclaration declaration = method as MethodDeclaration;
                    head = (declaration != null && declaration.TypeReference != null ? TypeName(declaration.TypeReference) + " " : "")
                        + method.Name + "(" + Parameters(method.Parameters) + ")";
                }
                Line(head);
                WriteStatement(method.Body);
            }
            else if (node is Statement)
            {
                WriteStatement((Statement)node);
            }
            else
            {
                Line(node is AbstractNode ? ((AbstractNode)node).SourceText : node.ToString());
            }
        }

        /// <summary>A head as written, without the blanks before the opening brace.</summary>
        private static string Head(string text)
        {
            return text == null ? null : text.TrimEnd();
        }

        private void WriteBody(IEnumerable<IVisualNode> children)
        {
            Line("{");
            indent++;
            foreach (IVisualNode child in children)
                WriteNode(child);
            indent--;
            Line("}");
        }

        private void WriteEmbedded(Statement statement)
        {
            if (statement is BlockStatement && !(statement is SwitchSection))
            {
                WriteStatement(statement);
                return;
            }
            indent++;
            WriteStatement(statement);
            indent--;
        }

        private void WriteStatement(Statement statement)
        {
            if (statement == null)
            {
                Line(";");
                return;
            }
            if (statement is VerbatimStatement)
            {
                Line(statement.SourceText);
            }
            else if (statement is SwitchSection)
            {
                SwitchSection section = (SwitchSection)statement;
                foreach (Expression label in section.SwitchLabels)
                    Line(Expr(label));
                indent++;
                foreach (IVisualNode child in section.Children)
                    WriteNode(child);
                indent--;
            }
            else if (statement is BlockStatement)
            {
                WriteBody(statement.Children);
            }
            else if (statement is ExpressionStatement)
            {
                Expression expression = ((ExpressionStatement)statement).Expression;
                Line(expression is EmptyExpression || expression.IsNull ? ";" : Expr(expression) + ";");
            }
            else if (statement is LocalVariableDeclaration)
            {
                Line(Declaration((LocalVariableDeclaration)statement) + ";");
            }
            else if (statement is IfElseStatement)
            {
                IfElseStatement ifElse = (IfElseStatement)statement;
                Line("if (" + Expr(ifElse.Condition) + ")");
                WriteBranch(ifElse.TrueStatement);
                foreach (ElseIfSection section in ifElse.ElseIfSections)
                {
                    Line("else if (" + Expr(section.Condition) + ")");
                    WriteEmbedded(section.EmbeddedStatement);
                }
                if (ifElse.FalseStatement.Count > 0)
                {
                    Line("else");
                    WriteBranch(ifElse.FalseStatement);
                }
            }
            else if (statement is ForStatement)
            {
                ForStatement loop = (ForStatement)statement;
                var initializers = new List<string>();
                foreach (Statement initializer in loop.Initializers)
                {
                    if (initializer is LocalVariableDeclaration)
                        initializers.Add(Declaration((LocalVariableDeclaration)initializer));
                    else if (initializer is ExpressionStatement)
                        initializers.Add(Expr(((ExpressionStatement)initializer).Expression));
                }
                var iterators = new List<string>();
                foreach (Statement iterator in loop.Iterator)
                {
                    if (iterator is ExpressionStatement)
                        iterators.Add(Expr(((ExpressionStatement)iterator).Expression));
                }
                Line("for (" + string.Join(", ", initializers) + "; " + Expr(loop.Condition) + "; " + string.Join(", ", iterators) + ")");
                WriteEmbedded(loop.EmbeddedStatement);
            }
            else if (statement is ForeachStatement)
            {
                ForeachStatement loop = (ForeachStatement)statement;
                Line("foreach (" + TypeName(loop.TypeReference) + " " + loop.VariableName + " in " + Expr(loop.Expression) + ")");
                WriteEmbedded(loop.EmbeddedStatement);
            }
            else if (statement is DoLoopStatement)
            {
                DoLoopStatement loop = (DoLoopStatement)statement;
                if (loop.TestAtEnd)
                {
                    Line("do");
                    WriteEmbedded(loop.EmbeddedStatement);
                    Line("while (" + Expr(loop.Condition) + ");");
                }
                else
                {
                    Line("while (" + Expr(loop.Condition) + ")");
                    WriteEmbedded(loop.EmbeddedStatement);
                }
            }
            else if (statement is SwitchStatement)
            {
                SwitchStatement switchStatement = (SwitchStatement)statement;
                Line("switch (" + Expr(switchStatement.SwitchExpression) + ")");
                WriteBody(switchStatement.Children);
            }
            else if (statement is ReturnStatement)
            {
                Expression value = ((ReturnStatement)statement).Expression;
                Line(value.IsNull ? "return;" : "return " + Expr(value) + ";");
            }
            else if (statement is ThrowStatement)
            {
                Expression value = ((ThrowStatement)statement).Expression;
                Line(value.IsNull ? "throw;" : "throw " + Expr(value) + ";");
            }
            else if (statement is BreakStatement)
            {
                Line("break;");
            }
            else
            {
                Line(statement.SourceText ?? ";");
            }
        }

        /// <summary>An if's branch: one statement (a block, or one indented statement).</summary>
        private void WriteBranch(List<Statement> statements)
        {
            if (statements.Count == 1)
            {
                WriteEmbedded(statements[0]);
                return;
            }
            Line("{");
            indent++;
            foreach (Statement statement in statements)
                WriteStatement(statement);
            indent--;
            Line("}");
        }

        private string Declaration(LocalVariableDeclaration declaration)
        {
            var variables = new List<string>();
            foreach (VariableDeclaration variable in declaration.Variables)
                variables.Add(variable.Initializer.IsNull ? variable.Name : variable.Name + " = " + Expr(variable.Initializer));
            string modifier = (declaration.Modifier & VisualFlags.Const) != 0 ? "const " : "";
            TypeReference type = declaration.TypeReference;
            if (type == null && declaration.Variables.Count > 0)
                type = declaration.Variables[0].TypeReference;
            return modifier + TypeName(type) + " " + string.Join(", ", variables);
        }

        private static string TypeName(TypeReference type)
        {
            return type == null ? "var" : type.ToString();
        }

        private string Parameters(List<ParameterDeclaration> parameters)
        {
            var written = new List<string>();
            foreach (ParameterDeclaration parameter in parameters)
            {
                string modifier = (parameter.ParamModifier & VisualOptions.Ref) != 0 ? "ref "
                    : (parameter.ParamModifier & VisualOptions.Out) != 0 ? "out " : "";
                written.Add(modifier + TypeName(parameter.TypeReference) + " " + parameter.ParameterName);
            }
            return string.Join(", ", written);
        }

        private string Expr(Expression expression)
        {
            if (expression == null || expression.IsNull)
                return "";
            if (expression is VerbatimExpression)
                return expression.SourceText;
            if (expression is PrimitiveExpression)
                return Literal(((PrimitiveExpression)expression).Value);
            if (expression is Identifier)
                return ((Identifier)expression).Name;
            if (expression is InvocationExpression)
            {
                InvocationExpression invocation = (InvocationExpression)expression;
                var arguments = new List<string>();
                foreach (Expression argument in invocation.Arguments)
                    arguments.Add(Expr(argument));
                return Expr(invocation.TargetObject) + "(" + string.Join(", ", arguments) + ")";
            }
            if (expression is AssignmentExpression)
            {
                AssignmentExpression assignment = (AssignmentExpression)expression;
                return Expr(assignment.Left) + " = " + Expr(assignment.Right);
            }
            if (expression is SetterValue)
            {
                SetterValue cast = (SetterValue)expression;
                if (cast.CastType == VisualModeA.SafeIgnoreError)
                    return "(" + Expr(cast.Expression) + " as " + TypeName(cast.CastTo) + ")";
                return "((" + TypeName(cast.CastTo) + ")" + Expr(cast.Expression) + ")";
            }
            if (expression is AccessorDeclaration)
            {
                AccessorDeclaration method = (AccessorDeclaration)expression;
                var saved = output.ToString();
                int savedIndent = indent;
                output.Length = 0;
                indent = 0;
                WriteStatement(method.Body ?? new BlockStatement());
                string body = string.Join(" ", Array.ConvertAll(output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries), part => part.Trim()));
                output.Length = 0;
                output.Append(saved);
                indent = savedIndent;
                return "delegate(" + Parameters(method.Parameters) + ") " + body;
            }
            if (expression is EmptyExpression)
                return "";
            return expression.SourceText ?? "";
        }

        private static string Literal(object value)
        {
            if (value == null)
                return "null";
            if (value is bool)
                return (bool)value ? "true" : "false";
            if (value is string)
                return Quote((string)value, '"');
            if (value is char)
                return Quote(value.ToString(), '\'');
            if (value is long)
                return ((long)value).ToString(CultureInfo.InvariantCulture) + "L";
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture) + "D";
            if (value is float)
                return ((float)value).ToString("R", CultureInfo.InvariantCulture) + "F";
            if (value is decimal)
                return ((decimal)value).ToString(CultureInfo.InvariantCulture) + "M";
            IFormattable number = value as IFormattable;
            return number != null ? number.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        private static string Quote(string text, char quote)
        {
            var builder = new StringBuilder();
            builder.Append(quote);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': builder.Append("\\\\"); break;
                    case '\0': builder.Append("\\0"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    case '"': builder.Append(quote == '"' ? "\\\"" : "\""); break;
                    case '\'': builder.Append(quote == '\'' ? "\\'" : "'"); break;
                    default:
                        if (char.IsControl(c))
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            builder.Append(c);
                        break;
                }
            }
            builder.Append(quote);
            return builder.ToString();
        }
    }
}
