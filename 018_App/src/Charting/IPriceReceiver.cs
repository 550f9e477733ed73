/*
 * Receives one decimal price per SetPrice call.
 */
namespace Charting
{
	public interface IPriceReceiver
	{
		void SetPrice(decimal price);
	}
}
