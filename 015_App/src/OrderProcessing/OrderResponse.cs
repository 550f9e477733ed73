namespace OrderProcessing
{
	/// <summary>The answer to a sent request: the text the trading server answered with (null when nothing was sent).</summary>
	public class OrderResponse
	{
		public OrderResponse(string responseJson)
		{
			ResponseJson = responseJson;
		}

		public string ResponseJson { get; }
	}
}
