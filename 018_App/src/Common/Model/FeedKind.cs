/*
 * Feed choices with explicit values Default 0, Primary 1 and Secondary 2.
 */
namespace Common.Model
{
	public enum FeedKind
	{
		Default = 0,
		Primary = 1,
		Secondary = 2
	}
}
