/*
 * Provides the shared machinery for the built-in indicators: output line vectors, a bar counter,
 * price access from the chart host or an override price vector, chart-offset handling and a
 * name-keyed factory. A full recalculation goes through Refresh, which under a lock calls
 * SetOffset to empty the lines. For each bar from the offset up to the count, it then calls
 * NextBar, which appends a zero slot to each line, and OnQuote, which derived classes override to
 * write the newest values. GetPrice and GetVolumeAt index through barCount, so they address the
 * bar that NextBar just appended.
 */
using System;

namespace Indicators
{
	public class IndicatorBase : IScriptItem, IDisposable, Charting.ActionBase
	{
		#region Public constants
		public const int ModeNone = 0;
		public const int ModeOne = 1;
		public const int ModeTwo = 2;
		public const int ModeThree = 3;
		public const int ShiftNone = 0;
		public const int ShiftOne = 1;
		public const int ShiftTwo = 2;
		public const int SourceNone = 0;
		public const int SourceOne = 1;
		public const int SourceTwo = 1;
		public const int SourceThree = 2;
		public const int KindNone = 0;
		public const int KindOne = 1;
		public const int ApplyNone = 0;
		public const int ApplyOne = 1;
		public const int StepNone = 0;
		public const int StepOne = 1;
		public const int StepTwo = 2;
		public const int StepThree = 3;
		public const int StepFour = 4;
		public const int DefaultLine = 1;
		public const int DefaultShift = 1;
		#endregion
		#region Other public constants and variables
		public const int DefaultDepth = 1;
		public const int DefaultWidth = 1;
		public const int DefaultBase = 0;
		public const int DefaultCount = 1;
		public const int DefaultScale = 1;
		public const int DefaultRate = 1;
		public const int DefaultGain = 1;
		public const int DefaultLevel = 1;
		public const int DefaultOffset = 1;
		public const int DefaultStep = 1;
		public const int DefaultLimit = 1;
		#endregion
		#region Public members
		/// <summary>
		/// Reference to data terminal
		/// </summary>
		public Charting3.ChartHost Source;
		/// <summary>
		/// Used for storing info how to use this indicator.
		/// </summary>
		private ScriptContextKind usingContext;
		/// <summary>
		/// Used for determining, if the indicator ss data source is cached or is linked to other indicator cache.
		/// </summary>
		private CacheLinkKind cacheLinkingType;
		/// <summary>
		/// Used price
		/// </summary>
		public com.TalnoNor.Trading.cash.PriceType priceType;
		/// <summary>
		/// Used field
		/// </summary>
		public com.TalnoNor.Trading.cash.FieldType fieldType;
		/// <summary>
		/// Indicator instrument, if applicable.
		/// </summary>
		public LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription;
		#endregion
		#region Protected members
		protected TradeHistory.ObjectVector lines;
		protected int barCount;
		#endregion
		#region Private fields
		// Represent the event to raise.
		private ScriptErrorHandler onError;
		private Charting3.TimeFrameInfo timeFrameInfo;
		/// <summary>
		/// Holds an alternative price series that GetPrice reads instead of Source, but only while
		/// usePriceData is set.
		/// </summary>
		internal TradeHistory.IDoubleVector priceDataBuffer;
		private bool usePriceData;
		private bool isMarked;
		public int selectedLine;
		/// <summary>
		/// Both InputArguments and Arguments read and write this one array, so setting either one
		/// replaces the other.
		/// </summary>
		public object[] parameters;

		/// <summary>
		/// The arguments and the bar shift the quote cache built the indicator with
		/// (QuoteCache.InitializeIndicator).
		/// </summary>
		public object[] InputArguments
		{
			get { return parameters; }
			set { parameters = value; }
		}

		/// <summary>
		/// The chart's name of the arguments the indicator was built with.
		/// </summary>
		public object[] Arguments
		{
			get { return parameters; }
			set { parameters = value; }
		}

		public int InputOffset { get; set; }
		private Charting.IChartHost mainChart;
		/// <summary>
		/// Holds the offset stored by the last read of Offset. RecalculateRange compares against
		/// it.
		/// </summary>
		private int chartOffset;
		private bool isDisposed;
		#endregion
		#region Constructor
		public IndicatorBase()
			: this(1) { }

		/// <summary>
		/// Lock object held by Refresh_Action, so two replays of the same indicator do not
		/// interleave.
		/// </summary>
		private object syncRoot = new object();
		/// <summary>
		/// linesCount must be at least 1, because NextBar, GetValue and SetValue all index
		/// lines[0]. Each line starts as a plain VectorBase.
		/// </summary>
		public IndicatorBase(int linesCount)
		{
			lines = new TradeHistory.ObjectVector(linesCount);
			for (int i = 0; i < linesCount; i++)
				lines[i] = new TradeHistory.VectorBase();
			timeFrameInfo = new Charting3.TimeFrameInfo();
		}



		#endregion

		#region Properties

		public virtual Charting3.ChartHost Parent
		{
			get { return Source; }
			set
			{
				Source = value;

				/// decide if we are to store the cache time series to a memory mapped file - potentially
				/// generating memory problems big data computations of all the indicators
				if (value != null && value.PotentiallyBigData && lines != null)
				{
					for (int i = 0; i < lines.Length; i++)
					{
						TradeHistory.VectorBase t = lines[i] as TradeHistory.VectorBase;
						// The exact-type check swaps only plain VectorBase lines. Vectors already
						// replaced or of a derived type are kept, so assigning Parent again does
						// not swap them a second time.
						if (t != null && t.GetType() == typeof(TradeHistory.VectorBase))
						{
							lines[i] = Charting3.ChartHost.CreateDataVector(value);
							// Dispose original object - we swaped out for a mmf backed array instead
							t.Dispose();
						}
					}
				}
			}
		}

		public ScriptContextKind UsingContext
		{
			get { return usingContext; }
			set { usingContext = value; }
		}

		public CacheLinkKind CasheItemLinkingType
		{
			get { return cacheLinkingType; }
			set { cacheLinkingType = value; }
		}

		public virtual string Name
		{
			get { return "iBaseBuildInIndicator"; }
			set { }
		}

		public int Period
		{
			get { return timeFrameInfo.Period; }
		}

		public com.TalnoNor.Trading.cash.PriceType PriceType
		{
			get { return priceType; }
			set { priceType = value; }
		}

		public virtual string Key
		{
			// Combines the name, instrument and time-frame period. Derived classes append their
			// own parameters so that instances with different settings have different keys.
			get { return this.Name + this.InstrumentDescription + this.Period.ToString(); }
		}

		public LorbeVik.Cache.Instruments.InstrumentDescription InstrumentDescription
		{
			get { return instrumentDescription; }
			set { instrumentDescription = value; }
		}

		public int HistoryType
		{
			get { return timeFrameInfo.HistoryType; }
		}

		public TradeHistory.IVectorCollection Data
		{
			get { return lines; }
		}

		#endregion

		#region Utils
		/// <summary>
		/// Unlike LineValueAt, this adds the vector's Offset for VectorBase lines, so a shift set
		/// on a line moves the read position. Index 0 counts from the newest slot.
		/// </summary>
		protected double ValueAt(int line, int index)
		{
			int pos = lines[line].Length - 1;
			TradeHistory.VectorBase list = lines[line] as TradeHistory.VectorBase;
			if (list == null)
				return lines[line][pos - index];
			return list[pos - index + list.Offset];
		}

		/// <summary>
		/// Reads backward from the newest slot (index 0 is the last slot, index 1 the one before)
		/// without a range check.
		/// </summary>
		public double LineValueAt(int line, int index)
		{
			int pos = lines[line].Length - 1;
			return lines[line][pos - index];
		}

		public double GetValue(int index)
		{
			int pos = lines[0].Length - 1;
			return lines[0][pos - index];
		}

		/// <summary>
		/// Returns the same value as GetValue(0).
		/// </summary>
		public double GetValue()
		{
			int pos = lines[0].Length;
			return lines[0][pos - 1];
		}

		/// <summary>
		/// Positions outside the line are skipped without error. For example, with length 3 and
		/// index 4 the position is -2, so nothing is written.
		/// </summary>
		public void SetLineValue(int line, int index, double value)
		{
			TradeHistory.IDoubleVector vals = lines[line];
			int pos = vals.Length - 1 - index;
			if (pos >= 0 && pos < vals.Length)
				vals[pos] = value;
		}

		public void SetValue(int index, double value)
		{
			lines[0][lines[0].Length - 1 - index] = value;
		}

		public void SetValue(double value)
		{
			lines[0][lines[0].Length - 1] = value;
		}

		public int Count
		{
			get { return barCount; }
		}
		#endregion

		#region Implements the IScriptItem
		public event ScriptErrorHandler OnError
		{
			add
			{
				// Copy this multicast delegate in a temporary variable as an atomic operation.
				ScriptErrorHandler temp = onError;
				ScriptErrorHandler comparand;
				do
				{
					comparand = temp;
					ScriptErrorHandler value2 = (ScriptErrorHandler)System.Delegate.Combine(comparand, value);
					// The CompareExchange method compares two delegates for equality 
					// and, if they are equal, replaces the first one with the new one.
					temp = System.Threading.Interlocked.CompareExchange<ScriptErrorHandler>(ref onError, value2, comparand);
					// The return value of the CompareExchange method is the value in location1 
					// before the execution of this method;
					// If this value is not the same as comparand, then another thread 
					// has changed the value of the event and operation must be repeated. 
				}
				while (temp != comparand);
			}
			// Uses the same retry loop as add, but with Delegate.Remove. Removing a handler that
			// is not in the list leaves the list unchanged.
			remove
			{
				// Copy this multicast delegate in a temporary variable as an atomic operation.
				ScriptErrorHandler temp = onError;
				ScriptErrorHandler comparand;
				do
				{
					comparand = temp;
					ScriptErrorHandler value2 = (ScriptErrorHandler)System.Delegate.Remove(temp, value);
					temp = System.Threading.Interlocked.CompareExchange<ScriptErrorHandler>(ref onError, value2, comparand);

				}
				while (temp != comparand);

			}
		}

		/// <summary>
		/// When newThread is set, the replay is handed to ThreadRunner.StartBackground and this
		/// method returns at once. Otherwise the replay finishes before this method returns.
		/// </summary>
		public virtual void Refresh(int count, bool newThread)
		{
			if (newThread)
			{
				TradeHistory.ThreadRunner.StartBackground(Refresh_Action, count);
				return;
			}
			this.Refresh_Action(count);
		}

		/// <summary>
		/// state must be a boxed int bar count. The loop starts at Offset, so earlier bars are not
		/// replayed. For example, offset 100 and count 150 replay 50 bars. Exceptions end the
		/// replay without being reported, and the lines keep the bars written so far.
		/// </summary>
		public virtual void Refresh_Action(object state)
		{
			if (isDisposed)
				return;
			try
			{
				lock (syncRoot)
				{
					int count = (int)state;
					int start = this.Offset;
					SetOffset(start);
					barCount = 0;
					for (int i = start; i < count; i++)
					{
						NextBar(true, true);
						this.OnQuote(Source, true, false);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Locks on the Source object while starting the refresh. When newThread is true, the lock
		/// covers only the hand-off, not the replay. Nothing happens while Source is null.
		/// </summary>
		public virtual void Refresh(bool newThread)
		{
			if (Source != null)
			{
				lock (Source)
				{
					this.Refresh(Source.Count, newThread);
				}
			}
		}

		/// <summary>
		/// Derived classes write the newest bar's values here. The base does nothing.
		/// </summary>
		public virtual void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false)
		{ }

		public virtual void NextBar(bool callBound, bool isHistory)
		{
			if (isDisposed)
				return;
			for (int i = 0; i < lines.Length; i++)
			{
				TradeHistory.VectorBase vals = lines[i] as TradeHistory.VectorBase;
				if (vals != null)
					vals.Add(0);
			}
			barCount = lines[0].Length;
		}

		public bool Init(bool async)
		{
			return true;
		}

		public void Complete()
		{ }

		/// <summary>
		/// Refresh always replays every bar from the offset, so there is no computed state to
		/// forget and neither value changes anything.
		/// </summary>
		public virtual void SetCalculated(bool calculated)
		{ }

		public Charting3.TimeFrameInfo TimeFrameInfo
		{
			get { return timeFrameInfo; }
			set { timeFrameInfo = value; }
		}

		#endregion

		#region Utilities to get indicator data
		/// <summary>
		/// Index 0 is the bar at barCount - 1, the newest in this pass. While PriceData is set, the
		/// price argument is ignored and the override vector is read instead.
		/// </summary>
		protected double GetPrice(com.TalnoNor.Trading.cash.PriceType price, int index)
			{ return usePriceData ? priceDataBuffer[barCount - 1 - index] : Source[barCount - 1 - index, price]; }

		/// <summary>
		/// Volume always comes from Source, even while PriceData is set.
		/// </summary>
		protected double GetVolumeAt(int index)
			{ return Source.GetVolume(barCount - 1 - index); }
		#endregion

		#region Double quote fix
		/// <summary>
		/// override, if we want to have different price stream as data source
		/// </summary>
		internal virtual TradeHistory.IDoubleVector PriceData
		{
			get { return priceDataBuffer; }
			// A null value turns the override off but keeps the old buffer reference. A non-null
			// value stores the buffer and turns the override on.
			set
			{
				usePriceData = value != null;
				if (usePriceData)
					priceDataBuffer = value;
			}
		}

		public bool HasPriceData
		{
			get { return usePriceData; }
		}
		#endregion

		public bool IsMarked
		{
			get { return isMarked; }
			set { isMarked = value; }
		}

		/// <summary>
		/// A built-in indicator by its name and arguments (CreateIndicator), as the chart makes a copy.
		/// </summary>
		public static IndicatorBase Create(string name, object[] args)
		{
			// Returns null when the name is unknown or the created item is not an IndicatorBase.
			return CreateIndicator(name, args) as IndicatorBase;
		}

		/// <summary>
		/// Used from indicator chart
		/// </summary>
		public static IScriptItem CreateIndicator(string name, object[] args)
		{
			if (name == "iAC")
				return new AcceleratorOscillator();
			if (name == "iAD")
				return new AccumulationDistribution();
			if (name == "iADX")
			{
				// A single argument gives mode 0. Otherwise, mode 1 selects
				// DirectionalIndexSmoothed and any other mode selects AverageDirectionalIndexEx on
				// Close.
				if (args.Length == 1)
					return new AverageDirectionalIndex((int)args[0], 0);
				int mode = (int)args[1];
				if (mode != 1)
					return new AverageDirectionalIndexEx((int)args[0], com.TalnoNor.Trading.cash.PriceType.Close, mode);
				return new DirectionalIndexSmoothed((int)args[0], com.TalnoNor.Trading.cash.PriceType.Close);
			}
			if (name == "iADXEx")
			{
				if (args.Length == 2)
					return new AverageDirectionalIndexEx((int)args[0], (com.TalnoNor.Trading.cash.PriceType)(int)args[1], 0);
				int mode = (int)args[2];
				if (mode == 1)
					return new DirectionalIndexSmoothed((int)args[0], (com.TalnoNor.Trading.cash.PriceType)(int)args[1]);
				return new AverageDirectionalIndexEx((int)args[0], (com.TalnoNor.Trading.cash.PriceType)(int)args[1], (int)args[2]);  
			} 
			if (name == "iAlligator")
				return new Alligator((int)args[0], (int)args[1], (int)args[2], (int)args[3], (int)args[4], (int)args[5], (int)args[6], (com.TalnoNor.Trading.cash.PriceType)(int)args[7]);
			if (name == "iAO")
				return new AwesomeOscillator();
			if (name == "iATR")
			{
				if (args.Length != 1)
					return new AverageTrueRange((int)args[0], (int)args[1]);
				return new AverageTrueRange((int)args[0], 0);
			}
			if (name == "iBands")
			{
				// The two-argument form supplies positions 0 and 2 of the full form and passes 0
				// for the others.
				if (args.Length != 2)
					return new BollingerBands((int)args[0], (int)args[1], (double)args[2], (int)args[3]);
				return new BollingerBands((int)args[0], 0, (double)args[1], 0);
			}
			if (name == "iBandsEx")
			{
				if (args.Length != 4)
					return new BollingerBandsEx((int)args[0], (int)args[1],  (double)args[2], (int)args[3], (com.TalnoNor.Trading.cash.PriceType)(int)args[4]);
				return new BollingerBandsEx((int)args[0], 0, (double)args[1], (int)args[2], (com.TalnoNor.Trading.cash.PriceType)(int)args[3]);
			} 
			if (name == "iBearsPower")
				return new BearsPower((int)args[0], (com.TalnoNor.Trading.cash.PriceType)(int)args[1]);
			if (name == "iBullsPower")
				return new BullsPowerIndicator((int)args[0], (com.TalnoNor.Trading.cash.PriceType)(int)args[1]);
			if (name == "iBWMFI")
				return new BwMfiIndicator();
			if (name == "iCCI")
			{
				if (args.Length != 1)
					return new CciIndicator((int)args[0], (int)args[1]);
				return new CciIndicator((int)args[0], 0);
			}
			if (name == "iCCIEx")
			{
				// In the full form, position 2 is the MA method and position 1 the price, so they
				// are passed in swapped order to match the constructor.
				if (args.Length != 2)
					return new CciExIndicator((int)args[0], (int)args[2], (com.TalnoNor.Trading.cash.PriceType)(int)args[1]);
				return new CciExIndicator((int)args[0], 0, (com.TalnoNor.Trading.cash.PriceType)(int)args[1]);
			}
			if (name == "iDeMarker")
				return new DeMarkerIndicator((int)args[0]);
			if (name == "iEnvelopes")
			{
				// The four-argument form leaves out the shift, which is set to 0.
				if (args.Length != 4)
					return new EnvelopesIndicator((int)args[0], (int)args[1], (int)args[2], (double)args[3], (com.TalnoNor.Trading.cash.PriceType)(int)args[4]);
				return new EnvelopesIndicator((int)args[0], (int)args[1], 0, (double)args[2], (com.TalnoNor.Trading.cash.PriceType)(int)args[3]);
			}
			if (name == "iForce")
				return new ForceIndicator((int)args[0], (int)args[1], (com.TalnoNor.Trading.cash.PriceType)(int)args[2]);
			if (name == "iFractals")
				return new FractalsIndicator();
			if (name == "iGator")
				return new AlligatorIndicator((int)args[0], (int)args[1], (int)args[2], (int)args[3], (int)args[4], (int)args[5], (int)args[6], (com.TalnoNor.Trading.cash.PriceType)(int)args[7]);
			if (name == "iIchimoku")
				return new IchimokuIndicator((int)args[0], (int)args[1], (int)args[2]);
			if (name == "iMA")
				return new MovingAverage((int)args[0], (int)args[1]);
			if (name == "iMAEx")
				return new MovingAverageEx((int)args[0], (int)args[1], (int)args[2], (com.TalnoNor.Trading.cash.PriceType)args[3]);
			if (name == "iMACD")
				return new MacdIndicator((int)args[0], (int)args[1], (int)args[2]);
			if (name == "iMACDEx")
				return new MacdExIndicator((int)args[0], (int)args[1], (int)args[2], (com.TalnoNor.Trading.cash.PriceType)(int)args[3]);
			if (name == "iMFI")
				return new MoneyFlowIndex((int)args[0]);
			if (name == "iMom")
				return new MomentumIndicator((int)args[0]);
			if (name == "iMomEx")
				return new MomentumEx((int)args[0], (com.TalnoNor.Trading.cash.PriceType)(int)args[1]);
			if (name == "iOBV")
				return new OnBalanceVolume((com.TalnoNor.Trading.cash.PriceType)(int)args[0]);
			if (name == "iOsMA")
				return new OsMaIndicator((int)args[0], (int)args[1], (int)args[2], (com.TalnoNor.Trading.cash.PriceType)(int)args[3]);
			if (name == "iRSI")
			{
				if (args.Length != 1)
					return new RsiIndicator((int)args[0], (int)args[1]);
				return new RsiIndicator((int)args[0], 0);
			}
			if (name == "iRSIEx")
				return new RsiEx((int)args[0], (com.TalnoNor.Trading.cash.PriceType)(int)args[1], (int)args[2]);
			if (name == "iRVI")
			{
				if (args.Length != 1)
					return new RviIndicator((int)args[0], (int)args[1]);
				return new RviIndicator((int)args[0], 0);
			}
			if (name == "iSAR")
			{
				if (args.Length != 1)
					return new ParabolicSar((double)args[0], (double)args[1]);
				// With one argument, the second value defaults to 0.2.
				return new ParabolicSar((double)args[0], 0.2);
			}
			if (name == "iStdDev")
			{
				// Any argument count other than three uses Close as the price.
				if (args.Length != 3)
					return new PriceMovingAverage((int)args[0], (int)args[1], com.TalnoNor.Trading.cash.PriceType.Close);
				return new PriceMovingAverage((int)args[0], (int)args[1], (com.TalnoNor.Trading.cash.PriceType)(int)args[2]);
			} 
			if (name == "iStdDevEx")
			{
				if (args.Length != 4)
					return new StandardDeviation((int)args[0], (int)args[1], (int)args[2], com.TalnoNor.Trading.cash.PriceType.Close);
				return new StandardDeviation((int)args[0], (int)args[1], (int)args[2], (com.TalnoNor.Trading.cash.PriceType)(int)args[3]);
			} 
			if (name == "iSTO")
			{
				if (args.Length != 4)
					return new Stochastic((int)args[0], (int)args[1], (int)args[2], (int)args[3], (int)args[4]);
				return new Stochastic((int)args[0], (int)args[1], (int)args[2], (int)args[3], 0);
			}
			if (name == "iWPR")
				return new WilliamsPercentRange((int)args[0]);
			return null;
		}

		/// <summary>
		/// Used when a list of indicators added to a chart, to determine what indicators are painted in the main chart.
		/// </summary>
		public virtual bool SeparateWindow
		{
			get
			{
				return true;
			}
		}

		public Charting.IChartHost MainChart
		{
			get
			{
				return this.mainChart;
			}
			set
			{
				this.mainChart = value;
			}
		}

		#region Chart offset
		/// <summary>
		/// Each read recomputes the chart offset and stores it, so RecalculateRange compares
		/// against the value from the most recent read.
		/// </summary>
		internal int Offset
		{
			get
			{
				this.chartOffset = ScriptIndicator.GetChartOffset(this.Source, this.mainChart);
				return this.chartOffset;
			}
		}

		/// <summary>
		/// True when the offset stored by the last Offset read is larger than the current chart
		/// offset.
		/// </summary>
		public bool RecalculateRange
		{
			get
			{
				return this.chartOffset > ScriptIndicator.GetChartOffset(this.Source, this.MainChart);
			}
		}

		/// <summary>
		/// File-backed lines are cleared and given the number of leading bars to skip. Plain
		/// VectorBase lines are truncated to empty and the offset is not applied to them. Lines of
		/// any other type are left as they are.
		/// </summary>
		internal virtual void SetOffset(int offset)
		{
			for (int i = 0; i < this.lines.Length; i++)
			{
				TradeHistory.VectorBase dataSeries = this.lines[i] as TradeHistory.VectorBase;
				TradeHistory.FileBackedVector circularDataSeries = dataSeries as TradeHistory.FileBackedVector;
				if (circularDataSeries != null)
				{
					circularDataSeries.Clear();
					circularDataSeries.SkippedCount = offset;
				}
				else if (dataSeries != null)
					dataSeries.Length = 0;
			}
		}
		#endregion

		/// <summary>
		/// isDisposed is set first, so later NextBar and Refresh_Action calls return at once.
		/// </summary>
		public virtual void Dispose()
		{
			this.isDisposed = true;
			if (this.lines != null)
				((IDisposable)this.lines).Dispose();
			this.priceDataBuffer = null;
			this.mainChart = null;
		}

		#region Property grid support
		/// <summary>
		/// Builds one DynProperty per argument, named Value0, Value1 and so on, with type code 0
		/// for Int32 and 1 for any other type. A null element throws inside the loop, and the catch
		/// then returns the properties built so far.
		/// </summary>
		public virtual System.Collections.ArrayList Properties
		{
			get
			{
				System.Collections.ArrayList ret = new System.Collections.ArrayList();
				if (this.parameters == null)
					return ret;
				try
				{
					for (int i = 0; i < this.parameters.Length; i++)
					{
						Charting.DynProperty propQ = new Charting.DynProperty("Value" + i.ToString(), this.parameters[i], this.parameters[i].GetType().Name == "Int32" ? 0 : 1, "");
						ret.Add(propQ);
					}
				}
				catch { }
				return ret;
			}
		}

		/// <summary>
		/// Writes values back under the same Value-i names, casting to double for type code 1 and
		/// to int otherwise. The loop runs over properties.Count, so the list must match the
		/// argument array one to one.
		/// </summary>
		public virtual void callBack(System.Collections.ArrayList properties)
		{
			if (properties == null)
				return;
			for (int i = 0; i < properties.Count; i++)
			{
				Charting.DynProperty propQ = Charting.DynProperty.FindProperty(properties, "Value" + i.ToString());
				if (propQ.TypeCode == 1)
					this.parameters[i] = (double)propQ.Value;
				else
					this.parameters[i] = (int)propQ.Value;
			}
		}
		#endregion
	}
}
