/*
 * Internal rule kind: None 0, Include 1 or Exclude 2.
 */
namespace Trading.Internal2
{
	internal enum RuleKind
	{
		None = 0,
		Include,
		Exclude
	}
}
