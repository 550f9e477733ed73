/*
 * Element kinds from None 0 through Block and Statement to Expression 3.
 */
namespace Trading.Documents.Model
{
	public enum ElementKind
	{
		None = 0,
		Block,
		Statement,
		Expression
	}
}
