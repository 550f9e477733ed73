// Stand-in for the syntax tree library's visitor contract (see TextLocation.cs): one Visit method for each node
// kind of this stand-in; a node's AcceptVisitor calls the one for its kind.
using Visuals;

namespace Trading.Parser
{
    public interface IAstVisitor
    {
        object VisitCompilationUnit(CompilationUnit compilationUnit, object data);
        object VisitNamespaceBlock(NamespaceBlock namespaceBlock, object data);
        object VisitTypeDeclaration(TypeDeclaration typeDeclaration, object data);
        object VisitMethodDeclaration(MethodDeclaration methodDeclaration, object data);
        object VisitConstructorDeclaration(ConstructorDeclaration constructorDeclaration, object data);
        object VisitParameterDeclaration(ParameterDeclaration parameterDeclaration, object data);
        object VisitTypeReference(TypeReference typeReference, object data);
        object VisitBlockStatement(BlockStatement blockStatement, object data);
        object VisitExpressionStatement(ExpressionStatement expressionStatement, object data);
        object VisitLocalVariableDeclaration(LocalVariableDeclaration localVariableDeclaration, object data);
        object VisitVariableDeclaration(VariableDeclaration variableDeclaration, object data);
        object VisitIfElseStatement(IfElseStatement ifElseStatement, object data);
        object VisitElseIfSection(ElseIfSection elseIfSection, object data);
        object VisitForStatement(ForStatement forStatement, object data);
        object VisitForeachStatement(ForeachStatement foreachStatement, object data);
        object VisitDoLoopStatement(DoLoopStatement doLoopStatement, object data);
        object VisitSwitchStatement(SwitchStatement switchStatement, object data);
        object VisitSwitchSection(SwitchSection switchSection, object data);
        object VisitReturnStatement(ReturnStatement returnStatement, object data);
        object VisitThrowStatement(ThrowStatement throwStatement, object data);
        object VisitBreakStatement(BreakStatement breakStatement, object data);
        object VisitPrimitiveExpression(PrimitiveExpression primitiveExpression, object data);
        object VisitIdentifier(Identifier identifier, object data);
        object VisitInvocationExpression(InvocationExpression invocationExpression, object data);
        object VisitAssignmentExpression(AssignmentExpression assignmentExpression, object data);
        object VisitSetterValue(SetterValue setterValue, object data);
        object VisitAccessorDeclaration(AccessorDeclaration accessorDeclaration, object data);
        object VisitEmptyExpression(EmptyExpression emptyExpression, object data);
    }
}
