// Stand-in for the syntax tree library's base visitor (see TextLocation.cs): every Visit method walks the
// visited node's children, so a visitor overrides only the kinds it cares about and calls the base to go on.
// The program's visitors name the type-declaration step both VisitTypeDeclaration and VisitTypes: the first
// passes to the second, which walks the type's members.
using Trading.Parser;
using Visuals;

namespace cm
{
    public abstract class AbstractAstVisitor : IAstVisitor
    {
        /// <summary>Visits a tree (or a part of one) from the given node.</summary>
        public object Execute(IVisualNode node, object data)
        {
            if (node == null)
                return null;
            return node.AcceptVisitor(this, data);
        }

        public virtual object VisitCompilationUnit(CompilationUnit compilationUnit, object data) { return compilationUnit.AcceptChildren(this, data); }
        public virtual object VisitNamespaceBlock(NamespaceBlock namespaceBlock, object data) { return namespaceBlock.AcceptChildren(this, data); }
        public virtual object VisitTypeDeclaration(TypeDeclaration typeDeclaration, object data) { return VisitTypes(typeDeclaration, data); }
        public virtual object VisitTypes(TypeDeclaration typeDeclaration, object data) { return typeDeclaration.AcceptChildren(this, data); }
        public virtual object VisitMethodDeclaration(MethodDeclaration methodDeclaration, object data) { return methodDeclaration.AcceptChildren(this, data); }
        public virtual object VisitConstructorDeclaration(ConstructorDeclaration constructorDeclaration, object data) { return constructorDeclaration.AcceptChildren(this, data); }
        public virtual object VisitParameterDeclaration(ParameterDeclaration parameterDeclaration, object data) { return parameterDeclaration.AcceptChildren(this, data); }
        public virtual object VisitTypeReference(TypeReference typeReference, object data) { return typeReference.AcceptChildren(this, data); }
        public virtual object VisitBlockStatement(BlockStatement blockStatement, object data) { return blockStatement.AcceptChildren(this, data); }
        public virtual object VisitExpressionStatement(ExpressionStatement expressionStatement, object data) { return expressionStatement.AcceptChildren(this, data); }
        public virtual object VisitLocalVariableDeclaration(LocalVariableDeclaration localVariableDeclaration, object data) { return localVariableDeclaration.AcceptChildren(this, data); }
        public virtual object VisitVariableDeclaration(VariableDeclaration variableDeclaration, object data) { return variableDeclaration.AcceptChildren(this, data); }
        public virtual object VisitIfElseStatement(IfElseStatement ifElseStatement, object data) { return ifElseStatement.AcceptChildren(this, data); }
        public virtual object VisitElseIfSection(ElseIfSection elseIfSection, object data) { return elseIfSection.AcceptChildren(this, data); }
        public virtual object VisitForStatement(ForStatement forStatement, object data) { return forStatement.AcceptChildren(this, data); }
        public virtual object VisitForeachStatement(ForeachStatement foreachStatement, object data) { return foreachStatement.AcceptChildren(this, data); }
        public virtual object VisitDoLoopStatement(DoLoopStatement doLoopStatement, object data) { return doLoopStatement.AcceptChildren(this, data); }
        public virtual object VisitSwitchStatement(SwitchStatement switchStatement, object data) { return switchStatement.AcceptChildren(this, data); }
        public virtual object VisitSwitchSection(SwitchSection switchSection, object data) { return switchSection.AcceptChildren(this, data); }
        public virtual object VisitReturnStatement(ReturnStatement returnStatement, object data) { return returnStatement.AcceptChildren(this, data); }
        public virtual object VisitThrowStatement(ThrowStatement throwStatement, object data) { return throwStatement.AcceptChildren(this, data); }
        public virtual object VisitBreakStatement(BreakStatement breakStatement, object data) { return breakStatement.AcceptChildren(this, data); }
        public virtual object VisitPrimitiveExpression(PrimitiveExpression primitiveExpression, object data) { return primitiveExpression.AcceptChildren(this, data); }
        public virtual object VisitIdentifier(Identifier identifier, object data) { return identifier.AcceptChildren(this, data); }
        public virtual object VisitInvocationExpression(InvocationExpression invocationExpression, object data) { return invocationExpression.AcceptChildren(this, data); }
        public virtual object VisitAssignmentExpression(AssignmentExpression assignmentExpression, object data) { return assignmentExpression.AcceptChildren(this, data); }
        public virtual object VisitSetterValue(SetterValue setterValue, object data) { return setterValue.AcceptChildren(this, data); }
        public virtual object VisitAccessorDeclaration(AccessorDeclaration accessorDeclaration, object data) { return accessorDeclaration.AcceptChildren(this, data); }
        public virtual object VisitEmptyExpression(EmptyExpression emptyExpression, object data) { return emptyExpression.AcceptChildren(this, data); }
    }
}
