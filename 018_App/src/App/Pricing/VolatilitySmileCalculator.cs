/*
 * Prices option positions and turns them into chart series: payoff and model-value curves over a
 * range of underlier prices, per-position Greek curves, implied-volatility smiles per expiry, and
 * a model smile from three strike/volatility pillars. The Calculate wrappers all delegate to one
 * shared static pricing model chosen through ActiveModel, which the static constructor sets before
 * any wrapper can run. BuildPositionSeries walks a price grid and, for each position and scenario
 * line, calls ApplyScenarioShift and then CalculatePositionPnl or a Greek wrapper.
 * BuildVolatilitySmile calls BuildExpirySmile for each visible expiry. BuildExpirySmile reads
 * quotes through GetOptionQuotePrice, converts them to implied volatility in GetStrikeVolatility,
 * and then either plots by strike or buckets by rounded delta.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Pricing
{
    /// <summary>
    /// Логика оксготов
    /// </summary>
    public static class VolatilitySmileCalculator
    {
        #region Свойства

        /// <summary>
        /// Shared by every caller of this static class and kept in step with pricingModel only
        /// through the ActiveModel setter.
        /// </summary>
        private static PricingModelKind activeModelKind;
        /// <summary>
        /// Null until the static constructor runs the ActiveModel setter; every Calculate wrapper
        /// dereferences it.
        /// </summary>
        private static OptionPricingModel pricingModel;

        /// <summary>
        /// Модель расчета опционов.
        /// С автоматическим созданием класса реализации.
        /// </summary>
        public static PricingModelKind ActiveModel
        {
            get { return activeModelKind; }
            set
            {
                // The kind is stored before the factory call so the getter reports the requested
                // kind; the model instance is rebuilt on every set, even when the same kind is
                // assigned again.
                activeModelKind = value;
                pricingModel = OptionPricingModel.Create(activeModelKind);
            }
        }

        #endregion

        #region Публичные переменные

        /// <summary>
        /// Уровни для расчета волатильности Call
        /// </summary>
        public static double[] CallDeltaLevels = { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60, 65, 70, 75, 80, 85, 90, 95 };

        /// <summary>
        /// Уровни для расчета волатильности Put
        /// </summary>
        public static double[] PutDeltaLevels = { -5, -10, -15, -20, -25, -30, -35, -40, -45, 50, 45, 40, 35, 30, 25, 20, 15, 10, 5 };

        #endregion

        #region Константы

        /// <summary>
        /// Сглаживания улыбки
        /// </summary>
        const int SmileRoundingStep = 5;

        /// <summary>
        /// Максимальная стоимость в Punts
        /// </summary>
        public const int MaxDeltaPercent = 50;

        #endregion

        static VolatilitySmileCalculator()
        {
            // Assigning through the property rather than the field is what creates pricingModel;
            // without it the Calculate wrappers would have no model to call.
            ActiveModel = PricingModelKind.BlackScholes;
        }

        /// <summary>
        /// Возвращает изменение количества Punts
        /// </summary>
        /// <param name="a">Изменение Punts в текущем состоянии</param>
        /// <param name="nl">Изменение Punts в будущем состоянии</param>
        public static void CalculatePositionPnl(ref double a, ref double nl, global::Trading.Orders.PaperOrder position, double d, double srok = 0, double? _IV = null)
        {
            // a receives the payoff at underlier price d against the position price b, and nl
            // receives the model value at d less b; both are scaled by |ScaledAmount| here and by
            // the contract factor at the end. When _IV is given, it overrides the position's own
            // implied volatility.
            double b = position.Price;
            double c = _IV.HasValue ? _IV.Value : position.ImpliedVolatility;
            // e is DaysToExpire and is passed as the calendar-days argument of the model,
            // alongside srok.
            int e = position.DaysToExpire;
            double f = position.ScaledAmount;

            double g = 0;

            // Options use the payoff/model split below; anything else is valued linearly and nl
            // equals a.
            if (position.Instrument.isOptionSymbol())
            {
                // PutCall 0 is priced with isCall true and PutCall 1 with isCall false; any other
                // PutCall value leaves a and nl as the caller passed them, and only the contract
                // factor below is applied.
                if (position.PutCall == 0)
                {
                    if (position.BuySell == 10000)
                    {
                        // Worked example: strike 100, b 2, f 3, d 105 gives a = 5*3 - 3*2 = 9; at
                        // d 95 the intrinsic part is 0 and a = -6.
                        if (d - position.StrikePrice > 0) a = (d - position.StrikePrice) * Math.Abs(f) - Math.Abs(f) * b;
                        else a = -Math.Abs(f) * b;

                        // h is the model price at d with the scenario srok and volatility c, so nl
                        // = h*|f| - |f|*b.
                        double h = CalculateOptionPrice(true, srok, d, position.StrikePrice, e, c, position.RiskFreeRate);

                        nl = h * Math.Abs(f) - Math.Abs(f) * b;
                    }
                    else if (position.BuySell == 10001)
                    {
                        // The 10001 side uses the same terms as the 10000 side with opposite
                        // signs, so the example above gives a = -9 here.
                        if (d - position.StrikePrice > 0) a = -1 * (d - position.StrikePrice) * Math.Abs(f) + Math.Abs(f) * b;
                        if (d - position.StrikePrice <= 0) a = 0 + Math.Abs(f) * b;

                        nl = -1 * CalculateOptionPrice(true, srok, d, position.StrikePrice, e, c, position.RiskFreeRate) * Math.Abs(f) + Math.Abs(f) * b;
                    }
                    else
                    {
                        // BuySell values other than 10000 and 10001 contribute nothing.
                        a = 0.0;
                        nl = 0.0;
                    }
                }

                if (position.PutCall == 1)
                {
                    if (position.BuySell == 10000)
                    {
                        // Put intrinsic is the strike minus d when d is below the strike; e.g.
                        // strike 100, d 90, b 3, f 2 gives a = 10*2 - 2*3 = 14.
                        if (d - position.StrikePrice < 0) a = -1 * (d - position.StrikePrice) * Math.Abs(f) - Math.Abs(f) * b;
                        if (d - position.StrikePrice >= 0) a = -Math.Abs(f) * b;

                        nl = CalculateOptionPrice(false, srok, d, position.StrikePrice, e, c, position.RiskFreeRate) * Math.Abs(f) - Math.Abs(f) * b;
                    }
                    else if (position.BuySell == 10001)
                    {
                        if (d - position.StrikePrice < 0) a = (d - position.StrikePrice) * Math.Abs(f) + Math.Abs(f) * b;
                        if (d - position.StrikePrice >= 0) a = 0 + Math.Abs(f) * b;

                        nl = -1 * CalculateOptionPrice(false, srok, d, position.StrikePrice, e, c, position.RiskFreeRate) * Math.Abs(f) + Math.Abs(f) * b;
                    }
                    else
                    {
                        a = 0.0;
                        nl = 0.0;
                    }
                }
            }
            else
            {
                // Non-option positions use linear P/L (d - b)*|f|, with the sign flipped for
                // 10001; e.g. b 50, d 53, f 10 gives 30 before the factor.
                if (position.BuySell == 10000) a = (d - b) * Math.Abs(f);
                else if (position.BuySell == 10001) a = -1 * (d - b) * Math.Abs(f);
                else
                    a = 0;

                // A linear position has no model value, so the future curve equals the payoff.
                nl = a;
            }


            // Applied after both branches, so every result, including the zeroed ones, ends in the
            // same units.
            g = OrderTypes.Position2.GetContractFactor(position.Instrument);
            a = a * g;
            nl = nl * g;
        }

        /// <summary>
        /// Each wrapper forwards its arguments unchanged to the model selected by ActiveModel, so
        /// results change when ActiveModel is reassigned.
        /// </summary>
        public static double CalculateImpliedVolatility(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double Price, double Int_Rate)
        { return pricingModel.ImpliedVolatility(isCall, srok, S_base, X_strike, Srok_calend, Price, Int_Rate); }
        public static double CalculateOptionPrice(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate)
        { return pricingModel.TheoreticalPrice(isCall, srok, S_base, X_strike, Srok_calend, IV, Int_Rate); }
        public static double CalculateDelta(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate)
        { return pricingModel.Delta(isCall, srok, S_base, X_strike, Srok_calend, IV, Int_Rate); }
        public static double CalculateVega(double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate)
        { return pricingModel.Vega(srok, S_base, X_strike, Srok_calend, IV, Int_Rate); }
        public static double CalculateGamma(double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate)
        { return pricingModel.Gamma(srok, S_base, X_strike, Srok_calend, IV, Int_Rate); }
        public static double CalculateTheta(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate)
        { return pricingModel.Theta(isCall, srok, S_base, X_strike, Srok_calend, IV, Int_Rate); }
        /// <summary>
        /// Unlike the other wrappers, Rho takes the calendar days as a double.
        /// </summary>
        public static double CalculateRho(bool isCall, double srok, double S_base, double X_strike, double Srok_calend, double IV, double Int_Rate)
        { return pricingModel.Rho(isCall, srok, S_base, X_strike, Srok_calend, IV, Int_Rate); }

        /// <summary>
        /// Изменяет дни и волатильность в зависимости от типа графика
        /// </summary>
        public static void ApplyScenarioShift(ref double srok, ref double IV, com.TalnoNor.Trading.commons.options.ChartTypeModel chartTypeModel, QuoteSnapshot optionsinfofields, int days_to_expire, int lineIndex)
        {
            // A line whose flag is off keeps the caller's srok (0 in BuildPositionSeries) and the
            // position's unshifted IV.
            if (!optionsinfofields.Flags[lineIndex])
            {
                return;
            }

            // In Date mode the one shared Price sets srok for every line; otherwise each line uses
            // its own Values entry.
            srok = optionsinfofields.Mode == PricingMode.Date ?
                optionsinfofields.Price :
                optionsinfofields.Values[lineIndex];

            // In Volatility mode Price is the shared volatility shift and srok comes from Values;
            // in any mode other than Date or Volatility, both srok and the shift come from the
            // same Values entry.
            double delta = optionsinfofields.Mode == PricingMode.Volatility ?
                optionsinfofields.Price :
                optionsinfofields.Values[lineIndex];

            // In P/L charts the days are capped at expiry and the shifted volatility is
            // floored at 0. In other charts, days at or past expiry reset to 0, and a shift that
            // would make IV non-positive is ignored.
            if (chartTypeModel == com.TalnoNor.Trading.commons.options.ChartTypeModel.PL)
            {
                if (srok > days_to_expire) srok = days_to_expire;

                // The shift is in percentage points: IV 0.30 with shift 5 becomes 0.35, and with
                // shift -40 the sum is -0.10, so IV is clamped to 0.
                IV = IV + (delta / 100) > 0 ? IV + (delta / 100) : 0.0;
            }
            else
            {
                if (srok >= days_to_expire) srok = 0;

                // The same shift of -40 on IV 0.30 leaves IV at 0.30 here instead of clamping it.
                if (IV + (delta / 100) > 0) IV = IV + (delta / 100);
            }
        }

        public static List<PlotSeries> BuildPositionSeries(com.TalnoNor.Trading.commons.options.ChartTypeModel ChartTypeModel, List<global::Trading.Orders.PaperOrder> poses, QuoteSnapshot optionsinfofields, out double basePrice)
        {
            // basePrice is set to 0 first so it has a value on the early-return paths, which
            // return null rather than an empty list.
            basePrice = 0;
            // Only the first position's instrument and underlier are checked, and the underlier
            // price read from poses[0] is applied to every position.
            if (poses == null || poses.Count == 0 || poses[0].Instrument == null || poses[0].ForwardBaseInstrument == null)
                return null;

            double d = GetUnderlierPrice(poses[0].ForwardBaseInstrument, poses[0].Account);

            // A negative underlier price aborts the chart; 0 is accepted.
            if (d < 0)
                return null;

            basePrice = d;

            PlotSeries item_Profit_Loss = new PlotSeries();

            // -1 marks the minimum as not yet set; the maximum relies on any real strike being
            // above -1.
            double maxStrikePrice = -1;
            double minStrikePrice = -1;

            double deltaX = 0.0;

            for (int i = 0; i < poses.Count; i++)
            {
                // A zero strike is replaced by the underlier price so that the position still
                // anchors the range.
                double _s = poses[i].StrikePrice == 0 ? basePrice : poses[i].StrikePrice;

                if (_s < minStrikePrice || minStrikePrice == -1)
                {
                    minStrikePrice = _s;
                }
                if (_s > maxStrikePrice)
                {
                    maxStrikePrice = _s;
                }
            }

            // Extends the range to include the underlier price; the else-if is enough because a
            // minimum above basePrice means the maximum is above it too.
            if (minStrikePrice > basePrice)
            {
                minStrikePrice = basePrice;
            }
            else if (maxStrikePrice < basePrice)
            {
                maxStrikePrice = basePrice;
            }

            // A single distinct strike gives a range of ±50% around it, e.g. 100 becomes 50..150.
            if (minStrikePrice == maxStrikePrice)
            {
                minStrikePrice -= 0.5 * minStrikePrice;
                maxStrikePrice += 0.5 * maxStrikePrice;
            }
            else
            {
                // Otherwise the range becomes the midpoint ±50% of the midpoint, not the strike
                // spread: strikes 80 and 120 with basePrice 100 give midpoint 100 and range
                // 50..150.
                deltaX = (minStrikePrice + maxStrikePrice) / 2;
                minStrikePrice = deltaX - 0.5 * deltaX;
                maxStrikePrice = deltaX + 0.5 * deltaX;
            }

            // deltaX is reused here as the grid step over 500 intervals, so 50..150 steps by 0.2
            // and gives about 501 x values, depending on floating-point accumulation.
            deltaX = (maxStrikePrice - minStrikePrice) / 500;

            double x = minStrikePrice;

            // itemExp and itemCalc carry the base lines; itemDelta..itemRho are five scenario
            // slots tied to Flags[0..4], holding shifted P/L curves in the P/L chart and shifted
            // curves of the chosen Greek in other charts.
            PlotSeries itemExp = new PlotSeries();
            PlotSeries itemCalc = new PlotSeries();

            PlotSeries itemDelta = new PlotSeries();
            PlotSeries itemGamma = new PlotSeries();
            PlotSeries itemVega = new PlotSeries();
            PlotSeries itemTheta = new PlotSeries();
            PlotSeries itemRho = new PlotSeries();

            // P/L chart: for each grid x, sums over positions the payoff for itemExp and the model
            // value for the base line and for each scenario line.
            if (ChartTypeModel == com.TalnoNor.Trading.commons.options.ChartTypeModel.PL)
            {
                while (x <= maxStrikePrice)
                {
                    double calcRes = 0;

                    // Slot 0 is the unshifted model line and slots 1..5 are the scenario lines;
                    // Flags must hold exactly five entries, because _srok has six slots and
                    // Flags[0..4] are read below.
                    double[] _srok = new double[6];

                    for (int i = 0; i < poses.Count; i++)
                    {
                        // Positions with Analyze off are left out of the P/L chart only. The
                        // Greek branch below includes every position.
                        if (!poses[i].Analyze)
                            continue;

                        double tres = 0.0;

                        // Per-line nl results for this position: index 0 is the base line and
                        // index j is the line for Flags[j-1].
                        double[] IV = new double[optionsinfofields.Flags.Length + 1];

                        for (int j = 0; j < optionsinfofields.Flags.Length + 1; j++)
                        {
                            // srok and BaseIV are reset for each line so that one scenario's shift
                            // does not carry into the next.
                            double srok = 0.0;

                            int days_to_expire = poses[i].DaysToExpire;

                            double BaseIV = poses[i].ImpliedVolatility;

                            if (j > 0) ApplyScenarioShift(ref srok, ref BaseIV, ChartTypeModel, optionsinfofields, days_to_expire, j - 1);

                            // For j 0 the null volatility makes CalculatePositionPnl use the
                            // position's own IV; tres is overwritten on every j, and only its j 0
                            // value is added to calcRes.
                            CalculatePositionPnl(ref tres, ref IV[j], poses[i], x, srok, j <= 0 ? null : new double?(BaseIV));
                            if (j == 0 && !double.IsNaN(tres))
                                calcRes += tres;

                            // NaN results from the model are dropped so they do not turn the whole
                            // sum for that x into NaN.
                            if (!double.IsNaN(IV[j]))
                                _srok[j] += IV[j];
                        }
                    }

                    // itemExp gets the summed payoff, itemCalc the base model line, and
                    // item_Profit_Loss a zero line over the same x values.
                    itemExp.AddPoint(new PlotPoint(x, calcRes));
                    itemCalc.AddPoint(new PlotPoint(x, _srok[0]));
                    item_Profit_Loss.AddPoint(new PlotPoint(x, 0));

                    // A scenario series gets points only when its flag is on; otherwise it stays
                    // empty but is still returned.
                    if (optionsinfofields.Flags[0])
                        itemDelta.AddPoint(new PlotPoint(x, _srok[1]));
                    if (optionsinfofields.Flags[1])
                        itemGamma.AddPoint(new PlotPoint(x, _srok[2]));
                    if (optionsinfofields.Flags[2])
                        itemVega.AddPoint(new PlotPoint(x, _srok[3]));
                    if (optionsinfofields.Flags[3])
                        itemTheta.AddPoint(new PlotPoint(x, _srok[4]));
                    if (optionsinfofields.Flags[4])
                        itemRho.AddPoint(new PlotPoint(x, _srok[5]));

                    x += deltaX;
                }
            }
            else
            {
                // Greek chart: same grid and scenario lines, but each position contributes the
                // Greek named by ChartTypeModel scaled by |ScaledAmount|, and itemExp stays empty.
                while (x <= maxStrikePrice)
                {
                    double[] _srok = new double[6];

                    for (int i = 0; i < poses.Count; i++)
                    {
                        // Entries stay 0 for positions that match neither branch below, such as
                        // futures on a non-Delta chart.
                        double[] seriesData = new double[optionsinfofields.Flags.Length + 1];

                        for (int n = 0; n < optionsinfofields.Flags.Length + 1; n++)
                        {
                            double srok = 0.0;

                            int days_to_expire = poses[i].DaysToExpire;

                            double baseIV = poses[i].ImpliedVolatility;

                            if (n > 0) ApplyScenarioShift(ref srok, ref baseIV, ChartTypeModel, optionsinfofields, days_to_expire, n - 1);

                            if (poses[i].Instrument.isOptionSymbol())
                            {
                                // PutCall 0 is the call; every other PutCall value is treated as a
                                // put here.
                                bool isCall = poses[i].PutCall == 0;
                                double pos_Amount = poses[i].ScaledAmount;

                                if (ChartTypeModel == com.TalnoNor.Trading.commons.options.ChartTypeModel.Delta)
                                {
                                    // Greeks use the grid x as the underlier price together with
                                    // the scenario srok and volatility; the magnitude comes from
                                    // |ScaledAmount| and the sign from BuySell below.
                                    seriesData[n] = CalculateDelta(isCall, srok, x, poses[i].StrikePrice, poses[i].DaysToExpire, baseIV, poses[i].RiskFreeRate) * Math.Abs(pos_Amount);
                                }
                                else if (ChartTypeModel == com.TalnoNor.Trading.commons.options.ChartTypeModel.Gamma)
                                {
                                    seriesData[n] = CalculateGamma(srok, x, poses[i].StrikePrice, poses[i].DaysToExpire, baseIV, poses[i].RiskFreeRate) * Math.Abs(pos_Amount);
                                }
                                else if (ChartTypeModel == com.TalnoNor.Trading.commons.options.ChartTypeModel.Vega)
                                {
                                    seriesData[n] = CalculateVega(srok, x, poses[i].StrikePrice, poses[i].DaysToExpire, baseIV, poses[i].RiskFreeRate) * Math.Abs(pos_Amount);
                                }
                                else if (ChartTypeModel == com.TalnoNor.Trading.commons.options.ChartTypeModel.Theta)
                                {
                                    seriesData[n] = CalculateTheta(isCall, srok, x, poses[i].StrikePrice, poses[i].DaysToExpire, baseIV, poses[i].RiskFreeRate) * Math.Abs(pos_Amount);
                                }
                                else if (ChartTypeModel == com.TalnoNor.Trading.commons.options.ChartTypeModel.Rho)
                                {
                                    seriesData[n] = CalculateRho(isCall, srok, x, poses[i].StrikePrice, poses[i].DaysToExpire, baseIV, poses[i].RiskFreeRate) * Math.Abs(pos_Amount);
                                }
                                // BuySell 10001 flips the sign after scaling; any other value
                                // keeps it positive.
                                if (poses[i].BuySell == 10001)
                                    seriesData[n] = seriesData[n] * -1;
                            }
                            else if (poses[i].Instrument.isFutureSymbol() && ChartTypeModel == com.TalnoNor.Trading.commons.options.ChartTypeModel.Delta)
                            {
                                // A future adds a constant delta of |Amount| (not ScaledAmount),
                                // signed by BuySell, so its contribution is flat across x.
                                seriesData[n] = 1 * Math.Abs(poses[i].Amount) * (poses[i].BuySell == 10001 ? -1 : 1);
                            }

                            if (!double.IsNaN(seriesData[n]))
                                _srok[n] += seriesData[n];
                        }
                    }

                    // Same output layout as the P/L branch, without itemExp points.
                    item_Profit_Loss.AddPoint(new PlotPoint(x, 0));
                    itemCalc.AddPoint(new PlotPoint(x, _srok[0]));
                    if (optionsinfofields.Flags[0])
                        itemDelta.AddPoint(new PlotPoint(x, _srok[1]));
                    if (optionsinfofields.Flags[1])
                        itemGamma.AddPoint(new PlotPoint(x, _srok[2]));
                    if (optionsinfofields.Flags[2])
                        itemVega.AddPoint(new PlotPoint(x, _srok[3]));
                    if (optionsinfofields.Flags[3])
                        itemTheta.AddPoint(new PlotPoint(x, _srok[4]));
                    if (optionsinfofields.Flags[4])
                        itemRho.AddPoint(new PlotPoint(x, _srok[5]));


                    x += deltaX;
                }
            }

            // Fixed order that callers can index: zero line, base model line, payoff line, then
            // the five scenario slots.
            return new List<PlotSeries>() { item_Profit_Loss, itemCalc, itemExp, itemDelta, itemGamma, itemVega, itemTheta, itemRho };
        }

        /// <summary>
        /// Расчет кривой волатильности
        /// </summary>
        public static List<PlotSeries> BuildVolatilitySmile(IInstrument optInstrument, IInstrument forvardBaseInstrument, ViewMode volatilitySmileType,
            Dictionary<OrderTypes.ExpiryDate, bool> visibility, OrderTypes.TimeFrame IV_CalculateStyle, out double basePrice, com.TalnoNor.Trading.util.VolatilitySmileUnderlierPriceType underlierPriceType,
            List<decimal> atmStrikes = null)
        {
            // items collects one smile per visible expiry; an exception is logged and the smiles
            // built so far are returned, while a missing series or underlier returns null.
            basePrice = 0;

            List<PlotSeries> items = new List<PlotSeries>();
            try
            {


                // Chooses the forward or the option instrument by the current session mode; a
                // result that is not a CachedInstrument becomes null.
                global::Trading.Orders.CachedInstrument opt = ResolveOptionSeries(forvardBaseInstrument, optInstrument);

                if (opt == null || forvardBaseInstrument == null)
                    return null;

                var dates = opt.GetExpDates(forvardBaseInstrument);
                // The underlier price is read once and shared by all expiries.
                double basePrice1 = GetUnderlierPrice(forvardBaseInstrument);

                basePrice = basePrice1;

                for (int i = 0; i < dates.Count; i++)
                {
                    // Expiries missing from visibility are drawn; only an explicit false hides
                    // one.
                    if (visibility.ContainsKey(dates[i]) && !visibility[dates[i]])
                        continue;

                    // No model is passed, so strike volatilities come from the shared ActiveModel
                    // with rate 0.
                    items.Add(BuildExpirySmile(forvardBaseInstrument, optInstrument, dates[i], IV_CalculateStyle, basePrice, volatilitySmileType, underlierPriceType, null, 0, atmStrikes));
                }
            }
            catch (Exception ex)
            {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }

            return items;
        }

        /// <summary>
        /// Цена последней сделки по символу
        /// </summary>
        public static double GetLastTradePrice(IInstrument optInstrument, string tradableId, int routeId)
        {
            // -1 marks no trade; any non-positive price, including a missing trade, ends as 0,
            // which callers take as no price.
            double opL = -1;

            var data = optInstrument.DataCache.QuoteController as TradeHistory.QuoteCache;

            com.TalnoNor.Trading.message.Quote3Message msg = data.GetLastTrade(tradableId, routeId);

            if (msg != null)
            {
                opL = msg.Price;
            }

            return opL > 0 ? opL : 0;
        }

        /// <summary>
        /// Получить переданный инструмент база для расчета улыбки.
        /// </summary>
        public static global::Trading.Orders.CachedInstrument ResolveOptionSeries(IInstrument forward, IInstrument option)
        {
            // Forward session mode selects the forward instrument for strike lookups; any other
            // mode selects the option instrument.
            return (com.TalnoNor.Trading.util.Utils.CurrentSession == global::Charting.InstrumentMode.Forward ? forward : option) as global::Trading.Orders.CachedInstrument;
        }

        /// <summary>
        /// Кривая формирования волатильности
        /// </summary>
        public static PlotSeries BuildExpirySmile(IInstrument forward, IInstrument option, OrderTypes.ExpiryDate expDate, OrderTypes.TimeFrame IV_CalculateStyle, double basePrice, ViewMode volatilitySmileType,
            com.TalnoNor.Trading.util.VolatilitySmileUnderlierPriceType underlierPriceType, OptionPricingModel model = null, double int_Rate = 0,
            List<decimal> atmStrikes = null)
        {
            PlotSeries item = new PlotSeries();



            // Whole days to expiry, truncated and then increased by one: 2.6 days gives 3, and an
            // expiry 0.4 days away gives 1.
            int daysToExpire = (int)(expDate.Date - com.TalnoNor.Trading.util.Utils.ServerTime).TotalDays + 1;

            global::Trading.Orders.CachedInstrument opt = ResolveOptionSeries(forward, option);

            // Strikes are walked in ascending price order, which fixes the point order in strike
            // mode.
            var strikes = opt.GetAllStrikePricesSettings(expDate).OrderBy(s => s.StrikePrice);

            // The comparer orders negatives from -5 down to -45 and then positives from high to
            // low, so keys follow PutDeltaLevels as written (-5..-45, then 50..5), and the call
            // levels come out as 95..5.
            SortedDictionary<double, StrikeBucket> _listOfY = new SortedDictionary<double, StrikeBucket>(new StrikeOrderComparer());

            // Delta mode pre-creates one empty bucket per level, so only these levels can receive
            // values; each label is the level's magnitude as text.
            if (underlierPriceType == com.TalnoNor.Trading.util.VolatilitySmileUnderlierPriceType.Delta)
            {
                // Combined uses the signed put levels; Call and Put use the call levels, with
                // delta taken as an absolute value.
                double[] arr = volatilitySmileType == ViewMode.Combined ? PutDeltaLevels : CallDeltaLevels;
                for (int i = 0; i < arr.Length; i++)
                {
                    _listOfY.Add(arr[i], new StrikeBucket(Math.Abs(arr[i]).ToString()));
                }
            }

            if (strikes != null)
            {
                double _data = 0;

                foreach (com.TalnoNor.Trading.cache.StrikePriceSettings s in strikes)
                {
                    // Single-side views skip strikes where that side is disabled; Combined checks
                    // neither flag.
                    if (volatilitySmileType == ViewMode.Call && !s.CallEnabled)
                        continue;
                    else if (volatilitySmileType == ViewMode.Put && !s.PutEnabled)
                        continue;

                    double? _calcResult = null;

                    if (volatilitySmileType != ViewMode.Combined)
                    {
                        bool isCall = volatilitySmileType == ViewMode.Call ? true : false;

                        // null means no usable quote or implied volatility, and the strike then
                        // adds nothing.
                        _calcResult = GetStrikeVolatility(opt, forward, expDate, s, IV_CalculateStyle, isCall, daysToExpire, basePrice, model, int_Rate);

                        if (underlierPriceType == com.TalnoNor.Trading.util.VolatilitySmileUnderlierPriceType.Delta && _calcResult.HasValue)
                        {
                            // Delta is computed with srok 0 at the smile's underlier price and
                            // expressed as an absolute percentage, e.g. 0.25 becomes 25.
                            _data = Math.Abs(100 * CalculateDelta(isCall, 0, basePrice, s.StrikePrice, daysToExpire, _calcResult.Value, int_Rate));
                        }
                    }
                    else
                    {
                        // Combined needs the ATM strike band; without it every strike is skipped
                        // and the smile is empty.
                        if (atmStrikes == null || atmStrikes.Count == 0)
                            continue;

                        // Sorts the caller's list in place on every strike so that its first and
                        // last entries bound the band.
                        atmStrikes.Sort();

                        decimal minAtmStrike = atmStrikes[0];
                        decimal maxAtmStrike = atmStrikes[atmStrikes.Count - 1];

                        // Above the band the call side is used, giving a positive delta; below it
                        // the put side is used, giving a negative delta that matches the negative
                        // put levels.
                        if ((decimal)s.StrikePrice > maxAtmStrike)
                        {
                            _calcResult = GetStrikeVolatility(opt, forward, expDate, s, IV_CalculateStyle, true, daysToExpire, basePrice, model, int_Rate);

                            if (underlierPriceType == com.TalnoNor.Trading.util.VolatilitySmileUnderlierPriceType.Delta && _calcResult.HasValue)
                            {
                                _data = 100 * CalculateDelta(true, 0, basePrice, s.StrikePrice, daysToExpire, _calcResult.Value, int_Rate);
                            }
                        }
                        else if ((decimal)s.StrikePrice < minAtmStrike)
                        {
                            _calcResult = GetStrikeVolatility(opt, forward, expDate, s, IV_CalculateStyle, false, daysToExpire, basePrice, model, int_Rate);

                            if (underlierPriceType == com.TalnoNor.Trading.util.VolatilitySmileUnderlierPriceType.Delta && _calcResult.HasValue)
                            {
                                _data = 100 * CalculateDelta(false, 0, basePrice, s.StrikePrice, daysToExpire, _calcResult.Value, int_Rate);
                            }
                        }
                        else
                        {
                            // Inside the band both sides are priced, and the point's volatility is
                            // their mean only when both exist.
                            var _c = GetStrikeVolatility(opt, forward, expDate, s, IV_CalculateStyle, true, daysToExpire, basePrice, model, int_Rate);
                            var _p = GetStrikeVolatility(opt, forward, expDate, s, IV_CalculateStyle, false, daysToExpire, basePrice, model, int_Rate);

                            if (underlierPriceType == com.TalnoNor.Trading.util.VolatilitySmileUnderlierPriceType.Delta)
                            {
                                if (_c.HasValue)
                                {
                                    // In delta mode the call volatility is also added directly to
                                    // the bucket at its rounded call delta.
                                    _data = 100 * CalculateDelta(true, 0, basePrice, s.StrikePrice, daysToExpire, _c.Value, int_Rate);

                                    _data = com.TalnoNor.Trading.util.Utils.RoundToNearestStep(_data, SmileRoundingStep);

                                    // A rounded call delta above 50, or below 5 in size, skips the
                                    // whole strike, put side included.
                                    if (_data > MaxDeltaPercent || Math.Abs(_data) < SmileRoundingStep)
                                        continue;
                                    else
                                    {
                                        _listOfY[_data].Values.Add(_c.Value);
                                    }
                                }
                                if (_p.HasValue)
                                {
                                    // After this line _data holds the unrounded put delta, so the
                                    // averaged volatility below is bucketed by put delta; a put
                                    // delta beyond ±50 skips the strike.
                                    _data = 100 * CalculateDelta(false, 0, basePrice, s.StrikePrice, daysToExpire, _p.Value, int_Rate);

                                    if (Math.Abs(_data) > MaxDeltaPercent)
                                        continue;
                                }
                                
                            }

                            if (_c.HasValue && _p.HasValue)
                            {
                                // e.g. call IV 0.22 and put IV 0.24 give 0.23.
                                _calcResult = ((double)_c.Value + (double)_p.Value) / 2;
                            }
                        }
                    }

                    // Strike mode plots the volatility at the strike, labelled with the strike;
                    // delta mode only fills buckets here and plots them after the loop.
                    if (_calcResult.HasValue)
                    {
                        if (underlierPriceType == com.TalnoNor.Trading.util.VolatilitySmileUnderlierPriceType.Delta)
                        {
                            // Rounded with step 5; magnitudes under 5 are dropped because no
                            // bucket exists for them.
                            _data = com.TalnoNor.Trading.util.Utils.RoundToNearestStep(_data, SmileRoundingStep);

                            if (Math.Abs(_data) < SmileRoundingStep)
                                continue;

                            if (volatilitySmileType == ViewMode.Combined)
                            {
                                // -50 is folded to 50 because PutDeltaLevels contains 50, not -50,
                                // so both sides at that level share one bucket.
                                if (_data == -MaxDeltaPercent)
                                {
                                    _data = Math.Abs(_data);
                                }
                            }

                            // Rounded values with no pre-built bucket, such as 55 in Combined, are
                            // dropped.
                            if (_listOfY.ContainsKey(_data))
                            {
                                _listOfY[_data].Values.Add(_calcResult.Value);
                            }
                        }
                        else
                            item.AddPoint(new PlotPoint(s.StrikePrice, (double)_calcResult.Value, s.StrikePrice.ToString()));
                    }
                }
            }
            // Each non-empty bucket becomes one point at an integer x index, with the average of
            // its volatilities as y.
            if (underlierPriceType == com.TalnoNor.Trading.util.VolatilitySmileUnderlierPriceType.Delta)
            {
                double[] arr = volatilitySmileType == ViewMode.Combined ? PutDeltaLevels : CallDeltaLevels;

                var keys = _listOfY.Keys.ToList();

                // Put points are added in ascending delta order; Call and Combined points follow
                // the comparer's order.
                if (volatilitySmileType == ViewMode.Put)
                    keys.Sort();

                foreach (var x in keys)
                {
                    if (_listOfY[x].Values.Count == 0)
                        continue;

                    // Index example: in the Call view, 95 (array position 18) maps to 0 and 5 maps
                    // to 18; Put and Combined use the array position as is, so 5 maps to 0 in Put
                    // and -5 maps to 0 in Combined.
                    int i = volatilitySmileType == ViewMode.Call ? arr.Length - 1 - Array.IndexOf(arr, x) : Array.IndexOf(arr, x);
                    item.AddPoint(new PlotPoint(i, _listOfY[x].Values.Average(), _listOfY[x].Label));
                }
            }

            return item;
        }

        /// <summary>
        /// Collects every volatility that rounds to one delta level; the label goes onto the
        /// averaged point.
        /// </summary>
        class StrikeBucket
        {
            public StrikeBucket(string yStr)
            {
                Values = new List<double>();
                Label = yStr;
            }

            public List<double> Values;
            public string Label;
        }

        /// <summary>
        /// Сортировка графика опционов
        /// </summary>
        class StrikeOrderComparer : IComparer<double>
        {
            /// <summary>
            /// Order produced: negatives first, nearest to zero first, then 0, then positives from
            /// largest to smallest.
            /// </summary>
            public int Compare(double x, double y)
            {
                if (x == y)
                    return 0;
                else if (x < 0 && y < 0)
                    return y.CompareTo(x);
                else if (x > 0 && y > 0)
                    return y.CompareTo(x);
                else if (x >= 0 && y <= 0)
                    return 1;
                else if (x <= 0 && y >= 0)
                    return -1;
                // Reached only when a NaN is compared, and such pairs are treated as equal.
                return 0;
            }
        }

        /// <summary>
        /// Расчет точки маркера
        /// </summary>
        private static double? GetStrikeVolatility(global::Trading.Orders.CachedInstrument instr, IInstrument forward, OrderTypes.ExpiryDate expDate, com.TalnoNor.Trading.cache.StrikePriceSettings strikeSettings, OrderTypes.TimeFrame IV_CalculateStyle, bool isCall, int daysToExpire, double basePrice, OptionPricingModel model, double int_Rate)
        {
            // iV holds the quoted option price, not a volatility; 0 means no usable price, and the
            // strike yields null.
            double iV = GetOptionQuotePrice(instr, forward, expDate.Date, strikeSettings, IV_CalculateStyle, isCall);

            if (iV == 0)
                return null;

            // A supplied model takes precedence over the shared ActiveModel; srok is 0 and the
            // rate is int_Rate.
            double result = model == null ?
                CalculateImpliedVolatility(isCall, 0, basePrice, strikeSettings.StrikePrice, daysToExpire, iV, int_Rate) :
                model.ImpliedVolatility(isCall, 0, basePrice, strikeSettings.StrikePrice, daysToExpire, iV, int_Rate);

            // Volatilities at or below 0.0001 are treated as no result.
            if (result <= 0.0001)
                return null;

            return result;
        }

        public static double GetUnderlierPrice(IInstrument underlier, com.TalnoNor.Trading.cache.Account account = null)
        {
            // The last quote's spread value is preferred and Level1's last price is the fallback,
            // both read for the given account, which may be null.
            if (underlier.LastQuote != null)
                return underlier.LastQuote.LastSpread(account, underlier);

            return underlier.Level1.getLastPrice(account);
        }

        /// <summary>
        /// Получить цену опциона из котировки
        /// </summary>
        /// <param name="optInstrument">Коитрованный инструмент</param>
        /// <param name="forvardBaseInstrument">Базовый инструмент</param>
        /// <param name="expDate">Дата экспирации</param>
        /// <param name="strikePriceSettings">Страйк</param>
        /// <param name="IV_CalculateStyle">Волатильность по чему считать</param>
        /// <param name="isCall">Call или Put</param>
        public static double GetOptionQuotePrice(IInstrument optInstrument, IInstrument forvardBaseInstrument, DateTime expDate, com.TalnoNor.Trading.cache.StrikePriceSettings strikePriceSettings, OrderTypes.TimeFrame IV_CalculateStyle, bool isCall)
        {
            double iV = 0;

            var data = optInstrument.DataCache.QuoteController as TradeHistory.QuoteCache;

            com.TalnoNor.Trading.message.QuoteMessage quote = null;
            // The tradable id selects the call or put contract at this strike.
            string tradableId = isCall ? strikePriceSettings.TradableIdCall : strikePriceSettings.TradableIdPut;
            int routeId = optInstrument.RouteId;

            // Tries the instrument's RouteId first and then QuoteRouteId; the route finally chosen
            // is also used for the last-trade lookup below.
            quote = data.GetLastQuote(tradableId, routeId);

            if (quote == null)
            {
                routeId = optInstrument.QuoteRouteId;
                quote = data.GetLastQuote(tradableId, routeId);
            }

            // No quote on either route gives 0.
            if (quote == null)
                return iV;

            double ask;
            double bid;

            ExtractAskBid(quote, out ask, out bid);

            // placeBid uses the ask; with ask 0 it falls into the else block, where no branch
            // matches, so the result stays 0.
            if (IV_CalculateStyle == OrderTypes.TimeFrame.placeBid && ask != 0)
            {
                iV = ask;
            }
            else
            {
                if (IV_CalculateStyle == OrderTypes.TimeFrame.middle)
                {
                    // middle needs only one non-zero side: ask 2 and bid 0 give 1.0; with both at
                    // 0 it falls through and returns 0.
                    if (ask != 0 || bid != 0)
                    {
                        iV = (ask + bid) / 2;
                        return iV;
                    }
                }

                if (IV_CalculateStyle == OrderTypes.TimeFrame.take && bid != 0)
                {
                    iV = bid;
                }
                else if (IV_CalculateStyle == OrderTypes.TimeFrame.by)
                {
                    // by ignores the quote's ask and bid and uses the last trade on the same
                    // tradable id and route.
                    iV = GetLastTradePrice(optInstrument, tradableId, routeId);
                }
            }

            return iV;
        }

        public static void ExtractAskBid(com.TalnoNor.Trading.message.QuoteMessage msg, out double ask, out double bid)
        {
            // Only Quote1Message carries ask and bid; any other message type, or null, yields 0
            // for both.
            if (msg is com.TalnoNor.Trading.message.Quote1Message)
            {
                ask = ((com.TalnoNor.Trading.message.Quote1Message)msg).Ask;
                bid = ((com.TalnoNor.Trading.message.Quote1Message)msg).Bid;
                return;
            }

            ask = bid = 0;
        }

        public static PlotSeries BuildModelStrikeCurve(VannaVolgaModel modelSettings)
        {
            PlotSeries item = new PlotSeries();

            // Refreshes underlierPrice before it is read below.
            modelSettings.UpdateUnderlierPrice();

            // Duplicate strikes are removed and the rest sorted so the curve is drawn from left to
            // right.
            var arr = (com.TalnoNor.Trading.util.Utils.CurrentSession == global::Charting.InstrumentMode.Forward ? modelSettings.Underlier : modelSettings.OptionSeries).GetAllStrikePrices(modelSettings.Expiry).Distinct().ToList();
            arr.Sort();

            double s = (double)modelSettings.underlierPrice;

            // The locals hold these values: bid is AtmVolatility, mid is TimeToExpiry, high is
            // AtmStrike, low is DeltaPutVolatility and ask is DeltaCallVolatility.
            double bid = modelSettings.AtmVolatility;
            double mid = modelSettings.TimeToExpiry;

            double x1 = (double)modelSettings.DeltaPutStrike;
            double high = modelSettings.AtmStrike;

            double x2 = (double)modelSettings.DeltaCallStrike;
            double low = modelSettings.DeltaPutVolatility;

            double ask = modelSettings.DeltaCallVolatility;

            foreach (decimal p in arr)
            {
                double x = (double)p;

                // Arguments map as F = underlier price, K = plotted strike, s = ATM volatility, t
                // = time to expiry, K1/K2/K3 = put, ATM and call strikes, and s1/s2/s3 = their
                // volatilities; the ATM volatility is passed twice, as s and as s2.
                PlotPoint tmp = new PlotPoint()
                {
                    X = x,
                    Y = CalculateSmileVolatility((double)s, x, bid, mid, (double)x1, high, (double)x2, low, bid, ask)
                };

                // The curve gets one point per distinct strike.
                item.Points.Add(tmp);
            }

            return item;
        }

        public static double CalculateQuoteVolatility(
            TradeHistory.QuoteCache qc,
            IInstrument optionInstr,
            DateTime expDate,
            com.TalnoNor.Trading.cache.StrikePriceSettings strikePriceSett,
            double curPrice,
            int daysToExpire,
            OrderTypes.TimeFrame calcType,
            int putCall,
            IInstrument forwardBaseInstrument)
        {
            double ask = 0;
            double bid = 0;
            double strikePrice = strikePriceSett.StrikePrice;

            com.TalnoNor.Trading.message.QuoteMessage quote = null;

            // putCall 0 selects the call tradable id. The rate is fixed at 0. Any other calcType
            // leaves the price at 0.
            string tradableId = putCall == 0 ? strikePriceSett.TradableIdCall : strikePriceSett.TradableIdPut;
            // The route comes from the forward base instrument, with no fallback to another route.
            int routeId = forwardBaseInstrument.RouteId;

            quote = qc.GetLastQuote(tradableId, routeId);

            double _bs = 0.0;

            // A missing quote leaves the price at 0, and that 0 still goes to the
            // implied-volatility call below.
            if (quote != null)
            {
                // Messages other than Quote1Message leave ask and bid at 0.
                if (quote is com.TalnoNor.Trading.message.Quote1Message)
                {
                    ask = ((com.TalnoNor.Trading.message.Quote1Message)quote).Ask;
                    bid = ((com.TalnoNor.Trading.message.Quote1Message)quote).Bid;
                }

                switch (calcType)
                {
                    case OrderTypes.TimeFrame.placeBid:
                        _bs = ask;
                        break;
                    case OrderTypes.TimeFrame.middle:
                        _bs = (ask + bid) / 2;
                        break;
                    case OrderTypes.TimeFrame.take:
                        _bs = bid;
                        break;
                    case OrderTypes.TimeFrame.by:
                        _bs = GetLastTradePrice(optionInstr, tradableId, routeId);
                        break;
                }
            }

            // curPrice is the underlier price; the result is whatever the shared model returns for
            // that price and strike.
            return CalculateImpliedVolatility(putCall == 0, 0, (double)curPrice, (double)strikePrice, daysToExpire, _bs, 0);
        }

        /// <summary>
        /// Строим улыбку
        /// </summary>
        static double CalculateSmileVolatility(double F, double K, double s, double t, double K1, double K2, double K3, double s1, double s2, double s3)
        { //Функция строящая улыбку
            // w1, w2 and w3 weight the three pillar volatilities by log-strike distance: they are
            // 1, 0, 0 at K = K1, 0, 1, 0 at K = K2 and 0, 0, 1 at K = K3; K1, K2 and K3 must be
            // positive and distinct, or a denominator is zero.
            double w1 = Math.Log(K2 / K) * Math.Log(K3 / K) / (Math.Log(K2 / K1) * Math.Log(K3 / K1));
            double w2 = Math.Log(K / K1) * Math.Log(K3 / K) / (Math.Log(K2 / K1) * Math.Log(K3 / K2));
            double w3 = Math.Log(K / K1) * Math.Log(K / K2) / (Math.Log(K3 / K1) * Math.Log(K3 / K2));
            // LL is the first-order term: the weighted pillar volatility minus the ATM volatility
            // s.
            double LL = w1 * s1 + w2 * s2 + w3 * s3 - s; // Лямбда
            // M is the second-order term: each pillar's squared volatility gap to s, times d1*d2
            // at that pillar strike, weighted.
            double M = w1 * D1(F, K1, s, t) * D2(F, K1, s, t) * (s - s1) * (s - s1) +
                  w2 * D1(F, K2, s, t) * D2(F, K2, s, t) * (s - s2) * (s - s2) +
                  w3 * D1(F, K3, s, t) * D2(F, K3, s, t) * (s - s3) * (s - s3);//Эта буква сложно интерпретируется. чтобы дать описание этой переменной
            // V is d1*d2 at the target strike; a V of 0 makes the division below non-finite.
            double V = D1(F, K, s, t) * D2(F, K, s, t); // новая буква V
            // Solves a quadratic for the corrected volatility, and Math.Abs keeps the root real.
            // Trace at K = K2 with s2 = s: the weights are 0, 1, 0, so LL = 0 and M = 0, giving s
            // + (-s + |s|)/V = s for positive s, so the curve passes through the ATM volatility.
            double PK = s + (-s + Math.Sqrt(Math.Abs(s * s + V * (2 * s * LL + M)))) / V; // ПК - подбираемая клиентом волатильность в подобной точке

            return PK;
        }

        static double D1(double F, double K, double s, double t)
        {
            // Forward-style d1 with no discounting; s and t must be positive, since s*Math.Sqrt(t)
            // is the divisor.
            double res = (Math.Log(F / K) + 0.5 * s * s * t) / (s * Math.Sqrt(t));
            return res;
        }

        static double D2(double F, double K, double s, double t)
        {
            // d2 is d1 minus s*sqrt(t), reusing D1 so both are computed from the same inputs.
            double res = D1(F, K, s, t) - s * Math.Sqrt(t);
            return res;
        }
    }
}
