/*
 * Holds the back-test and optimizer settings of one builder item and turns them into property-grid
 * items, then reads the edited items back into its fields. BuildProperties and the group getters
 * build PropertyItem lists from the fields, and ApplyProperties finds each item by name and writes
 * its value back, so both sides must use the same names. LoadParameters and ApplyParameterValues
 * fill the script's inputs. SyncParameters and SyncOptimizationSettings then rebuild the
 * optimized-input copies and their optimizer ranges so they follow those inputs by Address and in
 * the same order. The instrument, time frame, date range and order-trigger choices are resolved
 * through the session's instrument cache and the application context when those exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AccountLookup;
using AccountSelection;
using BuilderPanels;
using Charting;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.builder.cache;
using com.TalnoNor.Trading.util;
using Data2;
using Instruments2;
using Optimization;
using OptimizationGoals;
using Parties;
using ProjectModel;
using ProjectWizard;
using PropertyTools;
using Resources;
using RssManagement;
using Runtime.Shared;
using ScriptInfo;
using ScriptParameters;
using LorbeVik.Cache.Instruments;

namespace Builder
{
	using TimeFrame = Parties.TimeFrame;
	using ParameterRange = Optimization.OptimizationParameter2;
	using OptimizedParameter = Bytecode.InputItem;
	using IProjectInfo = App.Scripting.IModuleInfo;
	using ScriptProject = App.Scripting.ProjectModule;
	using InstrumentCache = App.DataSource.InstrumentCache;
	using PropertyItem = ChartStyles.PropertyItem;
	using ObjectSerializer = Charting.JsonFallbackParser;
	// The script process whose inputs are read (GetInputParameter(index), InputCount), as the optimizer's strategy is.
	using IProcedureDescription = ProjectModel.ErrorReporter;
	using EditorKind = ChartStyles.PropertyEditorKind;
	public partial class BackTestSettings : IPropertyProvider
	{
		#region Fields and props
		/// <summary>
		/// Clears only the tester and optimizer references. Every other setting, input and result
		/// list keeps its value.
		/// </summary>
		internal void ResetCachedState()
		{
			tester = null;
			optimizer = null;
		}

		public List<OptimizedParameter> Parameters
		{
			get => parameters;
			private set => parameters = value;
		}

		/// <summary>
		/// A null description returns at once and leaves the current inputs untouched. Otherwise
		/// the list is cleared and refilled by index from 0 to InputCount - 1. The two Sync calls
		/// must come after the refill because both read Parameters to rebuild their own lists.
		/// </summary>
		internal void LoadParameters(IProcedureDescription proc)
		{
			if (proc == null)
				return;

			Parameters.Clear();
			for (int i = 0; i < proc.InputCount; i++)
			{
				Parameters.Add(proc.GetInputParameter(i));
			}
			SyncParameters();
			SyncOptimizationSettings();
		}

		/// <summary>
		/// Copies the result's Variables into the inputs by position, turning each value into a
		/// string and parsing it with the input's TryParse. Inputs past the end of Variables, or
		/// whose variable is null, keep their value. For example, three inputs and two variables
		/// change only the first two.
		/// </summary>
		internal void ApplyParameterValues(BacktestResult proc)
		{
			if (proc == null)
				return;

			for (int i = 0; i < Parameters.Count; i++)
			{
				if (i < proc.Variables.Count && proc.Variables[i] != null)
				{
					OptimizedParameter ssiV = Parameters[i];
					object val = proc.Variables[i];
					ssiV.Value = ssiV.TryParse(val.ToString());
				}
			}

			SyncParameters();
			SyncOptimizationSettings();
		}

		/// <summary>
		/// Lists the main instrument first and then each additional instrument. Every entry uses
		/// the main time frame's period, because additional data has no period of its own here. An
		/// entry reads as the DisplayName, a comma and a space, then the text from
		/// TimeFrameHelper.PeriodToString.
		/// </summary>
		public List<string> DescribeSymbols()
		{
			List<string> list = new List<string>();

			if (Instrument != null)
			{
				list.Add(FormatInstrument(Instrument.DisplayName, timeFrame.Period));
			}

			for (int i = 0; i < additionalInstruments.Count; i++)
			{
				list.Add(FormatInstrument(additionalInstruments[i].instrument.DisplayName, timeFrame.Period));
			}

			return list;
		}

		private static string FormatInstrument(string symbol, int Period)
		{
			return symbol + ", " + TimeFrameHelper.PeriodToString(Period);
		}

		/// <summary>
		/// A currentScriptIndex of -1 selects the main instrument. An index at or past the end of
		/// additionalInstruments is reset to -1 here, so a stale index falls back to the main
		/// instrument for this call and for later ones. The time frame returned is always the
		/// shared timeFrame.
		/// </summary>
		public void GetActiveInstrument(out Trading.Orders.IInstrument ins, out TimeFrame tf)
		{
			ins = Instrument;
			tf = timeFrame;
			if (currentScriptIndex >= additionalInstruments.Count)
			{
				currentScriptIndex = -1;
			}

			if (currentScriptIndex > -1)
			{
				ins = additionalInstruments[currentScriptIndex].instrument;
				tf = timeFrame;
			}
		}

		public List<OptimizedParameter> OptimizedParameters
		{
			get => optimizedParameters;
			set => optimizedParameters = value;
		}

		public Trading.Orders.IInstrument Instrument
		{
			get => instrument;
			set
			{
				instrument = value;
				// When a time frame exists, setting an instrument also sets the time frame's
				// history type to that instrument's default chart history type. Clearing the
				// instrument leaves the history type as it was.
				if (instrument != null && !TimeFrame.Equals(timeFrame, null))
				{
					timeFrame.HistoryType = Instrument.DefaultChartHistoryType;
				}
			}
		}

		internal List<ITableItem> ResultList
		{
			get { return resultList; }
		}

		internal List<ITableItem> TradeList
		{
			get { return tradeList; }
		}

		internal int ElementCount
		{
			get => elementCount;
			set => elementCount = value;
		}

		/// <summary>
		/// Only the genetic algorithm uses chromosomesCount. Particle swarm and brute force both
		/// report particlesCount.
		/// </summary>
		internal int GetPopulationSize()
		{
			if (optimizationAlgorithm != OptimizationAlgorithm.Genetic)
			{
				return particlesCount;
			}

			return chromosomesCount;
		}

		public int SelectedResultIndex
		{
			get => selectedResultIndex;
			set => selectedResultIndex = value;
		}
		#endregion


		#region Cosntructors
		static BackTestSettings()
		{
			// This English value holds only until the first instance is built, because the
			// instance constructor replaces it with the translated label.
			noneLabel = "don't use";
		}

		/// <summary>
		/// Sets the defaults in a fixed order. The time frame is created before the instrument, so
		/// the Instrument setter can set its history type. editorsPanel is set before
		/// GetDefaultInstrument and callBack run, because both read it. Some fields are set twice,
		/// and the later value is the one that holds: particlesCount ends at 20, not 50.
		/// </summary>
		public BackTestSettings(EditorsPanel panel)
		{
			currentScriptIndex = -1;
			additionalInstruments = new List<ScripItemBackTestingData>();
			balances = new Hashtable();
			rangeStart = Utils.GetLocalNow();
			rangeEnd = Utils.GetLocalNow();
			rangeType = RangeType.TenDay;
			modellingScheme = ModellingScheme.BidAsk;
			maxLossLevel = 100;
			maxRiskLevel = 100;
			sessionTimeInterval = new Interval<TimeSpan>(new TimeSpan(0), new TimeSpan(10, 0, 0, 0));

			// Trades becomes the default trigger mode only when the English text of
			// builder.executionTradesByDefault is exactly "true". Any other text gives BidAsk.
			orderTriggerMode = (Localization2.TranslateIn("builder.executionTradesByDefault", "en") == "true") ? OrderTriggerMode.Trades : OrderTriggerMode.BidAsk;
			cancelDayOrdersTime = new TimeSpan(16, 0, 0);
			useGradient = true;
			useSharing = true;
			useElitism = true;
			optimizeDirection = OptimizeDirection.Maximize;
			cycleLimit = 10;
			localGravityFactor = 1.0;
			partToMove = 1.0;
			inertia = 10.0;
			particlesCount = 50;
			maxVelocity = 2.0;
			globalGravityFactor = 1.0;
			useWalkForward = true;
			isPeriod = new TimeSpan(3, 0, 0, 0, 0);
			osPeriod = new TimeSpan(1, 0, 0, 0, 0);
			inputVarSettings = new List<InputVarDescriptorOptimizatorSettings>();
			timeFrame = new TimeFrame(1, 0);

			editorsPanel = panel;
			if (panel != null)
			{
				// Registers this object as the panel's script module, so the panel and these
				// settings point at each other from here on.
				panel.ScriptModule = this;
			}

			Parameters = new List<OptimizedParameter>();
			constrations = new List<ValueConstration>();
			optimizerItems = new List<OptimizerItem>();
			resultList = new List<ITableItem>();
			tradeList = new List<ITableItem>();

			Trading.Orders.IInstrument defInstr = GetDefaultInstrument();
			if (defInstr != null)
			{
				Instrument = defInstr;
			}
			else
			{
				// This fallback runs when no default instrument was found. It loads the instrument
				// database from the session cache and takes its first entry. Any exception is
				// ignored, so Instrument can remain null after construction.
				try
				{
					InstrumentDatabase c = new InstrumentDatabase(UserSession.Current.GetInstrumentCache());
					c.LoadInstruments(null);
					Instrument = c.Instruments.Count > 0 ? c.Instruments[0] : null;
				}
				catch { }
			}

			rangeType = RangeType.TenDay;
			// Runs a single Range item through callBack. With a panel, ApplyProperties sets
			// rangeEnd to 23:59:59 of the server's today and rangeStart the range's day count
			// earlier. Without a panel callBack does nothing, and both dates stay at the local
			// time of construction.
			PropertyItem rangeProperty = new PropertyItem("Range", (int)rangeType, 3, "property.General");
			callBack(new ArrayList(new PropertyItem[] { rangeProperty }));

			balance = 10000;
			optimizationAlgorithm = OptimizationAlgorithm.Genetic;
			optimizeDirection = OptimizeDirection.Maximize;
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
			maxVelocity = 2.0;
			globalGravityFactor = 1.0;

			// Profit is the only target that is shown, at position 1. After the Reverse below,
			// ExpectedPayoff comes first and Profit last, which is the stored order that
			// ApplyProperties restores when it reads the list back.
			optimizeFields = new List<OptTarget>
			{
				new OptTarget(Target.Profit, true, 1),
				new OptTarget(Target.GrossProfit, false, 0),
				new OptTarget(Target.AverageProfit, false, 0),
				new OptTarget(Target.ProfitFactor, false, 0),
				new OptTarget(Target.RecoveryRatio, false, 0),
				new OptTarget(Target.PayoffRatio, false, 0),
				new OptTarget(Target.SharpeRatio, false, 0),
				new OptTarget(Target.AnnualizedGain, false, 0),
				new OptTarget(Target.RelDrawDown, false, 0),
				new OptTarget(Target.MaxDrawDown, false, 0),
				new OptTarget(Target.Trades, false, 0),
				new OptTarget(Target.WinLossRatio, false, 0),
				new OptTarget(Target.ExpectedPayoff, false, 0),
			};
			optimizeFields.Reverse();

			noneLabel = Localization2.Translate("builder.properties.PropNone");
		}

		/// <summary>
		/// Starts from the default instrument description, or from the panel's symbol when the
		/// panel has one. It returns null when there is no application context. If the cache has no
		/// match, it takes the first of all cached instruments. Any exception is logged and gives
		/// null. Because the method is virtual and called from the constructor, an override runs
		/// before the derived class's own constructor body.
		/// </summary>
		protected virtual Trading.Orders.IInstrument GetDefaultInstrument()
		{
			try
			{
				InstrumentDescription def = InstrumentDescription.DefaultInstrumentDescription;
				if (editorsPanel != null && editorsPanel.Symbol != null)
				{
					def = editorsPanel.Symbol;
				}
				if (Charting.AppContext.Instance == null)
				{
					return null;
				}
				Trading.Orders.IInstrument gaib = UserSession.Current.GetInstrumentCache().FindInstrument(def);
				if (gaib == null)
				{
					List<Trading.Orders.IInstrument> list = UserSession.Current.GetInstrumentCache().GetAllInstruments(); // the cache's instruments in its sort order
					if (list != null && list.Count > 0)
					{
						gaib = list[0];
					}
				}
				return gaib;
			}
			catch (Exception x)
			{
				Utils.LogException(x);
				return null;
			}
		}
		#endregion

		/// <summary>
		/// Swaps Instrument for the cache's own object with the same description, which also resets
		/// the time frame's history type through the setter. If the cache has no such instrument,
		/// the thrown exception is logged and Instrument is left unchanged.
		/// </summary>
		private void ValidateInstrument()
		{
			try
			{
				if (Instrument == null) return;

				Trading.Orders.IInstrument dbi = UserSession.Current.GetInstrumentCache().FindInstrument(Instrument.InstrumentDescription);
				if (dbi == null) throw new InvalidOperationException();

				if (Instrument != dbi)
				{
					Instrument = dbi;
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Rebuilds optimizedParameters to match Parameters by Address. For example, Parameters [a,
		/// b] with optimized [b, c] becomes [b, c, a'] after new entries are added, [b, a'] after c
		/// is removed, and [a', b] after the reorder. Any exception is logged, and the list stays
		/// as far as it got.
		/// </summary>
		public void SyncParameters()
		{
			try
			{
				if (Parameters == null)
				{
					return;
				}

				if (optimizedParameters == null)
				{
					optimizedParameters = new List<OptimizedParameter>();
				}

				for (int i = 0; i < Parameters.Count; i++)
				{
					OptimizedParameter curP = Parameters[i];
					OptimizedParameter curPr = null;
					for (int o = 0; o < optimizedParameters.Count; o++)
					{
						if (curP.Address == optimizedParameters[o].Address)
						{
							curPr = optimizedParameters[o];
							break;
						}
					}

					bool isNewType = false;
					if (curPr != null)
					{
						isNewType = curP.DataType != curPr.DataType;
					}

					// A new copy is made when the Address is missing or its data type changed. The
					// copy is appended before the old entry is removed, and the final reorder puts
					// it back in input order.
					if (curPr == null || isNewType)
					{
						OptimizedParameter newPr = new OptimizedParameter(
							curP.Address,
							curP.Comment,
							curP.DataType,
							curP.OrderNumber,
							curP.Value);
						newPr.Min = curP.Min;
						newPr.Max = curP.Max;
						newPr.Increment = curP.Increment;
						newPr.DecimalPlaces = curP.DecimalPlaces;
						newPr.ChoiceValues = curP.ChoiceValues;
						newPr.ChoiceKeys = curP.ChoiceKeys;
						optimizedParameters.Add(newPr);
						if (curPr != null)
						{
							optimizedParameters.Remove(curPr);
						}
					}
					else
					{
						// An existing entry gets fresh bounds, step, decimals and choices but
						// keeps its own Value. Only newly created copies take the input's current
						// Value.
						curPr.Min = curP.Min;
						curPr.Max = curP.Max;
						curPr.Increment = curP.Increment;
						curPr.DecimalPlaces = curP.DecimalPlaces;
						curPr.ChoiceValues = curP.ChoiceValues;
						curPr.ChoiceKeys = curP.ChoiceKeys;
					}
				}

				List<OptimizedParameter> toRemove = new List<OptimizedParameter>();
				for (int i = 0; i < optimizedParameters.Count; i++)
				{
					var curProp = optimizedParameters[i];
					bool find = false;
					for (int o = 0; o < Parameters.Count; o++)
					{
						if (curProp.Address == Parameters[o].Address)
						{
							find = true;
							break;
						}
					}

					if (!find)
					{
						toRemove.Add(curProp);
					}
				}

				for (int i = 0; i < toRemove.Count; i++)
				{
					optimizedParameters.Remove(toRemove[i]);
				}

				// Find gives the first entry with each Address, so two inputs that share an
				// Address both map to the same object in the reordered list.
				List<OptimizedParameter> orderedList = new List<OptimizedParameter>();

				foreach (OptimizedParameter item in Parameters)
				{
					orderedList.Add(optimizedParameters.Find(x => x.Address == item.Address));
				}

				optimizedParameters.Clear();
				optimizedParameters.AddRange(orderedList);
			}
			catch (Exception x)
			{
				Utils.LogException(x);
			}
		}

		/// <summary>
		/// Does the same for the optimizer ranges in inputVarSettings, matched by Name against each
		/// input's Address. The list is recreated when it is null, which also covers a failed
		/// deserialization in ApplyProperties that left it null.
		/// </summary>
		public void SyncOptimizationSettings()
		{
			try
			{
				if (Parameters == null)
				{
					return;
				}

				if (inputVarSettings == null)
				{
					inputVarSettings = new List<InputVarDescriptorOptimizatorSettings>();
				}

				for (int i = 0; i < Parameters.Count; i++)
				{
					OptimizedParameter curP = Parameters[i];
					InputVarDescriptorOptimizatorSettings curPr = null;
					for (int o = 0; o < inputVarSettings.Count; o++)
					{
						if (curP.Address == inputVarSettings[o].Name)
						{
							curPr = inputVarSettings[o];
							break;
						}
					}

					bool isNewType = false;
					if (curPr != null)
					{
						isNewType = curP.DataType != curPr.DataType;
					}

					if (curPr == null || isNewType)
					{
						InputVarDescriptorOptimizatorSettings newPr = new InputVarDescriptorOptimizatorSettings();
						newPr.Name = curP.Address;
						// New ranges are narrowed so the optimizer gets finite bounds. An input
						// spanning int.MinValue to int.MaxValue starts at 0 to 100, and one
						// spanning -5e9 to 5e9 is cut to -1e9 to 1e9.
						double min = curP.Min;
						if (min == int.MinValue)
							min = 0;
						else if (min < -1000000000)
							min = -1000000000;
						newPr.Min = min;
						double max = curP.Max;
						if (max == int.MaxValue) max = 100;
						else if (max > 1000000000) max = 1000000000;
						newPr.Max = max;
						newPr.DataType = curP.DataType;
						newPr.Precision = curP.DecimalPlaces;
						inputVarSettings.Add(newPr);
						if (curPr != null)
						{
							inputVarSettings.Remove(curPr);
						}
					}
					else
					{
						// An existing range keeps its bounds while they stay inside the input's
						// current Min and Max. For inputs 10 to 20, a stored Min of 5 becomes 10
						// and a stored Max of 50 becomes 20. These use the input's bounds as
						// given, without the clamping applied to new ranges.
						if (curPr.Min < curP.Min || curPr.Min > curP.Max)
						{
							curPr.Min = curP.Min;
						}

						if (curPr.Max < curP.Min || curPr.Max > curP.Max)
						{
							curPr.Max = curP.Max;
						}
					}
				}

				List<InputVarDescriptorOptimizatorSettings> toRemove = new List<InputVarDescriptorOptimizatorSettings>();
				for (int i = 0; i < inputVarSettings.Count; i++)
				{
					var curProp = inputVarSettings[i];
					bool find = false;
					for (int o = 0; o < Parameters.Count; o++)
					{
						if (curProp.Name == Parameters[o].Address)
						{
							find = true;
							break;
						}
					}

					if (!find)
					{
						toRemove.Add(curProp);
					}
				}

				for (int i = 0; i < toRemove.Count; i++)
				{
					inputVarSettings.Remove(toRemove[i]);
				}

				List<InputVarDescriptorOptimizatorSettings> _optimizationInputVarSettings = new List<InputVarDescriptorOptimizatorSettings>();

				foreach (OptimizedParameter item in Parameters)
				{
					_optimizationInputVarSettings.Add(inputVarSettings.Find(x => x.Name == item.Address));
				}

				inputVarSettings.Clear();
				inputVarSettings.AddRange(_optimizationInputVarSettings);
			}
			catch (Exception x)
			{
				Utils.LogException(x);
			}
		}

		/// <summary>
		/// Returns the period strings from TimeFrameHelper. When period is 0 or more, noneLabel
		/// comes first. Any exception is logged and gives null.
		/// </summary>
		private string[] GetPeriodOptions(int period)
		{
			try
			{
				List<string> list = new List<string>();
				string[] array = TimeFrameHelper.GetPeriodStrings();

				if (period >= 0)
					list.Add(noneLabel);

				for (int i = 0; i < array.Length; i++)
					list.Add(array[i]);

				return list.ToArray();
			}
			catch (Exception x) {
				Utils.LogException(x);
				return null;
			}
		}

		private string[] EnumToStrings(Enum val)
		{
			// Returns null for a null value or on any exception, which is logged.
			try { 
			string[] ret = null;
			if (val != null)
			{
				Type type = val.GetType();
				List<string> list = new List<string>();
				// Walks the enum's integer values from 0 upward and stops at the first one with no
				// defined name, since ToString then gives just the number. Only names for 0, 1, 2
				// and so on up to the first gap are listed.
				for (int i = 0; i < Int32.MaxValue; i++)
				{
					object t = Enum.ToObject(type, i);
					if (t.ToString() == i.ToString())
					{
						break;
					}

					// Modelling schemes are listed by their display labels, and the Business
					// scheme is left out unless Utils.IsShareHolder is true.
					if (val is ModellingScheme)
					{
						ModellingScheme modShema = (ModellingScheme)i;

						//показуем business моделювання лише на акціонерах
						if (modShema != ModellingScheme.Business || Utils.IsShareHolder())
						{
							list.Add(BuilderSettings.PeriodToLabel(modShema));
						}
					}
					else
					{
						list.Add(t.ToString());
					}
				}
				ret = list.ToArray();
			}
			return ret;
			}catch(Exception x){
				Utils.LogException(x);
				return null;
			}
		}

		#region IExpandableEntity

		public ArrayList Properties
		{
			get
			{
				// Without a panel this goes through BuilderManager.Instance; when that is null the
				// module is null and BuildProperties returns an empty list.
				if (editorsPanel == null)
				{
					// Settings with no editor tab (the builder runs a compiled module): those of the module under test.
					return BuildProperties(BuilderManager.Instance?.Tester.TestedModule);
				}

				ScriptProject curModuleInScript = editorsPanel.CurrentModule;
				return BuildProperties(curModuleInScript);
			}
		}

		/// <summary>
		/// Returns null when the panel has no current module, or for a group other than the four
		/// handled here. The general and input groups do not depend on the project type.
		/// </summary>
		public ArrayList GetPropertiesByType(PropertyGroup type)
		{
			if (editorsPanel?.CurrentModule != null)
			{
				ProjectType projectType = editorsPanel.CurrentModule.ModuleType;
				switch (type)
				{
					case PropertyGroup.General:
						{
							return GeneralProperties;
						}
					case PropertyGroup.Model:
						{
							return GetModelProperties(projectType);
						}
					case PropertyGroup.Optimization:
						{
							return GetOptimizationProperties(projectType);
						}
					case PropertyGroup.Input:
						{
							return InputProperties;
						}
				}
			}

			return null;
		}

		private ArrayList GeneralProperties
		{
			get
			{
				// Builds a new list on each read, so callers can add to or change it without
				// affecting later reads.
				ArrayList list = new ArrayList();

				// Runs before the Symbol item is built, so the grid shows the cache's current
				// object for the instrument.
				ValidateInstrument();
				// When Instrument is null the Symbol entry carries a null value.
				PropertyItem prop = new PropertyItem("Symbol", Instrument?.InstrumentDescription, 55, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.Symbol");
				prop.Description = Localization2.Translate("builder.panel.properties.Symbol.Info");
				// OrderTriggerMode depends on Symbol. When the symbol changes, the grid can call
				// UpdateOrderTriggerModes, which is the trigger-mode item's IsReadOnlyMethod, to
				// narrow the trigger choices.
				prop.DependentNames = new List<string> { "OrderTriggerMode" };
				prop.SortIndex = 100;
				prop.SetParentCategory("3_back_set");
				list.Add(prop);

				prop = new PropertyItem("TFInfo", timeFrame, 175, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.Time Frame");
				prop.Description = Localization2.Translate("builder.panel.properties.Time Frame.Info");
				prop.ArgAsObject = new object[] { false };
				prop.SortIndex = 110;
				prop.SetParentCategory("3_back_set");
				list.Add(prop);

				prop = new PropertyItem("Range", (int)rangeType, 185, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.Range");
				prop.Description = Localization2.Translate("builder.panel.properties.Range.Info");
				prop.SortIndex = 115;
				prop.SetParentCategory("3_back_set");
				prop.DependentNames = new List<string> { "RangeTime" };
				prop.EditorKind = EditorKind.Standart;
				prop.ArgAsObject = new object[]
				{
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.Day"),
						(int)RangeType.Day
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.ThreeDay"),
						(int)RangeType.ThreeDay
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.FiveDay"),
						(int)RangeType.FiveDay
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.TenDay"),
						(int)RangeType.TenDay
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.FifteenDay"),
						(int)RangeType.FifteenDay
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.TwentyDay"),
						(int)RangeType.TwentyDay
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.Month"),
						(int)RangeType.Month
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.TwoMonth"),
						(int)RangeType.TwoMonth
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.ThreeMonth"),
						(int)RangeType.ThreeMonth
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.SixMonth"),
						(int)RangeType.SixMonth
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.Year"),
						(int)RangeType.Year
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.FiveYear"),
						(int)RangeType.FiveYear
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.TenYear"),
						(int)RangeType.TenYear
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.RangeRunning.Custom"),
						(int)RangeType.Custom
					),
				};
				list.Add(prop);

				prop = new PropertyItem("RangeTime", new Tuple<DateTime, DateTime>(rangeStart, rangeEnd), 227, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.RangeTime");
				prop.SortIndex = 120;
				prop.SetParentCategory("3_back_set");
				// The custom date range is shown only for the Custom range choice, and it is
				// editable only while the stored rangeType is Custom.
				prop.DisplayCondition = (int)RangeType.Custom;
				prop.IsEnabledFlag = rangeType == RangeType.Custom;
				prop.ArgAsObject = new object[] { com.TalnoNor.Trading.controls.AdvancedStyle.DateTimePickerType.DateTime };
				list.Add(prop);

				return list;
			}
		}

		private ArrayList GetModelProperties(ProjectType type)
		{
			// The model group includes the general items because it starts from a fresh
			// GeneralProperties list. An indicator gets only those general items.
			ArrayList list = GeneralProperties;

			if (type != ProjectType.Indicator)
			{
				// The grid edits a copy of the additional-data list. The field changes only when
				// ApplyProperties assigns the edited list.
				PropertyItem prop = new PropertyItem("Additional Data", new List<ScripItemBackTestingData>(additionalInstruments), 176, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.Additional Data");
				prop.Description = Localization2.Translate("builder.panel.properties.Additional Data.Info");
				prop.SortIndex = 105;
				list.Add(prop);

				prop = new PropertyItem("Balance, USD", balance, 1, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.Balance");
				prop.Description = Localization2.Translate("builder.panel.properties.Balance.Info");
				prop.SortIndex = 130;
				prop.MinValue = 1;
				prop.MaxValue = 999999999999;
				prop.DecimalPlaces = 2;
				prop.Increment = 0.01;
				// Balance and Balances are set so that only one is editable: the single balance
				// when multiAsset is off, the per-asset table when it is on. The table is passed
				// as the field itself, not a copy.
				prop.IsEnabledFlag = !multiAsset;
				list.Add(prop);

				prop = new PropertyItem("Balances", balances, 192, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.Assets balance");
				prop.SortIndex = 140;
				prop.IsEnabledFlag = multiAsset;
				list.Add(prop);

				prop = new PropertyItem("Modelling shema", BuilderSettings.PeriodToLabel(modellingScheme), 27, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.Modelling scheme");
				prop.Description = Localization2.Translate("builder.panel.properties.Modelling scheme.Info");
				prop.SortIndex = 150;
				prop.SetStringArray(EnumToStrings(modellingScheme));
				list.Add(prop);

				// The latency is shown as whole milliseconds, and ApplyProperties reads it back as
				// an int millisecond count.
				prop = new PropertyItem("Latency", (int)latency.TotalMilliseconds, 0, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.Latency");
				prop.Description = Localization2.Translate("builder.panel.properties.Latency.Info");
				prop.SortIndex = 160;
				prop.MinValue = 0;
				prop.MaxValue = 999999999;
				list.Add(prop);

				prop = new PropertyItem("SessionTimeInterval", new Tuple<bool, Interval<TimeSpan>>(onlyMainSession, sessionTimeInterval), 216, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.OnlyMainSession");
				prop.Description = Localization2.Translate("builder.panel.properties.OnlyMainSession.Info");
				prop.SortIndex = 170;
				list.Add(prop);

				prop = new PropertyItem("OrderTriggerMode", (int)orderTriggerMode, 185, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.OrderTriggerMode");
				prop.Description = Localization2.Translate("builder.panel.properties.OrderTriggerMode.Info");

				// The grid calls this delegate with the Symbol item and this trigger-mode item, so
				// the offered modes follow the chosen instrument.
				prop.IsReadOnlyMethod = UpdateOrderTriggerModes;

				prop.SortIndex = 180;
				prop.ArgAsObject = new object[]
				{
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.OrderTriggerMode.BidAsk"),
						(int)OrderTriggerMode.BidAsk
					),
					new Utils.ComboItem(
						Localization2.Translate("builder.panel.properties.OrderTriggerMode.Trades"),
						(int)OrderTriggerMode.Trades
					),
				};
				list.Add(prop);
				//Вираховуємо різницю в часі між серверним і локальним
				DateTime t = Utils.ServerTime;
				// The stored cancel time is held in server terms (from the server's today,
				// Utils.GetNow) and shown as the user's time (SessionSettings.ToLocalTime; the written
				// clock's ConvertToServer, whose result the code names localTime). ApplyProperties
				// converts the edited value back with ToServerTime, so both conversions must use the
				// same session settings and cache or the time drifts on each edit.
				DateTime localTime = Charting.AppContext.Instance.GetSettings().ToLocalTime(new DateTime(t.Year, t.Month, t.Day, cancelDayOrdersTime.Hours, cancelDayOrdersTime.Minutes, cancelDayOrdersTime.Seconds), UserSession.Current.DCache);
				// The time is passed as a double count of ticks. For example, 16:00 is 16 × 3600 ×
				// 10,000,000 = 576,000,000,000 ticks. The date part is dropped, so only the time
				// of day reaches the grid.
				prop = new PropertyItem("CancelDayOrdersTime", (double)new TimeSpan(localTime.Hour, localTime.Minute, localTime.Second).Ticks, 8, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.CancelDayOrdersTime");
				prop.Description = Localization2.Translate("builder.panel.properties.CancelDayOrdersTime.Info");
				prop.SortIndex = 190;
				list.Add(prop);

				prop = new PropertyItem("MultiAsset", multiAsset, 4, "property.hidden");
				prop.SortIndex = 240;
				list.Add(prop);
			}

			// Puts every model item, including the general ones copied in above, under the
			// back-test category.
			for (int i = 0; i < list.Count; i++)
			{
				((PropertyItem)list[i]).SetParentCategory("3_back_set");
			}

			return list;
		}

		private ArrayList GetOptimizationProperties(ProjectType type)
		{
			ArrayList list = new ArrayList();

			// Returns an empty list for indicators, and also when the parameter optimizer is not
			// available and the build mode is not Pro.
			if (type != ProjectType.Indicator)
			{
				if (Utils.IsParameterOptimizerAvailable || (Charting.AppContext.Instance != null && Charting.AppContext.Instance.BuildMode == BuildMode.Pro))
				{
					PropertyItem prop = new PropertyItem("OptAlgoType", (int)optimizationAlgorithm, 185, "property.General");
					prop.Caption = Localization2.Translate("builder.panel.properties.Type");
					prop.SortIndex = 300;
					prop.ArgAsObject = new object[]
					{
						new Utils.ComboItem(
							Localization2.Translate("builder.panel.properties.Type.GeneticAlgorythm"),
							(int)OptimizationAlgorithm.Genetic
						),
						new Utils.ComboItem(
							Localization2.Translate("builder.panel.properties.Type.ParticalSwarm"),
							(int)OptimizationAlgorithm.ParticleSwarm
						),
						new Utils.ComboItem(
							Localization2.Translate("builder.panel.properties.Type.BruteForce"),
							(int)OptimizationAlgorithm.BruteForce
						),
					};
					list.Add(prop);


					if (optimizeFields != null && optimizeFields.Count != 0)
					{
						string strOptimizeFields = "";
						if (optimizeFields != null)
						{
							foreach (OptTarget optField in optimizeFields)
							{
								// Each target is written as show;target;position, with entries
								// joined by "|" and the trailing "|" trimmed. The first entry of
								// the default list is 0;ExpectedPayoff;0. ApplyProperties splits
								// this same format.
								strOptimizeFields += string.Format("{0};{1};{2}|", (optField.show ? "1" : "0"), optField.target.ToString(), optField.position);
							}
							strOptimizeFields = strOptimizeFields.TrimEnd('|');
						}

						prop = new PropertyItem("OptTargetList", strOptimizeFields, 3, "property.hidden");
						prop.Caption = "OptTargetList";
						prop.SortIndex = 310;
						prop.Value = strOptimizeFields;
						list.Add(prop);
					}

					// Brute force has no cycle limit, so the item is added only for the iterative
					// algorithms.
					if (optimizationAlgorithm != OptimizationAlgorithm.BruteForce)
					{
						prop = new PropertyItem("CycleLimit", cycleLimit, 0, "property.General");
						prop.Caption = Localization2.Translate("builder.panel.properties.CycleLimit");
						prop.MinValue = 1;
						prop.SortIndex = 320;
						list.Add(prop);
					}


					// The algorithm settings come from GetOptimizationParameters under the same
					// names ApplyProperties looks for. They are numbered from SortIndex 400 in the
					// order ToProperties returns them. The probabilities and the swarm's part to
					// move are limited to 0–1, and the population counts to 1–10000.
					ArrayList localList = OptimizerHelper.ToProperties(GetOptimizationParameters(), "");

					for (int i = 0; i < localList.Count; i++)
					{
						prop = (PropertyItem)localList[i];
						prop.SortIndex = 400 + i;
						if (prop.Name == "Optimize")
						{
							prop.ArgAsObject = new object[]
							{
								new Utils.ComboItem(
									Localization2.Translate("builder.panel.properties.Optimize.Maximize"),
										(int)OptimizeDirection.Maximize
									),
								new Utils.ComboItem(
									Localization2.Translate("builder.panel.properties.Optimize.Minimize"),
										(int)OptimizeDirection.Minimize
									),
							};
						}
						else if (prop.Name == "Crossover probability" ||
							prop.Name == "Mutation probability" || prop.Name == "Part to move")
						{
							prop.MinValue = 0;
							prop.MaxValue = 1;
						}
						else if (prop.Name == "Chromosomes count" || prop.Name == "Particles count")
						{
							prop.MinValue = 1;
							prop.MaxValue = 10000;
						}
					}

					list.AddRange(localList);

					for (int i = 0; i < list.Count; i++)
					{
						((PropertyItem)list[i]).SetParentCategory("4_opt_setup");
					}
				}
			}

			return list;
		}

		private ArrayList InputProperties
		{
			get
			{
				// Returns an empty list, not null, when there are no optimized inputs. The grid
				// items are built from the optimized copies, not from Parameters.
				ArrayList retList = new ArrayList();
				if (optimizedParameters != null && OptimizedParameters.Count > 0)
				{
					retList = PropertyHelper.ToPropertyList(OptimizedParameters);
					for (int i = 0; i < retList.Count; i++)
					{
						((PropertyItem)retList[i]).SetParentCategory("2_input");
					}
				}

				return retList;
			}
		}

		/// <summary>
		/// Edits are applied to the panel's project module. Without a panel, the edited items are
		/// ignored.
		/// </summary>
		public void callBack(ArrayList properties)
		{
			if (editorsPanel == null)
			{
				return;
			}
			ApplyProperties(editorsPanel.ProjectModule, properties);
		}

		/// <summary>
		/// Returns an empty list for a null module. The order is: tech and author info, the input
		/// items, the hidden LastJalvarexMode item, the model and optimizer groups, then hidden
		/// serialized ranges and constraints, and walk-forward periods for the Pro performance
		/// type. Any exception is logged, and the items built so far are returned.
		/// </summary>
		public ArrayList BuildProperties(IProjectInfo projModule)
		{
			ArrayList list = new ArrayList();
			try
			{
				if (projModule == null)
					return list;

				PropertyItem prop = null;

				ArrayList tmpProps = new ArrayList();
				prop = new PropertyItem("Name", projModule.Name, 3, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.Name");
				prop.Group = "1.Tech info";
				prop.SortIndex = 10;
				tmpProps.Add(prop);

				string path = BuilderSettings.ShortenPath(projModule.FileName ?? String.Empty, 75);
				prop = new PropertyItem("Path", path, 3, "property.General");
				prop.Caption = Localization2.Translate("builder.panel.properties.Path");
				prop.Group = "1.Tech info";
				prop.SortIndex = 20;
				tmpProps.Add(prop);

				if (projModule is ScriptProject)
				{
					prop = new PropertyItem("Language", ((ScriptProject)projModule).ModuleLanguage.ToString(), 3, "property.General");
					prop.Caption = Localization2.Translate("builder.panel.properties.Language");
					prop.Group = "1.Tech info";
					prop.SortIndex = 30;
					tmpProps.Add(prop);
				}

				if (projModule is ScriptProject)
				{
					// The type the module is built as: a macro module shows Macros whatever its project
					// type (the program's type override, as ProjectModule.GetOutputDirectoryPath uses
					// it; the written IsExpert()/Expert is a type the program does not have).
					prop = new PropertyItem("Type", ((ScriptProject)projModule).IsMacro ? ProjectType.Macros.ToString() : projModule.ModuleType.ToString(), 3, "property.General");
					prop.Caption = Localization2.Translate("builder.panel.properties.Type");
					prop.Group = "1.Tech info";
					prop.SortIndex = 40;
					tmpProps.Add(prop);
				}

				ArrayList author = BuilderManager.BuildModuleProperties(projModule, "2.Author info");
				if (author != null)
					tmpProps.AddRange(author);

				for (int i = 0; i < tmpProps.Count; i++)
				{
					((PropertyItem)tmpProps[i]).SetParentCategory("1_info");
				}

				// Input items are added after the info items have been given the 1_info category,
				// so they keep their own 2_input category.
				ArrayList tmp = InputProperties;
				if (tmp != null)
					tmpProps.AddRange(tmp);
				list.AddRange(tmpProps);

				prop = new PropertyItem("LastJalvarexMode", (int)lastMode, 0, "property.hidden");
				list.Add(prop);

				// (The written code returned here for signal packs, which show only the info and
				// input properties; the program has no signal-pack project type, so every module
				// goes on to the model and optimizer settings.)

				list.AddRange(GetModelProperties(projModule.ModuleType));
				list.AddRange(GetOptimizationProperties(projModule.ModuleType));

				if (projModule.ModuleType != ProjectType.Indicator)
				{
					if (Utils.IsParameterOptimizerAvailable || (Charting.AppContext.Instance != null && Charting.AppContext.Instance.BuildMode == BuildMode.Pro))
					{
						// The ranges and constraints travel as serialized strings in hidden items.
						// ApplyProperties deserializes them under the same names.
						if (inputVarSettings != null && inputVarSettings.Count > 0)
						{
							list.Add(new PropertyItem("inputVarOptimizationsSettinsgs", ObjectSerializer.Serialize(inputVarSettings), 3, "property.hidden"));
						}

						if (constrations != null && constrations.Count > 0)
						{
							list.Add(new PropertyItem("constrations", ObjectSerializer.Serialize(constrations), 3, "property.hidden"));
						}

						if (Charting.AppContext.Instance != null && Charting.AppContext.Instance.PerformanceType == FilePerformanceType.Pro)
						{
							ArrayList ISkoPro = new ArrayList();

							// The walk-forward periods are shown as whole days. For example, the
							// default three-day in-sample period shows as 3, and the edited value
							// is read back as days.
							prop = new PropertyItem("ISPeriod", (int)isPeriod.TotalDays, 0, "property.General");
							prop.Caption = Localization2.Translate("builder.panel.properties.IS period (days)");
							prop.MinValue = 1;
							prop.MaxValue = 1000;
							prop.SortIndex = 340;
							prop.Group = "1.Data range";
							ISkoPro.Add(prop);

							prop = new PropertyItem("OSPeriod", (int)osPeriod.TotalDays, 0, "property.General");
							prop.Caption = Localization2.Translate("builder.panel.properties.OS period (days)");
							prop.MinValue = 1;
							prop.MaxValue = 1000;
							prop.SortIndex = 350;
							prop.Group = "1.Data range";
							ISkoPro.Add(prop);

							for (int i = 0; i < ISkoPro.Count; i++)
							{
								((PropertyItem)ISkoPro[i]).SetParentCategory("5_wf_setup");
							}

							list.AddRange(ISkoPro);
						}
					}
				}
			}
			catch (Exception x) { Utils.LogException(x); }
			return list;
		}

		/// <summary>
		/// Пользователь устанавливает параметры тут. Вне зависимости от формы
		/// </summary>
		/// <param name="projModule">куда сохраняется объект</param>
		/// <param name="properties">из какого массива данные взять</param>
		public void ApplyProperties(IProjectInfo projModule, ArrayList properties)
		{
			try
			{
				// Each setting is looked up by name, and a name missing from the list leaves its
				// field unchanged. This lets a partial list, such as the constructor's single
				// Range item, update only that field. needRefresh records whether the chart must
				// be redrawn for symbol, range, additional data or time frame changes.
				bool needRefresh = false;
				PropertyItem prop = null;

				// The grid names each input by its name. Values are converted back by the editor
				// data type: 27 is a list (an unknown name maps to the first value), 55 is an
				// instrument (resolved through the cache), and 8 is a time value held as a double
				// of ticks.
				if (optimizedParameters != null)
				{
					for (int j = 0; j < optimizedParameters.Count; j++)
					{
						OptimizedParameter varInput = optimizedParameters[j];

						string varName = PropertyHelper.GetInputPrefix(varInput);

						prop = PropertyItem.Find(properties, varName);
						if (prop != null)
						{
							// The grid gives integer inputs back as doubles, and the cast cuts off
							// the fraction, so 3.9 becomes 3.
							if (varInput.DataType == ScriptDataTypes.Int && prop.Value is double)
							{
								varInput.Value = (int)(double)prop.Value;
							}
							else if (prop.GetDataType() == 27 && varInput.ChoiceValues != null && varInput.ChoiceValues.Count > 0)
							{
								// The chosen key's position in ChoiceKeys selects the value at the
								// same position in ChoiceValues. For example, keys [A, B] and
								// values [10, 20] map B to 20.
								var index = varInput.ChoiceKeys.IndexOf(prop.Value);
								index = index == -1 ? 0 : index;

								varInput.Value = varInput.ChoiceValues[index];
							}
							else if (prop.GetDataType() == 55)
							{
								if (prop.Value == null)
								{
									varInput.Value = null;
								}
								else
								{
									Trading.Orders.IInstrument instrumentValue = UserSession.Current.GetInstrumentCache().FindInstrument(prop.Value as InstrumentDescription);
									varInput.Value = PropertyHelper.GetValueByType(prop.GetDataType(), instrumentValue);
								}
							}
							else if (prop.GetDataType() == 8)
							{
								if (prop.Value is double)
								{
									varInput.Value = new TimeSpan((long)(double)prop.Value);
								}
								else
								{
									varInput.Value = prop.Value;
								}
							}
							else
							{
								varInput.Value = prop.Value;
							}
						}
					}
				}


				try
				{
					prop = PropertyItem.Find(properties, "inputVarOptimizationsSettinsgs");

					if (prop != null && prop.Value != null)
					{
						// The "as" cast sets the list to null when the text does not deserialize
						// to this list type. SyncOptimizationSettings later recreates a null list.
						inputVarSettings = ObjectSerializer.Deserialize((prop.Value).ToString()) as List<InputVarDescriptorOptimizatorSettings>;
					}

				}
				catch(Exception x)
				{
					Utils.LogException(x);
				}

				try
				{
					prop = PropertyItem.Find(properties, "constrations");

					if (prop != null && prop.Value != null)
					{
						constrations = ObjectSerializer.Deserialize((prop.Value).ToString()) as List<ValueConstration>;
					}
				}
				catch (Exception x)
				{
					Utils.LogException(x);
				}

				// The module is saved only when BuilderManager reports that module properties were
				// loaded and the module is a script project with unsaved changes.
				if (BuilderManager.LoadModuleProperties(projModule, properties))
				{
					ScriptProject scriptProject = projModule as ScriptProject;
					if (scriptProject != null && scriptProject.IsChanged)
					{
						scriptProject.Save();
					}
				}

				prop = PropertyItem.Find(properties, "Symbol");
				if (prop != null)
				{
					if (prop.Value == null)
					{
						Instrument = null;
					}
					else
					{
						// An empty symbol, or one the cache cannot resolve, falls back to
						// GetDefaultInstrument below, so Instrument is null only when no default
						// can be found.
						Instrument = UserSession.Current.GetInstrumentCache().FindInstrument(prop.Value as InstrumentDescription);
					}

					if (Instrument == null)
					{
						Instrument = GetDefaultInstrument();
					}
					needRefresh = true;
				}

				prop = PropertyItem.Find(properties, "Range");
				if (prop != null && prop.Value != null)
				{
					try
					{
						// Any preset range moves the window to end at 23:59:59 of the server's
						// today, starting that range's day count earlier. A value that fails to
						// convert is ignored, but a refresh is still requested.
						rangeType = (RangeType)Convert.ToInt32(prop.Value);

						if (rangeType != RangeType.Custom)
						{
							rangeEnd = new DateTime(Utils.ServerTime.Year, Utils.ServerTime.Month, Utils.ServerTime.Day, 23, 59, 59);
							rangeStart = rangeEnd.AddDays(-BuilderSettings.RangeToDays(rangeType));
						}
					}
					catch (Exception)
					{
					}
					needRefresh = true;
				}

				// This runs after Range, so a Custom choice made in the same edit is the one that
				// decides whether RangeTime is read.
				if (rangeType == RangeType.Custom)
				{
					prop = PropertyItem.Find(properties, "RangeTime");
					Tuple<DateTime, DateTime> tup = prop != null ? prop.Value as Tuple<DateTime, DateTime> : null;
					if (tup != null)
					{
						var dt = tup.Item1;
						// The date and time parts are kept as given and only labelled as UTC,
						// without any time-zone conversion. Milliseconds are dropped.
						rangeStart = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, DateTimeKind.Utc);
						var dt2 = tup.Item2;
						rangeEnd = new DateTime(dt2.Year, dt2.Month, dt2.Day, dt2.Hour, dt2.Minute, dt2.Second, DateTimeKind.Utc);
					}
				}

				prop = PropertyItem.Find(properties, "Modelling shema");
				if (prop != null && prop.Value != null)
				{
					try
					{
						modellingScheme = BuilderSettings.ParsePeriod(prop.Value.ToString());
					}
					catch (Exception)
					{
					}
				}

				prop = PropertyItem.Find(properties, "Balance, USD");
				if (prop != null && prop.Value is double)
				{
					balance = (double)prop.Value;
				}
				prop = PropertyItem.Find(properties, "Maximum loss level, %");
				if (prop != null && prop.Value != null)
				{
					maxLossLevel = Convert.ToInt32(prop.Value);
				}

				prop = PropertyItem.Find(properties, "Latency");
				if (prop != null)
				{
					// The unboxing needs an int value. If it fails, the outer handler logs the
					// error, and every setting after this one is left unapplied.
					latency = new TimeSpan(0, 0, 0, 0, (int)prop.Value);
				}

				prop = PropertyItem.Find(properties, "SessionTimeInterval");
				if (prop != null)
				{
					Tuple<bool, Interval<TimeSpan>> SessionTimeInterval = prop.Value as Tuple<bool, Interval<TimeSpan>>;

					if (SessionTimeInterval != null)
					{
						onlyMainSession = SessionTimeInterval.Item1;
						sessionTimeInterval = SessionTimeInterval.Item2;
					}
				}

				prop = PropertyItem.Find(properties, "OrderTriggerMode");
				if (prop != null && prop.Value != null)
				{
					orderTriggerMode = (OrderTriggerMode)Convert.ToInt32(prop.Value);
				}

				prop = PropertyItem.Find(properties, "CancelDayOrdersTime");
				if (prop != null && prop.Value != null)
				{
					// Accepts either a TimeSpan or the double tick count produced by
					// GetModelProperties. The time is placed on the local today before converting,
					// and only the resulting time of day is stored.
					TimeSpan localT = (prop.Value is TimeSpan ? (TimeSpan)prop.Value : new TimeSpan((long)(double)prop.Value));
					DateTime tmpDT = Utils.GetLocalNow();
					// The user's time back to server terms (SessionSettings.ToServerTime, with the
					// written clock's ConvertToLocal(..., false) flag as its third argument).
					DateTime serverTime = Charting.AppContext.Instance.GetSettings().ToServerTime(new DateTime(tmpDT.Year, tmpDT.Month, tmpDT.Day, localT.Hours, localT.Minutes, localT.Seconds), UserSession.Current.DCache, false);
					cancelDayOrdersTime = new TimeSpan(serverTime.Hour, serverTime.Minute, serverTime.Second);
				}

				prop = PropertyItem.Find(properties, "OptAlgoType");
				if (prop != null)
				{
					try
					{
						optimizationAlgorithm = (OptimizationAlgorithm)Convert.ToInt32(prop.Value);
					}
					catch (Exception)
					{
					}
				}

				prop = PropertyItem.Find(properties, "OptTargetList");
				if (prop != null && prop.Value is string && !String.IsNullOrEmpty(prop.Value as String))
				{
					try
					{
						List<OptTarget> newOptimizeFields = new List<OptTarget>();
						// A malformed entry throws, and the whole new list is then ignored, so the
						// previous targets stay. An empty result also keeps the old list.
						string[] configStrings = ((string)prop.Value).Split('|');
						foreach (string config in configStrings)
						{
							string[] fieldConfigStrings = config.Split(';');
							newOptimizeFields.Add(new OptTarget
							{
								show = fieldConfigStrings[0] == "1",
								target = (Target)Enum.Parse(typeof(Target), fieldConfigStrings[1]),
								position = Convert.ToInt32(fieldConfigStrings[2]),
							});
						}
						if (newOptimizeFields.Count != 0)
						{
							// A list that starts with Profit is reversed so Profit ends up last,
							// matching the order the constructor stores.
							if (newOptimizeFields[0].target == Target.Profit)
							{
								newOptimizeFields.Reverse();
							}
							optimizeFields = newOptimizeFields;
							if (Charting.AppContext.Instance != null && Charting.AppContext.Instance.OptimizerPanel != null)
							{
								Charting.AppContext.Instance.OptimizerPanel.Optimizer.RefreshTargetsTable();
							}
						}
					}
					catch { }
				}

				prop = PropertyItem.Find(properties, "CycleLimit");
				if (prop != null)
				{
					try
					{
						// Text that does not parse as an integer keeps the previous cycle limit.
						cycleLimit = int.Parse(prop.Value.ToString());
					}
					catch { }
				}

				prop = PropertyItem.Find(properties, "Use gradient");
				if (prop != null && prop.Value is bool)
				{
					useGradient = (bool)prop.Value;
				}

				prop = PropertyItem.Find(properties, "Use elitism");
				if (prop != null && prop.Value is bool)
				{
					useElitism = (bool)prop.Value;
				}

				prop = PropertyItem.Find(properties, "Use sharing");
				if (prop != null && prop.Value is bool)
				{
					useSharing = (bool)prop.Value;
				}

				prop = PropertyItem.Find(properties, "Optimize");
				if (prop != null)
				{
					try
					{
						optimizeDirection = (OptimizeDirection)Convert.ToInt32(prop.Value);
					}
					catch { }
				}

				prop = PropertyItem.Find(properties, "Crossover probability");
				if (prop != null && prop.Value is double)
				{
					crossoverProbability = (double)prop.Value;
				}

				prop = PropertyItem.Find(properties, "Chromosomes count");
				if (prop != null && prop.Value != null)
				{
					chromosomesCount = Convert.ToInt32(prop.Value);
				}

				prop = PropertyItem.Find(properties, "Mutation probability");
				if (prop != null && prop.Value is double)
				{
					mutationProbability = (double)prop.Value;
				}

				prop = PropertyItem.Find(properties, "Local gravity factor");
				if (prop != null && prop.Value is double)
				{
					localGravityFactor = (double)prop.Value;
				}

				prop = PropertyItem.Find(properties, "Part to move");
				if (prop != null && prop.Value is double)
				{
					partToMove = (double)prop.Value;
				}

				prop = PropertyItem.Find(properties, "Particles count");
				// Unlike the chromosome count, which goes through Convert, the particle count is
				// taken only when the value is already a boxed int.
				if (prop != null && prop.Value is int)
				{
					particlesCount = (int)prop.Value;
				}

				prop = PropertyItem.Find(properties, "Maximal velocity");
				if (prop != null && prop.Value is double)
				{
					maxVelocity = (double)prop.Value;
				}

				prop = PropertyItem.Find(properties, "Inertia");
				if (prop != null && prop.Value is double)
				{
					inertia = (double)prop.Value;
				}

				prop = PropertyItem.Find(properties, "Global gravity factor");
				if (prop != null && prop.Value is double)
				{
					globalGravityFactor = (double)prop.Value;
				}

				prop = PropertyItem.Find(properties, "LastJalvarexMode");
				if (prop != null)
				{
					lastMode = (BuildMode)int.Parse(prop.Value.ToString());
				}

				prop = PropertyItem.Find(properties, "Additional Data");
				if (prop != null)
				{
					// The previous list is cleared before being replaced. This relies on the grid
					// holding a different list object, which holds because GetModelProperties
					// gives it a copy. Entries without an instrument are then dropped.
					// RemoveAt(i--) rechecks the same index, so [x, null, y] becomes [x, y].
					additionalInstruments.Clear();
					additionalInstruments = (List<ScripItemBackTestingData>)prop.Value;
					for (int i = 0; i < additionalInstruments.Count; i++)
					{
						if (additionalInstruments[i].instrument == null)
						{
							additionalInstruments.RemoveAt(i--);
						}
					}
					needRefresh = true;
				}

				prop = PropertyItem.Find(properties, "ISPeriod");
				if (prop != null)
				{
					isPeriod = new TimeSpan((int)prop.Value, 0, 0, 0);
				}

				prop = PropertyItem.Find(properties, "OSPeriod");
				if (prop != null)
				{
					osPeriod = new TimeSpan((int)prop.Value, 0, 0, 0);
				}

				prop = PropertyItem.Find(properties, "TFInfo");
				if (prop != null && prop.Value is TimeFrame)
				{
					needRefresh = true;
					timeFrame = (TimeFrame)prop.Value;
				}

				prop = PropertyItem.Find(properties, "MultiAsset");
				// Acts only when the flag actually changes. It clears the active item and
				// refreshes the optimizer's result tables if that optimizer uses these settings.
				if (prop != null && prop.Value is Boolean && multiAsset != (Boolean)prop.Value)
				{
					multiAsset = (Boolean)prop.Value;
					Charting.AppContext expertAdvisorsMain = Charting.AppContext.Instance;
					if (expertAdvisorsMain != null)
					{
						expertAdvisorsMain.SetActiveItem(null);
					}
					ObbemexOptimizerPanel component = expertAdvisorsMain != null ? expertAdvisorsMain.OptimizerPanel : null;
					if (component != null && component.Optimizer.Settings == this)
					{
						component.Optimizer.RefreshResultTables(false);
					}
				}

				prop = PropertyItem.Find(properties, "Balances");
				if (prop != null)
				{
					// The grid gets the balances table itself, so clearing it when it is the same
					// object would empty the edit. The table is cleared only when a different one
					// arrives.
					if (!ReferenceEquals(balances, prop.Value))
						balances.Clear();
					balances = (Hashtable)prop.Value;
				}

				prop = PropertyItem.Find(properties, "isOptimize");
				if (prop != null)
				{
					isOptimize = (bool)prop.Value;
				}

				prop = PropertyItem.Find(properties, "optimizeParameters");
				if (prop != null)
				{
					List<OptimizerItem> optParams = new List<OptimizerItem>();
					try
					{
						var str = prop.Value as string;
						if (str != null)
						{
							// Setting XmlResolver to null stops the document from loading external
							// resources. Each /root/data node's parameter child becomes one
							// optimizer item, and its optional "use" attribute sets whether the
							// item is enabled.
							var xmlDoc = new XmlDocument();
							xmlDoc.XmlResolver = null;
							xmlDoc.LoadXml(str);
							foreach (var param in xmlDoc.SelectNodes("/root/data"))
							{
								XmlNode node = ((XmlNode) param).SelectSingleNode("parameter");
								var opt = new OptimizerItem(new ParameterRange(node), (OptimizedParameter)null);
								if (node.Attributes["use"] != null)
								{
									opt.Enabled = Convert.ToBoolean(node.Attributes["use"].Value);
								}
								optParams.Add(opt);
							}
							// The items are replaced only after every node has parsed. On any
							// failure the error is written to the console and the previous items
							// stay.
							optimizerItems = optParams;
						}
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex);
					}
				}

				prop = PropertyItem.Find(properties, "elementsCount");
				if (prop != null)
				{
					ElementCount = (int)prop.Value;
				}
				// The chart update is requested after every apply, with needRefresh telling it
				// whether the data-related settings changed.
				if (BuilderManager.Instance != null)
				{
					BuilderManager.Instance.UpdateChartForItem(this, needRefresh);
				}
				if (needRefresh && Charting.AppContext.Instance != null)
				{
					Charting.AppContext.Instance.NeedsRefresh = true;
				}
			}
			catch (Exception x)
			{
				Utils.LogException(x);
			}
		}

		/// <summary>
		/// For a Symbol change, this narrows the trigger-mode choices to fit the instrument's
		/// resolved history type. Bid, BidAsk and Last allow only BidAsk, and Trades allows BidAsk
		/// and Trades. It returns true only when it replaced the choices. Other history types,
		/// unknown symbols and items other than Symbol leave the choices as they are.
		/// </summary>
		private bool UpdateOrderTriggerModes(PropertyItem mainProp, PropertyItem assignedProperty)
		{
			if (mainProp.Name == "Symbol")
			{
				object[] ci = null;

				InstrumentDescription instrumentDescription = mainProp.Value as InstrumentDescription;
				if (instrumentDescription != null)
				{
					Trading.Orders.IInstrument gaibs = UserSession.Current.GetInstrumentCache().FindInstrument(instrumentDescription);
					if (gaibs != null)
					{
						List<OrderTriggerMode> list = assignedProperty.ArgAsObject.Cast<Utils.ComboItem>().Select(enums => enums.value).Cast<OrderTriggerMode>().ToList();

						ChartHistoryType historyType = OverlayHelper.ResolveHistoryType(ChartHistoryType.ByInstrument, gaibs.DefaultChartHistoryType);
						switch (historyType)
						{
							case ChartHistoryType.Bid:
							case ChartHistoryType.BidAsk:
							case ChartHistoryType.Last:
								{
									// The options are rebuilt only when the current list is not
									// already exactly the allowed set, which avoids reporting a
									// change when nothing changed.
									if (list.Count > 1 || !list.Contains(OrderTriggerMode.BidAsk))
									{
										ci = new Utils.ComboItem[]
										{
												new Utils.ComboItem(
													Localization2.Translate("builder.panel.properties.OrderTriggerMode.BidAsk"),
													(int)OrderTriggerMode.BidAsk
												)
										};
									}
								}
								break;
							case ChartHistoryType.Trades:
								{
									if (list.Count != 2 ||
										!list.Contains(OrderTriggerMode.BidAsk) || !list.Contains(OrderTriggerMode.Trades))
									{
										ci = new Utils.ComboItem[]
										{
												new Utils.ComboItem(
													Localization2.Translate("builder.panel.properties.OrderTriggerMode.BidAsk"),
													(int)OrderTriggerMode.BidAsk
												),
												new Utils.ComboItem(
													Localization2.Translate("builder.panel.properties.OrderTriggerMode.Trades"),
													(int)OrderTriggerMode.Trades
												)
										};
									}
								}
								break;
						}

					}
				}

				if (ci != null)
					assignedProperty.ArgAsObject = ci;

				return ci != null;
			}
			return false;
		}

		public string GetHistoryTypeName(int historyType)
		{
			// Case 0 adds the instrument's default history type in parentheses, for example the
			// Last label when that default is 4. The recursive call receives a nonzero value, so
			// it cannot reach case 0 again.
			switch (historyType)
			{
				case 0:
					{
						int byInstextid = Instrument != null ? Instrument.DefaultChartHistoryType : 0;

						string ret = Localization2.Translate("builder.panel.properties.Default by instrument");

						if (byInstextid != 0)
							ret += " (" + GetHistoryTypeName(byInstextid) + ")";
						return ret;
					}

				case 1:
					return Localization2.Translate("builder.panel.properties.Bid (+Ask)");

				case 1000:
					return Localization2.Translate("builder.panel.properties.Ask (+Bid)");

				case 4:
					return Localization2.Translate("builder.panel.properties.Last");

				default:
					return "UNKNOWN";
			}
		}

		internal Hashtable GetOptimizationParameters()
		{
			return GetOptimizationParameters(optimizationAlgorithm);
		}

		/// <summary>
		/// The keys are the grid names that ApplyProperties reads back. Genetic and particle swarm
		/// each return their own settings plus Optimize, brute force returns only Optimize, and any
		/// other algorithm gives an empty table.
		/// </summary>
		internal Hashtable GetOptimizationParameters(OptimizationAlgorithm OptAlgoType)
		{
			Hashtable ret = new Hashtable();

			if (OptAlgoType == OptimizationAlgorithm.Genetic)
			{
				ret["Use gradient"] = useGradient;
				ret["Use elitism"] = useElitism;
				ret["Use sharing"] = useSharing;
				ret["Optimize"] = (int)optimizeDirection;
				ret["Crossover probability"] = crossoverProbability;
				ret["Chromosomes count"] = chromosomesCount;
				ret["Mutation probability"] = mutationProbability;
			}
			else if (OptAlgoType == OptimizationAlgorithm.ParticleSwarm)
			{
				ret["Local gravity factor"] = localGravityFactor;
				ret["Part to move"] = partToMove;
				ret["Inertia"] = inertia;
				ret["Particles count"] = particlesCount;
				ret["Maximal velocity"] = maxVelocity;
				ret["Global gravity factor"] = globalGravityFactor;
				ret["Optimize"] = (int)optimizeDirection;
			}
			else if (OptAlgoType == OptimizationAlgorithm.BruteForce)
			{
				ret["Optimize"] = (int)optimizeDirection;
			}

			return ret;
		}

		public TimeFrame GetTimeFrame()
		{
			// Business modelling, or a time frame whose period is 0 or less, gives TimeFrame(0,
			// 0). The three bar-based schemes give 1440, and everything else, including a null
			// time frame under another scheme, gives 1.
			if (modellingScheme == ModellingScheme.Business || !TimeFrame.Equals(timeFrame, null) && timeFrame.Period <= 0)
			{
				return new TimeFrame(0, 0);
			}
			else if (modellingScheme == ModellingScheme.FromMinuteBars || modellingScheme == ModellingScheme.FromFiveMinuteBars || modellingScheme == ModellingScheme.FromFifteenMinuteBars)
			{
				return new TimeFrame(1440, 0);
			}
			return new TimeFrame(1, 0);
		}
		#endregion

	}
}
