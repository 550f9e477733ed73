/*
 * Estimates touch and range probabilities for an instrument by resampling its own price history.
 * Calculate loads history on demand, checks that the window fits, then dispatches on
 * calculationType to one of three Monte Carlo loops. Each loop turns the gap between currentPrice
 * and the chosen levels into an offset, applies it to a randomly drawn historical start value, and
 * scans the next days entries for a hit. Properties exposes the settings as PropertyItem entries
 * keyed by settingsPrefix, and callBack writes edited values back into the same fields.
 */
using System;
using System.Collections;
using com.TalnoNor.Trading.controls.element;
using static Charting.BaseIntervalNames;

namespace OrderEntry2
{
	public partial class ProbabilityAnalyzer : Resources.IPropertyProvider
	{
		/// <summary>
		/// Setting a new instrument discards the loaded history so that the next Calculate fetches
		/// data for that instrument.
		/// </summary>
		public Trading.Orders.IInstrument Instrument
		{
			get { return instrument; }
			set { instrument = value; history = null; }
		}
		/// <summary>
		/// The lastHistoryYears value of -1 cannot equal any history period of one year or more, so
		/// the first Calculate always loads history.
		/// </summary>
		public ProbabilityAnalyzer() : base()
		{
			this.historyYears = 3;
			this.lastHistoryYears = -1;
			this.calculationType = com.TalnoNor.Trading.util.ProbabilityCalculationType.None;
			this.days = 10;
			this.simulationModel = ProbabilitySimulationModel.AbsolutePrices;
			this.simulationExamples = 1000;
			this.scenario = ProbabilityScenario.OneTouch;
			this.random = new System.Random();
            this.settingsPrefix = "Options.Probability.";
		}
		/// <summary>
		/// Requires Instrument to be set first. Both prices are rounded to the instrument's
		/// precision in decimal places; with precision 2, 1.23456 becomes 1.23. Math.Round throws
		/// if that digit count is outside 0 to 15.
		/// </summary>
		public void SetPriceRange(double price1, double price2)
		{
			this.lowerPrice = price1;
			this.upperPrice = price2;
			int length = instrument.getPrecision();
			this.lowerPrice = Math.Round(this.lowerPrice, length);
			this.upperPrice = Math.Round(this.upperPrice, length);
		}
		/// <summary>
		/// Returns null when no usable history is loaded, when fewer than three possible start
		/// positions remain (Count - days &lt;= 2), or when calculationType is None or unlisted.
		/// History is reloaded whenever historyYears has changed since the last load.
		/// </summary>
		public ProbabilityResult Calculate()
		{
			if (this.history == null || this.historyYears != this.lastHistoryYears)
			{
				this.LoadHistory();
			}
			if (this.history == null || this.history.Count - this.days <= 2)
			{
				return null;
			}
			switch (this.calculationType)
			{
			case com.TalnoNor.Trading.util.ProbabilityCalculationType.OneTouch:
				return this.CalculateOneTouch();
			case com.TalnoNor.Trading.util.ProbabilityCalculationType.InRangeTouch:
				return this.CalculateInRangeTouch();
			case com.TalnoNor.Trading.util.ProbabilityCalculationType.OutOfRangeOneTouch:
				return this.CalculateOutOfRangeOneTouch();
			default:
				return null;
			}
		}
		/// <summary>
		/// Probability that the lowerPrice level is touched. The level's distance from currentPrice
		/// is kept as a difference, a ratio or a log ratio and reapplied to each start value.
		/// Example with currentPrice 100 and lowerPrice 105: the offset is 5 under AbsolutePrices,
		/// giving 85 from a start of 80, while RelativePrices and LogarithmicPrices both give 84.
		/// </summary>
		private ProbabilityResult CalculateOneTouch()
		{
			// When lowerPrice equals currentPrice, targetAbove is false and the target equals the
			// start value, so under AbsolutePrices or LogarithmicPrices every sample hits on its
			// first day.
			bool targetAbove = this.lowerPrice > this.currentPrice;
			double offset = 0.0;
			switch (this.simulationModel)
			{
			case ProbabilitySimulationModel.AbsolutePrices:
				offset = this.lowerPrice - this.currentPrice;
				break;
			case ProbabilitySimulationModel.RelativePrices:
				offset = this.lowerPrice / this.currentPrice;
				break;
			case ProbabilitySimulationModel.LogarithmicPrices:
				offset = Math.Log(this.lowerPrice / this.currentPrice, Math.E);
				break;
			}
			int hits = 0;
			for (int i = 0; i < this.simulationExamples; i++)
			{
				// Random.Next excludes its upper bound, so start + days is at most Count - 1 and
				// is a valid index for the OutOfRange check. With 750 entries and 10 days, start
				// runs from 0 to 739.
				int start = this.random.Next(0, this.history.Count - this.days);
				double startPrice = this.history[start].GetData(1);
				double target = 0.0;
				switch (this.simulationModel)
				{
				case ProbabilitySimulationModel.AbsolutePrices:
					target = startPrice + offset;
					break;
				case ProbabilitySimulationModel.RelativePrices:
					target = startPrice * offset;
					break;
				case ProbabilitySimulationModel.LogarithmicPrices:
					target = startPrice * Math.Pow(Math.E, offset);
					break;
				}
				switch (this.scenario)
				{
				case ProbabilityScenario.OneTouch:
				{
					// The scan includes the start entry itself and covers exactly days entries.
					for (int j = start; j < start + this.days; j++)
					{
						if ((targetAbove && this.history[j].GetData(1) >= target) || (!targetAbove && this.history[j].GetData(1) <= target))
						{
							hits++;
							break;
						}
					}
					break;
				}
				case ProbabilityScenario.OutOfRange:
					// OutOfRange looks only at the single entry days steps after the start, not at
					// the path in between.
					if ((targetAbove && this.history[start + this.days].GetData(1) >= target) || (!targetAbove && this.history[start + this.days].GetData(1) <= target))
					{
						hits++;
					}
					break;
				}
			}
			return new ProbabilityResult((double)hits / (double)this.simulationExamples);
		}
		/// <summary>
		/// A hit means the price reaches or passes either edge of the band scaled from lowerPrice
		/// and upperPrice. Under OneTouch that happens on any of the days entries, and under
		/// OutOfRange it is judged on the end entry only.
		/// </summary>
		private ProbabilityResult CalculateInRangeTouch()
		{
			double lowerOffset = 0.0;
			double upperOffset = 0.0;
			switch (this.simulationModel)
			{
			case ProbabilitySimulationModel.AbsolutePrices:
				lowerOffset = this.lowerPrice - this.currentPrice;
				upperOffset = this.upperPrice - this.currentPrice;
				break;
			case ProbabilitySimulationModel.RelativePrices:
				lowerOffset = this.lowerPrice / this.currentPrice;
				upperOffset = this.upperPrice / this.currentPrice;
				break;
			case ProbabilitySimulationModel.LogarithmicPrices:
				lowerOffset = Math.Log(this.lowerPrice / this.currentPrice, Math.E);
				upperOffset = Math.Log(this.upperPrice / this.currentPrice, Math.E);
				break;
			}
			int hits = 0;
			for (int i = 0; i < this.simulationExamples; i++)
			{
				int start = this.random.Next(0, this.history.Count - this.days);
				double startPrice = this.history[start].GetData(1);
				double lowerTarget = 0.0;
				double upperTarget = 0.0;
				switch (this.simulationModel)
				{
				case ProbabilitySimulationModel.AbsolutePrices:
					lowerTarget = startPrice + lowerOffset;
					upperTarget = startPrice + upperOffset;
					break;
				case ProbabilitySimulationModel.RelativePrices:
					lowerTarget = startPrice * lowerOffset;
					upperTarget = startPrice * upperOffset;
					break;
				case ProbabilitySimulationModel.LogarithmicPrices:
					lowerTarget = startPrice * Math.Pow(Math.E, lowerOffset);
					upperTarget = startPrice * Math.Pow(Math.E, upperOffset);
					break;
				}
				switch (this.scenario)
				{
				case ProbabilityScenario.OneTouch:
				{
					for (int j = start; j < start + this.days; j++)
					{
						if (this.history[j].GetData(1) <= lowerTarget || this.history[j].GetData(1) >= upperTarget)
						{
							hits++;
							break;
						}
					}
					break;
				}
				case ProbabilityScenario.OutOfRange:
					if (this.history[start + this.days].GetData(1) <= lowerTarget || this.history[start + this.days].GetData(1) >= upperTarget)
					{
						hits++;
					}
					break;
				}
			}
			return new ProbabilityResult((double)hits / (double)this.simulationExamples);
		}
		/// <summary>
		/// Two-stage path probability: first reaching lowerPrice, then moving on to upperPrice. The
		/// second offset is measured from lowerPrice, not from currentPrice, and secondTarget is
		/// built from firstTarget. Both counts are divided by simulationExamples, so the second
		/// figure is a joint probability of both touches, never a conditional one.
		/// </summary>
		private ProbabilityResult CalculateOutOfRangeOneTouch()
		{
			bool firstAbove = this.lowerPrice > this.currentPrice;
			// The direction of the second leg depends only on how upperPrice compares to
			// lowerPrice, independent of where the first leg started.
			bool secondAbove = this.upperPrice > this.lowerPrice;
			double firstOffset = 0.0;
			double secondOffset = 0.0;
			switch (this.simulationModel)
			{
			case ProbabilitySimulationModel.AbsolutePrices:
				firstOffset = this.lowerPrice - this.currentPrice;
				secondOffset = this.upperPrice - this.lowerPrice;
				break;
			case ProbabilitySimulationModel.RelativePrices:
				firstOffset = this.lowerPrice / this.currentPrice;
				secondOffset = this.upperPrice / this.lowerPrice;
				break;
			case ProbabilitySimulationModel.LogarithmicPrices:
				firstOffset = Math.Log(this.lowerPrice / this.currentPrice, Math.E);
				secondOffset = Math.Log(this.upperPrice / this.lowerPrice, Math.E);
				break;
			}
			int firstHits = 0;
			int secondHits = 0;
			for (int i = 0; i < this.simulationExamples; i++)
			{
				int start = this.random.Next(0, this.history.Count - this.days);
				double startPrice = this.history[start].GetData(1);
				double firstTarget = 0.0;
				double secondTarget = 0.0;
				switch (this.simulationModel)
				{
				case ProbabilitySimulationModel.AbsolutePrices:
					firstTarget = startPrice + firstOffset;
					secondTarget = firstTarget + secondOffset;
					break;
				case ProbabilitySimulationModel.RelativePrices:
					firstTarget = startPrice * firstOffset;
					secondTarget = firstTarget * secondOffset;
					break;
				case ProbabilitySimulationModel.LogarithmicPrices:
					firstTarget = startPrice * Math.Pow(Math.E, firstOffset);
					secondTarget = firstTarget * Math.Pow(Math.E, secondOffset);
					break;
				}
				//This variable shows whether simulated price falls to allowed range during simulated days
				bool reachedFirst = false;
				// end is fixed before start is moved, so the second leg must finish inside the
				// same window of days entries.
				int end = start + this.days;
				for (int j = start; j < end; j++)
				{
					if ((firstAbove && this.history[j].GetData(1) >= firstTarget) || (!firstAbove && this.history[j].GetData(1) <= firstTarget))
					{
						firstHits++;
						// Moving start to the touch entry makes the second search begin on that
						// same entry, so a single entry can satisfy both targets.
						start = j;
						reachedFirst = true;
						break;
					}
				}
				// Samples that never reach the first target can never add to secondHits.
				if (reachedFirst)
				{
					switch (this.scenario)
					{
					case ProbabilityScenario.OneTouch:
					{
						for (int k = start; k < end; k++)
						{
							if ((secondAbove && this.history[k].GetData(1) >= secondTarget) || (!secondAbove && this.history[k].GetData(1) <= secondTarget))
							{
								secondHits++;
								break;
							}
						}
						break;
					}
					case ProbabilityScenario.OutOfRange:
						if ((secondAbove && this.history[end].GetData(1) >= secondTarget) || (!secondAbove && this.history[end].GetData(1) <= secondTarget))
						{
							secondHits++;
						}
						break;
					}
				}
			}
			return new ProbabilityResult((double)firstHits / (double)this.simulationExamples, (double)secondHits / (double)this.simulationExamples);
		}
		/// <summary>
		/// Requests history from today minus historyYears up to today, as DateTime ticks.
		/// lastHistoryYears is updated only after the fetch returns, so an exception leaves the
		/// previous marker in place and the next Calculate tries again.
		/// </summary>
		private void LoadHistory()
		{
            DateTime dateTime = com.TalnoNor.Trading.util.Utils.Today();
			dateTime = dateTime.AddYears(-this.historyYears);
            long fromTicks = dateTime.Ticks;
            dateTime = com.TalnoNor.Trading.util.Utils.Today();
			long ticks = dateTime.Ticks;
            this.history = PricingLibrary.OptionTrader.GetHistory(this.instrument, fromTicks, ticks, this.instrument.HistoryType, 1440);
			this.lastHistoryYears = this.historyYears;
		}

        /// <summary>
        /// A new list is built on each read. The numeric values given to the ComboItem entries must
        /// match the enum values, because callBack casts the stored integer straight back to
        /// ProbabilitySimulationModel or ProbabilityScenario.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                ArrayList arrayList = new ArrayList();
                string text = "#1#" + Charting.Localization2.Translate("property.SeparatorGroup.ProbabilitySimulations");
				PropertyItem property = new PropertyItem(settingsPrefix + "SimulationModel", (int)simulationModel, 185, "property.Options analyzer");
				property.ParentGroup = text;
				property.SortIndex = 0;
				property.ValueType = 0;
				property.Items = new object[]
				{
				new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property." + settingsPrefix + ProbabilitySimulationModel.AbsolutePrices), 0),
				new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property." + settingsPrefix + ProbabilitySimulationModel.RelativePrices), 1),
				new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property." + settingsPrefix + ProbabilitySimulationModel.LogarithmicPrices), 2)
				};
				arrayList.Add(property);
                PropertyItem property2 = new PropertyItem(settingsPrefix + "SimulationExamples", simulationExamples, 0, "property.Options analyzer");
				property2.ParentGroup = text;
				property2.SortIndex = 1;
				// At least 100 samples, so the hit ratio is never divided by zero through this
				// editor.
				property2.MinValue = 100.0;
				property2.Increment = 1.0;
				arrayList.Add(property2);
                PropertyItem property3 = new PropertyItem(settingsPrefix + "Scenario", (int)scenario, 185, "property.Options analyzer");
				property3.ParentGroup = text;
				property3.SortIndex = 2;
				property3.ValueType = 0;
				property3.Items = new object[]
				{
				new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property." + settingsPrefix + ProbabilityScenario.OneTouch), 0),
				new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property." + settingsPrefix + ProbabilityScenario.OutOfRange), 1)
				};
				arrayList.Add(property3);

                // CalculationType and Days are listed in the hidden category without a parent
                // group or limits, so their values are saved and read back but carry no minimum
                // here.
                var property4 = new PropertyItem(settingsPrefix + "CalculationType", (int)calculationType, 0, "property.hidden");
				arrayList.Add(property4);
				var property5 = new PropertyItem(settingsPrefix + "Days", days, 0, "property.hidden");
				arrayList.Add(property5);
				// The minimum of 1 keeps historyYears from ever matching the initial
				// lastHistoryYears of -1.
				var property6 = new PropertyItem(settingsPrefix + "HistoryPeriod", historyYears, 0, "property.Options analyzer");
				property6.ParentGroup = text;
				property6.SortIndex = 3;
				property6.MinValue = 1.0;
				property6.Increment = 1.0;
				arrayList.Add(property6);
				return arrayList;
			}
		}
        /// <summary>
        /// Each setting is looked up by its prefixed key. Missing entries leave the current field
        /// unchanged. Value must hold a boxed int, since unboxing any other type throws
        /// InvalidCastException.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            var property = PropertyItem.Find(properties, settingsPrefix + "SimulationModel");
            if (property != null)
            {
                simulationModel = (ProbabilitySimulationModel)(int)property.Value;
            }
            property = PropertyItem.Find(properties, settingsPrefix + "SimulationExamples");
			if (property != null)
			{
				simulationExamples = (int)property.Value;
			}
            property = PropertyItem.Find(properties, settingsPrefix + "Scenario");
			if (property != null)
			{
				scenario = (ProbabilityScenario)(int)property.Value;
			}
			property = PropertyItem.Find(properties, settingsPrefix + "Scenario");
			if (property != null)
			{
				scenario = (ProbabilityScenario)(int)property.Value;
			}
			property = PropertyItem.Find(properties, settingsPrefix + "HistoryPeriod");
			if (property != null)
			{
				// A changed period is not loaded here. Calculate notices that it differs from
				// lastHistoryYears and reloads then.
				historyYears = (int)property.Value;
			}
            property = PropertyItem.Find(properties, settingsPrefix + "CalculationType");
			if (property != null)
			{
				calculationType = (com.TalnoNor.Trading.util.ProbabilityCalculationType)(int)property.Value;
			}
            property = PropertyItem.Find(properties, settingsPrefix + "Days");
			if (property != null)
			{
				// A larger days value is not checked against the history length until Calculate,
				// which then returns null if the window no longer fits.
				days = (int)property.Value;
			}
		}
	}
}
