/*
 * Runs a script as a trading strategy tied to one instrument and timeframe. It subscribes to
 * quotes through a quote cache, attaches itself to a chart host, and on each quote either queues a
 * calculation on an event queue (real time) or calculates at once. Trade, position, open-order and
 * order-history messages from the trade manager are filtered by the order and position ids the
 * strategy registered. Messages not yet known to be its own are parked in pending lists and
 * replayed when a new id is registered. Settings travel as DynProperty lists through Properties
 * and callBack, and SaveToXml/LoadFromXml persist them with the journal, trades and statistics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

using App.Alerts;
using Bytecode;
using Charting;
using Charting3;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Connections;
using OrderTypes;
using ProjectModel;
using ScriptEngine;
using TradeHistory;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using LorbeVik.Cache.Routes;
using LogEntry = Indicators.ScriptMessage;
using ItemKind = com.TalnoNor.Trading.util.AccountPerformanceRowsType;
using Utilities;

namespace Indicators
{
	/// <summary>
	/// Strategy is a class which can be attached to any symbol and timeframe and run in realtime.
	/// </summary>
	public partial class CustomColumnFactory : ScriptIndicator, ConnectionBase, IStringMatcher, IScriptRuntime
	{
		public const int MaxPrintMessages = 10000;
		/// <summary>
		/// Created on the first real-time quote that should be calculated. OnQuote clears it before
		/// each push, so at most one request from there waits, and its Process event runs
		/// RunCalculation.
		/// </summary>
		private EventQueue<CustomColumnFactory> calls;
		/// <summary>
		/// Instruments seen in this strategy's trades, filled by AddInstrumentFor; null until its
		/// first call.
		/// </summary>
		public List<InstrumentDescription> instruments;
		protected TradeApplication host;
		/// <summary>
		/// The listener registered with the quote cache in Subscribe; the same instance is passed
		/// again to unsubscribe.
		/// </summary>
		private NullQuoteListener quoteListener;
		private object syncRoot;//a reference type to use as location for locks
		protected string accountName;
		/// <summary>
		/// Taken from the account's FDataCache when AccountName resolves to an account and null
		/// until then; the ownership checks and ProcessTrade behave differently while it is null.
		/// </summary>
		private DataCache2 dataCache;
		/// <summary>
		/// Taken from ScriptProxy when the account is set; ReopenAllPositions returns false while
		/// it is null.
		/// </summary>
		internal OrderExecutor executor;
		public Account account;//current account of strategy
		private double volumeMultiplier;
		protected ChartSide strategyState;
		protected bool isActive;
		protected DateTime sessionStart;
		protected DateTime statusStart;
		protected DateTime statusEnd;
		protected DateTime sessionEnd;
		private ChartOrientation tradeDirection;

		/// <summary>Strategy is disabled and not running trade operations.</summary>
		public const int ModeOff = 0;
		public const int ModeTest = 1;
		/// <summary>Strategy is loaded and is running trade operations.</summary>
		public const int ModeOn = 2;
		/// <summary>
		/// One of ModeOff, ModeTest or ModeOn. The Mode property logs and updates State on change,
		/// while ReopenAllPositions writes this field directly.
		/// </summary>
		public int mode;

		/// <summary>
		/// True when the script file lies in the default macros folder. Such strategies skip the
		/// chart reattachment and ParametersChanged in callBack, and Init runs them once in real
		/// time.
		/// </summary>
		private bool isStandardFile;
		private ArrayList customProperties;
		public static bool IsStartupComplete;
		private string serverKey;
		private bool disposed;
		/// <summary>
		/// Set by RunBackground when the background call ends and by Dispose; RunWithTimeout polls
		/// it through IsBackgroundDone to stop waiting early.
		/// </summary>
		private bool backgroundDone;
		private Thread backgroundThread;//background thread running the strategy's calls
		/// <summary>
		/// Gate for OnQuote: false until InitCore finishes or an asynchronous Init runs out of
		/// time.
		/// </summary>
		private bool readyForQuotes;
		private bool isPaused;
		private bool isDeferredCalc;

		/// <summary>
		/// Order id to magic number for modes other than real time, so test and optimization runs
		/// keep their numbers out of the static map shared by all strategies.
		/// </summary>
		Dictionary<string, string> localMagicNumbers;
		public static readonly Dictionary<string, string> magicNumbers = new Dictionary<string, string>();//Stores the order Magic Numbers with their IDs
		List<string> ownedIds;//Stores the OrderIDs and PositionIDs of the strategy
		private List<TradeMessage> pendingTrades;//Stores incoming trades that could not be bound to the strategy yet
		private List<OrderHistory> pendingOrderHistory;//Stores incoming order history that could not be bound to the strategy yet
		private List<PositionMessage> pendingPositions;//Stores incoming positions that could not be bound to the strategy yet
		private List<OpenOrderMessage> pendingOpenOrders;//Stores incoming open orders that could not be bound to the strategy yet
		/// <summary>
		/// Age limit in ticks for parked messages: AddTicks makes 3,000,000,000 equal to 300
		/// seconds, measured back from the newest parked trade in ProcessPending.
		/// </summary>
		long pendingTimeout;
		private bool isLocked;

		/// <summary>
		/// Journal entries. PrintMessage trims the list to MaxPrintMessages, and SaveToXml writes
		/// it as the journal element.
		/// </summary>
		private List<LogEntry> printMessages;
		private ItemPool printPool;
		public Action<string, bool> messageCallback;
		/// <summary>
		/// Counts PrintMessage calls since the last trim of printMessages.
		/// </summary>
		private int printCounter;

		private List<TradeMessage> tradeMessages;
		private List<ClosedPosition> closedPositions;
		private List<OrderHistory> orderBookMessages;
		/// <summary>
		/// Calculations finished by RunCalculation, while quotesIncomed counts quotes accepted by
		/// OnQuote; QuotesPending is their difference.
		/// </summary>
		private int quotesProcessed;
		private int quotesIncomed;
		private int barsProcessed;
		private DateTime startQuoteTime;
		private StatisticReport report;
		private int pendingCloseCount;
		private int pendingModifyCount;
		private int pendingOpenCount;
		private int canceledOrdersCount;
		/// <summary>
		/// Stopwatch ticks spent in RunScript and sub-indicator recalculation, summed only in real
		/// time or when enabled. Reset when Mode becomes ModeOn and by ClearTradinsStatusHistory.
		/// </summary>
		private long calculationTicks;
		private Stopwatch calculationWatch;
		private Stopwatch subIndicatorsWatch;
		private object optimizationResult;
		public bool isOptimizationPass;
		internal TimePeriod timePeriod;
		internal List<ActionBatch> actionBatches;

		public bool StopAfterConnectionLoss
		{
			// Without a loaded script there is no setting to read, so the answer is false.
			get
			{
				if (Script == null)
					return false;

				return Script.StopStrategiesAfterConnectionLoss;
			}
		}

		/// <summary>
		/// Handler of the calls queue. The pushed item is this strategy itself, so the message is
		/// ignored and one calculation runs.
		/// </summary>
		private void OnQueueProcess(object message)
		{
			RunCalculation();
		}

		internal void RunCalculation()
		{
			try
			{
				// In real time, chart attachments that were disposed are dropped before
				// calculating. The i-- keeps the index on the element that moved into the removed
				// slot.
				if (CurrentMode == WatchKind.RealTime)
				{
					for (int i = 0; i < Attachments.Count; i++)
					{
						if (Attachments[i].Disposed)
							Attachments.RemoveAt(i--);
					}
				}

				// Timing is measured only in real time or when enabled, and the same condition
				// guards the stop and reset below.
				if (CurrentMode == WatchKind.RealTime || IsEnabled)
					calculationWatch.Start();

				if (CalculationStarting != null)
					CalculationStarting(this, EventArgs.Empty);

				RunScript();
				// Counted only after RunScript returns, so a run that throws does not raise
				// quotesProcessed.
				quotesProcessed++;

				if (CalculationCompleted != null)
					CalculationCompleted(this, EventArgs.Empty);

				if (CurrentMode == WatchKind.RealTime || IsEnabled)
				{
					calculationWatch.Stop();
					calculationTicks += calculationWatch.ElapsedTicks;
					calculationWatch.Reset();
				}
			}
			catch (Exception ex)
			{
				// Exceptions from the script or the calculation event handlers are logged here and
				// do not leave this method.
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Fires when a new instrument was added to the strategy's instruments
		/// </summary>
		public event SettingsChangedHandler InstrumentAdded;

		/// <summary>
		/// Looks the trade's instrument up in the account's data cache by tradable and route id and
		/// adds its description once. InstrumentAdded fires on every call, whether or not the list
		/// grew.
		/// </summary>
		public void AddInstrumentFor(TradeMessage message)
		{
			if (instruments == null)
			{
				instruments = new List<InstrumentDescription>();
			}

			IInstrument instrument = dataCache != null ? dataCache.Instruments.FindInstrument(message.TradableId, message.RouteId) : null;
			InstrumentDescription desc = instrument != null ? instrument.InstrumentDescription : null;
			if (!instruments.Contains(desc))
			{
				instruments.Add(desc);
			}

			if (InstrumentAdded != null)
			{
				InstrumentAdded();
			}
		}

		/// <summary>
		/// Builds a translated title and text for the given event. name fills the
		/// strategy.events.name pattern with Title and ScriptId.
		/// </summary>
		internal void LogEvent(ScriptPriority eventMessageType, params string[] args)
		{
			string title = "";
			string text = "";
			string name = string.Format(Localization2.Translate("strategy.events.name"), Title, ScriptId);
			switch (eventMessageType)
			{
				case ScriptPriority.Created:
					title = Localization2.Translate("strategy.events.message");
					text = Localization2.Translate("strategy.events.created") + " " + string.Format(Localization2.Translate("strategy.events.name"), Title, ScriptId);
					break;
				case ScriptPriority.Removed:
					title = Localization2.Translate("strategy.events.message");
					text = name + " " + Localization2.Translate("strategy.events.removed");
					break;
				case ScriptPriority.Cancel:
					title = Localization2.Translate("strategy.events.message");
					text = name + " " + Localization2.Translate("strategy.events.cancel");
					break;
				case ScriptPriority.Close:
					title = Localization2.Translate("strategy.events.message");
					text = name + " " + Localization2.Translate("strategy.events.close");
					break;
				case ScriptPriority.Modify:
					title = Localization2.Translate("strategy.events.message");
					text = name + " " + Localization2.Translate("strategy.events.modify");
					break;
				case ScriptPriority.Open:
					title = Localization2.Translate("strategy.events.message");
					text = name + " " + Localization2.Translate("strategy.events.open");
					break;
				case ScriptPriority.TradeAllowed:
					title = Localization2.Translate("strategy.events.statusmessage");
					text = Localization2.Translate("strategy.events.tradeallowed") + " " + string.Format(Localization2.Translate("strategy.events.name"), Title, ScriptId);
					break;
				case ScriptPriority.Disabled:
					title = Localization2.Translate("strategy.events.statusmessage");
					text = name + " " + Localization2.Translate("strategy.events.disabled");
					break;
				case ScriptPriority.Expired:
					title = Localization2.Translate("strategy.events.warningmessage");
					text = name + " " + Localization2.Translate("strategy.events.expired");
					break;
				case ScriptPriority.Runned:
					title = Localization2.Translate("strategy.events.statusmessage");
					text = name + " " + Localization2.Translate("strategy.events.runned");
					break;
				case ScriptPriority.Paused:
					title = Localization2.Translate("strategy.events.statusmessage");
					text = name + " " + Localization2.Translate("strategy.events.paused");
					break;
				case ScriptPriority.Stopped:
					title = Localization2.Translate("strategy.events.statusmessage");
					text = name + " " + Localization2.Translate("strategy.events.stopped");
					break;
				case ScriptPriority.TradeError:
					{
						title = Localization2.Translate("strategy.events.tradeerror");
						// The first argument, when present, goes in parentheses after the name;
						// further arguments are ignored.
						string details = args.Length != 0 ? " (" + args[0] + ")" : "";
						text = name + details;
					}
					break;
				case ScriptPriority.Exception:
					// This case writes to the journal through PrintMessage, appending the first
					// argument after a colon and newline when one is given.
					text = Localization2.Translate("strategy.events.exception") + (args.Length != 0 ? ":\n" + args[0] : "");
					PrintMessage(text, false);
					break;
			}
		}

		public TradeApplication Host
		{
			get { return host; }
		}

		/// <summary>
		/// The getter returns CurrentMode. The setter also picks the host: the trade panel
		/// application for Testing, the main instance for every other mode.
		/// </summary>
		public override WatchKind RuntimeMode
		{
			get { return CurrentMode; }
			set
			{
				base.RuntimeMode = value;
				TradeApplication app = value == WatchKind.Testing ? TradeApplication.TradePanel : TradeApplication.Instance;
				// On a host change, the trade listener and the order-history handler move from the
				// old host to the new one, so messages arrive from only one host.
				if (app != host)
				{
					if (host != null)
					{
						host.TradeManager.RemoveListener(this);
						host.TradeManager.HistoryStore.OnUpdateOrderHistory -= new OrderHistoryEventHandler(OnOrderHistory);
					}
					host = app;
					host.TradeManager.AddListener(this);
					host.TradeManager.HistoryStore.OnUpdateOrderHistory += new OrderHistoryEventHandler(OnOrderHistory);
				}
			}
		}

		/// <summary>
		/// Finds the quote cache of the instrument's vendor and falls back to the active cache.
		/// Does nothing for a null instrument or when no cache is found.
		/// </summary>
		private void Subscribe(InstrumentDescription newSymbol, bool subscribe)
		{
			if (newSymbol == null)
				return;

			string vendor = TradingDataManager.GetVendorOf(newSymbol);
			QuoteCache cache = host.TradeManager.GetQuoteCache(vendor);
			if (cache == null)
				cache = host.TradeManager.ActiveCache;

			if (cache != null)
			{
				int historyType = cache.GetHistoryType(newSymbol);
				SubscriptionFlags flags = cache.GetHistoryCategory(newSymbol);
				// Subscribing resets the timeframe to the cache's history type, registers
				// quoteListener, and makes the chart host for this instrument and timeframe the
				// Parent, which removes the old parent.
				if (subscribe)
				{
					TimeFrameInfo frame = TimeFrameInfo.CopyWith(Period, historyType);
					TimeFrameInfo = frame;
					cache.SubscribeListener(newSymbol, quoteListener, flags, SubscriptionSource.Default);

					Parent = ChartHost.GetOrCreate(newSymbol, frame, cache, true, true, false);

					TradeApplication app = TradeApplication.Instance;
					// In real time, when the timeframe's spread plan differs from the session's
					// selected plan, the main series is reloaded from a start time counted back
					// from now. Period > 0 picks one look-back formula; otherwise a fixed factor
					// is used.
					if (app != null && app.Session != null && TimeFrameInfo.Plan != app.Session.SelectedSpreadPlan && CurrentMode == WatchKind.RealTime)
					{
						long minTime = Period > 0 ? Utils.ServerUtcTime.Ticks - 10 * Period * Utils.LastSequenceNumber : Utils.ServerUtcTime.Ticks - 600L * Utils.LastMessageId;
						MainSeries.BeginReloadMe(minTime);
					}

					// The base value is set directly. Using the overriding setter would
					// unsubscribe and subscribe again.
					base.InstrumentDescription = newSymbol;
				}
				else
				{
					// The flags come from the cache for the same instrument, matching those used
					// when subscribing.
					cache.UnsubscribeListener(newSymbol, quoteListener, flags, SubscriptionSource.Default);
				}
			}
		}

		/// <summary>
		/// Gets or sets the symbol that strategy uses to calculate
		/// </summary>
		public override InstrumentDescription InstrumentDescription
		{
			get { return base.InstrumentDescription; }
			set
			{
				// An equal value changes nothing. Otherwise the value is resolved through the
				// portfolio store, so the stored description is the store's own when it knows the
				// instrument, and the given value when it does not.
				if (base.InstrumentDescription == null || !base.InstrumentDescription.Equals(value))
				{
					IInstrument instrument = host?.TradeManager.PortfolioStore.FindInstrument(value);
					InstrumentDescription newDescription = (instrument != null ? instrument.InstrumentDescription : null) ?? value;

					// The old instrument is unsubscribed before the base value changes, because
					// Subscribe works on the description it is given.
					if (base.InstrumentDescription != null)
						Subscribe(base.InstrumentDescription, false);

					base.InstrumentDescription = newDescription;

					Subscribe(base.InstrumentDescription, true);

					// The trade manager is told of the change only when a main series is set.
					if (MainSeries != null)
						host.TradeManager.ChangeStrategy(this, ItemAction.Update, ChangeType.Instrument);
				}
			}
		}

		/// <summary>
		/// Gets or sets Parent Charts for current strategy
		/// </summary>
		/// <value>The parent Charts for this strategy.</value>
		public override ChartHost Parent
		{
			get { return base.Parent; }
			set
			{
				// The old chart host is removed before it is replaced. Sub-indicators whose
				// linking type is 0 follow the strategy to the new parent; the others keep theirs.
				if (base.Parent != null)
					base.Parent.Remove();

				base.Parent = value;

				for (int i = 0; i < SubIndicators.Count; i++)
				{
					if (SubIndicators[i].Source.CasheItemLinkingType == 0)
						SubIndicators[i].Source.Parent = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the account currently being used by Strategy 
		/// </summary>
		/// <value>the string with account login</value>
		public string AccountName
		{
			get
			{
				return accountName;
			}
			set
			{
				// The name is stored even when no account matches, but then nothing else changes.
				accountName = value;
				Account accountByLogin = host.TradeManager.AccountsStore.FindAccount(accountName);

				if (accountByLogin == null)
					return;

				// changed compares references, so choosing the same account again does not notify
				// the trade manager at the end.
				bool changed = !ReferenceEquals(account, accountByLogin);
				account = accountByLogin;

				// The report's starting balance follows the account's current balance.
				if (report != null)
				{
					report.InitialBalance = account.Balance;
				}

				dataCache = account.FDataCache;
				executor = ScriptProxy.Executor;
				SpreadPlan plan = account.SpreadPlan;
				// On the tester route the spread plan comes from the session's selected plan (null
				// without a session) instead of the account.
				if (account.DataCache.RouteName == RouteNames.TESTER.ToString())
				{
					TradeApplication app = TradeApplication.Instance;
					plan = app != null && app.Session != null ? app.Session.SelectedSpreadPlan : null;
				}
				TimeFrameInfo = TimeFrameInfo.CopyWith(plan);
				if (TimeFrameInfo.Plan != plan)
					Subscribe(InstrumentDescription, true);

				if (changed && MainSeries != null)
					host.TradeManager.ChangeStrategy(this, ItemAction.Update, ChangeType.Instrument);
			}
		}

		/// <summary>
		/// Gets account value, if account value is accessible
		/// </summary>
		public Account AccountValueProperty
		{
			get { return account; }
		}

		/// <summary>
		/// The account the strategy trades on.
		/// </summary>
		public Account Account
		{
			get { return account; }
		}

		/// <summary>
		/// The module the strategy runs was changed on disk (the trade manager reloads it).
		/// </summary>
		public bool NeedsReload { get; set; }

		/// <summary>
		/// How the strategy comes back when the trade manager loads or reloads it: 2 starts it once
		/// it is attached to its chart, 0 leaves it as it is.
		/// </summary>
		public int LoadState { get; set; }

		/// <summary>
		/// Starts when it is added to the trade manager.
		/// </summary>
		public bool AutoStart { get; set; }

		/// <summary>
		/// Parameters all strategies share (saved with the strategies by the trade manager).
		/// </summary>
		public static Dictionary<string, string> GlobalParameters { get; } = new Dictionary<string, string>();

		/// <summary>
		/// Orders the strategy sent, the ones the server placed, and the ones that failed.
		/// </summary>
		public int OrdersSent;
		public int OrdersPlaced;
		public int OrdersFailed;

		/// <summary>
		/// Whether the strategies write their trade actions to their journals.
		/// </summary>
		public static bool IsLogEnabled;

		/// <summary>
		/// An error of the strategy's trading, in its journal.
		/// </summary>
		public void PrintError(string message, bool isAlert)
		{
			PrintMessage(message, isAlert);
		}

		public double VolumeMultiplier
		{
			get { return volumeMultiplier; }
			set { volumeMultiplier = value; }
		}

		#region statuses

		/// <summary>
		/// Gets the current state of the strategy
		/// </summary>
		public ChartSide State
		{
			get { return strategyState; }
		}

		/// <summary>
		/// Calculates and returns state
		/// </summary>
		public ChartSide UpdateState(DateTime time)
		{
			// When ErrorReporter.IsExpired gives false for this time and the state is not yet
			// Expired, the Expired event is logged and that state is set and returned before the
			// mode is looked at.
			if (!ErrorReporter.IsExpired(this, time) && strategyState != ChartSide.Expired)
			{
				LogEvent(ScriptPriority.Expired);
				strategyState = ChartSide.Expired;
				return strategyState;
			}

			// Otherwise any mode above ModeOff means Running and ModeOff means Stopped. An event
			// is logged only on a transition, so the call made for each quote stays quiet.
			if (mode > 0)
			{
				if (strategyState != ChartSide.Running)
				{
					LogEvent(ScriptPriority.Runned);
					strategyState = ChartSide.Running;
				}
			}
			else if (strategyState != ChartSide.Stopped)
			{
				strategyState = ChartSide.Stopped;
				LogEvent(ScriptPriority.Stopped);
			}
			return strategyState;
		}

		public bool IsActive
		{
			get { return isActive; }
			set
			{
				lock (syncRoot)
				{
					isActive = value;
				}
			}
		}

		/// <summary>
		/// Strategies of this feed that are running: this one while it is active. A script's
		/// events are handled only while it is above zero or transaction handling is on.
		/// </summary>
		public int ActiveStrategyCount => IsActive ? 1 : 0;

		/// <summary>
		/// Whether order and position events reach the script while the strategy is not running.
		/// </summary>
		public bool isTransactionHandlingActive;

		public DateTime SessionStart
		{
			get { return sessionStart; }
			// Setting either session bound re-evaluates State at the current server time, under
			// the same lock.
			set
			{
				lock (syncRoot)
				{
					sessionStart = value;
					UpdateState(Utils.ServerUtcTime);
				}
			}
		}

		public DateTime StatusStart
		{
			get { return statusStart; }
			set
			{
				lock (syncRoot)
				{
					statusStart = value;
				}
			}
		}

		public DateTime StatusEnd
		{
			get { return statusEnd; }
			set
			{
				lock (syncRoot)
				{
					statusEnd = value;
				}
			}
		}

		public DateTime SessionEnd
		{
			get { return sessionEnd; }
			set
			{
				lock (syncRoot)
				{
					sessionEnd = value;
					UpdateState(Utils.ServerUtcTime);
				}
			}
		}

		/// <summary>
		/// A StatusStart left at its default (year 1) gives an empty text.
		/// </summary>
		public string GetWorkingTimeText()
		{
			string result = "";
			if (StatusStart.Year > 1)
			{
				result = Utils.FormatTimeSpan(GetWorkingTime(), TimePeriodsStringFormat.SMALL_TWO_PERIODS);
			}
			return result;
		}

		/// <summary>
		/// Measures from StatusStart to now, or to statusEnd when the mode is ModeOff. An unset
		/// StatusStart yields TimeSpan.MinValue.
		/// </summary>
		public TimeSpan GetWorkingTime()
		{
			if (StatusStart.Year > 1)
			{
				DateTime stopTime = Utils.ServerUtcTime;
				if (Mode == ModeOff)
				{
					stopTime = statusEnd;
				}
				return stopTime - StatusStart;
			}
			return TimeSpan.MinValue;
		}

		/// <summary>
		/// Divides the given ticks by QuotesProcessed, leaving them whole when there are none, and
		/// picks a unit: over 10,000 ms in seconds, under 0.01 ms in microseconds, otherwise in
		/// milliseconds, each rounded to two decimals. For example, 50,000,000 ticks over 1,000
		/// quotes is 50,000 ticks, or 5 ms, giving "5 ms"; 50 ticks per quote is 0.005 ms, giving
		/// "5 mks".
		/// </summary>
		public string FormatTimePerQuote(long processedTime)
		{
			string result = "";

			try
			{
				long timePerQuote = processedTime;
				if (QuotesProcessed != 0)
				{
					timePerQuote = processedTime / QuotesProcessed;
				}

				TimeSpan time = new TimeSpan(timePerQuote);
				if (time.TotalMilliseconds > 10000)
				{
					result = Math.Round(time.TotalSeconds, 2).ToString() + " s";
				}
				else
				{
					if (time.TotalMilliseconds < 0.01)
					{
						result = Math.Round(time.TotalMilliseconds * 1000, 2).ToString() + " mks";
					}
					else
					{
						result = Math.Round(time.TotalMilliseconds, 2).ToString() + " ms";
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}

			return result;
		}

		/// <summary>
		/// Finished calculations divided by the seconds of GetWorkingTime, rounded to two places;
		/// for example, 600 calculations over 300 s give 2.
		/// </summary>
		public double GetQuotesPerSecond()
		{
			return Math.Round(quotesProcessed / GetWorkingTime().TotalSeconds, 2);
		}

		#endregion

		/// <summary>
		/// Gets or sets the trade direction
		/// </summary>
		public ChartOrientation TradeDirection
		{
			get { return tradeDirection; }
			set
			{
				lock (syncRoot)
				{
					tradeDirection = value;
				}
			}
		}

		/// <summary>
		/// Strategy execution mode.
		/// See these constants:
		///		<see cref="ModeOff"/>, 
		///		<see cref="ModeTest"/>, and 
		///		<see cref="ModeOn"/>.
		/// </summary>
		public int Mode
		{
			get { return mode; }
			// Setting the current value returns at once, so no event is logged twice.
			set
			{
				if (mode == value)
					return;

				lock (syncRoot)
				{
					DateTime now = Utils.ServerUtcTime;
					// Switching on logs TradeAllowed and restarts the working time and the quote
					// and timing counters.
					if (value == ModeOn)
					{
						LogEvent(ScriptPriority.TradeAllowed);
						statusStart = now;
						quotesIncomed = 0;
						quotesProcessed = 0;
						calculationTicks = 0L;
					}
					else if (value == ModeOff)
					{
						// Switching off logs Disabled and, only in real time, records the end used
						// by GetWorkingTime. ModeTest changes neither.
						LogEvent(ScriptPriority.Disabled);
						if (CurrentMode == WatchKind.RealTime)
						{
							statusEnd = now;
						}
					}
					// mode is written before UpdateState, so the state follows the new value.
					mode = value;
					UpdateState(now);
				}
			}
		}

		private string ModeText
		{
			// The translation key ends with the mode digit, the same keys ModeNames lists. This
			// lets callBack map the shown name back to the mode by index.
			get { return Localization2.Translate("<strategy_setup_scr_mode>" + mode.ToString()); }
		}

		/// <summary>
		/// Without a main series the index is 1; otherwise it is the series' history type.
		/// </summary>
		public int ChartIndex
		{
			get
			{
				if (MainSeries == null)
					return 1;

				return MainSeries.HistoryType;
			}
		}

		public override string FullName
		{
			get { return base.FullName; }
		}

		/// <summary>
		/// Uses DisplayComments when it is set and Name otherwise; a strategy named X yields
		/// "created by strategy 'X';".
		/// </summary>
		internal virtual string CreatedByStr
		{
			get
			{
				string name = String.IsNullOrEmpty(DisplayComments) ? Name : DisplayComments;
				return "created by strategy '" + name + "';";
			}
		}

		public bool IsStandardFile
		{
			get { return isStandardFile; }
		}

		/// <summary>
		/// Tells whether the file lies in the default macros folder
		/// </summary>
		public static bool IsInDefaultFolder(string fileName)
		{
			// Compares the file's own directory with the macros folder, ignoring case, so a file
			// in a subfolder does not match.
			string directory = Path.GetDirectoryName(fileName);
			string defaultFolder = AppConfig.MacrosesFolder;
			return string.Compare(directory, defaultFolder, true) == 0;
		}

		#region PROPERTIES

		/// <summary>
		/// Returns the trade direction names in the current language
		/// </summary>
		public string[] TradeDirectionNames
		{
			// Four translated names in the order of the direction values 0 to 3. callBack turns a
			// chosen name back into its index as the direction.
			get
			{
				return new string[] { Localization2.Translate("trade_direction" + 0.ToString()),
									Localization2.Translate("trade_direction" + 1.ToString()),
									Localization2.Translate("trade_direction" + 2.ToString()),
									Localization2.Translate("trade_direction" + 3.ToString()) };
			}
		}

		/// <summary>
		/// Returns the mode names in the current language
		/// </summary>
		private string[] ModeNames
		{
			get
			{
				return new string[] { Localization2.Translate("<strategy_setup_scr_mode>0"),
									Localization2.Translate("<strategy_setup_scr_mode>1"),
									Localization2.Translate("<strategy_setup_scr_mode>2") };
			}
		}

		/// <summary>
		/// Gets or sets the custom Strategy Properties
		/// </summary>
		public ArrayList CustomProperties
		{
			get { return customProperties; }
			set { customProperties = value; }
		}

		/// <summary>
		/// Gets the Strategy Properties
		/// </summary>
		public override ArrayList Properties
		{
			// Returns a new list on each call: the custom properties first, placed in the Emulator
			// group, then the strategy's own settings, then the base properties, with trailing
			// DataKind markers taken out of Items.
			get
			{
				ArrayList result = customProperties != null ? new ArrayList(customProperties) : new ArrayList();

				for (int i = 0; i < result.Count; i++)
				{
					((DynProperty)result[i]).Group = "property.Emulator";
				}

				DynProperty property = null;
				// The numbers passed are DynProperty type codes, used as they stand. The
				// "property.hidden" group marks settings that SaveToXml skips unless it names them
				// and that FilterPropertiesForTesting drops.
				property = new DynProperty("Mode", ModeText, 27, "property.hidden");
				property.Variants = ModeNames;
				property.IsHidden = false;
				result.Add(property);

				property = new DynProperty("TradeTypes", Localization2.Translate("trade_direction" + ((int)TradeDirection).ToString()), 27, "property.hidden");
				property.Variants = TradeDirectionNames;
				property.LocalizedName = Localization2.Translate("property.<strateg_direction>");
				result.Add(property);

				property = new DynProperty("Account", AccountName, 57, "property.appearance");
				string[] accounts = GetAccountNames();
				property.Variants = accounts;
				// Reading the properties also picks an account. When the current name is not among
				// the choices and the first choice is not empty, the value and AccountName become
				// Utils.ImagesFolder if that is a choice, else the first choice. Otherwise
				// AccountName is reassigned to itself, which repeats the account lookup.
				if (accounts.Length != 0 && Array.IndexOf(accounts, AccountName) == -1 && accounts[0] != "")
					property.Value = AccountName = Array.IndexOf(accounts, Utils.ImagesFolder) == -1 ? accounts[0] : Utils.ImagesFolder;
				else
					AccountName = accountName;
				result.Add(property);

				// Trade24 shows IsActive, is flagged inverted, and names StartTime and StopTime as
				// its dependents.
				property = new DynProperty("Trade24", IsActive, 4, "property.hidden");
				property.LocalizedName = Localization2.Translate("property.<strateg_roundclock>");
				property.SortIndex = 101;
				property.DependentNames.Add("StartTime");
				property.DependentNames.Add("StopTime");
				property.IsInverted = true;
				result.Add(property);

				// Times are stored as tick counts in a double; callBack turns such a double back
				// into a DateTime of those ticks.
				property = new DynProperty("StartTime", (double)sessionStart.Ticks, 7, "property.hidden");
				property.LocalizedName = Localization2.Translate("property.<strateg_starttime>");
				property.SortIndex = 102;
				result.Add(property);

				property = new DynProperty("StopTime", (double)sessionEnd.Ticks, 7, "property.hidden");
				property.LocalizedName = Localization2.Translate("property.<strateg_endtime>");
				property.SortIndex = 103;
				result.Add(property);

				property = new DynProperty("Period", Period, 58, "property.appearance");
				property.LocalizedName = Localization2.Translate("property.<strateg_period>");
				result.Add(property);

				property = new DynProperty("Symbol", InstrumentDescription, 55, "property.appearance");
				property.LocalizedName = Localization2.Translate("property.<strateg_symbol>");
				property.SortIndex = 109;
				result.Add(property);

				property = new DynProperty("AdditionalKey", TimeFrameInfo.AdditionalKey, 3, "property.hidden");
				result.Add(property);

				property = new DynProperty("ChartDataType", (int)TimeFrameInfo.ChartDataType, 0, "property.hidden");
				result.Add(property);

				property = new DynProperty("ServerKey", serverKey, 3, "property.hidden");
				result.Add(property);

				result.AddRange(base.Properties);

				// A DataKind as the last item of Items is a marker, not a choice. Hidden moves the
				// property to the hidden group, and the marker is removed; for example, Items {a,
				// b, Hidden} becomes {a, b} in the hidden group, while a lone marker leaves Items
				// null.
				foreach (DynProperty item in result)
				{
					if (item.Items != null)
					{
						int count = item.Items.Length;
						if (1 == count &&
							item.Items[0] is DataKind)
						{
							if ((DataKind)item.Items[0] == DataKind.Hidden)
							{
								item.Group = "property.hidden";
							}
							item.Items = null;
						}
						else if (1 < count &&
							item.Items[count - 1] is DataKind)
						{
							if ((DataKind)item.Items[count - 1] == DataKind.Hidden)
							{
								item.Group = "property.hidden";
							}
							Array.Resize(ref item.Items, count - 1);
						}
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the Strategy Properties that can be changed for testing
		/// </summary>
		public ArrayList FilterPropertiesForTesting(bool isRelTimeTesting)
		{
			// Starts from a fresh Properties list. It removes the named account, mode, direction,
			// session and symbol settings along with hidden and unnamed ones, and moves Amount and
			// Period into the Emulator group.
			ArrayList props = Properties;

			List<string> allowprops = new List<string>();

			allowprops.AddRange(new string[] { "Account", "Mode", "TradeTypes", "Trade24", "StartTime", "StopTime", "Symbol" });

			List<DynProperty> redundand = new List<DynProperty>();
			for (int i = 0; i < props.Count; i++)
			{
				DynProperty prp = (DynProperty)props[i];
				if (allowprops.Contains(prp.Name))
				{
					redundand.Add(prp);
				}

				if (prp.Name == "Amount")
				{
					prp.Group = "property.Emulator";
				}
				else if (prp.Name == "Period")
				{
					prp.Group = "property.Emulator";
				}

				if (prp.Group == "property.hidden" || prp.Name == "")
					redundand.Add(prp);
			}

			for (int i = 0; i < redundand.Count; i++)
			{
				props.Remove(redundand[i]);
			}

			DynProperty accountProperty = DynProperty.FindProperty(props, "Account");

			// The offline tester account is looked up by the offline user name with the ":1"
			// suffix.
			Account offlineAccount = host.TradeManager.AccountsStore.FindAccount(TesterConfigurator.OfflineUserName + ":1");

			if (offlineAccount != null &&
				accountProperty != null)
			{
				string accLogin = offlineAccount.AccountLogin;
				List<string> accLogins = new List<string>(accountProperty.Variants);
				// Real-time testing offers every account except the offline one; other testing
				// offers only the offline one. The first remaining choice becomes the value.
				if (isRelTimeTesting)
				{
					accLogins.Remove(accLogin);
				}
				else
				{
					accLogins.Clear();
					accLogins.Add(accLogin);
				}
				accountProperty.Variants = accLogins.ToArray();
				if (accLogins.Count > 0)
				{
					accountProperty.Value = accLogins[0];
				}
			}

			return props;
		}

		/// <summary>
		/// Gets the Strategy Properties with its statistics
		/// </summary>
		public virtual ArrayList FullProperties
		{
			// Puts Id and Name ahead of Properties, then inserts status, wins, losses and net
			// profit at positions 12 to 15. Properties returns at least eleven items, so the list
			// holds at least thirteen and the inserts stay in range.
			get
			{
				ArrayList result = new ArrayList();
				DynProperty property = new DynProperty("Id", ScriptId.ToString(), 3, "property.appearance");
				result.Add(property);
				property = new DynProperty("Name", Name, 3, "property.appearance");
				result.Add(property);
				result.AddRange(Properties);
				// The status key ends with the numeric State.
				property = new DynProperty("Status", Localization2.Translate("strat_status" + ((int)State).ToString()), 3, "property.appearance");
				result.Insert(12, property);
				property = new DynProperty("Wins", WinsCount, 0, "property.appearance");
				result.Insert(13, property);
				property = new DynProperty("Losses", LossesCount, 0, "property.appearance");
				result.Insert(14, property);
				property = new DynProperty("Profit/Loss", NetProfit, 1, "property.appearance");
				result.Insert(15, property);

				return result;
			}
		}

		/// <summary>
		/// Applies an edited property list. It first works out whether the symbol, period, extra
		/// key, data type or server key changed, and if so detaches the strategy. It then replaces
		/// the timeframe, copies each known property into its setter or field, and finally
		/// reattaches and notifies.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			DynProperty symbolProperty = DynProperty.FindProperty(properties, "Symbol");
			DynProperty periodProperty = DynProperty.FindProperty(properties, "Period");
			DynProperty additionalKeyProperty = DynProperty.FindProperty(properties, "AdditionalKey");
			DynProperty dataTypeProperty = DynProperty.FindProperty(properties, "ChartDataType");

			try
			{
				// AllowedCashItems in the form "NAME [period]" overrides Symbol and Period,
				// creating them when absent. For "ABC [x]", Symbol becomes "ABC" and Period
				// becomes PeriodHelper.ParseTic("x"). A parsing error is ignored.
				DynProperty cashItemsProperty = DynProperty.FindProperty(properties, "AllowedCashItems");
				if (cashItemsProperty != null)
				{
					string cashItem = (string)cashItemsProperty.Value;
					if (!String.IsNullOrEmpty(cashItem) &&
						cashItem.Contains("[") &&
						cashItem.Contains("]"))
					{
						if (symbolProperty == null)
						{
							symbolProperty = new DynProperty("Symbol", "", 3, "");
							properties.Add(symbolProperty);
						}
						if (periodProperty == null)
						{
							periodProperty = new DynProperty("Period", "", 0, "");
							properties.Add(periodProperty);
						}

						symbolProperty.Value = cashItem.Remove(cashItem.IndexOf('[')).Trim();
						periodProperty.Value = PeriodHelper.ParseTic(cashItem.Substring(cashItem.IndexOf('[') + 1, cashItem.IndexOf(']') - cashItem.IndexOf('[') - 1));
					}
				}
			}
			catch
			{
			}

			bool changed = false;
			InstrumentDescription newSymbol = symbolProperty == null ? InstrumentDescription : symbolProperty.Value as InstrumentDescription;
			int newPeriod = periodProperty == null ? Period : (int)periodProperty.Value;
			string newAddKey = additionalKeyProperty == null ? TimeFrameInfo.AdditionalKey : (string)additionalKeyProperty.Value;
			ChartDataType newDataType = dataTypeProperty == null ? TimeFrameInfo.ChartDataType : (ChartDataType)(int)dataTypeProperty.Value;

			// A change is a differing setting or, when the settings match, a main series on
			// another symbol or period or one that does not hold this strategy.
			if ((InstrumentDescription != null && !InstrumentDescription.Equals(newSymbol)) ||
				newPeriod != Period ||
				newAddKey != TimeFrameInfo.AdditionalKey ||
				newDataType != TimeFrameInfo.ChartDataType)
			{
				changed = true;
			}
			else if (MainSeries != null)
			{
				if (newSymbol != MainSeries.InstrumentDescription ||
					newPeriod != MainSeries.Period ||
					!MainSeries.ContainsIndicator(this))
				{
					changed = true;
				}
			}

			string currentServerKey = GetServerKey();

			// A stored and a current server key that are both known and differ mean another server
			// or login, which also counts as a change.
			if (!String.IsNullOrEmpty(serverKey) && !String.IsNullOrEmpty(currentServerKey) && serverKey != currentServerKey)
			{
				changed = true;
			}

			// A change removes the strategy from the trade manager, or completes it when there is
			// no host, before the new values are applied; AttachToChart adds it back near the end.
			if (changed)
			{
				if (host != null)
					host.TradeManager.RemoveIndicator(this, false);
				else
					Complete();
			}

			int newPeriodValue = TimeFrameInfo.Period;
			ChartDataType newChartDataType = TimeFrameInfo.ChartDataType;
			string newAdditionalKey = TimeFrameInfo.AdditionalKey;

			DynProperty property = DynProperty.FindProperty(properties, "Period");
			if (property != null)
			{
				newPeriodValue = (int)property.Value;
			}

			property = DynProperty.FindProperty(properties, "ChartDataType");
			if (property != null)
			{
				newChartDataType = (ChartDataType)(int)property.Value;
			}

			property = DynProperty.FindProperty(properties, "AdditionalKey");
			if (property != null)
			{
				newAdditionalKey = (string)property.Value;
			}

			// hasChanged compares against the timeframe before the next line replaces it, so these
			// two lines must stay in this order.
			bool hasChanged = newPeriodValue != Period || newChartDataType != TimeFrameInfo.ChartDataType || newAdditionalKey != TimeFrameInfo.AdditionalKey;
			TimeFrameInfo = TimeFrameInfo.CopyWith(newPeriodValue, newChartDataType, newAdditionalKey);

			// Known names update their setter or field and continue; any other name falls through
			// to the custom property lookup below.
			foreach (DynProperty prp in properties)
			{
				switch (prp.Name)
				{
					case "Id":
						// Id arrives as a string, as FullProperties writes it.
						ScriptId = int.Parse((string)prp.Value);
						continue;
					case "Symbol":
						InstrumentDescription = prp.Value as InstrumentDescription;
						continue;
					case "Amount":
						VolumeMultiplier = (double)prp.Value;
						continue;
					case "TradeTypes":
						TradeDirection = (ChartOrientation)Array.IndexOf(TradeDirectionNames, prp.Value);
						continue;
					case "Mode":
						// A mode name that is not one of ModeNames is ignored. Otherwise its index
						// is the mode value: 0 off, 1 test, 2 on.
						if (Array.IndexOf(ModeNames, (string)prp.Value) == -1)
							continue;
						Mode = Array.IndexOf(ModeNames, (string)prp.Value);
						continue;
					case "Account":
						{
							// The value is either a list of accounts, whose names are joined by
							// Account.GetAccountsNames, or a login string.
							List<Account> propertyAccounts = prp.Value as List<Account>;

							if (propertyAccounts != null)
								AccountName = Account.GetAccountsNames(propertyAccounts);
							else
								AccountName = (string)prp.Value;

							DynProperty balanceProperty = DynProperty.FindProperty(properties, "Balance, USD");
							if (balanceProperty == null)
								continue;

							Account accByLogin = account;
							if (accByLogin == null || report == null)
								continue;

							// When a "Balance, USD" property exists, offline accounts take its
							// value as both the report's starting balance and the account balance.
							// Other accounts keep their own balance as the starting one.
							if (accByLogin.AccountLogin.StartsWith(TesterConfigurator.OfflineUserName))
							{
								report.InitialBalance = (double)balanceProperty.Value;
								accByLogin.Balance = report.InitialBalance;
								continue;
							}
							report.InitialBalance = accByLogin.Balance;
						}
						continue;
					case "Trade24":
						IsActive = (bool)prp.Value;
						continue;
					case "StartTime":
						// Accepts either a DateTime or the double tick count that Properties
						// produces.
						SessionStart = prp.Value is DateTime ? (DateTime)prp.Value : new DateTime((long)(double)prp.Value);
						continue;
					case "StopTime":
						SessionEnd = prp.Value is DateTime ? (DateTime)prp.Value : new DateTime((long)(double)prp.Value);
						continue;
					case "Magic":
						{
							// Magic numbers go into the static map shared by all strategies;
							// entries that are not a DynProperty with a string value are skipped.
							Hashtable ht = (Hashtable)prp.Value;
							foreach (object key in ht.Keys)
							{
								try
								{
									DynProperty id = (DynProperty)ht[key];
									magicNumbers[id.Name] = (string)id.Value;
								}
								catch
								{
								}
							}
						}
						continue;
					case "OrderIds":
						{
							// The owned ids are replaced, not merged, by the values of the
							// OrderIds table that SaveToXml writes.
							Hashtable ht = (Hashtable)prp.Value;
							ownedIds.Clear();
							foreach (object key in ht.Keys)
							{
								DynProperty id = (DynProperty)ht[key];
								ownedIds.Add((string)id.Value);
							}
						}
						continue;
					case "ServerKey":
						serverKey = (string)prp.Value;
						continue;
					default:
						break;
				}

				// Other names update the matching custom property. One whose name starts with
				// "Balance" also resets the starting and account balances when an account and a
				// report exist.
				if (customProperties != null)
				{
					DynProperty prop = DynProperty.FindProperty(customProperties, prp.Name);
					if (prop != null)
					{
						prop.Value = prp.Value;

						if (prp.Name.StartsWith("Balance"))
						{
							Account accByLogin = account;
							if (accByLogin != null &&
								report != null)
							{
								report.InitialBalance = (double)prp.Value;
								accByLogin.Balance = report.InitialBalance;
							}
						}
					}
				}
			}

			// The base class receives the whole list after this class applied its part.
			base.callBack(properties);

			// Reattachment is skipped for standard files, without a host, and in optimization.
			if (changed && !IsStandardFile && host != null && CurrentMode != WatchKind.Optimization)
			{
				AttachToChart(this);
			}

			if (MainSeries != null &&
				(hasChanged || changed))
			{
				host.TradeManager.ChangeStrategy(this, ItemAction.Update, ChangeType.Parameters);
			}

			if (changed && !IsStandardFile && ParametersChanged != null)
			{
				ParametersChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Builds the key of the server and login the strategy is connected to.
		/// </summary>
		private string GetServerKey()
		{
			// Joins the first active connection's host name and the data cache's login with a
			// colon. A lookup that fails leaves its part empty, so with neither available the key
			// is ":".
			string hostName = "";

			string login;
			try
			{
				List<VendorConnection> connections = TradeApplication.Instance.Connections.Active;
				if (connections.Count > 0 && connections[0].HostName != null)
				{
					hostName = connections[0].HostName;
				}
			}
			catch
			{
			}

			login = "";
			try
			{
				TradingDataManager manager = TradeApplication.Instance.TradeManager;
				if (manager.DCache.LoginInfo.Login != null)
				{
					login = manager.DCache.LoginInfo.Login;
				}
			}
			catch
			{
			}

			return hostName + ":" + login;
		}

		/// <summary>
		/// An empty key on either side counts as valid; only two known, different keys are invalid.
		/// </summary>
		internal bool IsServerKeyValid()
		{
			string currentServerKey = GetServerKey();

			return String.IsNullOrEmpty(serverKey) || String.IsNullOrEmpty(currentServerKey) || serverKey == currentServerKey;
		}

		/// <summary>
		/// When the keys match, the symbol is checked against the portfolio; an empty key on either
		/// side skips that check. On a mismatch the trade history is cleared. If trading was on,
		/// the strategy is also completed under a time limit, switched off, and the reason printed.
		/// </summary>
		internal void CheckServerKey()
		{
			string currentServerKey = GetServerKey();

			if (String.IsNullOrEmpty(serverKey) || String.IsNullOrEmpty(currentServerKey) || serverKey == currentServerKey)
			{
				if (serverKey == currentServerKey)
				{
					CheckSymbolAvailable();
				}
				return;
			}

			ClearTradinsStatusHistory();
			if (mode != ModeOn)
				return;

			CompleteInternal(true);
			Mode = ModeOff;
			PrintMessage(Localization2.TranslateInLocale("Strategy.Disabled", Name));
		}

		/// <summary>
		/// Switches the strategy off with a journal message when the portfolio no longer knows its
		/// instrument; a strategy without an instrument is left alone.
		/// </summary>
		internal void CheckSymbolAvailable()
		{
			if (InstrumentDescription == null)
			{
				return;
			}
			if (TradeApplication.Instance.TradeManager.PortfolioStore.FindInstrument(InstrumentDescription) == null)
			{
				Mode = ModeOff;
				PrintMessage(Localization2.TranslateInLocale("Strategy.DisabledBySymbol", Name));
			}
		}

		/// <summary>
		/// Fires when the strategy parameters were changed
		/// </summary>
		public event EventHandler ParametersChanged;

		#endregion

		/// <summary>
		/// Defaults: one hidden white line on an empty series, a volume multiplier of 1, IsActive
		/// true, mode ModeOn, and a session covering the server's current day.
		/// </summary>
		public CustomColumnFactory()
		{
			quoteListener = new NullQuoteListener();
			syncRoot = new object();
			accountName = "";
			volumeMultiplier = 1;
			isActive = true;
			// The session bounds are built as local times from the server date and converted to
			// UTC, so the stored values depend on the machine's time zone.
			sessionStart = new DateTime(Utils.ServerTime.Year, Utils.ServerTime.Month, Utils.ServerTime.Day, 0, 0, 0, DateTimeKind.Local).ToUniversalTime();
			sessionEnd = new DateTime(Utils.ServerTime.Year, Utils.ServerTime.Month, Utils.ServerTime.Day, 23, 59, 59, DateTimeKind.Local).ToUniversalTime();
			mode = ModeOn;
			pendingTimeout = 3000000000L;
			actionBatches = new List<ActionBatch>();
			localMagicNumbers = new Dictionary<string, string>();
			ownedIds = new List<string>();
			printMessages = new List<LogEntry>();
			tradeMessages = new List<TradeMessage>();
			closedPositions = new List<ClosedPosition>();
			pendingTrades = new List<TradeMessage>();
			orderBookMessages = new List<OrderHistory>();
			pendingOrderHistory = new List<OrderHistory>();
			pendingPositions = new List<PositionMessage>();
			pendingOpenOrders = new List<OpenOrderMessage>();
			calculationWatch = new Stopwatch();
			subIndicatorsWatch = new Stopwatch();
			LinesCount = 1;
			Series[0] = new EmptySeries(0, FirstBar, LastBar);
			InitLines();
			LineColors[0] = System.Drawing.Color.White.ToArgb();
			ShowLines[0] = false;
			TradeApplication app = TradeApplication.Instance;
			if (app != null && app.Session != null)
			{
				TimeFrameInfo = TimeFrameInfo.CopyWith(app.Session.SelectedSpreadPlan);
			}

			report = new StatisticReport(this);
			// The key of the server in use at creation; callBack and CheckServerKey compare later
			// keys against it.
			serverKey = GetServerKey();

			base.Refresh(false);
		}

		/// <summary>
		/// Creates new instance of this class and loads file with specified file name. 
		/// </summary>
		public static CustomColumnFactory Load(string fileName, object xmlDoc, WatchKind runtimeMode)
		{
			// Returns null when the project fails to load.
			CustomColumnFactory strategy = new CustomColumnFactory();

			// Setting RuntimeMode first binds the host. AccountName and other setters use
			// host.TradeManager without a null check.
			ErrorReporter reporter = strategy;
			reporter.RuntimeMode = runtimeMode;
			ConnectionMode result = ErrorReporter.LoadProject(fileName, xmlDoc, ref reporter);
			strategy.isStandardFile = IsInDefaultFolder(fileName);

			if (result == ConnectionMode.Success)
			{
				// The store's key of the module, by which the data manager marks the strategy
				// for reload when its file changes.
				strategy.ModuleName = fileName;
				return strategy;
			}

			return null;
		}

		/// <summary>
		/// Loads for real time.
		/// </summary>
		public static CustomColumnFactory Load(string fileName, object xmlDoc)
		{
			return Load(fileName, xmlDoc, WatchKind.RealTime);
		}

		#region Overriden methods
		/// <summary>
		/// You should never disable strategy explicitly. Wait for Dispose method being called by system automatically or call it 
		/// if it is really necessary
		/// </summary>
		public override void Dispose()
		{
			// Runs once. Setting backgroundDone first ends any RunWithTimeout wait. The strategy
			// then leaves its chart, its calculation queue and print pool are disposed, the base
			// class is disposed, and last it leaves the host and the quote cache.
			if (!disposed)
			{
				backgroundDone = true;
				disposed = true;

				if (MainSeries != null)
				{
					bool initialized = IsInitialized;
					MainSeries.Remove();
					MainSeries.RemoveIndicator(this, false);

					// An indicator that was not initialized is reset after it leaves the chart.
					if (!initialized)
					{
						Reset(-1);
					}
				}

				if (calls != null)
				{
					// The handler is detached before the queue is disposed.
					calls.Process -= new StreamHandler<CustomColumnFactory>(OnQueueProcess);
					calls.Dispose();
					calls = null;
				}
				if (printPool != null)
				{
					printPool.Dispose();
					printPool = null;
				}

				base.Dispose();

				DetachFromHost();
				ResetState();

				if (report != null)
				{
					report.Dispose();
				}
			}
		}

		/// <summary>
		/// Undoes what the RuntimeMode setter and Subscribe registered: the trade listener, the
		/// order-history handler and the quote subscription.
		/// </summary>
		public void DetachFromHost()
		{
			if (host != null &&
				host.TradeManager != null)
			{
				host.TradeManager.RemoveListener(this);
				host.TradeManager.HistoryStore.OnUpdateOrderHistory -= new OrderHistoryEventHandler(OnOrderHistory);
			}

			Subscribe(InstrumentDescription, false);
		}

		/// <summary>
		/// Reinitializes some internal variables
		/// </summary>
		public override void Reinitialize()
		{
			// Drops any waiting calculation request and clears the trade history and counters.
			base.Reinitialize();

			if (calls != null)
			{
				calls.ClearBuffer();
			}

			ClearTradinsStatusHistory();
		}

		/// <summary>
		/// Tells whether the strategy owns any orders or positions
		/// </summary>
		public bool HasOwnedOrders
		{
			// Counts only ids registered directly, not protective orders bound to them.
			get { return ownedIds.Count > 0; }
		}

		/// <summary>
		/// The method is called by system in order to clear operations history
		/// </summary>
		public virtual void ClearTradinsStatusHistory()
		{
			// Clears the journal, trades, closed positions, order history, local magic numbers,
			// owned ids and statistics, and zeroes the counters. The static magic numbers and the
			// pending lists are kept.
			tradeMessages.Clear();
			closedPositions.Clear();
			printMessages.Clear();
			orderBookMessages.Clear();
			localMagicNumbers.Clear();
			ownedIds.Clear();
			report.Clear();
			quotesIncomed = 0;
			quotesProcessed = 0;
			barsProcessed = 0;
			calculationTicks = 0L;
			PendingCloseCount = 0;
			PendingModifyCount = 0;
			PendingOpenCount = 0;
			CanceledOrdersCount = 0;
		}

		/// <summary>
		/// The method completes all strategies
		/// </summary>
		public static void CompleteAll()
		{
			// Completes each strategy of the main trade manager with a time limit; an exception
			// ends the loop and is swallowed.
			try
			{
				List<CustomColumnFactory> strategies = TradeApplication.Instance.TradeManager.StrategyList;
				for (int i = 0; i < strategies.Count; i++)
				{
					strategies[i].CompleteInternal(true);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Gets the strategy content as xml node
		/// </summary>
		public XmlNode SaveToXml()
		{
			// Writes the visible properties plus the hidden Mode, AdditionalKey, ChartDataType and
			// ServerKey. It then writes the owned ids as an OrderIds table, the journal, the
			// trades as JSON and the report history as JSON; LoadFromXml reads the same element
			// names.
			string nodeName = "data";
			XmlElement root = SettingsXmlStore.XmlDocumentProvider.CreateElement(nodeName);
			foreach (DynProperty property in FullProperties)
			{
				if (property.Group != "property.hidden" ||
					property.Name == "Mode" ||
					property.Name == "AdditionalKey" ||
					property.Name == "ChartDataType" ||
					property.Name == "ServerKey")
					root.AppendChild(property.ToXmlNode());
			}

			Hashtable ids = new Hashtable();
			foreach (string id in ownedIds)
			{
				// Each id is used as both key and value; callBack reads the values back into
				// ownedIds.
				ids[id] = new DynProperty(id, id, 3, "property.hidden");
			}
			DynProperty orderIds = new DynProperty("OrderIds", ids, 52, "property.hidden");
			root.AppendChild(orderIds.ToXmlNode());

			SaveStructs(root, printMessages, "journal");

			XmlElement trades = SettingsXmlStore.XmlDocumentProvider.CreateElement("trades");
			trades.InnerText = JsonFallbackParser.Serialize(tradeMessages);
			root.AppendChild(SettingsXmlStore.XmlDocumentProvider.ImportNode(trades, true));

			XmlElement statistic = SettingsXmlStore.XmlDocumentProvider.CreateElement("statistic");
			statistic.InnerText = JsonFallbackParser.Serialize(report.ReportHistory);
			root.AppendChild(SettingsXmlStore.XmlDocumentProvider.ImportNode(statistic, true));

			return root;
		}

		/// <summary>
		/// Loads the strategy content from xml node
		/// </summary>
		internal static void LoadFromXml(CustomColumnFactory strat, XmlNode node)
		{
			// Each child is the journal, the trades, the statistic or a property. A child that
			// fails to read is skipped so the rest still load, and all collected properties are
			// applied at once through callBack.
			ArrayList properties = new ArrayList();

			foreach (XmlNode item in node.ChildNodes)
			{
				try
				{
					if (item.Name == "journal")
					{
						strat.printMessages = LogEntry.ReadList(item);
					}
					else if (item.Name == "trades")
					{
						if (item.ChildNodes.Count > 0)
						{
							object trades = JsonFallbackParser.Deserialize(item.ChildNodes[0].InnerText);
							if (trades != null)
								strat.tradeMessages = (List<TradeMessage>)trades;
						}
					}
					else if (item.Name == "statistic")
					{
						object statistic = JsonFallbackParser.Deserialize(item.ChildNodes[0].InnerText);
						if (statistic != null)
						{
							strat.report.SetReportHistory((IList)statistic);
						}
					}
					else
					{
						properties.Add(new DynProperty(item));
					}

					// Runs after each child, re-adding the instruments of the trades read so far;
					// AddInstrumentFor skips descriptions already listed.
					foreach (TradeMessage trade in strat.tradeMessages)
					{
						strat.AddInstrumentFor(trade);
					}
				}
				catch (Exception)
				{
				}
			}

			strat.callBack(properties);

			// The timeframe takes the history type of the parent chart, when there is one.
			if (strat.Parent != null)
				strat.TimeFrameInfo = strat.TimeFrameInfo.CopyWith(strat.TimeFrameInfo.Period, strat.Parent.HistoryType);
		}

		/// <summary>
		/// Creates a strategy from the project with the given name and restores its content
		/// </summary>
		public static CustomColumnFactory RestoreStrategy(TradeApplication app, XmlNode node, string name)
		{
			// Finds the strategy module by name, loads it for real time, restores the saved
			// content, checks the server key and attaches to the chart. Any failure yields null.
			try
			{
				ProjectEntry entry = app.TradeManager.ModuleStore.FindByKey(name, Runtime.Shared.ProjectType.Strategy);
				if (entry == null)
					return null;

				CustomColumnFactory strategy = Load(entry.FileName, entry.Document);
				if (strategy == null)
					return null;

				LoadFromXml(strategy, node);
				strategy.CheckServerKey();
				AttachToChart(strategy);
				return strategy;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// In optimization the wait ends at once, because this reports done.
		/// </summary>
		private bool IsBackgroundDone()
		{
			return backgroundDone || CurrentMode == WatchKind.Optimization;
		}

		/// <summary>
		/// Runs on the background thread. Exceptions are swallowed, and the done flag is set either
		/// way.
		/// </summary>
		private void RunBackground(object message)
		{
			try
			{
				Delegate method = message as Delegate;
				if (method != null)
				{
					method.DynamicInvoke();
				}
			}
			catch (Exception)
			{
			}
			backgroundDone = true;
		}

		/// <summary>
		/// Aborts a background thread still held from an earlier call and clears isBusy.
		/// </summary>
		private void AbortBackground()
		{
			if (backgroundThread != null)
			{
				try
				{
					backgroundThread.Abort();
					isBusy = false;
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Runs the delegate on a new background thread and checks IsBackgroundDone every 100 ms,
		/// up to waitTime / 100 times; 5,000 ms gives 50 checks. The thread is then aborted whether
		/// or not it finished, so callers read IsBackgroundDone to learn whether it ran out of
		/// time.
		/// </summary>
		private void RunWithTimeout(Delegate method, int waitTime)
		{
			AbortBackground();

			backgroundThread = ThreadRunner.StartBackground(new WaitCallback(RunBackground), method);
			// When no thread could be started, the call returns without running the delegate.
			if (backgroundThread == null)
			{
				return;
			}
			backgroundThread.Name = Name + " background calculation";
			backgroundDone = false;
			ThreadRunner.PollUntil(100, waitTime / 100, true, new ConditionCheck(IsBackgroundDone));
			try
			{
				if (backgroundThread != null)
				{
					backgroundThread.Abort();
				}
			}
			catch
			{
			}
			backgroundThread = null;
		}

		public override bool Init(bool async)
		{
			// Returns false until the script is loaded. Otherwise it clears state, logs the
			// parameters, and runs the script's initialization, under a time limit when async and
			// the script has Init. In real time it then runs standard files and .NET macros with
			// an execute entry once and announces them to the trade manager.
			if (!IsLoaded)
			{
				return false;
			}
			// A completed strategy is made active again so it can start anew.
			if (Phase == ScriptPhase.Completed)
			{
				Phase = ScriptPhase.Active;
			}
			ResetState();
			string initializing = Localization2.TranslateWithParams("Strategy.Initializing", new string[] { Name }, null);
			VendorScriptProxy.RouteStrategyMessage(host, this, initializing, this);
			string parameters = Name + "   " + Localization2.Translate("builder.Logs.inputsParametr") + ": ";
			for (int j = 0; j < Properties.Count; j++)
			{
				// Only properties in the Parameters group are logged, as name=value pairs
				// separated by " ; ".
				if (((DynProperty)Properties[j]).Group == "Parameters")
					parameters = parameters + ((DynProperty)Properties[j]).LocalizedName + "=" + ((DynProperty)Properties[j]).Value?.ToString() + " ; ";
			}
			VendorScriptProxy.RouteStrategyMessage(host, this, parameters, this);
			serverKey = GetServerKey();
			if (async && IsInvokatible("Init"))
			{
				RunWithTimeout(new ConditionCheck(InitCore), InitTimeout);

				// After running out of time the strategy still accepts quotes, and the termination
				// is reported.
				if (!IsBackgroundDone())
				{
					readyForQuotes = true;
					string terminated = Localization2.TranslateWithParams("Strategy.CompleteTerminated", new string[] { "Init" }, null);
					VendorScriptProxy.RouteStrategyMessage(host, this, terminated, this);
				}
			}
			else
			{
				InitCore();
			}

			if (IsStandardFile || (Script is Runtime.Script.NETMacros && hasExecute))
			{
				if (CurrentMode == WatchKind.RealTime)
				{
					if (hasExecute)
					{
						RunExecute();
					}
					else
					{
						RunScript();
					}

					// skipRemoveConfirm is raised only around this notification.
					host.TradeManager.skipRemoveConfirm = true;
					host.TradeManager.ChangeStrategy(this, ItemAction.Add, ChangeType.Status);
					host.TradeManager.skipRemoveConfirm = false;
				}
			}

			string initialized = Localization2.TranslateWithParams("Strategy.Initialized", new string[] { Name }, null);
			VendorScriptProxy.RouteStrategyMessage(host, this, initialized, this);

			// CompleteInternal runs the script's completion only after this is set.
			InitDone = true;
			return true;
		}

		/// <summary>
		/// Initializes the base script, records the script's quote time as the start for
		/// ElapsedMinutes, and opens OnQuote.
		/// </summary>
		private bool InitCore()
		{
			bool result = base.Init(false);
			ScriptContext context = Script != null ? Script.ScriptCache : null;
			if (context != null)
			{
				startQuoteTime = context.QuoteTime;
			}

			readyForQuotes = true;
			return result;
		}

		/// <summary>
		/// Fires before each calculation of the strategy
		/// </summary>
		public event EventHandler CalculationStarting;

		/// <summary>
		/// Fires after each calculation of the strategy
		/// </summary>
		public event EventHandler CalculationCompleted;

		public bool IsPaused
		{
			get { return isPaused; }
			set { isPaused = value; }
		}

		/// <summary>
		/// Recalculates the sub indicators and measures the time spent
		/// </summary>
		protected override void RecalcSubIndicators(ChartHost ci, bool callBound)
		{
			// Adds the sub-indicators' time to calculationTicks under the same condition that
			// RunCalculation times itself by.
			if (CurrentMode == WatchKind.RealTime || IsEnabled)
			{
				subIndicatorsWatch.Start();

				base.RecalcSubIndicators(ci, callBound);

				subIndicatorsWatch.Stop();

				calculationTicks += subIndicatorsWatch.ElapsedTicks;
				subIndicatorsWatch.Reset();
				return;
			}

			base.RecalcSubIndicators(ci, callBound);
		}

		public bool IsDeferredCalc
		{
			get { return isDeferredCalc; }
			set { isDeferredCalc = value; }
		}

		/// <summary>
		/// Called on every incoming quote of the parent chart
		/// </summary>
		public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
			// Ignored until initialization is done. In real time and not paused, sub-indicators
			// are recalculated here, and a calculation request is queued while trading is on and
			// the state is Running. Otherwise, with trading on, the calculation runs at once
			// unless it is deferred.
			if (!readyForQuotes)
			{
				return;
			}

			if (CurrentMode == WatchKind.RealTime && !isPaused)
			{
				if (SubIndicators.Count > 0)
				{
					RecalcSubIndicators(ci, callBound);
				}

				if (mode > 0 && UpdateState(Utils.ServerUtcTime) == ChartSide.Running)
				{
					quotesIncomed++;
					if (calls == null)
					{
						calls = new EventQueue<CustomColumnFactory>(Name + " calls", true);
						calls.Process += new StreamHandler<CustomColumnFactory>(OnQueueProcess);
					}

					// The queue is cleared before each push, so quotes that arrive while a
					// calculation runs leave a single waiting request, and quotesIncomed can grow
					// faster than quotesProcessed.
					lock (calls)
					{
						if (calls.Count > 0)
						{
							calls.ClearBuffer();
						}
						calls.Push(this);
					}
				}
			}
			else if (mode > 0)
			{
				quotesIncomed++;

				if (SubIndicators.Count > 0)
				{
					RecalcSubIndicators(ci, callBound);
				}

				if (!isDeferredCalc)
					RunCalculation();
			}
		}

		/// <summary>
		/// Recalculates all bars of the parent chart if needed
		/// </summary>
		public override void Refresh(bool newThread)
		{
			// Rebuilds all values bar by bar only when the bar count differs from the main series.
			if (MainSeries == null)
				return;

			if (BarCount != MainSeries.Count)
			{
				ClearValues();
				for (int i = 0; i < MainSeries.Count; i++)
				{
					NextBar(false, true);
				}
				UpdateFrom(MainSeries);
			}
		}

		/// <summary>
		/// Copies values from the main series without recalculating.
		/// </summary>
		public override void Refresh(int count, bool newThread)
		{
			if (MainSeries != null)
				UpdateFrom(MainSeries);
		}

		/// <summary>
		/// Runs under the ScriptProxy lock and adds at most one bar per call when the chart has
		/// more bars than the strategy. With trading off, the bound flag is passed as false.
		/// barsProcessed grows on every call, whether a bar was added or not.
		/// </summary>
		public void ProcessBars(ChartHost ci, bool callbound, bool isHistory)
		{
			lock (ScriptProxy)
			{
				if (Script != null)
				{
					Script.ScriptCache.RefreshBarCount();
				}

				if (BarCount < ci.Count)
				{
					if (SubIndicators.Count > 0)
					{
						CalcSubIndicators(ci, isHistory);
					}

					if (mode == ModeOff)
					{
						NextBar(false, isHistory);
					}
					else
					{
						NextBar(callbound, isHistory);
					}
				}

				barsProcessed++;
			}
		}

		/// <summary>
		/// Does nothing before initialization. In real time the phase becomes Completed first. The
		/// script's completion runs only if Init finished, under a time limit when async, and the
		/// Completed message is sent in every case.
		/// </summary>
		public void CompleteInternal(bool async)
		{
			if (!IsInitialized)
				return;

			if (RuntimeMode == WatchKind.RealTime)
				Phase = ScriptPhase.Completed;

			if (InitDone)
			{
				if (async)
				{
					RunWithTimeout(new SettingsChangedHandler(base.Complete), CompleteTimeout);

					if (!IsBackgroundDone())
					{
						string terminated = Localization2.TranslateWithParams("Strategy.CompleteTerminated", new string[] { "Complete" }, null);
						VendorScriptProxy.RouteStrategyMessage(host, this, terminated, this);
					}
				}
				else
				{
					base.Complete();
				}
			}

			VendorScriptProxy.RouteStrategyMessage(host, this, Localization2.TranslateWithParams("Strategy.Completed", new string[] { Name }, null), this);
		}

		/// <summary>Strategy finished its job</summary>
		public override void Complete()
		{
			CompleteInternal(false);
		}
		#endregion

		#region Orders
		/// <summary>
		/// Gets magic number of the order
		/// </summary>
		internal string GetMagicNumber(string id)
		{
			// Real time reads the static map shared by all strategies, and other modes read this
			// strategy's own map. Returns null when the id is unknown.
			string magicNumber;
			if ((CurrentMode == WatchKind.RealTime ? magicNumbers : localMagicNumbers).TryGetValue(id, out magicNumber))
			{
				return magicNumber;
			}

			return null;
		}

		/// <summary>
		/// Looks only at the shared map, and only for a real-time invoker.
		/// </summary>
		internal static string GetMagicNumber(ErrorReporter invoker, string id)
		{
			string magicNumber;
			if (invoker.CurrentMode == WatchKind.RealTime && magicNumbers.TryGetValue(id, out magicNumber))
			{
				return magicNumber;
			}

			return null;
		}

		/// <summary>
		/// Registers ownership first, then stores the magic number in the map of the current mode.
		/// </summary>
		internal void RegisterOrder(string orderId, string magicNumber)
		{
			RegisterOrder(orderId);
			(CurrentMode == WatchKind.RealTime ? magicNumbers : localMagicNumbers)[orderId] = magicNumber;
		}

		/// <summary>
		/// Adds the id to the owned ids. Outside Testing it also notifies the trade manager and
		/// replays parked messages that now belong to the strategy.
		/// </summary>
		internal void RegisterOrder(string orderId)
		{
			ownedIds.Add(orderId);

			if (CurrentMode != WatchKind.Testing)
			{
				host.TradeManager.ChangeStrategy(this, ItemAction.Update, ChangeType.Trades);
				ProcessPending(orderId);
			}
		}

		/// <summary>
		/// Checks only the directly owned ids, without the protective order lookup of IsOwnOrder.
		/// </summary>
		public bool Contains(string obj)
		{
			return ownedIds.Contains(obj);
		}

		/// <summary>
		/// Returns the profit of the open positions of the strategy
		/// </summary>
		public double GetOpenProfit()
		{
			// Zero without an account or its data cache. In Testing every position in the
			// account's cache is summed; otherwise only the positions matched to this strategy are
			// summed, and the sum is multiplied by the account's cross price.
			Account current = account;
			if (current == null ||
				current.FDataCache == null)
				return 0;

			double profit = 0;
			if (CurrentMode == WatchKind.Testing)
			{
				List<Position2> positions = current.FDataCache.OpenOrdersCache.Positions;
				for (int i = 0; i < positions.Count; i++)
					profit += positions[i].RefreshQuoteValues();
			}
			else
			{
				List<Position2> positions = ((PositionOrderCache)current.FDataCache.OpenOrdersCache).FindPositionsMatching(this);

				for (int i = 0; i < positions.Count; i++)
					profit += positions[i].GetOpenValue(false);

				profit *= current.getCrossPrice();
			}

			return profit;
		}

		/// <summary>
		/// Records a trade in the trade list and the statistics; nothing is recorded while the data
		/// cache exists but is not ready.
		/// </summary>
		private void ProcessTrade(TradeMessage tm, bool isClosingTrade)
		{
			if (dataCache != null && !dataCache.IsReady)
				return;

			AddTradeMessage(tm);
			// Outside Testing and with a data cache, the trade's instrument is also recorded.
			if (CurrentMode != WatchKind.Testing && dataCache != null)
			{
				AddInstrumentFor(tm);
			}

			// A trade with a non-zero cross-price profit or loss, or one marked closing, counts as
			// closing whatever the caller passed.
			if (tm.PnLCrossPrice != 0d || tm.IsClosing)
			{
				isClosingTrade = true;
			}

			Account current = account;
			double balance = 0d;
			if (current != null)
			{
				// Multi-asset accounts use the normalized total of their asset balances.
				if (current.AccountType == AccountType.MultiAsset)
				{
					balance = StatisticReport.GetNormalizedBalance(current.assetBalances.ToDictionary(x => x.Key, x => x.Value.Balance));
				}
				else
				{
					balance = current.Balance;
				}
			}

			lock (report)
			{
				// Closing trades count as Trading with their amount, and others as Fee with zero
				// amount in the statistic report; the trades history item always keeps the amount.
				// The commission is entered negated.
				string category = isClosingTrade ? "Trading" : "Fee";
				ItemKind kind = isClosingTrade ? ItemKind.Trading : ItemKind.Fee;
				report.AddToStatisticReport(tm.BuySell, tm.PnLCrossPrice, -tm.ComissionCrossPrice, balance, isClosingTrade, tm.Time, kind, isClosingTrade ? tm.Amount : 0d, category, tm.TradableId, tm.RouteId);
				StatisticItem item = new StatisticItem(tm.BuySell, tm.PnLCrossPrice, -tm.ComissionCrossPrice, balance, isClosingTrade, 0d, tm.Time, kind, tm.Amount, category, tm.TradableId, tm.RouteId);
				report.AddToTradesHistoryReport(item);
			}

			host.TradeManager.ChangeStrategy(this, ItemAction.Update, ChangeType.Trades);
		}

		/// <summary>
		/// Checks whether the order or position id belongs to the strategy.
		/// </summary>
		public bool IsOwnOrder(string orderId)
		{
			// An id is own when it is registered, or when it is a protective order bound to a
			// registered order. Empty ids are never own; with no data cache, every other id counts
			// as own.
			if (string.IsNullOrEmpty(orderId))
				return false;

			bool result = true;
			if (!ownedIds.Contains(orderId))
			{
				DataCache2 cache = dataCache;
				if (cache != null)
				{
					ProtectiveOrder order = ((PositionOrderCache)cache.OpenOrdersCache).FindOrderOrPosition(orderId) as ProtectiveOrder;

					result = order != null && order.BoundOrderId != null && ownedIds.Contains(order.BoundOrderId);
				}
			}

			return result;
		}

		/// <summary>
		/// A position id of "-1" means no position. An unregistered position counts as own only
		/// when its position id passes IsOwnOrder and either its opening order is own or the given
		/// order is its stop-loss or take-profit.
		/// </summary>
		private bool IsOwnPosition(string posId, string orderId)
		{
			if (string.IsNullOrEmpty(posId) || posId == "-1")
				return false;

			if (ownedIds.Contains(posId))
			{
				return true;
			}

			Position2 position = dataCache != null ? dataCache.OpenOrdersCache.FindPosition(posId) : null;

			if (position == null)
				return false;

			if (!IsOwnOrder(position.PositionId))
			{
				return false;
			}

			if (IsOwnOrder(position.OpenOrderId))
			{
				return true;
			}

			if (position.StopLoss2?.PositionId == orderId)
			{
				return true;
			}

			if (position.TakeProfit2?.PositionId == orderId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks whether the position belongs to the strategy by its positionId or superPositionId.
		/// </summary>
		private bool IsOwnChain(string positionId, string superPositionId)
		{
			// The position id counts only when a real super position id is present; otherwise the
			// super position id itself must be own.
			return (!string.IsNullOrEmpty(superPositionId) && superPositionId != "-1" && IsOwnOrder(positionId)) || IsOwnOrder(superPositionId);
		}

		/// <summary>
		/// Registers both ids of the chain, then releases a parked root position of the same chain
		/// (one whose position and super position ids are equal) before notifying the given
		/// position, so the root is reported first.
		/// </summary>
		private void AddChainPosition(PositionMessage pm)
		{
			if (!ownedIds.Contains(pm.PositionId))
			{
				ownedIds.Add(pm.PositionId);
			}

			if (!ownedIds.Contains(pm.SuperPositionId))
			{
				ownedIds.Add(pm.SuperPositionId);
			}

			PositionMessage cached = pendingPositions.FirstOrDefault(cachedPM => cachedPM.SuperPositionId == cachedPM.PositionId && cachedPM.SuperPositionId == pm.SuperPositionId);
			if (cached != null)
			{
				NotifyPositionUpdated(cached);
				pendingPositions.Remove(cached);
			}

			NotifyPositionUpdated(pm);
		}

		#endregion

		#region Event handling

		/// <summary>
		/// Dispatches trade manager messages by code, casting each to its message type. Outside
		/// real time every trade, position and open order is accepted; in real time only those tied
		/// to owned ids are, and the rest are parked for ProcessPending.
		/// </summary>
		void ConnectionBase.newMessage(object sender, Message message)
		{
			try
			{
				// Code 50 is a trade. After it is processed, a position parked under the trade's
				// position id is released.
				if (message.Code == 50)
				{
					TradeMessage tradeMessage = (TradeMessage)message;

					if (CurrentMode != WatchKind.RealTime
						|| IsOwnOrder(tradeMessage.OrderId)
						|| IsOwnOrder(tradeMessage.PositionID))
					{
						ProcessTrade(tradeMessage, false);

						PositionMessage pending = pendingPositions.FirstOrDefault(position => position.PositionId == tradeMessage.PositionID);
						if (pending != null)
						{
							pendingPositions.Remove(pending);
							NotifyPositionUpdated(pending);
						}
					}
					else
					{
						// process later
						lock (pendingTrades)
						{
							pendingTrades.Add(tradeMessage);
						}
					}
				}
				else if (message.Code == 18)
				{
					// Code 18 is a close request. It is ignored without a data cache and passed to
					// PositionClosed when the id is own, or for any id in Testing.
					if (dataCache == null)
						return;

					ClosePositionMessage closeMessage = (ClosePositionMessage)message;
					if (CurrentMode != WatchKind.Testing && !IsOwnOrder(closeMessage.Id))
					{
						return;
					}

					if (PositionClosed != null)
					{
						PositionClosed(this, closeMessage);
					}
				}
				else if (message.Code == 17)
				{
					// Code 17 is a position update and is skipped when Utils.IsScaled is set.
					if (Utils.IsScaled)
						return;

					PositionMessage positionMessage = (PositionMessage)message;

					// Outside real time, with the strategy enabled, the cached position's quote
					// values are refreshed first.
					if (IsEnabled && dataCache != null && CurrentMode != WatchKind.RealTime)
					{
						Position2 position = dataCache.OpenOrdersCache.FindPositionByKey(positionMessage.OpenOrderId);
						if (position != null)
						{
							position.RefreshQuoteValues();
						}
					}

					if (IsOwnChain(positionMessage.PositionId, positionMessage.SuperPositionId))
					{
						AddChainPosition(positionMessage);
					}
					else if (CurrentMode != WatchKind.RealTime
						|| IsOwnOrder(positionMessage.OpenOrderId)
						|| IsOwnOrder(positionMessage.CloseOrderId))
					{
						// A position accepted through its orders also has its own id registered,
						// so later updates match directly.
						if (!ownedIds.Contains(positionMessage.PositionId))
						{
							ownedIds.Add(positionMessage.PositionId);
						}

						NotifyPositionUpdated(positionMessage);
					}
					else
					{
						// process later
						lock (pendingTrades)
						{
							// All pending lists are guarded by the pendingTrades lock.
							pendingPositions.Add(positionMessage);
						}
					}
				}
				else if (message.Code == 27)
				{
					// Code 27 is an open order. Accepting it registers its position, when it has
					// one, and its order number, and each registration replays parked messages.
					if (Utils.IsScaled)
						return;

					OpenOrderMessage order = (OpenOrderMessage)message;

					if (CurrentMode != WatchKind.RealTime
						|| IsOwnOrder(order.OrderNumber)
						|| IsOwnPosition(order.PositionId, order.OrderNumber))
					{
						if (!string.IsNullOrEmpty(order.PositionId) &&
							order.PositionId != "-1")
						{
							RegisterOrder(order.PositionId);
						}
						if (!ownedIds.Contains(order.OrderNumber))
						{
							RegisterOrder(order.OrderNumber);
						}

						NotifyOpenOrderUpdated(order);
					}
					else
					{
						// process later
						lock (pendingTrades)
						{
							pendingOpenOrders.Add(order);
						}
					}
				}
				else if (message.Code == 26)
				{
					// Code 26 is an order dialog message, passed on only outside real time.
					if (Utils.IsScaled)
						return;

					OrderDialogMessage dialogMessage = (OrderDialogMessage)message;

					if (CurrentMode != WatchKind.RealTime)
					{
						NotifyOrderDialogUpdated(dialogMessage);
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are logged, and the message is dropped.
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Some messages arrive before the order is known to belong to the strategy,
		/// so the pending messages are checked again when a new order is registered
		/// </summary>
		private void ProcessPending(string orderId)
		{
			// Scans all four pending lists under one lock. Items that are now owned are delivered
			// and removed, items older than the border by more than pendingTimeout are dropped,
			// and the rest stay. The border is the time of the newest parked trade, or MinValue
			// when there is none, so then nothing expires.
			lock (pendingTrades)
			{
				// let's define what time we can wait the messages
				DateTime border = pendingTrades.Count > 0 ? pendingTrades[pendingTrades.Count - 1].Time : DateTime.MinValue;

				// check whether any trades wait for processing
				for (int i = 0; i < pendingTrades.Count; i++)
				{
					TradeMessage trade = pendingTrades[i];
					// Trades are matched by order id only; each removal is followed by --i so the
					// next item is not skipped.
					if (IsOwnOrder(trade.OrderId))
					{
						ProcessTrade(trade, false);
						pendingTrades.Remove(trade);
						--i;
					}
					else if (trade.Time.AddTicks(pendingTimeout) < border)
					{
						// With the border at 12:10:00 and 300 s allowed, a trade from 12:04:00 is
						// dropped (12:09:00 < 12:10:00), but one from 12:06:00 stays.
						pendingTrades.Remove(trade);
						--i;
					}
				}

				// check whether any order history waits for processing
				for (int i = 0; i < pendingOrderHistory.Count; i++)
				{
					OrderHistory dealData = pendingOrderHistory[i];

					// Order history also binds by exact id, by a -SL or -TP suffix on the new id
					// ("123-SL" for "123"), or by BoundToOrderId. Delivered and expired entries
					// both reach the removal below.
					if (dealData.OrderNumber == orderId || IsOwnOrder(dealData.OrderNumber))
					{
						AddOrderBookMessage(dealData);
					}
					else if (dealData.OrderNumber.StartsWith(orderId) &&
						(dealData.OrderNumber == orderId + "-SL" || dealData.OrderNumber == orderId + "-TP"))
					{
						AddOrderBookMessage(dealData);
					}
					else if (dealData.BoundToOrderId == orderId)
					{
						AddOrderBookMessage(dealData);
					}
					else if (!(dealData.Time.AddTicks(pendingTimeout) < border))
					{
						continue;
					}

					pendingOrderHistory.Remove(dealData);
					--i;
				}

				// check whether any positions wait for processing
				for (int i = 0; i < pendingPositions.Count; i++)
				{
					PositionMessage position = pendingPositions[i];

					if (IsOwnOrder(position.OpenOrderId) ||
						IsOwnOrder(position.CloseOrderId))
					{
						NotifyPositionUpdated(position);
						pendingPositions.Remove(position);
						--i;
					}
					else if (position.OpenTime.HasValue &&
						position.OpenTime.Value.AddTicks(pendingTimeout) < border)
					{
						// Only positions with an open time can expire.
						pendingPositions.Remove(position);
						--i;
					}
				}

				// check whether any open orders wait for processing
				for (int i = 0; i < pendingOpenOrders.Count; i++)
				{
					OpenOrderMessage order = pendingOpenOrders[i];
					if (IsOwnOrder(order.OrderNumber))
					{
						NotifyOpenOrderUpdated(order);
						pendingOpenOrders.Remove(order);
						--i;
					}
					else if (order.UTCDateTime.AddTicks(pendingTimeout) < border)
					{
						pendingOpenOrders.Remove(order);
						--i;
					}
				}
			}
		}

		/// <summary>
		/// Order history might arrive before the according trade operation - that is why it is kept until it can be bound
		/// </summary>
		private void OnOrderHistory(DataCache2 sender, OrderHistory orderHistory)
		{
			// Ignored when Utils.IsScaled is set.
			if (Utils.IsScaled)
				return;

			// In Testing all order history is accepted at once; in every other mode it is parked
			// until its order becomes own. The check and the parking hold the pending lists' lock, as
			// ProcessPending does: an order registered between them would otherwise leave it parked.
			lock (pendingTrades)
			{
				if (CurrentMode == WatchKind.Testing
					|| IsOwnOrder(orderHistory.OrderNumber)
					|| IsOwnOrder(orderHistory.BoundToOrderId))
				{
					AddOrderBookMessage(orderHistory);
					return;
				}

				pendingOrderHistory.Add(orderHistory);
			}
		}

		#endregion

		#region Trade Operations
		public bool IsLocked
		{
			get { return isLocked; }
			set { isLocked = value; }
		}

		/// <summary>
		/// Closes all open positions of the strategy.
		/// </summary>
		public bool ReopenAllPositions()
		{
			// Sends a close for each position matched to the strategy. mode is forced to ModeOn
			// during the calls and to ModeOff afterwards, written to the field so no event or
			// state update occurs. Returns false without an account, its data cache or an
			// executor.
			Account current = account;
			if (current == null ||
				current.DataCache == null ||
				executor == null)
			{
				return false;
			}

			List<Position2> positions = ((PositionOrderCache)current.DataCache.OpenOrdersCache).FindPositionsMatching(this);
			mode = ModeOn;

			// The placement source is the script's when available, and Strategy otherwise.
			ActiveTradeManager.PlacedFrom placedFrom = Script != null && Script.ScriptCache != null ? Script.ScriptCache.PlacedFrom : ActiveTradeManager.PlacedFrom.Strategy;

			for (int i = 0; i < positions.Count; i++)
			{
				executor.ClosePositionForStrategy(this, positions[i].PositionId, 0d, null, placedFrom);
			}

			mode = ModeOff;
			return true;
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Adds the entries to the xml node
		/// </summary>
		/// <param name="node">Parent node</param>
		/// <param name="structs">Entries</param>
		/// <param name="name">Name of the element</param>
		public static void SaveStructs(XmlNode node, List<LogEntry> structs, string name)
		{
			// Entries are written in list order under one new element.
			XmlElement element = SettingsXmlStore.XmlDocumentProvider.CreateElement(name);
			for (int j = 0; j < structs.Count; j++)
			{
				element.AppendChild(structs[j].ToXml(SettingsXmlStore.XmlDocumentProvider));
			}

			node.AppendChild(element);
		}
		#endregion

		#region Messages Processing

		public void PrintMessage(string message)
		{
			PrintMessage(message, false);
		}

		/// <summary>
		/// Fires when a message is printed by the strategy
		/// </summary>
		public event PrintEventHandler PrintEvent;

		public List<LogEntry> PrintMessages
		{
			get { return printMessages; }
		}

		/// <summary>
		/// Enabled strategies get a new entry each time. Otherwise entries come from a pool of 2000
		/// and are reused, so older entries in the list may be overwritten by later messages.
		/// </summary>
		/// <summary>
		/// The error a script reads with GetLastError: the code and its default description.
		/// </summary>
		public void SetLastError(Runtime.Script.ErrorCodes code)
		{
			// Uses the library's message for the code, or the enum name when none is listed.
			string text;
			SetLastError((int)code, DateEncoding.ScriptFunctionLibrary.ErrorMessages.TryGetValue((int)code, out text) ? text : code.ToString());
		}

		/// <summary>
		/// A null text is stored as empty.
		/// </summary>
		public void SetLastError(int code, string text)
		{
			ErrorCode = code;
			ErrorDescription = text ?? string.Empty;
		}

		/// <summary>
		/// The name of the strategy's trading log (StrategyLogger): its title and id.
		/// </summary>
		public string LogOwner
		{
			// For example, Title X and id 5 give "X_5".
			get { return string.Format("{0}_{1}", Title, ScriptId); }
		}

		/// <summary>
		/// Entries are not kept when Utils.IsScaled is set, and PrintEvent fires only when enabled.
		/// </summary>
		public void PrintMessage(string message, bool isAlert)
		{
			LogEntry entry = null;
			if (IsEnabled)
			{
				entry = new LogEntry(message, Utils.ServerTime, isAlert);
			}
			else
			{
				if (printPool == null)
				{
					printPool = new ItemPool(2000);
				}

				entry = printPool.Next();
				entry.Text = message;
				entry.IsAlert = isAlert;
			}

			if (!Utils.IsScaled)
				printMessages.Add(entry);

			if (IsEnabled && PrintEvent != null)
				PrintEvent(entry);

			// About every 500 calls the list is trimmed to the newest MaxPrintMessages entries;
			// for example, 10,300 entries lose the oldest 300. Between trims the list can pass the
			// limit.
			if (printCounter > 500)
			{
				printCounter = 0;
				int excessBufferLength = printMessages.Count - MaxPrintMessages;
				if (excessBufferLength > 0)
				{
					printMessages.RemoveRange(0, excessBufferLength);
				}
			}
			printCounter++;
		}

		#region events

		/// <summary>
		/// Fired when any trade is added and bound to the strategy. 
		/// </summary>
		public event TradeMessageEventHandler TradeMessageEvent;

		/// <summary>
		/// Fired when any closed position is added. 
		/// </summary>
		public event ClosedPositionEventHandler ClosedPositionEvent;

		/// <summary>
		/// Fired when we should close position
		/// </summary>
		public event ClosePositionEventHandler PositionClosed;

		/// <summary>
		/// Fired when any position of the strategy is received
		/// </summary>
		public event PositionEventHandler PositionUpdated;

		/// <summary>
		/// Fired when any open order of the strategy is received
		/// </summary>
		public event OpenOrderEventHandler OpenOrderUpdated;

		/// <summary>
		/// Fired when any order history arrived and processed. 
		/// </summary>
		public event OrderBookEventHandler OrderBookMessageEvent;

		/// <summary>
		/// Fired when an order dialog message is received
		/// </summary>
		public event OrderDialogEventHandler OrderDialogUpdated;

		#endregion

		/// <summary>
		/// Local cache for trade messages
		/// </summary>
		public List<TradeMessage> TradeMessages
		{
			get { return tradeMessages; }
		}

		/// <summary>
		/// The trade is not stored when Utils.IsScaled is set, but TradeMessageEvent fires either
		/// way.
		/// </summary>
		internal void AddTradeMessage(TradeMessage tm)
		{
			// add trade to the storage
			if (!Utils.IsScaled)
			{
				tradeMessages.Add(tm);
			}

			if (TradeMessageEvent != null)
				TradeMessageEvent(this, tm);
		}

		/// <summary>
		/// Local cache for closed positions
		/// </summary>
		public List<ClosedPosition> ClosedPositions
		{
			get { return closedPositions; }
		}

		/// <summary>
		/// Saves closed position in the local repository
		/// </summary>
		public void AddClosedPosition(ClosedPosition tm)
		{
			// Enabled strategies also recalculate the average time in market.
			closedPositions.Add(tm);

			if (IsEnabled)
			{
				report.CalculateAvgTimeInMarket();
			}

			if (ClosedPositionEvent != null)
				ClosedPositionEvent(this, tm);
		}

		/// <summary>
		/// Local cache where order history is stored
		/// </summary>
		public List<OrderHistory> OrderBookMessages
		{
			get { return orderBookMessages; }
		}

		/// <summary>
		/// Null is ignored. A canceled entry raises CanceledOrdersCount before it is stored and
		/// announced.
		/// </summary>
		public void AddOrderBookMessage(OrderHistory orderBook)
		{
			if (orderBook != null)
			{
				OrderExecutionType? executionType = orderBook.Event;
				if (executionType == OrderExecutionType.CANCELED)
				{
					CanceledOrdersCount++;
				}
				orderBookMessages.Add(orderBook);

				if (OrderBookMessageEvent != null)
					OrderBookMessageEvent(this, orderBook);
			}
		}

		/// <summary>
		/// Position, open order and dialog notices reach handlers only in real time or when
		/// enabled.
		/// </summary>
		protected void NotifyPositionUpdated(PositionMessage pm)
		{
			if (CurrentMode == WatchKind.RealTime || IsEnabled)
			{
				if (PositionUpdated != null)
					PositionUpdated(this, pm);
			}
		}

		protected void NotifyOpenOrderUpdated(OpenOrderMessage order)
		{
			if (CurrentMode == WatchKind.RealTime || IsEnabled)
			{
				if (OpenOrderUpdated != null)
					OpenOrderUpdated(this, order);
			}
		}

		protected void NotifyOrderDialogUpdated(OrderDialogMessage order)
		{
			if (CurrentMode == WatchKind.RealTime || IsEnabled)
			{
				if (OrderDialogUpdated != null)
					OrderDialogUpdated(this, order);
			}
		}
		#endregion

		#region Statistic

		/// <summary>
		/// Number of strategy calculations
		/// </summary>
		public int QuotesProcessed
		{
			get { return quotesProcessed; }
			set { quotesProcessed = value; }
		}

		/// <summary>
		/// Number of incoming quotes
		/// </summary>
		public int QuotesIncomed
		{
			get { return quotesIncomed; }
			set { quotesIncomed = value; }
		}

		/// <summary>
		/// Accepted quotes not yet calculated, less the one in progress when busy; 7 in, 4 done and
		/// busy gives 2.
		/// </summary>
		public int QuotesPending
		{
			get
			{
				int result = quotesIncomed - quotesProcessed;
				if (isBusy && result > 0)
				{
					return result - 1;
				}
				return result;
			}
		}

		public int BarsProcessed
		{
			get { return barsProcessed; }
			set { barsProcessed = value; }
		}

		/// <summary>
		/// With a script context, computed from the quote time elapsed since InitCore; otherwise
		/// bars processed times Period.
		/// </summary>
		public int ElapsedMinutes
		{
			get
			{
				if (Script != null && Script.ScriptCache != null)
				{
					return (int)((Script.ScriptCache.QuoteTime.Ticks - startQuoteTime.Ticks) / (Utils.LastMessageId * 60L));
				}

				return barsProcessed * Period;
			}
		}

		public StatisticReport Report
		{
			get { return report; }
			set { report = value; }
		}

		/// <summary>
		/// The report is locked for each read, as ProcessTrade locks it while adding.
		/// </summary>
		public int WinsCount
		{
			get
			{
				lock (report)
				{
					return report.WinsCount[StatisticRowType.Total];
				}
			}
		}

		public int LossesCount
		{
			get
			{
				lock (report)
				{
					return report.LossesCount[StatisticRowType.Total];
				}
			}
		}

		public double NetProfit
		{
			get
			{
				lock (report)
				{
					return report.NetProfit.Total;
				}
			}
		}

		public int PendingCloseCount
		{
			get { return pendingCloseCount; }
			set { pendingCloseCount = value; }
		}

		public int PendingModifyCount
		{
			get { return pendingModifyCount; }
			set { pendingModifyCount = value; }
		}

		public int PendingOpenCount
		{
			get { return pendingOpenCount; }
			set { pendingOpenCount = value; }
		}

		public int CanceledOrdersCount
		{
			get { return canceledOrdersCount; }
			set { canceledOrdersCount = value; }
		}

		public long CalculationTicks
		{
			get { return calculationTicks; }
			set { calculationTicks = value; }
		}

		#endregion

		#region Coping

		/// <summary>
		/// Besides the base copy, the counters are copied and the history lists are appended into
		/// the copy's own lists. AccountName is set, and the report is cloned and pointed at the
		/// copy. Owned ids and pending messages are not carried over.
		/// </summary>
		public override ScriptIndicator Copy()
		{
			CustomColumnFactory copy = (CustomColumnFactory)base.Copy();
			copy.barsProcessed = barsProcessed;
			copy.quotesProcessed = quotesProcessed;
			copy.quotesIncomed = quotesIncomed;
			copy.PendingCloseCount = PendingCloseCount;
			copy.PendingModifyCount = PendingModifyCount;
			copy.PendingOpenCount = PendingOpenCount;
			copy.calculationTicks = calculationTicks;
			copy.TradeMessages.AddRange(tradeMessages);
			copy.closedPositions.AddRange(closedPositions);
			copy.OrderBookMessages.AddRange(orderBookMessages);
			copy.PrintMessages.AddRange(printMessages);
			copy.AccountName = AccountName;
			copy.Report = report.Clone();
			copy.Report.Strategy = copy;
			return copy;
		}

		public object OptimizationResult
		{
			get { return optimizationResult; }
			set { optimizationResult = value; }
		}

		#endregion

		#region Visual Tester Offline Mode

		/// <summary>
		/// Reads and writes IsEnabled.
		/// </summary>
		public bool VisualizeBacktesting
		{
			get
			{
				return IsEnabled;
			}
			set
			{
				IsEnabled = value;
			}
		}
		#endregion

		/// <summary>
		/// Appends this strategy's owned ids, pending messages and histories to the target's lists
		/// and copies its counters and start times. Unlike Copy, it leaves the target's report and
		/// account as they are.
		/// </summary>
		public void CopyStateTo(CustomColumnFactory strat)
		{
			strat.statusStart = statusStart;
			strat.ownedIds.AddRange(ownedIds);
			strat.pendingTrades.AddRange(pendingTrades);
			strat.pendingOrderHistory.AddRange(pendingOrderHistory);
			strat.pendingPositions.AddRange(pendingPositions);
			strat.pendingOpenOrders.AddRange(pendingOpenOrders);
			strat.printMessages.AddRange(printMessages);
			strat.tradeMessages.AddRange(tradeMessages);
			strat.closedPositions.AddRange(closedPositions);
			strat.orderBookMessages.AddRange(orderBookMessages);

			strat.quotesProcessed = quotesProcessed;
			strat.quotesIncomed = quotesIncomed;
			strat.barsProcessed = barsProcessed;
			strat.startQuoteTime = startQuoteTime;
			strat.PendingCloseCount = PendingCloseCount;
			strat.PendingModifyCount = PendingModifyCount;
			strat.PendingOpenCount = PendingOpenCount;
			strat.CanceledOrdersCount = CanceledOrdersCount;
			strat.calculationTicks = calculationTicks;
		}

		/// <summary>
		/// Finds or creates the chart host for the strategy's instrument and timeframe in the
		/// vendor's quote cache, or the active one, and adds the strategy to it. A null strategy or
		/// instrument is skipped.
		/// </summary>
		public static void AttachToChart(CustomColumnFactory strategy)
		{
			if (strategy == null
				|| strategy.InstrumentDescription == null)
			{
				return;
			}

			string vendor = TradingDataManager.GetVendorOf(strategy.InstrumentDescription);
			QuoteCache cache = strategy.Host.TradeManager.GetQuoteCache(vendor);
			if (cache == null)
				cache = strategy.Host.TradeManager.ActiveCache;

			ChartHost.GetOrCreate(strategy.InstrumentDescription, strategy.TimeFrameInfo, cache, true, true, false).AddIndicator(strategy);
		}
	}
}
