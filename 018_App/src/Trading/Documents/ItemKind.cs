/*
 * Item kinds None, Namespace, Type, Member and Statement, valued 0 to 4.
 */
namespace Trading.Documents
{
	public enum ItemKind
	{
		None,
		Namespace,
		Type,
		Member,
		Statement
	}
}
