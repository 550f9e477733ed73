/*
 * Rewrites a parsed C# syntax tree so that chosen statements inside methods report when they start
 * and end. Visiting the tree fills one node list per statement kind. InstrumentStatements, called
 * afterwards, walks those lists and inserts calls to the OnStartStatement and OnEndStatement hooks
 * around the chosen statements. Each instrumented statement gets its own number from a shared
 * counter; the number is passed to both hooks and names a long local that holds the start result
 * until the end call. Bare bodies of if, else-if, for, foreach and do loops are first turned into
 * blocks so the calls have a place to go. Expression statements are only instrumented when the
 * constructor flag asks for it.
 */
using Bytecode;
using Runtime.Shared;
using Visuals;

using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Scripting
{
    using Runtime = global::Runtime;
    /// <summary>
    /// Collecting and rewriting are separate stages sharing the node lists, so one instance serves
    /// one visit followed by one InstrumentStatements call. Calling InstrumentStatements a second
    /// time would wrap the collected declarations and expression statements again.
    /// </summary>
    public class ProfilerInstrumenter : cm.AbstractAstVisitor
    {
        /// <summary>
        /// Each generated local is named with this prefix plus the statement number, e.g. __prof0,
        /// __prof1, so a script local with such a name in the same scope could clash with it.
        /// </summary>
        private const string profVariablePrefix = "__prof";

        /// <summary>
        /// Next statement number. It is shared by every insertion pass and by
        /// MethodBlockEmbededStatement, so no two start/end pairs from one instance get the same
        /// number.
        /// </summary>
        int id = 0;
        /// <summary>
        /// When true, expression statements are instrumented as well; declarations and bare bodies
        /// are handled either way.
        /// </summary>
        bool insertDebugCommand;

        /// <summary>
        /// Filled by the Visit overrides below, in visiting order, and read by
        /// InstrumentStatements.
        /// </summary>
        List<LocalVariableDeclaration> localVariableDeclarations = new List<LocalVariableDeclaration>();
        List<ExpressionStatement> expressionStatements = new List<ExpressionStatement>();
        List<MethodDeclaration> methodDeclarations = new List<MethodDeclaration>();
        List<ConstructorDeclaration> constructorDeclarations = new List<ConstructorDeclaration>();
        List<IfElseStatement> ifElseStatements = new List<IfElseStatement>();
        List<ForStatement> forStatements= new List<ForStatement>();
        List<ForeachStatement> foreachStatements= new List<ForeachStatement>();
        List<ReturnStatement> returnStatements= new List<ReturnStatement>();
        List<DoLoopStatement> doLoopStatements= new List<DoLoopStatement>();
        List<SwitchStatement> switchStatements= new List<SwitchStatement>();
        List<SwitchSection> switchSections= new List<SwitchSection>();
        List<ThrowStatement> throwStatements= new List<ThrowStatement>();
        /// <summary>
        /// The start hook gets the number, the start and end line and column, and the method
        /// signature; its result is kept in a long local and handed to the end hook together with
        /// the same number.
        /// </summary>
        Identifier onStartStatement = new Identifier("ScriptRuntime.Script.Script.OnStartStatement");
        Identifier onEndStatement = new Identifier("ScriptRuntime.Script.Script.OnEndStatement");

        public ProfilerInstrumenter(bool insertDebugCommand)
        {
            this.insertDebugCommand = insertDebugCommand;
        }

        /// <summary>
        /// Works only from the collected lists, so it must run after the tree has been visited.
        /// Nodes it inserts are never added to those lists and so are not instrumented themselves.
        /// The data argument is not read. Any exception ends the pass silently and keeps the
        /// changes already made.
        /// </summary>
        public void InstrumentStatements(object data)
        {
            try
            {
                //Local Variables
                var localVariableDeclarations_copy = this.localVariableDeclarations.ToList();
                foreach (LocalVariableDeclaration localVariableDeclaration in localVariableDeclarations_copy)
                {
                    // Declarations with no MethodDeclaration ancestor are skipped, so only locals
                    // inside methods are profiled.
                    var methodDeclaration = GetParentMethodDeclaration(localVariableDeclaration);
                    if (methodDeclaration is null) continue; // field declaration
                    var signature = MethodSignature(methodDeclaration);

                    // One call initializer among the declared variables is enough: int a = 1, b =
                    // Load(); qualifies, while int a = 1; does not.
                    bool initializedByInvocation = false; // only declarations initialized by a call are profiled
                    for (int i = 0; i < localVariableDeclaration.Variables.Count; i++)
                    {
                        if (localVariableDeclaration.Variables[i].Initializer is InvocationExpression)
                        {
                            initializedByInvocation = true;
                            break;
                        }
                    }
                    if (!initializedByInvocation) continue;

                    // Only a declaration that is a direct child of its parent is wrapped; when
                    // IndexOf finds nothing, nothing is inserted and no number is used.
                    var index = localVariableDeclaration.Parent.Children.IndexOf(localVariableDeclaration);
                    if (index != -1)
                    {
                        // The end call goes in at index + 1 before the start goes in at index, so
                        // both positions refer to the original list. With the declaration at 3,
                        // the end call lands at 4, then the start takes 3 and pushes the
                        // declaration to 4 and the end call to 5. Inserting the start first would
                        // place the end call before the declaration.
                        var InvocationId = id++;

                        // Insert end code
                        localVariableDeclaration.Parent.Children.Insert(index + 1, new ExpressionStatement(new InvocationExpression(onEndStatement, new List<Expression>() {
                            new PrimitiveExpression(InvocationId), new Identifier(profVariablePrefix + InvocationId) })));

                        // Insert start
                        localVariableDeclaration.Parent.Children.Insert(index, new LocalVariableDeclaration(new VariableDeclaration(profVariablePrefix + InvocationId, new InvocationExpression(onStartStatement, new List<Expression>() {
                            new PrimitiveExpression(InvocationId), new PrimitiveExpression(localVariableDeclaration.StartLocation.Line), new PrimitiveExpression(localVariableDeclaration.StartLocation.Column),
                            new PrimitiveExpression(localVariableDeclaration.EndLocation.Line), new PrimitiveExpression(localVariableDeclaration.EndLocation.Column), new PrimitiveExpression(signature) }), new TypeReference(TypeReference.BuiltInTypes["long"]))));
                    }
                }


                // This needs a lot of performance, so we'll add this optional
                #region Debug is only possible if switched on
                if (insertDebugCommand)
                {
                    // Expressions
                    var expressionStatements_copy = this.expressionStatements.ToList();
                    // Same sibling insertion as for declarations, applied to each collected
                    // expression statement that has a MethodDeclaration ancestor.
                    foreach (ExpressionStatement expressionStatement in expressionStatements_copy)
                    {
                        var methodDeclaration = GetParentMethodDeclaration(expressionStatement);
                        if (methodDeclaration is null) continue; // field declaration
                        var signature = MethodSignature(methodDeclaration);

                        var index = expressionStatement.Parent.Children.IndexOf(expressionStatement);
                        if (index != -1)
                        {
                            var InvocationId = id++;
                            expressionStatement.Parent.Children.Insert(index + 1, new ExpressionStatement(new InvocationExpression(onEndStatement, new List<Expression>() {
                            new PrimitiveExpression(InvocationId), new Identifier(profVariablePrefix + InvocationId) })));

                            expressionStatement.Parent.Children.Insert(index, new LocalVariableDeclaration(new VariableDeclaration(profVariablePrefix + InvocationId, new InvocationExpression(onStartStatement, new List<Expression>() {
                            new PrimitiveExpression(InvocationId), new PrimitiveExpression(expressionStatement.StartLocation.Line), new PrimitiveExpression(expressionStatement.StartLocation.Column),
                            new PrimitiveExpression(expressionStatement.EndLocation.Line), new PrimitiveExpression(expressionStatement.EndLocation.Column), new PrimitiveExpression(signature) }), new TypeReference(TypeReference.BuiltInTypes["long"]))));
                        }
                    }
                }
                #endregion

                // Statements
                var ifElseStatements_copy = this.ifElseStatements.ToList();
                // This pass never touches branches that are already blocks. A true or false branch
                // is wrapped only when it holds exactly one statement that is not a block.
                foreach (IfElseStatement ifElseStatement in ifElseStatements_copy)
                {
                    var methodDeclaration = GetParentMethodDeclaration(ifElseStatement);
                    if (methodDeclaration is null) continue; // field declaration
                    var signature = MethodSignature(methodDeclaration);


                    if (ifElseStatement.TrueStatement.Count == 1 && !(ifElseStatement.TrueStatement[0] is BlockStatement))
                    {
                        ifElseStatement.TrueStatement[0] = MethodBlockEmbededStatement(ifElseStatement.TrueStatement[0], signature);
                    }

                    if (ifElseStatement.FalseStatement.Count == 1 && !(ifElseStatement.FalseStatement[0] is BlockStatement))
                    {
                        ifElseStatement.FalseStatement[0] = MethodBlockEmbededStatement(ifElseStatement.FalseStatement[0], signature);
                    }

                    // Else-if bodies are wrapped whenever they are not blocks, without the
                    // single-statement check used for the true and false branches.
                    if (ifElseStatement.HasElseIfSections)
                    {
                        for (int i = 0; i < ifElseStatement.ElseIfSections.Count; i++)
                        {
                            if (!(ifElseStatement.ElseIfSections[i].EmbeddedStatement is BlockStatement))
                            {
                                ifElseStatement.ElseIfSections[i].EmbeddedStatement = MethodBlockEmbededStatement(ifElseStatement.ElseIfSections[i].EmbeddedStatement, signature);
                            }
                        }
                    }
                }

                var forStatements_copy = this.forStatements.ToList();
                // A bare loop body such as for (...) Step(); becomes a block holding the start
                // declaration, Step(); and the end call; a body that is already a block is left
                // unchanged.
                foreach (ForStatement forStatement in forStatements_copy)
                {
                    var methodDeclaration = GetParentMethodDeclaration(forStatement);
                    if (methodDeclaration is null) continue; // field declaration
                    var signature = MethodSignature(methodDeclaration);

                    if (!(forStatement.EmbeddedStatement is BlockStatement))
                    {
                        forStatement.EmbeddedStatement = MethodBlockEmbededStatement(forStatement.EmbeddedStatement, signature);
                    }
                }

                var foreachStatements_copy = this.foreachStatements.ToList();
                foreach (ForeachStatement foreachStatement in foreachStatements_copy)
                {
                    var methodDeclaration = GetParentMethodDeclaration(foreachStatement);
                    if (methodDeclaration is null) continue; // field declaration
                    var signature = MethodSignature(methodDeclaration);

                    if (!(foreachStatement.EmbeddedStatement is BlockStatement))
                    {
                        foreachStatement.EmbeddedStatement = MethodBlockEmbededStatement(foreachStatement.EmbeddedStatement, signature);
                    }
                }

                // Do loops follow the same rule as for and foreach: only a body that is not a
                // block is replaced.
                var doLoopStatements_copy = this.doLoopStatements.ToList();
                foreach (DoLoopStatement doLoopStatement in doLoopStatements_copy)
                {
                    var methodDeclaration = GetParentMethodDeclaration(doLoopStatement);
                    if (methodDeclaration is null) continue; // field declaration
                    var signature = MethodSignature(methodDeclaration);

                    if (!(doLoopStatement.EmbeddedStatement is BlockStatement))
                    {
                        doLoopStatement.EmbeddedStatement = MethodBlockEmbededStatement(doLoopStatement.EmbeddedStatement, signature);
                    }
                }
            }
            catch { }
        }

        #region private Methods
        /// <summary>
        /// Builds a call to expr with four arguments: the variable name, a getter that returns the
        /// variable, a setter taking an object __value, and the signature. When addSetter is false
        /// the setter body stays empty, so the call still receives a setter that changes nothing. A
        /// local typed var instead gives an empty expression statement, because the setter is built
        /// from the declared type.
        /// </summary>
        static ExpressionStatement LocalVariableDeclarationIdentifierExpression(string localVarName, TypeReference localVarType, string signature, Expression expr, bool addSetter)
        {
            if (localVarType.Type == "var") return new ExpressionStatement(new EmptyExpression());

            ReturnStatement returnStatement = new ReturnStatement(new Identifier(localVarName));
            BlockStatement getStatement = new BlockStatement();
            getStatement.Children.Add(returnStatement);
            AccessorDeclaration getAccessor = new AccessorDeclaration();
            getAccessor.Body = getStatement;

            ExpressionStatement assignStatement = new ExpressionStatement(new AssignmentExpression(new Identifier(localVarName), VisualStyleA.Assign, new SetterValue(localVarType, new Identifier("__value"), VisualModeA.SafeIgnoreError)));
            BlockStatement setStatement = new BlockStatement();
            if (addSetter)
            {
                setStatement.Children.Add(assignStatement);
            }
            AccessorDeclaration setAccessor = new AccessorDeclaration();
            setAccessor.Parameters.Add(new ParameterDeclaration(new TypeReference("object", "System.Object"), "__value"));
            setAccessor.Body = setStatement;

            ExpressionStatement res = new ExpressionStatement(new InvocationExpression(expr, new List<Expression>() { new PrimitiveExpression(localVarName), getAccessor, setAccessor, new PrimitiveExpression(signature) }));
            return res;

        }
        /// <summary>
        /// Produces a display signature: the name, then each parameter type followed by ", ". Where
        /// Type.GetType resolves the type text and it maps to a ScriptDataTypes value other than
        /// Void, the lowercased value name is written; otherwise the type text is written as it
        /// stands. The last separator is then removed, so no parameters give Run() and one
        /// parameter whose text is kept gives Run(T).
        /// </summary>
        private static string MethodSignature(MethodLikeMember methodDeclaration)
        {
            System.Text.StringBuilder signature = new System.Text.StringBuilder(methodDeclaration.Name + "(");
            {
                for (int i = 0; i < methodDeclaration.Parameters.Count; i++)
                {
                    ParameterDeclaration p = methodDeclaration.Parameters[i];
                    if (p.ParamModifier == VisualOptions.Ref)
                    {
                        signature.Append("ref");
                    }
                    else if (p.ParamModifier == VisualOptions.Out)
                    {
                        signature.Append("out");
                    }
                    Type type = Type.GetType(p.TypeReference.Type);
                    ScriptDataTypes res = type != null ? ScriptUtilities.GetScriptDataType(type) : ScriptDataTypes.Void;
                    if (res != ScriptDataTypes.Void)
                    {
                        signature.Append(res.ToString().ToLower() + ", ");
                    }
                    else signature.Append(p.TypeReference.Type + ", ");
                }

                // Applies to the whole text built so far, turning any boolean into the C# keyword
                // bool.
                signature = signature.Replace("boolean", "bool");

                if (signature.ToString().EndsWith(", "))
                {
                    signature = signature.Remove(signature.Length - 2, 2);
                }
                return signature + ")";
            }
        }

        /// <summary>
        /// Gets the parent method declaration
        /// </summary>
        public static MethodDeclaration GetParentMethodDeclaration(IVisualNode node)
        {
            // Starts from the parent, so a MethodDeclaration passed in yields the one enclosing
            // it, not itself; returns null when the root is reached without a match.
            while (node.Parent != null && !(node.Parent is MethodDeclaration))
            {
                node = node.Parent;
            }
            return node.Parent as MethodDeclaration;
        }
        /// <summary>
        /// Looks only at the direct children of top-level NamespaceBlock nodes and returns the
        /// first TypeDeclaration with that name, so types outside a namespace or nested in other
        /// types are not found. A null list, no match or an exception gives null.
        /// </summary>
        private TypeDeclaration GetTypeDeclaration(List<IVisualNode> nodes, string name)
        {
            if (nodes == null) return null;

            try
            {
                foreach (IVisualNode node in nodes)
                {
                    var namespaceBlock = node as NamespaceBlock;
                    if (namespaceBlock != null)
                    {
                        foreach (IVisualNode child in namespaceBlock.Children)
                        {
                            var typeDeclaration = child as TypeDeclaration;
                            if (typeDeclaration != null && typeDeclaration.Name == name)
                            {
                                return typeDeclaration;
                            }
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Insert useful debug informations
        /// </summary>
        private BlockStatement MethodBlockEmbededStatement(IVisualNode embededStatement, string methodSignature)
        {
            // Wraps the statement in a new block: unless it is a return, throw or break, the
            // start declaration, then the statement, then the end call, all with one id. The
            // location values come from the original statement.
            if (embededStatement is ReturnStatement || embededStatement is ThrowStatement || embededStatement is BreakStatement)
            {
                // Jump statements get a block but no hooks and no number, since an end call placed
                // after them would never run.
                var jumpBlock = new BlockStatement();
                jumpBlock.Children.Add(embededStatement);
                return jumpBlock;
            }
            // With id at 5 the block reads: long __prof5 = OnStartStatement(5, ...); then the
            // statement; then OnEndStatement(5, __prof5); and id moves on to 6.
            var InvocationId = id++;

            //Start Block insertion
            var startExpressionStatement = new LocalVariableDeclaration(new VariableDeclaration(profVariablePrefix + InvocationId,
                  new InvocationExpression(onStartStatement, new List<Expression>() { new PrimitiveExpression(InvocationId),
                      new PrimitiveExpression(embededStatement.StartLocation.Line),
                      new PrimitiveExpression(embededStatement.StartLocation.Column),
                      new PrimitiveExpression(embededStatement.EndLocation.Line),
                      new PrimitiveExpression(embededStatement.EndLocation.Column),
                      new PrimitiveExpression(methodSignature) }), new TypeReference(TypeReference.BuiltInTypes["long"])));

            //End Block insertion
            var endExpressionStatement = new ExpressionStatement(new InvocationExpression(onEndStatement, new List<Expression>() { new PrimitiveExpression(InvocationId), new Identifier(profVariablePrefix + InvocationId) }));

            var block = new BlockStatement();
            block.Children.Add(startExpressionStatement);

            block.Children.Add(embededStatement);
            block.Children.Add(endExpressionStatement);
            return block;
        }

        #endregion

        #region Visitors

        /// <summary>
        /// Any declaration that is not a class returns without visiting its children, so nothing
        /// inside it is collected or instrumented.
        /// </summary>
        public override object VisitTypes(TypeDeclaration typeDeclaration, object data)
        {
            if(!(typeDeclaration.Type == ClassType.Class)) return null;

            return base.VisitTypes(typeDeclaration, data);
        }
        /// <summary>
        /// Each node is kept once, so visiting the same node again adds no duplicate and causes no
        /// second wrap.
        /// </summary>
        public override object VisitExpressionStatement(ExpressionStatement expressionStatement, object data)
        {
            if (!this.expressionStatements.Contains(expressionStatement))
                this.expressionStatements.Add(expressionStatement);

            return base.VisitExpressionStatement(expressionStatement, data);
        }
        public override object VisitLocalVariableDeclaration(LocalVariableDeclaration localVariableDeclaration, object data)
        {
            // Declarations in a for header are still passed to the base visitor, so the nodes
            // below them are collected even though they are not.
            if (localVariableDeclaration.Parent is ForStatement) return base.VisitLocalVariableDeclaration(localVariableDeclaration, data);//Can only be declared once in for loop

            if (!this.localVariableDeclarations.Contains(localVariableDeclaration))
                this.localVariableDeclarations.Add(localVariableDeclaration);

            return base.VisitLocalVariableDeclaration(localVariableDeclaration, data);
        }
        public override object VisitMethodDeclaration(MethodDeclaration methodDeclaration, object data)
        {
            if (!this.methodDeclarations.Contains(methodDeclaration))
                this.methodDeclarations.Add(methodDeclaration);

            return base.VisitMethodDeclaration(methodDeclaration, data);
        }
        public override object VisitConstructorDeclaration(ConstructorDeclaration constructorDeclaration, object data)
        {
            if (!this.constructorDeclarations.Contains(constructorDeclaration))
                this.constructorDeclarations.Add(constructorDeclaration);

            return base.VisitConstructorDeclaration(constructorDeclaration, data);
        }
        public override object VisitIfElseStatement(IfElseStatement ifElseStatement, object data)
        {
            if (!this.ifElseStatements.Contains(ifElseStatement))
                this.ifElseStatements.Add(ifElseStatement);

            return base.VisitIfElseStatement(ifElseStatement, data);
        }
        public override object VisitForStatement(ForStatement forStatement, object data)
        {
            if (!this.forStatements.Contains(forStatement))
                this.forStatements.Add(forStatement);

            return base.VisitForStatement(forStatement, data);
        }
        public override object VisitForeachStatement(ForeachStatement foreachStatement, object data)
        {
            if (!this.foreachStatements.Contains(foreachStatement))
                this.foreachStatements.Add(foreachStatement);

            return base.VisitForeachStatement(foreachStatement, data);
        }
        public override object VisitReturnStatement(ReturnStatement returnStatement, object data)
        {
            if (!this.returnStatements.Contains(returnStatement))
                this.returnStatements.Add(returnStatement);

            return base.VisitReturnStatement(returnStatement, data);
        }
        public override object VisitDoLoopStatement(DoLoopStatement doLoopStatement, object data)
        {
            if (!this.doLoopStatements.Contains(doLoopStatement))
                this.doLoopStatements.Add(doLoopStatement);

            return base.VisitDoLoopStatement(doLoopStatement, data);
        }
        public override object VisitSwitchStatement(SwitchStatement switchStatement, object data)
        {
            if (!this.switchStatements.Contains(switchStatement))
                this.switchStatements.Add(switchStatement);


            return base.VisitSwitchStatement(switchStatement, data);
        }
        public override object VisitSwitchSection(SwitchSection switchSection, object data)
        {
            if (!this.switchSections.Contains(switchSection))
                this.switchSections.Add(switchSection);

            return base.VisitSwitchSection(switchSection, data);
        }
        public override object VisitThrowStatement(ThrowStatement throwStatement, object data)
        {
            if (!this.throwStatements.Contains(throwStatement))
                this.throwStatements.Add(throwStatement);

            return base.VisitThrowStatement(throwStatement, data);
        }

        #endregion
    }
}
