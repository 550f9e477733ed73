/*
 * Enums and interfaces that a script host and its scripts share: script and indicator lifecycles,
 * array access, custom columns, credentials, input kinds, line and gradient styles, panel kinds,
 * performance figures and tick states. Many enums give several names to one value, so code sees a
 * name's value, not its spelling, and Enum.ToString on such a value may return any of its names.
 * Members without explicit values are numbered from 0 by position.
 */
using System.Runtime.CompilerServices;

namespace Runtime.Script
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Currency, Function, GradientMode, RowType and StrategyPerformanceType are serializable;
	/// binary serialization writes the underlying number, so reordering members changes what stored
	/// data reads back as.
	/// </summary>
	[Serializable, Obfuscation(ApplyToMembers=true, Exclude=true)]
	internal enum Currency
	{
		Server,
		Account
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum CustomColumnCellActionType
	{
		ButtonClick
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum CustomColumnType
	{
		None,
		Value,
		Button
	}

	/// <summary>
	/// None is the last member, with value 5, so default(CustomSortType) is String, not None.
	/// </summary>
	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum CustomSortType
	{
		String,
		Int,
		Double,
		Long,
		DateTime,
		/// <summary>The module has no custom column to sort.</summary>
		None
	}

	/// <summary>
	/// The codes step by 10 from Empty (0). Casting an int that is not listed, such as 15, still
	/// yields an ErrorCodes value, which Enum.IsDefined rejects.
	/// </summary>
	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum ErrorCodes
	{
		Empty,
		IO_ERROR_OF_FILE = 10,
		IO_ERROR_GENERAL = 20,
		IO_ERROR_WRONG_ARGUMENT = 30,
		IO_ERROR_FAIL_TO_OPEN = 40,
		IO_ERROR_ACCESS = 50,
		TRADE_ERROR_INVALID_PARAMETERS = 60,
		TRADE_ERROR_ACCOUNT_DISABLED = 70,
		TRADE_ERROR_INVALID_ACCOUNT = 80,
		TRADE_ERROR_TIMEOUT = 90,
		TRADE_ERROR_INVALID_PRICE = 100,
		TRADE_ERROR_INVALID_STOP_PRICE = 110,
		TRADE_ERROR_INVALID_AMOUNT = 120,
		TRADE_ERROR_MARKET_CLOSED = 130,
		TRADE_ERROR_TRADING_IS_DISABLED = 140,
		TRADE_ERROR_NOT_ENOUGH_MONEY = 150,
		TRADE_ERROR_NO_PRICES = 160,
		TRADE_ERROR_PRICE_OUT_OF_RANGE = 170,
		TRADE_ERROR_ORDER_IS_LOCKED = 180,
		TRADE_ERROR_ONLY_LONG_POSITIONS_ALLOWED = 190,
		TRADE_ERROR_INVALID_TIFF = 200,
		TRADE_ERROR_INVALID_INSTRUMENT = 210,
		TRADE_ERROR_INVALID_ORDER_ID = 220,
		COMMON_ERROR_INVALID_PARAMETER = 230,
		COMMON_ERROR_UNKNOWN = 240,
		COMMON_ERROR = 250,
		COMMON_ERROR_NO_CONNECTION = 260,
		COMMON_ERROR_NOT_ENOUGH_RIGHTS = 270
	}

	[Serializable, Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum Function
	{
		QuoteLevel1,
		QuoteLevel2,
		QuoteTrades,
		Funds,
		MAM,
		Report,
		Trading,
		LinkedOrders,
		SLTP,
		PartialClose,
		OnePosition,
		TrailingStop,
		MasterPosition
	}

    /// <summary>
    /// Public: TradeApi's Clouds and the scripts name it. FirstOverSecond colours the cloud by
    /// which line is on top (Simple); Horizontal fills it with a linear gradient.
    /// </summary>
    [Serializable, Obfuscation(ApplyToMembers=true, Exclude=true)]
    public enum GradientMode
    {
        None,
        Simple,
        Linear,
        /// <summary>
        /// The aliases add no new values: FirstOverSecond is 1 and Horizontal is 2. A switch
        /// therefore cannot have case labels for both a name and its alias.
        /// </summary>
        FirstOverSecond = Simple,
        Horizontal = Linear
    }

    [Obfuscation(ApplyToMembers=true, Exclude=true)]
    internal enum HistoricalDataStorageType
    {
        Memory,
        Database
    }

	/// <summary>
	/// The indexers take from one to four int indices; [Obsolete] makes the compiler warn at each
	/// use of the type.
	/// </summary>
	[Obsolete, Obfuscation(ApplyToMembers=true, Exclude=true)]
	public interface IArray : Runtime.Shared.Interfaces.IArrayReferenced
	{
	   object this[int index] { get; set; }
	   object this[int index1, int index2] { get; set; }
	   object this[int index1, int index2, int index3] { get; set; }
	   object this[int index1, int index2, int index3, int index4] { get; set; }
	}

	/// <summary>
	/// Its T indexers have the same parameter lists as IArray's object indexers, so a class that
	/// implements both needs an explicit interface implementation for one set; through an IArray
	/// reference, elements read as object.
	/// </summary>
	[Obsolete, Obfuscation(ApplyToMembers=true, Exclude=true)]
	public interface IArray<T> : Runtime.Script.IArray, Runtime.Shared.Interfaces.IArrayReferenced
	{
	   T this[int index] { get; set; }
	   T this[int index1, int index2] { get; set; }
	   T this[int index1, int index2, int index3] { get; set; }
	   T this[int index1, int index2, int index3, int index4] { get; set; }
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public interface ICSharpIndicator : ICSharpScript, IDisposable
	{
		void Init();
		void Complete();
		void Update(TickStatus args);
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public interface ICSharpScript : IDisposable
	{
		void InitModules(bool resetVariables);
		/// <summary>
		/// Disposed has a setter, so the flag can be changed without calling Dispose.
		/// </summary>
		bool Disposed { get; set; }
		string GetGenInfoNodeString();
		void SetInstance(ProjectModel.ErrorReporter proc);
		ICredentials Credentials { get; }
		Runtime.Shared.ProjectType ProjectType { get; }
	}

    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public interface ICredentials
    {
        string Author { get; set; }
        string Description { get; set; }
        string Company { get; set; }
        string Copyrights { get; set; }
        string Version { get; set; }		
        string ProjectName { get; set; }
        DateTime DateOfCreation { get; set; }
        DateTime ExpirationDate { get; set; }
        string Password { get; set; }
    }

    /// <summary>
    /// GetSortValue returns object, so the signature does not fix the sort key's type. Update's
    /// action argument can only be ButtonClick, the single member of CustomColumnCellActionType.
    /// </summary>
    [Obfuscation(ApplyToMembers=true, Exclude=true)]
    internal interface ICustomColumn
    {
        PanelType CurrentPanelType { get; }
        CustomSortType CustomSortType { get; }
        CustomColumnType CustomColumnType { get; }
        void Init();
        void Complete();
        object GetSortValue(Row row);
        string GetDisplayValue(object value, Row row);
        void Update(Row row, CustomColumnCellActionType args);
    }

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public interface IQuote
	{
		DateTime Time { get;}
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum InputType
	{
		Combobox,
		Checkbox,
		Numeric,
		Color,
		Instrument,
		Account,
		String,
		DateTime,
		TimeSpan,
		TimeInterval,
		TimeZoneInfo,
		// Names the scripts use for the same input kinds.
		ComboBox = Combobox,
		ComboList = Combobox,
		Boolean = Checkbox,
		Bool = Checkbox,
		SimpleBool = Checkbox,
		Integer = Numeric,
		Number = Numeric,
		SimpleNumeric = Numeric,
		DoubleNumber = Numeric,
		Generic = Numeric,
		Date = DateTime,
		/// <summary>
		/// Time is TimeInterval (9), not DateTime (7) as Date is; Enum.Parse("Bool") yields
		/// Checkbox (1).
		/// </summary>
		Time = TimeInterval
	}

   /// <summary>
   /// Public: TradeApi's Lines and Thresholds hand it to scripts. The codes are the chart's line
   /// styles (Charting.ChartToolLabels): Dash is 6, Histogram 7, Symbols 8, Ladder 10.
   /// </summary>
   [Obfuscation(ApplyToMembers=true, Exclude=true)]
   public enum LineStyle
   {
      SimpleChart,
      DotChart,
      DotLineChart,
      IsoDotChart,
      ShapedChart,
      ShapedDotChart,
      ShapedDoubleDotChart,
      HistogrammChart,
      ArrowChart,
      HorizontalLine,
      Ladder,
      // Names the scripts use for the same styles.
      Solid = SimpleChart,
      Dot = DotChart,
      DotLine = DotLineChart,
      IsoDot = IsoDotChart,
      /// <summary>
      /// Dash and Dashed both equal ShapedDoubleDotChart; ShapedChart, ShapedDotChart and
      /// HorizontalLine have no alias.
      /// </summary>
      Dash = ShapedDoubleDotChart,
      Dashed = ShapedDoubleDotChart,
      Histogram = HistogrammChart,
      Symbol = ArrowChart,
      Stair = Ladder
   }

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum PanelType
	{
	   NotSpecified,
	   Watchlist,
	   MarketDepth,
	   PositionBalance,
	   CurrenciesExsposure,
	   Positions,
	   Orders,
	   OrderHistory,
	   EventLog,
	   TimeSales,
	   FilledOrders,
	   Accounts,
	   // The new-project wizard's panel kinds of a custom-column project (shown by the localized
	   // "builder.createprojectform." + name; Basic preselected, Lower the fallback).
	   Lower,
	   Basic,
	   /// <summary>
	   /// None here has value 14; the zero value, and so default(PanelType), is NotSpecified.
	   /// </summary>
	   None,
	   Margin,
	   Medium,
	   Higher,
	   Extended,
	   NSystem,
	   Detailed
	}

    [Serializable, Obfuscation(ApplyToMembers=true, Exclude=true)]
    internal enum RowType
    {
        Total,
        Buy,
        Sell
    }

	/// <summary>
	/// There are 31 members, valued 0 to 30 by position; the names are only labels, and no
	/// computation is defined here.
	/// </summary>
	[Serializable, Obfuscation(ApplyToMembers=true, Exclude=true)]
	internal enum StrategyPerformanceType
	{
		StartCapital,
		EndCapital,
		GainPercent,
		AbsoluteDrawdown,
		MaximalDrawdown,
		RelativeDrawdown,
		RecoveryFactor,
		SkippedQuotes,
		Gross,
		Net,
		Fee,
		NetGross,
		AllTrades,
		AvgGross,
		AvgTradesPerDay,
		AvgTimeInMarket,
		WinningTrades,
		TotalWinnersGross,
		AvgWin,
		MaxConsecutiveWins,
		LargestWinner,
		LosingTrades,
		TotalLosersGross,
		AvgLoss,
		MaxConsecutiveLoss,
		LargestLoser,
		ProfitFactor,
		PayoffRatio,
		SharpeRatio,
		WinningLosingRatio,
		ExpectedPayoff
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum TickStatus
	{
		/// <summary>
		/// Only three distinct values exist, so in a switch a case for an alias such as NewBar
		/// duplicates IsHistory's and does not compile.
		/// </summary>
		IsHistory,
		IsBar,
		IsQuote,
		// A bar replayed from history (the host's NextBar while it recalculates).
		History = IsHistory,
		NewBar = IsHistory,
		NewCandle = IsHistory,
		FullRecalculation = IsHistory,
		// A new bar opened live: the previous one is complete.
		RealTime = IsBar,
		Completed = IsBar,
		AddLast = IsBar,
		Close = IsBar,
		// A quote on the open bar (the host's OnQuote, also once a bar in a replay).
		Opened = IsQuote
	}
}
