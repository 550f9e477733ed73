/*
 * Keeps the backtest and optimization settings of a script chart panel, offers them to a property
 * grid as DynProperty lists, and writes the grid's edits back into its fields.
 * BuildProjectProperties and GetPropertiesByGroup build the lists and tag each entry with a
 * ParentGroup key. Edits return through callBack, which calls ApplyProperties; it looks each entry
 * up by name, updates the matching field, then asks BuilderController to refresh the chart.
 * LoadInputs and ApplyInputValues fill InputVariables, and then SyncInputs and
 * SyncOptimizationSettings rebuild chartInputs and the per-input optimization ranges, matched by
 * name and kept in InputVariables order. The property names are the link between the two sides: a
 * name that is built must be the same string that ApplyProperties looks up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Runtime.Shared;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.builder.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Localization;
using CoreTypes;
using Calendar;
using WidgetKit;
using Orders2;
using AccountLookup;
using RssManagement;
using HotKeys;
using ScriptBuilder;

namespace Builder
{
	public partial class OptimizationPanel : IThemeable
	{
		/// <summary>
		/// Cleared together by ResetCaches; nothing else in this part of the class reads or writes
		/// these two fields.
		/// </summary>
		private object primaryCache;
		private object secondaryCache;
		/// <summary>
		/// Source list of script inputs, filled by LoadInputs; chartInputs is the editable mirror
		/// that SyncInputs rebuilds from it, matched by getName.
		/// </summary>
		private List<InputVariable> inputVariables;
		private List<InputVariable> chartInputs;
		private Instrument2 mainInstrument;
		private ChartSeries timeFrame;
		/// <summary>
		/// Extra instruments beyond MainInstrument; GetSeriesDescriptions and GetActiveInstrument
		/// index into this list and share the one timeFrame.
		/// </summary>
		private List<ScripItemBackTestingData> additionalData;
		/// <summary>
		/// Per-asset balances shown by the "Balances" entry when multiAsset is on; ApplyProperties
		/// replaces the table with the grid's value.
		/// </summary>
		private Hashtable balances;
		/// <summary>
		/// -1 selects MainInstrument; values from 0 up select an entry of additionalData, and
		/// GetActiveInstrument resets any out-of-range value to -1.
		/// </summary>
		private int selectedDataIndex;
		private List<GridItem> primaryTrades;
		private List<GridItem> secondaryTrades;
		private int elementsCount;
		private int viewMode;
		private OptAlgoType2 optAlgoType;
		private int particlesCount;
		private int chromosomesCount;
		private DateTime rangeStart;
		private DateTime rangeEnd;
		private RangeKind range;
		private ModellingScheme modellingScheme;
		private double balance;
		private int maxLossLevel;
		private int lossLevelLimit;
		private bool onlyMainSession;
		private Range<TimeSpan> sessionInterval;
		private OrderTriggerMode orderTriggerMode;
		private TimeSpan cancelDayOrdersTime;
		/// <summary>
		/// Serialized in list order by BuildOptimizationProperties and parsed back by
		/// ApplyProperties, which reverses a list that starts with Profit so Profit ends up last,
		/// the same order the constructor sets up.
		/// </summary>
		private List<OptimizationTarget> optimizationTargets;
		private bool useGradient;
		private bool useSharing;
		private bool useElitism;
		private OptimizeMode optimizeMode;
		private int cycleLimit;
		private double crossoverProbability;
		private double mutationProbability;
		private double localGravityFactor;
		private double partToMove;
		private double inertia;
		private double maximalVelocity;
		private double globalGravityFactor;
		private bool enabled;
		private TimeSpan inSamplePeriod;
		private TimeSpan outOfSamplePeriod;
		private TimeSpan latency;
		private bool multiAsset;
		/// <summary>
		/// One entry per input, kept in InputVariables order by SyncOptimizationSettings and
		/// carried to the grid as hidden JSON.
		/// </summary>
		private List<InputVarDescriptorOptimizatorSettings> inputOptimizationSettings;
		private ChartPanel chartPanel;
		private List<ValueConstration> constraints;
		private List<OptimizationParameter> optimizeParameters;
		/// <summary>
		/// Round-trips through the hidden "LastJalvarexMode" entry as an int.
		/// </summary>
		private LogMode lastMode;
		private bool isOptimize;

		/// <summary>
		/// Chained assignment: both fields are set to null in one expression.
		/// </summary>
		internal void ResetCaches() => primaryCache = secondaryCache = null;

		public List<InputVariable> InputVariables { get => inputVariables; private set => inputVariables = value; }

		/// <summary>
		/// A null processor leaves the current inputs untouched; otherwise the list is rebuilt from
		/// the processor's parameters in index order.
		/// </summary>
		internal void LoadInputs(JournalProcessor proc)
		{
			if (proc == null)
				return;
			// Clearing first means parameters dropped from the script disappear; the two Sync
			// calls below then prune chartInputs and the optimization settings to match.
			InputVariables.Clear();
			for (int i = 0; i < proc.GetInputParameterCount(); ++i)
				InputVariables.Add(proc.GetInputParameter(i));
			// SyncInputs must run after InputVariables is refilled, because it copies limits and
			// types from the new entries by name.
			SyncInputs();
			SyncOptimizationSettings();
		}

		/// <summary>
		/// Copies result values onto the inputs by position, so the i-th result value goes to the
		/// i-th input.
		/// </summary>
		internal void ApplyInputValues(ProcessResult proc)
		{
			if (proc == null)
				return;
			for (int i = 0; i < InputVariables.Count; ++i)
			{
				// Results shorter than the input list, or null slots, leave those inputs at their
				// current values; for example, 3 inputs with 2 results change only the first two.
				if (i < proc.Inputs.Count && proc.Inputs[i] != null)
				{
					InputVariable var = InputVariables[i];
					object obj = proc.Inputs[i];
					// convertValue brings the raw result object to the input's own type before it
					// is assigned.
					var.assignValue(var.convertValue(obj));
				}
			}

			SyncInputs();
			SyncOptimizationSettings();
		}

		/// <summary>
		/// Builds one "symbol, period name" line for the main instrument, if any, then one per
		/// additional instrument, all using the shared timeFrame period.
		/// </summary>
		public List<string> GetSeriesDescriptions()
		{
			List<string> stringList = new List<string>();
			// A null MainInstrument only skips its line; additional data is still listed.
			if (MainInstrument != null)
				stringList.Add(FormatSeriesDescription(MainInstrument.DisplayName, timeFrame.GetPeriod()));
			for (int index = 0; index < additionalData.Count; ++index)
				stringList.Add(FormatSeriesDescription(additionalData[index].instrument.DisplayName, timeFrame.GetPeriod()));
			return stringList;
		}

		private static string FormatSeriesDescription(string symbol, int Period) => $"{symbol}, {TimeFrameHelper.GetPeriodName(Period)}";

		/// <summary>
		/// Returns the main instrument unless selectedDataIndex points into additionalData; the
		/// time frame is the shared one in both cases.
		/// </summary>
		public void GetActiveInstrument(out Instrument2 ins, out ChartSeries tf)
		{
			ins = MainInstrument;
			tf = timeFrame;
			// Guards against the additional list having shrunk since the index was set, for
			// example when ApplyProperties removed entries without an instrument.
			if (selectedDataIndex >= additionalData.Count)
				selectedDataIndex = -1;
			if (selectedDataIndex <= -1)
				return;
			ins = additionalData[selectedDataIndex].instrument;
			tf = timeFrame;
		}

		public List<InputVariable> ChartInputs
		{
			get => chartInputs;
			set => chartInputs = value;
		}

		/// <summary>
		/// Setting the instrument also pushes its DefaultChartHistoryType into
		/// timeFrame.HistoryType, so the chart series follows the instrument's price type.
		/// </summary>
		public Instrument2 MainInstrument
		{
			get => mainInstrument;
			set
			{
				mainInstrument = value;
				// Assigning null, or assigning while timeFrame is still null, leaves HistoryType
				// as it was.
				if (mainInstrument != null && timeFrame != null)
					timeFrame.HistoryType = MainInstrument.DefaultChartHistoryType;
			}
		}

		internal List<GridItem> PrimaryTrades => primaryTrades;

		internal List<GridItem> SecondaryTrades => secondaryTrades;

		internal int ElementsCount
		{
			get => elementsCount;
			set => elementsCount = value;
		}

		/// <summary>
		/// Genetic uses chromosomesCount; ParticleSwarm and BruteForce both fall through to
		/// particlesCount.
		/// </summary>
		internal int GetPopulationSize() => optAlgoType != OptAlgoType2.Genetic ? particlesCount : chromosomesCount;

		public int ViewMode
		{
			get => viewMode;
			set => viewMode = value;
		}

		/// <summary>
		/// Sets defaults, registers itself as the panel's Settings, picks a starting instrument,
		/// and pushes the Range through callBack so rangeStart and rangeEnd are computed. The field
		/// values assigned after that call are the ones left in place when the constructor returns.
		/// </summary>
		public OptimizationPanel(ChartPanel panel)
		{
			selectedDataIndex = -1;
			additionalData = new List<ScripItemBackTestingData>();
			balances = new Hashtable();
			rangeStart = Utils.UtcNow();
			rangeEnd = Utils.UtcNow();
			range = RangeKind.TenDay;
			modellingScheme = ModellingScheme.MinuteOhlc;
			maxLossLevel = 100;
			lossLevelLimit = 100;
			sessionInterval = new Range<TimeSpan>(TimeSpan.Zero, TimeSpan.FromDays(1));
			// Trades is chosen only when the config value is exactly "true"; any other value, or
			// none, gives BidAsk.
			orderTriggerMode = Localizer.GetConfigValue("builder.executionTradesByDefault", "en") != "true" ? OrderTriggerMode.BidAsk : OrderTriggerMode.Trades;
			cancelDayOrdersTime = new TimeSpan(16, 0, 0);
			useGradient = true;
			useSharing = true;
			useElitism = true;
			optimizeMode = OptimizeMode.Max;
			cycleLimit = 10;
			localGravityFactor = 1.0;
			partToMove = 1.0;
			inertia = 10.0;
			particlesCount = 50;
			maximalVelocity = 2.0;
			globalGravityFactor = 1.0;
			enabled = true;
			inSamplePeriod = new TimeSpan(3, 0, 0, 0);
			outOfSamplePeriod = new TimeSpan(1, 0, 0, 0);
			inputOptimizationSettings = new List<InputVarDescriptorOptimizatorSettings>();
			timeFrame = new ChartSeries(1, 0);
			chartPanel = panel;
			// Must happen before callBack below, which reaches ApplyProperties through this same
			// panel.
			if (panel != null)
				panel.Settings = this;
			InputVariables = new List<InputVariable>();
			constraints = new List<ValueConstration>();
			optimizeParameters = new List<OptimizationParameter>();
			primaryTrades = new List<GridItem>();
			secondaryTrades = new List<GridItem>();
			// First choice is GetDefaultInstrument; if that yields nothing, the first instrument
			// in the user's instrument cache is used.
			Instrument2 defaultInstrument = GetDefaultInstrument();
			if (defaultInstrument != null)
				MainInstrument = defaultInstrument;
			else
				try
				{
					// Any failure here, such as no current user or cache, is swallowed and leaves
					// MainInstrument null.
					InstrumentProvider instrumentProvider = new InstrumentProvider((IInstrumentCache)AppContext2.AppContext.CurrentUser().CachedObjects.GetInstrumentCache());
					instrumentProvider.LoadAll(null);
					MainInstrument = instrumentProvider.Instruments.Count > 0 ? instrumentProvider.Instruments[0] : null;
				}
				catch
				{
				}
			range = RangeKind.TenDay;
			// A one-entry property list with only "Range" is fed back into ApplyProperties, so the
			// range dates are computed the same way as for a grid edit.
			DynProperty dynProperty = new DynProperty("Range", (object)(int)range, 3, "property.General");
			// With a null panel, callBack returns at once, and rangeStart and rangeEnd keep the
			// UtcNow values set above.
			callBack(new ArrayList((ICollection)new DynProperty[1]
			{
				dynProperty
			}));
			balance = 10000.0;
			optAlgoType = OptAlgoType2.Genetic;
			optimizeMode = OptimizeMode.Max;
			useGradient = true;
			useSharing = true;
			useElitism = true;
			crossoverProbability = 0.85;
			mutationProbability = 0.15;
			chromosomesCount = 20;
			localGravityFactor = 1.0;
			partToMove = 1.0;
			inertia = 10.0;
			particlesCount = 20;
			maximalVelocity = 2.0;
			globalGravityFactor = 1.0;
			// Profit is the only target switched on by default, with order 1.
			optimizationTargets = new List<OptimizationTarget>()
			{
				new OptimizationTarget(Target.Profit, true, 1),
				new OptimizationTarget(Target.GrossProfit, false, 0),
				new OptimizationTarget(Target.AverageProfit, false, 0),
				new OptimizationTarget(Target.ProfitFactor, false, 0),
				new OptimizationTarget(Target.RecoveryRatio, false, 0),
				new OptimizationTarget(Target.PayoffRatio, false, 0),
				new OptimizationTarget(Target.SharpeRatio, false, 0),
				new OptimizationTarget(Target.AnnualizedGain, false, 0),
				new OptimizationTarget(Target.RelDrawDown, false, 0),
				new OptimizationTarget(Target.MaxDrawDown, false, 0),
				new OptimizationTarget(Target.Trades, false, 0),
				new OptimizationTarget(Target.WinLossRatio, false, 0),
				new OptimizationTarget(Target.ExpectedPayoff, false, 0)
			};
			// After the reverse, Profit is last; ApplyProperties checks for Profit in first place
			// to restore this order after parsing.
			optimizationTargets.Reverse();
		}

		/// <summary>
		/// Re-resolves MainInstrument through the instrument cache by its description so the field
		/// holds the cache's own object.
		/// </summary>
		private void ValidateMainInstrument()
		{
			try
			{
				if (MainInstrument == null)
					return;
				// If the cache no longer knows the description, the default instrument takes its
				// place; if it returns another object for it, that object replaces the current
				// one.
				Instrument2 instrumentByDescription = ((IInstrumentCache)AppContext2.AppContext.CurrentUser().CachedObjects.GetInstrumentCache()).getInstrumentByDescription(MainInstrument?.InstrumentDescription);
				if (instrumentByDescription == null)
					MainInstrument = GetDefaultInstrument();
				else if (!ReferenceEquals(MainInstrument, instrumentByDescription))
					MainInstrument = instrumentByDescription;
			}
			catch (Exception ex)
			{
				Utils.UniversalExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Rebuilds chartInputs from InputVariables by name. A new name or a changed data type gets
		/// a fresh copy that starts at the default value. A kept entry keeps its user value, but
		/// its limits, step, precision and enum lists are updated. Names no longer present are
		/// dropped, and the result is put in InputVariables order.
		/// </summary>
		public void SyncInputs()
		{
			try
			{
				if (InputVariables == null)
					return;
				// A null chartInputs starts empty, so every input is created fresh from its
				// defaults.
				if (chartInputs == null)
					chartInputs = new List<InputVariable>();
				for (int index = 0; index < InputVariables.Count; ++index)
				{
					InputVariable inputVariable = InputVariables[index];
					InputVariable inputVariable1 = null;
					// Linear search by name; the first match wins.
					for (int index1 = 0; index1 < chartInputs.Count; ++index1)
					{
						if (inputVariable.getName() == chartInputs[index1].getName())
						{
							inputVariable1 = chartInputs[index1];
							break;
						}
					}

					// A data type change counts as a new input, because the old value may not fit
					// the new type.
					bool flag = false;
					if (inputVariable1 != null)
						flag = inputVariable.getDataType() != inputVariable1.getDataType();
					// Non-short-circuit OR; both operands are plain bools here, so the result is
					// the same as ||.
					if (inputVariable1 == null | flag)
					{
						InputVariable inputVariable2 = new InputVariable(inputVariable.getName(), inputVariable.getDefaultValue(), inputVariable.getDataType(), inputVariable.getDescription(), (object)inputVariable.getGroup());
						inputVariable2.setMinValue(inputVariable.getMinValue());
						inputVariable2.setMaxValue(inputVariable.getMaxValue());
						inputVariable2.setStep(inputVariable.getStep());
						inputVariable2.setPrecision(inputVariable.getPrecision());
						inputVariable2.setEnums(inputVariable.getEnums());
						inputVariable2.setEquals(inputVariable.getEquals());
						chartInputs.Add(inputVariable2);
						// The fresh copy is added and the stale one removed, so the position
						// changes until the reorder step at the end fixes it.
						if (inputVariable1 != null)
							chartInputs.Remove(inputVariable1);
					}
					else
					{
						// Only limits and enum tables are refreshed here; the value the user set
						// stays as it was.
						inputVariable1.setMinValue(inputVariable.getMinValue());
						inputVariable1.setMaxValue(inputVariable.getMaxValue());
						inputVariable1.setStep(inputVariable.getStep());
						inputVariable1.setPrecision(inputVariable.getPrecision());
						inputVariable1.setEnums(inputVariable.getEnums());
						inputVariable1.setEquals(inputVariable.getEquals());
					}
				}

				// Removals are collected first and applied after the loop, so the loop never
				// changes the list it walks.
				List<InputVariable> inputVariableList1 = new List<InputVariable>();
				for (int index = 0; index < chartInputs.Count; ++index)
				{
					InputVariable inputVariable = chartInputs[index];
					bool flag = false;
					for (int index1 = 0; index1 < InputVariables.Count; ++index1)
					{
						if (inputVariable.getName() == InputVariables[index1].getName())
						{
							flag = true;
							break;
						}
					}
					if (!flag)
						inputVariableList1.Add(inputVariable);
				}
				for (int index = 0; index < inputVariableList1.Count; ++index)
					chartInputs.Remove(inputVariableList1[index]);
				// After the first loop every name in InputVariables has an entry, so Find returns
				// an item for each one; the list is then rebuilt in InputVariables order.
				List<InputVariable> inputVariableList2 = new List<InputVariable>();
				foreach (InputVariable item in InputVariables)
					inputVariableList2.Add(chartInputs.Find(x => x.getName() == item.getName()));
				chartInputs.Clear();
				chartInputs.AddRange(inputVariableList2);
			}
			catch (Exception ex)
			{
				Utils.UniversalExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Keeps one optimization range per input, using the same name matching, type-change rule,
		/// pruning and reordering as SyncInputs. New entries get bounded Min and Max; existing ones
		/// are pulled back inside the input's limits.
		/// </summary>
		public void SyncOptimizationSettings()
		{
			try
			{
				if (InputVariables == null)
					return;
				if (inputOptimizationSettings == null)
					inputOptimizationSettings = new List<InputVarDescriptorOptimizatorSettings>();
				for (int index = 0; index < InputVariables.Count; ++index)
				{
					InputVariable inputVariable = InputVariables[index];
					InputVarDescriptorOptimizatorSettings optimizatorSettings1 = null;
					for (int index1 = 0; index1 < inputOptimizationSettings.Count; ++index1)
					{
						if (inputVariable.getName() == inputOptimizationSettings[index1].Name)
						{
							optimizatorSettings1 = inputOptimizationSettings[index1];
							break;
						}
					}
					bool flag = false;
					if (optimizatorSettings1 != null)
						flag = inputVariable.getDataType() != optimizatorSettings1.DataType;
					if (optimizatorSettings1 == null | flag)
					{
						InputVarDescriptorOptimizatorSettings optimizatorSettings2 = new InputVarDescriptorOptimizatorSettings();
						optimizatorSettings2.Name = inputVariable.getName();
						// An unbounded minimum of int.MinValue becomes 0, and anything else below
						// -1e9 is raised to -1e9.
						double num1 = inputVariable.getMinValue();
						if (num1 == int.MinValue)
							num1 = 0.0;
						else if (num1 < -1000000000.0)
							num1 = -1000000000.0;
						optimizatorSettings2.Min = num1;
						// An unbounded maximum of int.MaxValue becomes 100, and anything else
						// above 1e9 is lowered to 1e9. An input with no limits at all therefore
						// starts with the range 0 to 100.
						double num2 = inputVariable.getMaxValue();
						if (num2 == int.MaxValue)
							num2 = 100.0;
						else if (num2 > 1000000000.0)
							num2 = 1000000000.0;
						optimizatorSettings2.Max = num2;
						optimizatorSettings2.DataType = inputVariable.getDataType();
						optimizatorSettings2.Precision = inputVariable.getPrecision();
						inputOptimizationSettings.Add(optimizatorSettings2);
						if (optimizatorSettings1 != null)
							inputOptimizationSettings.Remove(optimizatorSettings1);
					}
					else
					{
						// Example: input limits 1 to 50 with stored Min 0 and Max 80 give Min 1
						// and Max 50. Values already inside the limits are kept.
						if (optimizatorSettings1.Min < inputVariable.getMinValue() || optimizatorSettings1.Min > inputVariable.getMaxValue())
							optimizatorSettings1.Min = inputVariable.getMinValue();
						if (optimizatorSettings1.Max < inputVariable.getMinValue() || optimizatorSettings1.Max > inputVariable.getMaxValue())
							optimizatorSettings1.Max = inputVariable.getMaxValue();
					}
				}
				// Settings whose names no longer match any input are collected here and removed
				// after the loop.
				List<InputVarDescriptorOptimizatorSettings> optimizatorSettingsList1 = new List<InputVarDescriptorOptimizatorSettings>();
				for (int index = 0; index < inputOptimizationSettings.Count; ++index)
				{
					InputVarDescriptorOptimizatorSettings optimizatorSettings = inputOptimizationSettings[index];
					bool flag = false;
					for (int index1 = 0; index1 < InputVariables.Count; ++index1)
					{
						if (optimizatorSettings.Name == InputVariables[index1].getName())
						{
							flag = true;
							break;
						}
					}
					if (!flag)
						optimizatorSettingsList1.Add(optimizatorSettings);
				}
				for (int index = 0; index < optimizatorSettingsList1.Count; ++index)
					inputOptimizationSettings.Remove(optimizatorSettingsList1[index]);
				// Rebuilt in InputVariables order so the JSON and the grid list the settings in
				// input order.
				List<InputVarDescriptorOptimizatorSettings> optimizatorSettingsList2 = new List<InputVarDescriptorOptimizatorSettings>();
				foreach (InputVariable item in InputVariables)
					optimizatorSettingsList2.Add(inputOptimizationSettings.Find(x => x.Name == item.getName()));
				inputOptimizationSettings.Clear();
				inputOptimizationSettings.AddRange(optimizatorSettingsList2);
			}
			catch (Exception ex)
			{
				Utils.UniversalExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Collects display names for an enum's values by counting up from 0. A null argument gives
		/// null; an exception is reported and also gives null.
		/// </summary>
		private string[] GetEnumVariants(Enum val)
		{
			try
			{
				string[] strArray = null;
				if (val != null)
				{
					Type enumType = val.GetType();
					List<string> stringList = new List<string>();
					// The int.MaxValue bound is never reached in practice, because the break below
					// ends the loop at the first number with no named value.
					for (int enumeratedConstant = 0; enumeratedConstant < int.MaxValue; ++enumeratedConstant)
					{
						object obj = Enum.ToObject(enumType, enumeratedConstant);
						// Enum.ToObject on an undefined number yields a value whose ToString is
						// just the digits, which marks the end of the contiguous values. A gap in
						// the enum ends the list early.
						if (obj.ToString() == enumeratedConstant.ToString())
							break;
						if (val is ModellingScheme)
						{
							ModellingScheme enumModellingScheme = (ModellingScheme)enumeratedConstant;
							// For ModellingScheme the localized period label is used instead of
							// the enum name, and TickBased is left out unless tick-based modelling
							// is turned on.
							if (enumModellingScheme != ModellingScheme.TickBased || Utils.useTickBasedModeling())
								stringList.Add(BuilderSettings.GetPeriodLabel(enumModellingScheme));
						}
						else
							stringList.Add(obj.ToString());
					}

					strArray = stringList.ToArray();
				}
				return strArray;
			}
			catch (Exception ex)
			{
				Utils.UniversalExceptionHandler(ex);
				return null;
			}
		}

		/// <summary>
		/// Builds the full property list for the panel's CurrentModule, or an empty list when there
		/// is no panel.
		/// </summary>
		public ArrayList Properties
		{
			get
			{
				if (chartPanel == null)
					return new ArrayList();
				ProjectModule localProjectPath = chartPanel.CurrentModule;
				return BuildProjectProperties(localProjectPath);
			}
		}

		/// <summary>
		/// Returns one section of the grid; null when no module is loaded or the request type
		/// matches no case.
		/// </summary>
		public ArrayList GetPropertiesByGroup(PropertyRequestType type)
		{
			if (chartPanel?.CurrentModule != null)
			{
				ProjectType moduleType = chartPanel.CurrentModule.ModuleType;
				switch (type)
				{
					case PropertyRequestType.General:
						// Reading GeneralProperties also runs ValidateMainInstrument, so this call
						// can replace MainInstrument.
						return GeneralProperties;
					case PropertyRequestType.Additional:
						return GetBacktestProperties(moduleType);
					case PropertyRequestType.Optimization:
						return BuildOptimizationProperties(moduleType);
					case PropertyRequestType.InputVarSettings:
						return InputProperties;
				}
			}
			return null;
		}

		/// <summary>
		/// Symbol, time frame, range choice and custom dates, all under the "3_back_set" group. It
		/// is rebuilt on each read, so each read also re-validates the instrument.
		/// </summary>
		private ArrayList GeneralProperties
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				// Validation comes first so the Symbol entry shows the instrument as the cache
				// currently knows it.
				ValidateMainInstrument();
				// When MainInstrument is null the Symbol entry carries a null value.
				DynProperty dynProperty = new DynProperty("Symbol", (object)MainInstrument?.InstrumentDescription, 55, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.Symbol"),
					InfoText = Localizer.Translate("builder.panel.properties.Symbol.Info"),
					AssignedProperty = new List<string>()
					{
						"OrderTriggerMode"
					},
					SortIndex = 100,
					ParentGroup = "3_back_set"
				};
				arrayList.Add(dynProperty);
				// The ChartSeries object itself is handed to the grid, and ApplyProperties takes
				// back whatever ChartSeries the grid returns under "TFInfo".
				dynProperty = new DynProperty("TFInfo", (object)timeFrame, 175, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.Time Frame"),
					InfoText = Localizer.Translate("builder.panel.properties.Time Frame.Info"),
					ObjectVariants = new object[1] { false },
					SortIndex = 110,
					ParentGroup = "3_back_set"
				};
				arrayList.Add(dynProperty);
				// The stored value is the RangeKind cast to int, and it has to match the value of
				// one of the combo items below.
				dynProperty = new DynProperty("Range", (object)(int)range, 185, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.Range"),
					InfoText = Localizer.Translate("builder.panel.properties.Range.Info"),
					SortIndex = 115,
					ParentGroup = "3_back_set",
					AssignedProperty = new List<string>()
					{
						"RangeTime"
					},
					DynPropertyRelationType = PropertyRelationType.ComplexValidation,
					ObjectVariants = new object[14]
					{
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.Day"), (object) 0),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.ThreeDay"), (object) 1),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.FiveDay"), (object) 2),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.TenDay"), (object) 3),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.FifteenDay"), (object) 4),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.TwentyDay"), (object) 5),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.Month"), (object) 6),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.TwoMonth"), (object) 7),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.ThreeMonth"), (object) 8),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.SixMonth"), (object) 9),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.Year"), (object) 10),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.FiveYear"), (object) 11),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.TenYear"), (object) 12),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.RangeRunning.Custom"), (object) 13)
					}
				};
				arrayList.Add(dynProperty);
				// Enabled only when Range holds 13, the value of the Custom combo item, and shown
				// only while range is Custom. ApplyProperties reads these dates only in the Custom
				// case.
				dynProperty = new DynProperty("RangeTime", (object)new Tuple<DateTime, DateTime>(rangeStart, rangeEnd), 5, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.RangeTime"),
					SortIndex = 120,
					ParentGroup = "3_back_set",
					EnabilityValue = (object)13,
					Visible = range == RangeKind.Custom,
					ObjectVariants = new object[1]
					{
						DateTimePickerType.DateTimePicker
					}
				};
				arrayList.Add(dynProperty);
				return arrayList;
			}
		}

		/// <summary>
		/// Adds the backtest entries to the general list for any module type other than
		/// BackTesting, then puts every entry, general ones included, under "3_back_set".
		/// </summary>
		private ArrayList GetBacktestProperties(ProjectType type)
		{
			ArrayList generalProperties = GeneralProperties;
			// A BackTesting module gets only the general entries.
			if (type != ProjectType.BackTesting)
			{
				// The grid gets a copy of additionalData, so edits there do not touch the field
				// until ApplyProperties takes the returned list.
				DynProperty dynProperty = new DynProperty("Additional Data", (object)new List<ScripItemBackTestingData>(additionalData), 176, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.Additional Data"),
					InfoText = Localizer.Translate("builder.panel.properties.Additional Data.Info"),
					SortIndex = 105
				};
				generalProperties.Add(dynProperty);
				// Only one of Balance and Balances is visible at a time, chosen by multiAsset.
				dynProperty = new DynProperty("Balance, USD", (object)balance, 1, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.Balance"),
					InfoText = Localizer.Translate("builder.panel.properties.Balance.Info"),
					SortIndex = 130,
					Minimal = 1.0,
					Maximal = 999999999999.0,
					DecimalPlaces = 2,
					Increment = 0.01,
					Visible = !multiAsset
				};
				generalProperties.Add(dynProperty);
				dynProperty = new DynProperty("Balances", (object)balances, 192, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.Assets balance"),
					SortIndex = 140,
					Visible = multiAsset
				};
				generalProperties.Add(dynProperty);
				// Shown as a localized label, not an int; ApplyProperties turns the label back
				// into the enum with ParsePeriodLabel.
				dynProperty = new DynProperty("Modelling shema", (object)BuilderSettings.GetPeriodLabel(modellingScheme), 27, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.Modelling scheme"),
					InfoText = Localizer.Translate("builder.panel.properties.Modelling scheme.Info"),
					SortIndex = 150,
					Variants = GetEnumVariants(modellingScheme)
				};
				generalProperties.Add(dynProperty);
				// Sent as whole milliseconds; ApplyProperties casts the returned value to int
				// milliseconds.
				dynProperty = new DynProperty("Latency", (object)(int)latency.TotalMilliseconds, 0, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.Latency"),
					InfoText = Localizer.Translate("builder.panel.properties.Latency.Info"),
					SortIndex = 160,
					Minimal = 0.0,
					Maximal = 999999999.0
				};
				generalProperties.Add(dynProperty);
				dynProperty = new DynProperty("SessionTimeInterval", (object)new Tuple<bool, Range<TimeSpan>>(onlyMainSession, sessionInterval), 216, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.OnlyMainSession"),
					InfoText = Localizer.Translate("builder.panel.properties.OnlyMainSession.Info"),
					SortIndex = 170
				};
				generalProperties.Add(dynProperty);
				dynProperty = new DynProperty("OrderTriggerMode", (object)(int)orderTriggerMode, 185, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.OrderTriggerMode"),
					InfoText = Localizer.Translate("builder.panel.properties.OrderTriggerMode.Info"),
					UpdateByRelatedPropertyValue = UpdateOrderTriggerVariants,
					SortIndex = 180,
					ObjectVariants = new object[2]
					{
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.OrderTriggerMode.BidAsk"), (object) 0),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.OrderTriggerMode.Trades"), (object) 2)
					}
				};
				generalProperties.Add(dynProperty);
				DateTime dateTime1 = Utils.GetServerTimeNow();
				// Builds today's server date at cancelDayOrdersTime and moves it with the session
				// filter's MoveToTheLastSessionStart; only the time of day of the result is kept.
				DateTime dateTime2 = AppContext2.AppContext.CurrentUser().GetSessionTimeFilter().MoveToTheLastSessionStart(new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day, cancelDayOrdersTime.Hours, cancelDayOrdersTime.Minutes, cancelDayOrdersTime.Seconds), AppContext2.AppContext.CurrentUser().CachedObjects.DCache);
				// Sent as the tick count of that time of day, stored as a double; for example,
				// 16:00 is 576,000,000,000 ticks. ApplyProperties converts doubles back with new
				// TimeSpan(ticks) and runs the session filter again.
				dynProperty = new DynProperty("CancelDayOrdersTime", (object)(double)new TimeSpan(dateTime2.Hour, dateTime2.Minute, dateTime2.Second).Ticks, 8, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.CancelDayOrdersTime"),
					InfoText = Localizer.Translate("builder.panel.properties.CancelDayOrdersTime.Info"),
					SortIndex = 190
				};
				generalProperties.Add(dynProperty);
				// Hidden entry that carries multiAsset back, so ApplyProperties can notice when it
				// changes.
				dynProperty = new DynProperty("MultiAsset", (object)multiAsset, 4, "property.hidden")
				{
					SortIndex = 240
				};
				generalProperties.Add(dynProperty);
			}
			// Runs for both branches, so general entries read through here also end up under
			// "3_back_set".
			for (int index = 0; index < generalProperties.Count; ++index)
				((DynProperty)generalProperties[index]).ParentGroup = "3_back_set";
			return generalProperties;
		}

		/// <summary>
		/// Optimization section: algorithm choice, hidden target list, cycle limit and the
		/// algorithm's own parameters. It is empty for BackTesting modules, or when optimization is
		/// neither enabled nor the current AppState mode.
		/// </summary>
		private ArrayList BuildOptimizationProperties(ProjectType type)
		{
			ArrayList arrayList = new ArrayList();
			if (type != ProjectType.BackTesting && (Utils.OptimizationEnabled || AppState.Instance != null && AppState.Instance.Mode == LogMode.Optimization))
			{
				DynProperty dynProperty = new DynProperty("OptAlgoType", (object)(int)optAlgoType, 185, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.Type"),
					SortIndex = 300,
					ObjectVariants = new object[3]
					{
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.Type.GeneticAlgorythm"), (object) 0),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.Type.ParticalSwarm"), (object) 1),
						new Utils.ComboItem(Localizer.Translate("builder.panel.properties.Type.BruteForce"), (object) 2)
					}
				};
				arrayList.Add(dynProperty);
				if (optimizationTargets != null && optimizationTargets.Count != 0)
				{
					// Encodes each target as "on;Target;order" and joins them with '|'. With the
					// constructor defaults the string starts with "0;ExpectedPayoff;0" and ends
					// with "1;Profit;1".
					string str = "";
					if (optimizationTargets != null)
					{
						foreach (OptimizationTarget optimizationTarget in optimizationTargets)
							str += $"{(optimizationTarget.IsOn ? "1" : "0")};{optimizationTarget.Target.ToString()};{optimizationTarget.Order}|";
						str = str.TrimEnd('|');
					}
					dynProperty = new DynProperty("OptTargetList", (object)str, 3, "property.hidden")
					{
						PropertyComment = "OptTargetList",
						SortIndex = 310,
						Value = (object)str
					};
					arrayList.Add(dynProperty);
				}
				// BruteForce gets no CycleLimit entry; ApplyProperties keeps the old cycleLimit
				// when the entry is absent.
				if (optAlgoType != OptAlgoType2.BruteForce)
				{
					dynProperty = new DynProperty("CycleLimit", (object)cycleLimit, 0, "property.General")
					{
						PropertyComment = Localizer.Translate("builder.panel.properties.CycleLimit"),
						Minimal = 1.0,
						SortIndex = 320
					};
					arrayList.Add(dynProperty);
				}
				// The entry names come from the Hashtable keys in GetOptimizationParameters, which
				// are the names ApplyProperties reads back.
				ArrayList optimizationProperties = OptimizationParameterHelper.CreateProperties(GetOptimizationParameters(), "");
				for (int index = 0; index < optimizationProperties.Count; ++index)
				{
					dynProperty = (DynProperty)optimizationProperties[index];
					// Sort indices follow the helper's output order, starting at 400.
					dynProperty.SortIndex = 400 + index;
					if (dynProperty.Name == "Optimize")
					{
						dynProperty.ObjectVariants = new object[2]
						{
							new Utils.ComboItem(Localizer.Translate("builder.panel.properties.Optimize.Maximize"), (object) 1),
							new Utils.ComboItem(Localizer.Translate("builder.panel.properties.Optimize.Minimize"), (object) 0)
						};
						continue;
					}
					// Probability-like values are limited to 0 to 1, and population counts below
					// to 1 to 10000.
					if (dynProperty.Name == "Crossover probability" || dynProperty.Name == "Mutation probability" || dynProperty.Name == "Part to move")
					{
						dynProperty.Minimal = 0.0;
						dynProperty.Maximal = 1.0;
						continue;
					}
					if (dynProperty.Name == "Chromosomes count" || dynProperty.Name == "Particles count")
					{
						dynProperty.Minimal = 1.0;
						dynProperty.Maximal = 10000.0;
					}
				}
				arrayList.AddRange(optimizationProperties);
				// Every entry in this section, the algorithm choice and target list included, ends
				// up under "4_opt_setup".
				for (int index = 0; index < arrayList.Count; ++index)
					((DynProperty)arrayList[index]).ParentGroup = "4_opt_setup";
			}
			return arrayList;
		}

		/// <summary>
		/// One entry per chart input, built by InputVariableHelper and grouped under "2_input";
		/// empty when there are no chart inputs.
		/// </summary>
		private ArrayList InputProperties
		{
			get
			{
				ArrayList properties = new ArrayList();
				if (chartInputs != null && ChartInputs.Count > 0)
				{
					properties = InputVariableHelper.GetInputVarsProperties(ChartInputs);
					for (int index = 0; index < properties.Count; ++index)
						((DynProperty)properties[index]).ParentGroup = "2_input";
				}
				return properties;
			}
		}

		/// <summary>
		/// Entry point for grid edits; it applies them to the panel's ActiveModule, which is a
		/// different member from the CurrentModule that Properties reads.
		/// </summary>
		public void callBack(ArrayList properties)
		{
			if (chartPanel == null)
				return;
			ApplyProperties(chartPanel.ActiveModule, properties);
		}

		/// <summary>
		/// Assembles the whole grid: tech and author info under "1_info", the inputs, the hidden
		/// last mode, then backtest, optimization, hidden JSON and walk-forward sections. An
		/// exception is reported and whatever was built so far is returned.
		/// </summary>
		public ArrayList BuildProjectProperties(IProjectModule projModule)
		{
			ArrayList arrayList = new ArrayList();
			try
			{
				if (projModule == null)
					return arrayList;
				DynProperty dynProperty = null;
				ArrayList basePropeties = new ArrayList();
				dynProperty = new DynProperty("Name", (object)projModule.Name, 3, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.Name"),
					Group = "1.Tech info",
					SortIndex = 10
				};
				basePropeties.Add(dynProperty);
				// A null FileName is shown as an empty path; the helper shortens the path to 75.
				string s = BuilderSettings.ShortenFileName(projModule.FileName ?? string.Empty, 75);
				dynProperty = new DynProperty("Path", (object)s, 3, "property.General")
				{
					PropertyComment = Localizer.Translate("builder.panel.properties.Path"),
					Group = "1.Tech info",
					SortIndex = 20
				};
				basePropeties.Add(dynProperty);
				if (projModule is ProjectModule)
				{
					dynProperty = new DynProperty("Language", (object)((ProjectModule)projModule).GetLanguage().ToString(), 3, "property.General")
					{
						PropertyComment = Localizer.Translate("builder.panel.properties.Language"),
						Group = "1.Tech info",
						SortIndex = 30
					};
					basePropeties.Add(dynProperty);
				}
				if (projModule is ProjectModule)
				{
					dynProperty = new DynProperty("Type", (object)(((ProjectModule)projModule).IsFunction() ? ProjectType.Function.ToString() : projModule.ModuleType.ToString()), 3, "property.General")
					{
						PropertyComment = Localizer.Translate("builder.panel.properties.Type"),
						Group = "1.Tech info",
						SortIndex = 40
					};
					basePropeties.Add(dynProperty);
				}
				// Author entries come from the controller under the "2.Author info" group and are
				// skipped when it returns null.
				ArrayList basicAuthorProperty = BuilderController.BuildModuleProperties(projModule, "2.Author info");
				if (basicAuthorProperty != null)
					basePropeties.AddRange(basicAuthorProperty);
				// The "1_info" key is set before the input entries are appended, so the inputs
				// keep their "2_input" key.
				for (int index = 0; index < basePropeties.Count; ++index)
					((DynProperty)basePropeties[index]).ParentGroup = "1_info";
				ArrayList inputVarsProperties = InputProperties;
				if (inputVarsProperties != null)
					basePropeties.AddRange(inputVarsProperties);
				arrayList.AddRange(basePropeties);
				dynProperty = new DynProperty("LastJalvarexMode", (object)(int)lastMode, 0, "property.hidden");
				arrayList.Add(dynProperty);
				// Cloud modules stop here, with no backtest, optimization or walk-forward entries.
				if (projModule.ModuleType == ProjectType.Cloud)
					return arrayList;
				arrayList.AddRange(GetBacktestProperties(projModule.ModuleType));
				arrayList.AddRange(BuildOptimizationProperties(projModule.ModuleType));
				if (projModule.ModuleType != ProjectType.BackTesting && (Utils.OptimizationEnabled || AppState.Instance != null && AppState.Instance.Mode == LogMode.Optimization))
				{
					// Input ranges and constraints travel as hidden JSON strings, and
					// ApplyProperties reads them back under the same names. Empty lists are left
					// out, so the stored values stay as they are on the way back.
					if (inputOptimizationSettings != null && inputOptimizationSettings.Count > 0)
						arrayList.Add(new DynProperty("inputVarOptimizationsSettinsgs", (object)JsonHelper.Serialize(inputOptimizationSettings), 3, "property.hidden"));
					if (constraints != null && constraints.Count > 0)
						arrayList.Add(new DynProperty("constrations", (object)JsonHelper.Serialize(constraints), 3, "property.hidden"));
					// IS and OS periods are sent as whole days, truncated from the TimeSpans, and
					// offered only when walk-forward is enabled.
					if (AppState.Instance != null && AppState.Instance.WalkForward == WalkForwardMode.Enabled)
					{
						ArrayList arrayList1 = new ArrayList();
						dynProperty = new DynProperty("ISPeriod", (object)(int)inSamplePeriod.TotalDays, 0, "property.General");
						dynProperty.PropertyComment = Localizer.Translate("builder.panel.properties.IS period (days)");
						dynProperty.Minimal = 1.0;
						dynProperty.Maximal = 1000.0;
						dynProperty.SortIndex = 340;
						dynProperty.Group = "1.Data range";
						arrayList1.Add(dynProperty);
						dynProperty = new DynProperty("OSPeriod", (object)(int)outOfSamplePeriod.TotalDays, 0, "property.General");
						dynProperty.PropertyComment = Localizer.Translate("builder.panel.properties.OS period (days)");
						dynProperty.Minimal = 1.0;
						dynProperty.Maximal = 1000.0;
						dynProperty.SortIndex = 350;
						dynProperty.Group = "1.Data range";
						arrayList1.Add(dynProperty);
						for (int index = 0; index < arrayList1.Count; ++index)
							((DynProperty)arrayList1[index]).ParentGroup = "5_wf_setup";
						arrayList.AddRange(arrayList1);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.UniversalExceptionHandler(ex);
			}
			return arrayList;
		}

		/// <summary>
		/// Reads an edited property list back into the panel. Lookups are by name, and a missing
		/// entry leaves its field unchanged. Symbol, Range, Additional Data and TFInfo set a flag
		/// that asks for a chart refresh at the end. Most conversion failures are caught per entry;
		/// any other exception stops the rest and goes to UniversalExceptionHandler.
		/// </summary>
		public void ApplyProperties(IProjectModule projModule, ArrayList properties)
		{
			try
			{
				bool flag = false;
				DynProperty dynProperty = null;
				// Input values are written into chartInputs, not InputVariables, using the
				// property name InputVariableHelper gives each input.
				if (chartInputs != null)
				{
					for (int index = 0; index < chartInputs.Count; ++index)
					{
						InputVariable inputVariable = chartInputs[index];
						string pName = InputVariableHelper.GetPropertyName(inputVariable);
						dynProperty = DynProperty.FindProperty(properties, pName);
						if (dynProperty != null)
						{
							// Integer inputs given a double are truncated by the cast; for
							// example, 3.7 becomes 3.
							if (inputVariable.getDataType() == ScriptDataTypes.Integer && dynProperty.Value is double)
								inputVariable.assignValue((object)(int)(double)dynProperty.Value);
							else if (dynProperty.Type == 27 && inputVariable.getEnums() != null && inputVariable.getEnums().Count > 0)
							{
								// Enum inputs map the chosen value to a position in getEquals and
								// assign the enum at that position; a value that is not found
								// falls back to the first enum.
								int index1 = inputVariable.getEquals().IndexOf(dynProperty.Value);
								if (index1 == -1)
									index1 = 0;
								inputVariable.assignValue(inputVariable.getEnums()[index1]);
							}
							else if (dynProperty.Type == 55)
							{
								// Type 55 is the same type code the Symbol entry uses. A null
								// value clears the input; otherwise the instrument is looked up by
								// description and converted through the optional ValueConverter.
								if (dynProperty.Value == null)
									inputVariable.assignValue(null);
								else
								{
									Instrument2 instrument = ((IInstrumentCache)AppContext2.AppContext.CurrentUser().CachedObjects.GetInstrumentCache()).getInstrumentByDescription(dynProperty.Value as InstrumentDescription);
									inputVariable.assignValue(InputVariableHelper.ValueConverter?.Invoke(dynProperty.Type, (object)instrument));
								}
							}
							else if (dynProperty.Type == 8)
							{
								// Type 8 matches CancelDayOrdersTime's code; a double is taken as
								// a tick count, and any other value is assigned as it is.
								if (dynProperty.Value is double)
									inputVariable.assignValue((object)new TimeSpan((long)(double)dynProperty.Value));
								else
									inputVariable.assignValue(dynProperty.Value);
							}
							else
								inputVariable.assignValue(dynProperty.Value);
						}
					}
				}
				// Each JSON block has its own try, so a bad payload in one does not stop the other
				// or the rest of the method. A payload that deserializes to another type leaves
				// the field null.
				try
				{
					dynProperty = DynProperty.FindProperty(properties, "inputVarOptimizationsSettinsgs");
					if (dynProperty != null && dynProperty.Value != null)
						inputOptimizationSettings = JsonHelper.Deserialize(dynProperty.Value.ToString()) as List<InputVarDescriptorOptimizatorSettings>;
				}
				catch (Exception ex)
				{
					Utils.UniversalExceptionHandler(ex);
				}
				try
				{
					dynProperty = DynProperty.FindProperty(properties, "constrations");
					if (dynProperty != null && dynProperty.Value != null)
						constraints = JsonHelper.Deserialize(dynProperty.Value.ToString()) as List<ValueConstration>;
				}
				catch (Exception ex)
				{
					Utils.UniversalExceptionHandler(ex);
				}
				// Module name and author fields are read by the controller, and the module is
				// saved only when it reports a change.
				if (BuilderController.ReadModuleInfo(projModule, properties) && projModule is ProjectModule projectModule && projectModule.IsChanged)
					projectModule.Save();
				dynProperty = DynProperty.FindProperty(properties, "Symbol");
				if (dynProperty != null)
				{
					// An unknown description, or a null value, falls back to the default
					// instrument.
					MainInstrument = dynProperty.Value != null ? ((IInstrumentCache)AppContext2.AppContext.CurrentUser().CachedObjects.GetInstrumentCache()).getInstrumentByDescription(dynProperty.Value as InstrumentDescription) : null;
					if (MainInstrument == null)
						MainInstrument = GetDefaultInstrument();
					flag = true;
				}
				dynProperty = DynProperty.FindProperty(properties, "Range");
				if (dynProperty != null && dynProperty.Value != null)
				{
					try
					{
						// A value that does not convert leaves range unchanged, but the refresh
						// flag is still set.
						range = (RangeKind)Convert.ToInt32(dynProperty.Value);
						if (range != RangeKind.Custom)
						{
							// Any preset range ends today at 23:59:59 server time and starts
							// GetRangeDays days earlier. Custom keeps the stored dates, which are
							// then read from RangeTime.
							rangeEnd = new DateTime(Utils.GetServerTimeNow().Year, Utils.GetServerTimeNow().Month, Utils.GetServerTimeNow().Day, 23, 59, 59);
							rangeStart = rangeEnd.AddDays(-BuilderSettings.GetRangeDays(range));
						}
					}
					catch (Exception)
					{
					}
					flag = true;
				}
				// Uses range as it stands after the step above, so a Custom value set earlier
				// still picks up new dates even when this list has no Range entry.
				if (range == RangeKind.Custom)
				{
					dynProperty = DynProperty.FindProperty(properties, "RangeTime");
					if (dynProperty != null && dynProperty.Value is Tuple<DateTime, DateTime> rangeTime)
					{
						DateTime date1 = rangeTime.Item1;
						// Both dates are rebuilt with Kind Utc and without fractions of a second,
						// whatever Kind the grid returned.
						rangeStart = new DateTime(date1.Year, date1.Month, date1.Day, date1.Hour, date1.Minute, date1.Second, DateTimeKind.Utc);
						DateTime date2 = rangeTime.Item2;
						rangeEnd = new DateTime(date2.Year, date2.Month, date2.Day, date2.Hour, date2.Minute, date2.Second, DateTimeKind.Utc);
					}
				}
				dynProperty = DynProperty.FindProperty(properties, "Modelling shema");
				if (dynProperty != null && dynProperty.Value != null)
				{
					try
					{
						// Turns the label from GetEnumVariants back into the enum; an unknown
						// label leaves modellingScheme unchanged.
						modellingScheme = BuilderSettings.ParsePeriodLabel(dynProperty.Value.ToString());
					}
					catch (Exception)
					{
					}
				}
				dynProperty = DynProperty.FindProperty(properties, "Balance, USD");
				if (dynProperty != null && dynProperty.Value is double)
					balance = (double)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "Maximum loss level, %");
				if (dynProperty != null && dynProperty.Value != null)
					maxLossLevel = Convert.ToInt32(dynProperty.Value);
				dynProperty = DynProperty.FindProperty(properties, "Latency");
				// The value is cast straight to int milliseconds.
				if (dynProperty != null)
					latency = new TimeSpan(0, 0, 0, 0, (int)dynProperty.Value);
				dynProperty = DynProperty.FindProperty(properties, "SessionTimeInterval");
				if (dynProperty != null && dynProperty.Value is Tuple<bool, Range<TimeSpan>> sessionTuple)
				{
					onlyMainSession = sessionTuple.Item1;
					sessionInterval = sessionTuple.Item2;
				}
				dynProperty = DynProperty.FindProperty(properties, "OrderTriggerMode");
				if (dynProperty != null && dynProperty.Value != null)
					orderTriggerMode = (OrderTriggerMode)Convert.ToInt32(dynProperty.Value);
				dynProperty = DynProperty.FindProperty(properties, "CancelDayOrdersTime");
				if (dynProperty != null && dynProperty.Value != null)
				{
					// Accepts either a TimeSpan or a double tick count, the form
					// GetBacktestProperties sends.
					TimeSpan timeSpan1 = dynProperty.Value is TimeSpan ? (TimeSpan)dynProperty.Value : new TimeSpan((long)(double)dynProperty.Value);
					DateTime now = Utils.UtcNow();
					// The time of day is placed on today's UTC date and run through
					// MoveToTheBeginOfTheSession; only the resulting time of day is stored.
					DateTime dateTime = AppContext2.AppContext.CurrentUser().GetSessionTimeFilter().MoveToTheBeginOfTheSession(new DateTime(now.Year, now.Month, now.Day, timeSpan1.Hours, timeSpan1.Minutes, timeSpan1.Seconds), AppContext2.AppContext.CurrentUser().CachedObjects.DCache, false);
					cancelDayOrdersTime = new TimeSpan(dateTime.Hour, dateTime.Minute, dateTime.Second);
				}
				dynProperty = DynProperty.FindProperty(properties, "OptAlgoType");
				if (dynProperty != null)
				{
					try
					{
						optAlgoType = (OptAlgoType2)Convert.ToInt32(dynProperty.Value);
					}
					catch (Exception)
					{
					}
				}
				dynProperty = DynProperty.FindProperty(properties, "OptTargetList");
				// Parses the "on;Target;order|..." string from BuildOptimizationProperties. If any
				// segment fails to parse, the whole list is dropped and the old targets are kept.
				if (dynProperty != null && dynProperty.Value is string && !string.IsNullOrEmpty(dynProperty.Value as string))
				{
					try
					{
						List<OptimizationTarget> optimizationTargetList = new List<OptimizationTarget>();
						string str1 = (string)dynProperty.Value;
						char[] chArray = new char[1] { '|' };
						foreach (string str2 in str1.Split(chArray))
						{
							char[] separator = new char[1] { ';' };
							string[] strArray = str2.Split(separator);
							optimizationTargetList.Add(new OptimizationTarget()
							{
								IsOn = strArray[0] == "1",
								Target = (Target)Enum.Parse(typeof(Target), strArray[1]),
								Order = Convert.ToInt32(strArray[2])
							});
						}
						if (optimizationTargetList.Count != 0)
						{
							// A list starting with Profit is reversed so Profit sits last, as the
							// constructor leaves it.
							if (optimizationTargetList[0].Target == Target.Profit)
								optimizationTargetList.Reverse();
							optimizationTargets = optimizationTargetList;
							// The active session's controller is told about the new targets only
							// when a non-empty list was parsed.
							if (AppState.Instance != null && AppState.Instance.ActiveSession != null)
								AppState.Instance.ActiveSession.Controller.UpdateTargets();
						}
					}
					catch
					{
					}
				}
				// Parsed from the value's string form; a null or non-numeric value keeps the old
				// cycleLimit.
				dynProperty = DynProperty.FindProperty(properties, "CycleLimit");
				if (dynProperty != null)
				{
					try
					{
						cycleLimit = int.Parse(dynProperty.Value.ToString());
					}
					catch
					{
					}
				}
				dynProperty = DynProperty.FindProperty(properties, "Use gradient");
				if (dynProperty != null && dynProperty.Value is bool)
					useGradient = (bool)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "Use elitism");
				if (dynProperty != null && dynProperty.Value is bool)
					useElitism = (bool)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "Use sharing");
				if (dynProperty != null && dynProperty.Value is bool)
					useSharing = (bool)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "Optimize");
				if (dynProperty != null)
				{
					try
					{
						optimizeMode = (OptimizeMode)Convert.ToInt32(dynProperty.Value);
					}
					catch
					{
					}
				}
				dynProperty = DynProperty.FindProperty(properties, "Crossover probability");
				if (dynProperty != null && dynProperty.Value is double)
					crossoverProbability = (double)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "Chromosomes count");
				if (dynProperty != null && dynProperty.Value != null)
					chromosomesCount = Convert.ToInt32(dynProperty.Value);
				dynProperty = DynProperty.FindProperty(properties, "Mutation probability");
				if (dynProperty != null && dynProperty.Value is double)
					mutationProbability = (double)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "Local gravity factor");
				if (dynProperty != null && dynProperty.Value is double)
					localGravityFactor = (double)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "Part to move");
				if (dynProperty != null && dynProperty.Value is double)
					partToMove = (double)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "Particles count");
				// Only an int value is taken here, while the genetic count above is converted from
				// any non-null value.
				if (dynProperty != null && dynProperty.Value is int)
					particlesCount = (int)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "Maximal velocity");
				if (dynProperty != null && dynProperty.Value is double)
					maximalVelocity = (double)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "Inertia");
				if (dynProperty != null && dynProperty.Value is double)
					inertia = (double)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "Global gravity factor");
				if (dynProperty != null && dynProperty.Value is double)
					globalGravityFactor = (double)dynProperty.Value;
				// Matches the hidden entry that BuildProjectProperties adds.
				dynProperty = DynProperty.FindProperty(properties, "LastJalvarexMode");
				if (dynProperty != null)
					lastMode = (LogMode)int.Parse(dynProperty.Value.ToString());
				dynProperty = DynProperty.FindProperty(properties, "Additional Data");
				if (dynProperty != null)
				{
					// The grid was given a copy, so clearing the old list does not empty the
					// incoming one when it is that copy.
					additionalData.Clear();
					additionalData = (List<ScripItemBackTestingData>)dynProperty.Value;
					// Entries without an instrument are removed; the index is stepped back after
					// each removal so the next item is not skipped.
					for (int index = 0; index < additionalData.Count; ++index)
					{
						if (additionalData[index].instrument == null)
							additionalData.RemoveAt(index--);
					}
					flag = true;
				}
				dynProperty = DynProperty.FindProperty(properties, "ISPeriod");
				if (dynProperty != null)
					inSamplePeriod = new TimeSpan((int)dynProperty.Value, 0, 0, 0);
				dynProperty = DynProperty.FindProperty(properties, "OSPeriod");
				if (dynProperty != null)
					outOfSamplePeriod = new TimeSpan((int)dynProperty.Value, 0, 0, 0);
				dynProperty = DynProperty.FindProperty(properties, "TFInfo");
				if (dynProperty != null && dynProperty.Value is ChartSeries)
				{
					flag = true;
					timeFrame = (ChartSeries)dynProperty.Value;
				}
				dynProperty = DynProperty.FindProperty(properties, "MultiAsset");
				// Only a real change of multiAsset resets subscriptions and reloads the active
				// session.
				if (dynProperty != null && dynProperty.Value is bool && multiAsset != (bool)dynProperty.Value)
				{
					multiAsset = (bool)dynProperty.Value;
					AppState appState = AppState.Instance;
					if (appState != null)
						appState.ResetSubscriptions(null);
					ChartSession session = appState != null ? appState.ActiveSession : null;
					// The reload happens only when this panel belongs to the active session's
					// controller.
					if (session != null && ReferenceEquals(session.Controller.OptimizationPanel, this))
						session.Controller.Reload(false);
				}
				dynProperty = DynProperty.FindProperty(properties, "Balances");
				if (dynProperty != null)
				{
					if (!ReferenceEquals(balances, dynProperty.Value))
						balances.Clear();
					// The grid's table replaces the field. The old table is cleared first only
					// when it is a different object from the new one.
					balances = (Hashtable)dynProperty.Value;
				}
				dynProperty = DynProperty.FindProperty(properties, "isOptimize");
				// Read without a type check, so the value must be a bool.
				if (dynProperty != null)
					isOptimize = (bool)dynProperty.Value;
				dynProperty = DynProperty.FindProperty(properties, "optimizeParameters");
				if (dynProperty != null)
				{
					List<OptimizationParameter> optimizationParameterList = new List<OptimizationParameter>();
					try
					{
						// Parameters arrive as XML: each /root/data node holds a parameter
						// element, with an optional "use" attribute for its Use flag.
						if (dynProperty.Value is string oldValue)
						{
							XmlDocument doc = new XmlDocument();
							// With XmlResolver set to null, LoadXml does not fetch external
							// resources referenced by the document.
							doc.XmlResolver = null;
							doc.LoadXml(oldValue);
							foreach (XmlNode selectNode in doc.SelectNodes("/root/data"))
							{
								XmlNode xmlNode = selectNode.SelectSingleNode("parameter");
								OptimizationParameter optimizationParameter = new OptimizationParameter(new OptimizationParameterSource(xmlNode), (InputVariable)null);
								if (xmlNode.Attributes["use"] != null)
									optimizationParameter.Use = Convert.ToBoolean(xmlNode.Attributes["use"].Value);
								optimizationParameterList.Add(optimizationParameter);
							}
							// The list is replaced only after all nodes parse; on failure the
							// error goes to the console and the old list stays.
							optimizeParameters = optimizationParameterList;
						}
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex);
					}
				}
				dynProperty = DynProperty.FindProperty(properties, "elementsCount");
				if (dynProperty != null)
					ElementsCount = (int)dynProperty.Value;
				// The controller is asked to refresh each time, with flag telling it whether
				// instrument, range, data or time frame changed.
				if (BuilderController.Instance != null)
					BuilderController.Instance.RefreshChartForScript(this, flag);
				// Only those same changes mark the application state as needing a refresh.
				if (flag && AppState.Instance != null)
					AppState.Instance.NeedsRefresh = true;
			}
			catch (Exception ex)
			{
				Utils.UniversalExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Callback for the OrderTriggerMode entry linked to Symbol. It narrows the trigger choices
		/// to the new instrument's history type and returns true only when it replaced the choices.
		/// </summary>
		private bool UpdateOrderTriggerVariants(DynProperty mainProp, DynProperty assignedProperty)
		{
			// Changes from any property other than Symbol are ignored and return false.
			if (mainProp.Name == "Symbol")
			{
				object[] comboItemArray = null;
				InstrumentDescription instrumentDesc = mainProp.Value as InstrumentDescription;
				if (instrumentDesc != (InstrumentDescription)null)
				{
					Instrument2 instrumentByDescription = ((IInstrumentCache)AppContext2.AppContext.CurrentUser().CachedObjects.GetInstrumentCache()).getInstrumentByDescription(instrumentDesc);
					if (instrumentByDescription != null)
					{
						// The current choices are read back as OrderTriggerMode values from the
						// combo items.
						List<OrderTriggerMode> list = assignedProperty.ObjectVariants.Cast<Utils.ComboItem>().Select(enums => enums.value).Cast<OrderTriggerMode>().ToList();
						// Bid, Ask and Last allow only BidAsk; Trades allows BidAsk and Trades.
						// Any other history type leaves the choices unchanged.
						switch (ChartHistoryTypeHelper.Either(ChartHistoryType.Default, instrumentByDescription.DefaultChartHistoryType))
						{
							case ChartHistoryType.Bid:
							case ChartHistoryType.Ask:
							case ChartHistoryType.Last:
								// Replaced only when the list differs from the single BidAsk
								// choice. Example: choices BidAsk and Trades with a Bid instrument
								// give a count of 2, so they become BidAsk alone and the method
								// returns true.
								if (list.Count > 1 || !list.Contains(OrderTriggerMode.BidAsk))
									comboItemArray = new Utils.ComboItem[1] { new Utils.ComboItem(Localizer.Translate("builder.panel.properties.OrderTriggerMode.BidAsk"), (object)0) };
								break;
							case ChartHistoryType.Trades:
								// Replaced unless the list is already exactly BidAsk and Trades.
								if (list.Count != 2 || !list.Contains(OrderTriggerMode.BidAsk) || !list.Contains(OrderTriggerMode.Trades))
									comboItemArray = new Utils.ComboItem[2]
									{
										new Utils.ComboItem(Localizer.Translate("builder.panel.properties.OrderTriggerMode.BidAsk"), (object) 0),
										new Utils.ComboItem(Localizer.Translate("builder.panel.properties.OrderTriggerMode.Trades"), (object) 2)
									};
								break;
						}
					}
				}
				if (comboItemArray != null)
					assignedProperty.ObjectVariants = comboItemArray;
				// An unknown instrument, or an unchanged list, gives false, so the grid keeps its
				// current choices.
				return comboItemArray != null;
			}
			return false;
		}

		/// <summary>
		/// Maps a history type code to a localized label. Code 0 adds the main instrument's own
		/// type in brackets; for example, an instrument type of 4 gives "Default by instrument
		/// (Last)".
		/// </summary>
		public string GetHistoryTypeName(int historyType)
		{
			switch (historyType)
			{
				case 0:
					// With no instrument, or an instrument type of 0, the plain label is returned,
					// which also keeps the recursive call from looping.
					int priceType = MainInstrument != null ? MainInstrument.DefaultChartHistoryType : 0;
					string str = Localizer.Translate("builder.panel.properties.Default by instrument");
					if (priceType != 0)
						str = $"{str} ({GetHistoryTypeName(priceType)})";
					return str;
				case 1:
					return Localizer.Translate("builder.panel.properties.Bid (+Ask)");
				case 1000:
					return Localizer.Translate("builder.panel.properties.Ask (+Bid)");
				case 4:
					return Localizer.Translate("builder.panel.properties.Last");
				// Codes not listed here give "UNKNOWN", also inside the brackets for code 0.
				default:
					return "UNKNOWN";
			}
		}

		/// <summary>
		/// Uses the currently selected algorithm.
		/// </summary>
		internal Hashtable GetOptimizationParameters() => GetOptimizationParameters(optAlgoType);

		/// <summary>
		/// Builds the per-algorithm parameter table that becomes grid entries. The keys must match
		/// the names ApplyProperties reads. "Optimize" is present for all three algorithms, and any
		/// other algorithm value gives an empty table.
		/// </summary>
		internal Hashtable GetOptimizationParameters(OptAlgoType2 OptAlgoType)
		{
			Hashtable hashtable = new Hashtable();
			if (OptAlgoType == OptAlgoType2.Genetic)
			{
				hashtable["Use gradient"] = useGradient;
				hashtable["Use elitism"] = useElitism;
				hashtable["Use sharing"] = useSharing;
				hashtable["Optimize"] = (int)optimizeMode;
				hashtable["Crossover probability"] = crossoverProbability;
				hashtable["Chromosomes count"] = chromosomesCount;
				hashtable["Mutation probability"] = mutationProbability;
			}
			else if (OptAlgoType == OptAlgoType2.ParticleSwarm)
			{
				hashtable["Local gravity factor"] = localGravityFactor;
				hashtable["Part to move"] = partToMove;
				hashtable["Inertia"] = inertia;
				hashtable["Particles count"] = particlesCount;
				hashtable["Maximal velocity"] = maximalVelocity;
				hashtable["Global gravity factor"] = globalGravityFactor;
				hashtable["Optimize"] = (int)optimizeMode;
			}
			else if (OptAlgoType == OptAlgoType2.BruteForce)
				hashtable["Optimize"] = (int)optimizeMode;
			return hashtable;
		}

		/// <summary>
		/// TickBased, or a time frame whose period is 0 or less, gives ChartSeries(0, 0).
		/// OpeningPrice, RandomOhlc and MaxOhlc give period 1440, and other schemes give period 1.
		/// A null timeFrame passes the period check, and the current period plays no other part in
		/// the result.
		/// </summary>
		public ChartSeries ResolveTimeFrame()
		{
			return modellingScheme != ModellingScheme.TickBased && !(timeFrame != null && timeFrame.GetPeriod() <= 0) ? (modellingScheme != ModellingScheme.OpeningPrice && modellingScheme != ModellingScheme.RandomOhlc && modellingScheme != ModellingScheme.MaxOhlc ? new ChartSeries(1, 0) : new ChartSeries(1440, 0)) : new ChartSeries(0, 0);
		}
	}
}
