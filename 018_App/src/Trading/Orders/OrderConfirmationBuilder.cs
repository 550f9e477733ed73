/*
 * Builds the fee, after-trade cash and warning lines shown when confirming an order, keyed by
 * OrderConfirmationParameter in a SortedDictionary. BuildConfirmations filters the ConfirmationRow
 * list and hands the surviving rows to CalculateParameters. From that result it copies only the
 * entries it finds and drops an empty warning. The single-row and Task.Run overloads wrap the list
 * version.
 */
using hv;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.util;
using IOrderConfirmationParameter = LorbeVik.Cache.Orders.OrderConfirmationParameter;

namespace Trading.Orders
{
    internal class OrderConfirmationBuilder
    {
        /// <summary>
        /// Process-wide switch that gates only the available-cash risk warning; fee and after-trade
        /// cash still appear when it is false.
        /// </summary>
        public static bool ConfirmationEnabled { get; set; } = true;

        private static SortedDictionary<IOrderConfirmationParameter, string> CalculateParameters(IReadOnlyList<ConfirmationRow> marginParameters)
        {
            var result = new SortedDictionary<IOrderConfirmationParameter, string>();

            // Account and instrument come from the first row alone; an empty list, or a null
            // account or instrument, yields an empty result with no Warning entry.
            var account = marginParameters.FirstOrDefault()?.atyb;
            var instrument = marginParameters.FirstOrDefault()?.atyc;
            if (account == null || instrument == null)
            {
                return result;
            }

            var dataCache = account.DataCache?.uxn(marginParameters);

            var marginConfimration = marginParameters.FirstOrDefault();
            string warning = bdu.vss(dataCache, marginConfimration);

            var warnings = new List<string>();
            if (!string.IsNullOrEmpty(warning) && bdu.axqo)
            {
                warnings.Add(warning);
            }

            // Fee and cash figures come from the first row with atyo set, and isBuy picks 10000 or
            // 10001 for vwr. A null commission or cash shows the localized "Calculating" text
            // instead of a number.
            var data = marginParameters.FirstOrDefault(p => p.atyo);
            if (data != null)
            {
                var isBuy = data.atye == 10000;
                var comission = CommissionPlan.GetComission(CommissionTypes.TotalFee, dataCache, isBuy);
                var afterTradeCash = dataCache?.vwr(isBuy ? 10000 : 10001);

                var defaultAsset = account.assetBalanceDefault;
                string comissionStr = comission != null ? defaultAsset.formatTruncatePrice(comission.Value) : bq.Localizer.aaqt("general.Calculating");
                string afterTradeCashValue = afterTradeCash != null ? defaultAsset.formatTruncatePrice(afterTradeCash.Value) : bq.Localizer.aaqt("general.Calculating");

                if (ExerciseChecker.wmv(account)) result[IOrderConfirmationParameter.Fee] = comissionStr;

                if (ExerciseChecker.wmu(account)) result[IOrderConfirmationParameter.AfterTradeCash] = afterTradeCashValue;

                if (data.atyn && ConfirmationEnabled && ExerciseChecker.wmu(account))
                {
                    // Fires only when available cash is still non-negative but after-trade cash
                    // would drop below zero; a null afterTradeCash compares false, so it gives no
                    // warning.
                    var message = Utils.abht(AccountMetric.AvailableCash, account, account.assetBalanceDefault) >= 0 && (afterTradeCash < 0) ? bq.Localizer.aaqt("ServerMargin.AvailableCashRiskWarningMessage") : string.Empty;
                    if (!string.IsNullOrEmpty(message)) warnings.Add(message);
                }
            }

            // Always set, even to an empty string; warnings "X" and "Y" become "X", two newlines,
            // "Y".
            result[IOrderConfirmationParameter.Warning] = string.Join($"{System.Environment.NewLine}{System.Environment.NewLine}", warnings);

            return result;
        }

        public static SortedDictionary<IOrderConfirmationParameter, string> BuildConfirmations(IReadOnlyList<ConfirmationRow> marginParametersList)
        {
            var result = new SortedDictionary<IOrderConfirmationParameter, string>();

            var filteredParameters = marginParametersList.Where(marginParameters =>
            {
                // With the bdu.axqo flag on, every row passes; otherwise a row needs atyo plus at
                // least one of atyn, a fee to show, or cash to show.
                if (bdu.axqo) return true;
                var showWarning = marginParameters.atyn;
                var showPnL = marginParameters.atyo;
                var showFee = ExerciseChecker.wmv(marginParameters.atyb);
                var showAvailableCash = ExerciseChecker.wmu(marginParameters.atyb);
                return showPnL && (showWarning || showFee || showAvailableCash);
            }).ToList();
            if (!filteredParameters.Any()) return result;

            var singleResult = CalculateParameters(filteredParameters);

            // Checks the first row of the unfiltered list, not of the filtered one; an empty list
            // never gets here because the filter returned early.
            var marginParameters = marginParametersList[0];
            var warningMessage = new List<string>();

            if (marginParameters.atyb == null)
            {
                return result;
            }

            if (singleResult.TryGetValue(IOrderConfirmationParameter.Warning, out var warning))
            {
                if (!string.IsNullOrEmpty(warning))
                {
                    warningMessage.Add(warning);
                }
            }

            if (singleResult.TryGetValue(IOrderConfirmationParameter.Fee, out var fee))
            {
                result[IOrderConfirmationParameter.Fee] = fee;
            }

            if (singleResult.TryGetValue(IOrderConfirmationParameter.AfterTradeCash, out var afterTradeCash))
            {
                result[IOrderConfirmationParameter.AfterTradeCash] = afterTradeCash;
            }

            // Together with the empty-string check above, this leaves an empty Warning from
            // CalculateParameters out of the result.
            if (warningMessage.Any())
            {
                result.Add(IOrderConfirmationParameter.Warning, $"{string.Join($"{System.Environment.NewLine}{System.Environment.NewLine}", warningMessage)}");
            }

            return result;
        }

        internal static SortedDictionary<IOrderConfirmationParameter, string> BuildConfirmations(ConfirmationRow marginParameters) => BuildConfirmations(new List<ConfirmationRow> { marginParameters });

        /// <summary>
        /// Runs the build on the thread pool so the caller can await it.
        /// </summary>
        public static Task<SortedDictionary<IOrderConfirmationParameter, string>> BuildConfirmationAsync(ConfirmationRow marginParameters) => Task.Run(() => BuildConfirmations(marginParameters));
    }
}
