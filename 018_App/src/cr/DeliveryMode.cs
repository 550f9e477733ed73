/*
 * Delivery choices Immediate 0, Queued 1 and Batched 2.
 */
namespace cr
{
	public enum DeliveryMode
	{
		Immediate = 0,
		Queued,
		Batched
	}
}
