/*
 * Instruments a parsed script's syntax tree for a step debugger in two phases. As a visitor, it
 * first walks class declarations and records methods, constructors, local declarations and control
 * statements in per-kind lists. ApplyDebugInstrumentation must run afterwards and rewrites each
 * recorded node in place. It gives uninitialized locals default values, registers watches that
 * read and write locals and parameters through getter and setter accessors, and pushes a method
 * dump at each body's start. When enabled, it also inserts OnDebug calls carrying a source line,
 * column and method signature, while the data argument, a list of top-level nodes, decides whether
 * calls target bare instance names or fully qualified static ones.
 */
using System;
using System.Collections.Generic;
using Bytecode;
using cm;
using Runtime.Shared;
using Visuals;

namespace App.Scripting
{
    using Runtime = global::Runtime;
    /// <summary>
    /// The recording lists live for the life of the instance and are filled only by the Visit
    /// overrides at the end of the class.
    /// </summary>
    public class DebugCallInjector : AbstractAstVisitor
    {
        /// <summary>
        /// When false, only default initializers, watches, method dumps and block wrapping are
        /// applied, and every OnDebug call is left out.
        /// </summary>
        private bool insertDebugCommand;
        /// <summary>
        /// Bare names, emitted inside non-static members whose class derives from a recognized base
        /// type, as decided by HasAnyMethods.
        /// </summary>
        private Identifier onDebugExpr = new Identifier("OnDebug");
        private Identifier pushMethodDumpExpr = new Identifier("PushMethodDump");
        private Identifier registerLocalVariableExpr = new Identifier("RegisterLocalVariable");
        /// <summary>
        /// Fully qualified static counterparts, emitted for static members and for classes with no
        /// recognized base type.
        /// </summary>
        private Identifier onDebugStatic = new Identifier("Runtime.Script.CSharpScript.OnDebugStatic");
        private Identifier pushMethodDumpStatic = new Identifier("Runtime.Script.CSharpScript.PushMethodDumpStatic");
        private Identifier registerLocalVariableStatic = new Identifier("Runtime.Script.CSharpScript.RegisterLocalVariableStatic");
        private Dictionary<IVisualNode, IVisualNode> surroundMap = new Dictionary<IVisualNode, IVisualNode>();
        private Dictionary<IVisualNode, IVisualNode> contractMap = new Dictionary<IVisualNode, IVisualNode>();
        private Dictionary<MethodDeclaration, MethodDeclaration> methodDeclMap = new Dictionary<MethodDeclaration, MethodDeclaration>();
        private Dictionary<LocalVariableDeclaration, LocalVariableDeclaration> localVarMap = new Dictionary<LocalVariableDeclaration, LocalVariableDeclaration>();
        /// <summary>
        /// Holds local declarations except those directly inside a for header, which the for pass
        /// watches inside the loop body instead.
        /// </summary>
        private List<LocalVariableDeclaration> localVarList = new List<LocalVariableDeclaration>();
        private List<ExpressionStatement> exprList = new List<ExpressionStatement>();
        private List<MethodDeclaration> methodDeclList = new List<MethodDeclaration>();
        private List<ConstructorDeclaration> constructorDeclList = new List<ConstructorDeclaration>();
        private List<IfElseStatement> ifElseStatementList = new List<IfElseStatement>();
        private List<ForStatement> forStatementList = new List<ForStatement>();
        private List<ForeachStatement> foreachStatementList = new List<ForeachStatement>();
        private List<ReturnStatement> returnStatementList = new List<ReturnStatement>();
        private List<DoLoopStatement> doLoopStatementList = new List<DoLoopStatement>();
        private List<SwitchStatement> switchStatementList = new List<SwitchStatement>();
        private List<SwitchSection> switchSectionList = new List<SwitchSection>();
        private List<ThrowStatement> throwStatementList = new List<ThrowStatement>();
        
        public DebugCallInjector(bool insertDebugCommand) : base()
        {
            this.insertDebugCommand = insertDebugCommand;
        }

        /// <summary>
        /// Reports whether a type is one of the three built-in base names or, once found by name
        /// among data's namespaces, has such a type somewhere up its base list. It recurses
        /// depth-first over every base and stops a branch as soon as a name cannot be resolved.
        /// Example: with class A : B and class B : NETStrategy both in data, checking A resolves A,
        /// recurses into B, then hits NETStrategy and returns true.
        /// </summary>
        private bool ContainsMethod(List<IVisualNode> data, TypeReference type)
        {
            if (type.Type == "NETStrategy" || type.Type == "NETIndicator" || type.Type == "NETColumn")
            {
                return true;
            }
            TypeDeclaration typeDecl = FindTypeByName(data, type.Type);
            if (typeDecl == null)
            {
                return false;
            }
            foreach (TypeReference baseType in typeDecl.BaseTypes)
            {
                if (ContainsMethod(data, baseType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only for a non-static member whose declaring type lists at least one base type that
        /// ContainsMethod accepts. Data is cast to List&lt;IVisualNode&gt;; any other object
        /// becomes null, FindTypeByName then resolves nothing, and only the three built-in names
        /// can still match directly.
        /// </summary>
        private bool HasAnyMethods(MethodLikeMember md, object data)
        {
            if (md == null)
            {
                return false;
            }
            if ((md.Modifier & VisualFlags.Static) != 0)
            {
                return false;
            }
            TypeDeclaration typeDecl = md.Parent as TypeDeclaration;
            if (typeDecl.BaseTypes.Count == 0)
            {
                return false;
            }
            foreach (TypeReference baseType in typeDecl.BaseTypes)
            {
                if (ContainsMethod(data as List<IVisualNode>, baseType))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// The three Get*Call methods share one rule: the static, fully qualified identifier unless
        /// HasAnyMethods returns true, in which case the bare instance name.
        /// </summary>
        protected Identifier GetOnDebugCall(MethodLikeMember md, object data)
        {
            if (!HasAnyMethods(md, data))
            {
                return onDebugStatic;
            }
            return onDebugExpr;
        }
        
        protected Identifier GetPushMethodDumpCall(MethodLikeMember md, object data)
        {
            if (!HasAnyMethods(md, data))
            {
                return pushMethodDumpStatic;
            }
            return pushMethodDumpExpr;
        }
        
        protected Identifier GetRegisterLocalVariableCall(MethodLikeMember md, object data)
        {
            if (!HasAnyMethods(md, data))
            {
                return registerLocalVariableStatic;
            }
            return registerLocalVariableExpr;
        }
        
        /// <summary>
        /// Runs the rewrite passes in a fixed order over the lists filled by the visit, so the
        /// visitor must already have traversed the tree. Later passes see statements inserted by
        /// earlier ones, which matters for index-based inserts such as the method prologues. Newly
        /// created nodes are never added to the lists, so inserted calls are not themselves
        /// instrumented again.
        /// </summary>
        public void ApplyDebugInstrumentation(object data)
        {
            try
            {
                // Pass 1 gives every uninitialized local an initializer chosen by its type name.
                // Only the listed System names get a typed default; any other name falls through
                // the switch with defaultValue still null, so a declaration like Foo f; becomes
                // Foo f = null.
                foreach (LocalVariableDeclaration localVarDecl in localVarList)
                {
                    string typeName = localVarDecl.TypeReference.Type;
                    object defaultValue = null;
                    switch (typeName)
                    {
                        case "System.Boolean": defaultValue = false; break;
                        case "System.Char": defaultValue = '\0'; break;
                        case "System.Decimal":
                        case "System.Byte":
                        case "System.Double":
                        case "System.Single":
                        case "System.UInt32":
                        case "System.UInt64":
                        case "System.UInt16":
                        case "System.Int32":
                        case "System.Int64":
                        case "System.SByte":
                        case "System.Int16":
                            defaultValue = 0;
                            break;
                        case "System.String":
                            defaultValue = null;
                            break;
                    }
                    foreach (var varDecl in localVarDecl.Variables)
                    {
                        // Variables that already have an initializer keep it.
                        if (varDecl.Initializer.IsNull)
                        {
                            varDecl.Initializer = new PrimitiveExpression(defaultValue);
                        }
                    }
                }

                // Pass 2 places an OnDebug call before each local declaration, stamped with the
                // declaration's own line and column.
                if (insertDebugCommand)
                {
                    foreach (LocalVariableDeclaration localVarDecl in localVarList)
                    {
                        MethodDeclaration methodDecl = FindEnclosingMethod(localVarDecl);
                        if (methodDecl != null)
                        {
                            string signature = GetDeclaringMethodSignature(methodDecl);
                            ExpressionStatement stmt = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(localVarDecl.StartLocation.Line), new PrimitiveExpression(localVarDecl.StartLocation.Column), new PrimitiveExpression(signature) }));
                            InsertBeforeStatement(localVarDecl, stmt);
                        }
                    }
                }
                
                // Pass 3 adds one watch per declared variable after each declaration.
                // SurroundStatement always inserts right after the declaration, so several
                // variables end up reversed: int a, b; is followed by the watch for b, then the
                // watch for a.
                foreach (LocalVariableDeclaration localVarDecl in localVarList)
                {
                    MethodDeclaration methodDecl = FindEnclosingMethod(localVarDecl);
                    if (methodDecl != null)
                    {
                        string signature = GetDeclaringMethodSignature(methodDecl);
                        foreach (var varDecl in localVarDecl.Variables)
                        {
                            // Const locals and var-typed locals get a watch with an empty setter;
                            // only explicitly typed, non-const locals can be assigned through the
                            // watch.
                            bool isType = (localVarDecl.Modifier & VisualFlags.Const) > 0 || localVarDecl.TypeReference.Type == "var";
                            SurroundStatement(localVarDecl, CreateLocalVariableWatch(varDecl.Name, localVarDecl.TypeReference, signature, GetRegisterLocalVariableCall(methodDecl, data), !isType));
                        }
                    }
                }

                // Pass 4 puts an OnDebug call before every expression statement recorded during
                // the visit. The watch statements added in pass 3 were never recorded, so they get
                // no call.
                if (insertDebugCommand)
                {
                    foreach (ExpressionStatement exprStmt in exprList)
                    {
                        MethodDeclaration methodDecl = FindEnclosingMethod(exprStmt);
                        if (methodDecl != null)
                        {
                            string signature = GetDeclaringMethodSignature(methodDecl);
                            ExpressionStatement st = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(exprStmt.StartLocation.Line), new PrimitiveExpression(exprStmt.StartLocation.Column), new PrimitiveExpression(signature) }));
                            InsertBeforeStatement(exprStmt, st);
                        }
                    }
                }

                // Pass 5 builds a prologue for each method. PushMethodDump goes to index 0, each
                // by-value parameter watch is inserted at index 1 so parameters appear in reverse
                // order, and the OnDebug call lands at watchCount + 1, right after them. Example:
                // Foo(int a, int b) yields PushMethodDump, watch b, watch a, OnDebug, then the
                // existing body, including calls placed by earlier passes.
                foreach (MethodDeclaration methodDecl in methodDeclList)
                {
                    if (methodDecl != null)
                    {
                        string signature = GetDeclaringMethodSignature(methodDecl);
                        ExpressionStatement st1 = new ExpressionStatement(new InvocationExpression(GetPushMethodDumpCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(signature) }));
                        methodDecl.Body.Children.Insert(0, st1);
                        
                        int watchCount = 0;
                        for (int i = 0; i < methodDecl.Parameters.Count; i++)
                        {
                            ParameterDeclaration param = methodDecl.Parameters[i];
                            // Out and ref parameters get no watch and add nothing to watchCount,
                            // though they still shape the signature string.
                            if (param.ParamModifier != VisualOptions.Out && param.ParamModifier != VisualOptions.Ref)
                            {
                                methodDecl.Body.Children.Insert(1, CreateLocalVariableWatch(param.ParameterName, param.TypeReference, signature, GetRegisterLocalVariableCall(methodDecl, data), true));
                                watchCount++;
                            }
                        }
                        
                        if (insertDebugCommand)
                        {
                            // The location stamped here is the body block's start, not that of its
                            // first statement.
                            ExpressionStatement debugStatement = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(methodDecl.Body.StartLocation.Line), new PrimitiveExpression(methodDecl.Body.StartLocation.Column), new PrimitiveExpression(signature) }));
                            methodDecl.Body.Children.Insert(watchCount + 1, debugStatement);
                        }
                    }
                }

                // Constructors get the same prologue, using the constructor's own signature and
                // its own base-type check.
                foreach (ConstructorDeclaration ctorDecl in constructorDeclList)
                {
                    if (ctorDecl != null)
                    {
                        string signature = GetDeclaringMethodSignature(ctorDecl);
                        ExpressionStatement st1 = new ExpressionStatement(new InvocationExpression(GetPushMethodDumpCall(ctorDecl, data), new List<Expression> { new PrimitiveExpression(signature) }));
                        ctorDecl.Body.Children.Insert(0, st1);
                        
                        int watchCount = 0;
                        for (int i = 0; i < ctorDecl.Parameters.Count; i++)
                        {
                            ParameterDeclaration param = ctorDecl.Parameters[i];
                            if (param.ParamModifier != VisualOptions.Out && param.ParamModifier != VisualOptions.Ref)
                            {
                                ctorDecl.Body.Children.Insert(1, CreateLocalVariableWatch(param.ParameterName, param.TypeReference, signature, GetRegisterLocalVariableCall(ctorDecl, data), true));
                                watchCount++;
                            }
                        }
                        
                        if (insertDebugCommand)
                        {
                            ExpressionStatement debugStatement = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(ctorDecl, data), new List<Expression> { new PrimitiveExpression(ctorDecl.Body.StartLocation.Line), new PrimitiveExpression(ctorDecl.Body.StartLocation.Column), new PrimitiveExpression(signature) }));
                            ctorDecl.Body.Children.Insert(watchCount + 1, debugStatement);
                        }
                    }
                }

                // Pass 6 places an OnDebug call before each if statement, then wraps each single
                // non-block branch in a new block. Wrapping happens even when insertDebugCommand
                // is false; the branch's OnDebug call is built every time but added only when
                // enabled.
                foreach (IfElseStatement ifElseStmt in ifElseStatementList)
                {
                    MethodDeclaration methodDecl = FindEnclosingMethod(ifElseStmt);
                    if (methodDecl != null)
                    {
                        string signature = GetDeclaringMethodSignature(methodDecl);
                        ExpressionStatement st1;
                        BlockStatement block;

                        if (insertDebugCommand)
                        {
                            st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(ifElseStmt.StartLocation.Line), new PrimitiveExpression(ifElseStmt.StartLocation.Column), new PrimitiveExpression(signature) }));
                            InsertBeforeStatement(ifElseStmt, st1);
                        }

                        // does the if statement have a block? if not, create one    
                        if (ifElseStmt.TrueStatement.Count == 1 && !(ifElseStmt.TrueStatement[0] is BlockStatement))
                        {
                            block = new BlockStatement();
                            st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(ifElseStmt.TrueStatement[0].StartLocation.Line), new PrimitiveExpression(ifElseStmt.TrueStatement[0].StartLocation.Column), new PrimitiveExpression(signature) }));
                            if (insertDebugCommand)
                            {
                                block.Children.Add(st1);
                            }
                            block.Children.Add(ifElseStmt.TrueStatement[0]);
                            ifElseStmt.TrueStatement[0] = block;
                        }
                        // The false branch follows the same rule: only a branch list holding
                        // exactly one non-block statement is wrapped, and the call is stamped with
                        // that statement's position.
                        if (ifElseStmt.FalseStatement.Count == 1 && !(ifElseStmt.FalseStatement[0] is BlockStatement))
                        {
                            block = new BlockStatement();
                            st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(ifElseStmt.FalseStatement[0].StartLocation.Line), new PrimitiveExpression(ifElseStmt.FalseStatement[0].StartLocation.Column), new PrimitiveExpression(signature) }));
                            if (insertDebugCommand)
                            {
                                block.Children.Add(st1);
                            }
                            block.Children.Add(ifElseStmt.FalseStatement[0]);
                            ifElseStmt.FalseStatement[0] = block;
                        }
                        
                        // Each else-if body that is not already a block is wrapped the same way,
                        // regardless of how many statements it holds.
                        if (ifElseStmt.HasElseIfSections)
                        {
                            for (int i = 0; i < ifElseStmt.ElseIfSections.Count; i++)
                            {
                                var stmt = ifElseStmt.ElseIfSections[i];
                                if (!(stmt.EmbeddedStatement is BlockStatement))
                                {
                                    block = new BlockStatement();
                                    st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.EmbeddedStatement.StartLocation.Line), new PrimitiveExpression(stmt.EmbeddedStatement.StartLocation.Column), new PrimitiveExpression(signature) }));
                                    if (insertDebugCommand)
                                    {
                                        block.Children.Add(st1);
                                    }
                                    block.Children.Add(stmt.EmbeddedStatement);
                                    stmt.EmbeddedStatement = block;
                                }
                            }
                        }
                    }
                }

                // Pass 7a wraps each non-block for body first, so pass 7b can insert into the
                // Children of a block.
                foreach (ForStatement forStmt in forStatementList)
                {
                    MethodDeclaration methodDecl = FindEnclosingMethod(forStmt);
                    if (methodDecl != null)
                    {
                        string signature = GetDeclaringMethodSignature(methodDecl);
                        
                        if (!(forStmt.EmbeddedStatement is BlockStatement))
                        {
                            BlockStatement newBlock = new BlockStatement();
                            ExpressionStatement st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(forStmt.EmbeddedStatement.StartLocation.Line), new PrimitiveExpression(forStmt.EmbeddedStatement.StartLocation.Column), new PrimitiveExpression(signature) }));
                            if (insertDebugCommand)
                            {
                                newBlock.Children.Add(st1);
                            }
                            newBlock.Children.Add(forStmt.EmbeddedStatement);
                            forStmt.EmbeddedStatement = newBlock;
                        }
                    }
                }

                // Pass 7b moves watches for variables declared in the for header to the top of the
                // body, reversed because each is inserted at index 0. With debugging on, three
                // OnDebug calls follow: the for's location after the watches, the body's start
                // next, and the body's end appended last. Example: for (int i = 0, j = 1; …) gives
                // watch j, watch i, OnDebug(for), OnDebug(body start), existing statements,
                // OnDebug(body end).
                foreach (ForStatement forStmt in forStatementList)
                {
                    MethodDeclaration methodDecl = FindEnclosingMethod(forStmt);
                    if (methodDecl != null)
                    {
                        string signature = GetDeclaringMethodSignature(methodDecl);
                        int watchCount = 0;
                        foreach (var initializer in forStmt.Initializers)
                        {
                            LocalVariableDeclaration localVarDecl = initializer as LocalVariableDeclaration;
                            if (localVarDecl != null)
                            {
                                foreach (var varDecl in localVarDecl.Variables)
                                {
                                    // Header variables declared with var get an empty setter;
                                    // explicitly typed ones can be assigned through the watch.
                                    bool addSetter = localVarDecl.TypeReference.Type != "var";
                                    forStmt.EmbeddedStatement.Children.Insert(0, CreateLocalVariableWatch(varDecl.Name, localVarDecl.TypeReference, signature, GetRegisterLocalVariableCall(methodDecl, data), addSetter));
                                    watchCount++;
                                }
                            }
                        }

                        if (insertDebugCommand)
                        {
                            ExpressionStatement st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(forStmt.StartLocation.Line), new PrimitiveExpression(forStmt.StartLocation.Column), new PrimitiveExpression(signature) }));
                            forStmt.EmbeddedStatement.Children.Insert(watchCount, st1);
                            st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(forStmt.EmbeddedStatement.StartLocation.Line), new PrimitiveExpression(forStmt.EmbeddedStatement.StartLocation.Column), new PrimitiveExpression(signature) }));
                            forStmt.EmbeddedStatement.Children.Insert(watchCount + 1, st1);
                            st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(forStmt.EmbeddedStatement.EndLocation.Line), new PrimitiveExpression(forStmt.EmbeddedStatement.EndLocation.Column), new PrimitiveExpression(signature) }));
                            forStmt.EmbeddedStatement.Children.Insert(forStmt.EmbeddedStatement.Children.Count, st1);
                        }
                    }
                }

                // Pass 8 wraps foreach bodies if needed, then puts the iteration variable's watch
                // at index 0 with no setter, since C# does not allow assigning a foreach iteration
                // variable. Debug calls then sit at indexes 1 and 2 and at the very end, mirroring
                // the for layout.
                foreach (ForeachStatement stmt in foreachStatementList)
                {
                    MethodDeclaration methodDecl = FindEnclosingMethod(stmt);
                    if (methodDecl != null)
                    {
                        string signature = GetDeclaringMethodSignature(methodDecl);
                        
                        if (!(stmt.EmbeddedStatement is BlockStatement))
                        {
                            BlockStatement newBlock = new BlockStatement();
                            ExpressionStatement st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.EmbeddedStatement.StartLocation.Line), new PrimitiveExpression(stmt.EmbeddedStatement.StartLocation.Column), new PrimitiveExpression(signature) }));
                            if (insertDebugCommand)
                            {
                                newBlock.Children.Add(st1);
                            }
                            newBlock.Children.Add(stmt.EmbeddedStatement);
                            stmt.EmbeddedStatement = newBlock;
                        }

                        stmt.EmbeddedStatement.Children.Insert(0, CreateLocalVariableWatch(stmt.VariableName, stmt.TypeReference, signature, GetRegisterLocalVariableCall(methodDecl, data), false));
                        
                        if (insertDebugCommand)
                        {
                            ExpressionStatement st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.StartLocation.Line), new PrimitiveExpression(stmt.StartLocation.Column), new PrimitiveExpression(signature) }));
                            stmt.EmbeddedStatement.Children.Insert(1, st1);
                            st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.EmbeddedStatement.StartLocation.Line), new PrimitiveExpression(stmt.EmbeddedStatement.StartLocation.Column), new PrimitiveExpression(signature) }));
                            stmt.EmbeddedStatement.Children.Insert(2, st1);
                            st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.EmbeddedStatement.EndLocation.Line), new PrimitiveExpression(stmt.EmbeddedStatement.EndLocation.Column), new PrimitiveExpression(signature) }));
                            stmt.EmbeddedStatement.Children.Insert(stmt.EmbeddedStatement.Children.Count, st1);
                        }
                    }
                }

                // Pass 9 places an OnDebug call before every return, stamped with the return's own
                // position.
                if (insertDebugCommand)
                {
                    foreach (ReturnStatement stmt in returnStatementList)
                    {
                        MethodDeclaration methodDecl = FindEnclosingMethod(stmt);
                        if (methodDecl != null)
                        {
                            string signature = GetDeclaringMethodSignature(methodDecl);
                            ExpressionStatement st = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.StartLocation.Line), new PrimitiveExpression(stmt.StartLocation.Column), new PrimitiveExpression(signature) }));
                            InsertBeforeStatement(stmt, st);
                        }
                    }
                }

                // Pass 10a wraps DoLoopStatement bodies in blocks first, which the insert at index
                // 0 in pass 10b relies on.
                foreach (DoLoopStatement stmt in doLoopStatementList)
                {
                    MethodDeclaration methodDecl = FindEnclosingMethod(stmt);
                    if (methodDecl != null)
                    {
                        string signature = GetDeclaringMethodSignature(methodDecl);
                        if (!(stmt.EmbeddedStatement is BlockStatement))
                        {
                            BlockStatement newBlock = new BlockStatement();
                            ExpressionStatement st1 = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.EmbeddedStatement.StartLocation.Line), new PrimitiveExpression(stmt.EmbeddedStatement.StartLocation.Column), new PrimitiveExpression(signature) }));
                            if (insertDebugCommand)
                            {
                                newBlock.Children.Add(st1);
                            }
                            newBlock.Children.Add(stmt.EmbeddedStatement);
                            stmt.EmbeddedStatement = newBlock;
                        }
                    }
                }

                // Pass 10b adds two calls, both stamped with the loop's start position. One
                // becomes the body's first statement and runs on each iteration; the other goes
                // before the loop and runs once.
                if (insertDebugCommand)
                {
                    foreach (DoLoopStatement stmt in doLoopStatementList)
                    {
                        MethodDeclaration methodDecl = FindEnclosingMethod(stmt);
                        if (methodDecl != null)
                        {
                            string signature = GetDeclaringMethodSignature(methodDecl);
                            ExpressionStatement st = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.StartLocation.Line), new PrimitiveExpression(stmt.StartLocation.Column), new PrimitiveExpression(signature) }));
                            stmt.EmbeddedStatement.Children.Insert(0, st);
                            st = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.StartLocation.Line), new PrimitiveExpression(stmt.StartLocation.Column), new PrimitiveExpression(signature) }));
                            InsertBeforeStatement(stmt, st);
                        }
                    }
                }

                // Pass 11 places an OnDebug call before each switch statement.
                if (insertDebugCommand)
                {
                    foreach (SwitchStatement stmt in switchStatementList)
                    {
                        MethodDeclaration methodDecl = FindEnclosingMethod(stmt);
                        if (methodDecl != null)
                        {
                            string signature = GetDeclaringMethodSignature(methodDecl);
                            ExpressionStatement st = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.StartLocation.Line), new PrimitiveExpression(stmt.StartLocation.Column), new PrimitiveExpression(signature) }));
                            InsertBeforeStatement(stmt, st);
                        }
                    }
                }

                // Pass 12 puts an OnDebug call just before the break in each switch section whose
                // last child is a BreakStatement. The arguments are evaluated before Insert runs,
                // so both the index and the stamped location are those of the break. Sections
                // ending in return or throw get their calls from passes 9 and 13 instead.
                if (insertDebugCommand)
                {
                    foreach (SwitchSection stmt in switchSectionList)
                    {
                        MethodDeclaration methodDecl = FindEnclosingMethod(stmt);
                        if (methodDecl != null && stmt.Children[stmt.Children.Count - 1] is BreakStatement)
                        {
                            string signature = GetDeclaringMethodSignature(methodDecl);
                            stmt.Children.Insert(stmt.Children.Count - 1, new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.Children[stmt.Children.Count - 1].StartLocation.Line), new PrimitiveExpression(stmt.Children[stmt.Children.Count - 1].StartLocation.Column), new PrimitiveExpression(signature) })));
                        }
                    }
                }

                // Pass 13 places an OnDebug call before every throw statement.
                if (insertDebugCommand)
                {
                    foreach (ThrowStatement stmt in throwStatementList)
                    {
                        MethodDeclaration methodDecl = FindEnclosingMethod(stmt);
                        if (methodDecl != null)
                        {
                            string signature = GetDeclaringMethodSignature(methodDecl);
                            ExpressionStatement st = new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(stmt.StartLocation.Line), new PrimitiveExpression(stmt.StartLocation.Column), new PrimitiveExpression(signature) }));
                            InsertBeforeStatement(stmt, st);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Builds the statement expr("name", getter, setter, signature). The getter is an accessor
        /// whose body returns the named variable. The setter takes one object parameter __value and
        /// assigns it, cast to the variable's type, to the variable; when addSetter is false, the
        /// setter keeps its parameter but has an empty body.
        /// </summary>
        private static ExpressionStatement CreateLocalVariableWatch(string localVarName, TypeReference localVarType, string signature, Expression expr, bool addSetter)
        {
            ReturnStatement getterReturn = new ReturnStatement(new Identifier(localVarName));
            BlockStatement getterBody = new BlockStatement();
            getterBody.Children.Add(getterReturn);
            AccessorDeclaration getter = new AccessorDeclaration();
            getter.Body = getterBody;
            
            ExpressionStatement assignment = new ExpressionStatement(new AssignmentExpression(new Identifier(localVarName), VisualStyleA.Assign, new SetterValue(localVarType, new Identifier("__value"), VisualModeA.Cast)));
            BlockStatement setterBody = new BlockStatement();
            if (addSetter)
            {
                setterBody.Children.Add(assignment);
            }
            AccessorDeclaration setter = new AccessorDeclaration();
            setter.Parameters.Add(new ParameterDeclaration(new TypeReference("object", "System.Object"), "__value"));
            setter.Body = setterBody;
            
            return new ExpressionStatement(new InvocationExpression(expr, new List<Expression> { new PrimitiveExpression(localVarName), getter, setter, new PrimitiveExpression(signature) }));
        }

        /// <summary>
        /// Builds a dotted key from the declaring type's name, or "this" when the parent is not a
        /// TypeDeclaration, then the member name. For each parameter it appends an optional ".ref0"
        /// or ".out0" marker and a type segment. Type.GetType resolves only names it can find, such
        /// as "System.Int32", and those map through ScriptUtilities.GetScriptDataType to an enum
        /// name. Unresolved names, and mappings to Unknown or Void, are written as given. Example:
        /// Bar.Foo(ref MyType y) gives "Bar.Foo.ref0.MyType".
        /// </summary>
        private static string GetDeclaringMethodSignature(MethodLikeMember methodDeclaration)
        {
            TypeDeclaration typeDeclaration = methodDeclaration.Parent as TypeDeclaration;
            string signature = (typeDeclaration == null ? "this" : typeDeclaration.Name) + "." + methodDeclaration.Name;
            for (int i = 0; i < methodDeclaration.Parameters.Count; i++)
            {
                ParameterDeclaration param = methodDeclaration.Parameters[i];
                if (param.ParamModifier == VisualOptions.Ref)
                {
                    signature += ".ref0";
                }
                else if (param.ParamModifier == VisualOptions.Out)
                {
                    signature += ".out0";
                }
                
                // use Types enum rather than try to find the name of the type
                Type type = Type.GetType(param.TypeReference.Type);
                ScriptDataTypes t = type == null ? ScriptDataTypes.Unknown : ScriptUtilities.GetScriptDataType(type);
                // When the mapping yields Unknown or Void, the parameter's raw type name is written
                // instead of the enum name.
                if (t != ScriptDataTypes.Unknown && t != ScriptDataTypes.Void)
                {
                    signature += "." + t.ToString();
                }
                else
                {
                    signature += "." + param.TypeReference.Type;
                }
            }
            return signature;
        }

        /// <summary>
        /// Climbs parents until one is a MethodDeclaration and returns it, or returns null at the
        /// root. Only ancestors are checked, never the starting node itself. Callers skip nodes
        /// with a null result, so statements without a MethodDeclaration ancestor get no debug
        /// calls or watches.
        /// </summary>
        public static MethodDeclaration FindEnclosingMethod(IVisualNode node)
        {
            while (node.Parent != null && !(node.Parent is MethodDeclaration))
            {
                node = node.Parent;
            }
            return node.Parent as MethodDeclaration;
        }
        
        private void AddOriginalNode(IVisualNode original, object data)
        {
            if (!surroundMap.ContainsKey(original))
            {
                MethodDeclaration methodDecl = FindEnclosingMethod(original);
                if (methodDecl != null)
                {
                    string signature = GetDeclaringMethodSignature(methodDecl);
                    surroundMap.Add(original, new ExpressionStatement(new InvocationExpression(GetOnDebugCall(methodDecl, data), new List<Expression> { new PrimitiveExpression(original.StartLocation.Line), new PrimitiveExpression(original.StartLocation.Column), new PrimitiveExpression(signature) })));
                }
            }
        }

        private void RemoveOriginalNode(IVisualNode original)
        {
            if (!contractMap.ContainsKey(original))
            {
                contractMap.Add(original, null);
            }
        }

        /// <summary>
        /// Inserts newNode right after sibling in the sibling's parent and sets its parent. If the
        /// parent does not list sibling among its children, the node goes in as the sibling's own
        /// first child instead. Nothing happens for a null sibling or one without a parent.
        /// </summary>
        private void SurroundStatement(IVisualNode sibling, IVisualNode newNode)
        {
            if (sibling == null || sibling.Parent == null)
            {
                return;
            }
            int index = sibling.Parent.Children.IndexOf(sibling);
            if (index == -1)
            {
                sibling.Children.Insert(0, newNode);
                newNode.Parent = sibling;
                return;
            }
            sibling.Parent.Children.Insert(index + 1, newNode);
            newNode.Parent = sibling.Parent;
        }

        /// <summary>
        /// Inserts at the sibling's index, pushing the sibling one place down. Unlike
        /// SurroundStatement, it does nothing when the sibling is not among its parent's children.
        /// </summary>
        private void InsertBeforeStatement(IVisualNode sibling, IVisualNode newNode)
        {
            if (sibling == null || sibling.Parent == null)
            {
                return;
            }
            int index = sibling.Parent.Children.IndexOf(sibling);
            if (index != -1)
            {
                sibling.Parent.Children.Insert(index, newNode);
                newNode.Parent = sibling.Parent;
            }
        }
        
        /// <summary>
        /// Searches only the direct type children of top-level namespace blocks, comparing the
        /// simple Name, and returns the first match. Nested types and types declared outside a
        /// namespace are not found, and a null list returns null.
        /// </summary>
        protected TypeDeclaration FindTypeByName(List<IVisualNode> nodes, string name)
        {
            if (nodes == null)
            {
                return null;
            }
            try
            {
                foreach (IVisualNode node in nodes)
                {
                    NamespaceBlock namespaceNode = node as NamespaceBlock;
                    if (namespaceNode != null)
                    {
                        foreach (IVisualNode child in namespaceNode.Children)
                        {
                            TypeDeclaration typeDecl = child as TypeDeclaration;
                            if (typeDecl != null && typeDecl.Name == name)
                            {
                                return typeDecl;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }
        
        /// <summary>
        /// Only class declarations are traversed; members of other type kinds are never recorded
        /// and so never instrumented.
        /// </summary>
        public override object VisitTypeDeclaration(TypeDeclaration typeDeclaration, object data)
        {
            if (typeDeclaration.Type != ClassType.Class)
            {
                return null;
            }
            return base.VisitTypeDeclaration(typeDeclaration, data);
        }

        /// <summary>
        /// Every Visit override records its node once, using a linear Contains check, then calls
        /// the base visit so traversal continues into children.
        /// </summary>
        public override object VisitExpressionStatement(ExpressionStatement expressionStatement, object data)
        {
            if (!exprList.Contains(expressionStatement))
            {
                exprList.Add(expressionStatement);
            }
            return base.VisitExpressionStatement(expressionStatement, data);
        }

        /// <summary>
        /// Declarations directly under a for header are still traversed but not recorded, because
        /// pass 7b watches them inside the loop body.
        /// </summary>
        public override object VisitLocalVariableDeclaration(LocalVariableDeclaration localVariableDeclaration, object data)
        {
            if (localVariableDeclaration.Parent is ForStatement)
            {
                return base.VisitLocalVariableDeclaration(localVariableDeclaration, data);
            }
            if (!localVarList.Contains(localVariableDeclaration))
            {
                localVarList.Add(localVariableDeclaration);
            }
            return base.VisitLocalVariableDeclaration(localVariableDeclaration, data);
        }

        public override object VisitMethodDeclaration(MethodDeclaration methodDeclaration, object data)
        {
            if (!methodDeclList.Contains(methodDeclaration))
            {
                methodDeclList.Add(methodDeclaration);
            }
            return base.VisitMethodDeclaration(methodDeclaration, data);
        }

        public override object VisitConstructorDeclaration(ConstructorDeclaration constructorDeclaration, object data)
        {
            if (!constructorDeclList.Contains(constructorDeclaration))
            {
                constructorDeclList.Add(constructorDeclaration);
            }
            return base.VisitConstructorDeclaration(constructorDeclaration, data);
        }

        public override object VisitIfElseStatement(IfElseStatement ifElseStatement, object data)
        {
            if (!ifElseStatementList.Contains(ifElseStatement))
            {
                ifElseStatementList.Add(ifElseStatement);
            }
            return base.VisitIfElseStatement(ifElseStatement, data);
        }

        public override object VisitForStatement(ForStatement forStatement, object data)
        {
            if (!forStatementList.Contains(forStatement))
            {
                forStatementList.Add(forStatement);
            }
            return base.VisitForStatement(forStatement, data);
        }

        public override object VisitForeachStatement(ForeachStatement foreachStatement, object data)
        {
            if (!foreachStatementList.Contains(foreachStatement))
            {
                foreachStatementList.Add(foreachStatement);
            }
            return base.VisitForeachStatement(foreachStatement, data);
        }

        public override object VisitReturnStatement(ReturnStatement returnStatement, object data)
        {
            if (!returnStatementList.Contains(returnStatement))
            {
                returnStatementList.Add(returnStatement);
            }
            return base.VisitReturnStatement(returnStatement, data);
        }

        public override object VisitDoLoopStatement(DoLoopStatement doLoopStatement, object data)
        {
            if (!doLoopStatementList.Contains(doLoopStatement))
            {
                doLoopStatementList.Add(doLoopStatement);
            }
            return base.VisitDoLoopStatement(doLoopStatement, data);
        }

        public override object VisitSwitchStatement(SwitchStatement switchStatement, object data)
        {
            if (!switchStatementList.Contains(switchStatement))
            {
                switchStatementList.Add(switchStatement);
            }
            return base.VisitSwitchStatement(switchStatement, data);
        }

        public override object VisitSwitchSection(SwitchSection switchSection, object data)
        {
            if (!switchSectionList.Contains(switchSection))
            {
                switchSectionList.Add(switchSection);
            }
            return base.VisitSwitchSection(switchSection, data);
        }

        public override object VisitThrowStatement(ThrowStatement throwStatement, object data)
        {
            if (!throwStatementList.Contains(throwStatement))
            {
                throwStatementList.Add(throwStatement);
            }
            return base.VisitThrowStatement(throwStatement, data);
        }
    }
}
