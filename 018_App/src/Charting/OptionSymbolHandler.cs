/*
 * Callback carrying an option's symbol, expiry year, month and day, strike price and an integer
 * put-call code.
 */
namespace Charting
{
	public delegate void OptionSymbolHandler(string symbol, int expYear, int expMonth, int expDay, decimal strikePrice, int putCall);
}
