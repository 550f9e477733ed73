/*
 * Declares the syntax layer's shared contracts: two small enums, a visitor pair in which a node's
 * Accept hands itself and a caller-supplied data object to an IVisitor2 overload, a disposable
 * parser interface, and a field lookup.
 */
namespace Syntax
{
	public enum NodeFlags
	{
		None,
		Flag1,
		Flag2,
	}
	public enum ParseMode
	{
		Disabled,
		Enabled,
	}
	public interface IVisitable
	{
		Location Left { get; }
		Location Right { get; }
		/// <summary>
		/// Whatever the chosen Visit overload returns comes back from Accept, with data passed
		/// through unchanged.
		/// </summary>
		object Accept(IVisitor2 visitor, object data);
	}
	public interface IVisitor2
	{
		object Visit(IVisitable special, object data);
		object Visit(afs special, object data);
		object Visit(aft special, object data);
		object Visit(afy special, object data);
	}
	public interface IParser : System.IDisposable
	{
		cx.aho Errors { get; }
		cx.ahg Lexer { get; }
		Layout.aiu CompilationUnit { get; }
		bool ParseMethodBodies { get; set; }
		void Parse();
		Layout.aiv ParseExpression();
		Layout.ais ParseBlock();
		System.Collections.Generic.List<Layout.ILayoutNode> ParseTypeMembers();
	}
	public interface IFieldResolver
	{
		bool HasField(string fullTypeName, string fieldName);
	}
}
