/*
 * Declares a visitor over syntax tree nodes: one Visit method per node type, each taking the node
 * and a caller-supplied data object and returning an object. The node types cover declarations,
 * statements, expressions and type references. They include forms such as AddHandler, ReDim,
 * Erase, OnError, Resume and With alongside fixed, stackalloc, unsafe, checked and yield. Because
 * data and results are untyped, an implementation decides what it passes down and what it returns,
 * and casts where it needs more.
 */
using Layout;

namespace Syntax
{
    /// <summary>
    /// The interface has 101 methods and no default bodies, so a class implementing it must write
    /// all of them, and adding a node type here breaks every implementation until it gains the new
    /// method.
    /// </summary>
    public interface IVisitor
    {
        /// <summary>
        /// AddHandlerStatement and RemoveHandlerStatement are node types apart from the event
        /// declaration and its add, raise and remove regions further down.
        /// </summary>
        object VisitAddHandlerStatement(AddHandlerStatement addHandlerStatement, object data);
        object VisitAddressOfExpression(AddressOfExpression addressOfExpression, object data);
        object VisitAnonymousMethodExpression(AnonymousMethodExpression anonymousMethodExpression, object data);
        object VisitArrayCreateExpression(ArrayCreateExpression arrayCreateExpression, object data);
        object VisitArrayInitializerExpression(ArrayInitializerExpression arrayInitializerExpression, object data);
        object VisitAssignmentExpression(AssignmentExpression assignmentExpression, object data);
        /// <summary>
        /// The file has no using System, so Attribute here names the syntax node type, not
        /// System.Attribute.
        /// </summary>
        object VisitAttribute(Attribute attribute, object data);
        object VisitAttributeSection(AttributeSection attributeSection, object data);
        object VisitBaseReferenceExpression(BaseReferenceExpression baseReferenceExpression, object data);
        /// <summary>
        /// Operators have one node type per arity: binary here and unary in
        /// VisitUnaryOperatorExpression.
        /// </summary>
        object VisitBinaryOperatorExpression(BinaryOperatorExpression binaryOperatorExpression, object data);
        object VisitBlockStatement(BlockStatement blockStatement, object data);
        object VisitBreakStatement(BreakStatement breakStatement, object data);
        object VisitCaseLabel(CaseLabel caseLabel, object data);
        object VisitCastExpression(CastExpression castExpression, object data);
        object VisitCatchClause(CatchClause catchClause, object data);
        /// <summary>
        /// Checked and unchecked each have an expression form and a statement form, visited by
        /// separate methods.
        /// </summary>
        object VisitCheckedExpression(CheckedExpression checkedExpression, object data);
        object VisitCheckedStatement(CheckedStatement checkedStatement, object data);
        object VisitClassReferenceExpression(ClassReferenceExpression classReferenceExpression, object data);
        object VisitCompilationUnit(CompilationUnit compilationUnit, object data);
        object VisitConditionalExpression(ConditionalExpression conditionalExpression, object data);
        object VisitConstructorDeclaration(ConstructorDeclaration constructorDeclaration, object data);
        object VisitConstructorInitializer(ConstructorInitializer constructorInitializer, object data);
        object VisitContinueStatement(ContinueStatement continueStatement, object data);
        object VisitDeclareDeclaration(DeclareDeclaration declareDeclaration, object data);
        object VisitDefaultValueExpression(DefaultValueExpression defaultValueExpression, object data);
        /// <summary>
        /// DelegateDeclaration, DestructorDeclaration, OperatorDeclaration and the other
        /// declaration kinds each have a method of their own.
        /// </summary>
        object VisitDelegateDeclaration(DelegateDeclaration delegateDeclaration, object data);
        object VisitDestructorDeclaration(DestructorDeclaration destructorDeclaration, object data);
        object VisitDirectionExpression(DirectionExpression directionExpression, object data);
        object VisitDoLoopStatement(DoLoopStatement doLoopStatement, object data);
        /// <summary>
        /// An ElseIfSection has its own method, apart from VisitIfElseStatement.
        /// </summary>
        object VisitElseIfSection(ElseIfSection elseIfSection, object data);
        object VisitEmptyStatement(EmptyStatement emptyStatement, object data);
        object VisitEndStatement(EndStatement endStatement, object data);
        object VisitEraseStatement(EraseStatement eraseStatement, object data);
        object VisitErrorStatement(ErrorStatement errorStatement, object data);
        /// <summary>
        /// Events have add, raise and remove regions as distinct node types, in the same way that
        /// properties have get and set regions.
        /// </summary>
        object VisitEventAddRegion(EventAddRegion eventAddRegion, object data);
        object VisitEventDeclaration(EventDeclaration eventDeclaration, object data);
        object VisitEventRaiseRegion(EventRaiseRegion eventRaiseRegion, object data);
        object VisitEventRemoveRegion(EventRemoveRegion eventRemoveRegion, object data);
        object VisitExitStatement(ExitStatement exitStatement, object data);
        object VisitExpressionStatement(ExpressionStatement expressionStatement, object data);
        object VisitFieldDeclaration(FieldDeclaration fieldDeclaration, object data);
        object VisitFieldReferenceExpression(FieldReferenceExpression fieldReferenceExpression, object data);
        object VisitFixedStatement(FixedStatement fixedStatement, object data);
        /// <summary>
        /// Loops come as four node types: foreach, for-next, for and do-loop.
        /// </summary>
        object VisitForeachStatement(ForeachStatement foreachStatement, object data);
        object VisitForNextStatement(ForNextStatement forNextStatement, object data);
        object VisitForStatement(ForStatement forStatement, object data);
        /// <summary>
        /// GotoCaseStatement is a node type apart from the plain GotoStatement.
        /// </summary>
        object VisitGotoCaseStatement(GotoCaseStatement gotoCaseStatement, object data);
        object VisitGotoStatement(GotoStatement gotoStatement, object data);
        object VisitIdentifierExpression(IdentifierExpression identifierExpression, object data);
        object VisitIfElseStatement(IfElseStatement ifElseStatement, object data);
        object VisitIndexerDeclaration(IndexerDeclaration indexerDeclaration, object data);
        object VisitIndexerExpression(IndexerExpression indexerExpression, object data);
        /// <summary>
        /// InnerClassTypeReference, TypeReference and TypeReferenceExpression are three distinct
        /// node types, each with its own method.
        /// </summary>
        object VisitInnerClassTypeReference(InnerClassTypeReference innerClassTypeReference, object data);
        object VisitInterfaceImplementation(InterfaceImplementation interfaceImplementation, object data);
        object VisitInvocationExpression(InvocationExpression invocationExpression, object data);
        object VisitLabelStatement(LabelStatement labelStatement, object data);
        /// <summary>
        /// LocalVariableDeclaration and FieldDeclaration are separate, so changing how declared
        /// variables are handled may touch both methods as well as VisitVariableDeclaration.
        /// </summary>
        object VisitLocalVariableDeclaration(LocalVariableDeclaration localVariableDeclaration, object data);
        object VisitLockStatement(LockStatement lockStatement, object data);
        object VisitMethodDeclaration(MethodDeclaration methodDeclaration, object data);
        object VisitNamedArgumentExpression(NamedArgumentExpression namedArgumentExpression, object data);
        /// <summary>
        /// Every method's return type is object, so a visitor that computes nothing may simply
        /// return null.
        /// </summary>
        object VisitNamespaceDeclaration(NamespaceDeclaration namespaceDeclaration, object data);
        object VisitObjectCreateExpression(ObjectCreateExpression objectCreateExpression, object data);
        object VisitOnErrorStatement(OnErrorStatement onErrorStatement, object data);
        object VisitOperatorDeclaration(OperatorDeclaration operatorDeclaration, object data);
        object VisitOptionDeclaration(OptionDeclaration optionDeclaration, object data);
        object VisitParameterDeclarationExpression(ParameterDeclarationExpression parameterDeclarationExpression, object data);
        object VisitParenthesizedExpression(ParenthesizedExpression parenthesizedExpression, object data);
        /// <summary>
        /// Pointer access, sizeof, stackalloc, fixed and unsafe each have their own node type.
        /// </summary>
        object VisitPointerReferenceExpression(PointerReferenceExpression pointerReferenceExpression, object data);
        object VisitPrimitiveExpression(PrimitiveExpression primitiveExpression, object data);
        /// <summary>
        /// PropertyDeclaration has its get and set regions as separate node types with their own
        /// methods, and IndexerDeclaration is separate too.
        /// </summary>
        object VisitPropertyDeclaration(PropertyDeclaration propertyDeclaration, object data);
        object VisitPropertyGetRegion(PropertyGetRegion propertyGetRegion, object data);
        object VisitPropertySetRegion(PropertySetRegion propertySetRegion, object data);
        object VisitRaiseEventStatement(RaiseEventStatement raiseEventStatement, object data);
        object VisitReDimStatement(ReDimStatement reDimStatement, object data);
        object VisitRemoveHandlerStatement(RemoveHandlerStatement removeHandlerStatement, object data);
        object VisitResumeStatement(ResumeStatement resumeStatement, object data);
        object VisitReturnStatement(ReturnStatement returnStatement, object data);
        object VisitSizeOfExpression(SizeOfExpression sizeOfExpression, object data);
        object VisitStackAllocExpression(StackAllocExpression stackAllocExpression, object data);
        object VisitStopStatement(StopStatement stopStatement, object data);
        /// <summary>
        /// A switch is split into SwitchStatement, SwitchSection and CaseLabel node types, each
        /// with its own method.
        /// </summary>
        object VisitSwitchSection(SwitchSection switchSection, object data);
        object VisitSwitchStatement(SwitchStatement switchStatement, object data);
        object VisitTemplateDefinition(TemplateDefinition templateDefinition, object data);
        object VisitThisReferenceExpression(ThisReferenceExpression thisReferenceExpression, object data);
        object VisitThrowStatement(ThrowStatement throwStatement, object data);
        /// <summary>
        /// TryCatchStatement and CatchClause are separate node types, as are ThrowStatement and the
        /// OnErrorStatement, ResumeStatement and ErrorStatement forms.
        /// </summary>
        object VisitTryCatchStatement(TryCatchStatement tryCatchStatement, object data);
        object VisitTypeDeclaration(TypeDeclaration typeDeclaration, object data);
        object VisitTypeOfExpression(TypeOfExpression typeOfExpression, object data);
        /// <summary>
        /// TypeOfIsExpression is a node type apart from TypeOfExpression.
        /// </summary>
        object VisitTypeOfIsExpression(TypeOfIsExpression typeOfIsExpression, object data);
        object VisitTypeReference(TypeReference typeReference, object data);
        object VisitTypeReferenceExpression(TypeReferenceExpression typeReferenceExpression, object data);
        object VisitUnaryOperatorExpression(UnaryOperatorExpression unaryOperatorExpression, object data);
        object VisitUncheckedExpression(UncheckedExpression uncheckedExpression, object data);
        object VisitUncheckedStatement(UncheckedStatement uncheckedStatement, object data);
        object VisitUnsafeStatement(UnsafeStatement unsafeStatement, object data);
        object VisitUsing(Using @using, object data);
        object VisitUsingDeclaration(UsingDeclaration usingDeclaration, object data);
        object VisitUsingStatement(UsingStatement usingStatement, object data);
        /// <summary>
        /// VariableDeclaration has its own method, apart from LocalVariableDeclaration and
        /// FieldDeclaration.
        /// </summary>
        object VisitVariableDeclaration(VariableDeclaration variableDeclaration, object data);
        object VisitWithStatement(WithStatement withStatement, object data);
        /// <summary>
        /// Interface member order has no effect on implementers, so a method for a new node type
        /// can go anywhere in the list.
        /// </summary>
        object VisitYieldStatement(YieldStatement yieldStatement, object data);
    }
}
