/*
 * Transaction direction: None 0, Incoming 1 or Outgoing 2.
 */
namespace Common.Model
{
	public enum TransactionKind
	{
		None = 0,
		Incoming,
		Outgoing
	}
}
