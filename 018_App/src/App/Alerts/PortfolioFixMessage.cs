/*
 * Defines data-only message types for portfolio models, subscriptions, real-time statistics and
 * system notices, each derived from Message. Each constructor sets the inherited Code to its own
 * constant from the Message base, and that is the only work any of them does.
 * PortfolioModelMessage carries a list of PortfolioModelItem entries and
 * PortfolioStatisticsMessage a list of PortfolioStatisticsItem entries. Both lists start empty, so
 * callers can add to them without a null check.
 */
using com.TalnoNor.Trading.message;
using App.Portfolio;
using System;
using System.Collections.Generic;

namespace App.Alerts
{
	public class PortfolioModelMessage : Message
	{
		private int portfolioId;

		private int modelVersion;

		private string modelName;

		private string description;

		private double weight;

		private DateTime validFrom;

		/// <summary>
		/// Starts as an empty list, but the public setter can replace it, including with null, so
		/// readers can rely on a list only while no caller assigns one.
		/// </summary>
		private List<PortfolioModelItem> items = new List<PortfolioModelItem>();

		public int PortfolioId
		{
			get
			{
				return portfolioId;
			}
			set
			{
				portfolioId = value;
			}
		}

		public int ModelVersion
		{
			get
			{
				return modelVersion;
			}
			set
			{
				modelVersion = value;
			}
		}

		public string ModelName
		{
			get
			{
				return modelName;
			}
			set
			{
				modelName = value;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		public double Weight
		{
			get
			{
				return weight;
			}
			set
			{
				weight = value;
			}
		}

		public DateTime ValidFrom
		{
			get
			{
				return validFrom;
			}
			set
			{
				validFrom = value;
			}
		}

		public List<PortfolioModelItem> Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}

		public PortfolioModelMessage()
			: base()
		{
			// Only the code is set; every other field keeps its default (0, null,
			// DateTime.MinValue) until assigned.
			Code = CODE_SELVIFEN_PORTFOLIO_MODEL_MESSAGE;
		}
	}
	/// <summary>
	/// One entry of a model; Quantity is nullable, so an entry may carry only a Ratio, and a null
	/// quantity is distinct from zero.
	/// </summary>
	public class PortfolioModelItem
	{
		private string symbol;

		private int? quantity;

		private double ratio;

		public string Symbol
		{
			get
			{
				return symbol;
			}
			set
			{
				symbol = value;
			}
		}

		public int? Quantity
		{
			get
			{
				return quantity;
			}
			set
			{
				quantity = value;
			}
		}

		public double Ratio
		{
			get
			{
				return ratio;
			}
			set
			{
				ratio = value;
			}
		}
	}
	public class PortfolioSubscribeMessage : Message
	{
		private int subscriptionId;

		private int subscriptionType;

		private AccountStatus filter;

		private int maxRows;

		public int SubscriptionId
		{
			get
			{
				return subscriptionId;
			}
			set
			{
				subscriptionId = value;
			}
		}

		public int SubscriptionType
		{
			get
			{
				return subscriptionType;
			}
			set
			{
				subscriptionType = value;
			}
		}

		public AccountStatus Filter
		{
			get
			{
				return filter;
			}
			set
			{
				filter = value;
			}
		}

		public int MaxRows
		{
			get
			{
				return maxRows;
			}
			set
			{
				maxRows = value;
			}
		}

		public PortfolioSubscribeMessage()
			: base()
		{
			Code = CODE_SELVIFEN_PORTFOLIO_MODEL_SUBSCRIBE_MESSAGE;
		}
	}
	public class PortfolioStatisticsMessage : Message
	{
		private string statisticsKey;

		private PortfolioStatisticsType statisticsType;

		/// <summary>
		/// Nullable, so an unset threshold is distinct from a threshold of 0.
		/// </summary>
		private double? threshold;

		/// <summary>
		/// The setter below is private, so outside code can change this list's contents but not
		/// swap the list itself, and it stays non-null.
		/// </summary>
		private List<PortfolioStatisticsItem> statisticItems = new List<PortfolioStatisticsItem>();

		public string StatisticsKey
		{
			get
			{
				return statisticsKey;
			}
			set
			{
				statisticsKey = value;
			}
		}

		public PortfolioStatisticsType StatisticsType
		{
			get
			{
				return statisticsType;
			}
			set
			{
				statisticsType = value;
			}
		}

		public double? Threshold
		{
			get
			{
				return threshold;
			}
			set
			{
				threshold = value;
			}
		}

		public List<PortfolioStatisticsItem> StatisticItems
		{
			get
			{
				return statisticItems;
			}
			private set
			{
				statisticItems = value;
			}
		}

		public PortfolioStatisticsMessage()
			: base()
		{
			Code = CODE_SELVIFEN_PORTFOLIO_REALTIME_STATISTICS;
		}
	}
	public partial class PortfolioStatisticsItem
	{
		private double amount;

		private string label;

		private int? count;

		public double Amount
		{
			get
			{
				return amount;
			}
			set
			{
				amount = value;
			}
		}

		public string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
			}
		}

		public int? Count
		{
			get
			{
				return count;
			}
			set
			{
				count = value;
			}
		}
	}
	public class PortfolioSystemMessage : Message
	{
		private int systemCode;

		private ModelKind level;

		private string text;

		private string details;

		private NotificationKind kind;

		/// <summary>
		/// Starts empty; unlike StatisticItems its setter is public, so callers may replace it or
		/// set it to null.
		/// </summary>
		private List<string> arguments = new List<string>();

		public int SystemCode
		{
			get
			{
				return systemCode;
			}
			set
			{
				systemCode = value;
			}
		}

		public ModelKind Level
		{
			get
			{
				return level;
			}
			set
			{
				level = value;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		public string Details
		{
			get
			{
				return details;
			}
			set
			{
				details = value;
			}
		}

		public NotificationKind Kind
		{
			get
			{
				return kind;
			}
			set
			{
				kind = value;
			}
		}

		public List<string> Arguments
		{
			get
			{
				return arguments;
			}
			set
			{
				arguments = value;
			}
		}

		public PortfolioSystemMessage()
			: base()
		{
			Code = CODE_SELVIFEN_PORTFOLIO_SYSTEM_MESSAGE;
		}
	}
}
