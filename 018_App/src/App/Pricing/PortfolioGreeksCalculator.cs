/*
 * Sums P&L and Greeks over the configured paper positions at one underlying price, plus one chosen
 * measure for each enabled scenario. Configure must run first to supply the positions, the
 * QuoteSnapshot whose Flags pick the scenarios, and the chart type. Before that, and again after
 * Dispose, CalculateTotals returns null. Per-unit values come from VolatilitySmileCalculator, are
 * scaled by a lot-adjusted size where noted and signed by side, then added into one GreeksTotals.
 * Scenario values are summed over all positions under each scenario index.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.commons.options;
using com.TalnoNor.Trading.util;
using OrderTypes;
using Position = global::Trading.Orders.PaperOrder;

namespace App.Pricing
{
    public class PortfolioGreeksCalculator : IDisposable
    {
        private List<Position> paperPositions;
        /// <summary>
        /// Source of the scenario Flags and an input to ApplyScenarioShift; when null, no scenario
        /// values are computed and ResultPL stays empty.
        /// </summary>
        private QuoteSnapshot calculationController;
        /// <summary>
        /// Picks the measure each scenario computes; it is PL until Configure sets it.
        /// </summary>
        private ChartTypeModel chartType;

        public PortfolioGreeksCalculator()
        {
            chartType = ChartTypeModel.PL;
        }
        /// <summary>
        /// valueX is the underlying price used for every position. An empty list gives zero for
        /// every total and an empty ResultPL.
        /// </summary>
        public GreeksTotals CalculateTotals(double valueX)
        {
            if (paperPositions == null)
            {
                return null;
            }
            GreeksTotals resultData = new GreeksTotals();
            foreach (Position position in paperPositions)
            {
                // Size is unsigned, and direction comes only from flagBuySell. For example, Amount
                // -3 with LotSize 100 and a non-REGULAR quoting type gives 300; a null
                // RealInstrument keeps the plain size.
                var amount = Math.Abs(position.Amount);
                if (position.RealInstrument != null && position.RealInstrument.QuotingType != com.TalnoNor.Trading.cache.QuotingType.REGULAR)
                {
                    amount = amount * position.RealInstrument.LotSize;
                }
                var plresult = 0.0;
                var resultValueDelta = 0.0;                
                // Starts at zero for each position and is passed by ref to ApplyScenarioShift,
                // which can change it. It is not reset inside the scenario loop, so each shift
                // starts from the value the previous scenario left.
                var interestRate = 0.0;               
                var valueVolatility = position.ImpliedVolatility;
                // True when PutCall is 0; it is passed to the delta, theta and rho calls, but not
                // to gamma or vega.
                var haveFlagBuySell = position.PutCall == 0;
                // The base call passes null as the last argument, where scenarios pass the shifted
                // volatility. Its delta feeds TotalDelta, while TotalDeltai is built separately
                // below.
                VolatilitySmileCalculator.CalculatePositionPnl(ref plresult, ref resultValueDelta, position, valueX, interestRate, null);                
                resultData.Pnl += plresult;
                if (!double.IsNaN(resultValueDelta))
                {
                    resultData.TotalDelta += resultValueDelta;
                }

                // A BuySell value of 10001 gives -1, and every other value gives +1.
                int flagBuySell = position.BuySell == 10001 ? -1 : 1;

                // Each Greek is computed per unit, scaled by amount and signed. A NaN result is
                // left out of its total, so one bad position cannot turn the sum into NaN.
                if (position.Instrument.isOptionSymbol())
                {
                    resultValueDelta = VolatilitySmileCalculator.CalculateDelta(haveFlagBuySell, interestRate, valueX, position.StrikePrice, position.DaysToExpire, valueVolatility, position.RiskFreeRate) * amount;
                    if (!double.IsNaN(resultValueDelta))
                    {
                        resultData.TotalDeltai += flagBuySell * resultValueDelta;
                    }

                    resultValueDelta = VolatilitySmileCalculator.CalculateGamma(interestRate, valueX, position.StrikePrice, position.DaysToExpire, valueVolatility, position.RiskFreeRate) * amount;
                    if (!double.IsNaN(resultValueDelta))
                    {
                        resultData.Gamma += flagBuySell * resultValueDelta;
                    }

                    resultValueDelta = VolatilitySmileCalculator.CalculateVega(interestRate, valueX, position.StrikePrice, position.DaysToExpire, valueVolatility, position.RiskFreeRate) * amount;
                    if (!double.IsNaN(resultValueDelta))
                    {
                        resultData.Vega += flagBuySell * resultValueDelta;
                    }

                    resultValueDelta = VolatilitySmileCalculator.CalculateTheta(haveFlagBuySell, interestRate, valueX, position.StrikePrice, position.DaysToExpire, valueVolatility, position.RiskFreeRate) * amount;
                    if (!double.IsNaN(resultValueDelta))
                    {
                        resultData.TotalTheta += flagBuySell * resultValueDelta;
                    }

                    resultValueDelta = VolatilitySmileCalculator.CalculateRho(haveFlagBuySell, interestRate, valueX, position.StrikePrice, position.DaysToExpire, valueVolatility, position.RiskFreeRate) * amount;
                    if (!double.IsNaN(resultValueDelta))
                    {
                        resultData.TotalRho += flagBuySell * resultValueDelta;
                    }
                }
                else if (position.Instrument.isFutureSymbol())
                {
                    resultValueDelta = amount * flagBuySell;
                    if (!double.IsNaN(resultValueDelta))
                    {
                        resultData.TotalDeltai += resultValueDelta;
                    }
                }

                if (calculationController != null)
                {
                    // Flags marks which scenarios are enabled; the key in ResultPL is the scenario
                    // index.
                    for (int i = 0; i < calculationController.Flags.Length; i++)
                    {
                        if (calculationController.Flags[i])
                        {
                            // Outputs and volatility are reset for each scenario, so nothing
                            // carries over from the base pass or an earlier scenario before the
                            // shift for index i.
                            plresult = 0.0;
                            resultValueDelta = 0.0;
                            valueVolatility = position.ImpliedVolatility;

                            VolatilitySmileCalculator.ApplyScenarioShift(
                                ref interestRate,
                                ref valueVolatility,
                                chartType,
                                calculationController,
                                position.DaysToExpire,
                                i);

                            if (position.Instrument.isOptionSymbol())
                            {
                                switch (chartType)
                                {
                                    case ChartTypeModel.PL:  // с учетом P&L от цены
                                        VolatilitySmileCalculator.CalculatePositionPnl(ref plresult, ref resultValueDelta, position, valueX, interestRate, valueVolatility);
                                        resultValueDelta *= flagBuySell;
                                        break;
                                    case ChartTypeModel.Delta:
                                        resultValueDelta = VolatilitySmileCalculator.CalculateDelta(haveFlagBuySell, interestRate, valueX, position.StrikePrice, position.DaysToExpire, valueVolatility, position.RiskFreeRate);
                                        break;
                                    case ChartTypeModel.Gamma:
                                        resultValueDelta = VolatilitySmileCalculator.CalculateGamma(interestRate, valueX, position.StrikePrice, position.DaysToExpire, valueVolatility, position.RiskFreeRate);
                                        break;
                                    case ChartTypeModel.Vega:
                                        resultValueDelta = VolatilitySmileCalculator.CalculateVega(interestRate, valueX, position.StrikePrice, position.DaysToExpire, valueVolatility, position.RiskFreeRate);
                                        break;
                                    case ChartTypeModel.Theta:
                                        resultValueDelta = VolatilitySmileCalculator.CalculateTheta(haveFlagBuySell, interestRate, valueX, position.StrikePrice, position.DaysToExpire, valueVolatility, position.RiskFreeRate);
                                        break;
                                    case ChartTypeModel.Rho:
                                        resultValueDelta = VolatilitySmileCalculator.CalculateRho(haveFlagBuySell, interestRate, valueX, position.StrikePrice, position.DaysToExpire, valueVolatility, position.RiskFreeRate);
                                        break;
                                    default:
                                        break;
                                }
                                resultValueDelta *= flagBuySell;
                            }
                            else if (position.Instrument.isFutureSymbol() && this.chartType == ChartTypeModel.Delta)
                            {
                                resultValueDelta = amount * flagBuySell;
                            }
                            resultValueDelta = Utils.ValueOrDefault(resultValueDelta, 0.0);

                            // With Flags [true, false, true] and two positions, ResultPL ends with
                            // keys 0 and 2, each holding the sum of both positions' values, and
                            // has no key 1.
                            if (resultData.ResultPL.ContainsKey(i))
                            {
                                resultData.ResultPL[i] += resultValueDelta;
                            }
                            else
                            {
                                resultData.ResultPL.Add(i, resultValueDelta);
                            }
                        }
                    }
                }
            }
            return resultData;
        }

        /// <summary>
        /// Stores the references without copying, so later edits to the list show up in the next
        /// CalculateTotals.
        /// </summary>
        public void Configure(List<Position> paperPositions, QuoteSnapshot infoFields, ChartTypeModel chartType)
        {
            this.paperPositions = paperPositions;
            this.calculationController = infoFields;         
            this.chartType = chartType;
        }

        /// <summary>
        /// Drops the references, so CalculateTotals returns null until Configure runs again;
        /// chartType is kept.
        /// </summary>
        public void Dispose()
        {
            paperPositions = null;
            calculationController = null;
        }
    }
}
