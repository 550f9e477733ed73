using System;
using System.ComponentModel;
using Position = OrderTypes.Position2;

namespace OrderTypes
{
	public delegate void BasketOrderHandler(BasketOrder basketOrder);

	public enum TradeSide
	{
		Side0 = 0,
		Side1 = 1
	}

	public enum OrderRole
	{
		Role0 = 0,
		Role1 = 1,
		Role4 = 4,
		Role3 = 3,
		Role5 = 4,
		Role6 = 5,
		Role7 = 6,
		Role8 = 7,
		// The session schedule keys its periods by day of week (0-6, DayOfWeek's values) and
		// uses the next key for a shortened holiday (Session.FindSessionPeriodsForDate).
		Holiday = Role8
	}

	public delegate void PaperHandler(Position paper);

	/// <summary>
	/// Each Description carries the operator text. Values 0 to 9 are explicit.
	/// </summary>
	public enum ComparisonOperator
	{
		[Description("=")]
		Equal = 0,
		[Description("!=")]
		NotEqual = 1,
		[Description("PRESENT")]
		Present = 2,
		[Description("NOT PRESENT")]
		NotPresent = 3,
		[Description(">")]
		Greater = 4,
		[Description(">=")]
		GreaterOrEqual = 5,
		[Description("<")]
		Less = 6,
		[Description("<=")]
		LessOrEqual = 7,
		// Text conditions (the alert screen offers them beside the others).
		[Description("CONTAINS")]
		Contains = 8,
		[Description("NOT CONTAINS")]
		NotContains = 9,
		[Description("STARTS WITH")]
		Start = 10,
		[Description("ENDS WITH")]
		End = 11,
		[Description("IN")]
		In = 12
	}

	public delegate void PaperQuoteHandler(Position paper, bool byQuote);

	public enum TimeFrame
	{
		Frame0 = 0,
		Frame1 = 1,
		Frame2 = 2,
		Frame3 = 3,
		// The names the option volatility uses for the quote it prices (VolatilitySmileCalculator,
		// VannaVolgaModel.curveSource): the ask, the middle of ask and bid, the bid, the last trade.
		placeBid = Frame0,
		middle = Frame1,
		take = Frame2,
		by = Frame3
	}

	public enum ChartKind
	{
		Kind0 = 0,
		Kind1 = 1,
		// Which end of the main session Session.GetTradeDateCorrectedTimeUTC takes: its start
		// (the opening time); any other value takes its end.
		SessionStart = Kind0,
		TIME_opening = Kind0,
		// The instrument details panel's names: None takes the start (a first trade date), UTC the end.
		None = Kind0,
		UTC = Kind1
	}

	public delegate void AccountGroupHandler(AccountGroup accGroup);

	public delegate void AccountHandler(AccountGroup accGroup, string account);

	/// <summary>
	/// Both methods receive bid and ask, so either computed side can depend on the other.
	/// </summary>
	public interface IPriceCalculator
	{
		double CalcBid(double bid, double ask, IInstrument ins);
		double CalcAsk(double bid, double ask, IInstrument ins);
	}

	/// <summary>
	/// Only None (0) exists.
	/// </summary>
	public enum ExecutionFlag
	{
		None = 0
	}

	public enum ValidityType
	{
		Type0 = 0,
		Type1 = 1,
		Type2 = 2,
		Type3 = 3,
		Type4 = 4,
		Type5 = 5,
		Type6 = 6,
		Type7 = 7,
		Type8 = 8,
		Type9 = 9,
		Type10 = 10
	}

	public delegate void StartHandler();

	public delegate void StopHandler();

	public delegate void ObjectHandler(object obj);

	/// <summary>
	/// The price an order type is placed at: the open (market) price, its limit price (a take
	/// profit), or its stop price (a stop loss; a trailing stop floats as one).
	/// </summary>
	public enum AlertLevel2
	{
		Level0 = 0,
		Level1 = 1,
		Level2 = 2,
		OpenPrice = Level0,
		LimitPrice = Level1,
		TakeProfit = Level1,
		StopPrice = Level2,
		StopLoss = Level2,
		Float = Level2
	}

	public delegate AlertAction2 AlertResponseHandler(int code, Alert alert);

	public enum AlertKind
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
		Kind4 = 4,
		Kind5 = 5,
		Kind6 = 6,
		Kind7 = 7,
		Kind8 = 8,
		// The mode the order ticket is opened in (OrderDetails.Triggers), under the names the order
		// types read: modifying an existing order, and the SL-only mode that leaves OCO out.
		// The obfuscated rendering names the same values OrderStateKind.Modify and XYEndpoints.
		Option = Kind1,
		OnlyWithSLOption4 = Kind4
	}

	public delegate Alert AlertFactory();

	/// <summary>
	/// Mutable struct: changing a field on a copy taken from a list or property leaves the stored
	/// value unchanged.
	/// </summary>
	public struct TimedSequence
	{
		public int Number;
		public DateTime Time;

		// A group order's per-instrument time in force and its expiry.
		public int TimeInForce => Number;

	}
}
