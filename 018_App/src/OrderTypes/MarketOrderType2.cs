/*
 * Market order variant that reports id 0 and recreates itself through CreateNew, inheriting
 * everything else.
 */
namespace OrderTypes
{
	public class MarketOrderType2 : MarketOrderType
	{
		public override int OrderTypeId
		{
			get
			{
				return 0;
			}
		}

		public MarketOrderType2()
		{
			this.InitProperties();
		}

		public override OrderTypeBase CreateNew()
		{
			return new MarketOrderType2();
		}
	}
}
