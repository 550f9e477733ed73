using System;
using System.Collections.Generic;

namespace Charting3
{
	public enum HistoryPeriod
	{
		Tick = 0,
		Minute = 1,
		Hour = 2,
		Day = 3,
		Week = 4,
		Month = 5,
		Year = 6,

		// The stage of a history request that LoadProgress shows (HistoryRequest.SetProgressState).
		Sorting = Tick,
		Build = Minute,
		BuildHistory = Hour,
		Loading = Day,
		LoadHistory = Week,
		LoadHistoryPercent = Month,
		UpdatingCCyCachedHistory = Sorting,
		Caching = Build,
		PrepareToUploadHistory = Loading,
		LoadingHistory = LoadHistory,
		LoadingHistoryProgress = LoadHistoryPercent,
	}

	[Flags]
	public enum ChartElements
	{
		None = 0,
		Open = 1,
		High = 2,
		Low = 4,
		All = 7,
		/// <summary>
		/// How much of a history folder a catalog reads: only the files' headers, only how many
		/// files there are, or the whole content when a header gives no length (All includes it).
		/// </summary>
		Headers = Open,
		CountOnly = High,
		FullContent = Low,
	}

	public interface IBarInfo
	{
		/// <summary>
		/// Only Info is settable; the time bounds are fixed per bar.
		/// </summary>
		VolumeStatistics Info { get; set; }
		System.DateTime LeftTime{ get; }
		System.DateTime RightTime{ get; }
	}

	public interface IBarCollection
	{
		int Count { get; }
		IBarInfo this[int index]{ get; }
		VolumeHistoryMode GetVolumeHistoryMode();
		/// <summary>
		/// Tells whether a bar's RightTime belongs to that bar or to the next one.
		/// </summary>
		bool IsIncludeRightBorder { get; }
	}

	/// <summary>
	/// Where an instrument's volume comes from: the actual traded volume, or a count of the quotes
	/// (ticks).
	/// </summary>
	public enum VolumeHistoryMode
	{
		Cumulative = 0,
		Snapshot = 1,
		Actual = Cumulative,
		FromQuotes = Snapshot,
		TickCount = Snapshot,
		// The time-and-sales panel's names: trades carry their real size (Tick3), or trades are
		// built from the quotes (Tick2) with the side from a tick test.
		RealVolumeWSingleTick = Actual,
		RealVolumeMultiplyByPrice = FromQuotes,
	}

	public enum SeriesType
	{
		Line = 0,
		Bar = 1,
		Candle = 2,
		/// <summary>
		/// The trade analysis of a chart mode: plain bid/ask bars, clusters, market profile.
		/// </summary>
		BidAsk = Line,
		Cluster = Bar,
		MarketProfile = Candle,
	}

	public delegate void QuoteHandler(App.Alerts.QuoteController quoteController, ChartHost sender);
	/// <summary>
	/// The data list is passed by ref, so a handler may replace the list itself, not just change
	/// what it contains.
	/// </summary>
	public delegate void HistoryLoadingHandler(App.Alerts.QuoteController quoteController, ref System.Collections.Generic.List<BaseInterval> data, HistoryRequest historyParams);

	public enum VolumeMode2
	{
		Absolute = 0,
		Relative = 1,
		Hidden = 2,
		// The direction of a line-break or point-and-figure column.
		Up = Relative,
		Down = Hidden,
	}

	/// <summary>
	/// Reports the old and new lengths of the resized chart host.
	/// </summary>
	public delegate void CashItemResizedHandler(ChartHost cashItem, int oldLength, int newLength);

	public enum LoadState
	{
		Idle = 0,
		Loading = 1,
		// The names the bar series give it: quotes are merged into the bars (real time) until a
		// history load starts, which disables them (the past). The line-break series reads the
		// value 0 as the disabled state (QueueChart.newQuote).
		MERGE = 1,
		Реальное = MERGE,
		DISABLE_QUOTES = 0,
		Прошлое = DISABLE_QUOTES,
	}

	internal interface IHistoryChartSource : App.Alerts.IQuoteListener
	{
		event System.Action BeforeLoadHistory;
		event System.Action AfterLoadHistory;
		event System.Action<BaseInterval, DateTime> OnNextBarOnQuote;
		event System.Action<BaseInterval, DateTime> OnModifyBarOnQuote;
		event System.Action<BaseInterval> OnNextBarOnHistory;
		event System.Action<BaseInterval> OnLastBarUncompletedOnHistory;
		event System.Action<com.TalnoNor.Trading.message.QuoteMessage> OnQuoteProcessed;
		event System.Action<BaseInterval> OnLastBIChanged;
		event System.Action<System.Collections.Generic.List<BaseInterval>> OnApplyBuildedBarsOnHistory;

		/// <summary>
		/// Begin prefixes the asynchronous form; callBack is the completion notice, and the bool
		/// reports whether the request started.
		/// </summary>
		bool BeginReload(int count, System.EventHandler callBack, bool forceDownload, HistoryRequest historyParams);
		bool Reload(int count, System.EventHandler callBack, bool forceDownload, HistoryRequest historyParams);
		/// <summary>
		/// Replaces the history with bars already built, shifted by the server offset.
		/// </summary>
		void Reload(System.Collections.Generic.List<BaseInterval> data, int serverOffset);
		void Remove();
	}

	internal enum PaintStage
	{
		Background = 0,
		Grid = 1,
		Series = 2,
		Overlay = 3,
		// The names the bar series give the stages of a bar's border (normal, left, right, ready).
		Normal = Background,
		Left = Grid,
		Right = Series,
		Ready = Overlay,
	}

	internal enum PaintLayer
	{
		Back = 0,
		Middle = 1,
		Front = 2,
		// The names the point-and-figure and line-break series give the change a quote makes.
		NoChange = Back,
		JustBar = Middle,
		TurnOverAndNewBar = Front,
	}

	public enum ScaleMode
	{
		Linear = 0,
		Logarithmic = 1,
		// The side of a book (level 2) the quote cache keeps.
		BID = Linear,
		Bid = Linear,
		ASK = Logarithmic,
		Offer = Logarithmic,
	}

	public enum AxisSide
	{
		Left = 0,
		Right = 1,
		// Whether the book aggregates the entries of one price level.
		AggregateSameLevel = Left,
		Unaggregated = Right,
	}

	[Flags]
	public enum GridFlags
	{
		None = 0,
		/// <summary>
		/// Value 1 is unused, and Both is its own bit (8), not Horizontal | Vertical (6).
		/// </summary>
		Horizontal = 2,
		Vertical = 4,
		Both = 8,
		// The checks a book merge may skip.
		IgnoreSizeDiff = Horizontal,
		IgnoreTimeDiff = Vertical,
		NeedExploreRecoveryOrder = Both,
	}

	public enum LabelVisibility
	{
		Hidden = 0,
		Shown = 1,
		// The market type of a route's book: OTC (by market maker) or exchange (a sorted list).
		OTC = Hidden,
		Exchange = Shown,
		ListCollection = Shown,
	}

	public enum DrawTool
	{
		Cursor = 0,
		Crosshair = 1,
		Line = 2,
	}
}
