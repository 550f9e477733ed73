/*
 * Estimates, by resampling the asset's stored price history, how likely the price is to reach one
 * or two levels within a set number of days. Calculate loads the history on demand through
 * setDataGroup, then picks one of three simulations from calculationType. Each simulation turns
 * the distance from priceBas to the chosen level into an offset, applies it to the value at a
 * random historical start bar, and counts the draws in which later bars reach that shifted level.
 * Properties exposes the settings as DynProperty entries, and callBack writes edited values back,
 * so they take effect on the next Calculate. SetPrices needs Asset to be set first, because it
 * reads the asset's precision.
 */
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Localization;
using System;
using System.Collections;

namespace OrderEntry
{
    /// <summary>
    /// Class for Probability analyzer
    /// </summary>
    public partial class ProbabilityAnalyzer : IThemeable
    {
        private Calendar.Instrument2 asset;
        /// <summary>
        /// Starts as None, which matches no case in Calculate, so Calculate returns null until
        /// callBack sets a real type.
        /// </summary>
        private ProbabilityCalculationType calculationType;
        /// <summary>
        /// Window length in history entries: each draw looks at this many bars after its random
        /// start, and OutOfRange reads the bar exactly this far ahead.
        /// </summary>
        private int days;
        private ProbabilitySimulationModel simulationModel;
        private int simulationExamples;
        private ProbabilityScenario scenario;
        private int historyPeriod;
        /// <summary>
        /// The historyPeriod that the current history was loaded with; Calculate compares the two
        /// to decide whether to reload.
        /// </summary>
        private int cachedPeriod;
        /// <summary>
        /// Both levels are compared only after SetPrices rounds them; upperAtNDays uses lowerPrice
        /// as its single level.
        /// </summary>
        private double lowerPrice;
        private double upperPrice;
        /// <summary>
        /// Created once and reused, so successive Calculate calls draw different start bars.
        /// </summary>
        private Random random;
        /// <summary>
        /// Shared by Properties and callBack to build and look up the same property keys, so both
        /// must use this exact prefix.
        /// </summary>
        private string propertyPrefix;

        /// <summary>
        /// Asset which is analyzed by Probability analysis
        /// </summary>
        public Calendar.Instrument2 Asset
        {
            get
            {
                return asset;
            }
            set
            {
                // Clearing history forces Calculate to reload bars for the new asset, even when
                // historyPeriod is unchanged.
                asset = value;
                history = null;
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public ProbabilityAnalyzer()
            : base()
        {
            this.historyPeriod = 3;
            // -1 never equals a valid historyPeriod (the property minimum is 1), so the first
            // Calculate always loads history.
            this.cachedPeriod = -1;
            this.calculationType = ProbabilityCalculationType.None;
            this.days = 10;

            this.simulationModel = ProbabilitySimulationModel.AbsolutePrices;
            this.simulationExamples = 1000;
            this.scenario = ProbabilityScenario.OneTouch;
            random = new Random();

            this.propertyPrefix = "Options.Probability.";
        }
        /// <summary>
        /// Sets the price levels, rounded to the asset's precision
        /// </summary>
        /// <param name="price1">first price level</param>
        /// <param name="price2">second price level</param>
        public void SetPrices(double price1, double price2)
        {
            this.lowerPrice = price1;
            this.upperPrice = price2;
            // Dereferences asset, so calling this before Asset is assigned throws a
            // NullReferenceException.
            int precision = asset.getPrecision();
            this.lowerPrice = Math.Round(this.lowerPrice, precision);
            this.upperPrice = Math.Round(this.upperPrice, precision);
        }
        /// <summary>
        /// Method returns simulated probability
        /// </summary>
        /// <returns></returns>
        public ProbabilityResult Calculate()
        {
            // Reloads when the asset changed (history cleared) or when callBack changed
            // historyPeriod since the last load.
            if (this.history == null || this.historyPeriod != this.cachedPeriod)//create historical data
            {
                this.setDataGroup();
            }

            // Requires more than days + 2 entries, so Random.Next below always has at least three
            // possible start indices. Example: 250 entries and 10 days give starts 0..239, and
            // start + days reaches at most index 249, the last entry.
            if (this.history == null || this.history.Count - days <= 2)
            {
                return null;
            }
            switch (this.calculationType)
            {
                case ProbabilityCalculationType.UpperAtNDays:
                    return upperAtNDays();
                case ProbabilityCalculationType.LowerUpperAtNDays:
                    return lowerUpperAtNDays();
                case ProbabilityCalculationType.LowerLowerAtNDays:
                    return lowerLowerAtNDays();
            }
            // Reached for None or any other unlisted type; callers get null, the same as when
            // there is too little history.
            return null;
        }
        /// <summary>
        /// Probability of reaching lowerPrice: a draw succeeds if, after a random start, a bar
        /// reaches the shifted level (OneTouch) or the bar days ahead is beyond it (OutOfRange).
        /// The direction of the test follows from whether the level lies above or below priceBas.
        /// </summary>
        private ProbabilityResult upperAtNDays()
        {
            // True when the level lies above priceBas, so success means a bar at or above the
            // target; otherwise a bar at or below it.
            bool isUpper = this.lowerPrice > this.priceBas;
            double simulDiff = 0;
            // The offset is computed once per call and reused for every draw. Example: priceBas
            // 100 and level 105 give +5 (absolute), 1.05 (relative) or ln 1.05 (logarithmic).
            switch (this.simulationModel)
            {
                case ProbabilitySimulationModel.AbsolutePrices:
                    simulDiff = this.lowerPrice - this.priceBas;
                    break;
                case ProbabilitySimulationModel.RelativePrices:
                    simulDiff = this.lowerPrice / this.priceBas;
                    break;
                case ProbabilitySimulationModel.LogarithmicPrices:
                    // Math.Log with base e is the natural log; undefined results (NaN) follow if
                    // lowerPrice or priceBas is not positive.
                    simulDiff = Math.Log((this.lowerPrice / this.priceBas), /*Euler*/ 2.718281828459045);
                    break;
            }

            int succesCnt = 0;
            for (int n = 0; n < this.simulationExamples; n++)
            {
                // The upper bound is exclusive, so start is in 0..Count-days-1, which keeps
                // start+days a valid index for the OutOfRange read.
                int randomNumber = random.Next(0, this.history.Count - this.days);
                double oBas = this.history[randomNumber].PriceBar[1];
                double oNextDay = 0;
                // Rebuilds the target from this draw's start value. Example: oBas 80 with the
                // offsets above gives 85 (absolute) and 84 (relative or logarithmic, since e^ln
                // 1.05 = 1.05).
                switch (this.simulationModel)
                {
                    case ProbabilitySimulationModel.AbsolutePrices:
                        oNextDay = oBas + simulDiff;
                        break;
                    case ProbabilitySimulationModel.RelativePrices:
                        oNextDay = oBas * simulDiff;
                        break;
                    case ProbabilitySimulationModel.LogarithmicPrices:
                        oNextDay = oBas * Math.Pow(/*Euler*/ 2.718281828459045, simulDiff);
                        break;
                }
                switch (this.scenario)
                {
                    case ProbabilityScenario.OneTouch:
                        // Scans the days bars from the start bar itself; the first qualifying bar
                        // counts one success and stops the scan, so each draw adds at most one.
                        for (int i = randomNumber; i < randomNumber + this.days; i++)
                        {
                            if ((isUpper && this.history[i].PriceBar[1] >= oNextDay) ||
                                (!isUpper && this.history[i].PriceBar[1] <= oNextDay)
                                )
                            {
                                succesCnt++;
                                break;
                            }

                        }
                        break;
                    case ProbabilityScenario.OutOfRange:
                        // Checks only the single bar days after the start, ignoring the bars in
                        // between.
                        if ((isUpper && this.history[randomNumber + this.days].PriceBar[1] >= oNextDay) ||
                                (!isUpper && this.history[randomNumber + this.days].PriceBar[1] <= oNextDay)
                            )
                        {
                            succesCnt++;
                        }
                        break;
                }
            }
            // Fraction of draws that succeeded; the cast to double avoids integer division, which
            // would give 0 for any count below simulationExamples.
            return new ProbabilityResult((succesCnt / (double)this.simulationExamples));
        }
        /// <summary>
        /// Probability of leaving the band between the shifted lowerPrice and upperPrice: a draw
        /// succeeds on a bar at or below the lower target or at or above the upper one. Both
        /// offsets come from priceBas and are applied to the same start value.
        /// </summary>
        private ProbabilityResult lowerUpperAtNDays()
        {
            double simulDiffLower = 0;
            double simulDiffUpper = 0;
            switch (this.simulationModel)
            {
                case ProbabilitySimulationModel.AbsolutePrices:
                    simulDiffLower = this.lowerPrice - this.priceBas;
                    simulDiffUpper = this.upperPrice - this.priceBas;
                    break;
                case ProbabilitySimulationModel.RelativePrices:
                    simulDiffLower = this.lowerPrice / this.priceBas;
                    simulDiffUpper = this.upperPrice / this.priceBas;
                    break;
                case ProbabilitySimulationModel.LogarithmicPrices:
                    simulDiffLower = Math.Log((this.lowerPrice / this.priceBas), /*Euler*/ 2.718281828459045);
                    simulDiffUpper = Math.Log((this.upperPrice / this.priceBas), /*Euler*/ 2.718281828459045);
                    break;
            }

            int succesCnt = 0;
            for (int n = 0; n < this.simulationExamples; n++)
            {
                int randomNumber = random.Next(0, this.history.Count - this.days);
                double oBas = this.history[randomNumber].PriceBar[1];
                double oNextDayLower = 0;
                double oNextDayUpper = 0;
                switch (this.simulationModel)
                {
                    case ProbabilitySimulationModel.AbsolutePrices:
                        oNextDayLower = oBas + simulDiffLower;
                        oNextDayUpper = oBas + simulDiffUpper;
                        break;
                    case ProbabilitySimulationModel.RelativePrices:
                        oNextDayLower = oBas * simulDiffLower;
                        oNextDayUpper = oBas * simulDiffUpper;
                        break;
                    case ProbabilitySimulationModel.LogarithmicPrices:
                        oNextDayLower = oBas * Math.Pow(/*Euler*/ 2.718281828459045, simulDiffLower);
                        oNextDayUpper = oBas * Math.Pow(/*Euler*/ 2.718281828459045, simulDiffUpper);
                        break;
                }
                switch (this.scenario)
                {
                    case ProbabilityScenario.OneTouch:
                        for (int i = randomNumber; i < randomNumber + this.days; i++)
                        {
                            // Touching either edge counts; no direction flag is needed because the
                            // lower target is tested only with <= and the upper only with >=.
                            if (this.history[i].PriceBar[1] <= oNextDayLower ||
                                this.history[i].PriceBar[1] >= oNextDayUpper
                                )
                            {
                                succesCnt++;
                                break;
                            }

                        }
                        break;
                    case ProbabilityScenario.OutOfRange:
                        // Uses the same single bar days ahead as upperAtNDays, so each draw counts
                        // at most once.
                        if (this.history[randomNumber + this.days].PriceBar[1] <= oNextDayLower ||
                            this.history[randomNumber + this.days].PriceBar[1] >= oNextDayUpper
                            )
                        {
                            succesCnt++;
                        }
                        break;
                }
            }
            return new ProbabilityResult((succesCnt / (double)this.simulationExamples));
        }
        /// <summary>
        /// Two chained levels: the first target is lowerPrice shifted from priceBas, and the second
        /// is upperPrice shifted from the first target. It returns the share of draws that touch
        /// the first target, and the share that touch it and then meet the second under the chosen
        /// scenario.
        /// </summary>
        private ProbabilityResult lowerLowerAtNDays()
        {
            bool isFirstUpper = this.lowerPrice > this.priceBas;
            // The second leg's direction is set by upperPrice relative to lowerPrice, not relative
            // to priceBas.
            bool isSecondUpper = this.upperPrice > this.lowerPrice;
            double simulDiffFirst = 0;
            double simulDiffSecond = 0;
            switch (this.simulationModel)
            {
                case ProbabilitySimulationModel.AbsolutePrices:
                    simulDiffFirst = this.lowerPrice - this.priceBas;
                    simulDiffSecond = this.upperPrice - this.lowerPrice;
                    break;
                case ProbabilitySimulationModel.RelativePrices:
                    simulDiffFirst = this.lowerPrice / this.priceBas;
                    simulDiffSecond = this.upperPrice / this.lowerPrice;
                    break;
                case ProbabilitySimulationModel.LogarithmicPrices:
                    simulDiffFirst = Math.Log((this.lowerPrice / this.priceBas), /*Euler*/ 2.718281828459045);
                    simulDiffSecond = Math.Log((this.upperPrice / this.lowerPrice), /*Euler*/ 2.718281828459045);
                    break;
            }

            int succesCntFirst = 0;
            int succesCntSecond = 0;
            for (int n = 0; n < this.simulationExamples; n++)
            {
                int randomNumber = random.Next(0, this.history.Count - this.days);
                double oBas = this.history[randomNumber].PriceBar[1];
                double oNextDayFirst = 0;
                double oNextDaySecond = 0;
                switch (this.simulationModel)
                {
                    case ProbabilitySimulationModel.AbsolutePrices:
                        oNextDayFirst = oBas + simulDiffFirst;
                        // The second target builds on the first target, not on oBas. Example
                        // (absolute): priceBas 100, levels 105 and 95, oBas 80 give targets 85 and
                        // 75.
                        oNextDaySecond = oNextDayFirst + simulDiffSecond;
                        break;
                    case ProbabilitySimulationModel.RelativePrices:
                        oNextDayFirst = oBas * simulDiffFirst;
                        oNextDaySecond = oNextDayFirst * simulDiffSecond;
                        break;
                    case ProbabilitySimulationModel.LogarithmicPrices:
                        oNextDayFirst = oBas * Math.Pow(/*Euler*/ 2.718281828459045, simulDiffFirst);
                        oNextDaySecond = oNextDayFirst * Math.Pow(/*Euler*/ 2.718281828459045, simulDiffSecond);
                        break;
                }
                bool isWithinFirst = false;
                int until = randomNumber + this.days;
                // The first leg is always a touch test over the window, whatever scenario is
                // selected.
                for (int i = randomNumber; i < until; i++)
                {
                    if ((isFirstUpper && this.history[i].PriceBar[1] >= oNextDayFirst) ||
                        (!isFirstUpper && this.history[i].PriceBar[1] <= oNextDayFirst)
                    )
                    {
                        succesCntFirst++;
                        // Moves the start to the touching bar, so the second search begins at that
                        // same bar, inclusive, and still ends at the original until.
                        randomNumber = i;
                        isWithinFirst = true;
                        break;
                    }
                }
                if (isWithinFirst)
                {
                    switch (this.scenario)
                    {
                        case ProbabilityScenario.OneTouch:
                            // A touch of the second target counts only if it happens on or after
                            // the first touch and before until.
                            for (int i = randomNumber; i < until; i++)
                            {
                                if ((isSecondUpper && this.history[i].PriceBar[1] >= oNextDaySecond) ||
                                    (!isSecondUpper && this.history[i].PriceBar[1] <= oNextDaySecond)
                                    )
                                {
                                    succesCntSecond++;
                                    break;
                                }
                            }
                            break;
                        case ProbabilityScenario.OutOfRange:
                            // history[until] is start+days, in range by the same bound as in the
                            // other simulations.
                            if ((isSecondUpper && this.history[until].PriceBar[1] >= oNextDaySecond) ||
                                (!isSecondUpper && this.history[until].PriceBar[1] <= oNextDaySecond)
                                )
                            {
                                succesCntSecond++;
                            }
                            break;
                    }
                }
            }
            // Both shares are divided by all draws, so the second value is a joint probability of
            // first and second, not conditional on the first touch.
            return new ProbabilityResult((succesCntFirst / (double)this.simulationExamples), (succesCntSecond / (double)this.simulationExamples));
        }
        private void setDataGroup()
        {
            // Requests the span from historyPeriod years before now up to now for the asset's
            // HistoryType, with the fixed last argument 1440; the result replaces history, and it
            // may be null, which Calculate treats as no data.
            this.history = OptionTrader.getBarHistoryData(this.asset,
                Utils.getFormatedNow().AddYears(-historyPeriod).Ticks,
                Utils.getFormatedNow().Ticks,
                asset.HistoryType,
                1440);

            // Recorded only after the load, so a changed historyPeriod triggers a reload on the
            // next Calculate.
            this.cachedPeriod = this.historyPeriod;
        }
        #region PROPERTIES
        /// <summary>
        /// List of application properties in a ProbabilityAnalyzer
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                // Built fresh on each read, so every entry reflects the field values at that
                // moment.
                ArrayList prop = new ArrayList();

                string prSepGroupProbabiltySimulations = "#1#" + Localizer.getString("property.SeparatorGroup.ProbabilitySimulations");

                // The current model is passed as its int value; the ComboItem values 0, 1, 2 below
                // are what callBack casts back to the enum, so they must match the enum's numeric
                // values.
                DynProperty dp = new DynProperty(propertyPrefix + "SimulationModel", (int)simulationModel,
                    185, "property.Options analyzer");
                dp.SeparatorGroup = prSepGroupProbabiltySimulations;
                dp.SortIndex = 0;
                dp.COMBOBOX_TYPE = 0;
                dp.ObjectVariants = new object[] { new Utils.ComboItem(Localizer.getString("property." + propertyPrefix + ProbabilitySimulationModel.AbsolutePrices.ToString()), 0),
                                             new Utils.ComboItem(Localizer.getString("property." + propertyPrefix + ProbabilitySimulationModel.RelativePrices.ToString()), 1),
                                             new Utils.ComboItem(Localizer.getString("property." + propertyPrefix + ProbabilitySimulationModel.LogarithmicPrices.ToString()), 2)
                                         };
                prop.Add(dp);

                dp = new DynProperty(propertyPrefix + "SimulationExamples", this.simulationExamples, 0, "property.Options analyzer");
                dp.SeparatorGroup = prSepGroupProbabiltySimulations;
                dp.SortIndex = 1;
                // Minimal 100 applies only to this editor entry; callBack assigns whatever int it
                // receives.
                dp.Minimal = 100;
                dp.Increment = 1;
                prop.Add(dp);

                dp = new DynProperty(propertyPrefix + "Scenario", (int)scenario,
                    185, "property.Options analyzer");
                dp.SeparatorGroup = prSepGroupProbabiltySimulations;
                dp.SortIndex = 2;
                dp.COMBOBOX_TYPE = 0;
                dp.ObjectVariants = new object[] { new Utils.ComboItem(Localizer.getString("property." + propertyPrefix + ProbabilityScenario.OneTouch.ToString()), 0),
                                             new Utils.ComboItem(Localizer.getString("property." + propertyPrefix + ProbabilityScenario.OutOfRange.ToString()), 1),
                                         };
                prop.Add(dp);

                // CalculationType and Days have no separator group or sort index and use the
                // "property.hidden" category string; they are still read back in callBack.
                dp = new DynProperty(propertyPrefix + "CalculationType", (int)this.calculationType, 0, "property.hidden");
                prop.Add(dp);

                dp = new DynProperty(propertyPrefix + "Days", this.days, 0, "property.hidden");
                prop.Add(dp);

                // Changing this value only takes effect through the historyPeriod/cachedPeriod
                // comparison in Calculate, which then reloads the history.
                dp = new DynProperty(propertyPrefix + "HistoryPeriod", this.historyPeriod, 0, "property.Options analyzer");
                dp.SeparatorGroup = prSepGroupProbabiltySimulations;
                dp.SortIndex = 3;
                dp.Minimal = 1;
                dp.Increment = 1;
                prop.Add(dp);

                return prop;
            }
        }
        /// <summary>
        /// Callback for properties
        /// </summary>
        /// <param name="properties"></param>
        public void callBack(ArrayList properties)
        {
            // SIMULATION MODEL
            DynProperty dp = DynProperty.FindProperty(properties, propertyPrefix + "SimulationModel");
            // A property missing from the list leaves its field unchanged, so callers may pass
            // partial lists.
            if (dp != null)
            {
                // Unboxes to int before converting, so Value must hold a boxed int; any other
                // boxed type throws InvalidCastException.
                this.simulationModel = (ProbabilitySimulationModel)(int)dp.Value;
            }

            // SIMULATION EXAMPLES
            dp = DynProperty.FindProperty(properties, propertyPrefix + "SimulationExamples");
            if (dp != null)
            {
                this.simulationExamples = (int)dp.Value;
            }

            // SCENARIO
            dp = DynProperty.FindProperty(properties, propertyPrefix + "Scenario");
            if (dp != null)
            {
                this.scenario = (ProbabilityScenario)(int)dp.Value;
            }
            // SCENARIO
            dp = DynProperty.FindProperty(properties, propertyPrefix + "Scenario");
            if (dp != null)
            {
                this.scenario = (ProbabilityScenario)(int)dp.Value;
            }

            // HISTORY PERIOD
            dp = DynProperty.FindProperty(properties, propertyPrefix + "HistoryPeriod");
            if (dp != null)
            {
                // A new period does not reload the data here; the next Calculate sees it differ
                // from cachedPeriod and reloads then.
                this.historyPeriod = (int)dp.Value;
            }
            // CALCULATION TYPE
            dp = DynProperty.FindProperty(properties, propertyPrefix + "CalculationType");
            if (dp != null)
            {
                this.calculationType = (ProbabilityCalculationType)(int)dp.Value;
            }
            // DAYS
            dp = DynProperty.FindProperty(properties, propertyPrefix + "Days");
            if (dp != null)
            {
                // Larger values need more history, because Calculate returns null unless Count
                // exceeds days + 2.
                this.days = (int)dp.Value;
            }
        }
        #endregion
    }
}
