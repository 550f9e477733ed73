using System.Collections.Generic;
using com.TalnoNor.Trading.commons.options;
using OrderEntry2;
using PricingModels;
using Trading.Orders;

namespace PricingLibrary
{
	public static partial class BlackScholes
	{
		/// <summary>
		/// The analysed papers as the pricing model takes them, each with the chart type and the line settings of the
		/// calculation. basePrice is the underlying's price now: the first paper's that has one (an option's
		/// underlying price, else the last price of the underlying or of the paper's own instrument). Null when there
		/// is no paper to analyse.
		/// </summary>
		public static List<OptionStockModel> GetPortfolioOptionStocks(ChartTypeModel chartType, List<PaperOrder> papers, TradeSettings settings, out double basePrice)
		{
			basePrice = 0;
			if (papers == null || papers.Count == 0)
			{
				return null;
			}

			var stocks = new List<OptionStockModel>();
			foreach (PaperOrder paper in papers)
			{
				if (paper == null || paper.Instrument == null)
				{
					continue;
				}
				bool isOption = paper.Instrument.isOptionSymbol();
				double underlying = isOption ? paper.UnderlyingPrice : 0;
				if (underlying <= 0)
				{
					var baseInstrument = isOption ? paper.ForwardBaseInstrument : paper.Instrument;
					underlying = baseInstrument != null ? baseInstrument.Level1.getLastPrice(paper.Account, true) : 0;
				}
				if (basePrice <= 0 && underlying > 0)
				{
					basePrice = underlying;
				}
				double entryPrice = paper.Position != null ? paper.Position.AveragePrice : paper.Price;
				if (isOption && paper.MarketPrice > 0)
				{
					entryPrice = paper.MarketPrice;
				}
				stocks.Add(new OptionStockModel
				{
					IsOption = isOption,
					IsCall = paper.PutCall == 0,
					Strike = paper.StrikePrice,
					Quantity = (paper.BuySell == 10000 ? 1 : -1) * paper.ScaledAmount,
					EntryPrice = entryPrice,
					DaysToExpire = paper.DaysToExpire,
					Volatility = paper.ImpliedVolatility,
					Rate = paper.RiskFreeRate,
					ChartType = chartType,
					Settings = settings
				});
			}
			if (stocks.Count == 0)
			{
				return null;
			}
			foreach (OptionStockModel stock in stocks)
			{
				stock.BasePrice = basePrice;
			}
			return stocks;
		}
	}
}
