// Stand-in for the syntax tree library's C# parser (see TextLocation.cs), used by the script module to make the
// debug/profiler copy of a script (018 App/Scripting/ScriptModule.cs: ParserFactory.CreateParser(file, encoding),
// Parse(), CompilationUnit). The parsing is handed on to Roslyn (Microsoft.CodeAnalysis.CSharp); its tree is
// turned into this stand-in's nodes: namespaces, types, methods and constructors with their parameters, and in
// their bodies the statements the visitors rewrite (blocks, expression statements, local declarations, if, for,
// foreach, while/do, switch, return, throw, break). Everything else is kept as written (Verbatim.cs). Positions
// are one-based lines and columns, as the visitors pass them to the debugger.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using Visuals;
using RoslynStatement = Microsoft.CodeAnalysis.CSharp.Syntax.StatementSyntax;

namespace Trading.Parser
{
    /// <summary>A parser of one source: Parse() fills CompilationUnit.</summary>
    public interface IParser : IDisposable
    {
        CompilationUnit CompilationUnit { get; }

        void Parse();
    }

    public static class ParserFactory
    {
        /// <summary>A C# parser for the file, read with the given encoding.</summary>
        public static IParser CreateParser(string fileName, Encoding encoding)
        {
            return new CSharpSourceParser(File.ReadAllText(fileName, encoding ?? Encoding.Default));
        }
    }

    internal sealed class CSharpSourceParser : IParser
    {
        private string source;
        private SourceText text;

        public CSharpSourceParser(string source)
        {
            this.source = source;
        }

        public CompilationUnit CompilationUnit { get; private set; }

        public void Parse()
        {
            SyntaxTree tree = CSharpSyntaxTree.ParseText(source);
            text = tree.GetText();
            CompilationUnitSyntax root = (CompilationUnitSyntax)tree.GetRoot();
            var unit = new CompilationUnit();
            Locate(unit, root);
            // #define / #undef lines stand in the trivia of the first token; they are kept in front.
            foreach (SyntaxTrivia directive in root.DescendantTrivia().Where(t => t.IsKind(SyntaxKind.DefineDirectiveTrivia) || t.IsKind(SyntaxKind.UndefDirectiveTrivia)))
                unit.AddChild(new VerbatimMember(directive.ToString().Trim()));
            foreach (var node in root.Externs)
                unit.AddChild(Verbatim(node));
            foreach (var node in root.Usings)
                unit.AddChild(Verbatim(node));
            foreach (var node in root.AttributeLists)
                unit.AddChild(Verbatim(node));
            foreach (MemberDeclarationSyntax member in root.Members)
                unit.AddChild(ConvertMember(member));
            CompilationUnit = unit;
        }

        public void Dispose()
        {
            source = null;
            text = null;
        }

        private string Text(int start, int end)
        {
            return text.ToString(TextSpan.FromBounds(start, end));
        }

        private void Locate(AbstractNode node, SyntaxNode syntax)
        {
            FileLinePositionSpan span = syntax.GetLocation().GetLineSpan();
            node.StartLocation = new TextLocation(span.StartLinePosition.Line + 1, span.StartLinePosition.Character + 1);
            node.EndLocation = new TextLocation(span.EndLinePosition.Line + 1, span.EndLinePosition.Character + 1);
        }

        private VerbatimMember Verbatim(SyntaxNode syntax)
        {
            var node = new VerbatimMember(syntax.ToString());
            Locate(node, syntax);
            return node;
        }

        private T Located<T>(T node, SyntaxNode syntax) where T : AbstractNode
        {
            Locate(node, syntax);
            return node;
        }

        private AbstractNode ConvertMember(MemberDeclarationSyntax member)
        {
            var ns = member as BaseNamespaceDeclarationSyntax;
            if (ns != null)
            {
                var block = Located(new NamespaceBlock(ns.Name.ToString()), ns);
                foreach (var node in ns.Externs)
                    block.AddChild(Verbatim(node));
                foreach (var node in ns.Usings)
                    block.AddChild(Verbatim(node));
                foreach (MemberDeclarationSyntax inner in ns.Members)
                    block.AddChild(ConvertMember(inner));
                return block;
            }

            var type = member as TypeDeclarationSyntax;
            if (type != null && !type.OpenBraceToken.IsMissing && type.OpenBraceToken.Span.Length > 0)
            {
                ClassType kind = type is InterfaceDeclarationSyntax ? ClassType.Interface
                    : type is StructDeclarationSyntax ? ClassType.Struct : ClassType.Class;
                var declaration = Located(new TypeDeclaration(type.Identifier.ValueText, kind), type);
                declaration.Modifier = Modifiers(type.Modifiers);
                declaration.SourceText = Text(type.SpanStart, type.OpenBraceToken.SpanStart);
                if (type.BaseList != null)
                {
                    foreach (BaseTypeSyntax baseType in type.BaseList.Types)
                        declaration.BaseTypes.Add(Located(new TypeReference(baseType.Type.ToString()), baseType));
                }
                foreach (MemberDeclarationSyntax inner in type.Members)
                    declaration.AddChild(ConvertMember(inner));
                return declaration;
            }

            var method = member as MethodDeclarationSyntax;
            if (method != null && method.Body != null)
            {
                var declaration = Located(new MethodDeclaration(method.Identifier.ValueText), method);
                declaration.TypeReference = new TypeReference(method.ReturnType.ToString());
                FillMethod(declaration, method, method.ParameterList, method.Body);
                return declaration;
            }

            var constructor = member as ConstructorDeclarationSyntax;
            if (constructor != null && constructor.Body != null)
            {
                var declaration = Located(new ConstructorDeclaration(constructor.Identifier.ValueText), constructor);
                FillMethod(declaration, constructor, constructor.ParameterList, constructor.Body);
                return declaration;
            }

            return Verbatim(member);
        }

        private void FillMethod(MethodLikeMember declaration, BaseMethodDeclarationSyntax syntax, ParameterListSyntax parameters, BlockSyntax body)
        {
            declaration.Modifier = Modifiers(syntax.Modifiers);
            declaration.SourceText = Text(syntax.SpanStart, body.SpanStart);
            foreach (ParameterSyntax parameter in parameters.Parameters)
            {
                var declared = Located(new ParameterDeclaration(new TypeReference(parameter.Type == null ? "var" : parameter.Type.ToString()), parameter.Identifier.ValueText), parameter);
                foreach (SyntaxToken modifier in parameter.Modifiers)
                {
                    if (modifier.IsKind(SyntaxKind.OutKeyword))
                        declared.ParamModifier |= VisualOptions.Out;
                    else if (modifier.IsKind(SyntaxKind.RefKeyword))
                        declared.ParamModifier |= VisualOptions.Ref;
                }
                declared.Parent = declaration;
                declaration.Parameters.Add(declared);
            }
            declaration.Body = ConvertBlock(body);
        }

        private static VisualFlags Modifiers(SyntaxTokenList modifiers)
        {
            VisualFlags flags = VisualFlags.None;
            foreach (SyntaxToken modifier in modifiers)
            {
                if (modifier.IsKind(SyntaxKind.StaticKeyword))
                    flags |= VisualFlags.Static;
                else if (modifier.IsKind(SyntaxKind.ConstKeyword))
                    flags |= VisualFlags.Const;
            }
            return flags;
        }

        private BlockStatement ConvertBlock(BlockSyntax block)
        {
            var node = Located(new BlockStatement(), block);
            foreach (RoslynStatement statement in block.Statements)
                node.AddChild(ConvertStatement(statement));
            return node;
        }

        private Expression ConvertExpression(ExpressionSyntax expression)
        {
            if (expression == null)
                return Expression.Null;
            return Located(new VerbatimExpression(expression.ToString()), expression);
        }

        private Statement Embedded(RoslynStatement statement, AbstractNode parent)
        {
            Statement node = ConvertStatement(statement);
            node.Parent = parent;
            return node;
        }

        private Statement ConvertStatement(RoslynStatement statement)
        {
            switch (statement)
            {
                case BlockSyntax block:
                    return ConvertBlock(block);

                case ExpressionStatementSyntax expression:
                    return Located(new ExpressionStatement(ConvertExpression(expression.Expression)), statement);

                case LocalDeclarationStatementSyntax local when local.UsingKeyword.IsKind(SyntaxKind.None) && local.AwaitKeyword.IsKind(SyntaxKind.None):
                    {
                        LocalVariableDeclaration declaration = ConvertDeclaration(local.Declaration, statement);
                        declaration.Modifier = Modifiers(local.Modifiers);
                        return declaration;
                    }

                case IfStatementSyntax ifStatement:
                    {
                        var node = Located(new IfElseStatement(), statement);
                        node.Condition = ConvertExpression(ifStatement.Condition);
                        node.TrueStatement.Add(Embedded(ifStatement.Statement, node));
                        ElseClauseSyntax elseClause = ifStatement.Else;
                        // else if ... chains become the else-if sections; a last plain else the false branch.
                        while (elseClause != null)
                        {
                            var elseIf = elseClause.Statement as IfStatementSyntax;
                            if (elseIf == null)
                            {
                                node.FalseStatement.Add(Embedded(elseClause.Statement, node));
                                break;
                            }
                            var section = Located(new ElseIfSection(), elseIf);
                            section.Condition = ConvertExpression(elseIf.Condition);
                            section.EmbeddedStatement = ConvertStatement(elseIf.Statement);
                            section.Parent = node;
                            node.ElseIfSections.Add(section);
                            elseClause = elseIf.Else;
                        }
                        return node;
                    }

                case ForStatementSyntax forStatement:
                    {
                        var node = Located(new ForStatement(), statement);
                        if (forStatement.Declaration != null)
                        {
                            LocalVariableDeclaration declaration = ConvertDeclaration(forStatement.Declaration, forStatement.Declaration);
                            declaration.Parent = node;
                            node.Initializers.Add(declaration);
                        }
                        foreach (ExpressionSyntax initializer in forStatement.Initializers)
                            node.Initializers.Add(Adopted(Located(new ExpressionStatement(ConvertExpression(initializer)), initializer), node));
                        node.Condition = ConvertExpression(forStatement.Condition);
                        foreach (ExpressionSyntax incrementor in forStatement.Incrementors)
                            node.Iterator.Add(Adopted(Located(new ExpressionStatement(ConvertExpression(incrementor)), incrementor), node));
                        node.EmbeddedStatement = ConvertStatement(forStatement.Statement);
                        return node;
                    }

                case ForEachStatementSyntax forEach when forEach.AwaitKeyword.IsKind(SyntaxKind.None):
                    {
                        var node = Located(new ForeachStatement(), statement);
                        node.TypeReference = new TypeReference(forEach.Type.ToString());
                        node.VariableName = forEach.Identifier.ValueText;
                        node.Expression = ConvertExpression(forEach.Expression);
                        node.EmbeddedStatement = ConvertStatement(forEach.Statement);
                        return node;
                    }

                case WhileStatementSyntax whileStatement:
                    {
                        var node = Located(new DoLoopStatement(), statement);
                        node.Condition = ConvertExpression(whileStatement.Condition);
                        node.EmbeddedStatement = ConvertStatement(whileStatement.Statement);
                        return node;
                    }

                case DoStatementSyntax doStatement:
                    {
                        var node = Located(new DoLoopStatement(), statement);
                        node.TestAtEnd = true;
                        node.Condition = ConvertExpression(doStatement.Condition);
                        node.EmbeddedStatement = ConvertStatement(doStatement.Statement);
                        return node;
                    }

                case SwitchStatementSyntax switchStatement:
                    {
                        var node = Located(new SwitchStatement(), statement);
                        node.SwitchExpression = ConvertExpression(switchStatement.Expression);
                        foreach (SwitchSectionSyntax section in switchStatement.Sections)
                        {
                            var converted = Located(new SwitchSection(), section);
                            foreach (SwitchLabelSyntax label in section.Labels)
                            {
                                var labelNode = Located(new VerbatimExpression(label.ToString()), label);
                                labelNode.Parent = converted;
                                converted.SwitchLabels.Add(labelNode);
                            }
                            foreach (RoslynStatement inner in section.Statements)
                                converted.AddChild(ConvertStatement(inner));
                            node.AddChild(converted);
                        }
                        return node;
                    }

                case ReturnStatementSyntax returnStatement:
                    return Located(new ReturnStatement(ConvertExpression(returnStatement.Expression)), statement);

                case ThrowStatementSyntax throwStatement:
                    return Located(new ThrowStatement(ConvertExpression(throwStatement.Expression)), statement);

                case BreakStatementSyntax _:
                    return Located(new BreakStatement(), statement);

                default:
                    return Located(new VerbatimStatement(statement.ToString()), statement);
            }
        }

        private static Statement Adopted(Statement node, AbstractNode parent)
        {
            node.Parent = parent;
            return node;
        }

        private LocalVariableDeclaration ConvertDeclaration(VariableDeclarationSyntax declaration, SyntaxNode statement)
        {
            var typeReference = new TypeReference(declaration.Type.ToString());
            var node = Located(new LocalVariableDeclaration(typeReference), statement);
            foreach (VariableDeclaratorSyntax variable in declaration.Variables)
            {
                var declared = Located(new VariableDeclaration(variable.Identifier.ValueText,
                    variable.Initializer == null ? Expression.Null : ConvertExpression(variable.Initializer.Value), typeReference), variable);
                declared.Parent = node;
                node.Variables.Add(declared);
            }
            return node;
        }
    }
}
