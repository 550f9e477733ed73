/*
 * Levels Unknown -1 and None 0, then Low 100, Medium 150 and High 200.
 */
namespace Trading.History
{
	public enum ReloadPolicy
	{
		Unknown = -1,
		None = 0,
		Low = 100,
		Medium = 150,
		High = 200
	}
}
